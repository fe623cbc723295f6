/// <summary>
/// Integer-keyed string tables of this assembly. The program hides its own strings (SQL table and column names,
/// operators, key prefixes, messages) behind these keys; the tables are absent, and
/// nothing here decodes them. Each look-up hands back the key itself, marked with '#' (e.g. "#26624"), never the
/// text it stands for.
/// </summary>
internal static class StringTableLoader
{
	public static string GetString(int id)
	{
		// The key, not the text: decoding is not done here.
		return "#" + id.ToString();
	}
}

/// <summary>The integer-keyed string table read by the Valraria.Model schemas; absent like StringTableLoader's.</summary>
internal static class StringTable
{
	public static string GetString(int id)
	{
		return StringTableLoader.GetString(id);
	}

	public static string Lookup(int id)
	{
		return StringTableLoader.GetString(id);
	}
}
