using System;
using System.Web.UI;
using Valraria.Data;

namespace Valraria.Wireless
{
	// The helpers of the mobile pages that read the address book: entries, users, groups and territories by key,
	// and the names the pages show for them.
	public static partial class MaxData
	{
		#region Objects by key

		/// <summary>The address book entry with this key (null when there is none).</summary>
		public static AbEntry getEntryByKey(AbEntryAccess access, string key)
		{
			if (string.IsNullOrEmpty(key))
				return null;
			AbEntryList list = access.ReadList(Search.KEY(key));
			return list.Count > 0 ? list[0] : null;
		}

		public static Opportunity getEntryByKey(OpportunityAccess access, string key)
		{
			return getOppEntryByKey(access, key);
		}

		public static CSCase getEntryByKey(CSCaseAccess access, string key)
		{
			return getCSCaseByKey(access, key);
		}

		public static Opportunity getOppEntryByKey(OpportunityAccess access, string key)
		{
			if (string.IsNullOrEmpty(key))
				return null;
			OpportunityList list = access.ReadList(Search.KEY(key));
			return list.Count > 0 ? list[0] : null;
		}

		public static CSCase getCSCaseByKey(CSCaseAccess access, string key)
		{
			if (string.IsNullOrEmpty(key))
				return null;
			CSCaseList list = access.ReadList(Search.KEY(key));
			return list.Count > 0 ? list[0] : null;
		}

		public static Lead getLeadEntryByKey(LeadAccess access, string key)
		{
			if (string.IsNullOrEmpty(key))
				return null;
			LeadList list = access.ReadList(Search.KEY(key));
			return list.Count > 0 ? list[0] : null;
		}

		public static Campaign getCampaignEntryByKey(CampaignAccess access, string key)
		{
			if (string.IsNullOrEmpty(key))
				return null;
			CampaignList list = access.ReadList(Search.KEY(key));
			return list.Count > 0 ? list[0] : null;
		}

		public static Document getDocumentByKey(DocumentAccess access, string key)
		{
			if (string.IsNullOrEmpty(key))
				return null;
			DocumentList list = access.ReadList(Search.KEY(key));
			return list.Count > 0 ? list[0] : null;
		}

		#endregion

		#region Entry names

		/// <summary>The entry's full name as the address book keeps it ("" for no entry).</summary>
		public static string getEntryName(AbEntry entry)
		{
			return entry == null ? "" : entry.FullName.Value;
		}

		/// <summary>The entry's full name; <paramref name="withCompany"/> adds a contact's company ("Name, Company").</summary>
		public static string getEntryName(AbEntry entry, bool withCompany)
		{
			Contact contact = entry as Contact;
			string name = getEntryName(entry);
			if (withCompany && contact != null && !string.IsNullOrEmpty(contact.CompanyName.Value))
				name += ", " + contact.CompanyName.Value;
			return name;
		}

		/// <summary>The full name of the entry with this key.</summary>
		public static string getEntryName(AbEntryAccess access, string key)
		{
			return getEntryName(getEntryByKey(access, key));
		}

		public static string getEntryNameWithFirstNameFirst(AbEntryAccess access, string key)
		{
			return getEntryNameWithFirstNameFirst(getEntryByKey(access, key), false);
		}

		/// <summary>The full name of the entry with this key.</summary>
		public static string getEntryName(ValrariaDataAccess mda, string key)
		{
			AbEntry entry = getEntryByKey(ValrariaSessionAbEntries(mda), key);
			return getEntryName(entry);
		}

		private static AbEntryAccess ValrariaSessionAbEntries(ValrariaDataAccess mda)
		{
			return Valraria.Web.ValrariaSession.AbMaster.CreateAbEntryAccess((string)mda.Session[SessionManagement.SI_LOGINSTRING]);
		}

		/// <summary>A person's name with the first name first ("First [Middle] Last"); a company's name as it is.</summary>
		public static string getEntryNameWithFirstNameFirst(AbEntry entry, bool withMiddleName)
		{
			return getEntryNameWithFirstNameFirst(entry, withMiddleName, false);
		}

		/// <summary>As above; <paramref name="withCompany"/> adds a contact's company after its name ("Name, Company").</summary>
		public static string getEntryNameWithFirstNameFirst(AbEntry entry, bool withMiddleName, bool withCompany)
		{
			if (entry == null)
				return "";
			string first = null, middle = null, last = null, company = null;
			Contact contact = entry as Contact;
			Individual individual = entry as Individual;
			if (contact != null)
			{
				first = contact.FirstName.Value; middle = contact.MiddleName.Value; last = contact.LastName.Value;
				company = contact.CompanyName.Value;
			}
			else if (individual != null)
			{
				first = individual.FirstName.Value; middle = individual.MiddleName.Value; last = individual.LastName.Value;
			}
			else
				return entry.FullName.Value;
			string name = string.Join(" ", new[] { first, withMiddleName ? middle : null, last }, 0, 3).Replace("  ", " ").Trim();
			if (name.Length == 0)
				name = entry.FullName.Value;
			if (withCompany && !string.IsNullOrEmpty(company))
				name += ", " + company;
			return name;
		}

		/// <summary>The key of the company a contact belongs to.</summary>
		public static string findParentKeyOfContact(AbEntryAccess access, Contact contact)
		{
			return contact == null ? "" : contact.ParentKey.Value;
		}

		/// <summary>The name of the company a contact belongs to.</summary>
		public static string findParentNameOfContactWithFirstNameFirst(AbEntryAccess access, Contact contact)
		{
			return findParentNameOfContactWithFirstNameFirst(access, contact, false);
		}

		public static string findParentNameOfContactWithFirstNameFirst(AbEntryAccess access, Contact contact, bool withMiddleName)
		{
			if (contact == null)
				return "";
			AbEntry parent = getEntryByKey(access, findParentKeyOfContact(access, contact));
			return parent == null ? contact.Parent.Value : getEntryNameWithFirstNameFirst(parent, withMiddleName);
		}

		#endregion

		#region Users, groups and territories

		/// <summary>The user with this key (null when there is none).</summary>
		internal static User UserByKey(UserAccess access, string key)
		{
			if (string.IsNullOrEmpty(key))
				return null;
			UserList list = access.ReadList(Search.KEY(key));
			return list.Count > 0 ? list[0] : null;
		}

		/// <summary>The user with this user id (null when there is none).</summary>
		public static User GetUserByID(UserAccess access, string userId)
		{
			if (string.IsNullOrEmpty(userId))
				return null;
			UserList list = access.ReadList(Search.EQ("UserId", userId));
			return list.Count > 0 ? list[0] : null;
		}

		public static string getUserIDByKey(Page page, UserAccess access, string key)
		{
			User user = UserByKey(access, key);
			return user == null ? "" : user.UserId.Value;
		}

		public static string GetUserIDByKey(Page page, UserAccess access, string key)
		{
			return getUserIDByKey(page, access, key);
		}

		/// <summary>The name a user is shown by ("" when there is no such user).</summary>
		public static string getUserDisplayNameByKey(Page page, UserAccess access, string key)
		{
			User user = UserByKey(access, key);
			return user == null ? "" : user.DisplayName;
		}

		public static string GetUserDisplayNameByKey(Page page, UserAccess access, string key)
		{
			return getUserDisplayNameByKey(page, access, key);
		}

		public static string GetUserDisplayNameByID(Page page, UserAccess access, string userId)
		{
			User user = GetUserByID(access, userId);
			return user == null ? "" : user.DisplayName;
		}

		public static string getGroupDisplayNameByKey(GroupAccess access, string key)
		{
			if (string.IsNullOrEmpty(key))
				return "";
			GroupList list = access.ReadList(Search.KEY(key));
			return list.Count > 0 ? list[0].Name.Value : "";
		}

		public static string GetTerritoryDisplayNameByKey(TerritoryAccess access, string key)
		{
			if (string.IsNullOrEmpty(key))
				return "";
			TerritoryList list = access.ReadList(Search.KEY(key));
			return list.Count > 0 ? list[0].Name.Value : "";
		}

		#endregion

		/// <summary>The home menu's quick search: companies or people whose company or last name starts with the
		/// keyword ("" for no keyword).</summary>
		public static string getABQuickSearchStr(string keyword)
		{
			keyword = (keyword ?? "").Trim().TrimEnd('%');
			if (keyword.Length == 0)
				return "";
			return Search.OR(Search.LIKE("CompanyName", keyword + "%"), Search.LIKE("LastName", keyword + "%"));
		}
	}
}
