//------------------------------------------------------------------------------
// The controls of TrialStatus.aspx that its code uses; the markup declares them with these IDs.
//------------------------------------------------------------------------------

namespace RenvaZa {

public partial class TrialStatus {

    protected global::System.Web.UI.WebControls.Label lblTrialInfo;
    protected global::System.Web.UI.WebControls.Button btnContinue;
    protected global::System.Web.UI.WebControls.HiddenField hdfErrCode;
}
}
