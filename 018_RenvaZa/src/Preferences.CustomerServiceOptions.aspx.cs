/*
 * Handles three customer service preference panels on the preferences page: default case options,
 * the list of users who monitor cases, and the assignment of notification email templates. For
 * monitoring, two values are cached in Session. One is the list of selected users and the other is
 * the available users grouped into UserGroups. Each is read from the data layer once and then
 * reused on later postbacks. Tree view handlers change the cached selected list in place and then
 * rebind the list box. MonitoringSaveButton_Click writes that list back. Users who have no email
 * address go through a Yes/No confirmation step before they are added.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using RenvaZa;
using RenvaZa.Comparers;
using RenvaZa.UserGrouping;
using Valraria.Data;
using RenvaZa.Content.Controls;

namespace RenvaZa {
public partial class Content_Preferences : MaxAdminContentPage
{
    /// <summary>
    /// Loads the stored defaults through one CSCaseAccess instance and binds them into the form.
    /// The response time unit list uses the codes W, D, H and I, which must match the unit code
    /// that the access layer stores.
    /// </summary>
    private void PopulateCSOptionsForm()
    {
        SectionSubTitle.Text = m_StrResMgr.GetString("GEN_PREF_FOR_CS_OPTIONS");
        string defaultTime = "";

        OptionList timePeriods = new OptionList();
        timePeriods.Add(new Option(0, m_StrResMgr.GetString("GEN_PREF_WEEKS"), "W"));
        timePeriods.Add(new Option(0, m_StrResMgr.GetString("GEN_PREF_DAYS"), "D"));
        timePeriods.Add(new Option(0, m_StrResMgr.GetString("GEN_PREF_HOURS"), "H"));
        timePeriods.Add(new Option(0, m_StrResMgr.GetString("GEN_PREF_MINS"), "I"));

        CSCaseAccess csAccess = CreateCSCaseAccess();
        // Returns the numeric amount and fills defaultTime by ref with the unit code. For example,
        // 2 with "D" shows "2" and selects the Days entry.
        int timeValue = csAccess.GetCSCaseDefaultResponseTime(ref defaultTime);
        CaseResponseTimeText.Text = timeValue.ToString();

        BindDropDown(CaseResponseTimeDropDownList, timePeriods, defaultTime);

        // Status options are read for the Status field of a new CSCase. The stored default status
        // is converted to a string so it can match the option values.
        OptionList statusList = CreateOptionAccess().ReadList(new CSCase().Status);
        BindDropDown(CaseStatusDropDownList, statusList, csAccess.GetCSCaseDefaultStatus().ToString());

        // Both checkboxes are inverted. Item 0 checked means the status cannot be modified, and
        // item 1 checked means assigned-to cannot be modified. The submit handler applies the same
        // inversion when saving.
        CaseActionsOptionsList.Items[0].Selected = !csAccess.GetCSCaseStatusModifiable();
        CaseActionsOptionsList.Items[1].Selected = !csAccess.GetCSCaseAssignedToModifiable();
    }

    protected void EditCSOptionsButton_Click(object sender, EventArgs e)
    {
        EnableCSOptionsFormElements(true);
    }

    protected void SubmitCSOptionsButton_Click(object sender, EventArgs e)
    {
        CSCaseAccess access = CreateCSCaseAccess();
        int timeValue = 0;

        // Input that is not numeric, or that falls outside 0..400 inclusive, makes the handler
        // return silently. For example, "401" or "abc" saves nothing and leaves the form in edit
        // mode.
        try
        {
            timeValue = Int32.Parse(CaseResponseTimeText.Text);
            if ((timeValue < 0) || (timeValue > 400)) return;
        }
        catch
        {
            return;
        }

        // Each setting is saved by a separate call. If a later call throws, the values saved
        // before it stay stored.
        access.SetCSCaseDefaultResponseTime(timeValue, CaseResponseTimeDropDownList.SelectedValue);

        access.SetCSCaseStatusModifiable(!CaseActionsOptionsList.Items[0].Selected);
        access.SetCSCaseAssignedModifiable(!CaseActionsOptionsList.Items[1].Selected);
        // The selected value comes from the status option list bound in PopulateCSOptionsForm, so
        // it is expected to parse as an integer.
        access.SetCSCaseDefaultStatus(Int32.Parse(CaseStatusDropDownList.SelectedValue));
        
        EnableCSOptionsFormElements(false);
        ClearCSNoItemSelectedMessage(ButtonLocation.Both);
    }

    protected void CancelCSOptionsButton_Click(object sender, EventArgs e )
    {
        // Re-reads the stored values, which discards anything typed during the edit.
        PopulateCSOptionsForm();
        EnableCSOptionsFormElements(false);
        ClearCSNoItemSelectedMessage(ButtonLocation.Both);
    }

    /// <summary>
    /// bMode true is edit mode. It shows Submit and Cancel, hides Edit and enables the inputs. The
    /// section menu is disabled while editing and enabled again in view mode.
    /// </summary>
    private void EnableCSOptionsFormElements(bool bMode)
    {
        if (bMode)
            SectionSubTitle.Text = m_StrResMgr.GetString("GEN_PREF_FOR_CS_MODIFY_OPTIONS");
        else
            SectionSubTitle.Text = m_StrResMgr.GetString("GEN_PREF_FOR_CS_OPTIONS");

        SubmitCSOptionsButton.Visible = bMode;
        CancelCSOptionsButton.Visible = bMode;
        EditCSOptionsButton.Visible = !bMode;

        CaseResponseTimeText.Enabled = bMode;
        CaseResponseTimeDropDownList.Enabled = bMode;
        CaseStatusDropDownList.Enabled = bMode;
        CaseActionsOptionsList.Enabled = bMode;
        CSSelectMenu.Enabled = !bMode;
    }

    /// <summary>
    /// Removing only the selected-users cache makes the next GetMonitoringSelectedUsers read the
    /// stored list again, which drops unsaved changes. The available-groups cache stays in Session.
    /// </summary>
    private void PopulateMonitoringTreeView()
    {
        SectionSubTitle.Text = m_StrResMgr.GetString("GEN_PREF_FOR_CS_MONITOR");

        // clear cached users to force new load
        Session.Remove(MonitoringSelectedUsersSessionID);
        DisplayMonitoringSelectedUsers();
    }

    private void DisplayMonitoringSelectedUsers()
    {
        UserList selUsers = GetMonitoringSelectedUsers();
        // The list box binds to the sorted and filtered result. The session list itself keeps its
        // order because SortUsersByDisplayName builds a new list once it has two or more entries.
        MonitoringListBox.DataSource = SortUsersByDisplayName(selUsers);
        MonitoringListBox.DataValueField = "Key";
        MonitoringListBox.DataTextField = "DisplayName";  
        MonitoringListBox.DataBind();
    }
    /// <summary>
    /// Returns the session-held instance. Callers Clear, Add and Remove on it directly, so their
    /// changes carry over to later postbacks without storing it in Session again.
    /// </summary>
    private UserList GetMonitoringSelectedUsers()
    {
        UserList actUsers;
        if (Session[MonitoringSelectedUsersSessionID] == null)
        {
            // there are no cached users => read from AS
            actUsers = CreateUserAccess().ReadCaseMonitoringUserList();

            // cache users
            Session[MonitoringSelectedUsersSessionID] = actUsers;
        }
        else
        {
            // cached users exist => restore them 
            actUsers = (UserList)Session[MonitoringSelectedUsersSessionID];
        }

        return actUsers;
    }
    /// <summary>
    /// Lists with fewer than two users are returned unchanged and unfiltered. Larger lists are
    /// copied, sorted with UserComparer and then filtered into a new UserList.
    /// </summary>
    private UserList SortUsersByDisplayName(UserList selUsers)
    {
        if (selUsers.Count < 2)
            return selUsers;

        ArrayList selList = new ArrayList();

        foreach (User user in selUsers)
            selList.Add(user);

        UserComparer comparer = new UserComparer();
        selList.Sort(comparer);

        UserList result = new UserList();

        bool cloudMode = General.IsEnabledHostedCloudMode();

        foreach (User user in selList)
        {
            // The EMAILUSER and WEBUSER ids are never shown or offered as monitoring users in
            // lists of two or more.
            if (user.UserId.Value == "EMAILUSER" || user.UserId.Value == "WEBUSER")
                continue;

            // In hosted cloud mode the HYZACFRCPL user is visible only when the current user is
            // that same user.
            if (cloudMode && user.UserId.Value == "HYZACFRCPL" && CurrentUser.UserId.Value != "HYZACFRCPL")
                continue;

            result.Add(user);
        }

        return result;
    }

    /// <summary>
    /// Shows the tree cell and switches both action bars to edit mode. The section menu is disabled
    /// until Save or Cancel runs.
    /// </summary>
    protected void SwitchToEditModeButton_Click(object sender, EventArgs e)
    {
        MonitoringTreeViewCell.Visible = true;
        MonitoringActionsMultiView.SetActiveView(MonitoringActionsEditModeView);
        MonitoringActionsMultiView2.SetActiveView(MonitoringActionsEditModeView2);
        CSSelectMenu.Enabled = false;

        DisplayGroupedUsers();
    }

    /// <summary>
    /// Rebuilds the tree from scratch. The cached selection is applied to the groups before any
    /// nodes are added. Users in groups of type None become top-level nodes first, and the other
    /// groups follow with their own subtrees.
    /// </summary>
    private void DisplayGroupedUsers()
    {
        MonitoringTreeView.Nodes.Clear();
        UserGroups groups = GetUserGroups();
        // groups.Users: Tree view in Edit mode shows only Active users and Users checked in Settings->Preference->Monitoring page in View mode
        groups.ApplySelectedUsers(GetMonitoringSelectedUsers());

        // add unit users first
        foreach (string key in groups.Groups.Keys)
        {
            UserUnitGroup group = (UserUnitGroup)groups.Groups[key];
            if (group.Type == UserGroupTypeEnum.None)
            {
                foreach (TreeNode unitNode in group.Node.ChildNodes)
                {
                    // Each child node's Value is the key into group.Users. The user's own Node
                    // object is what gets added to the tree.
                    TreeNode userNode = ((UserUnit)group.Users[unitNode.Value]).Node;
                    // Decoding before encoding prevents double encoding. Both "A &amp; B" and "A &
                    // B" end up as "A &amp; B".
                    userNode.Text = Server.HtmlEncode(Server.HtmlDecode(userNode.Text));
                    MonitoringTreeView.Nodes.Add(userNode);
                }
            }
        }

        // add system directory groups
        foreach (string key in groups.Groups.Keys)
        {
            UserUnitGroup group = (UserUnitGroup)groups.Groups[key];
            if (group.Type != UserGroupTypeEnum.None)
            {
                MonitoringTreeView.Nodes.Add(group.Node);
                // The group node just added is the last one in the collection. Only that node and
                // its direct children are re-encoded, not any deeper levels.
                MonitoringTreeView.Nodes[MonitoringTreeView.Nodes.Count - 1].Text = Server.HtmlEncode(Server.HtmlDecode(MonitoringTreeView.Nodes[MonitoringTreeView.Nodes.Count - 1].Text));
                foreach (TreeNode childNode in MonitoringTreeView.Nodes[MonitoringTreeView.Nodes.Count - 1].ChildNodes)
                    childNode.Text = Server.HtmlEncode(Server.HtmlDecode(childNode.Text));
            }
        }
    }

    /// <summary>
    /// The grouping is built once and kept in Session under its own key. It does not change when
    /// the selected list changes in memory.
    /// </summary>
    private UserGroups GetUserGroups()
    {
        UserGroups userGroups;
        if (Session[MonitoringAvailableUsersSessionID] == null)
        {
            UserList availUsers = CreateUserAccess().ReadMonitoringAvailableUserList();
            UserList users = new UserList();
            
            // users without login rights are still listed when they are already monitored
            UserList monitoredUsers = GetMonitoringSelectedUsers();
            foreach (User itUser in availUsers)
            {
                // A user counts as authorised if any one of the four login rights is set.
                bool bIsAuthorised = itUser.Rights.AllowValrariaLogin.Value ||
                                     itUser.Rights.AllowPortalLogin.Value ||
                                     itUser.Rights.AllowWirelessLogin.Value ||
                                     itUser.Rights.AllowWirelessLoginLite.Value;

                // Users without any login right are kept only if their Key already appears in the
                // monitored list. This is checked by a linear scan.
                if (bIsAuthorised == false)
                {
                    bool bIsInMonitoredUsers = false;
                    foreach (User itMonitoredUser in monitoredUsers)
                    {
                        if (itUser.Key == itMonitoredUser.Key)
                        {
                            bIsInMonitoredUsers = true;
                            break;
                        }
                    }
                    if (bIsInMonitoredUsers == false)
                        continue;
                }
                users.Add(itUser);
            }
            // Sorting here also applies the id filters from SortUsersByDisplayName before the
            // users are grouped.
            users = SortUsersByDisplayName(users);
            userGroups = new UserGroups(users);
            Session[MonitoringAvailableUsersSessionID] = userGroups;
        }
        else
        {
            userGroups = (UserGroups)Session[MonitoringAvailableUsersSessionID];
        }
        
        return userGroups;
    }

    protected void MonitoringSaveButton_Click(object sender, EventArgs e)
    {
        try
        {
            // Any failure surfaces as a generic Exception. The switch back to view mode below is
            // then skipped.
            CreateUserAccess().UpdateCaseMonitoringUserList(GetMonitoringSelectedUsers());
        }
        catch
        {
            throw new Exception("Cannot update Case monitoring user list!");
        }

        MonitoringTreeViewCell.Visible = false;
        MonitoringActionsMultiView.SetActiveView(MonitoringActionsViewModeView);
        MonitoringActionsMultiView2.SetActiveView(MonitoringActionsViewModeView2);
        CSSelectMenu.Enabled = true;
    }

    protected void MonitoringCancelButton_Click(object sender, EventArgs e)
    {
        // Reloads the stored list, which throws away the selection changes made in Session during
        // this edit.
        PopulateMonitoringTreeView();
        MonitoringTreeViewCell.Visible = false;
        MonitoringActionsMultiView.SetActiveView(MonitoringActionsViewModeView);
        MonitoringActionsMultiView2.SetActiveView(MonitoringActionsViewModeView2);
        CSSelectMenu.Enabled = true;
    }

    /// <summary>
    /// CheckForCandidates checks the tree nodes of users who have an email address and collects
    /// those who do not. It returns false when such candidates exist.
    /// </summary>
    protected void SelectAllMonitButton_Click(object sender, EventArgs e)
    {
        CandidateList = new ArrayList();
        if (!CheckForCandidates(MonitoringTreeView.Nodes))
        {
            // The candidate list is stored in Session so the Yes and No handlers can work through
            // it on later postbacks.
            Session.Add(CandidateListSessionId, CandidateList);
            AskAboutCandidate(null);
            // Brings the selected list in line with the check states that CheckForCandidates just
            // set.
            SelectPreselectedNodes(MonitoringTreeView.Nodes);
            DisplayMonitoringSelectedUsers();
        }
        else
        {
            // When no user lacks an email address, the selection is rebuilt from every leaf in the
            // tree.
            GetMonitoringSelectedUsers().Clear();
            SelectNodes(MonitoringTreeView.Nodes, true);
            DisplayMonitoringSelectedUsers();
        }
    }

    private void EnableCSMonitoringControls(bool DoEnable)
    {
        MonitoringTreeView.Enabled = DoEnable;
        SelectAllMonitButton.Enabled = DoEnable;
        DeselectAllMonitButton.Enabled = DoEnable;
        MonitoringListBox.Enabled = DoEnable;
    }

    /// <summary>
    /// Walks the tree depth first. The return value of the recursive call is ignored, and the
    /// result is read from the shared CandidateList, which only the caller resets.
    /// </summary>
    private bool CheckForCandidates(TreeNodeCollection treeNodeCollection)
    {
        if (CandidateList == null)
            CandidateList = new ArrayList();
        
        foreach (TreeNode node in treeNodeCollection)
        {
            if (node.ChildNodes.Count > 0)
            {
                CheckForCandidates(node.ChildNodes);
            }
            else
            {
                // Leaf values are looked up as user keys. If a lookup throws, that node is neither
                // checked nor recorded as a candidate.
                try
                {
                    User currentUser = CreateUserAccess().GetUser(node.Value);
                    if (String.IsNullOrEmpty(currentUser.Details.EmailAddress.Value))
                    {
                        // Candidates are deduplicated by Key, so a user who appears under several
                        // groups is asked about only once.
                        if (UserInListIndex(currentUser.Key, CandidateList) < 0)
                            CandidateList.Add(currentUser);
                    }
                    else
                        node.Checked = true;
                }
                catch { }
            }
        }
        return (CandidateList.Count == 0);
    }

    protected void DeselectAllMonitButton_Click(object sender, EventArgs e)
    {
        GetMonitoringSelectedUsers().Clear();
        SelectNodes(MonitoringTreeView.Nodes, false);
        DisplayMonitoringSelectedUsers();
    }

    /// <summary>
    /// Forces every node in the collection and its subtrees to doSelect. When selecting, it adds
    /// leaf users that are missing from the list. When deselecting, it removes any entry whose Key
    /// equals the node's Value.
    /// </summary>
    private void SelectNodes(TreeNodeCollection treeNodeCollection, bool doSelect)
    {
        UserAccess access = CreateUserAccess();
        foreach (TreeNode node in treeNodeCollection)
        {
            node.Checked = doSelect;
            // This is the same session instance each time, so changes made for earlier nodes are
            // visible here.
            UserList selUsers = GetMonitoringSelectedUsers();
            bool bFound = false;
            int i = 0;

            foreach (User it in selUsers)
            {
                if (it.Key == node.Value)
                {
                    bFound = true;
                    if (doSelect) break;

                    // The loop breaks right after Remove(i), so enumeration does not continue over
                    // the changed collection. i tracks the matched position.
                    selUsers.Remove(i);
                    break;
                }
                i++;
            }
            // Only leaves become users. Group nodes are checked or unchecked but are never added.
            if (doSelect && !bFound && node.ChildNodes.Count <= 0)
            {
                User mUser = access.GetUser(node.Value);
                selUsers.Add(mUser);
            }
            if (node.ChildNodes.Count > 0)
            {
                SelectNodes(node.ChildNodes, doSelect);
            }
        }
    }

    /// <summary>
    /// Works like SelectNodes, except it uses each node's existing Checked state instead of forcing
    /// one, and it never changes Checked.
    /// </summary>
    private void SelectPreselectedNodes(TreeNodeCollection treeNodeCollection)
    {
        UserAccess access = CreateUserAccess();
        foreach (TreeNode node in treeNodeCollection)
        {
            UserList selUsers = GetMonitoringSelectedUsers();
            bool bFound = false;
            int i = 0;

            foreach (User it in selUsers)
            {
                if (it.Key == node.Value)
                {
                    bFound = true;
                    if (node.Checked) break;

                    selUsers.Remove(i);
                    break;
                }
                i++;
            }
            if (node.Checked && !bFound && node.ChildNodes.Count <= 0)
            {
                User mUser = access.GetUser(node.Value);
                selUsers.Add(mUser);
            }
            if (node.ChildNodes.Count > 0)
            {
                SelectPreselectedNodes(node.ChildNodes);
            }
        }
    }

    public void MonitoringTreeView_Select(object sender, EventArgs e)
    {
        bool doSelect = false;
        // Clicking a group node toggles its direct children. If any child is unchecked, all are
        // selected. If all are already checked, all are cleared. For example, with 3 children and
        // 2 checked, all 3 become checked.
        foreach (TreeNode childNode in MonitoringTreeView.SelectedNode.ChildNodes)
        {
            if (!childNode.Checked)
            {
                doSelect = true;
                break;
            }
        }

        SelectNodes(MonitoringTreeView.SelectedNode.ChildNodes, doSelect);
        // The same user can sit under several groups, so each child's new state is copied to every
        // other node with the same value.
        foreach (TreeNode childNode in MonitoringTreeView.SelectedNode.ChildNodes)
            SetCheckForAllUserInstances(childNode, MonitoringTreeView.Nodes);
        DisplayMonitoringSelectedUsers();
    }

    /// <summary>
    /// Unchecking removes the user. Checking adds a user who has an email address. Otherwise the
    /// node value is stored in Session and confirmation is requested, and the node stays checked
    /// until No is clicked.
    /// </summary>
    public void MonitoringTreeView_CheckboxClick( object sender, CheckedNodeEventArgs e )
    {
        UserList selUsers = GetMonitoringSelectedUsers();
        bool bFound = false;
        int i = 0;

        foreach (User it in selUsers)
        {
            if (it.Key == e.Node.Value)
            {
                bFound = true;
                if (e.Node.Checked) break;

                selUsers.Remove(i);
                break;
            }
            i++;
        }
        if (e.Node.Checked && !bFound)
        {
            User mUser = CreateUserAccess().GetUser(e.Node.Value);
            if (mUser.Details.EmailAddress.Value != string.Empty)
                selUsers.Add(mUser);
            else
            {
                Session["CaseMonitoringUserCandidate"] = e.Node.Value;
                AskAboutCandidate(mUser);
            }
        }

        SetCheckForAllUserInstances(e.Node, MonitoringTreeView.Nodes);
       
        DisplayMonitoringSelectedUsers();
    }

    /// <summary>
    /// Shows a confirmation for one user who has no email address. The tree, both select buttons
    /// and the list box stay disabled until Yes or No is clicked.
    /// </summary>
    private void AskAboutCandidate(User candidate)
    {
        // no candidate given: take the first one from the candidate list cached in session
        if (candidate == null)
        {
            // Called with null only when a non-empty candidate list has already been stored in
            // Session. Its first entry is the user being asked about.
            CandidateList = (ArrayList)Session[CandidateListSessionId];
            candidate = (User)CandidateList[0];
        }

        CandidateConfirmMessageLabel.Text = String.Format(m_StrResMgr.GetString("MSG_PREF_ADD_USER_WITHOUT_EMAIL"), HttpUtility.HtmlEncode(candidate.DisplayName));

        MonitoringActionsMultiView.SetActiveView(MonitoringActionsCandidateModeView);
        MonitoringActionsMultiView2.SetActiveView(MonitoringActionsCandidateModeView2);
        EnableCSMonitoringControls(false);
    }

    /// <summary>
    /// Depth-first search that checks each parent before its children. It returns the first node
    /// whose Value matches, or null when none does.
    /// </summary>
    private TreeNode FindCandidateNode(string value, TreeNodeCollection treeNodeCollection)
    {
        foreach (TreeNode node in treeNodeCollection)
        {
            if (node.Value == value)
                return node;

            if (node.ChildNodes.Count > 0)
            {
                TreeNode newNode = FindCandidateNode(value, node.ChildNodes);
                if (newNode != null)
                    return newNode;
            }
        }
        return null;
    }

    protected void MonitoringCandidateYesButton_Click(object sender, EventArgs e)
    {
        bool doHandleAllCandidates = false;
        string candidateID = (string)Session["CaseMonitoringUserCandidate"];

        // A non-empty candidate list from Select All takes precedence over the single id stored by
        // a checkbox click.
        if (Session[CandidateListSessionId] != null)
        {
            CandidateList = (ArrayList)Session[CandidateListSessionId];
            if (CandidateList.Count > 0)
            {
                candidateID = ((User)CandidateList[0]).Key;
                doHandleAllCandidates = true;
            }
        }

        TreeNode currentNode = FindCandidateNode(candidateID, MonitoringTreeView.Nodes);

        // If the node is not found, the candidate view stays active and the controls stay
        // disabled.
        if (currentNode == null)
            return;

        currentNode.Checked = true;

        UserList selUsers = GetMonitoringSelectedUsers();
        if (UserInListIndex(currentNode.Value, selUsers) < 0)
            selUsers.Add(CreateUserAccess().GetUser(currentNode.Value));

        SetCheckForAllUserInstances(currentNode, MonitoringTreeView.Nodes);
        
        DisplayMonitoringSelectedUsers();
        MonitoringActionsMultiView.SetActiveView(MonitoringActionsEditModeView);
        MonitoringActionsMultiView2.SetActiveView(MonitoringActionsEditModeView2);
        // Only the tree is enabled again here. The other controls come back once no candidates
        // remain.
        MonitoringTreeView.Enabled = true;
     
        if (doHandleAllCandidates)
        {
            // The list read from Session is modified here, so removing its head moves to the next
            // candidate on the next Yes or No.
            CandidateList.RemoveAt(0);
            if (CandidateList.Count > 0)
                AskAboutCandidate(null);
            else
                EnableCSMonitoringControls(true);
        }
        else
            EnableCSMonitoringControls(true);
    }

    /// <summary>
    /// Mirrors the Yes handler, except the candidate is unchecked and removed from the selection.
    /// The list box is rebound only if something was removed.
    /// </summary>
    protected void MonitoringCandidateNoButton_Click(object sender, EventArgs e)
    {
        bool doHandleAllCandidates = false;
        string candidateID = (string)Session["CaseMonitoringUserCandidate"];

        if (Session[CandidateListSessionId] != null)
        {
            CandidateList = (ArrayList)Session[CandidateListSessionId];
            if (CandidateList.Count > 0)
            {
                candidateID = ((User)CandidateList[0]).Key;
                doHandleAllCandidates = true;
            }
        }

        TreeNode currentNode = FindCandidateNode(candidateID, MonitoringTreeView.Nodes);

        if (currentNode == null)
            return;

        currentNode.Checked = false;

        UserList selUsers = GetMonitoringSelectedUsers();
        int index = UserInListIndex(currentNode.Value, selUsers);
        if (index > -1)
        {
            selUsers.Remove(index);
            DisplayMonitoringSelectedUsers();
        }

        SetCheckForAllUserInstances(currentNode, MonitoringTreeView.Nodes);
    
        MonitoringActionsMultiView.SetActiveView(MonitoringActionsEditModeView);
        MonitoringActionsMultiView2.SetActiveView(MonitoringActionsEditModeView2);
        MonitoringTreeView.Enabled = true;

        if (doHandleAllCandidates)
        {
            CandidateList.RemoveAt(0);
            if (CandidateList.Count > 0)
                AskAboutCandidate(null);
            else
                EnableCSMonitoringControls(true);
        }
        else
            EnableCSMonitoringControls(true);
    }

    /// <summary>
    /// Walks the whole tree and copies the clicked node's Checked state to every node with the same
    /// Value, including the clicked node itself.
    /// </summary>
    private void SetCheckForAllUserInstances(TreeNode clickedNode, TreeNodeCollection nodes)
    {
        foreach (TreeNode node in nodes)
        {
            if (node.Value == clickedNode.Value)
            {
                node.Checked = clickedNode.Checked;
            }
            
            if (node.ChildNodes.Count > 0)
            {
                SetCheckForAllUserInstances(clickedNode, node.ChildNodes);
            }
        }
    }

    /// <summary>
    /// Switches the notification panel to edit mode by showing the edit actions and taking the
    /// notification control out of view mode.
    /// </summary>
    protected void imbCsNotiModify_Click(object sender, EventArgs e)
    {
        lblCsNotiHeaderText.Text = m_StrResMgr.GetString("FLD_PREF_CS_NOTI_MODIFY_TITLE");
        spaCsNotiActView.Visible = false;
        spaCsNotiActEdit.Visible = true;
        spaCsNotiActAddTemp.Visible = false;
        ucCsNotification.ViewMode = false;
    }

    protected void imbCsNotiListSave_Click(object sender, EventArgs e)
    {
        // The panel returns to view mode and reloads only when SaveSettings reports success.
        // Otherwise it stays in edit mode.
        if (ucCsNotification.SaveSettings())
        {
            lblCsNotiHeaderText.Text = m_StrResMgr.GetString("FLD_PREF_CS_NOTI_VIEW_TITLE");
            spaCsNotiActView.Visible = true;
            spaCsNotiActEdit.Visible = false;
            spaCsNotiActAddTemp.Visible = false;

            ucCsNotification.LoadSettings();
            ucCsNotification.ViewMode = true;
        }
    }

    protected void imbCsNotiListCancel_Click(object sender, EventArgs e)
    {
        // Reloading the settings discards unsaved edits in the notification control.
        lblCsNotiHeaderText.Text = m_StrResMgr.GetString("FLD_PREF_CS_NOTI_VIEW_TITLE");
        spaCsNotiActView.Visible = true;
        spaCsNotiActEdit.Visible = false;
        spaCsNotiActAddTemp.Visible = false;

        ucCsNotification.LoadSettings();
        ucCsNotification.ViewMode = true;
    }

    protected void ucCsNotification_Command(object sender, CommandEventArgs e)
    {
        // The flag passed to LoadEmailTemplates and the stored user flag are opposites. A customer
        // template loads with true and stores "False".
        if (e.CommandName == "AssignCustomerTemplate")
        {
            ucCsEmailTemplates.LoadEmailTemplates(true);
            hdfCsEmailTemplateForUser.Value = false.ToString();
        }
        else if (e.CommandName == "AssignUserTemplate")
        {
            ucCsEmailTemplates.LoadEmailTemplates(false);
            hdfCsEmailTemplateForUser.Value = true.ToString();
        }

        lblCsNotiHeaderText.Text = m_StrResMgr.GetString("FLD_PREF_CS_NOTI_SEL_TEMP_TITLE");
        // The action id and the user flag are kept in hidden fields so imbCsNotiAddTempSave_Click
        // can read them on the next postback. An unknown command still opens the template view
        // without reloading templates.
        hdfCsEmailTemplateActionId.Value = e.CommandArgument.ToString();
        spaCsNotiActAddTemp.Visible = true;
        spaCsNotiActEdit.Visible = spaCsNotiActView.Visible = false;
        mtvCsNotification.SetActiveView(vueCsNotiAddTemp);
    }

    protected void imbCsNotiAddTempSave_Click(object sender, EventArgs e)
    {
        lblCsNotiHeaderText.Text = m_StrResMgr.GetString("FLD_PREF_CS_NOTI_MODIFY_TITLE");
        spaCsNotiActView.Visible = false;
        spaCsNotiActEdit.Visible = true;
        spaCsNotiActAddTemp.Visible = false;
        // If no template is selected, nothing is assigned, but the panel still returns to the
        // list. Convert.ToBoolean reads the "True" or "False" written by bool.ToString().
        CSCase.NotificationEmailTemplate template = ucCsEmailTemplates.GetCurrentEmailTemplate();
        if (template != null)
            ucCsNotification.AssignEmailTemplate(hdfCsEmailTemplateActionId.Value, Convert.ToBoolean(hdfCsEmailTemplateForUser.Value), template);
        mtvCsNotification.SetActiveView(vueCsNotiList);
    }

    /// <summary>
    /// Returns to the edit list without assigning a template.
    /// </summary>
    protected void imbCsNotiAddTempCancel_Click(object sender, EventArgs e)
    {
        lblCsNotiHeaderText.Text = m_StrResMgr.GetString("FLD_PREF_CS_NOTI_MODIFY_TITLE");
        spaCsNotiActView.Visible = false;
        spaCsNotiActEdit.Visible = true;
        spaCsNotiActAddTemp.Visible = false;
        mtvCsNotification.SetActiveView(vueCsNotiList);
    }
}
}
