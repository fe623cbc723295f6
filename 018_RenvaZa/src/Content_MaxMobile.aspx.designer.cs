//------------------------------------------------------------------------------
// The controls of Content/MaxMobile.aspx that its code uses; the markup declares them with these IDs.
//------------------------------------------------------------------------------

namespace RenvaZa {

public partial class Content_MaxMobile {

    protected global::System.Web.UI.WebControls.Label SectionTitle;
    protected global::System.Web.UI.WebControls.Label SectionSubTitle;
    protected global::System.Web.UI.WebControls.MultiView mtvPages;
    protected global::System.Web.UI.WebControls.View vueViewPage;
    protected global::System.Web.UI.WebControls.View vueEditPage;
    protected global::System.Web.UI.WebControls.View vueAdvancedPage;
    protected global::System.Web.UI.WebControls.Label lblViewLicenseMsg;
    protected global::System.Web.UI.WebControls.Label lblViewSyncUrlTitle;
    protected global::System.Web.UI.WebControls.Label lblViewSyncUrl;
    protected global::System.Web.UI.WebControls.Label lblViewUsersTitle;
    protected global::System.Web.UI.WebControls.TextBox txtViewSyncUrl;
    protected global::System.Web.UI.WebControls.GridView gdvViewSelUsers;
    protected global::Valraria.Web.UI.ImageLinkButton btnModify;
    protected global::System.Web.UI.WebControls.Label lblEditMsgEx;
    protected global::System.Web.UI.WebControls.Label lblEditLicenseMsg;
    protected global::System.Web.UI.WebControls.Label lblEditSyncUrlTitle;
    protected global::System.Web.UI.WebControls.Label lblEditSyncUrl;
    protected global::System.Web.UI.WebControls.Label lblEditUserTitle;
    protected global::System.Web.UI.WebControls.Label lblEditUserAvaTitle;
    protected global::System.Web.UI.WebControls.Label lblEditUserSelTitle;
    protected global::System.Web.UI.WebControls.TextBox txtEditSyncUrl;
    protected global::RenvaZa.Controls_UserTreeCtrl utvUsers;
    protected global::System.Web.UI.WebControls.GridView gdvEditSelUsers;
    protected global::System.Web.UI.WebControls.HiddenField hdfEditSelAllState;
    protected global::System.Web.UI.WebControls.HiddenField hidSelectedKey;
    protected global::Valraria.Web.UI.ImageLinkButton btnEditAdd;
    protected global::Valraria.Web.UI.ImageLinkButton btnEditRemove;
    protected global::Valraria.Web.UI.ImageLinkButton btnEditSelAll;
    protected global::Valraria.Web.UI.ImageLinkButton btnEditInit;
    protected global::Valraria.Web.UI.ImageLinkButton btnEditOK;
    protected global::Valraria.Web.UI.ImageLinkButton btnEditCancel;
    protected global::System.Web.UI.WebControls.Label lblAdvTitle;
    protected global::System.Web.UI.WebControls.Label lblAdvGwName;
    protected global::System.Web.UI.WebControls.Label lblAdvGwIP;
    protected global::System.Web.UI.WebControls.Label lblAdvGwPort;
    protected global::System.Web.UI.WebControls.Label lblAdvApnName;
    protected global::System.Web.UI.WebControls.Label lblAdvApnPwd;
    protected global::System.Web.UI.WebControls.Label lblAdvNoteMsg;
    protected global::System.Web.UI.WebControls.TextBox txtAdvGwName;
    protected global::System.Web.UI.WebControls.TextBox txtAdvGwIP;
    protected global::System.Web.UI.WebControls.TextBox txtAdvGwPort;
    protected global::System.Web.UI.WebControls.TextBox txtAdvApnName;
    protected global::System.Web.UI.WebControls.TextBox txtAdvApnPwd;
    protected global::Valraria.Web.UI.ImageLinkButton btnAdvOK;
    protected global::Valraria.Web.UI.ImageLinkButton btnAdvCancel;
}
}
