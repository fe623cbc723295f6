using System;

/// <summary>
/// Code tables and Huffman tree building for Inflater (D_Bb.cs). An IntPair holds a code in FirstValue and its bit
/// length in SecondValue; a code is read most significant bit first, one tree level per bit.
/// </summary>
internal static class DeflateTables
{
    /// <summary>Order in which the code-length code lengths are stored in a dynamic block header.</summary>
    internal static readonly int[] CodeLengthOrder = { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };

    private static readonly int[] LengthBase = { 3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31, 35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258 };
    private static readonly int[] LengthExtraBits = { 0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0 };

    internal static readonly int[] DistanceBase = { 1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193, 257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577 };
    internal static readonly int[] DistanceExtraBits = { 0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13 };

    /// <summary>Trees of a fixed-code block: literals 0-143 take 8 bits, 144-255 9, 256-279 7, 280-287 8; distances 5.</summary>
    internal static readonly HuffmanTrees FixedTrees = CreateFixedTrees();

    private static HuffmanTrees CreateFixedTrees()
    {
        int[] literalLengths = new int[288];
        for (int i = 0; i < 288; i++)
        {
            literalLengths[i] = i < 144 ? 8 : i < 256 ? 9 : i < 280 ? 7 : 8;
        }
        int[] distanceLengths = new int[30];
        for (int i = 0; i < 30; i++)
        {
            distanceLengths[i] = 5;
        }
        return BuildTrees(CreateCodes(literalLengths), CreateCodes(distanceLengths));
    }

    internal static void GetLengthInfo(int symbol, out int baseLength, out int extraBits)
    {
        if (symbol < 257 || symbol > 285)
        {
            throw new System.IO.InvalidDataException("Invalid length symbol in compressed data.");
        }
        baseLength = LengthBase[symbol - 257];
        extraBits = LengthExtraBits[symbol - 257];
    }

    /// <summary>Pairs each bit length with its canonical code.</summary>
    internal static IntPair[] CreateCodes(int[] lengths)
    {
        IntPair[] codes = new IntPair[lengths.Length];
        for (int i = 0; i < lengths.Length; i++)
        {
            codes[i].SecondValue = lengths[i];
        }
        AssignCodes(codes);
        return codes;
    }

    /// <summary>Gives every entry with a non-zero length its canonical code: shorter codes first, then by symbol.</summary>
    internal static void AssignCodes(IntPair[] codes)
    {
        int maxLength = 0;
        foreach (IntPair code in codes)
        {
            maxLength = Math.Max(maxLength, code.SecondValue);
        }
        int[] lengthCount = new int[maxLength + 1];
        foreach (IntPair code in codes)
        {
            lengthCount[code.SecondValue]++;
        }
        lengthCount[0] = 0;
        int[] nextCode = new int[maxLength + 2];
        int value = 0;
        for (int bits = 1; bits <= maxLength; bits++)
        {
            value = (value + lengthCount[bits - 1]) << 1;
            nextCode[bits] = value;
        }
        for (int i = 0; i < codes.Length; i++)
        {
            if (codes[i].SecondValue != 0)
            {
                codes[i].FirstValue = nextCode[codes[i].SecondValue]++;
            }
        }
    }

    internal static HuffmanTrees BuildTrees(IntPair[] literalCodes, IntPair[] distanceCodes)
    {
        HuffmanTrees trees = new HuffmanTrees();
        trees.LiteralTree = BuildTree(literalCodes);
        trees.DistanceTree = BuildTree(distanceCodes);
        return trees;
    }

    /// <summary>Builds the decoding tree: a 1 bit goes right, a 0 bit left; leaves carry the symbol.</summary>
    internal static HuffmanNode BuildTree(IntPair[] codes)
    {
        HuffmanNode root = new HuffmanNode();
        for (int symbol = 0; symbol < codes.Length; symbol++)
        {
            int length = codes[symbol].SecondValue;
            if (length == 0)
            {
                continue;
            }
            HuffmanNode node = root;
            for (int bit = length - 1; bit >= 0; bit--)
            {
                bool right = ((codes[symbol].FirstValue >> bit) & 1) != 0;
                HuffmanNode next = right ? node.Right : node.Left;
                if (next == null)
                {
                    next = new HuffmanNode();
                    if (right)
                    {
                        node.Right = next;
                    }
                    else
                    {
                        node.Left = next;
                    }
                }
                node = next;
            }
            node.IsLeaf = true;
            node.Symbol = (ushort)symbol;
        }
        return root;
    }
}
