/*
 * Holds the email-server, config-setting, SMTP-test, campaign-menu and global auditing logic of
 * the preferences admin page. Reads and writes of config values go through SaveConfigSetting and
 * GetConfigSetting, which look rows up by KeyCode, either scoped to the MA_EMPLOYEE application
 * code or across every application. The two static web methods answer client-side calls: one sends
 * a test mail and the other checks an audit report date range, and each returns "success" or a
 * message text. The auditing handlers switch mtvAuditing between read, edit and delete-confirm
 * views, and most of them end by calling btnAuditingCancel_Click to redraw the read-only view.
 * Session["AuditLogPurgeDate"] carries the purge date from the delete-log click to the Yes or No
 * confirmation handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Web;
using System.Web.Services;
using System.Web.UI.WebControls;
using Valraria.Data;
using RenvaZa;

namespace RenvaZa {
public partial class Content_Preferences
	: MaxAdminContentPage
{
    #region inner classes
    /// <summary>
    /// Bundles a ReadSystemFieldMethod delegate with the field name, an inactive-items flag and a
    /// branch number; the fields are set only in the constructors and exposed read-only.
    /// </summary>
    private class SystemFieldLoaderStub
    {
        private Content_Preferences.ReadSystemFieldMethod rsfmMethod;
        private int branch;
        private string sFieldName;
        private bool bAllowedInactiveItems;

        public Content_Preferences.ReadSystemFieldMethod Method { get { return rsfmMethod; } }
        public int Branch { get { return branch; } }
        public string FieldName { get { return sFieldName; } }
        public bool AllowedInactiveItems { get { return bAllowedInactiveItems; } }
        
        /// <summary>
        /// Branch defaults to 0 when no branch is passed.
        /// </summary>
        public SystemFieldLoaderStub(Content_Preferences.ReadSystemFieldMethod method, string fieldName, bool allowedInactiveItems)
        {
            rsfmMethod = method;
            sFieldName = fieldName;
            bAllowedInactiveItems = allowedInactiveItems;
            branch = 0;
        }

        public SystemFieldLoaderStub(Content_Preferences.ReadSystemFieldMethod method, string fieldName, bool allowedInactiveItems, int branchparameter)
        {
            rsfmMethod = method;
            sFieldName = fieldName;
            bAllowedInactiveItems = allowedInactiveItems;
            branch = branchparameter;
        }        
        
        //the following 2 constructors do not take the allowedInactiveItems, and should be used when loading system fields
        //where inactive entries are never shown in edit lists
        public SystemFieldLoaderStub(Content_Preferences.ReadSystemFieldMethod method, string fieldName)
        {
            // Same as the first constructor but with the inactive-items flag forced to false.
            rsfmMethod = method;
            sFieldName = fieldName;
            bAllowedInactiveItems = false;
            branch = 0;
        }

        public SystemFieldLoaderStub(Content_Preferences.ReadSystemFieldMethod method, string fieldName, int branchparameter)
        {
            rsfmMethod = method;
            sFieldName = fieldName;
            bAllowedInactiveItems = false;
            branch = branchparameter;
        }
    }

	/// <summary>
	/// Pairs a tree node with the collection of its members and a display name; every constructor
	/// that builds its own TreeNode sets SelectAction to Expand, so clicking the node expands it.
	/// </summary>
	private class RootNode
	{
		public TreeNode          Node;
		public CollectionBase    MemberList;
		public string            ItemName;

		/// <summary>
		/// ItemName is taken from the node text here; the next overload lets a separate display
		/// name be given.
		/// </summary>
		public RootNode(string NodeText, string NodeValue, CollectionBase Members)
		{
			Node                      = new TreeNode(NodeText, NodeValue);
            Node.SelectAction         = TreeNodeSelectAction.Expand;
			MemberList                = Members;
			ItemName                  = NodeText;
		}

		public RootNode(string NodeText, string NodeValue, CollectionBase Members, string ItemDisplayName)
		{
			Node                      = new TreeNode(NodeText, NodeValue);
            Node.SelectAction         = TreeNodeSelectAction.Expand;
			MemberList                = Members;
			ItemName                  = ItemDisplayName;
		}

		public RootNode(UdfSetupTable oUdfSetup)
		{
			Node                      = new TreeNode(oUdfSetup.Name.Value, oUdfSetup.Key);
            Node.SelectAction         = TreeNodeSelectAction.Expand;
			MemberList                = oUdfSetup.Items;
			ItemName                  = oUdfSetup.Name.Value;
		}

		/// <summary>
		/// The node value is the setup key, a comma and an "I" when inactive items are allowed,
		/// e.g. key "12" gives "12,I" or "12,", so the comma is present either way.
		/// </summary>
		public RootNode(UdfSetupTable oUdfSetup, bool allowedInactiveItems)
		{
			string value  = oUdfSetup.Key + ",";
			if (allowedInactiveItems)
				value += "I";
			Node                      = new TreeNode(oUdfSetup.Name.Value, value);
            Node.SelectAction         = TreeNodeSelectAction.Expand;
			MemberList                = oUdfSetup.Items;
			ItemName                  = oUdfSetup.Name.Value;
		}

		/// <summary>
		/// Wraps an existing node as it is: SelectAction is left untouched and ItemName stays null.
		/// </summary>
		public RootNode(TreeNode ExistingNode, CollectionBase Members)
		{
			Node                      = ExistingNode;
			MemberList                = Members;
		}
        
		/// <summary>
		/// Empty root with a null node and a null member list, so code that reads Node or
		/// MemberList must check for null first.
		/// </summary>
		public RootNode()
		{
			Node                      = null;
			MemberList                = null;
		}
    }

    /// <summary>
    /// Keeps only the Text and Value of a TreeNode in a class marked Serializable.
    /// </summary>
    [Serializable]
    private class TreeNodeMirror
    {
        public string Text;
        public string Value;

        public TreeNodeMirror(TreeNode node)
        {
            Text = node.Text;
            Value = node.Value;
        }
    }

    /// <summary>
    /// Serializable copy of a RootNode; the node is reduced to a TreeNodeMirror, but MemberList is
    /// the same collection reference, not a copy, so it can be serialized only if that collection
    /// can be.
    /// </summary>
    [Serializable]
    private class RootNodeMirror
    {
        public TreeNodeMirror    Node;
        public CollectionBase    MemberList;
        public string            ItemName;

        public RootNodeMirror(RootNode rootnode)
        {
            Node                      = new TreeNodeMirror(rootnode.Node);
            MemberList                = rootnode.MemberList;
            ItemName                  = rootnode.ItemName;
        }
    }
    #endregion

	#region some private data members
	/// <summary>
	/// Protected, so the page markup class that derives from this code-behind can read these
	/// strings; all start empty.
	/// </summary>
	protected string ADD_NEW_VALUE_LINK    = "";
	protected string strViewChangeField    = "";
    protected string strDescription        = "";
	protected string strEnterGroupTitle    = "";
	protected string msgEmptyGrpTitle      = "";

    /// <summary>
    /// Starts true, so UDF changes are allowed unless other page code clears it.
    /// </summary>
    protected bool udfModifyRight = true;

    // To keep synchronous with the string culture in global Javascript file, 
    // we need extract the culture from session and pass it to global Javascript file a global variable
    protected string interfaceStringCurrentCultureInfo = "";
    
    // To keep synchronized with object list name in global Javascript file.
    protected string interfaceStringListName = "";
    // To keep synchronized with define string in MaxWebUtilties.SMTPSettings
    protected string interfaceStringMsgEmptyAttempt = "";
    /// <summary>
    /// These messages and button captions start empty and are filled elsewhere for the page script.
    /// </summary>
    protected string interfaceStringMsgEmptyDuration = "";
    protected string interfaceStringBtnRunTest = "";
    protected string interfaceStringBtnInprogress = "";
    protected string interfaceStringRequiredField = "";
    protected string interfaceStringMatchRequired = "";
    protected string interfaceStringSMTPSuccess = "";
    
    // To process the selection of key field and its list items.
    protected int selectedKeyFieldListIndex = -1;
    /// <summary>
    /// Together with the two fields around it, -1 and an empty key mean no key field is selected
    /// yet.
    /// </summary>
    protected string selectedKeyFieldKey = "";
    protected int selectedKeyFieldType = -1;


	/// <summary>
	/// Six OptionList slots, all null until filled.
	/// </summary>
	private OptionList[] iTypedKeyFieldLists = new OptionList[6];
    #endregion  
  
    #region subroutines    
    /// <summary>
    /// Converts each RootNode to a RootNodeMirror in the same order; every element must be a
    /// RootNode, or the cast in the foreach throws InvalidCastException.
    /// </summary>
    private ArrayList  MirrorRootNodes(ArrayList rootNodes)
    {
        ArrayList mirrorNodes = new ArrayList();
        foreach (RootNode rn in rootNodes)
        {
            mirrorNodes.Add(new RootNodeMirror(rn));
        }
        return mirrorNodes;
    }
    #endregion
	
	#region "e-mailing preference"

    // Purpose: Populate the Email server setup after clicking submit button
    // Dependency: 
    // Notes: N/A
    private void PopulateEmailServersAfterErr()
    {
        //to control the show/hide of email server relative controls
        string YesOrNo = "display:;";
        // "display:;" leaves the display value empty so the control shows, and "display:none;"
        // hides it; every server field below follows the override-hosted checkbox.
        if (!AuServOverrideHostedChk.Checked)
        {
            YesOrNo = "display:none;";
        }
        // The batch size box is only ever enabled here, never disabled, so when batch mode 2 is
        // unchecked it keeps whatever enabled state it had.
        if (AuServBatchMode2.Checked)
        {
            AuBatchSizeText2.Enabled = true;
        }
      
        //to populate the initial value of email server
        AuServServiceLabel.Attributes.Add("style", YesOrNo);
        AuServService.Attributes.Add("style", YesOrNo);
        AuServServerLabel2.Attributes.Add("style", YesOrNo);
        AuServServer2.Attributes.Add("style", YesOrNo);
        AuServServerPortLabel2.Attributes.Add("style", YesOrNo);
        AuServServerPort2.Attributes.Add("style", YesOrNo);
        AuServRequiresAuthenticationLabel2.Attributes.Add("style", YesOrNo);
        AuServRequiresAuthentication2.Attributes.Add("style", YesOrNo);
        AuServAccountNameLabel2.Attributes.Add("style", YesOrNo);
        AuServAccountName2.Attributes.Add("style", YesOrNo);
        AuServPasswordLabel2.Attributes.Add("style", YesOrNo);
        AuServPassword.Attributes.Add("style",YesOrNo);
        AuServConfirmPasswordLabel2.Attributes.Add("style", YesOrNo);
        AuServConfirmPassword.Attributes.Add("style", YesOrNo);
        AuServTlsLabel2.Attributes.Add("style", YesOrNo);
        AuServTls2.Attributes.Add("style", YesOrNo);
        AuServFromLabel2.Attributes.Add("style",YesOrNo);
        AuServFrom2.Attributes.Add("style",YesOrNo);
        AuServFooterLabel2.Attributes.Add("style",YesOrNo);
        AuServFooter2.Attributes.Add("style",YesOrNo);
        TestSMTPConnection.Attributes.Add("style", YesOrNo);
        TestEmailSend.Attributes.Add("style", YesOrNo);
        TestEmailFromLabel.Attributes.Add("style", YesOrNo);
        TestEmailToLabel.Attributes.Add("style", YesOrNo);
        TestEmailFromText.Attributes.Add("style", YesOrNo);
        TestEmailToText.Attributes.Add("style", YesOrNo);
        btnTestSMTPConnection.Attributes.Add("style", YesOrNo);
        // The password-mismatch label starts hidden whatever the other settings are.
        AuServConfirmPasswordMatchLbl.Attributes.Add("style","display:none;");
      
        // Account name and both password boxes are editable only while requires-authentication is
        // checked.
        bool bActive = true;
        if (!AuServRequiresAuthentication2.Checked)
        {
            bActive = false;
        }
        AuServAccountName2.Enabled = bActive;
        AuServPassword.Enabled = bActive;
        AuServConfirmPassword.Enabled = bActive;
    }

    // Purpose: Save automated email for all address book
    // Dependency: 
    // Notes: N/A
    private void SaveAutomatedEmailForalladdress()
    {
        // Each value goes to SetGlobalSetting in turn, so a failure partway leaves the earlier
        // settings saved.
        ConfigSettingAccess csa = CreateConfigSettingAccess();

        //to save the email cycle time
        csa.SetGlobalSetting("AUTO_EMAIL_CYCLE_TIME", AuServCycleTimeText2.Text);

        //to save the time unit for email cycle
        csa.SetGlobalSetting("AUTO_EMAIL_TIME_UNIT", AuServCycleTimeDDL2.SelectedValue);

        // Text that is not a whole number throws FormatException here, after cycle time and time
        // unit are already saved and even when batch mode is off.
        int iBatchValue = Convert.ToInt32(AuBatchSizeText2.Text);
        //to save the batch value of email
        if (AuServBatchMode2.Checked && iBatchValue > 0)
        {
            // A batch size is stored only with batch mode on and a positive value; "-5" or mode
            // off both store "0".
            csa.SetGlobalSetting("AUTO_EMAIL_BATCH_SIZE", AuBatchSizeText2.Text);
        }
        else
        {
            csa.SetGlobalSetting("AUTO_EMAIL_BATCH_SIZE", "0");
        }

        //to save the character set of email
        csa.SetGlobalSetting("AUTO_EMAIL_CHARSET", AuCharacterSetDDL2.SelectedValue);

        //to save the campaign manager URL of email
        csa.SetGlobalSetting("AUTO_EMAIL_REDIRECT_URL_BASE", AuCampaignManagerURLText2.Text);
    }

    // On Cancel click
    protected void CancelEmailServerButton_OnClick(object sender, EventArgs e)
    {
        // Switches back to the display view without saving anything.
        EmailServerView.SetActiveView(DisplayEmailServerView);
    }
    
    #endregion

    #region SetConfigSetting, GetConfigSetting

    /// <summary>
    /// Booleans are stored as IntegerValue 1 or 0 in the MA_EMPLOYEE-scoped row.
    /// </summary>
    private void SaveConfigSettingBoolean(string keyCode, bool value)
    {
        SaveConfigSettingInteger(keyCode, value ? 1 : 0);
    }

    private void SaveConfigSettingInteger(string keyCode, int value)
    {
        // Every non-AllApps helper passes true here, scoping the row to application code
        // MA_EMPLOYEE; integer saves write an empty StringValue.
        SaveConfigSetting(keyCode, value, "", true, false);
    }

    private void SaveConfigSettingString(string keyCode, string value, bool encrypt)
    {
        SaveConfigSetting(keyCode, 0, value, true, encrypt);
    }
    private void SaveConfigSettingString(string keyCode, string value)
    {
        SaveConfigSetting(keyCode, 0, value, true, false);
    }

    /// <summary>
    /// The AllApps helpers pass false, so rows are found by KeyCode alone, whichever application
    /// they belong to.
    /// </summary>
    private void SaveConfigSettingBooleanAllApps(string keyCode, bool value)
    {
        SaveConfigSettingIntegerAllApps(keyCode, value ? 1 : 0);
    }

    private void SaveConfigSettingIntegerAllApps(string keyCode, int value)
    {
        SaveConfigSetting(keyCode, value, "", false,false);
    }

    private void SaveConfigSettingStringAllApps(string keyCode, string value, bool encrypt)
    {
        SaveConfigSetting(keyCode, 0, value, false, encrypt);
    }
    private void SaveConfigSettingStringAllApps(string keyCode, string value)
    {
        SaveConfigSetting(keyCode, 0, value, false, false);
    }

    /// <summary>
    /// Reads rows that match the key (and MA_EMPLOYEE when scoped), then updates the first one or
    /// inserts a new row. Both IntegerValue and StringValue are overwritten every time, so saving
    /// an integer sets the string to "" and saving a string sets the integer to 0.
    /// </summary>
    private void SaveConfigSetting(string keyCode, int intVal, string stringVal, bool maEmployeeOnly, bool encrypt)
    {
        ConfigSettingList list = null;
        ConfigSettingAccess csa = CreateConfigSettingAccess();
        if (maEmployeeOnly)
        {
            list = csa.ReadList(MxSearchString.MakeAND(MxSearchString.MakeEQ("ApplicationCode", "MA_EMPLOYEE"),
                                                                MxSearchString.MakeEQ("KeyCode", keyCode)));
        }
        else
        {
            list = csa.ReadList(MxSearchString.MakeEQ("KeyCode", keyCode));
        }

        // When several rows match, only list[0] is changed; in all-apps mode that can be a row of
        // any application.
        if (0 < list.Count)  // update the existing value
        {
            ConfigSetting setting = list[0];
            // Encryption is only switched on; passing false leaves EncryptStringValueOnSave as the
            // read row had it.
            if (encrypt)
            {
                setting.EncryptStringValueOnSave = true;
            }
            setting.IntegerValue.Value = intVal;
            setting.StringValue.Value = stringVal;
            if (!maEmployeeOnly)
            {
                setting.Flag.Value = 1;
            }
            csa.Update(setting);
        }
        else // insert a new one
        {
            // A new all-apps row gets no ApplicationCode and gets Flag 1; a new MA_EMPLOYEE row
            // gets the code but no Flag.
            ConfigSetting setting = new ConfigSetting();
            if (encrypt)
            {
                setting.EncryptStringValueOnSave = true;
            }
            if (maEmployeeOnly)
            {
                setting.ApplicationCode.Value = "MA_EMPLOYEE";
            }
            setting.KeyCode.Value = keyCode;
            setting.IntegerValue.Value = intVal;
            setting.StringValue.Value = stringVal;
            if (!maEmployeeOnly)
            {
                setting.Flag.Value = 1;
            }
            csa.Insert(setting);
        }
    }

    /// <summary>
    /// Returns the stored integer when an MA_EMPLOYEE row exists, even if it is 0; otherwise
    /// returns intDefault, e.g. a missing key with default 5 gives 5.
    /// </summary>
    private int GetConfigSettingInteger(string keyCode, int intDefault)
    {
        int intVal = 0;
        string stringVal = "";
        GetConfigSetting(keyCode, ref intVal, ref stringVal, intDefault, "", true);
        return intVal;
    }
    private string GetConfigSettingString(string keyCode, string stringDefault)
    {
        int intVal = 0;
        string stringVal = "";
        GetConfigSetting(keyCode, ref intVal, ref stringVal, 0, stringDefault, true);
        return stringVal;
    }

    /// <summary>
    /// Same as GetConfigSettingInteger but matches the key in any application and takes the first
    /// row found.
    /// </summary>
    private int GetConfigSettingIntegerAllApps(string keyCode, int intDefault)
    {
        int intVal = 0;
        string stringVal = "";
        GetConfigSetting(keyCode, ref intVal, ref stringVal, intDefault, "", false);
        return intVal;
    }

    private string GetConfigSettingStringAllApps(string keyCode, string stringDefault)
    {
        int intVal = 0;
        string stringVal = "";
        GetConfigSetting(keyCode, ref intVal, ref stringVal, 0, stringDefault, false);
        return stringVal;
    }

    /// <summary>
    /// Runs the same query as SaveConfigSetting so reads and writes hit the same row.
    /// </summary>
    private void GetConfigSetting(string keyCode, ref int intVal, ref string stringVal, int intDefault, string stringDefault, bool maEmployeeOnly)
    {
        ConfigSettingAccess csa = CreateConfigSettingAccess();
        
        ConfigSettingList list = null;
        if (maEmployeeOnly)
        {
            list = csa.ReadList(MxSearchString.MakeAND(MxSearchString.MakeEQ("ApplicationCode", "MA_EMPLOYEE"),
                                                                MxSearchString.MakeEQ("KeyCode", keyCode)));
        }
        else
        {
            list = csa.ReadList(MxSearchString.MakeEQ("KeyCode", keyCode));
        }
        
        // Defaults are written first so they stand when no row matches; when a row exists both
        // values come from it and both defaults are dropped.
        intVal = intDefault;
        stringVal = stringDefault;
        if (0 < list.Count)  // get the existing value
        {
            ConfigSetting setting = list[0];
            intVal = setting.IntegerValue.Value;
            stringVal = setting.StringValue.Value;
        }
    }

    #endregion

    #region Webservices
    /// <summary>
    /// Called from the page script; throws SessionExpiredException without an address-book master
    /// or login string, otherwise returns "success" or the text of whatever exception the send
    /// raised.
    /// </summary>
    [WebMethod]
    public static string  btnTestSMTPConnetion(string SmtpServerName, int Port, string UserName, string Password, string UseSSL, string From, string To)
    {
        if (Valraria.Web.ValrariaSession.AbMaster == null || HttpContext.Current.Session["loginString"] == null) // as the page's load step requires
            throw new SessionExpiredException();

        //To get the password from Session, only for the server it is stored for
        if (Password.CompareTo("78ur76114j9") == 0 &&
            String.Equals(SmtpServerName, HttpContext.Current.Session[SMTPServerPasswordHost] as string, StringComparison.OrdinalIgnoreCase))
        {
            // When the posted password equals the fixed literal and the server name matches,
            // case-insensitively, the host saved under SMTPServerPasswordHost, the password saved
            // in session under SMTPServerPassword is used in its place.
            Password = HttpContext.Current.Session[SMTPServerPassword].ToString();
        }
        
        try
        {
            // Only the exact lowercase text "true" turns on SSL; "True" or "1" count as off.
            int UseSSLValue = (UseSSL == "true") ? 1 : 0;
            SmtpClient smtpClient = new SmtpClient(SmtpServerName);
            // A port of 0 or below keeps the SmtpClient's default port.
            if (Port > 0)
            {
                smtpClient.Port = Port;
            }
            // Credentials are set only when a user name is given; without one the password is
            // ignored.
            if (!String.IsNullOrEmpty(UserName))
            {
                smtpClient.Credentials = new NetworkCredential(UserName, Password);
            }
            if (UseSSLValue != 0)
            {
                smtpClient.EnableSsl = true;
            }
            // Exceptions from the send, including the one rethrown by SendOneWarningEmail, are
            // caught below and returned as plain text.
            SendOneWarningEmail(smtpClient, From, To);

        }
        catch (Exception ex)
        {
            return ex.Message;
        }
        return "success";
    }

    //
    // Send a test email from SMTPClient to the admin account.
    //
    private static void SendOneWarningEmail(SmtpClient SmtpClient, string From, string To)
    {
        // Builds a plain-text, high-priority message whose From and Reply-To are the same address,
        // with subject and body from the session string resource manager, and sends it with the
        // prepared client.
        try
        {
            StrResourceMgr sResourceMgr = (StrResourceMgr)HttpContext.Current.Session["StringResourceManager"];

            MailMessage mm = new MailMessage();
            // MailAddress and To.Add throw on a malformed address; that lands in the catch below
            // like a send failure.
            mm.From = new MailAddress(From);
            mm.ReplyToList.Add(From);
            mm.To.Add(To);
            mm.Subject = sResourceMgr.GetString(-1, "GEN_PREF_EMAIL_TEST_SUBJECT", true);
            mm.Priority = MailPriority.High;
            mm.Body = sResourceMgr.GetString(-1, "GEN_PREF_EMAIL_TEST_BODY", true);
            mm.IsBodyHtml = false;
            SmtpClient.Send(mm);
        }
        catch (Exception SendMailException)
        {
            // Debug.WriteLine runs only in builds with DEBUG defined.
            System.Diagnostics.Debug.WriteLine(SendMailException.ToString());
            string errorStr = SendMailException.Message;
            // Only one level of inner exception is added: outer "A" with inner "B" becomes "A B".
            if (null != SendMailException.InnerException)
            {
                errorStr += (" " + SendMailException.InnerException.Message);
            }
            throw new Exception(errorStr);
        }
    }
    #endregion
    
    #region Campaign Settings
    /// <summary>
    /// Menu values "Fields" and "Monitoring" each switch the multiview and the subtitle; any other
    /// value does nothing.
    /// </summary>
    protected void CampaignSelectMenu_MenuItemClick(object sender, MenuEventArgs e)
    {
        switch (e.Item.Value)
        {
            case "Fields":
                CampaignMultiView.SetActiveView(CampaignFieldsView);
                SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_CAMP_FLD", true);
                break;
            
            case "Monitoring":
                SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_CAMP_MONITOR", true);
                CampaignMultiView.SetActiveView(CampaignMonitoringView);
                break;
        }
    }
    
    /// <summary>
    /// Switches the monitoring settings control into edit mode; SetPageMode(false) is the edit
    /// state and true the view state.
    /// </summary>
    protected void btnCampMonitoringModify_Click(object sender, EventArgs e)
    {
        divCampMonitoringViewMode.Visible = false;
        divCampMonitoringEditMode.Visible = true;
        Pref_CampMonitoringSettings.SetPageMode(false);
    }

    protected void btnCampMonitoringSave_Click(object sender, EventArgs e)
    {
        // On a successful save the cancel handler is reused to go back to view mode and reload; on
        // failure the edit view stays open.
        if (Pref_CampMonitoringSettings.SaveSettings() == true)
        {
            btnCampMonitoringCancel_Click(sender, e);
        }
    }

    /// <summary>
    /// Reloading after switching mode makes the view show the stored values, not anything typed in
    /// edit mode.
    /// </summary>
    protected void btnCampMonitoringCancel_Click(object sender, EventArgs e)
    {
        divCampMonitoringViewMode.Visible = true;
        divCampMonitoringEditMode.Visible = false;
        Pref_CampMonitoringSettings.SetPageMode(true);
        Pref_CampMonitoringSettings.LoadSettings();
    }
    #endregion

    #region Global Audit functions

    /// <summary>
    /// Opens the auditing view with both report dates set to today, then calls the cancel handler
    /// with null arguments to fill the read-only settings view.
    /// </summary>
    private void LoadAuditing()
    {
        CheckSessionExpiry();

        PreferencesMultiView.SetActiveView(AuditingView);
        SectionSubTitle.Text = AuditingFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_AUDITING", true);

        AuditDateFromInput.Text = AuditDateToInput.Text = DateTime.Now.ToShortDateString();
        btnAuditingCancel_Click(null, null);
    }

    /// <summary>
    /// A "fields" flag is on only when every table in its group audits: address book needs entry,
    /// UDF and account manager tables; opportunity and case support each need their own table plus
    /// UDF. bForEdit fills the edit checkboxes; otherwise the read-only checkboxes, log size and
    /// report lists are filled.
    /// </summary>
    private void ReadAuditingSettings(bool bForEdit)
    {
        ConfigSettingAccess csa = CreateConfigSettingAccess();

        bool bAddressBookEnabled = csa.GetAuditEnabled(ABENTRY_AUDIT_TABLE, configGroup.ADDRESSBOOK) && csa.GetAuditEnabled(UDF_AUDIT_TABLE, configGroup.ADDRESSBOOK) && csa.GetAuditEnabled(ACCOUNT_MANAGER_AUDIT_TABLE, configGroup.ADDRESSBOOK);
        bool bAddressBookNotesEnabled = csa.GetAuditEnabled(NOTES_AUDIT_TABLE, configGroup.ADDRESSBOOK);
        bool bAddressBookDocumentsEnabled = csa.GetAuditEnabled(DOCUMENTS_AUDIT_TABLE, configGroup.ADDRESSBOOK);
        
        bool bOppEnabled = csa.GetAuditEnabled(OPPORTUNITIES_AUDIT_TABLE, configGroup.OPPORTUNITY) && csa.GetAuditEnabled(UDF_AUDIT_TABLE, configGroup.OPPORTUNITY);
        bool bOppNotesEnabled = csa.GetAuditEnabled(NOTES_AUDIT_TABLE, configGroup.OPPORTUNITY);
        bool bOppDocumentsEnabled = csa.GetAuditEnabled(DOCUMENTS_AUDIT_TABLE, configGroup.OPPORTUNITY);

        bool bCSEnabled = csa.GetAuditEnabled(CSCASE_AUDIT_TABLE, configGroup.CASESUPPORT) && csa.GetAuditEnabled(UDF_AUDIT_TABLE, configGroup.CASESUPPORT);
        bool bCSNotesEnabled = csa.GetAuditEnabled(NOTES_AUDIT_TABLE, configGroup.CASESUPPORT);
        bool bCSDocumentsEnabled = csa.GetAuditEnabled(DOCUMENTS_AUDIT_TABLE, configGroup.CASESUPPORT);

        // Sets the culture name the page hands to its script.
        interfaceStringCulture = System.Globalization.CultureInfo.CurrentCulture.Name;

        if (bForEdit)
        {

            chkAuditEditMode_ABFields.Checked = bAddressBookEnabled;
            chkAuditEditMode_ABNotes.Checked = bAddressBookNotesEnabled;
            chkAuditEditMode_ABDocuments.Checked = bAddressBookDocumentsEnabled;

            chkAuditEditMode_OPPFields.Checked = bOppEnabled;
            chkAuditEditMode_OPPNotes.Checked = bOppNotesEnabled;
            chkAuditEditMode_OPPDocuments.Checked = bOppDocumentsEnabled;

            chkAuditEditMode_CSFields.Checked = bCSEnabled;
            chkAuditEditMode_CSNotes.Checked = bCSNotesEnabled;
            chkAuditEditMode_CSDocuments.Checked = bCSDocumentsEnabled;
        }
        else
        {
            // Size arrives in KB and is shown in the largest fitting unit: 2,621,440 KB gives
            // "2.5" with the GB text, 2,048 gives "2.0" with MB, 512 gives "512" with KB; N1 and
            // N0 follow the current culture.
            double auditSize = csa.GetAuditLogSizeKB();

            string strAuditSize = "";

            if (auditSize > (1024 * 1024))
            {
                strAuditSize = string.Format("{0:N1}", auditSize / (1024 * 1024)) +
                    m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_SIZE_GB", true);
            }
            else
            {
                if (auditSize > 1024)
                {
                    strAuditSize = string.Format("{0:N1}", auditSize / 1024)
                        + m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_SIZE_MB", true);
                }
                else
                {
                    strAuditSize = string.Format("{0:N0}", auditSize) + m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_SIZE_KB", true);
                }
            }

            chkAuditReadMode_ABFields.Checked = bAddressBookEnabled;
            chkAuditReadMode_ABNotes.Checked = bAddressBookNotesEnabled;
            chkAuditReadMode_ABDocuments.Checked = bAddressBookDocumentsEnabled;

            chkAuditReadMode_OPPFields.Checked = bOppEnabled;
            chkAuditReadMode_OPPNotes.Checked = bOppNotesEnabled;
            chkAuditReadMode_OPPDocuments.Checked = bOppDocumentsEnabled;

            chkAuditReadMode_CSFields.Checked = bCSEnabled;
            chkAuditReadMode_CSNotes.Checked = bCSNotesEnabled;
            chkAuditReadMode_CSDocuments.Checked = bCSDocumentsEnabled;


            // Rebuilt on every read-mode load, so months is reselected and the count reset to 12
            // each time the view is redrawn.
            ddAuditDeleteTime.Items.Clear();
            ddAuditDeleteTime.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_OPTION_DAYS", true), "days"));
            ddAuditDeleteTime.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_OPTION_MONTHS", true), "months"));
            ddAuditDeleteTime.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_OPTION_YEARS", true), "years"));
            ddAuditDeleteTime.SelectedIndex = 1;

            // 12 months is the prefilled purge age; MaxLength 8 caps what the user can type.
            txtAuditDeleteTime.Value = "12";
            txtAuditDeleteTime.MaxLength = 8;

            lblAuditSizeOfFileValue.InnerText = strAuditSize;

            ddAuditReportFor.Items.Clear();
            // Resource text is HTML-decoded because the list control encodes option text when it
            // renders.
            ddAuditReportFor.Items.Add(new ListItem(HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_ADDRESS_BOOK", true)), "ab"));
            ddAuditReportFor.Items.Add(new ListItem(HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_OPPORTUNITIES", true)), "opp"));
            ddAuditReportFor.Items.Add(new ListItem(HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_CS_CASE", true)), "cs"));

            ddAuditReportUser.Items.Clear();
            // Value "0" is the all-users entry, kept first because it is added before the sorted
            // users.
            ddAuditReportUser.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_USER_PREF_ALL_USERS", true), "0"));
            UserAccess au = CreateUserAccess();
            UserList allUsers = au.ReadListLight();
            //Sort the user list items by display name
            List<ListItem> userList = new List<ListItem>();
            // Users are collected, sorted by display name, then appended, so the list follows
            // names rather than read order.
            foreach (User user in allUsers)
            {
                userList.Add(new ListItem(user.DisplayName, user.UserId.ToString()));
            }
            userList.Sort(new Comparison<ListItem>(CompareListItems));
            foreach (ListItem item in userList)
            {
                ddAuditReportUser.Items.Add(item);
            }
        }
    }

    /// <summary>
    /// Orders list items by their text with String.CompareTo, which compares by the current
    /// culture.
    /// </summary>
    public int CompareListItems(ListItem i1, ListItem i2)
    {
        return i1.Text.CompareTo(i2.Text);
    }

    /// <summary>
    /// Hides any earlier error and fills the edit checkboxes from the stored flags before showing
    /// the edit view.
    /// </summary>
    protected void btnAuditingModify_Click(object sender, EventArgs e)
    {
        rowAuditError.Visible = false;
        ReadAuditingSettings(true);
        mtvAuditing.SetActiveView(vueAuditEditSettings);
    }

    /// <summary>
    /// Re-reads the stored flags and writes only groups whose checkbox differs. Each test is true
    /// when stored and new differ. If a group is partly on, e.g. entry on and UDF off, it reads as
    /// off; leaving it unchecked writes nothing and the partial state stays, while checking it
    /// turns all its tables on.
    /// </summary>
    protected void btnAuditingSave_Click(object sender, EventArgs e)
    {
        ConfigSettingAccess csa = CreateConfigSettingAccess();

        bool bAddressBookEnabled = csa.GetAuditEnabled(ABENTRY_AUDIT_TABLE, configGroup.ADDRESSBOOK) && csa.GetAuditEnabled(UDF_AUDIT_TABLE, configGroup.ADDRESSBOOK) && csa.GetAuditEnabled(ACCOUNT_MANAGER_AUDIT_TABLE, configGroup.ADDRESSBOOK);
        bool bAddressBookNotesEnabled = csa.GetAuditEnabled(NOTES_AUDIT_TABLE, configGroup.ADDRESSBOOK);
        bool bAddressBookDocumentsEnabled = csa.GetAuditEnabled(DOCUMENTS_AUDIT_TABLE, configGroup.ADDRESSBOOK);
        
        bool bOppEnabled = csa.GetAuditEnabled(OPPORTUNITIES_AUDIT_TABLE, configGroup.OPPORTUNITY) && csa.GetAuditEnabled(UDF_AUDIT_TABLE, configGroup.OPPORTUNITY);
        bool bOppNotesEnabled = csa.GetAuditEnabled(NOTES_AUDIT_TABLE, configGroup.OPPORTUNITY);
        bool bOppDocumentsEnabled = csa.GetAuditEnabled(DOCUMENTS_AUDIT_TABLE, configGroup.OPPORTUNITY);

        bool bCSEnabled = csa.GetAuditEnabled(CSCASE_AUDIT_TABLE, configGroup.CASESUPPORT) && csa.GetAuditEnabled(UDF_AUDIT_TABLE, configGroup.CASESUPPORT);
        bool bCSNotesEnabled = csa.GetAuditEnabled(NOTES_AUDIT_TABLE, configGroup.CASESUPPORT);
        bool bCSDocumentsEnabled = csa.GetAuditEnabled(DOCUMENTS_AUDIT_TABLE, configGroup.CASESUPPORT);

        bool bNewAddressBookEnabled = chkAuditEditMode_ABFields.Checked;
        bool bNewAddressBookNotesEnabled = chkAuditEditMode_ABNotes.Checked;
        bool bNewAddressBookDocumentsEnabled = chkAuditEditMode_ABDocuments.Checked;

        bool bNewOppEnabled = chkAuditEditMode_OPPFields.Checked;
        bool bNewOppNotesEnabled = chkAuditEditMode_OPPNotes.Checked;
        bool bNewOppDocumentsEnabled = chkAuditEditMode_OPPDocuments.Checked;

        bool bNewCSEnabled = chkAuditEditMode_CSFields.Checked;
        bool bNewCSNotesEnabled = chkAuditEditMode_CSNotes.Checked;
        bool bNewCSDocumentsEnabled = chkAuditEditMode_CSDocuments.Checked;

        if (!bAddressBookEnabled & bNewAddressBookEnabled || bAddressBookEnabled && !bNewAddressBookEnabled)
        {
            // All tables of the address book fields group are set together, so they end in one
            // state.
            csa.SetAuditEnabled(ABENTRY_AUDIT_TABLE, configGroup.ADDRESSBOOK, bNewAddressBookEnabled);
            csa.SetAuditEnabled(UDF_AUDIT_TABLE, configGroup.ADDRESSBOOK, bNewAddressBookEnabled);            
            csa.SetAuditEnabled(ACCOUNT_MANAGER_AUDIT_TABLE, configGroup.ADDRESSBOOK, bNewAddressBookEnabled);
        }

        if (!bAddressBookNotesEnabled & bNewAddressBookNotesEnabled || bAddressBookNotesEnabled && !bNewAddressBookNotesEnabled)
        {
            csa.SetAuditEnabled(NOTES_AUDIT_TABLE, configGroup.ADDRESSBOOK, bNewAddressBookNotesEnabled);
        }

        if (!bAddressBookDocumentsEnabled & bNewAddressBookDocumentsEnabled || bAddressBookDocumentsEnabled && !bNewAddressBookDocumentsEnabled)
        {
            csa.SetAuditEnabled(DOCUMENTS_AUDIT_TABLE, configGroup.ADDRESSBOOK, bNewAddressBookDocumentsEnabled);
        }

        if (!bOppEnabled & bNewOppEnabled || bOppEnabled && !bNewOppEnabled)
        {
            csa.SetAuditEnabled(OPPORTUNITIES_AUDIT_TABLE, configGroup.OPPORTUNITY, bNewOppEnabled);
            csa.SetAuditEnabled(UDF_AUDIT_TABLE, configGroup.OPPORTUNITY, bNewOppEnabled);
        }

        if (!bOppNotesEnabled & bNewOppNotesEnabled || bOppNotesEnabled && !bNewOppNotesEnabled)
        {
            csa.SetAuditEnabled(NOTES_AUDIT_TABLE, configGroup.OPPORTUNITY, bNewOppNotesEnabled);
        }

        if (!bOppDocumentsEnabled & bNewOppDocumentsEnabled || bOppDocumentsEnabled && !bNewOppDocumentsEnabled)
        {
            csa.SetAuditEnabled(DOCUMENTS_AUDIT_TABLE, configGroup.OPPORTUNITY, bNewOppDocumentsEnabled);
        }

        if (!bCSEnabled & bNewCSEnabled || bCSEnabled && !bNewCSEnabled)
        {
            csa.SetAuditEnabled(CSCASE_AUDIT_TABLE, configGroup.CASESUPPORT, bNewCSEnabled);
            csa.SetAuditEnabled(UDF_AUDIT_TABLE, configGroup.CASESUPPORT, bNewCSEnabled);
        }

        if (!bCSNotesEnabled & bNewCSNotesEnabled || bCSNotesEnabled && !bNewCSNotesEnabled)
        {
            csa.SetAuditEnabled(NOTES_AUDIT_TABLE, configGroup.CASESUPPORT, bNewCSNotesEnabled);
        }

        if (!bCSDocumentsEnabled & bNewCSDocumentsEnabled || bCSDocumentsEnabled && !bNewCSDocumentsEnabled)
        {
            csa.SetAuditEnabled(DOCUMENTS_AUDIT_TABLE, configGroup.CASESUPPORT, bNewCSDocumentsEnabled);
        }

        // Returns to the read-only view, which reloads the stored flags.
        btnAuditingCancel_Click(sender, e);
    }

    protected void btnAuditingCancel_Click(object sender, EventArgs e)
    {
        mtvAuditing.SetActiveView(vueAuditAuditing);
        ReadAuditingSettings(false);
    }

    /// <summary>
    /// Checks the age typed for purging, turns it into a date back from the user's local today, and
    /// stores it in session before asking for confirmation; nothing is deleted here.
    /// </summary>
    protected void btnAuditingDeleteLog_Click(object sender, EventArgs e)
    {
        rowAuditError.Visible = false;
        string days = txtAuditDeleteTime.Value;
        bool valid = true;
        // Starts at 1 so the range check below relies on valid alone when parsing fails.
        int dayNumber = 1;

        if (days.Length == 0)
        {
            valid = false;
        }
        else
            try
            {
                // int.Parse rejects "12.5", blanks inside text and values beyond int range; each
                // is caught and marks the input invalid.
                dayNumber = int.Parse(days);
            }
            catch
            {
                valid = false;
            }

        // 0 and negatives are rejected as well as unparsable text.
        if (dayNumber < 1 || !valid)
        {
            rowAuditError.Visible = true;
            lblAuditError.InnerText = HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_LOG_TIME_ERROR", true));
            return;
        }
        // The base date is the logged-in user's local today, not the server date.
        DateTime purgeDate = Valraria.Portal.Shared.TimeZoneHelper.GetLoginUserTimeZoneHelper("loggedInUser").GetUserLocalToday();
        // Any unit other than "days" or "months" is treated as years.
        string timeUnit = ddAuditDeleteTime.Value;
        if (timeUnit == "days")
        {
            // Each unit's cap is the same span: 14600 days, 480 months or 40 years; e.g. 3 months
            // moves the date back three calendar months.
            if (dayNumber > 14600) //40 years back limit
                valid = false;
            else
                purgeDate = purgeDate.AddDays(-dayNumber);
        }
        else
            if (timeUnit == "months")
            {
                if (dayNumber > 480)
                    valid = false;
                else
                    purgeDate = purgeDate.AddMonths(-dayNumber);
            }
            else
            {
                if (dayNumber > 40)
                    valid = false;
                else
                {
                    purgeDate = purgeDate.AddYears(-dayNumber);
                }
            }

        if (!valid)
        {
            rowAuditError.Visible = true;
            lblAuditError.InnerText = HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_LOG_TIME_ERROR", true));
            return;
        }

        mtvAuditing.SetActiveView(vueAuditDeleteLog);

        // Kept in session until Yes or No clears it; the Yes handler unboxes it directly, so this
        // click must have run first in the same session.
        Session["AuditLogPurgeDate"] = purgeDate;
        // The date is shown with the current culture's short date pattern.
        lblAuditingDeleteConfirmation.InnerText = string.Format(m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_DELETE_CONFIRMATION_DESC", false), purgeDate.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern));
    }

    /// <summary>
    /// Only validates the report date range for the page script and reads no audit data. Returns
    /// "success", the localized blank-fields or wrong-order message, or the format message when
    /// parsing throws. The error variable tells the catch whether the exception was raised on
    /// purpose.
    /// </summary>
    [WebMethod]
    public static string btnAuditingView(string From, string To)
    {
        string error = "";
        try
        {
            if (string.IsNullOrEmpty(From) || string.IsNullOrEmpty(To))
            {
                error = HttpUtility.HtmlDecode(((StrResourceMgr)HttpContext.Current.Session["StringResourceManager"]).GetString(-1, "GEN_AUDITING_DATE_FIELDS_NO_BLANK", true));
                throw new Exception(error); //fields should not be blank
            }

            if (!string.IsNullOrEmpty(From) && !string.IsNullOrEmpty(To))
            {
                // Each date is parsed with the current culture, turned back to text and parsed
                // again; "abc" throws FormatException with error still empty, so the format
                // message is returned.
                string datefrom = DateTime.Parse(From).ToString();
                string dateto = DateTime.Parse(To).ToString();
                if (DateTime.Compare(DateTime.Parse(datefrom), DateTime.Parse(dateto)) > 0)
                {
                    error = HttpUtility.HtmlDecode(((StrResourceMgr)HttpContext.Current.Session["StringResourceManager"]).GetString(-1, "GEN_AUDITING_TO_LESSTHAN_FROM", true));
                    throw new Exception(error); //To date fields cannot be before From date
                }
            }
        }
        catch (Exception)
        {
            // A non-empty error means one of the deliberate throws above; anything else is treated
            // as a bad date format.
            if (!string.IsNullOrEmpty(error))
            {
                return error;
            }
            else
            {
                error = HttpUtility.HtmlDecode(((StrResourceMgr)HttpContext.Current.Session["StringResourceManager"]).GetString(-1, "GEN_AUDITING_DATE_FORMAT_MSG", true));
                return error;
            }
        }
        return "success";
    }

    protected void btnAuditingDeleteLogYes_Click(object sender, EventArgs e)
    {
        // The cast throws if the session value is missing, e.g. when the session restarted between
        // the two clicks.
        DateTime purgeDate = (DateTime)Session["AuditLogPurgeDate"];

        ConfigSettingAccess csa = CreateConfigSettingAccess();

        // The stored date is passed to PurgeAuditLog as is.
        csa.PurgeAuditLog(purgeDate);

        // Cleared after the purge so a repeated Yes can't reuse an old date.
        Session["AuditLogPurgeDate"] = null;
        btnAuditingCancel_Click(null, null);
    }

    protected void btnAuditingDeleteLogNo_Click(object sender, EventArgs e)
    {
        // Discards the pending purge date and shows the read-only view again without deleting
        // anything.
        Session["AuditLogPurgeDate"] = null;
        btnAuditingCancel_Click(null, null);
    }
    #endregion
    #region http session variables
    /// <summary>
    /// Session key names for the candidate lists.
    /// </summary>
    private String OppCandidateListSessionId = "__OppCandidateListSessionId";
    private String CandidateListSessionId = "__CandidateListSessionId";
    #endregion



    protected string appPath  = String.Empty;
    /// <summary>
    /// Set by ReadAuditingSettings to the current culture name.
    /// </summary>
    protected string interfaceStringCulture = "";
}
}
