/*
 * Serves constant numbers from one embedded resource and rebuilds typed arrays from byte buffers.
 * TableStore.Instance is created once, on first use, by reading four counted tables of ints,
 * longs, floats and doubles from the resource stream. The static getters index into those shared
 * tables. Deserialize instead reads a length, a type name and a type code from the given bytes,
 * then returns a byte array, a char array or an array filled one element at a time.
 */
using System;
using System.IO;
using System.Reflection;

internal class EmbeddedResources
{
    /// <summary>
    /// The key is a direct index into the loaded table, so a key outside the table's length throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static int GetInt(int key)
    {
        return TableStore.Instance.Ints[key];
    }

    public static long GetLong(int key)
    {
        return TableStore.Instance.Longs[key];
    }

    public static float GetFloat(int key)
    {
        return TableStore.Instance.Floats[key];
    }

    public static double GetDouble(int key)
    {
        return TableStore.Instance.Doubles[key];
    }

    public static Array Deserialize(byte[] data)
    {
        // The decoded stream is disposed once ReadArray has consumed it.
        using (var stream = s.du(new MemoryStream(data)))
            return TableStore.ReadArray(stream);
    }

    public static string DecodeText()
    {
        var array = "\u001B7\u001C\u0017".ToCharArray();
        int i = array.Length;
        // Each char is XORed with 95 in place, walking from the last index down to 0.
        while (--i >= 0)
        {
            array[i] = (char)(array[i] ^ 95);
        }

        return new string(array);
    }

    internal static int ComputeSlot(int value)
    {
        int num = value;
        // Subtracting 7 shifts the cases, so value 7 maps to case 0 and returns -35074, and value
        // 8 maps to case 1 and returns -16.
        switch (num - 7)
        {
            case 0:
                return -35074;
            case 9:
                return -1;
            case 2:
                return -4;
            case 6:
                return -6;
            case 1:
                return -16;
            case 3:
                return -11;
            case 7:
                return -3;
            case 4:
                return -10;
            case 11:
                return -8;
            case 14:
                return -23;
            case 10:
                return -31;
            // Unlisted values return -1, the same result as value 16 (case 9).
            default:
                return -1;
        }
    }

    internal static int IsMarker(int value)
    {
        int num = value;
        // Only 19 returns -30; every other input gives -1.
        if (num == 19)
        {
            return -30;
        }

        return -1;
    }

    private delegate string ResourceNameProvider();

    private class TableStore
    {
        private static readonly ResourceNameProvider nameProvider;

        internal static readonly TableStore Instance;

        internal int[] Ints;

        internal long[] Longs;

        internal float[] Floats;

        internal double[] Doubles;

        static TableStore()
        {
            // This must be assigned before Instance is built, because the instance constructor
            // calls nameProvider() to find the resource name.
            nameProvider = DecodeText;
            Instance = new TableStore();
        }

        private TableStore()
        {
            Stream stream = s.du(Assembly.GetExecutingAssembly().GetManifestResourceStream(nameProvider()));
            Load(stream);
        }

        private void Load(Stream stream)
        {
            BinaryReader binaryReader = new BinaryReader(stream);

            // Each count is stored XORed with its own constant. A count of zero or less leaves
            // that table null.
            int num = binaryReader.ReadInt32() ^ 133687664;
            if (num > 0)
            {
                Ints = new int[num];
                // Filling runs from the last index down to 0, so the first stored value ends up at
                // the highest index.
                while (--num >= 0)
                {
                    Ints[num] = binaryReader.ReadInt32() ^ 384242922;
                }
            }

            num = binaryReader.ReadInt32() ^ 6898303;
            if (num > 0)
            {
                Longs = new long[num];
                while (--num >= 0)
                {
                    // The int constant widens to a positive long, so only the low 32 bits of each
                    // stored long are flipped.
                    Longs[num] = binaryReader.ReadInt64() ^ 62650505;
                }
            }

            num = binaryReader.ReadInt32() ^ 1706484328;
            if (num > 0)
            {
                Floats = new float[num];
                while (--num >= 0)
                {
                    // Floats and doubles are read as stored, with no XOR.
                    Floats[num] = binaryReader.ReadSingle();
                }
            }

            num = binaryReader.ReadInt32() ^ 1325971884;
            if (num > 0)
            {
                Doubles = new double[num];
                while (--num >= 0)
                {
                    Doubles[num] = binaryReader.ReadDouble();
                }
            }
        }

        internal static Array ReadArray(Stream stream)
        {
            BinaryReader binaryReader = new BinaryReader(stream);
            int length = binaryReader.ReadInt32() ^ 873516517;
            // The type name is read on every path so the stream stays aligned. It is used only
            // when the code is not 1 or 2.
            string value = binaryReader.ReadString();
            byte b = binaryReader.ReadByte();

            // Code 1 copies raw bytes and code 2 reads chars. Both skip type lookup.
            if (b == 1)
            {
                byte[] array = new byte[length];
                binaryReader.Read(array, 0, length);
                return array;
            }

            if (b == 2)
            {
                return binaryReader.ReadChars(length);
            }

            // With throwOnError true, an unknown type name throws instead of returning null.
            Array array2 = Array.CreateInstance(Type.GetType(value, true), length);
            FillArray(b, array2, length, binaryReader);
            return array2;
        }

        private static void FillArray(byte dataType, Array data, int length, BinaryReader reader)
        {
            // Elements are read in ascending index order, one reader call per element, so length
            // must match what the stream holds.
            for (int num = 0; num < length; num++)
            {
                object value;
                switch (dataType)
                {
                    case 3:
                        value = reader.ReadBoolean();
                        break;
                    case 4:
                        value = reader.ReadDouble();
                        break;
                    case 5:
                        value = reader.ReadInt16();
                        break;
                    case 6:
                        value = reader.ReadInt32();
                        break;
                    case 7:
                        value = reader.ReadInt64();
                        break;
                    case 8:
                        value = reader.ReadSByte();
                        break;
                    case 9:
                        value = reader.ReadSingle();
                        break;
                    case 10:
                        value = reader.ReadUInt16();
                        break;
                    case 11:
                        value = reader.ReadUInt32();
                        break;
                    case 12:
                        value = reader.ReadUInt64();
                        break;
                    case 13:
                        value = reader.ReadDecimal();
                        break;
                    // Codes outside 3 to 13 stop the read with InvalidOperationException.
                    default:
                        throw new InvalidOperationException();
                }

                // SetValue throws InvalidCastException if the boxed value cannot be stored as the
                // array's element type, for example code 6 with a type name for double.
                data.SetValue(value, num);
            }
        }
    }
}
