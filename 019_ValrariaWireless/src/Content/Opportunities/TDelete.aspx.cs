using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Valraria.Wireless.Content.Opportunities
{
    using System;
    using RenvaZa;
    using Valraria.Data;
    using Valraria.Web;

	/// <summary>
	///		Page confirming the deletion of an opportunity.
	/// </summary>
	public class TDelete : MaxWirelessPage
	{
		private Encodable CurrentKey;
        private StrResourceMgr m_StrMgr;

		protected string interfaceStringOk = "";

		protected string interfaceStringcancel = "";

		protected string strDeleteTitle = "";

		protected string strDeleteMsg = "";

        protected System.Web.UI.HtmlControls.HtmlAnchor opp_delete_ok;

        protected System.Web.UI.HtmlControls.HtmlAnchor opp_delete_cancel;

        protected System.Web.UI.HtmlControls.HtmlForm FormOppDelete;

        private void SetInterfaceStrings()
        {
            m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];

            interfaceStringOk = m_StrMgr.GetString(-1, "GEN_TXT_YES", true);
            interfaceStringcancel = m_StrMgr.GetString(-1, "GEN_TXT_NO", true);

            strDeleteTitle = m_StrMgr.GetString(-1, "GEN_CONFIRM_DELETE", true);
            strDeleteMsg = m_StrMgr.GetString(-1, "MSG_OPP_DEL_CONFIRM", true);

            this.DataBind();
        }

        /// <summary>
		/// Page load
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args for this event</param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Access is checked before any strings are loaded or anything is read.
            SessionManagement.CheckAccess(this);

            SetInterfaceStrings();

            BackLinkManagement.ClearSubst(this);
            BackLinkManagement.SetSubst(this);
            BackLinkManagement.Clear(this, "blOppDetailsPage");
            BackLinkManagement.Clear(this, "blOppDeletePage");

            string strName = "Undefined";

            AddressBookMaster pMaster = ValrariaSession.AbMaster;
            OpportunityAccess pAccess = pMaster.CreateOpportunityAccess(SessionManagement.LoginString(this));

            if (Request.QueryString["key"] != null)
            {
                CurrentKey = new Encodable(this, "key");

                //Check for sufficient user rights
                if ((CurrentKey != null) && (!SessionManagement.CurrentUser(this).Rights.OpportunityDelete.Value))
                {
                    throw new NoRightsException(m_StrMgr.GetString(-1, "MSG_OPP_DELETE", true));
                }

                // If the key matches no record, the name stays "Undefined".
                OpportunityList pcList = pAccess.ReadList(Search.KEY(CurrentKey.Value), 0);
                if (pcList != null && pcList.Count > 0)
                    strName = pcList[0].ParentName.Value;
                // The confirmation text ends with the opportunity's parent name and a question
                // mark.
                strDeleteMsg = strDeleteMsg + strName + "?";
            }
        }

        /// <summary>
		/// Ok button
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args for this event</param>
		protected void ok_onclick(object sender, System.EventArgs e)
		{
			try
			{
                AddressBookMaster pMaster = ValrariaSession.AbMaster;
                OpportunityAccess pAccess = pMaster.CreateOpportunityAccess(SessionManagement.LoginString(this));

                // CurrentKey is set in Page_Load only when a "key" is in the query string, so the
                // delete depends on that key being present on the postback.
                pAccess.Delete(CurrentKey.Value);
			}
			catch
			{
				// If the delete fails, the user goes back to the opportunity details.
				Redirection.MobileRedirect(this, UrlManagement.OppDetailsUrl(this.CurrentKey));
			}
            // After a delete, tablets return to the table view of the results and other devices to
            // the list view.
            if (isTablet)
            {
                Redirection.MobileRedirect(this, "/Content/Opportunities/TSearchResultsTable.aspx");
            }
            else
            {
                Redirection.MobileRedirect(this, "/Content/Opportunities/TSearchResults.aspx");
            }

		}

		/// <summary>
		/// Cancel button
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args for this event</param>
		protected void cancel_onclick(object sender, System.EventArgs e)
		{
			Redirection.MobileRedirect(this, UrlManagement.OppDetailsUrl(this.CurrentKey));
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Raises the Init event
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data</param>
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
	} // TDelete
}
