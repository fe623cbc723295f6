using System;
using System.Collections;
using Valraria.Data;

namespace Valraria.Wireless
{
	/// <summary>
	/// The search strings the mobile pages hand to the data layer's ReadList calls, written by the data layer's own
	/// search-string builder (MxSearchString), so that reader and writer agree on the format.
	/// </summary>
	public static class Search
	{
		/// <summary>The object with this key.</summary>
		public static string KEY(string key)
		{
			return MxSearchString.MakeKEY(key);
		}

		/// <summary>The objects whose keys are in the list.</summary>
		public static string LIST(ArrayList keys)
		{
			return MxSearchString.MakeLIST(keys ?? new ArrayList());
		}

		public static string EQ(string field, string value)
		{
			return MxSearchString.MakeEQ(field, value);
		}

		public static string NEQ(string field, string value)
		{
			return MxSearchString.MakeNEQ(field, value);
		}

		/// <summary>Field matches the pattern (% is the wildcard).</summary>
		public static string LIKE(string field, string pattern)
		{
			return MxSearchString.MakeLIKE(field, pattern);
		}

		public static string RANGE(string field, string min, string max)
		{
			return MxSearchString.MakeRANGE(field, min, max);
		}

		public static string AND(params string[] conditions)
		{
			return MxSearchString.MakeAND(conditions);
		}

		public static string OR(params string[] conditions)
		{
			return MxSearchString.MakeOR(conditions);
		}

		/// <summary>A value in double quotes, a quote inside it doubled (for search strings written by hand).</summary>
		public static string DoubleQuote(string value)
		{
			return "\"" + (value ?? "").Replace("\"", "\"\"") + "\"";
		}
	}
}
