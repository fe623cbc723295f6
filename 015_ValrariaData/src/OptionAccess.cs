/*
 * Builds the contents of dropdown and search lists as OptionList objects. Each entry holds a
 * display text, a stored field value and an optional alternate sort value. ReadList and
 * ReadSearchList switch on a numeric option list id and call the Add... helpers, which read host
 * row sets created through m_pMaHost, resource strings with per-login overrides, or fixed values.
 * Most user and group lists then pass through FilterOptionsByUniverse; when the system security
 * flag is on, it keeps only keys in the universe of the logged-in or admin-selected user. The
 * sorted user list, the light user list, the universe keys and the cached UDF groups are held in
 * fields and filled on first use, so one instance can serve many reads within a login.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.Resources;

namespace Valraria.Data
{
   public class OptionAccess : MxAbAccess
   {
      /// <summary>
      /// Read only when m_bHasSelectedUser is also true. The universe filters then build the
      /// universe of this user instead of the logged-in user, and AddUsersAndGroupsWithOptions
      /// leaves this user out when asked to drop the selected user.
      /// </summary>
      private User m_pSelectedUser;                                  // The user selected by an administrator
      /// <summary>
      /// Meaningful only once m_bUniverseChecked is true. IsUserAndGroupUniverseRestricted reads
      /// the system Security value on the first call after that flag is cleared and stores the
      /// result here.
      /// </summary>
      private bool m_bUniverseRestricted;                            // Indicates if the user universe is restricted
      private bool m_bUniverseChecked;                               // Indicates if the user universe is checked
      /// <summary>
      /// Set by SetSelectedUserInAdmin and never cleared in this class. While it is true, the
      /// universe key list no longer starts with the requested user's own id.
      /// </summary>
      private bool m_bHasSelectedUser;                               // Indicates if there is a user selected by an administrator
      /// <summary>
      /// Holds MxKey strings in the order users, personal groups, other groups.
      /// ReadUserAndGroupUniverseKeyList builds it and reuses it for as long as
      /// m_sUniverseKeyUserId matches the requested user.
      /// </summary>
      private System.Collections.ArrayList m_aUniverseKeyList;       // Cached user and group universe keys
      private string m_sUniverseKeyUserId;                           // Id of the user whose universe is cached
      /// <summary>
      /// Filled once from UserAccess.ReadListLight("", 0) by whichever of GetAllUsersLight,
      /// AddHotlistAccessibleUserList or AddUsersWhoCanSeeHotlist runs first. Later calls reuse it
      /// unchanged for the lifetime of the instance.
      /// </summary>
      private UserList m_pUserListCache;                             // Cache the user list
      /// <summary>
      /// ArrayList of OptionListUser entries whose sUserKey is already set. GetSortedUserList fills
      /// it and SetSortedUserList may replace it. Every helper that walks users calls
      /// GetSortedUserList first when it is still null.
      /// </summary>
      private System.Collections.ArrayList m_aSortedUserList;        // Cache the list of users
      /// <summary>
      /// Keyed by UDF group type id. AddCachedUdfGroupOptions creates it on first use, and
      /// InitUdfGroupCache adds one empty list per group of a cache type so that a single read can
      /// fill them all.
      /// </summary>
      private System.Collections.Generic.Dictionary<int, OptionList> m_pUdfOptionCache; // Temporary cache for UDF 
                                                                     // dropdowns because reading detail defs is expensive

      /// <summary>
      /// EN: Create an instance of access object
      /// </summary>
      /// <param name="pMaHost"> EN: A pre-initialized Host object</param>
      /// <param name="sLoginString"> EN: A string containg
      /// user login credentials and a customer database name</param>
      public OptionAccess(BridaTix.IMaHost pMaHost, string sLoginString)
      {
         // Starts true. If InitAbFields or an assignment below throws, the finally block disposes
         // the base object before the exception leaves the constructor.
         bool mustDisposeDueToException = true;
         try
         {
            // The rest of the constructor runs only if this call returns normally; the host is
            // passed by ref.
            InitAbFields(ref pMaHost, sLoginString);

            // Member variables
            m_bUniverseRestricted = false;
            // The caches start empty. The first list that needs users, the universe or a UDF group
            // pays for one host read, and later lists of this instance reuse the result.
            m_bUniverseChecked = false;
            m_aUniverseKeyList = null;
            m_pUserListCache = null;
            m_aSortedUserList = null;
            m_pUdfOptionCache = null;
            // Cleared only after every step above has succeeded, so an instance whose constructor
            // completes is left for the caller to dispose.
            mustDisposeDueToException = false;
         }
         finally
         {
            if (mustDisposeDueToException)
               base.Dispose(true);
         }
      }

      /// <summary>
      /// EN: Releases resources held by this object
      /// </summary>
      private void ReleaseResources()
      {
      }

      #region ReadList

      /// <summary>
      /// EN: Read a drop down list from Option List Id, for new or saved record
      /// </summary>
      /// <param name="iOptionListId"> EN: An option list id</param>
      /// <param name="sFieldName"> EN: Its field name</param>
      /// <param name="sFieldValue"> EN: Its field value</param>
      /// <param name="iVariable"> EN: Some variable to help identify the option list. It is passed from the screen layout schema file.</param>
      /// <param name="bNewRecord"> EN: True for a new record, false otherwise</param>
      /// <param name="bShowDisabledUser"> EN: Have disabled users be shown in the list</param>
      /// <returns> EN: A populated Optionlist object</returns>
      public OptionList ReadList(int iOptionListId, string sFieldName, string sFieldValue, int iVariable, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bNewRecord, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bShowDisabledUser)
      {
         OptionList pList = null;
         pList = new OptionList();

         // Every case fills pList in place except 82054, which replaces it with a new list. An id
         // without a case throws MxOptionListDefinedException, which carries the field name.
         switch (iOptionListId)
         {
            // The order matters. The everyone entry and the record's current owner go in first,
            // then the logged-in user and their groups. Only after that are disabled users and
            // out-of-universe entries removed, and the current value survives the universe step
            // because it is passed as aCurrentUserId.
            case 82001:
            {
               // Fetched only for the rights check that decides whether the user's own groups are
               // offered.
               User pThisUser = GetLoggedInUser(m_sLoginString);
               // When sFieldValue is not empty, the everyone entry is added only for users with
               // AllowPublicEntries. For an empty value the result depends on bNewRecord, as
               // traced in AddUsersAndGroupsOptions.
               AddUsersAndGroupsOptions(pList, iOptionListId, sFieldValue, bNewRecord);
               // Adds sFieldValue itself, resolved to a user name, a bracketed group name or a
               // deleted-object label. Nothing is added if the value is empty or already listed.
               // bNewRecord becomes the group-membership check flag.
               AddUserOption(pList, iOptionListId, sFieldValue, bNewRecord);
               if (pThisUser.Rights.AllowPrivateEntries.Value)
               {
                  // The logged-in user's own entry is added first if it is missing. Passing true
                  // for bIncludeInactive makes the group names appear in brackets.
                  AddGroupOptions(pList, iOptionListId, false, true);
               }
               if (!bShowDisabledUser)
               {
                  // Matches against the keys of the cached sorted users, so entries whose value is
                  // a group key or the empty everyone value always remain.
                  RemoveDisabledUserOptions(ref pList);
               }
               // Unlike ApplyUniverseFilter, this keeps sFieldValue even when it lies outside the
               // universe, so a saved record still shows its present owner.
               FilterOptionsByUniverse(ref pList, sFieldValue);
               break;
            }

            case 82002:
               // Passing false also includes users who granted only read access. Every entry
               // carries this option list id.
               AddCalendarAccessibleUsers(pList, iOptionListId, false); // list of persons
               ApplyUniverseFilter(ref pList);
               break;

            case 82003:
               // Compares the grants stored on the logged-in user with every cached user. When no
               // direct grant matches, it reads the groups of that user, one group read per
               // remaining user, so this list costs more than 82002.
               AddUsersWhoCanSeeCalendar(pList, iOptionListId, false); // list of persons
               ApplyUniverseFilter(ref pList);
               break;

            case 82004:
               // iVariable decides how many Note field entries appear; AddNoteOptions gives the
               // counts per filter type.
               AddNoteOptions(pList, iOptionListId, iVariable);
               break;

            case 82005:
               // iVariable 1 to 4 picks one detail group. Any other value yields only the leading
               // blank entry.
               AddFourWayDetailOptions(pList, iOptionListId, iVariable);
               break;

            case 82006:
               AddAdditionalDetailOptions(pList, iOptionListId);
               break;

            case 82007:
               // Leaves the list empty unless iVariable is 10, 11, 12 or 16; other values return
               // before anything is added.
               AddOppRatingOptions(pList, iOptionListId, iVariable);
               break;

            case 82008:
               AddOpportunityOptions(pList, iOptionListId);
               break;

            case 82009:
               AddCampaignStatusOptions(pList, iOptionListId);
               break;

            case 82011:
            {
               // Used only for its description texts. Its owner address book and user id are taken
               // from this login before GetHardCodedDescOf is called.
               AutomatedCampaign pAutoCampaign = new AutomatedCampaign();
               pAutoCampaign.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
               pAutoCampaign.OwnerAddressBookUserId = GetLoggedInUserId();

               // Four fixed entries in this order. Codes 15, 20, 30 and 10 give the display texts,
               // and looked-up strings give the stored values.
               AddOptionValue(pList, iOptionListId, pAutoCampaign.GetHardCodedDescOf(15), StringLookup.coe(71473));
               AddOptionValue(pList, iOptionListId, pAutoCampaign.GetHardCodedDescOf(20), StringLookup.coe(71476));
               AddOptionValue(pList, iOptionListId, pAutoCampaign.GetHardCodedDescOf(30), StringLookup.coe(71479));
               AddOptionValue(pList, iOptionListId, pAutoCampaign.GetHardCodedDescOf(10), StringLookup.coe(46756));
               break;
            }

            case 82012:
               AddCampaignTemplateOptions(pList, iOptionListId);
               break;

            case 82013:
               // A non-negative detail group id yields a leading blank entry, except on the
               // product and status lists, followed by the detail items stored by their Code_Id.
               AddCaseOptions(pList, iOptionListId, 60041);
               break;

            case 82014:
               AddCaseOptions(pList, iOptionListId, 60022);
               break;

            case 82015:
               AddCaseOptions(pList, iOptionListId, 60023);
               break;

            case 82016:
               AddCaseOptions(pList, iOptionListId, 60024);
               break;

            case 82017:
               AddCaseOptions(pList, iOptionListId, 60029);
               break;

            case 82018:
               AddCaseOptions(pList, iOptionListId, 60025);
               break;

            case 82019:
               AddCaseOptions(pList, iOptionListId, 60028);
               break;

            case 82020:
               AddCaseOptions(pList, iOptionListId, 60027);
               break;

            case 82021:
               // A negative id switches AddCaseOptions to three fixed entries with values 57900,
               // 57901 and 57902. Ids 82021 and 82022 therefore produce the same list.
               AddCaseOptions(pList, iOptionListId, -1);
               break;

            case 82022:
               AddCaseOptions(pList, iOptionListId, -1);
               break;

            case 82023:
               // 60026 is not one of the cached groups, so this reads the detail table directly
               // and stores each description as its own value.
               AddDetailDefOptionList(pList, iOptionListId, 60026, false, false);
               break;

            case 82024:
               // Both managers and representatives pass. The customer service flags on each cached
               // user are already false for users who cannot log in.
               AddCustomerServiceUsers(pList, iOptionListId, true, true);
               ApplyUniverseFilter(ref pList);
               break;

            case 82025:
               AddSalesUsers(pList, iOptionListId, true, true);
               ApplyUniverseFilter(ref pList);
               break;

            case 82026:
               // With bReference and bIgnoreDefaultInUse both true, there is a single query with
               // no max-value condition, and the values are Code_Id numbers rather than
               // descriptions.
               AddDetailDefOptionList(pList, iOptionListId, 60030, true, true);
               break;

            case 82027:
            {
               // The leading empty entry gives the dropdown a value that selects nothing; the
               // detail items follow it.
               string sSel = "";
               AddOptionValue(pList, iOptionListId, sSel, sSel);
               AddDetailDefOptionList(pList, iOptionListId, 60015, false, false);
               break;
            }

            case 82028:
            {
               // RSVP names 0 to 3 are shown. Their stored values are looked-up strings, not the
               // indexes.
               Appointment pAppointment = new Appointment();
               pAppointment.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
               pAppointment.OwnerAddressBookUserId = GetLoggedInUserId();

               AddOptionValue(pList, iOptionListId, pAppointment.GetRSVPName(0), StringLookup.coe(17500));
               AddOptionValue(pList, iOptionListId, pAppointment.GetRSVPName(1), StringLookup.coe(17502));
               AddOptionValue(pList, iOptionListId, pAppointment.GetRSVPName(2), StringLookup.coe(17504));
               AddOptionValue(pList, iOptionListId, pAppointment.GetRSVPName(3), StringLookup.coe(38055));
               break;
            }

            case 82029:
            {
               Appointment pAppointment = new Appointment();
               pAppointment.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
               pAppointment.OwnerAddressBookUserId = GetLoggedInUserId();

               // Response names 0 to 4, one more than the RSVP list. The first four stored values
               // are the same strings that case 82028 uses.
               AddOptionValue(pList, iOptionListId, pAppointment.GetResponseName(0), StringLookup.coe(17500));
               AddOptionValue(pList, iOptionListId, pAppointment.GetResponseName(1), StringLookup.coe(17502));
               AddOptionValue(pList, iOptionListId, pAppointment.GetResponseName(2), StringLookup.coe(17504));
               AddOptionValue(pList, iOptionListId, pAppointment.GetResponseName(3), StringLookup.coe(38055));
               AddOptionValue(pList, iOptionListId, pAppointment.GetResponseName(4), StringLookup.coe(38057));
               break;
            }

            case 82030:
               // This helper takes no id and tags its entries with OPTIONLIST_ART_STATUS instead
               // of iOptionListId.
               AddArticleStatusOptions(pList);
               break;

            case 82031:
               AddDocumentExtensionOptions(pList, iOptionListId);
               break;

            case 82032:
               // Status/Group
               AddUsersAndGroupsOptions(pList, iOptionListId, sFieldValue, bNewRecord);
               // Adds every user except the two looked-up ids, keyed by MxKey, then every group
               // under its plain name. The logged-in user stays because bIncludeSelectedUser is
               // true. ApplyUniverseFilter then drops out-of-universe keys, including the record's
               // current value.
               AddUsersAndGroupsWithOptions(pList, iOptionListId, true, true, false, true, false);
               ApplyUniverseFilter(ref pList);
               break;

            case 82033:
            {
               // Fourteen status codes in a fixed order. Each stored value is the code as text, so
               // status 99 is stored as "99" and shown as StatusCodeToString(99).
               AddOptionValue(pList, iOptionListId, CampaignAccount.StatusCodeToString(1), System.Convert.ToString(1));
               AddOptionValue(pList, iOptionListId, CampaignAccount.StatusCodeToString(2), System.Convert.ToString(2));
               AddOptionValue(pList, iOptionListId, CampaignAccount.StatusCodeToString(3), System.Convert.ToString(3));
               AddOptionValue(pList, iOptionListId, CampaignAccount.StatusCodeToString(4), System.Convert.ToString(4));
               AddOptionValue(pList, iOptionListId, CampaignAccount.StatusCodeToString(5), System.Convert.ToString(5));
               AddOptionValue(pList, iOptionListId, CampaignAccount.StatusCodeToString(6), System.Convert.ToString(6));
               AddOptionValue(pList, iOptionListId, CampaignAccount.StatusCodeToString(7), System.Convert.ToString(7));
               AddOptionValue(pList, iOptionListId, CampaignAccount.StatusCodeToString(99), System.Convert.ToString(99));
               AddOptionValue(pList, iOptionListId, CampaignAccount.StatusCodeToString(101), System.Convert.ToString(101));
               AddOptionValue(pList, iOptionListId, CampaignAccount.StatusCodeToString(102), System.Convert.ToString(102));
               AddOptionValue(pList, iOptionListId, CampaignAccount.StatusCodeToString(103), System.Convert.ToString(103));
               AddOptionValue(pList, iOptionListId, CampaignAccount.StatusCodeToString(104), System.Convert.ToString(104));
               AddOptionValue(pList, iOptionListId, CampaignAccount.StatusCodeToString(105), System.Convert.ToString(105));
               AddOptionValue(pList, iOptionListId, CampaignAccount.StatusCodeToString(199), System.Convert.ToString(199));
               break;
            }

            case 82034:
               AddNewsItemOptions(pList, iOptionListId);
               break;

            case 82035:
               // Three fixed entries whose display texts and stored values both come from
               // looked-up strings.
               AddOptionValue(pList, iOptionListId, StringLookup.coe(71482), StringLookup.coe(17500));
               AddOptionValue(pList, iOptionListId, StringLookup.coe(71405), StringLookup.coe(17502));
               AddOptionValue(pList, iOptionListId, StringLookup.coe(71408), StringLookup.coe(17504));
               break;

            case 82036:
               // iVariable is used directly as the detail group id. If it names one of the eleven
               // cached groups, AddDetailDefOptionList takes the cached path.
               AddDetailDefOptionList(pList, iOptionListId, iVariable, false, false);
               break;

            case 82037:
               AddOptionValue(pList, iOptionListId, StringLookup.coe(7043), StringLookup.coe(17500));
               AddOptionValue(pList, iOptionListId, StringLookup.coe(1049), StringLookup.coe(17502));
               AddOptionValue(pList, iOptionListId, StringLookup.coe(1080), StringLookup.coe(17504));
               break;

            case 82038:
               // Users only, by key, with no groups and without the two looked-up ids. The current
               // value is added after them if it is not already a listed user.
               AddUsersAndGroupsWithOptions(pList, iOptionListId, true, false, false, true, false);
               AddUserOption(pList, iOptionListId, sFieldValue, bNewRecord);
               if (!bShowDisabledUser)
               {
                  RemoveDisabledUserOptions(ref pList);
               }
               ApplyUniverseFilter(ref pList);
               break;

            case 82039:
               // This group and those of the following cases up to 82049 are cached. The first
               // read of any of them loads all eleven groups in two queries, and later ones copy
               // from m_pUdfOptionCache.
               AddDetailDefOptionList(pList, iOptionListId, 60005, false, false);
               break;

            case 82040:
               AddDetailDefOptionList(pList, iOptionListId, 60006, false, false);
               break;

            case 82041:
               AddDetailDefOptionList(pList, iOptionListId, 60007, false, false);
               break;

            case 82042:
               AddDetailDefOptionList(pList, iOptionListId, 60008, false, false);
               break;

            case 82043:
               AddDetailDefOptionList(pList, iOptionListId, 60009, false, false);
               break;

            case 82044:
               AddDetailDefOptionList(pList, iOptionListId, 60010, false, false);
               break;

            case 82045:
               AddDetailDefOptionList(pList, iOptionListId, 60032, false, false);
               break;

            case 82046:
               AddDetailDefOptionList(pList, iOptionListId, 60011, false, false);
               break;

            case 82047:
               AddDetailDefOptionList(pList, iOptionListId, 60012, false, false);
               break;

            case 82048:
               AddDetailDefOptionList(pList, iOptionListId, 60014, false, false);
               break;

            case 82049:
               AddDetailDefOptionList(pList, iOptionListId, 60001, false, false);
               break;

            case 82050:
               // The stored values are High_Rate numbers of rating type 9, not rating ids.
               AddOppRateHighOptions(pList, iOptionListId);
               break;

            case 82051:
               AddDetailDefOptionList(pList, iOptionListId, 60044, false, false);
               break;

            // Strategies
            case 82052:
               // iVariable chooses the Step_Count filter in AddStrategyOptions: 1, 2, 3 or no step
               // condition.
               AddStrategyOptions(pList, iOptionListId, iVariable);
               break;

            case 82053:
               // Same shape as 82001, except that every user and group is listed first with groups
               // in brackets, and the private-entries rights check is skipped.
               AddUsersAndGroupsOptions(pList, iOptionListId, sFieldValue, bNewRecord);
               AddUsersAndGroupsWithOptions(pList, iOptionListId, true, true, false, true, true);
               AddUserOption(pList, iOptionListId, sFieldValue, bNewRecord);
               if (!bShowDisabledUser)
               {
                  RemoveDisabledUserOptions(ref pList);
               }
               FilterOptionsByUniverse(ref pList, sFieldValue);
               break;

            case 82054:
               // Replaces pList with a new list whose first entry is a fixed blank sales-team key.
               // With the security filter off, every option OpportunityAccess returns is copied.
               pList = ReadOpportunityOptions(iOptionListId, false);
               break;

            case 82055:
               AddCurrencyOptions(pList, iOptionListId);
               break;

            case 82056:
               AddResourceLabelOptions(pList, iOptionListId);
               break;

            case 82057:
               // iVariable 1 to 5 picks one detail group; any other value leaves only the blank
               // entry.
               AddFiveWayDetailOptions(pList, iOptionListId, iVariable);
               break;

            case 82058:
               AddTerritoryOptions(pList, iOptionListId);
               break;

            case 82059:
               AddLocalizedOptions(pList, iOptionListId);
               break;

            case 82060:
               // Same selection as 82025: sales managers and representatives who can log in,
               // followed by the universe filter.
               AddSalesUsers(pList, iOptionListId, true, true);
               ApplyUniverseFilter(ref pList);
               break;

            case 82061:
            {
               // Resources come from the assembly that holds Note. LookupStringOrResource checks
               // this login's shared-string collection first.
               ResourceManager pResManager = new ResourceManager(StringLookup.coe(30809), Assembly.GetAssembly(typeof(Note)));
               NameValueCollection pSaveAsDlgSettings = MxAbObject.GetCustomizedSharedStrings(MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString), GetLoggedInUserId());

               // The first entry stores an empty value.
               AddOptionValue(pList, iOptionListId, LookupStringOrResource(pResManager, pSaveAsDlgSettings, StringLookup.coe(71412)), "");

               // The second entry stores a user-type MxKey built around the same looked-up value
               // that the universe filters always let through, so the filter below keeps it.
               MxKey pMxKey = new MxKey();
               pMxKey.ObjectName = StringLookup.coe(23504);
               pMxKey.Value = StringLookup.coe(24551);
               AddOptionValue(pList, iOptionListId, LookupStringOrResource(pResManager, pSaveAsDlgSettings, StringLookup.coe(71298)), pMxKey.ToString());

               // Special ids are included, but bIncludeSelectedUser is false. That leaves out the
               // logged-in user, or the admin-selected user when there is one. Group names are
               // bracketed.
               AddUsersAndGroupsWithOptions(pList, iOptionListId, true, true, true, false, true);
               ApplyUniverseFilter(ref pList);
               break;
            }

            case 82062:
            {
               ResourceManager pResManager = new ResourceManager(StringLookup.coe(30809), Assembly.GetAssembly(typeof(Note)));
               NameValueCollection pSaveAsDlgSettings = MxAbObject.GetCustomizedSharedStrings(MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString), GetLoggedInUserId());

               AddOptionValue(pList, iOptionListId, LookupStringOrResource(pResManager, pSaveAsDlgSettings, StringLookup.coe(71412)), "");
               // Here the second entry stores User.UserAllKey instead of a built key, and the
               // logged-in user stays in the list because bIncludeSelectedUser is true.
               AddOptionValue(pList, iOptionListId, LookupStringOrResource(pResManager, pSaveAsDlgSettings, StringLookup.coe(71298)), User.UserAllKey);

               AddUsersAndGroupsWithOptions(pList, iOptionListId, true, true, true, true, true);
               ApplyUniverseFilter(ref pList);
               break;
            }

            case 82063:
            {
               ResourceManager pResManager = new ResourceManager(StringLookup.coe(30809), Assembly.GetAssembly(typeof(Note)));
               NameValueCollection pSaveAsDlgSettings = MxAbObject.GetCustomizedSharedStrings(MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString), GetLoggedInUserId());

               // Eight fixed entries. Their labels may be overridden per login, and their stored
               // values are looked-up strings.
               AddOptionValue(pList, iOptionListId, LookupStringOrResource(pResManager, pSaveAsDlgSettings, StringLookup.coe(71412)), "");
               AddOptionValue(pList, iOptionListId, LookupStringOrResource(pResManager, pSaveAsDlgSettings, StringLookup.coe(71317)), StringLookup.coe(17502));
               AddOptionValue(pList, iOptionListId, LookupStringOrResource(pResManager, pSaveAsDlgSettings, StringLookup.coe(71353)), StringLookup.coe(17504));
               AddOptionValue(pList, iOptionListId, LookupStringOrResource(pResManager, pSaveAsDlgSettings, StringLookup.coe(71261)), StringLookup.coe(38055));
               AddOptionValue(pList, iOptionListId, LookupStringOrResource(pResManager, pSaveAsDlgSettings, StringLookup.coe(71170)), StringLookup.coe(38057));
               AddOptionValue(pList, iOptionListId, LookupStringOrResource(pResManager, pSaveAsDlgSettings, StringLookup.coe(71217)), StringLookup.coe(30823));
               AddOptionValue(pList, iOptionListId, LookupStringOrResource(pResManager, pSaveAsDlgSettings, StringLookup.coe(71132)), StringLookup.coe(92137));
               AddOptionValue(pList, iOptionListId, LookupStringOrResource(pResManager, pSaveAsDlgSettings, StringLookup.coe(71048)), StringLookup.coe(92139));
               break;
            }

            case 82064:
               AddDetailDefOptionList(pList, iOptionListId, 60003, false, false);
               break;

            case 82065:
               AddDetailDefOptionList(pList, iOptionListId, 60002, false, false);
               break;

            case 82066:
               // Every user except the two looked-up ids, stored by key, then the universe filter.
               // No groups are added.
               AddPlainUserOptions(pList, iOptionListId, false);
               ApplyUniverseFilter(ref pList);
               break;

            case 82067:
               // Like 82001, except that groups are added regardless of the user's rights and
               // disabled users are not removed.
               AddUsersAndGroupsOptions(pList, iOptionListId, sFieldValue, bNewRecord);
               AddUserOption(pList, iOptionListId, sFieldValue, bNewRecord);
               AddGroupOptions(pList, iOptionListId, false, true);
               FilterOptionsByUniverse(ref pList, sFieldValue);
               break;

            case 82068:
            {
               string sSel = "";
               AddOptionValue(pList, iOptionListId, sSel, sSel);
               AddDetailDefOptionList(pList, iOptionListId, 60004, false, false);
               break;
            }

            case 82069:
            {
               string sSel = "";
               AddOptionValue(pList, iOptionListId, sSel, sSel);
               // bReference true skips the cache and stores Code_Id values after the leading blank
               // entry.
               AddDetailDefOptionList(pList, iOptionListId, 60017, true, false);
               break;
            }

            case 82070:
               AddSalesProcessOptions(pList, iOptionListId);
               break;

            case 82071:
               AddSalesProcessStageOptions(pList, iOptionListId);
               break;

            default:
               // Carrying the field name lets a caller tell which field held the id that has no
               // case.
               throw new MxOptionListDefinedException(sFieldName);
         }

         return pList;
      }  // OptionList

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// EN: Read a dropdown list from Option List Id, for new or saved record
      /// </summary>
      /// <param name="iOptionListId"> EN: An option list id</param>
      /// <param name="sFieldName"> EN: Its field name</param>
      /// <param name="sFieldValue"> EN: Its field value</param>
      /// <param name="iVariable"> EN: Some variable to help identify the option list. It is passed from the screen layout schema file.</param>
      /// <param name="bNewRecord"> EN: True for a new record, false otherwise</param>
      /// <returns> EN: A populated Optionlist object</returns>
      public OptionList ReadList(int iOptionListId, string sFieldName, string sFieldValue, int iVariable, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bNewRecord)
      {
         // With this overload disabled users stay in the list.
         return ReadList(iOptionListId, sFieldName, sFieldValue, iVariable, bNewRecord, true);
      }

      /// <summary>
      /// EN: Read a drop down list from Option List Id.
      /// </summary>
      /// <param name="iOptionListId"> EN: An option list id</param>
      /// <param name="sFieldName"> EN: Its field name</param>
      /// <param name="sFieldValue"> EN: Its field value</param>
      /// <param name="iVariable"> EN: Some variable to help identify the option list. It is passed from
      /// the screen layout schema file.</param>
      /// <returns> EN: A populated Optionlist object</returns>
      public OptionList ReadList(int iOptionListId, string sFieldName, string sFieldValue, int iVariable)
      {
         // Reads as a saved record. Through the five-argument overload, bShowDisabledUser is true.
         return ReadList(iOptionListId, sFieldName, sFieldValue, iVariable, false);
      }

      /// <summary>
      /// EN: Read an option list from Id
      /// </summary>
      /// <param name="iOptionListId"> EN: An option list id</param>
      /// <returns> EN: A populated OptionList</returns>
      public OptionList ReadList(int iOptionListId)
      {
         // Unlike the four-argument overload, this one removes disabled users because it passes
         // false for bShowDisabledUser. The empty field value means no current owner is added.
         string sEmptyString = "";
         return ReadList(iOptionListId, sEmptyString, sEmptyString, 0, false, false);
      }

      /// <summary>
      /// EN: Read an Option List from field
      /// </summary>
      /// <param name="pField"> EN: An id label pair</param>
      /// <param name="bNewRecord"> EN: True for a new record, false otherwise</param>
      /// <returns></returns>
      public OptionList ReadList(MxField pField, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bNewRecord, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bShowDisabledUser)
      {
         // pField.ToString() supplies the current value, which the user and group lists keep
         // visible even outside the universe.
         int iOptionListVariable = pField.m_iOptionListVariable;
         return ReadList(pField.m_iOptionListId, pField.m_sFieldName, pField.ToString(), iOptionListVariable, bNewRecord, bShowDisabledUser);
      }

      /// <summary>
      /// EN: Read an Option List from field, for new or saved record.
      /// </summary>
      /// <param name="pField"> EN: An id label pair</param>
      /// <param name="bNewRecord"> EN: True for a new record, false otherwise</param>
      /// <returns></returns>
      public OptionList ReadList(MxField pField, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bNewRecord)
      {
         int iOptionListVariable = pField.m_iOptionListVariable;
         return ReadList(pField.m_iOptionListId, pField.m_sFieldName, pField.ToString(), iOptionListVariable, bNewRecord);
      }

      /// <summary>
      /// EN: Read an Option List from field
      /// </summary>
      /// <param name="pField"> EN: An id label pair</param>
      /// <returns></returns>
      public OptionList ReadList(MxField pField)
      {
         int iOptionListVariable = pField.m_iOptionListVariable;
         // Reads as a saved record. In lists that call AddUsersAndGroupsOptions with an empty
         // value, the everyone entry then appears regardless of rights.
         return ReadList(pField.m_iOptionListId, pField.m_sFieldName, pField.ToString(), iOptionListVariable, false);
      }

      /// <summary>
      /// EN: Read an Option List for search from field
      /// </summary>
      /// <param name="pField"></param>
      /// <returns></returns>
      public OptionList ReadSearchList(MxField pField, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bEncloseGroupNameWithBracket)
      {
         OptionList pList = null;

         pList = new OptionList();

         // Search lists never add a current-value entry and show the everyone entry only to users
         // with AllowPublicEntries. Ids without a case here fall back to ReadList as a new record.
         switch (pField.m_iOptionListId)
         {
            case 82001:
            {
               // The logged-in user's rights decide between the full user and group list and the
               // user's own groups.
               User pUser = GetLoggedInUser(m_sLoginString);
               AddPublicUserOption(pList, pField.m_iOptionListId);
               if (pUser.Rights.AllowModifyOtherUsersPrivateEntries.Value)
               {
                  // With the right to modify other users' private entries, every user except the
                  // two looked-up ids and every group is offered.
                  AddUsersAndGroupsWithOptions(pList, pField.m_iOptionListId, true, true, false, true, false);
                  ApplyUniverseFilter(ref pList);
               }
               else
               {
                  if (pUser.Rights.AllowPrivateEntries.Value)
                  {
                     // Otherwise the list holds only the user and the groups they belong to, and
                     // only when they hold the private-entries right.
                     AddGroupOptions(pList, pField.m_iOptionListId, false, false);
                  }
                  ApplyUniverseFilter(ref pList);
               }
               break;
            }

            case 82007:
               // Ratings of types 10, 11, 12 and 16 in one list. From the second type on, a rating
               // whose display text is already present is skipped.
               AddOppRatingOptionGroup(pList, pField.m_iOptionListId);
               break;

            case 82010:
               // OMS objects of types 17, 18 and 19, each batch preceded by its own blank entry.
               AddOmsObjectOptionPair(pList, pField.m_iOptionListId);
               break;

            case 82024:
            case 82025:
               // bIncludeGroups is false, so these lists hold users only, including the two
               // looked-up ids. The bracket flag has no effect here because no group is added.
               AddUsersAndGroupsWithOptions(pList, pField.m_iOptionListId, true, false, true, true, bEncloseGroupNameWithBracket);
               ApplyUniverseFilter(ref pList);
               break;

            // Status
            case 82030:
            {
               NameValueCollection pSaveAsDlgSettings;
               // Resolves the status names with this login's overrides. All four statuses are
               // offered, whereas AddArticleStatusOptions offers statuses 1 and 3 only to
               // approvers.
               string sSelectedUserId = GetLoggedInUserId();

               pSaveAsDlgSettings = MxAbObject.GetCustomizedSharedStrings(MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString), sSelectedUserId);

               AddOptionValue(pList, pField.m_iOptionListId, Article.GetStatusName(0, pSaveAsDlgSettings), StringLookup.coe(17500));
               AddOptionValue(pList, pField.m_iOptionListId, Article.GetStatusName(1, pSaveAsDlgSettings), StringLookup.coe(17502));
               AddOptionValue(pList, pField.m_iOptionListId, Article.GetStatusName(2, pSaveAsDlgSettings), StringLookup.coe(17504));
               AddOptionValue(pList, pField.m_iOptionListId, Article.GetStatusName(3, pSaveAsDlgSettings), StringLookup.coe(38055));
               break;
            }

            case 82038:
               AddUsersAndGroupsWithOptions(pList, pField.m_iOptionListId, true, false, true, true, bEncloseGroupNameWithBracket);
               ApplyUniverseFilter(ref pList);
               break;

            case 82052:
            {
               // The field's option list variable becomes the strategy select method, and
               // ReadStrategyOptions puts a blank strategy entry first.
               int iSelectMethod = pField.m_iOptionListVariable;
               pList = ReadStrategyOptions(pField.m_iOptionListId, iSelectMethod);
               break;
            }

            case 82053:
               // The everyone entry for administrators, then all users and groups, then the
               // universe filter with no value kept.
               AddPublicUserOption(pList, pField.m_iOptionListId);
               AddUsersAndGroupsWithOptions(pList, pField.m_iOptionListId, true, true, false, true, bEncloseGroupNameWithBracket);
               ApplyUniverseFilter(ref pList);
               break;

            // Restrict lists to users and groups in the logged in users universe
            case 82054:
               pList = ReadOpportunityOptions(pField.m_iOptionListId, true);
               break;

            default:
            {
               // Passes bNewRecord true. In lists that call AddUsersAndGroupsOptions with an empty
               // value, the everyone entry then depends on AllowPublicEntries.
               pList = ReadList(pField, true);
               break;
            }
         }

         return pList;
      }

      /// <summary>
      /// EN: Read an Option List for search from field
      /// </summary>
      /// <param name="pField"></param>
      /// <returns></returns>
      public OptionList ReadSearchList(MxField pField)
      {
         return ReadSearchList(pField, false);
      }

      /// <summary>
      /// EN: Get a list of users the logged in user is given specific access rights to. Watch out for memory requirements and time consumption.
      /// </summary>
      /// <param name="bModify"></param>
      /// <returns></returns>
      public OptionList GetUsersLoggedInUserCanSeeOrModifyCalendarOf([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bModify)
      {
         OptionList pOptions = null;
         pOptions = new OptionList();

         // Sharing
         AddCalendarAccessibleUsers(pOptions, 0, bModify); // list of persons
         // Entries carry option list id 0. bModify true keeps only users who granted modify
         // access, directly or through a group.
         ApplyUniverseFilter(ref pOptions);

         return pOptions;
      }

      /// <summary>
      /// EN: Get a list of users that is given specific access rights in respect to the logged in user. Watch out for memory requirements and time consumption.
      /// </summary>
      /// <param name="bModify"></param>
      /// <returns></returns>
      public OptionList GetUsersWhoCanSeeOrModifyCalendarOfLoggedInUser([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bModify)
      {
         OptionList pOptions = null;
         pOptions = new OptionList();

         // Sharing
         AddUsersWhoCanSeeCalendar(pOptions, 0, bModify); // list of persons
         // Lists the other users named in the logged-in user's own calendar grants, directly or
         // through one of their groups, plus the user themself.
         ApplyUniverseFilter(ref pOptions);

         return pOptions;
      }

      /// <summary>
      /// EN: Get a list of users the logged in user is given specific access rights to. Watch out for memory requirements and time consumption.
      /// </summary>
      /// <param name="bModify"></param>
      /// <returns></returns>
      public OptionList GetUsersLoggedInUserCanSeeOrModifyHotlistOf([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bModify)
      {
         OptionList pOptions = null;
         pOptions = new OptionList();

         // Sharing
         AddHotlistAccessibleUsers(pOptions, 0, bModify); // list of persons
         // Same grant rules as the calendar variant, read from the hotlist fields of the cached
         // sorted users.
         ApplyUniverseFilter(ref pOptions);

         return pOptions;
      }

      /// <summary>
      /// EN: Get a list of users that is given specific access rights in respect to the logged in user. Watch out for memory requirements and time consumption.
      /// </summary>
      /// <param name="bModify"></param>
      /// <returns></returns>
      public OptionList GetUsersWhoCanSeeOrModifyHotlistOfLoggedInUser([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bModify)
      {
         OptionList pOptions = null;
         pOptions = new OptionList();

         // Sharing
         AddUsersWhoCanSeeHotlist(pOptions, 0, bModify); // list of persons
         // Compares the logged-in user's hotlist grants with each cached light user's key. When no
         // direct grant matches, it reads that user's groups.
         ApplyUniverseFilter(ref pOptions);

         return pOptions;
      }

      /// <summary>
      /// EN: Get a list of users the logged in user is given specific access rights to. Watch out for memory requirements and time consumption.
      /// </summary>
      /// <param name="bModify"></param>
      /// <returns></returns>
      public UserList GetListOfUsersLoggedInUserCanSeeOrModifyHotlistOf([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bModify)
      {
         UserList pUsers = null;
         pUsers = new UserList();

         // Sharing
         AddHotlistAccessibleUserList(pUsers, bModify); // list of persons
         // Works on User objects from m_pUserListCache and compares the grants with keys, unlike
         // the OptionList variant, which compares raw ids.
         FilterUsersByUniverse(ref pUsers);

         return pUsers;
      }

      /// <summary>
      /// EN: Get a list of users the logged in user can opperate on. This list is restricted by the restricted user/group universe. The full user list is cached in memory.
      /// </summary>
      /// <returns></returns>
      public UserList GetAllUsersLight()
      {
         // The cache holds every light user. A copy is filtered, so the universe never shortens
         // the cache itself.
         if (m_pUserListCache == null)
         {
            UserAccess pUserAccess = new UserAccess(m_pMaHost, m_sLoginString);
            m_pUserListCache = pUserAccess.ReadListLight("", 0);
         }

         UserList pUsers = new UserList();
         for (int i = 0; i < m_pUserListCache.Count; i++)
         {
            pUsers.Add(m_pUserListCache[i]);
         }

         // Without a universe restriction the copy is returned whole.
         FilterUsersByUniverse(ref pUsers);
         return pUsers;
      }

      /// <summary>
      /// EN: For all "people-like" drop downs in one place. Filtered users will be those users witch have been given
      /// shared access or through groups
      /// </summary>
      /// <param name="bModify"></param>
      /// <returns></returns>
      public System.Collections.ArrayList GetArrayListOfUsersLoggedInUserCanSeeOrModifyHotlistOf([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bModify)
      {
         System.Collections.ArrayList pUsers = null;
         pUsers = new System.Collections.ArrayList();

         // Share list
         AddHotlistAccessibleUserKeys(pUsers, bModify);
         // The entries are the cached OptionListUser objects themselves, filtered by their
         // sUserKey. An entry with an empty key always passes.
         FilterUserKeysByUniverse(ref pUsers);

         return pUsers;
      }

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// EN: For all "people-like" drop downs in one place. Filtered users will be those users witch have been given
      /// shared access or through groups
      /// </summary>
      /// <param name="bModify"></param>
      /// <returns></returns>
      public System.Collections.ArrayList GetArrayListOfUsersLoggedInUserCanSeeOrModifyCalendarOf([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bModify)
      {
         System.Collections.ArrayList pUsers = null;
         pUsers = new System.Collections.ArrayList();

         // Share list
         AddCalendarAccessibleUserKeys(pUsers, bModify);
         // Same as the hotlist variant, but it reads the calendar grant fields of each cached
         // user.
         FilterUserKeysByUniverse(ref pUsers);

         return pUsers;
      }   // ArrayListOfUsersLoggedInUserCanSeeOrModifyCalendarOf

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// EN: A collection of UDF's for a specific object
      /// </summary>
      /// <param name="sObjectKey"> EN: Object key of the object such as sales process</param>
      /// <returns></returns>
      public OptionList ReadUdfNames(string sObjectKey)
      {
         OptionList pList = new OptionList();
         // The key's object name chooses which client-type filter AddDetailDefTree applies. A key
         // matching none of the four names gives an empty list. There is no catch here, so a
         // string the MxKey constructor rejects fails the call.
         MxKey pMxKey = new MxKey(sObjectKey);

         if (pMxKey.IsForObject(StringLookup.coe(19318)))
         {
            AddDetailDefTree(0, pList, 0, StringLookup.coe(19318), "", false);
         }
         else if (pMxKey.IsForObject(StringLookup.coe(19326)))
         {
            AddDetailDefTree(0, pList, 0, StringLookup.coe(19326), "", false);
         }
         else if (pMxKey.IsForObject(StringLookup.coe(19219)))
         {
            AddDetailDefTree(0, pList, 0, StringLookup.coe(19219), "", false);
         }
         else if (pMxKey.IsForObject(StringLookup.coe(19210)))
         {
            AddDetailDefTree(0, pList, 0, StringLookup.coe(19210), "", false);
         }

         return pList;
      }

      /// <summary>
      /// EN: A collection of UDF names
      /// </summary>
      /// <returns></returns>
      public OptionList ReadUdfNames()
      {
         OptionList pList = new OptionList();
         // Same as the first branch of the keyed overload: the tree for the object name whose
         // client types are the fixed set of fourteen values.
         AddDetailDefTree(0, pList, 0, StringLookup.coe(19318), "", false);
         return pList;
      }

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// EN: Reads the key field lists that belong to the same process as the given key field list.
      /// </summary>
      public OptionList ReadRelatedKeyFieldListList(string sKeyFieldListKey)
      {
         OptionList pList;
         int iSelect;

         pList = new OptionList();
         // The process id of the given key field list. If the list is not found this is 0, and the
         // query below then asks for process 0.
         iSelect = ReadKeyFieldListProcessId(sKeyFieldListKey);

         // The host object is released on every path out of this method, including both exception
         // paths below.
         BridaTix.IFavorites pFavorites = m_pMaHost.CreateObject(StringLookup.coe(90735), m_sLoginString) as BridaTix.IFavorites;
         try
         {
            pFavorites.Clear();
            // The outer sub-filter wraps the ownership conditions below. Data_Type 1 is set inside
            // it, as in ReadKeyFieldListProcessId.
            pFavorites.SubFilterStart(true, false);
            pFavorites.Data_Type = 1;

            User pThisUser = GetLoggedInUser(m_sLoginString);
            // Users who may modify others' private entries skip the ownership conditions and see
            // every key field list of the process.
            if (pThisUser.Rights.AllowModifyOtherUsersPrivateEntries.Value == false)
            {
               // Owner - search
               ArrayList aOwner = new ArrayList();
               // The user's own id comes first, then one InternalGroupId per group of the
               // logged-in user. Each becomes an Owner_Id condition in the nested sub-filter
               // beside Private = 0.
               aOwner.Add(pThisUser.UserId.ToString());

               // Shared groups - search
               GroupList pGroupList = GetGroupListForLoggedInUser(m_sLoginString);
               for (int i = 0; i < pGroupList.Count; i++)
               {
                  Group pGroup = pGroupList[i];
                  aOwner.Add(pGroup.InternalGroupId.ToString());
               }

               pFavorites.SubFilterStart(false, false);

               pFavorites.Private = 0;

               foreach (Object strOwnerId in aOwner)
                  pFavorites.Owner_Id = strOwnerId.ToString();

               pFavorites.SubFilterEnd();
            }

            // Closes the outer sub-filter. The process id is set after it, outside both
            // sub-filters.
            pFavorites.SubFilterEnd();

            pFavorites.Process_Id = iSelect;

            if (pFavorites.Select(0))
            {
               do
               {
                  // Rows related to 9999 are left out. 9999 is the owner code that
                  // ReadAllKeyFieldListLists asks for.
                  if (pFavorites.Related_To != 9999)
                  {
                     // Each option stores a key-field-list MxKey whose Value is the row's Type_Id,
                     // the form that KeyFieldListKeyToInt reads back.
                     MxKey pMxKey = new MxKey();
                     pMxKey.ObjectName = StringLookup.coe(91034);
                     pMxKey.Value = System.Convert.ToString(pFavorites.Type_Id);

                     AddOptionValue(pList, 0, pFavorites.Description, pMxKey.ToString());
                  }
               }
               while (pFavorites.GetNext());

               pFavorites.EndSelect();
            }
            else
            {
               // A failed Select with event code 2007 ends the read with an empty list. Any other
               // code releases the host object and throws with the host's description.
               int lErrorCode = pFavorites.GetLastEventCode();

               if (lErrorCode != 2007)
               {
                  MxAccess.ReleaseComObject(pFavorites);
                  throw new MxMaAccessReadException(pFavorites.GetLastEventDesc());
               }
            }
         }
         catch (System.Runtime.InteropServices.COMException exMaComException)
         {
            // Only COM exceptions are caught and wrapped. The MxMaAccessReadException thrown above
            // passes through unchanged.
            MxAccess.ReleaseComObject(pFavorites);
            throw new MxMaAccessComException(exMaComException.ToString());
         }
         MxAccess.ReleaseComObject(pFavorites);
         return pList;
      }

      /// <summary>
      /// EN: Convert the MXKEY of a record in the key field list to the ID
      /// </summary>
      /// <param name="sKeyFieldListKey"></param>
      /// <returns></returns>
      public int KeyFieldListKeyToInt(string sKeyFieldListKey)
      {
         // Any failure yields 0: an unparsable key, a key of another object type, or a Value that
         // is not an integer. A key-field-list key whose Value is "42" gives 42.
         int iResult = 0;
         try
         {
            MxKey pMxKey = new MxKey(sKeyFieldListKey);
            if (pMxKey.IsForObject(StringLookup.coe(91034)))
            {
               iResult = System.Convert.ToInt32(pMxKey.Value);
            }
         }
         catch (System.Exception)
         {
            iResult = 0;
         }
         return iResult;
      }

      /// <summary>
      /// EN: Convert the MXKEY of a record in the opportunity strategy to the ID
      /// </summary>
      /// <param name="sOpportunityStrategyKey"></param>
      /// <returns></returns>
      public int OpportunityStrategyKeyToInt(string sOpportunityStrategyKey)
      {
         int iResult = 0;
         try
         {
            // Same pattern as KeyFieldListKeyToInt, for strategy keys. The object name is the one
            // AddStrategyOptions uses when it builds its keys.
            MxKey pMxKey = new MxKey(sOpportunityStrategyKey);
            if (pMxKey.IsForObject(StringLookup.coe(15948)))
            {
               iResult = System.Convert.ToInt32(pMxKey.Value);
            }
         }
         catch (System.Exception)
         {
            iResult = 0;
         }
         return iResult;
      }

      /// <summary>
      /// EN: Convert the MXKEY of a record in the sales team to the ID
      /// </summary>
      /// <param name="sSalesTeamKey"></param>
      /// <returns></returns>
      public int SalesTeamKeyToInt(string sSalesTeamKey)
      {
         int iResult = 0;
         try
         {
            // Same pattern for sales team keys. ReadOpportunityOptions builds its blank entry with
            // this object name.
            MxKey pMxKey = new MxKey(sSalesTeamKey);
            if (pMxKey.IsForObject(StringLookup.coe(51691)))
            {
               iResult = System.Convert.ToInt32(pMxKey.Value);
            }
         }
         catch (System.Exception)
         {
            iResult = 0;
         }
         return iResult;
      }

      /// <summary>
      /// EN: Convert the MXKEY of a user or group to the user id which is really the same for all users and groups
      /// </summary>
      /// <param name="sGroupKey"></param>
      /// <returns></returns>
      public static string UserOrGroupKeyToId(string sGroupKey)
      {
         // Static. It accepts either the user or the group object name and upper-cases the value,
         // so a key with Value "ann" returns "ANN". Anything else returns an empty string.
         string sResult = "";
         try
         {
            MxKey pMxKey = new MxKey(sGroupKey);
            if (pMxKey.IsForObject(StringLookup.coe(23509)) || pMxKey.IsForObject(StringLookup.coe(23504)))
            {
               sResult = pMxKey.Value.ToUpper();
            }
         }
         catch (System.Exception)
         {
            sResult = "";
         }
         return sResult;
      }

      /// <summary>
      /// EN: Convert the MXKEY of a detail def item to the ID
      /// </summary>
      /// <param name="sUdfSetupTableItemKey"></param>
      /// <returns></returns>
      public int UdfSetupTableItemKeyToInt(string sUdfSetupTableItemKey)
      {
         int iResult = 0;
         try
         {
            // Reads Value2 of the key rather than Value, so only the second part of the key is
            // converted.
            MxKey pMxKey = new MxKey(sUdfSetupTableItemKey);
            if (pMxKey.IsForObject(StringLookup.coe(7456)))
            {
               iResult = System.Convert.ToInt32(pMxKey.Value2);
            }
         }
         catch (System.Exception)
         {
            iResult = 0;
         }
         return iResult;
      }

      /// <summary>
      /// EN: Convert the MXKEY of a sales team leader to the user id
      /// </summary>
      /// <param name="sSalesTeamLeaderKey"></param>
      /// <returns></returns>
      public string SalesTeamLeaderKeyToString(string sSalesTeamLeaderKey)
      {
         string sResult = "";
         try
         {
            // Accepts only the user object name and returns the value with its case unchanged,
            // unlike UserOrGroupKeyToId.
            MxKey pMxKey = new MxKey(sSalesTeamLeaderKey);
            if (pMxKey.IsForObject(StringLookup.coe(23504)))
            {
               sResult = pMxKey.Value;
            }
         }
         catch (System.Exception)
         {
            sResult = "";
         }
         return sResult;
      }

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// EN: Read a drop down list of all users and groups
      /// </summary>
      /// <param name="pField"> EN: field</param>
      /// <param name="bNewRecord"> EN: True for a new record, false otherwise</param>
      public OptionList ReadAllUsersAndGroups(MxField pField, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bNewRecord)
      {
         OptionList pList = null;

         pList = new OptionList();

         // Status/Group
         AddUsersAndGroupsOptions(pList, 0, pField.ToString(), bNewRecord);
         // Same content as ReadList case 82032, but every entry carries option list id 0.
         AddUsersAndGroupsWithOptions(pList, 0, true, true, false, true, false);
         ApplyUniverseFilter(ref pList);

         return pList;
      }

      /// <summary>
      /// Like ReadAllUsersAndGroups, except that the two looked-up ids are kept, group names are
      /// bracketed and disabled users are always removed.
      /// </summary>
      public OptionList ReadActionPlanUsersAndGroups(MxField pField, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bNewRecord)
      {
         OptionList pList = null;

         pList = new OptionList();

         // Status/Group
         AddUsersAndGroupsOptions(pList, 0, pField.ToString(), bNewRecord);
         AddUsersAndGroupsWithOptions(pList, 0, true, true, true, true, true);
         // Both this step and the universe filter only remove entries and each looks at one entry
         // at a time, so swapping the two steps would give the same result.
         RemoveDisabledUserOptions(ref pList);
         ApplyUniverseFilter(ref pList);

         return pList;
      }

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// EN: Read all key field list lists including inherited, regardless of what is being edited.
      /// </summary>
      /// <returns></returns>
      public OptionList ReadAllKeyFieldListLists()
      {
         // In ReadFavoriteRelatedOptions 9999 is neither -10 nor in 1 to 5, so only rows whose
         // Related_To equals 9999 are returned.
         return ReadFavoriteOptions(9999);
      }

      /// <summary>
      /// EN: Return a list of user and group keys in the universe of the user
      /// </summary>
      public ArrayList ReadUserAndGroupUniverseKeyList(User user)
      {
         // The universe is computed once per user and cached in m_aUniverseKeyList. Later
         // calls for the same user return that cached list.
         // SetUserAndGroupUniverseRestricted does not reset it, so only a new OptionAccess or a
         // different user builds it again.
         if (m_aUniverseKeyList == null || m_sUniverseKeyUserId != user.UserId.ToString())
         {
            BridaTix.IGroupMembers pGroupMembers = null;
            // Despite the names, the first list collects shared group ids and the second collects
            // member user ids; aUnknowUserIdList ends up holding the finished keys.
            ArrayList aRestrictedUserKeyList = new ArrayList();
            ArrayList aRestrictedUserIdList = new ArrayList();
            ArrayList aPersonalGroupIdList = new ArrayList();
            ArrayList aUnknowUserIdList = new ArrayList();
            string sOrigGroupId;

            // With no admin selection, the requested user's own id is the first universe member.
            // With one, that user appears only if a shared group lists them.
            if (!m_bHasSelectedUser)
               aRestrictedUserIdList.Add(user.UserId.ToString().ToUpper());

            // First read: every group membership row of the requested user.
            pGroupMembers = m_pMaHost.CreateObject(StringLookup.coe(57250), m_sLoginString) as BridaTix.IGroupMembers;
            try
            {
               pGroupMembers.Clear();
               pGroupMembers.User_Id = user.UserId.ToString();
               if (pGroupMembers.Select(0))
               {
                  do
                  {
                     // Upper-cased, so group ids that differ only in case count as one entry.
                     sOrigGroupId = pGroupMembers.Original_Group_Id.ToString().ToUpper();

                     // Rows whose Group_Id equals one of the nine looked-up strings go to
                     // aPersonalGroupIdList and contribute no members. Every other group counts as
                     // shared, and its members are read in the second pass.
                     if (0 != pGroupMembers.Group_Id.CompareTo(StringLookup.coe(71092))
                        && 0 != pGroupMembers.Group_Id.CompareTo(StringLookup.coe(71099))
                        && 0 != pGroupMembers.Group_Id.CompareTo(StringLookup.coe(70978))
                        && 0 != pGroupMembers.Group_Id.CompareTo(StringLookup.coe(70984))
                        && 0 != pGroupMembers.Group_Id.CompareTo(StringLookup.coe(70990))
                        && 0 != pGroupMembers.Group_Id.CompareTo(StringLookup.coe(70996))
                        && 0 != pGroupMembers.Group_Id.CompareTo(StringLookup.coe(71002))
                        && 0 != pGroupMembers.Group_Id.CompareTo(StringLookup.coe(71008))
                        && 0 != pGroupMembers.Group_Id.CompareTo(StringLookup.coe(71014)))
                     {
                        // Contains keeps each group once, even if the user has several membership
                        // rows for it.
                        if (!aRestrictedUserKeyList.Contains(sOrigGroupId))
                        {
                           aRestrictedUserKeyList.Add(sOrigGroupId);
                        }
                     }
                     else
                     {
                        if (!aPersonalGroupIdList.Contains(sOrigGroupId))
                        {
                           aPersonalGroupIdList.Add(sOrigGroupId);
                        }
                     }
                  } while (pGroupMembers.GetNext());
                  pGroupMembers.EndSelect();
               }
            }
            catch (System.Runtime.InteropServices.COMException)
            {
            }
            // The second read runs only when there are shared groups. Each shared group id becomes
            // one Original_Group_Id condition inside a sub-filter.
            if (aRestrictedUserKeyList.Count > 0)
            {
               try
               {
                  pGroupMembers.Clear();
                  pGroupMembers.SubFilterStart(false, false);
                  foreach (object groupId in aRestrictedUserKeyList)
                     pGroupMembers.Original_Group_Id = groupId.ToString();
                  pGroupMembers.SubFilterEnd();

                  if (pGroupMembers.Select(0))
                  {
                     do
                     {
                        // Every member of every shared group joins the universe once. The
                        // requested user's own id is skipped here if it was already added above.
                        string sUserId = pGroupMembers.User_Id.ToString().ToUpper();
                        if (!aRestrictedUserIdList.Contains(sUserId))
                        {
                           aRestrictedUserIdList.Add(sUserId);
                        }
                     } while (pGroupMembers.GetNext());
                     pGroupMembers.EndSelect();
                  }
               }
               catch (System.Runtime.InteropServices.COMException)
               {
               }
            }

            // Translate the strings into MxKeys for user or group
            foreach (object id in aRestrictedUserIdList)
            {
               // Example: user JOE with no admin selection, one shared group G1 whose members are
               // JOE and ANN, and no personal group. The result is user keys for JOE and ANN, then
               // a group key for G1.
               MxKey pKey = new MxKey();
               pKey.ObjectName = StringLookup.coe(23504);
               pKey.Value = id.ToString();
               aUnknowUserIdList.Add(pKey.ToString());
            }
            foreach (object id in aPersonalGroupIdList)
            {
               MxKey pKey = new MxKey();
               pKey.ObjectName = StringLookup.coe(23509);
               pKey.Value = id.ToString();
               aUnknowUserIdList.Add(pKey.ToString());
            }
            foreach (object id in aRestrictedUserKeyList)
            {
               MxKey pKey = new MxKey();
               pKey.ObjectName = StringLookup.coe(23509);
               pKey.Value = id.ToString();
               aUnknowUserIdList.Add(pKey.ToString());
            }

            // Reached even when a COM exception cut one of the reads short, so a partial universe
            // is cached just like a complete one.
            MxAccess.ReleaseComObject(pGroupMembers);
            m_aUniverseKeyList = aUnknowUserIdList;
            // The cache is keyed by the user id without upper-casing. Asking for the same user
            // with a differently cased id rebuilds the list.
            m_sUniverseKeyUserId = user.UserId.ToString();
         }
         return m_aUniverseKeyList;
      }

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// EN: Return a list of user and group keys in the universe of the logged in user
      /// </summary>
      public ArrayList ReadUserAndGroupUniverseKeyList()
      {
         // Resolves the logged-in user and shares the per-user cache with the other overload.
         User pThisUser = GetLoggedInUser(m_sLoginString);
         return ReadUserAndGroupUniverseKeyList(pThisUser);
      }

      /// <summary>
      /// EN: See if user and group universe is restricted in SYSTEM settings
      /// </summary>
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      public bool IsUserAndGroupUniverseRestricted()
      {
         // The host is asked once per instance, and again after each
         // SetUserAndGroupUniverseRestricted. A failed Select counts as not restricted and is
         // cached that way.
         if (m_bUniverseChecked == false)
         {
            BridaTix.ISystem pSystem;
            bool bResult = false;
            pSystem = m_pMaHost.CreateObject(StringLookup.coe(7787), m_sLoginString) as BridaTix.ISystem;
            pSystem.Clear();
            if (pSystem.Select(1))
            {
               // Only the bit with value 2 of Security is read. For example, Security 6 gives true
               // and Security 5 gives false.
               bResult = ((pSystem.Security & 2) > 0);
               pSystem.EndSelect();
            }
            MxAccess.ReleaseComObject(pSystem);
            m_bUniverseChecked = true;
            m_bUniverseRestricted = bResult;
         }
         return m_bUniverseRestricted;
      }

      /// <summary>
      /// EN: Restrict the user and group universe in SYSTEM settings
      /// </summary>
      public void SetUserAndGroupUniverseRestricted([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool doRestrict)
      {
         // This host object is not released if Select or Update throws; it is released only at the
         // end.
         BridaTix.ISystem pSystem = m_pMaHost.CreateObject(StringLookup.coe(7787), m_sLoginString) as BridaTix.ISystem;

         pSystem.Clear();

         {
            int nSecurityFlags = 0;
            // Read-modify-write keeps every other bit: Security 5 becomes 7 when restricting, and
            // 7 becomes 5 when lifting. If the Select fails the base is 0, so the written value is
            // 2 or 0.
            if (pSystem.Select(1))
            {
               nSecurityFlags = pSystem.Security;
               pSystem.EndSelect();
            }
            if (doRestrict == true)
               pSystem.Security = nSecurityFlags | 2;
            else
               pSystem.Security = nSecurityFlags & ~2;
         }

         // Update writes the changed Security value back through the same host object.
         pSystem.Update();

         // Clearing the checked flag makes the next IsUserAndGroupUniverseRestricted read the
         // stored value again, so the value assigned on the next line lasts only until then.
         m_bUniverseChecked = false;
         m_bUniverseRestricted = doRestrict;

         MxAccess.ReleaseComObject(pSystem);
      }

      /// <summary>
      /// EN: Populate the Departments and Division arraylists with the names of all users
      /// </summary>
      /// <param name="Departments">All known Department names</param>
      /// <param name="Divisions">All known Division Names</param>
      public void ReadDepartmentsAndDivisions(ref ArrayList Departments, ref ArrayList Divisions)
      {
         // The ref arguments are replaced with new lists, so whatever the caller passed in is
         // dropped, not appended to.
         Departments = new ArrayList();
         Divisions = new ArrayList();
         BridaTix.IUsers pUsers = m_pMaHost.CreateObject(StringLookup.coe(7647), m_sLoginString) as BridaTix.IUsers;
         if (pUsers.Select(0))
         {
            do
            {
               string sValue = pUsers.Department;
               string sDivision = pUsers.Division;
               // Distinct values in the order the host returns users. An empty department or
               // division is kept as a value of its own.
               if (!Departments.Contains(sValue))
                  Departments.Add(sValue);
               if (!Divisions.Contains(sDivision))
                  Divisions.Add(sDivision);
            }
            while (pUsers.GetNext());
            pUsers.EndSelect();
         }
         MxAccess.ReleaseComObject(pUsers);
      }
      #endregion ReadList

      /// <summary>
      /// EN: Store a user selected by an administrator.
      /// </summary>
      /// <param name="user"></param>
      public void SetSelectedUserInAdmin(User user)
      {
         // Affects the later universe filtering and user lists of this instance. No call in this
         // class clears the selection again.
         m_pSelectedUser = user;
         m_bHasSelectedUser = true;
      }

      /// <summary>
      /// EN: Select the cached version of this list... and if not set before, set it in sorted order, and set the cache...
      /// </summary>
      /// <returns></returns>
      public ArrayList GetSortedUserList()
      {
         // Built once per instance, unless SetSortedUserList has already supplied a list.
         if (m_aSortedUserList == null)
         {
            BridaTix.IUsers pMaUser;

            pMaUser = m_pMaHost.CreateObject(StringLookup.coe(7647), m_sLoginString) as BridaTix.IUsers;

            ArrayList aSort = new ArrayList();
            try
            {
               pMaUser.Clear();
               if (pMaUser.Select(0))
               {
                  string sUserId;
                  string sUserName;
                  bool bNormalUser;
                  do
                  {
                     sUserId = pMaUser.User_Id.ToString();

                     // Display name code
                     string pDisplayNameString = pMaUser.User_DisplayName.ToString();
                     // An empty display name falls back to the user id.
                     if (pDisplayNameString.Length == 0)
                     {
                        pDisplayNameString = sUserId;
                     }
                     sUserName = pDisplayNameString;

                     // A user counts as normal, and may log in, when the bit with value 2 of
                     // Disabled is clear.
                     bNormalUser = (pMaUser.Disabled & 2) == 0;

                     OptionListUser pOptionListUser = new OptionListUser();
                     pOptionListUser.sDisplayName = sUserName;
                     pOptionListUser.sUserId = sUserId;

                     // The sales flags come straight from Rights_Client bits 2048 and 1024 with no
                     // login check. AddSalesUsers applies that check itself.
                     pOptionListUser.isSalesManager = (pMaUser.Rights_Client & 2048) != 0;
                     pOptionListUser.isSalesRepresentative = (pMaUser.Rights_Client & 1024) != 0;
                     // The customer service flags require a normal user as well as bit 512 or 256
                     // of Rights_CustomerService, so AddCustomerServiceUsers needs no separate
                     // login check.
                     if (bNormalUser && (pMaUser.Rights_CustomerService & 512) != 0)
                     {
                        pOptionListUser.isCustomerServiceManager = true;
                     }
                     else
                     {
                        pOptionListUser.isCustomerServiceManager = false;
                     }
                     if (bNormalUser && (pMaUser.Rights_CustomerService & 256) != 0)
                     {
                        pOptionListUser.isCustomerServiceRepresentative = true;
                     }
                     else
                     {
                        pOptionListUser.isCustomerServiceRepresentative = false;
                     }

                     pOptionListUser.bAllowValrariaOrPortalLogin = bNormalUser;

                     // The four grant fields are kept as strings. The calendar and hotlist helpers
                     // later compare them with user ids, group ids and a looked-up value.
                     pOptionListUser.sHotlistRead = pMaUser.HotlistUserBusy.ToString();
                     pOptionListUser.sHotlistModify = pMaUser.HotlistUserModify.ToString();
                     pOptionListUser.sCalendarRead = pMaUser.CalendarUserBusy.ToString();
                     pOptionListUser.sCalendarModify = pMaUser.CalendarUserModify.ToString();
                     pOptionListUser.sDepartment = pMaUser.Department.ToString();
                     pOptionListUser.sDivision = pMaUser.Division.ToString();
                     pOptionListUser.sPhone1 = pMaUser.User_Phone_1.ToString();
                     pOptionListUser.sEmailAddress = pMaUser.User_Email_Address.ToString();

                     aSort.Add(pOptionListUser);
                  }
                  while (pMaUser.GetNext());
                  pMaUser.EndSelect();
               }
               else
               {
                  // Code 2007 leaves the list empty; any other code throws
                  // MxMaAccessReadException.
                  int iErrorCode = pMaUser.GetLastEventCode();

                  if (iErrorCode != 2007)
                     throw new MxMaAccessReadException(pMaUser.GetLastEventDesc());
               }
            }
            catch (System.Runtime.InteropServices.COMException exMaComException)
            {
               // COM failures are rethrown as MxMaAccessComException carrying the original
               // exception's text.
               throw new MxMaAccessComException(exMaComException.ToString());
            }
            MxAccess.ReleaseComObject(pMaUser);
            // ArrayList.Sort without a comparer uses the elements' own IComparable implementation,
            // so the order is whatever OptionListUser defines.
            aSort.Sort();
            // Finish Construct User Key in user option list
            for (int i = 0; i < aSort.Count; i++)
            {
               // Keys are built after sorting, from each user id with the user object name. The
               // universe filters and RemoveDisabledUserOptions match on these keys.
               OptionListUser pUserInfo = aSort[i] as OptionListUser;
               MxKey pMxKey = new MxKey();
               pMxKey.ObjectName = StringLookup.coe(23504);
               pMxKey.Value = pUserInfo.sUserId;
               pUserInfo.sUserKey = pMxKey.ToString();
            }
            m_aSortedUserList = aSort;
         }
         return m_aSortedUserList;
      }

      /// <summary>
      /// EN: Store the cached value from outside. This is to speed up multiple renderings of the user lists
      /// </summary>
      /// <param name="pSortedUserList"></param>
      public void SetSortedUserList(object pSortedUserList)
      {
         // A null argument leaves the cache alone. Anything that is not an ArrayList throws
         // InvalidCastException. The helpers read OptionListUser entries with sUserKey set
         // directly, so the list must hold those.
         if (pSortedUserList != null)
            m_aSortedUserList = (ArrayList)pSortedUserList;
      }

      /// <summary>
      /// EN: Return a list of user data, filtered for the loggin in user.
      /// </summary>
      public ArrayList GetSortedUsersFiltered()
      {
         ArrayList aSortedUsers = null;
         // When the universe is not restricted this is the cached list itself, so changes made by
         // the caller reach m_aSortedUserList. When it is restricted, the filter hands back a new
         // list.
         aSortedUsers = GetSortedUserList();
         // Apply security logic
         FilterUserKeysByUniverse(ref aSortedUsers);

         return aSortedUsers;
      }

      /// <summary>
      /// EN: Return a string with the 'no value' string.  Used for text fields to indicate a missing value
      /// </summary>
      public string GetNoValueString()
      {
         string sResult;
         // Reads the resource from this type's assembly and checks no per-login override, unlike
         // LookupStringOrResource.
         ResourceManager pResManager = new ResourceManager(StringLookup.coe(30809), GetType().Assembly);

         sResult = pResManager.GetString(StringLookup.coe(29800));
         return sResult;
      }

      //
      // Private Methods
      //
      #region Lists

      /// <summary>
      /// EN: Test if a value is in the option list
      /// </summary>
      /// <param name="aOption"> EN: the option list</param>
      /// <param name="aCurrentUserId"> EN: user</param>
      /// <returns></returns>
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      private bool IsFieldValueInOptionList(OptionList aOption, string aCurrentUserId)
      {
         bool bFound = false;
         // Linear scan with culture-sensitive CompareTo, stopping at the first match. The callers
         // pass keys, so a plain id never matches a stored key.
         foreach (Option t in aOption)
         {
            string sUserId = t.m_sFieldVal;
            if (0 == aCurrentUserId.CompareTo(sUserId))
            {
               bFound = true;
               break;
            }
         }
         return bFound;
      }  // TestUserInOptionArray

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// EN: Sort order
      /// </summary>
      /// <param name="aSortOrder"></param>
      /// <returns></returns>
      private static string ConvertOrderToString(int aSortOrder)
      {
         string sCustomSort;
         // CustomSort 0 maps to a fixed looked-up string, and any other value is negated: 3
         // becomes "-3" and -4 becomes "4". The result becomes each option's alternate sort value.
         if (0 == aSortOrder)
         {
            sCustomSort = StringLookup.coe(71021);
         }
         else
         {
            sCustomSort = System.Convert.ToString(-aSortOrder);
         }
         return sCustomSort;
      }  // ConvertOrderToString

      //-----------------------------------------------------------------------------------------
      private int ReadKeyFieldListProcessId(string aKeyFieldKey)
      {
         int iResult = 0;
         // Only the Value of the key is used. A Value that is not an integer makes Convert.ToInt32
         // throw FormatException, which the COM catch below does not handle.
         MxKey pMxKey = new MxKey(aKeyFieldKey);
         string sKeyFieldId = pMxKey.Value;
         BridaTix.IFavorites pFavorites = m_pMaHost.CreateObject(StringLookup.coe(90735), m_sLoginString) as BridaTix.IFavorites;
         try
         {
            pFavorites.Clear();

            pFavorites.Data_Type = 1;
            pFavorites.Type_Id = System.Convert.ToInt32(sKeyFieldId);

            // The first matching row gives the process id. Event code 2007 returns 0, and other
            // codes throw.
            if (pFavorites.Select(0))
            {
               iResult = pFavorites.Process_Id;
            }
            else
            {
               int lErrorCode = pFavorites.GetLastEventCode();

               if (lErrorCode != 2007)
               {
                  MxAccess.ReleaseComObject(pFavorites);
                  throw new MxMaAccessReadException(pFavorites.GetLastEventDesc());
               }
            }
         }
         catch (System.Runtime.InteropServices.COMException exMaComException)
         {
            MxAccess.ReleaseComObject(pFavorites);
            throw new MxMaAccessComException(exMaComException.ToString());
         }
         MxAccess.ReleaseComObject(pFavorites);
         return iResult;
      }

      // Convert a UDF group id to its option list id
      private int UdfGroupToOptionListId(int aUdfGroups)
      {
         // Inverse of the ReadList cases that read cached groups; for example, 60001 gives 82049.
         // Any group not listed gives 0.
         switch (aUdfGroups)
         {
            case 60001:
               return 82049;
            case 60005:
               return 82039;
            case 60006:
               return 82040;
            case 60007:
               return 82041;
            case 60008:
               return 82042;
            case 60009:
               return 82043;
            case 60010:
               return 82044;
            case 60011:
               return 82046;
            case 60012:
               return 82047;
            case 60014:
               return 82048;
            case 60032:
               return 82045;
         }
         return 0;
      }

      // Check if the Udf Group is read through the cache
      private int GetUdfGroupCacheType(int aUdfGroups)
      {
         // These eleven groups must match those in AddUdfGroupTypeFilter and InitUdfGroupCache,
         // because one read fills the cache for all of them. A result of 0 means the group is read
         // directly every time.
         switch (aUdfGroups)
         {
            case 60005:
            case 60006:
            case 60007:
            case 60008:
            case 60009:
            case 60010:
            case 60032:
            case 60011:
            case 60012:
            case 60014:
            case 60001:
               return 1;
         }
         return 0;
      }

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// EN: Filter the detail definitions on all cached UDF groups
      /// </summary>
      private void AddUdfGroupTypeFilter(int aCacheType, BridaTix.IDetailDefs aDefinition)
      {
         if (aCacheType == 1)
         {
            // One Type_Id assignment per cached group inside a single sub-filter, so each of the
            // two queries covers all eleven groups at once.
            aDefinition.SubFilterStart(false, false);
            aDefinition.Type_Id = 60005;
            aDefinition.Type_Id = 60006;
            aDefinition.Type_Id = 60007;
            aDefinition.Type_Id = 60008;
            aDefinition.Type_Id = 60009;
            aDefinition.Type_Id = 60010;
            aDefinition.Type_Id = 60032;
            aDefinition.Type_Id = 60011;
            aDefinition.Type_Id = 60012;
            aDefinition.Type_Id = 60014;
            aDefinition.Type_Id = 60001;
            aDefinition.SubFilterEnd();
         }
      }

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// EN: Add the options of a UDF group, reading all groups of the same cache type into the cache first
      /// </summary>
      private void AddCachedUdfGroupOptions(OptionList pList, int ID, int iListIndex, int iCacheType)
      {
         if (m_pUdfOptionCache == null)
         {
            m_pUdfOptionCache = new System.Collections.Generic.Dictionary<int, OptionList>();
         }
         // When the requested group has no entry yet, every group of its cache type is initialised
         // and filled together. The other ten groups are then served without further queries.
         if (m_pUdfOptionCache.ContainsKey(iListIndex) == false)
         {
            InitUdfGroupCache(iCacheType);
            BridaTix.IDetailDefs pDefinition = m_pMaHost.CreateObject(StringLookup.coe(30201), m_sLoginString) as BridaTix.IDetailDefs;
            pDefinition.Clear();
            AddUdfGroupTypeFilter(iCacheType, pDefinition);
            // Table_Id 2, the max-value condition and the two sort orders match the direct path of
            // AddDetailDefOptionList, so a cached list has the same content and order as an
            // uncached read.
            pDefinition.Table_Id = 2;
            pDefinition.SetMaxValue(StringLookup.coe(70918), StringLookup.coe(17500), false);
            pDefinition.SetSortOrder(StringLookup.coe(70929));
            pDefinition.SetSortOrder(StringLookup.coe(27932));
            if (pDefinition.Select(0))
            {
               do
               {
                  string sDescription;
                  int iDetailDefReference;
                  sDescription = pDefinition.Description;
                  iDetailDefReference = pDefinition.Type_Id;
                  // Rows of types without a cache entry are ignored. Each cached option uses the
                  // description as both display and value, ID 0, and the converted CustomSort as
                  // its sort value.
                  if (m_pUdfOptionCache.ContainsKey(iDetailDefReference))
                  {
                     AddOptionSorted(m_pUdfOptionCache[iDetailDefReference], 0, sDescription, sDescription, ConvertOrderToString(pDefinition.CustomSort));
                  }
               }
               while (pDefinition.GetNext());
               pDefinition.EndSelect();
            }
            pDefinition.Clear();
            AddUdfGroupTypeFilter(iCacheType, pDefinition);
            pDefinition.Table_Id = 2;
            // The second query puts the max-value condition in its own sub-filter, as
            // AddDetailDefOptionList does for its second read. Its rows are appended after the
            // first query's rows in each cached list.
            pDefinition.SubFilterStart(true, true);
            pDefinition.SetMaxValue(StringLookup.coe(70918), StringLookup.coe(17500), false);
            pDefinition.SetSortOrder(StringLookup.coe(27932));
            pDefinition.SubFilterEnd();
            if (pDefinition.Select(0))
            {
               do
               {
                  string sDescription;
                  int iDetailDefReference;
                  sDescription = pDefinition.Description;
                  iDetailDefReference = pDefinition.Type_Id;
                  if (m_pUdfOptionCache.ContainsKey(iDetailDefReference))
                  {
                     AddOptionSorted(m_pUdfOptionCache[iDetailDefReference], 0, sDescription, sDescription, ConvertOrderToString(pDefinition.CustomSort));
                  }
               }
               while (pDefinition.GetNext());
               pDefinition.EndSelect();
            }
            pDefinition.Clear();
            MxAccess.ReleaseComObject(pDefinition);
         }
         // New Option objects carrying the caller's ID are appended, so later changes to pList
         // never reach the cached lists.
         if (m_pUdfOptionCache.ContainsKey(iListIndex))
         {
            foreach (Option last in m_pUdfOptionCache[iListIndex])
               AddOptionSorted(pList, ID, last.m_sDisplayVal, last.m_sFieldVal, last.m_sAlternateSortValue);
         }
      }

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// EN: Create the empty cache entries for a cache type
      /// </summary>
      private void InitUdfGroupCache(int aCacheType)
      {
         // Uses Dictionary.Add, so it must run only while none of these keys exists.
         // AddCachedUdfGroupOptions calls it only when the requested key is missing, and all
         // eleven are added together.
         if (aCacheType == 1)
         {
            m_pUdfOptionCache.Add(60005, new OptionList());
            m_pUdfOptionCache.Add(60006, new OptionList());
            m_pUdfOptionCache.Add(60007, new OptionList());
            m_pUdfOptionCache.Add(60008, new OptionList());
            m_pUdfOptionCache.Add(60009, new OptionList());
            m_pUdfOptionCache.Add(60010, new OptionList());
            m_pUdfOptionCache.Add(60032, new OptionList());
            m_pUdfOptionCache.Add(60011, new OptionList());
            m_pUdfOptionCache.Add(60012, new OptionList());
            m_pUdfOptionCache.Add(60014, new OptionList());
            m_pUdfOptionCache.Add(60001, new OptionList());
         }
      }

      //-----------------------------------------------------------------------------------------
      internal void RemoveDisabledUserOptions(ref OptionList aOptionList)
      {
         // Remove users with disabled login
         OptionList pOptionList = new OptionList();

         // The disabled-login information lives only in the sorted user cache, so it is built
         // first if needed.
         if (m_aSortedUserList == null)
         {
            GetSortedUserList();
         }

         {
            // Create a hash of the users that cannot log in
            System.Collections.Generic.Dictionary<string, int> modifierUsers = new System.Collections.Generic.Dictionary<string, int>();
            // Collects the keys of every cached user who cannot log in. Matching is on
            // m_sFieldVal, so only entries stored as user keys can be removed; entries holding
            // plain ids or group keys pass.
            foreach (OptionListUser pUserInfo in m_aSortedUserList)
            {
               if (pUserInfo.bAllowValrariaOrPortalLogin == false)
               {
                  modifierUsers.Add(pUserInfo.sUserKey, 0);
               }
            }

            foreach (Option pOption in aOptionList)
            {
               string sModifierUserKey = pOption.m_sFieldVal;
               if (modifierUsers.ContainsKey(sModifierUserKey) == false)
               {
                  pOptionList.Add(pOption);
               }
            }
         }

         // The caller's reference now points to the new list. The original list object is left
         // unchanged.
         aOptionList = pOptionList;
      }

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// Apply the user and group universe to the group list
      /// </summary>
      /// <param name="aOptionList"> group list</param>
      internal void FilterGroupsByUniverse(ref GroupList aOptionList)
      {
         // Uses the logged-in user's universe even when there is an admin selection, unlike
         // FilterOptionsByUniverse and FilterUserKeysByUniverse. Without a restriction the list is
         // returned untouched.
         if (IsUserAndGroupUniverseRestricted() == true)
         {
            GroupList pOptions = new GroupList();

            foreach (Group optionList in aOptionList)
            {
               // After the first iteration the key list comes from the per-user cache, so the loop
               // does not repeat host reads.
               if (ReadUserAndGroupUniverseKeyList().Contains(optionList.Key))
               {
                  pOptions.Add(optionList);
               }
            }
            aOptionList = pOptions;
         }
         return;
      }

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// Apply the user and group universe to a list of users
      /// </summary>
      /// <param name="aOptionList"> option list to edit</param>
      internal void FilterUserKeysByUniverse(ref System.Collections.ArrayList aOptionList)
      {
         if (IsUserAndGroupUniverseRestricted() == true)
         {
            System.Collections.ArrayList aOptions = new System.Collections.ArrayList();

            // The constructed key is overwritten with the user object name and the looked-up
            // value. Entries with exactly this key pass even outside the universe, as do entries
            // with an empty key.
            MxKey pMxKey = new MxKey(StringLookup.coe(24551));
            pMxKey.ObjectName = StringLookup.coe(23504);
            pMxKey.Value = StringLookup.coe(24551);

            System.Collections.ArrayList userIdList;
            // With an admin selection, the selected user's universe is used. Because the cache
            // holds one user at a time, switching between that user and the logged-in user
            // rebuilds the key list.
            if (m_bHasSelectedUser && m_pSelectedUser != null)
            {
               userIdList = ReadUserAndGroupUniverseKeyList(m_pSelectedUser);
            }
            else
            {
               userIdList = ReadUserAndGroupUniverseKeyList();
            }

            // Collect all users in the visible ranges
            foreach (OptionListUser pAipUser in aOptionList)
            {
               // Entries are OptionListUser objects, so the list must come from the sorted user
               // cache or hold the same type.
               if (userIdList.Contains(pAipUser.sUserKey) == true || 0 == pAipUser.sUserKey.Length)
               {
                  aOptions.Add(pAipUser);
               }
               else if (pAipUser.sUserKey.Equals(pMxKey.ToString()))
               {
                  aOptions.Add(pAipUser);
               }
            }

            aOptionList = aOptions;
         }
         return;
      }

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// Apply the user and group universe to a user list
      /// </summary>
      /// <param name="aOptionList">users</param>
      internal void FilterUsersByUniverse(ref UserList aOptionList)
      {
         if (IsUserAndGroupUniverseRestricted() == true)
         {
            UserList aUsers = new UserList();

            foreach (User user in aOptionList)
            {
               // Compares each User's Key with the logged-in user's universe keys.
               if (ReadUserAndGroupUniverseKeyList().Contains(user.Key))
               {
                  aUsers.Add(user);
               }
            }
            aOptionList = aUsers;
         }
         return;
      }

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// Apply the user and group universe to the users of a member list
      /// </summary>
      /// <param name="aOptionList">Members, users and others</param>
      internal void FilterAppMembersByUniverse(ref AppMemberList aOptionList)
      {
         if (IsUserAndGroupUniverseRestricted() == true)
         {
            AppMemberList aAppMembers = new AppMemberList();

            foreach (AppMember appMember in aOptionList)
            {
               // Only members whose runtime type is exactly User are filtered. Every other member,
               // including instances of a type derived from User, is kept.
               if (!appMember.GetType().Equals(typeof(User)) || ReadUserAndGroupUniverseKeyList().Contains(appMember.Key))
               {
                  aAppMembers.Add(appMember);
               }
            }
            aOptionList = aAppMembers;
         }
         return;
      }

      #endregion Lists

      #region Oplist Population

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// Apply the user and group universe to the option list
      /// </summary>
      /// <param name="aOptionList"> option list</param>
      /// <param name="aCurrentUserId"> value that is kept even if outside the universe</param>
      internal void FilterOptionsByUniverse(ref OptionList aOptionList, string aCurrentUserId)
      {
         // Nothing changes unless the universe is restricted; aCurrentUserId matters only inside
         // this branch.
         if (IsUserAndGroupUniverseRestricted() == true)
         {
            OptionList pOptions = new OptionList();

            MxKey pMxKey = new MxKey(StringLookup.coe(24551));
            pMxKey.ObjectName = StringLookup.coe(23504);
            pMxKey.Value = StringLookup.coe(24551);

            System.Collections.ArrayList userIdList;
            if (m_bHasSelectedUser && m_pSelectedUser != null)
            {
               userIdList = ReadUserAndGroupUniverseKeyList(m_pSelectedUser);
            }
            else
            {
               userIdList = ReadUserAndGroupUniverseKeyList();
            }

            // Example: the universe holds only JOE's key and aCurrentUserId is ANN's key. Entries
            // "", JOE, ANN and group G1 become "", JOE and ANN. With a null aCurrentUserId, ANN is
            // dropped as well.
            foreach (Option t in aOptionList)
            {
               if (!userIdList.Contains(t.m_sFieldVal))
               {
                  int len = t.m_sFieldVal.Length;

                  // Empty values and the looked-up user key always survive. Anything else outside
                  // the universe survives only as the current value, and values must be keys,
                  // since plain ids never appear in the universe list.
                  if (0 != len && !t.m_sFieldVal.Equals(pMxKey.ToString()))
                  {
                     if ((aCurrentUserId != null) && t.m_sFieldVal.Equals(aCurrentUserId))
                     {
                        // Preserve the current value, so the current owner can still be seen
                        // even though you are not allowed to reassign to that user.
                        pOptions.Add(t);
                     }
                     continue;
                  }
               }
               pOptions.Add(t);
            }

            aOptionList = pOptions;
         }
         return;
      }  // OptionListAssignWhatYouCanSeeOrCreate

      //-----------------------------------------------------------------------------------------
      internal void ApplyUniverseFilter(ref OptionList aOptionList)
      {
         // Passing null means no value outside the universe is kept.
         FilterOptionsByUniverse(ref aOptionList, null);
      }

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// EN: Read the key field lists
      /// </summary>
      /// <param name="iOwnerCode">relation to search on (or -10 for all relations)</param>
      /// <param name="bInheritorsOnly">indicates that only relations which can be inherited should be included</param>
      internal OptionList ReadFavoriteRelatedOptions(int iOwnerCode, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bInheritorsOnly)
      {
         OptionList pList = new OptionList();

         string pUninheritedRelationDesc;
         MxKey pMxKey;

         BridaTix.IFavorites pFavorites = m_pMaHost.CreateObject(StringLookup.coe(90735), m_sLoginString) as BridaTix.IFavorites;
         try
         {
            pFavorites.Clear();
            pFavorites.SubFilterStart(true, false);
            pFavorites.Data_Type = 1;

            User pThisUser = GetLoggedInUser(m_sLoginString);
            // As in ReadRelatedKeyFieldListList, except that each owner id also becomes a
            // ReadOnly_Id condition, and ReadPriv = 0 joins Private = 0 in the nested sub-filter.
            if (pThisUser.Rights.AllowModifyOtherUsersPrivateEntries.Value == false)
            {
               // Owner - search
               ArrayList aOwner = new ArrayList();
               aOwner.Add(pThisUser.UserId.ToString());

               // Shared groups - search
               GroupList pGroupList = GetGroupListForLoggedInUser(m_sLoginString);
               for (int i = 0; i < pGroupList.Count; i++)
               {
                  Group pGroup = pGroupList[i];
                  aOwner.Add(pGroup.InternalGroupId.ToString());
               }

               pFavorites.SubFilterStart(false, false);

               pFavorites.ReadPriv = 0;
               pFavorites.Private = 0;

               foreach (Object strOwnerId in aOwner)
               {
                  pFavorites.Owner_Id = strOwnerId.ToString();
                  pFavorites.ReadOnly_Id = strOwnerId.ToString();
               }

               pFavorites.SubFilterEnd();
            }

            pFavorites.SubFilterEnd();

            // Rows come back sorted by the same looked-up order that the detail definition reads
            // use.
            pFavorites.SetSortOrder(StringLookup.coe(27932));

            ResourceManager pResManager = new ResourceManager(StringLookup.coe(30809), GetType().Assembly);

            NameValueCollection pSaveAsDlgSettings;
            string sSelectedUserId = GetLoggedInUserId();

            pSaveAsDlgSettings = MxAbObject.GetCustomizedSharedStrings(MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString), sSelectedUserId);

            // The label given to every row treated as uninherited, taken from the login's
            // overrides or from the resource file.
            pUninheritedRelationDesc = LookupStringOrResource(pResManager, pSaveAsDlgSettings, StringLookup.coe(70945));

            if (pFavorites.Select(0))
            {
               do
               {
                  // Owner code -10 takes rows related to 0 through 5. With bInheritorsOnly, types
                  // 0, 2 and 4 are dropped.
                  if (iOwnerCode == -10)
                  {
                     // All key fields are valid
                     if (pFavorites.Related_To >= 0 && pFavorites.Related_To < 6 && (!bInheritorsOnly || (pFavorites.Related_To != 0 && pFavorites.Related_To != 2 && pFavorites.Related_To != 4)))
                     {
                        pMxKey = new MxKey();
                        pMxKey.ObjectName = StringLookup.coe(91034);
                        pMxKey.Value = System.Convert.ToString(pFavorites.Type_Id);

                        // The description gets a suffix chosen by the related type. Only types 0
                        // to 5 reach this point.
                        string sDescribedAppendant = StringLookup.coe(6088);

                        if (pFavorites.Related_To == 0)
                        {
                           sDescribedAppendant = sDescribedAppendant + StringLookup.coe(70968);
                        }
                        if (pFavorites.Related_To == 1)
                        {
                           sDescribedAppendant = sDescribedAppendant + StringLookup.coe(17532);
                        }
                        if (pFavorites.Related_To == 2)
                        {
                           sDescribedAppendant = sDescribedAppendant + StringLookup.coe(70855);
                        }
                        if (pFavorites.Related_To == 3)
                        {
                           sDescribedAppendant = sDescribedAppendant + StringLookup.coe(17420);
                        }
                        if (pFavorites.Related_To == 4)
                        {
                           sDescribedAppendant = sDescribedAppendant + StringLookup.coe(70873);
                        }
                        if (pFavorites.Related_To == 5)
                        {
                           sDescribedAppendant = sDescribedAppendant + StringLookup.coe(17412);
                        }

                        // A row becomes a default entry when its upper-cased description equals
                        // the looked-up marker, or its description already equals the uninherited
                        // label. It is labelled with that label and gets an empty sort value.
                        // Other rows use their Tag as sort value.
                        if (!pFavorites.Description.ToUpper().Equals(StringLookup.coe(70888)) && !pFavorites.Description.Equals(pUninheritedRelationDesc))
                        {
                           AddOptionSorted(pList, 0, pFavorites.Description + sDescribedAppendant, pMxKey.ToString(), pFavorites.Tag);
                        }
                        else
                        {
                           AddOptionItem(pList, 0, pUninheritedRelationDesc, pMxKey.ToString(), "", true);
                        }
                     }
                  }
                  else if (iOwnerCode == pFavorites.Related_To || ((iOwnerCode >= 1 && iOwnerCode <= 5) && pFavorites.Related_To == 0 && pFavorites.Description.ToUpper().Equals(StringLookup.coe(70888))))
                  {
                     // Only include items owned by this object type
                     if (!bInheritorsOnly || (pFavorites.Related_To != 0 && pFavorites.Related_To != 2 && pFavorites.Related_To != 4))
                     {
                        // For any other owner code, a row matches when Related_To equals the code,
                        // or, for codes 1 to 5, when it is a type-0 row with the marker
                        // description. For owner code 3, rows related to 3 plus a marked type-0
                        // row are listed; with bInheritorsOnly the type-0 row is dropped again. No
                        // suffix is added here.
                        pMxKey = new MxKey();
                        pMxKey.ObjectName = StringLookup.coe(91034);
                        pMxKey.Value = System.Convert.ToString(pFavorites.Type_Id);

                        if (!pFavorites.Description.ToUpper().Equals(StringLookup.coe(70888)) && !pFavorites.Description.Equals(pUninheritedRelationDesc))
                        {
                           AddOptionSorted(pList, 0, pFavorites.Description, pMxKey.ToString(), pFavorites.Tag);
                        }
                        else
                        {
                           AddOptionItem(pList, 0, pUninheritedRelationDesc, pMxKey.ToString(), "", true);
                        }
                     }
                  }
               }
               while (pFavorites.GetNext());
               pFavorites.EndSelect();
            }
            else
            {
               int iErrorCode = pFavorites.GetLastEventCode();

               if (iErrorCode != 2007)
               {
                  MxAccess.ReleaseComObject(pFavorites);
                  throw new MxMaAccessReadException(pFavorites.GetLastEventDesc());
               }
            }
         }
         catch (System.Runtime.InteropServices.COMException exMaComException)
         {
            MxAccess.ReleaseComObject(pFavorites);
            throw new MxMaAccessComException(exMaComException.ToString());
         }
         MxAccess.ReleaseComObject(pFavorites);
         return pList;
      }

      //-----------------------------------------------------------------------------------------
      internal OptionList ReadFavoriteOptions(int iOwnerCode)
      {
         // bInheritorsOnly false, so rows related to 0, 2 and 4 are included.
         return ReadFavoriteRelatedOptions(iOwnerCode, false);
      }

      //-----------------------------------------------------------------------------------------
      // Add UDFs to list
      internal void AddDetailDefTree(int iParentIndent, OptionList pOptionList, int iKeyType, string sParentName, string sIndentText, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bUseUdfSetupTableIdInParent)
      {
         // prevent against infinite recursion
         if (iParentIndent > 5)
            throw new MxMaAccessReadException(StringLookup.coe(70909));

         // The depth check above lets depths 0 to 5 run, so a tree of up to six levels is read,
         // and a seventh level throws.
         BridaTix.IDetailDefs pDetailDef = m_pMaHost.CreateObject(StringLookup.coe(30201), m_sLoginString) as BridaTix.IDetailDefs;
         pDetailDef.Clear();

         pDetailDef.Table_Id = 1;
         // Code_Id selects children of a parent. The top call passes 0, and each recursive call
         // passes the Type_Id of one parent row.
         pDetailDef.Code_Id = iKeyType;

         // From UDF table, filter by Parent
         if (0 == sParentName.CompareTo(StringLookup.coe(19318)) || 0 == sParentName.CompareTo(StringLookup.coe(17532)) || 0 == sParentName.CompareTo(StringLookup.coe(17420)) || 0 == sParentName.CompareTo(StringLookup.coe(17412)))
         {
            // These four names share one set of fourteen Client_Type values. The other names pick
            // a single client type each, and an unknown name adds no client-type condition.
            pDetailDef.SubFilterStart(false, false);
            pDetailDef.Client_Type = 1;
            pDetailDef.Client_Type = 2;
            pDetailDef.Client_Type = 3;
            pDetailDef.Client_Type = 4;
            pDetailDef.Client_Type = 5;
            pDetailDef.Client_Type = 6;
            pDetailDef.Client_Type = 7;
            pDetailDef.Client_Type = 4097;
            pDetailDef.Client_Type = 4098;
            pDetailDef.Client_Type = 4099;
            pDetailDef.Client_Type = 4100;
            pDetailDef.Client_Type = 4101;
            pDetailDef.Client_Type = 4102;
            pDetailDef.Client_Type = 4103;
            pDetailDef.SubFilterEnd();
         }
         else if (0 == sParentName.CompareTo(StringLookup.coe(19326)))
            pDetailDef.Client_Type = 32768;
         else if (0 == sParentName.CompareTo(StringLookup.coe(19219)))
            pDetailDef.Client_Type = 32;
         else if (0 == sParentName.CompareTo(StringLookup.coe(19210)))
            pDetailDef.Client_Type = 256;

         // The first query's Style_Id 1024 sits in a sub-filter opened with (true, true), while
         // the second query sets Style_Id 1024 directly. The second query's rows drive the
         // recursion.
         pDetailDef.SubFilterStart(true, true);
         pDetailDef.Style_Id = 1024;
         pDetailDef.SubFilterEnd();

         pDetailDef.SetSortOrder(StringLookup.coe(70918));
         pDetailDef.SetSortOrder(StringLookup.coe(27932));

         if (pDetailDef.Select(0))
         {
            do
            {
               // Type ids of 60000 and above are never listed, nor are the four ids 58850 to
               // 58853.
               if (60000 > pDetailDef.Type_Id && 58850 != pDetailDef.Type_Id && 58851 != pDetailDef.Type_Id && 58852 != pDetailDef.Type_Id && 58853 != pDetailDef.Type_Id)
               {
                  string sDescription = pDetailDef.Description;
                  string cppCode;

                  // With the flag set, a looked-up prefix precedes the Type_Id in the stored
                  // value. Without it the value is the Type_Id alone; for example, Type_Id 512 is
                  // stored as "512".
                  if (bUseUdfSetupTableIdInParent)
                  {
                     cppCode = StringLookup.coe(45239) + System.Convert.ToString(pDetailDef.Type_Id);
                  }
                  else
                  {
                     cppCode = System.Convert.ToString(pDetailDef.Type_Id);
                  }

                  // Options get ID -7. The display text is the accumulated indent text followed by
                  // the description, and the sort value comes from CustomSort.
                  AddOptionSorted(pOptionList, -7, sIndentText + sDescription, cppCode, ConvertOrderToString(pDetailDef.CustomSort));
               }
            }
            while (pDetailDef.GetNext());
            pDetailDef.EndSearch();
         }
         // Clear resets every filter before the second query runs on the same host object.
         pDetailDef.Clear();

         pDetailDef.Table_Id = 1;
         pDetailDef.Code_Id = iKeyType;

         pDetailDef.Style_Id = 1024;

         pDetailDef.SetSortOrder(StringLookup.coe(70918));
         pDetailDef.SetSortOrder(StringLookup.coe(27932));

         if (pDetailDef.Select(0))
         {
            int iIndentForChild = iParentIndent + 1;

            do
            {
               // Example: a parent row "Sales" makes the child call prefix its entries with
               // "Sales" followed by the looked-up separator. A grandchild's entries then carry
               // both parent descriptions in front.
               AddDetailDefTree(iIndentForChild, pOptionList, pDetailDef.Type_Id, sParentName, sIndentText + pDetailDef.Description + StringLookup.coe(51173), bUseUdfSetupTableIdInParent);
            }
            while (pDetailDef.GetNext());

            pDetailDef.EndSearch();
         }
         MxAccess.ReleaseComObject(pDetailDef);
      }

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// EN: Add an option to the list
      /// </summary>
      /// <param name="aOptionList"></param>
      /// <param name="optionListId"></param>
      /// <param name="aDisplayVal"></param>
      /// <param name="aFieldVal"></param>
      /// <param name="aAlternateSortValue"></param>
      /// <param name="bIsDefault"></param>
      internal static void AddOptionItem(OptionList aOptionList, int optionListId, string aDisplayVal, string aFieldVal, string aAlternateSortValue, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bIsDefault)
      {
         Option pOption = new Option(optionListId);
         pOption.m_sDisplayVal = aDisplayVal;
         pOption.m_sFieldVal = aFieldVal;
         pOption.m_sAlternateSortValue = aAlternateSortValue;
         // m_isDefault is written only when the argument is true, so a false argument leaves the
         // Option's own initial value.
         if (bIsDefault)
         {
            pOption.m_isDefault = bIsDefault;
         }
         aOptionList.Add(pOption);
      }

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// EN: Add an option with an alternate sort value
      /// </summary>
      /// <param name="a"></param>
      /// <param name="ID"></param>
      /// <param name="sDisplayVal"></param>
      /// <param name="sFieldVal"></param>
      /// <param name="sAlternateSortValue"></param>
      internal static void AddOptionSorted(OptionList a, int ID, string sDisplayVal, string sFieldVal, string sAlternateSortValue)
      {
         // Never marks the option as default. Callers use it when the alternate sort value
         // matters.
         AddOptionItem(a, ID, sDisplayVal, sFieldVal, sAlternateSortValue, false);
      }

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// EN: Add an option
      /// </summary>
      /// <param name="a"></param>
      /// <param name="ID"></param>
      /// <param name="sDisplayVal"></param>
      /// <param name="sFieldVal"></param>
      internal static void AddOptionValue(OptionList a, int ID, string sDisplayVal, string sFieldVal)
      {
         // Stores an empty alternate sort value and no default mark.
         AddOptionItem(a, ID, sDisplayVal, sFieldVal, "", false);
      }

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// EN: Look up an overridden string, or else the resource string
      /// </summary>
      /// <param name="aResManager"></param>
      /// <param name="aMasterValue"></param>
      /// <param name="aResCode"></param>
      internal static string LookupStringOrResource(ResourceManager aResManager, System.Collections.Specialized.NameValueCollection aMasterValue, string aResCode)
      {
         string sResult;
         // An override present in the collection wins even when it is an empty string. Otherwise
         // the resource is read, and a missing resource yields null.
         if (aMasterValue[aResCode] != null)
         {
            // Carry On Section - Check for overrides
            //
            sResult = aMasterValue[aResCode];
         }
         else
         {
            sResult = aResManager.GetString(aResCode);
         }
         return sResult;
      }

      //-----------------------------------------------------------------------------------------
      // Add the items of a detail definition type
      internal void AddDetailDefOptionList(OptionList aOptionList, int optionListId, int aUdfGroups, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bReference, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bIgnoreDefaultInUse)
      {
         int iCacheType = GetUdfGroupCacheType(aUdfGroups);
         // Only plain description lists of the eleven cached groups use the cache. Reference lists
         // and bIgnoreDefaultInUse reads always query the host.
         if (!bReference && !bIgnoreDefaultInUse && iCacheType > 0)
         {
            AddCachedUdfGroupOptions(aOptionList, optionListId, aUdfGroups, iCacheType);
            return;
         }

         BridaTix.IDetailDefs pDefinition = m_pMaHost.CreateObject(StringLookup.coe(30201), m_sLoginString) as BridaTix.IDetailDefs;
         pDefinition.Clear();

         pDefinition.Type_Id = aUdfGroups;
         pDefinition.Table_Id = 2;

         // The max-value condition and the extra sort order apply only when defaults are not
         // ignored.
         if (!bIgnoreDefaultInUse)
         {
            pDefinition.SetMaxValue(StringLookup.coe(70918), StringLookup.coe(17500), false);
            pDefinition.SetSortOrder(StringLookup.coe(70929));
         }
         pDefinition.SetSortOrder(StringLookup.coe(27932));

         if (pDefinition.Select(0))
         {
            do
            {
               string sDescription = pDefinition.Description;
               string pMaxValue;

               // Example: with bReference set, a row "Open" with Code_Id 7 is stored with display
               // "Open" and value "7". Without it, the value is "Open" as well.
               if (bReference)
               {
                  pMaxValue = System.Convert.ToString(pDefinition.Code_Id);
               }
               else
               {
                  pMaxValue = sDescription;
               }
               AddOptionSorted(aOptionList, optionListId, sDescription, pMaxValue, ConvertOrderToString(pDefinition.CustomSort));
            }
            while (pDefinition.GetNext());
            pDefinition.EndSelect();
         }

         // The second query appends its rows after the first query's, so entries are grouped by
         // query, not interleaved. Each carries its sort value for consumers that sort.
         if (!bIgnoreDefaultInUse)
         {
            // Get the user defined items afterwards
            pDefinition.Clear();
            pDefinition.Type_Id = aUdfGroups;
            pDefinition.Table_Id = 2;

            pDefinition.SubFilterStart(true, true);
            pDefinition.SetMaxValue(StringLookup.coe(70918), StringLookup.coe(17500), false);
            pDefinition.SetSortOrder(StringLookup.coe(27932));
            pDefinition.SubFilterEnd();

            if (pDefinition.Select(0))
            {
               do
               {
                  string sDescription = pDefinition.Description;
                  string pMaxValue;

                  if (bReference)
                  {
                     pMaxValue = System.Convert.ToString(pDefinition.Code_Id);
                  }
                  else
                  {
                     pMaxValue = sDescription;
                  }
                  AddOptionSorted(aOptionList, optionListId, sDescription, pMaxValue, ConvertOrderToString(pDefinition.CustomSort));
               }
               while (pDefinition.GetNext());

               pDefinition.EndSelect();
            }
         }    // bIgnoreDefaultInUse

         pDefinition.Clear();
         MxAccess.ReleaseComObject(pDefinition);
      }

      // Add the "everyone" option where the user is allowed to see it
      internal void AddUsersAndGroupsOptions(OptionList aOptionList, int optionListId, string aCurrentUserId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bNewRecord)
      {
         // The everyone entry always stores an empty value. Its label is the per-login override
         // when present, otherwise a fixed looked-up string.
         NameValueCollection pMasterValue;
         string sSelectedUserId = GetLoggedInUserId();

         pMasterValue = MxAbObject.GetCustomizedSharedStrings(MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString), sSelectedUserId);

         User pThisUser = GetLoggedInUser(m_sLoginString);
         // With a current value, the entry appears only for users with AllowPublicEntries, and the
         // record state is not consulted at all.
         if (0 != aCurrentUserId.Length)
         {
            if (pThisUser.Rights.AllowPublicEntries.Value) // Admin access to everyone
            {
               if (pMasterValue[StringLookup.coe(70825)] != null)
               {
                  AddOptionValue(aOptionList, optionListId, pMasterValue[StringLookup.coe(70825)], "");
               }
               else
               {
                  AddOptionValue(aOptionList, optionListId, StringLookup.coe(32287), "");
               }
            }
            return;
         }
         // With no current value, a new record follows the same rights rule, while a saved record
         // always gets the entry.
         if (bNewRecord == true)
         {
            if (pThisUser.Rights.AllowPublicEntries.Value)         // Admin access to everyone
            {
               if (pMasterValue[StringLookup.coe(70825)] != null)
               {
                  AddOptionValue(aOptionList, optionListId, pMasterValue[StringLookup.coe(70825)], "");
               }
               else
               {
                  AddOptionValue(aOptionList, optionListId, StringLookup.coe(32287), "");
               }
            }
         }
         else
         {
            if (pMasterValue[StringLookup.coe(70825)] != null)
            {
               AddOptionValue(aOptionList, optionListId, pMasterValue[StringLookup.coe(70825)], "");
            }
            else
            {
               AddOptionValue(aOptionList, optionListId, StringLookup.coe(32287), "");
            }
         }
      }

      // Add the "everyone" option for administrators
      internal void AddPublicUserOption(OptionList aOptionList, int optionListId)
      {
         NameValueCollection pMasterValue;
         string sSelectedUserId = GetLoggedInUserId();
         pMasterValue = MxAbObject.GetCustomizedSharedStrings(MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString), sSelectedUserId);

         // Unlike AddUsersAndGroupsOptions, only the rights decide; neither a current value nor
         // the record state plays a part.
         if (GetLoggedInUser(m_sLoginString).Rights.AllowPublicEntries.Value) // Admin access to everyone
         {
            if (pMasterValue[StringLookup.coe(70825)] != null)
            {
               AddOptionValue(aOptionList, optionListId, pMasterValue[StringLookup.coe(70825)], ""); // all
            }
            else
            {
               AddOptionValue(aOptionList, optionListId, StringLookup.coe(32287), ""); // all
            }
         }
      }

      // Add the current user or group of the record, even if it was deleted.
      internal void AddUserOption(OptionList pOptionList, int iOptionListId, string sCurrentUserId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bIncludeOldObjectIfSelected)
      {
         string sCurrentUserIdUseThis = sCurrentUserId;
         // An empty value adds nothing.
         if (0 == sCurrentUserId.Length)
         {
            return;
         }

         MxKey pMxKeyTryUseThis;
         try
         {
            // A value that is neither a user nor a group key, including one the MxKey constructor
            // rejects, is passed through User.GetUserKeyFromId first.
            pMxKeyTryUseThis = new MxKey(sCurrentUserId);
            // A valid key of either type is kept unchanged; anything else is converted, for
            // example a plain user id.
            if (!(pMxKeyTryUseThis.IsForObject(StringLookup.coe(23504)) || pMxKeyTryUseThis.IsForObject(StringLookup.coe(23509))))
            {
               sCurrentUserIdUseThis = User.GetUserKeyFromId(sCurrentUserId);
            }
         }
         catch (System.Exception)
         {
            sCurrentUserIdUseThis = User.GetUserKeyFromId(sCurrentUserId);
         }

         // Detect if already in list
         if (IsFieldValueInOptionList(pOptionList, sCurrentUserIdUseThis))
         {
            return;
         }

         // The key, with its single quotes doubled, is wrapped between two looked-up fragments and
         // passed to the access classes' ReadList as the condition, with 1 as the second argument.
         String sCurrentLabel = StringLookup.coe(30171) + sCurrentUserIdUseThis.Replace("'", "''") + StringLookup.coe(30251);
         string sReference = "";

         MxKey pMxKey = new MxKey(sCurrentUserIdUseThis);
         // For a user key, the first match's display name, or its id when that is empty, is shown.
         // No match produces a deleted-user label.
         if (pMxKey.IsForObject(StringLookup.coe(23504)))
         {
            UserAccess pUserAccess = new UserAccess(m_pMaHost, m_sLoginString);
            UserList pUserList = pUserAccess.ReadList(sCurrentLabel, 1);
            if (pUserList.Count > 0)
            {
               User pUser = pUserList[0];
               string sUserName;
               if (pUser.DisplayName.Length > 0)
               {
                  sUserName = pUser.DisplayName;
               }
               else
               {
                  sUserName = pUser.UserId.m_sValue;
               }
               sReference = sUserName;
            }
            else
            {
               // A user might have been deleted
               sReference = User.ComposeDeletedUserDisplayName(sCurrentUserIdUseThis);
            }
         }
         else if (pMxKey.IsForObject(StringLookup.coe(23509)))
         {
            GroupAccess pGroupAccess = new GroupAccess(m_pMaHost, m_sLoginString);

            // bIncludeOldObjectIfSelected receives bNewRecord from ReadList. When it is true, a
            // group that the logged-in user does not belong to is not added at all.
            if (bIncludeOldObjectIfSelected == true)
            {
               // If they don't have appropriate rights to see the group, then don't allow this special case
               string sOwnerKey = GetLoggedInUser(m_sLoginString).m_key.ToString();
               if (pGroupAccess.IsMemberOf(sCurrentUserIdUseThis, sOwnerKey) == false)
               {
                  return;
               }
            }

            pGroupAccess.m_bPopulateFieldLabels = false;
            GroupList pGroupList = pGroupAccess.ReadList(sCurrentLabel, 1);
            if (pGroupList.Count > 0)
            {
               Group pGroup = pGroupList[0];
               // Group names are bracketed with two looked-up strings. A group that cannot be
               // found also gets the label built by User.ComposeDeletedUserDisplayName.
               sReference = StringLookup.coe(29779) + pGroup.Name + StringLookup.coe(29781);
            }
            else
            {
               // A group might have been deleted
               sReference = User.ComposeDeletedUserDisplayName(sCurrentUserIdUseThis);
            }
         }
         // A value that is a key of neither type after conversion still gets an entry, with an
         // empty display text.
         AddOptionValue(pOptionList, iOptionListId, sReference, sCurrentUserIdUseThis);
      }  // BothGroupsForLoggedInUserOrDeletedObject

      // Add the logged in user and a group list
      internal void AddGroupOptions(OptionList pOptionList, int iOptionListId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bDistilled, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bIncludeInactive)
      {
         User pThisUser = GetLoggedInUser(m_sLoginString);
         string sUserLoggedInKey = pThisUser.m_key.ToString();

         // The logged-in user is added first, under their display name or their id, unless the
         // list already holds their key.
         if (IsFieldValueInOptionList(pOptionList, sUserLoggedInKey) == false)
         {
            string sUserName;
            if (pThisUser.DisplayName.Length > 0)
            {
               sUserName = pThisUser.DisplayName;
            }
            else
            {
               sUserName = pThisUser.UserId.m_sValue;
            }
            AddOptionValue(pOptionList, iOptionListId, sUserName, pThisUser.m_key.ToString());
         }

         GroupList pGroupList;
         // A distilled list reads every group with field labels turned off. Otherwise only the
         // logged-in user's groups are used.
         if (bDistilled)
         {
            using (GroupAccess pGroupAccess = new GroupAccess(m_pMaHost, m_sLoginString))
            {
               pGroupAccess.m_bPopulateFieldLabels = false;
               pGroupList = pGroupAccess.ReadList("", 0);
            }
         }
         else
         {
            pGroupList = GetGroupListForLoggedInUser(m_sLoginString);
         }

         // Groups are sorted by name. A duplicate name gets a looked-up suffix appended until it
         // is unique, so two groups named "Sales" both survive in the SortedList.
         SortedList aTreeKeys = new SortedList();
         foreach (Group a in pGroupList)
         {
            // Make a sortable tree structure..
            string sStringKey = a.Name.ToString();
            while (aTreeKeys.ContainsKey(sStringKey))
            {
               sStringKey = sStringKey + StringLookup.coe(60151);
            }
            aTreeKeys.Add(sStringKey, a);
         }

         // index this for quick lookups
         SortedList aIndex = new SortedList();
         // The index covers the values present before any group is added, and a group whose key is
         // already among them is skipped.
         foreach (Option pOption in pOptionList)
         {
            string pName = pOption.m_sFieldVal;
            if (!aIndex.ContainsKey(pName))
            {
               aIndex.Add(pOption.m_sFieldVal, null);
            }
         }

         foreach (Group pGroup in aTreeKeys.Values)
         {
            string sKey = pGroup.m_key.ToString();
            if (aIndex.ContainsKey(sKey))
               continue;
            // bIncludeInactive brackets the group names. Both branches store the group key.
            if (bIncludeInactive)
            {
               string sInternalGroupId = pGroup.m_key.ToString();
               string sInternalGroupName = pGroup.Name.m_sValue;
               AddOptionValue(pOptionList, iOptionListId, StringLookup.coe(29779) + sInternalGroupName + StringLookup.coe(29781), sInternalGroupId);
            }
            else
            {
               string sOriginalId = pGroup.m_key.ToString();
               AddOptionValue(pOptionList, iOptionListId, pGroup.Name.m_sValue, sOriginalId);
            }
         }
         return;
      }   // OwnerOrDeleted

      internal void AddGroupOptionsSimple(OptionList pOptionList, int iOptionListId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bDistilled)
      {
         // Group names are never bracketed on this path.
         AddGroupOptions(pOptionList, iOptionListId, bDistilled, false);
      }

      internal void AddCalendarAccessibleUserKeys(System.Collections.ArrayList aOptionList, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bCalendarOnlyIfBusyTime)
      {
         if (m_aSortedUserList == null)
         {
            GetSortedUserList();
         }

         string sLoggedInUser = GetLoggedInUserId();

         // The hash is keyed by the InternalGroupId of each of the logged-in user's groups. A
         // grant that names one of them counts as a group grant.
         GroupList aCurrentGroups = GetGroupListForLoggedInUser(m_sLoginString); // not distilled
         System.Collections.Hashtable aGroupMembership = new System.Collections.Hashtable();
         for (int i = 0; i < aCurrentGroups.Count; i++)
         {
            string sInternalGroupId = aCurrentGroups[i].InternalGroupId.m_sValue;
            aGroupMembership.Add(sInternalGroupId.ToString(), true);
         }

         // Examine the whole list of users and see if they are accessible by the shared permissions
         foreach (OptionListUser pUserInfo in m_aSortedUserList)
         {
            string sUserId = pUserInfo.sUserId;

            // The logged-in user is always included, by an exact id comparison. Other users are
            // skipped when their upper-cased id equals either of the two looked-up ids.
            if (0 == sUserId.ToString().CompareTo(sLoggedInUser))
            {
               aOptionList.Add(pUserInfo);
            }
            else if (0 != sUserId.ToUpper().CompareTo(StringLookup.coe(7172)) && 0 != sUserId.ToUpper().CompareTo(StringLookup.coe(7292)))
            {
               // Direct grants are checked first. A modify grant to the logged-in id or to the
               // looked-up value always counts; read grants count only when
               // bCalendarOnlyIfBusyTime is false. For example, ANN with read granted to JOE
               // appears for JOE only when the flag is false.
               if (0 == pUserInfo.sCalendarModify.CompareTo(sLoggedInUser) || 0 == pUserInfo.sCalendarModify.CompareTo(StringLookup.coe(24551)) || (0 == pUserInfo.sCalendarRead.CompareTo(sLoggedInUser) && !bCalendarOnlyIfBusyTime) || (0 == pUserInfo.sCalendarRead.CompareTo(StringLookup.coe(24551)) && !bCalendarOnlyIfBusyTime))
               {
                  aOptionList.Add(pUserInfo);
               }
               else if (aGroupMembership.ContainsKey(pUserInfo.sCalendarModify))
               {
                  aOptionList.Add(pUserInfo);
               }
               else if (aGroupMembership.ContainsKey(pUserInfo.sCalendarRead))
               {
                  // A group read grant also counts only when the flag is false. The branches are
                  // exclusive, so each user is added at most once.
                  if (!bCalendarOnlyIfBusyTime)
                  {
                     aOptionList.Add(pUserInfo);
                  }
               }
            }
         }
         return;
      }   // UsersOptionList

      internal void AddCalendarAccessibleUsers(OptionList aOptionList, int optionListId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bCalendarOnlyIfBusyTime)
      {
         if (m_aSortedUserList == null)
         {
            GetSortedUserList();
         }

         string sLoggedInUser = GetLoggedInUserId();

         GroupList aCurrentGroups = GetGroupListForLoggedInUser(m_sLoginString); // not distilled
         System.Collections.Hashtable aGroupMembership = new System.Collections.Hashtable();
         for (int i = 0; i < aCurrentGroups.Count; i++)
         {
            string sInternalGroupId = aCurrentGroups[i].InternalGroupId.m_sValue;
            aGroupMembership.Add(sInternalGroupId.ToString(), true);
         }

         // Examine the whole list of users and see if they are accessible by the shared permissions
         foreach (OptionListUser pUserInfo in m_aSortedUserList)
         {
            // Same rules as AddCalendarAccessibleUserKeys, but each match becomes an option with
            // the display name and the user key.
            string sUserDisplayName = pUserInfo.sDisplayName;
            string sUserId = pUserInfo.sUserId;
            string sKeyValue = pUserInfo.sUserKey;

            if (0 == sUserId.CompareTo(sLoggedInUser))
            {
               AddOptionValue(aOptionList, optionListId, sUserDisplayName, sKeyValue);
            }
            else if (0 != sUserId.ToUpper().CompareTo(StringLookup.coe(7172)) && 0 != sUserId.ToUpper().CompareTo(StringLookup.coe(7292)))
            {
               if (0 == pUserInfo.sCalendarModify.CompareTo(sLoggedInUser) || 0 == pUserInfo.sCalendarModify.CompareTo(StringLookup.coe(24551)) || (0 == pUserInfo.sCalendarRead.CompareTo(sLoggedInUser) && !bCalendarOnlyIfBusyTime) || (0 == pUserInfo.sCalendarRead.CompareTo(StringLookup.coe(24551)) && !bCalendarOnlyIfBusyTime))
               {
                  AddOptionValue(aOptionList, optionListId, sUserDisplayName, sKeyValue);
               }
               else if (aGroupMembership.ContainsKey(pUserInfo.sCalendarModify))
               {
                  AddOptionValue(aOptionList, optionListId, sUserDisplayName, sKeyValue);
               }
               else if (aGroupMembership.ContainsKey(pUserInfo.sCalendarRead))
               {
                  if (!bCalendarOnlyIfBusyTime)
                  {
                     AddOptionValue(aOptionList, optionListId, sUserDisplayName, sKeyValue);
                  }
               }
            }
         }
         return;
      }   // UsersOptionList

      internal void AddUsersWhoCanSeeCalendar(OptionList aOptionList, int optionListId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bCalendarOnlyIfBusyTime)
      {
         if (m_aSortedUserList == null)
         {
            GetSortedUserList();
         }

         // A single GroupAccess is reused for every group read in the loop.
         GroupAccess pGroupAccess = new GroupAccess(m_pMaHost, m_sLoginString);
         string sLoggedInUser = GetLoggedInUserId();

         foreach (OptionListUser pUserInfo in m_aSortedUserList)
         {
            string sUserDisplayName = pUserInfo.sDisplayName;
            string sUserId = pUserInfo.sUserId;
            string sKeyValue = pUserInfo.sUserKey;

            // The self check comes before the check on the two looked-up ids, so a logged-in user
            // whose id is one of them still appears.
            if (0 == sUserId.CompareTo(sLoggedInUser))
            {
               // Self, always add it
               AddOptionValue(aOptionList, optionListId, sUserDisplayName, sKeyValue);
            }
            else if (0 != sUserId.ToUpper().CompareTo(StringLookup.coe(7172)) && 0 != sUserId.ToUpper().CompareTo(StringLookup.coe(7292)))
            {
               // The logged-in user's own grants are compared with each other user's key. Modify
               // grants always count; busy grants count only when the flag is false.
               User pLoggedInUserCopy = GetLoggedInUser(m_sLoginString);
               if (0 == pLoggedInUserCopy.Calendar.UserModify.m_sValue.CompareTo(sKeyValue))
               {
                  AddOptionValue(aOptionList, optionListId, sUserDisplayName, sKeyValue);
               }
               else if (0 == pLoggedInUserCopy.Calendar.UserModify.m_sValue.CompareTo(StringLookup.coe(24551)))
               {
                  AddOptionValue(aOptionList, optionListId, sUserDisplayName, sKeyValue);
               }
               else if (0 == pLoggedInUserCopy.Calendar.UserBusy.m_sValue.CompareTo(sKeyValue) && !bCalendarOnlyIfBusyTime)
               {
                  AddOptionValue(aOptionList, optionListId, sUserDisplayName, sKeyValue);
               }
               else if (0 == pLoggedInUserCopy.Calendar.UserBusy.m_sValue.CompareTo(StringLookup.coe(24551)) && !bCalendarOnlyIfBusyTime)
               {
                  AddOptionValue(aOptionList, optionListId, sUserDisplayName, sKeyValue);
               }
               else
               {
                  // Look to see if the calendar is shared through a group of this user
                  pGroupAccess.m_bPopulateFieldLabels = false;
                  // When no direct grant matches, the groups containing this user are read, one
                  // query per remaining user, with the key's quotes doubled.
                  string sGroupSql = StringLookup.coe(30171) + sKeyValue.Replace("'", "''") + StringLookup.coe(30251);
                  GroupList pGroupList = pGroupAccess.ReadList(sGroupSql, 0);

                  for (int iIndex = 0; iIndex < pGroupList.Count; iIndex++)
                  {
                     Group pGroup = pGroupList[iIndex];
                     // The first group named in a grant adds the user and ends the group loop.
                     if (0 == pLoggedInUserCopy.Calendar.UserModify.m_sValue.CompareTo(pGroup.m_key.ToString()))
                     {
                        AddOptionValue(aOptionList, optionListId, sUserDisplayName, sKeyValue);
                        break;
                     }
                     if (0 == pLoggedInUserCopy.Calendar.UserBusy.m_sValue.CompareTo(pGroup.m_key.ToString()) && !bCalendarOnlyIfBusyTime)
                     {
                        AddOptionValue(aOptionList, optionListId, sUserDisplayName, sKeyValue);
                        break;
                     }
                  }
               }
            }
         }
         return;
      }   // CalendarList

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// EN: Build a user list based on the hotlist security credential of all active users
      /// </summary>
      /// <param name="aOptionList"></param>
      /// <param name="bHotlistOnlyIfBusyTime"></param>
      internal void AddHotlistAccessibleUserKeys(System.Collections.ArrayList aOptionList, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bHotlistOnlyIfBusyTime)
      {
         if (m_aSortedUserList == null)
         {
            GetSortedUserList();
         }

         // Same rules as the calendar keys variant, read from the hotlist grant fields instead.
         string sLoggedInUser = GetLoggedInUserId();

         GroupList aCurrentGroups = GetGroupListForLoggedInUser(m_sLoginString); // not distilled
         System.Collections.Hashtable aGroupMembership = new System.Collections.Hashtable();
         for (int i = 0; i < aCurrentGroups.Count; i++)
         {
            string sInternalGroupId = aCurrentGroups[i].InternalGroupId.m_sValue;
            aGroupMembership.Add(sInternalGroupId.ToString(), true);
         }

         foreach (OptionListUser pUserInfo in m_aSortedUserList)
         {
            string sUserId = pUserInfo.sUserId;

            if (0 == sUserId.ToString().CompareTo(sLoggedInUser))
            {
               aOptionList.Add(pUserInfo);
            }
            else if (0 != sUserId.ToUpper().CompareTo(StringLookup.coe(7172)) && 0 != sUserId.ToUpper().CompareTo(StringLookup.coe(7292)))
            {
               if (0 == pUserInfo.sHotlistModify.CompareTo(sLoggedInUser) || 0 == pUserInfo.sHotlistModify.CompareTo(StringLookup.coe(24551)) || (0 == pUserInfo.sHotlistRead.CompareTo(sLoggedInUser) && !bHotlistOnlyIfBusyTime) || (0 == pUserInfo.sHotlistRead.CompareTo(StringLookup.coe(24551)) && !bHotlistOnlyIfBusyTime))
               {
                  aOptionList.Add(pUserInfo);
               }
               else if (aGroupMembership.ContainsKey(pUserInfo.sHotlistModify))
               {
                  aOptionList.Add(pUserInfo);
               }
               else if (aGroupMembership.ContainsKey(pUserInfo.sHotlistRead))
               {
                  if (!bHotlistOnlyIfBusyTime)
                  {
                     aOptionList.Add(pUserInfo);
                  }
               }
            }
         }
         return;
      }   // HotlistList

      internal void AddHotlistAccessibleUserList(UserList aOptionList, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bHotlistOnlyIfBusyTime)
      {
         string sLoggedInUser = GetLoggedInUserId();
         // This variant compares grants with the key built by User.GetUserKeyFromId and group grants with each
         // group's m_key. The cached-list variants use the raw id and InternalGroupId instead.
         string sLoggedInUserKey = User.GetUserKeyFromId(sLoggedInUser);

         // Uses the light user cache rather than m_aSortedUserList, so this variant returns User
         // objects.
         if (m_pUserListCache == null)
         {
            UserAccess pUserAccess = new UserAccess(m_pMaHost, m_sLoginString);
            m_pUserListCache = pUserAccess.ReadListLight("", 0);
         }

         GroupList aCurrentGroups = GetGroupListForLoggedInUser(m_sLoginString); // not distilled
         System.Collections.Hashtable aGroupMembership = new System.Collections.Hashtable();
         for (int i = 0; i < aCurrentGroups.Count; i++)
         {
            // create a hash of user groups
            string gi = aCurrentGroups[i].m_key.ToString();
            // The hash is keyed by group keys, the form of group grant this variant compares
            // against.
            aGroupMembership.Add(gi, true);
         }

         // Examine the whole list of users and see if they share their hotlist with the logged in user
         for (int iIndex = 0; iIndex < m_pUserListCache.Count; iIndex++)
         {
            User pUser = m_pUserListCache[iIndex];

            // check if this user is a valid user. If not, skip it.
            if (0 == pUser.UserId.m_sValue.ToUpper().CompareTo(StringLookup.coe(7172)) || 0 == pUser.UserId.m_sValue.ToUpper().CompareTo(StringLookup.coe(7292)))
            {
               continue;
            }

            // The two looked-up ids are skipped before the self check, so a logged-in user with
            // one of them is not listed. All conditions are joined by OR, so each user is added at
            // most once; with bHotlistOnlyIfBusyTime true, a user whose only grant is a busy grant
            // is left out.
            if (0 == pUser.UserId.m_sValue.CompareTo(sLoggedInUser)
               || 0 == pUser.Calendar.HotlistUserModify.m_sValue.CompareTo(sLoggedInUserKey)
               || 0 == pUser.Calendar.HotlistUserModify.m_sValue.CompareTo(StringLookup.coe(24551))
               || (0 == pUser.Calendar.HotlistUserBusy.m_sValue.CompareTo(sLoggedInUserKey) && !bHotlistOnlyIfBusyTime)
               || (0 == pUser.Calendar.HotlistUserBusy.m_sValue.CompareTo(StringLookup.coe(24551)) && !bHotlistOnlyIfBusyTime)
               || aGroupMembership.ContainsKey(pUser.Calendar.HotlistUserModify.m_sValue)
               || (aGroupMembership.ContainsKey(pUser.Calendar.HotlistUserBusy.m_sValue) && !bHotlistOnlyIfBusyTime))
            {
               aOptionList.Add(pUser);
            }
         }
         return;
      }   // HotlistOptionList

      internal void AddHotlistAccessibleUsers(OptionList aOptionList, int optionListId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bHotlistOnlyIfBusyTime)
      {
         if (m_aSortedUserList == null)
         {
            GetSortedUserList();
         }

         string sLoggedInUser = GetLoggedInUserId();

         GroupList aCurrentGroups = GetGroupListForLoggedInUser(m_sLoginString); // not distilled
         System.Collections.Hashtable aGroupMembership = new System.Collections.Hashtable();
         for (int i = 0; i < aCurrentGroups.Count; i++)
         {
            string sInternalGroupId = aCurrentGroups[i].InternalGroupId.m_sValue;
            aGroupMembership.Add(sInternalGroupId.ToString(), true);
         }

         foreach (OptionListUser pUserInfo in m_aSortedUserList)
         {
            string sUserDisplayName = pUserInfo.sDisplayName;
            string sUserId = pUserInfo.sUserId;
            string sKeyValue = pUserInfo.sUserKey;

            // Here too the looked-up ids are skipped first. Then the logged-in user is added and
            // the grant checks are skipped for them.
            if (0 == sUserId.ToUpper().CompareTo(StringLookup.coe(7172)) || 0 == sUserId.ToUpper().CompareTo(StringLookup.coe(7292)))
            {
               continue;
            }
            if (0 == sUserId.ToString().CompareTo(sLoggedInUser))
            {
               AddOptionValue(aOptionList, optionListId, sUserDisplayName, sKeyValue);
               continue;
            }
            // Compares the grants with the logged-in user's raw id, as the calendar variants do.
            if (0 == pUserInfo.sHotlistModify.CompareTo(sLoggedInUser) || 0 == pUserInfo.sHotlistModify.CompareTo(StringLookup.coe(24551)) || (0 == pUserInfo.sHotlistRead.CompareTo(sLoggedInUser) && !bHotlistOnlyIfBusyTime) || (0 == pUserInfo.sHotlistRead.CompareTo(StringLookup.coe(24551)) && !bHotlistOnlyIfBusyTime))
            {
               AddOptionValue(aOptionList, optionListId, sUserDisplayName, sKeyValue);
            }
            else if (aGroupMembership.ContainsKey(pUserInfo.sHotlistModify))
            {
               AddOptionValue(aOptionList, optionListId, sUserDisplayName, sKeyValue);
            }
            else if (aGroupMembership.ContainsKey(pUserInfo.sHotlistRead))
            {
               if (!bHotlistOnlyIfBusyTime)
               {
                  AddOptionValue(aOptionList, optionListId, sUserDisplayName, sKeyValue);
               }
            }
         }
         return;
      }   // HotlistList

      internal void AddUsersWhoCanSeeHotlist(OptionList aOptionList, int optionListId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bHotlistOnlyIfBusyTime)
      {
         // The logged-in user's own hotlist grants are compared with each cached light user.
         User pThisUser = GetLoggedInUser(m_sLoginString);

         if (m_pUserListCache == null)
         {
            UserAccess pUserAccess = new UserAccess(m_pMaHost, m_sLoginString);
            m_pUserListCache = pUserAccess.ReadListLight("", 0);
         }

         GroupAccess pGroupAccess = new GroupAccess(m_pMaHost, m_sLoginString);

         User pUser;
         string sUserDisplayName;
         string sUserId;
         for (int iIndex = 0; iIndex < m_pUserListCache.Count; iIndex++)
         {
            pUser = m_pUserListCache[iIndex];

            // The display name falls back to the user id.
            if (pUser.DisplayName.Length > 0)
            {
               sUserDisplayName = pUser.DisplayName;
            }
            else
            {
               sUserDisplayName = pUser.UserId.m_sValue;
            }

            // is the logged in user the current "user"?
            sUserId = pUser.UserId.m_sValue;
            // The self check runs before the check on the two looked-up ids.
            if (0 == sUserId.CompareTo(pThisUser.UserId.m_sValue))
            {
               AddOptionValue(aOptionList, optionListId, sUserDisplayName, pUser.m_key.ToString());
               continue;
            }

            // check if this user is a valid user. If not, skip it.
            if (0 == sUserId.ToUpper().CompareTo(StringLookup.coe(7172)) || 0 == sUserId.ToUpper().CompareTo(StringLookup.coe(7292)))
            {
               continue;
            }

            string sUserKey = pUser.m_key.ToString();
            // Each direct match adds the user and moves to the next one. Modify grants are checked
            // before busy grants.
            if (0 == pThisUser.Calendar.HotlistUserModify.m_sValue.CompareTo(sUserKey))
            {
               AddOptionValue(aOptionList, optionListId, sUserDisplayName, pUser.m_key.ToString());
               continue;
            }
            if (0 == pThisUser.Calendar.HotlistUserModify.m_sValue.CompareTo(StringLookup.coe(24551)))
            {
               AddOptionValue(aOptionList, optionListId, sUserDisplayName, pUser.m_key.ToString());
               continue;
            }
            if (0 == pThisUser.Calendar.HotlistUserBusy.m_sValue.CompareTo(sUserKey) && !bHotlistOnlyIfBusyTime)
            {
               AddOptionValue(aOptionList, optionListId, sUserDisplayName, pUser.m_key.ToString());
               continue;
            }
            if (0 == pThisUser.Calendar.HotlistUserBusy.m_sValue.CompareTo(StringLookup.coe(24551)) && !bHotlistOnlyIfBusyTime)
            {
               AddOptionValue(aOptionList, optionListId, sUserDisplayName, pUser.m_key.ToString());
               continue;
            }

            // check the groups of the user
            {
               // When no direct grant matches, the groups of this user are read, one query per
               // user, and the first group named by a grant adds them.
               pGroupAccess.m_bPopulateFieldLabels = false; // don't distill
               string sSqlWhere = StringLookup.coe(30171) + sUserKey.Replace("'", "''") + StringLookup.coe(30251);
               GroupList aGroupList = pGroupAccess.ReadList(sSqlWhere, 0);

               for (int iCount = 0; iCount < aGroupList.Count; iCount++)
               {
                  Group aGroup = aGroupList[iCount];

                  if (0 == pThisUser.Calendar.HotlistUserModify.m_sValue.CompareTo(aGroup.m_key.ToString()))
                  {
                     AddOptionValue(aOptionList, optionListId, sUserDisplayName, pUser.m_key.ToString());
                     break;
                  }

                  if (0 == pThisUser.Calendar.HotlistUserBusy.m_sValue.CompareTo(aGroup.m_key.ToString()) && !bHotlistOnlyIfBusyTime)
                  {
                     AddOptionValue(aOptionList, optionListId, sUserDisplayName, pUser.m_key.ToString());
                     break;
                  }
               }
            }
         }
         return;
      }   // HotlistOptionList

      internal void AddFiveWayDetailOptions(OptionList aOptionList, int optionListId, int iOptionFilterType)
      {
         string sEmptyString = "";
         // A blank entry always comes first. Filter types 1 to 5 each select a detail group; other
         // values leave only the blank.
         AddOptionValue(aOptionList, optionListId, sEmptyString, sEmptyString);
         switch (iOptionFilterType)
         {
            default: break;
            case 1: AddDetailDefOptionList(aOptionList, optionListId, 60046, false, false); break;
            case 2: AddDetailDefOptionList(aOptionList, optionListId, 60047, false, false); break;
            case 3: AddDetailDefOptionList(aOptionList, optionListId, 60048, false, false); break;
            case 4: AddDetailDefOptionList(aOptionList, optionListId, 60049, false, false); break;
            case 5: AddDetailDefOptionList(aOptionList, optionListId, 60050, false, false); break;
         }
      }

      internal void AddFourWayDetailOptions(OptionList aOptionList, int optionListId, int iOptionFilterType)
      {
         string sEmptyString = "";
         // A blank entry always comes first. Filter types 1 to 4 each select a detail group; other
         // values leave only the blank.
         AddOptionValue(aOptionList, optionListId, sEmptyString, sEmptyString);
         switch (iOptionFilterType)
         {
            default: break;
            case 1: AddDetailDefOptionList(aOptionList, optionListId, 60020, false, false); break;
            case 2: AddDetailDefOptionList(aOptionList, optionListId, 60021, false, false); break;
            case 3: AddDetailDefOptionList(aOptionList, optionListId, 60042, false, false); break;
            case 4: AddDetailDefOptionList(aOptionList, optionListId, 60043, false, false); break;
         }
      }

      internal void AddNoteOptions(OptionList aOptionList, int optionListId, int iOptionFilterType)
      {
         Note pNote = new Note();
         pNote.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
         pNote.OwnerAddressBookUserId = GetLoggedInUserId();

         AddOptionValue(aOptionList, optionListId, pNote.GetFieldLabel(Note.NoteField.TrackingMessageReceivers), StringLookup.coe(17500));
         AddOptionValue(aOptionList, optionListId, pNote.GetFieldLabel(Note.NoteField.TrackingMessageCC), StringLookup.coe(17502));
         // Filter types 0 to 3 add author, approver and modifier, and types 0 and 1 also add four
         // dates. Types 0 and 1 give 13 entries, 2 and 3 give 9, and any other value gives 6.
         if (iOptionFilterType == 0 || iOptionFilterType == 1 || iOptionFilterType == 2 || iOptionFilterType == 3)
         {
            AddOptionValue(aOptionList, optionListId, pNote.GetFieldLabel(Note.NoteField.Author), StringLookup.coe(17504));
            AddOptionValue(aOptionList, optionListId, pNote.GetFieldLabel(Note.NoteField.ApprovedByResource), StringLookup.coe(70847));
            AddOptionValue(aOptionList, optionListId, pNote.GetFieldLabel(Note.NoteField.ModifiedByResource), StringLookup.coe(38055));
         }
         if (iOptionFilterType == 0 || iOptionFilterType == 1)
         {
            AddOptionValue(aOptionList, optionListId, pNote.GetFieldLabel(Note.NoteField.CreationDateResource), StringLookup.coe(38057));
            AddOptionValue(aOptionList, optionListId, pNote.GetFieldLabel(Note.NoteField.ModificationDateResource), StringLookup.coe(70722));
            AddOptionValue(aOptionList, optionListId, pNote.GetFieldLabel(Note.NoteField.AdminReviewDateResource), StringLookup.coe(70724));
            AddOptionValue(aOptionList, optionListId, pNote.GetFieldLabel(Note.NoteField.SupportReviewDateResource), StringLookup.coe(70727));
         }
         AddOptionValue(aOptionList, optionListId, pNote.GetFieldLabel(Note.NoteField.Subject), StringLookup.coe(30823));
         AddOptionValue(aOptionList, optionListId, pNote.GetFieldLabel(Note.NoteField.Priority), StringLookup.coe(92139));
         AddOptionValue(aOptionList, optionListId, pNote.GetFieldLabel(Note.NoteField.AccountResource), StringLookup.coe(70730));
         AddOptionValue(aOptionList, optionListId, pNote.GetFieldLabel(Note.NoteField.Assigned), StringLookup.coe(52522));
      }

      internal void AddAdditionalDetailOptions(OptionList aOptionList, int optionListId)
      {
         // Group 60200 is not cached, so every call reads the host.
         AddDetailDefOptionList(aOptionList, optionListId, 60200, false, false);
      }

      internal void AddOpportunityOptions(OptionList aOptionList, int optionListId)
      {
         // Six entries whose labels come from Opportunity.GetStringValue with this assembly's
         // resources. Their stored values are looked-up strings.
         Opportunity pOpportunity = new Opportunity();
         pOpportunity.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
         pOpportunity.OwnerAddressBookUserId = GetLoggedInUserId();

         ResourceManager pResManager = new ResourceManager(StringLookup.coe(30809), GetType().Assembly);
         AddOptionValue(aOptionList, optionListId, pOpportunity.GetStringValue(pResManager, StringLookup.coe(51408)), StringLookup.coe(17500));
         AddOptionValue(aOptionList, optionListId, pOpportunity.GetStringValue(pResManager, StringLookup.coe(51338)), StringLookup.coe(17504));
         AddOptionValue(aOptionList, optionListId, pOpportunity.GetStringValue(pResManager, StringLookup.coe(51372)), StringLookup.coe(38055));
         AddOptionValue(aOptionList, optionListId, pOpportunity.GetStringValue(pResManager, StringLookup.coe(51271)), StringLookup.coe(38057));
         AddOptionValue(aOptionList, optionListId, pOpportunity.GetStringValue(pResManager, StringLookup.coe(51299)), StringLookup.coe(30823));
         AddOptionValue(aOptionList, optionListId, pOpportunity.GetStringValue(pResManager, StringLookup.coe(51204)), StringLookup.coe(92137));
      }

      internal void AddOppRatingOptions(OptionList aOptionList, int optionListId, int iOptionFilterType)
      {
         // Duplicate checking is decided before the blank entry is added. On an empty list the
         // first batch is added whole; later calls on the same list skip any rating whose display
         // text is already present.
         bool bCheckDuplicates = 0 < aOptionList.Count;
         // Any type other than 10, 11, 12 and 16 adds nothing, not even the blank entry.
         if (10 != iOptionFilterType && 11 != iOptionFilterType && 12 != iOptionFilterType && 16 != iOptionFilterType)
         {
            return;
         }

         // Every accepted call adds its own blank entry, so the list built by
         // AddOppRatingOptionGroup holds four of them.
         AddOptionValue(aOptionList, optionListId, "", StringLookup.coe(17500));
         BridaTix.IOppRating pOppRating = m_pMaHost.CreateObject(StringLookup.coe(67417), m_sLoginString) as BridaTix.IOppRating;
         pOppRating.Clear();
         pOppRating.Type = iOptionFilterType;
         pOppRating.SetSortOrder(StringLookup.coe(2801));
         if (pOppRating.Select(0))
         {
            do
            {
               string sLabel = pOppRating.Name;
               // The stored value is the rating id as text.
               string slongValue = System.Convert.ToString(pOppRating.OppRating_Id);
               if (bCheckDuplicates)
               {
                  bool bFound = false;
                  foreach (Option aOption in aOptionList)
                  {
                     string _slValueOld = aOption.m_sDisplayVal;
                     if (0 == sLabel.CompareTo(_slValueOld))
                     {
                        bFound = true;
                        break;
                     }
                  }
                  if (bFound)
                  {
                     continue; // it exists in our list so we skip it.
                  }
               }
               AddOptionValue(aOptionList, optionListId, sLabel, slongValue);
            }
            while (pOppRating.GetNext());
            pOppRating.EndSelect();
         }
         MxAccess.ReleaseComObject(pOppRating);
      }  // OpportunityRatings

      internal void AddOppRatingOptionGroup(OptionList aOptionList, int optionListId)
      {
         AddOppRatingOptions(aOptionList, optionListId, 10);
         AddOppRatingOptions(aOptionList, optionListId, 11);
         AddOppRatingOptions(aOptionList, optionListId, 12);
         AddOppRatingOptions(aOptionList, optionListId, 16);
      }

      internal void AddOppRateHighOptions(OptionList aOptionList, int optionListId)
      {
         BridaTix.IOppRating pOppRating = m_pMaHost.CreateObject(StringLookup.coe(67417), m_sLoginString) as BridaTix.IOppRating;

         pOppRating.Clear();
         // Only ratings of type 9 are read, in the same looked-up sort order as the other rating
         // reads.
         pOppRating.Type = 9;
         pOppRating.SetSortOrder(StringLookup.coe(2801));

         if (pOppRating.Select(0))
         {
            do
            {
               string sName = pOppRating.Name;
               string sKey = System.Convert.ToString(pOppRating.High_Rate);
               AddOptionValue(aOptionList, optionListId, sName, sKey);
            }
            while (pOppRating.GetNext());
            pOppRating.EndSelect();
         }

         MxAccess.ReleaseComObject(pOppRating);
      }   // QuoteFrom

      internal void AddSalesProcessOptions(OptionList aOptionList, int optionListId)
      {
         BridaTix.ISalesProcessTbl pProcessTbl = m_pMaHost.CreateObject(StringLookup.coe(65612), m_sLoginString) as BridaTix.ISalesProcessTbl;
         BridaTix.ISalesProcessStageTbl pStageTbl = m_pMaHost.CreateObject(StringLookup.coe(66259), m_sLoginString) as BridaTix.ISalesProcessStageTbl;

         pProcessTbl.Clear();
         pProcessTbl.Type = 0;
         pProcessTbl.SetSortOrder(StringLookup.coe(27932));

         if (pProcessTbl.Select(0))
         {
            do
            {
               // Only processes with stages
               pStageTbl.Clear();
               pStageTbl.Process_Id = pProcessTbl.Process_Id;
               pStageTbl.Process_Number = pProcessTbl.Process_Number;
               // Select(1) only checks that the process has at least one stage. The stage row is
               // closed at once, and processes without stages are skipped.
               if (pStageTbl.Select(1))
               {
                  pStageTbl.EndSelect();

                  string sDescription;
                  string sKey;

                  sDescription = pProcessTbl.Description;
                  // The key combines the process id and process number through
                  // SalesProcess.CreateKey.
                  sKey = SalesProcess.CreateKey(pProcessTbl.Process_Id, pProcessTbl.Process_Number);
                  AddOptionValue(aOptionList, optionListId, sDescription, sKey);
               }
            }
            while (pProcessTbl.GetNext());
            pProcessTbl.EndSelect();
         }
         else
         {
            int iErrorCode = pProcessTbl.GetLastEventCode();

            // Code 2007 gives an empty list; other codes throw.
            if (iErrorCode != 2007)
               throw new MxMaAccessReadException(pProcessTbl.GetLastEventDesc());
         }
         MxAccess.ReleaseComObject(pProcessTbl);
         MxAccess.ReleaseComObject(pStageTbl);
      }   // SalesProcesses

      internal void AddSalesProcessStageOptions(OptionList aOptionList, int optionListId)
      {
         BridaTix.ISalesProcessTbl pProcessTbl = m_pMaHost.CreateObject(StringLookup.coe(65612), m_sLoginString) as BridaTix.ISalesProcessTbl;
         BridaTix.ISalesProcessStageTbl pStageTbl = m_pMaHost.CreateObject(StringLookup.coe(66259), m_sLoginString) as BridaTix.ISalesProcessStageTbl;

         pProcessTbl.Clear();
         pProcessTbl.Type = 0;
         pProcessTbl.SetSortOrder(StringLookup.coe(27932));

         if (pProcessTbl.Select(0))
         {
            do
            {
               pStageTbl.Clear();
               pStageTbl.Process_Id = pProcessTbl.Process_Id;
               pStageTbl.Process_Number = pProcessTbl.Process_Number;
               // Stages of each process are read in a looked-up order, and the process loop
               // decides the outer grouping.
               pStageTbl.SetSortOrder(StringLookup.coe(70732));
               if (pStageTbl.Select(0))
               {
                  do
                  {
                     // Each stage is labelled with its own description, followed by the process
                     // description between two looked-up strings.
                     string sDescription = pStageTbl.Description + StringLookup.coe(18642) + pProcessTbl.Description + StringLookup.coe(18645);
                     // The key formats the stage id and stage number with a looked-up format
                     // string.
                     string sKey = String.Format(StringLookup.coe(65721), pStageTbl.Stage_Id, pStageTbl.Stage_Number);
                     AddOptionValue(aOptionList, optionListId, sDescription, sKey);
                  }
                  while (pStageTbl.GetNext());
               }
            }
            while (pProcessTbl.GetNext());
            pProcessTbl.EndSelect();
         }
         else
         {
            int iErrorCode = pProcessTbl.GetLastEventCode();

            if (iErrorCode != 2007)
               throw new MxMaAccessReadException(pProcessTbl.GetLastEventDesc());
         }
         MxAccess.ReleaseComObject(pProcessTbl);
         MxAccess.ReleaseComObject(pStageTbl);
      }   // SettingsProcesses

      internal void AddStrategyOptions(OptionList aOptionList, int optionListId, int iOptionFilterType)
      {
         // One MxKey is reused. ToString is called for every row, so each option keeps its own key
         // text.
         MxKey pMxKey = new MxKey();
         pMxKey.ObjectName = StringLookup.coe(15948);

         BridaTix.IStrategy pStrategy = m_pMaHost.CreateObject(StringLookup.coe(14284), m_sLoginString) as BridaTix.IStrategy;
         // Only strategies with Strat_Type 0 and Dynamic_Strat 0 are read.
         pStrategy.Strat_Type = 0;
         pStrategy.Dynamic_Strat = 0;
         // Types 1 and 3 set Step_Count directly, and type 2 puts the zero condition in a (true,
         // true) sub-filter. Any other value adds no step condition.
         switch (iOptionFilterType)
         {
            case 1:
               pStrategy.Step_Count = 0;
               break;
            case 2:
               pStrategy.SubFilterStart(true, true);
               pStrategy.Step_Count = 0;
               pStrategy.SubFilterEnd();
               break;
            case 3:
               pStrategy.Step_Count = 93837;
               break;
            default:
               break;
         }
         if (pStrategy.Select(0))
         {
            do
            {
               pMxKey.Value = System.Convert.ToString(pStrategy.Strategy_Id);

               AddOptionValue(aOptionList, optionListId, pStrategy.Name, pMxKey.ToString());
            }
            while (pStrategy.GetNext());
            pStrategy.EndSelect();
         }
         else
         {
            int iErrorCode = pStrategy.GetLastEventCode();

            if (iErrorCode != 2007)
               throw new MxMaAccessReadException(pStrategy.GetLastEventDesc());
         }
         pStrategy.Clear();
         MxAccess.ReleaseComObject(pStrategy);
      }   // SimpleObjectsToAOptionList

      internal void AddCurrencyOptions(OptionList aOptionList, int optionListId)
      {
         BridaTix.ICurrency pCurrency = m_pMaHost.CreateObject(StringLookup.coe(7869), m_sLoginString) as BridaTix.ICurrency;
         pCurrency.Clear();
         // Only currencies with Status 0 are read. Each value is a currency MxKey holding
         // Currency_Id.
         pCurrency.Status = 0;
         pCurrency.SetSortOrder(StringLookup.coe(2801));
         if (pCurrency.Select(0))
         {
            do
            {
               MxKey pMxKey = new MxKey();
               pMxKey.ObjectName = StringLookup.coe(7869);
               pMxKey.Value = pCurrency.Currency_Id;

               AddOptionValue(aOptionList, optionListId, pCurrency.Name.ToString(), pMxKey.ToString());
            }
            while (pCurrency.GetNext());
            pCurrency.EndSelect();
         }
         pCurrency.Clear();
         MxAccess.ReleaseComObject(pCurrency);
      }

      internal void AddResourceLabelOptions(OptionList aOptionList, int optionListId)
      {
         // Three labels straight from the resource file of Note's assembly, with no per-login
         // override.
         ResourceManager pResManager = new ResourceManager(StringLookup.coe(30809), Assembly.GetAssembly(typeof(Note)));

         AddOptionValue(aOptionList, optionListId, pResManager.GetString(StringLookup.coe(70750)), StringLookup.coe(17500));
         AddOptionValue(aOptionList, optionListId, pResManager.GetString(StringLookup.coe(70672)), StringLookup.coe(17502));
         AddOptionValue(aOptionList, optionListId, pResManager.GetString(StringLookup.coe(76741)), StringLookup.coe(17504));
      }

      internal void AddTerritoryOptions(OptionList aOptionList, int optionListId)
      {
         // Territories sorted by the looked-up order. Each value is a territory MxKey holding
         // Territory_Id.
         BridaTix.ITerritory pTerritory = m_pMaHost.CreateObject(StringLookup.coe(30946), m_sLoginString) as BridaTix.ITerritory;
         pTerritory.Clear();
         pTerritory.SetSortOrder(StringLookup.coe(2801));
         if (pTerritory.Select(0))
         {
            do
            {
               MxKey pMxKey = new MxKey();
               pMxKey.ObjectName = StringLookup.coe(30946);
               pMxKey.Value = System.Convert.ToString(pTerritory.Territory_Id);

               AddOptionValue(aOptionList, optionListId, pTerritory.Name.ToString(), pMxKey.ToString());
            }
            while (pTerritory.GetNext());
            pTerritory.EndSelect();
         }
         pTerritory.Clear();
         MxAccess.ReleaseComObject(pTerritory);
      }

      internal void AddLocalizedOptions(OptionList aOptionList, int optionListId)
      {
         NameValueCollection pSaveAsDlgSettings;
         // Five labels that may be overridden per login. The stored values are looked-up strings.
         ResourceManager pResManager = new ResourceManager(StringLookup.coe(30809), Assembly.GetAssembly(typeof(Note)));
         string sSelectedUserId = GetLoggedInUserId();

         pSaveAsDlgSettings = MxAbObject.GetCustomizedSharedStrings(MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString), sSelectedUserId);

         AddOptionValue(aOptionList, optionListId, LookupStringOrResource(pResManager, pSaveAsDlgSettings, StringLookup.coe(76795)), StringLookup.coe(17500));
         AddOptionValue(aOptionList, optionListId, LookupStringOrResource(pResManager, pSaveAsDlgSettings, StringLookup.coe(76699)), StringLookup.coe(17502));
         AddOptionValue(aOptionList, optionListId, LookupStringOrResource(pResManager, pSaveAsDlgSettings, StringLookup.coe(76730)), StringLookup.coe(76635));
         AddOptionValue(aOptionList, optionListId, LookupStringOrResource(pResManager, pSaveAsDlgSettings, StringLookup.coe(76639)), StringLookup.coe(76544));
         AddOptionValue(aOptionList, optionListId, LookupStringOrResource(pResManager, pSaveAsDlgSettings, StringLookup.coe(76548)), StringLookup.coe(76584));
      }   // TrackingTypes

      internal void AddCaseOptions(OptionList aOptionList, int optionListId, int iResourceId)
      {
         // A negative resource id selects the three fixed case entries; any other id reads detail
         // definitions.
         if (iResourceId < 0)
         {
            CSCase pCsCase = new CSCase();
            pCsCase.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
            pCsCase.OwnerAddressBookUserId = GetLoggedInUserId();

            ResourceManager pResManager = new ResourceManager(StringLookup.coe(30809), GetType().Assembly);
            AddOptionValue(aOptionList, optionListId, pCsCase.GetStringValue(pResManager, StringLookup.coe(14838)), System.Convert.ToString(57900));
            AddOptionValue(aOptionList, optionListId, pCsCase.GetStringValue(pResManager, StringLookup.coe(14811)), System.Convert.ToString(57901));
            AddOptionValue(aOptionList, optionListId, pCsCase.GetStringValue(pResManager, StringLookup.coe(14786)), System.Convert.ToString(57902));
            return;
         }

         // The leading blank entry is skipped for the product and status case lists only.
         if (System.Convert.ToInt32(OptionListID.OPTIONLIST_CS_PRODUCT) != optionListId && System.Convert.ToInt32(OptionListID.OPTIONLIST_CS_STATUS) != optionListId)
         {
            AddOptionValue(aOptionList, optionListId, "", StringLookup.coe(17500));
         }

         // Values are Code_Id numbers. bReference also bypasses the UDF cache.
         AddDetailDefOptionList(aOptionList, optionListId, iResourceId, true, false);
      }  // SendMailDropdownList

      internal void AddDocumentExtensionOptions(OptionList aOptionList, int optionListId)
      {
         BridaTix.IDocuments pDocs = m_pMaHost.CreateObject(StringLookup.coe(84485), m_sLoginString) as BridaTix.IDocuments;
         pDocs.Clear();
         // Each extension returned by SelectExtensionList is both the label and the value.
         if (pDocs.SelectExtensionList())
         {
            do
            {
               AddOptionValue(aOptionList, optionListId, pDocs.Extension, pDocs.Extension);
            }
            while (pDocs.GetNext());
            pDocs.EndSelect();
         }
         MxAccess.ReleaseComObject(pDocs);
      }  // SendMailDropDownReadFileExt

      internal void AddNewsItemOptions(OptionList aOptionList, int optionListId)
      {
         // Link types 1, 2 and 4, each with a looked-up stored value.
         AddOptionValue(aOptionList, optionListId, NewsItem.GetLinkTypeAsString(1), StringLookup.coe(17502));
         AddOptionValue(aOptionList, optionListId, NewsItem.GetLinkTypeAsString(2), StringLookup.coe(17504));
         AddOptionValue(aOptionList, optionListId, NewsItem.GetLinkTypeAsString(4), StringLookup.coe(38057));
      }

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// EN: Add the customer service managers and/or representatives
      /// </summary>
      internal void AddCustomerServiceUsers(OptionList aOptionList, int optionListId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bIncludeManagers, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bIncludeRepresentatives)
      {
         if (m_aSortedUserList == null)
         {
            GetSortedUserList();
         }

         foreach (OptionListUser pUserInfo in m_aSortedUserList)
         {
            string sUserId = pUserInfo.sUserId;
            // Managers and representatives are picked by the flags. The two looked-up ids are
            // excluded below.
            bool bShowUser = (bIncludeManagers && pUserInfo.isCustomerServiceManager) || (bIncludeRepresentatives && pUserInfo.isCustomerServiceRepresentative);

            if (bShowUser)
            {
               if (0 != sUserId.ToUpper().CompareTo(StringLookup.coe(7292)))
               {
                  if (0 != sUserId.ToUpper().CompareTo(StringLookup.coe(7172)))
                  {
                     AddOptionValue(aOptionList, optionListId, pUserInfo.sDisplayName, pUserInfo.sUserKey);
                  }
               }
            }
         }
         return;
      }  // UsersWithServiceOrSales

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// EN: Add the sales managers and/or representatives that are allowed to log in
      /// </summary>
      internal void AddSalesUsers(OptionList aOptionList, int optionListId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bIncludeManagers, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bIncludeRepresentatives)
      {
         if (m_aSortedUserList == null)
         {
            GetSortedUserList();
         }

         foreach (OptionListUser pUserInfo in m_aSortedUserList)
         {
            string sUserId = pUserInfo.sUserId;
            // GetSortedUserList sets the sales flags without a login check, so the login flag is
            // tested here.
            bool bShowUser = ((bIncludeManagers && pUserInfo.isSalesManager) || (bIncludeRepresentatives && pUserInfo.isSalesRepresentative)) && pUserInfo.bAllowValrariaOrPortalLogin;

            if (bShowUser)
            {
               if (0 != sUserId.ToUpper().CompareTo(StringLookup.coe(7292)))
               {
                  if (0 != sUserId.ToUpper().CompareTo(StringLookup.coe(7172)))
                  {
                     AddOptionValue(aOptionList, optionListId, pUserInfo.sDisplayName, pUserInfo.sUserKey);
                  }
               }
            }
         }
         return;
      }  // UsersWithSales

      internal void AddArticleStatusOptions(OptionList aOptionList)
      {
         NameValueCollection pMasterValue;
         string sSelectedUserId = GetLoggedInUserId();

         pMasterValue = MxAbObject.GetCustomizedSharedStrings(MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString), sSelectedUserId);

         // Entries always carry OPTIONLIST_ART_STATUS as their id. Statuses 0 and 2 are always
         // added, 1 and 3 only for approvers, giving the order 0, 2, 1, 3.
         int iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_ART_STATUS);
         AddOptionValue(aOptionList, iOptionListId, Article.GetStatusName(0, pMasterValue), StringLookup.coe(17500));
         AddOptionValue(aOptionList, iOptionListId, Article.GetStatusName(2, pMasterValue), StringLookup.coe(17504));

         // Only approvers can approve or delete
         if (GetLoggedInUser(m_sLoginString).Rights.KnowledgeBaseApprover.Value)
         {
            AddOptionValue(aOptionList, iOptionListId, Article.GetStatusName(1, pMasterValue), StringLookup.coe(17502));
            AddOptionValue(aOptionList, iOptionListId, Article.GetStatusName(3, pMasterValue), StringLookup.coe(38055));
         }
      }

      internal void AddUsersAndGroupsWithOptions(OptionList aOptionList, int iOptionListId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bUseKeys, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bIncludeGroups, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bIncludeSpecialUsers, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bIncludeSelectedUser, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bEncloseGroupNameWithBracket)
      {
         if (m_aSortedUserList == null)
         {
            GetSortedUserList();
         }

         string sSelectedUserId = GetLoggedInUserId();

         foreach (OptionListUser pUserInfo in m_aSortedUserList)
         {
            string sUserDisplayName = pUserInfo.sDisplayName;
            string sUserId = pUserInfo.sUserId;
            string sValue;
            if (bUseKeys)
            {
               sValue = pUserInfo.sUserKey;
            }
            else
            {
               sValue = sUserId;
            }
            // The upper-cased logged-in id is compared with the cached id unchanged, so this holds
            // only when the cached id is upper case.
            bool bIsSelectedUser = sSelectedUserId.ToUpper().Equals(sUserId);
            // The two looked-up ids are dropped unless bIncludeSpecialUsers is set.
            if (bIncludeSpecialUsers || (0 != sUserId.ToUpper().CompareTo(StringLookup.coe(7292)) && 0 != sUserId.ToUpper().CompareTo(StringLookup.coe(7172))))
            {
               // Cases with bIncludeSelectedUser false: with no admin selection, the logged-in
               // user is left out and everyone else stays. With an admin selection, the selected
               // user is left out and the logged-in user stays.
               if (bIncludeSelectedUser || ((!bIsSelectedUser || m_bHasSelectedUser) && (!m_bHasSelectedUser || !m_pSelectedUser.UserId.m_sValue.Equals(sUserId))))
               {
                  AddOptionValue(aOptionList, iOptionListId, sUserDisplayName, sValue);
               }
            }
         }

         if (!bIncludeGroups)
         {
            return;
         }

         GroupAccess pGroupAccess = new GroupAccess(m_pMaHost, m_sLoginString);
         pGroupAccess.m_bPopulateFieldLabels = false;
         // Every group is read, not only those of the logged-in user.
         GroupList aGroupList = pGroupAccess.ReadList("", 0);

         // Uses the same unique-name sorting as AddGroupOptions, so groups with equal names all
         // appear.
         SortedList aTreeKeys = new SortedList();
         foreach (Group a in aGroupList)
         {
            // Make a sortable tree structure..
            string sStringKey = a.Name.ToString();
            while (aTreeKeys.ContainsKey(sStringKey))
            {
               sStringKey = sStringKey + StringLookup.coe(60151);
            }
            aTreeKeys.Add(sStringKey, a);
         }

         // index this for quick lookups
         SortedList aIndex = new SortedList();
         foreach (Option pOption in aOptionList)
         {
            string pName = pOption.m_sFieldVal;
            if (!aIndex.ContainsKey(pName))
            {
               aIndex.Add(pOption.m_sFieldVal, null);
            }
         }

         foreach (Group pGroup in aTreeKeys.Values)
         {
            string sInternalGroupId;
            // bUseKeys stores group keys; otherwise InternalGroupId is stored. The value must
            // match the form used for users if a caller later filters by universe.
            if (bUseKeys)
            {
               sInternalGroupId = pGroup.m_key.ToString();
            }
            else
            {
               sInternalGroupId = pGroup.InternalGroupId.m_sValue.ToString();
            }
            // A group whose value is already in the list, for example added as a current value
            // earlier, is skipped.
            if (aIndex.ContainsKey(sInternalGroupId))
            {
               continue;
            }
            if (bEncloseGroupNameWithBracket)
            {
               string sReference = pGroup.Name.m_sValue;
               AddOptionValue(aOptionList, iOptionListId, StringLookup.coe(29779) + sReference + StringLookup.coe(29781), sInternalGroupId);
            }
            else
            {
               AddOptionValue(aOptionList, iOptionListId, pGroup.Name.m_sValue, sInternalGroupId);
            }
         }
      }  // UsersAndOrGroups

      /// <summary>
      /// EN: Add the users and groups without enclosing group names in brackets
      /// </summary>
      internal void AddUsersAndGroupsBasic(OptionList aOptionList, int optionListId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bUseKeys, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bIncludeGroups, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bIncludeSpecialUsers, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bIncludeSelectedUser)
      {
         AddUsersAndGroupsWithOptions(aOptionList, optionListId, bUseKeys, bIncludeGroups, bIncludeSpecialUsers, bIncludeSelectedUser, false);
      }  // UsersAndOrGroups

      //-----------------------------------------------------------------------------------------
      // List users
      internal void AddPlainUserOptions(OptionList aOptionList, int optionListId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bRecordReferenceOnly)
      {
         if (m_aSortedUserList == null)
         {
            GetSortedUserList();
         }

         foreach (OptionListUser pUserInfo in m_aSortedUserList)
         {
            string sUserDisplayName = pUserInfo.sDisplayName;
            string sUserId = pUserInfo.sUserId;

            // Every cached user except the two looked-up ids is listed by key, in the cached
            // order.
            if (0 != sUserId.ToUpper().CompareTo(StringLookup.coe(7292)))
            {
               if (0 != sUserId.ToUpper().CompareTo(StringLookup.coe(7172)))
               {
                  AddOptionValue(aOptionList, optionListId, sUserDisplayName, pUserInfo.sUserKey);
               }
            }
         }
         return;
      }  // PeoplePickerList

      internal void AddCampaignStatusOptions(OptionList aOptionList, int optionListId)
      {
         AutomatedCampaign pAutoCampaign = new AutomatedCampaign();
         pAutoCampaign.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
         pAutoCampaign.OwnerAddressBookUserId = GetLoggedInUserId();

         // The stored values are the CampaignStatus enum values as integer strings.
         AddOptionValue(aOptionList, optionListId, pAutoCampaign.GetStatusName(CampaignStatus.New), System.Convert.ToInt32(CampaignStatus.New).ToString());
         AddOptionValue(aOptionList, optionListId, pAutoCampaign.GetStatusName(CampaignStatus.InProcess), System.Convert.ToInt32(CampaignStatus.InProcess).ToString());
         AddOptionValue(aOptionList, optionListId, pAutoCampaign.GetStatusName(CampaignStatus.Completed), System.Convert.ToInt32(CampaignStatus.Completed).ToString());
         AddOptionValue(aOptionList, optionListId, pAutoCampaign.GetStatusName(CampaignStatus.Abandoned), System.Convert.ToInt32(CampaignStatus.Abandoned).ToString());
         AddOptionValue(aOptionList, optionListId, pAutoCampaign.GetStatusName(CampaignStatus.Suspended), System.Convert.ToInt32(CampaignStatus.Suspended).ToString());
      }

      internal void AddOmsObjectOptions(OptionList aOptionList, int optionListId, int iResType)
      {
         // Types other than 17, 18 and 19 add nothing. An accepted type adds a blank entry, then
         // its objects.
         if (iResType != 17 && iResType != 18 && iResType != 19)
         {
            return;
         }

         AddOptionValue(aOptionList, optionListId, "", StringLookup.coe(17500));

         // A null result from Select leaves just the blank entry.
         OMSObjectList pOmsObj = new OMSObjectAccess(m_pMaHost, m_sLoginString).Select(iResType, 0);
         if (pOmsObj != null)
         {
            foreach (OMSObject pOmsData in pOmsObj)
            {
               string strEntryName = pOmsData.Name.m_sValue;
               // The stored value is OMSObject.MakeKeyValue of the object key, converted to text.
               AddOptionValue(aOptionList, optionListId, strEntryName, System.Convert.ToString(OMSObject.MakeKeyValue(pOmsData.Key)));
            }
         }
      }

      internal void AddOmsObjectOptionPair(OptionList aOptionList, int optionListId)
      {
         AddOmsObjectOptions(aOptionList, optionListId, 17);
         AddOmsObjectOptions(aOptionList, optionListId, 18);
         AddOmsObjectOptions(aOptionList, optionListId, 19);
      }

      internal void AddCampaignTemplateOptions(OptionList aOptionList, int optionListId)
      {
         // Template name as the display text, template key as the stored value.
         foreach (AutoCampaignTemplate autoCamp in new CampaignAccess(m_pMaHost, m_sLoginString).ReadAutomatedCampaignTemplateList())
         {
            string sCampTempName = autoCamp.Name.m_sValue;
            AddOptionValue(aOptionList, optionListId, sCampTempName, autoCamp.Key);
         }
      }

      internal OptionList ReadDetailOptionsContaining(int iTypeId, string sCodeList)
      {
         string sQuote = StringLookup.coe(23065);
         // The code list is wrapped in the looked-up delimiter so that the first and last codes
         // are bounded too.
         string sTrimSql = sQuote + sCodeList + sQuote;
         OptionList result = new OptionList();
         BridaTix.IDetailDefs pDefinition = m_pMaHost.CreateObject(StringLookup.coe(30201), m_sLoginString) as BridaTix.IDetailDefs;
         pDefinition.Clear();
         pDefinition.Type_Id = iTypeId;
         pDefinition.Table_Id = 2;

         pDefinition.SetSortOrder(StringLookup.coe(70918));
         pDefinition.SetSortOrder(StringLookup.coe(27932));
         if (pDefinition.Select(0))
         {
            do
            {
               string sLabel;
               string sKey;
               // Each Code_Id is searched for bounded on both sides by the delimiter, so sCodeList
               // must separate codes with that same delimiter. Code 7 then matches only a whole 7,
               // not the 7 inside 17. Every row is read without the max-value condition.
               if (sTrimSql.IndexOf(StringLookup.coe(23065) + System.Convert.ToString(pDefinition.Code_Id) + StringLookup.coe(23065)) > -1)
               {
                  sLabel = pDefinition.Description;
                  sKey = System.Convert.ToString(pDefinition.Code_Id);

                  AddOptionSorted(result, 0, sLabel, sKey, ConvertOrderToString(pDefinition.CustomSort));
               }
            }
            while (pDefinition.GetNext());
            pDefinition.EndSelect();
         }
         MxAccess.ReleaseComObject(pDefinition);
         return result;
      }

      internal OptionList ReadOpportunityOptions(int iType, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bSecurityFilter)
      {
         OpportunityAccess pOpportunityAccess = new OpportunityAccess(m_pMaHost, m_sLoginString);
         OptionList pList = new OptionList();
         // Add blank
         MxKey pMxKey = new MxKey();
         pMxKey.ObjectName = StringLookup.coe(51691);
         pMxKey.Value = StringLookup.coe(76588);
         // The first entry is a fixed sales-team key with a looked-up label. The opportunity
         // options follow with iType as their ID.
         AddOptionValue(pList, iType, StringLookup.coe(76594), pMxKey.ToString()); // at top of dropdown

         // bSecurityFilter is passed straight on to OpportunityAccess.
         OptionList aResult = pOpportunityAccess.ReadOpportunityOptionList(bSecurityFilter);
         foreach (Option pOption in aResult)
         {
            AddOptionValue(pList, iType, pOption.m_sDisplayVal, pOption.m_sFieldVal);
         }
         return pList;
      }

      // The members above under the names their callers use.
      internal User m_pLoggedInUser
      {
         // Reads and writes m_CurrentUser directly.
         get { return m_CurrentUser; }
         set { m_CurrentUser = value; }
      }
      /// <summary>
      /// Forwards to AddStrategyOptions, without the leading blank entry that ReadStrategyOptions
      /// adds.
      /// </summary>
      internal void ReadOptionList(OptionList aOptionList, int optionListId, int iOptionFilterType) { AddStrategyOptions(aOptionList, optionListId, iOptionFilterType); }
      /// <summary>
      /// Forwards to the one-argument ReadList, which removes disabled users.
      /// </summary>
      internal OptionList ReadOptionsForList(int iOptionListId) { return ReadList(iOptionListId); }
      internal void getLookupOptionsHelper(OptionList aOptionList, int iOptionListId, bool bUseKeys, bool bIncludeGroups, bool bIncludeSpecialUsers, bool bIncludeSelectedUser)
      {
         // Group names are never bracketed on this path.
         AddUsersAndGroupsBasic(aOptionList, iOptionListId, bUseKeys, bIncludeGroups, bIncludeSpecialUsers, bIncludeSelectedUser);
      }
      // The key field lists of an entry type (-10: all types); the type code already tells the
      // lead lists apart, so bNoLead selects nothing more.
      internal OptionList getFieldOptionList(int iOwnerCode, bool bNoLead) { return ReadFavoriteOptions(iOwnerCode); }

      /// <summary>Sorts the options by their display text (culture order), as the lists are shown.</summary>
      internal void SortOptionArray(ref OptionList aOptionList)
      {
         // The entries are copied, sorted and placed in a new list that replaces the caller's
         // reference. ArrayList.Sort is not stable, so entries with equal display texts may change
         // order.
         ArrayList options = new ArrayList(aOptionList);
         options.Sort(new OptionDisplayComparer());
         OptionList sorted = new OptionList();
         foreach (Option pOption in options)
            sorted.Add(pOption);
         aOptionList = sorted;
      }
      /// <summary>
      /// Casts both arguments to Option, so the sorted list must hold only Option entries.
      /// </summary>
      private sealed class OptionDisplayComparer : IComparer
      {
         public int Compare(object x, object y)
         {
            return string.Compare(((Option)x).m_sDisplayVal, ((Option)y).m_sDisplayVal, StringComparison.CurrentCulture);
         }
      }

      internal OptionList ReadStrategyOptions(int aType, int aSelectMethod)
      {
         OptionList pList = new OptionList();
         // Add blank
         MxKey pMxKey = new MxKey();
         pMxKey.ObjectName = StringLookup.coe(15948);
         pMxKey.Value = StringLookup.coe(53914);
         // A fixed blank strategy key with a looked-up label comes first, then the strategies for
         // aSelectMethod.
         AddOptionValue(pList, aType, StringLookup.coe(76607), pMxKey.ToString());
         AddStrategyOptions(pList, aType, aSelectMethod);
         return pList;
      }

      #endregion OptionList Population

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// EN: Releases the resources of this object
      /// </summary>
      [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
      protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
      {
         // ReleaseResources runs first, and base.Dispose(true) follows even if it throws. The
         // finalizer path calls only base.Dispose(false).
         if (disposing)
         {
            try
            {
               ReleaseResources();
            }
            finally
            {
               base.Dispose(true);
            }
         }
         else
         {
            base.Dispose(false);
         }
      }

      //-----------------------------------------------------------------------------------------
      /// <summary>
      /// Adds the user-defined fields that a condition on the Udf table selects (the column-setup
      /// merge fields). The server's row sets take no such condition, so they are read from the
      /// database of this login: the field's name is shown, its code is the value.
      /// </summary>
      internal void FillList(int iOptionListId, OptionList pOptionList, int iParentId, string sWhere, string sOrderBy, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bSorted)
      {
         object server, database;
         // The server and database of this login's connection come from the host.
         m_pMaHost.GetConnectionDbServer(m_sLoginString, out server);
         m_pMaHost.GetConnectionDatabase(m_sLoginString, out database);
         // Uses integrated security, so the connection runs under the Windows identity of the
         // current process.
         var builder = new System.Data.SqlClient.SqlConnectionStringBuilder { DataSource = Convert.ToString(server), InitialCatalog = Convert.ToString(database), IntegratedSecurity = true };
         // sWhere is placed after the table name exactly as given, so it must be empty or start
         // with its own WHERE. ORDER BY is added only for a non-empty sOrderBy.
         string sql = "SELECT Udf.Name, Udf.Code FROM Udf " + sWhere + (string.IsNullOrEmpty(sOrderBy) ? "" : " ORDER BY " + sOrderBy);
         using (var connection = new System.Data.SqlClient.SqlConnection(builder.ConnectionString))
         using (var command = new System.Data.SqlClient.SqlCommand(sql, connection))
         {
            connection.Open();
            using (var reader = command.ExecuteReader())
            {
               while (reader.Read())
               {
                  // Column 0 is the name and column 1 the code. With bSorted, the name also
                  // becomes the sort value.
                  if (bSorted)
                     AddOptionSorted(pOptionList, iOptionListId, Convert.ToString(reader[0]), Convert.ToString(reader[1]), Convert.ToString(reader[0]));
                  else
                     AddOptionValue(pOptionList, iOptionListId, Convert.ToString(reader[0]), Convert.ToString(reader[1]));
               }
            }
         }
      }

   } // OptionAccess
}
