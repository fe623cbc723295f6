using System;
using BridaTix;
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
        public AppointmentAccess CreateAppointmentAccess(string sLoginString) { return new AppointmentAccess(m_pMaHost, sLoginString); }
        public ArticleAccess CreateArticleAccess(string sLoginString) { return new ArticleAccess(m_pMaHost, sLoginString); }
        public CampaignAccess CreateCampaignAccess(string sLoginString) { return new CampaignAccess(m_pMaHost, sLoginString); }
        public ColumnSetupAccess CreateColumnSetupAccess(string sLoginString) { return new ColumnSetupAccess(m_pMaHost, sLoginString); }
        public CompanyLibAccess CreateCompanyLibAccess(string sLoginString) { return new CompanyLibAccess(m_pMaHost, sLoginString); }
        public ConfigSettingAccess CreateConfigSettingAccess(string sLoginString) { return new ConfigSettingAccess(m_pMaHost, sLoginString); }
        public CSCaseAccess CreateCSCaseAccess(string sLoginString) { return new CSCaseAccess(m_pMaHost, sLoginString); }
        public CurrencyAccess CreateCurrencyAccess(string sLoginString) { return new CurrencyAccess(m_pMaHost, sLoginString); }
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

        #endregion
    }
}
