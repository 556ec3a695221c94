/*
 * Runs MT3335 downloads from the main window to a module process on the other end of a port pair.
 * That process writes what it takes into an image file, which is then compared with the firmware.
 * Each run goes on only after the Warning box is answered. The failure tests cover a silent module
 * and a run spoiled by line noise that a retry then completes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ObnoNor;
using Xunit;

public class Mt3335DownloadTests
{
	// The MT3335 module stand-in on the pair's second port, keeping what it receives in image.
	internal static Process Module(PtyPair pair, string image, string option = "")
	{
		// Runs GpsModule.exe under mono on the pair's B end, with option passed as the third
		// argument, as --line-noise is below.
		return Process.Start(new ProcessStartInfo("mono", "GpsModule.exe " + pair.B + " " + image + " " + option) { UseShellExecute = false });
	}

	private static bool Shown(List<string> texts, string text)
	{
		// Recorded lists are locked while they are scanned, as everywhere these tests read them.
		lock (texts)
		{
			return texts.Any(t => t.Contains(text));
		}
	}

	[Fact]
	public void Firmware_reaches_the_module_whole_through_every_stage()
	{
		string rom = ProgramWindow.Firmware(2000000), image = Path.GetTempFileName();
		using (PtyPair pair = new PtyPair())
		using (Process module = Module(pair, image))
		using (ProgramWindow window = ProgramWindow.ForModule("中科微MT3335", "single", pair, rom))
		{
			List<string> box = window.Record("jig1Text"), sent = window.Record("daProcessLabel1");
			window.Click("startButton1");
			// A 2,000,000-byte firmware shows as 2000 in the parentheses, with 0.00 sent so far.
			window.WaitFor("daProcessLabel1", t => t == "0.00(2000)()()");
			Assert.Equal("Please connect phone and close the power of phone1!", ProgramWindow.Answer("Warning"));
			window.WaitFor("dlTotalLabel1", t => t == "1");
			window.WaitFor("startButton1", t => t == Strings.STR_START);
			Assert.Equal("--->烧录完成", window.Text("jig1Text"));
			foreach (string stage in new[] { "Load firmware success!", "Sync with device success!", "Format process success!", "Download process success!" })
			{
				Assert.True(Shown(box, stage), stage);
			}
			// The module's image must equal the firmware byte for byte.
			Assert.Equal(File.ReadAllBytes(rom), File.ReadAllBytes(image));
			// The monitor shows what has been sent, in thousands of bytes, while the blocks go, and all of it at the end.
			window.WaitFor("daProcessLabel1", t => t == "2000.00(2000)()()");
			lock (sent)
			{
				Assert.Contains(sent.Select(t => double.Parse(t.Split('(')[0])), thousands => thousands > 0 && thousands < 2000);
			}
			module.Kill();
		}
	}

	[Fact]
	public void A_module_that_does_not_answer_fails_the_sync()
	{
		using (PtyPair pair = new PtyPair())
		using (ProgramWindow window = ProgramWindow.ForModule("中科微MT3335", "single", pair, ProgramWindow.Firmware(1000)))
		{
			List<string> box = window.Record("jig1Text");
			window.Click("startButton1");
			ProgramWindow.Answer("Warning");
			window.WaitFor("dlFailLabel1", t => t == "1");
			Assert.True(Shown(box, "Sync with device fail!"));
			Assert.Equal("烧录失败：FT_ERROR", window.Text("resultMessageLabel1"));
		}
	}

	[Fact]
	public void A_block_with_a_crc_error_fails_the_download()
	{
		string rom = ProgramWindow.Firmware(5000), image = Path.GetTempFileName();
		using (PtyPair pair = new PtyPair())
		using (Process module = Module(pair, image, "--line-noise"))
		using (ProgramWindow window = ProgramWindow.ForModule("中科微MT3335", "single", pair, rom))
		{
			List<string> box = window.Record("jig1Text");
			window.Click("startButton1");
			ProgramWindow.Answer("Warning");
			window.WaitFor("dlFailLabel1", t => t == "1");
			// The stray 0x55 ahead of the first reply is passed over.
			Assert.True(Shown(box, "Format process success!"));
			Assert.True(Shown(box, "Download process fail!"));
			// Nothing from the failed run stays in the image.
			Assert.Equal(0, new FileInfo(image).Length);

			// The module synced again by the retry takes the image whole.
			window.WaitFor("startButton1", t => t == Strings.STR_START);
			window.Click("startButton1");
			ProgramWindow.Answer("Warning");
			window.WaitFor("jig1Text", t => t == "--->烧录完成");
			// The fail count still holds the first failure after the retry passes.
			Assert.Equal("1", window.Text("dlFailLabel1"));
			Assert.Equal(File.ReadAllBytes(rom), File.ReadAllBytes(image));
			module.Kill();
		}
	}
}
