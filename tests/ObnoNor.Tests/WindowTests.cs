using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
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
			Assert.Equal(new[] { true, true, false, false }, window.Do(() => new[] { "jigGroup1", "jigGroup2", "jigGroup3", "jigGroup4" }.Select(g => window.Get<Control>(g).Enabled).ToArray()));
			Assert.Equal("/fw/da.bin", window.Text("daFilePathText"));
			Assert.Equal("/fw/rom.bin", window.Text("romFilePathText"));
			Assert.Equal(pair.B, window.Text("portCombo2"));
			Assert.Contains(pair.A, window.Do(() => window.Get<ComboBox>("portCombo1").Items.Cast<string>().ToArray()));
			Assert.Equal("460800", window.Text("baudCombo1"));
		}
	}
}
