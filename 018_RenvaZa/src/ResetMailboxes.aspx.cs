/*
 * Page whose load blocks its request thread for 180000 ms, three minutes.
 */
using System;

namespace RenvaZa {
public class Content_BackgroundWorker : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        System.Threading.Thread.Sleep(180000);
    }
}
}
