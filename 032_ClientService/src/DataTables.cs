/*
 * Loads tables of int, long, float and double values from an embedded assembly resource, once per
 * process, the first time any getter touches ArrayTable.Instance, and serves them by index. The
 * resource name comes from XorDecode through a StringProvider delegate, and the resource stream
 * passes through StreamDecoder.ed before being read. DeserializeArray separately rebuilds a typed
 * array from a byte buffer in a tag-driven format, and SelectConstant maps an int to a fixed int
 * by its offset from 89.
 */
using System;
using System.IO;
using System.Reflection;

internal class DataTables
{
	private class ArrayTable
	{
		private static readonly StringProvider resourceNameProvider;

		internal static readonly ArrayTable Instance;

		internal int[] IntValues;

		internal long[] LongValues;

		internal float[] FloatValues;

		internal double[] DoubleValues;

		/// <summary>
		/// Assigns the provider before creating Instance, because the private constructor calls it
		/// to find the resource name.
		/// </summary>
		static ArrayTable()
		{
			resourceNameProvider = XorDecode;
			Instance = new ArrayTable();
		}

		private ArrayTable()
		{
			Stream stream = StreamDecoder.ed(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceNameProvider()));
			ReadValues(stream);
		}

		private void ReadValues(Stream stream)
		{
			BinaryReader binaryReader = new BinaryReader(stream);
			// Each count is XORed with a fixed mask. A count of zero or less leaves that array
			// null, so its getter then throws NullReferenceException.
			int num = binaryReader.ReadInt32() ^ ~(-668502148 ^ 111764767);
			if (num > 0)
			{
				IntValues = new int[num];
				// Fills from the last index down. With a count of 3, the next three values go to
				// indexes 2, 1 and 0.
				while ((num -= 1) >= 0)
				{
					IntValues[num] = binaryReader.ReadInt32() ^ ~(-1742866988 ^ 198142276);
				}
			}
			// The shift binds tighter than the XOR, so the complemented constant is shifted before
			// it masks the count.
			num = binaryReader.ReadInt32() ^ ~-472285391 << 1;
			if (num > 0)
			{
				LongValues = new long[num];
				while ((num -= 1) >= 0)
				{
					LongValues[num] = binaryReader.ReadInt64() ^ unchecked((-1234039069 ^ -384584899) - -332538477);
				}
			}
			num = binaryReader.ReadInt32() ^ unchecked((1767584880 ^ 333131071) + -260777179);
			if (num > 0)
			{
				FloatValues = new float[num];
				while ((num -= 1) >= 0)
				{
					// Float and double elements are read as stored, with no mask.
					FloatValues[num] = binaryReader.ReadSingle();
				}
			}
			num = binaryReader.ReadInt32() ^ ~(-1518889405 ^ 660131590);
			if (num > 0)
			{
				DoubleValues = new double[num];
				while ((num -= 1) >= 0)
				{
					DoubleValues[num] = binaryReader.ReadDouble();
				}
			}
		}

		/// <summary>
		/// The format is a masked element count, a type name, then a tag byte. Tags 1 and 2 return
		/// byte and char arrays directly and ignore the type name. Other tags build an array of the
		/// named type, and Type.GetType throws if the name cannot be resolved.
		/// </summary>
		internal static Array ReadArray(Stream stream)
		{
			BinaryReader binaryReader = new BinaryReader(stream);
			int num = binaryReader.ReadInt32() ^ 880863176;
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
			Array result = Array.CreateInstance(Type.GetType(typeName, true), num);
			ReadElements(b, result, num, binaryReader);
			return result;
		}

		/// <summary>
		/// Tags 3 to 13 pick the primitive read for every element, and any other tag throws
		/// InvalidOperationException. Each boxed value goes through Array.SetValue, so it must fit
		/// the array's element type.
		/// </summary>
		private static void ReadElements(byte b, Array array, int num, BinaryReader binaryReader)
		{
			for (int index = 0; index < num; index++)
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
				array.SetValue(value, index);
			}
		}
	}

	private delegate string StringProvider();

	/// <summary>
	/// Indexes the table directly, so a key outside the table throws IndexOutOfRangeException.
	/// </summary>
	public static int GetIntValue(int key)
	{
		return ArrayTable.Instance.IntValues[key];
	}

	public static long GetLongValue(int key)
	{
		return ArrayTable.Instance.LongValues[key];
	}

	public static float GetFloatValue(int key)
	{
		return ArrayTable.Instance.FloatValues[key];
	}

	public static double GetDoubleValue(int key)
	{
		return ArrayTable.Instance.DoubleValues[key];
	}

	/// <summary>
	/// The decoded stream is disposed when ReadArray returns.
	/// </summary>
	public static Array DeserializeArray(byte[] data)
	{
		using Stream stream = StreamDecoder.ed(new MemoryStream(data));
		return ArrayTable.ReadArray(stream);
	}

	/// <summary>
	/// Reverses the XOR of each character with 144, walking from the end, and supplies the resource
	/// name.
	/// </summary>
	public static string XorDecode()
	{
		char[] array = "àôûÝ".ToCharArray();
		int num = array.Length;
		while ((num -= 1) >= 0)
		{
			array[num] = (char)(array[num] ^ 144);
		}
		return new string(array);
	}

	/// <summary>
	/// Switches on value minus 89, so value 89 selects case 0 and value 112 selects case 23.
	/// Offsets with no case, including negative ones, fall to the default constant.
	/// </summary>
	internal static int SelectConstant(int value)
	{
		int num = value;
		switch (num - 89)
		{
		case 14:
			return unchecked(-(576634942)) ^ 576634882;
		case 9:
			return ~(unchecked(-(-587381231 ^ 587381281)) >> 4);
		case 10:
			return unchecked(-(130957009) - -130956951);
		case 13:
			return (155986728 >> 3 ^ -19498383) >> 2;
		case 12:
			return unchecked(-(~-173605299 + -326683992 ^ -153078683));
		case 5:
			return unchecked(-(~(682966162 - 438547093) - -244419127));
		case 16:
			return unchecked(-(-(-2))) << 1;
		case 7:
			return unchecked(-~(575760593 - 575760596));
		case 6:
			return ~unchecked((-50627310 ^ -167997867) + -151515975);
		case 3:
			return unchecked(824923904 + -436853411 - 388070507);
		case 0:
			return ~unchecked(-377073673 + 377073683);
		case 2:
			return unchecked(492747997 - -122160735) ^ -614908673;
		case 11:
			return unchecked(-(-276925594 + 276925645));
		case 23:
			return unchecked(-(~(153927030 - -87873373) + 124091917 - -117708539));
		default:
			return unchecked(-(-265052695 ^ -214109998) - -51342619) >> 5;
		}
	}
}
