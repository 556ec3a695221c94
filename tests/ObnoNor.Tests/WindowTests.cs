/*
 * Checks what the main window shows after loading from settings written just before it opens. One
 * test sets option 2, both file paths and jig 2's port, then reads back the title, which jig
 * groups are enabled, the paths, the ports and the baud rate. The other test picks a module in
 * four mode and walks the control tree through AssertWhole, looking for controls outside their
 * parent, overlapping a sibling, or labels too narrow for their text.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using ObnoNor;
using Xunit;

public class WindowTests
{
	[Fact]
	public void Main_window_loads_jigs_files_and_ports_from_its_settings()
	{
		using (PtyPair pair = new PtyPair())
		using (ProgramWindow window = new ProgramWindow(new Dictionary<string, string> { { "optionID", "2" }, { "daFile", "/fw/da.bin" }, { "romFile", "/fw/rom.bin" }, { "SerialPort_2", pair.B } }))
		{
			Assert.Equal("ObnoNor V1.0.0h", window.Do(() => window.Form.Text));
			// With optionID 2, only the first two jig groups are enabled.
			Assert.Equal(new[] { true, true, false, false }, window.Do(() => new[] { "jigGroup1", "jigGroup2", "jigGroup3", "jigGroup4" }.Select(g => window.Get<Control>(g).Enabled).ToArray()));
			Assert.Equal("/fw/da.bin", window.Text("daFilePathText"));
			Assert.Equal("/fw/rom.bin", window.Text("romFilePathText"));
			Assert.Equal(pair.B, window.Text("portCombo2"));
			// Jig 1 has no saved port, yet the fresh pair.A link must be among its choices, so the
			// list comes from the machine's ports.
			Assert.Contains(pair.A, window.Do(() => window.Get<ComboBox>("portCombo1").Items.Cast<string>().ToArray()));
			Assert.Equal("460800", window.Text("baudCombo1"));
		}
	}

	// Every shown control lies inside its parent, overlaps no shown sibling and, for a label,
	// shows its caption whole.
	private static void AssertWhole(Control parent)
	{
		// Hidden controls are skipped, so controls kept for other modes may share bounds.
		Control[] shown = parent.Controls.Cast<Control>().Where(c => c.Visible).ToArray();
		foreach (Control control in shown)
		{
			Assert.True(parent.ClientRectangle.Contains(control.Bounds), control.Name + " " + control.Bounds + " outside " + parent.Name);
			// Sibling bounds are all in the parent's client coordinates, so they compare directly.
			Assert.False(shown.Any(other => other != control && other.Bounds.IntersectsWith(control.Bounds)), control.Name + " " + control.Text + " overlapped");
			Assert.True(!(control is Label) || ((Label)control).PreferredWidth <= control.Width, control.Text + " cut");
			// Only group boxes are descended into; the children of other containers are not
			// checked.
			if (control is GroupBox)
			{
				AssertWhole(control);
			}
		}
	}

	[Fact]
	public void Main_window_shows_every_jig_control_and_toolbar_item_whole()
	{
		using (PtyPair pair = new PtyPair())
		using (ProgramWindow window = ProgramWindow.ForModule("合宙AIR202_ALLYSTAR", "four", pair, "/fw/rom.bin"))
		{
			window.Do(() => AssertWhole(window.Form));
			Assert.Equal(Strings.STR_FIRMWARE_ALLYSTAR, window.Text("label4"));
			// Any item pushed out of the main strip would be listed here, so the empty array means
			// every item fits.
			Assert.Equal(new string[0], window.Do(() => window.Get<ToolStrip>("toolStrip1").Items.Cast<ToolStripItem>().Where(i => i.Available && i.Placement != ToolStripItemPlacement.Main).Select(i => i.Text).ToArray()));
		}
	}
}
