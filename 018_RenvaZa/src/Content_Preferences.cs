/*
 * Handles the postback events of an admin preferences page: the system options (currency prompts,
 * SSRS settings and OAuth2 clients), the security settings and the e-mail server view. The SSRS,
 * OAuth2 and security areas switch panels and buttons between view, edit and confirmation states.
 * After a save or delete they reload their data so the page shows what was stored. OAuth2 clients
 * are handled through OAuthClient, using a token connection string chosen by the session's
 * USE_NT_AUTHENTICATION flag. Security values are read and written per address book through
 * ConfigSettingAccess and LoginManager, inside paired Push/PopActivationContext calls.
 */
namespace RenvaZa {
public partial class Content_Preferences : MaxAdminContentPage
{
    /// <summary>
    /// Shows the currency-change prompt. It writes a marker into hdfSysOpViewMessage, loads the
    /// ChangeCorporateCurrency text and shows the message panel. It hides both the action panel and
    /// the add-currency option, which only the multi-currency prompt offers.
    /// </summary>
    protected void ctrlSysOptions_CorporateCurrencyChanging(object sender, System.EventArgs e)
    {
        hdfSysOpViewMessage.Value = "OnCorporateCurrencyChanging";
        lblSysOpViewMessage.Text = ctrlSysOptions.GetMessage(RenvaZa.Content.Controls.Pref_SysOptions.MessageId.ChangeCorporateCurrency);
        panSysOpViewHeader_Message.Visible = true;
        spanAddCurrency.Visible = false;
        panSysOpViewHeader_Action.Visible = false;
    }

    /// <summary>
    /// Uses the same prompt layout as the currency-change handler, but for enabling multiple
    /// currencies; here spanAddCurrency is shown and its checkbox gets a localized caption.
    /// </summary>
    protected void ctrlSysOptions_MultiCurrencyEnabling(object sender, System.EventArgs e)
    {
        hdfSysOpViewMessage.Value = "OnMultiCurrencyEnabling";
        lblSysOpViewMessage.Text = ctrlSysOptions.GetMessage(RenvaZa.Content.Controls.Pref_SysOptions.MessageId.EnableMultiCurrency);
        chkAddCurrencyField.Text = m_StrResMgr.GetString(-1, "MSG_SYSOPTION_ADD_CURRENCYFLD", true);
        panSysOpViewHeader_Message.Visible = true;
        spanAddCurrency.Visible = true;
        panSysOpViewHeader_Action.Visible = false;
    }

    /// <summary>
    /// Throws SessionExpiredException when the session holds no AbMaster, so callers stop before
    /// touching address-book data.
    /// </summary>
    private void CheckSessionExpiry()
    {
        if (Valraria.Web.ValrariaSession.AbMaster == null)
            throw new RenvaZa.SessionExpiredException();
    }

    /// <summary>
    /// Switches the system-options MultiView by menu item value; any value other than the three
    /// handled ones leaves the view unchanged. All three branches set the same subtitle resource.
    /// </summary>
    protected void mnuSysOptions_MenuItemClick(object sender, System.Web.UI.WebControls.MenuEventArgs e)
    {
        string value = e.Item.Value;
        if (value == "SysOpt_SysOp")
        {
            this.mtvSysOpt.SetActiveView(this.vueSysOpt_Options);
            this.SectionSubTitle.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_FOR_USER_GROUP_OPTIONS", true);
        }
        else
        {
            if (value == "SysOpt_SSRS")
            {
                this.mtvSysOpt.SetActiveView(this.vueSysOpt_SSRS);
                this.SectionSubTitle.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_FOR_USER_GROUP_OPTIONS", true);
                return;
            }
            if (!(value == "SysOpt_OAuth2"))
                return;
            this.mtvSysOpt.SetActiveView(this.vueSysOpt_OAuth2);
            // The OAuth2 view is the only one reinitialized on entry, so each visit resets its
            // panels and rebinds the grid from storage.
            this.InitSysOpOAuth();
            this.SectionSubTitle.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_FOR_USER_GROUP_OPTIONS", true);
        }
    }

    /// <summary>
    /// Puts the SSRS settings control into edit mode and swaps the view buttons for the save/cancel
    /// buttons.
    /// </summary>
    protected void btnSysOpSsrsModify_Click(object sender, System.EventArgs e)
    {
        divSysOpSsrsViewBtns.Visible = false;
        divSysOpSsrsEditwBtns.Visible = true;
        ctrlSysOptSsrsSettings.SetPageMode(false);
    }

    protected void btnSysOpSsrsSave_Click(object sender, System.EventArgs e)
    {
        string msg = "";
        // Returns to view mode only when SaveSettings reports success; on failure the edit buttons
        // and the entered values stay. Reusing the cancel handler also reloads the stored
        // settings.
        if (ctrlSysOptSsrsSettings.SaveSettings(ref msg))
            btnSysOpSsrsCancel_Click(null, null);
    }

    protected void btnSysOpSsrsCancel_Click(object sender, System.EventArgs e)
    {
        divSysOpSsrsViewBtns.Visible = true;
        divSysOpSsrsEditwBtns.Visible = false;
        // View mode is set before LoadSettings, so the reloaded values show read-only and any
        // unsaved edits are discarded.
        ctrlSysOptSsrsSettings.SetPageMode(true);
        ctrlSysOptSsrsSettings.LoadSettings();
    }

    protected void btnSysOpSsrsMsgYes_Click(object sender, System.EventArgs e)
    {
    }

    protected void btnSysOpSsrsMsgNo_Click(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Resets the OAuth2 area to its list state: the action header and the grid are shown, and the
    /// message and edit headers and the edit form are hidden. Grid columns 1 and 2 get localized
    /// headers before the rebind.
    /// </summary>
    private void InitSysOpOAuth()
    {
        panSysOpOAuthHeader_Message.Visible = false;
        panSysOpOAuthHeader_Edit.Visible = false;
        panSysOpOAuthHeader_Action.Visible = true;
        panSysOpOAuthEdit.Visible = false;
        gdvOAuth2.Visible = true;
        gdvOAuth2.Columns[1].HeaderText = m_StrResMgr.GetString(-1, "FLD_PREF_OAUTH2_NAME", true);
        gdvOAuth2.Columns[2].HeaderText = m_StrResMgr.GetString(-1, "FLD_PREF_OAUTH2_CLIENT_ID", true);
        BindOAuthGrid();
    }

    /// <summary>
    /// Fetches both token connection strings inside an activation context; the handle returned by
    /// Push must be passed back to Pop. USE_NT_AUTHENTICATION must hold a bool in session: true
    /// selects the second string, false the first.
    /// </summary>
    private string GetOAuthConnectionString()
    {
        string tokenConn1 = "";
        string tokenConn2 = "";
        nint saveState = Valraria.Web.ValrariaSession.PushActivationContext();
        MxToken.GetTokenConnectionStrings(ref tokenConn1, ref tokenConn2);
        Valraria.Web.ValrariaSession.PopActivationContext(saveState);
        if ((bool)Session["USE_NT_AUTHENTICATION"])
            return tokenConn2;
        return tokenConn1;
    }

    /// <summary>
    /// Binds every stored client to the grid, then disables the selection checkbox on the two
    /// built-in client ids so they cannot be marked for deletion.
    /// </summary>
    private void BindOAuthGrid()
    {

        System.Collections.Generic.List<Valraria.Authentication.OAuthClient> records = Valraria.Authentication.OAuthClient.GetAllClients(GetOAuthConnectionString());
        gdvOAuth2.DataSource = records;
        gdvOAuth2.DataBind();
        foreach (System.Web.UI.WebControls.GridViewRow row in gdvOAuth2.Rows)
        {
            System.Web.UI.WebControls.HiddenField rowId = (System.Web.UI.WebControls.HiddenField)row.FindControl("hdfOAuth2Key");
            if (rowId.Value == "<BUILTIN_OAUTH_CLIENT_ID_1>" || rowId.Value == "<BUILTIN_OAUTH_CLIENT_ID_2>")
            {
                System.Web.UI.WebControls.CheckBox delCk = (System.Web.UI.WebControls.CheckBox)row.FindControl("chkSelect");
                delCk.Enabled = false;
            }
        }
        // Recomputes the delete button's enabled state from the freshly bound rows.
        chkOAuth2_CheckedChanged(gdvOAuth2, System.EventArgs.Empty);
    }

    /// <summary>
    /// Opens a blank edit form. Clearing hidSysOpOAuth2EditId marks the form as new for the save
    /// handler. The client id and secret are pre-generated with GenerateId (20 and 64), and reset
    /// secret is hidden because a new secret is already filled in.
    /// </summary>
    protected void btnSysOpOAuthAdd_Click(object sender, System.EventArgs e)
    {
        panSysOpOAuthHeader_Edit.Visible = true;
        panSysOpOAuthHeader_Action.Visible = false;
        panSysOpOAuthEdit.Visible = true;
        gdvOAuth2.Visible = false;
        hidSysOpOAuth2EditId.Value = "";
        txtSysOpOAuthEdit_ClientId.Text = Valraria.Authentication.OAuthClient.GenerateId(20);
        txtSysOpOAuthEdit_ClientSecret.Text = Valraria.Authentication.OAuthClient.GenerateId(64);
        btnSysOpOAuthEdit_ResetSecret.Visible = false;
        txtSysOpOAuthEdit_Name.Text = "";
        txtSysOpOAuthEdit_RedirectURI.Text = "";
        lblSysOpOauth2NameRequiredMsg.Text = "";
    }

    /// <summary>
    /// Only shows the confirmation panel; the deletion itself happens in the Yes handler.
    /// </summary>
    protected void btnSysOpOAuthDelete_Click(object sender, System.EventArgs e)
    {
        panSysOpOAuthHeader_Action.Visible = false;
        panSysOpOAuthHeader_Message.Visible = true;
    }

    /// <summary>
    /// Deletes every row whose checkbox is checked, using the id in the row's hidden key field. It
    /// then rebuilds the list through InitSysOpOAuth, which also hides the confirmation panel.
    /// </summary>
    protected void btnSysOpOauth2DelMsgYes_Click(object sender, System.EventArgs e)
    {

        string connString = GetOAuthConnectionString();
        foreach (System.Web.UI.WebControls.GridViewRow row in gdvOAuth2.Rows)
        {
            System.Web.UI.WebControls.CheckBox delCk = (System.Web.UI.WebControls.CheckBox)row.FindControl("chkSelect");
            if (delCk.Checked)
            {
                System.Web.UI.WebControls.HiddenField client_id = (System.Web.UI.WebControls.HiddenField)row.FindControl("hdfOAuth2Key");
                Valraria.Authentication.OAuthClient.DeleteClient(connString, client_id.Value);
            }
        }

        InitSysOpOAuth();
    }

    /// <summary>
    /// Dismisses the confirmation and restores the action header; rows that were checked stay
    /// checked.
    /// </summary>
    protected void btnSysOpOauth2DelMsgNo_Click(object sender, System.EventArgs e)
    {
        panSysOpOAuthHeader_Message.Visible = false;
        panSysOpOAuthHeader_Action.Visible = true;
    }

    protected void btnSysOpOAuth2Save_Click(object sender, System.EventArgs e)
    {

        // A name made only of whitespace counts as empty; the message is shown and nothing is
        // saved.
        if (txtSysOpOAuthEdit_Name.Text.Trim().Length == 0)
        {
            lblSysOpOauth2NameRequiredMsg.Text = m_StrResMgr.GetString(-1, "MSG_SECUREGROUP_REQUIRED_NAME", true);
            return;
        }

        // An empty edit id means the form came from the add handler; a non-empty one holds the
        // client id set when an existing row was opened.
        bool isNew = hidSysOpOAuth2EditId.Value.Length == 0;
        string connString = GetOAuthConnectionString();
        Valraria.Authentication.OAuthClient oauth2Obj = null;
        if (isNew)
        {
            oauth2Obj = new Valraria.Authentication.OAuthClient();
            oauth2Obj.client_id = txtSysOpOAuthEdit_ClientId.Text;
        }
        else
        {
            // Existing clients are reloaded by id, so only the name, secret and redirect URI below
            // change; the client id itself is not taken from the text box.
            oauth2Obj = Valraria.Authentication.OAuthClient.GetClientByClientId(connString, hidSysOpOAuth2EditId.Value);
        }

        oauth2Obj.valraria_description = txtSysOpOAuthEdit_Name.Text;
        oauth2Obj.client_secret = txtSysOpOAuthEdit_ClientSecret.Text;
        oauth2Obj.redirect_uri = txtSysOpOAuthEdit_RedirectURI.Text;

        if (isNew)
            Valraria.Authentication.OAuthClient.InsertClient(connString, oauth2Obj);
        else
            Valraria.Authentication.OAuthClient.UpdateClient(connString, oauth2Obj);

        // Returns to the list state with the grid rebound, so the saved client appears.
        InitSysOpOAuth();
    }

    /// <summary>
    /// Leaves the edit form without saving and without rebinding the grid.
    /// </summary>
    protected void btnSysOpOAuth2Cancel_Click(object sender, System.EventArgs e)
    {
        panSysOpOAuthHeader_Edit.Visible = false;
        panSysOpOAuthHeader_Action.Visible = true;
        panSysOpOAuthEdit.Visible = false;
        gdvOAuth2.Visible = true;
    }

    /// <summary>
    /// Enables the delete button when at least one row checkbox is checked, stopping at the first
    /// one found; with no rows the button stays disabled.
    /// </summary>
    protected void chkOAuth2_CheckedChanged(object sender, System.EventArgs e)
    {
        bool check = false;
        foreach (System.Web.UI.WebControls.GridViewRow row in gdvOAuth2.Rows)
        {
            System.Web.UI.WebControls.CheckBox chk = (System.Web.UI.WebControls.CheckBox)row.FindControl("chkSelect");
            if (chk.Checked)
            {
                check = true;
                break;
            }
        }

        if (check)
        {
            btnSysOpOauth2Delete.Enabled = true;
        }
        else
        {
            btnSysOpOauth2Delete.Enabled = false;
        }
    }

    /// <summary>
    /// Used by grid bindings to read a row item's client id; the item must be an OAuthClient or the
    /// cast throws.
    /// </summary>
    public string GetOAuth2Key(object OAuthObj)
    {
        return ((Valraria.Authentication.OAuthClient)OAuthObj).client_id;
    }

    public string GetOAuth2Name(object OAuthObj)
    {
        return ((Valraria.Authentication.OAuthClient)OAuthObj).valraria_description;
    }

    /// <summary>
    /// Opens the edit form for the clicked row. FindControl, called from the link button, searches
    /// its naming container (the grid row) for the key field. An unknown id yields a blank client,
    /// so the form opens empty.
    /// </summary>
    protected void lnbOAuth2Name_Click(object sender, System.EventArgs e)
    {
        panSysOpOAuthHeader_Edit.Visible = true;
        panSysOpOAuthHeader_Message.Visible = false;
        panSysOpOAuthHeader_Action.Visible = false;
        panSysOpOAuthEdit.Visible = true;
        gdvOAuth2.Visible = false;
        System.Web.UI.WebControls.LinkButton lnk = (System.Web.UI.WebControls.LinkButton)sender;
        System.Web.UI.WebControls.HiddenField oauth2_id = (System.Web.UI.WebControls.HiddenField)lnk.FindControl("hdfOAuth2Key");
        Valraria.Authentication.OAuthClient oauth2_obj = Valraria.Authentication.OAuthClient.GetClientByClientId(GetOAuthConnectionString(), oauth2_id.Value);
        if (oauth2_obj == null)
        {
            oauth2_obj = new Valraria.Authentication.OAuthClient();
        }

        // Stores the loaded id so the save handler treats the form as an update.
        hidSysOpOAuth2EditId.Value = oauth2_obj.client_id;
        txtSysOpOAuthEdit_ClientId.Text = oauth2_obj.client_id;
        txtSysOpOAuthEdit_ClientSecret.Text = oauth2_obj.client_secret;
        txtSysOpOAuthEdit_Name.Text = oauth2_obj.valraria_description;
        txtSysOpOAuthEdit_RedirectURI.Text = oauth2_obj.redirect_uri;
        lblSysOpOauth2NameRequiredMsg.Text = "";
        // Built-in clients keep a fixed redirect URI and secret: for them both controls are
        // disabled and the reset button is hidden.
        if (oauth2_id.Value != "<BUILTIN_OAUTH_CLIENT_ID_1>" && oauth2_id.Value != "<BUILTIN_OAUTH_CLIENT_ID_2>")
        {
            txtSysOpOAuthEdit_RedirectURI.Enabled = true;
            btnSysOpOAuthEdit_ResetSecret.Enabled = true;
            btnSysOpOAuthEdit_ResetSecret.Visible = true;
        }
        else
        {
            txtSysOpOAuthEdit_RedirectURI.Enabled = false;
            btnSysOpOAuthEdit_ResetSecret.Enabled = false;
            btnSysOpOAuthEdit_ResetSecret.Visible = false;
        }
    }

    /// <summary>
    /// Replaces only the text box; the new secret is stored when the form is saved.
    /// </summary>
    protected void btnSysOpOAuth2ResetSecret_Click(object sender, System.EventArgs e)
    {
        txtSysOpOAuthEdit_ClientSecret.Text = Valraria.Authentication.OAuthClient.GenerateId(64);
    }

    /// <summary>
    /// Checks the session first, then switches to the security view and fills it read-only inside
    /// an activation context.
    /// </summary>
    private void LoadSecurity()
    {
        CheckSessionExpiry();
        PreferencesMultiView.SetActiveView(SecurityView);
        SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_SECURITY_SETTINGS", true);
        SecurityFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_SECURITY_SETTINGS", true);
        nint saveState = Valraria.Web.ValrariaSession.PushActivationContext();
        ReadSecuritySettings(false);
        Valraria.Web.ValrariaSession.PopActivationContext(saveState);

    }

    /// <summary>
    /// Reads the stored minimum password length for the current address book, falling back to the
    /// default when the value is null or empty. It then clamps the result into the Minimum..Maximum
    /// range, so a stored value below MinimumPasswordMinLength returns that minimum. A non-numeric
    /// stored value makes int.Parse throw.
    /// </summary>
    private int GetMinComplexityLength()
    {
        int ret = Valraria.Authentication.PasswordValidation.DefaultPasswordMinLength;
        string abname = RenvaZa.SessionVars.GetAddressBookWSName(Session);
        string minCompString = ABMaster.CreateConfigSettingAccess(LoginString).GetPasswordMinLength(abname);
        if (minCompString != null && minCompString.Length > 0)
        {
            ret = int.Parse(minCompString);
        }

        if (ret < Valraria.Authentication.PasswordValidation.MinimumPasswordMinLength)
        {
            ret = Valraria.Authentication.PasswordValidation.MinimumPasswordMinLength;
        }

        if (ret > Valraria.Authentication.PasswordValidation.MaximumPasswordMinLength)
        {
            ret = Valraria.Authentication.PasswordValidation.MaximumPasswordMinLength;
        }

        return ret;
    }

    /// <summary>
    /// Stores the number as text with no clamping; GetMinComplexityLength applies the range on the
    /// next read.
    /// </summary>
    private void SetMinComplexityLength(int num)
    {
        string abname = RenvaZa.SessionVars.GetAddressBookWSName(Session);
        ABMaster.CreateConfigSettingAccess(LoginString).SetPasswordMinLength(abname, System.Convert.ToString(num));
    }

    /// <summary>
    /// Uses the same read, default and clamp as GetMinComplexityLength, applied to the minimum
    /// count of character sets.
    /// </summary>
    private int GetMinComplexityChars()
    {
        int ret = Valraria.Authentication.PasswordValidation.DefaultPasswordMinCharacterSets;
        string abname = RenvaZa.SessionVars.GetAddressBookWSName(Session);
        string minCompString = ABMaster.CreateConfigSettingAccess(LoginString).GetPasswordMinCharacterSets(abname);
        if (minCompString != null && minCompString.Length > 0)
        {
            ret = int.Parse(minCompString);
        }

        if (ret < Valraria.Authentication.PasswordValidation.MinimumPasswordMinCharacterSets)
        {
            ret = Valraria.Authentication.PasswordValidation.MinimumPasswordMinCharacterSets;
        }

        if (ret > Valraria.Authentication.PasswordValidation.MaximumPasswordMinCharacterSets)
        {
            ret = Valraria.Authentication.PasswordValidation.MaximumPasswordMinCharacterSets;
        }

        return ret;
    }

    private void SetMinComplexityChars(int num)
    {
        string abname = RenvaZa.SessionVars.GetAddressBookWSName(Session);
        ABMaster.CreateConfigSettingAccess(LoginString).SetPasswordMinCharacterSets(abname, System.Convert.ToString(num));
    }

    /// <summary>
    /// Returns the stored failure limit or LoginManager's default; unlike the complexity values, it
    /// is not clamped.
    /// </summary>
    private int GetMaxAttemptNum()
    {
        int ret = Valraria.Authentication.LoginManager.DefaultFailureCount;
        string abname = RenvaZa.SessionVars.GetAddressBookWSName(Session);
        string maxNumString = ABMaster.CreateConfigSettingAccess(LoginString).GetMaxFailureAttemptNumber(abname);
        if (maxNumString != null && maxNumString.Length > 0)
        {
            ret = int.Parse(maxNumString);
        }

        return ret;
    }

    private void SetMaxAttemptNum(int num)
    {
        string abname = RenvaZa.SessionVars.GetAddressBookWSName(Session);
        ABMaster.CreateConfigSettingAccess(LoginString).SetMaxFailureAttemptNumber(abname, System.Convert.ToString(num));
    }

    /// <summary>
    /// Returns the lockout length in minutes, either the stored value or the default, unclamped;
    /// ReadSecuritySettings adds it to the last failure time.
    /// </summary>
    private int GetLockoutDuration()
    {
        int ret = Valraria.Authentication.LoginManager.DefaultFailureExpireMinutes;
        string abname = RenvaZa.SessionVars.GetAddressBookWSName(Session);
        string durationString = ABMaster.CreateConfigSettingAccess(LoginString).GetFailureLockoutDuration(abname);
        if (durationString != null && durationString.Length > 0)
        {
            ret = int.Parse(durationString);
        }

        return ret;
    }

    private void SetLockoutDuration(int num)
    {
        string abname = RenvaZa.SessionVars.GetAddressBookWSName(Session);
        ABMaster.CreateConfigSettingAccess(LoginString).SetFailureLockoutDuration(abname, System.Convert.ToString(num));
    }

    /// <summary>
    /// Looks up users matching the id filter and returns the first match's DisplayName. With no
    /// match it returns an empty string, so the caller can fall back to the raw id.
    /// </summary>
    private string GetUserNameByID(string userID)
    {
        Valraria.Data.UserList privileges = ABMaster.CreateUserAccess(LoginString).ReadList(string.Format("EQ(UserId, {0})", userID));
        if (privileges.Count > 0)
        {
            return privileges[0].DisplayName;
        }

        return "";
    }

    /// <summary>
    /// Fills the security form; bForEdit chooses between the view and edit button sets and decides
    /// whether the lock checkboxes are enabled. The four numeric reads run before the try block, so
    /// their exceptions propagate, while failures inside the try are swallowed.
    /// </summary>
    private void ReadSecuritySettings(bool bForEdit)
    {
        MinComplexityChars.Value = GetMinComplexityChars().ToString();
        MinComplexityLength.Value = GetMinComplexityLength().ToString();
        int maxNum = GetMaxAttemptNum();
        MaxNumAttempt.Value = maxNum.ToString();
        int duration = GetLockoutDuration();
        LockoutDuration.Value = duration.ToString();
        bool bNtAuth = (bool)Session["USE_NT_AUTHENTICATION"];
        string connStr = "";
        string connStr2 = "";
        MxToken.GetMaConfigConnectionStrings(ref connStr, ref connStr2);
        try
        {
            string abName = RenvaZa.SessionVars.GetAddressBookWSName(Session);
            System.Collections.Generic.List<Valraria.Authentication.FailureUserInfo> failureUsers = Valraria.Authentication.LoginManager.GetAllFailureUserInfoByAB(bNtAuth, abName);
            if (failureUsers != null && failureUsers.Count > 0)
            {
                foreach (Valraria.Authentication.FailureUserInfo roleInfo in failureUsers)
                {
                    int curNum = roleInfo.NumFailures;
                    // A user is listed as locked while their failures reach the limit and the
                    // lockout window from the recorded failure time has not ended. With maxNum 5
                    // and duration 30, five failures at 10:00 are listed at 10:20 but not at
                    // 10:31.
                    System.DateTime endTime = roleInfo.DateTimeFailures.AddMinutes(duration);
                    System.DateTime curTime = System.DateTime.Now;
                    if (curNum >= maxNum && curTime < endTime)
                    {
                        System.Web.UI.WebControls.TableItemStyle cStyle = new System.Web.UI.WebControls.TableItemStyle();
                        cStyle.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Left;
                        cStyle.VerticalAlign = System.Web.UI.WebControls.VerticalAlign.Middle;
                        cStyle.Height = System.Web.UI.WebControls.Unit.Pixel(20);
                        cStyle.Width = System.Web.UI.WebControls.Unit.Pixel(350);
                        System.Web.UI.WebControls.TableRow row = new System.Web.UI.WebControls.TableRow();
                        System.Web.UI.WebControls.TableCell cell = new System.Web.UI.WebControls.TableCell();
                        cell.ApplyStyle(cStyle);
                        string userName = GetUserNameByID(roleInfo.UserID);
                        if (userName.Length == 0)
                        {
                            userName = roleInfo.UserID;
                        }

                        // The display name is HTML-encoded because it is written into the page as
                        // a literal.
                        System.Web.UI.LiteralControl label = new System.Web.UI.LiteralControl(System.Web.HttpUtility.HtmlEncode(userName));
                        cell.Controls.Add(label);
                        row.Cells.Add(cell);
                        // The same style object is reused with a narrower width for the checkbox
                        // cell; ApplyStyle has already copied the wider width to the first cell.
                        cStyle.Width = System.Web.UI.WebControls.Unit.Pixel(143);
                        cell = new System.Web.UI.WebControls.TableCell();
                        cell.ApplyStyle(cStyle);
                        System.Web.UI.WebControls.CheckBox ck = new System.Web.UI.WebControls.CheckBox();
                        // Each checkbox starts checked and carries the user's id in a UserID
                        // attribute; unlocking is saved from the '|'-separated id list in
                        // unLockedUsers.
                        ck.Attributes.Add("Name", "_Max_LockedUser_List_Item__");
                        ck.Attributes.Add("UserID", roleInfo.UserID);
                        ck.Text = m_StrResMgr.GetString(-1, "GEN_TXT_LOCKED", true);
                        ck.Checked = true;
                        ck.Enabled = bForEdit;
                        cell.Controls.Add(ck);
                        row.Cells.Add(cell);
                        tableUsersLocked.Rows.Add(row);
                    }
                }
            }

            // Shows the table or the "no locked users" label, depending on whether any row was
            // added.
            if (tableUsersLocked.Rows.Count > 0)
            {
                tableUsersLocked.Visible = true;
                lblNoUserLocked.Visible = false;
            }
            else
            {
                tableUsersLocked.Visible = false;
                lblNoUserLocked.Visible = true;
            }

            string hideMobileAutoLogin = ABMaster.CreateConfigSettingAccess(LoginString).GetHideMobileAutoLogin(abName);
            // Only a stored value equal to "true", ignoring case, sets the flag; null, empty or
            // any other value gives False.
            if (hideMobileAutoLogin != null && hideMobileAutoLogin.Length > 0 && hideMobileAutoLogin.ToLower() == "true")
            {
                hidCkMobileAutoLogin.Value = System.Convert.ToString(true);
            }
            else
            {
                hidCkMobileAutoLogin.Value = System.Convert.ToString(false);
            }

            if (bForEdit)
            {
                divSecurityViewButtons.Visible = false;
                divdivSecurityEditButtons.Visible = true;
            }
            else
            {
                divSecurityViewButtons.Visible = true;
                divdivSecurityEditButtons.Visible = false;
            }

            if (bForEdit)
            {
                lblWinAuthWarn.Visible = false;
            }
            else
            {
                // In view mode the warning is shown only when NT authentication is on; otherwise
                // its visibility is left as it was.
                if (bNtAuth)
                {
                    lblWinAuthWarn.Visible = true;
                    lblWinAuthWarn.Text = m_StrResMgr.GetString(-1, "MSG_SECURITY_WIN_AUTH", true);
                }
            }
        }
        catch (System.Exception)
        {
            // Don't throw exception, no matter what. 
        }
    }

    /// <summary>
    /// Saves all the security values in one activation context, then redisplays them read-only.
    /// </summary>
    protected void btnSecuritySave_Click(object sender, System.EventArgs e)
    {
        nint saveState = Valraria.Web.ValrariaSession.PushActivationContext();

        string strAttempt = MaxNumAttempt.Value;
        string strDuration = LockoutDuration.Value;
        string strMinComplexityLength = MinComplexityLength.Value;
        string strMinComplexityChars = MinComplexityChars.Value;
        // Blank fields fall back to 1 for attempts and duration, and to the PasswordValidation
        // defaults for the two complexity values.
        if (strAttempt.Trim().Length == 0)
        {
            strAttempt = "1";
        }

        if (strDuration.Trim().Length == 0)
        {
            strDuration = "1";
        }

        if (strMinComplexityLength.Trim().Length == 0)
        {
            strMinComplexityLength = System.Convert.ToString(Valraria.Authentication.PasswordValidation.DefaultPasswordMinLength);
        }

        if (strMinComplexityChars.Trim().Length == 0)
        {
            strMinComplexityChars = System.Convert.ToString(Valraria.Authentication.PasswordValidation.DefaultPasswordMinCharacterSets);
        }

        int nAttempt = (int)System.Convert.ToDouble(strAttempt);
        int nDuration = (int)System.Convert.ToDouble(strDuration);
        int nMinComplexityLength = (int)System.Convert.ToDouble(strMinComplexityLength);
        int nMinComplexityChars = (int)System.Convert.ToDouble(strMinComplexityChars);
        SetMaxAttemptNum(nAttempt);
        SetLockoutDuration(nDuration);
        SetMinComplexityLength(nMinComplexityLength);
        SetMinComplexityChars(nMinComplexityChars);
        string strUnlockedUsers = unLockedUsers.Value;
        string abName = RenvaZa.SessionVars.GetAddressBookWSName(Session);
        if (strUnlockedUsers.Length > 0)
        {
            // Empty entries are dropped, so "u1||u2|" gives u1 and u2. Each id clears that user's
            // failure record, which ends the lockout.
            string[] arrayUnlockedIds = strUnlockedUsers.Split("|".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            if (arrayUnlockedIds != null && arrayUnlockedIds.Length > 0)
            {
                bool bNtAuth = (bool)Session["USE_NT_AUTHENTICATION"];
                foreach (string unlockedUserId in arrayUnlockedIds)
                {
                    if (abName.Length > 0 && unlockedUserId.Length > 0)
                    {
                        Valraria.Authentication.LoginManager.DeleteFailureAttemptUserInfo(bNtAuth, abName, unlockedUserId);
                    }
                }
            }
        }

        Valraria.Data.ConfigSettingAccess config = ABMaster.CreateConfigSettingAccess(LoginString);
        // Hiding mobile auto-login also blanks the three stored mobile credential entries; turning
        // the option off only writes "false".
        if (hidCkMobileAutoLogin.Value.ToUpper() == "TRUE")
        {
            config.SetHideMobileAutoLogin(abName, "true");
            config.SetMobileCredentials(abName, "Mobile_Last_UserID", "");
            config.SetMobileCredentials(abName, "Mobile_Last_UserPW", "");
            config.SetMobileCredentials(abName, "Mobile_Last_KCode", "");
        }
        else
        {
            config.SetHideMobileAutoLogin(abName, "false");
        }

        // Reloads in view mode so the form reflects what was stored.
        ReadSecuritySettings(false);
        Valraria.Web.ValrariaSession.PopActivationContext(saveState);
    }

    /// <summary>
    /// Discards edits by rereading the stored values in view mode.
    /// </summary>
    protected void btnSecurityCancel_Click(object sender, System.EventArgs e)
    {
        nint saveState = Valraria.Web.ValrariaSession.PushActivationContext();
        ReadSecuritySettings(false);
        Valraria.Web.ValrariaSession.PopActivationContext(saveState);
    }

    /// <summary>
    /// Rereads the stored values in edit mode, which enables the lock checkboxes and the edit
    /// buttons.
    /// </summary>
    protected void btnSecurityModify_Click(object sender, System.EventArgs e)
    {
        nint saveState = Valraria.Web.ValrariaSession.PushActivationContext();
        ReadSecuritySettings(true);
        Valraria.Web.ValrariaSession.PopActivationContext(saveState);
    }

    /// <summary>
    /// Switches to the e-mail server view and resets HiddenHosteSmtp to "false" before
    /// PopulateEmailServers(false) fills the view.
    /// </summary>
    private void LoadEmailServerSettings()
    {
        PreferencesMultiView.SetActiveView(EmailServerSettingsView);
        SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_EMAIL_SERVER", true);
        HiddenHosteSmtp.Value = "false";
        PopulateEmailServers(false);
    }
}
}
