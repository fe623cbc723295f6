/*
 * Renders a mobile calendar page that shows one user's appointments and tasks for a single day or
 * a Sunday-to-Saturday week, grouped by date for the page template. Page_Load works out the
 * logged-in user and the calendar owner, from the calUser query or the "__cCalu" session entry,
 * and stores the chosen daily or weekly view as a per-user config setting through SetView.
 * DisplayCalendar then reads that view back, resolves the date, and passes the view name to
 * ManageActions, which calls DisplayCalendarContent. DisplayCalendarContent builds the navigation
 * URLs and titles and fills displayAppList and displayTaskList through the appointment and task
 * list builders. The carry-forward flag turns the task list into an overdue list and is passed
 * between requests through the "__flag_carryward__" session entry. A static page method,
 * performComplete, toggles the completed state of one task or appointment outside the page
 * lifecycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Valraria.Web;
using RenvaZa;
using Valraria.Data;
using Valraria.Portal.Shared;
using System.Collections;

namespace Valraria.Wireless.Content.Calendar
{
    /// <summary>
    /// This class defines the default calendar page.
    /// </summary>
    public class TDefault : MaxWirelessPage
    {
        // the screenWidths determine how many characters a string needs to be to fit in a line
        const int Date_Today = -921;

        /// <summary>
        /// Session key for the query-string part of the last request. Page_Load resets it to an
        /// empty string on each load and then stores everything after the first "?" of the raw URL.
        /// </summary>
        public static string CalendarSearchStr = "__Max_Calendar_Search_String__";

        const int screenWidth = 40;

        // these display booleans control whether the calendar, tasks and appointments are displayed directly on this page or whether they
        // require the user to click on a link to be displayed. The Design document specifies the optional behaviour as being unclear
        const bool bShowTodayLink = false;
        const bool DoNotShowApptsExplicitly = false;
        const bool DoNotShowTasksExplicitly = false;

        // this is the current date
        private DateTime CurrentDate;

        /// <summary>
        /// Comes from the "StringResourceManager" session entry in Page_Load, and every localized
        /// label on the page is looked up through it with section -1.
        /// </summary>
        private StrResourceMgr m_StrMgr;
        private AppointmentAccess appAccess;
        private TaskAccess taskAccess;
        private ConfigSettingAccess cfgAccess;
        private User CurrentUser;
        /// <summary>
        /// Owner of the calendar being shown, which can differ from CurrentUser. Appointment and
        /// task reads use this user's Key, while working days and the stored view setting use
        /// CurrentUser.
        /// </summary>
        private User CurrentCalendarUser;
        /// <summary>
        /// abAccess and leadAccess stay null until getABEntry or getLeadEntry first needs them.
        /// They are then created once and reused for every later lookup on the same request.
        /// </summary>
        private AbEntryAccess abAccess;
        private LeadAccess leadAccess;
        private AddressBookMaster abMaster;
        /// <summary>
        /// True when tasks are shown as the overdue ("carry forward") list. When it is true,
        /// appointments are skipped entirely and the task titles change.
        /// </summary>
        protected bool bCarryForwardFlag;
        /// <summary>
        /// Set by SetView from the view name. Page_Load reads it afterwards to point the
        /// daily/weekly toggle link at the opposite view.
        /// </summary>
        private bool bIsWeekly;
        /// <summary>
        /// Culture used for every date and time string on the page, taken from the browser's first
        /// preferred language.
        /// </summary>
        protected System.Globalization.CultureInfo Culture;
        /// <summary>
        /// Computed only on the first request (not on postbacks). They are true for both when the
        /// calendar owner is the logged-in user.
        /// </summary>
        protected bool canModifyAppt;
        protected bool canModifyTask;
        protected global::Wireless.UserControls.Overlay idOverlay;

        /// <summary>
        /// Localized labels bound by the page template. They start empty and are filled in
        /// Page_Load, ManageActions and DisplayCalendarContent.
        /// </summary>
        protected String interfaceStrCalendarTitle = "";
        protected String interfaceStrCalendarNoAppDate = "";
        protected String interfaceStrCalendarNoAppWeek = "";
        protected String interfaceStrCalendarNoTaskDate = "";
        protected String interfaceStrCalendarNoTaskWeek = "";
        protected String interfaceStringAction = "";
        protected String interfaceStringSelectUser = "";
        protected String interfaceStringActionViewDailyWeekly = "";
        protected String interfaceStringActionViewAvailable = "";
        protected String interfaceStringActionAddApp = "";
        protected String interfaceStringActionAddTask = "";
        protected String interfaceStringActionOverdueTask = "";
        protected String interfaceStringApps = "";
        protected String interfaceStringTasks = "";
        protected String interfaceStringDeclined = "";
        protected String interfaceStringComplete = "";
        protected String interfaceStringInComplete = "";
        /// <summary>
        /// Appointment rows grouped by date. Each key is the long date text plus "_2" (today), "_1"
        /// (working day) or "_0" (other day), and each value is a list of eight-string rows.
        /// </summary>
        protected Dictionary<string, ArrayList> displayAppList = new Dictionary<string, ArrayList>();
        /// <summary>
        /// Task rows grouped the same way as displayAppList. Each value is a list of seven-string
        /// rows, and DisplayTaskList clears the dictionary before filling it.
        /// </summary>
        protected Dictionary<string, ArrayList> displayTaskList = new Dictionary<string, ArrayList>();
        /// <summary>
        /// Heading above the list: the long date in daily view, or "start - end" short dates in
        /// weekly view. It defaults to a non-breaking space so the heading cell is never empty.
        /// </summary>
        protected String strWeekDailyTitle = "&nbsp";
        /// <summary>
        /// Lower-case "true"/"false" copies of the carry-forward and weekly state, for use in the
        /// page's script or markup.
        /// </summary>
        protected String strIsCarryForward = "false";
        protected String strIsWeekly = "false";
        /// <summary>
        /// Previous and next links: one day apart in daily view and seven days apart in weekly
        /// view, set in DisplayCalendarContent.
        /// </summary>
        protected String strCurrentDateLeftShiftUrl = "";
        protected String strCurrentDateRightShiftUrl = "";
        /// <summary>
        /// Selected date as yyyy-MM-dd, set by GetCurrentDate on both of its paths.
        /// </summary>
        protected String strCurrentSelectDate = "";
        protected String strDailyWeeklyActionUrl = "";
        protected String strAddAppActionUrl = "";
        protected String strAddTaskActionUrl = "";
        protected String strViewHideOverdueActionUrl = "";
        protected String strViewAvailableUrl = "";
        protected String strCurrentUserKey = "";

        /// <summary>
        /// JSON array of the CalendarUser entries from CalendarUsers, filled by Page_Load with
        /// JavaScriptSerializer.
        /// </summary>
        protected String strUsersJson = "";

        /// <summary>
        /// Builds the list of calendars the logged-in user may switch to. A user is included only
        /// if they are both a team-calendar member readable by the logged-in user and someone whose
        /// hotlist that user can see or modify. The list is then filtered by the rules below.
        /// </summary>
        protected ArrayList CalendarUsers {
            get {
                // Generate the list of "calendars" to show.
                // The list is every user the current user can see in the hotlist OR every user the current user can see in a teamlist that includes the current user
                // First thing we need to do is generate a list of members of any teams this user is a member of that the User can see. This is based solely on the logged in user
                // not the selected user
                ValrariaDataAccess dataAccess = new ValrariaDataAccess();
                OptionAccess optionAccess = dataAccess.OptionAccess;
                // Full user list from the session cache, which is the source of the display data.
                // The two key lists below only decide who is kept.
                ArrayList allUsers = (ArrayList)Session["__optionAccessUserCache"];
                bool isCloudMode = false;
                // Reading the setting can throw, for example when the EnableHostedCloudMode key is
                // missing and ToString is called on null. The catch treats any such failure as not
                // in cloud mode. A present value is compared to "true" ignoring case.
                try
                {
                    isCloudMode = 0 == string.Compare(System.Configuration.ConfigurationManager.AppSettings["EnableHostedCloudMode"].ToString(), "true", true);
                }
                catch (Exception)
                {
                    isCloudMode = false;
                }
                // Based only on the logged-in user, never on the calendar currently being viewed.
                AppMemberList teamCalendarAppMemberList = dataAccess.UserAccess.ReadCalendarAppMemberReadList(CurrentUser.Key);
                // make list of teamCalendarAppMemberList user keys
                ArrayList teamCalendarAppMemberListUserKeys = new ArrayList();
                foreach (AppMember appMember in teamCalendarAppMemberList)
                {
                    if (appMember != null)
                    {
                        teamCalendarAppMemberListUserKeys.Add(appMember.Key);
                    }
                }
                // Null entries are skipped below so that only real user keys take part in the
                // intersection.
                ArrayList listOfUsersCurrentUserCanSeeOrModify = MaxData.GetListOfUsersLoggedInUserCanSeeOrModifyHotlistOf(Session, false, optionAccess);

                // make list of users current user can see or modify
                ArrayList currentUserCanSeeOrModifyUserKeys = new ArrayList();
                foreach (OptionListUser user in listOfUsersCurrentUserCanSeeOrModify)
                {
                    if (user != null)
                    {
                        currentUserCanSeeOrModifyUserKeys.Add(user.sUserKey);
                    }
                }

                // intersect teamCalendarAppMemberList user keys and currentUserCanSeeOrModifyUserKeys
                String[] teamCalendarUserKeys = teamCalendarAppMemberListUserKeys.Cast<String>().ToArray();
                String[] visibleUserKeys = currentUserCanSeeOrModifyUserKeys.Cast<String>().ToArray();
                // Intersect yields each key at most once. For example, team keys {A, B, C} and
                // visible keys {B, C, D} give {B, C}.
                IEnumerable<string> intersectResultUserKeys = teamCalendarUserKeys.Intersect(visibleUserKeys); 

                // pick the users that has the intersect user keys with the properties (Id, key, dispname)
                ArrayList AppMembersList = new ArrayList();
                foreach (OptionListUser user in allUsers)
                {
                    // The two system accounts EMAILUSER and WEBUSER are never offered as
                    // calendars.
                    if (user.sUserId != "EMAILUSER" && user.sUserId != "WEBUSER")
                    {
                        // In cloud mode the HYZACFRCPL account is hidden from everyone except that
                        // account itself. Outside cloud mode it is treated like any other user.
                        if ((user.sUserId != "HYZACFRCPL") || (!isCloudMode) || (CurrentUser.UserId.Value == "HYZACFRCPL"))
                        {
                            // A user must also be allowed to log in to Valraria or the portal, and
                            // must be in the intersected key set.
                            if (user.bAllowValrariaOrPortalLogin && intersectResultUserKeys.Contains(user.sUserKey))
                            {
                                // The user id is upper-cased invariantly before it goes into the
                                // CalendarUser entry, while the key and display name are kept as
                                // stored.
                                String userIdString = user.sUserId.ToUpperInvariant();
                                String userKeyString = user.sUserKey;
                                String dispayNameString = user.sDisplayName;

                                var userInfoItem = new CalendarUser(userIdString, userKeyString, dispayNameString);
                                AppMembersList.Add(userInfoItem);
                            }
                        }
                    }
                }
                return AppMembersList;
            }
        }
        /// <summary>
        /// Runs the whole page build in order: access check and back links, labels, the logged-in
        /// and calendar users, data access objects, culture, view selection, DisplayCalendar, and
        /// finally the action URLs, user JSON and modify rights.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The access check runs first, before any session data such as the string manager or
            // current user is read.
            SessionManagement.CheckAccess(this);
            BackLinkManagement.setBackLinkUrl(this, "blCalDefault");
            BackLinkManagement.Clear(this, "blCalTaskEditDetails");
            BackLinkManagement.Clear(this, "blCalApptEditDetails");

            // Every label below is looked up once per load. Some are later replaced by
            // ManageActions or DisplayCalendarContent depending on the view and the carry-forward
            // flag.
            m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];
            abMaster = ValrariaSession.AbMaster;
            this.interfaceStrCalendarTitle = m_StrMgr.GetString(-1, "GEN_TXT_DAILY_CAL");

            this.interfaceStringAction = m_StrMgr.GetString(-1, "MNU_TXT_ACTIONS");
            this.interfaceStringActionViewDailyWeekly = m_StrMgr.GetString(-1, "MNU_TXT_VIEW_DAILY");
            this.interfaceStringActionViewAvailable = m_StrMgr.GetString(-1, "MNU_TXT_VIEW_AVAILABLE");
            this.interfaceStringActionAddApp = m_StrMgr.GetString(-1, "GEN_APPT_EDIT_NEW_APPT");
            this.interfaceStringActionAddTask = m_StrMgr.GetString(-1, "MNU_ADD_A_TASK");
            this.interfaceStringActionOverdueTask = m_StrMgr.GetString(-1, "MNU_TXT_ALL_UNFINISHED_TASKS");
            this.interfaceStringApps = m_StrMgr.GetString(-1, "GEN_APPTS_PLURAL");
            this.interfaceStringTasks = m_StrMgr.GetString(-1, "GEN_TASKS_PLURAL");
            this.interfaceStringDeclined = m_StrMgr.GetString(-1, "APP_RESPONSE_DECLINED");
            this.interfaceStringComplete = m_StrMgr.GetString(-1, "GEN_CAL_COMPLETE");
            this.interfaceStringInComplete = m_StrMgr.GetString(-1, "GEN_CAL_INCOMPLETE");
            this.interfaceStringSelectUser = m_StrMgr.GetString(-1, "GEN_CALENDAR_SELECT_A_CALENDAR");

            // who is logged in?
            CurrentUser = SessionManagement.CurrentUser(this);
            // Exposed to the page so client code can tell the logged-in user's key apart from the
            // calendar owner's.
            this.strCurrentUserKey = CurrentUser.Key;
            CurrentCalendarUser = SessionManagement.CurrentCalendarUser(this);
            // Without a remembered calendar owner, the logged-in user's own calendar is shown and
            // cached under "__cCalu" for later requests and for performComplete.
            if (CurrentCalendarUser == null)
            {
                Session.Add("__cCalu", CurrentUser);
                CurrentCalendarUser = CurrentUser;
            }
            // they could be choosing someone else's calendar
            if (Request.QueryString["calUser"] != null)
            {
                // A calUser key in the query switches calendars. It is applied only if the key
                // matches a user, and the match is remembered in "__cCalu". An unknown key leaves
                // the previous owner in place.
                string userKey = Request.QueryString["calUser"];
                UserAccess userAccess = abMaster.CreateUserAccess(this.LoginString);
                UserList userList = userAccess.ReadList(Search.KEY(userKey));
                if (userList != null && userList.Count > 0)
                {
                    CurrentCalendarUser = userList[0];
                    Session["__cCalu"] = CurrentCalendarUser;
                }
            }
            appAccess = abMaster.CreateAppointmentAccess(SessionManagement.LoginString(this));
            taskAccess = abMaster.CreateTaskAccess(SessionManagement.LoginString(this));
            cfgAccess = abMaster.CreateConfigSettingAccess(SessionManagement.LoginString(this));
            // Uses the first Accept-Language entry, or en-ca when the browser sends none. A tag
            // that CultureInfo rejects throws and also falls back to en-ca.
            string language = (Request.UserLanguages != null && Request.UserLanguages.Length > 0) ? Request.UserLanguages[0] : "en-ca";
            try {
                Culture = new System.Globalization.CultureInfo(language);
            }
            catch {
                Culture = new System.Globalization.CultureInfo("en-ca");
            }
            // Back links for the date picker and the detail pages are cleared only on the first
            // request, not on postbacks.
            if (!IsPostBack)
            {
                BackLinkManagement.Clear(this, "blCalDatePicker");
                BackLinkManagement.Clear(this, "blCalApptDetails");
                BackLinkManagement.Clear(this, "blCalTaskDetails");
            }

            stringBackUrl = BackLinkManagement.BackUrl;
            
            if (Request.QueryString["weekly"] != null)
            {
                // Only the exact string "true" selects weekly. Any other value, including "True",
                // selects the daily view, and SetView stores the choice.
                bIsWeekly = 0 == Request.QueryString["weekly"].ToString().CompareTo("true");

                // Update Calendar View based on desired state
                if (bIsWeekly)
                {
                    SetView("ViewWeekly");
                }
                else
                {
                    SetView("ViewDaily");
                }
            }
            else if (SessionManagement.GetSessionItem(this, "__config_calendarview") == null)
            {
                int viewSetting = 1;

                if (viewSetting == 1)
                {
                    SetView("ViewDaily");
                }
                else if (viewSetting == 2)
                {
                    SetView("ViewWeekly");
                }
                else
                {
                    SetView("ViewDaily");
                }
            }
            else
            {
                // With no weekly parameter but a view already cached in session, that view is
                // written back through SetView. This keeps the stored config row and bIsWeekly in
                // step with it.
                SetView(SessionManagement.GetSessionItem(this, "__config_calendarview").ToString());
            }

            // Must run after SetView, whose write creates or updates the config row that GetView
            // reads. It must also run before the URL code below, which depends on bIsWeekly and
            // the carry-forward flag that DisplayCalendar sets.
            DisplayCalendar();

            Session[CalendarSearchStr] = "";

            // For example, a raw URL ending in "TDefault.aspx?weekly=true" stores "weekly=true". A
            // URL with no "?" leaves the empty string set just above.
            string rawUrl = Request.RawUrl;

            if (rawUrl.IndexOf("?") >= 0)
            {
                rawUrl = rawUrl.Substring(rawUrl.IndexOf("?") + 1);
                Session[CalendarSearchStr] = rawUrl;
            }

            String mobileAppBase = Redirection.MobileApplicationPath(this.Request);
            String thisPageUrl = mobileAppBase + "/Content/Calendar/TDefault.aspx";

            // The toggle link always points to the opposite of the view that was just rendered.
            if (bIsWeekly)
            {
                strDailyWeeklyActionUrl = thisPageUrl + "?weekly=false";
            }
            else
            {
                strDailyWeeklyActionUrl = thisPageUrl + "?weekly=true";
            }

            strAddAppActionUrl = mobileAppBase + "/Content/Calendar/TEditAppointment.aspx?fromCalendar=true";
            strAddTaskActionUrl = mobileAppBase + "/Content/Calendar/TEditTask.aspx?fromCalendar=true";

            // Like the view toggle, the overdue link flips the current carry-forward state, so the
            // next request sends the opposite cf value.
            if (bCarryForwardFlag)
            {
                this.strViewHideOverdueActionUrl = thisPageUrl + "?cf=false";
            }
            else
            {
                this.strViewHideOverdueActionUrl = thisPageUrl + "?cf=true";
            }
            strViewAvailableUrl = strAppPath + "/Content/Calendar/TUserLocResPicker.aspx?fromCalendar=true";

            // Serializes the picker list for client script. Each CalendarUser is written with its
            // public properties.
            var users = CalendarUsers;
            var js = new System.Web.Script.Serialization.JavaScriptSerializer();
            strUsersJson = js.Serialize(users);

            if (!IsPostBack)
            {
                UserAccess userAccess = ValrariaSession.AbMaster.CreateUserAccess(SessionManagement.LoginString(this));
                // Owners can always change their own items. For another user's calendar, MaxData
                // decides separately for appointments and tasks, based on the calendar owner's
                // user id.
                if (CurrentCalendarUser.UserId.Value == CurrentUser.UserId.Value)
                {
                    canModifyAppt = true;
                    canModifyTask = true;
                }
                else
                {
                    canModifyAppt = MaxData.CanModifySelectedUsersAppointment(Session, userAccess, CurrentCalendarUser.UserId.Value);
                    canModifyTask = MaxData.CanModifySelectedUsersTask(Session, userAccess, CurrentCalendarUser.UserId.Value);
                }
            }
        }

        /// <summary>
        /// Sets CurrentDate, bCarryForwardFlag and strCurrentSelectDate. The carry-forward default
        /// comes from session and a cf query value overrides it. The date comes from the y, m and d
        /// query values when all three are present, and otherwise from the date stored in session.
        /// </summary>
        private void GetCurrentDate()
        {
            // The session flag is written at the end of DisplayTasks, so the overdue mode survives
            // across requests until a cf value changes it.
            if (SessionManagement.GetSessionItem(this, "__flag_carryward__") == null)
            {
                bCarryForwardFlag = false;
            }
            else
            {
                bCarryForwardFlag = (SessionManagement.GetSessionItem(this, "__flag_carryward__").ToString().ToLower() == "true" ? true : false);
            }

            // All three of y, m and d are needed. If any one is missing, the date held in session
            // is used and none of the given parts is applied.
            if (Request.QueryString["y"] == null || Request.QueryString["m"] == null || Request.QueryString["d"] == null)
            {
                // No date specified, fetch current date in effect
                SessionManagement.GetCurrentDate(this);
                CurrentDate = SessionManagement.GetCurrentDate(this);

                // Only the exact string "true" turns carry-forward on. Any other cf value turns it
                // off.
                if (Request.QueryString["cf"] != null)
                {
                    bCarryForwardFlag = (0 == Request.QueryString["cf"].ToString().CompareTo("true"));
                }
                strCurrentSelectDate = string.Format("{0:yyyy-MM-dd}", CurrentDate);
            }
            else
            {
                string year = Request.QueryString["y"];
                string month = Request.QueryString["m"];
                string day = Request.QueryString["d"];

                if (Request.QueryString["cf"] != null)
                {
                    bCarryForwardFlag = (0 == Request.QueryString["cf"].ToString().CompareTo("true"));
                }

                try
                {
                    // A non-number or an impossible date throws. For example, m=13 or d=31 in a
                    // 30-day month makes the DateTime constructor throw, and the catch below uses
                    // the logged-in user's local today instead.
                    CurrentDate = new DateTime(int.Parse(year), int.Parse(month), int.Parse(day));
                }
                catch //Datetime construct exception
                {
                    // Whichever date results, it is saved as the session's current date. Later
                    // requests without y, m and d then return to it.
                    TimeZoneHelper loginUserTimeZoneHelper = TimeZoneHelper.GetLoginUserTimeZoneHelper("__cu");
                    CurrentDate = loginUserTimeZoneHelper.GetUserLocalToday();
                }

                // Date was specified in link, set that date as current
                SessionManagement.SetCurrentDate(this, CurrentDate);
                strCurrentSelectDate = string.Format("{0:yyyy-MM-dd}", CurrentDate);                
            }
        }

        /// <summary>
        /// Determines what actions the page needs to perform
        /// </summary>
        private bool ManageActions(string CurrentAction)
        {
            // Check to see if there is a pending action

            if (CurrentAction != null)
            {
                // Dispatches on an action name. DisplayCalendar passes the stored view name here,
                // so in that path only the ViewDaily and ViewWeekly cases run, and an unknown name
                // does nothing.
                switch (CurrentAction)
                {
                    // Both add actions clear the matching edit back link first, so the editor does
                    // not return to a stale details page, and then redirect to the editor.
                    case "AddAPPT":
                        BackLinkManagement.Clear(this, "blCalApptEditDetails");
                        Redirection.MobileRedirect(this, UrlManagement.EditAppointmentUrl());
                        break;

                    case "AddTASK":
                        BackLinkManagement.Clear(this, "blCalTaskEditDetails");
                        Redirection.MobileRedirect(this, UrlManagement.EditTaskUrl());
                        break;

                    // Switching to overdue or back changes the flag before DisplayCalendarContent
                    // runs, because that method reads the flag to choose titles and the task
                    // query.
                    case "ShowAllUnfinishedTasks":
                        bCarryForwardFlag = true;
                        strIsCarryForward = bCarryForwardFlag.ToString().ToLower();
                        this.interfaceStringActionOverdueTask = m_StrMgr.GetString(-1, "MNU_TXT_HIDE_UNFINISHED_TASKS");
                        DisplayCalendarContent();
                        break;

                    case "HideAllUnfinishedTasks":
                        this.interfaceStringActionOverdueTask = m_StrMgr.GetString(-1, "MNU_TXT_ALL_UNFINISHED_TASKS");
                        bCarryForwardFlag = false;
                        strIsCarryForward = bCarryForwardFlag.ToString().ToLower();
                        DisplayCalendarContent();
                        break;

                    // The view is stored again, and the toggle label is set to the other view's
                    // name before the content is rendered.
                    case "ViewDaily":
                        SetView("ViewDaily");
                        strIsWeekly = false.ToString().ToLower();
                        this.interfaceStringActionViewDailyWeekly = m_StrMgr.GetString(-1, "MNU_TXT_VIEW_WEEKLY");
                        DisplayCalendarContent();
                        break;

                    case "ViewWeekly":
                        SetView("ViewWeekly");
                        strIsWeekly = true.ToString().ToLower();
                        this.interfaceStringActionViewDailyWeekly = m_StrMgr.GetString(-1, "MNU_TXT_VIEW_DAILY");
                        DisplayCalendarContent();
                        break;
                    default:
                        break;
                }
            }

            // Every path returns true, and callers do not use the result.
            return true;
        }

        /// <summary>
        /// Identifies the single config row that holds this user's default view: application
        /// MA_WIRELESS, TaskCode set to the logged-in user's id, and key DefaultCalendarView.
        /// </summary>
        private string GetSettingSearchString()
        {
            return Search.AND(Search.EQ("ApplicationCode", "MA_WIRELESS"), Search.EQ("TaskCode", CurrentUser.UserId.Value), Search.EQ("KeyCode", "DefaultCalendarView"));
        }

        /// <summary>
        /// Server-side click handler that does the same as the AddAPPT action: it clears the
        /// appointment edit back link and opens the appointment editor.
        /// </summary>
        protected void performAddApp(Object sender, EventArgs e)
        {
            BackLinkManagement.Clear(this, "blCalApptEditDetails");
            Redirection.MobileRedirect(this, UrlManagement.EditAppointmentUrl());
        }

        /// <summary>
        /// Reads the stored view and caches it in session. It relies on the row already existing,
        /// which SetView ensures earlier in the same request.
        /// </summary>
        private String GetView()
        {
            string settingSearchString = GetSettingSearchString();
            ConfigSettingList settingsList = cfgAccess.ReadList(settingSearchString);
            SessionManagement.SetSessionItem(this, "__config_calendarview", settingsList[0].StringValue.ToString());
            return settingsList[0].StringValue.ToString();
        }

        /// <summary>
        /// Upserts the user's DefaultCalendarView row with the given view name, caches the name in
        /// session, and sets bIsWeekly, which is true only for "ViewWeekly".
        /// </summary>
        private void SetView(String view)
        {
            ConfigSetting cfgSetting = new ConfigSetting();

            // If the read fails for any reason, including an empty result where index 0 throws, a
            // fresh ConfigSetting is used, and it is inserted below.
            try
            {
                string settingSearchString = GetSettingSearchString();
                ConfigSettingList settingsList = cfgAccess.ReadList(settingSearchString);
                cfgSetting = settingsList[0];
            }
            catch (Exception) {
                cfgSetting = new ConfigSetting();
            }

            // The same three fields that GetSettingSearchString matches on are written, so the row
            // saved here is the one GetView finds later.
            cfgSetting.ApplicationCode.Value = "MA_WIRELESS";
            cfgSetting.TaskCode.Value = CurrentUser.UserId.Value;
            cfgSetting.KeyCode.Value = "DefaultCalendarView";
            cfgSetting.Flag.Value = 0;
            cfgSetting.StringValue.Value = view;

            try
            {
                // A positive RecordId means the row came from the store and is updated. Otherwise
                // it is inserted.
                if (cfgSetting.RecordId.Value > 0)
                {
                    cfgAccess.Update(cfgSetting);
                }
                else
                {
                    cfgAccess.Insert(cfgSetting);
                }
            }
            catch (MxFindObjectException)
            {
                // If the update cannot find the row, it is inserted instead.
                cfgAccess.Insert(cfgSetting);
            }

            // Stored in session so that a later request without a weekly parameter reuses this
            // view.
            SessionManagement.SetSessionItem(this, "__config_calendarview", view);

            if (view == "ViewWeekly")
                bIsWeekly = true;
            else
                bIsWeekly = false;
        }

        /// <summary>
        /// Displays all of the adaptive parts of the calendar that will
        /// change as we navigate: classifications, appointments and tasks
        /// </summary> 
        private void DisplayCalendar()
        {
            // GetView must come before GetCurrentDate and ManageActions, because the view name
            // read here is what ManageActions dispatches on.
            string view = GetView();

            GetCurrentDate();

            ManageActions(view);
        }

        /// <summary>
        /// Display calendar
        /// </summary>
        private void DisplayCalendarContent()
        {
            // Computes today in the logged-in user's time zone, so the "no items for today"
            // messages compare against the user's date and not the server's.
            TimeZoneHelper timeZoneHelper = TimeZoneHelper.GetLoginUserTimeZoneHelper("__cu");
            DateTime today = timeZoneHelper.GetUserLocalToday();
            // let's alter the calendar display values

            Session.Remove("__Calendar_Daily_Date__");

            // Re-reads the view so this method works the same when it is called from a show or
            // hide action as when it is called from a view change.
            string view = GetView();

            // display the blurb under the bar if it is the carry forwards
            if (!bCarryForwardFlag)
            {
                // The overdue toggle label always names the action that the next click will
                // perform.
                this.interfaceStringActionOverdueTask = m_StrMgr.GetString(-1, "MNU_TXT_ALL_UNFINISHED_TASKS");
            }
            else
            {
                this.interfaceStringActionOverdueTask = m_StrMgr.GetString(-1, "MNU_TXT_HIDE_UNFINISHED_TASKS");
                // In overdue mode the section heading is cleared, because the overdue title set
                // below takes its place.
                this.interfaceStringTasks = "";  //The overdue tasks is the week's task tite. Please clear it here.
            }

           
            
            strIsCarryForward = bCarryForwardFlag.ToString().ToLower();

            // Copies CurrentDate so that the day and week arithmetic below leaves the field itself
            // unchanged.
            DateTime refDatetime = new DateTime(this.CurrentDate.Ticks);

            // The daily date is kept in session only for the daily view. The weekly branch removes
            // it again.
            Session["__Calendar_Daily_Date__"] = refDatetime;

            if (view == "ViewDaily")
            {
                if (bCarryForwardFlag)
                {
                    this.interfaceStrCalendarTitle = m_StrMgr.GetString(-1, "GEN_TXT_OVERDUE_TASKS");
                }
                else
                {
                    this.interfaceStrCalendarTitle = m_StrMgr.GetString(-1, "GEN_TXT_DAILY_CAL");
                }
                                
                // AddDays rolls over month and year boundaries. For example, the last day of
                // December plus one gives 1 January of the next year, with year, month and day
                // each read from the new value.
                DateTime prevDay = refDatetime.AddDays(-1);
                DateTime nextDay = refDatetime.AddDays(1);

                this.strCurrentDateLeftShiftUrl = strAppPath +  
                UrlManagement.CalendarPage(prevDay.Year.ToString(), prevDay.Month.ToString(), prevDay.Day.ToString());

                this.strCurrentDateRightShiftUrl = strAppPath + 
                UrlManagement.CalendarPage(nextDay.Year.ToString(), nextDay.Month.ToString(), nextDay.Day.ToString());
            }
            else
            {
                // The weekly view leaves no daily date in session.
                Session.Remove("__Calendar_Daily_Date__");

                if (bCarryForwardFlag)
                {
                    this.interfaceStrCalendarTitle = m_StrMgr.GetString(-1, "GEN_TXT_OVERDUE_TASKS");
                }
                else
                {
                    this.interfaceStrCalendarTitle = m_StrMgr.GetString(-1, "GEN_TXT_WEEKLY_CAL");
                }

                // Weekly paging moves seven days from the current date. The next page's week is
                // then worked out from that new date by GetStartOfCurrentWeek.
                DateTime prevWeek = refDatetime.AddDays(-7);
                DateTime nextWeek = refDatetime.AddDays(7);

                this.strCurrentDateLeftShiftUrl = strAppPath + 
                UrlManagement.CalendarPage(prevWeek.Year.ToString(), prevWeek.Month.ToString(), prevWeek.Day.ToString());

                this.strCurrentDateRightShiftUrl = strAppPath + 
                UrlManagement.CalendarPage(nextWeek.Year.ToString(), nextWeek.Month.ToString(), nextWeek.Day.ToString());
            }

            #region display appointments

            // Appointments are skipped in overdue mode, so the "no appointments" messages are only
            // set when the flag is off.
            if (view == "ViewDaily")
            {
                DisplayAppointments(false);

                if (displayAppList.Count == 0 && bCarryForwardFlag == false)
                {
                    interfaceStrCalendarNoAppDate = m_StrMgr.GetString(-1, "MSG_NO_APPTS_FOR_THIS_DATE");
                    // This exact DateTime comparison switches to the "today" wording only when
                    // CurrentDate equals the user's local today.
                    if (CurrentDate == today)
                        interfaceStrCalendarNoAppDate = m_StrMgr.GetString(-1, "MSG_NO_APPTS_FOR_TODAY");
                }
            }
            else
            {
                DisplayAppointments(true);

                if (displayAppList.Count == 0 && bCarryForwardFlag == false)
                {
                    interfaceStrCalendarNoAppWeek = m_StrMgr.GetString(-1, "MSG_NO_APPTS_FOR_THIS_WEEK");
                }
            }

            #endregion

            #region display tasks

            if (view == "ViewDaily")
            {              
                DisplayTasks(false);

                // Unlike appointments, the "no tasks" message is also shown in overdue mode,
                // whenever no task rows were produced.
                if (displayTaskList.Count == 0)
                {
                    interfaceStrCalendarNoTaskDate = m_StrMgr.GetString(-1, "MSG_NO_TASKS_FOR_THIS_DATE");
                    if (CurrentDate == today)
                        interfaceStrCalendarNoTaskDate = m_StrMgr.GetString(-1, "MSG_NO_TASKS_FOR_TODAY");
                }
            }
            else
            {
                DisplayTasks(true);

                if (displayTaskList.Count == 0)
                {
                    interfaceStrCalendarNoTaskWeek = m_StrMgr.GetString(-1, "MSG_NO_TASKS_FOR_THIS_WEEK");
                }
            }

            #endregion

            // Appends the calendar owner's HTML-encoded display name on a new line. If the name is
            // empty or only spaces, the owner's Id is used instead.
            this.interfaceStrCalendarTitle += "<br>" + ((CurrentCalendarUser.DisplayName != null && CurrentCalendarUser.DisplayName.Trim().Length > 0) ? HttpUtility.HtmlEncode(this.CurrentCalendarUser.DisplayName) : this.CurrentCalendarUser.Id);
        }

        /// <summary>
        /// Turns a tick count into milliseconds since 1970-01-01 00:00. A tick is 100 ns, so there
        /// are 10,000 ticks per millisecond. For example, one second after the epoch is 10,000,000
        /// ticks and returns 1000.
        /// </summary>
        private Int64 getEpochMillSeconds(Int64 ts)
        {
            DateTime beginTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            DateTime lastDay = new DateTime(ts);

            return (lastDay - beginTime).Ticks / 10000;
        }

        /// <summary>
        /// parses and convert appts to hashtable
        /// </summary>
        /// <param name="isWeekLy"></param>
        private void DisplayAppointments(bool isWeekLy)
        {           
            // skip if it is carry forward
            if (bCarryForwardFlag)
                return;

            // In daily view only the current day is read. In weekly view the range runs from
            // Sunday to Saturday of the current week. Either way the rows are handed to
            // DisplayApptList.
            AppointmentList myAppList = null;

            // Shortens full month names in the long pattern. For example, the en-US pattern "dddd,
            // MMMM d, yyyy" becomes "dddd, MMM d, yyyy".
            string fullDateFmt = Culture.DateTimeFormat.LongDatePattern.Replace("MMMM", "MMM");
            string shortDateFmt = Culture.DateTimeFormat.ShortDatePattern;

            if (!isWeekLy)
            {
                // Sets the previous-day link again with the same value DisplayCalendarContent
                // already set for the daily view.
                DateTime startDate = new DateTime(this.CurrentDate.Ticks);
                startDate = startDate.AddDays(-1);

                // for paging
                strCurrentDateLeftShiftUrl = strAppPath + 
                UrlManagement.CalendarPage(startDate.Year.ToString(), startDate.Month.ToString(), startDate.Day.ToString());
                // Reads the calendar owner's appointments, with the same yyyy-MM-dd value as both
                // start and end so that only CurrentDate is covered.
                myAppList = appAccess.ReadListSpecial("", CurrentCalendarUser.Key, "", CurrentDate.ToString("yyyy-MM-dd"), CurrentDate.ToString("yyyy-MM-dd"), false, 100);
                strWeekDailyTitle = this.CurrentDate.ToString(fullDateFmt, Culture);
            }
            else
            {
                // The six days after Sunday give the Saturday end date used both for the query and
                // for the heading.
                DateTime refDateTime = GetStartOfCurrentWeek();
                myAppList = appAccess.ReadListSpecial("", CurrentCalendarUser.Key, "", refDateTime.ToString("yyyy-MM-dd"), refDateTime.AddDays(6).ToString("yyyy-MM-dd"), false, 100);
                strWeekDailyTitle = refDateTime.ToString(shortDateFmt, Culture) + " - " + refDateTime.AddDays(6).ToString(shortDateFmt, Culture);
            }
            DisplayApptList(myAppList,isWeekLy);

        }

        private DateTime GetStartOfCurrentWeek()
        {
            // DayOfWeek counts Sunday as 0, so subtracting it goes back to Sunday. For example,
            // Wednesday is 3, so three days are subtracted. The time is then reset to midnight.
            int day = (int)this.CurrentDate.DayOfWeek;

            DateTime startOfWeek = this.CurrentDate.Subtract(TimeSpan.FromDays(day));

            return new DateTime(startOfWeek.Year, startOfWeek.Month, startOfWeek.Day, 0, 0, 0, 0);
        }

        /// <summary>
        /// Saturday of the current week at 23:59:59.999, used as the upper bound of the weekly task
        /// range.
        /// </summary>
        public DateTime GetEndOfCurrentWeek()
        {
            DateTime endOfWeek = GetStartOfCurrentWeek().AddDays(6);

            return new DateTime(endOfWeek.Year, endOfWeek.Month, endOfWeek.Day, 23, 59, 59, 999);
        }


        /// <summary>
        /// Checks the work-day flags of the logged-in user's calendar settings, even when another
        /// user's calendar is shown. Returns false for a day whose flag is off.
        /// </summary>
        private bool isWorkingDay(DayOfWeek weekday)
        {
            //   WorkSunday, WorkMonday, WorkTuesday, WorkWednesday, WorkThursday, WorkFriday, WorkSaturday

            switch (weekday)
            {
                case DayOfWeek.Sunday:
                    if (CurrentUser.Calendar.WorkSunday.Value)
                        return true;
                    break;
                case DayOfWeek.Monday:
                    if (CurrentUser.Calendar.WorkMonday.Value)
                        return true;
                    break;
                case DayOfWeek.Tuesday:
                    if (CurrentUser.Calendar.WorkTuesday.Value)
                        return true;
                    break;
                case DayOfWeek.Wednesday:
                    if (CurrentUser.Calendar.WorkWednesday.Value)
                        return true;
                    break;
                case DayOfWeek.Thursday:
                    if (CurrentUser.Calendar.WorkThursday.Value)
                        return true;
                    break;
                case DayOfWeek.Friday:
                    if (CurrentUser.Calendar.WorkFriday.Value)
                        return true;
                    break;
                case DayOfWeek.Saturday:
                    if (CurrentUser.Calendar.WorkSaturday.Value)
                        return true;
                    break;
                default:
                    break;
            }

            return false;
        }

        //display a list of appts
        private void DisplayApptList(AppointmentList appList, bool isWeekly)
        {
            // Copies the list so it can be sorted with ActivityComparer. A null list yields no
            // rows.
            ArrayList actList = new ArrayList();
            if (appList != null)
                actList.AddRange(appList);

            // to sort the activities
            actList.Sort(new ActivityComparer());

            // actApptList collects rows for the date group currently being filled, and dateValue
            // is that group's key. The key is empty until the first appointment sets it.
            ArrayList actApptList = new ArrayList();
            string dateValue = "";

            TimeZoneHelper timeZoneHelper = TimeZoneHelper.GetLoginUserTimeZoneHelper("__cu");
            DateTime today = timeZoneHelper.GetUserLocalToday();

            string fullDateFmt = Culture.DateTimeFormat.LongDatePattern.Replace("MMMM", "MMM");
            string shortTmFmt = Culture.DateTimeFormat.ShortTimePattern;

            if (actList.Count > 0)
            {
                for (int i = 0; i < actList.Count; i++)
                {
                    Appointment anAppt = (Appointment)actList[i];
                    String iconUrl = "../Calendar/" + MaxData.getIconUrl(anAppt);
                    // Start and end times are formatted with the culture's short time pattern, for
                    // example "9:00 AM-10:00 AM" in en-US.
                    String dateTime = String.Format("{0}-{1}", 
                                    MaxData.ParseMxDateToTimeOnly(anAppt.DateTime).ToString(shortTmFmt, Culture), 
                                    MaxData.ParseMxDateToTimeOnly(anAppt.EndDateTime).ToString(shortTmFmt, Culture));
                    // An all-day appointment shows the localized all-day text instead of a time
                    // range.
                    if (anAppt.IsAllDay.Value == 1)
                    {
                        dateTime = m_StrMgr.GetString(-1, "GEN_CAL_TXT_ALL_DAY");
                    }

                    // for cross day appt and whole day event, need to display the string of "Multiple Days"
                    DateTime startDay = DateTime.Parse(MaxData.ParseMxDateToDateTime(anAppt.DateTime));
                    DateTime endDay = DateTime.Parse(MaxData.ParseMxDateToDateTime(anAppt.EndDateTime));
                    // An appointment whose start and end fall on different dates gets the
                    // localized "multiple days" note appended in parentheses.
                    if (!MaxData.IsSameDate(startDay, endDay))
                    {
                        dateTime = dateTime + " (" + m_StrMgr.GetString(-1, "GEN_CAL_TXT_MULTIPLE_DAYS") + ")";
                    }

                    String mobileAppBase = Redirection.MobileApplicationPath(HttpContext.Current.Request);
                    // The key is URL-encoded before it is wrapped for the details link.
                    Encodable urlS = new Encodable(this, "key", true, Server.UrlEncode(anAppt.Key));
                    String appDetailUrl = mobileAppBase + UrlManagement.AppointmentDetailsUrl(urlS, true);                    
                    // Carriage returns are removed and line feeds become spaces, so the text fits
                    // on one display line.
                    String appointmentText = anAppt.Text.Value.Replace("\r", "").Replace("\n", " ");
                    String actAssociate = "";
                    // Only a single linked address book entry is named. The runtime type name
                    // picks the Contact or Individual formatting, and any other entry is read as a
                    // Company.
                    if (anAppt.AbEntryNames != null && anAppt.AbEntryNames.Count == 1)
                    {
                        string abKeyVal = (string)anAppt.AbEntryKeys[0];
                        AbEntry theEntry = getABEntry(abKeyVal);
                        if (theEntry != null && theEntry.GetType().ToString().CompareTo("Valraria.Data.Contact") == 0)
                        {
                            Contact theContact = (Contact)theEntry;
                            actAssociate = m_StrMgr.GetString(-1, "GEN_TXT_WITH") + ": " + AbEntry.ConstructFullName(theContact.FirstName.Value, theContact.MiddleName.Value, theContact.LastName.Value, false);
                            actAssociate = actAssociate + " - " + theContact.CompanyName.Value;
                        }
                        else if (theEntry != null && theEntry.GetType().ToString().CompareTo("Valraria.Data.Individual") == 0)
                        {
                            Individual theIndividual = (Individual)theEntry;
                            actAssociate = m_StrMgr.GetString(-1, "GEN_TXT_WITH") + ": " + AbEntry.ConstructFullName(theIndividual.FirstName.Value, theIndividual.MiddleName.Value, theIndividual.LastName.Value, false);
                            actAssociate = actAssociate + " - " + theIndividual.CompanyName.Value;
                        }
                        else if (theEntry != null)
                        {
                            // An entry that is neither a Contact nor an Individual is cast to
                            // Company and only its company name is shown.
                            actAssociate = m_StrMgr.GetString(-1, "GEN_TXT_WITH") + ": " + ((Company)theEntry).CompanyName.Value;
                        }
                    }
                    else if (anAppt.AbEntryNames != null && anAppt.AbEntryNames.Count > 1)
                    {
                        // Address book links take priority. Leads are only considered when the
                        // appointment has no address book names.
                        actAssociate = m_StrMgr.GetString(-1, "GEN_TXT_WITH") + ": " + m_StrMgr.GetString(-1, "GEN_TXT_MULTIPLE_AB_ENTRIES");
                    }
                    else if (anAppt.LeadKeys != null && anAppt.LeadKeys.Count == 1)
                    {
                        string leadKeyVal = (string)anAppt.LeadKeys[0];
                        Lead theLead = getLeadEntry(leadKeyVal);
                        if (theLead != null)
                        {
                            // Shows "Last, First", leaving out the comma when the first name is
                            // empty, followed by " - Company" when a company is set. For example,
                            // last "A" with first "B" and company "C" gives "A, B - C".
                            string leadLastFirstName = theLead.LastName.Value + (theLead.FirstName.Value.Length > 0 ? ", " + theLead.FirstName.Value : "");
                            actAssociate = m_StrMgr.GetString(-1, "GEN_TXT_WITH") + ": " + leadLastFirstName + (theLead.Company.Value.Length > 0 ? " - " + theLead.Company.Value : "");
                        }
                        else
                        {
                            // A lead key that the lookup cannot return is shown as "[Access
                            // Denied]" instead of a name.
                            actAssociate = m_StrMgr.GetString(-1, "GEN_TXT_WITH") + ": [Access Denied]";
                        }
                    }
                    else if (anAppt.LeadKeys != null && anAppt.LeadKeys.Count > 1)
                    {
                        actAssociate = m_StrMgr.GetString(-1, "GEN_TXT_WITH") + ": " + m_StrMgr.GetString(-1, "GEN_TXT_MULTIPLE_LEAD_ENTRIES");
                    }
                    String apptPriority = anAppt.Priority.Value;

                    String apptCompleted = anAppt.Completed.Value.ToString();
                    String apptRsvp = anAppt.Rsvp.Value.ToString();

                    // On someone else's calendar, a private appointment shows only a localized
                    // placeholder text. The link, associate and priority are blanked, while the
                    // icon, time, RSVP and completed state remain.
                    if (anAppt.Private.Value == 1 && this.CurrentCalendarUser.UserId.Value != this.CurrentUser.UserId.Value)
                    {
                        appDetailUrl = "";
                        actAssociate = "";
                        apptPriority = "";
                        appointmentText = m_StrMgr.GetString(-1, "GEN_TXT_PRIVATE_APPT");
                    }

                    ArrayList appData = new ArrayList();
                    // Row layout for appointments: RSVP, icon URL, time text, details URL, text,
                    // associate, priority, completed.
                    appData.AddRange(new String[] { apptRsvp, iconUrl, dateTime, appDetailUrl, appointmentText, actAssociate, apptPriority, apptCompleted });

                    if (isWeekly)
                    {
                        // In weekly view rows are grouped by consecutive date keys. The first
                        // appointment opens a group, and each later one either joins the open
                        // group or closes it and opens a new one.
                        if (dateValue == "")
                        {
                            DateTime refCurrentTime = DateTime.Parse(anAppt.DateTime.Value);
                            dateValue = refCurrentTime.ToString(fullDateFmt, Culture);
                            DateTime apptDate = MaxData.ParseMxDateToDateOnly(anAppt.DateTime);

                            // The suffix tells the page how to style the date heading: "_2" for
                            // the user's local today, "_1" for a working day, "_0" for any other
                            // day.
                            if (apptDate.Year == today.Year && apptDate.Month == today.Month && apptDate.DayOfYear == today.DayOfYear)
                            {
                                dateValue = dateValue + "_2";
                            }
                            else if (isWorkingDay(apptDate.DayOfWeek))
                            {
                                dateValue = dateValue + "_1";
                            }
                            else
                            {
                                dateValue = dateValue + "_0";
                            }
                            actApptList.Add(appData);
                        }
                        else
                        {
                            DateTime refCurrentTime = DateTime.Parse(anAppt.DateTime.Value);
                            var refValue = refCurrentTime.ToString(fullDateFmt, Culture);
                            DateTime apptDate = MaxData.ParseMxDateToDateOnly(anAppt.DateTime);

                            if (apptDate.Year == today.Year && apptDate.Month == today.Month && apptDate.DayOfYear == today.DayOfYear)
                            {
                                refValue = refValue + "_2";
                            }
                            else if (isWorkingDay(apptDate.DayOfWeek))
                            {
                                refValue = refValue + "_1";
                            }
                            else
                            {
                                refValue = refValue + "_0";
                            }

                            if (refValue != dateValue)
                            {
                                // The closed group is stored as a copy because actApptList is
                                // cleared on the next line and reused. Storing the list itself
                                // would empty the stored group.
                                ArrayList curlist = new ArrayList(actApptList);
                                if (curlist.Count > 0)
                                {
                                    displayAppList.Add(dateValue, curlist);
                                }

                                actApptList.Clear();
                                dateValue = refValue;

                                actApptList.Add(appData);
                            }
                            else
                            {
                                actApptList.Add(appData);
                            }
                        }

                    }
                    else
                    {
                        // In daily view every appointment goes into one group, keyed by the first
                        // appointment's date, so displayAppList has at most one entry.
                        if (dateValue == "")
                        {
                            dateValue = DateTime.Parse(anAppt.DateTime.Value).ToString(fullDateFmt, Culture);
                            DateTime apptDate = MaxData.ParseMxDateToDateOnly(anAppt.DateTime);

                            if (apptDate.Year == today.Year && apptDate.Month == today.Month && apptDate.DayOfYear == today.DayOfYear)
                            {
                                dateValue = dateValue + "_2";
                            }
                            else if (isWorkingDay(apptDate.DayOfWeek))
                            {
                                dateValue = dateValue + "_1";
                            }
                            else
                            {
                                dateValue = dateValue + "_0";
                            }
                        }

                        actApptList.Add(appData);
                    }

                    // After the last appointment, the open group is stored. Groups that were
                    // already closed were stored when the key changed.
                    if (i == actList.Count - 1)
                    {
                        if (actApptList.Count > 0)
                        {
                            displayAppList.Add(dateValue, actApptList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Displays the tasklist as defined 
        /// </summary>
        private void DisplayTasks(bool isWeekLy)
        {
            // The flag is passed to the task reader before querying, so the same date-range search
            // returns the overdue set when carry-forward is on.
            taskAccess.SetCarryForwardFlag(bCarryForwardFlag);

            TaskList taskList = null;

            if (!isWeekLy)
            {
                // Reads the calendar owner's tasks, with the same yyyy-MM-dd value as both range
                // ends so that only CurrentDate is covered.
                taskList = taskAccess.ReadList(Search.AND(
                   Search.EQ("Owner", CurrentCalendarUser.Key),
                   Search.RANGE("DateTime", CurrentDate.ToString("yyyy-MM-dd"), CurrentDate.ToString("yyyy-MM-dd"))));
            }
            else
            {
                taskList = taskAccess.ReadList(Search.AND(
                   Search.EQ("Owner", CurrentCalendarUser.Key), Search.RANGE("DateTime", GetStartOfCurrentWeek().ToString("yyyy-MM-dd"), GetEndOfCurrentWeek().ToString("yyyy-MM-dd"))));
            }
            DisplayTaskList(taskList,isWeekLy);

            // Saves the flag as "True" or "False". GetCurrentDate lower-cases it on the next
            // request to restore overdue mode.
            SessionManagement.SetSessionItem(this, "__flag_carryward__", bCarryForwardFlag.ToString());
        }

        //display a list of tasks
        private void DisplayTaskList(TaskList tskList, bool isWeekly)
        {
            // Orders the tasks before grouping. Overdue tasks are bucketed by day through
            // sortOverDueTasks. Other tasks are sorted with ActivityComparer and, in weekly view,
            // regrouped so that each date's tasks are contiguous.
            ArrayList actList = new ArrayList();
            if (tskList != null)
                actList.AddRange(tskList);

            if (bCarryForwardFlag)
            {
                actList = sortOverDueTasks(actList);
            }
            else
            {
                // to sort the activities
                actList.Sort(new ActivityComparer());
            }

            if (isWeekly && !bCarryForwardFlag)
                actList = getSortWeekTasks(actList);

            ArrayList actTaskList = new ArrayList();
            string dateValue = "";
            string fullDateFmt = Culture.DateTimeFormat.LongDatePattern.Replace("MMMM", "MMM");

            string shortTmFmt = Culture.DateTimeFormat.ShortTimePattern;
            // Cleared here, unlike the appointment dictionary, so that the merge-by-key code below
            // starts from an empty set.
            displayTaskList.Clear();

            TimeZoneHelper timeZoneHelper = TimeZoneHelper.GetLoginUserTimeZoneHelper("__cu");
            DateTime today = timeZoneHelper.GetUserLocalToday();

            if (actList.Count > 0)
            {
                for (int i = 0; i < actList.Count; i++)
                {
                    Task aTask = (Task)actList[i];
                    String iconUrl = "../Calendar/" + MaxData.getIconUrl(aTask);
                     
                    String mobileAppBase = Redirection.MobileApplicationPath(HttpContext.Current.Request);
                    Encodable urlS = new Encodable(this, "key", true, Server.UrlEncode(aTask.Key));
                    String taskDetailUrl = mobileAppBase + UrlManagement.TaskDetailsUrl(urlS, true);
                     
                    DateTime refOrigianlDate = DateTime.Parse(aTask.DateTime.Value);
    
                    if (bCarryForwardFlag)
                    {
                        // The cutoff is the end of yesterday. For example, if today is the 10th,
                        // the cutoff is the 9th at 23:59:59, and any task at or after it is
                        // skipped, leaving only earlier tasks in the overdue list.
                        DateTime nextDate = new DateTime(today.Year, today.Month, today.Day, 23, 59, 59);
                        nextDate = nextDate.AddDays(-1);

                        if (refOrigianlDate.Ticks >= nextDate.Ticks)
                        {
                            // A skipped task may be the last one. In that case the open group is
                            // stored here, because the normal end-of-list flush below is never
                            // reached for it.
                            if (i == actList.Count - 1 && actTaskList.Count > 0)
                            {
                                if (displayTaskList.ContainsKey(dateValue))
                                    displayTaskList[dateValue].AddRange(actTaskList);
                                else
                                    displayTaskList.Add(dateValue, actTaskList);
                            }
                            continue;
                        }
                    }
                    String dateTime = "";
                    // Timeless tasks show no time text.
                    if (!aTask.Timeless.Value)
                    {
                        DateTime refCurrentTime = DateTime.Parse(aTask.DateTime.Value);
                        dateTime = refCurrentTime.ToString(shortTmFmt, Culture);
                    }

                    String taskText = aTask.Text.Value.Replace("\r", "").Replace("\n", " ");
                    String actAssociate = "";
                    // A parent contact key is preferred over the general parent key. If both are
                    // empty, getABEntry gets an empty key, returns null, and no associate text is
                    // set.
                    if (aTask.Parent != null && aTask.Parent.Value.Length > 0)
                    {
                        String parentEntryKey = "";
                        if (aTask.ParentContactKey.Value.Length > 0)
                        {
                            parentEntryKey = aTask.ParentContactKey.Value;
                        }
                        else if (aTask.ParentKey.Value.Length > 0)
                        {
                            parentEntryKey = aTask.ParentKey.Value;
                        }
                        AbEntry theEntry = getABEntry(parentEntryKey);
                        if (theEntry != null && theEntry.GetType().ToString().CompareTo("Valraria.Data.Contact") == 0)
                        {
                            Contact theContact = (Contact)theEntry;
                            actAssociate = m_StrMgr.GetString(-1, "GEN_TXT_WITH") + ": " + AbEntry.ConstructFullName(theContact.FirstName.Value, theContact.MiddleName.Value, theContact.LastName.Value, false);
                            actAssociate = actAssociate + " - " + theContact.CompanyName.Value;
                        }
                        else if (theEntry != null && theEntry.GetType().ToString().CompareTo("Valraria.Data.Individual") == 0)
                        {
                            Individual theIndividual = (Individual)theEntry;
                            actAssociate = m_StrMgr.GetString(-1, "GEN_TXT_WITH") + ": " + AbEntry.ConstructFullName(theIndividual.FirstName.Value, theIndividual.MiddleName.Value, theIndividual.LastName.Value, false);
                            actAssociate = actAssociate + " - " + theIndividual.CompanyName.Value;
                        }
                        else if (theEntry != null)
                        {
                            actAssociate = m_StrMgr.GetString(-1, "GEN_TXT_WITH") + ": " + ((Company)theEntry).CompanyName.Value;
                        }
                    }
                    else if (aTask.LeadKey != null && aTask.LeadKey.Value.Length > 0)
                    {
                        string leadKeyVal = aTask.LeadKey.Value;
                        Lead theLead = getLeadEntry(leadKeyVal);
                        if (theLead != null)
                        {
                            string leadLastFirstName = theLead.LastName.Value + (theLead.FirstName.Value.Length > 0 ? ", " + theLead.FirstName.Value : "");
                            actAssociate = m_StrMgr.GetString(-1, "GEN_TXT_WITH") + ": " + leadLastFirstName + (theLead.Company.Value.Length > 0 ? " - " + theLead.Company.Value : "");
                        }
                        else
                        {
                            actAssociate = m_StrMgr.GetString(-1, "GEN_TXT_WITH") + ": [Access Denied]";
                        }
                    }
                    String taskPriority = aTask.Priority.Value;
                    String taskCompleted = aTask.Completed.Value.ToString();
                    ArrayList taskData = new ArrayList();
                    // Row layout for tasks: icon URL, time text, details URL, text, associate,
                    // priority, completed. Unlike appointment rows there is no RSVP field.
                    taskData.AddRange(new String[] { iconUrl, dateTime, taskDetailUrl, taskText, actAssociate, taskPriority, taskCompleted });

                    // Weekly and overdue lists group tasks by consecutive date keys. A group whose
                    // key already exists is appended to, so a date that appears again later does
                    // not add a second entry.
                    if (isWeekly || bCarryForwardFlag) //remove dupicated date title
                    {
                        if (dateValue == "")
                        {
                            DateTime refCurrentDate = DateTime.Parse(aTask.DateTime.Value);
                            dateValue = refCurrentDate.ToString(fullDateFmt, Culture);
                            DateTime taskDate = MaxData.ParseMxDateToDateOnly(aTask.DateTime);
                            if (taskDate.Year == today.Year && taskDate.Month == today.Month && taskDate.DayOfYear == today.DayOfYear)
                            {
                                dateValue = dateValue + "_2";
                            }
                            else if (isWorkingDay(taskDate.DayOfWeek))
                            {
                                dateValue = dateValue + "_1";
                            }
                            else
                            {
                                dateValue = dateValue + "_0";
                            }

                            actTaskList.Add(taskData);
                        }
                        else
                        {
                            DateTime refNewDate = DateTime.Parse(aTask.DateTime.Value);
                            string refValue = refNewDate.ToString(fullDateFmt, Culture);
                            DateTime taskDate = MaxData.ParseMxDateToDateOnly(aTask.DateTime);
                            if (taskDate.Year == today.Year && taskDate.Month == today.Month && taskDate.DayOfYear == today.DayOfYear)
                            {
                                refValue = refValue + "_2";
                            }
                            else if (isWorkingDay(taskDate.DayOfWeek))
                            {
                                refValue = refValue + "_1";
                            }
                            else
                            {
                                refValue = refValue + "_0";
                            }

                            if (refValue != dateValue)
                            {
                                ArrayList curlist = new ArrayList(actTaskList);

                                if (curlist.Count > 0)
                                {
                                    if (displayTaskList.ContainsKey(dateValue))
                                    {
                                        ArrayList curvalues = displayTaskList[dateValue];
                                        curvalues.AddRange(curlist);
                                    }
                                    else
                                    {
                                        displayTaskList.Add(dateValue, curlist);
                                    }

                                }

                                actTaskList.Clear();
                                dateValue = refValue;

                                actTaskList.Add(taskData);
                            }
                            else
                            {
                                actTaskList.Add(taskData);
                            }
                        }
                    }
                    else
                    {
                        // In the plain daily view every task goes into one group, keyed by the
                        // first task's date.
                        if (dateValue == "")
                        {
                            DateTime refCurrentDate = DateTime.Parse(aTask.DateTime.Value);
                            dateValue = refCurrentDate.ToString(fullDateFmt, Culture);
                            DateTime taskDate = MaxData.ParseMxDateToDateOnly(aTask.DateTime);
                            if (taskDate.Year == today.Year && taskDate.Month == today.Month && taskDate.DayOfYear == today.DayOfYear)
                            {
                                dateValue = dateValue + "_2";
                            }
                            else if (isWorkingDay(taskDate.DayOfWeek))
                            {
                                dateValue = dateValue + "_1";
                            }
                            else
                            {
                                dateValue = dateValue + "_0";
                            }
                        }
                        actTaskList.Add(taskData);
                    }

                    // After the last task the open group is stored, merging it into an existing
                    // entry with the same key.
                    if (i == actList.Count - 1)
                    {
                        if (actTaskList.Count > 0)
                        {
                            if (displayTaskList.ContainsKey(dateValue))
                            {
                                ArrayList curvalues = displayTaskList[dateValue];
                                curvalues.AddRange(actTaskList);
                            }
                            else
                            {
                                displayTaskList.Add(dateValue, actTaskList);
                            }
                            // we need to refresh the current date
                            string fullNextDateFmt = DateTime.Parse(aTask.DateTime.Value).ToString(fullDateFmt, Culture);
                            // Recomputes dateValue from the last task's date, with the same
                            // today/working-day suffix rules as above.
                            DateTime taskDate = MaxData.ParseMxDateToDateOnly(aTask.DateTime);

                            if (taskDate.Year == today.Year && taskDate.Month == today.Month && taskDate.DayOfYear == today.DayOfYear)
                            {
                                fullNextDateFmt = fullNextDateFmt + "_2";
                            }
                            else if (isWorkingDay(taskDate.DayOfWeek))
                            {
                                fullNextDateFmt = fullNextDateFmt + "_1";
                            }
                            else
                            {
                                fullNextDateFmt = fullNextDateFmt + "_0";
                            }
                            dateValue = fullNextDateFmt;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the date for the next or previous month
        /// Passing -921 will goto today
        /// </summary>
        private string newDateUrl(int dayInc)
        {
            // Builds a Default.aspx link for CurrentDate shifted by dayInc days. Passing the
            // Date_Today value (-921) links to the user's local today instead. For example, dayInc
            // 1 on the 9th gives d=10.
            DateTime newDate = CurrentDate.AddDays(dayInc);

            if (dayInc == Date_Today)
            {
                TimeZoneHelper timeZoneHelper = TimeZoneHelper.GetLoginUserTimeZoneHelper("__cu");
                newDate = timeZoneHelper.GetUserLocalToday();
            }

            // Month and day are written without leading zeros, for example y=2000&m=1&d=5.
            return string.Format("Default.aspx?y={0}&m={1}&d={2}", newDate.Year, newDate.Month, newDate.Day);
        }

        /// <summary>
        /// Links to the date picker with CurrentDate passed as separate year, month and day values.
        /// </summary>
        private string datePickerUrl()
        {
            return string.Format("DatePicker.aspx?y={0}&m={1}&d={2}", CurrentDate.Year, CurrentDate.Month, CurrentDate.Day);
        }

        /// <summary>
        /// Get ab entry from a given abkey.
        /// </summary>
        private AbEntry getABEntry(string abKey)
        {
            // Returns the first address book entry matching the key, or null for a null or empty
            // key or when nothing matches.
            if (abKey != null && abKey.Length > 0)
            {
                string abSearchString = MxSearchString.MakeKEY(abKey);
                // The key search is wrapped in an OR expression before the read.
                string toSearchOR = MxSearchString.MakeOR(abSearchString);
                if (abAccess == null)
                {
                    abAccess = abMaster.CreateAbEntryAccess(SessionManagement.LoginString(this));
                }
                // Field labels are turned off for these lookups, because only names and company
                // values are read from the result.
                abAccess.PopulateFieldLabels = false;
                AbEntryList abList = abAccess.ReadList(toSearchOR, 0);

                if (abList != null && abList.Count > 0)
                {
                    return abList[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Get lead entry from a given lead key.
        /// </summary>
        private Lead getLeadEntry(string leadKey)
        {
            // Works the same way as getABEntry, but for leads: it returns the first match, or null
            // for an empty key or no match.
            if (leadKey != null && leadKey.Length > 0)
            {
                string toSearch = MxSearchString.MakeKEY(leadKey);
                if (leadAccess == null)
                {
                    leadAccess = abMaster.CreateLeadAccess(SessionManagement.LoginString(this));
                }
                leadAccess.PopulateFieldLabels = false;
                LeadList leadList = leadAccess.ReadList(toSearch, 0);

                if (leadList != null && leadList.Count > 0)
                {
                    return leadList[0];
                }
            }
            return null;
        }

        /// <summary>
        ///  sort the activities list for the current week based on the activity's date and time
        /// </summary>
        private ArrayList getSortWeekTasks(ArrayList actList)
        {
            // Groups tasks by their long-date text in the page culture, so tasks on the same day
            // end up next to each other. DisplayTaskList's consecutive-key grouping then needs
            // that adjacency so it does not split a day.
            ArrayList rtList = new ArrayList();
            string fullDateFmt = Culture.DateTimeFormat.LongDatePattern.Replace("MMMM", "MMM");

            Dictionary<string, ArrayList> weekList = new Dictionary<string, ArrayList>();

            foreach (Task aTask in actList)
            {
                string dateValue = DateTime.Parse(aTask.DateTime.Value).ToString(fullDateFmt, Culture);

                if (weekList.ContainsKey(dateValue))
                {
                    weekList[dateValue].Add(aTask);
                }
                else
                {
                    ArrayList tasks = new ArrayList();
                    tasks.Add(aTask);
                    weekList.Add(dateValue, tasks);
                }
            }

            foreach (ArrayList tasks in weekList.Values)
            {
                foreach (Task aTask in tasks)
                {
                    rtList.Add(aTask);
                }
            }

            return rtList;
        }

        /// <summary>
        /// sort overdue tasks
        /// </summary> 
        private ArrayList sortOverDueTasks(ArrayList aList)
        {
            // Buckets overdue tasks by calendar day, orders the buckets with TaskDateComparer,
            // orders each bucket with ActivityReverseComparer, and returns the flattened list.
            ArrayList retList = new ArrayList();

            Dictionary<long, ArrayList> bdyList = new Dictionary<long, ArrayList>();

            if (aList != null && aList.Count > 0)
            {
                foreach (Task aTask in aList)
                {
                    // we need to figure out the ticks
                    DateTime refOrigianlDate = DateTime.Parse(aTask.DateTime.Value);
                    // The time is dropped so that all tasks on the same day share one tick key.
                    refOrigianlDate = new DateTime(refOrigianlDate.Year, refOrigianlDate.Month, refOrigianlDate.Day);

                    if (bdyList.ContainsKey(refOrigianlDate.Ticks))
                    {
                        ArrayList curTaskList = bdyList[refOrigianlDate.Ticks];
                        curTaskList.Add(aTask);
                    }
                    else
                    {
                        ArrayList curTaskList = new ArrayList();
                        curTaskList.Add(aTask);

                        bdyList.Add(refOrigianlDate.Ticks, curTaskList);
                    }
                }
            }

            if (bdyList.Keys.Count > 0)
            {
                ArrayList keysList = new ArrayList(bdyList.Keys);
                keysList.Sort(new TaskDateComparer());

                foreach (long aTicks in keysList)
                {
                    ArrayList curList = bdyList[aTicks];
                    curList.Sort(new ActivityReverseComparer());

                    retList.AddRange(curList);
                }
            }
            return retList;
        }
        /// <summary>
        /// If an Appt/Task item was requested to be 'marked' as completed
        /// this is where we do that check...
        /// </summary>

        [System.Web.Services.WebMethod]
        public static string performComplete(String apptaskKey, String isTask)
        {
            // Static page method, so there is no page instance. The session is read through
            // HttpContext and nothing set up in Page_Load is available.
            System.Web.SessionState.HttpSessionState theSession = System.Web.HttpContext.Current.Session;
            // Returns null when no address book master is available. Otherwise it returns "" on
            // success, a localized "not found" message, or the text of any exception that was
            // thrown.
            if (ValrariaSession.AbMaster != null)
            {
                // The key arrives URL-encoded and is decoded before the lookup.
                apptaskKey = HttpUtility.UrlDecode(apptaskKey);
                try
                {
                    #region mark completed

                    // need to pass in the strApptTaskKey.
                    string dataString = (string)theSession["loginString"];
                    AddressBookMaster abMaster = ValrariaSession.AbMaster;

                    // The calendar owner cached in "__cCalu" by Page_Load. Its user id is used to
                    // translate appointment keys.
                    User user = theSession["__cCalu"] as User;
                    if (isTask.ToLower() == "true")
                    {
                        #region Task

                        TaskAccess tskAccess = abMaster.CreateTaskAccess(dataString);
                        TaskList tskList = tskAccess.ReadList(Search.KEY(apptaskKey));
                        if (tskList != null && tskList.Count > 0)
                        {
                            Task aTask = tskList[0];
                            // Toggles completion: 1 becomes 0, and any other value becomes 1. The
                            // updated task is then saved.
                            if (aTask.Completed.Value == 1)
                                aTask.Completed.Value = 0;
                            else
                                aTask.Completed.Value = 1;

                            tskAccess.Update(aTask);
                        }
                        else
                        {
                            // The string manager is read from session only on this not-found path,
                            // to localize the message.
                            StrResourceMgr m_StrMgr = (StrResourceMgr)theSession["StringResourceManager"];
                            return m_StrMgr.GetString(-1, "MSG_STR_TASK_FOUND_NOTHING");
                        }
                        #endregion
                    }
                    else
                    {


                        #region Appt

                        AppointmentAccess appAccess = abMaster.CreateAppointmentAccess(dataString);
                        // The key is translated for the calendar owner's user id before the
                        // appointment is read. Only the first match is used.
                        AppointmentList appList = appAccess.ReadListSpecial(appAccess.TranslateKeyForUser(apptaskKey, user.UserId.Value), "", "", "", "", false, 0);
                        if (appList != null && appList.Count > 0)
                        {
                            Appointment anAppt = appList[0];
                            // Passes true (mark complete) when the appointment is currently
                            // incomplete and false otherwise, so each call flips the state.
                            appAccess.MarkCompleteFull(apptaskKey, false, ((anAppt.Completed.Value == 0) ? true : false));
                        }
                        else
                        {
                            StrResourceMgr m_StrMgr = (StrResourceMgr)theSession["StringResourceManager"];
                            return m_StrMgr.GetString(-1, "MSG_STR_APPT_FOUND_NOTHING");
                        }
                        #endregion
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    // Any failure during the read or update is returned to the caller as the
                    // exception's message.
                    return ex.Message;
                }
            }
            else
            {
                return null;
            }
            return "";
        }

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // The designer initialization runs before the base OnInit.
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

    }
}
