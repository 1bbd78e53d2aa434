/*
 * Converts between unsigned integers and little-endian byte arrays. The readers walk from the
 * highest byte down and shift left at each step. The writers emit the lowest byte first. The
 * record classes use these methods to pack and unpack their fixed layouts.
 */
using System;

namespace Zalleren.Net2.AirCommsServer
{
    public static class ConvertUtil
    {

        public static ushort ToUInt16(byte[] value, int offset)
        {
            ushort tmp = 0;

            // value[offset+1] becomes the high byte and value[offset] the low byte, so {0x34,
            // 0x12} gives 0x1234.
            for (var i = offset + 1; i >= offset; i--)
            {
                tmp = (ushort)(tmp << 8);
                tmp += value[i];
            }

            return tmp;
        }

        public static uint ToUInt32(byte[] value, int offset)
        {
            // At least four bytes must remain from offset, so a 6-byte array allows offsets 0 to
            // 2.
            if (value.Length - offset < 4)
                throw new Exception("Not enough data in byte array");

            uint tmp = 0;

            // The bytes {0x78, 0x56, 0x34, 0x12} at offset 0 give 0x12345678.
            for (var i = offset + 3; i >= offset; i--)
            {
                tmp = tmp << 8;
                tmp += value[i];
            }

            return tmp;
        }

        /// <summary>
        /// Six bytes fill the low 48 bits of the result, and the top 16 bits stay zero.
        /// </summary>
        public static ulong ToUInt48(byte[] value, int offset)
        {
            if (value.Length - offset < 6)
                throw new Exception("Not enough data in byte array");

            ulong tmp = 0;

            for (var i = offset + 5; i >= offset; i--)
            {
                tmp = tmp << 8;
                tmp += value[i];
            }

            return tmp;
        }

        public static byte[] ToByteArray(ushort value)
        {
            var retBytes = new byte[2];

            retBytes[0] = Convert.ToByte(value & 0xff);
            retBytes[1] = Convert.ToByte((value >>8) & 0xff);

            return retBytes;
        }

        public static byte[] ToByteArray(uint value)
        {
            var retBytes = new byte[4];

            retBytes[0] = Convert.ToByte(value & 0xff);
            retBytes[1] = Convert.ToByte((value >> 8) & 0xff);
            retBytes[2] = Convert.ToByte((value >> 16) & 0xff);
            retBytes[3] = Convert.ToByte((value >> 24) & 0xff);

            return retBytes;
        }

        /// <summary>
        /// Only the low 48 bits are written, and bits 48 to 63 of value are dropped.
        /// </summary>
        public static byte[] ToByteArray(ulong value)
        {
            var retBytes = new byte[6];

            retBytes[0] = Convert.ToByte(value & 0xff);
            retBytes[1] = Convert.ToByte((value >> 8) & 0xff);
            retBytes[2] = Convert.ToByte((value >> 16) & 0xff);
            retBytes[3] = Convert.ToByte((value >> 24) & 0xff);
            retBytes[4] = Convert.ToByte((value >> 32) & 0xff);
            retBytes[5] = Convert.ToByte((value >> 40) & 0xff);
            return retBytes;
        }

        /// <summary>
        /// Values above 0xffffff are rejected rather than truncated to three bytes.
        /// </summary>
        public static byte[] Uint24ToByteArray(uint value)
        {
            if (value > 0xffffff)
                throw new ArgumentOutOfRangeException("value", "Value too large to convert to 24 bit format");

            var retBytes = new byte[3];

            retBytes[0] = Convert.ToByte(value & 0xff);
            retBytes[1] = Convert.ToByte((value >> 8) & 0xff);
            retBytes[2] = Convert.ToByte((value >> 16) & 0xff);

            return retBytes;
        }


    }
}
