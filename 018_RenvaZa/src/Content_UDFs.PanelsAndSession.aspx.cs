/*
 * Prepares the edit panels of a page that manages user-defined fields, and keeps the state behind
 * them in the ASP.NET session. The loaders for the table and yes/no panels copy a setup object's
 * values into form controls and attach client-side scripts. The move-to loader builds a folder
 * picker from the setup list that the session's "UdfClient" value selects. The session accessors
 * hold the setup being edited, a clone, the selected setup and a table item; the panel loaders and
 * the list reload read those entries back. A final method reads the logged-in user's rights and
 * enables, disables or hides buttons and fields to match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Valraria.Authentication;
using System.Web.Services;

namespace RenvaZa {
public partial class Content_UDFs : MaxAdminContentPage
{
    /// <summary>
    /// Maps the three age display flags to a format index, and only three combinations are
    /// accepted: year only gives 0, year, month and day together give 1, and day only gives 2.
    /// Every other combination throws MxException. For example, year and month without day, or all
    /// three flags false, land in the final else.
    /// </summary>
    private int GetAgeFormatIndex(Valraria.Data.UdfSetupAge udfSetupAge)
    {
        if (udfSetupAge.AgeShowYear.Value == true && udfSetupAge.AgeShowMonth.Value == false && udfSetupAge.AgeShowDay.Value == false)
        {
            return 0; // Display as X years
        }
        else if (udfSetupAge.AgeShowYear.Value == true && udfSetupAge.AgeShowMonth.Value == true && udfSetupAge.AgeShowDay.Value == true)
        {
            return 1; // Display as X years, XX months, and XX days
        }
        else if (udfSetupAge.AgeShowYear.Value == false && udfSetupAge.AgeShowMonth.Value == false && udfSetupAge.AgeShowDay.Value == true)
        {
            return 2; // Display in days
        }
        else
        {
            throw new Valraria.Data.MxException("Age format is not defined correctly");
        }
    }

    /// <summary>
    /// Setup the UdfTablePanel before displaying it.
    /// </summary>
    /// <param name="setup">The UdfSetupTable object containing the properties for this UDF.</param>
    /// <param name="description">The UDF's description.</param>
    /// <param name="parentFolder">The UDF's parent folder text.</param>
    /// <param name="isAnyParentInactive">Whether any parents are inactive.</param>
    private void LoadUpdateTablePanelFields(Valraria.Data.UdfSetupTable setup, string description, string parentFolder, bool isAnyParentInactive)
    {
        // Make sure that pressing Enter causes the page to be submitted.
        UdfTablePanel.DefaultButton = "UdfTableSubmitButton";
        UdfTableName.Focus();

        // Load values from the setup object into the form.
        UdfTableName.Text = setup.Name.Value;
        // The text box's length limit comes from the setup's character limit, so the browser caps
        // input at the same size the setup allows.
        UdfTableName.MaxLength = setup.Name.MaximumCharacters;

        BindDropDownToUserField(UdfTableCreator, setup.Creator, true, setup);

        // When a clone is stored in session, the creator list shows the current user instead of
        // the setup's stored creator. The list is then disabled whether or not a clone exists, so
        // the creator is never chosen by hand.
        if (GetCurrentCloneUdfSetupFromSession() is not null)
            UdfTableCreator.SelectedValue = CurrentUser.Key;
        UdfTableCreator.Enabled = false;

        BindDropDownToUserField(UdfTableRequestedBy, setup.RequestedBy, true, setup);

        BindDropDownToOwnerTypeField(UdfTableOwner, setup.Owner, false, setup);
        BindDropDownToOwnerTypeField(UdfTableReadAccess, setup.ReadAccess, false, setup);

        LoadMandatoryOptions(setup, UdfTableMandatoryOptions, UdfTableMandatoryFormulaText, UdfTableMandatoryFormulaError);

        // The mandatory option items are relabelled by position from UdfMandatoryOptionsStrings,
        // which must hold at least as many entries as the list has items, or indexing throws.
        DisplayMandatoryAttributes(UdfMandatoryControlsType.Table, false);
        int count = 0;
        foreach (ListItem item in UdfTableMandatoryOptions.Items)
            item.Text = UdfMandatoryOptionsStrings[count++];
        UdfMandatoryInsertFieldButtonSetup(setup, UdfTableMandatoryFormulaText.ClientID, UdfTableInsertFieldForMandatoryCondition);

        UdfTableInactive.Checked = setup.Inactive.Value;
        UdfTableSingleSelection.Checked = setup.SingleSelection.Value;

        // The company, individual and contact checkboxes only apply to address book entries, so
        // their container is shown only when ForAbEntry is true.
        UdfTableAbEntrySettings.Visible = setup.ForAbEntry;
        if (setup.ForAbEntry)
        {
            // When none of the three target flags is set, all three boxes are checked, so a setup
            // with no target is shown as applying to companies, individuals and contacts alike.
            // Otherwise each box mirrors its own flag.
            if (setup.ToCompany == false && setup.ToIndividual == false && setup.ToContact == false)
            {
                UdfTableAddedToCompany.Checked = true;
                UdfTableAddedToIndividual.Checked = true;
                UdfTableAddedToContact.Checked = true;
            }
            else
            {
                UdfTableAddedToCompany.Checked = setup.ToCompany;
                UdfTableAddedToIndividual.Checked = setup.ToIndividual;
                UdfTableAddedToContact.Checked = setup.ToContact;
            }
        }

        string miscClientId = UdfTableOwner.ClientID;
        string readAccessClientId = UdfTableReadAccess.ClientID;
        // The script receives the client IDs of the owner and read access lists, for example
        // controlUdfReadAccess('ownerId','readId');, so the browser can keep the two lists in step
        // when the owner changes.
        SetupAccessRightsEnableEvents(UdfTableOwner, UdfTableReadAccess, string.Format("controlUdfReadAccess('{0}','{1}');", miscClientId, readAccessClientId));

        // An empty creator value defaults both the creator and the requested-by lists to the
        // current user. This runs after the clone check, so for an empty creator the result is the
        // same either way.
        if (setup.Creator.Value.Length == 0)
        {
            UdfTableCreator.SelectedValue = CurrentUser.Key;
            UdfTableRequestedBy.SelectedValue = CurrentUser.Key;
        }

        UdfTableDescription.Text = description;
        UdfTableParentFolder.Text = parentFolder;
    }

    /// <summary>
    /// Setup the UdfYesNoPanel before displaying it.
    /// </summary>
    /// <param name="setup">The UdfSetupYesNoTable object containing the properties for this UDF.</param>
    /// <param name="description">The UDF's description.</param>
    /// <param name="parentFolder">The UDF's parent folder text.</param>
    /// <param name="isAnyParentInactive">Whether any parents are inactive.</param>
    private void LoadUpdateYesNoPanelFields(Valraria.Data.UdfSetupYesNoTable setup, string description, string parentFolder, bool isAnyParentInactive)
    {
        // Make sure that pressing Enter causes the page to be submitted.
        UdfYesNoPanel.DefaultButton = "UdfYesNoSubmitButton";
        // Gives the name box input focus when the panel renders, as the table panel does.
        UdfYesNoName.Focus();

        // Load values from the setup object into the form.
        UdfYesNoName.Text = setup.Name.Value;
        UdfYesNoName.MaxLength = setup.Name.MaximumCharacters;

        // Creator, requested-by, owner and read access are bound the same way as in the table
        // panel, including the clone override and the disabled creator list.
        BindDropDownToUserField(UdfYesNoCreator, setup.Creator, true, setup);

        if (GetCurrentCloneUdfSetupFromSession() is not null)
            UdfYesNoCreator.SelectedValue = CurrentUser.Key;
        UdfYesNoCreator.Enabled = false;

        BindDropDownToUserField(UdfYesNoRequestedBy, setup.RequestedBy, true, setup);

        BindDropDownToOwnerTypeField(UdfYesNoOwner, setup.Owner, false, setup);
        BindDropDownToOwnerTypeField(UdfYesNoReadAccess, setup.ReadAccess, false, setup);

        UdfYesNoInactive.Checked = setup.Inactive.Value;
        UdfYesNoMandatory.Checked = setup.Mandatory.Value;

        // As with the table panel, the address book target checkboxes are shown only for address
        // book setups.
        UdfYesNoAbEntrySettings.Visible = setup.ForAbEntry;

        // The flag becomes a bare JavaScript number, 1 or 0, because it is appended unquoted as
        // the last argument of InactiveCheck.
        string anyParentInactive = isAnyParentInactive ? "1" : "0";
        // Each checkbox's click handler gets the client IDs of the mandatory box, the inactive box
        // and the error label. Clicking mandatory runs InactiveCheck, which also gets whether a
        // parent folder is inactive. Clicking inactive runs MandatoryCheck without it.
        UdfYesNoMandatory.Attributes.Add("onclick", "InactiveCheck('" + UdfYesNoMandatory.ClientID + "','" + UdfYesNoInactive.ClientID + "','" + UdfYesNoInactiveError.ClientID + "'," + anyParentInactive + ")");
        UdfYesNoInactive.Attributes.Add("onclick", "MandatoryCheck('" + UdfYesNoMandatory.ClientID + "','" + UdfYesNoInactive.ClientID + "','" + UdfYesNoInactiveError.ClientID + "')");

        if (setup.ForAbEntry)
        {
            // Same default as the table panel: a setup with no target flags shows all three boxes
            // checked.
            if (setup.ToCompany == false && setup.ToIndividual == false && setup.ToContact == false)
            {
                UdfYesNoAddedToCompany.Checked = true;
                UdfYesNoAddedToIndividual.Checked = true;
                UdfYesNoAddedToContact.Checked = true;
            }
            else
            {
                UdfYesNoAddedToCompany.Checked = setup.ToCompany;
                UdfYesNoAddedToIndividual.Checked = setup.ToIndividual;
                UdfYesNoAddedToContact.Checked = setup.ToContact;
            }
        }

        string miscClientId = UdfYesNoOwner.ClientID;
        string readAccessClientId = UdfYesNoReadAccess.ClientID;
        SetupAccessRightsEnableEvents(UdfYesNoOwner, UdfYesNoReadAccess, string.Format("controlUdfReadAccess('{0}','{1}');", miscClientId, readAccessClientId));

        // An empty creator defaults both creator and requested-by to the current user.
        if (setup.Creator.Value.Length == 0)
        {
            UdfYesNoCreator.SelectedValue = CurrentUser.Key;
            UdfYesNoRequestedBy.SelectedValue = CurrentUser.Key;
        }

        UdfYesNoDescription.Text = description;
        UdfYesNoParentFolder.Text = parentFolder;
    }

    /// <summary>
    /// Setup the UdfMoveToPanel before displaying it.
    /// </summary>
    /// <param name="setup">The UdfSetup object containing the properties for this UDF.</param>
    private void LoadUpdateMoveToPanelFields(Valraria.Data.UdfSetup setup)
    {
        UdfMoveToPanel.DefaultButton = "UdfMoveToSubmitButton";
        // Gives the folder list input focus when the panel renders, since choosing a destination
        // is this panel's purpose.
        UdfMoveToFolder.Focus();

        UdfMoveToName.Text = setup.Name.Value;

        // Get the list of UDF setups and create a sorted list of folders.
        Valraria.Data.UdfAccess udfAccess = CreateUdfAccess();
        Valraria.Data.UdfSetupList list = null;
        Valraria.Data.MxAbObject predecessor = null;
        // Session["UdfClient"] must be set, or ToString throws. "AB", "OPP", "CS" and "CAM" pick
        // both a setup list and an empty business object used to look up dependent fields. "USER"
        // reads a list but leaves the object null, so no dependent type IDs are collected. Any
        // other value leaves the list null.
        if (Session["UdfClient"].ToString().CompareTo("AB") == 0)
        {
            list = udfAccess.ReadAbEntryUdfSetupList();
            predecessor = new Valraria.Data.AbEntry();
        }
        else if (Session["UdfClient"].ToString().CompareTo("OPP") == 0)
        {
            list = udfAccess.ReadOpportunityUdfSetupList();
            predecessor = new Valraria.Data.Opportunity();
        }
        else if (Session["UdfClient"].ToString().CompareTo("CS") == 0)
        {
            list = udfAccess.ReadCSCaseUdfSetupList();
            predecessor = new Valraria.Data.CSCase();
        }
        else if (Session["UdfClient"].ToString().CompareTo("CAM") == 0)
        {
            list = udfAccess.ReadCampaignUdfSetupList();
            predecessor = new Valraria.Data.Campaign();
        }
        else if (Session["UdfClient"].ToString().CompareTo("USER") == 0)
        {
            list = udfAccess.ReadUserUdfSetupList();
        } 

        // This stores keys that should not appear in the list.
        ArrayList foldersToOmit = new ArrayList();
        // Holds the type IDs that GetTypeIdsOfDependentUDFs returns. They count like mandatory
        // fields when the hidden mandatory marker is set below.
        HashSet<string> dependentUDFs = new HashSet<string>();

        if (predecessor != null)
        {
            foreach (string id in udfAccess.GetTypeIdsOfDependentUDFs(predecessor))
            {
                if (!dependentUDFs.Contains(id))
                {
                    dependentUDFs.Add(id);
                }
            }
        }

        // The exact type is compared, so only setups whose runtime type is UdfSetupFolder itself
        // count as folders, and subclasses do not.
        if (setup.GetType().Equals(typeof(Valraria.Data.UdfSetupFolder)))
        {
            // Collects the folder and every folder beneath it. These keys are kept out of the
            // destination list, so a folder cannot be moved into itself or its own subtree. The
            // same keys are used to search for mandatory contents.
            AddFoldersBelow(foldersToOmit, list, setup.Key);

            // The hidden field gets "folder" when any mandatory or dependent setup sits anywhere
            // in the moved subtree, and an empty string otherwise, for the client script to read.
            UdfMoveToMandatory.Value = FolderContainsMandatory(foldersToOmit, list, udfAccess, dependentUDFs) ? "folder" : "";
        }
        else
        {
            // For a single field, the marker is "field" when the setup is mandatory or its type ID
            // is in the dependent set. A field that is neither gets an empty string.
            UdfMoveToMandatory.Value = !setup.Mandatory.Value && !dependentUDFs.Contains(udfAccess.GetTypeIdFromUdfSetupKey(setup.Key).ToString()) ? "" : "field";
        }

        // Keys are display paths such as "\Parent\Child" and values are folder keys. Iterating
        // Keys therefore lists folders ordered by path, with each child right after its parent's
        // path.
        SortedList folders = new SortedList();
        AddFoldersToSortedList(list, "", "", foldersToOmit, folders);

        UdfMoveToFolder.Items.Clear();

        // Add choice to move to root folder.
        UdfMoveToFolder.Items.Add(new ListItem("\\", ""));

        // Add other folders.
        foreach (string key in folders.Keys)
        {
            // Looks up the folder key stored under this path and uses it as the list item's value,
            // while the path becomes the visible text.
            UdfMoveToFolder.Items.Add(new ListItem(key, folders.GetByIndex(folders.IndexOfKey(key)).ToString()));
        }

        // Default to the parent folder.
        UdfMoveToFolder.SelectedValue = setup.ParentFolder.Value;
    }

    /// <summary>
    /// Walks the folder tree depth-first: it adds the key, then recurses into every folder whose
    /// parent is that key, scanning the whole list at each level. For example, folder A with child
    /// B and grandchild C yields A, B, C.
    /// </summary>
    private void AddFoldersBelow(ArrayList foldersToOmit, Valraria.Data.UdfSetupList list, string key)
    {
        foldersToOmit.Add(key);

        foreach (Valraria.Data.UdfSetup setup in list)
        {
            if (setup.GetType().Equals(typeof(Valraria.Data.UdfSetupFolder)) && setup.ParentFolder.Value.CompareTo(key) == 0)
            {
                AddFoldersBelow(foldersToOmit, list, setup.Key);
            }
        }
    }

    /// <summary>
    /// Adds every folder whose parent is rootKey and whose key is not in skipKeys, with a path
    /// built from rootPath plus a backslash and the name. It then recurses using that folder as the
    /// new root, so nested folders get full paths. Starting with an empty rootKey and rootPath
    /// begins at the top level.
    /// </summary>
    private void AddFoldersToSortedList(Valraria.Data.UdfSetupList setupList, string rootKey, string rootPath, ArrayList skipKeys, SortedList sortedList)
    {
        foreach (Valraria.Data.UdfSetup setup in setupList)
        {
            if (setup.GetType().Equals(typeof(Valraria.Data.UdfSetupFolder)) && rootKey.CompareTo(setup.ParentFolder.Value) == 0 && !skipKeys.Contains(setup.Key))
            {
                string path = rootPath + "\\" + setup.Name.Value;

                // Make sure the path is not a duplicate in the SortedList.
                string duplicatePathToken = " - Duplicate ";
                int count = 1;
                while (sortedList.ContainsKey(path))
                {
                    int index = path.LastIndexOf(duplicatePathToken);
                    if (-1 < index)
                    {
                        path = path.Substring(0, index);
                    }
                    path += duplicatePathToken + Convert.ToString(count++);
                }

                // Children are recursed with the suffixed path, so a duplicate folder's subfolders
                // appear under their own distinct prefix.
                sortedList.Add(path, setup.Key);

                AddFoldersToSortedList(setupList, setup.Key, path, skipKeys, sortedList);
            }
        }
    }

    /// <summary>
    /// Determines if any children of the folder is mandatory.
    /// </summary>
    /// <param name="foldersToOmit">The list of folders that are children of this folder.</param>
    /// <param name="list">The list of UDF setups.</param>
    /// <param name="udfAccess">The UdfAccess object.</param>
    /// <param name="dependentUDFs">The list of Mandatory type IDs.</param>
    /// <returns>Returns true, if there's a children that is mandatory, at any level.</returns>
    private bool FolderContainsMandatory(ArrayList foldersToOmit, Valraria.Data.UdfSetupList list, Valraria.Data.UdfAccess udfAccess, HashSet<string> dependentUDFs)
    {
        // Checks only each setup's direct parent against the given keys. Because the keys already
        // include every descendant folder, this covers any depth. It returns on the first match,
        // and false when nothing matches.
        foreach (Valraria.Data.UdfSetup setup in list)
        {
            if (setup.Mandatory.Value || dependentUDFs.Contains(udfAccess.GetTypeIdFromUdfSetupKey(setup.Key).ToString()))
            {
                foreach (string key in foldersToOmit)
                {
                    if (setup.ParentFolder.Value.CompareTo(key) == 0)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Hide all panels.
    /// </summary>
    private void HideAllPanels()
    {
        // Every panel starts hidden, so a caller can hide all of them first and then make visible
        // only the one it needs.
        MainUdfPanel.Visible = false;
        UdfItemUpdatePanel.Visible = false;
        UdfItemPanel.Visible = false;
        UdfFolderPanel.Visible = false;
        UdfAlphanumericPanel.Visible = false;
        UdfFormulaPanel.Visible = false;
        UdfNumericPanel.Visible = false;
        UdfDatePanel.Visible = false;
        UdfAgePanel.Visible = false;
        UdfTablePanel.Visible = false;
        UdfYesNoPanel.Visible = false;
        UdfMoveToPanel.Visible = false;
    }

    /// <summary>
    /// Shows the list of UDFs for the selected object.
    /// </summary>
    /// <param name="bCancel">Whether the update was canceled.</param>
    private void ReloadUdfListFromAnActivePanel(bool bCancel = false)
    {
        // Load the list of UDFs for the selected Type.
        string udfLoadSP = "UDFAB";

        // Store the key of an UDF setup item to be canceled in a sessions variable. At the end of LoadUDFList(), an MxScript
        // command will be sent to the browser to locate the newly inserted node with the matching key in the tree hierarchy.
        Valraria.Data.UdfSetup setup = GetCurrentUdfSetupFromSession();
        // The session setup must exist, or reading its flags throws. The flags are tested in a
        // fixed order, and the first true one wins: AB, OPP, CS, CAM, then USER.
        if (setup.ForAbEntry)
        {
            udfLoadSP = "UDFAB";
        }
        else if (setup.ForOpportunity)
        {
            udfLoadSP = "UDFOPP";
        }
        else if (setup.ForCSCase)
        {
            udfLoadSP = "UDFCS";
        }
        else if (setup.ForCampaign)
        {
            udfLoadSP = "UDFCAM";
        }
        else if (setup.ForUser)
        {
            udfLoadSP = "UDFUSER";
        }

        if (bCancel)
        {
            // The key gets a "__CANCEL__" prefix, so a key K1 is stored as "__CANCEL__K1".
            Session["NewlyInsertedUDFKey"] = "__CANCEL__" + setup.Key;
        }

        LoadUDFList(udfLoadSP);
    }

    /// <summary>
    /// Setters and getters for session variables.
    /// </summary>
    /// <param name="setup"></param>
    private void PutCurrentUdfSetupInSession(Valraria.Data.UdfSetup setup)
    {
        // "UdfSetupEdit" holds the setup being edited, which ReloadUdfListFromAnActivePanel reads
        // to choose the list type.
        Session["UdfSetupEdit"] = setup;
    }

    private Valraria.Data.UdfSetup GetCurrentUdfSetupFromSession()
    {
        // Casting a missing session entry gives null. An entry of another type throws
        // InvalidCastException.
        return (Valraria.Data.UdfSetup)Session["UdfSetupEdit"];
    }

    private void PutCurrentCloneUdfSetupInSession(Valraria.Data.UdfSetup setup)
    {
        // The clone has its own key, separate from the edited setup. Both panel loaders test only
        // whether it is present, to decide whether to force the creator to the current user.
        Session["UdfSetupCloneEdit"] = setup;
    }

    private Valraria.Data.UdfSetup GetCurrentCloneUdfSetupFromSession()
    {
        return (Valraria.Data.UdfSetup)Session["UdfSetupCloneEdit"];
    }

    private void PutSelectedUdfSetupInSession(Valraria.Data.UdfSetup setup)
    {
        // The selected setup uses a third key, so selecting an item does not replace the setup
        // being edited.
        Session["SelectedUdfSetup"] = setup;
    }

    private Valraria.Data.UdfSetup GetSelectedUdfSetupFromSession()
    {
        return (Valraria.Data.UdfSetup)Session["SelectedUdfSetup"];
    }

    private void PutCurrentUdfSetupItemInSession(Valraria.Data.UdfSetupTableItem setup)
    {
        // Table items are stored under their own key and cast to UdfSetupTableItem when read.
        Session["UdfSetupItemEdit"] = setup;
    }

    private Valraria.Data.UdfSetupTableItem GetCurrentUdfSetupItemFromSession()
    {
        return (Valraria.Data.UdfSetupTableItem)Session["UdfSetupItemEdit"];
    }

    private void EnableDisableControlsForUserRights(bool bInsert)
    {
        // CheckSession runs before "loginString" is read from the session below.
        CheckSession();

       
        // Both sets of add-type buttons are hidden here and never shown again in this method.
        // Their Enabled values set further down do not make them visible.
        AddAlphanumericButton.Visible = false;
        AddFormulaButton.Visible = false;
        AddNumericButton.Visible = false;
        AddDateButton.Visible = false;
        AddAgeButton.Visible = false;
        AddTableButton.Visible = false;
        AddYesNoButton.Visible = false;
        AddAlphanumericButton2.Visible = false;
        AddFormulaButton2.Visible = false;
        AddNumericButton2.Visible = false;
        AddDateButton2.Visible = false;
        AddAgeButton2.Visible = false;
        AddTableButton2.Visible = false;
        AddYesNoButton2.Visible = false;

        // The rights come from the user matching the session's login string, read through the UDF
        // access object.
        Valraria.Data.User user = CreateUdfAccess().GetLoggedInUser(Session["loginString"].ToString());

        bool canReadUdf = user.Rights.SetupUdfRead.Value;
        bool canInsertUdf = user.Rights.SetupUdfInsert.Value;
        bool canModifyUdf = user.Rights.SetupUdfModify.Value;
        bool canDeleteUdf = user.Rights.SetupUdfDelete.Value;

        // bInsert chooses which right gates the submit buttons and the editable fields: insert
        // when creating, modify when editing. For example, a user with insert but not modify
        // rights can save a new field but sees an existing one locked.
        bool bAllowedToModify = false;
        if (bInsert)
        {
            bAllowedToModify = canInsertUdf;
        }
        else
        {
            bAllowedToModify = canModifyUdf;
        }

        SaveAsButton.Enabled = canInsertUdf;
        // The hidden fields receive "true" or "false": bool.ToString gives "True" or "False", and
        // ToLower makes them match JavaScript literals.
        InserRight.Value = user.Rights.SetupUdfInsert.Value.ToString().ToLower();
        MofifyRight.Value = user.Rights.SetupUdfModify.Value.ToString().ToLower();
        DeleteRight.Value = user.Rights.SetupUdfDelete.Value.ToString().ToLower();
        DeleteUdfButton.Enabled = canDeleteUdf;
        MoveToButton.Enabled = canModifyUdf;
        ResetOrderButton.Enabled = canModifyUdf;
        ResetOrderButton2.Enabled = canModifyUdf;
        ResetOrderUdfItemButton.Enabled = canModifyUdf;
        ResetOrderUdfItemButton2.Enabled = canModifyUdf;
        MoveUpButton.Enabled = canModifyUdf;
        MoveDownButton.Enabled = canModifyUdf;
        AddTableButton.Enabled = canInsertUdf;
        AddYesNoButton.Enabled = canInsertUdf;
        AddDateButton.Enabled = canInsertUdf;
        AddAgeButton.Enabled = canInsertUdf;
        AddAlphanumericButton.Enabled = canInsertUdf;
        AddFormulaButton.Enabled = canInsertUdf;
        AddNumericButton.Enabled = canInsertUdf;
        AddFolderButton.Enabled = canInsertUdf;
        AddFieldButton.Enabled = canInsertUdf;


        SaveAsButton2.Enabled = canInsertUdf;
        InserRight.Value = user.Rights.SetupUdfInsert.Value.ToString().ToLower();
        MofifyRight.Value = user.Rights.SetupUdfModify.Value.ToString().ToLower();
        DeleteRight.Value = user.Rights.SetupUdfDelete.Value.ToString().ToLower();
        DeleteUdfButton2.Enabled = canDeleteUdf;
        MoveToButton2.Enabled = canModifyUdf;
        MoveUpButton2.Enabled = canModifyUdf;
        MoveDownButton2.Enabled = canModifyUdf;
        AddTableButton2.Enabled = canInsertUdf;
        AddYesNoButton2.Enabled = canInsertUdf;
        AddDateButton2.Enabled = canInsertUdf;
        AddAgeButton2.Enabled = canInsertUdf;
        AddAlphanumericButton2.Enabled = canInsertUdf;
        AddFormulaButton2.Enabled = canInsertUdf;
        AddNumericButton2.Enabled = canInsertUdf;
        AddFolderButton2.Enabled = canInsertUdf;
        AddFieldButton2.Enabled = canInsertUdf;

        // The add-field drop-down gets a click handler that opens the menu only for users with the
        // insert right. Everyone else gets an empty handler.
        string addFieldMenu = "";
        if (canInsertUdf)
        {
            addFieldMenu = "openddmenu(this, 'addFieldMenu');return false;";
        }
        AddFieldDDMenu.Attributes.Add("onclick", addFieldMenu);
        AddFieldDDMenu2.Attributes.Add("onclick", addFieldMenu);

        MoveUpUdfItemButton.Enabled = canModifyUdf;
        MoveDownUdfItemButton.Enabled = canModifyUdf;
        MoveUpUdfItemButton2.Enabled = canModifyUdf;
        MoveDownUdfItemButton2.Enabled = canModifyUdf;
        
        // Submit buttons, including the move-to one, follow the insert-or-modify decision rather
        // than a single right.
        UdfItemSubmitButton.Enabled = bAllowedToModify;
        UdfFolderSubmitButton.Enabled = bAllowedToModify;
        UdfAlphanumericSubmitButton.Enabled = bAllowedToModify;
        UdfFormulaSubmitButton.Enabled = bAllowedToModify;
        UdfNumericSubmitButton.Enabled = bAllowedToModify;
        UdfDateSubmitButton.Enabled = bAllowedToModify;
        UdfTableSubmitButton.Enabled = bAllowedToModify;
        UdfYesNoSubmitButton.Enabled = bAllowedToModify;
        UdfMoveToSubmitButton.Enabled = bAllowedToModify;

        UdfFolderInactive.Enabled = bAllowedToModify;

        // Text boxes are locked with ReadOnly while checkboxes and lists use Enabled, so each
        // control takes the negated or direct flag to match.
        UdfItemName.ReadOnly = !bAllowedToModify;
        UdfItemRequestedBy.Enabled = bAllowedToModify;
        UdfItemInactive.Enabled = bAllowedToModify;
        UdfItemDefault.Enabled = bAllowedToModify;

        UdfAlphanumericName.ReadOnly = !bAllowedToModify;
        UdfAlphanumericAddedToCompany.Enabled = bAllowedToModify;
        UdfAlphanumericAddedToIndividual.Enabled = bAllowedToModify;
        UdfAlphanumericAddedToContact.Enabled = bAllowedToModify;
        UdfAlphanumericMandatoryOptions.Enabled = bAllowedToModify;
        UdfAlphanumericMandatoryFormulaText.Enabled = bAllowedToModify;
        UdfAlphanumericInsertFieldForMandatoryCondition.Enabled = bAllowedToModify;
        UdfNumericMandatoryOptions.Enabled = bAllowedToModify;
        UdfNumericMandatoryFormulaText.Enabled = bAllowedToModify;
        UdfNumericInsertFieldForMandatoryCondition.Enabled = bAllowedToModify;
        UdfDateMandatoryOptions.Enabled = bAllowedToModify;
        UdfDateMandatoryFormulaText.Enabled = bAllowedToModify;
        UdfDateInsertFieldForMandatoryCondition.Enabled = bAllowedToModify;
        // The table panel's mandatory controls are gated by the same flag as the alphanumeric,
        // numeric and date panels' mandatory controls.
        UdfTableMandatoryOptions.Enabled = bAllowedToModify;
        UdfTableMandatoryFormulaText.Enabled = bAllowedToModify;
        UdfTableInsertFieldForMandatoryCondition.Enabled = bAllowedToModify;

        UdfAlphanumericEncrypted.Enabled = bAllowedToModify;
        UdfAlphanumericInactive.Enabled = bAllowedToModify;
        UdfAlphanumericUrl.Enabled = bAllowedToModify;
        UdfAlphanumericMaximumCharacters.ReadOnly = !bAllowedToModify;
        UdfAlphanumericOwner.Enabled = bAllowedToModify;
        UdfAlphanumericReadAccess.Enabled = bAllowedToModify;
        UdfAlphanumericRequestedBy.Enabled = bAllowedToModify;
        UdfAlphanumericDescription.ReadOnly = !bAllowedToModify;

        UdfFormulaName.ReadOnly = !bAllowedToModify;
        UdfFormulaAddedToCompany.Enabled = bAllowedToModify;
        UdfFormulaAddedToIndividual.Enabled = bAllowedToModify;
        UdfFormulaAddedToContact.Enabled = bAllowedToModify;
        UdfFormulaEncrypted.Enabled = bAllowedToModify;
        UdfFormulaInactive.Enabled = bAllowedToModify;
        UdfFormulaMaximumCharacters.ReadOnly = !bAllowedToModify;
        UdfFormulaOwner.Enabled = bAllowedToModify;
        UdfFormulaReadAccess.Enabled = bAllowedToModify;
        UdfFormulaRequestedBy.Enabled = bAllowedToModify;
        UdfFormulaDescription.ReadOnly = !bAllowedToModify;

        UdfNumericName.ReadOnly = !bAllowedToModify;
        UdfNumericAddedToCompany.Enabled = bAllowedToModify;
        UdfNumericAddedToIndividual.Enabled = bAllowedToModify;
        UdfNumericAddedToContact.Enabled = bAllowedToModify;
        UdfNumericInactive.Enabled = bAllowedToModify;
        UdfNumericDecimalPlaces.ReadOnly = !bAllowedToModify;
        UdfNumericOwner.Enabled = bAllowedToModify;
        UdfNumericReadAccess.Enabled = bAllowedToModify;
        UdfNumericRequestedBy.Enabled = bAllowedToModify;
        UdfNumericDescription.ReadOnly = !bAllowedToModify;

        UdfDateName.ReadOnly = !bAllowedToModify;
        UdfDateAddedToCompany.Enabled = bAllowedToModify;
        UdfDateAddedToIndividual.Enabled = bAllowedToModify;
        UdfDateAddedToContact.Enabled = bAllowedToModify;
        UdfDateInactive.Enabled = bAllowedToModify;
        UdfDateIncludeInHotlist.Enabled = bAllowedToModify;
        UdfDateAnnuallyRecurringEvent.Enabled = bAllowedToModify;
        UdfDateRetainYear.Enabled = bAllowedToModify;
        UdfDateOwner.Enabled = bAllowedToModify;
        UdfDateReadAccess.Enabled = bAllowedToModify;
        UdfDateRequestedBy.Enabled = bAllowedToModify;
        UdfDateDescription.ReadOnly = !bAllowedToModify;

        UdfTableName.ReadOnly = !bAllowedToModify;
        UdfTableAddedToCompany.Enabled = bAllowedToModify;
        UdfTableAddedToIndividual.Enabled = bAllowedToModify;
        UdfTableAddedToContact.Enabled = bAllowedToModify;
        UdfTableInactive.Enabled = bAllowedToModify;
        UdfTableSingleSelection.Enabled = bAllowedToModify;
        UdfTableOwner.Enabled = bAllowedToModify;
        UdfTableReadAccess.Enabled = bAllowedToModify;
        UdfTableRequestedBy.Enabled = bAllowedToModify;
        UdfTableDescription.ReadOnly = !bAllowedToModify;

        // The yes/no panel's name, targets, inactive and mandatory boxes, owner, read access,
        // requested-by and description are all tied to the same flag.
        UdfYesNoName.ReadOnly = !bAllowedToModify;
        UdfYesNoAddedToCompany.Enabled = bAllowedToModify;
        UdfYesNoAddedToIndividual.Enabled = bAllowedToModify;
        UdfYesNoAddedToContact.Enabled = bAllowedToModify;
        UdfYesNoInactive.Enabled = bAllowedToModify;
        UdfYesNoMandatory.Enabled = bAllowedToModify;
        UdfYesNoOwner.Enabled = bAllowedToModify;
        UdfYesNoReadAccess.Enabled = bAllowedToModify;
        UdfYesNoRequestedBy.Enabled = bAllowedToModify;
        UdfYesNoDescription.ReadOnly = !bAllowedToModify;


    }
}
}
