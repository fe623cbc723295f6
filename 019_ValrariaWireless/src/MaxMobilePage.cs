/*
 * Base page that fills the shared request state (address book master, current user, login string
 * and string resource manager) after the session access check and before the base Load runs, so
 * Load handlers in derived pages can rely on it. It also records the user's last access unless
 * configuration turns that off.
 */
using System;
using System.Configuration;
using System.Web;
using RenvaZa;
using Valraria.Data;
using Valraria.Web;

namespace Valraria.Wireless
{
    public class MaxMobilePage : System.Web.UI.MobileControls.MobilePage
    {
        #region Protected Properties

        protected User CurrentUser { get; set; }

        protected AddressBookMaster AbMaster { get; set; }

        protected string LoginString { get; set; }

        protected StrResourceMgr StrResMgr { get; set; }

        #endregion

        protected override void OnLoad(EventArgs e)
        {
            // Check access and throw exception if necessary
            SessionManagement.CheckAccess(this);
            AbMaster = ValrariaSession.AbMaster;
            CurrentUser = SessionManagement.CurrentUser(this);
            LoginString = SessionManagement.LoginString(this);
            StrResMgr = (StrResourceMgr)Session["StringResourceManager"];

            // If the needed configuration setting isn't set, log the user's last access.
            try
            {
                // The comparison ignores case, so "TRUE" also disables logging, while a missing
                // setting logs. Any exception from logging is swallowed so the page still loads.
                if (string.Compare(ConfigurationManager.AppSettings["DisableLogLastAccess"], "true", true) != 0)
                {
                    AbMaster.LogUserLastAccess(CurrentUser.Key, "MA_WIRELESS", Session.SessionID, Session.Timeout, LoginString);
                }
            }
            catch { }

            base.OnLoad(e);
        }
    }
}
