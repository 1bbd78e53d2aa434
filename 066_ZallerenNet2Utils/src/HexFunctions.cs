using System;
using System.Globalization;
using System.Text;

namespace Zalleren.Net2.Utils
{
    public static class HexFunctions
    {
        /// <summary>
        /// Two upper-case hex digits per byte, no separators: {0x0A, 0xFF} gives "0AFF".
        /// </summary>
        public static string ByteArrayToHexEncStr(this byte[] data)
        {
            StringBuilder sb = new StringBuilder(data.Length * 2);
            for (int i = 0; i < data.Length; i++)
            {
                sb.Append(data[i].ToString("X2", CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        /// <summary>
        /// As ByteArrayToHexEncStr, last byte first.
        /// </summary>
        public static string ByteArrayToReversedHexEncStr(byte[] data)
        {
            byte[] reversed = (byte[])data.Clone();
            Array.Reverse(reversed);
            return ByteArrayToHexEncStr(reversed);
        }

        /// <summary>
        /// As ByteArrayToReversedHexEncStr, of the first length bytes only.
        /// </summary>
        public static string ByteArrayToReversedHexEncStr(byte[] data, uint length)
        {
            byte[] first = new byte[length];
            Array.Copy(data, first, length);
            return ByteArrayToReversedHexEncStr(first);
        }

        /// <summary>
        /// Reverse of ByteArrayToHexEncStr: each pair of hex digits gives one byte.
        /// </summary>
        public static byte[] HexEncStrToByteArray(string hex)
        {
            byte[] result = new byte[hex.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return result;
        }

        /// <summary>
        /// Each pair of decimal digits gives one byte: "0123" gives {1, 23}.
        /// </summary>
        public static byte[] DecEncStrToByteArray(string dec)
        {
            byte[] result = new byte[dec.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = byte.Parse(dec.Substring(i * 2, 2), NumberStyles.None, CultureInfo.InvariantCulture);
            }
            return result;
        }

        /// <summary>
        /// The value of length ASCII hex digits starting at offset: "C0" gives 192.
        /// </summary>
        public static uint UintValueFromASCIIByteArray(byte[] data, int offset, int length)
        {
            return uint.Parse(Encoding.ASCII.GetString(data, offset, length), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
    }
}
