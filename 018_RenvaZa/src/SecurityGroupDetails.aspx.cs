/*
 * Drives an admin page for creating, viewing or modifying a security group, with its name, ID,
 * group rights and member users, plus an editor for one member's personal rights. On first load
 * Page_Load picks Add, Modify or View from the Key query string and the signed-in user's rights.
 * It also caches the full user table in Session, and stores the group's starting rights in Session
 * and its public/private allowances in ViewState as baselines for later comparison. Unsaved
 * membership lives only in the member grid: every membership action rebuilds a table from the
 * cached users, re-marks who is a member and rebinds both the non-member tree and the member grid.
 * saveUserGroupRights writes the group, its rights and the membership difference, and may adjust
 * individual users' public/private privileges. Adding members to a group with delete rights, or
 * newly granting delete rights, first requires typing a confirmation text.
 */
using System;
using RenvaZa.Content.Controls;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

using Valraria.Data;
using Valraria.Web.UI;
using RenvaZa;

namespace RenvaZa {
public partial class Content_SecurityGroupDetails : MaxAdminContentPage
{
    /// <summary>
    /// Result of CheckGroupUserPrivConflict; the two conflict values tell the save which way to
    /// rewrite a new member's public and private privileges.
    /// </summary>
    private enum ConflictCode { NoConflict, PublicAllowanceConflict, PrivateAllowanceConflict };

    /// <summary>
    /// Not kept by the page object between requests: Page_Load sets it on first load and restores
    /// it from ViewState["PageState"] on every postback.
    /// </summary>
    private PageState m_State;
    /// <summary>
    /// Every user from the user view, cached in Session so each postback can rebuild the membership
    /// table without querying again.
    /// </summary>
    private DataTable m_UsersTbl;
    /// <summary>
    /// Only read on first load, to decide between Modify and View; later code reads
    /// Session["loggedInUser"] directly, because saving can replace it.
    /// </summary>
    private Valraria.Data.User m_LoginUser;

    private StrResourceMgr m_StrResMgr;

    /// <summary>
    /// Fills every visible label, button and validator message from the string resource manager;
    /// only called on first load, since the controls keep their text in view state afterwards.
    /// </summary>
    private void SetInterfaceStrings() {
        this.SectionTitle.Text = this.m_StrResMgr.GetString(-1, "GEN_SECUREGROUP_SG", true);
        this.btnGrpInfoSave.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        this.btnGrpInfoCancel.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        lblTitleGroupAndId.Text = m_StrResMgr.GetString(-1, "GEN_SECUREGROUP_GRP_NAME_ID", true);
        lblName.Text = m_StrResMgr.GetString(-1, "GEN_SECUREGROUP_NAME", true);
        lblID.Text = m_StrResMgr.GetString(-1, "GEN_SECUREGROUP_ID", true);
        lblTitleRights.Text = m_StrResMgr.GetString(-1, "GEN_SECUREGROUP_ACCESS_SETTINGS", true);

        btnGrpMemSave.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        btnGrpMemCancel.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        lblAvailableUsers.Text = m_StrResMgr.GetString(-1, "GEN_SECUREGROUP_AVAILABLE_USER", true);
        lblMembers.Text = m_StrResMgr.GetString(-1, "GEN_SECUREGROUP_MEMBER", true);
        btnMemAdd.Text = m_StrResMgr.GetString(-1, "GEN_Add", true) + " >";
        btnMemAddAll.Text = m_StrResMgr.GetString(-1, "GEN_BTN_ADD_ALL", true) + " >>";
        btnMemRemove.Text = "< " + m_StrResMgr.GetString(-1, "GEN_BTN_REMOVE", true);
        btnMemRemoveAll.Text = "<< " + m_StrResMgr.GetString(-1, "GEN_BTN_REMOVE_ALL", true);
        btnMemAddFrom.Text = m_StrResMgr.GetString(-1, "GEN_BTN_ADD_FROM", true);
        btnMemRemoveFrom.Text = m_StrResMgr.GetString(-1, "GEN_BTN_REMOVE_FROM", true);

        this.btnUserRightModifySave.Text = m_StrResMgr.GetString(-1, "GEN_BTN_MODIFY", true);
        this.btnUserRightCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        lblTitleRightUser.Text = m_StrResMgr.GetString(-1, "GEN_SECUREGROUP_ACCESS_SETTING_FOR", true);

        btnMsgOK.Text = btnListOK.Text = m_StrResMgr.GetString(-1, "GEN_BTN_OK", true);
        btnListCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);

        rfvName.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_SECUREGROUP_REQUIRED_NAME", true);
        rfvID.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_SECUREGROUP_REQUIRED_ID", true);
        revID.ErrorMessage = m_StrResMgr.GetString(-1, "MSG_SECUREGROUP_INVALID_ID", true);

        gdvGroupMembers.Columns[1].HeaderText = m_StrResMgr.GetString(-1, "FLD_TEAM_Name", true);
        lblDelMsgGroup.Text = m_StrResMgr.GetString(-1, "GEN_GROUP_DEL_MSG", true);
        lblDelMsgGroupMember.Text = m_StrResMgr.GetString(-1, "GEN_TEAM_DEL_MSG", true);
        btnDelOKGroup.Text = m_StrResMgr.GetString(-1, "GEN_BTN_OK", true);
        btnDelOKGroupMember.Text = m_StrResMgr.GetString(-1, "GEN_BTN_OK", true);
    }

    /// <summary>
    /// The Group object created on first load is used only to cap the Name and ID text boxes at the
    /// lengths those fields allow.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e) {
        // When read access is denied the group view is hidden and the method returns before the
        // session values, titles or data are set up.
        if (SessionVars.IsUserGroupReadAccessDenied(Session)) {
            this.mtvGroup.Visible = false;
            return;
        }

        // The logged-in user and the string resource manager are read from Session on every
        // request, postbacks included, because event handlers use m_StrResMgr.
        m_LoginUser = (Valraria.Data.User)Session["loggedInUser"];
        this.m_StrResMgr = (StrResourceMgr)Session["StringResourceManager"];
        ((LeftPanelMenu)Master).SetTitle(m_StrResMgr.GetString(-1, "GEN_SECTION_TITLE_SECGRP", true));

        if (!this.IsPostBack) {
            this.SetInterfaceStrings();

            Valraria.Data.Group g = new Valraria.Data.Group();
            this.txtName.MaxLength = g.Name.MaximumCharacters;
            this.txtID.MaxLength = g.Id.MaximumCharacters;

            this.InitPageTabs();

            GroupAccess gpAccess = this.CreateGroupAccess();

            // Get key of selected group
            Valraria.Data.Group selectedGrp = null;
            // Only a key for a Group object whose group still exists gives Modify or View; a
            // missing, foreign or stale key leaves the hidden key empty and the page in AddNew.
            string groupKey = Request.QueryString["Key"];
            MxKey key = new MxKey(groupKey);
            if (key.IsForObject("Group")) {
                selectedGrp = gpAccess.GetGroup(groupKey);
                if (selectedGrp != null) {
                    this.hdfGroupKey.Value = groupKey;
                    // An existing group is editable only when the signed-in user has UserModify;
                    // otherwise the whole page becomes read-only.
                    if (m_LoginUser.Rights.UserModify.Value == true) {
                        m_State = PageState.Modify;
                    }
                    else {
                        m_State = PageState.View;
                    }
                }
                else {
                    m_State = PageState.AddNew;
                    this.hdfGroupKey.Value = "";
                }
            }
            else {
                this.hdfGroupKey.Value = "";
                m_State = PageState.AddNew;
            }

            ColumnSetupAccess csAccess = this.CreateColumnSetupAccess();
            // The user table is cached in Session under a page-specific name and reused by every
            // membership handler; blank display names are filled in first so no tree node or grid
            // row is empty.
            this.m_UsersTbl = csAccess.ReadUserView("", "", 0, "");
            UpdateEmptyDisplayNameForUserView(this.m_UsersTbl);

            Session["Content_SecurityGroupDetails_UserListTable"] = this.m_UsersTbl;

            // Stored so later postbacks keep the same mode, since m_State is not kept between
            // requests.
            ViewState["PageState"] = this.m_State;

            this.InitTab_General();
            this.InitTab_Member();

            if (selectedGrp != null) {
                // The rights are fetched by the hidden key set just above and bound into the group
                // rights control.
                RightList permissionList = gpAccess.GetGroupPermissionRights(hdfGroupKey.Value);
                RightList privilegeList = gpAccess.GetGroupPrivilegeRights(hdfGroupKey.Value);
                RightList userRoleList = gpAccess.GetGroupUserRoleRights(hdfGroupKey.Value);
                RightList printingList = gpAccess.GetGroupPrintingRights(hdfGroupKey.Value);
                
                SetPageData_General(selectedGrp, permissionList, privilegeList, userRoleList, printingList);


                // These baselines are what IsGroupHasDelRights and isNewDelGroupRightsAdded
                // compare against; they reflect the group as loaded, not any unsaved edits.
                Session["initialGroupPermissionRights"] = permissionList;
                Session["initialGroupPrivilegeRights"] = privilegeList;

                // Remembers the starting public and private allowances so the save can tell
                // whether either was switched Off.
                foreach (SecurityPrivilege item in privilegeList) {
                    if (item.RightCode == RightCodePrivileges.Private_Item) {
                        ViewState["__OldAllowPrivateEntriesVal"] = item.Access;
                    }
                    if (item.RightCode == RightCodePrivileges.Public_Item) {
                        ViewState["__OldAllowPublicEntriesVal"] = item.Access;
                    }
                }
                
            }
            else {
                this.SetPageData_General(null, null, null, null, null);
            }

            // Every user starts as a non-member, then the stored members are marked; for a new
            // group the hidden key is empty, and a null member list leaves everyone a non-member.
            DataTable grpMemberTbl = this.InitGroupMembersTable(this.m_UsersTbl);
            GroupMemberList memberList = gpAccess.GetGroupMemberList(hdfGroupKey.Value);
            this.SetGroupMembers(grpMemberTbl, memberList);
            this.BindUsersTree(grpMemberTbl);
            this.BindMemberGrid(grpMemberTbl);

            this.InitGroupAndTeamList();

            SetSectionSubTitle();
            // Attaches client-side onchange handlers to the name and ID boxes.
            txtName.Attributes["onchange"] = "txtNameOnChange();";
            txtID.Attributes["onchange"] = "txtIDOnChange();";
        }
        else {
            // Postback: restore the mode and the cached user table that the event handlers below
            // depend on.
            m_State = (PageState)ViewState["PageState"];
            m_UsersTbl = (DataTable)Session["Content_SecurityGroupDetails_UserListTable"];
        }
    }

    /// <summary>
    /// Builds the subtitle as "&lt;add or modify&gt; - &lt;current view&gt;", using the mode and
    /// whichever view is active in mtvRoot and mtvGroup.
    /// </summary>
    private void SetSectionSubTitle() {
        string subTitle1;
        string subTitle2;

        if (m_State == PageState.AddNew)
            subTitle1 = m_StrResMgr.GetString(-1, "GEN_SECUREGROUP_ADD_GRP", true);
        else
            subTitle1 = m_StrResMgr.GetString(-1, "GEN_SECUREGROUP_MODIFY_GRP", true);

        // mtvRoot view 0 is the group tabs, 1 the per-user rights editor, and 2 the group/team
        // picker, whose wording follows the Add/Remove command stored in hdfOprCommand.
        if (mtvRoot.ActiveViewIndex == 0) {
            if (mtvGroup.ActiveViewIndex == 0) {
                subTitle2 = m_StrResMgr.GetString(-1, "GEN_SECUREGROUP_GENERAL_INFO", true);
            }
            else {
                subTitle2 = m_StrResMgr.GetString(-1, "GEN_SECUREGROUP_GRP_MEMBER", true);
            }
        }
        else if (mtvRoot.ActiveViewIndex == 1) { //vueUserRigths
            subTitle2 = m_StrResMgr.GetString(-1, "GEN_SECUREGROUP_USER_ACCESS_SETTINGS", true);
        }
        else if (mtvRoot.ActiveViewIndex == 2) {
            // Add group or team to the member list
            if (hdfOprCommand.Value.ToUpper() == "ADD") {
                subTitle2 = m_StrResMgr.GetString(-1, "GEN_SECUREGROUP_ADD_MEMBER_FROM", true);
            }
            else {
                subTitle2 = m_StrResMgr.GetString(-1, "GEN_SECUREGROUP_REMOVE_MEMBER_FROM", true);
            }
        }
        else {
            // Any other root view, such as the message view, leaves the second part empty, so the
            // text ends in " - ".
            subTitle2 = "";
        }

        SectionSubTitle.Text = subTitle1 + " - " + subTitle2;
    }

    /// <summary>
    /// sets the empty DATA0002/SORT0002 with string from DATA0001
    /// does not matter for string sorting, they should already match if originally empty
    /// </summary>
    /// <param name="userTbl"></param>
    private void UpdateEmptyDisplayNameForUserView(DataTable userTbl) {
        // Because this table is then cached in Session, the filled-in names last for every later
        // postback.
        foreach (DataRow row in userTbl.Rows) {
            if (string.IsNullOrEmpty(row["DATA0002"].ToString()))
                row["DATA0002"] = row["SORT0002"] = row["DATA0001"];
        }
    }

    /// <summary>
    /// The tab ids "General" and "Members" are the strings pgtGroupTabs_TabClicked switches on,
    /// compared in upper case.
    /// </summary>
    private void InitPageTabs() {
        this.pgtGroupTabs.Tabs.Add("General", m_StrResMgr.GetString(-1, "GEN_TAB_GENERAL", true));
        this.pgtGroupTabs.Tabs.Add("Members", m_StrResMgr.GetString(-1, "GEN_TEAM_Members", true));
    }


    /// <summary>
    /// Opening a tab also hides and clears that tab's delete-confirmation panel, so a prompt left
    /// over from earlier is not shown again.
    /// </summary>
    protected void pgtGroupTabs_TabClicked(object sender, Controls_PageTabs.Tab e) {
        switch (e.Id.ToUpper()) {
            case "GENERAL":
                this.mtvGroup.SetActiveView(this.vueGroupInfo);
                panDelRightsGroup.Visible = false;
                txtDelRightsGroup.Text = "";
                break;

            case "MEMBERS":
                this.mtvGroup.SetActiveView(this.vueGroupMember);
                panDelRightsGroupMember.Visible = false;
                txtDelRightsGroupMember.Text = "";
                break;
        }
        SetSectionSubTitle();
    }

    #region Tab: General
    /// <summary>
    /// In View the info panel and save button are disabled and the rights control is set read-only;
    /// otherwise the ID is editable only for a new group, because saving an existing group updates
    /// only its Name.
    /// </summary>
    private void InitTab_General() {
        if (this.m_State == PageState.View) { //View Group Profile
            this.panViewGroupInfo.Enabled = this.btnGrpInfoSave.Enabled = false;
            this.ucGroupRights.PageState = PageState.View;
        }
        else {
            this.panViewGroupInfo.Enabled = btnGrpInfoSave.Enabled = true;
            if (m_State == PageState.AddNew)
                this.txtID.Enabled = true;
            else
                this.txtID.Enabled = false;
        }
    }

    /// <summary>
    /// Both branches bind the rights control; for a new group the four lists are null.
    /// </summary>
    private void SetPageData_General(Valraria.Data.Group group, RightList permissionList, RightList privilegeList, RightList userRoleList, RightList printingList) {
        if (group != null) {
            this.hdfGroupKey.Value = group.Key;
            this.txtName.Text = group.Name.Value;
            this.txtID.Text = group.Id.Value;
            this.ucGroupRights.BindData(permissionList, privilegeList, userRoleList, printingList);
        }
        else {
            this.hdfGroupKey.Value = "";
            this.txtName.Text = "";
            this.txtID.Text = "";
            this.ucGroupRights.BindData(permissionList, privilegeList, userRoleList, printingList);
        }
    }
    #endregion
    #region Tab: Members
    /// <summary>
    /// Disables the member editing controls and the user tree in View mode.
    /// </summary>
    private void InitTab_Member() {
        if (this.m_State == PageState.View) {
            this.btnGrpMemSave.Enabled = this.panViewGroupMember.Enabled = this.ucUserTree.Enabled = false;
        }
        else {
            this.btnGrpMemSave.Enabled = this.panViewGroupMember.Enabled = this.ucUserTree.Enabled = true;
        }
    }

    /// <summary>
    /// Finds the grid row whose link raised the click and reads that row's hidden user key; if no
    /// row matches, the key stays null.
    /// </summary>
    protected void lnbMemberName_Click(object sender, EventArgs e) {
        string userKey = null;
        string userName = null;
        foreach (GridViewRow row in this.gdvGroupMembers.Rows) {
            if (row.FindControl("lnbMemberName") == sender) { //got the control
                userKey = ((HiddenField)row.FindControl("hdfMemberUserKey")).Value;
                userName = ((LinkButton)sender).Text;
                break;
            }
        }

        this.InitUserRightPage(userKey, userName);
        this.mtvRoot.SetActiveView(this.vueUsrRights);
        this.SetSectionSubTitle();
    }

    protected void ucUserTree_UserNodeClicked(object sender, TreeNodeEventArgs e) {
        this.InitUserRightPage(e.Node.Value, e.Node.Text);
        this.mtvRoot.SetActiveView(this.vueUsrRights);
        this.SetSectionSubTitle();
    }

    /// <summary>
    /// Reads the rights kept in Session at first load, not the current edits, and reports true when
    /// any permission has Delete On or the delete-bypass privilege is On.
    /// </summary>
    protected bool IsGroupHasDelRights() {
        RightList permissionlist = (RightList)Session["initialGroupPermissionRights"];
        RightList privilegelist = (RightList)Session["initialGroupPrivilegeRights"];
        if (permissionlist != null) {
            foreach (SecurityPermissions item in permissionlist) {
                if (item.Delete == RightValues.On)
                    return true;
            }
            foreach (SecurityPrivilege item in privilegelist) {
                if (item.RightCode == RightCodePrivileges.Bypass_Data_Access_for_Deleting_Items && item.Access == RightValues.On)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Second step of the add-member confirmation: the typed text must equal the resource text
    /// exactly, case included, before the action saved in ViewState["btnMemAdd"] is replayed.
    /// </summary>
    protected void btnDelOKGroupMember_Click(object sender, EventArgs e) {
        if (string.Compare(txtDelRightsGroupMember.Text, m_StrResMgr.GetString(-1, "GEN_USER_DEL_TEXT", true), false) == 0) {
            if (ViewState["btnMemAdd"].ToString() == "Add") {
                SaveMemAdd();
            }
            else if (ViewState["btnMemAdd"].ToString() == "AddAll") {
                SaveMemAddAll();
            }
        }
        else {
            // On a mismatch the panel stays open with an error message; the box is cleared in both
            // cases.
            lblDelMsgGroupMember.Text = m_StrResMgr.GetString(-1, "GEN_USER_DEL_ERROR", true);
            txtDelRightsGroupMember.Focus();
        }

        txtDelRightsGroupMember.Text = "";
    }

    /// <summary>
    /// Members become the grid's current members plus the users checked in the tree; nothing is
    /// written to the database until the group is saved.
    /// </summary>
    protected void SaveMemAdd() {
        StringCollection checkList = ucUserTree.GetCheckedUsers();
        StringCollection memberList, checkedKeys;
        GetMemberGridItems(out memberList, out checkedKeys);

        DataTable grpMemberTbl = this.InitGroupMembersTable(this.m_UsersTbl);
        this.SetGroupMembers(grpMemberTbl, memberList);
        this.SetGroupMembers(grpMemberTbl, checkList);

        this.BindMemberGrid(grpMemberTbl);
        this.BindUsersTree(grpMemberTbl);

        // Rebinding clears the grid's checkboxes, so the boxes ticked before this action are set
        // again.
        RestoreMemberGridCheckedItems(checkedKeys);

        panDelRightsGroupMember.Visible = false;
    }

    /// <summary>
    /// Marks every cached user as a member; only the grid's checked keys are carried over, so the
    /// ticks survive the rebind.
    /// </summary>
    protected void SaveMemAddAll() {
        StringCollection memberList, checkedKeys;
        GetMemberGridItems(out memberList, out checkedKeys);

        DataTable grpMemberTbl = this.InitGroupMembersTable(this.m_UsersTbl);
        this.SetGroupMembers(grpMemberTbl, false);

        this.BindMemberGrid(grpMemberTbl);
        this.BindUsersTree(grpMemberTbl);
        RestoreMemberGridCheckedItems(checkedKeys);
        panDelRightsGroupMember.Visible = false;
    }

    /// <summary>
    /// With at least one user checked and delete rights on the group, the add waits for typed
    /// confirmation; the action name "Add" is kept in ViewState for btnDelOKGroupMember_Click. With
    /// nothing checked the panel is just hidden.
    /// </summary>
    protected void btnMemAdd_Click(object sender, EventArgs e) {
        StringCollection checkList = this.ucUserTree.GetCheckedUsers();

        lblDelMsgGroupMember.Text = m_StrResMgr.GetString(-1, "GEN_TEAM_DEL_MSG", true);

        if (checkList.Count > 0) {
            if (IsGroupHasDelRights()) {
                panDelRightsGroupMember.Visible = true;
                txtDelRightsGroupMember.Focus();
                // Limits the confirmation box to the length of the expected text.
                txtDelRightsGroupMember.MaxLength = m_StrResMgr.GetString(-1, "GEN_USER_DEL_TEXT", true).Length;
                ViewState["btnMemAdd"] = "Add";
            }
            else {
                SaveMemAdd();
            }
        }
        else {
            panDelRightsGroupMember.Visible = false;
        }
    }

    /// <summary>
    /// Same confirmation path as btnMemAdd_Click, but it needs no checked users and saves the
    /// action as "AddAll".
    /// </summary>
    protected void btnMemAddAll_Click(object sender, EventArgs e) {
        lblDelMsgGroupMember.Text = m_StrResMgr.GetString(-1, "GEN_TEAM_DEL_MSG", true);

        if (IsGroupHasDelRights()) {
            panDelRightsGroupMember.Visible = true;
            txtDelRightsGroupMember.Focus();
            txtDelRightsGroupMember.MaxLength = m_StrResMgr.GetString(-1, "GEN_USER_DEL_TEXT", true).Length;
            ViewState["btnMemAdd"] = "AddAll";
        }
        else {
            SaveMemAddAll();
        }
    }

    /// <summary>
    /// Keeps every grid member except the checked ones. For example, members {A,B,C} with B ticked
    /// leave {A,C}, and B moves back into the tree.
    /// </summary>
    protected void btnMemRemove_Click(object sender, EventArgs e) {
        StringCollection memberList, checkedKeys;
        GetMemberGridItems(out memberList, out checkedKeys);
        foreach (string key in checkedKeys) {
            memberList.Remove(key);
        }

        DataTable grpMemberTbl = this.InitGroupMembersTable(this.m_UsersTbl);
        this.SetGroupMembers(grpMemberTbl, memberList);
        this.BindMemberGrid(grpMemberTbl);
        this.BindUsersTree(grpMemberTbl);
    }

    /// <summary>
    /// Marks every user as a non-member, so the whole cached user list moves back into the tree.
    /// </summary>
    protected void btnMemRemoveAll_Click(object sender, EventArgs e) {
        DataTable grpMemberTbl = this.InitGroupMembersTable(this.m_UsersTbl);
        this.SetGroupMembers(grpMemberTbl, true);

        this.BindMemberGrid(grpMemberTbl);
        this.BindUsersTree(grpMemberTbl);
    }

    /// <summary>
    /// Opens the group/team picker in Add mode; btnListOK_Click and SetSectionSubTitle both read
    /// hdfOprCommand.
    /// </summary>
    protected void btnMemAddFrom_Click(object sender, EventArgs e) {
        this.ucGroupTeamList.ClearAll();
        this.mtvRoot.SetActiveView(this.vueTeamAndGroupList);
        this.hdfOprCommand.Value = "Add";
        SetSectionSubTitle();
    }

    protected void btnMemRemoveFrom_Click(object sender, EventArgs e) {
        this.ucGroupTeamList.ClearAll();
        this.mtvRoot.SetActiveView(this.vueTeamAndGroupList);
        this.hdfOprCommand.Value = "Remove";
        SetSectionSubTitle();
    }

    /// <summary>
    /// Rebuilds the grid with its current members, changes the sort and re-ticks the checked rows.
    /// </summary>
    protected void gdvGroupMembers_OnSorting(object sender, GridViewSortEventArgs e) {
        StringCollection memberList, checkedKeys;
        // GetMemberGridItems fills its first out argument with every row's key and its second with
        // the ticked keys, so here checkedKeys holds all members and memberList the ticked rows.
        GetMemberGridItems(out checkedKeys, out memberList);
        DataTable grpMemberTbl = this.InitGroupMembersTable(this.m_UsersTbl);
        this.SetGroupMembers(grpMemberTbl, checkedKeys);

        // A new column keeps the existing direction, and the same column flips it. For example,
        // DisplayName ASC clicked on DisplayName becomes DESC, and then clicking Department gives
        // Department DESC.
        if (ViewState["SortField"].ToString() != e.SortExpression)
            ViewState["SortField"] = e.SortExpression;
        else
            ViewState["SortDirection"] = ViewState["SortDirection"].ToString() == "ASC" ? "DESC" : "ASC";

        this.BindMemberGrid(grpMemberTbl);
        RestoreMemberGridCheckedItems(memberList);
    }

    /// <summary>
    /// UserKey is the primary key so Rows.Find can look members up by key; a repeated key would
    /// make Rows.Add throw.
    /// </summary>
    private DataTable CreateGroupMembersTable() {
        DataTable tbl = new DataTable();
        tbl.Columns.Add("UserKey", typeof(string));
        tbl.Columns.Add("DisplayName", typeof(string));
        tbl.Columns.Add("Department", typeof(string));
        tbl.Columns.Add("IsMember", typeof(bool));
        tbl.PrimaryKey = new DataColumn[] { tbl.Columns["UserKey"] };
        return tbl;
    }

    private DataTable InitGroupMembersTable(DataTable usersTbl) {
        DataTable grpMemberTbl = this.CreateGroupMembersTable();

        // Populate all users to the group member table first
        foreach (DataRow row in usersTbl.Rows) {
            DataRow newRow = grpMemberTbl.NewRow();
            newRow["UserKey"] = row["Key"];
            // Display name and department are HTML-encoded before binding, since the tree and grid
            // show them as markup.
            newRow["DisplayName"] = Server.HtmlEncode(row["DATA0002"].ToString()); //HtmlEncode the text
            newRow["Department"] = Server.HtmlEncode(row["DATA0005"].ToString()); //HtmlEncode the text
            newRow["IsMember"] = false;
            grpMemberTbl.Rows.Add(newRow);
        }
        return grpMemberTbl;
    }

    /// <summary>
    /// Marks the stored members; keys missing from the cached user table are skipped, and a null
    /// list changes nothing.
    /// </summary>
    private void SetGroupMembers(DataTable grpMemberTbl, GroupMemberList memberList) {
        if (memberList == null)
            return;

        // Mark the row as member
        foreach (GroupMember item in memberList) {
            DataRow row = grpMemberTbl.Rows.Find(item.User);
            if (row != null)
                row["IsMember"] = true;
        }
    }

    private void SetGroupMembers(DataTable grpMemberTbl, StringCollection memberUserKeys) {
        SetGroupMembers(grpMemberTbl, memberUserKeys, false);
    }

    /// <summary>
    /// With remove false it marks the listed keys as members, and with true it unmarks them;
    /// unknown keys are ignored.
    /// </summary>
    private void SetGroupMembers(DataTable grpMemberTbl, StringCollection memberUserKeys, bool remove) {
        // Mark the row as member
        foreach (string key in memberUserKeys) {
            DataRow row = grpMemberTbl.Rows.Find(key);
            if (row != null) {
                if (remove)
                    row["IsMember"] = false;
                else
                    row["IsMember"] = true;
            }
        }
    }

    /// <summary>
    /// Sets IsMember on every row: false when removeAll is true, true otherwise.
    /// </summary>
    private void SetGroupMembers(DataTable grpMemberTbl, bool removeAll) {
        foreach (DataRow row in grpMemberTbl.Rows) {
            if (removeAll)
                row["IsMember"] = false;
            else
                row["IsMember"] = true;
        }
    }

    /// <summary>
    /// The tree lists only non-members, grouped by department and then sorted by name.
    /// </summary>
    private void BindUsersTree(DataTable grpMemberTbl) {
        DataView view = new DataView(grpMemberTbl);
        view.RowFilter = "IsMember=false";
        view.Sort = "Department ASC, DisplayName";

        this.ucUserTree.BindData(view);
    }

    /// <summary>
    /// Shows only members, sorted by the field and direction kept in ViewState; the first bind sets
    /// DisplayName ASC.
    /// </summary>
    private void BindMemberGrid(DataTable grpMemberTbl) {
        DataView view = new DataView(grpMemberTbl);
        if (ViewState["SortField"] == null)
            ViewState["SortField"] = "DisplayName";
        if (ViewState["SortDirection"] == null)
            ViewState["SortDirection"] = "ASC";

        view.RowFilter = "IsMember=true";
        view.Sort = ViewState["SortField"] + " " + ViewState["SortDirection"];

        this.gdvGroupMembers.DataSource = view;
        this.gdvGroupMembers.DataBind();
    }

    /// <summary>
    /// Reads the grid's current rows, which are the page's only record of unsaved membership,
    /// returning all member keys and separately the keys whose checkbox is ticked.
    /// </summary>
    private void GetMemberGridItems(out StringCollection userKeys, out StringCollection checkedKeys) {
        checkedKeys = new StringCollection();
        userKeys = new StringCollection();

        foreach (GridViewRow row in this.gdvGroupMembers.Rows) {
            if (((CheckBox)row.FindControl("chkGrpMember")).Checked) {
                checkedKeys.Add(((HiddenField)row.FindControl("hdfMemberUserKey")).Value);
            }
            userKeys.Add(((HiddenField)row.FindControl("hdfMemberUserKey")).Value);
        }
    }

    /// <summary>
    /// Ticks the checkbox of each grid row whose key appears in the given list.
    /// </summary>
    private void RestoreMemberGridCheckedItems(StringCollection checkedUserKeys) {
        foreach (GridViewRow row in this.gdvGroupMembers.Rows) {
            string userKey = ((HiddenField)row.FindControl("hdfMemberUserKey")).Value;
            foreach (string tmpKey in checkedUserKeys) {
                if (userKey == tmpKey) {
                    ((CheckBox)row.FindControl("chkGrpMember")).Checked = true;
                    break;
                }
            }
        }
    }
    #region Add/Remove Member From Group/Team
    /// <summary>
    /// Starts from the grid's current members, then adds or removes the union of the users in every
    /// selected group and team.
    /// </summary>
    protected void btnListOK_Click(object sender, EventArgs e) {
        StringCollection memberList, checkedKeys;
        GetMemberGridItems(out memberList, out checkedKeys);
        DataTable grpMemberTbl = this.InitGroupMembersTable(this.m_UsersTbl);
        this.SetGroupMembers(grpMemberTbl, memberList);

        StringCollection groupAndTeamKeyList = new StringCollection();

        StringCollection selGrpKeys, selTeamKeys;
        ucGroupTeamList.GetSelectedGroupsAndTeams(out selGrpKeys, out selTeamKeys);
        GroupAccess gpAccess = this.CreateGroupAccess();
        // Repeated users across the selected groups and teams are kept once in the combined list.
        foreach (string grpKey in selGrpKeys) {
            GroupMemberList grpMemberList = gpAccess.GetGroupMemberList(grpKey);
            foreach (GroupMember item in grpMemberList) {
                if (!groupAndTeamKeyList.Contains(item.User)) {
                    groupAndTeamKeyList.Add(item.User);
                }
            }
        }

        TeamAccess teamAccess = this.CreateTeamAccess();
        foreach (string teamKey in selTeamKeys) {
            TeamMemberList teamMemberList = teamAccess.GetTeamMemberList(teamKey);
            foreach (TeamMember item in teamMemberList) {
                if (!groupAndTeamKeyList.Contains(item.User)) {
                    groupAndTeamKeyList.Add(item.User);
                }
            }
        }

        // hdfOprCommand was set by btnMemAddFrom_Click or btnMemRemoveFrom_Click and is compared
        // case-insensitively; anything other than Add removes.
        if (hdfOprCommand.Value.ToUpper() == "Add".ToUpper()) {
            this.SetGroupMembers(grpMemberTbl, groupAndTeamKeyList);
        }
        else {
            this.SetGroupMembers(grpMemberTbl, groupAndTeamKeyList, true);
        }
        this.BindUsersTree(grpMemberTbl);
        this.BindMemberGrid(grpMemberTbl);

        // Returns to the group views; the changes stay unsaved until the group is saved.
        this.mtvRoot.SetActiveView(this.vueGroup);
        SetSectionSubTitle();
    }


    protected void btnListCancel_Click(object sender, EventArgs e) {
        this.mtvRoot.SetActiveView(this.vueGroup);
        SetSectionSubTitle();
    }

    /// <summary>
    /// Loads the teams and system groups offered by the picker.
    /// </summary>
    private void InitGroupAndTeamList() {
        TeamAccess teamAccess = this.CreateTeamAccess();
        GroupAccess grpAccess = this.CreateGroupAccess();

        this.ucGroupTeamList.Teams = teamAccess.ReadList();
        this.ucGroupTeamList.Groups = grpAccess.GetSystemGroupList();
    }
    #endregion
    #endregion
    #region User Rights Maintainence Code
    /// <summary>
    /// One button toggles the per-user editor: from View it switches to Modify and loads the user's
    /// four separate right lists for editing; from Modify it saves them and returns to View showing
    /// the compound rights.
    /// </summary>
    protected void btnUserRightModifySave_Click(object sender, EventArgs e) {
        PageState state = this.ucUserRights.PageState;

        if (state == PageState.View) {
            SetPageState_UserRights(PageState.Modify);

            UserAccess userAccess = this.CreateUserAccess();
            RightList permissionRights, privilegeRights, userRoleRights, printingRights;
            permissionRights = userAccess.GetUserPermissionRights(hdfUserKeyOfRights.Value);
            privilegeRights = userAccess.GetUserPrivilegeRights(hdfUserKeyOfRights.Value);
            userRoleRights = userAccess.GetUserUserRoleRights(hdfUserKeyOfRights.Value);
            printingRights = userAccess.GetUserPrintingRights(hdfUserKeyOfRights.Value);
            this.ucUserRights.BindData(permissionRights, privilegeRights, userRoleRights, printingRights);
            SetSectionSubTitle();
        }
        else {
            // The mode returns to View before the update, so a failed update still shows the
            // View-mode button text, with the error in the validator.
            SetPageState_UserRights(PageState.View);

            UserAccess userAccess = this.CreateUserAccess();
            RightList secRightList = this.ucUserRights.GetSecurityRightList();
            try {
                userAccess.UpdateUserRights(hdfUserKeyOfRights.Value, secRightList);

                User user = userAccess.GetUser(hdfUserKeyOfRights.Value);
                if (user != null) {
                    RightList compoundRightList = user.Rights.ToCompoundRightList();
                    this.ucUserRights.BindData(compoundRightList);
                }

                // When the edited user is the signed-in user, the session copy is replaced so
                // their new rights apply to later requests.
                if (user.Key == ((Valraria.Data.User)Session["loggedInUser"]).Key) {
                    Session["loggedInUser"] = user;
                }

                SetSectionSubTitle();
            }
            catch (Exception ex) {
                this.vcmUserRights.IsValid = false;
                this.vcmUserRights.ErrorMessage = ex.Message;
            }
        }
    }

    /// <summary>
    /// In View it goes back to the group; in Modify it discards the edits by rebinding the stored
    /// rights and returns to View.
    /// </summary>
    protected void btnUserRightCancel_Click(object sender, EventArgs e) {
        if (this.ucUserRights.PageState == PageState.View) {
            this.mtvRoot.SetActiveView(this.vueGroup);
        }
        else {
            UserAccess userAccess = this.CreateUserAccess();
            User user = userAccess.GetUser(hdfUserKeyOfRights.Value);
            if (user != null) {
                RightList compoundRightList = user.Rights.ToCompoundRightList();
                this.ucUserRights.BindData(compoundRightList);
            }

            SetPageState_UserRights(PageState.View);
        }

        SetSectionSubTitle();
    }

    /// <summary>
    /// Always opens the user rights editor read-only, remembering the user key in a hidden field
    /// for the save and cancel handlers.
    /// </summary>
    private void InitUserRightPage(string userKey, string userName) {
        SetPageState_UserRights(PageState.View);
        this.hdfUserKeyOfRights.Value = userKey;
        this.lblUserNameOfRights.Text = userName;

        UserAccess userAccess = this.CreateUserAccess();
        User user = userAccess.GetUser(hdfUserKeyOfRights.Value);
        if (user != null) {
            RightList compoundRightList = user.Rights.ToCompoundRightList();
            this.ucUserRights.BindData(compoundRightList);
        }
    }

    /// <summary>
    /// Sets the editor's mode and relabels the shared button as Modify in View mode and Save in
    /// editing mode.
    /// </summary>
    private void SetPageState_UserRights(PageState state) {
        ucUserRights.PageState = state;

        if (state == PageState.View) {
            this.btnUserRightModifySave.Text = m_StrResMgr.GetString(-1, "GEN_BTN_MODIFY", true);
        }
        else {
            this.btnUserRightModifySave.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        }
    }
    #endregion

    /// <summary>
    /// True only when a delete right goes from not On to On compared with the Session baseline;
    /// removing a delete right never triggers the prompt.
    /// </summary>
    protected bool isNewDelGroupRightsAdded() {
        RightList origPermissionList = (RightList)Session["initialGroupPermissionRights"];
        RightList origprivilegeList = (RightList)Session["initialGroupPrivilegeRights"];

        RightList newPermissionList = ucGroupRights.GetSecurityPermissionList();
        RightList newPrivilegeList = ucGroupRights.GetSecurityPrivilegeList();
        
        for (int i = 0; i < origPermissionList.Count; i++) {
            SecurityPermissions orgPermission = (SecurityPermissions)origPermissionList[i];
            for (int j = 0; j < newPermissionList.Count; j++) {
                // Permissions are paired by Key, not by position, so differences in list order do
                // not matter.
                if (newPermissionList[j].Key == orgPermission.Key) { //just to make sure we are comparing the right ones
                    SecurityPermissions newPermission = (SecurityPermissions)newPermissionList[j];
                    if (orgPermission.Delete != RightValues.On && newPermission.Delete == RightValues.On) {
                        return true;
                    }
                }
            }

        }

        // Only the delete-bypass privilege is checked; its new value is looked up by the same key
        // in the control's privilege list.
        for (int j = 0; j < origprivilegeList.Count; j++) {
            SecurityPrivilege origPrivilege = (SecurityPrivilege)origprivilegeList[j];
            if (origPrivilege.RightCode == RightCodePrivileges.Bypass_Data_Access_for_Deleting_Items) {
                if ((origPrivilege.Access != RightValues.On && ((SecurityPrivilege)newPrivilegeList[origprivilegeList[j].Key]).Access == RightValues.On))
                    return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Confirms newly granted delete rights: the typed text must match the resource text exactly,
    /// case included, before the save runs.
    /// </summary>
    protected void btnDelOKGroup_Click(object sender, EventArgs e) {
        if (string.Compare(txtDelRightsGroup.Text, m_StrResMgr.GetString(-1, "GEN_USER_DEL_TEXT", true), false) == 0) { //they are the same, rights
            this.saveUserGroupRights();
        }
        else {
            lblDelMsgGroup.Text = m_StrResMgr.GetString(-1, "GEN_USER_DEL_ERROR", true);
            txtDelRightsGroup.Focus();
        }

        txtDelRightsGroup.Text = "";
    }

    /// <summary>
    /// Only Modify asks for confirmation, and only when delete rights are newly granted; a new
    /// group is saved directly.
    /// </summary>
    protected void btnGroupSave_Click(object sender, EventArgs e) {
        if (m_State == PageState.Modify) {
            if (isNewDelGroupRightsAdded()) {
                panDelRightsGroup.Visible = true;
                txtDelRightsGroup.Focus();
                txtDelRightsGroup.MaxLength = m_StrResMgr.GetString(-1, "GEN_USER_DEL_TEXT", true).Length;
                return;
            }
        }
        this.saveUserGroupRights();

    }

    /// <summary>
    /// Runs in stages: insert or update the group, write its rights, then apply the member changes.
    /// Each stage runs only if the previous one succeeded, and the first error message is shown on
    /// the General tab.
    /// </summary>
    protected void saveUserGroupRights() {
        GroupAccess gpAccess = this.CreateGroupAccess();
        Valraria.Data.Group group = null;
        string errMsg = "";
        bool opSuccessful = true;

        #region Insert Group Account
        if (m_State == PageState.AddNew) {
            // checking input validity before inserting
            Match m = System.Text.RegularExpressions.Regex.Match(txtID.Text, @"[A-Za-z][$#_A-Za-z0-9]*");

            // The empty-field checks come before the ID format check, so a blank field reports the
            // missing field first.
            if (txtName.Text.Trim().Length == 0 && txtID.Text.Trim().Length != 0) {
                opSuccessful = false;
                errMsg = m_StrResMgr.GetString(-1, "MSG_SECUREGROUP_REQUIRED_NAME", true);
            }
            else if (txtName.Text.Trim().Length != 0 && txtID.Text.Trim().Length == 0) {
                opSuccessful = false;
                errMsg = m_StrResMgr.GetString(-1, "MSG_SECUREGROUP_REQUIRED_ID", true);
            }
            else if (txtName.Text.Trim().Length == 0 && txtID.Text.Trim().Length == 0) {
                opSuccessful = false;
                errMsg = string.Format(StrResMgr.GetString(-1, "MSG_REQUEST_FIELDS", true), StrResMgr.GetString(-1, "GEN_GRP_NAME", true), StrResMgr.GetString(-1, "GEN_GRP_ID", true));
            }
            else if (!m.Success || m.Index != 0 || m.Length != txtID.Text.Length) {
                // Regex.Match finds the first match anywhere, so the index and length checks
                // require the whole ID to match. For example, "9ab" matches "ab" at index 1 and
                // "a-b" matches only "a", so both are rejected.
                opSuccessful = false;
                errMsg = "The new group ID is invalid. A valid group ID must start with an alphabetical character and include only alphabetical characters, numbers, or the '#', '$', or '_' character.";
            }
            else {
                // Names and IDs are compared without regard to case against every existing group;
                // when both clash, the duplicate-name message is shown.
                bool dupName = false;
                bool dupId = false;
                GroupList grpList = gpAccess.ReadList();
                foreach (Valraria.Data.Group item in grpList) {
                    if (item.Name.Value.ToLowerInvariant() == txtName.Text.ToLowerInvariant()) {
                        dupName = true;
                    }
                    if (item.Id.Value.ToLowerInvariant() == txtID.Text.ToLowerInvariant()) {
                        dupId = true;
                    }
                }

                if (dupId | dupName) {
                    errMsg = m_StrResMgr.GetString(-1, dupName ? "MSG_SECUREGROUP_DUPLICATE_NAME" : "MSG_SECUREGROUP_DUPLICATE_ID", true);
                    opSuccessful = false;
                }
                else {
                    group = new Valraria.Data.Group();
                    group.Id.Value = txtID.Text;
                    group.Name.Value = txtName.Text;

                    try {
                        gpAccess.Insert(group);
                    }
                    catch (Exception ex) {
                        errMsg = ex.Message;
                        opSuccessful = false;
                    }
                }
            }
        }
        #endregion
        #region Update group profile
        else {
            // Existing groups are reloaded by the hidden key and only their Name changes; the ID
            // was fixed when the group was inserted.
            group = gpAccess.GetGroup(hdfGroupKey.Value);
            if (group == null) {
                opSuccessful = false;
                errMsg = m_StrResMgr.GetString(-1, "GEN_SECUREGROUP_INTERNAL_ERR", true);
            }
            else {
                group.Name.Value = this.txtName.Text;
                try {
                    gpAccess.Update(group);
                }
                catch (Exception ex) {
                    errMsg = ex.Message;
                    opSuccessful = false;
                }
            }
        }
        #endregion

        // Flags that decide whether a member's public/private privileges get rewritten and whether
        // the message view is shown instead of redirecting.
        bool usersGettingPublicAndPrivateAllowedRemoved = false;
        bool allowPublicEntriesOff = false;
        bool allowPrivateEntriesOff = false;
        bool turnOffPublicAllowance = false;
        bool turnOffPrivateAllowance = false;

        #region update group user role rights
        if (opSuccessful) {
            // Update / Create group user role rights
            RightList rightList = this.ucGroupRights.GetSecurityRightList();
            // The allowances are read from the control's current privilege list, so they reflect
            // the values about to be saved.
            RightValues privateAllowance = 0;
            RightValues publicAllowance = 0;

            foreach (SecurityPrivilege item in ucGroupRights.GetSecurityPrivilegeList()) {
                if (item.RightCode == RightCodePrivileges.Public_Item) {
                    publicAllowance = item.Access;
                }
                if (item.RightCode == RightCodePrivileges.Private_Item) {
                    privateAllowance = item.Access;
                }
            }

            try {
                // A new group gets rights created, while an existing group's rights are updated.
                if (m_State == PageState.AddNew)
                    gpAccess.CreateGroupRights(group.Key, rightList);
                else {
                    gpAccess.UpdateGroupRights(group.Key, rightList);
                    // The baseline values exist only when the group was loaded with both
                    // privileges on first load.
                    if (ViewState["__OldAllowPublicEntriesVal"] != null && ViewState["__OldAllowPrivateEntriesVal"] != null) {
                        RightValues oldAllowPublicEntriesVal, oldPrivateEntriesVal;
                        oldAllowPublicEntriesVal = (RightValues)ViewState["__OldAllowPublicEntriesVal"];
                        oldPrivateEntriesVal = (RightValues)ViewState["__OldAllowPrivateEntriesVal"];

                        // && binds before ||, so this fires when public or private was newly set
                        // Off. If the new public value is Off, the public branch is chosen even
                        // when only private changed.
                        if (oldAllowPublicEntriesVal != publicAllowance && publicAllowance == RightValues.Off || oldPrivateEntriesVal != privateAllowance && privateAllowance == RightValues.Off) {
                            allowPublicEntriesOff = true;
                            if (publicAllowance == RightValues.Off)
                                turnOffPublicAllowance = true;
                            else if (privateAllowance == RightValues
                                .Off) {
                                turnOffPrivateAllowance = true;
                            }

                        }
                    }
                }

            }
            catch (Exception ex) {
                errMsg = ex.Message;
                opSuccessful = false;
            }
        }
        #endregion

        #region update members
        if (opSuccessful) {
            // Insert new member and remove old member
            GroupMemberList memberList = gpAccess.GetGroupMemberList(group.Key);
            // GetGroupMemberList is read again after the rights are written, to compare with the
            // grid.
            if (memberList == null) {
                opSuccessful = false;
                errMsg = "Internal error.";
            }
            else {
                // Prepare new member list
                GroupMemberList newMemberList = new GroupMemberList();
                // Set when the signed-in user is in the grid or removed, so their session copy can
                // be refreshed after the change.
                bool updateLocalGroupUser = false;

                // Each grid row that is already stored is taken out of memberList, so what remains
                // are members to remove. For example, stored {A,B} and grid {B,C} add C and remove
                // A.
                foreach (GridViewRow row in this.gdvGroupMembers.Rows) {
                    string userKey = ((HiddenField)row.FindControl("hdfMemberUserKey")).Value;
                    bool addUser = true;
                    for (int i = 0; i < memberList.Count; i++) {
                        if (memberList[i].User == userKey) {
                            addUser = false;
                            memberList.Remove(i);
                            break;
                        }
                    }

                    if (addUser) {
                        GroupMember member = new GroupMember(group.Key, userKey);
                        newMemberList.Add(member);
                        // A newly added user whose own public or private allowance conflicts with
                        // the group's Off setting has that allowance rewritten at once, before the
                        // membership itself is stored.
                        ConflictCode retCode = CheckGroupUserPrivConflict(group.Key, userKey);
                        if (retCode == ConflictCode.PublicAllowanceConflict) {
                            usersGettingPublicAndPrivateAllowedRemoved = true;
                            lblMessage.Text = m_StrResMgr.GetString(-1, "MSG_SG_ADDUSER_PUBLICCONFLICT", true);
                            this.UpdatePrivilegeList(userKey, RightValues.On, RightValues.Off);

                        }
                        else if (retCode == ConflictCode.PrivateAllowanceConflict) {
                            usersGettingPublicAndPrivateAllowedRemoved = true;
                            lblMessage.Text = m_StrResMgr.GetString(-1, "MSG_SG_ADDUSER_PRIVATECONFLICT", true);
                            this.UpdatePrivilegeList(userKey, RightValues.Off, RightValues.On);
                        }
                    }
                    else {
                        // Existing members are adjusted when the group's own allowance was just
                        // switched Off.
                        if (allowPublicEntriesOff) {
                            if (turnOffPublicAllowance) {
                                lblMessage.Text = m_StrResMgr.GetString(-1, "MSG_SG_ALLOWPUBLIC_OFF", true);
                                this.UpdatePrivilegeList(userKey, RightValues.On, RightValues.Off);
                            }
                            else if (turnOffPrivateAllowance) {
                                lblMessage.Text = m_StrResMgr.GetString(-1, "MSG_SG_ALLOWPRIVATE_OFF", true);
                                this.UpdatePrivilegeList(userKey, RightValues.Off, RightValues.On);
                            }
                        }
                    }

                    if (userKey == ((Valraria.Data.User)this.Session["loggedInUser"]).Key) {
                        updateLocalGroupUser = true;
                    }
                }

                try {
                    // Removals run before additions; any failure stops the loop and reports the
                    // exception message.
                    foreach (GroupMember item in memberList) {
                        gpAccess.RemoveGroupMember(item.Group, item.User);

                        if (item.User == ((Valraria.Data.User)Session["loggedInUser"]).Key) {
                            updateLocalGroupUser = true;
                        }
                    }

                    foreach (GroupMember item in newMemberList) {
                        gpAccess.AddGroupMember(item.Group, item.User);
                    }


                    // Reloads the signed-in user so their session reflects the new membership.
                    if (updateLocalGroupUser) {
                        UserAccess userAccess = this.CreateUserAccess();
                        Session["loggedInUser"] = userAccess.GetLoggedInUser(LoginString);
                    }
                }
                catch (Exception ex) {
                    errMsg = ex.Message;
                    opSuccessful = false;
                }
            }
        }
        #endregion

        if (opSuccessful) {
            // Redirect to the group page
            if (gdvGroupMembers.Rows.Count > 0 & allowPublicEntriesOff | usersGettingPublicAndPrivateAllowedRemoved) { //first condition is to make sure it doesn't happen when there are no users
                mtvRoot.SetActiveView(vueMessage);
            }
            else {
                // With no privilege changes to report, the page returns to the security groups
                // list.
                Response.Redirect(Redirection.ApplicationPath(Request) + "/Content/SecurityGroups.aspx?CID=secgrp");
            }
        }
        else {
            // On failure the error is shown on the General tab, whichever tab was open.
            this.vcmGeneral.ErrorMessage = errMsg;
            this.vcmGeneral.IsValid = false;

            pgtGroupTabs.SetActiveTab("General");
            mtvGroup.SetActiveView(vueGroupInfo);
        }
    }

    /// <summary>
    /// Overwrites a user's public and private item privileges with the given values and writes the
    /// privilege list back.
    /// </summary>
    private void UpdatePrivilegeList(string userKey, RightValues publicVal, RightValues privateVal) {
        UserAccess userAccess = this.CreateUserAccess();
        RightList privilegeList = userAccess.GetUserPrivilegeRights(userKey);
        foreach (SecurityPrivilege item in privilegeList) {
            if (item.RightCode == RightCodePrivileges.Public_Item) {
                item.Access = publicVal;
            }
            if (item.RightCode == RightCodePrivileges.Private_Item) {
                item.Access = privateVal;
            }
        }
        userAccess.UpdateUserRights(userKey, privilegeList);
    }

    /// <summary>
    /// The loop stops at the first group privilege found Off, so at most one of the two settings is
    /// recorded. For example, a member who may not enter public items in a group whose private
    /// privilege is Off gives PublicAllowanceConflict, and the save then sets that user's public On
    /// and private Off.
    /// </summary>
    private ConflictCode CheckGroupUserPrivConflict(string groupKey, string userKey) {
        // Check public / private access conflict
        UserAccess userAccess = this.CreateUserAccess();
        User member = userAccess.GetUser(userKey);

        GroupAccess groupAccess = this.CreateGroupAccess();

        bool publicEntryAllow = member.Rights.AllowPublicEntries.Value;
        bool privateEntryAllow = member.Rights.AllowPrivateEntries.Value;
        bool privateAllowSetting, publicAllowSetting;
        privateAllowSetting = publicAllowSetting = false;

        // Get security privilege list of the group
        RightList privilegeList = groupAccess.GetGroupPrivilegeRights(groupKey);
        foreach (SecurityPrivilege item in privilegeList) {
            // check the right value of public entry right of this group
            if (item.RightCode == RightCodePrivileges.Public_Item && item.Access == RightValues.Off) {
                publicAllowSetting = true;
                break;
            }
            // check the right value of private entry right of this group
            else if (item.RightCode == RightCodePrivileges.Private_Item && item.Access == RightValues.Off) {
                privateAllowSetting = true;
                break;
            }
        }
        
        // Public is tested first, so a public conflict wins if both could apply.
        if (!publicEntryAllow) {
            if (privateAllowSetting)
                return ConflictCode.PublicAllowanceConflict;
        }
        if (!privateEntryAllow) {
            if (publicAllowSetting)
                return ConflictCode.PrivateAllowanceConflict;
        }

        return ConflictCode.NoConflict;
    }

    /// <summary>
    /// Leaves without saving; unsaved membership and rights changes are dropped.
    /// </summary>
    protected void btnGroupCancel_Click(object sender, EventArgs e) {
        Response.Redirect(Redirection.ApplicationPath(Request) + "/Content/SecurityGroups.aspx?CID=secgrp");
    }
}
}
