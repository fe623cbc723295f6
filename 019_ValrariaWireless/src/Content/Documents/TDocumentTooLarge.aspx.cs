/*
 * Page that takes the string manager from the session and shows a bold red message naming the
 * document size limit.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Valraria;
using RenvaZa;

namespace Valraria.Wireless.Content.Documents
{
	/// <summary>
	/// Shows the message that an uploaded document exceeds the size limit.
	/// </summary>
	public partial class TDocumentTooLarge : MaxWirelessPage
	{
		protected System.Web.UI.WebControls.Label ErrorMessage;
 
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // If the session holds no manager, mgr is null and the next line throws.
            StrResourceMgr mgr = (StrResourceMgr)Session["StringResourceManager"];

            // The limit fills the placeholder of the looked-up message, and the Label outputs the
            // tags as HTML.
            ErrorMessage.Text = "<b style='color:red'>*" + string.Format(mgr.GetString(-1, "MSG_FILE_TOO_BIG", true), MaxData.GetDocumentSizeLimit()) + "</b>";             
        }
	}
}
