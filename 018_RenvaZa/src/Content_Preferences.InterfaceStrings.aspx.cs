/*
 * Fills the preferences page's controls with localized text. Each string is looked up by key
 * through m_StrResMgr.GetString and written to a control's Text, ToolTip, HeaderText, InnerText,
 * Value or ErrorMessage, or kept in a page string field. The sections follow the page's areas:
 * categories, case, opportunity and campaign values, key fields, system fields, email server,
 * system options, auditing, security and OAuth2 clients. A few strings are reshaped on the way:
 * encoded break markers become real breaks, some text is HTML-decoded or escaped for a JavaScript
 * literal, and one message is built with string.Format. Tabs are also removed, so menu texts set
 * by index must come before those removals.
 */
using Valraria.Data.Import;
using Valraria.Portal.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Permissions;
using System.Text;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace RenvaZa {
public partial class Content_Preferences : MaxAdminContentPage
{
    /// <summary>
    /// Each assignment dereferences its control directly. A control that is null throws
    /// NullReferenceException and stops every assignment after it. The method also removes menu
    /// items, so it is not repeatable on one page instance: if mnuSysOptions starts with three
    /// items, a second run fails at mnuSysOptions.Items[2], because only two items remain after the
    /// first run's removal.
    /// </summary>
    void SetInterfaceStrings()
    {
        // The resource text is wrapped in a span whose class is NewItemLink, with encoded angle
        // brackets on each side. For example, a resource value of "Add new value" gives "<span
        // class=NewItemLink>&lt;&lt; Add new value... &gt;&gt;</span>", which a browser shows as
        // "<< Add new value... >>". The result is kept in a field rather than a control, so it
        // only appears where that field is written into the page.
        this.ADD_NEW_VALUE_LINK = "<span class=NewItemLink>&lt;&lt; " + this.m_StrResMgr.GetString(-1, "GEN_TXT_ADD_NEW_VALUE") + "... &gt;&gt;</span>";

        //address book categories
        this.SectionTitle.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_TITLE");
        // The invalid-email message goes into a hidden field's Value. That makes it part of the
        // page's form data instead of visible text, where client-side code on the page can read
        // it.
        this.HiddenInvalidEmail.Value = this.m_StrResMgr.GetString(-1, "MSG_INVALID_EMAIL");
        // The delete area has a selection prompt, a no-selection message and Yes/No confirm
        // buttons. Every string here is the shared generic one, not specific to address book
        // categories.
        this.DeleteAbCategoryButton.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_SEL_ITEMS");
        this.DeleteAbNoItemSelected.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_NO_ITEM_SEL");
        this.DeleteAbCategoryYesButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_YES");
        this.DeleteAbCategoryNoButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_NO");
        // Controls ending in 2 repeat the set above with exactly the same keys. Changing the
        // wording of one copy without the other leaves the two delete areas showing different
        // text.
        this.DeleteAbCategoryButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_SEL_ITEMS");
        this.DeleteAbNoItemSelected2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_NO_ITEM_SEL");
        this.DeleteAbCategoryYesButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_YES");
        this.DeleteAbCategoryNoButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_NO");
        this.ABCategoryFormLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_MODIFY");
        this.ABCategorySubmitButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_SAVE");
        this.ABCategoryCancelButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
        // Label3, Label4 and Label5 are the item, creator and requested-by captions of the
        // category form. The case, opportunity and system field forms below use the same three
        // keys for their own captions.
        this.Label3.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_ITEM");
        // AbCategoryRequired also gets an ErrorMessage further down in this method. Text is what
        // the validator itself shows next to the field, and ErrorMessage is what a
        // ValidationSummary lists, so the two can differ.
        this.AbCategoryRequired.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_REQUIRE");
        this.Label4.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_CREATOR");
        this.Label5.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_REQ_BY");
        this.ABCategoryHidden.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_SET_TO_HIDDEN");
        // HeaderText is printed above the list of validation errors when saving the category form
        // fails. The case, case options and opportunity forms use the same key for their
        // summaries.
        this.AbFormValidator.HeaderText = this.m_StrResMgr.GetString(-1, "GEN_PREF_ERROR_WHEN_SAVING");

        //case status
        this.Label16.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_FLD_WITH_CUSTOMIZABLE_VAL");
        this.DeleteCSFieldButton.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_SEL_ITEMS");
        this.DeleteCSNoItemSelected.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_NO_ITEM_SEL");
        // The resource text stores its line breaks as the encoded string "&lt;br/&gt;". Label.Text
        // is written out without encoding, so turning it back into a real "<br />" makes the label
        // break the line instead of showing the tag as text. The same replacement is used for
        // every warning and confirm message below that has the marker.
        this.Label10.Text = this.m_StrResMgr.GetString(-1, "MSG_PREF_UDF_DEL_CONFIRM").Replace("&lt;br/&gt;", "<br />");
        this.DeleteCSFieldYesButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_YES");
        this.DeleteCSFieldNoButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_NO");
        this.DeleteCSFieldButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_SEL_ITEMS");
        this.DeleteCSNoItemSelected2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_NO_ITEM_SEL");
        // This is the second confirm label for the case field delete. It takes the same message
        // and the same break-marker replacement as Label10 above it.
        this.Label102.Text = this.m_StrResMgr.GetString(-1, "MSG_PREF_UDF_DEL_CONFIRM").Replace("&lt;br/&gt;", "<br />");
        // A chained assignment evaluates once and stores the same string in both controls. Here
        // the system-options view message buttons share the Yes and No texts of the second case
        // field delete area.
        this.btnSysOpViewMsgYes.Text = this.DeleteCSFieldYesButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_YES");
        this.btnSysOpViewMsgNo.Text = this.DeleteCSFieldNoButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_NO");
        this.CSFieldFormLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_MODIFY") + " ";
        this.SubmitCSFieldButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_SAVE");
        this.CancelCSFieldButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
        this.Label13.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_ITEM");
        this.Label14.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_CREATOR");
        this.Label15.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_REQ_BY");
        this.CSFormValidator.HeaderText = this.m_StrResMgr.GetString(-1, "GEN_PREF_ERROR_WHEN_SAVING");

        // This starts the case options view: a title, a modify button, save and cancel, and
        // captions for the default response time, default status and actions.
        this.lblViewOptions.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_VIEW_OPTIONS");
        this.EditCSOptionsButton.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_MODIFY_OPTION");
        this.SubmitCSOptionsButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_SAVE");
        this.CancelCSOptionsButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
        this.Label11_1.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEFAULT_VAL");
        this.CaseResponseTimeLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEFAULT_CASE_RESPONSE_TIME");
        this.CaseStatusLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEFAULT_CASE_STATUS");
        this.Label11.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_ACTION");
        // The case options form has its own validation summary, with the same error header as the
        // other forms on the page.
        this.CaseOptionsValidationSummary.HeaderText = this.m_StrResMgr.GetString(-1, "GEN_PREF_ERROR_WHEN_SAVING");

        //case monitoring
        this.lblSelUserForCaseMonitor.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_SEL_USER_CASE_MONITOR");
        // The edit-mode button uses the same key as the title label lblSelUserForCaseMonitor, so
        // the button and the heading show the same words.
        this.SwitchToEditModeButton.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_SEL_USER_CASE_MONITOR");
        this.MonitoringSaveButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_SAVE");
        this.MonitoringCancelButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
        // The Yes/No pair confirms a change to the monitoring candidates. It uses the generic yes
        // and no strings, as the delete confirmations do.
        this.MonitoringCandidateYesButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_YES");
        this.MonitoringCandidateNoButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_NO");
        this.Label1.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_AVAILABLE_USER");
        this.lblSelUser.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_SELECTED_USER");
        // The second group of monitoring buttons repeats the first one's keys, so both places on
        // the page read the same.
        this.SwitchToEditModeButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_SEL_USER_CASE_MONITOR");
        this.MonitoringSaveButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_SAVE");
        this.MonitoringCancelButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");

        //opportunity status
        this.lblFldWithCustomizableVal.Text = this.lblCampFldWithCustomizableVal.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_FLD_WITH_CUSTOMIZABLE_VAL");
        this.DeleteOppCategoryButton.Text = this.DeleteCampCategoryButton.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_SEL_ITEMS");
        this.DeleteOppNoItemSelected.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_NO_ITEM_SEL");
        // The campaign's two no-selection messages are set together, while the opportunity's two
        // are set on separate lines with the same key.
        this.DeleteCampNoItemSelected.Text = this.DeleteCampNoItemSelected2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_NO_ITEM_SEL");
        // The campaign warning goes through the same break-marker replacement as the case delete
        // confirmation. Both campaign warning labels get the converted string.
        this.DeleteCampCategoryWarningLabel.Text = this.DeleteCampCategoryWarningLabel2.Text = this.m_StrResMgr.GetString(-1, "MSG_PREF_CAMP_REASON_MAY_NOT_DEL").Replace("&lt;br/&gt;", "<br />");

        // Menu items are reached by position. If CampaignSelectMenu has fewer than two items, the
        // indexer throws ArgumentOutOfRangeException and the rest of the method does not run.
        this.CampaignSelectMenu.Items[0].Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_TAB_FLD");
        this.CampaignSelectMenu.Items[1].Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_TAB_MONITOR");
        this.btnCampMonitoringModify.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_MODIFY");
        this.btnCampMonitoringSave.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_SAVE");
        this.btnCampMonitoringCancel.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
        this.lblCampaignMonitoringSettings.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_CAMP_MONITORING_SETTINGS");

        // The opportunity and campaign Yes buttons share one string. The opportunity No button
        // gets its text on its own line.
        this.DeleteOppCategoryYesButton.Text = this.DeleteCampCategoryYesButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_YES");
        this.DeleteOppCategoryNoButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_NO");
        this.DeleteOppCategoryButton2.Text = this.DeleteCampCategoryButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_SEL_ITEMS");
        this.DeleteOppNoItemSelected2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_NO_ITEM_SEL");
        this.DeleteOppCategoryYesButton2.Text = this.DeleteCampCategoryYesButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_YES");
        this.DeleteOppCategoryNoButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_NO");
        this.OppCategoryFormLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_MODIFY");
        this.OppCategorySubmitButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_SAVE");
        this.OppCategoryCancelButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
        this.OppCategoryValueLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_ITEM");
        this.Label2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_CREATOR");
        this.Label6.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_REQ_BY");
        // lblCampStatusTitle and Label7 both show the GEN_PREF_TYPE text.
        this.lblCampStatusTitle.Text = this.Label7.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_TYPE");
        this.Label8.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_PROBABILITY_CLOSE");
        this.Label9.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_TARGET_AGE");
        // The two extension labels sit beside the probability-to-close and target-age inputs whose
        // captions are Label8 and Label9.
        this.StageProbabilityCloseExtention.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_PROBABILITY_CLOSE_EXTENTION");
        this.StageTargetAgeExtention.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_TARGET_AGE_EXTENTION");
        this.OppFormValidator.HeaderText = this.m_StrResMgr.GetString(-1, "GEN_PREF_ERROR_WHEN_SAVING");

        //key fields
        this.keyFieldsMenu.Items[0].Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_TAB_DETAILS");
        this.KeyFieldsAddButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_ADD1");
        this.KeyFieldsDeleteButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_DEL");
        this.KeyFieldsDeleteConfirmButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_YES");
        this.KeyFieldsDeleteCancelButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_NO");

        // The second group of key field buttons repeats the first group's add, delete and confirm
        // keys.
        this.KeyFieldsAddButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_ADD1");
        this.KeyFieldsDeleteButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_DEL");
        this.KeyFieldsDeleteConfirmButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_YES");
        this.KeyFieldsDeleteCancelButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_NO");

        this.KeyFieldsSaveButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_SAVE");
        this.KeyFieldsCancelButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
        this.ListNameLable.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_LIST_NAME");

        this.lblShowKeyFieldsFor.Text = this.m_StrResMgr.GetString(-1, "GEN_KEYFIELD_SHOWKFFOR");
        this.btnAddField.Text = this.m_StrResMgr.GetString(-1, "GEN_UDF_ADD_FLD");
        this.btnAddSpliter.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_ADDSEPARATOR");
        this.btnAddGroupTitle.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_ADDGROUPTITLE");
        this.btnDeleteItem.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_DEL");
        // The move buttons get ToolTip rather than Text. ASP.NET renders ToolTip as the title
        // attribute, so these words appear only when the pointer hovers over the button.
        this.btnMoveUp.ToolTip = this.m_StrResMgr.GetString(-1, "GEN_UDF_MOVEUP");
        this.btnMoveDown.ToolTip = this.m_StrResMgr.GetString(-1, "GEN_UDF_MOVEDOWN");
        this.btnMoveLeft.ToolTip = this.m_StrResMgr.GetString(-1, "GEN_BTN_MOVELEFT");
        this.btnMoveRight.ToolTip = this.m_StrResMgr.GetString(-1, "GEN_BTN_MOVERIGHT");
        // This closes the key fields area. The system field labels follow.
        this.btnCloseKeyFields.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CLOSE");

        //System fields
        this.DescriptionLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DESCRIPTION");
        this.CreatorLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_CREATOR");
        // OwnerLabel shows the full-access text, the same key used for SystemFieldFullAccessLabel
        // further down.
        this.OwnerLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_FULL_ACCESS");
        this.ReadAccessLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_READ_ACCESS");
        this.RequestedByLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_REQ_BY");
        this.Label12.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_SYS_FLD1");
        this.DeleteSysFieldButton.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_SEL_ITEMS");
        this.DeleteSysFieldNoItemSelected.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_NO_ITEM_SEL");
        this.DeleteSysFieldYesButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_YES");
        this.DeleteSysFieldNoButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_NO");
        // This is the second system field delete area, with the same keys as the first.
        this.DeleteSysFieldButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_SEL_ITEMS");
        this.DeleteSysFieldNoItemSelected2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_NO_ITEM_SEL");
        this.DeleteSysFieldYesButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_YES");
        this.DeleteSysFieldNoButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_NO");
        this.SystemFieldFormLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_MODIFY");
        this.SystemFieldSubmitButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_SAVE");
        this.SystemFieldCancelButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
        this.SystemFieldValueLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_ITEM");
        this.SystemFieldCreatorLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_CREATOR");
        this.SystemFieldRequestedByLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_REQ_BY");
        this.SystemFieldHidden.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_SET_TO_HIDDEN");
        this.SystemFieldFullAccessLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_FULL_ACCESS");
        // These three labels take email-type keys for category, description and default.
        this.SystemFieldCategoryByLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAILTYPE_CATEGORY");
        this.SystemFieldDescriptionLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAILTYPE_DESCRIPTION");
        this.SystemFieldDefaultEmailTypeLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAILTYPE_DEFAULT_LABEL");

        //delivery location
        this.Label17.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_LOCATION_RESOURCE");
        // The delivery location delete area repeats the pattern used by the other sections: a
        // prompt, a no-selection message, Yes/No, and a second copy.
        this.DeleteLocResButton.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_SEL_ITEMS");
        this.DeleteLocResNoItemSelected.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_NO_ITEM_SEL");
        this.DeleteLocResYesButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_YES");
        this.DeleteLocResNoButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_NO");
        this.DeleteLocResButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_SEL_ITEMS");
        this.DeleteLocResNoItemSelected2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_NO_ITEM_SEL");
        // "<br />" is appended rather than taken from the resource. Label.Text is written without
        // encoding, so the confirm text is always followed by a line break inside the label,
        // whatever the translation holds.
        this.DeleteLocResConfirmLabel2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_ITEM_CONFIRM") + "<br />";
        this.DeleteLocResYesButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_YES");
        this.DeleteLocResNoButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_NO");
        this.ItemLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_MODIFY");
        this.SubmitLocationButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_SAVE");
        this.CancelLocationButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
        // The three confirm labels after this one get the same appended break, so the location and
        // system field confirmations all look alike.
        this.DeleteLocResConfirmLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_ITEM_CONFIRM") + "<br />";
        this.DeleteSysFieldConfirmLabel2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_ITEM_CONFIRM") + "<br />";
        this.DeleteSysFieldConfirmLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DEL_ITEM_CONFIRM") + "<br />";
        // These opportunity warnings hold break markers, so they get the replacement. The confirm
        // labels set next do not.
        this.DeleteOppCategoryWarningLabel2.Text = this.m_StrResMgr.GetString(-1, "MSG_PREF_REASON_MAY_NOT_DEL").Replace("&lt;br/&gt;", "<br />");
        this.DeleteOppCategorySystemStageWarningLabel2.Text = this.m_StrResMgr.GetString(-1, "MSG_PREF_STAGE_MAY_NOT_DEL").Replace("&lt;br/&gt;", "<br />");
        // No replacement is done here. If this resource held the break marker, the browser would
        // show it as the literal text <br/> instead of breaking the line.
        this.DeleteOppCategoryConfirmLabel2.Text = this.m_StrResMgr.GetString(-1, "MSG_PREF_DEL_STAGE_RATING_REASON_CONFIRM");
        this.DeleteOppCategoryConfirmLabel.Text = this.m_StrResMgr.GetString(-1, "MSG_PREF_DEL_STAGE_RATING_REASON_CONFIRM");

        // Item 1 of OppSelectMenu is the monitoring tab named here. It is removed again at the end
        // of the method when Editions.IsTeamEdtion() is true, so its text has to be set before
        // that removal.
        this.OppSelectMenu.Items[0].Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_TAB_FLD");
        this.OppSelectMenu.Items[1].Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_TAB_MONITOR");

        //opp monitoring
        this.lblSelUserForOppMonitor.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_SEL_USER_OPP_MONITOR");
        this.OppSwitchToEditModeButton.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_SEL_USER_OPP_MONITOR");
        this.OppMonitoringSaveButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_SAVE");
        this.OppMonitoringCancelButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
        this.OppSelectAllMonitButton.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_SEL_ALL");
        this.OppDeselectAllMonitButton.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DESEL_ALL");
        this.OppMonitoringCandidateYesButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_YES");
        this.OppMonitoringCandidateNoButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_NO");
        this.Label21.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_AVAILABLE_USER");
        this.lblOppSelUser.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_SELECTED_USER");
        this.OppSwitchToEditModeButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_SEL_USER_OPP_MONITOR");
        this.OppMonitoringSaveButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_SAVE");
        this.OppMonitoringCancelButton2.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");

        // Both campaign confirm labels share one message and do not get the break-marker
        // replacement.
        this.DeleteCampCategoryConfirmLabel.Text = this.DeleteCampCategoryConfirmLabel2.Text = this.m_StrResMgr.GetString(-1, "MSG_PREF_DEL_CAMPAIGN_ITEM_CONFIRM");
        this.DeleteOppCategorySystemStageWarningLabel.Text = this.m_StrResMgr.GetString(-1, "MSG_PREF_STAGE_MAY_NOT_DEL").Replace("&lt;br/&gt;", "<br />");
        this.DeleteOppCategoryWarningLabel.Text = this.m_StrResMgr.GetString(-1, "MSG_PREF_REASON_MAY_NOT_DEL").Replace("&lt;br/&gt;", "<br />");
        this.SelectAllMonitButton.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_SEL_ALL");
        // lblCategory is set through InnerText, which HTML-encodes the text when the page renders.
        // Markup in this resource would therefore appear as visible characters.
        this.lblCategory.InnerText = this.m_StrResMgr.GetString(-1, "GEN_PREF_CATEOGRIES");
        this.Label18.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_SECURITY");
        this.lblAssociatedCategoryItems.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_ASSO_ITEM");
        // CSSelectMenu is reached by positions 0 through 3. If the menu has fewer than four items,
        // one of these assignments throws.
        this.CSSelectMenu.Items[0].Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_TAB_FLD");

        this.CSSelectMenu.Items[1].Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_TAB_OPTION");
        this.CSSelectMenu.Items[2].Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_TAB_MONITOR");
        this.CSSelectMenu.Items[3].Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_TAB_NOTIFICATION");
        // Each entry of CaseActionsOptionsList and CSFieldStatusAvailability is labelled by
        // position. Adding or reordering entries means changing these indexes to match.
        this.CaseActionsOptionsList.Items[0].Text = this.m_StrResMgr.GetString(-1, "MSG_PREF_NOT_ALLOW_STATUS_CHANGE");
        this.CaseActionsOptionsList.Items[1].Text = this.m_StrResMgr.GetString(-1, "MSG_PREF_NOT_ALLOW_ASSIGN_CHANGE");

        this.CSFieldStatusAvailability.Items[0].Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_AVAIL_ASSIGN");
        this.CSFieldStatusAvailability.Items[1].Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_AVAIL_ESCALATE");
        this.CSFieldStatusAvailability.Items[2].Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_AVAIL_RESOLVE");
        this.DeselectAllMonitButton.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_DESEL_ALL");
        // Only columns 2 and 3 of KeyFieldsGridView get headers here. The other columns keep
        // whatever header they already have.
        this.KeyFieldsGridView.Columns[2].HeaderText = this.m_StrResMgr.GetString(-1, "GEN_UDF_NAME");
        this.KeyFieldsGridView.Columns[3].HeaderText = this.m_StrResMgr.GetString(-1, "GEN_UDF_REQ_BY");

        this.lblAvailKeyFldLst.InnerText = this.m_StrResMgr.GetString(-1, "GEN_PREF_AVAIL_KEY_FLD");
        this.EmailFormHeaderLabel.Text = "&nbsp";
        // The email server view uses the same modify-option key as the case options view.
        this.ModifyEmailServerButton.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_MODIFY_OPTION");
        this.SubmitEmailServerButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_SAVE");
        this.CancelEmailServerButton.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
        this.IMAPHeader2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_IMAP_HEADER");
        this.SMTPHeader2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_SMTP_HEADER");
        // The IMAP and SMTP server labels, and the later port labels, each have their own key.
        this.IMAPServerLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_IMAP_SERVER");
        this.SMTPServerLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_SMTP_SERVER");
        this.AuthenticationRequiredLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUTHENTICATION_REQUIRED");
        this.ImapSmtpCredentialsTheSameLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_IMAPSMTPCREDENTIALSTHESAME");
        this.ValidateRecipientAddressesLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_VALIDATEADDRESSESBEFORESENDING");
        this.IMAPEncryptionPromptLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_IMAP_ENCRYPTION");
        this.SMTPEncryptionPromptLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_IMAP_ENCRYPTION");
        // This match-error text also goes into interfaceStringMatchRequired below, so the visible
        // label and that field carry the same message.
        this.AuServConfirmPasswordMatchLbl.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_PSWD_MATCH_ERROR");
        // Labels ending in 2 belong to the second copy of the server form, and they share the keys
        // of the first.
        this.AuServServerLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_SMTP_SERVER");
        this.AuServServiceLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_SERVICE_COMPUTER");
        this.AuServServerLabel2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_SMTP_SERVER");
        this.AuServServerPortLabel2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_SMTP_SERVER_PORT");
        this.AuServRequiresAuthenticationLabel2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_SMTP_REQUIRES_AUTH");
        this.AuServAccountNameLabel2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_ACCOUNT_NAME");
        this.AuServPasswordLabel2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_PASSWORD");
        this.AuServConfirmPasswordLabel2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_CONFIRM_PASSWORD");
        this.AuServTlsLabel2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_TLS");
        this.AuServFromLabel2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_FROM");
        this.AuServFooterLabel2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_FOOTER");
        this.TestSMTPConnection.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_TEST_SMTP_HEADER");

        this.TestEmailSend.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_TEST_EMAIL");
        this.TestEmailFromLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_TEST_EMAIL_FROM");
        this.TestEmailToLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_TEST_EMAIL_TO");
        // TestWarningMessage is set through InnerText, so the message is HTML-encoded on output.
        this.TestWarningMessage.InnerText = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_RETYPE_MESSAGE");
        this.SysCopyBCCTo.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_SEND_COPY_EMAIL_SYS_BCC");
        this.SysCopyBCCTo2.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_SEND_COPY_EMAIL_SYS_BCC");
        // The run-test text is both on the button and in interfaceStringBtnRunTest, next to the
        // in-progress text in interfaceStringBtnInprogress. These fields hold the raw resource
        // text, without the decoding and escaping applied to interfaceStringSMTPSuccess below.
        this.btnTestSMTPConnection.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_RUN_TEST");
        this.interfaceStringBtnRunTest = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_RUN_TEST");
        this.interfaceStringBtnInprogress = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_RUN_IN_PROGRESS");
        this.interfaceStringRequiredField = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_REQUIRED_FIELD");
        this.interfaceStringMatchRequired = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_PSWD_MATCH_ERROR");

        // smtpSuccess is only a local holder for the raw text before the two encoding steps.
        string smtpSuccess = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_TEST_COMPLETED");
        // The resource text is HTML-decoded into plain characters and then escaped for use inside
        // a JavaScript string literal. Doing only one of the two would either show entities like
        // &amp; in the script message, or break the script on a quote or backslash.
        this.interfaceStringSMTPSuccess = System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlDecode(smtpSuccess));

        // ServerPortLabel and IMAPServerPortLabel use separate keys, one plain and one for IMAP.
        this.ServerPortLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_SERVER_PORT");
        this.IMAPServerPortLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_SERVER_PORT_IMAP");

        // The folder labels name the IMAP sent-items and deleted-items folders.
        this.IMAPServerSentItemsFolderLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_SERVER_SENT_ITEMS_FOLDER");
        this.IMAPServerDeletedItemsFolderLabel.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_SERVER_DELETED_ITEMS_FOLDER");

        // This starts the system options area. It has a general title, an SSRS subheader and two
        // button sets.
        this.lblSystemOptionsTitle.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_USERGROUPOPTIONS");
        this.lblSysOpt_SSRSTitle.Text = this.m_StrResMgr.GetString(-1, "FLD_PREF_SYSOP_SUBHEADER_SSRS");

        // Each chained line gives the options buttons and the SSRS buttons the same text.
        this.btnSysOpModify.Text = this.btnSysOpSsrsModify.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_MODIFY_OPTION");
        this.btnSysOpSave.Text = this.btnSysOpSsrsSave.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_SAVE");
        this.btnSysOpCancel.Text = this.btnSysOpSsrsCancel.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");

        //audit
        this.AuditingFormLabelEdit.Text = this.btnAuditngModify.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_BTN_EDIT");
        this.btnAuditingSave.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_SAVE");
        this.btnAuditingCancel.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
        // Each audit label pairs a view control with its Edit twin. The chain gives both the same
        // string, so the two modes cannot drift apart.
        this.lblAuditAuditSettings.InnerText = this.lblAuditAuditSettingsEdit.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_AUDIT_SETTINGS", false);
        this.lblAuditAuditSettingsDesc.InnerText = this.lblAuditAuditSettingsDescEdit.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_AUDIT_SETTINGS_DESC", false);
        // InnerText HTML-encodes its value when the page renders. Decoding the resource text first
        // keeps entities already in it from being encoded twice, so "&amp;" shows as "&" and not
        // as "&amp;amp;". The same holds for the opportunity and case labels below.
        this.lblAuditAddressBook.InnerText = this.lblAuditAddressBookEdit.InnerText = HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_ADDRESS_BOOK", true));
        // The fields, notes and documents keys are reused for the address book, opportunity and
        // case groups below. One resource change updates all three groups at once.
        this.lblAuditFields.InnerText = this.lblAuditFieldsEdit.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_FIELDS", true);
        this.lblAuditNotes.InnerText = this.lblAuditNotesEdit.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_NOTES", true);
        this.lblAuditDocuments.InnerText = this.lblAuditDocumentsEdit.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_DOCUMENTS", true);
        this.lblAuditOpportunity.InnerText = this.lblAuditOpportunityEdit.InnerText = HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_OPPORTUNITIES", true));
        this.lblAuditOPPFields.InnerText = this.lblAuditOPPFieldsEdit.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_FIELDS", true);
        this.lblAuditOPPNotes.InnerText = this.lblAuditOPPNotesEdit.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_NOTES", true);
        this.lblAuditOPPDocuments.InnerText = this.lblAuditOPPDocumentsEdit.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_DOCUMENTS", true);
        this.lblAuditCSCase.InnerText = this.lblAuditCSCaseEdit.InnerText = HttpUtility.HtmlDecode(m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_CS_CASE", true));
        this.lblAuditCSFields.InnerText = this.lblAuditCSFieldsEdit.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_FIELDS", true);
        this.lblAuditCSNotes.InnerText = this.lblAuditCSNotesEdit.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_NOTES", true);
        this.lblAuditCSDocuments.InnerText = this.lblAuditCSDocumentsEdit.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_DOCUMENTS", true);
        // Only the view side has the manage-log, size, delete, and report controls. None of these
        // have an Edit twin.
        this.lblAuditManageAuditLog.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_MANAGE_AUDIT_LOG", false);
        this.lblAuditManageAuditLogDesc.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_MANAGE_AUDIT_LOG_DESC", false);
        this.lblAuditSizeOfFile.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_SIZE_OF_LOG", true);
        this.lblAuditDeleteOlder.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_DELETE_LOGS_OLDER", true);
        this.btnAuditDelete.Text = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_BTN_DELETE", true);
        this.lblAuditViewReport.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_VIEW_REPORT", false);
        this.lblAuditViewReportDesc.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_VIEW_REPORT_DESC", true);
        this.lblAuditReportFor.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_REPORT_FOR", true);
        this.lblAuditDateRange.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_DATE_RANGE", true);
        this.lblAuditDateFrom.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_FROM", true);
        this.lblAuditDateTo.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_TO", true);
        this.lblAuditReportUser.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_USER", true);
        this.btnAuditViewReport.Text = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_BTN_VIEW_REPORT", true);
        // The Yes/No buttons confirm deletion of audit log entries. Their prompt is set on
        // AuditingFormLabelConfirmDelete.
        this.btnAuditingDeleteLogYes.Text = m_StrResMgr.GetString(-1, "GEN_BTN_YES");
        this.btnAuditingDeleteLogNo.Text = m_StrResMgr.GetString(-1, "GEN_BTN_NO");
        this.AuditingFormLabelConfirmDelete.Text = m_StrResMgr.GetString(-1, "GEN_PREF_AUDIT_DELETE_CONFIRMATION", true);
        // The current culture name is first HTML-encoded and then escaped for a JavaScript string
        // literal. A name such as "en-US" has no characters either encoder changes, so it passes
        // through unchanged.
        this.interfaceStringCurrentCultureInfo = HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(System.Globalization.CultureInfo.CurrentCulture.Name));

        //security
        this.SecurityFormLabel.Text = this.btnSecurityModify.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_SECURITY_BTN_EDIT");
        this.btnSecuritySave.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_SAVE");
        this.btnSecurityCancel.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");

        this.lblAcctLockoutTitle.Text = this.m_StrResMgr.GetString(-1, "GEN_ACCOUNT_LOCKOUT");
        // ": " is appended in code, so every translation of these labels ends with a colon and a
        // space.
        this.lblNumAttempt.Text = this.m_StrResMgr.GetString(-1, "GEB_LBL_NUMER_ATTEMPT") + ": ";
        this.lblLockoutDuration.Text = this.m_StrResMgr.GetString(-1, "GEN_LBL_LOCKOUT_DURATION") + ": ";
        // lblMinutes takes its unit word from the calendar interval key.
        this.lblMinutes.Text = this.m_StrResMgr.GetString(-1, "FLD_PREF_CAL_DEFAULT_INTERVAL_UNIT");
        this.lblLockedUsers.Text = this.m_StrResMgr.GetString(-1, "GEN_LBL_LOCK_USER_ACCTS") + ": ";
        this.lblNoUserLocked.Text = this.m_StrResMgr.GetString(-1, "GEN_LBL_NO_LOCKED_OUT");

        // These lines and the complexity labels below read through StrResMgr, not the m_StrResMgr
        // field used in the rest of the method.
        this.lblMobileAccess.Text = StrResMgr.GetString(-1, "GEN_TXT_MOBILE_ACCESS");
        this.lblMobileAutoLogin.Text = StrResMgr.GetString(-1, "GEN_TXT_MOBILE_HIDE_AUTO_LOGIN");

        this.lblComplexity.Text = StrResMgr.GetString(-1, "GEN_PREF_SECURITY_PASSWORD_COMPLEXITY");
        this.lblComplexityLength.Text = StrResMgr.GetString(-1, "GEN_PREF_SECURITY_LBL_MIN_LENGTH");
        this.lblComplexityTypesExplanation.Text = StrResMgr.GetString(-1, "GEN_PREF_SECURITY_PASSWORD_CHARACTER_TYPES");
        this.lblComplexityTypes.Text = StrResMgr.GetString(-1, "GEN_PREF_SECURITY_LBL_MIN_CHARACTER_TYPES");

        // This is the title of the case notification view.
        this.lblCsNotiHeaderText.Text = m_StrResMgr.GetString(-1, "FLD_PREF_CS_NOTI_VIEW_TITLE");

        // The template and list save and cancel buttons of the case notification area are set in
        // pairs.
        this.imbCsNotiAddTempSave.Text = this.imbCsNotiListSave.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE");
        this.imbCsNotiAddTempCancel.Text = this.imbCsNotiListCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
        this.imbCsNotiModify.Text = m_StrResMgr.GetString(-1, "GEN_BTN_MODIFY");

        // All three system option tabs get text here while item 2 still exists. The removal
        // further down shifts later items down by one position.
        this.mnuSysOptions.Items[0].Text = m_StrResMgr.GetString(-1, "FLD_PREF_SYSOP_TAB_OPTION_LABEL");
        this.mnuSysOptions.Items[1].Text = m_StrResMgr.GetString(-1, "FLD_PREF_SYSOP_TAB_SSRS_LABEL");
        this.mnuSysOptions.Items[2].Text = m_StrResMgr.GetString(-1, "FLD_PREF_SYSOP_TAB_OAUTH2_LABEL");

        // ErrorMessage is what a ValidationSummary lists for these required-field validators.
        // Every form on the page uses the same item-name-required message.
        this.AbCategoryRequired.ErrorMessage = m_StrResMgr.GetString(-1, "GEN_ITEM_NAME_REQUIRED_FIELD");
        this.CSFieldRequired.ErrorMessage = m_StrResMgr.GetString(-1, "GEN_ITEM_NAME_REQUIRED_FIELD");
        this.OppCategoryRequired.ErrorMessage = m_StrResMgr.GetString(-1, "GEN_ITEM_NAME_REQUIRED_FIELD");

        this.CampCategoryRequired.ErrorMessage = m_StrResMgr.GetString(-1, "GEN_ITEM_NAME_REQUIRED_FIELD");
        this.SystemFieldValueRequired.ErrorMessage = m_StrResMgr.GetString(-1, "GEN_ITEM_NAME_REQUIRED_FIELD");

        // These strings go into page fields, not controls. They are kept as the raw resource text.
        this.strViewChangeField = m_StrResMgr.GetString(-1, "GEN_KEYFIELD_VIEW_CHANGE");
        this.strDescription = m_StrResMgr.GetString(-1, "GEN_UDF_DESCRIPTION");
        this.strEnterGroupTitle = m_StrResMgr.GetString(-1, "GEN_ENTER_GROUP_TITLE");
        this.msgEmptyGrpTitle = m_StrResMgr.GetString(-1, "MSG_KEYFIELD_GROUP_TITLE_EMPTY");
        // MSG_PREF_NAME_REQUIRED is used as a format string with the list word as its only
        // argument. For example, "{0} name is required." with "List" gives "List name is
        // required.". A format text with a placeholder other than {0}, or with an unpaired brace,
        // makes string.Format throw FormatException.
        this.interfaceStringListName = string.Format(
            m_StrResMgr.GetString(-1, "MSG_PREF_NAME_REQUIRED"),
            m_StrResMgr.GetString(-1, "GEN_TXT_LIST"));
        // FindControl returns null when no child with that ID exists, and the as cast gives null
        // when it is not a Label. The check below lets the method go on in both cases.
        Label lbl = this.KeyFieldFormLoadingProgress.FindControl("LoadingWaiting") as Label;

        if (lbl != null)
            lbl.Text = m_StrResMgr.GetString(-1, "GEN_LOADING_WAIT");

        // Both key field delete confirmations show the same text.
        this.DeleteKeyfields1.Text = m_StrResMgr.GetString(-1, "GEN_PREF_DEL_KEYFIELDS_CONFIRM");
        this.DeleteKeyfields2.Text = m_StrResMgr.GetString(-1, "GEN_PREF_DEL_KEYFIELDS_CONFIRM");

        // This is the OAuth2 clients tab: a title, add and delete buttons, a delete prompt with
        // No/Yes, and save and cancel.
        this.lblSysOpt_OAuth2Title.Text = m_StrResMgr.GetString(-1, "FLD_PREF_OAUTH2_ALLOWED_CLIENTS");
        this.btnSysOpOauth2Add.Text = m_StrResMgr.GetString(-1, "GEN_BTN_ADD1");
        this.btnSysOpOauth2Delete.Text = m_StrResMgr.GetString(-1, "GEN_BTN_DEL");
        this.lblSysOpOauth2DelMsg.Text = m_StrResMgr.GetString(-1, "FLD_PREF_OAUTH2_DELETE_PROMPT");
        this.btnSysOpOauth2DelMsgNo.Text = m_StrResMgr.GetString(-1, "GEN_BTN_NO");
        this.btnSysOpOauth2DelMsgYes.Text = m_StrResMgr.GetString(-1, "GEN_BTN_YES");
        this.btnSysOpOauth2Save.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE");
        this.btnSysOpOauth2Cancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");

        this.lblSysOpOAuthEdit_OAuth2Client.Text = m_StrResMgr.GetString(-1, "FLD_PREF_OAUTH2_CLIENT");
        // ":" is appended to each OAuth2 edit field caption in code, without a trailing space.
        this.lblSysOpOAuthEdit_Name.Text = m_StrResMgr.GetString(-1, "FLD_PREF_OAUTH2_NAME") + ":";
        this.lblSysOpOAuthEdit_ClientId.Text = m_StrResMgr.GetString(-1, "FLD_PREF_OAUTH2_CLIENT_ID") + ":";
        this.lblSysOpOAuthEdit_ClientSecret.Text = m_StrResMgr.GetString(-1, "FLD_PREF_OAUTH2_CLIENT_SECRET") + ":";
        this.lblSysOpOAuthEdit_RedirectURI.Text = m_StrResMgr.GetString(-1, "FLD_PREF_OAUTH2_REDIRECT_URI") + ":";
        // The reset-secret button takes its own key. It gets no appended colon.
        this.btnSysOpOAuthEdit_ResetSecret.Text = m_StrResMgr.GetString(-1, "FLD_PREF_OAUTH2_RESET_SECRET");

        // This removes the item whose text came from FLD_PREF_SYSOP_TAB_SSRS_LABEL. The OAuth2
        // item then moves from index 2 to index 1, so any later index-based access to
        // mnuSysOptions sees the shifted position.
        this.mnuSysOptions.Items.Remove(this.mnuSysOptions.Items[1]);

        // The two header labels and the two override checkboxes are set in pairs, one for each
        // copy of the server form.
        this.AuServHeader.Text = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_HEADER");
        this.AuServHeader2.Text = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_HEADER");
        this.AuServOverrideHostedChk2.Text = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_OVERRIDE");
        this.AuServOverrideHostedChk.Text = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_OVERRIDE");
        
        // The labels from here to AuCampaignManagerURL belong to the first copy. The same keys are
        // applied again to the controls ending in 2.
        this.AuForAllHeader.Text = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_ALL_HEADER");
        
        this.AuServCycleTime.Text = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_CYCLE_TIME");
        
        this.AuServBatchMode.Text = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_BATCH_MODE");
        
        this.AuBatchSize.Text = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_BATCH_SIZE");
        
        this.AuCharacterSet.Text = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_CHARACTER_SET");

        this.AuCampaignManagerURL.Text = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_CAM_STATIC_URL");
        
        // This second series repeats the first one key for key.
        this.AuForAllHeader2.Text = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_ALL_HEADER");
        
        this.AuServCycleTime2.Text = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_CYCLE_TIME");
        
        this.AuServBatchMode2.Text = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_BATCH_MODE");
        
        this.AuBatchSize2.Text = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_BATCH_SIZE");
        
        this.AuCharacterSet2.Text = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_CHARACTER_SET");

        this.AuCampaignManagerURL2.Text = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_CAM_STATIC_URL");

        // Both error labels show the numeric-value-required text, for the cycle-time input and the
        // batch-size input.
        this.AuServCycleTime2ErrLabel.Text = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_NUMERIC_VALUE_REQUIRED");

        this.AuBatchSize2ErrLabel.Text = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_NUMERIC_VALUE_REQUIRED");

        // When Editions.IsTeamEdtion() is true, OppSelectMenu.Items.RemoveAt(1) takes out the
        // monitoring tab named earlier. RemoveAt(1) assumes that tab is still at position 1, and
        // it throws if the menu has fewer than two items.
        if (Editions.IsTeamEdtion())
        {
            this.OppSelectMenu.Items.RemoveAt(1); // remove the Monitoring tab which is the second tab.
        }

        Editions.IsQuotaManagementAvailable();
    }
}
}
