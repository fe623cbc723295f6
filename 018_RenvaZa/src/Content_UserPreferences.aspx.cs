/*
 * Shows and saves the preferences of one user, picked by an administrator, across Logging, Format,
 * Calendar/Hotlist, Overview page and Notification views. On the first request Page_Load localises
 * every control, loads the user named by the KEY query value and fills each view from that user's
 * fields, per-user config settings and monitoring rules; postbacks keep the control values in view
 * state instead. The user key travels between requests in hdfUserKey. btnSave_Click re-reads the
 * user by that key, copies the controls back in a fixed order, updates the user, then writes the
 * overview config settings and both notification rules before returning to the users list. Every
 * method that builds text needs m_StrResMgr, which Page_Load takes from session on each request
 * before anything else runs.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Valraria.Data;
using Valraria.Web;

namespace RenvaZa {
public partial class Content_UserPreferences : RenvaZa.MaxAdminContentPage
{
    /// <summary>
    /// Set on every request from the EnableHostedCloudMode app setting. When it is true,
    /// InitTab_Logging hides the label and envelope cells and InitTab_Format hides the address
    /// format controls, so Page_Load must set it before those methods run.
    /// </summary>
    bool hostedCloudMode;

    /// <summary>
    /// private string resouce manager
    /// </summary>
    private RenvaZa.StrResourceMgr m_StrResMgr;

    //
    // Interface strings
    //
    private void SetInterfaceStrings()
    {
        //
        // Section Title
        //
        this.SectionTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_SECTION_TITLE", true);
        // This subtitle is replaced by the logging header once Page_Load has initialised the tabs
        // on the first request.
        this.SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_SECTION_HEADER", true);
        //
        // Logging
        //
        this.btnLogSave.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        this.btnLogCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        this.lblLogDocuments.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_DOC", true);
        this.lblLogOpportunities.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_OPP", true);
        this.lblLogLabels.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_LBL", true);
        this.lblLogEnvelopes.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_ENV", true);
        this.lblLogTimers.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_TIMER", true);
        this.lblLogSchTasks.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_SCHE_TASK", true);
        this.lblModifyTasks.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_MODIFIED_TASK", true);
        this.lblLogComTasks.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_COMP_TASK", true);
        this.lblLogCSs.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_CS", true);
        this.lblLogCampaigns.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_CAMP", true);
        lblLogCalls.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_PHONECALL", true);
        lblLogEmail.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_EMAIL", true);

        this.chkLogViewOnHangup.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_VIEW_RESULT_TBL", true);

        // Both branches give items 0 and 1 of the logging lists the shared "None" and "Notes"
        // texts. In Team edition the CS and campaign lists are left out and their rows are hidden,
        // while the other editions localise them too. Item 1 of the phone-call list is skipped in
        // both branches because it gets its own text after the branch.
        if (Valraria.Portal.Shared.Editions.IsTeamEdtion())
        {
            // Each list must already hold at least two items from the markup, because Items[1] is
            // read below and a shorter list would throw ArgumentOutOfRangeException.
            ListItem NoneLettersLogging = rdlLogDocs.Items[0];
            ListItem NoneOpportunitiesLogging = rdlLogOpportunities.Items[0];
            ListItem NoneLabelsLogging = rdlLogLabels.Items[0];
            ListItem NoneEnvelopesLogging = rdlLogEnvelopes.Items[0];
            ListItem NoneTimersLogging = rdlLogTimers.Items[0];
            ListItem NoneSchTasksLogging = rdlLogSchTasks.Items[0];
            ListItem NoneModifyTasksLogging = rdlModifyTasks.Items[0];
            ListItem NoneCompTasksLogging = rdlLogComTasks.Items[0];

            // A chained assignment evaluates GetString once and stores the same string in every
            // item listed, from right to left.
            NoneLettersLogging.Text = NoneOpportunitiesLogging.Text = NoneLabelsLogging.Text =
            NoneEnvelopesLogging.Text = NoneTimersLogging.Text = NoneSchTasksLogging.Text =
            NoneModifyTasksLogging.Text = NoneCompTasksLogging.Text = rdlLogPhoneCalls.Items[0].Text = 
            rdlLogEmail.Items[0].Text = m_StrResMgr.GetString(-1, "GEN_PREF_LOGGING_NONE", true);

            ListItem NoteLettersLogging = rdlLogDocs.Items[1];
            ListItem NoteOpportunitiesLogging = rdlLogOpportunities.Items[1];
            ListItem NoteLabelsLogging = rdlLogLabels.Items[1];
            ListItem NoteEnvelopesLogging = rdlLogEnvelopes.Items[1];
            ListItem NoteTimersLogging = rdlLogTimers.Items[1];
            ListItem NoteSchTasksLogging = rdlLogSchTasks.Items[1];
            ListItem NoteModifyTasksLogging = rdlModifyTasks.Items[1];
            ListItem NoteCompTasksLogging = rdlLogComTasks.Items[1];

            NoteLettersLogging.Text = NoteOpportunitiesLogging.Text = NoteLabelsLogging.Text =
            NoteEnvelopesLogging.Text = NoteTimersLogging.Text = NoteSchTasksLogging.Text =
            NoteModifyTasksLogging.Text = NoteCompTasksLogging.Text = 
            rdlLogEmail.Items[1].Text = m_StrResMgr.GetString(-1, "GEN_PREF_LOGGING_NOTES", true);

            // The list, its label and its table cell are all hidden. GetTabData_Logging still
            // reads rdlLogCampaigns and rdlLogCS on save, whether or not they are visible.
            rdlLogCampaigns.Visible = false;
            lblLogCampaigns.Visible = false;
            tcellLogCampaigns.Visible = false;

            lblLogCSs.Visible = false;
            rdlLogCS.Visible = false;
            tcellLogCS.Visible = false;
        }
        else
        {
            ListItem NoneLettersLogging = rdlLogDocs.Items[0];
            ListItem NoneOpportunitiesLogging = rdlLogOpportunities.Items[0];
            ListItem NoneLabelsLogging = rdlLogLabels.Items[0];
            ListItem NoneEnvelopesLogging = rdlLogEnvelopes.Items[0];
            ListItem NoneTimersLogging = rdlLogTimers.Items[0];
            ListItem NoneSchTasksLogging = rdlLogSchTasks.Items[0];
            ListItem NoneModifyTasksLogging = rdlModifyTasks.Items[0];
            ListItem NoneCompTasksLogging = rdlLogComTasks.Items[0];
            ListItem NoneCSLogging = rdlLogCS.Items[0];
            ListItem NoneCampaignsLogging = rdlLogCampaigns.Items[0];

            NoneLettersLogging.Text = NoneOpportunitiesLogging.Text = NoneLabelsLogging.Text =
            NoneEnvelopesLogging.Text = NoneTimersLogging.Text = NoneSchTasksLogging.Text =
            NoneModifyTasksLogging.Text = NoneCompTasksLogging.Text = NoneCSLogging.Text =
            NoneCampaignsLogging.Text = rdlLogPhoneCalls.Items[0].Text = rdlLogEmail.Items[0].Text = m_StrResMgr.GetString(-1, "GEN_PREF_LOGGING_NONE", true);

            ListItem NoteLettersLogging = rdlLogDocs.Items[1];
            ListItem NoteOpportunitiesLogging = rdlLogOpportunities.Items[1];
            ListItem NoteLabelsLogging = rdlLogLabels.Items[1];
            ListItem NoteEnvelopesLogging = rdlLogEnvelopes.Items[1];
            ListItem NoteTimersLogging = rdlLogTimers.Items[1];
            ListItem NoteSchTasksLogging = rdlLogSchTasks.Items[1];
            ListItem NoteModifyTasksLogging = rdlModifyTasks.Items[1];
            ListItem NoteCompTasksLogging = rdlLogComTasks.Items[1];
            ListItem NoteCSLogging = rdlLogCS.Items[1];
            ListItem NoteCampaignsLogging = rdlLogCampaigns.Items[1];

            NoteLettersLogging.Text = NoteOpportunitiesLogging.Text = NoteLabelsLogging.Text =
            NoteEnvelopesLogging.Text = NoteTimersLogging.Text = NoteSchTasksLogging.Text =
            NoteModifyTasksLogging.Text = NoteCompTasksLogging.Text = NoteCSLogging.Text =
            NoteCampaignsLogging.Text = rdlLogEmail.Items[1].Text = m_StrResMgr.GetString(-1, "GEN_PREF_LOGGING_NOTES", true);
        }
        // The phone-call "notes" option has its own wording because it maps to the
        // PhoneCallsToNoteAndPhoneLog flag rather than to a plain note flag.
        this.rdlLogPhoneCalls.Items[1].Text = m_StrResMgr.GetString(-1, "GEN_PREF_LOGGING_NOTES_PHONE", true);

        //
        // Format
        //
        this.btnFormatInsert.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_INSERT", true);
        this.btnFormatSave.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        this.btnFormatCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        this.lblFormatDate.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_DATE_FORMAT", true);
        this.rdoFormatDateLong.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_LONG_FORMAT", true);
        this.rdoFormatDateShort.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_SHORT_FORMAT", true);
        this.lblFormatAddr.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_ADDR_FORMAT", true);
        //
        // Calendar/Hotlist
        //
        this.btnCHSave.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        this.btnCHCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        this.lblCHDefSettings.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_DEFAULT_SETTING", true);
        this.lblCHOptions.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_OPTIONS", true);
        // Alarm lead value and unit are labelled separately: the value goes into txtCHAlarmLead
        // and the unit is the position in ddlCHAleamLeadUnit.
        this.lblCHAlarmLead.Text = m_StrResMgr.GetString(-1, "FLD_PREF_CAL_ALARM_LEAD_TIME", true);
        this.lblCHDefInterval.Text = m_StrResMgr.GetString(-1, "FLD_PREF_CAL_DEFAULT_INTERVAL", true);
        this.lblCHDefIntervalUnit.Text = m_StrResMgr.GetString(-1, "FLD_PREF_CAL_DEFAULT_INTERVAL_UNIT", true);
        this.chkCHSetAlarm.Text = m_StrResMgr.GetString(-1, "GEN_PREF_ALARM_ON", true);
        this.lblCHDefView.Text = m_StrResMgr.GetString(-1, "FLD_PREF_CAL_DEFAULT_VIEW", true);
        this.lblCHFirstDay.Text = m_StrResMgr.GetString(-1, "FLD_PREF_CAL_FIRST_DAY_MONTHLY_VIEW", true);
        this.lblCHWorkingFrom.Text = m_StrResMgr.GetString(-1, "FLD_PREF_CAL_WORKING_HR_FROM", true);
        this.lblCHWorkingTo.Text = m_StrResMgr.GetString(-1, "FLD_PREF_CAL_WORKING_HR_TO", true);
        this.chkCHNoConflictChecking.Text = m_StrResMgr.GetString(-1, "GEN_PREF_IGNORE_CONFLICT_CHECKING", true);
        this.chkCHNoAlarms.Text = m_StrResMgr.GetString(-1, "GEN_PREF_IGNORE_ALARM_NOTIFY", true);
        this.chkCHEditUserApp.Text = m_StrResMgr.GetString(-1, "GEN_PREF_ADD_MODIFY_MULTI_USER_APPT", true);
        this.chkCHNoDispHolidays.Text = m_StrResMgr.GetString(-1, "GEN_PREF_DONT_DISPLAY_HOLIDAY", true);
        this.chkCHCarryOn.Text = m_StrResMgr.GetString(-1, "GEN_PREF_CAL_CARRY_FORWARD", true);
        this.chkCHCarryApp.Text = m_StrResMgr.GetString(-1, "GEN_PREF_CARRY_FORWARD_APP", true);
        this.chkCHCompleteTask.Text = m_StrResMgr.GetString(-1, "GEN_PREF_SHOW_COMPLETE_TASK", true);
        this.chkCHCompleteApp.Text = m_StrResMgr.GetString(-1, "GEN_PREF_SHOW_COMPLETE_APP", true);
        this.chkCHShowNonWorkDays.Text = m_StrResMgr.GetString(-1, "GEN_PREF_CAL_SHOW_NON_WORK_DAYS", true);
        this.chkCHSuppressFollowUp.Text = m_StrResMgr.GetString(-1, "GEN_PREF_CAL_SUPPRESS", true);
        this.chkCHIncAbEntries.Text = m_StrResMgr.GetString(-1, "GEN_PREF_CAL_INCABS", true);
        this.lblCHEmailAppNoti.Text = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_APPT_NOTIFICATION", true);
        this.lblCHAccessCalendar.Text = m_StrResMgr.GetString(-1, "GEN_PREF_ACCESS_TO_CAL", true);
        this.lblCHFullCal.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FULL_ACCESS", true);
        this.lblCHReadCal.Text = m_StrResMgr.GetString(-1, "GEN_PREF_READ_ACCESS", true);
        this.lblCHWorkdays.Text = m_StrResMgr.GetString(-1, "GEN_PREF_WORK_DAYS", true);
        //
        // Transfer
        //
        this.btnTransSave.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        this.btnTransCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        //
        // Overview
        //
        this.btnOverSave.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);
        this.btnOverCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);

        // These hotlist access labels belong to the Calendar/Hotlist view, next to the calendar
        // full and read access labels set above.
        this.lblCHAccessHotlist.Text = m_StrResMgr.GetString(-1, "GEN_PREF_ACCESS_TO_HOTLIST", true);
        this.lblCHFullHot.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FULL_ACCESS", true);
        this.lblCHReadHot.Text = m_StrResMgr.GetString(-1, "GEN_PREF_READ_ACCESS", true);
        chkCHSunday.Text = m_StrResMgr.GetString(-1, "GEN_PREF_SUNDAY", true);
        chkCHMonday.Text = m_StrResMgr.GetString(-1, "GEN_PREF_MONDAY", true);
        chkCHTuesday.Text = m_StrResMgr.GetString(-1, "GEN_PREF_TUESDAY", true);
        chkCHWednesday.Text = m_StrResMgr.GetString(-1, "GEN_PREF_WEDNESDAY", true);
        chkCHThursday.Text = m_StrResMgr.GetString(-1, "GEN_PREF_THURSDAY", true);
        chkCHFriday.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FRIDAY", true);
        chkCHSaturday.Text = m_StrResMgr.GetString(-1, "GEN_PREF_SATURDAY", true);

        // GetFieldLabel is used for this label rather than GetString, as it is for the other
        // field-style labels below.
        this.lblCH1stWkOfYr.Text = m_StrResMgr.GetFieldLabel(-1, "GEN_PREF_FIRST_WEEK_OF_YEAR");
        // The three options are positional. The stored FirstWeekOfYear is the selected index plus
        // one, and 0 means week numbers are off, so reordering these items changes the meaning of
        // saved values.
        this.ddlCH1stWkOfYr.Items[0].Text = m_StrResMgr.GetString(-1, "GEN_PREF_WEEK_NUMBER_OPTION_FIRST_FOUR", true);
        this.ddlCH1stWkOfYr.Items[1].Text = m_StrResMgr.GetString(-1, "GEN_PREF_WEEK_NUMBER_OPTION_FIRST_FULL", true);
        this.ddlCH1stWkOfYr.Items[2].Text = m_StrResMgr.GetString(-1, "GEN_PREF_WEEK_NUMBER_OPTION_JANUARY_FIRST", true);
        this.ckCHShowWkNumbers.Text = m_StrResMgr.GetString(-1, "GEN_PREF_WEEK_NUMBER", true);

        // Positions map straight to EmailAppointmentNotification: index 0 never, 1 ask, 2 always.
        // Any index above 0 enables the iCal attachment checkbox in
        // ddlEmailNotification_SelectedIndexChanged.
        this.ddlCHEmailNotification.Items[0].Text = m_StrResMgr.GetString(-1, "GEN_PREF_NOTIFICATION_NEVER", true);
        this.ddlCHEmailNotification.Items[1].Text = m_StrResMgr.GetString(-1, "GEN_PREF_NOTIFICATION_ASK", true);
        this.ddlCHEmailNotification.Items[2].Text = m_StrResMgr.GetString(-1, "GEN_PREF_NOTIFICATION_ALWAYS", true);

        this.btnNotificationCancel.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL", true);
        this.btnNotificationSave.Text = m_StrResMgr.GetString(-1, "GEN_BTN_SAVE", true);

        this.lblNotiRulesFor.Text = m_StrResMgr.GetFieldLabel(-1, "FLD_PREF_NOTI_RULES_FOR_LABLE");
        // Item 0 must be the opportunity entry and the last item the CS entry, because
        // InitTab_Notification removes entries by those positions when the user lacks the matching
        // rights.
        this.ddlNotiRulesFor.Items[0].Text = m_StrResMgr.GetString(-1, "FLD_PREF_NOTI_RULES_FOR_OPP", true);
        this.ddlNotiRulesFor.Items[1].Text = m_StrResMgr.GetString(-1, "FLD_PREF_NOTI_RULES_FOR_CS", true);

        this.lblNotiSectTitle.Text = m_StrResMgr.GetString(-1, "FLD_PREF_NOTI_SECT_LABEL", true);
        // The opportunity and CS views share one set of texts for their note, field, all-fields
        // and selected-fields controls.
        ckOppNotiRecvNote.Text = ckCsNotiRecvNote.Text = m_StrResMgr.GetString(-1, "FLD_PREF_NOTI_RULE_RECV_NOTES", true);
        ckOppNotiRecvFields.Text = ckCsNotiRecvFields.Text = m_StrResMgr.GetString(-1, "FLD_PREF_NOTI_RULE_RECV_FLDS", true);
        rdOppNotiFieldsAll.Text = rdCsNotiFieldsAll.Text = m_StrResMgr.GetString(-1, "FLD_PREF_NOTI_RULE_FLDS_ALL", true);
        rdOppNotiFieldsSelected.Text = rdCsNotiFieldsSelected.Text = m_StrResMgr.GetFieldLabel(-1, "FLD_PREF_NOTI_RULE_FLDS_SELECTED");

        // MSG_PREF_NOTI_RULE_INFO is used as a composite format string, with the record kind as
        // its single argument; the CS text takes its kind from a separate _1 resource.
        this.lblOppNotiSectText.Text = string.Format(m_StrResMgr.GetString(-1, "MSG_PREF_NOTI_RULE_INFO", true), m_StrResMgr.GetString(-1, "FLD_PREF_NOTI_RULES_FOR_OPP", true));
        this.lblCsNotiSectText.Text = string.Format(m_StrResMgr.GetString(-1, "MSG_PREF_NOTI_RULE_INFO", true), m_StrResMgr.GetString(-1, "FLD_PREF_NOTI_RULES_FOR_CS_1", true));

        // The unit position is stored as DefaultAlarmLeadUnits without any mapping, so the order
        // minutes, hours, days, weeks must match the stored numbers.
        this.ddlCHAleamLeadUnit.Items[0].Text = m_StrResMgr.GetString(-1, "GEN_PREF_MINS", true);
        this.ddlCHAleamLeadUnit.Items[1].Text = m_StrResMgr.GetString(-1, "GEN_PREF_HOURS", true);
        this.ddlCHAleamLeadUnit.Items[2].Text = m_StrResMgr.GetString(-1, "GEN_PREF_DAYS", true);
        this.ddlCHAleamLeadUnit.Items[3].Text = m_StrResMgr.GetString(-1, "GEN_PREF_WEEKS", true);
        // DefaultCalendarView is stored as this index, so the order monthly, daily, weekly, weekly
        // list is part of the saved data.
        this.ddlCHDefView.Items[0].Text = m_StrResMgr.GetString(-1, "MNU_PREF_MONTHLY", true);
        this.ddlCHDefView.Items[1].Text = m_StrResMgr.GetString(-1, "MNU_PREF_DAILY", true);
        this.ddlCHDefView.Items[2].Text = m_StrResMgr.GetString(-1, "MNU_PREF_WEEKLY", true);
        this.ddlCHDefView.Items[3].Text = m_StrResMgr.GetString(-1, "MNU_PREF_WEEKLY_LIST", true);
        // StartOfWeekDay is stored as this index, with 0 Sunday through 6 Saturday.
        this.ddlCHFirstDay.Items[0].Text = m_StrResMgr.GetString(-1, "GEN_PREF_SUNDAY", true);
        this.ddlCHFirstDay.Items[1].Text = m_StrResMgr.GetString(-1, "GEN_PREF_MONDAY", true);
        this.ddlCHFirstDay.Items[2].Text = m_StrResMgr.GetString(-1, "GEN_PREF_TUESDAY", true);
        this.ddlCHFirstDay.Items[3].Text = m_StrResMgr.GetString(-1, "GEN_PREF_WEDNESDAY", true);
        this.ddlCHFirstDay.Items[4].Text = m_StrResMgr.GetString(-1, "GEN_PREF_THURSDAY", true);
        this.ddlCHFirstDay.Items[5].Text = m_StrResMgr.GetString(-1, "GEN_PREF_FRIDAY", true);
        this.ddlCHFirstDay.Items[6].Text = m_StrResMgr.GetString(-1, "GEN_PREF_SATURDAY", true);

        this.lblStarup.Text = m_StrResMgr.GetString(-1, "GEN_PREF_OVERVIEWPAGE_STARTUP", true);
        this.lblGoToModule.Text = m_StrResMgr.GetString(-1, "GEN_PREF_OVERVIEWPAGE_GO_TO_MWD", true);
        this.lblOptions.Text = m_StrResMgr.GetString(-1, "GEN_PREF_OVERVIEWPAGE_OPTIONS", true);
        this.chkShowDashboards.Text = m_StrResMgr.GetString(-1, "GEN_PREF_OVERVIEWPAGE_SHOW_DASHBOARDS", true);
        this.chkShowTasksAndAppts.Text = m_StrResMgr.GetString(-1, "GEN_PREF_OVERVIEWPAGE_SHOW_TASKS_AND_APPTS", true);
        this.chkShowAnnouncements.Text = m_StrResMgr.GetString(-1, "GEN_PREF_OVERVIEWPAGE_SHOW_COMPANY_ANNOUNCEMENTS", true);

        chkAddiCalAttachment.Text = m_StrResMgr.GetString(-1, "FLD_ADD_ICAL_ATTACHMENT", true);

    }


    /// <summary>
    /// Builds a JavaScript snippet that declares one global variable per control. Each variable is
    /// named after the server ID and holds the rendered ClientID, so client script can reach
    /// controls whose IDs are changed by naming containers. For tvwOppFields the line is "var
    /// tvwOppFields = '&lt;its client id&gt;';".
    /// </summary>
    private string RegControlClientID(System.Web.UI.Control[] ctrls)
    {
        StringBuilder sb = new StringBuilder();
        foreach (System.Web.UI.Control ctrl in ctrls)
        {
            // Each declaration ends with a newline. Page_Load registers the result as a startup
            // script and lets ClientScript add the script tags.
            sb.Append(string.Format("var {0} = '{1}';\n", ctrl.ID, ctrl.ClientID));
        }
        return sb.ToString();
    }


    /// <summary>
    /// Runs on every request. The string manager is read first because the master title and all
    /// text below need it. Tabs are filled only on the first request. Script registration, tree and
    /// text box attributes, read-access enabling and Team edition hiding run on every request, so
    /// they hold after postbacks as well.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        //
        // String resource manager
        //
        this.m_StrResMgr = (RenvaZa.StrResourceMgr)Session["StringResourceManager"];
        ((LeftPanelMenu)this.Master).SetTitle(m_StrResMgr.GetString(-1, "GEN_TITLE_USERPREF", true));
        hostedCloudMode = false;
        try
        {
            // The comparison ignores case, so "True" also turns the mode on. A missing key makes
            // the indexer return null, ToString then throws, and the catch falls back to false.
            hostedCloudMode = string.Compare(System.Configuration.ConfigurationManager.AppSettings["EnableHostedCloudMode"].ToString(), "true", true) == 0;
        }
        catch (Exception ex)
        {
            hostedCloudMode = false;
        }
        // Controls are filled only on the first request because the init methods add items:
        // running them again on a postback would append duplicate dropdown entries and tree nodes
        // on top of those restored from view state.
        if (IsPostBack == false)
        {
            //
            // Set interface strings
            //
            SetInterfaceStrings();
            //
            // Get the user
            //
            User user = null;
            // The same UserAccess is passed on to InitTab_Notification to read the monitoring
            // rules.
            UserAccess access = CreateUserAccess();
            // A missing or unknown key sends the browser back to the user list.
            if ((Request.QueryString["KEY"] != null))
            {
                // The key is kept in a hidden field so btnSave_Click and btnCancel_Click can find
                // the user on postbacks. It is cleared when no user matches.
                hdfUserKey.Value = Request.QueryString["KEY"];
                user = access.GetUser(hdfUserKey.Value);
                if (user == null)
                {
                    hdfUserKey.Value = "";
                }
            }
            if (user == null)
            {
                // Response.Redirect with one argument ends the response, so the return only makes
                // the exit visible.
                Response.Redirect(RenvaZa.Redirection.ApplicationPath(Request) + "/Content/Users.aspx?CID=user");
                return;
            }
            //
            // Initialize tab contents
            //
            InitPageTabs(user);
            InitTab_Logging(user);
            InitTab_Format(user);
            InitTab_CalendarHotlist(user);
            // Must run after InitTab_CalendarHotlist, because it reads
            // ddlCHEmailNotification.SelectedIndex to decide whether to load the stored iCal
            // attachment flag.
            InitTab_OverviewPage(user);
            // May return without reading any rule when the user has neither opportunity nor CS
            // read rights.
            InitTab_Notification(user, access);
            //
            // Sub title
            //
            SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_SECTION_LOG", true);
        }

        // Declares jQuery-style "#" selectors for the week-number checkbox and the first-week
        // dropdown. The "regvars" key makes ClientScript register the block only once per page.
        ClientScript.RegisterClientScriptBlock(this.GetType(), "regvars",
            string.Format("var showWeekNumberCheckboxId=\"#{0}\"; var ddlCH1stWkOfYrId=\"#{1}\";",
            ckCHShowWkNumbers.ClientID,
            ddlCH1stWkOfYr.ClientID), true);

        //Reg client id
        ClientScript.RegisterStartupScript(this.GetType(), "regcontrols",
            RegControlClientID(new System.Web.UI.Control[]{tvwCSFields, tvwOppFields
            , txtCsNotiFieldsSelected, txtOppNotiFieldsSelected })
            , true);
        // These attributes are rendered on the trees and name the client functions that handle
        // checkbox clicks in the CS and opportunity field trees.
        tvwCSFields.Attributes.Add("OnCheckboxClientClickEx", "tvwCSFields_CheckboxClientClickEx");
        tvwOppFields.Attributes.Add("OnCheckboxClientClickEx", "tvwOppFields_CheckboxClientClickEx");

        // Setting the HTML attribute instead of the TextBox.ReadOnly property stops typing in the
        // browser while the server still accepts the posted text, which client script fills from
        // the tree selections.
        txtCsNotiFieldsSelected.Attributes["ReadOnly"] = "true";
        txtOppNotiFieldsSelected.Attributes["ReadOnly"] = "true";

        // Re-evaluated on every request so the enabled state of the read-access dropdowns follows
        // the current full-access selections after any postback.
        SetReadAccess();

        // Only hidden, not cleared: SaveTabData_OverviewPage still saves both checkboxes in Team
        // edition.
        if (Valraria.Portal.Shared.Editions.IsTeamEdtion() == true)
        {
            this.chkShowTasksAndAppts.Visible = false;
            this.chkShowAnnouncements.Visible = false;
        }
    }

    /// <summary>
    /// Links each full-access dropdown to its read-access dropdown. In the browser, onchange calls
    /// controlReadAccess with both client IDs. On the server, the read dropdown is disabled when
    /// the full-access selection is at index 1, the entry that UserDisplayValue labels "All other
    /// users".
    /// </summary>
    private void SetReadAccess()
    {
        string csCtlScript = "controlReadAccess('" + ddlCHFullCal.ClientID + "','" + ddlCHReadCal.ClientID + "');";
        ddlCHFullCal.Attributes.Add("onchange", csCtlScript);

        string csCtlHotlistScript = "controlReadAccess('" + ddlCHFullHot.ClientID + "','" + ddlCHReadHot.ClientID + "');";
        ddlCHFullHot.Attributes.Add("onchange", csCtlHotlistScript);

        //set the status for read access control
        if (ddlCHFullCal.SelectedIndex == 1)
        {
            ddlCHReadCal.Enabled = false;
        }
        else
        {
            ddlCHReadCal.Enabled = true;;
        }

        //set the status for hotlist read access control
        if (ddlCHFullHot.SelectedIndex == 1)
        {
            ddlCHReadHot.Enabled = false;
        }
        else
        {
            ddlCHReadHot.Enabled = true;
        }

    }

    /// <summary>
    /// Tab ids are plain strings that pgtTabs_TabClicked compares exactly. That handler also knows
    /// Format and Transfer, which this method does not add. The Notification tab appears only
    /// outside Group and Team editions, and only when the user has CS or opportunity read rights.
    /// </summary>
    private void InitPageTabs(User user)
    {
        this.pgtTabs.Tabs.Add("Logging", m_StrResMgr.GetString(-1, "GEN_PREF_LOGGING", true));
        this.pgtTabs.Tabs.Add("Calendar/Hotlist", m_StrResMgr.GetString(-1, "GEN_PREF_CALHOTLIST", true));
        this.pgtTabs.Tabs.Add("OverviewPage", m_StrResMgr.GetString(-1, "GEN_PREF_OVERVIEWPAGE", true));
        if (!Valraria.Portal.Shared.Editions.IsGroupEdition() && !Valraria.Portal.Shared.Editions.IsTeamEdtion())
        {
            if (user == null || user.Rights.CustomerServiceRead.Value || user.Rights.OpportunityRead.Value)
            {
                this.pgtTabs.Tabs.Add("Notification", m_StrResMgr.GetString(-1, "GEN_PREF_NOTI_TAB_NAME", true));
            }
        }

    }

    /// <summary>
    /// Independent, case-sensitive comparisons of tab.Id. Each match switches the MultiView and the
    /// subtitle; an id that matches none leaves both unchanged.
    /// </summary>
    protected void pgtTabs_TabClicked(object sender, Controls_PageTabs.Tab tab)
    {
        if ((tab.Id == "Logging"))
        {
            this.mtvPreferences.SetActiveView(this.vueLogging);
            this.SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_SECTION_LOG", true);
        }
        if ((tab.Id == "Format"))
        {
            this.mtvPreferences.SetActiveView(this.vueFormat);
            this.SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_SECTION_FORMAT", true);
        }
        if ((tab.Id == "Calendar/Hotlist"))
        {
            this.mtvPreferences.SetActiveView(this.vueCalendarHotlist);
            this.SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_SECTION_CAL", true);
        }
        if ((tab.Id == "Transfer"))
        {
            this.mtvPreferences.SetActiveView(this.vueTransfer);
            this.SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_SECTION_TRANSFER", true);
        }
        if ((tab.Id == "OverviewPage"))
        {
            this.mtvPreferences.SetActiveView(this.vueOverview);
            this.SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_SECTION_OVERVIEW", true);
        }
        if ((tab.Id == "Notification"))
        {
            this.mtvPreferences.SetActiveView(this.vueNotification);
            this.SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_USER_PREF_SECTION_NOTIFICATION", true);
        }

    }

    //
    // Logging
    //

    private void InitTab_Logging(User user)
    {
        // Each logging list gets its index from the stored note and journal flags through
        // GetLoggingIndex. Campaigns have no journal flag, so that list maps the note flag
        // directly to index 1 or 0.
        rdlLogDocs.SelectedIndex = GetLoggingIndex(user.Logging.LettersToNote.Value, user.Logging.LettersToJournal.Value);
        rdlLogOpportunities.SelectedIndex = GetLoggingIndex(user.Logging.OpportunitiesToNote.Value, user.Logging.OpportunitiesToJournal.Value);
        rdlLogLabels.SelectedIndex = GetLoggingIndex(user.Logging.LabelsToNote.Value, user.Logging.LabelsToJournal.Value);
        rdlLogEnvelopes.SelectedIndex = GetLoggingIndex(user.Logging.EnvelopesToNote.Value, user.Logging.EnvelopesToJournal.Value);
        rdlLogTimers.SelectedIndex = GetLoggingIndex(user.Logging.TimersToNote.Value, user.Logging.TimersToJournal.Value);
        rdlLogSchTasks.SelectedIndex = GetLoggingIndex(user.Logging.ScheduleTaskToNote.Value, user.Logging.ScheduleTaskToJournal.Value);
        rdlModifyTasks.SelectedIndex = GetLoggingIndex(user.Logging.ModifiedTaskToNote.Value, user.Logging.ModifiedTaskToJournal.Value);
        rdlLogComTasks.SelectedIndex = GetLoggingIndex(user.Logging.CompleteTaskToNote.Value, user.Logging.CompleteTaskToJournal.Value);
        // The CS and campaign lists are set even in Team edition, where SetInterfaceStrings has
        // hidden them.
        rdlLogCS.SelectedIndex = GetLoggingIndex(user.Logging.CSCaseToNote.Value, user.Logging.CSCaseToJournal.Value);
        rdlLogCampaigns.SelectedIndex = (user.Logging.CampaignsToNote.Value ? 1 : 0);
        rdlLogPhoneCalls.SelectedIndex = GetLoggingIndex(user.Logging.PhoneCallsToNoteAndPhoneLog.Value, user.Logging.PhoneCallsToJournal.Value);
        this.chkLogViewOnHangup.Checked = user.Logging.ViewResultOnHangUp.Value;
        rdlLogEmail.SelectedIndex = GetLoggingIndex(user.Logging.EmailToNote.Value, user.Logging.EmailToJournal.Value);

        // In hosted cloud mode only the label and envelope cells are hidden. Their lists are still
        // set above and are still read on save.
        if (hostedCloudMode)
        {
            cellLabel1.Visible = false;
            cellLabel2.Visible = false;
            cellLabel3.Visible = false;
            cellLabel4.Visible = false;
            cellEnvelope1.Visible = false;
            cellEnvelope2.Visible = false;
            cellEnvelope3.Visible = false;
            cellEnvelope4.Visible = false;
        }
    }

    //
    // Returns the logging index for the radio button list
    //

    private int GetLoggingIndex(bool toNotes, bool toJournal)
    {
        // The result depends only on toNotes: 1 when it is true, 0 when it is false. For example,
        // toNotes false with toJournal true gives 0, so a stored journal-only setting shows as
        // "None".
        if (toNotes == false && toJournal == false)
        {
            return 0;
        }
        else if (toNotes == true && toJournal == false)
        {
            return 1;
        }
        else if (toNotes == false && toJournal == true)
        {
            return 0;
        }
        else if (toNotes == true && toJournal == true)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Reverse of InitTab_Logging: a note flag becomes true when its list is at index 1 or 3, and
    /// every journal flag is forced to false. Index 1 therefore saves ToNote true and ToJournal
    /// false, and index 0 clears both, so saving once drops any journal logging stored before.
    /// </summary>
    private void GetTabData_Logging(User user)
    {
        user.Logging.LettersToNote.Value = (rdlLogDocs.SelectedIndex == 1 || rdlLogDocs.SelectedIndex == 3);
        user.Logging.LettersToJournal.Value = false;

        user.Logging.OpportunitiesToNote.Value = (rdlLogOpportunities.SelectedIndex == 1 || rdlLogOpportunities.SelectedIndex == 3);
        user.Logging.OpportunitiesToJournal.Value = false;

        user.Logging.LabelsToNote.Value = (rdlLogLabels.SelectedIndex == 1 || rdlLogLabels.SelectedIndex == 3);
        user.Logging.LabelsToJournal.Value = false;

        user.Logging.EnvelopesToNote.Value = (rdlLogEnvelopes.SelectedIndex == 1 || rdlLogEnvelopes.SelectedIndex == 3);
        user.Logging.EnvelopesToJournal.Value = false;

        user.Logging.TimersToNote.Value = (rdlLogTimers.SelectedIndex == 1 || rdlLogTimers.SelectedIndex == 3);
        user.Logging.TimersToJournal.Value = false;

        user.Logging.ScheduleTaskToNote.Value = (rdlLogSchTasks.SelectedIndex == 1 || rdlLogSchTasks.SelectedIndex == 3);
        user.Logging.ScheduleTaskToJournal.Value = false;

        user.Logging.ModifiedTaskToNote.Value = (rdlModifyTasks.SelectedIndex == 1 || rdlModifyTasks.SelectedIndex == 3);
        user.Logging.ModifiedTaskToJournal.Value = false;

        user.Logging.CompleteTaskToNote.Value = (rdlLogComTasks.SelectedIndex == 1 || rdlLogComTasks.SelectedIndex == 3);
        user.Logging.CompleteTaskToJournal.Value = false;

        user.Logging.CSCaseToNote.Value = (rdlLogCS.SelectedIndex == 1 || rdlLogCS.SelectedIndex == 3);
        user.Logging.CSCaseToJournal.Value = false;

        // Campaigns have only a note flag, so nothing is cleared for them.
        user.Logging.CampaignsToNote.Value = (rdlLogCampaigns.SelectedIndex == 1 || rdlLogCampaigns.SelectedIndex == 3);   
        
        // For phone calls, index 1 stores the combined note and phone log flag that the list's own
        // "notes" text names.
        user.Logging.PhoneCallsToNoteAndPhoneLog.Value = (rdlLogPhoneCalls.SelectedIndex == 1 || rdlLogPhoneCalls.SelectedIndex == 3);
        user.Logging.PhoneCallsToJournal.Value = false;
        user.Logging.ViewResultOnHangUp.Value = this.chkLogViewOnHangup.Checked;

        user.Logging.EmailToNote.Value = (rdlLogEmail.SelectedIndex == 1 || rdlLogEmail.SelectedIndex == 3);
        user.Logging.EmailToJournal.Value = false;
    }

    //
    // Format
    //

    private void InitTab_Format(User user)
    {
        // Exactly one of the two radio buttons is checked here. GetTabData_Format later reads only
        // the short one, so an unchecked short button saves the long format.
        if (user.Calendar.UseShortDateFormat.Value == true)
        {
            rdoFormatDateShort.Checked = true;
        }
        else
        {
            rdoFormatDateLong.Checked = true;
        }

        // In hosted cloud mode the address label, text box and field panel are hidden, and the
        // address text is not loaded.
        if (hostedCloudMode)
        {
            this.lblFormatAddr.Visible = false;
            this.txtFormatAddr.Visible = false;
            this.panFormatFields.Visible = false;
        }
        else
        {
            txtFormatAddr.Text = user.Calendar.AddressFormat.Value;
        }

        btnFormatInsert.Visible = false;
        return;
    }
    /// <summary>
    /// Copies the date format choice and the address text back into the user's calendar settings.
    /// </summary>
    private void GetTabData_Format(User user)
    {
        user.Calendar.UseShortDateFormat.Value = this.rdoFormatDateShort.Checked;
        user.Calendar.AddressFormat.Value = this.txtFormatAddr.Text;

    }

    /// <summary>
    /// The index is the entry's position in the option list returned by ReadList, not its position
    /// in the dropdown. Index 0 is relabelled "None", index 1 "All other users", and every other
    /// index keeps the display text it was given; for example i = 2 shows options[2].DisplayValue.
    /// </summary>
    private string UserDisplayValue(int index, string display)
    {
        if (index == 0)
        {
            //
            // "None"
            //
            display = m_StrResMgr.GetString(-1, "GEN_USER_PREF_NONE", true);

        }
        else if (index == 1)
        {
            //
            // "All other users"
            //
            display = m_StrResMgr.GetString(-1, "GEN_USER_PREF_ALL_USERS", true);

        }
        return display;
    }
    //
    // Calendar/Hotlist
    //
    private void InitTab_CalendarHotlist(User user)
    {
        // Fills the four access dropdowns from option lists that are read for the edited user,
        // then copies the calendar fields into the controls. Three hotlist checkboxes come from
        // per-user config settings instead of user fields.
        OptionList readList;
        OptionList options;
        OptionList optForHotlist;
        OptionList optHotlistForbusy;
        OptionAccess optAccess;
        ConfigSettingAccess csAccess;
        ConfigSetting cs;

        CreateColumnSetupAccess();
        optAccess = ABMaster.CreateOptionAccess(LoginString);
        // Called before ReadList, so the four lists below are read with this user selected.
        optAccess.SetSelectedUserInAdmin(user);
        options = optAccess.ReadList(user.Calendar.UserModify, true);
        readList = optAccess.ReadList(user.Calendar.UserBusy, true);
        optForHotlist = optAccess.ReadList(user.Calendar.HotlistUserModify, true);
        optHotlistForbusy = optAccess.ReadList(user.Calendar.HotlistUserBusy, true);

        csAccess = ABMaster.CreateConfigSettingAccess(LoginString);
        csAccess.SetCurrentUser(user);

        // The loop runs to options.Count and uses the same i in the other three lists, so all four
        // lists must have the same length and order. A special user is skipped in all four at
        // once, which keeps the dropdowns aligned entry by entry.
        for (int i = 0; (i < options.Count); i++)
        {
            if (!IsSpecialUser(options[i].FieldValue))
            {
                this.ddlCHFullCal.Items.Add(new ListItem(UserDisplayValue(i, options[i].DisplayValue), options[i].FieldValue));

                this.ddlCHReadCal.Items.Add(new ListItem(UserDisplayValue(i, readList[i].DisplayValue), readList[i].FieldValue));
                this.ddlCHFullHot.Items.Add(new ListItem(UserDisplayValue(i, optForHotlist[i].DisplayValue), optForHotlist[i].FieldValue));
                this.ddlCHReadHot.Items.Add(new ListItem(UserDisplayValue(i, optHotlistForbusy[i].DisplayValue), optHotlistForbusy[i].FieldValue));
            }
        }

        // Each SelectedIndex copied here must lie within that dropdown's items; an index outside
        // them makes the assignment throw ArgumentOutOfRangeException.
        this.txtCHAlarmLead.Text = user.Calendar.DefaultAlarmLeadValue.Value.ToString();
        this.ddlCHAleamLeadUnit.SelectedIndex = user.Calendar.DefaultAlarmLeadUnits.Value;
        // Setting Text on a dropdown selects the item whose value equals the stored minutes, so a
        // stored value of 30 needs an item with value "30".
        this.ddlCHDefInterval.Text = user.Calendar.IntervalMinutes.Value.ToString();
        // Integer flags are stored as 0 or 1, and any nonzero value shows as checked.
        this.chkCHSetAlarm.Checked = (user.Calendar.DefaultAlarmOn.Value == 0 ? false : true);
        this.ddlCHDefView.SelectedIndex = user.Calendar.DefaultCalendarView.Value;
        this.ddlCHFirstDay.SelectedIndex = user.Calendar.StartOfWeekDay.Value;
        this.ddlCHWorkingFrom.SelectedIndex = user.Calendar.WorkingHoursFrom.Value;
        this.ddlCHWorkingTo.SelectedIndex = user.Calendar.WorkingHoursTo.Value;
        // Saves the loaded "to" index so ddlCHWorkingTo_SelectedIndexChanged can go back to it
        // after an invalid choice.
        this.hdfLastWorkingToIdx.Value = ddlCHWorkingTo.SelectedIndex.ToString();
        this.chkCHNoConflictChecking.Checked = (user.Calendar.IgnoreConflictChecking.Value == 0 ? false : true);
        this.chkCHNoAlarms.Checked = user.Calendar.IgnoreAllAlarmsAndNotifications.Value;
        this.chkCHEditUserApp.Checked = user.Calendar.AddModifyMultiUserAppointments.Value;
        this.chkCHNoDispHolidays.Checked = (user.Calendar.IgnoreHolidays.Value == 0 ? false : true);
        this.chkCHCarryOn.Checked = (user.Calendar.ForwardUnfinished.Value == 0 ? false : true);
        // These settings are keyed by user id under "Hotlist". A missing setting gives the
        // defaults: carry-forward appointments off, completed tasks on, completed appointments
        // off. Convert.ToBoolean accepts "True" or "False" in any case, which matches the
        // bool.ToString values GetTabData_CalendarHotlist writes.
        cs = csAccess.GetConfigSetting("", user.UserId.Value, "Hotlist", "ShowCarryForwardAppoint");
        this.chkCHCarryApp.Checked = (cs != null) ? Convert.ToBoolean(cs.StringValue.Value) : false;
        cs = csAccess.GetConfigSetting("", user.UserId.Value, "Hotlist", "ShowCompletedTasks");
        this.chkCHCompleteTask.Checked = (cs != null) ? Convert.ToBoolean(cs.StringValue.Value) : true;
        cs = csAccess.GetConfigSetting("", user.UserId.Value, "Hotlist", "ShowCompletedAppoint");
        this.chkCHCompleteApp.Checked = (cs != null) ? Convert.ToBoolean(cs.StringValue.Value) : false;
        this.chkCHShowNonWorkDays.Checked = user.Calendar.ShowNonWorkDays.Value;
        this.chkCHSuppressFollowUp.Checked = user.Calendar.SuppressFollowUp.Value;
        this.chkCHIncAbEntries.Checked = user.Calendar.IncludeAbsInEmailReminders.Value;
        this.ddlCHEmailNotification.SelectedIndex = user.Calendar.EmailAppointmentNotification.Value;

        // A chained assignment drives both the checkbox and the dropdown's enabled state from
        // FirstWeekOfYear != 0. A stored 2 checks the box and selects index 1; a stored 0 leaves
        // the dropdown at its default item and disabled.
        this.ddlCH1stWkOfYr.Enabled = ckCHShowWkNumbers.Checked = user.Calendar.FirstWeekOfYear.Value != 0;
        if (user.Calendar.FirstWeekOfYear.Value > 0)
            this.ddlCH1stWkOfYr.SelectedIndex = user.Calendar.FirstWeekOfYear.Value - 1;
        // Runs after the dropdowns are filled above, because GetAccessDdlCtlSelectedIndex searches
        // their items and may append an item for a stored key that is not listed.
        this.ddlCHFullCal.SelectedIndex = GetAccessDdlCtlSelectedIndex(ddlCHFullCal, user.Calendar.UserModify.Value);
        this.ddlCHReadCal.SelectedIndex = GetAccessDdlCtlSelectedIndex(ddlCHReadCal, user.Calendar.UserBusy.Value);

        this.ddlCHFullHot.SelectedIndex = GetAccessDdlCtlSelectedIndex(ddlCHFullHot, user.Calendar.HotlistUserModify.Value);
        this.ddlCHReadHot.SelectedIndex = GetAccessDdlCtlSelectedIndex(ddlCHReadHot, user.Calendar.HotlistUserBusy.Value);

        this.chkCHSunday.Checked = user.Calendar.WorkSunday.Value;
        this.chkCHMonday.Checked = user.Calendar.WorkMonday.Value;
        this.chkCHTuesday.Checked = user.Calendar.WorkTuesday.Value;
        this.chkCHWednesday.Checked = user.Calendar.WorkWednesday.Value;
        this.chkCHThursday.Checked = user.Calendar.WorkThursday.Value;
        this.chkCHFriday.Checked = user.Calendar.WorkFriday.Value;
        this.chkCHSaturday.Checked = user.Calendar.WorkSaturday.Value;

    }



    /// <summary>
    /// True when the key equals the key derived from either of the two fixed ids; both keys are
    /// derived again on every call. InitTab_CalendarHotlist uses this to leave those entries out of
    /// every access dropdown.
    /// </summary>
    private bool IsSpecialUser(string userKey)
    {
        if (Valraria.Data.User.GetUserKeyFromId("WEBUSER").CompareTo(userKey) == 0
            || Valraria.Data.User.GetUserKeyFromId("EMAILUSER").CompareTo(userKey) == 0)
        {
            return true;
        }
        return false;
    }

    private int GetAccessDdlCtlSelectedIndex(DropDownList ddlCtl, String keyValue)
    {
        // Maps a stored access key to a dropdown index. Null or "#" gives 0 and "*" gives 1, which
        // assumes the first two items are "None" and "All other users". Any other key gives the
        // position of the item with that value. If there is no such item, one is appended so the
        // stored value survives a save: the user's name, else the group name in brackets, else a
        // deleted-user name.
        int retSelectedIndex = 0;
        ListItem accessedItem = null;
        bool bFound = false;

        if (keyValue == null || keyValue == "#")
        {
            return 0; //None
        }

        if (keyValue == "*")
        {
            return 1; //All other users
        }


        for (int i = 0; i < ddlCtl.Items.Count; i++)
        {
            if (ddlCtl.Items[i].Value == keyValue)
            {
                retSelectedIndex = i;
                bFound = true;
                break;
            }
        }

        //
        //for the user is deleted
        if (!bFound)
        {
            UserAccess uAccess = CreateUserAccess();
            UserList usrList = null;
            try
            {
                // Any exception from the user lookup is treated as no match, which moves the
                // search on to groups.
                usrList = uAccess.ReadList("KEY(" + keyValue + ")");

            }
            catch (Exception ex)
            {
                usrList = new UserList();
            }

            if (usrList.Count > 0)
            {
                accessedItem = new ListItem(usrList[0].DisplayName, usrList[0].Key);
                ddlCtl.Items.Add(accessedItem);
                // The new item's value was not found in the list before, so IndexOf returns the
                // position of the item just appended, which is the last one.
                retSelectedIndex = ddlCtl.Items.IndexOf(accessedItem);
            }
            else
            {
                //
                //if the key is for a group
                //
                GroupList groupList = CreateGroupAccess().ReadList(MxSearchString.MakeKEY(keyValue));
                // Groups are looked up with a KEY search string built by MxSearchString.MakeKEY. A
                // match is shown in square brackets, for example "[Sales]".
                if (groupList.Count > 0)
                {
                    accessedItem = new ListItem("[" + groupList[0].Name.Value + "]", groupList[0].Key);
                    ddlCtl.Items.Add(accessedItem);
                    retSelectedIndex = ddlCtl.Items.IndexOf(accessedItem);
                }
                else
                {
                    // The display name marks the key as a deleted user, but the value is still the
                    // raw key, so a save without changes writes it back unchanged.
                    accessedItem = new ListItem(Valraria.Data.User.ComposeDeletedUserDisplayName(keyValue), keyValue);
                    ddlCtl.Items.Add(accessedItem);
                    retSelectedIndex = ddlCtl.Items.IndexOf(accessedItem);
                }
            }
        }

        return retSelectedIndex;
    }

    //
    // Save the data in the Calendar/Hotlist tab back to the object
    //
    private void GetTabData_CalendarHotlist(User user)
    {
        //
        // Get config setting access object
        //
        ConfigSettingAccess csAccess = ABMaster.CreateConfigSettingAccess(LoginString);
        // Config settings written below belong to this user because the access object is pointed
        // at them before any SetConfigSetting call.
        csAccess.SetCurrentUser(user);

        // Convert.ToInt16 throws FormatException for non-numeric text and OverflowException beyond
        // the short range, and btnSave_Click shows either message. The allowed range is 0 to 999
        // inclusive; for example "1000" raises InvalidAlarmLeadValueException before access.Update
        // is called, so nothing reaches the database through Update.
        short iAlarmLeadSize = System.Convert.ToInt16(txtCHAlarmLead.Text);
        if ((iAlarmLeadSize > 999 || iAlarmLeadSize < 0))
        {
            throw new RenvaZa.InvalidAlarmLeadValueException(m_StrResMgr.GetString(-1, "MSG_PREF_ALARM_LEAD_TIME_RANGE", true));
        }
        else
        {
            user.Calendar.DefaultAlarmLeadValue.Value = iAlarmLeadSize;
        }

        user.Calendar.DefaultAlarmLeadUnits.Value = ddlCHAleamLeadUnit.SelectedIndex;
        // The interval dropdown's text is parsed as a short; a value that is not numeric throws
        // FormatException into btnSave_Click.
        user.Calendar.IntervalMinutes.Value = System.Convert.ToInt16(ddlCHDefInterval.Text);

        user.Calendar.DefaultAlarmOn.Value = (chkCHSetAlarm.Checked == true) ? 1 : 0;
        user.Calendar.DefaultCalendarView.Value = ddlCHDefView.SelectedIndex;
        user.Calendar.StartOfWeekDay.Value = ddlCHFirstDay.SelectedIndex;
        user.Calendar.WorkingHoursFrom.Value = ddlCHWorkingFrom.SelectedIndex;
        user.Calendar.WorkingHoursTo.Value = ddlCHWorkingTo.SelectedIndex;
        user.Calendar.IgnoreConflictChecking.Value = (chkCHNoConflictChecking.Checked == true) ? 1 : 0;
        user.Calendar.IgnoreAllAlarmsAndNotifications.Value = chkCHNoAlarms.Checked;
        user.Calendar.AddModifyMultiUserAppointments.Value = chkCHEditUserApp.Checked;
        user.Calendar.IgnoreHolidays.Value = (chkCHNoDispHolidays.Checked == true) ? 1 : 0;
        user.Calendar.ForwardUnfinished.Value = (chkCHCarryOn.Checked == true) ? 1 : 0;
        //
        // Set config setting
        //
        csAccess.SetConfigSetting("", user.UserId.Value, "Hotlist", "ShowCarryForwardAppoint", chkCHCarryApp.Checked.ToString());
        csAccess.SetConfigSetting("", user.UserId.Value, "Hotlist", "ShowCompletedTasks", chkCHCompleteTask.Checked.ToString());
        csAccess.SetConfigSetting("", user.UserId.Value, "Hotlist", "ShowCompletedAppoint", chkCHCompleteApp.Checked.ToString());

        user.Calendar.ShowNonWorkDays.Value = chkCHShowNonWorkDays.Checked;
        user.Calendar.SuppressFollowUp.Value = chkCHSuppressFollowUp.Checked;
        user.Calendar.IncludeAbsInEmailReminders.Value = chkCHIncAbEntries.Checked;
        user.Calendar.EmailAppointmentNotification.Value = this.ddlCHEmailNotification.SelectedIndex;

        // Unchecked saves 0. Checked saves the index plus one, so index 0 saves 1 and index 2
        // saves 3, matching the decoding in InitTab_CalendarHotlist.
        if (!ckCHShowWkNumbers.Checked)
        {
            user.Calendar.FirstWeekOfYear.Value = 0;
        }
        else
        {
            user.Calendar.FirstWeekOfYear.Value = ddlCH1stWkOfYr.SelectedIndex + 1;
        }

        // Stores the selected item's value, which may be a key appended by
        // GetAccessDdlCtlSelectedIndex for a user or group missing from the option lists.
        user.Calendar.UserModify.Value = ddlCHFullCal.SelectedValue;
        user.Calendar.UserBusy.Value = ddlCHReadCal.SelectedValue;
        user.Calendar.HotlistUserModify.Value = ddlCHFullHot.SelectedValue;
        user.Calendar.HotlistUserBusy.Value = ddlCHReadHot.SelectedValue;

        user.Calendar.WorkSunday.Value = chkCHSunday.Checked;
        user.Calendar.WorkMonday.Value = chkCHMonday.Checked;
        user.Calendar.WorkTuesday.Value = chkCHTuesday.Checked;
        user.Calendar.WorkWednesday.Value = chkCHWednesday.Checked;
        user.Calendar.WorkThursday.Value = chkCHThursday.Checked;
        user.Calendar.WorkFriday.Value = chkCHFriday.Checked;
        user.Calendar.WorkSaturday.Value = chkCHSaturday.Checked;

        // Calls the handler directly so the iCal checkbox follows the current notification choice:
        // at index 0 it is disabled and unchecked. The flag is then written only when the index is
        // above 0, so choosing "never" leaves the stored IncludeiCalAttachment as it was.
        ddlEmailNotification_SelectedIndexChanged(null, EventArgs.Empty);

        if (this.ddlCHEmailNotification.SelectedIndex > 0)
        {
            user.Calendar.IncludeiCalAttachment.Value = chkAddiCalAttachment.Checked;
        }
    }

    //
    // Overview Page
    //
    private void InitTab_OverviewPage(User user)
    {
        ConfigSettingAccess csAccess = ABMaster.CreateConfigSettingAccess(LoginString);
        // "*" is the value of the last-screen entry and is used when the user has no stored
        // startup module.
        string sActiveModule = "*";

        // Get the current setting
        ConfigSetting cs = csAccess.GetConfigSetting("", user.UserId.Value, "WebAccess_Startup_Module", "");
        if (cs != null)
            sActiveModule = cs.StringValue.Value;

        // Add the places that are visible on the icon bar to the list
        ddlGoToMWD.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "LBL_Startup_LastScreen", true), "*"));

        try
        {
            foreach (DataRow x in GetIconBarSections(true).Rows)
            {
                // A non-empty localised shortcut title, looked up by the upper-cased section id,
                // replaces the title from the sections file. The change goes to a copied row, not
                // to the DataSet cached in session.
                string toUse = m_StrResMgr.GetString(-1, "GEN_SHORTCUT_TITLE_" + Convert.ToString(x["id"]).ToUpper(), false);
                if (!String.IsNullOrEmpty(toUse))
                    x["title"] = toUse;

                // Only sections marked "Yes" (any case) for the icon bar are offered. Sections the
                // user hid already read "No" because GetIconBarSections is called with true.
                if (string.Compare(x["visibleInIconBar"] as string, "Yes", true) == 0)
                {
                    ListItem li = new ListItem(Convert.ToString(x["title"]), Convert.ToString(x["id"]));
                    ddlGoToMWD.Items.Add(li);
                    // Selects the stored module when its entry is added. If no entry matches, the
                    // first entry, "*", stays selected.
                    if (li.Value == sActiveModule)
                        ddlGoToMWD.SelectedValue = sActiveModule;
                }
            }
        }
        catch
        {
            // If building from the sections file throws, a fixed list of modules is added instead
            // and the stored module is selected by value.
            ddlGoToMWD.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "LBL_Startup_LastScreen", true), "*"));
            ddlGoToMWD.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_SHORTCUT_TITLE_MWD_DASHBOARD", true), "das"));
            ddlGoToMWD.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_SHORTCUT_TITLE_MWD", true), "mwd"));
            ddlGoToMWD.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_SHORTCUT_TITLE_AB", true), "ab"));
            ddlGoToMWD.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_SHORTCUT_TITLE_OPP", true), "opp"));
            ddlGoToMWD.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_SHORTCUT_TITLE_QUA", true), "qua"));
            ddlGoToMWD.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_SHORTCUT_TITLE_CAM", true), "cam"));
            ddlGoToMWD.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_SHORTCUT_TITLE_CS", true), "cs"));
            ddlGoToMWD.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_SHORTCUT_TITLE_KB", true), "kb"));
            ddlGoToMWD.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_SHORTCUT_TITLE_TASK", true), "task"));
            ddlGoToMWD.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_SHORTCUT_TITLE_CAL", true), "cal"));
            ddlGoToMWD.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_SHORTCUT_TITLE_LIB", true), "lib"));
            ddlGoToMWD.SelectedValue = sActiveModule;
        }

        chkShowDashboards.Checked = csAccess.GetMyWorkDayShowDashboards(user.Key);
        chkShowTasksAndAppts.Checked = csAccess.GetMyWorkDayShowTasksAndAppointments(user.Key);
        chkShowAnnouncements.Checked = csAccess.GetMyWorkDayShowAnnouncements(user.Key);

        // Relies on InitTab_CalendarHotlist having already set ddlCHEmailNotification. When
        // "never" is chosen the iCal checkbox is left as it is.
        if (this.ddlCHEmailNotification.SelectedIndex > 0)
        {
            chkAddiCalAttachment.Checked = user.Calendar.IncludeiCalAttachment.Value;
        }

    }

    //
    // Returns the icon bar sections in the user's order, without those the user has no rights to
    //
    private DataTable GetIconBarSections(bool markLocalVisibility)
    {
        // Columns are added by name only, so the copy uses DataTable's default string column type
        // whatever the XML held.
        DataTable sections = new DataTable("shortcuts");

        // The sections file is looked for next to the application folder: trailing backslashes are
        // trimmed and the path is cut after the last remaining backslash. For example
        // "C:\web\App\" becomes "C:\web\App", then "C:\web\" + "/Employee/config/sections.xml".
        string appPath = HttpContext.Current.Request.PhysicalApplicationPath;
        appPath = appPath.TrimEnd("\\\\".ToCharArray());
        string sectionsFile = appPath.Substring(0, appPath.LastIndexOf("\\") + 1) + "/Employee/config/sections.xml";

        DataSet ds;
        // The parsed file is cached in session under "shortcuts_ds", so it is read once per
        // session. Rows are copied out through ItemArray, so callers that edit the returned rows
        // leave the cache unchanged.
        if (Session["shortcuts_ds"] == null)
        {
            ds = new DataSet("MenuStructureDataSet");
            ds.ReadXml(sectionsFile);
            Session.Add("shortcuts_ds", ds);
        }
        else
        {
            ds = (DataSet)Session["shortcuts_ds"];
        }

        DataTable allSections = ds.Tables["shortcuts"];
        foreach (DataColumn col in allSections.Columns)
        {
            sections.Columns.Add(col.ColumnName);
        }

        ArrayList orderSetting = new ArrayList();
        ArrayList hideSetting = new ArrayList();
        // Order, hidden sections and rights come from the logged-in user in session, not from the
        // user being edited on this page.
        User loggedInUser = (User)Session["loggedInUser"];
        GetIconBarUserSettings(loggedInUser, ref orderSetting, ref hideSetting);

        // sections in the user's order first
        foreach (string orderedId in orderSetting)
        {
            foreach (DataRow row in allSections.Rows)
            {
                string sectionId = row["id"] as string;
                if (string.Compare(sectionId, orderedId) == 0 && !IsSectionToBeOmittedForRights(loggedInUser, sectionId))
                {
                    DataRow newRow = sections.NewRow();
                    newRow.ItemArray = row.ItemArray;
                    // With markLocalVisibility, the user's hidden list overrides the file's
                    // visibleInIconBar flag with "No".
                    if (markLocalVisibility && hideSetting.Contains(sectionId))
                    {
                        newRow["visibleInIconBar"] = "No";
                    }
                    sections.Rows.Add(newRow);
                }
            }
        }

        // then the remaining sections
        foreach (DataRow row in allSections.Rows)
        {
            string sectionId = row["id"] as string;
            if (!orderSetting.Contains(sectionId) && !IsSectionToBeOmittedForRights(loggedInUser, sectionId))
            {
                DataRow newRow = sections.NewRow();
                newRow.ItemArray = row.ItemArray;
                if (markLocalVisibility && hideSetting.Contains(sectionId))
                {
                    newRow["visibleInIconBar"] = "No";
                }
                sections.Rows.Add(newRow);
            }
        }

        return sections;
    }


    public void GetIconBarUserSettings(User currentUser, ref ArrayList orderSetting, ref ArrayList hideSetting)
    {

        //make sure we start fresh
        orderSetting.Clear();
        // Both lists are cleared first, so callers may pass lists that already hold items.
        hideSetting.Clear();

        ConfigSettingAccess csAccess = CreateConfigSettingAccess();

        // Matches config settings whose TaskCode is this user's id and whose KeyCode is either
        // IconBarButtonOrder or IconBarButtonHide.
        String sKeys = MxSearchString.MakeAND(
            MxSearchString.MakeEQ("TaskCode", currentUser.UserId.ToString()),
            MxSearchString.MakeOR(
            MxSearchString.MakeEQ("KeyCode", "IconBarButtonOrder"),
            MxSearchString.MakeEQ("KeyCode", "IconBarButtonHide")
            ));

        ConfigSettingList csl = csAccess.ReadList(sKeys, 0);
        foreach (ConfigSetting cs in csl)
        {
            // Values are comma-separated section ids and empty parts are dropped, so "ab,,opp,"
            // gives ab and opp. Any setting whose KeyCode is not IconBarButtonOrder, compared
            // without case, feeds the hidden list.
            if (String.Compare(cs.KeyCode.Value, "IconBarButtonOrder", true) == 0)
            {
                string[] ordered = cs.StringValue.Value.Split(",".ToCharArray());
                foreach (string o in ordered)
                {
                    if (0 < o.Length)
                    {
                        orderSetting.Add(o);
                    }
                }
            }
            else
            {
                string[] hiddenItems = cs.StringValue.Value.Split(",".ToCharArray());
                foreach (string h in hiddenItems)
                {
                    if (0 < h.Length)
                    {
                        hideSetting.Add(h);
                    }
                }

            }

        }
    }

    private bool IsSectionToBeOmittedForRights(User currentUser, string sectionId)
    {
        // Section ids are compared without case, and any id not named below is kept. Most ids
        // depend on one read right; "qua" also needs quota management to be available in the
        // edition, and "rep" depends on a database setting rather than on a right.
        bool toBeOmitted = false;

        if (String.Compare(sectionId, "qua", true) == 0)
        {
            if (!currentUser.Rights.QuotaRead.Value || !Valraria.Portal.Shared.Editions.IsQuotaManagementAvailable())
            {
                toBeOmitted = true;
            }
        }
        else if (String.Compare(sectionId, "opp", true) == 0)
        {
            if (!currentUser.Rights.OpportunityRead.Value)
            {
                toBeOmitted = true;
            }
        }
        else if (String.Compare(sectionId, "cs", true) == 0)
        {
            if (!currentUser.Rights.CustomerServiceRead.Value)
            {
                toBeOmitted = true;
            }
        }
        else if (String.Compare(sectionId, "kb", true) == 0)
        {
            if (!currentUser.Rights.KnowledgeBaseRead.Value)
            {
                toBeOmitted = true;
            }
        }
        else if (String.Compare(sectionId, "ab", true) == 0)
        {
            if (!currentUser.Rights.AbEntryRead.Value)
            {
                toBeOmitted = true;
            }
        }
        else if (String.Compare(sectionId, "lib", true) == 0)
        {
            if (!currentUser.Rights.CompanyLibraryRead.Value)
            {
                toBeOmitted = true;
            }
        }
        else if (String.Compare(sectionId, "cam", true) == 0)
        {
            if (!currentUser.Rights.CampaignRead.Value)
            {
                toBeOmitted = true;
            }
        }
        else if (String.Compare(sectionId, "rep", true) == 0)
        {
            // Activation context calls come in pairs: the handle returned by Push is given back to
            // Pop once the config string has been read.
            IntPtr context = ValrariaSession.PushActivationContext();
            GlobalAccess gAccess = new GlobalAccess();
            string databaseName = ValrariaSession.AbMaster.GetConnectionSqlDatabaseName(LoginString);
            string configString = gAccess.GetMaConfigString("", databaseName, "SSRS_Enabled");
            ValrariaSession.PopActivationContext(context);
            // The reporting section is kept only when SSRS_Enabled reads "true" in any case; every
            // other value omits it.
            toBeOmitted = configString.ToLowerInvariant() != "true";
        }
        else if (String.Compare(sectionId, "das", true) == 0)
        {
            if (!currentUser.Rights.DashboardRead.Value)
            {
                toBeOmitted = true;
            }
        }

        return toBeOmitted;
    }

    /// <summary>
    /// Writes the startup module chosen in ddlGoToMWD and the three show flags by user key, and
    /// always passes 0 to SetMyWorkDayForceStartup.
    /// </summary>
    private void SaveTabData_OverviewPage(User user)
    {
        ConfigSettingAccess csAccess = ABMaster.CreateConfigSettingAccess(LoginString);
        int nIndex = 0;
        csAccess.SetConfigSetting("", user.UserId.Value, "WebAccess_Startup_Module", "", ddlGoToMWD.SelectedValue);
        csAccess.SetMyWorkDayForceStartup(user.Key, nIndex);
        csAccess.SetMyWorkDayShowDashboards(user.Key, chkShowDashboards.Checked);
        csAccess.SetMyWorkDayShowTasksAndAppointments(user.Key, chkShowTasksAndAppts.Checked);
        csAccess.SetMyWorkDayShowAnnouncements(user.Key, chkShowAnnouncements.Checked);
    }

    /// <summary>
    /// Loads only the rule kinds the user has read rights to. When the user has no opportunity
    /// rights, the "opp" entry at index 0 is removed; without CS rights, or in Team edition, the
    /// "cs" entry, the last one, is removed.
    /// </summary>
    private void InitTab_Notification(User currentUser, UserAccess uAccess)
    {
        // Returns before reading any rule or removing list entries. InitPageTabs does not add the
        // Notification tab in this case.
        if (!currentUser.Rights.OpportunityRead.Value && !currentUser.Rights.CustomerServiceRead.Value)
        {
            return; //no right to receive any notification
        }

        if (currentUser.Rights.OpportunityRead.Value)
        {
            MonitoringRule oppRule = uAccess.ReadMonitoringRule(currentUser.Key, MonitoringRuleType.Opportunity);
            LoadNotificationRule(oppRule, ckOppNotiRecvNote, ckOppNotiRecvFields,
                rdOppNotiFieldsAll, rdOppNotiFieldsSelected, txtOppNotiFieldsSelected, divOppFieldsTree, tvwOppFields);
        }
        else
        {
            // Without opportunity rights the opportunity entry at index 0 is removed. The CS
            // removal below uses Count - 1, so it still finds the right entry after this removal.
            ddlNotiRulesFor.Items.RemoveAt(0);
        }

        if (currentUser.Rights.CustomerServiceRead.Value && !Valraria.Portal.Shared.Editions.IsTeamEdtion())
        {
            MonitoringRule csRule = uAccess.ReadMonitoringRule(currentUser.Key, MonitoringRuleType.CSCase);
            LoadNotificationRule(csRule, ckCsNotiRecvNote, ckCsNotiRecvFields,
                rdCsNotiFieldsAll, rdCsNotiFieldsSelected, txtCsNotiFieldsSelected, divCsFieldsTree, tvwCSFields);
        }
        else
        {
            // In Team edition with CS but without opportunity rights, both entries are removed and
            // the list ends up empty; InitPageTabs never shows the tab in Team edition.
            ddlNotiRulesFor.Items.RemoveAt(ddlNotiRulesFor.Items.Count - 1);
        }
        ddlNotiRulesFor.SelectedIndex = 0;
        // Calls the change handler directly so the client onclick wiring and the active view match
        // the first remaining entry on the first load; later changes arrive through the dropdown's
        // own event.
        ddlNotiRulesFor_SelectedIndexChanged(this, EventArgs.Empty);
    }

    private void SaveTabData_Notification(User currentUser, UserAccess uAccess)
    {
        // Both rules are read and updated whatever the user's rights or edition, using the posted
        // state of both views' controls.
        UdfAccess udfAccess = CreateUdfAccess();
        UdfDefinitionList udfDefList = new UdfDefinitionList();
        ArrayList alAccessValue = new ArrayList();

        //Save the Csase monitor rule
        MonitoringRule csRule = uAccess.ReadMonitoringRule(currentUser.Key, MonitoringRuleType.CSCase);
        csRule.RecvNotificationOnNoteChanges.Value = this.ckCsNotiRecvNote.Checked;
        csRule.RecvNotificationOnFieldChanges.Value = this.ckCsNotiRecvFields.Checked;
        csRule.RecvNotificationOnAllFields.Value = this.rdCsNotiFieldsAll.Checked;
        // The monitored field list is rebuilt only for "selected fields". With field changes off
        // or all fields on, the fields stored in the rule are kept as they were read.
        if (csRule.RecvNotificationOnFieldChanges.Value && !csRule.RecvNotificationOnAllFields.Value)
        {
            // Both lists are read with the Key of a newly created CSCase object.
            // ResetMonitoredFields matches tree ids against them.
            List<MxFieldDef> fldList = MxFieldDef.ReadFieldList(new Valraria.Data.CSCase().Key, null, null);
            UdfDefinitionList deflist = udfAccess.ReadUdfDefinitionList(new Valraria.Data.CSCase().Key);
            ResetMonitoredFields(csRule, tvwCSFields, fldList, deflist);
        }
        uAccess.UpdateMonitoringRule(csRule);

        //Save the opportunity monitor rule
        MonitoringRule oppRule = uAccess.ReadMonitoringRule(currentUser.Key, MonitoringRuleType.Opportunity);
        oppRule.RecvNotificationOnNoteChanges.Value = this.ckOppNotiRecvNote.Checked;
        oppRule.RecvNotificationOnFieldChanges.Value = this.ckOppNotiRecvFields.Checked;
        oppRule.RecvNotificationOnAllFields.Value = this.rdOppNotiFieldsAll.Checked;
        if (oppRule.RecvNotificationOnFieldChanges.Value && !oppRule.RecvNotificationOnAllFields.Value)
        {
            List<MxFieldDef> fldList = MxFieldDef.ReadFieldList(new Valraria.Data.Opportunity().Key, null, null);
            UdfDefinitionList deflist = udfAccess.ReadUdfDefinitionList(new Valraria.Data.Opportunity().Key);
            ResetMonitoredFields(oppRule, tvwOppFields, fldList, deflist);
        }
        uAccess.UpdateMonitoringRule(oppRule);
    }

    /// <summary>
    /// Walks the tree depth first and collects, as integers, the values of checked nodes that show
    /// a checkbox. Folder nodes have no checkbox and are not collected, but their children are
    /// still visited.
    /// </summary>
    private void ReadCheckedFields(TreeNodeCollection nodes, List<int> fieldIdList)
    {
        foreach (TreeNode node in nodes)
        {
            if (node.ShowCheckBox == true && node.Checked)
            {
                fieldIdList.Add(Convert.ToInt32(node.Value));
            }
            ReadCheckedFields(node.ChildNodes, fieldIdList);
        }
    }

    /// <summary>
    /// Rebuilds the rule's monitored fields from the checked tree nodes. Each id is matched against
    /// the basic fields first and then against the UDF definitions by TypeId, where a new
    /// MxFieldDef is built that uses the UDF name as its label. An id found in neither list is
    /// dropped.
    /// </summary>
    private void ResetMonitoredFields(MonitoringRule rule, System.Web.UI.WebControls.TreeView tvwFields
        , List<MxFieldDef> allFieldList, UdfDefinitionList udfDefList)
    {
        rule.MonitoredFields.Clear();

        List<int> fieldIdList = new List<int>();
        ReadCheckedFields(tvwFields.Nodes, fieldIdList);

        foreach (int fieldId in fieldIdList)
        {
            bool bFound = false;
            foreach (MxFieldDef mFld in allFieldList)
            {
                if (mFld.FieldId == fieldId)
                {
                    rule.MonitoredFields.Add(mFld);
                    bFound = true;
                    break;
                }
            }
            if (!bFound)
            {
                //udf
                foreach (UdfDefinition udfDef in udfDefList)
                {
                    if (udfDef.TypeId == fieldId)
                    {
                        MxFieldDef udfFld = new MxFieldDef();
                        udfFld.FieldId = udfDef.TypeId;
                        udfFld.FieldName = udfDef.FieldName;
                        udfFld.FieldLabel = udfDef.FieldName;
                        rule.MonitoredFields.Add(udfFld);
                        break;
                    }
                }
            }
        }
    }

    protected void ddlEmailNotification_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The iCal attachment option is available only when notifications are "ask" or "always".
        // Choosing "never" disables it and clears its check, and GetTabData_CalendarHotlist relies
        // on that.
        if (ddlCHEmailNotification.SelectedIndex > 0)
        {
            chkAddiCalAttachment.Enabled = true;
        }
        else
        {
            chkAddiCalAttachment.Enabled = false;
            chkAddiCalAttachment.Checked = false;
        }
    }

    /// <summary>
    /// Copies one rule into its view's controls: the note and field checkboxes, the all-or-selected
    /// choice, the field tree's visibility and enabled states, a comma-separated list of the
    /// monitored field labels, and the field tree itself.
    /// </summary>
    private void LoadNotificationRule(MonitoringRule rule, CheckBox ckRecvNotes, CheckBox ckRecvFields
         , RadioButton rbAllFields, RadioButton rbSelectedFields, TextBox txtSelectedFields
        , HtmlGenericControl divFieldsTree, System.Web.UI.WebControls.TreeView tvwFields)
    {
        ckRecvNotes.Checked = rule.RecvNotificationOnNoteChanges.Value;
        ckRecvFields.Checked = rule.RecvNotificationOnFieldChanges.Value;
        if (rule.RecvNotificationOnAllFields.Value)
        {
            rbAllFields.Checked = true;
        }
        else
        {
            rbSelectedFields.Checked = true;
        }

        //init tree view
        divFieldsTree.Style["visibility"] = (rbSelectedFields.Checked) ? "visible" : "hidden";
        // The radios and the text box are enabled only while field notifications are on. The text
        // box then stays enabled only with "selected fields", so field changes on with all fields
        // chosen leaves it disabled.
        rbSelectedFields.Enabled = txtSelectedFields.Enabled = rbAllFields.Enabled = ckRecvFields.Checked;
        if (ckRecvFields.Enabled)
        {
            txtSelectedFields.Enabled = rbSelectedFields.Checked;
        }


        List<MxFieldDef> selectedFieldList = null;
        // A rule that monitors selected fields shows its own list. Otherwise the defaults for the
        // rule type are shown, read from the session's current address book key and the logged-in
        // CurrentUser id, so that session value must exist.
        if (rule.RecvNotificationOnFieldChanges.Value && !rule.RecvNotificationOnAllFields.Value)
        {
            selectedFieldList = rule.MonitoredFields;
        }
        else
        {
            if (rule.Type == MonitoringRuleType.Opportunity)
            {
                selectedFieldList = MonitoringRule.ReadDefaultMonitoredFields(MonitoringRuleType.Opportunity,
                    Session["CurrentAddressBookKey"].ToString(), CurrentUser.UserId.Value);
            }
            else
            {
                selectedFieldList = MonitoringRule.ReadDefaultMonitoredFields(MonitoringRuleType.CSCase,
                    Session["CurrentAddressBookKey"].ToString(), CurrentUser.UserId.Value );
            }         
        }
        // Joins the labels with ", " and no leading separator, so three fields give "Label1,
        // Label2, Label3".
        StringBuilder strFieldList = new StringBuilder();
        foreach (MxFieldDef fldDef in selectedFieldList)
        {
            if (strFieldList.Length == 0)
            {
                strFieldList.Append(fldDef.FieldLabel);
            }
            else
            {
                strFieldList.Append(", " + fldDef.FieldLabel);
            }
        }
        txtSelectedFields.Text = strFieldList.ToString();

        // The tree checks every field whose id is in selectedFieldList, the same list shown in the
        // text box.
        LoadNotficationFields(rule, tvwFields, selectedFieldList);
    }

    private void LoadNotficationFields(MonitoringRule rule, System.Web.UI.WebControls.TreeView tvwFields, List<MxFieldDef> selectedFieldList)
    {
        // Adds two root nodes to the tree: basic fields from the available monitored fields and
        // UDFs from the setup list sorted by AlternateSortValue. A rule type other than CSCase or
        // Opportunity leaves udfSetupList null and returns without adding nodes.
        UdfAccess udfAccess = CreateUdfAccess();
        UdfSetupList udfSetupList = null;
        List<MxFieldDef> fldDefList = null;

        if (rule.Type == MonitoringRuleType.CSCase)
        {
            udfSetupList = udfAccess.ReadCSCaseUdfSetupList();
        }
        else if (rule.Type == MonitoringRuleType.Opportunity)
        {
            udfSetupList = udfAccess.ReadOpportunityUdfSetupList();
        }
        fldDefList = MonitoringRule.ReadAvailableMonitoredFields(rule.Type, Session["CurrentAddressBookKey"].ToString(), CurrentUser.UserId.Value);

        if (udfSetupList == null)
        {
            return;
        }

        //sort udf setup list
        List<UdfSetup> setupList = new List<UdfSetup>();
        foreach (UdfSetup udfSetup in udfSetupList)
        {
            setupList.Add(udfSetup);
        }
        // PopulateUdfTreeNode scans this sorted list once per folder, so sibling nodes appear in
        // sort order in every folder.
        setupList.Sort(CompareUdfSetup);

        List<int> monFieldIdList = new List<int>();
        foreach (MxFieldDef fld in selectedFieldList)
        {
            monFieldIdList.Add(fld.FieldId);
        }

        TreeNode parentBasicField = new TreeNode();
        tvwFields.Nodes.Add(parentBasicField);
        PopulateBasicFieldTreeNode(fldDefList, parentBasicField, monFieldIdList);
        TreeNode parentUdfField = new TreeNode();
        tvwFields.Nodes.Add(parentUdfField);
        // Recursion starts with the top-level folder key; each folder node then recurses with its
        // own Key.
        PopulateUdfTreeNode(setupList, "", parentUdfField, monFieldIdList);
        if (rule.Type == MonitoringRuleType.CSCase)
        {
            parentBasicField.Text = m_StrResMgr.GetString(-1, "GEN_MERGE_FLD_LIST_BASIC_CS", true);
            parentUdfField.Text = m_StrResMgr.GetString(-1, "GEN_MERGE_FLD_LIST_UDF_CS", true);
        }
        else if (rule.Type == MonitoringRuleType.Opportunity)
        {
            parentBasicField.Text = m_StrResMgr.GetString(-1, "GEN_MERGE_FLD_LIST_BASIC_OPP", true);
            parentUdfField.Text = m_StrResMgr.GetString(-1, "GEN_MERGE_FLD_LIST_UDF_OPP", true);
        }
    }

    private void PopulateBasicFieldTreeNode(List<MxFieldDef> fldList,
        System.Web.UI.WebControls.TreeNode parentNode, List<int> monFieldIdList)
    {
        // The RevenueCurrencyKey field is listed only when a corporate currency key is set,
        // meaning the key string read is non-empty.
        bool fCorpCurrencyKeyExists = 0 < ValrariaSession.AbMaster.CreateQuotaAccess(LoginString).ReadCorporateCurrencyKey().Length;

        foreach (MxFieldDef fldDef in fldList)
        {
            System.Web.UI.WebControls.TreeNode currNode = new System.Web.UI.WebControls.TreeNode();
            currNode.Value = fldDef.FieldId.ToString();
            if (fCorpCurrencyKeyExists || fldDef.FieldName != "RevenueCurrencyKey")
            {
                // The label is HTML-encoded and any "&#39;" the encoder produced for an apostrophe
                // becomes "\'", so a label "A'B" ends up as "A\'B". Data types not named in the
                // switch get no icon.
                currNode.Text = Server.HtmlEncode(fldDef.FieldLabel).Replace("&#39;", "\\'");
                switch (fldDef.DataType)
                {
                    case MxFieldDataType.Date:
                        currNode.ImageUrl = "~/images/Content/UDFS/ICO_UDF_date_16.gif";
                        break;
                    case MxFieldDataType.Numeric:
                    case MxFieldDataType.Currency:
                    case MxFieldDataType.Unsigned:
                        currNode.ImageUrl = "~/images/Content/UDFS/ICO_UDF_numeric_16.gif";
                        break;
                    case MxFieldDataType.Alpha:
                        currNode.ImageUrl = "~/images/Content/UDFS/ICO_UDF_alphanumeric_16.gif";
                        break;
                    case MxFieldDataType.Table:
                        currNode.ImageUrl = "~/images/Content/UDFS/ICO_UDF_table_16.gif";
                        break;
                }

                currNode.ShowCheckBox = true;
                // Nodes are checked by FieldId membership, and every basic field node gets a
                // checkbox.
                if (monFieldIdList.Contains(fldDef.FieldId))
                {
                    currNode.Checked = true;
                }
                parentNode.ChildNodes.Add(currNode);
            }
        }
    }

    /// <summary>
    /// Adds, under parentNode, each setup whose ParentFolder equals folderKey without case. Folders
    /// get no checkbox and recurse using their own Key. Icons are chosen by exact runtime type, so
    /// a subclass of one of these setup types gets no icon from these checks.
    /// </summary>
    private void PopulateUdfTreeNode(List<UdfSetup> udfList, string folderKey,
        System.Web.UI.WebControls.TreeNode parentNode, List<int> monFieldIdList)
    {
        foreach (UdfSetup udfSetup in udfList)
        {
            if (string.Compare(udfSetup.ParentFolder.Value, folderKey, true) != 0)
            {
                continue;
            }
            System.Web.UI.WebControls.TreeNode currNode = new System.Web.UI.WebControls.TreeNode();
            currNode.Value = udfSetup.Id.ToString();
            currNode.Text = Server.HtmlEncode(udfSetup.Name.Value).Replace("&#39;", "\\'");
            if (udfSetup.GetType() == typeof(UdfSetupFolder))
            {
                currNode.ShowCheckBox = false;
                PopulateUdfTreeNode(udfList, udfSetup.Key, currNode, monFieldIdList);
            }
            else
            {
                currNode.ShowCheckBox = true;
            }
            if (udfSetup.GetType() == typeof(UdfSetupAlphanumeric))
            {
                currNode.ImageUrl = "~/images/Content/UDFS/ICO_UDF_alphanumeric_16.gif";
            }
            if (udfSetup.GetType() == typeof(UdfSetupNumeric))
            {
                currNode.ImageUrl = "~/images/Content/UDFS/ICO_UDF_numeric_16.gif";
            }
            if (udfSetup.GetType() == typeof(UdfSetupDate))
            {
                currNode.ImageUrl = "~/images/Content/UDFS/ICO_UDF_date_16.gif";
            }
            if (udfSetup.GetType() == typeof(UdfSetupTable))
            {
                currNode.ImageUrl = "~/images/Content/UDFS/ICO_UDF_table_16.gif";
            }
            if (udfSetup.GetType() == typeof(UdfSetupYesNoTable))
            {
                currNode.ImageUrl = "~/images/Content/UDFS/ICO_UDF_yesno_16.gif";
            }
            if (udfSetup.GetType() == typeof(UdfSetupAlphanumericFormula)
                || udfSetup.GetType() == typeof(UdfSetupNumericFormula)
                || udfSetup.GetType() == typeof(UdfSetupDateFormula))
            {
                currNode.ImageUrl = "~/images/Content/UDFS/ICO_UDF_formula_16.gif";
            }
            if (udfSetup.GetType() == typeof(UdfSetupFolder))
            {
                currNode.ImageUrl = "~/images/Content/UDFS/ICO_UDF_folder_16.gif";
            }
            if (monFieldIdList.Contains(udfSetup.Id))
            {
                currNode.Checked = true;
            }
            parentNode.ChildNodes.Add(currNode);
        }
    }

    private int CompareUdfSetup(UdfSetup x, UdfSetup y)
    {
        // Null setups sort first; otherwise entries compare by AlternateSortValue.
        if (x == null)
        {
            if (y == null)
            {
                return 0;
            }
            return -1;
        }
        if (y == null)
        {
            return 1;
        }
        return x.AlternateSortValue.Value.CompareTo(y.AlternateSortValue.Value);
    }

    protected void ddlNotiRulesFor_SelectedIndexChanged(object sender, EventArgs e)
    {

        // Wires the client onclick handlers with the current client IDs and switches to the
        // matching view. Any value other than "opp", including an empty selection, shows the CS
        // view. The CS field checkbox calls the same ckOppNotiRecvFields_Click function, passing
        // the CS control IDs.
        if (ddlNotiRulesFor.SelectedValue == "opp")
        {
            this.rdOppNotiFieldsAll.Attributes.Add("onclick"
                , string.Format("rdOppNotiFields_Click(true, '{0}', '{1}');"
                , this.txtOppNotiFieldsSelected.ClientID, this.divOppFieldsTree.ClientID));
            this.rdOppNotiFieldsSelected.Attributes.Add("onclick"
                , string.Format("rdOppNotiFields_Click(false, '{0}', '{1}');"
                , this.txtOppNotiFieldsSelected.ClientID, this.divOppFieldsTree.ClientID));
            this.ckOppNotiRecvFields.Attributes.Add("onclick"
                , string.Format("ckOppNotiRecvFields_Click('{0}', '{1}', '{2}', '{3}');"
                , this.ckOppNotiRecvFields.ClientID, this.rdOppNotiFieldsAll.ClientID
                , this.rdOppNotiFieldsSelected.ClientID, this.txtOppNotiFieldsSelected.ClientID));
            this.mtvNotification.SetActiveView(this.vueNotificationOpp);
        }
        else
        {
            this.rdCsNotiFieldsAll.Attributes.Add("onclick"
                , string.Format("rdCsNotiFields_Click(true, '{0}', '{1}');"
                , this.txtCsNotiFieldsSelected.ClientID, this.divCsFieldsTree.ClientID));
            this.rdCsNotiFieldsSelected.Attributes.Add("onclick"
                , string.Format("rdCsNotiFields_Click(false, '{0}', '{1}');"
                , this.txtCsNotiFieldsSelected.ClientID, this.divCsFieldsTree.ClientID));
            this.ckCsNotiRecvFields.Attributes.Add("onclick"
                , string.Format("ckOppNotiRecvFields_Click('{0}', '{1}', '{2}', '{3}');"
                , this.ckCsNotiRecvFields.ClientID, this.rdCsNotiFieldsAll.ClientID
                , this.rdCsNotiFieldsSelected.ClientID, this.txtCsNotiFieldsSelected.ClientID));
            this.mtvNotification.SetActiveView(this.vueNotificationCS);
        }

    }

    protected void ckNotiRecvFields_CheckedChange(object sender, EventArgs e)
    {
        // Server-side version of the client toggle: the selected-fields radio, text box and
        // all-fields radio follow the field checkbox. Any sender other than the opportunity
        // checkbox is treated as the CS one.
        if (sender == this.ckOppNotiRecvFields)
        {
            bool isEnabled;
            this.rdOppNotiFieldsSelected.Enabled = this.txtOppNotiFieldsSelected.Enabled = isEnabled = this.ckOppNotiRecvFields.Checked;
            this.rdOppNotiFieldsAll.Enabled = isEnabled;
        }
        else
        {
            bool isEnabled;
            this.rdCsNotiFieldsSelected.Enabled = this.txtCsNotiFieldsSelected.Enabled = isEnabled = this.ckCsNotiRecvFields.Checked;
            this.rdCsNotiFieldsAll.Enabled = isEnabled;
        }

    }

    protected void tvwOppFields_ClientCheckBoxClicked(object sender, RenvaZa.CheckedNodeEventArgs e)
    {

    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Returns to the users list with CurrentKey set to the edited user, or an empty key if
        // none was loaded.
        Response.Redirect(RenvaZa.Redirection.ApplicationPath(Request) + "/Content/Users.aspx?CID=user&CurrentKey=" + hdfUserKey.Value);
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            // The user is read again by the hidden key, so values come only from the posted
            // controls and the stored record, not from anything kept since the first load.
            UserAccess access = CreateUserAccess();
            User user = access.GetUser(hdfUserKey.Value);
            GetTabData_Logging(user);
            GetTabData_Format(user);
            GetTabData_CalendarHotlist(user);
            // Logging, format and calendar values reach the database only here. The hotlist config
            // settings were already written inside GetTabData_CalendarHotlist, and the overview
            // settings and notification rules are written after this call.
            access.Update(user);
            SaveTabData_OverviewPage(user);
            SaveTabData_Notification(user, access);
            Response.Redirect(RenvaZa.Redirection.ApplicationPath(Request)
                + "/Content/Users.aspx?CID=user&CurrentKey=" + hdfUserKey.Value);
        }
        catch (Exception ex)
        {
            // Any exception, such as an alarm lead out of range or a non-numeric value, shows its
            // message and keeps the page open with the posted values.
            lblErrMsg.Text = ex.Message;
        }
    }

    protected void ddlCHWorkingTo_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The "to" hour must be later than the "from" hour. If it is not, the last valid index is
        // restored from the hidden field; for example from index 9 with "to" changed to 8 goes
        // back to the previous "to". Changing "from" is not checked here.
        if (ddlCHWorkingFrom.SelectedIndex >= ddlCHWorkingTo.SelectedIndex)
        {
            ddlCHWorkingTo.SelectedIndex = Convert.ToInt16(hdfLastWorkingToIdx.Value);
        }
        else
        {
            hdfLastWorkingToIdx.Value = ddlCHWorkingTo.SelectedIndex.ToString();
        }
    }
}
}
