/*
 * Lets the user choose calendar users, one location and several resources, then opens the
 * free-time view for that choice. Page_Load restores earlier choices from session keys
 * (AvailableSelectUsers, FreeTimeSelect*, PreviousPageSelect*) and builds userList, locationList
 * and resourceList, where each row holds a display name, a key and "1" or "0" for selected. On
 * postback, the posted hidden fields are saved back to the session first, so the choices survive
 * the round trip. btnOk_OnClick passes users through the session and location and resources
 * through the TFreeTime.aspx query string; btnCancel_OnClick clears every picker key and goes
 * back.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using RenvaZa;
using Valraria.Data;
using Valraria.Web;
using Valraria.Wireless;
using Valraria.Wireless.Comparers;

namespace Valraria.Wireless.Content.Calendar
{
    public class TUserLocResPicker : MaxWirelessPage
    {
        #region copied from TCalendarSearch

        StrResourceMgr m_StrMgr;
        protected string interfaceStringTitle = "", interfaceStringUsers = "",
            interfaceStringLocations = "", interfaceStringResource = "",
            interfaceStringOk = "";

        /// <summary>
        /// Each list holds ArrayList rows of [display name, key, "1" or "0"], with "1" meaning the
        /// entry is pre-selected on the page.
        /// </summary>
        protected ArrayList userList = new ArrayList();
        protected ArrayList locationList = new ArrayList();
        protected ArrayList resourceList = new ArrayList();
        /// <summary>
        /// Keys are stored pipe-separated, for example "K1|K2|", and split with RemoveEmptyEntries,
        /// so a trailing pipe produces no empty key.
        /// </summary>
        protected string strSelectedUserKeys = "";
        protected string strSelectedLocationKey = "";
        protected string strSelectedResourceKeys = "";
        /// <summary>
        /// Turned off in Page_Load when the current user lacks the AddModifyMultiUserAppointments
        /// right; btnOk_OnClick then falls back to the current user's key instead of reporting an
        /// error.
        /// </summary>
        protected bool allowMutipleUsers = true;
        #endregion

        #region from TFreeTime.aspx.cs
        AppointmentAccess apptAccess;

        /// <summary>
        /// The user whose appointments are being viewed
        /// </summary>
        protected Valraria.Data.User CurrentCalendarUser;
        #endregion

        /// <summary>
        /// Set on every load from the presence of the fromCalendar query parameter. Page_Load runs
        /// before click handlers, so btnCancel_OnClick sees the value for the current request.
        /// </summary>
        bool isFromCalendar;

        protected Literal erMsg;
        protected HtmlForm UserLocResform;
        protected HtmlInputHidden textSelectedLocation;
        protected HtmlInputHidden textSelectedUsers;
        protected HtmlInputHidden textSelectedResources;

        #region copied from TCalendarSearch

        private void SetInterfaceStrings()
        {
            m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];
            interfaceStringTitle = m_StrMgr.GetString(-1, "GEN_TXT_USERS", true);
            interfaceStringUsers = m_StrMgr.GetString(-1, "GEN_TXT_USERS", true);
            interfaceStringLocations = m_StrMgr.GetString(-1, "GEN_TXT_LOCATIONS", true);
            // TrimEnd strips every trailing colon and space, so "Resources: " becomes "Resources".
            interfaceStringResource = m_StrMgr.GetString(-1, "GEN_CAL_RESOURCES", true).TrimEnd(": ".ToCharArray());
            interfaceStringOk = m_StrMgr.GetString(-1, "GEN_TXT_NEXT", true);

            // Replaces the title read just above with a combined heading: users, a comma,
            // locations, a line break, then resources.
            interfaceStringTitle = interfaceStringUsers + ", " + interfaceStringLocations + "<br>" + interfaceStringResource;
            DataBind();
        }
        #endregion

        protected void Page_Load(object sender, System.EventArgs e)
        {
            Valraria.Wireless.SessionManagement.CheckAccess(this);
            SetInterfaceStrings();

            BackLinkManagement.setBackLinkUrl(this, "blCalApptFreeTimePage");
            BackLinkManagement.ClearSubst(this);    
            BackLinkManagement.SetSubst(this);

            apptAccess = AbMaster.CreateAppointmentAccess(LoginString);

            // The user selection is read into strSelectedUserKeys here and removed from the
            // session further down, so it lasts for one request unless btnOk_OnClick stores it
            // again.
            if (Session["AvailableSelectUsers"] != null)
            {
                strSelectedUserKeys = (string)Session["AvailableSelectUsers"];
            }

            CurrentCalendarUser = SessionManagement.CurrentCalendarUser(this);

            //save current settings before a postback occur
            if (IsPostBack)
            {

                // A location is saved only when it is non-empty and not "0", and resources only
                // when they are non-blank, so an empty posted value keeps the earlier stored
                // choice instead of clearing it.
                if (textSelectedLocation != null && textSelectedLocation.Value.Length > 0 &&
                    textSelectedLocation.Value != "0")
                {
                    Session["FreeTimeSelectLocation"] = textSelectedLocation.Value;
                }


                if (textSelectedResources.Value.Trim().Length > 0)
                {
                    Session["FreeTimeSelectResources"] = textSelectedResources.Value;
                }


            }

            // A stored FreeTime location does not pass through as-is: when it splits into more
            // than one pipe-separated entry (for example "K1|K2") the key becomes "0"; otherwise
            // (for example "K1|") it becomes "", which pre-selects the unspecified-location row.
            if (Session["FreeTimeSelectLocation"] != null)
            {
                strSelectedLocationKey = (string)Session["FreeTimeSelectLocation"];
                if (strSelectedLocationKey.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries).Length > 1)
                {
                    strSelectedLocationKey = "0";
                }
                else
                {
                    strSelectedLocationKey = "";
                }
            }
            else if (Session["PreviousPageSelectLocation"] != null)
            {
                // Used only when no FreeTime location is stored; trailing pipes and spaces are
                // trimmed, so "K7| " becomes "K7" and can match a location key exactly.
                strSelectedLocationKey = (string)Session["PreviousPageSelectLocation"];
                strSelectedLocationKey = strSelectedLocationKey.TrimEnd("| ".ToCharArray());
            }

            if (Session["FreeTimeSelectResources"] != null)
            {
                strSelectedResourceKeys = (string)Session["FreeTimeSelectResources"];
            }
            else if (Session["PreviousPageSelectResources"] != null)
            {
                strSelectedResourceKeys = (string)Session["PreviousPageSelectResources"];
            }

            if (Request.QueryString["fromCalendar"] != null)
            {
                isFromCalendar = true;
            }
            // Runs after the stored user keys have already been copied into strSelectedUserKeys
            // above.
            Session.Remove("AvailableSelectUsers");
            retriveUserLocResList();

            if (!CurrentUser.Calendar.AddModifyMultiUserAppointments.Value)
            {
                allowMutipleUsers = false;
            }
        }


        private void retriveUserLocResList()
        {
            string[] userKeys = null;
            // Pre-selection is worked out only on the first load; on postback userKeys stays null,
            // so every user row is marked "0".
            if (!IsPostBack && strSelectedUserKeys.Trim().Length > 0)
            {
                userKeys = strSelectedUserKeys.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            }
            else if (!IsPostBack)
            {
                // With no stored selection, the first load pre-selects the user whose calendar is
                // being viewed, and that user's key becomes the initial selection string.
                userKeys = new string[1];
                userKeys[0] = CurrentCalendarUser.Key;
                strSelectedUserKeys = CurrentCalendarUser.Key;
            }

            OptionAccess OptionList = AbMaster.CreateOptionAccess(LoginString);
            ArrayList users = OptionList.GetSortedUsersFiltered();

            UserAccess userAccess = AbMaster.CreateUserAccess(LoginString);


            foreach (OptionListUser user in users)
            {
                // Only users allowed to log in are listed, and the EMAILUSER and WEBUSER ids are
                // always left out.
                if ((user.bAllowValrariaOrPortalLogin) &&
                    (user.sUserId != "EMAILUSER") &&
                    (user.sUserId != "WEBUSER"))
                {
                    ArrayList item = new ArrayList();
                    string userName = MaxData.GetUserDisplayNameByID(null, userAccess, user.sUserId);
                    item.Add(userName);
                    item.Add(user.sUserKey);
                    if (userKeys != null && userKeys.Length > 0 && MaxData.isContains(userKeys, user.sUserKey))
                    {
                        item.Add("1");
                    }
                    else
                    {
                        item.Add("0");
                    }

                    userList.Add(item);
                }
            }


            AppMemberList alist = new AppMemberList();
            alist = apptAccess.GetAllLocations();
            ArrayList locations = new ArrayList(alist);
            locations.Sort(new LocationComparer());


            // The first location row is the unspecified choice, with an empty key and a localized
            // label in angle brackets; it is selected only when no location key is set.
            ArrayList locItem = new ArrayList();
            locItem.Add("<" + m_StrMgr.GetString(-1, "GEN_NOTE_CATEGORY_NO_SPECIFY", true) + ">");
            locItem.Add("");
            if (strSelectedLocationKey.Length == 0)
            {
                locItem.Add("1");
            }
            else
            {
                locItem.Add("0");
            }
            locationList.Add(locItem);
            foreach (AppMember loc in locations)
            {
                ArrayList item = new ArrayList();
                item.Add(loc.DisplayName);
                item.Add(loc.Key);
                // Location selection is an exact string match against a single key, so at most one
                // location row is marked "1".
                if (strSelectedLocationKey.Length > 0 && strSelectedLocationKey == loc.Key)
                {
                    item.Add("1");
                }
                else
                {
                    item.Add("0");
                }
                locationList.Add(item);
            }



            // Unlike users, resource pre-selection is also worked out on postback, from the
            // session or from the previous-page value.
            string[] resKeys = null;
            if (strSelectedResourceKeys.Trim().Length > 0)
            {
                resKeys = strSelectedResourceKeys.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            }


            AppMemberList rlist = new AppMemberList();
            rlist = apptAccess.GetAllResources();
            ArrayList resources = new ArrayList(rlist);
            resources.Sort(new ResourceComparer());

            foreach (AppMember res in resources)
            {
                ArrayList item = new ArrayList();
                item.Add(res.DisplayName);
                item.Add(res.Key);
                if (resKeys != null && resKeys.Length > 0 && MaxData.isContains(resKeys, res.Key))
                {
                    item.Add("1");
                }
                else
                {
                    item.Add("0");
                }

                resourceList.Add(item);
            }
        }

        protected void btnCancel_OnClick(object sender, System.EventArgs e)
        {
            string backurl = "";
            // From the calendar, the saved calendar search string, if any, is added as the query
            // so the calendar opens with its earlier search; otherwise the back link URL is used.
            if (isFromCalendar)
            {
                backurl = strAppPath + "/Content/Calendar/TDefault.aspx";
                string calendarSearchStr = (string) Session[TDefault.CalendarSearchStr];
                if (calendarSearchStr != null && calendarSearchStr.Length > 0)
                {
                    backurl = backurl + "?" + calendarSearchStr;
                }
                
            }
            else
            {
                
                backurl = BackLinkManagement.BackUrl;
            }
            // Removes all six picker session keys, so the next time the picker opens it starts
            // from defaults.
            Session.Remove("AvailableSelectUsers");
            Session.Remove("FreeTimeSelectUsers");
            Session.Remove("FreeTimeSelectLocation");
            Session.Remove("FreeTimeSelectResources");
            Session.Remove("PreviousPageSelectLocation");
            Session.Remove("PreviousPageSelectResources");
            Redirection.MobileRedirect(this, backurl);
        }

        protected void btnOk_OnClick(object sender, System.EventArgs e)
        {
            // Trailing pipes and spaces are trimmed from each hidden field, so "U1|U2|" becomes
            // "U1|U2".
            strSelectedUserKeys = textSelectedUsers.Value.TrimEnd("| ".ToCharArray());
            strSelectedLocationKey = textSelectedLocation.Value.TrimEnd("| ".ToCharArray());
            strSelectedResourceKeys = textSelectedResources.Value.TrimEnd("| ".ToCharArray());

            string queryStr = strAppPath + "/Content/Calendar/TFreeTime.aspx?viewAvailabeFromCalendar=true";
            

            // In multi-user mode an empty selection shows a red localized error and returns before
            // the redirect, and the session keys are left in place.
            if (allowMutipleUsers)
            {
                if (strSelectedUserKeys.Trim().Length > 0)
                {
                    Session["AvailableSelectUsers"] = strSelectedUserKeys;
                }
                else
                {
                    erMsg.Text = "<b style='color:red'>*" + m_StrMgr.GetString(-1, "MSG_AT_LEAST_ONE_USER", true) + "</b>";
                    erMsg.Visible = true;
                    return;
                }

            }
            else
            {
                if (strSelectedUserKeys.Trim().Length > 0)
                {
                    Session["AvailableSelectUsers"] = strSelectedUserKeys;
                }
                else
                {
                    // In single-user mode an empty selection falls back to the logged-in user's
                    // key, not the calendar user's key.
                    Session["AvailableSelectUsers"] = CurrentUser.Key;
                }
            }
            

            // The location is appended to the query as it was posted, while the resource keys
            // appended below are the trimmed string.
            if (textSelectedLocation != null && textSelectedLocation.Value.Length > 0 &&
                textSelectedLocation.Value != "0")
            {
                //user select location
                queryStr = queryStr + "&selectLocation=" + textSelectedLocation.Value;
            }


            if (strSelectedResourceKeys.Trim().Length > 0)
            {
                queryStr = queryStr + "&selectResources=" + strSelectedResourceKeys;
            }

            // AvailableSelectUsers is deliberately left out of these removals, because it carries
            // the chosen users to TFreeTime.aspx.
            Session.Remove("FreeTimeSelectUsers");
            Session.Remove("FreeTimeSelectLocation");
            Session.Remove("FreeTimeSelectResources");
            Session.Remove("PreviousPageSelectLocation");
            Session.Remove("PreviousPageSelectResources");
            
            Redirection.MobileRedirect(this, queryStr);

        }

        #region Web Form Designer generated code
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
