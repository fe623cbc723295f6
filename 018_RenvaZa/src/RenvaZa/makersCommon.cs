/*
 * Supporting types for a web portal, built around ASP.NET session state. The group-type classes
 * sort OptionListUser objects into buckets for a multi-user control: by division, by security
 * group membership, by team membership, or into a single disabled bucket. SessionVars holds the
 * session key names and static helpers. The helpers keep the current search results in session and
 * render them as a "LIST(k1,k2,...)" string, which GetArrayListOfGridKeys can parse back into
 * keys. Storage, UdfRollback and MultiUserControlPreferences each keep their own state in session,
 * so all of them need a live request with a session.
 */
using System;
using Valraria.Data;
using Valraria.Web;
using System.Collections;
using System.Web.SessionState;
using RenvaZa.Comparers;
using System.Text;
using Valraria.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Configuration;

namespace RenvaZa
{
	/// <summary>
	/// Buckets users by their division, registering the Division enum value and the "Divisions"
	/// caption with the base class.
	/// </summary>
	public class DivisionUserGroupType : Valraria.Web.UI.MultiUser.MultiUserGroupType
	{
		public DivisionUserGroupType( StrResourceMgr strResMgr )
			: base( Valraria.Web.UI.MultiUser.MultiUserGroupEnum.Division, "Divisions", strResMgr )
		{ 
		}

		/// <summary>
		/// The user's sDivision string is the value this type hands back to the base class as the
		/// user's grouping criterion.
		/// </summary>
		protected override string UserGroupCriteria(Valraria.Data.OptionListUser user)
		{
			return user.sDivision;
		}
	}
	
	/// <summary>
	/// Reads every security group and its member list once, in the constructor. After that, every
	/// membership query is answered by scanning this cached table, with no further data access.
	/// </summary>
	public class SecurityGroupsGroupType : Valraria.Web.UI.MultiUser.MultiUserGroupType
	{
		private Valraria.Data.GroupAccess groupAccess;
		private Valraria.Data.UserAccess userAccess;
		/// <summary>
		/// Maps each group key to a SecGroupUsers. Hashtable enumeration order does not follow
		/// insertion order, so the lookup methods visit groups in hash order rather than in the
		/// name order built by the constructor.
		/// </summary>
		private System.Collections.Hashtable groups;

		public SecurityGroupsGroupType( Valraria.Data.GroupAccess grpAccess, 
										Valraria.Data.UserAccess uAccess, StrResourceMgr strResMgr )
			: base( Valraria.Web.UI.MultiUser.MultiUserGroupEnum.SecurityGroup, "Groups", strResMgr )
		{
			groupAccess = grpAccess;
			userAccess = uAccess;

			groups = new System.Collections.Hashtable();
			// Fetches the full group list; any group created after this point is not seen by this
			// instance.
			Valraria.Data.GroupList  groupList  = groupAccess.ReadList();
			// sort by name
			System.Collections.ArrayList aList = new ArrayList();
			// Copies the groups into an ArrayList so they can be sorted with GroupByNameComparer.
			foreach(Valraria.Data.Group x in groupList)
			{
				aList.Add(x);
			}
			aList.Sort( new Comparers.GroupByNameComparer() );
			// end sort

			foreach(Valraria.Data.Group group in aList)
			{
				SecGroupUsers secGrpUsr = new SecGroupUsers();
				secGrpUsr.GroupName = group.Name.Value;
				// Makes one member-list call per group, so construction cost grows with the number
				// of groups.
				secGrpUsr.Members   = groupAccess.GetGroupMemberList( group.Key );
				// If two groups share a key, only the first one is kept. Hashtable.Add would throw
				// on a duplicate key.
				if (! groups.ContainsKey(group.Key))
					groups.Add(group.Key, secGrpUsr );
			}
		}

		/// <summary>
		/// Returns the name of the zero-based index-th group that contains the user, counting only
		/// those groups. The foreach casts each key to string. Example: groups are visited in the
		/// order A, B, C and the user belongs to A and C. Index 0 gives A, index 1 gives C, and
		/// index 2 gives the empty string.
		/// </summary>
		protected override string GetUserGroupByIndex(Valraria.Data.OptionListUser user, int index)
		{
			int count = 0;
			foreach(string key in groups.Keys)
			{
				SecGroupUsers grp = (SecGroupUsers)groups[key];
				if (grp.IsMemberOfMe( user))
				{
					if (index == count)
					{
						return grp.GroupName;
					}
					count++;
				}
			}
			// An index that is negative or not below GetUserGroupCount reaches this line.
			return "";
		}

		/// <summary>
		/// Counts the same matches that GetUserGroupByIndex walks through, so valid indexes are 0
		/// to count-1. Each call scans every member of every group.
		/// </summary>
		protected override int GetUserGroupCount(Valraria.Data.OptionListUser user)
		{
			int count = 0;
			foreach(string key in groups.Keys)
			{
				SecGroupUsers grp = (SecGroupUsers)groups[key];
				if (grp.IsMemberOfMe( user))
				{
					count++;
				}
			}
			return count;
		}
	}
	
	/// <summary>
	/// Works the same way as SecurityGroupsGroupType but for teams. The team list is stored without
	/// a name sort.
	/// </summary>
	public class TeamsGroupType : Valraria.Web.UI.MultiUser.MultiUserGroupType
	{
		private Valraria.Data.TeamAccess teamAccess;
		private Valraria.Data.UserAccess userAccess;
		private System.Collections.Hashtable teams;

		public TeamsGroupType( Valraria.Data.TeamAccess tmAccess, 
			Valraria.Data.UserAccess uAccess, StrResourceMgr strResMgr )
			: base( Valraria.Web.UI.MultiUser.MultiUserGroupEnum.Team, "Teams", strResMgr )
		{
			teamAccess = tmAccess;
			userAccess = uAccess;

			teams = new System.Collections.Hashtable();
			// Reads all teams once. Later lookups use only the cached teams table.
			Valraria.Data.TeamList  teamList = teamAccess.ReadList();
			foreach(Valraria.Data.Team team in teamList)
			{
				TeamUsers tm = new TeamUsers();
				tm.TeamName  	= team.Name.Value;
				// Makes one member-list query per team, during construction.
				tm.Members		= teamAccess.GetTeamMemberList( team.Key );
				// Keeps the first team seen for a key and skips later duplicates instead of
				// letting Hashtable.Add throw.
				if (! teams.ContainsKey(team.Key))
					teams.Add(team.Key, tm );
			}
		}

		/// <summary>
		/// Returns the index-th team, counting only teams whose members include the user, or the
		/// empty string when the index is out of range. Example: the user is on teams X and Z.
		/// Index 1 gives Z.
		/// </summary>
		protected override string GetUserGroupByIndex(Valraria.Data.OptionListUser user, int index)
		{
			int count = 0;
			foreach(string key in teams.Keys)
			{
				TeamUsers tm = (TeamUsers)teams[key];
				if (tm.IsMemberOfMe( user))
				{
					if (index == count)
					{
						return tm.TeamName;
					}
					count++;
				}
			}
			return "";
		}

		/// <summary>
		/// Gives the number of teams that contain the user, which is the upper bound for
		/// GetUserGroupByIndex.
		/// </summary>
		protected override int GetUserGroupCount(Valraria.Data.OptionListUser user)
		{
			int count = 0;
			foreach(string key in teams.Keys)
			{
				TeamUsers tm = (TeamUsers)teams[key];
				if (tm.IsMemberOfMe( user))
				{
					count++;
				}
			}
			return count;
		}
	}

	
	/// <summary>
	/// Registers the Disabled bucket under the caption "Disabled Users".
	/// </summary>
	public class DisabledUserGroupType : Valraria.Web.UI.MultiUser.MultiUserGroupType
	{
		public DisabledUserGroupType(  StrResourceMgr strResMgr )
			: base( Valraria.Web.UI.MultiUser.MultiUserGroupEnum.Disabled, "Disabled Users", strResMgr )
		{ 
		}

		/// <summary>
		/// Returns the same empty criterion for every user, so this type draws no distinction
		/// between users.
		/// </summary>
		protected override string UserGroupCriteria(Valraria.Data.OptionListUser user )
		{
			return "";
		}
	}	

	/// <summary>
	/// Pairs a group's display name with its member list. Members must be assigned before
	/// IsMemberOfMe is called, because foreach over null throws.
	/// </summary>
	public class SecGroupUsers
	{
		public string GroupName;
		public Valraria.Data.GroupMemberList Members;
		/// <summary>
		/// Does a linear scan comparing the user's sUserKey with each member's User by string
		/// equality, and stops at the first match.
		/// </summary>
		public bool IsMemberOfMe( Valraria.Data.OptionListUser user )
		{
			bool result = false;
			foreach(Valraria.Data.GroupMember x in Members)
			{
				if (user.sUserKey == x.User)
				{
					result = true;
					break;
				}
			}
			return result;
		}
	}
	/// <summary>
	/// The team counterpart of SecGroupUsers, with the same precondition that Members is set before
	/// use.
	/// </summary>
	public class TeamUsers
	{
		public string TeamName;
		public Valraria.Data.TeamMemberList Members;
		/// <summary>
		/// Returns true as soon as a team member's User equals the user's sUserKey, and false after
		/// the full scan finds none.
		/// </summary>
		public bool IsMemberOfMe( Valraria.Data.OptionListUser user )
		{
			bool result = false;
			foreach(Valraria.Data.TeamMember x in Members)
			{
				if (user.sUserKey == x.User)
				{
					result = true;
					break;
				}
			}
			return result;
		}
	}

	/// <summary>
	/// A TreeView that exposes a CheckboxClick event whose handlers receive CheckedNodeEventArgs.
	/// </summary>
	public class PBCBTreeView : TreeView
	{
		public delegate void CheckboxClickHandler( object sender, CheckedNodeEventArgs e );
		public event CheckboxClickHandler CheckboxClick;
	}

	public class Redirection
	{
		/// <summary>
		/// Removes one trailing slash so callers can append "/page.aspx" without doubling it.
		/// Example: a root application "/" becomes "", and "/portal/" becomes "/portal".
		/// </summary>
		public static string ApplicationPath(System.Web.HttpRequest Request)
		{
			string appPath = Request.ApplicationPath;
			if (appPath.EndsWith("/")) 
				appPath = appPath.Substring(0, appPath.Length - 1);
			return appPath;
		}
	}
	
	/// <summary>
	/// Central list of session key names, plus static helpers that read and write
	/// HttpContext.Current.Session or a session passed in.
	/// </summary>
	public class SessionVars
	{
		public const string PortalRootName = "PortalRootName";
		public const string CurrentAddressBookKey = "CurrentAddressBookKey";
		public const string CurrentAddressBookName = "WorkspaceName";
		public const string UseNtAuthentication = "USE_NT_AUTHENTICATION";
		public const string ValrariaWebAPIUseWindows = "__ValrariaWebAPIUseWindows";

		/// <summary>
		/// Keys marked OBSOLETE remain defined, so any code still naming them keeps compiling.
		/// </summary>
		public const string MaxRecordsToReturnOBSOLETE = "MaxRecordsToReturn";
		public const string CurrentPageSizeOBSOLETE = "CURRENT_PAGESIZE";
		public const string DisplayBlankUDFsOBSOLETE = "DisplayBlankUDFs";
		public const string ShowUDFsInTreeOBSOLETE = "ShowUDFsInTree";

		public const string ShowAllNoteFilterValue = "showAllNoteFilterValue";
		public const string SelectedTab = "_selectedTab";
		public const string SelectedShortcut = "_selectedShortcut";
		public const string ShortcutsDS = "_shortcutsDS";
		public const string LastSearchString = "lastSearchText";
		public const string LastSearchStringInSeassion = "lastSearchTextInSession";
		public const string LoggedInUserID = "loggedInUserID";
		public const string CurrentLoginString = "loginString";		
		public const string HashSaltTokenRefresh = "HashSaltTokenRefresh";
		public const string CurrentKeyListObject = "CurrentKeyListObject";
		public const string LastError = "lastErrorException";
		public const string AdvSearchFields = "advSearchFields";
		public const string AdvSearchValues = "advSearchValues";
		public const string AdvSearchValuesToChange = "advSearchValuesToChange";
		public const string LoggedInUser = "loggedInUser";
		public const string CurrentCalendarViewMode = "currentCalendarViewMode";
		public const string LinksDS = "_linksDS";
		public const string ShowLoggedNotes = "showLoggedNotes";
		public const string CurrentAppointment = "CurrentAppointment";
		public const string lastNoteFilterValue = "lastNoteFilterValue";
		public const string LastOppSearchString = "lastOpportunitySearchText";
		public const string LastOppCachedSearchString = "lastOpportunityCachedSearchText";
		public const string LastArticleSearchString = "lastArticleSearchString";
		public const string LastCampaignSearchString = "lastCampaignSearchString";
		public const string ApplicationPath = "applicationPath";
		public const string CurrentTaskFilterRange = "currentTaskFilterRange";
		public const string UserIsInKeyIndicators = "userIsInKeyIndicators";
		public const string ReporterUrl = "reporterUrl";
		public const string KeyIndicatorsUrl = "keyIndicatorsURL";
		public const string UserEncPwd = "userEncPwd";
		public const string CookiesName = "_CookiesName";
		public const string CSCaseResolveStatusList = "_CSCaseResolveStatusList";
		public const string CaseSearchOn = "_CaseSearchOn";
		public const string CaseLastSearch = "lastCSCasesSearchString";
		public const string KBaseLastSearch = "_kb_searchstring";
		public const string MyWorkDayCaption = "MyWorkDayCaption";
		public const string MWDForceStartUp = "MWDForceStartUp";
		public const string MWDShowAnnouncements = "MWDShowAnnouncements";
		public const string lastMyWorkDay = "lastMyWorkDay";
		public const string RecentAbEntriesRefresh = "recentAbEntriesRefresh";
		public const string RecentAbEntriesData = "recentAbEntriesData";
		public const string RecentFavoriteListsRefresh = "recentFavoriteListsRefresh";
		public const string RecentFavoriteListsData = "recentFavoriteListsData";
		
		public const string FavoriteListModifyKeyMode = "favoriteListModifyKeyMode";
		public const string FavoriteListModifyListKey = "favoriteListModifyListKey";
		public const string FavoriteListNewListKey = "favoriteListNewListKey";
		public const string CurrentColumnListForEdit = "currentColumnListForEdit";
		public const string CurrentColumnKeyForEdit = "currentColumnKeyForEdit";
		public const string ColumnSetupPreviewKey = "columnSetupPreviewKey";
		public const string CaseMonitoringUsers = "caseMonitoringUsers";
		public const string NewlyAddedEntryKey = "newlyAddedEntryKey";
		public const string ColumnSetupSelectionOverride = "columnSetupSelectionOverride";
		public const string PresetAbQueryString = "presetAbQueryString";
		public const string IsCurrentOpportunityScheduled = "isCurrentOpportunityScheduled";
		public const string CompanyLibrarySearchHash = "companyLibrarySearchHash";
		public const string CompanyLibraryStatusManager = "companyLibraryStatusManager";
		public const string CurrentUserBrowserTimeZoneOffSet = "currentUserBrowserTimeZoneOffSet";
		public const string CurrentUserBrowserTime = "currentUserBrowserTime";
		public const string StringResourceMgr = "StringResourceManager";
		public const string ForcedPWChangeToken = "forcedpwchangetoken";
		public const string DefaultEmailIdx = "DefaultEmailIdx";
		public const string EmailParameter = "EmailParameter";
		public const string EmailParameterType = "EmailParameterType";
		public const string NewlyInsertedUDFKey = "NewlyInsertedUDFKey";
		public const string UseColumnSetupWidth = "__UseColumnSetupWidth__";

		/// <summary>
		/// Script fragments for closing the browser window, one bare and one already wrapped in a
		/// script tag.
		/// </summary>
		public const string WindowCloseWithoutScriptTag = " window.close(); ";
		public const string WindowCloseWithScriptTag = "<script language=javascript> window.close(); </script>";

		public const string LastSelectedKeyFieldList = "LastSelectedKeyFieldList";

		public const string OpportuntyCustomSearchString = "_opp_searchstring";

		public const string CatalogValueSetRows = "__CatalogValueSetRows";
		public const string IsFullTextSearchingSupportedForDocs = "isFullTextSearchingDocs";
		public const string IsFullTextSearchingSupportedForNotes = "isFullTextSearchingNotes";
		public const string IsFullTextSearchingSupportedForArticles = "isFullTextSearchingArticles";

		public const string DBAdminUser = "DBAdminUser";
		public const string DBAdminPwd = "DBAdminPwd";
		public const string DBAdminAuth = "DBAdminAuth";
		public const string DBAdminUser_Std = "valraria_default";
		public const string DBAdminPwd_Std = "<DB_ADMIN_PASSWORD>";

		public const string IsPassedTrialStatusPage = "__IsPassedTrialStatusPage__";
		public const string UserSearchMode = "__UserSearchMode__";
		public const string UserSearchText = "__UserSearchText__";

		public const string UDFsHaveBeenModifiedFlag = "UDFsHaveBeenModifiedFlag";

		public const string ApplicationName = "MA_EMPADMIN";
		public const string AuditLogPurgeDate = "AuditLogPurgeDate";


		public const string ValrariaWebAPIUrl = "__ValrariaWebAPIUrl";
		public const string ValrariaWebAPIAuth = "__ValrariaWebAPIAuth";
		public const string ValrariaWebAPIToken = "__ValrariaWebAPIToken";
		/// <summary>
		/// A missing entry reads as false. The getter and setter both use
		/// HttpContext.Current.Session, so they throw outside a request that has session state.
		/// They refer to LogoutStatusString, which is declared further down; C# allows this for
		/// constants.
		/// </summary>
		public static bool IsUserSignOut
		{
			get
			{
				return System.Web.HttpContext.Current.Session[LogoutStatusString] == null ? false : Convert.ToBoolean(System.Web.HttpContext.Current.Session[LogoutStatusString]);
			}

			set
			{
				System.Web.HttpContext.Current.Session[LogoutStatusString] = value;
			}
		}

		public const string SingleModule = "__SingleModule__";
		public const string LogoutStatusString = "__LogoutStatusString__";

		/// <summary>
		/// The session-held result list. "as" yields null when the entry is missing or is not an
		/// ArrayList. It holds AbEntry objects when filled by LoadSearchResults or
		/// AddToTheCurrentList, and key strings when filled by the AsKeysOnly methods. Readers cast
		/// to one of those two types, so the two families must not be mixed on one list.
		/// </summary>
		private static System.Collections.ArrayList CurrentKeyList
		{
			get { return System.Web.HttpContext.Current.Session[CurrentKeyListObject] as System.Collections.ArrayList; }
			set { System.Web.HttpContext.Current.Session[CurrentKeyListObject] = value; }
		}
		


		/// <summary>
		/// Reads the XML at url into a DataSet only on the first call in a session. Later calls
		/// return without reloading, even if the url differs.
		/// </summary>
		public static void loadShortcutsData(System.Web.SessionState.HttpSessionState Session, string url)
		{
			if (Session[SessionVars.ShortcutsDS] == null)
			{
				System.Data.DataSet ds = new System.Data. DataSet(
					"MenuStructureDataSet");
				ds.ReadXml(url);
				Session.Add(SessionVars.ShortcutsDS, ds);
			}
		}


	#region Search Results management

		private const string PreviouslySelectedMCLItemIndexSessionTag = "PreviouslySelectedMCLItemIndex";

		/// <summary>
		/// Replaces the session list with the given entries and returns their keys as a LIST
		/// string. Example: keys A, B, C give last = 2. The comma is skipped only when ptr,
		/// compared before its increment, equals 2, so the result is "LIST(A,B,C)". An empty result
		/// set gives "LIST()".
		/// </summary>
		public static String LoadSearchResults(Valraria.Data.AbEntryList SearchResults)
		{
			// Each use of CurrentKeyList re-reads session, so the list assigned here is the same
			// object that the following lines clear and fill.
			if (CurrentKeyList == null)
				CurrentKeyList = new ArrayList();

			CurrentKeyList.Clear();

			CurrentKeyList.AddRange(SearchResults);
			System.Text.StringBuilder result = new StringBuilder("LIST(");
			System.Collections.IEnumerator ien = SearchResults.GetEnumerator();
			int ptr = 0;
			int last = SearchResults.Count-1;
			while(ien.MoveNext())
			{
				result.Append("");
				result.Append(((AbEntry)ien.Current).Key);
				if (ptr++ != last)
					result.Append(",");
			}
			ien = null;
			result.Append(")");
			return result.ToString();
		}

		/// <summary>
		/// Empties the list and then removes it from session, so SearchString afterwards returns ""
		/// rather than "LIST()".
		/// </summary>
		public static void ClearKeyList()
		{
			if (CurrentKeyList != null)
			{
				CurrentKeyList.Clear();
				CurrentKeyList = null;
			}
		}

		/// <summary>
		/// Stores only the entry keys, which is the form that SearchStringAsKeysOnly and
		/// RemoveFromTheListAsKeysOnly expect.
		/// </summary>
		public static void LoadSearchResultsAsKeysOnly(Valraria.Data.AbEntryList SearchResults)
		{
			if (CurrentKeyList == null)
				CurrentKeyList = new ArrayList();
			else
				CurrentKeyList.Clear();
			
			System.Collections.IEnumerator ien = SearchResults.GetEnumerator();
			while(ien.MoveNext())
			{
				CurrentKeyList.Add( ((AbEntry)ien.Current).Key );
			}
			ien = null;
		}

		/// <summary>
		/// Emits a script that declares a JavaScript variable named after the control's server ID
		/// and holding its rendered ClientID. Example: ID "txtName" with ClientID "ctl00_txtName"
		/// produces var txtName = "ctl00_txtName";
		/// </summary>
		public static string ClientIDDeclaration(System.Web.UI.Control Ctrl)
		{
			return ScriptEnclose("var " + Ctrl.ID + " = \"" + Ctrl.ClientID + "\";\n");
		}
	
		/// <summary>
		/// Writes the title and exception text to the Windows Event Log under source
		/// "EmployeePortal".
		/// </summary>
		public static void LogError(String Title, Exception exError)
		{
			string errString = exError.ToString();
			if (exError.InnerException != null)
				errString += "\n" + exError.InnerException.ToString();

			// Any failure while writing the log entry is swallowed, so logging never throws back
			// into the caller.
			try
			{
				System.Diagnostics.EventLog.WriteEntry("EmployeePortal", Title + ": " + errString, 
					System.Diagnostics.EventLogEntryType.Error );
			}
			catch
			{ }

		}

		/// <summary>
		/// Rebuilds the LIST string from a list of AbEntry objects. It returns "" when there is no
		/// list, which differs from "LIST()" for a list that exists but is empty.
		/// </summary>
		public static String SearchString()
		{
			if (CurrentKeyList != null)
			{
				System.Text.StringBuilder result = new StringBuilder("LIST(");
				System.Collections.IEnumerator ien = CurrentKeyList.GetEnumerator();
				int ptr = 0;
				int last = CurrentKeyList.Count-1;
				while(ien.MoveNext())
				{
					result.Append("");
					result.Append(((AbEntry)ien.Current).Key);
					if (ptr != last)
						result.Append(",");
					ptr++;
				}
				ien = null;
				result.Append(")");
				return result.ToString();
			}
			return "";
		}

		/// <summary>
		/// The keys-only form of SearchString. It renders each stored item with ToString.
		/// </summary>
		public static String SearchStringAsKeysOnly()
		{
			if (CurrentKeyList != null)
			{
				System.Text.StringBuilder result = new StringBuilder("LIST(");
				System.Collections.IEnumerator ien = CurrentKeyList.GetEnumerator();
				int ptr = 0;
				int last = CurrentKeyList.Count-1;
				while(ien.MoveNext())
				{
					result.Append("");
					result.Append(ien.Current.ToString());
					if (ptr != last)
						result.Append(",");
					ptr++;
				}
				ien = null;
				result.Append(")");
				return result.ToString();
			}
			return "";
		}

		/// <summary>
		/// Appends a whole entry, creating the session list first if needed.
		/// </summary>
		public static void AddToTheCurrentList(AbEntry entry)
		{
			if (CurrentKeyList == null)
				CurrentKeyList = new ArrayList();
			CurrentKeyList.Add(entry);
		}

		/// <summary>
		/// Appends just the entry's key, for the keys-only form of the list.
		/// </summary>
		public static void AddToTheCurrentListAsKeysOnly(Valraria.Data.AbEntry entry)
		{
			if (CurrentKeyList == null)
				CurrentKeyList = new ArrayList();
			
			CurrentKeyList.Add(entry.Key);
		}

		/// <summary>
		/// Removes the first entry whose Key compares equal to entry_key and returns at once, so
		/// duplicate entries after it stay. When no list exists, an empty one is created first.
		/// SearchString then returns "LIST()" instead of "".
		/// </summary>
		public static void RemoveFromTheList(String entry_key)
		{
			if (CurrentKeyList == null)
				CurrentKeyList = new ArrayList();
		
			AbEntry e; 
			for(int j=0;j<CurrentKeyList.Count;j++)
			{
				e = (AbEntry)CurrentKeyList[j];
				// String.CompareTo uses a culture-sensitive comparison, so equality here follows
				// the current culture's rules.
				if (e.Key.CompareTo(entry_key)==0) 
				{ 
					CurrentKeyList.Remove(e);   
					e = null;
					return;
				}
				e = null;
			}
		}

		/// <summary>
		/// The keys-only version returns immediately when no list exists, without creating one.
		/// </summary>
		public static void RemoveFromTheListAsKeysOnly(String entry_key)
		{
			if (CurrentKeyList == null)
				return;
		
			String e; 
			for(int j=0;j<CurrentKeyList.Count;j++)
			{
				e = (String)CurrentKeyList[j];
				if (e.CompareTo(entry_key) == 0) 
				{ 
					CurrentKeyList.Remove(e);   
					e = null;
					return;
				}
				e = null;
			}
		}

		/// <summary>
		/// Reads the address book grid keys from the "_ab_searchstring" session entry. The opp
		/// section maps to "_opp_searchstring", the same key as OpportuntyCustomSearchString.
		/// </summary>
		public static System.Collections.ArrayList GetArrayListOfAddressBookKeys( System.Web.SessionState.HttpSessionState Session )
		{
			return GetArrayListOfGridKeys( Session, "ab" );
		}

		public static System.Collections.ArrayList GetArrayListOfCSCaseKeys( System.Web.SessionState.HttpSessionState Session )
		{
			return GetArrayListOfGridKeys( Session, "cs" );
		}

		public static System.Collections.ArrayList GetArrayListOfOpportunityKeys( System.Web.SessionState.HttpSessionState Session )
		{
			return GetArrayListOfGridKeys( Session, "opp" );
		}

		/// <summary>
		/// Parses a "LIST(...)" session string back into an ArrayList of key strings.
		/// </summary>
		private static System.Collections.ArrayList GetArrayListOfGridKeys(System.Web.SessionState.HttpSessionState Session, string sSection)
		{
			System.Collections.ArrayList rslt = new ArrayList();
			try
			{
				// A missing session entry makes ToString throw. The catch below turns that into an
				// empty list.
				string qs = Session["_"+sSection+"_searchstring"].ToString();

				// Requires the prefix and the closing bracket, and a length over 6, meaning at
				// least one character between "LIST(" and ")".
				if (qs.StartsWith("LIST(") && qs.EndsWith(")") && 6<qs.Length)
				{
					// Skips the five-character prefix and drops the last character. Example:
					// "LIST(A,,B)" yields "A,,B", which splits into "A", "", "B".
					string[] AbList = qs.Substring(5,qs.Length-6).Split(",".ToCharArray());
					foreach (string abKey in AbList)
					{
						// Empty pieces are discarded, so the example above returns just A and B.
						if (0<abKey.Length)
							rslt.Add(abKey);
					}
				}
			}
			catch (Exception)
			{}
			return rslt;
		}


		/// <summary>
		/// Registers an alert as a startup script under the key "alert_msg". A second registration
		/// with the same page type and key in one request is ignored, so only the first alert
		/// appears. CR-LF pairs are removed and double quotes are backslash-escaped so the message
		/// fits inside the JavaScript string literal.
		/// </summary>
		public static void Alert(System.Web.UI.Page page, string msg)
		{
			page.ClientScript.RegisterStartupScript(page.GetType(), "alert_msg", 
				ScriptEnclose("alert(\"" + msg.Replace("\r\n","").Replace("\"","\\\"") + "\");") );
		}

		/// <summary>
		/// Uses the same "alert_msg" key as Alert, so whichever of the two registers first in a
		/// request is the one that runs. The script tag carries the defer attribute.
		/// </summary>
		public static void AlertDefer(System.Web.UI.Page page, string msg)
		{
			page.ClientScript.RegisterStartupScript(page.GetType(), "alert_msg", 
				ScriptDeferredEnclose("alert(\"" + msg.Replace("\r\n","").Replace("\"","\\\"") + "\");") );
		}

		/// <summary>
		/// Adds the script as a literal control at the end of the page's controls rather than
		/// registering it. It is therefore not deduplicated by key, and it closes the window after
		/// the alert.
		/// </summary>
		public static void AlertAndClose(System.Web.UI.Page page, string msg)
		{
			page.Controls.Add(new System.Web.UI.LiteralControl(
				ScriptDeferredEnclose("alert(\"" + msg.Replace("\r\n","").Replace("\"","\\\"") + "\"); window.close(); ")));
		}

		public static string ScriptEnclose(string script)
		{
			return "<script language='javascript'>" + script + "</script>";
		}

		public static string ScriptDeferredEnclose(string script)
		{
			return "<script defer language='javascript'>" + script + "</script>";
		}

		/// <summary>
		/// Returns the absolute path of a per-session temp folder, creating it on the first call.
		/// Example: physical path "C:\\site\\" and session id "abc" give "C:\\site\\Temp\\abc\\".
		/// The relative part is cached in session, so later calls skip directory creation. The
		/// first call also records the physical path under ApplicationPath.
		/// </summary>
		public static string GetTempFolder(HttpSessionState Session, System.Web.UI.Page page)
		{
			string appPath = page.Request.PhysicalApplicationPath;
			
			string Folder="";

			if (Session[SessionVars.ApplicationPath] == null)
				Session[SessionVars.ApplicationPath] = appPath;

			if (Session["TempFolder"]==null)
			{
				System.IO.DirectoryInfo parent = new DirectoryInfo(appPath);
				Folder = "Temp\\" + Session.SessionID + "\\";
				// CreateSubdirectory creates the intermediate Temp folder as well, and does not
				// fail if the folder already exists.
				parent.CreateSubdirectory( Folder );
				Session["TempFolder"] = Folder;
			}
			else
			{
				Folder = Session["TempFolder"].ToString();
			}
			return (appPath + Folder);
		}

		#endregion

		#region Show Admin Sections
		/// <summary>
		/// These checks cast the LoggedInUser session entry, so they require a logged-in user. A
		/// missing entry causes a NullReferenceException.
		/// </summary>
		public static bool IsUdfReadAccessDenied(System.Web.SessionState.HttpSessionState Session)
		{
			return !((User)Session[SessionVars.LoggedInUser]).Rights.SetupUdfRead.Value;
		}

		public static bool IsUserGroupReadAccessDenied(System.Web.SessionState.HttpSessionState Session)
		{
			return !((User)Session[SessionVars.LoggedInUser]).Rights.UserRead.Value;
		}
	
		/// <summary>
		/// Every ShowPreferences_ method except KeyFields reduces to the Administrator right.
		/// </summary>
		public static bool ShowPreferences_AddressBook(System.Web.SessionState.HttpSessionState Session)
		{
			return ((User)Session[SessionVars.LoggedInUser]).Rights.Administrator.Value;
		}
	
		public static bool ShowPreferences_Opportunities(System.Web.SessionState.HttpSessionState Session)
		{
			return ((User)Session[SessionVars.LoggedInUser]).Rights.Administrator.Value;
		}
	
		public static bool ShowPreferences_Camapigns (System.Web.SessionState.HttpSessionState Session)
		{
			return ((User)Session[SessionVars.LoggedInUser]).Rights.Administrator.Value;
		}
	
		public static bool ShowPreferences_CustomerService(System.Web.SessionState.HttpSessionState Session)
		{
			return ((User)Session[SessionVars.LoggedInUser]).Rights.Administrator.Value;
		}
	
		/// <summary>
		/// Key field preferences depend on AllowModifyKeyFields instead of Administrator.
		/// </summary>
		public static bool ShowPreferences_KeyFields(System.Web.SessionState.HttpSessionState Session)
		{
			return ((User)Session[SessionVars.LoggedInUser]).Rights.AllowModifyKeyFields.Value;
		}
	
		public static bool ShowPreferences_SystemFields(System.Web.SessionState.HttpSessionState Session)
		{
			return ((User)Session[SessionVars.LoggedInUser]).Rights.Administrator.Value;
		}
	
		public static bool ShowPreferences_MandatoryFields(System.Web.SessionState.HttpSessionState Session)
		{
			return ((User)Session[SessionVars.LoggedInUser]).Rights.Administrator.Value;
		}
	
		public static bool ShowPreferences_LocationResources(System.Web.SessionState.HttpSessionState Session)
		{
			return ((User)Session[SessionVars.LoggedInUser]).Rights.Administrator.Value;
		}

		public static bool ShowPreferences_SystemOptions(System.Web.SessionState.HttpSessionState Session)
		{
			return ((User)Session[SessionVars.LoggedInUser]).Rights.Administrator.Value;
		}
	
		public static bool ShowPreferences_Auditing(System.Web.SessionState.HttpSessionState Session)
		{
			return ((User)Session[SessionVars.LoggedInUser]).Rights.Administrator.Value;
		}
	

		public static bool ShowPreferences_Security(System.Web.SessionState.HttpSessionState Session)
		{
			return ((User)Session[SessionVars.LoggedInUser]).Rights.Administrator.Value;
		}

		/// <summary>
		/// True exactly when at least one ShowPreferences_ method would be true, because those
		/// methods test only Administrator or AllowModifyKeyFields.
		/// </summary>
		public static bool ShowAnyPreferences(System.Web.SessionState.HttpSessionState Session)
		{ 
			User oLoggedInUser = (Valraria.Data.User)Session[SessionVars.LoggedInUser];
			return 	oLoggedInUser.Rights.Administrator.Value ||
					oLoggedInUser.Rights.AllowModifyKeyFields.Value;
		}
		#endregion

		#region Meta Data (minat verson)
	
		/// <summary>
		/// Caches the address book name under "address_book_name". Only the first call per session
		/// asks AbMaster.
		/// </summary>
		public static String GetAddressBookName(System.Web.SessionState.HttpSessionState Session)
		{
			String nameStr="";
			if (Session["address_book_name"]!=null)
			{
				nameStr = Session["address_book_name"].ToString();
			}
			else
			{
				nameStr = Valraria.Web.ValrariaSession.AbMaster.GetCurrentAddressBookName();
				Session["address_book_name"] = nameStr;
			}
			return nameStr;
		}

		/// <summary>
		/// Returns whatever is stored under CurrentAddressBookName, or "" when it is unset. It
		/// never looks the name up.
		/// </summary>
		public static String GetAddressBookWSName(System.Web.SessionState.HttpSessionState Session)
		{
			String nameStr="";
			if (Session[SessionVars.CurrentAddressBookName]!=null)
			{
				nameStr = Session[SessionVars.CurrentAddressBookName].ToString();
			}
			return nameStr;
		}
		#endregion

		#region NYW UI Settings
		
		/// <summary>
		/// When nothing is stored, the default 2 is written to session so that later reads return
		/// the same value.
		/// </summary>
		public static int GetPreviouslySelectedMCLItemIndex(System.Web.SessionState.HttpSessionState Session)
		{ 
			if (Session[PreviouslySelectedMCLItemIndexSessionTag] != null)
			{
				return Convert.ToInt32(Session[PreviouslySelectedMCLItemIndexSessionTag]);
			}
			else
			{ 
				SetPreviouslySelectedMCLItemIndex(Session, 2);
				return 2;
			}
		}

		public static void SetPreviouslySelectedMCLItemIndex(System.Web.SessionState.HttpSessionState Session, int Value)
		{ 
			Session[PreviouslySelectedMCLItemIndexSessionTag] = Value ;
		}
		#endregion
	}

	/// <summary>
	/// A typed wrapper over session entries for the dynamic filter settings. Either constructor
	/// binds the instance to one session object. The setters use Session.Add, which replaces an
	/// existing entry with the same key.
	/// </summary>
	public class Storage
	{
		private System.Web.SessionState.HttpSessionState Session;

		#region Session Keys for DynamicFiltering
		private const string hotlistCustomRangeStart_sessionid		= "hotlistCustomRangeStart_sessionId";
		private const string hotlistCustomRangeEnd_sessionid		= "hotlistCustomRangeEnd_sessionId";
		private const string activityDateRangeFilter_sessionid	    = "activityDateRangeFilter_sessionId";
		private const string activityOwnerFilter_sessionid			= "activityOwnerFilter_sessionId";
		private const string activityShowDone_sessionid = "activityShowDone_sessionId";
		#endregion

		public Storage(System.Web.SessionState.HttpSessionState session)
		{
			Session = session;
		}

		public Storage(System.Web.UI.Page page)
		{
			Session = page.Session;
		}
		
		#region Dynamic Filtering Keys
		/// <summary>
		/// String getters return null when the entry is absent or is not a string.
		/// </summary>
		public string HotlistCustomRangeStart	
		{
			get { return Session[hotlistCustomRangeStart_sessionid] as string;}
			set { Session.Add(hotlistCustomRangeStart_sessionid, value); }
		}

		public string HotlistCustomRangeEnd
		{
			get { return Session[hotlistCustomRangeEnd_sessionid] as string;}
			set { Session.Add(hotlistCustomRangeEnd_sessionid, value); }
		}
	
		public string ActivityDateRangeFilter
		{
			get { return Session[activityDateRangeFilter_sessionid] as string;}
			set { Session.Add(activityDateRangeFilter_sessionid, value); }
		}

		public string ActivityOwnerFilter
		{
			get { return Session[activityOwnerFilter_sessionid] as string;}
			set { Session.Add(activityOwnerFilter_sessionid, value); }
		}

		/// <summary>
		/// An absent entry reads as false. Otherwise the stored value goes through
		/// Convert.ToBoolean.
		/// </summary>
		public bool ActivityShowDone
		{
			get 
			{ 
				return Session[activityShowDone_sessionid] == null ? 
					false : Convert.ToBoolean(Session[activityShowDone_sessionid]);
			}
			set { Session.Add(activityShowDone_sessionid, value); }
		}
		#endregion
	}

	/// <summary>
	/// Collects UDF states in a session list with Store, replays them in the order they were stored
	/// with Rollback, and discards them with Clear. Rollback leaves the list in session, so Clear
	/// must be called to stop the same states being replayed again.
	/// </summary>
	public class UdfRollback
	{
		private const string SESSION_VAR = "UdfsToRollback";
		public static void Store(System.Web.SessionState.HttpSessionState Session,
								 Valraria.Data.MxField udfField)
		{
			System.Collections.ArrayList aList;
			if (Session[SESSION_VAR] == null)
				aList = new System.Collections.ArrayList();
			else
				aList = (System.Collections.ArrayList)Session[SESSION_VAR];

			aList.Add( new UdfRollbackState( udfField ));

			// Putting the list under the key is what places a newly created list into session on
			// the first Store call.
			Session.Add(SESSION_VAR, aList );

		}
		public static void Clear(System.Web.SessionState.HttpSessionState Session)
		{
			if (Session[SESSION_VAR] != null)
				Session.Remove(SESSION_VAR);
		}

		public static void Rollback(System.Web.SessionState.HttpSessionState Session,
									Valraria.Data.UdfAccess eUdfAccess, string ParentKey)
		{
			if (Session[SESSION_VAR] == null)
				return;
			
			System.Collections.ArrayList aList = (System.Collections.ArrayList)Session[SESSION_VAR];
			for(int i=0; i < aList.Count; i++)
			{
				UdfRollbackState state = (UdfRollbackState)aList[i];

				// A state that holds no field goes to Delete, and any other state goes to Update,
				// both under the given ParentKey.
				if (state.oldValue == null)
					eUdfAccess.Delete(state.oldValue, ParentKey);
				else
					eUdfAccess.Update(state.oldValue, ParentKey );
			}
		}
	}


	/// <summary>
	/// Wraps the field object that was passed to UdfRollback.Store.
	/// </summary>
	public class UdfRollbackState
	{
		public MxField oldValue;
		public UdfRollbackState( MxField oldV )
		{
			oldValue=oldV;
		}
	}


	/// <summary>
	/// Serializable, which out-of-process session state requires for stored objects. The whole
	/// instance is kept in session under SessionID.
	/// </summary>
	[Serializable]
	public class MultiUserControlPreferences
	{
		public MUCPBoolSetting DoGrouping;
		public MUCPBoolSetting GroupByAllUsers;
		public MUCPBoolSetting GroupByDisabledUsers;
		public MUCPBoolSetting GroupByDepartments;
		public MUCPBoolSetting GroupByDivisions;
		public MUCPBoolSetting GroupBySecurityGroups;
		public MUCPBoolSetting GroupByTeams;

		private const string SessionID="__MultiUserControlPreferences";

		public MultiUserControlPreferences( System.Web.SessionState.HttpSessionState SessionObject )
		{
			// The instance is filled from HttpContext.Current.Session rather than from any stored
			// field of this object.
			Load();
		}
		/// <summary>
		/// When a saved instance exists, its setting objects are copied by reference, so this
		/// object and the saved one share the same MUCPBoolSetting instances. Otherwise the
		/// defaults are built and saved: every switch is on except GroupByDisabledUsers.
		/// </summary>
		public void Load()
		{
			if (System.Web.HttpContext.Current.Session[SessionID] != null)
			{
				MultiUserControlPreferences x = (MultiUserControlPreferences)System.Web.HttpContext.Current.Session[SessionID];
				this.DoGrouping			= x.DoGrouping;
				this.GroupByAllUsers	= x.GroupByAllUsers;
				this.GroupByDisabledUsers	= x.GroupByDisabledUsers;
				this.GroupByDepartments	= x.GroupByDepartments;
				this.GroupByDivisions	= x.GroupByDivisions;
				this.GroupBySecurityGroups	= x.GroupBySecurityGroups;
				this.GroupByTeams		= x.GroupByTeams;
			}
			else
			{
				this.DoGrouping			= new MUCPBoolSetting( "DisplayUsersByGroups", true );
				this.GroupByAllUsers	= new MUCPBoolSetting( "DisplayUsersByAllUsers", true );
				this.GroupByDisabledUsers	= new MUCPBoolSetting( "DisplayUsersByDisabled", false );
				this.GroupByDepartments	= new MUCPBoolSetting( "DisplayUsersByDep", true );
				this.GroupByDivisions	= new MUCPBoolSetting( "DisplayUsersByDiv", true );
				this.GroupBySecurityGroups	= new MUCPBoolSetting( "DisplayUsersBySecGroups", true );
				this.GroupByTeams		= new MUCPBoolSetting( "DisplayUsersByTeams", true );
				this.Save();
			}
		}

		/// <summary>
		/// Replaces the session entry with this instance. Later Load calls on other instances then
		/// take their settings from it.
		/// </summary>
		public void Save()
		{
			System.Web.HttpContext.Current.Session[SessionID] = this;
		}

	}
	/// <summary>
	/// One switch identified by a configuration key code. It is serializable so it can be stored
	/// inside MultiUserControlPreferences.
	/// </summary>
	[Serializable]
	public class MUCPBoolSetting
	{
		private string Code;
		public bool Value;

		public MUCPBoolSetting( string KeyCode, bool DefaultValue )
		{
			this.Value = DefaultValue;
			this.Code = KeyCode;
		}
		
		/// <summary>
		/// Applies a ConfigSetting only when its KeyCode matches this code without regard to case.
		/// The Value becomes true only for the string "YES" in any case. Example: code
		/// "displayusersbyteams" with value "Yes" sets the DisplayUsersByTeams switch to true. A
		/// non-matching setting leaves Value unchanged, so every setting can be offered to every
		/// switch.
		/// </summary>
		public void Load( Valraria.Data.ConfigSetting Setting )
		{
			if (Setting.KeyCode.Value.ToUpper() == this.Code.ToUpper())
			{
				this.Value = Setting.StringValue.Value.ToUpper()=="YES";
			}
		}
	}


}
