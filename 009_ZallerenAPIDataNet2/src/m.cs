/*
 * Serves numeric constants by index and rebuilds typed arrays from byte data. A nested table is
 * built once, on first use, from a manifest resource of the executing assembly, whose name comes
 * from bj through a delegate. The loader reads four count-prefixed sections (ints, longs, floats,
 * doubles) that be, bf, bg and bh then index into. bi wraps a byte array in a stream, passes it
 * through ac.ey, and reads one array from the result.
 */
using System;
using System.IO;
using System.Reflection;
internal class m {
    public static int be(int key) {
        // An out-of-range key throws IndexOutOfRangeException, and if the ints section held no
        // entries Ints stays null, so every call throws NullReferenceException.
        return m.ConstantTable.Instance.Ints[key];
    }
    public static long bf(int key) {
        return m.ConstantTable.Instance.Longs[key];
    }
    public static float bg(int key) {
        return m.ConstantTable.Instance.Floats[key];
    }
    public static double bh(int key) {
        return m.ConstantTable.Instance.Doubles[key];
    }
    public static Array bi(byte[] data) {
        Stream stream = ac.ey(new MemoryStream(data));
        Array result;
        try {
            result = m.ConstantTable.ReadArray(stream);
        } finally {
            if (stream != null) {
                stream.Dispose();
            }
        }
        return result;
    }
    public static string bj() {
        char[] array = "óÚØï".ToCharArray();
        // Each char is XORed with the same fixed char, so walking from the end gives the same
        // string as walking forward.
        for (int i = array.Length - 1; i >= 0; i--) {
            array[i] = (char)(array[i] ^ '\u0082');
        }
        return new string(array);
    }
    public m() : base() {}
    private class ConstantTable {
        private static readonly m.ResourceNameSource ResourceName;
        internal static readonly m.ConstantTable Instance;
        internal int[] Ints;
        internal long[] Longs;
        internal float[] Floats;
        internal double[] Doubles;
        /// <summary>
        /// ResourceName must be assigned before Instance, because the instance constructor calls
        /// ResourceName() to open the resource.
        /// </summary>
        static ConstantTable() {
            ResourceName = new m.ResourceNameSource(m.bj);
            Instance = new m.ConstantTable();
        }
        private ConstantTable() : base() {
            Stream stream = ac.ey(Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceName()));
            this.Load(stream);
        }
        private void Load(Stream source) {
            BinaryReader binaryReader = new BinaryReader(source);
            // Each section count is stored XORed with a fixed mask, and elements fill from the
            // last index down, so with a count of 3 the first value read lands in index 2.
            int i = binaryReader.ReadInt32() ^ (1983156865 + -480806940);
            // A count of zero or less reads no elements and leaves the array null, so the next
            // read is the following section's count.
            if (i > 0) {
                this.Ints = new int[i];
                while ((i -= 1) >= 0) {
                    this.Ints[i] = binaryReader.ReadInt32() ^ ~(-227890767 ^ 422715415);
                }
            }
            i = binaryReader.ReadInt32() ^ (700124375 + 298181072);
            if (i > 0) {
                this.Longs = new long[i];
                while ((i -= 1) >= 0) {
                    this.Longs[i] = binaryReader.ReadInt64() ^ ((40590090 + -640223034) ^ -296119520);
                }
            }
            i = binaryReader.ReadInt32() ^ unchecked((-661502468 ^ -121138769) - -34310503);
            if (i > 0) {
                this.Floats = new float[i];
                while ((i -= 1) >= 0) {
                    // Floats and doubles are stored unmasked, unlike the ints and longs.
                    this.Floats[i] = binaryReader.ReadSingle();
                }
            }
            i = binaryReader.ReadInt32() ^ unchecked(-(-874865734 ^ 564413699));
            if (i > 0) {
                this.Doubles = new double[i];
                while ((i -= 1) >= 0) {
                    this.Doubles[i] = binaryReader.ReadDouble();
                }
            }
        }
        /// <summary>
        /// The layout is a masked count, a type name, a kind byte, then the elements.
        /// </summary>
        internal static Array ReadArray(Stream source) {
            BinaryReader binaryReader = new BinaryReader(source);
            int count = binaryReader.ReadInt32() ^ ~-145897177;
            string typeName = binaryReader.ReadString();
            byte kind = binaryReader.ReadByte();
            // Kinds 1 and 2 return byte and char arrays directly and never resolve the type name.
            if (kind == 1) {
                byte[] bytes = new byte[count];
                binaryReader.Read(bytes, 0, count);
                return bytes;
            }
            if (kind == 2) {
                return binaryReader.ReadChars(count);
            }
            // Passing true makes GetType throw when the name does not resolve, before any element
            // is read.
            Array array = Array.CreateInstance(Type.GetType(typeName, true), count);
            m.ConstantTable.ReadElements(kind, array, count, binaryReader);
            return array;
        }
        /// <summary>
        /// Each kind code from 3 to 13 selects one BinaryReader primitive, and every value is boxed
        /// and stored with SetValue at index j.
        /// </summary>
        private static void ReadElements(byte kind, Array target, int count, BinaryReader reader) {
            for (int j = 0; j < count; j++) {
                object value;
                switch (kind) {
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
                    // An unknown kind throws only after the array has been created, so nothing is
                    // returned for it.
                    throw new InvalidOperationException();
                }
                target.SetValue(value, j);
            }
        }
    }
    /// <summary>
    /// Lets the static constructor obtain the resource name by calling bj.
    /// </summary>
    private delegate string ResourceNameSource();
}
