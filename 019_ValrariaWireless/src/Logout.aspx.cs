/*
 * Signs the mobile user out and then redirects either to a SAML identity provider or to the login
 * page. Page_Load records the sign-out when the session user, address book master and login string
 * are all present, then clears and abandons the session and blanks its cookie. When the
 * MaxSAML2Login cookie is "true", LoadSSOConfigSettings looks up the provider ID with
 * GetSSOProviderID and reads the provider URL. A non-empty URL becomes the redirect target;
 * otherwise the default page receives logout=true.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;
using Valraria.Data;
using Valraria.Authentication;

namespace Valraria.Wireless
{
	/// <summary>
	/// Summary description for Logout.
	/// </summary>
	public class Logout : System.Web.UI.MobileControls.MobilePage
	{
        protected string SAML2Provider;
        protected string CurrentDatbase;
        protected bool IsSAML2Login;
		protected System.Web.UI.MobileControls.Form Form1;
        protected Data.User CurrentUser { get; set; }
        protected Data.AddressBookMaster AbMaster { get; set; }
        protected string LoginString { get; set; }

		protected void Page_Load(object sender, System.EventArgs e)
		{
            AbMaster = Web.ValrariaSession.AbMaster;
            CurrentUser = SessionManagement.CurrentUser(this);
            LoginString = SessionManagement.LoginString(this);
            // Only the exact string "true" counts. A missing cookie yields null and means a normal
            // login.
            IsSAML2Login = LoadACookie("MaxSAML2Login") == "true";

            if ((AbMaster != null) && (CurrentUser != null) && (LoginString != null))
            {
                AbMaster.LogUserSignOut(CurrentUser.Key, "MA_WIRELESS", Web.Utilities.BrowserName(this.Request), this.Session.SessionID, LoginString);
                // The flag is set before Session.Clear, which removes every item including this
                // one.
                this.Session["__UserAlreadyLogoutKey__"] = true;

                this.Session.Clear();
                this.Session.Abandon();
                System.Web.Configuration.SessionStateSection sessionSection = (System.Web.Configuration.SessionStateSection)ConfigurationManager.GetSection("system.web/sessionState");
                // The cookie name comes from the sessionState configuration instead of the default
                // name, so a renamed session cookie is also blanked.
                string cookieName = sessionSection.CookieName;

                this.Response.Cookies.Add(new HttpCookie(cookieName, ""));

                Valraria.Web.CookieScope.SetCookieDomainSecurity(System.Web.HttpContext.Current, cookieName);
            }

            try
            {
                if (IsSAML2Login)
                {
                    LoadSSOConfigSettings();
                }
            }
            catch (Exception){}

            if (!string.IsNullOrEmpty(SAML2Provider))
            {
                string mobileAccessURL = Redirection.MobileApplicationPath(this.Request);
                // Splits the mobile path at its last slash. For "/site/mobile", root is "/site".
                int index = mobileAccessURL.LastIndexOf("/");
                if (index >= 0)
                {
                    string root = mobileAccessURL.Substring(0, index);
                    string childFolder = mobileAccessURL.Substring(index+1);

                    if(SAML2Provider.ToLowerInvariant().StartsWith("http://") || 
                       SAML2Provider.ToLowerInvariant().StartsWith("https://"))
                    {
                        root = SAML2Provider;
                    }
                    else
                    {
                        // A relative provider path is placed beside the mobile folder. For root
                        // "/site" and provider "sso/logout", the target is "/site/sso/logout".
                        root = root + "/" + SAML2Provider;
                    }

                    string inResponseTo = this.Request.QueryString["InResponseTo"];
                    if (!string.IsNullOrEmpty(inResponseTo))
                    {
                        // The original request ID is passed on URL-encoded so the provider can
                        // match this logout to its own request.
                        root = root + "?InResponseTo=" + HttpUtility.UrlEncode(inResponseTo);
                    }
                    this.Session.Abandon();
                    this.Response.Redirect(root);
                    return;
                }
            }


			//if you make any changes here, please make changes to Portal\Wireless.
			Redirection.MobileRedirect(this, "default.aspx?logout=true");
		}

		private string LoadACookie(string cookieName)
		{
			if (this.Request.Cookies[cookieName] != null)
			{
				return this.Request.Cookies[cookieName].Value;
			}
			return null;
		}

        private void LoadSSOConfigSettings()
        {
            Data.AddressBookMaster abMaster = Web.ValrariaSession.AbMaster;
            // Falls back to CurrentDatbase when the session no longer holds an address book
            // master.
            string abName = (abMaster != null) ? abMaster.GetCurrentSqlDatabaseName() : this.CurrentDatbase;
            string providerID = null;

            try
            {
                providerID = GetSSOProviderID(abName);

                // The database lookup runs only when no provider URL is known yet. Any failure
                // leaves SAML2Provider null, which results in the default redirect.
                if (this.SAML2Provider == null)
                {
                    string connectionString = "";
                    string cultureProviderConnectionString = "";
                    IntPtr ptr = Web.ValrariaSession.PushActivationContext();
                    MxToken.GetTokenConnectionStrings(ref connectionString, ref cultureProviderConnectionString);
                    Web.ValrariaSession.PopActivationContext(ptr);

                    SAMLStateManager ssom = new SAMLStateManager(connectionString, OAuth2Authorization.RestClientAppTableName);
                    this.SAML2Provider = ssom.GetSAMLAccess(abName, providerID);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the first identity provider that is not the native one and has Status 1. When
        /// none qualifies, it returns "valraria".
        /// </summary>
        private string GetSSOProviderID(string abName)
        {
            string providerId = "valraria";
            List<IdPInfo> idps = LoginManagerSQL.GetIdps(abName);
            foreach (IdPInfo idp in idps)
            {
                if (idp.Id != "valraria" && idp.Status == 1)
                {
                    providerId = idp.Id; // non-native SSO enabled provider
                    break;
                }
            }
            return providerId;
        }
    }
}
