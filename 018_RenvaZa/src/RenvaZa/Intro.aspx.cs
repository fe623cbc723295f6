/*
 * Signs a user in from a one-time token passed in the "au" query value, on postback only. The
 * first character selects Windows or forms authentication, and the rest is resolved by the token
 * manager into a login id, an address book name and server. A freshly issued token then serves as
 * the password. Login opens the address book master inside an activation context and fills the
 * session values that Global and Logout later read. It also logs the sign-in, saves cookies and
 * sets up the time zone helper. The page then redirects to the key fields preferences or to
 * Navigation.aspx, and any failure is shown HTML-encoded in ErrorMessageLine. When the Enabled
 * setting is "false", every request goes to default.aspx instead.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Threading;
using System.Web.UI;
using System.Web.UI.MobileControls;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Valraria.Data;
using Valraria.Web;
using Valraria.Portal.Shared;
using System.Configuration;


namespace RenvaZa
{
	/// <summary>
	/// Summary description for Intro.
	/// </summary>
	/// 
	public class Intro : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;

		protected System.Web.UI.MobileControls.Command btnPWChange;
		protected System.Web.UI.WebControls.Label ErrorMessageLine;
		/// <summary>
		/// Holds the browser's time zone offset as posted text. It is stored in the session and,
		/// negated, passed to the time zone helper.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden hidBrowserTimezoneOffSet;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hidClientDate;

		/// <summary>
		/// Set to the token that acts as the password. Every call to the address book master in
		/// Login passes it.
		/// </summary>
		private string   LoginString;
		private string   ErrorMessage;
		private StrResourceMgr m_StrMgr;
		
        void SetInterfaceStrings()
		{
			// This page renders UI strings without referencing ResourceMgr class. In this way, we need
			// to call DataBind once to initialize <%# Translator.RES_xxx %> tags lined to these strings.
			this.DataBind();
		}
        	
		protected void Page_Load(object sender, System.EventArgs e)
		{
            if (CheckEnabled()) 
			{
                // The first request only renders the page. Sign-in runs on the postback, which
                // carries the two hidden browser values.
                if (IsPostBack) 
				{
                    try 
					{
						SetInterfaceStrings();
						string token;
						try{
							// A missing "au" value makes ToString throw. The catch turns that into
							// an empty token, which is then rejected as "Authentication is not
							// present".
							token = Request.QueryString["au"].ToString();
						}catch{
							token = "";
						}

						// retrieve login components
						
						string abName = "";
						string abKey = "";
						string loginId = "";
						string password = "";
						bool WindowsAuthentication = false;
						
						if(token.Length == 0)
							throw new Exception("Authentication is not present");

						// The leading character is a mode marker and is always dropped. "wABC"
						// yields Windows authentication with token "ABC", and "fABC" yields forms
						// authentication with the same token.
						if(token.StartsWith("w"))
							WindowsAuthentication = true;

                        token = token.Substring(1);

						GetAuthenticationComponents(token, ref abName, ref abKey, ref loginId, ref password, WindowsAuthentication);

						// abKey is filled only when the token manager returned a login id, so an
						// empty key means the token did not resolve.
						if(abKey.Length == 0)
							throw new MxLoginABException();

						if(loginId.Length == 0 || password.Length == 0)
							throw new Valraria.Authentication.LoginException("");

						Session["currentUserBrowserTimeZoneOffSet"] = hidBrowserTimezoneOffSet.Value;
						Session["currentUserBrowserTime"] = hidClientDate.Value;

						string gotoModule = "";
						if(Request.QueryString["goto"] != null) gotoModule = Request.QueryString["goto"];

						// Set before Login, which overwrites it on failure.
						ErrorMessage = Resources.RenvaZa.MSG_LOGIN_SUCCESS;
						Login(abName, abKey, WindowsAuthentication, loginId, password, gotoModule);
						// Any non-empty goto value marks the session as single-module.
						Session["__SingleModule__"] = (gotoModule.Length > 0);

						if (gotoModule == "kf")
						{
							string keyFieldKey = null;
							string typeString = null;
							string isDefaultString = null;
							if (Request.QueryString["kfkey"] != null) keyFieldKey = Request.QueryString["kfkey"];
							if (Request.QueryString["type"] != null) typeString = Request.QueryString["type"];
							if (Request.QueryString["IsDefault"] != null) isDefaultString = Request.QueryString["IsDefault"];
							// Passing false means Redirect does not end the response, so no
							// ThreadAbortException reaches the catch below. The success message is
							// then written to the label as well.
							Response.Redirect(KeyFieldsRedirectURL(Request, keyFieldKey, typeString, isDefaultString), false);
						}
						else
						{
							Response.Redirect(Redirection.ApplicationPath(Request) + "/Content/Navigation.aspx", false);
						}
					}
					catch(Exception ex) 
					{
						// The shown text is the caught exception's Message. Login rethrows after
						// mapping its own errors, and wraps the password cases so their text is
						// the message.
						ErrorMessage = ex.Message;
					}
                    
					// Encoding keeps exception text containing markup from being rendered as HTML.
					ErrorMessageLine.Text = HttpUtility.HtmlEncode(ErrorMessage);
                    // If all Exceptions were caught fall here.
                    if (ErrorMessageLine.Text.Length == 0) 
					{
                        // Reached when the message is empty, for example an exception created with
                        // an empty message.
                        ErrorMessageLine.Text = "Cannot process the request.";
                    }
                }
            } 
			else 
			{
                Response.Redirect(Redirection.ApplicationPath(Request) + "/default.aspx", false);
            }
		}

		#region Redirection
		/// <summary>
		/// Builds one of three preference URLs. With kfKey "12", type "A" and IsDefault "1", the
		/// result ends
		/// "Preferences.aspx?CID=keyfields&amp;FromEditKeyfield=true&amp;kfKey=12&amp;type=A&amp;IsDefault=1".
		/// Without IsDefault that last pair is dropped, and without kfKey only "?CID=keyfields"
		/// remains. A null type becomes an empty "type=".
		/// </summary>
		internal static string KeyFieldsRedirectURL(HttpRequest Request, string keyFieldKey, string strType, string strIsDefault)
		{
			if (keyFieldKey != null && strIsDefault != null) return Redirection.ApplicationPath(Request) + "/Content/Preferences.aspx?CID=keyfields&FromEditKeyfield=true&kfKey=" + keyFieldKey + "&type=" + strType + "&IsDefault=" + strIsDefault;
			if (keyFieldKey != null) return Redirection.ApplicationPath(Request) + "/Content/Preferences.aspx?CID=keyfields&FromEditKeyfield=true&kfKey=" + keyFieldKey + "&type=" + strType;
			return Redirection.ApplicationPath(Request) + "/Content/Preferences.aspx?CID=keyfields";

		}
		#endregion 

		#region Helpers
        /// <summary>
        /// The token manager is chosen per authentication mode and held in application state. It
        /// turns the token into the login id, database name, server, app id and vendor id. On
        /// success the incoming token is revoked and a new one is issued for the same user and
        /// database; that new token is the password Login uses. loggedInUserID is written even when
        /// the login id is empty.
        /// </summary>
        private  void  GetAuthenticationComponents(string token, ref string abName, ref string abKey, ref string loginId, ref string password, bool WindowsAuthentication) 
		{
			Valraria.Authentication.TokenManager tm = ValrariaSession.GetTokenManager(WindowsAuthentication, HttpContext.Current.Application);
			string appid, vendorid;
			string server = "";
			loginId = tm.GetUserIdentity(token, out abName, out server, out appid, out vendorid);
			if (!string.IsNullOrEmpty(loginId))
			{
				tm.RevokeToken(token);
				// convert to local database identifiers
				abKey = AddressBook.GenerateAddressBookKey(abName, server);
				password = tm.GetToken(loginId, abName, server, "", "", WindowsAuthentication);
				HashSaltTokenRefresh hstInfo = new HashSaltTokenRefresh()
											 {
												 UserId = loginId, 
												 Database = abName, 
												 Server = server, 
												 AppId = appid, 
												 VendorId = vendorid
											 };
				Session["HashSaltTokenRefresh"] = hstInfo;
			}
			Session["loggedInUserID"] = loginId;
		}

		/// <summary>
		/// All work runs inside an activation context that the finally block pops on success and on
		/// every failure. Each catch sets ErrorMessage and rethrows, so Page_Load skips the
		/// redirect.
		/// </summary>
		private  void  Login(string abName, string abKey, bool WindowsAuthentication, string loginId, string password, string gotoModule) 
		{
			LoginString = "";
            Session.Add("CurrentAddressBookKey", abKey); // this is needed in GetCurrentAB(HttpRequest)
            #region Activation context

            var cookie = ValrariaSession.PushActivationContext();
            try
            {
                AddressBookMaster masterab;

                // Both branches open the master the same way and differ only in the two session
                // flags recording the authentication mode.
                if (WindowsAuthentication)
                {
                    LoginString = password;
                    masterab = new AddressBookMaster(abKey);
                    Session.Add("USE_NT_AUTHENTICATION", true);
                    Session.Add("__ValrariaWebAPIUseWindows", true);
                }
                else
                {
                    LoginString = password;
                    masterab = new AddressBookMaster(abKey);
                    Session.Add("USE_NT_AUTHENTICATION", false);
                    Session.Add("__ValrariaWebAPIUseWindows", false);
                }
                masterab.ReadPortalSharedCustomizedStrs(LoginString);
                masterab.RefreshMandatoryFields(LoginString);
                // Stored before the user is read. Global.Application_Error, Global.Session_End and
                // Logout all depend on this value being present after a login.
                ValrariaSession.AbMaster = masterab;

                UserAccess master_ua = masterab.CreateUserAccess(LoginString);
                User user = master_ua.ReadLoggedInUser();

                // Together with AbMaster, these two keys are what Session_End and Logout check
                // before writing a sign-out.
                Session.Add("loginString", LoginString);
                Session.Add("loggedInUser", user);

                masterab.LogUserSignIn(user.Key, "MA_EMPADMIN", Valraria.Web.Utilities.BrowserName(Request),
                    Session.SessionID, Session.Timeout, LoginString);
                // Cookies from SaveACookie last ten years. This one remembers the address book
                // name.
                SaveACookie("lastForcedDB", abName);
                Session.Add("WorkspaceName", abName);
                m_StrMgr = new StrResourceMgr(CustomizationModuleType.MACommon,
                    Resources.PortalShared.ResourceManager,
                    Resources.RenvaZa.ResourceManager,
                    this.Context);
                // Replaces the session-start resource manager with one that also carries the
                // address book's customized strings.
                m_StrMgr.InitAddressBookCustomizedStrings(masterab, LoginString);
                Session.Add("StringResourceManager", m_StrMgr);

                // If Culture Preference setting, save into cookie.
                ConfigSettingAccess masterConfigAccess = masterab.CreateConfigSettingAccess(LoginString);
                ConfigSetting cultureConfig = masterConfigAccess.GetConfigSetting("MA_EMPLOYEE", 
                                                    user.UserId.Value, "Preferences", "CulturePreference");
				// New user may not have a config setting. Use empty string when null is found. That cookie will be discarded.
                string strCulturePreference = cultureConfig == null ? "" : cultureConfig.StringValue.Value;
                // Only a non-empty culture is saved. Application_BeginRequest reads it on later
                // requests to set the thread culture.
                if (strCulturePreference != "") SaveACookie("CulturePref", strCulturePreference);

                // Prevent backdoor session fixation
                CookieScope.PreventSessionFixation_New("renvaza");

				// Time zone helper
                TimeZoneHelper.InitializeTimeZoneHelper(
                    user.Key, 
                    master_ua, 
                    Convert.ToInt32(hidBrowserTimezoneOffSet.Value) * -1);
            }
            catch (MxDbServerRunningException ex)
            {
                ErrorMessage = Resources.RenvaZa.MSG_LOGIN_DB_UNAVAILABLE;
                // Rethrown so that Page_Load shows the message and skips the redirect.
                throw ex;
            }
            catch (MxDbPasswordPolicyException ex)
            {
                ErrorMessage = "The SQL password has expired.";
                throw new Exception(ErrorMessage, ex);
            }
            catch (MxDbPasswordCaseSensitivityException ex)
            {
                ErrorMessage = "The password must be changed.";
                throw new Exception(ErrorMessage, ex);
            }
            catch (MxCompatibleDbVersionException ex)
            {
                // ErrorDetail selects the message: "NEW", "OLD" and "SQLONLY" each have their own
                // text, and any other value gets the generic incompatibility message.
                if (ex.ErrorDetail.CompareTo("NEW") == 0)
                {
                    ErrorMessage = Resources.RenvaZa.MSG_LOGIN_ADDR_BOOK_UPGRADED;
                }
                else if (ex.ErrorDetail.CompareTo("OLD") == 0)
                {
                    ErrorMessage = Resources.RenvaZa.MSG_LOGIN_ADDR_BOOK_OLD;
                }
                else if (ex.ErrorDetail.CompareTo("SQLONLY") == 0)
                {
                    ErrorMessage = Resources.RenvaZa.MSG_LOGIN_ADDR_BOOK_MISSING;
                }
                else
                {
                    ErrorMessage = Resources.RenvaZa.MSG_LOGIN_ADDR_BOOK_INCOMPATIBLE;
                }
                throw ex;
            }
            catch (MxException ex)
            {
                ErrorMessage = ex.ErrorMessage;
                throw ex;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                throw ex;
            }
            finally
            {
                ValrariaSession.PopActivationContext(cookie);
            }
			#endregion
		}
		
		/// <summary>
		/// A missing Enabled key makes ToString throw on null. That leaves the value empty, and the
		/// site stays enabled. Only "false" in any letter case disables it, so "False" disables and
		/// "no" does not.
		/// </summary>
		private bool CheckEnabled() 
		{
            string enabled = "";
			try 
			{
				enabled = ConfigurationManager.AppSettings["Enabled"].ToString().ToUpper();
			} 
			catch (Exception) 
			{
			}
			return (enabled.ToUpper().CompareTo("FALSE") != 0);
		}

		/// <summary>
		/// The cookie expires ten years from today and has path "/". Domain security is applied by
		/// name after the cookie has been added to the response.
		/// </summary>
		private void SaveACookie(string cookieName, string cookieValue) 
		{
			HttpCookie	Cookie;
			DateTime	TheDate = DateTime.Today.AddYears(10);
			Cookie = new HttpCookie(cookieName, cookieValue);
			Cookie.Expires = TheDate;
			Cookie.Path = "/";
			Response.Cookies.Add(Cookie);
			CookieScope.SetCookieDomainSecurity(HttpContext.Current, cookieName);
		}
		#endregion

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
