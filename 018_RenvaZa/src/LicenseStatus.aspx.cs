/*
 * Lets an administrator grant or revoke portal login for each user, and warns when enabled users
 * outnumber the available portal licenses. Users are read into a DataTable, filtered, and bound to
 * a sortable, paged grid. The grid's sort field, direction and page index live in ViewState, so
 * every rebind reloads the list and reapplies them. A checkbox change arrives either as a postback
 * handled by chkUser_CheckedChanged or through the EnableUserLogin page method. Both paths update
 * the user and then rerun GetLicenseCounts. The first load and the page method report to client
 * script in the same Message/Status shape: Status "1" means within limits and "0" means over.
 */
using Valraria;
using RenvaZa;
using Valraria.Data;
using Valraria.License;
using Valraria.Web;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;

namespace RenvaZa {
public partial class LicenseStatus : MaxAdminContentPage
{
    /// <summary>
    /// Session key under which the grid page size chosen by the user is stored.
    /// </summary>
    const string SessionVar_RecPerPage = "__License_RecordsPerPage__";
    private StrResourceMgr m_strResMgr;

    /// <summary>
    /// SetInterfaceStrings fills this with a format string that takes the enabled-user count as {0}
    /// and the license count as {1}.
    /// </summary>
    string errorDescriptionTemplate = "";

    /// <summary>
    /// Needs m_strResMgr, so Page_Load assigns it from session before calling this.
    /// </summary>
    private void SetInterfaceStrings() {
        SectionTitle.Text = m_strResMgr.GetString(-1, "GEN_LICENSE_STATUS_TITLE", true);
        SectionSubTitle.Text = m_strResMgr.GetString(-1, "GEN_LICENSE_STATUS_SUBTITLE", true);
        ContinueButton.Text = m_strResMgr.GetString(-1, "GEN_LICENSE_STATUS_CONTINUE", true);
        ErrorHeader.Text = m_strResMgr.GetString(-1, "GEN_LICENSE_STATUS_ERROR_HEADER", true);
        errorDescriptionTemplate = m_strResMgr.GetString(-1, "GEN_LICENSE_STATUS_ERROR_DESCRIPTION", true);
        lblAdmin.InnerText = m_strResMgr.GetString(-1, "GEN_PORTAL_HEADER", true);
        lblDate.InnerText = m_strResMgr.GetString(-1, "GEN_PORTAL_DATE", true);
        lblCurrUser.InnerText = m_strResMgr.GetString(-1, "GEN_PORTAL_CURR_USER", true);
        this.Page.RegisterHiddenField("strContent", m_strResMgr.GetString(-1, "GEN_PORTAL_CONTENT", true));
        this.Page.RegisterHiddenField("strGuide", m_strResMgr.GetString(-1, "GEN_PORTAL_ADMIN_GUIDE", true));
        this.Page.RegisterHiddenField("strAbout", m_strResMgr.GetString(-1, "GEN_PORTAL_ABOUT", true));
    }

    /// <summary>
    /// Redraws the warning panel after a postback toggle. For 5 licenses and 7 enabled users, the
    /// panel shows the template formatted with 7 and 5. Otherwise the subtitle and panel are
    /// hidden.
    /// </summary>
    private void WriteErrorDescription()
    {
        int totalPortalLicenses = 0;
        int totalEnabledPortalUsers = 0;
        GetLicenseCounts(ref totalPortalLicenses, ref totalEnabledPortalUsers);

        if (totalPortalLicenses < totalEnabledPortalUsers)
        {
            SectionSubTitle.Visible = true;
            panelErrorDescription.Visible = true;
            ErrorDescription.Text = string.Format(errorDescriptionTemplate, totalEnabledPortalUsers.ToString(),
                                                  totalPortalLicenses.ToString());
            ContinueButton.Enabled = true;
        }
        else
        {
            SectionSubTitle.Visible = false;
            panelErrorDescription.Visible = false;
            ContinueButton.Enabled = true;
        }
    }
    /// <summary>
    /// Both counts are returned through the ref parameters.
    /// </summary>
    private static void GetLicenseCounts(ref int totalPortalLicenses, ref int totalEnabledPortalUsers)
    {
        LicenseControl licenseControl = new LicenseControl();

        int errorCode;
        int licenseServerCount;
        int licenseServerMode;

        int result = licenseControl.LicenseManagerGetType(out errorCode, out licenseServerCount, out licenseServerMode);

        // The local counting path runs only when the license type call does not return
        // LICENSE_VALID or reports no license server.
        if (result != (int)Valraria.License.MNKSVR_LICENSE_RETURN.LICENSE_VALID || licenseServerCount < 1)
        {
            //The license server is either not present or does not have a valid portal license installed.
            totalPortalLicenses = licenseControl.LicenseManagerGetWebAccessLicenseCount();

            // GlobalAccess is constructed, and the session values are read, between the push and
            // the pop that restores the activation context with the same cookie.
            IntPtr cookie = ValrariaSession.PushActivationContext();
            AddressBookMaster AbMaster = ValrariaSession.AbMaster;
            string loginString = ValrariaSession.LoginString;
            GlobalAccess globalAccess = new GlobalAccess();
            ValrariaSession.PopActivationContext(cookie);

            // The web access count read above is passed in and replaced by the reduced count for
            // the connected database.
            totalPortalLicenses = globalAccess.GetReducedLicenseCount(AbMaster.GetConnectionSqlDatabaseName(loginString),
                                                                      GlobalAccess.GlobalLicenseType.GLOBAL_DB_LIC_PORTAL,
                                                                      totalPortalLicenses);
            totalEnabledPortalUsers = licenseControl.GetEnabledLicenseCount(HttpContext.Current.Session["loginString"].ToString(), LicenseType.PORTAL_LICENSE, "");
        }
        else
        {
            // With a license server present, this large total and zero enabled users mean the
            // over-limit checks in callers never report an error.
            totalPortalLicenses = 999999; //Some large value, the actual value is huge, but the license server defines the real constraint.
            totalEnabledPortalUsers = 0;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        m_strResMgr = (StrResourceMgr)Session["StringResourceManager"];
        SetInterfaceStrings();
        
        // Header labels are filled only while the address book session object exists.
        if (ValrariaSession.AbMaster != null)
        {
            DatabaseNameLabel.Text = SessionVars.GetAddressBookName(Session);

            CurrentUserLabel.Text = ((AppMember)Session["loggedInUser"]).DisplayName;
        }

        CurrentDateLabel.Text = DateTime.Now.ToLongDateString();

        // Grid binding and the startup status script run only on the first request. Postbacks
        // rebind through their own handlers.
        if (!IsPostBack)
        {
            BindUsersGrid(LoadUserListTable());
            int totalPortalLicenses = 0;
            int totalEnabledPortalUsers = 0;
            GetLicenseCounts(ref totalPortalLicenses, ref totalEnabledPortalUsers);
            string errorMessage = ""; 
            string status="1";
            if (totalPortalLicenses < totalEnabledPortalUsers)
            {
                errorMessage = String.Format(((StrResourceMgr)HttpContext.Current.Session["StringResourceManager"]).GetString(-1, "GEN_LICENSE_STATUS_ERROR_DESCRIPTION", true), totalEnabledPortalUsers.ToString(), totalPortalLicenses.ToString());       
                status = "0";
            }
            // Calls the client function enableLogin_onComplete with the same fields
            // EnableUserLogin returns, so the browser handles the initial state and later toggles
            // alike. The message is encoded for use inside the single-quoted JavaScript string.
            ClientScript.RegisterStartupScript(this.GetType(), "s", "enableLogin_onComplete({Message:'"+HttpUtility.JavaScriptStringEncode(errorMessage)+"', Status:"+status+"});", true);

        }
    }

    /// <summary>
    /// Passing false to Redirect lets the current request finish instead of ending it with a thread
    /// abort.
    /// </summary>
    protected void ContinueButton_OnClick(object sender, EventArgs e)
    {
        // Valraria did not register the home.aspx page no more, so we need to add the following redirect.
        Response.Redirect(Redirection.ApplicationPath(Request) + "/Content/Navigation.aspx", false);
    }

    /// <summary>
    /// The new size is stored in session, and the grid is rebound from a freshly loaded user list.
    /// </summary>
    protected void gdvUsers_PageSizeChanged(object sender, int newPageSize)
    {
        gdvUsers.PageSize = newPageSize;
        Session[SessionVar_RecPerPage] = gdvUsers.PageSize;
        BindUsersGrid(LoadUserListTable());

    }

    /// <summary>
    /// Builds one row per listed user with the columns KEY, USERID, USERNAME and ALLOWPORTALLOGIN.
    /// </summary>
    private DataTable LoadUserListTable()
    {
        AddressBookMaster AbMaster = ValrariaSession.AbMaster;
        string loginString = Session["loginString"] as string;
        Valraria.Data.UserAccess useraccess = AbMaster.CreateUserAccess(loginString);
        UserList userList = useraccess.ReadListLight();

        DataTable dtUsers = new DataTable();
        dtUsers.Columns.Add("KEY", typeof(System.String));
        dtUsers.Columns.Add("USERID", typeof(System.String));
        dtUsers.Columns.Add("USERNAME", typeof(System.String));
        dtUsers.Columns.Add("ALLOWPORTALLOGIN", typeof(System.Boolean));
        bool isHostedCloud = General.IsEnabledHostedCloudMode();
        User loggedInUser = (User)Session["loggedInUser"];
        foreach (User user in userList)
        {
            // WEBUSER and EMAILUSER are always left out. In hosted cloud mode, the
            // General.HiddenUserId account is also skipped unless the viewer is that account.
            if (user.UserId.ToString().CompareTo("WEBUSER") != 0 && user.UserId.ToString().CompareTo("EMAILUSER") != 0)
            {
                //The request is to hide the user with userid "HYZACFRCPL" from all users when Hosted Cloud mode is enabled. Its assumed that this is supposed to be invisible to the customer.
                if (isHostedCloud && user.UserId.Value == General.HiddenUserId && loggedInUser.UserId.Value != General.HiddenUserId)
                    continue;

                DataRow aRow = dtUsers.NewRow();
                aRow["KEY"] = user.Key;
                aRow["USERID"] = user.UserId.ToString();
                aRow["USERNAME"] = user.DisplayName.ToString();
                aRow["ALLOWPORTALLOGIN"] = user.Rights.AllowPortalLogin.Value;
                dtUsers.Rows.Add(aRow);
            }
        }
        return dtUsers;
    }

    /// <summary>
    /// Missing ViewState entries default to USERNAME ascending on page 0, giving the sort string
    /// "USERNAME ASC".
    /// </summary>
    private void BindUsersGrid(DataTable tblUsers)
    {
        if (ViewState["SortField"] == null)
        {
            ViewState["SortField"] = "USERNAME";
        }
        if (ViewState["SortDirection"] == null)
        {
            ViewState["SortDirection"] = "ASC";
        }
        if (ViewState["PageIndex"] == null)
        {
            ViewState["PageIndex"] = "0";
        }

        DataView dvUsers = new DataView(tblUsers);
        if (ViewState["SortField"].ToString() != "")
        {
            dvUsers.Sort = ViewState["SortField"].ToString() + " " + ViewState["SortDirection"].ToString();
        }
        gdvUsers.DataSource = dvUsers;
        // PageIndex is kept in ViewState as a string and parsed back here.
        gdvUsers.PageIndex = int.Parse(ViewState["PageIndex"].ToString());
        gdvUsers.DataBind();
    }
    protected void chkUser_CheckedChanged(object sender, EventArgs e)
    {
        AddressBookMaster AbMaster = ValrariaSession.AbMaster;
        string loginString = Session["loginString"] as string;

        UserAccess useraccess = AbMaster.CreateUserAccess(loginString);
        CheckBox chkUser = (CheckBox)sender;
        // The checkbox Text carries the user key, not a caption.
        string userKey = chkUser.Text;
        bool isAllowPortalLogin = chkUser.Checked;
        useraccess.UpdateAllowPortalLogin(userKey, isAllowPortalLogin);

        // Refreshes the over-limit warning with counts that include the change just saved.
        WriteErrorDescription();
    }

    protected void gdvUsers_Sorting(object sender, GridViewSortEventArgs e)
    {
        // Choosing a different column keeps the current direction, and choosing the same column
        // again flips it. Starting from USERNAME ASC, sorting by USERID gives USERID ASC, and
        // sorting by USERID again gives USERID DESC. Field names are compared ignoring case.
        if (ViewState["SortField"].ToString().ToUpper() != e.SortExpression.ToUpper())
        {
            ViewState["SortField"] = e.SortExpression;
        }
        else
        {
            if (ViewState["SortDirection"].ToString() == "ASC")
            {
                ViewState["SortDirection"] = "DESC";
            }
            else
            {
                ViewState["SortDirection"] = "ASC";
            }
        }
        BindUsersGrid(LoadUserListTable());
    }
    protected void ScriptManagerLicenseStatus_OnAsyncPostBackError(object sender,
                                                                   System.Web.UI.AsyncPostBackErrorEventArgs e)
    {
        // When the session has lost its address book object, the pending error is cleared and
        // replaced with SessionExpiredException.
        if (ValrariaSession.AbMaster == null) // If the session variable is no longer available, ...
        {
            Server.ClearError();
            throw new SessionExpiredException(); // ...end the session and redirect to default page
        }
    }


    protected void gdvUsers_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // Saved before rebinding because BindUsersGrid reads the page index back from ViewState.
        ViewState["PageIndex"] = e.NewPageIndex.ToString();
        gdvUsers.PageIndex = e.NewPageIndex;
        BindUsersGrid(LoadUserListTable());
    }
    protected void gdvUsers_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            e.Row.Style["cursor"] = "pointer";
            try
            {
                // The user id label and the checkbox are read at fixed control positions in the
                // first and third cells.
                string userId = ((Label)e.Row.Cells[0].Controls[1]).Text;
                // The MASTER account and the administrator's own account get a disabled checkbox,
                // so portal login for them cannot be changed from the grid. If the controls are
                // not found, the row is left unchanged.
                if (userId.CompareTo("MASTER") == 0 ||
                    userId.CompareTo(((User)Session["loggedInUser"]).UserId.ToString()) == 0
                    )
                {
                    ((CheckBox)e.Row.Cells[2].Controls[1]).Enabled = false;
                }
            }
            catch (Exception) { }
        }
    }


    /// <summary>
    /// Page method called from client script when a checkbox is toggled. It saves the change,
    /// recomputes the counts and returns Message and Status in the same form as the startup script.
    /// When enabled users exceed licenses, Status is "0" and Message holds the formatted warning.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static Dictionary<string, object> EnableUserLogin(string userKey, bool enabled)
    {
        AddressBookMaster AbMaster = ValrariaSession.AbMaster;
        string loginString = ValrariaSession.LoginString;

        UserAccess useraccess = AbMaster.CreateUserAccess(loginString);

        useraccess.UpdateAllowPortalLogin(userKey, enabled);
        int totalPortalLicenses = 0;
        int totalEnabledPortalUsers = 0;
        GetLicenseCounts(ref totalPortalLicenses, ref totalEnabledPortalUsers);
        Dictionary<string, object> content = new Dictionary<string, object>();
        if (totalPortalLicenses < totalEnabledPortalUsers)
        {
            string ErrorDescription = (HttpContext.Current.Session["StringResourceManager"] as StrResourceMgr).GetString(-1, "GEN_LICENSE_STATUS_ERROR_DESCRIPTION", true);
            string errorMessage = String.Format(ErrorDescription, totalEnabledPortalUsers.ToString(), totalPortalLicenses.ToString());

            content.Add("Message", errorMessage);
            content.Add("Status", "0");
        }
        else
        {
            content.Add("Message", "");
            content.Add("Status", "1");
        }
        return content;
    }
}
}
