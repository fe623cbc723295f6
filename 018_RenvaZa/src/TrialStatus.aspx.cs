/*
 * Shows the trial or grace-period state reported by the licensing API, then either lets the user
 * continue or stops them. An error result shows a maintenance message or redirects to
 * Default.aspx. Otherwise the first request formats the day count into a resource message.
 * btnContinue_Click marks the page as passed in session before redirecting.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using RenvaZa;

using Valraria.License;

namespace RenvaZa {
public partial class TrialStatus : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        LicenseControl license = new LicenseControl();
        license.Init(true);
        int errorCode;
        int licenseServerCount;
        int licenseServerMode;
        int trialStatus = license.LicenseManagerGetType(out errorCode, out licenseServerCount, out licenseServerMode);
        if (trialStatus == (int)TrialMode.ERROR)
        {
            if (license.GetMaintenanceDirty() == 1) //unable to assume eval status
            {
                string MSG_Not_Communicating_License_Server = (string)Resources.RenvaZa.GEN_ERROR_NO_MAINTENANCE;
                lblTrialInfo.Text = MSG_Not_Communicating_License_Server;
                btnContinue.Visible = false;
                return;
            }
            Response.Redirect(Redirection.ApplicationPath(Request) + "/Default.aspx");
            return;
        }

        if (!IsPostBack)
        {
            // The day count comes from licenseServerMode during the trial and from
            // licenseServerCount during the grace period.
            long days = licenseServerMode;
            long errCode = errorCode;

            this.Title = Resources.RenvaZa.GEN_TrialStatus_Title;
            
            string pattern = Resources.PortalShared.MSG_TrialInfo;
            string PrePattern = Resources.PortalShared.MSG_TrialInfo_Over;
            if (trialStatus == (int)TrialMode.GRACE_PERIOD)
            {
                days = licenseServerCount; pattern = Resources.PortalShared.MSG_GracePeriodInfo;
                PrePattern = Resources.PortalShared.MSG_GracePeriodInfo_Over;
            }

            // A positive licenseServerCount selects the message with Continue. Otherwise the over
            // message is shown and Continue is hidden.
            if (licenseServerCount > 0)
            {
                lblTrialInfo.Text = string.Format(pattern, days, errCode);
                btnContinue.Text = Resources.PortalShared.GEN_Continue;
            }
            else
            {
                lblTrialInfo.Text = string.Format(PrePattern, days);
                btnContinue.Visible = false;
            }

            // Stored one below the reported code, so an errorCode of 3 is written as "2".
            hdfErrCode.Value = (errCode - 1).ToString();
        }
    }
    protected void btnContinue_Click(object sender, EventArgs e)
    {
        Session["__IsPassedTrialStatusPage__"] = (bool)true;
        Response.Redirect(Redirection.ApplicationPath(Request) + "/Default.aspx");
    }
}
}
