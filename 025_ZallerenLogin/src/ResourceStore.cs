/*
 * Loads a table of int, long, float and double values from an embedded resource once, when
 * StoreData is first touched, and serves them by index through static getters. The resource name
 * comes from XOR-ing each character of a literal with 154, and the stream passes through u.eg
 * before reading. Each section is a count followed by that many values, with counts and integer
 * values XOR-masked by fixed constants. LoadArray separately rebuilds a typed array from a byte
 * buffer. Two switch lookups map chosen integers to negative codes.
 */
using System;
using System.IO;
using System.Reflection;

internal class ResourceStore
{
  public static int GetInt(int key)
  {
    // A key outside the loaded range throws, and a section whose stored count was zero or less
    // leaves its array null, so any lookup there fails too.
    return ResourceStore.StoreData.Instance.IntValues[key];
  }

  public static long GetLong(int key) => ResourceStore.StoreData.Instance.LongValues[key];

  public static float GetFloat(int key) => ResourceStore.StoreData.Instance.FloatValues[key];

  public static double GetDouble(int key) => ResourceStore.StoreData.Instance.DoubleValues[key];

  public static Array LoadArray(byte[] data)
  {
    // The reader is built over whatever u.eg returns, and the finally block disposes that stream.
    Stream stream = u.eg((Stream) new MemoryStream(data));
    try
    {
      return ResourceStore.StoreData.ReadArray(stream);
    }
    finally
    {
      stream?.Dispose();
    }
  }

  public static string DecodeResourceName()
  {
    char[] charArray = "ÿÎÛÓ".ToCharArray();
    int index = charArray.Length;
    // Walks backward from the last character, XOR-ing each one with 154.
    while (--index >= 0)
      charArray[index] = (char) ((int) charArray[index] ^ 154);
    return new string(charArray);
  }

  internal static int MapFirstCode(int value)
  {
    switch (value)
    {
      case 72:
        return -113;
      case 79:
        return -114;
      case 82:
        return -8;
      case 83:
        return -7;
      case 85:
        return -28;
      case 90:
        return -12;
      case 94:
        return -13;
      case 97:
        return -51;
      case 100:
        return -25;
      // Any value not listed returns -1.
      default:
        return -1;
    }
  }

  internal static int MapSecondCode(int value)
  {
    switch (value)
    {
      case 84:
        return -64;
      case 88:
        return -59;
      case 92:
        return -15;
      case 93:
        return -44;
      case 95:
        return -53;
      case 98:
        return -54;
      case 99:
        return -52;
      case 102:
        return -55;
      case 105:
        return -63;
      case 108:
        return -58;
      case 110:
        return -49;
      // Any value not listed returns -1.
      default:
        return -1;
    }
  }

  private class StoreData
  {
    private static readonly ResourceStore.ResourceNameProvider ResourceName;
    internal static readonly ResourceStore.StoreData Instance;
    internal int[] IntValues;
    internal long[] LongValues;
    internal float[] FloatValues;
    internal double[] DoubleValues;

    static StoreData()
    {
      // The delegate must be set before Instance is built, since the private constructor calls it;
      // swapping these lines would invoke a null delegate.
      ResourceStore.StoreData.ResourceName = new ResourceStore.ResourceNameProvider(ResourceStore.DecodeResourceName);
      ResourceStore.StoreData.Instance = new ResourceStore.StoreData();
    }

    private StoreData()
    {
      Stream stream = u.eg(Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceStore.StoreData.ResourceName()));
      this.Load(stream);
    }

    private void Load(Stream stream)
    {
      BinaryReader binaryReader = new BinaryReader(stream);
      // Each section reads a count and unmasks it; a count of zero or less skips the section and
      // leaves its array null.
      int count = binaryReader.ReadInt32() ^ 789717594;
      if (count > 0)
      {
        this.IntValues = new int[count];
        // Fills from the last index down, so the first stored value lands at the highest index:
        // with count 3 the writes go to 2, 1, then 0.
        while (--count >= 0)
          this.IntValues[count] = binaryReader.ReadInt32() ^ 1872716665;
      }
      count = binaryReader.ReadInt32() ^ 689925042;
      if (count > 0)
      {
        this.LongValues = new long[count];
        while (--count >= 0)
          this.LongValues[count] = binaryReader.ReadInt64() ^ 1237945674;
      }
      count = binaryReader.ReadInt32() ^ 1861705801;
      if (count > 0)
      {
        this.FloatValues = new float[count];
        while (--count >= 0)
          this.FloatValues[count] = binaryReader.ReadSingle();
      }
      count = binaryReader.ReadInt32() ^ 921508425;
      if (count > 0)
      {
        this.DoubleValues = new double[count];
        while (--count >= 0)
          this.DoubleValues[count] = binaryReader.ReadDouble();
      }
    }

    internal static Array ReadArray(Stream stream)
    {
      BinaryReader binaryReader = new BinaryReader(stream);
      int length = binaryReader.ReadInt32() ^ 430735161;
      // The type name is always read so the stream stays aligned, even when codes 1 and 2 never
      // use it.
      string typeName = binaryReader.ReadString();
      byte typeCode = binaryReader.ReadByte();
      if (typeCode == 1)
      {
        byte[] numArray = new byte[length];
        binaryReader.Read(numArray, 0, length);
        return (Array) numArray;
      }
      if (typeCode == 2)
        return (Array) binaryReader.ReadChars(length);
      // Passing true makes Type.GetType throw if the name cannot be resolved.
      Array instance = Array.CreateInstance(Type.GetType(typeName, true), length);
      ResourceStore.StoreData.ReadElements(typeCode, instance, length, binaryReader);
      return instance;
    }

    private static void ReadElements(byte typeCode, Array array, int length, BinaryReader reader)
    {
      // Each element is boxed and stored with SetValue, which needs the boxed type to match the
      // array's element type; an unknown code throws InvalidOperationException.
      for (int index = 0; index < length; ++index)
      {
        object obj;
        switch (typeCode)
        {
          case 3:
            obj = (object) reader.ReadBoolean();
            break;
          case 4:
            obj = (object) reader.ReadDouble();
            break;
          case 5:
            obj = (object) reader.ReadInt16();
            break;
          case 6:
            obj = (object) reader.ReadInt32();
            break;
          case 7:
            obj = (object) reader.ReadInt64();
            break;
          case 8:
            obj = (object) reader.ReadSByte();
            break;
          case 9:
            obj = (object) reader.ReadSingle();
            break;
          case 10:
            obj = (object) reader.ReadUInt16();
            break;
          case 11:
            obj = (object) reader.ReadUInt32();
            break;
          case 12:
            obj = (object) reader.ReadUInt64();
            break;
          case 13:
            obj = (object) reader.ReadDecimal();
            break;
          default:
            throw new InvalidOperationException();
        }
        array.SetValue(obj, index);
      }
    }
  }

  private delegate string ResourceNameProvider();
}
