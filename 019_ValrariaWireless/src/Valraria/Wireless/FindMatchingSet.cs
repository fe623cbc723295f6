using System;
using System.Collections.Generic;

namespace Valraria.Wireless
{
	/// <summary>
	/// The kinds of address book entry a search looks for (companies, individuals, contacts), as a search condition:
	/// the entry type fields that the data layer names Company, Individual and Contact, one of them set.
	/// </summary>
	public class FindMatchingSet
	{
		public bool fmCompany;
		public bool fmIndividual;
		public bool fmContact;

		/// <summary>The condition that the entry is of one of the chosen kinds; "" when no kind is chosen.</summary>
		public string SearchString()
		{
			List<string> kinds = new List<string>();
			if (fmCompany)
				kinds.Add(Search.EQ("Company", "1"));
			if (fmIndividual)
				kinds.Add(Search.EQ("Individual", "1"));
			if (fmContact)
				kinds.Add(Search.EQ("Contact", "1"));
			if (kinds.Count == 0)
				return "";
			return kinds.Count == 1 ? kinds[0] : Search.OR(kinds.ToArray());
		}
	}
}
