/// <summary>
/// Symbol is a ushort, so any symbol lies from 0 to 65535.
/// </summary>
internal sealed class HuffmanNode
{
    internal bool IsLeaf;
    internal ushort Symbol;
    internal HuffmanNode Left;
    internal HuffmanNode Right;
}
