/*
 * Runs ALLYSTAR-type downloads through the main window against a port pair. One is a completed
 * download on jig 2 of a two-jig window, the other a failed download on jig 1 when the firmware
 * file is absent.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ObnoNor;
using Xunit;

public class AllystarDownloadTests
{
	[Fact]
	public void Air202_firmware_downloads_as_download_type_0()
	{
		using (PtyPair pair = new PtyPair())
		using (ProgramWindow window = ProgramWindow.ForModule("合宙AIR202_ALLYSTAR", "two", pair, ProgramWindow.Firmware(150000)))
		{
			// Collects each text the jig 2 progress label shows, so an in-between percentage can
			// be checked once the run is over.
			List<string> progress = window.Record("romProcessLabel2");
			window.Click("startButton2");
			window.WaitFor("dlTotalLabel2", t => t == "1");
			window.WaitFor("romProcessLabel2", t => t == "100%");
			window.WaitFor("startButton2", t => t == Strings.STR_START);
			Assert.Equal("--->烧录完成", window.Text("jig2Text"));
			Assert.Equal(100, window.Do(() => window.Get<ProgressBar>("progressBar2").Value));
			lock (progress)
			{
				// The list is locked while it is read.
				Assert.Contains(progress, t => t != "0%" && t != "100%");
			}
			Assert.Equal(1.0, new ALLYSTARHelper().ALLYSTARCallGetProgress(0, 1));
			Assert.Equal(0.0, new ALLYSTARHelper().ALLYSTARCallGetProgress(1, 1));
		}
	}

	[Fact]
	public void Missing_pgs18_firmware_fails()
	{
		using (PtyPair pair = new PtyPair())
		using (ProgramWindow window = ProgramWindow.ForModule("易方达PGS18", "two", pair, "/nonexistent/pgs18.bin"))
		{
			window.Click("startButton1");
			// A missing file counts as a failure with FT_ERROR, yet the progress label still ends
			// at 100%.
			window.WaitFor("dlFailLabel1", t => t == "1");
			Assert.Equal("烧录失败：FT_ERROR", window.Text("resultMessageLabel1"));
			Assert.Equal("易方达PGS18", window.Text("typeLabel"));
			window.WaitFor("romProcessLabel1", t => t == "100%");
		}
	}
}
