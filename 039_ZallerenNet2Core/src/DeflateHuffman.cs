/*
 * Builds the Huffman tables that a Deflate (RFC 1951) coder uses: the fixed literal/length and
 * distance codes, the length and distance base and extra-bit tables, canonical code assignment
 * from bit lengths, decoding trees built from codes, length-limited code lengths from symbol
 * frequencies, and run-length encoding of code-length sequences. The static constructor fills
 * every table and builds FixedTree before any static member is used. Code lengths from
 * ComputeLimitedLengths can go to CreateCodeEntries, whose entries BuildTree turns into bit-by-bit
 * decoding trees. EncodeCodeLengths collects its output in an IntList.
 */
using System;
using System.Linq;

internal sealed class DeflateHuffman
{
	/// <summary>
	/// Indexed by symbol; the constructor puts each code value in em and its bit count in en, which
	/// is how ComputeFixedCost and BuildNode read them.
	/// </summary>
	internal static w[] FixedLiteralCodes;
	internal static w[] FixedDistanceCodes;
	internal static HuffmanTree FixedTree;

	// order in which the code length code lengths are stored
	internal static readonly int[] CodeLengthOrder;

	// starting offsets for the length base 257..285
	internal static readonly int[] LengthBase;

	// extra bits for the length base/extra bits 257...285
	internal static readonly int[] LengthExtraBits;

	// starting offsets for the distance base 0...29
	internal static readonly int[] DistanceBase;

	// extra bits for the corresponding distance base 0...29
	internal static readonly int[] DistanceExtraBits;

	static DeflateHuffman()
	{
		// Build the static literal length tree.
		// There are 288 nodes, but 286 and 287 are invalid / sentinel nodes.
		FixedLiteralCodes = new w[288];

		// symbols 0..143 use 8 bits
		for (int i = 0; i <= 143; i++)
		{
			// Codes run from 48 (00110000) for symbol 0 to 191 (10111111) for symbol 143.
			FixedLiteralCodes[i].em = 48 + i; FixedLiteralCodes[i].en = 8;
		}

		// symbols 144..255 use 9 bits
		for (int i = 144; i <= 255; i++)
		{
			// Symbol 144 gets 400 (110010000) and symbol 255 gets 511.
			FixedLiteralCodes[i].em = 400 - 144 + i; FixedLiteralCodes[i].en = 9;
		}

		// symbols 256..279 use 7 bits
		for (int i = 256; i <= 279; i++)
		{
			// Symbol 256 gets code 0 and symbol 279 gets 23.
			FixedLiteralCodes[i].em = i - 256; FixedLiteralCodes[i].en = 7;
		}

		// symbols 280..287 use 8 bits
		for (int i = 280; i <= 287; i++)
		{
			// Symbol 280 gets 192 (11000000) and symbol 287 gets 199.
			FixedLiteralCodes[i].em = 192 - 280 + i; FixedLiteralCodes[i].en = 8;
		}

		// Build the static distance tree.
		// There are 32 nodes, but 30 and 31 are invalid / sentinel nodes.
		FixedDistanceCodes = new w[32];

		// all values are 5 bits long
		for (int i = 0; i < 32; i++)
		{
			FixedDistanceCodes[i].em = i; FixedDistanceCodes[i].en = 5;
		}

		// Must come after both fixed arrays are filled, since BuildTree reads their em and en
		// values.
		FixedTree = BuildTree(FixedLiteralCodes, FixedDistanceCodes);

		CodeLengthOrder = new int[] { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };

		// set up huf tables
		LengthBase = new int[29];
		// The bases ascend, which the binary search in GetLengthSymbolInfo relies on.
		LengthBase[0] = 3;
		LengthBase[1] = 4; LengthBase[2] = 5; LengthBase[3] = 6;
		LengthBase[4] = 7; LengthBase[5] = 8; LengthBase[6] = 9;
		LengthBase[7] = 10; LengthBase[8] = 11; LengthBase[9] = 13;
		LengthBase[10] = 15; LengthBase[11] = 17; LengthBase[12] = 19;
		LengthBase[13] = 23; LengthBase[14] = 27; LengthBase[15] = 31;
		LengthBase[16] = 35; LengthBase[17] = 43; LengthBase[18] = 51;
		LengthBase[19] = 59; LengthBase[20] = 67; LengthBase[21] = 83;
		LengthBase[22] = 99; LengthBase[23] = 115; LengthBase[24] = 131;
		LengthBase[25] = 163; LengthBase[26] = 195; LengthBase[27] = 227;
		LengthBase[28] = 258;

		LengthExtraBits = new int[29];
		// Indices 0-7 and 28 keep the default 0; n rises at each multiple of 4, so 8-11 get 1,
		// 12-15 get 2, up to 24-27 getting 5.
		for (int i = 8, n = 0; i < 28; i++)
		{
			if (i % 4 == 0)
			{
				n++;
			}
			LengthExtraBits[i] = n;
		}

		// Ascending, so GetDistanceSymbolInfo can binary-search it.
		DistanceBase = new int[30];
		DistanceBase[0] = 1; DistanceBase[1] = 2; DistanceBase[2] = 3; DistanceBase[3] = 4;
		DistanceBase[4] = 5; DistanceBase[5] = 7; DistanceBase[6] = 9; DistanceBase[7] = 13;
		DistanceBase[8] = 17; DistanceBase[9] = 25; DistanceBase[10] = 33; DistanceBase[11] = 49;
		DistanceBase[12] = 65; DistanceBase[13] = 97; DistanceBase[14] = 129; DistanceBase[15] = 193;
		DistanceBase[16] = 257; DistanceBase[17] = 385; DistanceBase[18] = 513; DistanceBase[19] = 769;
		DistanceBase[20] = 1025; DistanceBase[21] = 1537; DistanceBase[22] = 2049; DistanceBase[23] = 3073;
		DistanceBase[24] = 4097; DistanceBase[25] = 6145; DistanceBase[26] = 8193; DistanceBase[27] = 12289;
		DistanceBase[28] = 16385; DistanceBase[29] = 24577;

		DistanceExtraBits = new int[30];
		// Indices 0-3 stay 0; n rises at each even index, so 4-5 get 1, 6-7 get 2, up to 28-29
		// getting 13.
		for (int i = 4, n = 0; i < 30; i++)
		{
			if (i % 2 == 0)
			{
				n++;
			}
			DistanceExtraBits[i] = n;
		}
	}

	/// <summary>
	/// Loops over first's length, so second must be at least that long or indexing throws.
	/// </summary>
	internal static int DotProduct(int[] first, int[] second)
	{
		int i = 0;
		for (int j = 0; j < first.Length; j++)
		{
			i += (first[j] * second[j]);
		}
		return i;
	}

	/// <summary>
	/// Counts only Huffman-code bits under the fixed tables, not extra bits; the count arrays must
	/// be no longer than 288 and 32.
	/// </summary>
	internal static int ComputeFixedCost(int[] literalCounts, int[] distanceCounts)
	{
		int i = 0;
		for (int j = 0; j < literalCounts.Length; j++)
		{
			i += literalCounts[j] * FixedLiteralCodes[j].en;
		}
		for (int j = 0; j < distanceCounts.Length; j++)
		{
			i += distanceCounts[j] * FixedDistanceCodes[j].en;
		}
		return i;
	}

	/// <summary>
	/// New entries start with em at 0, so symbols of length 0 keep code 0 after AssignCodes.
	/// </summary>
	internal static w[] CreateCodeEntries(int[] lengths)
	{
		w[] result = new w[lengths.Length];
		for (int i = 0; i < lengths.Length; i++)
		{
			result[i].en = lengths[i];
		}
		AssignCodes(result);
		return result;
	}

	/// <summary>
	/// Canonical assignment from the en lengths: counts codes per length, derives each length's
	/// first code, then hands out consecutive codes in symbol order. Lengths {2,1,3,3} give codes
	/// 2, 0, 6, 7. Reads codes[0], so the array must not be empty.
	/// </summary>
	internal static void AssignCodes(w[] codes)
	{
		int i = codes[0].en;
		for (int j = 1; j < codes.Length; j++)
		{
			if (codes[j].en > i)
			{
				i = codes[j].en;
			}
		}
		int[] array = new int[i + 1];
		for (int j = 0; j < codes.Length; j++)
		{
			array[codes[j].en]++;
		}
		int[] array2 = new int[i + 1];
		int num = 0;
		// Zero-length symbols were counted above but must not take up code space.
		array[0] = 0;
		for (int j = 1; j <= i; j++)
		{
			// Addition binds tighter than <<, so this is (num + count of the previous length) <<
			// 1.
			num =
				num + array[j - 1] << 1;
			array2[j] = num;
		}
		for (int j = 0; j < codes.Length; j++)
		{
			int en = codes[j].en;
			if (en != 0)
			{
				codes[j].em = array2[en];
				array2[en]++;
			}
		}
	}

	internal static HuffmanTree BuildTree(w[] literalCodes, w[] distanceCodes)
	{
		HuffmanNode literalRoot = BuildLeaves(literalCodes);
		HuffmanNode distanceRoot = BuildLeaves(distanceCodes);
		return new HuffmanTree() { LiteralRoot = literalRoot, DistanceRoot = distanceRoot };
	}

	/// <summary>
	/// Only symbols with a nonzero en become leaves; the root is built for code 0 at depth 0.
	/// </summary>
	internal static HuffmanNode BuildLeaves(w[] codes)
	{
		HuffmanLeaf[] array = new HuffmanLeaf[codes.Length];
		int num = 0;
		for (int i = 0; i < codes.Length; i++)
		{
			if (codes[i].en > 0)
			{
				HuffmanLeaf leaf = default(HuffmanLeaf);
				leaf.Index = (ushort)i;
				leaf.Code = codes[i];
				array[num++] = leaf;
			}
		}
		return BuildNode(array, num, 0, 0);
	}

	/// <summary>
	/// Builds the node reached by the top depth bits of code. A leaf whose length equals depth and
	/// whose code equals code makes this node a leaf; otherwise leaves are split by their next bit,
	/// and children are built only for non-empty sides.
	/// </summary>
	private static HuffmanNode BuildNode(HuffmanLeaf[] leaves, int count, int code, int depth)
	{
		HuffmanLeaf[] array = new HuffmanLeaf[count];
		HuffmanLeaf[] array2 = new HuffmanLeaf[count];
		HuffmanNode node = new HuffmanNode();
		node.IsLeaf = false;
		int num = 0;
		int num2 = 0;
		for (int i = 0; i < count; i++)
		{
			HuffmanLeaf leaf = leaves[i];
			if (leaf.Code.en == depth && leaf.Code.em == code)
			{
				node.IsLeaf = true;
				node.Symbol = leaf.Index;
			}
			else
			{
				// Parsed as (em >> (en - depth - 1)) & 1: the bit at this depth counted from the
				// code's top bit; 1 goes right, 0 goes left.
				if ((leaf.Code.em >> leaf.Code.en - depth - 1 & 1) != 0)
				{
					array[num++] = leaf;
				}
				else
				{
					array2[num2++] = leaf;
				}
			}
		}
		// A leaf node gets no children, so other leaves still in this subset are dropped; a
		// prefix-free code leaves none.
		if (!node.IsLeaf)
		{
			if (num2 > 0)
			{
				node.Left = BuildNode(array2, num2, code << 1, depth + 1);
			}
			if (num > 0)
			{
				node.Right = BuildNode(array, num, (code << 1) | 1, depth + 1);
			}
		}
		return node;
	}

	internal static void GetLengthCode(int symbol, out int baseLength, out int extraBits)
	{
		// symbol must be 257-285; 270 gives base 23 and 2 extra bits.
		baseLength = LengthBase[symbol - 257];
		extraBits = LengthExtraBits[symbol - 257];
	}

	internal static void GetLengthSymbolInfo(int length, out int symbol, out int extraValue, out int extraBits)
	{
		// An exact match returns its index; otherwise ~num is the insertion point and one less is
		// the largest base below length. Length 25 gives symbol 270, extra value 2, 2 extra bits;
		// 258 matches exactly, giving symbol 285 with none. A length below 3 yields index -1 and
		// the lookups throw.
		int num = System.Array.BinarySearch<int>(LengthBase, length);
		if (num < 0)
		{
			num = ~num - 1;
		}
		symbol = num + 257;
		extraValue = length - LengthBase[num];
		extraBits = LengthExtraBits[num];
	}

	internal static void GetDistanceSymbolInfo(int distance, out int symbol, out int extraValue, out int extraBits)
	{
		// Distance 100 falls between bases 97 and 129, giving symbol 13, extra value 3 and 5 extra
		// bits. Distance 0 yields index -1.
		int num = System.Array.BinarySearch<int>(DistanceBase, distance);
		if (num < 0)
		{
			num = ~num - 1;
		}
		symbol = num;
		extraBits = DistanceExtraBits[num];
		extraValue = distance - DistanceBase[num];
	}

	internal static int[] ComputeLimitedLengths(int[] frequencies, int maxBits)
	{
		return HuffmanLengthBuilder.BuildOptimalLengths(frequencies, maxBits);
	}

	internal static int[] ComputeDefaultLengths(int[] frequencies)
	{
		// 15 is the longest code length Deflate allows for literal/length and distance codes.
		return HuffmanLengthBuilder.BuildOptimalLengths(frequencies, 15);
	}

	internal static int GetCodeLengthExtraBits(int symbol)
	{
		switch (symbol)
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
	/// Run-length encodes lengths[offset..offset+count) into the code-length alphabet. Each 16, 17
	/// or 18 is followed by its extra-bit value, so readers must take that entry as a value, not a
	/// symbol. Five 5s give [5, 16, 1]; twenty zeros give [18, 9].
	/// </summary>
	internal static int[] EncodeCodeLengths(int[] lengths, int offset, int count)
	{
		IntList list = new IntList();
		int i = 0;
		int num;
		while (i < count)
		{
			if (lengths[offset + i] == 0)
			{
				num = 0;
				do
				{
					num++;
				}
				while (i + num < count && num < 138 && lengths[offset + i + num] == 0);
				// Runs of one or two zeros are written as plain 0 symbols.
				if (num < 3)
				{
					if (num >= 1)
					{
						list.Add(0);
					}
					if (num >= 2)
					{
						list.Add(0);
					}
				}
				else
				{
					// 17 covers 3-10 zeros and 18 covers 11-138, matching the 138 cap above.
					if (num < 11)
					{
						list.Add(17);
						list.Add(num - 3);
					}
					else
					{
						list.Add(18);
						list.Add(num - 11);
					}
				}
				i += num;
			}
			else
			{
				// The value is written once before any 16, since 16 repeats the previous length.
				int num2 = lengths[offset + i++];
				list.Add(num2);
				num = 0;
				while (i + num < count && num < 6 && lengths[offset + i + num] == num2)
				{
					num++;
				}
				// One or two repeats are not skipped, so later passes emit them singly: three 8s
				// give [8, 8, 8].
				if (num >= 3)
				{
					list.Add(16);
					list.Add(num - 3);
					i += num;
				}
			}
		}
		return list.ToArray();
	}

	private sealed class HuffmanLengthBuilder
	{
		/// <summary>
		/// Sorts frequencies ascending with indices permuted alongside, drops zeros, computes
		/// lengths for the rest and maps them back. Unused symbols get 0; a single used symbol gets
		/// length 1.
		/// </summary>
		internal static int[] BuildOptimalLengths(int[] frequencies, int maxBits)
		{
			int[] indices = new int[frequencies.Length];
			int[] sorted = new int[frequencies.Length];
			for (int i = 0; i < indices.Length; i++)
			{
				indices[i] = i;
			}
			Array.Copy(frequencies, sorted, frequencies.Length);
			Array.Sort<int, int>(sorted, indices);
			int first = 0;
			while (first < sorted.Length && sorted[first] == 0)
			{
				first++;
			}
			int[] used = new int[sorted.Length - first];
			Array.Copy(sorted, first, used, 0, used.Length);
			int[] lengths;
			if (used.Length == 0)
			{
				lengths = new int[0];
			}
			else if (used.Length == 1)
			{
				lengths = new int[] { 1 };
			}
			else
			{
				lengths = PackageMerge(used, maxBits);
			}
			int[] result = new int[frequencies.Length];
			for (int i = 0; i < lengths.Length; i++)
			{
				// lengths[i] belongs to the i-th nonzero entry, which sits at sorted position i +
				// first.
				result[indices[i + first]] = lengths[i];
			}
			return result;
		}

		/// <summary>
		/// Package-merge: each level merges the weights with pairs packaged from the level before;
		/// the backward pass takes the first 2n-2 items of the top level, adds one to each chosen
		/// symbol's length and carries chosen packages down as pairs. Weights {1,1,2,4} with
		/// maxBits 3 give lengths {3,3,2,1}.
		/// </summary>
		private static int[] PackageMerge(int[] weights, int maxBits)
		{
			int symbolCount = weights.Length;
			int[][] levels = new int[maxBits][];
			levels[0] = weights;
			// Integer division leaves an odd last item unpaired.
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
				for (int i = 0; i < packages.Length; i++)
				{
					packages[i] = merged[i * 2] + merged[i * 2 + 1];
				}
			}
			int[] lengths = new int[symbolCount];
			int take = symbolCount - 1;
			for (int level = maxBits - 1; level >= 0; level--)
			{
				int[] row = levels[level];
				int packaged = 0;
				int symbol = 0;
				// An entry equal to the next unclaimed weight counts as that symbol; Merge puts
				// weights before equal packages, so symbols are matched in order.
				for (int i = 0; i < take * 2; i++)
				{
					if (symbol < weights.Length && weights[symbol] == row[i])
					{
						lengths[symbol]++;
						symbol++;
					}
					else
					{
						packaged++;
					}
				}
				// Each chosen package stands for two items in the level below.
				take = packaged;
			}
			return lengths;
		}

		/// <summary>
		/// Merges two ascending arrays; on ties the second array's item goes first.
		/// </summary>
		private static int[] Merge(int[] first, int[] second)
		{
			int[] result = new int[first.Length + second.Length];
			int i = 0;
			int j = 0;
			int n = 0;
			while (i < first.Length && j < second.Length)
			{
				if (first[i] < second[j])
				{
					result[n++] = first[i++];
				}
				else
				{
					result[n++] = second[j++];
				}
			}
			while (i < first.Length)
			{
				result[n++] = first[i++];
			}
			while (j < second.Length)
			{
				result[n++] = second[j++];
			}
			return result;
		}
	}

	private struct HuffmanLeaf
	{
		internal w Code;
		internal ushort Index;
	}
}

/// <summary>
/// Growable int buffer that starts with 16 slots and doubles when full; Add returns the new item's
/// index.
/// </summary>
internal class IntList
{
	private int[] items;
	private int count;

	public int Count
	{
		get
		{
			return count;
		}
	}

	public int this[int index]
	{
		get
		{
			return items[index];
		}
	}

	public IntList()
	{
		items = new int[16];
	}

	public int Add(int value)
	{
		if (count == items.Length)
		{
			int[] larger = new int[count * 2];
			Array.Copy(items, 0, larger, 0, count);
			items = larger;
		}
		items[count] = value;
		return count++;
	}

	public int[] ToArray()
	{
		int[] result = new int[count];
		Array.Copy(items, 0, result, 0, count);
		return result;
	}
}

// Node of a Huffman decoding tree
internal sealed class HuffmanNode
{
	internal bool IsLeaf; // leaf marker
	internal ushort Symbol; // if leaf, the label
	/// <summary>
	/// BuildNode puts 0 bits on Left and 1 bits on Right.
	/// </summary>
	internal HuffmanNode Left;
	internal HuffmanNode Right;

	public HuffmanNode()
	{
	}
}

// Decoding trees for the literal/length and distance alphabets
internal sealed class HuffmanTree
{
	internal HuffmanNode LiteralRoot;
	internal HuffmanNode DistanceRoot;

	public HuffmanTree()
	{
	}
}
