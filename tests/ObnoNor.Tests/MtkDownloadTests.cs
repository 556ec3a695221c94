/*
 * Runs MTK6261 downloads from the main window, with a ROM file and a DA file, against a port pair.
 * The cases are a looped run started by Alt+1, a missing ROM, a stop by a second click, Start All
 * in a two-jig window, and the checks made before a start.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ObnoNor;
using Xunit;

public class MtkDownloadTests
{
	[Fact]
	public void Alt_1_downloads_on_jig_1_counts_it_and_loops_while_asked()
	{
		using (PtyPair pair = new PtyPair())
		using (ProgramWindow window = ProgramWindow.ForModule("中科微MTK6261", "single", pair, ProgramWindow.Firmware(20000), ProgramWindow.Firmware(9000)))
		{
			window.Do(() => window.Get<CheckBox>("loopExecutionCheckBox").Checked = true);
			// Alt+1 starts jig 1, and while loop execution is checked each finished download
			// starts another.
			window.Key(Keys.Alt | Keys.D1);
			window.WaitFor("dlTotalLabel1", t => t == "2");
			window.Do(() => window.Get<CheckBox>("loopExecutionCheckBox").Checked = false);
			window.WaitFor("startButton1", t => t == Strings.STR_START);
			// Unchecking loop lets the run already under way finish, so the total ends at 2 or 3.
			window.WaitFor("dlTotalLabel1", t => t == "2" || t == "3");
			Assert.StartsWith("用时(秒)：", window.Text("resultMessageLabel1"));
			Assert.Equal("--->烧录完成", window.Text("jig1Text"));
			Assert.Equal("0", window.Text("dlFailLabel1"));
			// Every run passed, so the pass rate is 100.0% and the fail count is 0.
			Assert.Equal("100.0%", window.Text("dlPassRateLabel1"));
			Assert.Equal(300, window.Do(() => window.Get<ProgressBar>("progressBar1").Value));
		}
	}

	[Fact]
	public void A_missing_rom_file_fails_with_the_library_message()
	{
		using (PtyPair pair = new PtyPair())
		using (ProgramWindow window = ProgramWindow.ForModule("中科微MTK6261", "single", pair, "/nonexistent/rom.bin", ProgramWindow.Firmware(9000)))
		{
			window.Click("startButton1");
			window.WaitFor("dlFailLabel1", t => t == "1");
			window.WaitFor("startButton1", t => t == Strings.STR_START);
			// The library's error name follows the failure prefix, and with one run and no pass
			// the rate is 0.0%.
			Assert.Equal("烧录失败：FT_DL_HANDLE_ERROR", window.Text("resultMessageLabel1"));
			Assert.Equal("--->烧录失败", window.Text("jig1Text"));
			Assert.Equal("0.0%", window.Text("dlPassRateLabel1"));
		}
	}

	[Fact]
	public void A_second_click_stops_the_download()
	{
		using (PtyPair pair = new PtyPair())
		using (ProgramWindow window = ProgramWindow.ForModule("中科微MTK6261", "single", pair, ProgramWindow.Firmware(4000000), ProgramWindow.Firmware(9000)))
		{
			window.Click("startButton1");
			window.WaitFor("startButton1", t => t != Strings.STR_START);
			// The second click comes only once the status shows the download in progress.
			window.WaitFor("flashPropStatusLabel", t => t.StartsWith("Download in progress"));
			window.Click("startButton1");
			window.WaitFor("startButton1", t => t == Strings.STR_START);
			Assert.NotEqual("--->烧录完成", window.Text("jig1Text"));
			// The jig 1 thread th1 must end within five seconds of the stop.
			Assert.False(window.Get<System.Threading.Thread>("th1").Join(5000) == false);
		}
	}

	[Fact]
	public void Start_all_downloads_on_both_jigs_of_a_two_jig_mode()
	{
		using (PtyPair pair = new PtyPair())
		using (ProgramWindow window = ProgramWindow.ForModule("中科微MTK6261", "two", pair, ProgramWindow.Firmware(20000), ProgramWindow.Firmware(9000)))
		{
			window.Click("startAllButton");
			window.WaitFor("dlTotalLabel2", t => t == "1");
			window.WaitFor("startButton1", t => t == Strings.STR_START);
			window.WaitFor("startButton2", t => t == Strings.STR_START);
			Assert.Equal("--->烧录完成", window.Text("jig1Text"));
			Assert.Equal("--->烧录完成", window.Text("jig2Text"));
			// Jig 3 is not part of a two-jig window and counts nothing.
			Assert.Equal("0", window.Text("dlTotalLabel3"));
		}
	}

	[Fact]
	public void Start_is_refused_without_a_da_file_or_a_platform()
	{
		using (PtyPair pair = new PtyPair())
		using (ProgramWindow window = new ProgramWindow(new Dictionary<string, string> { { "optionID", "1" }, { "daFile", "" }, { "romFile", "/fw/rom.bin" } }))
		{
			window.Click("startButton1");
			// An empty DA path is refused first, with a 警告 box. Once the path is filled, the
			// platform check is next, its box has an empty caption, and the button stays on Start.
			Assert.Equal("DA文件路径为空!", ProgramWindow.Answer("警告"));
			window.Do(() => window.Get<TextBox>("daFilePathText").Text = "/fw/da.bin");
			window.Click("startButton1");
			Assert.Equal("未选择GPS平台!", ProgramWindow.Answer(""));
			Assert.Equal(Strings.STR_START, window.Text("startButton1"));
		}
	}
}
