/*
 * Implements a fixed-size circular byte buffer that one side fills with Write or WriteByte, and
 * readers drain by byte, in blocks, or as whole lines or binary frames. ReadPos, WritePos and
 * m_Count describe the filled region; they are changed under ReadWriteMut, and InternalBuf.Length
 * is the capacity. Reads raise LowBuffer whenever the fill level is below m_LowBufThreshold times
 * the capacity, letting a subscriber refill the buffer. SendCmd passes outgoing bytes to
 * SendCommandEvent. The receiver brand chosen at construction fixes the prefix and length layout
 * ReadLine uses to recognise binary frames.
 */
using System;
using System.Threading;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

public class FIFOStream : IDisposable
	{
	public delegate void SendCommand(byte[] buf, int offset, int count);
	
	
	/// <summary>
	/// Ring storage: ReadPos is the next byte to read, WritePos the next slot to fill, and m_Count
	/// the bytes between them, all wrapping modulo the array length.
	/// </summary>
	private byte[] InternalBuf;
	private int ReadPos;
	private int WritePos;
	private int m_Count;

	
	/// <summary>
	/// m_ErrorOccured makes ReadLine stop with IOException; m_EndOfStream lets reads return -1 or
	/// null once the buffer is empty instead of waiting.
	/// </summary>
	private bool m_ErrorOccured;
	private bool m_EndOfStream;
	
	/// <summary>
	/// Milliseconds. It is -1 at construction, which disables the ReadLine timeout, but every
	/// ReadByte call overwrites it with 5000.
	/// </summary>
	private int m_ReadTimeout;
	
	
	/// <summary>
	/// Fraction of capacity below which reads raise LowBuffer. The default is 0.5; a value of 1
	/// raises it on every read unless the buffer is full.
	/// </summary>
	private double m_LowBufThreshold;
	/// <summary>
	/// Frame layout for ReadLine: two prefix bytes start a frame, a two-byte payload length sits
	/// PlayloadLenOffset bytes in, and AfterPLLength more bytes follow the payload.
	/// </summary>
	private byte[] BinaryDataPrefix;
	private int PlayloadLenOffset;
	private int AfterPLLength;
	private bool BigEndian;
	
	private Mutex ReadWriteMut;
	
	
	public FIFOStream(int BufSize, DevConfigs.ReceiverBrand Brand)
		{
		this.InternalBuf = new byte[BufSize];
		this.ReadWriteMut = new Mutex();
		this.DiscardInBuffer();
		
		this.m_ReadTimeout = -1;
		this.m_EndOfStream = false;
		this.m_ErrorOccured = false;
		
		this.m_LowBufThreshold = .5;
		// Example: an HD frame reads its little-endian length from frame bytes 4 and 5, while an
		// Ashtech frame reads a big-endian length from bytes 2 and 3.
		if (Brand == DevConfigs.ReceiverBrand.HD)
			{
			this.BinaryDataPrefix = new byte[]{0xf1, 0xd9};
			this.PlayloadLenOffset = 4;
			this.AfterPLLength = 2;
			this.BigEndian = false;
			}
		else if (Brand == DevConfigs.ReceiverBrand.Other)
			{
			this.BinaryDataPrefix = new byte[]{0xb5, 0x62};
			this.PlayloadLenOffset = 4;
			this.AfterPLLength = 2;
			this.BigEndian = false;
			}
		else if (Brand == DevConfigs.ReceiverBrand.Ashtech)
			{
			this.BinaryDataPrefix = new byte[]{0xa0, 0xa2};
			this.PlayloadLenOffset = 2;
			this.AfterPLLength = 4;
			this.BigEndian = true;
			}
		else if (Brand == DevConfigs.ReceiverBrand.Javad)
			{
			this.BinaryDataPrefix = new byte[]{0x81, 0xff};
			this.PlayloadLenOffset = 4;
			this.AfterPLLength = 2;
			this.BigEndian = false;
			}
		else
			{
			// Brands not listed get the same layout as Other.
			this.BinaryDataPrefix = new byte[]{0xb5, 0x62};
			this.PlayloadLenOffset = 4;
			this.AfterPLLength = 2;
			this.BigEndian = false;
			}
		}
	
	private void OnStreamClosed()
		{
		EventHandler handler = this.StreamClosed;
		if (handler != null)
			{
			handler(this, null);
			}
		}
		
		public event SendCommand SendCommandEvent;
		/// <summary>
		/// The raise helpers copy the delegate first, so a handler removed on another thread
		/// between the check and the call cannot cause a null invocation.
		/// </summary>
		protected void raise_SendCommandEvent(byte[] value0, int value1, int value2)
			{
			var eh = SendCommandEvent;
			if (eh != null)
				{
				eh(value0, value1, value2);
				}
			}
		
		public event EventHandler LowBuffer;
		protected void raise_LowBuffer(Object value0, EventArgs value1)
			{
			var eh = LowBuffer;
			if (eh != null)
				{
				eh(value0, value1);
				}
			}
		
		public event EventHandler StreamClosed;
		protected void raise_StreamClosed(Object value0, EventArgs value1)
			{
			var eh = StreamClosed;
			if (eh != null)
				{
				eh(value0, value1);
				}
			}

	
	/// <summary>
	/// Only notifies StreamClosed subscribers; the buffer contents, positions and flags are left as
	/// they are.
	/// </summary>
	public void Close()
		{
		EventHandler handler = this.StreamClosed;
		if (handler != null)
			{
			handler(this, null);
			}
		}
	
	
	/// <summary>
	/// Empties the buffer by zeroing both positions and the count; the bytes themselves are not
	/// cleared. When called from the constructor no handler is attached yet, so only the reset has
	/// an effect.
	/// </summary>
	public void DiscardInBuffer()
		{
		EventHandler handler = this.LowBuffer;
		if (handler != null)
			{
			handler(this, null);
			}
		this.ReadWriteMut.WaitOne();
		this.ReadPos = 0;
		this.WritePos = 0;
		this.m_Count = 0;
		this.ReadWriteMut.ReleaseMutex();
		}
	
	
	/// <summary>
	/// Sets both flags, so ReadLine throws IOException at its next loop check and IsOpen turns
	/// false.
	/// </summary>
	public void EndRead()
		{
		this.m_ErrorOccured = true;
		this.m_EndOfStream = true;
		}
	
	
	/// <summary>
	/// Marks only the end of input: readers still drain the remaining bytes, and IsOpen stays true
	/// until m_Count reaches 0.
	/// </summary>
	public void EndWrite()
		{
		this.m_EndOfStream = true;
		}
	
	
	/// <summary>
	/// Returns the next byte without consuming it, or -1 when empty; it neither waits nor takes the
	/// mutex.
	/// </summary>
	public int Peek()
		{
		if (this.m_Count < this.InternalBuf.Length * this.m_LowBufThreshold)
			{
			EventHandler handler = this.LowBuffer;
			if (handler != null)
				{
				handler(this, null);
				}
			}
		if (this.m_Count != 0)
			{
			return this.InternalBuf[this.ReadPos];
			}
		else
			{
			return -1;
			}
		}
	
	
	/// <summary>
	/// Copies at most min(count, m_Count) bytes and returns that number, so an empty buffer yields
	/// 0 rather than a wait.
	/// </summary>
	public int Read(byte[] buf, int offset, int count)
		{
		int firstPart;
		if (this.m_Count < this.InternalBuf.Length * this.m_LowBufThreshold)
			{
			EventHandler handler = this.LowBuffer;
			if (handler != null)
				{
				handler(this, null);
				}
			}
		this.ReadWriteMut.WaitOne();

		var toRead = count;
		var available = this.m_Count;

		if (count > available)
			{
			toRead = available;
			}

		var buffer = this.InternalBuf;

		var length = buffer.Length;
		var start = this.ReadPos;
		// Example: with capacity 8, ReadPos 6 and toRead 4, bytes 6 and 7 are copied first, then
		// bytes 0 and 1, and ReadPos becomes (6+4)%8 = 2.
		if (start + toRead > length)
			{
			firstPart = length - start;
			Array.Copy(buffer, start, buf, offset, firstPart);
			Array.Copy(this.InternalBuf, 0, buf, firstPart + offset, toRead - firstPart);
			}
		else
			{
			Array.Copy(buffer, start, buf, offset, toRead);
			}
		this.ReadPos = (this.ReadPos + toRead) % this.InternalBuf.Length;
		this.m_Count = this.m_Count - toRead;
		this.ReadWriteMut.ReleaseMutex();
		return toRead;
		}
	
	/// <summary>
	/// Blocking single-byte read that returns -1 only when input has ended and the buffer is empty,
	/// and throws TimeoutException when no byte comes in time.
	/// </summary>
	public int ReadByte()
		{
		byte value;
		int pos;
		if (this.m_EndOfStream)
			{
			if (this.m_Count == 0)
				{
				return -1;
				}
			}
		else if (this.m_Count < this.InternalBuf.Length * this.m_LowBufThreshold)
			{
			var handler = this.LowBuffer;
			if (handler != null)
				{
				handler(this, null);
				}
			}

		var start = Environment.TickCount;
		// Each call resets the timeout to 5000 ms, so the wait below gives up after about five
		// seconds whatever ReadTimeout held before.
		this.m_ReadTimeout = 5000;
		if (this.m_Count == 0)
			{
			// Polls every 20 ms and raises LowBuffer each round so a subscriber can refill; the
			// loop ends when data arrives, and the timeout throws.
			do
				{
				Thread.Sleep(20);
				if ((this.m_ReadTimeout > 0) &&
								(Environment.TickCount - start > this.m_ReadTimeout))
					{
					throw new TimeoutException("ReadByte Timeout");
					}
				var handler = this.LowBuffer;
				if (handler != null)
					{
					handler(this, null);
					}
				}
			while (this.m_Count == 0);
			}
		// Taking the byte and advancing ReadPos and m_Count happen together under the mutex, so a
		// concurrent Write sees a consistent count.
		this.ReadWriteMut.WaitOne();
		pos = this.ReadPos;
		var internalBuf = this.InternalBuf;
		value = internalBuf[pos];
		this.ReadPos = (pos + 1) % internalBuf.Length;
		this.m_Count = this.m_Count - 1;
		this.ReadWriteMut.ReleaseMutex();
		return value;
		}
	
	/// <summary>
	/// Returns one of two kinds of unit. If the bytes at ReadPos match BinaryDataPrefix, it returns
	/// a whole binary frame, prefix included. Otherwise it returns a text line up to LF, with a
	/// trailing CR dropped and neither byte included. It polls every 30 ms until a unit is ready.
	/// It returns null once input has ended with nothing left, and throws TimeoutException after
	/// ReadTimeout ms.
	/// </summary>
	public byte[] ReadLine()
		{
		int frameType;
		int payloadLength;
		int consumed;
		byte[] dst = null;
		int needed;
		bool firstScan;
		EventHandler handler;
		// readPos keeps how far the LF scan got, so later rounds resume from there instead of
		// rescanning from ReadPos.
		int readPos = this.ReadPos;
		firstScan = true;
		
		var tickCount = Environment.TickCount;
		
		// needed is the byte count required before the next step: 2 to test the prefix, then
		// enough for the length field, then the whole frame.
		needed = 2;
		frameType = 0;
		if (dst == null)
			{
			while(this.m_ErrorOccured == false)
				{
				if (this.m_Count < this.InternalBuf.Length * this.m_LowBufThreshold)
					{
					handler = this.LowBuffer;
					if (handler != null)
						{
						handler(this, null);
						}
					}
				var available = this.m_Count;
				if (available >= needed)
					{
					if (frameType == 0)
						{
						var pos = this.ReadPos;
						var buf = this.InternalBuf;
						
						var prefix = this.BinaryDataPrefix;
						
						// The prefix is tested only once per call; afterwards frameType 1 means
						// binary and -1 means text for the rest of the call.
						if ((buf[pos] == prefix[0] && buf[(pos + 1) % buf.Length] == prefix[1]))
						 {
						 frameType = 1;
						 needed = this.PlayloadLenOffset + 2;
						 }
						else
						{
	 						frameType = -1;
						}
					}
					if ((frameType > 0))
						{
						var lenOffset = this.PlayloadLenOffset;
						if (available >= lenOffset + 2)
							{
							byte[] buffer;
							int bufLength;
							if (this.BigEndian)
								{
								buffer = this.InternalBuf;
								bufLength = buffer.Length;
								var lenPos = lenOffset + this.ReadPos;
								// Example: length bytes 0x01 0x20 give 0x0120 = 288 here, while
								// the little-endian branch reads the same bytes as 0x2001 = 8193.
								payloadLength = (buffer[lenPos % bufLength] * 0x100) + buffer[(lenPos + 1) % bufLength];
								}
							else
								{
								buffer = this.InternalBuf;
								bufLength = buffer.Length;
								var lenPos = lenOffset + this.ReadPos;
								payloadLength = buffer[(lenPos + 1) % bufLength] * 0x100 + buffer[lenPos % bufLength];
}
							// Example with the HD layout and a payload of 10: 10 + 2 + 4 + 2 = 18
							// bytes, prefix included.
							var frameLength = ((payloadLength + this.AfterPLLength) + lenOffset) + 2;
							// A frame longer than the whole buffer could never be held, so a
							// single byte is returned instead, which removes the first prefix byte
							// from the buffer.
							if (frameLength > bufLength)
								{
								dst = new byte[1];
								this.Read(dst, 0, 1);
								}
							else
								{
								needed = frameLength;
								// If the frame is not complete yet, the raised needed value makes
								// the loop wait until that many bytes are buffered.
								if (available >= frameLength)
									{
									dst = new byte[frameLength];
									this.Read(dst, 0, frameLength);
									}
								}
							}
						}
					else
						{
						int lineLength;
						// Holding the mutex keeps WritePos and the bytes fixed while the scan
						// runs.
						this.ReadWriteMut.WaitOne();
						var linePos = readPos;
						var writePos = this.WritePos;
						var found = false;
						while (true)
							{
							// The scan runs from readPos toward WritePos. firstScan lets the first
							// step proceed even when readPos equals WritePos, which happens when
							// the buffer is exactly full. The scan stops at the array end, and
							// readPos then wraps to 0 so the next round continues from the start.
							if (linePos == writePos || linePos >= this.InternalBuf.Length)
								{
								if (!firstScan)
									{
									break;
									}
								}
							firstScan = false;
							if (this.InternalBuf[linePos] == 10)
								{
								found = true;
								break;
								}
							linePos++;
							}
						if (found)
							{
							var start = this.ReadPos;

							var diff = linePos - start;
							lineLength = diff;
							// A negative distance means the line wraps. Example: with capacity 16,
							// ReadPos 14 and the LF at index 2, the distance is 2-14 = -12, so the
							// length is 16-12 = 4 bytes.
							if (lineLength < 0)
								{
								lineLength = this.InternalBuf.Length + diff;
								}
							// consumed counts the LF itself; a CR just before the LF is then
							// dropped from the copy but still consumed.
							consumed = lineLength + 1;
							if (linePos != start)
								{
								var buffer = this.InternalBuf;
								var bufLength = buffer.Length;
								if (buffer[((linePos + bufLength) - 1) % bufLength] == 13)
									{
									lineLength--;
									}
								}
							dst = new byte[lineLength];


							// When the LF lies before ReadPos, the text runs to the array end and
							// continues from index 0. If the CR trim leaves all the text in the
							// tail, one copy is enough.
							if (linePos < start)
								{
								var buffer = this.InternalBuf;
								var tail = buffer.Length - start;
								if (tail > lineLength)
									{
									Array.Copy(buffer, start, dst, 0, lineLength);
									}
								else
									{
									Array.Copy(buffer, start, dst, 0, tail);
									Array.Copy(this.InternalBuf, 0, dst, tail, lineLength - tail);
									}
								}
							else
								{
								Array.Copy(this.InternalBuf, start, dst, 0, lineLength);
								}
							this.m_Count = this.m_Count - consumed;
							this.ReadPos = (linePos + 1) % this.InternalBuf.Length;
							}
						this.ReadWriteMut.ReleaseMutex();
						readPos = linePos % this.InternalBuf.Length;
						}
					}
				if (dst != null)
					{
					return dst;
					}
				if (this.m_EndOfStream)
					{
					// At end of input, leftover text with no final LF, even a single byte too
					// short to test for a prefix, gets one appended and the loop runs again, so
					// the last partial line is still returned.
					if ((((this.m_Count > 0) && (frameType <= 0)) && (this.InternalBuf[this.ReadPos] != 10)))
						{
						this.WriteByte(10);
						continue;
						}
					return dst;
					}
				if (this.m_ReadTimeout > 0 && Environment.TickCount - tickCount > this.m_ReadTimeout)
					{
					throw new TimeoutException("ReadLine Timeout");
					}

				Thread.Sleep(30);
				}
				
			// Reached only after m_ErrorOccured is set, for example by EndRead.
			throw new IOException("An error occured at SerialPort");
			}
		return dst;
		}
	
	
	/// <summary>
	/// Changes the capacity by first unrolling the ring so unread data starts at index 0, then
	/// resizing. When shrinking, only the first value bytes are kept and m_Count is capped.
	/// Example: with capacity 8, ReadPos 5 and 4 bytes, indexes 5, 6, 7 and 0 move to 0 through 3,
	/// giving ReadPos 0 and WritePos 4.
	/// </summary>
	public void SetLength(int value)
		{
		byte[] destinationArray = new byte[this.InternalBuf.Length];
		this.ReadWriteMut.WaitOne();
		
		var tailSource = this.InternalBuf;
		var tailStart = this.ReadPos;
		Array.Copy(tailSource, tailStart, destinationArray, 0, tailSource.Length - tailStart);
		var wrapLength = this.ReadPos;
		var wrapSource = this.InternalBuf;
		Array.Copy(wrapSource, 0, destinationArray, wrapSource.Length - wrapLength, wrapLength);
		
		Array.Resize(ref destinationArray, value);
		this.ReadPos = 0;
		var length = destinationArray.Length;
		if (this.m_Count > length)
			{
			this.m_Count = length;
			}
		this.WritePos = this.m_Count;
		this.InternalBuf = destinationArray;
		this.ReadWriteMut.ReleaseMutex();
		}
	
	
	/// <summary>
	/// Does not touch the buffer: the bytes go only to SendCommandEvent subscribers, and with none
	/// attached nothing is sent.
	/// </summary>
	public void SendCmd(byte[] buf, int offset, int count)
		{
		SendCommand handler = this.SendCommandEvent;
		if (handler != null)
			{
			handler(buf, offset, count);
			}
		}
	
	
	public void SendCmd(string s)
		{
		SendCommand handler;
		int byteCount = s.Length;
		// The string is encoded as ASCII and sent from offset 0, with s.Length as the count.
		var buffer = ASCIIEncoding.ASCII.GetBytes(s);
		handler = this.SendCommandEvent;
		if (handler != null)
			{
			handler(buffer, 0, byteCount);
			}
		}
	
	public void Write(byte[] buf, int offset, int count)
		{
		// A write that exceeds the free space is rejected whole with OverflowException, so no
		// partial data is stored; the wrapped copy splits like the one in Read.
		if (this.m_Count + count > this.InternalBuf.Length)
			{
			throw new OverflowException("Internal buffer overflowed");
			}
		this.ReadWriteMut.WaitOne();
		var internalBuf = this.InternalBuf;
		var length = internalBuf.Length;
		var writePos = this.WritePos;
		if (writePos + count > length)
			{
			var firstPart = length - writePos;
			Array.Copy(buf, offset, internalBuf, writePos, firstPart);
			Array.Copy(buf, firstPart + offset, this.InternalBuf, 0, count - firstPart);
			}
		else
			{
			Array.Copy(buf, offset, internalBuf, writePos, count);
			}
		this.WritePos = (this.WritePos + count) % this.InternalBuf.Length;
		this.m_Count = this.m_Count + count;
		this.ReadWriteMut.ReleaseMutex();
		}
	
	
	public void WriteByte(byte value)
		{
		// Because of >=, this method never fills the last free slot, while Write may fill the
		// buffer completely.
		if ((this.m_Count + 1) >= this.InternalBuf.Length)
			{
			throw new OverflowException("Internal buffer overflowed");
			}
		this.ReadWriteMut.WaitOne();
		this.InternalBuf[this.WritePos] = value;
		this.WritePos = (this.WritePos + 1) % this.InternalBuf.Length;
		this.m_Count = this.m_Count + 1;
		this.ReadWriteMut.ReleaseMutex();
		}
	


	public double LowBufThreshold
		{
		get
			{
			return this.m_LowBufThreshold;
			}
		set
			{
			this.m_LowBufThreshold = value;
			}
		}
	/// <summary>
	/// True while no error is flagged and either input has not ended or unread bytes remain.
	/// </summary>
	public bool IsOpen
		{
		[return: MarshalAs(UnmanagedType.U1)]
		get
			{
			if (!this.m_ErrorOccured)
				{
				if (!this.m_EndOfStream || (this.m_Count != 0))
					{
					return true;
					}
				}
			return false;
			}
		}
	public int Count
		{
		get
			{
			return this.m_Count;
			}
		}
	public int Length
		{
		get
			{
			return this.InternalBuf.Length;
			}
		}
	public int ReadTimeout
		{
		get
			{
			return this.m_ReadTimeout;
			}
		set
			{
			this.m_ReadTimeout = value;
			}
		}
	public byte[] BinaryPrefix
		{
		get
			{
			return this.BinaryDataPrefix;
			}
		}
	


	/// <summary>
	/// Disposing only raises StreamClosed, which lets the owner unhook and drop this buffer.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
		if (disposing)
			{
			this.OnStreamClosed();
			}
		}


	public void Dispose()
		{
		Dispose(true);
		GC.SuppressFinalize(this);
		}
	
	}
