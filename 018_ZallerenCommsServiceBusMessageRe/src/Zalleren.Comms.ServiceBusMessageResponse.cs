/*
 * Loads tables of numeric constants from an embedded assembly resource and decodes serialized
 * arrays from byte buffers. The nested store is built once, on first use of any getter, by reading
 * a resource whose name comes from GetResourceName. Its stream is passed through ar.ip, and Load
 * then fills four typed arrays that the static getters index by key. DecodeArray runs a caller's
 * bytes through the same ar.ip wrapping and ReadArray.
 */
using System;
using System.IO;
using System.Reflection;

internal class ConstantTable
{
	private class ConstantStore
	{
		private static readonly ConstantTable.NameProvider ResourceNameProvider;

		internal static readonly ConstantStore Instance;

		internal int[] Int32Values;

		internal long[] Int64Values;

		internal float[] SingleValues;

		internal double[] DoubleValues;

		static ConstantStore()
		{
			// The provider must be assigned before Instance is built, because the constructor
			// calls it to find the resource.
			ConstantStore.ResourceNameProvider = new ConstantTable.NameProvider(ConstantTable.GetResourceName);
			ConstantStore.Instance = new ConstantStore();
		}

		private ConstantStore()
		{
			Stream stream = ar.ip(Assembly.GetExecutingAssembly().GetManifestResourceStream(ConstantStore.ResourceNameProvider.Invoke()));
			this.Load(stream);
		}

		private void Load(Stream stream)
		{
			BinaryReader binaryReader = new BinaryReader(stream);

			// The shift binds tighter than XOR, so the count is the read value XORed with the
			// shifted constant. If the count is zero or negative, the array stays null.
			int num = (binaryReader.ReadInt32() ^ 695736884 >> 2);
			if (num > 0)
			{
				this.Int32Values = new int[num];
				// Arrays are filled from the last index down to zero, so the stream holds values
				// in reverse index order.
				while ((num -= 1) >= 0)
				{
					this.Int32Values[num] = (binaryReader.ReadInt32() ^ 1221751968 >> 5);
				}
			}

			num = (binaryReader.ReadInt32() ^ 2075966419);
			if (num > 0)
			{
				this.Int64Values = new long[num];
				while ((num -= 1) >= 0)
				{
					this.Int64Values[num] = (binaryReader.ReadInt64() ^ 982589910);
				}
			}

			num = (binaryReader.ReadInt32() ^ 457184018);
			if (num > 0)
			{
				this.SingleValues = new float[num];
				while ((num -= 1) >= 0)
				{
					this.SingleValues[num] = binaryReader.ReadSingle();
				}
			}

			num = (binaryReader.ReadInt32() ^ 1554981443);
			if (num > 0)
			{
				this.DoubleValues = new double[num];
				while ((num -= 1) >= 0)
				{
					this.DoubleValues[num] = binaryReader.ReadDouble();
				}
			}
		}

		/// <summary>
		/// The layout is an XOR-masked length, an assembly-qualified type name, and a kind byte,
		/// followed by the elements.
		/// </summary>
		internal static Array ReadArray(Stream stream)
		{
			BinaryReader reader = new BinaryReader(stream);
			int length = reader.ReadInt32() ^ 1261371981;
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
			// Kinds other than 1 and 2 need typeName to resolve; if it does not, GetType throws.
			Array array = Array.CreateInstance(Type.GetType(typeName, true), length);
			ConstantStore.FillArray(kind, array, length, reader);
			return array;
		}

		private static void FillArray(byte kind, Array targetArr, int length, BinaryReader reader)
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
					// An unknown kind stops the read with an exception rather than leaving
					// elements unset.
					throw new InvalidOperationException();
				}
				targetArr.SetValue(value, index);
			}
		}
	}

	private delegate string NameProvider();

	/// <summary>
	/// The key must be within the loaded array, or indexing throws.
	/// </summary>
	public static int GetInt32(int key)
	{
		return ConstantStore.Instance.Int32Values[key];
	}

	public static long GetInt64(int key)
	{
		return ConstantStore.Instance.Int64Values[key];
	}

	public static float GetSingle(int key)
	{
		return ConstantStore.Instance.SingleValues[key];
	}

	public static double GetDouble(int key)
	{
		return ConstantStore.Instance.DoubleValues[key];
	}

	public static Array DecodeArray(byte[] data)
	{
		using (Stream stream = ar.ip(new MemoryStream(data)))
		{
			return ConstantStore.ReadArray(stream);
		}
	}

	public static string GetResourceName()
	{
		char[] array = "ßüàÄú".ToCharArray();
		int num = array.Length;
		// Each character is XORed with 149, working backward from the end. This yields the
		// resource name at run time.
		while ((num -= 1) >= 0)
		{
			array[num] = (char)(array[num] ^ 149);
		}
		return new string(array);
	}
}
