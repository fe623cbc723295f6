/// <summary>
/// A labelled node with a level and parent link, from which GetPath builds a separator-joined path
/// upward.
/// </summary>
internal class PathNode
{
  public uint Level;
  public uint Serial;
  public uint Rank;
  public string Label;
  public PathNode Parent;

  public PathNode(uint level, uint serial, uint rank, string label)
  {
    this.Level = level;
    this.Serial = serial;
    this.Rank = rank;
    this.Label = label;
    this.Parent = null;
  }

  public string GetPath()
  {
    string path = this.Label + ResourceStringDecoder.LookupString(25891);
    // Recursion stops at the root or at a parent on the same level, whose label is left out.
    if (this.Parent != null && (int) this.Level != (int) this.Parent.Level)
      path = this.Parent.GetPath() + path;
    return path;
  }
}
