/*
 * Runs an admin page that lists users in a grid and, through the views of one MultiView, changes a
 * password, deletes the checked users after choosing where their notes and cases go, or starts
 * adding a user by copying another user's properties. On first load it builds the extra license
 * columns, the add and delete dropdowns and the view-state entries CheckedUsers, SelectedUser,
 * SortField, SortDirection and m_ExtraLicCols. Later postbacks restore these in Page_Load before
 * any event handler runs. Grid rebinds pass LoadUserListTable's result to BindUsersGrid, which
 * filters by visibility and search text, sorts, restores the selection and enables buttons from
 * the rights of the logged-in user held in session.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Text;
using Valraria;
using RenvaZa;
using Valraria.Authentication;
using Valraria.Data;
using Valraria.License;
using Valraria.Web;
using Valraria.Web.UI;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ServiceModel;
#endregion

namespace RenvaZa {
/// <summary>
/// Reads the session entries StringResourceManager, loggedInUser and USE_NT_AUTHENTICATION by
/// direct cast in many handlers, so each must be present for the whole life of the page.
/// </summary>
public class Content_Users : MaxAdminContentPage
{
    #region Private Fields

    /// <summary>
    /// Keys of users whose row checkbox is ticked. It is stored in ViewState["CheckedUsers"] and
    /// restored on postback, and it is the set the delete workflow removes and excludes from the
    /// transfer lists.
    /// </summary>
    private StringCollection m_CheckedUsers;
    /// <summary>
    /// License definitions that each get an extra grid column. It is computed once on first load
    /// and carried in view state, and LoadUserListTable reads it by index in step with its
    /// per-license lists of enabled users.
    /// </summary>
    private List<LicenseDef> m_ExtraLicCols;
    /// <summary>
    /// Grid row of the user in ViewState["SelectedUser"]. gdvUsers_RowDataBound sets it during
    /// DataBind, and BindUsersGrid then applies it as the grid's SelectedIndex; -1 means no row.
    /// </summary>
    private int m_SelectedIndex;
    private LicenseControl m_LicenseCtrl;

    /// <summary>
    /// Keeps the chosen page size in session so it survives leaving and returning to the page;
    /// Page_Load falls back to 10 when the entry is absent.
    /// </summary>
    private const string SessionVar_RecPerPage = "__Users_RecordsPerPage__";

    /// <summary>
    /// Read from session on every request before any text is set; every localized string on the
    /// page comes through it.
    /// </summary>
    private StrResourceMgr m_StrResMgr;

    #endregion

    #region Controls

    protected System.Web.UI.ScriptManager ScriptManagerUsers;
    protected System.Web.UI.WebControls.Image SectionImage;
    protected System.Web.UI.WebControls.Label SectionTitle;
    protected System.Web.UI.WebControls.Label SectionSubTitle;
    protected System.Web.UI.WebControls.MultiView mtvRoot;
    protected System.Web.UI.WebControls.View vueUsers;
    protected System.Web.UI.HtmlControls.HtmlGenericControl lblUserList;
    protected Valraria.Web.UI.ImageLinkButton btnAdd;
    protected Valraria.Web.UI.ImageLinkButton btnDel;
    protected Valraria.Web.UI.ImageLinkButton btnPwd;
    protected Valraria.Web.UI.ImageLinkButton btnPref;
    protected Valraria.Web.UI.ImageLinkButton btnPwdset;
    protected Valraria.Web.UI.ImageLinkButton VideoButton;
    protected System.Web.UI.WebControls.Label lblSearch;
    protected System.Web.UI.WebControls.TextBox txtSearch;
    protected System.Web.UI.WebControls.RegularExpressionValidator vreSearch;
    protected Valraria.Web.UI.ImageLinkButton btnSearch;
    protected Valraria.Web.UI.ImageLinkButton btnSearchAll;
    protected System.Web.UI.WebControls.GridView gdvUsers;
    protected System.Web.UI.WebControls.ValidationSummary vsmUserList;
    protected System.Web.UI.WebControls.View vuePassword;
    protected System.Web.UI.HtmlControls.HtmlGenericControl lblChangePswd;
    protected Valraria.Web.UI.ImageLinkButton btnPwdSave;
    protected Valraria.Web.UI.ImageLinkButton btnPwdCancel;
    protected System.Web.UI.WebControls.HiddenField hdfPwdUserKey;
    protected System.Web.UI.WebControls.Label lblPwdUserIdTitle;
    protected System.Web.UI.WebControls.Label lblPwdUserId;
    protected System.Web.UI.WebControls.Label lblPwdOldPwd;
    protected System.Web.UI.WebControls.TextBox txtPwdOldPwd;
    protected System.Web.UI.WebControls.Label lblPwdNewPwd;
    protected System.Web.UI.WebControls.TextBox txtPwdNewPwd;
    protected System.Web.UI.WebControls.RequiredFieldValidator rfvNewPwd;
    protected System.Web.UI.WebControls.Label lblPwdConfirmPwd;
    protected System.Web.UI.WebControls.TextBox txtPwdConfirmPwd;
    protected System.Web.UI.WebControls.RequiredFieldValidator rfvConFirmPwd;
    protected System.Web.UI.WebControls.CompareValidator cpvConfirmPwd;
    protected System.Web.UI.WebControls.Label lblPwdPasswordStrength;
    protected System.Web.UI.WebControls.ValidationSummary vdsPassword;
    protected System.Web.UI.WebControls.Label lblErrMsgPwd;
    protected System.Web.UI.WebControls.View vueDelUser;
    protected System.Web.UI.WebControls.Label lblDelMainTitle;
    protected Valraria.Web.UI.ImageLinkButton btnDelYes;
    protected Valraria.Web.UI.ImageLinkButton btnDelNo;
    protected Valraria.Web.UI.ImageLinkButton btnDelCancel;
    protected System.Web.UI.WebControls.HiddenField hdfDelStepId;
    protected System.Web.UI.WebControls.HiddenField hdfDelUserKey;
    protected System.Web.UI.WebControls.HiddenField hdfDelTransCasesTo;
    protected System.Web.UI.WebControls.HiddenField hdfDelTransNotesTo;
    protected System.Web.UI.WebControls.Label lblDelSubTitle;
    protected System.Web.UI.WebControls.DropDownList ddlDelTransferUserList;
    protected System.Web.UI.WebControls.DropDownList ddlDelTransferCasesUserList;
    protected System.Web.UI.WebControls.View vueResetPwd;
    protected System.Web.UI.WebControls.Label lblRspwdMailTitle;
    protected Valraria.Web.UI.ImageLinkButton btnResetPwdYes;
    protected Valraria.Web.UI.ImageLinkButton btnResetPwdCancel;
    protected System.Web.UI.WebControls.Label lblPwdResetSubtitle;
    protected System.Web.UI.WebControls.View vueAddUser;
    protected System.Web.UI.HtmlControls.HtmlGenericControl lblCopyUserProp;
    protected Valraria.Web.UI.ImageLinkButton btnAddOK;
    protected Valraria.Web.UI.ImageLinkButton btnAddCancel;
    protected System.Web.UI.WebControls.Label lblAddTitle;
    protected System.Web.UI.WebControls.HiddenField hdfAddUserKey;
    protected System.Web.UI.WebControls.DropDownList ddlAddCopyPropUsers;
    protected System.Web.UI.WebControls.Label lblAddSelProps;
    protected System.Web.UI.WebControls.CheckBox chkAddCopyBasicInfo;
    protected System.Web.UI.WebControls.Panel CopyUserUDFsPanel;
    protected System.Web.UI.WebControls.CheckBox chkAddCopyUDFs;
    protected System.Web.UI.WebControls.CheckBox chkAddCopyRights;
    protected System.Web.UI.WebControls.CheckBox chkAddCopyGroupTeams;
    protected System.Web.UI.WebControls.CheckBox chkAddCopyPrefs;

    #endregion

    #region Page Initialization

    /// <summary>
    /// Returns false only when the EnableWindowsAccessManagement setting equals "false" ignoring
    /// case, so "FALSE" hides grid column 9. Any other value returns true. A missing setting also
    /// returns true, because ToString on the null lookup throws and the catch leaves isEnabled
    /// false before the final negation.
    /// </summary>
    private bool IsEnabledWindowsAccessManagement()
    {
        bool isEnabled = false;
        try
        {
            isEnabled = String.Compare(ConfigurationManager.AppSettings["EnableWindowsAccessManagement"].ToString(), "false", true) == 0;
        }
        catch (Exception ex)
        {
            isEnabled = false;
        }
        return !isEnabled;
    }

    /// <summary>
    /// Runs on every request, postbacks included, because all these texts are assigned in code
    /// rather than kept in markup. The header indexes 1 to 10 depend on the grid's declared column
    /// order, and column 0 gets no header here.
    /// </summary>
    private void SetInterfaceStrings()
    {
        ((LeftPanelMenu)Master).SetTitle(m_StrResMgr.GetString(-1, "GEN_SECTION_TITLE_USER", true));
        Company masterCompany = new Company();
        gdvUsers.Columns[1].HeaderText = m_StrResMgr.GetString(-1, "FLD_USERS_COL_USERID", true);
        gdvUsers.Columns[2].HeaderText = m_StrResMgr.GetString(-1, "FLD_USERS_COL_DISP_NAME", true);
        gdvUsers.Columns[3].HeaderText = m_StrResMgr.GetString(-1, "FLD_USERS_COL_FNAME", true);
        gdvUsers.Columns[4].HeaderText = m_StrResMgr.GetString(-1, "FLD_USERS_COL_LNAME", true);
        gdvUsers.Columns[5].HeaderText = m_StrResMgr.GetString(-1, "FLD_USERS_COL_DEPT", true);
        gdvUsers.Columns[6].HeaderText = m_StrResMgr.GetString(-1, "FLD_USERS_COL_PHONE", true);
        gdvUsers.Columns[7].HeaderText = m_StrResMgr.GetString(-1, "FLD_USERS_COL_EXT", true);
        gdvUsers.Columns[8].HeaderText = m_StrResMgr.GetString(-1, "FLD_USERS_COL_EMAIL", true);
        gdvUsers.Columns[9].HeaderText = m_StrResMgr.GetString(-1, "FLD_USERS_COL_WINACCESS", true);
        gdvUsers.Columns[10].HeaderText = m_StrResMgr.GetString(-1, "FLD_USERS_COL_WEBACCESS", true);
        gdvUsers.Columns[9].Visible = IsEnabledWindowsAccessManagement();
        // Page title
        SectionTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_SECTION_TITLE", true);

        // Tab 1 (User List)
        btnAdd.Text = m_StrResMgr.GetString(-1, "GEN_BTN_ADD1", true);
        btnDel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_DEL", true);
        btnPwd.Text = m_StrResMgr.GetString(-1, "GEN_BTN_PSWD", true);
        btnPref.Text = m_StrResMgr.GetString(-1, "GEN_BTN_PREF", true);
        btnPwdset.Text = m_StrResMgr.GetString(-1, "GEN_USER_RESET_PSWD", true);

        // Tab 2 (Change Password)
        btnPwdSave.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        btnPwdCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        lblPwdUserIdTitle.Text = m_StrResMgr.GetString(-1, "FLD_LOGIN_USERID", true);
        lblPwdOldPwd.Text = m_StrResMgr.GetString(-1, "GEN_USER_OLD_PSWD", true);
        lblPwdNewPwd.Text = m_StrResMgr.GetString(-1, "GEN_USER_NEW_PSWD", true);
        lblPwdConfirmPwd.Text = m_StrResMgr.GetString(-1, "GEN_USER_CONFIRM_PSWD", true);

        // Tab 3 (Delete User/Transfer)
        btnDelYes.Text = m_StrResMgr.GetString(-1, "GEN_BTN_YES", true);
        btnDelNo.Text = m_StrResMgr.GetString(-1, "GEN_BTN_NO", true);
        btnDelCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);

        // Tab 6 (Add New User)
        btnAddOK.Text = m_StrResMgr.GetString(-1, "GEN_BTN_OK", true);
        btnAddCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        lblAddTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_COPY_PROP_FROM", true);
        lblAddSelProps.Text = m_StrResMgr.GetString(-1, "GEN_USER_SEL_PROP_TO_COPY", true);
        chkAddCopyBasicInfo.Text = m_StrResMgr.GetString(-1, "GEN_USER_BASIC_INFO", true);
        chkAddCopyUDFs.Text = m_StrResMgr.GetString(-1, "GEN_USER_UDF", true);
        chkAddCopyRights.Text = m_StrResMgr.GetString(-1, "GEN_USER_ACCESS_SETTING", true);
        chkAddCopyGroupTeams.Text = m_StrResMgr.GetString(-1, "GEN_USER_GRP_TEAM", true);
        chkAddCopyPrefs.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF", true);

        // Some labels
        lblUserList.InnerHtml = m_StrResMgr.GetString(-1, "GEN_USER_USERLIST", true);
        lblCopyUserProp.InnerHtml = m_StrResMgr.GetString(-1, "GEN_USER_CP_PROP", true);
        lblChangePswd.InnerHtml = m_StrResMgr.GetString(-1, "GEN_USER_CHANGE_PSWD1", true);
        lblSearch.Text = m_StrResMgr.GetString(-1, "GEN_USER_SEARCHFOR", true) + ":";
        lblRspwdMailTitle.Text = m_StrResMgr.GetString(-1, "GEN_SELECTED_USER_RESET_PSWD", true);
        lblPwdResetSubtitle.Text = m_StrResMgr.GetString(-1, "GEN_SELECTED_USER_RESET_PSWD_CONFIRM", true);

        btnResetPwdYes.Text = m_StrResMgr.GetString(-1, "GEN_USER_RESET_PSWD_YES", true);
        btnResetPwdCancel.Text = m_StrResMgr.GetString(-1, "GEN_USER_RESET_PSWD_NO", true);
        btnSearch.Text = m_StrResMgr.GetString(-1, "GEN_Search", true);
        btnSearchAll.Text = m_StrResMgr.GetString(-1, "GEN_USER_SEARCHALL", true);
        VideoButton.ToolTip = m_StrResMgr.GetString(-1, "GEN_TXT_VIDEO_HELP", true);
        // ResolveUrl turns the application-relative "~" path into a URL that is valid from this
        // page's location.
        VideoButton.ImageUrl = this.Page.ResolveUrl(@"~\images\icon_videoHelp.png");
        this.vreSearch.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_USER_SearchText_Validation", true);
    }

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // A Workaround to prevent user from using the browser
        // back button to resurrect the login session.
        Response.Cache.SetNoStore();

        // Must be read before SetInterfaceStrings, which dereferences the string manager on its
        // first line.
        m_StrResMgr = (StrResourceMgr)Session["StringResourceManager"];
        m_LicenseCtrl = new LicenseControl();
        SetInterfaceStrings();

        // A missing AbMaster is treated as an expired session and ends the request with
        // SessionExpiredException.
        if (ValrariaSession.AbMaster == null)
        {
            throw new SessionExpiredException();
        }

        // The order of first-load steps matters. m_ExtraLicCols must exist before
        // LoadUserListTable loops over it. InitTab_UserList must create m_CheckedUsers and the
        // SelectedUser, SortField and SortDirection view-state entries before LoadUserLists and
        // BindUsersGrid read them.
        if (IsPostBack == false)
        {
            if (Session[SessionVar_RecPerPage] != null)
            {
                gdvUsers.PageSize = Convert.ToInt32(Session[SessionVar_RecPerPage]);
            }
            else
            {
                gdvUsers.PageSize = 10;
            }
            m_ExtraLicCols = GetExtraModuleLoginList();
            // Kept in view state so postbacks restore the list without querying licenses again,
            // which requires LicenseDef to be serializable.
            this.ViewState["m_ExtraLicCols"] = m_ExtraLicCols;

            // Refills the box with the stripped text saved by btnSearch_Click, so a fresh visit in
            // search mode shows what is being filtered on.
            if (Session["__UserSearchText__"] != null)
            {
                txtSearch.Text = Session["__UserSearchText__"].ToString();
            }
            // Each extra column binds to a DataTable column named by the license Prefix.
            // LoadUserListTable adds that column and fills it with localized enabled or disabled
            // text.
            foreach (LicenseDef ld in m_ExtraLicCols)
            {
                BoundField bf = new BoundField();
                bf.HeaderText = ld.ShortDescription;
                bf.DataField = ld.Prefix;
                bf.SortExpression = ld.Prefix;
                bf.HeaderStyle.HorizontalAlign = HorizontalAlign.Left;
                bf.ItemStyle.Width = new Unit(80);
                gdvUsers.Columns.Add(bf);
            }

            // Init sub tabs
            InitTab_UserList();
            // Sets the copy checkboxes from whatever the dropdown holds at this point, before
            // LoadUserLists binds its items.
            InitTab_AddCopyProp();
            InitTab_DelTransfer();

            LoadUserLists(false);

            // Allow searching to be done by pressing Enter key
            this.txtSearch.Attributes.Add("onkeydown", "if(event.which || event.keyCode){" +
                "if ((event.which == 13) || (event.keyCode == 13)) {" +
                "document.getElementById('" + btnSearch.ClientID + "').click();" +
                "return false;}} else {return true}; ");
        }
        else
        {
            // Handlers below use m_CheckedUsers and m_ExtraLicCols directly, so both must be
            // restored here on every postback.
            m_CheckedUsers = (StringCollection)this.ViewState["CheckedUsers"];
            m_ExtraLicCols = (List<LicenseDef>)this.ViewState["m_ExtraLicCols"];
        }
    }

    /// <summary>
    /// Picks the subtitle from the active view. The add view joins two strings, and the user list
    /// view, matched by none of the branches, gets an empty subtitle.
    /// </summary>
    private void SetPageTitle()
    {
        if (mtvRoot.Views[mtvRoot.ActiveViewIndex] == vuePassword)
        {
            SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_CHANGE_PSWD", true);
            return;
        }
        else if (mtvRoot.Views[mtvRoot.ActiveViewIndex] == vueDelUser)
        {
            SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_DEL_USER", true);
            return;
        }
        else if (mtvRoot.Views[mtvRoot.ActiveViewIndex] == vueAddUser)
        {
            SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_ADD_USER", true) + m_StrResMgr.GetString(-1, "GEN_USER_COPY_PROP", true);
        }
        else if (mtvRoot.Views[mtvRoot.ActiveViewIndex] == vueResetPwd)
            SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_RESET_PSWD", true);
        else
            SectionSubTitle.Text = "";
    }

    #endregion Page Initialization

    #region LoadUserLists

    /// <summary>
    /// With fromSearch true only the grid is rebound. With false the copy-source and
    /// delete-transfer dropdowns are also rebuilt, and the transfer lists depend on the current
    /// m_CheckedUsers.
    /// </summary>
    private void LoadUserLists(bool fromSearch)
    {
        DataTable tblUsers = LoadUserListTable();

        // If user directly enters the url with a CurrentKey parameter of a valid user,
        // the grid shall get that user's page
        if (IsPostBack == false && !String.IsNullOrEmpty(Request.QueryString["CurrentKey"]))
            BindUsersGrid(tblUsers, Request.QueryString["CurrentKey"]);
        else
            BindUsersGrid(tblUsers);

        if (fromSearch == false)
        {
            // The copy-source list shows only visible rows, ordered by DATA0002 and labelled with
            // the DisplayName computed in LoadUserListTable.
            DataView viewTmpUser = new DataView(tblUsers);
            viewTmpUser.Sort = "DATA0002 ASC";
            viewTmpUser.RowFilter = "IsShow=true";
            // Now load Add Page
            ddlAddCopyPropUsers.DataSource = viewTmpUser;
            ddlAddCopyPropUsers.DataValueField = "Key";
            ddlAddCopyPropUsers.DataTextField = "DisplayName";
            ddlAddCopyPropUsers.DataBind();

            // add the none option 
            ListItem NoneOption = new ListItem("<" + m_StrResMgr.GetString(-1, "GEN_USER_PREF_COPY_NONE", true) + ">", "");
            // The empty value of this first item means no source;
            // ddlAddCopyPropUsers_SelectedIndexChanged then clears and disables the copy
            // checkboxes.
            ddlAddCopyPropUsers.Items.Insert(0, NoneOption);

            // Now load setting for Delete page
            DataView viewTmpUser2 = new DataView(tblUsers);
            viewTmpUser2.Sort = "DATA0002 ASC";
            // Builds a quoted list for the RowFilter IN clause, doubling embedded quotes. For
            // example, the keys A and O'B give "'A', 'O''B'", so users being deleted are not
            // offered as note targets.
            string userList = "";
            foreach (string UserKey in m_CheckedUsers)
            {
                if (userList == "")
                    userList = "'" + UserKey.Replace("'", "''") + "'";
                else
                    userList = userList + ", '" + UserKey.Replace("'", "''") + "'";
            }
            if (userList != "")
            {
                viewTmpUser2.RowFilter = "IsShow=true AND Key not in (" + userList + ")";
            }
            else
            {
                viewTmpUser2.RowFilter = "IsShow=true";
            }
            ddlDelTransferUserList.DataSource = viewTmpUser2;
            ddlDelTransferUserList.DataValueField = "Key";
            ddlDelTransferUserList.DataTextField = "DisplayName";
            ddlDelTransferUserList.DataBind();

            // Add the system groups to the transfer list
            foreach (Group grp in CreateGroupAccess().GetSystemGroupList())
            {
                ddlDelTransferUserList.Items.Add(new ListItem("[" + grp.Name.Value + "]", grp.Key));
            }

            // bind ddlDelTransferCasesUserList options
            OptionAccess oa = CreateOptionAccess();
            CSCase somethingTmp = new CSCase();
            OptionList opsTmp = oa.ReadList(somethingTmp.AssignedTo);

            foreach (string tmpUserKey in m_CheckedUsers)
            {
                int keyIndex = -1;
                for (int i = 0; i < opsTmp.Count; i++)
                {
                    if (opsTmp[i].FieldValue == tmpUserKey)
                    {
                        keyIndex = i;
                        break;
                    }
                }

                if (keyIndex != -1)
                {
                    opsTmp.RemoveAt(keyIndex);
                }
            }

            ddlDelTransferCasesUserList.DataSource = opsTmp;
            ddlDelTransferCasesUserList.DataTextField = "DisplayValue";
            ddlDelTransferCasesUserList.DataValueField = "FieldValue";
            ddlDelTransferCasesUserList.DataBind();
        }
    }

    /// <summary>
    /// Keeps license definitions that have a license count above zero and whose type is the sales,
    /// service or approval module, in the order GetLicenseList returns them.
    /// </summary>
    private List<LicenseDef> GetExtraModuleLoginList()
    {
        List<LicenseDef> listTmp = new List<LicenseDef>();
        foreach (LicenseDef ld in m_LicenseCtrl.GetLicenseList())
        {
            if (m_LicenseCtrl.LicenseManagerGetLicenseCount(ld.LicenseType) > 0)
            {
                if (ld.LicenseType == LicenseType.ValrariaSalesModule || ld.LicenseType == LicenseType.ValrariaServiceModule || ld.LicenseType == LicenseType.ValrariaApprovalModule)
                {
                    listTmp.Add(ld);
                }
            }
        }
        return listTmp;
    }
    #endregion

    #region Page Events

    /// <summary>
    /// Stores the new size in session so the next visit uses it, then reloads and rebinds the grid.
    /// </summary>
    protected void gdvUsers_PageSizeChanged(object sender, int newPageSize)
    {
        gdvUsers.PageSize = newPageSize;
        Session[SessionVar_RecPerPage] = gdvUsers.PageSize;
        BindUsersGrid(LoadUserListTable());
    }

    /// <summary>
    /// Only turns the Reset Password and Delete buttons on or off; it does not add the rows to
    /// m_CheckedUsers.
    /// </summary>
    protected void checkboxHeader_OnCheckedChanged(object sender, EventArgs e)
    {
        CheckBox ckbHeader = (CheckBox)gdvUsers.HeaderRow.FindControl("checkboxHeader");
        if (ckbHeader.Checked == true)
        {
            btnPwdset.Enabled = true;
            btnDel.Enabled = true;
        }
        else
        {
            btnPwdset.Enabled = false;
            btnDel.Enabled = false;
        }
    }

    /// <summary>
    /// Remembers the clicked user's key. Change Password and Preferences are enabled when the
    /// logged-in user has all of the insert, modify and delete rights, or has selected their own
    /// row.
    /// </summary>
    protected void gdvUsers_SelectedIndexChanged(object sender, EventArgs e)
    {
        GridViewRow selectedRow = gdvUsers.SelectedRow;
        if (selectedRow != null)
        {
            ViewState["SelectedUser"] = ((HiddenField)selectedRow.FindControl("hdfUserKey")).Value;

            User loggedUser = (User)Session["loggedInUser"];

            if ((loggedUser.Rights.UserInsert.Value &&
                loggedUser.Rights.UserModify.Value &&
                loggedUser.Rights.UserDelete.Value) ||
                loggedUser.Key == ViewState["SelectedUser"].ToString())
            {
                btnPwd.Enabled = true;
                btnPref.Enabled = true;
            }
            else
            {
                btnPwd.Enabled = false;
                btnPref.Enabled = false;
            }
        }
    }
    /// <summary>
    /// A new sort field keeps the current direction, and the same field clicked again flips it,
    /// compared case-insensitively. For example, with SortField "" and ASC, clicking DATA0001 gives
    /// DATA0001 ASC, clicking it again gives DESC, and then clicking DATA0002 gives DATA0002 DESC.
    /// </summary>
    protected void gdvUsers_Sorting(object sender, GridViewSortEventArgs e)
    {
        if (this.ViewState["SortField"].ToString().ToUpper() != e.SortExpression.ToUpper())
        {
            this.ViewState["SortField"] = e.SortExpression;
        }
        else
        {
            if (this.ViewState["SortDirection"].ToString() == "ASC")
            {
                this.ViewState["SortDirection"] = "DESC";
            }
            else
            {
                this.ViewState["SortDirection"] = "ASC";
            }
        }
        BindUsersGrid(LoadUserListTable());
    }

    /// <summary>
    /// Changing page clears the checked users and the selection, so neither refers to a row that is
    /// no longer shown.
    /// </summary>
    protected void gdvUsers_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        m_CheckedUsers = new StringCollection();
        this.ViewState["CheckedUsers"] = m_CheckedUsers;
        this.ViewState["SelectedUser"] = "";
        gdvUsers.PageIndex = e.NewPageIndex;
        BindUsersGrid(LoadUserListTable());
    }

    protected void gdvUsers_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // Makes the whole row clickable by posting back the grid's "Select$index" command,
            // which raises gdvUsers_SelectedIndexChanged.
            e.Row.Attributes["onclick"] = ClientScript.GetPostBackEventReference(this.gdvUsers, "Select$" + e.Row.RowIndex.ToString());
            e.Row.Style["cursor"] = "pointer";

            string userKey = ((HiddenField)e.Row.FindControl("hdfUserKey")).Value;
            ((CheckBox)e.Row.FindControl("chkUser")).Checked = m_CheckedUsers.Contains(userKey);
            // Records the row of the remembered user; BindUsersGrid applies this index as
            // SelectedIndex after DataBind returns.
            if (userKey == this.ViewState["SelectedUser"].ToString())
            {
                m_SelectedIndex = e.Row.RowIndex;
            }
        }
    }

    #endregion

    #region User list

    /// <summary>
    /// Prepares the list view on first load. The Reset Password button is hidden, and Change
    /// Password is hidden under NT authentication. The session hand-off key is used once: it is
    /// kept only if MxKey reports it is for a "User" object, and it is then cleared.
    /// </summary>
    private void InitTab_UserList()
    {
        btnPwdset.Visible = false;
        if ((bool)Session["USE_NT_AUTHENTICATION"] == true)
        {
            btnPwd.Visible = false;
        }
        m_CheckedUsers = new StringCollection();
        this.ViewState["CheckedUsers"] = m_CheckedUsers;
        if (Session["Content_Users_CurrentSelectedUser"] != null)
        {
            this.ViewState["SelectedUser"] = (string)Session["Content_Users_CurrentSelectedUser"];
            if (
                    new MxKey((string)(this.ViewState["SelectedUser"])).IsForObject("User") == false
            )
            {
                this.ViewState["SelectedUser"] = "";
            }
            Session["Content_Users_CurrentSelectedUser"] = null;
        }
        else
        {
            this.ViewState["SelectedUser"] = "";
        }
        this.ViewState["SortDirection"] = "ASC";
        this.ViewState["SortField"] = "";
    }

    /// <summary>
    /// Reads all users, then adds the IsLnkButton, IsShow and DisplayName columns plus one column
    /// per extra license. It sets visibility from the logged-in user's rights and hosted mode, and
    /// replaces status literals with localized text.
    /// </summary>
    private DataTable LoadUserListTable()
    {
        ColumnSetupAccess csAccess = CreateColumnSetupAccess();
        DataTable tblUsers = csAccess.ReadUserView(
                "",
                "",
                0,
                ""
        );

        // Add columns
        tblUsers.Columns.Add("IsLnkButton", typeof(bool));
        tblUsers.Columns.Add("IsShow", typeof(bool));
        tblUsers.Columns.Add("DisplayName", typeof(string));


        // Determine current enabled/disabled users for each licenseType:
        // Each member is a List<string> of enabled users, while each member in the outer list corresponds to each extra column in the grid
        List<List<string>> enabledUsersList = new List<List<string>>();
        for (int i = 0; i < m_ExtraLicCols.Count; i++)
        {
            LicenseDef ldTmp = m_ExtraLicCols[i];
            tblUsers.Columns.Add(ldTmp.Prefix, typeof(string));
            // enabledUsersList[i] lines up with m_ExtraLicCols[i], which the per-row loop below
            // relies on.
            List<string> AssignedUsers = m_LicenseCtrl.GetEnabledUserList(LoginString, ldTmp.LicenseType, ldTmp.Prefix);
            enabledUsersList.Add(AssignedUsers);
        }

        // Convert literal strings into localized strings
        User loggedUser = (User)Session["loggedInUser"];
        bool hostedMode = General.IsEnabledHostedCloudMode();
        foreach (DataRow xRow in tblUsers.Rows)
        {
            // A row is visible when the logged-in user has the UserRead right or the row is their
            // own.
            if (loggedUser.Rights.UserRead.Value || loggedUser.Key == xRow["Key"].ToString())
            {
                xRow["IsShow"] = true;
            }
            else
            {
                xRow["IsShow"] = false;
            }

            // In hosted cloud mode the service users are hidden
            if (hostedMode && (String.Compare(xRow["DATA0001"].ToString(), "WEBUSER", true) == 0 ||
                                String.Compare(xRow["DATA0001"].ToString(), "EMAILUSER", true) == 0 ||
                                (
                                    String.Compare(xRow["DATA0001"].ToString(), "HYZACFRCPL", true) == 0 &&
                                    loggedUser.UserId.Value.CompareTo("HYZACFRCPL") != 0
                                ))
               )
            {
                xRow["IsShow"] = false;
            }

            if (loggedUser.Rights.UserModify.Value)
            {
                xRow["IsLnkButton"] = true;
            }
            else
            {
                xRow["IsLnkButton"] = true;
            }

            // DisplayName falls back to DATA0001 when DATA0002 is null or empty, and the dropdowns
            // use it as their text.
            if (xRow["DATA0002"] == System.DBNull.Value || xRow["DATA0002"].ToString() == "")
            {
                xRow["DisplayName"] = xRow["DATA0001"].ToString();
            }
            else
            {
                xRow["DisplayName"] = xRow["DATA0002"].ToString();
            }

            // Columns 18 and 20 are addressed by position, and their "Enabled"/"Disabled" literals
            // become localized text. The string casts require both columns to hold strings, since
            // a DBNull value cannot be cast to string.
            if ((string)xRow[18] == "Enabled")
            {
                xRow[18] = m_StrResMgr.GetString(-1, "GEN_USER_ENABLED", true);
            }
            if ((string)xRow[18] == "Disabled")
            {
                xRow[18] = m_StrResMgr.GetString(-1, "GEN_USER_DISABLED", true);
            }
            if ((string)xRow[20] == "Enabled")
            {
                xRow[20] = m_StrResMgr.GetString(-1, "GEN_USER_ENABLED", true);
            }
            if ((string)xRow[20] == "Disabled")
            {
                xRow[20] = m_StrResMgr.GetString(-1, "GEN_USER_DISABLED", true);
            }

            // License membership is matched on DATA0001. For example, if the sales module's
            // enabled list contains that value, the row's cell under the sales Prefix reads the
            // localized "enabled" text, and otherwise "disabled".
            string userName = xRow["DATA0001"].ToString();
            for (int i = 0; i < m_ExtraLicCols.Count; i++)
            {
                if (enabledUsersList[i].Contains(userName)) // determine if user is enabled for specific license
                {
                    xRow[m_ExtraLicCols[i].Prefix] = m_StrResMgr.GetString(-1, "GEN_USER_ENABLED", true);
                }
                else
                {
                    xRow[m_ExtraLicCols[i].Prefix] = m_StrResMgr.GetString(-1, "GEN_USER_DISABLED", true);
                }
            }
        } // for

        return tblUsers;
    }

    /// <summary>
    /// Escapes a value for a DataView LIKE pattern: wildcard and bracket characters are wrapped in
    /// brackets, and single quotes are doubled. For example, a*b'c becomes a[*]b''c.
    /// </summary>
    private static string EscapeLikeValue(string value)
    {
        StringBuilder sb = new StringBuilder(value.Length);
        foreach (char ch in value)
        {
            if (ch == '*' || ch == '%' || ch == '[' || ch == ']')
                sb.Append('[').Append(ch).Append(']');
            else if (ch == '\'')
                sb.Append("''");
            else
                sb.Append(ch);
        }
        return sb.ToString();
    }

    private void BindUsersGrid(System.Data.DataTable tblUsers)
    {
        // Binds without jumping to a particular user.
        BindUsersGrid(tblUsers, null);
    }

    private void BindUsersGrid(System.Data.DataTable tblUsers, string currentUserKey)
    {
        DataView viewTmp;

        #region Prepare data source and scroll position

        viewTmp = new DataView(tblUsers);

        // show/hide user with Read property
        if (Session["__UserSearchMode__"] != null && (bool)Session["__UserSearchMode__"] == true
                && txtSearch.Text.Trim() != "")
        {
            tblUsers.CaseSensitive = false;
            viewTmp.RowFilter = String.Format(
                    "IsShow=true AND (DATA0001 LIKE '*{0}*' OR DATA0002 LIKE '*{0}*' OR DATA0003 LIKE '*{0}*' OR DATA0004 LIKE '*{0}*')",
                    EscapeLikeValue(txtSearch.Text.Trim()));
        }
        else
        {
            viewTmp.RowFilter = "IsShow=true";
        }

        // Anti-bogus...
        if (tblUsers.Rows.Find(this.ViewState["SelectedUser"].ToString()) == null)
        {
            this.ViewState["SelectedUser"] = "";
        }
        // With no sort field chosen, rows stay in the order the table returned.
        if (this.ViewState["SortField"].ToString() != "")
        {
            viewTmp.Sort = this.ViewState["SortField"].ToString() + " " + this.ViewState["SortDirection"].ToString();
        }
        gdvUsers.DataSource = viewTmp;

        //Set selected row
        if (String.IsNullOrEmpty(currentUserKey))
        {
            // Resetting to -1 before DataBind lets gdvUsers_RowDataBound find the remembered user
            // on the current page, or leave no row selected if it is not there.
            m_SelectedIndex = -1;
            gdvUsers.DataBind();
            gdvUsers.SelectedIndex = m_SelectedIndex;
        }
        else
        {
            // Find the position of the currentUser and jump to the appropriate page
            int currentIndex = -1;
            // Column 0 of the view is compared with the key. For example, with PageSize 10 and a
            // match at index 23, the grid shows page 2 with row 3 selected. With no match, -1 / 10
            // gives page 0 and -1 % 10 gives -1, so no row is selected.
            for (int i = 0; i < viewTmp.Count; i++)
            {
                if (viewTmp[i][0].ToString() == currentUserKey)
                {
                    currentIndex = i;
                    break;
                }
            }
            gdvUsers.PageIndex = currentIndex / gdvUsers.PageSize;
            gdvUsers.DataBind();
            gdvUsers.SelectedIndex = currentIndex % gdvUsers.PageSize;
            this.ViewState["SelectedUser"] = currentUserKey;
        }

        // Without a selection, the buttons that act on one user are disabled.
        if (ViewState["SelectedUser"] == null || ViewState["SelectedUser"].ToString() == "")
        {
            btnPref.Enabled = btnPwd.Enabled = btnPwdset.Enabled = false;
        }

        User user = (User)Session["loggedInUser"];
        // The rights checks that follow can only disable buttons. For example, Add stays in
        // whatever state it had unless the UserInsert right is missing.
        if (m_CheckedUsers.Count == 0 || !user.Rights.UserDelete.Value)
        {
            btnDel.Enabled = false;
        }
        else
        {
            btnDel.Enabled = true;
        }
        if (m_CheckedUsers.Count == 0)
        {
            btnPwdset.Enabled = false;
        }
        if (!user.Rights.UserInsert.Value)
        {
            btnAdd.Enabled = false;
        }
        if (!user.Rights.UserDelete.Value)
        {
            btnDel.Enabled = false;
        }
        if (!user.Rights.UserModify.Value)
        {
            btnPref.Enabled = false;
        }

        #endregion
    }

    /// <summary>
    /// Merges the checkboxes of the rows now shown into m_CheckedUsers, leaving keys from other
    /// pages alone. Delete then needs at least one checked user plus the delete and modify rights,
    /// and Reset Password needs a checked user plus the modify right.
    /// </summary>
    protected void chkUser_CheckedChanged(object sender, EventArgs e)
    {
        foreach (GridViewRow row in gdvUsers.Rows)
        {
            string userKey = ((HiddenField)row.FindControl("hdfUserKey")).Value;
            if (((CheckBox)row.FindControl("chkUser")).Checked == true)
            {
                if (!m_CheckedUsers.Contains(userKey))
                    m_CheckedUsers.Add(userKey);
            }
            else
            {
                m_CheckedUsers.Remove(userKey);
            }
        }

        User user = (User)Session["loggedInUser"];
        if (m_CheckedUsers.Count == 0 || !user.Rights.UserDelete.Value
                || !user.Rights.UserModify.Value
        )
        {
            btnDel.Enabled = false;
        }
        else
        {
            btnDel.Enabled = true;
        }

        if (m_CheckedUsers.Count == 0 || !user.Rights.UserModify.Value
        )
        {
            btnPwdset.Enabled = false;
        }
        else
        {
            btnPwdset.Enabled = true;
        }

        // Saved back so the next postback and the delete workflow see the same set.
        this.ViewState["CheckedUsers"] = m_CheckedUsers;
    }

    protected void btnAdd_Click(object sender, EventArgs e)
    {
        // Records the selected user, if any, and switches to the copy-properties view.
        if (ViewState["SelectedUser"] == null)
        {
            hdfAddUserKey.Value = "";
        }
        else
        {
            hdfAddUserKey.Value = ViewState["SelectedUser"].ToString();
        }

        mtvRoot.SetActiveView(vueAddUser);
        SetPageTitle();
    }

    protected void btnVideo_Click(object sender, EventArgs e)
    {
    }

    protected void btnDel_Click(object sender, EventArgs e)
    {
        // Step "0" starts the delete flow with the choice of a note target. The users removed are
        // those in m_CheckedUsers.
        hdfDelUserKey.Value = this.ViewState["SelectedUser"].ToString();
        hdfDelStepId.Value = "0";

        InitTab_DelTransfer();
        SetTabStage_DelTransfer();
        mtvRoot.SetActiveView(vueDelUser);
        SetPageTitle();
    }

    protected void btnPwd_Click(object sender, EventArgs e)
    {
        // The key saved here is what InitTab_ChangePwd and btnPwdSave_Click read.
        hdfPwdUserKey.Value = this.ViewState["SelectedUser"].ToString();
        InitTab_ChangePwd();
        mtvRoot.SetActiveView(vuePassword);
        SetPageTitle();
    }

    protected void btnPref_Click(object sender, EventArgs e)
    {
        // Opens the preferences page for the selected user's key.
        Response.Redirect(Redirection.ApplicationPath(Request) + "/Content/UserPreferences.aspx?CID=user&KEY=" + this.ViewState["SelectedUser"].ToString());
    }


    protected void btnPwdset_Click(object sender, EventArgs e)
    {
    }

    protected void btnSearch_Click(object sender, EventArgs e)
    {
        Session["__UserSearchMode__"] = true;
        // The stored text has spaces, quotes, brackets, angle brackets, commas and tabs removed,
        // while this request filters on the box text as typed. For example, "Jo n's" filters on
        // "Jo n''s" after escaping but is stored as "Jons".
        Session["__UserSearchText__"] = txtSearch.Text.Replace(" ", "").Replace("'", "").Replace("\"", "").Replace("[", "").Replace("]", "").Replace("<", "").Replace(">", "").Replace(",", "").Replace("\t", "");
        gdvUsers.PageIndex = 0;
        LoadUserLists(true);
    }

    protected void btnSearchAll_Click(object sender, EventArgs e)
    {
        // Search mode is turned off before rebinding, so BindUsersGrid applies only the visibility
        // filter; the box and the stored text are cleared afterwards.
        Session["__UserSearchMode__"] = false;
        gdvUsers.PageIndex = 0;
        LoadUserLists(true);
        txtSearch.Text = "";
        Session["__UserSearchText__"] = "";
    }
    #endregion

    #region Change Password

    /// <summary>
    /// Shows the password rule from the configured complexity settings, then fills the form for the
    /// user in hdfPwdUserKey. Nothing is filled if that key is no longer in the table.
    /// </summary>
    private void InitTab_ChangePwd()
    {
        int pswdComplexity;
        int complexityMethod;
        string maDatabaseName = SessionVars.GetAddressBookWSName(Session);
        LoginManagerSQL.GetPasswordComplexityMessageCriteria(
                ValrariaSession.GetTokenManager((bool)Session["USE_NT_AUTHENTICATION"], System.Web.HttpContext.Current.Application),
                maDatabaseName, out pswdComplexity, out complexityMethod);

        // Complexity method 1 uses a message that takes only the complexity value; any other
        // method uses a message that takes both values.
        if (complexityMethod == 1)
        {
            lblPwdPasswordStrength.Text = String.Format(
                    m_StrResMgr.GetString(-1, "GEN_USER_PSWD_STRENGTH1", true), pswdComplexity);
        }
        else
        {
            lblPwdPasswordStrength.Text = String.Format(
                    m_StrResMgr.GetString(-1, "GEN_USER_PSWD_STRENGTH2", true), pswdComplexity, complexityMethod);
        }

        DataTable tblUsers = LoadUserListTable();

        // Get selected user from grid
        DataRow selUser = tblUsers.Rows.Find(hdfPwdUserKey.Value);
        if (selUser != null)
        {
            lblPwdUserId.Text = selUser["DATA0001"].ToString();
            txtPwdOldPwd.Text = "";
            txtPwdNewPwd.Text = txtPwdConfirmPwd.Text = "";
            lblErrMsgPwd.Text = "";
            // The old-password box is enabled only for the user's own account. Leaving it empty
            // for another user is one of the conditions for admin mode in btnPwdSave_Click.
            if (this.CurrentUser.Key != selUser["KEY"].ToString())
            {
                txtPwdOldPwd.Enabled = false;
                txtPwdOldPwd.BackColor = System.Drawing.Color.LightGray;
            }
            else
            {
                txtPwdOldPwd.Enabled = true;
                txtPwdOldPwd.BackColor = System.Drawing.Color.Empty;
            }
        }
    }

    protected void btnPwdSave_Click(object sender, EventArgs e)
    {
        bool redirect = false;
        string maDatabaseName = SessionVars.GetAddressBookWSName(Session);
        bool useNTAuth = (bool)Session["USE_NT_AUTHENTICATION"];
        TokenManager tokenManager = ValrariaSession.GetTokenManager(useNTAuth, System.Web.HttpContext.Current.Application);

        // Complexity is checked before any account work. On failure the message is shown, the view
        // stays open, and the password is not changed.
        if (!LoginManagerSQL.ValidatePassword(tokenManager, maDatabaseName, txtPwdNewPwd.Text))
        {
            lblErrMsgPwd.Text = String.Format(m_StrResMgr.GetString(-1, "MSG_PSWD_NOT_COMPLEX", true), new object[] { });
            return;
        }

        // The context pushed here is popped after the try/catch, so it is released both on success
        // and on a caught failure.
        IntPtr actCtx = ValrariaSession.PushActivationContext();
        try
        {
            UserAccess userAccess = CreateUserAccess();
            User user = userAccess.GetUser(hdfPwdUserKey.Value);
            User loggedInUser = (User)Session["loggedInUser"];
            // Admin mode needs all of: an empty old password, a target user other than oneself,
            // and the read, insert and modify rights. For example, an admin resetting another
            // user's password without typing an old one goes through ChangePasswordAsAdmin.
            bool isAdminMode = System.String.IsNullOrEmpty(txtPwdOldPwd.Text) &&
                      user.Key != loggedInUser.Key &&
                      loggedInUser.Rights.UserRead.Value && loggedInUser.Rights.UserInsert.Value && loggedInUser.Rights.UserModify.Value;
            string loggedInDbServer = userAccess.GetLoggedInDbServer();

            bool result = false;
            if (isAdminMode)
            {
                result = LoginManagerSQL.ChangePasswordAsAdmin(
                        tokenManager, maDatabaseName, loggedInDbServer, user.UserId.Value, txtPwdNewPwd.Text, true, useNTAuth);
            }
            else
            {
                result = LoginManagerSQL.ChangePassword(
                        tokenManager, maDatabaseName, user.UserId.Value, txtPwdOldPwd.Text, txtPwdNewPwd.Text, useNTAuth);
            }
            // A false result is turned into an exception so that the single catch below shows the
            // generic error.
            if (!result)
            {
                throw new MxUserChangePasswordException();
            }
            // After a successful change the user's recorded failed login attempts are cleared.
            Valraria.Authentication.LoginManager.DeleteFailureAttemptUserInfo(useNTAuth, maDatabaseName, user.UserId.Value);

            mtvRoot.SetActiveView(vueUsers);
            SetPageTitle();
            // Changing one's own password sends the browser back to the start page. The redirect
            // happens after the context is popped, because Response.Redirect ends the response.
            redirect = (user.UserId.Value == loggedInUser.UserId.Value);
        }
        catch (Exception ex)
        {
            lblErrMsgPwd.Text = m_StrResMgr.GetString(-1, "MSG_USER_PASSWORD_ERROR", true);
            redirect = false;
        }
        ValrariaSession.PopActivationContext(actCtx);

        if (redirect)
        {
            Response.Redirect("~/Default.aspx");
        }
    }

    protected void btnPwdCancel_Click(object sender, EventArgs e)
    {
        mtvRoot.SetActiveView(vueUsers);
        SetPageTitle();
    }
    #region ChangeServiceUserSettingValue
    protected void ChangeServiceUserPassword(string userIdSettingName, string passwordSettingName, string UserId, string newPassword)
    {
        GlobalAccess globalAccess = new GlobalAccess();
        string databaseName = ABMaster.GetCurrentSqlDatabaseName();
        try
        {
            if (globalAccess.GetMaConfigString("", databaseName, userIdSettingName).ToUpperInvariant() == UserId.ToUpperInvariant() &&
                !String.IsNullOrEmpty(globalAccess.GetMaConfigString("", databaseName, passwordSettingName)))
            {
                ABMaster.CreateConfigSettingAccess(LoginString).SetNotificationServiceCredentials(databaseName, passwordSettingName, Encryptor.Encrypt(newPassword, true));
            }
        }
        catch
        {
        }
    }
    #endregion
    #endregion

    #region Delete User

    /// <summary>
    /// Resets the delete view to its first step by showing the user and group list and hiding the
    /// case list.
    /// </summary>
    private void InitTab_DelTransfer()
    {
        ddlDelTransferCasesUserList.Visible = false;
        ddlDelTransferUserList.Visible = true;
    }

    private void SetTabStage_DelTransfer()
    {
        // The titles change only when the transfer list has a selected item; otherwise the labels
        // keep their previous texts.
        if (ddlDelTransferUserList.SelectedItem != null)
        {
            if (hdfDelStepId.Value == "0")
            {
                lblDelMainTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_TRANSFER_NOTE_TO_ANOTHER", true);
                lblDelSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_TRANSFER_NOTE", true);
            }
            else
            {
                lblDelMainTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_TRANSFER_CASE_TO_ANOTHER", true);
                lblDelSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_TRANSFER_CASE", true);
            }
        }
    }

    /// <summary>
    /// Two steps. At step "0" the chosen note target is stored and the case list is shown. At step
    /// "1" the chosen case target is stored, the checked users are deleted, and the checks and
    /// selection are cleared before returning to the list.
    /// </summary>
    protected void btnDelYes_Click(object sender, EventArgs e)
    {
        //delete user
        if (hdfDelStepId.Value == "0")
        {
            hdfDelStepId.Value = "1";
            hdfDelTransNotesTo.Value = ddlDelTransferUserList.SelectedItem.Value;
            ddlDelTransferUserList.Visible = false;
            ddlDelTransferCasesUserList.Visible = true;
            SetTabStage_DelTransfer();
        }
        else
        {
            hdfDelTransCasesTo.Value = ddlDelTransferCasesUserList.SelectedItem.Value;
            DeleteCheckedUsers(this.m_CheckedUsers);
            m_CheckedUsers = new StringCollection();
            this.ViewState["CheckedUsers"] = m_CheckedUsers;
            this.ViewState["SelectedUser"] = "";
            mtvRoot.SetActiveView(vueUsers);
            LoadUserLists(false);
            SetPageTitle();
        }
    }

    /// <summary>
    /// Takes the same two steps as btnDelYes_Click but stores an empty target at each step instead
    /// of the dropdown's selection.
    /// </summary>
    protected void btnDelNo_Click(object sender, EventArgs e)
    {
        if (hdfDelStepId.Value == "0")
        {
            hdfDelStepId.Value = "1";
            hdfDelTransNotesTo.Value = "";
            ddlDelTransferUserList.Visible = false;
            ddlDelTransferCasesUserList.Visible = true;
            SetTabStage_DelTransfer();
        }
        else
        {
            hdfDelTransCasesTo.Value = "";
            DeleteCheckedUsers(this.m_CheckedUsers);
            m_CheckedUsers = new StringCollection();
            this.ViewState["CheckedUsers"] = m_CheckedUsers;
            this.ViewState["SelectedUser"] = "";
            mtvRoot.SetActiveView(vueUsers);
            LoadUserLists(false);
            SetPageTitle();
        }
    }

    protected void btnDelCancel_Click(object sender, EventArgs e)
    {
        // The delete hidden fields keep their values here, and btnDel_Click resets the step the
        // next time Delete is pressed.
        mtvRoot.SetActiveView(vueUsers);
        SetPageTitle();
    }
    #region DeleteCheckedUsers
    /// <summary>
    /// Under a pushed activation context it deletes each user with the stored note and case
    /// targets, then deprovisions the login whose ID GetUserIdFromKey derives from the key. The
    /// lists are reloaded afterwards so the grid and dropdowns no longer show them.
    /// </summary>
    private void DeleteCheckedUsers(StringCollection checkedUsers)
    {
        //elevate token to access DB to read user
        IntPtr actCtx = ValrariaSession.PushActivationContext();
        UserAccess userAccess = CreateUserAccess();
        string loggedInDbServer = userAccess.GetLoggedInDbServer();
        string maDatabaseName = SessionVars.GetAddressBookWSName(Session);
        bool useNTAuth = (bool)Session["USE_NT_AUTHENTICATION"];
        TokenManager tokenManager = ValrariaSession.GetTokenManager(useNTAuth, System.Web.HttpContext.Current.Application);

        foreach (string userKey in checkedUsers)
        {
            userAccess.Delete(userKey, hdfDelTransNotesTo.Value, hdfDelTransCasesTo.Value);

            {
                string userId = Valraria.Data.User.GetUserIdFromKey(userKey);
                LoginManagerSQL.DeprovisionUser(tokenManager, maDatabaseName, loggedInDbServer, userId, useNTAuth);
            }
        }
        //Done with elevated priv
        ValrariaSession.PopActivationContext(actCtx);
        LoadUserLists(false);
    }
    #endregion
    #endregion

    #region Copy User Props

    #region InitTab_AddCopyProp
    /// <summary>
    /// In hosted cloud mode the UDF copy option is hidden. Calling the dropdown handler directly
    /// makes the checkboxes match the current selection without waiting for a change event.
    /// </summary>
    private void InitTab_AddCopyProp()
    {
        if (General.IsEnabledHostedCloudMode())
        {
            CopyUserUDFsPanel.Visible = false;
        }

        ddlAddCopyPropUsers_SelectedIndexChanged(ddlAddCopyPropUsers, EventArgs.Empty);
    }
    #endregion InitTab_AddCopyProp

    /// <summary>
    /// A real source enables all five checkboxes. The first move from none to a source checks them
    /// all, while later switches between sources keep the user's choices. Choosing none disables
    /// and clears them. For example, none to A checks all, unticking prefs and then switching to B
    /// keeps prefs unticked.
    /// </summary>
    protected void ddlAddCopyPropUsers_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (ddlAddCopyPropUsers.SelectedItem != null && ddlAddCopyPropUsers.SelectedItem.Value != "")
        {
            chkAddCopyBasicInfo.Enabled = chkAddCopyGroupTeams.Enabled = chkAddCopyPrefs.Enabled = chkAddCopyRights.Enabled = chkAddCopyUDFs.Enabled = true;

            if (this.ViewState["PreviousSelectedCopyFromUser"] == null || this.ViewState["PreviousSelectedCopyFromUser"].ToString() == "")
            {
                chkAddCopyBasicInfo.Checked = chkAddCopyGroupTeams.Checked = chkAddCopyPrefs.Checked = chkAddCopyRights.Checked = chkAddCopyUDFs.Checked = true;
            }
            this.ViewState["PreviousSelectedCopyFromUser"] = ddlAddCopyPropUsers.SelectedItem.Value;
        }
        else
        {
            chkAddCopyBasicInfo.Enabled = chkAddCopyGroupTeams.Enabled = chkAddCopyPrefs.Enabled = chkAddCopyRights.Enabled = chkAddCopyUDFs.Enabled = false;
            chkAddCopyBasicInfo.Checked = chkAddCopyGroupTeams.Checked = chkAddCopyPrefs.Checked = chkAddCopyRights.Checked = chkAddCopyUDFs.Checked = false;
            this.ViewState["PreviousSelectedCopyFromUser"] = "";
        }
    }

    protected void btnCopyPropOK_Click(object sender, EventArgs e)
    {
        //redirect with option
        string strCopySource = "";
        if (ddlAddCopyPropUsers.SelectedItem != null)
        {
            strCopySource = ddlAddCopyPropUsers.SelectedItem.Value;
        }
        // Bit 128 is always set, and each checked box adds its flag. For example, prefs and rights
        // give 128|1|4 = 133, and no boxes give 128. The key is empty when no source is selected.
        int AddCopyOption = 128;
        if (chkAddCopyPrefs.Checked == true)
            AddCopyOption |= 1;
        if (chkAddCopyGroupTeams.Checked == true)
            AddCopyOption |= 2;
        if (chkAddCopyRights.Checked == true)
            AddCopyOption |= 4;
        if (chkAddCopyUDFs.Checked == true)
            AddCopyOption |= 8;
        if (chkAddCopyBasicInfo.Checked == true)
            AddCopyOption |= 16;

        Response.Redirect(Redirection.ApplicationPath(Request) + "/Content/UserDetails.aspx" +
                "?CID=user" + "&Key=" + strCopySource + "&Flag=" + AddCopyOption.ToString());
    }

    protected void btnCopyPropCancel_Click(object sender, EventArgs e)
    {
        // Returns to the list without changing any state.
        mtvRoot.SetActiveView(vueUsers);
        SetPageTitle();
    }
    #endregion

    #region Reset Password
    protected void btnResetPwdYes_Click(object sender, EventArgs e)
    {
    }

    protected void btnResetPwdCancel_Click(object sender, EventArgs e)
    {
    }

    #endregion

    /// <summary>
    /// During asynchronous postbacks, a lost AbMaster session clears the pending error and raises
    /// SessionExpiredException in its place; other errors are left to proceed as they are.
    /// </summary>
    protected void ScriptManagerUsers_OnAsyncPostBackError(object sender, AsyncPostBackErrorEventArgs e)
    {
        if (ValrariaSession.AbMaster == null)
        {
            Server.ClearError();
            throw new SessionExpiredException();
        }
    }
}
}
