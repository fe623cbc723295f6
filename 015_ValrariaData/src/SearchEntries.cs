/// <summary>
/// Plain data holders for a search field's value and a selectable search option.
/// </summary>
internal class SearchFieldEntry
{
    public string Name;
    public int Number;
    public string Value;
}

internal class SearchOptionEntry
{
    public int Number;
    public bool Selected;
    public string Description;
}
