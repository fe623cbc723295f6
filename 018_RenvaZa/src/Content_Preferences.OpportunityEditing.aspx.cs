/*
 * Handles the opportunity section of a preferences page: editing sales processes, their stages,
 * rating values and completion reasons shown in one tree view, and choosing which users are
 * monitored. Edits flow from the edit panel through UpdateOppPreferences, which checks for
 * duplicates, writes through the data-access objects and rebuilds the affected tree branch. A
 * session-held list of root-node mirrors serves both as the duplicate-check source and as the
 * cache that the refresh methods replace. Monitoring keeps the selected users and the grouped
 * available users in session, so later reads reuse the cached lists until
 * PopulateOppMonitoringTreeView drops the selected-user entry.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Valraria.Data;
using Valraria.Authentication;
using RenvaZa.UserGrouping;
using System.Text;
using System.Collections.Generic;
using System.Security.Permissions;

namespace RenvaZa {
public partial class Content_Preferences : MaxAdminContentPage
{
    #region Opportunities

    /// <summary>
    /// Saves the value typed in the edit panel for the item tracked in ViewState, then closes the
    /// panel. It returns early, leaving the panel as it is, when no item is tracked, the name is
    /// blank, stage numbers are invalid or a duplicate is found.
    /// </summary>
    private void UpdateOppPreferences()
    {
        // A null key means nothing is being edited, and an empty key means a new item is being
        // added under the branch in CurrentCode.
        string itemKey = ViewState["CurrentKey"] as string;
        if( itemKey == null )
            return;

        SelectTreeView( OppCategoriesTreeView );
        string nodeCode = ViewState["CurrentCode"] as string;

        RootNodeMirror prefRootNode;
        object prefItem = null;
        FindOppPreference( nodeCode, itemKey, out prefRootNode, out prefItem );


        // Whitespace-only names are ignored; the method returns before any insert or update, and
        // the edit panel stays open.
        if( OppCategoryValue.Text.Trim() == string.Empty )
            return;

        // Picks the save path by the exact runtime type name of the located item, so only these
        // four type names lead to a save.
        if( prefItem.GetType().Name == "UdfSetupTableItem" )
        {
            UdfSetupTableItem prefRatingItem = (UdfSetupTableItem) prefItem;

            if (itemKey == string.Empty)
            {
                // The duplicate check runs only while the warning label is hidden; once the
                // warning has been shown, a later pass through this branch inserts the name
                // anyway.
                if (!OppDupeWarningLabel.Visible && CheckOppDuplicate( OppCategoryValue.Text, OpportuntyPreferenceKind.Rating ))
                {
                    ShowDupeWarningMessage();
                    return;
                }

                prefRatingItem = new UdfSetupTableItem();
                prefRatingItem.Name.Value = OppCategoryValue.Text;
                prefRatingItem.RequestedBy.Value = OppCategoryRequestedBy.SelectedValue;
                CreateUdfAccess().UdfSetupTableItemInsert( nodeCode, ref prefRatingItem );
                // Empties the cached members of this branch, so the session mirror holds no stale
                // ratings until the list is re-read below.
                prefRootNode.MemberList.Clear();
            }
            else
            {
                prefRatingItem.Name.Value = OppCategoryValue.Text;
                prefRatingItem.RequestedBy.Value = OppCategoryRequestedBy.SelectedValue;
                CreateUdfAccess().UdfSetupTableItemUpdate( nodeCode, ref prefRatingItem );
            }

            // Re-reads only the setup table for this branch; for a node code ABC the filter string
            // is KEY("ABC").
            UdfSetupList udfList = CreateUdfAccess().ReadOpportunityUdfSetupList( String.Format( "KEY(\"{0}\")", nodeCode ), true );
            if (udfList.Count > 0)
            {
                UdfSetupTable udfTable = (UdfSetupTable)udfList[0];

                // Matches the mirror's node value against the top-level tree nodes, so the branch
                // is rebuilt only if that root is still in the tree.
                foreach (TreeNode origNode in OppCategoriesTreeView.Nodes)
                {
                    if (origNode.Value == prefRootNode.Node.Value)
                    {
                        // Create new root node from UDF data and insert it into the OppCategoriesTreeView
                        RootNode rootNode = new RootNode(prefRootNode.Node.Text, prefRootNode.Node.Value, udfTable.Items, prefRootNode.ItemName);
                        // Points the session mirror at the fresh items, so later duplicate checks
                        // see the newly inserted rating.
                        prefRootNode.MemberList = udfTable.Items;
                        PopulateOpportunityTreeBranch(rootNode);
                        rootNode.Node.Expand();
                        break;
                    }
                }
            } // if udfList.Count

            // Ratings list is displayed and this update might have changed its items number. To reflect
            // changes in the treeview we need to reload items.
            OppCategoriesTreeView.Nodes[1].Expanded = true;

        } // UdfSetupTableItem
        else if (prefItem.GetType().Name == "OpportunityCompletionReason")
        {
            OpportunityCompletionReason prefReasons = (OpportunityCompletionReason)prefItem;

            if (itemKey == string.Empty)
            {
                if (!OppDupeWarningLabel.Visible && CheckOppDuplicate( OppCategoryValue.Text, OpportuntyPreferenceKind.Reason ))
                {
                    ShowDupeWarningMessage();
                    return;
                }

                // The status comes from the drop-down and may differ from the branch being edited;
                // an empty or non-numeric value makes int.Parse throw.
                int statusId = int.Parse( OppCategoryStatusList.SelectedValue );
                if (prefReasons == null)
                {// Create new reason if nothing is for editing
                    prefReasons = new OpportunityCompletionReason( int.Parse( OppCategoryStatusList.SelectedValue) );
                }
                else
                {// Otherwise assign new status id to existing reason to move it
                    prefReasons.StatusId.Value = statusId;
                }

                prefReasons.Name.Value = OppCategoryValue.Text;
                // A new or moved reason is saved by insert in both cases, using the status and
                // name set just above.
                CreateOpportunityAccess().InsertOpportunityCompletionReason( prefReasons );

                // If reason is moved between statues we need to update trees for both of them.
                if (statusId.ToString() != nodeCode)
                {
                    // Rebuilds the destination status branch here; the original branch is rebuilt
                    // after this if-else.
                    RefreshOppStatusBranches( statusId.ToString() );
                }
            }
            else
            {
                int statusId = int.Parse(OppCategoryStatusList.SelectedValue);
                prefReasons.Name.Value = OppCategoryValue.Text;
                prefReasons.StatusId.Value = statusId;
                CreateOpportunityAccess().UpdateOpportunityCompletionReason( prefReasons );

                // If reason was moved between statuses we need to update trees for both of them.
                if (statusId.ToString() != nodeCode)
                {
                    RefreshOppStatusBranches( statusId.ToString() );
                }
            }

            // Collapses the whole reasons subtree before rebuilding the original status branch,
            // then re-opens only the reasons root.
            OppCategoriesTreeView.Nodes[2].CollapseAll();
            RefreshOppStatusBranches( nodeCode );
            OppCategoriesTreeView.Nodes[2].Expanded = true;
        } // OpportunityCompletionReason
        else if (prefItem.GetType().Name == "SalesProcess")
        {
            SalesProcess prefProcess = (SalesProcess)prefItem;

            if (itemKey == string.Empty)
            {
                // Process names must be unique across all processes; the empty key excludes
                // nothing, so any match counts.
                if (CheckOppDuplicate( "", OppCategoryValue.Text, OpportuntyPreferenceKind.Process, "" ))
                {
                    ShowDupeErrorMessage();
                    return;
                }

                prefProcess = new SalesProcess();
                prefProcess.Description.Value = OppCategoryValue.Text;
                CreateSalesProcessAccess().Insert( prefProcess );
            }
            else
            {
                // Passing the edited item's key skips that item, so saving a process under its own
                // unchanged name is not a duplicate.
                if (CheckOppDuplicate( "", OppCategoryValue.Text, OpportuntyPreferenceKind.Process, itemKey ))
                {
                    ShowDupeErrorMessage();
                    return;
                }
                
                prefProcess.Description.Value = OppCategoryValue.Text;
                CreateSalesProcessAccess().Update( prefProcess );
            }

            OppCategoriesTreeView.Nodes[0].CollapseAll();
            RefreshOppProcesses( nodeCode );
            OppCategoriesTreeView.Nodes[0].Expanded = true;
        } // SalesProcess
        else if (prefItem.GetType().Name == "SalesProcessStage")
        {
            SalesProcessStage prefStage = (SalesProcessStage)prefItem;
            // Both numbers must parse as integers; probability must lie in 0 to 100 and target age
            // in 0 to 100000000, so 101 or -1 fail.
            int probabilityClose = 0;
            int targetAge = 0;
            try
            {
                probabilityClose = int.Parse(StageProbabilityCloseText.Text);
                if (probabilityClose < 0 || probabilityClose > 100)
                    throw new Exception();

                targetAge = int.Parse(StageTargetAgeText.Text);
                if (targetAge < 0 || targetAge > 100000000)
                    throw new Exception();
            }
            catch 
            {
                // Any parse or range failure returns silently, with nothing saved and the edit
                // panel still shown.
                return;
            }

            if (itemKey == string.Empty)
            {
                // Stage names need only be unique within the process whose key is nodeCode; the
                // same name under another process is allowed.
                if (CheckOppDuplicate( nodeCode, OppCategoryValue.Text, OpportuntyPreferenceKind.Stage, "" ))
                {
                    ShowDupeErrorMessage();
                    return;
                }

                // A new stage is built with the process key, which ties it to that process.
                prefStage = new SalesProcessStage( nodeCode );
                prefStage.Description.Value = OppCategoryValue.Text;
                prefStage.ProbabilityClose.Value = probabilityClose;
                prefStage.TargetAge.Value = targetAge;
                CreateSalesProcessAccess().InsertStage( prefStage );
            }
            else
            {
                if (CheckOppDuplicate( nodeCode, OppCategoryValue.Text, OpportuntyPreferenceKind.Stage, itemKey ))
                {
                    ShowDupeErrorMessage();
                    return;
                }

                prefStage.Description.Value = OppCategoryValue.Text;
                prefStage.ProbabilityClose.Value = probabilityClose;
                prefStage.TargetAge.Value = targetAge;
                CreateSalesProcessAccess().UpdateStage( prefStage );
            }

            // Stage edits rebuild the whole processes branch, passing the process key so that
            // process node is shown expanded.
            OppCategoriesTreeView.Nodes[0].CollapseAll();
            RefreshOppProcesses( nodeCode );
            OppCategoriesTreeView.Nodes[0].Expanded = true;
        }// SalesProcessStage

        // Reached only after a successful save; switches back to the main panel and resets the
        // subtitle and the no-selection message.
        MainOpportunityPanel.Visible = true;
        OppCategoryPanel.Visible = false;

        SectionSubTitle.Text = m_StrResMgr.GetString( -1, "GEN_PREF_FOR_OPP", true );
        ClearOppNoItemSelectedMessage( ButtonLocation.Both );
    }

    /// <summary>
    /// Shows a blocking duplicate error: hides Save, turns Cancel into an OK button that skips
    /// validation, and disables the name and stage inputs until Cancel re-enables them.
    /// </summary>
    private void ShowDupeErrorMessage()
    {
        OppDupeWarningLabel.Text = PrepareOppDupeErrorMessage( OppCategoryValue.Text );
        OppDupeWarningLabel.Visible = true;
        OppCategorySubmitButton.Visible = false;
        OppCategoryCancelButton.Text = m_StrResMgr.GetString( -1, "GEN_BTN_OK", true );
        OppCategoryCancelButton.ImageUrl = "~/images/buttons/btnok.gif";
        OppCategoryCancelButton.CausesValidation = false;
        OppCategoryPanel.DefaultButton = "OppCategoryCancelButton";
        EnableStageFormElements( false );
    }


    /// <summary>
    /// Shows a duplicate warning for ratings and reasons: Save is hidden and Cancel relabelled, but
    /// inputs stay enabled and focus returns to the name box.
    /// </summary>
    private void ShowDupeWarningMessage()
    {
        OppDupeWarningLabel.Text = PrepareDupeWarningMessage( OppCategoryValue.Text );

        OppDupeWarningLabel.Visible = true;
        OppCategorySubmitButton.Visible = false;
        OppCategoryCancelButton.Text = m_StrResMgr.GetString( -1, "GEN_BTN_OK", true );
        OppCategoryCancelButton.ImageUrl = "~/images/buttons/btnNo.gif";
        OppCategoryPanel.DefaultButton = "OppCategoryCancelButton";
        ScrManager.SetFocus( OppCategoryValue );
    }

    /// <summary>
    /// Formats the localized name-exists message with the HTML-encoded name, so markup typed by the
    /// user is shown as text.
    /// </summary>
    private string PrepareOppDupeErrorMessage( string name )
    {
        return String.Format( m_StrResMgr.GetString( -1, "MSG_PREF_NAME_EXISTS", true ), Server.HtmlEncode( name ) );
    }

    /// <summary>
    /// Uses the same resource string and encoding as PrepareOppDupeErrorMessage, so the warning and
    /// error texts match.
    /// </summary>
    private string PrepareDupeWarningMessage ( string name )
    {
        return String.Format( m_StrResMgr.GetString( -1, "MSG_PREF_NAME_EXISTS", true ), Server.HtmlEncode( name ) );
    }


    /// <summary>
    /// Duplicate check for processes and stages against the session mirrors, skipping the item
    /// whose key equals key. The typed name is trimmed and upper-cased with the invariant culture;
    /// stored names are upper-cased but not trimmed.
    /// </summary>
    private bool CheckOppDuplicate( string nodecode, string name, OpportuntyPreferenceKind opk, string key )
    {
        ArrayList rootNodeList = (ArrayList)Session[OppPreferencesSessionVarID];
        foreach (RootNodeMirror node in rootNodeList)
        {
            // Process lists are checked in every mirror, whatever its node value.
            if (node.MemberList.GetType().Name == "SalesProcessList" && opk == OpportuntyPreferenceKind.Process)
            {
                foreach (SalesProcess i in (SalesProcessList)node.MemberList)
                {
                    if (i.Key != key && i.Description.Value.ToUpperInvariant() == name.ToUpperInvariant().Trim())
                        return true;
                }
            }
            // Stage lists count only in the mirror whose node value equals nodecode, the process
            // being edited.
            if (node.Node.Value == nodecode && node.MemberList.GetType().Name == "SalesProcessStageList" && opk == OpportuntyPreferenceKind.Stage)
            {
                foreach (SalesProcessStage i in (SalesProcessStageList)node.MemberList)
                {
                    if (i.Key != key && i.Description.Value.ToUpperInvariant() == name.ToUpperInvariant().Trim())
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Case-insensitive duplicate check used for ratings and reasons, with no key exclusion. Every
    /// mirror with a member list of the matching type is searched.
    /// </summary>
    private bool CheckOppDuplicate( string name, OpportuntyPreferenceKind opk )
    {
        ArrayList rootNodeList = (ArrayList)Session[OppPreferencesSessionVarID];
        foreach (RootNodeMirror node in rootNodeList)
        {
            if (node.MemberList.GetType().Name == "SalesProcessStageList" && opk == OpportuntyPreferenceKind.Stage)
            {
                foreach (SalesProcessStage i in (SalesProcessStageList)node.MemberList)
                {
                    // Example: a typed " hot " becomes "HOT" and matches a stored "Hot", while a
                    // stored "Hot " becomes "HOT " and does not match.
                    if (i.Description.Value.ToUpperInvariant() == name.ToUpperInvariant().Trim())
                        return true;
                }
            }
            if (node.MemberList.GetType().Name == "SalesProcessList" && opk == OpportuntyPreferenceKind.Process)
            {
                foreach (SalesProcess i in (SalesProcessList)node.MemberList)
                {
                    if (i.Description.Value.ToUpperInvariant() == name.ToUpperInvariant().Trim())
                        return true;
                }
            }
            if (node.MemberList.GetType().Name == "UdfSetupTableItemList" && opk == OpportuntyPreferenceKind.Rating)
            {
                foreach (UdfSetupTableItem i in (UdfSetupTableItemList)node.MemberList)
                {
                    if (i.Name.Value.ToUpperInvariant() == name.ToUpperInvariant().Trim())
                        return true;
                }
            }
            if (node.MemberList.GetType().Name == "OpportunityCompletionReasonList" && opk == OpportuntyPreferenceKind.Reason)
            {
                foreach (OpportunityCompletionReason i in (OpportunityCompletionReasonList)node.MemberList)
                {
                    if (i.Name.Value.ToUpperInvariant() == name.ToUpperInvariant().Trim())
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Rebuilds one status branch under the reasons root, Nodes[2], from stored data and refreshes
    /// its session mirror. Nothing changes unless both a mirror and a tree child with the given
    /// code exist.
    /// </summary>
    private void RefreshOppStatusBranches( string NodeCode )
    {
        ArrayList rootNodeList = (ArrayList)Session[OppPreferencesSessionVarID];
        foreach (RootNodeMirror node in rootNodeList)
        {
            if (node.Node.Value == NodeCode)
            {
                foreach (TreeNode reason in OppCategoriesTreeView.Nodes[2].ChildNodes)
                {
                    if (reason.Value == NodeCode)
                    {
                        reason.ChildNodes.Clear();
                        reason.Expand();
                        // The node code doubles as the numeric status id, so a non-numeric code
                        // makes int.Parse throw.
                        OpportunityCompletionReasonList list = CreateOpportunityAccess().ReadOpportunityCompletionReasonList( int.Parse ( NodeCode) );
                        node.MemberList = list;
                        // The count covers every loaded reason, including unnamed ones that get no
                        // node; three reasons give a label such as "Won (3)".
                        reason.Text = Server.HtmlEncode( node.ItemName ) + String.Format( " ({0})", list.Count );

                        // The first child is always the add-new link, and it carries the status
                        // code as its value.
                        TreeNode newItemLinkNode = new TreeNode( ADD_NEW_VALUE_LINK, reason.Value );
                        reason.ChildNodes.Add( newItemLinkNode );
                        foreach (OpportunityCompletionReason rsn in list)
                        {
                            if (rsn.Name.Value != string.Empty)
                            {
                                // Reason node values have the form statusCode,reasonKey, which the
                                // selection code can split back into branch and item.
                                TreeNode rsnNode = new TreeNode( "<u>" + Server.HtmlEncode( rsn.Name.Value ) + "</u>", NodeCode + "," + rsn.Key );
                                rsnNode.ShowCheckBox = true;
                                reason.ChildNodes.Add( rsnNode );
                            }
                        }
                        break;
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds the processes root, Nodes[0], from stored process definitions and stages, and
    /// replaces the session mirror list. NodeCode names the process to show expanded.
    /// </summary>
    private void RefreshOppProcesses( string NodeCode )
    {
        ArrayList rootNodeList = (ArrayList)Session[OppPreferencesSessionVarID];
        ArrayList etalonNodeList = new ArrayList();
        ArrayList cachedNodeList = new ArrayList();

        SalesProcessList list = CreateSalesProcessAccess().ReadSalesProcessDefinitions();
        RootNode[] allNodes = new RootNode[list.Count];
        
        foreach (RootNodeMirror node in rootNodeList)
        {
            // Mirrors keyed to individual sales processes are dropped here; one fresh mirror per
            // process is appended after the rebuild.
            if (!new MxKey( node.Node.Value ).IsForObject( "SalesProcess" ))
            {// skip process because we will repopulate all items for processes and stages anyway 
                cachedNodeList.Add( node );
            }
        }
        // Searches the kept mirrors for the Processes root, falling back to the full session list
        // when no mirrors were kept.
        if( cachedNodeList.Count > 0 )
            etalonNodeList = cachedNodeList;
        else
            etalonNodeList = rootNodeList;

        foreach (RootNodeMirror node in etalonNodeList)
        {
            if (node.Node.Value == "Processes")
            {// main loop

                // Markup for the add-process and add-stage links; the angle brackets are
                // entity-encoded so they show as literal chevrons.
                string newItemAddProcessLinkHTML = "<span class=NewItemLink>&lt;&lt; " + m_StrResMgr.GetString( -1, "GEN_TXT_ADD_PROCESSES", true ) + "... &gt;&gt;</span>";
                string newItemAddStageLinkHTML = "<span class=NewItemLink>&lt;&lt; " + m_StrResMgr.GetString( -1, "GEN_TXT_ADD_SATGES", true ) + "... &gt;&gt;</span>";

                TreeNode OpportunityNode = OppCategoriesTreeView.Nodes[0];
                OpportunityNode.ChildNodes.Clear();
                OpportunityNode.CollapseAll();

                TreeNode newItemLinkNode = new TreeNode( newItemAddProcessLinkHTML, node.Node.Value );
                OpportunityNode.ChildNodes.Add( newItemLinkNode );

                // The Processes mirror now holds the freshly read list, which is what the process
                // duplicate check scans.
                node.MemberList = list;

                int cntProc = 0;
                foreach( SalesProcess proc in list )
                {
                    // Process node values have the form Processes,processKey.
                    TreeNode procNode = new TreeNode( "<u>" + HttpUtility.HtmlEncode( proc.Description.ToFriendlyString() ) + "</u>", node.Node.Value + "," + proc.Key );
                    // Only the process whose key equals NodeCode is expanded; all others are
                    // collapsed.
                    if( proc.Key == NodeCode )
                    {
                        procNode.Expanded = true;
                        procNode.Expand();
                    }
                    else
                    {
                        procNode.Expanded = false;
                        procNode.Collapse();
                    }
                    procNode.SelectAction = TreeNodeSelectAction.SelectExpand;
                    procNode.ShowCheckBox = true;

                    SalesProcessStageList stageList = CreateSalesProcessAccess().ReadSalesProcessStages( proc.Key );

                    // Fills one RootNode per process with its stage list, later turned into the
                    // per-process mirrors used by stage duplicate checks.
                    allNodes[cntProc++] = new RootNode( proc.Description.ToFriendlyString(), proc.Key, stageList );
                    
                    TreeNode newItemAddStageLink = new TreeNode( newItemAddStageLinkHTML, proc.Key );

                    // add link for new process-stage
                    procNode.ChildNodes.Add( newItemAddStageLink );

                    // A value-less header row is inserted before the stages to give the column
                    // titles.
                    TreeNode headerNode = new TreeNode();

                    headerNode.Text = GetOpportunityStageNameHTML( null, headerNode, false);

                    procNode.ChildNodes.Add( headerNode );

                    // Flags a stage whose probability equals that of the previous named stage when
                    // that value is above zero. Example: 20 then 20 marks the second red; 0 then 0
                    // marks neither. Unnamed stages are skipped and do not update the previous
                    // value.
                    int prevProbability = 0;
                    foreach (SalesProcessStage stage in stageList)
                    {// adding stage nodes to process node
                        if (stage.Description.Value != String.Empty)
                        {
                            bool duplicated = false;
                            if (prevProbability > 0 && prevProbability == stage.ProbabilityClose.Value)
                                duplicated = true;

                            prevProbability = stage.ProbabilityClose.Value;

                            TreeNode stageNode = new TreeNode();
                            stageNode.ShowCheckBox = true;
                            stageNode.ToolTip = stage.Description.Value;
                            // Stage node values have the form processKey,stageKey.
                            stageNode.Value = proc.Key + "," + stage.Key;
                            stageNode.SelectAction = TreeNodeSelectAction.Select;
                            stageNode.Text = GetOpportunityStageNameHTML(stage, stageNode, duplicated);
                            
                            procNode.ChildNodes.Add( stageNode );
                        }
                    }

                    // add process node to opportunity node
                    OpportunityNode.ChildNodes.Add( procNode );
                } // outer foreach
                break;
            }// if
        }

        // Appends a mirror for every process read, after the mirrors kept above, and stores the
        // combined list in session.
        foreach( RootNode n in allNodes )
        {
            cachedNodeList.Add( new RootNodeMirror( n ) );
        }

        Session[OppPreferencesSessionVarID] = cachedNodeList;
    }

    /// <summary>
    /// Builds the HTML table shown as a stage node's text. A null stage yields the header row with
    /// bold localized column titles on a grey background; otherwise the name, close probability and
    /// target age, each HTML-encoded.
    /// </summary>
    private string GetOpportunityStageNameHTML ( SalesProcessStage oStage, 
                                                 TreeNode oStageNode, 
                                                 bool duplicated)
    {
        // Red is used only for a real stage flagged as duplicated; header rows stay black.
        string colorDisplay = oStage != null && duplicated ? "red" : "black";
        string stageNodeHeaderDivStyle = "display:inline-table;table-layout:fixed;cursor:arrow;vertical-align:text-bottom;background-color:#eee;";

        string stageClickHandler = string.Empty;

        string textDecoration = "none";

        if (oStage != null)
        {
            // Clicking the stage name climbs five parent elements and clicks that element, handing
            // the click to the enclosing markup.
            stageClickHandler = String.Format( "style='cursor:pointer' onclick='parentNode.parentNode.parentNode.parentNode.parentNode.click()'" );
            textDecoration = "underline";
            stageNodeHeaderDivStyle = "display:inline-table;table-layout:fixed;cursor:arrow;vertical-align:text-bottom;";
        }

        // The table onclick passes the node's value path to selectTreeViewTableNode, but only when
        // that script function exists on the page.
        return
            "<table width='50%' style='" + stageNodeHeaderDivStyle + "' onclick='if (selectTreeViewTableNode) selectTreeViewTableNode(this,\"" + oStageNode.ValuePath + "\");'>" +
                "<tr>" +
                    String.Format( "<td style='width:200px;overflow:hidden;text-decoration:{0};'>", textDecoration ) +
                        String.Format( "<span {0}>", stageClickHandler ) +
                        (oStage == null ? StageTableHeader( m_StrResMgr.GetString( -1, "GEN_PREF_OPP_STAGE_COL_NAME", true ) ) : Server.HtmlEncode( oStage.Description.Value )) +
                        "</span>" +
                    "</td>" +
                    String.Format( "<td style='width:150px; color:{0};'>", colorDisplay ) +
                    (oStage == null ? StageTableHeader( m_StrResMgr.GetString( -1, "GEN_PREF_OPP_STAGE_COL_PROBABILITY_CLOSE", true ) ) : Server.HtmlEncode( oStage.ProbabilityClose.Value.ToString() )) +
                    "</td>" +
                    "<td style='width:140px;color:"+colorDisplay+";'>" +
                    (oStage == null ? StageTableHeader( m_StrResMgr.GetString( -1, "GEN_PREF_OPP_STAGE_COL_TARGET_AGE", true ) ) : Server.HtmlEncode( oStage.TargetAge.Value.ToString() )) +
                    "</td>" +
                "</tr>" +
            "</table>";
    }


    /// <summary>
    /// Wraps a column title in a bold, centered span whose important rules override the underline
    /// used for stage names.
    /// </summary>
    private string StageTableHeader( string text )
    {
        return String.Format( "<span style='font-weight:bold;text-decoration:none !important;text-align:center !important;padding-left:18px;'>{0}</span>", text );
    }
    #endregion

    #region OppCategories

    /// <summary>
    /// Cancels editing or dismisses a duplicate message. If a duplicate message was showing, the
    /// edit panel stays open for correction; otherwise the main panel returns. It then re-expands
    /// the branch holding the item being edited.
    /// </summary>
    protected void OppCategoryCancelButton_Click( object sender, EventArgs e )
    {
        OppCategoryPanel.DefaultButton = "OppCategorySubmitButton";
        ScrManager.SetFocus( OppCategoryValue );

        EnableStageFormElements( true );

        // Checked before ClearOppDupeWarningMessage hides the label, so it still reflects whether
        // a duplicate message was up.
        if( !OppDupeWarningLabel.Visible )
        {
            MainOpportunityPanel.Visible = true;
            OppCategoryPanel.Visible = false;
        }

        ClearOppDupeWarningMessage();

        SectionSubTitle.Text = m_StrResMgr.GetString( -1, "GEN_PREF_FOR_OPP", true );
        ClearOppNoItemSelectedMessage( ButtonLocation.Both );

        string itemKey = ViewState["CurrentKey"] as string;
        if (itemKey != null)
        {
            string nodeCode = ViewState["CurrentCode"] as string;
            if (nodeCode != null)
            {
                RootNodeMirror prefRootNode;
                object prefItem;
                FindOppPreference( nodeCode, itemKey, out prefRootNode, out prefItem );

                OppCategoriesTreeView.CollapseAll();
                // Maps the item's branch to a root: Nodes[0] for sales processes, Nodes[1] for
                // ratings, otherwise a status child under Nodes[2].
                if (OppCategoriesTreeView.Nodes[0].Value == prefRootNode.Node.Value)
                {// sales process
                    OppCategoriesTreeView.Nodes[0].Expand();
                }
                else if (OppCategoriesTreeView.Nodes[1].Value == prefRootNode.Node.Value)
                {// ratings
                    OppCategoriesTreeView.Nodes[1].Expand();
                }
                else
                { // reasons
                    OppCategoriesTreeView.Nodes[2].Expand();
                    for( int i = 0; i < OppCategoriesTreeView.Nodes[2].ChildNodes.Count; i++ )
                    {
                        if( OppCategoriesTreeView.Nodes[2].ChildNodes[i].Value == prefRootNode.Node.Value )
                        {
                            OppCategoriesTreeView.Nodes[2].ChildNodes[i].Expand();
                        } // if
                    } // for
                } // else
            }
        }
    } // OppCategoryCancelButton_Click

    /// <summary>
    /// Restores the Save and Cancel buttons to their normal labels, images and validation and hides
    /// the duplicate label; reverses both message methods.
    /// </summary>
    private void ClearOppDupeWarningMessage()
    {
        OppCategorySubmitButton.Text = m_StrResMgr.GetString( -1, "GEN_BTN_SAVE", true );
        OppCategorySubmitButton.Visible = true;
        OppCategoryCancelButton.Text = m_StrResMgr.GetString( -1, "GEN_BTN_CANCEL", true );
        OppCategoryCancelButton.Visible = true;
        OppCategorySubmitButton.ImageUrl = "~/images/buttons/btnSave.gif";
        OppCategoryCancelButton.ImageUrl = "~/images/buttons/btnCancel.gif";
        OppDupeWarningLabel.Visible = false;
        OppCategorySubmitButton.CausesValidation = true;
    }

    /// <summary>
    /// Enables or disables the name, probability and target age inputs together.
    /// </summary>
    private void EnableStageFormElements( bool doEnable )
    {
        OppCategoryValue.Enabled = doEnable;
        StageProbabilityCloseText.Enabled = doEnable;
        StageTargetAgeText.Enabled = doEnable;
    }
    #endregion

    #region OppMonitoring

    /// <summary>
    /// Removes the cached selected users so the list box is reloaded from stored data.
    /// </summary>
    private void PopulateOppMonitoringTreeView()
    {
        SectionSubTitle.Text = m_StrResMgr.GetString( -1, "GEN_PREF_FOR_OPP_MONITOR", true );
        Session.Remove( OppMonitoringSelectedUsersSessionID );

        DisplayOppMonitoringSelectedUsers();
    }

    private void DisplayOppMonitoringSelectedUsers()
    {
        // Binds the sorted users to the list box, with the user key as value and DisplayName as
        // text.
        UserList selectedUsers = GetOppMonitoringSelectedUsers();
        selectedUsers = SortUsersByDisplayName( selectedUsers );

        OppMonitoringListBox.DataSource = selectedUsers;
        OppMonitoringListBox.DataValueField = "Key";
        OppMonitoringListBox.DataTextField = "DisplayName";
        OppMonitoringListBox.DataBind();
    }


    /// <summary>
    /// Returns the session-cached selected users, loading and caching them on first use. Callers
    /// change the returned list directly, so those changes persist in session until saved or
    /// reloaded.
    /// </summary>
    private UserList GetOppMonitoringSelectedUsers()
    {
        UserList selectedUsers;
        if (Session[OppMonitoringSelectedUsersSessionID] == null)
        {
            selectedUsers = CreateUserAccess().ReadOppMonitoringUserList();
            Session[OppMonitoringSelectedUsersSessionID] = selectedUsers;
        }
        else
            selectedUsers = (UserList)Session[OppMonitoringSelectedUsersSessionID];

        return selectedUsers;
    }


    /// <summary>
    /// Enters edit mode: shows the user tree, swaps both action views and disables the section menu
    /// while editing.
    /// </summary>
    protected void OppSwitchToEditModeButton_Click( object sender, EventArgs e )
    {
        OppMonitoringTreeViewCell.Visible = true;
        OppMonitoringActionsMultiView.SetActiveView( OppMonitoringActionsEditModeView );
        OppMonitoringActionsMultiView2.SetActiveView( OppMonitoringActionsEditModeView2 );
        OppSelectMenu.Enabled = false;

        DisplayOppGroupedUsers();
    }

    /// <summary>
    /// Fills the monitoring tree from the cached user groups after applying the current selection.
    /// </summary>
    private void DisplayOppGroupedUsers()
    {
        // Populate the treeview using the user groupings technique, one if which will include selected users
        OppMonitoringTreeView.Nodes.Clear();
        UserGroups grps = GetOppUserGroups();
        grps.ApplySelectedUsers( GetOppMonitoringSelectedUsers() );

        // First pass adds members of ungrouped groups as top-level nodes, so they appear before
        // any group node.
        foreach (string s in grps.Groups.Keys)
        {
            UserUnitGroup grp = (UserUnitGroup)grps.Groups[s];
            if (grp.Type == UserGroupTypeEnum.None)
                foreach (TreeNode node in grp.Node.ChildNodes)
                {
                    TreeNode newnode = ((UserUnit)grp.Users[node.Value]).Node;
                    // need to encode HTML in case of characters such as &
                    newnode.Text = HttpUtility.HtmlEncode( newnode.Text );
                    OppMonitoringTreeView.Nodes.Add( newnode );
                }
        }

        // Second pass adds each real group with its children, HTML-encoding the group text and
        // each child's text.
        foreach (string s in grps.Groups.Keys)
        {
            UserUnitGroup grp = (UserUnitGroup)grps.Groups[s];
            if (grp.Type != UserGroupTypeEnum.None)
            {
                OppMonitoringTreeView.Nodes.Add( grp.Node );
                // need to encode HTML in case of characters such as &
                OppMonitoringTreeView.Nodes[OppMonitoringTreeView.Nodes.Count - 1].Text = HttpUtility.HtmlEncode( OppMonitoringTreeView.Nodes[OppMonitoringTreeView.Nodes.Count - 1].Text );
                foreach (TreeNode node in OppMonitoringTreeView.Nodes[OppMonitoringTreeView.Nodes.Count - 1].ChildNodes)
                    node.Text = HttpUtility.HtmlEncode( node.Text );
            }
        }
    }

    /// <summary>
    /// Returns the session-cached groups of monitorable users, building them on first use. Users
    /// with none of the four login rights are left out unless already selected, so a contact that
    /// was selected stays visible.
    /// </summary>
    private UserGroups GetOppUserGroups()
    {
        UserGroups groups;
        if (Session[OppMonitoringAvailableUsersSessionID] == null)
        {
            UserList availUsers = CreateUserAccess().ReadMonitoringAvailableUserList();
            // Strip contacts without login rights from the list of available users unless already selected
            // Cannot use callback delegate as this does not support access to other parameters
            UserList newUsers = new UserList();
            UserList selUsers = GetOppMonitoringSelectedUsers();
            foreach (User u in availUsers)
            {
                if (!u.Rights.AllowValrariaLogin.Value && !u.Rights.AllowPortalLogin.Value &&
                    !u.Rights.AllowWirelessLogin.Value && !u.Rights.AllowWirelessLoginLite.Value)
                {
                    // need to add user to the list if he has been previously selected - such as when contact enabled as user
                    bool usrSelected = false;
                    foreach (User s in selUsers)
                        if (u.Key == s.Key)
                        {
                            usrSelected = true;
                            break;
                        }
                    if (!usrSelected)
                        continue;
                }
                newUsers.Add( u );
            }
            newUsers = SortUsersByDisplayName( newUsers );

            // The cached groups are built from the filtered, sorted list; later calls reuse them
            // without re-reading users.
            groups = new UserGroups( newUsers );
            Session[OppMonitoringAvailableUsersSessionID] = groups;
        }
        else
        {
            groups = (UserGroups)Session[OppMonitoringAvailableUsersSessionID];
        }
        return groups;
    }


    /// <summary>
    /// Persists the session selection. Any failure surfaces as an exception with a fixed message,
    /// and view mode is restored only when the save succeeds.
    /// </summary>
    protected void OppMonitoringSaveButton_Click( object sender, EventArgs e )
    {
        try
        {
            CreateUserAccess().UpdateOppMonitoringUserList( GetOppMonitoringSelectedUsers() );
        }
        catch
        {
            throw new Exception( "Cannot update Opportunity monitoring user list!" );
        }

        OppMonitoringTreeViewCell.Visible = false;
        OppMonitoringActionsMultiView.SetActiveView( OppMonitoringActionsViewModeView );
        OppMonitoringActionsMultiView2.SetActiveView( OppMonitoringActionsViewModeView2 );
        OppSelectMenu.Enabled = true;
    }

    /// <summary>
    /// Discards unsaved changes by reloading the selection from stored data, then returns to view
    /// mode.
    /// </summary>
    protected void OppMonitoringCancelButton_Click( object sender, EventArgs e )
    {
        PopulateOppMonitoringTreeView();

        OppMonitoringTreeViewCell.Visible = false;
        OppMonitoringActionsMultiView.SetActiveView( OppMonitoringActionsViewModeView );
        OppMonitoringActionsMultiView2.SetActiveView( OppMonitoringActionsViewModeView2 );
        OppSelectMenu.Enabled = true;
    }

    /// <summary>
    /// Selects every user in the tree. When no leaf user lacks an email address, the selection is
    /// rebuilt from all nodes; otherwise the candidate list is stored in session for
    /// AskAboutOppCandidate and only preselected nodes are applied.
    /// </summary>
    protected void OppSelectAllMonitButton_Click( object sender, EventArgs e )
    {
        OppCandidateList = new ArrayList();

        //Clear the treeview and list
        if( CheckForOppCandidates( OppMonitoringTreeView.Nodes ) )
        {
            // Clears the cached selection in place before re-selecting, so the session list
            // reflects exactly the checked nodes.
            GetOppMonitoringSelectedUsers().Clear();
            SelectOppNodes( OppMonitoringTreeView.Nodes, true );
            DisplayOppMonitoringSelectedUsers();
        }
        else
        {//there are contacts
            Session.Add( OppCandidateListSessionId, OppCandidateList );
            AskAboutOppCandidate( null );

            SelectOppPreselectedNodes( OppMonitoringTreeView.Nodes );
            DisplayOppMonitoringSelectedUsers();
        } // else
    }


    /// <summary>
    /// Enables or disables the tree, both select buttons and the list box together.
    /// </summary>
    private void EnableOppMonitoringControls( bool DoEnable )
    {
        OppMonitoringTreeView.Enabled = DoEnable;
        OppSelectAllMonitButton.Enabled = DoEnable;
        OppDeselectAllMonitButton.Enabled = DoEnable;
        OppMonitoringListBox.Enabled = DoEnable;
    }


    /// <summary>
    /// Recursively visits the leaf nodes, loading each user by node value. Users without an email
    /// address are collected once into OppCandidateList; users with one get their node checked.
    /// Returns true only when no candidates were found.
    /// </summary>
    private bool CheckForOppCandidates( TreeNodeCollection treeNodeCollection )
    {
        if (OppCandidateList == null)
            OppCandidateList = new ArrayList();

        foreach (TreeNode tn in treeNodeCollection)
        {
            // The recursive call's result is ignored; nested leaves add to the same shared list,
            // and the count is read at the end.
            if (tn.ChildNodes.Count > 0)
                CheckForOppCandidates( tn.ChildNodes );
            else
            {
                try
                {
                    User tnusr = CreateUserAccess().GetUser( tn.Value );
                    // A user whose lookup or read throws is skipped, leaving that node unchanged.
                    if( String.IsNullOrEmpty( tnusr.Details.EmailAddress.Value ) )
                    {
                        //Need to only add the contact once
                        if (UserInListIndex(tnusr.Key, OppCandidateList) < 0)
                            OppCandidateList.Add( tnusr );
                    }
                    else
                        tn.Checked = true;
                }
                catch
                {
                    //do nothing
                }
            } // else
        }
        return (OppCandidateList.Count == 0);
    }


    /// <summary>
    /// Linear search by key through a list of User objects; returns the first matching index or -1.
    /// </summary>
    private int UserInListIndex( string userKey, ArrayList userList )
    {
        for (int i = 0; i < userList.Count; i++)
        {
            if (userKey == ((User)userList[i]).Key)
                return i;
        }
        return -1;
    }
    /// <summary>
    /// Same search over a UserList; returns -1 for an empty list or no match.
    /// </summary>
    private int UserInListIndex(string userKey, UserList userList)
    {
        for (int i = 0; i < userList.Count; i++)
        {
            if (userKey == userList[i].Key)
                return i;
        }
        return -1;
    }


    #endregion

}
}
