/*
 * Connects one serial port to any number of FIFOStream read buffers. GetReadBuffer wires each
 * buffer so its SendCmd output goes to Write, its StreamClosed removes it from StreamArr, and its
 * LowBuffer calls FillBuffer. Finalise closes the port and the log and undoes that wiring. The
 * port is opened, reconfigured and closed through the shared Com_Port only when comExist is true.
 * When it is false, Open reports success without touching a port and IsOpen stays false.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.IO;
using System.Text;
using System.Threading;

public partial class SyncStream : IDisposable
{
	
	private FileStream MyFile;
	private string FullFilePath;
	private DevConfigs.ReceiverBrand brand;
	private byte[] readBuf;
	private FIFOStream[] StreamArr;
	private Mutex FillBufferMut;
	private readonly Com_Port ComInterface;
	private unsafe void *ComhPort;
	private bool comExist;
	private int mBaudRate;
	private unsafe SByte* ComName;
	private int mReadTimeout;
	
	public BinaryWriter bw;
	public SyncStream BridgeStream;
	public string logfileName;
	public bool logfileType;
	public int logfileSize;
	/// <summary>
	/// Capacity of each new read buffer, also used as the log file stream's buffer size.
	/// </summary>
	private static int BufferSize = 65536;

	/// <summary>
	/// Opens nothing yet: Open connects portName at baudRate through Com_Port, and each buffer from
	/// GetReadBuffer recognises the binary frames of brand.
	/// </summary>
	public unsafe SyncStream(string portName, int baudRate, DevConfigs.ReceiverBrand brand)
		{
		this.ComInterface = new Com_Port();
		this.ComName = (SByte*)Marshal.StringToHGlobalAnsi(portName);
		this.mBaudRate = baudRate;
		this.brand = brand;
		this.comExist = true;
		this.StreamArr = new FIFOStream[0];
		this.FillBufferMut = new Mutex();
		this.readBuf = new byte[BufferSize];
		}

	/// <summary>
	/// Sends bytes to the port; the read buffers' SendCmd comes here.
	/// </summary>
	public unsafe void Write(byte[] buf, int offset, int count)
		{
		if (this.IsOpen)
			{
			fixed (byte* data = buf)
				{
				Module1.comWrite((CCom_Interface*)this.ComInterface.dllHandle, this.ComhPort, (sbyte*)(data + offset), count);
				}
			}
		}

	/// <summary>
	/// Hands what the port has received to every read buffer and to the log file; a buffer without
	/// room for it misses that data. A read buffer's LowBuffer comes here.
	/// </summary>
	public unsafe void FillBuffer(object sender, EventArgs e)
		{
		if (!this.IsOpen || !this.FillBufferMut.WaitOne(0))
			{
			return;
			}
		try
			{
			int count = 0;
			fixed (byte* data = this.readBuf)
				{
				Module1.comTryRead((CCom_Interface*)this.ComInterface.dllHandle, this.ComhPort, (sbyte*)data, this.readBuf.Length, &count);
				}
			if (count > 0)
				{
				foreach (FIFOStream f in this.StreamArr)
					{
					try
						{
						f.Write(this.readBuf, 0, count);
						}
					catch (OverflowException)
						{
						}
					}
				if (this.bw != null)
					{
					this.bw.Write(this.readBuf, 0, count);
					}
				}
			}
		finally
			{
			this.FillBufferMut.ReleaseMutex();
			}
		}

	private void RemoveReadBufferDummy(object sender, EventArgs e)
		{
		RemoveReadBuffer((FIFOStream) sender);
		}
	
	
	private void Finalise()
		{
		Close();
		this.LogPath = null;
		var index = 0;
		var streams = this.StreamArr;
		if (0 < streams.Length)
			{
			// Each buffer is marked ended so its readers drain what is left and stop, then
			// unhooked so it no longer calls into this object.
			do
				{
				FIFOStream f = streams[index];
				f.EndWrite();
				f.SendCommandEvent -= new FIFOStream.SendCommand(this.Write);
				f.StreamClosed -= new EventHandler(this.RemoveReadBufferDummy);
				f.LowBuffer -= new EventHandler(this.FillBuffer);
				index = index + 1;
				streams = this.StreamArr;
				}
			while (index < streams.Length);
			}
		}
		
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool Open()
		{
		bool Success;
		void *Ptr;
		if (this.comExist)
			{
			Success = false;
			// The loop runs at most once, because every path either sets Success or returns.
			while(Success == false)
				{
				try
					{
					Ptr = ComInterface.Open_Com(this.ComName, this.BaudRate);
					this.ComhPort = Ptr;
					// A null native handle signals failure. ComhPort is assigned before the check,
					// so it is null after a failed open.
					if (Ptr == null)
						{
						return false;
						}
					else
						{
						Success = true;
						}
					}
				catch (IOException)
					{
					return false;
					}
				catch (UnauthorizedAccessException)
					{
					return false;
					}
				}
			return true;
			}
		else
			{
			return true;
			}
		}
		
	/// <summary>
	/// Closes only when a handle exists and comExist is set. An exception from the native close is
	/// swallowed, and in that case ComhPort keeps its old value.
	/// </summary>
	public unsafe void Close()
		{
		if (this.ComhPort != null)
			{
			try
				{
				if (this.comExist)
					{
					var comhPort = ComhPort;
					if (comhPort != null)
						{
						this.ComInterface.Close_Com(comhPort);
						ComhPort = null;
						}
					}
				}
			catch (Exception)
				{
				}
			}
		}		
		
	/// <summary>
	/// Drops what waits at the port and in every read buffer.
	/// </summary>
	public void DiscardInBuffer()
		{
		foreach (FIFOStream f in this.StreamArr)
			{
			f.DiscardInBuffer();
			}
		}
		
	public FIFOStream GetReadBuffer()
		{
		FIFOStream f = new FIFOStream(BufferSize, this.brand);
		f.SendCommandEvent += new FIFOStream.SendCommand(this.Write);
		f.StreamClosed += new EventHandler(this.RemoveReadBufferDummy);
		f.LowBuffer += new EventHandler(this.FillBuffer);
		if (this.comExist == true)
			{
			// A threshold of 1 makes every read that finds the buffer not full raise LowBuffer and
			// so call FillBuffer.
			f.LowBufThreshold = 1;
			}
		// StreamArr grows by one for each buffer, and the new buffer is both stored last and
		// returned.
		Array.Resize(ref this.StreamArr, this.StreamArr.Length + 1);
		var streams = this.StreamArr;
		streams[streams.Length - 1] = f;
		var updated = this.StreamArr;
		return updated[updated.Length - 1];
		}
		
	public void RemoveReadBuffer(FIFOStream s)
		{
		var index = 0;
		var streams = this.StreamArr;
		var length = streams.Length;
		if (0 < length)
			{
			do
				{
				if ((object) streams[index] == (object) s)
					{
					break;
					}
				index++;
				}
			while (index < length);
			if (index < length)
				{
				// Removal moves the last element into the freed slot, so order is not kept; a
				// buffer that is not found leaves the array unchanged.
				streams[index] = streams[length - 1];
				
				Array.Resize(ref this.StreamArr, this.StreamArr.Length - 1);
				}
			}
		}
		
	public void CheckComStatus([MarshalAs(UnmanagedType.U1)]bool status)
		{
		this.comExist = status;
		}
		
	public unsafe void *Port
		{
		get
			{
			return this.ComhPort;
			}
		}
		
	public string LogPath
		{
		set
			{
			// A path opens the file for append with read sharing, and null stops logging. The old
			// writer is flushed and closed only after the new one is in place.
			var previousWriter = this.bw;
			if (value != null)
				{
				var fileStream = new FileStream(value, FileMode.Append, FileAccess.Write, FileShare.Read, SyncStream.BufferSize);
				this.bw = new BinaryWriter(fileStream, ASCIIEncoding.ASCII);
				}
			else
				{
				this.bw = null;
				}
			if (previousWriter != null)
				{
				previousWriter.Flush();
				previousWriter.Close();
				}
			}
		}
		
	public int ReadTimeout
		{
		get
			{
			return this.mReadTimeout;
			}
		set
			{
			this.mReadTimeout = value;
			}
		}
		
	/// <summary>
	/// Shares mReadTimeout with ReadTimeout, so setting either one changes both.
	/// </summary>
	public int WriteTimeout
		{
		get
			{
			return this.mReadTimeout;
			}
		set
			{
			this.mReadTimeout = value;
			}
		}
		
	public unsafe bool IsOpen
		{
		[return: MarshalAs(UnmanagedType.U1)]
		get
			{
			if (this.comExist == true)
				{
				return ComhPort != null;
				}
			else
				{
				return false;
				}
			}
		}
		
	public unsafe int BaudRate
		{
		get
			{
			if (this.comExist)
				{
				return this.mBaudRate;
				}
			else
				{
				return 0;
				}
			}
		set
			{
			// When comExist is false the set is ignored. With no open port the rate is only
			// stored, and Open later uses it.
			if (this.comExist)
				{
				var comhPort = this.ComhPort;
				if (comhPort != null)
					{
					ComInterface.Set_Com(comhPort, value);
					this.mBaudRate = value;
					}
				else
					{
					this.mBaudRate = value;
					}
				}
			}
		}
		
	/// <summary>
	/// ComInterface.Dispose runs in finally, so the native port object is released even if Finalise
	/// throws.
	/// </summary>
	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
		if (disposing)
			{
			try
				{
				Finalise();
				}
			finally
				{
				ComInterface.Dispose();
				}
			}
		}


	public void Dispose()
		{
		Dispose(true);
		GC.SuppressFinalize(this);
		}

}
