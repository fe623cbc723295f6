/*
 * Base page for the admin content pages. On every load it checks that the session is still live,
 * renews the login token when needed, records the user's last access, and works out which content,
 * form and entry the request targets. base.OnLoad runs last, so the Load handlers of derived pages
 * already see ABMaster, LoginString, CurrentUser and ContentID filled in. Each Create...Access
 * helper passes the current LoginString to an ABMaster factory, so they are meant to be used only
 * after OnLoad.
 */
using System;
using System.Web.UI;
using RenvaZa;
using System.Web;
using Valraria.Authentication;
using Valraria.Web;
using Valraria.Data;


/// <summary>
/// Base Class for All Admin Content Pages
/// </summary>
namespace RenvaZa {
public class MaxAdminContentPage : System.Web.UI.Page
{
    /// <summary>
    /// Context fields set in OnLoad; derived pages read them during their own load and later
    /// events.
    /// </summary>
    protected string ContentID;
    protected string FormID;
    protected string EntryKey;
    protected string ContentImageUrl;
    protected AddressBookMaster ABMaster;
    protected StrResourceMgr StrResMgr;
    protected string LoginString;
    protected Valraria.Data.User CurrentUser;

    public MaxAdminContentPage()
    {
        ContentID = string.Empty;
    }

    protected override void OnPreInit(EventArgs e)
    {
        base.OnPreInit(e);
    }

    protected override void OnLoad(EventArgs e)
    {
        // Throwing here stops the load before any field is used with a dead session.
        if (ValrariaSession.AbMaster == null || Session["loginString"] == null) // If the session variable is no longer available, ...
            throw new SessionExpiredException();  // ...end the session and redirect to default page

        ABMaster = ValrariaSession.AbMaster;
        StrResMgr = (StrResourceMgr)Session["StringResourceManager"];
        LoginString = Session["loginString"] as string;

        // refresh the token
        bool useNTAuthentication = (bool)HttpContext.Current.Session["USE_NT_AUTHENTICATION"];
        TokenManager tokenManager = ValrariaSession.GetTokenManager(useNTAuthentication, HttpContext.Current.Application);
        Valraria.Web.HashSaltTokenRefresh hashSaltTokenRefresh = new HashSaltTokenRefresh();
        // Besides the user id, this call fills the database, server, app id and vendor id through
        // out parameters. A null user id sends the code down the renewal path below.
        hashSaltTokenRefresh.UserId = tokenManager.GetUserIdentity(LoginString, out hashSaltTokenRefresh.Database, out hashSaltTokenRefresh.Server, out hashSaltTokenRefresh.AppId, out hashSaltTokenRefresh.VendorId);
        if (hashSaltTokenRefresh.UserId == null)
        {
            // token was invalid, create anew
            hashSaltTokenRefresh = (HashSaltTokenRefresh)Session["HashSaltTokenRefresh"];
            //make a new token
            string loginString = tokenManager.GetToken(hashSaltTokenRefresh.UserId, hashSaltTokenRefresh.Database, hashSaltTokenRefresh.Server, hashSaltTokenRefresh.AppId, hashSaltTokenRefresh.VendorId, useNTAuthentication);
            // The new token is built from the identity stored in session under
            // HashSaltTokenRefresh. It is written to both the field and the session so that later
            // requests and the factory helpers use it.
            LoginString = loginString;
            Session["loginString"] = loginString;
        }
        CurrentUser = (Valraria.Data.User)Session["loggedInUser"];
        FormID = string.Empty;

        // Uses the possibly renewed LoginString, so this must follow the token step.
        ABMaster.LogUserLastAccess(CurrentUser.Key, "MA_EMPADMIN", Session.SessionID, Session.Timeout, LoginString);

        // Pick up required context information

        if (Request["cid"] != null)
        {
            // A cid on the query string is written into session, and the session value is read
            // back below. A cid given once therefore keeps applying to later requests that omit
            // it.
            ContentID = Request["cid"];

            // Setup required session vars
            Session["MaxAdminContentID"] = ContentID;
        }

        if (Request["formid"] != null)
        {
            // entrykey is read only when formid is also present; otherwise FormID stays the empty
            // string set above.
            FormID = Request["formid"];

            if (Request["entrykey"] != null)
                EntryKey = Request["entrykey"];
        }

        if (Session["MaxAdminContentID"] != null)
            ContentID = Session["MaxAdminContentID"] as string;

        // Calling the base last raises the Load event, so derived Page_Load handlers run after the
        // fields above are set.
        base.OnLoad(e);
    }

    /// <summary>
    /// Each helper from here down passes the current LoginString to an ABMaster factory, so it
    /// relies on OnLoad having set both.
    /// </summary>
    protected AbEntryAccess CreateAbEntryAccess()
    {
        return ABMaster.CreateAbEntryAccess(LoginString);
    }

    protected AppointmentAccess CreateAppointmentAccess()
    {
        return ABMaster.CreateAppointmentAccess(LoginString);
    }

    protected CampaignAccess CreateCampaignAccess()
    {
        return ABMaster.CreateCampaignAccess(LoginString);
    }

    protected ColumnSetupAccess CreateColumnSetupAccess()
    {
        return ABMaster.CreateColumnSetupAccess(LoginString);
    }

    protected ConfigSettingAccess CreateConfigSettingAccess()
    {
        return ABMaster.CreateConfigSettingAccess(LoginString);
    }

    protected CSCaseAccess CreateCSCaseAccess()
    {
        return ABMaster.CreateCSCaseAccess(LoginString);
    }

    protected DetailFieldAccess CreateDetailFieldAccess()
    {
        return ABMaster.CreateDetailFieldAccess(LoginString);
    }

    protected EmailAccess CreateEmailAccess()
    {
        return ABMaster.CreateEmailAccess(LoginString);
    }

    protected GroupAccess CreateGroupAccess()
    {
        return ABMaster.CreateGroupAccess(LoginString);
    }

    protected RightAccess CreateRightAccess()
    {
        return ABMaster.CreateRightAccess(LoginString);
    }

    protected OpportunityAccess CreateOpportunityAccess()
    {
        return ABMaster.CreateOpportunityAccess(LoginString);
    }

    protected SalesProcessAccess CreateSalesProcessAccess()
    {
        return ABMaster.CreateSalesProcessAccess(LoginString);
    }

    protected OptionAccess CreateOptionAccess()
    {
        return ABMaster.CreateOptionAccess(LoginString);
    }

    protected ResourceAccess CreateResourceAccess()
    {
        return ABMaster.CreateResourceAccess(LoginString);
    }

    protected TeamAccess CreateTeamAccess()
    {
        return ABMaster.CreateTeamAccess(LoginString);
    }

    protected UdfAccess CreateUdfAccess()
    {
        return ABMaster.CreateUdfAccess(LoginString);
    }

    protected UserAccess CreateUserAccess()
    {
        return ABMaster.CreateUserAccess(LoginString);
    }

    protected QuotaAccess CreateQuotaAccess()
    {
        return ABMaster.CreateQuotaAccess(LoginString);
    }

    protected MandatoryFieldsAccess CreateMandatoryFieldsAccess()
    {
        return ABMaster.CreateMandatoryFieldsAccess(LoginString);
    }

    protected MonitoringRuleAccess CreateNotificationRuleAccess()
    {
        return ABMaster.CreateMonitoringRuleAccess(LoginString);
    }

    protected EmailProfileAccess CreateEmailProfileAccess()
    {
        return ABMaster.CreateEmailProfileAccess(LoginString);
    }
}
}
