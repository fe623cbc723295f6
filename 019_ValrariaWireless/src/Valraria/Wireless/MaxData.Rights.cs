using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Web.SessionState;
using System.Web.UI;
using Valraria.Data;
using Valraria.Web;

namespace Valraria.Wireless
{
	/// <summary>
	/// Helpers of the mobile pages that read the signed-in user's rights and shared calendars, the address book's
	/// mobile settings and option lists, and the saved searches' strings.
	/// </summary>
	public static partial class MaxData
	{
		/// <summary>The ids of the users the system keeps for itself (mail and web services).</summary>
		internal static readonly string[] SystemUserIds = { "EMAILUSER", "WEBUSER" };

		#region Rights

		private static User CurrentUser(HttpSessionState session)
		{
			return session[SessionManagement.SI_CURRENTUSER] as User;
		}

		/// <summary>Whether the signed-in user may modify the appointments of the user <paramref name="ownerUserId"/>:
		/// their own, or those of a user who shares their calendar with them to modify.</summary>
		public static bool CanModifySelectedUsersAppointment(HttpSessionState session, UserAccess access, string ownerUserId)
		{
			return CanModifyOf(session, access, ownerUserId, false);
		}

		/// <summary>The same for tasks, shared through the hot list.</summary>
		public static bool CanModifySelectedUsersTask(HttpSessionState session, UserAccess access, string ownerUserId)
		{
			return CanModifyOf(session, access, ownerUserId, true);
		}

		private static bool CanModifyOf(HttpSessionState session, UserAccess access, string ownerUserId, bool hotlist)
		{
			User current = CurrentUser(session);
			if (current == null)
				return false;
			if (string.Equals(current.UserId.Value, ownerUserId, StringComparison.OrdinalIgnoreCase))
				return true;
			User owner = GetUserByID(access, ownerUserId);
			if (owner == null)
				return false;
			UserList shared = hotlist ? access.ReadHotlistUserModifyList(owner.Key) : access.ReadCalendarUserModifyList(owner.Key);
			foreach (User user in shared)
				if (user.Key == current.Key)
					return true;
			return false;
		}

		/// <summary>The users (OptionListUser) whose hot list the signed-in user may see, or modify; read once a
		/// session.</summary>
		public static ArrayList GetListOfUsersLoggedInUserCanSeeOrModifyHotlistOf(HttpSessionState session, bool modify, OptionAccess access)
		{
			string key = "__hotlistUsers_" + (modify ? "modify" : "see");
			ArrayList list = session[key] as ArrayList;
			if (list == null)
			{
				list = access.GetArrayListOfUsersLoggedInUserCanSeeOrModifyHotlistOf(modify);
				session[key] = list;
			}
			return list;
		}

		/// <summary>Whether the user works on that day of the week (the working days of their calendar).</summary>
		public static bool isWorkingDayForUser(UserAccess access, string userKey, DayOfWeek day)
		{
			User user = UserByKey(access, userKey);
			if (user == null || user.Calendar == null)
				return true;
			User.CalendarClass c = user.Calendar;
			MxBoolean[] days = { c.WorkSunday, c.WorkMonday, c.WorkTuesday, c.WorkWednesday, c.WorkThursday, c.WorkFriday, c.WorkSaturday };
			return days[(int)day].Value;
		}

		/// <summary>Whether the user may modify address book entries.</summary>
		public static bool hasModifyABRight(HttpSessionState session, User user, AddressBookMaster abMaster)
		{
			user = user ?? CurrentUser(session);
			return user != null && user.Rights.AbEntryModify.Value;
		}

		/// <summary>Removes the system's own users from <paramref name="list"/> when the site runs hosted
		/// (EnableHostedCloudMode).</summary>
		public static void RemoveSystemUsersWhenRequired(ref UserList list, HttpSessionState session)
		{
			if (!IsHostedMode())
				return;
			for (int i = list.Count - 1; i >= 0; i--)
				if (Array.IndexOf(SystemUserIds, list[i].UserId.Value) >= 0)
					list.Remove(i);
		}

		internal static bool IsHostedMode()
		{
			return string.Equals(ConfigurationManager.AppSettings["EnableHostedCloudMode"], bool.TrueString, StringComparison.OrdinalIgnoreCase);
		}

		#endregion

		#region Entries and cases

		/// <summary>The entry's identification: its client id, with the contact number for a contact.</summary>
		public static string GetIDentification(AbEntry entry)
		{
			string id = entry.ClientId.Value;
			return entry.ContactNumber.Value > 0 ? id + "-" + entry.ContactNumber.Value : id;
		}

		/// <summary>The display names of the entry's account managers (the users its field names).</summary>
		public static string getAccountManagersName(Page page, UserAccess userAccess, AbEntryAccess access, AbEntry entry)
		{
			List<string> names = new List<string>();
			foreach (string key in (entry.AccountManager.Value ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string name = getUserDisplayNameByKey(page, userAccess, key.Trim());
				if (!string.IsNullOrEmpty(name))
					names.Add(name);
			}
			return string.Join(", ", names.ToArray());
		}

		/// <summary>The first e-mail address of the entry with this key ("" when it has none).</summary>
		public static string GetABEntryEmailByKey(UdfAccess access, string key)
		{
			if (string.IsNullOrEmpty(key))
				return "";
			MyUdf email = UdfManager.GetMyUdfByID(access.ReadUdfDefinitionAndUdfList(key, false), 58850);
			return email == null ? "" : email.DisplayValue;
		}

		/// <summary>Whether a case with that status is resolved (the status is one of those that resolve a case).</summary>
		public static bool IsAResolvedCSCaseStatus(Page page, CSCaseAccess access, int status)
		{
			foreach (Option option in access.ReadStatusOptionListForResolve())
			{
				int value;
				if (int.TryParse(option.FieldValue, out value) && value == status)
					return true;
			}
			return false;
		}

		/// <summary>The customer service managers and representatives, as the options a case can be assigned to.</summary>
		public static OptionList ReadCSManagersAndRepresentativesList(Page page, CSCaseAccess access)
		{
			OptionAccess options = ValrariaSession.AbMaster.CreateOptionAccess(SessionManagement.LoginString(page));
			OptionList list = new OptionList();
			foreach (OptionListUser user in options.GetSortedUserList())
				if (user.isCustomerServiceManager || user.isCustomerServiceRepresentative)
					list.Add(new Option(new CSCase().AssignedTo.OptionListId, user.sDisplayName, user.sUserKey));
			return list;
		}

		#endregion

		#region Settings and lists

		/// <summary>How many entries a mobile list reads at most (the address book's "Mobile Max Num Return" setting,
		/// 0 for all); 500 when it is not set.</summary>
		public static int MaxNumEntriesReturns(ConfigSettingAccess access)
		{
			ConfigSetting setting = access.GetConfigSetting("", "", "Mobile Max Num Return", "");
			int max;
			if (setting != null && int.TryParse(setting.StringValue.Value, out max) && max >= 0)
				return max;
			return 500;
		}

		/// <summary>The user's start-up choice for a module's list (setting <paramref name="keyCode"/>): the option, the
		/// saved search and the favourite list, each "" when not set.</summary>
		public static ArrayList GetStartupOptionList(User user, AddressBookMaster abMaster, string loginString, string keyCode, string module)
		{
			ConfigSettingAccess access = abMaster.CreateConfigSettingAccess(loginString);
			ArrayList result = new ArrayList();
			foreach (string subKey in new[] { "Option", "SavedSearch", "FavoriteList" })
			{
				ConfigSetting setting = access.GetConfigSetting("", user.UserId.Value, keyCode, subKey);
				result.Add(setting == null ? "" : setting.StringValue.Value ?? "");
			}
			return result;
		}

		/// <summary>The users' and groups' names the list views show for their keys; read once a session.</summary>
		public static Hashtable GetUsersAndGroupsHashForGrids(Page page, ColumnSetupAccess access)
		{
			Hashtable hash = page.Session["__UsersAndGroupsHash"] as Hashtable;
			if (hash == null)
			{
				hash = access.GetUsersAndGroupsHash();
				page.Session["__UsersAndGroupsHash"] = hash;
			}
			return hash;
		}

		#endregion

		/// <summary>
		/// The search string of a saved search run with new conditions: the saved search's full string (its conditions
		/// with its entry type, status and lead settings) with its own conditions replaced by
		/// <paramref name="fieldsSearchString"/>; an empty condition set when that is "".
		/// </summary>
		public static string PrepareSearchCatalogSearchString(ValrariaDataAccess mda, SearchCatalog sc, string fieldsSearchString,
			string uType, ArrayList lists, ref bool hadNoConditions)
		{
			hadNoConditions = string.IsNullOrEmpty(fieldsSearchString);
			string conditions = hadNoConditions ? Search.AND() : fieldsSearchString;
			string plain = mda.SearchCatalogAccess.ReadSearchString(sc.Key) ?? "";
			string full = mda.SearchCatalogAccess.ReadFullSearchString(sc.Key) ?? "";
			if (plain.Length > 0 && full.Contains(plain))
				return full.Replace(plain, conditions);
			return conditions;
		}
	}

	public static partial class Common
	{
		/// <summary>The list without the system's own users, unless one of them is the signed-in user.</summary>
		public static OptionList RemoveSystemUsersFromList(OptionList list, string currentUserId)
		{
			OptionList result = new OptionList();
			foreach (Option option in list)
			{
				bool system = false;
				foreach (string id in MaxData.SystemUserIds)
					if (option.FieldValue == User.GetUserKeyFromId(id) && !string.Equals(id, currentUserId, StringComparison.OrdinalIgnoreCase))
						system = true;
				if (!system)
					result.Add(option);
			}
			return result;
		}
	}
}
