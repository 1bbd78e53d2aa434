/*
 * Supplies numeric constants and typed arrays that are stored in encoded binary form. On first
 * use, the nested Store singleton opens an embedded manifest resource, passes it through
 * StreamDecoder.Decode, and reads four lookup tables (Int32, Int64, Single, Double) that the
 * static getters index by key. ReadArray instead decodes a caller-supplied byte buffer into a
 * single array whose element type is chosen by a tag byte. The resource name comes from
 * GetResourceName through a delegate held by Store.
 */
using System;
using System.IO;
using System.Reflection;

internal class ConstantPool
{
    private class Store
    {
        private Store()
        {
            // Runs once, from the Instance initializer. ResourceNameSource must already be set
            // here, which holds because static initializers run in textual order and it is
            // declared above Instance.
            Stream stream = StreamDecoder.Decode(Assembly.GetExecutingAssembly().GetManifestResourceStream(ConstantPool.Store.ResourceNameSource()));
            this.Load(stream);
        }

        private void Load(Stream stream)
        {
            BinaryReader binaryReader = new BinaryReader(stream);
            // Each table is a count XORed with its own fixed constant, followed by that many
            // entries. If the count is zero or negative, the table stays null and any getter for
            // that table throws NullReferenceException.
            int num = binaryReader.ReadInt32() ^ 457787486;
            if (num > 0)
            {
                this.Int32Values = new int[num];
                // Entries are stored from the last index down to the first, so the first value
                // read goes into index count-1.
                while (--num >= 0)
                {
                    this.Int32Values[num] = (binaryReader.ReadInt32() ^ 1518553644);
                }
            }
            num = binaryReader.ReadInt32() ^ 1028099662;
            if (num > 0)
            {
                this.Int64Values = new long[num];
                while (--num >= 0)
                {
                    this.Int64Values[num] = (binaryReader.ReadInt64() ^ 1199462680L);
                }
            }
            num = binaryReader.ReadInt32() ^ 900862978;
            if (num > 0)
            {
                this.SingleValues = new float[num];
                while (--num >= 0)
                {
                    // Float and double entries are read as-is, with no XOR, unlike the integer
                    // tables.
                    this.SingleValues[num] = binaryReader.ReadSingle();
                }
            }
            num = binaryReader.ReadInt32() ^ 1031866888;
            if (num > 0)
            {
                this.DoubleValues = new double[num];
                while (--num >= 0)
                {
                    this.DoubleValues[num] = binaryReader.ReadDouble();
                }
            }
        }

        internal static Array ReadArray(Stream stream)
        {
            BinaryReader binaryReader = new BinaryReader(stream);
            // The layout is an XORed length, then a type-name string, then a tag byte. The type
            // name is read even for tags 1 and 2, but only the other tags use it.
            int num = binaryReader.ReadInt32() ^ 9577190;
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
            // Type.GetType with throwOnError true throws if the name does not resolve.
            Array array2 = Array.CreateInstance(Type.GetType(text, true), num);
            ConstantPool.Store.FillArray(b, array2, num, binaryReader);
            return array2;
        }

        private static void FillArray(byte b, Array array, int length, BinaryReader binaryReader)
        {
            // Each element is read according to the same tag. For example, tag 6 with length 3
            // reads three Int32 values (12 bytes). With length 0, nothing is read and an unknown
            // tag goes unnoticed.
            for (int i = 0; i < length; i++)
            {
                object value;
                switch (b)
                {
                    case 3:
                        value = binaryReader.ReadBoolean();
                        break;
                    case 4:
                        value = binaryReader.ReadDouble();
                        break;
                    case 5:
                        value = binaryReader.ReadInt16();
                        break;
                    case 6:
                        value = binaryReader.ReadInt32();
                        break;
                    case 7:
                        value = binaryReader.ReadInt64();
                        break;
                    case 8:
                        value = binaryReader.ReadSByte();
                        break;
                    case 9:
                        value = binaryReader.ReadSingle();
                        break;
                    case 10:
                        value = binaryReader.ReadUInt16();
                        break;
                    case 11:
                        value = binaryReader.ReadUInt32();
                        break;
                    case 12:
                        value = binaryReader.ReadUInt64();
                        break;
                    case 13:
                        value = binaryReader.ReadDecimal();
                        break;
                    default:
                        // Tags 1 and 2 are handled in ReadArray, so any tag outside 3 to 13 ends
                        // up here.
                        throw new InvalidOperationException();
                }
                array.SetValue(value, i);
            }
        }

        /// <summary>
        /// This field is declared before Instance so that it is initialized first.
        /// </summary>
        private static readonly ConstantPool.ResourceNameProvider ResourceNameSource = new ConstantPool.ResourceNameProvider(ConstantPool.GetResourceName);

        internal static readonly ConstantPool.Store Instance = new ConstantPool.Store();

        internal int[] Int32Values;

        internal long[] Int64Values;

        internal float[] SingleValues;

        internal double[] DoubleValues;
    }

    private delegate string ResourceNameProvider();

    public static int GetInt32(int key)
    {
        return ConstantPool.Store.Instance.Int32Values[key];
    }

    public static long GetInt64(int key)
    {
        return ConstantPool.Store.Instance.Int64Values[key];
    }

    public static float GetSingle(int key)
    {
        return ConstantPool.Store.Instance.SingleValues[key];
    }

    public static double GetDouble(int key)
    {
        return ConstantPool.Store.Instance.DoubleValues[key];
    }

    public static Array ReadArray(byte[] data)
    {
        // The using block disposes the decoded stream once the array has been built.
        using (Stream stream = StreamDecoder.Decode(new MemoryStream(data)))
        {
            return ConstantPool.Store.ReadArray(stream);
        }
    }

    public static string GetResourceName()
    {
        char[] array = "".ToCharArray();
        int num = array.Length;
        while (--num >= 0)
        {
            // Each character is XORed with 'd', and the result becomes the manifest resource name
            // that Store opens.
            array[num] ^= 'd';
        }
        return new string(array);
    }
}
