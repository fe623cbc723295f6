/*
 * Builds and edits the campaign preferences screen. Completion reasons are grouped in a tree under
 * three campaign status codes, with a form to add or modify a reason, a duplicate-name check and
 * deletion of checked reasons after a confirmation step; it also builds the opportunity
 * preferences tree. LoadCampaignPreferences must run first: it stores a list of RootNodeMirror
 * entries in the session under CampPreferencesSessionVarID. The other campaign handlers read that
 * list. CampCategoriesTreeView_SelectedNodeChanged writes the chosen status code and reason key to
 * ViewState as CurrentCode and CurrentKey, and the cancel and submit handlers read them back to
 * find the edited item and the branch to refresh. Tree node values encode what was clicked: a
 * status or add-new link node holds the bare code, and a reason node holds "code,key".
 */
using System;
using System.Text;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Valraria.Data;
using Valraria.Web.UI;
using RenvaZa;


namespace RenvaZa {
public partial class Content_Preferences: MaxAdminContentPage
{
    #region private methods
    /// <summary>
    /// Puts the address book category form back in its normal state: it hides the duplicate
    /// warning, restores the Save and Cancel captions and images, turns validation back on for Save
    /// and moves focus to it.
    /// </summary>
    private void ClearAbCatDupeWarning()
    {
        this.AbCatDupeWarningLabel.Text = "";
        this.AbCatDupeWarningLabel.Visible = false;
        this.ABCategorySubmitButton.Text = this.m_StrResMgr.GetString("GEN_BTN_SAVE");
        this.ABCategoryCancelButton.Text = this.m_StrResMgr.GetString("GEN_BTN_CANCEL");
        this.ABCategorySubmitButton.ImageUrl = "~/images/buttons/btnSave.gif";
        this.ABCategorySubmitButton.CausesValidation = true;
        this.ABCategoryCancelButton.ImageUrl = "~/images/buttons/btnCancel.gif";
        ScrManager.SetFocus(ABCategorySubmitButton);
    }
    #endregion

    #region event handling
    #region camp pref
    /// <summary>
    /// Shows the campaign view and builds its tree: one "Reasons" root with one child per status
    /// code, and each child lists that status's reasons. The session list it stores is what every
    /// later lookup, duplicate check and delete works against.
    /// </summary>
    private void LoadCampaignPreferences()
    {
        this.PreferencesMultiView.SetActiveView(this.CampaignView);
        this.SectionSubTitle.Text = this.m_StrResMgr.GetString("GEN_PREF_FOR_CAMP");
        this.CampCategoriesTreeView.RootNodeStyle.CssClass = "rootnode";
        this.CampCategoriesTreeView.NodeStyle.CssClass = "itemnode";

        // The three field values "17", "18" and "19" are the status codes used throughout this
        // page. They are later cast to CampaignReasonType, and they are the only codes that
        // FindCampPreference and the selection handler treat as reason groups.
        OptionList campStatusList = new OptionList();
        campStatusList.Add(new Option(0, this.m_StrResMgr.GetString("GEN_PREF_COMPLETE"), "17"));
        campStatusList.Add(new Option(0, this.m_StrResMgr.GetString("GEN_PREF_ABADON"), "18"));
        campStatusList.Add(new Option(0, this.m_StrResMgr.GetString("GEN_PREF_SUSPEND"), "19"));

        // Fills the status drop-down from the same list, so each item's value equals a status
        // node's value and FindByValue can select it later.
        foreach (Option op in campStatusList)
        {
            CampCategoryStatusList.Items.Add(new ListItem(op.DisplayValue, op.FieldValue));
        }

        // The root node is built with the value "Reasons", and the loop below matches that value
        // to decide which branch builder to call.
        RootNode[] rootNodes = {
                new RootNode(m_StrResMgr.GetString("GEN_PREF_COMPLETE_REASON"), "Reasons", campStatusList)
            };

        // rootNodeList starts with the root entries and then gets one entry per status from the
        // branch builder. With one root and three statuses the session list holds four entries.
        ArrayList rootNodeList = new ArrayList();
        rootNodeList.AddRange(rootNodes);

        // Roots are added expanded so the status groups are visible on first load.
        foreach (RootNode rootNode in rootNodes)
        {
            rootNode.Node.Expanded = true;
            this.CampCategoriesTreeView.Nodes.Add(rootNode.Node);

            // The comparison ignores case, so a root value of "reasons" would also be treated as
            // the reasons root.
            if (string.Compare(rootNode.Node.Value, "Reasons", true) == 0)
            {
                rootNodeList.AddRange(PopulateCampaignCompletionReasonsTreeBranch(rootNode));
            }
        }
        // Stores mirrors of the root nodes rather than the RootNode objects. Later handlers cast
        // this session value straight to ArrayList.
        this.Session[CampPreferencesSessionVarID] = MirrorRootNodes(rootNodeList);
        btnCampMonitoringCancel_Click(null, null);
    }
   
    /// <summary>
    /// Callback passed to DeleteTreeItems. It only adds the "add new value" link child, whose value
    /// is the branch's own value, so clicking it opens the add form for that branch.
    /// </summary>
    private void PopulateCampaignTreeBranch(RootNode node)
    {
        TreeNode campEditNode = new TreeNode(ADD_NEW_VALUE_LINK, node.Node.Value);
        node.Node.ChildNodes.Add(campEditNode);

    }

    /// <summary>
    /// Creates one tree child per status option and returns one RootNode per status, holding that
    /// status's reason list, so the caller can add them to the session list.
    /// </summary>
    private RootNode[] PopulateCampaignCompletionReasonsTreeBranch(RootNode node)
    {
        // MemberList is cast to OptionList, so this must only be called with the reasons root,
        // whose member list is the status option list.
        CollectionBase optList = (OptionList)node.MemberList;
        RootNode[] resultNodes = new RootNode[optList.Count];
        int index = 0;
        foreach (Option opt in optList)
        {
            // Reads the reasons for one status from the data layer. For example "18" becomes
            // CampaignReasonType value 18.
            CampaignReasonList reasons = CreateCampaignAccess().ReadCampaignReasonList((CampaignReasonType)Convert.ToInt32(opt.FieldValue));
            // The count comes from the full list read, so reasons with an empty name add to it
            // even though the loop below skips them. For example, three reasons with one blank
            // name show "(3)" but list two children.
            TreeNode completeReason = new TreeNode(opt.DisplayValue + string.Format(" ({0})", reasons.Count), opt.FieldValue);
            completeReason.Expanded = false;
            // With the Expand action, clicking a status node only opens or closes it and does not
            // raise SelectedNodeChanged.
            completeReason.SelectAction = TreeNodeSelectAction.Expand;
            // The returned entry is keyed by the status field value, which is what
            // FindCampPreference and RefreshCampStatusBranches compare codes against.
            resultNodes[index++] = new RootNode(opt.DisplayValue, opt.FieldValue, reasons, opt.DisplayValue);
            // The add link carries only the status code, so selecting it yields an empty key and
            // the handler opens the form in add mode.
            TreeNode editReasonNode = new TreeNode(ADD_NEW_VALUE_LINK, opt.FieldValue);
            completeReason.ChildNodes.Add(editReasonNode);
            foreach (CampaignReason reason in reasons)
            {
                // Reasons with an empty name get no tree node and so cannot be selected or
                // checked.
                if (reason.Name.Value != string.Empty)
                {
                    // The value is "code,key", for example "17,42"; the selection handler splits
                    // it on the comma.
                    TreeNode reasonNode = new TreeNode(reason.Name.Value, completeReason.Value + "," + reason.Key);
                    // The name is HTML-encoded before being wrapped in underline tags, because the
                    // TreeView writes Text out as HTML.
                    reasonNode.Text = "<u>" + Server.HtmlEncode(reasonNode.Text) + "</u>";
                    reasonNode.ShowCheckBox = true;
                    completeReason.ChildNodes.Add(reasonNode);
                }
            }
            // The status branch is attached to the root after its children are built.
            node.Node.ChildNodes.Add(completeReason);
        }
        return resultNodes;
    }

    /// <summary>
    /// Opens the edit panel for the clicked tree node. It splits the node value into a status code
    /// and an optional reason key, looks the pair up in the session list and fills the form in add
    /// or modify mode.
    /// </summary>
    public void CampCategoriesTreeView_SelectedNodeChanged(object sender, EventArgs e)
    {
        // A missing session list means LoadCampaignPreferences has not run in this session, so the
        // handler stops with a session-expired exception.
        if (this.Session[CampPreferencesSessionVarID] == null) throw new RenvaZa.SessionExpiredException();
        // Example: "18,42" gives code "18" and key "42", while the add link "18" gives code "18"
        // and an empty key.
        string[] nodeInfo = CampCategoriesTreeView.SelectedNode.Value.Split(',');
        string nodeCode = nodeInfo[0];
        string nodeKey = string.Empty;
        if (nodeInfo.Length > 1)
            nodeKey = nodeInfo[1];
        // Enter in the panel submits the form; the duplicate-warning path switches this to the
        // cancel button.
        CampCategoryPanel.DefaultButton = "CampCategorySubmitButton";
        SetFocus(CampCategoryValue);

        // The status drop-down row is shown for the three status codes, and also for any found
        // reason, below.
        bool bShowStatusesOptions = nodeCode == "17"
            || nodeCode == "18"
            || nodeCode == "19"; 

        // CurrentCode and CurrentKey survive the postback, so the cancel and submit handlers edit
        // the same item. An empty key marks add mode.
        this.ViewState["CurrentCode"] = nodeCode;
        this.ViewState["CurrentKey"] = nodeKey;
        CampCategoryValue.Text = "";
        RootNodeMirror resultNode = null;
        Object resultObject = null;
        // For an add link with a status code this returns a new CampaignReason of that type. For a
        // reason node it returns the matching reason. If the key is not found, only the branch
        // entry is returned.
        FindCampPreference(nodeCode, nodeKey, out resultNode, out resultObject);
        CampCategoryFormLabel.Text = CreateFormHeaderText(nodeKey);
        ClearCampDupeWarningMessage();

        // A non-null object means either a new reason (empty key) or an existing one (key given),
        // and sAction is chosen between add and modify on that basis.
        if (resultObject != null)
        {
            string sFor = string.Empty;
            string sAction = m_StrResMgr.GetString("GEN_TXT_MODIFY");
            if (nodeKey == string.Empty)
                sAction = m_StrResMgr.GetString("GEN_TXT_ADD");

            // The type is checked by its runtime class name, not with a cast test.
            if (resultObject.GetType().Name == "CampaignReason")
            {
                bShowStatusesOptions = true;
                CampCategoryValue.Text = ((CampaignReason)resultObject).Name.Value;
                CampCategoryValue.MaxLength = ((CampaignReason)resultObject).Name.MaximumCharacters;
                CampCategoryFormLabel.Text = CreateFormHeaderText(nodeKey, m_StrResMgr.GetString("GEN_PREF_COMP_REASON"));
                this.CampCategoryValueLabel.Text = m_StrResMgr.GetString("GEN_TXT_REASON") + ": ";
                this.CampCategoryRequired.ErrorMessage = String.Format(m_StrResMgr.GetString("MSG_PREF_NAME_REQUIRED"), m_StrResMgr.GetString("GEN_TXT_REASON"));
                // Preselects the drop-down item whose value is the reason's type as an integer
                // string, such as "19". If no item matches, the current selection is kept.
                ListItem campStatus = CampCategoryStatusList.Items.FindByValue(((int)((CampaignReason)resultObject).Type).ToString());
                if (campStatus != null)
                {
                    // Clears any earlier selection first, so that only one item ends up selected.
                    CampCategoryStatusList.SelectedIndex = -1;
                    campStatus.Selected = true;
                }
                // A new reason may take any status. An existing reason can change status only
                // while IsCampaignReasonActive reports it inactive.
                CampCategoryStatusList.Enabled = string.IsNullOrEmpty(nodeKey) ? true :  
                    !CreateCampaignAccess().IsCampaignReasonActive(((CampaignReason)resultObject).Key);
                sFor = m_StrResMgr.GetString("GEN_PREF_COMP_REASON");

            }
            
            // Fills the subtitle format with the item kind (empty unless a reason was found) and
            // the add or modify word.
            this.SectionSubTitle.Text = string.Format(m_StrResMgr.GetString("GEN_PREF_SUBTITLE_CAMP"), sFor, sAction);
            
            
        
        }
        else if (resultNode != null && resultNode.MemberList.GetType().Name == "CampaignReasonList")
        {
            // Reached when a key was given but no reason in the branch has that key. The form is
            // set up like an add form for the branch's status, and the length limit is taken from
            // a fresh CampaignReason.
            CampCategoryValue.MaxLength = new CampaignReason().Name.MaximumCharacters;
            CampCategoryFormLabel.Text = CreateFormHeaderText(nodeKey, m_StrResMgr.GetString("GEN_PREF_COMP_REASON"));
            this.CampCategoryValueLabel.Text = m_StrResMgr.GetString("GEN_TXT_REASON") + ": ";
            this.CampCategoryRequired.ErrorMessage = String.Format(m_StrResMgr.GetString("MSG_PREF_NAME_REQUIRED"), m_StrResMgr.GetString("GEN_TXT_REASON"));
            // Here the branch's own code selects the status, since there is no reason object to
            // read a type from.
            ListItem campStatus = CampCategoryStatusList.Items.FindByValue(nodeCode);
            if (campStatus != null)
            {
                CampCategoryStatusList.SelectedIndex = -1;
                campStatus.Selected = true;
            }
            this.SectionSubTitle.Text = m_StrResMgr.GetString("GEN_PREF_FOR_CAMP_ADD_COMP_REASON");
        }

        // The row is hidden for codes outside 17, 18 and 19 unless a reason was found.
        TableRowCampStatuses.Visible = bShowStatusesOptions;

        MainCampaignPanel.Visible = false;
        CampCategoryPanel.Visible = true;
        // Deselecting lets a later click on the same node raise SelectedNodeChanged again, because
        // the TreeView raises it only when the selection changes.
        CampCategoriesTreeView.SelectedNode.Selected = false;
    }

    /// <summary>
    /// Looks a code and key up in the session list. It returns the first entry whose node value
    /// equals the code and, if possible, the item. With a key it searches that entry's reason list
    /// by key. With no key and a status code it builds a new CampaignReason of that type. In all
    /// other cases the object stays null.
    /// </summary>
    private void FindCampPreference(string NodeCode, string NodeKey, out RootNodeMirror oResultNode, out Object oResultObject)
    {
        ArrayList prefSess = (ArrayList)this.Session[CampPreferencesSessionVarID];
        oResultNode = null;
        oResultObject = null;
        // Only the first entry with a matching value is considered; both the loop exits and the
        // early returns stop at it.
        foreach (RootNodeMirror n in prefSess)
        {
            if (n.Node.Value == NodeCode)
            {
                oResultNode = n;
                if (NodeKey != string.Empty)
                {
                    // Only reason lists are searched by key; for any other member list the search
                    // ends with just the entry found.
                    if (n.MemberList.GetType().Name == "CampaignReasonList")
                    {
                        foreach (CampaignReason pn in ((CampaignReasonList)n.MemberList))
                        {
                            if (pn.Key == NodeKey)
                            {
                                oResultObject = pn;
                                return;
                            }
                        }
                        // The key was not in this branch, so the entry is returned with a null
                        // object.
                        return;
                    }
                    else
                        break;
                }
                else if (NodeCode == "17" 
                    || NodeCode == "18" 
                    || NodeCode == "19")
                {
                    // Builds an unsaved reason for add mode. Its Type is parsed from the code, so
                    // "17" gives type 17.
                    oResultObject = new CampaignReason();
                    ((CampaignReason)oResultObject).Type = (CampaignReasonType)int.Parse(NodeCode);
                    return;
                }
                else
                    break;
            }
        }
    }


    /// <summary>
    /// Hides the top, bottom or both "no item selected" labels, depending on which delete button
    /// area is being reset.
    /// </summary>
    private void ClearCampNoItemSelectedMessage(ButtonLocation location)
    {
        if ((location == ButtonLocation.Both) || (location == ButtonLocation.Top))
        {
            DeleteCampNoItemSelected.Visible = false;
        }
        if ((location == ButtonLocation.Both) || (location == ButtonLocation.Bottom))
        {
            DeleteCampNoItemSelected2.Visible = false;
        }        
    }

    /// <summary>
    /// Top delete button. If any reason node is checked, it counts the checked reasons that are
    /// still active and shows the confirmation area above the tree; otherwise it shows the top "no
    /// item selected" label.
    /// </summary>
    protected void DeleteCampCategoryButton_OnClick(object sender, EventArgs e)
    {
        SelectTreeView(CampCategoriesTreeView);
        ClearCampNoItemSelectedMessage(ButtonLocation.Both);
        // Only reason nodes show checkboxes, so this counts checked reasons.
        if (CampCategoriesTreeView.CheckedNodes.Count > 0)
        {
            // The tree is collapsed, and the checked nodes are stored through StoreCheckedNodes,
            // before the confirmation is shown.
            CampCategoriesTreeView.CollapseAll();
            StoreCheckedNodes(CampCategoriesTreeView);
            bool doShowMessageActiveReason = false;
            bool doShowMessageInSystemStage = false;
            int activeReasonsCount = 0;
            int systemStagesCount = 0;

            // Both counters start at zero; only the active reason flag and count are changed by
            // the verification step.
            VerifyCheckedCampCategoriesPriorDelete(ref doShowMessageActiveReason, ref doShowMessageInSystemStage, ref activeReasonsCount, ref systemStagesCount);
            DisplayDeleteCampConfirmation(doShowMessageActiveReason, doShowMessageInSystemStage, activeReasonsCount, systemStagesCount, true);
        }
        else
        {
            DeleteCampNoItemSelected.Visible = true;
        }
    }
    
    /// <summary>
    /// Bottom delete button; it does the same as the top one, but uses the bottom labels and
    /// confirmation area (isUpperPart false).
    /// </summary>
    protected void DeleteCampCategoryButton2_OnClick(object sender, EventArgs e)
    {
        SelectTreeView(CampCategoriesTreeView);
        ClearCampNoItemSelectedMessage(ButtonLocation.Both);
        if (CampCategoriesTreeView.CheckedNodes.Count > 0)
        {
            CampCategoriesTreeView.CollapseAll();
            StoreCheckedNodes(CampCategoriesTreeView);
            bool doShowMessageActiveReason = false;
            bool doShowMessageInSystemStage = false;
            int activeReasonsCount = 0;
            int systemStagesCount = 0;

            VerifyCheckedCampCategoriesPriorDelete(ref doShowMessageActiveReason, ref doShowMessageInSystemStage, ref activeReasonsCount, ref systemStagesCount);
            DisplayDeleteCampConfirmation(doShowMessageActiveReason, doShowMessageInSystemStage, activeReasonsCount, systemStagesCount, false);
        }
        else
        {
            DeleteCampNoItemSelected2.Visible = true;
        }
    }

    /// <summary>
    /// For each checked node, it counts at most one active reason. A reason matches when the
    /// checked node's value contains its key and IsCampaignReasonActive returns true. The break
    /// stops after the first match, so one node cannot add twice.
    /// </summary>
    private void VerifyCheckedCampCategoriesPriorDelete(ref bool bActiveReason, ref bool bSystemStage, ref int arCount, ref int ssCount)
    {
        CampaignAccess ca = CreateCampaignAccess();
        ArrayList prefSess = ((ArrayList)Session[CampPreferencesSessionVarID]);
        foreach (RootNodeMirror n in prefSess)
        {
            // Only branch entries holding a reason list are searched; the root entry with its
            // status list is skipped.
            if (n.MemberList.GetType().Name == "CampaignReasonList")
            {
                foreach (TreeNode checkedNode in CampCategoriesTreeView.CheckedNodes)
                {
                    foreach (CampaignReason pn in ((CampaignReasonList)n.MemberList))
                    {
                        // The inactive check is made only for reasons whose key appears in a
                        // checked node's value.
                        if (checkedNode.Value.IndexOf(pn.Key) > -1 && ca.IsCampaignReasonActive(pn.Key))
                        {
                            bActiveReason = true;
                            arCount = arCount + 1;
                            break;
                        }                            
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses between a Yes/No confirmation and a plain OK message. If every checked node is
    /// active (count equals the checked total), nothing can be deleted, so Yes is hidden and No
    /// becomes OK. Example: 3 checked with 1 active gives 1 ≠ 3, so Yes/No is shown; 2 checked,
    /// both active, gives OK only.
    /// </summary>
    private void DisplayDeleteCampConfirmation(bool bActiveReason, bool bSystemStage, int arCount, int ssCount, bool isUpperPart)
    {
        // Display warnings for checked nodes
        if (isUpperPart)
        {
            // The active-reason warning appears in the area for the button pressed, and the
            // opposite delete button is disabled so the two confirmations cannot be open at once.
            DeleteCampCategoryWarningLabel.Visible = bActiveReason;
            DeleteCampCategoryButton2.Enabled = false;
        }
        else
        {
            DeleteCampCategoryWarningLabel2.Visible = bActiveReason;
            DeleteCampCategoryButton.Enabled = false;
        }

        // There are more nodes checked than nodes to delete (invalid nodes can't be deleted)
        if (arCount + ssCount != CampCategoriesTreeView.CheckedNodes.Count)
        {
            // The tree is locked while Yes/No is pending, so the checked set cannot change before
            // DeleteTreeItems runs.
            CampCategoriesTreeView.Enabled = false;
            if (isUpperPart)
            {
                DeleteCampCategoryMultiView.SetActiveView(DeleteCampCategoryConfirmView);
                DeleteCampNoItemSelected.Visible = false;
                DeleteCampCategoryConfirmLabel.Visible = true;
                DeleteCampCategoryYesButton.Visible = true;
                DeleteCampCategoryNoButton.Text = this.m_StrResMgr.GetString("GEN_BTN_NO");
                DeleteCampCategoryNoButton.ImageUrl = "~/images/buttons/btnNo.gif";
            }
            else
            {
                DeleteCampCategoryMultiView2.SetActiveView(DeleteCampCategoryConfirmView2);
                DeleteCampNoItemSelected2.Visible = false;
                DeleteCampCategoryConfirmLabel2.Visible = true;
                DeleteCampCategoryYesButton2.Visible = true;
                DeleteCampCategoryNoButton2.Text = this.m_StrResMgr.GetString("GEN_BTN_NO");
                DeleteCampCategoryNoButton2.ImageUrl = "~/images/buttons/btnNo.gif";
            }
        }
        else
        {
            if (isUpperPart)
            {
                DeleteCampCategoryMultiView.SetActiveView(DeleteCampCategoryConfirmView);
                DeleteCampCategoryConfirmLabel.Visible = false;
                DeleteCampCategoryYesButton.Visible = false;
                // In the OK-only case the tree stays enabled, and No, relabelled OK, closes the
                // area.
                DeleteCampCategoryNoButton.Text = this.m_StrResMgr.GetString("GEN_BTN_OK");
                DeleteCampCategoryNoButton.ImageUrl = "~/images/buttons/btnOK.gif";
            }
            else
            {
                DeleteCampCategoryMultiView2.SetActiveView(DeleteCampCategoryConfirmView2);
                DeleteCampCategoryConfirmLabel2.Visible = false;
                DeleteCampCategoryYesButton2.Visible = false;
                DeleteCampCategoryNoButton2.Text = this.m_StrResMgr.GetString("GEN_BTN_OK");
                DeleteCampCategoryNoButton2.ImageUrl = "~/images/buttons/btnOK.gif";
            }
        }
    }

    /// <summary>
    /// Confirms deletion of the checked nodes through DeleteTreeItems, using the session list and
    /// PopulateCampaignTreeBranch to rebuild add links. It then resets both delete areas and
    /// re-enables both buttons and the tree.
    /// </summary>
    protected void DeleteCampCategoryYesButton_OnClick(object sender, EventArgs e)
    {
        ArrayList prefSess = ((ArrayList)Session[CampPreferencesSessionVarID]);
        DeleteTreeItems(prefSess, CampCategoriesTreeView, PopulateCampaignTreeBranch);
        DeleteCampCategoryMultiView.SetActiveView(DeleteCampCategoryView);
        DeleteCampCategoryMultiView2.SetActiveView(DeleteCampCategoryView2);
        DeleteCampCategoryButton.Enabled = true;
        DeleteCampCategoryButton2.Enabled = true;
        CampCategoriesTreeView.Enabled = true;
    }

    /// <summary>
    /// Closes either confirmation without deleting and restores both delete areas, both buttons and
    /// the tree.
    /// </summary>
    protected void DeleteCampCategoryNoButton_OnClick(object sender, EventArgs e)
    {
        DeleteCampCategoryMultiView.SetActiveView(DeleteCampCategoryView);
        DeleteCampCategoryMultiView2.SetActiveView(DeleteCampCategoryView2);
        DeleteCampCategoryButton.Enabled = true;
        DeleteCampCategoryButton2.Enabled = true;
        CampCategoriesTreeView.Enabled = true;
    }
    protected void CampCategorySubmitButton_Click(object sender, EventArgs e)
    {
        UpdateCampPreferences();
    }

    /// <summary>
    /// Closes the edit form. While the duplicate warning is visible, the cancel button acts as OK:
    /// the form stays open for correction and only the warning is cleared. The handler then
    /// collapses the tree and expands the edited status branch again.
    /// </summary>
    protected void CampCategoryCancelButton_Click(object sender, EventArgs e)
    {
        CampCategoryPanel.DefaultButton = "CampCategorySubmitButton";
        ScrManager.SetFocus(CampCategoryValue);
        // This test must come before ClearCampDupeWarningMessage, which hides the label.
        if (!CampDupeWarningLabel.Visible)
        {
            MainCampaignPanel.Visible = true;
            CampCategoryPanel.Visible = false;
        }
        ClearCampDupeWarningMessage();
        this.SectionSubTitle.Text = this.m_StrResMgr.GetString("GEN_PREF_FOR_CAMP");
        ClearCampNoItemSelectedMessage(ButtonLocation.Both);
        // Nothing is expanded unless a node was selected earlier, which is when CurrentKey and
        // CurrentCode are both present in ViewState.
        string oNewKey = this.ViewState["CurrentKey"] as string;
        if (oNewKey != null)
        {
            string oNewCode = this.ViewState["CurrentCode"] as string;
            if (oNewCode != null)
            {
                RootNodeMirror resultNode;
                Object resultObject;
                FindCampPreference(oNewCode, oNewKey, out resultNode, out resultObject);
                // Status nodes are children of the first root, and the one whose value equals the
                // found branch's value is expanded again.
                CampCategoriesTreeView.CollapseAll();
                CampCategoriesTreeView.Nodes[0].Expand();
                for (int i = 0; i < CampCategoriesTreeView.Nodes[0].ChildNodes.Count; i++)
                    if (CampCategoriesTreeView.Nodes[0].ChildNodes[i].Value == resultNode.Node.Value)
                        CampCategoriesTreeView.Nodes[0].ChildNodes[i].Expand();
            }
        }
    }

    /// <summary>
    /// Saves the form. With an empty CurrentKey it inserts a new reason after a duplicate-name
    /// check; otherwise it updates the found reason. In both cases it reloads the affected status
    /// branches from the data layer. It returns early with the form still open when no item was
    /// selected, the name is blank or a duplicate warning is raised.
    /// </summary>
    private void UpdateCampPreferences()
    {
        // A null key means no node was selected in this view state, so there is nothing to save.
        string sKey = this.ViewState["CurrentKey"] as string;
        if (sKey == null)
            return;

        SelectTreeView(CampCategoriesTreeView);

        string oNewCode = this.ViewState["CurrentCode"] as string;
        RootNodeMirror resultNode;
        Object resultObject = null;
        FindCampPreference(oNewCode, sKey, out resultNode, out resultObject);
        
        // A blank or whitespace-only name is not saved, and the panel stays as it is.
        if (CampCategoryValue.Text.Trim() == string.Empty)
            return;

        if (resultObject.GetType().Name == "CampaignReason")
        {
            CampaignReason p = (CampaignReason)resultObject;
            // An empty key means add mode, the only mode that runs the duplicate check.
            if (sKey == string.Empty)
            {
                // The check runs only while no warning is shown. A duplicate shows the warning and
                // leaves the form open without inserting anything.
                if (!CampDupeWarningLabel.Visible && CheckCampDuplicate(CampCategoryValue.Text, CampaignPreferenceKind.Reason))
                {
                    ShowCampDupeWarningMessage();
                    return;
                }

                // The drop-down value is parsed as the status code; the items hold "17", "18" or
                // "19".
                int iNewSelectedType = int.Parse(CampCategoryStatusList.SelectedValue);
                if (p == null)
                {
                    p = new CampaignReason();
                    p.Type = (CampaignReasonType)int.Parse(CampCategoryStatusList.SelectedValue);
                }
                else
                {
                    p.Type = (CampaignReasonType)iNewSelectedType;
                }
                p.Name.Value = this.CampCategoryValue.Text;
                CreateCampaignAccess().Insert(p);
                // If the user picked a different status than the branch that was clicked, the new
                // status branch is reloaded as well. Example: adding from "17" with "19" selected
                // reloads 19 here and 17 below.
                if (iNewSelectedType.ToString() != oNewCode)
                {
                    RefreshCampStatusBranches(iNewSelectedType.ToString());
                }
            }
            else
            {
                // Update mode lets the status change, which moves the reason to another branch.
                int iNewSelectedType = int.Parse(CampCategoryStatusList.SelectedValue);
                p.Name.Value = this.CampCategoryValue.Text;
                p.Type = (CampaignReasonType)iNewSelectedType;
                CreateCampaignAccess().Update(p);
                if (iNewSelectedType.ToString() != oNewCode)
                {
                    RefreshCampStatusBranches(iNewSelectedType.ToString());
                }
            }
            // Collapses the tree, reloads the originally clicked branch and expands the root, so
            // the root is open after each save.
            CampCategoriesTreeView.CollapseAll();
            RefreshCampStatusBranches(oNewCode);
            CampCategoriesTreeView.Nodes[0].Expand();
            
        }
       
        // After a save, or when the found object is not a reason, the form closes and the main
        // panel returns.
        MainCampaignPanel.Visible = true;
        CampCategoryPanel.Visible = false;
        this.SectionSubTitle.Text = this.m_StrResMgr.GetString("GEN_PREF_FOR_CAMP");
        ClearCampNoItemSelectedMessage(ButtonLocation.Both);
    }

    /// <summary>
    /// Shows the name-exists message with the cancel button relabelled OK. Validation is turned off
    /// for it, so it posts back even if the field is invalid, and Enter triggers it.
    /// </summary>
    private void ShowCampDupeErrorMessage()
    {
        
        CampDupeWarningLabel.Text = PrepareCampDupeErrorMessage(CampCategoryValue.Text);
        CampDupeWarningLabel.Visible = true;
        CampCategoryCancelButton.Text = this.m_StrResMgr.GetString("GEN_BTN_OK");
        CampCategoryCancelButton.ImageUrl = "~/images/buttons/btnok.gif";
        CampCategoryCancelButton.CausesValidation = false;
        CampCategorySubmitButton.Visible = false;
        CampCategoryPanel.DefaultButton = "CampCategoryCancelButton";
    }

    /// <summary>
    /// Shows the name-exists warning and hides Submit, so the only way on is the OK button.
    /// CampCategoryCancelButton_Click then keeps the form open and clears the warning.
    /// </summary>
    private void ShowCampDupeWarningMessage()
    {
        CampDupeWarningLabel.Text = PrepareCampDupeWarningMessage(CampCategoryValue.Text);
        CampDupeWarningLabel.Visible = true;
        CampCategorySubmitButton.Visible = false;
        CampCategoryCancelButton.Text = this.m_StrResMgr.GetString("GEN_BTN_OK");

        CampCategoryCancelButton.ImageUrl = "~/images/buttons/btnNo.gif";
        CampCategoryPanel.DefaultButton = "CampCategoryCancelButton";
        ScrManager.SetFocus(CampCategoryValue);
    }

    /// <summary>
    /// The entered name is HTML-encoded before going into the message, because the label renders
    /// HTML.
    /// </summary>
    private string PrepareCampDupeErrorMessage(string name)
    {
        return String.Format(this.m_StrResMgr.GetString("MSG_PREF_NAME_EXISTS"), Server.HtmlEncode(name));
    }

    private string PrepareCampDupeWarningMessage(string name)
    {
        return String.Format(this.m_StrResMgr.GetString("MSG_PREF_NAME_EXISTS"), Server.HtmlEncode(name));
    }

    /// <summary>
    /// Returns true if any reason in any status branch has the given name. The comparison ignores
    /// case, and only the entered name is trimmed. Example: "budget " matches a stored "BUDGET",
    /// but a stored "Budget " does not match "Budget".
    /// </summary>
    private bool CheckCampDuplicate(string name, CampaignPreferenceKind opk)
    {
        ArrayList prefSess = ((ArrayList)Session[CampPreferencesSessionVarID]);

        foreach (RootNodeMirror n in prefSess)
        {
            // Only reason-list entries are compared, and only when the kind asked for is Reason.
            if (n.MemberList.GetType().Name == "CampaignReasonList" && opk == CampaignPreferenceKind.Reason)
            {
                foreach (CampaignReason pn in ((CampaignReasonList)n.MemberList))
                {
                    if (pn.Name.Value.ToUpperInvariant() == name.ToUpperInvariant().Trim())
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    // Reloads the reasons of the campaign status branch with the given code
    private void RefreshCampStatusBranches(string NodeCode)
    {
        // refresh of campaign status branch
        foreach (RootNodeMirror n in (ArrayList)this.Session[CampPreferencesSessionVarID])
        {
            // Finds the session entry for the code, then the status node under the first root with
            // the same value, and rebuilds only that branch.
            if (n.Node.Value == NodeCode)
            {
                foreach (TreeNode tn in CampCategoriesTreeView.Nodes[0].ChildNodes)
                {
                    if (tn.Value == NodeCode)
                    {
                        // Old children are cleared before rebuilding, so deleted or renamed
                        // reasons do not remain.
                        tn.ChildNodes.Clear();
                        tn.Expand();
                        CampaignReasonList reasons = CreateCampaignAccess().ReadCampaignReasonList((CampaignReasonType)int.Parse(NodeCode));
                        // Replacing the entry's member list keeps later lookups and duplicate
                        // checks in step with the data just read.
                        n.MemberList = reasons;
                        // The status text is rebuilt from the entry's ItemName plus the new count,
                        // such as "Suspended (4)", with the name HTML-encoded.
                        tn.Text = Server.HtmlEncode(n.ItemName) + string.Format(" ({0})", reasons.Count);
                        TreeNode campEditNode = new TreeNode(ADD_NEW_VALUE_LINK, tn.Value);
                        tn.ChildNodes.Add(campEditNode);
                        foreach (CampaignReason reason in reasons)
                        {
                            if (reason.Name.Value != string.Empty)
                            {
                                // Reason nodes keep the "code,key" value format that the selection
                                // handler splits.
                                TreeNode editReasonNode = new TreeNode("<u>" + Server.HtmlEncode(reason.Name.Value) + "</u>", NodeCode + "," + reason.Key);
                                editReasonNode.ShowCheckBox = true;
                                tn.ChildNodes.Add(editReasonNode);
                            }
                        }
                        // Only the first matching status node and session entry are rebuilt.
                        break;
                    }
                }
                break;
            }
        }
        return;
    }

    private void RefreshCampStages()
    {
    }

    /// <summary>
    /// Undoes both duplicate-message states: it restores the Save and Cancel captions and images,
    /// makes both buttons visible, hides the warning and turns validation back on for Save.
    /// </summary>
    private void ClearCampDupeWarningMessage()
    {
        CampCategorySubmitButton.Text = this.m_StrResMgr.GetString("GEN_BTN_SAVE");
        CampCategorySubmitButton.Visible = true;
        CampCategoryCancelButton.Text = this.m_StrResMgr.GetString("GEN_BTN_CANCEL");
        CampCategoryCancelButton.Visible = true;
        CampCategorySubmitButton.ImageUrl = "~/images/buttons/btnSave.gif";
        CampCategoryCancelButton.ImageUrl = "~/images/buttons/btnCancel.gif";
        CampDupeWarningLabel.Visible = false;
        CampCategorySubmitButton.CausesValidation = true;
    }

    #endregion
    #region opp pref 

    /// <summary>
    /// Shows the opportunity view and builds its three collapsed roots: processes and stages,
    /// confidence rating values, and completion reasons under four status codes. Each branch is
    /// filled by its own builder, and the resulting root entries are stored as mirrors in the
    /// session under OppPreferencesSessionVarID.
    /// </summary>
    private void LoadOpportunityPreferences()
    {
        this.PreferencesMultiView.SetActiveView(this.OpportunityView);
        this.SectionSubTitle.Text = this.m_StrResMgr.GetString("GEN_PREF_FOR_OPP");
        this.OppCategoriesTreeView.RootNodeStyle.CssClass = "rootnode";
        this.OppCategoriesTreeView.NodeStyle.CssClass = "itemnode";

        OptionAccess optionAccess = CreateOptionAccess();        
                
        OptionList optionlist;

        optionlist = optionAccess.ReadList(new Opportunity().ProbabilityClosing);
              
        foreach (UdfDefinition ud in ReadSystemFields(new int[] { 60045 }))
        {
            break;
        }
        
        // The opportunity status codes are "10", "11", "12" and "16". Their values also fill
        // OppCategoryStatusList.
        OptionList lsStatuses = new OptionList();
        lsStatuses.Add(new Option(0, this.m_StrResMgr.GetString("GEN_PREF_WIN"), "10"));
        lsStatuses.Add(new Option(0, this.m_StrResMgr.GetString("GEN_PREF_LOSS"), "11"));
        lsStatuses.Add(new Option(0, this.m_StrResMgr.GetString("GEN_PREF_ABADON"), "12"));
        lsStatuses.Add(new Option(0, this.m_StrResMgr.GetString("GEN_PREF_SUSPEND"), "16"));

        foreach (Option op in lsStatuses)
        {
            OppCategoryStatusList.Items.Add(new ListItem(op.DisplayValue, op.FieldValue));
        }

        // The order matters: index 1 must be the confidence rating root, because its text is
        // replaced right after.
        RootNode[] rootNodes = {
                                   new RootNode(m_StrResMgr.GetString("GEN_PREF_PROCESSES_AND_STAGES"), "Processes", CreateSalesProcessAccess().ReadSalesProcessDefinitions()),
                                   new RootNode((UdfSetupTable)this.CreateUdfAccess().ReadOpportunityConfidenceRatingUdfSetup()),
                                   new RootNode(m_StrResMgr.GetString("GEN_PREF_COMPLETE_REASON"), "Reasons", lsStatuses)

                                };
        rootNodes[1].Node.Text = m_StrResMgr.GetString("GEN_PREF_CONF_RATING");
        ArrayList rootNodeList = new ArrayList();
        rootNodeList.AddRange(rootNodes);

        // Roots start collapsed here, unlike the campaign tree.
        foreach (RootNode rootNode in rootNodes)
        {
            rootNode.Node.Expanded = false;
            this.OppCategoriesTreeView.Nodes.Add(rootNode.Node);

            // Roots other than the processes and reasons roots, here the confidence rating root,
            // get a generic branch of add link plus items. The processes and reasons builders also
            // return entries added to the session list.
            if (rootNode.Node.Value != "Reasons" && rootNode.Node.Value != "Processes")
            {
                PopulateOpportunityTreeBranch(rootNode);
            }
            else if (rootNode.Node.Value == "Processes")
            {
                rootNodeList.AddRange(PopulateOpportunityProcessesAndStages(rootNode));

            }
            else
            {
                rootNodeList.AddRange(PopulateOpportunityCompletionReasonsTreeBranch(rootNode));
            }
        }
        this.Session[OppPreferencesSessionVarID] = MirrorRootNodes(rootNodeList);
    }

    /// <summary>
    /// Adds a top-level branch to the opportunity tree, or rebuilds it. An existing top-level node
    /// with the same value is replaced in place and its expanded state is kept. The branch then
    /// gets an add link and, for a UDF setup table, one checkbox node per sorted item.
    /// </summary>
    private void PopulateOpportunityTreeBranch(RootNode node)
    {
        int i = -1;
        // The loop does not stop at the first match, so with duplicate values the last one is
        // used.
        for (int j = 0; j < OppCategoriesTreeView.Nodes.Count; j++)
        {
            if (this.OppCategoriesTreeView.Nodes[j].Value == node.Node.Value)
            {
                i = j;
            }
        }
        // On first load the node was just added by the caller, so it is removed and put back at
        // the same index; on a rebuild a fresh node replaces the old one.
        if (i >= 0)
        {
            node.Node.Expanded = this.OppCategoriesTreeView.Nodes[i].Expanded;
            this.OppCategoriesTreeView.Nodes.RemoveAt(i);
            this.OppCategoriesTreeView.Nodes.AddAt(i, node.Node);
        }
        // The add link carries only the branch value, so selecting it means adding a new item to
        // that branch.
        TreeNode editNode = new System.Web.UI.WebControls.TreeNode(ADD_NEW_VALUE_LINK, node.Node.Value);
        node.Node.ChildNodes.Add(editNode);

        // Items are added only when the member list's runtime class is UdfSetupTableItemList;
        // other member lists get just the add link.
        if (node.MemberList.GetType().Name == "UdfSetupTableItemList")
        {
            foreach (UdfSetupTableItem item in SortUdfSetupTableItemList((UdfSetupTableItemList)node.MemberList))
            {
                TreeNode Node = new TreeNode();
                Node.Text = "<u>" + Server.HtmlEncode(item.Name.Value) + "</u>";                              
                Node.ShowCheckBox = true;
                // Item values use the same "branch,key" format as the campaign reason nodes.
                Node.Value = node.Node.Value + "," + item.Key;
                Node.ToolTip = Server.HtmlEncode(item.Name.Value);
                // Unlike the status nodes, items use the Select action, so clicking one raises the
                // tree's SelectedNodeChanged event.
                Node.SelectAction = TreeNodeSelectAction.Select;                
                node.Node.ChildNodes.Add(Node);
            }    
        }
    }
    #endregion

    #endregion

}
}
