/// <summary>
/// Holds two separate trees; both fields start null until something assigns them.
/// </summary>
internal sealed class HuffmanTrees
{
    internal HuffmanNode LiteralTree;
    internal HuffmanNode DistanceTree;
}
