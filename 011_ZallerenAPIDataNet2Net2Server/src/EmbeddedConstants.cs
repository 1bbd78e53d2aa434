/*
 * Serves numeric constants and typed arrays that are read from binary data. A nested singleton is
 * built on first use. It opens an embedded resource of the executing assembly, using the name that
 * GetResourceName computes, and passes the stream through ho.bco. It then reads four
 * count-prefixed tables of int, long, float and double values, and the public getters index those
 * tables by key. ReadArray works separately: it decodes one array from a byte buffer and picks the
 * element type from a code byte.
 */
using System;
using System.IO;
using System.Reflection;

internal class EmbeddedConstants
{
    private class ConstantData
    {
        internal static readonly ConstantData Instance;

        internal int[] Int32Values;

        internal long[] Int64Values;

        internal float[] SingleValues;

        internal double[] DoubleValues;

        private static readonly ResourceNameProvider ResourceName;

        static ConstantData()
        {
            // ResourceName must be assigned before Instance is built, because the private
            // constructor calls ResourceName(), which would be a null delegate otherwise.
            ResourceName = new ResourceNameProvider(GetResourceName);
            Instance = new ConstantData();
        }

        private ConstantData()
        {
            Stream stream = ho.bco(Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceName()));
            Load(stream);
        }

        private void Load(Stream stream)
        {
            BinaryReader binaryReader = new BinaryReader(stream);
            // Each table starts with a count XORed with its own mask. If the count decodes to zero
            // or less, that array stays null, and the matching getter then throws
            // NullReferenceException.
            int num = binaryReader.ReadInt32() ^ 901150799;
            if (num > 0)
            {
                Int32Values = new int[num];
                // Fills from the last index down, so the first value read lands at index count-1;
                // with a count of 3, the reads are stored at indexes 2, 1 and 0 in that order.
                while (--num >= 0)
                {
                    Int32Values[num] = binaryReader.ReadInt32() ^ 2110552366;
                }
            }
            num = binaryReader.ReadInt32() ^ 1500608292;
            if (num > 0)
            {
                Int64Values = new long[num];
                while (--num >= 0)
                {
                    // The int mask is widened to long and is non-negative, so the XOR flips only
                    // low bits and leaves the upper 32 bits as read.
                    Int64Values[num] = binaryReader.ReadInt64() ^ 854874238;
                }
            }
            num = binaryReader.ReadInt32() ^ 401784901;
            if (num > 0)
            {
                SingleValues = new float[num];
                while (--num >= 0)
                {
                    // Float and double values are stored unmasked.
                    SingleValues[num] = binaryReader.ReadSingle();
                }
            }
            num = binaryReader.ReadInt32() ^ 1241869910;
            if (num > 0)
            {
                DoubleValues = new double[num];
                while (--num >= 0)
                {
                    DoubleValues[num] = binaryReader.ReadDouble();
                }
            }
        }

        internal static Array ReadArray(Stream stream)
        {
            BinaryReader binaryReader = new BinaryReader(stream);
            // Layout is a masked element count, a type name and a code byte. Code 1 returns a byte
            // array and code 2 a char array, both without using the type name.
            int num = binaryReader.ReadInt32() ^ 1707417;
            string text = binaryReader.ReadString();
            byte b = binaryReader.ReadByte();
            if (b == 1)
            {
                byte[] array = new byte[num];
                binaryReader.Read(array, 0, num);
                return array;
            }
            if (b == 2)
            {
                return binaryReader.ReadChars(num);
            }
            // Passing true makes GetType throw if the name cannot be resolved.
            Array array2 = Array.CreateInstance(Type.GetType(text, true), num);
            FillArray(b, array2, num, binaryReader);
            return array2;
        }

        private static void FillArray(byte code, Array value, int length, BinaryReader reader)
        {
            // Each element is read with the reader matching the code and boxed. SetValue needs the
            // boxed value to fit the array's element type, so code 6 suits an Int32 array. Codes
            // outside 3 to 13 throw.
            for (int i = 0; i < length; i++)
            {
                object obj;
                switch (code)
                {
                    case 3:
                        obj = reader.ReadBoolean();
                        break;
                    case 4:
                        obj = reader.ReadDouble();
                        break;
                    case 5:
                        obj = reader.ReadInt16();
                        break;
                    case 6:
                        obj = reader.ReadInt32();
                        break;
                    case 7:
                        obj = reader.ReadInt64();
                        break;
                    case 8:
                        obj = reader.ReadSByte();
                        break;
                    case 9:
                        obj = reader.ReadSingle();
                        break;
                    case 10:
                        obj = reader.ReadUInt16();
                        break;
                    case 11:
                        obj = reader.ReadUInt32();
                        break;
                    case 12:
                        obj = reader.ReadUInt64();
                        break;
                    case 13:
                        obj = reader.ReadDecimal();
                        break;
                    default:
                        throw new InvalidOperationException();
                }
                value.SetValue(obj, i);
            }
        }
    }

    private delegate string ResourceNameProvider();

    /// <summary>
    /// The key is a zero-based index, and an out-of-range key throws. The first call to any getter
    /// loads all four tables.
    /// </summary>
    public static int GetInt32(int key)
    {
        return ConstantData.Instance.Int32Values[key];
    }

    public static long GetInt64(int key)
    {
        return ConstantData.Instance.Int64Values[key];
    }

    public static float GetSingle(int key)
    {
        return ConstantData.Instance.SingleValues[key];
    }

    public static double GetDouble(int key)
    {
        return ConstantData.Instance.DoubleValues[key];
    }

    /// <summary>
    /// The buffer goes through ho.bco like the resource stream does, and the stream is disposed
    /// once the array has been read.
    /// </summary>
    public static Array ReadArray(byte[] data)
    {
        using Stream stream = ho.bco(new MemoryStream(data));
        return ConstantData.ReadArray(stream);
    }

    public static string GetResourceName()
    {
        // XORs every char with 0x6F to produce the manifest resource name that ConstantData reads
        // through its delegate.
        char[] array = ")\b'\a".ToCharArray();
        int num = array.Length;
        while (--num >= 0)
        {
            array[num] = (char)(array[num] ^ 0x6F);
        }
        return new string(array);
    }
}
