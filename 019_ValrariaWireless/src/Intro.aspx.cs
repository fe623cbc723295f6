/*
 * Signs a mobile user in from an encrypted query parameter and then deep-links into a content
 * page. Page_Load reads the query values, treating any missing one as empty. Unless au is PERSIST,
 * it decrypts au, splits it with GetAuthenticationComponents into an address book key, login ID
 * and password, and passes them to Login. Login fills the session with the address book master,
 * login string, user and string manager that later pages and Global.Session_End read. The se value
 * then picks the target page. Login records a specific ErrorMessage before rethrowing so
 * Page_Load's catch shows that text rather than the raw exception message.
 */
namespace Valraria.Wireless
{
	using System;
	using System.Configuration;
	using System.ComponentModel;
	using System.Data;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.MobileControls;
	using Data = Valraria.Data;
	using Portal = Valraria.Portal;
	using BrileDor;

	/// <summary>
	/// Summary description for Intro.
	/// </summary>
	public class Intro : System.Web.UI.MobileControls.MobilePage
	{
		protected System.Web.UI.MobileControls.Form Form1;
		protected System.Web.UI.MobileControls.DeviceSpecific iPhone;
		protected System.Web.UI.MobileControls.Label ErrorMessageLine;
		protected System.Web.UI.MobileControls.Command btnPWChange;
		/// <summary>
		/// Token returned by the address book master at login. It is stored in the session as
		/// loginString.
		/// </summary>
		private string LoginString;
		/// <summary>
		/// User-facing outcome shown in ErrorMessageLine. It is set to the success text before
		/// Login and replaced by Login's catch blocks with a specific failure message.
		/// </summary>
		private string ErrorMessage;
		private RenvaZa.StrResourceMgr m_StrMgr;
		protected string interfaceStringPageCaption = "";
		protected string interfaceStringLoginTo = "";
		protected string interfaceStringUserID = "";
		protected string interfaceStringPswd = "";
		protected string interfaceStringEnter = "";
		protected string interfaceStringPswdResetRequired = "";
		protected string interfaceStringResetPswd = "";
		protected string interfaceStringNewPswd = "";
		protected string interfaceStringNewPswdConfirm = "";
		protected string interfaceStringPswdSave = "";
		protected string interfaceStringPswdCancel = "";


		private void SetInterfaceStrings()
		{
			this.interfaceStringPageCaption = Resources.Wireless.GEN_LOGIN_PAGE_CAPTION;
			this.interfaceStringLoginTo = Resources.Wireless.GEN_LOGIN_TO;
			this.interfaceStringUserID = Resources.Wireless.GEN_LOGIN_USER_ID;
			this.interfaceStringPswd = Resources.Wireless.GEN_LOGIN_PSWD;
			this.interfaceStringEnter = Resources.Wireless.GEN_LOGIN_ENTER;
			this.interfaceStringPswdResetRequired = Resources.Wireless.MSG_LOGIN_RESET_PSWD;
			// Both the reset-required and the reset prompt use the same resource string.
			this.interfaceStringResetPswd = Resources.Wireless.MSG_LOGIN_RESET_PSWD;
			this.interfaceStringNewPswd = Resources.Wireless.GEN_LOGIN_NEW_PSWD;
			this.interfaceStringNewPswdConfirm = Resources.Wireless.GEN_LOGIN_NEW_PSWD_CONFIRM;
			this.interfaceStringPswdSave = Resources.Wireless.GEN_LOGIN_NEW_PSWD_SAVE;
			this.interfaceStringPswdCancel = Resources.Wireless.GEN_LOGIN_NEW_PSWD_CANCEL;
			this.DataBind();
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			// register any registration-free COM components
			Session["_Reg_Free_COM_Manifiest_File_"] = this.Server.MapPath("~/bin/Wireless.dll.manifest");
			
			try
			{
				SetInterfaceStrings();

				// Make sure we're enabled for wireless access
				try
				{
					// A failed check redirects to Default.aspx instead of letting the exception
					// reach the outer catch.
					SessionManagement.CheckEnabled();
				}
				catch
				{
					Redirection.MobileRedirect(this, "Default.aspx");
				}

                string q = "";
                string au  = "";
                string ss = "";
                string id = "";
                string da = "";
                string cv = "";
                string mobDash = "";

				try
				{
					// A missing key makes the indexer return null, so ToString throws and the
					// catch supplies an empty string. Each parameter below uses the same pattern.
					au = this.Request.QueryString["au"].ToString();
				}
				catch
				{
					au = "";
				}

                try
				{
					// The section selector is lowercased, so "NAV" and "nav" choose the same
					// branch.
					q = this.Request.QueryString["se"].ToString().ToLower();
				}
				catch
				{
					q = "";
				}

				try
				{
					string did = this.Request.QueryString["did"].ToString().ToLower();
				}
				catch
				{
				}
                try
                {
                    da = this.Request.QueryString["da"].ToString();
                }
                catch
                {
                    da = "";
                }
                try
                {
                    cv = this.Request.QueryString["cv"].ToString().ToLower();
                }
                catch
                {
                    cv = "";
                }
				try
				{
					ss = this.Request.QueryString["ss"].ToString();
				}
				catch
				{
					ss = "";
				}
				try
				{
					id = this.Request.QueryString["id"].ToString();
				}
				catch
				{
					id = "";
				}
				try
				{
					mobDash = this.Request.QueryString["MobileDashboard"].ToString();
				}
				catch
				{
					mobDash = "";
				}
                string sAuthentic, sUserId, sPassword;

                // Any value other than PERSIST, compared case-insensitively, is treated as
                // encrypted credentials. An empty au also takes this path.
                if (au.ToUpper().CompareTo("PERSIST") != 0)
                {
                    au = Encryptor.Decrypt(au);
                    sAuthentic = "";
                    sUserId = "";
                    sPassword = "";
                    // sAuthentic stays empty when no address book name matches. It is checked
                    // first so that case raises the address book exception rather than the login
                    // one.
                    this.GetAuthenticationComponents(au, ref sAuthentic, ref sUserId, ref sPassword);
                    if (sAuthentic.Length == 0)
                    {
                        throw new Data.MxLoginABException();
                    }
                    if (sUserId.Length == 0 || sPassword.Length == 0)
                    {
                        throw new Data.MxLoginException();
                    }
                    // Set before Login so that, if Login fails without recording its own message,
                    // the outer catch sees the success text and swaps in the exception message.
                    this.ErrorMessage = global::Resources.Wireless.MSG_LOGIN_SUCCESS;
                    this.Login(sAuthentic, sUserId, sPassword);
                }

				// Determine what device is being used
				System.Web.Mobile.MobileCapabilities browserCaps = (System.Web.Mobile.MobileCapabilities)Request.Browser;
                // Unknown browsers are grouped with BlackBerry. Both flags are stored as the
                // strings "True" or "False".
                bool lIsBlackBerryOrUnkownBrowser = browserCaps.Browser.ToUpper().Contains("UNKNOWN") || browserCaps.Browser.ToUpper().Contains("BLACKBERRY");
				string sUserAgent = System.Web.HttpContext.Current.Request.UserAgent.ToUpper();
				bool lIsBlackBerry9530 = sUserAgent.ToUpper().Contains("BLACKBERRY9530");

				this.Session["__IsBB__"] = lIsBlackBerryOrUnkownBrowser.ToString();
				this.Session["__IsBB9530__"] = lIsBlackBerry9530.ToString();

                string path = Valraria.Wireless.Redirection.MobileApplicationPath(this.Request);

				if (mobDash.CompareTo("yes") == 0)
				{
					Redirection.MobileRedirect(this, "Content/Dashboards/TDefault.aspx");
				}
                // Replaces a dashboard catalog token in the search string with that catalog's full
                // saved search. For ss "a=1,_max_dashboard_clickthrough_Catalog_42,b=2", the tail
                // starts at the token. The comma cuts catalogId to
                // "_max_dashboard_clickthrough_Catalog_42", startString becomes "42", and that
                // token in ss is replaced by ReadFullSearchString("42").
                if (ss != null && ss.Length > 0 && ss.IndexOf("_max_dashboard_clickthrough_Catalog_") != -1)
                {
                    Valraria.Wireless.ValrariaDataAccess mda = new Valraria.Wireless.ValrariaDataAccess();
                    string startString = ss.Substring(ss.IndexOf("_max_dashboard_clickthrough_Catalog_"));
                    string catalogId = startString;
                    if (startString.IndexOf(",") != -1)
                    {
                        catalogId = startString.Substring(0, startString.IndexOf(","));
                        startString = catalogId.Replace("_max_dashboard_clickthrough_Catalog_", "");
                    }
                    else
                    {
                        // Without a following comma the token runs to the end of ss, so catalogId
                        // is the whole tail.
                        startString = startString.Replace("_max_dashboard_clickthrough_Catalog_", "");
                    }
                    
                    string searchString = mda.SearchCatalogAccess.ReadFullSearchString(startString);
                    ss = ss.Replace(catalogId, searchString);
                }
				if (q.CompareTo("nav") == 0)
				{
					Redirection.MobileRedirect(this, "/TPortNav.aspx");
				}//end if q = nav
				else if (q.CompareTo("cal") == 0)
				{
                    if (cv.Length != 0)
                    {
                        // Any value other than weekly selects the daily view.
                        string strcalendarDisplay = cv == "weekly" ? "ViewWeekly" : "ViewDaily";
                        this.Session["__config_calendarview"] = strcalendarDisplay;

                        string day = "";
                        string month = "";
                        string year = "";
                        string carry = "false";
                        // A "carry" marker anywhere in da sets the cf flag and is then stripped
                        // before parsing.
                        if (-1 < da.IndexOf("carry"))
                        {
                            carry = "true";
                        }
                        try
                        {
                            da = da.Replace("carry", "");
                            // Expects at least eight digits as year, month and day, inserting
                            // dashes at offsets 4 and 6. A shorter or unparsable value throws,
                            // empties all three parts and skips the redirect.
                            da = da.Substring(0, 4) + "-" + da.Substring(4, 2) + "-" + da.Substring(6, 2);
                            DateTime d = DateTime.Parse(da);
                            day = d.Day.ToString();
                            month = d.Month.ToString();
                            year = d.Year.ToString();
                        }
                        catch (Exception) 
                        {
                            day = "";
                            month = "";
                            year = "";
                        }
                        if (0 < day.Length && 0 < month.Length && 0 < year.Length && 0 < carry.Length)
                        {
                            Redirection.MobileRedirect(this, String.Format("Content/Calendar/TDefault.aspx?d={0}&m={1}&y={2}&cf={3}", day, month, year, carry));
                        }
                    }
				}
				else if (q.CompareTo("abe") == 0)
				{
					// Check for id - should be in the format: 'cid|cont' where
					// cid = AddressBookClientId
					// cont = ContactNumber
					Data.AbEntryAccess abEntryAccess = Valraria.Web.ValrariaSession.AbMaster.CreateAbEntryAccess(this.Session["loginString"].ToString());
					string[] ids = id.Split("|".ToCharArray());
					// Only an id with exactly one pipe is used. Other shapes leave the page
					// without a redirect.
					if (ids.Length == 2)
					{
						string cid = ids[0].ToString();
						string cont = ids[1].ToString();
						Data.AbEntryList abEList = abEntryAccess.ReadList(Data.MxSearchString.MakeAND(
							Data.MxSearchString.MakeEQ("ClientId", cid), Data.MxSearchString.MakeEQ("ContactNumber", cont)));
						// When several entries match, the first one's key is used. With no match,
						// no redirect happens.
						if (0 < abEList.Count)
						{
							string abEntryUrl = "/Content/ABook/TDetails.aspx?key=" + this.Server.UrlEncode(abEList[0].Key);
							Redirection.MobileRedirect(this, abEntryUrl);
						}
					}
				}
				else if (q.CompareTo("abs") == 0)
				{
					if (ss.Length != 0)
					{
						// Clears the previous contact search state so the results page runs the
						// new search string.
						this.Session["__ab_srchshph"] = false;
						this.Session["__ab_srchstr"] = ss;
						this.Session.Remove("__ab_contactsearch");
                        string sDeviceType = Convert.ToString(this.Session["__Max_Mobile_Device_Type__"]);
                        if (sDeviceType != null && sDeviceType.Length > 0)
                        {
                            // ipad3 and tablet, in any case, get the table layout. Every other or
                            // missing device type gets the list.
                            if (sDeviceType.ToLower() == "ipad3" || sDeviceType.ToLower() == "tablet")
                            {
                                Redirection.MobileRedirect(this, "Content/ABook/TSearchResultsTable.aspx");
                            }
                            else
                            {
                                Redirection.MobileRedirect(this, "Content/ABook/TSearchResults.aspx");
                            }
                        }
                        else
                        {
                            Redirection.MobileRedirect(this, "Content/ABook/TSearchResults.aspx");
                        }
					}
				}
				else if (q.CompareTo("ops") == 0)
				{
					if (ss.Length != 0)
					{
						// Stores the search for the opportunities results page, which uses the
						// same device-based choice of layout as the address book branch.
						this.Session["__opp_srchstr"] = ss;
                        string sDeviceType = Convert.ToString(this.Session["__Max_Mobile_Device_Type__"]);
                        if (sDeviceType != null && sDeviceType.Length > 0)
                        {
                            if (sDeviceType.ToLower() == "ipad3" || sDeviceType.ToLower() == "tablet")
                            {
                                Redirection.MobileRedirect(this, "Content/Opportunities/TSearchResultsTable.aspx");
                            }
                            else
                            {
                                Redirection.MobileRedirect(this, "Content/Opportunities/TSearchResults.aspx");
                            }
                        }
                        else
                        {
                            Redirection.MobileRedirect(this, "Content/Opportunities/TSearchResults.aspx");
                        }
					}
				}
				else if (q.CompareTo("cas") == 0)
				{
					if (ss.Length != 0)
					{
						// Stores the search for the case results page, which uses the same
						// device-based choice of layout.
						this.Session["__cscase_srchstr"] = ss;
                        string sDeviceType = Convert.ToString(this.Session["__Max_Mobile_Device_Type__"]);
                        if (sDeviceType != null && sDeviceType.Length > 0)
                        {
                            if (sDeviceType.ToLower() == "ipad3" || sDeviceType.ToLower() == "tablet")
                            {
                                Redirection.MobileRedirect(this, "Content/CSCases/TSearchResultsTable.aspx");
                            }
                            else
                            {
                                Redirection.MobileRedirect(this, "Content/CSCases/TSearchResults.aspx");
                            }
                        }
                        else
                        {
                            Redirection.MobileRedirect(this, "Content/CSCases/TSearchResults.aspx");
                        }
					}
				}
                else if (q.CompareTo("cl") == 0)
                {
                    Redirection.MobileRedirect(this, "Content/CompanyLibrary/TDefault.aspx");
                }
			}
			catch (Exception eee)
			{
				// Keeps a message that Login already recorded. Only an empty message or the
				// success text is replaced by the exception's own message.
				if (String.IsNullOrEmpty(this.ErrorMessage) || this.ErrorMessage == global::Resources.Wireless.MSG_LOGIN_SUCCESS)
				{
					this.ErrorMessage = eee.Message;
				}

			}//end try-catch

			this.ErrorMessageLine.Text = this.ErrorMessage;

			// Reached when nothing set a message, for example when au is PERSIST and no branch
			// redirected.
			if (this.ErrorMessageLine.Text.Length == 0)
			{
				this.ErrorMessageLine.Text = "Cannot process the request.";
			}

		}//end Page_Load


        /// <summary>
        /// Non-empty pipe-separated pieces fill the fields in turn: address book name, login ID,
        /// then password, with each further piece overwriting the password. For "demo||alice|pw",
        /// the empty piece is skipped, giving DEMO, alice and pw. abKey is then taken from the
        /// address book whose name matches DEMO regardless of case. With no match, the caller's
        /// value is left unchanged.
        /// </summary>
        private void GetAuthenticationComponents(string s, ref string abKey, ref string loginId, ref string password)
        {
            string[] splittedS = s.Split("|".ToCharArray());
            string desiredAbbrName = "";
            string partialLoginId = "";
            string partialPswd = "";
            foreach (string s0 in splittedS)
            {
                if (0 < s0.Length)
                {
                    if (0 < desiredAbbrName.Length && 0 < partialLoginId.Length)
                    {
                        partialPswd = s0;
                    }
                    else if (0 < desiredAbbrName.Length)
                    {
                        partialLoginId = s0;
                    }
                    else
                    {
                        desiredAbbrName = s0.ToUpperInvariant();
                    }
                }
            }
            loginId = partialLoginId;
            password = partialPswd;

            {
                // Only the GlobalAccess construction runs inside the pushed activation context;
                // the context is popped before the list is read.
                IntPtr a = Web.ValrariaSession.PushActivationContext();
                {
                Data.GlobalAccess ga = new Data.GlobalAccess();
                Web.ValrariaSession.PopActivationContext(a);

                {
                    Data.AddressBookList list = ga.ReadAddressBookList(desiredAbbrName);
                    foreach (Data.AddressBook ab in list)
                    {
                        // Both sides are uppercased with the invariant culture, so the comparison
                        // ignores case without depending on the thread culture set per request.
                        if (ab.Name.Value.ToUpperInvariant().CompareTo(desiredAbbrName) == 0)
                        {
                            abKey = ab.Key;
                            break;
                        }
                    }
                }
                }
            }
        }


        /// <summary>
        /// Creates the address book master, logs the user in and fills the session keys that other
        /// pages read. Every catch records a user-facing ErrorMessage and rethrows, so the filter
        /// threshold at the end is stored only after a successful login.
        /// </summary>
        private void Login(string abKey, string loginId, string password)
        {
            Data.AddressBookMaster abMaster;
            try
            {
                IntPtr a = Web.ValrariaSession.PushActivationContext();
                abMaster = new Data.AddressBookMaster(abKey);
                Web.ValrariaSession.PopActivationContext(a);
                this.LoginString = "";
                // Stored before the login attempt, so the master stays in the session even when
                // the credentials are rejected.
                Web.ValrariaSession.AbMaster = abMaster;
            }
            catch (Exception e)
            {
                this.ErrorMessage = Resources.Wireless.MSG_LOGIN_CANT_GET_AB_MASTER;
                throw e;
            }
            try
            {
                // Address books that require authentication go through LoginAuthSetup, and all
                // others go through LoginWireless. Both return the login string used by every
                // later data access.
                if (abMaster.GetCurrentRequiresAuthentication())
                {
                    this.LoginString = abMaster.LoginAuthSetup(loginId, password);
                }
                else
                {
                    this.LoginString = abMaster.LoginWireless(loginId, password);
                }
                string forceABParameterInURL = ConfigurationManager.AppSettings["ForceABParameterInURL"];
                // Only the exact value "true" turns this on. The cookie records the SQL database
                // name of the address book.
                if (forceABParameterInURL == "true")
                {
                    SaveACookie("lastForcedDB", abMaster.GetCurrentSqlDatabaseName());
                }
                Data.UserAccess da = abMaster.CreateUserAccess(this.LoginString);
                Data.User user = da.ReadLoggedInUser();
                this.Session.Add("CurrentAddressBookKey", abKey);
                this.Session.Add("loginString", this.LoginString);
                // __cu and loginString are also what Global.Session_End reads to log the session
                // out.
                this.Session.Add("__cu", user);
                Portal.Shared.TimeZoneHelper.InitializeTimeZoneHelper(user.Key, da, 0);

                this.m_StrMgr = new RenvaZa.StrResourceMgr(RenvaZa.CustomizationModuleType.Wireless, Resources.PortalShared.ResourceManager, Resources.Wireless.ResourceManager, this.Context);
                this.m_StrMgr.InitAddressBookCustomizedStrings(abMaster, this.LoginString);
                // Replaces the manager created in Global.Session_Start with one that also carries
                // the address book's customized strings.
                this.Session.Add("StringResourceManager", this.m_StrMgr);

                // Strings for icon alt-text
                this.Session.Add("__customStringBackAltText", m_StrMgr.GetString(-1, "GEN_TXT_BACK", true));
                this.Session.Add("__customStringPortalHomeAltText", m_StrMgr.GetString(-1, "GEN_TXT_PORTAL_HOME", true));
                this.Session.Add("__customStringABookAltText", this.m_StrMgr.GetString(-1, "GEN_TXT_ADDR_BOOK", true));
                this.Session.Add("__customOppAltText", this.m_StrMgr.GetString(-1, "GEN_TXT_OPPS", true));
                this.Session.Add("__customCSCasesAltText", this.m_StrMgr.GetString(-1, "GEN_TXT_CSCASES", true));
                this.Session.Add("__customStringCalAltText", this.m_StrMgr.GetString(-1, "GEN_TXT_CALENDAR", true));
                this.Session.Add("__customCLibraryAltText", this.m_StrMgr.GetString(-1, "GEN_TXT_CLIBRARY", true));
                this.Session.Add("__customDashboardsAltText", this.m_StrMgr.GetString(-1, "GEN_TXT_DASHBOARDS", true));
            }
            catch (Data.MxDbServerRunningException e)
            {
                this.ErrorMessage = Resources.Wireless.MSG_LOGIN_DB_UNAVAILABLE;
                throw e;
            }
            catch (Data.MxDbPasswordPolicyException)
            {
				this.ErrorMessage = "The SQL password has expired.";
				throw;
            }
            catch (Data.MxDbPasswordCaseSensitivityException)
            {
				this.ErrorMessage = "The password must be changed.";
				throw;
            }
            catch (Data.MxCompatibleDbVersionException e)
            {
                // ErrorDetail selects the message: NEW for an upgraded address book, OLD for an
                // outdated one, SQLONLY for a missing one. Any other value gets the generic
                // incompatibility text.
                if (e.ErrorDetail.CompareTo("NEW") == 0)
                {
                    this.ErrorMessage = Resources.Wireless.MSG_LOGIN_ADDR_BOOK_UPGRADED;
                }
                else if (e.ErrorDetail.CompareTo("OLD") == 0)
                {
                    this.ErrorMessage = Resources.Wireless.MSG_LOGIN_ADDR_BOOK_OLD;
                }
                else if (e.ErrorDetail.CompareTo("SQLONLY") == 0)
                {
                    this.ErrorMessage = Resources.Wireless.MSG_LOGIN_ADDR_BOOK_MISSING;
                }
                else
                {
                    this.ErrorMessage = Resources.Wireless.MSG_LOGIN_ADDR_BOOK_INCOMPATIBLE;
                }
                throw e;
            }
            catch (Data.MxException e)
            {
                this.ErrorMessage = e.ErrorMessage;
                throw e;
            }
            catch (Exception e)
            {
                this.ErrorMessage = e.Message;
                throw e;
            }

            int thresholdRecordsForFilter = 0;
            try
            {
                // A missing or non-numeric setting makes Parse throw, so the default of 5 is used.
                thresholdRecordsForFilter = Int32.Parse(System.Configuration.ConfigurationSettings.AppSettings["ThresholdRecordsForFilter"]);
            }
            catch (Exception)
            {
                thresholdRecordsForFilter = 5;
            }
            this.Session.Add("__config_thresholdrecordsforfilter", thresholdRecordsForFilter);
        }

		/// <summary>
		/// The result is the DashboardRead right of the user held in the session.
		/// </summary>
		private bool IsUserInKeyIndicatorsGroup()
		{
			Data.UserAccess userAccess = Valraria.Web.ValrariaSession.AbMaster.CreateUserAccess(this.LoginString);
			Data.User user = SessionManagement.CurrentUser(this);
			return user.Rights.DashboardRead.Value;
		}

		private void SaveACookie(string cookieName, string cookieValue)
		{
			HttpCookie cookie = new HttpCookie(cookieName, cookieValue);
			// Set the cookie to 10 years in the future
			cookie.Expires = DateTime.Today.AddYears(10);
			// Setting the path to the root makes the cookie available to all relative references
			cookie.Path = "/";

			Response.Cookies.Add(cookie);

			// Called after the cookie is added to the response so it can apply domain and security
			// settings to that cookie by name.
			Valraria.Web.CookieScope.SetCookieDomainSecurity(System.Web.HttpContext.Current, cookieName);
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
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
		#endregion
	}
}
