/*
 * Builds the preferences content page: on the first request it picks a preferences section from
 * ContentID and loads it only when the session grants that section. Any other ContentID gets a
 * navigation table of links read from the content XML. The address book part shows a category tree
 * whose roots are copied into Session by PopulateAbPreferencesTree. Selecting a node, duplicate
 * checking, submitting and deleting all read that Session copy, so the tree must be populated
 * first and rebuilt after every change. The node being edited travels between postbacks as a code
 * and key pair in ViewState.
 */
using System;
using RenvaZa.Content.Controls;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Valraria.Data;
using Valraria.Portal.Shared;
using RenvaZa;
using UserAccess = Valraria.Data.UserAccess;
using Valraria.Web.UI.Webcontrols;

namespace RenvaZa {
public partial class Content_Preferences : MaxAdminContentPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // The resource manager is cached first because every interface string below, and
        // ADD_NEW_VALUE_LINK, is read through m_StrResMgr.
        m_StrResMgr = StrResMgr;
        // This HTML is the text of the first child under each tree root. Selecting it sends a
        // value with no key, which opens the form in add mode.
        ADD_NEW_VALUE_LINK = "<span class=NewItemLink>&lt;&lt; " + m_StrResMgr.GetString("GEN_TXT_ADD_NEW_VALUE") + "... &gt;&gt;</span>";

        // Publishes the hidden field's client id to scripts as a global variable. It is registered
        // on every request, postbacks included, since registered script blocks are emitted only
        // for the request that registers them.
        ClientScript.RegisterClientScriptBlock(GetType(), "registerCurrentSelectedTreeNodeValuePath", "var CurrentSelectedTreeNodeValuePath=\"" + CurrentSelectedTreeNodeValuePath.ClientID + "\";", true);
        ClientScript.RegisterClientScriptInclude("__jquery-ui-1.10.4.custom.min", "../js/jQuery/jquery-ui-1.10.4.custom.min.js");
        ClientScript.RegisterClientScriptInclude("__jquery.ui.sortable", "../js/jQuery/ui.sortable.min.js");
        ClientScript.RegisterClientScriptInclude("__MultiSelectDrag", "../js/MultiSelectDrag.js");
        ClientScript.RegisterClientScriptInclude("__MaxShowModalDIalog", "../js/MaxShowModalDIalog.js");

        interfaceStringMsgEmptyAttempt = m_StrResMgr.GetString("MSG_MAX_APPTEMP_EMPTY");
        interfaceStringMsgEmptyDuration = m_StrResMgr.GetString("MSG_MAX_DURATION_EMPTY");
        appPath = Redirection.ApplicationPath(Request);

        CurrentKeyFieldList = new HiddenField();

        // Sections are loaded only on the first request; postbacks rely on view state and the
        // event handlers below.
        if (!IsPostBack)
        {
            SetInterfaceStrings();

            // Matching is case-insensitive, so "ab" and "AB" both reach the address book case.
            // When a permission check fails, the section stays empty and there is no fallback to
            // the navigation table. Unlisted ids, "PREF" included, build the navigation.
            switch (ContentID.ToUpperInvariant())
            {
                case "AB":
                    if (SessionVars.ShowPreferences_AddressBook(Session))
                    {
                        InitPageTabs();
                        LoadABCategories();
                    }
                    break;

                case "OPPS":
                    if (SessionVars.ShowPreferences_Opportunities(Session))
                        LoadOpportunityPreferences();
                    break;

                case "CAMPS":
                    if (SessionVars.ShowPreferences_Camapigns(Session))
                        LoadCampaignPreferences();
                    break;

                case "CASES":
                    if (SessionVars.ShowPreferences_CustomerService(Session))
                        LoadCSPreferences();
                    break;

                case "KEYFIELDS":
                    if (SessionVars.ShowPreferences_KeyFields(Session))
                    {
                        // A return from the key field editor carries FromEditKeyfield=true, kfKey
                        // and type in the query string. A missing or non-numeric type makes
                        // Int32.Parse throw.
                        if (Request.QueryString["FromEditKeyfield"] != null && Request.QueryString["FromEditKeyfield"].ToLower() == "true")
                        {
                            selectedKeyFieldKey = Request.QueryString["kfKey"];
                            selectedKeyFieldType = Int32.Parse(Request.QueryString["type"]);

                            // The edit page for the returning key field opens only when
                            // selectedKeyFieldListIndex is zero or more after loading.
                            LoadKeyFields(false);
                            if (selectedKeyFieldListIndex >= 0)
                                ShowKeyFieldEditPage(selectedKeyFieldListIndex);
                        }
                        else
                            LoadKeyFields(false);
                    }
                    break;

                case "SYSTEMFIELDS":
                    if (SessionVars.ShowPreferences_SystemFields(Session))
                        LoadSystemFields();
                    break;

                case "LOCRES":
                    if (SessionVars.ShowPreferences_LocationResources(Session))
                        LoadLocationsAndResources();
                    break;

                case "EMAIL":
                    if (SessionVars.ShowPreferences_SystemOptions(Session))
                        LoadEmailServerSettings();
                    break;
                case "USERGROUPOPTIONS":
                    if (SessionVars.ShowPreferences_SystemOptions(Session))
                        LoadSystemOptions();
                    break;
                // Mandatory fields live on a separate page. Response.Redirect(string) ends the
                // current response, so nothing after it runs for this request.
                case "MANFIELDS":
                    if (SessionVars.ShowPreferences_MandatoryFields(Session))
                    {
                        Response.Redirect(Redirection.ApplicationPath(Request) + "/Content/Pref_ManFields.aspx");
                    }
                    break;

                case "AUDITING":
                    if (SessionVars.ShowPreferences_Auditing(Session))
                        LoadAuditing();
                    break;

                case "SECURITY":
                    if (SessionVars.ShowPreferences_Security(Session))
                        LoadSecurity();
                    break;

                default:
                    LoadPreferencesNavigation();
                    break;
            }
        }

        // Read on every request, postbacks included, unlike the section loading above.
        udfModifyRight = CurrentUser.Rights.SetupUdfModify.Value;

        // The title resource key comes from ContentID, so "locres" uses GEN_PREF_LOCRES; only
        // "PREF" uses GEN_PREF_TITLE.
        if (ContentID.ToUpperInvariant() == "PREF")
            ((LeftPanelMenu)Master).SetTitle(m_StrResMgr.GetString("GEN_PREF_TITLE"));
        else
            ((LeftPanelMenu)Master).SetTitle(m_StrResMgr.GetString("GEN_PREF_" + ContentID.ToUpperInvariant()));

        //this must be after load postdata event, the event handler registered in js will fail
        if (!IsPostBack && Request.QueryString["FromEditKeyfield"] != null && Request.QueryString["FromEditKeyfield"].ToLower() == "true")
        {
            // Replays a click on the "Layout" menu item by calling the handler directly with a
            // synthetic item. The startup script then switches the tab on the client.
            MenuEventArgs x = new MenuEventArgs(new MenuItem { Value = "Layout" });
            keyFieldsMenu_MenuItemClick(this, x);
            Page.ClientScript.RegisterStartupScript(GetType(), "__m_SwithTab", "PerformSwithTabFromCustomKeyField();", true);
        }
    }

    protected override void OnPreRender(EventArgs e)
    {
        // The section image is set only when the master page supplies a non-empty URL; ResolveUrl
        // turns "~/" paths into application-relative paths.
        if (((LeftPanelMenu)Master).ContentImageUrl != string.Empty && ((LeftPanelMenu)Master).ContentImageUrl != null)
        {
            SectionImage.ImageUrl = ResolveUrl(((LeftPanelMenu)Master).ContentImageUrl);
        }
        base.OnPreRender(e);
    }

    private void LoadPreferencesNavigation()
    {
        // Each subsection element under the PREF content node that survives the edition and
        // permission filters becomes one table row.
        var content = RenvaZa.General.GetContentNode(this, "PREF");
        var contentSubs = content["subsections"].ChildNodes;

        foreach (System.Xml.XmlNode section in contentSubs)
        {
            string id = section.Attributes["id"].Value;

            // Team edition drops campaigns and cases before any permission is checked.
            if (Editions.IsTeamEdtion())
            {
                if (id == "camps" || id == "cases")
                {
                    continue;
                }
            }

            // These are the same permission checks as the Page_Load switch, so a link is shown
            // only for a section that would load. The email and usergroupoptions links share the
            // SystemOptions permission.
            if ((id == "ab" && !SessionVars.ShowPreferences_AddressBook(Session)) ||
                (id == "opps" && !SessionVars.ShowPreferences_Opportunities(Session)) ||
                (id == "camps" && !SessionVars.ShowPreferences_Camapigns(Session)) ||
                (id == "cases" && !SessionVars.ShowPreferences_CustomerService(Session)) ||
                (id == "keyfields" && !SessionVars.ShowPreferences_KeyFields(Session)) ||
                (id == "systemfields" && !SessionVars.ShowPreferences_SystemFields(Session)) ||
                (id == "manfields" && !SessionVars.ShowPreferences_MandatoryFields(Session)) ||
                (id == "locres" && !SessionVars.ShowPreferences_LocationResources(Session)) ||
                (id == "email" && !SessionVars.ShowPreferences_SystemOptions(Session)) ||
                (id == "usergroupoptions" && !SessionVars.ShowPreferences_SystemOptions(Session)) ||
                (id == "auditing" && !SessionVars.ShowPreferences_Auditing(Session)) ||
                (id == "security" && !SessionVars.ShowPreferences_Security(Session)))
                continue;

            // The link text key is derived from the id, so "keyfields" reads
            // GEN_SHORTCUT_KEYFIELDS.
            string celltext = m_StrResMgr.GetString("GEN_SHORTCUT_" + section.Attributes["id"].Value.ToUpperInvariant());
            // Stays empty when the subsection has no image element.
            string imageurl = string.Empty;
            if (section["image"] != null)
                imageurl = section["image"].InnerText;
            // The image link and the text link share this URL, so either one opens the section.
            string linkurl = General.FormCIDUrl(content, id);

            TableRow linkrow = new TableRow();
            TableCell imagecell = new TableCell();
            HyperLink imagelink = new HyperLink();
            imagelink.ImageUrl = ResolveUrl(imageurl);
            imagelink.CssClass = "homePageLinkImage";
            imagelink.NavigateUrl = linkurl;
            imagecell.Controls.Add(imagelink);

            linkrow.Cells.Add(imagecell);
            TableCell linkcell = new TableCell();
            HyperLink link = new HyperLink();
            link.Text = celltext;
            link.NavigateUrl = linkurl;
            link.CssClass = "homePageLinkText";
            linkcell.Controls.Add(link);

            linkrow.Cells.Add(linkcell);

            HomePageTable.Rows.Add(linkrow);
        }
    }

    #region AddressBook Methods
    /// <summary>
    /// These tab ids must match the strings compared in pgtAddrPrefs_TabClicked.
    /// </summary>
    private void InitPageTabs()
    {
        pgtAddrPrefs.Tabs.Add("Categories", m_StrResMgr.GetString("GEN_PREF_FOR_AB_TAB_CATEGORY"));
        pgtAddrPrefs.Tabs.Add("DupChecking", m_StrResMgr.GetString("GEN_PREF_FOR_AB_TAB_DUPCHK"));
        pgtAddrPrefs.Tabs.Add("LastContact", m_StrResMgr.GetString("GEN_PREF_FOR_AB_TAB_LAST_CONTACT"));
    }

    /// <summary>
    /// Each tab switches the multiview and the subtitle together; an unmatched id leaves both
    /// unchanged.
    /// </summary>
    protected void pgtAddrPrefs_TabClicked(object sender, Controls_PageTabs.Tab e)
    {
        if (e.Id == "Categories")
        {
            mtvAddrBookPrefs.SetActiveView(vueAddrBookCategories);
            SectionSubTitle.Text = m_StrResMgr.GetString("GEN_PREF_FOR_AB");
        }
        else if (e.Id == "DupChecking")
        {
            mtvAddrBookPrefs.SetActiveView(vueAddrBookDupCheck);
            SectionSubTitle.Text = m_StrResMgr.GetString("GEN_PREF_FOR_AB_DUPCHK");
        }
        else if (e.Id == "LastContact")
        {
            mtvAddrBookPrefs.SetActiveView(vueAddrBookLastContact);
            SectionSubTitle.Text = m_StrResMgr.GetString("GEN_PREF_FOR_AB_LASTCONTACT");
        }
    }

    /// <summary>
    /// Swaps the view and edit containers and puts the duplicate-check control into modify mode.
    /// </summary>
    protected void btnAbDupChkModify_Click(object sender, EventArgs e)
    {
        divAbViewMode.Visible = false;
        divAbEditMode.Visible = true;
        ctlAbDupCheck.Mode = PageState.Modify;
    }

    protected void btnAbDupChkSave_Click(object sender, EventArgs e)
    {
        // After a successful save the cancel handler is reused to return to view mode and reload.
        // On failure the page stays in edit mode with the user's input.
        if (ctlAbDupCheck.SaveSettings())
        {
            btnAbDupChkCancel_Click(sender, e);
        }
    }

    protected void btnAbDupChkCancel_Click(object sender, EventArgs e)
    {
        ctlAbDupCheck.Mode = PageState.View;
        // Reloading the settings discards any unsaved edits in the control.
        ctlAbDupCheck.LoadSettings();

        divAbViewMode.Visible = true;
        divAbEditMode.Visible = false;
    }

    protected void btnAbLastContactModify_Click(object sender, EventArgs e)
    {
        divAbLastContactViewMode.Visible = false;
        divAbLastContactEditMode.Visible = true;
        ctlAbLastContact.Mode = PageState.Modify;
    }

    /// <summary>
    /// Mirrors the duplicate-check save: the page leaves edit mode only when SaveSettings returns
    /// true.
    /// </summary>
    protected void btnAbLastContactSave_Click(object sender, EventArgs e)
    {
        if (ctlAbLastContact.SaveSettings())
        {
            btnAbLastContactCancel_Click(sender, e);
        }
    }

    protected void btnAbLastContactCancel_Click(object sender, EventArgs e)
    {
        ctlAbLastContact.Mode = PageState.View;
        ctlAbLastContact.LoadSettings();

        divAbLastContactViewMode.Visible = true;
        divAbLastContactEditMode.Visible = false;
    }

    /// <summary>
    /// Entry point for the AB section. It activates the view, styles the tree, sets the button
    /// texts and then builds the tree.
    /// </summary>
    private void LoadABCategories()
    {
        PreferencesMultiView.SetActiveView(AddressBookView);
        SectionSubTitle.Text = m_StrResMgr.GetString("GEN_PREF_FOR_AB");
        ABCategoriesTreeView.RootNodeStyle.CssClass = "rootnode";
        ABCategoriesTreeView.ParentNodeStyle.CssClass = "rootnode";
        ABCategoriesTreeView.NodeStyle.CssClass = "itemnode";

        lblAbDupCheck.InnerText = m_StrResMgr.GetString("GEN_PREF_FOR_AB_DUPCHK_TITLE", false);
        btnAbDupChkCancel.Text = m_StrResMgr.GetString("GEN_BTN_CANCEL");
        btnAbDupChkSave.Text = m_StrResMgr.GetString("GEN_BTN_SAVE");
        btnAbDupChkModify.Text = m_StrResMgr.GetString("GEN_BTN_MODIFY");
        lblAbLastContact.InnerText = m_StrResMgr.GetString("GEN_PREF_FOR_AB_LAST_CONTACT_TITLE", false);
        btnAbLastContactCancel.Text = m_StrResMgr.GetString("GEN_BTN_CANCEL");
        btnAbLastContactSave.Text = m_StrResMgr.GetString("GEN_BTN_SAVE");
        // The last-contact modify button uses GEN_PREF_BTN_MODIFY_OPS, while the duplicate-check
        // button uses GEN_BTN_MODIFY.
        btnAbLastContactModify.Text = m_StrResMgr.GetString("GEN_PREF_BTN_MODIFY_OPS");

        PopulateAbPreferencesTree();
    }

    /// <summary>
    /// Populate the Address Book tree with the categories. Categories are grouped by user defined or system defined fields.
    /// </summary>
    private void PopulateAbPreferencesTree()
    {
        // All address book categories are read as one table and placed under a single root node.
        UdfSetupTable abCategories = (UdfSetupTable)CreateUdfAccess().ReadAbEntryCategoryUdfSetup();

        ArrayList rootNodes = new ArrayList();
        rootNodes.Clear();
        // The root's node value becomes the NodeCode that later selects the root and is passed to
        // insert and update.
        RootNode root = new RootNode(abCategories);

        root.Node.Text = m_StrResMgr.GetString("GEN_PREF_VAL_FOR_CATEGORY");
        rootNodes.Add(root);

        // Existing nodes are cleared so that rebuilding after a save or delete does not duplicate
        // roots.
        ABCategoriesTreeView.Nodes.Clear();

        foreach (RootNode rootNode in rootNodes)
        {
            ABCategoriesTreeView.Nodes.Add(rootNode.Node);
            PopulateABCategoriesTreeBranch(rootNode);
            rootNode.Node.Expanded = true;
        }
        // The mirror in Session is what the select, duplicate-check, delete and submit handlers
        // read, so it is replaced on every rebuild.
        Session[ABCategoriesSessionVarID] = MirrorRootNodes(rootNodes);
    }

    /// <summary>
    /// Puts each item into exactly one of two lists by IsSystemField. It then adds two roots that
    /// share the source table, titled "System" and "User".
    /// </summary>
    private static void SeparateAbCategories(UdfSetupTable oAbCategories, ArrayList oRootNodes)
    {
        UdfSetupTable systemFields = new UdfSetupTable();
        systemFields.Name.Value = "System";
        UdfSetupTable userFields = new UdfSetupTable();
        userFields.Name.Value = "User";

        foreach (UdfSetupTableItem item in oAbCategories.Items)
        {
            if (item.IsSystemField.Value)
                systemFields.Items.Add(item);
            else
                userFields.Items.Add(item);
        }

        RootNode root = new RootNode(oAbCategories);
        root.MemberList = systemFields.Items;
        oRootNodes.Add(root);
        root.Node.Text = "System";

        root = new RootNode(oAbCategories);
        root.MemberList = userFields.Items;
        oRootNodes.Add(root);
        root.Node.Text = "User";
    }

    /// <summary>
    /// Returns one entry per requested type id, in the same order, all looked up in a single full
    /// list read once. Repeated ids give repeated entries.
    /// </summary>
    private UdfDefinitionList ReadSystemFields(int[] SysFieldTypeIDs)
    {
        UdfDefinitionList ret = new UdfDefinitionList();
        DetailFieldAccess oDetailAccess = CreateDetailFieldAccess();
        UdfDefinitionList fullList = ReadFullUdfList(oDetailAccess);

        foreach (int sysTypeId in SysFieldTypeIDs)
            ret.Add(ReadSystemField(sysTypeId, fullList));

        return ret;
    }

    private void PopulateABCategoriesTreeBranch(RootNode node)
    {
        // The add link's value is the bare root value, so splitting it on commas gives one part
        // and an empty key, which means add mode.
        TreeNode newCategoryNode = new TreeNode(ADD_NEW_VALUE_LINK, node.Node.Value);
        node.Node.ChildNodes.Add(newCategoryNode);

        foreach (UdfSetupTableItem tableItem in SortUdfSetupTableItemList((UdfSetupTableItemList)node.MemberList))
        {
            TreeNode categoryNode = new TreeNode();
            tableItem.Name.Value = tableItem.Name.Value;
            categoryNode.Text = MakeAbCategoryTableNode(tableItem);
            // System items get no checkbox, so they can never be checked for deletion.
            categoryNode.ShowCheckBox = !tableItem.IsSystemField.Value;
            // The value is "code,key", so a root valued C and an item keyed K give "C,K". The
            // select handler uses only the first two comma-separated parts.
            categoryNode.Value = node.Node.Value + "," + tableItem.Key;
            // The tooltip is HTML-encoded because the node text is raw markup.
            categoryNode.ToolTip = Server.HtmlEncode(tableItem.Name.Value);
            categoryNode.SelectAction = TreeNodeSelectAction.Select;

            node.Node.ChildNodes.Add(categoryNode);
        }
    }

    /// <summary>
    /// User categories render as plain underlined text. System categories are indented 23px and
    /// carry an onclick confirm: accepting forwards the click to the parent element, and declining
    /// returns false. Names are always HTML-encoded.
    /// </summary>
    private static string MakeAbCategoryTableNode(UdfSetupTableItem oMember)
    {
        if (!oMember.IsSystemField.Value)
        {
            return "<span style='text-decoration:underline;'>" + HttpUtility.HtmlEncode(oMember.Name.Value) + "</span>";
        }

        string s = string.Format("<span style='padding-left:{0}px;text-decoration:underline;'{1}>",
            23,
            (oMember.IsSystemField.Value ? " onclick='" + string.Format("if(confirm(\"{0}\")) ", "Valraria uses this system value for various functions including reporting and searching. Modifying the system value is allowed, however, for your reference purposes, the value should remain consistent with the original meaning.") + "parentNode.click(); else return false;'" : "")
            );

        return s + HttpUtility.HtmlEncode(oMember.Name.Value) + "</span>";
    }

    public void ABCategoriesTreeView_SelectedNodeChanged(object sender, EventArgs e)
    {
        // IF SESSION IS GONE, THEN ERROR
        if (Session[ABCategoriesSessionVarID] == null)
            throw new SessionExpiredException();

        string[] parts = ABCategoriesTreeView.SelectedNode.Value.Split(',');

        string NodeCode = parts[0];
        string NodeKey = string.Empty;
        if (parts.Length > 1) NodeKey = parts[1];

        // set up panel
        ABCategoryPanel.DefaultButton = ABCategorySubmitButton.ID;

        // hide tree, show modify panel.
        MainAddressBookPanel.Visible = false;

        // Clearing the selection lets the same node raise SelectedNodeChanged again on the next
        // click.
        ABCategoriesTreeView.SelectedNode.Selected = false; // so that we can select the same option twice in a row
        ABCategoryPanel.Visible = true;

        // Code and key are kept in ViewState so the submit postback can find the same item.
        this.ViewState["CurrentCode"] = NodeCode;
        this.ViewState["CurrentKey"] = NodeKey;

        BindCreatorAndRequestor(ABCategoryCreator, ABCategoryRequestedBy);
        // Creator is shown but cannot be edited; submit never writes it back.
        ABCategoryCreator.Enabled = false;

        // get category preference
        RootNodeMirror rootNodeMirror;
        UdfSetupTableItem tableItem;

        // tableItem stays null for the add link, or when the key is not in the mirror; the form
        // then opens blank.
        FindABPreference(NodeCode, NodeKey, out rootNodeMirror, out tableItem);

        // show text
        ABCategoryFormLabel.Text = CreateFormHeaderText(NodeKey);

        // show preferences
        ABCategoryValue.Text = "";
        ABCategoryHidden.Checked = false;
        if (NodeKey == string.Empty)
        {
            SectionSubTitle.Text = m_StrResMgr.GetString("GEN_PREF_FOR_AB_ADD_CATEGORY");
        }
        else
        {
            SectionSubTitle.Text = m_StrResMgr.GetString("GEN_PREF_FOR_AB_MODIFY_CATEGORY");
        }

        //  load initial data
        if (tableItem != null)
        {
            ABCategoryValue.Text = tableItem.Name.Value;

            // When the stored user is not in the bound list, an item is added with the user's
            // friendly name and selected, so the saved value still shows.
            if (!SelectDropDownItem(tableItem.Creator.Value, ABCategoryCreator))
            {
                ListItem creator = new ListItem(
                    CreateUserAccess().GetUsersFriendlyNameByKey(tableItem.Creator.Value), tableItem.Creator.Value);

                ABCategoryCreator.Items.Add(creator);
                SelectDropDownItem(tableItem.Creator.Value, ABCategoryCreator);
            }

            if (!SelectDropDownItem(tableItem.RequestedBy.Value, ABCategoryRequestedBy))
            {
                ListItem requestedBy = new ListItem(
                    CreateUserAccess().GetUsersFriendlyNameByKey(tableItem.RequestedBy.Value), tableItem.RequestedBy.Value);

                ABCategoryRequestedBy.Items.Add(requestedBy);
                SelectDropDownItem(tableItem.RequestedBy.Value, ABCategoryRequestedBy);
            }

            ABCategoryHidden.Checked = tableItem.IsInactive.Value;
        }

        ScrManager.SetFocus(ABCategoryValue.ClientID);
    }

    /// <summary>
    /// Selects the item whose value equals sKey and returns false when none matches, leaving the
    /// current selection alone.
    /// </summary>
    private static bool SelectDropDownItem(string sKey, DropDownList oDropdown)
    {
        ListItem item = oDropdown.Items.FindByValue(sKey);
        if (item != null)
        {
            // Clearing first leaves exactly one selected item; a DropDownList with two selected
            // items throws when rendered.
            oDropdown.SelectedIndex = -1;	// Clear selection
            item.Selected = true;
            return true;
        }

        return false;
    }

    private string CreateFormHeaderText(string NodeKey)
    {
        return CreateFormHeaderText(NodeKey, string.Empty);
    }
    /// <summary>
    /// Empty ItemName gives GEN_PREF_ADD_ITEM for an empty key, otherwise GEN_PREF_MODFIY_ITEM.
    /// ItemName "Region" with key "5" gives the GEN_TXT_MODIFY text followed by " Region".
    /// </summary>
    private string CreateFormHeaderText(string NodeKey, string ItemName)
    {
        if (string.Empty == ItemName)
        {
            if (NodeKey == string.Empty)
                return m_StrResMgr.GetString("GEN_PREF_ADD_ITEM");
            else
                return m_StrResMgr.GetString("GEN_PREF_MODFIY_ITEM");
        }
        else
        {
            return string.Format("{0} {1}", (NodeKey == string.Empty ? m_StrResMgr.GetString("GEN_TXT_ADD") : m_StrResMgr.GetString("GEN_TXT_MODIFY")), ItemName);
        }

    }

    /// <summary>
    /// Finds an Address Book Preference by searching the treenode and table values
    /// </summary>
    /// <param name="NodeCode">Value of Root Node in the tree</param>
    /// <param name="NodeKey">Key of UdfTableItem</param>
    /// <param name="oResultRootNode">Root node returned from function</param>
    /// <param name="oResultTableItem">Target object returned from function</param>
    private void FindABPreference(string NodeCode, string NodeKey, out RootNodeMirror oResultRootNode, out UdfSetupTableItem oResultTableItem)
    {
        // Both outputs stay null when no root value matches. A matching root is returned even when
        // the key is empty or not found, which the add path relies on. The outer loop keeps going,
        // so a later root with the same value wins.
        oResultRootNode = null;
        oResultTableItem = null;
        foreach (RootNodeMirror oRootNode in ((ArrayList)Session[ABCategoriesSessionVarID]))
        {
            if (oRootNode.Node.Value == NodeCode)
            {
                oResultRootNode = oRootNode;
                if (NodeKey != string.Empty)
                {
                    foreach (UdfSetupTableItem oItem in oRootNode.MemberList)
                    {
                        if (oItem.Key == NodeKey)
                        {
                            oResultTableItem = oItem;
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Top hides the first message, Bottom the second and Both hides the two.
    /// </summary>
    private void ClearAbNoItemSelectedMessage(ButtonLocation location)
    {
        if (location == ButtonLocation.Both || location == ButtonLocation.Top)
            DeleteAbNoItemSelected.Visible = false;

        if (location == ButtonLocation.Both || location == ButtonLocation.Bottom)
            DeleteAbNoItemSelected2.Visible = false;
    }

    protected void DeleteAbCategoryButton_OnClick(object sender, EventArgs e)
    {
        // The top message shows and the bottom one hides; when any node is checked, both are
        // hidden again and the confirm view opens. The message therefore stays visible only when
        // nothing is checked.
        DeleteAbNoItemSelected.Visible = true;
        ClearAbNoItemSelectedMessage(ButtonLocation.Bottom);

        ABCategoriesTreeView.ExpandAll();
        if (ABCategoriesTreeView.CheckedNodes.Count > 0)
        {
            ClearAbNoItemSelectedMessage(ButtonLocation.Both);
            StoreCheckedNodes(ABCategoriesTreeView);
            DeleteABCategoryMultiView.SetActiveView(DeleteAbCategoryConfirmView);
            DeleteAbCategoryConfirmLabel.Text = m_StrResMgr.GetString("MSG_UDF_DEL_CONFIRM").Replace("&lt;br/&gt;", "<br />");
            // The tree and the other delete button are disabled while confirmation is pending; the
            // Yes and No handlers enable them again.
            ABCategoriesTreeView.Enabled = false;
            DeleteAbCategoryButton2.Enabled = false;
        }
    }

    protected void DeleteAbCategoryButton2_OnClick(object sender, EventArgs e)
    {
        // Same flow as the top delete button, with the roles of the top and bottom message and
        // confirm view swapped.
        DeleteAbNoItemSelected2.Visible = true;
        ClearAbNoItemSelectedMessage(ButtonLocation.Top);

        ABCategoriesTreeView.ExpandAll();
        if (ABCategoriesTreeView.CheckedNodes.Count > 0)
        {
            ClearAbNoItemSelectedMessage(ButtonLocation.Both);
            StoreCheckedNodes(ABCategoriesTreeView);
            DeleteABCategoryMultiView2.SetActiveView(DeleteAbCategoryConfirmView2);
            DeleteAbCategoryConfirmLabel2.Text = m_StrResMgr.GetString("MSG_UDF_DEL_CONFIRM").Replace("&lt;br/&gt;", "<br />");
            ABCategoriesTreeView.Enabled = false;
            DeleteAbCategoryButton.Enabled = false;
        }
    }

    protected void DeleteAbCategoryYesButton_OnClick(object sender, EventArgs e)
    {
        ArrayList roots = (ArrayList)Session[ABCategoriesSessionVarID];
        // Deletes through the roots from Session and the branch populator, then rebuilds the tree
        // and its Session mirror from the data source.
        DeleteTreeItems(roots, ABCategoriesTreeView, PopulateABCategoriesTreeBranch);
        PopulateAbPreferencesTree();

        DeleteABCategoryMultiView.SetActiveView(DeleteAbCategoryView);
        DeleteABCategoryMultiView2.SetActiveView(DeleteAbCategoryView2);
        ABCategoriesTreeView.Enabled = true;
        DeleteAbCategoryButton.Enabled = true;
        DeleteAbCategoryButton2.Enabled = true;
    }

    protected void DeleteAbCategoryNoButton_OnClick(object sender, EventArgs e)
    {
        // Closes both confirm views and enables the controls again without deleting anything.
        DeleteABCategoryMultiView.SetActiveView(DeleteAbCategoryView);
        DeleteABCategoryMultiView2.SetActiveView(DeleteAbCategoryView2);
        ABCategoriesTreeView.Enabled = true;
        DeleteAbCategoryButton.Enabled = true;
        DeleteAbCategoryButton2.Enabled = true;
    }

    protected void ABCategorySubmitButton_Click(object sender, EventArgs e)
    {
        // check to see if ViewState is still alive
        if (ViewState["CurrentKey"] == null)
            return;

        string NodeKey = ViewState["CurrentKey"] as string;
        string NodeCode = ViewState["CurrentCode"] as string;

        RootNodeMirror rootNodeMirror;
        UdfSetupTableItem tableItem;
        // In add mode tableItem comes back null, but rootNodeMirror is still found from NodeCode.
        FindABPreference(NodeCode, NodeKey, out rootNodeMirror, out tableItem);

        // Check for empty- most important check for package codes
        if (ABCategoryValue.Text.Trim() == string.Empty)
            throw new ArgumentInvalidException(m_StrResMgr.GetString("MSG_PREF_EMPTY_VAL"));

        // check for duplicate
        if (NodeKey == string.Empty)
        {
            // new code- show warning if duplicate found
            if (!AbCatDupeWarningLabel.Visible)
            {
                if (CheckAbCatDupe(NodeCode, ABCategoryValue.Text))
                {
                    ShowAbCatDupeWarning();
                    return;
                }
            }

            tableItem = new UdfSetupTableItem();
            tableItem.Name.Value = ABCategoryValue.Text;
            tableItem.RequestedBy.Value = ABCategoryRequestedBy.SelectedValue;
            tableItem.IsInactive.Value = ABCategoryHidden.Checked;
            // The insert takes the item by ref, so tableItem refers to whatever object the access
            // call leaves there.
            CreateUdfAccess().UdfSetupTableItemInsert(NodeCode, ref tableItem);

            // The root's cached member list is emptied; the rebuild below reloads it from the data
            // source.
            rootNodeMirror.MemberList.Clear();
        }
        else
        {
            // item is the same object held in the Session mirror, so these assignments also change
            // the mirror before the update call.
            UdfSetupTableItem item = tableItem;
            item.Name.Value = ABCategoryValue.Text;
            item.RequestedBy.Value = ABCategoryRequestedBy.SelectedValue;
            item.IsInactive.Value = ABCategoryHidden.Checked;
            CreateUdfAccess().UdfSetupTableItemUpdate(NodeCode, ref item);
        }

        // Rebuilds the tree and the Session mirror, then returns to the tree view.
        PopulateAbPreferencesTree();
        MainAddressBookPanel.Visible = true;
        ABCategoryPanel.Visible = false;

        ClearAbCatDupeWarning();
        ClearAbNoItemSelectedMessage(ButtonLocation.Both);
    }

    protected void ABCategoryCancelButton_Click(object sender, EventArgs e)
    {
        // Cancel has two roles: with no warning shown it closes the form; with the warning shown
        // it only hides the warning and keeps the form.
        if (AbCatDupeWarningLabel.Visible == false) // exit screen if no warning message
        {
            MainAddressBookPanel.Visible = true;
            ABCategoryPanel.Visible = false;
        }
        else // back to screen if warning mesage shown
            AbCatDupeWarningLabel.Visible = false;

        // Restores the button texts and images that ShowAbCatDupeWarning replaced.
        ABCategorySubmitButton.Text = m_StrResMgr.GetString("GEN_BTN_SAVE");
        ABCategorySubmitButton.Visible = true;

        ABCategoryCancelButton.Text = m_StrResMgr.GetString("GEN_BTN_CANCEL");
        ABCategoryCancelButton.Visible = true;
        ABCategorySubmitButton.ImageUrl = "~/images/buttons/btnSave.gif";
        ABCategoryCancelButton.ImageUrl = "~/images/buttons/btnCancel.gif";
        ScrManager.SetFocus(ABCategorySubmitButton.ClientID);

        ClearAbNoItemSelectedMessage(ButtonLocation.Both);

        // show last action taken
        ABCategoriesTreeView.Nodes[0].Expanded = true;
    }

    /// <summary>
    /// Returns true on the first item in any root whose name equals TextToCheck exactly (ordinal,
    /// case-sensitive) and whose key differs from CurrentKey.
    /// </summary>
    private bool CheckAbCatDupe(string CurrentKey, string TextToCheck)
    {
        ArrayList rootNodes = (ArrayList)Session[ABCategoriesSessionVarID];

        foreach (RootNodeMirror rootNode in rootNodes)
        {
            foreach (UdfSetupTableItem tableItem in rootNode.MemberList)
            {
                if (tableItem.Key != CurrentKey && tableItem.Name.Value == TextToCheck)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Puts the form into warning mode: Cancel becomes OK and Submit is hidden with validation off,
    /// until the cancel handler restores them.
    /// </summary>
    private void ShowAbCatDupeWarning()
    {
        AbCatDupeWarningLabel.Text = PrepareDupeWarningMessage(ABCategoryValue.Text);
        AbCatDupeWarningLabel.Visible = true;

        ABCategoryCancelButton.Text = m_StrResMgr.GetString("GEN_BTN_OK");
        ABCategoryCancelButton.ImageUrl = "~/images/buttons/btnNo.gif";
        ABCategorySubmitButton.Visible = false;
        ABCategorySubmitButton.CausesValidation = false;

        ScrManager.SetFocus(ABCategoryCancelButton.ClientID);
    }
    #endregion		// AddressBook Methods    

}
}
