/*
 * Reads typed constants and arrays out of binary data embedded in the assembly. A nested singleton
 * pool loads four arrays (ints, longs, floats, doubles) from a manifest resource when ConstantPool
 * is first touched, and the resource name comes from GetResourceName at that moment. The static
 * getters only index into those arrays. Decompress reads one typed array from a caller-supplied
 * buffer in the same reader format, and MapValue is a standalone fixed lookup.
 */
using System;
using System.IO;
using System.Reflection;

namespace Zalleren.Net2.IOBoardInterface.Utils
{
    internal class Utils
    {
        /// <summary>
        /// Each getter indexes a pool array. A key outside the array throws
        /// IndexOutOfRangeException. If the stored count was zero or negative, the array stays null
        /// and any call throws NullReferenceException.
        /// </summary>
        public static int GetInt(int key)
        {
            return ConstantPool.Instance.Ints[key];
        }

        public static long GetLong(int key)
        {
            return ConstantPool.Instance.Longs[key];
        }

        public static float GetFloat(int key)
        {
            return ConstantPool.Instance.Floats[key];
        }

        public static double GetDouble(int key)
        {
            return ConstantPool.Instance.Doubles[key];
        }

        /// <summary>
        /// Wraps the buffer in a MemoryStream and passes it through ah.fr. ReadArray then parses
        /// the result. The using block disposes the stream even when parsing throws.
        /// </summary>
        public static Array Decompress(byte[] data)
        {
            using (Stream stream = ah.fr(new MemoryStream(data)))
            {
                return ConstantPool.ReadArray(stream);
            }
        }

        public static string GetResourceName()
        {
            // Builds the name at runtime by XORing each character with 145. The loop walks from
            // the last index down to 0.
            char[] chars = "\u00d5\u00cb\u00e4\u00fa".ToCharArray();
            int index = chars.Length;
            while (--index >= 0)
            {
                chars[index] = (char)(chars[index] ^ 145);
            }
            return new string(chars);
        }

        public Utils()
        {
        }

        /// <summary>
        /// Fixed lookup with ten listed inputs, each mapped to a negative number. For example, 80
        /// gives -122. Any other value, such as 70, falls to the default and gives -1.
        /// </summary>
        internal static int MapValue(int value)
        {
            switch (value)
            {
                case 68:
                    return -31;
                case 72:
                    return -25;
                case 76:
                    return -21;
                case 78:
                    return -32;
                case 79:
                    return -19;
                case 80:
                    return -122;
                case 83:
                    return -23;
                case 84:
                    return -28;
                case 87:
                    return -27;
                case 90:
                    return -20;
                default:
                    return -1;
            }
        }

        private class ConstantPool
        {
            private static readonly ResourceNameProvider ResourceName;
            internal static readonly ConstantPool Instance;

            internal int[] Ints;
            internal long[] Longs;
            internal float[] Floats;
            internal double[] Doubles;

            /// <summary>
            /// ResourceName must be assigned before Instance. The private constructor invokes it,
            /// so swapping these two lines would call a null delegate.
            /// </summary>
            static ConstantPool()
            {
                ResourceName = new ResourceNameProvider(GetResourceName);
                Instance = new ConstantPool();
            }

            private ConstantPool()
            {
                // The constructor leaves no way to recover from a failed load. A failure here
                // surfaces as a TypeInitializationException on every later use of the pool.
                Stream stream = ah.fr(Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceName.Invoke()));
                Load(stream);
            }

            private void Load(Stream stream)
            {
                // The stream holds four sections in a fixed order: ints, longs, floats, doubles.
                // Each section is an Int32 count XORed with its own constant, followed by that
                // many values. Reading out of order would misalign every later section.
                BinaryReader reader = new BinaryReader(stream);

                int count = reader.ReadInt32() ^ 968461170;
                if (count > 0)
                {
                    Ints = new int[count];
                    // The loop fills from the highest index down, so the first value in the stream
                    // lands last. With a count of 3, reads go to indexes 2, 1, then 0.
                    while (--count >= 0)
                    {
                        Ints[count] = reader.ReadInt32() ^ 2100316512;
                    }
                }

                count = reader.ReadInt32() ^ 374894752;
                if (count > 0)
                {
                    Longs = new long[count];
                    while (--count >= 0)
                    {
                        Longs[count] = reader.ReadInt64() ^ 13078274L;
                    }
                }

                count = reader.ReadInt32() ^ 866191312;
                if (count > 0)
                {
                    Floats = new float[count];
                    while (--count >= 0)
                    {
                        // Floats and doubles are stored as they are, with no XOR key. Only ints
                        // and longs are masked.
                        Floats[count] = reader.ReadSingle();
                    }
                }

                count = reader.ReadInt32() ^ 636653254;
                if (count > 0)
                {
                    Doubles = new double[count];
                    while (--count >= 0)
                    {
                        Doubles[count] = reader.ReadDouble();
                    }
                }
            }

            internal static Array ReadArray(Stream stream)
            {
                BinaryReader reader = new BinaryReader(stream);
                // The type name and kind byte are always read, even for kinds 1 and 2. This keeps
                // the reader positioned correctly for the data that follows.
                int length = reader.ReadInt32() ^ 1778874583;
                string typeName = reader.ReadString();
                byte kind = reader.ReadByte();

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

                // Type.GetType with throwOnError set to true throws if the name cannot be
                // resolved.
                Array array = Array.CreateInstance(Type.GetType(typeName, true), length);
                FillArray(kind, array, length, reader);
                return array;
            }

            private static void FillArray(byte kind, Array array, int length, BinaryReader reader)
            {
                // With a length of 0 the loop never runs, so an unknown kind does not throw.
                // Otherwise the default case throws on the first element.
                for (int index = 0; index < length; index++)
                {
                    object item;
                    switch (kind)
                    {
                        case 3:
                            item = reader.ReadBoolean();
                            break;
                        case 4:
                            item = reader.ReadDouble();
                            break;
                        case 5:
                            item = reader.ReadInt16();
                            break;
                        case 6:
                            item = reader.ReadInt32();
                            break;
                        case 7:
                            item = reader.ReadInt64();
                            break;
                        case 8:
                            item = reader.ReadSByte();
                            break;
                        case 9:
                            item = reader.ReadSingle();
                            break;
                        case 10:
                            item = reader.ReadUInt16();
                            break;
                        case 11:
                            item = reader.ReadUInt32();
                            break;
                        case 12:
                            item = reader.ReadUInt64();
                            break;
                        case 13:
                            item = reader.ReadDecimal();
                            break;
                        default:
                            throw new InvalidOperationException();
                    }
                    // SetValue needs the boxed value to match the element type from typeName. For
                    // example, kind 6 produces an Int32 and therefore needs an Int32 array.
                    array.SetValue(item, index);
                }
            }
        }

        /// <summary>
        /// The static constructor binds this delegate to GetResourceName.
        /// </summary>
        private delegate string ResourceNameProvider();
    }
}
