namespace RenvaZa {
public partial class Content_Groups
{
    protected global::System.Web.UI.ScriptManager ScriptManager1;

    protected global::System.Web.UI.WebControls.Image SectionImage;

    protected global::System.Web.UI.WebControls.Label SectionTitle;

    protected global::System.Web.UI.WebControls.Label SectionSubTitle;

    protected global::System.Web.UI.UpdatePanel GroupList;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblTeamList;

    protected global::System.Web.UI.WebControls.Panel panHeader_Action;

    protected global::Valraria.Web.UI.ImageLinkButton btnAdd;

    protected global::Valraria.Web.UI.ImageLinkButton btnDelete;

    protected global::System.Web.UI.WebControls.Panel panHeader_Message;

    protected global::System.Web.UI.WebControls.Label lblDelMsg;

    protected global::Valraria.Web.UI.ImageLinkButton btnDelMsgYes;

    protected global::Valraria.Web.UI.ImageLinkButton btnDelMsgNo;

    protected global::System.Web.UI.WebControls.GridView gdvGroups;

    protected global::System.Web.UI.WebControls.Label lblErrMsg;
}
}
