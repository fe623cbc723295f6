/*
 * Drives the mobile page that creates a new calendar appointment or edits an existing one; which
 * mode applies depends on whether the "key" query value resolves to an appointment. Page_Load
 * loads the user, the access objects and the appointment. DisplayForm then fills the subject,
 * location, resource, priority, time and reminder choices with defaults, and setAttendees builds
 * the user and address-book attendee lists. The picker pages are reached by redirect, so tempSave
 * copies each posted form into a session snapshot and attendee keys go into session keys; on the
 * next load retrieveFromTempSave lays that snapshot over the defaults. The Ok click runs
 * SaveInput, which validates, rebuilds the appointment from hidden inputs, checks working days and
 * conflicts, inserts or updates it, then redirects to an email writer or back to the calendar or
 * the parent record.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Collections.Generic;
using System.Linq;

using Valraria;
using Valraria.Authentication;
using Valraria.Web;
using Valraria.Wireless;
using Valraria.Wireless.Content.ABook;
using Valraria.Data;
using RenvaZa;
using Valraria.Portal.Shared;

namespace Valraria.Wireless.Content.Calendar
{
    /// <summary>
    /// Page for editing an DateActivity
    /// </summary>
    public class TEditAppointment : MaxWirelessPage
    {
        #region Constants
        /// <summary>
        /// Session key under which DisplayForm keeps the path of the page that opened this form;
        /// Cancel and Ok pass it to BackLinkManagement.ProcessURL to find where to return.
        /// </summary>
        private static string BackUrl = "EditApptBackUrl";
        /// <summary>
        /// Session key for the PanelControls snapshot that tempSave writes on every postback and
        /// Page_Load reads back after DisplayForm; Cancel and a completed save remove it, so a
        /// later visit starts from defaults again.
        /// </summary>
        public static string strApptEditSessionId = "__MAX_APPT_EDIT_SESSION__";

        // Object types returned by ObjectType.GetObjectType
        private const int CasoObjId = 2;
        /// <summary>
        /// The three object-type ids here are tested against parent and opened keys to decide
        /// whether the personal/with-entry radio choice is offered, which related address-book
        /// entries are listed, and how the parent label is built.
        /// </summary>
        private const int OappObjId = 3;
        private const int CnttObjId = 4;

        // Appointment RSVP values
        private const int RsvpNone = 1;
        /// <summary>
        /// An appointment whose Rsvp equals RsvpCannotAccept gets no email-notification controls
        /// and skips conflict checking on save; RsvpNone is stamped on every newly inserted
        /// appointment.
        /// </summary>
        private const int RsvpCannotAccept = 2;
        #endregion

        #region Controls
        protected HtmlAnchor ApptEditSaveBtn;
        protected HtmlForm FormEditAppt;
        protected Literal erMsg;
        /// <summary>
        /// Hidden on every load and shown by SaveInput only after it finds a non-working day or a
        /// conflict; when the box is ticked on the next Ok, SaveInput skips both checks and saves.
        /// </summary>
        protected HtmlInputCheckBox chkignoreConflict;
        protected HtmlGenericControl ignoreConflictLabel;
        protected HtmlInputRadioButton radio_personal;
        protected HtmlInputRadioButton radio_AB;
        protected HtmlInputCheckBox checkboxIncludeAB;
        protected HtmlGenericControl labelcheckboxIncludeLead;
        protected HtmlGenericControl labelcheckboxIncludeAB;
        protected HtmlInputText tSubject;
        protected HtmlInputText tLocation;
        protected HtmlAnchor idInviteABs;
        protected HtmlAnchor idInviteUsers;
        protected HtmlInputCheckBox checkboxprivate;
        protected HtmlInputCheckBox checkboxComplete;
        protected HtmlTextArea textNote;
        /// <summary>
        /// Index into subjectList posted by the form; "0" means the placeholder row, in which case
        /// the free text in tSubject is used instead.
        /// </summary>
        protected HtmlInputHidden textSelectedSubject;
        /// <summary>
        /// Index into locationList; "0" is the placeholder row, so SaveInput and AppConflictCheck
        /// fall back to the free text in tLocation.
        /// </summary>
        protected HtmlInputHidden textSelectedLocation;
        /// <summary>
        /// Start date as "yyyy-MM-dd"; SaveInput and lblAvailable_OnClick split it on '-' into
        /// year, month and day parts.
        /// </summary>
        protected HtmlInputHidden textSelectedDate;
        protected HtmlInputHidden textSelectedEndDate;
        /// <summary>
        /// Holds the Ticks of a time on the fixed base day used by fromtimeList; only its hour and
        /// minute are used when the start is composed.
        /// </summary>
        protected HtmlInputHidden textSelectedFrom;
        protected HtmlInputHidden textSelectedUntil;
        /// <summary>
        /// Reminder minutes as text; an empty value is the "none" row and switches email reminders
        /// off in SaveInput.
        /// </summary>
        protected HtmlInputHidden textSelectedReminder;
        protected HtmlInputHidden textSelectedPriority;
        /// <summary>
        /// Resource keys joined with '|'; SaveInput keeps only keys that are also found in
        /// resourcesList.
        /// </summary>
        protected HtmlInputHidden textSelectedResources;
        /// <summary>
        /// Value of the ask-before-notifying choice; Page_Load keeps it in the "_maxAppAskOption_"
        /// session key across postbacks.
        /// </summary>
        protected HtmlInputHidden textSelectedAskOption;
        /// <summary>
        /// Address-book attendee keys joined with '|'; copied into session before any redirect so
        /// setABs can rebuild the list on return.
        /// </summary>
        protected HtmlInputHidden textABKeys;
        /// <summary>
        /// User attendee keys joined with '|'; SaveInput rebuilds CurrentAppt.Users from it, and it
        /// is copied to session before any redirect.
        /// </summary>
        protected HtmlInputHidden textUserKeys;
        /// <summary>
        /// Posts "on" when the all-day box is ticked; any other value means a timed appointment.
        /// </summary>
        protected HtmlInputHidden textAllDay;
        #endregion

        #region Private members
        /// <summary>
        /// The access objects below are all created in Page_Load from the same login string and
        /// stay null until it runs.
        /// </summary>
        private OptionAccess optAccess = null;
        private AbEntryAccess abEntryAccess = null;
        private LeadAccess leadEntryAccess = null;
        private AppointmentAccess apptAccess = null;
        private UserAccess uAccess = null;
        private AddressBookMaster abMaster;
        private String LoginString;
        /// <summary>
        /// Snapshot of posted form values; a fresh instance is created on each load and then
        /// replaced by the session copy when one exists.
        /// </summary>
        private Valraria.Wireless.PanelControls.Appointment.PanelControls pcs;

        // The Activity being added/edited
        protected Appointment CurrentAppt = null;
        // The current logged-in user
        private User CurrentUser = null;
        // Localized strings resource manager
        private StrResourceMgr m_StrMgr;
        // The current record's key
        private Encodable CurrentKey = null;
        // The parent's key
        private Encodable parentKeyOpened = null;

        /// <summary>
        /// Page heading, set in Page_Load to the add or the modify text depending on
        /// NewAppointmentMode.
        /// </summary>
        protected string sTitle = "";
        protected string interfaceStringPersonalApp = "";
        protected string interfaceStringAppWithCurrentEntry = "";
        protected string interfaceStringNewAppt = "";
        protected string interfaceStringDate = "";
        protected string interfaceStringFrom = "";
        protected string interfaceStringUntil = "";
        protected string interfaceStringReminder = "";
        protected string interfaceStringLocation = "";
        protected string interfaceStringResources = "";
        protected string interfaceStringPriorToAppt = "";
        protected string interfaceStringSubj = "";
        protected string interfaceStringNote = "";
        protected string interfaceStringPriority = "";
        protected string interfaceStringCompleted = "";
        protected string interfaceStringPrivate = "";
        protected string interfaceStringOk = "";
        protected string interfaceStringCancel = "";
        protected string interfaceStringOtherField = "";
        protected string interfaceStringOtherUsersAttend = "";
        protected string interfaceStringInviteABAttend = "";
        protected string interfaceStringIncludeAB = "";
        protected string interfaceStringIncludeLead = "";
        protected string interfaceStringEmailNotification = "";
        protected string interfaceStringMsgEmailNotification = "";
        protected string interfaceStringViewAvailable = "";
        protected string interfaceStringIgnoreConflict = "";
        // Attendees Label
        protected string interfaceAttendees = "";
        protected string interfaceAllDay = "";
        protected string interfaceYes = "";
        protected string interfaceNo = "";
        protected string interfaceOn = "";
        protected string interfaceOff = "";

        /// <summary>
        /// Empty means the page does not ask about email notification; PrefillForm sets "1" or "0"
        /// from the user's calendar preference, and later steps may clear it again.
        /// </summary>
        protected string showEmailNotification = string.Empty;

        // Add the variable to determine if it is New button from Left Panel to create new appointment
        protected Boolean NewAppointmentMode = true;
        /// <summary>
        /// Name of the previous back-link page; after a save, the value "blCalApptDetails" causes
        /// the back-link substitution to be cleared.
        /// </summary>
        private string blLastPage = "";

        /// <summary>
        /// Set by SetWarningLabel for group and/or recurring appointments; stays empty otherwise.
        /// </summary>
        protected string warnText = "";
        /// <summary>
        /// True once the restored snapshot shows the personal radio was chosen; it keeps the
        /// with-entry radio from being preselected.
        /// </summary>
        protected bool personalSelected = false;
        protected bool isPrivate = false;
        protected bool isCompleted = false;
        protected bool hasABEntry = false;
        protected bool displayApptPersonal = true;
        /// <summary>
        /// HTML label for the linked entries, built by SetParentLabel; when it is non-empty and
        /// personal was not chosen, Page_Load preselects the with-entry radio.
        /// </summary>
        protected String abName = "";
        /// <summary>
        /// True only when the AUTO_EMAIL_RUN setting has integer value 1; PrefillForm sets it
        /// before PrefillEmailReminder reads it, which is why DisplayForm calls them in that order.
        /// </summary>
        protected bool isEmailServiceRun = false;
        /// <summary>
        /// True when the appointment carries lead keys; it picks the lead label over the
        /// address-book label and adds "isLead=true" to the email link.
        /// </summary>
        protected bool isLead = false;
        protected String strSelectResources = "";
        protected String strNote = "";
        /// <summary>
        /// Created on the first AppConflictCheck call and kept, so SaveInput can read its
        /// ConflictGroups when it builds the conflict message.
        /// </summary>
        protected ConflictCheck cCheck = null;
        /// <summary>
        /// True when the query has fromCalendar=true (any letter case) or when btnOk_OnClick
        /// decides the form was opened from the calendar; it makes the calendar the return page and
        /// is forwarded to picker and email pages.
        /// </summary>
        private bool bFromCalendar = false;

        /// <summary>
        /// Element 0 is a placeholder; posted subject indexes refer to positions in this list, so
        /// it must be filled in the same order on every load.
        /// </summary>
        protected List<string> subjectList = new List<string>();
        /// <summary>
        /// Each element is a two-item ArrayList of display name and key; element 0 is a placeholder
        /// with key "0", the rest are sorted by LocationComparer so indexes stay the same between
        /// render and postback.
        /// </summary>
        protected ArrayList locationList = new ArrayList();
        /// <summary>
        /// Each element is a two-item ArrayList of display name and key, sorted by
        /// ResourceComparer, with no placeholder row.
        /// </summary>
        protected ArrayList resourcesList = new ArrayList();

        protected String currentLocation = "";
        protected String currentSubject = "";
        /// <summary>
        /// Index of the location row to preselect; "0" selects the placeholder.
        /// </summary>
        protected String strSelectedLocationIndex = "0";
        protected String strSelectedSubjectIndex = "0";
        /// <summary>
        /// Resource keys joined with '|' for the form, filled from the appointment, the query or
        /// the snapshot.
        /// </summary>
        protected String strSelectResourcesKeys = "";
        protected String strSelectDate = "";
        protected String strSelectEndDate = "";
        /// <summary>
        /// Ticks of a time that must equal the ticks of one fromtimeList entry for the list to show
        /// a selection; strSelectUntil works the same way for untiltimeList.
        /// </summary>
        protected String strSelectFrom = "";
        protected String strSelectUntil = "";
        /// <summary>
        /// Minutes of the reminder to preselect, as text; blanked when the email service is not
        /// running.
        /// </summary>
        protected String strSelectReminderMinutes = "";
        protected String strSelectPriority = "";
        /// <summary>
        /// Set when an attendee stored on the appointment no longer appears in the rebuilt user or
        /// address-book list; checkUsersABsLeadsForEmailNotification then reports that notification
        /// is needed.
        /// </summary>
        protected bool UserABRemoved = false;


        // Time pull-downs
        protected ArrayList fromtimeList = new ArrayList();
        protected ArrayList untiltimeList = new ArrayList();
        /// <summary>
        /// Each element is a two-item ArrayList of label and minutes as text, in ascending order of
        /// minutes after the "none" row.
        /// </summary>
        protected ArrayList reminderList = new ArrayList();
        protected ArrayList priorityList = new ArrayList();

        /// <summary>
        /// Attendee rows for users and for address-book entries or leads, rebuilt on every load and
        /// sorted by name.
        /// </summary>
        protected List<AttendeeItem> attendeeUserList = new List<AttendeeItem>();
        protected List<AttendeeItem> attendeeABList = new List<AttendeeItem>();
        protected List<AttendeeItem> attendeeList = new List<AttendeeItem>();
        /// <summary>
        /// User keys read from "__max_current_app_user_attendee_keys" on a first load only; on
        /// postbacks it stays empty.
        /// </summary>
        protected String strSelectedUserKeys = "";
        /// <summary>
        /// Keys read once from "__max_current_app_ab_keys" on a first load; setABs merges them with
        /// the session attendee keys.
        /// </summary>
        protected String strSelectedABKeys = "";
        /// <summary>
        /// True when the only user attendee is the calendar owner.
        /// </summary>
        protected bool oneUserAndIsCurrentUser = false;

        /// <summary>
        /// Owner of the calendar the appointment belongs to; it equals CurrentUser unless the page
        /// was opened with fromCalendar=true and another calendar user is in session.
        /// </summary>
        protected User CurrentCalendarUser = null;
        // Message if there is an error
        protected String errorMsg = "";
        protected String currentUserKey = "";
        /// <summary>
        /// Set when the appointment's RSVP is RsvpCannotAccept; PrefillForm hides the notification
        /// options in that case.
        /// </summary>
        protected bool isDeclined = false;
        #endregion


        /// <summary>
        /// State of the all-day box: from the stored appointment in edit mode, or from the snapshot
        /// after a postback.
        /// </summary>
        protected bool isAllDay = false;
        /// <summary>
        /// Loads each label from the session's string resource manager; several labels have their
        /// colon removed or added so the markup can place its own punctuation.
        /// </summary>
        private void SetInterfaceStrings()
        {
            // The resource manager must already be in session; every later step that builds text
            // uses m_StrMgr, so this method has to run first in Page_Load.
            m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];
            this.interfaceStringPersonalApp = m_StrMgr.GetString(-1, "GET_TXT_PERSONAL_APPT", true);
            this.interfaceStringAppWithCurrentEntry = m_StrMgr.GetString(-1, "GEN_APPT_EDIT_APPT_WITH", true);
            this.interfaceStringNewAppt = m_StrMgr.GetString(-1, "GEN_CAL_NEW_APPT", true);
            this.interfaceStringDate = m_StrMgr.GetString(-1, "GEN_CAL_DATE", true);
            this.interfaceStringFrom = m_StrMgr.GetString(-1, "GEN_CAL_FROM", true);
            this.interfaceStringUntil = m_StrMgr.GetString(-1, "GEN_CAL_UNTIL", true);
            this.interfaceStringReminder = m_StrMgr.GetString(-1, "GEN_APPT_EMAIL_REMINDER", true) + ":";
            this.interfaceStringLocation = m_StrMgr.GetString(-1, "GEN_CAL_LOCATION", true);
            this.interfaceStringResources = m_StrMgr.GetString(-1, "GEN_CAL_RESOURCES", true);
            this.interfaceStringPriorToAppt = m_StrMgr.GetString(-1, "GEN_CAL_PRIOR_TO_APPT", true);
            // TrimEnd with an empty character array trims white space, so the subject label loses
            // its colon and trailing spaces before "*: " marks it as required;
            // setMandatoryLabelWithFieldsCheck later rewraps it in red.
            this.interfaceStringSubj = m_StrMgr.GetString(-1, "GEN_CAL_SUBJ", true).Replace(":", "").TrimEnd(new char[] {});
            this.interfaceStringSubj = interfaceStringSubj + "*: ";
            this.interfaceStringNote = m_StrMgr.GetString(-1, "GEN_TXT_NOTES", true);
            this.interfaceStringPriority = m_StrMgr.GetString(-1, "GEN_CAL_PRIORITY", true);

            // The completed and private checkbox labels get the same colon and white-space
            // stripping.
            this.interfaceStringCompleted = m_StrMgr.GetString(-1, "GEN_CAL_COMPLETED", true).Replace(":","").TrimEnd(new char[] { });
            this.interfaceStringPrivate = m_StrMgr.GetString(-1, "GEN_CAL_PRIVATE", true).Replace(":", "").TrimEnd(new char[] { });
            this.interfaceStringOk = m_StrMgr.GetString(-1, "GEN_TXT_SAVE", true);
            this.interfaceStringCancel = m_StrMgr.GetString(-1, "GEN_TXT_CANCEL", true);
            this.interfaceStringOtherField = m_StrMgr.GetString(-1, "GEN_OTHER_FIELDS", true);
            this.interfaceAttendees = m_StrMgr.GetString(-1, "FLD_CAL_ATTENDEES", true) + ":";

            this.interfaceStringIncludeAB = m_StrMgr.GetString(-1, "GEN_APPT_INCLUDE_AB_ENTRY", true);
            this.interfaceStringIncludeLead = m_StrMgr.GetString(-1, "GEN_APPT_INCLUDE_LEAD_ENTRY", true);
            this.interfaceStringEmailNotification = m_StrMgr.GetString(-1, "GEN_APPT_EMAIL_NOTIFICATION", true);
            this.interfaceStringMsgEmailNotification = m_StrMgr.GetString(-1, "MSG_ASK_APPT_EMAIL_NOTIFICATION", true);
            this.interfaceStringViewAvailable = m_StrMgr.GetString(-1, "MNU_TXT_VIEW_AVAILABLE", true);
            this.interfaceStringIgnoreConflict = m_StrMgr.GetString(-1, "GEN_TXT_IGNORE_CONFLICT", true);            
            this.interfaceStringOtherUsersAttend = m_StrMgr.GetString(-1, "MNU_TXT_INVITE_USERS", true);
            this.interfaceStringInviteABAttend = m_StrMgr.GetString(-1, "MNU_TXT_INVITE_AB_ENTRIES", true);

            this.interfaceAllDay = m_StrMgr.GetString(-1, "GEN_CAL_TXT_ALL_DAY_LOW", true);

            this.interfaceYes = m_StrMgr.GetString(-1, "GEN_TXT_YES", true);
            this.interfaceNo = m_StrMgr.GetString(-1, "GEN_TXT_NO", true);
            this.interfaceOn = m_StrMgr.GetString(-1, "GEN_MAXMOBILE_SYNC_ON", true);
            this.interfaceOff = m_StrMgr.GetString(-1, "GEN_MAXMOBILE_SYNC_OFF", true);

            // Binds the page as soon as the labels are loaded, before Page_Load sets the rest of
            // the page state.
            DataBind();
        }


        /// <summary>
        /// Page_Load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            //Get access to the database and check the user
            abMaster = (AddressBookMaster)SessionManagement.CheckAccess(this);
            // Must follow CheckAccess and come before every other step, since it assigns m_StrMgr,
            // which later steps use for titles, lists and messages.
            SetInterfaceStrings();
            // The previous back-link page name is kept so SaveInput can tell whether the form was
            // reached from the appointment details page.
            blLastPage = BackLinkManagement.GetLastPage(this);
            BackLinkManagement.SetSubst(this);
            BackLinkManagement.ClearSubst(this);


            //Create accesses
            LoginString = SessionManagement.LoginString(this);
            // Every access object is bound to the same login string; DisplayForm, the attendee
            // builders and SaveInput all use them.
            optAccess = abMaster.CreateOptionAccess(LoginString);
            apptAccess = abMaster.CreateAppointmentAccess(LoginString);
            abEntryAccess = abMaster.CreateAbEntryAccess(LoginString);
            leadEntryAccess = abMaster.CreateLeadAccess(LoginString);
            uAccess = abMaster.CreateUserAccess(LoginString);
            CurrentUser = SessionManagement.CurrentUser(this);
            currentUserKey = CurrentUser.Key;

            // When no calendar user is in session, the current user is stored under "__cCalu" and
            // used instead.
            CurrentCalendarUser = SessionManagement.CurrentCalendarUser(this);
            if (CurrentCalendarUser == null)
            {
                Session.Add("__cCalu", CurrentUser);
                CurrentCalendarUser = CurrentUser;
            }

            // Only an explicit fromCalendar=true, compared case-insensitively, keeps a calendar
            // user other than the logged-in one.
            if (Request.QueryString["fromCalendar"]!=null && Request.QueryString["fromCalendar"].ToUpperInvariant().Equals("TRUE"))
            {
                bFromCalendar = true;
            }

            // Without the calendar flag the appointment always belongs to the logged-in user, even
            // if another calendar user is in session.
            if (!bFromCalendar)
            {
                CurrentCalendarUser = CurrentUser;
            }

            // Remove first
            Session.Remove("__max_current_app_entry");

            // Is editing an existing appointment?
            try
            {
                // Reading the "key" value or loading the appointment may throw; the empty catch
                // below then leaves CurrentKey null or the page in new mode, so a form without a
                // key opens as a new appointment.
                CurrentKey = new Encodable(this, "key");
                // A key of type 8 opens an existing appointment; any other key stays in CurrentKey
                // and later becomes the parent of a new appointment.
                if (ObjectType.GetObjectType(CurrentKey.Value) == 8) // Appointment
                {
                    CurrentAppt = GetAppointmentByKey(CurrentKey.Value);
                    NewAppointmentMode = false;

                    // The key named an appointment that could not be read for the calendar user,
                    // so the back link is cleared and the user is sent back.
                    if (CurrentAppt == null)
                    {
                        // No match found, so redirect user to this module's start page
                        BackLinkManagement.Clear(this, "blCalApptEditDetails");
                        stringBackUrl = BackLinkManagement.BackUrl;
                        Redirection.MobileRedirect(this, stringBackUrl);
                    }
                    else
                    {
                        // The key is removed at the start of every load, so it only holds the
                        // appointment read on this request.
                        Session["__max_current_app_entry"] = CurrentAppt;
                    }
                }
            }
            catch
            {
            }

            // The parent's key
            try
            {
                // Optional; stays null when the request has no readable parentkey value.
                parentKeyOpened = new Encodable(this, "parentkey");
            }
            catch
            {
            }

            /* record Opened detail for sync " recently Opened"
            *  to know  which objects user has worked with from out of outside
            */
            if (CurrentKey != null)
            {
                // Records the opened key in the session's table of recently opened records.
                MaxData.AddKeyToSessionHashTable(this, CurrentKey.Value);
            }
            // For a new appointment an explicit parentkey wins; otherwise the opened record's key
            // becomes the parent.
            if (NewAppointmentMode)
            {
                if (CurrentAppt == null)
                {
                    CurrentAppt = new Appointment();
                }

                if (parentKeyOpened != null)
                {
                    CurrentAppt.ParentKey.Value = parentKeyOpened.Value;
                }
                else if (CurrentKey != null)
                {
                    CurrentAppt.ParentKey.Value = CurrentKey.Value;
                }
            }

            // Lead keys make the page treat the appointment as a lead appointment for labels,
            // attendees and the email link.
            isLead = CurrentAppt != null && CurrentAppt.LeadKeys.Count > 0;

            // Attendee keys kept in session are read only on a first load after a redirect back;
            // on postbacks the hidden fields carry them instead.
            if (!IsPostBack)
            {
                if (Session["__max_current_app_user_attendee_keys"] != null)
                {
                    strSelectedUserKeys = (string)Session["__max_current_app_user_attendee_keys"];
                }

                // The picked entries are consumed once; removing the key keeps a later load from
                // adding the same entries again.
                if (Session["__max_current_app_ab_keys"] != null)
                {
                    strSelectedABKeys = (string)Session["__max_current_app_ab_keys"];
                    Session.Remove("__max_current_app_ab_keys");
                }
            }

            // A fresh snapshot gives tempSave an object to fill on postback; it is replaced below
            // when session holds an earlier one.
            pcs = new Valraria.Wireless.PanelControls.Appointment.PanelControls();

            if (NewAppointmentMode)
            {
                sTitle = m_StrMgr.GetString(-1, "GEN_APP_ADD_APPOINTMENT", true);
            }
            else
            {
                sTitle = m_StrMgr.GetString(-1, "GEN_APPT_EDIT_MODIFY_APPT", true);
            }
            // Posted values are saved before DisplayForm recomputes defaults, and
            // retrieveFromTempSave lays them back over those defaults.
            if (IsPostBack)
            {
                tempSave();
            }
            DisplayForm();

            try
            {
                // Restoring after DisplayForm lets the user's unsaved entries override the
                // defaults it wrote; any failure here is ignored and the defaults stay.
                if (Session[strApptEditSessionId] != null)
                {
                    pcs = (Valraria.Wireless.PanelControls.Appointment.PanelControls)Session[strApptEditSessionId];
                    retrieveFromTempSave();
                }
            }
            catch (Exception error) { }

            // The calendar passes the clicked slot as year-month-day-hour, so a last part of 14
            // gives a 14:00 start and a 15:00 end; this runs only on a first load, so it never
            // overrides posted values.
            if (!IsPostBack && Request.QueryString["selectedDate"] != null)
            {
                string strDate = Request.QueryString["selectedDate"];
                // With RemoveEmptyEntries four numeric parts are expected; fewer or non-numeric
                // parts throw out of this page load.
                string[] sCleared = strDate.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                DateTime dtSD = new DateTime(int.Parse(sCleared[0]), int.Parse(sCleared[1]), int.Parse(sCleared[2]), int.Parse(sCleared[3]), 0, 0);

                // A slot chosen on the calendar always defaults to one hour.
                DateTime dtED = dtSD.AddHours(1);

                DateTime strStartTime = new DateTime(dtSD.Year, dtSD.Month, dtSD.Day, dtSD.Hour, dtSD.Minute, 0);
                DateTime strEndTime = new DateTime(dtED.Year, dtED.Month, dtED.Day, dtED.Hour, dtED.Minute, 0);                               
                

                string start_dt = strStartTime.ToString("yyyy-MM-dd HH:mm:ss.000");
                string end_dt = strEndTime.ToString("yyyy-MM-dd HH:mm:ss.000");

                
                // Replaces the start that DisplayForm set from the current time.
                CurrentAppt.DateTime.Value = start_dt;

                // Set Duration
                DateTime stDT = DateTime.Parse(start_dt);
                DateTime endDT = DateTime.Parse(end_dt);
                TimeSpan span = endDT - stDT;
                // The end is kept only as a duration, here always 60 minutes.
                CurrentAppt.DurationMinutes.Value = Convert.ToInt32(span.TotalMinutes);

                // Reformats the dates for the form, since the start just changed after PrefillForm
                // formatted the old one.
                DateTime dtA = DateTime.Parse(CurrentAppt.DateTime.DateValue);
                DateTime dtB = dtA;
                if (CurrentAppt.EndDateTime.DateValue.Length > 0)
                {
                    dtB = DateTime.Parse(CurrentAppt.EndDateTime.DateValue);
                }

                this.strSelectDate = String.Format("{0:yyyy-MM-dd}", dtA);
                this.strSelectEndDate =
                    String.Format("{0:yyyy-MM-dd}", dtB);

                DateTime standardFrom = new DateTime(1900, 1, 1, 0, 0, 0);
                // The times are placed on the same fixed base day as the entries of fromtimeList
                // and untiltimeList, so the ticks below match a list entry; 14:00 equals the entry
                // at index 56 (14 × 4).
                DateTime actualFrom = new DateTime(1900, 1, 1, strStartTime.Hour, strStartTime.Minute, 0);
                DateTime actualUntil = new DateTime(1900, 1, 1, strEndTime.Hour, strEndTime.Minute, 0);

                this.strSelectFrom = actualFrom.Ticks.ToString();
                this.strSelectUntil = actualUntil.Ticks.ToString();
            }

            // There is a Location available on the URL.
            if (!IsPostBack && Request.QueryString["selectedLocation"] != null)
            {
                // A location key from the URL, with trailing '|' and spaces removed, is looked up
                // among the locationList keys from index 1; an unknown key leaves the placeholder
                // selected.
                string sSelectedLocation = Request.QueryString["selectedLocation"].TrimEnd("| ".ToCharArray());
                this.strSelectedLocationIndex = "0";
                for (int i = 1; i < locationList.Count; i++)
                {
                    ArrayList oa = (ArrayList)locationList[i];
                    string key = (string)oa[1];
                    if (key == sSelectedLocation)
                    {
                        this.strSelectedLocationIndex = i.ToString();
                        break;
                    }
                }
            }

            // There is a Resources available on the URL.
            if (!IsPostBack && Request.QueryString["selectedResources"] != null)
            {
                // Resource keys from the URL are used as given after trailing '|' and spaces are
                // trimmed; an empty result is ignored.
                string sSelectedResources = Request.QueryString["selectedResources"].TrimEnd("| ".ToCharArray());
                if (sSelectedResources.Length > 0)
                {
                    this.strSelectResourcesKeys = sSelectedResources;
                }
            }

            // After modifying users, save the latest selected attendees.
            if (this.IsPostBack)
            {
                // Keeping the posted attendee keys in session before setAttendees runs makes the
                // rebuilt lists match what the form just showed.
                Session["__max_current_app_ab_attendee_keys"] = textABKeys.Value;
                Session["__max_current_app_user_attendee_keys"] = textUserKeys.Value;
            }


            // Builds both attendee lists; it needs CurrentAppt, the session keys stored just above
            // and CurrentCalendarUser.
            setAttendees();

            // Wraps the subject label in the red required-field style.
            setMandatoryLabelWithFieldsCheck();
            // This runs after DisplayForm, so where one of its branches applies it replaces the
            // displayApptPersonal value that SetParentLabel may have set.
            if (NewAppointmentMode)
            {
                // With no parent key, the opened key decides: only a CasoObjId, OappObjId or
                // CnttObjId key offers the personal choice.
                if (((CurrentAppt.ParentKey.Value).Length == 0) & (CurrentKey != null) && ((CurrentKey.Value).Length > 0))
                {
                    displayApptPersonal = ((ObjectType.GetObjectType(CurrentKey.Value) == CasoObjId)
                                    || (ObjectType.GetObjectType(CurrentKey.Value) == OappObjId)
                                    || (ObjectType.GetObjectType(CurrentKey.Value) == CnttObjId));
                }
                else if (CurrentAppt.ParentKey.Value.Length > 0)
                {
                    // Otherwise the parent key's type decides in the same way.
                    displayApptPersonal = ((ObjectType.GetObjectType(CurrentAppt.ParentKey.Value) == CasoObjId)
                                    || (ObjectType.GetObjectType(CurrentAppt.ParentKey.Value) == OappObjId)
                                        || (ObjectType.GetObjectType(CurrentAppt.ParentKey.Value) == CnttObjId));
                }
            }
            else
            {
                // In edit mode a parent key offers the personal choice only when it is none of the
                // three types; AB or lead attendees without a parent key hide it.
                if (CurrentAppt.ParentKey != null && (CurrentAppt.ParentKey.Value).Length > 0)
                {
                    displayApptPersonal = IsValidPartnerToSwitchToPersonal(CurrentAppt.ParentKey.Value);
                }
                else if (CurrentAppt.AbEntryKeys != null && (CurrentAppt.AbEntryKeys.Count) > 0)
                {
                    displayApptPersonal = false;
                }
                else if (CurrentAppt.LeadKeys != null && CurrentAppt.LeadKeys.Count > 0)
                {
                    displayApptPersonal = false;
                }

                // The stored all-day flag decides the box on every edit load; on postbacks this
                // replaces the value retrieveFromTempSave restored earlier.
                this.isAllDay = (CurrentAppt.IsAllDay.Value == 1);
            }


            // The with-entry radio is preselected when a parent label exists and the user did not
            // pick personal; otherwise personal is preselected.
            if (displayApptPersonal)
            {
                if (abName.Length > 0 && !personalSelected)
                {
                    radio_AB.Checked = true;
                }
                else
                {
                    radio_personal.Checked = true;
                }
            }

            //Ignore Conflict Option
            this.chkignoreConflict.Visible = false;
            // Both the checkbox and its label start hidden on each load; SaveInput shows them only
            // after it finds a non-working day or a conflict.
            this.ignoreConflictLabel.Visible = false;


            // Users without the multi-user permission get no link to the user picker.
            if (!(CurrentUser.Calendar.AddModifyMultiUserAppointments.Value))
            {
                this.idInviteUsers.Visible = false;
            }

            // keep the option to send email notification to attendees after modifying the User Select Control.
            if (IsPostBack)
            {
                // The first postback stores whatever the hidden field holds, even an empty value;
                // later postbacks overwrite it only with a non-empty value, so the choice survives
                // trips through picker pages.
                if (Session["_maxAppAskOption_"] == null)
                {
                    Session["_maxAppAskOption_"] = textSelectedAskOption.Value;
                }
                else
                {
                    if (textSelectedAskOption.Value.Length > 0)
                    {
                        Session["_maxAppAskOption_"] = textSelectedAskOption.Value;
                    }
                }

                // Clearing it on postback stops the page from asking again once the choice is
                // stored.
                showEmailNotification = "";
            }
            else if (Session["_maxAppAskOption_"] != null)
            {
                // On a first load with a stored choice, the stored value is replaced by the
                // preference just computed by PrefillForm and setUsers.
                Session["_maxAppAskOption_"] = showEmailNotification;
            }

            // Subject and location inputs both take the subject field's maximum length.
            tSubject.MaxLength = CurrentAppt.Text.MaximumCharacters;
            tLocation.MaxLength = CurrentAppt.Text.MaximumCharacters;

        }

        /// <summary>
        /// DisplayForm - actually does maximum of work for displaying form upon page load
        /// </summary>
        private void DisplayForm()
        {
            // For new Appointment scenario
            if (CurrentAppt == null)
            {
                // A new appointment starts as an empty object when Page_Load has not created one.
                CurrentAppt = new Appointment();
            }

            // The referrer becomes the return target only on a first load and only when it is not
            // one of the picker pages, so coming back from a picker keeps the original target.
            if (!this.IsPostBack)
            {
                if (Request != null && Request.UrlReferrer != null && Request.UrlReferrer.PathAndQuery.IndexOf("Common/TModifyKeyField.aspx") < 0
                    && Request.UrlReferrer.PathAndQuery.IndexOf("Calendar/TFreeTime.aspx") < 0 && Request.UrlReferrer.PathAndQuery.IndexOf("ABook/TEntryPicker.aspx") < 0)
                {
                    Session[BackUrl] = Request.UrlReferrer.PathAndQuery;
                }
            }

            // Get all Locations
            AppMemberList locations = new AppMemberList();
            // Locations are sorted with LocationComparer so the index order matches between render
            // and postback.
            locations = this.apptAccess.GetAllLocations();
            ArrayList sortedLocations = new ArrayList(locations);
            sortedLocations.Sort(new Valraria.Wireless.Comparers.LocationComparer());
            // insert title in first item
            ArrayList al = new ArrayList();
            // Placeholder row at index 0; its key "0" is what textSelectedLocation posts when
            // nothing is chosen.
            al.Add("&lsaquo;" + m_StrMgr.GetString(-1, "GEN_APP_ENTER_A_LOCATION", true) + "&rsaquo;");
            al.Add("0");
            locationList.Add(al);

            foreach (AppMember element in sortedLocations)
            {
                al = new ArrayList();
                al.Add(element.DisplayName);
                al.Add(element.Key);
                locationList.Add(al);
            }

            // Get all available resources
            AppMemberList resources = new AppMemberList();
            // Resources get no placeholder row; indexes start at the first real resource.
            resources = apptAccess.GetAllResources();
            ArrayList l = new ArrayList(resources);
            l.Sort(new Valraria.Wireless.Comparers.ResourceComparer());
            foreach (AppMember element in l) {
                al = new ArrayList();
                al.Add(element.DisplayName);
                al.Add(element.Key);
                resourcesList.Add(al);
            }

            // Get all priorities
            OptionList od = MaxData.ReadOptionList(this, optAccess, new Appointment().Priority);
            if (od != null && od.Count > 0)
            {
                foreach (Option o in od)
                {
                    if (o.FieldValue.Length == 0)
                    {
                        priorityList.Add("&nbsp");
                    }
                    else
                    {
                        priorityList.Add(o.FieldValue);
                    }
                }
            }

            // New appointments default to a one-hour slot starting at the current time in the
            // logged-in user's time zone.
            if (NewAppointmentMode)
            {
                TimeZoneHelper tzHelper = TimeZoneHelper.GetLoginUserTimeZoneHelper("__cu");
                DateTime dt = tzHelper.ConvertServerTimeToUserTime(DateTime.Now);

                DateTime inputTime = dt;
                // When the daily calendar view stored a day and no key was opened, that day is
                // combined with the current clock time, so a stored day and a clock of 10:20 give
                // a 10:20 start on that day.
                if (Session["__Calendar_Daily_Date__"] != null && CurrentKey == null)
                {
                    inputTime = (DateTime)Session["__Calendar_Daily_Date__"];
                    inputTime = new DateTime(inputTime.Year, inputTime.Month, inputTime.Day, dt.Hour, dt.Minute, dt.Second);

                }
                // The end is one hour after the start; seconds are dropped from both.
                DateTime dtNow = inputTime.AddHours(1);

                DateTime nowStart = new DateTime(inputTime.Year, inputTime.Month, inputTime.Day, inputTime.Hour, inputTime.Minute, 0);
                DateTime nowEnd = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day, dtNow.Hour, dtNow.Minute, 0);

                string start_dt = nowStart.ToString("yyyy-MM-dd HH:mm:ss.000");
                string end_dt = nowEnd.ToString("yyyy-MM-dd HH:mm:ss.000");

                CurrentAppt.DateTime.Value = start_dt;

                // Set Duration
                DateTime stDT = DateTime.Parse(start_dt);
                DateTime endDT = DateTime.Parse(end_dt);
                TimeSpan span = endDT - stDT;
                CurrentAppt.DurationMinutes.Value = Convert.ToInt32(span.TotalMinutes);
                // Set Default Reminder to 0, and Email reminder as Not send.
                CurrentAppt.Email.Value = 0;
                CurrentAppt.LeadEmailMinutes.Value = 0;
            }


            // PrefillForm needs the start and duration set above; PrefillEmailReminder needs
            // isEmailServiceRun from PrefillForm and the reminder minutes; SetParentLabel may then
            // reset displayApptPersonal.
            PrefillForm();
            SetWarningLabel();
            PrefillEmailReminder();
            SetParentLabel();
        }

        /// <summary>
        /// Set all attendees from attendeeUserList and attendeeABList
        /// </summary>
        private void setAttendees()
        {
            // Address-book attendees are built first because setUsers reads attendeeABList when
            // deciding whether to offer email notification.
            setABs();

            setUsers();
        }

        /// <summary>
        /// Builds attendeeUserList from one source: the appointment's stored users, the keys in
        /// strSelectedUserKeys, or the keys kept in session, merging the two key sets when both
        /// exist. Key-based lists gain the calendar owner when missing, and the method ends by
        /// setting UserABRemoved, showEmailNotification and oneUserAndIsCurrentUser.
        /// </summary>
        private void setUsers()
        {
            #region
            // The first region handles the cases without session keys and the second those with
            // them, so only one of the two fills the list.
            if (strSelectedUserKeys.Length == 0)
            {
                // With no selected keys and nothing in session, the stored users are listed; a
                // blank display name falls back to the user id.
                if (CurrentAppt.Users.Count > 0 && Session["__max_current_app_user_attendee_keys"] == null)
                {
                    foreach (AppMember member in CurrentAppt.Users)
                    {
                        string name = member.DisplayName;

                        if (name.Trim().Length == 0)
                        {
                            name = member.Id;
                        }

                        // The fourth argument is false for the calendar owner and for the
                        // organizer, and true for every other user.
                        AttendeeItem attendeeItem = new AttendeeItem(member.Key, name, false, member.Key != CurrentCalendarUser.Key && member.Key != CurrentAppt.Organizer.Value, "../ABook/images/icon_user.png");
                        attendeeUserList.Add(attendeeItem);
                    }
                }
            }
            else // strSelectedUserKeys.Length > 0
            {
                // Selected keys without session keys: each key is resolved to a display name, or
                // to the user id when the name is empty.
                if (Session["__max_current_app_user_attendee_keys"] == null)
                {
                    strSelectedUserKeys = strSelectedUserKeys.TrimEnd("|".ToCharArray());
                    string[] userKeys = strSelectedUserKeys.Split(new string[]{"|"}, StringSplitOptions.RemoveEmptyEntries);

                    UserAccess userAccess = abMaster.CreateUserAccess(LoginString);

                    bool currentUserExist = false;

                    foreach (string key in userKeys)
                    {
                        string name = MaxData.getUserDisplayNameByKey(this, userAccess, key);

                        if (name.Length == 0)
                        {
                            name = MaxData.getUserIDByKey(this, userAccess, key);
                        }
                        if (key == CurrentCalendarUser.Key)
                        {
                            currentUserExist = true;
                        }
                        AttendeeItem attendeeItem = new AttendeeItem(key, name, false, key != CurrentCalendarUser.Key && key != CurrentAppt.Organizer.Value, "../ABook/images/icon_user.png");
                        attendeeUserList.Add(attendeeItem);
                    }

                    // The calendar owner is added when the keys leave them out.
                    if (!currentUserExist)
                    {
                        AttendeeItem attendeeItem = new AttendeeItem(CurrentCalendarUser.Key, CurrentCalendarUser.DisplayName, false, false, "../ABook/images/icon_user.png");
                        attendeeUserList.Add(attendeeItem);
                    }
                }
            }
            #endregion

            #region
            if (strSelectedUserKeys.Length == 0)
            {
                // Session keys alone: the list is rebuilt from them, again adding the owner when
                // absent.
                if (Session["__max_current_app_user_attendee_keys"] != null)
                {
                    string org_key = Session["__max_current_app_user_attendee_keys"] as string;
                    string[] userKeys = org_key.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                    UserAccess userAccess = abMaster.CreateUserAccess(LoginString);

                    bool currentUserExist = false;

                    foreach (string key in userKeys)
                    {
                        string name = MaxData.getUserDisplayNameByKey(this, userAccess, key);

                        if (name.Length == 0)
                        {
                            name = MaxData.getUserIDByKey(this, userAccess, key);
                        }
                        if (key == CurrentCalendarUser.Key)
                        {
                            currentUserExist = true;
                        }
                        AttendeeItem attendeeItem = new AttendeeItem(key, name, false, key != CurrentCalendarUser.Key && key != CurrentAppt.Organizer.Value, "../ABook/images/icon_user.png");
                        attendeeUserList.Add(attendeeItem);
                    }

                    if (!currentUserExist)
                    {
                        AttendeeItem attendeeItem = new AttendeeItem(CurrentCalendarUser.Key, CurrentCalendarUser.DisplayName, false, false, "../ABook/images/icon_user.png");
                        attendeeUserList.Add(attendeeItem);
                    }
                }
            }
            else // strSelectedUserKeys.Length > 0
            {
                if (Session["__max_current_app_user_attendee_keys"] != null)
                {
                    string org_key = Session["__max_current_app_user_attendee_keys"] as string;
                    string[] userKeys = org_key.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                    // Both present: session keys are listed first, then selected keys not already
                    // among them, so session "a|b" and selected "b|c" give a, b and then c.
                    string[] selectUserKeys = strSelectedUserKeys.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                    UserAccess userAccess = abMaster.CreateUserAccess(LoginString);

                    bool currentUserExist = false;

                    foreach (string key in userKeys)
                    {
                        string name = MaxData.getUserDisplayNameByKey(this, userAccess, key);

                        if (name.Length == 0)
                        {
                            name = MaxData.getUserIDByKey(this, userAccess, key);
                        }
                        if (key == CurrentCalendarUser.Key)
                        {
                            currentUserExist = true;
                        }
                        AttendeeItem attendeeItem = new AttendeeItem(key, name, false, key != CurrentCalendarUser.Key && key != CurrentAppt.Organizer.Value, "../ABook/images/icon_user.png");
                        attendeeUserList.Add(attendeeItem);
                    }

                    if (!currentUserExist)
                    {
                        AttendeeItem attendeeItem = new AttendeeItem(CurrentCalendarUser.Key, CurrentCalendarUser.DisplayName, false, false, "../ABook/images/icon_user.png");
                        attendeeUserList.Add(attendeeItem);
                    }

                    foreach (string key in selectUserKeys)
                    {
                        if (!userKeys.Contains(key))
                        {
                            string name = MaxData.getUserDisplayNameByKey(this, userAccess, key);

                            if (name.Length == 0)
                            {
                                name = MaxData.getUserIDByKey(this, userAccess, key);
                            }

                            AttendeeItem attendeeItem = new AttendeeItem(key, name, false, key != CurrentCalendarUser.Key && key != CurrentAppt.Organizer.Value, "../ABook/images/icon_user.png");
                            attendeeUserList.Add(attendeeItem);
                        }
                    }
                }
            }
            #endregion

            // Sort by name
            if (attendeeUserList.Count > 0)
            {
                // Ordered by Name, so the order the keys were added in does not reach the page.
                attendeeUserList = attendeeUserList.OrderBy(o => o.Name).ToList();
            }
            // Add Current User if it is New Appointment
            if (NewAppointmentMode)
            {
                // A new appointment with no users and no selected keys gets the calendar owner as
                // its only user, both on the object and in the list.
                if (CurrentAppt.Users.Count == 0 && strSelectedUserKeys.Length == 0)
                {
                    CurrentAppt.Users.Add(new AppMember(CurrentCalendarUser.Key));
                    AttendeeItem current = new AttendeeItem(CurrentCalendarUser.Key, CurrentCalendarUser.DisplayName,
                        false, false, "../ABook/images/icon_user.png");

                    // Contains relies on AttendeeItem equality, so an equal owner row is not added
                    // twice.
                    if (!attendeeUserList.Contains(current))
                    {
                        attendeeUserList.Add(current);
                    }
                }
            }

            // Judge whether I delete some users or not
            if (attendeeUserList.Count > 0 && CurrentAppt.Users.Count > 0)
            {
                // Any stored user missing from the rebuilt list counts as a removal, which later
                // forces a notification prompt.
                foreach (AppMember member in CurrentAppt.Users)
                {
                    string memberKey = member.Key;
                    bool isMemberStillExist = false;
                    foreach (AttendeeItem item in attendeeUserList)
                    {
                        if (memberKey == item.Key)
                        {
                            isMemberStillExist = true;
                            break;
                        }
                    }
                    if (!isMemberStillExist)
                    {
                        UserABRemoved = true;
                        break;
                    }
                }
            }

            // Judge if users available to notify through email
            if (attendeeUserList.Count < 2 && !UserABRemoved)
            {
                // With at most one user, no removals and no AB attendees, notification is not
                // offered when that user is the logged-in user.
                if (CurrentAppt.AbEntryKeys.Count == 0 || personalSelected)
                {
                    // Reads the first row, so the list is expected to hold at least one user at
                    // this point.
                    if (attendeeUserList[0].Key == CurrentUser.Key && attendeeABList.Count == 0)
                    {
                        showEmailNotification = string.Empty;
                    }
                }
            }

            // Flags the case where the calendar owner is the only user attendee.
            if (attendeeUserList.Count < 2 && attendeeUserList[0].Key == CurrentCalendarUser.Key)
            {
                oneUserAndIsCurrentUser = true;
            }
        }

        /// <summary>
        /// Builds attendeeABList: first the entries related to the appointment's parent (a case or
        /// opportunity's contact and organization), then the stored AB keys, the lead keys, the
        /// session keys, or a merge of session and selected keys. Parent-related rows use pin
        /// icons, and the listed parent key is skipped in later loops so it is not shown twice. It
        /// finishes by setting UserABRemoved when a stored key is missing from the list.
        /// </summary>
        private void setABs()
        {
            // Stays empty unless a parent-related entry is listed, in which case it holds that
            // entry's key.
            string parentKey = string.Empty;

            // Only a non-empty parent key can have related entries.
            if (CurrentAppt.ParentKey.Value != string.Empty)
            {
                AbEntry ContactLinkedToOrg = null;
                // Returns the organization for a case or opportunity parent and puts its contact,
                // if any, into ContactLinkedToOrg; both come back null for other parent types.
                AbEntry OrgEntry = GetRelatedAbEntry(CurrentAppt.ParentKey.Value, ref ContactLinkedToOrg);

                // A linked contact is listed first and its key kept as parentKey so the loops
                // below skip it.
                if (ContactLinkedToOrg != null)
                {
                    parentKey = ContactLinkedToOrg.Key;
                    string nameStr = null;
                    nameStr = ContactLinkedToOrg.FullName.Value;

                    // A null FullName is shown as "[Access Denied]"; otherwise the name is
                    // formatted first name first.
                    if (nameStr == null)
                    {
                        nameStr = "[Access Denied]";
                    }
                    else
                    {
                        nameStr = MaxData.getEntryNameWithFirstNameFirst(ContactLinkedToOrg, true, true);
                    }
                    // Names are HTML-encoded because they are written into markup.
                    nameStr = Server.HtmlEncode(nameStr);
                    // The icon name is the entry's type name without the namespace, so
                    // "Valraria.Data.Contact" becomes "Contact", with "_Lead" appended when
                    // LeadStatus is 1.
                    string tileImgName = ContactLinkedToOrg.GetType().ToString().Replace("Valraria.Data.", "");
                    if (ContactLinkedToOrg.LeadStatus.Value == 1)
                    {
                        tileImgName = tileImgName + "_Lead";
                    }
                    string imageUrl = "../ABook/" + TSearchResults.entryPinImageUrl(tileImgName);
                    // Parent-related rows pass true and then false for the two flags, unlike the
                    // ordinary AB attendees below, which pass true for both.
                    AttendeeItem item = new AttendeeItem(ContactLinkedToOrg.Key, nameStr, true, false, imageUrl);
                    attendeeABList.Add(item);
                }
                else if (IsCaseOrOpportunity(CurrentAppt.ParentKey.Value) && OrgEntry != null)
                {
                    // Without a contact, the organization itself becomes the listed parent entry.
                    parentKey = OrgEntry.Key;
                    string nameStr = null;
                    nameStr = OrgEntry.FullName.Value;

                    if (nameStr == null)
                    {
                        nameStr = "[Access Denied]";
                    }
                    else
                    {
                        nameStr = MaxData.getEntryNameWithFirstNameFirst(OrgEntry, true, true);
                    }
                    nameStr = Server.HtmlEncode(nameStr);

                    string tileImgName = OrgEntry.GetType().ToString().Replace("Valraria.Data.", "");
                    if (OrgEntry.LeadStatus.Value == 1)
                    {
                        tileImgName = tileImgName + "_Lead";
                    }
                    string imageUrl = "../ABook/" + TSearchResults.entryPinImageUrl(tileImgName);
                    AttendeeItem item = new AttendeeItem(OrgEntry.Key, nameStr, true, false, imageUrl);
                    attendeeABList.Add(item);
                }

                // The organization is listed next to the contact only when the parent is none of
                // the three types and the two entries have different ClientId values.
                if (!IsCaseOrOpportunity(CurrentAppt.ParentKey.Value) && OrgEntry != null)
                {
                    if (OrgEntry.ClientId.Value != ContactLinkedToOrg.ClientId.Value)
                    {
                        string nameStr = null;
                        nameStr = OrgEntry.FullName.Value;

                        if (nameStr == null)
                        {
                            nameStr = "[Access Denied]";
                        }
                        else
                        {
                            nameStr = MaxData.getEntryNameWithFirstNameFirst(OrgEntry, true, true);
                            
                        }
                        nameStr = Server.HtmlEncode(nameStr);

                        string tileImgName = OrgEntry.GetType().ToString().Replace("Valraria.Data.", "");
                        if (OrgEntry.LeadStatus.Value == 1)
                        {
                            tileImgName = tileImgName + "_Lead";
                        }
                        string imageUrl = "../ABook/" + TSearchResults.entryPinImageUrl(tileImgName);
                        AttendeeItem item = new AttendeeItem(OrgEntry.Key, nameStr, true, false, imageUrl);
                        attendeeABList.Add(item);
                    }
                }
            }

            // Stored AB keys are used only on a clean first load: no selected keys and no session
            // keys.
            if (strSelectedABKeys.Length == 0 && CurrentAppt.AbEntryKeys.Count > 0 && Session["__max_current_app_ab_attendee_keys"] == null)
            {
                foreach (string element in CurrentAppt.AbEntryKeys)
                {
                    // Skips the parent entry listed above; keys that cannot be read are skipped
                    // too.
                    if (element != parentKey)
                    {
                        AbEntry ab = MaxData.getEntryByKey(abEntryAccess, element);
                        if (ab != null)
                        {
                            string name = null;
                            name = ab.FullName.Value;

                            if (name == null)
                            {
                                name = "[Access Denied]";
                            }
                            else
                            {
                                name = MaxData.getEntryNameWithFirstNameFirst(ab, true, true);
                            }
                            name = Server.HtmlEncode(name);
                            string tileImgName = ab.GetType().ToString().Replace("Valraria.Data.", "");
                            if (ab.LeadStatus.Value == 1)
                            {
                                tileImgName = tileImgName + "_Lead";
                            }
                            // Ordinary attendees use entryImageUrl, while parent-related rows use
                            // entryPinImageUrl.
                            string imageUrl = "../ABook/" + TSearchResults.entryImageUrl(tileImgName);
                            AttendeeItem item = new AttendeeItem(element, name, true, true, imageUrl);
                            attendeeABList.Add(item);

                        }
                    }
                }
            }
            else if (CurrentAppt.LeadKeys.Count > 0)
            {
                // Lead attendees come only from the stored lead keys; they are never merged with
                // session or selected keys.
                foreach (string element in CurrentAppt.LeadKeys)
                {
                    Lead ab = MaxData.getLeadEntryByKey(leadEntryAccess, element);
                    if (ab != null)
                    {
                        string name = null;
                        name = ab.FullName.Value;

                        if (name == null)
                        {
                            name = "[Access Denied]";
                        }
                        else
                        {
                            // Lead names are built from first name, last name and company, so
                            // "First", "Last" and company "Co" give "First Last - Co"; with no
                            // first name the text starts with the last name.
                            name = ab.FirstName.Value;
                            name += name.Length > 0 ? " " + ab.LastName.Value : ab.LastName.Value;
                            name += ab.Company.Value.Length > 0 ? " - " + ab.Company.Value : "";
                        }
                        name = Server.HtmlEncode(name);
                        string tileImgName = ab.GetType().ToString().Replace("Valraria.Data.", "");
                        string imageUrl = "../ABook/" + TSearchResults.entryImageUrl(tileImgName);
                        // Lead rows pass false for both flags.
                        AttendeeItem item = new AttendeeItem(element, name, false, false, imageUrl);
                        attendeeABList.Add(item);

                    }
                }
            }
            else if (strSelectedABKeys.Length == 0 && Session["__max_current_app_ab_attendee_keys"] != null)
            {
                // Session keys alone rebuild the list, as after returning from a picker without a
                // new selection.
                string org_key = Session["__max_current_app_ab_attendee_keys"] as string;
                string[] org_keys = org_key.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string element in org_keys)
                {
                    if (element != parentKey)
                    {
                        AbEntry ab = MaxData.getEntryByKey(abEntryAccess, element);
                        if (ab != null)
                        {
                            string name = null;
                            name = ab.FullName.Value;

                            if (name == null)
                            {
                                name = "[Access Denied]";
                            }
                            else
                            {
                                name = MaxData.getEntryNameWithFirstNameFirst(ab, true, true);
                            }
                            name = Server.HtmlEncode(name);
                            string tileImgName = ab.GetType().ToString().Replace("Valraria.Data.", "");
                            if (ab.LeadStatus.Value == 1)
                            {
                                tileImgName = tileImgName + "_Lead";
                            }
                            string imageUrl = "../ABook/" + TSearchResults.entryImageUrl(tileImgName);
                            AttendeeItem item = new AttendeeItem(element, name, true, true, imageUrl);
                            attendeeABList.Add(item);

                        }
                    }
                }
            }
            else if (strSelectedABKeys.Length > 0 && Session["__max_current_app_ab_attendee_keys"] != null) // Add to existing entries
            {
                // Selected keys plus session keys: the kept keys are listed first, then selected
                // keys not among them.
                strSelectedABKeys = strSelectedABKeys.TrimEnd("|".ToCharArray());
                string[] newAdd_keys = strSelectedABKeys.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                // Starts from the posted hidden field, but is replaced by the session keys, which
                // this branch requires.
                string[] org_keys = textABKeys.Value.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                if (Session["__max_current_app_ab_attendee_keys"] != null)
                {
                    string org_key = Session["__max_current_app_ab_attendee_keys"] as string;
                    org_keys = org_key.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                }

                foreach (string element in org_keys)
                {
                    if (element != parentKey)
                    {
                        AbEntry ab = MaxData.getEntryByKey(abEntryAccess, element);
                        if (ab != null)
                        {
                            string name = null;
                            name = ab.FullName.Value;

                            if (name == null)
                            {
                                name = "[Access Denied]";
                            }
                            else
                            {
                                name = MaxData.getEntryNameWithFirstNameFirst(ab, true, true);
                            }
                            name = Server.HtmlEncode(name);
                            string tileImgName = ab.GetType().ToString().Replace("Valraria.Data.", "");
                            if (ab.LeadStatus.Value == 1)
                            {
                                tileImgName = tileImgName + "_Lead";
                            }
                            string imageUrl = "../ABook/" + TSearchResults.entryImageUrl(tileImgName);
                            AttendeeItem item = new AttendeeItem(element, name, true, true, imageUrl);
                            attendeeABList.Add(item);

                        }
                    }
                }

                foreach (string element in newAdd_keys)
                {
                    // Only keys not already listed are added, so selecting an existing attendee
                    // again creates no duplicate row.
                    if (!org_keys.Contains(element))
                    {
                        AbEntry ab = MaxData.getEntryByKey(abEntryAccess, element);
                        if (ab != null)
                        {
                            string name = null;
                            name = ab.FullName.Value;

                            if (name == null)
                            {
                                name = "[Access Denied]";
                            }
                            else
                            {
                                name = MaxData.getEntryNameWithFirstNameFirst(ab, true, true);
                            }
                            name = Server.HtmlEncode(name);
                            string tileImgName = ab.GetType().ToString().Replace("Valraria.Data.", "");
                            if (ab.LeadStatus.Value == 1)
                            {
                                tileImgName = tileImgName + "_Lead";
                            }
                            string imageUrl = "../ABook/" + TSearchResults.entryImageUrl(tileImgName);
                            AttendeeItem item = new AttendeeItem(element, name, true, true, imageUrl);
                            attendeeABList.Add(item);
                        }
                    }
                }
            }

            // Sort by name
            if (attendeeABList.Count > 0)
            {
                // Sorted by the HTML-encoded name.
                attendeeABList = attendeeABList.OrderBy(o => o.Name).ToList();
            }

            // Judge whether I delete some users or not
            if (attendeeABList.Count > 0 && CurrentAppt.AbEntryKeys.Count > 0)
            {
                // A stored AB key missing from the list marks a removal; lead keys are checked the
                // same way below.
                foreach (string key in CurrentAppt.AbEntryKeys)
                {
                    bool isStillExist = false;
                    foreach (AttendeeItem item in attendeeABList)
                    {
                        if (key == item.Key)
                        {
                            isStillExist = true;
                            break;
                        }
                    }


                    if (!isStillExist)
                    {
                        UserABRemoved = true;
                        break;
                    }
                }
            }
            else if (attendeeABList.Count > 0 && CurrentAppt.LeadKeys.Count > 0)
            {
                foreach (string key in CurrentAppt.LeadKeys)
                {
                    bool isStillExist = false;
                    foreach (AttendeeItem item in attendeeABList)
                    {
                        if (key == item.Key)
                        {
                            isStillExist = true;
                            break;
                        }
                    }


                    if (!isStillExist)
                    {
                        UserABRemoved = true;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Set Reminder before Email
        /// </summary>
        private void PrefillEmailReminder()
        {
            // For Single new Appointment
            if (NewAppointmentMode && CurrentAppt == null)
            {
                // Guards against a null appointment when called in new mode.
                CurrentAppt = new Appointment();
            }
            // Cleared first because the list is rebuilt on every load.
            this.reminderList.Clear();

            // None Option

            ArrayList ar = new ArrayList();
            // The "none" row has an empty value, which SaveInput reads as no reminder.
            ar.Add(m_StrMgr.GetString(-1, "GEN_TXT_OPTION_NONE", true));
            ar.Add("");
            this.reminderList.Add(ar);

            // Initial Value
            ar = new ArrayList();
            // Index 1 holds the zero-minute row; the insertion loop below starts from it.
            ar.Add(0.ToString() + " " + m_StrMgr.GetString(-1, "GEN_TXT_FIELD_MINUTE", true));
            ar.Add("0");
            this.reminderList.Add(ar);

            // 5, 10, 15, 20 minutes
            for (int i = 1; i <= 4; i++)
            {
                // Yields the 5, 10, 15 and 20 minute rows.
                int min = i * 5;

                if (min == 1)
                {
                    String s1 = min.ToString() + " " + m_StrMgr.GetString(-1, "GEN_TXT_MINUTE", true);
                    ArrayList ar1 = new ArrayList();
                    ar1.Add(s1);
                    ar1.Add(min.ToString());
                    this.reminderList.Add(ar1);
                }
                else
                {
                    String s1 = min.ToString() + " " + m_StrMgr.GetString(-1, "GEN_TXT_MINUTES", true);
                    ArrayList ar1 = new ArrayList();
                    ar1.Add(s1);
                    ar1.Add(min.ToString());
                    this.reminderList.Add(ar1);
                }
            }

            // 30 minutes
            String sH30 = "30 " + m_StrMgr.GetString(-1, "GEN_TXT_MINUTES", true);
            ArrayList arH30 = new ArrayList();
            arH30.Add(sH30);
            arH30.Add("30");
            this.reminderList.Add(arH30);

            // 45 minutes
            String sH3045 = "45 " + m_StrMgr.GetString(-1, "GEN_TXT_MINUTES", true);
            ArrayList arH3045 = new ArrayList();
            arH3045.Add(sH3045);
            arH3045.Add("45");
            this.reminderList.Add(arH3045);

            // hours 1 to 12, except 3 and 5
            for (int i = 1; i <= 12; i++)
            {
                // 1 hour
                if (i == 1)
                {
                    // Hour rows hold minutes, so 1 hour is "60" and 12 hours "720"; the switch
                    // below leaves out 3 and 5 hours, giving 1, 2, 4 and 6 to 12.
                    String s1 = i.ToString() + " " + m_StrMgr.GetString(-1, "GEN_TXT_HOUR", true);
                    ArrayList ar1 = new ArrayList();
                    ar1.Add(s1);
                    int hours = i * 60;
                    ar1.Add(hours.ToString());
                    this.reminderList.Add(ar1);
                }
                else
                {
                    switch (i)
                    {
                        case 3:
                            continue;
                        case 5:
                            continue;
                    }

                    String s1 = i.ToString() + " " + m_StrMgr.GetString(-1, "GEN_TXT_HOURS", true);
                    ArrayList ar1 = new ArrayList();
                    ar1.Add(s1);
                    int hours = i * 60;
                    ar1.Add(hours.ToString());
                    this.reminderList.Add(ar1);
                }
            }

            // days 1 to 6
            string tempV = "";
            for (int i = 1; i <= 6; i++)
            {
                if (i == 1)
                {
                    tempV = i.ToString() + " " + m_StrMgr.GetString(-1, "GEN_TXT_DAY", true);
                }
                else
                {
                    tempV = i.ToString() + " " + m_StrMgr.GetString(-1, "GEN_TXT_DAYS", true);
                }

                ArrayList ka = new ArrayList();
                ka.Add(tempV);
                // Days 1 to 6 as minutes, 1440 up to 8640.
                int minutes = i * 60 * 24;
                ka.Add(minutes.ToString());
                this.reminderList.Add(ka);
            }

            // 1 week
            string oneW = "1 " + m_StrMgr.GetString(-1, "GEN_TXT_WEEK", true);
            ArrayList AoneW = new ArrayList();
            AoneW.Add(oneW);
            // One week is 10080 minutes and two weeks 20160, which is the last and largest row.
            int c_1W = 7 * 24 * 60;
            AoneW.Add(c_1W.ToString());
            this.reminderList.Add(AoneW);

            // 2 weeks
            string twoW = "2 " + m_StrMgr.GetString(-1, "GEN_TXT_WEEKS", true);
            ArrayList AtwoW = new ArrayList();
            AtwoW.Add(twoW);
            int c_2W = 2 * 7 * 24 * 60;
            AtwoW.Add(c_2W.ToString());
            this.reminderList.Add(AtwoW);

            // A stored reminder that matches no row is inserted in its sorted place, labelled by
            // getUnitString.
            int remainders = CurrentAppt.LeadEmailMinutes.Value;
            // cell value is not in the list, then insert to the proper place
            ArrayList arFirst = (ArrayList)reminderList[1];
            // The last row is the two-week value, so lastV is 20160.
            ArrayList arLast = (ArrayList)reminderList[reminderList.Count - 1];
            int firstV = int.Parse((string)arFirst[1]);
            int lastV = int.Parse((string)arLast[1]);
            for (int i = 1; i < reminderList.Count - 1; i++)
            {
                ArrayList arCurrent = (ArrayList)reminderList[i];
                ArrayList arNext = (ArrayList)reminderList[i + 1];
                int currentV = int.Parse((string)arCurrent[1]);
                int nextV = int.Parse((string)arNext[1]);

                // A value between two neighbours goes right after the smaller one, so 25 lands
                // after the 20-minute row as "25 minutes"; a value equal to an existing row is not
                // inserted.
                if (remainders > currentV && remainders < nextV)
                {
                    ArrayList arInsert = new ArrayList();
                    arInsert.Add(getUnitString(remainders));
                    arInsert.Add(remainders.ToString());
                    reminderList.Insert(i + 1, arInsert);
                    break;
                }

                else if (remainders < firstV && remainders != 0)
                {
                    ArrayList arInsert = new ArrayList();
                    if (remainders == 1)
                    {
                        arInsert.Add(remainders.ToString() + " " + m_StrMgr.GetString(-1, "GEN_TXT_MINUTE", true));
                    }
                    else
                    {
                        arInsert.Add(getUnitString(remainders));
                    }
                    arInsert.Add(remainders.ToString());
                    reminderList.Insert(i, arInsert);
                    break;
                }
                else if (remainders > lastV)
                {
                    ArrayList arInsert = new ArrayList();
                    arInsert.Add(getUnitString(remainders));
                    arInsert.Add(remainders.ToString());
                    reminderList.Insert(i + 1, arInsert);
                    break;
                }

            }

            // The stored minutes become the selection; they are blanked when the email service is
            // not running, so no reminder shows as chosen.
            strSelectReminderMinutes = remainders.ToString();
            if (isEmailServiceRun == false)
            {
                strSelectReminderMinutes = "";
            }

        }

        /// <summary>
        /// Labels a minute count with the largest unit that divides it evenly, testing weeks
        /// (10080), days (1440) and hours (60) in turn: 20160 gives "2 weeks", 2880 "2 days", 180
        /// "3 hours" and 25 "25 minutes". The plural resource text is used for every count.
        /// </summary>
        private string getUnitString(int appRMin)
        {
            if (appRMin % 10080 == 0)
            {
                int weeks = appRMin / 10080;
                return (weeks.ToString() + " " + m_StrMgr.GetString(-1, "GEN_TXT_WEEKS", true));
            }
            else if (appRMin % 1440 == 0)
            {
                int days = appRMin / 1440;
                return (days.ToString() + " " + m_StrMgr.GetString(-1, "GEN_TXT_DAYS", true));
            }
            else if (appRMin % 60 == 0)
            {
                return ((appRMin / 60).ToString() + " " + m_StrMgr.GetString(-1, "GEN_TXT_HOURS", true));
            }
            else
            {
                return (appRMin.ToString() + " " + m_StrMgr.GetString(-1, "GEN_TXT_MINUTES", true));
            }

        }

        /// <summary>
        /// Fill all the fields that were not entered by the user with default values
        /// </summary>
        private void PrefillForm()
        {
            // Encoded for use inside a JavaScript string literal.
            this.currentSubject = HttpUtility.JavaScriptStringEncode(CurrentAppt.Text.Value);
            // Subject choices come from the option list of the Text field; an empty first option
            // is dropped so it does not sit next to the placeholder.
            OptionList list = optAccess.ReadList(CurrentAppt.Text);
            if (list.Count > 0 && list[0].DisplayValue.Length == 0)
            {
                list.RemoveAt(0);
            }

            // The placeholder at index 0 is what textSelectedSubject posts as "0".
            this.subjectList.Add("&lsaquo;" + m_StrMgr.GetString(-1, "GEN_APP_ENTER_A_SUBJECT", true) + "&rsaquo;");
            if (list != null && list.Count > 0)
            {

                foreach (Option element in list)
                {
                    this.subjectList.Add(element.DisplayValue);
                }

                // The stored subject is preselected when it equals an option; otherwise index 0
                // stays and the subject is shown as free text.
                for (int i = 1; i < this.subjectList.Count; i++)
                {
                    if (CurrentAppt.Text.Value == this.subjectList[i])
                    {
                        this.strSelectedSubjectIndex = i.ToString();
                        break;
                    }
                }
            }

            // Fill in note and location for Modifing
            if (!NewAppointmentMode)
            {
                // The description is read separately from the appointment and JavaScript-encoded
                // for the page.
                this.strNote = apptAccess.GetDescription(CurrentAppt.Key);
                if (strNote != null && strNote.Length > 0)
                {
                    strNote = HttpUtility.JavaScriptStringEncode(strNote);
                }
                // A stored location is either an AppMember, matched by key to a list row, or plain
                // text, which leaves the placeholder selected and fills the free-text box.
                for (int i = 1; i < this.locationList.Count; i++)
                {
                    ArrayList oa = (ArrayList)locationList[i];
                    string key = (string)oa[1];
                    if (CurrentAppt.Locations.Count > 0 && CurrentAppt.Locations[0] is AppMember && key == ((AppMember)CurrentAppt.Locations[0]).Key)
                    {
                        this.strSelectedLocationIndex = i.ToString();
                        break;
                    }
                    else if (CurrentAppt.Locations.Count > 0 && CurrentAppt.Locations[0] is string)
                    {
                        this.strSelectedLocationIndex = "0";
                        this.currentLocation = HttpUtility.JavaScriptStringEncode((string)CurrentAppt.Locations[0]);
                        break;
                    }
                }
            }

            // Set strSelectDate etc
            DateTime dtA = DateTime.Parse(CurrentAppt.DateTime.DateValue);
            // Dates are parsed from the appointment and formatted as yyyy-MM-dd for the form; a
            // missing end date defaults to the start date.
            this.strSelectDate = String.Format("{0:yyyy-MM-dd}", dtA);

            DateTime dtB = dtA;
            if (CurrentAppt.EndDateTime.DateValue.Length > 0)
            {
                dtB = DateTime.Parse(CurrentAppt.EndDateTime.DateValue);
            }
            this.strSelectEndDate = String.Format("{0:yyyy-MM-dd}", dtB);

            // The end time defaults to one hour after the start when the appointment has none.
            DateTime dtC = DateTime.Parse(CurrentAppt.DateTime.TimeValue);
            DateTime dtD = DateTime.Now;
            if (CurrentAppt.EndDateTime.TimeValue.Length != 0)
            {
                dtD = DateTime.Parse(CurrentAppt.EndDateTime.TimeValue);
            }
            else
            {
                dtD = dtC.AddHours(1);
            }

            // Set time list
            this.fromtimeList.Clear();
            // Both time lists are rebuilt on every load.
            this.untiltimeList.Clear();

            // All list times share one fixed base day, so only the hour and minute matter when
            // they are compared and when their ticks are posted.
            DateTime dtTempt = new DateTime(1900, 1, 1, 0, 0, 0);
            DateTime actualFrom = new DateTime(1900, 1, 1, dtC.Hour, dtC.Minute, 0);
            DateTime actualUntil = new DateTime(1900, 1, 1, dtD.Hour, dtD.Minute, 0);

            // 15-Minute
            fromtimeList.Add(dtTempt);
            // 00:00 plus 95 further steps of 15 minutes gives 96 entries from 00:00 to 23:45: four
            // steps per hour, but only three in hour 23.
            untiltimeList.Add(dtTempt);
            int testj = 4;
            for (int i = 0; i < 24; i++)
            {
                if (i == 23)
                {
                    testj = 3;
                }

                for (int j = 0; j < testj; j++)
                {
                    dtTempt = dtTempt.AddMinutes(15);
                    fromtimeList.Add(dtTempt);
                    untiltimeList.Add(dtTempt);
                }
            }

            // A start between two slots is rounded up to the next slot for a new appointment,
            // while an existing one keeps its exact time by inserting it: 09:07 becomes 09:15 when
            // new, and is inserted between 09:00 and 09:15 when editing. A time equal to a slot is
            // left alone.
            for (int i = 0; i < fromtimeList.Count - 1; i++)
            {
                if (actualFrom > (DateTime)fromtimeList[i] && actualFrom < (DateTime)fromtimeList[i + 1])
                {
                    if (NewAppointmentMode)
                    {
                        actualFrom = (DateTime)fromtimeList[i + 1];
                        break;
                    }
                    else
                    {
                        fromtimeList.Insert(i + 1, actualFrom);
                        break;
                    }
                }
            }

            // The end time is handled the same way on untiltimeList.
            for (int i = 0; i < untiltimeList.Count - 1; i++)
            {
                if (actualUntil > (DateTime)untiltimeList[i] && actualUntil < (DateTime)untiltimeList[i + 1])
                {
                    if (NewAppointmentMode)
                    {
                        actualUntil = (DateTime)untiltimeList[i + 1];
                        break;
                    }
                    else
                    {
                        untiltimeList.Insert(i + 1, actualUntil);
                        break;
                    }
                }
            }

            // The selection values are the ticks of those base-day times, which the form posts
            // back in textSelectedFrom and textSelectedUntil.
            this.strSelectFrom = actualFrom.Ticks.ToString();
            this.strSelectUntil = actualUntil.Ticks.ToString();

            if (!NewAppointmentMode)
            {
                // Set Priority
                this.strSelectPriority = HttpUtility.JavaScriptStringEncode(CurrentAppt.Priority.Value);
                // A stored priority missing from the option list is added and the list re-sorted
                // with PriorityComparer, so the saved value can still be shown.
                if (this.strSelectPriority.Length > 0)
                {
                    bool pExist = false;
                    foreach (String s in priorityList)
                    {
                        if (s == (this.strSelectPriority))
                        {
                            pExist = true;
                            break;
                        }
                    }
                    if (pExist == false)
                    {
                        this.priorityList.Add(this.strSelectPriority);
                        this.priorityList.Sort(new PriorityComparer());
                    }
                }

                // Set Resources
                if (CurrentAppt.Resources.Count > 0)
                {
                    // Resource keys are joined with '|' and names with ", "; trailing separators
                    // are trimmed and apostrophes escaped for JavaScript, so two resources give
                    // "k1|k2" and "Room A, Room B".
                    foreach (AppMember member in CurrentAppt.Resources)
                    {
                        this.strSelectResourcesKeys += member.Key + "|";
                        this.strSelectResources += member.DisplayName + ", ";
                    }
                    strSelectResources = strSelectResources.TrimEnd(new char[] { ',', ' ', '|' }).Replace("'", "\\'");
                    strSelectResourcesKeys = strSelectResourcesKeys.TrimEnd(new char[] { ',', ' ', '|' });
                }


                // IsPrivate
                checkboxprivate.Checked = (CurrentAppt.Private.Value == 1) ? true : false;


                // Completed
                checkboxComplete.Checked = (CurrentAppt.Completed.Value == 1) ? true : false;
            }
            // If the email service does not run, do not show the UI Controls
            isEmailServiceRun = false;
            // The email service counts as running only when the AUTO_EMAIL_RUN setting exists with
            // integer value 1; a missing setting means not running.
            ConfigSettingAccess csAccess = abMaster.CreateConfigSettingAccess(LoginString);
            ConfigSettingList csList = csAccess.ReadList(MxSearchString.MakeEQ("KeyCode", "AUTO_EMAIL_RUN"));
            if (csList.Count > 0)
            {
                ConfigSetting cs = csList[0];
                isEmailServiceRun = (cs.IntegerValue.Value == 1);
            }

            // The include-entries checkbox and its lead or AB label show only while the service
            // runs; the blocks below may hide them again.
            checkboxIncludeAB.Visible = isEmailServiceRun;

            if (isLead)
            {
                labelcheckboxIncludeLead.Visible = isEmailServiceRun;
            }
            else
            {
                labelcheckboxIncludeAB.Visible = isEmailServiceRun;
            }

            // Fill in field for Modifing or creating Appointment Related to an AB Entry in the existing Task.
            if ((CurrentAppt.AbEntryKeys != null && CurrentAppt.AbEntryKeys.Count > 0) || ((CurrentKey != null) && NewAppointmentMode))
            {
                // Email value 2 means entries are included in reminders, matching what SaveInput
                // writes; a new appointment opened from a record is treated as having an entry.
                this.checkboxIncludeAB.Checked = (CurrentAppt.Email.Value == 2) ? true : false;
                this.hasABEntry = true;
            }
            else if (CurrentAppt.LeadKeys != null && CurrentAppt.LeadKeys.Count > 0)
            {
                this.checkboxIncludeAB.Checked = (CurrentAppt.Email.Value == 2) ? true : false;
                this.hasABEntry = true;
            }
            else
            {
                // With no AB entries or leads there is nothing to include, so the option is
                // hidden.
                checkboxIncludeAB.Visible = false;
                if (isLead)
                {
                    labelcheckboxIncludeLead.Visible = false;
                }
                else
                {
                    labelcheckboxIncludeAB.Visible = false;
                }
                this.hasABEntry = false;
            }

            // For a new appointment the checkbox follows the user's include-entries preference.
            if ((checkboxIncludeAB.Visible == true) && NewAppointmentMode)
            {
                checkboxIncludeAB.Checked = CurrentUser.Calendar.IncludeAbsInEmailReminders.Value;
            }

            // Add System option as "Ask me before sending email notification";
            if (CurrentUser.Calendar.EmailAppointmentNotification.Value == 0)
            {
                // Preference 0 means never ask, 1 gives "1", and any other value gives "0".
                showEmailNotification = string.Empty;
            }
            else if (CurrentUser.Calendar.EmailAppointmentNotification.Value == 1)
            {
                showEmailNotification = "1";
            }
            else
            {
                showEmailNotification = "0";
            }

            // If an appointment's RSVP is "Cannot Accept", we should not notify email!
            if (CurrentAppt.Rsvp.Value == RsvpCannotAccept)
            {
                // A declined appointment sends no notification, so the prompt and the
                // include-entries controls are hidden and isDeclined is set.
                showEmailNotification = string.Empty;
                checkboxIncludeAB.Visible = false;
                if (isLead)
                {
                    labelcheckboxIncludeLead.Visible = false;
                }
                else
                {
                    labelcheckboxIncludeAB.Visible = false;
                }
                labelcheckboxIncludeAB.Visible = false;

                isDeclined = true;
            }
        }

        /// <summary>
        /// Add parent name to AB field
        /// </summary>
        private void SetParentLabel()
        {
            // There is nothing to label for a new appointment without an opened key, or for an
            // existing one without AB entries; the personal choice is hidden then.
            if ((CurrentKey == null && NewAppointmentMode) || (!NewAppointmentMode && CurrentAppt.AbEntryKeys.Count == 0))
            {
                this.displayApptPersonal = false;
                return;
            }

            char[] trimChars = { ':' };
            // keys is the appointment's own list, so adding to it below also adds the opened key
            // to CurrentAppt.AbEntryKeys.
            ArrayList keys = CurrentAppt.AbEntryKeys;
            ArrayList abNameList = new ArrayList();

            if (CurrentKey != null && NewAppointmentMode)
            {
                keys.Add(CurrentKey.Value);
            }

            // Defaults to the opened key; in edit mode a stored parent key takes over.
            string parentKey = CurrentKey.Value;

            if (!NewAppointmentMode && !string.IsNullOrEmpty(CurrentAppt.ParentKey.Value))
            {
                parentKey = CurrentAppt.ParentKey.Value;
            }


            if (parentKey != null)
            {
                int iGetObjectType = ObjectType.GetObjectType(parentKey);

                // For parents other than CasoObjId and OappObjId, the label lists every entry
                // name, sorted with ABListComparer and separated by "<br />".
                if ((iGetObjectType != CasoObjId) && (iGetObjectType != OappObjId))
                {
                    for (int i = 0; i < keys.Count; i++)
                    {
                        // Each key is expected to resolve to a readable entry here.
                        AbEntry ab = MaxData.getEntryByKey(abEntryAccess, keys[i].ToString());
                        string nameStr = null;
                        nameStr = ab.FullName.Value;

                        if (nameStr == null)
                        {
                            nameStr = "[Access Denied]";
                        }
                        else
                        {
                            nameStr = MaxData.getEntryNameWithFirstNameFirst(ab, true, true);
                        }
                        nameStr = Server.HtmlEncode(nameStr);
                        abNameList.Add(nameStr);
                    }
                    if (abNameList.Count > 0)
                    {
                        abNameList.Sort(new ABListComparer());
                        foreach (String element in abNameList)
                        {
                            this.abName += element + "<br />";
                        }
                    }
                }

                // Get the case number and subject of parent case and set it as the Name on the email sent to user
                if (NewAppointmentMode)
                {
                    // For a new appointment under a case, the label shows the case contact and
                    // organization, then the case number with its organization, the subject and,
                    // when set, the follow-up date.
                    if (iGetObjectType == CasoObjId)
                    {
                        CSCaseAccess ca = abMaster.CreateCSCaseAccess(LoginString);
                        CSCase cObj = MaxData.getCSCaseByKey(ca, parentKey);

                        if (cObj != null)
                        {
                            // Fetch all contacts linked to Case
                            if (!string.IsNullOrEmpty(cObj.ContactKey.Value))
                            {
                                // A Contact is shown as "contact - organization", any other entry
                                // by its own name; a failed lookup falls back to the first AB
                                // key's contact and organization, then to the case's ParentName.
                                try
                                {
                                    AbEntry contact = MaxData.getEntryByKey(abEntryAccess, cObj.ContactKey.Value);
                                    if (contact is Contact)
                                    {
                                        AbEntry Org = MaxData.getEntryByKey(abEntryAccess, ((Contact)contact).ParentKey.Value);
                                        this.abName += MaxData.getEntryNameWithFirstNameFirst(contact, true) +
                                            " - " + MaxData.getEntryNameWithFirstNameFirst(Org, true);
                                    }
                                    else
                                    {
                                        this.abName += MaxData.getEntryNameWithFirstNameFirst(contact, true, true);
                                    }
                                }
                                catch
                                { //If the contact cannot be found
                                    try
                                    { // Contact selected in Appointment edit with Case false That's how ParentKey.Value is set.
                                        Contact org = (Contact)MaxData.getEntryByKey(abEntryAccess, CurrentAppt.AbEntryKeys[0].ToString());
                                        AbEntry Org = MaxData.getEntryByKey(abEntryAccess, org.ParentKey.Value);
                                        this.abName += MaxData.getEntryNameWithFirstNameFirst(org, true) + " - " + MaxData.getEntryNameWithFirstNameFirst(Org, true);
                                    }
                                    catch
                                    {
                                        this.abName += cObj.ParentName.Value;
                                    }
                                }
                            }
                            else
                            {
                                this.abName += cObj.ParentName.Value;
                            }

                            // The collected name text is HTML-encoded in one step before the
                            // markup lines are appended.
                            this.abName = Server.HtmlEncode(abName);
                            // The trailing colon is trimmed from the resource format before the
                            // case number is filled in.
                            this.abName = this.abName + "<br>" + String.Format(m_StrMgr.GetString(-1, "GEN_CASE_NUMBER_FOR", true).Trim().TrimEnd(trimChars), cObj.CaseNumber.Value).Trim().Trim() + " ";
                            this.abName = this.abName + Server.HtmlEncode(MaxData.getEntryNameWithFirstNameFirst(MaxData.getEntryByKey(abEntryAccess, cObj.ParentKey), true));

                            this.abName = this.abName + "<br>" + m_StrMgr.GetString(-1, "GEN_TXT_CASE_SUBJECT", true).Trim() + " ";
                            this.abName = this.abName + Server.HtmlEncode(cObj.Subject.Value);

                            // A deadline that fails to parse is left out of the label.
                            if (0 < cObj.DeadlineDate.Value.Length)
                            {
                                try
                                {
                                    DateTime dt = DateTime.Parse(cObj.DeadlineDate.Value);
                                    this.abName = this.abName + "<br>" + m_StrMgr.GetString(-1, "GEN_TXT_CASE_FOLLOW_UP", true).Trim() + " " + dt.ToShortDateString() + " " + dt.ToShortTimeString();
                                }
                                catch (Exception error) { }
                            }

                        }


                    }
                    else if (iGetObjectType == OappObjId)
                    {
                        // Opportunities follow the same pattern, with the objective in place of
                        // the subject and no deadline line.
                        OpportunityAccess oa = abMaster.CreateOpportunityAccess(LoginString);
                        Opportunity opp = MaxData.getOppEntryByKey(oa, parentKey);

                        if (opp != null)
                        {
                            // Fetch the contact linked to the Opportunity
                            if (!string.IsNullOrEmpty(opp.ContactKey.Value))
                            {
                                try
                                {
                                    AbEntry contact = MaxData.getEntryByKey(abEntryAccess, opp.ContactKey.Value);
                                    if (contact is Contact)
                                    {
                                        AbEntry Org = MaxData.getEntryByKey(abEntryAccess, ((Contact)contact).ParentKey.Value);
                                        this.abName += MaxData.getEntryNameWithFirstNameFirst(contact, true) +
                                            " - " + MaxData.getEntryNameWithFirstNameFirst(Org, true);
                                    }
                                    else
                                    {
                                        this.abName += MaxData.getEntryNameWithFirstNameFirst(contact, true, true);
                                    }
                                }
                                catch
                                { //If the contact cannot be found
                                    try
                                    {
                                        Contact org = (Contact)MaxData.getEntryByKey(abEntryAccess, CurrentAppt.AbEntryKeys[0].ToString());
                                        AbEntry Org = MaxData.getEntryByKey(abEntryAccess, org.ParentKey.Value);
                                        this.abName += MaxData.getEntryNameWithFirstNameFirst(org, true) + " - " + MaxData.getEntryNameWithFirstNameFirst(Org, true);
                                    }
                                    catch
                                    {
                                        this.abName += opp.ParentName.Value;
                                    }
                                }
                            }
                            else
                            {
                                this.abName += opp.ParentName.Value;
                            }

                            this.abName = Server.HtmlEncode(abName);
                            this.abName = this.abName + "<br>" + m_StrMgr.GetString(-1, "GEN_TXT_OPP_FOR", true).Trim().TrimEnd(trimChars) + " ";
                            this.abName = this.abName + Server.HtmlEncode(MaxData.getEntryNameWithFirstNameFirst(MaxData.getEntryByKey(abEntryAccess, opp.ParentKey), true));
                            this.abName = this.abName + "<br>" + m_StrMgr.GetString(-1, "GEN_TXT_OPP_OBJECTIVE", true).Trim() + " ";
                            this.abName = this.abName + Server.HtmlEncode(opp.Objective.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For a case or opportunity key, returns the organization entry taken from the record's
        /// ParentKey and sets ContactEntry to its contact when one is set and can be read. A
        /// missing record, an empty key, a contact-type key or any other type returns null, with
        /// ContactEntry left null.
        /// </summary>
        private AbEntry GetRelatedAbEntry(string ParentKey, ref AbEntry ContactEntry)
        {
            ContactEntry = null;
            if (ParentKey != string.Empty)
            {
                AbEntryAccess AbEntryAccess = abMaster.CreateAbEntryAccess(LoginString);
                switch (ObjectType.GetObjectType(ParentKey))
                {
                    case CasoObjId://Case
                        CSCaseAccess CSCaseAccess = abMaster.CreateCSCaseAccess(LoginString);
                        CSCase CSE = MaxData.getCSCaseByKey(CSCaseAccess, ParentKey);
                        // A case that cannot be read yields null without any contact lookup.
                        if (CSE == null) return null;
                        if (CSE.ContactKey.Value != string.Empty)
                        {
                            // A failed contact lookup is ignored; the organization is still
                            // returned.
                            try
                            {
                                ContactEntry = MaxData.getEntryByKey(AbEntryAccess, CSE.ContactKey.Value);
                            }
                            catch { }
                        }
                        return MaxData.getEntryByKey(AbEntryAccess, CSE.ParentKey);
                    case OappObjId://Opportunity
                        OpportunityAccess OpportunityAccess = abMaster.CreateOpportunityAccess(LoginString);
                        Opportunity OPPE = MaxData.getOppEntryByKey(OpportunityAccess, ParentKey);
                        if (OPPE == null) return null;
                        if (OPPE.ContactKey.Value != string.Empty)
                        {
                            try
                            {
                                ContactEntry = MaxData.getEntryByKey(AbEntryAccess, OPPE.ContactKey.Value);
                            }
                            catch { }
                        }
                        return MaxData.getEntryByKey(AbEntryAccess, OPPE.ParentKey);
                    case CnttObjId://Contact
                        return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the lead with the given key through a new LeadAccess; an empty key returns null.
        /// </summary>
        private Lead GetRelatedLeadEntry(string ParentKey)
        {
            if (ParentKey != string.Empty)
            {
                LeadAccess LeadAccess = abMaster.CreateLeadAccess(LoginString);
                Lead contraEntry = MaxData.getLeadEntryByKey(LeadAccess, ParentKey);
                return contraEntry;
            }
            return null;
        }

        /// <summary>
        /// Returns true for case, opportunity and contact-type keys (all three ids); an empty key
        /// returns false.
        /// </summary>
        private bool IsCaseOrOpportunity(string key)
        {
            return (key != string.Empty && (ObjectType.GetObjectType(key) == CasoObjId ||
                ObjectType.GetObjectType(key) == OappObjId || ObjectType.GetObjectType(key) == CnttObjId));
        }


        /// <summary>
        /// Pin icon URL for an entry, built from its type name without the namespace.
        /// </summary>
        private String getImgPath(AbEntry ab)
        {
            String tileImgName = ab.GetType().ToString().Replace("Valraria.Data.", "");
            String imageUrl = "../ABook/" + TSearchResults.entryPinImageUrl(tileImgName);
            return imageUrl;
        }

        /// <summary>
        /// True only for a non-empty key of a type other than the three ids; Page_Load uses it in
        /// edit mode to decide whether the personal choice is offered.
        /// </summary>
        private bool IsValidPartnerToSwitchToPersonal(string sParentKey)
        {
            if (sParentKey.Length == 0)
            {
                return false;
            }
            return (ObjectType.GetObjectType(sParentKey) != CasoObjId
                && ObjectType.GetObjectType(sParentKey) != OappObjId
                && ObjectType.GetObjectType(sParentKey) != CnttObjId);
        }

        /// <summary>
        /// Set the warning shown for group and recurring appointments
        /// </summary>
        private void SetWarningLabel()
        {
            // Exactly one warning is chosen: several users without recurrence, recurrence with at
            // most one user, or both; a single-user appointment without recurrence gets none.
            if (CurrentAppt.Users.Count > 1 && CurrentAppt.IsRecurring.Value == 0)
            {
                warnText = m_StrMgr.GetString(-1, "MSG_APPT_EDIT_GROUP_MODIFY_WARNING", true);
                return;
            }
            if (CurrentAppt.Users.Count < 2 && CurrentAppt.IsRecurring.Value == 1)
            {
                warnText = m_StrMgr.GetString(-1, "MSG_APPT_EDIT_REC_APPT_MODIFY_WARNING", true);
                return;
            }
            if (CurrentAppt.Users.Count > 1 && CurrentAppt.IsRecurring.Value == 1)
            {
                warnText = m_StrMgr.GetString(-1, "MSG_APPT_EDIT_GROUP_AND_REC_MODIFY_WARNING", true);
            }
        }

        /// <summary>
        /// Event handler for availiable button - displays availiable form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void lblAvailable_OnClick(object sender, EventArgs e)
        {
            // The free-time page receives the same key, parentKey and fromCalendar values, so it
            // can return to this form.
            String strUrl = "";
            if (CurrentKey != null && parentKeyOpened != null)
            {
                strUrl = strUrl + "?key=" + CurrentKey.Value + "&parentKey=" + parentKeyOpened.Value;
            }
            else if (CurrentKey != null)
            {
                strUrl = strUrl + "?key=" + CurrentKey.Value;
            }
            else if (parentKeyOpened != null)
            {
                strUrl = strUrl + "?parentKey=" + parentKeyOpened.Value;
            }

            // The query starts with '?' only when no key was added before.
            string f = bFromCalendar.ToString();
            if (strUrl.Length > 0)
            {
                strUrl = strUrl + "&fromCalendar=" + f;
            }
            else
            {
                strUrl = strUrl + "?fromCalendar=" + f;
            }

            // The query is appended to the free-time page path under the application path.
            strUrl = strAppPath + "/Content/Calendar/TFreeTime.aspx" + strUrl;

            // for Modifying Current Record, the selected users should have higher priority
            if (textUserKeys.Value.Trim().Length > 0)
            {
                // Users currently on the form take priority over stored ones on the free-time
                // page.
                Session["AvailableSelectUsers"] = textUserKeys.Value;
            }

            // The location key is looked up from the posted index; the placeholder "0" sends none.
            if (textSelectedLocation != null && textSelectedLocation.Value != "0")
            {
                int index = Int32.Parse(textSelectedLocation.Value);
                ArrayList oa = (ArrayList)locationList[index];
                strUrl = strUrl + "&selectLocation=" + ((string)oa[1]);
            }
            // Resources
            if (this.strSelectResourcesKeys.Trim().Length > 0)
            {
                strUrl = strUrl + "&selectResources=" + this.strSelectResourcesKeys;
            }

            string selectDate = this.textSelectedDate.Value;
            // The date parts are appended to the URL before they are validated.
            string[] cleared = selectDate.Split(new char[] { '-' });
            string year = cleared[0];
            string month = cleared[1];
            string day = cleared[2];



            strUrl = strUrl + "&y=" + year + "&m=" + month + "&d=" + day;

            int y;
            int m;
            int d;
            try
            {
                // A year shorter than four digits or any part not above zero counts as invalid and
                // shows the date error instead of redirecting.
                if (year.Length < 4)
                {
                    throw (new Exception());
                }
                y = int.Parse(year);
                m = int.Parse(month);
                d = int.Parse(day);
                if (y <= 0 || m <= 0 || d <= 0)
                {
                    throw (new Exception());
                }
            }
            catch (Exception error)
            {
                this.errorMsg = string.Format(m_StrMgr.GetString(-1, "MSG_CS_INVALID_DATE_FORMAT", true), this.interfaceStringDate.TrimEnd(": ".ToCharArray()));
                this.erMsg.Text = "<b style='color:red'>*" + this.errorMsg + "</b>";
                this.erMsg.Visible = true;
                return;
            }

            // Attendee keys are kept in session so setABs and setUsers can rebuild the lists when
            // this form is shown again.
            Session["__max_current_app_ab_attendee_keys"] = textABKeys.Value;
            Session["__max_current_app_user_attendee_keys"] = textUserKeys.Value;

            Redirection.MobileRedirect(this, strUrl);
        }

        /// <summary>
        /// Opens the address-book entry picker with mode=app and the same key, parentKey and
        /// fromCalendar values; attendee keys go to session first so the lists survive the trip.
        /// </summary>
        protected void lblABs_OnClick(object sender, EventArgs e)
        {
            String strUrl = "";
            if (CurrentKey != null && parentKeyOpened != null)
            {
                strUrl = strUrl + "?key=" + CurrentKey.Value + "&parentKey=" + parentKeyOpened.Value;
            }
            else if (CurrentKey != null)
            {
                strUrl = strUrl + "?key=" + CurrentKey.Value;
            }
            else if (parentKeyOpened != null)
            {
                strUrl = strUrl + "?parentKey=" + parentKeyOpened.Value;
            }

            string f = bFromCalendar.ToString();
            if (strUrl.Length > 0)
            {
                strUrl = strUrl + "&fromCalendar=" + f;
            }
            else
            {
                strUrl = strUrl + "?fromCalendar=" + f;
            }

            strUrl = strAppPath + "/Content/ABook/TEntryPicker.aspx" + strUrl;
            strUrl = strUrl + "&mode=app";

            Session["__max_current_app_ab_attendee_keys"] = textABKeys.Value;
            Session["__max_current_app_user_attendee_keys"] = textUserKeys.Value;

            Redirection.MobileRedirect(this, strUrl);
        }

        /// <summary>
        /// Opens the key-field picker for the APP module with the same key, parentKey and
        /// fromCalendar values, saving attendee keys to session first.
        /// </summary>
        protected void lblUser_OnClick(object sender, EventArgs e)
        {
            String strUrl = "";
            if (CurrentKey != null && parentKeyOpened != null)
            {
                strUrl = strUrl + "?key=" + CurrentKey.Value + "&parentKey=" + parentKeyOpened.Value;
            }
            else if (CurrentKey != null)
            {
                strUrl = strUrl + "?key=" + CurrentKey.Value;
            }
            else if (parentKeyOpened != null)
            {
                strUrl = strUrl + "?parentKey=" + parentKeyOpened.Value;
            }

            string f = bFromCalendar.ToString();
            if (strUrl.Length > 0)
            {
                strUrl = strUrl + "&fromCalendar=" + f;
            }
            else
            {
                strUrl = strUrl + "?fromCalendar=" + f;
            }

            strUrl = strAppPath + "/Content/Common/TModifyKeyField.aspx" + strUrl;
            strUrl = strUrl + "&module=APP";

            Session["__max_current_app_ab_attendee_keys"] = textABKeys.Value;
            Session["__max_current_app_user_attendee_keys"] = textUserKeys.Value;

            Redirection.MobileRedirect(this, strUrl);
        }

        /// <summary>
        /// btnCancel_OnClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCancel_OnClick(object sender, System.EventArgs e)
        {
            // Every session key this form uses is removed, so the next visit starts from the
            // stored appointment or from defaults.
            Session.Remove(strApptEditSessionId);
            Session.Remove("__max_current_app_ab_keys");
            Session.Remove("__max_current_app_ab_attendee_keys");
            Session.Remove("__max_current_app_user_attendee_keys");
            Session.Remove("_maxAppAskOption_");

            BackLinkManagement.ClearSubst(this);
            string nextPage = null;
            // Returns to the stored referrer when ProcessURL yields a page, otherwise to the
            // calendar.
            if (Session[BackUrl] != null)
            {
                nextPage = BackLinkManagement.ProcessURL(this, Session[BackUrl] as string);
            }
            if (nextPage != null)
            {
                Redirection.MobileRedirect(this, nextPage);
            }
            else
            {
                Redirection.MobileRedirect(this, UrlManagement.CalendarPage("", "", ""));
            }
        }

        /// <summary>
        /// btnOk_OnClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnOk_OnClick(object sender, System.EventArgs e)
        {
            // Stores the attendee keys before saving, so a redisplay after a failed save rebuilds
            // the same lists.
            Session["__max_current_app_ab_attendee_keys"] = textABKeys.Value;
            Session["__max_current_app_user_attendee_keys"] = textUserKeys.Value;

            try
            {
                BackLinkManagement.ClearSubst(this);
                // nextPage starts empty, so it is null only when ProcessURL returns null, which
                // makes the calendar the return target.
                string nextPage = "";
                if (Session[BackUrl] != null)
                {
                    nextPage = BackLinkManagement.ProcessURL(this, Session[BackUrl] as string);
                }
                // A stored referrer containing openedFromCalendar=True also sends the user back to
                // the calendar after saving.
                if (nextPage !=  null && nextPage.Contains("openedFromCalendar=True"))
                {
                    bFromCalendar = true;
                }
                if (nextPage == null)
                {
                    bFromCalendar = true;
                }
                // SaveInput ends with a redirect; a ThreadAbortException, as raised when a
                // redirect ends the response, is swallowed below, while any other exception shows
                // its message on the form.
                SaveInput();
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception er)
            {
                this.errorMsg = er.Message;
                erMsg.Text = "<b style='color:red'>*" + this.errorMsg + "</b>";
                erMsg.Visible = true;
            }
        }

        /// <summary>
        /// Copies every posted form field into pcs and stores it in session, so the values survive
        /// a redirect to a picker and retrieveFromTempSave can lay them over the defaults.
        /// </summary>
        private void tempSave()
        {
            pcs.strSelectedLocationIndex = textSelectedLocation.Value;
            pcs.strSelectedSubjectIndex = textSelectedSubject.Value;
            pcs.strEnterSubject = tSubject.Value;
            pcs.strEnterLocation = tLocation.Value;
            pcs.strSelectDate = textSelectedDate.Value;
            pcs.strSelectEndDate = textSelectedEndDate.Value;
            pcs.strAllDay = textAllDay.Value;
            pcs.strSelectFrom = textSelectedFrom.Value;
            pcs.strSelectUntil = textSelectedUntil.Value;
            pcs.strSelectReminderMinutes = textSelectedReminder.Value;
            // Priority is stored trimmed, the same way SaveInput writes it.
            pcs.strSelectPriority = textSelectedPriority.Value.Trim();
            pcs.strSelectResourcesKeys = textSelectedResources.Value;
            pcs.isPrivate = checkboxprivate.Checked;
            pcs.isCompleted = checkboxComplete.Checked;
            // Line breaks become the two-character sequences \r and \n, so the note can later be
            // written into a JavaScript string.
            pcs.strNote = textNote.Value.Replace("\r", "\\r").Replace("\n", "\\n");
            // The radio may be absent; pcs then keeps its previous personal choice.
            if (radio_personal != null)
            {
                pcs.personalSelected = radio_personal.Checked;

            }
            pcs.includeAB = this.checkboxIncludeAB.Checked;

            // Written on every postback, replacing the previous snapshot.
            Session[strApptEditSessionId] = pcs;

        }
        /// <summary>
        /// Copies the snapshot into the page fields and checkboxes; Page_Load calls it only after
        /// DisplayForm, so it overrides the defaults written there.
        /// </summary>
        private void retrieveFromTempSave()
        {
            strSelectResources = pcs.strSelectResourcesKeys;
            // JavaScriptStringEncode doubles the backslashes tempSave wrote and the replaces undo
            // that, so a stored "a\nb" (backslash, n) stays "a\nb" for the script.
            strNote = HttpUtility.JavaScriptStringEncode(pcs.strNote).Replace("\\\\r", "\\r").Replace("\\\\n", "\\n");
            currentLocation = HttpUtility.JavaScriptStringEncode(pcs.strEnterLocation);
            // The location and subject indexes are expected to match the lists DisplayForm just
            // rebuilt.
            strSelectedLocationIndex = pcs.strSelectedLocationIndex;

            currentSubject = HttpUtility.JavaScriptStringEncode(pcs.strEnterSubject);
            strSelectedSubjectIndex = pcs.strSelectedSubjectIndex;

            strSelectResourcesKeys = pcs.strSelectResourcesKeys;

            strSelectDate = pcs.strSelectDate;
            strSelectEndDate = pcs.strSelectEndDate;
            // Only "on" counts as all day.
            isAllDay = ((pcs.strAllDay == "on") ? 1 : 0) == 1;
            strSelectFrom = pcs.strSelectFrom;
            strSelectUntil = pcs.strSelectUntil;
            strSelectReminderMinutes = pcs.strSelectReminderMinutes;
            strSelectPriority = HttpUtility.JavaScriptStringEncode(pcs.strSelectPriority);

            isPrivate = pcs.isPrivate;
            isCompleted = pcs.isCompleted;


            this.checkboxprivate.Checked = isPrivate;
            this.checkboxComplete.Checked = isCompleted;

            this.checkboxIncludeAB.Checked = pcs.includeAB;


            // Restoring the radio also sets personalSelected, which Page_Load uses to keep the
            // with-entry radio from being preselected.
            if (radio_personal != null)
            {
                radio_personal.Checked = pcs.personalSelected;
                personalSelected = radio_personal.Checked;
            }

        }

        /// <summary>
        /// Validates, rebuilds the appointment from posted fields, checks working days and
        /// conflicts unless told to ignore them, inserts or updates, saves the note and redirects.
        /// It returns early with an error shown for an invalid date, an end not after the start, or
        /// a scheduling problem; any other exception is shown by the catch at its end.
        /// </summary>
        private void SaveInput()
        {
            try
            {
                // In new mode this replaces CurrentAppt with a fresh object, so values set on it
                // earlier in the request are not carried into the saved appointment.
                ValidateInput();

                // start
                DateTime start = DateTime.Now;
                DateTime end = DateTime.Now;
                try
                {
                    // Since all time are localized and displayed as strings,
                    // we need to get them back as numbers.
                    string selectedDate = this.textSelectedDate.Value;
                    // The start date, end date and tick values all come from hidden fields; any
                    // parse failure shows the date error and stops the save.
                    string[] cleared = selectedDate.Split(new char[] { '-' });
                    string selectedYear = cleared[0];
                    string selectedMonth = cleared[1];
                    string selectedDay = cleared[2];

                    Int64 selectedFrom = Int64.Parse(this.textSelectedFrom.Value);
                    Int64 selectedUntil = Int64.Parse(this.textSelectedUntil.Value);

                    // Only the Hour and Minute of these base-day times are used.
                    DateTime dtFrom = new DateTime(selectedFrom);

                    DateTime dtUntil = new DateTime(selectedUntil);

                    // Start is the chosen date at the From time and end the chosen end date at the
                    // Until time, so one date with 09:00 and 10:30 gives a 90-minute span.
                    start = new DateTime(Int32.Parse(selectedYear), Int32.Parse(selectedMonth), Int32.Parse(selectedDay), dtFrom.Hour, dtFrom.Minute, 0);
                    string selectedEndDate = this.textSelectedEndDate.Value;
                    string[] enDates = selectedEndDate.Split(new char[] { '-' });
                    string selectedEndYear = enDates[0];
                    string selectedEndMonth = enDates[1];
                    string selectedEndDay = enDates[2];
                    end = new DateTime(Int32.Parse(selectedEndYear), Int32.Parse(selectedEndMonth), Int32.Parse(selectedEndDay), dtUntil.Hour, dtUntil.Minute, 0);
                }
                catch (Exception error)
                {
                    this.errorMsg = string.Format(m_StrMgr.GetString(-1, "MSG_CS_INVALID_DATE_FORMAT", true), this.interfaceStringDate.TrimEnd(": ".ToCharArray()));
                    this.erMsg.Text = "<b style='color:red'>*" + this.errorMsg + "</b>";
                    this.erMsg.Visible = true;
                    return;
                }

                // Compose Start DateTime
                string sStart = start.ToString("yyyy-MM-dd HH:mm:ss.000");
                // Formatted in the stored date-time text form; the start is written at once and
                // may be rewritten below.
                string sEnd = end.ToString("yyyy-MM-dd HH:mm:ss.000");

                CurrentAppt.DateTime.Value = sStart;

                DateTime dtTestStart = DateTime.Parse(sStart);
                DateTime dtTestEnd = DateTime.Parse(sEnd);
                // New appointments take all-day from the checkbox and existing ones from their
                // stored flag; either way the span becomes 00:00 to 23:59, so one day gives 1439
                // minutes.
                if (NewAppointmentMode)
                {

                    bool allDayManager = (textAllDay.Value == "on");
                    if (allDayManager)
                    {
                        dtTestStart = new DateTime(dtTestStart.Year, dtTestStart.Month, dtTestStart.Day, 0, 0, 0, 0);
                        dtTestEnd = new DateTime(dtTestEnd.Year, dtTestEnd.Month, dtTestEnd.Day, 23, 59, 0, 0);
                    }
                    // Every new appointment, all-day or not, has its start rewritten through
                    // MaxData.ParseDateTimeToMxDateTime.
                    CurrentAppt.DateTime.Value = MaxData.ParseDateTimeToMxDateTime(dtTestStart, true);

                }
                else if (CurrentAppt.IsAllDay.Value == 1)
                {
                    dtTestStart = new DateTime(dtTestStart.Year, dtTestStart.Month, dtTestStart.Day, 0, 0, 0, 0);
                    dtTestEnd = new DateTime(dtTestEnd.Year, dtTestEnd.Month, dtTestEnd.Day, 23, 59, 0, 0);
                    CurrentAppt.DateTime.Value = MaxData.ParseDateTimeToMxDateTime(dtTestStart, true);
                }


                // An end not after the start stops the save with an error and hides the
                // ignore-conflict option.
                if (dtTestStart.Ticks >= dtTestEnd.Ticks)
                {
                    chkignoreConflict.Checked = false;
                    chkignoreConflict.Visible = false;
                    ignoreConflictLabel.Visible = false;

                    this.errorMsg = m_StrMgr.GetString(-1, "MSG_UNTIL_TIME_MUST_LATER_THAN_FROM_TIME", true);
                    this.erMsg.Text = "<b style='color:red'>*" + this.errorMsg + "</b>";
                    this.erMsg.Visible = true;
                    return;
                }

                TimeSpan span = dtTestEnd - dtTestStart;

                // Only the start and the duration in whole minutes are written here.
                CurrentAppt.DurationMinutes.Value = Convert.ToInt32(span.TotalMinutes);

                // Completed and Private
                CurrentAppt.Completed.Value = checkboxComplete.Checked ? 1 : 0;

                CurrentAppt.Private.Value = checkboxprivate.Checked ? 1 : 0;

                // Save location - Location can be non-selected
                CurrentAppt.Locations.Clear();

                // From drop-down
                if (textSelectedLocation != null && (textSelectedLocation.Value != "0"))
                {
                    // The posted index is read against locationList, which DisplayForm rebuilt in
                    // the same order; index "0" sends the free-text box instead.
                    int index = Int32.Parse(textSelectedLocation.Value);
                    ArrayList oa = (ArrayList)locationList[index];
                    CurrentAppt.Locations.Add(new AppMember((string)oa[1], (string)oa[0]));
                }
                else
                {
                    if (this.tLocation.Value.Length > 0)
                    {
                        // Free-text locations are stored as plain strings, which PrefillForm later
                        // recognises and puts back into the text box.
                        CurrentAppt.Locations.Add(this.tLocation.Value);
                    }
                }

                // Save Resources
                CurrentAppt.Resources.Clear();

                // Resources are cleared and rebuilt from the posted keys; empty parts and keys not
                // in resourcesList are dropped.
                string[] strSelectedResourcesKeys = this.textSelectedResources.Value.Split(new char[] { '|' });

                if (strSelectedResourcesKeys != null && strSelectedResourcesKeys.Length > 0)
                {
                    foreach (string key in strSelectedResourcesKeys)
                    {
                        if (key.Trim().Length > 0)
                        {
                            foreach (ArrayList oa in resourcesList)
                            {
                                string checkKey = (string)oa[1];
                                if (checkKey == key)
                                {
                                    CurrentAppt.Resources.Add(new AppMember(key, (string)oa[0]));
                                    break;
                                }
                            }
                        }

                    }
                }

                if (this.textSelectedPriority != null)
                {
                    // Priority text is stored trimmed; an empty value clears it.
                    CurrentAppt.Priority.Value = this.textSelectedPriority.Value.Trim();
                }

                // Save Subject - Subject can be non-selected
                string subject = "";
                // From list
                if (this.textSelectedSubject != null && this.textSelectedSubject.Value != "0")
                {
                    // A list index picks the subject from subjectList, which must match the
                    // rendered list; otherwise the text box is used, and an empty subject is
                    // stored when both are empty.
                    int index = Int32.Parse(this.textSelectedSubject.Value);
                    subject = this.subjectList[index];
                }
                // From edit-box
                else if (this.tSubject.Value.Length > 0)
                {
                    subject = this.tSubject.Value;
                }

                // Save Note - note can be non-entered
                string enterNote = this.textNote.Value;
                // Written after ValidateInput has already checked the subject's length and
                // mandatory rule.
                CurrentAppt.Text.Value = subject;

                // Save Email Reminder and Select User accounts
                string parentKey = "";
                // The opened key, when present, decides below whether AB keys follow the radio
                // choice.
                if (CurrentKey != null)
                {
                    parentKey = CurrentKey.Value;
                }

                //Added - save AbEntry key only if it is selected via DropDown or if modifying Appt
                if ((displayApptPersonal == true) || ((NewAppointmentMode) && (ObjectType.GetObjectType(parentKey) == CasoObjId))
                   || (ObjectType.GetObjectType(parentKey) == OappObjId))
                {
                    // Where the personal choice applies, personal clears the AB entries and the
                    // other radio replaces them with the posted keys; otherwise non-lead
                    // appointments always take the posted keys, and lead appointments keep their
                    // entries.
                    if (radio_personal.Checked == true)
                    {
                        CurrentAppt.AbEntryKeys.Clear();
                    }
                    else
                    {
                        CurrentAppt.AbEntryKeys.Clear();

                        string tempABKeys = (this.textABKeys.Value).TrimEnd("|".ToCharArray());
                        // Save AB keys
                        if (tempABKeys.Length > 0)
                        {
                            // A trailing '|' was trimmed first, so "k1|k2|" gives two keys.
                            String[] abKeys = tempABKeys.Split(new string[] { "|" }, StringSplitOptions.None);
                            foreach (string key in abKeys)
                            {
                                CurrentAppt.AbEntryKeys.Add(key);
                            }
                        }
                    }
                }
                else if (!isLead)
                {
                    CurrentAppt.AbEntryKeys.Clear();

                    string tempABKeys = (this.textABKeys.Value).TrimEnd("|".ToCharArray());
                    // Save AB keys
                    if (tempABKeys.Length > 0)
                    {
                        String[] abKeys = tempABKeys.Split(new string[] { "|" }, StringSplitOptions.None);
                        foreach (string key in abKeys)
                        {
                            CurrentAppt.AbEntryKeys.Add(key);
                        }
                    }
                }

                if (textSelectedReminder != null && (textSelectedReminder.Value.Length > 0))
                {

                    // With a reminder chosen, email mode is 2 when attendees exist and
                    // include-entries is ticked, otherwise 1; a reminder of "60" with one AB entry
                    // and the box ticked gives mode 2 and 60 minutes.
                    if ((CurrentAppt.AbEntryKeys != null && CurrentAppt.AbEntryKeys.Count > 0) || (CurrentAppt.LeadKeys != null && CurrentAppt.LeadKeys.Count > 0))
                    {
                        if (checkboxIncludeAB.Checked)
                        {
                            CurrentAppt.Email.Value = 2;
                        }
                        else
                        {
                            CurrentAppt.Email.Value = 1;
                        }
                    }
                    else
                    {
                        CurrentAppt.Email.Value = 1;
                    }
                    // A zero reminder stores 0 minutes; a value that is not a number makes
                    // int.Parse throw, which ends the save through the outer catch.
                    bool rM = (int.Parse(this.textSelectedReminder.Value)) == 0;
                    if (!rM)
                    {
                        try
                        {
                            if (CurrentAppt.Email.Value != 0)
                            {
                                int remindM = int.Parse(this.textSelectedReminder.Value);
                                CurrentAppt.LeadEmailMinutes.Value = remindM;
                            }
                        }
                        catch (Exception error)
                        {
                        }
                    }
                    else
                    {
                        CurrentAppt.LeadEmailMinutes.Value = 0;
                    }
                }
                else
                {
                    // No reminder chosen turns email reminders off entirely.
                    CurrentAppt.Email.Value = 0;
                    CurrentAppt.LeadEmailMinutes.Value = 0;
                }

                // Users are rebuilt only when the form posted user keys; otherwise the stored list
                // stays.
                string tempUserKeys = (textUserKeys.Value).TrimEnd("|".ToCharArray());

                if (tempUserKeys.Length > 0)
                {
                    string[] userKeys = tempUserKeys.Split(new string[] { "|" }, StringSplitOptions.None);
                    CurrentAppt.Users.Clear();

                    foreach (string userKey in userKeys)
                    {
                        string userName = MaxData.getUserDisplayNameByKey(this, uAccess, userKey);
                        // A missing display name falls back to the user's id when the user can be
                        // read.
                        if ((userName == null) || (userName.Length == 0))
                        {
                            User user = MaxData.GetUserByID(uAccess, MaxData.getUserIDByKey(this, uAccess, userKey));
                            if (user != null)
                            {
                                userName = user.Id;
                            }
                        }

                        AppMember appMember = new AppMember(userKey, userName);
                        // The calendar owner is kept first in the list.
                        if (appMember.Key == CurrentCalendarUser.Key)
                        {
                            CurrentAppt.Users.Insert(0, appMember);
                        }
                        else
                        {
                            CurrentAppt.Users.Add(appMember);
                        }
                    }
                }

                // For new Appointment which user is none
                if (NewAppointmentMode && CurrentAppt.Users.Count == 0)
                {
                    // Every new appointment has at least the calendar owner as a user.
                    CurrentAppt.Users.Add(new AppMember(CurrentCalendarUser.Key));
                }

                // With the ignore box unticked, working days and conflicts are checked, and any
                // problem stops the save so the user can tick the box and save again.
                if (!chkignoreConflict.Checked)
                {

                    // Users working day
                    bool ifPast = false;
                    String ifSchedulingException = "";
                    // Only users posted in textUserKeys are checked against the start's weekday;
                    // names of those not working that day are collected for the message.
                    if (tempUserKeys.Length > 0)
                    {
                        string[] userKeysASARRAY = tempUserKeys.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                        string workUsers = "";

                        foreach (string userKey in userKeysASARRAY)
                        {
                            if (!MaxData.isWorkingDayForUser(uAccess, userKey, dtTestStart.DayOfWeek))
                            {
                                // The user record is expected to be readable for every key checked
                                // here.
                                User user = MaxData.GetUserByID(uAccess, MaxData.getUserIDByKey(null, uAccess, userKey));
                                workUsers += Server.HtmlEncode(user.DisplayName) + ", ";
                                ifPast = true;
                            }
                        }

                        if (ifPast)
                        {
                            workUsers = workUsers.TrimEnd(", ".ToCharArray());
                            // The message lists the names without the trailing ", ".
                            ifSchedulingException = string.Format("<b style='color:red'>" + m_StrMgr.GetString(-1, "MSG_FREE_TIME_NO_WORK_DAY", true).Trim() + "</b>", workUsers);
                        }
                    }

                    bool Other = false;
                    // Declined appointments are not checked
                    if (CurrentAppt.Rsvp.Value != RsvpCannotAccept)
                    {
                        // Conflict checking can be turned off by user, skip it if the user does not want it
                        if (CurrentUser.Calendar.IgnoreConflictChecking.Value != 1)
                        {
                            // AppConflictCheck returns false on a conflict; the check is skipped
                            // for declined appointments and when the user turned conflict checking
                            // off.
                            if (!AppConflictCheck(CurrentAppt, dtTestStart, dtTestEnd))
                            {
                                Other = true;
                                if (cCheck.ConflictGroups != null)
                                {
                                    // Build the error message
                                    errorMsg = "<b style='color:red'>" + m_StrMgr.GetString(-1, "MSG_APPT_WARN_CONFLICT", true) + "<br></b>";
                                    // One line per conflict group, each followed by "<br> ".
                                    foreach (ConflictRecordGroup Group in cCheck.ConflictGroups.Values)
                                        errorMsg += Group.GetCCMessage(false, m_StrMgr) + "<br> ";
                                    // Remove extra "<br>"
                                    errorMsg = errorMsg.TrimEnd("<br>".ToCharArray());
                                }
                            }
                        }
                    }

                    if (Other)
                    {
                        // The working-day message comes first, the conflict message after a
                        // "<br>".
                        if (ifSchedulingException.Length > 0)
                        {
                            ifSchedulingException = ifSchedulingException + "<br>" + errorMsg;
                        }
                        else
                        {
                            ifSchedulingException += errorMsg;
                        }
                    }


                    if (ifPast || Other)
                    {
                        // Showing the checkbox lets the next Ok bypass both checks.
                        chkignoreConflict.Visible = true;
                        ignoreConflictLabel.Visible = true;

                        this.erMsg.Text = ifSchedulingException;
                        this.erMsg.Visible = true;
                        return;
                    }
                }
                else
                {
                    // User ignore conflict checking option, if its new appointment and its for a personal user
                    if (NewAppointmentMode)
                    {
                        // When checks are ignored, a new personal appointment under a case or
                        // opportunity loses its parent key, so it is saved without the related
                        // record.
                        if (ObjectType.GetObjectType(parentKey) == CasoObjId || ObjectType.GetObjectType(parentKey) == OappObjId)
                        {
                            // Its Personal Appt, so no attendee (Parent key empty)
                            if (displayApptPersonal && radio_personal.Checked)
                            {
                                CurrentAppt.ParentKey.Value = "";
                            }

                        }
                    }
                }

                if (NewAppointmentMode)
                {
                    // A new appointment starts with no RSVP and the calendar owner as organizer;
                    // IsAllDay comes from the checkbox.
                    CurrentAppt.Rsvp.Value = RsvpNone;
                    CurrentAppt.Organizer.Value = CurrentCalendarUser.Key;
                    CurrentAppt.IsAllDay.Value = (textAllDay.Value == "on") ? 1 : 0;
                    apptAccess.Insert(CurrentAppt);
                }
                else
                {
                    // PrimaryContact
                    bool bPrimaryContactSelectChanged = false;

                    // Before updating, the appointment's current values of detail fields 60028 and
                    // 60025 are read and passed along with the note; bPrimaryContactSelectChanged
                    // is always false here.
                    DetailFieldAccess dtTemp = abMaster.CreateDetailFieldAccess(LoginString);
                    UdfDefinitionList Apptlist = dtTemp.ReadUdfDefinitionAndUdfList(CurrentKey.Value, true);

                    MyUdf myUdfKey = UdfManager.GetMyUdfByID(Apptlist, 60028);
                    MyUdf myUdfValue = UdfManager.GetMyUdfByID(Apptlist, 60025);
                    string keyOldDC = "";
                    string valOldDC = "";
                    if (myUdfKey != null)
                    {
                        keyOldDC = myUdfKey.DisplayValue;
                    }
                    if (myUdfValue != null)
                    {
                        valOldDC = myUdfValue.DisplayValue;
                    }

                    apptAccess.Update(CurrentAppt, keyOldDC, valOldDC, enterNote, true, bPrimaryContactSelectChanged);
                }

                // Runs after Insert or Update because it needs the appointment's key; the note is
                // written in both modes.
                apptAccess.SetDescription(CurrentAppt.Key, enterNote, false);

                //PrimaryContact -pass the UDF to activity

                if (((CurrentKey != null) && ((ObjectType.GetObjectType(CurrentKey.Value) == OappObjId))))
                {
                    // When the opened key is an opportunity, that record's fields 60028 and 60025
                    // are inserted for the appointment's key.
                    DetailFieldAccess Dt = abMaster.CreateDetailFieldAccess(LoginString);
                    UdfDefinitionList list = Dt.ReadUdfDefinitionAndUdfList(CurrentKey.Value, true);
                    UdfDefinition udefKey = UdfManager.GetUdfDefByID(list, 60028); // IDUDF_IDEntryDetail;
                    UdfDefinition udefValue = UdfManager.GetUdfDefByID(list, 60025); // IDUDF_IDEntryDisplayName;

                    // Save the UDF
                    DetailFieldAccess dtaccess = abMaster.CreateDetailFieldAccess(LoginString);

                    // Each field is inserted only when its definition carries one.
                    if (udefKey.Field != null)
                    {
                        dtaccess.Insert(udefKey.Field, CurrentAppt.Key);
                    }
                    if (udefValue.Field != null)
                    {
                        dtaccess.Insert(udefValue.Field, CurrentAppt.Key);
                    }

                }


                // Coming from the appointment details page clears the back-link substitution.
                if (blLastPage == "blCalApptDetails")
                {
                    BackLinkManagement.ClearSubst(this);
                }

                // Page_Load fills this key on every postback and Ok is a postback, so it is set
                // here; it is removed at once so it cannot leak into the next edit.
                string askOption = Session["_maxAppAskOption_"].ToString();
                Session.Remove("_maxAppAskOption_");

                // Decides whether anyone besides the owner should hear about the change.
                bool sendEmailNotify = checkUsersABsLeadsForEmailNotification();

                if (enterNote.Trim().Length > 0)
                {
                    // The logged note holds a description and an attendee part split by a
                    // 26-character marker; the user's note goes between them under a header, so
                    // "D" marker "A" becomes D, header, note, A. If the marker is absent,
                    // Substring throws and the outer catch shows the error.
                    var noteMsg = apptAccess.MostRecentLoggedNote.Trim("\r\n".ToCharArray());
                    var spliterIndicator = noteMsg.IndexOf("<<=Max=App=deatil=break=>>");
                    var descriptionMsg = noteMsg.Substring(0, spliterIndicator);
                    var attendeeAndMsg = noteMsg.Substring(spliterIndicator + 26);
                    var tempNote = descriptionMsg + m_StrMgr.GetString(-1, "GEN_APPOINTMENT_NOTIFICATION_NOTE_HEADER", true) +
                        "\r\n" + enterNote + "\r\n\r\n" + attendeeAndMsg;
                    // Stored for the email page only when the user chose to be asked and there is
                    // someone to notify.
                    if (askOption == "1")
                    {
                        if (sendEmailNotify == true)
                        {
                            Session["__Logged_Note_Appt_Notify__"] = tempNote;
                        }
                    }
                }
                else
                {
                    if (askOption == "1")
                    {
                        if (sendEmailNotify == true)
                        {
                            // Without a user note, the logged text is used with the marker
                            // removed.
                            Session["__Logged_Note_Appt_Notify__"] = apptAccess.MostRecentLoggedNote.Trim("\r\n".ToCharArray()).Replace("<<=Max=App=deatil=break=>>", "");
                        }
                    }
                }

                Encodable keyEnc = new Encodable(this, "key", true, Server.UrlEncode(CurrentAppt.Key));
                // The edit's session keys are cleared before leaving; "_maxAppAskOption_" was
                // already removed above.
                Session.Remove(strApptEditSessionId);
                Session.Remove("__max_current_app_ab_keys");
                Session.Remove("__max_current_app_ab_attendee_keys");
                Session.Remove("__max_current_app_user_attendee_keys");
                string sUrl = SetEmailUrl();
                // The first two conditions are the same ones under which the note was stored
                // above, so the session value exists when its length is read; the owner also needs
                // an email address.
                if (askOption == "1" && sendEmailNotify != false &&
                    Session["__Logged_Note_Appt_Notify__"].ToString().Length > 0 && CurrentCalendarUser.Details.EmailAddress.Value.Trim().Length > 0)
                {
                    // Collect the attendees that have an email address
                    var toKeys = new List<string>();
                    // Only AB entries with a best email address and leads with a first email
                    // address become recipients; the three field ids limit what ReadListFull
                    // loads.
                    if (CurrentAppt.AbEntryKeys.Count > 0)
                    {
                        ArrayList sendFields = new ArrayList();
                        sendFields.Add(58850);
                        sendFields.Add(58852);
                        sendFields.Add(58853);
                        AbEntryList abs = abEntryAccess.ReadListFull(Search.LIST(CurrentAppt.AbEntryKeys), sendFields, 0);
                        foreach (AbEntry item in abs)
                        {
                            if (!String.IsNullOrEmpty(LoggingDetailHelper.GetBestEmailAddress(item)))
                                toKeys.Add(item.Key);
                        }
                    }
                    else if (CurrentAppt.LeadKeys.Count > 0)
                    {
                        foreach (string keyCheck in CurrentAppt.LeadKeys)
                        {
                            LeadList leadSingleL = leadEntryAccess.ReadList(Search.KEY(keyCheck));
                            if (leadSingleL != null && leadSingleL.Count > 0)
                            {
                                Lead itemL = leadSingleL[0];
                                if (itemL.EmailAddress1.Value.Length > 0)
                                {
                                    toKeys.Add(itemL.Key);
                                }
                            }
                        }
                    }
                    // The recipient keys reach the email page through session.
                    Session["LoggingToKeys"]=toKeys;
                    Redirection.MobileRedirect(this, sUrl);
                }
                else
                {
                    string normalPage = strAppPath + "/Content/Calendar/TDefault.aspx";
                    // Without the email step, calendar users return to the calendar with its saved
                    // search string.
                    if (bFromCalendar)
                    {
                        string strCalendarSearch = (string)Session[TDefault.CalendarSearchStr];

                        if (strCalendarSearch != null && strCalendarSearch.Length > 0)
                        {
                            normalPage = normalPage + '?' + strCalendarSearch;
                        }

                        Redirection.MobileRedirect(this, normalPage);
                    }
                    else
                    {
                        Encodable tempEncode = null;
                        string retrnURL = string.Empty;

                        // Otherwise the return page is a parent's appointment list: the stored
                        // parent key, or for a new appointment the opened key; in edit mode the
                        // request's parentkey is the starting choice.
                        if (!NewAppointmentMode && parentKeyOpened != null)
                        {
                            tempEncode = parentKeyOpened;
                        }
                        
                        if (((CurrentAppt.ParentKey.Value) != null) && (CurrentAppt.ParentKey.Value.Length > 0))
                        {
                            tempEncode = new Encodable(this, "parentkey", true, Server.UrlEncode(CurrentAppt.ParentKey.Value));
                        }

                        // For a new Appt the parent key comes from the current key
                        else if (NewAppointmentMode && CurrentKey != null)
                        {
                            tempEncode = new Encodable(this, "parentkey", true, Server.UrlEncode(CurrentKey.Value));
                        }
                        else
                        {
                            // Keep on calendar date page
                            string strCalendarSearch = (string)Session[TDefault.CalendarSearchStr];

                            // With no parent key, an edit opened from a parent record returns to
                            // that record's appointment list; everything else returns to the
                            // calendar.
                            if (strCalendarSearch != null && strCalendarSearch.Length > 0)
                            {
                                normalPage = normalPage + '?' + strCalendarSearch;
                            }

                            if (!NewAppointmentMode && tempEncode != null)
                            {
                                retrnURL = UrlManagement.AbEntryApptsUrl(tempEncode, false);

                                Redirection.MobileRedirect(this, retrnURL);
                            }
                            else  // No Parent then back to calendar 
                            {
                                Redirection.MobileRedirect(this, normalPage);
                            }
                        }
                        // Parent Not NUll
                        if (tempEncode != null)
                        {
                            // A parent found above decides the return page.
                            retrnURL = UrlManagement.AbEntryApptsUrl(tempEncode, false);
                            Redirection.MobileRedirect(this, retrnURL);
                        }
                    }
                    
                }

            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception er)
            {
                // Any failure hides the ignore-conflict option again and shows the exception
                // message on the form.
                chkignoreConflict.Checked = false;
                chkignoreConflict.Visible = false;
                ignoreConflictLabel.Visible = false;
                errorMsg = er.Message;
                erMsg.Text = "<b style='color:red'>*" + errorMsg + "</b>";
                erMsg.Visible = true;
            }
        }

        /// <summary>
        /// Builds the relative email-writer URL for the saved appointment, adding a parent key (the
        /// request's parentkey in edit mode, else the appointment's parent, else the opened key for
        /// a new appointment) plus the calendar and lead flags.
        /// </summary>
        private string SetEmailUrl()
        {
            string sUrl = "Content/ABook/TWriteEmail.aspx?apptkey=" + CurrentAppt.Key;
            if (!NewAppointmentMode && parentKeyOpened != null)
            {
                sUrl = sUrl + "&appParentKey=" + parentKeyOpened.Value;
            }
            else if ((CurrentAppt.ParentKey.Value != null) && (CurrentAppt.ParentKey.Value.Length > 0))
            {
                sUrl = sUrl + "&appParentKey=" + CurrentAppt.ParentKey.Value;
            }
            // For new Appts the ParentKey is not found; the email goes to the new added AbEntry
            else if (NewAppointmentMode && CurrentKey != null)
            {
                // A new appointment opened from a record passes that key through Encodable under
                // the appParentKey name.
                Encodable tempEncode = new Encodable(this, "appParentKey", true, Server.UrlEncode(CurrentKey.Value));
                sUrl = sUrl + "&appParentKey=" + tempEncode.Value;
            }

            if (bFromCalendar)
            {
                sUrl = sUrl + "&fromCalendar=true";
            }
            if (isLead)
            {
                sUrl = sUrl + "&isLead=true";
            }
            return sUrl;
        }

        /// <summary>
        /// Returns true when an attendee was removed, when there are more than two users, when any
        /// AB entry or lead is attached, or when one of exactly two users is the owner and the
        /// other has not declined. A single user also returns true when strSelectedUserKeys is not
        /// the owner's key, unless that user's key equals strSelectedUserKeys and their RSVP is
        /// RsvpCannotAccept; otherwise false.
        /// </summary>
        private bool checkUsersABsLeadsForEmailNotification()
        {
            if (UserABRemoved) return true;

            if (2 < CurrentAppt.Users.Count) return true;

            if (CurrentAppt.Users.Count == 1 && strSelectedUserKeys != CurrentCalendarUser.Key)
            {
                if (strSelectedUserKeys != CurrentAppt.Users[0].Key || CurrentAppt.Users[0].ValueRsvp != RsvpCannotAccept) return true;
            }

            if (1 <= CurrentAppt.AbEntryKeys.Count) return true;
            if (1 <= CurrentAppt.LeadKeys.Count) return true;

            if (CurrentAppt.Users.Count == 2)
            {
                // The owner plus one user whose RSVP is RsvpNone returns true; if that user's RSVP
                // is RsvpCannotAccept and no other rule applied, the result is false.
                if (CurrentAppt.Users[0].Key == CurrentCalendarUser.Key && CurrentAppt.Users[1].ValueRsvp != RsvpCannotAccept) return true;
                else if (CurrentAppt.Users[1].Key == CurrentCalendarUser.Key && CurrentAppt.Users[0].ValueRsvp != RsvpCannotAccept) return true;
            }

            return false;
        }
        /// <summary>
        /// Validate input
        /// </summary>
        private void ValidateInput()
        {
            // New appointments are rebuilt here, tied to the opened key unless the snapshot shows
            // the personal radio, otherwise empty.
            if (NewAppointmentMode)
            {
                //If adding an Activity from a contact which is personal
                if (((CurrentKey != null) && !pcs.personalSelected))
                {
                    CurrentAppt = new Appointment(CurrentKey.Value);
                }
                else
                {
                    CurrentAppt = new Appointment();
                }

            }
            // Ticks are compared directly; an end equal to the start passes here and is rejected
            // later in SaveInput.
            Int64 fTime = Int64.Parse(this.textSelectedFrom.Value);
            Int64 uTime = Int64.Parse(this.textSelectedUntil.Value);
            if (uTime < fTime)
            {
                throw (new Exception(m_StrMgr.GetString(-1, "MSG_APPT_EDIT_ERR_END_TIME_EARLIER_THAN_START_TIME", true)));
            }

            // The subject is chosen as in SaveInput: list index first, then the text box.
            string subject = "";
            // From list
            if (this.textSelectedSubject != null && this.textSelectedSubject.Value != "0")
            {
                int index = Int32.Parse(this.textSelectedSubject.Value);
                subject = this.subjectList[index];
            }
            // From edit-box
            else if (this.tSubject.Value.Length > 0)
            {
                subject = this.tSubject.Value;
            }
            string enterNote = this.textNote.Value;

            // An empty subject fails only when the field is mandatory; its length must lie between
            // the field's minimum and maximum characters.
            if (string.IsNullOrEmpty(subject.Trim()) && CurrentAppt.Text.Mandatory)
            {
                throw (new Exception(m_StrMgr.GetString(-1, "MSG_APPT_EDIT_ERR_EMPTY_SUBJECT_TEXT", true)));
            }
            if (subject.Length > CurrentAppt.Text.MaximumCharacters)
            {
                throw (new Exception(String.Format(m_StrMgr.GetString(-1, "MSG_APPT_EDIT_ERR_SUBJECT_TEXT_TOO_LONG", true), CurrentAppt.Text.MaximumCharacters)));
            }
            if (subject.Length < CurrentAppt.Text.MinimumCharacters)
            {
                throw (new Exception(String.Format(m_StrMgr.GetString(-1, "MSG_APPT_EDIT_ERR_SUBJECT_TEXT_TOO_SHORT", true), CurrentAppt.Text.MinimumCharacters)));
            }
            // Notes are limited to 9215 characters.
            if (enterNote.Length > 9215)
            {
                throw (new Exception(String.Format(m_StrMgr.GetString(-1, "MSG_APPT_EDIT_ERR_NOTE_TEXT_TOO_LONG", true), 9215)));
            }
            if (enterNote.Length < 0)
            {
                throw (new Exception(String.Format(m_StrMgr.GetString(-1, "MSG_APPT_EDIT_ERR_NOTE_TEXT_TOO_SHORT", true), 0)));
            }
        }

        /// <summary>
        /// Strips any earlier red wrapper and trailing ':', '*' and spaces, then wraps the label as
        /// "label*:" in red, so calling it repeatedly gives the same result: "Subject*: " becomes
        /// "&lt;span style='color:red'&gt;Subject*:&lt;/span&gt;".
        /// </summary>
        private void setMandatoryLabelWithFieldsCheck()
        {
            char[] trimChars = { ':', '*', ' ' };
            this.interfaceStringSubj = "<span style='color:red'>" + this.interfaceStringSubj.Replace("<span style='color:red'>", "").Replace("</span>", "").TrimEnd(trimChars) + "*:</span>";
        }

        /// <summary>
        /// GetAppointmentByKey
        /// </summary>
        /// <param name="inpKey"></param>
        /// <returns></returns>
        private Appointment GetAppointmentByKey(string inpKey)
        {
            Appointment rec = null;
            // An empty key returns null, and any failure in GetAppointment returns null too, which
            // Page_Load treats as a missing appointment.
            if (inpKey.CompareTo("") == 0)
            {
                return null;
            }

            try
            {
                // Read with the calendar owner's user id, so the key is translated for that user.
                rec = this.GetAppointment(inpKey, CurrentCalendarUser.UserId.Value);
                return rec;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// GetAppointment
        /// </summary>
        /// <param name="inpKey"></param>
        /// <param name="userID"></param>
        /// <returns></returns>
        private Appointment GetAppointment(String inpKey, String userID)
        {
            // The key is translated for the user when both are non-empty; the first match of
            // ReadListSpecial is returned, and an empty key or no match throws with the key in the
            // message.
            string searchKey = inpKey;
            if (userID != "" && inpKey != "")
                searchKey = apptAccess.TranslateKeyForUser(inpKey, userID);

            if (searchKey != "")
            {
                AppointmentList rec = apptAccess.ReadListSpecial(searchKey, "", "", "", "", false, 0);
                if (rec.Count > 0)
                {
                    return rec[0];
                }
            }
            throw new Exception(m_StrMgr.GetString(-1, "MSG_CANNOT_GET_APPT_QUOTA", true) + searchKey + "'");
        }


        /// <summary>
        /// Check Conflict for appt
        /// </summary>
        /// <param name="Appt"></param>
        /// <param name="dtStart"></param>
        /// <param name="dtEnd"></param>
        /// <returns></returns>
        private bool AppConflictCheck(Appointment Appt, DateTime dtStart, DateTime dtEnd)
        {
            // Passes the selected location key, or the free-text location, to the conflict checker
            // with the appointment's users, and returns true when there is no conflict between
            // dtStart and dtEnd.
            string strLocationList = "";
            if (textSelectedLocation != null && (textSelectedLocation.Value != "0"))
            {
                int index = Int32.Parse(textSelectedLocation.Value);
                ArrayList oa = (ArrayList)locationList[index];
                strLocationList = (string)oa[1];
            }
            else if (this.tLocation.Value.Length > 0)
            {
                strLocationList = this.tLocation.Value;
            }
            // Created once and kept in cCheck, where SaveInput reads its conflict groups.
            if (cCheck == null)
                cCheck = new ConflictCheck();

            TaskAccess taskAccess = abMaster.CreateTaskAccess(LoginString);

            cCheck.PrepareCheckForAppointments(this, uAccess, apptAccess, taskAccess, Appt, Appt.Users, CurrentCalendarUser.Key, strLocationList);
            if (!cCheck.IsThereAConflict(dtStart, dtEnd))
                return true;

            return false;
        }

        /// <summary>
        /// Runs InitializeComponent before the base initialization.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }
    }
}
