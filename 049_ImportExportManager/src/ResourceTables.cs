/*
 * Loads four numeric tables (int, long, float, double) from an embedded resource the first time
 * TableData is touched, and serves their values by index through static getters. It can also
 * rebuild a typed array from a byte buffer. The resource name comes from DecodeString through a
 * delegate, and the stream passes through ac.gc before Load reads it. Load reads each table as an
 * XOR-masked count followed by that many entries.
 */
using System;
using System.IO;
using System.Reflection;

internal class ResourceTables
{
	private class TableData
	{
		private static readonly StringProvider nameProvider;

		internal static readonly TableData instance;

		internal int[] ints;

		internal long[] longs;

		internal float[] floats;

		internal double[] doubles;

		static TableData()
		{
			nameProvider = DecodeString;
			instance = new TableData();
		}

		private TableData()
		{
			Load(ac.gc(Assembly.GetExecutingAssembly().GetManifestResourceStream(nameProvider())));
		}

		private void Load(Stream c)
		{
			BinaryReader binaryReader = new BinaryReader(c);
			// Each count is unmasked with its own constant. A result of zero or less leaves that
			// array null, so its getter then throws.
			int num = binaryReader.ReadInt32() ^ 760115677;
			if (num > 0)
			{
				ints = new int[num];
				// Entries fill from the last index down, so the first value in the stream lands at
				// index count minus one.
				while ((num = num - 1) >= 0)
				{
					ints[num] = binaryReader.ReadInt32() ^ 1385637826;
				}
			}
			num = binaryReader.ReadInt32() ^ 2067744220;
			if (num > 0)
			{
				longs = new long[num];
				while ((num = num - 1) >= 0)
				{
					longs[num] = binaryReader.ReadInt64() ^ 37620267;
				}
			}
			num = binaryReader.ReadInt32() ^ 197011858;
			if (num > 0)
			{
				floats = new float[num];
				while ((num = num - 1) >= 0)
				{
					// Unlike ints and longs, float and double entries are stored with no XOR mask.
					floats[num] = binaryReader.ReadSingle();
				}
			}
			num = binaryReader.ReadInt32() ^ 790949148;
			if (num > 0)
			{
				doubles = new double[num];
				while ((num = num - 1) >= 0)
				{
					doubles[num] = binaryReader.ReadDouble();
				}
			}
		}

		internal static Array ReadArray(Stream c)
		{
			BinaryReader binaryReader = new BinaryReader(c);
			// The layout is a masked length, a type name, then a tag byte. Tags 1 and 2 return raw
			// byte or char arrays and ignore the type name.
			int length = binaryReader.ReadInt32() ^ 2105588388;
			string typeName = binaryReader.ReadString();
			byte b = binaryReader.ReadByte();
			if (b == 1)
			{
				byte[] array = new byte[length];
				binaryReader.Read(array, 0, length);
				return array;
			}
			if (b == 2)
			{
				return binaryReader.ReadChars(length);
			}
			// Passing true makes GetType throw when the name cannot be resolved.
			Array array2 = Array.CreateInstance(Type.GetType(typeName, true), length);
			FillArray(b, array2, length, binaryReader);
			return array2;
		}

		private static void FillArray(byte c, Array s, int x, BinaryReader reader)
		{
			// Tags 3 to 13 pick the reader method for every element, and any other tag throws.
			// SetValue fails if the read type does not fit the element type.
			for (int num = 0; num < x; num++)
			{
				object value;
				switch (c)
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
				s.SetValue(value, num);
			}
		}
	}

	private delegate string StringProvider();

	/// <summary>
	/// The key is a direct index, so an out-of-range key throws IndexOutOfRangeException.
	/// </summary>
	public static int GetInt(int key)
	{
		return TableData.instance.ints[key];
	}

	public static long GetLong(int key)
	{
		return TableData.instance.longs[key];
	}

	public static float GetFloat(int key)
	{
		return TableData.instance.floats[key];
	}

	public static double GetDouble(int key)
	{
		return TableData.instance.doubles[key];
	}

	public static Array LoadArray(byte[] data)
	{
		// The using block disposes the stream returned by ac.gc once the array has been read.
		using (Stream c = ac.gc(new MemoryStream(data)))
		{
			return TableData.ReadArray(c);
		}
	}

	public static string DecodeString()
	{
		// Each character is XORed with ']' to produce the resource name.
		char[] array = "+<\t-".ToCharArray();
		int num = array.Length;
		while (--num >= 0)
		{
			array[num] ^= ']';
		}
		return new string(array);
	}
}
