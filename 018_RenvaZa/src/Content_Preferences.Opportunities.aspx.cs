/*
 * Builds the opportunity part of an admin preferences page: tree branches for sales processes with
 * their stages and for completion reasons grouped by status option, an edit form filled from the
 * selected tree node, and a two-step delete flow offered at the top and bottom of the tree. Every
 * tree node value encodes "code,key", or just "code" for add-new links, and the selection handler
 * splits it to find the item. It searches the ArrayList of RootNodeMirror entries kept in Session
 * under OppPreferencesSessionVarID. That session list must exist before any selection or delete.
 * The selected code and key are kept in ViewState. Deleting runs in order: Delete button,
 * confirmation, then Yes or No.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections;
using Valraria.Web.UI.Webcontrols;
using Valraria.Data;
using RenvaZa;

namespace RenvaZa {
public partial class Content_Preferences : MaxAdminContentPage
{
    #region Opportunities: Processes, Stages, Completion Reasons, Types and Statuses

    /// <summary>
    /// Under the given root it adds an add-process link, then one node per sales process, each
    /// holding an add-stage link, a blank addition row and its stages. It returns one RootNode per
    /// process that pairs the process key with that process's stage list. A lookup by process key,
    /// as the selection handler does for stage nodes, can therefore reach those stages.
    /// </summary>
    private RootNode[] PopulateOpportunityProcessesAndStages(RootNode node)
    {
        // Add New Opportunity Process link item
        String addNewProcessLink = "<span class=NewItemLink>&lt;&lt; " + m_StrResMgr.GetString(-1, "GEN_TXT_ADD_PROCESSES", true) + "... &gt;&gt;</span>";
        String addNewStageLink = "<span class=NewItemLink>&lt;&lt; " + m_StrResMgr.GetString(-1, "GEN_TXT_ADD_SATGES", true) + "... &gt;&gt;</span>";
        // The link carries only the root's value, so selecting it gives an empty key and the edit
        // form opens a new SalesProcess.
        TreeNode childNode = new TreeNode(addNewProcessLink, node.Node.Value);
        node.Node.ChildNodes.Add(childNode);
        // The member list must really be a SalesProcessList; any other type makes this cast throw
        // InvalidCastException.
        CollectionBase processList = (SalesProcessList)node.MemberList;
        // Sized to the process count and filled in process order through index, so every slot is
        // set.
        RootNode[] nodeList = new RootNode[processList.Count];
        int index = 0;

        foreach (SalesProcess salesProcess in processList)
        {
            // The description is HTML-encoded before the underline tags wrap it, so markup in a
            // name shows as text. The value joins root value and key, e.g. root "5" and process
            // "P1" give "5,P1", later split into code "5" and key "P1".
            TreeNode processNode = new TreeNode("<u>" + HttpUtility.HtmlEncode(salesProcess.Description.ToFriendlyString()) + "</u>", node.Node.Value + "," + salesProcess.Key);
            processNode.Expanded = false;
            processNode.SelectAction = TreeNodeSelectAction.SelectExpand;
            processNode.ShowCheckBox = true;
            // Stages are read from the database once per process while the tree is built.
            SalesProcessStageList stageList = CreateSalesProcessAccess().ReadSalesProcessStages(salesProcess.Key);
            nodeList[index++] = new RootNode(salesProcess.Description.ToFriendlyString(), salesProcess.Key, stageList);
            // Add New Opportunity Stage link item
            TreeNode childNode0 = new TreeNode(addNewStageLink, salesProcess.Key);
            // The add-stage link's value is the bare process key. Selecting it gives NodeCode =
            // process key and an empty NodeKey, which FindOppPreference turns into a new
            // SalesProcessStage built with that key.
            processNode.ChildNodes.Add(childNode0);
            TreeNode lastRowNode = new TreeNode();
            // The addition row gets its text from GetOpportunityStageNameHTML with a null stage
            // and no overlap flag. It is added before the stages, so it sits right under the
            // add-stage link.
            lastRowNode.Text = GetOpportunityStageNameHTML(null, lastRowNode, false);
            //Add stages region: last row (for additions)
            processNode.ChildNodes.Add(lastRowNode);
            // Holds the probability of the last non-blank stage. Starting at 0, the first stage is
            // never flagged, and neither is a run of zero-probability stages, since the test needs
            // a previous value above 0.
            int prevProbabilityClose = 0;
            foreach (SalesProcessStage salesProcessStage in stageList)
            {
                // Stages with an empty description get no node and do not update
                // prevProbabilityClose, so the comparison skips over them.
                if (salesProcessStage.Description.Value != string.Empty)
                {
                    // set to true if the probability closure of this stage is the same as the
                    //   probability closure of the previous stage
                    bool overlapError = false;
                    // Only neighbouring shown stages are compared. Probabilities 20, 50, 50, 80
                    // flag only the third stage; 20, 50, 20 flags none.
                    if ((prevProbabilityClose > 0) && (prevProbabilityClose == salesProcessStage.ProbabilityClose.Value))
                    {
                        overlapError = true;
                    }
                    prevProbabilityClose = salesProcessStage.ProbabilityClose.Value;

                    TreeNode stageNode = new TreeNode();
                    stageNode.ShowCheckBox = true;
                    stageNode.ToolTip = salesProcessStage.Description.Value;
                    // "processKey,stageKey" splits into code = process key and key = stage key,
                    // matching the per-process entries this method returns.
                    stageNode.Value = salesProcess.Key + "," + salesProcessStage.Key;
                    stageNode.SelectAction = TreeNodeSelectAction.Select;
                    // The overlap flag is passed to GetOpportunityStageNameHTML, which produces
                    // the row's text.
                    stageNode.Text = GetOpportunityStageNameHTML(salesProcessStage, stageNode, overlapError);
                    processNode.ChildNodes.Add(stageNode);
                }
            }
            // Each process node is attached only after all its children are built, so processes
            // follow the add-process link in list order.
            node.Node.ChildNodes.Add(processNode);
        }
        return nodeList;
    }

    /// <summary>
    /// Collects up to two list items, one per problem. The bold header and the closing note are
    /// added only when at least one item exists. Both flags true gives header, two items, then
    /// note; both false leaves the label empty and hidden.
    /// </summary>
    private void ShowStagesOverlapsWarning(bool AreThereOverlaps, bool StagesTableIncomplete)
    {
        String warningMessage = string.Empty;
        if (AreThereOverlaps)
        {
            // Stages boundaries are overlapped
            warningMessage = "<li>" + m_StrResMgr.GetString(-1, "GEN_WARNING_MESSAGE_SOME_VALUES", true) + "</li>";
        }
        if (StagesTableIncomplete)
        {
            warningMessage = warningMessage + "<li>" + m_StrResMgr.GetString(-1, "GEN_WARNING_MESSAGE_POSSIBLE_VALUES", true) + "</li>";
        }
        if (warningMessage != string.Empty)
        {
            warningMessage = "<b>" + m_StrResMgr.GetString(-1, "GEN_WARNING_MESSAGE", true) + "</b>" + warningMessage + "<br/>" + m_StrResMgr.GetString(-1, "GEN_WARNING_MESSAGE_SHOWING_INCORRECT", true);
        }
        OppStagesWarningLabel.Text = warningMessage;
        // The non-short-circuit | on bools gives the same result as ||: the label shows when
        // either problem is present.
        OppStagesWarningLabel.Visible = AreThereOverlaps | StagesTableIncomplete;
        if (AreThereOverlaps | StagesTableIncomplete)
        {
            // The tree must have at least one root node here, or Nodes[0] throws
            // ArgumentOutOfRangeException.
            OppCategoriesTreeView.Nodes[0].Expanded = true;
        }
    }

    /// <summary>
    /// One expandable node per status option, each listing its completion reasons. FieldValue must
    /// parse as an int: it selects the reasons here and later becomes the StatusId of a new reason.
    /// The returned RootNode per option pairs FieldValue with its reason list.
    /// </summary>
    private RootNode[] PopulateOpportunityCompletionReasonsTreeBranch(RootNode node)
    {
        CollectionBase optionList = (OptionList)node.MemberList;
        RootNode[] nodeList = new RootNode[optionList.Count];
        int index = 0;
        foreach (Valraria.Data.Option option in optionList)
        {
            // int.Parse throws FormatException on a non-numeric FieldValue, ending the whole
            // branch build.
            OpportunityCompletionReasonList reasonList = CreateOpportunityAccess().ReadOpportunityCompletionReasonList(int.Parse(option.FieldValue));
            // The count is reasonList.Count, which includes unnamed reasons skipped below, so
            // "Lost (3)" can head fewer than three visible children.
            TreeNode optionNode = new TreeNode(option.DisplayValue + string.Format(" ({0})", reasonList.Count), option.FieldValue);
            optionNode.Expanded = false;
            // Expand-only selection toggles the option node without raising SelectedNodeChanged,
            // so clicking a status header never opens the edit form.
            optionNode.SelectAction = TreeNodeSelectAction.Expand;
            nodeList[index++] = new RootNode(option.DisplayValue, option.FieldValue, reasonList, option.DisplayValue);
            //Add/Delete Reason Node
            TreeNode childNode1 = new TreeNode(ADD_NEW_VALUE_LINK, option.FieldValue);
            // The add link's value is the bare FieldValue. Selecting it yields an empty key, and
            // FindOppPreference builds a new reason whose StatusId is parsed from that value.
            optionNode.ChildNodes.Add(childNode1);
            foreach (OpportunityCompletionReason reason in reasonList)
            {
                if (reason.Name.Value != string.Empty)
                {
                    // The value "optionValue,reasonKey" lets the selection handler find the reason
                    // under its option. The name is HTML-encoded before underlining, and the
                    // checkbox makes the reason available for deletion.
                    TreeNode childNode2 = new TreeNode(reason.Name.Value, optionNode.Value + "," + reason.Key);
                    childNode2.Text = "<u>" + Server.HtmlEncode(childNode2.Text) + "</u>";
                    childNode2.ShowCheckBox = true;
                    optionNode.ChildNodes.Add(childNode2);
                }
            }
            node.Node.ChildNodes.Add(optionNode);
        }
        return nodeList;
    }

    protected void OppSelectMenu_MenuItemClick(object sender, MenuEventArgs e)
    {
        // Menu values other than "Fields" and "Monitoring" change nothing.
        switch (e.Item.Value)
        {
            case "Fields":
                OppMultiView.SetActiveView(OppFieldsView);
                SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_OPP_FLD", true);
                //Delete error message
                DeleteOppNoItemSelected.Visible = false;
                break;
            case "Monitoring":
                // The monitoring tree is rebuilt on every switch to that view, before the view
                // becomes active.
                PopulateOppMonitoringTreeView();
                OppMultiView.SetActiveView(OppMonitoringView);
                break;
        }
    }

    /// <summary>
    /// Loads the clicked node's item into the shared edit form. It splits the node value into code
    /// and key and resolves the item through FindOppPreference. It then sets labels, limits and
    /// visible rows by the item's type, and swaps the main panel for the form panel.
    /// </summary>
    public void OppCategoriesTreeView_SelectedNodeChanged(Object sender, EventArgs e)
    {
        // FindOppPreference casts and walks the session list. Without it there is nothing to
        // search, so the handler stops with SessionExpiredException.
        if (Session[OppPreferencesSessionVarID] == null)
        {
            throw new SessionExpiredException();
        }
        // "5,P1" gives code "5" and key "P1"; a bare "5" leaves the key empty, meaning a new item
        // is being added.
        String[] SeparatedValuePath = OppCategoriesTreeView.SelectedNode.Value.Split(new char[] { ',' });
        String NodeCode = SeparatedValuePath[0];
        //Free Form (URLs, Conflict Ratings) tables, Opportunities Completion Reasons, Opportunities Type and Status tables dont have 0 codes
        String NodeKey = string.Empty;
        if (SeparatedValuePath.Length > 1)
        {
            NodeKey = SeparatedValuePath[1];
        }
        // Enter in the panel submits through OppCategorySubmitButton, and the cursor starts in the
        // value box.
        OppCategoryPanel.DefaultButton = "OppCategorySubmitButton";
        SetFocus(OppCategoryValue);
        EnableStageFormElements(true);
        // Opportunities Completion Reasons, Opportunities Type and Status tables are non-Udf lookups
        bool IsGenericLookup = ((NodeCode == "10")
            || (NodeCode == "11")
            || (NodeCode == "12")
            || (NodeCode == "16"));
        // IsGenericLookup starts true only for codes 10, 11, 12 and 16, and the completion-reason
        // case below also sets it. The other two flags are turned on only by the matching item
        // type.
        bool IsSystemStageNameUpdatable = false;
        bool IsUdfTable = false;
        // Save current node code and key values in View State (for update)
        ViewState["CurrentCode"] = NodeCode;
        // Code and key are stored before the lookup, so they survive the postback even when no
        // item is found.
        ViewState["CurrentKey"] = NodeKey;
        BindCreatorAndRequestor(OppCategoryCreator, OppCategoryRequestedBy);
        // The creator list is shown but cannot be changed.
        OppCategoryCreator.Enabled = false;
        // Cleared first so no value from an earlier selection stays when no item is found or its
        // type has no case below.
        OppCategoryValue.Text = "";
        RootNodeMirror oRootNodeMirror;
        object oSearchedOpportunityObject;
        FindOppPreference(NodeCode, NodeKey, out oRootNodeMirror, out oSearchedOpportunityObject);
        // Default header from the key alone; the process, stage and reason cases replace it with a
        // typed header.
        OppCategoryFormLabel.Text = CreateFormHeaderText(NodeKey);
        ClearOppDupeWarningMessage();
        // With no item found, the form still opens empty, showing only the rows the initial flags
        // allow.
        if (oSearchedOpportunityObject != null)
        {
            String headerTypeId = string.Empty;
            string additionalSubtitleString = m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true);
            // An empty key means a new item, so the subtitle says add instead of modify.
            if (NodeKey == string.Empty)
            {
                additionalSubtitleString = m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true);
            }
            // Dispatch is on the runtime class name string, so an object whose class has another
            // name matches no case and leaves the defaults.
            switch (oSearchedOpportunityObject.GetType().Name)
            {
                case "SalesProcess":
                    IsSystemStageNameUpdatable = false;
                    OppCategoryValue.Text = ((SalesProcess)oSearchedOpportunityObject).Description.Value;
                    OppCategoryFormLabel.Text = CreateFormHeaderText(NodeKey, m_StrResMgr.GetString(-1, "GEN_TXT_PROCESS", true));
                    OppCategoryValueLabel.Text = m_StrResMgr.GetString(-1, "GEN_PREF_NAME", true) + " ";
                    OppCategoryRequired.ErrorMessage = String.Format(m_StrResMgr.GetString(-1, "MSG_PREF_NAME_REQUIRED", true), m_StrResMgr.GetString(-1, "GEN_TXT_PROCESS", true));
                    // The text box limit follows the field's own character maximum.
                    OppCategoryValue.MaxLength = ((SalesProcess)oSearchedOpportunityObject).Description.MaximumCharacters;
                    String ProcessLabel = m_StrResMgr.GetString(-1, "GEN_TXT_PROCESS", true);
                    String StageLabel = m_StrResMgr.GetString(-1, "GEN_TXT_STAGE", true);
                    SectionSubTitle.Text = String.Format(m_StrResMgr.GetString(-1, "GEN_PREF_SUBTITLE_MULTI_ITEMS", true), ProcessLabel, StageLabel, additionalSubtitleString, ProcessLabel);
                    break;

                // The only case that turns on the stage-range rows; it also fills the probability
                // and target age boxes from the stage.
                case "SalesProcessStage":
                    IsSystemStageNameUpdatable = true;
                    SalesProcessStage salesProcessStage = ((SalesProcessStage)oSearchedOpportunityObject);
                    OppCategoryFormLabel.Text = CreateFormHeaderText(NodeKey, m_StrResMgr.GetString(-1, "GEN_TXT_STAGE", true));
                    OppCategoryValueLabel.Text = m_StrResMgr.GetString(-1, "GEN_PREF_NAME", true) + " ";
                    OppCategoryRequired.ErrorMessage = String.Format(m_StrResMgr.GetString(-1, "MSG_PREF_NAME_REQUIRED", true), m_StrResMgr.GetString(-1, "GEN_TXT_STAGE", true));
                    OppCategoryValue.Text = salesProcessStage.Description.Value;
                    OppCategoryValue.MaxLength = salesProcessStage.Description.MaximumCharacters;
                    StageProbabilityCloseText.Text = salesProcessStage.ProbabilityClose.Value.ToString();
                    StageTargetAgeText.Text = salesProcessStage.TargetAge.Value.ToString();
                    ProcessLabel = m_StrResMgr.GetString(-1, "GEN_TXT_PROCESS", true);
                    StageLabel = m_StrResMgr.GetString(-1, "GEN_TXT_STAGE", true);
                    SectionSubTitle.Text = String.Format(m_StrResMgr.GetString(-1, "GEN_PREF_SUBTITLE_MULTI_ITEMS", true), ProcessLabel, StageLabel, additionalSubtitleString, StageLabel);
                    break;

                case "UdfSetupTableItem":
                    IsUdfTable = true;
                    OppCategoryValue.Text = ((UdfSetupTableItem)oSearchedOpportunityObject).Name.Value;
                    this.OppCategoryValueLabel.Text = m_StrResMgr.GetString(-1, "GEN_PREF_ITEM", true) + " ";
                    OppCategoryRequired.ErrorMessage = string.Format(m_StrResMgr.GetString(-1, "MSG_PREF_NAME_REQUIRED", true), m_StrResMgr.GetString(-1, "GEN_PREF_CONF_RATING", true));
                    OppCategoryValue.MaxLength = ((UdfSetupTableItem)oSearchedOpportunityObject).Name.MaximumCharacters;
                    String Creator = ((UdfSetupTableItem)oSearchedOpportunityObject).Creator.Value;
                    // When a stored user key is non-empty but no list item could be selected, an
                    // item labelled with the user's friendly name is added and then selected.
                    // Users missing from the bound list still show. An empty key leaves the
                    // default selection.
                    if ((Creator.Length > 0) && (!SelectDropDownItem(Creator, OppCategoryCreator)))
                    {
                        ListItem userItem = new ListItem(CreateUserAccess().GetUsersFriendlyNameByKey(Creator), Creator);
                        OppCategoryCreator.Items.Add(userItem);
                        SelectDropDownItem(Creator, OppCategoryCreator);
                    }
                    String RequestedBy = ((UdfSetupTableItem)oSearchedOpportunityObject).RequestedBy.Value;
                    if ((RequestedBy.Length > 0) && (!SelectDropDownItem(RequestedBy, OppCategoryRequestedBy)))
                    {
                        ListItem userItem = new ListItem(CreateUserAccess().GetUsersFriendlyNameByKey(RequestedBy), RequestedBy);
                        OppCategoryRequestedBy.Items.Add(userItem);
                        SelectDropDownItem(RequestedBy, OppCategoryRequestedBy);
                    }
                    headerTypeId = m_StrResMgr.GetString(-1, "GEN_PREF_CONF_RATING", true);
                    SectionSubTitle.Text = string.Format(m_StrResMgr.GetString(-1, "GEN_PREF_SUBTITLE", true), headerTypeId, additionalSubtitleString);
                    break;

                case "OpportunityCompletionReason":
                    IsGenericLookup = true;
                    OppCategoryValue.Text = ((OpportunityCompletionReason)oSearchedOpportunityObject).Name.Value;
                    OppCategoryValue.MaxLength = ((OpportunityCompletionReason)oSearchedOpportunityObject).Name.MaximumCharacters;
                    OppCategoryFormLabel.Text = CreateFormHeaderText(NodeKey, m_StrResMgr.GetString(-1, "GEN_PREF_COMP_REASON", true));
                    OppCategoryValueLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_REASON", true) + ": ";
                    OppCategoryRequired.ErrorMessage = String.Format(m_StrResMgr.GetString(-1, "MSG_PREF_NAME_REQUIRED", true), m_StrResMgr.GetString(-1, "GEN_TXT_REASON", true));
                    // FindByValue returns null when the reason's status is not in the list, and
                    // the current selection then stays as it is.
                    ListItem statusItem = OppCategoryStatusList.Items.FindByValue(((OpportunityCompletionReason)oSearchedOpportunityObject).StatusId.Value.ToString());
                    if (statusItem != null)
                    {
                        // Clears any prior selection so only the matching status ends up marked.
                        OppCategoryStatusList.SelectedIndex = -1;
                        statusItem.Selected = true;
                    }
                    // The status can be changed only while IsCompletionReasonActive reports the
                    // reason as not active.
                    OppCategoryStatusList.Enabled = !CreateOpportunityAccess().IsCompletionReasonActive(((OpportunityCompletionReason)oSearchedOpportunityObject).Key);
                    headerTypeId = m_StrResMgr.GetString(-1, "GEN_PREF_COMP_REASON", true);
                    SectionSubTitle.Text = String.Format(m_StrResMgr.GetString(-1, "GEN_PREF_SUBTITLE", true), headerTypeId, additionalSubtitleString);
                    break;
            }
        }
        // Row visibility follows the flags set above, so each item type shows only its own fields.
        TableRowRequestedBy.Visible = IsUdfTable;
        TableRowCreator.Visible = IsUdfTable;
        TableRowStatuses.Visible = IsGenericLookup;
        TableRowStageRanges.Visible = IsSystemStageNameUpdatable;
        TableRowStageRanges2.Visible = IsSystemStageNameUpdatable;
        MainOpportunityPanel.Visible = false;
        OppCategoryPanel.Visible = true;
        // Clearing the selection lets a later click on the same node raise SelectedNodeChanged
        // again.
        OppCategoriesTreeView.SelectedNode.Selected = false;
    }

    /// <summary>
    /// Finds the first session entry whose node value equals NodeCode and returns it with the item
    /// named by NodeKey. Process and stage items are re-read from the database by key. UDF items
    /// and completion reasons are searched in the cached member list. An empty key gives a new
    /// blank object of the list's item type; no match leaves both outputs null.
    /// </summary>
    private void FindOppPreference(String NodeCode, String NodeKey, out RootNodeMirror oResultNode, out object oResultObject)
    {
        // The caller must have checked that this session entry exists; a null list would make the
        // foreach throw.
        ArrayList oPreferencesList = (ArrayList)Session[OppPreferencesSessionVarID];
        oResultNode = null;
        oResultObject = null;
        foreach (RootNodeMirror iRootNodeMirror in oPreferencesList)
        {
            // Every path after a match leaves the loop, so later entries with the same value are
            // never examined.
            if (iRootNodeMirror.Node.Value == NodeCode)
            {
                oResultNode = iRootNodeMirror;
                if (NodeKey != string.Empty)
                {
                    if (iRootNodeMirror.MemberList.GetType().Name == "SalesProcessList")
                    {
                        oResultObject = CreateSalesProcessAccess().ReadSalesProcessByKey(NodeKey);
                        return;
                    }
                    if (iRootNodeMirror.MemberList.GetType().Name == "SalesProcessStageList")
                    {
                        oResultObject = CreateSalesProcessAccess().ReadSalesProcessStageByKey(NodeKey);
                        // This break leaves the outer loop, which here has the same effect as
                        // return.
                        break;
                    }
                    if (iRootNodeMirror.MemberList.GetType().Name == "UdfSetupTableItemList")
                    {
                        UdfSetupTableItemList iOppSetupTblObjList = (UdfSetupTableItemList)iRootNodeMirror.MemberList;
                        foreach (UdfSetupTableItem iUdfSetupTblItem in iOppSetupTblObjList)
                        {
                            if (iUdfSetupTblItem.Key == NodeKey)
                            {
                                oResultObject = iUdfSetupTblItem;
                                // This break leaves only the inner search; the return after it
                                // ends the method. A key with no match leaves oResultObject null.
                                break;
                            }
                        }
                        return;
                    }
                    if (iRootNodeMirror.MemberList.GetType().Name == "OpportunityCompletionReasonList")
                    {
                        OpportunityCompletionReasonList iOppCompletionReasonList = (OpportunityCompletionReasonList)iRootNodeMirror.MemberList;
                        foreach (OpportunityCompletionReason iOppCompletionReason in iOppCompletionReasonList)
                        {
                            if (iOppCompletionReason.Key == NodeKey)
                            {
                                oResultObject = iOppCompletionReason;
                                break;
                            }
                        }
                        break;
                    }
                }
                else
                {
                    // An empty key asks for a new item. For stage lists, NodeCode is the process
                    // key, per the add-stage link's value, and it goes to the new stage's
                    // constructor.
                    if (iRootNodeMirror.MemberList.GetType().Name == "SalesProcessList")
                    {
                        oResultObject = new SalesProcess();
                        break;
                    }
                    if (iRootNodeMirror.MemberList.GetType().Name == "SalesProcessStageList")
                    {
                        oResultObject = new SalesProcessStage(NodeCode);
                        break;
                    }
                    if (iRootNodeMirror.MemberList.GetType().Name == "OpportunityCompletionReasonList")
                    {
                        // The new reason's status comes from the option code, e.g. NodeCode "2"
                        // gives StatusId 2; a non-numeric code makes int.Parse throw.
                        oResultObject = new OpportunityCompletionReason();
                        ((OpportunityCompletionReason)oResultObject).StatusId.Value = int.Parse(NodeCode);
                        break;
                    }
                    if (iRootNodeMirror.MemberList.GetType().Name == "UdfSetupTableItemList")
                    {
                        oResultObject = new UdfSetupTableItem();
                        break;
                    }
                }
                // A matched entry of any other list type returns the node with a null object.
                break;
            }
        }
    }

    /// <summary>
    /// Both hides both "none selected" labels; Top or Bottom hides just its own.
    /// </summary>
    private void ClearOppNoItemSelectedMessage(ButtonLocation location)
    {
        //Clear "None selected" error if it is visible
        if (location == ButtonLocation.Both || location == ButtonLocation.Top)
        {
            DeleteOppNoItemSelected.Visible = false;
        }
        if (location == ButtonLocation.Both || location == ButtonLocation.Bottom)
        {
            DeleteOppNoItemSelected2.Visible = false;
        }
    }

    /// <summary>
    /// Top-of-tree delete. Any checked node leads to the blocked-item count and the top
    /// confirmation. With none checked, only the top "none selected" label appears.
    /// </summary>
    protected void DeleteOppCategoryButton_OnClick(System.Object sender, System.EventArgs e)
    {
        // Restores the last selected node from the hidden value path before the tree is changed.
        SelectTreeView(OppCategoriesTreeView);
        ClearOppNoItemSelectedMessage(ButtonLocation.Both);
        if (OppCategoriesTreeView.CheckedNodes.Count > 0)
        {
            OppCategoriesTreeView.CollapseAll();
            // Checked nodes are stored after CollapseAll and before the counts, so the
            // confirmation and later deletion work from the same set.
            StoreCheckedNodes(OppCategoriesTreeView);
            bool bActiveReason = false;
            bool bSystemStage = false;
            int arCount = 0;
            int ssCount = 0;
            VerifyCheckedOppCategoriesPriorDelete(ref bActiveReason, ref bSystemStage, ref arCount, ref ssCount);
            DisplayDeleteOppConfirmation(bActiveReason, bSystemStage, arCount, ssCount, true);
        }
        else
        {
            DeleteOppNoItemSelected.Visible = true;
        }
    }

    /// <summary>
    /// Same flow as the top button, except that the bottom labels are used and false is passed to
    /// DisplayDeleteOppConfirmation.
    /// </summary>
    protected void DeleteOppCategoryButton2_OnClick(System.Object sender, System.EventArgs e)
    {
        SelectTreeView(OppCategoriesTreeView);
        ClearOppNoItemSelectedMessage(ButtonLocation.Both);
        if (OppCategoriesTreeView.CheckedNodes.Count > 0)
        {
            OppCategoriesTreeView.CollapseAll();
            StoreCheckedNodes(OppCategoriesTreeView);
            bool bActiveReason = false;
            bool bSystemStage = false;
            int arCount = 0;
            int ssCount = 0;
            VerifyCheckedOppCategoriesPriorDelete(ref bActiveReason, ref bSystemStage, ref arCount, ref ssCount);
            DisplayDeleteOppConfirmation(bActiveReason, bSystemStage, arCount, ssCount, false);
        }
        else
        {
            DeleteOppNoItemSelected2.Visible = true;
        }
    }

    /// <summary>
    /// Counts checked nodes that must not be deleted: system stages in OpportunityStageList entries
    /// and active reasons in OpportunityCompletionReasonList entries. A node matches an item when
    /// its value contains the item's key. The break counts each checked node at most once per list.
    /// Results add onto the caller's ref values, which start at false and 0.
    /// </summary>
    private void VerifyCheckedOppCategoriesPriorDelete(ref bool bActiveReason, ref bool bSystemStage, ref int arCount, ref int ssCount)
    {
        OpportunityAccess oppAccess = CreateOpportunityAccess();
        foreach (RootNodeMirror iRoot in (ArrayList)Session[OppPreferencesSessionVarID])
        {
            // Search if there is a system stage to delete
            if (iRoot.MemberList.GetType().Name == "OpportunityStageList")
            {
                foreach (TreeNode iNode in OppCategoriesTreeView.CheckedNodes)
                {
                    OpportunityStageList iOppStagesList = (OpportunityStageList)iRoot.MemberList;
                    foreach (OpportunityStage iCompReason in iOppStagesList)
                    {
                        if (iNode.Value.IndexOf(iCompReason.Key) > -1)
                        {
                            if (iCompReason.IsSystemStage.Value)
                            {
                                ssCount++;
                                bSystemStage = true;
                                break;
                            }
                        }
                    }
                }
            }
            // Search if there is an active completion reason to delete
            if (iRoot.MemberList.GetType().Name == "OpportunityCompletionReasonList")
            {
                foreach (TreeNode iNode in OppCategoriesTreeView.CheckedNodes)
                {
                    OpportunityCompletionReasonList iOppCategoriesList = (OpportunityCompletionReasonList)iRoot.MemberList;
                    foreach (OpportunityCompletionReason iCompReason in iOppCategoriesList)
                    {
                        if (iNode.Value.IndexOf(iCompReason.Key) > -1)
                        {
                            // Each checked node whose value contains a reason key costs one
                            // database check through IsCompletionReasonActive.
                            if (oppAccess.IsCompletionReasonActive(iCompReason.Key))
                            {
                                bActiveReason = true;
                                arCount++;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the warnings on the chosen half and disables the other half's delete button, so only
    /// one confirmation is live at a time.
    /// </summary>
    private void DisplayDeleteOppConfirmation(bool bActiveReason, bool bSystemStage, int arCount, int ssCount, bool isUpperPart)
    {
        if (isUpperPart)
        {
            DeleteOppCategoryWarningLabel.Visible = bActiveReason;
            DeleteOppCategorySystemStageWarningLabel.Visible = bSystemStage;
            DeleteOppCategoryButton2.Enabled = false;
        }
        else
        {
            DeleteOppCategoryWarningLabel2.Visible = bActiveReason;
            DeleteOppCategorySystemStageWarningLabel2.Visible = bSystemStage;
            DeleteOppCategoryButton.Enabled = false;
        }
        // If some checked items are not blocked, Yes/No is offered and the tree is locked. For 3
        // checked with 1 active reason: 1 ≠ 3, so confirm. For 2 checked, both active: 2 = 2, so
        // only the warnings and an OK button.
        if ((arCount + ssCount) != (OppCategoriesTreeView.CheckedNodes.Count))
        {
            OppCategoriesTreeView.Enabled = false;
            if (isUpperPart)
            {
                DeleteOppCategoryMultiView.SetActiveView(DeleteOppCategoryConfirmView);
                DeleteOppNoItemSelected.Visible = false;
                DeleteOppCategoryConfirmLabel.Visible = true;
                DeleteOppCategoryYesButton.Visible = true;
                DeleteOppCategoryNoButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_NO", true);
                DeleteOppCategoryNoButton.ImageUrl = "~/images/buttons/btnNo.gif";
            }
            else
            {
                DeleteOppCategoryMultiView2.SetActiveView(DeleteOppCategoryConfirmView2);
                DeleteOppNoItemSelected2.Visible = false;
                DeleteOppCategoryConfirmLabel2.Visible = true;
                DeleteOppCategoryYesButton2.Visible = true;
                DeleteOppCategoryNoButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_NO", true);
                DeleteOppCategoryNoButton2.ImageUrl = "~/images/buttons/btnNo.gif";
            }
        }
        else
        {
            // Every checked item is blocked: the Yes button and confirm text are hidden, No
            // becomes OK, and the tree stays enabled.
            if (isUpperPart)
            {
                DeleteOppCategoryMultiView.SetActiveView(DeleteOppCategoryConfirmView);
                DeleteOppCategoryConfirmLabel.Visible = false;
                DeleteOppCategoryYesButton.Visible = false;
                DeleteOppCategoryNoButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_OK", true);
                DeleteOppCategoryNoButton.ImageUrl = "~/images/buttons/btnOK.gif";
            }
            else
            {
                DeleteOppCategoryMultiView2.SetActiveView(DeleteOppCategoryConfirmView2);
                DeleteOppCategoryConfirmLabel2.Visible = false;
                DeleteOppCategoryYesButton2.Visible = false;
                DeleteOppCategoryNoButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_OK", true);
                DeleteOppCategoryNoButton2.ImageUrl = "~/images/buttons/btnOK.gif";
            }
        }
    }

    /// <summary>
    /// FindNode takes a value path from the hidden field; with no match, nothing is selected.
    /// </summary>
    private void SelectTreeView(TreeView tView)
    {
        TreeNode iCompReasonNode = tView.FindNode(CurrentSelectedTreeNodeValuePath.Value);
        if (iCompReasonNode != null)
        {
            iCompReasonNode.Selected = true;
        }
    }

    /// <summary>
    /// Deletes the stored checked items against the session list, with
    /// PopulateOpportunityTreeBranch passed for rebuilding. It then resets both halves and
    /// re-enables both buttons and the tree that the confirmation had locked.
    /// </summary>
    protected void DeleteOppCategoryYesButton_OnClick(System.Object sender, System.EventArgs e)
    {
        ArrayList oPreferencesList = (ArrayList)Session[OppPreferencesSessionVarID];
        DeleteTreeItems(oPreferencesList, OppCategoriesTreeView, PopulateOpportunityTreeBranch);
        DeleteOppCategoryMultiView.SetActiveView(DeleteOppCategoryView);
        DeleteOppCategoryMultiView2.SetActiveView(DeleteOppCategoryView2);
        DeleteOppCategoryButton.Enabled = true;
        DeleteOppCategoryButton2.Enabled = true;
        OppCategoriesTreeView.Enabled = true;
    }

    /// <summary>
    /// Cancels without deleting. Both halves are reset whichever one opened the confirmation.
    /// </summary>
    protected void DeleteOppCategoryNoButton_OnClick(System.Object sender, System.EventArgs e)
    {
        DeleteOppCategoryMultiView.SetActiveView(DeleteOppCategoryView);
        DeleteOppCategoryMultiView2.SetActiveView(DeleteOppCategoryView2);
        DeleteOppCategoryButton.Enabled = true;
        DeleteOppCategoryButton2.Enabled = true;
        OppCategoriesTreeView.Enabled = true;
    }

    /// <summary>
    /// All validation and saving of the edit form is left to UpdateOppPreferences.
    /// </summary>
    protected void OppCategorySubmitButton_Click(System.Object sender, EventArgs e)
    {
        UpdateOppPreferences();
    }

    #endregion
}
}
