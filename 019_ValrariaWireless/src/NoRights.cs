using System;

namespace Valraria.Wireless
{
	/*===================================================================
NoRightsPage
Used when the User does not have permissions to view or manipulate an object via wireless.
Accepts parameter of a general message text supplied when this page is loaded.
Sets label to text supplied via query string during construction.
   ===================================================================*/
	public class NoRights : MaxMobilePage
	{
		protected System.Web.UI.MobileControls.Form Form1;
		protected System.Web.UI.MobileControls.DeviceSpecific iPhone;
		protected System.Web.UI.MobileControls.Label justaLabel;
		protected System.Web.UI.MobileControls.Label errorMessage;
		protected System.Web.UI.MobileControls.Image backLink;
		protected System.Web.UI.MobileControls.Image mainLink;
		private RenvaZa.StrResourceMgr m_StrMgr = null;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// check the session whether it is okay
			SessionManagement.CheckAccess(this);
			// Set indicator to correct link session variable for back link.  Prevents infinite redirect looping.
			BackLinkManagement.Set(this, "blNoRightsPage");
			// Obtain string resources
			m_StrMgr = (RenvaZa.StrResourceMgr)Session["StringResourceManager"];
			// The string resource manager is read from session after the access check, so it is
			// expected to be present once CheckAccess returns.
			justaLabel.Text = m_StrMgr.GetString(-1, "MSG_ACCESS_DENIED_HEADER", true);
			// The query string text is HTML-encoded before it is placed into the resource format
			// string, so markup passed in "txt" is shown as text. A missing "txt" leaves the
			// placeholder empty.
			errorMessage.Text = String.Format(m_StrMgr.GetString(-1, "MSG_ACCESS_DENIED_MESSAGE", true), System.Web.HttpUtility.HtmlEncode(Request.QueryString["txt"]));
		}
		/*===================================================================
		   Standard style Web Form designer generated code
		   ===================================================================*/
		protected override void OnInit(EventArgs e)
		{
			// Designer pattern: controls are wired before the base class runs its own init.
			InitializeComponent();
			base.OnInit(e);
		}
		private void InitializeComponent()
		{
		}
	}
}
