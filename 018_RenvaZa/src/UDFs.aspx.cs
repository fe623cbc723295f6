/*
 * Builds the HTML for the admin page's field tree and for the item list of one table or yes/no
 * field. The folder tree is built by a root node plus PopulateUdfTreeBranch, which walks a flat
 * setup list by parent-folder key. Each node's markup comes from MakeUdfTableNode, which combines
 * an icon, a type label and a requested-by cell. Node values take the form "prefix@key", and
 * GetFolderChildrenLevels later relies on the "FO@" prefix to measure how deeply folders nest.
 * LoadUDFItemList reads the chosen field for the record type named in Session["UdfClient"], stores
 * it in session and fills the item tree with checkable nodes.
 */
using Valraria;
using RenvaZa;
using System;
using System.Collections;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Valraria.Data;
using System.Linq;

namespace RenvaZa {
public partial class Content_UDFs : MaxAdminContentPage
{
    /// <summary>
    /// Builds the single "ROOT" node. Its Text is a raw HTML table whose click calls the
    /// client-side selectTreeViewTableNode with an empty order string, while the node's key becomes
    /// the table id.
    /// </summary>
    private TreeNode CreateRootNode()
    {
        // Strips &, =, ?, |, % and backslash from the address book name, then collapses runs of
        // spaces in two passes. For example, a run of four spaces becomes two after the first
        // Replace and one after the second.
        string AddrbookName = Server.HtmlEncode(SessionVars.GetAddressBookName(Session).Replace("&", "").Replace("=", "").Replace("?", "").Replace("|", "").Replace("%", "").Replace("\\", "").Replace("  ", " ").Replace("  ", " "));

        // The root sits at level 0, so it gets the full name-cell width that tree nodes would
        // otherwise reduce by 25 pixels per level.
        int width = 240;
        const string folderImage = "<img border=0 src=\"../images/Content/UDFs/ICO_UDF_folder_16.gif\" />";

        string rootKey = "ROOT";

        string encodedName = Server.HtmlEncode(AddrbookName);

        TreeNode node = new TreeNode();
        node.Value = rootKey;
        // The format slots are {0} width, {1} folder icon, {2} name and {3} text colour. The key
        // is concatenated in directly, so it becomes both the table id and the argument passed to
        // the client script.
        string innerHtml = String.Format("<table width='55%' height='100%' id='" + node.Value + "' style='table-layout:fixed;cursor:arrow;vertical-align:text-bottom;color:{3}' onclick='if (selectTreeViewTableNode) selectTreeViewTableNode(this, \"" + node.Value + "\", false, \"\"); return false;'><tr><td style='width:{0}px;overflow:hidden;cursor:pointer;'><span>{1}&nbsp;<span style=\"text-decoration:underline;white-space:nowrap;\">{2}</span></span></td></tr></table>", new object[] {
        width.ToString(),
        folderImage,
        encodedName,
        "black"
        });
        node.Text = innerHtml;
        node.ShowCheckBox = false;
        node.ToolTip = encodedName;
        // Select action makes a click select the node on the server side rather than expanding it.
        node.SelectAction = TreeNodeSelectAction.Select;

        return node;
    }

    /// <summary>
    /// Hides and blanks the duplicate-name, length, decimal-place, client-type, formula and move
    /// warning labels for every field type. Afterwards, only messages set later in the same request
    /// are shown.
    /// </summary>
    private void ClearValidators()
    {
        UdfFolderDuplicateNameWarning.Visible = false;
        UdfFolderDuplicateNameWarning.Text = "";

        UdfAlphanumericDuplicateNameWarning.Visible = false;
        UdfAlphanumericDuplicateNameWarning.Text = "";

        UdfFormulaDuplicateNameWarning.Visible = false;
        UdfFormulaDuplicateNameWarning.Text = "";
        UdfFormulaProblem.Visible = false;
        UdfFormulaProblem.Text = "";

        UdfNumericDuplicateNameWarning.Visible = false;
        UdfNumericDuplicateNameWarning.Text = "";

        UdfDateDuplicateNameWarning.Visible = false;
        UdfDateDuplicateNameWarning.Text = "";

        UdfAgeDuplicateNameWarning.Visible = false;
        UdfAgeDuplicateNameWarning.Text = "";

        UdfTableDuplicateNameWarning.Visible = false;
        UdfTableDuplicateNameWarning.Text = "";

        UdfYesNoDuplicateNameWarning.Visible = false;
        UdfYesNoDuplicateNameWarning.Text = "";

        UdfItemDuplicateNameWarning.Visible = false;
        UdfItemDuplicateNameWarning.Text = "";

        UdfMoveToWarning.Visible = false;
        UdfMoveToWarning.Text = "";

        UdfNumericDecPlacesValidator.Visible = false;
        UdfNumericDecPlacesValidator.Text = "";

        UdfAlphanumericMaxCharsValidator.Visible = false;
        UdfAlphanumericMaxCharsValidator.Text = "";

        UdfFormulaMaxCharsValidator.Visible = false;
        UdfFormulaMaxCharsValidator.Text = "";

        UdfAlphanumericDescriptionLengthError.Visible = false;
        UdfAlphanumericDescriptionLengthError.Text = "";

        UdfFormulaDescriptionLengthError.Visible = false;
        UdfFormulaDescriptionLengthError.Text = "";

        UdfNumericDescriptionLengthError.Visible = false;
        UdfNumericDescriptionLengthError.Text = "";

        UdfDateDescriptionLengthError.Visible = false;
        UdfDateDescriptionLengthError.Text = "";

        UdfAgeDescriptionLengthError.Visible = false;
        UdfAgeDescriptionLengthError.Text = "";

        UdfTableDescriptionLengthError.Visible = false;
        UdfTableDescriptionLengthError.Text = "";

        UdfYesNoDescriptionLengthError.Visible = false;
        UdfYesNoDescriptionLengthError.Text = "";

        UdfAlphanumericMustSelectClientType.Visible = false;
        UdfAlphanumericMustSelectClientType.Text = "";

        UdfFormulaMustSelectClientType.Visible = false;
        UdfFormulaMustSelectClientType.Text = "";

        UdfNumericMustSelectClientType.Visible = false;
        UdfNumericMustSelectClientType.Text = "";

        UdfDateMustSelectClientType.Visible = false;
        UdfDateMustSelectClientType.Text = "";

        UdfAgeMustSelectClientType.Visible = false;
        UdfAgeMustSelectClientType.Text = "";

        UdfTableMustSelectClientType.Visible = false;
        UdfTableMustSelectClientType.Text = "";

        UdfYesNoMustSelectClientType.Visible = false;
        UdfYesNoMustSelectClientType.Text = "";


    }


    /// <summary>
    /// Emits a client script that defines enablebuttons() and calls it immediately. The function
    /// calls enableImageLinkButton for each listed button and passes doEnable, which is resolved
    /// from the client scope when the script runs.
    /// </summary>
    private void CreateEnableButtonsJavascriptMethod()
    {
        //IMPORTANT!!!
        //this function is used within the script of UDFs.aspx.js
        //SO if you modify this function, please modify UDFs.aspx.js properly

        string jsFuncBlock = "function enablebuttons() {";



        // Both toolbars are listed, the plain set and the set with the "2" suffix. A button left
        // out of this array never gets an enableImageLinkButton call from the generated script.
        ImageButtonsEnableStatus[] la = new ImageButtonsEnableStatus[]
        {

            new ImageButtonsEnableStatus(SaveAsButton),
            new ImageButtonsEnableStatus(DeleteUdfButton),
            new ImageButtonsEnableStatus(MoveToButton),
            new ImageButtonsEnableStatus(MoveUpButton),
            new ImageButtonsEnableStatus(MoveDownButton),
            new ImageButtonsEnableStatus(ResetOrderButton),
            new ImageButtonsEnableStatus(ResetOrderButton2),
            new ImageButtonsEnableStatus(ResetOrderUdfItemButton),
            new ImageButtonsEnableStatus(ResetOrderUdfItemButton2),
            new ImageButtonsEnableStatus(ItemsButton),
            new ImageButtonsEnableStatus(AddTableButton),
            new ImageButtonsEnableStatus(AddYesNoButton),
            new ImageButtonsEnableStatus(AddDateButton),
            new ImageButtonsEnableStatus(AddAgeButton),
            new ImageButtonsEnableStatus(AddAlphanumericButton),
            new ImageButtonsEnableStatus(AddFormulaButton),
            new ImageButtonsEnableStatus(AddNumericButton),
            new ImageButtonsEnableStatus(AddFolderButton),

            new ImageButtonsEnableStatus(SaveAsButton2),
            new ImageButtonsEnableStatus(DeleteUdfButton2),
            new ImageButtonsEnableStatus(MoveToButton2),
            new ImageButtonsEnableStatus(MoveUpButton2),
            new ImageButtonsEnableStatus(MoveDownButton2),
            new ImageButtonsEnableStatus(ItemsButton2),
            new ImageButtonsEnableStatus(AddTableButton2),
            new ImageButtonsEnableStatus(AddYesNoButton2),
            new ImageButtonsEnableStatus(AddDateButton2),
            new ImageButtonsEnableStatus(AddAgeButton2),
            new ImageButtonsEnableStatus(AddAlphanumericButton2),
            new ImageButtonsEnableStatus(AddFormulaButton2),
            new ImageButtonsEnableStatus(AddNumericButton2),
            new ImageButtonsEnableStatus(AddFolderButton2)
        };
            

        for (int i = 0; i < la.Length; i++)
        {
            // Only entries whose Enabled is true get a call, so the script cannot switch on a
            // button that the server disabled.
            if (la[i].Enabled)
                jsFuncBlock += "enableImageLinkButton(\"" + la[i].ClientID + "\", doEnable);";
        }

        jsFuncBlock += "}; enablebuttons();";

        // The block is registered under the page type and the key "enableButtonsFunc". ASP.NET
        // ignores a second registration with the same type and key, so only the first call in a
        // request has an effect; the final true wraps the code in script tags.
        Page.ClientScript.RegisterClientScriptBlock(GetType(), "enableButtonsFunc", jsFuncBlock, true);

    }

    #region static helper funcs for creating the treeview

    /// <summary>
    /// Produces the HTML table shown as one field node's text. The name cell narrows by 25 pixels
    /// per level, with a floor of 5 pixels. For example, level 2 gives 240 − 50 = 190 pixels, while
    /// level 10 would need 250, which is not below 240, so the width drops to 5.
    /// </summary>
    private static string MakeUdfTableNode(UserAccess ua, UdfSetup setup, TreeNode treeNode, int level, bool clickable, string requestedBy, string encodedName, string order, StrResourceMgr StrResMgr)
    {
        int width = 240;

        const int indent = 25;
        if ((level * indent) < width)
            width -= level * indent;
        else
            width = 5;

        string html;

    // Inactive fields are drawn in grey (#808080) and active ones in black. The colour goes into
    // format slot {5}.
    string fontColor = (setup.Inactive.Value == true) ? "#808080" : "black";

        string clkAttb = "";
// In clickable mode, the spans run the href of the enclosing anchor, which is the TreeView's own
// link. Clicking the name, type or requested-by text therefore acts like clicking the node, and
// return false stops the browser from navigating.
if(clickable)
{
            clkAttb = string.Format("onclick='eval($(this).closest(\"a\").attr(\"href\")); return false;'");
    // The order argument is "first", "last", "firstlast" or empty, and tells the client script
    // where the node sits among its siblings.
    html = String.Format("<table width='55%' height='100%' id='" + treeNode.Value + "' style='table-layout:fixed;cursor:arrow;vertical-align:text-bottom;color:{5}' onclick='if (selectTreeViewTableNode) selectTreeViewTableNode(this, \"" + treeNode.Value + "\", false, \"" + order + "\"); return false;'>" +
            "<tr><td style='width:{0}px;overflow:hidden;cursor:pointer;'><span onclick='eval($(this).closest(\"a\").attr(\"href\"));return false;'>{1}&nbsp;<span style=\"text-decoration:underline;white-space:nowrap;\">{2}</span></span></td>{3}{4}</tr>" +
            "</table>"
            , new object[] { width.ToString(), GetImageTag(setup), encodedName, GetTypeCell(setup, clkAttb, StrResMgr), GetRequestedByCell(requestedBy, clkAttb), fontColor });
}
        else {
            // In the non-clickable variant clkAttb stays empty, the name is not underlined and the
            // table onclick does not return false.
            html = String.Format("<table id='" + treeNode.Value + "' style='table-layout:fixed;cursor:arrow;vertical-align:text-bottom;color:{5}' onclick='if (selectTreeViewTableNode) selectTreeViewTableNode(this, \"" + treeNode.Value + "\", false, \"" + order + "\");'>" +
            "<tr><td style='width:{0}px;overflow:hidden;cursor:pointer;'><span style='white-space:nowrap;'>{1}&nbsp;<span>{2}</span></span></td>{3}{4}</tr>" +
            "</table>"
            , new object[] { width.ToString(), GetImageTag(setup), encodedName, GetTypeCell(setup, clkAttb, StrResMgr), GetRequestedByCell(requestedBy, clkAttb), fontColor });
        }
        return html;

    }

    /// <summary>
    /// Chooses the 16-pixel icon by field type, with age fields sharing the formula icon. Mandatory
    /// fields that are not folders get a "_mandatory" suffix; for example, a mandatory numeric
    /// field gives ICO_UDF_numeric_mandatory_16.gif.
    /// </summary>
    private static string GetImageTag(UdfSetup setup)
    {
        string namePrefix = "";
        if (setup is UdfSetupAlphanumeric) namePrefix = "alphanumeric";
        else if (setup is UdfSetupNumeric) namePrefix = "numeric";
        else if (setup is UdfSetupDate) namePrefix = "date";
        else if (setup is UdfSetupTable) namePrefix = "table";
        else if (setup is UdfSetupYesNoTable) namePrefix = "yesno";
        else if (setup is UdfSetupFolder) namePrefix = "folder";
        else if (setup is UdfSetupAlphanumericFormula || setup is UdfSetupNumericFormula || setup is UdfSetupDateFormula) namePrefix = "formula";
        else if (setup is UdfSetupAge) namePrefix = "formula";

        if ((setup.Mandatory.Value) && !(setup is UdfSetupFolder)) namePrefix += "_mandatory";

        return "<img border=0 src=\"../images/Content/UDFs/ICO_UDF_" + namePrefix + "_16.gif\" />";
    }

    /// <summary>
    /// requestedBy is inserted without encoding, so callers pass an already encoded value, as
    /// PopulateUdfTreeBranch does.
    /// </summary>
    private static string GetRequestedByCell(string requestedBy, string clickAttribute)
    {
        return "<td style='width:200px;overflow:hidden;cursor:pointer;'><span style='text-decoration:underline;white-space:nowrap;'" + clickAttribute + ">" + requestedBy + "</span></td>";
    }

    /// <summary>
    /// Compares the exact runtime type for every branch except age, which uses an is test. A class
    /// derived from any of the other types therefore gets an empty label.
    /// </summary>
    private static string GetTypeCell(UdfSetup setup, string clickAttribute, StrResourceMgr StrResMgr)
    {
        string typeLabel = "";
        if (setup.GetType().Equals(typeof(UdfSetupAlphanumeric)))
        {
            // Encrypted alphanumeric fields get their own label string.
            if (((UdfSetupAlphanumeric)setup).Encrypted.Value)
                typeLabel = StrResMgr.GetString(-1, "GEN_UDF_TYPE_ALPHANUM_ENCRYPTED", true);
            else
                typeLabel = StrResMgr.GetString(-1, "GEN_UDF_TYPE_ALPHANUM", true);
        }
        else if (setup.GetType().Equals(typeof(UdfSetupNumeric)))
            typeLabel = StrResMgr.GetString(-1, "GEN_UDF_TYPE_NUM", true);
        else if (setup.GetType().Equals(typeof(UdfSetupDate)))
            typeLabel = StrResMgr.GetString(-1, "GEN_UDF_TYPE_DATE", true);
        else if (setup.GetType().Equals(typeof(UdfSetupTable)))
            typeLabel = StrResMgr.GetString(-1, "GEN_UDF_TYPE_TBL", true);
        else if (setup.GetType().Equals(typeof(UdfSetupYesNoTable)))
            typeLabel = StrResMgr.GetString(-1, "GEN_UDF_TYPE_YESNO", true);
        else if (setup.GetType().Equals(typeof(UdfSetupFolder)))
            typeLabel = StrResMgr.GetString(-1, "GEN_UDF_FOLDER1", true);
        else if (setup.GetType().Equals(typeof(UdfSetupAlphanumericFormula)) || setup.GetType().Equals(typeof(UdfSetupNumericFormula)) || setup.GetType().Equals(typeof(UdfSetupDateFormula)))
            typeLabel = StrResMgr.GetString(-1, "GEN_UDF_TYPE_FORMULA", true);
        else if (setup is UdfSetupAge)
            typeLabel = StrResMgr.GetString(-1, "GEN_UDF_TYPE_AGE", true);
        
        string retHtml;
        // Uses the same 200-pixel cell layout and click attribute as the requested-by cell, so the
        // columns line up.
        retHtml = "<td style='width:200px;overflow:hidden;cursor:pointer;'><span style='text-decoration:underline;white-space:nowrap;'" + clickAttribute + ">" + typeLabel + "</span></td>";
        return retHtml;
    }


    #endregion

    #region helper funcs that are described in the summary of the codebehind class
    /// <summary>
    /// Shortcut for loading the item list with no items pre-checked.
    /// </summary>
    private void LoadUDFItemList(string udfKey)
    {
        LoadUDFItemList(udfKey, "");
    }

    /// <summary>
    /// Switches to the item view, reads the field by key for the current record type, stores it as
    /// the field being edited and rebuilds UdfItemTreeView from its sorted items. Keys listed in
    /// selectedKeyList come back checked.
    /// </summary>
    private void LoadUDFItemList(string udfKey, string selectedKeyList)
    {
        UDFsMultiView.SetActiveView(UDFView);

        UdfAccess ua = CreateUdfAccess();
        // The logged-in user, found through the session login string, supplies the delete, modify
        // and insert rights that decide the button states below.
        User u = ua.GetLoggedInUser(Session["loginString"].ToString());

        DeleteUdfItemButton.Enabled = u.Rights.SetupUdfDelete.Value;
        DeleteUdfItemButton2.Enabled = u.Rights.SetupUdfDelete.Value;
        ResetOrderUdfItemButton.Enabled = u.Rights.SetupUdfModify.Value;
        ResetOrderUdfItemButton2.Enabled = u.Rights.SetupUdfModify.Value;

        UdfItemTreeView.Attributes.Add("OnClientClickedCheckbox", "UdfItemChecked(event);");

        UdfItemTreeView.RootNodeStyle.CssClass = "rootnode";
        UdfItemTreeView.NodeStyle.CssClass = "itemnode";

        UdfSetupList setupList = null;

        // The record type comes from Session["UdfClient"]; AB, OPP, CS, CAM and USER each select
        // their own reader. MakeKEY converts the raw key before the read.
        switch (Session["UdfClient"].ToString())
        {
            case "AB":
                setupList = ua.ReadAbEntryUdfSetupList(MxSearchString.MakeKEY(udfKey), true);
                break;
            case "OPP":
                setupList = ua.ReadOpportunityUdfSetupList(MxSearchString.MakeKEY(udfKey), true);
                break;
            case "CS":
                setupList = ua.ReadCSCaseUdfSetupList(MxSearchString.MakeKEY(udfKey), true);
                break;
            case "CAM":
                setupList = ua.ReadCampaignUdfSetupList(MxSearchString.MakeKEY(udfKey), true);
                break;
            case "USER":
                setupList = ua.ReadUserUdfSetupList(MxSearchString.MakeKEY(udfKey), true);
                break;
        }

        bool isYesNoTable = false;
        UdfSetupTableItemList sortedUdfSetupItems = null;
        // Only the first entry of the list is used. Anything that is not a yes/no table is cast to
        // UdfSetupTable.
        if (setupList[0].GetType().Equals(typeof(UdfSetupYesNoTable)))
        {
            UdfSetupYesNoTable setup = (UdfSetupYesNoTable)setupList[0];
            PutCurrentUdfSetupInSession(setup);
            sortedUdfSetupItems = SortUdfSetupItemList(setup.Items);
            isYesNoTable = true;
            //hide the add new value row and delete selected button
            DeleteUdfItemButton.Enabled = false;
            DeleteUdfItemButton2.Enabled = false;
        }
        else
        {
            UdfSetupTable setup = (UdfSetupTable)setupList[0];
            PutCurrentUdfSetupInSession(setup);
            sortedUdfSetupItems = SortUdfSetupItemList(setup.Items);
            //can be delete, add new value, etc.
        }

        // Without full access, moving, deleting and resetting the order are all disabled, whatever
        // rights the user has.
        if (!CheckFullAccess())
        {
            MoveUpUdfItemButton.Enabled = false;
            MoveDownUdfItemButton.Enabled = false;
            DeleteUdfItemButton.Enabled = false;

            MoveUpUdfItemButton2.Enabled = false;
            MoveDownUdfItemButton2.Enabled = false;
            DeleteUdfItemButton2.Enabled = false;

            ResetOrderUdfItemButton.Enabled = false;
            ResetOrderUdfItemButton2.Enabled = false;
        }

        UdfItemTreeView.Nodes.Clear();

        // The sorted items are wrapped in a one-element ArrayList and kept in session under
        // UdfItemSessionVarID, so later requests can see the order that was shown.
        ArrayList alSortedUdfSetupItems = new ArrayList(1);
        Session[UdfItemSessionVarID] = alSortedUdfSetupItems;

        RootNode rn = null;
        // The root label is picked by the type of the setup held in Session["UdfSetupEdit"],
        // choosing either yes/no items or table items.
        if (Session["UdfSetupEdit"].GetType().Equals(typeof(UdfSetupYesNoTable)))
            rn = new RootNode(m_StrResMgr.GetString(-1, "GEN_UDF_YESNO_ITEMS", true), "", sortedUdfSetupItems);
        else
            rn = new RootNode(m_StrResMgr.GetString(-1, "GEN_UDF_TABLE_ITEMS", true), "", sortedUdfSetupItems);
        alSortedUdfSetupItems.Add(sortedUdfSetupItems);

        if (!isYesNoTable)
        {
            // The "ITEM@INSERT" pseudo-node has no checkbox and is added before the loop, so it
            // appears first. It is offered only for plain tables, and only to users with both the
            // insert right and full access.
            if (u.Rights.SetupUdfInsert.Value && CheckFullAccess())
            {
                TreeNode newUdfItemNode = new TreeNode();
                newUdfItemNode.Text = "<span class=NewItemLink>&lt;&lt; " + m_StrResMgr.GetString(-1, "GEN_TXT_ADD_NEW_VALUE", true) + "... &gt;&gt;</span>";
                newUdfItemNode.ShowCheckBox = false;
                newUdfItemNode.Value = "ITEM@INSERT";
                newUdfItemNode.ToolTip = m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_NEW_VALUE", true);
                newUdfItemNode.SelectAction = TreeNodeSelectAction.Select;

                // Add as first item
                rn.Node.ChildNodes.Add(newUdfItemNode);
            }
        }


        foreach (UdfSetupTableItem menuSetupItem in sortedUdfSetupItems)
        {
            TreeNode treeNode = new TreeNode();
            string name = menuSetupItem.Name.Value;

            // In yes/no tables, the item whose Default is 1 gets a localised default marker after
            // its name.
            if (isYesNoTable && menuSetupItem.Default.Value == 1)
                name += " (" + m_StrResMgr.GetString(-1, "GEN_UDFITEM_DEFAULT_INDICATOR", true) + ")";

            name = Server.HtmlEncode(name);
            treeNode.Text = name;
            treeNode.ShowCheckBox = true;
            // The "ITEM@" prefix separates real items from the "ITEM@INSERT" entry.
            treeNode.Value = "ITEM@" + menuSetupItem.Key;
            treeNode.ToolTip = name;
            treeNode.SelectAction = TreeNodeSelectAction.Select;
            treeNode.Text = ((menuSetupItem.IsInactive.Value == true) ? string.Format("<font color='#808080'>{0}</font>", name) : name);

            //clipboard mode changes: if selectedKeyList(item key list which are selected one by one) contains menuSetupItem Key, then check it!
            if (selectedKeyList.Length > 0 && selectedKeyList.Contains(menuSetupItem.Key))
            {
                treeNode.Checked = true;
            }

            rn.Node.ChildNodes.Add(treeNode);
        }


        rn.Node.Expanded = true;
        UdfItemTreeView.Nodes.Add(rn.Node);

        WriteSubTitleBreadCrumb();
    }


    /// <summary>
    /// Maps a field type to the two-letter prefix used in node values. The checks are separate ifs,
    /// so if a type matches more than one, the last match wins. All three formula types share "CA",
    /// and folders get "FO".
    /// </summary>
    private string GetFieldTypePrefix(UdfSetup setup)
    {
        string prefix = "";
        if (setup is UdfSetupAlphanumeric)
            prefix = "AL";
        if (setup is UdfSetupNumeric)
            prefix = "NU";
        if (setup is UdfSetupDate)
            prefix = "DA";
        if (setup is UdfSetupAge)
            prefix = "AG";
        if (setup is UdfSetupTable)
            prefix = "TA";
        if (setup is UdfSetupYesNoTable)
            prefix = "YN";
        if (setup is UdfSetupAlphanumericFormula || setup is UdfSetupNumericFormula || setup is UdfSetupDateFormula)
            prefix = "CA";
        if (setup is UdfSetupFolder)
            prefix = "FO";

        return prefix;
    }

    /// <summary>
    /// Recursively adds the children of folderKey under node. For each folder, the whole flat list
    /// is scanned twice: once to count siblings and once to add them. A folder child is then
    /// recursed into with level + 1, which narrows its name cell.
    /// </summary>
    private void PopulateUdfTreeBranch(UserAccess ua, UdfSetupList setupList, string folderKey, TreeNode node, int level, bool clickable)
    {
        // The sibling count drives the order marker. With three children the markers are "first",
        // "" and "last"; a single child gets "firstlast".
        int numSiblings = 0;
        foreach (UdfSetup setup in setupList)
            if (setup.ParentFolder.Value == folderKey)
                numSiblings++;

        int cur = 1;

        foreach (UdfSetup setup in setupList)
        {
            if (folderKey.CompareTo(setup.ParentFolder.Value) == 0)
            {
                string placeHolder = "";
                if (cur == 1) placeHolder = "first";
                if (cur == numSiblings) placeHolder += "last";

                // The requester's friendly name is looked up for each node and HTML-encoded before
                // it reaches the cell markup.
                string decodedRequestedBy = ua.GetUsersFriendlyNameByKey(setup.RequestedBy.ToString());
                string encodedRequestedBy = Server.HtmlEncode(decodedRequestedBy);

                TreeNode treeNode = new TreeNode();
                treeNode.Value = GetFieldTypePrefix(setup) + "@" + setup.Key;
                treeNode.Text = MakeUdfTableNode(ua, setup, treeNode, level, clickable, encodedRequestedBy, Server.HtmlEncode(setup.Name.Value), placeHolder, m_StrResMgr);
                treeNode.ShowCheckBox = false;
                treeNode.ToolTip = Server.HtmlEncode(setup.Name.Value);
                treeNode.SelectAction = TreeNodeSelectAction.Select;

                // If this node matches the hidden selected path, its parent and ancestors are
                // expanded and its order marker is stored. This keeps the selection visible after
                // the tree is rebuilt.
                if (CurrentSelectedTreeNodeValuePath.Value == treeNode.Value)
                {
                    node.Expand();
                    ExpandParentFolders(treeNode);
                    CurrentSelectedTreeNodeOrder.Value = placeHolder;
                }

                node.ChildNodes.Add(treeNode);

                if (setup.GetType().Equals(typeof(UdfSetupFolder)))
                {
                    int newIndentLevel = level + 1;
                    PopulateUdfTreeBranch(ua, setupList, setup.Key, treeNode, newIndentLevel, clickable);
                }

                //WHEN NEW UDF IS CREATED/INSERTED
                if (Session["NewlyInsertedUDFKey"] != null)
                {
                    // Matches either the exact key or a key contained in the session value. On a
                    // match the ancestors are expanded, the node is recorded for the client, and
                    // the session value is cleared so the highlight is applied only once.
                    if (setup.Key == Session["NewlyInsertedUDFKey"].ToString()
                        || (Session["NewlyInsertedUDFKey"].ToString().IndexOf(setup.Key) >= 0))
                    {
                        ExpandParentFolders(treeNode);
                        NewlyCreatedNodeValue.Value = treeNode.Value;
                        NewlyCreatedNodeOrder.Value = placeHolder;
                        Session["NewlyInsertedUDFKey"] = "";
                    }
                }
                cur++;
            }
        }

    }
    /// <summary>
    /// Looks for the node with the given key under each top-level node and returns how deeply
    /// folders nest below it. It returns 0 when the node is not found or has no children.
    /// </summary>
    private int getSelectFolderChildrenDepth(string key)
    {

        TreeNodeCollection items = UdfTreeView.Nodes;
        TreeNode root = null;
        if (items != null && items.Count > 0)
        {
            foreach (TreeNode item in items)
            {
                TreeNode node = getNodeById(item, key);
                if (node != null)
                {
                    root = node;
                    break;
                }
            }
        }

        int value = 0;
        if (root != null && root.ChildNodes != null && root.ChildNodes.Count > 0)
        {
            value = GetFolderChildrenLevels(root);
        }

        return value;
    }

    /// <summary>
    /// Counts folder levels below a node. A folder holding only fields gives 1; a folder holding a
    /// folder that holds a field gives max(1, 1 + 1) = 2. An empty folder or a non-folder gives 0,
    /// so its parent still counts as 1.
    /// </summary>
    private int GetFolderChildrenLevels(TreeNode treeNode)
    {

        //if TREENODE is not folder, skip...
        if (treeNode.Value.StartsWith("FO@") && treeNode.ChildNodes.Count > 0)
        {
            int levelCount = 1;
            foreach (TreeNode childNode in treeNode.ChildNodes)
            {
                if (childNode.Value.StartsWith("FO@"))
                {
                    int temp = GetFolderChildrenLevels(childNode) + 1;
                    if (temp > levelCount) levelCount = temp;
                }
            }
            return levelCount;
        }
        return 0;
    }
    #endregion
}
}
