/*
 * Runs single-mode burns on jig 1 through the main window for two module families, each with a
 * readable firmware file and with a path that does not exist. Each test picks the module in the
 * start options dialog, clicks jig 1's start button and waits on the jig's counters and labels. A
 * good file ends with the total counter at 1, the button back to its start text and progress at
 * 100%. A missing file raises the fail counter to 1 and leaves an error message.
 */
using System.Windows.Forms;
using ObnoNor;
using Xunit;

public class UcGokeDownloadTests
{
	[Fact]
	public void Uc6226_package_downloads_with_its_progress()
	{
		using (PtyPair pair = new PtyPair())
		using (ProgramWindow window = ProgramWindow.ForModule("应达利6226（联发科2502）", "single", pair, ProgramWindow.Firmware(5000)))
		{
			window.Click("startButton1");
			window.WaitFor("dlTotalLabel1", t => t == "1");
			// The assertions below run only once the button shows its start text again.
			window.WaitFor("startButton1", t => t == Strings.STR_START);
			Assert.Equal("--->烧录完成", window.Text("jig1Text"));
			Assert.StartsWith("用时(秒)：", window.Text("resultMessageLabel1"));
			Assert.Equal("100%", window.Text("romProcessLabel1"));
			Assert.Equal(100, window.Do(() => window.Get<ProgressBar>("progressBar1").Value));
		}
	}

	[Fact]
	public void Uc6226_package_that_cannot_be_read_is_a_firmware_error()
	{
		using (PtyPair pair = new PtyPair())
		using (ProgramWindow window = ProgramWindow.ForModule("中科微6226（联发科2502）", "single", pair, "/nonexistent/package.pkg"))
		{
			window.Click("startButton1");
			window.WaitFor("dlFailLabel1", t => t == "1");
			// A package that cannot be read is reported as a firmware error with code 64.
			Assert.Equal("烧录失败：固件错误(错误码 64)", window.Text("resultMessageLabel1"));
		}
	}

	[Fact]
	public void Goke_image_burns_with_the_library_log_in_the_jig_box()
	{
		using (PtyPair pair = new PtyPair())
		using (ProgramWindow window = ProgramWindow.ForModule("合宙Air202_GOKE", "single", pair, ProgramWindow.Firmware(30000), ""))
		{
			window.Click("startButton1");
			// Both library log lines must be in the jig box together before progress is checked.
			window.WaitFor("jig1Text", t => t.Contains("==We will open FlashToolImg") && t.Contains("==HighBaudrateMode = UART_BAUD_460800, HighBaudrate = 460800"));
			// Progress must be seen past 0% while the burn runs, not only as the final 100%.
			window.WaitFor("romProcessLabel1", t => t.EndsWith("%") && t != "0%");
			window.WaitFor("dlTotalLabel1", t => t == "1");
			window.WaitFor("startButton1", t => t == Strings.STR_START);
			Assert.Equal("--->烧录完成", window.Text("jig1Text"));
			Assert.Equal("0", window.Text("dlFailLabel1"));
			Assert.Equal("100%", window.Text("romProcessLabel1"));
		}
	}

	[Fact]
	public void Goke_image_that_cannot_be_read_fails_with_the_library_code()
	{
		using (PtyPair pair = new PtyPair())
		using (ProgramWindow window = ProgramWindow.ForModule("合宙Air202_GOKE", "single", pair, "/nonexistent/image.img"))
		{
			window.Click("startButton1");
			window.WaitFor("dlFailLabel1", t => t == "1");
			// Unlike the package case, the message carries only the library's code, here -3.
			Assert.Equal("烧录失败：错误码 -3", window.Text("resultMessageLabel1"));
		}
	}
}
