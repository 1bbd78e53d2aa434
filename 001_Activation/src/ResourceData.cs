/*
 * Serves numeric constants and arrays decoded from embedded binary data. A singleton reads one
 * manifest resource, passed through s.du, and fills four typed arrays whose counts and integer
 * values are XOR-masked. The static getters then index those arrays by key. Deserialize separately
 * decodes one standalone array from a byte buffer, using a type tag to pick the element reader.
 */
using System;
using System.IO;
using System.Reflection;

internal class ResourceData
{
	/// <summary>
	/// Throws if key is out of range. Throws a null reference error if the int section's count was
	/// zero or less, because the array is then never allocated. The same holds for the other
	/// getters.
	/// </summary>
	public static int GetInt(int key)
	{
		return EmbeddedStore.Instance.IntValues[key];
	}

	public static long GetLong(int key)
	{
		return EmbeddedStore.Instance.LongValues[key];
	}

	public static float GetFloat(int key)
	{
		return EmbeddedStore.Instance.FloatValues[key];
	}

	public static double GetDouble(int key)
	{
		return EmbeddedStore.Instance.DoubleValues[key];
	}

	public static Array Deserialize(byte[] data)
	{
		using (Stream stream = s.du(new MemoryStream(data)))
		{
			return EmbeddedStore.ReadArray(stream);
		}
	}

	/// <summary>
	/// XORs each character with 0x6C, walking from the last index down to zero.
	/// </summary>
	public static string DecryptString()
	{
		char[] array = "\u0019\u0008%%\n".ToCharArray();
		int num = array.Length;
		while (--num >= 0)
		{
			array[num] = (char)(array[num] ^ '\u006c');
		}
		return new string(array);
	}

	private class EmbeddedStore
	{
		private static readonly ResourceNameGetter ResourceName = new ResourceNameGetter(ResourceData.DecryptString);

		internal static readonly EmbeddedStore Instance = new EmbeddedStore();

		internal int[] IntValues;

		internal long[] LongValues;

		internal float[] FloatValues;

		internal double[] DoubleValues;

		private EmbeddedStore()
		{
			// The resource name comes from DecryptString through the ResourceName delegate.
			Stream stream = s.du(Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceName()));
			Load(stream);
		}

		private void Load(Stream stream)
		{
			BinaryReader binaryReader = new BinaryReader(stream);
			// Each section starts with an Int32 count unmasked by its own constant. A non-positive
			// count reads no elements and leaves that array null. Elements fill from the last
			// index to the first, so the stream holds them in reverse order.
			int num = binaryReader.ReadInt32() ^ 383068866;
			if (num > 0)
			{
				IntValues = new int[num];
				while (--num >= 0)
				{
					IntValues[num] = (binaryReader.ReadInt32() ^ 530192633);
				}
			}
			num = (binaryReader.ReadInt32() ^ 276368340);
			if (num > 0)
			{
				LongValues = new long[num];
				while (--num >= 0)
				{
					// Longs are unmasked with a 64-bit constant; floats and doubles are read as
					// stored.
					LongValues[num] = (binaryReader.ReadInt64() ^ 186629005L);
				}
			}
			num = (binaryReader.ReadInt32() ^ 686188163);
			if (num > 0)
			{
				FloatValues = new float[num];
				while (--num >= 0)
				{
					FloatValues[num] = binaryReader.ReadSingle();
				}
			}
			num = (binaryReader.ReadInt32() ^ 759048689);
			if (num > 0)
			{
				DoubleValues = new double[num];
				while (--num >= 0)
				{
					DoubleValues[num] = binaryReader.ReadDouble();
				}
			}
		}

		internal static Array ReadArray(Stream stream)
		{
			BinaryReader binaryReader = new BinaryReader(stream);
			// The layout is a masked Int32 length, a length-prefixed type name, then a tag byte.
			// Tags 1 and 2 return byte[] or char[] without resolving the name. Other tags resolve
			// it, and GetType with true throws if it fails.
			int num = binaryReader.ReadInt32() ^ 1243135158;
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
				// Reads num characters decoded with the reader's default UTF-8 encoding, not num
				// bytes.
				return binaryReader.ReadChars(num);
			}
			Array array2 = Array.CreateInstance(Type.GetType(typeName, true), num);
			ReadValues(b, array2, num, binaryReader);
			return array2;
		}

		private static void ReadValues(byte b, Array a, int x, BinaryReader binaryReader)
		{
			// Tags 3 to 13 choose the reader, and SetValue throws if the boxed type differs from
			// the element type. For example, tag 6 with length 3 reads 12 bytes. A length of 0
			// skips the tag check entirely.
			int num = 0;
			while (num < x)
			{
				object value;
				switch (b)
				{
				case 3:
					value = binaryReader.ReadBoolean();
					break;
				case 4:
					value = binaryReader.ReadDouble();
					break;
				case 5:
					value = binaryReader.ReadInt16();
					break;
				case 6:
					value = binaryReader.ReadInt32();
					break;
				case 7:
					value = binaryReader.ReadInt64();
					break;
				case 8:
					value = binaryReader.ReadSByte();
					break;
				case 9:
					value = binaryReader.ReadSingle();
					break;
				case 10:
					value = binaryReader.ReadUInt16();
					break;
				case 11:
					value = binaryReader.ReadUInt32();
					break;
				case 12:
					value = binaryReader.ReadUInt64();
					break;
				case 13:
					value = binaryReader.ReadDecimal();
					break;
				default:
					throw new InvalidOperationException();
				}
				a.SetValue(value, num);
				num++;
			}
		}
	}

	private delegate string ResourceNameGetter();
}
