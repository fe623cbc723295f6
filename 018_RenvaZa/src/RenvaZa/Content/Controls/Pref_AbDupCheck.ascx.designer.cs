namespace RenvaZa.Content.Controls
{
	public partial class Pref_AbDupCheck
	{
		protected global::System.Web.UI.WebControls.HiddenField hdfCtrlMode;
		protected global::System.Web.UI.WebControls.CheckBox ckCheckDups;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblCheckDupsText;
		protected global::System.Web.UI.WebControls.Label lblDupList;
		protected global::RenvaZa.Controls.DropDownListEx ddlDupList;
		protected global::System.Web.UI.WebControls.Label lblFldToMatchs;
		protected global::System.Web.UI.WebControls.MultiView mtvMatchLists;
		protected global::System.Web.UI.WebControls.View vueList1;
		protected global::System.Web.UI.WebControls.Label lblList1_1stField;
		protected global::RenvaZa.Controls.DropDownListEx ddlList1_1stField;
		protected global::System.Web.UI.WebControls.Label lblList1_2ndField;
		protected global::RenvaZa.Controls.DropDownListEx ddlList1_2ndField;
		protected global::System.Web.UI.WebControls.Label lblList1_3rdField;
		protected global::RenvaZa.Controls.DropDownListEx ddlList1_3rdField;
		protected global::System.Web.UI.WebControls.View vueList2;
		protected global::System.Web.UI.WebControls.Label lblList2_1stField;
		protected global::RenvaZa.Controls.DropDownListEx ddlList2_1stField;
		protected global::System.Web.UI.WebControls.Label lblList2_2ndField;
		protected global::RenvaZa.Controls.DropDownListEx ddlList2_2ndField;
		protected global::System.Web.UI.WebControls.Label lblList2_3rdField;
		protected global::RenvaZa.Controls.DropDownListEx ddlList2_3rdField;
		protected global::System.Web.UI.WebControls.View vueList3;
		protected global::System.Web.UI.WebControls.Label lblList3_1stField;
		protected global::RenvaZa.Controls.DropDownListEx ddlList3_1stField;
		protected global::System.Web.UI.WebControls.Label lblList3_2ndField;
		protected global::RenvaZa.Controls.DropDownListEx ddlList3_2ndField;
		protected global::System.Web.UI.WebControls.Label lblList3_3rdField;
		protected global::RenvaZa.Controls.DropDownListEx ddlList3_3rdField;
		protected global::System.Web.UI.WebControls.CheckBox ckAllowPartialMatch;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblAllowPartialMatchText;
		protected global::System.Web.UI.WebControls.Label lblDupEnterBy;
		protected global::RenvaZa.Controls.DropDownListEx ddlDupEnteredBy;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMessage;
	}
}
