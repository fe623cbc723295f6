/*
 * Shows the details of a failed request on a mobile page. Page_Load first fills the localized
 * labels from the string manager kept in the session. It then takes the failing path from the
 * query string and the exception from the session key LAST_ERROR, which Global.Application_Error
 * stores, falling back to the server's last error. With neither exception available it treats the
 * session as timed out and redirects.
 */
namespace Valraria.Wireless
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.MobileControls;
	using Data = Valraria.Data;
	using Portal = Valraria.Portal;

	// Summary description for Error.
	public class Error : System.Web.UI.MobileControls.MobilePage
	{
		protected System.Web.UI.MobileControls.Form Form1;
		protected System.Web.UI.MobileControls.DeviceSpecific iPhone;
		protected System.Web.UI.MobileControls.Label srcText;
		protected System.Web.UI.MobileControls.Label errorText;
		protected System.Web.UI.MobileControls.Label innererrorText;

		private RenvaZa.StrResourceMgr m_StrMgr;
		protected string interfaceStringErrMsg = "";
		protected string interfaceStringErrSrc = "";
		protected string interfaceStringChkLog = "";

		private void SetInterfaceStrings()
		{
			// The cast gives null when the session holds no manager. The GetString call then
			// throws, and Page_Load's empty catch leaves all three strings empty and skips
			// DataBind.
			this.m_StrMgr = ((RenvaZa.StrResourceMgr)(this.Session["StringResourceManager"]));
			this.interfaceStringErrMsg = this.m_StrMgr.GetString(-1, "MSG_ERR", true);
			this.interfaceStringErrSrc = this.m_StrMgr.GetString(-1, "GEN_ERR_SOURCE", true);
			this.interfaceStringChkLog = this.m_StrMgr.GetString(-1, "MSG_CHK_EVENT_LOG", true);

			this.DataBind();
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			try
			{
				this.SetInterfaceStrings();
			}
			catch (Exception)
			{
			}

			// ASP.NET's custom error redirect passes the original URL in aspxerrorpath. Without
			// it, the source label is left unchanged.
			if (this.Request.QueryString["aspxerrorpath"] != null) this.srcText.Text = this.Request.QueryString["aspxerrorpath"];

			Exception error = (Exception)this.Session["LAST_ERROR"];

			if (error == null) // Timed out
			{
				error = this.Server.GetLastError();
				if (error == null)
					Redirection.MobileRedirect(this, "SessionTimeout.aspx?err=1");
				else
				{
					// Carriage returns and line feeds become spaces so the message stays on one
					// line on the device.
					this.errorText.Text = error.Message.Replace("\n", " ").Replace("\r", " ");
					if (error.InnerException != null)
					{
						this.innererrorText.Text += error.InnerException.Message.Replace("\n", " ").Replace("\r", " ");
					}
				}
			}
			else
			{
				this.errorText.Text = error.Message.Replace("\n", " ").Replace("\r", " ");
				if (error.InnerException != null)
				{
					this.innererrorText.Text += error.InnerException.Message.Replace("\n", " ").Replace("\r", " ");
				}

			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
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
