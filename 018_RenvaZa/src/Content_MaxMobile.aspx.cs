/*
 * Runs an admin page for choosing which users hold a mobile license, storing the mobile sync
 * server URL and gateway settings, and starting wireless deployment for chosen users. A DataTable
 * of users is built from the user view and the license store, kept in Session across postbacks,
 * and drives both the read-only view page and the edit page. Each row carries two flags:
 * "Selected" is the license state as stored, and "Checked" is the pending choice on the edit page.
 * Edits only change "Checked" until OK or the deploy button calls UpdateMobileLicenses, which
 * writes the differences and rebuilds the table from storage. License totals are computed once,
 * kept in Session, and reused by the add and remove buttons to enforce the limit.
 */
using System;
using System.Text;
using System.Drawing;
using System.Data;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Collections.Specialized;
using Valraria.Data;
using Valraria.Web;
using Valraria.License;

namespace RenvaZa {
public partial class Content_MaxMobile : MaxAdminContentPage
{
    /// <summary>
    /// Session key for the user sync table; the table must survive postbacks because the add,
    /// remove and cancel handlers change it between requests without saving it.
    /// </summary>
    private const string SessionVar_UserSyncTable = "__SessionVar_UserSyncTable__";
    /// <summary>
    /// Session keys for the numeric license total and its display text, written by
    /// UpdateMaxMobileLicenseInformation and read back by the add and remove handlers.
    /// </summary>
    private const string SessionVar_Edit_TotalLicense = "__SessionVar_Edit_TotalLicense__";
    private const string SessionVar_Edit_sTotalLicense = "__SessionVar_Edit_sTotalLicense__";
    /// <summary>
    /// Config key whose per-user entries, with the user id as sub key, hold the time of the last
    /// wireless deployment.
    /// </summary>
    private const string MaxMobileDeploymentDateTime = "MM_OTA_DEPLOYMENT_EMAIL_SENT";
    private const string MaxMobileSyncUrl = "MAXMOBILE_WIRELESS_SERVER_URL";
    private const string MaxMobileWapGatewayIP = "MECI_RIM_WAP_GATEWAY_IP";
    private const string MaxMobileWapGatewayAPN = "MECI_RIM_WAP_GATEWAY_APN";
    private const string MaxMobileWapGatewayPort = "MECI_RIM_WAP_GATEWAY_PORT";
    private const string MaxMobileWapUserName = "MECI_RIM_WAP_USERNAME";
    private const string MaxMobileWapPassword = "MECI_RIM_WAP_PASSWORD";
    /// <summary>
    /// Folder appended by processDeployURL when the entered URL names only a host.
    /// </summary>
    private static string MM_ROOT_FOLDER = "MaxMobileService";

    // variables to be accessed by sub function
    private RenvaZa.StrResourceMgr m_StrResMgr;
    /// <summary>
    /// Set on every request in Page_Load; a null m_MobileLicenseDef means no mobile license exists,
    /// and then license updates and adding users are skipped.
    /// </summary>
    private LicenseControl m_LicenseCtrl;
    private LicenseDef m_MobileLicenseDef;
    private Valraria.Data.ConfigSettingAccess m_CfgAccess;
    private DataTable m_UserSyncTable;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The string resource manager must be read before SetInterfaceStrings and every other
        // method that fetches text.
        m_StrResMgr = (RenvaZa.StrResourceMgr)(Session["StringResourceManager"]);
        m_CfgAccess = CreateConfigSettingAccess();
        m_LicenseCtrl = new LicenseControl();
        m_MobileLicenseDef = GetMaxMobileLicenseDef();

        SetInterfaceStrings();

        // Exposes the client IDs of these controls as global script variables so page script can
        // find the generated elements by name.
        ClientScript.RegisterClientScriptBlock(this.GetType(), "register_txtEditSyncUrl", "var txtEditSyncUrl=\"" + this.txtEditSyncUrl.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "register_btnEditInit", "var btnEditInit=\"" + this.btnEditInit.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "register_btnEditSelAll", "var btnEditSelAll=\"" + this.btnEditSelAll.ClientID + "\";", true);
        ClientScript.RegisterClientScriptBlock(this.GetType(), "register_hidSelectedKey", "var hidSelectedKey=\"" + this.hidSelectedKey.ClientID + "\";", true);

        // On the first request the table is built fresh and all three pages are filled; later
        // requests reuse the Session copy so pending "Checked" changes are kept.
        if (!IsPostBack)
        {
            m_UserSyncTable = CreateUserSyncTable();
            Session[SessionVar_UserSyncTable] = m_UserSyncTable;
        
            ViewPage_Init();
            EditPage_Init();
            AdvSettingPage_Init();

            UpdateMaxMobileLicenseInformation();
        }
        else
        {
            m_UserSyncTable = (DataTable)(Session[SessionVar_UserSyncTable]);
            // Hidden on every postback so a message shows only on the request whose handler sets
            // it.
            lblEditMsgEx.Visible = false;
        }
    }

    private void SetInterfaceStrings()
    {
        SectionTitle.Text = m_StrResMgr.GetString(-1, "GEN_SECTION_TITLE_MOBILE", true);
        ((LeftPanelMenu)Master).SetTitle(SectionTitle.Text);
        btnModify.Text = m_StrResMgr.GetString(-1, "GEN_MOBILE_MODIFY_OPTION", true);
        btnEditOK.Text  = btnAdvOK.Text = m_StrResMgr.GetString(-1, "GEN_BTN_OK", true);
        btnEditCancel.Text = btnAdvCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);

        // view page
        lblViewSyncUrlTitle.Text = m_StrResMgr.GetString(-1, "FLD_MOB_SYNC_URL_TITLE", true);
        lblViewSyncUrl.Text = m_StrResMgr.GetFieldLabel(-1, "FLD_MOB_URL");
        lblViewUsersTitle.Text = m_StrResMgr.GetFieldLabel(-1, "FLD_MOB_USERS_SELECTED");
        lblViewLicenseMsg.Text = string.Format(m_StrResMgr.GetString(-1, "MSG_MOB_USER_LICENSE", true), 10, 8);

        // edit page
        lblEditSyncUrlTitle.Text = m_StrResMgr.GetString(-1, "FLD_MOB_SYNC_URL_TITLE", true);
        lblEditSyncUrl.Text = m_StrResMgr.GetFieldLabel(-1, "FLD_MOB_URL");
        lblEditUserTitle.Text = m_StrResMgr.GetString(-1, "FLD_MOB_USERSECT_TITLE", true);
        lblEditUserAvaTitle.Text = m_StrResMgr.GetFieldLabel(-1, "FLD_MOB_USERS_AVAILABLE");
        lblEditUserSelTitle.Text = m_StrResMgr.GetFieldLabel(-1, "FLD_MOB_USERS_SELECTED");
        btnEditAdd.Text = m_StrResMgr.GetString(-1, "GEN_MOB_ADD", true) + " >";
        btnEditRemove.Text = "< " + m_StrResMgr.GetString(-1, "GEN_MOB_REMOVE", true);
        // Rebuilds the select-all button text from the hidden state each request: any value other
        // than "1" gives the unselect-all text and state "0".
        EditPage_SetEditSelAllBtnState(hdfEditSelAllState.Value != "1");
        btnEditInit.Text = m_StrResMgr.GetString(-1, "GEN_MOB_INIMOB_WDEPLOY", true);

        // advanced setting page
        lblAdvTitle.Text = m_StrResMgr.GetString(-1, "FLD_MOB_SETTINGS_BB", true);
        lblAdvGwName.Text = m_StrResMgr.GetFieldLabel(-1, "FLD_MOB_BB_GW_NAME");
        lblAdvGwIP.Text = m_StrResMgr.GetFieldLabel(-1, "FLD_MOB_BB_GW_IP");
        lblAdvGwPort.Text = m_StrResMgr.GetFieldLabel(-1, "FLD_MOB_BB_GW_PORT");
        lblAdvApnName.Text = m_StrResMgr.GetFieldLabel(-1, "FLD_MOB_BB_APN_USERNAME");
        lblAdvApnPwd.Text = m_StrResMgr.GetFieldLabel(-1, "FLD_MOB_BB_APN_PWD");
        lblAdvNoteMsg.Text = m_StrResMgr.GetString(-1, "MSG_MOB_BB_NOTE", true);
    }

    /// <summary>
    /// Returns the first license whose type is the mobile type, or null when the license list has
    /// none.
    /// </summary>
    private LicenseDef GetMaxMobileLicenseDef()
    {
        LicenseDef mobileLicense = null;

        foreach (LicenseDef item in m_LicenseCtrl.GetLicenseList())
        {
            if (item.LicenseType == Valraria.License.LicenseType.ValrariaMobile)
            {
                mobileLicense = item;
                break;
            }
        }
        return mobileLicense;
    }

    /// <summary>
    /// Create a user sync table which has the following columns:
    /// UserKey: key
    /// UserId: user id
    /// DisplayName: user display name
    /// Department: user depart
    /// Email: user email
    /// DeploymentDate: deployment date
    /// Selected: true iff selected in deployment table
    /// Checked: true iff checked in users tree
    /// </summary>
    private DataTable CreateUserSyncTable()
    {
        // Empty filter arguments read the whole user view; its Key, DATA0001, DATA0002, DATA0005
        // and DATA0008 columns feed the new table below.
        DataTable usersTable = CreateColumnSetupAccess().ReadUserView("", "", 0, "");
        List<string> enabledUsers;

        // Without a mobile license no user starts as selected, so every row keeps both flags
        // false.
        if (m_MobileLicenseDef == null)
        {
            enabledUsers = new List<string>();
        }
        else
        {
            enabledUsers = m_LicenseCtrl.GetEnabledUserList(LoginString, m_MobileLicenseDef.LicenseType,  m_MobileLicenseDef.Prefix);
        }

        DataTable usersSyncTable = new DataTable();

        usersSyncTable.Columns.Add("UserKey", typeof(string));
        usersSyncTable.Columns.Add("UserId", typeof(string));
        usersSyncTable.Columns.Add("DisplayName", typeof(string));
        usersSyncTable.Columns.Add("Department", typeof(string));
        usersSyncTable.Columns.Add("Email", typeof(string));
        usersSyncTable.Columns.Add("DeploymentDate", typeof(string));
        usersSyncTable.Columns.Add("Selected", typeof(bool));
        usersSyncTable.Columns.Add("Checked", typeof(bool));

        // The key column is made the primary key so Rows.Find can look users up by key here and in
        // the handlers.
        usersSyncTable.PrimaryKey = new DataColumn[] { usersSyncTable.Columns["UserKey"] };

        // initialize user sync table
        foreach (DataRow userDataSetRow in usersTable.Rows)
        {
            DataRow newRow = usersSyncTable.NewRow();

            newRow["UserKey"] = userDataSetRow["Key"];
            newRow["UserId"] = userDataSetRow["DATA0001"];

            // The display name falls back to the user id when DATA0002 is empty; both it and the
            // department are HTML-encoded before binding.
            if (string.IsNullOrEmpty(userDataSetRow["DATA0002"].ToString()))
            {
                newRow["DisplayName"] = Server.HtmlEncode(userDataSetRow["DATA0001"].ToString());
            }
            else
            {
                newRow["DisplayName"] = Server.HtmlEncode(userDataSetRow["DATA0002"].ToString());
            }
            
            newRow["Department"] = Server.HtmlEncode(userDataSetRow["DATA0005"].ToString());
            newRow["Email"] = userDataSetRow["DATA0008"];
            // Every user starts unselected; the loop below marks the licensed ones.
            newRow["Selected"] = newRow["Checked"] = false;
            usersSyncTable.Rows.Add(newRow);
        }
       
        // update from user list + on real user address book
        foreach (string userId in enabledUsers)
        {
            // Licensed users that have no row in the user view are skipped; rows left unselected
            // keep a null DeploymentDate.
            string userKey = Valraria.Data.User.GetUserKeyFromId(userId);
            DataRow findRow = usersSyncTable.Rows.Find(userKey);

            if (findRow != null)
            {
                findRow["Selected"] = findRow["Checked"] = true;

                // Reads the per-user deployment time that InitiateWirelessDeployment stores under
                // the same key and user-id sub key.
                ConfigSetting config = m_CfgAccess.GetConfigSetting(string.Empty, string.Empty, MaxMobileDeploymentDateTime, userId);

                if (config != null && !string.IsNullOrEmpty(config.StringValue.Value))
                {
                    findRow["DeploymentDate"] = config.StringValue.Value;
                }
                else
                {
                    findRow["DeploymentDate"] = "";
                }
            }
        }

        return usersSyncTable;
    }

    /// <summary>
    /// Reads a global setting (empty sub key) and returns an empty string when it has never been
    /// stored.
    /// </summary>
    private string GetMobileSettingValue(string settingName)
    {
        ConfigSetting config = m_CfgAccess.GetConfigSetting(string.Empty, string.Empty, settingName, string.Empty);

        if (config != null)
        {
            return config.StringValue.Value;
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Inserts the setting when it does not exist yet, otherwise updates its value.
    /// </summary>
    private void UpdateMobileSettingValue(string settingName, string settingValue)
    {
        ConfigSetting config = m_CfgAccess.GetConfigSetting(string.Empty, string.Empty, settingName, string.Empty);

        if (config == null)
        {
            config = new ConfigSetting();
            config.KeyCode.Value = settingName;
            config.StringValue.Value = settingValue;

            m_CfgAccess.Insert(config);
        }
        else
        {
            config.StringValue.Value = settingValue;

            m_CfgAccess.Update(config);
        }
    }

    /// <summary>
    /// Writes license changes only for rows whose pending "Checked" differs from the stored
    /// "Selected", then copies "Checked" into "Selected" so the row counts as saved.
    /// </summary>
    private void UpdateMobileLicenses()
    {
        if (m_MobileLicenseDef == null)
        {
            return;
        }

        foreach (DataRow userSyncRow in m_UserSyncTable.Rows)
        {
            if (Convert.ToBoolean(userSyncRow["Selected"]) != Convert.ToBoolean(userSyncRow["Checked"]))
            {
                m_LicenseCtrl.UpdateUserLicense(LoginString, userSyncRow["UserId"].ToString(), m_MobileLicenseDef.LicenseType, m_MobileLicenseDef.Prefix, Convert.ToBoolean(userSyncRow["Checked"]));

                // Removing a license also deletes that user's stored deployment time, so a later
                // re-add shows no date.
                if (Convert.ToBoolean(userSyncRow["Checked"]) == false)
                {
                    // remove deployment config if status changes to unchecked
                    ConfigSetting config = m_CfgAccess.GetConfigSetting(string.Empty, string.Empty, MaxMobileDeploymentDateTime, userSyncRow["UserId"].ToString());

                    if (config != null)
                    {
                        m_CfgAccess.Delete(config);
                    }
                }

                userSyncRow["Selected"] = userSyncRow["Checked"];
            }
        }

        Session[SessionVar_UserSyncTable] = m_UserSyncTable;
    }

    // call wirless deployment logic, but no try catch here, will handle that outside
    private void InitiateWirelessDeployment(string userKey)
    {
        UserAccess userAccess = CreateUserAccess();

        // The deploy URL is normalized by processDeployURL before use; the template path is
        // resolved under App_Data of the application.
        userAccess.InitMaxMobileWirelessDeployment(userKey, processDeployURL(txtEditSyncUrl.Text), Server.MapPath(Request.ApplicationPath + "\\App_Data\\MaxMobileOTADeploymentTemplate.txt"));

        // update user sync table
        string userId = null;

        DataRow findRow = m_UserSyncTable.Rows.Find(userKey);

        if (findRow != null)
        { 
            userId = findRow["UserId"].ToString();
        }

        // Formatted with the server's current culture, so the stored text depends on regional
        // settings.
        string dateTimeNow = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString();

        // Upsert of the per-user deployment time; the same key and sub key are read back by
        // CreateUserSyncTable.
        ConfigSetting config = m_CfgAccess.GetConfigSetting(string.Empty, string.Empty, MaxMobileDeploymentDateTime, userId);

        if (config == null)
        {
            config = new ConfigSetting();

            config.KeyCode.Value = MaxMobileDeploymentDateTime;
            config.SubKeyCode.Value = userId;
            config.StringValue.Value = dateTimeNow;

            m_CfgAccess.Insert(config);
        }
        else
        {
            config.StringValue.Value = dateTimeNow;

            m_CfgAccess.Update(config);
        }

        // Also stamps the in-memory row so the date is present before the table is rebuilt.
        findRow["DeploymentDate"] = dateTimeNow;
    }

    /// <summary>
    /// Works out the license total and the number in use, shows them on both pages and stores the
    /// total in Session; with no mobile license both stay 0 and the display text stays empty.
    /// </summary>
    private void UpdateMaxMobileLicenseInformation()
    {
        int totalLicense = 0;
        int usedLicense = 0;

        string sTotalLicense = "";

        totalLicense = usedLicense = 0;

        if (m_MobileLicenseDef != null)
        {
            // read license count for MM, No default count
            int major, minor, licenseType;
            // A master license type counts as unlimited; any other type reads the mobile license
            // count.
            if (m_LicenseCtrl.LicenseManagerGetType(out major, out minor, out licenseType) == (int)LicenseManager.LicenseType.LicenseTypeMaster)
            {
                totalLicense = int.MaxValue;
            }
            else
            {
                totalLicense = m_LicenseCtrl.LicenseManagerGetLicenseCount(Valraria.License.LicenseType.ValrariaMobile);
            }
            // GlobalAccess is constructed between the push and pop of the activation context; only
            // its construction happens inside it.
            IntPtr EnvCookie = ValrariaSession.PushActivationContext();
            GlobalAccess globalAccess = new GlobalAccess();
            ValrariaSession.PopActivationContext(EnvCookie);
            // Handle license factor - MAX_3445 changes 
            totalLicense = globalAccess.GetReducedLicenseCount(ABMaster.GetConnectionSqlDatabaseName(LoginString), GlobalAccess.GlobalLicenseType.ErpFactor, totalLicense);
            // MAX_3445 ends
            usedLicense = m_LicenseCtrl.GetEnabledLicenseCount(LoginString, m_MobileLicenseDef.LicenseType, m_MobileLicenseDef.Prefix);

            //MM-3380: Made the code more robust so it won't imply we have enough licenses, when we may not
            if (totalLicense == 65532 || totalLicense == 9999 || totalLicense == int.MaxValue)
            {
                sTotalLicense = m_StrResMgr.GetString(-1, "GEN_UNLIMITED_LICENSE", true);
            }
            else
            {
                sTotalLicense = totalLicense.ToString();
            }
        }


        lblEditLicenseMsg.Text = lblViewLicenseMsg.Text = string.Format(m_StrResMgr.GetString(-1, "MSG_MOB_USER_LICENSE", true), sTotalLicense, usedLicense);

        // The add and remove handlers cast these values back, so this method must have run on an
        // earlier request, which Page_Load ensures on the first one.
        Session[SessionVar_Edit_TotalLicense] = totalLicense;
        Session[SessionVar_Edit_sTotalLicense] = sTotalLicense;
    }
    
    #region view page handling - main
    /// <summary>
    /// Switches to the edit page with the button in select-all state; the deploy and select-all
    /// buttons work only when a sync URL is present.
    /// </summary>
    protected void btnViewModify_Click(object sender, EventArgs e)
    {
        mtvPages.SetActiveView(vueEditPage);

        EditPage_SetEditSelAllBtnState(false);
        bool sync_url_true = (txtEditSyncUrl.Text.Length > 0);
        btnEditInit.Enabled = sync_url_true;
        btnEditSelAll.Enabled = sync_url_true;
    }

    private void ViewPage_Init()
    {
        txtViewSyncUrl.Text = GetMobileSettingValue(MaxMobileSyncUrl);

        BindViewUserDeployTable();
    }

    /// <summary>
    /// The view page lists only users whose license is stored, the rows with "Selected" true.
    /// </summary>
    private void BindViewUserDeployTable()
    {
        DataView dataView = new DataView(m_UserSyncTable);
        dataView.RowFilter = "Selected=true";

        gdvViewSelUsers.DataSource = dataView;
        gdvViewSelUsers.DataBind();
    }
    #endregion

    
    #region edit page handling + init + utilities
    /// <summary>
    /// Saves the URL and license changes first, then rebuilds the table from storage so both pages
    /// and the counts show what was actually saved.
    /// </summary>
    protected void btnEditOK_Click(object sender, EventArgs e)
    {
        UpdateMobileSettingValue(MaxMobileSyncUrl, processDeployURL(txtEditSyncUrl.Text));
        
        UpdateMobileLicenses();
                           
        m_UserSyncTable = CreateUserSyncTable();
        Session[SessionVar_UserSyncTable] = m_UserSyncTable;
        
        ViewPage_Init();
        EditPage_Init();
        
        UpdateMaxMobileLicenseInformation();
       
        mtvPages.SetActiveView(vueViewPage);
    }
   
    /// <summary>
    /// Discards pending edits by resetting every "Checked" to the stored "Selected" value, then
    /// rebinds the edit page and recounts licenses.
    /// </summary>
    protected void btnEditCancel_Click(object sender, EventArgs e)
    {
        foreach (DataRow userSyncRow in m_UserSyncTable.Rows)
        {
            userSyncRow["Checked"] = userSyncRow["Selected"];
        }

        Session[SessionVar_UserSyncTable] = m_UserSyncTable;
        EditPage_Init();

        mtvPages.SetActiveView(vueViewPage);

        UpdateMaxMobileLicenseInformation();
    }

    protected void btnEditAdvSet_Click(object sender, EventArgs e)
    {
        mtvPages.SetActiveView(vueAdvancedPage);
        SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_MOB_ADV_TITLE", true);
    }

    /// <summary>
    /// Moves users checked in the tree into the pending list while keeping within the license
    /// total; users MASTER, EMAILUSER and WEBUSER are never counted.
    /// </summary>
    protected void btnEditAdd_Click(object sender, EventArgs e)
    {
        if (m_MobileLicenseDef == null)
        {
            return;
        }

        int totalLicense = (int)Session[SessionVar_Edit_TotalLicense];
        string sTotalLicense = (string)Session[SessionVar_Edit_sTotalLicense];

        int usedLicense = 0;
        // Counts pending users first, so users already added in this session count toward the
        // limit.
        foreach (DataRow userSyncRow in m_UserSyncTable.Rows)
        {
            if ((bool)userSyncRow["Checked"] == true)
            {
                string userId = (string)userSyncRow["UserId"];

                // ignore these 3 users
                if (userId != "MASTER" && userId != "EMAILUSER" && userId != "WEBUSER")
                {
                    usedLicense += 1; 
                }
            }
        }

        // Example: with a total of 5 and 4 counted, the first valid checked user is added (count
        // 5); the next valid one shows the too-many-users message and the loop stops, leaving any
        // later users unadded.
        foreach (string checkedUserKey in utvUsers.GetCheckedUsers())
        {
            DataRow findRow = m_UserSyncTable.Rows.Find(checkedUserKey);

            if (findRow != null)
            {
                string userId = (string)findRow["UserId"];

                // ignore these 3 users
                bool validUser = (userId != "MASTER" && userId != "EMAILUSER" && userId != "WEBUSER");

                if (validUser && usedLicense >= totalLicense)
                {
                    lblEditMsgEx.Visible = true;
                    lblEditMsgEx.Text = "*" + m_StrResMgr.GetString(-1, "MSG_MOB_ADD_TOOMANYUSERS", true);
                    lblEditMsgEx.ForeColor = Color.Red;
                    break;
                }

                // Exempt users are added even when the limit is reached, as long as the loop has
                // not stopped earlier.
                findRow["Checked"] = true;

                if (validUser)
                {
                    usedLicense += 1;
                }
            }
        }

        // The table is stored again and both lists rebound, so the user leaves the tree and
        // appears in the deploy grid.
        Session[SessionVar_UserSyncTable] = m_UserSyncTable;
        
        BindUsersTree();
        BindEditUserDeployTable();

        // The shown count here is the pending count, not the saved one.
        lblEditLicenseMsg.Text = lblViewLicenseMsg.Text = string.Format(m_StrResMgr.GetString(-1, "MSG_MOB_USER_LICENSE", true), sTotalLicense, usedLicense);
    }

    /// <summary>
    /// Removes only the grid row the user last clicked, whose key the row's onclick script placed
    /// in hidSelectedKey; at most one user per click.
    /// </summary>
    protected void btnEditRemove_Click(object sender, EventArgs e)
    {
        int totalLicense = (int)Session[SessionVar_Edit_TotalLicense];
        string sTotalLicense = (string)Session[SessionVar_Edit_sTotalLicense];

        foreach (GridViewRow gridRow in gdvEditSelUsers.Rows)
        {
            string userKey = ((HiddenField)gridRow.FindControl("hdfEditUserKey")).Value;

            if (userKey == hidSelectedKey.Value)
            {
                DataRow findRow = m_UserSyncTable.Rows.Find(userKey);

                if (findRow != null)
                {
                    findRow["Checked"] = false;
                }
                break;
            }
        }

        // Recounts pending users with the same exemptions as the add handler.
        int usedLicense = 0;
        foreach (DataRow userSyncRow in m_UserSyncTable.Rows)
        {
            if ((bool)userSyncRow["Checked"] == true)
            {
                string userId = (string)userSyncRow["UserId"];

                // ignore these 3 users
                if (userId != "MASTER" && userId != "EMAILUSER" && userId != "WEBUSER")
                {
                    usedLicense += 1;
                }
            }
        }

        Session[SessionVar_UserSyncTable] = m_UserSyncTable;

        BindUsersTree();
        BindEditUserDeployTable();

        lblEditLicenseMsg.Text = lblViewLicenseMsg.Text = string.Format(m_StrResMgr.GetString(-1, "MSG_MOB_USER_LICENSE", true), sTotalLicense, usedLicense);
    }

    /// <summary>
    /// A state of "0" means the button currently offers unselect-all; the state is flipped first
    /// and the new value then decides the checkboxes.
    /// </summary>
    protected void btnEditSelAll_Click(object sender, EventArgs e)
    {
        if (hdfEditSelAllState.Value == "0")   
        {
            EditPage_SetEditSelAllBtnState(false);
        }
        else
        {
            EditPage_SetEditSelAllBtnState(true);
        }

        // Example: with state "0" the state becomes "1", the text turns to select-all, and every
        // enabled checkbox is cleared; with state "1" they are all ticked instead.
        foreach (GridViewRow gridRow in gdvEditSelUsers.Rows)
        {
            if (((CheckBox)gridRow.FindControl("ckEditUser")).Enabled)
            {
                ((CheckBox)gridRow.FindControl("ckEditUser")).Checked = (hdfEditSelAllState.Value == "0");
            }
        }
    }

    /// <summary>
    /// Deployment needs an email address for the logged-in user; without one only an error message
    /// is shown and nothing is saved.
    /// </summary>
    protected void btnEditInit_Click(object sender, EventArgs e)
    {
        if (!CreateEmailAccess().IsEmailAddressDefinedForLoggedInUser())
        {
            lblEditMsgEx.Visible = true;
            lblEditMsgEx.Text = "*" + m_StrResMgr.GetString(-1, "MSG_MOB_INIT_NO_EMAIL", true);
            lblEditMsgEx.ForeColor = Color.Red;
        }
        else
        {
            // The URL and license changes are saved before deploying, so checked users also
            // receive their licenses.
            UpdateMobileSettingValue(MaxMobileSyncUrl, processDeployURL(txtEditSyncUrl.Text));

            UpdateMobileLicenses();
            
            bool needMessage = false;
            NameValueCollection userNoEmail = new NameValueCollection();
            // Walks the grid as posted back, before any rebinding, so the checkbox states are the
            // ones the user submitted.
            foreach (GridViewRow gridRow in gdvEditSelUsers.Rows)
            {
                if (((CheckBox)gridRow.FindControl("ckEditUser")).Checked)
                {
                    string userKey = ((HiddenField)gridRow.FindControl("hdfEditUserKey")).Value;
                    // Users without an email are not deployed; their display names are collected,
                    // keyed by user key, for the message.
                    if (!string.IsNullOrEmpty(((HiddenField)gridRow.FindControl("hdfEditUserEmail")).Value))
                    {
                        InitiateWirelessDeployment(userKey);
                    }
                    else
                    {
                        string userName = ((Label)gridRow.FindControl("lblEditUserName")).Text;
                        userNoEmail.Add(userKey, userName);
                    }

                    // Set for any ticked row, with or without email, so the no-users message
                    // appears only when nothing was ticked.
                    needMessage = true;
                }
            }

            // Rebuilding after deployment picks up the newly stored deployment times and the saved
            // license state.
            m_UserSyncTable = CreateUserSyncTable();
            Session[SessionVar_UserSyncTable] = m_UserSyncTable;

            ViewPage_Init();
            EditPage_Init();

            UpdateMaxMobileLicenseInformation();

            lblEditMsgEx.Visible = true;

            if (needMessage)
            {
                // handle result message
                lblEditMsgEx.Text = m_StrResMgr.GetString(-1, "MSG_MOB_INIT_CONFIRM", true);

                // Joins the collected names with commas, e.g. two users give "Ann, Bob", and the
                // message turns red; otherwise the default color is restored.
                StringBuilder sb1 = new StringBuilder();
                if (userNoEmail.AllKeys.Length > 0)
                {
                    foreach (string key in userNoEmail.AllKeys)
                    {
                        if (sb1.Length == 0)
                        {
                            sb1.Append(userNoEmail[key]);
                        }
                        else
                        {
                            sb1.Append(", " + userNoEmail[key]);
                        }
                    }

                    lblEditMsgEx.Text += " " + string.Format(m_StrResMgr.GetString(-1, "MSG_MOB_INIT_NO_EMAIL_USER", true), sb1.ToString());
                    lblEditMsgEx.ForeColor = Color.Red;
                }
                else
                {
                    lblEditMsgEx.ForeColor = Color.Empty;
                }                
            }
            else
            {
                lblEditMsgEx.Text = "*" + m_StrResMgr.GetString(-1, "MSG_MOB_INIT_NOUSERS", true);
                lblEditMsgEx.ForeColor = Color.Red;
            }
        }
    }

    private void EditPage_Init()
    {
        txtEditSyncUrl.Text = GetMobileSettingValue(MaxMobileSyncUrl);

        BindUsersTree();
        BindEditUserDeployTable();
    }

    /// <summary>
    /// The tree lists users not yet pending, sorted by department and then display name; BindData
    /// gets true only on the first request.
    /// </summary>
    private void BindUsersTree()
    {
        DataView dataView = new DataView(m_UserSyncTable);
        dataView.RowFilter = "Checked=false";
        dataView.Sort = "Department ASC, DisplayName";
        if (!IsPostBack)
        {
            utvUsers.BindData(dataView, true);
        }
        else
        {
            utvUsers.BindData(dataView, false);
        }
    }

    /// <summary>
    /// DataBind recreates the grid rows, so ticked checkboxes are saved by user key before binding
    /// and restored afterwards.
    /// </summary>
    private void BindEditUserDeployTable()
    {
        DataView dataView = new DataView(m_UserSyncTable);
        dataView.RowFilter = "Checked=true";

        //save the current checkbox status of the gridview
        List<string> CheckedUsers = new List<string>();
        foreach (GridViewRow gridRow in gdvEditSelUsers.Rows)
        {
            if (((CheckBox)gridRow.FindControl("ckEditUser")).Checked)
            {
                string userKey = ((HiddenField)gridRow.FindControl("hdfEditUserKey")).Value;
                CheckedUsers.Add(userKey);
            }
        }

        gdvEditSelUsers.DataSource = dataView;
        gdvEditSelUsers.DataBind();

        //restore checked state for checkboxes
        foreach (GridViewRow gridRow in gdvEditSelUsers.Rows)
        {
            string userKey = ((HiddenField)gridRow.FindControl("hdfEditUserKey")).Value;
            // Each row's onclick passes its user key and hidden field ID to the page script
            // SelectEntry, which is how the remove handler learns the clicked row.
            gridRow.Attributes.Add("onclick", string.Format("SelectEntry('{0}', '{1}')", userKey, ((HiddenField)gridRow.FindControl("hdfEditUserKey")).ClientID));
            gridRow.Style.Add("cursor", "hand");


            if (CheckedUsers.Contains(userKey))
            {
                ((CheckBox)gridRow.FindControl("ckEditUser")).Checked = true;
            }
        }
    }
  
    private string processDeployURL(string baseUrl)
    {
        string url = baseUrl;
        if (url.Length > 0)
        {
            //eliminates trailing slashes
            int lastPos;
            lastPos = url.LastIndexOf('/');

            // The scheme position is taken before trimming; trimming only removes characters from
            // the end.
            int protocolPos = url.IndexOf("://");

            while (lastPos == url.Length - 1)
            {
                url = url.Substring(0, lastPos);
                lastPos = url.LastIndexOf('/');
            }

            //if no '/' OR "://" and nothing but a host after it
            //then add MaxMobileService folder
            if ((lastPos < 0) || ((protocolPos > 0) && (lastPos == (protocolPos + 2))))
            {
                url = url + "/" + MM_ROOT_FOLDER;
            }

            //if no '://' found 
            //add 'http://' as beginning protocol
            if (protocolPos < 0)
            {
                url = "http://" + url;
            }
        }
        return url;
    }
    

    /// <summary>
    /// The hidden field records which label the button shows, "0" for unselect-all and "1" for
    /// select-all, so the state survives postbacks.
    /// </summary>
    private void EditPage_SetEditSelAllBtnState(bool isUnSelAll)
    {
        hdfEditSelAllState.Value = (isUnSelAll) ? "0" : "1";

        if (isUnSelAll)
        {
            btnEditSelAll.Text = m_StrResMgr.GetString(-1, "GEN_MOB_UNSELALL", true);
        }
        else
        {
            btnEditSelAll.Text = m_StrResMgr.GetString(-1, "GEN_MOB_SELALL", true);
        }
    }
    #endregion


    #region advanced setting page handling + init
    /// <summary>
    /// Stores the five gateway fields as global settings and returns to the edit page; the gateway
    /// name box is stored under the APN key, and AdvSettingPage_Init reads it back from the same
    /// key.
    /// </summary>
    protected void btnAdvOK_Click(object sender, EventArgs e)
    {
        UpdateMobileSettingValue(MaxMobileWapGatewayAPN, txtAdvGwName.Text);
        UpdateMobileSettingValue(MaxMobileWapGatewayIP, txtAdvGwIP.Text);
        UpdateMobileSettingValue(MaxMobileWapGatewayPort, txtAdvGwPort.Text);
        UpdateMobileSettingValue(MaxMobileWapUserName, txtAdvApnName.Text);
        UpdateMobileSettingValue(MaxMobileWapPassword, txtAdvApnPwd.Text);

        mtvPages.SetActiveView(vueEditPage);
        SectionSubTitle.Text = " ";
    }

    /// <summary>
    /// Returns to the edit page and reloads the fields from storage, dropping unsaved input.
    /// </summary>
    protected void btnAdvCancel_Click(object sender, EventArgs e)
    {
        mtvPages.SetActiveView(vueEditPage);
        SectionSubTitle.Text = " ";
        AdvSettingPage_Init();
    }

    private void AdvSettingPage_Init()
    {
        txtAdvGwName.Text = GetMobileSettingValue(MaxMobileWapGatewayAPN);
        txtAdvGwIP.Text = GetMobileSettingValue(MaxMobileWapGatewayIP);
        txtAdvGwPort.Text = GetMobileSettingValue(MaxMobileWapGatewayPort);
        txtAdvApnName.Text = GetMobileSettingValue(MaxMobileWapUserName);
        txtAdvApnPwd.Text = GetMobileSettingValue(MaxMobileWapPassword);
    }
    #endregion
}
}
