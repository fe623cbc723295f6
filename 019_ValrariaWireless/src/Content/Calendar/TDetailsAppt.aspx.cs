/*
 * Shows one calendar appointment on a mobile page. On load it checks session access, picks a back
 * URL from the query string and session, loads localized labels, opens the data-access objects,
 * and reads the appointment named by the "key" query value. It then fills the protected string and
 * list fields that the page markup shows. Attendee rows come from address-book entries or leads,
 * from the appointment's parent case or opportunity, and from calendar users; each row is an
 * ArrayList of name, link value, user flag and icon path. The loaded appointment and key are kept
 * in session so the two static web methods can later show a contact block or change completion
 * status. If no appointment is found, the request is redirected to the back URL.
 */
#region

using System;
using System.Collections;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using RenvaZa;
using Valraria.Data;
using Valraria.Wireless.Content.ABook;
using Valraria.Wireless.DetailsOutput.AddressBook;
using Valraria.Web;

#endregion

namespace Valraria.Wireless.Content.Calendar
{
    /// <summary>
    /// Its protected fields are what the page renders. They are all filled during Page_Load, so on
    /// a request that redirects before that point they keep their initializer defaults.
    /// </summary>
    public class TDetailsAppt : MaxWirelessPage
    {
        private AbEntryAccess abEntryAccess;
        /// <summary>
        /// Each call to GetParentName or GetParentItem overwrites this with the object type of the
        /// key it was given. After DisplayFields it holds the type of the last key examined, and it
        /// is -1 before either method runs.
        /// </summary>
        protected int apptType = -1;
        private AppointmentAccess appAccess;
        private UdfAccess udfAccess;
        private DetailFieldAccess dfAccess;
        /// <summary>
        /// Only GetCurrentAppt sets this. It stays null when the translated key matches no
        /// appointment, and that null sends Page_Load into its redirect branch.
        /// </summary>
        private Appointment CurrentAppt;
        /// <summary>
        /// Page_Load sets this only when a "key" query value is present. GetCurrentAppt rebuilds it
        /// from the same query value before the lookup either way.
        /// </summary>
        private Encodable CurrentKey;
        private AppointmentDetailsOutput apptDet;
        private CSCaseAccess csCaseAccess;
        private LeadAccess leadEntryAccess;
        private StrResourceMgr m_StrMgr;
        private OpportunityAccess oppAccess;
        /// <summary>
        /// True only when the openedFromCalendar query value is "TRUE" in any letter case. It
        /// points the back URL at the calendar list and is passed on to the edit, delete and
        /// response URL builders.
        /// </summary>
        protected bool bOpenedFromCalendar = false;

        /// <summary>
        /// Localized field labels, filled from the string resource manager in Page_Load. The
        /// reminder, product and category labels carry a trailing ": " and the rest do not.
        /// </summary>
        protected string interfaceReminder = "";
        protected string interfaceAttendees = "";
        protected string interfaceOtherFields = "";
        protected string interfaceNotes = "";
        protected string interfacePriority = "";
        protected string interfaceResources = "";
        protected string interfaceProduct = "";
        protected string interfaceCategory = "";
        protected string interfacePrivate = "";
        protected string interfaceCompleted = "";

        /// <summary>
        /// Localized menu and action captions for the page's action links.
        /// </summary>
        protected string interfaceAction = "";
        protected string interfaceModify = "";
        protected string interfaceEditProduct = "";
        protected string interfaceEditCategories = "";
        protected string interfaceDelete = "";
        /// <summary>
        /// Copied from the appointment's Completed value once it is loaded. Elsewhere in this class
        /// a value of 1 is treated as complete.
        /// </summary>
        protected int appointmentStatus;
        protected string interfaceComplete = "";
        protected string interfaceInComplete = "";
        protected string interfaceMoreDetails = "";

        /// <summary>
        /// Values shown on the page. strWhen, strNotes and strAppWith can hold HTML tags built by
        /// DisplayFields and GetParentName, not just plain text.
        /// </summary>
        protected string strTitle = "";
        protected string strAppWith = "";
        protected string strWhen = "";
        protected string strSubj = "";
        protected string strLocation = "";
        protected string strLocationMapUrl = "";
        protected string strReminder = "";
        protected string strResources = "";
        protected string strPriority = "";
        protected string strProduct = "";
        protected string strCategory = "";
        protected string strNotes = "";
        protected string strPrivate = "";
        protected string strComplete = "";
        /// <summary>
        /// Filled from CurrentKey only when an appointment was found. It is the key value used in
        /// the modify URL.
        /// </summary>
        protected string strApptKey = "";
        protected string strEditModifyUrl = "";
        protected string strEditProductUrl = "";
        protected string strEditCategoriesUrl = "";
        protected string strDeleteUrl = "";
        protected string strParentLinkUrl = "";

        /// <summary>
        /// URL-encoded "parentkey" query value. It is set only on the non-calendar branch or when
        /// createdFromOpp is TRUE, and it is appended to the modify and response URLs and used by
        /// the DELETE action.
        /// </summary>
        protected string parentkeyOpend = "";

        /// <summary>
        /// Computed only on a first (non-postback) request. On postbacks both stay false.
        /// </summary>
        protected bool canModifyAll = false;
        protected bool canModifyComplete = false;

        protected string strWebSite;
        protected string strEmptyMsg;

        /// <summary>
        /// Filled by DisplayFields with address-book or lead rows first and user rows after them;
        /// each group is sorted on its own before being appended.
        /// </summary>
        protected ArrayList attendees = new ArrayList();

        protected global::Wireless.UserControls.Overlay idOverlay;

        /// <summary>
        ///     indicate if the parent is available for current user
        /// </summary>
        private bool parentAvailable = true;

        /// <summary>
        /// The order matters: back-link and back-URL set-up first, then labels (m_StrMgr must exist
        /// before DisplayFields uses it), then the data-access objects, then the appointment read,
        /// then link URLs, then permission flags.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            //Session management
            SessionManagement.CheckAccess(this);

            // Opened from Calendar flag
            if (Request.QueryString["openedFromCalendar"] != null &&
                Request.QueryString["openedFromCalendar"].ToUpperInvariant().Equals("TRUE"))
            {
                bOpenedFromCalendar = true;
            }

            // Reset so a missing "key" query value leaves the key null rather than carrying one
            // over.
            CurrentKey = null;
            if (Request.QueryString["key"] != null)
                CurrentKey = new Encodable(this, "key");

            // Clears the stored back-link chain unless the last recorded page id is this page's
            // own. Coming back from a child page keeps the chain, while arriving from elsewhere
            // starts it over before this page registers itself.
            if (BackLinkManagement.GetLastPage(this) != "blCalApptDetails")
            {
                BackLinkManagement.Clear(this, "blCalApptDetails");
            }
            BackLinkManagement.setBackLinkUrl(this, "blCalApptDetails");
            BackLinkManagement.GetLastPage(this);

            // Default back URL, which the branches below replace.
            stringBackUrl = BackLinkManagement.BackUrl;

            var appPath = Redirection.MobileApplicationPath(Request);
            // From the calendar, go back to the calendar list. Any non-empty search string saved
            // in session is re-applied as the query string.
            if (bOpenedFromCalendar)
            {
                stringBackUrl = appPath + "/Content/Calendar/TDefault.aspx";
                var calendarSearchStr = (string)Session[TDefault.CalendarSearchStr];
                if ((null != calendarSearchStr) && (0 < calendarSearchStr.Length))
                    stringBackUrl += "?" + calendarSearchStr;
            }
            else if (Request.QueryString["parentkey"] != null)
            {
                // Without the calendar flag but with a parentkey, go back to that parent's
                // appointment list; the encoded value is kept for later links.
                var key = new Encodable(this, "parentkey");
                parentkeyOpend = Server.UrlEncode(key.Value);
                stringBackUrl = strAppPath + UrlManagement.AbEntryApptsUrl(key, false);
            }
            else
            {
                // With neither the calendar flag nor a parentkey, fall back to the calendar list
                // with any saved search string.
                stringBackUrl = appPath + "/Content/Calendar/TDefault.aspx";
                var calendarSearchStr = (string)Session[TDefault.CalendarSearchStr];
                if ((null != calendarSearchStr) && (0 < calendarSearchStr.Length))
                    stringBackUrl += "?" + calendarSearchStr;
            }

            var deletedAppt = false;
            if (Request.QueryString["deleted"] != null)
            {
                deletedAppt = Request.QueryString["deleted"].ToString().ToUpper().Equals("FALSE");
            }

            if (deletedAppt && (bOpenedFromCalendar))
            {
                stringBackUrl = strAppPath + UrlManagement.CalendarPage("", "", "");
            }

            // This runs after the branches above, so createdFromOpp=TRUE with a parentkey replaces
            // even a calendar back URL with the parent's appointment list.
            var createdFromOpp = false;
            if (Request.QueryString["createdFromOpp"] != null)
            {
                createdFromOpp = Request.QueryString["createdFromOpp"].ToString().ToUpper().Equals("TRUE");
            }
            if (createdFromOpp && Request.QueryString["parentkey"] != null)
            {
                var pKey = new Encodable(this, "parentkey");
                parentkeyOpend = Server.UrlEncode(pKey.Value);
                stringBackUrl = strAppPath + UrlManagement.AbEntryApptsUrl(pKey, false);
            }

            // The string manager is read from session here. DisplayFields and GetParentName use
            // the same instance later, so this line must stay before DisplayDetailsAppointment.
            m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];
            strTitle = m_StrMgr.GetString(-1, "GEM_VIEW_APPOINTMENT", true);
            interfaceReminder = m_StrMgr.GetString(-1, "FLD_CAL_REMINDER", true) + ": " ;
            interfaceAttendees = m_StrMgr.GetString(-1, "FLD_CAL_ATTENDEES", true);

            interfaceOtherFields = m_StrMgr.GetString(-1, "GEN_OTHER_FIELDS", true) ;
            interfaceNotes = m_StrMgr.GetString(-1, "GEN_TXT_NOTES", true);

            interfaceAction = m_StrMgr.GetString(-1, "MNU_TXT_ACTIONS", true);
            interfaceModify = m_StrMgr.GetString(-1, "MNU_TXT_MODIFY", true);
            interfaceEditProduct = m_StrMgr.GetString(-1, "MNU_TXT_EDIT_PRODUCTS", true);
            interfaceEditCategories = m_StrMgr.GetString(-1, "MNU_TXT_EDIT_CATEGORIES", true);
            interfaceDelete = m_StrMgr.GetString(-1, "MNU_TXT_DELETE", true);
            // For the new translated fields
            interfacePriority = m_StrMgr.GetString(-1, "GEN_CAL_PRIORITY", true);
            interfaceResources = m_StrMgr.GetString(-1, "GEN_CAL_RESOURCES", true);
            interfaceProduct = m_StrMgr.GetString(-1, "FLD_CAL_PRODUCTS", true) + ": ";
            interfaceCategory = m_StrMgr.GetString(-1, "FLD_CAL_CATEGORIES", true) + ": ";
            interfacePrivate = m_StrMgr.GetString(-1, "GEN_CAL_PRIVATE", true);
            interfaceCompleted = m_StrMgr.GetString(-1, "GEN_CAL_COMPLETED", true);
            strWebSite = m_StrMgr.GetString(-1, "FLD_OUTPUT_WEBSITE", true);
            strEmptyMsg = m_StrMgr.GetString(-1, "GEN_APPOINTMENT_EMPTY_MESSAGE", true);

            interfaceComplete = m_StrMgr.GetString(-1, "GEN_TASK_MARK_COMPLETE", true);
            interfaceInComplete = m_StrMgr.GetString(-1, "GEN_TASK_MARK_INCOMPLETE", true);
            interfaceMoreDetails = m_StrMgr.GetString(-1, "GEN_MORE_DETAILS", true);

            // PrepareMaxData must run first, because reading and displaying the appointment uses
            // appAccess, dfAccess, abEntryAccess and the other access objects it creates.
            PrepareMaxData();
            DisplayDetailsAppointment();
            //refresh the session
            Session.Remove(TEditAppointment.strApptEditSessionId);
            Session.Remove("__max_current_app_ab_keys");
            Session.Remove("__max_current_app_ab_attendee_keys");
            Session.Remove("__max_current_app_user_attendee_keys");

            if (null != CurrentAppt)
            {
                if (null != CurrentKey)
                    strApptKey = CurrentKey.Value;
                appointmentStatus = CurrentAppt.Completed.Value;

                // The appointment's field definitions are read only to find the product and
                // category definitions. Their URL-encoded keys go into the edit-products and
                // edit-categories links.
                var udfDefList = dfAccess.ReadUdfDefinitionAndUdfList(CurrentKey.Value, true);
                var productUdfDef = UdfManager.GetUdfDefByID(udfDefList, (int)EntrySystemFieldID.apptProduct);
                var categoryUdfDef = UdfManager.GetUdfDefByID(udfDefList, (int)EntrySystemFieldID.apptCategory);
                var productUdfKey = Server.UrlEncode(productUdfDef.Key);
                var categoryUdfKey = Server.UrlEncode(categoryUdfDef.Key);

                strEditProductUrl = strAppPath + UrlManagement.EditProductsUrl(productUdfKey, CurrentKey.Value, false);
                strEditCategoriesUrl = strAppPath + UrlManagement.EditCategoriesUrl(categoryUdfKey, CurrentKey.Value, false);
                strEditModifyUrl = strAppPath + "/Content/Calendar/TEditAppointment.aspx?key=" + strApptKey;
                // The parent key is appended only when its encoded value is longer than three
                // characters.
                if (3 < parentkeyOpend.Length)
                    strEditModifyUrl += "&parentkey=" + parentkeyOpend;
                // Clears the back-link chains of the pages this one links to, so each starts fresh
                // when opened from here.
                BackLinkManagement.Clear(this, "blUDFsModifyPage");
                BackLinkManagement.Clear(this, "blABDetailsPage");
                BackLinkManagement.Clear(this, "blCalApptEditDetails");

                // The parent for the delete link is the appointment's ParentKey if it is
                // non-empty, otherwise its first address-book key, otherwise null.
                Encodable parentKey = null;
                if (0 < CurrentAppt.ParentKey.Value.Length)
                {
                    parentKey = new Encodable(this, "parentKey", true, CurrentAppt.ParentKey.Value);
                }
                else if (0 < CurrentAppt.AbEntryKeys.Count)
                {
                    parentKey = new Encodable(this, "parentKey", true, CurrentAppt.AbEntryKeys[0].ToString());
                }

                BackLinkManagement.Clear(this, "blCalApptDeletePage");
                this.strDeleteUrl = strAppPath + UrlManagement.ActivityDeleteUrl(CurrentKey, parentKey, bOpenedFromCalendar);

                // The parent link is built only when strAppWith is non-empty, a parent key was
                // found, and GetParentName did not mark the parent unavailable. DisplayFields sets
                // strAppWith only when the appointment has both address-book keys and a ParentKey.
                if (strAppWith != null && strAppWith.Length > 0 && parentKey != null && parentAvailable)
                {
                    this.strParentLinkUrl = appPath + UrlManagement.ActivityParentUrl(parentKey);
                }
            }
            else
            {
                // No appointment was found: the child-page back links are cleared and the user is
                // sent to the back URL chosen above.
                BackLinkManagement.Clear(this, "blUDFsModifyPage");
                BackLinkManagement.Clear(this, "blABDetailsPage");
                BackLinkManagement.Clear(this, "blCalApptEditDetails");
                Redirection.MobileRedirect(this, stringBackUrl);
            }


            if (!IsPostBack)
            {
                // The user whose calendar is being viewed may be stored in session under
                // "__cCalu". Without it the viewer is taken to be looking at their own calendar.
                var selectedUser = Session["__cCalu"] as User;

                if (null == selectedUser)
                    selectedUser = CurrentUser;

                var userAccess = ValrariaSession.AbMaster.CreateUserAccess(SessionManagement.LoginString(this));

                // On their own calendar the user may always change completion. Full modify rights
                // need the user to be the organizer, or the organizer to be among the users whose
                // calendars this user may modify.
                if (selectedUser.UserId.Value == CurrentUser.UserId.Value)
                {
                    canModifyAll = CurrentAppt.Organizer.Value == CurrentUser.Key;
                    canModifyComplete = true;
                    if (!canModifyAll)
                    {
                        // Scans the modify list for the organizer's key and stops at the first
                        // match.
                        var UserData = userAccess.ReadCalendarUserModifyList(CurrentUser.Key);
                        foreach (User user in UserData)
                        {
                            if (user.Key == CurrentAppt.Organizer.Value)
                            {
                                canModifyAll = true;
                                break;
                            }
                        }
                    }
                }
                else
                    canModifyAll = MaxData.CanModifySelectedUsersAppointment(Session, userAccess, CurrentAppt.OwnerId.Value);

            }
        }

        /// <summary>
        /// Creates every data-access object from the session login string. dfAccess gets the portal
        /// culture string before any field is read from it.
        /// </summary>
        private void PrepareMaxData()
        {

            appAccess = ValrariaSession.AbMaster.CreateAppointmentAccess(SessionManagement.LoginString(this));
            abEntryAccess = ValrariaSession.AbMaster.CreateAbEntryAccess(SessionManagement.LoginString(this));
            leadEntryAccess = ValrariaSession.AbMaster.CreateLeadAccess(SessionManagement.LoginString(this));
            csCaseAccess = ValrariaSession.AbMaster.CreateCSCaseAccess(SessionManagement.LoginString(this));
            oppAccess = ValrariaSession.AbMaster.CreateOpportunityAccess(SessionManagement.LoginString(this));
            udfAccess = ValrariaSession.AbMaster.CreateUdfAccess(SessionManagement.LoginString(this));
            dfAccess = ValrariaSession.AbMaster.CreateDetailFieldAccess(SessionManagement.LoginString(this));
            {
                dfAccess.SetObjectCulture(MaxData.GetPortalCultureString());
            }
        }

        /// <summary>
        /// Returns false when no action was chosen or for ViewABENTRY, which needs no redirect.
        /// Each other listed action clears the target page's back-link chain and redirects. An
        /// action not listed falls through to return true without redirecting.
        /// </summary>
        private bool ManageActions()
        {
            var action = apptDet.GetAction(this);
            if (action == "-none-")
                return false;

            // The product and category definitions are read before the switch, so this lookup runs
            // for every action other than "-none-".
            var udfDefListAction = dfAccess.ReadUdfDefinitionAndUdfList(CurrentKey.Value, true);
            var productUdfDefAction = UdfManager.GetUdfDefByID(udfDefListAction, (int)EntrySystemFieldID.apptProduct);
            var categoryUdfDefAction = UdfManager.GetUdfDefByID(udfDefListAction, (int)EntrySystemFieldID.apptCategory);
            var productUdfKeyAction = Server.UrlEncode(productUdfDefAction.Key);
            var categoryUdfKeyAction = Server.UrlEncode(categoryUdfDefAction.Key);

            switch (action)
            {
                case "EditProducts":
                    BackLinkManagement.Clear(this, "blUDFsModifyPage");
                    Redirection.MobileRedirect(this, UrlManagement.EditProductsUrl(productUdfKeyAction, CurrentKey.Value, false));
                    break;
                case "EditCategories":
                    BackLinkManagement.Clear(this, "blUDFsModifyPage");
                    Redirection.MobileRedirect(this,
                        UrlManagement.EditCategoriesUrl(categoryUdfKeyAction, CurrentKey.Value, false));
                    break;
                case "ViewABENTRY":
                    BackLinkManagement.Clear(this, "blABDetailsPage");
                    return false;
                case "MODIFY":
                    BackLinkManagement.Clear(this, "blCalApptEditDetails");
                    Redirection.MobileRedirect(this, UrlManagement.EditAppointmentUrl(CurrentKey, bOpenedFromCalendar));
                    break;
                case "AddAPPT":
                    BackLinkManagement.Clear(this, "blCalApptEditDetails");
                    Redirection.MobileRedirect(this, UrlManagement.EditAppointmentUrl(bOpenedFromCalendar));
                    break;
                case "DELETE":
                    BackLinkManagement.Clear(this, "blCalApptDeletePage");
                    // DELETE passes the page's parentkey as the parent when one arrived in the
                    // query, and null otherwise.
                    if (0 < parentkeyOpend.Length)
                    {
                        var parentKey = new Encodable(this, "parentKey", true, parentkeyOpend);
                        Redirection.MobileRedirect(this,
                            UrlManagement.ActivityDeleteUrl(CurrentKey, parentKey, bOpenedFromCalendar));
                    }
                    else
                    {
                        Redirection.MobileRedirect(this, UrlManagement.ActivityDeleteUrl(CurrentKey, null, bOpenedFromCalendar));
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// When no appointment matches, DisplayFields is skipped and every display field keeps its
        /// default.
        /// </summary>
        private void DisplayDetailsAppointment()
        {
            if (!GetCurrentAppt())
                return;
            DisplayFields();
        }

        /// <summary>
        /// Returns true and stores the appointment only when the lookup returns at least one row;
        /// only the first row is used.
        /// </summary>
        private bool GetCurrentAppt()
        {
            CurrentKey = new Encodable(this, "key");
            // The key is first translated for the current user's id, then read with empty filters
            // and no limit flags.
            var appData = appAccess.ReadListSpecial(appAccess.TranslateKeyForUser(CurrentKey.Value, SessionManagement.CurrentUser(this).UserId.Value), "", "", "",
                "", false, 0);
            if (appData.Count > 0)
            {
                CurrentAppt = appData[0];
                // The appointment and key are saved in session because the static web methods
                // below have no page state and read "currentAppt" from there.
                Session["currentAppt"] = CurrentAppt;
                Session["currentKey"] = CurrentKey;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills every display field from CurrentAppt, then builds the attendee rows. Only
        /// GetCurrentAppt returning true leads here, so CurrentAppt is non-null.
        /// </summary>
        private void DisplayFields()
        {
            //Section 1: Question 1: When?
            var apptDate = MaxData.ParseMxDateToDateOnly(CurrentAppt.DateTime);
            // The date is shown as abbreviated weekday, abbreviated month, day and four-digit
            // year. The branches below may add a line or replace the whole value.
            strWhen = apptDate.ToString("ddd, MMM d, yyyy");
            var printStartTime = DateTime.Parse(MaxData.ParseMxDateToDateTime(CurrentAppt.DateTime));
            var printEndTime = DateTime.Parse(MaxData.ParseMxDateToDateTime(CurrentAppt.EndDateTime));
            // Four cases: a timed same-day appointment adds a start-to-end time line, and an
            // all-day same-day one adds the all-day label. For multi-day appointments the date
            // becomes a start-to-end date range, followed by either the time line or the all-day
            // label.
            if ((MaxData.IsSameDate(printStartTime, printEndTime) == true) && CurrentAppt.IsAllDay.Value != 1)
                strWhen += "<br /><p style=\"margin-top:2px; margin-bottom:1px;\">" + String.Format("{0} to {1}",
                    MaxData.ParseMxDateToTimeOnly(CurrentAppt.DateTime).ToShortTimeString(),
                    MaxData.ParseMxDateToTimeOnly(CurrentAppt.EndDateTime).ToShortTimeString()) + "</p>";
            else if ((MaxData.IsSameDate(printStartTime, printEndTime) == true) && CurrentAppt.IsAllDay.Value == 1)
                strWhen += "<br /><p style=\"margin-top:2px; margin-bottom:1px;\">" + m_StrMgr.GetString(-1, "GEN_CAL_TXT_ALL_DAY", true) + "</p>";
            else if ((MaxData.IsSameDate(printStartTime, printEndTime) == false) && CurrentAppt.IsAllDay.Value != 1)
            {
                strWhen = MaxData.ParseMxDateToDateOnly(CurrentAppt.DateTime).ToString("ddd, MMM d, yyyy") + " - " +
                          MaxData.ParseMxDateToDateOnly(CurrentAppt.EndDateTime).ToString("ddd, MMM d, yyyy");
                strWhen += "<br /><p style=\"margin-top:2px; margin-bottom:1px;\">" + String.Format("{0} to {1}",
                    MaxData.ParseMxDateToTimeOnly(CurrentAppt.DateTime).ToShortTimeString(),
                    MaxData.ParseMxDateToTimeOnly(CurrentAppt.EndDateTime).ToShortTimeString())  + "</p>";
            }
            else if ((MaxData.IsSameDate(printStartTime, printEndTime) == false) && CurrentAppt.IsAllDay.Value == 1)
            {
                strWhen = MaxData.ParseMxDateToDateOnly(CurrentAppt.DateTime).ToString("ddd, MMM d, yyyy") + " - " +
                          MaxData.ParseMxDateToDateOnly(CurrentAppt.EndDateTime).ToString("ddd, MMM d, yyyy");
                strWhen += "<br /><p style=\"margin-top:2px; margin-bottom:1px;\">" + m_StrMgr.GetString(-1, "GEN_CAL_TXT_ALL_DAY", true) + "</p>";
            }

            // A reminder is shown only when email goes to the organizer, or to the organizer and
            // attendees; otherwise strReminder stays empty.
            if (CurrentAppt.Email.Value == (int)Appointment.EmailSetting.EmailToOrganizer ||
                CurrentAppt.Email.Value ==
                (int)Appointment.EmailSetting.EmailToOrganizerAndAttendees)
            {
                var lemValue = CurrentAppt.LeadEmailMinutes.Value;
                var lemStr = "";
                // Lead minutes are shown in the largest unit that divides them exactly: week
                // (10080 minutes), then day (1440), then hour (60), else minutes. Zero is tested
                // first because it divides evenly by every unit and would otherwise read as weeks.
                // For example, 2880 is not a whole number of weeks but is one of days, so it shows
                // as "2" plus the day label, while 90 shows as 90 minutes.
                if (lemValue == 0)
                {
                    lemStr = lemValue.ToString() + m_StrMgr.GetString(-1, "GEN_OUTPUT_MINUTE", true);
                }
                else if (lemValue % 10080 == 0)
                {
                    int weekamt = lemValue / 10080;
                    lemStr = weekamt.ToString() + m_StrMgr.GetString(-1, "GEN_OUTPUT_WEEK", true);
                }
                else if (lemValue % 1440 == 0)
                {
                    int dayamt = lemValue / 1440;
                    lemStr = dayamt.ToString() + m_StrMgr.GetString(-1, "GEN_OUTPUT_DAY", true);
                }
                else if (lemValue % 60 == 0)
                {
                    int houramt = lemValue / 60;
                    lemStr = houramt.ToString() + m_StrMgr.GetString(-1, "GEN_OUTPUT_HOUR", true);
                }
                else
                {
                    lemStr = lemValue.ToString() + m_StrMgr.GetString(-1, "GEN_OUTPUT_MINUTE", true);
                }

                if (lemStr.Length > 0)
                {
                    strReminder = lemStr + " " + m_StrMgr.GetString(-1, "FLD_CAL_BEFORE", true);
                }
            }
            if (CurrentAppt.IsRecurring.Value == 1)
            {
                var appPath = Redirection.MobileApplicationPath(HttpContext.Current.Request);
            }

            // Only the first location is used. It is either an AppMember, shown by display name,
            // or a plain string.
            if (CurrentAppt.Locations.Count > 0)
            {
                // The element's type is checked by comparing its full type name as a string.
                if (CurrentAppt.Locations[0].GetType().ToString().CompareTo("Valraria.Data.AppMember") ==
                    0)
                {
                    var allLocs = appAccess.GetAllLocations();
                    var loc = (AppMember)CurrentAppt.Locations[0];
                    // If the lookup among all locations throws, strLocation and strLocationMapUrl
                    // stay empty.
                    try
                    {
                        var aLoc = allLocs.GetItem(loc.Key.ToString());
                        strLocation = loc.DisplayName;
                        // The map link is a search query made from the URL-encoded location text.
                        strLocationMapUrl = "http://maps.google.com/?q=" + HttpUtility.UrlEncode(strLocation);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    strLocation = (string)CurrentAppt.Locations[0];
                    strLocationMapUrl = "http://maps.google.com/?q=" + HttpUtility.UrlEncode(strLocation);
                }
            }

            // Resource names are joined with ", ". strResources is set only when at least one
            // resource exists.
            var resourcesText = "";
            if (CurrentAppt.Resources.Count > 0)
            {
                foreach (AppMember resource in CurrentAppt.Resources)
                {
                    if (resourcesText != "")
                        resourcesText += ", ";
                    resourcesText += resource.DisplayName;
                }
                strResources = resourcesText;
            }

            // Multi-value product and category fields are read through dfAccess and joined with ",
            // ".
            strProduct = dfAccess.GetFieldValue((int)EntrySystemFieldID.apptProduct, CurrentAppt.Key, ", ");
            strCategory = dfAccess.GetFieldValue((int)EntrySystemFieldID.apptCategory, CurrentAppt.Key, ", ");

            strSubj = CurrentAppt.Text.Value;
            strNotes = appAccess.GetDescription(CurrentAppt.Key);
            // Windows line breaks become HTML breaks for display; a lone newline is left
            // unchanged.
            strNotes = strNotes.Replace("\r\n", "<br>");

            strPriority = CurrentAppt.Priority.Value;
            // A private appointment shows the localized "yes" text; a non-private one shows
            // nothing.
            strPrivate = CurrentAppt.Private.Value == 1 ? m_StrMgr.GetString(-1, "GEN_TXT_YES", true) : "";

            //Attendees
            var attendeeAB = new ArrayList();

            var parentKeys = CurrentAppt.AbEntryKeys;
            // Address-book keys take priority. Lead keys are used only when the appointment has no
            // address-book keys.
            if (parentKeys.Count > 0)
            {
                Session.Add("__ab_srchshph", true);
                // With a parent key, the parent's name becomes strAppWith, and a parent row comes
                // first when GetParentItem builds one. GetParentItem builds a row only for cases
                // and opportunities.
                if ((CurrentAppt.ParentKey.Value.Length > 0))
                {
                    // Passing parentAvailable by reference lets GetParentName turn the parent link
                    // off when the user lacks read rights.
                    var name = GetParentName(CurrentAppt.ParentKey.Value, ref parentAvailable);

                    strAppWith = name;
                    var arrList = GetParentItem(CurrentAppt.ParentKey.Value);
                    if (arrList != null)
                        attendeeAB.Add(arrList);
                    if (parentKeys != null && parentKeys.Count > 0)
                    {
                        for (var i = 0; i < parentKeys.Count; i++)
                        {
                            var subitem = new ArrayList();
                            var attendeeName = GetParentName(parentKeys[i].ToString(), ref parentAvailable);
                            var attendeeString = new MxString("", "", 0, 100, true);
                            attendeeString.Value = attendeeName != null ? attendeeName : "[Access denied]";
                            // An attendee is skipped when its HTML-encoded name equals the parent
                            // row's name. This keeps a case or opportunity contact from appearing
                            // twice. Both sides are HTML-encoded before the comparison.
                            if (arrList == null || arrList[0].ToString().CompareTo(Server.HtmlEncode(attendeeString.Value)) != 0)
                            {
                                subitem.Add(Server.HtmlEncode(attendeeString.Value));
                                if (null != attendeeName)
                                {
                                    Redirection.MobileApplicationPath(HttpContext.Current.Request);
                                    var entry = MaxData.getEntryByKey(abEntryAccess, parentKeys[i].ToString());
                                    // The row's second element is the URL-encoded entry key when a
                                    // name was found, and empty otherwise.
                                    subitem.Add(Server.UrlEncode(entry.Key));
                                }
                                else
                                {
                                    subitem.Add("");
                                }
                                // False marks an address-book or lead row, as opposed to a user
                                // row.
                                subitem.Add(false);
                                // The icon comes from the entry's class name without the namespace
                                // prefix, with "_Lead" appended when LeadStatus is 1.
                                var type = MaxData.getEntryByKey(abEntryAccess, parentKeys[i].ToString());
                                var typeStr = type.GetType().ToString().Replace("Valraria.Data.", "");
                                if (type.LeadStatus.Value == 1)
                                    typeStr = typeStr + "_Lead";
                                var imgPath = "../ABook/" + TSearchResults.entryImageUrl(typeStr);
                                subitem.Add(imgPath);
                                attendeeAB.Add(subitem);
                            }
                        }
                    }
                }
                else
                {
                    // Without a parent key, every address-book key becomes a row with no duplicate
                    // check.
                    for (var i = 0; i < parentKeys.Count; i++)
                    {
                        var subitem = new ArrayList();
                        var attendeeName = GetParentName(parentKeys[i].ToString(), ref parentAvailable);
                        var attendeeString = new MxString("", "", 0, 100, true);
                        attendeeString.Value = attendeeName != null ? attendeeName : "[Access denied]";
                        subitem.Add(Server.HtmlEncode(attendeeString.Value));
                        if (null != attendeeName)
                        {
                            Redirection.MobileApplicationPath(HttpContext.Current.Request);
                            var entry = MaxData.getEntryByKey(abEntryAccess, parentKeys[i].ToString());
                            subitem.Add(Server.UrlEncode(entry.Key));
                        }
                        else
                        {
                            subitem.Add("");
                        }
                        subitem.Add(false);
                        var type = MaxData.getEntryByKey(abEntryAccess, parentKeys[i].ToString());
                        var typeStr = type.GetType().ToString().Replace("Valraria.Data.", "");
                        if (type.LeadStatus.Value == 1)
                            typeStr = typeStr + "_Lead";
                        var imgPath = "../ABook/" + TSearchResults.entryImageUrl(typeStr);
                        subitem.Add(imgPath);
                        attendeeAB.Add(subitem);
                    }
                }
            }
            else if ((CurrentAppt.LeadKeys != null) && (CurrentAppt.LeadKeys.Count > 0))
            {
                // Lead rows never carry a link value. Their icon type comes from the lead's class
                // name, or "Lead" when the lead lookup returns null.
                var leadKeys = CurrentAppt.LeadKeys;
                for (var i = 0; i < leadKeys.Count; i++)
                {
                    var subitem = new ArrayList();
                    var attendeeName = GetParentName(leadKeys[i].ToString(), ref parentAvailable);
                    var attendeeString = new MxString("", "", 0, 100, true);
                    attendeeString.Value = attendeeName != null ? attendeeName : "[Access denied]";
                    subitem.Add(Server.HtmlEncode(attendeeString.Value));
                    subitem.Add("");
                    subitem.Add(false);
                    var lead = MaxData.getLeadEntryByKey(leadEntryAccess, leadKeys[i].ToString());
                    var typeStr = null != lead ? lead.GetType().ToString().Replace("Valraria.Data.", "") : "Lead";
                    var imgPath = "../ABook/" + TSearchResults.entryImageUrl(typeStr);
                    subitem.Add(imgPath);
                    attendeeAB.Add(subitem);
                }
            }
            // Address-book and lead rows are sorted on their own, before user rows are added.
            attendeeAB.Sort(new AttendeeComparer());

            // If Selected User Information is available in the session;
            // Use it to override the default User object
            var selectedUser = Session["__cCalu"] as User;

            if (null == selectedUser)
                selectedUser = CurrentUser;

            var attendeeUser = new ArrayList();
            // Each user attendee's row shows the display name, or the user id when the name is
            // blank. The name is HTML-encoded, and any RSVP text is appended in normal weight.
            if (CurrentAppt.Users.Count > 0)
            {
                m_StrMgr.GetString(-1, "FLD_CAL_ATTENDEES", true);
                foreach (AppMember attendee in CurrentAppt.Users)
                {
                    var subitem = new ArrayList();
                    var name = attendee.DisplayName;
                    if (name.Trim().Length == 0)
                    {
                        name = attendee.Id;
                    }
                    name = Server.HtmlEncode(name);
                    if (attendee.DisplayRsvp.Length > 0)
                    {
                        name += "<span style=\"font-weight:normal;\"> (" + Server.HtmlEncode(attendee.DisplayRsvp) + ")</span>";
                    }
                    subitem.Add(name);
                    // A response link is added only to the viewer's own row, only on their own
                    // calendar, and only when the appointment has more than one user.
                    if (selectedUser.UserId.Value == CurrentUser.UserId.Value &&
                        attendee.Id == CurrentUser.UserId.Value && CurrentAppt.Users.Count > 1)
                    {
                        var strResponseUrl = strAppPath + UrlManagement.EditAppointmentResponseUrl(CurrentKey, bOpenedFromCalendar);
                        if (3 < parentkeyOpend.Length)
                            strResponseUrl += "&parentkey=" + parentkeyOpend;
                        subitem.Add(strResponseUrl);
                    }
                    else
                    {
                        subitem.Add("");
                    }
                    // True marks a user row; every user row gets the same user icon.
                    subitem.Add(true);
                    subitem.Add("../ABook/images/icon_user.png");
                    attendeeUser.Add(subitem);
                }
            }

            attendeeUser.Sort(new AttendeeComparer());

            // Address-book and lead rows come before user rows in the final list.
            attendees.AddRange(attendeeAB);
            attendees.AddRange(attendeeUser);
            // Completed value 1 shows the completed label; any other value shows the incomplete
            // label.
            strComplete = CurrentAppt.Completed.Value == 1 ? m_StrMgr.GetString(-1, "GEN_APPT_COMP", true) : m_StrMgr.GetString(-1, "GEN_APPT_INCOMP", true);
        }

        /// <summary>
        /// Returns display text for a parent or attendee key, chosen by the key's object type; for
        /// cases and opportunities it is HTML with line breaks. Sets apptType as a side effect, and
        /// clears parentAvailable when the user lacks read rights for a case or opportunity. A key
        /// type not listed returns an empty string.
        /// </summary>
        private string GetParentName(string parentKey, ref bool parentAvailable)
        {
            var parName = "";
            apptType = ObjectType.GetObjectType(parentKey);
            switch (apptType)
            {
                //Attendee is an Account
                case (int)AppointmentParentType.AbEntry:
                    // For a plain address-book entry, any lookup error is swallowed and the name
                    // stays empty.
                    try
                    {
                        var abEntry = MaxData.getEntryByKey(abEntryAccess, parentKey);
                        if (abEntry != null)
                        {
                            parName = MaxData.getEntryNameWithFirstNameFirst(abEntry, true);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    break;
                case (int)AppointmentParentType.CompanyContact:
                case (int)AppointmentParentType.Individual:
                    var indvEntry = MaxData.getEntryByKey(abEntryAccess, parentKey);

                    if (indvEntry != null)
                    {
                        parName = MaxData.getEntryNameWithFirstNameFirst(indvEntry, true);
                        // An Individual with a non-empty company name becomes "name - company",
                        // and the combined text is then HTML-decoded.
                        if (indvEntry is Individual && ((Individual)indvEntry).CompanyName.Value != null &&
                            ((Individual)indvEntry).CompanyName.Value.Length > 0)
                        {
                            parName = Server.HtmlDecode(string.Format("{0} - {1}",
                                parName,
                                ((Individual)indvEntry).CompanyName.Value));
                        }
                    }
                    break;

                case (int)AppointmentParentType.Contact:
                    // This text is kept only when the contact lookup returns null. Otherwise it
                    // becomes "contact name - parent company", HTML-decoded.
                    parName = "unidentified contact";
                    var contact = (Contact)MaxData.getEntryByKey(abEntryAccess, parentKey);
                    if (contact != null)
                    {
                        var contactName = MaxData.getEntryNameWithFirstNameFirst(contact, true);
                        var contactParentCompany = MaxData.findParentNameOfContactWithFirstNameFirst(abEntryAccess,
                            contact);
                        parName = Server.HtmlDecode(string.Format("{0} - {1}",
                            contactName,
                            contactParentCompany));
                    }
                    break;

                case (int)AppointmentParentType.CSCase:
                    // Without customer-service read rights, the personal-appointment label is
                    // returned in place of case details.
                    if (!SessionManagement.CurrentUser(this).Rights.CustomerServiceRead.Value)
                        {
                        parName = m_StrMgr.GetString(-1, "GET_TXT_PERSONAL_APPT", true);
                        parentAvailable = false;
                    }
                    else
                    {
                        var cscase = MaxData.getCSCaseByKey(csCaseAccess, parentKey);
                        if (cscase != null)
                        {
                            var cscaseNumber = cscase.CaseNumber.Value;
                            var cscaseCompanyName =
                                MaxData.getEntryName(MaxData.getEntryByKey(abEntryAccess,
                                    cscase.ParentKey));
                            string cscaseName;
                            // The case contact's name is tried first. If that lookup throws, the
                            // appointment's first address-book entry is tried, and if that also
                            // throws only the company name is used.
                            if ((cscase != null) && (cscase.ContactKey.Value != string.Empty))
                            {
                                try
                                {
                                    var casecontact =
                                        MaxData.getEntryNameWithFirstNameFirst(
                                            MaxData.getEntryByKey(abEntryAccess, cscase.ContactKey.Value), true);
                                    cscaseName = cscaseCompanyName + ", " + casecontact;
                                }
                                catch (Exception Ex)
                                {
                                    try
                                    {
                                        var casecontact =
                                           MaxData.getEntryNameWithFirstNameFirst(
                                               MaxData.getEntryByKey(abEntryAccess,
                                                   CurrentAppt.AbEntryKeys[0].ToString()), true);
                                        cscaseName = cscaseCompanyName + ", " + casecontact;
                                    }
                                    catch
                                    {
                                        cscaseName = cscaseCompanyName;
                                    }
                                }
                            }
                            else
                                cscaseName = cscaseCompanyName;

                            // The localized label, with trailing colons and spaces removed, is
                            // used as a format string with the case number at {0}.
                            var strAppWithTemp = m_StrMgr.GetString(-1, "GEN_CASE_NUMBER_FOR", true).TrimEnd(':', ' ');
                            strAppWithTemp = string.Format(strAppWithTemp, cscaseNumber);
                            // Result shape: "label name;<br>regarding-label: subject;". A deadline
                            // line is added only when the deadline text is non-empty and parses as
                            // a date.
                            parName = strAppWithTemp + " " + Server.HtmlEncode(cscaseName) + ";<br>";
                            parName += m_StrMgr.GetString(-1, "GEN_CSCASES_REGARDING", true) + ": " +
                                      Server.HtmlEncode(cscase.Subject.Value) + ";";
                            var strDeadlineDate = "";
                            if (0 < cscase.DeadlineDate.Value.Length)
                            {
                                try
                                {
                                    var deadlineDateTime = DateTime.Parse(cscase.DeadlineDate.Value);
                                    strDeadlineDate = deadlineDateTime.ToShortDateString() + " " +
                                                      deadlineDateTime.ToShortTimeString();
                                }
                                catch (Exception Ex)
                                {
                                    strDeadlineDate = "";
                                }
                            }
                            if (0 < strDeadlineDate.Length)
                                parName += "<br>" + m_StrMgr.GetString(-1, "GEN_TXT_CASE_DEADLINE", true) + ": " + strDeadlineDate;
                        }
                    }
                    break;
                case (int)AppointmentParentType.Opportunity:
                    // Without opportunity read rights, the unavailable label is returned in place
                    // of opportunity details.
                    if (!SessionManagement.CurrentUser(this).Rights.OpportunityRead.Value)
                    {
                        parName = m_StrMgr.GetString(-1, "GET_TXT_OPPORTUNITY_UNAVAILABLE", true);
                        parentAvailable = false;
                    }
                    else
                    {
                        var opp = MaxData.getOppEntryByKey(oppAccess, parentKey);
                        if (opp != null)
                        {
                            var oppCompanyName =
                                MaxData.getEntryNameWithFirstNameFirst(
                                    MaxData.getEntryByKey(abEntryAccess, opp.ParentKey), true);
                            string oppName;
                            // The name is picked with the same three-step fallback as for cases:
                            // opportunity contact, then first address-book entry, then company
                            // only.
                            if ((opp != null) && (opp.ContactKey.Value != string.Empty))
                            {
                                try
                                {
                                    var oppcontact =
                                        MaxData.getEntryNameWithFirstNameFirst(
                                            MaxData.getEntryByKey(abEntryAccess, opp.ContactKey.Value), true);
                                    oppName = oppCompanyName + ", " + oppcontact;
                                }
                                catch (Exception Ex)
                                {
                                    try
                                    {
                                        var oppcontact =
                                            MaxData.getEntryNameWithFirstNameFirst(
                                                MaxData.getEntryByKey(abEntryAccess,
                                                    CurrentAppt.AbEntryKeys[0].ToString()), true);
                                        oppName = oppCompanyName + ", " + oppcontact;
                                    }
                                    catch
                                    {
                                        oppName = oppCompanyName;
                                    }
                                }
                            }
                            else
                                oppName = oppCompanyName;

                            // Unlike the case label, this one is not used as a format string.
                            // Result shape: "label name;<br>objective-label objective", with the
                            // name and objective HTML-encoded.
                            var strAppWithTemp = m_StrMgr.GetString(-1, "GEN_TXT_OPP_FOR", true).TrimEnd(':', ' ');
                            parName = "" + strAppWithTemp + " " + Server.HtmlEncode(oppName) + ";<br>";
                            parName += m_StrMgr.GetString(-1, "GEN_TXT_OPP_OBJECTIVE", true) + " " +
                                      Server.HtmlEncode(opp.Objective.Value);
                        }
                    }
                    break;
                case (int)AppointmentParentType.Lead:
                    var lead =MaxData.getLeadEntryByKey(leadEntryAccess, parentKey);
                    if (lead != null)
                    {
                        // A lead with first name F, last name L and company C gives "F L - C". An
                        // empty first name gives just "L", and an empty company drops the " - C"
                        // part.
                        parName = lead.FirstName.Value; 
                        parName += (parName.Length>0)?" "+lead.LastName.Value: lead.LastName.Value;
                        parName += (lead.Company.Value.Length > 0) ? " - " + lead.Company.Value : "";
                    }
                    else
                    {
                        // A lead that cannot be read shows a fixed access-denied text.
                        parName = "[Access Denied]";
                    }
                    break;
            }
            return parName;
        }

        /// <summary>
        /// Builds the parent's attendee row only for cases and opportunities the user may read.
        /// Every other type, a missing record and an empty link id all return null. The row uses
        /// the same four-element shape as DisplayFields rows, but with a pin icon.
        /// </summary>
        private ArrayList GetParentItem(string parentKey)
        {
            apptType = ObjectType.GetObjectType(parentKey);
            switch (apptType)
            {
                //Attendee is an Account
                case (int)AppointmentParentType.AbEntry:
                    return null;
                case (int)AppointmentParentType.CompanyContact:
                case (int)AppointmentParentType.Individual:
                    {
                        return null;
                    }

                case (int)AppointmentParentType.Contact:
                    {
                        return null;
                    }

                case (int)AppointmentParentType.Lead:
                    return null;
                case (int)AppointmentParentType.CSCase:
                    {
                        if (!SessionManagement.CurrentUser(this).Rights.CustomerServiceRead.Value)
                        {
                            return null;
                        }
                        else
                        {
                            var cscase = MaxData.getCSCaseByKey(csCaseAccess, parentKey);
                            if (cscase != null)
                            {
                                var cscaseGetAbEntry = MaxData.getEntryByKey(abEntryAccess, cscase.ParentKey);
                                var cscaseCompanyName = MaxData.getEntryNameWithFirstNameFirst(cscaseGetAbEntry, true, true);

                                string cscaseName;
                                // The row links to the case's parent entry by default. It switches
                                // to the contact only when the contact lookup succeeds, so the
                                // fallback paths show another name but keep the parent's link.
                                var cscaseContactId = cscase.ParentKey;

                                if (null != cscase.ContactKey && cscase.ContactKey.Value != string.Empty)
                                {
                                    try
                                    {
                                        var cscaseGetContactEntry =
                                            MaxData.getEntryByKey(abEntryAccess, cscase.ContactKey.Value);
                                        var cscaseContactName = MaxData.getEntryNameWithFirstNameFirst(
                                            cscaseGetContactEntry, true, true);
                                        cscaseName = cscaseContactName;
                                        cscaseContactId = cscase.ContactKey.Value;
                                    }
                                    catch (Exception Ex)
                                    {
                                        try
                                        {
                                            var casecontact =
                                                MaxData.getEntryNameWithFirstNameFirst(
                                                    MaxData.getEntryByKey(abEntryAccess,
                                                        CurrentAppt.AbEntryKeys[0].ToString()), true, true);
                                            cscaseName = casecontact;
                                        }
                                        catch
                                        {
                                            cscaseName = cscaseCompanyName;
                                        }
                                    }
                                }
                                else
                                    cscaseName = cscaseCompanyName;
                                // A row is built only when there is a non-empty entry id to link
                                // to.
                                if (cscaseContactId.Length > 0)
                                {
                                    ArrayList attendeeString = new ArrayList();
                                    attendeeString.Add(Server.HtmlEncode(cscaseName));
                                    Redirection.MobileApplicationPath(HttpContext.Current.Request);
                                    var cscaseEntry = MaxData.getEntryByKey(abEntryAccess, cscaseContactId);
                                    attendeeString.Add(Server.UrlEncode(cscaseEntry.Key));
                                    var typeStr = cscaseEntry.GetType().ToString().Replace("Valraria.Data.", "");
                                    // Parent rows use the pin icon variant, not the regular entry
                                    // icon.
                                    var imgPath = "../ABook/" + TSearchResults.entryPinImageUrl(typeStr);
                                    attendeeString.Add(false);
                                    attendeeString.Add(imgPath);
                                    return attendeeString;
                                }
                            }
                        }
                        return null;
                    }
                case (int)AppointmentParentType.Opportunity:
                    {
                        if (!SessionManagement.CurrentUser(this).Rights.OpportunityRead.Value)
                        {
                            return null;
                        }
                        else
                        {
                            var opp = MaxData.getOppEntryByKey(oppAccess, parentKey);
                            if (opp != null)
                            {
                                var oppCompanyName = MaxData.getEntryNameWithFirstNameFirst(MaxData.getEntryByKey(abEntryAccess, opp.ParentKey), true, true);
                                string oppName;
                                // As with cases, the link id starts as the opportunity's parent
                                // key and becomes the contact key only when the contact lookup
                                // succeeds.
                                String oppContactId = opp.ParentKey; ;
                                if (opp.ContactKey.Value != string.Empty)
                                {
                                    try
                                    {
                                        var oppcontact =
                                            MaxData.getEntryNameWithFirstNameFirst(MaxData.getEntryByKey(abEntryAccess,
                                                opp.ContactKey.Value), true, true);
                                        oppName = oppcontact;
                                        oppContactId = opp.ContactKey.Value;
                                    }
                                    catch (Exception Ex)
                                    {
                                        try
                                        {
                                            var oppcontact =
                                                MaxData.getEntryNameWithFirstNameFirst(
                                                    MaxData.getEntryByKey(abEntryAccess,
                                                        CurrentAppt.AbEntryKeys[0].ToString()), true, true);
                                            oppName = oppcontact;
                                        }
                                        catch
                                        {
                                            oppName = oppCompanyName;
                                        }
                                    }
                                }
                                else
                                    oppName = oppCompanyName;
                                if ((oppContactId.Length > 0))
                                {
                                    ArrayList attendeeString = new ArrayList();
                                    attendeeString.Add(Server.HtmlEncode(oppName));
                                    Redirection.MobileApplicationPath(HttpContext.Current.Request);
                                    var oppEntry = MaxData.getEntryByKey(abEntryAccess, oppContactId);
                                    attendeeString.Add(Server.UrlEncode(oppEntry.Key));
                                    var typeStr = oppEntry.GetType().ToString().Replace("Valraria.Data.", "");
                                    var imgPath = "../ABook/" + TSearchResults.entryPinImageUrl(typeStr);
                                    attendeeString.Add(false);
                                    attendeeString.Add(imgPath);
                                    return attendeeString;
                                }
                            }
                        }
                        // Leaves the switch so the method returns null.
                        break;
                    }
            }
            return null;
        }

        /// <summary>
        /// InitializeComponent runs before the base class's OnInit.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Stored in ViewState under "__addressInfo"; reads an empty string when nothing has been
        /// stored yet.
        /// </summary>
        private string AddressInfo
        {
            get
            {
                if (null != this.ViewState["__addressInfo"])
                    return (string)this.ViewState["__addressInfo"];
                else
                    return "";
            }
            set
            {
                this.ViewState["__addressInfo"] = value;
            }
        }

        /// <summary>
        /// Returns null when no master data object exists. Returns an empty list when the key is
        /// empty or session holds no "currentAppt", which GetCurrentAppt stores on page load.
        /// Otherwise it returns the contact block built by DisplayEntryInfo for the decoded
        /// address-book key.
        /// </summary>
        [WebMethod]
        public static ArrayList DisplayTombstone(string Abkey)
        {
            var objSessionState = HttpContext.Current.Session;

            if (ValrariaSession.AbMaster == null)
            {
                return null;
            }
            ArrayList addressInfo = new ArrayList();

            if (!string.IsNullOrEmpty(Abkey))
            {
                Abkey = HttpUtility.UrlDecode(Abkey);
                var appObj = objSessionState["currentAppt"] as Appointment;
                if (null != appObj)
                {
                    var abMaster = ValrariaSession.AbMaster;
                    var loginString = objSessionState["loginString"] as string;
                    var udfAccess = abMaster.CreateUdfAccess(loginString);
                    var dfAccess = abMaster.CreateDetailFieldAccess(loginString);
                    var abAccess = abMaster.CreateAbEntryAccess(loginString);
                    var strResManager = objSessionState["StringResourceManager"] as StrResourceMgr;
                    AbEntry entry = MaxData.getEntryByKey(abAccess, Abkey);
                    var udfDefList = udfAccess.ReadUdfDefinitionAndUdfList(Abkey, true);
                    var userDefFields = dfAccess.ReadUdfDefinitionAndUdfList(Abkey, true);
                    var user = objSessionState["__cu"] as User;

                    // Definitions from the UDF access and the detail-field access are merged into
                    // one list, so the field blocks can use both sets.
                    foreach (UdfDefinition u in userDefFields)
                    {
                        udfDefList.Add(u);
                    }
                    Page currentPageToUse = HttpContext.Current.CurrentHandler as Page;
                    AddressBookDetailsOutputAssistant abDetailsOutputAssistant = new AddressBookDetailsOutputAssistant(currentPageToUse, dfAccess, entry, null, strResManager);
                    // A new page instance is created because DisplayEntryInfo and the display
                    // helpers are instance methods that write strWebSite and AddressInfo.
                    var tempStorage = new TDetailsAppt();
                    {
                        addressInfo = tempStorage.DisplayEntryInfo(entry, udfDefList, abDetailsOutputAssistant, strResManager);      
                    }
                }
            }
            return addressInfo;

        }

        /// <summary>
        /// Looks up the system field definition by id and, when one exists, applies its mandatory
        /// setting to the entry's basic field.
        /// </summary>
        private static void SetSystemFieldMandatoryProperty(AbEntry currentEntry, UdfDefinitionList sysUdfDefList, int id)
        {
            UdfDefinition basicFieldUdfDefinition = UdfManager.GetMyUdfByID(sysUdfDefList, id).definition;
            if (basicFieldUdfDefinition != null)
                currentEntry.SetBasicFieldMandatoryProperty(basicFieldUdfDefinition);
        }

        /// <summary>
        /// Picks the block builder by the entry's type string. Any type other than Contact, Company
        /// or Individual returns null.
        /// </summary>
        public ArrayList DisplayEntryInfo(AbEntry currentEntry, UdfDefinitionList udfDefList, AddressBookDetailsOutputAssistant abDet, StrResourceMgr m_StrMgr)
        {
            switch (MaxData.GetEntryTypeString(currentEntry))
            {
                case "Contact":
                    return DisplayContact(udfDefList, abDet, m_StrMgr);

                case "Company":
                    return DisplayCompany(udfDefList, abDet, m_StrMgr);

                case "Individual":
                    return DisplayIndividual(udfDefList, abDet, m_StrMgr);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Blocks are gathered in this order: phones and emails always, even when empty; then the
        /// website, only if non-empty, with its localized label appended; then the address, only if
        /// non-empty, with a map URL appended. The same addressInfo is passed by reference to every
        /// call, and its value after the address call feeds the map URL.
        /// </summary>
        public ArrayList DisplayContact(UdfDefinitionList udfDefList, AddressBookDetailsOutputAssistant abDet, StrResourceMgr mStrMgr)
        {
            ArrayList fields = new ArrayList();
            string addressInfo = "";

            ArrayList phone = abDet.getDisplayFieldBlock("Phones", udfDefList, ref addressInfo);
            fields.Add(phone);

            ArrayList email = abDet.getDisplayFieldBlock("Emails", udfDefList, ref addressInfo);
            fields.Add(email);

            ArrayList website = abDet.getDisplayFieldBlock("Website", udfDefList, ref addressInfo);
            if (website.Count > 0)
            {
                strWebSite = mStrMgr.GetString(-1, "FLD_OUTPUT_WEBSITE", true);
                string webSiteUrl = (string)website[0];
                website.Add(strWebSite);
                fields.Add(website);
            }

            ArrayList address = abDet.getDisplayFieldBlock("Address", udfDefList, ref addressInfo);
            if (address.Count > 0)
            {
                string addressType = (string)address[0];
                AddressInfo = addressInfo;
                string locationItem = UrlManagement.DrawMapUrl(AddressInfo);
                address.Add(locationItem);
                fields.Add(address);
            }
            return fields;
        }

        /// <summary>
        /// Builds the same blocks, in the same order and on the same conditions, as DisplayContact.
        /// </summary>
        private ArrayList DisplayCompany(UdfDefinitionList udfDefList, AddressBookDetailsOutputAssistant abDet, StrResourceMgr mStrMgr)
        {
            ArrayList fields = new ArrayList();
            string addressInfo = "";

            ArrayList phone = abDet.getDisplayFieldBlock("Phones", udfDefList, ref addressInfo);
            fields.Add(phone);

            ArrayList email = abDet.getDisplayFieldBlock("Emails", udfDefList, ref addressInfo);
            fields.Add(email);

            ArrayList website = abDet.getDisplayFieldBlock("Website", udfDefList, ref addressInfo);
            if (website.Count > 0)
            {
                strWebSite = mStrMgr.GetString(-1, "FLD_OUTPUT_WEBSITE", true);
                string webSiteUrl = (string)website[0];
                website.Add(strWebSite);
                fields.Add(website);
            }

            ArrayList address = abDet.getDisplayFieldBlock("Address", udfDefList, ref addressInfo);
            if (address.Count > 0)
            {
                string addressType = (string)address[0];
                AddressInfo = addressInfo;
                string locationItem = UrlManagement.DrawMapUrl(AddressInfo);
                address.Add(locationItem);
                fields.Add(address);
            }
            return fields;
        }

        /// <summary>
        /// Builds the same blocks, in the same order and on the same conditions, as DisplayContact.
        /// </summary>
        private ArrayList DisplayIndividual(UdfDefinitionList udfDefList, AddressBookDetailsOutputAssistant abDet, StrResourceMgr mStrMgr)
        {
            ArrayList fields = new ArrayList();
            string addressInfo = "";

            ArrayList phone = abDet.getDisplayFieldBlock("Phones", udfDefList, ref addressInfo);
            fields.Add(phone);

            ArrayList email = abDet.getDisplayFieldBlock("Emails", udfDefList, ref addressInfo);
            fields.Add(email);

            ArrayList website = abDet.getDisplayFieldBlock("Website", udfDefList, ref addressInfo);
            if (website.Count > 0)
            {
                strWebSite = mStrMgr.GetString(-1, "FLD_OUTPUT_WEBSITE", true);
                string webSiteUrl = (string)website[0];
                website.Add(strWebSite);
                fields.Add(website);
            }

            ArrayList address = abDet.getDisplayFieldBlock("Address", udfDefList, ref addressInfo);
            if (address.Count > 0)
            {
                string addressType = (string)address[0];
                AddressInfo = addressInfo;
                string locationItem = UrlManagement.DrawMapUrl(AddressInfo);
                address.Add(locationItem);
                fields.Add(address);
            }
            return fields;
        }

        /// <summary>
        /// Sets the session appointment's Completed value, saves it, and on completion updates
        /// last-contact dates. Returns false when no master data object exists or any step throws.
        /// Returns true otherwise, including when session holds no appointment.
        /// </summary>
        [WebMethod]
        public static bool ChangeAppointmentStatus(int changeApptStatusTo)
        {
            var objSessionState = HttpContext.Current.Session;

            if (ValrariaSession.AbMaster == null)
            {
                return false;
            }
            var appObj = objSessionState["currentAppt"] as Appointment;
           
            var abMaster = ValrariaSession.AbMaster;
            var loginString = objSessionState["loginString"] as string;
            var appAccess = abMaster.CreateAppointmentAccess(loginString);
            if (null != appObj)
            {
                try
                {
                    // The new value is set before the all-day adjustment and the save, so both of
                    // them see it.
                    appObj.Completed.Value = changeApptStatusTo;
                    if (appObj.IsAllDay.Value == 1 && changeApptStatusTo == 1)
                    {
                        DateTime StartTime = DateTime.Parse(MaxData.ParseMxDateToDateTime(appObj.DateTime));
                        DateTime EndTime = DateTime.Parse(MaxData.ParseMxDateToDateTime(appObj.EndDateTime));

                        //have to subtract 1 minute so it displays as 23:59. Otherwise stays at 00:00 and jumps to next day.
                        if ((EndTime.Minute >= 59 && EndTime.Second >= 0) || (EndTime.Minute == 0 && EndTime.Second == 0))
                        {
                            TimeSpan duration = EndTime - StartTime;
                            appObj.DurationMinutes.Value = Convert.ToInt32(duration.TotalMinutes) - 1;
                        }
                    }
                    // The save happens before the last-contact updates, so a failure here skips
                    // them and returns false.
                    appAccess.Update(appObj, true, false);

                    if (changeApptStatusTo == 1)
                    {
                        // The appointment's end date becomes the last-contact date for each linked
                        // address-book key.
                        var updateToDate = appObj.EndDateTime.DateValue;
                        var abAccess = abMaster.CreateAbEntryAccess(loginString);
                        foreach (string key in appObj.AbEntryKeys)
                        {
                            UpdateLastContactDateAppointmentCompleted(abAccess, key, updateToDate);
                        }
                    }
                }
                catch(Exception ex)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Updates a key's last-contact date only when the key is an address-book entry key and the
        /// session preference says completed appointments should update it. The preference's
        /// ParentUpdate setting is passed through unchanged.
        /// </summary>
        private static void UpdateLastContactDateAppointmentCompleted(AbEntryAccess abAccess,string parentKey,string updateDate)
        {
            var updatePref = (LastContactPref)HttpContext.Current.Session["__LastContactUpdatePref"];
            if (AbEntry.KeyIsForAbEntry(parentKey) && updatePref.AppointmentCompleted)
                abAccess.UpdateLastContactDate(parentKey, updatePref.ParentUpdate, updateDate);
        }

    }
}
