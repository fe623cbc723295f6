/*
 * Drives the edit forms of the user-defined-field setup page. Selecting a node in either tree
 * splits the node value on '@' into a type code and a key and calls StartEdit or StartItemEdit.
 * These read the existing setup, or build a blank one when the key is empty or "INSERT", keep it
 * in session as the current (and possibly clone) setup, fill the matching panel through a
 * LoadUpdate...PanelFields method, and then show only that panel. Access checks read the setup
 * back from session, so it must be stored before CheckFullAccess runs. The drop-down binders list
 * users and groups and add back any stored key missing from the option list, so the saved value
 * stays selectable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace RenvaZa
{
    public partial class Content_UDFs : MaxAdminContentPage
    {
        /// <summary>
        /// Read the currently selected node or navigation arguments for a udf setup and display a form for passing back changes
        /// </summary>
        private void StartEdit(string type, string nodeKey, bool clone)
        {
            // A null AbMaster in the session is treated as an expired session, and the method
            // throws before it reads or writes any other session state.
            if (Valraria.Web.ValrariaSession.AbMaster == null)
                throw new RenvaZa.SessionExpiredException();

            // The list is rebuilt on every call with three localized labels in a fixed order:
            // index 0 is never, 1 is always and 2 is conditional.
            UdfMandatoryOptionsStrings = new List<string>();

            UdfMandatoryOptionsStrings.Add(m_StrResMgr.GetString(-1, "GEN_UDF_MANDATORY_NEVER", true));
            UdfMandatoryOptionsStrings.Add(m_StrResMgr.GetString(-1, "GEN_UDF_MANDATORY_ALWAYS", true));
            UdfMandatoryOptionsStrings.Add(m_StrResMgr.GetString(-1, "GEN_UDF_MANDATORY_CONDITION", true));

            // Clears any clone left from an earlier request. The edit branch below sets it again
            // only when clone is true.
            PutCurrentCloneUdfSetupInSession(null);

            // The kind of record the fields belong to comes from Session["UdfClient"], and every
            // blank setup built below is created for that kind.
            Valraria.Data.UdfSetupFor fieldsFor = GetUdfSetupFor();

            string path = CurrentSelectedTreeNodeValuePath.Value;

            // "ROOT" and values of three characters or fewer skip this step. For "FO@KEY1" the
            // split gives ["FO", "KEY1"], so "KEY1" is read and stored as the selected setup.
            if (path.Length > 3 && path != "ROOT")
            {
                string[] splitPath = path.Split('@');
                string selectedKey = splitPath[1];
                Valraria.Data.UdfSetup setup = null;
                CreateUdfAccess();
                try
                {
                    // If the read throws ArgumentOutOfRangeException, the method returns before
                    // any panel visibility changes, so the page keeps whatever it showed before.
                    setup = ReadUdfSetup(selectedKey);
                    PutSelectedUdfSetupInSession(setup);
                }
                catch (ArgumentOutOfRangeException) { return; }
            }

            // Insert mode is an empty key or the literal "INSERT". A new setup is created under
            // the parent folder of the current selection, or under "\" when nothing is selected.
            if (nodeKey == string.Empty || nodeKey.CompareTo("INSERT") == 0)
            {
                PutCurrentCloneUdfSetupInSession(null);

                string ParentFolderToSaveTo = @"\";
                string CurrSelect = GetParentFolderKeyOfSelection();
                bool isAnyParentInactive = false;
                if (CurrSelect.Length > 0)
                {
                    // getParent is false here, while the edit branch passes true.
                    // isAnyParentInactive is filled by reference and passed on to each field
                    // loader.
                    ParentFolderToSaveTo = ReadUdfSetupParentFolder(CurrSelect, false, ref isAnyParentInactive);
                }

                if (type.CompareTo("FO") == 0)
                {
                    // This limits how deep a new folder may go. "\" splits into 2 parts and "\A"
                    // into 2, both under the limit. "\A\B\C" splits into 4, so the method returns
                    // without a form and without changing the panels.
                    string[] nameBits = ParentFolderToSaveTo.Split(@"\".ToCharArray());

                    if (nameBits == null || nameBits.Length < 4)
                    {
                        UdfFolderFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_FOLDER1", true);
                        Valraria.Data.UdfSetupFolder setupForm = new Valraria.Data.UdfSetupFolder(fieldsFor);
                        LoadUpdateFolderPanelFields(setupForm, ParentFolderToSaveTo);
                        PutCurrentUdfSetupInSession(setupForm);
                    }
                    else
                        return;
                }
                else if (type.CompareTo("AL") == 0)
                {
                    // Every type branch below follows the same pattern: an "Add" label, a blank
                    // setup of that type built for fieldsFor, the panel filled with an empty
                    // description, and the setup stored in session as the current one.
                    UdfAlphanumericFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_ALPHA_FLD", true);
                    Valraria.Data.UdfSetupAlphanumeric setupForm = new Valraria.Data.UdfSetupAlphanumeric(fieldsFor);
                    LoadUpdateAlphanumericPanelFields(setupForm, "", ParentFolderToSaveTo, isAnyParentInactive);
                    PutCurrentUdfSetupInSession(setupForm);
                }
                else if (type.CompareTo("CA") == 0)
                {
                    UdfFormulaFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_FORMULA_FLD", true);
                    // A new formula always starts as the alphanumeric formula variant. The numeric
                    // and date formula classes are reached only through the edit branch.
                    Valraria.Data.UdfSetupAlphanumericFormula setupForm = new Valraria.Data.UdfSetupAlphanumericFormula(fieldsFor);
                    LoadUpdateFormulaPanelFields(setupForm, "", ParentFolderToSaveTo, isAnyParentInactive);
                    PutCurrentUdfSetupInSession(setupForm);
                }
                else if (type.CompareTo("NU") == 0)
                {
                    UdfNumericFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_NUMERIC_FLD", true);
                    Valraria.Data.UdfSetupNumeric setupForm = new Valraria.Data.UdfSetupNumeric(fieldsFor);
                    LoadUpdateNumericPanelFields(setupForm, "", ParentFolderToSaveTo, isAnyParentInactive);
                    PutCurrentUdfSetupInSession(setupForm);
                }
                else if (type.CompareTo("DA") == 0)
                {
                    UdfDateFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_DATE_FLD", true);
                    Valraria.Data.UdfSetupDate setupForm = new Valraria.Data.UdfSetupDate(fieldsFor);
                    LoadUpdateDatePanelFields(setupForm, "", ParentFolderToSaveTo, isAnyParentInactive);
                    PutCurrentUdfSetupInSession(setupForm);
                }
                else if (type.CompareTo("AG") == 0)
                {
                    UdfAgeFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_AGE_FLD", true);
                    Valraria.Data.UdfSetupAge setupForm = new Valraria.Data.UdfSetupAge(fieldsFor);
                    LoadUpdateAgePanelFields(setupForm, "", ParentFolderToSaveTo, isAnyParentInactive);
                    PutCurrentUdfSetupInSession(setupForm);
                }
                else if (type.CompareTo("TA") == 0)
                {
                    UdfTableFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_TABLE_FLD", true);
                    Valraria.Data.UdfSetupTable setupForm = new Valraria.Data.UdfSetupTable(fieldsFor);
                    LoadUpdateTablePanelFields(setupForm, "", ParentFolderToSaveTo, isAnyParentInactive);
                    PutCurrentUdfSetupInSession(setupForm);
                }
                else if (type.CompareTo("YN") == 0)
                {
                    UdfYesNoFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_YESNO_FLD", true);
                    Valraria.Data.UdfSetupYesNoTable setupForm = new Valraria.Data.UdfSetupYesNoTable(fieldsFor);
                    LoadUpdateYesNoPanelFields(setupForm, "", ParentFolderToSaveTo, isAnyParentInactive);
                    PutCurrentUdfSetupInSession(setupForm);
                }

            }
            else
            {
                // Edit, clone and move all load an existing setup by nodeKey and reuse the same
                // panels as insert. Only the label and the clone state differ.
                Valraria.Data.UdfSetup setup = null;

                try
                {
                    // Table and yes/no setups are read through ReadTableUdfSetup and every other
                    // type through ReadUdfSetup. A missing key surfaces as
                    // ArgumentOutOfRangeException, which ends the method with the panels
                    // unchanged.
                    if (type.CompareTo("TA") == 0 || type.CompareTo("YN") == 0)
                        setup = ReadTableUdfSetup(nodeKey);
                    else
                        setup = ReadUdfSetup(nodeKey);
                }
                catch (ArgumentOutOfRangeException)
                {
                    return;
                }

                // Points the stored tree path at the setup's parent folder as "FO@" plus its key.
                // The next StartEdit call then reads that folder as the selected node, and an
                // insert started from here lands in the same folder.
                CurrentSelectedTreeNodeValuePath.Value = "FO@" + setup.ParentFolder.Value;
                CurrentSelectedTreeNodeOrder.Value = "";
                string description = ReadUdfSetupDescription(nodeKey);
                bool isAnyParentInactive = false;
                // getParent is true here, so the path is taken from the setup's parent rather than
                // from the setup itself, as the insert branch does.
                string ParentFolder = ReadUdfSetupParentFolder(nodeKey, true, ref isAnyParentInactive);

                if (setup != null)
                {
                    if (clone)
                    {
                        PutCurrentCloneUdfSetupInSession(setup);
                        // Builds the clone's name and cuts it to fit Name.MaximumCharacters. With
                        // a resource text of "Copy of" and a limit of 20, "Copy of Customer Region
                        // Code" (28 characters) becomes the first 17 characters, trimmed to "Copy
                        // of Customer", plus "...", which is 19 characters.
                        string initialCopyName = m_StrResMgr.GetString(-1, "GEN_COPY_OF", true).TrimEnd() + " " + setup.Name.Value.Trim();
                        if (setup.Name.MaximumCharacters < initialCopyName.Length)
                            initialCopyName = initialCopyName.Substring(0, setup.Name.MaximumCharacters - 3).TrimEnd() + "...";
                        setup.Name.Value = initialCopyName;
                    }
                    else
                    {
                        PutCurrentCloneUdfSetupInSession(null);
                    }


                    // This must come before CheckFullAccess, which reads the current setup back
                    // from session to compare its owner.
                    PutCurrentUdfSetupInSession(setup);


                    // Without full access the form still opens, but every submit button on the
                    // page is disabled, so the user can view but not save.
                    if (!CheckFullAccess())
                    {
                        UdfItemSubmitButton.Enabled = false;
                        UdfFolderSubmitButton.Enabled = false;
                        UdfAlphanumericSubmitButton.Enabled = false;
                        UdfFormulaSubmitButton.Enabled = false;
                        UdfNumericSubmitButton.Enabled = false;
                        UdfDateSubmitButton.Enabled = false;
                        UdfTableSubmitButton.Enabled = false;
                        UdfYesNoSubmitButton.Enabled = false;
                        UdfMoveToSubmitButton.Enabled = false;
                    }

                    // A hidden field carries "1" when any ancestor folder is inactive and "0"
                    // otherwise, for use on the client.
                    ParentFolderIsInactive.Value = isAnyParentInactive ? "1" : "0";

                    if (type.CompareTo("FO") == 0)
                    {
                        if (clone)
                        {
                            UdfFolderFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_FOLDER1", true);
                        }
                        else
                        {
                            UdfFolderFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_FOLDER1", true);
                        }
                        LoadUpdateFolderPanelFields((Valraria.Data.UdfSetupFolder)setup, ParentFolder);
                    }
                    else if (type.CompareTo("AL") == 0)
                    {
                        if (clone)
                        {
                            UdfAlphanumericFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_ALPHA_FLD", true);
                        }
                        else
                        {
                            UdfAlphanumericFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_ALPHA_FLD", true);
                        }
                        LoadUpdateAlphanumericPanelFields((Valraria.Data.UdfSetupAlphanumeric)setup, description, ParentFolder, isAnyParentInactive);
                    }
                    else if (type.CompareTo("CA") == 0)
                    {
                        if (clone)
                        {
                            UdfFormulaFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_FORMULA_FLD", true);
                        }
                        else
                        {
                            // Only the modify label names the formula type. The clone label uses
                            // the same generic "Add" text as insert.
                            UdfFormulaFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true) + " " + GetFormulaTypeName() + " " + m_StrResMgr.GetString(-1, "GEN_UDF_FORMULA_FLD", true);
                        }
                        // All three formula classes are loaded by the same method. A setup of any
                        // other runtime type gets the label but no field values.
                        if (setup.GetType().Equals(typeof(Valraria.Data.UdfSetupAlphanumericFormula)))
                        {
                            LoadUpdateFormulaPanelFields(setup, description, ParentFolder, isAnyParentInactive);
                        }
                        else if (setup.GetType().Equals(typeof(Valraria.Data.UdfSetupNumericFormula)))
                        {
                            LoadUpdateFormulaPanelFields(setup, description, ParentFolder, isAnyParentInactive);
                        }
                        else if (setup.GetType().Equals(typeof(Valraria.Data.UdfSetupDateFormula)))
                        {
                            LoadUpdateFormulaPanelFields(setup, description, ParentFolder, isAnyParentInactive);
                        }
                    }
                    else if (type.CompareTo("NU") == 0)
                    {
                        if (clone)
                        {
                            UdfNumericFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_NUMERIC_FLD", true);
                        }
                        else
                        {
                            UdfNumericFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_NUMERIC_FLD", true);
                        }
                        LoadUpdateNumericPanelFields((Valraria.Data.UdfSetupNumeric)setup, description, ParentFolder, isAnyParentInactive);
                    }
                    else if (type.CompareTo("DA") == 0)
                    {
                        if (clone)
                        {
                            UdfDateFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_DATE_FLD", true);
                        }
                        else
                        {
                            UdfDateFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_DATE_FLD", true);
                        }
                        LoadUpdateDatePanelFields((Valraria.Data.UdfSetupDate)setup, description, ParentFolder, isAnyParentInactive);
                    }
                    else if (type.CompareTo("AG") == 0)
                    {
                        if (clone)
                        {
                            UdfAgeFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_AGE_FLD", true);
                        }
                        else
                        {
                            UdfAgeFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_AGE_FLD", true);
                        }
                        LoadUpdateAgePanelFields((Valraria.Data.UdfSetupAge)setup, description, ParentFolder, isAnyParentInactive);
                    }
                    else if (type.CompareTo("TA") == 0)
                    {
                        if (clone)
                        {
                            UdfTableFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_TABLE_FLD", true);
                        }
                        else
                        {
                            UdfTableFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_TABLE_FLD", true);
                        }
                        LoadUpdateTablePanelFields((Valraria.Data.UdfSetupTable)setup, description, ParentFolder, isAnyParentInactive);
                    }
                    else if (type.CompareTo("YN") == 0)
                    {
                        if (clone)
                        {
                            UdfYesNoFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_YESNO_FLD", true);
                        }
                        else
                        {
                            UdfYesNoFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_YESNO_FLD", true);
                        }
                        LoadUpdateYesNoPanelFields((Valraria.Data.UdfSetupYesNoTable)setup, description, ParentFolder, isAnyParentInactive);
                    }
                    else if (type.CompareTo("MO") == 0)
                    {
                        // The move panel has no add/modify wording and ignores clone. It only
                        // needs the loaded setup.
                        UdfMoveToFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_UDF_MOVETO", true);
                        LoadUpdateMoveToPanelFields(setup);
                    }

                }


            }

            // Hides the main view and both item panels, then makes visible only the panel whose
            // code matches type. An unknown code leaves every panel hidden. The early returns
            // above skip this block entirely.
            MainUdfPanel.Visible = false;
            UdfItemPanel.Visible = false;
            UdfItemUpdatePanel.Visible = false;

            UdfFolderPanel.Visible = (type.CompareTo("FO") == 0);
            UdfAlphanumericPanel.Visible = (type.CompareTo("AL") == 0);
            UdfFormulaPanel.Visible = (type.CompareTo("CA") == 0);
            UdfNumericPanel.Visible = (type.CompareTo("NU") == 0);
            UdfDatePanel.Visible = (type.CompareTo("DA") == 0);
            UdfAgePanel.Visible = (type.CompareTo("AG") == 0);
            UdfTablePanel.Visible = (type.CompareTo("TA") == 0);
            UdfYesNoPanel.Visible = (type.CompareTo("YN") == 0);
            UdfMoveToPanel.Visible = (type.CompareTo("MO") == 0);

            // Clearing the tree selection lets a later click on the same node raise
            // SelectedNodeChanged again.
            if (UdfTreeView.SelectedNode != null)
            {
                UdfTreeView.SelectedNode.Selected = false;
            }

            WriteSubTitleBreadCrumb();
        }

        /// <summary>
        /// Maps the session codes AB, OPP, CS, CAM and USER to the setup kind. Any other code falls
        /// back to AbEntry. Session["UdfClient"] must be set, because it is read with ToString on
        /// every comparison.
        /// </summary>
        private Valraria.Data.UdfSetupFor GetUdfSetupFor()
        {
            Valraria.Data.UdfSetupFor fieldsFor = Valraria.Data.UdfSetupFor.AbEntry;
            if (Session["UdfClient"].ToString().CompareTo("AB") == 0)
            {
                fieldsFor = Valraria.Data.UdfSetupFor.AbEntry;
            }
            else if (Session["UdfClient"].ToString().CompareTo("OPP") == 0)
            {
                fieldsFor = Valraria.Data.UdfSetupFor.Opportunity;
            }
            else if (Session["UdfClient"].ToString().CompareTo("CS") == 0)
            {
                fieldsFor = Valraria.Data.UdfSetupFor.CSCase;
            }
            else if (Session["UdfClient"].ToString().CompareTo("CAM") == 0)
            {
                fieldsFor = Valraria.Data.UdfSetupFor.Campaign;
            }
            else if (Session["UdfClient"].ToString().CompareTo("USER") == 0)
            {
                fieldsFor = Valraria.Data.UdfSetupFor.User;
            }
            return fieldsFor;
        }

        /// <summary>
        /// Grants full access when the user may modify other users' private entries, when the owner
        /// is the user or one of the user's groups, or when the owner is empty. For example, a
        /// setup owned by a group the user belongs to passes through compareKeys. With no setup in
        /// session the result is true.
        /// </summary>
        private bool CheckFullAccess()
        {
            Valraria.Data.UserAccess userAccess = CreateUserAccess();
            ArrayList compareKeys = new ArrayList();
            compareKeys.Add(CurrentUser.Key);
            foreach (Valraria.Data.Group group in userAccess.ReadGroupList(CurrentUser))
            {
                compareKeys.Add(group.Key);
            }

            Valraria.Data.UdfSetup setup = GetCurrentUdfSetupFromSession();
            if (setup != null)
            {
                if (CurrentUser.Rights.AllowModifyOtherUsersPrivateEntries.Value ||
                    compareKeys.Contains(setup.Owner.Value) ||
                    setup.Owner.Value == string.Empty)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Reads the setup for the key and asks the data layer for its folder path. The path
        /// defaults to "\" when the read returns null. isAnyParentInactive is set only when a setup
        /// is found.
        /// </summary>
        private string ReadUdfSetupParentFolder(string udfSetupKey, bool getParent, ref bool isAnyParentInactive)
        {
            //retrieve UdfSetup from udfSetupKey
            Valraria.Data.UdfAccess udfAccess = CreateUdfAccess();
            Valraria.Data.UdfSetup setup = ReadUdfSetup(udfSetupKey);
            string ParentFolder = @"\";

            if (setup != null)
            {
                ParentFolder = udfAccess.ReadUdfSetupParentFolderPath(setup, getParent, ref isAnyParentInactive);
            }
            return ParentFolder;
        }

        /// <summary>
        /// Session[UdfItemSessionVarID] must hold an ArrayList of item lists, one or more
        /// UdfSetupTableItemList. The current UDF setup in session must be a table or yes/no setup,
        /// because the labels below cast it to one of those two.
        /// </summary>
        private void StartItemEdit(string nodeKey)
        {
            if (Session[UdfItemSessionVarID] == null)
                throw new RenvaZa.SessionExpiredException();

            ArrayList readEditItemList = (ArrayList)Session[UdfItemSessionVarID];

            // Insert of a table item uses the table-item wording for both table and yes/no
            // parents, and builds an empty item for the form.
            if (nodeKey == string.Empty || nodeKey.CompareTo("INSERT") == 0)
            {
                Valraria.Data.UdfSetup udfSetup = GetCurrentUdfSetupFromSession();
                if (udfSetup.GetType().Equals(typeof(Valraria.Data.UdfSetupYesNoTable)))
                {
                    string udfName = ((Valraria.Data.UdfSetupYesNoTable)udfSetup).Name.Value;
                    UdfItemFormLabel.Text = string.Format(m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_TABLE_ITEM", true) + " " + m_StrResMgr.GetString(-1, "GEN_TXT_FOR", true) + " " + udfName);
                }
                else
                {
                    string udfName = ((Valraria.Data.UdfSetupTable)udfSetup).Name.Value;
                    UdfItemFormLabel.Text = string.Format(m_StrResMgr.GetString(-1, "GEN_TXT_ADD", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_TABLE_ITEM", true) + " " + m_StrResMgr.GetString(-1, "GEN_TXT_FOR", true) + " " + udfName);
                }
                Valraria.Data.UdfSetupTableItem setup = new Valraria.Data.UdfSetupTableItem();
                LoadUpdateItemPanelFields(setup);
                PutCurrentUdfSetupItemInSession(setup);
            }
            else
            {
                // Searches every cached item list for the key. break leaves only the inner loop.
                // If no key matches, no fields are loaded but the item panel is still shown.
                foreach (Valraria.Data.UdfSetupTableItemList itemList in readEditItemList)
                {
                    foreach (Valraria.Data.UdfSetupTableItem setup in itemList)
                    {
                        if (setup.Key == nodeKey)
                        {
                            Valraria.Data.UdfSetup udfSetup = GetCurrentUdfSetupFromSession();
                            if (udfSetup.GetType().Equals(typeof(Valraria.Data.UdfSetupYesNoTable)))
                            {
                                string udfName = ((Valraria.Data.UdfSetupYesNoTable)udfSetup).Name.Value;
                                UdfItemFormLabel.Text = string.Format(m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_YESNO_ITEM", true) + " " + m_StrResMgr.GetString(-1, "GEN_TXT_FOR", true) + " " + udfName);
                            }
                            else
                            {
                                string udfName = ((Valraria.Data.UdfSetupTable)udfSetup).Name.Value;
                                UdfItemFormLabel.Text = string.Format(m_StrResMgr.GetString(-1, "GEN_TXT_MODIFY", true) + " " + m_StrResMgr.GetString(-1, "GEN_UDF_TABLE_ITEM", true) + " " + m_StrResMgr.GetString(-1, "GEN_TXT_FOR", true) + " " + udfName);
                            }

                            // Access is judged from the parent UDF setup held in session, not from
                            // the item. Only the item submit button is affected.
                            if (!CheckFullAccess())
                            {
                                UdfItemSubmitButton.Enabled = false;
                            }

                            PutCurrentUdfSetupItemInSession(setup);
                            LoadUpdateItemPanelFields(setup);
                            break;
                        }
                    }
                }
            }

            // HideAllPanels runs before the item form is revealed, so the item update panel is the
            // only one left visible.
            HideAllPanels();
            UdfItemUpdatePanel.Visible = true;

            if (UdfItemTreeView.SelectedNode != null)
            {
                UdfItemTreeView.SelectedNode.Selected = false;
            }

            WriteSubTitleBreadCrumb();
        }

        public void UdfItemTreeView_SelectedNodeChanged(object sender, EventArgs e)
        {

            // Node values have the form "type@key". A value without '@' leaves the key empty,
            // which StartItemEdit treats as an insert.
            string[] valueSplit = UdfItemTreeView.SelectedNode.Value.Split('@');
            string selectedKey = string.Empty;
            if (valueSplit.Length > 1)
                selectedKey = valueSplit[1];

            // Controls are reset for the user's rights before the edit form loads, so the edit
            // methods only need to disable what they must.
            EnableDisableControlsForUserRights(false);

            StartItemEdit(selectedKey);
        }

        public void UdfTreeView_SelectedNodeChanged(object sender, EventArgs e)
        {
            
            // The part before '@' is the type code that picks the panel. A value with no '@' gives
            // an empty key and starts an insert of that type.
            string[] valueSplit = UdfTreeView.SelectedNode.Value.Split('@');
            string type = valueSplit[0];
            string selectedKey = string.Empty;
            if (valueSplit.Length > 1)
                selectedKey = valueSplit[1];

            EnableDisableControlsForUserRights(false);

            StartEdit(type, selectedKey, false);
        }

        /// <summary>
        /// Fills the list from the option data layer, with an optional empty first entry. If the
        /// field is the item's creator or requester and that key is no longer listed, it is added
        /// back with a name from GetDisplayValue. Selecting the stored value falls back to "" when
        /// that fails.
        /// </summary>
        private void BindDropDownToUserField(DropDownList ddl, Valraria.Data.MxString userField, bool includeEmptyItem, Valraria.Data.UdfSetupTableItem setup)
        {
            ddl.Items.Clear();
            if (includeEmptyItem)
            {
                ddl.Items.Add(new ListItem("", ""));
            }

            Valraria.Data.OptionList optionList = CreateOptionAccess().ReadList(userField);
            foreach (Valraria.Data.Option option in optionList)
            {
                ddl.Items.Add(new ListItem(option.DisplayValue, option.FieldValue));
            }
            //For Scenario 1 where creator or requestedBy is deleted
            if (userField.FieldName.ToUpper().Equals("CREATOR") && setup.Creator.Value != "" && ddl.Items.FindByValue(setup.Creator.Value) == null)
            {
                ddl.Items.Add(new ListItem(GetDisplayValue(setup.Creator.Value), setup.Creator.Value));
            }

            if (userField.FieldName.ToUpper().Equals("REQUESTEDBY") && setup.RequestedBy.Value != "" && ddl.Items.FindByValue(setup.RequestedBy.Value) == null)
            {
                ddl.Items.Add(new ListItem(GetDisplayValue(setup.RequestedBy.Value), setup.RequestedBy.Value));
            }
            try
            {
                ddl.SelectedValue = userField.Value;
            }
            catch (Exception)
            {
                ddl.SelectedValue = "";
            }
        }

        /// <summary>
        /// Same steps as the overload above, but it takes its creator and requester keys from a UDF
        /// setup instead of a table item.
        /// </summary>
        private void BindDropDownToUserField(DropDownList ddl, Valraria.Data.MxString userField, bool includeEmptyItem, Valraria.Data.UdfSetup setup)
        {
            ddl.Items.Clear();
            if (includeEmptyItem)
            {
                ddl.Items.Add(new ListItem("", ""));
            }

            Valraria.Data.OptionList optionList = CreateOptionAccess().ReadList(userField);
            foreach (Valraria.Data.Option option in optionList)
            {
                ddl.Items.Add(new ListItem(option.DisplayValue, option.FieldValue));
            }
            //For Scenario 1 where creator or requestedBy is deleted
            if (userField.FieldName.ToUpper().Equals("CREATOR") && setup.Creator.Value != "" && ddl.Items.FindByValue(setup.Creator.Value) == null)
            {
                ddl.Items.Add(new ListItem(GetDisplayValue(setup.Creator.Value), setup.Creator.Value));
            }

            if (userField.FieldName.ToUpper().Equals("REQUESTEDBY") && setup.RequestedBy.Value != "" && ddl.Items.FindByValue(setup.RequestedBy.Value) == null)
            {
                ddl.Items.Add(new ListItem(GetDisplayValue(setup.RequestedBy.Value), setup.RequestedBy.Value));
            }
            try
            {
                ddl.SelectedValue = userField.Value;
            }
            catch (Exception)
            {
                ddl.SelectedValue = "";
            }
        }

        /// <summary>
        /// Resolves a key by its object type. A user key gives the user's friendly name. A group
        /// key gives its name in brackets, such as "[Sales]", or the deleted-user display name when
        /// the group no longer exists. Any other key gives "".
        /// </summary>
        private string GetDisplayValue(string key)
        {
            string dsplyValue = "";
            Valraria.Data.MxKey tempKey = new Valraria.Data.MxKey(key);

            if (tempKey.IsForObject("User"))
            {
                dsplyValue = CreateUserAccess().GetUsersFriendlyNameByKey(key);
            }
            else if (tempKey.IsForObject("Group"))
            {
                Valraria.Data.Group group = CreateGroupAccess().GetGroup(key);

                if (group != null)
                {
                    dsplyValue = "[" + group.Name.Value + "]";
                }
                else
                {
                    dsplyValue = Valraria.Data.User.ComposeDeletedUserDisplayName(key);
                }
            }

            return dsplyValue;
        }

        /// <summary>
        /// Lists all users and groups, adding back a stored owner or read-access key missing from
        /// the list. New setups (no creator) and names containing "COPY OF" get special defaults.
        /// When the user may make public entries, or the field already has a value, that value is
        /// selected. Otherwise the current user becomes the owner.
        /// </summary>
        private void BindDropDownToOwnerTypeField(DropDownList ddl, Valraria.Data.MxString userField, bool includeEmptyItem, Valraria.Data.UdfSetup setup)
        {
            ddl.Items.Clear();
            if (includeEmptyItem)
            {
                ddl.Items.Add(new ListItem("", ""));
            }

            Valraria.Data.OptionList optionList = CreateOptionAccess().ReadAllUsersAndGroups(userField, true);
            foreach (Valraria.Data.Option option in optionList)
            {
                ddl.Items.Add(new ListItem(option.DisplayValue, option.FieldValue));
            }

            //For Scenario 1 where owner or readAccess is deleted
            if (userField.FieldName.ToUpper().Equals("OWNER") && setup.Owner.Value != "" && ddl.Items.FindByValue(setup.Owner.Value) == null)
            {
                ddl.Items.Add(new ListItem(GetDisplayValue(setup.Owner.Value), setup.Owner.Value));
            }

            if (userField.FieldName.ToUpper().Equals("READACCESS") && setup.ReadAccess.Value != "" && ddl.Items.FindByValue(setup.ReadAccess.Value) == null)
            {
                ddl.Items.Add(new ListItem(GetDisplayValue(setup.ReadAccess.Value), setup.ReadAccess.Value));
            }

            if (setup.Creator.Value.Length == 0 || setup.Name.Value.ToUpper().Contains("COPY OF"))
            {
                if (CurrentUser.Rights.AllowPublicEntries.Value || userField.Value != "")
                {
                    try
                    {
                        ddl.SelectedValue = userField.Value;
                    }
                    catch
                    {
                        // When the stored value cannot be selected, a "Public" entry with an empty
                        // value is inserted at the top and the selection is tried again.
                        ddl.Items.Insert(0, new ListItem("Public", ""));
                        ddl.SelectedValue = userField.Value;
                    }
                }
                else
                {
                    ddl.SelectedValue = CurrentUser.Key;
                }
                return;
            }
            try
            {
                ddl.SelectedValue = userField.Value;
            }
            catch
            {
                ddl.Items.Insert(0, new ListItem("Public", ""));
                ddl.SelectedValue = userField.Value;
            }
        }

        /// <summary>
        /// The same script is attached to the owner's onchange and also emitted once as a script
        /// block, so the read-access state is applied both on load and on each change.
        /// </summary>
        private void SetupAccessRightsEnableEvents(DropDownList ddlOwner, DropDownList ddlReadAccess, string controlScript)
        {

            ddlOwner.Attributes.Add("onchange", controlScript);
            UDFView.Controls.Add(new LiteralControl(RenvaZa.SessionVars.ScriptEnclose(controlScript)));

            // With the top owner entry selected, read access is forced to its own top entry and
            // disabled on the server side too.
            if (ddlOwner.SelectedIndex == 0)
            {
                ddlReadAccess.SelectedIndex = 0;
                ddlReadAccess.Enabled = false;
            }
        }
        
        private void SetupRetainYearEvents(CheckBox ckAnnual, CheckBox ckRetain)
        {
            // The {0} slot is filled per use. With client IDs "a" and "r", the click handler
            // becomes controlRetainYear('a','r', false); while the startup block calls it with
            // true.
            string scriptStr = "controlRetainYear('" + ckAnnual.ClientID.ToString()
                            + "','" + ckRetain.ClientID.ToString() + "', {0});";

            ckAnnual.Attributes.Add("onclick", string.Format(scriptStr, "false"));

            UdfDatePanel.Controls.Add(new LiteralControl("<script>" + string.Format(scriptStr, "true") + "</script>"));
       
            // Mirrors the client rule on the server: when annual is unchecked, retain is forced on
            // and disabled.
            if (!ckAnnual.Checked)
            {
                ckRetain.Checked = true;
                ckRetain.Attributes.Add("disabled", "disabled");
            }
            else
            {
                ckRetain.Attributes.Remove("disabled");
            }
        }

        /// <summary>
        /// The creator list is always disabled. When cloning, it shows the current user. For a new
        /// item (empty creator), both creator and requester default to the current user.
        /// </summary>
        private void LoadUpdateItemPanelFields(Valraria.Data.UdfSetupTableItem setup)
        {
            UdfItemUpdatePanel.DefaultButton = "UdfItemSubmitButton";
            ScrManager.SetFocus(UdfItemName);
            UdfItemName.Text = setup.Name.Value;
            UdfItemName.MaxLength = setup.Name.MaximumCharacters;

            BindDropDownToUserField(UdfItemCreator, setup.Creator, true, setup);
            if (GetCurrentCloneUdfSetupFromSession() != null)
            {
                UdfItemCreator.SelectedValue = CurrentUser.Key;
            }
            UdfItemCreator.Enabled = false;

            BindDropDownToUserField(UdfItemRequestedBy, setup.RequestedBy, true, setup);
            if (setup.Creator.Value.Length == 0)
            {
                UdfItemCreator.SelectedValue = CurrentUser.Key;
                UdfItemRequestedBy.SelectedValue = CurrentUser.Key;
            }

            UdfItemInactive.Checked = setup.IsInactive.Value;
            // The default box is checked only when Default holds exactly 1.
            UdfItemDefault.Checked = (1 == setup.Default.Value);

            // Inactive is offered only for plain table items, and Default only for yes/no items.
            // The choice is made from the runtime type of the object in Session["UdfSetupEdit"],
            // which must be set.
            UdfItemInactive.Visible = !Session["UdfSetupEdit"].GetType().Equals(typeof(Valraria.Data.UdfSetupYesNoTable));
            UdfItemDefault.Visible = Session["UdfSetupEdit"].GetType().Equals(typeof(Valraria.Data.UdfSetupYesNoTable));
        }

        private void LoadUpdateFolderPanelFields(Valraria.Data.UdfSetupFolder setup, string parentFolder)
        {
            UdfFolderPanel.DefaultButton = "UdfFolderSubmitButton";
            UdfFolderName.Focus();

            UdfFolderName.Text = setup.Name.Value;
            UdfFolderName.MaxLength = setup.Name.MaximumCharacters;
            UdfFolderParentFolder.Text = parentFolder;
            UdfFolderInactive.Checked = setup.Inactive.Value;
            // Clicking Inactive runs a client check that receives the client IDs of the checkbox,
            // the error label and the hidden flag.
            UdfFolderInactive.Attributes.Add("onclick", "FolderCheckMandatoryContents('" + UdfFolderInactive.ClientID + "','" + UdfFolderContainsMandatoryError.ClientID + "','" + UdfFolderContainsMandatoryFlag.ClientID + "')");
            // The flag is "1" when UdfFolderContainsMandatory reports mandatory fields in the
            // folder and "0" otherwise. The error label is made visible but left empty, so the
            // client check can fill it.
            UdfFolderContainsMandatoryFlag.Value = UdfFolderContainsMandatory(setup) ? "1" : "0";
            UdfFolderContainsMandatoryError.Visible = true;
            UdfFolderContainsMandatoryError.Text = "";
        }
    }
}
