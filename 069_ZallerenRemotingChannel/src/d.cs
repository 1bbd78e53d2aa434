/*
 * Serves numeric constants and typed arrays read from binary data. A lazily built singleton table
 * opens an embedded manifest resource, whose name comes from a character-XOR routine, and fills
 * four tables of ints, longs, floats and doubles that the static accessors index into. Separately,
 * ag wraps a byte array in a stream passed through v.dy and reads one length-prefixed, type-tagged
 * array from it. The static constructor must assign the name delegate before creating the
 * instance, because the private constructor calls it.
 */
#pragma warning disable
 
 using System;
 using System.IO;
 using System.Reflection;
 
 internal class d
 {
   /// <summary>
   /// First use of any accessor triggers loading; a key out of range, or a table left null because
   /// its count was zero or less, throws.
   /// </summary>
   public static int ac(int key) => d.ConstantTable.Instance.Ints[key];
 
   public static long ad(int key) => d.ConstantTable.Instance.Longs[key];
 
   public static float ae(int key) => d.ConstantTable.Instance.Floats[key];
 
   public static double af(int key) => d.ConstantTable.Instance.Doubles[key];
 
   /// <summary>
   /// The wrapping stream is disposed once ReadArray has returned the array.
   /// </summary>
   public static Array ag(byte[] data)
   {
     using (Stream stream = v.dy(new MemoryStream(data)))
       return d.ConstantTable.ReadArray(stream);
   }
 
   public static string ah()
   {
     char[] chars = "3&\r ".ToCharArray();
     // Each character is XORed with 100, walking from the last index down to zero, and the result
     // is built from the modified array.
     int index = chars.Length;
     while ((index = index - 1) >= 0)
       chars[index] = (char) (chars[index] ^ 100);
     return new string(chars);
   }
 
   private class ConstantTable
   {
     private static readonly d.ResourceNameProvider ResourceName;
     internal static readonly d.ConstantTable Instance;
     internal int[] Ints;
     internal long[] Longs;
     internal float[] Floats;
     internal double[] Doubles;
 
     static ConstantTable()
     {
       d.ConstantTable.ResourceName = new d.ResourceNameProvider(d.ah);
       d.ConstantTable.Instance = new d.ConstantTable();
     }
 
     private ConstantTable()
     {
       // The resource stream is kept open only for loading and is not disposed here.
       Stream stream = v.dy(Assembly.GetExecutingAssembly().GetManifestResourceStream(d.ConstantTable.ResourceName()));
       this.Load(stream);
     }
 
     private void Load(Stream stream)
     {
       BinaryReader binaryReader = new BinaryReader(stream);
       // Each section starts with an Int32 count masked by its own constant. Arrays fill from the
       // last index backward, so for a count of 3 the reads land at indices 2, 1, then 0.
       int num = binaryReader.ReadInt32() ^ 61727500;
       if (num > 0)
       {
         this.Ints = new int[num];
         while ((num = num - 1) >= 0)
           this.Ints[num] = binaryReader.ReadInt32() ^ 322924134;
       }
       num = binaryReader.ReadInt32() ^ 773638597;
       if (num > 0)
       {
         this.Longs = new long[num];
         while ((num = num - 1) >= 0)
           this.Longs[num] = binaryReader.ReadInt64() ^ 650296438L;
       }
       num = binaryReader.ReadInt32() ^ 805882441;
       if (num > 0)
       {
         this.Floats = new float[num];
         while ((num = num - 1) >= 0)
           this.Floats[num] = binaryReader.ReadSingle();
       }
       num = binaryReader.ReadInt32() ^ 1286823008;
       if (num > 0)
       {
         this.Doubles = new double[num];
         while ((num = num - 1) >= 0)
           this.Doubles[num] = binaryReader.ReadDouble();
       }
     }
 
     internal static Array ReadArray(Stream stream)
     {
       BinaryReader binaryReader = new BinaryReader(stream);
       // The layout is a masked Int32 element count, a type name string, then a one-byte tag; tags
       // 1 and 2 return byte or char arrays without resolving the type name.
       int num = binaryReader.ReadInt32() ^ 710895923;
       string str = binaryReader.ReadString();
       byte tag = binaryReader.ReadByte();
       if (tag == 1)
       {
         byte[] buffer = new byte[num];
         binaryReader.Read(buffer, 0, num);
         return (Array) buffer;
       }
       if (tag == 2)
         return (Array) binaryReader.ReadChars(num);
       // Type.GetType with true throws if the name cannot be resolved.
       Array instance = Array.CreateInstance(Type.GetType(str, true), num);
       d.ConstantTable.FillArray(tag, instance, num, binaryReader);
       return instance;
     }
 
     private static void FillArray(byte tag, Array array, int count, BinaryReader reader)
     {
       // Each value is boxed and stored with SetValue, so the reader chosen by the tag must match
       // the element type or SetValue throws. An unknown tag throws on the first element, but with
       // a count of zero no tag is checked.
       int index = 0;
       while (index < count)
       {
         object value;
         switch (tag)
         {
           case 3:
             value = (object) reader.ReadBoolean();
             break;
           case 4:
             value = (object) reader.ReadDouble();
             break;
           case 5:
             value = (object) reader.ReadInt16();
             break;
           case 6:
             value = (object) reader.ReadInt32();
             break;
           case 7:
             value = (object) reader.ReadInt64();
             break;
           case 8:
             value = (object) reader.ReadSByte();
             break;
           case 9:
             value = (object) reader.ReadSingle();
             break;
           case 10:
             value = (object) reader.ReadUInt16();
             break;
           case 11:
             value = (object) reader.ReadUInt32();
             break;
           case 12:
             value = (object) reader.ReadUInt64();
             break;
           case 13:
             value = (object) reader.ReadDecimal();
             break;
           default:
             throw new InvalidOperationException();
         }
         array.SetValue(value, index);
         ++index;
       }
     }
   }
 
   private delegate string ResourceNameProvider();
 }
