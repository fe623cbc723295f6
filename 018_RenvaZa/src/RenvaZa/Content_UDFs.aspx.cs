/*
 * Handles the events of a page that maintains user-defined fields and the items of their tables,
 * shown as a tree of fields and a tree of items. Button handlers read the selected field from
 * CurrentSelectedTreeNodeValuePath or the checked item nodes, call UdfAccess, then switch the
 * paired button MultiViews and panels and reload the lists. The field being edited lives in
 * session, read with GetCurrentUdfSetupFromSession and replaced with PutCurrentUdfSetupInSession,
 * so the submit handlers work on the object that the edit step stored. Deleting items takes two
 * requests: the delete click stores the checked values in CheckedNodes and shows a confirmation,
 * and the Yes click consumes them. Validation helpers show or hide a label and return a flag, and
 * each submit handler stops at the first failing check.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text;

//Additional
using Valraria.Data;
using Valraria.Web;
using RenvaZa;
using Valraria.Authentication;

namespace RenvaZa
{
    public partial class Content_UDFs : RenvaZa.MaxAdminContentPage
    {
        /// <summary>
        /// Copies the Value of every checked node into CheckedNodes so that the values survive
        /// until the confirmation postback. When no node is checked, CheckedNodes keeps whatever it
        /// held before.
        /// </summary>
        private void StoreCheckedNodes(TreeView treeView) {
            ArrayList arrayList = new ArrayList();
            arrayList.Clear();

            if (treeView.CheckedNodes.Count > 0) {  //At least one node has been checked
                foreach (TreeNode node in treeView.CheckedNodes) {
                    arrayList.Add(node.Value);
                }
                CheckedNodes = arrayList;
            }
        }

        /// <summary>
        /// First step of the two-step item delete. It stores the checked values, builds a
        /// confirmation message that names the kind of record, shows the confirm views in both
        /// button MultiViews, and disables the item tree so the checked set cannot change before
        /// Yes or No is clicked.
        /// </summary>
        protected void DeleteUdfItemButton_OnClick(Object sender, EventArgs e) {
            CheckSession();
            if (UdfItemTreeView.CheckedNodes.Count > 0) {  //At least one node has been checked
                StoreCheckedNodes(UdfItemTreeView);

                // Stays empty when Session["UdfClient"] matches none of the five codes below, and
                // the message is then formatted with an empty string.
                String entityText = "";
                if (Session["UdfClient"].ToString().CompareTo("AB") == 0) {
                    entityText = m_StrResMgr.GetString(-1, "GEN_TXT_AB", true);
                }
                else if (Session["UdfClient"].ToString().CompareTo("OPP") == 0) {
                    entityText = m_StrResMgr.GetString(-1, "GEN_TXT_OPP", true);
                }
                else if (Session["UdfClient"].ToString().CompareTo("CS") == 0) {
                    entityText = m_StrResMgr.GetString(-1, "GEN_TXT_CS_CASE", true);
                }
                else if (Session["UdfClient"].ToString().CompareTo("CAM") == 0) {
                    entityText = m_StrResMgr.GetString(-1, "GEN_TXT_CAMP", true);
                }
                else if (Session["UdfClient"].ToString().CompareTo("USER") == 0) {
                    entityText = m_StrResMgr.GetString(-1, "GEN_TXT_USER", true);
                }

                // The resource text is formatted with entityText as argument 0, and the second
                // label gets the same text so both confirmation views read alike.
                DeleteUdfItemConfirmLabel.Text = String.Format(m_StrResMgr.GetString(-1, "MSG_UDF_ITEM_DEL_CONFIRMATION", true), entityText);
                DeleteUdfItemConfirmLabel2.Text = DeleteUdfItemConfirmLabel.Text;

                UdfItemButtonsMultiView.SetActiveView(DeleteUdfItemConfirmView);
                UdfItemButtonsMultiView2.SetActiveView(DeleteUdfItemConfirmView2);
                UdfItemTreeView.Enabled = false;
            }
        }

        /// <summary>
        /// Guard called at the start of most handlers. A null AbMaster in the session raises
        /// SessionExpiredException, and the handler does nothing further.
        /// </summary>
        private void CheckSession()
        {
            if(ValrariaSession.AbMaster == null) {
                throw new SessionExpiredException();
            }
        }

        /// <summary>
        /// Leaves any edit panel and returns to the main field panel with the normal buttons.
        /// Validators are cleared first so their messages do not show on the main view.
        /// </summary>
        protected void CancelUdfItemButton_OnClick(Object sender, EventArgs e)
        {
            CheckSession();
            ClearValidators();
            HideAllPanels();
            MainUdfPanel.Visible = true;
            UdfButtonsMultiView.SetActiveView(UdfButtonView);
            UdfButtonsMultiView2.SetActiveView(UdfButtonView2);
            WriteSubTitleBreadCrumb();
        }    

        /// <summary>
        /// With URL style checked, the maximum-length box and its validator are disabled, because
        /// the submit handler then stores 255. The typed length is kept in the hidden Temp field,
        /// so unchecking restores it. For example, 80 is stashed, the box blanks, and unchecking
        /// puts 80 back.
        /// </summary>
        protected void UdfAlphanumericUrl_CheckedChanged(Object sender, EventArgs e)
        {
            UdfAlphanumericMaximumCharacters.Enabled = !UdfAlphanumericUrl.Checked;
            UdfAlphanumericMaxCharsValidator.Enabled = !UdfAlphanumericUrl.Checked;
            if (UdfAlphanumericUrl.Checked)
            {
                UdfAlphanumericMaximumCharactersTemp.Value = UdfAlphanumericMaximumCharacters.Text;
                UdfAlphanumericMaximumCharacters.Text = "";
            }
            else
            {
                UdfAlphanumericMaximumCharacters.Text = UdfAlphanumericMaximumCharactersTemp.Value;
            }
        
            UdfSetup setup = GetCurrentUdfSetupFromSession();
            // The mandatory options are redrawn after the toggle, passing whether the current
            // setup's Id is 0.
            DisplayMandatoryAttributes(UdfMandatoryControlsType.Alphanumeric, setup.Id == 0);
        }

        /// <summary>
        /// Second step of the item delete, run by the confirm Yes. Each stored value has the form
        /// "prefix@key", and only the part after the first '@' is passed to the delete. For
        /// example, "TA@42" deletes "42".
        /// </summary>
        protected void DeleteUdfItemYesButton_OnClick(Object sender, EventArgs e)
        {
            CheckSession();
            UdfAccess dbaccess = CreateUdfAccess();
            foreach (String node in CheckedNodes) //Loop through selected nodes
            {
                String nodeValue = node.Split('@')[1];
                // Exceptions from a single delete are swallowed, so one failing item does not stop
                // the remaining ones from being deleted.
                try {
                    dbaccess.UdfSetupTableItemDelete(nodeValue);
                } catch {
                }
            }
            // The list is emptied, the normal buttons and the tree are restored, and the items of
            // the current setup are reloaded so the removed rows disappear.
            CheckedNodes.Clear();
            UdfItemButtonsMultiView.SetActiveView(UdfItemButtonView);
            UdfItemButtonsMultiView2.SetActiveView(UdfItemButtonView2);
            UdfItemTreeView.Enabled = true;
            LoadUDFItemList(GetCurrentUdfSetupFromSession().Key);
        }

        /// <summary>
        /// Abandons the delete. It only restores the buttons and the tree, and CheckedNodes is
        /// overwritten by the next delete click.
        /// </summary>
        protected void DeleteUdfItemNoButton_OnClick(Object sender, EventArgs e)
        {
            CheckSession();
            UdfItemButtonsMultiView.SetActiveView(UdfItemButtonView);
            UdfItemButtonsMultiView2.SetActiveView(UdfItemButtonView2);
            UdfItemTreeView.Enabled = true;
        }

        /// <summary>
        /// The hidden field holds the selected node as "prefix@key". A path must be longer than
        /// three characters ("XX@") to count as a selection: "AL@5" passes, while an empty value
        /// shows the "no field selected" message with only a cancel button.
        /// </summary>
        protected void MoveToButton_OnClick(Object sender, EventArgs e)
        {
            CheckSession();

            String nodeValuePath = CurrentSelectedTreeNodeValuePath.Value;
            if (nodeValuePath.Length > "XX@".Length)
            {
                String[] nodeTokens = nodeValuePath.Split('@');
                // A selected root node ends the request without any message or edit.
                if(nodeTokens[0] == "ROOT")
                    return;

                String nodeValue = nodeTokens[1];

                // Opens the move editor with the "MO" code for the selected key.
                StartEdit("MO", nodeValue, false);
            }
            else
            {
                ManipulateUdfConfirmLabel.Text = String.Format(m_StrResMgr.GetString(-1, "GEN_UDF_MOVE_NO_FIELD_SELECTED", true));
                ManipulateUdfConfirmLabel2.Text = ManipulateUdfConfirmLabel.Text;

                ManipulateUdfCancelButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
                ManipulateUdfCancelButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);

                UdfButtonsMultiView.SetActiveView(ManipulateUdfConfirmView);
                UdfButtonsMultiView2.SetActiveView(ManipulateUdfConfirmView2);
            }
        }

        /// <summary>
        /// Moves the selected field one place up through UdfAccess and reloads the field list for
        /// the upper-cased ContentID. ArgumentOutOfRangeException is treated as the field already
        /// being first, so the handler returns without reloading.
        /// </summary>
        protected void MoveUpButton_OnClick(Object sender, EventArgs e)
        {
            CheckSession();
            String nodeValuePath = CurrentSelectedTreeNodeValuePath.Value;
            if (nodeValuePath.Length > "XX@".Length)
            {
                String nodeValue = nodeValuePath.Split('@')[1];
                UdfAccess accessor = CreateUdfAccess();
                try {
                    accessor.UdfSetupMoveUp(nodeValue);
                } catch (ArgumentOutOfRangeException) {
                    // can't move up any more
                    return;
                }

                LoadUDFList(ContentID.ToUpper());
            }
            else
            {
                ManipulateUdfConfirmLabel.Text = String.Format(m_StrResMgr.GetString(-1, "GEN_UDF_MOVE_NO_FIELD_SELECTED", true));
                ManipulateUdfConfirmLabel2.Text = ManipulateUdfConfirmLabel.Text;

                ManipulateUdfCancelButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
                ManipulateUdfCancelButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);

                UdfButtonsMultiView.SetActiveView(ManipulateUdfConfirmView);
                UdfButtonsMultiView2.SetActiveView(ManipulateUdfConfirmView2);
            }
        }

        /// <summary>
        /// Mirror of MoveUpButton_OnClick. ArgumentOutOfRangeException from UdfSetupMoveDown ends
        /// the request without reloading the list.
        /// </summary>
        protected void MoveDownButton_OnClick(Object sender, EventArgs e)
        {
            CheckSession();
            String nodeValuePath = CurrentSelectedTreeNodeValuePath.Value;
            if (nodeValuePath.Length > "XX@".Length)
            {
                String nodeValue = nodeValuePath.Split('@')[1];
                UdfAccess accessor = CreateUdfAccess();
                try {
                    accessor.UdfSetupMoveDown(nodeValue);
                } catch (ArgumentOutOfRangeException) {
                    // can't move down any more
                    return;
                }

                LoadUDFList(ContentID.ToUpper());
            }
            else
            {
                ManipulateUdfConfirmLabel.Text = String.Format(m_StrResMgr.GetString(-1, "GEN_UDF_MOVE_NO_FIELD_SELECTED", true));
                ManipulateUdfConfirmLabel2.Text = ManipulateUdfConfirmLabel.Text;

                ManipulateUdfCancelButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
                ManipulateUdfCancelButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);

                UdfButtonsMultiView.SetActiveView(ManipulateUdfConfirmView);
                UdfButtonsMultiView2.SetActiveView(ManipulateUdfConfirmView2);
            }
        }

        /// <summary>
        /// Closes the "no field selected" prompt, restores both button views and re-enables the
        /// field tree.
        /// </summary>
        protected void ManipulateUdfCancelButton_OnClick(Object sender, EventArgs e)
        {
            CheckSession();
            UdfButtonsMultiView.SetActiveView(UdfButtonView);
            UdfButtonsMultiView2.SetActiveView(UdfButtonView2);
            EnableUdfTreeView(true);
        }

        /// <summary>
        /// Moves every checked item up one place, taking the checked nodes from first to last. The
        /// keys are joined as a list with a trailing comma, for example "12,15,", and passed to
        /// LoadUDFItemList along with the setup key. Exceptions from a move are not caught here.
        /// </summary>
        protected void MoveUpUdfItemButton_OnClick(Object sender, EventArgs e)
        {
            CheckSession();
            UdfAccess accessor = CreateUdfAccess();
            String chosenItems = "";
            foreach (TreeNode node in UdfItemTreeView.CheckedNodes)
            {
                String nodeValue = node.Value.Split('@')[1];
                accessor.UdfSetupTableItemMoveUp(nodeValue);
                chosenItems += nodeValue+",";
            }
            LoadUDFItemList(GetCurrentUdfSetupFromSession().Key, chosenItems);
        }

        /// <summary>
        /// Walks the checked nodes from last to first, the reverse of MoveUpUdfItemButton_OnClick,
        /// so the item nearest the direction of travel is moved first. The keys are collected in
        /// that reversed order.
        /// </summary>
        protected void MoveDownUdfItemButton_OnClick(Object sender, EventArgs e)
        {
            CheckSession();
            UdfAccess accessor = CreateUdfAccess();
            String chosenItems = "";
            for (int i = UdfItemTreeView.CheckedNodes.Count - 1; i >= 0; i--)
            {
                TreeNode node = UdfItemTreeView.CheckedNodes[i];
                String nodeValue = node.Value.Split('@')[1];
                accessor.UdfSetupTableItemMoveDown(nodeValue);
                chosenItems += nodeValue + ",";
            }
            LoadUDFItemList(GetCurrentUdfSetupFromSession().Key, chosenItems);
        }

        /// <summary>
        /// Each Add handler applies the user's rights with the argument true, then starts an insert
        /// edit with its own two-letter code and the key "INSERT".
        /// </summary>
        protected void AddFolderButton_OnClick(Object sender, EventArgs e)
        {
            CheckSession();
            EnableDisableControlsForUserRights(true);

            StartEdit("FO", "INSERT", false);
        }

        protected void AddAlphanumericButton_OnClick(Object sender, EventArgs e)
        {
            CheckSession();
            EnableDisableControlsForUserRights(true);

            StartEdit("AL", "INSERT", false);
        }

        protected void AddFormulaButton_OnClick(Object sender, EventArgs e)
        {
            CheckSession();
            EnableDisableControlsForUserRights(true);

            StartEdit("CA", "INSERT", false);
        }

        /// <summary>
        /// Unlike the folder, alphanumeric and formula Add handlers above, this one and the Add
        /// handlers below it do not call CheckSession first.
        /// </summary>
        protected void AddNumericButton_OnClick(Object sender, EventArgs e)
        {
            EnableDisableControlsForUserRights(true);
            StartEdit("NU", "INSERT", false);
        }

        protected void AddDateButton_OnClick(Object sender, EventArgs e)
        {
            EnableDisableControlsForUserRights(true);

            StartEdit("DA", "INSERT", false);
        }

        protected void AddTableButton_OnClick(Object sender, EventArgs e)
        {
            EnableDisableControlsForUserRights(true);

            StartEdit("TA", "INSERT", false);
        }

        protected void AddYesNoButton_OnClick(Object sender, EventArgs e)
        {
            EnableDisableControlsForUserRights(true);

            StartEdit("YN", "INSERT", false);
        } 

        protected void AddAgeButton_OnClick(Object sender, EventArgs e)
        {
            EnableDisableControlsForUserRights(true);

            StartEdit("AG", "INSERT", false);
        }

        /// <summary>
        /// Opens the item list for the selected field. Only "TA" and "YN" prefixes switch panels,
        /// and any other prefix does nothing. This check is only for a non-empty value, not the
        /// "XX@" length used by the move handlers, so a value without '@' would fail at the index
        /// [1].
        /// </summary>
        protected void ItemsButton_OnClick(Object sender, EventArgs e)
        {
            CheckSession();
            String nodeValuePath = CurrentSelectedTreeNodeValuePath.Value;
            
            if (nodeValuePath.Length > 0)
            {
                String[] nodeTokens = nodeValuePath.Split('@');
                String nodeValue = nodeTokens[1];

                if (nodeTokens[0].CompareTo("TA") == 0 || nodeTokens[0].CompareTo("YN") == 0)
                {
                    HideAllPanels();
                    UdfItemPanel.Visible = true;
                    LoadUDFItemList(nodeValue);
                    WriteSubTitleBreadCrumb();
                }
            }
            else
            {
                ManipulateUdfConfirmLabel.Text = String.Format(m_StrResMgr.GetString(-1, "GEN_UDF_ITEM_NO_FIELD_SELECTED", true));
                ManipulateUdfConfirmLabel2.Text = ManipulateUdfConfirmLabel.Text;

                ManipulateUdfCancelButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
                ManipulateUdfCancelButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);

                UdfButtonsMultiView.SetActiveView(ManipulateUdfConfirmView);
                UdfButtonsMultiView2.SetActiveView(ManipulateUdfConfirmView2);
            }
        }

        /// <summary>
        /// Registers a startup script that opens the add-field drop-down only when the logged-in
        /// user's SetupUdfInsert right is set. Otherwise the script only returns false. The
        /// "openDDMenu" key ties the registration to that one name on the page.
        /// </summary>
        protected void AddFieldDDMenu_OnClick(Object sender, EventArgs e)
        {
            CheckSession();
            String script = "";
            if (CreateUdfAccess().GetLoggedInUser(Session["loginString"].ToString()).Rights.SetupUdfInsert.Value) {
                script = "openddmenu(this, 'addFieldMenu');return false;";
            } else {
                script = "return false;";
            }
            RegisterStartupScript("openDDMenu", SessionVars.ScriptEnclose(script));
        }

        protected void AddFieldDDMenu2_OnClick(Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Maps the setup's target flags to an empty parent object used when verifying formulas.
        /// The first true flag wins, in the order AbEntry, Campaign, CSCase, Opportunity, and a
        /// setup with none of those flags yields null.
        /// </summary>
        private MxAbObject GetParentTypeObject(UdfSetup setup)
        {
            MxAbObject parent = null;
            if (setup.ForAbEntry) { parent = new AbEntry(); } 
            else if (setup.ForCampaign) { parent = new Campaign(); } 
            else if (setup.ForCSCase) { parent = new CSCase(); } 
            else if (setup.ForOpportunity) { parent = new Opportunity(); }
            return parent;
        }

        /// <summary>
        /// Saves an alphanumeric field. The setup stored in session is cast to
        /// UdfSetupAlphanumeric, each check below shows its own message, focuses the control and
        /// stops the save, and only after all checks pass is the form copied in, written and the
        /// main panel reloaded.
        /// </summary>
        protected void UdfAlphanumericSubmitButton_Click(Object sender, EventArgs e)
        {
            UdfSetupAlphanumeric setup = (UdfSetupAlphanumeric)GetCurrentUdfSetupFromSession();
            String parentFolderKey = GetParentFolderKeyOfSelection();

            // A true result from ValidateName means the name was rejected.
            if (ValidateName(UdfAlphanumericName.Text, UdfAlphanumericDuplicateNameWarning))  {
                UdfAlphanumericName.Focus();
                return;
            }

            // The duplicate check compares against the other names in the parent folder, excluding
            // this setup's own key, with false selecting field names rather than item names.
            if (CheckForDuplicateUdfNameInFolder(parentFolderKey, UdfAlphanumericName.Text, setup.Key, UdfAlphanumericDuplicateNameWarning, false)) {
                UdfAlphanumericName.Focus();
                return;
            }

            // The length check is skipped in URL style because the box is then blank. Otherwise
            // the text must parse inside the setup's MinimumValue..MaximumValue. For example, with
            // a range of 1..255, the value 300 fails.
            if (!UdfAlphanumericUrl.Checked && CheckForValueInRange(UdfAlphanumericMaximumCharacters.Text,
                setup.MaximumCharacters.MinimumValue, setup.MaximumCharacters.MaximumValue,
                UdfAlphanumericMaxCharsValidator))
            {
                UdfAlphanumericMaximumCharacters.Focus();
                return;
            }

            // Descriptions over 1024 characters are rejected, and exactly 1024 is accepted.
            if (CheckForBelowMaxValue(UdfAlphanumericDescription.Text, 1024, UdfAlphanumericDescriptionLengthError)) {
                UdfAlphanumericDescription.Focus();
                return;
            }

            // Only setups for address-book entries must be assigned to at least one of the three
            // client types.
            if (setup.ForAbEntry && !CheckForSelectedClientType(UdfAlphanumericAddedToCompany, UdfAlphanumericAddedToIndividual, UdfAlphanumericAddedToContact, UdfAlphanumericMustSelectClientType)) {
                UdfAlphanumericAddedToCompany.Focus();
                return;
            }

            //Set Values in the setup object
            setup.Name.Value = UdfAlphanumericName.Text;
            setup.RequestedBy.Value = UdfAlphanumericRequestedBy.Text;
            setup.Owner.Value = UdfAlphanumericOwner.Text;
            setup.ReadAccess.Value = UdfAlphanumericReadAccess.Text;

            // Mandatory options are validated after the name and access fields have already been
            // copied into the session object. A failure redraws the mandatory controls and stops.
            if(false == ValidateMandatoryOptions(setup, UdfAlphanumericMandatoryOptions, UdfAlphanumericMandatoryFormulaText, UdfAlphanumericMandatoryFormulaError)) {
                DisplayMandatoryAttributes(UdfMandatoryControlsType.Alphanumeric, setup.Id == 0);
                return;
            }

            // Only option index 1 marks the field as plainly mandatory. Index 2 (formula) leaves
            // Mandatory false, and the index and formula text go to WriteToDatabase instead.
            setup.Mandatory.Value = (UdfAlphanumericMandatoryOptions.SelectedIndex == 1) ? true : false;
            setup.Inactive.Value = UdfAlphanumericInactive.Checked;
            setup.UrlStyle.Value = UdfAlphanumericUrl.Checked;
            setup.Encrypted.Value = UdfAlphanumericEncrypted.Checked;
            if (UdfAlphanumericUrl.Checked)
            {
                // URL-style fields always store 255 characters and ignore the blanked box.
                // Otherwise the text that passed the range check is parsed.
                setup.MaximumCharacters.Value = 255;
            }
            else
            {
                setup.MaximumCharacters.Value = Int32.Parse(UdfAlphanumericMaximumCharacters.Text);
            }
            setup.ParentFolder.Value = parentFolderKey;

            if(setup.ForAbEntry) {
                setup.ToCompany = UdfAlphanumericAddedToCompany.Checked;
                setup.ToIndividual = UdfAlphanumericAddedToIndividual.Checked;
                setup.ToContact = UdfAlphanumericAddedToContact.Checked;
            }

            // The description and the mandatory index and formula are passed separately from the
            // setup object.
            WriteToDatabase(setup, true, UdfAlphanumericDescription.Text, isSaaS,
                UdfAlphanumericMandatoryOptions.SelectedIndex, UdfAlphanumericMandatoryFormulaText.Text);

            HideAllPanels();

            MainUdfPanel.Visible = true;

            ReloadUdfListFromAnActivePanel(false);
        }

        /// <summary>
        /// Returns false after setting the error label when the mandatory choice cannot be saved.
        /// Any mandatory choice (index above 0) is refused when the hidden ParentFolderIsInactive
        /// holds "1". A formula choice (index 2) is checked only for address-book, opportunity and
        /// case setups, and other setups pass without verification.
        /// </summary>
        private bool ValidateMandatoryOptions(UdfSetup setup, RadioButtonList mandatoryOptions, TextBox formulaText, Label formulaError)
        {
            if (ParentFolderIsInactive.Value == "1" && mandatoryOptions.SelectedIndex > 0)
            {
                formulaError.Text = "The user-defined field you are attempting to set as mandatory is in a hidden folder or branch.  If you would like to make this user-defined field mandatory you must uncheck the 'Set to hidden' option of the folder or any parent folder it belongs to.";
                return false;
            }

            // Validate the formula if we're going to use it.
            if (mandatoryOptions.SelectedIndex == 2)
            {
            
                if (setup.ForAbEntry || setup.ForOpportunity || setup.ForCSCase) {
                    try { 
                        // A blank formula is reported with its own message before any verification
                        // is attempted.
                        if(formulaText.Text.Trim().Length == 0) {
                            formulaError.Text = m_StrResMgr.GetString(-1, "MSG_UDF_MANDATORY_CONDITION_BLANK", true);
                            return false;
                        }

                        MxAbObject parent = GetParentTypeObject(setup);
                        
                        CreateUdfAccess().VerifyMandatoryFormula(setup, formulaText.Text, parent);

                    } catch (Exception) {
                        // Any exception from building the parent object or verifying the formula
                        // becomes the same "unrecognized field" message, with the formula
                        // HTML-encoded before it is shown.
                        formulaError.Text = String.Format(m_StrResMgr.GetString(-1, "GEN_UDF_UNRECOGNIZED_FIELD", true),
                            HttpUtility.HtmlEncode(formulaText.Text));
                        return false;
                    }
                } 
            }
            return true;
        }

        /// <summary>
        /// Replaces the session setup with a new, empty formula setup whose return type matches the
        /// selection: "A", "N" or "D". Any other value leaves the session unchanged. Values from
        /// the previous object are not carried over.
        /// </summary>
        protected void UdfFormulaReturnType_SelectedIndexChanged(Object sender, EventArgs e)
        {
            UdfSetupFor setupFor = new UdfSetupFor();
            UdfSetup currentSetup = GetCurrentUdfSetupFromSession();
            // The flags are tested in the order Campaign, CSCase, Opportunity, User. A setup with
            // none of them, such as an address-book one, keeps the default-constructed
            // UdfSetupFor.
            if (currentSetup.ForCampaign) {
                setupFor = UdfSetupFor.Campaign;
            } else if (currentSetup.ForCSCase) {
                setupFor = UdfSetupFor.CSCase;
            } else if (currentSetup.ForOpportunity) {
                setupFor = UdfSetupFor.Opportunity;
            } else if (currentSetup.ForUser) {
                setupFor = UdfSetupFor.User;
            }
            if (UdfFormulaReturnType.SelectedValue.CompareTo("A") == 0)
            {
                UdfSetupAlphanumericFormula setupAl= new UdfSetupAlphanumericFormula(setupFor);
                PutCurrentUdfSetupInSession(setupAl);
            }
            else if (UdfFormulaReturnType.SelectedValue.CompareTo("N") == 0)
            {
                UdfSetupNumericFormula setupNum = new UdfSetupNumericFormula(setupFor);
                PutCurrentUdfSetupInSession(setupNum);
            }
            else if (UdfFormulaReturnType.SelectedValue.CompareTo("D") == 0)
            {
                UdfSetupDateFormula setupDate = new UdfSetupDateFormula(setupFor);
                PutCurrentUdfSetupInSession(setupDate);
            }
            EnableFormulaAttributes(GetCurrentUdfSetupFromSession());
        }
        /// <summary>
        /// Shows the attribute rows that suit the formula's exact runtime type. Encryption and the
        /// second inactive row show only for alphanumeric formulas, decimal places only for numeric
        /// ones, and the URL row for every type except numeric and date. The maximum-length,
        /// hotlist and recurring-event rows are always hidden.
        /// </summary>
        private void EnableFormulaAttributes(UdfSetup setup)
        {
            Boolean isAlphaFormula = setup.GetType().Equals(typeof(UdfSetupAlphanumericFormula));
            Boolean isNumericFormula = setup.GetType().Equals(typeof(UdfSetupNumericFormula));
            Boolean isDateFormula = setup.GetType().Equals(typeof(UdfSetupDateFormula));
                        
            FormulaAttrEncryptedRow.Visible = isAlphaFormula;
            FormulaAttrInactiveRow.Visible = true;
            FormulaAttrInactive2Row.Visible = isAlphaFormula;
            FormulaAttrMaxCharsRow.Visible = false;
            FormulaAttrMaxChars2Row.Visible = false;
            FormulaAttrDecPlacesRow.Visible = isNumericFormula;
            FormulaAttrDecPlaces2Row.Visible = isNumericFormula;

            FormulaAttrInHotlistRow.Visible = false;
            FormulaAttrAnnuallyRecurringEvent.Visible = false;
            FormulaAttrRetainYear.Visible = false;
            if (isNumericFormula || isDateFormula)
            {
                FormulaAttrURL.Visible = false;
            }
            else
            {
                FormulaAttrURL.Visible = true;
            }

            // Crash-protector.  This won't be used anyway.
            if (UdfFormulaDecimalPlaces.Text.Length == 0) {
                UdfFormulaDecimalPlaces.Text = "0";
            }


            SetupRetainYearEvents(UdfFormulaAnnuallyRecurringEvent, UdfFormulaRetainYear);
            
        }

        /// <summary>
        /// Saves a formula field with the same name, duplicate, description and client-type checks
        /// as the alphanumeric save. It then copies the type-specific values, verifies the formula
        /// against an empty parent object, and writes with mandatory index -1 and an empty
        /// mandatory formula.
        /// </summary>
        protected void UdfFormulaSubmitButton_Click(Object sender, EventArgs e)
        {
            UdfSetup setup = GetCurrentUdfSetupFromSession();

            String parentFolderKey = GetParentFolderKeyOfSelection();

            if (ValidateName(UdfFormulaName.Text, UdfFormulaDuplicateNameWarning)) {
                UdfFormulaName.Focus();
                return;
            }
            if (CheckForDuplicateUdfNameInFolder(parentFolderKey, UdfFormulaName.Text, setup.Key, UdfFormulaDuplicateNameWarning, false)) {
                UdfFormulaName.Focus();
                return;
            }

            if (CheckForBelowMaxValue(UdfFormulaDescription.Text, 1024, UdfFormulaDescriptionLengthError)) {
                UdfFormulaDescription.Focus();
                return;
            }

            if (setup.ForAbEntry && !CheckForSelectedClientType(UdfFormulaAddedToCompany, UdfFormulaAddedToIndividual, UdfFormulaAddedToContact, UdfFormulaMustSelectClientType)) {
                UdfFormulaAddedToCompany.Focus();
                return;
            }

            // Exact type comparisons are used, so a setup of any other type gets no formula text
            // copied in. Alphanumeric formulas always store 255 as their maximum length.
            if (setup.GetType().Equals(typeof(UdfSetupAlphanumericFormula))) {
                ((UdfSetupAlphanumericFormula)setup).Formula.Value = txtFormula.Text;
                ((UdfSetupAlphanumericFormula)setup).Encrypted.Value = UdfFormulaEncrypted.Checked;
                ((UdfSetupAlphanumericFormula)setup).UrlStyle.Value = UdfFormulaUrl.Checked;
                ((UdfSetupAlphanumericFormula)setup).MaximumCharacters.Value = 255;
            } else if (setup.GetType().Equals(typeof(UdfSetupNumericFormula))) {

                // Numeric formulas must have decimal places inside the setup's own range before
                // anything is copied, so the parse below runs only on text that passed the check.
                if (CheckForValueInRange(UdfFormulaDecimalPlaces.Text, 
                    ((UdfSetupNumericFormula)setup).DecimalPlaces.MinimumValue,
                    ((UdfSetupNumericFormula)setup).DecimalPlaces.MaximumValue, UdfFormulaDecPlacesValidator)) {
                        UdfFormulaDecimalPlaces.Focus();
                        return;
                }

                ((UdfSetupNumericFormula)setup).Formula.Value = txtFormula.Text;
                ((UdfSetupNumericFormula)setup).DecimalPlaces.Value = Int32.Parse(UdfFormulaDecimalPlaces.Text);
                ((UdfSetupNumericFormula)setup).DisplayCurrencySymbol.Value = UdfFormulaCurrency.Checked;
            } else if (setup.GetType().Equals(typeof(UdfSetupDateFormula))) {
                ((UdfSetupDateFormula)setup).Formula.Value = txtFormula.Text;
            }

            setup.Name.Value = UdfFormulaName.Text;
            setup.RequestedBy.Value = UdfFormulaRequestedBy.Text;
            setup.Owner.Value = UdfFormulaOwner.Text;
            setup.ReadAccess.Value = UdfFormulaReadAccess.Text;
            setup.Inactive.Value = UdfFormulaInactive.Checked;
            setup.ParentFolder.Value = parentFolderKey;

            if (setup.ForAbEntry) {
                setup.ToCompany = UdfFormulaAddedToCompany.Checked;
                setup.ToIndividual = UdfFormulaAddedToIndividual.Checked;
                setup.ToContact = UdfFormulaAddedToContact.Checked;
            }

            //calculated formula verification
            try {
                // Builds the parent with the same mapping as GetParentTypeObject. A setup with
                // none of the four flags passes null to VerifyFormula.
                MxAbObject parent = null;
                if (setup.ForAbEntry) {
                    parent = new AbEntry();
                } else if (setup.ForCampaign) {
                    parent = new Campaign();
                } else if (setup.ForCSCase) {
                    parent = new CSCase();
                } else if (setup.ForOpportunity) {
                    parent = new Opportunity();
                }
                CreateUdfAccess().VerifyFormula(setup, parent);
            } catch (Exception ex) {
                // MxUdfFormulaRecognizedFieldException gets the resource message with the encoded
                // formula. Any other failure shows its own encoded message. Either way the edit
                // panel stays open and nothing is written.
                if (ex is MxUdfFormulaRecognizedFieldException) {
                    UdfFormulaProblem.Visible = true;
                    UdfFormulaProblem.Text = String.Format(m_StrResMgr.GetString(-1, "GEN_UDF_UNRECOGNIZED_FIELD", true), HttpUtility.HtmlEncode(txtFormula.Text));
                    txtFormula.Focus();
                } else {
                    UdfFormulaProblem.Visible = true;
                    UdfFormulaProblem.Text = HttpUtility.HtmlEncode(ex.Message);
                    txtFormula.Focus();
                }
                return;
            }

            WriteToDatabase(setup, true, UdfFormulaDescription.Text, isSaaS, -1, "");
            HideAllPanels();
            MainUdfPanel.Visible = true;
            ReloadUdfListFromAnActivePanel(false);         
        }

        /// <summary>
        /// Saves a table item after a duplicate-name check in the parent folder, with true
        /// selecting item names. When the item's Creator is empty, its name is also compared with
        /// the items already in the owning table. It then writes the item and returns to the
        /// reloaded item list.
        /// </summary>
        protected void UdfItemSubmitButton_Click(Object sender, EventArgs e)
        {
            UdfSetupTableItem item = GetCurrentUdfSetupItemFromSession();
            String parentFolderKey = GetParentFolderKeyOfSelection();

            if (CheckForDuplicateUdfNameInFolder(parentFolderKey, UdfItemName.Text, item.Key, UdfItemDuplicateNameWarning, true)) {
                UdfItemName.Focus();
                return;
            }

            bool unsavedNewSystemItem = false;
            try
            {
                // An exception while reading Creator is treated as an item that already exists,
                // which skips the in-table name comparison.
                unsavedNewSystemItem = GetCurrentUdfSetupItemFromSession().Creator.Value.Length == 0;
            }
            catch (Exception) { unsavedNewSystemItem = false; }

            if (unsavedNewSystemItem)
            {
                UdfSetup setup = GetCurrentUdfSetupFromSession();
                // Yes/no tables are matched by exact type. Every other setup is cast to
                // UdfSetupTable to reach its items.
                if (setup.GetType().Equals(typeof(UdfSetupYesNoTable)))
                {
                    foreach (UdfSetupTableItem tableItem in ((UdfSetupYesNoTable)setup).Items)
                    {
                        // The comparison is case-sensitive and uses the trimmed text, so "Red" and
                        // "red" are not treated as duplicates.
                        if (tableItem.Name.Value.CompareTo(UdfItemName.Text.Trim()) == 0)
                        {
                            UdfItemDuplicateNameWarning.Visible = true;
                            UdfItemDuplicateNameWarning.Text = String.Format(Resources.RenvaZa.MSG_UDF_TABLE_ITEM_NAME_EXSITS, HttpUtility.HtmlEncode(tableItem.Name.Value));
                            UdfItemName.Focus();
                            return;
                        }
                    }
                }
                else
                {
                    foreach (UdfSetupTableItem tableItem in ((UdfSetupTable)setup).Items)
                    {
                        if (tableItem.Name.Value.CompareTo(UdfItemName.Text.Trim()) == 0)
                        {
                            UdfItemDuplicateNameWarning.Visible = true;
                            UdfItemDuplicateNameWarning.Text = String.Format(Resources.RenvaZa.MSG_UDF_TABLE_ITEM_NAME_EXSITS, HttpUtility.HtmlEncode(tableItem.Name.Value));
                            UdfItemName.Focus();
                            return;
                        }
                    }
                }

            }

            // The warning is hidden here because every path that reaches this line found no
            // duplicate.
            UdfItemDuplicateNameWarning.Visible = false;

            item.Name.Value = UdfItemName.Text;
            item.RequestedBy.Value = UdfItemRequestedBy.Text;
            item.IsInactive.Value = UdfItemInactive.Checked;
            // Default is stored as 1 for checked and 0 for unchecked.
            item.Default.Value = (UdfItemDefault.Checked ? 1 : 0);

            WriteItemToDatabase(item);
            HideAllPanels();
            UdfItemPanel.Visible = true;
            LoadUDFItemList(GetCurrentUdfSetupFromSession().Key);
        }

        /// <summary>
        /// Discards the item edit and returns to the item list, reloaded from the current setup's
        /// key.
        /// </summary>
        protected void UdfItemCancelButton_Click(Object sender, EventArgs e)
        {
            ClearValidators();
            HideAllPanels();
            UdfItemPanel.Visible = true;
            LoadUDFItemList(GetCurrentUdfSetupFromSession().Key);

        }

        /// <summary>
        /// Returns true when at least one of the three boxes is checked, the opposite sense from
        /// the range and length helpers. It shows the label on failure and hides and empties it on
        /// success.
        /// </summary>
        private Boolean CheckForSelectedClientType(CheckBox company, CheckBox individual, CheckBox contact, Label lbl) {
            if ( !(company.Checked || individual.Checked || contact.Checked) ) {
                lbl.Visible = true;
                lbl.Text = 
                    String.Format(m_StrResMgr.GetString(-1, "MSG_UDF_SELECT_TYPE", true));
                return false;
            }
            lbl.Visible = false;
            lbl.Text = "";
            return true;
        }
        /// <summary>
        /// Returns true when the value is out of range. Text that does not parse becomes -1, so
        /// "abc" or an empty box fails whenever the minimum is 0 or more. For example, "300" with
        /// 1..255 shows the message formatted with "1" and "255".
        /// </summary>
        private Boolean CheckForValueInRange(String s, int minimum, int maximum, Label lbl)
        {
            int value = -1;
            Boolean isNotInRange = false;

            try
            {
                value = Int32.Parse(s);
            }
            catch (Exception)
            {
                value = -1;
            }

            if (value < minimum || value > maximum )
            {
                lbl.Visible = true;
                lbl.Text = String.Format(m_StrResMgr.GetString(-1, "MSG_UDF_VALID_LENGTH", true), minimum.ToString(), maximum.ToString());
                isNotInRange = true;
            }
            else
            {
                lbl.Visible = false;
                lbl.Text = "";
            }
            return isNotInRange;
        }

        /// <summary>
        /// Returns true when s is longer than maxchars and shows the message with the limit.
        /// Otherwise it hides and empties the label.
        /// </summary>
        private Boolean CheckForBelowMaxValue(String s, int maxchars, Label lbl) {
            Boolean exceeds = false;
            if(s.Length > maxchars) {
                lbl.Visible = true;
                lbl.Text = String.Format(m_StrResMgr.GetString(-1, "MSG_UDF_TOO_LONG", true), maxchars);
                exceeds = true;
            } else {
                lbl.Visible = false;
                lbl.Text = "";
            }

            return exceeds;
        }

    }
}
