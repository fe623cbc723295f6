/*
 * Lets the signed-in user view and change their RSVP response on one appointment. Page_Load runs
 * on every request: it loads strings, reads the escaped "parentkey" and "apptKey" query values,
 * and fetches the appointment again each time. On the first request it checks the radio button
 * that matches the stored Rsvp code, or redirects to the details page if the appointment can't be
 * read. btnOk_OnClick maps the checked radio back to a code, saves it through
 * AppointmentAccess.Update and then redirects to the same details URL. The file also holds a
 * trimmed, case-insensitive string comparer and an attendee record whose equality depends only on
 * Key.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using RenvaZa;
using Valraria.Data;

namespace Valraria.Wireless.Content.Calendar
{
    public class TEditAppResponse : MaxWirelessPage
    {
        private StrResourceMgr m_StrMgr;
        private AddressBookMaster abMaster;

        private Appointment currentAppt = null;//local instance of selected appoinment
        Encodable CurrentKey;         //Escaped reference to selected appointment
        Encodable appParentKey;         //Escaped reference to appointment collection
        /// <summary>
        /// Set only when the "fromCalendar" query value equals "true" in any letter case; it is
        /// passed into every details URL built here.
        /// </summary>
        bool isFromCalendar = false;

        protected System.Web.UI.HtmlControls.HtmlForm formAppResponse;
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton radiochoice_empty;
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton radiochoice_accept;
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton radiochoice_decline;
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton radiochoice_tentative;
        protected string strTitle = "";
        protected string strName = "";
        protected string interfaceStringOk = "";
        protected string interfaceStringCancel = "";
        protected string interfaceStringAccepted = "";
        protected string interfaceStringDeclined = "";
        protected string interfaceStringTentative = "";


        /// <summary>
        /// Runs before button click handlers in the page life cycle, so btnOk_OnClick sees the
        /// currentAppt fetched here on the same postback.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            abMaster = (AddressBookMaster)SessionManagement.CheckAccess(this);
            m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];

            interfaceStringOk = m_StrMgr.GetString(-1, "GEN_TXT_SAVE", true);
            interfaceStringCancel = m_StrMgr.GetString(-1, "GEN_TXT_CANCEL", true);
            this.strTitle = m_StrMgr.GetString(-1, "GEN_TXT_EDIT_FIELD", true);
            this.strName = m_StrMgr.GetString(-1, "GEN_FIELD_NAME", true) + ": " + m_StrMgr.GetString(-1, "APP_FIELD_RESPONSE", true);
            interfaceStringAccepted = m_StrMgr.GetString(-1, "APP_RESPONSE_ACCEPTED", true);
            interfaceStringDeclined = m_StrMgr.GetString(-1, "APP_RESPONSE_DECLINED", true);
            interfaceStringTentative = m_StrMgr.GetString(-1, "APP_RESPONSE_TENTATIVE", true);

            BackLinkManagement.SetSubst(this);
            BackLinkManagement.ClearSubst(this);
            // This value is always replaced at the end of Page_Load by the details URL.
            stringBackUrl = BackLinkManagement.BackUrl;

            #region Parameter parsing
            if (Request.QueryString["fromCalendar"] != null && Request.QueryString["fromCalendar"].ToLower() == "true")
            {
                isFromCalendar = true;
            }


            if (Request.QueryString["parentkey"] != null)
            {
                appParentKey = new Encodable(this, "parentkey");
            }

            if (Request.QueryString["apptKey"] != null)
            {
                CurrentKey = new Encodable(this, "apptKey");
                // Null here means the key was empty or the lookup failed for any reason, since
                // GetAppointmentByKey swallows exceptions.
                currentAppt = GetAppointmentByKey(CurrentKey.Value);

                // Radios are seeded only on the first request, so on a postback the user's posted
                // choice is not overwritten before btnOk_OnClick reads it.
                if (!IsPostBack)
                {
                    if (currentAppt != null)
                    {

                        // Codes are 0 none, 1 accepted, 2 declined, 3 tentative; any other value
                        // leaves every radio unchecked.
                        int rsvpStatus = currentAppt.Rsvp.Value;

                        if (rsvpStatus == 0)
                        {
                            this.radiochoice_empty.Checked = true;
                        }
                        else if (rsvpStatus == 1)
                        {
                            this.radiochoice_accept.Checked = true;
                        }
                        else if (rsvpStatus == 2)
                        {
                            this.radiochoice_decline.Checked = true;
                        }
                        else if (rsvpStatus == 3)
                        {
                            this.radiochoice_tentative.Checked = true;
                        }
                    }
                    else
                    {
                        //if return undefined, then redirect
                        Redirection.MobileRedirect(this, UrlManagement.AppointmentDetailsUrl(CurrentKey, appParentKey, isFromCalendar));
                    }
                }
            }
            #endregion

            // If a query key was absent, the matching Encodable is still null and is passed to the
            // URL builder as null.
            stringBackUrl = strAppPath + UrlManagement.AppointmentDetailsUrl(CurrentKey, appParentKey, isFromCalendar);
        }


        /// <summary>
        /// An empty key returns null without a lookup. Any exception from GetAppointment, including
        /// its own "not found" exception, also ends in null.
        /// </summary>
        private Appointment GetAppointmentByKey(string inpKey)
        {
            Appointment retAppt = null;
            if (inpKey.CompareTo("") == 0)
            {
                return null;
            }

            try
            {
                retAppt = GetAppointment(inpKey, CurrentUser.UserId.Value);
                return retAppt;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// The key is translated for the user only when both the user id and the key are non-empty.
        /// Otherwise the raw key is used, and only the first appointment in the list read for it is
        /// returned.
        /// </summary>
        private Appointment GetAppointment(string inpKey, string userID)
        {
            string oldKey = inpKey;
            AppointmentAccess appAccess = abMaster.CreateAppointmentAccess(LoginString);
            if (userID != "" && inpKey != "")
                oldKey = appAccess.TranslateKeyForUser(inpKey, userID);

            if (oldKey != "")
            {
                AppointmentList list = appAccess.ReadListSpecial(oldKey, "", "", "", "", false, 0);
                if (list.Count > 0)
                {
                    return list[0];
                }
            }
            // Thrown when the key is empty or the list is empty; the message text is followed by
            // the key and a closing quote.
            throw new Exception(m_StrMgr.GetString(-1, "MSG_CANNOT_GET_APPT_QUOTA", true) + oldKey + "'");
        }

        /// <summary>
        /// Without an appointment the handler saves nothing and stays on the page. If no radio is
        /// checked, Rsvp keeps its old value but is still written back.
        /// </summary>
        protected void btnOk_OnClick(Object sender, EventArgs e)
        {
            if (currentAppt == null)
            {
                return;
            }

            if (this.radiochoice_empty.Checked)
            {
                currentAppt.Rsvp.Value = 0;
            }
            else if (this.radiochoice_accept.Checked)
            {
                currentAppt.Rsvp.Value = 1;
            }
            else if (this.radiochoice_decline.Checked)
            {
                currentAppt.Rsvp.Value = 2;
            }
            else if (this.radiochoice_tentative.Checked)
            {
                currentAppt.Rsvp.Value = 3;
            }

            if (currentAppt != null)
            {
                AppointmentAccess appAccess = abMaster.CreateAppointmentAccess(LoginString);
                appAccess.Update(currentAppt, true, false);
                Redirection.MobileRedirect(this, UrlManagement.AppointmentDetailsUrl(CurrentKey, appParentKey, isFromCalendar));
            }
        }
    }

    /// <summary>
    /// Orders strings while ignoring leading and trailing spaces and letter case, so " bob" and
    /// "Bob " compare as 0. Any argument that isn't a string fails the cast.
    /// </summary>
    class ABListComparer : IComparer
    {
        public int Compare(Object x, Object y)
        {
            string c = (string)x;
            string d = (string)y;
            int r = string.Compare(c.Trim(), d.Trim(), true);
            return r;

        }
    }

    public class AttendeeItem
    {
        public string Key;
        public string Name;
        public bool IsAB;
        public bool CanDelete;
        public string ImgPath;

        public AttendeeItem(string key, string name, bool isAB, bool canDelete, string imgPath)
        {
            this.Key = key;
            this.Name = name;
            this.IsAB = isAB;
            this.CanDelete = canDelete;
            this.ImgPath = imgPath;
        }

        /// <summary>
        /// Two attendees are equal when their Key values match, whatever their other fields.
        /// Collection lookups such as ArrayList.Contains depend on this. Passing an object of
        /// another type fails the cast.
        /// </summary>
        public override bool Equals(Object obj)
        {
            return Key == ((AttendeeItem)obj).Key;
        }
    }
}
