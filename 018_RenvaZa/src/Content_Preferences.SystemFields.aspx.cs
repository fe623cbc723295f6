using RenvaZa;
using Valraria.Data;

using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace RenvaZa {
public partial class Content_Preferences : MaxAdminContentPage
{
    #region System Fields 
    private void LoadSystemFields()
    {
        // Builds the System Fields view: one tree node per list table, split under a top branch
        // and a bottom branch, plus a session snapshot of the tables that later selection and
        // delete handlers read from.
        PreferencesMultiView.SetActiveView(SystemFieldsView);
        SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_SYS_FLD");

        SystemFieldsTreeView.RootNodeStyle.CssClass = "rootnode";
        SystemFieldsTreeView.NodeStyle.CssClass = "itemnode";
        SystemFieldPanel.Visible = false;

        UdfAccess oUdfAccessHandler = CreateUdfAccess();
        ArrayList oABRootNodes = new ArrayList();
        ArrayList oACRootNodes = new ArrayList();
        ArrayList oRootNodesMirror = new ArrayList();


        string productProductAndServiceDocumentCategory = m_StrResMgr.GetString(-1, "GEN_PREF_PROD_SERV");

        // Team edition shows a shorter set of tables, without the campaign and customer-service
        // note and document categories, Do Not Solicit, e-mail opt-in, e-mail types and the
        // distribution list. The order of each array is the order the nodes appear within their
        // branch.
        SystemFieldLoaderStub[] objSysFieldList;
        if (!Valraria.Portal.Shared.Editions.IsTeamEdtion())
        {
            objSysFieldList = new SystemFieldLoaderStub[] {
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadAbEntryDocumentCategoryUdfSetup),
                                            m_StrResMgr.GetString(-1, "GEN_PREF_AB_DOC_CATEGORY")),
  

                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadAbEntryNoteCategoryUdfSetup),
                                            m_StrResMgr.GetString(-1, "GEN_PREF_AB_NOTE_CATEGORY")),
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadCampaignDocumentCategoryUdfSetup),
                                            m_StrResMgr.GetString(-1, "GEN_PREF_CAMP_DOC_CATEGORY")),
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadCampaignNoteCategoryUdfSetup),
                                            m_StrResMgr.GetString(-1, "GEN_PREF_CAMP_NOTE_CATEGORY")),
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadCSCaseCategoryUdfSetup),
                                            m_StrResMgr.GetString(-1, "GEN_PREF_CATEOGRIES"), 1),
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadCompanyLibraryDocumentCategoryUdfSetup),
                                            m_StrResMgr.GetString(-1, "GEN_PREF_CO_LIB_DOC_CATEGORY")),
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadCSCaseDocumentCategoryUdfSetup),
                                            m_StrResMgr.GetString(-1, "GEN_PREF_CS_DOC_CATEGORY")),
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadCSCaseNoteCategoryUdfSetup),
                                            m_StrResMgr.GetString(-1, "GEN_PREF_CS_NOTE_CATEGORY")),
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadAbEntryDoNotSolicitByUdfSetup),
                                            m_StrResMgr.GetString(-1, "GEN_PREF_DONOT_SOLICIT"), true, 1),
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadEmailOptInTypeUdfSetup),
                                            m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_OPTIN_TYPES"), 1),
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadEmailTypeUdfSetup),
                                            m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_TYPES"),1),
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadAbEntryMaxExchangeDistributionUdfSetup),
                                            m_StrResMgr.GetString(-1, "GEN_PREF_MAXEXCHANGE"), true, 1),
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadOpportunityDocumentCategoryUdfSetup),
                                            m_StrResMgr.GetString(-1, "GEN_PREF_OPP_DOC_CATEGORY")),
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadOpportunityNoteCategoryUdfSetup),
                                            m_StrResMgr.GetString(-1, "GEN_PREF_OPP_NOTE_CATEGORY")),
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadCSCaseProductUdfSetup),
                                            productProductAndServiceDocumentCategory, 1)
            };
        }
        else
        {
            objSysFieldList = new SystemFieldLoaderStub[] {
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadAbEntryDocumentCategoryUdfSetup),
                                            m_StrResMgr.GetString(-1, "GEN_PREF_AB_DOC_CATEGORY")),
                                            
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadAbEntryNoteCategoryUdfSetup),
                                            m_StrResMgr.GetString(-1, "GEN_PREF_AB_NOTE_CATEGORY")),
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadCSCaseCategoryUdfSetup),
                                            m_StrResMgr.GetString(-1, "GEN_PREF_CATEOGRIES"), 1),
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadCompanyLibraryDocumentCategoryUdfSetup),
                                            m_StrResMgr.GetString(-1, "GEN_PREF_CO_LIB_DOC_CATEGORY")),
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadOpportunityDocumentCategoryUdfSetup),
                                            m_StrResMgr.GetString(-1, "GEN_PREF_OPP_DOC_CATEGORY")),
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadOpportunityNoteCategoryUdfSetup),
                                            m_StrResMgr.GetString(-1, "GEN_PREF_OPP_NOTE_CATEGORY")),
                new SystemFieldLoaderStub(new ReadSystemFieldMethod(oUdfAccessHandler.ReadCSCaseProductUdfSetup),
                                            productProductAndServiceDocumentCategory, 1)
            };

        }
        TreeNode TopBranch = new TreeNode(m_StrResMgr.GetString(-1, "GEN_PREF_NOTE_DOC_CATEGORY"));
        TopBranch.SelectAction = TreeNodeSelectAction.Expand;
        TreeNode BottomBranch = null;
        // The bottom branch caption is chosen by edition so it names only the record kinds whose
        // tables are listed for that edition.
        if (Valraria.Portal.Shared.Editions.IsTeamEdtion())
        {
            BottomBranch = new TreeNode(m_StrResMgr.GetString(-1, "GEN_PREF_AB_OPP"));
        }
        else
        {
            BottomBranch = new TreeNode(m_StrResMgr.GetString(-1, "GEN_PREF_AB_OPP_CAMP_CS"));
        }
        BottomBranch.SelectAction = TreeNodeSelectAction.Expand;


        //Create the root nodes for each item. These nodes will provide the branches for the trees
        //we create next. We loop through an create each node one at a time.
        for (int x = 0; x < objSysFieldList.Length; x++)
        {
            // Each table is read on its own so that one missing table does not prevent the others
            // from loading.
            try
            {
                // AllowedInactiveItems is passed with the table so the root node can carry that
                // setting with it.
                RootNode oRoot = new RootNode((UdfSetupTable)objSysFieldList[x].Method(), objSysFieldList[x].AllowedInactiveItems);

                //Create the node for the system fields
                oRoot.Node.Text = objSysFieldList[x].FieldName;

                //If we are on the branch which gets stored on the top
                if (objSysFieldList[x].Branch == 0)
                {
                    oABRootNodes.Add(oRoot);
                }
                //Else it gets stored on the bottom
                else
                {
                    oACRootNodes.Add(oRoot);
                }


                //Mirror the Root
                oRootNodesMirror.Add(oRoot);
            }
            catch (MxFindObjectException)
            {
                //Some items on the list might not be applicable in certain 
                //configuration. We can ignore such exceptions
            }
        }

        //Display the top branch nodes by first populating each root node and inserting the node inside
        //the tree view
        foreach (RootNode oRoot in oABRootNodes)
        {
            PopulateUDFTreeBranch(oRoot);
            TopBranch.ChildNodes.Add(oRoot.Node);
        }

        //Display the bottom branch nodes by first populating each root node and inserting the node inside
        //the tree view
        foreach (RootNode oRoot in oACRootNodes)
        {
            PopulateUDFTreeBranch(oRoot);
            BottomBranch.ChildNodes.Add(oRoot.Node);
        }

        //Collapsing all the branches for starters
        TopBranch.Expanded = false;
        BottomBranch.Expanded = false;

        //Now add these two root nodes to the tree. 
        SystemFieldsTreeView.Nodes.Add(TopBranch);
        SystemFieldsTreeView.Nodes.Add(BottomBranch);

        //We need to also save the root node list in a mirrored state so that we can easily reload the 
        //UI if something changes
        Session[SystemFieldsSessionVarID] = MirrorRootNodes(oRootNodesMirror);

        // Users without the modify right see the tree read-only: no delete button here, and
        // PopulateUDFTreeBranch adds no check boxes, no add link and no selectable items.
        if (!CurrentUser.Rights.AllowModifySystemTables.Value)
        {
            DeleteSysFieldButton.Visible = false;
        }
    }

    //This procedure places the correct node in the tree view and populates the branch with
    //the member items of it's parent node
    private void PopulateUDFTreeBranch(RootNode node)
    {

        for (int x = 0; x < SystemFieldsTreeView.Nodes.Count; x++)
        {
            //Each node below the root "top" node and "bottom" node represents
            //the different UDF types and System Field types. When we reload a branch
            //we have to place the branch in the same ordinal index is was first in.
            //This is necessary incase we want to expand the branch later on. If the code isn't here
            //the node will appear to dissapear. It is reappearing, but at an index which cna'nt be
            //expanded because it is not the correct one.

            int NodeIDtoReplace = -1;
            //Is there a node alreadty inside at that index with the same 
            //code??
            //We need to compare the value because the .Equals method doesen't
            //compare contents. It just matches objects by reference. Value
            //is basically the  UdfSetupTable.Code combined with 
            //an object key in UdfSetupTableItem.Key in the 
            //following form: [UDFSetupTableItem.Code]','[UDFSetupTableItem.Key]
            for (int y = 0; y < SystemFieldsTreeView.Nodes[x].ChildNodes.Count; y++)
            {
                // The last match wins if more than one child has the same Value. -1 means the root
                // is not in the tree yet, which is the case on first load, when nothing is
                // replaced.
                if (SystemFieldsTreeView.Nodes[x].ChildNodes[y].Value == node.Node.Value)
                {
                    NodeIDtoReplace = y;
                }

            }

            //Ok we found a node at the specified place so we will replace it 
            //with a new node which has updated information regarding the UDF/System Field sub items
            if (NodeIDtoReplace >= 0)
            {
                //Get if it's expandeded status was preserved. We have to do this because
                //when we switch tabs (from Accounts to a different one) we still want the 
                //previous expanded status shown. Otherwise it is confusing to the user.
                node.Node.Expanded = SystemFieldsTreeView.Nodes[x].ChildNodes[NodeIDtoReplace].Expanded;

                //Remove the node 
                SystemFieldsTreeView.Nodes[x].ChildNodes.RemoveAt(NodeIDtoReplace);
                //Add do previous position
                SystemFieldsTreeView.Nodes[x].ChildNodes.AddAt(NodeIDtoReplace, node.Node);
            }
        }


        //First sort the entry into order even if it requires pulling data from another node
        UdfSetupTableItemList oSortedList = SortUdfSetupTableItemListByDisplayName((UdfSetupTableItemList)node.MemberList);

        // The add link carries the root's own Value with no item key. Selecting it therefore
        // parses to an empty NodeKey, which opens the form in add mode.
        if (CurrentUser.Rights.AllowModifySystemTables.Value)
        {
            //Add the Add new value links
            TreeNode oAddNewNode = new TreeNode(ADD_NEW_VALUE_LINK, node.Node.Value);

            //Add the last node back into the add
            node.Node.ChildNodes.Add(oAddNewNode);
        }

        //Get the key of the current node if there is one
        string CurrentCode = this.ViewState["CurrentCode"] as string;

        // A trailing comma is appended to the stored code before it is compared with the root
        // Value below.
        if (CurrentCode != null) CurrentCode += ",";

        foreach (UdfSetupTableItem oItem in oSortedList)
        {
            TreeNode oNode = new TreeNode();
            var depString = "";
            if (oItem.Default.Value == 1)
                depString = " (" + m_StrResMgr.GetString(-1, "GEN_PREF_EMAILTYPE_DEFAULT_STRING") + ")";
            // The name is HTML-encoded because TreeNode.Text is rendered as markup, and the span
            // with underline is part of that markup. Default e-mail types get the localized
            // "default" suffix.
            oNode.Text = "<span><u>" + Server.HtmlEncode(oItem.Name.Value) + depString + "</u></span>";
            // Item values take the form "<root value>,<item key>".
            // SystemFieldsTreeView_SelectedNodeChanged and FindSystemFieldPreference split on
            // commas to recover the table code and the key, so neither part may contain a comma.
            oNode.Value = node.Node.Value + "," + oItem.Key;
            // Only non-system items get a check box, and deletion works only on checked nodes, so
            // built-in items can never be chosen for deletion.
            oNode.ShowCheckBox = (oItem.IsSystemField.Value == false && CurrentUser.Rights.AllowModifySystemTables.Value);
            oNode.ToolTip = Server.HtmlEncode(oItem.Name.Value);

            if (this.CurrentUser.Rights.AllowModifySystemTables.Value == false)
            {
                oNode.SelectAction = TreeNodeSelectAction.None;
            }
            else
            {
                oNode.SelectAction = TreeNodeSelectAction.Select;
            }
            

            if (CurrentCode == node.Node.Value)
            {
                node.Node.Expanded = true;
            }

            //Add this node/item into the child tree
            node.Node.ChildNodes.Add(oNode);
        }
    }
    #endregion

    /// <summary>
    /// Gathers the UDF definitions of address book entries, campaigns, cases and opportunities into
    /// one list so ReadSystemField can search all four at once.
    /// </summary>
    private UdfDefinitionList ReadFullUdfList(DetailFieldAccess oDetailFieldAccess)
    {
        //Create the new storage structure
        UdfDefinitionList oFullList = new UdfDefinitionList();

        //Read all types
        UdfDefinitionList oSubList = null;
        oSubList = oDetailFieldAccess.ReadUdfDefinitionList(new AbEntry().Key);
        oFullList = CopyUdfList(oFullList, oSubList);
        oSubList = oDetailFieldAccess.ReadUdfDefinitionList(new AutomatedCampaign().Key);
        oFullList = CopyUdfList(oFullList, oSubList);
        oSubList = oDetailFieldAccess.ReadUdfDefinitionList(new CSCase().Key);
        oFullList = CopyUdfList(oFullList, oSubList);
        oSubList = oDetailFieldAccess.ReadUdfDefinitionList(new Opportunity().Key);
        oFullList = CopyUdfList(oFullList, oSubList);

        return oFullList;

    }
    /// <summary>
    /// Returns the first definition whose TypeId matches, and throws when none does, so the caller
    /// never receives null.
    /// </summary>
    private UdfDefinition ReadSystemField(int TypeID, UdfDefinitionList oFullList)
    {
        foreach (UdfDefinition item in oFullList)
        {
            //Check if the type matches
            if (item.TypeId == TypeID)
            {
                return item;
            }
        }

        //Throw an exception
        throw new Exception("Cannot find a UDF with TypeID=" + TypeID);
    }
    /// <summary>
    /// Opens the add or edit form for the clicked node. The first comma-separated part of the node
    /// value is the table code. A value with three parts is an item, and its third part is the item
    /// key. With two parts, the second part decides whether the inactive check box is shown.
    /// </summary>
    public void SystemFieldsTreeView_SelectedNodeChanged(object sender, EventArgs e)
    {
        if (Session[SystemFieldsSessionVarID] == null)
        {
            throw new SessionExpiredException();
        }

        UdfAccess oUdfHandler = CreateUdfAccess();


        //Parse the value into its components
        string[] NodeValueSet = SystemFieldsTreeView.SelectedNode.Value.Split(',');
        //Get the UDFSetupTable key
        string NodeCode = NodeValueSet[0];
        //The key of the UDFSetup row
        string NodeKey = string.Empty;
        // The duplicate-name message from an earlier save is hidden whenever a new node is chosen.
        DisplaySystemFieldDupeErrorMessage(false);

        //Request come from UDFSetupTable node. [UDFSetupTable.Code],'I' or [UDFSetupTable.Code],'E' where I = Internal Third Party, E = External Third Party
        Boolean isUDFSetup_IIndicator = false;
        if (NodeValueSet.Length > 1)
        {
            isUDFSetup_IIndicator = NodeValueSet[1] == "I";
            //If there is more than one value in the array then ..
            if (NodeValueSet.Length > 2)
            {
                //We know this was request cmae from Item node
                NodeKey = NodeValueSet[2];
            }
        }
        //request com from Item node
        else
        {
            NodeKey = NodeValueSet[1];
        }

        //Store the current code in case we need it for later.
        ViewState["CurrentCode"] = NodeCode;
        ViewState["CurrentKey"] = NodeKey;

        //Bind the Creator drop down and the Requestor drop down 
        BindCreatorAndRequestor(SystemFieldCreator, SystemFieldRequestedBy);
        BindEmailTypeDropDown();
        BindFullAccess(SystemFieldFullAccess);

        SystemFieldCreator.Enabled = false;
        SystemFieldHidden.Visible = false;


        //Find the System field item either root or member item
        RootNodeMirror oNode;
        UdfSetupTableItem oData;
        // oData stays null when the add link was clicked or the key is not in the session
        // snapshot. The form then stays in add mode with empty fields.
        FindSystemFieldPreference(NodeCode, NodeKey, out oNode, out oData);

        //Now show the form and set the form header data. 
        //The Form header will contain something like: Add ___ to ___
        SystemFieldFormLabel.Text = CreateFormHeaderText(NodeKey) + " " + m_StrResMgr.GetString(-1, "GEN_TXT_FOR") + " " + oNode.Node.Text;

        //Setup the header
        if (NodeKey == string.Empty)
        {
            SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_SYS_ADD_ITEM");
        }
        else
        {
            SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_SYS_MODIFY_ITEM");
        }

        //Set the default settings
        SystemFieldValue.Text = string.Empty;
        SystemFieldDescriptionText.Text = string.Empty;
        SystemFieldDefaultEmailTypeCheck.Checked = false;

        SystemFieldPanel.DefaultButton = "SystemFieldSubmitButton";
        SystemFieldSubmitButton.Enabled = true;
        SystemFieldValue.Enabled = true;
        SystemFieldRequestedBy.Enabled = true;
        SystemFieldHidden.Enabled = true;
        SystemFieldHidden.Checked = false;

        //Now if this item has been marked as Inactive then we will show the Inactive checkbox
        SystemFieldHidden.Visible = isUDFSetup_IIndicator;



        // 19 characters is the default length for a value. The tables checked below (products,
        // case categories, Do Not Solicit, distribution, e-mail opt-in and e-mail types) allow up
        // to 79.
        SystemFieldValue.MaxLength = 19;


        Boolean isCSCaseProduct = false;
        Boolean isEmailType = false;

        //Check if the setup code matches the product setup code
        UdfSetup oCSProductSetup = null;
        // Each of these setup reads may fail when the table is not installed. The failure leaves
        // the reference null, and the null checks below then skip that table's special handling.
        try
        {
            oCSProductSetup = CreateUdfAccess().ReadCSCaseProductUdfSetup();
        }
        catch
        {
            //Handle case if the installation didnt install additional products table and category
        }

        //Check if the setup code matches the product setup code
        UdfSetupTable ProductCategorySetup = null;
        try
        {
            ProductCategorySetup = (UdfSetupTable)oUdfHandler.ReadCSCaseCategoryUdfSetup();
        }
        catch
        {
            //Swallow exceptions
        }

        //Read the Product Setups and see if they match
        //Swallow up exception if the Do Not Solicit table was deleted or not existent
        UdfSetup oAbEntryDoNotSolicitSetup = null;
        try
        {
            oAbEntryDoNotSolicitSetup = oUdfHandler.ReadAbEntryDoNotSolicitByUdfSetup();
        }
        catch
        {

            //Handle case if the installation didnt install the Do Not Solicit
        }

        //Swallow up exception if tblEmailOptInType was deleted or not existent
        UdfSetup oEmailOptInSetup = null;
        try
        {
            oEmailOptInSetup = oUdfHandler.ReadEmailOptInTypeUdfSetup();
        }
        catch
        {

            //Handle case if the installation didnt install the Email Opt-In types
        }

        //Swallow up exception if tblEmailType was deleted or not existant
        UdfSetup oEmailSetup = null;
        try
        {
            oEmailSetup = oUdfHandler.ReadEmailTypeUdfSetup();
        }
        catch
        {

            //Handle case if the installation didnt install the Email types
        }

        //Swallow up exception if AbEntryMaxExchangeDistribution was deleted or not existant
        UdfSetup oMaxExchangeSetup = null;
        try
        {
            oMaxExchangeSetup = oUdfHandler.ReadAbEntryMaxExchangeDistributionUdfSetup();
        }
        catch
        {

            //Handle case if the installation didnt install AbEntryMaxExchangeDistribution
        }

        // Comparing setup keys with NodeCode is the only way the form tells which table the node
        // belongs to.
        if (oCSProductSetup != null && oCSProductSetup.Key == NodeCode)
        {
            isCSCaseProduct = true;
            SystemFieldValue.MaxLength = 79;

        }

        if ((ProductCategorySetup != null && ProductCategorySetup.Key == NodeCode)
            || (oAbEntryDoNotSolicitSetup != null && oAbEntryDoNotSolicitSetup.Key == NodeCode)
            || (oMaxExchangeSetup != null && oMaxExchangeSetup.Key == NodeCode))
        {
            SystemFieldValue.MaxLength = 79;
        }
        if (oEmailOptInSetup != null && oEmailOptInSetup.Key == NodeCode)
        {
            SystemFieldValue.MaxLength = 79;
        }
        if (oEmailSetup != null && oEmailSetup.Key == NodeCode)
        {
            isEmailType = true;
            SystemFieldValue.MaxLength = 79;
        }
        if (oData != null)
        {
            // Built-in items are shown read-only: the name, requester, inactive flag and submit
            // button are all disabled.
            SystemFieldSubmitButton.Enabled = !oData.IsSystemField.Value;
            SystemFieldValue.Enabled = !oData.IsSystemField.Value;
            SystemFieldRequestedBy.Enabled = !oData.IsSystemField.Value;
            SystemFieldHidden.Enabled = !oData.IsSystemField.Value;
            SystemFieldHidden.Checked = oData.IsInactive.Value;
            SystemFieldValue.Text = oData.Name.Value;

            // A creator who is no longer in the cached user list is added with a friendly name, so
            // the stored value still shows as selected instead of falling back to the default.
            if (!SelectDropDownItem(oData.Creator.Value, SystemFieldCreator))
            {
                ListItem li = new ListItem(CreateUserAccess().GetUsersFriendlyNameByKey(oData.Creator.Value),
                                            oData.Creator.Value);
                SystemFieldCreator.Items.Add(li);
                SelectDropDownItem(oData.Creator.Value, SystemFieldCreator);
            }

            if (!SelectDropDownItem(oData.RequestedBy.Value, SystemFieldRequestedBy))
            {
                ListItem li = new ListItem(CreateUserAccess().GetUsersFriendlyNameByKey(oData.RequestedBy.Value),
                                            oData.RequestedBy.Value);
                SystemFieldRequestedBy.Items.Add(li);
                SelectDropDownItem(oData.RequestedBy.Value, SystemFieldRequestedBy);
            }

            if (isEmailType)
            {
                // ItemFlag1 is mapped to "1" or "0" to match the values used by
                // BindEmailTypeDropDown.
                string val = (oData.ItemFlag1.Value == true) ? "1" : "0";
                bool isDefault = oData.Default.Value == 1;

                if (!SelectDropDownItem(val, this.SystemFieldCategoryBy))
                {
                    SystemFieldFullAccess.SelectedValue = val;
                }

                // The e-mail type description is read separately by item key; it is not part of
                // the item loaded from the session snapshot.
                string strDescription = oUdfHandler.GetUdfSetupTableItemDescription(NodeKey);
                SystemFieldDescriptionText.Text = strDescription;
                SystemFieldDefaultEmailTypeCheck.Checked = isDefault;
            }

            // When the owner is missing from the list, the raw stored value is added. It is
            // replaced by the user's display name and key only when the user can still be found,
            // so a deleted owner still appears selected.
            if (!SelectDropDownItem(oData.Owner.Value, SystemFieldFullAccess))
            {
                ListItem itm = new ListItem(oData.Owner.Value);

                //check for the possible deleted item
                User oldItem = CreateUserAccess().GetUser(oData.Owner.Value);
                if (oldItem != null)
                {
                    itm.Text = oldItem.DisplayName;
                    itm.Value = oldItem.Key;
                }
                SystemFieldFullAccess.Items.Add(itm);

                SystemFieldFullAccess.SelectedValue = oData.Owner.Value;
            }
        }

        SystemFieldEmailType.Visible = isEmailType;
        SystemFieldProductsServicesPanel.Visible = isCSCaseProduct;
        if (isCSCaseProduct)
        {
            // Categories are listed in display-name order, and the ones already linked to the
            // product are pre-checked.
            UdfSetupTableItemList SortedCategories = SortUdfSetupTableItemListByDisplayName(ProductCategorySetup.Items);

            ArrayList dependentCategories = PrepareDependencies(oUdfHandler, oCSProductSetup, oData, ProductCategorySetup.Key);

            FillProductCategories(dependentCategories, SortedCategories);
            //Label:"Hidden from ...:"
            SystemFieldFullAccessLabel.Text = new UdfSetup().Owner.FieldName + ":";
        }

        MainSystemFieldsPanel.Visible = false;
        SystemFieldPanel.Visible = true;
        // The node is deselected because TreeView raises SelectedNodeChanged only on a change.
        // Without this, clicking the same node again would not reopen the form.
        SystemFieldsTreeView.SelectedNode.Selected = false;
    }

    /// <summary>
    /// Returns the category keys linked to the product item. A new product (null item) or a product
    /// with no links gives an empty list.
    /// </summary>
    private ArrayList PrepareDependencies(UdfAccess udfAccess, UdfSetup productSetup, UdfSetupTableItem productItem, string categoriesKey)
    {
        var table = udfAccess.GetDependencies(productSetup.Key, categoriesKey);
        ArrayList result = new ArrayList();

        if (productItem != null
            && table.ContainsKey(productItem.Key))
        {
            result = (ArrayList)table[productItem.Key];
        }

        return result;
    }

    /// <summary>
    /// Builds one raw check box per category. Checked categories are also added to
    /// ProductCategoryList and to the hidden key list, which the client script updateCheckedList
    /// keeps in sync through the element ids stored as table attributes.
    /// </summary>
    private void FillProductCategories(ArrayList depCats, UdfSetupTableItemList SortedCategories)
    {
        StringBuilder keyList = new StringBuilder();

        foreach (UdfSetupTableItem Item in SortedCategories)
        {
            bool isChecked = false;
            string itemName = Server.HtmlEncode(Item.Name.Value);
            string itemKey = Item.Key;

            foreach (object s in depCats)
            {
                if ((string)s == Item.Key)
                {
                    isChecked = true;
                    break;
                }
            }

            TableRow categoryRow = new TableRow();
            TableCell categoryFlag = new TableCell();

            categoryFlag.Text = string.Format("<INPUT height=\"20px\" onclick=\"updateCheckedList(this)\"type=CheckBox Text=\"{0}\" value=\"{1}\" {2}>{0}", itemName, itemKey, (isChecked) ? "CHECKED" : "");

            categoryRow.Cells.Add(categoryFlag);
            //Add the row to the table 
            ProductCategoryTable.Rows.Add(categoryRow);

            if (isChecked)
            {
                // The name was encoded for the raw HTML above, so it is decoded again here because
                // the ListItem text gets encoded when it is rendered.
                ProductCategoryList.Items.Add(new ListItem(HttpUtility.HtmlDecode(itemName), itemKey));
                // Every key is followed by a comma, for example two linked categories k1 and k2
                // give "k1,k2,". An empty string means no links.
                keyList.AppendFormat("{0},", itemKey);
            }
        }

        ProductCategoryTable.Attributes.Add("selectionListId", ProductCategoryList.ClientID);
        ProductCategoryTable.Attributes.Add("keyListId", ProductCategoryKeyList.ClientID);

        ProductCategoryKeyList.Value = keyList.ToString();
    }

    private void BindFullAccess(System.Web.UI.WebControls.DropDownList oOwnerDropdown)
    {
        UdfSetupTableItem oItem = new UdfSetupTableItem();
        //Bind the Owner and the Read Access Drop downs
        OptionList OwnerList = GrabCachedList("cl_OwnerList", oItem.Owner);
        BindDropDown(oOwnerDropdown, OwnerList, string.Empty);
    }

    private void BindCreatorAndRequestor(System.Web.UI.WebControls.DropDownList oCreatorDropdown, System.Web.UI.WebControls.DropDownList oRequestorDropdown)
    {
        UdfSetupTableItem oItem = new UdfSetupTableItem();
        //Bind the Owner and the Read Access Drop downs
        OptionList OwnerList = GrabCachedList("cl_CreatorList", oItem.Creator);
        // A new item's creator and requester default to the current user when that user is in the
        // list.
        BindDropDown(oCreatorDropdown, OwnerList, CurrentUser.Key);
        //The Request List is the same as the creator's
        OptionList RequestList = GrabCachedList("cl_RequestorList", oItem.RequestedBy);
        BindDropDown(oRequestorDropdown, RequestList, CurrentUser.Key);
    }

    private void BindEmailTypeDropDown()
    {
        SystemFieldCategoryBy.Items.Clear();
        // "1" and "0" are the same strings that the form selection derives from ItemFlag1.
        SystemFieldCategoryBy.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_PREF_EMAILTYPE_CATEGORY_EMAIL_REQUIRED"), "1"));
        SystemFieldCategoryBy.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_PREF_EMAILTYPE_CATEGORY_EMAIL_NOT_REQUIRED"), "0"));
    }

    private void BindOwnerReadAccessAndRequestor(System.Web.UI.WebControls.DropDownList oOwnerDropdown, System.Web.UI.WebControls.DropDownList oReadAccessDropdown, System.Web.UI.WebControls.DropDownList oRequestorDropdown)
    {
        KeyFieldDefinitionList oItem = new KeyFieldDefinitionList();
        //Bind the Owner and the Read Access Drop downs
        OptionList OwnerList = GrabCachedList("cl_OwnerList", oItem.Owner);
        BindDropDown(oOwnerDropdown, OwnerList, CurrentUser.Key);
        //Read access
        OptionList ReadAccess = GrabCachedList("cl_ReadAccessList", oItem.ReadAccess);
        BindDropDown(oReadAccessDropdown, ReadAccess, CurrentUser.Key);
        //Also Bind the Requestor's dropdown
        OptionList RequestList = GrabCachedList("cl_RequestorList", oItem.RequestedBy);
        BindDropDown(oRequestorDropdown, RequestList, CurrentUser.Key);
    }

    /// <summary>
    /// Looks up the root and, when a key is given, the item in the session snapshot. Both outputs
    /// stay null when the code is not found. oResultTableItem also stays null when the key is empty
    /// or matches no item. The search stops at the first root with that code.
    /// </summary>
    private void FindSystemFieldPreference(string NodeCode, string NodeKey, out RootNodeMirror oResultRootNode, out UdfSetupTableItem oResultTableItem)
    {
        //First grab the root nodes from the session var
        ArrayList RootNodeList = (ArrayList)Session[SystemFieldsSessionVarID];

        //Init the results
        oResultRootNode = null;
        oResultTableItem = null;

        //Loop through the root list and find the specific node we are looking for
        foreach (RootNodeMirror oNode in RootNodeList)
        {
            //Parse the value into its components
            string[] NodeValueSet = oNode.Node.Value.Split(',');

            //Check if the code matches
            if (NodeValueSet[0] == NodeCode)
            {
                //If we are reqesting the root then return def
                oResultRootNode = oNode;

                //Check if we are plannig through the Root or a member
                if (NodeKey == string.Empty)
                {
                    //We just found the root node 
                    //Do nothing because it was assiend ablove already
                }
                //We are looking for a member in the list
                else
                {
                    //Loop through each item in the list and compare thier keys 
                    //with the key we are looking for
                    foreach (UdfSetupTableItem item in (UdfSetupTableItemList)oNode.MemberList)
                    {
                        //Check if this is the item we are looking for..
                        if (item.Key == NodeKey)
                        {
                            //then return the item ..
                            oResultTableItem = item;
                            //Exit the function which will exit the loops as well.
                            return;
                        }
                    }
                }

                //If we ever get here then we havent found anything..

                return;
            }
        }
    }
    #region Delete Tree Functions
    private void ClearSysNoItemSelectedMessage(ButtonLocation location)
    {
        if ((location == ButtonLocation.Top) || (location == ButtonLocation.Both))
        {
            DeleteSysFieldNoItemSelected.Visible = false;
        }
        if ((location == ButtonLocation.Bottom) || (location == ButtonLocation.Both))
        {
            DeleteSysFieldNoItemSelected2.Visible = false;
        }
    }

    /// <summary>
    /// The "no item selected" message is shown by default and hidden only when checked nodes exist.
    /// Pressing delete with nothing checked therefore leaves it visible.
    /// </summary>
    protected void DeleteSysFieldButton_OnClick(object sender, EventArgs e)
    {
        //Set default of error message to be shown. This removes error haziness on consequetive delete trys.
        DeleteSysFieldNoItemSelected.Visible = true;
        //Clear possible error message from Bottom Delete Button
        ClearSysNoItemSelectedMessage(ButtonLocation.Bottom);

        //We are interested in only the checked nodes
        if (SystemFieldsTreeView.CheckedNodes.Count > 0)
        {
            // The checked nodes are stored before confirmation because the tree is disabled while
            // the user decides. The other delete button is disabled so that only one confirmation
            // is open at a time.
            SystemFieldsTreeView.CollapseAll();
            StoreCheckedNodes(SystemFieldsTreeView);
            //Dissable the Second set of delete buttons
            DeleteSysFieldButton2.Enabled = false;
            //The top button was selected so confirm on top instead..
            DeleteSysFieldMultiView.SetActiveView(DeleteSysFieldConfirmView);
            //Allow no tree selection while confirming
            SystemFieldsTreeView.Enabled = false;
            //Safety..Clear possible error messages from both delete buttons
            ClearSysNoItemSelectedMessage(ButtonLocation.Both);
        }
    }

    protected void DeleteSysFieldButton2_OnClick(object sender, EventArgs e)
    {
        //Set default of error message to be shown. This removes error haziness on consequetive delete trys.
        DeleteSysFieldNoItemSelected2.Visible = true;
        //Clear possible errors from Top Delete Button
        ClearSysNoItemSelectedMessage(ButtonLocation.Top);

        //We are interested in only the checked nodes
        if (SystemFieldsTreeView.CheckedNodes.Count > 0)
        {
            SystemFieldsTreeView.CollapseAll();
            StoreCheckedNodes(SystemFieldsTreeView);
            //Dissable the First set of delete buttons
            DeleteSysFieldButton.Enabled = false;
            //The bottom button was selected so confirm on bottom instead..
            DeleteSysFieldMultiView2.SetActiveView(DeleteSysFieldConfirmView2);

            //Allow no tree selection while confirming
            SystemFieldsTreeView.Enabled = false;
            ClearSysNoItemSelectedMessage(ButtonLocation.Both);
        }
    }

    protected void DeleteSysFieldYesButton_OnClick(object sender, EventArgs e)
    {
        //Get a mirrored list is easier to go through
        ArrayList MirroredRootNodeList = (ArrayList)Session[SystemFieldsSessionVarID];

        // Deletes the stored checked items and repopulates the affected branches through
        // PopulateUDFTreeBranch, which keeps them at their previous positions.
        DeleteTreeItems(MirroredRootNodeList, SystemFieldsTreeView, new PopulateTreeBranchMethod(PopulateUDFTreeBranch));

        //Reset to the default case
        DeleteSysFieldMultiView.SetActiveView(DeleteSysFieldView);
        DeleteSysFieldMultiView2.SetActiveView(DeleteSysFieldView2);
        DeleteSysFieldButton.Enabled = true;
        DeleteSysFieldButton2.Enabled = true;
        SystemFieldsTreeView.Enabled = true;
        ClearSysNoItemSelectedMessage(ButtonLocation.Both);

    }

    protected void DeleteSysFieldNoButton_OnClick(object sender, EventArgs e)
    {
        //Reset to the default case
        DeleteSysFieldMultiView.SetActiveView(DeleteSysFieldView);
        DeleteSysFieldMultiView2.SetActiveView(DeleteSysFieldView2);
        //Allow Tree selection after delete process is cancelled
        SystemFieldsTreeView.Enabled = true;
        //Enable both sets of delete buttons
        DeleteSysFieldButton.Enabled = true;
        DeleteSysFieldButton2.Enabled = true;

        //Clear off no item selected error when process is cancelled
        ClearSysNoItemSelectedMessage(ButtonLocation.Both);
    }
    #endregion

    // is default email type had been set , need remove previous default.
    protected void init_defaultValue(UdfAccess udfAccess, string NodeCode ,String key)
    {
          UdfSetupTable oEmailSetup = (UdfSetupTable)udfAccess.ReadEmailTypeUdfSetup();
          foreach (UdfSetupTableItem Item in oEmailSetup.Items)
          {
              if (Item.Default.Value == 1 && Item.Key.ToString()!=key)
              {
                  RootNodeMirror oNode;
                  UdfSetupTableItem oData;
                  FindSystemFieldPreference(NodeCode, Item.Key,out oNode,out oData);
                  oData.Default.Value = 0;
                  udfAccess.UdfSetupTableItemUpdate(NodeCode, ref oData);
              }
           }
     }
}
}
