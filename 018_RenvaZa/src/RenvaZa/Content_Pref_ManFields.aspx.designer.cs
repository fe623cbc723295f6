namespace RenvaZa
{
    public partial class Content_Pref_ManFields
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.UpdatePanel uppHead;

        protected global::System.Web.UI.WebControls.Image SectionImage;

        protected global::System.Web.UI.WebControls.Label SectionTitle;

        protected global::System.Web.UI.WebControls.Label SectionSubTitle;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divFormWrapper;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblFormHeader;

        protected global::System.Web.UI.WebControls.MultiView mtvButtons;

        protected global::System.Web.UI.WebControls.View vueBtnView;

        protected global::Valraria.Web.UI.ImageLinkButton btnModify;

        protected global::System.Web.UI.WebControls.View vueBtnEdit;

        protected global::Valraria.Web.UI.ImageLinkButton btnEditOK;

        protected global::Valraria.Web.UI.ImageLinkButton btnEditCancel;

        protected global::System.Web.UI.UpdatePanel uppBody;

        protected global::System.Web.UI.WebControls.Panel panManFields;

        protected global::System.Web.UI.WebControls.TreeView tvwManFields;

        protected global::System.Web.UI.WebControls.Button btnMandatory;

        protected global::System.Web.UI.WebControls.Button btnOptional;

        protected global::System.Web.UI.WebControls.HiddenField hidTreeStatus;
    }
}
