using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Valraria;
using System.Web.UI.MobileControls;
using Valraria.ReportingServices.Extension;
using System.Text;
using System.Web.Services.Protocols;
using Resources;

/// <summary>
/// Summary description for UDFs
/// </summary>
namespace RenvaZa {
public partial class Content_UDFs : MaxAdminContentPage
{
    /// <summary>
    /// Every caption on the page comes from m_StrResMgr by resource key, always with -1 and true as
    /// the other arguments. Most controls exist twice, under a name and the same name with "2", one
    /// per button bar. A caption change must go to both, or the two bars disagree.
    /// </summary>
    private void SetInterfaceStrings()
    {

        this.SectionTitle.Text = m_StrResMgr.GetString(-1, "GEN_UDF_HEADER", true);

        //Buttons
        this.AddFieldButton.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ADD_FLD", true);
        this.AddFolderButton.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ADD_FOLDER", true);
        this.AddAlphanumericButton.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ADD_ALPHANUMERIC", true);
        this.AddFormulaButton.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ADD_FORMULA", true);
        this.AddNumericButton.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ADD_NUMERIC", true);
        this.AddDateButton.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ADD_DATE", true);
        this.AddAgeButton.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ADD_AGE", true);
        this.AddTableButton.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ADD_TBL", true);
        this.AddYesNoButton.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ADD_YESNO", true);
        this.SaveAsButton.Text = m_StrResMgr.GetString(-1, "GEN_UDF_SAVE_AS", true);
        this.ItemsButton.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ITEMS", true);

        this.DeleteUdfButton.Text = m_StrResMgr.GetString(-1, "GEN_UDF_DEL", true);
        this.MoveUpButton.Text = m_StrResMgr.GetString(-1, "GEN_UDF_MOVEUP", true);
        this.MoveDownButton.Text = m_StrResMgr.GetString(-1, "GEN_UDF_MOVEDOWN", true);
        this.MoveToButton.Text = m_StrResMgr.GetString(-1, "GEN_UDF_MOVETO", true);
        // Only this reset-order button wraps its caption in a nowrap span, so a long translation
        // stays on one line; ResetOrderButton2 and the item-level reset buttons take the bare
        // string. The span is part of Text, so whatever renders Text must pass it through as
        // markup.
        this.ResetOrderButton.Text = "<span style='white-space:nowrap;'>" + m_StrResMgr.GetString(-1, "GEN_UDF_RESET_ORDER", true) + "</span>";
        // One key serves the field-level and item-level reset buttons, so a single translation
        // covers both the field tree and the item tree.
        this.ResetOrderButton2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_RESET_ORDER", true);
        this.ResetOrderUdfItemButton.Text = m_StrResMgr.GetString(-1, "GEN_UDF_RESET_ORDER", true);
        this.ResetOrderUdfItemButton2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_RESET_ORDER", true);
        // DeleteUdfNoButton and DeleteUdfNoButton2 keep this caption only until
        // DeleteUdfButton_OnClick, which sets them to No or Cancel, with a matching image, for
        // each confirmation.
        this.DeleteUdfYesButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_YES", true);
        this.DeleteUdfNoButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_NO", true);
        this.ResetOrderUdfYesButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_YES", true);
        this.ResetOrderUdfNoButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_NO", true);
        this.ResetOrderUdfYesButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_YES", true);
        this.ResetOrderUdfNoButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_NO", true);
        this.ResetOrderUdfItemYesButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_YES", true);
        this.ResetOrderUdfItemNoButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_NO", true);
        this.ResetOrderUdfItemYesButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_YES", true);
        this.ResetOrderUdfItemNoButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_NO", true);

        // The second button bar repeats the first bar's keys one for one; keep both lists
        // identical so both bars offer the same actions.
        this.AddFieldButton2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ADD_FLD", true);
        this.AddFolderButton2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ADD_FOLDER", true);
        this.AddAlphanumericButton2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ADD_ALPHANUMERIC", true);
        this.AddFormulaButton2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ADD_FORMULA", true);
        this.AddNumericButton2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ADD_NUMERIC", true);
        this.AddDateButton2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ADD_DATE", true);
        this.AddAgeButton2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ADD_AGE", true);
        this.AddTableButton2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ADD_TBL", true);
        this.AddYesNoButton2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ADD_YESNO", true);
        this.SaveAsButton2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_SAVE_AS", true);
        this.ItemsButton2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ITEMS", true);

        this.DeleteUdfButton2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_DEL", true);
        this.MoveUpButton2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_MOVEUP", true);
        this.MoveDownButton2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_MOVEDOWN", true);
        this.MoveToButton2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_MOVETO", true);
        this.DeleteUdfYesButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_YES", true);
        this.DeleteUdfNoButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_NO", true);

        this.MoveUpUdfItemButton.Text = m_StrResMgr.GetString(-1, "GEN_UDF_MOVEUP", true);
        this.MoveDownUdfItemButton.Text = m_StrResMgr.GetString(-1, "GEN_UDF_MOVEDOWN", true);
        // Item-level delete and close use the generic GEN_BTN_ keys, whereas field-level delete
        // uses GEN_UDF_DEL; a shared wording change has to touch both.
        this.DeleteUdfItemButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_DEL", true);
        this.CancelUdfItemButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CLOSE", true);
        this.DeleteUdfItemYesButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_YES", true);
        this.DeleteUdfItemNoButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_NO", true);
        this.MoveUpUdfItemButton2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_MOVEUP", true);
        this.MoveDownUdfItemButton2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_MOVEDOWN", true);
        this.DeleteUdfItemButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_DEL", true);
        this.CancelUdfItemButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CLOSE", true);
        this.DeleteUdfItemYesButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_YES", true);
        this.DeleteUdfItemNoButton2.Text = m_StrResMgr.GetString(-1, "GEN_BTN_NO", true);
        this.UdfItemSubmitButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        this.UdfItemCancelButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        //UDF Items
        this.Label3.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ITEM_PROP", true);
        this.lblItemName.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ITEM_NAME", true);
        this.lblCreationDetails.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CREATION_DETAILS", true);
        this.lblItemCreator.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CREATOR", true);
        // GEN_UDF_REQ_BY1 is the requested-by caption on every property form; the list column
        // header uses the separate key GEN_UDF_REQ_BY.
        this.lblItemRequestedBy.Text = m_StrResMgr.GetString(-1, "GEN_UDF_REQ_BY1", true);
        this.UdfItemInactive.Text = m_StrResMgr.GetString(-1, "GEN_UDF_SET_HIDDEN", true);
        this.UdfItemDefault.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ITEM_DEFAULT", true);

        //Formula
        this.UdfFormulaFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_MODIFY", true);
        this.UdfFormulaSubmitButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        this.UdfFormulaCancelButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);

        this.lblFormulaReturnType.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FORMULA_RETURNTYPE", true);
        this.lblFormulaName.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_NAME", true);
        this.lblFldMaybeAdded44.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_MAYBE_ADDED", true);
        this.UdfFormulaAddedToCompany.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CO", true);
        this.UdfFormulaAddedToIndividual.Text = m_StrResMgr.GetString(-1, "GEN_UDF_IND", true);
        this.UdfFormulaAddedToContact.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CONTACT", true);
        this.Label7.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ATTRIBUTE", true);

        //Alphanumerics
        this.UdfAlphanumericFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_MODIFY", true);
        this.UdfAlphanumericSubmitButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        this.UdfAlphanumericCancelButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        this.lblFldProp.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_PROP", true);
        this.lblFolderName.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FOLDER_NAME", true);
        this.lblAlphanumericName.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_NAME", true);
        this.lblFldMaybeAdded.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_MAYBE_ADDED", true);
        this.UdfAlphanumericAddedToCompany.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CO", true);
        this.UdfAlphanumericAddedToIndividual.Text = m_StrResMgr.GetString(-1, "GEN_UDF_IND", true);
        this.UdfAlphanumericAddedToContact.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CONTACT", true);
        this.Label1.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ATTRIBUTE", true);
        // The encrypted and hyperlink options appear on both the alphanumeric and formula forms
        // and are set in two places, here and under Formulas; both must stay on the same keys.
        this.UdfAlphanumericEncrypted.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ENCRPT", true);
        this.UdfAlphanumericInactive.Text = m_StrResMgr.GetString(-1, "GEN_UDF_SET_HIDDEN", true);
        this.UdfAlphanumericUrl.Text = m_StrResMgr.GetString(-1, "GEN_UDF_DISPLAY_AS_HYPERLINK", true);
        this.lblAlphanumericMaximumCharacters.Text = m_StrResMgr.GetString(-1, "GEN_UDF_MAX_FLD_LENGTH", true);

        //Formulas
        this.UdfFormulaEncrypted.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ENCRPT", true);
        this.UdfFormulaInactive.Text = m_StrResMgr.GetString(-1, "GEN_UDF_SET_HIDDEN", true);
        this.UdfFormulaUrl.Text = m_StrResMgr.GetString(-1, "GEN_UDF_DISPLAY_AS_HYPERLINK", true);
        this.lblFormulaMaximumCharacters.Text = m_StrResMgr.GetString(-1, "GEN_UDF_MAX_FLD_LENGTH", true);
        this.lblAccessRight.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ACCESS_RIGHT", true);
        this.lblAlphanumericOwner.Text = m_StrResMgr.GetString(-1, "GEN_FULL_ACCESS", true);
        this.lblAlphanumericReadAccess.Text = m_StrResMgr.GetString(-1, "GEN_READ_ACCESS", true);

        this.lblFormulaOwner.Text = m_StrResMgr.GetString(-1, "GEN_FULL_ACCESS", true);
        this.lblFormulaReadAccess.Text = m_StrResMgr.GetString(-1, "GEN_READ_ACCESS", true);
        this.lblCreationDetails1.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CREATION_DETAILS", true);
        this.lblAlphanumericCreator.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CREATOR", true);
        this.lblAlphanumericRequestedBy.Text = m_StrResMgr.GetString(-1, "GEN_UDF_REQ_BY1", true);
        this.lblAlphanumericDescription.Text = m_StrResMgr.GetString(-1, "GEN_UDF_DESCRIPTION", true);
        this.lblFormulaCreator.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CREATOR", true);
        this.lblFormulaRequestedBy.Text = m_StrResMgr.GetString(-1, "GEN_UDF_REQ_BY1", true);
        this.lblFormulaDescription.Text = m_StrResMgr.GetString(-1, "GEN_UDF_DESCRIPTION", true);

        //Numerics
        this.UdfNumericFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_MODIFY", true);
        this.UdfNumericSubmitButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        this.UdfNumericCancelButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        this.lblFldProp1.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_PROP", true);
        this.lblFolderName1.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FOLDER_NAME", true);
        this.lblNumericName.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_NAME", true);
        this.lblFldMaybeAdded1.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_MAYBE_ADDED", true);
        this.UdfNumericAddedToCompany.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CO", true);
        this.UdfNumericAddedToIndividual.Text = m_StrResMgr.GetString(-1, "GEN_UDF_IND", true);
        this.UdfNumericAddedToContact.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CONTACT", true);
        this.lblAttribute.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ATTRIBUTE", true);
        this.UdfNumericInactive.Text = m_StrResMgr.GetString(-1, "GEN_UDF_SET_HIDDEN", true);
        this.UdfNumericCurrency.Text = m_StrResMgr.GetString(-1, "GEN_UDF_NUM_UDF_CURRENCY", true);
        // The formula form reuses the numeric captions for currency and decimal places, so the
        // numeric and formula controls must receive the same keys.
        this.UdfFormulaCurrency.Text = m_StrResMgr.GetString(-1, "GEN_UDF_NUM_UDF_CURRENCY", true);
        this.lblNumericDecimalPlaces.Text = m_StrResMgr.GetString(-1, "GEN_UDF_NUM_UDF_PLACES", true);
        this.lblFormulaDecimalPlaces.Text = m_StrResMgr.GetString(-1, "GEN_UDF_NUM_UDF_PLACES", true);
        this.lblAccessRight1.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ACCESS_RIGHT", true);
        this.lblNumericOwner.Text = m_StrResMgr.GetString(-1, "GEN_FULL_ACCESS", true);
        this.lblNumericReadAccess.Text = m_StrResMgr.GetString(-1, "GEN_READ_ACCESS", true);

        this.lblCreationDetail.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CREATION_DETAILS", true);
        this.lblNumericCreator.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CREATOR", true);
        this.lblNumericRequestedBy.Text = m_StrResMgr.GetString(-1, "GEN_UDF_REQ_BY1", true);
        this.lblNumericDescription.Text = m_StrResMgr.GetString(-1, "GEN_UDF_DESCRIPTION", true);

        //Dates
        this.UdfDateFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_UDF_MODIFY", true);
        this.UdfDateSubmitButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        this.UdfDateCancelButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        this.lblFldProp2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_PROP", true);
        this.lblFolderName2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FOLDER_NAME", true);
        this.lblDateName.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_NAME", true);
        this.lblFldMaybeAdded2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_MAYBE_ADDED", true);
        this.UdfDateAddedToCompany.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CO", true);
        this.UdfDateAddedToIndividual.Text = m_StrResMgr.GetString(-1, "GEN_UDF_IND", true);
        this.UdfDateAddedToContact.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CONTACT", true);
        this.lblAttribute2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ATTRIBUTE", true);
        this.UdfDateInactive.Text = m_StrResMgr.GetString(-1, "GEN_UDF_SET_HIDDEN", true);
        // The hotlist checkbox reads GEN_UDF_INCLUDE_HIDDEN, as does UdfFormulaIncludeInHotlist;
        // both captions follow that one key.
        this.UdfDateIncludeInHotlist.Text = m_StrResMgr.GetString(-1, "GEN_UDF_INCLUDE_HIDDEN", true);
        this.UdfDateAnnuallyRecurringEvent.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ANNUALLY_RECUR", true);
        this.UdfDateRetainYear.Text = m_StrResMgr.GetString(-1, "GEN_UDF_RETAIN_YEAR", true);

        this.lblDateOwner.Text = m_StrResMgr.GetString(-1, "GEN_FULL_ACCESS", true);
        this.lblDateReadAccess.Text = m_StrResMgr.GetString(-1, "GEN_READ_ACCESS", true);
        this.lblCreationDetails2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CREATION_DETAILS", true);
        this.lblDateCreator.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CREATOR", true);
        this.lblDateRequestedBy.Text = m_StrResMgr.GetString(-1, "GEN_UDF_REQ_BY1", true);
        this.lblDateDescription.Text = m_StrResMgr.GetString(-1, "GEN_UDF_DESCRIPTION", true);
        this.lblAccessRight2.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ACCESS_RIGHT", true);

        //Ages
        this.UdfAgeFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_UDF_MODIFY", true);
        this.UdfAgeSubmitButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        this.UdfAgeCancelButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        this.lblFldPropAge.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_PROP", true);
        this.lblFolderNameAge.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FOLDER_NAME", true);
        this.lblAgeName.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_NAME", true);
        this.lblFldMaybeAddedAge.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_MAYBE_ADDED", true);
        this.UdfAgeAddedToCompany.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CO", true);
        this.UdfAgeAddedToIndividual.Text = m_StrResMgr.GetString(-1, "GEN_UDF_IND", true);
        this.UdfAgeAddedToContact.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CONTACT", true);
        this.lblAttributeAge.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ATTRIBUTE", true);
        this.UdfAgeInactive.Text = m_StrResMgr.GetString(-1, "GEN_UDF_SET_HIDDEN", true);
        this.lblAccessRightAge.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ACCESS_RIGHT", true);
        this.lblAgeOwner.Text = m_StrResMgr.GetString(-1, "GEN_FULL_ACCESS", true);
        this.lblAgeReadAccess.Text = m_StrResMgr.GetString(-1, "GEN_READ_ACCESS", true);
        this.lblCreationDetailsAge.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CREATION_DETAILS", true);
        this.lblAgeCreator.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CREATOR", true);
        this.lblAgeRequestedBy.Text = m_StrResMgr.GetString(-1, "GEN_UDF_REQ_BY1", true);
        this.lblAgeDescription.Text = m_StrResMgr.GetString(-1, "GEN_UDF_DESCRIPTION", true);
        this.lblAgeDateField.Text = m_StrResMgr.GetString(-1, "GEN_UDF_DATE_FIELD", true);
        // btnAgeInsertField shares GEN_UDF_FORMULA_INSERT_FIELD with the formula form's
        // btnInsertField.
        btnAgeInsertField.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FORMULA_INSERT_FIELD", true);
        lblUdfAgeCalcmethod.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CALCULATION_METHOD", true);
        lblUdfAgeFormat.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FORMAT", true);

        //Formula
        this.UdfFormulaIncludeInHotlist.Text = m_StrResMgr.GetString(-1, "GEN_UDF_INCLUDE_HIDDEN", true);
        this.UdfFormulaAnnuallyRecurringEvent.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ANNUALLY_RECUR", true);
        this.UdfFormulaRetainYear.Text = m_StrResMgr.GetString(-1, "GEN_UDF_RETAIN_YEAR", true);

        //Tables
        this.UdfTableFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_MODIFY", true);
        this.UdfTableSubmitButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        this.UdfTableCancelButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);

        //YesNos
        this.UdfYesNoFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_MODIFY", true);
        this.UdfYesNoSubmitButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        this.UdfYesNoCancelButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);

        // Tables and Yes/No share this block. The numbered suffixes (3, 4, 5, 44) tell the forms'
        // controls apart and do not follow the section order.
        this.lblFldProp3.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_PROP", true);
        this.lblFldProp5.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_PROP", true);
        this.lblFolderName3.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FOLDER_NAME", true);
        this.lblTableName.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_NAME", true);
        this.lblYesNoName.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_NAME", true);
        this.lblFldMaybeAdded3.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_MAYBE_ADDED", true);
        this.UdfTableAddedToCompany.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CO", true);
        this.UdfTableAddedToIndividual.Text = m_StrResMgr.GetString(-1, "GEN_UDF_IND", true);
        this.UdfTableAddedToContact.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CONTACT", true);
        this.UdfYesNoAddedToCompany.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CO", true);
        this.UdfYesNoAddedToIndividual.Text = m_StrResMgr.GetString(-1, "GEN_UDF_IND", true);
        this.UdfYesNoAddedToContact.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CONTACT", true);
        this.lblAttribute3.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ATTRIBUTE", true);
        this.lblAttribute4.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ATTRIBUTE", true);
        this.UdfYesNoMandatory.Text = m_StrResMgr.GetString(-1, "GEN_UDF_MANDATORY", true);
        // Only table fields get the single-selection caption; Yes/No fields get the mandatory
        // caption instead.
        this.UdfTableSingleSelection.Text = m_StrResMgr.GetString(-1, "GEN_UDF_SINGLE_VAL", true);
        this.UdfTableInactive.Text = m_StrResMgr.GetString(-1, "GEN_UDF_SET_HIDDEN", true);
        this.UdfYesNoInactive.Text = m_StrResMgr.GetString(-1, "GEN_UDF_SET_HIDDEN", true);
        this.lblAccessRight3.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ACCESS_RIGHT", true);
        this.lblAccessRight4.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ACCESS_RIGHT", true);
        this.lblAccessRight44.Text = m_StrResMgr.GetString(-1, "GEN_UDF_ACCESS_RIGHT", true);
        this.lblTableOwner.Text = m_StrResMgr.GetString(-1, "GEN_FULL_ACCESS", true);
        this.lblTableReadAccess.Text = m_StrResMgr.GetString(-1, "GEN_READ_ACCESS", true);
        this.lblYesNoOwner.Text = m_StrResMgr.GetString(-1, "GEN_FULL_ACCESS", true);
        this.lblYesNoReadAccess.Text = m_StrResMgr.GetString(-1, "GEN_READ_ACCESS", true);

        this.lblCreationDetails3.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CREATION_DETAILS", true);
        this.lblCreationDetails4.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CREATION_DETAILS", true);
        this.lblCreationDetails44.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CREATION_DETAILS", true);
        this.lblTableCreator.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CREATOR", true);
        this.lblTableRequestedBy.Text = m_StrResMgr.GetString(-1, "GEN_UDF_REQ_BY1", true);
        this.lblTableDescription.Text = m_StrResMgr.GetString(-1, "GEN_UDF_DESCRIPTION", true);
        this.lblYesNoCreator.Text = m_StrResMgr.GetString(-1, "GEN_UDF_CREATOR", true);
        this.lblYesNoRequestedBy.Text = m_StrResMgr.GetString(-1, "GEN_UDF_REQ_BY1", true);
        this.lblYesNoDescription.Text = m_StrResMgr.GetString(-1, "GEN_UDF_DESCRIPTION", true);

        //Folders
        this.UdfFolderFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_MODIFY", true);
        this.UdfFolderSubmitButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        this.UdfFolderCancelButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        this.lblFolderProp.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FOLDER_PROP", true);
        this.lblParentFolder.Text = m_StrResMgr.GetString(-1, "GEN_UDF_PARENT_FOLDER", true);
        this.lblParentFolder44.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FOLDER_NAME", true);
        this.lblFolderName4.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FOLDER_NAME", true);
        this.lblFolderName5.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FOLDER_NAME", true);
        this.UdfFolderInactive.Text = m_StrResMgr.GetString(-1, "GEN_UDF_SET_HIDDEN", true);

        //MoveTos
        this.UdfMoveToFormLabel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_MODIFY", true);
        this.UdfMoveToSubmitButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        this.UdfMoveToCancelButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        this.lblFldProp4.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_PROP", true);
        this.lblFldProp44.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_PROP", true);
        this.lblMoveToName.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FLD_NAME", true);

        //misc
        this.lblFolder.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FOLDER", true);
        this.lblName.Text = m_StrResMgr.GetString(-1, "GEN_UDF_NAME", true);
        this.lblType.Text = m_StrResMgr.GetString(-1, "GEN_UDF_TYPE", true);
        this.lblReqBy.Text = m_StrResMgr.GetString(-1, "GEN_UDF_REQ_BY", true);
        this.btnInsertField.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FORMULA_INSERT_FIELD", true);
        this.lblFormulaHeader.Text = m_StrResMgr.GetString(-1, "GEN_UDF_FORMULA_HEADER", true);

        // The alphanumeric mandatory-options caption shares GEN_UDF_MANDATORY with the Yes/No
        // mandatory checkbox.
        this.UdfAlphanumericMandatoryOptionsLabel.Text = m_StrResMgr.GetString(-1, "GEN_UDF_MANDATORY", true);
    }
}
}
