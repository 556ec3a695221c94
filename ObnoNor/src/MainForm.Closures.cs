/*
 * Holds small state objects for MainForm whose methods copy download and jig status onto the
 * form's controls. Each object gets the form and its inputs through public fields, which the
 * caller must fill before calling the method. The methods then choose controls by jig number 1 to
 * 4, or by channel 0 to 3, and do nothing for any other number. PrepareJig and ResetJig both write
 * the same per-jig stop flag and start-button text. ShowElapsedTime and ShowError share the result
 * labels, colouring them blue or red.
 */
using System;
using System.IO.Ports;
using System.Security.Cryptography;
using System.Windows.Forms;
using NLog;
using System.Media;



namespace ObnoNor
{
	public partial class MainForm : Form, IMessageFilter
	{
		private sealed partial class DownloadProgressClosure
		{
			/// <summary>
			/// The casts throw InvalidCastException unless the argument is a ClassBaseDownLoad.
			/// </summary>
			internal static int GetProgressNow(object download)
			{
				return ((ClassBaseDownLoad)download).DLProgressNow;
			}

			internal static int GetProgressStep(object download)
			{
				return ((ClassBaseDownLoad)download).DLProgressStep;
			}

			/// <summary>
			/// Convert.ToInt32 rounds half to even and throws OverflowException outside the Int32
			/// range.
			/// </summary>
			internal static int ToInt32(double value)
			{
				return Convert.ToInt32(value);
			}
		}

		private sealed class AllystarProgressClosure
		{
			public ALLYSTARHelper allystar;
			public int dltype;
			public int iChannelNo;
			public MainForm form;

			internal void UpdateProgress()
			{
				// The helper's fraction is scaled to a percentage, so 0.456 becomes 45.6 and then
				// 46. Half-to-even rounding turns 0.125 into 12.5 and then 12.
				int progress = Convert.ToInt32(allystar.ALLYSTARCallGetProgress(dltype, iChannelNo) * 100d);
				// The zero-based channel 0 maps to DLProgressFunc1, and so on up to channel 3. Any
				// other channel updates nothing.
				switch (iChannelNo)
				{
					case 0:
						form.DLProgressFunc1(progress);
						break;
					case 1:
						form.DLProgressFunc2(progress);
						break;
					case 2:
						form.DLProgressFunc3(progress);
						break;
					case 3:
						form.DLProgressFunc4(progress);
						break;
				}
			}
		}

		private sealed class StartJigClosure
		{
			public string daFilePath;
			public MainForm form;
			public string romFilePath;
			public int jigID;
			public RichTextBox richtextboxruninfo;

			/// <summary>
			/// Takes a snapshot of both path boxes at call time, so later edits to them do not
			/// reach this object.
			/// </summary>
			internal void ReadFilePaths()
			{
				daFilePath = form.daFilePathText.Text;
				romFilePath = form.romFilePathText.Text;
			}

			/// <summary>
			/// Clears the stop flag and picks the jig's text box as the run log. For an ID outside
			/// 1 to 4, richtextboxruninfo keeps its previous value, which is null if it was never
			/// set.
			/// </summary>
			internal void PrepareJig()
			{
				if (1 == jigID)
				{
					form.startButton1.Text = "";
					form.isStopLoop1 = false;
					richtextboxruninfo = form.jig1Text;
				}
				else if (2 == jigID)
				{
					form.startButton2.Text = "";
					form.isStopLoop2 = false;
					richtextboxruninfo = form.jig2Text;
				}
				else if (3 == jigID)
				{
					form.startButton3.Text = "";
					form.isStopLoop3 = false;
					richtextboxruninfo = form.jig3Text;
				}
				else if (4 == jigID)
				{
					form.startButton4.Text = "";
					form.isStopLoop4 = false;
					richtextboxruninfo = form.jig4Text;
				}
			}
		}

		private sealed class ElapsedTimeClosure
		{
			public DateTime startdt;
			public int jigID;
			public MainForm form;

			internal void ShowElapsedTime()
			{
				DateTime now = DateTime.Now;
				TimeSpan difference = now.Subtract(startdt);
				// Duration makes the span non-negative even if the clock moved back past startdt.
				// Rounding to one decimal turns 12.34 seconds into 12.3.
				TimeSpan elapsed = difference.Duration();
				if (1 == jigID)
				{
					form.resultMessageLabel1.ForeColor = System.Drawing.Color.Blue;
					form.resultMessageLabel1.Text = string.Format("", Math.Round(elapsed.TotalSeconds, 1));
				}
				else if (2 == jigID)
				{
					form.resultMessageLabel2.ForeColor = System.Drawing.Color.Blue;
					form.resultMessageLabel2.Text = string.Format("", Math.Round(elapsed.TotalSeconds, 1));
				}
				else if (3 == jigID)
				{
					form.resultMessageLabel3.ForeColor = System.Drawing.Color.Blue;
					form.resultMessageLabel3.Text = string.Format("", Math.Round(elapsed.TotalSeconds, 1));
				}
				else if (4 == jigID)
				{
					form.resultMessageLabel4.ForeColor = System.Drawing.Color.Blue;
					form.resultMessageLabel4.Text = string.Format("", Math.Round(elapsed.TotalSeconds, 1));
				}
			}
		}

		private sealed class ErrorMessageClosure
		{
			public int jigID;
			public MainForm form;
			public string errorMessage;

			internal void ShowError()
			{
				if (1 == jigID)
				{
					form.resultMessageLabel1.ForeColor = System.Drawing.Color.Red;
					form.resultMessageLabel1.Text = errorMessage;
				}
				else if (2 == jigID)
				{
					form.resultMessageLabel2.ForeColor = System.Drawing.Color.Red;
					form.resultMessageLabel2.Text = errorMessage;
				}
				else if (3 == jigID)
				{
					form.resultMessageLabel3.ForeColor = System.Drawing.Color.Red;
					form.resultMessageLabel3.Text = errorMessage;
				}
				else if (4 == jigID)
				{
					form.resultMessageLabel4.ForeColor = System.Drawing.Color.Red;
					form.resultMessageLabel4.Text = errorMessage;
				}
			}
		}

		private sealed class StopLoopClosure
		{
			public int jigID;
			public MainForm form;
			/// <summary>
			/// Copied as given into the form's flag, whereas PrepareJig always clears it.
			/// </summary>
			public bool isStopLoop;

			internal void ResetJig()
			{
				if (1 == jigID)
				{
					form.isStopLoop1 = isStopLoop;
					form.startButton1.Text = "";
				}
				else if (2 == jigID)
				{
					form.isStopLoop2 = isStopLoop;
					form.startButton2.Text = "";
				}
				else if (3 == jigID)
				{
					form.isStopLoop3 = isStopLoop;
					form.startButton3.Text = "";
				}
				else if (4 == jigID)
				{
					form.isStopLoop4 = isStopLoop;
					form.startButton4.Text = "";
				}
			}
		}

		private sealed class DaProgressClosure
		{
			public MainForm form;
			public byte finishedPercentage;
			public uint sentBytes;
			public uint totalBytes;

			internal void UpdateProgress()
			{
				// Assigning Value throws ArgumentOutOfRangeException if finishedPercentage lies
				// outside the bar's Minimum to Maximum range.
				form.progressBar1.Value = finishedPercentage;
				form.daProcessLabel1.Text = string.Format("", sentBytes, totalBytes);
			}
		}

		private sealed partial class DaReportClosure
		{
			public MainForm form;
			public MTKHelper.DA_REPORT_T daInfo;

			internal void ShowFlashProperties()
			{
				// Writes the flash sizes only while the label's trimmed text tests equal to empty,
				// so a report that arrives after the label has been filled leaves it unchanged.
				if (TextHelpers.TextEquals(TextHelpers.TrimText(TextHelpers.GetItemText(form.flashPropStatusLabel)), string.Empty))
				{
					TextHelpers.SetItemText(form.flashPropStatusLabel, TextHelpers.FormatText("", daInfo.flash_size, daInfo.ext_sram_size));
				}
			}
		}
	}
}
