/// <summary>
/// Supplies numeric constants and arrays that are read from binary data at run time. On first use,
/// the nested ResourceTable reads an embedded manifest resource, whose name comes from
/// DecodeString, into four typed arrays. GetInt, GetLong, GetFloat and GetDouble index those arrays
/// by key. LoadArray instead parses a byte buffer supplied by the caller into a typed array through
/// ResourceTable.ReadArray. TransformValue maps an integer key to a fixed integer result through a
/// switch.
/// </summary>
internal class EmbeddedResources
{
    /// <summary>
    /// The first call to any of these getters triggers the one-time table load. A key outside the
    /// table throws, and so does any key into a section whose stored count was not positive,
    /// because that array is left null.
    /// </summary>
    public static int GetInt(int key)
    {
        return ResourceTable.Instance.Ints[key];
    }

    public static long GetLong(int key)
    {
        return ResourceTable.Instance.Longs[key];
    }

    public static float GetFloat(int key)
    {
        return ResourceTable.Instance.Floats[key];
    }

    public static double GetDouble(int key)
    {
        return ResourceTable.Instance.Doubles[key];
    }

    /// <summary>
    /// Wraps the bytes in a MemoryStream, passes it through ae.fo and parses one array from the
    /// result. The stream is disposed even when parsing throws.
    /// </summary>
    public static System.Array LoadArray(byte[] data)
    {
        global::System.IO.Stream stream = ae.fo(new global::System.IO.MemoryStream(data));
        try
        {
            return ResourceTable.ReadArray(stream);
        }
        finally
        {
            if (stream != null)
            {
                ((global::System.IDisposable)stream).Dispose();
            }
        }
    }

    /// <summary>
    /// Builds the resource name by XOR-ing each character of a fixed literal with 122. It walks
    /// from the last index to the first, and the order does not change the result.
    /// </summary>
    public static string DecodeString()
    {
        char[] array = "\u000B.=;\u001E".ToCharArray();
        int num = array.Length;
        while (--num >= 0)
        {
            array[num] = (char)(array[num] ^ 122);
        }
        return new string(array);
    }

    /// <summary>
    /// Loaded once, through its static constructor, and keeps the decoded tables in its fields for
    /// the getters.
    /// </summary>
    private class ResourceTable
    {
        private static readonly StringProvider resourceName;

        /// <summary>
        /// resourceName must be assigned before Instance is constructed, because the constructor
        /// calls it. Swapping these two lines would invoke a null delegate.
        /// </summary>
        static ResourceTable()
        {
            resourceName = new StringProvider(DecodeString);
            Instance = new ResourceTable();
        }

        internal static readonly ResourceTable Instance;

        private ResourceTable()
        {
            System.IO.Stream stream;
            stream = ae.fo(global::System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName()));
            ReadTables(stream);
        }

        internal int[] Ints;

        /// <summary>
        /// Reads four sections in a fixed order: ints, longs, floats, doubles. Each section starts
        /// with an Int32 count XOR-ed with its own constant. Int and long elements are also XOR-ed
        /// one by one, while floats and doubles are read as stored. A count of zero or less reads
        /// no elements and leaves that array null.
        /// </summary>
        private void ReadTables(global::System.IO.Stream stream)
        {
            int num;
            global::System.IO.BinaryReader binaryReader;
            binaryReader = new global::System.IO.BinaryReader(stream);
            num = binaryReader.ReadInt32() ^ 38413691;
            if (num > 0)
            {
                this.Ints = new int[num];
                // Fills from the end. With a count of 3 the values go to indices 2, 1 and 0 in
                // that order, so the first stored value lands at the last index.
                while ((num = num - 1) >= 0)
                {
                    this.Ints[num] = binaryReader.ReadInt32() ^ 354706274;
                }
            }
            num = binaryReader.ReadInt32() ^ 1495217730;
            if (num > 0)
            {
                this.Longs = new long[num];
                while ((num = num - 1) >= 0)
                {
                    this.Longs[num] = binaryReader.ReadInt64() ^ 1497145328L;
                }
            }
            num = binaryReader.ReadInt32() ^ 1753106074;
            if (num > 0)
            {
                this.Floats = new float[num];
                while ((num = num - 1) >= 0)
                {
                    this.Floats[num] = binaryReader.ReadSingle();
                }
            }
            num = binaryReader.ReadInt32() ^ 2047421021;
            if (num > 0)
            {
                this.Doubles = new double[num];
                while ((num = num - 1) >= 0)
                {
                    this.Doubles[num] = binaryReader.ReadDouble();
                }
            }
        }

        internal long[] Longs;

        internal float[] Floats;

        internal double[] Doubles;

        /// <summary>
        /// The layout is a length stored as an XOR-ed Int32, then a length-prefixed type name, then
        /// a one-byte kind code. Kind 1 returns raw bytes and kind 2 returns chars, and neither
        /// uses the type name. Any other kind creates an array of the named type, and GetType
        /// throws if that name cannot be resolved.
        /// </summary>
        internal static global::System.Array ReadArray(global::System.IO.Stream stream)
        {
            int num;
            global::System.IO.BinaryReader binaryReader;
            byte readByte;
            string text;
            binaryReader = new global::System.IO.BinaryReader(stream);
            num = binaryReader.ReadInt32() ^ 288722899;
            text = binaryReader.ReadString();
            readByte = binaryReader.ReadByte();
            if (readByte == 1)
            {
                byte[] bytes;
                bytes = new byte[num];
                // Read may return fewer bytes than requested, and its return value is not checked,
                // so any shortfall leaves trailing zeros in the array.
                binaryReader.Read(bytes, 0, num);
                return bytes;
            }
            if (readByte == 2)
            {
                return binaryReader.ReadChars(num);
            }
            global::System.Array array;
            array = global::System.Array.CreateInstance(global::System.Type.GetType(text, true), num);
            ReadElements(readByte, array, num, binaryReader);
            return array;
        }

        /// <summary>
        /// Reads count values one at a time, boxes each and stores it with SetValue. Codes 3 to 13
        /// each select one primitive or decimal reader, and any other code throws
        /// InvalidOperationException at the first element. When count is zero nothing is read and
        /// the code is never checked.
        /// </summary>
        private static void ReadElements(byte elementType, global::System.Array array, int count, global::System.IO.BinaryReader reader)
        {
            int index;
            index = 0;
            while (index < count)
            {
                object value;
                switch (elementType)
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
                        throw new global::System.InvalidOperationException();
                }
                array.SetValue(value, index);
                index++;
            }
        }
    }

    private delegate string StringProvider();

    public EmbeddedResources()
    {
    }

    /// <summary>
    /// Returns a fixed result for keys whose offset from a computed base is 0, 2, 3, 6, 7, 9 or 11,
    /// and one default value for every other key. It reads no state.
    /// </summary>
    internal static int TransformValue(int value)
    {
        int val;
        val = value;
        switch (val - ~(~-286050381 ^ -286050399))
        {
            case 2:
                return ((-(-180146226) >> 1) + -90073143) >> 1;
            case 7:
                return -~(-22 >> 1);
            case 9:
                return ((~-13363284 - 650421226 ^ -562369569) - 75345855);
            case 0:
                return ~(-~27);
            case 3:
                return (-(-544988840 + 38230987 ^ -506757849));
            case 6:
                return ~((236049802 + -109382743) << 1) ^ 253334118;
            case 11:
                return (-((-441904437 ^ 641850294) - -598203086) - 409951162);
        }
        return (((-448656988 - -110202330) ^ 338454658) >> 2);
    }
}
