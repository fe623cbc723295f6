/*
 * Handles the form panels of the UDF admin page. Each field kind (numeric, date, age, table,
 * yes/no, folder) has a submit handler and a cancel handler. A submit handler validates the posted
 * controls, copies them onto the UdfSetup held in session, saves it through WriteToDatabase and
 * returns to the main list. A cancel handler clears validators and reloads the list. Name checks
 * go through ValidateName and CheckForDuplicateUdfNameInFolder, and the latter picks its
 * data-access call from Session["UdfClient"], which UdfFolderContainsMandatory writes from
 * ContentID. Age fields store a date-field reference: GetDateFieldCode builds it from a bracketed
 * label, GetDateMergeField rebuilds the label, and both rely on GetDateFieldLists,
 * GetFormulaFieldId and ParseDateFieldRef.
 */
namespace RenvaZa
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Web;
    using System.Text;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Web.Security;
    using Valraria.Data;
    using Valraria.Authentication;
    using RenvaZa.Dialogs;

	public partial class Content_UDFs : MaxAdminContentPage
	{
        /// <summary>
        /// Checks whether any of the contents inside a folder is mandatory.
        /// </summary>
        /// <param name="setup"></param>
        /// <returns></returns>
        private bool UdfFolderContainsMandatory(Valraria.Data.UdfSetup setup)
        {
            // Everything below depends on the module chosen by ContentID. The switch also records
            // the module code in Session["UdfClient"], which CheckForDuplicateUdfNameInFolder
            // later reads, so this method has a session side effect beyond its result.
            UdfAccess udfac = this.CreateUdfAccess();
            UdfSetupList usl = null;
            // ContentID is upper-cased, so the module match ignores case; a value outside the five
            // codes leaves usl and mxObjectType null.
            string contentID = this.ContentID.ToUpper();
            MxAbObject mxObjectType = null;
            switch (contentID)
            {
                case "UDFAB":
                    usl = udfac.ReadAbEntryUdfSetupList();
                    Session["UdfClient"] = "AB";
                    mxObjectType = new AbEntry();            
                    break;
                case "UDFOPP":
                    usl = udfac.ReadOpportunityUdfSetupList();
                    Session["UdfClient"] = "OPP";
                    mxObjectType = new Opportunity();
                    break;
                case "UDFCS":
                    usl = udfac.ReadCSCaseUdfSetupList();
                    Session["UdfClient"] = "CS";
                    mxObjectType = new CSCase();                
                    break;
                case "UDFCAM":
                    usl = udfac.ReadCampaignUdfSetupList();
                    Session["UdfClient"] = "CAM";
                    mxObjectType = new Campaign();                
                    break;
                // UDFUSER sets no object type, so no dependent-UDF type IDs are gathered for user
                // fields and the set passed on stays empty.
                case "UDFUSER":
                    usl = udfac.ReadUserUdfSetupList();
                    Session["UdfClient"] = "USER";                                    
                    break;
            }
            
            // Fills folderContents from usl for the entries under setup.Key;
            // FolderContainsMandatory then inspects those entries.
            ArrayList folderContents = new ArrayList();
            AddFoldersBelow(folderContents, usl, setup.Key);

            // The type IDs returned for the module's object are put into a set so each is held
            // once; the set goes to FolderContainsMandatory together with the folder contents and
            // the same UdfAccess.
            HashSet<string> typeIdsOfMandatoryUDFsUsedForFormula = new HashSet<string>();
            if (mxObjectType != null)
            {
                foreach (string s in udfac.GetTypeIdsOfDependentUDFs(mxObjectType))
                {
                    if (!typeIdsOfMandatoryUDFsUsedForFormula.Contains(s))
                        typeIdsOfMandatoryUDFsUsedForFormula.Add(s);
                }
            }

            return FolderContainsMandatory(folderContents, usl, udfac, typeIdsOfMandatoryUDFsUsedForFormula);
        }

        /// <summary>
        /// Check if the a UDF name is in the same folder.
        /// </summary>
        /// <param name="folderKey"></param>
        /// <param name="name"></param>
        /// <param name="ignoreKey"> the key of the UDF that we want to 
        /// not to check duplicatation with because we don't want to changed 
        /// the name,equals to null if we want to do complete check</param>
        /// <param name="lbl">To indicates the label that display the warining message.</param>
        /// <param name="isItem">Is the check to indicate the item exists. That is the item user is going to add.</param>
        /// <returns>true if name is taken, false otherwise</returns>
        private bool CheckForDuplicateUdfNameInFolder(string folderKey, string name, string ignoreKey, Label lbl, bool isItem = false)
        {
            UdfSetup currentUdfSetup = GetCurrentUdfSetupFromSession();
            UdfSetup currentClonedUdfSetup = GetCurrentCloneUdfSetupFromSession();

            // A clone in session, or a current setup whose Creator is empty (the folder handler
            // treats empty Creator as new), clears ignoreKey, so the lookup compares against every
            // name in the folder instead of skipping the item's own key.
            if (currentClonedUdfSetup != null || (currentUdfSetup != null && currentUdfSetup.Creator.Value.Length == 0))
            {
                ignoreKey = "";
            }
            // A blank or whitespace-only name counts as taken: the label shows the required-name
            // message and every caller stops before saving.
            if (name.Trim().Length == 0)
            {
                lbl.Visible = true;
                lbl.Text = m_StrResMgr.GetString(-1, "MSG_UDF_NAME_REQUIRED", true);
                return true;
            }
            //If the name has duplicated with an old one, we shouldn't execute this statement, otherwise it reset the result the previous computation.
            if (lbl.Visible && lbl.Text.IndexOf("\"" + name + "\"") > 0)
            {
                // A label already visible with a message that contains this exact name in quotes
                // returns true without another database query, keeping the earlier result on
                // screen.
                return true;
            }
            else if (isItem)
            {
                // With isItem set and no earlier hit, the answer is false without any query and
                // the label is left as it is.
                return false;
            }
            bool isUDFNameInFolder = false;
            UdfAccess udfac = this.CreateUdfAccess();
            // The lookup is chosen by the module code in Session["UdfClient"] (AB, OPP, CS, CAM or
            // USER); the entry must already be set, and any other code leaves the result false.
            if (Session["UdfClient"].ToString().CompareTo("AB") == 0)
            {
                isUDFNameInFolder = udfac.IsAbEntryUdfSetupNameTakenInFolder(folderKey, name, ignoreKey);
            }
            else if (Session["UdfClient"].ToString().CompareTo("OPP") == 0)
            {
                isUDFNameInFolder = udfac.IsOpportunityUdfSetupNameTakenInFolder(folderKey, name, ignoreKey);
            }
            else if (Session["UdfClient"].ToString().CompareTo("CS") == 0)
            {
                isUDFNameInFolder = udfac.IsCSCaseUdfSetupNameTakenInFolder(folderKey, name, ignoreKey);
            }
            else if (Session["UdfClient"].ToString().CompareTo("CAM") == 0)
            {
                isUDFNameInFolder = udfac.IsCampaignUdfSetupNameTakenInFolder(folderKey, name, ignoreKey);
            }
            else if (Session["UdfClient"].ToString().CompareTo("USER") == 0)
            {
                isUDFNameInFolder = udfac.IsUserUdfSetupNameTakenInFolder(folderKey, name, ignoreKey);
            }

            // On a hit the label shows the exists message with the name formatted in; otherwise
            // the label is hidden and emptied, which also removes a message left by an earlier
            // check.
            if (isUDFNameInFolder)
            {
                lbl.Visible = true;
                lbl.Text = String.Format(m_StrResMgr.GetString(-1, "MSG_UDF_NAME_EXSITS", true), name);
            }
            else
            {
                lbl.Visible = false;
                lbl.Text = "";
            }
            return isUDFNameInFolder;
        }

        /// <summary>
        /// Validate the name to see whether it contains the invalid characters.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool ValidateName(string name, Label lbl)
        {
            // Returns true, meaning invalid, when the name holds a slash or backslash. The
            // backslash is also the separator in the "[Folder\Name]" merge-field text that
            // GetDateFieldCode and GetDateMergeField use. Callers treat true as stop, as with the
            // duplicate check.
            if (name.Contains("\\") || name.Contains("/"))
            {
                lbl.Visible = true;
                lbl.Text = m_StrResMgr.GetString(-1, "MSG_UDF_NAME_CONTAINS_INVALID_CHAR", true);
                return true;
            }
            return false;
        }
        
		#region UdfAlphanumeric

		protected void UdfAlphanumericCancelButton_Click(object sender, System.EventArgs e)
		{
            // Cancel discards the on-screen edits. Validator messages are cleared, the form panels
            // are hidden, the main list is shown with its breadcrumb, and the list reloads with
            // true passed; nothing is written.
            ClearValidators();
            
			HideAllPanels();
			MainUdfPanel.Visible = true;
            WriteSubTitleBreadCrumb();

            ReloadUdfListFromAnActivePanel(true);
		}
        
		#endregion
        
        #region UdfFormula

		/// <summary>
		/// Same return path as the alphanumeric cancel.
		/// </summary>
		protected void UdfFormulaCancelButton_Click(object sender, System.EventArgs e)
		{
            ClearValidators();
            
			HideAllPanels();
			MainUdfPanel.Visible = true;
            WriteSubTitleBreadCrumb();

            ReloadUdfListFromAnActivePanel(true);
		}

		#endregion

        #region UdfNumeric

        protected void UdfNumericSubmitButton_Click(object sender, System.EventArgs e)
		{
			// The cast expects a numeric setup in session. Checks run in a fixed order and the
			// first failure focuses its control and returns, so the setup is not touched until the
			// name, range, description and client-type checks pass.
			UdfSetupNumeric currentUdfSetup = (UdfSetupNumeric)GetCurrentUdfSetupFromSession();
            string parentFolderKey = GetParentFolderKeyOfSelection();

            if (ValidateName(UdfNumericName.Text, UdfNumericDuplicateNameWarning))
            {
                UdfNumericName.Focus();
                return;
            }

            // The setup's own key is passed as ignoreKey so renaming an existing field to its
            // current name does not count as a duplicate, unless the reset inside the check clears
            // it.
            if (this.CheckForDuplicateUdfNameInFolder(parentFolderKey, UdfNumericName.Text, currentUdfSetup.Key, UdfNumericDuplicateNameWarning))
			{
				UdfNumericName.Focus();
				return;
			}

			// The allowed range comes from the setup's DecimalPlaces minimum and maximum; a true
			// result means the text failed and the save is stopped.
			if (CheckForValueInRange(UdfNumericDecimalPlaces.Text, 
                currentUdfSetup.DecimalPlaces.MinimumValue, currentUdfSetup.DecimalPlaces.MaximumValue, 
                UdfNumericDecPlacesValidator))
			{
				UdfNumericDecimalPlaces.Focus();
				return; 
            }

            // Descriptions are limited to 1024 characters; a true result means the text is too
            // long.
            if (CheckForBelowMaxValue(UdfNumericDescription.Text, 1024, UdfNumericDescriptionLengthError))
			{
				UdfNumericDescription.Focus();
				return;
			}

			if (currentUdfSetup.ForAbEntry)
			{ 
				// Address-book fields go through the company/individual/contact selection check;
				// other modules skip it. A false result focuses the company box and nothing is
				// saved.
				if (!CheckForSelectedClientType(UdfNumericAddedToCompany, UdfNumericAddedToIndividual, UdfNumericAddedToContact, UdfNumericMustSelectClientType))
				{
					UdfNumericAddedToCompany.Focus();
					return; 
				}
			}

			// All validations were cleared
			// Data population begins
			currentUdfSetup.Name.Value									 = UdfNumericName.Text;

			currentUdfSetup.RequestedBy.Value							 = UdfNumericRequestedBy.Text;
			currentUdfSetup.Owner.Value									 = UdfNumericOwner.Text;
			currentUdfSetup.ReadAccess.Value=UdfNumericReadAccess.Text;

            // This runs after Name, RequestedBy, Owner and ReadAccess are already copied onto the
            // session setup, so a failure leaves those values on it while the mandatory controls
            // are redisplayed and the save is skipped.
            if (!ValidateMandatoryOptions(currentUdfSetup, UdfNumericMandatoryOptions, UdfNumericMandatoryFormulaText, UdfNumericMandatoryFormulaError))
            {
                DisplayMandatoryAttributes(UdfMandatoryControlsType.Numeric, false);
                return;
            }
            // Only index 1 sets Mandatory to true; the selected index and the formula text are
            // also handed to WriteToDatabase.
            currentUdfSetup.Mandatory.Value = (UdfNumericMandatoryOptions.SelectedIndex == 1);

			currentUdfSetup.Inactive.Value								 = UdfNumericInactive.Checked;

            currentUdfSetup.DisplayCurrencySymbol.Value					 = UdfNumericCurrency.Checked;
            currentUdfSetup.DecimalPlaces.Value							 = int.Parse(UdfNumericDecimalPlaces.Text);
            // ParentFolder is overwritten with the folder of the current selection on every save
            // of this form.
            currentUdfSetup.ParentFolder.Value                           = parentFolderKey;

            if (currentUdfSetup.ForAbEntry)
			{
				currentUdfSetup.ToCompany								 = UdfNumericAddedToCompany.Checked;
				currentUdfSetup.ToIndividual							 = UdfNumericAddedToIndividual.Checked;
				currentUdfSetup.ToContact								 = UdfNumericAddedToContact.Checked;
			}
            WriteToDatabase(currentUdfSetup, true, UdfNumericDescription.Text,isSaaS, UdfNumericMandatoryOptions.SelectedIndex, UdfNumericMandatoryFormulaText.Text);
			
			// START CLEAN-UP
			HideAllPanels();
			MainUdfPanel.Visible										 = true;

            // The list reloads without the true argument that the cancel handlers pass.
            ReloadUdfListFromAnActivePanel();
		}

		/// <summary>
		/// Same return path as the other cancel handlers.
		/// </summary>
		protected void UdfNumericCancelButton_Click(object sender, System.EventArgs e)
		{
            ClearValidators();
            
			HideAllPanels();
			MainUdfPanel.Visible = true;
            WriteSubTitleBreadCrumb();

            ReloadUdfListFromAnActivePanel(true);
        }

        #endregion

		#region UdfDate

		protected void UdfDateSubmitButton_Click(object sender, System.EventArgs e)
		{
			// Same validation order as the numeric form, minus the decimal-places check.
			UdfSetupDate currentUdfSetup =	(UdfSetupDate)GetCurrentUdfSetupFromSession();
            string parentFolderKey = GetParentFolderKeyOfSelection();

            if (ValidateName(UdfDateName.Text, UdfDateDuplicateNameWarning))
            {
                UdfDateName.Focus();
                return;
            }

            if (this.CheckForDuplicateUdfNameInFolder(parentFolderKey, UdfDateName.Text, currentUdfSetup.Key, UdfDateDuplicateNameWarning))
			{
				UdfDateName.Focus();
				return;
			}

			if (CheckForBelowMaxValue(UdfDateDescription.Text, 1024, UdfDateDescriptionLengthError))
			{
				UdfDateDescription.Focus();
				return;
			}

			if (currentUdfSetup.ForAbEntry)
			{
				if(!CheckForSelectedClientType(UdfDateAddedToCompany, UdfDateAddedToIndividual, UdfDateAddedToContact, UdfDateMustSelectClientType))
				{
					UdfDateAddedToCompany.Focus();
					return;
				}
			}

			currentUdfSetup.Name.Value									= UdfDateName.Text;

			currentUdfSetup.RequestedBy.Value							= UdfDateRequestedBy.Text;
			currentUdfSetup.Owner.Value									= UdfDateOwner.Text;
			currentUdfSetup.ReadAccess.Value							= UdfDateReadAccess.Text;

            if (!ValidateMandatoryOptions(currentUdfSetup, UdfDateMandatoryOptions, UdfDateMandatoryFormulaText, UdfDateMandatoryFormulaError))
            {
                DisplayMandatoryAttributes(UdfMandatoryControlsType.Date, false);
                return;
            }
            currentUdfSetup.Mandatory.Value = (UdfDateMandatoryOptions.SelectedIndex == 1);

			currentUdfSetup.Inactive.Value								= UdfDateInactive.Checked;
            currentUdfSetup.ParentFolder.Value                          = parentFolderKey;
            
			currentUdfSetup.IncludeInHotlist.Value						= UdfDateIncludeInHotlist.Checked;
            currentUdfSetup.AnnuallyRecurringEvent.Value                = UdfDateAnnuallyRecurringEvent.Checked;
            // Retaining the year only counts with annual recurrence ticked: both ticked gives
            // true/true, recurrence alone true/false, retain-year alone false/false.
            currentUdfSetup.AnnuallyRecurringEventWithYear.Value        = UdfDateAnnuallyRecurringEvent.Checked && UdfDateRetainYear.Checked;
			if (currentUdfSetup.ForAbEntry)
			{
				currentUdfSetup.ToCompany								= UdfDateAddedToCompany.Checked;
				currentUdfSetup.ToIndividual							= UdfDateAddedToIndividual.Checked;
				currentUdfSetup.ToContact								= UdfDateAddedToContact.Checked;
			}
            WriteToDatabase(currentUdfSetup, true, UdfDateDescription.Text,isSaaS, UdfDateMandatoryOptions.SelectedIndex, UdfDateMandatoryFormulaText.Text);

			// START CLEAN-UP
			HideAllPanels();
			MainUdfPanel.Visible										= true;
            ReloadUdfListFromAnActivePanel();
		}

		/// <summary>
		/// Same return path as the other cancel handlers; nothing is saved.
		/// </summary>
		protected void UdfDateCancelButton_Click(object sender, System.EventArgs e)
		{
            ClearValidators();

			HideAllPanels();
			MainUdfPanel.Visible = true;
            WriteSubTitleBreadCrumb();

            ReloadUdfListFromAnActivePanel(true);
		}

        #endregion

		#region UdfAge

		protected void UdfAgeSubmitButton_Click(object sender, System.EventArgs e)
		{
			// Age fields have no mandatory option. After the common fields are copied, the age
			// settings are derived from the date-field text and two lists.
			UdfSetupAge currentUdfSetup =	(UdfSetupAge)GetCurrentUdfSetupFromSession();
            string parentFolderKey = GetParentFolderKeyOfSelection();
            
            if (ValidateName(UdfAgeName.Text, UdfAgeDuplicateNameWarning))
            {
                UdfAgeName.Focus();
                return;
            }

            if (this.CheckForDuplicateUdfNameInFolder(parentFolderKey, UdfAgeName.Text, currentUdfSetup.Key, UdfAgeDuplicateNameWarning))
			{
				UdfAgeName.Focus();
				return;
			}

			if (CheckForBelowMaxValue(UdfAgeDescription.Text, 1024, UdfAgeDescriptionLengthError))
			{
				UdfAgeDescription.Focus();
				return;
			}

			if (currentUdfSetup.ForAbEntry)
			{
				if(!CheckForSelectedClientType(UdfAgeAddedToCompany, UdfAgeAddedToIndividual, UdfAgeAddedToContact, UdfAgeMustSelectClientType))
				{
					UdfAgeAddedToCompany.Focus();
					return;
				}
			}

			currentUdfSetup.Name.Value									= UdfAgeName.Text;
            currentUdfSetup.RequestedBy.Value                           = UdfAgeRequestedBy.Text;
			currentUdfSetup.Owner.Value                                 = UdfAgeOwner.Text;
			currentUdfSetup.ReadAccess.Value							= UdfAgeReadAccess.Text;
			currentUdfSetup.Inactive.Value								= UdfAgeInactive.Checked;
            currentUdfSetup.ParentFolder.Value                          = parentFolderKey;
			if (currentUdfSetup.ForAbEntry)
			{
				currentUdfSetup.ToCompany								= UdfAgeAddedToCompany.Checked;
				currentUdfSetup.ToIndividual							= UdfAgeAddedToIndividual.Checked;
				currentUdfSetup.ToContact								= UdfAgeAddedToContact.Checked;
			}

            // The typed bracketed label is converted to a stored reference; a label that matches
            // no date field stores an empty string.
            currentUdfSetup.FieldRef.Value = GetDateFieldCode(currentUdfSetup, UdfAgeDateField.Text);
            // Calculation index 1 turns on year rounding. Format index 0 shows years only, index 1
            // shows years, months and days, index 2 shows days only, and any other index turns all
            // three off.
            currentUdfSetup.AgeRoundYear.Value = UdfAgeCalcMethod.SelectedIndex == 1;
            currentUdfSetup.AgeShowYear.Value = UdfAgeFormat.SelectedIndex == 0 || UdfAgeFormat.SelectedIndex == 1;
            currentUdfSetup.AgeShowMonth.Value = UdfAgeFormat.SelectedIndex == 1;
            currentUdfSetup.AgeShowDay.Value = UdfAgeFormat.SelectedIndex == 1 || UdfAgeFormat.SelectedIndex == 2;

            // No mandatory index or formula is passed for age fields.
            WriteToDatabase(currentUdfSetup, true, UdfAgeDescription.Text,isSaaS );

			// START CLEAN-UP
			HideAllPanels();
			MainUdfPanel.Visible										= true;
            ReloadUdfListFromAnActivePanel();
		}

        /// <summary>
        /// Converts a bracketed label into a reference string: standard fields become "[B module
        /// id]" and UDFs become "[module field]", both read back by ParseDateFieldRef; the result
        /// is "" when nothing matches.
        /// </summary>
        private string GetDateFieldCode(UdfSetup udfSetup, string mergeField)
        {
            TableID fieldModule = TableID.AB_TABLE;
            ArrayList fields;
            ArrayList udfs;

            // The lists stay null for non-age setups and for user or custom setups, and the result
            // is then an empty string.
            GetDateFieldLists(udfSetup, out fields, out udfs, ref fieldModule);
            if (fields == null)
                return "";

            foreach (MaxField field in fields)
            {
                // Both sides are lower-cased with the invariant culture and the label is wrapped
                // in brackets. The first match wins, even when GetFormulaFieldId has no id for its
                // key and gives -1. Example: on an address-book setup, the field keyed
                // "[C.CreationDate]" yields "[B m 40]", m being the integer value of
                // TableID.AB_TABLE.
                if (mergeField.ToLowerInvariant() == ("[" + field.Label.ToLowerInvariant() + "]"))
                {
                    int fieldID = GetFormulaFieldId(fieldModule, field.Key);
                    return string.Format("[B {0} {1}]", (int)fieldModule, fieldID);
                }
            }
            foreach (UdfDefinition def in udfs)
            {
                // UDF labels are compared case-sensitively and only for definitions with DataType
                // 1; a folder puts its name and a backslash before the field name.
                string expectedMergeField = "[" + (def.Folder.Length > 0 ? def.Folder + "\\" : "") + def.FieldName + "]";
                if (def.DataType == 1 && mergeField == expectedMergeField)
                {
                    UdfAccess udfac = this.CreateUdfAccess();
                    string alternateID = udfac.ReadUdfDefinitionAlternateID(def.Key);

                    // The alternate ID's first two "/"-separated parts become the reference, e.g.
                    // "7/12" gives "[7 12]". An ID that is empty or has no "/" lets the loop go on
                    // to later definitions.
                    if (!String.IsNullOrEmpty(alternateID) && alternateID.Contains("/"))
                    {
                        string[] parts = alternateID.Split('/');
                        return string.Format("[{0} {1}]", parts[0], parts[1]);
                    }
                }
            }
            return "";
        }

        private void GetDateFieldLists(UdfSetup udfSetup, out ArrayList BasicFields, out ArrayList UdfFields, ref TableID fieldModule)
        {
            // Both lists start null, so every path that loads nothing leaves callers with null,
            // which they treat as no date fields.
            BasicFields = null;
            UdfFields = null;

            // Free note and profile dates are not available to client.
            UdfSetupFor setupFor = (UdfSetupFor)0;
            // The first true For flag decides the module; with none set, setupFor keeps the value
            // (UdfSetupFor)0.
            if (udfSetup.ForAbEntry)
                setupFor = UdfSetupFor.AbEntry;
            else if (udfSetup.ForOpportunity)
                setupFor = UdfSetupFor.Opportunity;
            else if (udfSetup.ForCSCase)
                setupFor = UdfSetupFor.CSCase;
            else if (udfSetup.ForCampaign)
                setupFor = UdfSetupFor.Campaign;
            else if (udfSetup.ForUser)
                setupFor = UdfSetupFor.User;
            else if (udfSetup.ForCustom)
                setupFor = UdfSetupFor.Custom;

            // Only age setups get lists. fieldModule is reset to AB_TABLE and then set to the
            // module whose date fields were loaded; user and custom setups have no case, so their
            // lists stay null.
            if (udfSetup is UdfSetupAge)
            {
                fieldModule = TableID.AB_TABLE;
                switch (setupFor)
                {
                    case UdfSetupFor.AbEntry:
                        // Asks MergeFieldList for the module's "date" fields. The callers read
                        // BasicFields as MaxField entries and UdfFields as UdfDefinition entries.
                        MergeFieldList.SetupFields(out BasicFields, out UdfFields, (int)TableID.AB_TABLE, 0, "date", null, false, this.m_StrResMgr);
                        fieldModule = TableID.AB_TABLE;
                        break;
                    case UdfSetupFor.Opportunity:
                        MergeFieldList.SetupFields(out BasicFields, out UdfFields, (int)TableID.OPP_TABLE, 0, "date", null, false, this.m_StrResMgr);
                        fieldModule = TableID.OPP_TABLE;
                        break;
                    case UdfSetupFor.CSCase:
                        MergeFieldList.SetupFields(out BasicFields, out UdfFields, (int)TableID.CS_TABLE, 0, "date", null, false, this.m_StrResMgr);
                        fieldModule = TableID.CS_TABLE;
                        break;
                    case UdfSetupFor.Campaign:
                        MergeFieldList.SetupFields(out BasicFields, out UdfFields, (int)TableID.CAMPAIGN_TABLE, 0, "date", null, false, this.m_StrResMgr);
                        fieldModule = TableID.CAMPAIGN_TABLE;
                        break;
                }
            }
        }
        /// <summary>
        /// Rebuilds the bracketed label shown in the age form from the stored FieldRef. It returns
        /// "" when the reference does not parse, the lists are null, or nothing matches.
        /// </summary>
        private string GetDateMergeField(UdfSetupAge udfSetup)
        {
            uint module = 0;
            uint fieldcode = 0;
            bool isUDF = false;

            if (this.ParseDateFieldRef(udfSetup.FieldRef.Value, out module, out fieldcode, out isUDF))
            {
                TableID fieldModule = TableID.AB_TABLE;
                ArrayList fields;
                ArrayList udfs;

                GetDateFieldLists(udfSetup, out fields, out udfs, ref fieldModule);
                if (fields == null)
                    return "";

                // Standard fields are matched only for standard references of this module, by
                // field code.
                foreach (MaxField field in fields)
                {
                    // A standard field matches only for a "B" reference whose module equals the
                    // loaded module and whose id equals the field's mapped id. For example, "[B m
                    // 40]" on an address-book setup returns the label of the field keyed
                    // "[C.CreationDate]".
                    if (!isUDF && (uint)fieldModule == module && GetFormulaFieldId(fieldModule, field.Key) == fieldcode)
                    {
                        return ("[" + field.Label + "]");
                    }
                }

                if (isUDF)
                {
                    UdfAccess udfac = this.CreateUdfAccess();
                    // The UDF key is read back from the same "module/field" alternate-ID text that
                    // GetDateFieldCode split. It is then looked up among the loaded definitions to
                    // rebuild "[Folder\Name]" or "[Name]".
                    string udfKey = udfac.ReadUdfDefinitionKey(string.Format("{0}/{1}", module, fieldcode));

                    foreach (UdfDefinition def in udfs)
                    {
                        if (def.Key == udfKey)
                        {
                            if (def.Folder.Length > 0)
                                return ("[" + def.Folder + "\\" + def.FieldName + "]");
                            return "[" + def.FieldName + "]";
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Maps a field key within a module to a fixed id used in "B" references. Keys must match
        /// exactly, brackets and case included, and any unlisted key or module yields -1.
        /// </summary>
        private int GetFormulaFieldId(TableID fieldModule, string fieldKey)
        {
            int fieldID = -1;
            switch (fieldModule)
            {
                case TableID.AB_TABLE:
                    switch (fieldKey)
                    {
                        case "[C.CreationDate]":
                            fieldID = 40;
                            break;
                        case "[C.LastModifyDate]":
                            fieldID = 42;
                            break;
                        case "[U.60059]":
                            fieldID = 59;
                            break;
                    }
                    break;
                case TableID.CS_TABLE:
                    switch (fieldKey)
                    {
                        case "[S.DeadlineDate]":
                            fieldID = 5;
                            break;
                        case "[S.CreationDate]":
                            fieldID = 10;
                            break;
                        case "[S.LastModifyDate]":
                            fieldID = 23;
                            break;
                        case "[S.ResolvedDate]":
                            fieldID = 25;
                            break;
                    }
                    break;
                case TableID.OPP_TABLE:
                    switch (fieldKey)
                    {
                        case "[O.DisplayCloseDate]":
                            fieldID = 6;
                            break;
                        case "[O.StartDate]":
                            fieldID = 11;
                            break;
                        case "[O.CreationDate]":
                            fieldID = 18;
                            break;
                        case "[O.LastModifyDate]":
                            fieldID = 20;
                            break;
                    }
                    break;
                case TableID.CAMPAIGN_TABLE:
                    switch (fieldKey)
                    {
                        case "[M.CompletionDate]":
                            fieldID = 6;
                            break;
                        case "[M.StartDate]":
                            fieldID = 11;
                            break;
                        case "[M.CreationDate]":
                            fieldID = 18;
                            break;
                        case "[M.LastUpdateDate]":
                            fieldID = 20;
                            break;
                    }
                    break;
            }
            return fieldID;
        }

        /// <summary>
        /// Accepts only text wrapped in square brackets, split on single spaces. Two parts give a
        /// UDF reference, e.g. "[7 12]" sets module 7, field 12, isUDF true. Three parts starting
        /// with "B" give a standard one, e.g. "[B 1 40]" sets module 1, field 40, isUDF false. Any
        /// other part count returns false.
        /// </summary>
        private bool ParseDateFieldRef(string fieldCodeString, out uint module, out uint fieldcode, out bool isUDF)
        {
            module = 0;
            fieldcode = 0;
            isUDF = false;
            if (string.IsNullOrEmpty(fieldCodeString))
                return false;
            if (!fieldCodeString.StartsWith("[") || !fieldCodeString.EndsWith("]"))
                return false;

            string fieldRef = fieldCodeString.Substring(1, fieldCodeString.Length - 2);
            string[] parts = fieldRef.Split(' ');
            // A part that is not an unsigned integer, or overflows uint, throws and is caught,
            // returning false. The out values may still hold isUDF or the module set before the
            // failing parse.
            try
            {
                if (parts.Length == 2)
                {
                    isUDF = true;
                    string moduleStr = parts[0];
                    string fieldStr = parts[1];
                    module = uint.Parse(moduleStr);
                    fieldcode = uint.Parse(fieldStr);
                    return true;
                }
                else if (parts.Length == 3 && parts[0] == "B")
                {
                    isUDF = false;
                    string moduleStr = parts[1];
                    string fieldStr = parts[2];
                    module = uint.Parse(moduleStr);
                    fieldcode = uint.Parse(fieldStr);
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }
		/// <summary>
		/// Same return path as the other cancel handlers.
		/// </summary>
		protected void UdfAgeCancelButton_Click(object sender, System.EventArgs e)
		{
            ClearValidators();
            
			HideAllPanels();
			MainUdfPanel.Visible = true;
            WriteSubTitleBreadCrumb();

            ReloadUdfListFromAnActivePanel(true);
		}

        #endregion

		#region UdfTable

		protected void UdfTableSubmitButton_Click(object sender, System.EventArgs e)
		{
			// Same flow as the numeric form without decimal places.
			UdfSetupTable currentUdfSetup =	(UdfSetupTable)GetCurrentUdfSetupFromSession();
            string parentFolderKey = GetParentFolderKeyOfSelection();

            if (ValidateName(UdfTableName.Text, UdfTableDuplicateNameWarning))
            {
                UdfTableName.Focus();
                return;
            }

            if (CheckForDuplicateUdfNameInFolder(parentFolderKey, UdfTableName.Text, currentUdfSetup.Key, UdfTableDuplicateNameWarning))
			{
				UdfTableName.Focus();
				return;
			}

			if (CheckForBelowMaxValue(UdfTableDescription.Text, 1024, UdfTableDescriptionLengthError))
			{
				UdfTableDescription.Focus();
				return;
			}

			if (currentUdfSetup.ForAbEntry)
			{
				if(!CheckForSelectedClientType(UdfTableAddedToCompany, UdfTableAddedToIndividual, UdfTableAddedToContact, UdfTableMustSelectClientType))
				{
					UdfTableAddedToCompany.Focus();
					return;
				}
			}

			currentUdfSetup.Name.Value									= UdfTableName.Text;

			// Creator is copied from the form only while the setup marks it modifiable.
			if (currentUdfSetup.Creator.Modifiable)
				currentUdfSetup.Creator.Value				= UdfTableCreator.Text;

            currentUdfSetup.RequestedBy.Value							= UdfTableRequestedBy.Text;
			currentUdfSetup.Owner.Value									= UdfTableOwner.Text;
			currentUdfSetup.ReadAccess.Value							= UdfTableReadAccess.Text;

            if (!ValidateMandatoryOptions(currentUdfSetup, UdfTableMandatoryOptions, UdfTableMandatoryFormulaText, UdfTableMandatoryFormulaError))
            {
                DisplayMandatoryAttributes(UdfMandatoryControlsType.Table, false);
                return;
            }
            currentUdfSetup.Mandatory.Value = (UdfTableMandatoryOptions.SelectedIndex == 1);

			currentUdfSetup.Inactive.Value								= UdfTableInactive.Checked;
            currentUdfSetup.SingleSelection.Value						= UdfTableSingleSelection.Checked;            
            currentUdfSetup.ParentFolder.Value                          = parentFolderKey;
			if(currentUdfSetup.ForAbEntry)
			{
				currentUdfSetup.ToCompany								= UdfTableAddedToCompany.Checked;
				currentUdfSetup.ToIndividual							= UdfTableAddedToIndividual.Checked;
				currentUdfSetup.ToContact								= UdfTableAddedToContact.Checked;
			}

            WriteToDatabase(currentUdfSetup, true, UdfTableDescription.Text,isSaaS, UdfTableMandatoryOptions.SelectedIndex, UdfTableMandatoryFormulaText.Text);

			// START CLEAN-UP
			HideAllPanels();
			MainUdfPanel.Visible										= true;
            ReloadUdfListFromAnActivePanel();
		}

		/// <summary>
		/// Same return path as the other cancel handlers.
		/// </summary>
		protected void UdfTableCancelButton_Click(object sender, System.EventArgs e)
		{
            ClearValidators();
            
			HideAllPanels();
			MainUdfPanel.Visible = true;
            WriteSubTitleBreadCrumb();

            ReloadUdfListFromAnActivePanel(true);
		}

        #endregion

        #region UdfYesOrNo

        protected void UdfYesNoSubmitButton_Click(object sender, System.EventArgs e)
        {
            // Yes/no fields take Mandatory straight from a checkbox, with no mandatory options or
            // formula validation, so nothing is assigned to the setup before all checks pass.
            UdfSetupYesNoTable currentUdfSetup				= (UdfSetupYesNoTable)GetCurrentUdfSetupFromSession();
            string parentFolderKey = GetParentFolderKeyOfSelection();

            if (ValidateName(UdfYesNoName.Text, UdfYesNoDuplicateNameWarning))
            {
                UdfYesNoName.Focus();
                return;
            }

            if (this.CheckForDuplicateUdfNameInFolder(parentFolderKey, UdfYesNoName.Text, currentUdfSetup.Key, UdfYesNoDuplicateNameWarning))
            {
                UdfYesNoName.Focus();
                return;
            }

            if (CheckForBelowMaxValue(UdfYesNoDescription.Text, 1024, UdfYesNoDescriptionLengthError))
            {
                UdfYesNoDescription.Focus();
                return;
            }

            if (currentUdfSetup.ForAbEntry)
            {
                if (!CheckForSelectedClientType(UdfYesNoAddedToCompany, UdfYesNoAddedToIndividual, UdfYesNoAddedToContact, UdfYesNoMustSelectClientType))
                {
                    UdfYesNoAddedToCompany.Focus();
                    return;
                }
            }

            // All validations were cleared
            // Data population begins
            currentUdfSetup.Name.Value								= UdfYesNoName.Text;

            if(currentUdfSetup.Creator.Modifiable)
                currentUdfSetup.Creator.Value				= UdfYesNoCreator.Text;

            currentUdfSetup.RequestedBy.Value						= UdfYesNoRequestedBy.Text;
            currentUdfSetup.Owner.Value								= UdfYesNoOwner.Text;
			currentUdfSetup.ReadAccess.Value						= UdfYesNoReadAccess.Text;
			currentUdfSetup.Inactive.Value							= UdfYesNoInactive.Checked;
            currentUdfSetup.Mandatory.Value						    = UdfYesNoMandatory.Checked;
            currentUdfSetup.ParentFolder.Value                      = parentFolderKey;
			if(currentUdfSetup.ForAbEntry)
			{
				currentUdfSetup.ToCompany							= UdfYesNoAddedToCompany.Checked;
				currentUdfSetup.ToIndividual						= UdfYesNoAddedToIndividual.Checked;
				currentUdfSetup.ToContact							= UdfYesNoAddedToContact.Checked;
			}


            // No mandatory index or formula is passed, unlike the numeric, date and table forms.
            WriteToDatabase(currentUdfSetup, true, UdfYesNoDescription.Text,isSaaS );

			// START CLEAN-UP
			HideAllPanels();
			MainUdfPanel.Visible									= true;
            ReloadUdfListFromAnActivePanel();
		}

		/// <summary>
		/// Same return path as the other cancel handlers.
		/// </summary>
		protected void UdfYesNoCancelButton_Click(object sender, System.EventArgs e)
		{
            ClearValidators();
            
			HideAllPanels();
			MainUdfPanel.Visible = true;
            WriteSubTitleBreadCrumb();

            ReloadUdfListFromAnActivePanel(true);
		}

        #endregion

        #region UdfFolder

        protected void UdfFolderSubmitButton_Click(object sender, System.EventArgs e)
		{
			// Folders get only the name checks, with no description or client-type validation.
			UdfSetup currentUdfSetup = GetCurrentUdfSetupFromSession();
            string parentFolderKey = GetParentFolderKeyOfSelection();

            if (ValidateName(UdfFolderName.Text, UdfFolderDuplicateNameWarning))
            {
                UdfFolderName.Focus();
                return;
            }

            if (this.CheckForDuplicateUdfNameInFolder(parentFolderKey, UdfFolderName.Text, currentUdfSetup.Key, UdfFolderDuplicateNameWarning))
            {
                UdfFolderName.Focus();
                return;
            }

            currentUdfSetup.Name.Value								= UdfFolderName.Text;
            currentUdfSetup.Inactive.Value							= UdfFolderInactive.Checked;

            // Address-book folders are always attached to company, individual and contact.
            if (currentUdfSetup.ForAbEntry)
            {
                currentUdfSetup.ToCompany							= true;
                currentUdfSetup.ToIndividual						= true;
                currentUdfSetup.ToContact							= true;
            }

            // This condition is to distinguish new folders from existing folders that are to be inserted into a new folder.
            if (currentUdfSetup.Creator.Value.Length == 0) // If it's a new folder...
            {
                // An existing folder keeps its stored parent; only a new one, with an empty
                // Creator, takes the selected folder as parent.
                currentUdfSetup.ParentFolder.Value                  = parentFolderKey;
            }

            // Saved with false and an empty description, where the field forms pass true and their
            // description text.
            WriteToDatabase(currentUdfSetup, false, "",isSaaS );

			// START CLEAN-UP
			HideAllPanels();
			MainUdfPanel.Visible									= true;
            ReloadUdfListFromAnActivePanel();
		}

		/// <summary>
		/// Same return path as the other cancel handlers.
		/// </summary>
		protected void UdfFolderCancelButton_Click(object sender, System.EventArgs e)
		{
            ClearValidators();
            
			HideAllPanels();
			MainUdfPanel.Visible = true;
            WriteSubTitleBreadCrumb();

            ReloadUdfListFromAnActivePanel(true);
		}

		#endregion

	}
}
