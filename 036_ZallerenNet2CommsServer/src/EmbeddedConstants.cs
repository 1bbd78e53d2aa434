/*
 * Serves numeric constants by integer key from arrays loaded once out of an embedded manifest
 * resource, and rebuilds typed arrays from packed byte blobs. The nested Store singleton is
 * created on first use of a getter. Its constructor opens the resource, passes the stream through
 * cf.qn, and Load fills four arrays, one per numeric type. ReadArray wraps the given bytes in a
 * MemoryStream, passes it through cf.qn and decodes it with ReadPackedArray.
 */
using System;
using System.IO;
using System.Reflection;

internal class EmbeddedConstants {
    public static System.Int32 GetInt32(System.Int32 key) {
        // Throws NullReferenceException if the stored count for this type was zero or less,
        // because the array then stays null.
        return Store.Instance.Int32Values[key];
    }

    public static System.Int64 GetInt64(System.Int32 key) {
        return Store.Instance.Int64Values[key];
    }

    public static System.Single GetSingle(System.Int32 key) {
        return Store.Instance.SingleValues[key];
    }

    public static System.Double GetDouble(System.Int32 key) {
        return Store.Instance.DoubleValues[key];
    }

    public static System.Array ReadArray(System.Byte[] data) {
        using (var stream = cf.qn(new MemoryStream(data))) {
            return Store.ReadPackedArray(stream);
        }
    }

    public static System.String GetResourceName() {
        // Each char is XORed with 86 on its own, so walking the array backwards gives the same
        // result as walking it forwards.
        var array = "\u001e$<\u0002>".ToCharArray();
        var i = array.Length - 1;
        while (i >= 0) {
            array[i] = (char)(array[i] ^ 86);
            i--;
        }

        return new System.String(array);
    }

    private delegate System.String NameSource();

    private class Store {
        /// <summary>
        /// Static initializers run in the order they appear, so this must stay above Instance;
        /// otherwise the constructor would call a null delegate.
        /// </summary>
        private static readonly NameSource resourceName = GetResourceName;

        internal static readonly Store Instance = new Store();

        internal System.Int32[] Int32Values;

        internal System.Int64[] Int64Values;

        internal System.Single[] SingleValues;

        internal System.Double[] DoubleValues;

        private Store() {
            var s = cf.qn(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName()));
            Load(s);
        }

        private void Load(System.IO.Stream b) {
            var reader = new BinaryReader(b);
            // Elements are filled from the last index down to zero, so with a count of 3 the
            // stream holds items 2, 1, 0 in that order.
            var num = (reader.ReadInt32() ^ 1538662080 ^ 469464077);
            if (num > 0) {
                Int32Values = new Int32[num];
                while (--num >= 0) {
                    Int32Values[num] = (reader.ReadInt32() ^ -226561815 ^ -491824219);
                }
            }

            num = (reader.ReadInt32() ^ 1521974439);
            if (num > 0) {
                Int64Values = new Int64[num];
                while (--num >= 0) {
                    // Both int keys are negative and widen with sign extension, so their upper 32
                    // bits cancel out and only the low 32 bits of each value are flipped.
                    Int64Values[num] = (reader.ReadInt64() ^ -1425421075 ^ -362290459);
                }
            }

            num = (reader.ReadInt32() ^ 389539833);
            if (num > 0) {
                SingleValues = new Single[num];
                while (--num >= 0) {
                    // Single and double values are stored without any XOR.
                    SingleValues[num] = reader.ReadSingle();
                }
            }

            num = (reader.ReadInt32() ^ 2109518261);
            if (num <= 0) return;
            DoubleValues = new Double[num];
            while (--num >= 0) {
                DoubleValues[num] = reader.ReadDouble();
            }
        }

        internal static System.Array ReadPackedArray(System.IO.Stream b) {
            var reader = new BinaryReader(b);
            // Layout is an XORed count, a length-prefixed type name, then a kind byte; kinds 1 and
            // 2 read the type name but never use it.
            var num = reader.ReadInt32() ^ 324260371;
            var typeName = reader.ReadString();
            var kind = reader.ReadByte();
            if (kind == 1) {
                var array = new Byte[num];
                reader.Read(array, 0, num);
                return array;
            }

            if (kind == 2) {
                return reader.ReadChars(num);
            }

            // Type.GetType throws if the name cannot be resolved, because throwOnError is true.
            var array2 = Array.CreateInstance(Type.GetType(typeName, true), num);
            Fill(kind, array2, num, reader);
            return array2;
        }

        private static void Fill(Byte kind, Array target, Int32 count, BinaryReader reader) {
            // An unknown kind throws only when the first element is read, so a zero count returns
            // an empty array without any error.
            for (var i = 0; i < count; i++) {
                Object value;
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
                        throw new InvalidOperationException();
                }

                // The boxed value has to match the element type named in the header, or SetValue
                // throws.
                target.SetValue(value, i);
            }
        }
    }
}
