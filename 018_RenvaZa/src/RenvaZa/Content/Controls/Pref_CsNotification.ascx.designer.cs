namespace RenvaZa.Content.Controls
{
    public partial class Pref_CsNotification
    {
        protected global::System.Web.UI.WebControls.Label lblTemplates;

        protected global::System.Web.UI.WebControls.GridView gdvActionTemplates;

        protected global::RenvaZa.Controls.CheckBoxEx ckNotifyAb;

        protected global::RenvaZa.Controls.CheckBoxEx ckCopyPartner;
    }
}
