<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Content_Groups" MasterPageFile="~/LeftPanelMenu.master" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:Content ID="PageContent" ContentPlaceHolderID="MaxAdminPageContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true"></asp:ScriptManager>
    <asp:Image ID="SectionImage" runat="server"></asp:Image>
    <asp:Label ID="SectionTitle" runat="server"></asp:Label>
    <asp:Label ID="SectionSubTitle" runat="server"></asp:Label>
    <asp:UpdatePanel ID="GroupList" runat="server">
      <ContentTemplate>
      </ContentTemplate>
    </asp:UpdatePanel>
    <span id="lblTeamList" runat="server"></span>
    <asp:Panel ID="panHeader_Action" runat="server"></asp:Panel>
    <vw:ImageLinkButton ID="btnAdd" runat="server" OnClick="btnAdd_Click"></vw:ImageLinkButton>
    <vw:ImageLinkButton ID="btnDelete" runat="server" OnClick="btnDelete_Click"></vw:ImageLinkButton>
    <asp:Panel ID="panHeader_Message" runat="server"></asp:Panel>
    <asp:Label ID="lblDelMsg" runat="server"></asp:Label>
    <vw:ImageLinkButton ID="btnDelMsgYes" runat="server" OnClick="btnDelMsgYes_Click"></vw:ImageLinkButton>
    <vw:ImageLinkButton ID="btnDelMsgNo" runat="server" OnClick="btnDelMsgNo_Click"></vw:ImageLinkButton>
    <asp:GridView ID="gdvGroups" runat="server">
      <Columns>
        <asp:TemplateField>
          <ItemTemplate>
            <asp:CheckBox ID="chkSelect" runat="server"></asp:CheckBox>
            <asp:HiddenField ID="hdfGroupKey" runat="server"></asp:HiddenField>
            <asp:LinkButton ID="lnbName" runat="server" OnClick="lnbName_Click"></asp:LinkButton>
            <asp:CheckBox ID="chkGroup" runat="server" OnCheckedChanged="chkGroup_CheckedChanged"></asp:CheckBox>
          </ItemTemplate>
        </asp:TemplateField>
      </Columns>
    </asp:GridView>
    <asp:Label ID="lblErrMsg" runat="server"></asp:Label>
</asp:Content>
