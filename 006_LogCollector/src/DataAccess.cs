/*
 * Serves typed constants and arrays read from gzip-compressed binary data. On first use, the
 * nested store's static constructor decodes a resource name, opens that manifest resource of the
 * executing assembly and fills four arrays once, in the fixed section order int, long, float,
 * double. The static getters then only index into that shared instance. LoadFromBytes is separate
 * from the store: it decompresses caller-supplied bytes and reads a single array made of a header
 * followed by its elements.
 */
using System;
using System.IO;
using System.Reflection;

internal class DataAccess
{
	public DataAccess()
	{
	}

	/// <summary>
	/// The key is used directly as an array index, so an out-of-range key throws
	/// IndexOutOfRangeException, and a section whose stored count was zero or less leaves its array
	/// null. The other three getters behave the same way.
	/// </summary>
	public static int GetInt(int key)
	{
		return DataAccess.DataStore.Instance.Ints[key];
	}

	public static long GetLong(int key)
	{
		return DataAccess.DataStore.Instance.Longs[key];
	}

	public static float GetFloat(int key)
	{
		return DataAccess.DataStore.Instance.Floats[key];
	}

	public static double GetDouble(int key)
	{
		return DataAccess.DataStore.Instance.Doubles[key];
	}

	public static Array LoadFromBytes(byte[] data)
	{
		Stream stream = SMSDKCompat.UnGZip(new MemoryStream(data));
		Array result;
		// The finally block disposes the decompressing stream even when ReadObject throws.
		try
		{
			result = DataAccess.DataStore.ReadObject(stream);
		}
		finally
		{
			if (stream != null)
			{
				((IDisposable)stream).Dispose();
			}
		}
		return result;
	}

	public static string DecodeName()
	{
		char[] array = "ôÌòØ".ToCharArray();
		int num = array.Length;
		// Walks from the last character to the first and XORs each one with 149. The result is the
		// manifest resource name that the store opens.
		while (--num >= 0)
		{
			array[num] = (char)((int)array[num] ^ 149);
		}
		return new string(array);
	}

	private class DataStore
	{
		static DataStore()
		{
			// The delegate must be assigned before Instance is built, because the private
			// constructor calls it.
			DataAccess.DataStore.nameDecoder = new DataAccess.NameDecoder(DataAccess.DecodeName);
			DataAccess.DataStore.Instance = new DataAccess.DataStore();
		}

		private DataStore()
		{
			Stream stream = SMSDKCompat.UnGZip(Assembly.GetExecutingAssembly().GetManifestResourceStream(DataAccess.DataStore.nameDecoder()));
			this.DeserializeData(stream);
		}

		/// <summary>
		/// Each section starts with a 32-bit count XORed with its own mask, and a count of zero or
		/// less leaves that array null. Elements are filled from the highest index down, so stream
		/// values v0, v1, v2 land in [2], [1], [0]. Ints and longs are XORed with fixed masks,
		/// while floats and doubles are stored raw.
		/// </summary>
		private void DeserializeData(Stream stream)
		{
			BinaryReader binaryReader = new BinaryReader(stream);
			int num = binaryReader.ReadInt32() ^ 1926127906;
			if (num > 0)
			{
				this.Ints = new int[num];
				while (--num >= 0)
				{
					this.Ints[num] = binaryReader.ReadInt32() ^ 157657458;
				}
			}
			num = binaryReader.ReadInt32() ^ 1134555440;
			if (num > 0)
			{
				this.Longs = new long[num];
				while (--num >= 0)
				{
					this.Longs[num] = binaryReader.ReadInt64() ^ 1120048380L;
				}
			}
			num = binaryReader.ReadInt32() ^ 1042651168;
			if (num > 0)
			{
				this.Floats = new float[num];
				while (--num >= 0)
				{
					this.Floats[num] = binaryReader.ReadSingle();
				}
			}
			num = binaryReader.ReadInt32() ^ 22926181;
			if (num > 0)
			{
				this.Doubles = new double[num];
				while (--num >= 0)
				{
					this.Doubles[num] = binaryReader.ReadDouble();
				}
			}
		}

		internal static Array ReadObject(Stream stream)
		{
			BinaryReader binaryReader = new BinaryReader(stream);
			// The header is the XORed length, then a type name, then a kind byte. Kind 1 returns
			// raw bytes and kind 2 returns chars, and both ignore the type name.
			int num = binaryReader.ReadInt32() ^ 933385368;
			string typeName = binaryReader.ReadString();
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
			// With throwOnError true, a type name that can't be resolved throws here instead of
			// returning null.
			Array array2 = Array.CreateInstance(Type.GetType(typeName, true), num);
			DataAccess.DataStore.ReadValues(b, array2, num, binaryReader);
			return array2;
		}

		/// <summary>
		/// Kinds 3 to 13 each map to one BinaryReader primitive, and any other kind throws
		/// InvalidOperationException. With size zero the loop never runs, so even an unknown kind
		/// returns an empty array.
		/// </summary>
		private static void ReadValues(byte vtype, Array array, int size, BinaryReader br)
		{
			for (int i = 0; i < size; i++)
			{
				object value;
				switch (vtype)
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
				// SetValue throws when the boxed value can't be stored in the array's element
				// type.
				array.SetValue(value, i);
			}
		}

		private static readonly DataAccess.NameDecoder nameDecoder;

		internal static readonly DataAccess.DataStore Instance;

		internal int[] Ints;

		internal long[] Longs;

		internal float[] Floats;

		internal double[] Doubles;
	}

	private delegate string NameDecoder();
}
