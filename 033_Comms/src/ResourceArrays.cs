/*
 * Loads four lookup tables (ints, longs, floats and doubles) from an embedded resource and serves
 * them by index through static getters. It also rebuilds typed arrays from byte buffers. The
 * nested store gets the resource name from DecodeText through a delegate and passes the resource
 * stream through v.ef before ReadAll parses it. LoadArray wraps caller bytes the same way and
 * hands them to ReadArray, which reads a length, a type name and a kind byte to decide how the
 * elements are read.
 */
using System;
using System.IO;

internal class ResourceArrays
{
    /// <summary>
    /// Its static constructor builds the single Instance, so the resource is read when ArrayStore
    /// is first touched. If that read throws, later accesses fail with TypeInitializationException.
    /// </summary>
    private class ArrayStore
    {
        private static readonly NameProvider nameProvider;

        internal static readonly ArrayStore Instance;

        internal int[] Ints;

        internal long[] Longs;

        internal float[] Floats;

        internal double[] Doubles;

        static ArrayStore()
        {
            // This must be assigned before Instance is created, because the private constructor
            // calls the delegate to get the resource name.
            nameProvider = DecodeText;
            Instance = new ArrayStore();
        }

        private ArrayStore()
        {
            Stream stream = v.ef(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(nameProvider()));
            ReadAll(stream);
        }

        private void ReadAll(Stream stream)
        {
            BinaryReader binaryReader = new BinaryReader(stream);
            // Each section starts with an Int32 count XORed with a fixed mask. A count of zero or
            // less leaves that table null, so its getter then throws NullReferenceException.
            int num = binaryReader.ReadInt32() ^ unchecked((-923054044 ^ -302287132) + 26556906);
            if (num > 0)
            {
                Ints = new int[num];
                // The table fills from the last index down. A count of 3 stores the next three
                // values at indices 2, 1 and 0.
                while ((num = num - 1) >= 0)
                {
                    // Int and long entries are XORed with fixed masks, but floats and doubles are
                    // read unchanged.
                    Ints[num] = binaryReader.ReadInt32() ^ (1307440490 ^ 262842432);
                }
            }
            // The sections must appear in the stream in this order: ints, longs, floats, doubles.
            num = binaryReader.ReadInt32() ^ ~(-766715013 - 551150403);
            if (num > 0)
            {
                Longs = new long[num];
                while ((num = num - 1) >= 0)
                {
                    Longs[num] = binaryReader.ReadInt64() ^ (-716202722 ^ -196112878);
                }
            }
            num = binaryReader.ReadInt32() ^ -(-873433364 - 190845503);
            if (num > 0)
            {
                Floats = new float[num];
                while ((num = num - 1) >= 0)
                {
                    Floats[num] = binaryReader.ReadSingle();
                }
            }
            num = binaryReader.ReadInt32() ^ (1830934786 + 187742819 - 551831718);
            if (num > 0)
            {
                Doubles = new double[num];
                while ((num = num - 1) >= 0)
                {
                    Doubles[num] = binaryReader.ReadDouble();
                }
            }
        }

        internal static Array ReadArray(Stream stream)
        {
            BinaryReader binaryReader = new BinaryReader(stream);
            // The layout is a masked Int32 length, then a length-prefixed type-name string, then a
            // kind byte.
            int num = binaryReader.ReadInt32() ^ ((499815218 ^ 201606216) - 260291775);
            string text = binaryReader.ReadString();
            byte b = binaryReader.ReadByte();
            // Kinds 1 and 2 return byte and char arrays directly and ignore the type name.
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
            // For any other kind, the type name must resolve or GetType throws. The element type
            // must also accept the boxed values that ReadElements stores.
            Array array2 = Array.CreateInstance(Type.GetType(text, true), num);
            ReadElements(b, array2, num, binaryReader);
            return array2;
        }

        private static void ReadElements(byte kind, Array array, int count, BinaryReader reader)
        {
            int num = 0;
            object obj;
            while (num < count)
            {
                // Kinds 3 to 13 each map to one BinaryReader primitive. Any other kind throws on
                // the first element, but with a count of zero nothing is read and the empty array
                // is returned.
                switch (kind)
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
                array.SetValue(obj, num);
                num++;
            }
        }
    }

    private delegate string NameProvider();

    /// <summary>
    /// The key is a direct index, so an out-of-range key throws IndexOutOfRangeException.
    /// </summary>
    public static int GetInt(int key)
    {
        return ArrayStore.Instance.Ints[key];
    }

    public static long GetLong(int key)
    {
        return ArrayStore.Instance.Longs[key];
    }

    public static float GetFloat(int key)
    {
        return ArrayStore.Instance.Floats[key];
    }

    public static double GetDouble(int key)
    {
        return ArrayStore.Instance.Doubles[key];
    }

    public static Array LoadArray(byte[] data)
    {
        Stream stream = v.ef(new MemoryStream(data));
        try
        {
            return ArrayStore.ReadArray(stream);
        }
        finally
        {
            // Disposing in finally releases the stream even when ReadArray throws.
            if (stream != null)
            {
                ((IDisposable)stream).Dispose();
            }
        }
    }

    /// <summary>
    /// Builds the resource name by XORing each character of a fixed string with one constant.
    /// </summary>
    public static string DecodeText()
    {
        char[] expr_06 = "ÐÕçåÑ".ToCharArray();
        int num = expr_06.Length;
        while ((num = num - 1) >= 0)
        {
            expr_06[num] = (char)(expr_06[num] ^ '\u009D');
        }
        return new string(expr_06);
    }
}
