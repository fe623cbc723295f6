/*
 * Builds the wireless portal home page and serves the web methods its script calls. Page_Load
 * checks access and loads localized labels through SetInterfaceStrings. It then blanks the labels
 * of sections the user may not read or that are switched off, picks icon sizes by device type and
 * fills qaList from the user's quick-access icon settings. The static web methods DoQuickSearch,
 * DoLogOut and QuickAccessSearch work only through HttpContext.Current.Session and the address
 * book master, since they run without a page instance. A separate caching path loads users,
 * groups, option lists and column setups into the session, guarded by session flags that later
 * calls check.
 */
using RenvaZa;
using Valraria.Data;
using Valraria.Wireless;
using Valraria.Web;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Configuration;
using System.Web.Services;
using System.Web.SessionState;
using System.Web.UI;

namespace Valraria.Wireless
{
    /// <summary>
    /// Summary description for TPortNav.
    /// </summary>
    public class TPortNav : MaxWirelessPage
    {
        /// <summary>
        /// Localized labels filled by SetInterfaceStrings; Page_Load later sets a section's label
        /// to an empty string when that section is not available to the user.
        /// </summary>
        protected string interfaceStringTitle = "";
        protected string interfaceStringQA = "";
        protected string interfaceStringABook = "";
        protected string interfaceStringOpps = "";
        protected string interfaceStringCSCases = "";
        protected string interfaceStringCal = "";
        protected string interfaceStringCLibrary = "";
        protected string interfaceStringDashboards = "";
        protected string interfaceStringPreferences = "";
        protected string interfaceStringHelp = "";
        protected string interfaceStringQuickSearch = "";
        protected string interfaceStringCreateShortcut = "";
        protected string interfaceStringSearchCoByName = "";
        protected string interfaceStringSearchPersonByLName = "";
        protected string interfaceStringLogout = "";
        protected string strErrorEmptySearchText = "";
        /// <summary>
        /// Target URLs built from strAppPath in Page_Load.
        /// </summary>
        protected string strCLibUrl = "";
        protected string strPrefUrl = "";
        protected string strHelpUrl = "";
        protected string strOutUrl = "";
        /// <summary>
        /// Icon paths: 72-pixel files by default, switched to 144- or 114-pixel files by device
        /// type in Page_Load.
        /// </summary>
        protected string strImgAB = "";
        protected string strImgOpp = "";
        protected string strImgCS = "";
        protected string strImgCal = "";
        protected string strImgCLib = "";
        protected string strImgDash = "";
        protected string strImgPref = "";
        protected string strImgHelp = "";
        /// <summary>
        /// Web method paths, wrapped in double-quote characters so they are already string literals
        /// when written out.
        /// </summary>
        protected string strPortNavUrl = "";
        protected string strLogoutUrl = "";
        protected string strCurrentDatabase = "";
        /// <summary>
        /// Quick-access items grouped by icon group number; SortedDictionary enumerates the groups
        /// in ascending number order.
        /// </summary>
        protected SortedDictionary<int, ArrayList> qaList = new SortedDictionary<int, ArrayList>();
        private StrResourceMgr m_StrMgr;
        /// <summary>
        /// Set from the "bypass" query value in Page_Load before CheckAccess runs.
        /// </summary>
        protected bool isByPassLogin = false;
        protected bool IsSAML2Login = false;
        /// <summary>
        /// Created by DoStartOptionListsThread and used by every ReadOptionList call, so it must be
        /// set before those calls.
        /// </summary>
        private OptionAccess m_OptionAccess = null;
        /// <summary>
        /// Loads every label from the session's string resource manager and then data-binds. The
        /// session must already hold "StringResourceManager", or the first GetString call throws.
        /// </summary>
        private void SetInterfaceStrings()
        {
            m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];

            // Example: if the home label is "Portal Home" and the address book is "Sales", the
            // title is "Portal Home [Sales]".
            interfaceStringTitle = m_StrMgr.GetString(-1, "GEN_TXT_PORTAL_HOME", true) + " [" + ValrariaSession.AbMaster.GetCurrentAddressBookName() + "]";
            interfaceStringQA = m_StrMgr.GetString(-1, "GEN_PORTAL_QUICK_ACCESS", true);
            interfaceStringABook = m_StrMgr.GetString(-1, "GEN_PORTAL_ABOOK", true);
            interfaceStringOpps = m_StrMgr.GetString(-1, "GEN_PORTAL_OPPS", true);
            interfaceStringCSCases = m_StrMgr.GetString(-1, "GEN_TXT_CASES", true);
            interfaceStringCal = m_StrMgr.GetString(-1, "GEN_TXT_CALENDAR", true);
            interfaceStringCLibrary = m_StrMgr.GetString(-1, "GEN_NAV_BAR_LABEL_COMPANY_LIB", true);
            interfaceStringDashboards = m_StrMgr.GetString(-1, "GEN_PORTAL_DASHBOARDS", true);
            interfaceStringPreferences = m_StrMgr.GetString(-1, "GEN_PORTAL_MAXMOBILE", true);
            interfaceStringHelp = m_StrMgr.GetString(-1, "GEN_TXT_HELP", true);
            interfaceStringLogout = m_StrMgr.GetString(-1, "GEN_PORTAL_LOGOUT", true);
            interfaceStringQuickSearch = m_StrMgr.GetString(-1, "GEN_QUICK_SEARCH_PLACEHOLDER", true);
            // Phones get their own placeholder, which replaces the one just read.
            if (!isTablet)
                interfaceStringQuickSearch = m_StrMgr.GetString(-1, "GEN_QUICK_SEARCH_PLACEHOLDER_FOR_PHONE", true);

            strErrorEmptySearchText = m_StrMgr.GetString(-1, "MSG_ERROR_SEARCH_EMPTY_FIELD", true);

            this.DataBind();
        }

        /// <summary>
        /// Runs setup in this order: customization switch, access check, labels, back-link reset,
        /// rights and dashboard checks, session cleanup, URLs and icons, then the quick-access
        /// list.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            Trace.IsEnabled = false;
            string cutomString = "";
            if (Request.QueryString["CustomStrings"] != null)
            {
                cutomString = Request.QueryString["CustomStrings"];
                // Turns customization off for "off" or "no" in any case, or for "0". For example,
                // "Off" matches but "false" does not, and any other value leaves the setting
                // unchanged.
                if (cutomString.ToUpper() == "OFF" || cutomString == "0" || cutomString.ToUpper() == "NO")
                {
                    Session["_CUSTOMIZATION_ON"] = false;
                    ValrariaSession.AbMaster.ClearCustomizationStrs(SessionManagement.LoginString(this));
                }
            }
            // Only "true", in any case, sets the flag; any other value or a missing parameter
            // leaves it false.
            if (Request.QueryString["bypass"] != null && Request.QueryString["bypass"].ToLower() == "true")
                isByPassLogin = true;
            SessionManagement.CheckAccess(this);

            SetInterfaceStrings();

            // Clears the stored back-link entry for each module's default page.
            BackLinkManagement.Clear(this, "blABDefaultPage");
            BackLinkManagement.Clear(this, "blOppDefaultPage");
            BackLinkManagement.Clear(this, "blCSCaseDefaultPage");
            BackLinkManagement.Clear(this, "blCalDefault");
            BackLinkManagement.Clear(this, "blCLibraryDefaultPage");
            BackLinkManagement.Clear(this, "blMaxMobileSyncDefaultPage");

            User user = SessionManagement.CurrentUser(this);
            string loginStr = SessionManagement.LoginString(this);

            // Each missing read right empties that section's label. For example, a user without
            // OpportunityRead gets an empty interfaceStringOpps.
            if (!user.Rights.AbEntryRead.Value)
                interfaceStringABook = "";
            if (!user.Rights.OpportunityRead.Value)
                interfaceStringOpps = "";
            if (!user.Rights.CustomerServiceRead.Value)
                interfaceStringCSCases = "";
            if (!user.Rights.CompanyLibraryRead.Value)
                interfaceStringCLibrary = "";
            
            // Initialize Dashboards enabled
            bool isDashboardsEnabled = SessionManagement.IsDashboardsSectionAvailable(this);
            // Dashboards stay enabled only if the session check allows them and, when a current
            // database name exists, the global setting for that database also does. With no
            // database name, the session check alone decides.
            var currentDbName = ValrariaSession.AbMaster.GetCurrentSqlDatabaseName();
            if (currentDbName != null)
            {
                if (isDashboardsEnabled)
                {
                    // GlobalAccess is created inside a pushed activation context that is popped
                    // straight after. The IsDashboardEnabled call runs once the previous context
                    // is back.
                    var previousContext = ValrariaSession.PushActivationContext();
                    var maxGlobalAccess = new GlobalAccess();
                    ValrariaSession.PopActivationContext(previousContext);
                    isDashboardsEnabled = maxGlobalAccess.IsDashboardEnabled(currentDbName);
                }
            }

            if (!isDashboardsEnabled)
                interfaceStringDashboards = "";

            // Resets the stored parent names used by the case and opportunity pages.
            Session["__cscase_parentname"] = "";
            Session["__opp_parentname"] = "";
            try
            {
                // Reading a missing key gives null, so ToString throws and the empty catch skips
                // the removal. When the key exists, it is removed.
                Session["__navpage_errormode"].ToString();
                Session.Remove("__navpage_errormode");
            }
            catch (Exception) { }

            strCLibUrl = strAppPath + "/Content/CompanyLibrary/TDefault.aspx";
            strPrefUrl = strAppPath + "//Content/Common/TPreferences.aspx";
            strHelpUrl = strAppPath + "/Help/wirelesshelp.htm";
            strOutUrl = strAppPath + "/Logout.aspx?logout=true";
            // Example: with strAppPath "/m", this holds /m/TPortNav.aspx/DoQuickSearch surrounded
            // by double-quote characters, which is the path of the DoQuickSearch web method below.
            strPortNavUrl = "\"" + strAppPath + "/TPortNav.aspx/DoQuickSearch\"";
            strLogoutUrl = "\"" + strAppPath + "/TPortNav.aspx/DoLogOut\"";

            // The device type stored in the session, or an empty string when none is stored.
            string mobileDevice = Session["__Max_Mobile_Device_Type__"] != null ? Session["__Max_Mobile_Device_Type__"].ToString() : "";
            strImgAB = "Content/ABook/Images/ico_AB_72.png";
            strImgOpp = "Content/ABook/Images/ico_Opp_72.png";
            strImgCS = "Content/ABook/Images/ico_Cscases_72.png";
            strImgCal = "Content/ABook/Images/ico_Calendar_72.png";
            strImgCLib = "Content/ABook/Images/ico_CLibrary_72.png";
            strImgDash = "Content/ABook/Images/ico_Dashboard_72.png";
            strImgPref = "Content/ABook/Images/ico_Preferences_72.png";
            strImgHelp = "Content/ABook/Images/ico_Help_72.png";
            // The comparison ignores case: "iPad3" picks the 144-pixel icons, "Tablet" the
            // 114-pixel ones, and anything else keeps the 72-pixel defaults.
            if (mobileDevice != null && mobileDevice.Length > 0 )
            {
                if (mobileDevice.ToLower() == "ipad3"){
                    strImgAB = "Content/ABook/Images/ico_AB_144.png";
                    strImgOpp = "Content/ABook/Images/ico_Opp_144.png";
                    strImgCS = "Content/ABook/Images/ico_Cscases_144.png";
                    strImgCal = "Content/ABook/Images/ico_Calendar_144.png";
                    strImgCLib = "Content/ABook/Images/ico_CLibrary_144.png";
                    strImgDash = "Content/ABook/Images/ico_Dashboard_144.png";
                    strImgPref = "Content/ABook/Images/ico_Preferences_144.png";
                    strImgHelp = "Content/ABook/Images/ico_Help_144.png";
                }
                else if (mobileDevice.ToLower() == "tablet"){
                    strImgAB = "Content/ABook/Images/ico_AB_114.png";
                    strImgOpp = "Content/ABook/Images/ico_Opp_114.png";
                    strImgCS = "Content/ABook/Images/ico_Cscases_114.png";
                    strImgCal = "Content/ABook/Images/ico_Calendar_114.png";
                    strImgCLib = "Content/ABook/Images/ico_CLibrary_114.png";
                    strImgDash = "Content/ABook/Images/ico_Dashboard_114.png";
                    strImgPref = "Content/ABook/Images/ico_Preferences_114.png";
                    strImgHelp = "Content/ABook/Images/ico_Help_114.png";
                }
            }

            // Team edition empties the Cases label whatever the user's rights.
            if (Valraria.Portal.Shared.Editions.IsTeamEdtion()) interfaceStringCSCases = "";

            // Runs last and refills qaList from the database on every load.
            GetQuickAccessList();
        }

        /// <summary>
        /// Starts each cache load whose done flag is missing from the session: users and option
        /// lists on background threads, and column setups on the current thread.
        /// </summary>
        private void CacheStuff()
        {
            if (Session["portalnavcachingisdone"] == null)
            {
                // Start a new thread that will fetch the users/groups from the database and cache them in the session
                StartCachingThread(new System.Threading.ThreadStart(DoStartUsersThread));
            }
            if (Session["portalnavoptionlistscachingisdone"] == null)
            {
                // Start a new thread that will fetch the optionlists from the database and cache them in the session
                StartCachingThread(new System.Threading.ThreadStart(DoStartOptionListsThread));
            }


            if (Session["portalnavcolSetupscachingisdone"] == null)
            {
                // Fetch the column setups from the database and cache them in the session
                DoStartColumnSetupsThread();
            }
        }

        /// <summary>
        /// The thread is marked as background, so it does not keep the process alive; it is started
        /// and never waited on.
        /// </summary>
        private void StartCachingThread(System.Threading.ThreadStart CachingThreadStart)
        {
            System.Threading.Thread newThread = new System.Threading.Thread(CachingThreadStart);
            newThread.IsBackground = true;
            newThread.Start();
        }

        /// <summary>
        /// Returns without setting the flag when there is no address book master, so a later
        /// CacheStuff call tries again.
        /// </summary>
        private void DoStartUsersThread()
        {
            // Read users and groups that we will need on the contacts, opportunities and companies pages
            AddressBookMaster ABMaster = ValrariaSession.AbMaster;
            string loginStr = SessionManagement.LoginString(this);

            if (ABMaster == null) return;

            // Users read done
            Session["portalnavcachingisdone"] = true;

            // The done flag is set before this fetch, so a CacheStuff call made while it runs does
            // not start a second users thread.
            MaxData.GetUsersAndGroupsHashForGrids(this, ABMaster.CreateColumnSetupAccess(loginStr));
        }


        /// <summary>
        /// Runs on the calling thread when CacheStuff invokes it, and sets its flag before the
        /// three key lookups.
        /// </summary>
        private void DoStartColumnSetupsThread()
        {
            AddressBookMaster ABMaster = ValrariaSession.AbMaster;

            if (ABMaster == null) return;

            // Column setups read done
            Session["portalnavcolSetupscachingisdone"] = true;
            SessionManagement.GetAbEntryColumnSetupKey(this);
            SessionManagement.GetCSCaseColumnSetupKey(this);
            SessionManagement.GetOpportunityColumnSetupKey(this);
        }

        /// <summary>
        /// Creates m_OptionAccess first, because every ReadOptionList call passes it on. The done
        /// flag is set only after all the lists have been read.
        /// </summary>
        private void DoStartOptionListsThread()
        {
            AddressBookMaster ABMaster = ValrariaSession.AbMaster;
            string loginStr = SessionManagement.LoginString(this);

            // With no master, nothing is read and no flag is set.
            if (ABMaster == null) return;


            m_OptionAccess = ABMaster.CreateOptionAccess(loginStr);

            // Contact
            Contact contact = new Contact();
            // Each call reads the option list tied to one field of a new, empty business object.
            ReadOptionList(contact.MrMs);
            ReadOptionList(contact.Position);

            // Company
            Company account = new Company();
            ReadOptionList(account.Owner);
            ReadOptionList(account.ReadAccess);
            ReadOptionList(account.AccountManager);
            ReadOptionList(account.Department);
            ReadOptionList(account.Division);
            ReadOptionList(account.CurrentAddress.City);
            ReadOptionList(account.CurrentAddress.StateProvince);
            ReadOptionList(account.CurrentAddress.Country);
            ReadOptionList(account.Phone1Description);
            ReadOptionList(account.Phone2Description);
            ReadOptionList(account.Phone3Description);
            ReadOptionList(account.Phone4Description);
            ReadOptionList(account.EmailAddress1Description);
            ReadOptionList(account.EmailAddress2Description);
            ReadOptionList(account.EmailAddress3Description);


            Note note = new Note();
            ReadOptionList(note.Category);
            ReadOptionList(note.Owner);
            ReadOptionList(note.ReadAccess);
            ReadOptionList(note.Type);
            ReadOptionList(note.Category);

            Opportunity opportunity = new Opportunity();
            ReadOptionList(opportunity.RevenueCurrencyKey);

            Appointment appointment = new Appointment();
            ReadOptionList(appointment.Priority);

            // Optionlist read done
            Session["portalnavoptionlistscachingisdone"] = true;
        }

        /// <summary>
        /// Passes this page and m_OptionAccess to MaxData.ReadOptionList, so
        /// DoStartOptionListsThread must have set m_OptionAccess first.
        /// </summary>
        private void ReadOptionList(MxField field)
        {
            MaxData.ReadOptionList(this, m_OptionAccess, field);
        }


        /// <summary>
        /// Groups the user's quick-access icons by IconGroupNumber into qaList, skipping those
        /// whose module is "cam". Example: icons A (group 2), B (group 1) and C (group 2) give
        /// qaList {1: [B], 2: [A, C]}, with each list in read order.
        /// </summary>
        private void GetQuickAccessList()
        {
            ValrariaDataAccess mda = new ValrariaDataAccess();

            //  Read list data from the DB
            QuickAccessIconConfig qaIconConfig = new QuickAccessIconConfig(mda, CurrentUser);
            // The icon settings are read for CurrentUser through a new data access object on each
            // call.
            List<QuickAccessIconConfig.QuickAccessIconInfo> numIconList = qaIconConfig.GetQAIconList();
            foreach (QuickAccessIconConfig.QuickAccessIconInfo icon in numIconList)
            {
                if (icon.IconModule != "cam")
                {
                    // A "+" in the search key is replaced by "&plus;" before URL-encoding, so it
                    // is not taken for a space when decoded.
                    QuichAccessItem qaitem = new QuichAccessItem(icon.IconImage, Server.HtmlEncode(icon.IconLabel), icon.IconModule, Server.UrlEncode(icon.IconSearchKey.Replace("+", "&plus;")));
                    // Three cases: an existing non-null list gets the item appended, a key holding
                    // null gets a new one-item list, and a new key is added with a one-item list.
                    if (qaList.ContainsKey(icon.IconGroupNumber))
                    {
                        if (qaList[icon.IconGroupNumber] != null)
                        {
                            //  add it to the list.
                            ArrayList curList = qaList[icon.IconGroupNumber];
                            curList.Add(qaitem);
                        }
                        else
                        {
                            //  add it to the list.
                            ArrayList curList = new ArrayList();
                            curList.Add(qaitem);
                            qaList[icon.IconGroupNumber] = curList;
                        }
                    }
                    else
                    {
                        ArrayList curList = new ArrayList();
                        curList.Add(qaitem);
                        qaList.Add(icon.IconGroupNumber, curList);
                    }
                }
            }
        }

        /// <summary>
        /// Turns a keyword into an address-book search string. It returns "" with nothing stored
        /// when that string is empty, and null when the session has no address book master.
        /// </summary>
        [WebMethod]
        public static string DoQuickSearch(string keyword)
        {
            string res = MaxData.getABQuickSearchStr(keyword);

            if (res.Length == 0) return "";

            HttpSessionState session = HttpContext.Current.Session;
            if (ValrariaSession.AbMaster == null) return null;

            if (res.CompareTo(string.Empty) != 0)
            {
                // Stores the search string and drops any stored contact search, then returns "".
                session.Add("__ab_srchstr", res);
                session.Remove("__ab_contactsearch");
                return "";
            }
            return null;
        }

        /// <summary>
        /// Records the sign-out, clears and abandons the session and blanks the session cookie.
        /// This happens only when the address book master, the session user "__cu" and
        /// "loginString" are all present; otherwise only the SAML cookie step can run.
        /// </summary>
        [WebMethod]
        public static string DoLogOut()
        {
            AddressBookMaster ABMaster = ValrariaSession.AbMaster;

            HttpSessionState session = HttpContext.Current.Session;
            User theLoginUser = session["__cu"] as User;
            string loginString = (string)session["loginString"];
            // Read before the session is cleared, so the SAML choice is still known after the
            // logout.
            bool isSamlLogin = ((string)session["__SAMLLogin"] == "true") ? true : false;

            if (ABMaster != null && theLoginUser != null && loginString != null)
            {
                // Log out the logged in user
                ABMaster.LogUserSignOut(theLoginUser.Key,
                    "MA_WIRELESS",
                    Utilities.BrowserName(HttpContext.Current.Request),
                    session.SessionID,
                    loginString);

                session["__UserAlreadyLogoutKey__"] = true;
                // Clear the session state
                session.Clear();
                session.Abandon();

                // Remove the session cookie so that it is not reused upon next login
                SessionStateSection sessionConfig = (SessionStateSection)System.Configuration.ConfigurationManager.GetSection("system.web/sessionState");
                string cookieName = sessionConfig.CookieName;

                HttpContext.Current.Response.Cookies.Add(new HttpCookie(cookieName, ""));
                CookieScope.SetCookieDomainSecurity(HttpContext.Current, cookieName);
            }

            // If it's a SAML2 Login, remember it so that the SAML login can be offered again
            if (isSamlLogin)
            {
                SaveACookie("MaxSAML2Login", "true");
            }

            return "";
        }

        /// <summary>
        /// Writes an HttpOnly cookie for path "/" that expires ten years from today, for example
        /// MaxSAML2Login=true, then applies CookieScope's domain and security settings.
        /// </summary>
        private static void SaveACookie(string cookieName, string cookieValue)
        {
            HttpCookie maxCookie = new HttpCookie(cookieName, cookieValue);
            maxCookie.Expires = DateTime.Today.AddYears(10);
            maxCookie.Path = "/";
            maxCookie.HttpOnly = true;
            HttpContext.Current.Response.Cookies.Add(maxCookie);
            CookieScope.SetCookieDomainSecurity(HttpContext.Current, cookieName);
        }

        /// <summary>
        /// URL-decodes qaKey and splits it on '|'; the key needs at least two parts, part 0 an id
        /// and part 1 the kind. "12|SavedSearch" finds search catalog 12 and returns "PROMPT" plus
        /// the catalog key if the catalog needs prompted values, otherwise "SAVEDSEARCH" plus its
        /// id. "7|FavoriteList" returns "FAVLIST" plus the id of the first list with type id 7. A
        /// missing record returns a localized message, other kinds return "", and a missing address
        /// book master returns null.
        /// </summary>
        [WebMethod]
        public static string QuickAccessSearch(string qaKey, string module)
        {
            string redirectedUrl = "";

            AddressBookMaster ABMaster = ValrariaSession.AbMaster;
            if (ABMaster == null) return null;

            HttpSessionState session = HttpContext.Current.Session;
            string loginStr = (string)session["loginString"];
            User loginUser = session["__cu"] as User;
            StrResourceMgr resourceMgr = (StrResourceMgr)session["StringResourceManager"];

            string[] qaInfo = HttpUtility.UrlDecode(qaKey).Split(new char[] { '|' });

            if (qaInfo[1] == "SavedSearch")
            {
                SearchCatalogAccess sa = ABMaster.CreateSearchCatalogAccess(loginStr);
                SearchCatalogList scList = sa.ReadList(Search.EQ("SEARCHCATALOGID", qaInfo[0]));

                SearchCatalog sc = null;
                if (scList.Count > 0)
                {
                    sc = scList[0];
                    if (MaxData.DoesSearchCatalogNeedPromptForValues(sc))
                    {
                        redirectedUrl = "PROMPT" + sc.Key;
                    }
                    else
                        redirectedUrl = "SAVEDSEARCH" + sc.SearchCatalogId;
                }
                else
                {
                    redirectedUrl = resourceMgr.GetString(-1, "MSG_QA_SEARCH_CATALOG_DELETED", true);
                }
            }
            else if (qaInfo[1] == "FavoriteList")
            {

                FavoriteListAccess fa = ABMaster.CreateFavoriteListAccess(loginStr);
                FavoriteListList favList = fa.ReadList(Search.EQ("TYPEID", qaInfo[0]));

                if (favList.Count == 0)
                {
                    redirectedUrl = resourceMgr.GetString(-1, "MSG_QA_FAV_LIST_DELETED", true);
                }
                else
                    redirectedUrl = "FAVLIST" + favList[0].FavoriteListId;
            }

            return redirectedUrl;
        }

        /// <summary>
        /// Maps "ab", "cs", "opp" and "cam", in any case, to the Key of a new object of the
        /// matching type; any other value falls back to AbEntry.
        /// </summary>
        private static string GetModuleForObjectKey(string sModule)
        {
            switch (sModule.ToLower())
            {
                case "ab":
                    return new AbEntry().Key;
                case "cs":
                    return new CSCase().Key;
                case "opp":
                    return new Opportunity().Key;
                case "cam":
                    return new Campaign().Key;
                default :
                    return new AbEntry().Key;
            }
        }

        /// <summary>
        /// InitializeComponent runs before base.OnInit.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }       
    }

    /// <summary>
    /// Holds one quick-access entry as built in GetQuickAccessList: icon image, HTML-encoded label,
    /// module and URL-encoded search key.
    /// </summary>
    public class QuichAccessItem
    {
        public string Icon="";
        public string LabelTxt="";
        public string Module="";
        public string QAKey="";
        

        public QuichAccessItem(string icon,string label, string module, string qaKey)
        {
            Icon = icon;
            LabelTxt = label;
            Module = module;
            QAKey = qaKey;
        }
    }
}
