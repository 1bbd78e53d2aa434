/*
 * Loads tables of int, long, float and double values from a manifest resource of the executing
 * assembly and serves them by index through static getters. The tables are read once, on first use
 * of ResourceTables.Instance. The resource name comes from GetResourceName, and the stream passes
 * through s.du before Load reads it. Every count and each int and long value is stored XOR-ed with
 * a fixed mask that Load reverses. DeserializeArray separately rebuilds a typed array from a byte
 * buffer, using a tag byte to choose how the elements are read.
 */
using System;
using System.IO;
using System.Reflection;

internal class ResourceData
{
    /// <summary>
    /// Its static constructor runs once, on first access to Instance, so nothing is read until a
    /// getter is first called.
    /// </summary>
    private class ResourceTables
    {
        private static readonly ResourceData.ResourceNameProvider NameProvider;

        internal static readonly ResourceData.ResourceTables Instance;
        internal int[] IntValues;
        internal long[] LongValues;
        internal float[] FloatValues;
        internal double[] DoubleValues;

        static ResourceTables()
        {
            // NameProvider must be assigned before Instance is created, because the constructor
            // calls it; swapping these lines would invoke a null delegate.
            NameProvider = new ResourceData.ResourceNameProvider(ResourceData.GetResourceName);
            Instance = new ResourceData.ResourceTables();
        }

        private ResourceTables()
        {
            Stream str = s.du(Assembly.GetExecutingAssembly().GetManifestResourceStream(NameProvider()));
            this.Load(str);
        }

        private void Load(Stream str)
        {
            BinaryReader binaryReader = new BinaryReader(str);

            // Each section is a masked count followed by that many values. A count of zero or less
            // leaves the array null, so the matching getter then throws NullReferenceException.
            int count = binaryReader.ReadInt32() ^ (-1833270378 ^ -618523676);
            if (count > 0)
            {
                this.IntValues = new int[count];
                // Slots are filled from last to first: for a count of 3 the loop writes indexes 2,
                // 1 and 0 and stops at -1, so the stream holds each table in reverse order.
                while ((count = count - 1) >= 0)
                {
                    this.IntValues[count] = binaryReader.ReadInt32() ^ 1499771071;
                }
            }

            count = binaryReader.ReadInt32() ^ ((1012873489 - 193371490) ^ 245914109);
            if (count > 0)
            {
                this.LongValues = new long[count];
                while ((count = count - 1) >= 0)
                {
                    // The int mask is positive, so widened to long it flips only the low 32 bits;
                    // the high 32 bits are stored unmasked.
                    this.LongValues[count] = binaryReader.ReadInt64() ^ 1889801704;
                }
            }

            count = binaryReader.ReadInt32() ^ ((-1444182866 ^ -43933051) + -57853310);
            if (count > 0)
            {
                this.FloatValues = new float[count];
                while ((count = count - 1) >= 0)
                {
                    // Float and double values carry no mask; only their counts do.
                    this.FloatValues[count] = binaryReader.ReadSingle();
                }
            }

            count = binaryReader.ReadInt32() ^ 163879751;
            if (count > 0)
            {
                this.DoubleValues = new double[count];
                while ((count = count - 1) >= 0)
                {
                    this.DoubleValues[count] = binaryReader.ReadDouble();
                }
            }
        }

        /// <summary>
        /// Layout: masked length, type name, tag byte, then elements. Tags 1 and 0 return a byte[]
        /// or char[] directly and ignore the type name.
        /// </summary>
        internal static Array ReadArray(Stream str)
        {
            BinaryReader binaryReader = new BinaryReader(str);
            int length = binaryReader.ReadInt32() ^ 1786645039;
            string typeName = binaryReader.ReadString();
            byte elementType = binaryReader.ReadByte();
            if (elementType == 1)
            {
                byte[] bytes = new byte[length];
                binaryReader.Read(bytes, 0, length);
                return bytes;
            }
            if (elementType == 0)
            {
                return binaryReader.ReadChars(length);
            }
            // Passing true makes Type.GetType throw when the name cannot be resolved, instead of
            // returning null.
            Array array = Array.CreateInstance(Type.GetType(typeName, true), length);
            ReadElements(elementType, array, length, binaryReader);
            return array;
        }

        private static void ReadElements(byte type, Array ar, int length, BinaryReader br)
        {
            for (int index = 0; index < length; index++)
            {
                object value;
                // Tags 3 to 13 pick the primitive read per element; any other tag throws. SetValue
                // throws when a value does not fit the array's element type.
                switch (type)
                {
                    case 3:
                        value = br.ReadBoolean();
                        break;
                    case 4:
                        value = br.ReadDouble();
                        break;
                    case 5:
                        value = br.ReadInt16();
                        break;
                    case 6:
                        value = br.ReadInt32();
                        break;
                    case 7:
                        value = br.ReadInt64();
                        break;
                    case 8:
                        value = br.ReadSByte();
                        break;
                    case 9:
                        value = br.ReadSingle();
                        break;
                    case 10:
                        value = br.ReadUInt16();
                        break;
                    case 11:
                        value = br.ReadUInt32();
                        break;
                    case 12:
                        value = br.ReadUInt64();
                        break;
                    case 13:
                        value = br.ReadDecimal();
                        break;
                    default:
                        throw new InvalidOperationException();
                }
                ar.SetValue(value, index);
            }
        }
    }

    private delegate string ResourceNameProvider();
    /// <summary>
    /// key is a plain index; a key outside the table throws IndexOutOfRangeException.
    /// </summary>
    public static int GetInt(int key)
    {
        return ResourceData.ResourceTables.Instance.IntValues[key];
    }
    public static long GetLong(int key)
    {
        return ResourceData.ResourceTables.Instance.LongValues[key];
    }
    public static float GetFloat(int key)
    {
        return ResourceData.ResourceTables.Instance.FloatValues[key];
    }
    public static double GetDouble(int key)
    {
        return ResourceData.ResourceTables.Instance.DoubleValues[key];
    }
    public static Array DeserializeArray(byte[] data)
    {
        // The finally block disposes the stream returned by s.du even when ReadArray throws.
        Stream str = s.du(new MemoryStream(data));
        Array result;
        try
        {
            result = ResourceData.ResourceTables.ReadArray(str);
        }
        finally
        {
            if (str != null)
            {
                str.Dispose();
            }
        }
        return result;
    }
    /// <summary>
    /// Each character is XOR-ed with 98 on its own, so visiting them back to front gives the same
    /// result as front to back.
    /// </summary>
    public static string GetResourceName()
    {
        char[] array = "8\u0010: \0".ToCharArray();
        int index = array.Length;
        while ((index = index - 1) >= 0)
        {
            array[index] = ((char)((int)array[index] ^ 98));
        }
        return new string(array);
    }
}
