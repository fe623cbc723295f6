using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Valraria.Portal.Shared;
using Valraria.Data;
using Valraria.Security;
using Valraria.Web;
using RenvaZa;
using Valraria.Authentication;

namespace Valraria.Wireless
{
    /// <summary>
    /// This is Max Wireless base page definition. It includes page level user info and Valraria connection
    /// etc, so child pages do not have to recall for this information.
    /// </summary>
    public class MaxWirelessPage : System.Web.UI.Page
    {
        protected string interfaceBrowserTitle;
        protected string interfaceStringBack;
        protected string interfaceStringClose = "";
        protected string interfaceStringMenu = "";
        protected string stringBackUrl = "";
        protected string strAppPath = "";
        protected string strNavHomeUrl = "";
		protected string strNavABUrl = "";
		protected string strNavOppUrl = "";
		protected string strNavCSUrl = "";
		protected string strNavCalendarUrl = "";
		protected string strNavCompanyLibUrl = "";
		protected string strNavdashUrl = "";
		protected string strTabDetails = "";
		protected string strTabUDF = "";
		protected string strTabActivity = "";
		protected string strTabNote = "";
		protected string strTabDoc = "";
        protected string strTabGoTo = "";
        protected string strInterfaceNavAB = "";
        protected string strInterfaceNavOPP = "";
        protected string strInterfaceNavCS = "";
        protected string strInterfaceNavCAL = "";
        protected string strInterfaceNavCL = "";
        protected string strInterfaceNavDASH = "";
        protected bool isTeamEdition;

        protected string strDatePickerShortDayNames = "";
        protected string strDatePickerFullDayName = "";
        protected string strDatePickerFullMonthName = "";
        protected string strDatePickerheaderFormat = "";
        protected string strDatePickerFirstDayOfWeek = "";
        protected bool isTablet;
        protected bool isForcedTablet;
        protected bool isForcedPhone;
        protected bool isiOS;  // for iPhone or iPad
        protected string keyEnterEvent = "onkeyup";

        #region Properties for this page
        /// <summary>
        /// Property to store current user
        /// </summary>
        protected User CurrentUser
        {
            get;
            set;
          
        }

        /// <summary>
        /// Property to store current AbMaster
        /// </summary>
        public AddressBookMaster AbMaster
        {
            get;
            set;  
        }

        /// <summary>
        /// Property to store current LoginString
        /// </summary>
        public string LoginString
        {
            get;
            set;
        }

        /// <summary>
        /// Property to store current StrResMgr
        /// </summary>
        protected StrResourceMgr StrResMgr
        {
            get;
            set;
        }

        #endregion
        
        /// <summary>
        /// Checks to see if the user has logged-in and setting up the valraria objects etc
        /// If the user has not logged-in redirect them to the login page.
        /// Check for the Language to be set to UI or not too, if the UI then this is the first page
        /// that is being visited hence re-direct them to the Preview page
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            SessionManagement.CheckAccess(this);
            AbMaster = ValrariaSession.AbMaster;
            CurrentUser = SessionManagement.CurrentUser(this);
            LoginString = SessionManagement.LoginString(this);
			
            StrResMgr = (StrResourceMgr)Session["StringResourceManager"];

            //------- broker token ------
            var ntauth = (bool)System.Web.HttpContext.Current.Session["IsNtAuthentication"];
            // The token manager chosen depends on whether the session was opened with NT
            // authentication; the cast fails if the session never set this flag.
            var TokenManager = ValrariaSession.GetTokenManager(ntauth, System.Web.HttpContext.Current.Application);
            HashSaltTokenRefresh hashSaltTokenRefresh = new HashSaltTokenRefresh();
            // A null user id means the current login string no longer resolves, so a fresh token
            // is issued from the values saved in the session at sign-in and replaces both the
            // page's login string and the session copy.
            hashSaltTokenRefresh.UserId = TokenManager.GetUserIdentity(LoginString, ref hashSaltTokenRefresh.Database, ref hashSaltTokenRefresh.Server, ref hashSaltTokenRefresh.AppId, ref hashSaltTokenRefresh.VendorId);
            string token;
            if (hashSaltTokenRefresh.UserId == null)
            {
                // This path relies on the session holding a HashSaltTokenRefresh object; without
                // it the next line throws.
                hashSaltTokenRefresh = (HashSaltTokenRefresh)Session["HashSaltTokenRefresh"];
                token = TokenManager.GetToken(hashSaltTokenRefresh.UserId, hashSaltTokenRefresh.Database, hashSaltTokenRefresh.Server, hashSaltTokenRefresh.AppId, hashSaltTokenRefresh.VendorId, ntauth);
                LoginString = token;
                Session["loginString"] = token;
            }

            //------- broker token ------


            interfaceBrowserTitle = ValrariaSession.AbMaster.GetCurrentAddressBookName();
            interfaceStringBack = StrResMgr.GetString(-1, "GEN_TXT_BACK", true);
            this.interfaceStringClose = this.StrResMgr.GetString(-1, "GEN_UDF_CLOSE", true);
            interfaceStringMenu = StrResMgr.GetString(-1, "MNU_TXT_MENU", true);
            strTabDetails = StrResMgr.GetString(-1, "MNU_TAB_DETAILS", true);
			strTabUDF = StrResMgr.GetString(-1, "MNU_TAB_UDF", true);
			strTabActivity = StrResMgr.GetString(-1, "MNU_TAB_ACTIVITIES", true);
            strTabNote = StrResMgr.GetString(-1, "MNU_TAB_NOTES", true);
            strTabDoc = StrResMgr.GetString(-1, "MNU_TAB_DOC", true);
            strTabGoTo = StrResMgr.GetString(-1, "GEN_NAV_BAR_LABEL_GOTO", true);
            strInterfaceNavAB = StrResMgr.GetString(-1, "GEN_NAV_BAR_LABEL_AB", true);
            strInterfaceNavOPP = StrResMgr.GetString(-1, "GEN_NAV_BAR_LABEL_OPP", true);
            strInterfaceNavCS = StrResMgr.GetString(-1, "GEN_NAV_BAR_LABEL_CSCASE", true);
            strInterfaceNavCAL = StrResMgr.GetString(-1, "GEN_NAV_BAR_LABEL_CALENDAR", true);
            strInterfaceNavCL = StrResMgr.GetString(-1, "GEN_NAV_BAR_LABEL_COMPANY_LIB", true);
            strInterfaceNavDASH = StrResMgr.GetString(-1, "GEN_NAV_BAR_LABEL_DASHBOARD", true);
            
            //Store the Mobile Access entery in the Servicemanager log
			try {
				// Access is logged unless DisableLogLastAccess is "true" in any letter case; a
				// missing setting counts as enabled.
				if (String.Compare(System.Configuration.ConfigurationManager.AppSettings["DisableLogLastAccess"], "true", true) != 0){
					// Logging failures are swallowed so a log problem never blocks the page.
					AbMaster.LogUserLastAccess(CurrentUser.Key, "MA_WIRELESS", Session.SessionID, Session.Timeout, LoginString);
				}
			}
			catch { }

            // Every navigation link below is built from the mobile application path, so they stay
            // correct under any virtual directory.
            strAppPath = Redirection.MobileApplicationPath(Request);
            strNavHomeUrl = strAppPath + "/TPortNav.aspx";
            strNavABUrl = strAppPath + "/Content/ABook/TSearchResults.aspx";
            strNavOppUrl = strAppPath + "/Content/Opportunities/TSearchResults.aspx";
            strNavCSUrl = strAppPath + "/Content/CSCases/TSearchResults.aspx";
            strNavCalendarUrl = strAppPath + "/Content/Calendar/TDefault.aspx";
            strNavCompanyLibUrl = strAppPath + "/Content/CompanyLibrary/TDefault.aspx";
            strNavdashUrl = strAppPath + "/Content/Dashboards/TDefault.aspx";

            //--------------- check device type -------------------

            string strDeviceType = "";
            // if the user forced the UI with phone or tablet
            if ((System.Web.HttpContext.Current.Session["__Max_Mobile_Device_Type__"] != null) && (System.Web.HttpContext.Current.Session["__Max_Mobile_Device_Type__"].ToString().Length > 0))
            {
                strDeviceType = System.Web.HttpContext.Current.Session["__Max_Mobile_Device_Type__"].ToString();
            }
            else
            {
                // the user just logged in, we need to determine the device type
                HttpCookie DeviceTypeCookie = Request.Cookies["MaxDeviceTypeCookie"];
                if (DeviceTypeCookie != null)
                {
                    // The sub-key spelling "MaxDevcieType" must match the one written further
                    // down, or the stored value is never read back.
                    strDeviceType = DeviceTypeCookie["MaxDevcieType"];
                }

                if (strDeviceType == null)
                {
                    strDeviceType = "";
                }
            }
            

            // reset the cookie to null for some one who never wants auto-detection or the access links were triggered
            if ((System.Web.HttpContext.Current.Session["__max_mobile_access_force_smartphone__"] != null) && (System.Web.HttpContext.Current.Session["__max_mobile_access_force_smartphone__"].ToString() == "true"))
            {
                strDeviceType = "";
                isForcedPhone = true;
            }
            else if ((System.Web.HttpContext.Current.Session["__max_mobile_access_force_tablet__"] != null) && (System.Web.HttpContext.Current.Session["__max_mobile_access_force_tablet__"].ToString() == "true"))
            {
                strDeviceType = "tablet";
                isForcedTablet = true;
            }
            

            // if the user is using iPad, re-direct to the larger UI width
            if ((strDeviceType != null) && (strDeviceType.Length > 0))
            {
                // Only types starting with "ipad3" or "tablet" switch the three search links to
                // the wider table pages; any other value keeps the phone pages.
                if ((strDeviceType.ToLower().StartsWith("ipad3")) || (strDeviceType.ToLower().StartsWith("tablet")))
                {
                    strNavABUrl = strAppPath + "/Content/ABook/TSearchResultsTable.aspx";
                    strNavOppUrl = strAppPath + "/Content/Opportunities/TSearchResultsTable.aspx";
                    strNavCSUrl = strAppPath + "/Content/CSCases/TSearchResultsTable.aspx";
                    isTablet = true;
                }
            }

            // The session is always rewritten with "tablet" or "phone", so from here on the
            // session value drives later pages instead of the cookie.
            if (isTablet)
            {
                System.Web.HttpContext.Current.Session["__Max_Mobile_Device_Type__"] = "tablet";
            }
            else
            {
                System.Web.HttpContext.Current.Session["__Max_Mobile_Device_Type__"] = "phone";
            }

            // set up the device type cookie if the current page is TPortNav.aspx which is the default page for a full login
            // this cookie is used for device detection. Second, the cookie will be created if the user wants to use default UI because auto device detection is turned off
            // in this case, the session value will be overwritten and the cookie will be reset
            if (Request.Url.ToString().IndexOf("/TPortNav.aspx") > -1)
            {
                HttpCookie DeviceTypeCookie = Request.Cookies["MaxDeviceTypeCookie"];
                if (DeviceTypeCookie == null)
                {
                    DeviceTypeCookie = new HttpCookie("MaxDeviceTypeCookie");
                }
                DeviceTypeCookie["MaxDevcieType"] = strDeviceType;
                // A ten-year expiry keeps the detected or chosen device type across sign-ins on
                // the same browser.
                DeviceTypeCookie.Expires = DateTime.Today.AddYears(10);

                // Response.Cookies returns a non-null entry, so Set normally runs and replaces any
                // cookie already queued for this response.
                if (System.Web.HttpContext.Current.Response.Cookies["MaxDeviceTypeCookie"] != null)
                {
                    System.Web.HttpContext.Current.Response.Cookies.Set(DeviceTypeCookie);
                }
                else
                {
                    System.Web.HttpContext.Current.Response.Cookies.Add(DeviceTypeCookie);
                }

                Valraria.Web.CookieScope.SetCookieDomainSecurity(System.Web.HttpContext.Current, "MaxDeviceTypeCookie");
            }

            isTeamEdition = Editions.IsTeamEdtion();

            // The date picker uses the browser's first preferred language; failures leave the
            // empty defaults in place.
            if (Request.UserLanguages != null)
            {
                string userLanguage;
                try
                {
                    userLanguage = Request.UserLanguages[0];
                    strDatePickerShortDayNames  = MaxData.getDatePickerShortDayNames(userLanguage);
                    strDatePickerFullDayName = MaxData.getDatePickerFullDayName(userLanguage);
                    strDatePickerFullMonthName = MaxData.getDatePickerFullMonthName(userLanguage);
                    strDatePickerheaderFormat = MaxData.getDatePickerheaderFormat(userLanguage);
                    strDatePickerFirstDayOfWeek = MaxData.getDatePickerStartDayOfWeek(userLanguage).ToString();
                }
                catch (Exception)
                {
                    
                }
            }

            bool isPostBack = IsPostBack;

            // iOS devices get onkeypress for the enter-key handler instead of onkeyup; the match
            // needs the trailing semicolon found in those user-agent strings.
            string UA = System.Web.HttpContext.Current.Request.UserAgent.ToLower();
            if ((UA.Contains("iphone;")) || (UA.Contains("ipad;")) || (UA.Contains("ipod;")))
            {
                isiOS = true;
                keyEnterEvent = "onkeypress";
            }
            
            // The base load runs last, so derived pages' Page_Load handlers see all fields set
            // above.
            base.OnLoad(e);
        }
        
        /// <summary>
        /// Web method to query if the server session is avaliable
        /// </summary>
        /// <returns>OK or null</returns>
        [System.Web.Services.WebMethod]
        public static string CheckSession()
        {
            System.Web.SessionState.HttpSessionState Session = System.Web.HttpContext.Current.Session;
            if (ValrariaSession.AbMaster == null)
            {
                return null;
            }

            return "OK";  
        }
    }
}
