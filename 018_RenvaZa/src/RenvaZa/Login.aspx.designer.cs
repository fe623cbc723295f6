namespace RenvaZa
{
    public partial class LoginPage
    {
        protected global::System.Web.UI.HtmlControls.HtmlTitle pageTitle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hidBrowserTimezoneOffSet;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hidClientDate;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hidCustomerID;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hidUrl;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hidSSoTxt;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hisIsSamlLogin;
        protected global::System.Web.UI.WebControls.Image logoImage;
        protected global::System.Web.UI.WebControls.Panel panelMain;
        protected global::System.Web.UI.WebControls.DropDownList cmbAbList;
        protected global::System.Web.UI.WebControls.Label txtAbHardcode;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden ntAbHardCodeKey;
        protected global::System.Web.UI.WebControls.TextBox LoginName;
        protected global::System.Web.UI.WebControls.TextBox LoginPassword;
        protected global::System.Web.UI.WebControls.CheckBox cbRememberMe;
        protected global::System.Web.UI.WebControls.DropDownList GoToPage;
        protected global::System.Web.UI.WebControls.ImageButton btnLogin;
        protected global::System.Web.UI.WebControls.Button smalbtn;
        protected global::System.Web.UI.WebControls.Label TrialLabel;
        protected global::System.Web.UI.WebControls.Label ErrorLabel;
        protected global::System.Web.UI.WebControls.Panel panelNT;
        protected global::System.Web.UI.WebControls.Label NtLoginMessage;
        protected global::System.Web.UI.WebControls.TextBox LoginNameNt;
        protected global::System.Web.UI.WebControls.TextBox LoginPasswordNt;
        protected global::System.Web.UI.WebControls.ImageButton btnLoginNt;
        protected global::System.Web.UI.WebControls.ImageButton btnCancelNt;
        protected global::System.Web.UI.WebControls.Label ErrorLabelNt;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pwBox;
        protected global::System.Web.UI.WebControls.Label pwTitile;
        protected global::System.Web.UI.WebControls.Label pwBody;
        protected global::System.Web.UI.WebControls.Label pwFooter;
    }
}
