/*
 * Edits the mailbox settings used for campaign monitoring: server, port and SSL flag, plus a user
 * name and password for a "from" account and a "reply-to" account. Each value is a separate config
 * setting, read with GetConfigSetting and written with SetConfigSetting or RemoveConfigSetting,
 * with the account group constant as third argument and the field constant as fourth. Page_Load
 * only fills captions and validator messages; the owner calls LoadSettings to fill the fields,
 * SetPageMode to switch between viewing and editing, and SaveSettings to write them back. Errors
 * while saving are shown through the cmvError validator rather than thrown.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;
using System.Data;

using Valraria.Data;
using Valraria.Web;


namespace RenvaZa.Content.Controls
{
    public class Pref_CampMonitoringSettings : System.Web.UI.UserControl
    {
        /// <summary>
        /// The two account groups; server, port and SSL are kept under the from group and copied to
        /// the reply-to group only when the check at the end of SaveSettings passes.
        /// </summary>
        private const string AUTO_EMAIL_MONITOR_FROM = "AUTO_EMAIL_MONITOR_FROM";
        private const string AUTO_EMAIL_MONITOR_REPLYTO = "AUTO_EMAIL_MONITOR_REPLYTO";

        /// <summary>
        /// Field keys combined with either group; port and SSL are stored as integers, the other
        /// fields as strings.
        /// </summary>
        private const string MONITOR_SERVER = "MONITOR_SERVER";
        private const string MONITOR_USER = "MONITOR_USER";
        private const string MONITOR_PASSWORD = "MONITOR_PASSWORD";
        private const string MONITOR_PORT = "MONITOR_PORT";
        private const string MONITOR_USESSL = "MONITOR_USESSL";

        protected Label lblServerSettingsTitle;
        protected Label lblMonitorServer;
        protected TextBox MonitorServer;
        protected Label lblMonitorPort;
        protected TextBox MonitorPort;
        protected RangeValidator rvMonitorPortValidator;
        protected RequiredFieldValidator rfvMonitorPortValidator;
        protected CheckBox UseSSL;
        protected Label lblAccountFromTitle;
        protected Label lblAccountFrom;
        protected TextBox AccountFrom;
        protected Label lblAccountFromPassword;
        protected TextBox AccountFromPassword;
        protected Label lblAccountFromPasswordConfirm;
        protected TextBox AccountFromPasswordConfirm;
        protected CompareValidator cpvAccountFromPasswordConfirm;
        protected Label lblAccountReplyToTitle;
        protected Label lblAccountReplyTo;
        protected TextBox AccountReplyTo;
        protected Label lblAccountReplyToPassword;
        protected TextBox AccountReplyToPassword;
        protected Label lblAccountReplyToPasswordConfirm;
        protected TextBox AccountReplyToPasswordConfirm;
        protected CompareValidator cpvAccountReplyToPasswordConfirm;
        protected ValidationSummary ValidationSummary1;
        protected CustomValidator cmvError;

        protected StrResourceMgr StrResMgr
        {
            get { return (StrResourceMgr)Session["StringResourceManager"]; }
        }

        /// <summary>
        /// The key includes ClientID, so several instances of this control on one page keep
        /// separate modes.
        /// </summary>
        private string ViewStateKey_ViewMode
        {
            get { return string.Format("{0}_ViewMode", ClientID); }
        }

        /// <summary>
        /// Reads as true, meaning view mode, while nothing has been stored yet; only SetPageMode
        /// sets it.
        /// </summary>
        public bool ViewMode
        {
            get
            {
                if (this.ViewState[ViewStateKey_ViewMode] == null)
                {
                    return true;
                }
                return Convert.ToBoolean(this.ViewState[ViewStateKey_ViewMode]);
            }
            private set
            {
                this.ViewState[ViewStateKey_ViewMode] = value;
            }
        }

        protected AddressBookMaster AbMaster
        {
            get { return ValrariaSession.AbMaster; }
        }

        protected string LoginString
        {
            get
            {
                return Session["loginString"] as string;
            }
        }

        /// <summary>
        /// Stores the mode in view state so it outlives postbacks, then sets the Enabled flags of
        /// inputs and validators from it; the server, port, SSL and reply-to fields are enabled
        /// exactly when viewMode is false.
        /// </summary>
        public void SetPageMode(bool viewMode)
        {
            ViewMode = viewMode;
            MonitorServer.Enabled = MonitorPort.Enabled = UseSSL.Enabled = !viewMode;
            AccountFrom.Enabled = AccountFromPassword.Enabled = AccountFromPasswordConfirm.Enabled =
                cpvAccountFromPasswordConfirm.Enabled = rvMonitorPortValidator.Enabled = (rfvMonitorPortValidator.Enabled != viewMode);
            AccountReplyTo.Enabled = AccountReplyToPassword.Enabled = AccountReplyToPasswordConfirm.Enabled =
                cpvAccountReplyToPasswordConfirm.Enabled = !viewMode;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (StrResMgr == null) return;    //get out because we haven't logged in yet

            // Captions and validator messages are set only on the first request.
            if (!IsPostBack)
            {
                lblServerSettingsTitle.Text = StrResMgr.GetString(-1, "FLD_PREF_CAMP_MONITORING_SERVER_SETTINGS", true);
                lblMonitorServer.Text = StrResMgr.GetString(-1, "FLD_PREF_CAMP_MONITORING_SERVER", true);
                lblMonitorPort.Text = StrResMgr.GetString(-1, "FLD_PREF_CAMP_MONITORING_PORT", true);
                UseSSL.Text = StrResMgr.GetString(-1, "FLD_PREF_CAMP_MONITORING_USESSL", true);

                lblAccountFromTitle.Text = StrResMgr.GetString(-1, "FLD_PREF_CAMP_MONITORING_FROM_SETTINGS", true);
                lblAccountFrom.Text = StrResMgr.GetString(-1, "FLD_USER_NAME", true);
                lblAccountFromPassword.Text = StrResMgr.GetString(-1, "FLD_LOGIN_PSWD", true);
                lblAccountFromPasswordConfirm.Text = StrResMgr.GetString(-1, "GEN_USER_CONFIRM_PSWD", true);

                lblAccountReplyToTitle.Text = StrResMgr.GetString(-1, "FLD_PREF_CAMP_MONITORING_REPLYTO_SETTINGS", true);
                lblAccountReplyTo.Text = StrResMgr.GetString(-1, "FLD_USER_NAME", true);
                lblAccountReplyToPassword.Text = StrResMgr.GetString(-1, "FLD_LOGIN_PSWD", true);
                lblAccountReplyToPasswordConfirm.Text = StrResMgr.GetString(-1, "GEN_USER_CONFIRM_PSWD", true);

                cpvAccountFromPasswordConfirm.ErrorMessage = StrResMgr.GetString(-1, "ERR_PREF_CAMP_MONITORING_FROM_PASSWORD", true);
                cpvAccountReplyToPasswordConfirm.ErrorMessage = StrResMgr.GetString(-1, "ERR_PREF_CAMP_MONITORING_REPLYTO_PASSWORD", true);

                rvMonitorPortValidator.ErrorMessage = StrResMgr.GetString(-1, "MSG_PREF_CAMP_MONITORING_PORT_INVALID_RANGE", true);
                // Both port validators show the same range message.
                rfvMonitorPortValidator.ErrorMessage = StrResMgr.GetString(-1, "MSG_PREF_CAMP_MONITORING_PORT_INVALID_RANGE", true);
            };
        }


        /// <summary>
        /// Each setting is optional: when GetConfigSetting returns null the field keeps whatever
        /// text it had, except the SSL box, which is unchecked when its setting is missing. It
        /// always returns true.
        /// </summary>
        public bool LoadSettings()
        {
            ConfigSettingAccess CSetAccess = AbMaster.CreateConfigSettingAccess(LoginString);

            ConfigSetting Setting = CSetAccess.GetConfigSetting("", "", AUTO_EMAIL_MONITOR_FROM, MONITOR_SERVER);
            if (Setting != null)
            {
                MonitorServer.Text = Setting.StringValue.Value;
            }

            Setting = CSetAccess.GetConfigSetting("", "", AUTO_EMAIL_MONITOR_FROM, MONITOR_PORT);
            if (Setting != null)
            {
                MonitorPort.Text = Setting.IntegerValue.Value.ToString();
            }

            Setting = CSetAccess.GetConfigSetting("", "", AUTO_EMAIL_MONITOR_FROM, MONITOR_USESSL);
            // Any nonzero stored value counts as SSL on.
            UseSSL.Checked = Setting != null && Setting.IntegerValue.Value != 0;

            Setting = CSetAccess.GetConfigSetting("", "", AUTO_EMAIL_MONITOR_FROM, MONITOR_USER);
            if (Setting != null)
            {
                AccountFrom.Text = Setting.StringValue.Value;
            }

            Setting = CSetAccess.GetConfigSetting("", "", AUTO_EMAIL_MONITOR_FROM, MONITOR_PASSWORD);
            if (Setting != null)
            {
                // The stored password fills both the password and its confirmation box, so the
                // compare validator sees matching values.
                AccountFromPassword.Text = AccountFromPasswordConfirm.Text = Setting.StringValue.Value;
            }

            Setting = CSetAccess.GetConfigSetting("", "", AUTO_EMAIL_MONITOR_REPLYTO, MONITOR_USER);
            if (Setting != null)
            {
                AccountReplyTo.Text = Setting.StringValue.Value;
            }

            Setting = CSetAccess.GetConfigSetting("", "", AUTO_EMAIL_MONITOR_REPLYTO, MONITOR_PASSWORD);
            if (Setting != null)
            {
                AccountReplyToPassword.Text = AccountReplyToPasswordConfirm.Text = Setting.StringValue.Value;
            }

            return true;
        }

        /// <summary>
        /// Checks the port first, then writes the fields one by one; any exception, including a bad
        /// port, is caught, shown through cmvError and turned into a false result.
        /// </summary>
        public bool SaveSettings()
        {
            try
            {
                // Convert.ToInt32 throws for text that is empty, not a whole number or outside int
                // range, and the catch below reports it; accepted values run from 1 to 999999999,
                // so "0" or "-5" get the range message.
                int iPort = Convert.ToInt32(MonitorPort.Text);
                if (iPort > 999999999 || iPort <= 0)
                {
                    throw new Exception(StrResMgr.GetString(-1, "MSG_PREF_CAMP_MONITORING_PORT_INVALID_RANGE", true));
                }
                ConfigSettingAccess CSetAccess = AbMaster.CreateConfigSettingAccess(LoginString);

                // A blank server name deletes the stored setting instead of saving an empty
                // string.
                if (MonitorServer.Text.Trim() != "")
                {
                    CSetAccess.SetConfigSetting("", "", AUTO_EMAIL_MONITOR_FROM, MONITOR_SERVER, MonitorServer.Text.Trim());
                }
                else
                {
                    CSetAccess.RemoveConfigSetting("", "", AUTO_EMAIL_MONITOR_FROM, MONITOR_SERVER);
                }

                // Port, SSL as 1 or 0, and the trimmed user name are written on every save, even
                // when the user name is blank.
                CSetAccess.SetConfigSetting("", "", AUTO_EMAIL_MONITOR_FROM, MONITOR_PORT, iPort);
                    CSetAccess.SetConfigSetting("", "", AUTO_EMAIL_MONITOR_FROM, MONITOR_USESSL, UseSSL.Checked ? 1 : 0);
                    CSetAccess.SetConfigSetting("", "", AUTO_EMAIL_MONITOR_FROM, MONITOR_USER, AccountFrom.Text.Trim());

                // A blank password box leaves the stored password as it is, so other fields can be
                // changed without retyping it; a non-blank password is saved untrimmed, unlike the
                // user name.
                if (AccountFromPassword.Text.Trim() != "")
                {
                    CSetAccess.SetConfigSetting("", "", AUTO_EMAIL_MONITOR_FROM, MONITOR_PASSWORD, AccountFromPassword.Text);
                }

                CSetAccess.SetConfigSetting("", "", AUTO_EMAIL_MONITOR_REPLYTO, MONITOR_USER, AccountReplyTo.Text.Trim());

                if (AccountReplyToPassword.Text.Trim() != "")
                {
                    CSetAccess.SetConfigSetting("", "", AUTO_EMAIL_MONITOR_REPLYTO, MONITOR_PASSWORD, AccountReplyToPassword.Text);
                }

                // The reply-to account gets its own copy of server, port and SSL only when it has
                // a user name, that name differs from the from account's after trimming and
                // ignoring case, and a server is set; from "ops" and reply-to " OPS " count as the
                // same account, so the copies are removed.
                if (AccountReplyTo.Text.Trim() != "" && AccountReplyTo.Text.Trim().ToUpper() != AccountFrom.Text.Trim().ToUpper()
                    && MonitorServer.Text.Trim() != "")
                {
                    CSetAccess.SetConfigSetting("", "", AUTO_EMAIL_MONITOR_REPLYTO, MONITOR_SERVER, MonitorServer.Text.Trim());
                    CSetAccess.SetConfigSetting("", "", AUTO_EMAIL_MONITOR_REPLYTO, MONITOR_PORT, iPort);
                    CSetAccess.SetConfigSetting("", "", AUTO_EMAIL_MONITOR_REPLYTO, MONITOR_USESSL, UseSSL.Checked ? 1 : 0);
                }
                else
                {
                    CSetAccess.RemoveConfigSetting("", "", AUTO_EMAIL_MONITOR_REPLYTO, MONITOR_SERVER);
                    CSetAccess.RemoveConfigSetting("", "", AUTO_EMAIL_MONITOR_REPLYTO, MONITOR_PORT);
                    CSetAccess.RemoveConfigSetting("", "", AUTO_EMAIL_MONITOR_REPLYTO, MONITOR_USESSL);
                }
            }
            catch (Exception ex)
            {
                // Marks the custom validator invalid with the exception text so the message shows
                // on the page, and the false result tells the caller the save failed.
                cmvError.IsValid = false;
                cmvError.ErrorMessage = ex.Message;
                return false;
            }

            return true;
        }

    }
}
