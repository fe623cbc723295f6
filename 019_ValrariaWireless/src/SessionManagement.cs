/*
 * Holds the session and application state for a mobile web portal and the helpers that read,
 * default and cache it. The string constants are the keys every page shares. The typed getters and
 * setters wrap mPage.Session. Several helpers fetch a value from the database once, through
 * ValrariaSession.AbMaster and the stored login string and user, and then cache it in Session.
 * Column setup keys and login-page strings are cached in Application, so all sessions share them.
 * The login string and current user must already be in Session before the database-backed helpers
 * run, because they read both without checking.
 */
using Valraria.Data;
using Valraria.Portal.Shared;
using Valraria.Web;
using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Data;
using System.Collections.Generic;

namespace Valraria.Wireless
{
    /// <summary>
    /// Every member is static and keeps no state of its own. State lives only in the Session or
    /// Application collections of the Page or HttpApplicationState passed in.
    /// </summary>
    public class SessionManagement
    {
        /// <summary>
        /// Used as the ApplicationCode filter when per-user config settings are read from the
        /// database.
        /// </summary>
        public const string ApplicationName = "MA_WIRELESS";

        /// <summary>
        /// Each constant below is the key of a Session or Application entry. Pages that read and
        /// write the same entry must use the same constant, and two constants with identical text
        /// would share one slot.
        /// </summary>
        public const string DEVICE_TYPE = "__Max_Mobile_Device_Type__";
        public const string SI_LOGINSTRING = "loginString";
        public const string HashSaltTokenRefresh = "HashSaltTokenRefresh";
        public const string IsNtAuthentication = "IsNtAuthentication";
        public const string ValrariaWebAPIUseWindows = "__ValrariaWebAPIUseWindows";
        public const string LoggedInUser = "loggedInUser";
        public const string LoggedInUserID = "loggedInUserID";
        public const string SI_CURRENTUSER = "__cu";
        public const string SI_CURRENTCALENDARUSER = "__cCalu";
        public const string SI_CURRENTDATE = "__cd";
        public const string SI_CURRENTADDRBOOKKEY = "CurrentAddressBookKey";
        public const string SI_WORKSPACENAME = "WorkspaceName";
        public const string UserAlreadyLogoutKey = "__UserAlreadyLogoutKey__";
        public const string MostRecentLoggedNoteForAppointment = "__Logged_Note_Appt_Notify__";
        public const string MostRecentLoggedNoteForTask = "__Logged_Note_task_Notify__";

        public const string CONFIG_CALENDARVIEW = "__config_calendarview";
        public const string CONFIG_ACTIVITYVIEW = "__config_activityview";
        public const string CONFIG_THRESHOLDRECORDSFORFILTER = "__config_thresholdrecordsforfilter";
        public const string FLAG_CARRYWARD = "__flag_carryward__";
        public const string FLAG_ACTIVITY_CARRYWARD = "__flag_activity_carryward__";
        public const string FLAG_FAVORITE_MASTER = "__flag_favorite_master__";
        public const string AB_SEARCHSTRING = "__ab_srchstr";
        public const string AB_COLUMNSETUP = "__ab_columnsetup";
        public const string AB_SEARCHSHOWPHONES = "__ab_srchshph";
        public const string AB_CONTACTSSEARCHSTRING = "__ab_cntctssrchstr";
        public const string AB_CONTACTSEARCH = "__ab_contactsearch";
        public const string CSCASE_SEARCHSTRING = "__cscase_srchstr";
        public const string CSCASE_PARENT_NAME = "__cscase_parentname";
        public const string CSCASE_COLUMNSETUP = "__cscase_columnsetup";
        public const string NewCaseParentKey = "__new_case_parent_key";
        public const string NewCaseContactKey = "__new_case_contact_key";
        public const string NewCaseProduct = "__new_case_product";
        public const string NewCaseCategory = "__new_case_category";
        public const string CurrentCaseKey = "__current_case_key";
        public const string CurrentABEntryKey = "__current_abentry_key";
        public const string CurrentDeleteABEntryName = "__current_delete_abentry_name__";
        public const string CSCASE_UNRESOLVED_SEARCHSTRING = "__cscase_unresolved_srchstr";
        public const string CSCaseAssignTo = "__cscase_assign_to";
        public const string CSCaseStatus = "__cscase_status";
        public const string CSCaseNote = "__cscase_note";
        public const string CSCaseEscalateTo = "__cscase_escalate_to";
        public const string CSCaseBillingType = "__cscase_billing_type";
        public const string CSCaseBillableTime = "__cscase_billable_time";
        public const string CSCaseBillingRate = "__cscase_billing_rate";
        public const string CSCaseCaseFee = "__cscase_case_fee";
        public const string CSCaseParentKey = "__cscase_parent_key";
        public const string CSCaseContactKey = "__cscase_contact_key";
        public const string OPP_SEARCHSTRING = "__opp_srchstr";
        public const string OPP_PARENT_NAME = "__opp_parentname";
        public const string OPP_COLUMNSETUP = "__opp_columnsetup";
        public const string CurrentOppKey = "__current_opp_key";
        public const string NewOppProduct = "__new_opp_product";
        public const string NewOppCategory = "__new_opp_category";
        public const string NewOppParentKey = "__new_opp_parent_key";
        public const string NewOppContactKey = "__new_opp_contact_key";

        public const string CLibrarySearchHash = "__clibrary_serach_hash";
        public const string CLibrarySelectedDocKeys = "__clibrary_selected_doc_keys";

        public const string EmailMessageSessionKey = "__email_message_session_key";
        public const string EmailMessage = "__email_message";

        public const string NOTE_SEARCHSTRING = "__note_srchstr";
        public const string NOTE_PARENT_NAME = "__note_parentname";
        public const string NOTE_PARENT_KEY = "__note_parentkey";

        public const string DOC_SEARCHSTRING = "__doc_srchstr";
        public const string DOC_PARENT_NAME = "__doc_parentname";
        public const string DOC_PARENT_KEY = "__doc_parentkey";

        public const string NAVPAGE_ERRORMODE = "__navpage_errormode";

        public const string CALENDAR_DAILY_DATE = "__Calendar_Daily_Date__";

        public const string EMAIL_TO = "__email_to_field";

        public const string UDF_PARENT_KEY = "__udf_parent_key";

        public const string StringResourceMgr = "StringResourceManager";

        public const string CustomBackAltText = "__customStringBackAltText";
        public const string CustomPortalHomeAltText = "__customStringPortalHomeAltText";
        public const string CustomABookAltText = "__customStringABookAltText";
        public const string CustomOppAltText = "__customOppAltText";
        public const string CustomCSCasesAltText = "__customCSCasesAltText";
        public const string CustomCalAltText = "__customStringCalAltText";
        public const string CustomCLibraryAltText = "__customCLibraryAltText";
        public const string CustomDashboardsAltText = "__customDashboardsAltText";

        public const string IsPassedTrialStatusPage = "__IsPassedTrialStatusPage__";

        public const string IsSafari = "__IsSafari__";
        public const string IsOpera = "__IsOpera__";
        public const string IsPPCIE = "__IsPPCIE__";
        public const string IsBlackBerry = "__IsBB__";
        public const string IsBlackBerry9530 = "__IsBB9530__";
        public const string IsWinCEIE = "__IsWinCEIE__";
        public const string IsAndroid = "__IsAndroid__";
        public const string IsSymbian = "__IsSymbian__";

        public const string CurentApp = "__max_current_app_entry"; // Appointment entry
        public const string AppUsersKeys = "__max_current_app_user_keys"; // keys of users online
        public const string AppABsKeys = "__max_current_app_ab_keys"; // keys of ABoook entries online
        public const string CurrentABAttendees = "__max_current_app_ab_attendee_keys";
        public const string CurrentUserAttendees = "__max_current_app_user_attendee_keys";

        public const string CurentABEntry = "__max_current_ab_entry";
        public const string UDFSessionID = "__max_udf_id";
        public const string SYSUdfSessionID = "__max_sys_udf_id";     

        public const string CurentOppEntry = "__max_current_opp_entry";
        public const string UDFOppSessionID = "__max_udf_opp_id";
        public const string SYSUDFOppSessionID = "__max_sys_udf_opp_id";

        public const string CurentCSEntry = "__max_current_cs_entry";
        public const string UDFCSSessionID = "__max_udf_cs_id";
        public const string SYSUDFCSSessionID = "__max_sys_udf_cs_id";

        public const string ABKeyFieldKey = "__max_ab_keyfield_key";
        public const string ABKeyFieldShowBlank = "__max_ab_keyfield_show_blank";
        public const string OppKeyFieldKey = "__max_opp_keyfield_key";
        public const string OppKeyFieldShowBlank = "__max_opp_keyfield_show_blank";
        public const string CSKeyFieldKey = "__max_cs_keyfield_key";
        public const string CSKeyFieldShowBlank = "__max_cs_keyfield_show_blank";
        public const string ApplicationPath = "__max_mobile_access_apppath__";
        public const string ForceSmartPhoneMode = "__max_mobile_access_force_smartphone__";
        public const string ForceSmartTabletMode = "__max_mobile_access_force_tablet__";

        public const string CorporateCurrencyPrefix = "__corporate_currency_prefix__";

        public const string OptionAccessUserCache = "__optionAccessUserCache";

        public const string CatalogValueSetRows = "__CatalogValueSetRows";
        public const string CatalogValueColSetupId = "__CatalogValueColSetupId";

        public const string SaveListForUndoFlag = "__SaveListForUndoFlag";

        public const string CampQSSearchString = "_camp_searchstring";
        public const string CampLastSearchString = "__lastCampSearch__";
        public const string CampLastSearchSettings = "__lastCampSearchSettings__";

        public const string LastContactUpdatePref = "__LastContactUpdatePref";

        public const string CurrentDatabase = "__CurrentDatabase";

        public const string SAMLLogin = "__SAMLLogin";

        /// <summary>
        /// Returns the address book master as the proof of a live login. When it is null, the
        /// session is treated as timed out: the user is sent to Default.aspx with
        /// sessionTimeout=true.
        /// </summary>
        public static object CheckAccess( Page mPage )
        {
            AddressBookMaster abMaster = ValrariaSession.AbMaster;
            object obj = abMaster;
            if (abMaster == null)
            {
                string appPath = Redirection.MobileApplicationPath( mPage.Request );
                Redirection.MobileRedirect( mPage, appPath + @"/Default.aspx?sessionTimeout=true" );
                // The throw stops the calling page, so a caller never gets a null master back.
                throw new Exception();

            }
            return obj;            
        }

        /// <summary>
        /// Probes cookie support over two requests. The first request has no __max_cookieCheck__
        /// flag, so it sets a probe cookie and redirects to the same URL with the flag added. On
        /// the return request the flag is present, so there is no second redirect, and the method
        /// checks whether the browser sent the probe cookie back.
        /// </summary>
        public static bool IsCookieDisabled(Page mPage)
        {
            string curUrl = mPage.Request.RawUrl;
            if (null == mPage.Request.QueryString["__max_cookieCheck__"])
            {
                try 
                {
                    HttpCookie tmpCookie = new HttpCookie("__max_SupportCookies__", "true");
                    mPage.Response.Cookies.Add(tmpCookie);
                    CookieScope.SetCookieDomainSecurity(HttpContext.Current, "__max_SupportCookies__");

                    // Chooses the separator for the flag. For example, "/m/Home.aspx" becomes
                    // "/m/Home.aspx?__max_cookieCheck__=true", while "/m/Home.aspx?id=3" becomes
                    // "/m/Home.aspx?id=3&__max_cookieCheck__=true".
                    if (0 < curUrl.IndexOf("?"))
                    {
                        curUrl = curUrl + @"&__max_cookieCheck__=true";
                    }
                    else
                    {
                        curUrl = curUrl + @"?__max_cookieCheck__=true";
                    }
                    mPage.Response.Redirect(curUrl);
                }
                catch {}               
            }

            // Cookies count as disabled when the browser capabilities say so or when the probe
            // cookie did not come back. Either condition alone returns true.
            if ((false==mPage.Request.Browser.Cookies) || (null==mPage.Request.Cookies["__max_SupportCookies__"]))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null when no login string has been stored yet. The database helpers below pass
        /// this value on to the access factories.
        /// </summary>
        public static string LoginString(Page mPage)
        {
            return ((string)GetSessionItem(mPage, SI_LOGINSTRING));
        }

        public static User CurrentUser(Page mPage)
        {
            return ((User)GetSessionItem(mPage, SI_CURRENTUSER));
        }

        public static User CurrentCalendarUser(Page mPage)
        {
            return ((User)GetSessionItem(mPage, SI_CURRENTCALENDARUSER));
        }

        /// <summary>
        /// Stores defaultValue only when the entry is missing or null, then reads it back. Later
        /// calls return the stored value, even if a different default is passed. A null default
        /// leaves the result null.
        /// </summary>
        public static object GetSessionItem( Page mPage,
                                             string sessionID,
                                             object defaultValue )
        {
            if (null == mPage.Session[sessionID] )
            {
                object defVal = defaultValue;
                // Session.Add replaces any existing item with the same key, so it is safe here
                // even when the key exists with a null value.
                mPage.Session.Add(sessionID, defVal);
            }
            return GetSessionItem(mPage, sessionID);
        }

        public static object GetSessionItem(Page mPage, string sessionID)
        {
            return mPage.Session[sessionID];
        }

        /// <summary>
        /// A missing entry makes ToString throw, and the catch turns that into an empty string.
        /// Callers therefore cannot tell a missing entry from one whose text is empty.
        /// </summary>
        public static string GetSessionString( Page mPage, string sessionID )
        {
            string sSessionValue = "";
            try
            {
                sSessionValue = mPage.Session[sessionID].ToString();
            }
            catch (Exception)
            {}
            return sSessionValue;
        }

        /// <summary>
        /// Works the same way as GetSessionString, but reads the Application collection, which all
        /// sessions share.
        /// </summary>
        public static string GetApplicationString(Page mPage, string sessionID)
        {
            string sSessionValue = "";
            try
            {
                sSessionValue = mPage.Application[sessionID].ToString();
            }
            catch (Exception)
            {}
            return sSessionValue;
        }

        /// <summary>
        /// Add overwrites an existing item with the same key, so this is also the update path.
        /// </summary>
        public static void SetSessionItem( Page mPage,
                                           string sessionID,
                                           object theValue )
        {
            mPage.Session.Add(sessionID, theValue);
        }

        public static void SetCurrentDate (Page mPage, DateTime CurrentDate)
        {
            mPage.Session.Add (SI_CURRENTDATE, CurrentDate);
        }

        /// <summary>
        /// When no date has been chosen yet, defaults to today in the logged-in user's time zone
        /// and stores it, so later calls return the same date until SetCurrentDate changes it.
        /// </summary>
        public static DateTime GetCurrentDate (Page mPage)
        {
            if (mPage.Session[SI_CURRENTDATE] == null)
            {
                // Passes the current-user session key constant, not a User object.
                TimeZoneHelper timeZoneHelper = TimeZoneHelper.GetLoginUserTimeZoneHelper(SessionManagement.SI_CURRENTUSER);
                DateTime reminderTime = timeZoneHelper.GetUserLocalToday();
                SessionManagement.SetCurrentDate (mPage, reminderTime);
            }

            return (DateTime) mPage.Session[SI_CURRENTDATE];
        }

        /// <summary>
        /// Shows the filter when the record count reaches the threshold held in Session. A missing
        /// or non-numeric threshold falls back to 5. With the default, 5 records returns true and 4
        /// returns false.
        /// </summary>
        public static bool ShouldDisplayFilter( Page mPage, 
                                                int iTotalNumberOfRecords )
        {
            int iMaxLimit = 0;
            try
            {
                iMaxLimit = Int32.Parse ( mPage.Session[CONFIG_THRESHOLDRECORDSFORFILTER].ToString () );
            }
            catch (Exception)
            {
                iMaxLimit = 5;
            }
            return (iTotalNumberOfRecords >= iMaxLimit);
        }

        /// <summary>
        /// Applies two gates and throws the localized "not enabled" message if either fails. The
        /// first gate is the Enabled app setting: a missing setting counts as enabled, and only the
        /// text FALSE in any case disables, so a value such as "no" still leaves the portal on. The
        /// second gate is the database check.
        /// </summary>
        public static void CheckEnabled()
        {
            //fsd mobiliy enablement from settings
            string appSettingEnabled = "true";
            try
            {
                appSettingEnabled = ConfigurationSettings.AppSettings[@"Enabled"].ToString().ToUpper();
            }
            catch(Exception){}

            // The value is compared in upper case, so "false", "False" and "FALSE" all disable.
            bool enabled = !(0 == appSettingEnabled.ToUpper().CompareTo("FALSE"));

            //Database enablement
            try 
            {
                // GlobalAccess is constructed inside the pushed activation context, which is
                // popped right after construction and before the check call.
                IntPtr cookie = ValrariaSession.PushActivationContext();
                GlobalAccess globalAccess = new GlobalAccess();
                ValrariaSession.PopActivationContext(cookie);

                // Any exception from the constructor or from this check, except a config
                // connection exception, is treated as "disabled". Connection exceptions propagate
                // to the caller instead of showing the disabled message.
                globalAccess.CheckValrariaEnabled();
            }
            //Rethrow DB connection exceptions            
            catch(MxMaConfigConnectionException dbe){ throw dbe; }
            catch (Exception) 
            {
                enabled = false;
            }

            if (!enabled)
            {
                throw new Exception(Resources.Wireless.MSG_LOGIN_PORTAL_NOT_ENABLED);
            }
        }

        /// <summary>
        /// Returns the per-user ViewActionsAsLinks setting, cached in Session as the text "True" or
        /// "False". On the first call the entry is missing, so bool.Parse throws and the catch
        /// loads the value from the database and caches it. Exceptions raised inside the catch,
        /// such as a missing login or user, propagate.
        /// </summary>
        public static bool GetViewActionsAsLinksSetting(Page mPage)
        {
            bool fViewActionsOnLink = true;
            try
            {
                // by default, assume get view actions as links setting was on
                fViewActionsOnLink = bool.Parse(mPage.Session[@"ViewActionsAsLinksSetting"].ToString());
            }
            catch (Exception)
            {
                // Read to session from Datebase

                string sLoginString = LoginString(mPage);

                AddressBookMaster abMaster = ValrariaSession.AbMaster;

                ConfigSettingAccess configSettingAccess = abMaster.CreateConfigSettingAccess(sLoginString);

                bool bViewActionsAsLinks = true;

                // Looks for the row of this application, this user's id and the ViewActionsAsLinks
                // key.
                string sArgs = Search.AND(
                     Search.EQ("ApplicationCode", ApplicationName),
                     Search.EQ("TaskCode", CurrentUser(mPage).UserId.Value),
                     Search.EQ("KeyCode", "ViewActionsAsLinks")
                );

                ConfigSettingList allconfig = configSettingAccess.ReadList(sArgs);

                // Only the first matching row counts. "On" in any case gives true and any other
                // value gives false. With no row, the default true is kept.
                if (0 < allconfig.Count)
                {
                    // On | Off
                    bViewActionsAsLinks = (0 == String.Compare(allconfig[0].StringValue.Value, "On", true));
                }
                // Caching the result means later calls parse it from Session and skip the
                // database.
                mPage.Session["ViewActionsAsLinksSetting"] = bViewActionsAsLinks.ToString();
                fViewActionsOnLink = bViewActionsAsLinks;
            }
            return fViewActionsOnLink;
        }

        /// <summary>
        /// The object name picks the column setup type, the session constant becomes the cache key
        /// prefix, and the app setting supplies the configured default.
        /// </summary>
        public static string GetAbEntryColumnSetupKey( Page mPage )
        {
            return GetColumnSetupKey(mPage, "AbEntry", AB_COLUMNSETUP, @"AddressBookColumnSetup");
        }

        public static string GetCSCaseColumnSetupKey( Page mPage )
        {
            return GetColumnSetupKey(mPage, "CSCase", CSCASE_COLUMNSETUP, @"CSCaseColumnSetup"); 
        }

        public static string GetOpportunityColumnSetupKey( Page mPage )
        {
            return GetColumnSetupKey(mPage, "Opportunity", OPP_COLUMNSETUP, @"OpportunityColumnSetup");
        }

        /// <summary>
        /// Caches "YES" or "NO" in Session. On the first call, the logged-in user's DashboardRead
        /// right decides. Any failure gives false and is cached as "NO", so it is not retried while
        /// that entry stays.
        /// </summary>
        public static bool IsDashboardsSectionAvailable( Page mPage )
        {
            bool dashboardsAvailable = false;
            try
            {
                if (null != mPage.Session[@"dashboardsAvailable"])
                {
                    dashboardsAvailable = (0 == mPage.Session[@"dashboardsAvailable"].ToString().CompareTo("YES"));
                }
                else
                {
                    string sLoginString = LoginString(mPage);
                    AddressBookMaster abMaster = ValrariaSession.AbMaster;
                    UserAccess userAccess = abMaster.CreateUserAccess(sLoginString);
                    dashboardsAvailable = userAccess.GetLoggedInUser(sLoginString).Rights.DashboardRead.Value;
                }
            }
            catch (Exception) { dashboardsAvailable = false; }
            mPage.Session["dashboardsAvailable"] = (dashboardsAvailable ? "YES" : "NO");
            return dashboardsAvailable;
        }

        private static string GetColumnSetupKey( Page mPage, 
                                                 string sObjectName, 
                                                 string sSessionKey,
                                                 string sAppSettingsKey )
        {
            string columnsetupId = "";
            string sColSetupSessionValue = "";

            string sLoginString = LoginString(mPage);

            AddressBookMaster abMaster = ValrariaSession.AbMaster;

            sColSetupSessionValue = abMaster.GetCurrentAddressBookName();

            // Adding the address book name keeps the cached keys of different address books apart.
            sSessionKey = sSessionKey + "|" + sColSetupSessionValue;
            try
            {
                columnsetupId = GetApplicationString(mPage, sSessionKey);
            }
            catch
            {
                columnsetupId = "";
            }
            if (0 == columnsetupId.Length)
            {
                string defaultColumnSetupName = "";
                try
                {
                    defaultColumnSetupName = ConfigurationSettings
                                             .AppSettings[sAppSettingsKey]
                                             .ToUpper();
                }
                catch (Exception)
                {
                    defaultColumnSetupName = "";
                }

                // Splits the upper-cased setting at the first slash. For example, "admin/Default
                // View" becomes user "ADMIN" and name "DEFAULT VIEW". A setting with no slash, or
                // with the slash at index 0, gives empty parts, and the result stays empty.
                int iSlashIndex = defaultColumnSetupName.IndexOf(@"/");

                string defaultUserId = "";
                string strDefaultColumnSetupName = "";
                if (0 < iSlashIndex)
                {
                    defaultUserId = defaultColumnSetupName.Substring(0, iSlashIndex);
                    strDefaultColumnSetupName = defaultColumnSetupName.Substring(iSlashIndex + 1, defaultColumnSetupName.Length - iSlashIndex - 1);
                }
                else
                {
                    defaultUserId = "";
                    strDefaultColumnSetupName = "";
                    columnsetupId = "";
                }

                defaultUserId = defaultUserId.ToUpper();
                if ((0 < defaultUserId.Length) && (0 < strDefaultColumnSetupName.Length))
                {
                    ColumnSetupAccess columnSetupAccess = abMaster.CreateColumnSetupAccess(sLoginString);
                    ColumnSetupList columnSetups = new ColumnSetupList();
                    // Company, Individual and Contact read the same AbEntry setups. An object name
                    // outside the listed ones leaves the list empty, so the result is empty.
                    if ((0 == sObjectName.CompareTo("AbEntry"))
                     || (0 == sObjectName.CompareTo("Company"))
                     || (0 == sObjectName.CompareTo("Individual"))
                     || (0 == sObjectName.CompareTo(@"Contact")))
                    {
                        columnSetups = columnSetupAccess.ReadList(@"AND(EQ(ColumnSetupType,AbEntry),EQ(VisibilityCheck,false))");
                    }
                    else if (0 == sObjectName.CompareTo("Opportunity"))
                    {
                        columnSetups = columnSetupAccess.ReadList(@"AND(EQ(ColumnSetupType,Opportunity),EQ(VisibilityCheck,false))");
                    }
                    else if (0 == sObjectName.CompareTo("CSCase"))
                    {
                        columnSetups = columnSetupAccess.ReadList(@"AND(EQ(ColumnSetupType,CSCase),EQ(VisibilityCheck,false))");
                    }

                    string sPublicDefaultColumnSetupId = "";

                    UserAccess userAccess = abMaster.CreateUserAccess(sLoginString);
                    OptionAccess optionAccess = abMaster.CreateOptionAccess(sLoginString);

                    // Walks the setups in list order and stops at the first name match that is
                    // either public (empty owner) or owned by the configured user. If a public
                    // match comes first, the loop stops before reaching a user-owned match that
                    // appears later.
                    foreach (ColumnSetup columnSetup in columnSetups)
                    {
                        if ((0 == columnSetup.Name.Value.ToUpper().CompareTo(strDefaultColumnSetupName))
                         && (0 == columnSetup.Owner.Value.Length))
                        {
                            sPublicDefaultColumnSetupId = columnSetup.Key;
                            break;
                        }

                        // The owner key is turned into a user or group id before it is compared
                        // with the configured user id.
                        if ((0 == columnSetup.Name.Value.ToUpper().CompareTo(strDefaultColumnSetupName))
                         && (0 == OptionAccess.UserOrGroupKeyToId(columnSetup.Owner.Value).CompareTo(defaultUserId)))
                        {
                            columnsetupId = columnSetup.Key;
                            break;
                        }
                    }

                    // Falls back to the public match. If nothing matched at all, both values are
                    // empty and the method returns "".
                    if (0 == columnsetupId.Length)
                    {
                        columnsetupId = sPublicDefaultColumnSetupId;
                    }
                }
            }

            // Writes the result, empty or not, into the shared Application cache.
            if (null != mPage.Application)
            {
                mPage.Application[sSessionKey] = columnsetupId;
            }
            
            return columnsetupId;
        }        

        /// <summary>
        /// Returns a physical temp directory unique to the session, under the application root. For
        /// example, root "C:\site\" and session id "abc" give "C:\site\Temp\abc\". The directory is
        /// created on the first call in a session, and its relative path is remembered in Session
        /// so later calls skip creation.
        /// </summary>
        public static string GetTempFolder(HttpSessionState Session, Page page)
        {
            string curDir = page.Request.PhysicalApplicationPath;
            string tempDir = "";

            // Records the application root the first time it is seen in this session. The return
            // value is built from the current request's root, not from this stored value.
            if (Session[ApplicationPath] == null)
                Session[ApplicationPath] = curDir;

            // create the fake folder if not exist
            if (Session["TempFolder"] == null)
            {
                // create the corresponding sub directory for this mobile access session
                DirectoryInfo deskTopDir = new DirectoryInfo(curDir);
                // Using the session id in the path keeps each session's files apart from the
                // others.
                tempDir = "Temp\\" + Session.SessionID + "\\";
                deskTopDir.CreateSubdirectory(tempDir);
                Session["TempFolder"] = tempDir;		
            }
            else  // retrieve from session
                tempDir = Session["TempFolder"].ToString();

            return curDir + tempDir;
        }

        /// <summary>
        /// Returns the login-page replacement strings read from config/loginpagetranslation.xml.
        /// They are cached in Application for 30 seconds, together with the time they were loaded.
        /// The file is read outside the lock, so requests that miss the cache at the same time may
        /// each read it, and the last one to store its result replaces the others.
        /// </summary>
        internal static Dictionary<string, string> ReadLoginPageCustomStrings(HttpApplicationState Application, HttpRequest Request)
        {
            Dictionary<string, string> result = null;

            const string WIRELESS_Custom_Strings = "WIRELESS_Custom_Strings";
            const string WIRELESS_Custom_Strings_Time = "WIRELESS_Custom_Strings_Time";
            lock (Application)
            {
                if (Application[WIRELESS_Custom_Strings_Time] != null)
                {
                    DateTime customStringsTime = (DateTime) Application[WIRELESS_Custom_Strings_Time];

                    // The cache is fresh while the load time plus 30 seconds is still later than
                    // now. For a load at 10:00:00, a call at 10:00:29 uses the cache and a call at
                    // 10:00:31 reloads.
                    if (customStringsTime.AddSeconds(30) > DateTime.Now && Application[WIRELESS_Custom_Strings] != null)
                    {
                        result = (Dictionary<string, string>) Application[WIRELESS_Custom_Strings];
                    }
                }
            }

            if (result == null)
            {
                result = new Dictionary<string, string>();

                
                // A missing file, or one without a TranslatedString table, makes this block throw
                // to the caller, and nothing is cached.
                string xmlpath = Request.PhysicalApplicationPath + @"/config/loginpagetranslation.xml";           
                DataSet ds = new DataSet("TranslatedStrings");
                ds.ReadXml(xmlpath);
                DataTable dt = ds.Tables["TranslatedString"];
                foreach (DataRow dr in dt.Rows)
                {
                    string id = dr["ID"] as string;
                    string defaultString = dr["Default"] as string;
                    string replacement = dr["Replacement"] as string;

                    // Keeps a row only when it has an ID not seen before, so the first row with a
                    // given ID wins. The row must also have a replacement, or an ID starting with
                    // "Ex_".
                    if (!String.IsNullOrEmpty(id) && !result.ContainsKey(id)
                        && (!string.IsNullOrEmpty(replacement) || id.StartsWith("Ex_")))
                    {
                        // A non-empty replacement always wins. An "Ex_" row without one keeps its
                        // default text instead. For example, ID "Ex_Footer" with Default "X" and
                        // an empty Replacement maps to "X", while ID "Title" with an empty
                        // Replacement is dropped.
                        if (!string.IsNullOrEmpty(replacement))
                        {
                            result.Add(id, replacement);
                        }
                        else if (id.StartsWith("Ex_"))
                        {
                            result.Add(id, defaultString);
                        }                        
                    }
                }

                // The time and the dictionary are written under the same lock that the read takes,
                // so a reader sees both updates or neither.
                lock (Application)
                {
                    Application[WIRELESS_Custom_Strings_Time] = DateTime.Now;
                    Application[WIRELESS_Custom_Strings] = result;
                }
            }

            return result;
        }
        /// <summary>
        /// Accepts a redirect target only if every character is an ASCII letter or digit. Otherwise
        /// it returns "". For example, "Calendar2" is returned unchanged, while "Home.aspx" or
        /// "../x" give "" because of '.' and '/'. Null or empty input is returned as it is.
        /// </summary>
        public static string ValidateRedirect(string redirectFrom)
        {
            if (!string.IsNullOrEmpty(redirectFrom))
            {
                bool allowed = true;
                foreach (char i in redirectFrom)
                {
                    // The character ranges are plain ASCII, so accented letters and other
                    // non-ASCII characters are rejected too.
                    if (('a' > i || i > 'z') && ('A' > i || i > 'Z') && ('0' > i || i > '9'))
                    {
                        allowed = false;
                    }
                }
                if (!allowed)
                {
                    return "";
                }
            }
            return redirectFrom;
        }
    }
}
