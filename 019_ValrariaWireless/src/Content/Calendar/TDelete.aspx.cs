/*
 * Confirms and carries out the deletion of one task or appointment on the mobile site. Page_Load
 * reads the key, parentkey and openedFromCalendar query values. On first load it also picks the
 * confirmation text, any group or recurrence warning and the email-notification checkbox state,
 * and saves the activity's date in ViewState. ok_onclick deletes the item. It then either passes a
 * notification note and recipient keys through Session to the email compose page, or redirects to
 * the parent entry's list or the calendar day. cancel_onclick returns to the item's detail page.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using Valraria.Data;
using Valraria.Web;
using RenvaZa;

namespace Valraria.Wireless.Content.Calendar
{
    /// <summary>
    /// Inherits CurrentUser from MaxWirelessPage, and reads that user's notification setting, key
    /// and email address from it.
    /// </summary>
    public class TDelete : MaxWirelessPage
    {
        #region Private_Variables
        /// <summary>
        /// Rebuilt from the key query value on each request, and again inside GetCurrentTask.
        /// Handlers read it only after Page_Load has set it.
        /// </summary>
        private Encodable CurrentKey;
        private StrResourceMgr m_StrMgr;
        /// <summary>
        /// Not kept in ViewState, so each postback recomputes it in Page_Load. ASP.NET runs
        /// Page_Load before the click handlers, so they see the right value.
        /// </summary>
        private bool isTask = false;
        protected string interfaceStringDelOk;
        /// <summary>
        /// Stays null when parentkey is missing or empty, which is why ok_onclick checks for null
        /// before using it.
        /// </summary>
        private Encodable eParentKey;
        #endregion

        #region Controls
        protected HtmlForm FormAppDelete;
        protected HtmlInputCheckBox checkboxEmailNotification;
        protected HtmlGenericControl labelcheckboxEmailNotification;
        protected HtmlAnchor app_delete_ok;
        protected HtmlAnchor app_delete_cancel;
        #endregion


        #region PageVariables
        protected string strDeleteMsg = "";
        /// <summary>
        /// Stays empty unless the appointment is a group appointment with more than one user.
        /// </summary>
        protected string groupWarning = "";
        protected string strDeleteTitle = "";
        protected string interfaceStringEmailNotification = "";
        protected string interfaceStringDelYes = "";
        protected string interfaceStringDelNo = "";
        #endregion

        /// <summary>
        /// Gets or sets the current activity value.
        /// </summary>
        /// <value>The current activity DateTime.</value>
        private DateTime CurrentActivityDateTime
        {
            get
            {
                // Only the first load stores a value, and only when the task or appointment was
                // found.
                if (ViewState["__currentActivityDateTime"] != null)
                {
                    return (DateTime)ViewState["__currentActivityDateTime"];
                }

                // If the item was not found, this returns DateTime.MinValue, so the calendar
                // redirect goes to year 1, month 1, day 1.
                return default(DateTime);
            }
            set { ViewState["__currentActivityDateTime"] = value; }
        }


        /// <summary>
        /// Gets or sets the is activity opened from calendar that is passed 
        /// through the query string.
        /// </summary>
        /// <value>The value of is  activity opened from calendar.</value>
        private bool IsActivityOpenedFromCalendar
        {
            get
            {
                // Reads as false when nothing has been stored, and no code sets it back to false.
                return ((ViewState["__isActivityOpenedFromCalendar"] != null) && (bool)ViewState["__isActivityOpenedFromCalendar"]);
            }
            set { ViewState["__isActivityOpenedFromCalendar"] = value; }
        }


        /// <summary>
        /// Sets the interface strings.
        /// </summary>
        private void SetInterfaceStrings()
        {
            // Expects the session to hold the string manager. Page_Load and ok_onclick use
            // m_StrMgr later, so this call must come first.
            m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];
            interfaceStringDelOk = m_StrMgr.GetString(-1, "GEN_TXT_OK", true);
            strDeleteTitle = m_StrMgr.GetString(-1, "GEN_CONFIRM_DELETE", true);
            interfaceStringEmailNotification = m_StrMgr.GetString(-1, "GEN_APPT_EMAIL_NOTIFICATION", true);
            interfaceStringDelYes = m_StrMgr.GetString(-1, "GEN_TXT_YES", true);
            interfaceStringDelNo = m_StrMgr.GetString(-1, "GEN_TXT_NO", true);
            // Binds only after the strings are loaded, so binding expressions see the localized
            // text.
            this.DataBind();
        }


        protected void Page_Load(object sender, EventArgs e)
        {
            // The access check runs before any query value or record is read.
            SessionManagement.CheckAccess(this);

            SetInterfaceStrings();

            BackLinkManagement.ClearSubst(this);
            BackLinkManagement.SetSubst(this);

            // Both accessors are created because the item type is only known once the key is
            // parsed.
            Valraria.Data.TaskAccess taskAccess = ValrariaSession.AbMaster.CreateTaskAccess(SessionManagement.LoginString(this));
            Valraria.Data.AppointmentAccess appAccess = ValrariaSession.AbMaster.CreateAppointmentAccess(SessionManagement.LoginString(this));

            if (Request.QueryString["key"] != null)
            {
                CurrentKey = new Encodable(this, "key");
                int nType = Valraria.Data.ObjectType.GetObjectType(CurrentKey.Value);
                // Only object type 9 takes the task path, and every other type is handled as an
                // appointment. With no key query value, isTask stays false.
                isTask = (nType == 9);
            }

            if ((Request.QueryString["parentkey"] != null)
                && (Request.QueryString["parentkey"].Length > 0)
                )
            {
                // The value is passed explicitly, so this uses the four-argument constructor
                // rather than the one for key.
                this.eParentKey = new Encodable(this, "parentkey", true, Request.QueryString["parentkey"]);
            }

            // The comparison ignores case, so "true" and "TRUE" both set the flag, and any other
            // value leaves it unchanged.
            if ((Request.QueryString["openedFromCalendar"] != null)
                && (Request.QueryString["openedFromCalendar"].ToUpperInvariant().Equals("TRUE")))
            {
                IsActivityOpenedFromCalendar = true;
            }

            // This only runs on first load. On postback, the date and calendar flag come back from
            // ViewState.
            if (!IsPostBack)
            {
                if (isTask)
                {
                    strDeleteMsg = m_StrMgr.GetString(-1, "MSG_TASK_DELETECONFIRMATION", true);

                    Valraria.Data.Task thisTask = GetCurrentTask(CurrentKey.Value, taskAccess);                    

                    // The task's date is reduced to the date alone before it is stored.
                    if (thisTask != null)
                        CurrentActivityDateTime = MaxData.ParseMxDateToDateOnly(thisTask.DateTime);
                }
                else
                {
                    Valraria.Data.Appointment thisAppt = GetCurrentAppt(CurrentKey.Value, appAccess);

                    // Select current activity date from calendar
                    if (thisAppt != null)
                        CurrentActivityDateTime = MaxData.ParseMxDateToDateOnly(thisAppt.DateTime);

                    // For example, a group appointment with two users gets the warning, and one
                    // with a single user does not.
                    if (thisAppt != null && thisAppt.IsGroup.Value == 1 && thisAppt.Users.Count > 1)
                    {
                        groupWarning = m_StrMgr.GetString(-1, "MSG_APPT_DELETECONFIRMATION_GROUPWARNING", true);
                    }

                    if (thisAppt != null && thisAppt.IsRecurring.Value == 1)
                    {
                        strDeleteMsg = m_StrMgr.GetString(-1, "MSG_APPT_DELETECONFIRMATION_RECUR", true);
                    }
                    else
                    {
                        strDeleteMsg = m_StrMgr.GetString(-1, "MSG_APPT_DELETECONFIRMATION", true);
                    }
                }

                // The checkbox starts hidden and is shown only when the user's notification
                // setting is nonzero. Inside that branch the setting is nonzero, so the box is
                // always pre-checked.
                checkboxEmailNotification.Visible = false;
                labelcheckboxEmailNotification.Visible = false;
                if (this.CurrentUser.Calendar.EmailAppointmentNotification.Value != 0)
                {
                    checkboxEmailNotification.Visible = true;
                    labelcheckboxEmailNotification.Visible = true;
                    checkboxEmailNotification.Checked = this.CurrentUser.Calendar.EmailAppointmentNotification.Value == 0 ? false : true;
                }

                if (IsActivityOpenedFromCalendar)
                {
                    // Falling back to the logged-in user makes the keys match, which skips the
                    // override below.
                    Valraria.Data.User calendarUser = SessionManagement.CurrentCalendarUser(this);
                    if (calendarUser == null)
                    {
                        calendarUser = CurrentUser;
                    }

                    if (calendarUser.Key != CurrentUser.Key)
                    {
                        // if calendar user and logged in user are different then change check box to checked.
                        if (CurrentUser.Calendar.EmailAppointmentNotification.Value != 0)
                        {
                            checkboxEmailNotification.Checked = true;
                        }
                    }
                }
                

                // We decided not to show the email appointment notification to the user if 
                // task is owned by the user.

                if (isTask)
                {
                    // The task is fetched a second time. If the current user owns it, the checkbox
                    // is hidden and unchecked, so ok_onclick will skip the email branch.
                    Valraria.Data.Task thisTask = GetCurrentTask(CurrentKey.Value, taskAccess);

                    if (thisTask != null && thisTask.Owner.Value == CurrentUser.Key)
                    {
                        checkboxEmailNotification.Visible = false;
                        labelcheckboxEmailNotification.Visible = false;
                        checkboxEmailNotification.Checked = false;
                    }
                }

            }
        }



        /// <summary>
        /// Translates the key for the logged-in user's ID before reading, and returns the first
        /// record found, or null when the list is empty.
        /// </summary>
        private Valraria.Data.Appointment GetCurrentAppt(string entryKey, Valraria.Data.AppointmentAccess appAccess)
        {
            Valraria.Data.AppointmentList thisAppts =
                appAccess.ReadListSpecial(
                appAccess.TranslateKeyForUser(entryKey, SessionManagement.CurrentUser(this).UserId.Value),
                "", "", "", "", false, 0);

            // Returns null when nothing matches.
            if (thisAppts.Count > 0)
                return thisAppts[0];

            return null;
        }


        private Valraria.Data.Task GetCurrentTask(string entryKey, Valraria.Data.TaskAccess taskAccess)
        {
            // Resets CurrentKey from the query string whatever entryKey is passed, but the search
            // itself uses entryKey.
            CurrentKey = new Encodable(this, "key");
            Valraria.Data.TaskList thisTask =
                taskAccess.ReadList(
            Search.KEY(entryKey));
            if (thisTask.Count > 0)
                return thisTask[0];

            return null;
        }


        /// <summary>
        /// to handle ok button click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ok_onclick(object sender, EventArgs e)
        {
            // Stays empty if the description fetch throws, which later selects the branch that
            // only strips the marker.
            string strDescription = "";
            List<string> keyList = new List<string>();
            AppointmentAccess appAccess = null;
            TaskAccess taskAccess = ValrariaSession.AbMaster.CreateTaskAccess(SessionManagement.LoginString(this));

            try
            {
                appAccess = ValrariaSession.AbMaster.CreateAppointmentAccess(SessionManagement.LoginString(this));

                // The description is fetched before anything is deleted, and later goes into the
                // notification note. It is read through the appointment accessor even for tasks.
                strDescription = appAccess.GetDescription(CurrentKey.Value);

                // Delete corresponding Activity
                if (isTask)
                {
                    taskAccess.Delete(CurrentKey.Value);
                }
                else
                {
                    // Deletes by the key of the record that was read back, not by CurrentKey
                    // directly. If nothing is found, no delete call is made.
                    AppointmentList appList = appAccess.ReadListSpecial(CurrentKey.Value, "", "", "", "", false, 1);
                    if (appList.Count > 0)
                    {
                        if (appList[0].AbEntryKeys.Count > 0)
                        {
                            // The listed field IDs are passed to ReadListFull for the linked
                            // address-book entries.
                            ArrayList abEntryKeyFieldList = new ArrayList() { 58850, 58852, 58853 };
                            AbEntryAccess abEntryAccess = ValrariaSession.AbMaster.CreateAbEntryAccess(SessionManagement.LoginString(this));
                            AbEntryList abEntryList = abEntryAccess.ReadListFull(Search.LIST(appList[0].AbEntryKeys), abEntryKeyFieldList, 0);

                            foreach (AbEntry abEntry in abEntryList)
                            {
                                // Only linked entries with a usable email address are collected,
                                // and they become the recipients passed on through
                                // Session["LoggingToKeys"].
                                if (!String.IsNullOrEmpty(LoggingDetailHelper.GetBestEmailAddress(abEntry)))
                                {
                                    keyList.Add(abEntry.Key);
                                }
                            }
                        }

                        appAccess.Delete(appList[0].Key, true, false);
                    }
                }

            }
            catch (Exception)
            {
                // if exception while deleting the item 
                if (isTask)
                {
                    // After any failure in the try block, the user is sent back to the item's
                    // detail page.
                    Redirection.MobileRedirect(this, UrlManagement.TaskDetailsUrl(this.CurrentKey, eParentKey, IsActivityOpenedFromCalendar, false));
                }
                else
                {
                    Redirection.MobileRedirect(this, UrlManagement.AppointmentDetailsUrl(this.CurrentKey, eParentKey, IsActivityOpenedFromCalendar, false));
                }

            }

            // Email follows only when the box is checked and the logged-in user's email address is
            // not blank. Otherwise the code redirects to a list or to the calendar.
            if ((checkboxEmailNotification.Checked) && (CurrentUser.Details.EmailAddress.Value.Trim().Length > 0))
            {
                if (!isTask)
                {
                    if (strDescription.Trim().Length > 0)
                    {
                        // The accessor's logged note is split at the marker string. The constant
                        // 26 is the marker's length, so logNoteEnd starts right after it. For
                        // example, "A<marker>B" becomes "A" + header + "\r\n" + description +
                        // "\r\n\r\n" + "B".
                        string logNote = appAccess.MostRecentLoggedNote.Trim(new char[] { '\r', '\n' });
                        int breakPoint = logNote.IndexOf("<<=Max=App=deatil=break=>>");
                        string logNoteStart = logNote.Substring(0, breakPoint);
                        string logNoteEnd = logNote.Substring(breakPoint + 26);

                        string newlogNote = logNoteStart + m_StrMgr.GetString(-1, "GEN_APPOINTMENT_NOTIFICATION_NOTE_HEADER", true) + "\r\n"
                            + strDescription + "\r\n\r\n" + logNoteEnd;

                        Session["__Logged_Note_Appt_Notify__"] = newlogNote;
                    }
                    else
                    {
                        // With no description, the marker is simply removed from the note.
                        Session["__Logged_Note_Appt_Notify__"] = appAccess.MostRecentLoggedNote.Trim(new char[] { '\r', '\n' }).Replace("<<=Max=App=deatil=break=>>", "");
                    }

                    // The compose page reads the recipient keys and note from Session. The
                    // deleted=true flag goes in its query string.
                    Session["LoggingToKeys"] = keyList;
                    string url = "Content/ABook/TWriteEmail.aspx?apptkey=" + CurrentKey.Value + "&deleted=true";
                    if (eParentKey != null && eParentKey.Value.Length > 0)
                    {
                        // The parent key is URL-encoded on this appointment path.
                        url += "&appParentKey=" + Server.UrlEncode(eParentKey.Value);
                    }

                    Redirection.MobileRedirect(this, url);
                }
                else
                {
                    // For tasks, the logged note is passed on as it is, with no marker handling
                    // and no recipient list.
                    Session["__Logged_Note_task_Notify__"] = taskAccess.MostRecentLoggedNote;
                    string url = "Content/ABook/TWriteEmail.aspx?taskkey=" + CurrentKey.Value;
                    if (eParentKey != null && eParentKey.Value.Length > 0)
                    {
                        url += "&taskParentKey=" + eParentKey.Value;
                    }

                    if (IsActivityOpenedFromCalendar)
                    {
                        url += "&fromCalendar=true";
                    }

                    Redirection.MobileRedirect(this, url);
                }
            }
            else
            {
                // A parent key of 10 characters or fewer is treated as no parent, so the user goes
                // to the calendar day.
                if ((eParentKey != null) && (eParentKey.Value.Length > 10))
                {
                    // When the item was not opened from the calendar, the user returns to the
                    // parent address-book entry's task or appointment list.
                    if (!IsActivityOpenedFromCalendar)
                    {
                        if (isTask)
                        {
                            Redirection.MobileRedirect(this, UrlManagement.AbEntryTasksUrl(eParentKey, true));
                        }
                        else
                        {
                            Redirection.MobileRedirect(this, UrlManagement.AbEntryApptsUrl(eParentKey, true));
                        }
                    }
                    else
                    {                        
                        // When it was opened from the calendar, the user goes to the day stored on
                        // first load.
                        Redirection.MobileRedirect(this, UrlManagement.CalendarPage(CurrentActivityDateTime.Year.ToString(), CurrentActivityDateTime.Month.ToString(), CurrentActivityDateTime.Day.ToString()));
                    }
                }
                else
                {
                    // The activity date is split into year, month and day strings for the calendar
                    // URL.
                    Redirection.MobileRedirect(this, UrlManagement.CalendarPage(CurrentActivityDateTime.Year.ToString(), CurrentActivityDateTime.Month.ToString(), CurrentActivityDateTime.Day.ToString()));
                }
            }
        }


        /// <summary>
        /// hadle cancel button click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void cancel_onclick(object sender, EventArgs e)
        {
            // Nothing is deleted here. The task or appointment detail page is chosen by isTask,
            // which Page_Load computed earlier in the same request.
            if (isTask)
            {
                Redirection.MobileRedirect(this, UrlManagement.TaskDetailsUrl(CurrentKey, eParentKey, IsActivityOpenedFromCalendar, false));
            }
            else
            {
                Redirection.MobileRedirect(this, UrlManagement.AppointmentDetailsUrl(CurrentKey, eParentKey, IsActivityOpenedFromCalendar, false));
            }
        }


        protected override void OnInit(EventArgs e)
        {
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            InitializeComponent();
            // The empty InitializeComponent runs first, then the base class's OnInit.
            base.OnInit(e);
        }
        
        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {

        }
    }
}
