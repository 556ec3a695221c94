/*
 * Checks the MyNI instrument layer against a FakeInstrument on loopback. It covers MyVISA text and
 * asynchronous I/O, and resource-name checks and searches driven by environment variables. It also
 * covers the IEEE 488 common commands of SCPIBasicCommand, and GPIB I/O through a TCP address
 * taken from the environment. Escape sequences and the serial port list complete it. Parallelism
 * is off because the tests set and clear process-wide environment variables.
 */
using System;
using System.Threading;
using MyNI;
using NationalInstruments.VisaNS;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class InstrumentTests
{
	private static string Socket(FakeInstrument instrument)
	{
		// Raw socket resource at the fake instrument's port, for example
		// TCPIP0::localhost::40000::SOCKET.
		return "TCPIP0::localhost::" + instrument.Port + "::SOCKET";
	}

	[Fact]
	public void Visa_text_io_with_an_instrument()
	{
		using (FakeInstrument instrument = new FakeInstrument(line => line == "MEAS?" ? "3.25\n" : null))
		using (MyVISA visa = new MyVISA(Socket(instrument)))
		{
			visa.Write("CONF:VOLT\n");
			// The instrument sees the command without its LF, since Serve reads whole lines.
			Assert.Equal("CONF:VOLT", instrument.Next());
			// Query writes and then reads, and a plain Write followed by Read gives the same
			// reply.
			Assert.Equal("3.25\n", visa.Query("MEAS?\n"));
			visa.Write("MEAS?\n");
			Assert.Equal("3.25\n", visa.Read());
			Assert.Equal(VisaStatusCode.Success, visa.LastStatus);
		}
	}

	[Fact]
	public void Visa_async_write_and_read_finish_through_their_callbacks_and_terminate_aborts()
	{
		using (FakeInstrument instrument = new FakeInstrument(line => line == "FETC?" ? "42\n" : null))
		using (MyVISA visa = new MyVISA(Socket(instrument), true))
		{
			ManualResetEvent written = new ManualResetEvent(false);
			IAsyncResult handle;
			visa.AsyncWrite("FETC?\n", r => { visa.EndWrite(r); written.Set(); }, out handle);
			Assert.True(written.WaitOne(5000));
			// AsyncState carries the count written: 6 bytes for "FETC?\n".
			Assert.Equal(6, (int)handle.AsyncState);

			string reply = null;
			ManualResetEvent read = new ManualResetEvent(false);
			visa.AsyncRead(r => { reply = visa.EndReadString(r); read.Set(); }, out handle);
			Assert.True(read.WaitOne(5000));
			Assert.Equal("42\n", reply);

			Exception aborted = null;
			ManualResetEvent ended = new ManualResetEvent(false);
			// No query comes before this read, so no reply arrives and only Terminate ends it. The
			// abort then surfaces from EndReadString as a VisaException with ErrorAbort.
			visa.AsyncRead(r => { aborted = Record(() => visa.EndReadString(r)); ended.Set(); }, out handle);
			visa.Terminate(handle);
			Assert.True(ended.WaitOne(5000));
			Assert.Equal(VisaStatusCode.ErrorAbort, Assert.IsType<VisaException>(aborted).ErrorCode);
		}
	}

	/// <summary>
	/// Catches whatever the action throws and returns it, so a callback can hand the exception back
	/// to be checked after the wait.
	/// </summary>
	private static Exception Record(Action action)
	{
		try
		{
			action();
			return null;
		}
		catch (Exception e)
		{
			return e;
		}
	}

	[Fact]
	public void Resource_names_are_checked_by_opening_them()
	{
		using (FakeInstrument instrument = new FakeInstrument(line => null))
		{
			MyVISA visa = new MyVISA();
			// VerifySocketResource returns the resource name when the resource opens.
			Assert.Equal(Socket(instrument), visa.VerifySocketResource("localhost", instrument.Port, "0"));
			// VISA_INSTR_PORT points INSTR resources at the fake port; once it is cleared, the
			// same check returns null.
			Environment.SetEnvironmentVariable("VISA_INSTR_PORT", instrument.Port.ToString());
			Assert.Equal("TCPIP0::localhost::inst0::INSTR", visa.VerifyInstrumentResource("localhost", "0", "inst0"));
			Assert.Equal("TCPIP::localhost::INSTR", visa.VerifyInstrumentResource("localhost"));
			Environment.SetEnvironmentVariable("VISA_INSTR_PORT", null);
			Assert.Null(visa.VerifyInstrumentResource("localhost"));
			// A name that cannot be opened gives null: COM1 here, and below a socket on port 1.
			Assert.Null(visa.ValidResourceName("COM1"));
		}
		Assert.Null(new MyVISA().ValidResourceName("TCPIP::localhost::1::SOCKET"));
	}

	[Fact]
	public void Find_resources_matches_visa_expressions_against_the_known_resources()
	{
		// VISA_RESOURCES lists the known resources separated by semicolons. FindResources with no
		// expression returns all of them, and the pattern GPIB?*INSTR keeps only the GPIB one.
		Environment.SetEnvironmentVariable("VISA_RESOURCES", "GPIB0::5::INSTR;TCPIP0::localhost::5025::SOCKET");
		MyVISA visa = new MyVISA();
		Assert.Equal(2, visa.FindResources().Length);
		Assert.Equal(new[] { "GPIB0::5::INSTR" }, visa.FindResources("GPIB?*INSTR"));
		Environment.SetEnvironmentVariable("VISA_RESOURCES", null);
		Assert.Empty(visa.FindResources());
	}

	[Fact]
	public void Ieee488_common_commands()
	{
		// The lambda captures opc, so changing it between calls changes the *OPC? reply.
		string opc = "1\n";
		using (FakeInstrument instrument = new FakeInstrument(line =>
			line == "*IDN?" ? "Maker,Model 7,SN 0019,1.02\n" :
			line == "*OPC?" ? opc :
			line == "*ESR?" ? "32\n" :
			line == "*STB?" ? "64\n" :
			line == "*ESE?" ? "0\n" :
			line == "*SRE?" ? "+0\n" :
			line == "*TST?" ? "0\n" : null))
		{
			SCPIBasicCommand scpi = new SCPIBasicCommand(Socket(instrument));
			Assert.Equal("Maker,Model 7,SN 0019,1.02\n", scpi.GetEquipmentIDInfo());
			Assert.True(scpi.IsCompleted());
			opc = "+1\n";
			// IsCompleted returns true for "1\n" but false for "+1\n".
			Assert.False(scpi.IsCompleted());
			Assert.Equal(32, scpi.QueryStandardEventStatusRegister());
			Assert.Equal(64, scpi.ReadStatusByte());
			Assert.False(scpi.IsEnableStandardEventStatus());
			Assert.True(scpi.IsEnableSeviceRequest());
			Assert.Equal("0\n", scpi.QuerySelfTest());
			// Drains the lines received so far, so the six Next calls below see only the commands
			// sent after this point.
			while (instrument.Received.TryTake(out _)) { }
			scpi.Reset();
			scpi.ClearStatus();
			scpi.OperationComplete();
			scpi.WaiteToContinue();
			scpi.EnableStandardEventStatus();
			scpi.EnableSeviceRequest();
			// Both enable calls set every bit with 255.
			Assert.Equal(new[] { "*RST", "*CLS", "*OPC", "*WAI", "*ESE 255", "*SRE 255" }, new[] { instrument.Next(), instrument.Next(), instrument.Next(), instrument.Next(), instrument.Next(), instrument.Next() });
		}
	}

	[Fact]
	public void Gpib_device_io_at_its_address()
	{
		using (FakeInstrument instrument = new FakeInstrument(line => line == "ID?" ? "GEN 3\n" : null))
		{
			// GPIB_TCP_ADDRESS holds a base port to which the primary address is added. With the
			// instrument on 40028 the variable reads localhost:40000, and device 28 reaches 40028.
			Environment.SetEnvironmentVariable("GPIB_TCP_ADDRESS", "localhost:" + (instrument.Port - 28));
			using (MyGPIB gpib = new MyGPIB(0, 28, 0))
			{
				gpib.Write("ID?\n");
				Assert.Equal("GEN 3\n", gpib.Read());
				// LastCount is 6, the byte count of "GEN 3\n".
				Assert.Equal(6, gpib.LastCount);

				ManualResetEvent done = new ManualResetEvent(false);
				string reply = null;
				// The write and the read are queued back to back, and the read's callback ends the
				// wait.
				gpib.AsyncWrite("ID?\n", r => gpib.EndWrite(r));
				gpib.AsyncRead(r => { reply = gpib.EndReadString(r); done.Set(); });
				Assert.True(done.WaitOne(5000));
				Assert.Equal("GEN 3\n", reply);

				done.Reset();
				Exception aborted = null;
				gpib.AsyncRead(r => { aborted = Record(() => gpib.EndReadString(r)); done.Set(); });
				// Terminate cancels the pending read, which has nothing to answer, and
				// EndReadString then throws an OperationCanceledException or a subtype of it.
				gpib.Terminate();
				Assert.True(done.WaitOne(5000));
				Assert.IsAssignableFrom<OperationCanceledException>(aborted);
			}
		}
	}

	[Fact]
	public void Escape_sequences_turn_into_control_characters_and_back()
	{
		Assert.Equal("*IDN?\r\n", CommonFunction.ReplaceCommonEscapeSequences("*IDN?\\r\\n"));
		Assert.Equal("*IDN?\\r\\n", CommonFunction.InsertCommonEscapeSequences("*IDN?\r\n"));
	}

	[Fact]
	public void Port_list_shows_the_serial_ports_of_this_machine()
	{
		using (PtyPair pair = new PtyPair())
		{
			// Both ends of a pair created just before this call are listed.
			Assert.Contains(pair.A, LinkItEntry.GetPorts());
			Assert.Contains(pair.B, LinkItEntry.GetPorts());
		}
	}
}
