/*
 * Lets the current user choose a help content source from two radio options, hosted (value 0) and
 * local (value 1). OnInit takes the string resource manager from session, and Page_Load loads the
 * address book master, config setting access and current user. On the first request it also sets
 * the localized texts and preselects the stored option. btnOk_Click saves the chosen index through
 * ConfigSettingAccess and returns it to the opener through a client script.
 */
using System;
using Valraria;
using Valraria.Web;
using Valraria.Data;
using System.Configuration;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace RenvaZa.Dialogs
{
    /// <summary>
    ///  Content of RenvaZa dialog to select Help Source
    ///  0 for Hosted Help Source. 1 for Local Help Source
    /// </summary>
    public class HelpContentSelection : System.Web.UI.Page
    {
        private AddressBookMaster m_AbMaster;
        private StrResourceMgr m_StrResMgr;
        private ConfigSettingAccess m_CfgSettingAccess;
        private string m_LoginString;
        private User m_currentUser;

        protected HtmlTitle pageTitle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Panel mainPanel;
        protected System.Web.UI.WebControls.Table mainTable;
        protected System.Web.UI.WebControls.Label labelTitle;
        protected System.Web.UI.WebControls.Label labelMsg1;
        protected System.Web.UI.WebControls.RadioButtonList rbtnListSelection;
        protected System.Web.UI.WebControls.Label labelMsg2;
        protected System.Web.UI.WebControls.Label labelMsg3;
        protected System.Web.UI.WebControls.Button btnOk;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            this.m_AbMaster = ValrariaSession.AbMaster;
            // Without an address book master the page stops here, leaving the config access, the
            // user and the texts unset.
            if (this.m_AbMaster == null)
                return;

            this.m_LoginString = (string)Session["loginString"];
            this.m_CfgSettingAccess = m_AbMaster.CreateConfigSettingAccess(m_LoginString);

            m_currentUser = (User)Session["loggedInUser"];
         
            if (!this.IsPostBack)
            {
                // Set Control Text 
                SetInterfaceStrings();

                // Load list items
                LoadOptionList();
            }
        }

        // Set Interface Controls with appropriate string values
        private void SetInterfaceStrings()
        {
            // m_StrResMgr is read from session in OnInit, which runs before Page_Load, so it is
            // already assigned here.
            this.pageTitle.Text = this.m_StrResMgr.GetString(-1, "GEN_HELP_SOURCE_TITLE", true);
            this.labelTitle.Text = this.m_StrResMgr.GetString(-1, "GEN_HELP_SOURCE_LABEL", true);
            this.labelMsg1.Text = this.m_StrResMgr.GetString(-1, "GEN_HELP_SOURCE_PROMPT", true);
            this.labelMsg2.Text = this.m_StrResMgr.GetString(-1, "GEN_HELP_SOURCE_INSTRUCTION", true);
            this.labelMsg3.Text = this.m_StrResMgr.GetString(-1, "GEN_HELP_SOURCE_INSTRUCTION1", true);
            this.btnOk.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CONTINUE", true);
        }

        // Load Radio button list from user's Help Content Setting
        // Currently, there are only two options available:
        //  0 for Hosted Help Content
        //  1 for Local Help Content
        private void LoadOptionList()
        {            
            int iOption = 0;

            IntPtr cookie = ValrariaSession.PushActivationContext();
            GlobalAccess ga = new GlobalAccess();
            ValrariaSession.PopActivationContext(cookie);
            
            // The stored option is read for the current user's id; a null or empty value keeps the
            // default 0, the hosted option.
            string strOption = ga.GetMaConfigString("", "Config", 
                m_currentUser.UserId.Value);

            if (!String.IsNullOrEmpty(strOption))
            {
                // The number is used as an index into the two items added below, so only 0 or 1
                // select an item; a non-numeric string makes Convert.ToInt32 throw.
                iOption = System.Convert.ToInt32(strOption);
            }
            
            this.rbtnListSelection.Items.Add(new ListItem(this.m_StrResMgr.GetString(-1, "GEN_HELP_SOURCE_HOSTED", true), "0"));
            this.rbtnListSelection.Items.Add(new ListItem(this.m_StrResMgr.GetString(-1, "GEN_HELP_SOURCE_LOCAL", true), "1"));
            this.rbtnListSelection.Items[iOption].Selected = true;
        }

        protected void btnOk_Click(object sender, EventArgs e)
        {
            // SelectedIndex equals the item value because the items were added as 0 then 1; that
            // same number is saved and passed back to the opener.
            int selectedHelpID = this.rbtnListSelection.SelectedIndex;

            if (this.m_CfgSettingAccess != null)
            {
                m_CfgSettingAccess.SetHelpContentSource(m_currentUser.UserId.Value, selectedHelpID.ToString());
            }

            // pass selection as dialog retrun value
            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "__closeDlg", "window.returnValue='" + selectedHelpID + "';window_close(window.returnValue);",
                true);
        }

        protected override void OnInit(EventArgs e)
        {
            // Loaded here so that SetInterfaceStrings and LoadOptionList can use it during
            // Page_Load.
            this.m_StrResMgr = (StrResourceMgr)Session["StringResourceManager"];
               
            btnOk.Click += new EventHandler(this.btnOk_Click);            
            base.OnInit(e);
        }
    }
}
