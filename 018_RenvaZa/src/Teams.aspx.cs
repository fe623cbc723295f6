/*
 * Drives a team detail page that creates a new team or edits an existing one, including its name,
 * its type and its member list. On the first request the page decides its mode (add, modify or
 * view) from the query-string key and the logged-in user's rights. It builds a DataTable of all
 * users, marks the current members, and keeps that table in Session so later postbacks can edit
 * it. The add, remove, sort and role handlers change only that table and the grid. Save reads the
 * grid back, compares it with the stored member list, and applies the adds, removes and updates.
 */
using System;
using RenvaZa.Content.Controls;
using System.Web.UI;
using System.Web.UI.WebControls;
using Valraria.Web.UI;
using RenvaZa;
using Valraria.Data;

namespace RenvaZa {
public partial class Content_TeamDetails : MaxAdminContentPage
{
    #region Class members

    /// <summary>
    /// Localized string lookup, read from Session on every request in Page_Load before any text is
    /// set.
    /// </summary>
    private StrResourceMgr m_StrResMgr;

    /// <summary>
    /// Current mode. It is decided on the first request and saved in ViewState under "PageState",
    /// then restored from there on each postback.
    /// </summary>
    private PageState m_State;
    /// <summary>
    /// Query-string key of the team being edited. It is only assigned on the first request, so on
    /// postbacks the code reads Request.QueryString["Key"] directly.
    /// </summary>
    private string m_TeamKey;
    /// <summary>
    /// One row per user, keyed by UserKey, with IsMember, MemberRole and MemberRight columns. It is
    /// shared with Session across postbacks, and every membership handler changes it in place.
    /// </summary>
    private System.Data.DataTable m_MemberTbl;
    private User m_LoginUser;

    /// <summary>
    /// Localized texts for the role dropdown items. They are filled by SetInterfaceString on each
    /// request and read when grid rows are data-bound.
    /// </summary>
    private Content_TeamDetails.MemberRole memberRole;
    private Content_TeamDetails.MemberRight memberRight;

    #endregion

    #region Page setup

    /// <summary>
    /// Sets captions and validator messages from the resource manager. It must run before any grid
    /// binding, because it fills the memberRole and memberRight texts that gdvMembers_RowDataBound
    /// uses as dropdown items.
    /// </summary>
    private void SetInterfaceString()
    {
        ((LeftPanelMenu)Master).SetTitle(m_StrResMgr.GetString(-1, "GEN_SECTION_TITLE_TEAM", true));
        SectionTitle.Text = m_StrResMgr.GetString(-1, "GEN_TEAM_TITLE", true);

        btnViewInfoSave.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        btnViewInfoCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);

        lblName.Text = m_StrResMgr.GetString(-1, "GEN_TEAM_NAME", true) + ":";
        lblType.Text = m_StrResMgr.GetString(-1, "GEN_TEAM_TYPE", true);

        btnViewMemSave.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        btnViewMemCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);

        lblUsers.Text = m_StrResMgr.GetString(-1, "GEN_TEAM_AVAILABLE_USERS", true);
        lblMembers.Text = m_StrResMgr.GetString(-1, "GEN_TEAM_MEMBER", true);

        btnAdd.Text = m_StrResMgr.GetString(-1, "GEN_Add", true) + " >";
        btnAddAll.Text = m_StrResMgr.GetString(-1, "GEN_BTN_ADD_ALL", true) + " >>";
        btnRemove.Text = "< " + m_StrResMgr.GetString(-1, "GEN_BTN_REMOVE", true);
        btnRemoveAll.Text = "<< " + m_StrResMgr.GetString(-1, "GEN_BTN_REMOVE_ALL", true);

        btnAddFrom.Text = m_StrResMgr.GetString(-1, "GEN_BTN_ADD_FROM", true);
        btnRemoveFrom.Text = m_StrResMgr.GetString(-1, "GEN_BTN_REMOVE_FROM", true);

        btnListOK.Text = m_StrResMgr.GetString(-1, "GEN_BTN_OK", true);
        btnListCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);

        // The resource text is used as a format string, and the field name is inserted into its
        // {0} placeholder.
        rfvTeamName.ErrorMessage = String.Format(m_StrResMgr.GetString(-1, "MSG_RequiredField", true), m_StrResMgr.GetString(-1, "GEN_TEAM_NAME", true));
        vcmMember.ErrorMessage = 
            String.Format(m_StrResMgr.GetString(-1, "MSG_RequiredField", true), m_StrResMgr.GetString(-1, "GEN_TEAM_NAME", true));

        // The order of these texts matters: the items are added as Member then Leader, and as
        // Edit, Audit, Standard. A dropdown's SelectedIndex is later cast straight to
        // TeamMemberRoles or TeamMemberRights.
        memberRole.Member = m_StrResMgr.GetString(-1, "GEN_TEAM_DETAILS_MEMBER_ROLE_MEMBER", true);
        memberRole.Leader = m_StrResMgr.GetString(-1, "GEN_TEAM_DETAILS_MEMBER_ROLE_LEADER", true);

        memberRight.Edit = m_StrResMgr.GetString(-1, "GEN_TEAM_DETAILS_MEMBER_RIGHT_EDIT", true);
        memberRight.Audit = m_StrResMgr.GetString(-1, "GEN_TEAM_DETAILS_MEMBER_RIGHT_AUDIT", true);
        memberRight.Standard = m_StrResMgr.GetString(-1, "GEN_TEAM_DETAILS_MEMBER_RIGHT_STANDARD", true);
    }

    #endregion

    #region Page event handlers

    /// <summary>
    /// Runs on every request. The first request builds all page state, and postbacks only restore
    /// the mode and the member table.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
	{
        // When read access is denied, the team view is hidden and the method returns before
        // anything is read from Session or the database.
        if (SessionVars.IsUserGroupReadAccessDenied(Session))
        {
            this.mtvTeamInfo.Visible = false;
            return;
        }

        m_LoginUser = (User)Session["loggedInUser"];
        m_StrResMgr = (StrResourceMgr)Session["StringResourceManager"];

        #region Interface
        // Captions are set on every request. On the first request, SetGuiElementStrings runs after
        // this, so its texts win for the controls that both methods set.
        SetInterfaceString();
        gdvMembers.Columns[1].HeaderText = m_StrResMgr.GetString(-1, "FLD_TEAM_Name", true);
        gdvMembers.Columns[2].HeaderText = m_StrResMgr.GetString(-1, "GEN_TEAM_Status", true);
        gdvMembers.Columns[3].HeaderText = m_StrResMgr.GetString(-1, "GEN_TEAM_Rights", true);
        #endregion

        if (!IsPostBack)
        {
            SetGuiElementStrings();
            // A throwaway SalesTeam instance is created only to read the name field's character
            // limit, which the textbox then enforces.
            Team tmpTeam = new SalesTeam();
            this.txtTeamName.MaxLength = tmpTeam.Name.MaximumCharacters;

            #region Get method parameters
            m_TeamKey = Request.QueryString["Key"];
            #endregion

            #region Initialize page state
            // Adding versus editing is decided by whether the key resolves to a stored team. A
            // missing key or an unknown key both give AddNew. An existing team gives Modify only
            // when the user has the UserModify right; otherwise it gives View.
            TeamAccess teamAccess = CreateTeamAccess();
            GroupAccess groupAccess = CreateGroupAccess();
            Team selectedTeam = teamAccess.GetTeam(m_TeamKey);
            if (m_TeamKey == null || selectedTeam == null)
            {
                m_State = PageState.AddNew;
            }
            else
            {
                if (m_LoginUser.Rights.UserModify.Value)
                    m_State = PageState.Modify;
                else
                    m_State = PageState.View;
            }
            // Saved so postbacks can restore the mode without looking up the team again.
            this.ViewState["PageState"] = m_State;
            #endregion

            #region Initiallize and load page data from db: General
            // m_State has to be set before these calls, because the General and Members init
            // methods enable or disable controls based on it.
            InitPageTabs();

            InitPage_General();
            SetPageState_General(m_State);
            SetPageData_General(selectedTeam);
            #endregion

            #region Initiallize and load page data from db: Members
            InitPage_Members();

            // The user view rows come with empty display names filled in before conversion, so
            // every member row gets a display name when one exists.
            System.Data.DataTable userRtnTbl = CreateColumnSetupAccess().ReadUserView(
                            "", "", 0, "");
            UpdateEmptyDisplayNameForUserView(userRtnTbl);

            //load all the users as a team members Dataset
            this.m_MemberTbl = LoadTeamMembersTable(userRtnTbl,
                (selectedTeam == null) ? "" : selectedTeam.Key);

            // The tree shows the non-members and the grid shows the members. Together they split
            // the same table.
            BindUsersTree(m_MemberTbl);
            BindMemberGrid(m_MemberTbl);

            // The group and team lists feed the add-from and remove-from selection view.
            ucGroupTeamList.Teams = teamAccess.ReadList();
            ucGroupTeamList.Groups = groupAccess.GetSystemGroupList();
            #endregion

            // The member table lives in Session, under the team's key, so that postbacks can edit
            // it (line 153 reads it back). It is the only store of pending membership changes
            // until Save.
            Session["Content_TeamDetails_TeamMemberTbl" + m_TeamKey] = m_MemberTbl;

            // Called only on the first request here. The tab, add-from, remove-from, OK and cancel
            // handlers call it again whenever the active view changes.
            SetSectionSubTitle();
        }
        else
        {
            // On postback, the Session table keyed by the query-string key is the same object the
            // first request stored, as long as the URL key is unchanged.
            m_State = (PageState)this.ViewState["PageState"];
            this.m_MemberTbl = (System.Data.DataTable)Session["Content_TeamDetails_TeamMemberTbl" + Request.QueryString["Key"]];
        }

        // The hidden field carries the team key to btnSave_Click. It is blank for new teams and in
        // View mode.
        if (m_State == PageState.Modify)
            hdfTeamKey.Value = Request.QueryString["Key"];
        else
            hdfTeamKey.Value = "";
    }

    /// <summary>
    /// Builds the heading from two parts. The main part is "Add" only in AddNew mode, so View mode
    /// also shows the modify title. The sub part depends on which view is active.
    /// </summary>
    private void SetSectionSubTitle()
    {
        string mainTitle;
        string subTitle;
        
        if (m_State == PageState.AddNew)
            mainTitle = m_StrResMgr.GetString(-1, "GEN_TEAM_TITLE_AddTeam", true);
        else
            mainTitle = m_StrResMgr.GetString(-1, "GEN_TEAM_TITLE_ModifyTeam", true);

        if (mtvRoot.ActiveViewIndex == (int)Tab.GeneralAndMembers)
        {
            if (this.mtvTeamInfo.ActiveViewIndex == (int)InnerTeamDetailsTab.GeneralTab)
                subTitle = m_StrResMgr.GetString(-1, "GEN_TEAM_TITLE_GeneralInfo", true);
            else
                subTitle = m_StrResMgr.GetString(-1, "GEN_TEAM_TITLE_TeamMembers", true);
        }
        else
        {
            // When the group/team selection view is shown, the subtitle follows the pending
            // operation stored in hdfOprCommand, compared case-insensitively.
            if (hdfOprCommand.Value.ToUpper() == "ADD".ToUpperInvariant())
                subTitle = m_StrResMgr.GetString(-1, "GEN_TEAM_TITLE_AddFrom", true);
            else
                subTitle = m_StrResMgr.GetString(-1, "GEN_TEAM_TITLE_RemoveFrom", true);
        }

        SectionSubTitle.Text = mainTitle + " - " + subTitle;
    }

    /// <summary>
    /// Runs only on the first request. It overwrites several captions already set by
    /// SetInterfaceString, using different resource keys.
    /// </summary>
    private void SetGuiElementStrings()
    {
        btnViewInfoSave.Text =
            btnViewMemSave.Text = m_StrResMgr.GetString(-1, "GEN_Save", true);
        btnViewInfoCancel.Text =
            btnViewMemCancel.Text = m_StrResMgr.GetString(-1, "GEN_Cancel", true);

        lblName.Text = m_StrResMgr.GetString(-1, "FLD_TEAM_Name", true) + ":";
        lblType.Text = m_StrResMgr.GetString(-1, "FLD_TEAM_Type", true) + ":";
        lblUsers.Text = m_StrResMgr.GetString(-1, "GEN_TEAM_AvailableUsers", true) + ":";
        lblMembers.Text = m_StrResMgr.GetString(-1, "GEN_TEAM_Members", true) + ":";

        btnAdd.Text = m_StrResMgr.GetString(-1, "GEN_Add", true) + " >";
        btnAddAll.Text = m_StrResMgr.GetString(-1, "GEN_BTN_ADD_ALL", true) + " >>";
        btnRemove.Text = "< " + m_StrResMgr.GetString(-1, "GEN_BTN_REMOVE", true);
        btnRemoveAll.Text = "<< " + m_StrResMgr.GetString(-1, "GEN_BTN_REMOVE_ALL", true);
        btnAddFrom.Text = m_StrResMgr.GetString(-1, "GEN_BTN_AddFrom", true);
        btnRemoveFrom.Text = m_StrResMgr.GetString(-1, "GEN_BTN_RemoveFrom", true);

        SectionTitle.Text = m_StrResMgr.GetString(-1, "GEN_Teams", true);
    }

    /// <summary>
    /// Fills in a missing display name in place, so later sorting and the DisplayName column never
    /// see an empty value.
    /// </summary>
    private void UpdateEmptyDisplayNameForUserView(System.Data.DataTable userTbl)
    {
        foreach (System.Data.DataRow dr in userTbl.Rows)
        {
            // DBNull also converts to an empty string, so null cells take this branch too.
            if (string.IsNullOrEmpty(dr["DATA0002"].ToString()))
            {
                //The user may not have been configured with display name
                //In this case use first and last name to generate the value
                dr["DATA0002"] = dr["SORT0002"] = dr["DATA0001"];
            }
        }
    }

    /// <summary>
    /// The tab ids "General" and "Members" must match the upper-cased ids tested in
    /// pgtTabs_TabClicked.
    /// </summary>
    private void InitPageTabs()
    {
        pgtTabs.Tabs.Add("General", m_StrResMgr.GetString(-1, "GEN_TEAM_General", true));
        pgtTabs.Tabs.Add("Members", m_StrResMgr.GetString(-1, "GEN_TEAM_Members", true));
    }

    /// <summary>
    /// Switches the inner view when a tab is clicked and refreshes the subtitle. The id comparison
    /// ignores case.
    /// </summary>
    protected void pgtTabs_TabClicked(object sender, Controls_PageTabs.Tab e)
    {
        switch (e.Id.ToUpper())
        {
            case "GENERAL":
                this.mtvTeamInfo.SetActiveView(this.vueGeneral);
                break;
            case "MEMBERS":
                this.mtvTeamInfo.SetActiveView(this.vueMembers);
                break;
            // An unknown id leaves the current view as it is, but the subtitle is still
            // recomputed.
            default:
                break;
        }

        this.SetSectionSubTitle();
    }
    #endregion

    #region General

    /// <summary>
    /// Adds the two team types. Their values "0" and "1" equal their list positions, which
    /// SetPageData_General depends on when it assigns team.Type as SelectedIndex.
    /// </summary>
    private void InitPage_General()
    {
        ListItem listItem = new ListItem();
        listItem.Text = m_StrResMgr.GetString(-1, "GEN_Sales", true);
        listItem.Value = "0";
        this.ddlTeamType.Items.Add(listItem);

        listItem = new ListItem();
        listItem.Text = m_StrResMgr.GetString(-1, "GEN_Marketing", true);
        listItem.Value = "1";
        this.ddlTeamType.Items.Add(listItem);

        // View mode disables the whole General panel and its Save button.
        if (m_State == PageState.View)
        {
            this.btnViewInfoSave.Enabled = this.panViewGeneral.Enabled = false;
        }
        else
        {
            this.btnViewInfoSave.Enabled = this.panViewGeneral.Enabled = true;
        }
    }

    /// <summary>
    /// The team type can only be chosen when adding. After creation, the type is fixed and the
    /// Modify save path never changes it.
    /// </summary>
    private void SetPageState_General(PageState pageState)
    {
        if (pageState == PageState.AddNew)
            this.ddlTeamType.Enabled = true;
        else
            this.ddlTeamType.Enabled = false;
    }

    private void SetPageData_General(Team team)
    {
        if (team != null)
        {
            this.txtTeamName.Text = team.Name.Value;
            // This works only while the dropdown order matches Type values: for example, Type 1
            // selects the second item.
            this.ddlTeamType.SelectedIndex = team.Type;
        }
        else
        {
            this.txtTeamName.Text = "";
            this.ddlTeamType.SelectedIndex = 0; //0: Sales team, default type
        }
    }

    /// <summary>
    /// Returns the selected position, not the item value; the two are the same here because the
    /// values are "0" and "1".
    /// </summary>
    private void GetPageData_General(out string teamName, out int teamType)
    {
        teamName = this.txtTeamName.Text;
        teamType = this.ddlTeamType.SelectedIndex;
    }
    #endregion

    #region Members

    /// <summary>
    /// Read-only mode disables the member panel, its Save button and the user tree, so no
    /// membership change can be made.
    /// </summary>
    private void InitPage_Members()
    {
        if (m_State == PageState.View)
        {
            this.panViewMember.Enabled =
            this.btnViewMemSave.Enabled =
            this.utvUsers.Enabled = false;
        }
        else
        {
            this.panViewMember.Enabled =
            this.btnViewMemSave.Enabled =
            this.utvUsers.Enabled = true;
        }
    }

    /// <summary>
    /// The schema of the in-memory member table. The UserKey primary key is what lets Rows.Find
    /// look up a user by key throughout the page.
    /// </summary>
    private System.Data.DataTable CreateTeamMembersTable()
    {
        System.Data.DataTable memberTbl = new System.Data.DataTable();
        memberTbl.Columns.Add("UserKey", typeof(System.String));
        memberTbl.Columns.Add("DisplayName", typeof(System.String));
        memberTbl.Columns.Add("Department", typeof(System.String));
        memberTbl.Columns.Add("IsMember", typeof(System.Boolean));
        memberTbl.Columns.Add("MemberRole", typeof(System.Int32));
        memberTbl.Columns.Add("MemberRight", typeof(System.Int32));
        memberTbl.Columns.Add("Checked", typeof(System.Boolean));

        memberTbl.PrimaryKey = new System.Data.DataColumn[] { memberTbl.Columns["UserKey"] };

        return memberTbl;
    }

    /// <summary>
    /// First adds one non-member row per user, then marks the rows of current team members with
    /// their stored role and right. A team member whose user key is not in the user list is
    /// skipped.
    /// </summary>
    private System.Data.DataTable LoadTeamMembersTable(System.Data.DataTable userListTbl, string teamKey)
    {
        System.Data.DataTable memberTbl = CreateTeamMembersTable();
        foreach (System.Data.DataRow userRow in userListTbl.Rows)
        {
            System.Data.DataRow newRow =memberTbl.NewRow();
            newRow["UserKey"] = userRow["Key"];
            // Display name and department are HTML-encoded as they enter the table, so the tree
            // and grid get encoded text.
            newRow["DisplayName"] = Server.HtmlEncode(userRow["DATA0002"].ToString());
            newRow["Department"] = Server.HtmlEncode(userRow["DATA0005"].ToString());
            newRow["IsMember"] = false;
            newRow["MemberRole"] = 0;
            newRow["MemberRight"] = 0;
            newRow["Checked"] = false;

            memberTbl.Rows.Add(newRow);
        }

        // For a new team, the caller passes an empty key here.
        TeamMemberList memberList = CreateTeamAccess().GetTeamMemberList(teamKey);
        foreach (TeamMember mem in memberList)
        {
            System.Data.DataRow  row = memberTbl.Rows.Find(mem.User);
            if (row != null)
            {
                row["IsMember"] = true;
                row["MemberRole"] = (int)mem.MemberRole;
                row["MemberRight"] = (int)mem.MemberRight;
            }
        }

        return memberTbl;
    }

    #region UserViewTreeCtrl methods
    /// <summary>
    /// Binds only non-members to the user tree, ordered by department and then by name.
    /// </summary>
    private void BindUsersTree(System.Data.DataTable memTable)
    {
        System.Data.DataView dv = new System.Data.DataView(memTable);
        dv.RowFilter = "IsMember=false";
        dv.Sort = "Department ASC, DisplayName";

        this.utvUsers.BindData(dv);
    }
    #endregion

    #region GridView methods
    /// <summary>
    /// Binds only members to the grid, using the sort field and direction kept in ViewState. It
    /// then checks whether any member is a leader, to lock the other role dropdowns.
    /// </summary>
    private void BindMemberGrid(System.Data.DataTable memTable)
    {
        // The default sort, DisplayName ASC, is stored only when no sort has been chosen yet, so
        // an existing sort choice survives each rebind.
        System.Data.DataView dv = new System.Data.DataView(memTable);

        //Set initial values for the GridView columns sorting if necessary
        if (this.ViewState["SortField"] == null)
            this.ViewState["SortField"] = "DisplayName";
        if (this.ViewState["SortDirection"] == null)
            this.ViewState["SortDirection"] = "ASC";

        dv.RowFilter = "IsMember=true";
        dv.Sort = this.ViewState["SortField"] + " " +
                  this.ViewState["SortDirection"];
        this.gdvMembers.DataSource = dv;
        this.gdvMembers.DataBind();

        bool isLeaderSet = false;
        // The same DataView is given a new filter only after DataBind has finished. For example,
        // if one of three members has MemberRole 1, then Count is 1 and isLeaderSet is true.
        dv.RowFilter = "MemberRole=1 AND IsMember=true";
        if (dv.Count > 0)
            isLeaderSet = true;

        SetGridMemberRoleControls(isLeaderSet);
    }

    private void SetMembersPageState(PageState pageState)
    {

    }

    /// <summary>
    /// Allows at most one leader through the UI. While a leader exists, every dropdown still
    /// showing Member is disabled, and the leader's own dropdown stays enabled so it can be set
    /// back.
    /// </summary>
    private void SetGridMemberRoleControls(bool isLeaderSet)
    {
        foreach (GridViewRow row in this.gdvMembers.Rows)
        {
            DropDownList memberRoleDDL = 
                row.FindControl("ddlMemberRole") as DropDownList;

            // The row controls only exist after DataBind, and RowDataBound has already filled and
            // selected these dropdowns.
            if (isLeaderSet && memberRoleDDL.SelectedIndex == 0)//0: Team Member
            {
                memberRoleDDL.Enabled = false;
            }
            else
            {
                memberRoleDDL.Enabled = true;
            }
        }
    }

    /// <summary>
    /// Rebinding recreates the grid rows and loses checkbox state. The checked user keys are saved
    /// before the rebind and restored after it.
    /// </summary>
    protected void gdvMembers_Sorting(object sender, GridViewSortEventArgs e)
    {
        //Store all the selected items
        System.Collections.Hashtable selItems = new System.Collections.Hashtable();
        foreach (GridViewRow row in this.gdvMembers.Rows)
        {
            CheckBox selChk =
                row.FindControl("chkMember") as CheckBox;
            if (selChk.Checked)
            {
                HiddenField hdfKey = row.FindControl("hdfUserKey") as HiddenField;
                selItems.Add(hdfKey.Value, true);
            }
        }

        //Sort the grid
        if (this.ViewState["SortField"].ToString().ToUpper() != e.SortExpression.ToUpper())
        {
            // Clicking a new column changes only the field and keeps the current direction.
            // Clicking the same column again flips ASC and DESC: for example, DisplayName ASC
            // becomes DisplayName DESC.
            this.ViewState["SortField"] = e.SortExpression;
        }
        else if (this.ViewState["SortDirection"].ToString() == "ASC")
        {
            this.ViewState["SortDirection"] = "DESC";
        }
        else
        {
            this.ViewState["SortDirection"] = "ASC";
        }

        BindMemberGrid(m_MemberTbl);

        //Recheck
        foreach (GridViewRow row in this.gdvMembers.Rows)
        {
            // A Hashtable indexer returns null for a missing key, so an unchecked user simply
            // skips this.
            HiddenField hdfKey = row.FindControl("hdfUserKey") as HiddenField;
            if (selItems[hdfKey.Value] != null)
            {
                CheckBox selChk =
                    row.FindControl("chkMember") as CheckBox;
                selChk.Checked = true;
            }
        }
    }

    /// <summary>
    /// Rebuilds both dropdowns for each data row and selects the stored role and right. The values
    /// are looked up by the row's hidden user key.
    /// </summary>
    protected void gdvMembers_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            HiddenField hdfUserKey = e.Row.FindControl("hdfUserKey") as HiddenField;

            System.Data.DataRow row = m_MemberTbl.Rows.Find(hdfUserKey.Value);
            if (row != null)
            {
                //Init GridView row controls data
                DropDownList memberRoleDDL = 
                    e.Row.FindControl("ddlMemberRole") as DropDownList;
                DropDownList memberRightDDL = 
                    e.Row.FindControl("ddlMemberRight") as DropDownList;

                // The items are cleared first so that binding the grid again does not add
                // duplicate entries.
                memberRoleDDL.Items.Clear();
                memberRoleDDL.Items.AddRange(new ListItem[] {
                    new ListItem(memberRole.Member),
                    new ListItem(memberRole.Leader)});

                memberRightDDL.Items.Clear();
                memberRightDDL.Items.AddRange(new ListItem[] {
                    new ListItem(memberRight.Edit),
                    new ListItem(memberRight.Audit),
                    new ListItem(memberRight.Standard)});

                memberRoleDDL.SelectedIndex = (int)row["MemberRole"];
                // A leader's right dropdown shows index 0. The table keeps its stored MemberRight,
                // so if the member is set back to Member, the earlier right is shown again.
                if (memberRoleDDL.SelectedIndex == 1)//0: Team Member; 1: Team Leader
                {   
                    //If the member is team leader, lock the right setting
                    //and set it to default value: 0: Edit Right
                    memberRightDDL.Enabled = false;
                    memberRightDDL.SelectedIndex = 0;
                }
                else
                {
                    memberRightDDL.Enabled = true;
                    memberRightDDL.SelectedIndex = (int)row["MemberRight"];
                }
            }
        }
    }

    /// <summary>
    /// Stores the new role in the table, then locks or unlocks this row's right dropdown and the
    /// other rows' role dropdowns to match.
    /// </summary>
    protected void ddlMemberRole_SelectedIndexChanged(object sender, EventArgs e)
    {
        DropDownList memberRoleDDL = sender as DropDownList;

        // The dropdown sits inside a grid row, so its NamingContainer is that GridViewRow, and the
        // sibling controls are found through it.
        GridViewRow parentGridRow =
            (GridViewRow)memberRoleDDL.NamingContainer;
        DropDownList memberRightDDL =
            parentGridRow.FindControl("ddlMemberRight") as DropDownList;

        HiddenField hdfUserKey = parentGridRow.FindControl("hdfUserKey") as HiddenField;

        //Set in-memory team member list
        System.Data.DataRow row = m_MemberTbl.Rows.Find(hdfUserKey.Value);
        if (row != null)
        {
            // Only MemberRole is written back. MemberRight in the table is left as it was when
            // switching to Leader.
            row["MemberRole"] = memberRoleDDL.SelectedIndex;
            if (memberRoleDDL.SelectedIndex == 1)//0: Team Member; 1: Team Leader
            {
                //If the member is team leader, lock the right setting
                //and set it to default value: 0: Edit Right
                memberRightDDL.SelectedIndex = 0;
                memberRightDDL.Enabled = false;

                // Now that a leader exists, every other row still set to Member gets a disabled
                // role dropdown.
                SetGridMemberRoleControls(true);
            }
            else
            {
                memberRightDDL.SelectedIndex = (int)row["MemberRight"];
                memberRightDDL.Enabled = true;

                // Every role dropdown is enabled again.
                SetGridMemberRoleControls(false);
            }
        }
    }

    /// <summary>
    /// Writes the chosen right index back to the member row that matches the hidden user key.
    /// </summary>
    protected void ddlMemberRight_SelectedIndexChanged(object sender, EventArgs e)
    {
        DropDownList memberRightDDL = sender as DropDownList;

        GridViewRow parentGridRow =
            (GridViewRow)memberRightDDL.NamingContainer;
        HiddenField hdfMemberRight =
            parentGridRow.FindControl("hdfMemberRight") as HiddenField;

        HiddenField hdfUserKey = parentGridRow.FindControl("hdfUserKey") as HiddenField;
        //Set in-memory team member list
        System.Data.DataRow row = m_MemberTbl.Rows.Find(hdfUserKey.Value);
        if (row != null)
        {
            row["MemberRight"] = memberRightDDL.SelectedIndex;
        }
    }

    #endregion

    /// <summary>
    /// Turns the users checked in the tree into members, then rebinds both controls so the users
    /// move from the tree to the grid.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        // Keys the table does not contain are skipped by the Find check below.
        System.Collections.Specialized.StringCollection users = this.utvUsers.GetCheckedUsers();
        foreach (string user in users)
        {
            //Add new members
            System.Data.DataRow row = m_MemberTbl.Rows.Find(user);
            if (row != null)
            {
                row["IsMember"] = true;
                row["MemberRole"] = 0;//0: Team Member
                row["MemberRight"] = 2;//2: New Record
            }
        }

        BindUsersTree(m_MemberTbl);
        BindMemberGrid(m_MemberTbl);
    }

    /// <summary>
    /// Makes every non-member a member with the same default role and right used by btnAdd_Click.
    /// Rows that are already members keep their settings.
    /// </summary>
    protected void btnAddAll_Click(object sender, EventArgs e)
    {
        foreach (System.Data.DataRow row in m_MemberTbl.Rows)
        {
            if ((bool)row["IsMember"] != true)
            {
                row["IsMember"] = true;
                row["MemberRole"] = 0;//0: Team Member
                row["MemberRight"] = 2;//2: New Record
            }
        }

        BindUsersTree(m_MemberTbl);
        BindMemberGrid(m_MemberTbl);
    }

    /// <summary>
    /// Removes the members whose grid checkbox is ticked. It resets their role and right so that
    /// adding them again starts from the same defaults as btnAdd_Click.
    /// </summary>
    protected void btnRemove_Click(object sender, EventArgs e)
    {
        foreach (GridViewRow row in this.gdvMembers.Rows)
        {
            CheckBox selChk =
               row.FindControl("chkMember") as CheckBox;
            if (selChk.Checked)
            {
                //Reset the in-memory team member list
                HiddenField hdfKey = row.FindControl("hdfUserKey") as HiddenField;
                System.Data.DataRow memberRow = m_MemberTbl.Rows.Find(hdfKey.Value);
                if (memberRow != null)
                {
                    memberRow["IsMember"] = false;
                    memberRow["MemberRole"] = 0;//0: Team Member
                    memberRow["MemberRight"] = 2;//2: New Record
                }
            }
        }

        BindUsersTree(m_MemberTbl);
        BindMemberGrid(m_MemberTbl);
    }

    /// <summary>
    /// Sets every current member back to a non-member with default role and right.
    /// </summary>
    protected void btnRemoveAll_Click(object sender, EventArgs e)
    {
        foreach (System.Data.DataRow memberRow in m_MemberTbl.Rows)
        {
            //Reset the in-memory team member list
            if ((bool)memberRow["IsMember"] != false)
            {
                memberRow["IsMember"] = false;
                memberRow["MemberRole"] = 0;//0: Team Member
                memberRow["MemberRight"] = 2;//2: New Record
            }
        }

        BindUsersTree(m_MemberTbl);
        BindMemberGrid(m_MemberTbl);
    }

    #endregion

    #region Add user or remove user from teams or groups

    /// <summary>
    /// Opens the group/team selection view for an add operation. The operation is stored in a
    /// hidden field because btnListOK_Click runs on a later postback.
    /// </summary>
    protected void btnAddFrom_Click(object sender, EventArgs e)
    {
        ucGroupTeamList.ClearAll();
        // Earlier selections are cleared so the list starts empty each time it opens.
        this.mtvRoot.ActiveViewIndex = (int)Tab.GroupTeamSel;
        this.hdfOprCommand.Value = "Add";
        this.SetSectionSubTitle();
    }
    /// <summary>
    /// The same flow as btnAddFrom_Click, but it marks the pending operation as a removal.
    /// </summary>
    protected void btnRemoveFrom_Click(object sender, EventArgs e)
    {
        ucGroupTeamList.ClearAll();
        this.mtvRoot.ActiveViewIndex = (int)Tab.GroupTeamSel;
        this.hdfOprCommand.Value = "Remove";
        this.SetSectionSubTitle();
    }

    /// <summary>
    /// Collects the distinct user keys that belong to any selected team or group. The Hashtable
    /// keys remove duplicates, for example a user who is in both a selected team and a selected
    /// group is counted once, and the values only repeat the keys.
    /// </summary>
    private System.Collections.Hashtable GetUsersFromSelectedTeamsAndGroups(
            System.Collections.Specialized.StringCollection selGroups,
            System.Collections.Specialized.StringCollection selTeams)
    {
        System.Collections.Hashtable userHash = new System.Collections.Hashtable();

        TeamAccess teamAccess = CreateTeamAccess();
        foreach (string teamKey in selTeams)
        {
            TeamMemberList teamMemList = teamAccess.GetTeamMemberList(teamKey);
            foreach (TeamMember tm in teamMemList)
            {
                if (userHash[tm.User] == null)
                    userHash[tm.User] = tm.User;
            }
        }

        GroupAccess groupAccess = CreateGroupAccess();
        foreach (string groupKey in selGroups)
        {
            GroupMemberList grpMemList = groupAccess.GetGroupMemberList(groupKey);
            foreach (GroupMember gm in grpMemList)
            {
                if (userHash[gm.User] == null)
                    userHash[gm.User] = gm.User;
            }
        }

        return userHash;
    }

    /// <summary>
    /// Applies the pending add or remove to every user found in the selected teams and groups, then
    /// returns to the team view.
    /// </summary>
    protected void btnListOK_Click(object sender, EventArgs e)
    {
        System.Collections.Specialized.StringCollection selTeams;
        System.Collections.Specialized.StringCollection selGroups;

        this.ucGroupTeamList.GetSelectedGroupsAndTeams(out selGroups, out selTeams);
        //userList contains all users that are members of the input selTeams and selGroups
        System.Collections.Hashtable userList =
            GetUsersFromSelectedTeamsAndGroups(selGroups, selTeams);

        foreach (string user in userList.Keys)
        {
            System.Data.DataRow row = m_MemberTbl.Rows.Find(user);
            if (row != null)
            {
                // Adding only sets IsMember, so the row keeps whatever role and right it already
                // holds in the table.
                if (this.hdfOprCommand.Value.ToUpper() == "ADD".ToUpperInvariant())
                {
                    row["IsMember"] = true;
                }
                else
                {
                    // Removing resets role and right, in the same way as the other remove
                    // handlers.
                    row["IsMember"] = false;
                    row["MemberRole"] = 0;//0: Team Member
                    row["MemberRight"] = 2;//2: New Record
                }
            }
        }

        BindUsersTree(m_MemberTbl);
        BindMemberGrid(m_MemberTbl);

        this.mtvRoot.SetActiveView(this.vueTeamInfo);
        this.SetSectionSubTitle();
    }

    /// <summary>
    /// Returns to the team view without changing the member table.
    /// </summary>
    protected void btnListCancel_Click(object sender, EventArgs e)
    {
        this.mtvRoot.SetActiveView(this.vueTeamInfo);
        this.SetSectionSubTitle();
    }

    #endregion

    #region Commands

    #region btnSave_Click

    /// <summary>
    /// Saves the team first and then its membership. Member changes are applied only if the team
    /// step succeeds, and the page redirects back to the list only if both steps succeed.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        // An empty name switches to the General tab and marks the validator as failed, so the
        // required-field message is visible there. Nothing is saved.
        if (string.IsNullOrEmpty(txtTeamName.Text))
        {
            this.pgtTabs.SetActiveTab(0);
            this.mtvTeamInfo.SetActiveView(this.vueGeneral);

            this.rfvTeamName.IsValid = false;
        }
        else
        {
            bool success = true;

            //Modify/Add new Team
            TeamAccess teamAccess = CreateTeamAccess();
            Team team;
            if (m_State == PageState.AddNew)
            {
                // The selected value "0" creates a SalesTeam; any other value creates a
                // MarketingTeam.
                if (Convert.ToInt16(ddlTeamType.SelectedValue) == 0)
                {
                    team = new SalesTeam();
                }
                else
                {
                    team = new MarketingTeam();
                }
               

                team.Name.Value = this.txtTeamName.Text;

                // The duplicate check ignores case, so "Sales" and "sales" collide. It runs only
                // when adding a team, not when renaming one.
                bool found = false;
                foreach (Team tm in teamAccess.ReadList())
                {
                    if (tm.Name.Value.ToLowerInvariant() == this.txtTeamName.Text.ToLowerInvariant())
                        found = true;
                }

                if (found)
                {
                    this.lblErrMsg.Text = m_StrResMgr.GetString(-1, "MSG_TEAM_DUPLICATE_NAME", true);
                    success = false;
                }
                else
                {
                    try
                    {
                        // Any exception from the insert is shown as the error text, and the member
                        // step is skipped.
                        teamAccess.Insert(team);
                    }
                    catch (Exception ex)
                    {
                        this.lblErrMsg.Text = ex.Message;
                        success = false;
                    }
                }
            }
            else
            {
                // In Modify mode, only the name is updated, on the team found through the hidden
                // key set in Page_Load.
                team = teamAccess.GetTeam(this.hdfTeamKey.Value);
                if (team != null)
                {
                    team.Name.Value = this.txtTeamName.Text;
                    try
                    {
                        teamAccess.Update(team);
                    }
                    catch (Exception ex)
                    {
                        this.lblErrMsg.Text = ex.Message;
                        success = false;
                    }
                }
                else
                {
                    this.lblErrMsg.Text = m_StrResMgr.GetString(-1, "GEN_TEAM_NOT_EXIST", true);
                    success = false;
                }
            }

            // Works out the membership changes by comparing the stored members with the grid rows.
            // For example, if the stored members are A and B, and the grid shows B with a changed
            // role plus C, then C is added, A is removed and B is updated.
            if (success)
            {
                //Modify team members
                TeamMemberList origMemberList = teamAccess.GetTeamMemberList(this.hdfTeamKey.Value);
                TeamMemberList addedMemberList = new TeamMemberList();
                TeamMemberList deletedMemberList = new TeamMemberList();
                TeamMemberList modifiedMemberList = new TeamMemberList();

                // The grid holds only IsMember rows, so a stored member with no grid row was
                // removed on this page.
                foreach (TeamMember origMem in origMemberList)
                {
                    bool found = false;
                    foreach (GridViewRow row in this.gdvMembers.Rows)
                    {
                        if ((row.FindControl("hdfUserKey") as HiddenField).Value == origMem.User)
                        {
                            // An update is queued only when the role index or the right index
                            // differs from the stored value.
                            if (((int)origMem.MemberRight != (row.FindControl("ddlMemberRight") as DropDownList).SelectedIndex) ||
                                ((int)origMem.MemberRole != (row.FindControl("ddlMemberRole") as DropDownList).SelectedIndex))
                            {
                                origMem.MemberRight = (TeamMemberRights)(row.FindControl("ddlMemberRight") as DropDownList).SelectedIndex;
                                origMem.MemberRole = (TeamMemberRoles)(row.FindControl("ddlMemberRole") as DropDownList).SelectedIndex;
                                modifiedMemberList.Add(origMem);
                            }

                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        deletedMemberList.Add(origMem);
                    }
                }

                // Any grid row whose key is not among the stored members is a new member, built
                // from that row's dropdowns and name label.
                foreach (GridViewRow row in this.gdvMembers.Rows)
                {
                    bool found = false;
                    foreach (TeamMember origMem in origMemberList)
                    {
                        if ((row.FindControl("hdfUserKey") as HiddenField).Value == origMem.User)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        // This uses team.Key, so for a newly inserted team it depends on the key
                        // held by the team object after Insert.
                        TeamMember teamMember = new TeamMember(team.Key, (row.FindControl("hdfUserKey") as HiddenField).Value);
                        teamMember.MemberRight = (TeamMemberRights)(row.FindControl("ddlMemberRight") as DropDownList).SelectedIndex;
                        teamMember.MemberRole = (TeamMemberRoles)(row.FindControl("ddlMemberRole") as DropDownList).SelectedIndex;
                        teamMember.UserName = (row.FindControl("lblMemberName") as Label).Text;
                        addedMemberList.Add(teamMember);
                    }
                }

                // Changes are applied as all adds, then all removes, then all updates. The first
                // exception stops the remaining calls, and this method does not undo the calls
                // already made.
                try
                {
                    foreach (TeamMember tmAdd in addedMemberList)
                        teamAccess.AddTeamMember(tmAdd);

                    foreach (TeamMember tmDel in deletedMemberList)
                        teamAccess.RemoveTeamMember(tmDel);

                    foreach (TeamMember tmMod in modifiedMemberList)
                        teamAccess.UpdateTeamMember(tmMod);
                }
                catch (Exception ex)
                {
                    lblErrMsg.Text = ex.Message;
                    success = false;
                }
            }

            // On success the page goes back to the team list. On failure it stays, with lblErrMsg
            // showing the error.
            if (success)
            {
                Response.Redirect(Redirection.ApplicationPath(Request) + "/Content/Teams.aspx?CID=team");
            }
        }
    }
    #endregion

    #region btnCancel_Click
    /// <summary>
    /// Goes back to the team list. The member table changes kept in Session are not written.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Redirect(Redirection.ApplicationPath(Request) + "/Content/Teams.aspx?CID=team");
    }
    #endregion

    #endregion

    /// <summary>
    /// Localized right labels, in dropdown order. Edit, Audit and Standard sit at indexes 0, 1 and
    /// 2, and those indexes are cast to TeamMemberRights on save.
    /// </summary>
    private struct MemberRight
    {
        public string Edit;
        public string Audit;
        public string Standard;        
    }

    /// <summary>
    /// Localized role labels, in dropdown order. Member is at index 0 and Leader at index 1, and
    /// those indexes are cast to TeamMemberRoles on save.
    /// </summary>
    private struct MemberRole
    {
        public string Member;
        public string Leader;
    }
}
}
