namespace RenvaZa.Dialogs
{
	public partial class SelectMergeFieldsDlg
	{
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl title;
		protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
		protected global::System.Web.UI.WebControls.HiddenField hidFieldValForKF1;
		protected global::System.Web.UI.WebControls.HiddenField hidFieldValForKF2;
		protected global::System.Web.UI.WebControls.HiddenField hidFieldValForKF3;
		protected global::System.Web.UI.WebControls.HiddenField hidForKeyField;
		protected global::System.Web.UI.WebControls.HiddenField hidOpenedFrom;
		protected global::System.Web.UI.WebControls.HiddenField hidIsModify;
		protected global::System.Web.UI.WebControls.RadioButtonList rblOwnerType;
		protected global::System.Web.UI.WebControls.ListBox FieldsList;
		protected global::System.Web.UI.WebControls.PlaceHolder IFramePlaceHolder;
		protected global::System.Web.UI.WebControls.TextBox SelectedMergeField;
		protected global::System.Web.UI.WebControls.Button OkButton;
		protected global::System.Web.UI.WebControls.Button CancelButton;
	}
}
