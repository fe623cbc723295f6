/*
 * Builds dashboard HTML pages made of key-indicator images for a logged-in user, and reads and
 * writes the dashboard and metric definitions stored as UTF-8 INI text in Library rows. Open must
 * run first for a user: it sets up the session host, caches the user's rights, group memberships
 * and currency data, loads each metric template's name, description and click-throughs, and
 * creates that user's ImgGenerator the first time the user is seen. GetDashboardPage then chooses
 * a dashboard INI, LoadDashboardFromINI cuts it into indicator sections, applies access checks,
 * fetches metric values and registers each visible indicator with the generator, and
 * GenerateHTMLCode asks the generator for the panel HTML. The methods share instance maps keyed by
 * user, dashboard or metric ID, and the static mode field, which stops click-through maps from
 * being handed out when it is "print". RefreshIndicator, GetImgBytesStream and GetClickThruMap
 * only do work once Open has created the user's generator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using BridaTix;
using Resources;
using System.Data.SqlClient;
using System.Data;
using System.Globalization;
using System.Drawing;
using Valraria.Data;
using Valraria.Data.Dashboard;
using Valraria.Web;
using System.Web;

namespace BrileDor
{
    /// <summary>
    /// The class is exposed to COM with an auto-dual class interface under a fixed GUID and the
    /// ProgID BrileDor.DSPGenerator, so COM clients can create it by that ProgID. Changing either
    /// value breaks clients that rely on the existing registration.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [Guid("564728E3-1578-4efb-8C0B-C0F14DEEAD16")]
    [ProgId("BrileDor.DSPGenerator")]
    [Serializable()]
    public class DSPGenerator : IDSPGenerator
    {
        #region Constants
        /// <summary>
        /// Marker that ProcessClickThru looks for in a click-through string. Once the marker is
        /// removed, the rest is split on '|' into a record-type name and a saved-search name, so
        /// "CLICK_THROUGH_LIST=OPPORTUNITY|Open Deals" gives "OPPORTUNITY" and "Open Deals". The
        /// marker test upper-cases the input but the removal is case-sensitive, so stored markers
        /// are expected in upper case.
        /// </summary>
        private const string CLICK_THROUGH_PRODUCE_LIST = "CLICK_THROUGH_LIST=";
        /// <summary>
        /// Marker for a click-through that opens another dashboard. ProcessClickThru removes it and
        /// uses whatever follows as the dashboard ID, so "CLICK_THROUGH_DASHBOARD=42" links to
        /// dashboard 42.
        /// </summary>
        private const string CLICK_THROUGH_DASHBOARD = "CLICK_THROUGH_DASHBOARD=";
        // Editions
        private enum DBLoginStatus : int 
        {
            /// <summary>
            /// The members are distinct powers of two, with 0x4000 and 0x8000 continuing after
            /// 8192. Several states can therefore be combined into one int with bitwise OR and
            /// tested with AND.
            /// </summary>
            dsDefaultDbStatus = 0,
            dsAdminPriv = 1,
            dsEnticeDbExists = 2,
            dsValidEnticeUserOrAdmin = 4,
            dsDsnAlreadyExists = 8,
            dsDbVersionIsTooSmall = 16,
            dsDbVersionIsTooLarge = 32,
            dsEnterpriseSqlDb = 64,
            dsDbIsEmpty = 128,
            dsDbVersionIsEntice3 = 256,
            dsUserDisabled = 512,
            dsMaxAdminPriv = 1024,
            dsMaxSecurityAdmin = 2048,
            dsSQLPasswordExpired = 4096,
            dsSQLPasswordMustChange = 8192,
            dsDbVersionMax9orLater = 0x4000,
            dsDbOwner = 0x8000 
        };
        /// <summary>
        /// The numeric values match the ED_* constants below. EdNone (-1) means no edition and is
        /// the starting value of m_CurrentEdition.
        /// </summary>
        public enum eEditions : int
        {
            EdNone = -1,
            EdStandardServer = 60,
            EdStandardClient = 61,
            EdProfessionalServer = 40,
            EdProfessionalClient = 41,
            EdEnterpriseServer = 50,
            EdEnterpriseClient = 51,
        };
        /// <summary>
        /// Display-type codes read from indicator INI data. Codes 1 to 6 and 9 are single-metric
        /// indicators whose indicator ID is itself the metric ID. Codes 7 and 8 are chart types
        /// that take their metrics from the indicator's compound list, which is why
        /// RefreshIndicator, LoadDashboardFromINI and SaveDashboard branch on these codes. The code
        /// compares them only as ints, so the stored numbers, not the member names, are what must
        /// stay fixed.
        /// </summary>
        public enum IndicatorType : int
        {
            TypeAgauage = 1,
            TypeLgauage = 2,
            TypeNumGauage = 3,
            TypeTextIndicator = 4,
            TypeThermometer = 5,
            TypeColorBar = 6,
            TypeJSBarChart = 7,
            TypeJSPieChart = 8,
            TypeListControl = 9,
        }
        /// <summary>
        /// These are the same numbers as the matching eEditions members; if either set changes,
        /// keep the two in step.
        /// </summary>
        private const int ED_STD_SERV = 60;             // Standard Edition Server
        private const int ED_STD_CLIENT = 61;           // Standard Edition Client & MaReporter
        private const int ED_PRO_SERV = 40;             // Professional Edition Server
        private const int ED_PRO_CLIENT = 41;           // Professional Edition Client
        private const int ED_ENT_SERV = 50;             // Enterprise Edition Server
        private const int ED_ENT_CLIENT = 51;           // Enterprise Edition Client

        private const string REG_KEY_PATH = @"SOFTWARE\Valraria Software\Valraria\Settings";
        private const string REG_KEY_NAME = "Installation Type";
        private const string KB_KEY_NAME = "KB Type"; //Knowledge Base
        private const int KB_AVAILABLE_VALUE = 106;
        /// <summary>
        /// Prefix put in front of a search catalog key to form the search string of web and mobile
        /// list click-throughs. With key "17" the string is
        /// "_max_dashboard_clickthrough_Catalog_17" before URL encoding.
        /// </summary>
        private const string maxKeyWordSearchCatalog = "_max_dashboard_clickthrough_Catalog_";
        /// <summary>
        /// Item_Type codes of Library rows. This class reads and writes rows of type
        /// KeyIndicator_Metric_Template (5) for metrics and KeyIndicator_DashBoard_Template (6) for
        /// dashboards, so these two values must match what is stored.
        /// </summary>
        private enum BridaTixrayItemType {
            Attachment = 0,
            Template = 1,
            Attachment_In_Library = 2,
            Template_In_Library = 3,
            Temporary_Attachment = 4,
            KeyIndicator_Metric_Template = 5,
            KeyIndicator_DashBoard_Template = 6,
            Template_CS_Notify_Customer = 7,
            Template_CS_Notify_User = 8,
            KeyIndicator_Indicator_Template = 9,
        }
        /// <summary>
        /// Fixed text passed as the password argument when GetDashboardMaHost initializes the host.
        /// </summary>
        internal const string sHIDDENMAACCESSPWD = "<MAACCESS_PASSWORD>";
        /// <summary>
        /// Record-type names. The same upper-case strings are the RecordsToSearch cases in the
        /// metric switches and the first '|' field of list click-throughs, so changing one side
        /// breaks the match.
        /// </summary>
        [Serializable]
        public struct MaxFieldOwnerType
        {
            public const string AbEntry = "ABENTRY";
            public const string Opportunity = "OPPORTUNITY";
            public const string CustomerCase = "CSCASE";
            public const string Task = "TASK";
            public const string Campaign = "CAMPAIGN";
            public const string Activities = "ACTIVITIES";
            public const string Quota = "QUOTA";
        }
        

        /// <summary>
        /// Because the field is static, one value is shared by every instance. GetDashboardPage and
        /// LoadDashboardPage reset it to empty, and LoadCachedDashboardPage sets it to the caller's
        /// value. While it equals "print", indicators are not given the click-through map, and
        /// GenerateMobileHTMLCode passes it on to the generator.
        /// </summary>
        private static string mode = "";
        #endregion
        /// <summary>
        /// Does no work. Open must be called for a user before the page, refresh and image methods
        /// can use that user's state.
        /// </summary>
        public DSPGenerator() { }

        #region private methods
        /// <summary>
        /// Returns a DashboardAccess bound to the master and login only when the master is non-null
        /// and the login string is non-empty; otherwise it returns null. Callers use the result
        /// without a null check and rely on their own earlier test that the login string is
        /// non-empty and the master exists.
        /// </summary>
        private DashboardAccess GetDashboardAccess(AddressBookMaster abMaster, string loginString)
        {
            DashboardAccess dashboardAccess = null;

            if ((abMaster != null) && (loginString != null) && (loginString.Length>0))
            {
                dashboardAccess = new DashboardAccess(abMaster, loginString);
            }
            return dashboardAccess;
        }
        #endregion
        #region private fileds

        // CurrentEdition
        private eEditions m_CurrentEdition = eEditions.EdNone;

        //Type of DashboardPage
        private DashboardPageType m_eDashboardPageType = DashboardPageType.DSPType_WindowsClient;

        // DSN of dashboard DB
        private string m_sDB = "";


        // imgGeneratore map (key=UserID)
        private SortedList<string, ImgGenerator> m_mapImgGenerators = new SortedList<string, ImgGenerator>();

        // error list (key=UserID)
        private SortedList<string, String> m_mapErrors = new SortedList<string, string>();

        // key=Dashboard ID, Values=display order list sorted by display order
        private SortedList<string, List<KeyValuePair<string, long>>> m_listDashboard2DisplayOrder = new SortedList<string, List<KeyValuePair<string, long>>>();

        // key=Dashboard ID, Values=indicator types
        private SortedList<string, SortedList<string, int>> m_listDashboard2IndicatorTypes = new SortedList<string, SortedList<string, int>>();

        // current dashboard URL
        private string m_sCurrentDashboardURL = "";

        // current dashboard id
        private string m_sCurrentDashboardID = "";

        // base URL of indicator images
        private string m_sImgBaseRef = "";

        // base URL of indicator click-throughs
        private string m_sClickThruBaseRef = "";

        // base URL of indicator click-throughs
        private string m_sClickThruMobileBaseRef = "";

        // dashboard name list
        private List<KeyValuePair<string, string>> m_listDashboards = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Click-through text keyed by metric ID. Open fills it from each template's
        /// GetIndicatorClickThruWindowsClient value, and ProcessClickThru then overwrites entries
        /// in place during loading and refresh. Grouped search results add keys made of metric ID
        /// plus group field. The whole map is handed to indicators unless mode is "print", and
        /// GetClickThru reads it for any type other than 2.
        /// </summary>
        private SortedList<String, String> m_mapIndicatorClickThrus = new SortedList<String, String>();
        /// <summary>
        /// Keyed by metric ID. Holds each template's GetIndicatorClickThruMobile value, with the
        /// mobile base URL put in front when the value is relative. GetClickThru reads it when
        /// iType is 2.
        /// </summary>
        private SortedList<String, String> m_mapIndicatorClickThruMobiles = new SortedList<String, String>();

        //dictionary of <Metric ID, XXX>
        private SortedList<String, String> m_mapIndicatorNames = new SortedList<String, String>();
        /// <summary>
        /// Library description of each metric template, keyed by metric ID. Open fills it, and it
        /// is passed to every indicator built in LoadDashboardFromINI.
        /// </summary>
        private SortedList<String, String> m_mapIndicatorDescs = new SortedList<String, String>();

        // last value pair string
        private string m_sLastValuePairs = "";


        //added on 2012-09-05
        private DashboardPageType m_eDashboardType = DashboardPageType.DSPType_WindowsClient;
        // Record the owner of each dashboard 
        private string m_sOwnerID = "";
        // Record the read access of each dashboard 
        private string m_sReadOnlyID = "";
        // Get logged in users' info and rights
        private SortedList<string, User> m_currentUser = new SortedList<string, User>();
        /// <summary>
        /// Open sets this from the user's Rights_Dashboard read bit, and LoadDashboardFromINI ORs
        /// it with READ access to the dashboard before passing it to every indicator parsed there.
        /// If Open finds no user row, the previous value is kept.
        /// </summary>
        private bool readOnlyDashboard;
        // Privacy of the first available public dashboard on client
        private int m_iPrivate = 0;
        // Wireless access of the first available public dashboard on client
        private bool m_bAvailableForWireless = false;
        private int m_iReadPriv = 0;

        /// <summary>
        /// For each user ID, the IDs of the groups the user belongs to; key and value are both the
        /// group ID, and Open rebuilds the entry. DetermineAccess and GetDashboardINIFromDB index
        /// it by user ID, so a user that has not been through Open causes a KeyNotFoundException
        /// there.
        /// </summary>
        private SortedList<string, SortedList<string, string>> m_listGroupsBelongs = new SortedList<string, SortedList<string, string>>();

        // Currency
        private string m_sCurrencyFriendlyName = "";
        private string m_sCurrencyPrefix = "";
        /// <summary>
        /// GetCurrencyInfo fills this during Open. Of the three currency strings, only the
        /// corporate prefix is passed on, to each indicator in LoadDashboardFromINI.
        /// </summary>
        private string m_sCorporateCurrencyPrefix = "";
        /// <summary>
        /// Open reads this before GetCurrencyInfo runs. GetCurrencyInfo treats an empty key as
        /// having no corporate currency and returns false.
        /// </summary>
        private string m_sCorporateCurrencyKey = "";
        /// <summary>
        /// Currency options read in Open. GetCurrencyInfo scans their FieldValue for the key and
        /// takes the DisplayValue as the friendly name.
        /// </summary>
        private OptionList m_CurrencyList;
        #endregion

        /// <summary>
        /// Returns the ID of the dashboard most recently rendered by one of the page methods, or
        /// empty before any page was rendered.
        /// </summary>
        public string GetCurrentDashboardID()
        {
            return m_sCurrentDashboardID;
        }
        /// <summary>
        /// The value is copied into a user's ImgGenerator only when Open creates that generator. It
        /// must therefore be set before a user's first Open to take effect for that user.
        /// </summary>
        public void SetImgBaseRefURL(string s)
        {
            m_sImgBaseRef = s;
        }
        /// <summary>
        /// Prefix that ProcessClickThru puts in front of Intro.aspx, Redirector.aspx and dashboard
        /// links for mobile and web pages. Set it before pages are loaded, because click-throughs
        /// are processed during loading.
        /// </summary>
        public void SetClickThruBaseRef(string s)
        {
            m_sClickThruBaseRef = s;
        }
        /// <summary>
        /// Prefix that Open adds to relative mobile click-throughs while reading metric templates,
        /// so it must be set before Open.
        /// </summary>
        public void SetClickThruMobileBaseRef(string s)
        {
            m_sClickThruMobileBaseRef = s;
        }
        /// <summary>
        /// Returns the field itself. Callers therefore see the list that GetDashboardINIFromDB
        /// clears and rebuilds, and any changes they make show up here.
        /// </summary>
        public List<KeyValuePair<string, string>> GetListOfDashboards()
        {
            return m_listDashboards;
        }
        /// <summary>
        /// Renames the first entry with this ID. KeyValuePair is immutable, so the element is
        /// replaced rather than edited. An absent ID changes nothing, and the list is not re-sorted
        /// by name afterwards.
        /// </summary>
        public void UpdateListOfDashboardItem(string dbID, string dbName)
        {
            for (int i = 0; i < m_listDashboards.Count; i++)
            {
                if (m_listDashboards[i].Key == dbID)
                {
                    m_listDashboards[i] = new KeyValuePair<string, string>(dbID, dbName);
                    break;
                }
            }
        }
        public string GetImgBaseRef()
        {
            return m_sImgBaseRef;
        }
        public string GetClickThruBaseRef()
        {
            return m_sClickThruBaseRef;
        }

        /// <summary>
        /// Returns the host that SetDashboardMaHost stored on the session. The Library and Config
        /// lookups in this class create their objects through it, so the session must already hold
        /// a host from Open.
        /// </summary>
        private BridaTix.IMaHost GetDashboardMaHost()
        {
            return ValrariaSession.mahost;
        }

        /// <summary>
        /// Stores the ODBC connection string under a session key and the host on the session
        /// object. It needs a current HttpContext with session state, because HttpContext.Current
        /// is dereferenced directly.
        /// </summary>
        private void SetDashboardMaHost(BridaTix.IMaHost mahost, string sDSN)
        {
            System.Web.HttpContext.Current.Session["__Dashboard_DSN___"] = sDSN;
            ValrariaSession.mahost = mahost;
        }

        /// <summary>
        /// Builds the host for the DSN sDB and puts it on the session. Configuration supplies
        /// USE_NT_AUTHENTICATION and DB_SERVER; sServer stays "NOSERVER" when no server entry is
        /// found. Once a host object exists, the method records "Login Success." as the user's last
        /// message, sets bLogined, remembers sDB in m_sDB for MergeReporterURLParams, returns
        /// loginString through sLoginString and stores the host on the session.
        /// </summary>
        private BridaTix.IMaHost GetDashboardMaHost(
              string sDB
            , string sUID
            , string loginString
            , out string sServer, out string sRet, ref bool bLogined, out object sLoginString)
        {
            sRet = "";

            // If the login fails, this value reaches the caller and appears in the login-failure
            // message built by the page methods.
            sServer = "NOSERVER";
            bool bNT = false;
            sLoginString = 0;

            MaConfigLib.IMaConfig maConfig = new MaConfigLib.MaConfig();
            if (maConfig != null)
            {
                maConfig.Reset();
                string szGroup = "";
                string szValue = "";
                string szKeyname = "USE_NT_AUTHENTICATION";
                // The value is lower-cased before the comparison, so "Yes" or "YES" also selects
                // NT authentication. Any other value, or a missing key, leaves it off.
                if (maConfig.GetConfigString(szGroup, sDB, szKeyname, out szValue))
                {
                    if (szValue.ToLower().CompareTo("yes") == 0)
                    { // Use NT
                        bNT = true;
                    }
                }
                szKeyname = "DB_SERVER";
                if (maConfig.GetConfigString(szGroup, sDB, szKeyname, out szValue))
                {
                    sServer = szValue;
                }

                maConfig.Reset();
                maConfig = null;
            }

            BridaTix.IMaHost m = new BridaTix.MaHost();
            if (m != null)
            {
                m.Init("Dashboard page generator", "", 4, "", sHIDDENMAACCESSPWD);

                // With DB_SERVER "SRV1", database "Sales" and NT off, the result is DRIVER={ODBC
                // Driver 17 for SQL Server};SERVER=SRV1;DATABASE=Sales;Trusted_Connection=no; and
                // this is the text SetDashboardMaHost stores on the session.
                string sDSN = "DRIVER={ODBC Driver 17 for SQL Server};" +
                  String.Format("SERVER={0};DATABASE={1};Trusted_Connection={2};",
                  sServer, sDB, (bNT ? "yes" : "no"));

                // The chained assignment writes the same text to the user's error entry and to
                // sRet. GetLastErrorMsg returns it until a later call overwrites it.
                sRet = m_mapErrors[sUID] = "Login Success.";
                bLogined = true;
                // MergeReporterURLParams later reads m_sDB to look up the reporter URL and to
                // build the DSN parameter.
                m_sDB = sDB;
                sLoginString = loginString;
                SetDashboardMaHost(m, sDSN);
            }
            return m;
        }
        


        /// <summary>
        /// Logs the user in and loads the per-user state that later calls depend on: the User
        /// record with its rights, group IDs, currency data, the read-only flag and the user's
        /// ImgGenerator, plus metric names, descriptions and click-throughs. Returns the bLogined
        /// flag set by GetDashboardMaHost. The metric maps are not per user: they are cleared and
        /// refilled on each successful Open, and the mobile click-throughs embed the ID of the last
        /// user who opened.
        /// </summary>
        public bool Open(string sDB, string sUID, string loginString, out string sServer, out string sRet)
        {
            bool bRetValue = false;

            object sLoginString;

            // bRetValue is passed by reference and becomes true only when the host was created.
            // Everything inside the if below depends on it.
            IMaHost mahost = GetDashboardMaHost(sDB, sUID, loginString, out sServer, out sRet, ref bRetValue, out sLoginString);

            // iPriv: 0x00000001: Dashboard Add
            //        0x00000002: Dashboard Modified
            //        0x00000004: Dashbaord Read
            int iPriv;

            if (bRetValue)
            {
                BridaTix.GroupMembers groupMember;

                // The User object cached here supplies Rights for the DetermineAccess callers and
                // the record-type read checks. Every method that indexes m_currentUser needs this
                // entry.
                m_currentUser[sUID] = ValrariaSession.AbMaster.CreateUserAccess((string)sLoginString).GetLoggedInUser((string)sLoginString);

                // Collects every group the user belongs to. The entry is recreated first so groups
                // from an earlier Open are dropped, then Select and GetNext walk the GroupMembers
                // rows for the user.
                groupMember = (BridaTix.GroupMembers)mahost.CreateObject("GroupMembers", (string)sLoginString);
                m_listGroupsBelongs[sUID] = new SortedList<string, string>();
                groupMember.Clear();
                groupMember.User_Id = sUID;
                bool fOk = groupMember.Select(0);
                while (fOk)
                {
                    string GroupID = groupMember.Original_Group_Id;
                    m_listGroupsBelongs[sUID][GroupID] = GroupID;
                    fOk = groupMember.GetNext();
                }
                groupMember.EndSelect();
                if (groupMember != null) groupMember = null;

                // Currency
                OptionAccess optAccess = ValrariaSession.AbMaster.CreateOptionAccess((string)sLoginString);
                OpportunityAccess oppAccess = ValrariaSession.AbMaster.CreateOpportunityAccess((string)sLoginString);
                // The corporate key must be stored before GetCurrencyInfo runs, because that
                // method reads it from the field. Passing "" as the key makes it describe the
                // corporate currency itself.
                m_sCorporateCurrencyKey = oppAccess.ReadCorporateCurrencyKey();
                m_CurrencyList = optAccess.ReadList(new Opportunity().RevenueCurrencyKey);
                GetCurrencyInfo("", ref m_sCurrencyFriendlyName, ref m_sCurrencyPrefix, ref m_sCorporateCurrencyPrefix, optAccess, oppAccess);

                // Cleared before the template scan so that templates deleted since the previous
                // Open leave no entries behind.
                m_mapIndicatorDescs.Clear();
                m_mapIndicatorNames.Clear();
                m_mapIndicatorClickThruMobiles.Clear();
                m_mapIndicatorClickThrus.Clear();

                //read metric templates
                string sTemplateTable = "Library";
                BridaTix.Library templateTable = (BridaTix.Library)mahost.CreateObject(sTemplateTable, (string)sLoginString);
                if (templateTable != null)
                {
                    // Only Item_Type is set, so the selection walks all metric template rows, one
                    // per GetNext.
                    templateTable.Item_Type = (int)BridaTixrayItemType.KeyIndicator_Metric_Template;
                    bool fFound = templateTable.Select(0);
                    while (fFound)
                    {
                        object data = templateTable.Data;
                        // Rows whose Data is not a byte array are skipped and get no name,
                        // description or click-through entry.
                        if (data.GetType() == typeof(byte[]))
                        {
                            IndicatorImg indicator = new IndicatorImg();
                            string szCodeDoc = System.Text.Encoding.UTF8.GetString((byte[])data);
                            indicator.LoadIniProperties(szCodeDoc);
                            string name = indicator.GetIndicatorName();
                            // An INI without an indicator name falls back to the row's Item_Id, so
                            // each scanned metric gets a non-empty name.
                            if (name == null || name.Length <= 0)
                            {
                                name = templateTable.Item_Id;
                            }
                            m_mapIndicatorNames[templateTable.Item_Id] = name;

                            object oDescription;
                            templateTable.GetDescription(out oDescription);
                            m_mapIndicatorDescs[templateTable.Item_Id] = (string)oDescription;

                            // Add special process to handle click through URLs (added 09/05/2012)
                            string sMobileUrl = indicator.GetIndicatorClickThruWindowsClient();
                            // The Windows-client click-through is stored unchanged below, while
                            // the mobile one may be rewritten. Nulls become empty strings so the
                            // Length and Substring tests that follow do not fail.
                            string sClientUrl = indicator.GetIndicatorClickThruMobile();
                            if (sMobileUrl == null)
                            {
                                sMobileUrl = "";
                            }
                            if (sClientUrl == null)
                            {
                                sClientUrl = "";
                            }
                            if (sClientUrl.Length > 0 && sClientUrl.ToLower().IndexOf("http://") != 0)
                            {
                                if (sClientUrl.Substring(0, 1) != "&")
                                {
                                    sClientUrl = "&" + sClientUrl;
                                }
                                sClientUrl = m_sClickThruMobileBaseRef + sClientUrl;
                                sClientUrl = sClientUrl.Replace("{?USERID}", sUID);
                            }

                            // Both maps are keyed by Item_Id, the same ID that indicators use as
                            // their metric ID, so later lookups by metric ID find these entries.
                            m_mapIndicatorClickThrus[templateTable.Item_Id] = sMobileUrl;
                            m_mapIndicatorClickThruMobiles[templateTable.Item_Id] = sClientUrl;

                            indicator.Clear();
                        }
                        fFound = templateTable.GetNext();
                    }
                    templateTable = null;
                }
            }
            
            BridaTix.Users users;
            // 1 << 2 is 4, the read bit in the iPriv note above. When the selected user row lacks
            // that bit, dashboards are opened read-only.
            iPriv = 1 << 2;
            users = (BridaTix.Users)mahost.CreateObject("Users", sLoginString.ToString());
            users.Clear();
            users.User_Id = sUID;
            // This runs whether or not the login succeeded. When no user row is found,
            // readOnlyDashboard keeps its previous value.
            if (users.Select(1))
            {
                readOnlyDashboard = ((users.Rights_Dashboard & iPriv) == 0);
            }
            users = null;

            // A generator is created only on a user's first Open and then kept. Later changes to
            // the image base URL or the database are not copied into an existing generator.
            if (m_mapImgGenerators.IndexOfKey(sUID) < 0)
            {
                // create ImgGenerator for the user
                ImgGenerator generator = new ImgGenerator();
                generator.SetUserID(sUID);
                generator.SetDB(sDB);
                generator.SetImgBaseRefURL(GetImgBaseRef());
                m_mapImgGenerators[sUID] = generator;
            }
            return bRetValue;
        }

        /// <summary>
        /// Clears the three outputs. If a corporate currency key exists, it resolves sCurrencyKey
        /// (or the corporate key when sCurrencyKey is empty) to a friendly name from m_CurrencyList
        /// and reads the prefix of that currency and of the corporate one. When no corporate key is
        /// known, it returns false with all outputs empty. For example, key "" with corporate key
        /// "EUR" looks up the option whose FieldValue is "EUR" and reads the "EUR" prefix for both
        /// prefix outputs.
        /// </summary>
        private bool GetCurrencyInfo(string sCurrencyKey, 
                                 ref string sCurrencyFriendlyName,
                                 ref string sCurrencyPrefix,
                                 ref string sCorporateCurrencyPrefix,
                                 OptionAccess optAccess,
                                 OpportunityAccess oppAccess)
        {
            bool sRetVal = true;

            sCurrencyFriendlyName = "";
            sCurrencyPrefix = "";
            sCorporateCurrencyPrefix = "";

            // read the corporate currency if necessary
            string key = sCurrencyKey;
            string sCorpCurrency = m_sCorporateCurrencyKey;
            if( 0 < sCorpCurrency.Length )
            {
                if( key.Length == 0 )
                    key = sCorpCurrency.ToString();

                // compute the friendly name
                foreach(Option op in m_CurrencyList)
                {
                    // The first exact match wins. A key with no matching option leaves the
                    // friendly name empty, while the prefixes are still read.
                    if(op.FieldValue.CompareTo(key) == 0)
                    {
                        sCurrencyFriendlyName = op.DisplayValue.ToString();
                        break;
                    }
                }

                // get currency prefix
                sCurrencyPrefix = oppAccess.ReadCurrencyPrefix( key );

                // get corporate currency prefix
                sCorporateCurrencyPrefix = oppAccess.ReadCurrencyPrefix( sCorpCurrency );
            }
            else
            {
                sRetVal = false;
            }

            return sRetVal;
        }
        /// <summary>
        /// Returns the last message stored for the user, or an empty string when none was ever
        /// recorded.
        /// </summary>
        public string GetLastErrorMsg(string sUID)
        {
            if (m_mapErrors.ContainsKey(sUID))
            {
                return m_mapErrors[sUID];
            }
            return "";
        }

        /// <summary>
        /// Closes each user's generator, then empties the per-dashboard display-order and type
        /// caches and both click-through maps. Indicator names, descriptions, users and group lists
        /// are left in place. After this, the page methods need Open again before any images exist.
        /// </summary>
        public void Close()
        {
            //close all img generator
            IEnumerator<KeyValuePair<string, ImgGenerator>> pair = m_mapImgGenerators.GetEnumerator();
            // The loop ends once MoveNext has run past the last entry, because Current is then a
            // default pair whose Value is null. The same test covers an empty map.
            pair.MoveNext();
            while (pair.Current.Value != null)
            {
                pair.Current.Value.Close();
                pair.MoveNext();
            }
            m_mapImgGenerators.Clear();
            foreach (var item in m_listDashboard2DisplayOrder)
            {
                item.Value.Clear();
            }
            m_listDashboard2DisplayOrder.Clear();
            foreach (var item in m_listDashboard2IndicatorTypes)
            {
                item.Value.Clear();
            }
            m_listDashboard2IndicatorTypes.Clear();
            m_mapIndicatorClickThrus.Clear();
            m_mapIndicatorClickThruMobiles.Clear();
        }

        /// <summary>
        /// Re-applies one indicator's properties to the image already held under sRuntimeID for
        /// this user, recomputes its metric values unless renderOnly is set, and registers the
        /// image again under dashboardID. A user without a generator is ignored. Values pass
        /// through SetIndicatorValues, which writes them to every user's generator, and
        /// click-throughs are rewritten in the shared map.
        /// </summary>
        public void RefreshIndicator(
                  string sUserID
                , string loginString
                , string sRuntimeID
                , string dashboardID
                , KeyIndicatorProperties indicator
                , bool renderOnly)
        {
            ImgGenerator generator = null;
            if (m_mapImgGenerators.ContainsKey(sUserID))
            {
                generator = m_mapImgGenerators[sUserID];
            }
            if (generator != null)
            {
                IndicatorImg img = generator.GetIndicatorImg(sRuntimeID);
                string sIni = "";
                // The new properties are serialized to INI text and fed back into the image.
                // renderOnly is passed through to UpdateIniProperties.
                indicator.Write(ref sIni);
                img.UpdateIniProperties(img, sIni, renderOnly);
                // Hidden indicators are neither recomputed nor registered again.
                if (img.IsVisible())
                {
                    long displayOrder = img.GetDisplayOrder();
                    int type = (int)img.GetIndicatorType();
                    string indicatorID = img.GetIndicatorID();

                    // Without a login string, the access checks and metric reads are skipped and
                    // the image is registered again with its previous values.
                    if (!string.IsNullOrEmpty(loginString))
                    {
                        // User Rights...
                        bool allowModifyOtherUsersPrivateEntries = m_currentUser[sUserID].Rights.AllowModifyOtherUsersPrivateEntries.Value;

                        // renderOnly skips all value fetching and name updates; only the
                        // properties applied above change.
                        if (!renderOnly)
                        {
                            // Single-metric types use the indicator ID as the metric ID. Chart
                            // types, and any code not listed, go to the group branch, which walks
                            // the indicator's list of group metrics.
                            if (type == (int)IndicatorType.TypeAgauage ||
                                type == (int)IndicatorType.TypeLgauage ||
                                type == (int)IndicatorType.TypeNumGauage ||
                                type == (int)IndicatorType.TypeTextIndicator ||
                                type == (int)IndicatorType.TypeThermometer ||
                                type == (int)IndicatorType.TypeColorBar ||
                                type == (int)IndicatorType.TypeListControl)
                            {
                                MetricProperties metric = GetMetric(sUserID, loginString, indicatorID);
                                if (metric != null)
                                {
                                    // RECORD_COUNT, in any letter case, turns off decimals because
                                    // counts are whole numbers.
                                    if (metric.Function != null && metric.Function.ToUpper() == "RECORD_COUNT")
                                    {
                                        img.NoDecimal = true;
                                    }
                                    // A search metric is marked private when the user lacks read
                                    // rights for its record type, or when its saved search
                                    // resolves to a catalog key whose catalog list comes back
                                    // empty. ACTIVITIES always counts as readable; an unlisted
                                    // record type leaves hasRights false and so hides the metric.
                                    if (metric.IsSearchMetric)
                                    {
                                        img.SetIsSearchMetric();
                                        bool hasRights = false;
                                        switch (metric.RecordsToSearch)
                                        {
                                            case "ACTIVITIES":
                                                hasRights = true;
                                                break;
                                            case "ABENTRY":
                                                hasRights = m_currentUser[sUserID].Rights.AbEntryRead.Value;
                                                break;
                                            case "CAMPAIGN":
                                                hasRights = m_currentUser[sUserID].Rights.CampaignRead.Value;
                                                break;
                                            case "CSCASE":
                                                hasRights = m_currentUser[sUserID].Rights.CustomerServiceRead.Value;
                                                break;
                                            case "OPPORTUNITY":
                                                hasRights = m_currentUser[sUserID].Rights.OpportunityRead.Value;
                                                break;
                                            case "QUOTA":
                                                hasRights = m_currentUser[sUserID].Rights.QuotaRead.Value;
                                                break;
                                        }
                                        if (!hasRights)
                                        {
                                            img.SetPrivateMetric();
                                        }

                                        SearchCatalogAccess sca = ValrariaSession.AbMaster.CreateSearchCatalogAccess(loginString);
                                        string key = sca.ReadSearchCatalogKey(metric.SavedSearchToUse);

                                        // An empty catalog key skips the list check, so a saved
                                        // search that cannot be resolved does not hide the metric
                                        // on its own.
                                        if (!String.IsNullOrEmpty(key))
                                        {
                                            SearchCatalogList _list = sca.ReadList(String.Format("KEY({0})", key));
                                            // Only an empty list hides the metric; a null list
                                            // leaves it visible.
                                            if (_list != null && _list.Count == 0)
                                            {
                                                img.SetPrivateMetric();
                                            }

                                        }
                                    }
                                    // NOAC on the metric itself also marks it private. Values are
                                    // fetched only when neither the indicator nor the metric ended
                                    // up private.
                                    if (DetermineAccess(sUserID, loginString, allowModifyOtherUsersPrivateEntries, metric.Owner, metric.ReadAccess) == "NOAC")
                                    {
                                        img.SetPrivateMetric();
                                    }
                                    else if (!img.GetPrivateIndicator() && !img.GetPrivateMetric())
                                    {
                                        // A list control gets a DataTable for its rows and
                                        // columns. The other single-metric types get a value
                                        // string, which SetIndicatorValues hands to the
                                        // generators.
                                        if (type == (int)IndicatorType.TypeListControl)
                                        {
                                            QueryDataSet dsResult;
                                            DataTable dt = GetMetricTableValue(sUserID, loginString, metric, img.GetIndicatorNumberOfRows(), img.GetIndicatorFields(), img.GetIndicatorSortBy(), img.GetIndicatorSortOrder(), out dsResult);
                                            img.SetValue(dt);
                                        }
                                        else
                                        {
                                            string sMetricValue = GetMetricStringValue(sUserID, loginString, metric, type, img.GetIndicatorSortBy(), img.GetIndicatorSortOrder());

                                            SetIndicatorValues(sMetricValue);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Get Meric value for all or those grouping metric
                                foreach (string groupMetricId in img.GetListGroupIndicators())
                                {
                                    // Group members are processed in order. The loop ends at the
                                    // first member with NOAC access, or right after the first
                                    // search metric that got a value.
                                    MetricProperties metric = GetMetric(sUserID, loginString, groupMetricId);
                                    if (metric != null)
                                    {
                                        if (metric.Function != null && metric.Function.ToUpper() == "RECORD_COUNT")
                                        {
                                            img.NoDecimal = true;
                                        };

                                        if (metric.IsSearchMetric)
                                        {
                                            img.SetIsSearchMetric();
                                            // The search metric's group-by field is copied to the
                                            // image before its value arrives.
                                            img.SetGroupBy(metric.GroupBy);
                                            bool hasRights = false;
                                            switch (metric.RecordsToSearch)
                                            {
                                                case "ACTIVITIES":
                                                    hasRights = true;
                                                    break;
                                                case "ABENTRY":
                                                    hasRights = m_currentUser[sUserID].Rights.AbEntryRead.Value;
                                                    break;
                                                case "CAMPAIGN":
                                                    hasRights = m_currentUser[sUserID].Rights.CampaignRead.Value;
                                                    break;
                                                case "CSCASE":
                                                    hasRights = m_currentUser[sUserID].Rights.CustomerServiceRead.Value;
                                                    break;
                                                case "OPPORTUNITY":
                                                    hasRights = m_currentUser[sUserID].Rights.OpportunityRead.Value;
                                                    break;
                                                case "QUOTA":
                                                    hasRights = m_currentUser[sUserID].Rights.QuotaRead.Value;
                                                    break;
                                            }
                                            if (!hasRights)
                                            {
                                                img.SetPrivateMetric();
                                            }

                                            SearchCatalogAccess sca = ValrariaSession.AbMaster.CreateSearchCatalogAccess(loginString);
                                            string key = sca.ReadSearchCatalogKey(metric.SavedSearchToUse);

                                            if (!String.IsNullOrEmpty(key))
                                            {
                                                SearchCatalogList _list = sca.ReadList(String.Format("KEY({0})", key));
                                                if (_list != null && _list.Count == 0)
                                                {
                                                    img.SetPrivateMetric();
                                                }

                                            }
                                        }

                                        if (DetermineAccess(sUserID, loginString, allowModifyOtherUsersPrivateEntries, metric.Owner, metric.ReadAccess) == "NOAC")
                                        {
                                            img.SetPrivateMetric();
                                            // Once one member is inaccessible, the remaining group
                                            // members are not processed.
                                            break;
                                        }
                                        else if (!img.GetPrivateIndicator() && !img.GetPrivateMetric())
                                        {
                                            // separator related data is returned as e.g.: abentry_name old Test Metric[s|e|p]estate old Test Metric[s|e|p]basic data old Test Metric
                                            string metricResultSeparator = "[s|e|p]";

                                            QueryDataSet dsResult;
                                            string metricValue = GetMetricStringValue(sUserID, loginString, metric, type, img.GetIndicatorSortBy(), img.GetIndicatorSortOrder(), out dsResult);

                                            // we do this for the main DashBoard View also.
                                            // UNION searches have to produce their own results, deliminator to be:[s|e|p]
                                            if (metric.IsSearchMetric)
                                            {
                                                // The parsing below drops everything up to the first
                                                // '=' and the last character, then reads field and
                                                // value in turns between separators. For example,
                                                // "M1=A[s|e|p]5[s|e|p]B[s|e|p]7;" becomes
                                                // "A[s|e|p]5[s|e|p]B[s|e|p]7" and yields A with 5
                                                // and B with 7.
                                                if (metricValue.Contains(metricResultSeparator))
                                                {
                                                    // The raw grouped text is also given to the image as
                                                    // its list of group indicators.
                                                    img.SetListGroupIndicators(metricValue);

                                                    string _field = "";
                                                    string _value = "";

                                                    metricValue = metricValue.Substring(metricValue.IndexOf('=') + 1);
                                                    metricValue = metricValue.Substring(0, metricValue.Length - 1);

                                                    int _index = metricValue.IndexOf(metricResultSeparator);
                                                    int _row = 0;
                                                    while (_index > -1)
                                                    {
                                                        _field = metricValue.Substring(0, _index);
                                                        metricValue = metricValue.Substring(_index + metricResultSeparator.Length);

                                                        _index = metricValue.IndexOf(metricResultSeparator);
                                                        if (_index > -1)
                                                        {
                                                            _value = metricValue.Substring(0, _index);
                                                            metricValue = metricValue.Substring(_index + metricResultSeparator.Length);

                                                            _index = metricValue.IndexOf(metricResultSeparator);
                                                        }
                                                        else
                                                        {
                                                            _value = metricValue;
                                                        }

                                                        // Each group gets its own name and value under the
                                                        // key metric ID plus field. Metric M1 with field A
                                                        // is stored as "M1A" and registered as a separate
                                                        // indicator value.
                                                        m_mapIndicatorNames[metric.MetricID + _field] = _field;

                                                        SetIndicatorValues(metric.MetricID + _field, _value);

                                                        // A group inherits the group member's click-through.
                                                        // With a GroupBy and a non-empty value, the
                                                        // click-through is narrowed to that group using the
                                                        // first group-by field of result row _row, which
                                                        // ties the pairs to the rows in their returned
                                                        // order. Otherwise the plain text is processed.
                                                        if (m_mapIndicatorClickThrus != null && m_mapIndicatorClickThrus.ContainsKey(groupMetricId))
                                                        {
                                                            if (!String.IsNullOrEmpty(metric.GroupBy) && !String.IsNullOrEmpty(_value))
                                                            {
                                                                QueryDataField groupByValueField = null;
                                                                // The group-by value is read only when a result set
                                                                // with at least one group-by field came back;
                                                                // otherwise null is passed.
                                                                if (dsResult != null && dsResult.QueryBuilder.GroupByFields.Count > 0)
                                                                {
                                                                    groupByValueField = dsResult[_row, dsResult.QueryBuilder.GroupByFields[0].ID];
                                                                }
                                                                m_mapIndicatorClickThrus[metric.MetricID + _field] = ProcessClickThru(sUserID, loginString, m_mapIndicatorClickThrus[groupMetricId], metric, dsResult == null ? null : dsResult.QueryBuilder, groupByValueField, m_eDashboardType);
                                                            }
                                                            else
                                                            {
                                                                m_mapIndicatorClickThrus[metric.MetricID + _field] = ProcessClickThru(sUserID, loginString, m_mapIndicatorClickThrus[groupMetricId],m_eDashboardType);
                                                            }
                                                        }
                                                        // _row advances once per field/value pair, so the
                                                        // next pair reads the next row of dsResult.
                                                        _row++;
                                                    }
                                                }
                                                else
                                                {
                                                    // No separator means an ungrouped result. The value
                                                    // string is applied as is, and the member's own
                                                    // click-through is rewritten in place.
                                                    SetIndicatorValues(metricValue);

                                                    if (m_mapIndicatorClickThrus != null && m_mapIndicatorClickThrus.ContainsKey(groupMetricId))
                                                    {
                                                        m_mapIndicatorClickThrus[groupMetricId] = ProcessClickThru(sUserID, loginString, m_mapIndicatorClickThrus[groupMetricId],m_eDashboardType);
                                                    }
                                                }
                                                // After the first search metric produces a value,
                                                // the remaining group members are not read.
                                                break;
                                            }
                                            else
                                            {
                                                // Non-search members only push their value, and the
                                                // loop moves on to the next member.
                                                SetIndicatorValues(metricValue);
                                            }
                                        }
                                    }// Get metric value end
                                }
                            }

                            // This is reached only when values were recomputed, so renderOnly
                            // refreshes keep the names the image already had.
                            img.SetIndicatorNames(m_mapIndicatorNames);
                        }
                    }
                    // Print mode skips handing over click-throughs.
                    if (mode != "print")
                    {
                        img.SetIndicatorClickThrus(m_mapIndicatorClickThrus);
                    }
                    // Registers the image again under the dashboard and runtime ID, so the
                    // generator builds the page from the refreshed image.
                    generator.AddIndicatorImage(dashboardID, sRuntimeID, img);
                }
            }
        }
        /// <summary>
        /// Returns the generator's image bytes for the runtime ID, or null when Open has not
        /// created a generator for the user.
        /// </summary>
        public byte[] GetImgBytesStream(string sUserID, string sRuntimeID)
        {
            ImgGenerator generator = null;
            if (m_mapImgGenerators.ContainsKey(sUserID))
            {
                generator = m_mapImgGenerators[sUserID];
            }
            if (generator != null)
            {
                return generator.GetIndicatorImgBytesStream(sRuntimeID);
            }
            return null;
        }

        /// <summary>
        /// Remembers the text in m_sLastValuePairs, which LoadDashboardFromINI reapplies after
        /// closing a generator. The text is passed to every user's generator, not only the current
        /// one.
        /// </summary>
        public void SetIndicatorValues(string sValuepairs)
        {
            m_sLastValuePairs = sValuepairs;
            foreach (var pair in m_mapImgGenerators)
            {
                pair.Value.SetIndicatorValue(sValuepairs);
            }
        }
        /// <summary>
        /// Passes one name/value pair to every user's generator. Unlike the single-string overload,
        /// the pair is not remembered in m_sLastValuePairs.
        /// </summary>
        public void SetIndicatorValues(string name, string value)
        {
            foreach (var pair in m_mapImgGenerators)
            {
                pair.Value.SetIndicatorValue(name, value);
            }
        }

        /// <summary>
        /// An iType of 2 reads the mobile map, and any other value reads the Windows-client map.
        /// The SortedList indexer is used, so an ID with no entry raises KeyNotFoundException
        /// instead of returning empty.
        /// </summary>
        public string GetClickThru( int iType, string indicatorID )
        {
            string clickThru = "";
            
            if( iType == 2 )
            {
                clickThru = m_mapIndicatorClickThruMobiles[indicatorID];
            }
            else
            {
                clickThru = m_mapIndicatorClickThrus[indicatorID];
            }
            
            return clickThru;
        }

        /// <summary>
        /// Loads one dashboard row by ID, parses its INI and sets AvailableForWireless from the
        /// Extension column. Returns null when the login string is empty or no row matches.
        /// </summary>
        public DashboardProperties GetDashboard(string userID, string loginString, string dashboardID)
        {
            DashboardProperties dashboardProp = null;
            if (!string.IsNullOrEmpty(loginString))
            {
                BridaTix.Library dashboardTable;
                dashboardTable = (BridaTix.Library)GetDashboardMaHost().CreateObject("Library", loginString);
                dashboardTable.Item_Type = (int)BridaTixrayItemType.KeyIndicator_DashBoard_Template;
                dashboardTable.Item_Id = dashboardID;
                if (dashboardTable.Select(1))
                {
                    object oData = dashboardTable.Data;
                    string szCodeDoc = System.Text.Encoding.UTF8.GetString((byte[])oData);
                    DashboardProperties dashboard = new DashboardProperties();
                    dashboard.Read(szCodeDoc);
                    // Any Extension other than the exact text "NotAvailableForWireless", including
                    // an empty one, counts as available. SaveDashboard writes the same text.
                    dashboard.AvailableForWireless = (dashboardTable.Extension != "NotAvailableForWireless");
                    dashboardProp = dashboard;
                }
                dashboardTable.EndSelect();
                if (dashboardTable != null)
                {
                    dashboardTable = null;
                }
            }

            return dashboardProp;
        }

        /// <summary>
        /// Appends all metric templates to metricsArray without clearing it first. MetricID and
        /// IndicatorTitle come from the row's Item_Id and Name, overriding whatever the INI holds.
        /// </summary>
        public void GetMetrics(string userID, string loginString, ref ArrayList metricsArray)
        {
            if (!string.IsNullOrEmpty(loginString))
            {
                BridaTix.Library metricTable;
                metricTable = (BridaTix.Library)GetDashboardMaHost().CreateObject("Library", loginString);
                metricTable.Item_Type = (int)BridaTixrayItemType.KeyIndicator_Metric_Template;
                bool fFound = metricTable.Select(0);
                while (fFound)
                {
                    object oData = metricTable.Data;
                    string szCodeDoc = System.Text.Encoding.UTF8.GetString((byte[])oData);
                    MetricProperties metric = new MetricProperties();
                    metric.Read(szCodeDoc);
                    metric.MetricID = metricTable.Item_Id;
                    metric.IndicatorTitle = metricTable.Name;
                    metricsArray.Add(metric);
                    fFound = metricTable.GetNext();
                }
                metricTable.EndSelect();
                if (metricTable != null)
                {
                    metricTable = null;
                }
            }

        }

        /// <summary>
        /// Returns the metric with this ID, with MetricID and IndicatorTitle taken from the row.
        /// Returns null when the login is empty or no row matches. Each call creates a new Library
        /// object and runs a query, and the load and refresh paths call it once per indicator or
        /// group member.
        /// </summary>
        public MetricProperties GetMetric(string userID, string loginString, string metricID)
        {
            MetricProperties metric = null;
            if (!string.IsNullOrEmpty(loginString))
            {
                BridaTix.Library metricTable;
                metricTable = (BridaTix.Library)GetDashboardMaHost().CreateObject("Library", loginString);
                metricTable.Item_Type = (int)BridaTixrayItemType.KeyIndicator_Metric_Template;
                metricTable.Item_Id = metricID;
                if (metricTable.Select(1))
                {
                    object oData = metricTable.Data;
                    string szCodeDoc = System.Text.Encoding.UTF8.GetString((byte[])oData);
                    MetricProperties m = new MetricProperties();
                    m.Read(szCodeDoc);
                    m.MetricID = metricTable.Item_Id;
                    m.IndicatorTitle = metricTable.Name;
                    metric = m;
                }
                metricTable.EndSelect();
                if (metricTable != null)
                {
                    metricTable = null;
                }
            }
            return metric;
        }
        /// <summary>
        /// Updates the template row when one with metric.MetricID exists; otherwise it inserts a
        /// new row and copies the generated Item_Id back into metric.MetricID, which is how
        /// SaveDashboard learns the ID of a copied metric. A non-empty Owner makes the row private
        /// to that owner, and an empty one makes it public. The update path leaves the row's Name
        /// unchanged. Returns true only when Update or Insert reports success.
        /// </summary>
        public bool SaveMetric(string userID, string loginString, MetricProperties metric)
        {
            bool bSaved = false;
            if (!string.IsNullOrEmpty(loginString))
            {
                BridaTix.Library metricTable;
                metricTable = (BridaTix.Library)GetDashboardMaHost().CreateObject("Library", loginString);
                metricTable.Item_Type = (int)BridaTixrayItemType.KeyIndicator_Metric_Template;
                metricTable.Item_Id = metric.MetricID;
                if (metricTable.Select(1))
                {
                    // Owner must not be null, because its Length is read directly.
                    if (metric.Owner.Length != 0)
                    {
                        metricTable.Owner_Id = metric.Owner;
                        metricTable.Private = 1;
                    }
                    else
                    {
                        metricTable.Private = 0;
                    }
                    //apply new serialized code document
                    string szCodeDoc = "";
                    metric.Write(ref szCodeDoc);
                    byte[] dataToSave = System.Text.Encoding.UTF8.GetBytes(szCodeDoc);
                    metricTable.Data = dataToSave;
                    // Size is the UTF-8 byte count, which can exceed the string length: "é" is one
                    // char but two bytes.
                    metricTable.Size = dataToSave.Length;

                    if (metricTable.Update())
                    {
                        bSaved = true;
                    }
                    metricTable.EndSelect();
                }
                else
                {
                    metricTable.Item_Type = (int)BridaTixrayItemType.KeyIndicator_Metric_Template;
                    // New rows get Status 1. DeleteMetric deletes a metric only when its Status is
                    // not 0.
                    metricTable.Status = 1;
                    metricTable.Name = metric.IndicatorTitle;
                    if (metric.Owner.Length != 0)
                    {
                        metricTable.Owner_Id = metric.Owner;
                        metricTable.Private = 1;
                    }
                    else
                    {
                        metricTable.Private = 0;
                    }

                    string szCodeDoc = "";
                    metric.Write(ref szCodeDoc);
                    byte[] dataToSave = System.Text.Encoding.UTF8.GetBytes(szCodeDoc);
                    metricTable.Data = dataToSave;
                    metricTable.Size = dataToSave.Length;
                    if (metricTable.Insert())
                    {
                        bSaved = true;
                        // Item_Id is known only after Insert, so it is copied back into the
                        // caller's object here.
                        metric.MetricID = metricTable.Item_Id;
                    }
                }
                if (metricTable != null)
                {
                    metricTable = null;
                }
            }
            return bSaved;
        }

        /// <summary>
        /// Deletes the metric template only when no dashboard other than dashboardID refers to it
        /// and dashboardID refers to it at most once, counting both indicator IDs and compound
        /// lists. Returns true only when a row with non-zero Status was found and Delete was
        /// called. For example, a metric used once in dashboard D1 and nowhere else is deleted; if
        /// D2 also uses it, it is kept.
        /// </summary>
        public bool DeleteMetric(string userID, string loginString, string dashboardID, string metricID)
        {
            bool bDeleted = false;
            bool bMetricInAnotherDashboard = false;

            if (!string.IsNullOrEmpty(loginString))
            {
                BridaTix.Library templateTable;
                templateTable = (BridaTix.Library)GetDashboardMaHost().CreateObject("Library", loginString);
                templateTable.Item_Type = (int)BridaTixrayItemType.KeyIndicator_DashBoard_Template;
                bool fFound = templateTable.Select(0);
                while (fFound)
                {
                    object data = templateTable.Data;
                    string szCodeDoc = System.Text.Encoding.UTF8.GetString((byte[])data);
                    DashboardProperties dashboard = new DashboardProperties();
                    dashboard.Read(szCodeDoc);
                    if (dashboard.Dashboard_ID == dashboardID)
                    {
                        int metricCount = 0;
                        for (int i = 0; i < dashboard.GetNumberOfKeyIndicators(); i++)
                        {
                            KeyIndicatorProperties indicator = dashboard.GetKeyIndicatorByIndex(i);
                            if (indicator.IndicatorID == metricID || (!String.IsNullOrEmpty(indicator.CompoundIndicators) && indicator.CompoundIndicators.Contains(metricID)))
                            {
                                metricCount++;
                            }
                        }
                        // More than one reference inside the dashboard itself means another
                        // indicator there still needs the metric.
                        bMetricInAnotherDashboard = (metricCount > 1);
                    }
                    else
                    {
                        for (int i = 0; i < dashboard.GetNumberOfKeyIndicators(); i++)
                        {
                            KeyIndicatorProperties indicator = dashboard.GetKeyIndicatorByIndex(i);
                            if (indicator.IndicatorID == metricID || (!String.IsNullOrEmpty(indicator.CompoundIndicators) && indicator.CompoundIndicators.Contains(metricID)))
                            {
                                bMetricInAnotherDashboard = true;
                                break;
                            }
                        }
                    }
                    // The scan stops at the first proof of another use.
                    if (bMetricInAnotherDashboard)
                        break;

                    fFound = templateTable.GetNext();
                }
                templateTable.EndSelect();

                if (!bMetricInAnotherDashboard)
                {
                    // Clear resets the search fields left over from the dashboard scan, so the
                    // next Select looks up the metric row alone.
                    templateTable.Clear();
                    templateTable.Item_Type = (int)BridaTixrayItemType.KeyIndicator_Metric_Template;
                    templateTable.Item_Id = metricID;
                    if (templateTable.Select(1))
                    {
                        // Rows with Status 0 are not deleted, and the result stays false for them.
                        if (templateTable.Status != 0)
                        {
                            templateTable.Delete();
                            bDeleted = true;
                        }
                    }
                    templateTable.EndSelect();
                }
                if (templateTable != null)
                {
                    templateTable = null;
                }
            }
            return bDeleted;
        }

        /// <summary>
        /// Returns the click map of the image under the runtime ID, or an empty string when the
        /// user has no generator.
        /// </summary>
        public string GetClickThruMap(string userID, string sRuntimeID)
        {
            string sClickThru = "";
            ImgGenerator generator = null;
            if (m_mapImgGenerators.ContainsKey(userID))
            {
                generator = m_mapImgGenerators[userID];
            }
            if (generator != null)
            {
                sClickThru = generator.GetIndicatorImg(sRuntimeID).GetClickMap();
            }
            return sClickThru;
        }

        /// <summary>
        /// An empty dashboardName updates the existing row with dashboardProp.Dashboard_ID; a
        /// non-empty one inserts a new dashboard under that name. On insert, each visible indicator
        /// bound to a search metric is re-pointed at a public copy of that metric. The INI is then
        /// written twice: once for the insert, and again after the generated Item_Id has been put
        /// into Dashboard_ID. The return value reflects the Update or the Insert.
        /// </summary>
        public bool SaveDashboard(string userID, string loginString, string dashboardName, ref DashboardProperties dashboardProp)
        {
            bool bSaved = false;
            if (!string.IsNullOrEmpty(loginString))
            {
                BridaTix.Library dashboardTable;
                dashboardTable = (BridaTix.Library)GetDashboardMaHost().CreateObject("Library", loginString);
                if (dashboardTable == null)
                {
                    return bSaved;
                }

                if (String.IsNullOrEmpty(dashboardName))
                {
                    //udate an existing dashboard ini
                    dashboardTable.Item_Type = (int)BridaTixrayItemType.KeyIndicator_DashBoard_Template;
                    dashboardTable.Item_Id = dashboardProp.Dashboard_ID;
                    // When no row has this ID, nothing is written and the method returns false.
                    if (dashboardTable.Select(1))
                    {
                        dashboardTable.Name = dashboardProp.Dashboard_Name;
                        // Extension carries the wireless flag: the exact text
                        // "NotAvailableForWireless" when the dashboard is not available, and empty
                        // otherwise. GetDashboard and GetDashboardINIFromDB test for the same
                        // text.
                        dashboardTable.Extension = dashboardProp.AvailableForWireless == false ? "NotAvailableForWireless" : "";
                        if (dashboardProp.Owner.Length != 0)
                        {
                            dashboardTable.Owner_Id = dashboardProp.Owner;
                            dashboardTable.Private = 1;
                        }
                        else
                        {
                            dashboardTable.Private = 0;
                        }
                        string szCodeDoc = "";
                        dashboardProp.Write(ref szCodeDoc);
                        byte[] dataToSave = System.Text.Encoding.UTF8.GetBytes(szCodeDoc);
                        dashboardTable.Data = dataToSave;
                        dashboardTable.Size = dataToSave.Length;
                        if (dashboardTable.Update())
                        {
                            bSaved = true;
                        }
                        dashboardTable.EndSelect();
                    }
                }
                else
                {
                    //create a new dashboard ini
                    dashboardTable.Item_Type = (int)BridaTixrayItemType.KeyIndicator_DashBoard_Template;
                    dashboardTable.Name = dashboardName;
                    dashboardTable.Extension = dashboardProp.AvailableForWireless == false ? "NotAvailableForWireless" : "";
                    if (dashboardProp.Owner.Length != 0)
                    {
                        dashboardTable.Owner_Id = dashboardProp.Owner;
                        dashboardTable.Private = 1;
                    }
                    else
                    {
                        dashboardTable.Private = 0;
                    }

                    // Maps each source metric ID to the ID of its copy, so indicators in the new
                    // dashboard that share a metric also share one copy.
                    Hashtable map = new Hashtable();

                    //create metrics
                    for (int i = 0; i < dashboardProp.GetNumberOfKeyIndicators(); i++)
                    {
                        KeyIndicatorProperties indicator = dashboardProp.GetKeyIndicatorByIndex(i);

                        // Hidden indicators keep their original metric references.
                        if (indicator.IndicatorVisible)
                        {
                            string metricID = "";
                            // Charts take their metric from the first ';'-separated entry of
                            // CompoundIndicators, so "M7;M9" gives "M7".
                            if (indicator.IndicatorDisplayType == (int)IndicatorType.TypeJSBarChart ||
                                    indicator.IndicatorDisplayType == (int)IndicatorType.TypeJSPieChart)
                            {
                                string[] sValues = indicator.CompoundIndicators.Split(';');
                                if (sValues.Length != 0)
                                {
                                    metricID = sValues[0];
                                }
                            }
                            else
                            {
                                metricID = indicator.IndicatorID;
                            }
                            MetricProperties metric = GetMetric(userID, loginString, metricID);

                            // Only search metrics are copied; other metrics stay shared with the
                            // source dashboard.
                            if (metric != null && metric.IsSearchMetric)
                            {
                                string newMetricID = "";

                                if (!map.Contains(metricID))
                                {
                                    // When inserting/copying the metric into a new Dashboard, we handle/assume corporate/admin responsibility for the metric
                                    MetricProperties newMetric = new MetricProperties(metric);
                                    // An empty MetricID makes SaveMetric insert a new row. Empty
                                    // Owner and ReadAccess make the copy public and readable by
                                    // all.
                                    newMetric.MetricID = "";
                                    newMetric.Owner = "";
                                    newMetric.ReadAccess = "";

                                    // Search for the next available metric name
                                    bool foundAnAvailableName = true;
                                    string unlockedMetricTitle = newMetric.IndicatorTitle;

                                    BridaTix.Library lib = (BridaTix.Library)GetDashboardMaHost().CreateObject("Library", loginString);
                                    // Tries the current title and, while a metric template with
                                    // that name exists, builds the next candidate. "Sales" becomes
                                    // "Sales - Copy", then "Sales - Copy(2)", then "Sales -
                                    // Copy(3)", and so on until a free name is found.
                                    while (foundAnAvailableName)
                                    {
                                        lib.Clear();
                                        lib.Item_Type = (int)BridaTixrayItemType.KeyIndicator_Metric_Template;
                                        lib.Name = unlockedMetricTitle;
                                        // A match means the title is already taken, so one of the
                                        // rules below builds the next candidate.
                                        if (lib.Select(1))
                                        {
                                            if (unlockedMetricTitle.Contains(" - Copy("))
                                            {
                                                int copyOpenIndex = unlockedMetricTitle.LastIndexOf("(");
                                                int copyCloseIndex = unlockedMetricTitle.LastIndexOf(")");
                                                // The number between the last '(' and the last ')'
                                                // is incremented. A non-numeric value there makes
                                                // Convert.ToInt32 throw FormatException.
                                                string nextCopyIndex = (Convert.ToInt32(unlockedMetricTitle.Substring(copyOpenIndex + 1, copyCloseIndex - copyOpenIndex - 1)) + 1).ToString();
                                                // The cut ends one character before the last '-',
                                                // which drops the space as well. "Sales - Copy(2)"
                                                // keeps "Sales" and becomes "Sales - Copy(3)".
                                                unlockedMetricTitle = unlockedMetricTitle.Substring(0, unlockedMetricTitle.LastIndexOf("-") - 1) + " - Copy(" + nextCopyIndex + ")";
                                            }
                                            else if (unlockedMetricTitle.Contains(" - Copy"))
                                            {
                                                unlockedMetricTitle = unlockedMetricTitle + "(2)";
                                            }
                                            else
                                            {
                                                unlockedMetricTitle = unlockedMetricTitle + " - Copy";
                                            }
                                        }
                                        else
                                        {
                                            foundAnAvailableName = false;
                                        }
                                    }
                                    lib.EndSelect();
                                    // The free title found above becomes the name of the inserted
                                    // metric row.
                                    newMetric.IndicatorTitle = unlockedMetricTitle;

                                    //create Metric
                                    SaveMetric(userID, loginString, newMetric);

                                    //newMetric should be created to the user
                                    newMetricID = newMetric.MetricID;
                                    map.Add(metricID, newMetricID);
                                }
                                else
                                {
                                    newMetricID = map[metricID].ToString();
                                }
                                // For charts, the compound list becomes just the new ID; other
                                // types get a new IndicatorID.
                                if (indicator.IndicatorDisplayType == (int)IndicatorType.TypeJSBarChart || indicator.IndicatorDisplayType == (int)IndicatorType.TypeJSPieChart)
                                {
                                    indicator.CompoundIndicators = newMetricID;
                                }
                                else
                                {
                                    indicator.IndicatorID = newMetricID;
                                }
                            }
                        }
                    }

                    string szCodeDoc = "";
                    // The name parameter replaces any name already held by dashboardProp.
                    dashboardProp.Dashboard_Name = dashboardName;
                    dashboardProp.Write(ref szCodeDoc);
                    byte[] dataToSave = System.Text.Encoding.UTF8.GetBytes(szCodeDoc);
                    dashboardTable.Data = dataToSave;
                    dashboardTable.Size = dataToSave.Length;
                    // The row ID exists only after Insert, so the INI is rewritten with the new
                    // Dashboard_ID and saved by a second Update on the same object.
                    if (dashboardTable.Insert())
                    {
                        bSaved = true;

                        //update dashboard id in serialized data
                        dashboardProp.Dashboard_ID = dashboardTable.Item_Id;
                        dashboardProp.Write(ref szCodeDoc);
                        dataToSave = System.Text.Encoding.UTF8.GetBytes(szCodeDoc);
                        dashboardTable.Data = dataToSave;
                        dashboardTable.Size = dataToSave.Length;
                        dashboardTable.Update();
                    }
                }
                if (dashboardTable != null)
                {
                    dashboardTable = null;
                }
            }
            return bSaved;
        }

        /// <summary>
        /// Deletes the dashboard row with this ID and leaves the metrics it uses alone. Returns
        /// false when the login is empty, no Library object is created or no row matches.
        /// </summary>
        public bool DeleteDashboard(string userID, string loginString, string dashboardID)
        {
            bool bDeleted = false;
            if (!string.IsNullOrEmpty(loginString))
            {
                BridaTix.Library dashboardTable;

                dashboardTable = (BridaTix.Library)GetDashboardMaHost().CreateObject("Library", loginString);
                if (dashboardTable == null)
                {
                    return bDeleted;
                }
                dashboardTable.Item_Type = (int)BridaTixrayItemType.KeyIndicator_DashBoard_Template;
                dashboardTable.Item_Id = dashboardID;
                if (dashboardTable.Select(1))
                {
                    dashboardTable.Delete();
                    bDeleted = true;
                }
                dashboardTable.EndSelect();
                if (dashboardTable != null)
                {
                    dashboardTable = null;
                }
            }
            return bDeleted;
        }

        /// <summary>
        /// Runs the full page path: Open, choose a dashboard INI from the database (the last viewed
        /// one when sDashboardID is empty), load its indicators and render the HTML. Each failure
        /// returns the error page template with [ERROR] replaced by the login message, the lookup
        /// message or the user's last error. On success, the chosen ID becomes the current
        /// dashboard. Unless dashboardProperties is already marked Modified, its wireless flag,
        /// owner and read access are reset from the chosen row.
        /// </summary>
        public string GetDashboardPage(
              DashboardPageType eType
            , string sDB
            , string sUserID
            , string loginString
            , string sDashboardID
            , string sParameters
            , ref DashboardProperties dashboardProperties)
        {
            // Clearing the shared mode means the indicators of this page are given click-throughs.
            mode = "";
            string sError="";
            string sServer = "";

            if ( !Open(sDB, sUserID, loginString, out sServer, out sError))
            {
                // The message template gets the server, database and user ID. A non-empty sRet
                // from the login is appended after a line break.
                string msg = String.Format(Resource1.MSG_ERROR_SERVER_LOGIN_FAILED, sServer, sDB, sUserID);
                if (sError.Length > 0)
                {
                    msg = msg + "<BR>" + sError;
                }
                return Resource1.Error_Page_HTML.Replace("[ERROR]", msg);
            }
            string sHtmlBody = "";
            string dashboardIni = "";
            // sDashboardID is passed in and also receives the chosen ID through the out parameter.
            // dashboardIni carries either the INI text or, on failure, the error message shown
            // below.
            if (GetDashboardINIFromDB(eType, sUserID, loginString, sDashboardID, out sDashboardID, out dashboardIni))
            {
                if (LoadDashboardFromINI(eType, sUserID, loginString, sDashboardID, dashboardIni, ref dashboardProperties))
                {
                    // Updated on 09/06/2012 (Links)
                    int iRefreshInterval = GetRefreshInterval(sUserID,loginString);
                    sHtmlBody = GenerateHTMLCode(sDashboardID, sUserID, loginString, sParameters, iRefreshInterval);

                    m_sCurrentDashboardID = sDashboardID;

                    // Properties already marked Modified keep their own wireless, owner and
                    // read-access settings.
                    if (!dashboardProperties.Modified)
                    {
                        dashboardProperties.AvailableForWireless = m_bAvailableForWireless;

                        // A public row (Private 0) clears owner and read access. A private row
                        // copies only its owner and leaves ReadAccess as loaded.
                        if (m_iPrivate == 0)
                        {
                            dashboardProperties.Owner = "";
                            dashboardProperties.ReadAccess = "";
                        }
                        else
                        {
                            dashboardProperties.Owner = m_sOwnerID;
                        }
                    }
                }
                else
                {
                    sHtmlBody = Resource1.Error_Page_HTML.Replace("[ERROR]", GetLastErrorMsg(sUserID));
                }
            }
            else
            {
                sHtmlBody = Resource1.Error_Page_HTML.Replace("[ERROR]", dashboardIni);
            }

            return sHtmlBody;
        }

        // added on 09012012
        public string LoadDashboardPage(DashboardPageType eType, string sDB, string sUserID, string loginString, string sDashboardID, string sParameters, string kinFile, DashboardProperties dashboardProperties)
        {
            // Follows the same flow as GetDashboardPage, but the INI comes from the caller in
            // kinFile instead of the database, so the dashboard list and the stored last-viewed ID
            // are not touched. dashboardProperties is passed by value, but as a class instance it
            // is updated in place. Unless it is Modified, it is marked wireless-available with no
            // owner.
            mode = "";
            string sError="";
            string sServer = "";

            if (!Open(sDB, sUserID, loginString, out sServer, out sError))
            {
                string msg = String.Format(Resource1.MSG_ERROR_SERVER_LOGIN_FAILED, sServer, sDB, sUserID);
                if (sError.Length > 0)
                {
                    msg = msg + "<BR>" + sError;
                }
                return Resource1.Error_Page_HTML.Replace("[ERROR]", msg);
            }

            string sHtmlBody = "";
            string dashboardIni = "";

            // The caller's INI text takes the place of the database lookup.
            dashboardIni = kinFile;

            // Set here because GetDashboardINIFromDB, which sets these fields on the other path,
            // is not called.
            m_eDashboardPageType = eType;
            m_eDashboardType = eType;

            if (LoadDashboardFromINI(eType, sUserID, loginString, sDashboardID, dashboardIni, ref dashboardProperties))
            {
                // Updated on 09/06/2012 (Links)
                int iRefreshInterval = GetRefreshInterval(sUserID, loginString);

                sHtmlBody = GenerateHTMLCode(sDashboardID, sUserID, loginString, sParameters, iRefreshInterval);

                m_sCurrentDashboardID = sDashboardID;

                if (!dashboardProperties.Modified)
                {
                    dashboardProperties.AvailableForWireless = true;
                    dashboardProperties.Owner = "";
                }
            }
            else
            {
                sHtmlBody = Resource1.Error_Page_HTML.Replace("[ERROR]", GetLastErrorMsg(sUserID));
            }

            return sHtmlBody;
        }

        /// <summary>
        /// Re-renders from the images the user's generator already holds, without Open and without
        /// metric queries. It reloads the dashboard definition, pushes each matching indicator's
        /// stored properties into its image in render-only mode, renders it and frees its bitmaps,
        /// then builds the HTML. Returns empty when the dashboard cannot be loaded, including when
        /// the login string is empty. Sets the static mode for all instances.
        /// </summary>
        public string LoadCachedDashboardPage(DashboardPageType eType, string sDB, string sUserID, string loginString, string sDashboardID, string sParameters, ref DashboardProperties dashboardProperties, string sMode)
        {
            mode = sMode;

            dashboardProperties = GetDashboard(sUserID, loginString, sDashboardID);

            if (dashboardProperties == null)
            {
                return string.Empty;
            }

            // update indicator properties based on dashboard properties
            if (m_mapImgGenerators.ContainsKey(sUserID) && m_mapImgGenerators[sUserID] != null)
            {
                // Without a generator, no images are updated and the page panel comes out empty.
                IEnumerator<KeyValuePair<string, IndicatorImg>> gen = m_mapImgGenerators[sUserID].GetIndicatorImgs().GetEnumerator();

                while (gen != null && gen.MoveNext())
                {
                    IndicatorImg ind = gen.Current.Value;
                    // Images are matched by indicator ID. Images whose ID is not in the stored
                    // dashboard keep their previous properties.
                    KeyIndicatorProperties dashboardIndicator = dashboardProperties.GetKeyIndicatorByID(ind.GetIndicatorID());

                    if (dashboardIndicator != null)
                    {
                        string szIni = "";
                        dashboardIndicator.Write(ref szIni);

                        ind.UpdateIniProperties(ind, szIni, true);

                        ind.RenderImg();
                        ind.ClearBitmaps();
                    }
                }
            }

            // Updated on 09/06/2012 (Links)
            int iRefreshInterval = GetRefreshInterval(sUserID, loginString);

            // Uses the generator's current content, which holds the images of the last load for
            // this user.
            string sHtmlBody = GenerateHTMLCode(sDashboardID, sUserID, loginString, sParameters, iRefreshInterval);

            m_sCurrentDashboardID = sDashboardID;

            return sHtmlBody;
        }
        #region private fuctions

        /// <summary>
        /// Scans all dashboard rows and adds each one the user may see to m_listDashboards. Returns
        /// the INI of the requested dashboard, or of the last one viewed on this page type, or of
        /// the first visible row when neither is known. The chosen ID is saved as the user's last
        /// viewed dashboard and returned through sRtDashboardID. On failure, sOut holds an error
        /// message instead of INI text. The chosen row's wireless flag, privacy and owner are also
        /// recorded for GetDashboardPage.
        /// </summary>
        private bool GetDashboardINIFromDB(DashboardPageType eType, string sUserID, string loginString, string sRefDashboardID, out string sRtDashboardID, out string sOut)
        {
            m_listDashboards.Clear();
            bool bRetValue = false;
            // Both page-type fields are set here; GenerateHTMLCode and the indicator loading read
            // them.
            m_eDashboardPageType = eType;
            m_eDashboardType = eType;
            sOut = "";
            sRtDashboardID = "";
            string sTemplateTable = "Library";
            BridaTix.Library templateTable;
            BridaTix.Config config;
            templateTable = (BridaTix.Library)GetDashboardMaHost().CreateObject(sTemplateTable, loginString);

            // Without a Library object, the error message goes out through sOut and the method
            // returns false.
            if (templateTable == null)
            {
                sOut = Resource1.MSG_ERROR_FAILED_INIT_MAACCESS;
                return bRetValue;
            }

            // Get LAST SELECTED dashboard ID
            sTemplateTable = "Config";
            config = (BridaTix.Config)GetDashboardMaHost().CreateObject(sTemplateTable, loginString);

            string sKIGroup = "KEY_INDICATORS";
            String sKiKey = "LastViewDashboard";
            string sKinGroup = "KEY_INDICATORS";

            // Each page type keeps its own last viewed dashboard under a separate key of
            // KEY_INDICATORS. The key texts are stored data and must stay exactly as written,
            // including ModbileLastViewDashboard.
            switch (eType)
            {
                case DashboardPageType.DSPType_MobileDevice: sKiKey = "ModbileLastViewDashboard"; break;
                case DashboardPageType.DSPType_WebAccess: sKiKey = "WebLastViewDashboard"; break;
                case DashboardPageType.DSPType_VistaGadget: sKiKey = "VSTGLastViewDashboard"; break;
                default: sKiKey = "WindowsLastViewDashboard"; break;
            }
            
            // A caller-supplied ID wins over the stored last viewed ID.
            if (sRefDashboardID.Length <= 0)
            {
                if (config != null)
                {
                    config.GetConfigValueStr(sKIGroup, sUserID, sKinGroup, sKiKey, out sRefDashboardID);
                    // A missing setting is treated as no preference, so the first visible row will
                    // be chosen.
                    if (sRefDashboardID == null)
                    {
                        sRefDashboardID = "";
                    }
                }
            }

            templateTable.Item_Type = (int)BridaTixrayItemType.KeyIndicator_DashBoard_Template;
            if (eType == DashboardPageType.DSPType_MobileDevice)
            {
                // Dashboard that available for MOBILE DEVICE only
                templateTable.Extension = "";
            }
            bool fFound = templateTable.Select(0);

            // Read once before the loop. m_currentUser must already hold this user from Open.
            bool allowModifyOtherUsersPrivateEntries = m_currentUser[sUserID].Rights.AllowModifyOtherUsersPrivateEntries.Value;

            while (fFound)
            {
                object data = templateTable.Data;
                string szCodeDoc = System.Text.Encoding.UTF8.GetString((byte[])data);
                DashboardProperties dashboard = new DashboardProperties();
                dashboard.Read(szCodeDoc);
                // A row is visible when the user may modify others' private entries, the row is
                // public, the user or one of their groups owns it, or the INI's read access is
                // empty, the user or one of their groups. For example, a private row owned by
                // group G1 with read access U2 is shown to U2 and to members of G1, but not to U3.
                bool bShowDashboard = allowModifyOtherUsersPrivateEntries || templateTable.Private == 0 || templateTable.Owner_Id == sUserID || m_listGroupsBelongs[sUserID].ContainsKey(templateTable.Owner_Id) || String.IsNullOrEmpty(dashboard.ReadAccess) || dashboard.ReadAccess == sUserID || m_listGroupsBelongs[sUserID].ContainsKey(dashboard.ReadAccess);
                if (bShowDashboard)
                {
                    // The list collects ID and name pairs of all visible dashboards and is sorted
                    // by name at the end on success.
                    m_listDashboards.Add(new KeyValuePair<string, string>(templateTable.Item_Id, templateTable.Name));

                    // Only the first match fills sOut, but every visible row is still added to the
                    // list.
                    if (!bRetValue)
                    {
                        // not selecet first one
                        if (sRefDashboardID.Length > 0 && templateTable.Item_Id == sRefDashboardID)
                        {  //fina last selected
                            data = templateTable.Data;
                            if (data.GetType() == typeof(byte[]))
                            {
                                sOut = System.Text.Encoding.UTF8.GetString((byte[])data);
                                bRetValue = true;
                                sRefDashboardID = templateTable.Item_Id;
                                if (config != null)
                                {
                                    // The chosen ID is written back as this page type's last
                                    // viewed dashboard.
                                    config.SetConfigValueStr(sKIGroup, sUserID, sKinGroup, sKiKey, sRefDashboardID);
                                }
                            }

                            // These values are taken from the matched row even when its Data is
                            // not a byte array. In that case bRetValue stays false and the error
                            // path below runs.
                            m_bAvailableForWireless = (templateTable.Extension != "NotAvailableForWireless");
                            m_iPrivate = templateTable.Private;
                            m_sOwnerID = templateTable.Owner_Id;
                        }
                        else if (sRefDashboardID.Length <= 0)
                        { //just select first one!
                            // With no ID to look for, the first visible row whose Data is a byte
                            // array is chosen and its ID is saved as the new last viewed
                            // dashboard. A row with other Data leaves the choice open for the next
                            // row.
                            data = templateTable.Data;
                            if (data.GetType() == typeof(byte[]))
                            {
                                sOut = System.Text.Encoding.UTF8.GetString((byte[])data);
                                bRetValue = true;
                                sRefDashboardID = templateTable.Item_Id;
                                if (config != null)
                                {
                                    config.SetConfigValueStr(sKIGroup, sUserID, sKinGroup, sKiKey, sRefDashboardID);
                                }
                            }

                            m_bAvailableForWireless = (templateTable.Extension != "NotAvailableForWireless");
                            m_iPrivate = templateTable.Private;
                            m_sOwnerID = templateTable.Owner_Id;
                        }
                    }
                }
                fFound = templateTable.GetNext();
            }
            // A requested or remembered ID that was not found, not visible or had no byte data
            // gives the "not available" message. On mobile, the row is read again so that a
            // dashboard marked not available for wireless gets its own message. The dashboard list
            // stays unsorted on this path.
            if (sRefDashboardID.Length > 0 && !bRetValue)
            {
                sOut = Resource1.MSG_ERROR_DASHBOARD_NOT_AVAILABLE;
                if (eType == DashboardPageType.DSPType_MobileDevice)
                {
                    templateTable.Clear();
                    templateTable.Item_Type = (int)BridaTixrayItemType.KeyIndicator_DashBoard_Template;
                    templateTable.Item_Id = sRefDashboardID;
                    if (templateTable.Select(1) && (templateTable.Extension == "NotAvailableForWireless"))
                    {
                        sOut = Resource1.MSG_ERROR_DASHBOARD_NOT_AVAILABLE_FOR_WIRELESS;
                    }
                }
                templateTable = null;
                return bRetValue;
            }
            // Sorted by dashboard name with culture-sensitive string comparison.
            Comparison<KeyValuePair<string, string>> comparer = new Comparison<KeyValuePair<string, string>>(myCompair);
            m_listDashboards.Sort(comparer);
            templateTable = null;

            // This is empty when no row was visible and no ID was requested. bRetValue is then
            // false and sOut empty, so the caller shows an error page with no message.
            sRtDashboardID = sRefDashboardID;

            return bRetValue;

        }
        
        private bool GetDashboardINIFromFile(DashboardPageType eType, string sUserID, string loginString, string sRefDashboardID, out string sRtDashboardID, out string sOut)
        {
            m_listDashboards.Clear();
            bool bRetValue = false;
            m_eDashboardPageType = eType;
            m_eDashboardType = eType;
            sOut = "";
            sRtDashboardID = "";

            Comparison<KeyValuePair<string, string>> comparer = new Comparison<KeyValuePair<string, string>>(myCompair);
            m_listDashboards.Sort(comparer);
 
            sRtDashboardID = sRefDashboardID;

            return bRetValue;
        }

        /// <summary>
        /// Turns dashboard INI text into registered indicator images for the user's generator. It
        /// drops any cached display-order and type lists for the dashboard, closes the generator
        /// and reapplies the last value pairs. It then cuts the INI into sections starting at each
        /// "\r\n[" and builds an IndicatorImg with a new runtime GUID for each section. Visible
        /// indicators get access flags, values (fetched here only for mobile pages), processed
        /// click-throughs, names and descriptions; hidden ones are discarded. Returns false only
        /// when Open has not created a generator for the user.
        /// </summary>
        private bool LoadDashboardFromINI(DashboardPageType eType, string sUserID, string loginString, string sDashboardID, string sINI, ref DashboardProperties dashboardProperties)
        {
            if (!m_mapImgGenerators.ContainsKey(sUserID))
            {
                return false;
            }

            // Old lists for this dashboard are removed so a reload starts from empty lists, which
            // replace them at the end.
            if (m_listDashboard2DisplayOrder.ContainsKey(sDashboardID))
            {
                m_listDashboard2DisplayOrder[sDashboardID].Clear();
                m_listDashboard2DisplayOrder[sDashboardID] = null;
                m_listDashboard2DisplayOrder.Remove(sDashboardID);
            }
            if (m_listDashboard2IndicatorTypes.ContainsKey(sDashboardID))
            {
                m_listDashboard2IndicatorTypes[sDashboardID].Clear();
                m_listDashboard2IndicatorTypes[sDashboardID] = null;
                m_listDashboard2IndicatorTypes.Remove(sDashboardID);
            }

            bool bIsWebAccess = false;
            switch (eType)
            {
                // Mobile and gadget pages load indicator properties in non-web mode. Web access,
                // the Windows client and any other type count as web.
                case DashboardPageType.DSPType_MobileDevice: bIsWebAccess = false; break;
                case DashboardPageType.DSPType_WebAccess: bIsWebAccess = true; break;
                case DashboardPageType.DSPType_VistaGadget: bIsWebAccess = false; break;
                default: bIsWebAccess = true; break;
            }

            List<KeyValuePair<string, long>> listDisplayOrder = new List<KeyValuePair<string, long>>();
            SortedList<string, int> listIndicatorTypes = new SortedList<string, int>();

            ImgGenerator generator = m_mapImgGenerators[sUserID];
            // The generator is closed before the new images are added, and the last value string
            // is then reapplied to it.
            generator.Close();

            if (m_sLastValuePairs.Length > 0)
            {
                generator.SetIndicatorValue(m_sLastValuePairs);
            }

            // With no ID yet, the properties are parsed from sINI and given the ID and the chosen
            // row's wireless flag. Otherwise the caller's properties win and are serialized back
            // into sINI, which then drives the section loop.
            if (String.IsNullOrEmpty(dashboardProperties.Dashboard_ID))
            {
                dashboardProperties.Read(sINI);
                dashboardProperties.Dashboard_ID = sDashboardID;
                dashboardProperties.AvailableForWireless = m_bAvailableForWireless;
            }
            else
            {
                dashboardProperties.Write(ref sINI);

            }

            bool allowModifyOtherUsersPrivateEntries = m_currentUser[sUserID].Rights.AllowModifyOtherUsersPrivateEntries.Value;
            // The OR keeps a read-only flag already set in Open, and READ access to the dashboard
            // itself adds to it.
            readOnlyDashboard = readOnlyDashboard || (DetermineAccess(sUserID, loginString, allowModifyOtherUsersPrivateEntries, dashboardProperties.Owner, dashboardProperties.ReadAccess) == "READ");

            // Sections are found at a line break followed by '['; text before the first such break
            // is not read as an indicator. For example,
            // "[Dashboard]\r\nA=1\r\n[KI1]\r\nB=2\r\n[KI2]\r\nC=3" yields two sections:
            // "\r\n[KI1]\r\nB=2" and "\r\n[KI2]\r\nC=3".
            int iStart = sINI.IndexOf("\r\n[");

            while (iStart >= 0)
            {
                // The search starts one character past iStart, so the current section's own break
                // is not found again.
                int iEnd = sINI.IndexOf("\r\n[", iStart + 1);
                int iLen = 0;
                // iEnd is -1 for the last section, which leaves iLen at 0 so the rest of the
                // string is taken.
                if (iEnd > iStart)
                {
                    iLen = iEnd - iStart;
                }
                string strIndicator;
                if (iLen > 0)
                {
                    strIndicator = sINI.Substring(iStart, iLen);
                }
                else
                {
                    strIndicator = sINI.Substring(iStart);
                }
                if (strIndicator.Length > 0)
                {
                    // A new GUID per section and per load means runtime IDs change on every
                    // reload. RefreshIndicator, GetImgBytesStream and GetClickThruMap must be
                    // given IDs from the latest load.
                    string runtimeID = System.Guid.NewGuid().ToString();
                    IndicatorImg indicator = new IndicatorImg();
                    indicator.SetDashboardType(m_eDashboardType);
                    indicator.SetRuntimeID(runtimeID);
                    indicator.LoadIniProperties(strIndicator, bIsWebAccess, readOnlyDashboard, false);
                    // Every indicator gets the corporate currency prefix read during Open.
                    indicator.SetCorporateCurrencyPrefix(m_sCorporateCurrencyPrefix);
                    // Hidden indicators skip all of the access and value work below.
                    if (indicator.IsVisible())
                    {
                        long lDisplayOrder = indicator.GetDisplayOrder();
                        int iType = (int)indicator.GetIndicatorType();
                        string sIndicatorId = indicator.GetIndicatorID();

                        listDisplayOrder.Add(new KeyValuePair<string, long>(sIndicatorId, lDisplayOrder));
                        // A repeated indicator ID keeps the last type in the map but adds one
                        // display-order entry per occurrence.
                        listIndicatorTypes[sIndicatorId] = iType;

                        string access = DetermineAccess(sUserID, loginString, allowModifyOtherUsersPrivateEntries, indicator.GetIndicatorOwner(), indicator.GetIndicatorReadAccess());

                        // NOAC hides the indicator and READ makes it read-only. FULL, or an empty
                        // result when there is no login, changes nothing.
                        if (access == "NOAC")
                        {
                            indicator.SetPrivateIndicator();
                        }
                        else if (access == "READ")
                        {
                            indicator.SetReadOnlyIndicator();
                        }

                        if (iType == (int)IndicatorType.TypeAgauage ||
                            iType == (int)IndicatorType.TypeLgauage ||
                            iType == (int)IndicatorType.TypeNumGauage ||
                            iType == (int)IndicatorType.TypeTextIndicator ||
                            iType == (int)IndicatorType.TypeThermometer ||
                            iType == (int)IndicatorType.TypeColorBar ||
                            iType == (int)IndicatorType.TypeListControl)
                        {
                            MetricProperties metric = GetMetric(sUserID, loginString, sIndicatorId);
                            if (metric != null)
                            {
                                if (metric.Function != null && metric.Function.ToUpper() == "RECORD_COUNT")
                                {
                                    indicator.NoDecimal = true;
                                }
                                // These are the same rights and saved-search checks as in
                                // RefreshIndicator: missing read rights or an empty catalog list
                                // mark the metric private.
                                if (metric.IsSearchMetric)
                                {
                                    indicator.SetIsSearchMetric();
                                    bool hasRights = false;
                                    switch (metric.RecordsToSearch)
                                    {
                                        case "ACTIVITIES":
                                            hasRights = true;
                                            break;
                                        case "ABENTRY":
                                            hasRights = m_currentUser[sUserID].Rights.AbEntryRead.Value;
                                            break;
                                        case "CAMPAIGN":
                                            hasRights = m_currentUser[sUserID].Rights.CampaignRead.Value;
                                            break;
                                        case "CSCASE":
                                            hasRights = m_currentUser[sUserID].Rights.CustomerServiceRead.Value;
                                            break;
                                        case "OPPORTUNITY":
                                            hasRights = m_currentUser[sUserID].Rights.OpportunityRead.Value;
                                            break;
                                        case "QUOTA":
                                            hasRights = m_currentUser[sUserID].Rights.QuotaRead.Value;
                                            break;
                                    }
                                    if (!hasRights)
                                    {
                                        indicator.SetPrivateMetric();
                                    }

                                    SearchCatalogAccess sca = ValrariaSession.AbMaster.CreateSearchCatalogAccess(loginString);
                                    string key = sca.ReadSearchCatalogKey(metric.SavedSearchToUse);

                                    if (!String.IsNullOrEmpty(key))
                                    {
                                        SearchCatalogList _list = sca.ReadList(String.Format("KEY({0})", key));
                                        if (_list != null && _list.Count == 0)
                                        {
                                            indicator.SetPrivateMetric();
                                        }

                                    }
                                }
                                if (DetermineAccess(sUserID, loginString, allowModifyOtherUsersPrivateEntries, metric.Owner, metric.ReadAccess) == "NOAC")
                                {
                                    indicator.SetPrivateMetric();
                                }
                                else if (!indicator.GetPrivateIndicator() && !indicator.GetPrivateMetric())
                                {
                                    // Values are fetched here only for mobile pages; for other
                                    // page types only the click-through is processed here.
                                    if (m_eDashboardPageType == DashboardPageType.DSPType_MobileDevice)
                                    {
                                        if (iType == (int)IndicatorType.TypeListControl)
                                        {
                                            QueryDataSet dsResult;
                                            DataTable dt = GetMetricTableValue(sUserID, loginString, metric, indicator.GetIndicatorNumberOfRows(), indicator.GetIndicatorFields(), indicator.GetIndicatorSortBy(), indicator.GetIndicatorSortOrder(), out dsResult);
                                            indicator.SetValue(dt);
                                        }
                                        else
                                        {
                                            string sMetricValue = GetMetricStringValue(sUserID, loginString, metric, iType, indicator.GetIndicatorSortBy(), indicator.GetIndicatorSortOrder());

                                            SetIndicatorValues(sMetricValue);
                                        }
                                    }

                                    // The stored click-through is replaced in the shared map by
                                    // its processed form for this page type.
                                    if (m_mapIndicatorClickThrus != null && m_mapIndicatorClickThrus.ContainsKey(metric.MetricID))
                                    {
                                        m_mapIndicatorClickThrus[metric.MetricID] = ProcessClickThru(sUserID, loginString, m_mapIndicatorClickThrus[metric.MetricID],m_eDashboardType);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Get Meric value for all or those grouping metric
                            foreach (string groupMetricId in indicator.GetListGroupIndicators())
                            {
                                MetricProperties metric = GetMetric(sUserID, loginString, groupMetricId);
                                if (metric != null)
                                {
                                    if (metric.Function != null && metric.Function.ToUpper() == "RECORD_COUNT")
                                    {
                                        indicator.NoDecimal = true;
                                    }
                                    // Group members go through the same rights and saved-search
                                    // checks as single metrics, and the image also receives the
                                    // member's group-by field.
                                    if (metric.IsSearchMetric)
                                    {
                                        indicator.SetIsSearchMetric();
                                        indicator.SetGroupBy(metric.GroupBy);

                                        bool hasRights = false;
                                        switch (metric.RecordsToSearch)
                                        {
                                            case "ACTIVITIES":
                                                hasRights = true;
                                                break;
                                            case "ABENTRY":
                                                hasRights = m_currentUser[sUserID].Rights.AbEntryRead.Value;
                                                break;
                                            case "CAMPAIGN":
                                                hasRights = m_currentUser[sUserID].Rights.CampaignRead.Value;
                                                break;
                                            case "CSCASE":
                                                hasRights = m_currentUser[sUserID].Rights.CustomerServiceRead.Value;
                                                break;
                                            case "OPPORTUNITY":
                                                hasRights = m_currentUser[sUserID].Rights.OpportunityRead.Value;
                                                break;
                                            case "QUOTA":
                                                hasRights = m_currentUser[sUserID].Rights.QuotaRead.Value;
                                                break;
                                        }
                                        if (!hasRights)
                                        {
                                            indicator.SetPrivateMetric();
                                        }

                                        SearchCatalogAccess sca = ValrariaSession.AbMaster.CreateSearchCatalogAccess(loginString);
                                        string key = sca.ReadSearchCatalogKey(metric.SavedSearchToUse);

                                        if (!String.IsNullOrEmpty(key))
                                        {
                                            SearchCatalogList _list = sca.ReadList(String.Format("KEY({0})", key));
                                            if (_list != null && _list.Count == 0)
                                            {
                                                indicator.SetPrivateMetric();
                                            }

                                        }
                                    }

                                    // The first member with NOAC access hides the metric and ends
                                    // the loop.
                                    if (DetermineAccess(sUserID, loginString, allowModifyOtherUsersPrivateEntries, metric.Owner, metric.ReadAccess) == "NOAC")
                                    {
                                        indicator.SetPrivateMetric();
                                        break;
                                    }
                                    else if (!indicator.GetPrivateIndicator() && !indicator.GetPrivateMetric())
                                    {
                                        if (metric.IsSearchMetric)
                                        {
                                            // Get metric value for mobile device
                                            if (m_eDashboardPageType == DashboardPageType.DSPType_MobileDevice)
                                            {
                                                // separator related data is returned as e.g.: abentry_name old Test Metric[s|e|p]estate old Test Metric[s|e|p]basic data old Test Metric
                                                string metricResultSeparator = "[s|e|p]";

                                                // Uses the same separator parsing as
                                                // RefreshIndicator, but no result set is requested,
                                                // so grouped click-throughs are processed without a
                                                // group-by row.
                                                string metricValue = GetMetricStringValue(sUserID, loginString, metric, iType, indicator.GetIndicatorSortBy(), indicator.GetIndicatorSortOrder());
                                                if (metricValue.Contains(metricResultSeparator))
                                                {
                                                    indicator.SetListGroupIndicators(metricValue);

                                                    string _field = "";
                                                    string _value = "";

                                                    metricValue = metricValue.Substring(metricValue.IndexOf('=') + 1);
                                                    metricValue = metricValue.Substring(0, metricValue.Length - 1);

                                                    int _index = metricValue.IndexOf(metricResultSeparator);
                                                    while (_index > -1)
                                                    {
                                                        _field = metricValue.Substring(0, _index);
                                                        metricValue = metricValue.Substring(_index + metricResultSeparator.Length);

                                                        _index = metricValue.IndexOf(metricResultSeparator);
                                                        if (_index > -1)
                                                        {
                                                            _value = metricValue.Substring(0, _index);
                                                            metricValue = metricValue.Substring(_index + metricResultSeparator.Length);

                                                            _index = metricValue.IndexOf(metricResultSeparator);
                                                        }
                                                        else
                                                        {
                                                            _value = metricValue;
                                                        }

                                                        m_mapIndicatorNames[metric.MetricID + _field] = _field;

                                                        SetIndicatorValues(metric.MetricID + _field, _value);

                                                        if (m_mapIndicatorClickThrus != null && m_mapIndicatorClickThrus.ContainsKey(groupMetricId))
                                                        {
                                                            if (!String.IsNullOrEmpty(metric.GroupBy) && !String.IsNullOrEmpty(_value))
                                                            {
                                                                // A null query builder and field mean the
                                                                // saved-search string is used without narrowing it
                                                                // to the group.
                                                                m_mapIndicatorClickThrus[metric.MetricID + _field] = ProcessClickThru(sUserID, loginString, m_mapIndicatorClickThrus[groupMetricId], metric, null, null, m_eDashboardType);
                                                            }
                                                            else
                                                            {
                                                                m_mapIndicatorClickThrus[metric.MetricID + _field] = ProcessClickThru(sUserID, loginString, m_mapIndicatorClickThrus[groupMetricId], m_eDashboardType);
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    SetIndicatorValues(metricValue);

                                                    if (m_mapIndicatorClickThrus != null && m_mapIndicatorClickThrus.ContainsKey(groupMetricId))
                                                    {
                                                        m_mapIndicatorClickThrus[groupMetricId] = ProcessClickThru(sUserID, loginString, m_mapIndicatorClickThrus[groupMetricId], m_eDashboardType);
                                                    }
                                                }
                                            }

                                            // handle click-through for both MAIN DashBoard View and Mobile Device views 
                                            // That is, this is no longer dependant on the platform.
                                            if (m_mapIndicatorClickThrus != null && m_mapIndicatorClickThrus.ContainsKey(groupMetricId))
                                            {
                                                // On every page type, the indicator's own ID gets
                                                // the processed click-through of the group member.
                                                m_mapIndicatorClickThrus[sIndicatorId] = ProcessClickThru(sUserID, loginString, m_mapIndicatorClickThrus[groupMetricId], m_eDashboardType);
                                            }
                                            // As in RefreshIndicator, processing ends after the
                                            // first search metric of the group.
                                            break;
                                        }
                                        else
                                        {
                                            // Non-search members get values only on mobile pages.
                                            // The click-through under the member's ID is processed
                                            // on all page types, and the loop goes on.
                                            if (m_eDashboardPageType == DashboardPageType.DSPType_MobileDevice)
                                            {
                                                string sMetricValue = GetMetricStringValue(sUserID, loginString, metric, iType, indicator.GetIndicatorSortBy(), indicator.GetIndicatorSortOrder());
                                                SetIndicatorValues(sMetricValue);
                                            }

                                            if (m_mapIndicatorClickThrus != null && m_mapIndicatorClickThrus.ContainsKey(metric.MetricID))
                                            {
                                                m_mapIndicatorClickThrus[metric.MetricID] = ProcessClickThru(sUserID, loginString, m_mapIndicatorClickThrus[metric.MetricID], m_eDashboardType);
                                            }
                                        }
                                    }// Get metric value end
                                }
                            }
                        }

                        indicator.SetIndicatorNames(m_mapIndicatorNames); // Indicator Names used for streaming out the Dashboard
                        indicator.SetIndicatorDescs(m_mapIndicatorDescs); // Indicator Names used for streaming out the Dashboard

                        // Print mode skips giving the click-through map to the image.
                        if (mode != "print")
                        {
                            indicator.SetIndicatorClickThrus(m_mapIndicatorClickThrus);
                        }

                        // Registers the visible image under the dashboard and runtime ID;
                        // GenerateMobileHTMLCode later asks the generator for the page built from
                        // these.
                        generator.AddIndicatorImage(sDashboardID, runtimeID, indicator);
                    }
                    else
                    {
                        // Hidden indicators are released and leave no trace in the order or type
                        // lists.
                        indicator.Clear();
                        indicator = null;
                    }
                }
                // A positive iEnd moves the search to the next section; otherwise the last section
                // has been read and the loop ends.
                if (iEnd > 0)
                {
                    //reach next indicator
                    iStart = iEnd;
                }
                else { break; }
            }// while (iStart>=0)
            // sort display order
            listDisplayOrder.Sort(new Comparison<KeyValuePair<string, long>>(DisplayOrder_Compair));
            // The list is sorted ascending by display order. List.Sort is not stable, so entries
            // with equal order may come out in any order.
            m_listDashboard2DisplayOrder[sDashboardID] = listDisplayOrder;
            m_listDashboard2IndicatorTypes[sDashboardID] = listIndicatorTypes;
            return true;
        }

        /// <summary>
        /// Returns "FULL" when the user may modify others' private entries, owns the item, belongs
        /// to the owning group, or the owner is empty. Otherwise returns "READ" when the read
        /// access is the user, one of their groups or empty; otherwise "NOAC". An empty login
        /// string gives "", which callers treat like FULL because they test only for "NOAC" and
        /// "READ". For example, owner U1 with empty read access gives "READ" for user U2.
        /// </summary>
        private string DetermineAccess(string userID, string loginString, bool allowModifyPrivateEntries, string owner, string readAccess)
        {
            string access = "";

            if (!string.IsNullOrEmpty(loginString))
            {
                // The group lookups index m_listGroupsBelongs by user ID, so Open must have run
                // for the user.
                if (allowModifyPrivateEntries || owner == userID || m_listGroupsBelongs[userID].ContainsKey(owner) || owner == "")
                {
                    access = "FULL";
                }
                else if (readAccess == userID || m_listGroupsBelongs[userID].ContainsKey(readAccess) || readAccess == "")
                {
                    access = "READ";
                }
                else
                {
                    access = "NOAC";
                }
            }

            return access;
        }

        /// <summary>
        /// Convenience overload that discards the result set.
        /// </summary>
        public string GetMetricStringValue(string sUserID, string loginString, MetricProperties metric, int indicatorType, string indicatorSortBy, int indicatorSortOrder)
        {
            QueryDataSet dsResult;
            return GetMetricStringValue(sUserID, loginString, metric, indicatorType, indicatorSortBy, indicatorSortOrder, out dsResult);
        }

        /// <summary>
        /// Produces the value text for one metric. Search metrics are routed by RecordsToSearch to
        /// a record-type specific access object. Other metrics run their SQL statement through the
        /// host and produce "ID=value;". dsResult is set only by the DashboardAccess calls. The
        /// result is empty when the login string is empty, the master is null, the record type is
        /// unknown or the SQL call throws.
        /// </summary>
        public string GetMetricStringValue(string sUserID, string loginString, MetricProperties metric, int indicatorType, string indicatorSortBy, int indicatorSortOrder, out QueryDataSet dsResult)
        {
            dsResult = null;

            string sMetricValue = "";
            if (!string.IsNullOrEmpty(loginString) && ValrariaSession.AbMaster != null)
            {
                if (metric.IsSearchMetric)
                {
                    string groupBy = metric.GroupBy;
                    string sortBy = indicatorSortBy;
                    int sortOrder = indicatorSortOrder;
                    // Single-value types need one total, so grouping and sorting are dropped and
                    // sortOrder becomes -1. List controls and charts keep them.
                    if ((indicatorType == (int)IndicatorType.TypeAgauage ||
                        indicatorType == (int)IndicatorType.TypeLgauage ||
                        indicatorType == (int)IndicatorType.TypeNumGauage ||
                        indicatorType == (int)IndicatorType.TypeTextIndicator ||
                        indicatorType == (int)IndicatorType.TypeThermometer ||
                        indicatorType == (int)IndicatorType.TypeColorBar))
                    {
                        groupBy = "";
                        sortBy = "";
                        sortOrder = -1;
                    }

                    string culture = CultureInfo.CurrentCulture.ToString();

                    string sValue = string.Empty;

                    switch (metric.RecordsToSearch)
                    {
                        case "ACTIVITIES":
                            AppointmentAccess appAccess = ValrariaSession.AbMaster.CreateAppointmentAccess(loginString);
                            appAccess.SetObjectCulture(culture);
                            appAccess.PopulateFieldLabels = false;

                            sMetricValue += appAccess.GetSearchMetricValue(metric.MetricID, metric.Activities, metric.CompletionStatus, metric.User, metric.SubjectActivities, metric.ProductsServices, metric.Categories, metric.Priority, metric.Location, metric.Resources, metric.DateRange, metric.PrimaryField, groupBy, sortBy, sortOrder);
                            break;
                        case "ABENTRY":
                            // For ABENTRY, the functions SUM, AVERAGE, MINIMUM, MAXIMUM and RANGE
                            // go through the address-book access. Any other function, including
                            // null, goes through DashboardAccess, which also returns the result
                            // set.
                            if (metric.Function != null && (metric.Function.ToUpper() == "SUM" || metric.Function.ToUpper() == "AVERAGE" || metric.Function.ToUpper() == "MINIMUM" || metric.Function.ToUpper() == "MAXIMUM" || metric.Function.ToUpper() == "RANGE"))
                            {
                                AbEntryAccess abentryAccess = ValrariaSession.AbMaster.CreateAbEntryAccess(loginString);
                                abentryAccess.SetObjectCulture(culture);
                                abentryAccess.PopulateFieldLabels = false;
                                sValue = abentryAccess.GetSearchMetricValue(metric.MetricID, metric.SavedSearchToUse, metric.Function, metric.PrimaryField, groupBy, sortBy, sortOrder);
                            }
                            else
                            {
                                DashboardAccess dbA = GetDashboardAccess(ValrariaSession.AbMaster, loginString);
                                // sortOrder maps to Ascending only when it equals the Ascending
                                // value. Anything else, including the -1 set above, becomes
                                // Descending.
                                sValue = dbA.GetSearchMetricValue(metric.MetricID, TargetModule.ModuleAbEntry, new SelectQueryCondition(metric.SavedSearchToUse), metric.Function, metric.PrimaryField, groupBy, QueryField.GetGroupByUdfBehvior(metric.GroupByBehavior), sortBy, (sortOrder == (int)SortOrder.Ascending ? SortOrder.Ascending : SortOrder.Descending), ref dsResult);
                            };

                            sMetricValue += sValue;
                            break;
                        case "CAMPAIGN":
                            DashboardAccess dsCamp = GetDashboardAccess(ValrariaSession.AbMaster, loginString);
                            sValue = dsCamp.GetSearchMetricValue(metric.MetricID, TargetModule.ModuleCampaign, new SelectQueryCondition(metric.SavedSearchToUse), metric.Function, metric.PrimaryField, groupBy, QueryField.GetGroupByUdfBehvior(metric.GroupByBehavior), sortBy, (sortOrder == (int)SortOrder.Ascending ? SortOrder.Ascending : SortOrder.Descending), ref dsResult);

                            sMetricValue += sValue;
                            break;
                        case "CSCASE":
                            DashboardAccess dsCase = GetDashboardAccess(ValrariaSession.AbMaster, loginString);
                            sValue = dsCase.GetSearchMetricValue(metric.MetricID, TargetModule.ModuleCsCase, new SelectQueryCondition(metric.SavedSearchToUse), metric.Function, metric.PrimaryField, groupBy, QueryField.GetGroupByUdfBehvior(metric.GroupByBehavior), sortBy, (sortOrder == (int)SortOrder.Ascending ? SortOrder.Ascending : SortOrder.Descending), ref dsResult);

                            sMetricValue += sValue;
                            break;
                        case "OPPORTUNITY":
                            DashboardAccess dsOpp = GetDashboardAccess(ValrariaSession.AbMaster, loginString);
                            sValue = dsOpp.GetSearchMetricValue(metric.MetricID, TargetModule.ModuleOpportunity, new SelectQueryCondition(metric.SavedSearchToUse), metric.Function, metric.PrimaryField, groupBy, QueryField.GetGroupByUdfBehvior(metric.GroupByBehavior), sortBy, (sortOrder == (int)SortOrder.Ascending ? SortOrder.Ascending : SortOrder.Descending), ref dsResult);
                            sMetricValue += sValue;

                            break;
                        case "QUOTA":
                            QuotaAccess quotaAccess = ValrariaSession.AbMaster.CreateQuotaAccess(loginString);
                            quotaAccess.SetObjectCulture(culture);
                            sValue = quotaAccess.GetSearchMetricValue(metric.MetricID, metric.TeamTerritoryLeader, metric.TeamTerritoryLeaderID, metric.DateRange, metric.Function, metric.PrimaryField, groupBy, sortBy, sortOrder);

                            sMetricValue += sValue;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    //execute sql for normal metric
                    try
                    {
                        // substitute TODAY for the current date
                        string sql = metric.KIND_SQL_STATEMENT.Replace("[TODAY]", "'" + DateTime.Now.ToString("yyyy-MM-dd") + "'");

                        // [TODAY] has just been replaced by today's date as a quoted yyyy-MM-dd
                        // literal. ExecuteSQL returns an int, so these metrics are whole numbers:
                        // metric ID M3 with result 12 gives "M3=12;". Any exception leaves the
                        // text empty.
                        BridaTix.IMaHost host = GetDashboardMaHost();
                        int value = host.ExecuteSQL(sql, loginString);

                        sMetricValue += "" + metric.MetricID + "=" + value.ToString() + ";";
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return sMetricValue;
        }

        /// <summary>
        /// Builds the DataTable for a list-control indicator from a search metric. Returns an empty
        /// table when there is no login or master, no field list, the metric is not a search
        /// metric, or the record type is unknown. CAMPAIGN, CSCASE and OPPORTUNITY use
        /// DashboardAccess when GroupBy is set; that path fills dsResult and does not use the field
        /// list. ACTIVITIES, ABENTRY and QUOTA always use their record-type access.
        /// </summary>
        private DataTable GetMetricTableValue(string sUserID, string loginString, MetricProperties metric, int numberOfRows, string fields, string sortBy, int sortOrder, out QueryDataSet dsResult)
        {
            DataTable dataTable = new DataTable();

            dsResult = null;

            if (!string.IsNullOrEmpty(loginString) && ValrariaSession.AbMaster != null)
            {
                // An empty field list gives no columns to show, so an empty table is returned.
                if (String.IsNullOrEmpty(fields))
                    return dataTable;

                string culture = CultureInfo.CurrentCulture.ToString();

                if (metric.IsSearchMetric)
                {

                    switch (metric.RecordsToSearch)
                    {
                        case "ACTIVITIES":
                            AppointmentAccess appAccess = ValrariaSession.AbMaster.CreateAppointmentAccess(loginString);
                            appAccess.SetObjectCulture(culture);

                            dataTable = appAccess.GetSearchMetricValueForListControl(metric.Activities, metric.CompletionStatus, metric.User, metric.SubjectActivities, metric.ProductsServices, metric.Categories, metric.Priority, metric.Location, metric.Resources, metric.DateRange, metric.PrimaryField, metric.GroupBy, numberOfRows, fields, sortBy, sortOrder);
                            break;
                        case "ABENTRY":
                            AbEntryAccess abentryAccess = ValrariaSession.AbMaster.CreateAbEntryAccess(loginString);
                            abentryAccess.SetObjectCulture(culture);

                            dataTable = abentryAccess.GetSearchMetricValueForListControl(metric.SavedSearchToUse, metric.Function, metric.PrimaryField, metric.GroupBy, numberOfRows, fields, sortBy, sortOrder);
                            break;
                        case "CAMPAIGN":
                            CampaignAccess campaignAccess = ValrariaSession.AbMaster.CreateCampaignAccess(loginString);
                            campaignAccess.SetObjectCulture(culture);

                            if (!string.IsNullOrEmpty(metric.GroupBy))
                            {
                                DashboardAccess dsCamp = GetDashboardAccess(ValrariaSession.AbMaster, loginString);
                                dataTable = dsCamp.GetSearchMetricTable(TargetModule.ModuleCampaign, new SelectQueryCondition(metric.SavedSearchToUse), metric.Function, metric.PrimaryField, metric.GroupBy, QueryField.GetGroupByUdfBehvior(metric.GroupByBehavior), sortBy, (sortOrder == (int)SortOrder.Ascending ? SortOrder.Ascending : SortOrder.Descending), numberOfRows, ref dsResult);
                            }
                            else
                            {
                                dataTable = campaignAccess.GetSearchMetricValueForListControl(metric.SavedSearchToUse, metric.Function, metric.PrimaryField, metric.GroupBy, numberOfRows, fields, sortBy, sortOrder);
                            }
                            break;
                        case "CSCASE":
                            CSCaseAccess csCaseAccess = ValrariaSession.AbMaster.CreateCSCaseAccess(loginString);
                            csCaseAccess.SetObjectCulture(culture);

                            if (!string.IsNullOrEmpty(metric.GroupBy))
                            {
                                DashboardAccess dsCase = GetDashboardAccess(ValrariaSession.AbMaster, loginString);
                                dataTable = dsCase.GetSearchMetricTable(TargetModule.ModuleCsCase, new SelectQueryCondition(metric.SavedSearchToUse), metric.Function, metric.PrimaryField, metric.GroupBy, QueryField.GetGroupByUdfBehvior(metric.GroupByBehavior), sortBy, (sortOrder == (int)SortOrder.Ascending ? SortOrder.Ascending : SortOrder.Descending), numberOfRows, ref dsResult);
                            }
                            else
                            {
                                dataTable = csCaseAccess.GetSearchMetricValueForListControl(metric.SavedSearchToUse, metric.Function, metric.PrimaryField, metric.GroupBy, numberOfRows, fields, sortBy, sortOrder);
                            }

                            break;
                        case "OPPORTUNITY":
                            OpportunityAccess oppAccess = ValrariaSession.AbMaster.CreateOpportunityAccess(loginString);
                            oppAccess.SetObjectCulture(culture);

                            if (!string.IsNullOrEmpty(metric.GroupBy))
                            {
                                DashboardAccess dsOpp = GetDashboardAccess(ValrariaSession.AbMaster, loginString);
                                dataTable = dsOpp.GetSearchMetricTable(TargetModule.ModuleOpportunity, new SelectQueryCondition(metric.SavedSearchToUse), metric.Function, metric.PrimaryField, metric.GroupBy, QueryField.GetGroupByUdfBehvior(metric.GroupByBehavior), sortBy, (sortOrder == (int)SortOrder.Ascending ? SortOrder.Ascending : SortOrder.Descending), numberOfRows, ref dsResult);
                            }
                            else
                            {
                                dataTable = oppAccess.GetSearchMetricValueForListControl(metric.SavedSearchToUse, metric.Function, metric.PrimaryField, metric.GroupBy, numberOfRows, fields, sortBy, sortOrder);
                            }
                            break;
                        case "QUOTA":
                            QuotaAccess quotaAccess = ValrariaSession.AbMaster.CreateQuotaAccess(loginString);
                            quotaAccess.SetObjectCulture(culture);
                            dataTable = quotaAccess.GetSearchMetricValueForListControl(metric.TeamTerritoryLeader, metric.TeamTerritoryLeaderID, metric.DateRange, metric.Function, metric.PrimaryField, metric.GroupBy, numberOfRows, fields, sortBy, sortOrder);
                            break;
                        default:
                            break;
                    }
                }
            }
            return dataTable;
        }

        private int GetRefreshInterval(string sUserID, string loginString)
        {
            int value = 0;

            if (!string.IsNullOrEmpty(loginString))
            {
                // Reads the UpdatePeriod setting of KEY_INDICATORS with an empty user. Returns 0
                // when there is no login or no setting.
                ConfigSetting config = ValrariaSession.AbMaster.CreateConfigSettingAccess(loginString).GetConfigSetting("KEY_INDICATORS", "", "KEY_INDICATORS", "UpdatePeriod");
                if (config != null)
                {
                    value = config.IntegerValue.Value;
                }
            }

            return value;
        }

        /// <summary>
        /// Without a metric, query builder or group-by field, list click-throughs are not narrowed
        /// to a group.
        /// </summary>
        public string ProcessClickThru(string sUserID, string loginString, string clickThru, DashboardPageType eType)
        {
            return ProcessClickThru(sUserID, loginString, clickThru, null,null,null, eType);
        }

        //Added 09/05/2012 for ClickThrus 
        public string ProcessClickThru(string sUserID, string loginString, MetricProperties metric, SelectQueryBuilder qryBuilder, QueryDataField groupByValueField, DashboardPageType eType)
        {
            // Processes the metric's own ClickThru text, so metric must not be null.
            return ProcessClickThru(sUserID, loginString, metric.ClickThru, metric, qryBuilder, groupByValueField , eType);
        }

        //Added 09/05/2012 for ClickThrus 
        //SelectQueryBuilder qryBuilder - can be = null
        public string ProcessClickThru(string sUserID, string loginString, string clickThru, MetricProperties metric, SelectQueryBuilder qryBuilder, QueryDataField groupByValueField, DashboardPageType eType)
        {
            // Turns a stored click-through into what the page type needs. List markers become an
            // Intro.aspx link on mobile, a Redirector.aspx link with a target fragment on web
            // access, or a javascript: call on the Windows client and other types. Dashboard
            // markers become a link to that dashboard. Report links are blanked on mobile,
            // ReportViewer.aspx links are blanked on the Windows client, and other web and client
            // links have their placeholders filled by MergeReporterURLParams. Gadget pages, empty
            // text and an empty login string return the input unchanged.
            if (metric != null)
            {
                string groupBy = metric.GroupBy;
            }

            string sRetUrl = clickThru;
            if (!string.IsNullOrEmpty(loginString))
            {
                SearchCatalogAccess scA = ValrariaSession.AbMaster.CreateSearchCatalogAccess(loginString);

                if (clickThru != null && clickThru.Length>0)
                {
                    //mojo click through : "CLICK_THROUGH_LIST=" or "CLICK_THROUGH_DETAIL="
                    switch (eType)
                    {
                        case DashboardPageType.DSPType_VistaGadget:
                            {
                                break;
                            }
                        case DashboardPageType.DSPType_MobileDevice:
                            {
                                //mojo click through : "CLICK_THROUGH_LIST=" or "CLICK_THROUGH_DETAIL="
                                if (clickThru.ToUpper().Contains(CLICK_THROUGH_PRODUCE_LIST))
                                {
                                    string ModuleType = "";
                                    string SearchString = "";
                                    string DateRange = "";
                                    string DateArgument = "";
                                    string ExtraCriteria = null;
                                    string[] stringArray = null;

                                    // Element 1 is read below without a length check, so the text
                                    // must contain a '|' after the record type. "CSCASE|Open
                                    // Cases" gives "CSCASE" and "Open Cases".
                                    stringArray = clickThru.Replace(CLICK_THROUGH_PRODUCE_LIST, "").Split('|');
                                    if (!String.IsNullOrEmpty(stringArray[0]))
                                    {
                                        switch (stringArray[0])
                                        {
                                            case "ABENTRY": ModuleType = "abs"; break;
                                            case "CSCASE": ModuleType = "cas"; break;
                                            case "OPPORTUNITY": ModuleType = "ops"; break;
                                            case "ACTIVITIES":
                                                {
                                                    ModuleType = "cal";
                                                    DateRange = "weekly";
                                                    DateTime now = DateTime.Now;
                                                    // Builds today's date as yyyyMMdd with month and day
                                                    // zero-padded to two digits; month 3 and day 5 give
                                                    // "03" and "05".
                                                    DateArgument = now.Year.ToString() + now.Month.ToString().PadLeft(2, '0') + now.Day.ToString().PadLeft(2, '0');
                                                }
                                                break;
                                        }
                                    }
                                    if (!String.IsNullOrEmpty(stringArray[1]))
                                    {
                                        string _key = scA.ReadSearchCatalogKey(stringArray[1]);
                                        // A saved search with no catalog key leaves the search
                                        // string empty, which blanks the link for every type
                                        // except activities.
                                        if (!String.IsNullOrEmpty(_key))
                                        {
                                            SearchString = maxKeyWordSearchCatalog + _key;

                                            // With a query builder, the search string is narrowed
                                            // to the group value and ExtraCriteria may be filled.
                                            // metric must then be non-null, because its GroupBy is
                                            // read.
                                            SearchString = (qryBuilder == null) ? SearchString :
                                                        qryBuilder.GetRefinedSearchString(SearchString, metric.GroupBy, groupByValueField, ref ExtraCriteria);
                                        }
                                    }
                                    if(!string.IsNullOrEmpty(ModuleType))
                                    {
                                        if (ModuleType == "cal")
                                        {
                                            // Activities always open the weekly calendar at
                                            // today's date and do not use the saved search.
                                            sRetUrl = m_sClickThruBaseRef + "Intro.aspx?au=PERSIST&se=" + ModuleType + "&cv=" + DateRange + "&da=" + DateArgument;
                                        }
                                        else if(!string.IsNullOrEmpty(SearchString))
                                        {
                                            // The search string and extra criteria are URL-encoded
                                            // and then HTML-encoded. A null ExtraCriteria leaves
                                            // "&ec=" empty.
                                            sRetUrl = m_sClickThruBaseRef + "Intro.aspx?au=PERSIST&se=" + ModuleType + "&ss=" + HttpUtility.HtmlEncode(HttpUtility.UrlEncode(SearchString)) + "&ec=" + HttpUtility.HtmlEncode(HttpUtility.UrlEncode(ExtraCriteria));
                                        }
                                        else
                                        {
                                            sRetUrl = "";
                                        }
                                    }
                                    else
                                    {
                                        // An unknown record type blanks the link.
                                        sRetUrl = "";
                                    }
                                }
                                else if (clickThru.ToUpper().Contains(CLICK_THROUGH_DASHBOARD))
                                {
                                    // Everything after the marker is taken as the dashboard ID.
                                    string dashboardID = clickThru.Replace(CLICK_THROUGH_DASHBOARD, "");
                                    sRetUrl = m_sClickThruBaseRef + "Content/Dashboards/Default.aspx?dashboardID=" + dashboardID;
                                }
                                else if (clickThru.ToUpper().Contains("###WEBSERVERNAME###") || clickThru.ToUpper().Contains("###REPORTER_LOGIN_PARAMS###") || clickThru.ToUpper().Contains("ReportViewer.aspx".ToUpper()))
                                {
                                    sRetUrl = "";
                                }
                                break;
                            }
                        case DashboardPageType.DSPType_WebAccess:
                            {
                                if (clickThru.ToUpper().Contains(CLICK_THROUGH_PRODUCE_LIST))
                                {
                                    string Module = "";
                                    string SearchString = "";
                                    string ColSetup = "";
                                    string[] stringArray = null;

                                    stringArray = clickThru.Replace(CLICK_THROUGH_PRODUCE_LIST, "").Split('|');
                                    if (!String.IsNullOrEmpty(stringArray[0]))
                                    {
                                        switch (stringArray[0])
                                        {
                                            case "ABENTRY": Module = "AbEntry"; break;
                                            case "CAMPAIGN": Module = "Campaign"; break;
                                            case "CSCASE": Module = "CSCase"; break;
                                            case "OPPORTUNITY": Module = "Opportunity"; break;
                                            case "ACTIVITIES": Module = "Hotlist"; break;
                                            case "QUOTA": Module = "Quota"; break;
                                        }
                                    }
                                    string ExtraCriteria = null;
                                    if (!String.IsNullOrEmpty(stringArray[1]))
                                    {
                                        string _key = scA.ReadSearchCatalogKey(stringArray[1]);
                                        if (!String.IsNullOrEmpty(_key))
                                        {
                                            SearchString = maxKeyWordSearchCatalog + _key;

                                            SearchString = (qryBuilder == null) ? SearchString :
                                                        qryBuilder.GetRefinedSearchString(SearchString, metric.GroupBy, groupByValueField, ref ExtraCriteria);

                                            // The catalog entry is read again so its associated
                                            // column setup, if any, can be copied into the link.
                                            SearchCatalogList l = scA.ReadList("KEY(\"" + _key + "\")");
                                            if (l != null && l.Count > 0)
                                            {
                                                string s = l[0].AssociatedColumnSetup.Value;

                                                if (s != string.Empty)
                                                {
                                                    ColSetup = s;
                                                }
                                            }
                                        }
                                    }
                                    if (!String.IsNullOrEmpty(Module))
                                    {
                                        if (Module == "Hotlist" || Module == "Quota")
                                        {
                                            // Hotlist and Quota open their module without a
                                            // search. The trailing fragment closes the href value
                                            // and adds target="_top", so the result must be placed
                                            // inside a double-quoted attribute.
                                            sRetUrl = m_sClickThruBaseRef + "Redirector.aspx?au=PERSIST&mdl=" + Module + "\" target=\"_top";
                                        }
                                        else if (!String.IsNullOrEmpty(SearchString))
                                        {
                                            sRetUrl = m_sClickThruBaseRef + "Redirector.aspx?au=PERSIST&mdl=" + Module + "&ss=" + HttpUtility.HtmlEncode(HttpUtility.UrlEncode(SearchString)) + "&ec=" + HttpUtility.HtmlEncode(HttpUtility.UrlEncode(ExtraCriteria));
                                            if (!String.IsNullOrEmpty(ColSetup))
                                            {
                                                sRetUrl += "&ColSetup=" + ColSetup;
                                            }
                                            sRetUrl += "\" target=\"_top";
                                        }
                                        else
                                        {
                                            sRetUrl = "";
                                        }
                                    }
                                    else
                                    {
                                        sRetUrl = "";
                                    }
                                }
                                else if (clickThru.ToUpper().Contains(CLICK_THROUGH_DASHBOARD))
                                {
                                    string dashboardID = clickThru.Replace(CLICK_THROUGH_DASHBOARD, "");
                                    sRetUrl = m_sClickThruBaseRef + "DashboardWeb/Content/Default.aspx?dashboardID=" + dashboardID;
                                }
                                else
                                {
                                    // Other web links go through MergeReporterURLParams, which
                                    // fills report placeholders and adds a target.
                                    sRetUrl = MergeReporterURLParams(sUserID, loginString, clickThru);
                                }
                                break;
                            }
                        default:
                            {
                                if (clickThru.ToUpper().Contains(CLICK_THROUGH_PRODUCE_LIST))
                                {
                                    string Module = "";
                                    int iSearchID = 0;
                                    string[] stringArray = null;

                                    stringArray = clickThru.Replace(CLICK_THROUGH_PRODUCE_LIST, "").Split('|');
                                    if (!String.IsNullOrEmpty(stringArray[0]))
                                    {
                                        switch (stringArray[0])
                                        {
                                            // {0} is filled with the numeric saved-search ID
                                            // below; Hotlist and Quota take no argument.
                                            case "ABENTRY": Module = "DashboardClickThrough.OpenAddressBook({0})"; break;
                                            case "CAMPAIGN": Module = "DashboardClickThrough.OpenCampaigns({0})"; break;
                                            case "CSCASE": Module = "DashboardClickThrough.OpenCustomerService({0})"; break;
                                            case "OPPORTUNITY": Module = "DashboardClickThrough.OpenOpportunities({0})"; break;
                                            case "ACTIVITIES": Module = "DashboardClickThrough.OpenHotlist()"; break;
                                            case "QUOTA": Module = "DashboardClickThrough.OpenQuotas()"; break;
                                        }
                                    }

                                    if (!String.IsNullOrEmpty(stringArray[1]))
                                    {
                                        try
                                        {
                                            // A key that cannot be read or converted leaves the ID
                                            // at 0, which blanks the link for search-based
                                            // modules.
                                            iSearchID = SearchCatalog.ConvertToId(scA.ReadSearchCatalogKey(stringArray[1]));
                                        }
                                        catch { }
                                    }

                                    if (!String.IsNullOrEmpty(Module))
                                    {
                                        if (Module == "DashboardClickThrough.OpenHotlist()" || Module == "DashboardClickThrough.OpenQuotas()")
                                        {
                                            sRetUrl = "javascript:" + Module;
                                        }
                                        else if (iSearchID != 0)
                                        {
                                            // For OPPORTUNITY with search ID 15, this gives
                                            // "javascript:DashboardClickThrough.OpenOpportunities(15)".
                                            sRetUrl = "javascript:" + String.Format(Module, iSearchID);
                                        }
                                        else
                                        {
                                            sRetUrl = "";
                                        }
                                    }
                                    else
                                    {
                                        sRetUrl = "";
                                    }
                                }
                                else if (clickThru.ToUpper().Contains(CLICK_THROUGH_DASHBOARD))
                                {
                                    string dashboardID = clickThru.Replace(CLICK_THROUGH_DASHBOARD, "");
                                    // Windows client dashboard links are relative to the current
                                    // page and get no base prefix.
                                    sRetUrl = "Default.aspx?dashboardID=" + dashboardID;
                                }
                                else if (clickThru.ToUpper().Contains("ReportViewer.aspx".ToUpper()))
                                {
                                    // ReportViewer links are blanked on the Windows client.
                                    sRetUrl = "";
                                }
                                else
                                {
                                    sRetUrl = MergeReporterURLParams(sUserID, loginString, clickThru);
                                }
                                break;
                            }
                    }
                }
            }
            return sRetUrl;
        }

        /// <summary>
        /// When the URL holds either placeholder, reads the reporter URL configured for m_sDB and
        /// takes its host part. It then substitutes that host and a DSN/ID/PASSWORD fragment built
        /// from m_sDB, the user ID and the login string passed through AnalyzeString, and appends a
        /// _blank target. Links to redirector.aspx get a _top target and anything else gets _blank.
        /// The result is empty when placeholders are present but the login string is empty.
        /// </summary>
        private string MergeReporterURLParams(string sUserID, string loginString, string URL)
        {
            string sRetUrl = "";

            if (URL.ToUpperInvariant().Contains("###WEBSERVERNAME###") || URL.ToUpperInvariant().Contains("###REPORTER_LOGIN_PARAMS###"))
            {
                // GlobalAccess is created while the pushed activation context is active, and the
                // context is popped right after.
                nint activationContext = ValrariaSession.PushActivationContext();
                GlobalAccess ga = new GlobalAccess();
                ValrariaSession.PopActivationContext(activationContext);
                
                string maReporterURL = ga.GetMaConfigString("", m_sDB, "RPTR_URL");
                string maReporterServer = maReporterURL.Substring(maReporterURL.IndexOf("://") + 3);
                maReporterServer = maReporterServer.Substring(0, maReporterServer.IndexOf("/"));

                if (!string.IsNullOrEmpty(loginString))
                {
                    string enc_pwd = ValrariaSession.AbMaster.AnalyzeString(loginString);

                    string reporter_login_params = "DSN=" + m_sDB + "&ID=" + sUserID + "&PASSWORD=" + enc_pwd;

                    // The whole URL is upper-cased before the substitutions. The inserted server
                    // and login parameters keep their own case, while the rest of the link becomes
                    // upper case.
                    sRetUrl = URL.ToUpper().Replace("###WEBSERVERNAME###", maReporterServer).Replace("###REPORTER_LOGIN_PARAMS###", reporter_login_params) + "\" target=\"_blank";
                }
            }
            else if (URL.ToLowerInvariant().Contains("redirector.aspx"))
            {
                // Redirector links open in the top frame rather than in a new window.
                sRetUrl = URL + "\" target=\"_top";
            }
            else
            {
                // No Reporter URL param replacements needed
                sRetUrl = URL + "\" target=\"_blank";
            }

            return sRetUrl;
        }

        /// <summary>
        /// Every page type is rendered by GenerateMobileHTMLCode. The switch reads
        /// m_eDashboardPageType, which the page methods set before calling here.
        /// </summary>
        private string GenerateHTMLCode(string sDashboardID, string sUID, string loginString, string sParameters, int refreshInterval)
        {
            string html;

            switch (m_eDashboardPageType)
            {
                case DashboardPageType.DSPType_WebAccess:
                    html = GenerateMobileHTMLCode(sDashboardID, sUID, loginString, sParameters, refreshInterval);
                    break;
                case DashboardPageType.DSPType_MobileDevice:
                    html = GenerateMobileHTMLCode(sDashboardID, sUID, loginString, sParameters, refreshInterval);
                    break;
                case DashboardPageType.DSPType_WindowsClient:
                    html = GenerateMobileHTMLCode(sDashboardID, sUID, loginString, sParameters, refreshInterval);
                    break;
                default:
                    html = GenerateMobileHTMLCode(sDashboardID, sUID, loginString, sParameters, refreshInterval);
                    break;
            }
            return html;
        }
        /// <summary>
        /// Takes dashboardid from the '&amp;'-separated name=value parameters when present, and
        /// otherwise uses sDashboardID. It asks the user's generator for that dashboard's panel
        /// HTML and puts it in place of [DASHBOARDPANEL] in the mobile page template. Without a
        /// generator, the placeholder becomes empty. Because names are compared in lower case,
        /// "userid=U1&amp;DashboardID=9" selects dashboard 9.
        /// </summary>
        private string GenerateMobileHTMLCode(string sDashboardID, string sUID, string loginString, string sParameters, int refreshInterval)
        {
            // dashboard param received from the URL
            string[] tempArray1 = sParameters.Split('&');

            // User ID of the logged-in user
            if (sUID == null)
            {
                sUID = ""; // try to use default user, later
            }

            string dashboardID = "";

            // iterate through params
            for (int i = 0; i < tempArray1.Length; i++)
            {
                // A pair is used only when it splits into exactly two parts, so a value containing
                // '=' is ignored.
                string[] tempArray2 = tempArray1[i].Split('=');

                if (tempArray2.Length == 2)
                {
                    switch (tempArray2[0].ToLower())
                    {
                        case "workspace": string workspace = tempArray2[1]; break;
                        case "userid": string userID = tempArray2[1]; break;
                        case "enc_password": string encPassword = tempArray2[1]; break;
                        case "dashboardid": dashboardID = tempArray2[1]; break;
                        default: break;
                    }
                }
            }
            // An absent dashboardid parameter falls back to the ID chosen by the page method.
            if (dashboardID.Length <= 0)
            {
                dashboardID = sDashboardID;
            }

            string sHtmlPage = Resource1.DashboardPageTemplate_MobileAccess;
            string sGenerateHtml = "";

            // read items from cache
            ImgGenerator generator = null;
            if (m_mapImgGenerators.ContainsKey(sUID))
            {
                generator = m_mapImgGenerators[sUID];
            }

            if (generator != null)
            {
                // The page type, refresh interval, login string and shared mode are passed through
                // to the generator.
                sGenerateHtml = generator.GenerateHTMLPage(dashboardID, m_eDashboardPageType, refreshInterval, loginString, mode);
            }

            // to help the Dashboard Design page
            string result = sHtmlPage.Replace("[DASHBOARDPANEL]", sGenerateHtml);

            return result;
        }

        /// <summary>
        /// Orders dashboard list entries by name using culture-sensitive string comparison.
        /// </summary>
        private int myCompair(KeyValuePair<string, string> pair1, KeyValuePair<string, string> pair2)
        {
            return pair1.Value.CompareTo(pair2.Value);
        }

        /// <summary>
        /// Sorts ascending by display order. Comparing explicitly avoids returning a long
        /// difference, which could overflow an int: 3000000000 and 0 differ by more than
        /// int.MaxValue.
        /// </summary>
        private int DisplayOrder_Compair(KeyValuePair<string, long> pair1, KeyValuePair<string, long> pair2)
        {
            if (pair1.Value < pair2.Value)
            {
                return -1;
            }
            else if (pair1.Value > pair2.Value)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        #endregion

    }
}
