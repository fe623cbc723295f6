/*
 * Ends a session's sign-in. If the session holds a login, the sign-out is logged through the
 * address book master and recorded in SessionVars. For a SAML login, the SSO provider for the
 * current database is looked up, and the user is redirected to that provider with any InResponseTo
 * value. Otherwise the user goes to Default.aspx. Lookup failures are swallowed, so logout always
 * ends in one of the two redirects.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Valraria.Data;
using Valraria.Web;

namespace RenvaZa
{
	/// <summary>
	/// Summary description for Logout.
	/// </summary>
    public class Logout : Page
	{
        /// <summary>
        /// Stays null unless LoadSSOConfigSettings finds a provider. An empty or null value selects
        /// the plain redirect to Default.aspx.
        /// </summary>
        protected string SAML2Provider;   // Was a SAML 2.0 provider
        protected bool IsSAML2Login;
        protected System.Web.UI.HtmlControls.HtmlForm form1;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// if login info is in session

            if (Session["LoginWithSAML"] != null)
            {
                IsSAML2Login = (bool)Session["LoginWithSAML"];
            }

            // Checks only AbMaster and loginString but reads loggedInUser too; Intro.Login stores
            // those three values together.
            if (ValrariaSession.AbMaster != null && Session["loginString"] != null)
            {
                ValrariaSession.AbMaster.LogUserSignOut(((User)Session["loggedInUser"]).Key, 
                    "MA_EMPADMIN", Valraria.Web.Utilities.BrowserName(Request), Session.SessionID, Session["loginString"].ToString());
                RenvaZa.SessionVars.IsUserSignOut = true;
            }
            try
            {
                // Provider lookup errors are swallowed so that logout still redirects.
                if (IsSAML2Login) { LoadSSOConfigSettings(); }
            }
            catch (Exception)
            {
            }
            if (!string.IsNullOrEmpty(SAML2Provider))
            {
                string completionUrl = Redirection.ApplicationPath(Request);
                int index = completionUrl.LastIndexOf("/");
                if (index >= 0)
                {
                    string webServiceApp = completionUrl.Substring(0, index);
                    if (SAML2Provider.ToLowerInvariant().StartsWith("http://") || SAML2Provider.ToLowerInvariant().StartsWith("https://"))
                    {
                        webServiceApp = SAML2Provider;
                    }
                    else
                    {
                        webServiceApp = webServiceApp + "/" + SAML2Provider;
                    }
                    string InResponseTo = Request.QueryString["InResponseTo"];
                    if (!string.IsNullOrEmpty(InResponseTo))
                    {
                        // The value is URL-encoded so characters like "&" cannot break the query
                        // string.
                        webServiceApp = webServiceApp + "?InResponseTo=" + System.Web.HttpUtility.UrlEncode(InResponseTo);
                    }
                    // Redirect(string) ends the response. The return keeps the fallback redirect
                    // below from running.
                    Response.Redirect(webServiceApp);
                    return;
                }
            }
            Response.Redirect("./Default.aspx");
        }

        /// <summary>
        /// Finds the SSO provider id for the current SQL database, then reads token connection
        /// strings inside an activation context. It asks a SAML state manager built on the
        /// app-settings connection for the provider's address.
        /// </summary>
        private void LoadSSOConfigSettings()
        {
            string sqlDB = ValrariaSession.AbMaster.GetCurrentSqlDatabaseName();
            string sProvider = null;
            try
            {
                sProvider = GetSSOProviderID(sqlDB);
                // The field starts null on every request, so on this page the lookup always runs.
                if (SAML2Provider == null)
                {
                    string appSettingsConnection = "";
                    string configurationConnection = "";
                    var cookie = ValrariaSession.PushActivationContext();
                    MxToken.GetTokenConnectionStrings(ref appSettingsConnection, ref configurationConnection);
                    ValrariaSession.PopActivationContext(cookie);
                    Valraria.Authentication.SAMLStateManager ssoManager = new Valraria.Authentication.SAMLStateManager(appSettingsConnection, "OAuth2Authorization");
                    SAML2Provider = ssoManager.GetSAMLAccess(sqlDB, sProvider);
                }
            }
            catch (Exception)
            {
            }
        }

        private string GetSSOProviderID(string abName)
        {
            string id = "valraria";
            // The first enabled provider other than the built-in one wins; with none enabled,
            // "valraria" is returned.
            Valraria.Authentication.IdPInfo[] idpList = Valraria.Authentication.LoginManagerSQL.GetIdps(abName);
            foreach (var idp in idpList)
            {
                if (idp.Id != "valraria" && idp.Status == 1)   // enabled in database
                {
                    id = idp.Id;
                    break;
                }
            }
            return id;
        }
    }
}
