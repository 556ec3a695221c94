/*
 * Drives the serial layer over the two linked ports of a PtyPair. Com_Port opens a port by
 * C-string name and reports its settings and line states through a test_info block. SyncStream
 * copies each received line into every read buffer taken from it, writes commands and logs what it
 * reads. The config wrappers keep device settings from one instance to the next. Test parallelism
 * is off for the assembly, since these tests share ports and stored settings.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text;
using Main;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public unsafe class SerialLinkTests
{
	[Fact]
	public void Com_port_opens_reconfigures_reads_and_sets_the_lines_and_closes()
	{
		using (PtyPair pair = new PtyPair())
		using (Com_Port com = new Com_Port())
		{
			// Open_Com takes an unmanaged ANSI string, which is freed only after Close_Com.
			IntPtr name = Marshal.StringToHGlobalAnsi(pair.A);
			void* port = com.Open_Com((sbyte*)name, 9600);
			Assert.True(port != null);
			test_info info;
			// GetTest_Com fills the caller's test_info and returns a pointer to it, so a field can
			// be read straight off the call.
			Assert.Equal(9600, com.GetTest_Com(&info, port)->BaudRate);
			com.Set_Com(port, 115200);
			// SetTest_Com takes DTR first, then RTS.
			com.SetTest_Com(port, true, false);
			com.GetTest_Com(&info, port);
			Assert.Equal(115200, info.BaudRate);
			Assert.True(info.Dtr && !info.Rts);
			Assert.False(info.Cts || info.Dsr || info.Cd);
			using (SerialPort peer = new SerialPort(pair.B, 115200))
			{
				peer.Open();
				peer.Write("$GPTXT\r\n");
				// The pause lets the eight bytes of "$GPTXT\r\n" cross to this end before
				// BytesToRead is read.
				System.Threading.Thread.Sleep(200);
				Assert.Equal(8, com.GetTest_Com(&info, port)->BytesToRead);
			}
			com.Close_Com(port);
			Marshal.FreeHGlobal(name);
			// Opening a device that does not exist returns null rather than throwing.
			IntPtr missing = Marshal.StringToHGlobalAnsi("/dev/ttyS_missing");
			Assert.True(com.Open_Com((sbyte*)missing, 9600) == null);
			// Both this Dispose and the one at the end of the using block must be accepted.
			com.Dispose();
		}
	}

	[Fact]
	public void Sync_stream_feeds_every_buffer_sends_commands_and_logs()
	{
		string log = Path.GetTempFileName();
		using (PtyPair pair = new PtyPair())
		using (SerialPort module = new SerialPort(pair.B, 9600))
		{
			SyncStream stream = new SyncStream(pair.A, 9600, DevConfigs.ReceiverBrand.Other);
			Assert.True(stream.Open());
			Assert.True(stream.IsOpen);
			stream.LogPath = log;
			// Each GetReadBuffer call returns its own FIFOStream, and every one of them receives a
			// full copy of each line.
			FIFOStream first = stream.GetReadBuffer();
			FIFOStream second = stream.GetReadBuffer();
			module.Open();
			module.Write("$GPGGA,092750.000,5321.6802,N,00630.3372,W,1,8,1.03,61.7,M,55.2,M,,*76\r\n");
			first.ReadTimeout = second.ReadTimeout = 5000;
			Assert.Equal("$GPGGA,092750.000,5321.6802,N,00630.3372,W,1,8,1.03,61.7,M,55.2,M,,*76", Encoding.ASCII.GetString(first.ReadLine()));
			Assert.Equal("$GPGGA,092750.000,5321.6802,N,00630.3372,W,1,8,1.03,61.7,M,55.2,M,,*76", Encoding.ASCII.GetString(second.ReadLine()));

			// A command sent through any read buffer goes out on the port. SerialPort.ReadLine
			// stops at LF, so the CR stays on the received text.
			first.SendCmd("$PMTK605*31\r\n");
			module.ReadTimeout = 5000;
			Assert.Equal("$PMTK605*31\r", module.ReadLine());

			module.Write("$GPTXT,old\r\n");
			System.Threading.Thread.Sleep(300);
			// After the pause the old line sits unread. DiscardInBuffer drops it, so both buffers
			// next see only the new line.
			stream.DiscardInBuffer();
			module.Write("$GPTXT,new\r\n");
			Assert.Equal("$GPTXT,new", Encoding.ASCII.GetString(first.ReadLine()));
			Assert.Equal("$GPTXT,new", Encoding.ASCII.GetString(second.ReadLine()));

			stream.BaudRate = 115200;
			Assert.Equal(115200, stream.BaudRate);

			// Disposing the stream closes the port, leaves the received GGA line in LogPath, and
			// ends input for the remaining buffer, whose ReadByte then returns -1.
			second.Dispose();
			stream.Dispose();
			Assert.StartsWith("$GPGGA,092750.000", File.ReadAllText(log));
			Assert.False(stream.IsOpen);
			Assert.Equal(-1, first.ReadByte());
		}
		File.Delete(log);
	}

	[Fact]
	public void Device_configs_are_created_named_stored_and_found_again()
	{
		// Baudlist holds nine rates, and its default index picks 115200.
		Assert.Equal(115200, ComConfigsWrapper.Baudlist[ComConfigsWrapper.BaudlistDefaultIndex]);
		Assert.Equal(new[] { 1200, 4800, 9600, 19200, 38400, 57600, 115200, 230400, 460800 }, ComConfigsWrapper.Baudlist);

		ComConfigsWrapper com = new ComConfigsWrapper();
		// A new com wrapper is device type 0 with brand HD, while a log wrapper is type 1.
		Assert.Equal(0, com.devConfigs->mDevType);
		Assert.Equal("HD", com.GetBrandName());
		com.comConfigs->Dev.Brand = DevConfigs.ReceiverBrand.LanraBex;
		com.comConfigs->BaudRate = 9600;
		Assert.Equal("LanraBex", com.GetBrandName());
		com.comConfigs->Dev.Brand = DevConfigs.ReceiverBrand.Javad;
		// A brand with no name here gives null.
		Assert.Null(com.GetBrandName());
		com.comConfigs->Dev.Brand = DevConfigs.ReceiverBrand.LanraBex;
		// Dispose stores the settings, so the new wrappers below read back LanraBex, 9600 and
		// 4096.
		com.Dispose();

		LogConfigsWrapper log = new LogConfigsWrapper();
		Assert.Equal(1, log.devConfigs->mDevType);
		log.logConfigs->MaxFileSize = 4096;
		log.Dispose();

		ComConfigsWrapper again = new ComConfigsWrapper();
		Assert.Equal("LanraBex", again.GetBrandName());
		Assert.Equal(9600, again.comConfigs->BaudRate);
		LogConfigsWrapper logAgain = new LogConfigsWrapper();
		Assert.Equal(4096, logAgain.logConfigs->MaxFileSize);
		// Putting the brand back to HD before disposing leaves the stored brand at its default,
		// and the second Dispose must be harmless.
		again.comConfigs->Dev.Brand = DevConfigs.ReceiverBrand.HD;
		again.Dispose();
		again.Dispose();
		logAgain.Dispose();
	}
}
