namespace Valraria.Data
{
	// Conversion helper that Group and GroupMember call to trim a group id's pad characters.
	internal static class MxConverter
	{
		internal static char[] ToCharArray(string chars)
		{
			return chars.ToCharArray();
		}
	}
}
