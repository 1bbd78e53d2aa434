/*
 * Loads tables of ints, longs, floats and doubles from an embedded manifest resource on first use
 * and serves them by index, and also rebuilds typed arrays from byte blobs. Both paths pass their
 * stream through StreamFilter.eb before a BinaryReader decodes it. The resource name is built at
 * run time by GetResourceName, and the singleton ArrayCache reads all four tables once in its
 * constructor.
 */
using System;
using System.IO;
using System.Reflection;

internal class ResourceLoader
{
	/// <summary>
	/// Indexes the shared table; a table whose stored count was zero or negative stays null, so any
	/// lookup into it throws.
	/// </summary>
	public static int GetInt(int key)
	{
		return ResourceLoader.ArrayCache.Instance.Ints[key];
	}

	public static long GetLong(int key)
	{
		return ResourceLoader.ArrayCache.Instance.Longs[key];
	}

	public static float GetFloat(int key)
	{
		return ResourceLoader.ArrayCache.Instance.Floats[key];
	}

	public static double GetDouble(int key)
	{
		return ResourceLoader.ArrayCache.Instance.Doubles[key];
	}

	/// <summary>
	/// ReadArray reads the whole blob, and the using block then disposes the filtered stream.
	/// </summary>
	public static Array DeserializeArray(byte[] data)
	{
		Stream stream = StreamFilter.eb(new MemoryStream(data));
		using (stream)
		{
			return ResourceLoader.ArrayCache.ReadArray(stream);
		}
	}

	public static string GetResourceName()
	{
		char[] chars = "ÛðïæÝ".ToCharArray();
		int index = chars.Length;
		while (--index >= 0)
		{
			// Each char is XORed with 136 to form the manifest resource name; applying the same
			// XOR again gives back the input.
			chars[index] = (char)(chars[index] ^ 136);
		}
		return new string(chars);
	}

	private class ArrayCache
	{
		/// <summary>
		/// Declared before Instance so it is already set when the static initializer runs the
		/// constructor, which calls it.
		/// </summary>
		private static readonly ResourceLoader.ResourceNameProvider NameProvider = new ResourceLoader.ResourceNameProvider(ResourceLoader.GetResourceName);

		internal static readonly ResourceLoader.ArrayCache Instance = new ResourceLoader.ArrayCache();

		internal int[] Ints;

		internal long[] Longs;

		internal float[] Floats;

		internal double[] Doubles;

		private ArrayCache()
		{
			Stream stream = StreamFilter.eb(Assembly.GetExecutingAssembly().GetManifestResourceStream(NameProvider()));
			this.ReadValues(stream);
		}

		private void ReadValues(Stream stream)
		{
			BinaryReader reader = new BinaryReader(stream);

			// Each count and each int or long entry is stored XORed with its own constant, while
			// floats and doubles are stored plain. Entries fill from the last index down, so with
			// a count of 3 the first value read lands in slot 2.
			int count = reader.ReadInt32() ^ 2120082606;
			if (count > 0)
			{
				this.Ints = new int[count];
				while (--count >= 0)
				{
					this.Ints[count] = reader.ReadInt32() ^ 706290820;
				}
			}

			count = reader.ReadInt32() ^ 253289408;
			if (count > 0)
			{
				this.Longs = new long[count];
				while (--count >= 0)
				{
					this.Longs[count] = reader.ReadInt64() ^ 1314112008L;
				}
			}

			count = reader.ReadInt32() ^ 1840269385;
			if (count > 0)
			{
				this.Floats = new float[count];
				while (--count >= 0)
				{
					this.Floats[count] = reader.ReadSingle();
				}
			}

			count = reader.ReadInt32() ^ 2067228873;
			if (count > 0)
			{
				this.Doubles = new double[count];
				while (--count >= 0)
				{
					this.Doubles[count] = reader.ReadDouble();
				}
			}
		}

		internal static Array ReadArray(Stream stream)
		{
			BinaryReader reader = new BinaryReader(stream);
			// The layout is a masked count, a type name, then a kind byte; kinds 1 and 2 return
			// byte and char arrays directly without using the type name.
			int count = reader.ReadInt32() ^ 412586741;
			string typeName = reader.ReadString();
			byte kind = reader.ReadByte();
			if (kind == 1)
			{
				byte[] bytes = new byte[count];
				reader.Read(bytes, 0, count);
				return bytes;
			}
			if (kind == 2)
			{
				return reader.ReadChars(count);
			}
			// Type.GetType with true throws if the name cannot be resolved.
			Array array = Array.CreateInstance(Type.GetType(typeName, true), count);
			ResourceLoader.ArrayCache.FillArray(kind, array, count, reader);
			return array;
		}

		private static void FillArray(byte kind, Array array, int count, BinaryReader reader)
		{
			for (int index = 0; index < count; index++)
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
					// Any kind outside 3 to 13 stops the read with an exception.
					throw new InvalidOperationException();
				}
				array.SetValue(value, index);
			}
		}
	}

	private delegate string ResourceNameProvider();
}
