/*
 * Exercises the upgrade tool panel that clicking the ObnoNor item opens on the main window.
 * OpenTool waits for the panel and for the port list to hold the given pseudo-terminal, selects
 * that port and checks the default baud rate. The download tests start a module process on the
 * same PtyPair with a temporary image file, and that file must end up equal to the firmware byte
 * for byte.
 */
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

public class UpgradeToolTests
{
	private static ProgramWindow OpenTool(string port)
	{
		ProgramWindow window = new ProgramWindow();
		window.Click("ObnoNor");
		// Polls until the panel is shown and the list already holds the port, so the selection
		// below cannot miss an item that is not there yet.
		ProgramWindow.Wait(() => window.Do(() => window.Get<Control>("panelDLTool").Visible && window.Get<ComboBox>("comboBoxDLComPort").Items.Contains(port)));
		window.Do(() => window.Get<ComboBox>("comboBoxDLComPort").SelectedItem = port);
		Assert.Equal("115200", window.Text("comboBoxBaudRate"));
		return window;
	}

	[Fact]
	public void Upgrade_sends_the_download_1_file_to_the_module_on_the_chosen_port()
	{
		string rom = ProgramWindow.Firmware(30000), image = Path.GetTempFileName();
		using (PtyPair pair = new PtyPair())
		using (Process module = Mt3335DownloadTests.Module(pair, image))
		using (ProgramWindow window = OpenTool(pair.A))
		{
			int shown = window.Do(() => window.Form.ClientSize.Width);
			window.Click("ObnoNor");
			// A second click hides the panel and narrows the window, and a third click shows it
			// again with the chosen port kept.
			Assert.True(window.Do(() => window.Form.ClientSize.Width) < shown);
			window.Click("ObnoNor");
			Assert.Equal(pair.A, window.Text("comboBoxDLComPort"));
			window.Click("pathSelectionButton1");
			// Click returns without waiting, so PickFile waits here for the open dialog that the
			// click raised.
			ProgramWindow.PickFile(rom);
			window.WaitFor("pathSelectionTextBox1", t => t == rom);
			window.Click("buttonNextDL");
			// PASS followed by the port name is the success text that the test waits for.
			window.WaitFor("labelFLASHType", t => t == "PASS " + pair.A);
			window.WaitFor("romProcessLabel1", t => t == "100%");
			Assert.Equal(File.ReadAllBytes(rom), File.ReadAllBytes(image));
			// Disposing a Process does not end it, so the module is killed before the pair is torn
			// down.
			module.Kill();
		}
	}

	[Fact]
	public void Port_information_and_reboot_go_through_the_chosen_port()
	{
		using (PtyPair pair = new PtyPair())
		using (ProgramWindow window = OpenTool(pair.B))
		{
			// The label names the selected port, here B, since OpenTool chose pair.B.
			window.WaitFor("GPSCOMPortNum", t => t == "Port: " + pair.B);
			window.Click("DLQcomportInfo");
			// Expected modem line states for the idle pseudo-terminal at 115200.
			window.WaitFor("labelOpenCOMInfo", t => t == pair.B + " 115200: CTS=False DSR=False CD=False DTR=False RTS=False");
			window.Click("toolStripRebootModem");
			window.WaitFor("labelOpenCOMInfo", t => t == "Reboot " + pair.B);
			// Items.Add returns the new item's index, so a port that does not exist is added and
			// selected in one step.
			window.Do(() => window.Get<ComboBox>("comboBoxDLComPort").SelectedIndex = window.Get<ComboBox>("comboBoxDLComPort").Items.Add("/dev/ttyS_none"));
			window.Click("GpsQcomportInfo");
			window.WaitFor("labelOpenCOMInfo", t => t == "Open /dev/ttyS_none fail");
		}
	}

	[Fact]
	public void Multi_channel_download_shows_each_jigs_result()
	{
		string rom = ProgramWindow.Firmware(30000), image = Path.GetTempFileName();
		using (PtyPair pair = new PtyPair())
		using (Process module = Mt3335DownloadTests.Module(pair, image))
		using (ProgramWindow window = OpenTool(pair.A))
		{
			// Jig 1 gets the module's port and real firmware, while jig 2 gets a missing file, so
			// one run yields one PASS and one FAIL.
			window.Do(() => window.Get<ComboBox>("portCombo1").SelectedItem = pair.A);
			window.Do(() => window.Get<TextBox>("pathSelectionTextBox1").Text = rom);
			window.Do(() => window.Get<TextBox>("pathSelectionTextBox2").Text = "/nonexistent/fw.bin");
			// The button must be the uppermost control at its centre, so a real mouse click would
			// reach it.
			Assert.Same(window.Get<Control>("buttonMultiDL"), window.Under("buttonMultiDL"));
			window.Click("buttonMultiDL");
			window.WaitFor("resultMessageLabel1", t => t == "PASS " + pair.A);
			// Jig 2's failure text must mention loading the firmware.
			window.WaitFor("resultMessageLabel2", t => t.StartsWith("FAIL ") && t.Contains("load firmware"));
			Assert.Equal("PASS " + pair.A, window.Text("resultMessageLabel1"));
			// The result labels must stay uncovered after the run has rewritten them.
			Assert.Same(window.Get<Control>("resultMessageLabel1"), window.Under("resultMessageLabel1"));
			Assert.Same(window.Get<Control>("resultMessageLabel2"), window.Under("resultMessageLabel2"));
			Assert.Equal(File.ReadAllBytes(rom), File.ReadAllBytes(image));
			module.Kill();
		}
	}
}
