/*
 * Computes the reflected CRC-32 with polynomial 0xEDB88320 from a 256-entry lookup table. CRC32's
 * static constructor builds the table once, and Crc32 shares it through the internal Table
 * property. CRC32 returns finished checksums for strings and byte arrays. Crc32 uses the
 * uninverted register to append a checksum to a buffer, check a buffer that ends in one, or fold a
 * 32-bit value into a small hash. Crc32 reads Table while setting up its static fields, which runs
 * CRC32's static constructor first, so the table is filled before any Crc32 method uses it.
 */
using System;
using System.Text;

namespace Zalleren.Net2.Utils
{
    public static class CRC32
    {
        static CRC32()
        {
            const uint polynomial = 0xedb88320;
            _crc32Table = new uint[256];
            // Each entry is byte i put through eight shift-and-xor rounds, so one lookup later
            // does eight bits of work; entry 0 stays 0.
            for (uint i = 0; i < 256; i++)
            {
                uint crc = i;
                for (uint j = 8; j > 0; j--)
                {
                    if ((crc & 1) == 1)
                    {
                        crc = (crc >> 1) ^ polynomial;
                    }
                    else
                    {
                        crc >>= 1;
                    }
                }
                _crc32Table[i] = crc;
            }
        }

        private static uint AddToCRC32(uint crc32, byte c)
        {
            // One table step: the low byte of the register xor the input byte picks the entry,
            // which is xored with the register shifted down one byte.
            crc32 = _crc32Table[(crc32 ^ c) & 0xFF] ^ (crc32 >> 8);
            return crc32;
        }

        public static uint GetCRC32(string s)
        {
            // Non-ASCII characters are replaced during encoding, so strings that differ only in
            // such characters give the same checksum.
            return GetCRC32(Encoding.ASCII.GetBytes(s));
        }

        public static uint GetCRC32(byte[] bytes)
        {
            // Starts from all ones and inverts at the end, giving the finished checksum; the Crc32
            // methods skip this inversion.
            uint crc32 = 0xffffffff;
            for (var i = 0; i < bytes.Length; i++)
            {
                char c = (char)bytes[i];
                crc32 = AddToCRC32(crc32, (byte)c);
            }
            crc32 = ~crc32;
            return crc32;
        }

        private static uint[] _crc32Table;

        internal static uint[] Table { get { return _crc32Table; } }
    }


    public class Crc32
    {
        /// <summary>
        /// Feeds the four low bytes of value in the order 3, 2, 0, 1, ignoring the high 32 bits and
        /// doing no final inversion; masking with 0x7FF keeps 11 bits, so the result is 0..2047.
        /// </summary>
        public static ushort CalcCrc32_1024(long value)
        {
            long crc32 = 0xFFFFFFFF;
            crc32 = (crc32 >> 8)
                    ^ _crc32Table[
                        ((value >> 24) & 0xFF)
                        ^ (crc32 & 0xFF)];
            crc32 = (crc32 >> 8)
                    ^ _crc32Table[
                        ((value >> 16) & 0xFF)
                        ^ (crc32 & 0xFF)];
            crc32 = (crc32 >> 8)
                    ^ _crc32Table[
                        ((value) & 0xFF)
                        ^ (crc32 & 0xFF)];
            crc32 = (crc32 >> 8)
                    ^ _crc32Table[
                        ((value >> 8) & 0xFF)
                        ^ (crc32 & 0xFF)];
            return (ushort)(crc32 & 0x7FF);
        }

        /// <summary>
        /// Same folding as above but in byte order 1, 2, 0, 3, keeping 12 bits, so the result is
        /// 0..4095.
        /// </summary>
        public static ushort CalcCrc32_512(long value)
        {
            long crc32 = 0xFFFFFFFF;
            crc32 = (crc32 >> 8)
                    ^ _crc32Table[
                        ((value >> 8) & 0xFF)
                        ^ (crc32 & 0xFF)];
            crc32 = (crc32 >> 8)
                    ^ _crc32Table[
                        ((value >> 16) & 0xFF)
                        ^ (crc32 & 0xFF)];
            crc32 = (crc32 >> 8)
                    ^ _crc32Table[
                        ((value) & 0xFF)
                        ^ (crc32 & 0xFF)];
            crc32 = (crc32 >> 8)
                    ^ _crc32Table[
                        ((value >> 24) & 0xFF)
                        ^ (crc32 & 0xFF)];
            return (ushort)(crc32 & 0xFFF);
        }


        public static byte[] AddCrc32(byte[] buffer)
        {
            uint crc32 = 0xFFFFFFFF;

            for (var i = 0; i < buffer.Length; i++)
            {
                crc32 = (crc32 >> 8)
                        ^ _crc32Table[
                            (buffer[i])
                            ^ (crc32 & 0xFF)];
            }
            // Array.Resize copies into a new array, so the caller must use the returned buffer.
            Array.Resize(ref buffer, buffer.Length + 4);
            // Each xor with 0xFF inverts one byte, so the finished checksum is stored low byte
            // first.
            buffer[buffer.Length - 4] = (byte)((crc32 ^ 0xFF) & 0xFF);
            buffer[buffer.Length - 3] = (byte)(((crc32 >> 8) ^ 0xFF) & 0xFF);
            buffer[buffer.Length - 2] = (byte)(((crc32 >> 16) ^ 0xFF) & 0xFF);
            buffer[buffer.Length - 1] = (byte)(((crc32 >> 24) ^ 0xFF) & 0xFF);
            return buffer;
        }

        public static uint GetCrc32(byte[] buffer)
        {
            uint crc32 = 0xFFFFFFFF;

            for (var i = 0; i < buffer.Length; i++)
            {
                crc32 = (crc32 >> 8)
                        ^ _crc32Table[
                            (buffer[i])
                            ^ (crc32 & 0xFF)];
            }
            // Returns the register without the final inversion, so the value is the bitwise NOT of
            // CRC32.GetCRC32 over the same bytes.
            return crc32;
        }

        public static uint GetCrc32(ArraySegment<byte> buffer)
        {
            uint crc32 = 0xFFFFFFFF;

            for (var i = 0; i < buffer.Count; i++)
            {
                crc32 = (crc32 >> 8)
                        ^ _crc32Table[
                            (buffer.Array[buffer.Offset + i])
                            ^ (crc32 & 0xFF)];
            }
            return crc32;
        }

        public static bool CheckCrc32(byte[] buffer)
        {
            try
            {
                uint crc32 = 0xFFFFFFFF;

                // Only the data before the four trailing checksum bytes goes through the table.
                for (var i = 0; i < buffer.Length - 4; i++)
                {
                    crc32 =
                        (crc32 >> 8)
                        ^ _crc32Table[
                            (buffer[i])
                            ^ (crc32 & 0xFF)];
                }
                // The trailing bytes hold the inverted register, and a register xored with its own
                // inverse is all ones; any change to data or checksum breaks the match.
                crc32 ^= (uint)((buffer[buffer.Length - 4] & 0xFF)
                               | ((buffer[buffer.Length - 3] & 0xFF) << 8)
                               | ((buffer[buffer.Length - 2] & 0xFF) << 16)
                               | ((buffer[buffer.Length - 1] & 0xFF) << 24));
                return crc32 == 0xFFFFFFFF;
            }
            catch (Exception ex)
            {
                // A null buffer, or one shorter than four bytes (negative index), ends here and
                // counts as a failed check.
                _logger.Error(ex);

                return false;
            }
        }

        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        private static uint[] _crc32Table = CRC32.Table;
    }
}
