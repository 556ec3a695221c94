/*
 * Lists the serial ports of this machine for the program's port choosers.
 */
namespace MyNI
{
	public static class LinkItEntry
	{
		public static string[] GetPorts()
		{
			return System.IO.Ports.SerialPort.GetPortNames();
		}
	}
}
