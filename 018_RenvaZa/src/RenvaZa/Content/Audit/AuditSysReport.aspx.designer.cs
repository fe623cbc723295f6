namespace RenvaZa.Content.Audit
{
    public partial class AuditSysReport
    {
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hidAPIURL;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.PlaceHolder ScriptPlaceHolder;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hidAuditSystemTable;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hidAuditSystemHeader;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hidAuditSystemExtraInfo;
        protected global::System.Web.UI.WebControls.Panel panelAuditReport;
        protected global::System.Web.UI.WebControls.Table AuditSystemReportHeader;
        protected global::System.Web.UI.WebControls.Button exportExcelBtn;
        protected global::System.Web.UI.WebControls.Label Title;
        protected global::System.Web.UI.WebControls.Label creationDate;
        protected global::System.Web.UI.WebControls.Table AuditSystemReportToolbar;
        protected global::System.Web.UI.WebControls.Label FilterActionlbl;
        protected global::System.Web.UI.WebControls.DropDownList FilterActionDrop;
        protected global::System.Web.UI.WebControls.Label dateRange;
        protected global::System.Web.UI.WebControls.Label dateRangeDes;
        protected global::System.Web.UI.WebControls.Label filtermsg;
        protected global::System.Web.UI.WebControls.Label user;
        protected global::System.Web.UI.WebControls.Label userDes;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AuditSystemReportDiv;
        protected global::System.Web.UI.WebControls.Table AuditSystemReport;
        protected global::System.Web.UI.WebControls.Label changedDate;
        protected global::System.Web.UI.WebControls.Label changedby;
        protected global::System.Web.UI.WebControls.Label action;
        protected global::System.Web.UI.WebControls.Label objectCol;
        protected global::System.Web.UI.WebControls.Label entry;
        protected global::System.Web.UI.WebControls.Label field;
        protected global::System.Web.UI.WebControls.Label valueChanged;
    }
}
