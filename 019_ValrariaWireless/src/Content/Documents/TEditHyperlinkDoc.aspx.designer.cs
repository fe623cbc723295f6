namespace Valraria.Wireless.Content.Documents
{
    public partial class TEditHyperlinkDoc
    {
        protected global::System.Web.UI.HtmlControls.HtmlAnchor A2;
        protected global::System.Web.UI.HtmlControls.HtmlForm formModifyHyperlinkDoc;
        protected global::System.Web.UI.WebControls.Literal erMsg;
        protected global::System.Web.UI.HtmlControls.HtmlInputText docName;
        protected global::System.Web.UI.HtmlControls.HtmlInputText dochyperlink;
        protected global::System.Web.UI.HtmlControls.HtmlTextArea tDesc;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden textSelectedOwner;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden textSelectedRead;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden textSelectedDate;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden textSelectedTime;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden textSelectedCategory;
    }
}
