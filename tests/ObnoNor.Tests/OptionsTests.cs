/*
 * Drives the option dialogs and menus of the main window and checks both the controls and the ini
 * files they write. ObnoNor.ini holds the settings read through Setting, and BasicConfig.ini holds
 * the download mode. Dialogs are found with ProgramWindow.Dialog and changed through On, and
 * message boxes are answered by caption with Answer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GPSInstrumentHelper = MyNI.GPSInstrumentHelper;
using ObnoNor;
using Xunit;

public class OptionsTests
{
	private static string Setting(string key, string file = "ObnoNor.ini")
	{
		// Reads a key from ObnoNor.ini unless another file is named.
		return CommonFunction.GetAppConfig(key, file);
	}

	[Fact]
	public void Start_options_show_the_saved_mode_refuse_no_module_and_set_up_the_platform()
	{
		using (ProgramWindow window = new ProgramWindow())
		{
			// Mode 3, saved before the dialog opens, shows as the three-mode radio button.
			CommonFunction.UpdateAppConfig("dlFirmwareType", "3", "BasicConfig.ini");
			window.Click("启动选项ToolStripMenuItem");
			StartOptionsForm dialog = ProgramWindow.Dialog<StartOptionsForm>();
			ProgramWindow.On<RadioButton>(dialog, "threeModeRadioButton", r => Assert.True(r.Checked));
			ProgramWindow.On<RadioButton>(dialog, "twoModeRadioButton", r => r.Checked = true);
			// OK without a chosen module is refused and keeps the dialog open, yet the two-mode
			// choice is already saved as 2.
			ProgramWindow.Press(dialog, "okButton");
			Assert.Equal("请选择有效的商家名!", ProgramWindow.Answer(""));
			Assert.True(dialog.Visible);
			Assert.Equal("2", Setting("dlFirmwareType", "BasicConfig.ini"));
			ProgramWindow.On<ComboBox>(dialog, "comboBoxToolOptions", c => c.SelectedItem = "中科微MT3335");
			ProgramWindow.Press(dialog, "okButton");
			ProgramWindow.Wait(() => !dialog.Visible);

			Assert.Equal(MyEnum.GPSPlatform.MT3335, window.Get<MyEnum.GPSPlatform>("gpsPlatform"));
			// Two mode enables only the first two jig groups.
			Assert.Equal(new[] { true, true, false, false }, window.Do(() => new[] { "jigGroup1", "jigGroup2", "jigGroup3", "jigGroup4" }.Select(g => window.Get<Control>(g).Enabled).ToArray()));
			Assert.Equal(Strings.STR_FIRMWARE_MT3335, window.Text("label4"));
			Assert.False(window.Do(() => window.Get<Control>("daFilePathText").Visible));
			// MT3335 fixes the baud at 921600 and disables the choice, hides the DA path and sets
			// the progress bar maximum to 100.
			Assert.Equal("921600", window.Text("baudCombo2"));
			Assert.False(window.Do(() => window.Get<Control>("baudCombo2").Enabled));
			Assert.Equal(100, window.Do(() => window.Get<ProgressBar>("progressBar4").Maximum));
			Assert.Equal("中科微MT3335", window.Text("typeLabel"));
			Assert.Equal(Strings.STR_DL_TYPE_TRADITIONAL, window.Text("ocLabel"));
		}
	}

	[Fact]
	public void Test_options_are_shown_checked_saved_and_initialise_the_gps_tester()
	{
		using (ProgramWindow window = new ProgramWindow(new Dictionary<string, string> { { "gpibAddr", "28" } }))
		{
			window.Click("功能选项ToolStripMenuItem");
			Form dialog = ProgramWindow.Dialog<TestOptionsForm>();
			ProgramWindow.On<RadioButton>(dialog, "smu200RadioButton", r => Assert.True(r.Checked));
			// The GPIB address shows the preset 28, and a non-number is refused with an Info box.
			ProgramWindow.On<TextBox>(dialog, "gpibAddrText", t => { Assert.Equal("28", t.Text); t.Text = "x"; });
			ProgramWindow.Press(dialog, "okButton");
			Assert.Equal("input is not int", ProgramWindow.Answer("Info"));
			ProgramWindow.On<TextBox>(dialog, "gpibAddrText", t => t.Text = "31");
			ProgramWindow.Press(dialog, "okButton");
			// Address 31 gets a warning, but the address and test option 1 are saved anyway.
			Assert.Equal("选择LTE测试仪器未插GPIB卡！请插入GPIB USB后重试!", ProgramWindow.Answer("警告"));
			Assert.Equal("31", Setting("gpibAddr"));
			Assert.Equal("1", Setting("testOptionID"));

			window.Click("功能选项ToolStripMenuItem");
			dialog = ProgramWindow.Dialog<TestOptionsForm>();
			ProgramWindow.On<RadioButton>(dialog, "testRadioButton", r => r.Checked = true);
			ProgramWindow.On<TextBox>(dialog, "gpibAddrText", t => t.Text = "28");
			ProgramWindow.Press(dialog, "okButton");
			// The test option at address 28 brings a warning that the GPIB instrument did not
			// start. The file keeps 2, while the window's own testOptionID goes back to 1.
			Assert.Equal("GPIB卡仪器初始化不成功", ProgramWindow.Answer("警告"));
			Assert.Equal("2", Setting("testOptionID"));
			ProgramWindow.Wait(() => window.Get<int>("testOptionID") == 1);

			window.Click("功能选项ToolStripMenuItem");
			dialog = ProgramWindow.Dialog<TestOptionsForm>();
			ProgramWindow.On<RadioButton>(dialog, "downloadRadioButton", r => r.Checked = true);
			ProgramWindow.On<RadioButton>(dialog, "iq2010RradioButton", r => r.Checked = true);
			ProgramWindow.Press(dialog, "okButton");
			ProgramWindow.Wait(() => !dialog.Visible);
			// Choosing download with the IQ2010 tester closes the dialog and saves address 28.
			Assert.Equal("28", Setting("gpibAddr"));
		}
	}

	[Fact]
	public void Firmware_files_and_ports_are_picked_saved_and_loaded_back()
	{
		// Both ini files are read first and written back in finally, since this test stores file
		// paths and a port in them.
		string da = ProgramWindow.Firmware(10), rom = ProgramWindow.Firmware(20000), settings = File.ReadAllText("ObnoNor.ini"), basic = File.ReadAllText("BasicConfig.ini");
		try
		{
			using (PtyPair pair = new PtyPair())
			{
				using (ProgramWindow window = new ProgramWindow(new Dictionary<string, string> { { "daFile", "" }, { "romFile", "" } }, false))
				{
					// A double click on a path box opens a file chooser, which PickFile answers.
					window.Raise("daFilePathText", "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 1, 1, 0));
					ProgramWindow.PickFile(da);
					window.WaitFor("daFilePathText", t => t == da);
					window.Raise("romFilePathText", "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 1, 1, 0));
					ProgramWindow.PickFile(rom);
					window.WaitFor("romFilePathText", t => t == rom);
					window.ChooseModule("中科微MTK6261", "single");
					window.Do(() => window.Get<ComboBox>("portCombo1").SelectedItem = pair.B);
					window.Click("startButton1");
					window.WaitFor("dlTotalLabel1", t => t == "1");
					window.WaitFor("startButton1", t => t == Strings.STR_START);
				}
				// The settings are stored once the first window is gone, and a new window loads
				// them back into the same boxes.
				Assert.Equal(new[] { da, rom, pair.B }, new[] { Setting("daFile"), Setting("romFile"), Setting("SerialPort_1") });
				using (ProgramWindow window = new ProgramWindow())
				{
					Assert.Equal(new[] { da, rom, pair.B }, new[] { window.Text("daFilePathText"), window.Text("romFilePathText"), window.Text("portCombo1") });
				}
			}
		}
		finally
		{
			File.WriteAllText("ObnoNor.ini", settings);
			File.WriteAllText("BasicConfig.ini", basic);
		}
	}

	[Fact]
	public void About_and_software_version_file_dialogs()
	{
		string rom = ProgramWindow.Firmware(10);
		using (ProgramWindow window = new ProgramWindow())
		{
			window.Click("关于ToolStripMenuItem");
			AboutForm about = ProgramWindow.Dialog<AboutForm>();
			Assert.Equal(AboutForm.version, about.Text);
			about.Invoke(new Action(about.Close));
			window.Click("加载软件版本文件ToolStripMenuItem");
			LoadDLFileForm load = ProgramWindow.Dialog<LoadDLFileForm>();
			// FileName is set and the OK button, found by its text 確定, is clicked on the dialog's
			// own thread.
			load.Invoke(new Action(() => { load.FileName = rom; load.Controls.OfType<Button>().First(b => b.Text == "确定").PerformClick(); }));
			ProgramWindow.Wait(() => !load.Visible);
			// The chosen file becomes the saved ROM path and shows in the main window.
			Assert.Equal(rom, Setting("romFile"));
			window.WaitFor("romFilePathText", t => t == rom);
		}
	}

	[Fact]
	public void Menus_switch_code_comparison_the_gps_signal_and_refresh_port_lists()
	{
		using (ProgramWindow window = new ProgramWindow())
		{
			Assert.False(window.Do(() => window.Get<ToolStripItem>("toolStripDropDownButton4").Visible));
			// Ctrl+Shift+A reveals the hidden drop-down.
			window.Key(Keys.A | Keys.Shift | Keys.Control);
			ProgramWindow.Wait(() => window.Do(() => window.Get<ToolStripItem>("toolStripDropDownButton4").Visible));
			// The first click clears enableCodeCompareSql and shows 全部比码, and the second shows
			// 部分比码 again.
			window.Click("enableCodeCompareSqlButton");
			window.WaitFor("enableCodeCompareSqlButton", t => t == "全部比码");
			Assert.False(window.Get<bool>("enableCodeCompareSql"));
			window.Click("enableCodeCompareSqlButton");
			window.WaitFor("enableCodeCompareSqlButton", t => t == "部分比码");

			Assert.True(GPSInstrumentHelper.InitGPSTester(0, 28, 0, null, IntPtr.Zero));
			GPSInstrumentHelper.InitGPSBasic();
			GPSInstrumentHelper.SetGPSSatellitePower(2, new[] { -130.0, -130.0 });
			// The menu turns the tester's signal on, so the two powered satellites appear in the
			// SVID list, and the close menu empties it again.
			window.Click("开启GPS仪器信号输出ToolStripMenuItem");
			ProgramWindow.Wait(() => window.Get<bool>("isGPSSignalOpen"));
			Assert.Equal(new[] { 1, 2, 0, 0, 0, 0, 0, 0 }, GPSInstrumentHelper.GetGPSSatelliteSVID(8));
			window.Click("关闭GPS仪器信号输出ToolStripMenuItem");
			ProgramWindow.Wait(() => !window.Get<bool>("isGPSSignalOpen"));
			Assert.Equal(new int[8], GPSInstrumentHelper.GetGPSSatelliteSVID(8));

			using (PtyPair pair = new PtyPair())
			{
				// Clicking a port list rereads the ports, so the pair made just now appears and
				// the first entry is selected.
				window.Raise("portCombo3", "OnClick", EventArgs.Empty);
				ProgramWindow.Wait(() => window.Do(() => window.Get<ComboBox>("portCombo3").Items.Contains(pair.A)));
				Assert.Equal(0, window.Do(() => window.Get<ComboBox>("portCombo3").SelectedIndex));
			}
		}
	}
}
