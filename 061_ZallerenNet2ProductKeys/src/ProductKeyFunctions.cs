using System;
using System.Text;

namespace Zalleren.Net2.ProductKeys
{
    internal static class ProductKeyFunctions
    {
        internal static byte GetKeyByte(int seed, byte val1, byte val2, byte val3)
        {
            int byte1Pos = val1 % 4;
            int byte2Pos = val2 % 3;
            uint val = (uint)seed;
            uint keyFrag = 0;
            if (byte1Pos % 2 == 0)
            {
                keyFrag = (((val >> (byte1Pos & 0x1f)) & 0xff) ^ ((val >> (byte2Pos & 0x1f) | val3)));
            }
            else
            {
                keyFrag = (((val >> (byte1Pos & 0x1f)) & 0xff) ^ ((val >> (byte2Pos & 0x1f)) & val3));
            }

            return (byte)BitConverter.GetBytes(keyFrag)[0];
        }

        internal static string CalculateCheckSum(string input)
        {
            ushort results = 0xffff;
            int index;
            byte[] buffer;
            ushort sum = 15417;
            uint result;


            if (input.Length <= 0)
                return "";

            buffer = Encoding.ASCII.GetBytes(input);


            for (index = 0; index < buffer.Length; index = index + 1)
            {

                results = (ushort)(results + buffer[index]);
                if (results > 0xffff)
                    results = (ushort)(results - 0xffff);

                sum = (ushort)(sum + results);
                if (sum > 0xffff)
                    sum = (ushort)(sum - 0xffff);

            }


            result = (uint)(sum << 16);
            result = result + results;
            return result.ToString("X");


        }

    }


}
