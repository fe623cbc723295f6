/*
 * Holds the save, delete and reordering actions of the UDF administration page, as part of the
 * Content_UDFs page class. Saving goes through WriteToDatabase, which inserts or updates a
 * UdfSetup through UdfAccess, copies table items or folder contents when a clone source is held in
 * session, and hands non-SaaS formula fields to a background UdfSaveWorkerClass thread. Delete and
 * reset-order actions take two steps: a first handler fills the confirmation labels and switches
 * the paired MultiViews to a confirm view, and a Yes or No handler then acts and switches back.
 * Field-tree handlers read the selection from CurrentSelectedTreeNodeValuePath as 'TYPE@KEY' and
 * dispatch per entity on Session["UdfClient"] (AB, OPP, CS, CAM, USER).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI;
using Valraria.Data;
using System.Linq;
using Valraria.Web;
using System.Threading;
using System.Web;

namespace RenvaZa {
public partial class Content_UDFs : MaxAdminContentPage
{
    /// <summary>
    /// Saves one UdfSetup and chooses between insert and update: a setup with an empty Creator is
    /// new, and any clone source held in session also forces an insert. Non-SaaS formula fields
    /// take an early-return path that stores the row without its formula and leaves the rest to a
    /// background thread. All other fields are inserted or updated here, then get their
    /// description, mandatory formula and cloned folder contents. A mandatoryOptionsSelectedIndex
    /// of -1 skips the mandatory formula step.
    /// </summary>
    private void WriteToDatabase(UdfSetup setup, bool writeDescription, string description, bool isForSaaS, int mandatoryOptionsSelectedIndex = -1, string mandatoryFormulaText = "" )
    {
        bool bClone = false;
        // The clone source comes from session; when it is a folder, its key is kept for the
        // folder-content copy at the end of the method.
        UdfSetup cloneUdfSetup = GetCurrentCloneUdfSetupFromSession();
        string destinationFolderKey = "";
        if (cloneUdfSetup != null)
        {
            bClone = true;
            if (cloneUdfSetup.GetType().Equals(typeof(UdfSetupFolder))) 
            {
                destinationFolderKey = ((UdfSetupFolder)cloneUdfSetup).Key;
            }
        }

        UdfAccess udfAccess = CreateUdfAccess();
        // Example: a brand-new setup has Creator "" so bCreate is true; an existing setup saved
        // while a clone source is in session also gets true, so it is inserted as a new row rather
        // than updating its source.
        bool bCreate = (0 == setup.Creator.Value.Length) || bClone;

        if (!isForSaaS) {
            if (setup is UdfSetupAlphanumericFormula || setup is UdfSetupNumericFormula || setup is UdfSetupDateFormula) {
                Session["__max_formual_udf_saved__"] = "save_pressed";
                string formula = "";

                // On create, the formula text is taken out of the setup and blanked before
                // UdfSetupInsert, so the row is first stored with an empty formula and the text is
                // passed to the worker instead.
                if (bCreate)
                {
                    if (setup is UdfSetupAlphanumericFormula)
                    {
                        formula = ((UdfSetupAlphanumericFormula)setup).Formula.Value;
                        ((UdfSetupAlphanumericFormula)setup).Formula.Value = "";
                    }
                    else if (setup is UdfSetupDateFormula)
                    {
                        formula = ((UdfSetupDateFormula)setup).Formula.Value;
                        ((UdfSetupDateFormula)setup).Formula.Value = "";
                    }
                    else if (setup is UdfSetupNumericFormula)
                    {
                        formula = ((UdfSetupNumericFormula)setup).Formula.Value;
                        ((UdfSetupNumericFormula)setup).Formula.Value = "";
                    }
                    udfAccess.UdfSetupInsert(setup);
                    MoveUpNewUDFSetup(udfAccess, setup, GetSelectedUdfSetupFromSession());
                }
                if (writeDescription)
                {
                    udfAccess.SetUdfSetupDescription(setup.Key, description);
                }

                // The key goes into session before the thread starts. The worker receives the
                // Session object, ValrariaSession.AbMaster, the login string, the setup, the
                // description, the create flag and the extracted formula, and runs DoSave on its
                // own thread while this request returns with the localized wait message in
                // strLoadingWait. Session["loginString"] must be set, or ToString throws before
                // the thread is created.
                Session["NewlyInsertedUDFKey"] = setup.Key;
                Thread thread = new Thread(
                        new UdfSaveWorkerClass(Session, ValrariaSession.AbMaster, Session["loginString"].ToString(), setup, description, bCreate, formula).DoSave);
                strLoadingWait = HttpUtility.JavaScriptStringEncode(m_StrResMgr.GetString(-1, "MSG_SAVING_WAIT", true));
                thread.Start();
                return;
            }
        }

        // Create path for every non-formula field, and for formula fields when isForSaaS is true.
        if (bCreate)
        {
            udfAccess.UdfSetupInsert(setup);
            // The new setup is repositioned relative to the setup selected in the tree; see
            // MoveUpNewUDFSetup.
            MoveUpNewUDFSetup(udfAccess, setup, GetSelectedUdfSetupFromSession());

            UdfSetup cloneSetup = GetCurrentCloneUdfSetupFromSession();
            // Yes/No clone: the new setup is re-read with ReadTableUdfSetup and handled only when
            // it has exactly two items. Their properties are then overwritten from the clone's
            // items instead of inserting copies, matching by Default: the item whose Default is 1
            // takes the values of the clone's default item, and the other takes the clone's
            // remaining item.
            if (cloneSetup != null && cloneSetup.GetType().Name == "UdfSetupYesNoTable")
            {
                try
                {
                    // The cast throws if the re-read setup is not a UdfSetupYesNoTable, and a null
                    // read fails on .Items; either failure lands in the empty catch and the items
                    // keep their inserted values.
                    UdfSetupYesNoTable NewSetup = (UdfSetupYesNoTable) ReadTableUdfSetup(setup.Key);
                    if(2 == NewSetup.Items.Count)
                    {
                        UdfSetupTableItem CloneDefultItem = null;
                        UdfSetupTableItem CloneAltItem = null;
                        // With two clone items, the last one with Default 1 and the last one
                        // without are kept; if either stays null, the dereference below throws and
                        // the catch skips the remaining steps.
                        foreach (UdfSetupTableItem cloneItem in ((UdfSetupYesNoTable)cloneSetup).Items)
                        {
                            // The default value is always 1 for a Yes/No UDF in the System Control
                            if(1 == cloneItem.Default.Value)
                            {
                                CloneDefultItem = cloneItem;
                            }
                            else
                            {
                                CloneAltItem = cloneItem;
                            }
                        }

                        int itemCount = 0;
                        foreach (UdfSetupTableItem item in NewSetup.Items)
                        {
                            if (1 == item.Default.Value)
                            {
                                item.AlternateSortValue.Value = CloneDefultItem.AlternateSortValue.Value;
                                item.IsInactive.Value = CloneDefultItem.IsInactive.Value;
                                item.Name.Value = CloneDefultItem.Name.Value;
                                item.Owner.Value = CloneDefultItem.Owner.Value;
                                item.ReadAccess.Value = CloneDefultItem.ReadAccess.Value;
                                item.RequestedBy.Value = CloneDefultItem.RequestedBy.Value;
                            }
                            else
                            {
                                item.AlternateSortValue.Value = CloneAltItem.AlternateSortValue.Value;
                                item.IsInactive.Value = CloneAltItem.IsInactive.Value;
                                item.Name.Value = CloneAltItem.Name.Value;
                                item.Owner.Value = CloneAltItem.Owner.Value;
                                item.ReadAccess.Value = CloneAltItem.ReadAccess.Value;
                                item.RequestedBy.Value = CloneAltItem.RequestedBy.Value;
                            }
                            // A foreach variable cannot be passed by ref, so it is copied into a
                            // local first.
                            UdfSetupTableItem cloneItem = item;
                            udfAccess.UdfSetupTableItemUpdate(setup.Key, ref cloneItem);
                            itemCount++;
                            // The default Yes/No UDF is in this order: Yes, No
                            // We want the default value to be No, so need to move the Yes item down if it is needed
                            if (2 == itemCount)
                            {
                                // After both items are written, the clone's sort values are
                                // compared as strings; when the default item's value sorts first,
                                // the item updated second is moved down once. Example: default "1"
                                // and alternate "2" give a negative CompareTo and one
                                // UdfSetupTableItemMoveDown; default "2" and alternate "1" leave
                                // the order as it is. Because the comparison is textual, "10"
                                // sorts before "9".
                                if (0 > CloneDefultItem.AlternateSortValue.ToString().CompareTo(CloneAltItem.AlternateSortValue.ToString()))
                                {
                                    udfAccess.UdfSetupTableItemMoveDown(item.Key);
                                }
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                    // The current UDF may not of type YesNoTable and may of type Table, just use original code
                }
            }
            else if(cloneSetup != null && cloneSetup.GetType().Name == "UdfSetupTable")
            {
                // Plain table clone: each of the clone's items is inserted as a new item under the
                // new setup's key, with no order adjustment afterwards.
                foreach (UdfSetupTableItem item in ((UdfSetupTable)cloneSetup).Items)
                {
                    UdfSetupTableItem cloneItem = item;
                    udfAccess.UdfSetupTableItemInsert(setup.Key, ref cloneItem);
                }
            }
        }
        else
        {
            // Existing setups are updated in place; clone copying never runs here, because bCreate
            // is true whenever a clone source is present.
            udfAccess.UdfSetupUpdate(setup);
        }
        // This path passes the setup object to SetUdfSetupDescription, while the formula path
        // passes only the key.
        if (writeDescription)
        {
            udfAccess.SetUdfSetupDescription(setup, description);
        }

        // Mandatory formulas apply only to fields for AbEntry, Opportunity or CSCase. Index 2
        // stores mandatoryFormulaText, and any other index except -1 clears it by saving an empty
        // string.
        if (mandatoryOptionsSelectedIndex != -1)
        {
            if (setup.ForAbEntry || setup.ForOpportunity || setup.ForCSCase)
            {
                if (mandatoryOptionsSelectedIndex == 2) {
                    udfAccess.SaveMandatoryFormula(setup, mandatoryFormulaText);
                } else {
                    udfAccess.SaveMandatoryFormula(setup, "");
                }
            }
        }

        // Both save paths leave the saved setup's key in Session["NewlyInsertedUDFKey"].
        Session["NewlyInsertedUDFKey"] = setup.Key;
        // When the clone source was a folder, the per-client clone call receives the new key and
        // that folder's key. A UdfClient value outside AB, OPP, CS, CAM and USER copies nothing.
        if (0 < destinationFolderKey.Length)
        {
            if (Session["UdfClient"].ToString().CompareTo("AB") == 0)
            {
                udfAccess.UdfSetupCloneAbEntryFolderContents(setup.Key, destinationFolderKey);
                return;
            }
            else if (Session["UdfClient"].ToString().CompareTo("OPP") == 0)
            {
                udfAccess.UdfSetupCloneOpportunityFolderContents(setup.Key, destinationFolderKey);
                return;
            }
            else if (Session["UdfClient"].ToString().CompareTo("CS") == 0)
            {
                udfAccess.UdfSetupCloneCSCaseFolderContents(setup.Key, destinationFolderKey);
                return;
            }
            else if (Session["UdfClient"].ToString().CompareTo("CAM") == 0)
            {
                udfAccess.UdfSetupCloneCampaignFolderContents(setup.Key, destinationFolderKey);
                return;
            }
            else if (Session["UdfClient"].ToString().CompareTo("USER") == 0)
            {
                udfAccess.UdfSetupCloneUserFolderContents(setup.Key, destinationFolderKey);
                return;
            }
        }

    }
    
    /// <summary>
    /// Repositions a freshly inserted setup relative to the selected setup, using their
    /// AlternateSortValue strings parsed as 64-bit integers. Nothing happens when either setup is
    /// null or either sort value is empty. A non-numeric value makes Convert.ToInt64 throw a
    /// FormatException.
    /// </summary>
    private void MoveUpNewUDFSetup(UdfAccess udfAccess, UdfSetup newSetup, UdfSetup selectedSetup)
    {
        if (newSetup != null && "" != newSetup.AlternateSortValue.Value
                && null != selectedSetup && "" != selectedSetup.AlternateSortValue.Value)
        {
            long sortValNewSetup = Convert.ToInt64(newSetup.AlternateSortValue.Value);
            long sortValSelSetup = Convert.ToInt64(selectedSetup.AlternateSortValue.Value);
            // Folder selected: the new setup is moved up once for each unit of the count from
            // GetNumberOfUdfSetupInTheSameFolder, and the method returns without running the
            // sort-value loop.
            if (selectedSetup.GetType().Equals(typeof(UdfSetupFolder))) 
            {
                // If the selected item is a folder, we want the new item to be at the folder level, not moved up past the folder
                int numberOfMoves = udfAccess.GetNumberOfUdfSetupInTheSameFolder(newSetup);
                for(int tIndex=0; tIndex< numberOfMoves; tIndex++)
                {
                    udfAccess.UdfSetupMoveUp(newSetup.Key);
                }
                return;
            }
            // Otherwise the new setup steps up one place at a time, re-reading its own sort value
            // after each move, while that value is greater than the selected setup's. The selected
            // setup's value is read once and never refreshed. Example: with selected 5 and new 8,
            // moves continue until the re-read value is 5 or less, then one UdfSetupMoveDown steps
            // the new setup back one place.
            while (sortValNewSetup > sortValSelSetup)
            {
                udfAccess.UdfSetupMoveUp(newSetup.Key);
                UdfSetup tempSetup = new UdfSetup();
                tempSetup = ReadUdfSetup(newSetup.Key);
                sortValNewSetup = Convert.ToInt64(tempSetup.AlternateSortValue.Value);
            }
            udfAccess.UdfSetupMoveDown(newSetup.Key); //Because it was trumped one to fare
        }
    }


    /// <summary>
    /// Expands every ancestor of currentNode up to the root by recursing on each parent;
    /// currentNode itself is not expanded.
    /// </summary>
    private void ExpandParentFolders(TreeNode currentNode)
    {
        TreeNode parentNode = currentNode.Parent;
        if (parentNode != null) 
        {
            parentNode.Expand();
            ExpandParentFolders(parentNode);
            return;
        }
    }

    /// <summary>
    /// Saves one table item under the setup held in session: an empty Creator means insert,
    /// otherwise update. After an insert, the item is moved up once and then down once. Because
    /// setup is passed by ref, the moves use the key of whatever instance the insert leaves in the
    /// variable.
    /// </summary>
    private void WriteItemToDatabase(UdfSetupTableItem setup)
    {
        UdfAccess udfAccess = CreateUdfAccess();
        if (0 == setup.Creator.Value.Length)
        {
            udfAccess.UdfSetupTableItemInsert(GetCurrentUdfSetupFromSession().Key, ref setup);
            udfAccess.UdfSetupTableItemMoveUp(setup.Key);
            udfAccess.UdfSetupTableItemMoveDown(setup.Key);
        }
        else
        {
            udfAccess.UdfSetupTableItemUpdate(GetCurrentUdfSetupFromSession().Key, ref setup);
        }
    }

    /// <summary>
    /// Derives a folder key from the selection path 'TYPE@KEY'. Example: 'FO@k1' returns 'k1'; ''
    /// or 'ROOT' returns ''; any other type returns the ParentFolder value of the setup read for
    /// that key, or null if that read throws ArgumentOutOfRangeException.
    /// </summary>
    private String GetParentFolderKeyOfSelection()
    {
        String parentFolderKey = "";
        string path = CurrentSelectedTreeNodeValuePath.Value;
        if (0 < path.Length && path != "ROOT")
        {
            string[] pathSplitted = path.Split(new char[]{'@'});
            string selectedKey = pathSplitted[1];
            if (pathSplitted[0].CompareTo("FO") == 0)
            {
                parentFolderKey = selectedKey;
            }
            else
            {
                try
                {
                    parentFolderKey = ReadUdfSetup(selectedKey).ParentFolder.Value;
                // The key is not found 
                } catch (ArgumentOutOfRangeException)
                {
                    return null;
                }
            }
        }
        return parentFolderKey;
    }

    /// <summary>
    /// Fetches the stored description for a setup key through a new UdfAccess.
    /// </summary>
    private string ReadUdfSetupDescription(string udfSetupKey)
    {        
        UdfAccess udfAccess = CreateUdfAccess();
        return udfAccess.GetUdfSetupDescription(udfSetupKey);
    }

    /// <summary>
    /// Looks up one setup by key with the reader that matches Session["UdfClient"] and takes the
    /// first element of the list it returns. It returns null when the client value matches none of
    /// the five codes, or when anything in the block throws, such as indexing an empty result.
    /// Callers therefore get null rather than an exception.
    /// </summary>
    private UdfSetup ReadUdfSetup(string udfSetupKey)
    {
        UdfAccess udfAccess = CreateUdfAccess();
        UdfSetup udfSetup = null;
        try
        {
            if (Session["UdfClient"].ToString().CompareTo("AB") == 0)
            {
                udfSetup = udfAccess.ReadAbEntryUdfSetupList(MxSearchString.MakeKEY(udfSetupKey))[0];
            }
            else if (Session["UdfClient"].ToString().CompareTo("OPP") == 0)
            {
                udfSetup = udfAccess.ReadOpportunityUdfSetupList(MxSearchString.MakeKEY(udfSetupKey))[0];
            }
            else if (Session["UdfClient"].ToString().CompareTo("CS") == 0)
            {
                udfSetup = udfAccess.ReadCSCaseUdfSetupList(MxSearchString.MakeKEY(udfSetupKey))[0];
            }
            else if (Session["UdfClient"].ToString().CompareTo("CAM") == 0)
            {
                udfSetup = udfAccess.ReadCampaignUdfSetupList(MxSearchString.MakeKEY(udfSetupKey))[0];
            }
            else if (Session["UdfClient"].ToString().CompareTo("USER") == 0)
            {
                udfSetup = udfAccess.ReadUserUdfSetupList(MxSearchString.MakeKEY(udfSetupKey))[0];
            }
        }
        catch
        {
            // We allow this exception to occur and we return a null value
        }
        return udfSetup;
    }

    /// <summary>
    /// Same lookup as ReadUdfSetup, but passes true as the second argument of each reader.
    /// WriteToDatabase uses it to reach the items of a new Yes/No setup. Failures here also give
    /// null.
    /// </summary>
    private UdfSetup ReadTableUdfSetup(string udfSetupKey)
    {
        UdfAccess udfAccess = CreateUdfAccess();
        UdfSetup udfSetup = null;
        try
        {
            if (Session["UdfClient"].ToString().CompareTo("AB") == 0)
            {
                udfSetup = udfAccess.ReadAbEntryUdfSetupList(MxSearchString.MakeKEY(udfSetupKey),true)[0];
            }
            else if (Session["UdfClient"].ToString().CompareTo("OPP") == 0)
            {
                udfSetup = udfAccess.ReadOpportunityUdfSetupList(MxSearchString.MakeKEY(udfSetupKey),true)[0];
            }
            else if (Session["UdfClient"].ToString().CompareTo("CS") == 0)
            {
                udfSetup = udfAccess.ReadCSCaseUdfSetupList(MxSearchString.MakeKEY(udfSetupKey),true)[0];
            }
            else if (Session["UdfClient"].ToString().CompareTo("CAM") == 0)
            {
                udfSetup = udfAccess.ReadCampaignUdfSetupList(MxSearchString.MakeKEY(udfSetupKey),true)[0];
            }
            else if (Session["UdfClient"].ToString().CompareTo("USER") == 0)
            {
                udfSetup = udfAccess.ReadUserUdfSetupList(MxSearchString.MakeKEY(udfSetupKey),true)[0];
            }
        }
        catch
        {
            // We allow this exception to occur and we return a null value
        }
        return udfSetup;
    }

    /// <summary>
    /// 
    /// If the selected item in tree is neither the root node nor a folder
    /// then the item is opened for editing as a copy. 
    /// 
    /// </summary>
    protected void SaveAsButton_OnClick(object sender, EventArgs e)
    {
        CheckSession();
        string path = CurrentSelectedTreeNodeValuePath.Value;
        if (0 < path.Length)
        {
            string[] pathSplitted = path.Split(new char[]{'@'});
            string type = pathSplitted[0];

            if (type == "ROOT" 
                || type == "FO")
            {
                return;
            }

            // A path without '@' reaches StartEdit with an empty key.
            string key = string.Empty;
            if (pathSplitted.Length > 1)
            {
                key = pathSplitted[1];
            }

            // Enable all controls
            EnableDisableControlsForUserRights(true);
            StartEdit(type, key, true);
            return;


        }
    }

    /// <summary>
    /// Prepares the delete confirmation for the tree selection without deleting anything;
    /// DeleteUdfYesButton_OnClick does the deletion. The message is built in layers, each replacing
    /// the one before: the general confirmation, then field used in formulas, then system field,
    /// then no rights. The last two also hide both Yes buttons and turn both No buttons into
    /// Cancel.
    /// </summary>
    protected void DeleteUdfButton_OnClick(object sender, EventArgs e)
    {
        CheckSession();
        string path = CurrentSelectedTreeNodeValuePath.Value;
        if (0 < path.Length)
        {
            string[] pathSplitted = path.Split(new char[] 
                                                    { '@' });
            string type = pathSplitted[0];
            string udfClassName = "";
            string xKey = "";
            // xKey takes the Key of a newly constructed entity of the client's type and is passed
            // to IsFieldInUseByFormulas; for USER it stays empty.
            if (Session["UdfClient"].ToString().CompareTo("AB") == 0)
            {
                udfClassName = m_StrResMgr.GetString(-1, "GEN_TXT_AB");
                xKey = (new AbEntry()).Key;
            }
            else if (Session["UdfClient"].ToString().CompareTo("OPP") == 0)
            {
                udfClassName = m_StrResMgr.GetString(-1, "GEN_TXT_OPP");
                xKey = (new Opportunity()).Key;
            }
            else if (Session["UdfClient"].ToString().CompareTo("CS") == 0)
            {
                udfClassName = m_StrResMgr.GetString(-1, "GEN_TXT_CS_CASE");
                xKey = (new CSCase()).Key;
            }
            else if (Session["UdfClient"].ToString().CompareTo("CAM") == 0)
            {
                udfClassName = m_StrResMgr.GetString(-1, "GEN_TXT_CAMP");
                xKey = (new AutomatedCampaign()).Key;
            }
            else if (Session["UdfClient"].ToString().CompareTo("USER") == 0)
            {
                udfClassName = m_StrResMgr.GetString(-1, "GEN_TXT_USER");
                // No valid key for users
            }


            // A path without a key, such as 'ROOT', returns and leaves the panel unchanged.
            if (pathSplitted.Length < 2)
            {
                return;
            }

            // Folder branch: it shows the MSG_UDF_DEL_ALL_CONFIRMATION text without reading a
            // setup or checking rights, and it does not reset button texts or visibility. The Yes
            // handler checks only the UdfDelete right for folders.
            if (type.CompareTo("FO") == 0)
            {
                DeleteUdfConfirmLabel.Text = string.Format(m_StrResMgr.GetString(-1, "MSG_UDF_DEL_ALL_CONFIRMATION"), udfClassName);
            }
            else
            {
                // The resource text holds an HTML-escaped break, which is turned back into a real
                // <br /> before formatting.
                DeleteUdfConfirmLabel.Text = string.Format(m_StrResMgr.GetString(-1, 
                                "MSG_UDF_DEL_CONFIRMATION").Replace("&lt;br/&gt;", "<br />"), udfClassName);
                // Make sure the text for the buttons is correct
                DeleteUdfYesButton.Visible = true;
                DeleteUdfYesButton2.Visible = true;
                DeleteUdfNoButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_NO");
                DeleteUdfNoButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_NO");
                DeleteUdfNoButton.ImageUrl = "~/images/Buttons/btnNo.gif";
                DeleteUdfNoButton2.ImageUrl = "~/images/Buttons/btnNo.gif";

                string key = pathSplitted[1];
                try 
                {
                    UdfSetup udfSetup = ReadUdfSetup(key);
                    UdfAccess udfAccess = CreateUdfAccess();
                    // A field referenced by formulas gets a different warning, but the Yes buttons
                    // stay available.
                    if (udfAccess.IsFieldInUseByFormulas(udfSetup.Key, xKey))
                    {
                        DeleteUdfConfirmLabel.Text = string.Format(m_StrResMgr.GetString(-1,
                            "MSG_UDF_IN_FORMULA_DEL_CONFIRMATION").Replace("&lt;br/&gt;", "<br />"), udfClassName);
                    }
                    
                    TreeNode selectedNode = FindNodeByValue(UdfTreeView.Nodes, path);
                    if (selectedNode != null)
                    {
                        // Expanding the parent node ensures for a folder Node that
                        // when the confirmation message occurs that the sub-Udf's will be seen 
                        // and therefore requested in source code(when the Delete Udf folder occurs)
                        selectedNode.Parent.Expand();
                    }
                    // Determine if the current user has rights to modify this record
                    bool isRightsOk = HasUdfDeleteRights(udfSetup);

                    // Deletable is checked before rights, so a system field shows the system-field
                    // message even to users who lack delete rights.
                    if (!udfSetup.Deletable)
                    {
                        // We show this special Delete Confirmation if the field that is selected is a system field and cannot be deleted
                        DeleteUdfConfirmLabel.Text = string.Format(m_StrResMgr.GetString(-1,
                            "MSG_UDF_DEL_SYSTEM_FIELD").Replace("&lt;br/&gt;", "<br />"), udfClassName);
                        DeleteUdfYesButton.Visible = false;
                        DeleteUdfYesButton2.Visible = false;
                        DeleteUdfNoButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
                        DeleteUdfNoButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
                        DeleteUdfNoButton.ImageUrl = "~/images/Buttons/btnCancel.gif";
                        DeleteUdfNoButton2.ImageUrl = "~/images/Buttons/btnCancel.gif";
                    }
                    else if (!isRightsOk)
                    {
                        // We show this special Delete Confirmation if the user does not have the right to delete this field
                        DeleteUdfConfirmLabel.Text = string.Format(m_StrResMgr.GetString(-1,
                            "MSG_UDF_DEL_NO_RIGHTS").Replace("&lt;br/&gt;", "<br />"), udfClassName);
                        DeleteUdfYesButton.Visible = false;
                        DeleteUdfYesButton2.Visible = false;
                        DeleteUdfNoButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
                        DeleteUdfNoButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
                        DeleteUdfNoButton.ImageUrl = "~/images/Buttons/btnCancel.gif";
                        DeleteUdfNoButton2.ImageUrl = "~/images/Buttons/btnCancel.gif";
                    }
                }
                // The key is not found 
                catch (ArgumentOutOfRangeException)
                {
                    return;
                }
            }

            // Both panels get the same text, both MultiViews switch to the confirm view, and the
            // tree stays disabled until the Yes or No handler re-enables it.
            DeleteUdfConfirmLabel2.Text = DeleteUdfConfirmLabel.Text;
            UdfButtonsMultiView.SetActiveView(DeleteUdfConfirmView);
            UdfButtonsMultiView2.SetActiveView(DeleteUdfConfirmView2);
            EnableUdfTreeView(false);
        }
        // If no field has been selected for deletion ask the user to select a field for deletion
        else
        {
            // No selection: only Cancel is offered, and the tree stays enabled.
            DeleteUdfConfirmLabel.Text = string.Format(m_StrResMgr.GetString(-1, "GEN_UDF_DEL_NO_FIELD_SELECTED"));
            DeleteUdfConfirmLabel2.Text = DeleteUdfConfirmLabel.Text;
            // Make sure the text for the buttons is correct
            DeleteUdfYesButton.Visible = false;
            DeleteUdfYesButton2.Visible = false;
            DeleteUdfNoButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
            DeleteUdfNoButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
            DeleteUdfNoButton.ImageUrl = "~/images/Buttons/btnCancel.gif";
            DeleteUdfNoButton2.ImageUrl = "~/images/Buttons/btnCancel.gif";
            UdfButtonsMultiView.SetActiveView(DeleteUdfConfirmView);
            UdfButtonsMultiView2.SetActiveView(DeleteUdfConfirmView2);
        }
    }
    
    
    /// <summary>
    /// find the node in the udf tree by node path value
    /// </summary>
    private TreeNode FindNodeByValue(TreeNodeCollection Nodes, string value)
    {
        // Depth-first, pre-order search that compares the full node Value exactly and returns the
        // first match, or null.
        foreach (TreeNode tn in Nodes)
        {
            if (tn.Value == value)
            {
                return tn;
            }

            if (tn.ChildNodes.Count > 0)
            {
                TreeNode selectedNodeChild = FindNodeByValue(tn.ChildNodes, value);
                if (selectedNodeChild != null)
                {
                    return selectedNodeChild;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Keeps UdfTreeViewEnabledFlag in step with UdfTreeView.Enabled as "1" or "0". The delete and
    /// reset confirmations disable the tree through this method, and their Yes and No handlers
    /// enable it again.
    /// </summary>
    private void EnableUdfTreeView(bool bEnable)
    {
        UdfTreeView.Enabled = bEnable;
        UdfTreeViewEnabledFlag.Value = (bEnable ? "1" : "0");
    }

    /// <summary>
    /// A user may delete a field only with the UdfDelete right plus one of the following: the right
    /// to modify other users' private entries, a field with no owner, a field the user owns, or a
    /// field owned by one of the user's groups. Example: owner "G1" with user groups {G1, G2}
    /// passes when UdfDelete is set; with UdfDelete false it fails whatever the owner.
    /// </summary>
    private bool HasUdfDeleteRights(UdfSetup udfSetup)
    {
        HashSet<string> allMemberOf = new HashSet<string>();
        foreach (Group item in CreateUserAccess().ReadGroupList(CurrentUser))
        {
            allMemberOf.Add(item.Key);
        }

        return (CurrentUser.Rights.UdfDelete.Value 
            && (CurrentUser.Rights.AllowModifyOtherUsersPrivateEntries.Value || 
                udfSetup.Owner.Value == "" || 
                udfSetup.Owner.Value == CurrentUser.Key || 
                allMemberOf.Contains(udfSetup.Owner.Value)));
    }

    /// <summary>
    /// Gets the node by id.
    /// </summary>
    /// <param name="CurrentNode">The current node.</param>
    /// <param name="id">The id.</param>
    TreeNode getNodeById(TreeNode CurrentNode, string id)
    {
        // Pre-order search that matches by suffix rather than equality, so either the full
        // 'TYPE@KEY' path or the bare key can find a node. An empty id matches the first node
        // visited, because every string ends with the empty string.
        if (CurrentNode.Value.EndsWith(id))
        {
            return CurrentNode;
        }
        else
        {
            TreeNodeCollection childNodes = CurrentNode.ChildNodes;
            if (childNodes != null && childNodes.Count > 0)
            {
                for (int i = 0; i < childNodes.Count; i++)
                {
                    TreeNode node = getNodeById(childNodes[i], id);
                    if (node != null)
                    {
                        return node;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Handles the Click event of the DeleteUdfYesButton control.
    /// User confirmed to delete an udf field
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    protected void DeleteUdfYesButton_OnClick(object sender, EventArgs e)
    {
        CheckSession();
        UdfAccess udfAccess = CreateUdfAccess();
        string path = CurrentSelectedTreeNodeValuePath.Value;
        if (0 < path.Length)
        {
            string[] pathSplitted = path.Split(new char[] { '@' });
            string type = pathSplitted[0];
            string key = pathSplitted[1];
            // Folders are deleted on the UdfDelete right alone. Other fields are re-read and must
            // still exist, be Deletable and pass HasUdfDeleteRights, repeating the checks made
            // when the confirmation was built.
            bool canDelete = CurrentUser.Rights.UdfDelete.Value;
            if (type.CompareTo("FO") != 0)
            {
                UdfSetup udfSetup = ReadUdfSetup(key);
                canDelete = (udfSetup != null && udfSetup.Deletable && HasUdfDeleteRights(udfSetup));
            }
            if (canDelete)
            {
                // After a delete, the stored selection path and order are cleared; when deletion
                // is refused, they stay as they were.
                udfAccess.UdfSetupDelete(key);
                CurrentSelectedTreeNodeValuePath.Value = "";
                CurrentSelectedTreeNodeOrder.Value = "";
            }
            
        }

        // Whatever happened, both button panels return to the normal view, the tree is re-enabled
        // and the list reloads for "UDF" plus the client code, for example "UDFAB".
        UdfButtonsMultiView.SetActiveView(UdfButtonView);
        UdfButtonsMultiView2.SetActiveView(UdfButtonView2);
        EnableUdfTreeView(true);

        LoadUDFList("UDF" + Session["UdfClient"].ToString());
    }

    /// <summary>
    /// Handles the Click event of the DeleteUdfNoButton control.
    /// User choose not to delete the udf field
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    protected void DeleteUdfNoButton_OnClick(object sender, EventArgs e)
    {
        // Leaves the data untouched and restores the normal buttons and an enabled tree.
        CheckSession();
        UdfButtonsMultiView.SetActiveView(UdfButtonView);
        UdfButtonsMultiView2.SetActiveView(UdfButtonView2);
        EnableUdfTreeView(true);
    }

    /// <summary>
    /// Resets the stored order of each direct child of the selected tree node; grandchildren are
    /// not visited. The node is found with getNodeById across the root nodes, so the first node
    /// whose value ends with the selected path wins.
    /// </summary>
    protected void ResetOrderUdfYesButton_OnClick(object sender, EventArgs e)
    {
        CheckSession();
        bool isNeedRefreshTree = false;
        TreeNodeCollection nodes = UdfTreeView.Nodes;
        TreeNode selectedNode = null;
        if (nodes != null && nodes.Count > 0)
        {
            foreach (TreeNode node in nodes)
            {
                TreeNode needReset = getNodeById(node, CurrentSelectedTreeNodeValuePath.Value);
                if (needReset != null)
                {
                    selectedNode = needReset;
                    break;
                }
            }

            if (selectedNode != null)
            {
                TreeNodeCollection childNodes = selectedNode.ChildNodes;
                if (childNodes != null && childNodes.Count > 0)
                {
                    UdfAccess udfAccess = CreateUdfAccess();
                    foreach (TreeNode node in childNodes)
                    {
                        string[] nodeParams = node.Value.Split(new char[] { '@' });
                        string nodeKey = nodeParams[1];
                        // Children with an empty key are skipped, and a child whose reset throws
                        // is skipped as well. The tree reloads only if at least one reset
                        // succeeded.
                        if (nodeKey != string.Empty)
                        {
                            try
                            {
                                udfAccess.UdfSetupResetOrder(nodeKey);
                                isNeedRefreshTree = true;
                            }
                            catch (Exception)
                            {
                                // can not reset selected field order
                            }
                        }
                    }

                }
            }
        }

        UdfButtonsMultiView.SetActiveView(UdfButtonView);
        UdfButtonsMultiView2.SetActiveView(UdfButtonView2);
        EnableUdfTreeView(true);

        if (isNeedRefreshTree)
        {
            LoadUDFList("UDF" + Session["UdfClient"].ToString());
        }
    }

    /// <summary>
    /// Closes the reset confirmation without changing anything.
    /// </summary>
    protected void ResetOrderUdfNoButton_OnClick(object sender, EventArgs e)
    {
        CheckSession();
        UdfButtonsMultiView.SetActiveView(UdfButtonView);
        UdfButtonsMultiView2.SetActiveView(UdfButtonView2);
        EnableUdfTreeView(true);
    }

    /// <summary>
    /// Resets the order of every child under each root node of the item tree, skipping the entry
    /// keyed "INSERT". It then restores the item buttons, re-enables the item tree and reloads the
    /// items of the setup held in session.
    /// </summary>
    protected void ResetOrderUdfItemYesButton_OnClick(object sender, EventArgs e)
    {
        CheckSession();

        foreach (TreeNode node in UdfItemTreeView.Nodes)
        {
            if (node.ChildNodes.Count > 0)
            {
                TreeNodeCollection childNodes = node.ChildNodes;
                if (childNodes != null)
                {
                    UdfAccess udfAccess = CreateUdfAccess();
                    foreach (TreeNode child in childNodes)
                    {
                        string[] nodeParams = child.Value.Split(new char[] { '@' });
                        string nodeKey = nodeParams[1];
                        if (nodeKey.CompareTo("INSERT") != 0)
                        {
                            udfAccess.UdfSetupTableItemResetOrder(nodeKey);
                        }
                    }
                }
            }
        }

        UdfItemButtonsMultiView.SetActiveView(UdfItemButtonView);
        UdfItemButtonsMultiView2.SetActiveView(UdfItemButtonView2);
        UdfItemTreeView.Enabled = true;

        LoadUDFItemList(GetCurrentUdfSetupFromSession().Key);
    }

    /// <summary>
    /// Closes the item reset confirmation without changing anything.
    /// </summary>
    protected void ResetOrderUdfItemNoButton_OnClick(object sender, EventArgs e)
    {
        CheckSession();
        UdfItemButtonsMultiView.SetActiveView(UdfItemButtonView);
        UdfItemButtonsMultiView2.SetActiveView(UdfItemButtonView2);
        UdfItemTreeView.Enabled = true;
    }

    /// <summary>
    /// Reset order udf item button on click.
    /// </summary>
    protected void ResetOrderUdfItemButton_OnClick(object sender, EventArgs e)
    {
        // i ends up as the child count of the last root node that has any children, not a total
        // across roots. Example: roots with 3 and then 1 child give 1, so no confirmation appears.
        int i = 0;
        foreach(TreeNode node in UdfItemTreeView.Nodes)
        {
            if(node.ChildNodes.Count > 0)
            {
                TreeNodeCollection childNodes = node.ChildNodes;
                if(childNodes != null)
                {
                    i = childNodes.Count;
                }
            }
        }

        // No udf items exist in list, no reset required.
        if (i > 1)
        {
            // With more than one such child, the confirmation names the client's entity type,
            // takes over both item button panels and disables the item tree until the Yes or No
            // handler runs.
            string typeName = "";

            if (Session["UdfClient"].ToString().CompareTo("AB") == 0)
            {
                typeName = m_StrResMgr.GetString(-1, "GEN_TXT_AB");

            }
            else if (Session["UdfClient"].ToString().CompareTo("OPP") == 0)
            {
                typeName = m_StrResMgr.GetString(-1, "GEN_TXT_OPP");

            }
            else if (Session["UdfClient"].ToString().CompareTo("CS") == 0)
            {
                typeName = m_StrResMgr.GetString(-1, "GEN_TXT_CS_CASE");

            }
            else if (Session["UdfClient"].ToString().CompareTo("CAM") == 0)
            {
                typeName = m_StrResMgr.GetString(-1, "GEN_TXT_CAMP");

            }
            else if (Session["UdfClient"].ToString().CompareTo("USER") == 0)
            {
                typeName = m_StrResMgr.GetString(-1, "GEN_TXT_USER");
            }

            ResetOrderUdfItemConfirmLabel.Text = string.Format(m_StrResMgr.GetString(-1, "MSG_UDF_ITEM_RESET_ORDER_CONFIRMATION"), typeName);
            ResetOrderUdfItemConfirmLabel2.Text = string.Format(m_StrResMgr.GetString(-1, "MSG_UDF_ITEM_RESET_ORDER_CONFIRMATION"), typeName);

            UdfItemButtonsMultiView.SetActiveView(ResetOrderUdfItemConfirmView);
            UdfItemButtonsMultiView2.SetActiveView(ResetOrderUdfItemConfirmView2);
            UdfItemTreeView.Enabled = false;
        }
    }


    /// <summary>
    /// Shows the reset-order confirmation only when the root or a folder is selected; a field
    /// selection or an empty path changes nothing.
    /// </summary>
    protected void ResetOrderButton_OnClick(object sender, EventArgs e)
    {
        CheckSession();
        string path = CurrentSelectedTreeNodeValuePath.Value;
        if (0 < path.Length)
        {
            string[] pathSplitted = path.Split(new char[] { '@' });
            string type = pathSplitted[0];

            string udfClass = "";
            string xKey = "";
            if (Session["UdfClient"].ToString().CompareTo("AB") == 0)
            {
                udfClass = m_StrResMgr.GetString(-1, "GEN_TXT_AB");
                xKey = (new AbEntry()).Key;
            }
            else if (Session["UdfClient"].ToString().CompareTo("OPP") == 0)
            {
                udfClass = m_StrResMgr.GetString(-1, "GEN_TXT_OPP");
                xKey = (new Opportunity()).Key;
            }
            else if (Session["UdfClient"].ToString().CompareTo("CS") == 0)
            {
                udfClass = m_StrResMgr.GetString(-1, "GEN_TXT_CS_CASE");
                xKey = (new CSCase()).Key;
            }
            else if (Session["UdfClient"].ToString().CompareTo("CAM") == 0)
            {
                udfClass = m_StrResMgr.GetString(-1, "GEN_TXT_CAMP");
                xKey = (new AutomatedCampaign()).Key;
            }
            else if (Session["UdfClient"].ToString().CompareTo("USER") == 0)
            {
                udfClass = m_StrResMgr.GetString(-1, "GEN_TXT_USER");
            }

            if (type.CompareTo("FO") == 0 || type.CompareTo("ROOT") == 0)
            {
                string textTemplate = m_StrResMgr.GetString(-1, "MSG_UDF_RESET_CONFIRM");

                ResetOrderUdfConfirmLabel.Text = string.Format(textTemplate, udfClass);
                ResetOrderUdfConfirmLabel2.Text = string.Format(textTemplate, udfClass);
                // Unlike the delete panel, this panel explicitly makes its Yes and No buttons
                // visible each time.
                ResetOrderUdfYesButton.Visible = true;
                ResetOrderUdfNoButton.Visible = true;
                ResetOrderUdfYesButton2.Visible = true;
                ResetOrderUdfNoButton2.Visible = true;

                UdfButtonsMultiView.SetActiveView(ResetOrderUdfConfirmView);
                UdfButtonsMultiView2.SetActiveView(ResetOrderUdfConfirmView2);
                EnableUdfTreeView(false);
            }
        }
    }


    /// <summary>
    /// Gets or sets the checked nodes.
    /// </summary>
    /// <value>The checked nodes.</value>
    private ArrayList CheckedNodes
    {
        // Checked node values are kept in ViewState as one '|'-joined string, so they persist
        // across postbacks. Each get builds a new ArrayList, so changes to the returned list take
        // effect only when it is assigned back through the setter.
        get
        {
            string nodeValues = ViewState["!_CheckedNodes"] as string;
            if (nodeValues == null || nodeValues == string.Empty)
            {
                return new ArrayList();
            }
            else
            {
                ArrayList nodeList = new ArrayList();
                string[] arrNodeValue = nodeValues.Split(new char[] { '|' });
                foreach (string value in arrNodeValue)
                {
                    nodeList.Add(value);
                }

                return nodeList;
            }
        }
        set
        {
            // Example: ['a','b'] is stored as 'a|b', and an empty list as '', which reads back as
            // an empty list. A list holding only '' also reads back empty, and a value containing
            // '|' comes back split in two. Every element must be a string, or the foreach cast
            // throws.
            string nodeValues = string.Empty;
            foreach (string val in value)
            {
                if (nodeValues.Length > 0)
                {
                    nodeValues = nodeValues + '|'.ToString() + val;
                }
                else
                {
                    nodeValues = val;
                }
            }

            ViewState["!_CheckedNodes"] = nodeValues;
        }
    }
}
}
