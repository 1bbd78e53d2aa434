/*
 * Builds and queries DEFLATE-style Huffman codes. Static tables map match lengths and distances to
 * symbol numbers plus extra bits. The static constructor fills the fixed literal and distance code
 * sets and turns them into decoding trees. For custom codes, ComputeLengths turns frequencies into
 * bit lengths, BuildSymbols turns those lengths into canonical codes, and BuildTreePair turns code
 * sets into trees. RunLengthEncode packs a run of code lengths with repeat symbols 16, 17 and 18.
 */
using System;

internal sealed class DeflateCodec
{
	/// <summary>
	/// The order in which code-length code lengths are listed; seldom-used lengths come last so
	/// trailing zeros can be dropped.
	/// </summary>
	internal static readonly int[] CodeLengthOrder = new int[19]
	{
		16, 17, 18, 0, 8, 7, 9, 6, 10, 5,
		11, 4, 12, 3, 13, 2, 14, 1, 15
	};

	/// <summary>
	/// Index i covers length symbol 257 + i; LengthExtraBits[i] says how many extra bits refine the
	/// base.
	/// </summary>
	internal static readonly int[] LengthBase = new int[29]
	{
		3, 4, 5, 6, 7, 8, 9, 10, 11, 13,
		15, 17, 19, 23, 27, 31, 35, 43, 51, 59,
		67, 83, 99, 115, 131, 163, 195, 227, 258
	};

	internal static readonly int[] LengthExtraBits = new int[29]
	{
		0, 0, 0, 0, 0, 0, 0, 0, 1, 1,
		1, 1, 2, 2, 2, 2, 3, 3, 3, 3,
		4, 4, 4, 4, 5, 5, 5, 5, 0
	};

	internal static readonly int[] DistanceBase = new int[30]
	{
		1, 2, 3, 4, 5, 7, 9, 13, 17, 25,
		33, 49, 65, 97, 129, 193, 257, 385, 513, 769,
		1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577
	};

	internal static readonly int[] DistanceExtraBits = new int[30]
	{
		0, 0, 0, 0, 1, 1, 2, 2, 3, 3,
		4, 4, 5, 5, 6, 6, 7, 7, 8, 8,
		9, 9, 10, 10, 11, 11, 12, 12, 13, 13
	};

	/// <summary>
	/// Fixed code sets: zy holds each symbol's bit length and zx its code value.
	/// </summary>
	internal static HuffmanSymbol[] LiteralSymbols;

	internal static HuffmanSymbol[] DistanceSymbols;

	internal static Codes FixedTrees;

	/// <summary>
	/// The fixed scheme has 288 literal/length symbols in four length bands and 32 distance
	/// symbols, each 5 bits. Each band's start value keeps all codes prefix-free, so the trees
	/// built at the end have a leaf for every symbol.
	/// </summary>
	static DeflateCodec()
	{
		LiteralSymbols = new HuffmanSymbol[288];
		DistanceSymbols = new HuffmanSymbol[32];
		for (int i = 0; i <= 143; i++)
		{
			LiteralSymbols[i].zx = 48 + i;
			LiteralSymbols[i].zy = 8;
		}
		for (int i = 144; i <= 255; i++)
		{
			LiteralSymbols[i].zx = 400 + i - 144;
			LiteralSymbols[i].zy = 9;
		}
		for (int i = 256; i <= 279; i++)
		{
			LiteralSymbols[i].zx = i - 256;
			LiteralSymbols[i].zy = 7;
		}
		for (int i = 280; i <= 287; i++)
		{
			LiteralSymbols[i].zx = 192 + i - 280;
			LiteralSymbols[i].zy = 8;
		}
		for (int i = 0; i <= 31; i++)
		{
			DistanceSymbols[i].zx = i;
			DistanceSymbols[i].zy = 5;
		}
		FixedTrees = BuildTreePair(LiteralSymbols, DistanceSymbols);
	}

	/// <summary>
	/// Sums counts[i] * weights[i]; weights must be at least as long as counts.
	/// </summary>
	internal static int DotProduct(int[] counts, int[] weights)
	{
		int num = 0;
		for (int i = 0; i < counts.Length; i++)
		{
			num += counts[i] * weights[i];
		}
		return num;
	}

	/// <summary>
	/// Counts only Huffman code bits under the fixed codes, not extra bits.
	/// </summary>
	internal static int ComputeBitCost(int[] literalCounts, int[] distanceCounts)
	{
		int num = 0;
		for (int i = 0; i < literalCounts.Length; i++)
		{
			num += literalCounts[i] * LiteralSymbols[i].zy;
		}
		for (int i = 0; i < distanceCounts.Length; i++)
		{
			num += distanceCounts[i] * DistanceSymbols[i].zy;
		}
		return num;
	}

	internal static HuffmanSymbol[] BuildSymbols(int[] lengths)
	{
		HuffmanSymbol[] array = new HuffmanSymbol[lengths.Length];
		for (int i = 0; i < lengths.Length; i++)
		{
			array[i].zy = lengths[i];
		}
		AssignCanonicalCodes(array);
		return array;
	}

	/// <summary>
	/// Canonical assignment: codes of each length are numbered consecutively in symbol order, and
	/// shorter lengths come first. With lengths {2,1,3,3}, symbol 1 gets 0, symbol 0 gets 2 (10),
	/// and symbols 2 and 3 get 6 and 7 (110, 111).
	/// </summary>
	internal static void AssignCanonicalCodes(HuffmanSymbol[] symbols)
	{
		int num = symbols[0].zy;
		for (int i = 1; i < symbols.Length; i++)
		{
			if (num < symbols[i].zy)
			{
				num = symbols[i].zy;
			}
		}
		int[] array = new int[num + 1];
		for (int j = 0; j < symbols.Length; j++)
		{
			array[symbols[j].zy]++;
		}
		int[] array2 = new int[num + 1];
		int num2 = 0;
		for (int k = 1; k <= num; k++)
		{
			array[0] = 0;
			// Zero-length entries are excluded from the count so unused symbols take no code
			// space.
			num2 = (num2 + array[k - 1]) << 1;
			array2[k] = num2;
		}
		for (int l = 0; l < symbols.Length; l++)
		{
			int num3 = symbols[l].zy;
			if (num3 != 0)
			{
				symbols[l].zx = array2[num3];
				array2[num3]++;
			}
		}
	}

	internal static Codes BuildTreePair(HuffmanSymbol[] literals, HuffmanSymbol[] distances)
	{
		Codes obj = new Codes();
		obj.aad = BuildTree(literals);
		obj.aae = BuildTree(distances);
		return obj;
	}

	/// <summary>
	/// Only symbols with a positive length enter the tree; Code keeps their original index.
	/// </summary>
	internal static HuffmanNode BuildTree(HuffmanSymbol[] symbols)
	{
		int num = 0;
		CodedSymbol[] array = new CodedSymbol[symbols.Length];
		for (int i = 0; i < symbols.Length; i++)
		{
			if (symbols[i].zy <= 0)
			{
				continue;
			}
			CodedSymbol symbol = default(CodedSymbol);
			symbol.Code = (ushort)i;
			symbol.Symbol = symbols[i];
			array[num++] = symbol;
		}
		return BuildSubtree(array, num, 0, 0);
	}

	/// <summary>
	/// Recursively splits symbols by their next code bit, most significant first. A node becomes a
	/// leaf when a symbol's whole code equals the path (offset) taken to reach depth.
	/// </summary>
	private static HuffmanNode BuildSubtree(CodedSymbol[] array, int count, int offset, int depth)
	{
		HuffmanNode node = new HuffmanNode();
		node.IsLeaf = false;
		for (int i = 0; i < count; i++)
		{
			CodedSymbol symbol = array[i];
			if (symbol.Symbol.zy == depth && symbol.Symbol.zx == offset)
			{
				node.IsLeaf = true;
				node.Symbol = symbol.Code;
			}
		}
		if (!node.IsLeaf)
		{
			CodedSymbol[] array2 = new CodedSymbol[count];
			CodedSymbol[] array3 = new CodedSymbol[count];
			int num = 0;
			int num2 = 0;
			for (int i = 0; i < count; i++)
			{
				CodedSymbol symbol2 = array[i];
				// Picks the bit at position depth counted from the code's top: zero goes left, one
				// goes right.
				if (((symbol2.Symbol.zx >> symbol2.Symbol.zy - depth - 1) & 1) == 0)
				{
					array2[num++] = symbol2;
				}
				else
				{
					array3[num2++] = symbol2;
				}
			}
			if (num > 0)
			{
				node.Left = BuildSubtree(array2, num, offset << 1, depth + 1);
			}
			if (num2 > 0)
			{
				node.Right = BuildSubtree(array3, num2, (offset << 1) | 1, depth + 1);
			}
		}
		return node;
	}

	/// <summary>
	/// code must be a length symbol from 257 to 285.
	/// </summary>
	internal static void GetLengthBase(int code, out int baseLength, out int extraBits)
	{
		baseLength = LengthBase[code - 257];
		extraBits = LengthExtraBits[code - 257];
	}

	/// <summary>
	/// A length between table bases takes the lower base. For length 20, BinarySearch misses, ~num
	/// is 13, so num becomes 12: code 269, extra value 1, 2 extra bits.
	/// </summary>
	internal static void GetLengthCode(int length, out int code, out int extraValue, out int extraBits)
	{
		int num = Array.BinarySearch(LengthBase, length);
		if (num < 0)
		{
			num = ~num - 1;
		}
		code = num + 257;
		extraValue = length - LengthBase[num];
		extraBits = LengthExtraBits[num];
	}

	/// <summary>
	/// Same lookup for distances. For distance 10: index 6, code 6, base 9, extra value 1, 2 extra
	/// bits.
	/// </summary>
	internal static void GetDistanceCode(int distance, out int code, out int extraValue, out int extraBits)
	{
		int num = Array.BinarySearch(DistanceBase, distance);
		if (num < 0)
		{
			num = ~num - 1;
		}
		code = num;
		extraBits = DistanceExtraBits[num];
		extraValue = distance - DistanceBase[num];
	}

	internal static int[] ComputeLengthsLimited(int[] frequencies, int maxBits)
	{
		return LengthLimiter.PackageMerge(frequencies, maxBits);
	}

	/// <summary>
	/// Limits codes to 15 bits.
	/// </summary>
	internal static int[] ComputeLengths(int[] frequencies)
	{
		return LengthLimiter.PackageMerge(frequencies, 15);
	}

	/// <summary>
	/// Extra bits after repeat symbols 16, 17 and 18; other symbols take none.
	/// </summary>
	internal static int RepeatCodeBits(int code)
	{
		switch (code)
		{
		case 16:
			return 2;
		case 17:
			return 3;
		case 18:
			return 7;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Output is a flat list in which each 16, 17 or 18 is directly followed by its extra value,
	/// not yet bit-packed. Zero runs of 3 to 10 become 17, runs of 11 to 138 become 18, and shorter
	/// runs stay as literal zeros. Twenty zeros give 18, 9.
	/// </summary>
	internal static int[] RunLengthEncode(int[] lengths, int offset, int count)
	{
		IntBuffer buffer = new IntBuffer();
		int i = 0;
		while (i < count)
		{
			if (lengths[offset + i] == 0)
			{
				int run = 0;
				do
				{
					run++;
				}
				while (i + run < count && run < 138 && lengths[offset + i + run] == 0);
				if (run < 3)
				{
					if (run >= 1)
					{
						buffer.Add(0);
					}
					if (run >= 2)
					{
						buffer.Add(0);
					}
				}
				else if (run < 11)
				{
					buffer.Add(17);
					buffer.Add(run - 3);
				}
				else
				{
					buffer.Add(18);
					buffer.Add(run - 11);
				}
				i += run;
			}
			else
			{
				// A nonzero length is written once, and then up to six following copies are looked
				// for. Five 5s give 5, 16, 1. Fewer than three copies are left for the next pass,
				// which writes the value again.
				int value = lengths[offset + i++];
				buffer.Add(value);
				int repeat = 0;
				while (i + repeat < count && repeat < 6 && lengths[offset + i + repeat] == value)
				{
					repeat++;
				}
				if (repeat >= 3)
				{
					buffer.Add(16);
					buffer.Add(repeat - 3);
					i += repeat;
				}
			}
		}
		return buffer.ToArray();
	}

	private sealed class LengthLimiter
	{
		/// <summary>
		/// Sorts frequencies ascending while carrying original indices, drops the zeros, and maps
		/// the computed lengths back. Zero-frequency symbols get length 0. A single used symbol
		/// gets length 1.
		/// </summary>
		internal static int[] PackageMerge(int[] frequencies, int maxBits)
		{
			int[] order = new int[frequencies.Length];
			int[] sorted = new int[frequencies.Length];
			for (int i = 0; i < order.Length; i++)
			{
				order[i] = i;
			}
			Array.Copy(frequencies, sorted, frequencies.Length);
			Array.Sort(sorted, order);
			int skip = 0;
			while (skip < sorted.Length && sorted[skip] == 0)
			{
				skip++;
			}
			int[] used = new int[sorted.Length - skip];
			Array.Copy(sorted, skip, used, 0, used.Length);
			int[] lengths;
			if (used.Length == 0)
			{
				lengths = new int[0];
			}
			else if (used.Length == 1)
			{
				lengths = new int[1] { 1 };
			}
			else
			{
				lengths = BuildLengths(used, maxBits);
			}
			int[] result = new int[frequencies.Length];
			for (int j = 0; j < lengths.Length; j++)
			{
				result[order[j + skip]] = lengths[j];
			}
			return result;
		}

		/// <summary>
		/// Package-merge: each level merges pairwise sums of the previous level with the original
		/// leaf weights. Walking back down from the top level, the first 2*active entries of each
		/// level are taken. Each leaf found among them adds one bit to its length, and the packages
		/// found set how many entries the level below contributes.
		/// </summary>
		private static int[] BuildLengths(int[] weights, int maxBits)
		{
			int count = weights.Length;
			int[][] levels = new int[maxBits][];
			levels[0] = weights;
			int[] packages = new int[weights.Length / 2];
			for (int i = 0; i < packages.Length; i++)
			{
				packages[i] = weights[i * 2] + weights[i * 2 + 1];
			}
			for (int level = 1; level < maxBits; level++)
			{
				int[] merged = Merge(packages, weights);
				levels[level] = merged;
				packages = new int[merged.Length / 2];
				for (int k = 0; k < packages.Length; k++)
				{
					packages[k] = merged[k * 2] + merged[k * 2 + 1];
				}
			}
			int[] lengths = new int[count];
			// A full tree over count leaves needs 2*(count-1) items at the top level.
			int active = count - 1;
			for (int level = maxBits - 1; level >= 0; level--)
			{
				int[] row = levels[level];
				int packed = 0;
				int leaf = 0;
				for (int i = 0; i < active * 2; i++)
				{
					// Leaves are recognised by equal weight, in sorted order.
					if (leaf < weights.Length && weights[leaf] == row[i])
					{
						lengths[leaf]++;
						leaf++;
					}
					else
					{
						packed++;
					}
				}
				active = packed;
			}
			return lengths;
		}

		/// <summary>
		/// Stable merge of two ascending arrays. On ties the second array's item goes first, so
		/// leaves come before packages of the same weight.
		/// </summary>
		private static int[] Merge(int[] first, int[] second)
		{
			int[] result = new int[first.Length + second.Length];
			int i = 0;
			int j = 0;
			int k = 0;
			while (i < first.Length && j < second.Length)
			{
				if (first[i] < second[j])
				{
					result[k++] = first[i++];
				}
				else
				{
					result[k++] = second[j++];
				}
			}
			while (i < first.Length)
			{
				result[k++] = first[i++];
			}
			while (j < second.Length)
			{
				result[k++] = second[j++];
			}
			return result;
		}
	}

	/// <summary>
	/// Pairs a symbol's code data with its original index.
	/// </summary>
	private struct CodedSymbol
	{
		internal HuffmanSymbol Symbol;

		internal ushort Code;
	}
}
