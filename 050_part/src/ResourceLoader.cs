/*
 * Serves int, long, float and double constants by index from arrays read once from an embedded
 * manifest resource, and rebuilds typed arrays from byte buffers. The nested singleton loads that
 * resource on first use, taking its name from GetResourceName through a delegate. Counts and
 * integer values are stored XOR-masked with fixed constants and unmasked while reading.
 */
using System;
using System.IO;
using System.Reflection;

internal class ResourceLoader
{
	/// <summary>
	/// An array whose stored count was zero or less stays null, so any lookup of that kind throws.
	/// </summary>
	public static int GetInt32(int key) { return EmbeddedData.Instance.Ints[key]; }
	public static long GetInt64(int key) { return EmbeddedData.Instance.Longs[key]; }
	public static float GetSingle(int key) { return EmbeddedData.Instance.Floats[key]; }
	public static double GetDouble(int key) { return EmbeddedData.Instance.Doubles[key]; }
	public static System.Array Deserialize(byte[] data) { using (System.IO.Stream s = Disposables.Safe(new System.IO.MemoryStream(data))) { return EmbeddedData.ReadArray(s); } }

	public static string GetResourceName()
	{
		char[] chars = "32:=".ToCharArray();
		// Each character is XORed with 88, last to first, to give the resource name.
		int i = chars.Length;
		while (--i >= 0)
			chars[i] = (char)(chars[i] ^ 88);
		return new string(chars);
	}

	private class EmbeddedData
	{
		private static readonly ResourceNameProvider NameProvider = new ResourceNameProvider(GetResourceName);
		internal static readonly EmbeddedData Instance = new EmbeddedData();
		internal int[] Ints;
		internal long[] Longs;
		internal float[] Floats;
		internal double[] Doubles;

		private EmbeddedData() { Stream s = Disposables.Safe(Assembly.GetExecutingAssembly().GetManifestResourceStream(NameProvider.Invoke())); Load(s); }

		private void Load(Stream s)
		{
			int a; BinaryReader br = new BinaryReader(s);
			a = br.ReadInt32() ^ 10840179;
			// Filling runs from the highest index down: with count 3, the first value read lands
			// at index 2.
			if (a > 0)
			{
				Ints = new int[a];
				while (--a >= 0) Ints[a] = br.ReadInt32() ^ 78577611;
			}
			a = br.ReadInt32() ^ 634038323;
			if (a > 0)
			{
				Longs = new long[a];
				while (--a >= 0) Longs[a] = br.ReadInt64() ^ 1560451115L;
			}
			a = br.ReadInt32() ^ 254398738;
			if (a > 0)
			{
				Floats = new float[a];
				while (--a >= 0) Floats[a] = br.ReadSingle();
			}
			a = br.ReadInt32() ^ 251665904;
			if (a > 0)
			{
				Doubles = new double[a];
				while (--a >= 0) Doubles[a] = br.ReadDouble();
			}
		}

		internal static Array ReadArray(Stream s)
		{
			BinaryReader br = new BinaryReader(s);
			// The buffer holds a masked length, an element type name and an element code, in that
			// order.
			int a = br.ReadInt32() ^ 1783391553;
			string b = br.ReadString();
			byte c = br.ReadByte();
			// Codes 1 and 2 return raw bytes or chars without using the type name.
			if (c == 1)
			{
				byte[] d = new byte[a];
				br.Read(d, 0, a);
				return d;
			}
			if (c == 2) return br.ReadChars(a);
			// Passing true makes an unresolvable type name throw instead of returning null.
			Array at = Array.CreateInstance(Type.GetType(b, true), a);
			ReadElements(c, at, a, br);
			return at;
		}

		private static void ReadElements(byte c, Array at, int a, BinaryReader br)
		{
			for (int i = 0; i < a; i++)
			{
				object value;
				switch (c)
				{
					case 3: value = br.ReadBoolean(); break;
					case 4: value = br.ReadDouble(); break;
					case 5: value = br.ReadInt16(); break;
					case 6: value = br.ReadInt32(); break;
					case 7: value = br.ReadInt64(); break;
					case 8: value = br.ReadSByte(); break;
					case 9: value = br.ReadSingle(); break;
					case 10: value = br.ReadUInt16(); break;
					case 11: value = br.ReadUInt32(); break;
					case 12: value = br.ReadUInt64(); break;
					case 13: value = br.ReadDecimal(); break;
					// Codes outside 3 to 13 reject the buffer.
					default: throw new InvalidOperationException();
				}
				at.SetValue(value, i);
			}
		}
	}

	private delegate string ResourceNameProvider();
}
