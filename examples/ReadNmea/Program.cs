// Example: reads one NMEA sentence from a serial port through Main's SyncStream and FIFOStream.
// Usage: mono bin/ReadNmea.exe /dev/ttyS0 9600
using System;
using System.Text;

static class Program
{
	static int Main(string[] args)
	{
		using (SyncStream port = new SyncStream(args[0], int.Parse(args[1]), DevConfigs.ReceiverBrand.Other))
		{
			if (!port.Open())
			{
				Console.Error.WriteLine("Cannot open " + args[0]);
				return 1;
			}
			FIFOStream lines = port.GetReadBuffer();
			lines.ReadTimeout = 10000;
			Console.WriteLine(Encoding.ASCII.GetString(lines.ReadLine()));
		}
		return 0;
	}
}
