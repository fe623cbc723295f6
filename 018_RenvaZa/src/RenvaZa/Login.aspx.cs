/*
 * Runs the portal login page. On a first request it checks the license state, which may redirect
 * to the trial status page. It then resets the session and fills the address book dropdown, where
 * each value is the book key prefixed with 'W' (Windows authentication) or 'S' (SQL
 * authentication). A postback runs AttemptToLogin, which gets a login string through the token
 * manager or LoginManagerSQL, builds an AddressBookMaster, fills the session and redirects onward.
 * The SSO path goes through LoadSSOConfigSettings and LoadSSO: these resolve SAML2Provider and
 * either redirect to it or, when the request returns with an altoken, keep that token for
 * AttemptToLogin. Page_Load must build oGlobalAccess and run the SSO steps before the panel and
 * login code, because those read oGlobalAccess and altoken.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using RenvaZa;
using Valraria.Data;
using Valraria.Portal.Shared;
using Valraria.Web;
using Valraria.Authentication;
using Valraria.License;


namespace RenvaZa
{
    public partial class LoginPage : System.Web.UI.Page
    {
        /// <summary>
        /// Built fresh on every request in Page_Load, between a push and a pop of the activation
        /// context. It is then used to read the address book list and global settings.
        /// </summary>
        private GlobalAccess oGlobalAccess;
        /// <summary>
        /// Set only inside AttemptToLogin from the chosen address book key and also stored in
        /// ValrariaSession.AbMaster. LoadPreferences reads it, so it must be assigned first.
        /// </summary>
        private AddressBookMaster Master;
        private User oUser;
        /// <summary>
        /// Login token for the current attempt, passed to every Master call. It is reset to empty
        /// at the start of each non-new-book attempt.
        /// </summary>
        private String LoginString;
        /// <summary>
        /// Stays null until LoadSSOConfigSettings fills it. A non-empty value makes LoadSSO hide
        /// the main panel and redirect to or accept SSO.
        /// </summary>
        private String SAML2Provider;
        /// <summary>
        /// Set by LoadSSO from the altoken query value without its first character. When non-null,
        /// the first request hides both panels and AttemptToLogin takes the identity from this
        /// token instead of the form.
        /// </summary>
        private String altoken;

        /// <summary>
        /// Copies localized resource strings into the page controls and into the protected fields
        /// that the markup prints. It runs on every request, postbacks included.
        /// </summary>
        private void SetInterfaceStrings()
        {
            pageTitle.Text = Resources.Internal.GEN_PORTAL_PAGE_TITLE;
            interfaceStringLoginTo = Resources.RenvaZa.FLD_LOGIN_LOGINTO;
            interfaceStringUserID = Resources.RenvaZa.FLD_LOGIN_USERID;
            interfaceStringPswd = Resources.RenvaZa.FLD_LOGIN_PSWD;
            interfaceStringWait = Resources.RenvaZa.GEN_LOGIN_WAIT;
            interfaceStringSSOSection = Resources.RenvaZa.GEN_TXT_OR;
            cbRememberMe.Text = Resources.RenvaZa.GEN_LOGIN_REMEMBER_ME;
            hidSSoTxt.Value = Resources.RenvaZa.GEN_PORTAL_LOG_IN_WITH;
        }

        protected void Page_Load(Object sender, EventArgs e)
        {
            SetInterfaceStrings();

            // The license check and the SSO URL setup happen only on the first GET, not on
            // postbacks.
            if (!IsPostBack)
            {
                LicenseControl licenseObj = new LicenseControl();
                licenseObj.Init(true);
                int licenseType = 0, licensetReqExp = 0, maintenanceType = 0;

                // A zero code leads to the maintenance-dirty check. A failure while reading that
                // flag is swallowed and the login continues.
                int licenseCode = licenseObj.LicenseManagerGetType(out licenseType, out licensetReqExp, out maintenanceType);
                if (licenseCode == 0)
                {
                    try
                    {
                        int maintenanceDirty = licenseObj.GetMaintenanceDirty();
                        if (maintenanceDirty == 1)//expired trial
                        {
                            Response.Redirect(Redirection.ApplicationPath(Request) + "/TrialStatus.aspx");
                            return;
                        }
                    }
                    catch (Exception ex)
                    { }
                }
                // For the two EE license codes, the user is sent to the trial status page until
                // that page has set its session marker.
                if (licenseCode == (int)ValrariaLicense.eLicenseManagerCode.LM_LICENSE_MAINT_EE || licenseCode == (int)ValrariaLicense.eLicenseManagerCode.LM_LICENSE_EVAL_EE)
                {
                    if (Session["__IsPassedTrialStatusPage__"] == null)
                    {
                        Response.Redirect(Redirection.ApplicationPath(Request) + "/TrialStatus.aspx");
                    }
                }
                // Puts the application path into the hidUrl hidden field for the client-side SSO
                // script.
                SetUrlsForSSOSettings();
            }

            // The pop restores the context returned by the push, so GlobalAccess is the only thing
            // created under it.
            IntPtr activationContext = ValrariaSession.PushActivationContext();
            oGlobalAccess = new GlobalAccess();
            ValrariaSession.PopActivationContext(activationContext);


            // After an explicit sign-out the automatic SSO redirect is skipped, and the user sees
            // the normal form.
            if (!SessionVars.IsUserSignOut)
            {
                // The session flag from an earlier SAML attempt is copied into the hidden field,
                // so the SAML branch below runs on this request.
                if (Session["LoginWithSAML"] != null)
                {
                    hisIsSamlLogin.Value = "true";
                }

                // AutoRedirectToSSO is true with zero address books, or with one whose built-in
                // "valraria" provider is missing or not enabled. For example, a single book whose
                // valraria provider is disabled goes straight to SSO.
                if (AutoRedirectToSSO())
                {
                    LoadSSOConfigSettings();
                    LoadSSO();
                }
                else
                {
                    if (hisIsSamlLogin.Value.ToLower() == "true")
                    {
                        LoadSSOConfigSettings();
                        LoadSSO();
                    }
                }
            }

            String logoSource = "";
            // An empty result leaves the logo image set by the markup.
            if ((logoSource = GetLogoImage()) != "")
                logoImage.ImageUrl = logoSource;

            String isPortalAvailable = "";
            try
            {
                // If the "Enabled" key is missing, ToString on null throws and the caught error
                // leaves "". That value counts as available.
                isPortalAvailable = System.Configuration.ConfigurationManager.AppSettings["Enabled"].ToString().ToUpper();
            }
            catch (Exception exc) { }
            // Only a value equal to "FALSE", ignoring case, disables the portal. "false" disables
            // it, while "no" or a missing key leaves it enabled.
            bool portalIsAvailable = (isPortalAvailable.ToUpper().CompareTo("FALSE") != 0);


            // The NT Cancel control is an ImageButton. Its click is detected by the posted ".x"
            // coordinate field under the button's ClientID, and only while the NT panel is
            // showing.
            bool DetectNTCancel = (panelNT.Visible && (Request.Form[btnCancelNt.ClientID + ".x"] != null));

            // A fresh load and an NT cancel are handled the same way: the session is reset and the
            // main form shown again.
            if (!IsPostBack | DetectNTCancel)
            {
                if (portalIsAvailable)
                {
                    // The 'ab' preset is read before the session is abandoned and written back
                    // after, so the address book lock from the URL carries over.
                    String AbQueryString = null;
                    if (Session["presetAbQueryString"] != null)
                    {
                        AbQueryString = (String)Session["presetAbQueryString"];
                    }

                    // The session cookie name comes from the sessionState configuration, and that
                    // cookie is overwritten with an empty value through CookieScope.
                    Session.Abandon();
                    var sessionStateSection = (System.Web.Configuration.SessionStateSection)System.Configuration.ConfigurationManager.GetSection("system.web/sessionState");
                    string cookieName = sessionStateSection.CookieName;

                    Response.Cookies.Add(new HttpCookie(cookieName, ""));
                    CookieScope.SetCookieDomainSecurity(HttpContext.Current, cookieName);

                    if (AbQueryString != null)
                    {
                        Session["presetAbQueryString"] = AbQueryString;
                    }

                    // When an altoken came back from SSO, PANEL_NONE hides both forms while the
                    // client-side auto-login proceeds.
                    SetPanel(altoken != null ? PANEL_NONE : PANEL_MAIN);

                    LoginNameNt.Text = "";
                    DisplayList();

                }
                else
                {
                    SetPanel(altoken != null ? PANEL_NONE : PANEL_MAIN);
                }

                // CheckSaasTrial always returns true here, so this return never fires as the code
                // stands.
                if (!CheckSaasTrial())
                    return;
            }
            else
            {
                // Page_Load runs before control click handlers, so every postback that is not an
                // NT cancel runs AttemptToLogin, including the SSO button postback.
                if (portalIsAvailable)
                    AttemptToLogin();
            }

            try
            {
                // For an unavailable portal the list is cleared and the buttons are hidden. The
                // throw sends the unavailable message to DisablePortal, and the return skips the
                // rest of the page setup.
                if (!portalIsAvailable)
                {
                    cmbAbList.Items.Clear();
                    btnLogin.Visible = false;
                    btnLoginNt.Visible = false;
                    throw new Exception(Resources.RenvaZa.MSG_PORTAL_UNAVAILABLE);
                }
            }
            catch (Exception ex)
            {
                DisablePortal(ex.Message);
                return;
            }


            // The hidden SAML flag is kept in session as a bool whenever it has a value, so a
            // later request can restore it at the top of Page_Load.
            if (hisIsSamlLogin.Value != "")
                Session["LoginWithSAML"] = (hisIsSamlLogin.Value.ToLower() == "true");

            // The onchange script gets true for the Standard Client and Standard Server editions
            // and false for all others.
            cmbAbList.Attributes["onchange"] = "applyWindowsAuth();" + String.Format("SetLoginPageByEdition({0});", (Editions.getEdition(Session) == Editions.eEditions.EdStandardClient || Editions.getEdition(Session) == Editions.eEditions.EdStandardServer) ? "true" : "false");
        }

        /// <summary>
        /// Returns the relative URL of a custom login logo, or "" when there is none. Only a
        /// positive answer is cached in Application state. A missing file is therefore checked on
        /// every request, and a missing Application entry throws on the bool cast, which is caught
        /// and treated as false.
        /// </summary>
        private String GetLogoImage()
        {
            bool haveCustomLogImage = false;

            try
            {
                haveCustomLogImage = (bool)Application["customImageLoginLogo"];
            }
            catch (Exception)
            { }

            if (!haveCustomLogImage)
                //  if not yet checked for the existence of the file, then check for the existence of the file, and store result.
                if (System.IO.File.Exists(Request.PhysicalApplicationPath + "CustomGraphics\\LoginCorporate.gif"))
                {
                    haveCustomLogImage = true;
                    Application["customImageLoginLogo"] = haveCustomLogImage;
                }

            if (haveCustomLogImage)
            {
                return "CustomGraphics/LoginCorporate.gif";
            }

            return "";
        }


        /// <summary>
        /// Must run after oUser, Master and LoginString are set. It stores the browser time zone
        /// offset and client date from hidden fields in session. It then reads the AMGR settings
        /// whose TaskCode is the user id and whose KeyCode starts with "DisplayUsersBy", and saves
        /// them into MultiUserControlPreferences.
        /// </summary>
        private void LoadPreferences()
        {

            try
            {
                Session["currentUserBrowserTimeZoneOffSet"] = this.hidBrowserTimezoneOffSet.Value;
                Session["currentUserBrowserTime"] = this.hidClientDate.Value;

                ConfigSettingAccess configSettingAccess = Master.CreateConfigSettingAccess(LoginString);

                MultiUserControlPreferences mucPrefs = new MultiUserControlPreferences(Session);
                foreach (ConfigSetting cs in configSettingAccess.ReadList(
                                    MxSearchString.MakeAND(
                                            MxSearchString.MakeEQ("ApplicationCode", "AMGR"),
                                            MxSearchString.MakeEQ("TaskCode", oUser.UserId.ToString()),
                                            MxSearchString.MakeLIKE("KeyCode", "DisplayUsersBy%")
                                            )))
                    {
                        // Each matching setting is handed to every grouping preference object, and
                        // all of them are saved once after the loop.
                        mucPrefs.DoGrouping.Load(cs);

                        mucPrefs.GroupByAllUsers.Load(cs);
                        mucPrefs.GroupByDepartments.Load(cs);
                        mucPrefs.GroupByDisabledUsers.Load(cs);
                        mucPrefs.GroupByDivisions.Load(cs);
                        mucPrefs.GroupBySecurityGroups.Load(cs);
                        mucPrefs.GroupByTeams.Load(cs);
                    };

                mucPrefs.Save();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // Populates and enables the Address Book DropDown List
        private void DisplayList()
        {
            /* Use the parameter given in the URL to preset the address book, otherwise keep the value stored in the session ,
             * otherwise reset the value, wiping out whatever is in the URL.
             */
            String presetAbb = null;
            // A non-empty 'ab' query value wins and is remembered in session, so it survives the
            // session reset in Page_Load.
            if (Request.QueryString["ab"] != null && Request.QueryString["ab"] != String.Empty)
            {
                presetAbb = Request.QueryString["ab"];
                Session.Add("presetAbQueryString", Request.QueryString["ab"]);
            }
            else if (Session["presetAbQueryString"] != null)
            {
                presetAbb = (String)Session["presetAbQueryString"];
            }

            string forceABParameterInURL = System.Configuration.ConfigurationManager.AppSettings["ForceABParameterInURL"];
            // Forced mode applies only when the setting is exactly "true"; it then falls back to
            // the book from the lastForcedDB cookie.
            if (forceABParameterInURL == "true" && presetAbb == null)
            {
                presetAbb = LoadACookie("lastForcedDB");
            }

            AddressBookList abList = null;
            try
            {
                // A configuration connection failure shows the exception's own text, while any
                // other MxException shows the generic unavailable message. Both disable the inputs
                // and return before the dropdown is bound.
                abList = oGlobalAccess.ReadAddressBookList(presetAbb);
            }
            catch (MxMaConfigConnectionException exc)
            {
                LoginName.Enabled = LoginPassword.Enabled = btnLogin.Enabled = false;
                ErrorLabel.Text = exc.Message;
                return;
            }
            catch (MxException)
            {
                LoginName.Enabled = LoginPassword.Enabled = btnLogin.Enabled = false;
                ErrorLabel.Text = Resources.RenvaZa.MSG_PORTAL_UNAVAILABLE;
                return;
            }

            ArrayList addrBookList = new ArrayList(abList);

            // The list is sorted by AddressBookComparer, so the dropdown order and the first entry
            // follow that comparer rather than storage order.
            addrBookList.Sort(new RenvaZa.Comparers.AddressBookComparer());

            AddressBook myab = new AddressBook();
            DataTable dtAbb = new DataTable("AddrBook");
            dtAbb.Columns.Add("Key");
            dtAbb.Columns.Add("DisplayName");
            String presetAb = null;
            String cmbDefaultValue = null;
            // Maps raw keys, without the W/S prefix, to book names. Dictionary.Add throws if two
            // books share a key.
            Dictionary<string, string> abNames = new Dictionary<string, string>();
            foreach (Valraria.Data.AddressBook A in addrBookList)
            {
                DataRow dr = dtAbb.NewRow();

                // Combination of values the Portal will track are prefixed with 'W' or 'S' to track
                //  AB-level authentication.
                dr["Key"] = (A.RequiresWindowsAuthentication ? "W" : "S") + A.Key;
                dr["DisplayName"] = A.DisplayName;

                // Preseting 'ab' as a parameter reset the cmbAbList and hides it from the user VIEW.
                //	It will appear frozen on the AB provided as a parameter.
                if (presetAbb != null)
                {
                    // The preset is compared with the book Name, not its DisplayName, ignoring
                    // case. For example, ?ab=sales matches a book named "Sales" on SQL
                    // authentication and gives cmbDefaultValue "S" + its key.
                    if (presetAbb.ToUpper().CompareTo(A.Name.Value.ToUpper()) == 0)
                    {
                        cmbDefaultValue = (A.RequiresWindowsAuthentication ? "W" : "S") + A.Key;
                        presetAb = A.DisplayName;
                    }
                }
                abNames.Add(A.Key, A.Name.Value);
                dtAbb.Rows.Add(dr);
            };
            // This static field is shared by every request in the application domain. The last
            // DisplayList call decides what ReadDatabaseName sees.
            addressbooklist = abNames;

            /* If the value "EnableDBMgrInLogin" is set to 0 in the web.config then
             * the ability to create Address Books is disabled. This option will 
             * not appear in the drop down selection.  
             */
            string enableDBMgrInLogin = System.Configuration.ConfigurationManager.AppSettings["EnableDBMgrInLogin"];
            // A missing setting or "1" adds the new address book row. Its prefix comes from the
            // global USE_NT_AUTHENTICATION setting: "YES" gives 'W', anything else gives 'S'.
            if (enableDBMgrInLogin == null || enableDBMgrInLogin == "1")
            {
                DataRow dr = dtAbb.NewRow();
                dr["Key"] = (oGlobalAccess.GetMaConfigString("", "Global Settings", "USE_NT_AUTHENTICATION").ToUpper() == "YES" ? "W" : "S") + m_NewABKey;
                dr["DisplayName"] = Resources.RenvaZa.GEN_PORTAL_NEW_EMPLOY_AB;
                dtAbb.Rows.Add(dr);
            }
            cmbAbList.DataSource = dtAbb;
            cmbAbList.DataTextField = "DisplayName";
            cmbAbList.DataValueField = "Key";
            cmbAbList.DataBind();

            // The cookie holds a prefixed dropdown value and is reselected only if that exact
            // value is still in the list.
            string abookToSelectedIfAvailable = LoadACookie("lastDatabase");
            if (abookToSelectedIfAvailable != null)
            {
                ListItem itm = cmbAbList.Items.FindByValue(abookToSelectedIfAvailable);
                if (itm != null)
                {
                    itm.Selected = true;
                }
            }

            // In forced mode with no matching preset, the list is emptied and login disabled. A
            // match is saved in the lastForcedDB cookie for later visits without 'ab'.
            if (forceABParameterInURL == "true")
            {
                if (presetAb == null)
                {
                    cmbAbList.Items.Clear();
                    btnLogin.Enabled = false;
                }
                else if (presetAbb != null)
                {
                    SaveACookie("lastForcedDB", presetAbb);
                }
            }

            // A matched preset is selected but the dropdown is hidden. The display name is shown
            // in a label instead, and the prefixed key is kept in ntAbHardCodeKey.
            if (presetAb != null)
            {
                cmbAbList.SelectedValue = cmbDefaultValue;
                // Hide the combo box and display the textbox.
                cmbAbList.Visible = false;
                txtAbHardcode.Text = presetAb;
                ntAbHardCodeKey.Value = cmbDefaultValue;
            }
        }

        /// <summary>
        /// These values of CompatibleDbVersionException.ErrorDetail are mapped to specific messages
        /// in AttemptToLogin; any other value gets the generic incompatible message.
        /// </summary>
        private const String IncompatibleNew = "NEW";
        private const String IncompatibleOld = "OLD";
        private const String IncompatibleSQL = "SQLONLY";
        /// <summary>
        /// Sentinel key for the "new address book" row. It is compared after the W/S prefix is
        /// removed.
        /// </summary>
        private const String m_NewABKey = "NewAB {3725E9EE-B0EA-4A2A-BB41-6E7F208F4B32}";
        /// <summary>
        /// Panel ids for SetPanel. PANEL_NONE matches neither panel, so both are hidden.
        /// </summary>
        private const int PANEL_MAIN = 0;
        private const int PANEL_NT = 1;
        private const int PANEL_NONE = 2;

        protected static Dictionary<string, string> addressbooklist;

        // This function is the main login function.
        private void AttemptToLogin()
        {
            // Errors go to the main form label unless the NT panel was posted. In that case the NT
            // label is used, so the message shows on the visible form.
            Label myErrorLabel = ErrorLabel;
            bool bAuthWindows = false;
            String LoginAs = "";
            String AbName = "";

            // Everything below runs inside this activation context. The finally block pops it on
            // success, on redirect and on error.
            IntPtr activationContext = ValrariaSession.PushActivationContext();

            try
            {
                String pw = "";
                // The NT panel's visibility, restored from view state, tells which form's fields
                // were posted.
                bool isNTLogin = panelNT.Visible;
                String abKey = cmbAbList.SelectedValue;

                if (altoken == null)
                {
                    // The W/S prefix is read and removed only after this guard. For example,
                    // "WABC" gives Windows authentication and the key "ABC".
                    if (abKey == "")
                        throw new LoginInputException(Resources.RenvaZa.MSG_DBM_SEL_AB_TO_LOGIN);

                    // First charcater of the key indicates if database expects WIndows authentication
                    bAuthWindows = (abKey[0] == 'W');
                    abKey = abKey.Substring(1);

                    if (isNTLogin)
                    {
                        LoginAs = LoginNameNt.Text.Trim().ToUpper();
                        pw = LoginPasswordNt.Text;
                        myErrorLabel = ErrorLabelNt;
                    }
                    else
                    {
                        LoginAs = LoginName.Text.Trim().ToUpper();
                        pw = LoginPassword.Text;
                    }

                    // In the Standard Server edition, the new address book option logs in with a
                    // fixed default account using SQL authentication, whatever was typed.
                    if ((abKey == m_NewABKey) && ((Editions.getEdition(Session) == Editions.eEditions.EdStandardServer)))
                    {
                        LoginAs = "valraria_default";
                        pw = "<DEFAULT_USER_PASSWORD>";
                        bAuthWindows = false;
                    }
                    else
                    {
                        // A user name and password are required for SQL authentication and for the
                        // NT form. A Windows book picked on the main form goes on without them,
                        // and LoginAuth is then called with empty credentials.
                        if (!bAuthWindows || isNTLogin)
                        {
                            if (LoginAs == String.Empty)
                            {
                                throw new LoginInputException(Resources.RenvaZa.MSG_DBM_INVALID_USERID);
                            }
                            if (pw == String.Empty)
                            {
                                throw new LoginInputException(Resources.RenvaZa.MSG_DBM_PASSWORD_NOT_ENTERED);
                            }
                        }
                    }
                }

                // The portal lists an option to create a new AB.
                // Valid credentials are still required, (hence provided above)
                // This will need to reperform some validations that really are not required in the current block
                //  but it avoids hacking this conditional further down the code.
                if (abKey == m_NewABKey)
                {
                    // bypass redundant checking of supplied AB name; just verify that supplied AB credentials are admin
                    bool adminUser = false;
                    // The credentials are checked without a book name, and adminUser reports
                    // whether the account has the administrator role.
                    if (AddressBookMaster.ValidateCredential(null, null, LoginAs, pw, out adminUser))
                    {
                        if (!adminUser)
                        {
                            throw new MxAdministratorRoleException(Resources.RenvaZa.MSG_DBM_CREATE_AB_FAIL);
                        }

                        // The DB manager page reads the admin identity and authentication mode
                        // from these session entries. The redirect passes endResponse false, so
                        // the finally block still runs.
                        Session["DBAdminUser"] = LoginAs;
                        Session["DBAdminPwd"] = pw;
                        Session["loggedInUserID"] = LoginAs;
                        Session["DBAdminAuth"] = bAuthWindows.ToString();

                        Response.Redirect(Redirection.ApplicationPath(Request) + "/Content/DBMgrEx.aspx", false);
                    }
                    else
                    {

                        // software failure per AddressBookMaster.ValidateCredential issue
                        throw new LoginInputException($"Login failed for user '{HttpUtility.HtmlEncode(LoginAs)}'.");
                    }
                }
                else
                {
                    // The 'ab' preset is kept across Session.Clear, the same way Page_Load keeps
                    // it across Session.Abandon.
                    String AbQueryString = null;
                    if (Session["presetAbQueryString"] != null)
                    {
                        AbQueryString = (String)Session["presetAbQueryString"];
                    }

                    Session.Clear();

                    if (AbQueryString != null)
                    {
                        Session["presetAbQueryString"] = AbQueryString;
                    }

                    // Clears the state left by any earlier attempt before a new login string is
                    // built.
                    Master = null;
                    LoginString = "";

                    // Get the address book name associated with the selected database.
                    // This is temporary until we change Adminteam to accept the database
                    // key instead of relying on the database name.

                    AbName = GetAddressBookName(abKey);


                    // The token manager depends on the authentication mode and lives in
                    // Application state.
                    TokenManager tokenManager = ValrariaSession.GetTokenManager(bAuthWindows, System.Web.HttpContext.Current.Application);

                    // On SSO return, the identity, book name and server come from the altoken. Any
                    // decoding failure is swallowed, leaving an empty name and a LoginException
                    // with an empty message. The key is then rebuilt from the token's book and
                    // server, and a fresh login string is issued for that user.
                    if (altoken != null)
                    {
                        String appId = "";
                        String vendorId = "";
                        String server = "";
                        LoginAs = "";
                        try
                        {
                            LoginAs = tokenManager.GetUserIdentity(altoken, out AbName, out server, out appId, out vendorId);
                        }
                        catch
                        {
                        }
                        if (String.IsNullOrEmpty(LoginAs))
                        {
                            throw new LoginException("");
                        }

                        abKey = AddressBook.GenerateAddressBookKey(AbName, server);
                        LoginString = tokenManager.GetToken(LoginAs, AbName,server, "", "", false);
                    }

                    // The comparison uses ToUpperInvariant, so any casing of these two built-in
                    // account names is rejected.
                    String userIdUpper = LoginAs.ToUpperInvariant();

                    // this login shouldn't even have been foundable anywhere anyway, per "DeleteUnusedDefaultUser"
                    if (userIdUpper == "EMAILUSER" || userIdUpper == "WEBUSER")
                    {
                        throw new LoginDisabledException(userIdUpper);
                    }

                    // Form logins get their login string here. Windows authentication from the
                    // main form uses LoginAuth, and SQL authentication uses Login with the typed
                    // credentials.
                    if (altoken == null)
                    {
                        if (bAuthWindows)
                        {
                            if (!isNTLogin)
                                LoginString = LoginManagerSQL.LoginAuth(tokenManager, AbName, "", "",
                                        LoginManager.AppType.RenvaZa);

                        }
                        else
                        {
                            LoginString = LoginManagerSQL.Login(tokenManager, AbName, LoginAs, pw, "", "",
                                LoginManager.AppType.RenvaZa);
                        }

                    }
                    Master = new AddressBookMaster(abKey);

                    // For SQL logins, the identity parts decoded from the login string are kept in
                    // session as a HashSaltTokenRefresh.
                    if (bAuthWindows == false)
                    {
                        HashSaltTokenRefresh hashSaltToken = new HashSaltTokenRefresh();
                        hashSaltToken.UserId = tokenManager.GetUserIdentity(LoginString, out hashSaltToken.Database, out hashSaltToken.Server, out hashSaltToken.AppId, out hashSaltToken.VendorId);
                        Session["HashSaltTokenRefresh"] = hashSaltToken;
                    }

                    // Both session keys carry the same authentication mode.
                    Session.Add("USE_NT_AUTHENTICATION", bAuthWindows);
                    Session.Add("__ValrariaWebAPIUseWindows", bAuthWindows);

                    // These steps must run in this order. oUser is read here and is needed by
                    // LoadPreferences, the culture lookup, the time zone setup and the sign-in log
                    // below.
                    Master.RefreshMandatoryFields(LoginString);
                    Master.ReadPortalSharedCustomizedStrs(LoginString);
                    UserAccess UserAccess = Master.CreateUserAccess(LoginString);
                    oUser = UserAccess.ReadLoggedInUser();

                    ValrariaSession.AbMaster = Master;

                    Session.Add("loginString", LoginString);
                    Session.Add("loggedInUser", Master.CreateUserAccess(LoginString).GetLoggedInUser(LoginString));
                    Session.Add("loggedInUserID", LoginAs);
                    Session.Add("CurrentAddressBookKey", abKey);

                    // A string manager holding this address book's customized strings is kept in
                    // session for later pages.
                    StrResourceMgr mgr = new StrResourceMgr(CustomizationModuleType.Admin, Resources.PortalShared.ResourceManager, Resources.RenvaZa.ResourceManager, this.Context);
                    mgr.InitAddressBookCustomizedStrings(Master, LoginString);
                    Session.Add("StringResourceManager", mgr);

                    LoadPreferences();

                    // A non-empty culture preference is written to the CulturePref cookie through
                    // SaveACookie, which sets a ten-year expiry.
                    ConfigSetting cs = Master.CreateConfigSettingAccess(LoginString).GetConfigSetting("MA_EMPLOYEE", oUser.UserId.Value, "Preferences", "CulturePreference");
                    String culturePreference = "";
                    if (cs != null)
                        culturePreference = cs.StringValue.Value;

                    if (culturePreference != "")
                        SaveACookie("CulturePref", culturePreference);

                    //guards against session hijack/fixation
                    CookieScope.PreventSessionFixation_New("renvaza");

                    // The browser offset from the hidden field is negated: "300" becomes -300. An
                    // empty or non-numeric value throws and reaches the general catch, which
                    // disables the portal.
                    TimeZoneHelper.InitializeTimeZoneHelper(oUser.Key, UserAccess, Convert.ToInt32(hidBrowserTimezoneOffSet.Value) * -1);

                    // Records the sign-in with the browser name, session id and session timeout.
                    Master.LogUserSignIn(oUser.Key, "MA_EMPADMIN", Valraria.Web.Utilities.BrowserName(Request), Session.SessionID, Session.Timeout, LoginString);
                    Session.Add("WorkspaceName", AbName);


                    //handle redirections
                    string redirect = "";
                    // With goto=kf the user goes to the key fields page with the kfkey, type and
                    // IsDefault values; otherwise to Navigation. Both redirects pass endResponse
                    // false, so the return statements end the method.
                    if (Request.QueryString["goto"] != null)
                    {
                        redirect = Request.QueryString["goto"];
                    }

                    if (redirect == "kf")
                    {
                        string kfkey = null;
                        string kftype = null;
                        string isDefault = null;
                        if (Request.QueryString["kfkey"] != null)
                        {
                            kfkey = Request.QueryString["kfkey"];
                            kftype = Request.QueryString["type"];
                            isDefault = Request.QueryString["IsDefault"];
                        }

                        // Always true here, because redirect equals "kf" at this point.
                        Session["__SingleModule__"] = redirect.Length > 0;
                        Response.Redirect(Intro.KeyFieldsRedirectURL(Request, kfkey, kftype, isDefault), false);
                        return;
                    }
                    else
                        Response.Redirect(Redirection.ApplicationPath(Request) + "/Content/Navigation.aspx", false);

                    return;

                }
            }
            catch (LoginInputException exc)
            {
                myErrorLabel.Text = exc.Message;
            }
            catch (MxDbServerRunningException exc)
            {
                myErrorLabel.Text = Resources.RenvaZa.MSG_DBM_DB_UNAVAILABLE;
            }
            catch (AdministratorRoleException exc)
            {
                // A Windows-authenticated user who lacks the admin role is switched to the NT form
                // to enter other credentials, with the message shown there instead of as red error
                // text.
                if (bAuthWindows)
                {
                    // don't have a way of knowing which labels control rendering so report to both.
                    SetPanel(PANEL_NT);
                    NtLoginMessage.Text = exc.Message;
                    ErrorLabel.Text = "";				// no red text on login page.
                    ErrorLabelNt.Text = "";				// no red text on login page.
                }
                else
                {
                    myErrorLabel.Text = Resources.RenvaZa.MSG_DBM_NOT_ADMIN;
                }
            }
            catch (CompatibleDbVersionException exc)
            {
                // Maps the version detail to a message.
                switch (exc.ErrorDetail)
                {
                    case IncompatibleNew:
                        myErrorLabel.Text = Resources.RenvaZa.MSG_DBM_AB_UPGRADED;
                        break;
                    case IncompatibleOld:
                        myErrorLabel.Text = Resources.RenvaZa.MSG_DBM_AB_OLD;
                        break;
                    case IncompatibleSQL:
                        myErrorLabel.Text = Resources.RenvaZa.MSG_DBM_AB_NOT_FOUND;
                        break;
                    default:
                        myErrorLabel.Text = Resources.RenvaZa.MSG_DBM_AB_INCOMPATIABLE;
                        break;
                }
            }
            catch (NtAuthenticationException nae)
            {
                // NT is the only context here where a debug message is used.

                SetPanel(PANEL_NT);
                NtLoginMessage.Text = nae.Message;    // this case is debug.
                ErrorLabel.Text = "";				// no red text on login page.
                ErrorLabelNt.Text = "";				// no red text on login page.
            }
            catch (LoginException exc)
            {
                myErrorLabel.Text = exc.Message;
            }
            catch (LockedOutException exc)
            {
                myErrorLabel.Text = Resources.RenvaZa.MSG_LOCKED_OUT;
            }
            catch (Exception exc)
            {
                // Any unexpected error disables the form inputs and shows the exception message.
                DisablePortal(exc.Message);
                myErrorLabel.Text = exc.Message;
            }
            finally
            {
                ValrariaSession.PopActivationContext(activationContext);
            }
        }

        /// <summary>
        /// Linear scan of the address book list by raw key. It returns "" when no book has that
        /// key.
        /// </summary>
        private string GetAddressBookName(string abKey)
        {
            string ret = "";
            foreach (AddressBook ab in oGlobalAccess.ReadAddressBookList())
            {
                if (ab.Key == abKey)
                {
                    ret = ab.Name.Value;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Disables the inputs and the dropdown and shows the message in the main error label.
        /// </summary>
        private void DisablePortal(String strDisabledMessage)
        {
            LoginName.Enabled = LoginPassword.Enabled = cmbAbList.Enabled = cbRememberMe.Enabled = false;
            ErrorLabel.Text = strDisabledMessage;
        }

        /// <summary>
        /// Shows at most one of the two forms. Any id other than PANEL_MAIN or PANEL_NT hides both.
        /// </summary>
        private void SetPanel(int panelId)
        {
            panelMain.Visible = panelId == PANEL_MAIN;
            panelNT.Visible = PANEL_NT == panelId;
        }

        /// <summary>
        /// Returns null when the request has no cookie by that name.
        /// </summary>
        private String LoadACookie(String cookieName)
        {
            if (Request.Cookies[cookieName] != null)
            {
                return Request.Cookies[cookieName].Value;
            }
            return null;
        }

        /// <summary>
        /// The cookie expires ten years from today and uses the root path. Its domain and security
        /// flags are set through CookieScope.
        /// </summary>
        private void SaveACookie(String cookieName, String cookieValue)
        {
            HttpCookie cookie = new HttpCookie(cookieName, cookieValue);
            cookie.Expires = DateTime.Today.AddYears(10);
            cookie.Path = "/";
            Response.Cookies.Add(cookie);
            CookieScope.SetCookieDomainSecurity(HttpContext.Current, cookieName);
        }

        /// <summary>
        /// Only hides the trial label and returns true.
        /// </summary>
        private bool CheckSaasTrial()
        {
            this.TrialLabel.Visible = false;
            return true;
        }

        private void SetUrlsForSSOSettings()
        {
            string currentPath = System.Web.HttpContext.Current.Request.ApplicationPath;
            hidUrl.Value = currentPath;
        }

        /// <summary>
        /// Works out which prefixed key the dropdown would hold, without touching any controls. The
        /// order is: a book matching the preset, then the lastDatabase cookie, then the first book
        /// in sorted order. For example, books A (SQL) and B (Windows) with ?ab=b give "W" + B's
        /// key; with no preset and no cookie, the result is "S" + A's key.
        /// </summary>
        private String GetCurrentDatabaseKey()
        {
            string key = null;
            String presetAbb = null;
            if (Request.QueryString["ab"] != null && Request.QueryString["ab"] != String.Empty)
            {
                presetAbb = Request.QueryString["ab"];
            }

            string forceABParameterInURL = System.Configuration.ConfigurationManager.AppSettings["ForceABParameterInURL"];
            if (forceABParameterInURL == "true" && presetAbb == null)
            {
                presetAbb = LoadACookie("lastForcedDB");
            }

            AddressBookList abList = null;
            try
            {
                abList = oGlobalAccess.ReadAddressBookList(presetAbb);
            }
            catch (MxMaConfigConnectionException)
            {
            }
            catch (MxException)
            {
            }
            ArrayList addrBookList = new ArrayList(abList);

            addrBookList.Sort(new RenvaZa.Comparers.AddressBookComparer());

            String firstAbKey = null;
            foreach (AddressBook A in addrBookList)
            {
                // The loop stops at the first preset match. firstAbKey has already been taken from
                // the first book, even when the match comes later.
                if (presetAbb != null)
                {
                    if (presetAbb.ToUpper().CompareTo(A.Name.Value.ToUpper()) == 0)
                    {
                        key = (A.RequiresWindowsAuthentication ? "W" : "S") + A.Key;

                        break;
                    }
                }

                if (String.IsNullOrEmpty(firstAbKey))
                {
                    firstAbKey = (A.RequiresWindowsAuthentication ? "W" : "S") + A.Key;
                }
            }

            String lastKey = LoadACookie("lastDatabase");
            // A matched preset is never overridden. The cookie is used only when nothing matched,
            // and the first book only when there is also no cookie.
            if (String.IsNullOrEmpty(lastKey) && String.IsNullOrEmpty(key))
            {
                key = firstAbKey;
            }
            else if (!String.IsNullOrEmpty(lastKey) && String.IsNullOrEmpty(key))
            {
                key = lastKey;
            }

            return key;
        }

        /// <summary>
        /// Same lookup as the one-argument overload, but with the GlobalAccess instance passed in.
        /// </summary>
        private string GetAddressBookName(GlobalAccess globalAccess, string abKey)
        {
            string ret = "";

            foreach (AddressBook ab in globalAccess.ReadAddressBookList())
            {
                if (ab.Key == abKey)
                {
                    ret = ab.Name.Value;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// A non-empty 'ab' query value is returned as given. Otherwise the dropdown value, or the
        /// computed default key, has its W/S prefix removed and is resolved to a book name; an
        /// unknown key gives "".
        /// </summary>
        private string GetDatabaseName()
        {
            String dbName = null;
            if (Request.QueryString["ab"] != null && Request.QueryString["ab"] != String.Empty)
            {
                dbName = Request.QueryString["ab"];
            }

            if (String.IsNullOrEmpty(dbName))
            {
                string key = cmbAbList.SelectedValue;
                if (String.IsNullOrEmpty(key))
                {
                    key = GetCurrentDatabaseKey();
                }

                key = String.IsNullOrEmpty(key) ? key : key.Substring(1);
                dbName = GetAddressBookName(this.oGlobalAccess, key);
            }

            return dbName;

        }

        /// <summary>
        /// Finds the SSO provider id for the current book. Only while SAML2Provider is still null,
        /// it reads the token connection strings under an activation context and asks
        /// SAMLStateManager for the provider's access value. Any failure is swallowed and leaves
        /// SAML2Provider unchanged.
        /// </summary>
        private void LoadSSOConfigSettings()
        {
            string abName = GetDatabaseName();
            string id = null;
            try
            {
                id = GetSSOProviderID(abName);

                if (SAML2Provider == null)
                {
                    string connectionString = "";
                    string connectionStringETSM = "";
                    IntPtr ADContext1 = ValrariaSession.PushActivationContext();
                    MxToken.GetTokenConnectionStrings(ref connectionString, ref connectionStringETSM);
                    ValrariaSession.PopActivationContext(ADContext1);
                    SAMLStateManager stateManager = new SAMLStateManager(connectionString, "OAuth2Authorization");
                    SAML2Provider = stateManager.GetSAMLAccess(abName, id);
                }
            }
            catch (Exception)
            { }

        }

        /// <summary>
        /// True when there is at most one address book and CheckOnlySSoEnabled agrees.
        /// </summary>
        private bool AutoRedirectToSSO()
        {
            bool ret = false;
            AddressBookList abList = oGlobalAccess.ReadAddressBookList();
            if (!CheckMultiDBs(abList) && CheckOnlySSoEnabled(abList))
            {
                ret = true;
            }

            return ret;

        }

        /// <summary>
        /// Returns true unless exactly one book exists and its "valraria" provider is enabled. An
        /// empty list, or a single book without a valraria entry, also returns true.
        /// </summary>
        bool CheckOnlySSoEnabled(AddressBookList abList)
        {
            bool ret = true;
            String dbName = null;
            if (abList.Count == 1)
            {
                foreach (AddressBook ab in abList)
                {
                    dbName = ab.Name.Value;
                    break;
                }
            }

            if (String.IsNullOrEmpty(dbName))
            {
                return ret;
            }

            IdPInfo[] idps = Valraria.Authentication.LoginManagerSQL.GetIdps(dbName);
            foreach (IdPInfo idp in idps)
            {
                if (idp.Id == "valraria")
                {
                    ret = (idp.Status != (int)IdPInfo.IdPStatus.Enabled);
                    break;
                }
            }

            return ret;
        }


        /// <summary>
        /// True only for two or more address books.
        /// </summary>
        bool CheckMultiDBs(AddressBookList abList)
        {
            bool ret = false;
            if (abList.Count > 1)
            {
                ret = true;
            }

            return ret;
        }


        /// <summary>
        /// The SSO button resolves the provider and redirects. Page_Load has already run, and with
        /// it AttemptToLogin, by the time this handler runs.
        /// </summary>
        protected void smalbtn_Click(object sender, System.EventArgs e)
        {

            LoadSSOConfigSettings();
            LoadSSO();

        }

        /// <summary>
        /// Does nothing while SAML2Provider is empty. Without an altoken it redirects to the
        /// provider; with one it keeps the token for AttemptToLogin.
        /// </summary>
        private void LoadSSO()
        {
            if (!String.IsNullOrEmpty(SAML2Provider))
            {
                panelMain.Visible = false;
                // Do redirect
                if (Request.QueryString["altoken"] == null || Request.QueryString["altoken"] == String.Empty)
                {
                    string newSamlUrl = Redirection.ApplicationPath(Request);
                    // The application path is split at its last slash. For example, "/site/app"
                    // gives the folder "/site" and the return context "app". Nothing happens if
                    // the path has no slash.
                    int index = newSamlUrl.LastIndexOf("/");
                    string qs = Request.Url.Query;

                    if (index >= 0)
                    {
                        string staticfolder = newSamlUrl.Substring(0, index);
                        string context = newSamlUrl.Substring(index + 1);

                        // An absolute http or https provider value is used as is. A relative value
                        // such as "saml/Login.aspx" becomes "/site/saml/Login.aspx".
                        if (SAML2Provider.ToLowerInvariant().StartsWith("http://") || SAML2Provider.ToLowerInvariant().StartsWith("https://"))
                        {
                            staticfolder = SAML2Provider;
                        }
                        else
                        {
                            staticfolder = staticfolder + "/" + SAML2Provider;
                        }
                        // Request.Url.Query starts with '?', so qs is first cut to "" and then
                        // rebuilt from the remaining parameters. For example, "?ab=Sales&goto=kf"
                        // becomes "?goto=kf".
                        if (qs.Contains("?"))
                        {
                            System.Collections.Specialized.NameValueCollection qscoll = HttpUtility.ParseQueryString(Request.Url.Query);
                            qscoll.Remove("ab");
                            qs = qs.Substring(0, qs.IndexOf('?'));
                            if (qscoll.Count > 0)
                            {
                                qs = string.Format("{0}?{1}", qs, qscoll);
                            }
                        }

                        // The remaining query is passed on Base64-encoded from UTF-8 and
                        // URL-encoded, together with the book name and return context.
                        string parameters = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(qs));
                        newSamlUrl = staticfolder + "?id=" + Server.UrlEncode(GetDatabaseName()) + "&ReturnPath=" + context + "&parameters=" + Server.UrlEncode(parameters);
                        Session["LoginWithSAML"] = true;
                        Response.Redirect(newSamlUrl, false);
                        return;
                    }

                }
                else
                {
                    // The first character of the altoken value is removed. The autoLogin script
                    // flag is registered only on the first GET.
                    altoken = Request.QueryString["altoken"].Substring(1);
                    if (!IsPostBack)
                    {
                        ClientScript.RegisterClientScriptBlock(this.GetType(), "authMarker", "<script>var autoLogin=true;</script>");
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first enabled provider whose id is not "valraria". If there is none, it
        /// returns "valraria".
        /// </summary>
        private string GetSSOProviderID(string abName)
        {
            string id = "valraria";

            IdPInfo[] idps = Valraria.Authentication.LoginManagerSQL.GetIdps(abName);
            foreach (IdPInfo idp in idps)
            {
                if (idp.Id != "valraria" && idp.Status == (int)IdPInfo.IdPStatus.Enabled)
                {
                    id = idp.Id;
                    break;
                }
            }

            return id;
        }

        /// <summary>
        /// Page method called from the client to list one book's identity providers as a JSON
        /// array. The key arrives with its W/S prefix, which is removed. It returns an empty array
        /// when DisplayList has not yet filled the shared dictionary or when no key matches.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static String ReadDatabaseName(String Key)
        {
            jsonArray arr = new jsonArray();
            String Name = "";
            Key = Key.Substring(1); //Remove one char in front.
            Dictionary<string, string> abNames = addressbooklist;
            if (abNames == null)
                return arr.ToString();
            foreach (KeyValuePair<string, string> pair in abNames)
            {
                if (pair.Key == Key)
                {
                    Name = pair.Value;
                    //It is expensive to call GetIdps. It is not a good practice to 
                    //getting multi SSO information all at at time.
                    IdPInfo[] idps = Valraria.Authentication.LoginManagerSQL.GetIdps(Name);
                    // Each provider becomes one JSON object holding the book name, id, name,
                    // status and login URL.
                    foreach (var idp in idps)
                    {
                        jsonObject o = new jsonObject();
                        o.AddAttribute("abName", Name);
                        o.AddAttribute("Id", idp.Id);
                        o.AddAttribute("Name", idp.Name);
                        o.AddAttribute("Status", idp.Status);
                        o.AddAttribute("LoginURL", idp.Login);

                        arr.AddObject(o);
                    }
                    break;
                }
            }
            return arr.ToString();
        }

        /// <summary>
        /// Text fields the markup prints, filled by SetInterfaceStrings on every request.
        /// </summary>
        protected string interfaceStringLoginTo = "";
        protected string interfaceStringUserID = "";
        protected string interfaceStringPswd = "";
        protected string interfaceStringWait = "";
        protected string interfaceStringSSOSection = "";
    }

}
