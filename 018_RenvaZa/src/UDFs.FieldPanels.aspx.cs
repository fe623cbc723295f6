/*
 * Fills the edit panels of a user-defined-field setup page from a UdfSetup, with one loader per
 * field kind (alphanumeric, formula, numeric, date, age), and keeps each panel's mandatory-option
 * and inactive controls consistent across postbacks. Each loader runs the same steps in order:
 * name and length limit, creator and requested-by lists, owner and read-access lists,
 * kind-specific values, AbEntry availability checkboxes, client-side script hooks, and finally
 * current-user defaults when the setup has no creator yet. The alphanumeric, numeric and date
 * loaders call LoadMandatoryOptions to pick the stored mandatory option and then
 * DisplayMandatoryAttributes, which the checkbox and radio-list event handlers also call, to lock
 * or unlock the related controls. GetUdfMandatoryControls maps a kind to its panel's controls so
 * that one routine serves all four kinds. GetOwnerType turns the setup's target flags into the
 * number passed to the client-side merge-field dialog.
 */
using Valraria.Authentication;
using Valraria.Data;
using Valraria.Data.Import;
using Valraria.ReportingServices.Extension;
using System;
using System.Data;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace RenvaZa {
public partial class Content_UDFs : MaxAdminContentPage
{

    /// <summary>
    /// Load the panel fields for updating alphanumeric UDF
    /// </summary>
    private void LoadUpdateAlphanumericPanelFields(UdfSetupAlphanumeric setup, string description, string parentFolder, bool isAnyParentInactive)
    {
        UdfAlphanumericPanel.DefaultButton = "UdfAlphanumericSubmitButton";
        UdfAlphanumericName.Focus();
        UdfAlphanumericName.Text = setup.Name.Value;
        // MaxLength comes from the name's own character limit, so the browser blocks longer input.
        UdfAlphanumericName.MaxLength = setup.Name.MaximumCharacters;
        BindDropDownToUserField(UdfAlphanumericCreator, setup.Creator, true, setup);

        // When a clone setup is in session, the creator shown is the current user rather than the
        // creator of the source field.
        if (GetCurrentCloneUdfSetupFromSession() != null)
            UdfAlphanumericCreator.SelectedValue = CurrentUser.Key;

        // The creator list is display-only in every case; it is set only by the code here.
        UdfAlphanumericCreator.Enabled = false;

        BindDropDownToUserField(UdfAlphanumericRequestedBy, setup.RequestedBy, true, setup);

        BindDropDownToOwnerTypeField(UdfAlphanumericOwner, setup.Owner, false, setup);
        BindDropDownToOwnerTypeField(UdfAlphanumericReadAccess, setup.ReadAccess, false, setup);

        LoadMandatoryOptions(setup, UdfAlphanumericMandatoryOptions, UdfAlphanumericMandatoryFormulaText, UdfAlphanumericMandatoryFormulaError);

        // An Id of 0 marks a setup not yet saved, and that test is passed as isInsert. This call
        // runs before the Inactive checkbox is set from the setup below, so it works from the
        // checkbox's state at this point.
        DisplayMandatoryAttributes(UdfMandatoryControlsType.Alphanumeric, setup.Id == 0);
        UdfAlphanumericInactive.Checked = setup.Inactive.Value;
        UdfAlphanumericUrl.Checked = setup.UrlStyle.Value;
        UdfAlphanumericEncrypted.Checked = setup.Encrypted.Value;
        // Encryption can be chosen only when the field is first created. For saved fields the
        // checkbox shows the stored value but stays locked.
        UdfAlphanumericEncrypted.Enabled = setup.Id == 0;

        // URL-style fields show an empty limit while the hidden Temp field keeps the real number.
        // For example, UrlStyle true with a limit of 255 gives the text "" and Temp "255".
        UdfAlphanumericMaximumCharacters.Text = setup.UrlStyle.Value ? "" : setup.MaximumCharacters.Value.ToString();
        UdfAlphanumericMaximumCharactersTemp.Value = setup.MaximumCharacters.Value.ToString();

        // Relabels the options by position from UdfMandatoryOptionsStrings. When
        // LoadMandatoryOptions has removed the formula option, only the first two strings are
        // used.
        var i = 0;
        foreach (ListItem item in UdfAlphanumericMandatoryOptions.Items)
        {
            item.Text = UdfMandatoryOptionsStrings[i++];
        }

        UdfMandatoryInsertFieldButtonSetup(setup, UdfAlphanumericMandatoryFormulaText.ClientID, UdfAlphanumericInsertFieldForMandatoryCondition);
        
        // Availability for AbEntry UDF
        UdfAlphanumericAbEntrySettings.Visible = setup.ForAbEntry;
        if (setup.ForAbEntry)
        {
            // When none of the company, individual or contact flags is set, all three boxes are
            // checked. An AbEntry field with no stored targets is therefore shown as available to
            // every kind.
            if (!setup.ToCompany && !setup.ToIndividual && !setup.ToContact)
            {
                UdfAlphanumericAddedToCompany.Checked = true;
                UdfAlphanumericAddedToIndividual.Checked = true;
                UdfAlphanumericAddedToContact.Checked = true;
            }
            else
            {
                UdfAlphanumericAddedToCompany.Checked = setup.ToCompany;
                UdfAlphanumericAddedToIndividual.Checked = setup.ToIndividual;
                UdfAlphanumericAddedToContact.Checked = setup.ToContact;
            }
        }

        var ownerClientID = UdfAlphanumericOwner.ClientID;
        var readAccessClientID = UdfAlphanumericReadAccess.ClientID;
        // Passes a client script that calls controlUdfReadAccess with the client IDs of the owner
        // and read-access lists.
        SetupAccessRightsEnableEvents(UdfAlphanumericOwner, UdfAlphanumericReadAccess, 
            string.Format("controlUdfReadAccess('{0}','{1}');", ownerClientID, readAccessClientID));

        // An empty creator marks a setup that has never been saved, so both user lists default to
        // the current user.
        if (setup.Creator.Value.Length == 0)
        {
            UdfAlphanumericCreator.SelectedValue = CurrentUser.Key;
            UdfAlphanumericRequestedBy.SelectedValue = CurrentUser.Key;
        }

        UdfAlphanumericDescription.Text = description;
        UdfAlphanumericParentFolder.Text = parentFolder;        
    }

    /// <summary>
    /// Picks the radio option that matches the stored mandatory rule: index 1 when the Mandatory
    /// flag is set; otherwise index 2, with the formula text filled, when ReadMandatoryFormula
    /// returns a non-empty formula; otherwise index 0. The flag wins over any stored formula,
    /// because the formula is read only when the flag is false.
    /// </summary>
    private void LoadMandatoryOptions(UdfSetup setup, RadioButtonList mandatoryOptions, TextBox formulaText, Label formulaError)
    {
        // Formula-based conditions exist only for AbEntry, opportunity and CS-case fields. For any
        // other field the third option is dropped and the formula box is hidden. The count check
        // keeps a second call from removing another item.
        if (!setup.ForAbEntry && !setup.ForOpportunity && !setup.ForCSCase)
        {
            if (mandatoryOptions.Items.Count == 3)
                mandatoryOptions.Items.RemoveAt(2);

            formulaText.Visible = false;
        }

        // Cleared before the checks so that a previous field's formula or error text never carries
        // over into this one.
        formulaText.Text = string.Empty;
        formulaError.Text = string.Empty;

        if (setup.Mandatory.Value)
        {
            // Returns early, so no formula is read for a field flagged as mandatory.
            mandatoryOptions.SelectedIndex = 1;
            return;
        }

        var mandatoryFormula = CreateUdfAccess().ReadMandatoryFormula(setup);
        // An empty formula means the field is not mandatory in any way.
        if (mandatoryFormula.Length == 0)
        {
            mandatoryOptions.SelectedIndex = 0;
            return;
        }

        mandatoryOptions.SelectedIndex = 2;
        formulaText.Text = mandatoryFormula.ToString();
    }

    /// <summary>
    /// Passes the session setup's Id test, so the encrypted checkbox stays enabled for unsaved
    /// fields across this postback.
    /// </summary>
    protected void UdfAlphanumericInactive_CheckedChanged(object sender, EventArgs e)
    {
        var setup = GetCurrentUdfSetupFromSession();
        DisplayMandatoryAttributes(UdfMandatoryControlsType.Alphanumeric, setup.Id == 0);
    }

    protected void UdfAlphanumericMandatoryOptions_SelectedIndexChanged(object sender, EventArgs e)
    {
        var setup = GetCurrentUdfSetupFromSession();
        DisplayMandatoryAttributes(UdfMandatoryControlsType.Alphanumeric, setup.Id == 0);
    }

    /// <summary>
    /// The numeric, date and table handlers use the default isInsert, which matters only for the
    /// alphanumeric kind.
    /// </summary>
    protected void UdfNumericInactive_CheckedChanged(object sender, EventArgs e)
    {
        DisplayMandatoryAttributes(UdfMandatoryControlsType.Numeric);
    }

    protected void UdfNumericMandatoryOptions_SelectedIndexChanged(object sender, EventArgs e)
    {
        DisplayMandatoryAttributes(UdfMandatoryControlsType.Numeric);
    }

    protected void UdfDateInactive_CheckedChanged(object sender, EventArgs e)
    {
        DisplayMandatoryAttributes(UdfMandatoryControlsType.Date);
    }

    protected void UdfDateMandatoryOptions_SelectedIndexChanged(object sender, EventArgs e)
    {
        DisplayMandatoryAttributes(UdfMandatoryControlsType.Date);
    }

    protected void UdfTableInactive_CheckedChanged(object sender, EventArgs e)
    {
        DisplayMandatoryAttributes(UdfMandatoryControlsType.Table);
    }

    protected void UdfTableMandatoryOptions_SelectedIndexChanged(object sender, EventArgs e)
    {
        DisplayMandatoryAttributes(UdfMandatoryControlsType.Table);
    }

    /// <summary>
    /// Gets the udf mandatory controls for the given type.
    /// </summary>
    /// <param name="type">The type.</param>
    private UdfMandatoryControls GetUdfMandatoryControls(UdfMandatoryControlsType type)
    {
        // Each case bundles the five controls of one panel. Any kind outside these four gives
        // null.
        switch (type)
        {
            case UdfMandatoryControlsType.Alphanumeric:
                return new UdfMandatoryControls
                {
                    Inactive = UdfAlphanumericInactive,
                    MandatoryOptions = UdfAlphanumericMandatoryOptions,
                    SavedMandatoryOption = UdfAlphanumericSavedMandatoryOption,
                    InsertFieldForMandatoryCondition = UdfAlphanumericInsertFieldForMandatoryCondition,
                    MandatoryFormulaText = UdfAlphanumericMandatoryFormulaText
                };
            case UdfMandatoryControlsType.Numeric:
                return new UdfMandatoryControls
                {
                    Inactive = UdfNumericInactive,
                    MandatoryOptions = UdfNumericMandatoryOptions,
                    SavedMandatoryOption = UdfNumericSavedMandatoryOption,
                    InsertFieldForMandatoryCondition = UdfNumericInsertFieldForMandatoryCondition,
                    MandatoryFormulaText = UdfNumericMandatoryFormulaText
                };
            case UdfMandatoryControlsType.Date:
                return new UdfMandatoryControls
                {
                    Inactive = UdfDateInactive,
                    MandatoryOptions = UdfDateMandatoryOptions,
                    SavedMandatoryOption = UdfDateSavedMandatoryOption,
                    InsertFieldForMandatoryCondition = UdfDateInsertFieldForMandatoryCondition,
                    MandatoryFormulaText = UdfDateMandatoryFormulaText
                };
            case UdfMandatoryControlsType.Table:
                return new UdfMandatoryControls
                {
                    Inactive = UdfTableInactive,
                    MandatoryOptions = UdfTableMandatoryOptions,
                    SavedMandatoryOption = UdfTableSavedMandatoryOption,
                    InsertFieldForMandatoryCondition = UdfTableInsertFieldForMandatoryCondition,
                    MandatoryFormulaText = UdfTableMandatoryFormulaText
                };
            default:
                return null;
        }
    }

    /// <summary>
    /// Displays the mandatory attributes.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="isInsert">if set to <c>true</c> [is insert].</param>
    private void DisplayMandatoryAttributes(UdfMandatoryControlsType type, bool isInsert = false)
    {
        // Keeps the inactive checkbox and a mandatory choice mutually exclusive. The hidden
        // SavedMandatoryOption field remembers the chosen index while the list is locked.
        var mandatoryControls = GetUdfMandatoryControls(type);
        var inactiveBox = mandatoryControls.Inactive;
        var mandatoryOptionsList = mandatoryControls.MandatoryOptions;
        var mandatorySavedOption = mandatoryControls.SavedMandatoryOption;
        var insertField = mandatoryControls.InsertFieldForMandatoryCondition;
        var mandatoryText = mandatoryControls.MandatoryFormulaText;

        if (type == UdfMandatoryControlsType.Alphanumeric)
        {
            UdfAlphanumericEncrypted.Enabled = isInsert;
        }

        // Checking Inactive while the list is live stores the current index, locks the list and
        // forces index 0. Example: with index 2 selected, "2" is saved, the list is disabled and
        // the index becomes 0.
        if (inactiveBox.Checked && mandatoryOptionsList.Enabled)
        {
            mandatorySavedOption.Value = mandatoryOptionsList.SelectedIndex.ToString();

            mandatoryOptionsList.Enabled = false;
            mandatoryOptionsList.SelectedIndex = 0;
        }
        else if (!inactiveBox.Checked && !mandatoryOptionsList.Enabled)
        {
            mandatoryOptionsList.Enabled = true;
            try
            {
                mandatoryOptionsList.SelectedIndex = Convert.ToInt32(mandatorySavedOption.Value);
            }
            catch (Exception)
            {
            }
        }

        // Index 2 is the formula-based option. Only then can the formula be typed or fields
        // inserted into it.
        var formulaBased = mandatoryOptionsList.SelectedIndex == 2;
        insertField.Enabled = formulaBased;
        mandatoryText.Enabled = formulaBased;

        // While the list is live, the saved value tracks every change, so a later lock and unlock
        // restores the latest choice.
        if (mandatoryOptionsList.Enabled)
        {
            mandatorySavedOption.Value = mandatoryOptionsList.SelectedIndex.ToString();
        }

        // A mandatory choice (index 1 or 2) clears Inactive and disables it, so the option must be
        // set back to index 0 before the field can be made inactive. Continuing the example: after
        // "2" is restored, Inactive is unchecked and locked.
        if (mandatoryOptionsList.SelectedIndex > 0)
        {
            inactiveBox.Checked = false;
        }

        inactiveBox.Enabled = mandatoryOptionsList.SelectedIndex == 0;
    }

    /// <summary>
    /// Sets up the insert field button for the mandatory condition.
    /// </summary>
    /// <param name="setup">The setup.</param>
    /// <param name="formulaTextCtrlId">The formula text control identifier.</param>
    /// <param name="insertMandatoryField">The insert mandatory field.</param>
    private void UdfMandatoryInsertFieldButtonSetup(UdfSetup setup, string formulaTextCtrlId, Button insertMandatoryField)
    {
        // The owner type and the session-expired message go into the client call. For fields
        // outside AbEntry, opportunity and CS case, the button is hidden and no handler is
        // attached.
        var ownerType = GetOwnerType(setup);
        string session = m_StrResMgr.GetString(-1, "GEN_UDF_FORMULA_MERGEFIELD_SESSION_EXPIRED", true);
        var isShow = setup.ForAbEntry || setup.ForOpportunity || setup.ForCSCase;

        insertMandatoryField.Visible = isShow;
        if (isShow)
        {
            insertMandatoryField.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FORMULA_INSERT_FIELD", true);
            // The onclick returns the dialog function's result, so a false return stops the button
            // from submitting the form.
            insertMandatoryField.Attributes.Add("onclick", string.Format(
                "return callMergeFieldDlg('{0}','{1}','{2}', 'sudf');",
                ownerType,
                formulaTextCtrlId,
                session
                ));
        }
    }

    /// <summary>
    /// Load the panel fields for updating formula UDF
    /// </summary>
    private void LoadUpdateFormulaPanelFields(UdfSetup setup, string description, string parentFolder, bool isAnyParentInactive)
    {
        // Loads the single formula panel shared by alphanumeric, numeric and date formula setups.
        // Which controls are filled, and which return type is selected, depends on the setup's
        // exact runtime type.
        var ownerType = GetOwnerType(setup);
        string session = m_StrResMgr.GetString(-1, "GEN_UDF_FORMULA_MERGEFIELD_SESSION_EXPIRED", true);

        // The list is rebuilt on every load, so repeated loads do not duplicate items. The values
        // A, D and N are the ones the type branches below select.
        UdfFormulaReturnType.Items.Clear();
        UdfFormulaReturnType.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_UDF_FORMULA_RETURNTYPE_ALPHANUMERIC", true), "A"));
        UdfFormulaReturnType.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_UDF_FORMULA_RETURNTYPE_DATE", true), "D"));
        UdfFormulaReturnType.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_UDF_FORMULA_RETURNTYPE_NUMERIC", true), "N"));

        // Builds the same kind of dialog call as the mandatory insert button, targeting
        // txtFormula.
        btnInsertField.Attributes.Add("onclick",
            "return callMergeFieldDlg('" + Convert.ToString(ownerType) +
            "','" + txtFormula.ClientID + "','" + session + "', 'sudf');");

        // The comparison uses the exact type, so a subclass of these setup types matches no branch
        // and leaves the type-specific controls as they are.
        if (setup.GetType().Equals(typeof(UdfSetupAlphanumericFormula)))
        {
            txtFormula.Text = ((UdfSetupAlphanumericFormula)setup).Formula.Value;
            UdfFormulaEncrypted.Checked = ((UdfSetupAlphanumericFormula)setup).Encrypted.Value;
            UdfFormulaReturnType.SelectedValue = "A";
            UdfFormulaUrl.Checked = (setup as UdfSetupAlphanumericFormula).UrlStyle.Value;
        }
        else if (setup.GetType().Equals(typeof(UdfSetupNumericFormula)))
        {
            UdfFormulaCurrency.Checked = ((UdfSetupNumericFormula)setup).DisplayCurrencySymbol.Value;
            txtFormula.Text = ((UdfSetupNumericFormula)setup).Formula.Value;
            UdfFormulaDecimalPlaces.Text = ((UdfSetupNumericFormula)setup).DecimalPlaces.Value.ToString();
            UdfFormulaReturnType.SelectedValue = "N";
        }
        else if (setup.GetType().Equals(typeof(UdfSetupDateFormula)))
        {
            txtFormula.Text = ((UdfSetupDateFormula)setup).Formula.Value;
            UdfFormulaReturnType.SelectedValue = "D";
        }

        // The return type can be changed, and FormulaRow4 is shown, only while the setup has no
        // creator, that is, before it is first saved.
        UdfFormulaReturnType.Enabled = setup.Creator.Value.Length == 0 ? true : false;
        FormulaRow4.Visible = setup.Creator.Value.Length == 0 ? true : false;

        UdfFormulaPanel.DefaultButton = "UdfFormulaSubmitButton";
        UdfFormulaName.Focus();
        UdfFormulaName.Text = setup.Name.Value;
        UdfFormulaName.MaxLength = setup.Name.MaximumCharacters;
        BindDropDownToUserField(UdfFormulaCreator, setup.Creator, true, setup);

        if (GetCurrentCloneUdfSetupFromSession() != null)
            UdfFormulaCreator.SelectedValue = CurrentUser.Key;

        UdfFormulaCreator.Enabled = false;

        BindDropDownToUserField(UdfFormulaRequestedBy, setup.RequestedBy, true, setup);

        BindDropDownToOwnerTypeField(UdfFormulaOwner, setup.Owner, false, setup);
        BindDropDownToOwnerTypeField(UdfFormulaReadAccess, setup.ReadAccess, false, setup);

        UdfFormulaInactive.Checked = setup.Inactive.Value;

        // Enabled only when the creator dropdown's selected value is empty at this point, which is
        // before the current-user default further down is applied.
        UdfFormulaEncrypted.Enabled = UdfFormulaCreator.Text.Length == 0;

        // Availability for AbEntry UDF
        UdfFormulaAbEntrySettings.Visible = setup.ForAbEntry;
        if (setup.ForAbEntry)
        {
            if (!setup.ToCompany && !setup.ToIndividual && !setup.ToContact)
            {
                UdfFormulaAddedToCompany.Checked = true;
                UdfFormulaAddedToIndividual.Checked = true;
                UdfFormulaAddedToContact.Checked = true;
            }
            else
            {
                UdfFormulaAddedToCompany.Checked = setup.ToCompany;
                UdfFormulaAddedToIndividual.Checked = setup.ToIndividual;
                UdfFormulaAddedToContact.Checked = setup.ToContact;
            }
        }

        var ownerClientID = UdfFormulaOwner.ClientID;
        var readAccessClientID = UdfFormulaReadAccess.ClientID;
        SetupAccessRightsEnableEvents(UdfFormulaOwner, UdfFormulaReadAccess, 
            string.Format("controlUdfReadAccess('{0}','{1}');", ownerClientID, readAccessClientID));

        if (setup.Creator.Value.Length == 0)
        {
            UdfFormulaCreator.SelectedValue = CurrentUser.Key;
            UdfFormulaRequestedBy.SelectedValue = CurrentUser.Key;
        }

        UdfFormulaDescription.Text = description;
        UdfFormulaParentFolder.Text = parentFolder;        

        // Runs last, after every value above has been set on the panel.
        EnableFormulaAttributes(setup);
    }

    /// <summary>
    /// Maps the first set target flag to a number in a fixed priority: AbEntry 1, opportunity 2, CS
    /// case 3, campaign 4, none 0. A setup with several flags gets the earliest match; for example,
    /// ForOpportunity and ForCampaign both set gives 2.
    /// </summary>
    private static int GetOwnerType(UdfSetup setup)
    {
        var ownerType = 0;
        if (setup.ForAbEntry)
        {
            ownerType = 1;
        }
        else if (setup.ForOpportunity)
        {
            ownerType = 2;
        }
        else if (setup.ForCSCase)
        {
            ownerType = 3;
        }
        else if (setup.ForCampaign)
        {
            ownerType = 4;
        }
        return ownerType;
    }

    /// <summary>
    /// Load the panel fields for updating numeric UDF
    /// </summary>
    private void LoadUpdateNumericPanelFields(UdfSetupNumeric setup, string description, string parentFolder, bool isAnyParentInactive)
    {
        // Follows the same steps as the alphanumeric loader, without the URL, encryption and
        // character-limit controls.
        UdfNumericPanel.DefaultButton = "UdfNumericSubmitButton";
        UdfNumericName.Focus();
        UdfNumericName.Text = setup.Name.Value;
        UdfNumericName.MaxLength = setup.Name.MaximumCharacters;
        BindDropDownToUserField(UdfNumericCreator, setup.Creator, true, setup);

        if (GetCurrentCloneUdfSetupFromSession() != null)
            UdfNumericCreator.SelectedValue = CurrentUser.Key;

        UdfNumericCreator.Enabled = false;

        BindDropDownToUserField(UdfNumericRequestedBy, setup.RequestedBy, true, setup);

        BindDropDownToOwnerTypeField(UdfNumericOwner, setup.Owner, false, setup);
        BindDropDownToOwnerTypeField(UdfNumericReadAccess, setup.ReadAccess, false, setup);

        LoadMandatoryOptions(setup, UdfNumericMandatoryOptions, UdfNumericMandatoryFormulaText, UdfNumericMandatoryFormulaError);

        // Runs before UdfNumericInactive is set from the setup, so it works from the checkbox's
        // state at this point.
        DisplayMandatoryAttributes(UdfMandatoryControlsType.Numeric);

        var i = 0;
        foreach (ListItem item in UdfNumericMandatoryOptions.Items)
        {
            item.Text = UdfMandatoryOptionsStrings[i++];
        }

        UdfMandatoryInsertFieldButtonSetup(setup, UdfNumericMandatoryFormulaText.ClientID, UdfNumericInsertFieldForMandatoryCondition);

        UdfNumericInactive.Checked = setup.Inactive.Value;
        UdfNumericCurrency.Checked = setup.DisplayCurrencySymbol.Value;
        UdfNumericDecimalPlaces.Text = setup.DecimalPlaces.Value.ToString();

        // Decimal places are editable only while the creator dropdown's selected value is empty.
        // This is checked before the current-user default further down is applied.
        UdfNumericDecimalPlaces.Enabled = UdfNumericCreator.Text.Length == 0;
        
        // Availability for AbEntry UDF
        UdfNumericAbEntrySettings.Visible = setup.ForAbEntry;
        if (setup.ForAbEntry)
        {
            if (!setup.ToCompany && !setup.ToIndividual && !setup.ToContact)
            {
                UdfNumericAddedToCompany.Checked = true;
                UdfNumericAddedToIndividual.Checked = true;
                UdfNumericAddedToContact.Checked = true;
            }
            else
            {
                UdfNumericAddedToCompany.Checked = setup.ToCompany;
                UdfNumericAddedToIndividual.Checked = setup.ToIndividual;
                UdfNumericAddedToContact.Checked = setup.ToContact;
            }
        }

        var ownerClientID = UdfNumericOwner.ClientID;
        var readAccessClientID = UdfNumericReadAccess.ClientID;
        SetupAccessRightsEnableEvents(UdfNumericOwner, UdfNumericReadAccess, 
            string.Format("controlUdfReadAccess('{0}','{1}');", ownerClientID, readAccessClientID));

        if (setup.Creator.Value.Length == 0)
        {
            UdfNumericCreator.SelectedValue = CurrentUser.Key;
            UdfNumericRequestedBy.SelectedValue = CurrentUser.Key;
        }

        UdfNumericDescription.Text = description;
        UdfNumericParentFolder.Text = parentFolder;        
    }

    /// <summary>
    /// Load the panel fields for updating date UDF
    /// </summary>
    private void LoadUpdateDatePanelFields(UdfSetupDate setup, string description, string parentFolder, bool isAnyParentInactive)
    {
        // Follows the same steps as the numeric loader, with hotlist and annual-recurrence options
        // in place of currency and decimal places.
        UdfDatePanel.DefaultButton = "UdfDateSubmitButton";
        UdfDateName.Focus();
        UdfDateName.Text = setup.Name.Value;
        UdfDateName.MaxLength = setup.Name.MaximumCharacters;
        BindDropDownToUserField(UdfDateCreator, setup.Creator, true, setup);

        if (GetCurrentCloneUdfSetupFromSession() != null)
            UdfDateCreator.SelectedValue = CurrentUser.Key;

        UdfDateCreator.Enabled = false;

        BindDropDownToUserField(UdfDateRequestedBy, setup.RequestedBy, true, setup);

        BindDropDownToOwnerTypeField(UdfDateOwner, setup.Owner, false, setup);
        BindDropDownToOwnerTypeField(UdfDateReadAccess, setup.ReadAccess, false, setup);

        LoadMandatoryOptions(setup, UdfDateMandatoryOptions, UdfDateMandatoryFormulaText, UdfDateMandatoryFormulaError);

        // As with the numeric panel, this runs before UdfDateInactive is set from the setup.
        DisplayMandatoryAttributes(UdfMandatoryControlsType.Date);

        var i = 0;
        foreach (ListItem item in UdfDateMandatoryOptions.Items)
        {
            item.Text = UdfMandatoryOptionsStrings[i++];
        }

        UdfMandatoryInsertFieldButtonSetup(setup, UdfDateMandatoryFormulaText.ClientID, UdfDateInsertFieldForMandatoryCondition);

        UdfDateInactive.Checked = setup.Inactive.Value;
        UdfDateIncludeInHotlist.Checked = setup.IncludeInHotlist.Value;
        UdfDateRetainYear.Checked = setup.AnnuallyRecurringEventWithYear.Value;
        UdfDateAnnuallyRecurringEvent.Checked = setup.AnnuallyRecurringEvent.Value;

        // Availability for AbEntry UDF
        UdfDateAbEntrySettings.Visible = setup.ForAbEntry;
        if (setup.ForAbEntry)
        {
            if (!setup.ToCompany && !setup.ToIndividual && !setup.ToContact)
            {
                UdfDateAddedToCompany.Checked = true;
                UdfDateAddedToIndividual.Checked = true;
                UdfDateAddedToContact.Checked = true;
            }
            else
            {
                UdfDateAddedToCompany.Checked = setup.ToCompany;
                UdfDateAddedToIndividual.Checked = setup.ToIndividual;
                UdfDateAddedToContact.Checked = setup.ToContact;
            }
        }

        var ownerClientID = UdfDateOwner.ClientID;
        var readAccessClientID = UdfDateReadAccess.ClientID;
        SetupAccessRightsEnableEvents(UdfDateOwner, UdfDateReadAccess, 
            string.Format("controlUdfReadAccess('{0}','{1}');", ownerClientID, readAccessClientID));
        // Wires the annually-recurring checkbox to the retain-year checkbox.
        SetupRetainYearEvents(UdfDateAnnuallyRecurringEvent, UdfDateRetainYear);

        // All three are reset to enabled first, so the outcome depends only on this setup. They
        // stay usable only for AbEntry fields.
        UdfDateIncludeInHotlist.Enabled = true;
        UdfDateRetainYear.Enabled = true;
        UdfDateAnnuallyRecurringEvent.Enabled = true;

        if (!setup.ForAbEntry)
        {
            UdfDateIncludeInHotlist.Enabled = false;
            UdfDateRetainYear.Enabled = false;
            UdfDateAnnuallyRecurringEvent.Enabled = false;
        }

        if (setup.Creator.Value.Length == 0)
        {
            UdfDateCreator.SelectedValue = CurrentUser.Key;
            UdfDateRequestedBy.SelectedValue = CurrentUser.Key;
        }

        UdfDateDescription.Text = description;
        UdfDateParentFolder.Text = parentFolder;        
    }

    private void LoadUpdateAgePanelFields(UdfSetupAge setup, string description, string parentFolder, bool isAnyParentInactive)
    {
        // The age panel has no mandatory options. It binds a calculation method, a format and a
        // date field that is filled through the merge-field dialog.
        UdfAgePanel.DefaultButton = "UdfAgeSubmitButton";
        UdfAgeName.Focus();
        UdfAgeName.Text = setup.Name.Value;
        UdfAgeName.MaxLength = setup.Name.MaximumCharacters;
        BindDropDownToUserField(UdfAgeCreator, setup.Creator, true, setup);

        if (GetCurrentCloneUdfSetupFromSession() != null)
            UdfAgeCreator.SelectedValue = CurrentUser.Key;

        UdfAgeCreator.Enabled = false;

        BindDropDownToUserField(UdfAgeRequestedBy, setup.RequestedBy, true, setup);
        BindDropDownToOwnerTypeField(UdfAgeOwner, setup.Owner, false, setup);
        BindDropDownToOwnerTypeField(UdfAgeReadAccess, setup.ReadAccess, false, setup);
        BindAgeCalculationMethodAndFormat(setup);

        UdfAgeInactive.Checked = setup.Inactive.Value;

        // Availability for AbEntry UDF
        UdfAgeAbEntrySettings.Visible = setup.ForAbEntry;
        if (setup.ForAbEntry)
        {
            if (!setup.ToCompany && !setup.ToIndividual && !setup.ToContact)
            {
                UdfAgeAddedToCompany.Checked = true;
                UdfAgeAddedToIndividual.Checked = true;
                UdfAgeAddedToContact.Checked = true;
            }
            else
            {
                UdfAgeAddedToCompany.Checked = setup.ToCompany;
                UdfAgeAddedToIndividual.Checked = setup.ToIndividual;
                UdfAgeAddedToContact.Checked = setup.ToContact;
            }
        }

        var ownerClientID = UdfAgeOwner.ClientID;
        var readAccessClientID = UdfAgeReadAccess.ClientID;
        SetupAccessRightsEnableEvents(UdfAgeOwner, UdfAgeReadAccess, 
            string.Format("controlUdfReadAccess('{0}','{1}');", ownerClientID, readAccessClientID));

        // Uses 'date' as the last dialog argument and writes into UdfAgeDateField instead of a
        // formula box.
        var ownerType = GetOwnerType(setup);
        var session = m_StrResMgr.GetString(-1, "GEN_UDF_FORMULA_MERGEFIELD_SESSION_EXPIRED", true);
        btnAgeInsertField.Attributes.Add("onclick", "return callMergeFieldDlg('" + Convert.ToString(ownerType) 
            + "','" + UdfAgeDateField.ClientID + "','" + session + "', 'date');");
        // Focusing the date field blurs it and clicks the insert button through jQuery, so the
        // field cannot be typed into and focusing it opens the dialog instead.
        UdfAgeDateField.Attributes.Add("onfocus", "this.blur(); $('#" + btnAgeInsertField.ClientID + "').click();");

        if (setup.Creator.Value.Length == 0)
        {
            UdfAgeCreator.SelectedValue = CurrentUser.Key;
            UdfAgeRequestedBy.SelectedValue = CurrentUser.Key;
        }

        UdfAgeDescription.Text = description;
        UdfAgeParentFolder.Text = parentFolder;
        UdfAgeDateField.Text = GetDateMergeField(setup);
    }

    /// <summary>
    /// Bind age calc method and format
    /// </summary>
    private void BindAgeCalculationMethodAndFormat(UdfSetupAge setup)
    {
        // The calculation-method items carry text only, so their values equal their text.
        // Selection is by index: 1 when AgeRoundYear is set, otherwise 0.
        UdfAgeCalcMethod.Items.Clear();
        UdfAgeCalcMethod.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_UDF_CALCULATION_METHOD_ACTUAL", true)));
        UdfAgeCalcMethod.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_UDF_CALCULATION_METHOD_NEAREST", true)));
        UdfAgeCalcMethod.SelectedIndex = setup.AgeRoundYear.Value ? 1 : 0;

        // There are three format items, and the selection is the index that GetAgeFormatIndex
        // returns for the setup.
        UdfAgeFormat.Items.Clear();
        UdfAgeFormat.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_UDF_FORMAT_YEARS", true)));
        UdfAgeFormat.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_UDF_FORMAT_YEARS_MONTHS_DAYS", true)));
        UdfAgeFormat.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_UDF_FORMAT_DAYS", true)));
        UdfAgeFormat.SelectedIndex = GetAgeFormatIndex(setup);

        // The same controlAgeFormat call runs on every change of method and once at document
        // ready, so the format list matches the stored method on first display.
        var script = string.Format("controlAgeFormat('{0}','{1}');", UdfAgeCalcMethod.ClientID, UdfAgeFormat.ClientID);
        UdfAgeCalcMethod.Attributes.Add("onchange", script);

        // Registered under the key setupCalcMethod for this page type, so ASP.NET emits the block
        // only once per request even if this method runs again.
        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "setupCalcMethod", "$(function () { " + script + "});", true);
    }
}
}
