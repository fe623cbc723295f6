namespace Campaigns
{
    public partial class Redirect
    {
        protected global::System.Web.UI.WebControls.Panel panelUnsubscribe;
        protected global::System.Web.UI.WebControls.Label MessageText;
        protected global::System.Web.UI.WebControls.Label MessageText1;
        protected global::System.Web.UI.WebControls.Panel panelEmailPreference;
        protected global::System.Web.UI.WebControls.Label Title;
        protected global::System.Web.UI.WebControls.Table MainTable;
        protected global::System.Web.UI.WebControls.Label Name;
        protected global::System.Web.UI.WebControls.Label NameTxt;
        protected global::System.Web.UI.WebControls.Label Email;
        protected global::System.Web.UI.WebControls.Label EmailTxt;
        protected global::System.Web.UI.WebControls.Label NotificationTxt1;
        protected global::System.Web.UI.WebControls.CheckBoxList EmailType;
        protected global::System.Web.UI.WebControls.Label NotificationTxt2;
        protected global::System.Web.UI.WebControls.Label endLine;
        protected global::System.Web.UI.WebControls.Button btnSubmit;
    }
}
