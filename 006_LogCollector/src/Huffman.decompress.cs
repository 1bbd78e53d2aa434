/*
 * Builds fixed prefix-code tables for two symbol sets and the lookup tables for base values and
 * extra-bit counts. It also holds the routines that turn code lengths into canonical codes and
 * then into binary decoding trees. The static constructor fills every table, gives fixed codes to
 * LiteralSymbols and DistanceSymbols, and builds Trees from them. The other methods can then be
 * called in any order. The encoding helpers compute optimal code lengths from frequencies
 * (BuildSymbols turns those lengths into codes), run-length encode a length list, and map values
 * to a code plus extra bits by binary search over the ascending base tables.
 */
using System;

internal sealed class CompressionTables
{
    /// <summary>
    /// Fixed code table for the first symbol set; for each entry, du holds the code and dv the bit
    /// length. All entries are set in the static constructor.
    /// </summary>
    internal static Symbol[] LiteralSymbols;
    internal static Symbol[] DistanceSymbols;
    /// <summary>
    /// Decoding trees built once from the two fixed tables; First decodes LiteralSymbols and Second
    /// decodes DistanceSymbols.
    /// </summary>
    internal static NodePair Trees;
    /// <summary>
    /// Gives the order in which code lengths are listed; index 3 is left at the default 0, which
    /// completes the sequence 16, 17, 18, 0, 8, 7, ...
    /// </summary>
    internal static readonly int[] LengthCodeTable;
    internal static readonly int[] DistanceCodeTable;
    /// <summary>
    /// Extra-bit count for each slot of DistanceCodeTable, filled by the loop in the constructor.
    /// </summary>
    internal static readonly int[] SymbolCounts;
    internal static readonly int[] SmallCodeTable;
    internal static readonly int[] SmallCounts;

    static CompressionTables()
    {
        // Struct arrays start zeroed, so any slot that the fill loops below skip keeps length 0
        // and gets no tree leaf.
        LiteralSymbols = new Symbol[DataAccess.GetInt(512)];
        DistanceSymbols = new Symbol[DataAccess.GetInt(676)];

        LengthCodeTable = new int[19];
        LengthCodeTable[0] = 16;
        LengthCodeTable[1] = 17;
        LengthCodeTable[2] = 18;
        LengthCodeTable[4] = 8;
        LengthCodeTable[5] = 7;
        LengthCodeTable[6] = 9;
        LengthCodeTable[7] = 6;
        LengthCodeTable[8] = 10;
        LengthCodeTable[9] = 5;
        LengthCodeTable[10] = 11;
        LengthCodeTable[11] = 4;
        LengthCodeTable[12] = 12;
        LengthCodeTable[13] = 3;
        LengthCodeTable[14] = 13;
        LengthCodeTable[15] = 2;
        LengthCodeTable[16] = 14;
        LengthCodeTable[17] = 1;
        LengthCodeTable[18] = 15;

        DistanceCodeTable = new int[DataAccess.GetInt(1013)];
        DistanceCodeTable[0] = 3;
        DistanceCodeTable[1] = 4;
        DistanceCodeTable[2] = 5;
        DistanceCodeTable[3] = 6;
        DistanceCodeTable[4] = 7;
        DistanceCodeTable[5] = 8;
        DistanceCodeTable[6] = 9;
        DistanceCodeTable[7] = 10;
        DistanceCodeTable[8] = 11;
        DistanceCodeTable[9] = 13;
        DistanceCodeTable[10] = 15;
        DistanceCodeTable[11] = 17;
        DistanceCodeTable[12] = 19;
        DistanceCodeTable[13] = DataAccess.GetInt(79);
        DistanceCodeTable[14] = DataAccess.GetInt(1027);
        DistanceCodeTable[15] = DataAccess.GetInt(1029);
        DistanceCodeTable[16] = DataAccess.GetInt(542);
        DistanceCodeTable[17] = DataAccess.GetInt(1024);
        DistanceCodeTable[18] = DataAccess.GetInt(462);
        DistanceCodeTable[19] = DataAccess.GetInt(1020);
        DistanceCodeTable[20] = DataAccess.GetInt(1021);
        DistanceCodeTable[DataAccess.GetInt(1022)] = DataAccess.GetInt(1023);
        DistanceCodeTable[DataAccess.GetInt(1015)] = DataAccess.GetInt(1016);
        DistanceCodeTable[DataAccess.GetInt(79)] = DataAccess.GetInt(1017);
        DistanceCodeTable[DataAccess.GetInt(701)] = DataAccess.GetInt(1018);
        DistanceCodeTable[DataAccess.GetInt(538)] = DataAccess.GetInt(1025);
        DistanceCodeTable[DataAccess.GetInt(78)] = DataAccess.GetInt(1026);
        DistanceCodeTable[DataAccess.GetInt(1027)] = DataAccess.GetInt(1028);
        DistanceCodeTable[DataAccess.GetInt(1011)] = DataAccess.GetInt(1012);

        // Slots 0 to 7 stay 0; from slot 8 the count rises by one at each multiple of 4, so slots
        // 8–11 get 1 and slots 12–15 get 2.
        SymbolCounts = new int[DataAccess.GetInt(1013)];
        int extraBits = 0;
        for (int code = 8; code < DataAccess.GetInt(1011); code++)
        {
            if (code % 4 == 0)
            {
                extraBits++;
            }
            SymbolCounts[code] = extraBits;
        }

        SmallCodeTable = new int[DataAccess.GetInt(61)];
        SmallCodeTable[0] = 1;
        SmallCodeTable[1] = 2;
        SmallCodeTable[2] = 3;
        SmallCodeTable[3] = 4;
        SmallCodeTable[4] = 5;
        SmallCodeTable[5] = 7;
        SmallCodeTable[6] = 9;
        SmallCodeTable[7] = 13;
        SmallCodeTable[8] = 17;
        SmallCodeTable[9] = DataAccess.GetInt(538);
        SmallCodeTable[10] = DataAccess.GetInt(1032);
        SmallCodeTable[11] = DataAccess.GetInt(1033);
        SmallCodeTable[12] = DataAccess.GetInt(1042);
        SmallCodeTable[13] = DataAccess.GetInt(1043);
        SmallCodeTable[14] = DataAccess.GetInt(1036);
        SmallCodeTable[15] = DataAccess.GetInt(1037);
        SmallCodeTable[16] = DataAccess.GetInt(1046);
        SmallCodeTable[17] = DataAccess.GetInt(1047);
        SmallCodeTable[18] = DataAccess.GetInt(1044);
        SmallCodeTable[19] = DataAccess.GetInt(1045);
        SmallCodeTable[20] = DataAccess.GetInt(1038);
        SmallCodeTable[DataAccess.GetInt(1022)] = DataAccess.GetInt(1039);
        SmallCodeTable[DataAccess.GetInt(1015)] = DataAccess.GetInt(1040);
        SmallCodeTable[DataAccess.GetInt(79)] = DataAccess.GetInt(1041);
        SmallCodeTable[DataAccess.GetInt(701)] = DataAccess.GetInt(1030);
        SmallCodeTable[DataAccess.GetInt(538)] = DataAccess.GetInt(1031);
        SmallCodeTable[DataAccess.GetInt(78)] = DataAccess.GetInt(1034);
        SmallCodeTable[DataAccess.GetInt(1027)] = DataAccess.GetInt(1035);
        SmallCodeTable[DataAccess.GetInt(1011)] = DataAccess.GetInt(1048);
        SmallCodeTable[DataAccess.GetInt(1013)] = DataAccess.GetInt(1049);

        // Same pattern at a finer step: slots 0 to 3 get 0, 4–5 get 1, 6–7 get 2, and so on.
        SmallCounts = new int[DataAccess.GetInt(61)];
        int smallBits = 0;
        for (int code = 4; code < DataAccess.GetInt(61); code++)
        {
            if (code % 2 == 0)
            {
                smallBits++;
            }
            SmallCounts[code] = smallBits;
        }

        // Each of these loops gives a consecutive range of symbols consecutive codes of one length
        // (8, 9, 7, 8 bits); du is written directly, not through AssignCodes.
        for (int i = 0; i <= DataAccess.GetInt(1051); i++)
        {
            LiteralSymbols[i].du = DataAccess.GetInt(1050) + i;
            LiteralSymbols[i].dv = 8;
        }
        for (int i = DataAccess.GetInt(1052); i <= DataAccess.GetInt(1054); i++)
        {
            LiteralSymbols[i].du = DataAccess.GetInt(1053) + i - DataAccess.GetInt(1052);
            LiteralSymbols[i].dv = 9;
        }
        for (int i = DataAccess.GetInt(1055); i <= DataAccess.GetInt(1056); i++)
        {
            LiteralSymbols[i].du = i - DataAccess.GetInt(1055);
            LiteralSymbols[i].dv = 7;
        }
        for (int i = DataAccess.GetInt(675); i <= DataAccess.GetInt(1057); i++)
        {
            LiteralSymbols[i].du = DataAccess.GetInt(680) + i - DataAccess.GetInt(675);
            LiteralSymbols[i].dv = 8;
        }
        // Every distance symbol in this range gets its own index as a 5-bit code.
        for (int i = 0; i <= DataAccess.GetInt(1029); i++)
        {
            DistanceSymbols[i].du = i;
            DistanceSymbols[i].dv = 5;
        }

        // Must run after all the fill loops, since BuildTree reads du and dv to place each leaf.
        Trees = BuildTreePair(LiteralSymbols, DistanceSymbols);
    }

    /// <summary>
    /// Returns the sum of values[i] * weights[i]; weights must be at least as long as values.
    /// </summary>
    internal static int DotProduct(int[] values, int[] weights)
    {
        int i = 0;
        int sum = 0;
        while (i < values.Length)
        {
            sum = sum + values[i] * weights[i];
            i++;
        }
        return sum;
    }

    /// <summary>
    /// Total bit cost of coding the given symbol counts with the fixed tables: each count is
    /// multiplied by its symbol's length in dv. Neither count array may be longer than its symbol
    /// table.
    /// </summary>
    internal static int WeightedSum(int[] literalCounts, int[] distanceCounts)
    {
        int i = 0;
        int sum = 0;
        while (i < literalCounts.Length)
        {
            sum = sum + literalCounts[i] * LiteralSymbols[i].dv;
            i++;
        }
        int j = 0;
        while (j < distanceCounts.Length)
        {
            sum = sum + distanceCounts[j] * DistanceSymbols[j].dv;
            j++;
        }
        return sum;
    }

    /// <summary>
    /// Wraps a plain length list as symbols and fills in canonical codes. A length of 0 marks an
    /// unused symbol and gets no code.
    /// </summary>
    internal static Symbol[] BuildSymbols(int[] lengths)
    {
        int i = 0;
        Symbol[] symbols = new Symbol[lengths.Length];
        while (i < lengths.Length)
        {
            symbols[i].dv = lengths[i];
            i++;
        }
        AssignCodes(symbols);
        return symbols;
    }

    /// <summary>
    /// Assigns canonical codes: shorter codes come first, and symbols of equal length take
    /// consecutive codes in index order. For lengths [2,1,3,3], the start codes are 0 for 1 bit, 2
    /// for 2 bits and 6 for 3 bits. The symbols therefore get codes 0b10, 0b0, 0b110 and 0b111.
    /// </summary>
    internal static void AssignCodes(Symbol[] symbols)
    {
        // Reads symbols[0] unguarded, so an empty array throws here.
        int maxLength = symbols[0].dv;
        int i = 1;
        while (i < symbols.Length)
        {
            if (maxLength < symbols[i].dv)
            {
                maxLength = symbols[i].dv;
            }
            i++;
        }

        int[] counts = new int[maxLength + 1];
        i = 0;
        while (i < symbols.Length)
        {
            counts[symbols[i].dv]++;
            i++;
        }

        int[] nextCodes = new int[maxLength + 1];
        int code = 0;
        // Clears the count of zero-length symbols so they do not shift the start codes of real
        // lengths.
        counts[0] = 0;
        int bits = 1;
        while (bits <= maxLength)
        {
            // The first code of each length is the previous length's first code plus that length's
            // count, shifted left by one bit.
            code = (code + counts[bits - 1]) << 1;
            nextCodes[bits] = code;
            bits++;
        }

        i = 0;
        while (i < symbols.Length)
        {
            int len = symbols[i].dv;
            if (len != 0)
            {
                symbols[i].du = nextCodes[len];
                nextCodes[len]++;
            }
            i++;
        }
    }

    internal static NodePair BuildTreePair(Symbol[] first, Symbol[] second)
    {
        return new NodePair()
        {
            First = BuildTree(first),
            Second = BuildTree(second)
        };
    }

    /// <summary>
    /// Only symbols with a nonzero length become leaves; each leaf keeps its array index as the
    /// value returned when decoding.
    /// </summary>
    internal static TreeNode BuildTree(Symbol[] symbols)
    {
        int count = 0;
        int i = 0;

        CodeEntry[] entries = new CodeEntry[symbols.Length];

        while (i < symbols.Length)
        {
            if (symbols[i].dv > 0)
            {
                CodeEntry entry = default(CodeEntry);
                entry.Symbol = symbols[i];
                entry.Code = (ushort)i;
                entries[count++] = entry;
            }
            i++;
        }

        return BuildNode(entries, count, 0, 0);
    }

    /// <summary>
    /// Recursively splits entries by the bit at position depth, counted from the most significant
    /// end of each code. Left follows a 0 bit and Right a 1 bit, and prefix accumulates the path
    /// taken so far.
    /// </summary>
    private static TreeNode BuildNode(CodeEntry[] entries, int count, int prefix, int depth)
    {
        CodeEntry[] zeroEntries = new CodeEntry[count];
        CodeEntry[] oneEntries = new CodeEntry[count];
        TreeNode node = new TreeNode();
        node.IsTerminal = false;
        int oneCount = 0;
        int zeroCount = 0;
        for (int t = 0; t < count; t++)
        {
            // An entry whose length equals the depth and whose code equals the path ends here;
            // every other entry goes left or right by its next bit.
            CodeEntry entry = entries[t];
            if (entry.Symbol.dv == depth && entry.Symbol.du == prefix)
            {
                node.IsTerminal = true;
                node.Code = entry.Code;
            }
            else if (((entry.Symbol.du >> (entry.Symbol.dv - depth - 1)) & 1) == 0)
            {
                zeroEntries[zeroCount++] = entry;
            }
            else
            {
                oneEntries[oneCount++] = entry;
            }
        }

        // A node that holds a symbol gets no children, and empty sides stay null.
        if (!node.IsTerminal)
        {
            if (zeroCount > 0)
                node.Left = BuildNode(zeroEntries, zeroCount, prefix << 1, depth + 1);

            if (oneCount > 0)
                node.Right = BuildNode(oneEntries, oneCount, (prefix << 1) | 1, depth + 1);
        }

        return node;
    }

    /// <summary>
    /// Shifts a symbol number down by a fixed offset to index the base-value and extra-bit tables;
    /// it is the reverse of the offset added in GetDistanceInfo.
    /// </summary>
    internal static void GetLengthInfo(int symbol, out int baseValue, out int extraBits)
    {
        baseValue = DistanceCodeTable[symbol - DataAccess.GetInt(1046)];
        extraBits = SymbolCounts[symbol - DataAccess.GetInt(1046)];
    }

    /// <summary>
    /// Finds the largest table entry not above value. For value 12, the search misses between 11
    /// (slot 8) and 13 (slot 9), so slot 8 is used: base 11, extra value 1, extra bits 1. The table
    /// must be ascending for the search to hold.
    /// </summary>
    internal static void GetDistanceInfo(int value, out int code, out int extraValue, out int extraBits)
    {
        int num = Array.BinarySearch(DistanceCodeTable, value);
        if (num < 0)
        {
            // ~num is the insertion point, so one less is the entry just below value; a value
            // below the first entry gives -1 and throws on the next indexing.
            num = ~num - 1;
        }

        code = num + DataAccess.GetInt(1046);
        extraValue = value - DistanceCodeTable[num];
        extraBits = SymbolCounts[num];
    }

    /// <summary>
    /// Same lookup over SmallCodeTable, with no offset on the code. For value 6, the search lands
    /// on slot 4 (base 5), giving extra value 1 and 1 extra bit.
    /// </summary>
    internal static void GetSmallInfo(int value, out int code, out int extraValue, out int extraBits)
    {
        int num = Array.BinarySearch(SmallCodeTable, value);
        if (num < 0)
        {
            num = ~num - 1;
        }

        code = num;
        extraBits = SmallCounts[num];
        extraValue = value - SmallCodeTable[num];
    }

    /// <summary>
    /// Returns a code length for each frequency, capped at maxLength, with zero frequencies getting
    /// length 0.
    /// </summary>
    internal static int[] SortRadix(int[] frequencies, int maxLength)
    {
        return RadixSorter.CountingSort(frequencies, maxLength);
    }

    internal static int[] SortRadixDefault(int[] frequencies)
    {
        return RadixSorter.CountingSort(frequencies, 15);
    }

    /// <summary>
    /// Gives the extra-bit width of the repeat codes written by EncodeRuns: 2 bits for code 16
    /// (values 0–3), 3 for code 17 (0–7), 7 for code 18. Every other code returns 0.
    /// </summary>
    internal static int MapCode(int code)
    {
        switch (code - 16)
        {
            case 0:
                return 2;
            case 1:
                return 3;
            case 2:
                return 7;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Compresses a slice of a length list into codes 0–15 plus repeat codes, where each repeat
    /// code is followed by its extra value. For [5,5,5,5,5] the output is [5,16,1], and for four
    /// zeros it is [17,1].
    /// </summary>
    internal static int[] EncodeRuns(int[] lengths, int offset, int count)
    {
        IntList output = new IntList();
        int i = 0;

        while (i < count)
        {
            // Counts a run of zeros up to a fixed cap; runs of one or two zeros are cheaper as
            // literal zeros than as a repeat code.
            if (lengths[offset + i] == 0)
            {
                int run = 0;
                do
                {
                    run++;
                }
                while (i + run < count && run < DataAccess.GetInt(1058) && lengths[offset + i + run] == 0);

                if (run < 3)
                {
                    if (run >= 1)
                    {
                        output.Add(0);
                    }

                    if (run >= 2)
                    {
                        output.Add(0);
                    }
                }
                else if (run < 11)
                {
                    // Runs of 3 to 10 zeros store run-3 after code 17; longer runs store run-11
                    // after code 18.
                    output.Add(17);
                    output.Add(run - 3);
                }
                else
                {
                    output.Add(18);
                    output.Add(run - 11);
                }
                i += run;
            }
            else
            {
                // A nonzero length is written once, then up to 6 following copies are counted.
                int value = lengths[offset + i++];
                output.Add(value);

                int repeat = 0;
                while (i + repeat < count && repeat < 6 && lengths[offset + i + repeat] == value)
                {
                    repeat++;
                }

                // Fewer than 3 copies are not consumed here; the outer loop writes them one by one
                // on its next passes.
                if (repeat >= 3)
                {
                    output.Add(16);
                    output.Add(repeat - 3);
                    i += repeat;
                }
            }
        }

        return output.ToArray();
    }

    private sealed class RadixSorter
    {
        /// <summary>
        /// Sorts frequencies while carrying their original indices, drops the zero frequencies at
        /// the front, and computes lengths for the rest. The lengths are then written back to the
        /// original positions.
        /// </summary>
        internal static int[] CountingSort(int[] frequencies, int maxLength)
        {
            int[] indices = new int[frequencies.Length];
            int[] sorted = new int[frequencies.Length];
            for (int i = 0; i < indices.Length; i++)
            {
                indices[i] = i;
            }

            Array.Copy(frequencies, sorted, frequencies.Length);
            Array.Sort(sorted, indices);

            int first = 0;
            while (first < sorted.Length && sorted[first] == 0)
            {
                first++;
            }

            int[] used = new int[sorted.Length - first];
            Array.Copy(sorted, first, used, 0, used.Length);

            int[] codeLengths;
            if (used.Length == 0)
            {
                codeLengths = new int[0];
            }
            else if (used.Length == 1)
            {
                // A lone used symbol still needs a 1-bit code, because a zero-length code could
                // not be written.
                codeLengths = new int[] { 1 };
            }
            else
            {
                codeLengths = ComputeLengths(used, maxLength);
            }

            int[] result = new int[frequencies.Length];
            for (int i = 0; i < codeLengths.Length; i++)
            {
                result[indices[i + first]] = codeLengths[i];
            }
            return result;
        }

        /// <summary>
        /// Package-merge over ascending weights: each level pairs neighbouring items into packages
        /// and merges those packages back with the original weights. Each leaf's length is the
        /// number of levels that select it, which keeps every length within maxLength.
        /// </summary>
        private static int[] ComputeLengths(int[] weights, int maxLength)
        {
            int count = weights.Length;
            int[][] levels = new int[maxLength][];
            levels[0] = weights;

            // An odd last item is left out of the pairing, as the integer division drops it.
            int[] packages = new int[weights.Length / 2];
            for (int i = 0; i < packages.Length; i++)
            {
                packages[i] = weights[i * 2] + weights[i * 2 + 1];
            }

            for (int level = 1; level < maxLength; level++)
            {
                int[] merged = Merge(packages, weights);
                levels[level] = merged;
                packages = new int[merged.Length / 2];
                for (int i = 0; i < packages.Length; i++)
                {
                    packages[i] = merged[i * 2] + merged[i * 2 + 1];
                }
            }

            // Walks from the deepest level up; at each level only the first 2 * active items are
            // selected, and the packages among them set how many items the next shallower level
            // selects.
            int[] lengths = new int[count];
            int active = count - 1;
            for (int level = maxLength - 1; level >= 0; level--)
            {
                int[] row = levels[level];
                int packageCount = 0;
                int leaf = 0;
                for (int i = 0; i < active * 2; i++)
                {
                    // Items are matched to leaves by value against the next unused weight, so each
                    // match adds one bit to that leaf's length.
                    if (leaf < weights.Length && weights[leaf] == row[i])
                    {
                        lengths[leaf]++;
                        leaf++;
                    }
                    else
                    {
                        packageCount++;
                    }
                }
                active = packageCount;
            }
            return lengths;
        }

        /// <summary>
        /// Standard merge of two ascending arrays; on equal values the item from second is taken
        /// first, so original weights go ahead of packages.
        /// </summary>
        private static int[] Merge(int[] first, int[] second)
        {
            int[] merged = new int[first.Length + second.Length];
            int i = 0;
            int j = 0;
            int k = 0;

            while (i < first.Length && j < second.Length)
            {
                if (first[i] < second[j])
                {
                    merged[k++] = first[i++];
                }
                else
                {
                    merged[k++] = second[j++];
                }
            }
            while (i < first.Length)
            {
                merged[k++] = first[i++];
            }
            while (j < second.Length)
            {
                merged[k++] = second[j++];
            }
            return merged;
        }
    }

    /// <summary>
    /// Pairs a symbol's code and length with its index in the source array, so tree leaves can
    /// return that index.
    /// </summary>
    private struct CodeEntry
    {
        internal Symbol Symbol;
        internal ushort Code;
    }
}
