/*
 * Shows seven checkboxes, each tied to a two-letter code, and keeps the selected codes as one
 * comma-separated string in a single config setting with key AB_LAST_CONTACT_DATE_UPDATE and empty
 * application and task codes. On first load Page_Load fills the captions, LoadSettings turns the
 * stored string (or a default) into checkbox states, and the Mode setter is then re-applied so the
 * boxes are enabled only in edit mode. SaveSettings goes the other way, rebuilding the string from
 * the boxes through GenerateSettingString and updating the stored row or inserting a new one. The
 * hidden field hdfCtrlMode carries the mode across postbacks.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;
using System.Collections.Generic;
using System.Data;

using Valraria.Data;

namespace RenvaZa.Content.Controls
{
    public class Pref_AbLastContact : System.Web.UI.UserControl
    {
        protected HiddenField hdfCtrlMode;
        protected Label lblAbLastContactInfo;
        protected CheckBox ckCompletedAppointment;
        protected HtmlGenericControl lblCompletedAppointment;
        protected CheckBox ckEmailSent;
        protected HtmlGenericControl lblEmailSent;
        protected CheckBox ckPhoneCall;
        protected HtmlGenericControl lblPhoneCall;
        protected CheckBox ckEmailSavedOutlook;
        protected HtmlGenericControl lblEmailSavedOutlook;
        protected CheckBox ckCampaignSent;
        protected HtmlGenericControl lblCampaignSent;
        protected CheckBox ckManualNote;
        protected HtmlGenericControl lblManualNote;
        protected CheckBox ckUpdateParent;
        protected HtmlGenericControl lblUpdateParent;

        protected AddressBookMaster AbMaster
        {
            get { return Valraria.Web.ValrariaSession.AbMaster; }
        }

        protected string LoginString
        {
            get
            {
                return Session["loginString"] as string;
            }
        }

        protected User CurrentUser
        {
            get
            {
                return (User)Session["loggedInUser"];
            }
        }

        protected StrResourceMgr StrResMgr
        {
            get { return (StrResourceMgr)Session["StringResourceManager"]; }
        }

        /// <summary>
        /// The getter parses the hidden field, so it must already hold a PageState name; an empty
        /// or unknown value makes Enum.Parse throw. The setter stores the name first, and the
        /// enable check below reads it back through the getter, so these two steps must stay in
        /// this order.
        /// </summary>
        public PageState Mode
        {
            get
            {
                return (PageState)Enum.Parse(typeof(PageState), hdfCtrlMode.Value);
            }
            set
            {
                hdfCtrlMode.Value = Enum.GetName(typeof(PageState), value);
                List<Control> ctrls = new List<Control>();

                foreach (Control ctrl in this.Controls)
                {
                    ctrls.Add(ctrl);
                }
                foreach (Control ctrl in ctrls)
                {
                    // Only direct children whose runtime type is exactly CheckBox are changed, and
                    // each is enabled only when the mode just stored is Edit; boxes inside other
                    // containers or of derived types are left as they are.
                    if (ctrl.GetType() == typeof(CheckBox))
                    {
                        ((CheckBox)ctrl).Enabled = Mode == PageState.Edit;
                    }
                }
            }
        }

        /// <summary>
        /// Used when no setting row exists yet: completed appointment, email sent, phone call and
        /// email saved from Outlook start checked, and the other three start unchecked.
        /// </summary>
        private string GetDefaultUpdateSetting()
        {
            return "AC,EM,PH,EO";
        }

        public void LoadSettings()
        {
            ConfigSettingAccess CSetAccess = AbMaster.CreateConfigSettingAccess(LoginString);
            string sUpdateSetting = GetDefaultUpdateSetting();
            // The filter matches the same key with empty application and task codes that
            // SaveSettings writes, and only the first match is used.
            ConfigSettingList Settings = CSetAccess.ReadList("AND(EQ(KeyCode,\"AB_LAST_CONTACT_DATE_UPDATE\"),EQ(ApplicationCode,\"\"),EQ(TaskCode,\"\"))");
            if (Settings.Count > 0)
            {
                // A stored row replaces the default entirely, so a saved empty string leaves every
                // box unchecked instead of falling back to the default.
                sUpdateSetting = Settings[0].StringValue.Value;
            }
            // Each box is set by a substring test on the whole string; a stored "EM,PA" checks
            // email sent and update parent and clears the other five.
            ckCompletedAppointment.Checked = sUpdateSetting.Contains("AC");
            ckEmailSent.Checked = sUpdateSetting.Contains("EM");
            ckPhoneCall.Checked = sUpdateSetting.Contains("PH");
            ckEmailSavedOutlook.Checked = sUpdateSetting.Contains("EO");
            ckCampaignSent.Checked = sUpdateSetting.Contains("EC");
            ckManualNote.Checked = sUpdateSetting.Contains("NC");
            ckUpdateParent.Checked = sUpdateSetting.Contains("PA");
        }

        /// <summary>
        /// Appends a code and a comma for each checked box in this fixed order, then trims the last
        /// comma: with only completed appointment and update parent checked it yields "AC,PA", and
        /// with none checked an empty string.
        /// </summary>
        private string GenerateSettingString()
        {
            StringBuilder sbSetting = new StringBuilder();
            if (ckCompletedAppointment.Checked)
            {
                sbSetting.Append("AC,");
            }
            if (ckEmailSent.Checked)
            {
                sbSetting.Append("EM,");
            }
            if (ckPhoneCall.Checked)
            {
                sbSetting.Append("PH,");
            }
            if (ckEmailSavedOutlook.Checked)
            {
                sbSetting.Append("EO,");
            }
            if (ckCampaignSent.Checked)
            {
                sbSetting.Append("EC,");
            }
            if (ckManualNote.Checked)
            {
                sbSetting.Append("NC,");
            }
            if (ckUpdateParent.Checked)
            {
                sbSetting.Append("PA,");
            }
            return sbSetting.ToString().TrimEnd(',');
        }

        /// <summary>
        /// Reads with the same filter as LoadSettings, sets the string value, and calls Update on
        /// the first existing row or Insert on a new one. It returns true whenever it returns,
        /// because errors from the data access calls are not caught here.
        /// </summary>
        public bool SaveSettings()
        {
            ConfigSettingAccess CSetAccess = AbMaster.CreateConfigSettingAccess(LoginString);
            ConfigSettingList Settings = CSetAccess.ReadList("AND(EQ(KeyCode,\"AB_LAST_CONTACT_DATE_UPDATE\"),EQ(ApplicationCode,\"\"),EQ(TaskCode,\"\"))");
            ConfigSetting Setting = null;
            bool bExistingSetting = Settings.Count > 0;

            if (bExistingSetting)
            {
                Setting = Settings[0];
            }
            else
            {
                // A new row gets the same key and the same empty application and task codes that
                // the read filter looks for.
                Setting = new ConfigSetting();
                Setting.ApplicationCode.Value = "";
                Setting.TaskCode.Value = "";
                Setting.KeyCode.Value = "AB_LAST_CONTACT_DATE_UPDATE";
            }
            Setting.StringValue.Value = GenerateSettingString();
            if (bExistingSetting)
            {
                CSetAccess.Update(Setting);
            }
            else
            {
                CSetAccess.Insert(Setting);
            }
            return true;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (StrResMgr == null) return;    //get out because we haven't logged in yet

            // Captions and settings are filled only on the first request.
            if (!IsPostBack)
            {
                lblAbLastContactInfo.Text = HttpUtility.HtmlDecode(StrResMgr.GetString(-1, "FLD_PREF_AB_LAST_CONTACT_INFO", true));

                // Each checkbox's own text is cleared and its caption goes into a separate element
                // whose for attribute holds the checkbox's client ID, so clicking the caption
                // toggles the box; the resource text is HTML-decoded before being set as
                // InnerText.
                ckCompletedAppointment.Text = "";
                lblCompletedAppointment.InnerText = HttpUtility.HtmlDecode(StrResMgr.GetString(-1, "FLD_PREF_AB_LAST_CONTACT_COMPLETED_APPT", true));
                lblCompletedAppointment.Attributes["for"] = ckCompletedAppointment.ClientID;

                ckEmailSent.Text = "";
                lblEmailSent.InnerText = HttpUtility.HtmlDecode(StrResMgr.GetString(-1, "FLD_PREF_AB_LAST_CONTACT_EMAIL_SENT", true));
                lblEmailSent.Attributes["for"] = ckEmailSent.ClientID;

                ckPhoneCall.Text = "";
                lblPhoneCall.InnerText = HttpUtility.HtmlDecode(StrResMgr.GetString(-1, "FLD_PREF_AB_LAST_CONTACT_PHONE_CALL", true));
                lblPhoneCall.Attributes["for"] = ckPhoneCall.ClientID;

                ckEmailSavedOutlook.Text = "";
                lblEmailSavedOutlook.InnerText = HttpUtility.HtmlDecode(StrResMgr.GetString(-1, "FLD_PREF_AB_LAST_CONTACT_EMAIL_SAVED_OUTLOOK", true));
                lblEmailSavedOutlook.Attributes["for"] = ckEmailSavedOutlook.ClientID;

                ckCampaignSent.Text = "";
                lblCampaignSent.InnerText = HttpUtility.HtmlDecode(StrResMgr.GetString(-1, "FLD_PREF_AB_LAST_CONTACT_CAMPAIGN_SENT", true));
                lblCampaignSent.Attributes["for"] = ckCampaignSent.ClientID;

                ckManualNote.Text = "";
                lblManualNote.InnerText = HttpUtility.HtmlDecode(StrResMgr.GetString(-1, "FLD_PREF_AB_LAST_CONTACT_MANUAL_NOTE", true));
                lblManualNote.Attributes["for"] = ckManualNote.ClientID;

                ckUpdateParent.Text = "";
                lblUpdateParent.InnerText = HttpUtility.HtmlDecode(StrResMgr.GetString(-1, "FLD_PREF_AB_LAST_CONTACT_UPDATE_PARENT", true));
                lblUpdateParent.Attributes["for"] = ckUpdateParent.ClientID;

                LoadSettings();
                // Assigning the mode to itself reruns the setter, which enables the checkboxes
                // only for Edit, after LoadSettings has set their values.
                Mode = Mode;
            }
        }
    }
}
