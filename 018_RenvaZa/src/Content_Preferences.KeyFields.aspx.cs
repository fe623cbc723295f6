/*
 * Builds the key field list part of a preferences page: it lists the saved key field lists in a
 * grid, opens one list (or a new, empty one) in an edit panel, and produces the layout string that
 * the client uses to draw a list's assigned fields. LoadKeyFields fills the grid and stores the
 * sorted option list in Session under KeyFieldsSessionVarID. Later handlers index that stored list
 * by grid row number, so grid order and session order must match. Session also holds the
 * default-list row index, the checked row index, the opened row index and the definition list
 * being edited, and the default-list checks compare those indices.
 */
using RenvaZa.Comparers;
using RenvaZa.Preferences.KeyFields;
using Valraria.Data;
using Valraria.Portal.Shared;
using System;
using Group = Valraria.Data.Group;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;

namespace RenvaZa {
public partial class Content_Preferences : RenvaZa.MaxAdminContentPage
{
    /// <summary>
    /// Copies the items into an ArrayList, sorts that copy with the display-name comparer, then
    /// rebuilds a new UdfSetupTableItemList in sorted order. The argument's own order is left as it
    /// was.
    /// </summary>
    UdfSetupTableItemList SortUdfSetupTableItemListByDisplayName(UdfSetupTableItemList udfSetupTableItemList)
    {
        ArrayList arrUdf = new ArrayList(udfSetupTableItemList);

        arrUdf.Sort(new UdfSetupTableItemDisplayNameComparer());

        UdfSetupTableItemList newListUdf = new UdfSetupTableItemList();
        foreach (UdfSetupTableItem item in arrUdf) newListUdf.Add(item);
        return newListUdf;
    }

    /// <summary>
    /// Same copy, sort and rebuild approach as the UDF sorter, but ordered by
    /// OpportunityStageComparer; the result is a new list.
    /// </summary>
    OpportunityStageList SortOpportunityStageList(OpportunityStageList OpportunityStageList)
    {
        ArrayList arrUdf = new ArrayList(OpportunityStageList);

        arrUdf.Sort(new OpportunityStageComparer());

        OpportunityStageList newListUdf = new OpportunityStageList();
        foreach (OpportunityStage item in arrUdf) newListUdf.Add(item);
        return newListUdf;
    }

    /// <summary>
    /// Rebuilds the key field list grid and records which row matches the currently selected key
    /// field so the caller can reselect it.
    /// </summary>
    void LoadKeyFields(bool reload = false)
    {
        PreferencesMultiView.SetActiveView(KeyFieldsView);
        SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_KEY_FLD", true);

        // Clears the cached per-entry-type UDF lists, so the next EntryTypeUdfLists built from
        // this Session reads fresh data.
        EntryTypeUdfLists.ClearCache(Session);

        // ----------------- Create lists for page controls -------------------
        OptionAccess KeyFieldListAccess = CreateOptionAccess();
        OptionList items = new OptionList();
        items = SortOptionList(KeyFieldListAccess.ReadAllKeyFieldListLists());

        // Edit, checkbox and delete handlers read this list by grid row index, so it must hold the
        // same sorted order as the rows bound below.
        Session[KeyFieldsSessionVarID] = items;

        // Set up the data source
        DataTable dt = new DataTable();
        DataColumn[] cols = new DataColumn[]
        { 
            new DataColumn("sel", System.Type.GetType("System.Boolean")),  
            new DataColumn("id", System.Type.GetType("System.String")),
            new DataColumn("Name", System.Type.GetType("System.String")),
            new DataColumn("Requested By", System.Type.GetType("System.String"))
        };
        dt.Columns.AddRange(cols);

        // In single-module mode the grid is given a fixed scroll height, and a close button is
        // shown.
        if (Session["__SingleModule__"] != null && (bool)Session["__SingleModule__"] == true)
        {
            tableWrapperKeyFields.Style.Add("max-height", "370px");
            tableWrapperKeyFields.Style.Add("overflow", "auto");
            btnCloseKeyFields.Visible = true;
            keyFieldsWrapper.Style.Add("min-height", "452px");
        }

        UdfAccess KeyFieldListUdfAccess = CreateUdfAccess();
        UserAccess UserAccess = CreateUserAccess();
        GroupAccess GroupAccess = CreateGroupAccess();

        // Fills iTypedKeyFieldLists, which IsRelatedTo reads below, so this must run before the
        // entry-type lookup.
        LoadTypedKeyFieldListsInfo(KeyFieldListAccess);

        bool isDefault = Request.QueryString["IsDefault"] != null && Request.QueryString["IsDefault"].ToLower() == "true";

        string fieldName = string.Empty;
        // With a key selected, the list's display name is used to find its grid row. If that name
        // is empty and the query string has IsDefault=true, the name comes from the related option
        // instead, and selectedKeyFieldType becomes the first of the six typed lists (checked in
        // order 0 to 5) that contains the key. If none contains it, the type is left unchanged.
        if (selectedKeyFieldKey.Length > 0)
        {
            KeyFieldDefinitionList kflist = KeyFieldListUdfAccess.ReadKeyFieldDefinitionList(selectedKeyFieldKey, selectedKeyFieldType);
            fieldName = kflist.DisplayName;

            if (fieldName.Length == 0 & isDefault)
            {
                OptionList keyFieldList = KeyFieldListAccess.ReadRelatedKeyFieldListList(selectedKeyFieldKey);
                foreach (Option item in keyFieldList)
                {
                    if (selectedKeyFieldKey.Length > 0 && (selectedKeyFieldKey == item.FieldValue))
                    {
                        fieldName = item.DisplayValue;
                        if (this.IsRelatedTo(item, 0))
                        {
                            selectedKeyFieldType = 0;
                        }
                        else if (this.IsRelatedTo(item, 1))
                        {
                            selectedKeyFieldType = 1;
                        }
                        else if (this.IsRelatedTo(item, 2))
                        {
                            selectedKeyFieldType = 2;
                        }
                        else if (this.IsRelatedTo(item, 3))
                        {
                            selectedKeyFieldType = 3;
                        }
                        else if (this.IsRelatedTo(item, 4))
                        {
                            selectedKeyFieldType = 4;
                        }
                        else if (this.IsRelatedTo(item, 5))
                        {
                            selectedKeyFieldType = 5;
                        }
                    }
                }
            }

        }

        // Add the data
        int kflSelectedIndex = 0;
        // Builds one row per option. If several options are flagged Default, the last one's index
        // is the one kept in Session.
        foreach (Option item in items)
        {
            DataRow dr = dt.NewRow();

            KeyFieldDefinitionList kflist = KeyFieldListUdfAccess.ReadKeyFieldDefinitionList(item.FieldValue, 9999);

            dr["sel"] = false;
            dr["id"] = item.FieldValue;
            // Names are HTML-encoded before binding, which is why the match below encodes
            // fieldName before comparing it with this cell.
            dr["Name"] = Server.HtmlEncode(item.DisplayValue);


            if (item.Default)
            {
                Session["__defaultkeyfieldslistidx"] = kflSelectedIndex;
            }

            dr["Requested By"] = Server.HtmlEncode(UserAccess.GetUsersFriendlyNameByKey(kflist.RequestedBy.Value));

            dt.Rows.Add(dr);


            // Example: rows "A", "B", "C" with fieldName "B" set selectedKeyFieldListIndex to 1.
            // When the key is set but no name was found, the index falls back to 0.
            if (selectedKeyFieldKey.Length > 0 && fieldName.Length > 0 && Server.HtmlEncode(fieldName).CompareTo(dr["Name"]) == 0)
            {
                selectedKeyFieldListIndex = kflSelectedIndex;
            }
            else if (selectedKeyFieldKey.Length > 0 && fieldName.Length == 0)
            {
                selectedKeyFieldListIndex = 0;
            }
            kflSelectedIndex++;
        }

        KeyFieldsGridView.AutoGenerateColumns = false;
        KeyFieldsGridView.DataSource = dt;
        // The "id" column is the data key, so each grid row carries its option's FieldValue.
        KeyFieldsGridView.DataKeyNames = new string[] { "id" };
        KeyFieldsGridView.DataBind();

        KFActionsMultiView2.Visible = (dt.Rows.Count > 0);

        // Delete is enabled only when a grid row is selected, the checked row isn't the default
        // list and the grid has rows.
        KeyFieldsDeleteButton.Enabled = (KeyFieldsGridView.SelectedIndex > -1 && !isCheckedItemDefaultList() && dt.Rows.Count > 0);

        KeyFieldsDeleteButton2.Enabled = (KeyFieldsGridView.SelectedIndex > -1 && !isCheckedItemDefaultList() && dt.Rows.Count > 0);

        keyFieldsMenu.Visible = false;
    }



    //check if the given OptionList is ralated to the given entry type
    private bool IsRelatedTo(Option kfList, int nEntryType)
    {
        // Matches by FieldValue against the list stored for nEntryType. It returns false when no
        // entry matches, and needs LoadTypedKeyFieldListsInfo to have filled that slot.
        foreach (object item in iTypedKeyFieldLists[nEntryType])
        {
            if (((Option)item).FieldValue == kfList.FieldValue)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Fills the six iTypedKeyFieldLists slots: 0 and 1 for a company with LeadStatus 1 then 0, 2
    /// and 3 for an individual, 4 and 5 for a contact. The same entity object is reused with
    /// LeadStatus changed between reads, so each pair must be read in this order.
    /// </summary>
    void LoadTypedKeyFieldListsInfo(OptionAccess iOptionAccess)
    {
        Company company = new Company();
        Individual individual = new Individual();
        Contact contact = new Contact();
        AbEntryAccess iEntryAccess = CreateAbEntryAccess();
        company.LeadStatus.Value = 1;
        iTypedKeyFieldLists[0] = iEntryAccess.ReadKeyFieldListList(company, iOptionAccess);
        company.LeadStatus.Value = 0;
        iTypedKeyFieldLists[1] = iEntryAccess.ReadKeyFieldListList(company, iOptionAccess);
        individual.LeadStatus.Value = 1;
        iTypedKeyFieldLists[2] = iEntryAccess.ReadKeyFieldListList(individual, iOptionAccess);
        individual.LeadStatus.Value = 0;
        iTypedKeyFieldLists[3] = iEntryAccess.ReadKeyFieldListList(individual, iOptionAccess);
        contact.LeadStatus.Value = 1;
        iTypedKeyFieldLists[4] = iEntryAccess.ReadKeyFieldListList(contact, iOptionAccess);
        contact.LeadStatus.Value = 0;
        iTypedKeyFieldLists[5] = iEntryAccess.ReadKeyFieldListList(contact, iOptionAccess);
    }


    /// <summary>
    /// Returns true (read-only) for -1 or when the current user lacks full access to the owner of
    /// the list at that index in the session list.
    /// </summary>
    private bool isCheckedItemReadOnly(int selIndex)
    {
        if (selIndex != -1)
        {
            Option item = ((OptionList)Session[KeyFieldsSessionVarID])[selIndex];
            KeyFieldDefinitionList kflist = CreateUdfAccess().ReadKeyFieldDefinitionList(item.FieldValue, 9999);
            return !CheckFullAccess(kflist.Owner.Value);
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Compares the checked row index with the default-list index. The fallbacks -1 and -2 never
    /// match each other, so an unset value in either session slot yields false.
    /// </summary>
    private bool isCheckedItemDefaultList()
    {
        int selIndex = -1;
        int defaultKFIndex = -2;

        if (Session[KFSelectedKFIndexSessionId] != null)
        {
            selIndex = Convert.ToInt32(Session[KFSelectedKFIndexSessionId]);
        }
        if (Session["__defaultkeyfieldslistidx"] != null)
        {
            defaultKFIndex = Convert.ToInt32(Session["__defaultkeyfieldslistidx"]);
        }

        return (selIndex == defaultKFIndex);
    }

    /// <summary>
    /// Same comparison for the opened row. The fallbacks -2 and -3 differ, so an unset value yields
    /// false. KeyFieldsAddButton_Click clears the opened index, so a new list never counts as the
    /// default.
    /// </summary>
    private bool isOpenedItemDefaultList()
    {
        int defaultKFIndex = -2;
        int openedKFIndex = -3;

        if (Session["__defaultkeyfieldslistidx"] != null)
        {
            defaultKFIndex = Convert.ToInt32(Session["__defaultkeyfieldslistidx"]);
        }
        if (Session["__openedkeyfieldslistidx"] != null)
        {
            openedKFIndex = Convert.ToInt32(Session["__openedkeyfieldslistidx"]);
        }

        return (openedKFIndex == defaultKFIndex);
    }

    /// <summary>
    /// Sets both ReadOnly and Enabled on the text boxes. The read access dropdown is not touched
    /// here; SetupAccessRightsEnableEvents governs it.
    /// </summary>
    void enableKeyFieldEditing(bool enable)
    {
        ListNameText.ReadOnly = !enable;
        ListNameText.Enabled = enable;
        DescriptionText.ReadOnly = !enable;
        DescriptionText.Enabled = enable;
        OwnerDropDownList.Enabled = enable;
        RequestedByDownList.Enabled = enable;
    }

    protected void keyFieldsMenu_MenuItemClick(object sender, MenuEventArgs e)
    {
        // Until the list has a name, tab switching is refused, and the first menu item (Details)
        // is reselected.
        if (ListNameText.Text.Length <= 0)
        {
            keyFieldsMenu.Items[0].Selected = true;
            return;
        }

        MenuItem kfMenuItem = e.Item;
        // "Details" shows the field table and hides both layout panels; "Layout" does the reverse.
        // Any other value changes nothing.
        switch (kfMenuItem.Value)
        {
            case "Details":
                {
                    KeyFieldsTable.Visible = true;
                    layoutMgmtPanel.Visible = false;
                    KeyFieldsForm.Update();
                    layoutPanel1.Visible = false;
                    break;
                }
            case "Layout":
                {
                    KeyFieldsTable.Visible = false;
                    layoutMgmtPanel.Visible = true;
                    KeyFieldsForm.Update();
                    layoutPanel1.Visible = true;


                    break;
                }
        }

    }



    protected void ddlKeyFieldsType_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (Session[KeyFieldsSessionVarID] == null)
        {
            throw new RenvaZa.SessionExpiredException();
        }

        // A list counts as default if either the checked or the opened row is the default index.
        // That flag is passed both to EntryTypeUdfLists and to the layout builder.
        bool isDefaultList = isCheckedItemDefaultList() || isOpenedItemDefaultList();
        EntryTypeUdfLists entryTypeUdfLists = new EntryTypeUdfLists(Session, CreateUdfAccess(), CreateDetailFieldAccess(), isDefaultList);

        UdfDefinitionList AssignedFieldsList = entryTypeUdfLists.GetAssignedFields(Server.UrlDecode(this.ddlKeyFieldsType.SelectedValue));
        KeyFieldDefinitionList KfItemList = CreateUdfAccess().ReadKeyFieldDefinitionList(Server.UrlDecode(this.ddlKeyFieldsType.SelectedValue), 9999);
        EntryTypeUdfList Types = entryTypeUdfLists.GetUdfListByKeyFieldListKey(Server.UrlDecode(this.ddlKeyFieldsType.SelectedValue));
        // The group titles are stored as XML under the key field list key of the chosen entry
        // type.
        string TitlesString = CreateUdfAccess().ReadKeyFieldListGroupTitles(Types.KeyFieldListKey);

        List<KeyFieldGroupTitle> TitleTextsLeft = new List<KeyFieldGroupTitle>();
        List<KeyFieldGroupTitle> TitleTextsRight = new List<KeyFieldGroupTitle>();
        try
        {
            // Expected shape: a KeyFieldSkin root with Separator children that carry Idx, Column
            // and Title attributes. Example: Separator Idx="0" Column="0" Title="Main" adds (0,
            // "Main") to the left titles; any Column other than "0" goes to the right. If parsing
            // throws, the catch ends it, and titles read before the failure are kept.
            if (TitlesString.Length > 0)
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(TitlesString);
                foreach (XmlNode node in xmlDoc.ChildNodes)
                {
                    if (node.Name == "KeyFieldSkin")
                    {
                        foreach (XmlNode titleNode in node.ChildNodes)
                        {
                            if (titleNode.Name == "Separator")
                            {
                                string GroupTitleIndex = titleNode.Attributes["Idx"].Value;
                                string GroupTitleColumn = titleNode.Attributes["Column"].Value;
                                string GroupTitleText = titleNode.Attributes["Title"].Value;
                                KeyFieldGroupTitle titleText = new KeyFieldGroupTitle(int.Parse(GroupTitleIndex), GroupTitleText);
                                if (GroupTitleColumn == "0")
                                    TitleTextsLeft.Add(titleText);
                                else
                                    TitleTextsRight.Add(titleText);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception)
        { }


        string skin = "";
        UdfDefinitionList LeftUdfDefinitionList = new UdfDefinitionList();
        UdfDefinitionList RightUdfDefinitionList = new UdfDefinitionList();
        // Splits the assigned fields into the two layout columns by RightColumn, keeping their
        // original order within each column.
        foreach (Valraria.Data.KeyFieldDefinition item in AssignedFieldsList)
        {
            if (item.RightColumn)
            {
                RightUdfDefinitionList.Add(item);
            }
            else
            {
                LeftUdfDefinitionList.Add(item);
            }
        }


        // The left column's records come first, then the right's, joined into one string for the
        // client to read from the hidden field.
        skin += GetAssignedFieldNameListForTypeChange(LeftUdfDefinitionList, TitleTextsLeft, isDefaultList);
        skin += GetAssignedFieldNameListForTypeChange(RightUdfDefinitionList, TitleTextsRight, isDefaultList);

        HiddenFieldForLoading.Value = skin;


    }


    /// <summary>
    /// Encodes one column's fields as records of five parts joined by "__##__", each ending with
    /// "__||__": UDF key (or "undefined"), name, type id, description, and RightColumn as TRUE or
    /// FALSE. Example: left UDF "k1" named "Phone" with type 5 and no description gives
    /// "k1__##__Phone__##__5__##____##__FALSE__||__".
    /// </summary>
    string GetAssignedFieldNameListForTypeChange(UdfDefinitionList assignedFieldsList, List<KeyFieldGroupTitle> TitleTexts, bool isDefaultList)
    {
        UdfAccess UdfAccess = CreateUdfAccess();

        string skin = "";
        int groupsAdded = 0;
        for (int i = 0; i < assignedFieldsList.Count; i++)
        {
            KeyFieldDefinition udf = assignedFieldsList[i] as KeyFieldDefinition;

            string fieldName = udf.FieldName;
            int typeId = udf.TypeId;

            // newType depends only on the type dropdown's index, so it is the same for every field
            // in this call. Default lists map index 0,1,2,3 to 1,2,3,5. Team edition maps 0 to 2
            // to 1, then 3,4,5 to 2,3,5. Otherwise 0 to 5 map to 1, then 6,7,8 to 2,3,5. Example:
            // default list, index 3 gives 5. Any other index leaves -1.
            int newType = -1;
            int selIndex = ddlKeyFieldsType.SelectedIndex;
            if (isDefaultList)
            {
                if (selIndex == 0)
                {
                    newType = 1;
                }
                else if (selIndex == 1)
                {
                    newType = 2;
                }
                else if (selIndex == 2)
                {
                    newType = 3;
                }
                else if (selIndex == 3)
                {
                    newType = 5;
                }
            }
            else
            {
                if (Valraria.Portal.Shared.Editions.IsTeamEdtion())
                {
                    if (selIndex >= 0 && selIndex < 3)
                    {
                        newType = 1;
                    }
                    else if (selIndex == 3)
                    {
                        newType = 2;
                    }
                    else if (selIndex == 4)
                    {
                        newType = 3;
                    }
                    else if (selIndex == 5)
                    {
                        newType = 5;
                    }
                }
                else
                {

                    if (selIndex >= 0 && selIndex < 6)
                    {
                        newType = 1;
                    }
                    else if (selIndex == 6)
                    {
                        newType = 2;
                    }
                    else if (selIndex == 7)
                    {
                        newType = 3;
                    }
                    else if (selIndex == 8)
                    {
                        newType = 5;
                    }
                }
            }


            string GroupTitleText = "";
            // groupsAdded counts the group rows seen so far in this column, so the n-th such row
            // (counting from 0) takes the title whose Idx is n.
            if (typeId == 99999)
            {
                GroupTitleText = GetGroupTitleText(TitleTexts, groupsAdded);
                groupsAdded++;
            }

            // A group row with a title becomes a "__grp" record with type 99998. A group row
            // without a title falls through and is written as an ordinary field.
            if (GroupTitleText.Length > 0)
            {
                skin += string.Format("{0}__##__{1}__##__{2}__##__{3}__##__{4}__||__", udf.IsUdfField ? udf.Key : "undefined", "__grp", 99998, GroupTitleText, udf.RightColumn.ToString().ToUpperInvariant());
            }
            else
            {
                // display name if udf or basic field
                if (string.IsNullOrEmpty(fieldName))
                {
                    // Fields with no stored name take one derived from newType and the type id.
                    fieldName = EntryTypeUdfList.getFieldNameForBasicField(newType, typeId);
                }

                // These three checks drop certain system fields from the layout depending on the
                // edition or territory management. A dropped field adds no record and does not
                // advance groupsAdded.
                if (newType == (int)Valraria.Common.FieldType.Company &&
                    udf.IsUdfField == false &&
                    (typeId == (int)Valraria.Common.SystemFields.Status || typeId == (int)Valraria.Common.SystemFields.Industry) &&  // status/industry
                    !Valraria.Portal.Shared.Editions.isTerritoryManagementAvailable(Session))
                {
                    continue;
                }

                if ((newType == (int)Valraria.Common.FieldType.Person) &&
                    udf.IsUdfField == false &&
                    (typeId == (int)Valraria.Common.SystemFields.PersonalWebsite || typeId == (int)Valraria.Common.SystemFields.PersonalAddress) &&    //personal website/personal address
                    Valraria.Portal.Shared.Editions.IsTeamEdtion())
                {
                    continue;
                }

                if ((newType == (int)Valraria.Common.FieldType.Company) &&
                    typeId == 59900 &&
                    Valraria.Portal.Shared.Editions.IsTeamEdtion())
                {
                    continue;
                }

                string retrievedDecription = "";

                // Only UDF fields carry a description; other fields write an empty fourth part.
                if (udf.IsUdfField)
                {
                    retrievedDecription = GetUDFDesciption(UdfAccess, udf.Key);
                }

                skin += string.Format("{0}__##__{1}__##__{2}__##__{3}__##__{4}__||__", udf.IsUdfField ? udf.Key : "undefined", fieldName, typeId, retrievedDecription, udf.RightColumn.ToString().ToUpperInvariant());
            }

        }
        return skin;
    }

    /// <summary>
    /// Returns the first title whose Index equals index, or "" if none does; an empty result means
    /// no group title for that row.
    /// </summary>
    private string GetGroupTitleText(List<KeyFieldGroupTitle> TitleTexts, int index)
    {
        foreach (KeyFieldGroupTitle text in TitleTexts)
        {
            if (text.Index == index)
                return text.Text;
        }
        return "";
    }

    /// <summary>
    /// Set the visibility of the key field Details table.
    /// </summary>
    /// <param name="selectedRowIndex">Index corresponding to the selected key field row</param>
    void SetKFDetailsVisibility(int selectedRowIndex)
    {

        // On first use the details state defaults to visible and is saved, so later calls read the
        // same setting.
        if (Session[KFDetailsVisibleStateSessionId] == null)
        {
            Session[KFDetailsVisibleStateSessionId] = true;
        }

        bool showKeyFieldDetails = Convert.ToBoolean(Session[KFDetailsVisibleStateSessionId]);

        //Show Details Panel
        this.DetailsRow1.Visible = showKeyFieldDetails;
        this.DetailsRow2.Visible = showKeyFieldDetails;
        this.DetailsRow3.Visible = showKeyFieldDetails;

        // When details are shown, editing is allowed only if neither the checked nor the opened
        // row is the default list, and the layout panels are hidden. Otherwise the layout panel
        // replaces the field table.
        if (showKeyFieldDetails)
        {
            KeyFieldsTable.Visible = true;
            enableKeyFieldEditing(!isCheckedItemDefaultList() && !isOpenedItemDefaultList());
            layoutMgmtPanel.Visible = false;
            layoutPanel1.Visible = false;
        }
        else
        {
            KeyFieldsTable.Visible = false;
            layoutMgmtPanel.Visible = true;
        }
    }

    protected void KeyFieldsGridView_Sorting(object sender, GridViewSortEventArgs e)
    {
        // Re-sorts only when the grid still holds a DataTable as its source. Any other source, or
        // none, leaves the grid unchanged.
        DataTable dt = KeyFieldsGridView.DataSource as DataTable;
        if (dt != null)
        {
            DataView dv = new DataView(dt);
            dv.Sort = (e.SortExpression + " " + ConvertSortDirectionToSql(e.SortDirection));
            KeyFieldsGridView.DataSource = dv;
            KeyFieldsGridView.DataBind();
        }
    }

    /// <summary>
    /// Maps the grid direction to the DataView sort keyword; for example, sorting "Name" ascending
    /// gives "Name ASC". Any other value yields an empty string.
    /// </summary>
    private string ConvertSortDirectionToSql(SortDirection sortDirection)
    {
        string newSortDirection = string.Empty;

        switch (sortDirection)
        {
            case SortDirection.Ascending:
                newSortDirection = "ASC";
                break;

            case SortDirection.Descending:
                newSortDirection = "DESC";
                break;
        }

        return newSortDirection;
    }

    protected void KeyFieldsGridView_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            e.Row.Style["cursor"] = "pointer";
        }

        // The row at the stored default index gets its checkbox disabled. Other rows with a
        // checkbox post back "Select$" plus the row index when clicked, which selects that row.
        int defaultIndex = -1;
        bool selectedPublicList = false;
        if (Session["__defaultkeyfieldslistidx"] != null)
        {
            defaultIndex = Convert.ToInt32(Session["__defaultkeyfieldslistidx"]);
            if (e.Row.RowIndex == defaultIndex)
            {
                selectedPublicList = true;
            }
        }

        if (selectedPublicList)
        {
            ((CheckBox)e.Row.FindControl("SelectKeyField")).Enabled = false;
        }
        else
        {
            if (e.Row.FindControl("SelectKeyField") != null)
            {
                ((CheckBox)e.Row.FindControl("SelectKeyField")).Attributes["onclick"] =
                      ClientScript.GetPostBackEventReference(this.KeyFieldsGridView,
                          "Select$" + e.Row.RowIndex.ToString());
            }
        }
    }

    /// <summary>
    /// Grants full access when the user may modify other users' private entries, when the owner key
    /// is the user's own key or one of the user's group keys, or when the owner is blank.
    /// </summary>
    private bool CheckFullAccess(string OwnerValue)
    {
        GroupList userGroupsLoggedIn = CreateGroupAccess().GetGroupListForLoggedInUser(LoginString);
        HashSet<string> userAndGroups = new HashSet<string>();

        userAndGroups.Add(CurrentUser.Key);
        foreach (Group group in userGroupsLoggedIn)
        {
            userAndGroups.Add(group.Key);
        }


        if (this.CurrentUser.Rights.AllowModifyOtherUsersPrivateEntries.Value
            || userAndGroups.Contains(OwnerValue)
            || OwnerValue == "")
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    protected void KeyFieldsAddButton_Click(object sender, EventArgs e)
    {
        if (Session[KeyFieldsSessionVarID] == null)
        {
            throw new RenvaZa.SessionExpiredException();
        }

        // Clearing both indices makes the default-list checks return false while the new list is
        // being built.
        Session["__openedkeyfieldslistidx"] = null;
        Session[KFSelectedKFIndexSessionId] = null;

        MainKeyFieldsPanel.Visible = false;
        KeyFieldsPanel.Visible = true;

        keyFieldsMenu.Visible = true;
        KeyFieldsTable.Visible = true;
        layoutPanel1.Visible = false;
        layoutMgmtPanel.Visible = false;

        enableKeyFieldEditing(true);

        SetFocus(ListNameText);
        ScrManager.SetFocus(ListNameText);
        KeyFieldsPanel.DefaultButton = "KeyFieldsSaveButton";


        //Set page section title
        SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_KEY_FLD_ADD", true);

        //Blank out the ListName text box

        this.ListNameText.Text = string.Empty;
        this.DescriptionText.Text = string.Empty;

        // Fills the owner, read access and requested-by dropdowns before the access script is
        // wired up; SetupAccessRightsEnableEvents reads the owner's selected index.
        BindOwnerReadAccessAndRequestor(this.OwnerDropDownList, this.ReadAccessDropDownList, this.RequestedByDownList);

        SetupAccessRightsEnableEvents(this.OwnerDropDownList, this.ReadAccessDropDownList, string.Format("controlKeyFieldsReadAccess('{0}','{1}');", OwnerDropDownList.ClientID, ReadAccessDropDownList.ClientID));

        // The Layout tab is added only while the menu has just its first item, so repeated opens
        // never add a second copy.
        if (keyFieldsMenu.Items.Count == 1)
        {
            keyFieldsMenu.Items.Add(new MenuItem("<span style='cursor:pointer;' id='KFLayoutTab' onclick='javascript:SwitchTab(1);'>" + Server.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_PREF_TAB_KEY_FIELDS", true)) + "<span>", "Layout"));
        }
        KeyFieldsSaveButton.Enabled = true;
        // add empty to first item
        RequestedByDownList.Items.Insert(0, new ListItem("", ""));
        RequestedByDownList.SelectedIndex = 0;

        CreatorInfo.Text = CurrentUser.DisplayName;

        // The new, empty definition list is kept in Session as the list being edited, and its key
        // seeds the field tree.
        KeyFieldDefinitionList newKFItemList = new KeyFieldDefinitionList();
        Session["__CurrentKFDefList"] = newKFItemList;
        PrepareKeyFieldsUdfTree(newKFItemList.Key, -3);
    }

    /// <summary>
    /// The same script runs on each owner change and once at startup, so the read access control
    /// starts in step with the owner. On the server, owner index 0 forces read access to its first
    /// item and disables it.
    /// </summary>
    private void SetupAccessRightsEnableEvents(DropDownList ddlOwner, DropDownList ddlReadAccess, string controlScript)
    {
        ddlOwner.Attributes.Add("onchange", controlScript);

        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "keyFieldsFullRead", controlScript, true);
        if (ddlOwner.SelectedIndex == 0)
        {
            ddlReadAccess.SelectedIndex = 0;
            ddlReadAccess.Enabled = false;
        }
    }

    /// <summary>
    /// Opens the list at the given grid row for editing; the row index doubles as the index into
    /// the session option list.
    /// </summary>
    private void ShowKeyFieldEditPage(int index)
    {
        if (Session[KeyFieldsSessionVarID] == null)
        {
            throw new RenvaZa.SessionExpiredException();
        }

        DisplayKeyFieldsDupeErrorMessage(false);

        // Marks the hidden field with "1", which the page's client side reads.
        HiddenFieldClearLists.Value = "1";

        if (index != -1)
        { //if click line but not checkbox, directly enter edit page

            MainKeyFieldsPanel.Visible = false;
            KeyFieldsPanel.Visible = true;
            keyFieldsMenu.Visible = true;

        }

        //Set page section title
        SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_KEY_FLD_MODIFY", true);

        // Both index updates must come before SetKFDetailsVisibility, because its editing check
        // reads them through the default-list tests.
        Session[KFSelectedKFIndexSessionId] = null;
        Session["__openedkeyfieldslistidx"] = index;

        SetKFDetailsVisibility(index);

        SetFocus(this.ListNameText);
        ScrManager.SetFocus(ListNameText);
        KeyFieldsPanel.DefaultButton = "KeyFieldsSaveButton";

        Option item = ((OptionList)Session[KeyFieldsSessionVarID])[index];
        UdfAccess UdfAccessHelper = CreateUdfAccess();
        UserAccess UserAccessHelper = CreateUserAccess();
        this.ListNameText.Text = item.DisplayValue;

        KeyFieldDefinitionList kfItemList = UdfAccessHelper.ReadKeyFieldDefinitionList(item.FieldValue, 9999);
        Session["__CurrentKFDefList"] = kfItemList;
        bool isFullRead = CheckFullAccess(kfItemList.Owner.Value);
        BindOwnerReadAccessAndRequestor(this.OwnerDropDownList, this.ReadAccessDropDownList, this.RequestedByDownList);

        // Each stored key missing from its bound dropdown is appended as a new item, showing the
        // user's friendly name, and selected, so the saved value still shows.
        if (!SelectDropDownItem(kfItemList.Owner.Value, this.OwnerDropDownList))
        {
            this.OwnerDropDownList.SelectedIndex = -1;
            ListItem newOwner = new ListItem(UserAccessHelper.GetUsersFriendlyNameByKey(kfItemList.Owner.Value), kfItemList.Owner.Value);
            newOwner.Selected = true;
            this.OwnerDropDownList.Items.Add(newOwner);
        }

        if (!SelectDropDownItem(kfItemList.Owner.Value, this.OwnerDropDownList))
        {
            this.OwnerDropDownList.SelectedIndex = -1;
            ListItem newOwner = new ListItem(UserAccessHelper.GetUsersFriendlyNameByKey(kfItemList.Owner.Value), kfItemList.Owner.Value);
            newOwner.Selected = true;
            this.OwnerDropDownList.Items.Add(newOwner);
        }

        if (!SelectDropDownItem(kfItemList.ReadAccess.Value, this.ReadAccessDropDownList))
        {
            this.ReadAccessDropDownList.SelectedIndex = -1;

            ListItem newReadAccess = new ListItem(UserAccessHelper.GetUsersFriendlyNameByKey(kfItemList.ReadAccess.Value), kfItemList.ReadAccess.Value);
            newReadAccess.Selected = true;
            this.ReadAccessDropDownList.Items.Add(newReadAccess);
        }

        if (!SelectDropDownItem(kfItemList.RequestedBy.Value, this.RequestedByDownList))
        {
            this.RequestedByDownList.SelectedIndex = -1;
            ListItem newRequestedBy = new ListItem(UserAccessHelper.GetUsersFriendlyNameByKey(kfItemList.RequestedBy.Value), kfItemList.RequestedBy.Value);
            newRequestedBy.Selected = true;
            this.RequestedByDownList.Items.Add(newRequestedBy);
        }
        this.DescriptionText.Text = UdfAccessHelper.GetKeyFieldDefinitionListDescription(item.FieldValue);

        CreatorInfo.Text = UserAccessHelper.GetUsersFriendlyNameByKey(kfItemList.Creator.Value);



        // Without full access, every field and the save button are disabled and the Layout tab is
        // removed. This runs after SetKFDetailsVisibility, so it overrides any editing that call
        // enabled.
        if (isFullRead)
        {
            SetupAccessRightsEnableEvents(this.OwnerDropDownList, this.ReadAccessDropDownList, string.Format("controlKeyFieldsReadAccess('{0}','{1}');", OwnerDropDownList.ClientID, ReadAccessDropDownList.ClientID));
            if (keyFieldsMenu.Items.Count == 1)
            {
                keyFieldsMenu.Items.Add(new MenuItem("<span style='cursor:pointer;' id='KFLayoutTab' onclick='javascript:SwitchTab(1);'>" + Server.HtmlEncode(m_StrResMgr.GetString(-1, "GEN_PREF_TAB_KEY_FIELDS", true)) + "<span>", "Layout"));
            }
            KeyFieldsSaveButton.Enabled = true;
        }
        else
        {
            this.DescriptionText.Enabled = false;
            this.ListNameText.Enabled = false;
            this.OwnerDropDownList.Enabled = false;
            this.ReadAccessDropDownList.Enabled = false;
            this.RequestedByDownList.Enabled = false;
            KeyFieldsSaveButton.Enabled = false;
            if (keyFieldsMenu.Items.Count == 2)
            {
                keyFieldsMenu.Items.RemoveAt(1);
            }
        }

        PrepareKeyFieldsUdfTree(item.FieldValue, index);
    }

    /// <summary>
    /// Grid edit requests open the edit panel for the row being edited.
    /// </summary>
    protected void KeyFieldsGridView_OnRowEditing(object sender, GridViewEditEventArgs e)
    {
        ShowKeyFieldEditPage(e.NewEditIndex);
    }

    /// <summary>
    /// Replaces in place each entry whose TypeId is -801, -802 or -803 with the first master entry
    /// whose TypeId is -2. If the master list has no such entry, the original stays.
    /// </summary>
    private void ReplaceDynamicKeyFields(UdfDefinitionList selList, UdfDefinitionList masterList)
    {
        for (int i = 0; i < selList.Count; ++i)
        {
            int fieldValue = selList[i].TypeId;
            if (fieldValue == -801 || fieldValue == -802 || fieldValue == -803)
            {
                foreach (UdfDefinition masterItem in masterList)
                {
                    if (masterItem.TypeId == -2)
                    {
                        selList[i] = masterItem;
                        break;
                    }
                }
            }
        }
    }
}
}
