//------------------------------------------------------------------------------
// The controls of LicenseStatus.aspx that its code uses; the markup declares them with these IDs.
//------------------------------------------------------------------------------

namespace RenvaZa {

public partial class LicenseStatus {

    protected global::System.Web.UI.WebControls.Label SectionTitle;
    protected global::System.Web.UI.WebControls.Label SectionSubTitle;
    protected global::System.Web.UI.WebControls.Label ErrorHeader;
    protected global::System.Web.UI.WebControls.Label ErrorDescription;
    protected global::System.Web.UI.WebControls.Label DatabaseNameLabel;
    protected global::System.Web.UI.WebControls.Label CurrentUserLabel;
    protected global::System.Web.UI.WebControls.Label CurrentDateLabel;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblAdmin;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblDate;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblCurrUser;
    protected global::System.Web.UI.WebControls.Panel panelErrorDescription;
    protected global::System.Web.UI.WebControls.GridView gdvUsers;
    protected global::System.Web.UI.WebControls.Button ContinueButton;
}
}
