/*
 * Pushes jig status onto MainForm controls through small helper classes. The text helpers cast
 * object arguments to ToolStripItem or string. Each progress class writes one progress bar and one
 * label, the tip classes overwrite the before and after labels, and the log class appends coloured
 * lines to one of four jig text boxes. Each class stores the form and the values it needs, so its
 * parameterless method takes no arguments when run. All progress labels use one fetched format
 * string, filled with the sent and total byte counts.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObnoNor
{
	public partial class MainForm : Form, IMessageFilter
	{
		private sealed partial class TextHelpers
		{
			/// <summary>
			/// Casts item to ToolStripItem, so any other type throws InvalidCastException.
			/// </summary>
			internal static object GetItemText(object item)
			{
				return ((ToolStripItem)item).Text;
			}

			/// <summary>
			/// A null argument throws NullReferenceException, because Trim is called on it.
			/// </summary>
			internal static object TrimText(object text)
			{
				return ((string)text).Trim();
			}

			/// <summary>
			/// string.Equals with no comparison argument is ordinal and case-sensitive; a null left
			/// argument throws, and a null right argument gives false.
			/// </summary>
			internal static bool TextEquals(object left, object right)
			{
				return ((string)left).Equals((string)right);
			}

			/// <summary>
			/// Looks up a string by numeric id; the progress classes use id 18618 as the format for
			/// their byte counts.
			/// </summary>
			internal static object GetString(int id)
			{
				return vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(id);
			}

			internal static object FormatText(object format, object first, object second)
			{
				return string.Format((string)format, first, second);
			}

			internal static void SetItemText(object item, object text)
			{
				((ToolStripItem)item).Text = (string)text;
			}
		}

		/// <summary>
		/// ROM progress for jig 1 offsets the bar by 100 and doubles the percentage: 0 gives 100,
		/// 50 gives 200, 100 gives 300.
		/// </summary>
		private sealed class Jig1RomProgress
		{
			public MainForm form;

			public byte finishedPercentage;

			public uint sentBytes;

			public uint totalBytes;

			internal void Update()
			{
				// The byte is promoted to int before the multiply, so it cannot wrap; the result
				// must still lie within the bar's Minimum and Maximum, or the Value setter throws
				// ArgumentOutOfRangeException.
				form.progressBar1.Value = 100 + finishedPercentage * 2;
				// sentBytes and totalBytes are passed as the first and second format arguments.
				form.romProcessLabel1.Text = string.Format(vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(18618), sentBytes, totalBytes);
			}
		}

		/// <summary>
		/// DA progress writes the percentage to the bar unchanged, so 0 to 100 covers the span that
		/// ROM values start above.
		/// </summary>
		private sealed class Jig2DaProgress
		{
			public MainForm form;

			public byte finishedPercentage;

			public uint sentBytes;

			public uint totalBytes;

			internal void Update()
			{
				form.progressBar2.Value = finishedPercentage;
				form.daProcessLabel2.Text = string.Format(vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(18618), sentBytes, totalBytes);
			}
		}

		/// <summary>
		/// Same mapping as Jig1RomProgress, applied to jig 2's bar and ROM label.
		/// </summary>
		private sealed class Jig2RomProgress
		{
			public MainForm form;

			public byte finishedPercentage;

			public uint sentBytes;

			public uint totalBytes;

			internal void Update()
			{
				form.progressBar2.Value = 100 + finishedPercentage * 2;
				form.romProcessLabel2.Text = string.Format(vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(18618), sentBytes, totalBytes);
			}
		}

		/// <summary>
		/// Same direct mapping as Jig2DaProgress, on jig 3's controls.
		/// </summary>
		private sealed class Jig3DaProgress
		{
			public MainForm form;

			public byte finishedPercentage;

			public uint sentBytes;

			public uint totalBytes;

			internal void Update()
			{
				form.progressBar3.Value = finishedPercentage;
				form.daProcessLabel3.Text = string.Format(vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(18618), sentBytes, totalBytes);
			}
		}

		/// <summary>
		/// ROM mapping of 100 plus twice the percentage, on jig 3's controls.
		/// </summary>
		private sealed class Jig3RomProgress
		{
			public MainForm form;

			public byte finishedPercentage;

			public uint sentBytes;

			public uint totalBytes;

			internal void Update()
			{
				form.progressBar3.Value = 100 + finishedPercentage * 2;
				form.romProcessLabel3.Text = string.Format(vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(18618), sentBytes, totalBytes);
			}
		}

		/// <summary>
		/// Direct DA mapping on jig 4's controls.
		/// </summary>
		private sealed class Jig4DaProgress
		{
			public MainForm form;

			public byte finishedPercentage;

			public uint sentBytes;

			public uint totalBytes;

			internal void Update()
			{
				form.progressBar4.Value = finishedPercentage;
				form.daProcessLabel4.Text = string.Format(vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(18618), sentBytes, totalBytes);
			}
		}

		/// <summary>
		/// ROM mapping on jig 4's controls.
		/// </summary>
		private sealed class Jig4RomProgress
		{
			public MainForm form;

			public byte finishedPercentage;

			public uint sentBytes;

			public uint totalBytes;

			internal void Update()
			{
				form.progressBar4.Value = 100 + finishedPercentage * 2;
				form.romProcessLabel4.Text = string.Format(vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(18618), sentBytes, totalBytes);
			}
		}

		private sealed class TipBeforeMessage
		{
			public MainForm form;

			public string message;

			internal void Show()
			{
				// Replaces the label text rather than appending to it.
				form.tipBeforeLabel.Text = message;
			}
		}

		private sealed class TipAfterMessage
		{
			public MainForm form;

			public string message;

			internal void Show()
			{
				form.tipAfterLabel.Text = message;
			}
		}

		/// <summary>
		/// Holds one coloured log line; the four methods differ only in which jig text box receives
		/// it.
		/// </summary>
		private sealed class JigLogMessage
		{
			public MainForm form;

			public Color color;

			public string message;

			internal void AppendToJig1()
			{
				// The colour is set before the append, and a newline is added after the message so
				// each entry ends its own line.
				form.jig1Text.SelectionColor = color;
				form.jig1Text.AppendText(message + System.Environment.NewLine);
			}

			internal void AppendToJig2()
			{
				form.jig2Text.SelectionColor = color;
				form.jig2Text.AppendText(message + System.Environment.NewLine);
			}

			internal void AppendToJig3()
			{
				form.jig3Text.SelectionColor = color;
				form.jig3Text.AppendText(message + System.Environment.NewLine);
			}

			internal void AppendToJig4()
			{
				form.jig4Text.SelectionColor = color;
				form.jig4Text.AppendText(message + System.Environment.NewLine);
			}
		}

		private sealed partial class JigThreadState
		{
			/// <summary>
			/// Numeric id stored together with the form reference.
			/// </summary>
			public int id;

			public MainForm form;
		}
	}
}
