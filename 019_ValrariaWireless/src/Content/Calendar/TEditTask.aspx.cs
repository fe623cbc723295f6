/*
 * Lets a user create a new calendar task or edit an existing one on the mobile site. Page_Load
 * opens access objects from the session and reads the "key" query value: a task key means edit
 * mode, while any other key, or no key, means a new task that can be linked to that key.
 * DisplayForm then builds the time, priority, activity and assign-to lists and fills them from
 * CurrentTask. On a postback the posted values are first cached in session (tempSave) and then
 * restored after DisplayForm (retrieveFromTempSave), so what the user typed replaces the stored
 * task's values. Saving validates the input, rebuilds the date from hidden fields, sets the parent
 * links and owner, then inserts or updates the task and redirects to an email page, the calendar
 * or the parent entry.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;

using Valraria;
using Valraria.Data;
using RenvaZa;
using PanelControls= Valraria.Wireless.PanelControls.Task.PanelControls;
using Valraria.Portal.Shared;

namespace Valraria.Wireless.Content.Calendar
{
	/// <summary>
	/// Allow user to add and edit task on calendar.
	/// </summary>
	public class TEditTask : MaxWirelessPage
	{
		/// <summary>
		/// Page heading; Page_Load sets it to the localized "new task" or "edit task" text
		/// depending on NewTaskMode.
		/// </summary>
		protected string sTitle = "";

        /// <summary>
        /// Localized labels for the markup. SetInterfaceStrings fills this one and the others that
        /// follow.
        /// </summary>
        protected string interfaceStringPersonalApp = "";

        protected string interfaceStringTaskWithCurrentEntry = "";

        protected string interfaceStringDate = "";

        protected string interfaceStringTime = "";

        protected string interfaceStringActivity = "";

        protected string interfaceStringPriority = "";

        protected string interfaceStringCompleted = "";

        protected string interfaceStringOk = "";

        protected string interfaceStringCancel = "";

        protected string interfaceStringAssignedTo = "";

        protected string interfaceStringEmailNotification = "";

        protected string interfaceStringMsgEmailNotification = "";

        protected string interfaceYes = "";

        protected string interfaceNo = "";

        /// <summary>
        /// Starts true and becomes false only when Page_Load finds an existing task for the key. It
        /// decides insert versus update, the title, the default date and time, and whether a
        /// parent-bound Task is built.
        /// </summary>
        private bool NewTaskMode = true;

        /// <summary>
        /// Back-link page id from BackLinkManagement. After saving, SaveInput compares it with
        /// "blCalTaskDetails" to decide whether to clear the back-link substitution again.
        /// </summary>
        private string blLastPage = "";

        protected string warnText = "";

        protected HtmlAnchor A1;                    // back link
        protected HtmlAnchor TaskEditSaveBtn;
        protected HtmlForm FormEditTask;            // edit task form
        protected System.Web.UI.WebControls.Literal erMsg;    // error message

        /// <summary>
        /// Whether the personal / with-entry radio choice is shown. Page_Load, DisplayForm (through
        /// SetParentLabel) and SaveInput all read or change it, and SaveInput touches the parent
        /// links only when it is set or the key is a case or opportunity.
        /// </summary>
        protected bool displayApptPersonal = true;

        protected HtmlInputRadioButton radio_personal;  // personal task radio button
        protected HtmlInputRadioButton radio_AB;        // task with entry radio button
        protected HtmlTextArea tActivity;
        protected HtmlInputCheckBox checkboxComplete;
        /// <summary>
        /// Hidden fields carry the client-side selections back on postback. Date is year-month-day
        /// separated by '-', time is a DateTime tick count or blank for timeless, and assign-to is
        /// a user key.
        /// </summary>
        protected HtmlInputHidden textSelectedActivity;
        protected HtmlInputHidden textSelectedDate;
        protected HtmlInputHidden textSelectedTime;
        protected HtmlInputHidden textSelectedPriority;
        protected HtmlInputHidden textSelectedAssignTo;
        protected HtmlInputHidden textSelectedNotification;
        private OptionAccess optAccess;

        private TaskAccess taskAccess;              // task access
        private AddressBookMaster abMaster;         // AB access		
        private string LoginString;                 // session info		
        /// <summary>
        /// Parent description built by SetParentLabel, already HTML-encoded and possibly holding
        /// &lt;br&gt; tags. When it is non-empty and personal is not selected, the with-entry radio
        /// starts checked.
        /// </summary>
        protected string abName = "";               // AB entry name

        /// <summary>
        /// Current activity text, JavaScript-string encoded so it can be placed inside a script
        /// literal.
        /// </summary>
        protected string strCurrentActivity = "";
        protected string strSelectDate = "";
        protected string strSelectTime = "";
        protected string strSelectPriority = "";
        protected string strAssignTo = "";
        protected string strFollowupDate = "";
        protected string strFollowupTime = "";

        /// <summary>
        /// Default only. DisplayForm replaces it with the task text field's MaximumCharacters.
        /// </summary>
        protected string strMaxActivityLeng = "9215";

        /// <summary>
        /// Time choices built by PrefillForm: a blank string first, then DateTime values on a fixed
        /// base day, with the edited task's exact time inserted in order when it falls between
        /// slots.
        /// </summary>
        protected System.Collections.ArrayList timeList = new System.Collections.ArrayList();
        /// <summary>
        /// Priority values as strings. A blank option value is stored as "&amp;nbsp" so the list
        /// shows an empty row.
        /// </summary>
        protected System.Collections.ArrayList priorityList = new System.Collections.ArrayList();
        /// <summary>
        /// Each entry is a two-item ArrayList: display name at index 0 and user key at index 1.
        /// IsAssignableUser checks the posted key against index 1.
        /// </summary>
        protected System.Collections.ArrayList assignToList = new System.Collections.ArrayList();

        /// <summary>
        /// Activity choices. Index 0 is the localized "enter an activity" prompt wrapped in angle
        /// quotes, followed by the option list values.
        /// </summary>
        protected List<string> activityList = new List<string>();           //Activity list
        
        protected string errorMsg = "";

        /// <summary>
        /// Session key holding the referrer path and query captured on the first GET. Save and
        /// Cancel use it to build the back link.
        /// </summary>
        private const string BackUrl = "EditTaskBackUrl";

        /// <summary>
        /// Session key under which tempSave stores the PanelControls snapshot of posted values. It
        /// is removed on cancel and after a successful save.
        /// </summary>
        protected const string strTaskEditSessionId = "__MAX_TASK_EDIT_SESSION__";

        /// <summary>
        /// Holds posted values between postbacks. It starts empty on each request and is replaced
        /// by the session copy on postback.
        /// </summary>
        private PanelControls.Task.PanelControls pcs;

        /// <summary>
        /// The task being edited or created. ValidateInput replaces it in new mode, so only the
        /// values set after validation reach Insert.
        /// </summary>
        private Task CurrentTask;

        private User CurrentUser;               // current user

        /// <summary>
        /// Key of the logged-in user, exposed to the markup.
        /// </summary>
        protected string currentUserKey="";

        /// <summary>
        /// The user's calendar e-mail notification setting, as a string, for the markup's default
        /// answer.
        /// </summary>
        protected string defaultNotificationOption = "";

        // String manager -- handles localization
        private StrResourceMgr m_StrMgr;

        /// <summary>
        /// Sets all the interface strings following localization
        /// </summary>
        private void SetInterfaceStrings()
        {
            //  Retrieves current user's locale
            m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];
            // Used to strip a trailing colon before "*:" is appended; for example "Activity:"
            // becomes "Activity*:", which marks the field as mandatory.
            char[] charsToTrim = { ':' };

            interfaceStringPersonalApp = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, 
                "GEN_TASK_PERSONAL", true); 
            interfaceStringTaskWithCurrentEntry = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, 
                "FLD_CAL_TASK_WITH", true);
            interfaceStringDate = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_CAL_DATE", true); 
            interfaceStringTime = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_CAL_TIME", true); 
            interfaceStringActivity = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_CAL_ACTIVITY", true).Trim().TrimEnd(charsToTrim) + "*:";
            interfaceStringPriority = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_CAL_PRIORITY", true) ; 
            interfaceStringCompleted = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "FLD_CAL_COMP", true); 
            interfaceStringOk = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_TXT_SAVE", true); 
            interfaceStringCancel = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_TXT_CANCEL", true); 
            // Appends ": " after the assigned-to label, since this resource string is shared with
            // cases.
            interfaceStringAssignedTo = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_CSCASES_ASSIGNED_TO", true) + ": ";
            interfaceStringEmailNotification = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_APPT_EMAIL_NOTIFICATION", true); 
            interfaceStringMsgEmailNotification = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "MSG_ASK_TASK_EMAIL_NOTIFICATION", true); 
            interfaceYes = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_TXT_YES", true);
            interfaceNo = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_TXT_NO", true);
            // Binds only after all strings are set, so data-binding expressions in the markup see
            // the localized values.
            this.DataBind();
        }

        /// <summary>
        /// The user's calendar
        /// </summary>
		protected User CurrentCalendarUser;

        /// <summary>
        /// True when the page was reached from the calendar. It limits CurrentCalendarUser and
        /// sends the user back to the calendar after saving.
        /// </summary>
        private bool bFromCalendar = false;

        /// <summary>
        /// Value of the "key" query parameter. It is either a task key (edit) or the key of the
        /// entry a new task is created under, and stays null if reading it fails.
        /// </summary>
        private Encodable CurrentKey;
        /// <summary>
        /// Optional "parentkey" query value. After saving, it selects which entry's appointment
        /// view to return to.
        /// </summary>
        private Encodable parentKeyOpened;

        protected bool personalSelected = false;

        protected bool isCompleted = false;

        protected bool isFollowup = false;

        protected bool isLead = false;

        /// <summary>
        /// Whether the page asks about e-mail notification. It is set when the task is, or will be,
        /// owned by someone other than the logged-in user.
        /// </summary>
        protected bool showNotofication = false;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Checks session access and returns the address book master. Every access object below
            // is created from it.
            abMaster = (AddressBookMaster)SessionManagement.CheckAccess(this);

            //setup interface strings
            SetInterfaceStrings();

            // back link settings
            blLastPage = BackLinkManagement.GetLastPage(this);
            // Clears the back-link substitution before setting it again for this page.
            BackLinkManagement.ClearSubst(this); // clears "/?"
            BackLinkManagement.SetSubst(this);

            // access objects
            LoginString = SessionManagement.LoginString(this);
            // Option and task access objects share the session login string. DisplayForm,
            // SaveInput and GetTaskByKey all depend on them being created here first.
            optAccess = abMaster.CreateOptionAccess(LoginString);
            taskAccess = abMaster.CreateTaskAccess(LoginString);

            CurrentUser = SessionManagement.CurrentUser(this);
            CurrentCalendarUser = SessionManagement.CurrentCalendarUser(this);

            // With no calendar user in session, the current user is stored under "__cCalu" and
            // used as the calendar owner.
            if (CurrentCalendarUser == null)
            {
                Session.Add("__cCalu", CurrentUser);
                CurrentCalendarUser = CurrentUser;
            }

            currentUserKey = CurrentUser.Key;
            // The "fromCalendar" value is compared case-insensitively with "TRUE"; any other value
            // or a missing value leaves the flag false.
            if(Request.QueryString["fromCalendar"] != null && Request.QueryString["fromCalendar"].ToUpperInvariant().Equals("TRUE"))
            {
                bFromCalendar = true;
            }

            // Outside the calendar, new tasks default to the logged-in user as assignee, because
            // DisplayForm uses CurrentCalendarUser.Key for strAssignTo.
            if(!bFromCalendar)
            {
                CurrentCalendarUser = CurrentUser;
            }

            // Check for a new task or an existing one
            try
            {
                // Any exception while reading the key, or a key that is not a task, leaves a blank
                // new Task.
                CurrentKey = new Encodable(this, "key");
                if (ObjectType.GetObjectType(CurrentKey.Value) == ObjectType.TASKOBJECT)
                {
                    CurrentTask = GetTaskByKey(CurrentKey.Value);
                    NewTaskMode = false;
                    // A task key that no longer resolves means the task was deleted, so the edit
                    // back link is cleared and the user is sent back.
                    if (CurrentTask == null)
                    {
                        // task has been deleted
                        BackLinkManagement.Clear(this, "blCalTaskEditDetails");
                        stringBackUrl = BackLinkManagement.BackUrl;
                        Redirection.MobileRedirect(this, stringBackUrl);
                    }

                }
                else
                    CurrentTask = new Task();
            }
            catch
            {
                CurrentTask = new Task();
            }

            // Remember parent key
            if (CurrentKey != null)
                MaxData.AddKeyToSessionHashTable(this, CurrentKey.Value);

            // The parent key is optional; a failure here leaves parentKeyOpened null.
            try
            {
                parentKeyOpened = new Encodable(this, "parentkey");
            }
            catch
            {
            }
            // Fresh snapshot holder. On postback, tempSave fills it from the posted controls.
            pcs = new PanelControls.Task.PanelControls();

            if (NewTaskMode)
                sTitle = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "FLD_CAL_NEW_TASK", true); 
            else
                sTitle = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "FLD_CAL_EDIT_TASK", true); 

            // The posted values are captured before DisplayForm, because DisplayForm and
            // PrefillForm overwrite the selection fields from CurrentTask.
            if (IsPostBack)
            {
                tempSave();
            }

            DisplayForm();
            try
            {
                // Restoring after DisplayForm lets the user's unsaved entries replace the stored
                // task values; failures are ignored, leaving the task values.
                if (IsPostBack && Session[strTaskEditSessionId] != null)
                {
                    pcs = (PanelControls.Task.PanelControls)Session[strTaskEditSessionId];
                    retrieveFromTempSave();
                }

            }
            catch (System.Exception){
            }

            // Must run after the restore, because it checks the activity text area's final value.
            setMandatoryLabelWithFieldsCheck();

            // When editing, the personal choice is shown only if the parent is not a case,
            // opportunity or campaign. Contact-linked and lead-linked tasks show it, and a lead
            // also sets isLead for the email redirect.
            if (!NewTaskMode)
            {
                // Editing a task
                if (CurrentTask.ParentKey != null && CurrentTask.ParentKey.Value.Length > 0)
                    displayApptPersonal = IsValidPartnerToSwitchToPersonal(CurrentTask.ParentKey.Value);
                else if (CurrentTask.ParentContactKey != null && CurrentTask.ParentContactKey.Value.Length > 0)
                    displayApptPersonal = true;
                else if (CurrentTask.LeadKey != null && CurrentTask.LeadKey.Value.Length > 0)
                {
                    displayApptPersonal = true;
                    isLead = true;
                }
            }
            // With a parent name and personal not chosen, the with-entry radio is checked.
            // Otherwise personal is checked, unless the key is an opportunity, or a case in new
            // mode, where the choice is hidden.
            if (displayApptPersonal)
            {
                if (abName.Length > 0 && !personalSelected)
                {
                    radio_AB.Checked = true;
                }
                else
                {
                    radio_personal.Checked = true;
                    string Key = CurrentKey.Value;
                    if ((NewTaskMode && ObjectType.GetObjectType(Key) == ObjectType.CSCASEOBJECT) || ObjectType.GetObjectType(Key) == ObjectType.OPPORTUNITYOBJECT)
                    {
                        radio_personal.Checked = false;
                        displayApptPersonal = false;
                    }
                }
            }

            // A new task created from another user's calendar prompts for notification.
            if(NewTaskMode && this.bFromCalendar && CurrentCalendarUser.Key != CurrentUser.Key)
                showNotofication = true;

            // An existing owner other than the current user also prompts.
            if(CurrentTask.Owner.Value.Length > 0 && CurrentTask.Owner.Value != CurrentUser.Key)
                showNotofication = true;

            defaultNotificationOption = CurrentUser.Calendar.EmailAppointmentNotification.Value.ToString();

            // The first postback records the hidden notification answer in session; later
            // postbacks keep that answer and hide the prompt.
            if (IsPostBack)
            {
                if (Session["_maxTaskAskOption_"] == null)
                    Session["_maxTaskAskOption_"] = textSelectedNotification.Value;
                else
                    this.showNotofication = false;
            }
        }

        /// <summary>
        /// sets the form into its default settings, if edit task setting based on editing task
        /// </summary>
        private void DisplayForm()
        {
            // The referrer is stored only on the first GET, so postbacks do not replace the back
            // target with this page.
            if (!IsPostBack && Request != null && Request.UrlReferrer != null)
            {
                Session.Add(BackUrl, Request.UrlReferrer.PathAndQuery);
            }

            //  display assignto list
            ArrayList lucList = MaxData.GetListOfUsersLoggedInUserCanSeeOrModifyHotlistOf(Session, true, optAccess);

            // Drops the EMAILUSER, WEBUSER and COMPANY accounts and any user who cannot log in, so
            // only real people can be assignees.
            foreach (OptionListUser h in lucList)
            {
                if (h.sUserId != "EMAILUSER" && h.sUserId != "WEBUSER" && h.sUserId != "COMPANY" && h.bAllowValrariaOrPortalLogin)
                {
                    ArrayList caAssignToFields = new ArrayList();
                    caAssignToFields.Add(h.sDisplayName);
                    caAssignToFields.Add(h.sUserKey);
                    assignToList.Add(caAssignToFields);
                }
            }

            //  display priority list
            OptionList priorityOptionList = MaxData.ReadOptionList(this, optAccess, new Appointment().Priority);
            // A null or empty priority list leaves priorityList empty. The task's own priority can
            // still be added further down.
            if (priorityOptionList != null && priorityOptionList.Count > 0)
            {
                foreach (Option o in priorityOptionList)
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

            // PrefillForm sets the date and builds the time list. It must run before the priority
            // and assign-to steps below, which may replace strSelectDate.
            PrefillForm();

            // display activity list
            strCurrentActivity = HttpUtility.JavaScriptStringEncode(CurrentTask.Text.Value);
            OptionList activityOptionList = optAccess.ReadList(CurrentTask.Text);
            // A leading option with empty display text is removed, so the prompt entry added next
            // is the only first choice.
            if (activityOptionList.Count > 0 && activityOptionList[0].DisplayValue.Length == 0)
            {
                activityOptionList.RemoveAt(0);
            }

            activityList.Add("&lsaquo;" + m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_TASK_ENTER_A_ACTIVITY", true) + "&rsaquo;");

            if (activityOptionList != null && activityOptionList.Count > 0)
            {
                foreach (Option o in activityOptionList)
                 { 
                    activityList.Add(o.DisplayValue);
                }
            }

            // The client limit on activity length follows the task field definition, not the
            // default 9215.
            strMaxActivityLeng = CurrentTask.Text.MaximumCharacters.ToString();

            // If the task has a priority that is not in the option list, it is added and the list
            // re-sorted with PriorityComparer, so the current value can still be selected.
            strSelectPriority = CurrentTask.Priority.Value;
            // add the task's priority to the priorityList if it is missing
            if (strSelectPriority.Length > 0)
            {
                bool bOK = false;
                foreach (string eachPriority in priorityList)
                {
                    if (eachPriority == strSelectPriority)
                    {
                        bOK = true;
                        break;
                    }
                }
                if (!bOK)
                {
                    priorityList.Add(strSelectPriority);
                    priorityList.Sort(new PriorityComparer());
                }
            }

            strAssignTo = CurrentTask.Owner.Value;

            // Completed is an integer field; only 1 checks the box.
            checkboxComplete.Checked = CurrentTask.Completed.Value == 1 ? true : false;
            
            //Assigned To
            if (assignToList.Count > 0)
            {
                // New tasks default to the calendar owner and to today in the user's time zone.
                // Edited tasks keep their owner and stored date. Both apply only when some
                // assignable user exists.
                if (NewTaskMode)
                {
                    strAssignTo = CurrentCalendarUser.Key;
                    TimeZoneHelper tzHelper = TimeZoneHelper.GetLoginUserTimeZoneHelper("__cu");

                    DateTime viewTime = tzHelper.ConvertServerTimeToUserTime(DateTime.Now);
                    strSelectDate = string.Format("{0:yyyy-MM-dd}", viewTime);
                }
                else
                {
                    strAssignTo = CurrentTask.Owner.Value;

                    // DateValue is expected to be parseable by DateTime.Parse; only the date part
                    // is formatted as yyyy-MM-dd.
                    DateTime taskDateTime = DateTime.Parse(CurrentTask.DateTime.DateValue);
                    strSelectDate = string.Format("{0:yyyy-MM-dd}", taskDateTime); 
                }
            }
            // Runs last, since it can turn off displayApptPersonal and fills abName for the
            // markup.
            SetParentLabel();

        }
        /// <summary>
        /// Prefill the form based on the old setting
        /// </summary>
        private void PrefillForm()
        {
            // Server time is converted to the logged-in user's zone through the "__cu" helper, so
            // "today" and the default time match the user's clock.
            TimeZoneHelper tzHelper = TimeZoneHelper.GetLoginUserTimeZoneHelper("__cu");

            DateTime viewTime = tzHelper.ConvertServerTimeToUserTime(DateTime.Now);

            // Date  (default today)
            DateTime dtInitDateTime = viewTime;
            if (NewTaskMode)
                strSelectDate = string.Format("{0:yyyy-MM-dd}", viewTime);
            else
            {
                DateTime taskDateTime = DateTime.Parse(CurrentTask.DateTime.DateValue);
                strSelectDate = string.Format("{0:yyyy-MM-dd}", taskDateTime);
                // Timeless tasks keep the current time as the starting point. Only timed tasks
                // take their stored time.
                if(!CurrentTask.Timeless.Value)
                    dtInitDateTime = DateTime.Parse(CurrentTask.DateTime.TimeValue);
            }

            // Only modifiable date-times get editable lists. Otherwise the task is shown as a
            // read-only follow-up with formatted date and time.
            if (CurrentTask.DateTime.Modifiable)
            {
                // Time (from 12:00 AM to 11:45 PM by 15 minute increments)
                timeList.Clear();
                // The blank first entry means "no time" (timeless). The real times start at index
                // 1.
                timeList.Add("");
                DateTime dt = new DateTime(1900, 1, 1, 0, 0, 0);
                DateTime initDateTime = new DateTime(1900, 1, 1, dtInitDateTime.Hour, dtInitDateTime.Minute, 0);
                timeList.Add(dt);
                // Hours 0 to 22 add four 15-minute steps each and hour 23 adds three. Starting
                // from 00:00 this gives 96 times up to 23:45, so 97 entries with the blank.
                int ct = 4;

                for (int i = 0; i < 24; i++)
                {
                    if (i == 23)
                        ct = 3;
                    for (int j = 0; j < ct; j++)
                    {
                        dt = dt.AddMinutes(15);
                        timeList.Add(dt);
                    }
                }

                if (!CurrentTask.Timeless.Value)
                {
                    // Starts at 1 to skip the blank. Matching is strictly between two slots, so a
                    // time already on a quarter hour, such as 10:15, needs no insertion.
                    for (int i = 1; i < timeList.Count - 1; i++)
                    {
                        if (initDateTime > (DateTime)timeList[i]
                            && initDateTime < (DateTime)timeList[i + 1])
                        {
                            // In new mode, 10:07 would round up to 10:15. When editing, 10:07 is
                            // inserted between 10:00 and 10:15 so the stored time can be selected.
                            if (NewTaskMode)
                            {
                                // round up the time to the next 15 minute entry of the timelist
                                initDateTime = (DateTime)timeList[i + 1];
                                break;
                            }
                            timeList.Insert(i + 1, initDateTime);
                            break;
                        }
                    }
                }

                // Time is carried as a tick count of the base-day DateTime. SaveInput parses it
                // back and uses only the hour and minute. A single space means no time is
                // selected.
                if (NewTaskMode)
                    strSelectTime = " ";
                else
                    strSelectTime = initDateTime.Ticks.ToString();

                if (CurrentTask.Timeless.Value)
                    strSelectTime = " ";
            }
            else
            {
                // A read-only follow-up date is shown as text ("MMM d, yyyy"), plus a short time
                // when the task has one.
                isFollowup = true;
                DateTime date = DateTime.Parse(CurrentTask.DateTime.Value);
                strFollowupDate = date.ToString("MMM d, yyyy");
                if (!CurrentTask.Timeless.Value)
                    strFollowupTime = string.Format("{0}", MaxData.ParseMxDateToTimeOnly(CurrentTask.DateTime).ToShortTimeString());
                else
                    strSelectTime = " ";
            }
        }
        /// <summary>
        /// set AB parent label
        /// </summary>
        private void SetParentLabel()
        {
            // With no parent at all, the personal / with-entry choice is hidden and no label is
            // built.
            if ((CurrentKey == null && NewTaskMode)
                || (!NewTaskMode && CurrentTask.ParentKey.Value.Length == 0 && CurrentTask.ParentContactKey.Value.Length == 0 &&
                !NewTaskMode && CurrentTask.LeadKey.Value.Length == 0))
            {
                displayApptPersonal = false;
                return;
            }

            char[] charsToTrim = { ':' };
            // Generic parent label. Each case below replaces it, and the catch at the end uses it
            // in the "not found" message.
            string parentName = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_HOTLIST_PARENT", true); 

            try
            {
                AbEntryAccess abAccess = abMaster.CreateAbEntryAccess(LoginString);
                // Starts as CurrentKey. When editing, that is the task key, so it is replaced by
                // the parent key or the lead key. A task with only a parent contact keeps its own
                // key and takes the TASKOBJECT branch.
                string sKey = CurrentKey.Value;
                if (!NewTaskMode)
                {
                    TaskList taskList = taskAccess.ReadList(Search.KEY(CurrentKey.Value));
                    Task task = taskList[0];

                    if (!string.IsNullOrEmpty(task.ParentKey.Value))
                        sKey = task.ParentKey.Value;
                    else if (!string.IsNullOrEmpty(task.LeadKey.Value))
                        sKey = task.LeadKey.Value;
                }

                switch (ObjectType.GetObjectType(sKey))
                {
                    // For a task key, the task's stored parent name is used.
                    case ObjectType.TASKOBJECT:
                        abName += Server.HtmlEncode(CurrentTask.Parent.Value);
                        break;
                    // For a case: first the case contact as "contact - company", then the task's
                    // parent contact, then the case's stored parent name. The name is then
                    // HTML-encoded and the case number, account, subject and any follow-up
                    // deadline are appended on new lines.
                    case ObjectType.CSCASEOBJECT:
                        parentName = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_HOTLIST_CS_CASE", true);
                        CSCaseAccess caseAccess = abMaster.CreateCSCaseAccess(LoginString);
                        CSCase caseEntry = MaxData.getCSCaseByKey(caseAccess, sKey);
                        if (caseEntry != null)
                        {
                            if (!string.IsNullOrEmpty(caseEntry.ContactKey.Value)) {
                                try
                                {
                                    AbEntry tmpAb = MaxData.getEntryByKey(abAccess, caseEntry.ContactKey.Value);
                                    if (tmpAb is Contact)
                                    {
                                        AbEntry company = MaxData.getEntryByKey(abAccess, ((Contact)tmpAb).ParentKey.Value);
                                        abName += MaxData.getEntryNameWithFirstNameFirst(tmpAb, true) + " - " + MaxData.getEntryNameWithFirstNameFirst(company, true);
                                    }
                                    else
                                    {
                                        abName += MaxData.getEntryNameWithFirstNameFirst(tmpAb, true, true);
                                    }
                                }
                                catch
                                {
                                    try
                                    {
                                        Contact contact = (Contact)MaxData.getEntryByKey(abAccess, CurrentTask.ParentContactKey.Value);
                                        AbEntry company = MaxData.getEntryByKey(abAccess, contact.ParentKey.Value);
                                        abName += MaxData.getEntryNameWithFirstNameFirst(contact, true) + " - " + MaxData.getEntryNameWithFirstNameFirst(company, true);
                                    }
                                    catch
                                    {
                                        abName += caseEntry.ParentName.Value;
                                    }
                                }
                            }
                            else
                                abName += caseEntry.ParentName.Value;
                                abName = Server.HtmlEncode(abName);
                                // The case-number label, with its trailing colon removed, is used
                                // as a format string with the case number as its argument.
                                abName = abName + "<br>" + string.Format(m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_CASE_NUMBER_FOR", true).Trim().TrimEnd(charsToTrim), caseEntry.CaseNumber.Value).Trim().Trim() + " ";
                                abName += Server.HtmlEncode(MaxData.getEntryNameWithFirstNameFirst(MaxData.getEntryByKey(abAccess, caseEntry.ParentKey), true));
                                abName = abName + "<br>" + m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_TXT_CASE_SUBJECT", true).Trim() + " ";
                                abName += Server.HtmlEncode(caseEntry.Subject.Value);

                                // Followup date and time
                                if (0 < caseEntry.DeadlineDate.Value.Length)
                                {
                                    try
                                    {
                                        DateTime deadLineDate = DateTime.Parse(caseEntry.DeadlineDate.Value);
                                        abName += "<br>" + m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_TXT_CASE_FOLLOW_UP", true).Trim() + " " + deadLineDate.ToShortDateString() + " " + deadLineDate.ToShortTimeString();
                                    }
                                    catch (System.Exception){}
                                }
                            }

                            break;
                    // Opportunities follow the same name fallbacks as cases, then add the account
                    // ("for") and objective lines.
                    case ObjectType.OPPORTUNITYOBJECT:
                        parentName = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_HOTLIST_OPPT", true); 
                        OpportunityAccess oppAccess = abMaster.CreateOpportunityAccess(LoginString);
                        Opportunity oppEntry = MaxData.getOppEntryByKey(oppAccess, sKey);

                        if (oppEntry != null)
                        {
                            if (!string.IsNullOrEmpty(oppEntry.ContactKey.Value)) {
                                try
                                {
                                    AbEntry tmpAb = MaxData.getEntryByKey(abAccess, oppEntry.ContactKey.Value);
                                    if (tmpAb is Contact)
                                    {
                                        AbEntry company = MaxData.getEntryByKey(abAccess, ((Contact)tmpAb).ParentKey.Value);
                                        abName += MaxData.getEntryNameWithFirstNameFirst(tmpAb, true) + " - " + MaxData.getEntryNameWithFirstNameFirst(company, true);
                                    }
                                    else
                                    {
                                        abName += MaxData.getEntryNameWithFirstNameFirst(tmpAb, true, true);
                                    }
                                }
                                catch
                                {
                                    try
                                    {
                                        Contact contact = (Contact)MaxData.getEntryByKey(abAccess,CurrentTask.ParentContactKey.Value);
                                        AbEntry company = MaxData.getEntryByKey(abAccess, contact.ParentKey.Value);
                                        abName += MaxData.getEntryNameWithFirstNameFirst(contact, true) + " - " + MaxData.getEntryNameWithFirstNameFirst(company, true);
                                    }
                                    catch
                                    {
                                        abName += oppEntry.ParentName.Value;                                        
                                    }
                                }
                            }
                            else
                                abName += oppEntry.ParentName.Value;
                                abName = Server.HtmlEncode(abName);
                                abName = abName + "<br>" + m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_TXT_OPP_FOR", true).Trim().TrimEnd(charsToTrim) + " ";
                                abName += Server.HtmlEncode(MaxData.getEntryNameWithFirstNameFirst(MaxData.getEntryByKey(abAccess, oppEntry.ParentKey), true));
                                abName = abName + "<br>" + m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_TXT_OPP_OBJECTIVE", true).Trim() + " ";
                                abName += Server.HtmlEncode(oppEntry.Objective.Value);
                            }
                            break;
                        // For a campaign: the campaign name and its start date in "ddd, MMM d,
                        // yyyy" form.
                        case ObjectType.CAMPAIGNOBJECT:
                            parentName = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_TXT_CAMPAIGN", true); //"Campaign ";
                            CampaignAccess campaignAccess = abMaster.CreateCampaignAccess(LoginString);
                            Campaign campaign = MaxData.getCampaignEntryByKey(campaignAccess, sKey);
                            abName = abName + m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_TXT_CAMPAIGN", true).Trim().TrimEnd(charsToTrim) + ": ";
                            abName += Server.HtmlEncode(campaign.Name.Value);
                            abName = abName + "<br>" + m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "FLD_OPP_START_DATE", true).Trim().TrimEnd(charsToTrim) + ": ";
                            DateTime displayDate = DateTime.Parse(campaign.StartDate.Value);
                            string dayStr = displayDate.ToString("ddd, MMM d, yyyy");
                            abName += dayStr;
                            break;
                        // For contacts and companies: the entry name, with the parent company
                        // added for contacts, then HTML-encoded.
                        case ObjectType.CONTACTOBJECT:
                        case ObjectType.CONTACT_PRIVATEOBJECT:
                        case ObjectType.CONTACT_PERSONALOBJECT:
                        case ObjectType.COMPANYOBJECT:
                            parentName = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_HOTLIST_ABOOK_ENTRY", true); 
                            AbEntry tempEntry = MaxData.getEntryByKey(abAccess, sKey);
                            abName += MaxData.getEntryNameWithFirstNameFirst(tempEntry, true);
                            if (MaxData.IsContact(tempEntry))
                                abName = abName + " - " + ((Contact)tempEntry).Parent.Value;
                            abName = Server.HtmlEncode(abName);
                            break;
                        // For a lead: first and last name with a single space only when both parts
                        // exist, plus " - company" when a company is set. An unreadable lead shows
                        // "[Access Denied]".
                        case ObjectType.LEADOBJECT:
                            parentName = m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_HOTLIST_LEAD", true); 
                            LeadAccess leadAccess = abMaster.CreateLeadAccess(LoginString);
                            Lead leadEntry = MaxData.getLeadEntryByKey(leadAccess, sKey);
                            if(leadEntry != null)
                            {
                                abName = leadEntry.FirstName.Value;	abName += ((abName.Length > 0) ? (" " + leadEntry.LastName.Value ): (leadEntry.LastName.Value));
                                abName += ((leadEntry.Company.Value.Length > 0) ? (" - " + leadEntry.Company.Value): (""));
                                abName = Server.HtmlEncode(abName);
                            }
                            else
                            {
                                abName = "[Access Denied]";
                            }
                                break;
                    }
                }
                catch
                {
                    // Any failure in the lookups appends the localized "not found" text, formatted
                    // with the parent type label chosen so far.
                    abName += string.Format(m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "GEN_HOTLIST_NOT_FOUND", true), parentName);
                }
        }
        /// <summary>
        /// Check whether a task is able to have both personal and p-shoot select options
        /// </summary>
        private bool IsValidPartnerToSwitchToPersonal(string sParentKey)
		{
			// Case and Opportunity should only schedule P-shoot task
            return (ObjectType.GetObjectType(sParentKey) != ObjectType.CSCASEOBJECT && 
                    ObjectType.GetObjectType(sParentKey) != ObjectType.OPPORTUNITYOBJECT &&
                    ObjectType.GetObjectType(sParentKey) != ObjectType.CAMPAIGNOBJECT);
		}

        /// <summary>
        /// Saves the new task entry
        /// </summary>
        protected void btnOk_OnClick(object sender, System.EventArgs e)
        {
            // The save path reads the stored referrer to detect a calendar origin, then saves; any
            // exception message is shown in red above the form.
            try
            {
                BackLinkManagement.ClearSubst(this);//clears the subst variable in the backlink
				
                string OriginalLink = Session[BackUrl] as string; 
                string link = BackLinkManagement.ProcessURL(this, OriginalLink);
				// A back link that carries openedFromCalendar=True makes the save return to the
				// calendar.
				if(link.Contains("openedFromCalendar=True"))
				{
					bFromCalendar = true;
				}
                SaveInput();
            }
            catch (System.Exception ex)
            {
                errorMsg = ex.Message;
                erMsg.Text = "<b style='color:red'>*" + errorMsg + "</b>";
                erMsg.Visible = true;
            }
        }

        /// <summary>
        /// Redirect using the backlinkmanagement class
        /// </summary>
        protected void btnCancel_OnClick(object sender, System.EventArgs e)
        {
            // get rid of task cache
            Session.Remove(strTaskEditSessionId);
            // Cancelling discards the cached form snapshot and the recorded notification answer,
            // so the next visit starts fresh.
            Session.Remove("_maxTaskAskOption_");
            BackLinkManagement.ClearSubst(this);//clears the subst variable in the backlink

            string OriginalLink = Session[BackUrl] as string;
            string link = BackLinkManagement.ProcessURL(this, OriginalLink);
            // Removes "&complete=true" from the back link before redirecting.
            link = link.Replace("&complete=true", ""); //  15.100 - part of 13.129 project
            Redirection.MobileRedirect(this, link);
        }

        /// <summary>
        /// Saves the task based on the inputs from the user
        /// Will check mandatory fields such as the activity and proper date fromats
        /// </summary>
        private void SaveInput()
        {
            // Records the notification answer unless a postback already stored one; later reads in
            // this method rely on it being present.
            if (Session["_maxTaskAskOption_"] == null)
                Session["_maxTaskAskOption_"] = this.textSelectedNotification.Value;
            else
                this.showNotofication = false;

            try
            {
                #region check inputs
                // Replaces CurrentTask in new mode and throws with a localized message for a
                // missing or too-short activity. The catch below shows that message.
                ValidateInput();

                #endregion

                if (CurrentTask.DateTime.Modifiable)
                {
                    try
                    {
                        String selectedDate = textSelectedDate.Value;
                        // The hidden date must be year-month-day separated by '-'. A missing part
                        // or a non-number fails the parse and shows the invalid-date message
                        // without saving.
                        String[] date = selectedDate.Split('-');

                        String year = date[0];
                        String month = date[1];
                        String day = date[2];

                        DateTime dateTime = new DateTime(Int32.Parse(year), Int32.Parse(month), Int32.Parse(day));

                        String maxDate = dateTime.ToShortDateString();

                        // A non-blank time is a tick count. Only its hour and minute are joined
                        // with the chosen day, and the task becomes timed.
                        if (textSelectedTime.Value.Trim().Length > 0)
                        {

                            Int64 selectedTicks = Int64.Parse(textSelectedTime.Value);
                            DateTime selectedTime = new DateTime(selectedTicks);

                            DateTime newTime = new DateTime(Int32.Parse(year), Int32.Parse(month), Int32.Parse(day), selectedTime.Hour, selectedTime.Minute, 00);
                            maxDate = newTime.ToString("yyyy-MM-dd HH:mm:ss.000");

                            CurrentTask.Timeless.Value = false;
                            CurrentTask.DateTime.Value = MaxData.ParseStringToMxDateTime(maxDate);
                        }
                        else
                        {
                            // No time selected: the task is stored at midnight of the chosen day
                            // with TimeValue "00:00:00" and marked timeless.
                            DateTime newTime = new DateTime(Int32.Parse(year), Int32.Parse(month), Int32.Parse(day), 00, 00, 00);
                            maxDate = newTime.ToString("yyyy-MM-dd HH:mm:ss.000");
                            CurrentTask.DateTime.Value = MaxData.ParseStringToMxDateTime(maxDate);
                            CurrentTask.DateTime.TimeValue = "00:00:00";
                            CurrentTask.Timeless.Value = true;
                        }
                    }
                    catch (System.Exception)
                    {
                        errorMsg = string.Format(m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "MSG_CS_INVALID_DATE_FORMAT", true), interfaceStringDate.TrimEnd(": ".ToCharArray()));
                        erMsg.Text = "<b style='color:red'>*" + errorMsg + "</b>";
                        erMsg.Visible = true;
                        return;
                    }
                }

                CurrentTask.Completed.Value = (checkboxComplete.Checked) ? 1 : 0;
                if (textSelectedPriority != null)
                {
                    CurrentTask.Priority.Value = textSelectedPriority.Value.Trim();
                }

                // Free text from the text area is the default; a value chosen from the activity
                // list takes precedence.
                string sActionType = tActivity.Value.Trim();
                if (textSelectedActivity.Value.Trim().Length > 0)
                {
                    sActionType = textSelectedActivity.Value.Trim();
                }

                // Removes the backslash that retrieveFromTempSave adds before quotes in the hidden
                // field.
                CurrentTask.Text.Value = sActionType.Replace("\\'", "'");

                string contactKey = "";
                if (CurrentKey != null)
                {
                    contactKey = CurrentKey.Value;
                }
                // Parent links change only when the with-entry choice can apply. For a new task
                // under a case or opportunity, the contact link is the record's contact or,
                // failing that, its parent; any other key links directly. Choosing personal clears
                // both contact and lead links.
                if (displayApptPersonal || (NewTaskMode && ObjectType.GetObjectType(contactKey) == ObjectType.CSCASEOBJECT) || ObjectType.GetObjectType(contactKey) == ObjectType.OPPORTUNITYOBJECT)
                {
                    if (!radio_personal.Checked)
                    {
                        if (NewTaskMode && (CurrentKey.Value != null))
                        {
                            MxKey parentMxKey = new MxKey(CurrentKey.Value);
                            if (parentMxKey.IsForObject("CSCase"))
                            {
                                CSCaseAccess caseAccess = abMaster.CreateCSCaseAccess(LoginString);
                                CSCase caseEntry = MaxData.getCSCaseByKey(caseAccess, CurrentKey.Value);

                                if (!string.IsNullOrEmpty(caseEntry.ContactKey.Value))
                                {
                                    CurrentTask.ParentContactKey.Value = caseEntry.ContactKey.Value;
                                }
                                else
                                {
                                    CurrentTask.ParentContactKey.Value = caseEntry.ParentKey;
                                }
                            }
                            else if (parentMxKey.IsForObject("Opportunity"))
                            {
                                OpportunityAccess OppAccess = abMaster.CreateOpportunityAccess(LoginString);
                                Opportunity Oppentry = MaxData.getOppEntryByKey(OppAccess, CurrentKey.Value);

                                if (!string.IsNullOrEmpty(Oppentry.ContactKey.Value))
                                {
                                    CurrentTask.ParentContactKey.Value = Oppentry.ContactKey.Value;
                                }
                                else
                                {
                                    CurrentTask.ParentContactKey.Value = Oppentry.ParentKey;
                                }
                            }
                            else
                            {
                                CurrentTask.ParentContactKey.Value = CurrentKey.Value;
                            }
                        }
                    }
                    else
                    {
                        CurrentTask.ParentContactKey.Value = "";
                        CurrentTask.LeadKey.Value = "";
                    }
                }

                //Assigned to
                if (assignToList.Count > 0 && IsAssignableUser(textSelectedAssignTo.Value))
                {
                    CurrentTask.Owner.Value = textSelectedAssignTo.Value;
                }

                // New tasks start with the alarm off and lead minutes from the user's default.
                // Units 1, 2 and 3 multiply by 60, 1440 and 10080, so a value of 2 with unit 1
                // gives 120 minutes.
                if (NewTaskMode)
                {
                    CurrentTask.Alarm.Value = 0;
                    int units = CurrentUser.Calendar.DefaultAlarmLeadUnits.Value;
                    int multiplier = 1;
                    if (units == 1)
                        multiplier = 60;
                    if (units == 2)
                        multiplier = 60 * 24;
                    if (units == 3)
                        multiplier = 60 * 24 * 7;
                    CurrentTask.LeadMinutes.Value = CurrentUser.Calendar.DefaultAlarmLeadValue.Value * multiplier;

                    taskAccess.Insert(CurrentTask);
                }
                else
                {
                    taskAccess.Update(CurrentTask);
                }

                if (blLastPage == "blCalTaskDetails")
                {
                    BackLinkManagement.ClearSubst(this);//clears the subst variable in the backlink
                }
                Encodable key = new Encodable(this, "key", true, CurrentTask.Key);

                // clears TPanelControls session cache
                Session.Remove(strTaskEditSessionId);

                // Read before removal. It was stored at the start of this method if it was
                // missing.
                string optionAnswer = Session["_maxTaskAskOption_"].ToString();
                Session.Remove("_maxTaskAskOption_");

                //check share appointment
                if ((CurrentTask.Owner.Value.Length > 0) && CurrentTask.Owner.Value != CurrentUser.Key)
                {
                    if (optionAnswer == "1" || optionAnswer == "2")
                    {
                        if (CurrentUser.Details.EmailAddress.Value.Trim().Length > 0)
                        {
                            //save last log Note id in session
                            Session["__Logged_Note_task_Notify__"] = taskAccess.MostRecentLoggedNote;

                            //Mobile redirect
                            string urlRedirect = "Content/ABook/TWriteEmail.aspx?taskkey=" + CurrentTask.Key;
                            // The parent key for the email page comes from the opened parent in
                            // edit mode, else the task's parent, else the key a new task was
                            // created under.
                            if (!NewTaskMode && parentKeyOpened != null)
                            {
                                urlRedirect += "&taskParentKey=" + parentKeyOpened.Value;
                            }
                            else if (CurrentTask.ParentKey.Value != null && CurrentTask.ParentKey.Value.Length > 0)
                            {
                                urlRedirect += "&taskParentKey=" + CurrentTask.ParentKey.Value;
                            }
                            else if (NewTaskMode && CurrentKey != null)
                            {
                                Encodable key2 = new Encodable(this, "taskParentKey", true, Server.UrlEncode(CurrentKey.Value));
                                urlRedirect += "&taskParentKey=" + key2.Value;
                            }
                            if (bFromCalendar)
                            {
                                urlRedirect += "&fromCalendar=true";
                            }
                            if (isLead)
                            {
                                urlRedirect += "&isLead=true";
                            }
							Redirection.MobileRedirect(this, urlRedirect);
                            return;
                        }
                    }
                }
                // From the calendar, the user returns to the calendar view with any search string
                // saved in session.
                if (bFromCalendar)
                {
                    String calenderLink = strAppPath + "/Content/Calendar/TDefault.aspx";
                    String searchStr = (String)Session[TDefault.CalendarSearchStr];
                    if (searchStr != null && searchStr.Length > 0)
                    {
                        calenderLink = calenderLink + "?" + searchStr;
                    }
                    Redirection.MobileRedirect(this, calenderLink);
                }
                else
                {
                    // Otherwise the appointments view of an entry is used: the page's opened
                    // parent, then the task's parent, then the key a new task was created under.
                    // The calendar is the last fallback.
                    if (parentKeyOpened != null)
                    {
                        Redirection.MobileRedirect(this, UrlManagement.AbEntryApptsUrl(parentKeyOpened, false));
                    }
                    if (CurrentTask.ParentKey.Value != null && CurrentTask.ParentKey.Value.Length > 0)
                    {
                        Encodable parentkey = new Encodable(this, "parentkey", true, Server.UrlEncode(CurrentTask.ParentKey.Value));
                        Redirection.MobileRedirect(this, UrlManagement.AbEntryApptsUrl(parentkey, false));
                    }
                    else if (NewTaskMode && CurrentKey != null)
                    {
                        Encodable parentkey = new Encodable(this, "parentkey", true, Server.UrlEncode(CurrentKey.Value));
                        Redirection.MobileRedirect(this, UrlManagement.AbEntryApptsUrl(parentkey, false));
                    }
                    else
                    {
                        String calendarLink = strAppPath + "/Content/Calendar/TDefault.aspx";
                        String searchStr = (String)Session[TDefault.CalendarSearchStr];
                        if (searchStr != null && searchStr.Length > 0)
                        {
                            calendarLink = calendarLink + "?" + searchStr;
                        }
                        Redirection.MobileRedirect(this, calendarLink);
                    }
                }
            }
            catch (System.Exception ex)
            {
                errorMsg = ex.Message;
                erMsg.Text = "<b style='color:red'>*" + errorMsg + "</b>";
                erMsg.Visible = true;
                return;
            }
        }

        /// <summary>
        /// Checks whether the user key is one of the entries of the assign-to list
        /// </summary>
        private bool IsAssignableUser(string userKey)
        {
            // Entries with fewer than two items are skipped; the comparison is an exact,
            // case-sensitive key match.
            foreach (ArrayList fields in assignToList)
            {
                if (fields.Count > 1 && string.Equals(fields[1] as string, userKey))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// verify user input
        /// </summary>
        private void ValidateInput()
        {
            // In new mode a fresh Task is built, bound to the key unless personal is checked, so
            // the fields set afterwards in SaveInput apply to it.
            if (NewTaskMode)
            {
                if (CurrentKey != null && !radio_personal.Checked)
                    CurrentTask = new Task(CurrentKey.Value);
                else
                    CurrentTask = new Task();
            }

            // activity    
            string sActionType = tActivity.Value.Trim();
            // Uses the same precedence as SaveInput: the list choice overrides the typed text.
            if (textSelectedActivity.Value.Trim().Length > 0)
            {
                sActionType = textSelectedActivity.Value.Trim(); ;
            }

            if (sActionType.Length == 0)
            {
                throw new Exception(m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "MSG_CAL_ACT_TXT_EMPTY", true));
            }

            // Enforces the field's MinimumCharacters; the message is formatted with that limit.
            if (sActionType.Length < CurrentTask.Text.MinimumCharacters)
            {
                throw new Exception(String.Format(m_StrMgr.GetString(ObjectType.UNDEFINEDOBJECT, "MSG_CAL_ACT_TXT_TOO_SHORT", true), CurrentTask.Text.MinimumCharacters));
            }
        }

        /// <summary>
        /// Gets the task with the following key
        /// </summary>
        /// <param name="key">key representation of the task</param>
        /// return the task or null if not found
        private Task GetTaskByKey(string key)
        {
            // An empty key returns null without a read; otherwise the first search match is
            // returned, or null when there is none.
            if (key != "")
            {
                TaskList tl = taskAccess.ReadList(Search.KEY(key));
                if (tl.Count > 0)
                    return tl[0];
            }
            return null;
        }
        /// <summary>
        /// Temp save crucial views ie. panelcontrols
        /// </summary>
        private void tempSave()
        {
            // Copies every posted field into the snapshot and stores it in session; the text area
            // value is kept twice, as activity and as entered activity.
            pcs.strActivity = tActivity.Value;
            pcs.strSelectedActivity = textSelectedActivity.Value;
            pcs.strEnterActivity = tActivity.Value;
            pcs.strSelectDate = textSelectedDate.Value;
            pcs.strSelectTime = textSelectedTime.Value;
            pcs.strSelectPriority = textSelectedPriority.Value.Trim();
            pcs.strSelectAssignTo = textSelectedAssignTo.Value;
            pcs.isCompleted = checkboxComplete.Checked;
            // The radio may be absent, in which case personalSelected keeps its default.
            if (radio_personal != null)
                pcs.personalSelected = radio_personal.Checked;

            Session[strTaskEditSessionId] = pcs;
        }
		
		/// <summary>
		/// Retrieves the temp saved data
		/// </summary>
		private void retrieveFromTempSave()
		{
			tActivity.Value = pcs.strActivity;
			// Quotes are backslash-escaped for the hidden field; SaveInput removes the escape
			// before storing the text.
			textSelectedActivity.Value = pcs.strSelectedActivity.Replace("'", "\\'");

            // Typed text in the text area takes precedence over the list choice when setting the
            // activity shown.
            strCurrentActivity = pcs.strSelectedActivity.Trim();
            if (tActivity.Value.Trim().Length > 0)
            {
                strCurrentActivity = tActivity.Value.Trim();
            }
            strCurrentActivity = HttpUtility.JavaScriptStringEncode(strCurrentActivity);

			strSelectDate = pcs.strSelectDate;
            strSelectTime = pcs.strSelectTime;
            strSelectPriority = pcs.strSelectPriority;
            strAssignTo = pcs.strSelectAssignTo;
            checkboxComplete.Checked = pcs.isCompleted;
			if(radio_personal != null)
				radio_personal.Checked = pcs.personalSelected;
		}

		/// <summary>
		/// set the asterisk mandantory mark if any field is missing the require characters
		/// </summary>
		private void setMandatoryLabelWithFieldsCheck()
		{
            // Characters trimmed from the label end before the red marker is added.
            char[] selfTokens = {':', '*', ' '};

            if (tActivity.Value.Length == 0)
            {
                // Removes any earlier red span, trims ':', '*' and spaces, then wraps the result.
                // "Activity*:" becomes "<span style='color:red'>Activity*:</span>", and repeated
                // calls do not nest spans.
                interfaceStringActivity = "<span style='color:red'>" + interfaceStringActivity.Replace("<span style='color:red'>", "").Replace("</span>", "").TrimEnd(selfTokens) + "*:</span>";
			}
		}

        /// <summary>
        /// Returns a new, empty ArrayList.
        /// </summary>
        public static System.Collections.ArrayList gdf() {
            System.Collections.ArrayList hotList = new System.Collections.ArrayList();
            HttpContext context = HttpContext.Current;
            System.Web.SessionState.HttpSessionState ses = context.Session;
            AddressBookMaster abm = Valraria.Web.ValrariaSession.AbMaster;
            
            return hotList;
        }

		#region Web Form Designer generated code
        /// <summary>
        /// Runs the designer setup before the base Init processing.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    

		}
		#endregion
	}
}
