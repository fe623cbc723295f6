/*
 * Outer admin master page that fills the header, help and logout text from the session's string
 * resource manager and hides the header in single-module mode. Once per session it checks the
 * enabled database-access licenses against the allowed count, redirecting to LicenseStatus.aspx
 * when the count is exceeded. It builds the help menu as raw ul markup and stores the configured
 * help location in a hidden field. GlobalAccess instances are created inside a pushed activation
 * context, which is popped before they are used. SetTitle, reached from the nested LeftPanelMenu,
 * sets the browser title.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Valraria.License;
using Valraria.Data;
using RenvaZa;

namespace RenvaZa {
public partial class ValrariaAdminMasterPage : System.Web.UI.MasterPage
{
    #region Protected fields
    protected string interfaceStringHelp = "";
    protected string interfaceStringLogOut = "";
    protected string adminBodyStyle = "";
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        StrResourceMgr StrResMgr = (StrResourceMgr)Session["StringResourceManager"];
        lblAdmin.InnerText = StrResMgr.GetString( -1, "GEN_PORTAL_HEADER", true );
        lblCurrUser.InnerText = StrResMgr.GetString( -1, "GEN_PORTAL_CURR_USER", true ) ;

        interfaceStringHelp = StrResMgr.GetString(-1, "GEN_HELP_LABEL", true);

        interfaceStringLogOut = StrResMgr.GetString(-1, "GEN_LOGOUT_LABEL", true);

        if (Session["__SingleModule__"] != null && (bool)Session["__SingleModule__"] == true)
        {
            divHeader.Visible = false;
            // Raw attribute text rather than a style value; it stays empty unless single-module
            // mode is on.
            adminBodyStyle = "style='overflow:hidden'";
        }

        if (Valraria.Web.ValrariaSession.AbMaster != null)
        {
            // The database name and user labels are filled only when the address book master is
            // available.
            DatabaseNameLabel.Text = SessionVars.GetAddressBookName(Session);
            CurrentUserLabel.Text = ((Valraria.Data.User)Session["loggedInUser"]).DisplayName;
        }


        // We will check the license count against the number we've already assigned
        // to users to see if this database can successfully log in.
        if (Session["LicenseCheckCompleted"] == null)
        {
            try
            {
                // The flag is stored only after the check succeeds, so a failing check runs again
                // on the next request.
                this.CompareLicenseCountWithEnabledCount(Session["loginString"].ToString());
                Session["LicenseCheckCompleted"] = "YES";
            }
            catch (Exception ex)
            {
                // We need to bail out if we've exceeded the license count.
                // For license exception we need to redirect to a page
                // so they at least understand what has happened.
                if (ex.Message.CompareTo("License") == 0)
                {
                    // Only the exact message "License" leads to the redirect. Any other exception,
                    // including a missing loginString, is swallowed, and the page renders
                    // normally.
                    Response.Redirect(RenvaZa.Redirection.ApplicationPath(Request) + "/LicenseStatus.aspx");
                }
            }
        }

        // dynamically build the help menu
        HtmlTag helpMenu;
        // The help, admin guide and about items are added in that order; only "about" carries an
        // open size, 520 by 375. The markup reaches the page as a literal at phHelpMenu.
        helpMenu = new HtmlTag("ul");
        helpMenu.AddAttribute("id", "helpmenu0");
        helpMenu.AddAttribute("class", "menuContainer");

        AddHelpMenuOption(ref helpMenu, StrResMgr.GetString(-1, "GEN_PORTAL_CONTENT", true), "help_help", "", "");
        AddHelpMenuOption(ref helpMenu, StrResMgr.GetString(-1, "GEN_PORTAL_ADMIN_GUIDE", true), "help_admin_guide", "", "");

        AddHelpMenuOption(ref helpMenu, StrResMgr.GetString(-1, "GEN_PORTAL_ABOUT", true), "help_about", "520", "375");

        phHelpMenu.Controls.Add(new LiteralControl(helpMenu.Code));

		//
		// Many portal functions must not execute in the default valraria activation
		// context, but rather the context in which the user was logged in.
		IntPtr PushedActivationContext = Valraria.Web.ValrariaSession.PushActivationContext();
        // The GlobalAccess object is constructed while the user's activation context is active;
        // the context is popped straight after construction.
        GlobalAccess GlobalSettings = new GlobalAccess();
		Valraria.Web.ValrariaSession.PopActivationContext(PushedActivationContext);

        // This reads loggedInUser without the AbMaster guard used above, so the session must hold
        // a user here.
        string installLocation = GlobalSettings.GetMaConfigString("", "Config", ((Valraria.Data.User)Session["loggedInUser"]).UserId.Value);
        if (String.IsNullOrEmpty(installLocation))
            hidHelpSourceSet.Value = "";
        else
            hidHelpSourceSet.Value = installLocation;
    }

    #region  Private methods 

    private void AddHelpMenuOption(ref HtmlTag divHelpMenu, string text, string id, string width, string height)
    {
        // Passes an empty url, so these items get no url attribute.
        AddHelpMenuOption(ref divHelpMenu, text, id, "", width, height);
    }
    private void AddHelpMenuOption(ref HtmlTag divHelpMenu, string text, string id, string url, string width, string height)
    {
        HtmlTag li;
        li = new HtmlTag("li");
        li.SetText(text);
        li.AddAttribute("id", id);
        if (url != "")
        li.AddAttribute("url", Server.HtmlEncode(url));
        li.AddAttribute("openWidth", width);
        li.AddAttribute("openHeight", height);

        divHelpMenu.InsertTag(li);
    }
	private void CompareLicenseCountWithEnabledCount(string loginString)
	{
		LicenseControl LC = new LicenseControl();
		LC.Init(true);
		int version, device, redGreen;
		// The count comparison runs only when the license type is anything other than 3 or the
		// device value is below 1; otherwise the method returns without checking.
		if ((LC.LicenseManagerGetType(out version, out device, out redGreen) != 3) || (device < 1))
		{

		int reducedLicenseCount = 0;

		reducedLicenseCount = LC.LicenseManagerGetWebAccessLicenseCount();

		// This stored procedure call must take place in user's activation context, or else the Database Access License
		// could be confused with the Administrator license.
		IntPtr PushedActivationContext = Valraria.Web.ValrariaSession.PushActivationContext();
        GlobalAccess GlobalSettings = new GlobalAccess();
		Valraria.Web.ValrariaSession.PopActivationContext(PushedActivationContext);
		// The web-access license count is passed in and the returned value replaces it as the
		// limit for this login's SQL database.
		reducedLicenseCount = GlobalSettings.GetReducedLicenseCount(Valraria.Web.ValrariaSession.AbMaster.GetConnectionSqlDatabaseName(loginString),
			GlobalAccess.GlobalLicenseType.DatabaseAccess,
			reducedLicenseCount);
		// For example, 12 enabled licenses against a reduced count of 10 throws the exception;
		// exactly 10 passes.
		if (LC.GetEnabledLicenseCount(loginString, Valraria.License.LicenseType.DatabaseAccess, "") > reducedLicenseCount)
		{
			// Page_Load matches this exact message text to choose the redirect.
			throw new ApplicationException("License");
		}
	}
	}
	#endregion
	
    #region  Public Methods 
    public void SetTitle(string NewTitle)
    {
		// The base title is set first, so a blank or whitespace-only title still resets it. A
		// non-blank title is appended after GEN_PAGE_TITLE1 instead.
		PageTitle.Text = Resources.Internal.GEN_PAGE_TITLE;
		if( !String.IsNullOrEmpty(NewTitle) && NewTitle.Trim() != String.Empty )
        {
            PageTitle.Text = Resources.Internal.GEN_PAGE_TITLE1 + NewTitle;
        }
    }
    #endregion   
}

public partial class ValrariaAdminMasterPage : System.Web.UI.MasterPage
{
    #region Private Fields Auto Generated
        protected global::System.Web.UI.HtmlControls.HtmlTitle PageTitle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.HiddenField hidHelpSourceSet;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divHeader;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblAdmin;
        protected global::System.Web.UI.WebControls.Label DatabaseNameLabel;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblCurrUser;
        protected global::System.Web.UI.WebControls.Label CurrentUserLabel;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder MaxAdminLeftPanelMenu;
        protected global::System.Web.UI.WebControls.PlaceHolder phHelpMenu;
    #endregion
}
}
