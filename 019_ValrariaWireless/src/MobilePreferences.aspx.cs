/*
 * Builds the mobile startup page's list of places a user can open on startup, filtered by that
 * user's read rights, and marks the choice saved in a per-user config setting. Page_Load checks
 * access and loads localized labels from the session's string resource manager, then calls
 * LoadStartUpOptions, which depends on m_StrMgr and AbMaster already being set. The static
 * SaveStartupOption web method writes the choice back. Reading and writing both use the same
 * setting: empty application code, the user id as task code, key "Mobile StartUp Option" and sub
 * key "Option".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.SessionState;
using System.Web.UI;
using Valraria.Web;

namespace Valraria.Wireless
{
    public class TPreferences: MaxWirelessPage
    {
        /// <summary>
        /// Label strings stay empty until Page_Load fills them from the resource manager; they are
        /// protected so the page can read them.
        /// </summary>
        protected string interfaceStringTitle = "";
        protected string interfaceStringOk = "";
        protected string interfaceStringCancel = "";
        protected string interfaceStringStartupOption = "";
        protected string interfaceStringStartGoTo = "";

        /// <summary>
        /// Options in the order they are added: Home, then address book, opportunities and cases if
        /// the user has the read right, then Calendar, then dashboards if the user has the right.
        /// </summary>
        protected List<StartUpOption> StartupOptions = new List<StartUpOption>();
        
        /// <summary>
        /// Defaults to "0", the Home value, and is kept when no saved setting exists; it is a
        /// string so the stored StringValue can replace it directly.
        /// </summary>
        protected string SelectedStartupOption = ((int)StartUpOption.OptionValue.Home).ToString();
        
        private RenvaZa.StrResourceMgr m_StrMgr;

        protected System.Web.UI.HtmlControls.HtmlForm formPreferences;

        protected void Page_Load(object sender, EventArgs e)
        {

            // check session
            SessionManagement.CheckAccess(this);
            SessionManagement.LoginString(this);			


            // Get address book master from session
            AbMaster = ValrariaSession.AbMaster;
            // Get StrMgr for localization 
            m_StrMgr = (RenvaZa.StrResourceMgr)Session["StringResourceManager"];

            interfaceStringTitle = m_StrMgr.GetString(-1, "GEN_PORTAL_MAXMOBILE", true);
            interfaceStringOk = m_StrMgr.GetString(-1, "GEN_TXT_SAVE", true);
            interfaceStringCancel = m_StrMgr.GetString(-1, "GEN_TXT_CANCEL", true);
            interfaceStringStartupOption = m_StrMgr.GetString(-1, "GEN_PREFENCES_STARTUP_OPTION", true);
            interfaceStringStartGoTo = m_StrMgr.GetString(-1, "GEN_PREFERENCE_START_GO_TO", true);

            // Must run after m_StrMgr and AbMaster are assigned, since it uses both.
            LoadStartUpOptions();
        }

        private void LoadStartUpOptions()
        {
            // The ids passed here, 0 to 5, match the StartUpOption.OptionValue enum values.
            var so = new StartUpOption(0, m_StrMgr.GetString(-1, "GEN_TXT_PORTAL_HOME", true));
            StartupOptions.Add(so);
            //Addresss book
            var user = SessionManagement.CurrentUser(this);
            if (user.Rights.AbEntryRead.Value)
            {
                so = new StartUpOption(1, m_StrMgr.GetString(-1, "GEN_PORTAL_ABOOK", true));
                StartupOptions.Add(so);
            }
            //Opportunity
            if (user.Rights.OpportunityRead.Value)
            {
                so = new StartUpOption(2, m_StrMgr.GetString(-1, "GEN_PORTAL_OPPS", true));
                StartupOptions.Add(so);
            }
            //CSCase
            if (user.Rights.CustomerServiceRead.Value)
            {
                so = new StartUpOption(3, m_StrMgr.GetString(-1, "GEN_PORTAL_CSCASES", true));
                StartupOptions.Add(so);
            }
            //Calendar
            so = new StartUpOption(4, m_StrMgr.GetString(-1, "GEN_PORTAL_CAL", true));
            StartupOptions.Add(so);
            //Dashboard
            if (user.Rights.DashboardRead.Value)
            {
                so = new StartUpOption(5, m_StrMgr.GetString(-1, "GEN_PORTAL_DASHBOARDS", true));
                StartupOptions.Add(so);
            }
            //Find selected.
        
            // Get user
            string strLoginString = SessionManagement.LoginString(this);
            // The saved setting is keyed by the user held under the "__cu" session key, not the
            // CurrentUser used above for rights.
            Valraria.Data.User sessionUser = Session["__cu"] as Valraria.Data.User;

            Valraria.Data.ConfigSettingAccess cst = AbMaster.CreateConfigSettingAccess(strLoginString);
            var configItem = cst.GetConfigSetting("", sessionUser.UserId.Value, 
                "Mobile StartUp Option", "Option");

            // The stored string is used as is; with no setting the Home default stays.
            if (configItem != null) SelectedStartupOption = configItem.StringValue.Value;
        }


        
        /// <summary>
        /// Static page method with no page instance, so it reads AbMaster and the session itself.
        /// It returns null when no AbMaster is in the session and "OK" otherwise. It updates the
        /// existing setting or inserts a new one.
        /// </summary>
        [WebMethod]
        public static string SaveStartupOption(String option)
        {
            Valraria.Data.AddressBookMaster AbMaster = ValrariaSession.AbMaster;
            if (AbMaster == null)
                return null;
            HttpSessionState Session = HttpContext.Current.Session;
            // get login string
            string strLoginString = (string)Session["loginString"];

     
            Valraria.Data.User user = Session["__cu"] as Valraria.Data.User;

            Valraria.Data.ConfigSettingAccess cst = AbMaster.CreateConfigSettingAccess(strLoginString);

            var configItem = cst.GetConfigSetting("", user.UserId.Value,
                "Mobile StartUp Option", "Option");

            if (configItem!=null)
            {
                //Update it.
                configItem.StringValue.Value = option;
                cst.Update(configItem);
            }
            else
            {
                //Insert
                var cs = new Valraria.Data.ConfigSetting();
                // These key fields must equal the lookup in LoadStartUpOptions, or the saved
                // option will not be found on the next page load.
                cs.ApplicationCode.Value = "";

                cs.TaskCode.Value = user.UserId.Value;
                cs.KeyCode.Value = "Mobile StartUp Option";
                cs.SubKeyCode.Value = "Option";
                cs.StringValue.Value = option;
                cst.Insert(cs);
            }


            return "OK";

        }
    }

    // class StartUpOption
    public class StartUpOption
    {
       
        /// <summary>
        /// Pairs an option id with its localized display name.
        /// </summary>
        public StartUpOption(int id, string name)
        {
            Id = id;
            Name = name;
        }
        
        /// <summary>
        /// The values equal the ids given in LoadStartUpOptions; Home is also the default
        /// selection.
        /// </summary>
        public enum OptionValue
        {
            Home = 0,
            AB = 1,
            OPP = 2,
            CS = 3,
            Cal = 4,
            Dash = 5
        }

        public int Id;
        public string Name;
    }

        
}
