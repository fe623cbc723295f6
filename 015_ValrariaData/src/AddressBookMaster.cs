using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using BridaTix;
using MaConfigLib;
using Valraria.Authentication;

namespace Valraria.Data
{
    /// <summary>
    /// The entry point of one address book: it logs users in to it and creates the access classes, each on the
    /// host this master holds and the login string it is given.
    /// </summary>
    public class AddressBookMaster : IDisposable
    {
        private IMaHost m_pMaHost;
        private string m_sAddressBookKey;

        /// <summary>A master for no address book yet (for calls that name theirs in the login string or token).</summary>
        public AddressBookMaster() : this("")
        {
        }

        /// <summary>A master for the address book of the key (AddressBook.GenerateAddressBookKey).</summary>
        public AddressBookMaster(string sAddressBookKey)
        {
            m_sAddressBookKey = sAddressBookKey ?? "";
            m_pMaHost = new MaHostClass();
        }

        public void Dispose()
        {
            m_pMaHost = null;
        }

        #region Login

        /// <summary>Logs in with user id and password; bAdministration logs in as the administration site.</summary>
        public string Login(string sUserId, string sPassword, bool bAdministration)
        {
            return CheckLogin(LoginManagerSQL.Login(TokenManager.ConstructTokenManager(false), GetCurrentSqlDatabaseName(),
                sUserId, sPassword, "", "", bAdministration ? LoginManager.AppType.RenvaZa : LoginManager.AppType.COM));
        }

        /// <summary>Logs in as the Windows account of this process; bAdministration as in Login.</summary>
        public string LoginAuth(bool bAdministration)
        {
            return CheckLogin(LoginManagerSQL.LoginAuth(TokenManager.ConstructTokenManager(true), GetCurrentSqlDatabaseName(),
                "", "", bAdministration ? LoginManager.AppType.RenvaZa : LoginManager.AppType.COM));
        }

        /// <summary>Logs in to the wireless site with user id and password.</summary>
        public string LoginWireless(string sUserId, string sPassword)
        {
            return CheckLogin(LoginManagerSQL.Login(TokenManager.ConstructTokenManager(false), GetCurrentSqlDatabaseName(),
                sUserId, sPassword, "", "", LoginManager.AppType.Wireless));
        }

        /// <summary>
        /// Logs in to the wireless site of an address book that uses Windows authentication: the user id and password
        /// name the user that the Windows account of this process is mapped to, and the login is made as that account.
        /// </summary>
        public string LoginAuthSetup(string sUserId, string sPassword)
        {
            string database = GetCurrentSqlDatabaseName();
            CheckLogin(LoginManagerSQL.Login(TokenManager.ConstructTokenManager(true), database, sUserId, sPassword, "", "",
                LoginManager.AppType.Wireless));
            LoginManagerSQL.LoginAuthNtUSerSetup(database, true, sUserId, Environment.UserDomainName + "\\" + Environment.UserName, true);
            return CheckLogin(LoginManagerSQL.LoginAuth(TokenManager.ConstructTokenManager(true), database, "", "",
                LoginManager.AppType.Wireless));
        }

        private static string CheckLogin(string sLoginString)
        {
            if (string.IsNullOrEmpty(sLoginString))
                throw new MxLoginException();
            return sLoginString;
        }

        #endregion

        #region Address book

        /// <summary>The SQL database of the address book of this master.</summary>
        public string GetCurrentSqlDatabaseName()
        {
            using (MxKey key = new MxKey(m_sAddressBookKey))
                return key.Value1;
        }

        /// <summary>The name of the address book of this master (its configuration section).</summary>
        public string GetCurrentAddressBookName()
        {
            string database = GetCurrentSqlDatabaseName();
            DatabaseInfo info = LoginManager.GetDatabaseByDatabaseId(database, false);
            return info == null ? database : info.DatabaseId;
        }

        /// <summary>Whether the address book of this master logs in with Windows authentication.</summary>
        public bool GetCurrentRequiresAuthentication()
        {
            DatabaseInfo info = LoginManager.GetDatabaseByDatabaseId(GetCurrentSqlDatabaseName(), false);
            return info != null && info.WindowsAuthentication;
        }

        /// <summary>The SQL database that a login string works on.</summary>
        public string GetConnectionSqlDatabaseName(string sLoginString)
        {
            object database;
            return m_pMaHost.GetConnectionDatabase(sLoginString, out database) ? Convert.ToString(database) : "";
        }

        /// <summary>The key of the user a login string (or its cookie-wrapped token) is logged in as.</summary>
        public static string GetLoggedInUser(string sLoginString)
        {
            object userId;
            IMaHost host = new MaHostClass();
            host.GetConnectionUserId(MxToken.RemoveCookieWrapper(sLoginString), out userId);
            return User.GetUserKeyFromId(Convert.ToString(userId));
        }

        /// <summary>Marks the start of an operation of the login on the host; gives the stamp for OperationEnd.</summary>
        public string OperationStart(string sLoginString)
        {
            return m_pMaHost.OperationStart(sLoginString);
        }

        public void OperationEnd(string sLoginString, string sStamp)
        {
            m_pMaHost.OperationEnd(sLoginString, sStamp);
        }

        #endregion

        #region Access classes

        public AbEntryAccess CreateAbEntryAccess(string sLoginString) { return new AbEntryAccess(m_pMaHost, sLoginString); }
        public AddressAccess CreateAddressAccess(string sLoginString) { return new AddressAccess(m_pMaHost, sLoginString); }
        public AppointmentAccess CreateAppointmentAccess(string sLoginString) { return new AppointmentAccess(m_pMaHost, sLoginString); }
        public ArticleAccess CreateArticleAccess(string sLoginString) { return new ArticleAccess(m_pMaHost, sLoginString); }
        public CampaignAccess CreateCampaignAccess(string sLoginString) { return new CampaignAccess(m_pMaHost, sLoginString); }
        public ColumnSetupAccess CreateColumnSetupAccess(string sLoginString) { return new ColumnSetupAccess(m_pMaHost, sLoginString); }
        public CompanyLibAccess CreateCompanyLibAccess(string sLoginString) { return new CompanyLibAccess(m_pMaHost, sLoginString); }
        public ConfigSettingAccess CreateConfigSettingAccess(string sLoginString) { return new ConfigSettingAccess(m_pMaHost, sLoginString); }
        public CSCaseAccess CreateCSCaseAccess(string sLoginString) { return new CSCaseAccess(m_pMaHost, sLoginString); }
        public CurrencyAccess CreateCurrencyAccess(string sLoginString) { return new CurrencyAccess(m_pMaHost, sLoginString); }
        public CustomAccess CreateCustomAccess(string sLoginString) { return new CustomAccess(m_pMaHost, sLoginString); }
        public CustomizationAccess CreateCustomizationAccess(string sLoginString) { return new CustomizationAccess(m_pMaHost, sLoginString); }
        public DetailFieldAccess CreateDetailFieldAccess(string sLoginString) { return new DetailFieldAccess(m_pMaHost, sLoginString); }
        public DocumentAccess CreateDocumentAccess(string sLoginString) { return new DocumentAccess(m_pMaHost, sLoginString); }
        public EmailAccess CreateEmailAccess(string sLoginString) { return new EmailAccess(m_pMaHost, sLoginString); }
        public EmailProfileAccess CreateEmailProfileAccess(string sLoginString) { return new EmailProfileAccess(m_pMaHost, sLoginString); }
        public EntityRightsAccess CreateEntityRightsAccess(string sLoginString) { return new EntityRightsAccess(m_pMaHost, sLoginString); }
        public FavoriteListAccess CreateFavoriteListAccess(string sLoginString) { return new FavoriteListAccess(m_pMaHost, sLoginString); }
        public GroupAccess CreateGroupAccess(string sLoginString) { return new GroupAccess(m_pMaHost, sLoginString); }
        public LeadAccess CreateLeadAccess(string sLoginString) { return new LeadAccess(m_pMaHost, sLoginString); }
        public MandatoryFieldsAccess CreateMandatoryFieldsAccess(string sLoginString) { return new MandatoryFieldsAccess(m_pMaHost, sLoginString); }
        public MonitoringRuleAccess CreateMonitoringRuleAccess(string sLoginString) { return new MonitoringRuleAccess(m_pMaHost, sLoginString); }
        public NoteAccess CreateNoteAccess(string sLoginString) { return new NoteAccess(m_pMaHost, sLoginString); }
        public OpportunityAccess CreateOpportunityAccess(string sLoginString) { return new OpportunityAccess(m_pMaHost, sLoginString); }
        public OptionAccess CreateOptionAccess(string sLoginString) { return new OptionAccess(m_pMaHost, sLoginString); }
        public QuotaAccess CreateQuotaAccess(string sLoginString) { return new QuotaAccess(m_pMaHost, sLoginString); }
        public ResourceAccess CreateResourceAccess(string sLoginString) { return new ResourceAccess(m_pMaHost, sLoginString); }
        public RightAccess CreateRightAccess(string sLoginString) { return new RightAccess(m_pMaHost, sLoginString); }
        public SalesProcessAccess CreateSalesProcessAccess(string sLoginString) { return new SalesProcessAccess(m_pMaHost, sLoginString); }
        public SearchCatalogAccess CreateSearchCatalogAccess(string sLoginString) { return new SearchCatalogAccess(m_pMaHost, sLoginString); }
        public TaskAccess CreateTaskAccess(string sLoginString) { return new TaskAccess(m_pMaHost, sLoginString); }
        public TeamAccess CreateTeamAccess(string sLoginString) { return new TeamAccess(m_pMaHost, sLoginString); }
        public TerritoryAccess CreateTerritoryAccess(string sLoginString) { return new TerritoryAccess(m_pMaHost, sLoginString); }
        public UdfAccess CreateUdfAccess(string sLoginString) { return new UdfAccess(m_pMaHost, sLoginString); }
        public UserAccess CreateUserAccess(string sLoginString) { return new UserAccess(m_pMaHost, sLoginString); }

        /// <summary>The login in the encrypted form that the reporter's sign-in URL carries as its password.</summary>
        public string AnalyzeString(string sLoginString) { return new Valraria.SharedUtilities.WebEncryption.Encryptor().Encrypt(sLoginString); }

        #endregion
        #region Sessions

        // One row per user, application and session in the configuration settings: key code
        // SESSION_KEY_CODE, task code the user id, sub key code application and session id; the
        // string value holds the browser and the last access (UTC, invariant), the integer value the
        // session timeout in minutes.
        private const string SESSION_KEY_CODE = "USER SESSION";

        /// <summary>Records that the user signed in to the application sApplication in session sSessionId.</summary>
        public void LogUserSignIn(string sUserKey, string sApplication, string sBrowser, string sSessionId, int iTimeout, string sLoginString)
        {
            WriteSession(sUserKey, sApplication, sBrowser, sSessionId, iTimeout, sLoginString);
        }

        /// <summary>Records the latest request of the user's session (keeps it from counting as timed out).</summary>
        public void LogUserLastAccess(string sUserKey, string sApplication, string sSessionId, int iTimeout, string sLoginString)
        {
            ConfigSetting session = ReadSession(sUserKey, sApplication, sSessionId, sLoginString);
            string sBrowser = session == null ? "" : session.StringValue.ToString().Split('|')[0];
            WriteSession(sUserKey, sApplication, sBrowser, sSessionId, iTimeout, sLoginString);
        }

        /// <summary>Records that the user signed out: the session is removed.</summary>
        public void LogUserSignOut(string sUserKey, string sApplication, string sBrowser, string sSessionId, string sLoginString)
        {
            RemoveSession(sUserKey, sApplication, sSessionId, sLoginString);
        }

        /// <summary>Records that the user's session ended without a sign-out (it timed out).</summary>
        public void LogUserSessionOut(string sUserKey, string sApplication, string sSessionId, string sLoginString)
        {
            RemoveSession(sUserKey, sApplication, sSessionId, sLoginString);
        }

        public void LogUserSessionOut(string sUserKey, string sApplication, string sBrowser, string sSessionId, string sLoginString)
        {
            RemoveSession(sUserKey, sApplication, sSessionId, sLoginString);
        }

        private ConfigSetting ReadSession(string sUserKey, string sApplication, string sSessionId, string sLoginString)
        {
            ConfigSettingAccess access = new ConfigSettingAccess(m_pMaHost, sLoginString);
            foreach (ConfigSetting setting in access.ReadList(SessionSearch(sUserKey, sApplication, sSessionId), 0))
                return setting;
            return null;
        }

        private void WriteSession(string sUserKey, string sApplication, string sBrowser, string sSessionId, int iTimeout, string sLoginString)
        {
            ConfigSettingAccess access = new ConfigSettingAccess(m_pMaHost, sLoginString);
            ConfigSetting session = ReadSession(sUserKey, sApplication, sSessionId, sLoginString);
            bool bNew = session == null;
            if (bNew)
            {
                session = new ConfigSetting();
                session.ApplicationCode.Value = "";
                session.TaskCode.Value = User.GetUserIdFromKey(sUserKey);
                session.KeyCode.Value = SESSION_KEY_CODE;
                session.SubKeyCode.Value = sApplication + "|" + sSessionId;
                session.KeyName.Value = "";
                session.KeyDescription.Value = "";
                session.Flag.m_iValue = 0;
            }
            session.IntegerValue.m_iValue = iTimeout;
            session.StringValue.Value = (sBrowser ?? "") + "|" + DateTime.UtcNow.ToString(MxDateTime.MxDateTimePattern, System.Globalization.CultureInfo.InvariantCulture);
            if (bNew)
                access.Insert(session);
            else
                access.Update(session);
        }

        private void RemoveSession(string sUserKey, string sApplication, string sSessionId, string sLoginString)
        {
            ConfigSettingAccess access = new ConfigSettingAccess(m_pMaHost, sLoginString);
            foreach (ConfigSetting setting in access.ReadList(SessionSearch(sUserKey, sApplication, sSessionId), 0))
                access.Delete(setting.m_key.ToString());
        }

        private static string SessionSearch(string sUserKey, string sApplication, string sSessionId)
        {
            return MxSearchString.MakeAND(MxSearchString.MakeEQ(ConfigSetting.KEY_CODE, SESSION_KEY_CODE),
                                          MxSearchString.MakeEQ(ConfigSetting.TASK_CODE, User.GetUserIdFromKey(sUserKey)),
                                          MxSearchString.MakeEQ("SubKeyCode", sApplication + "|" + sSessionId));
        }

        #endregion

        #region Address book settings and caches

        /// <summary>Switches the host's conversion of dates to the users' time zones on or off.</summary>
        public void EnableTimeZoneConversion(bool bEnable)
        {
            m_pMaHost.EnableTimeZoneConversion(bEnable);
        }

        /// <summary>
        /// Reloads the mandatory field settings of the login's address book into the masks the
        /// entries, opportunities, cases and campaigns check when they are saved.
        /// </summary>
        public void RefreshMandatoryFields(string sLoginString)
        {
            string sAddrBookKey = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, sLoginString);
            foreach (MandatoryFields fields in new MandatoryFieldsAccess(m_pMaHost, sLoginString).ReadList())
            {
                MandatoryFieldMask mask = null;
                switch (fields.Owner)
                {
                    case MandatoryFieldsOwner.Company: mask = Company.GetMandatoryFieldMask(sAddrBookKey); break;
                    case MandatoryFieldsOwner.Individual: mask = Individual.GetMandatoryMaskEntry(sAddrBookKey); break;
                    case MandatoryFieldsOwner.Contact: mask = Contact.GetMandatoryFieldMask(sAddrBookKey); break;
                    case MandatoryFieldsOwner.CS: mask = CSCase.GetIdMandatoryMask(sAddrBookKey); break;
                    case MandatoryFieldsOwner.Opportunity: mask = Opportunity.GetMandatoryFieldMask(sAddrBookKey); break;
                    case MandatoryFieldsOwner.CampaignAuto: mask = AutomatedCampaign.GetMandatoryFieldMask(sAddrBookKey); break;
                }
                if (mask != null)
                    mask.Mask = fields.ParseMandatoryToString();
            }
        }

        /// <summary>
        /// Reloads the customized strings (labels) of the login's address book shared by all its
        /// users: the custom values of the customizations linked to the login's user.
        /// </summary>
        public void ReadPortalSharedCustomizedStrs(string sLoginString)
        {
            string sAddrBookKey = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, sLoginString);
            CustomizationAccess access = new CustomizationAccess(m_pMaHost, sLoginString);
            System.Collections.Specialized.NameValueCollection strings = new System.Collections.Specialized.NameValueCollection();
            foreach (Customization customization in access.ReadCustomizationList())
            {
                foreach (CustomizationString customString in access.ReadCustomizationStrList(customization.CustomizationId, null))
                {
                    if (!string.IsNullOrEmpty(customString.Value))
                        strings[customString.ResourceId] = customString.Value;
                }
            }
            MxAbObject.SetCustomizedSharedStrings(sAddrBookKey, "", strings);
        }

        /// <summary>The customizations of the login's address book (see CustomizationAccess.ReadCustomizationList).</summary>
        public CustomizationList ReadCustomizationList(string sLoginString)
        {
            return new CustomizationAccess(m_pMaHost, sLoginString).ReadCustomizationList();
        }

        // Configuration settings of the system options (key codes; integer flags 0/1 or string values).
        private const string SYS_ASSIGN_ENTRY_ID = "SYSTEM / ASSIGN ENTRY ID";
        private const string SYS_ASSIGN_OPPORTUNITY_ID = "SYSTEM / ASSIGN OPPORTUNITY ID";
        private const string SYS_ASSIGN_CAMPAIGN_ID = "SYSTEM / ASSIGN CAMPAIGN ID";
        private const string SYS_TAPI_PHONE_FORMAT = "SYSTEM / TAPI PHONE FORMAT";
        private const string SYS_PARTNER_NOTIFICATION = "MYWORKDAY / PARTNER NOTIFICATION";
        private const string SYS_SHOW_ONLY_MY_GROUPS = "SYSTEM / SHOW ONLY MY GROUPS";
        private const string SYS_OVERVIEW_TITLE = "SYSTEM / OVERVIEW TITLE";
        private const string SYS_ID_PREFIX = "SYSTEM / ID PREFIX";

        /// <summary>The system options of the login's address book.</summary>
        public AddressBook.SystemSettings ReadAbSystemSettings(string sLoginString)
        {
            AddressBook.SystemSettings settings = new AddressBook.SystemSettings(m_pMaHost, sLoginString);
            ConfigSettingAccess access = new ConfigSettingAccess(m_pMaHost, sLoginString);
            settings.SystemToAssignAbEntryId = 1 == ReadSystemInt(access, SYS_ASSIGN_ENTRY_ID);
            settings.SystemToAssignOpportunityId = 1 == ReadSystemInt(access, SYS_ASSIGN_OPPORTUNITY_ID);
            settings.SystemToAssignCampaignId = 1 == ReadSystemInt(access, SYS_ASSIGN_CAMPAIGN_ID);
            settings.TapiFormatPhoneNumber = 1 == ReadSystemInt(access, SYS_TAPI_PHONE_FORMAT);
            settings.NotifyPartner = 1 == ReadSystemInt(access, SYS_PARTNER_NOTIFICATION);
            settings.ShowOnlyMyGroups = 1 == ReadSystemInt(access, SYS_SHOW_ONLY_MY_GROUPS);
            settings.OverviewPageTitle = ReadSystemString(access, SYS_OVERVIEW_TITLE);
            settings.IdPrefix = ReadSystemString(access, SYS_ID_PREFIX);
            int month = ReadSystemInt(access, ar.coe(7712));
            settings.FiscalYearStart = (0 <= month && month <= 11) ? (FiscalYearStartMonth)month : FiscalYearStartMonth.NotSet;
            DatabaseInfo info = LoginManager.GetDatabaseByDatabaseId(settings.DatabaseName, false);
            settings.AddressBookName = info == null ? settings.DatabaseName : info.DatabaseId;
            return settings;
        }

        /// <summary>Saves the system options of the login's address book.</summary>
        public void UpdateAbSystemSettings(AddressBook.SystemSettings settings, string sLoginString)
        {
            ConfigSettingAccess access = new ConfigSettingAccess(m_pMaHost, sLoginString);
            WriteSystemSetting(access, SYS_ASSIGN_ENTRY_ID, settings.SystemToAssignAbEntryId ? 1 : 0, "");
            WriteSystemSetting(access, SYS_ASSIGN_OPPORTUNITY_ID, settings.SystemToAssignOpportunityId ? 1 : 0, "");
            WriteSystemSetting(access, SYS_ASSIGN_CAMPAIGN_ID, settings.SystemToAssignCampaignId ? 1 : 0, "");
            WriteSystemSetting(access, SYS_TAPI_PHONE_FORMAT, settings.TapiFormatPhoneNumber ? 1 : 0, "");
            WriteSystemSetting(access, SYS_PARTNER_NOTIFICATION, settings.NotifyPartner ? 1 : 0, "");
            WriteSystemSetting(access, SYS_SHOW_ONLY_MY_GROUPS, settings.ShowOnlyMyGroups ? 1 : 0, "");
            WriteSystemSetting(access, SYS_OVERVIEW_TITLE, 0, settings.OverviewPageTitle ?? "");
            WriteSystemSetting(access, SYS_ID_PREFIX, 0, settings.IdPrefix ?? "");
            if (settings.FiscalYearStart != FiscalYearStartMonth.NotSet)
                WriteSystemSetting(access, ar.coe(7712), (int)settings.FiscalYearStart, "");
        }

        private static ConfigSetting ReadSystemSetting(ConfigSettingAccess access, string sKeyCode)
        {
            foreach (ConfigSetting setting in access.ReadList(MxSearchString.MakeEQ(ConfigSetting.KEY_CODE, sKeyCode), 0))
                return setting;
            return null;
        }

        private static int ReadSystemInt(ConfigSettingAccess access, string sKeyCode)
        {
            ConfigSetting setting = ReadSystemSetting(access, sKeyCode);
            return setting == null ? -1 : setting.IntegerValue.m_iValue;
        }

        private static string ReadSystemString(ConfigSettingAccess access, string sKeyCode)
        {
            ConfigSetting setting = ReadSystemSetting(access, sKeyCode);
            return setting == null ? "" : setting.StringValue.ToString();
        }

        private static void WriteSystemSetting(ConfigSettingAccess access, string sKeyCode, int iValue, string sValue)
        {
            ConfigSetting setting = ReadSystemSetting(access, sKeyCode);
            bool bNew = setting == null;
            if (bNew)
            {
                setting = new ConfigSetting();
                setting.ApplicationCode.Value = "";
                setting.TaskCode.Value = "";
                setting.KeyCode.Value = sKeyCode;
                setting.SubKeyCode.Value = "";
                setting.KeyName.Value = "";
                setting.KeyDescription.Value = "";
                setting.Flag.m_iValue = 0;
            }
            setting.IntegerValue.m_iValue = iValue;
            setting.StringValue.Value = sValue;
            if (bNew)
                access.Insert(setting);
            else
                access.Update(setting);
        }

        #endregion

        #region Passwords

        /// <summary>
        /// Sets the new password of the user a forced password change was issued for (the token
        /// of that change), once it meets the address book's password rules
        /// (MxValidPasswordPolicyTokenException otherwise); the token then ends.
        /// </summary>
        public void CompleteForcedPasswordChange(string sToken, string sNewPassword)
        {
            TokenManager tokens = TokenManager.ConstructTokenManager(false);
            string database, server, appId, vendorId;
            string userId = tokens.GetUserIdentity(MxToken.RemoveCookieWrapper(sToken), out database, out server, out appId, out vendorId);
            if (string.IsNullOrEmpty(userId))
                throw new MxLoginException();
            if (!LoginManagerSQL.ValidatePassword(tokens, database, sNewPassword))
                throw new MxValidPasswordPolicyTokenException();
            if (!LoginManagerSQL.ChangePasswordAsAdmin(tokens, database, server, userId, sNewPassword, true, false))
                throw new MxUserChangePasswordException();
            tokens.RevokeToken(MxToken.RemoveCookieWrapper(sToken));
        }

        #endregion

        #region Address book databases

        // The address books the configuration store knows: this list of workspace ids in the
        // global section, each with a section of its own (DB_NAME, DB_SERVER, USE_NT_AUTHENTICATION).
        private const string GLOBAL_SECTION = "Global Settings";
        private const string WORKSPACES_KEY = "COMMON_WORKSPACES";

        /// <summary>The collations the SQL Server of the configuration store supports.</summary>
        public static StringCollection GetSupportedDBCollations()
        {
            StringCollection names = new StringCollection();
            foreach (object[] row in Query(AdminConnectionString(null, null, null, true), "SELECT name FROM sys.fn_helpcollations() ORDER BY name"))
                names.Add((string)row[0]);
            return names;
        }

        /// <summary>The databases of a server (null or "" for the configured one): system databases and the others.</summary>
        public static void GetDBList(string sServer, string sUserId, string sPassword, out StringCollection systemDatabases, out StringCollection userDatabases)
        {
            systemDatabases = new StringCollection();
            userDatabases = new StringCollection();
            foreach (object[] row in Query(AdminConnectionString(sServer, sUserId, sPassword, string.IsNullOrEmpty(sUserId)),
                                           "SELECT name, database_id FROM sys.databases ORDER BY name"))
            {
                if (Convert.ToInt32(row[1]) <= 4)
                    systemDatabases.Add((string)row[0]);
                else
                    userDatabases.Add((string)row[0]);
            }
        }

        /// <summary>Whether the SQL login can connect to the server; bIsAdmin tells whether it may create databases.</summary>
        public static bool ValidateCredential(string sServer, string sDatabase, string sUserId, string sPassword, out bool bIsAdmin)
        {
            return CheckCredential(AdminConnectionString(sServer, sUserId, sPassword, false), out bIsAdmin);
        }

        /// <summary>Whether the Windows account of this process can connect to the server; bIsAdmin as in ValidateCredential.</summary>
        public static bool ValidateCredentialAuth(string sServer, string sDatabase, out bool bIsAdmin)
        {
            return CheckCredential(AdminConnectionString(sServer, null, null, true), out bIsAdmin);
        }

        /// <summary>Creates the database with the collation and registers it as the address book sName; gives its key.</summary>
        public static string CreateAddressBookDB(string sName, string sDatabase, string sServer, string sCollation, string sUserId, string sPassword)
        {
            CreateDatabase(AdminConnectionString(sServer, sUserId, sPassword, false), sDatabase, sCollation);
            return RegisterAddressBook(sName, sDatabase, sServer, false);
        }

        public static string CreateAddressBookDBAuth(string sName, string sDatabase, string sServer, string sCollation)
        {
            CreateDatabase(AdminConnectionString(sServer, null, null, true), sDatabase, sCollation);
            return RegisterAddressBook(sName, sDatabase, sServer, true);
        }

        /// <summary>Registers an existing database as the address book sName; gives its key.</summary>
        public static string EmployAddressBookDB(string sName, string sDatabase, string sServer, string sUserId, string sPassword)
        {
            CheckDatabaseExists(AdminConnectionString(sServer, sUserId, sPassword, false), sDatabase);
            return RegisterAddressBook(sName, sDatabase, sServer, false);
        }

        public static string EmployAddressBookDBAuth(string sName, string sDatabase, string sServer)
        {
            CheckDatabaseExists(AdminConnectionString(sServer, null, null, true), sDatabase);
            return RegisterAddressBook(sName, sDatabase, sServer, true);
        }

        /// <summary>
        /// Sets up the tables of the address book's database (a new one, or one being upgraded)
        /// through the native database library, then gives the address book's name.
        /// </summary>
        public static string InitializeAddressBook(string sAddressBookKey, string sName, string sDatabase, string sServer, string sUserId, string sPassword, bool bIsNew)
        {
            if (!Module1.InitNewDatabaseFromThin(sAddressBookKey, bIsNew, sUserId ?? "", sPassword ?? ""))
                throw new MxCreateDbException(sDatabase);
            return sName;
        }

        public static string InitializeAddressBookAuth(string sAddressBookKey, string sName, string sDatabase, string sServer, string sUserId, string sPassword, bool bIsNew)
        {
            return InitializeAddressBook(sAddressBookKey, sName, sDatabase, sServer, "", "", bIsNew);
        }

        /// <summary>
        /// Takes the address book (its name or database) out of the configuration store once the
        /// SQL login is valid; the database itself stays.
        /// </summary>
        public static void RemoveAddressBook(string sName, string sUserId, string sPassword)
        {
            bool bIsAdmin;
            if (!ValidateCredential(null, null, sUserId, sPassword, out bIsAdmin))
                throw new MxCheckLoginDbException();
            UnregisterAddressBook(sName);
        }

        public static void RemoveAddressBookAuth(string sName)
        {
            bool bIsAdmin;
            if (!ValidateCredentialAuth(null, null, out bIsAdmin))
                throw new MxNtAuthenticationException();
            UnregisterAddressBook(sName);
        }

        private static string RegisterAddressBook(string sName, string sDatabase, string sServer, bool bWindowsAuthentication)
        {
            if (string.IsNullOrEmpty(sServer))
                sServer = new SqlConnectionStringBuilder(AdminConnectionString(null, null, null, true)).DataSource;
            IMaConfig config = new MaConfigClass();
            string section = sName.Trim().Replace(".", "");
            if (!config.SetConfigString("", section, "DB_NAME", sDatabase) || !config.SetConfigString("", section, "DB_SERVER", sServer)
                || !config.SetConfigString("", section, "USE_NT_AUTHENTICATION", bWindowsAuthentication ? "yes" : "no"))
                throw new MxEmployDbException(sName);
            List<string> workspaces = ReadWorkspaces(config);
            if (!workspaces.Contains(section))
            {
                workspaces.Add(section);
                config.SetConfigString("", GLOBAL_SECTION, WORKSPACES_KEY, string.Join(",", workspaces.ToArray()));
            }
            return AddressBook.GenerateAddressBookKey(sDatabase, sServer);
        }

        private static void UnregisterAddressBook(string sName)
        {
            DatabaseInfo info = LoginManager.GetDatabaseByDatabaseId(sName, false);
            if (info == null)
                throw new MxRemoveDbException(sName);
            IMaConfig config = new MaConfigClass();
            config.RemoveConfigSection("", info.DatabaseId);
            List<string> workspaces = ReadWorkspaces(config);
            workspaces.Remove(info.DatabaseId);
            config.SetConfigString("", GLOBAL_SECTION, WORKSPACES_KEY, string.Join(",", workspaces.ToArray()));
        }

        private static List<string> ReadWorkspaces(IMaConfig config)
        {
            string workspaces;
            config.GetConfigString("", GLOBAL_SECTION, WORKSPACES_KEY, out workspaces);
            List<string> result = new List<string>();
            foreach (string id in (workspaces ?? "").Split(','))
            {
                string section = id.Trim().Replace(".", "");
                if (0 < section.Length && !result.Contains(section))
                    result.Add(section);
            }
            return result;
        }

        // The master database of a server (null or "" for the server of the configuration store),
        // reached with the SQL login given or, with bWindowsAuthentication, as this process.
        private static string AdminConnectionString(string sServer, string sUserId, string sPassword, bool bWindowsAuthentication)
        {
            if (string.IsNullOrEmpty(sServer))
            {
                string password, database;
                new MaConfigClass().GetMaConfigCredentials(out password, out sServer, out database);
            }
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder { DataSource = sServer, InitialCatalog = "master" };
            if (bWindowsAuthentication)
                builder.IntegratedSecurity = true;
            else
            {
                builder.UserID = sUserId ?? "";
                builder.Password = sPassword ?? "";
            }
            return builder.ConnectionString;
        }

        private static bool CheckCredential(string sConnectionString, out bool bIsAdmin)
        {
            bIsAdmin = false;
            try
            {
                foreach (object[] row in Query(sConnectionString, "SELECT IS_SRVROLEMEMBER('sysadmin'), IS_SRVROLEMEMBER('dbcreator')"))
                    bIsAdmin = 1 == Convert.ToInt32(row[0] ?? 0) || 1 == Convert.ToInt32(row[1] ?? 0);
                return true;
            }
            catch (SqlException)
            {
                return false;
            }
        }

        private static void CheckDatabaseExists(string sConnectionString, string sDatabase)
        {
            if (0 == Query(sConnectionString, "SELECT name FROM sys.databases WHERE name = @Name", "@Name", sDatabase).Count)
                throw new MxEmployDbException(sDatabase);
        }

        // The name and collation go in as parameters; the statement quotes the name and takes only a
        // collation the server lists.
        private static void CreateDatabase(string sConnectionString, string sDatabase, string sCollation)
        {
            try
            {
                Query(sConnectionString,
                      "IF DB_ID(@Name) IS NOT NULL RAISERROR('exists', 16, 1); " +
                      "DECLARE @Sql nvarchar(max) = N'CREATE DATABASE ' + QUOTENAME(@Name); " +
                      "IF ISNULL(@Collation, '') <> '' BEGIN " +
                      "IF NOT EXISTS (SELECT 1 FROM sys.fn_helpcollations() WHERE name = @Collation) RAISERROR('collation', 16, 1); " +
                      "SET @Sql = @Sql + N' COLLATE ' + @Collation END; " +
                      "EXEC (@Sql); SELECT DB_ID(@Name)",
                      "@Name", sDatabase, "@Collation", sCollation ?? "");
            }
            catch (SqlException ex)
            {
                throw new MxCreateDbException(ex.Message);
            }
        }

        private static List<object[]> Query(string sConnectionString, string sSql, params object[] parameters)
        {
            List<object[]> rows = new List<object[]>();
            using (SqlConnection connection = new SqlConnection(sConnectionString))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(sSql, connection);
                for (int i = 0; i + 1 < parameters.Length; i += 2)
                    command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(Array.ConvertAll(row, v => v is DBNull ? null : v));
                    }
                }
            }
            return rows;
        }

        #endregion
        #region Customization import

        /// <summary>
        /// Imports a customization document (the tags of Customization.XmlTag_*) into the login's
        /// address book: its strings go to the customization iCustomizationId, which is created
        /// (from the document's description) when it is below 0 and then handed back. Reset
        /// clears the customization's strings first, so a null document only clears them; Append
        /// keeps them and updates those the document names again.
        /// </summary>
        public void ImportXmlToDb(ref int iCustomizationId, string sXml, CustomizationAction action, string sLoginString)
        {
            CustomizationAccess access = new CustomizationAccess(m_pMaHost, sLoginString);
            if (action == CustomizationAction.Reset && 0 <= iCustomizationId)
                access.ClearCustomizationStr(iCustomizationId);
            if (string.IsNullOrEmpty(sXml))
                return;
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXml);
            if (iCustomizationId < 0)
            {
                Customization customization = new Customization();
                customization.Description = XmlChildText(doc.DocumentElement, Customization.XmlTag_Description);
                access.InsertCustomization(customization);
                iCustomizationId = customization.CustomizationId;
            }
            foreach (System.Xml.XmlElement element in doc.GetElementsByTagName(Customization.XmlTag_String))
            {
                string sResourceId = XmlChildText(element, Customization.XmlTag_Resource_ID);
                if (0 == sResourceId.Length)
                    continue;
                CustomizationString existing = action == CustomizationAction.Append ? access.GetCustomizationStr(iCustomizationId, sResourceId) : null;
                CustomizationString customString = existing ?? new CustomizationString();
                customString.CustomizationId = iCustomizationId;
                customString.CustomizationType = XmlChildText(element, Customization.XmlTag_Type);
                CustomizationResType resType;
                if (Enum.TryParse(XmlChildText(element, Customization.XmlTag_Resource_Category), true, out resType))
                    customString.ResourceType = resType;
                customString.ResourceId = sResourceId;
                customString.DefaultValue = XmlChildText(element, Customization.XmlTag_Default_Value);
                customString.Value = XmlChildText(element, Customization.XmlTag_Custom_Value);
                customString.Comment = XmlChildText(element, Customization.XmlTag_Comment);
                if (existing != null)
                    access.UpdateCustomizationStr(customString);
                else
                    access.InsertCustomizationStr(customString);
            }
        }

        // The text of the first child element of that name; "" when there is none.
        private static string XmlChildText(System.Xml.XmlElement parent, string sName)
        {
            foreach (System.Xml.XmlNode node in parent.ChildNodes)
            {
                if (node is System.Xml.XmlElement && node.Name == sName)
                    return node.InnerText;
            }
            return "";
        }

        #endregion
        /// <summary>
        /// Turns the customized strings off for the login's address book: the shared collection
        /// ReadPortalSharedCustomizedStrs loaded is replaced by an empty one.
        /// </summary>
        public void ClearCustomizationStrs(string sLoginString)
        {
            string sAddrBookKey = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, sLoginString);
            MxAbObject.SetCustomizedSharedStrings(sAddrBookKey, "", new System.Collections.Specialized.NameValueCollection());
        }
    }
}
