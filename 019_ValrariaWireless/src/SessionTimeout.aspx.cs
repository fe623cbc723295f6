using System;
using System.ComponentModel;

using RenvaZa;

using System.Web;
using System.Web.UI.MobileControls;

namespace Valraria.Wireless
{
	/// <summary>
	/// Summary description for SessionTimeout.
	/// </summary>
    public class SessionTimeout : System.Web.UI.MobileControls.MobilePage
    {
        private StrResourceMgr m_StrMgr;

        protected System.Web.UI.MobileControls.Form Form1;
        protected System.Web.UI.MobileControls.Link loginlink;
        protected System.Web.UI.MobileControls.DeviceSpecific iPhone;
        protected string interfaceStringSessionTimeout = "";

        protected void Page_Load(object sender, System.EventArgs e)
        {
            m_StrMgr = (StrResourceMgr)this.Session["StringResourceManager"];
            // The message is set but the redirect right after ends the response, so DataBind is
            // never reached.
            interfaceStringSessionTimeout = Resources.Wireless.MSG_SESSION_TIMEOUT;
            // Sends the user to the login page with a flag that tells it the session timed out.
            Response.Redirect("Default.aspx?sessionTimeout=true");

            this.DataBind();
        }

        #region Web Form Designer generated code

        protected override void OnInit(EventArgs e)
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
