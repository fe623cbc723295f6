/*
 * Runs the mobile login page, which is served on the first visit, on postback and when returning
 * from a SAML provider. Page_Load loads the localized strings and reads the query-string flags. It
 * fetches and sorts the workspace (address book) list into Session["MaxAbList"], restores a
 * remembered workspace and user ID from Session or the MaxLoginCredentials cookie, and may sign in
 * straight away through ajLogin. The static page methods ajLogin, getIsHideUserIDEncrPasswordByAB
 * and ReadDatabaseName are called by page script at URLs Page_Load builds. They share state with
 * the page only through Session, and they rebuild the workspace list with GetSpecifiedWorkspace
 * and SortAbList when Session has none. When a workspace allows only external identity providers,
 * LoadSSOConfigSettings then LoadSSO redirect to the SAML provider. A token in Session["pwt"]
 * switches the page to the forced password reset form handled by performResetPW.
 */
namespace Valraria.Wireless
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mobile;
	using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Configuration;

    using RenvaZa;
    using Valraria.Authentication;
    using Valraria.Data;
    using Valraria.Web;

    /// <summary>
    ///		Summary description for Default.
    /// </summary>
	public class Default : System.Web.UI.Page
	{
        /// <summary>
        /// Built by SetInterfaceStrings; CustomLoginString reads it, so that method needs
        /// SetInterfaceStrings to have run first.
        /// </summary>
        private StrResourceMgr m_StrResMgr;

        private StrResourceMgr m_StrMgr;

        /// <summary>
        /// Per-ID login text overrides from SessionManagement.ReadLoginPageCustomStrings; a
        /// non-empty entry here takes precedence over the resource string.
        /// </summary>
        private Dictionary<string, string> CustomStrings;

        /// <summary>
        /// Always fetches the resource string first, then returns the override only if it exists
        /// and is non-empty. For example, an override of "" for GEN_LOGIN still yields the resource
        /// text. Both m_StrResMgr and CustomStrings must already be set, or this throws.
        /// </summary>
        private string CustomLoginString(string ID)
        {
            string resourceString = m_StrResMgr.GetString(-1, ID, true);
            string customString = null;

            if (CustomStrings.ContainsKey(ID))
            {
                customString = CustomStrings[ID];
            }

            if (!String.IsNullOrEmpty(customString))
            {
                return customString;
            }
            else
            {
                return resourceString;
            }
        }

        /// <summary>
        /// The protected string fields below are read by the page markup. They start empty, so the
        /// page still renders if SetInterfaceStrings fails inside Page_Load's empty catch.
        /// </summary>
        protected string strTitle = "";
        protected string strInterfaceLogin = "";
        protected string interfaceStringPageCaption = "";
        protected string interfaceStringLoginTo = "";
        protected string interfaceStringLoginCancel = "";
        protected string interfaceStringUserID = "";
        protected string interfaceStringPswd = "";
        protected string interfaceStringEnter = "";
        protected string interfaceStringRememberMe = "";
        protected string interfaceStringShortcutMsg = "";
        protected string warnSessionTimeout = "";
        protected string interfaceStringGetMobileApp = "";
        protected string interfaceStringNewPswd = "";
        protected string interfaceStringNewPswdConfirm = "";
        protected string strResetPasswordMsg = "";
        protected string interfaceStringSSOLoginPrefix = "";
        protected string interfaceStringSSOSection = "";
        protected string strUrlLogoImage = "";
		
		protected System.Web.UI.HtmlControls.HtmlForm FormLogin;
		protected System.Web.UI.HtmlControls.HtmlInputText textUserid;
		protected System.Web.UI.WebControls.TextBox textPassword;
		protected System.Web.UI.HtmlControls.HtmlInputCheckBox chkRememberMe;
		protected System.Web.UI.WebControls.Literal azureTrialMsg;
		protected System.Web.UI.WebControls.Literal azurePurchaseLink;
		protected System.Web.UI.WebControls.Literal erMsg;
        protected System.Web.UI.HtmlControls.HtmlAnchor ALogin;
		protected System.Web.UI.WebControls.Button smalbtn;

        protected string strselectedABIndex = "0";

        protected string strIsResetPassword = "0";

        protected System.Web.UI.HtmlControls.HtmlInputPassword textNewPW;
        protected System.Web.UI.HtmlControls.HtmlInputPassword textConfirmPW;
        protected System.Web.UI.HtmlControls.HtmlAnchor PWResetOK;
        protected System.Web.UI.HtmlControls.HtmlAnchor PWResetCancel;

        /// <summary>
        /// Sorted by display name in SortAbList; abArrayList holds the display names in the same
        /// order.
        /// </summary>
        protected AddressBookList abList;
        protected System.Collections.ArrayList abArrayList;

        /// <summary>
        /// Carries the chosen workspace index back on postback; buildSession, buildCookie and
        /// GetDatabaseName convert it to an index into abList.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden textSelectedAB;
		protected System.Web.UI.HtmlControls.HtmlInputHidden textIsJavascriptEnabled;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hidCustomerID;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hidGroupName;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hidGroupID;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hidCRMLiveEdition;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hidAccountSubScriptionDate;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hidAccoutnExpireDate;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hidAlias;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hidDatabaseName;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hidIsTrial;
		
        protected string strAppPath;

        protected bool isSessionTimeout = false;
        protected bool isExpired = false;
        protected bool isLogout = false;
        protected bool isSAMLLogin = false;

        protected string showWarningMessage = "";

        protected string warningTitle = "";
        protected string warningBody = "";
        protected string warningFooter = "";

        /// <summary>
        /// Display name of the workspace named by config, URL, cookie or auto-login token, when
        /// that name matches a list entry.
        /// </summary>
        protected string specifiedABName = "";
        protected string iniHideAutoLogin = "";

        private string LoginString;
        
        private string abKey = "";

        private string ErrorMessage;
        /// <summary>
        /// Forced password change token copied from Session["pwt"]; it is "" when there is none.
        /// </summary>
        private string sForcedPWChangeToken;

        /// <summary>
        /// Each URL below is wrapped in double quotes so the markup can emit it directly as a
        /// JavaScript string literal.
        /// </summary>
        protected string ajLoginurl = "";
        protected string updateRememberMeurl = "";
        protected string ssoReadURL = "";
        protected string nonJavascriptMsg = "";
        
        /// <summary>
        /// Left null until LoadSSOConfigSettings fills it, and filled only while still null.
        /// LoadSSO acts only when it is non-empty, and treats it as either an absolute http(s) URL
        /// or a path relative to the parent of the application path.
        /// </summary>
        private string SAML2Provider = null;

        /// <summary>
        /// Set by LoadSSO from the altoken query value minus its first character. A non-null value
        /// makes Page_Load take the automatic sign-in path, and GetAutoLoginWorkspace resets it to
        /// null when the token does not resolve to a user.
        /// </summary>
        private string altoken = null;

        protected string strMsgCookieOff = "";
        protected string strMsgPrivateMode = "";
        
        /// <summary>
        /// Creates the resource manager and override table before any CustomLoginString call. The
        /// final DataBind evaluates the page's binding expressions with the values assigned here.
        /// </summary>
        private void SetInterfaceStrings()
        {
            m_StrResMgr = new StrResourceMgr(CustomizationModuleType.Wireless, null, Resources.Wireless.ResourceManager, Context);
            
            CustomStrings = SessionManagement.ReadLoginPageCustomStrings(Application, Request);

            strTitle = Resources.Internal.GEN_PORTAL_TITLE_SHORT;
            strInterfaceLogin = CustomLoginString("GEN_LOGIN");
            interfaceStringPageCaption = CustomLoginString("GEN_LOGIN_PAGE_CAPTION");
            // A space is appended so any text placed after this caption in the markup stays
            // separated from it.
            interfaceStringLoginTo = CustomLoginString("GEN_LOGIN_TO") + ' ';
            interfaceStringLoginCancel = CustomLoginString("GEN_LOGIN_NEW_PSWD_CANCEL");
            interfaceStringUserID = CustomLoginString("GEN_LOGIN_USER_ID");
            interfaceStringPswd = CustomLoginString("GEN_LOGIN_PSWD");
            interfaceStringEnter = CustomLoginString("GEN_LOGIN");
            interfaceStringRememberMe = CustomLoginString("MNU_REMEMBER_ME");
            interfaceStringShortcutMsg = CustomLoginString("MSG_HOME_SCREEN_SHORTCUT");
            nonJavascriptMsg = CustomLoginString("MSG_NO_JAVASCRIPT_ENABLED");
            interfaceStringGetMobileApp = CustomLoginString("GEN_TXT_GET_MOBILE_APP");
            warnSessionTimeout = CustomLoginString("MSG_SESSION_TIMEOUT_LOGIN");
            interfaceStringNewPswd = CustomLoginString("GEN_LOGIN_NEW_PSWD");
            interfaceStringNewPswdConfirm = CustomLoginString("GEN_LOGIN_NEW_PSWD_CONFIRM");
            strResetPasswordMsg = CustomLoginString("MSG_LOGIN_RESET_PASSWORD");
            interfaceStringSSOLoginPrefix = CustomLoginString("GEN_PORTAL_LOG_IN_WITH");
            interfaceStringSSOSection = CustomLoginString("GEN_TXT_OR");
            // These two messages are wrapped in red bold HTML and emitted as markup, not as
            // encoded text.
            strMsgCookieOff = "<b style='color:red'>"+ CustomLoginString("MSG_NO_COOKIE_ENABLED") + "</b>";
            strMsgPrivateMode = "<b style='color:red'>" + CustomLoginString("MSG_IN_PRIVATE_MODE") + "</b>";
            this.DataBind();
        }

		protected void Page_Load(object sender, System.EventArgs e)
		{
            Session["_Reg_Free_COM_Manifiest_File_"] = Server.MapPath("~/bin/Wireless.dll.manifest");
            strAppPath = Redirection.MobileApplicationPath(Request);
            // Page-method endpoints called by client script: sign-in, the remembered-credential
            // lookup per workspace, and the identity provider list.
            ajLoginurl = "\"" + strAppPath + "/Default.aspx/ajLogin\"";
            updateRememberMeurl = "\"" + strAppPath + "/Default.aspx/getIsHideUserIDEncrPasswordByAB\"";
            ssoReadURL = "\"" + strAppPath + "/Default.aspx/ReadDatabaseName\"";

            try
            {
                SetInterfaceStrings();
            }
            catch (Exception)
            {
            }

            // Only a value of "true" (any case) keeps the timeout message and adds a line break;
            // any other value or a missing value clears it so nothing is shown.
            if (Request.QueryString["sessionTimeout"] != null && Request.QueryString["sessionTimeout"].ToLower() == "true")
            {
                isSessionTimeout = true;
                warnSessionTimeout += "<br />";
            }
            else
            {
                warnSessionTimeout = "";
            }

            if(Request.QueryString["logout"] != null && Request.QueryString["logout"].ToLower() == "true")
            {
                isLogout = true;
            }

            if (Request.QueryString["type"] != null && Request.QueryString["type"].ToLower() == "smartphone")
            {
                Session["__max_mobile_access_force_smartphone__"] = "true";
            }
            else if (Request.QueryString["type"] != null && Request.QueryString["type"].ToLower() == "tablet")
            {
                Session["__max_mobile_access_force_tablet__"] = "true";
            }

            strUrlLogoImage = strAppPath + "/" + GetLogoImage();
            if (IsPostBack == false )
            {
                // When the session ID travels in the URL, this script variable is written ahead of
                // the page markup so the client can skip its cookie test.
                if (Session.CookieMode == System.Web.HttpCookieMode.UseUri)
                {
                    Response.Write("<script type=\"text/javascript\">var skipCookieTest=true;</script>");
                }
            }

            // A missing "pwt" entry makes ToString throw, and the catch turns that into an empty
            // token.
            try
            {
                sForcedPWChangeToken = Session["pwt"].ToString();
            }
            catch ( Exception )
            {
                sForcedPWChangeToken = "";
            }

            // With a token present the page enters reset mode, and the user ID and message stored
            // by performResetPW before its redirect are restored.
            if (sForcedPWChangeToken != null && sForcedPWChangeToken.Length > 0)
            {
                //disable all controls except reset pw textboxes
                strIsResetPassword = "1";

                if (Session["RRRLIN"] != null)
                {
                    this.textUserid.Value = Session["RRRLIN"].ToString();
                }
                try
                {
                    strResetPasswordMsg = Session["loginResetPWMsg"].ToString();
                }
                catch (Exception)
                {
                }
            }
            else
            {
                strIsResetPassword = "0";
            }

			bool forceABParameterInURL = false;
			bool saveCookie = false;

			// The workspace comes from config, the ab URL value or the lastForcedDB cookie. A
			// resolved auto-login token replaces that choice with the token's workspace.
			string specifiedABWorkspace = GetSpecifiedWorkspace(Request, ref forceABParameterInURL, ref saveCookie);
            if (altoken != null)
            {
                specifiedABWorkspace = GetAutoLoginWorkspace();
            }
			
            //For email notification link join meeting.
            if (!string.IsNullOrEmpty(specifiedABWorkspace))
            {
                // Only the first comma-separated name is used, so "Sales,West" becomes "Sales".
                // This also covers values from config, the cookie and the token, which
                // GetSpecifiedWorkspace does not split.
                if (specifiedABWorkspace.Contains(","))
                {
                    specifiedABWorkspace = specifiedABWorkspace.Split(',')[0];
                }
            }

            // Only the exact string "true" counts; a missing entry or any other value gives false.
            bool isSAMLLogin = (string)Session["__SAMLLogin"] == "true" ? true : false;

            if (isSAMLLogin)
            {
                this.isSAMLLogin = true;
            }
            else
            {
                this.isSAMLLogin = false;
            }

            // On logout no provider redirect happens. Otherwise the page goes to the provider when
            // the only workspace allows only external providers, or when the previous login was a
            // SAML login.
            if (!this.isLogout)
            {
                if (AutoRedirectToSSO(true))
                {
                    LoadSSOConfigSettings();
                    LoadSSO();
                }
                else if (isSAMLLogin)
                {
                    LoadSSOConfigSettings();
                    LoadSSO();
                }
            }
			
			// already logged in, search entry point
			if ( AlreadyLoggedInWithSearch() )
			{
                // AlreadyLoggedInWithSearch returns true only after it has issued a redirect. It
                // runs before the session wipe because it reads WorkspaceName and __cu from
                // Session.
                return;
			}

			// Clear environment variables
			if (IsPostBack == false || altoken != null)
			{
				// do not clear the session variables when go back to this page.
				Session.RemoveAll();

                // After Session.RemoveAll above, the session cookie gets its domain and security
                // attributes again, and the manifest path and "pwt" token are put back so reset
                // mode survives the wipe.
                string cookieName;
                System.Web.Configuration.SessionStateSection sessionStateSection = (System.Web.Configuration.SessionStateSection)System.Configuration.ConfigurationManager.GetSection("system.web/sessionState");
                cookieName = sessionStateSection.CookieName;
                CookieScope.SetCookieDomainSecurity(System.Web.HttpContext.Current, cookieName);
                Session["_Reg_Free_COM_Manifiest_File_"] = Server.MapPath("~/bin/Wireless.dll.manifest");
                Session["pwt"] = sForcedPWChangeToken;

                try
                {
                    // read web.config settings "CheckWebBrowser"
                    bool checkBrowserForEmailRender = Boolean.Parse(ConfigurationSettings.AppSettings["CheckWebBrowser"]);
                }
                catch (Exception)
                {
                }
			}

            // Any exception in this block disables the login controls and shows a message instead
            // of the form.
            GlobalAccess globalAccess = null;
            try
            {
                // VC6 COM+ components require manifest file to be loaded.
                IntPtr ctx = ValrariaSession.PushActivationContext();

                // Create a Global Access object
                globalAccess = new GlobalAccess();

                // check for connection enabled setting
                SessionManagement.CheckEnabled();

                //only restore activation context before database access
                ValrariaSession.PopActivationContext(ctx);

                // The page stops here, leaving the form as rendered, whenever CheckSaasTrial
                // returns false.
                if (!CheckSaasTrial(globalAccess, specifiedABWorkspace))
                {
                    return;
                }

                bool abAvailable = false;

                // The list is read for the specified workspace, which may be empty or null.
                this.abList = globalAccess.ReadAddressBookList(specifiedABWorkspace);

                // SortAbList runs only for a non-empty list. abAvailable stays false for a null or
                // empty list, or when force mode keeps no entry.
                if( this.abList != null && this.abList.Count > 0 )
                {
                    abAvailable = SortAbList(ref this.abList, ref this.abArrayList, forceABParameterInURL, specifiedABWorkspace, abAvailable);
                }

                // always set session
                Session["MaxAbList"] = this.abList;
                // The list is stored in Session above even when null, so the page methods rebuild
                // it. With nothing available the form is disabled and processing ends.
                if (abAvailable == false)
                {
                    erMsg.Visible = true;
                    erMsg.Text = "<b style='color:red'>" + Resources.Wireless.MSG_SITE_NOT_ENABLED + "</b>";
                    textUserid.Disabled = true;
                    textPassword.Enabled = false;
                    ALogin.Visible = false;
                    chkRememberMe.Disabled = true;
                    return;
                }

				// saveCookie is true only in force mode when a name came from config or the URL.
				// The lastForcedDB cookie then supplies that name on later visits that lack one.
				if (saveCookie)
					SaveACookie("lastForcedDB", specifiedABWorkspace);

                // On postback or auto-login, a remembered selection is taken from Session (written
                // by the static buildSession after a failed ajLogin); otherwise the index comes
                // from the hidden field.
                if (IsPostBack == true || altoken != null)
                {
                    // Get Config Data from Session

                    if (Session["sMaxAbkEY"] != null && altoken == null)
                    {
                        // For the auto-login path this branch is skipped, because altoken is
                        // non-null, and the hidden field's value is used instead.
                        string key = Session["sMaxAbkEY"].ToString();

                        if ((key != null) && (key.Length > 0))
                        {
                            // The first entry whose Key matches wins and ticks Remember Me. If
                            // none matches, the index keeps its previous value.
                            for (int i = 0; i < this.abList.Count; i++)
                            {
                                if (this.abList[i].Key == key)
                                {
                                    this.strselectedABIndex = i.ToString();
                                    this.chkRememberMe.Checked = true;
                                    break;
                                }
                            }

                            // buildSession always writes sMaxAbkEY and sMaxUserID together, so a
                            // non-empty key implies the user ID entry exists.
                            this.textUserid.Value = Session["sMaxUserID"].ToString();
                        }
                    }
                    else
                    {
                        strselectedABIndex = textSelectedAB.Value;
                    }

                    // specified AB
                    if (specifiedABWorkspace != null && specifiedABWorkspace.Length > 0 && this.abList.Count > 0)
                    {
                        // A specified workspace overrides any remembered index. Names are compared
                        // case-insensitively, and with no break the last matching entry wins.
                        for (int i = 0; i < this.abList.Count; i++)
                        {
                            if (this.abList[i].Name.Value.ToUpperInvariant() == specifiedABWorkspace.ToUpperInvariant())
                            {
                                strselectedABIndex = i.ToString();
                                specifiedABName = abList[i].DisplayName;
                            }
                        }
                    }
                }
                else
                {
                    // Not PostBack, Get Config Data from Cookie

                    HttpCookie loginCredentialsCookie = Request.Cookies["MaxLoginCredentials"];
                    // On a first load the workspace key and user ID come from the cookie written
                    // by buildCookie or buildajCookie.
                    if (loginCredentialsCookie != null)
                    {
                        string tmpKey = loginCredentialsCookie["MaxAbkEY"];
                        if ((tmpKey != null) && (tmpKey.Length > 0))
                        {
                            for (int i = 0; i < this.abList.Count; i++)
                            {
                                if (this.abList[i].Key == tmpKey)
                                {
                                    this.strselectedABIndex = i.ToString();
                                    this.chkRememberMe.Checked = true;
                                    break;
                                }
                            }
                        }

                        string tmpUserID = loginCredentialsCookie["MaxUserID"];
                        if ((tmpUserID != null) && (tmpUserID.Length > 0))
                        {
                            this.textUserid.Value = tmpUserID;
                        }
                    }
                    else
                    {
                        // Without the cookie the first workspace in sorted order is preselected.
                        this.strselectedABIndex = "0";
                    }

                    // specified AB
                    if (specifiedABWorkspace != null && specifiedABWorkspace.Length > 0 && this.abList != null && this.abList.Count > 0)
                    {
                        // Same override as the postback branch; the extra null check covers abList
                        // here.
                        for (int i = 0; i < this.abList.Count; i++)
                        {
                            if (this.abList[i].Name.Value.ToUpperInvariant() == specifiedABWorkspace.ToUpperInvariant())
                            {
                                strselectedABIndex = i.ToString();
                                specifiedABName = abList[i].DisplayName;
                            }
                        }
                    }

                    // fill in the password field with existing cookies
                    if (loginCredentialsCookie != null && this.chkRememberMe.Checked == true)
                    {
                        // The prefilled value is the encrypted text stored in the cookie. ajLogin
                        // recognises it when rememberme is "1" and the submitted password equals
                        // the cookie's MaxUserPW, and then decrypts it with getPassword.
                        string pass = loginCredentialsCookie["MaxUserPW"];
                        if ((pass != null) && (pass.Length > 0))
                        {
                            this.textPassword.Attributes.Add("value", pass);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception disables the inputs. Only a config connection exception gets its
                // own message, and anything else shows the site-not-enabled text.
                this.textUserid.Disabled = true;
                this.textPassword.Enabled = false;
                this.ALogin.Visible = false;
                this.chkRememberMe.Disabled = true;

                this.erMsg.Visible = true;
                if (ex is MxMaConfigConnectionException)
                {
                    this.erMsg.Text = "<b style='color:red'>" + CustomLoginString("Ex_MaConfig_Connection") + "</b>";
                }
                else
                {
                    this.erMsg.Text = "<b style='color:red'>" + CustomLoginString("MSG_SITE_NOT_ENABLED") + "</b>";
                }
                return;
            }

			// RRRLIN keeps the user ID for reset mode, which reloads it into the form.
			Session["RRRLIN"] = textUserid.Value;

            // If the selected workspace hides auto login, for example because an external identity
            // provider is active, Remember Me is cleared so the automatic sign-in below cannot
            // run.
            string selectedABKey = abList[int.Parse(this.strselectedABIndex)].Key;
            iniHideAutoLogin = HideMobileAutoLogin(selectedABKey);
            if (iniHideAutoLogin.ToLower() == "true")
            {
                chkRememberMe.Checked = false;
            }

            // Automatic sign-in runs only when Remember Me is ticked or a token is present, and
            // the request is not a timeout, logout, password reset, forced device type or
            // hidden-auto-login case.
            if (((chkRememberMe.Checked == true) || (altoken != null)) && (isSessionTimeout == false)
                && (isLogout == false) && (strIsResetPassword != "1") && (Request.QueryString["type"] == null)
                && (iniHideAutoLogin.ToLower() != "true"))
            {
                // read password from cookie, take password seriously
                string pw = getPassword();
                // Takes the first non-empty value among ssopp, sscscase, sshotlist and ss, as
                // "name=value". For example, ?ssopp=ACME gives "ssopp=ACME", which
                // getRedirectURLForEmailNotificationLink matches by prefix.
                string ssLink = "";
                if (Request.QueryString["ssopp"] != null && Request.QueryString["ssopp"] != string.Empty)
                {
                    ssLink = "ssopp=" + Request.QueryString["ssopp"].ToString();
                }
                else if (Request.QueryString["sscscase"] != null && Request.QueryString["sscscase"] != string.Empty)
                {
                    ssLink = "sscscase=" + Request.QueryString["sscscase"].ToString();
                }
                else if (Request.QueryString["sshotlist"] != null && Request.QueryString["sshotlist"] != string.Empty)
                {
                    ssLink = "sshotlist=" + Request.QueryString["sshotlist"].ToString();
                }
                else if (Request.QueryString["ss"] != null && Request.QueryString["ss"] != string.Empty)
                {
                    ssLink = "ss=" + Request.QueryString["ss"].ToString();
                }

                // Passes rememberme "1" and an empty device type. ajLogin therefore stores "" as
                // the device type and removes both force flags.
                string redirectStr = ajLogin(this.strselectedABIndex, this.textUserid.Value, pw, "1", hidCustomerID.Value, "", ssLink);
                if (isSAMLLogin)
                {
                    Session.Add("__SAMLLogin", "true");
                }
                // "" means success and transfers to the navigation page. A "_Max_Redir_URL_"
                // prefix is swapped for the application path and redirected to. "1" reloads this
                // URL, and any other text leaves the page as it is.
                if (redirectStr != null && redirectStr.Length == 0)
                {
                    // success login
                    Server.Transfer("TPortNav.aspx?bypass=true");
                }
                else if (redirectStr != null && redirectStr.StartsWith("_Max_Redir_URL_"))
                {
                    string url = strAppPath + redirectStr.Replace("_Max_Redir_URL_", "");
                    Redirection.MobileRedirect(this, url);
                }
                else if (redirectStr == "1")
                {
                    // re-do the page load.
                    Response.Redirect(Request.Url.AbsoluteUri);
                }
            }
        }

        /// <summary>
        /// Keeps every workspace when force mode is off; otherwise it keeps only those whose Name
        /// matches specifiedABWorkspace case-insensitively. The kept entries are ordered by
        /// DisplayName and read back through dict.Keys, abList is cleared and refilled in that
        /// order, and abArrayList is replaced with the matching display names. For example,
        /// "Zeta","Alpha" becomes [Alpha, Zeta]. It returns true if anything was kept, otherwise
        /// the incoming abAvailable.
        /// </summary>
        private static bool SortAbList(ref AddressBookList abList, ref ArrayList abArrayList, bool forceABParameterInURL, string specifiedABWorkspace, bool abAvailable)
        {
            Dictionary<AddressBook, string> dict = new Dictionary<AddressBook, string>();
            foreach (AddressBook ab in abList)
            {
                if ((!forceABParameterInURL) || (ab.Name.Value.ToUpperInvariant() == specifiedABWorkspace.ToUpperInvariant()))
                {
                    dict.Add(ab, ab.DisplayName);
                    abAvailable = true;
                }
            }
            dict = dict.OrderBy(pair => pair.Value).ToDictionary(pair => pair.Key, pair => pair.Value);
            var abs = dict.Keys.ToList();
            abList.Clear();
            abArrayList = new ArrayList();
            foreach (AddressBook ab in abs)
            {
                abList.Add(ab);
                abArrayList.Add(dict[ab]);
            }

            return abAvailable;
        }

        private bool CheckSaasTrial(GlobalAccess ga, string sABName)
        {
            return true;
        }

        /// <summary>
        /// Looks up the workspace name in order: config AddressBook first, then the URL ab value
        /// only if config gave nothing, then in force mode the lastForcedDB cookie when still
        /// empty. forceABParameterInURL is assigned only when its config key exists. LoadACookie
        /// can return null when that cookie is absent. Example: no config value and ?ab=Sales,West
        /// gives "Sales".
        /// </summary>
        private static string GetSpecifiedWorkspace(HttpRequest Request, ref bool forceABParameterInURL, ref bool saveCookie)
		{
			string specifiedABWorkspace = "";
			
            if (ConfigurationSettings.AppSettings["forceABParameterInURL"] != null)
            {
                forceABParameterInURL = (ConfigurationSettings.AppSettings["forceABParameterInURL"].ToLower() == "true");
            }
			
			if (ConfigurationSettings.AppSettings["AddressBook"] != null)
            {
                specifiedABWorkspace = ConfigurationSettings.AppSettings["AddressBook"];
            }
            // url parameter will overwrite web.config setting.
            if (specifiedABWorkspace.Length == 0 && Request != null && Request.QueryString["ab"] != null)
            {
                specifiedABWorkspace = Request.QueryString["ab"];
				if (specifiedABWorkspace.Contains(","))
				{
					specifiedABWorkspace = specifiedABWorkspace.Split(',')[0];
				}
            }
			
			// saveCookie is raised only when force mode is on and a name was found before the
			// cookie fallback.
			if (forceABParameterInURL)
			{
				if (specifiedABWorkspace.Length == 0)
				{
					specifiedABWorkspace = LoadACookie(Request, "lastForcedDB");
				}
				else
				{
					saveCookie = true;
				}
			}

            return specifiedABWorkspace;
        }

        /// <summary>
        /// Resolves altoken through the token manager, which fills ws by reference. An empty user
        /// ID or an exception sets altoken back to null, which turns off the auto-login path in
        /// Page_Load. Otherwise the user ID goes into the form.
        /// </summary>
        private string GetAutoLoginWorkspace()
        {
            TokenManager tm = ValrariaSession.GetTokenManager(false, HttpContext.Current.Application);
            string ws = "";
            string prod = "", venderId = "", clientId = "";
            try
            {
                string uid = tm.GetUserIdentity(altoken, ref ws, ref prod, ref venderId, ref clientId);
                if (String.IsNullOrEmpty(uid))
                {
                    altoken = null;
                }
                else
                {
                    textUserid.Value = uid;
                }
            }
            catch
            {
                altoken = null;
            }
            
            return ws;
        }

        /// <summary>
        /// Applies only when the ab URL value matches Session WorkspaceName case-insensitively and
        /// one of ssopp, sscscase or sshotlist is present; "ss" is not checked here. It returns
        /// true only after redirecting, and any exception, such as a missing device type entry,
        /// gives false.
        /// </summary>
        private bool AlreadyLoggedInWithSearch()
        {
            try
            {
                if (Request.QueryString["ab"] != null && Request.QueryString["ab"] != string.Empty)
                {
                    string abName = Request.QueryString["ab"];
                    if (Session != null && Session["WorkspaceName"] != null &&
                        ((string)Session["WorkspaceName"]).ToLowerInvariant() == abName.ToLowerInvariant())
                    {
                        string deviceType = Session["__Max_Mobile_Device_Type__"].ToString();

                        string ssLink = "";
                        if (Request.QueryString["ssopp"] != null && Request.QueryString["ssopp"] != string.Empty)
                        {
                            ssLink = "ssopp=" + Request.QueryString["ssopp"].ToString();
                        }
                        else if (Request.QueryString["sscscase"] != null && Request.QueryString["sscscase"] != string.Empty)
                        {
                            ssLink = "sscscase=" + Request.QueryString["sscscase"].ToString();
                        }
                        else if (Request.QueryString["sshotlist"] != null && Request.QueryString["sshotlist"] != string.Empty)
                        {
                            ssLink = "sshotlist=" + Request.QueryString["sshotlist"].ToString();
                        }

                        if (ssLink.Length > 0)
                        {
                            User currentUser = (User)Session["__cu"];
                            string redirectStr = getRedirectURLForEmailNotificationLink(deviceType, currentUser, ssLink);

                            if (redirectStr.Length > 0 && redirectStr.StartsWith("_Max_Redir_URL_"))
                            {
                                string url = strAppPath + redirectStr.Replace("_Max_Redir_URL_", "");
                                Redirection.MobileRedirect(this, url);
                                return true;
                            }

                            return false;
                        }

                        return false;
                    }
                }

                return false;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Caches a true result in Application["customImageLoginLogo"], so the file check is
        /// skipped once the custom logo has been found. A false result is never stored, so the file
        /// is checked again on each request while it is absent. A missing entry makes the cast
        /// throw, which is caught and leaves false.
        /// </summary>
        private string GetLogoImage()
        {
            string ImageFileName = "";
            bool bCustomImage = false;

            try
            {
                bCustomImage = (bool)Application["customImageLoginLogo"];
            }
            catch (Exception)
            {
            }

            if ((bCustomImage == false) && (System.IO.File.Exists(Request.PhysicalApplicationPath + "CustomGraphics\\LoginCorporate.gif")))
            {
                bCustomImage = true;
                Application["customImageLoginLogo"] = bCustomImage;
            }

            if (bCustomImage == true)
            {
                ImageFileName = "CustomGraphics/LoginCorporate.gif";
            }
            else
            {
                ImageFileName = "Content/ABook/Images/login_logodefaultv19.png";
            }

            return ImageFileName;
        }

        #region Event Handling
        /// <summary>
        /// Checks run in order: the two fields must match, then no restricted character may appear,
        /// then the first character must be a letter. "1abc" fails the letter check because
        /// IndexOfAny returns 1. An empty password passes the first two checks and then fails the
        /// letter check with -1. Only a password passing all three is sent for the change.
        /// </summary>
        protected void performResetPW(Object sender, EventArgs e)
        {
            string newpw = this.textNewPW.Value;
            string confirmpw = this.textConfirmPW.Value;
            strResetPasswordMsg = "";

            if (newpw.CompareTo(confirmpw) != 0)
            {
                //password do not match
                strResetPasswordMsg = Resources.Wireless.MSG_LOGIN_PSWD_UNMATCHED;
            }
            else if (-1 < newpw.IndexOfAny("~`!@%^&*()-+={}[]|\\:;\"'?/<>,.\t".ToCharArray()))
            {
                //password contains restriction character, client side validation has checked this
                strResetPasswordMsg = Resources.Wireless.MSG_LOGIN_PSWD_RESTRICTION;
            }
            else if ((newpw.ToUpperInvariant().IndexOfAny("ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray())) != 0)
            {
                //password first character is not an alpha character, client side validation has checked this
                strResetPasswordMsg = Resources.Wireless.MSG_LOGIN_PSWD_FIRST_CHAR;
            }
            else
            {       
                // change password via AddressBookMaster.CompleteForcedPasswordChange()
                // throw MxException if failed
                IntPtr ctx = ValrariaSession.PushActivationContext();

                // The change uses the token loaded into sForcedPWChangeToken by Page_Load.
                AddressBookMaster abMaster = null;
                try
                {
                    abMaster = new AddressBookMaster();
                    abMaster.CompleteForcedPasswordChange(sForcedPWChangeToken, newpw);
                }
                catch (MxValidPasswordPolicyTokenException vptEx)
                {
                    strResetPasswordMsg = vptEx.ErrorMessage;
                    Session.Remove("pwt");
                    Session.Remove("RRRLIN");
                }
                catch (MxUserChangePasswordException)
                {
                    strResetPasswordMsg = Resources.Wireless.MSG_PSWD_UNABLE_TO_CHANGE;
                }
                catch ( MxException mxEx )
                {
                    strResetPasswordMsg = mxEx.ToString();
                }

                //restore activation context
                ValrariaSession.PopActivationContext(ctx);

                // Any failure message is parked in Session together with the upper-cased user ID,
                // and the same URL is reloaded so Page_Load can show them in reset mode.
                if (strResetPasswordMsg != null && strResetPasswordMsg.Length > 0)
                {
                    Session["loginResetPWMsg"] = strResetPasswordMsg;
                    Session["RRRLIN"] = textUserid.Value.ToUpper();
                    Response.Redirect(Request.Url.AbsoluteUri);
                    return;
                }

                // good password
                // clear session and proceed with login
                try
                {
                    // Removing the reset entries stops Page_Load from entering reset mode on the
                    // next request.
                    Session.Remove("pwt");
                    Session.Remove("RRRLIN");
                    Session.Remove("loginResetPWMsg");
                }
                catch (Exception)
                {
                }
                                
                // The new password is put in the password box so buildCookie can store it if
                // Remember Me is ticked.
                this.textPassword.Text = newpw;
                ErrorMessage = Resources.Wireless.MSG_LOGIN_SUCCESS;

                buildCookie();

                Session.Remove("sMaxAbkEY");
                Session.Remove("sMaxUserID");
                //Redirect user to newly designed screen
                Redirection.MobileRedirect(this, "/TPortNav.aspx");
            }
            // Reached with a message only from the three validation branches, which are handled
            // the same way as a failed change.
            if (strResetPasswordMsg != null && strResetPasswordMsg.Length > 0)
            {
                Session["loginResetPWMsg"] = strResetPasswordMsg;
                Session["RRRLIN"] = textUserid.Value.ToUpper();
                Response.Redirect(Request.Url.AbsoluteUri);
                return;
            }
        }

        /// <summary>
        /// Clears all reset-mode state and reloads, so Page_Load finds no token and shows the
        /// normal form.
        /// </summary>
        protected void performCancelResetPW(Object sender, EventArgs e)
        {
            Session.Remove("pwt");
            Session.Remove("RRRLIN");
            Session.Remove("loginResetPWMsg");
            Response.Redirect(Request.Url.AbsoluteUri);
        }

        /// <summary>
        /// Remembers or forgets the selected workspace key and user ID in Session, using the
        /// hidden-field index into abList.
        /// </summary>
        private void buildSession()
        {
            if (chkRememberMe.Checked == true)
            {
                string selectedIndex = this.textSelectedAB.Value;
                int n = Convert.ToInt32(selectedIndex);
                abKey = abList[n].Key;

                Session["sMaxAbkEY"] = abKey;
                Session["sMaxUserID"] = this.textUserid.Value;
            }
            else
            {
                // clear session for AB name, userid and pw
                Session["sMaxAbkEY"] = "";
                Session["sMaxUserID"] = "";
                Session.Remove("sMaxAbkEY");
                Session.Remove("sMaxUserID");
            }
        }

        /// <summary>
        /// With Remember Me ticked, stores the workspace key, user ID and encrypted password in one
        /// HttpOnly cookie that lasts ten years from today. Unticked, the existing cookie is
        /// expired ten days in the past with its value cleared.
        /// </summary>
        private void buildCookie()
        {
            if (chkRememberMe.Checked == true)
            {
                string selectedIndex = this.textSelectedAB.Value;
                int n = Convert.ToInt32(selectedIndex);
                abKey = abList[n].Key;

                HttpCookie loginCredentialsCookie =
                    Request.Cookies["MaxLoginCredentials"];
                if (loginCredentialsCookie == null)
                {
                    loginCredentialsCookie = new HttpCookie("MaxLoginCredentials");
                }

                // Set the expiry time
                loginCredentialsCookie.Expires = DateTime.Today.AddYears(10);

                // set the cookie values (don't worry about expiring them all @ once)
                loginCredentialsCookie["MaxAbkEY"] = abKey;
                loginCredentialsCookie["MaxUserID"] = textUserid.Value;
                loginCredentialsCookie.HttpOnly = true;
                {
                    // The key is the current day, hour, minute and second, for example "05140327",
                    // and is stored beside the password as MaxKCode so getPassword can decrypt it.
                    DateTime now = System.DateTime.Now;
                    // very simple encryption
                    string encryptCode = now.ToString("ddHHmmss");
                    string password = textPassword.Text;
                    // Set replaces a response cookie of the same name, and Add is used otherwise.
                    string encryptedString = MaxData.EncryptString(password, encryptCode);
                    loginCredentialsCookie["MaxUserPW"] = encryptedString;
                    loginCredentialsCookie["MaxKCode"] = encryptCode;
                    if (Response.Cookies["MaxLoginCredentials"] != null)
                    {
                        Response.Cookies.Set(loginCredentialsCookie);
                    }
                    else
                    {
                        Response.Cookies.Add(loginCredentialsCookie);
                    }
                }
            }
            else
            {
                HttpCookie loginCredentialsCookie =
                    Request.Cookies["MaxLoginCredentials"];
                if (loginCredentialsCookie != null)
                {
                    Request.Cookies.Remove("MaxAbkEY");
                    Request.Cookies.Remove("MaxUserID");
                    Request.Cookies.Remove("MaxUserPW");
                    loginCredentialsCookie.Expires = DateTime.Now.AddDays(-10);
                    loginCredentialsCookie.Value = null;
                    Response.SetCookie(loginCredentialsCookie);
                }
            }
            // Domain and security attributes are applied after the cookie has been placed in the
            // response.
            CookieScope.SetCookieDomainSecurity(System.Web.HttpContext.Current, "MaxLoginCredentials");
        }
		
        #endregion

        /// <summary>
        /// Page method called by script and by Page_Load. abindex indexes the sorted list in
        /// Session, and rememberme "1" means remember. It returns an error text, "" for success, or
        /// a "_Max_Redir_URL_"-prefixed path taken from the start-up option or an email link. On
        /// success Session holds the token, user, workspace, device type and string resources, and
        /// the credential cookie is written or expired.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string ajLogin(string abindex, string userid, string userpw, string rememberme, string SaaSCustomerID, string deviceType, string emailLink)
        {
            StringWrapper SW = new StringWrapper();

            string abN = abindex;
            int N = Convert.ToInt32(abN);
            HttpContext.Current.Session["_Reg_Free_COM_Manifiest_File_"] = HttpContext.Current.Server.MapPath("~/bin/Wireless.dll.manifest");

            IntPtr ctx = ValrariaSession.PushActivationContext();

            GlobalAccess globalAccess = new GlobalAccess();

            //The server may didn't restart or additional AB added to ma config db after login page running between 2 redirect pages.
            //Solution : HttpContext.Current.Session["MaxAbList"]== null in transfer page, redirects to inital login message page.
            System.Web.SessionState.HttpSessionState Session = HttpContext.Current.Session;
            // When Session has no list, it is rebuilt the same way Page_Load builds it, but it is
            // not stored back.
            AddressBookList abList = (AddressBookList)Session["MaxAbList"];
            if (abList == null)
            {
                bool forceABParameterInURL = false;
                bool saveCookie = false;
                string specifiedABWorkspace = GetSpecifiedWorkspace(HttpContext.Current.Request, ref forceABParameterInURL, ref saveCookie);

                abList = globalAccess.ReadAddressBookList(specifiedABWorkspace);
                if (abList != null && abList.Count > 0)
                {
                    bool abAvailable = false;
                    ArrayList abArrayList = null;
                    abAvailable = SortAbList(ref abList, ref abArrayList, forceABParameterInURL, specifiedABWorkspace, abAvailable);
                }
            }

            string abName = abList[N].Name.Value;
			string abKey = abList[N].Key;

            // A workspace that needs Windows authentication signs in through LoginAuth without the
            // submitted user ID or password.
            bool bUseWindowsAuth = abList[N].RequiresWindowsAuthentication;

            // token string
            string tok = "";
            string error = "";
            
            string uid = userid;
            string upw = userpw;
            string ss = "";

            AddressBookMaster abMaster = null;
            User currentUser = null;

            TokenManager tm = ValrariaSession.GetTokenManager(bUseWindowsAuth, HttpContext.Current.Application);

            // ss is the encrypted password from the cookie; it is used to tell whether the
            // password field still holds the prefilled value.
            HttpCookie loginCredentialsCookie =
                HttpContext.Current.Request.Cookies["MaxLoginCredentials"];
            if (loginCredentialsCookie != null)
            {
                ss = loginCredentialsCookie["MaxUserPW"];
            }

            try
            {
                // User IDs EMAILUSER and WEBUSER are rejected in any case. The exception reaches
                // the general catch, so its Message is returned as the error.
                string testUid = uid.ToUpperInvariant();
                if (testUid == "EMAILUSER" || testUid == "WEBUSER")
                {
                    ValrariaSession.PopActivationContext(ctx);
                    throw new LoginDisabledException(testUid);
                }

                if (bUseWindowsAuth)
                {
                    tok = Valraria.Authentication.LoginManagerSQL.LoginAuth(tm, abName, "", "", Valraria.Authentication.LoginManager.AppType.Wireless);
                }
                else
                {
                    // A submitted password equal to the cookie's encrypted text means the prefill
                    // was left untouched, so the decrypted password is used. For example, a cookie
                    // value "X1" posted back as "X1" is decrypted.
                    if (rememberme == "1" && userpw == ss)
                    {
                        upw = getPassword();
                    }

                    // The token loses its first character, as in LoadSSO. GetUserIdentity
                    // overwrites abName by reference with the token's workspace before a new token
                    // is issued.
                    if (HttpContext.Current.Request.QueryString["altoken"] != null && HttpContext.Current.Request.QueryString["altoken"] != string.Empty)
                    {
                        string token = HttpContext.Current.Request.QueryString["altoken"].Substring(1);
                        string prod = "", venderId = "", clientId = "";
                        string uidTemp = tm.GetUserIdentity(token, ref abName, ref prod, ref venderId, ref clientId);
                        tok = tm.GetToken(uidTemp, abName, prod, "", "", false);
                    }
                    else
                    {
                        try
                        {
                            // An empty user ID or password raises LoginException so it goes
                            // through the same retry and error handling as a rejected password.
                            if (String.IsNullOrEmpty(uid) || String.IsNullOrEmpty(upw))
                            {
                                throw new LoginException("");
                            }
                            tok = Valraria.Authentication.LoginManagerSQL.Login(tm, abName, uid, upw, "", "", Valraria.Authentication.LoginManager.AppType.Wireless);
                        }
                        catch (LoginException ex)
                        {
                            // If the failed attempt used the cookie-decrypted password, one retry
                            // uses the submitted value. A second failure, or any other case,
                            // rethrows.
                            if (rememberme == "1" && upw != userpw && !string.IsNullOrEmpty(uid) && !string.IsNullOrEmpty(userpw))
                            {
                                upw = userpw;
                                tok = Valraria.Authentication.LoginManagerSQL.Login(tm, abName, uid, upw, "", "", Valraria.Authentication.LoginManager.AppType.Wireless);
                            }
                            else
                            {
                                throw ex;
                            }
                        }
                    }
                }

                // The token is split by reference into the user ID, database, server, app and
                // vendor fields kept in Session.
                HashSaltTokenRefresh hashSalt = new HashSaltTokenRefresh();
                hashSalt.UserId = tm.GetUserIdentity(tok, ref hashSalt.Database, ref hashSalt.Server,
                    ref hashSalt.AppId, ref hashSalt.VendorId);
                Session["HashSaltTokenRefresh"] = hashSalt;

                // The AddressBookMaster is tied to the workspace key; its mandatory fields and
                // custom strings are refreshed before the user access is created from the token.
                abMaster = new AddressBookMaster(abKey);

                abMaster.RefreshMandatoryFields(tok);
                abMaster.ReadPortalSharedCustomizedStrs(tok);
                UserAccess ua = abMaster.CreateUserAccess(tok);

                currentUser = ua.ReadLoggedInUser();

                Session.Add("CurrentAddressBookKey", abKey);
                Session.Add("WorkspaceName", abName);
                Session.Add("loginString", tok);

                Session.Add("IsNtAuthentication", bUseWindowsAuth);
                Session.Add("__ValrariaWebAPIUseWindows", bUseWindowsAuth);

                Session.Add("__cu", currentUser);
                //WCF user
                Session.Add("loggedInUserID", currentUser.UserId.Value);

                Session.Add("__Max_Mobile_Device_Type__", deviceType );

                ValrariaSession.AbMaster = abMaster;

                // A device type ending in "_f" forces a mode. "phone_f" sets the smartphone flag
                // and stores "phone", while "tablet_f" sets the tablet flag and stores "tablet".
                // Any other value removes both flags and keeps the type as passed.
                if (deviceType != null && deviceType.Length > 0 && deviceType.EndsWith("_f"))
                {
                    if (deviceType.StartsWith("phone"))
                    {
                        if (Session["__max_mobile_access_force_smartphone__"] != null)
                        {
                            Session["__max_mobile_access_force_smartphone__"] = "true";
                        }
                        else
                        {
                            Session.Add("__max_mobile_access_force_smartphone__", "true");
                        }
                        Session["__Max_Mobile_Device_Type__"] = "phone";
                    }
                    else if (deviceType.StartsWith("tablet"))
                    {
                        if (Session["__max_mobile_access_force_tablet__"] != null)
                        {
                            Session["__max_mobile_access_force_tablet__"] = "true";
                        }
                        else
                        {
                            Session.Add("__max_mobile_access_force_tablet__", "true");
                        }
                        Session["__Max_Mobile_Device_Type__"] = "tablet";
                    }
                }
                else
                {
                    if (Session["__max_mobile_access_force_smartphone__"] != null)
                    {
                        Session.Remove("__max_mobile_access_force_smartphone__");
                    }
                    if (Session["__max_mobile_access_force_tablet__"] != null)
                    {
                        Session.Remove("__max_mobile_access_force_tablet__");
                    }
                }

                // The time zone helper is set up for the signed-in user before any page shows
                // dates.
                Valraria.Portal.Shared.TimeZoneHelper.InitializeTimeZoneHelper(currentUser.Key, ua, 0);

                StrResourceMgr strMgr = (StrResourceMgr)Session["StringResourceManager"];
                // The manager read from Session is replaced by a new one built from the shared and
                // wireless resources plus this workspace's customized strings, and it is stored in
                // Session.
                strMgr = new StrResourceMgr(RenvaZa.CustomizationModuleType.Wireless, Resources.PortalShared.ResourceManager, Resources.Wireless.ResourceManager, HttpContext.Current);
                strMgr.InitAddressBookCustomizedStrings(abMaster, tok);
                Session.Add("StringResourceManager", strMgr);

                Session.Add("__customStringBackAltText", strMgr.GetString(-1, "GEN_TXT_BACK", true));
                Session.Add("__customStringPortalHomeAltText", strMgr.GetString(-1, "GEN_TXT_PORTAL_HOME", true));
                Session.Add("__customStringABookAltText", strMgr.GetString(-1, "GEN_TXT_ADDR_BOOK", true));
                Session.Add("__customOppAltText", strMgr.GetString(-1, "GEN_TXT_OPPS", true));
                Session.Add("__customCSCasesAltText", strMgr.GetString(-1, "GEN_TXT_CSCASES", true));
                Session.Add("__customStringCalAltText", strMgr.GetString(-1, "GEN_TXT_CALENDAR", true));
                Session.Add("__customCLibraryAltText", strMgr.GetString(-1, "GEN_TXT_CLIBRARY", true));
                Session.Add("__customDashboardsAltText", strMgr.GetString(-1, "GEN_TXT_DASHBOARDS", true));

                // The sign-in is logged with the browser name, session ID and session timeout.
                abMaster.LogUserSignIn(currentUser.Key, "MA_WIRELESS", Utilities.BrowserName(HttpContext.Current.Request), Session.SessionID, Session.Timeout, tok);
            }
            catch (MxDbServerRunningException)
            {
                // Each known failure maps to a customizable login message. Any other exception
                // returns its raw Message.
                error = SW.CustomLoginString("MSG_LOGIN_DB_UNAVAILABLE");
            }
            catch (CompatibleDbVersionException compEx)
            {
                if (compEx.ErrorDetail.CompareTo("NEW") == 0)
                {
                    error = SW.CustomLoginString("MSG_LOGIN_ADDR_BOOK_UPGRADED");
                }
                else if (compEx.ErrorDetail.CompareTo("OLD") == 0)
                {
                    error = SW.CustomLoginString("MSG_LOGIN_ADDR_BOOK_OLD");
                }
            }
            catch (LoginException)
            {
                error = SW.CustomLoginString("Ex_Login");
            }
            catch (LockedOutException)
            {
                error = SW.CustomLoginString("MSG_LOCKED_OUT");
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            ValrariaSession.PopActivationContext(ctx);

            // On failure only the Session selection is updated, so a later postback can preselect
            // the workspace; the cookie is left as it is.
            if (error.Length > 0)
            {
                // build session
                buildSession(rememberme == "1", abKey, userid);

                return error;
            }

            // configurable maximum record count for filters
            int ThresholdRecords = 0;
            // A missing or non-numeric ThresholdRecordsForFilter setting gives 5.
            try
            {
                ThresholdRecords = int.Parse(ConfigurationSettings.AppSettings["ThresholdRecordsForFilter"]);
            }
            catch (Exception)
            {
                ThresholdRecords = 5;
            }

            // If upw still equals the cookie's encrypted text, it is decrypted so the rebuilt
            // cookie encrypts the plain password.
            if (upw == ss)
            {
                //If Store Password was  check, decrypt stored password
                upw = getPassword();
            }

            // build cookie
            buildajCookie(rememberme == "1", abKey, userid, upw);

            // The filter threshold is cached in Session for the content pages.
            Session.Add("__config_thresholdrecordsforfilter", ThresholdRecords);

            // clear session
            Session.Remove("sMaxAbkEY");
            // After success the remembered Session selection is no longer needed.
            Session.Remove("sMaxUserID");

            // Mark Valraria session cookie with Secure and set Domain attribute 
            CookieScope.PreventSessionFixation_New("valrariamobileaccess");

            string strPref = "";

            // The per-user "Mobile StartUp Option" picks the landing page. Any exception here,
            // including a non-numeric option, is swallowed and returns the value reached so far.
            try
            {
                var tempConfigAccess = abMaster.CreateConfigSettingAccess(tok);

                var lastUpdatePref = new LastContactPref();
                lastUpdatePref.Read(tempConfigAccess);
                Session["__LastContactUpdatePref"] = lastUpdatePref;

                User userObj = Session["__cu"] as User;
                ConfigSetting tempSetting = tempConfigAccess.GetConfigSetting("", userObj.UserId.Value, "Mobile StartUp Option", "Option");

                if (tempSetting != null)
                {
                    string sStartupOption = tempSetting.StringValue.Value;

                    // Values 1 to 3 open the contact, opportunity or case search results, using
                    // the table page on tablets; 4 opens the calendar and 5 the dashboards. Home
                    // or any other number leaves "". For example, option "2" with "tablet_f" gives
                    // the Opportunities TSearchResultsTable page.
                    if (sStartupOption != StartUpOption.OptionValue.Home.ToString())
                    {
                        int optionValue = int.Parse(sStartupOption);
                        switch (optionValue)
                        {
                            case 1:
                                strPref = "_Max_Redir_URL_/Content/ABook/TSearchResults.aspx";
                                if (deviceType.StartsWith("tablet"))
                                {
                                    strPref = "_Max_Redir_URL_/Content/ABook/TSearchResultsTable.aspx";
                                }
                                break;
                            case 2:
                                strPref = "_Max_Redir_URL_/Content/Opportunities/TSearchResults.aspx";
                                if (deviceType.StartsWith("tablet"))
                                {
                                    strPref = "_Max_Redir_URL_/Content/Opportunities/TSearchResultsTable.aspx";
                                }
                                break;
                            case 3:
                                strPref = "_Max_Redir_URL_/Content/CSCases/TSearchResults.aspx";
                                if (deviceType.StartsWith("tablet"))
                                {
                                    strPref = "_Max_Redir_URL_/Content/CSCases/TSearchResultsTable.aspx";
                                }
                                break;
                            case 4:
                                strPref = "_Max_Redir_URL_/Content/Calendar/TDefault.aspx";
                                break;
                            case 5:
                                strPref = "_Max_Redir_URL_/Content/Dashboards/TDefault.aspx";
                                break;
                        }
                    }
                }

                //For email notification link join meeting.
                string tempPref = getRedirectURLForEmailNotificationLink(deviceType, currentUser, emailLink);
                // An email-link target, when one is found, overrides the start-up page.
                if (tempPref.Length > 0)
                {
                    strPref = tempPref;
                }
            }
            catch (Exception)
            {
            }

            return strPref;
        }

        /// <summary>
        /// Picks the target page from the link's prefix and stores the text after it as the search
        /// string in Session. For example, "ssopp=ACME" stores "ACME" in __opp_srchstr and targets
        /// opportunity results. A null link or device type throws, is caught, and gives "".
        /// </summary>
        private static string getRedirectURLForEmailNotificationLink(string deviceType, User currentUser, string emailLink)
        {
            string strPref = "";
            try
            {
                // IndexOf(...) == 0 means a prefix match; "ssopp=..." does not start with "ss=",
                // so the branches never overlap.
                if (emailLink.IndexOf("ss=") == 0)
                {
                    strPref = "_Max_Redir_URL_/Content/ABook/TSearchResults.aspx";
                    if (deviceType.StartsWith("tablet"))
                    {
                        strPref = "_Max_Redir_URL_/Content/ABook/TSearchResultsTable.aspx";
                    }

                    HttpContext.Current.Session["__ab_srchstr"] = emailLink.Substring(3);
                }
                else if (emailLink.IndexOf("ssopp=") == 0)
                {
                    strPref = "_Max_Redir_URL_/Content/Opportunities/TSearchResults.aspx";
                    if (deviceType.StartsWith("tablet"))
                    {
                        strPref = "_Max_Redir_URL_/Content/Opportunities/TSearchResultsTable.aspx";
                    }

                    HttpContext.Current.Session["__opp_srchstr"] = emailLink.Substring(6);
                }
                else if (emailLink.IndexOf("sscscase=") == 0)
                {
                    strPref = "_Max_Redir_URL_/Content/CSCases/TSearchResults.aspx";
                    if (deviceType.StartsWith("tablet"))
                    {
                        strPref = "_Max_Redir_URL_/Content/CSCases/TSearchResultsTable.aspx";
                    }

                    HttpContext.Current.Session["__cscase_srchstr"] = emailLink.Substring(9);
                }
                else if (emailLink.IndexOf("sshotlist=") == 0)
                {
                    // sshotlist expects the form KEY("..."). For example, KEY("abc") has length
                    // 10, and Substring(5, 3) yields abc.
                    string temp = emailLink.Substring(10);
                    if (temp.StartsWith("KEY(\"") && temp.EndsWith("\")"))
                    {
                        string key = temp.Substring(5, temp.Length - 7);
                        try
                        {
                            MxKey displayKey = new MxKey(key);

                            bool isTask = displayKey.IsForObject("Task");
                            // The key is JavaScript-encoded before it goes into the query string.
                            // It opens the task page when MxKey reports a Task and the appointment
                            // page otherwise, and an invalid key leaves "".
                            string encodedKey = System.Web.HttpUtility.JavaScriptStringEncode(key);
                            if (isTask)
                            {
                                strPref = "_Max_Redir_URL_/Content/Calendar/TDetailsTask.aspx?key=" + encodedKey + "&openedFromCalendar=true";
                            }
                            else
                            {
                                strPref = "_Max_Redir_URL_/Content/Calendar/TDetailsAppt.aspx?key=" + encodedKey + "&openedFromCalendar=true";
                            }
                        }
                        catch
                        {
                        }
                    }

                }
            }
            catch (Exception)
            {
            }

            return strPref;
        }

        /// <summary>
        /// Same cookie rules as buildCookie, but driven by explicit values so the static ajLogin
        /// can call it. When forgetting, MaxKCode is also listed for removal.
        /// </summary>
        private static void buildajCookie(bool rememberme, string abkey, string uid, string upw)
        {
            if (rememberme == true)
            {
                HttpCookie loginCredentialsCookie =
                    HttpContext.Current.Request.Cookies["MaxLoginCredentials"];
                if (loginCredentialsCookie == null)
                {
                    loginCredentialsCookie = new HttpCookie("MaxLoginCredentials");
                }

                // Set the expiry time
                loginCredentialsCookie.Expires = DateTime.Today.AddYears(10);

                // set the cookie values (don't worry about expiring them all @ once)
                loginCredentialsCookie["MaxAbkEY"] = abkey;
                loginCredentialsCookie["MaxUserID"] = uid;
                loginCredentialsCookie.HttpOnly = true;
                {
                    // The day, hour, minute and second form the encryption key, which is stored as
                    // MaxKCode for getPassword.
                    DateTime now = System.DateTime.Now;

                    // very simple encryption
                    string encryptCode = now.ToString("ddHHmmss");
                    string password = upw;
                    string encryptedString = MaxData.EncryptString(password, encryptCode);
                    loginCredentialsCookie["MaxUserPW"] = encryptedString;
                    loginCredentialsCookie["MaxKCode"] = encryptCode;
                    if (HttpContext.Current.Response.Cookies["MaxLoginCredentials"] != null)
                    {
                        HttpContext.Current.Response.Cookies.Set(loginCredentialsCookie);
                    }
                    else
                    {
                        HttpContext.Current.Response.Cookies.Add(loginCredentialsCookie);
                    }
                }
            }
            else
            {
                HttpCookie loginCredentialsCookie =
                    HttpContext.Current.Request.Cookies["MaxLoginCredentials"];
                if (loginCredentialsCookie != null)
                {
                    HttpContext.Current.Request.Cookies.Remove("MaxAbkEY");
                    HttpContext.Current.Request.Cookies.Remove("MaxUserID");
                    HttpContext.Current.Request.Cookies.Remove("MaxUserPW");
                    HttpContext.Current.Request.Cookies.Remove("MaxKCode");
                    loginCredentialsCookie.Expires = DateTime.Now.AddDays(-10);
                    loginCredentialsCookie.Value = null;
                    HttpContext.Current.Response.SetCookie(loginCredentialsCookie);
                }
            }

            CookieScope.SetCookieDomainSecurity(HttpContext.Current, "MaxLoginCredentials");
        }

        /// <summary>
        /// Static counterpart of buildSession that takes its values as arguments, for ajLogin's
        /// failure path.
        /// </summary>
        private static void buildSession(bool rememberme, string abkey, string uid)
        {
            if (rememberme == true)
            {
                HttpContext.Current.Session["sMaxAbkEY"] = abkey;
                HttpContext.Current.Session["sMaxUserID"] = uid;
            }
            else
            {
                // clear session for AB name, userid and pw
                HttpContext.Current.Session["sMaxAbkEY"] = "";
                HttpContext.Current.Session["sMaxUserID"] = "";
                HttpContext.Current.Session.Remove("sMaxAbkEY");
                HttpContext.Current.Session.Remove("sMaxUserID");
            }
        }

        /// <summary>
        /// Page method that always returns three items: the hide-auto-login flag, then the cookie's
        /// user ID and encrypted password when the cookie's MaxAbkEY equals the selected workspace
        /// key. Otherwise the second and third items are two empty strings.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static System.Collections.ArrayList getIsHideUserIDEncrPasswordByAB(string abindex)
        {
            IntPtr ctx = ValrariaSession.PushActivationContext();
            GlobalAccess globalAccess = new GlobalAccess();
            ValrariaSession.PopActivationContext(ctx);

            System.Collections.ArrayList arr = new System.Collections.ArrayList();
            System.Web.SessionState.HttpSessionState Session = HttpContext.Current.Session;
            AddressBookList abList = (AddressBookList)Session["MaxAbList"];
            if (abList == null)
            {
                bool forceABParameterInURL = false;
                bool saveCookie = false;
                string specifiedABWorkspace = GetSpecifiedWorkspace(HttpContext.Current.Request, ref forceABParameterInURL, ref saveCookie);

                abList = globalAccess.ReadAddressBookList(specifiedABWorkspace);
                if (abList != null && abList.Count > 0)
                {
                    bool abAvailable = false;
                    ArrayList abArrayList = null;
                    abAvailable = SortAbList(ref abList, ref abArrayList, forceABParameterInURL, specifiedABWorkspace, abAvailable);
                }
            }

            HttpCookie loginCredentialsCookie =
                    HttpContext.Current.Request.Cookies["MaxLoginCredentials"];

            // abindex must parse and fall within the list, or this throws to the caller.
            string selectedABKey = abList[int.Parse(abindex)].Key;

            string iniHideAutoLogin = HideMobileAutoLogin(selectedABKey);

            arr.Add(iniHideAutoLogin);
            if (loginCredentialsCookie != null)
            {
                string tmpKey = loginCredentialsCookie["MaxAbkEY"];
                if (tmpKey == selectedABKey)
                {
                    string tmpUserID = loginCredentialsCookie["MaxUserID"];
                    arr.Add(tmpUserID);
                    string userPW = loginCredentialsCookie["MaxUserPW"];
                    arr.Add(userPW);

                }
                else
                {
                    arr.Add("");
                    arr.Add("");
                }
            }
            else
            {
                arr.Add("");
                arr.Add("");
            }
            return arr;
        }

        /// <summary>
        /// Both MaxUserPW and MaxKCode must be non-empty to decrypt; otherwise "" is returned.
        /// </summary>
        private static string getPassword()
        {
            HttpCookie loginCredentialsCookie = HttpContext.Current.Request.Cookies["MaxLoginCredentials"];
            if (loginCredentialsCookie != null)
            {
                string pass = loginCredentialsCookie["MaxUserPW"];
                string decryptCode = loginCredentialsCookie["MaxKCode"];

                if ((pass != null) && (pass.Length > 0) && (decryptCode != null) && (decryptCode.Length > 0))
                {
                    string decryptString = MaxData.DecryptString(pass, decryptCode);
                    return decryptString;
                }
            }

            return "";
        }

        /// <summary>
        /// For a non-SAML session, an active external identity provider returns "true" first.
        /// Otherwise the workspace's Hide_Mobile_Auto_Login config value is returned lower-cased.
        /// An empty value, no list in Session or any exception gives "false".
        /// </summary>
        private static string HideMobileAutoLogin(string selectedABKey)
        {
            try
            {
                System.Web.SessionState.HttpSessionState Session = HttpContext.Current.Session;
                AddressBookList abList = (AddressBookList)Session["MaxAbList"];
                bool isSAMLLogin = (string)Session["__SAMLLogin"] == "true" ? true : false;

                if (!isSAMLLogin)
                {
                    string idpIsOn = CheckIDPIsOn(HttpContext.Current.Request, selectedABKey);
                    if (idpIsOn == "true")
                    {
                        return idpIsOn.ToLower();
                    }
                }

                if (abList != null && abList.Count > 0)
                {
                    foreach (AddressBook ab in abList)
                    {
                        if (ab.Key == selectedABKey)
                        {
                            IntPtr ctx = ValrariaSession.PushActivationContext();
                            GlobalAccess globalAccess = new GlobalAccess();
                            // The workspace's config value is read under the activation context
                            // and released before it is tested.
                            string hideAutoLogin = globalAccess.GetMaConfigString("", ab.Name.Value, "Hide_Mobile_Auto_Login");
                            ValrariaSession.PopActivationContext(ctx);

                            if (hideAutoLogin != null && hideAutoLogin.Length > 0)
                            {
                                return hideAutoLogin.ToLower();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return "false";
        }

        /// <summary>
        /// Registers the "idLoginDone" postback target with argument "JavaScript" during Render, so
        /// event validation accepts a postback that uses it.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            ClientScript.RegisterForEventValidation("idLoginDone", "JavaScript");
            base.Render(writer);
        }

        #region Web Form Designer generated code
        /// <summary>
        /// Runs InitializeComponent before the base page initialization.
        /// </summary>
        override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
            base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{   
		}
		#endregion

        /// <summary>
        /// Returns null when the cookie is absent, and GetSpecifiedWorkspace passes that null on to
        /// its caller.
        /// </summary>
        private static string LoadACookie(HttpRequest Request, string cookieName)
        {
            if (Request.Cookies[cookieName] != null)
            {
                return Request.Cookies[cookieName].Value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Writes a root-path cookie that lasts ten years from today, then applies the shared
        /// domain and security attributes.
        /// </summary>
        private void SaveACookie(String cookieName, String cookieValue)
        {
            HttpCookie myCookie = new HttpCookie(cookieName, cookieValue);
            myCookie.Expires = DateTime.Today.AddYears(10);
            myCookie.Path = "/";
            Response.Cookies.Add(myCookie);
            CookieScope.SetCookieDomainSecurity(System.Web.HttpContext.Current, cookieName);
        }

        /// <summary>
        /// Returns "false" whenever an altoken is present. Otherwise the workspace name comes from
        /// the ab URL value or, failing that, from the entry with selectedABKey. Only the first
        /// provider whose Id differs from the literal below is checked, and its Status of 1 gives
        /// "true".
        /// </summary>
        private static string CheckIDPIsOn(HttpRequest request, string selectedABKey)
        {
            string isOn = "false";

            if (request.QueryString["altoken"] == null || request.QueryString["altoken"] == string.Empty)
            {
                IntPtr ctx = ValrariaSession.PushActivationContext();
                GlobalAccess globalAccess = new GlobalAccess();
                ValrariaSession.PopActivationContext(ctx);

                string abName = null;
                System.Web.SessionState.HttpSessionState Session = HttpContext.Current.Session;
                AddressBookList abList = (AddressBookList)Session["MaxAbList"];
                if (abList == null)
                {
                    bool forceABParameterInURL = false;
                    bool saveCookie = false;
                    string specifiedABWorkspace = GetSpecifiedWorkspace(HttpContext.Current.Request, ref forceABParameterInURL, ref saveCookie);

                    abList = globalAccess.ReadAddressBookList(specifiedABWorkspace);
                    if (abList != null && abList.Count > 0)
                    {
                        bool abAvailable = false;
                        ArrayList abArrayList = null;
                        abAvailable = SortAbList(ref abList, ref abArrayList, forceABParameterInURL, specifiedABWorkspace, abAvailable);
                    }
                }


                if (request.QueryString["ab"] != null && request.QueryString["ab"] != string.Empty)
                {
                    abName = request.QueryString["ab"];
                }
                if (string.IsNullOrEmpty(abName))
                {
                    for (int i = 0; i < abList.Count; i++)
                    {
                        if (abList[i].Key == selectedABKey)
                        {
                            abName = abList[i].Name.Value;
                            break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(abName))
                {
                    List<Valraria.Authentication.IdPInfo> idps = Valraria.Authentication.LoginManagerSQL.GetIdps(abName);

                    // The break stops at the first non-matching provider whether or not it is
                    // active.
                    foreach (Valraria.Authentication.IdPInfo idp in idps)
                    {
                        if (idp.Id != "valraria")
                        {
                            if (idp.Status == 1)
                            {
                                isOn = "true";
                            }
                            break;
                        }
                    }
                }
            }

            return isOn;
        }

        /// <summary>
        /// Finds the Name of the workspace with abKey in the Session list, rebuilt if absent, and
        /// returns "" when no key matches.
        /// </summary>
        private string GetAddressBookName(GlobalAccess globalAccess, string abKey)
        {
            string strAbName = "";

            IntPtr ctx = ValrariaSession.PushActivationContext();
            GlobalAccess doGa = new GlobalAccess();
            ValrariaSession.PopActivationContext(ctx);

            string tmpAbSelectedIndex = textSelectedAB.Value;
            System.Web.SessionState.HttpSessionState Session = HttpContext.Current.Session;
            AddressBookList abList = (AddressBookList)Session["MaxAbList"];

            if (abList == null)
            {
                bool forceABParameterInURL = false;
                bool saveCookie = false;
                string specifiedABWorkspace = GetSpecifiedWorkspace(HttpContext.Current.Request, ref forceABParameterInURL, ref saveCookie);

                abList = doGa.ReadAddressBookList(specifiedABWorkspace);
                if (abList != null && abList.Count > 0)
                {
                    bool abAvailable = false;
                    ArrayList abArrayList = null;

                    abAvailable = SortAbList(ref abList, ref abArrayList, forceABParameterInURL, specifiedABWorkspace, abAvailable);
                }
            }

            foreach (AddressBook i in abList)
            {
                if (i.Key == abKey)
                {
                    strAbName = i.Name.Value;
                    break;
                }
            }

            return strAbName;
        }

        /// <summary>
        /// The ab URL value wins. Otherwise the Name at the hidden-field index is used, which must
        /// parse and fall within the list.
        /// </summary>
        private string GetDatabaseName()
        {
            IntPtr ctx = ValrariaSession.PushActivationContext();
            GlobalAccess doGa = new GlobalAccess();
            ValrariaSession.PopActivationContext(ctx);

            string tmpAbSelectedIndex = textSelectedAB.Value;
            string databaseName;

            System.Web.SessionState.HttpSessionState Session = HttpContext.Current.Session;
            AddressBookList abList = (AddressBookList)Session["MaxAbList"];
            if (abList == null)
            {
                bool forceABParameterInURL = false;
                bool saveCookie = false;
                string specifiedABWorkspace = GetSpecifiedWorkspace(HttpContext.Current.Request, ref forceABParameterInURL, ref saveCookie);

                abList = doGa.ReadAddressBookList(specifiedABWorkspace);
                if (abList != null && abList.Count > 0)
                {
                    bool abAvailable = false;
                    ArrayList abArrayList = null;
                    abAvailable = SortAbList(ref abList, ref abArrayList, forceABParameterInURL, specifiedABWorkspace, abAvailable);
                }
            }

            if (Request.QueryString["ab"] != null && Request.QueryString["ab"] != string.Empty)
            {
                databaseName = Request.QueryString["ab"];
            }
            else
            {
                databaseName = abList[int.Parse(tmpAbSelectedIndex)].Name.Value;
            }

            return databaseName;
        }

        /// <summary>
        /// Resolves the active provider ID for the current workspace and, only while SAML2Provider
        /// is still null, asks the SAML state manager for the provider address. Any failure is
        /// swallowed and leaves SAML2Provider null, so LoadSSO then does nothing.
        /// </summary>
        private void LoadSSOConfigSettings()
        {
            string databaseName = GetDatabaseName();
            string abKey = null;

            try
            {
                abKey = GetSSOProviderID(databaseName);

                if (SAML2Provider == null)
                {
                    string dbConnStr = "";
                    string dbType = "";

                    // VC6 COM+ components require manifest file to be loaded.
                    IntPtr ctx = ValrariaSession.PushActivationContext();
                    // The token database connection string and type are read under the activation
                    // context, then used to build the state manager.
                    MxToken.GetTokenConnectionStrings(ref dbConnStr, ref dbType);
                    ValrariaSession.PopActivationContext(ctx);

                    Valraria.Authentication.SAMLStateManager stateManager = new Valraria.Authentication.SAMLStateManager(dbConnStr, "OAuth2Authorization");
                    SAML2Provider = stateManager.GetSAMLAccess(databaseName, abKey);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// With checkMulti set, more than one workspace gives false. Otherwise, or without
        /// checkMulti, the result is CheckOnlySSoEnabled for the list.
        /// </summary>
        private bool AutoRedirectToSSO(bool checkMulti)
        {
            bool toSSO = false;

            IntPtr ctx = ValrariaSession.PushActivationContext();
            GlobalAccess doGa = new GlobalAccess();
            ValrariaSession.PopActivationContext(ctx);

            System.Web.SessionState.HttpSessionState Session = HttpContext.Current.Session;
            AddressBookList abList = (AddressBookList)Session["MaxAbList"];
            if (abList == null)
            {
                bool forceABParameterInURL = false;
                bool saveCookie = false;
                string specifiedABWorkspace = GetSpecifiedWorkspace(HttpContext.Current.Request, ref forceABParameterInURL, ref saveCookie);

                abList = doGa.ReadAddressBookList(specifiedABWorkspace);
                if (abList != null && abList.Count > 0)
                {
                    bool abAvailable = false;
                    ArrayList abArrayList = null;

                    abAvailable = SortAbList(ref abList, ref abArrayList, forceABParameterInURL, specifiedABWorkspace, abAvailable);
                }
            }

            if (checkMulti)
            {
                bool isMulti = CheckMultiDBs(abList);

                if (!isMulti)
                {
                    bool onlySSO = CheckOnlySSoEnabled(abList);
                    if (onlySSO)
                    {
                        toSSO = true;
                    }
                }
            }
            else
            {
                bool onlySSO = CheckOnlySSoEnabled(abList);
                if (onlySSO)
                {
                    toSSO = true;
                }
            }

            return toSSO;
        }

        /// <summary>
        /// Starts as true and inspects providers only when the list has exactly one workspace. An
        /// active provider with the literal Id below makes it false. An empty or multi-entry list,
        /// or one without that provider, stays true.
        /// </summary>
        private bool CheckOnlySSoEnabled(AddressBookList abList)
        {
            bool onlySSO = true;
            string dbName = null;

            if (abList.Count == 1)
            {
                foreach (AddressBook ab in abList)
                {
                    dbName = ab.Name.Value;

                    break;
                }
            }

            if (!string.IsNullOrEmpty(dbName))
            {
                List<Valraria.Authentication.IdPInfo> idps = Valraria.Authentication.LoginManagerSQL.GetIdps(dbName);

                foreach (Valraria.Authentication.IdPInfo idp in idps)
                {
                    if (idp.Id == "valraria")
                    {
                        if (idp.Status == 1)
                        {
                            onlySSO = false;
                        }

                        break;
                    }
                }
            }

            return onlySSO;
        }

        /// <summary>
        /// True for two or more workspaces, false for zero or one.
        /// </summary>
        private bool CheckMultiDBs(AddressBookList abList)
        {
            bool isMulti = false;

            if (abList.Count > 1)
            {
                isMulti = true;
            }

            return isMulti;
        }

        /// <summary>
        /// Builds the provider redirect. With app path "/root/mobile", joinPath becomes "/root" and
        /// ReturnPath "mobile". The current query, minus logout, sessionTimeout and ab as shown
        /// below, travels Base64-encoded in "parameters", and the workspace name travels as "id".
        /// </summary>
        private void LoadSSO()
        {
            if (!string.IsNullOrEmpty(SAML2Provider))
            {
                if (Request.QueryString["altoken"] == null || Request.QueryString["altoken"] == string.Empty)
                {
                    // Request.Url.Query starts with "?" when non-empty.
                    // GetQueryStringWithOutParameter returns a query without "?", so those results
                    // skip the ab removal below.
                    string path = Request.Url.Query;
					System.Web.SessionState.HttpSessionState Session = HttpContext.Current.Session;
					
					string app = Redirection.MobileApplicationPath(Request);
					int lastIndex = app.LastIndexOf("/");

					if (lastIndex >= 0)
					{
						string joinPath = app.Substring(0, lastIndex);
						string returnPath = app.Substring(lastIndex + 1);
										
						if (isLogout)
						{
							path = GetQueryStringWithOutParameter("logout");
						}

						if (isSessionTimeout)
						{
							path = GetQueryStringWithOutParameter("sessionTimeout");
						}

                        // For example, "?ab=Sales&ssopp=x" becomes "?ssopp=x", and "?ab=Sales"
                        // becomes "".
                        if (path.Contains("?"))
                        {
                            System.Collections.Specialized.NameValueCollection querystring = HttpUtility.ParseQueryString(path);
                            querystring.Remove("ab");
                            path = path.Substring(0, path.IndexOf('?'));
                            if (querystring.Count > 0)
                            {
                                path = string.Format("{0}?{1}", path, querystring);
                            }
                        }

                        string parameters = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(path));

						// An absolute provider address is used as is, and anything else is
						// appended to the parent of the application path.
						if (SAML2Provider.ToLowerInvariant().StartsWith("http://") || SAML2Provider.ToLowerInvariant().StartsWith("https://"))
						{
							joinPath = SAML2Provider;
						}
						else
						{
							joinPath = joinPath + "/" + SAML2Provider;
						}

						joinPath = joinPath + "?id=" + Server.UrlEncode(GetDatabaseName()) + "&ReturnPath=" + returnPath + "&parameters=" + Server.UrlEncode(parameters);

						Session.Add("__SAMLLogin", "true");
			            // The redirect does not end the response, so Page_Load keeps running after
			            // LoadSSO returns.
			            Response.Redirect(joinPath, false);
					}
                }
                else
                {
                    // Returning from the provider with an altoken stores it minus its first
                    // character, which Page_Load then uses for automatic sign-in.
                    altoken = Request.QueryString["altoken"].Substring(1);
                }
            }
        }

        /// <summary>
        /// Returns the current query string without the named key and without a leading "?". For
        /// example, "logout=true&amp;ab=x" with "logout" gives "ab=x".
        /// </summary>
        protected string GetQueryStringWithOutParameter(string parameter)
        {
            System.Collections.Specialized.NameValueCollection queryString = HttpUtility.ParseQueryString(Request.QueryString.ToString());

            queryString.Remove(parameter);

            return queryString.ToString();
        }

        /// <summary>
        /// The button follows the same two-step order as the automatic path: load the provider
        /// first, then redirect.
        /// </summary>
        protected void SMALButton_Click(object sender, EventArgs e)
        {
            LoadSSOConfigSettings();
            LoadSSO();
        }

        /// <summary>
        /// Returns the Id of the first active provider that differs from the literal, or the
        /// literal itself when none is active.
        /// </summary>
        private string GetSSOProviderID(string abName)
        {
            string abKey = "valraria";
            List<Valraria.Authentication.IdPInfo> idps = Valraria.Authentication.LoginManagerSQL.GetIdps(abName);

            foreach (Valraria.Authentication.IdPInfo idp in idps)
            {
                if (idp.Id != "valraria" && idp.Status == 1)
                {
                    abKey = idp.Id;

                    break;
                }
            }

            return abKey;
        }

        /// <summary>
        /// Page method returning a JSON array with abName, Id, Name, Status and LoginURL for each
        /// identity provider of the selected workspace. The array is empty if no entry has the
        /// selected key.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string ReadDatabaseName(string abindex)
        {
            jsonArray jarry = new jsonArray();
            string abName = "";

            IntPtr ctx = ValrariaSession.PushActivationContext();
            GlobalAccess globalAccess = new GlobalAccess();
            ValrariaSession.PopActivationContext(ctx);         

            System.Web.SessionState.HttpSessionState Session = HttpContext.Current.Session;
            AddressBookList abList = (AddressBookList)Session["MaxAbList"];
            if (abList == null)
            {
                bool forceABParameterInURL = false;
                bool saveCookie = false;
                string specifiedABWorkspace = GetSpecifiedWorkspace(HttpContext.Current.Request, ref forceABParameterInURL, ref saveCookie);

                abList = globalAccess.ReadAddressBookList(specifiedABWorkspace);
                if (abList != null && abList.Count > 0)
                {
                    bool abAvailable = false;
                    ArrayList abArrayList = null;

                    abAvailable = SortAbList(ref abList, ref abArrayList, forceABParameterInURL, specifiedABWorkspace, abAvailable);
                }
            }

            // abindex must parse and fall within the list, or this throws to the caller.
            string selectedABKey = abList[int.Parse(abindex)].Key;

            foreach (AddressBook ab in abList)
            {
                if (ab.Key == selectedABKey)
                {
                    abName = ab.Name.Value;

                    List<Valraria.Authentication.IdPInfo> idps = Valraria.Authentication.LoginManagerSQL.GetIdps(abName);

                    foreach (Valraria.Authentication.IdPInfo idp in idps)
                    {
                        jsonObject jo = new jsonObject();
                        jo.AddAttribute("abName", abName);
                        jo.AddAttribute("Id", idp.Id);
                        jo.AddAttribute("Name", idp.Name);
                        jo.AddAttribute("Status", idp.Status);
                        jo.AddAttribute("LoginURL", idp.Login);

                        jarry.AddObject(jo);
                    }

                    break;
                }
            }

            return jarry.ToString();
        }

        /// <summary>
        /// Gives the static page methods the same override-then-resource lookup as the page's
        /// CustomLoginString, built from the current HTTP context on construction.
        /// </summary>
        internal class StringWrapper
        {
            private StrResourceMgr m_StrResMgr;
            private Dictionary<string, string> CustomStrings;
            public StringWrapper()
            {
                m_StrResMgr = new StrResourceMgr(CustomizationModuleType.Wireless, null, Resources.Wireless.ResourceManager, HttpContext.Current);

                CustomStrings = SessionManagement.ReadLoginPageCustomStrings(HttpContext.Current.Application, HttpContext.Current.Request);
            }

            public string CustomLoginString(string ID)
            {
                string resourceString = m_StrResMgr.GetString(-1, ID, true);
                string customString = null;

                if (CustomStrings.ContainsKey(ID))
                {
                    customString = CustomStrings[ID];
                }

                if (!String.IsNullOrEmpty(customString))
                {
                    return customString;
                }
                else
                {
                    return resourceString;
                }
            }
        }
    }
}
