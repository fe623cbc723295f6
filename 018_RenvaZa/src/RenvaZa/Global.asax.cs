/*
 * Wires the application's request and session lifecycle. At startup it widens the TLS versions
 * allowed for outgoing connections. Each new session gets a string resource manager and an
 * application name. Each request gets its thread culture from the cookie preference, a
 * session-fixation check on the listed entry pages, and no-cache headers unless the path is a
 * static file. Errors tied to an expired session, or to a missing AbMaster, redirect to
 * Default.aspx. When a logged-in session ends, the sign-out is written through the AbMaster,
 * loggedInUser and loginString that Intro stores at login.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Web;
using System.Net;
using System.Net.NetworkInformation;
using System.Web.SessionState;
using Valraria.Data;
using Valraria.Web;
using System.Threading;
using System.Globalization;
using System.Web.Security;
using System.Collections.Generic;
using Valraria.Authentication;

namespace RenvaZa {
	/// <summary>
	/// Summary description for Global.
	/// </summary>
	public class Global : System.Web.HttpApplication {

		#region members
		private System.ComponentModel.IContainer components = null;
		private string sApplicationPath = "";
		#endregion

		public Global() {
			// Creates the components container; nothing else in this class touches it.
			InitializeComponent();
		}

		protected void Application_Start(Object sender, EventArgs e) {
            // The flags are ORed, so TLS 1.0, 1.1 and 1.2 are all allowed. The setting is
            // process-wide and runs once, so it covers every later outgoing HTTPS call made
            // through ServicePointManager.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
		}
		protected void Session_Start(Object sender, EventArgs e) {
			StrResourceMgr resourceMgr;

			// Built from the shared and the application resource sets, with no address book
			// customizations yet. Intro.Login replaces this session entry with a manager that also
			// loads the address book's customized strings.
			resourceMgr = new StrResourceMgr(CustomizationModuleType.MACommon
				, Resources.PortalShared.ResourceManager
				, Resources.RenvaZa.ResourceManager
				, this.Context);
			Session["StringResourceManager"] = resourceMgr;

			// Write name. Useful for diagnostics.
			Session["__ApplicationName__"] = "MA_EMPADMIN"; 
		}
		protected void Application_BeginRequest(Object sender, EventArgs e) {
			// Runs before any page code, so dates, numbers and resource lookups in the handler
			// already use the preferred culture.
			Request_SetCulture();
		}

		/// <summary>
		/// An empty preference leaves the thread on the server default. Intro.Login writes the
		/// preference cookie only when the user's setting is non-empty.
		/// </summary>
		protected void Request_SetCulture()
		{
			// Get culture preference from cookies
			string culturePreference = General.GetCulturePreference(Request);

			// Return if no culturePreference is found
			if (culturePreference == "") return;

			// The CultureInfo constructor throws for an unknown name. The catch then leaves both
			// thread cultures unchanged, so a bad cookie value never fails the request.
			try
			{
				// Set current culture
				CultureInfo culture = new CultureInfo(culturePreference);
				// CurrentUICulture picks the resource strings and CurrentCulture picks formatting.
				// A preference of "de-DE" would set both, so dates render as 31.12.2020.
				Thread.CurrentThread.CurrentUICulture = culture;
				Thread.CurrentThread.CurrentCulture = culture;
			}
			catch 
			{
				// If there are no valid cultures found, just keep default culturePreference	
				return;
			}
		}

        protected void Application_PreRequestHandlerExecute(object sender, EventArgs e)
        {
            // The page names are passed with the scope "renvaza", the same scope Intro.Login
            // passes to PreventSessionFixation_New after a successful sign-in.
            var navigationProtect = new List<string>()
            {
                "default.aspx",
                "intro.aspx",
                "trialstatus.aspx"
            };
            CookieScope.PreventSessionFixation_Check("renvaza", navigationProtect);
        }

        protected void Application_EndRequest(object sender, EventArgs e)
        {
            // Request or Response can be missing at the end of some requests, so header work is
            // skipped then instead of throwing.
            if (Request != null && Response != null && Response.Headers != null)
            {
                try
                {
                    // Lower-casing first makes the suffix test case-insensitive. "/Img/Logo.PNG"
                    // counts as static and keeps its caching headers, while
                    // "/Content/Navigation.aspx" does not.
                    string path = Request.Path.ToLowerInvariant();
                    bool isStaticContent = path.EndsWith(".js")
                        || path.EndsWith(".css")
                        || path.EndsWith(".ico")
                        || path.EndsWith(".gif")
                        || path.EndsWith(".png")
                        || path.EndsWith(".jpg")
                        || path.EndsWith(".jpeg");

                    if (!isStaticContent)
                    {
                        Response.Headers["Pragma"] = "no-cache";
                        Response.Headers["Cache-Control"] = "no-cache, no-store, must-revalidate, private";
                        Response.Headers["Expires"] = "-1";
                    }
                }
                catch
                {
                }
            }
        }

        protected void Application_AuthenticateRequest(Object sender, EventArgs e){
        }

        protected void Application_Error(Object sender, EventArgs e)
        {
            // Only errors with an inner exception are handled. The inner type is matched by its
            // simple name, so any class called SessionExpiredException qualifies whatever its
            // namespace.
            if (Server.GetLastError() != null)
            {
                if (Server.GetLastError().InnerException != null)
                {
                    // Session has expired, which could cause unexpected error COMException
                    if (Server.GetLastError().InnerException.GetType().Name == "SessionExpiredException" || ValrariaSession.AbMaster == null)
                    {
                        // Clearing the error suppresses the default error page. The redirect then
                        // sends the user back to the entry page to sign in again.
                        Server.ClearError();
                        Response.Redirect("~/Default.aspx");
                    }
                }
            }
        }

        protected void Session_End(Object sender, EventArgs e){
            // All three session values are set together by Intro.Login. If any is missing, the
            // session never completed a login and no sign-out is written.
            if (ValrariaSession.AbMaster != null && Session["loginString"] != null && Session["loggedInUser"] != null)
            {
                AddressBookMaster abMaster = ValrariaSession.AbMaster;
                // Sign-out is written only when the flag is absent or does not convert to true. A
                // value that is not a boolean string makes Convert.ToBoolean throw.
                if (Session["__LogoutStatusString__"] == null ||
                    !Convert.ToBoolean(Session["__LogoutStatusString__"]))
                {
                    abMaster.LogUserSessionOut(
                        ((User) Session["loggedInUser"]).Key,
                        "MA_EMPADMIN", Session.SessionID, Session["loginString"].ToString());
                }
            }
        }

        protected void Application_End(Object sender, EventArgs e){
        }
				
		#region Web Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent(){
			this.components = new System.ComponentModel.Container();
		}

		#endregion
	}
}
