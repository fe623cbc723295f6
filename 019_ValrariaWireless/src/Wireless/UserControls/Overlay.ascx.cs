/*
 * Code-behind for a user control whose Page_Load handler is empty, so no server-side setup runs
 * when it loads.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Valraria.Data;

namespace Wireless.UserControls
{
    public class Overlay : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
