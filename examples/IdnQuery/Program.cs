// Example: asks an instrument for its identity (*IDN?) through MyNI's SCPIBasicCommand.
// Usage: mono bin/IdnQuery.exe TCPIP0::host::port::SOCKET
using System;
using MyNI;

static class Program
{
	static void Main(string[] args)
	{
		SCPIBasicCommand instrument = new SCPIBasicCommand(args[0]);
		Console.Write(instrument.GetEquipmentIDInfo());
	}
}
