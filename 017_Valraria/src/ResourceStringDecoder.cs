/// <summary>
/// Integer-keyed string table of this assembly. The program hides its own strings behind these keys; the table is
/// absent, and nothing here decodes it. LookupString hands back the key itself, marked
/// with '#' (e.g. "#26624"), never the text it stands for, so code built on these strings sees a value that
/// matches nothing.
/// </summary>
internal static class ResourceStringDecoder
{
    public static string LookupString(int id)
    {
        // The key, not the text: decoding is not done here.
        return "#" + id.ToString();
    }
}
