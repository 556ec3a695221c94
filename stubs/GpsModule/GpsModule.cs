/*
 * Stand-in for an MT3335 GPS module in download mode, which cannot be had here: a small program
 * on one end of a serial line (a socat pseudo-terminal) that answers ClassL89H_DL's download in
 * ClassBaseDownLoad's frames. It answers the sync byte 0x5A with A5 5A at any time between frames,
 * which starts a new session as a module powered again would, then frames
 *   AA cmd1 cmd2 len(2, big-endian) payload CRC-32(4, big-endian, over cmd..payload) 55
 * with 14-byte replies AA cmd1|0x80 cmd2 00 04 cmd1 cmd2 00 status CRC-32(bytes 1..8) 55, where a
 * frame whose CRC is wrong gets status 2 (CRC error). Commands: 01 start the download agent,
 * 02 firmware size and CRC, 03 erase an area (0xCC follows when it is erased), 04 a data block at
 * an offset, 05 end: the image is kept only if its size and CRC are the ones announced.
 * Usage: GpsModule <port> <image file to write> [--line-noise]; --line-noise puts a stray 0x55
 * ahead of the first reply and flips a bit of the first data block on its way in, as a noisy line
 * would. On a pseudo-terminal it runs, as Mono's serial ports need, with bin/libptymodem.so
 * preloaded.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;

static class GpsModule
{
	private static readonly uint[] table = new uint[256];

	static int Main(string[] args)
	{
		for (uint n = 0; n < 256; n++)
		{
			uint c = n;
			for (int k = 0; k < 8; k++)
			{
				c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
			}
			table[n] = c;
		}
		bool noise = args.Length > 2 && args[2] == "--line-noise", stray = noise;
		using (SerialPort port = new SerialPort(args[0], 115200))
		{
			port.Open();
			Stream line = port.BaseStream;
			MemoryStream image = new MemoryStream();
			uint size = 0, crc = 0;
			while (true)
			{
				int head;
				try
				{
					head = line.ReadByte();
				}
				catch (TimeoutException)
				{
					continue;
				}
				if (head < 0)
				{
					return 0;
				}
				if (head == 0x5A)
				{
					Send(line, new byte[] { 0xA5, 0x5A });
					continue;
				}
				if (head != 0xAA)
				{
					continue;
				}
				byte[] top = Read(line, 4);
				int length = top[2] << 8 | top[3];
				byte[] rest = Read(line, length + 5);
				byte[] body = new byte[4 + length];
				Array.Copy(top, body, 4);
				Array.Copy(rest, 0, body, 4, length);
				if (noise && top[0] == 0x04)
				{
					body[4 + length / 2] ^= 0x10;
					noise = false;
				}
				byte status = BigEndian(rest, length) == Crc(0, body) && rest[length + 4] == 0x55 ? Run(top[0], body, ref image, ref size, ref crc, args[1]) : (byte)2;
				Reply(line, top[0], top[1], status, stray);
				stray = false;
				if (top[0] == 0x03 && status == 0)
				{
					Thread.Sleep(50);
					Send(line, new byte[] { 0xCC });
				}
			}
		}
	}

	/// <summary>Carries out one command and gives its status: 0 done, 4 unknown command, 20 bad image.</summary>
	private static byte Run(byte command, byte[] body, ref MemoryStream image, ref uint size, ref uint crc, string imageFile)
	{
		switch (command)
		{
			case 0x01:
			case 0x03:
				return 0;
			case 0x02:
				size = BigEndian(body, 4);
				crc = BigEndian(body, 8);
				image = new MemoryStream();
				return 0;
			case 0x04:
				image.Position = BigEndian(body, 4);
				image.Write(body, 8, body.Length - 8);
				return 0;
			case 0x05:
				byte[] received = image.ToArray();
				if (received.Length != size || Crc(Crc(0, BitConverter.GetBytes(size)), received) != crc)
				{
					return 20;
				}
				File.WriteAllBytes(imageFile, received);
				return 0;
			default:
				return 4;
		}
	}

	private static void Reply(Stream line, byte command1, byte command2, byte status, bool stray)
	{
		byte[] reply = { 0xAA, (byte)(command1 | 0x80), command2, 0, 4, command1, command2, 0, status, 0, 0, 0, 0, 0x55 };
		byte[] check = new byte[8];
		Array.Copy(reply, 1, check, 0, 8);
		uint crc = Crc(0, check);
		for (int i = 0; i < 4; i++)
		{
			reply[9 + i] = (byte)(crc >> (24 - 8 * i));
		}
		Send(line, stray ? new byte[] { 0x55 }.Concat(reply).ToArray() : reply);
	}

	private static void Send(Stream line, byte[] data)
	{
		line.Write(data, 0, data.Length);
		line.Flush();
	}

	private static byte[] Read(Stream line, int count)
	{
		byte[] data = new byte[count];
		for (int done = 0; done < count;)
		{
			int got = line.Read(data, done, count - done);
			if (got <= 0)
			{
				throw new EndOfStreamException();
			}
			done += got;
		}
		return data;
	}

	private static uint BigEndian(byte[] data, int offset)
	{
		return (uint)(data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3]);
	}

	/// <summary>CRC-32 (reflected, 0xEDB88320) continuing from an earlier result.</summary>
	private static uint Crc(uint crc, byte[] data)
	{
		crc ^= 0xFFFFFFFF;
		foreach (byte b in data)
		{
			crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
		}
		return crc ^ 0xFFFFFFFF;
	}
}
