/*
 * Loads four tables of numeric constants (int, long, float, double) from an embedded assembly
 * resource the first time any of them is needed, and hands them out by index through the public
 * accessors. The resource name comes from ak, and the stream passes through t.ea before a
 * BinaryReader decodes it. Each section is an XOR-masked count followed by that many values; ints
 * and longs are also XOR-masked, while floats and doubles are read as stored. aj decodes a
 * separate typed array from a caller-supplied byte buffer in the same way.
 */
using System;
using System.IO;
using System.Reflection;

internal class d
{
    private delegate string ResourceNameProvider();
    /// <summary>
    /// Built once, on first access to Instance; every accessor on d reads this single instance.
    /// </summary>
    private class ConstantTable
    {
        private static readonly ResourceNameProvider resourceName;
        
        internal static readonly ConstantTable Instance;
        
        internal int[] intValues;
        
        internal long[] longValues;
        
        internal float[] floatValues;
        
        internal double[] doubleValues;
        
        static ConstantTable()
        {
            // Must be assigned before Instance is created, because the constructor calls
            // resourceName to locate the resource.
            resourceName = d.ak;
            Instance = new ConstantTable();
        }
        
        private ConstantTable()
        {
            Stream stream = t.ea(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName()));
            Load(stream);
        }
        
        /// <summary>
        /// The sections must be read in the order int, long, float, double, matching the stream
        /// layout; a section whose decoded count is zero or negative leaves its array null, so the
        /// matching accessor then throws.
        /// </summary>
        private void Load(Stream input)
        {
            BinaryReader reader = new BinaryReader(input);
            int count = reader.ReadInt32() ^ ~-1466942604;
            
            // The outer while runs at most once, because the inner loop leaves count at -1.
            while (count > 0)
            {
                intValues = new int[count];
                
                // Fills from the last index down to zero, so the first value in the stream lands
                // at the highest index.
                while (--count >= 0)
                {
                    intValues[count] = reader.ReadInt32() ^ (~1819273895 ^ -676659732);
                }
            }
            
            count = reader.ReadInt32() ^ ((-188631792 ^ -533364015) - -485867781);
            
            while (count > 0)
            {
                longValues = new long[count];
                
                while (--count >= 0)
                {
                    longValues[count] = reader.ReadInt64() ^ (~-1688250699 ^ 703249415);
                }
            }
            
            // The shift binds tighter than XOR, so the constant is halved before it masks the
            // count.
            count = reader.ReadInt32() ^ 184291976 >> 1;
            
            while (count > 0)
            {
                floatValues = new float[count];
                
                while (--count >= 0)
                {
                    floatValues[count] = reader.ReadSingle();
                }
            }
            
            // The return ends the method after the double table, which is the last section.
            for (count = reader.ReadInt32() ^ ~(-261447607 + -630991253); count > 0; )
            {
                doubleValues = new double[count];
                
                while (--count >= 0)
                {
                    doubleValues[count] = reader.ReadDouble();
                }
                
                return;
            }
        }
        
        /// <summary>
        /// Layout: an XOR-masked length, a type name string, then a kind byte that selects how the
        /// elements are read.
        /// </summary>
        internal static Array ReadArray(Stream input)
        {
            BinaryReader reader = new BinaryReader(input);
            int length = reader.ReadInt32() ^ 833272681;
            string typeName = reader.ReadString();
            byte kind = reader.ReadByte();
            
            // Kinds 1 and 2 read raw bytes or chars directly, and the type name is ignored.
            if (kind == 1)
            {
                byte[] bytes = new byte[length];
                reader.Read(bytes, 0, length);
                return bytes;
            }
            
            if (kind == 2)
            {
                return reader.ReadChars(length);
            }
            
            // Type.GetType with throwOnError true throws if the name does not resolve.
            Array values = Array.CreateInstance(Type.GetType(typeName, true), length);
            FillArray(kind, values, length, reader);
            return values;
        }
        
        /// <summary>
        /// Each kind reads one primitive per element; any kind outside 3 to 13 throws
        /// InvalidOperationException on the first element, so an empty array with a bad kind is
        /// returned without error.
        /// </summary>
        private static void FillArray(byte kind, Array values, int length, BinaryReader reader)
        {
            for (int index = 0; index < length; index++)
            {
                object value;
                
                switch (kind)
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
                    default:
                        throw new InvalidOperationException();
                }
                
                // SetValue throws if the boxed value does not fit the element type chosen from the
                // type name.
                values.SetValue(value, index);
            }
        }
    }
    
    /// <summary>
    /// Throws if key is outside the int table or that table was never loaded; ag, ah and ai follow
    /// the same rule.
    /// </summary>
    public static int af(int key)
    {
        return ConstantTable.Instance.intValues[key];
    }
    
    public static long ag(int key)
    {
        return ConstantTable.Instance.longValues[key];
    }
    
    public static float ah(int key)
    {
        return ConstantTable.Instance.floatValues[key];
    }
    
    public static double ai(int key)
    {
        return ConstantTable.Instance.doubleValues[key];
    }
    
    public static Array aj(byte[] data)
    {
        // The using block disposes the stream once the array has been decoded.
        using (Stream stream = t.ea(new MemoryStream(data)))
        {
            return ConstantTable.ReadArray(stream);
        }
    }
    
    public static string ak()
    {
        char[] chars = "úÚÐå".ToCharArray();
        int index = chars.Length;
        
        while (--index >= 0)
        {
            // Each char is XORed with 0x80, so the stored literal differs from the returned name.
            chars[index] = (char)(chars[index] ^ '\u0080');
        }
        
        return new string(chars);
    }
}
