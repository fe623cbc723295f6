/*
 * Shows, for each of four case-notification actions (Create, Assign, Escalate, Resolve), which
 * customer and which user email template is assigned, and lets a caller load and save those
 * assignments along with two option checkboxes. LoadSettings reads everything through a
 * CSCaseAccess, builds a four-row DataTable and binds it to the grid. From then on the grid rows
 * are the working state: hidden fields hold template keys and labels hold names, and SaveSettings
 * writes them back. Add buttons forward their command through the public Command event,
 * AssignEmailTemplate writes a chosen template into a row, and UnassignTemplate_Command clears one
 * inside the control. ViewMode hides or shows the add and remove buttons, both when it is set and
 * when rows are bound.
 */
using Valraria.Data;
using Valraria.Web;
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenvaZa.Content.Controls
{
    public partial class Pref_CsNotification : System.Web.UI.UserControl
    {
        #region Properties
        /// <summary>
        /// The key is prefixed with the control's ClientID, so a control whose ClientID is
        /// "ctl00_pref" stores under "ctl00_pref_ViewMode".
        /// </summary>
        private string ViewStateKey_ViewMode
        {
            get { return string.Format("{0}_ViewMode", this.ClientID); }
        }

        public bool ViewMode
        {
            get
            {
                // When nothing has been stored yet, the control counts as read-only, so the
                // buttons stay hidden until ViewMode is set to false.
                if (this.ViewState[ViewStateKey_ViewMode] == null) { return true; }
                return Convert.ToBoolean(this.ViewState[ViewStateKey_ViewMode]);
            }

            set
            {
                this.ViewState[ViewStateKey_ViewMode] = value;
                // The mode reaches the two checkboxes and the rows already in the grid; rows bound
                // later get the same rule from gdvActionTemplates_RowDataBound, so both places
                // must change together.
                ckCopyPartner.ViewMode = value;
                ckNotifyAb.ViewMode = value;

                foreach (GridViewRow r in gdvActionTemplates.Rows)
                {
                    if (r.RowType == DataControlRowType.DataRow)
                    {
                        if (value)
                        {
                            ((ImageButton)r.FindControl("imbUserTemplateAdd")).Visible = ((ImageButton)r.FindControl("imbUserTemplateRemove")).Visible = ((ImageButton)r.FindControl("imbCustomerTemplateAdd")).Visible = ((ImageButton)r.FindControl("imbCustomerTemplateRemove")).Visible = false;
                        }
                        else
                        {
                            ((ImageButton)r.FindControl("imbUserTemplateAdd")).Visible = ((ImageButton)r.FindControl("imbCustomerTemplateAdd")).Visible = true;
                            ((ImageButton)r.FindControl("imbCustomerTemplateRemove")).Visible = !string.IsNullOrEmpty(((Label)r.FindControl("lblCustomerTemplateName")).Text);
                            ((ImageButton)r.FindControl("imbUserTemplateRemove")).Visible = !string.IsNullOrEmpty(((Label)r.FindControl("lblUserTemplateName")).Text);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// These three read session state on every access; LoginString is null when the entry is
        /// missing or is not a string.
        /// </summary>
        protected AddressBookMaster AbMaster { get { return ValrariaSession.AbMaster; } }
        protected string LoginString { get { return Session["loginString"] as string; } }
        protected StrResourceMgr StrResMgr { get { return (StrResourceMgr)Session["StringResourceManager"]; } }
        #endregion

        #region Page

        protected void Page_Load(object sender, EventArgs e)
        {
            // Without a resource manager in session, no texts are set at all.
            if (StrResMgr == null) { return; }

            if (!IsPostBack)
            {
                lblTemplates.Text = StrResMgr.GetString(-1, "FLD_PREF_CS_NOTI_TEMP_HEADER", true);
                ckNotifyAb.Text = StrResMgr.GetString(-1, "FLD_PREF_CS_NOTI_NOTIFY_AB", true);
                ckCopyPartner.Text = StrResMgr.GetString(-1, "FLD_PREF_CS_NOTI_NOTIFY_PARTNER", true);

                // The indexes 0, 1 and 2 must match the column order declared in the markup.
                gdvActionTemplates.Columns[0].HeaderText = StrResMgr.GetString(-1, "FLD_PREF_CS_NOTI_COL_ACT_NAME", true);
                gdvActionTemplates.Columns[1].HeaderText = StrResMgr.GetString(-1, "FLD_PREF_CS_NOTI_COL_CUST_TEMP", true);
                gdvActionTemplates.Columns[2].HeaderText = StrResMgr.GetString(-1, "FLD_PREF_CS_NOTI_COL_USER_TEMP", true);
            }
        }
        #endregion

        #region Control public methods

        /// <summary>
        /// Returns false without touching any control when no AbMaster is in session; otherwise
        /// fills the grid and checkboxes and returns true.
        /// </summary>
        public bool LoadSettings()
        {
            if (AbMaster == null) { return false; }
            CSCaseAccess csAccess = AbMaster.CreateCSCaseAccess(LoginString);

            DataTable dt = new DataTable("Settings");
            dt.Columns.Add("ActId", typeof(int));
            dt.Columns.Add("ActName", typeof(string));
            dt.Columns.Add("CustomerTemplateName", typeof(string));
            dt.Columns.Add("CustomerTemplateKey", typeof(string));
            dt.Columns.Add("UserTemplateName", typeof(string));
            dt.Columns.Add("UserTemplateKey", typeof(string));

            // abNotifyDisable depends only on the Create customer template, while
            // enablePartnerCopy turns true if any action's customer template is enabled; for
            // example, if only Escalate's is enabled, partner copy is selectable and
            // notify-address-book is not.
            bool abNotifyDisable = false;
            bool enablePartnerCopy = false;


            DataRow r = null;
            CSCase.NotificationEmailTemplate et = null;

            // Rows are added in a fixed order (Create, Assign, Escalate, Resolve), and ActId
            // stores the enum's integer so it can round-trip through a hidden field.
            r = dt.NewRow();
            r["ActId"] = Convert.ToInt32(CSCase.NotificationActionType.Create);
            r["ActName"] = StrResMgr.GetString(-1, "FLD_PREF_CS_NOTI_ACTNAME_CREATE", true);
            et = csAccess.GetCustomerEmailTemplate(CSCase.NotificationActionType.Create);
            r["CustomerTemplateKey"] = et.Key;
            // Names are HTML-encoded before display, so a name like "A&B" is stored as "A&amp;B";
            // SaveSettings decodes the label back.
            r["CustomerTemplateName"] = Server.HtmlEncode(et.Name);
            abNotifyDisable = !et.Enabled;
            if (et.Enabled) { enablePartnerCopy = true; }
            et = csAccess.GetUserEmailTemplate(CSCase.NotificationActionType.Create);
            r["UserTemplateKey"] = et.Key;
            r["UserTemplateName"] = Server.HtmlEncode(et.Name);
            dt.Rows.Add(r);


            r = dt.NewRow();
            r["ActId"] = Convert.ToInt32(CSCase.NotificationActionType.Assign);
            r["ActName"] = StrResMgr.GetString(-1, "FLD_PREF_CS_NOTI_ACTNAME_ASSIGN", true);
            et = csAccess.GetCustomerEmailTemplate(CSCase.NotificationActionType.Assign);
            r["CustomerTemplateKey"] = et.Key;
            r["CustomerTemplateName"] = Server.HtmlEncode(et.Name);
            if (et.Enabled) { enablePartnerCopy = true; }
            et = csAccess.GetUserEmailTemplate(CSCase.NotificationActionType.Assign);
            r["UserTemplateKey"] = et.Key;
            r["UserTemplateName"] = Server.HtmlEncode(et.Name);
            dt.Rows.Add(r);


            r = dt.NewRow();
            r["ActId"] = Convert.ToInt32(CSCase.NotificationActionType.Escalate);
            r["ActName"] = StrResMgr.GetString(-1, "FLD_PREF_CS_NOTI_ACTNAME_ESCALATE", true);
            et = csAccess.GetCustomerEmailTemplate(CSCase.NotificationActionType.Escalate);
            r["CustomerTemplateKey"] = et.Key;
            r["CustomerTemplateName"] = Server.HtmlEncode(et.Name);
            if (et.Enabled) { enablePartnerCopy = true; }
            et = csAccess.GetUserEmailTemplate(CSCase.NotificationActionType.Escalate);
            r["UserTemplateKey"] = et.Key;
            r["UserTemplateName"] = Server.HtmlEncode(et.Name);
            dt.Rows.Add(r);

            r = dt.NewRow();
            r["ActId"] = Convert.ToInt32(CSCase.NotificationActionType.Resolve);
            r["ActName"] = StrResMgr.GetString(-1, "FLD_PREF_CS_NOTI_ACTNAME_RESOLVE", true);
            et = csAccess.GetCustomerEmailTemplate(CSCase.NotificationActionType.Resolve);
            r["CustomerTemplateKey"] = et.Key;
            r["CustomerTemplateName"] = Server.HtmlEncode(et.Name);
            if (et.Enabled) { enablePartnerCopy = true; }
            et = csAccess.GetUserEmailTemplate(CSCase.NotificationActionType.Resolve);
            r["UserTemplateKey"] = et.Key;
            r["UserTemplateName"] = Server.HtmlEncode(et.Name);
            dt.Rows.Add(r);


            // Binding raises gdvActionTemplates_RowDataBound for each row, which applies the
            // current ViewMode to that row's buttons.
            gdvActionTemplates.DataSource = dt;
            gdvActionTemplates.DataBind();

            ckNotifyAb.Checked = csAccess.GetNotificationOptionSetting(CSCase.NotificationOption.NotifyAddressBook);
            ckCopyPartner.Checked = csAccess.GetNotificationOptionSetting(CSCase.NotificationOption.CopyPartner);

            // The checked values come from storage even when the box ends up disabled.
            ckNotifyAb.Enabled = !abNotifyDisable;
            ckCopyPartner.Enabled = enablePartnerCopy;

            return true;
        }

        /// <summary>
        /// Everything is read back from the grid's controls, so rows must exist on this request,
        /// either freshly bound or restored on postback. Customer templates are rebuilt with false
        /// and user templates with true as the last constructor argument, matching the flags used
        /// in UnassignTemplate_Command.
        /// </summary>
        public bool SaveSettings()
        {
            if (AbMaster == null) { return false; }
            CSCaseAccess csAccess = AbMaster.CreateCSCaseAccess(LoginString);

            foreach (GridViewRow r in gdvActionTemplates.Rows)
            {
                if (r.RowType == DataControlRowType.DataRow)
                {
                    // Reverses the integer stored in the ActId column back into the action enum.
                    CSCase.NotificationActionType actType = (CSCase.NotificationActionType)Convert.ToInt32(((HiddenField)r.FindControl("hdfActId")).Value);

                    // HtmlDecode undoes the encoding applied in LoadSettings, so the stored name
                    // is the plain text.
                    CSCase.NotificationEmailTemplate customerTemp = new CSCase.NotificationEmailTemplate(((HiddenField)r.FindControl("hdfCustomerTemplateKey")).Value, Server.HtmlDecode(((Label)r.FindControl("lblCustomerTemplateName")).Text), false);
                    csAccess.SetCustomerEmailTemplate(actType, customerTemp);

                    CSCase.NotificationEmailTemplate userTemp = new CSCase.NotificationEmailTemplate(((HiddenField)r.FindControl("hdfUserTemplateKey")).Value, Server.HtmlDecode(((Label)r.FindControl("lblUserTemplateName")).Text), true);
                    csAccess.SetUserEmailTemplate(actType, userTemp);
                }
            }

            csAccess.SetNotificationOptionSetting(CSCase.NotificationOption.NotifyAddressBook, ckNotifyAb.Checked);
            csAccess.SetNotificationOptionSetting(CSCase.NotificationOption.CopyPartner, ckCopyPartner.Checked);
            return true;
        }

        /// <summary>
        /// csActId is matched as a string against each row's hidden ActId, so it must be the enum's
        /// integer text, such as the value of Create converted to a string.
        /// </summary>
        public void AssignEmailTemplate(string csActId, bool forUser, CSCase.NotificationEmailTemplate temp)
        {
            foreach (GridViewRow r in gdvActionTemplates.Rows)
            {
                if (r.RowType == DataControlRowType.DataRow && ((HiddenField)r.FindControl("hdfActId")).Value == csActId)
                {
                    if (!forUser)
                    {
                        ((Label)r.FindControl("lblCustomerTemplateName")).Text = temp.Name;
                        ((HiddenField)r.FindControl("hdfCustomerTemplateKey")).Value = temp.Key;
                        ((ImageButton)r.FindControl("imbCustomerTemplateRemove")).Visible = true;

                        // Giving the Create action a customer template makes notify-address-book
                        // selectable again, mirroring how LoadSettings disables it when Create's
                        // customer template is not enabled.
                        if (Convert.ToInt32(csActId) == Convert.ToInt32(CSCase.NotificationActionType.Create))
                        {
                            ckNotifyAb.Enabled = true;
                        }
                    }
                    else
                    {
                        ((Label)r.FindControl("lblUserTemplateName")).Text = temp.Name;
                        ((HiddenField)r.FindControl("hdfUserTemplateKey")).Value = temp.Key;
                        ((ImageButton)r.FindControl("imbUserTemplateRemove")).Visible = true;
                    }
                }
            }

            // This runs outside the loop, so partner copy is enabled for any customer assignment,
            // even when no row matched csActId.
            if (!forUser)
            {
                ckCopyPartner.Enabled = true;
            }
        }

        #endregion

        #region Common events

        /// <summary>
        /// This applies the same visibility rules as the ViewMode setter; at this point the labels
        /// already hold the bound names, so an empty name gets no remove button.
        /// </summary>
        protected void gdvActionTemplates_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if (ViewMode)
                {
                    ((ImageButton)e.Row.FindControl("imbUserTemplateAdd")).Visible = ((ImageButton)e.Row.FindControl("imbUserTemplateRemove")).Visible = ((ImageButton)e.Row.FindControl("imbCustomerTemplateAdd")).Visible = ((ImageButton)e.Row.FindControl("imbCustomerTemplateRemove")).Visible = false;
                }
                else
                {
                    ((ImageButton)e.Row.FindControl("imbUserTemplateAdd")).Visible = ((ImageButton)e.Row.FindControl("imbCustomerTemplateAdd")).Visible = true;
                    ((ImageButton)e.Row.FindControl("imbCustomerTemplateRemove")).Visible = !string.IsNullOrEmpty(((Label)e.Row.FindControl("lblCustomerTemplateName")).Text);
                    ((ImageButton)e.Row.FindControl("imbUserTemplateRemove")).Visible = !string.IsNullOrEmpty(((Label)e.Row.FindControl("lblUserTemplateName")).Text);
                }
            }
        }

        /// <summary>
        /// Raised only by AssignTemplate_Command, with the add button's CommandEventArgs passed
        /// through unchanged.
        /// </summary>
        public event CommandEventHandler Command;

        /// <summary>
        /// CommandArgument identifies the row by action integer, and CommandName picks the column;
        /// both names must match the button markup exactly, including "UnssignCustomerTemplate".
        /// After the matching row is cleared, partner-copy availability is recomputed over all
        /// rows.
        /// </summary>
        protected void UnassignTemplate_Command(object sender, CommandEventArgs e)
        {
            bool enablePartnerCopy = false;
            foreach (GridViewRow r in gdvActionTemplates.Rows)
            {
                if (r.RowType == DataControlRowType.DataRow)
                {
                    if (((HiddenField)r.FindControl("hdfActId")).Value == e.CommandArgument.ToString())
                    {
                        if (e.CommandName == "UnssignCustomerTemplate")
                        {
                            // The replacement is a new template that is then disabled, and its
                            // Name and Key overwrite the row, so the row carries no assigned
                            // template.
                            CSCase.NotificationEmailTemplate temp = new CSCase.NotificationEmailTemplate(false);
                            temp.Disable();
                            ((Label)r.FindControl("lblCustomerTemplateName")).Text = temp.Name;
                            ((HiddenField)r.FindControl("hdfCustomerTemplateKey")).Value = temp.Key;
                            ((ImageButton)r.FindControl("imbCustomerTemplateRemove")).Visible = false;

                            // Removing Create's customer template both unchecks and disables
                            // notify-address-book, so that option cannot be saved as on.
                            if (Convert.ToInt32(e.CommandArgument) == Convert.ToInt32(CSCase.NotificationActionType.Create))
                            {
                                ckNotifyAb.Checked = false;
                                ckNotifyAb.Enabled = false;
                            }
                        }
                        else if (e.CommandName == "UnassignUserTemplate")
                        {
                            CSCase.NotificationEmailTemplate temp = new CSCase.NotificationEmailTemplate(true);
                            temp.Disable();
                            ((Label)r.FindControl("lblUserTemplateName")).Text = temp.Name;
                            ((HiddenField)r.FindControl("hdfUserTemplateKey")).Value = temp.Key;
                            ((ImageButton)r.FindControl("imbUserTemplateRemove")).Visible = false;
                        }
                    }


                    // Every data row, not only the changed one, rebuilds its customer template
                    // from the hidden key and label just to read Enabled; for example, if Assign
                    // still has an enabled customer template after Create's is removed, partner
                    // copy stays available.
                    CSCase.NotificationEmailTemplate customerTemp = new CSCase.NotificationEmailTemplate(((HiddenField)r.FindControl("hdfCustomerTemplateKey")).Value, ((Label)r.FindControl("lblCustomerTemplateName")).Text, false);
                    if (customerTemp.Enabled) { enablePartnerCopy = true; }
                }
            }

            ckCopyPartner.Enabled = enablePartnerCopy;
            // Unchecking a disabled box keeps SaveSettings from storing an option the user can no
            // longer change.
            if (!ckCopyPartner.Enabled) { ckCopyPartner.Checked = false; }
        }

        protected void AssignTemplate_Command(object sender, CommandEventArgs e)
        {
            // The null check avoids an exception when no handler is subscribed.
            if (Command != null) { Command(this, e); }
        }
        #endregion
    }
}
