/*
 * Drives the key field list editor and the user group system options panel of the preferences
 * page. PrepareKeyFieldsUdfTree finds which field list is assigned to each entry type of the
 * selected key field definition list and fills the entry type drop-down. It then passes the first
 * type to DisplayAssignedFields, which joins its fields with group titles parsed from stored XML
 * and serialises them into HiddenFieldForLoading. On save, KeyFieldsSaveButton_Click reads
 * HiddenFieldForSaving back, one "__$$__" segment per entry type list, and writes the fields
 * together with the separator XML built by CreateXmlElements. Session entries carry the option
 * list of key field lists, the current definition list and the opened and checked list indexes
 * between postbacks, while the remaining handlers toggle delete confirmation views, the
 * duplicate-name message and the system options view and modify modes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Text;
using System.Xml;
using RenvaZa;
using Valraria.Data;
using Valraria;
using RenvaZa.Preferences.KeyFields;
using System.Web.UI.HtmlControls;
using Valraria.Authentication;

namespace RenvaZa {
public partial class Content_Preferences : MaxAdminContentPage
{
    /// <summary>
    /// Loads the assignments of one key field definition list into session-backed EntryTypeUdfLists
    /// and rebuilds the entry type drop-down. Each node's Value is the numeric entry type that
    /// GetKeyFieldListByEntryType and the EntryTypeEnum casts expect, so values must stay within 0
    /// to 8.
    /// </summary>
    private void PrepareKeyFieldsUdfTree(string selectedKFListKey, int selectedItemIdx)
    {
        
        TreeNode[] KFListNodeList;
        // Team edition drops entry types 0, 2 and 4, so its array holds six nodes beginning with
        // value "1"; the drop-down logic below picks labels by the position counter i, not by the
        // value.
        if (Valraria.Portal.Shared.Editions.IsTeamEdtion())
        {
            KFListNodeList = new TreeNode[] {
                new TreeNode(m_StrResMgr.GetString(-1, "GEN_TXT_COMPANY", true), "1"),
                new TreeNode(m_StrResMgr.GetString(-1, "GEN_TXT_IND", true), "3"),
                new TreeNode(m_StrResMgr.GetString(-1, "GEN_TXT_CONTACT", true), "5"),
                new TreeNode(m_StrResMgr.GetString(-1, "GEN_TXT_OPP", true), "6"),    
                new TreeNode(m_StrResMgr.GetString(-1, "GEN_TXT_CAMP", true), "7"),    
                new TreeNode(m_StrResMgr.GetString(-1, "GEN_USER_PREF_CS", true), "8")    
            };
        }
        else
        {
            KFListNodeList = new TreeNode[] {
                new TreeNode(m_StrResMgr.GetString(-1, "GEN_STARRED_COMPANY", true), "0"),
                new TreeNode(m_StrResMgr.GetString(-1, "GEN_TXT_COMPANY", true), "1"),
                new TreeNode(m_StrResMgr.GetString(-1, "GEN_STARRED_INDIVIDUAL", true), "2"),
                new TreeNode(m_StrResMgr.GetString(-1, "GEN_TXT_IND", true), "3"),
                new TreeNode(m_StrResMgr.GetString(-1, "GEN_STARRED_CONTACT", true), "4"),
                new TreeNode(m_StrResMgr.GetString(-1, "GEN_TXT_CONTACT", true), "5"),
                new TreeNode(m_StrResMgr.GetString(-1, "GEN_TXT_OPP", true), "6"),    
                new TreeNode(m_StrResMgr.GetString(-1, "GEN_TXT_CAMP", true), "7"),    
                new TreeNode(m_StrResMgr.GetString(-1, "GEN_USER_PREF_CS", true), "8")    
            };
        }

        // i grows by one on every iteration, including skipped ones, so it always equals the
        // node's position in KFListNodeList.
        int i = 0;
        // The flag is set when either the checked or the opened grid item is the default list. It
        // selects the parent keys used by EntryTypeUdfLists and GetParentKeyByEntryType, and it
        // decides which entry types reach the drop-down.
        bool isDefaultList = this.isCheckedItemDefaultList() || (this.isOpenedItemDefaultList());

        OptionAccess optionAccess = CreateOptionAccess( );
        UdfAccess udfAccess = CreateUdfAccess( );
        DetailFieldAccess detailFieldAccess = CreateDetailFieldAccess();

        string sDefaultKFListKey = "";

        // Read the KeyFieldDefinitionList
        KeyFieldDefinitionList keyFieldList = udfAccess.ReadKeyFieldDefinitionList(selectedKFListKey, 9999);

        EntryTypeUdfLists allLists = new EntryTypeUdfLists(Session, udfAccess, detailFieldAccess, isDefaultList);
        // Assigned fields are cleared in the session first, so the loop below records exactly one
        // assignment per node.
        allLists.ClearAssignedFields(Session);
        // The drop-down is refilled from scratch, one item per entry type that survives the
        // filters below.
        ddlKeyFieldsType.Items.Clear();

        // For each TreeNode, it has a KeyFieldList attached to it
        foreach (TreeNode node in KFListNodeList)
        {
            // ol holds the field lists belonging to the selected definition list and temp those
            // available for this node's entry type; a FieldValue present in both is the list
            // assigned to this entry type.
            OptionList ol = optionAccess.ReadRelatedKeyFieldListList(selectedKFListKey);
            OptionList temp = GetKeyFieldListByEntryType(Convert.ToInt32(node.Value));
            UdfDefinitionList udfDefinitionList = new UdfDefinitionList();
            string key = node.Value;
            bool tempound = false;
            foreach (Option ops1 in temp)
            {
                foreach (Option ops2 in ol)
                {
                    // On a match the named field list is loaded and recorded under that key. The
                    // break leaves only the inner loop, so if several entries of temp match, each
                    // one is applied in turn and the last stays.
                    if ((ops1.FieldValue).CompareTo(ops2.FieldValue) == 0)
                    {
                        udfDefinitionList = udfAccess.ReadKeyFieldList(ops1.FieldValue);
                        key = ops1.FieldValue;
                        allLists.SetAssignedFields((EntryTypeEnum)Convert.ToInt32(node.Value), udfDefinitionList, key);
                        tempound = true;
                        break;
                    }
                }

            }
            // Set the fields (KeyFieldDefinitionList) to our EntryTypeUdfList class
            if (!tempound)
            {
                // With no assigned list found, the entry type still gets an empty field list under
                // a key derived from keyFieldList and the type's parent key, so every node ends up
                // with an assignment in allLists. Types 0, 2 and 4, the ones read with LeadStatus
                // 1, pass true as the third argument.
                EntryTypeEnum entryType = (EntryTypeEnum)Convert.ToInt32(node.Value);
                if (node.Value == "4" || node.Value == "2" || node.Value == "0")
                    key = new KeyFieldDefinitionList(keyFieldList, EntryTypeUdfList.GetParentKeyByEntryType(entryType, isDefaultList), true).Key;
                else
                    key = new KeyFieldDefinitionList(keyFieldList, EntryTypeUdfList.GetParentKeyByEntryType(entryType, isDefaultList), false).Key;
                allLists.SetAssignedFields(entryType, new UdfDefinitionList(), key);                
            }

            // In team edition, campaign (7) and CS case (8) keep the assignments recorded above
            // but are left out of the drop-down. i still advances so it keeps matching the
            // position.
            if (Valraria.Portal.Shared.Editions.IsTeamEdtion())
            {
                if (node.Value == "7" || node.Value == "8")
                {                
                    i++;
                    continue;
                }
            }

            // Worked through for a default list outside team edition: nodes 0 to 8 sit at i 0 to
            // 8, so node 0 shows under the GEN_SHORTCUT_AB label, nodes 1 to 5 are skipped, and 6,
            // 7 and 8 are listed. In team edition node 1 (i = 0) gets the shortcut label and 3 and
            // 5 are skipped. Node 6 sits at i = 3 and is kept only by the explicit team check,
            // while 7 and 8 were already skipped above.
            if (isDefaultList)
            {
                if (i == 0)
                {
                    ddlKeyFieldsType.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_SHORTCUT_AB", false), node.Value));
                }
                else if (Valraria.Portal.Shared.Editions.IsTeamEdtion() && node.Value == "6")
                {
                    ddlKeyFieldsType.Items.Add(new ListItem(node.Text, node.Value));
                }
                else if (i > 0 && i < 6)
                {
                    i++;
                    continue;
                }
                else {
                    ddlKeyFieldsType.Items.Add(new ListItem(node.Text, node.Value));
                }
            }
            else
            {
                // For a non-default list every node that reaches this point is listed under its
                // own text.
                ddlKeyFieldsType.Items.Add(new ListItem(node.Text, node.Value));
            }

            //If first node, then set corresponding key of the relative list
            if (i == 0)
            {
                // Only the first node sets this, so the initial entry type is "0" outside team
                // edition and "1" in it, and DisplayAssignedFields shows that type's fields first.
                sDefaultKFListKey = node.Value;
            }
            i++;
        }

        btnAddField.Enabled = true;

        DisplayAssignedFields(keyFieldList, sDefaultKFListKey, allLists);
    }

    /// <summary>
    /// Get KeyFieldList by EntryType
    /// </summary>
    private OptionList GetKeyFieldListByEntryType(int entryType)
    {
        // Pairs of entry types share one entity. The even values 0, 2 and 4 set LeadStatus to 1
        // and the odd values 1, 3 and 5 set it to 0 on a fresh Company, Individual or Contact,
        // which is the only difference between each pair's query. Values 6 to 8 use a new
        // Opportunity, AutomatedCampaign or CSCase, and any other value throws.
        Company mComp = new Company();
        Individual mInd = new Individual();
        Contact mCont = new Contact();
        switch (entryType)
        {
            case 0:
                mComp.LeadStatus.Value = 1;
                return CreateAbEntryAccess().ReadKeyFieldListList(mComp, CreateOptionAccess());
            case 1:
                mComp.LeadStatus.Value = 0;
                return CreateAbEntryAccess().ReadKeyFieldListList(mComp, CreateOptionAccess());
            case 2:
                mInd.LeadStatus.Value = 1;
                return CreateAbEntryAccess().ReadKeyFieldListList(mInd, CreateOptionAccess());
            case 3:
                mInd.LeadStatus.Value = 0;
                return CreateAbEntryAccess().ReadKeyFieldListList(mInd, CreateOptionAccess());
            case 4:
                mCont.LeadStatus.Value = 1;
                return CreateAbEntryAccess().ReadKeyFieldListList(mCont, CreateOptionAccess());
            case 5:
                mCont.LeadStatus.Value = 0;
                return CreateAbEntryAccess().ReadKeyFieldListList(mCont, CreateOptionAccess());
            case 6:
                return CreateOpportunityAccess().ReadKeyFieldListList(new Opportunity(), CreateOptionAccess());
            case 7:
                return CreateCampaignAccess().ReadKeyFieldListList(new AutomatedCampaign(), CreateOptionAccess());
            case 8:
                return CreateCSCaseAccess().ReadKeyFieldListList(new CSCase(), CreateOptionAccess());
            default:
                throw new Exception("GetKeyFieldListByEntryType: Unknown entry type " + entryType);
        }
    }

    /// <summary>
    /// Serialises the fields assigned to one entry type into HiddenFieldForLoading. It throws
    /// SessionExpiredException when the key field list option list is gone from Session.
    /// </summary>
    private void DisplayAssignedFields(KeyFieldDefinitionList KFList, string key, EntryTypeUdfLists allLists)
    {
        if (Session[KeyFieldsSessionVarID] == null)
            throw new SessionExpiredException();

        // key is URL-decoded for both lookups; on the call from PrepareKeyFieldsUdfTree it is the
        // first node's value, such as "0".
        UdfDefinitionList udfList = allLists.GetAssignedFields(Server.UrlDecode(key));       
        EntryTypeUdfList selectedUdfList = allLists.GetUdfListByKeyFieldListKey(Server.UrlDecode(key));

        // The stored group title XML has the shape KeyFieldsSaveButton_Click writes: a
        // KeyFieldSkin root with Separator children carrying Idx, Column and Title attributes.
        string groupTitle = CreateUdfAccess().ReadKeyFieldListGroupTitles(selectedUdfList.KeyFieldListKey);

        // read groupTitle for each filed
        List<KeyFieldGroupTitle> lefttextlist = new List<KeyFieldGroupTitle>();
        List<KeyFieldGroupTitle> righttextlist = new List<KeyFieldGroupTitle>();

        // Any parse failure, missing attribute or non-numeric Idx is swallowed and keeps whatever
        // titles were read before it, so the fields still display with fewer or no group titles.
        // An empty string skips parsing entirely.
        try
        {
            if (groupTitle.Length > 0)
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(groupTitle);
                // The document's ChildNodes include the XML declaration as well as the root, so
                // the name check picks out the KeyFieldSkin element.
                foreach (XmlNode node in xmldoc.ChildNodes)
                {
                    if (node.Name == "KeyFieldSkin")
                    {
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            if (child.Name == "Separator")
                            {
                                string idx = child.Attributes["Idx"].Value;
                                string column = child.Attributes["Column"].Value;
                                string title = child.Attributes["Title"].Value;
                                KeyFieldGroupTitle kfgt = new KeyFieldGroupTitle(Int32.Parse(idx), title);
                                // Column "0" means the left column and any other value the right,
                                // matching the "0" and "1" that CreateXmlElements writes.
                                if (column == "0")
                                {
                                    lefttextlist.Add(kfgt);
                                }
                                else
                                {
                                    righttextlist.Add(kfgt);
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception)
        {}

        // write the fields to hidden field
        string fields = "";
        
        //need to show the group title at the right position
        UdfDefinitionList leftcolumnfields = new UdfDefinitionList();
        UdfDefinitionList rightcolumnfields = new UdfDefinitionList();
        // Fields are split by RightColumn so that each column's title slots consume only that
        // column's titles. The left column's records are written first, then the right's, into one
        // string.
        foreach (KeyFieldDefinition kfd in udfList)
        {
            if (kfd.RightColumn )
            {
                rightcolumnfields.Add(kfd);
            }
            else
            {
                leftcolumnfields.Add(kfd);
            }
        }

        fields += GetAssignedFieldNameList(leftcolumnfields, lefttextlist);
        fields += GetAssignedFieldNameList(rightcolumnfields, righttextlist);

        HiddenFieldForLoading.Value = fields;
    }


    /// <summary>
    /// Builds one record per shown field in the form
    /// key__##__name__##__typeId__##__description__##__column__||__, where key is "undefined" for
    /// non-UDF fields and column is "TRUE" or "FALSE". For example, a UDF with key K1, name Region,
    /// type 5, no description and the left column gives
    /// K1__##__Region__##__5__##____##__FALSE__||__.
    /// </summary>
    private string GetAssignedFieldNameList(UdfDefinitionList assignedFieldsList, List<KeyFieldGroupTitle> TitleTexts)
    {
        UdfAccess udfAccess = CreateUdfAccess( );

        string fields = "";
        int titleidx = 0;


        foreach (KeyFieldDefinition kfd in assignedFieldsList)
        {
            string fieldName = kfd.FieldName;
            int typeID = kfd.TypeId;
            // A field with no stored name takes the name of the basic field for its type id.
            if (String.IsNullOrEmpty (fieldName))
                fieldName = RenvaZa.Preferences.KeyFields.EntryTypeUdfList.getFieldNameForBasicField (1, typeID);

            string description = "";

            // Type id 99999 marks a group title slot. Its title comes from GetGroupTitleText with
            // the slot number titleidx, counted from 0 within this column, and it is written with
            // the name "__grp" and type 99998.
            if (typeID == 99999)
            {
                description = this.GetGroupTitleText(TitleTexts, titleidx);
                titleidx++;
            }
            // A title slot whose text comes back empty is not written as a group; it falls through
            // to the ordinary field checks below.
            if (description.Length > 0)
            {
                fields += string.Format("{0}__##__{1}__##__{2}__##__{3}__##__{4}__||__",
                    kfd.IsUdfField?kfd.Key:"undefined",
                    "__grp",                    
                    99998,
                    description,
                    kfd.RightColumn.ToString ( ).ToUpperInvariant( )
                );
            }
            else if (kfd.IsUdfField || (typeID != (int)Valraria.Common.SystemFields.Industry && typeID != (int)Valraria.Common.SystemFields.Status) || (Valraria.Portal.Shared.Editions.isTerritoryManagementAvailable(Session)))
            {
                // The Industry and Status system fields only get this far when territory
                // management is available, while UDFs and every other type always pass. In team
                // edition, the personal website and address system fields and the listed type ids
                // are left out of the output.
                if ((!kfd.IsUdfField && (typeID == (int)Valraria.Common.SystemFields.PersonalWebsite || typeID == (int)Valraria.Common.SystemFields.PersonalAddress)) || typeID == 57998 || typeID == 59900 
                    || typeID == 57997 || typeID == 60031)
                {
                    if (Valraria.Portal.Shared.Editions.IsTeamEdtion())
                    {
                        continue;
                    }
                }
                // Only UDFs get a description, read from the UDF setup; for every other field it
                // stays empty.
                if (kfd.IsUdfField)
                {
                    description = GetUDFDesciption(udfAccess, kfd.Key);
                }
                fields += string.Format("{0}__##__{1}__##__{2}__##__{3}__##__{4}__||__",
                    kfd.IsUdfField ? kfd.Key : "undefined",
                    fieldName,
                    typeID,
                    description,
                    kfd.RightColumn.ToString().ToUpperInvariant());
            }
        }
        return fields;
    }

    /// <summary>
    /// Returns the UDF setup description, with null turned into an empty string so it can be
    /// formatted directly into a record.
    /// </summary>
    private string GetUDFDesciption( UdfAccess udfAccess, string key )
    {
        string descpt = udfAccess.GetUdfSetupDescription(key );
        if (descpt == null)
        {
            descpt = "";
        }
        return descpt;
    }

    /// <summary>
    /// A null key is ignored and any failure from the data layer is swallowed, so one field cannot
    /// stop the save loop that calls this.
    /// </summary>
    private void SetUDFDesciption(UdfAccess udfAccess, string key, string descrpt)
    {
        if (key == null)
        {
            return;
        }
        try
        {
            udfAccess.SetUdfSetupDescription( key,  descrpt);
        }
        catch (Exception)
        {}
    }
    /// <summary>
    /// The upper and lower action bars each have a delete button. Each switches only its own bar to
    /// the confirmation view, and nothing happens without a grid selection.
    /// </summary>
    public void KeyFieldsDeleteButton_Click(Object sender, EventArgs e)
    {
        if (this.KeyFieldsGridView.SelectedValue != null)
        {
            this.EnableKeyFieldsMainMenu(false, true);                      
        }        
    }

    public void KeyFieldsDeleteButton2_Click(Object sender, EventArgs e)
    {
        if (this.KeyFieldsGridView.SelectedValue != null)
        {
            this.EnableKeyFieldsMainMenu(false, false);
        }
    }

    /// <summary>
    /// Deletes the selected list by its grid key, clears the selection, reloads the grid and
    /// restores both bars; both delete buttons then end up disabled.
    /// </summary>
    public void KeyFieldsDeleteConfirmButton_Click(Object sender, EventArgs e)
    {
        CreateUdfAccess().DeleteKeyFieldList(KeyFieldsGridView.SelectedValue.ToString());
        KeyFieldsGridView.SelectedIndex = -1;
        this.LoadKeyFields(true);
        this.EnableKeyFieldsMainMenu(true, true);        
        KeyFieldsDeleteButton.Enabled = false;
        KeyFieldsDeleteButton2.Enabled = false;
    }

    public void KeyFieldsDeleteCancelButton_Click(Object sender, EventArgs e)
    {
        this.EnableKeyFieldsMainMenu(true, true);
    }

    /// <summary>
    /// With DoEnable true, both bars show their default views and delete is offered only when the
    /// grid has rows and the checked item is not the default list. With DoEnable false, add and
    /// delete are disabled and UpperPart picks which bar shows its confirmation view.
    /// </summary>
    private void EnableKeyFieldsMainMenu(bool DoEnable, bool UpperPart)
    {
        KeyFieldsAddButton.Enabled = DoEnable;
        KeyFieldsAddButton2.Enabled = DoEnable;
        KeyFieldsDeleteButton.Enabled = DoEnable && (KeyFieldsGridView.Rows.Count > 0) && !isCheckedItemDefaultList();
        KeyFieldsDeleteButton2.Enabled = DoEnable && (KeyFieldsGridView.Rows.Count > 0) && !isCheckedItemDefaultList();

        if (DoEnable)
        {
            this.KFActionsMultiView.SetActiveView(DefaultKFActionsView);
            this.KFActionsMultiView2.SetActiveView(DefaultKFActionsView2);
        }
        else
        {
            if (UpperPart)
            {
                this.KFActionsMultiView.SetActiveView(ConfirmDeleteKFActionsView);
                KeyFieldsDeleteButton2.Enabled = DoEnable && !isCheckedItemDefaultList();
            }
            else
            {
                this.KFActionsMultiView2.SetActiveView(ConfirmDeleteKFActionsView2);
                KeyFieldsDeleteButton.Enabled = DoEnable && !isCheckedItemDefaultList();
            }
        }
    }

    /// <summary>
    /// While the duplicate-name message shows, the cancel button turns into OK, the menu is locked
    /// on its first item and the layout panels are hidden. KeyFieldsCancelButton_Click checks
    /// whether the message is visible and then calls this again with false.
    /// </summary>
    private void DisplayKeyFieldsDupeErrorMessage(Boolean DoDisplay)
    {
        if (DoDisplay)
        {
            // The typed list name is HTML-encoded before it is placed into the message text.
            KeyFieldsDupeErrorMessage.Text = string.Format(m_StrResMgr.GetString(-1, "MSG_PREF_KEY_FLD_LIST_NAME_EXISTS", true), Server.HtmlEncode(ListNameText.Text));
            KeyFieldsCancelButton.ImageUrl = "~/images/buttons/btnOK.gif";
            KeyFieldsCancelButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_OK", true);
            this.keyFieldsMenu.Enabled = false;
            this.keyFieldsMenu.Items[0].Selected = true;
            KeyFieldsTable.Visible = true;
            this.layoutMgmtPanel.Visible = false;
            this.KeyFieldsForm.Update();
            this.layoutPanel1.Visible = false;
        }
        else
        {
            KeyFieldsCancelButton.ImageUrl = "~/images/buttons/btnCancel.gif";
            KeyFieldsCancelButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
            this.keyFieldsMenu.Visible = true;
            this.keyFieldsMenu.Enabled = true;
        }
        // Save stays hidden for as long as the message shows, so the duplicate name cannot be
        // resubmitted until the user acknowledges it.
        KeyFieldsSaveButton.Visible = !DoDisplay;
        KeyFieldsDupeErrorMessage.Visible = DoDisplay;
    }

    /// <summary>
    /// Returns true when another entry in the session option list has exactly this display name;
    /// the entry whose key is sCurrentKey is ignored, so saving a list under its own name is
    /// allowed. The comparison is case-sensitive and does not trim.
    /// </summary>
    private bool CheckKeyFieldsDupe(string sCurrentKey)
    {
        OptionList kfList = (OptionList)Session[KeyFieldsSessionVarID];
        foreach (Option item in kfList)
        {
            if (item.DisplayValue == this.ListNameText.Text && item.FieldValue != sCurrentKey )
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Saves the definition list kept in Session["__CurrentKFDefList"], then each entry type's
    /// fields. The name is settled and checked for duplicates before any write, and the list row is
    /// updated or inserted before its description and fields are written against it.
    /// </summary>
    public void KeyFieldsSaveButton_Click(Object sender, EventArgs e)
    {
        UdfAccess mUdfAccess = CreateUdfAccess();
        DetailFieldAccess mDetailFldAccess = CreateDetailFieldAccess();

		//If there is no Key field definition list in the session, there was a problem
        if (Session["__CurrentKFDefList"] == null)
        {
            // Without a current definition list there is nothing to save, so only the action bars
            // are reset.
            this.KFActionsMultiView.SetActiveView(DefaultKFActionsView);
            this.KFActionsMultiView2.SetActiveView(DefaultKFActionsView2);
            return;
        }

        //Get current KeyFieldDefinition
        KeyFieldDefinitionList keyFieldDefFile = (KeyFieldDefinitionList)Session["__CurrentKFDefList"];

        // An empty name ends the handler before any write and leaves the editor open.
        if( ListNameText.Text != string.Empty)
        {
            bool DefList = false;

            OptionList KFNames = (OptionList)Session[KeyFieldsSessionVarID];
            // When an opened list index is stored, its option decides the name: the default list
            // keeps the fixed "<Default Key Fields>" name whatever was typed, and DefList then
            // blocks the rename below.
            if (Session["__openedkeyfieldslistidx"] != null && KFNames.Count > 0)
            {
                Option OpenedKFieldsName = KFNames[System.Convert.ToInt32(Session["__openedkeyfieldslistidx"])];
                keyFieldDefFile.Name.Value = OpenedKFieldsName.Default ? "<Default Key Fields>" : ListNameText.Text;
                DefList = OpenedKFieldsName.Default;
            }

            // An unnamed list takes the typed name. An existing list is renamed only when its name
            // differs from the trimmed text, but the untrimmed text is what gets stored.
            if (keyFieldDefFile.Name == null || keyFieldDefFile.Name.Value.Length == 0)
            {
                keyFieldDefFile.Name.Value = ListNameText.Text;
            }
            else if (keyFieldDefFile.Name.Value != ListNameText.Text.Trim() && !DefList)
                {
                    keyFieldDefFile.Name.Value = ListNameText.Text;
                }
                
                // A name clash shows the message and returns before anything is written.
                if (CheckKeyFieldsDupe(keyFieldDefFile.Key) == true)
                {
                    DisplayKeyFieldsDupeErrorMessage(true);
                    return;
                }

                if (OwnerDropDownList.SelectedValue != null)
                    keyFieldDefFile.Owner.Value = OwnerDropDownList.SelectedValue;

                if (ReadAccessDropDownList.SelectedValue != null)
                    keyFieldDefFile.ReadAccess.Value = ReadAccessDropDownList.SelectedValue;

                if (RequestedByDownList.SelectedValue != null)
                    keyFieldDefFile.RequestedBy.Value = RequestedByDownList.SelectedValue;

                // When the update throws MxFindObjectException, the list is inserted instead.
                try
                {                    
                    mUdfAccess.UpdateKeyFieldDefinitionList(keyFieldDefFile);
                }
                catch (MxFindObjectException)
                {
                    mUdfAccess.InsertKeyFieldDefinitionList(keyFieldDefFile);
                }

            // The description is written on every save that gets this far, after the list row
            // exists.
            mUdfAccess.SetKeyFieldDefinitionListDescription(keyFieldDefFile, this.DescriptionText.Text);	

            EntryTypeUdfLists allLists = new EntryTypeUdfLists(Session, mUdfAccess, mDetailFldAccess,DefList );

            //for each fields list insert at the correct place
            string[] fieldsString = this.HiddenFieldForSaving.Value.Split(new string[] { "__$$__" }, StringSplitOptions.None);
            // HiddenFieldForSaving holds segments separated by "__$$__" in the same order as
            // allLists.Lists, so idx ties each segment to its list.
            int idx = 0;
            foreach (EntryTypeUdfList eUdfList in allLists.Lists )
            {//Check if there are some tobesaved fields, this is also check if the instance list even exist, if they are deleted we don't wanna add the skin too.
                // Only segments prefixed "[*]" carry fields to save; the prefix is stripped and
                // other lists are left untouched.
                bool hasNewItems = fieldsString[idx].StartsWith("[*]");
                try
                {
                    
                    if (hasNewItems)
                    {   
                        string fieldString = fieldsString[idx].Substring(3);
                        int paramIdx = -1;
                        // paramIdx is passed to AddToAssignedFields: positions 0 to 5 use 1,
                        // position 6 uses 2, 7 uses 3, 8 uses 5, and any other position -1.
                        if (idx >= 0 && idx < 6)
                        {
                            paramIdx = 1;
                        }
                        else if (idx == 6)
                        {
                            paramIdx = 2;
                        }
                        else if (idx == 7)
                        {
                            paramIdx = 3;                           
                        }
                        else if (idx == 8)
                        {
                            paramIdx = 5;
                        }

                        eUdfList.AddToAssignedFields(fieldString, true, paramIdx);

                        // The merged assignment is both what gets written and what the separator
                        // XML is derived from.
                        UdfDefinitionList tobeSaveFields = eUdfList.GetAssignedFields();

                        // DocumentElement is still null here, so the declaration becomes the first
                        // node. With one left separator titled A, the output is <?xml
                        // version="1.0" encoding="utf-8"?><KeyFieldSkin><Separator Idx="0"
                        // Column="0" Title="A" /></KeyFieldSkin>.
                        XmlDocument GroupTitlesDoc = new XmlDocument();
                        System
                            .Xml.XmlDeclaration xmldecl = GroupTitlesDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                        GroupTitlesDoc.InsertBefore(xmldecl, GroupTitlesDoc.DocumentElement);
                        XmlElement XmlRoot = GroupTitlesDoc.CreateElement("KeyFieldSkin");
                        GroupTitlesDoc.AppendChild(XmlRoot);
                        ArrayList attributes = CreateXmlElements(GroupTitlesDoc, tobeSaveFields);

                        // With no separators, an empty string is stored rather than a bare root,
                        // and DisplayAssignedFields skips that through its length check.
                        if (attributes.Count > 0)
                        {
                            foreach (XmlElement attri in attributes)
                            {
                                XmlRoot.AppendChild(attri);
                            }
                            mUdfAccess.ModifyKeyFieldDefinitionList(keyFieldDefFile, idx, tobeSaveFields, GroupTitlesDoc.OuterXml);
                        }
                        else
                        {
                            mUdfAccess.ModifyKeyFieldDefinitionList(keyFieldDefFile, idx, tobeSaveFields, "");
                        }

                        // Only users with the UDF modify right also write each field's description
                        // to the UDF setup, keyed by KeyFieldFakeKey.
                        if (CurrentUser.Rights.UdfModify.Value == true) //for the description of the udfs.
                        {
                            if (tobeSaveFields != null && tobeSaveFields.Count > 0)
                            {
                                foreach(KeyFieldDefinition  ukfd in tobeSaveFields)
                                {
                                    SetUDFDesciption( mUdfAccess, ukfd.KeyFieldFakeKey, ukfd.KeyFieldDescriptionValue);
                                }
                            }
                        }
                    }

                }
                catch (Exception e1)
                {
				    // A failure for one list is dropped so the remaining lists are still saved;
				    // idx still advances below.
				    string ignore = e1.Message;
                }
                idx++;
            }
        }
        else
        {
            return;
        }

        this.KeyFieldsGridView.SelectedIndex = -1;
        // After saving, the grid reloads with no selection and the editor gives way to the main
        // key fields panel.
        LoadKeyFields(true);
        this.MainKeyFieldsPanel.Visible = true;
        this.KeyFieldsPanel.Visible = false;
        this.SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_KEY_FLD", true);
        this.keyFieldsMenu.Visible = false;
        this.keyFieldsMenu.Items[0].Selected = true;
    }

    /// <summary>
    /// Builds one Separator element per group title field, that is, per non-UDF field with CodeId 6
    /// and TypeId 6. Idx counts from 0 separately in each column in field order, Column is "0" for
    /// left or "1" for right, and Title is the field's description. Left titles A and B plus right
    /// title C give (0, 0, A), (1, 0, B) and (0, 1, C), and a null or empty list gives none.
    /// </summary>
    private ArrayList CreateXmlElements(XmlDocument doc, UdfDefinitionList udfs)
    {
        ArrayList attributes = new ArrayList();
        if (udfs != null && udfs.Count > 0)
        {
            ArrayList lefttextandidxs = new ArrayList();
            ArrayList righttextandidxs = new ArrayList();

            foreach (KeyFieldDefinition  udf in udfs)
            {
                if (!udf.IsUdfField)
                {
                    if (udf.CodeId == 6 && udf.TypeId == 6)
                    {
                        if (!udf.RightColumn)
                        {
                            lefttextandidxs.Add(udf);
                        }
                        else
                        {
                            righttextandidxs.Add(udf);
                        }
                    }
                }
            }
            for (int i = 0; i < lefttextandidxs.Count; ++i)
            {
                object obj = lefttextandidxs[i];
                if (obj != null)
                {
                    KeyFieldDefinition  udf = obj as KeyFieldDefinition ;
                    XmlElement att = doc.CreateElement("Separator");
                    XmlAttribute idx = doc.CreateAttribute("Idx");
                    idx.Value = i.ToString();
                    att.Attributes.Append(idx);
                    XmlAttribute column = doc.CreateAttribute("Column");
                    column.Value = "0";
                    att.Attributes.Append(column);
                    XmlAttribute text = doc.CreateAttribute("Title");
                    text.Value = udf.KeyFieldDescriptionValue;
                    att.Attributes.Append(text);
                    attributes.Add(att);
                }
            }

            for (int i = 0; i < righttextandidxs.Count; ++i)
            {
                object obj = righttextandidxs[i];
                if (obj != null)
                {
                    KeyFieldDefinition  udf = obj as KeyFieldDefinition ;
                    XmlElement att = doc.CreateElement("Separator");
                    XmlAttribute idx = doc.CreateAttribute("Idx");
                    idx.Value = i.ToString();
                    att.Attributes.Append(idx);
                    XmlAttribute column = doc.CreateAttribute("Column");
                    column.Value = "1";
                    att.Attributes.Append(column);
                    XmlAttribute text = doc.CreateAttribute("Title");
                    text.Value = udf.KeyFieldDescriptionValue;
                    att.Attributes.Append(text);
                    attributes.Add(att);
                }
            }

        }
        return attributes;
    }

    /// <summary>
    /// Clears every check box and then, if a checked index is stored in Session, checks the box of
    /// the grid's SelectedRow. The stored index only decides whether to do so; with -1 or nothing
    /// stored, the grid selection is cleared instead.
    /// </summary>
    public void KeyFieldsGridView_OnSelectedIndexChanged(Object sender, EventArgs e)
    {        
        foreach (GridViewRow tempRow in KeyFieldsGridView.Rows)
        {
            ((CheckBox)tempRow.FindControl("SelectKeyField")).Checked = false;
        }

        int selectedIdx = -1;
        if (Session[KFSelectedKFIndexSessionId] != null)
        {
            selectedIdx = Convert.ToInt32(Session[KFSelectedKFIndexSessionId]);
        } 

        if (selectedIdx != -1)
        {
            CheckBox c = (CheckBox)KeyFieldsGridView.SelectedRow.FindControl("SelectKeyField");
            c.Checked = true;
        }
        else
        {
            KeyFieldsGridView.SelectedIndex = selectedIdx;
        }
    }

    /// <summary>
    /// Stores the DataItemIndex of the row whose box raised the event and is now checked, or -1
    /// when it was unchecked. Delete is offered only for a checked list that is neither the default
    /// list nor read-only for the current user.
    /// </summary>
    protected void KeyFieldsGridView_CheckedChanged(Object sender, EventArgs e)
    {
        int selectedIdx = -1;
        foreach (GridViewRow tempRow in KeyFieldsGridView.Rows)
        {
            CheckBox c = (CheckBox)tempRow.FindControl("SelectKeyField");
            if (sender == c && c.Checked)
            {
                selectedIdx = tempRow.DataItemIndex;
                break;
            }
        }
        Session[KFSelectedKFIndexSessionId] = selectedIdx;

        //Don't allow user to delete "read only" keyfields lists
        bool curUserHasKeyfieldsRO = isCheckedItemReadOnly(selectedIdx);

        KeyFieldsDeleteButton.Enabled = ((selectedIdx > -1) && (!isCheckedItemDefaultList()) && (!curUserHasKeyfieldsRO));
        KeyFieldsDeleteButton2.Enabled = ((selectedIdx > -1) && (!isCheckedItemDefaultList()) && (!curUserHasKeyfieldsRO));
    }

    /// <summary>
    /// Also serves as the OK button of the duplicate message: while that message shows it only
    /// hides it and returns to the editor; otherwise it leaves the editor for the main panel
    /// without saving.
    /// </summary>
    protected void KeyFieldsCancelButton_Click(Object sender, EventArgs e)
    {
        if (this.KeyFieldsDupeErrorMessage.Visible == true)
        {
            DisplayKeyFieldsDupeErrorMessage(false);
        }
        else
        {
            this.MainKeyFieldsPanel.Visible = true;
            this.KeyFieldsPanel.Visible = false;
            this.SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_KEY_FLD", true);
            this.keyFieldsMenu.Visible = false;
            this.keyFieldsMenu.Items[0].Selected = true;
        }
    }

    /// <summary>
    /// Formula style takes priority over data type. Alphanumeric data becomes yesno or table,
    /// numeric and date map directly, and any other type falls back to alphanumeric, with
    /// _mandatory appended when required. A mandatory numeric UDF gives
    /// ../images/Content/UDFs/ICO_UDF_numeric_mandatory_16.gif.
    /// </summary>
    private static string GetImageUrl(UdfDefinition udfDef)
    {
        string imageUrl = "";
        if (udfDef.FormulaStyle)
            imageUrl += "formula";
        else if (udfDef.DataType == UdfDataType.Alphanumeric)
        {         
            if (udfDef.YesNoStyle)
                imageUrl += "yesno";
            else 
                imageUrl += "table";
        }
        else if (udfDef.DataType == UdfDataType.Numeric)
            imageUrl += "numeric"; 
        else if (udfDef.DataType == UdfDataType.DateTime)
            imageUrl += "date";
        else
            imageUrl += "alphanumeric";            
        
        if (udfDef.Mandatory)
            imageUrl += "_mandatory";        
        return "../images/Content/UDFs/ICO_UDF_" + imageUrl + "_16.gif";
    }

    #region SSRS and System Options


    /// <summary>
    /// Opens the user group options view and calls both cancel handlers with null arguments;
    /// btnSysOpCancel_Click puts the options control into view mode with freshly loaded settings.
    /// </summary>
    private void LoadSystemOptions()
    {
        CheckSessionExpiry();
        PreferencesMultiView.SetActiveView(UserGroupOptionsSettingsView);
        this.SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_USER_GROUP_OPTIONS", true);

        btnSysOpCancel_Click(null, null);
        btnSysOpSsrsCancel_Click(null, null);
    }

    #region System Options Events
    /// <summary>
    /// Puts the options control into modify mode and swaps the view buttons for save and cancel.
    /// </summary>
    protected void btnSysOpModify_Click(object sender, EventArgs e)
    {
        divSysOpEditButtons.Visible = true;
        divSysOpViewButtons.Visible = false;
        ctrlSysOptions.Mode = RenvaZa.Content.Controls.PageState.Modify;
    }

    /// <summary>
    /// Returns to view mode only when SaveSettings reports success; otherwise the control stays in
    /// modify mode with the user's edits.
    /// </summary>
    protected void btnSysOpSave_Click(object sender, EventArgs e)
    {
        if (ctrlSysOptions.SaveSettings() == true)
        {
            btnSysOpCancel_Click(sender, e);
        }
    }

    /// <summary>
    /// Reloading the settings in view mode discards any unsaved edits, which is why save reuses
    /// this handler after a successful save.
    /// </summary>
    protected void btnSysOpCancel_Click(object sender, EventArgs e)
    {
        ctrlSysOptions.Mode = RenvaZa.Content.Controls.PageState.View;
        ctrlSysOptions.LoadSettings();
        divSysOpEditButtons.Visible = false;
        divSysOpViewButtons.Visible = true;
    }
    #endregion

    #region System Options Events
    /// <summary>
    /// hdfSysOpViewMessage holds the name of the pending change the message was raised for,
    /// compared case-insensitively. Yes passes false to the matching handler, and for
    /// multi-currency it also forwards the add-currency check box.
    /// </summary>
    protected void btnSysOpViewMsgYes_Click(object sender, EventArgs e)
    {
        if (string.Compare(hdfSysOpViewMessage.Value, "OnFiscalYearChanging", true) == 0)
        {
            ctrlSysOptions.OnFiscalYearChanged(false);
        }
        else if (string.Compare(hdfSysOpViewMessage.Value, "OnCorporateCurrencyChanging", true) == 0)
        {
            ctrlSysOptions.OnCorporateCurrencyChanged(false);
        }
        else if (string.Compare(hdfSysOpViewMessage.Value, "OnMultiCurrencyEnabling", true) == 0)
        {
            ctrlSysOptions.OnMulitCurrencyEnabled(false, chkAddCurrencyField.Checked);
        }

        panSysOpViewHeader_Message.Visible = false;
        panSysOpViewHeader_Action.Visible = true;
    }

    /// <summary>
    /// Mirrors the Yes handler with the flag set to true and the add-currency argument always
    /// false. An unknown marker changes nothing but still closes the message.
    /// </summary>
    protected void btnSysOpViewMsgNo_Click(object sender, EventArgs e)
    {
        if (string.Compare(hdfSysOpViewMessage.Value, "OnFiscalYearChanging", true) == 0)
        {
            ctrlSysOptions.OnFiscalYearChanged(true);
        }
        else if (string.Compare(hdfSysOpViewMessage.Value, "OnCorporateCurrencyChanging", true) == 0)
        {
            ctrlSysOptions.OnCorporateCurrencyChanged(true);
        }
        else if (string.Compare(hdfSysOpViewMessage.Value, "OnMultiCurrencyEnabling", true) == 0)
        {
            ctrlSysOptions.OnMulitCurrencyEnabled(true, false);
        }

        panSysOpViewHeader_Message.Visible = false;
        panSysOpViewHeader_Action.Visible = true;
    }
    /// <summary>
    /// Stores the marker that the Yes and No handlers dispatch on, shows the control's fiscal year
    /// message and hides the action header. It also hides the add-currency span, since that check
    /// box is only read for the multi-currency prompt.
    /// </summary>
    protected void ctrlSysOptions_FiscalYearChanging(object sender, EventArgs e)
    {
        hdfSysOpViewMessage.Value = "OnFiscalYearChanging";
        lblSysOpViewMessage.Text = ctrlSysOptions.GetMessage(RenvaZa.Content.Controls.Pref_SysOptions.MessageId.ChangeFiscalYear);
        panSysOpViewHeader_Message.Visible = true;
        spanAddCurrency.Visible = false;
        panSysOpViewHeader_Action.Visible = false;
    }
    #endregion

   
    #endregion
}
}
