/*
 * Computes the standard reflected CRC-32 over a byte array, an array slice, one 32-bit value, a
 * whole stream or the head of a writer's stream, and offers a busy-wait delay. Every CRC overload
 * shares one 256-entry table built once when the class loads. Each one inverts the incoming value
 * before and after its byte loop, so passing an earlier result back in as crc32val continues a
 * running checksum, and passing 0 starts a new one.
 */
using System;
using System.Text;
namespace ObnoNor
{
    public class ClassCommon
    {
        /// <summary>
        /// Lookup table for the reflected CRC-32 byte step (polynomial 0xEDB88320).
        /// </summary>
        private static uint[] crc32_tab = MakeCrc32Table();

        private static uint[] MakeCrc32Table()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    // Shifts one bit per step and XORs in the polynomial whenever the bit shifted
                    // out was set; after eight steps c is the CRC remainder for byte n.
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }
        public static uint calculate_ether_crc32(uint crc32val, byte[] s, int len)
        {
            int i = 0;
            // A null array gives 0 instead of throwing; len must not exceed s.Length.
            if(s == null)
            {
                return 0;
            }
            crc32val = crc32val ^ 0xffffffff;
            for(i = 0; i < len; i++)
            {
                // The table index is the low byte of the running value XOR the data byte, and the
                // remaining bits move down eight places.
                crc32val = crc32_tab[(int)(crc32val ^ s[i]) & 0xFF] ^(crc32val >> 8);
            }
            return crc32val ^ 0xffffffff;
        }
        public static uint calculate_ether_crc32(uint crc32val, byte[] s, uint iStart, int len)
        {
            uint i = 0;
            if(s == null)
            {
                return 0;
            }
            crc32val = crc32val ^ 0xffffffff;
            // The bound is computed as a long, so iStart + len cannot wrap around in uint; for
            // example, iStart 4 and len 3 cover s[4] through s[6].
            for(i = iStart; i < len + (long)iStart; i++)
            {
                crc32val = crc32_tab[(int)(crc32val ^ s[i]) & 0xFF] ^(crc32val >> 8);
            }
            return crc32val ^ 0xffffffff;
        }
        public static uint calculate_ether_crc32(uint crc32val, uint integer)
        {
            int i = 0;
            // GetBytes follows the machine's byte order, so a little-endian host feeds 0x11223344
            // as 44, 33, 22, 11.
            byte[] bytes = BitConverter.GetBytes(integer);
            crc32val = crc32val ^ 0xffffffff;
            for(i = 0;i < 4;i++)
            {
                crc32val = crc32_tab[(int)(crc32val ^ bytes[i]) & 0xFF] ^(crc32val >> 8);
            }
            return crc32val ^ 0xffffffff;
        }
        public static uint calculate_ether_crc32(uint crc32val, System.IO.Stream str)
        {
            int i = 0;
            int flen = 0;
            byte b = 0;
            try
            {
                // Rewinding makes the sum cover the whole stream whatever its current position,
                // and the stream is left at its end; a stream that cannot seek throws here and the
                // method returns 0.
                str.Position = 0;
                flen = (int)str.Length;
            }
            catch(Exception)
            {
                return 0;
            }
            crc32val = crc32val ^ 0xffffffff;
            for(i = 0; i < flen; i++)
            {
                try
                {
                    b = (byte)str.ReadByte();
                }
                catch(Exception)
                {
                    return 0;
                }
                crc32val = crc32_tab[(int)(crc32val ^ b) & 0xFF] ^(crc32val >> 8);
            }
            return crc32val ^ 0xffffffff;
        }
        public static uint calculate_ether_crc32(uint crc32val, System.IO.BinaryWriter str, int len)
        {
            int i = 0;
            byte[] bytes = new byte[len];
            // Rewinds to the start, so the checksum always covers the first len bytes of the
            // underlying stream, then goes back to where the writer was.
            long position = str.BaseStream.Position;
            str.BaseStream.Position = 0;
            str.BaseStream.Read(bytes, 0, len);
            str.BaseStream.Position = position;
            crc32val = crc32val ^ 0xffffffff;
            for(i = 0; i < len; i++)
            {
                crc32val = crc32_tab[(int)(crc32val ^ bytes[i]) & 0xFF] ^(crc32val >> 8);
            }
            return crc32val ^ 0xffffffff;
        }
        public static void Wait_ms(int ms)
        {
            // Spins the CPU on wall-clock time until at least ms milliseconds have passed; zero or
            // a negative value returns after a single check.
            var n = System.DateTime.Now;
            TimeSpan t = new TimeSpan();
            do
            {
                t = (System.DateTime.Now - n);
            }
            while(t.TotalMilliseconds < ms);
        }
        public ClassCommon() : base()
        {
        }
    }
}
