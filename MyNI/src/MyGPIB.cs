/*
 * Wraps one NI-488.2 Device for string I/O at a GPIB board and address. device stays null until
 * Open, so every member except Dispose needs Open first. AsyncWrite and AsyncRead return no
 * handle, so the callback must pass its IAsyncResult to EndWrite or EndReadString, and Terminate
 * aborts whatever is pending.
 */
using NationalInstruments.NI4882;
namespace MyNI
{
	public class MyGPIB : System.IDisposable
	{
		private Device device;
		public delegate void AsyncCallbackRead(System.IAsyncResult result);
		public delegate void AsyncCallbackWrite(System.IAsyncResult result);

		#region Define any Property
		public GpibStatusFlags LastStatus
		{
			get
			{
				return this.device.LastStatus;
			}
		}

		public int LastCount
		{
			get
			{
				return this.device.LastCount;
			}
		}
		#endregion

		public MyGPIB()
		{
		}

		public MyGPIB(int boardId, int primaryAddress, int secondAddress, bool isAsync = false)
		{
			this.Open(boardId, primaryAddress, secondAddress, isAsync);
		}

		~MyGPIB()
		{
			this.Dispose();
		}

		public void Dispose()
		{
			if (this.device != null)
			{
				this.device.Dispose();
			}
			System.GC.SuppressFinalize(this);
		}

		public void Open(int boardId, int primaryAddress, int secondAddress, bool isAsync = false)
		{
			// Addresses are cast to byte unchecked, so 300 becomes 44; values pass through without
			// range checking.
			this.device = new Device(boardId, (byte)primaryAddress, (byte)secondAddress);
			if (isAsync)
			{
				this.device.SynchronizeCallbacks = true;
			}
		}

		public void Write(string writeStr)
		{
			this.device.Write(writeStr);
		}

		public string Read()
		{
			return this.device.ReadString();
		}

		public void AsyncWrite(string writeStr, AsyncCallbackWrite onWriteComplete)
		{
			this.device.BeginWrite(writeStr, onWriteComplete.Invoke, null);
		}

		public void AsyncRead(AsyncCallbackRead onreadComplete)
		{
			this.device.BeginRead(onreadComplete.Invoke, null);
		}

		public void Terminate()
		{
			// Aborts all pending asynchronous I/O on the device, not one chosen operation.
			this.device.AbortAsynchronousIO();
		}

		public void Close()
		{
			this.device.Dispose();
		}

		public void EndWrite(System.IAsyncResult result)
		{
			this.device.EndWrite(result);
		}

		public string EndReadString(System.IAsyncResult result)
		{
			return this.device.EndReadString(result);
		}
	}
}
