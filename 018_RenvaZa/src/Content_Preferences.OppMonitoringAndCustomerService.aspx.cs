/*
 * Code-behind for two areas of a preferences page. The first keeps a session-held list of users
 * picked for opportunity monitoring in step with a checkbox tree, and asks for confirmation before
 * adding a user with no email address. The second shows customer-service case value lists (seven
 * setup tables) as a tree with add, edit, delete, duplicate-warning and status-availability forms.
 * State passes through Session: the selected-user list, the pending candidate or candidate queue,
 * the mirror of tree roots and the status table key. ViewState holds the code and key being edited
 * and the nodes checked for deletion. LoadCSPreferences must run first, because later handlers
 * read the session mirror it stores.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using System.ComponentModel;
using System.Web.UI.HtmlControls;
using System.Data;
using Valraria.Data;
using System.Security;
using System.Text;
using System.Web.Services;
using RenvaZa;
using Valraria.Authentication;

namespace RenvaZa {
public partial class Content_Preferences : MaxAdminContentPage
{
    /// <summary>
    /// The session list is emptied first, so the recursive pass below finds nothing to remove and
    /// only clears every checkbox. The summary display is then rebuilt.
    /// </summary>
    protected void OppDeselectAllMonitButton_Click(object sender, EventArgs e)
    {
        GetOppMonitoringSelectedUsers().Clear();
        SelectOppNodes(OppMonitoringTreeView.Nodes, false);
        DisplayOppMonitoringSelectedUsers();
    }

    /// <summary>
    /// Recursively forces every node in the collection, and in all its descendants, to doSelect,
    /// and keeps the selected-user list matched to it. A node is tied to a list entry when the
    /// user's Key equals the node's Value. Deselecting removes the matching entry. Selecting adds a
    /// user only for a leaf node that has no entry yet, so a group node never becomes a list entry
    /// itself.
    /// </summary>
    private void SelectOppNodes(TreeNodeCollection treeNodeCollection, bool doSelect)
    {
        UserAccess oUserAccess = CreateUserAccess();
        foreach (TreeNode node in treeNodeCollection)
        {
            node.Checked = doSelect;
            UserList oUserList = GetOppMonitoringSelectedUsers();
            bool found = false;
            int i = 0;
            // The index i counts up alongside the enumeration so that Remove can delete by
            // position. The loop breaks right after a removal, so enumeration never continues over
            // the changed list.
            foreach (User tempUser in oUserList)
            {
                if (tempUser.Key == node.Value)
                {
                    found = true;
                    if (doSelect == false)
                        oUserList.Remove(i);
                    break;
                }
                i++;
            }
            // Example: selecting leaf "u1" when no entry has Key "u1" loads that user and appends
            // it. A parent node is skipped here and handled through the recursion below.
            if (doSelect && !found && node.ChildNodes.Count == 0)
            {
                User oUser = oUserAccess.GetUser(node.Value);
                oUserList.Add(oUser);
            }
            if (node.ChildNodes.Count != 0)
                SelectOppNodes(node.ChildNodes, doSelect);
        }
    }
    /// <summary>
    /// Works like SelectOppNodes, but it does not force a state. It reads each node's existing
    /// Checked flag and brings the selected-user list into line with checkboxes that are already
    /// set.
    /// </summary>
    private void SelectOppPreselectedNodes(TreeNodeCollection treeNodeCollection)
    {
        UserAccess oUserAccess = CreateUserAccess();
        foreach (TreeNode node in treeNodeCollection)
        {
            UserList oUserList = GetOppMonitoringSelectedUsers();
            bool found = false;
            int i = 0;
            foreach (User tempUser in oUserList)
            {
                if (tempUser.Key == node.Value)
                {
                    found = true;
                    if (node.Checked == false)
                        oUserList.Remove(i);
                    break;
                }
                i++;
            }
            if (node.Checked && !found && node.ChildNodes.Count == 0)
            {
                User oUser = oUserAccess.GetUser(node.Value);
                oUserList.Add(oUser);
            }
            if (node.ChildNodes.Count != 0)
                SelectOppPreselectedNodes(node.ChildNodes);
        }
    }

    /// <summary>
    /// Clicking a parent node toggles its direct children as a group. If any child is unchecked,
    /// all of them are checked and added. If every child is already checked, or there are none, all
    /// are unchecked and removed.
    /// </summary>
    public void OppMonitoringTreeView_Select(object sender, System.EventArgs e)
    {
        bool isChecked = false;
        // Example: child A is checked and child B is not, so isChecked becomes true and both end
        // up checked.
        foreach (TreeNode node in OppMonitoringTreeView.SelectedNode.ChildNodes)
        {
            if (node.Checked == false)
            {
                isChecked = true;
                break;
            }
        }

        SelectOppNodes(OppMonitoringTreeView.SelectedNode.ChildNodes, isChecked);

        // Only the direct children are passed on here. The same user can appear under several
        // parents, and this keeps every other instance of each child showing the same checkbox
        // state.
        foreach (TreeNode node in OppMonitoringTreeView.SelectedNode.ChildNodes)
        {
            SetCheckForAllUserInstances(node, OppMonitoringTreeView.Nodes);
        }

        DisplayOppMonitoringSelectedUsers();
    }

    /// <summary>
    /// Syncs the list to one clicked checkbox. Unchecking removes the user's entry if one exists.
    /// Checking a user who has no entry either adds them or, when their email address is empty,
    /// holds them back until the confirmation prompt is answered. This path has no leaf check,
    /// unlike SelectOppNodes.
    /// </summary>
    public void OppMonitoringTreeView_CheckboxClick(object sender, CheckedNodeEventArgs e)
    {
        UserList oUserList = GetOppMonitoringSelectedUsers();
        bool found = false;
        int i = 0;
        foreach (User tempUser in oUserList)
        {
            if (tempUser.Key == e.Node.Value)
            {
                found = true;
                if (e.Node.Checked == false)
                    oUserList.Remove(i);
                break;
            }
            i++;
        }
        if (e.Node.Checked && !found)
        {
            User oUser = CreateUserAccess().GetUser(e.Node.Value);
            // A user without an email address is not added yet. The node value is saved in Session
            // so the Yes and No handlers can find the node on the next postback.
            if (oUser.Details.EmailAddress.Value != string.Empty)
                oUserList.Add(oUser);
            else
            {
                Session["OppMonitoringUserCandidate"] = e.Node.Value;
                AskAboutOppCandidate(oUser);
            }
        }

        SetCheckForAllUserInstances(e.Node, OppMonitoringTreeView.Nodes);

        DisplayOppMonitoringSelectedUsers();
    }

    private void AskAboutOppCandidate(User candidate)
    {
        // A null argument means "next in the queue": the head of the candidate list in Session is
        // shown. This also reloads the OppCandidateList field from Session.
        if (candidate == null)
        {
            OppCandidateList = (ArrayList)Session[OppCandidateListSessionId];
            candidate = (User)OppCandidateList[0];
        }

        // The display name is HTML-encoded before it is placed into the localized message, because
        // the label renders its Text as markup.
        OppCandidateConfirmMessageLabel.Text = string.Format(
            m_StrResMgr.GetString(-1, "MSG_PREF_ADD_USER_WITHOUT_EMAIL", true),
            Server.HtmlEncode(candidate.DisplayName));
        OppMonitoringActionsMultiView.SetActiveView(OppMonitoringActionsCandidateModeView);
        OppMonitoringActionsMultiView2.SetActiveView(OppMonitoringActionsCandidateModeView2);

        // The monitoring controls stay disabled until the Yes or No handler re-enables them.
        EnableOppMonitoringControls(false);
    }

    /// <summary>
    /// Confirms adding the pending candidate. Its node value comes from the single-candidate
    /// Session key, unless a non-empty candidate queue exists in Session. In that case the queue
    /// head wins and bluljucni marks queue mode.
    /// </summary>
    protected void OppMonitoringCandidateYesButton_Click(object sender, EventArgs e)
    {
        bool bluljucni = false;
        string candidateNodeValue = (string)Session["OppMonitoringUserCandidate"];
        
        if (Session[OppCandidateListSessionId] != null)
        {
            OppCandidateList = (ArrayList)Session[OppCandidateListSessionId];
            if (OppCandidateList.Count > 0)
            {
                candidateNodeValue = ((User)OppCandidateList[0]).Key;
                bluljucni = true;
            }
        }
        // When no node with that value exists, the handler returns here, before any view or
        // control state is changed.
        TreeNode candidateNode = FindCandidateNode(candidateNodeValue, OppMonitoringTreeView.Nodes);
        if (candidateNode == null)
            return;
        candidateNode.Checked = true;
                
        UserList oUserList = GetOppMonitoringSelectedUsers();
        int index = UserInListIndex(candidateNode.Value, oUserList);
        // The user is added whether or not they have an email address. Confirming is the point of
        // this step, and UserInListIndex prevents a second entry.
        if (index < 0)
            oUserList.Add(CreateUserAccess().GetUser(candidateNode.Value));

        SetCheckForAllUserInstances(candidateNode, OppMonitoringTreeView.Nodes);

        DisplayOppMonitoringSelectedUsers();
        OppMonitoringActionsMultiView.SetActiveView(OppMonitoringActionsEditModeView);
        OppMonitoringActionsMultiView2.SetActiveView(OppMonitoringActionsEditModeView2);

        OppMonitoringTreeView.Enabled = true;

        // In queue mode the answered head is dropped. Example: with 2 queued, the first Yes leaves
        // 1 and asks about it while controls stay disabled. The second Yes leaves 0 and re-enables
        // the controls.
        if (bluljucni)
        {
            OppCandidateList.RemoveAt(0);
            if (OppCandidateList.Count > 0)
                AskAboutOppCandidate(null);
            else
                EnableOppMonitoringControls(true);

        }
        else
            EnableOppMonitoringControls(true);
    }

    /// <summary>
    /// Declines the pending candidate. It finds the candidate the same way as the Yes handler,
    /// unchecks the node and removes the user's entry if one exists.
    /// </summary>
    protected void OppMonitoringCandidateNoButton_Click(object sender, EventArgs e)
    {
        bool bluljucni = false;
        string candidateNodeValue = (string)Session["OppMonitoringUserCandidate"];

        if (Session[OppCandidateListSessionId] != null)
        {
            OppCandidateList = (ArrayList)Session[OppCandidateListSessionId];
            if (OppCandidateList.Count > 0)
            {
                candidateNodeValue = ((User)OppCandidateList[0]).Key;
                bluljucni = true;
            }
        }

        TreeNode candidateNode = FindCandidateNode(candidateNodeValue, OppMonitoringTreeView.Nodes);
        if (candidateNode == null)
            return;
        candidateNode.Checked = false;
        UserList oUserList = GetOppMonitoringSelectedUsers();
        int index = UserInListIndex(candidateNode.Value, oUserList);
        // The display is refreshed only when an entry was actually removed. A declined user was
        // usually never added.
        if (index > -1)
        {
            oUserList.Remove(index);
            DisplayOppMonitoringSelectedUsers();
        }

        SetCheckForAllUserInstances(candidateNode, OppMonitoringTreeView.Nodes);

        OppMonitoringActionsMultiView.SetActiveView(OppMonitoringActionsEditModeView);
        OppMonitoringActionsMultiView2.SetActiveView(OppMonitoringActionsEditModeView2);
        
        OppMonitoringTreeView.Enabled = true;

        if (bluljucni)
        {
            OppCandidateList.RemoveAt(0);
            if (OppCandidateList.Count > 0)
                AskAboutOppCandidate(null);
            else
                EnableOppMonitoringControls(true);
        }
        else
            EnableOppMonitoringControls(true);
    }

    /// <summary>
    /// Builds the customer-service fields tree. It reads the seven case setup tables, wraps each in
    /// a root node and titles each root from a sample case's field labels. It then fills and
    /// collapses each branch and stores a mirror of the roots in Session for later lookups.
    /// </summary>
    private void LoadCSPreferences()
    {
        PreferencesMultiView.SetActiveView(CustomerServiceView);

        SectionSubTitle.Text = General.GetContentNode(this, ContentID)["title"].InnerText;
        SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_CS_FLD", true);
        CSFieldsTreeView.RootNodeStyle.CssClass = "rootnode";
        CSFieldsTreeView.NodeStyle.CssClass = "itemnode";

        UdfAccess oUdfAccess = CreateUdfAccess();
        UdfSetupTable FeeTypeUdfSetup = (UdfSetupTable)oUdfAccess.ReadCSCaseBillingTypeUdfSetup();
        UdfSetupTable SubjectUdfSetup = (UdfSetupTable)oUdfAccess.ReadCSCaseSubjectUdfSetup();
        UdfSetupTable OriginUdfSetup = (UdfSetupTable)oUdfAccess.ReadCSCaseOriginUdfSetup();
        UdfSetupTable QueueUdfSetup = (UdfSetupTable)oUdfAccess.ReadCSCaseQueueUdfSetup();
        UdfSetupTable ReasonUdfSetup = (UdfSetupTable)oUdfAccess.ReadCSCaseReasonUdfSetup();
        UdfSetupTable StatusUdfSetup = (UdfSetupTable)oUdfAccess.ReadCSCaseStatusUdfSetup();
        UdfSetupTable TypeUdfSetup = (UdfSetupTable)oUdfAccess.ReadCSCaseTypeUdfSetup();

        // The array order is fixed: indices 0 to 6 must line up with the label assignments below.
        // Reordering one list without the other would put the wrong label on a root.
        RootNode[] RootNodes = new RootNode[] 
            {new RootNode(FeeTypeUdfSetup), 
             new RootNode(SubjectUdfSetup), 
             new RootNode(OriginUdfSetup),
             new RootNode(QueueUdfSetup),
             new RootNode(ReasonUdfSetup),
             new RootNode(StatusUdfSetup),
             new RootNode(TypeUdfSetup)};

        // Field labels are resolved for the current address book and the logged-in user. Both
        // Session entries must exist, or this line throws.
        CSCase SampleCase = new CSCase();
        SampleCase.SetFieldLabels(Session["CurrentAddressBookKey"].ToString(), ((User)Session["loggedInUser"]).UserId.Value);

        RootNodes[0].Node.Text = SampleCase.FeeType.FieldLabel;
        RootNodes[1].Node.Text = SampleCase.Subject.FieldLabel;
        RootNodes[2].Node.Text = SampleCase.Origin.FieldLabel;
        RootNodes[3].Node.Text = SampleCase.Queue.FieldLabel;
        RootNodes[4].Node.Text = SampleCase.Reason.FieldLabel;
        RootNodes[5].Node.Text = SampleCase.Status.FieldLabel;
        RootNodes[6].Node.Text = SampleCase.Type.FieldLabel;

        ArrayList RootNodesEx = new ArrayList();
        RootNodesEx.AddRange(RootNodes);
        foreach (RootNode rn in RootNodes)
        {
            // A branch is filled before its root is added. PopulateCSFieldsTreeBranch replaces an
            // existing root only when the tree already holds one with the same Value.
            PopulateCSFieldsTreeBranch(rn);
            rn.Node.Expanded = false;
            CSFieldsTreeView.Nodes.Add(rn.Node);
        }

        // FindCSPreference, the delete handler and SubmitCSFieldButton_Click all read this mirror
        // list. CSFieldsTreeView_SelectedNodeChanged throws SessionExpiredException when it is
        // missing.
        Session[CSPreferencesSessionVarID] = MirrorRootNodes(RootNodesEx);        
        // The status table's key is remembered so later handlers can tell whether a selected code
        // is the status table. Only that table shows and saves the availability checkboxes.
        Session[CSPreferencesStatusNodeCode] = StatusUdfSetup.Key;

        CancelCSFieldButton.CausesValidation = false;

        ucCsNotification.LoadSettings();
        ucCsNotification.ViewMode = true;
    }

    /// <summary>
    /// Rebuilds one root's children from its member list. A null member list returns with the tree
    /// unchanged, after the no-item message has been hidden.
    /// </summary>
    private void PopulateCSFieldsTreeBranch(RootNode node)
    {
        DeleteCSNoItemSelected.Visible = false;

        if (node.MemberList == null)
            return;

        int index = -1;
        TreeNode TempTreeNode;
        
        // If several roots share the value, the last match wins. A matching root is swapped in
        // place at the same index and keeps its expanded state.
        for (int i = 0; i < CSFieldsTreeView.Nodes.Count; i++)
            if (CSFieldsTreeView.Nodes[i].Value == node.Node.Value)
                index = i;
        if (index >= 0)
        {
            node.Node.Expanded = CSFieldsTreeView.Nodes[index].Expanded;
            CSFieldsTreeView.Nodes.RemoveAt(index);
            CSFieldsTreeView.Nodes.AddAt(index, node.Node);
        }
        UdfSetupTableItemList sortedItemList = SortUdfSetupTableItemList((UdfSetupTableItemList)node.MemberList);
        node.Node.ChildNodes.Clear();

        // The "add new value" child carries only the root code, with no comma. Selecting it
        // therefore yields an empty key, and the form opens in add mode.
        TempTreeNode = new TreeNode(ADD_NEW_VALUE_LINK, node.Node.Value);
        node.Node.ChildNodes.Add(TempTreeNode);

        // Items with an empty name are not shown.
        foreach (UdfSetupTableItem TempTableItem in sortedItemList)
            if (TempTableItem.Name.Value != string.Empty)
            {
                TempTreeNode = new TreeNode();
                TempTreeNode.Text = "<u>" + Server.HtmlEncode(TempTableItem.Name.Value) + "</u>";
                // System items get no checkbox, so they can never be among the checked nodes that
                // the delete flow collects.
                TempTreeNode.ShowCheckBox = !TempTableItem.IsSystemField.Value;
                // Example: root "ABC" and item key "K1" produce the value "ABC,K1".
                // CSFieldsTreeView_SelectedNodeChanged splits it back on the comma.
                TempTreeNode.Value = node.Node.Value + "," + TempTableItem.Key;
                TempTreeNode.ToolTip = Server.HtmlEncode(TempTableItem.Name.Value);
                TempTreeNode.SelectAction = TreeNodeSelectAction.Select;
                node.Node.ChildNodes.Add(TempTreeNode);
            }
    }

    protected void CSSelectMenu_MenuItemClick(object sender, MenuEventArgs e)
    {
        // Options and Monitoring repopulate their forms on every visit. Any other menu value
        // leaves the current view unchanged.
        switch (e.Item.Value)
        {            
            case "Fields":
                CSMultiView.SetActiveView(FieldsView);
                SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_CS_FLD", true);
                DeleteCSNoItemSelected.Visible = false;
                break;
            case "Options":
                PopulateCSOptionsForm();
                CSMultiView.SetActiveView(OptionsView);
                break;
            case "Monitoring":
                PopulateMonitoringTreeView();
                CSMultiView.SetActiveView(MonitoringView);
                break;
            case "Notification":
                {
                    SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_CS_NOTIFICATION", true);
                    CSMultiView.SetActiveView(vueCsNotification);
                }
                break;
        }

    }


    /// <summary>
    /// Opens the add or edit form for the clicked tree node. It parses "code,key" from the node's
    /// Value and looks up the root and item in the session mirror. It fills the name, availability
    /// and creator/requester fields, then swaps the tree panel for the form.
    /// </summary>
    public void CSFieldsTreeView_SelectedNodeChanged(object sender, EventArgs e)
    {
        if (Session[CSPreferencesSessionVarID] == null)
            throw new SessionExpiredException();

        string[] parts = CSFieldsTreeView.SelectedNode.Value.Split(',');
        string NodeCode = parts[0];
        string NodeKey = string.Empty;
        if (parts.Length > 1)
            NodeKey = parts[1];

        // SubmitCSFieldButton_Click and CancelCSFieldButton_Click read these back. An empty key
        // means add mode.
        ViewState["CurrentCode"] = NodeCode;
        ViewState["CurrentKey"] = NodeKey;

        CSFieldFormPanel.DefaultButton = "SubmitCSFieldButton";
        DeleteCSNoItemSelected.Visible = false;

        // This compares against the status table key stored by LoadCSPreferences. The availability
        // row is visible only for that table.
        bool bCaseStatusNode = NodeCode == (Session[CSPreferencesStatusNodeCode] as string);
        TableRowStatus.Visible = bCaseStatusNode;
        
        BindCreatorAndRequestor(CSFieldCreator, CSFieldRequestedBy);
        CSFieldCreator.Enabled = false;

        RootNodeMirror oResultNode;
        UdfSetupTableItem oResultTableItem;

        FindCSPreference(NodeCode, NodeKey, out oResultNode, out oResultTableItem);
        // Defaults are applied first, so a new status value with no table item starts with Assign
        // and Escalate checked and Resolve unchecked. An existing item then has each stage set
        // from the stored option lists.
        SetDefaultStatusAvailabilityCheckboxes();

        if (bCaseStatusNode)
        {
            CSCaseAccess oCaseAccess = CreateCSCaseAccess();
            if (oResultTableItem != null)
            {
                DisplayStatusAvailability(oResultTableItem, oCaseAccess.ReadStatusOptionListForAssign(), (int)StatusAvailabilityCodeIndex.Assign);
                DisplayStatusAvailability(oResultTableItem, oCaseAccess.ReadStatusOptionListForEscalate(), (int)StatusAvailabilityCodeIndex.Escalate);
                DisplayStatusAvailability(oResultTableItem, oCaseAccess.ReadStatusOptionListForResolve(), (int)StatusAvailabilityCodeIndex.Resolve);
            }
        }
        
        CSFieldFormLabel.Text = CreateFormHeaderText(NodeKey) + " " + m_StrResMgr.GetString(-1, "GEN_TXT_FOR", true) + " " + oResultNode.Node.Text;
        if (NodeKey == string.Empty)
            SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_CS_ADD_FLD", true);
        else
            SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_CS_MODIFY_FLD", true);

        CSFieldValue.Text = string.Empty;
        // The maximum length comes from a fresh item's name field. For an existing item it is
        // replaced below with that item's own limit.
        CSFieldValue.MaxLength = new UdfSetupTableItem().Name.MaximumCharacters;

        if (oResultTableItem != null)
        {
            CSFieldValue.Text = oResultTableItem.Name.Value;
            CSFieldValue.MaxLength = oResultTableItem.Name.MaximumCharacters;
            // If the stored creator or requester is not in the dropdown, a list item with the
            // user's friendly name is appended and then selected, so the saved value is still
            // shown.
            if (!SelectDropDownItem(oResultTableItem.Creator.Value, CSFieldCreator))
            {
                string sFriendlyName = CreateUserAccess().GetUsersFriendlyNameByKey(oResultTableItem.Creator.Value);
                ListItem li = new ListItem(sFriendlyName, oResultTableItem.Creator.Value);
                CSFieldCreator.Items.Add(li);
                SelectDropDownItem(oResultTableItem.Creator.Value, CSFieldCreator);
            }
            if (!SelectDropDownItem(oResultTableItem.RequestedBy.Value, CSFieldRequestedBy))
            {
                string sFriendlyName = CreateUserAccess().GetUsersFriendlyNameByKey(oResultTableItem.RequestedBy.Value);
                ListItem li = new ListItem(sFriendlyName, oResultTableItem.RequestedBy.Value);
                CSFieldRequestedBy.Items.Add(li);
                SelectDropDownItem(oResultTableItem.RequestedBy.Value, CSFieldRequestedBy);
            }
        }

        MainCSFieldsPanel.Visible = false;
        CSFieldFormPanel.Visible = true;
        // The tree raises SelectedNodeChanged only when the selection changes. Clearing it lets
        // the same node open the form again next time.
        CSFieldsTreeView.SelectedNode.Selected = false;

        // The menu stays disabled while the form is open. Submit and Cancel re-enable it.
        CSSelectMenu.Enabled = false;
    }

    private void SetDefaultStatusAvailabilityCheckboxes()
    {
        // Items are indexed by the StatusAvailabilityCodeIndex values, so the checkbox list's item
        // order has to match that enum.
        CSFieldStatusAvailability.Items[(int)StatusAvailabilityCodeIndex.Assign].Selected = true;
        CSFieldStatusAvailability.Items[(int)StatusAvailabilityCodeIndex.Escalate].Selected = true;
        CSFieldStatusAvailability.Items[(int)StatusAvailabilityCodeIndex.Resolve].Selected = false;
    }

    /// <summary>
    /// Sets one stage's checkbox from an option list. It is cleared first, then checked when the
    /// item's key matches any option's FieldValue. The key is converted to an int by OptionAccess,
    /// and that int's string form is compared.
    /// </summary>
    private void DisplayStatusAvailability(UdfSetupTableItem oResultTableItem, OptionList StatiiFor, int statusStage)
    {
        OptionAccess oAccess = CreateOptionAccess();
        CSFieldStatusAvailability.Items[statusStage].Selected = false;
        foreach (Option status in StatiiFor)
        {
            if (oAccess.UdfSetupTableItemKeyToInt(oResultTableItem.Key).ToString() == status.FieldValue)
            {
                CSFieldStatusAvailability.Items[statusStage].Selected = true;
            }
        }
    }

    /// <summary>
    /// Finds the root mirror whose Node.Value equals NodeCode and, for a non-empty NodeKey, the
    /// item with that key. It stops at the first matching root. The root is null when no code
    /// matches. The item stays null when the key is empty or not found.
    /// </summary>
    private void FindCSPreference(string NodeCode, string NodeKey, out RootNodeMirror oResultRootNode, out UdfSetupTableItem oResultTableItem)
    {
        ArrayList RootNodes = (ArrayList)Session[CSPreferencesSessionVarID];
        oResultRootNode = null;
        oResultTableItem = null;
        foreach (RootNodeMirror rnm in RootNodes)
            if (rnm.Node.Value == NodeCode)
            {
                oResultRootNode = rnm;
                if (NodeKey != string.Empty)
                    foreach (UdfSetupTableItem TempTableItem in (UdfSetupTableItemList)rnm.MemberList)
                        if (TempTableItem.Key == NodeKey)
                        {
                            oResultTableItem = TempTableItem;
                            return;
                        }
                break; //let it return null;
            }
    }

    static private void BindDropDown(DropDownList oDropdownList, OptionList oOptionList)
    {
        BindDropDown(oDropdownList, oOptionList, null);
    }

    /// <summary>
    /// Rebinds the dropdown from an option list, using DisplayValue as the shown text and
    /// FieldValue as the value. A preselect is applied only when a value is given.
    /// </summary>
    static private void BindDropDown(DropDownList oDropdownList, OptionList oOptionList, string sPreselectedValue)
    {
        oDropdownList.Items.Clear();
        oDropdownList.DataSource = oOptionList;
        oDropdownList.DataTextField = "DisplayValue";
        oDropdownList.DataValueField = "FieldValue";
        oDropdownList.DataBind();
        if (sPreselectedValue != null)
            SelectDropDownItem(sPreselectedValue, oDropdownList);
    }

    private OptionList GrabCachedList(string sSessionVariableName, MxField mxField)
    {
        return GrabCachedList(sSessionVariableName, mxField, false);
    }

    /// <summary>
    /// Reads the option list for the field once and caches it in Session under the given name.
    /// Later calls return the cached list, so changes made after the first read are not seen while
    /// that Session entry exists.
    /// </summary>
    private OptionList GrabCachedList(string sSessionVariableName, MxField mxField, bool bUseSearchList)
    {
        OptionAccess oOptionAccess = CreateOptionAccess();

        OptionList oOptionList = null;
        if (Session[sSessionVariableName] != null)
            oOptionList = (OptionList)Session[sSessionVariableName];
        else
        {
            oOptionList = oOptionAccess.ReadSearchList(mxField);
            Session[sSessionVariableName] = oOptionList;
        }
        return oOptionList;
    }

    /// <summary>
    /// Keeps a list of node values in ViewState as one '|'-joined string. Example: ["A,1","B,2"] is
    /// stored as "A,1|B,2" and split back into two entries. A null or empty stored string reads as
    /// an empty list.
    /// </summary>
    private ArrayList CheckedNodes
    {
        get
        {
            string checkedNodesVal = ViewState["!_CheckedNodes"] as string;
                              
            if (checkedNodesVal == null || checkedNodesVal == string.Empty)
                return new ArrayList();
            else
            {
                ArrayList oResult = new ArrayList();

                foreach (string s in checkedNodesVal.Split('|'))
                    oResult.Add(s);

                return oResult;
            }
        }
        set
        {
            string swap = string.Empty;

            foreach (string s in value)
            {
                if (swap.Length > 0)
                    swap = swap + '|' + s;
                else
                    swap = s;               
            }

            ViewState["!_CheckedNodes"] = swap;
        }
    }

    /// <summary>
    /// Hides the "no item selected" label above the tree, below it, or both.
    /// </summary>
    private void ClearCSNoItemSelectedMessage(ButtonLocation location)
    {
        if (location == ButtonLocation.Both || location == ButtonLocation.Top)
        {
            DeleteCSNoItemSelected.Visible = false;
        }
        if (location == ButtonLocation.Both || location == ButtonLocation.Bottom)
        {
            DeleteCSNoItemSelected2.Visible = false;
        }
    }

    /// <summary>
    /// The top and bottom delete buttons differ only in which confirmation area and which label are
    /// used.
    /// </summary>
    protected void DeleteCSFieldButton_OnClick(object sender, EventArgs e)
    {
        ConfirmDeleteCSFieldOperation(true);
    }

    protected void DeleteCSFieldButton2_OnClick(object sender, EventArgs e)
    {
        ConfirmDeleteCSFieldOperation(false);
    }

    /// <summary>
    /// Deletes the nodes recorded for confirmation. The populate delegate is passed so the affected
    /// branches can be rebuilt afterwards.
    /// </summary>
    protected void DeleteCSFieldYesButton_OnClick(object sender, EventArgs e)
    {
        ArrayList RootNodes = (ArrayList)Session[CSPreferencesSessionVarID];
        DeleteTreeItems(RootNodes, CSFieldsTreeView, new PopulateTreeBranchMethod(PopulateCSFieldsTreeBranch));
        FinishDeleteCSFieldOperation();
    }

    protected void DeleteCSFieldNoButton_OnClick(object sender, EventArgs e)
    {
        FinishDeleteCSFieldOperation();
    }

    /// <summary>
    /// Starts a delete. The "no item selected" label next to the clicked button is shown first.
    /// When nodes are checked, it is hidden again, the checked values are stored, and the clicked
    /// side switches to its Yes/No view. The other delete button, the menu and the tree stay
    /// disabled until FinishDeleteCSFieldOperation.
    /// </summary>
    private void ConfirmDeleteCSFieldOperation(bool UpperButtonClicked)
    {
        // Labels are cleared first, to give user visual feedback on each Delete button click.
        ClearCSNoItemSelectedMessage(ButtonLocation.Both);
        if (UpperButtonClicked)
        {
            DeleteCSNoItemSelected.Visible = true;
        }
        else
        {
            DeleteCSNoItemSelected2.Visible = true;
        }

        if (CSFieldsTreeView.CheckedNodes.Count > 0)
        {            
            // Everything is collapsed first, so the expansion done by StoreCheckedNodes opens only
            // the branches that hold items being deleted.
            CSFieldsTreeView.CollapseAll();
            ClearCSNoItemSelectedMessage(ButtonLocation.Both);
            StoreCheckedNodes(CSFieldsTreeView);
            if (UpperButtonClicked)
            {
                DeleteCSFieldMultiView.SetActiveView(DeleteCSFieldConfirmView);
                DeleteCSFieldButton2.Enabled = false;
            }
            else
            {
                DeleteCSFieldMultiView2.SetActiveView(DeleteCSFieldConfirmView2);
                DeleteCSFieldButton.Enabled = false;
            }
            CSSelectMenu.Enabled = false;
            CSFieldsTreeView.Enabled = false;
            DeleteCSNoItemSelected.Visible = false;
            DeleteCSNoItemSelected2.Visible = false;
        }
    }

    /// <summary>
    /// Records the Value of every checked node in the CheckedNodes ViewState property and expands
    /// each node's parent and grandparent. When nothing is checked, the previously stored value is
    /// left as it was.
    /// </summary>
    private void StoreCheckedNodes(TreeView treeView)
    {
        ArrayList checkedNodeValues = new ArrayList();
        checkedNodeValues.Clear();

        if (treeView.CheckedNodes.Count > 0)
        {
            foreach (TreeNode node in treeView.CheckedNodes)
            {
                checkedNodeValues.Add(node.Value);

                // Expand each node's parent nodes so the user can see what will be deleted.
                if (node.Parent != null)
                {
                    node.Parent.Expanded = true;
                    if (node.Parent.Parent != null)
                    {
                        node.Parent.Parent.Expanded = true;
                    }
                }
            }
            this.CheckedNodes = checkedNodeValues;
        }
    }

    /// <summary>
    /// Shared by the Yes and No handlers. It returns both delete areas to their normal views and
    /// re-enables everything that ConfirmDeleteCSFieldOperation disabled.
    /// </summary>
    private void FinishDeleteCSFieldOperation()
    {
        DeleteCSFieldMultiView.SetActiveView(DeleteCSFieldView);
        DeleteCSFieldMultiView2.SetActiveView(DeleteCSFieldView2);
        CSFieldsTreeView.Enabled = true;
        CSSelectMenu.Enabled = true;
        DeleteCSFieldButton.Enabled = true;
        DeleteCSFieldButton2.Enabled = true;        
    }

    /// <summary>
    /// Saves the form. It reads the code and key stored by CSFieldsTreeView_SelectedNodeChanged,
    /// then inserts or updates the item. For the status table it also saves the availability flags.
    /// Last, it rereads the table and rebuilds that branch. A null key means no form was opened in
    /// this ViewState, and the handler does nothing.
    /// </summary>
    protected void SubmitCSFieldButton_Click(object sender, EventArgs e)
    {
        string CurrentKey = ViewState["CurrentKey"] as string;
        if (CurrentKey == null)
            return;        
        string CurrentCode = ViewState["CurrentCode"] as string;        
        RootNodeMirror oResultNode;
        UdfSetupTableItem oResultTableItem;

        FindCSPreference(CurrentCode, CurrentKey, out oResultNode, out oResultTableItem);

        // An empty value raises an exception with the localized message. The handler does not
        // redisplay the form.
        if (CSFieldValue.Text == string.Empty)
            throw new Exception(m_StrResMgr.GetString(-1, "MSG_PREF_EMPTY_VAL", true));

        if (CurrentKey == string.Empty)
        {
            // The duplicate check runs only while no warning is showing. Example: submitting
            // "Open" when it already exists shows the warning and turns Submit into Yes. Pressing
            // it again finds the label visible, skips the check and inserts.
            if (!CSDupeWarningLabel.Visible)
                if (CheckCSDupe(CurrentCode, CSFieldValue.Text, oResultNode))
                {
                    ShowCSDupeWarningMessage();
                    return;
                }
            oResultTableItem = new UdfSetupTableItem();
            oResultTableItem.Name.Value = CSFieldValue.Text;
            oResultTableItem.RequestedBy.Value = CSFieldRequestedBy.SelectedValue;
            CreateUdfAccess().UdfSetupTableItemInsert(CurrentCode, ref oResultTableItem);
            // The root's member list is emptied here. It is refilled below from the reread table;
            // if the reread returns no table, it stays empty.
            oResultNode.MemberList.Clear();
        }
        else
        {
            oResultTableItem.Name.Value = CSFieldValue.Text;
            oResultTableItem.RequestedBy.Value = CSFieldRequestedBy.SelectedValue;
            CreateUdfAccess().UdfSetupTableItemUpdate(CurrentCode, ref oResultTableItem);
        }
        if (CurrentCode == Session[CSPreferencesStatusNodeCode] as string)
        {
            CreateCSCaseAccess().SaveStatusAvbailability(oResultTableItem, CSFieldStatusAvailability.Items[(int)StatusAvailabilityCodeIndex.Assign].Selected, 
                CSFieldStatusAvailability.Items[(int)StatusAvailabilityCodeIndex.Escalate].Selected, CSFieldStatusAvailability.Items[(int)StatusAvailabilityCodeIndex.Resolve].Selected);
        }
        
        // Rereads only the setup table whose key is CurrentCode, using a KEY("...") filter.
        UdfSetupList FeeTypeUdfSetup = CreateUdfAccess().ReadCSCaseUdfSetupList(@"KEY(""" + CurrentCode + @""")", true);
        if (FeeTypeUdfSetup.Count > 0)
        {
            UdfSetupTable setupTable = (UdfSetupTable)FeeTypeUdfSetup[0];            
            foreach (TreeNode tn in this.CSFieldsTreeView.Nodes)
            {
                if (tn.Value == oResultNode.Node.Value)
                {
                    // The rebuilt root has the same Value as the tree's existing root, so
                    // PopulateCSFieldsTreeBranch swaps it in at the same index. The mirror's
                    // member list is updated too, for later lookups.
                    RootNode rn = new RootNode(oResultNode.Node.Text, oResultNode.Node.Value, setupTable.Items, oResultNode.ItemName);
                    oResultNode.MemberList = setupTable.Items;
                    PopulateCSFieldsTreeBranch(rn);
                    rn.Node.Expand();
                    break;
                }
            }
        }        

        MainCSFieldsPanel.Visible = true;
        CSFieldFormPanel.Visible = false;
        CSSelectMenu.Enabled = true;
        ClearCSDupeWarning();             
        ClearCSNoItemSelectedMessage(ButtonLocation.Both);
    }

    protected void CancelCSFieldButton_Click(object sender, EventArgs e)
    {
        // While the duplicate warning is showing, this button acts as "No". The warning is cleared
        // and the form stays open for editing. Otherwise it returns to the tree.
        if (CSDupeWarningLabel.Visible == false)
        {
            MainCSFieldsPanel.Visible = true;
            CSFieldFormPanel.Visible = false;
            CSSelectMenu.Enabled = true;
        }
        ClearCSDupeWarning();
        ClearCSNoItemSelectedMessage(ButtonLocation.Both);

        string CurrentKey = ViewState["CurrentKey"] as string;
        if (CurrentKey != null)
        {
            string CurrentCode = ViewState["CurrentCode"] as string;
            if (CurrentCode != null)
            {
                RootNodeMirror oResultNode;
                UdfSetupTableItem oResultTableItem;

                FindCSPreference(CurrentCode, CurrentKey, out oResultNode, out oResultTableItem);

                // Re-expands the root of the value being edited, so the user returns to the branch
                // they came from.
                for (int i = 0; i < CSFieldsTreeView.Nodes.Count; i++)
                    if (CSFieldsTreeView.Nodes[i].Value == oResultNode.Node.Value)
                    {
                        CSFieldsTreeView.Nodes[i].Expand();
                    }
            }
        }
    }

    /// <summary>
    /// Turns the form into a yes/no question. Submit becomes Yes and skips validation. Cancel
    /// becomes No and is made the default button, so pressing Enter declines.
    /// </summary>
    private void ShowCSDupeWarningMessage()
    {
        CSDupeWarningLabel.Text = PrepareCSDupeWarningMessage(CSFieldValue.Text);
        CSDupeWarningLabel.Visible = true;
        SubmitCSFieldButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_YES", true);
        SubmitCSFieldButton.ImageUrl = "~/images/buttons/btnok.gif";
        SubmitCSFieldButton.CausesValidation = false;
        CancelCSFieldButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_NO", true);
        CancelCSFieldButton.ImageUrl = "~/images/buttons/btnNo.gif";
        CSFieldFormPanel.DefaultButton = "CancelCSFieldButton";
        ScrManager.SetFocus(CSFieldValue);
    }

    /// <summary>
    /// Scans the root's members and returns true at the first item whose name equals the text
    /// exactly, by ordinal case-sensitive comparison, and whose Key differs from the first
    /// argument.
    /// </summary>
    private bool CheckCSDupe(string CurrentKey, string TextToCheck, RootNodeMirror oResultNode)
    {
        foreach (UdfSetupTableItem TempTableItem in oResultNode.MemberList)
            if (TempTableItem.Key != CurrentKey && TempTableItem.Name.Value == TextToCheck)
                return true;
        return false;
    }

    /// <summary>
    /// Undoes ShowCSDupeWarningMessage's label, text, image and validation changes. The default
    /// button is not reset here; CSFieldsTreeView_SelectedNodeChanged sets it again each time the
    /// form opens.
    /// </summary>
    private void ClearCSDupeWarning()
    {
        CSDupeWarningLabel.Text = "";
        CSDupeWarningLabel.Visible = false;
        SubmitCSFieldButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        CancelCSFieldButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        SubmitCSFieldButton.ImageUrl = "~/images/buttons/btnSave.gif";
        SubmitCSFieldButton.CausesValidation = true;
        CancelCSFieldButton.ImageUrl = "~/images/buttons/btnCancel.gif";
        ScrManager.SetFocus(SubmitCSFieldButton);
    }

    private string PrepareCSDupeWarningMessage(string name)
    {
        // The resource text contains an encoded line break, which is turned into a real <br />.
        // The name is HTML-encoded before it is placed into the message.
        return string.Format(m_StrResMgr.GetString(-1, "MSG_PREF_NAME_CREATE_DUPLICATE", true).Replace("&lt;br/&gt;", "<br />"), Server.HtmlEncode(name));
    }
}
}
