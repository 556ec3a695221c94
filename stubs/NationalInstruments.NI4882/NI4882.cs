/*
 * Stand-in for National Instruments' NationalInstruments.NI4882 driver assembly, which no registry
 * serves: only the members MyNI calls, written from their callers. The GPIB bus is reached over
 * TCP on this machine: the setting GPIB_TCP_ADDRESS ("host:port", an environment variable) names
 * where primary address 0 listens, and the device at primary address N listens on port + N.
 */
using System;
using System.Threading;

namespace NationalInstruments.NI4882
{
	[Flags]
	public enum GpibStatusFlags
	{
		None = 0,
		IOComplete = 0x100,
		End = 0x2000,
		Timeout = 0x4000,
		Error = 0x8000
	}

	public class Device : IDisposable
	{
		private readonly InstrumentLink link;

		public Device(int boardNumber, byte primaryAddress, byte secondaryAddress)
		{
			Tuple<string, int> address = InstrumentLink.Address("GPIB_TCP_ADDRESS", primaryAddress);
			if (address == null)
			{
				throw new InvalidOperationException("GPIB_TCP_ADDRESS is not set, so GPIB" + boardNumber + " cannot be reached");
			}
			link = new InstrumentLink(address.Item1, address.Item2);
		}

		public GpibStatusFlags LastStatus { get; private set; }

		public int LastCount
		{
			get { return link.LastCount; }
		}

		public bool SynchronizeCallbacks
		{
			get { return link.SynchronizeCallbacks; }
			set { link.SynchronizeCallbacks = value; }
		}

		public void Write(string data)
		{
			Run(t => { link.Write(data); return true; }, CancellationToken.None, GpibStatusFlags.IOComplete);
		}

		public string ReadString()
		{
			return Run(t => link.Read(int.MaxValue, t), CancellationToken.None, GpibStatusFlags.IOComplete | GpibStatusFlags.End);
		}

		public IAsyncResult BeginWrite(string data, AsyncCallback callback, object state)
		{
			return link.Begin(t => Run(c => { link.Write(data); return true; }, t, GpibStatusFlags.IOComplete), callback, state);
		}

		public void EndWrite(IAsyncResult asyncResult)
		{
			link.End<bool>(asyncResult);
		}

		public IAsyncResult BeginRead(AsyncCallback callback, object state)
		{
			return link.Begin(t => Run(c => link.Read(int.MaxValue, c), t, GpibStatusFlags.IOComplete | GpibStatusFlags.End), callback, state);
		}

		public string EndReadString(IAsyncResult asyncResult)
		{
			return link.End<string>(asyncResult);
		}

		public void AbortAsynchronousIO()
		{
			link.AbortAll();
		}

		public void Dispose()
		{
			link.Dispose();
		}

		/// <summary>Runs one transfer and keeps its status; a timeout or abort also sets Error.</summary>
		private T Run<T>(Func<CancellationToken, T> transfer, CancellationToken token, GpibStatusFlags done)
		{
			try
			{
				T value = transfer(token);
				LastStatus = done;
				return value;
			}
			catch (TimeoutException)
			{
				LastStatus = GpibStatusFlags.Error | GpibStatusFlags.Timeout;
				throw;
			}
			catch (Exception)
			{
				LastStatus = GpibStatusFlags.Error;
				throw;
			}
		}
	}
}
