/*
 * Shows the request-timeout message on a mobile page. It reads the localized message from the
 * session's string resource manager and sets up the back link through BackLinkManagement. It then
 * rewrites the "../" part of each footer image URL to "Content/" and data-binds the page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.MobileControls;

using RenvaZa;
using Valraria.Wireless;

public class RequestTimeout : MobilePage
{
	private StrResourceMgr m_StrMgr;
    
    protected System.Web.UI.MobileControls.Form Form1;
    protected System.Web.UI.MobileControls.DeviceSpecific DeviceSpecific1;
    protected System.Web.UI.MobileControls.Panel bPanel;
    protected string interfaceStringRequestTimeout = "";

    protected void Page_Load(object sender, System.EventArgs e)
    {
        Image mainLink = (Image)Form1.Footer.FindControl("mainLink");
        Image backLink = (Image)Form1.Footer.FindControl("backLink");
        Image m_MainABLink = (Image)Form1.Footer.FindControl("mainABLink");
        Image m_MainOppLink = (Image)Form1.Footer.FindControl("mainOppLink");
        Image m_MainCSCasesLink = (Image)Form1.Footer.FindControl("mainCSCasesLink");
        Image m_MainCLibraryLink = (Image)Form1.Footer.FindControl("mainCLibraryLink");
        Image m_MainCalendarLink = (Image)Form1.Footer.FindControl("mainCalendarLink");
        Image m_MainDashboardsLink = (Image)Form1.Footer.FindControl("mainDashboardsLink");

        // The session must hold "StringResourceManager"; if it does not, the cast gives null and
        // GetString throws.
        m_StrMgr = (StrResourceMgr)this.Session["StringResourceManager"];
        interfaceStringRequestTimeout = m_StrMgr.GetString(-1, "MSG_SEARCH_RESULT_REQUEST_TIMEOUT", true);

        BackLinkManagement.Set(this, Form1.Footer, backLink, mainLink, "blErrorPage");

        // Replace changes every "../" occurrence. For example, "../Images/back.png" becomes
        // "Content/Images/back.png".
        backLink.ImageUrl = backLink.ImageUrl.Replace("../", "Content/");
        mainLink.ImageUrl = mainLink.ImageUrl.Replace("../", "Content/");
        m_MainABLink.ImageUrl = m_MainABLink.ImageUrl.Replace("../", "Content/");
        m_MainOppLink.ImageUrl = m_MainOppLink.ImageUrl.Replace("../", "Content/");
        m_MainCSCasesLink.ImageUrl = m_MainCSCasesLink.ImageUrl.Replace("../", "Content/");
        m_MainCLibraryLink.ImageUrl = m_MainCLibraryLink.ImageUrl.Replace("../", "Content/");
        m_MainCalendarLink.ImageUrl = m_MainCalendarLink.ImageUrl.Replace("../", "Content/");
        m_MainDashboardsLink.ImageUrl = m_MainDashboardsLink.ImageUrl.Replace("../", "Content/");

        // Evaluates the page's data-binding expressions, so it comes after the message string is
        // set.
        this.DataBind();
    }
}
