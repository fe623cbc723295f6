/*
 * Shows the security groups in a sortable grid where the user can tick rows, open a group, add a
 * group or delete groups. Page_Load stops early when group read access is denied. Otherwise, on
 * the first request it sets the localized strings and the default sort, then calls BindGrid.
 * BindGrid loads the groups, drops the listed system groups in team edition, sorts them by the
 * field and direction kept in ViewState, binds the grid and sets the Add and Delete buttons from
 * the session user's rights. Deleting takes two steps: Delete only shows a confirmation panel, and
 * Yes removes every ticked row's group before rebinding.
 */
using System;
using System.Data;
using System.Collections;

using System.Web.UI.WebControls;

using RenvaZa;
using RenvaZa.Comparers;
using Valraria.Data;

namespace RenvaZa {
public partial class Content_Groups : RenvaZa.MaxAdminContentPage
{
    /// <summary>
    /// Taken from session in Page_Load after the access check, so it stays null when read access is
    /// denied.
    /// </summary>
    private StrResourceMgr m_StrResMgr;

    #region functions handling Interface Strings Localization

    /// <summary>
    /// Runs only on the first request, and m_StrResMgr must already be assigned.
    /// </summary>
    private void SetInterfaceStrings()
    {
        this.SectionTitle.Text = m_StrResMgr.GetString(-1, "GEN_SECUREGROUP_SG", true);
        this.btnAdd.Text = m_StrResMgr.GetString(-1, "GEN_BTN_ADD1", true);
        this.btnDelete.Text = m_StrResMgr.GetString(-1, "GEN_BTN_DEL", true);
        this.lblTeamList.InnerText = m_StrResMgr.GetString(-1, "GEN_SECUREGROUP_TEAM_LIST", true);
        this.btnDelMsgNo.Text = m_StrResMgr.GetString(-1, "GEN_BTN_NO", true);
        this.btnDelMsgYes.Text = m_StrResMgr.GetString(-1, "GEN_BTN_YES", true);
        this.lblDelMsg.Text = m_StrResMgr.GetString(-1, "GEN_PREF_DEL_ITEM_CONFIRM", true) + "<br />";
        // Index 1 is the grid's second column.
        this.gdvGroups.Columns[1].HeaderText = m_StrResMgr.GetString(-1, "GEN_TEAM_NAME", true);
            
    }

    #endregion
    /// <summary>
    /// The argument must be a Group, because the as cast gives null for any other object and the
    /// member access then throws.
    /// </summary>
    public string GetGroupKey(object grpObj)
    {
        Group group = grpObj as Group;
        return group.Key;
    }
    public string GetGroupName(object grpObj)
    {
        Group group = grpObj as Group;
        return group.Name.Value;
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // Both header panels are hidden and the method returns before the grid is bound, so the
        // user sees no actions and no list.
        if (RenvaZa.SessionVars.IsUserGroupReadAccessDenied(this.Session))
        {
            this.panHeader_Message.Visible = false;
            this.panHeader_Action.Visible = false;
            return;
        }
        this.m_StrResMgr = (StrResourceMgr)this.Session["StringResourceManager"];
        ((LeftPanelMenu)this.Master).SetTitle(m_StrResMgr.GetString(-1, "GEN_SECTION_TITLE_SECGRP", true));

        // Later postbacks keep the sort keys and grid rows from ViewState instead of reloading
        // them.
        if (!this.IsPostBack)
        {
            this.SetInterfaceStrings();

            this.panHeader_Message.Visible = false;
            // BindGrid and gdvGroups_OnSorting both read these keys and call ToString on them, so
            // they must be set before any postback.
            this.ViewState["SortDirection"] = "ASC";
            this.ViewState["SortField"] = "Name";

            this.BindGrid();

        }

    }

    private void BindGrid()
    {

        GroupList groupList = this.CreateGroupAccess().GetSystemGroupList();
        ArrayList source = new ArrayList();

        foreach (Group g in groupList)
        {
            //can't modify and delete system group(Admin and R_SSRS)
            if (g.Id.Value == "A_CAA" || g.Id.Value == "C_ADM" || g.Id.Value == "C_CFG" || g.Id.Value == "P_ADM"
                || g.Id.Value == "P_CFG" || g.Id.Value == "R_SSRS")
            {
                // The listed ids are skipped only in team edition; other editions still show them.
                if (Valraria.Portal.Shared.Editions.IsTeamEdtion())
                    continue;
            }
            source.Add(g);
        }

        //Sort data
        GroupComparer comparer = new GroupComparer();
        // An empty SortField falls back to sorting by Name in ascending order.
        if (this.ViewState["SortField"].ToString() != "")
        {
            if (this.ViewState["SortDirection"].ToString() == "ASC")
            {
                comparer.Direction = System.Web.UI.WebControls.SortDirection.Ascending;
            }
            else
            {
                comparer.Direction = System.Web.UI.WebControls.SortDirection.Descending;
            }
            comparer.SortField = this.ViewState["SortField"].ToString();
        }
        else
        {
            comparer.Direction = System.Web.UI.WebControls.SortDirection.Ascending;
            comparer.SortField = "Name";
        }


        source.Sort(comparer);
        this.gdvGroups.DataSource = source;
        this.gdvGroups.DataBind();

        //check user access permissions for button
        Valraria.Data.User user1 = (Valraria.Data.User)this.Session["loggedInUser"];
        // The Add button follows the session user's UserInsert right.
        this.btnAdd.Enabled = user1.Rights.UserInsert.Value;

        // Recomputes the Delete button state from the checkboxes of the freshly bound rows.
        this.chkGroup_CheckedChanged(this.gdvGroups, EventArgs.Empty);

    }

    protected void gdvGroups_OnSorting(Object sender, GridViewSortEventArgs e)
    {
        // A click on the current column, compared without regard to case, flips the direction. A
        // click on another column only changes the field. For example, with Name sorted DESC,
        // clicking Key sorts by Key and stays DESC.
        if (ViewState["SortField"].ToString().ToUpper() != e.SortExpression.ToUpper())
        {
            ViewState["SortField"] = e.SortExpression;
        }
        else
        {
            if (ViewState["SortDirection"].ToString() == "ASC")
            {
                ViewState["SortDirection"] = "DESC";
            }
            else
            {
                ViewState["SortDirection"] = "ASC";
            }
        }

        // Ticked rows are captured by group key before BindGrid rebuilds the rows, then re-ticked
        // by key afterwards, so each selection stays with its group when rows change position.
        Hashtable checkedItemsTable = GetCheckedGroupItems();
        BindGrid();
        SetCheckedGroupItems(checkedItemsTable);

    }

    private Hashtable GetCheckedGroupItems()
    {
        Hashtable checkedItemsTable = new Hashtable();

        foreach (GridViewRow row in gdvGroups.Rows)
        {
            CheckBox chkSelect = (CheckBox)row.FindControl("chkSelect");
            if (chkSelect.Checked)
            {
                HiddenField hdfGroupKey = (HiddenField)row.FindControl("hdfGroupKey");
                // Only a key's presence matters; SetCheckedGroupItems tests for non-null.
                checkedItemsTable[hdfGroupKey.Value] = true;
            }
        }

        return checkedItemsTable;
    }


    private void SetCheckedGroupItems(Hashtable checkedItems)
    {
        foreach (GridViewRow row in gdvGroups.Rows)
        {
            HiddenField hdfGroupKey = (HiddenField)row.FindControl("hdfGroupKey");
            // A Hashtable returns null for a missing key, so only rows that were ticked before get
            // ticked again.
            if (checkedItems[hdfGroupKey.Value] != null)
            {
                ((CheckBox)row.FindControl("chkSelect")).Checked = true;
            }
        }

    }

    protected void lnbName_Click(object sender, EventArgs e)
    {
        foreach (GridViewRow row in gdvGroups.Rows)
        {
            // The clicked link is matched by reference to find its row, and the redirect carries
            // that row's hidden group key.
            if (sender == row.FindControl("lnbName"))
            {
                HiddenField hdfGroupKey = (HiddenField)row.FindControl("hdfGroupKey");
                Response.Redirect(Redirection.ApplicationPath(Request) + "/Content/SecurityGroupDetails.aspx?CID=secgrp&key=" + hdfGroupKey.Value);
            }
        }

    }

    protected void btnAdd_Click(object sender, EventArgs e)
    {

        // An empty key opens the details page for a new group.
        Response.Redirect(Redirection.ApplicationPath(Request) + "/Content/SecurityGroupDetails.aspx?CID=secgrp&key=");

    }

    protected void btnDelete_Click(object sender, EventArgs e)
    {
        // Nothing is deleted here; the confirmation panel replaces the action panel until Yes or
        // No is clicked.
        this.panHeader_Action.Visible = false;
        this.panHeader_Message.Visible = true;
    }

    protected void btnDelMsgNo_Click(object sender, EventArgs e)
    {
        this.panHeader_Action.Visible = true;
        this.panHeader_Message.Visible = false;
    }

    protected void btnDelMsgYes_Click(object sender, EventArgs e)
    {

        GroupAccess groupAccess = this.CreateGroupAccess();

        foreach (GridViewRow row in gdvGroups.Rows)
        {
            CheckBox chkSelect = (CheckBox)row.FindControl("chkSelect");
            if (chkSelect.Checked)
            {

                try
                {
                    HiddenField hdfGroupKey = (HiddenField)row.FindControl("hdfGroupKey");

                    // Each group is deleted on its own, so one failure does not stop the remaining
                    // rows.
                    groupAccess.Delete(hdfGroupKey.Value);
                }
                catch (Exception ex)
                {
                    // Each failure overwrites the label, so only the last failure's message is
                    // shown.
                    lblErrMsg.Text = ex.Message;
                    continue;
                }


            }

        }

        // Rebinding shows the list after the deletions and clears the ticks.
        BindGrid();

        this.panHeader_Action.Visible = true;
        this.panHeader_Message.Visible = false;
    }

    protected void chkGroup_CheckedChanged(object sender, EventArgs e)
    {
        bool enableDelButton = false;
        foreach (GridViewRow row in gdvGroups.Rows)
        {
            CheckBox chkSelect = (CheckBox)row.FindControl("chkSelect");
            if (chkSelect.Checked)
            {
                enableDelButton = true;
                // One ticked row is enough, so the loop stops at the first ticked row.
                break;
            }
        }
        Valraria.Data.User user1 = (Valraria.Data.User)this.Session["loggedInUser"];
        // Delete needs at least one ticked row plus both the UserModify and UserDelete rights.
        if (user1.Rights.UserModify.Value && user1.Rights.UserDelete.Value && enableDelButton)
            this.btnDelete.Enabled = true;
        else
            this.btnDelete.Enabled = false;

    }

}
}
