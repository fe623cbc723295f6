/*
 * Converts between entity name strings and ClientType flag values in both directions. Some names
 * are enum member names, some are literals, and some come from StringTableLoader by number.
 * Entity2ClientType tests one name at a time and returns the first match. ClientType2Entity checks
 * each flag in turn and collects a name for every flag set. The two are not exact inverses:
 * PhoneLog and CurrencyExchange have no branch in ClientType2Entity, and AddOnDetail is emitted
 * from a string-table entry while it is matched by a literal.
 */
using Valraria.Data;
using Valraria.Model.Access;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Model
{
	// Misc static class with helper methods
	public static class Misc
		{
		/// <summary>
		/// Matching uses string ==, so it is ordinal and case-sensitive; a name matching no test
		/// throws MxNotSupportedException.
		/// </summary>
		public static ClientType Entity2ClientType(String entity)
		{
			if(entity == ClientType.AbEntry.ToString())
				return ClientType.AbEntry;
			if(entity == ClientType.Company.ToString())
				return ClientType.Company;
			if(entity == ClientType.Individual.ToString())
				return ClientType.Individual;
			if(entity == ClientType.Contact.ToString())
				return ClientType.Contact;
			// Order is matched by this literal, not by its enum name.
			if(entity == "Sales Order")
				return ClientType.Order;
			if(entity == ClientType.Case.ToString())
				return ClientType.Case;
			// Two string-table entries both map to Custom, so Custom accepts either name.
			if(entity == StringTableLoader.GetString(26936))
				return ClientType.Custom;
			if(entity == StringTableLoader.GetString(26823))
				return ClientType.Custom;
			if(entity == ClientType.Opportunity.ToString())
				return ClientType.Opportunity;
			if(entity == ClientType.Campaign.ToString())
				return ClientType.Campaign;
			if(entity == ClientType.Lead.ToString())
				return ClientType.Lead;
			if(entity == "Add-On Detail")
				return ClientType.AddOnDetail;
			if(entity == "Phone Log")
				return ClientType.PhoneLog;
			if(entity == StringTableLoader.GetString(16582))
				return ClientType.CurrencyExchange;

			throw new MxNotSupportedException("Valraria.Model.Misc.Entity2ClientType", "Unsupported ClientType", entity);
		}

		// This converts the legacy ClientType [Flags] enum to a TableInfo name.
		public static List<String> ClientType2Entity(ClientType clientType)
		{
			// Names are added in the order of the tests below; a value with no known flag set
			// returns an empty list.
			var list = new List<String>();

			// AbEntry suppresses Company, Individual and Contact: AbEntry|Company yields only
			// AbEntry's name.
			if((clientType & ClientType.AbEntry) != 0)
			{
				list.Add(ClientType.AbEntry.ToString());
			}
			else
			{
				if((clientType & ClientType.Company) != 0)
					list.Add(ClientType.Company.ToString());

				if((clientType & ClientType.Individual) != 0)
					list.Add(ClientType.Individual.ToString());

				if((clientType & ClientType.Contact) != 0)
					list.Add(ClientType.Contact.ToString());
			}

			if((clientType & ClientType.Order) != 0)
				list.Add("Sales Order");

			if((clientType & ClientType.Case) != 0)
				list.Add(ClientType.Case.ToString());

			// Both names are added, mirroring the two accepted by Entity2ClientType.
			if((clientType & ClientType.Custom) != 0)
			{
				list.Add(StringTableLoader.GetString(26936));
				list.Add(StringTableLoader.GetString(26823));
			}

			if((clientType & ClientType.Opportunity) != 0)
				list.Add(ClientType.Opportunity.ToString());

			if((clientType & ClientType.Campaign) != 0)
				list.Add(ClientType.Campaign.ToString());

			if((clientType & ClientType.AddOnDetail) != 0)
				list.Add(StringTableLoader.GetString(26765));

			if((clientType & ClientType.Lead) != 0)
				list.Add(ClientType.Lead.ToString());

			return list;
		}
	}
}
