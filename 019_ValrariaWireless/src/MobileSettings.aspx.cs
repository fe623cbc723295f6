/*
 * Settings page for the mobile address book, opportunity and customer service grids. It lets the
 * user pick a column setup from either their own setups ("my") or all setups. The "type" query
 * string chooses the grid; "AB", "OPP" and "CS" are matched case-insensitively. Page_Load reads
 * the last view flag, loads the matching list through loadColSetupList, reads the selected key
 * through getColSetupSetting, and sets the back URL. Each grid has two per-user config settings,
 * "Mobile X Column Setup" holding the chosen key and "Mobile X Last Column View" holding the view
 * flag string. SaveColSetupSetting writes both, and the two private getters read them. The static
 * web methods take all state from HttpContext.Current.Session, so they can be called as page
 * methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.SessionState;
using System.Web.UI;
using Valraria.Web;

namespace Valraria.Wireless
{
    public class TSettings : MaxWirelessPage
    {
        /// <summary>
        /// Fallback view name passed to ColumnSelection.Get for the address book; the opportunity
        /// and case fallbacks are written inline in getColSetupSetting.
        /// </summary>
        private const string DEFAULT_ADDRESSBOOK_COLUMNSETUP = "*Default Address Book View";
        protected string interfaceStringTitle = "";
        protected string interfaceStringMyColView = "";
        protected string interfaceStringAllColView = "";
        protected string interfaceStringSelectColView = "";
        protected string interfaceStringOk = "";
        protected string interfaceStringCancel = "";
       
        /// <summary>
        /// Key of the column setup to preselect, set from getColSetupSetting at the end of
        /// Page_Load.
        /// </summary>
        protected string strSelectColSetupKey = "";
        protected string strErrorMyCol = "";
        protected string strErrorAllCol = "";

        /// <summary>
        /// Each element is a two-item ArrayList of key and display value, sorted by display value.
        /// </summary>
        protected ArrayList colSetupList = new ArrayList();
        protected string type = "";
        /// <summary>
        /// Either "my" or "all"; it becomes "all" only when the stored flag is neither empty nor
        /// "true".
        /// </summary>
        protected string initView = "my";

        private RenvaZa.StrResourceMgr m_StrMgr;

        protected System.Web.UI.HtmlControls.HtmlForm formSettings;
        protected void Page_Load(object sender, EventArgs e)
        {
            // check session
            SessionManagement.CheckAccess(this);
            SessionManagement.LoginString(this);

			// Get address book master from session
            AbMaster = ValrariaSession.AbMaster;

            // Get StrMgr for localization 
            m_StrMgr = (RenvaZa.StrResourceMgr)Session["StringResourceManager"];
            interfaceStringMyColView = m_StrMgr.GetString(-1, "GEN_MY_COLUMN_SETUP_VIEW", true);
            interfaceStringAllColView = m_StrMgr.GetString(-1, "GEN_ALL_COLUMN_SETUP_VIEW", true);
            interfaceStringSelectColView = m_StrMgr.GetString(-1, "GEN_SETTINGS_SELECT_COLUMN_SETUP_VIEW", true);
            interfaceStringOk = m_StrMgr.GetString(-1, "MNU_TXT_DONE",true);
            interfaceStringCancel = m_StrMgr.GetString(-1, "GEN_TXT_CANCEL", true);
            strErrorMyCol = m_StrMgr.GetString(-1, "MSG_WARN_MY_COLUMN_SETUP_NO_AVAILABLE", true);
            strErrorAllCol = m_StrMgr.GetString(-1, "MSG_WARN_COLUMN_SETUP_NO_AVAILABLE", true);


            //Retrieve the items for selection.
            type = Request.QueryString["type"];

            // For any type other than these three, the title stays empty.
            if (type.ToUpper() == "AB")
            {
                interfaceStringTitle = m_StrMgr.GetString(-1, "GEN_PORTAL_ABOOK",true) + " - " +  m_StrMgr.GetString(-1, "GEN_TXT_SETTINGS", true);
            }
            else if (type.ToUpper() == "OPP")
            {
                interfaceStringTitle = m_StrMgr.GetString(-1, "GEN_PORTAL_OPPS", true) + " - " + m_StrMgr.GetString(-1, "GEN_TXT_SETTINGS", true);
            }
            else if (type.ToUpper() == "CS")
            {
                interfaceStringTitle = m_StrMgr.GetString(-1, "GEN_PORTAL_CSCASES", true) + " - " + m_StrMgr.GetString(-1, "GEN_TXT_SETTINGS", true);
            }

            // Returns the stored flag, or "" when none has been saved.
            string isMy = getLastColViewSetting();

            // Three cases: "True" in any letter case loads the user's own setups. "" (never saved)
            // also loads the user's own setups as the default. "false" or any other text,
            // including a stored null, loads all setups and switches initView to "all".
            if (isMy != null && isMy.Length > 0 && isMy.ToLower() == "true")
            {
                colSetupList = loadColSetupList(type, "true");
            }
            else if (isMy != null && isMy.Length == 0)
            {
                //Set the default col setup to be my
                colSetupList = loadColSetupList(type, "true");
                
            }
            else
            {
                colSetupList = loadColSetupList(type, "false");
                initView = "all";
            }
            //Select the existing settings.
            strSelectColSetupKey = getColSetupSetting();

            // Sets the back link to the search results of the same grid; for other types
            // stringBackUrl is left unchanged.
            if (type.ToUpper() == "AB")
            {
                stringBackUrl = strAppPath + UrlManagement.AbSearchResultsUrl(null, isTablet);
            }
            else if (type.ToUpper() == "OPP")
            {
                stringBackUrl = strAppPath + UrlManagement.OpportunitySearchResultUrl(null, isTablet);
            }
            else if (type.ToUpper() == "CS")
            {
                stringBackUrl = strAppPath + UrlManagement.CSCaseSearchResultUrl(null, isTablet);
            }

        }

        /// <summary>
        /// Reads every column setup for the grid and, when isMy is "true" in any case, keeps only
        /// those whose creator's display name equals the current user's. It sorts the rest by
        /// display value and returns them as key and display pairs. It returns null when there is
        /// no AbMaster and an empty list when the grid has no setups.
        /// </summary>
        [WebMethod]
        public static ArrayList loadColSetupList(string type, string isMy)
        {
            ArrayList list = new ArrayList();
            
            HttpSessionState Session = HttpContext.Current.Session;
            if (ValrariaSession.AbMaster == null)
                return null;

            var m_AbMaster = ValrariaSession.AbMaster;
            // get login string
            string strLoginString = (string)Session["loginString"];
            RenvaZa.StrResourceMgr m_StrMgr = (RenvaZa.StrResourceMgr)Session["StringResourceManager"];

            Valraria.Data.User user = Session["__cu"] as Data.User;
            
            Valraria.Data.ColumnSetupAccess colAccess = m_AbMaster.CreateColumnSetupAccess(strLoginString);
            Valraria.Data.ColumnSetupList csList = null;
            if (type.ToUpper() == "AB")
            {
                csList = colAccess.ReadAbEntryColumnSetupList();
            }
            else if (type.ToUpper() == "OPP")
            {
                csList = colAccess.ReadOpportunityColumnSetupList();
            }
            else if (type.ToUpper() == "CS")
            {
                csList = colAccess.ReadCSCaseColumnSetupList();
            }
            // No setups means an empty list is returned before any user lookups are made.
            if (csList.Count == 0)
            {
              
                 return list;
            }
                //Filter out the result.
            
            Valraria.Data.UserAccess userAccess = m_AbMaster.CreateUserAccess(strLoginString);

            Dictionary<string, string> colSetupDic = new Dictionary<string, string>();
            foreach (Valraria.Data.ColumnSetup cs in csList)
            {
                //Filter out lines.
                if (isMy.ToLower() == "true")
                {
                    // Resolves each setup's creator key to a display name through MaxData and
                    // compares it with the session user's name, skipping setups made by others.
                    if (user.DisplayName != MaxData.GetUserDisplayNameByKey(null, userAccess, cs.Creator.Value))
                        continue;
                }
                // Dictionary.Add throws ArgumentException if two setups share the same key.
                colSetupDic.Add(cs.Key, cs.DisplayValue);
            }

            // Rebuilds the dictionary from the pairs sorted by display value; the loop below reads
            // Keys in the dictionary's enumeration order.
            colSetupDic = colSetupDic.OrderBy(pair=> pair.Value).ToDictionary(pair=> pair.Key, pair=> pair.Value);

            if (colSetupDic.Keys.Count>0)
            {
                List<string> keyList = colSetupDic.Keys.ToList();
                foreach (string key in keyList)
                {
                    // For example, key "K1" with display "Mine" becomes the pair ["K1", "Mine"].
                    ArrayList pair = new ArrayList();

                    pair.Add(key);
                    pair.Add(colSetupDic[key]);

                    list.Add(pair);
                }
            }
            
            return list;
        }

        /// <summary>
        /// Saves the chosen column setup key and the view flag for the grid, updating existing
        /// settings or inserting new ones. It returns null without AbMaster and "" otherwise.
        /// </summary>
        [WebMethod]
        public static string SaveColSetupSetting(string type, string key, string isMy)
        {
            Valraria.Data.AddressBookMaster AbMaster = ValrariaSession.AbMaster;
            if (AbMaster == null)
                return null;
            

            // An empty key returns before any lookup, so neither the column setup nor the view
            // flag is written.
            if(key.Length==0)
            {
                return "";
            }
            HttpSessionState Session = HttpContext.Current.Session;
            // get login string
            string strLoginString = (string)Session["loginString"];

            
            Valraria.Data.User user = Session["__cu"] as Valraria.Data.User;

            Valraria.Data.ConfigSettingAccess cst = AbMaster.CreateConfigSettingAccess(strLoginString);
            Valraria.Data.ConfigSetting configItem = null;
            // The last view flag, read together with the column key so that each can be updated or
            // inserted on its own below.
            Data.ConfigSetting configItemViewOp = null;
            
            if (type.ToUpper() == "AB")
            {
                configItem = cst.GetConfigSetting("", user.UserId.Value,
                    "Mobile AB Column Setup", "ColKey");
                configItemViewOp = cst.GetConfigSetting("", user.UserId.Value,
                   "Mobile AB Last Column View", "ColKey");
            }
            else if (type.ToUpper() == "OPP")
            {
                configItem = cst.GetConfigSetting("", user.UserId.Value,
                    "Mobile Opp Column Setup", "ColKey");
                configItemViewOp = cst.GetConfigSetting("", user.UserId.Value,
                   "Mobile Opp Last Column View", "ColKey");
            }
            else if (type.ToUpper() == "CS")
            {
                configItem = cst.GetConfigSetting("", user.UserId.Value,
                    "Mobile CS Column Setup", "ColKey");
                configItemViewOp = cst.GetConfigSetting("", user.UserId.Value,
                   "Mobile CS Last Column View", "ColKey");
            }

            if (configItem != null)
            {
                //Update it.
                configItem.StringValue.Value = key;
                cst.Update(configItem);

            }
            else
            {
                //Insert
                var cs = new Valraria.Data.ConfigSetting
                {
                    ApplicationCode = { Value = "" },
                    TaskCode = { Value = user.UserId.Value }
                };

                // These key names must match the ones used in getColSetupSetting and in the
                // lookups above.
                if (type.ToUpper() == "AB")
                {
                   cs.KeyCode.Value= "Mobile AB Column Setup";
                }
                else if (type.ToUpper() == "OPP")
                {
                    cs.KeyCode.Value = "Mobile Opp Column Setup";
                }
                else if (type.ToUpper() == "CS")
                {
                    cs.KeyCode.Value = "Mobile CS Column Setup";
                }

                cs.SubKeyCode.Value = "ColKey";
                cs.StringValue.Value = key;
                cst.Insert(cs);
            }

            // isMy is stored as given; on the next load Page_Load treats "true" in any case as the
            // user's own view and any other non-empty text as all.
            if (configItemViewOp != null)
            {
                //Update it.
                configItemViewOp.StringValue.Value = isMy;
                cst.Update(configItemViewOp);

            }
            else
            {
                //Insert
                var cs = new Data.ConfigSetting
                {
                    ApplicationCode = { Value = "" },
                    TaskCode = { Value = user.UserId.Value }
                };

                if (type.ToUpper() == "AB")
                {
                    cs.KeyCode.Value = "Mobile AB Last Column View";
                }
                else if (type.ToUpper() == "OPP")
                {
                    cs.KeyCode.Value = "Mobile Opp Last Column View";
                }
                else if (type.ToUpper() == "CS")
                {
                    cs.KeyCode.Value = "Mobile CS Last Column View";
                }
                // The flag also uses sub key "ColKey", matching what getLastColViewSetting reads.
                cs.SubKeyCode.Value = "ColKey";
                cs.StringValue.Value = isMy;
                cst.Insert(cs);
            }

            return "";
        }

        /// <summary>
        /// Returns the stored column setup key for the grid. If none is stored, it falls back to
        /// ColumnSetupSelection.Get with the grid and a default view name. For an unknown type it
        /// returns "".
        /// </summary>
        private string getColSetupSetting()
        {
           
            Valraria.Data.User user = Session["__cu"] as Valraria.Data.User;

            Valraria.Data.ConfigSettingAccess cst = AbMaster.CreateConfigSettingAccess(LoginString);

            Valraria.Data.ConfigSetting configItem = null;
            if (type.ToUpper() == "AB")
            {
                configItem = cst.GetConfigSetting("", user.UserId.Value,
                    "Mobile AB Column Setup", "ColKey");
            }
            else if (type.ToUpper() == "OPP")
            {
                configItem = cst.GetConfigSetting("", user.UserId.Value,
                    "Mobile Opp Column Setup", "ColKey");
            }
            else if (type.ToUpper() == "CS")
            {
                configItem = cst.GetConfigSetting("", user.UserId.Value,
                    "Mobile CS Column Setup", "ColKey");
            }
            if (configItem != null)
            {
                return configItem.StringValue.Value;
            }
            else
            {
                //get the default selection
                var ColumnSelection = new ColumnSetupSelection(Session, AbMaster, LoginString, CurrentUser);
                string strColSelect = "";
                if (type.ToUpper() == "AB")
                {
                    strColSelect = ColumnSelection.Get(ColumnSetupSelection.Grid.AddressBook, DEFAULT_ADDRESSBOOK_COLUMNSETUP);
                }
                else if (type.ToUpper() == "OPP")
                {
                    strColSelect = ColumnSelection.Get(ColumnSetupSelection.Grid.Opportunity, "*Default Opportunity View");
                }
                else if (type.ToUpper() == "CS")
                {
                    strColSelect = ColumnSelection.Get(ColumnSetupSelection.Grid.CSCase, "*Default Customer Service View");
                }

                return strColSelect;
            }

        }

        /// <summary>
        /// Returns the stored "Mobile X Last Column View" value for the grid, or "" when none
        /// exists; Page_Load treats "" as the user's own view.
        /// </summary>
        private string getLastColViewSetting()
        {

            Valraria.Data.User user = Session["__cu"] as Valraria.Data.User;

            Valraria.Data.ConfigSettingAccess cst = AbMaster.CreateConfigSettingAccess(LoginString);

            Valraria.Data.ConfigSetting configItem = null;
            if (type.ToUpper() == "AB")
            {
                configItem = cst.GetConfigSetting("", user.UserId.Value,
                    "Mobile AB Last Column View", "ColKey");
            }
            else if (type.ToUpper() == "OPP")
            {
                configItem = cst.GetConfigSetting("", user.UserId.Value,
                     "Mobile Opp Last Column View", "ColKey");
            }
            else if (type.ToUpper() == "CS")
            {
                configItem = cst.GetConfigSetting("", user.UserId.Value,
                     "Mobile CS Last Column View", "ColKey");
            }
            if (configItem != null)
                return configItem.StringValue.Value;

            return "";

        }
    }

}
