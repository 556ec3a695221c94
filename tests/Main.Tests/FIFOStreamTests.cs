/*
 * Exercises FIFOStream, a fixed-size ring buffer of bytes. It covers byte and block reads across
 * the wrap point, line reads that drop line ends, and binary frames of each receiver brand
 * returned whole. It also covers read timeouts, the end of input and the LowBuffer request for
 * more data. Each test builds its own buffer through Filled, so no state is shared between tests.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

public class FIFOStreamTests
{
	private static FIFOStream Filled(int size, DevConfigs.ReceiverBrand brand, params byte[] data)
	{
		FIFOStream fifo = new FIFOStream(size, brand);
		fifo.Write(data, 0, data.Length);
		return fifo;
	}

	[Fact]
	public void Bytes_and_blocks_come_out_in_order_across_the_wrap()
	{
		// Size 8 holding bytes 1 to 6: reading four leaves 5 and 6, and the next four bytes wrap
		// round to the start of the storage.
		FIFOStream fifo = Filled(8, DevConfigs.ReceiverBrand.Other, 1, 2, 3, 4, 5, 6);
		byte[] block = new byte[4];
		Assert.Equal(4, fifo.Read(block, 0, 4));
		fifo.Write(new byte[] { 7, 8, 9, 10 }, 0, 4);
		// Peek shows 5 without taking it, so ReadByte still returns 5.
		Assert.Equal(5, fifo.Peek());
		Assert.Equal(5, fifo.ReadByte());
		// Only five bytes remain, so Read returns 5 and leaves the last three places of the new
		// block at zero.
		Assert.Equal(5, fifo.Read(block = new byte[8], 0, 8));
		Assert.Equal(new byte[] { 6, 7, 8, 9, 10, 0, 0, 0 }, block);
		Assert.Equal(0, fifo.Count);
		// On an empty buffer Peek returns -1 at once instead of waiting.
		Assert.Equal(-1, fifo.Peek());
		Assert.Throws<OverflowException>(() => fifo.Write(new byte[9], 0, 9));
		// After seven bytes go in, a single further WriteByte overflows.
		fifo.Write(new byte[7], 0, 7);
		Assert.Throws<OverflowException>(() => fifo.WriteByte(1));
	}

	[Fact]
	public void Lines_drop_their_line_ends_even_across_the_wrap()
	{
		// Here 23 bytes sit in a 32-byte buffer. One line ends in CR LF and the next in LF alone,
		// and ReadLine returns each without its ending.
		FIFOStream fifo = Filled(32, DevConfigs.ReceiverBrand.HD, Encoding.ASCII.GetBytes("$GPRMC,1*2A\r\n$GPVTG*00\n"));
		Assert.Equal("$GPRMC,1*2A", Encoding.ASCII.GetString(fifo.ReadLine()));
		Assert.Equal("$GPVTG*00", Encoding.ASCII.GetString(fifo.ReadLine()));
		// These 15 bytes run from position 23 past the end at 32, so this line is split across the
		// wrap.
		byte[] next = Encoding.ASCII.GetBytes("$GPGSA,A,3*1E\r\n");
		fifo.Write(next, 0, next.Length);
		Assert.Equal("$GPGSA,A,3*1E", Encoding.ASCII.GetString(fifo.ReadLine()));
	}

	[Theory]
	[InlineData(DevConfigs.ReceiverBrand.HD, new byte[] { 0xf1, 0xd9, 6, 1, 3, 0, 0xa, 0xb, 0xc, 0x11, 0x22 })]
	[InlineData(DevConfigs.ReceiverBrand.Other, new byte[] { 0xb5, 0x62, 6, 1, 3, 0, 0xa, 0xb, 0xc, 0x11, 0x22 })]
	[InlineData(DevConfigs.ReceiverBrand.Javad, new byte[] { 0x81, 0xff, 6, 1, 3, 0, 0xa, 0xb, 0xc, 0x11, 0x22 })]
	[InlineData(DevConfigs.ReceiverBrand.Ashtech, new byte[] { 0xa0, 0xa2, 0, 3, 0xa, 0xb, 0xc, 1, 2, 0xb0, 0xb3 })]
	public void Binary_frames_of_each_brand_come_whole_with_the_line_after_them(DevConfigs.ReceiverBrand brand, byte[] frame)
	{
		// Each brand has its own two-byte frame header. The 11-byte frame comes back from one
		// ReadLine in full, and the text written after it comes back as the next line.
		FIFOStream fifo = Filled(64, brand, frame);
		byte[] text = Encoding.ASCII.GetBytes("$GPGLL*1\r\n");
		fifo.Write(text, 0, text.Length);
		Assert.Equal(frame, fifo.ReadLine());
		Assert.Equal("$GPGLL*1", Encoding.ASCII.GetString(fifo.ReadLine()));
	}

	[Fact]
	public void A_frame_longer_than_the_buffer_gives_up_its_first_byte()
	{
		// In a 16-byte buffer this frame cannot be completed, so ReadLine gives up only the first
		// header byte and keeps the other five for later reads.
		FIFOStream fifo = Filled(16, DevConfigs.ReceiverBrand.Other, 0xb5, 0x62, 1, 1, 0xff, 0);
		Assert.Equal(new byte[] { 0xb5 }, fifo.ReadLine());
		Assert.Equal(5, fifo.Count);
	}

	[Fact]
	public void An_unfinished_line_times_out_and_the_end_of_input_releases_it()
	{
		FIFOStream fifo = Filled(32, DevConfigs.ReceiverBrand.Other, Encoding.ASCII.GetBytes("$GPZDA"));
		// With a 100 ms timeout, a line that never ends throws TimeoutException and leaves its
		// bytes in place, as the ReadByte of '$' that follows shows.
		fifo.ReadTimeout = 100;
		Assert.Throws<TimeoutException>(() => fifo.ReadLine());
		Assert.Equal((byte)'$', fifo.ReadByte());
		fifo.Read(new byte[5], 0, 5);
		// Unlike Peek, ReadByte on an empty buffer waits out the timeout and throws.
		Assert.Throws<TimeoutException>(() => fifo.ReadByte());
		Assert.Equal(0, fifo.Count);
		fifo.Write(Encoding.ASCII.GetBytes("$GPZDA"), 0, 6);
		// EndWrite marks the end of input, but the buffer stays open while bytes remain. ReadLine
		// then releases the unended text, and only after that do ReadLine give null, ReadByte give
		// -1 and IsOpen turn false.
		fifo.EndWrite();
		Assert.True(fifo.IsOpen);
		Assert.Equal("$GPZDA", Encoding.ASCII.GetString(fifo.ReadLine()));
		Assert.Null(fifo.ReadLine());
		Assert.Equal(-1, fifo.ReadByte());
		Assert.False(fifo.IsOpen);
	}

	[Fact]
	public void Reads_ask_for_more_below_the_threshold_and_a_read_error_ends_lines()
	{
		// LowBuffer fires on the read that leaves 3 of 10 bytes, not on the one that leaves 4.
		FIFOStream fifo = Filled(10, DevConfigs.ReceiverBrand.Other, 1, 2, 3, 4, 5);
		int asked = 0;
		fifo.LowBuffer += (s, e) => asked++;
		fifo.ReadByte();
		Assert.Equal(0, asked);
		fifo.ReadByte();
		Assert.Equal(1, asked);
		// EndRead closes the buffer, and a later ReadLine throws IOException rather than returning
		// null.
		fifo.EndRead();
		Assert.False(fifo.IsOpen);
		Assert.Throws<IOException>(() => fifo.ReadLine());
	}
}
