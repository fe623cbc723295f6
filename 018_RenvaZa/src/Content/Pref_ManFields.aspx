<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Content_Pref_ManFields" MasterPageFile="~/LeftPanelMenu.master" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:Content ID="PageContent" ContentPlaceHolderID="MaxAdminPageContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true"></asp:ScriptManager>
    <asp:UpdatePanel ID="uppHead" runat="server">
      <ContentTemplate>
      </ContentTemplate>
    </asp:UpdatePanel>
    <asp:Image ID="SectionImage" runat="server"></asp:Image>
    <asp:Label ID="SectionTitle" runat="server"></asp:Label>
    <asp:Label ID="SectionSubTitle" runat="server"></asp:Label>
    <div id="divFormWrapper" runat="server"></div>
    <span id="lblFormHeader" runat="server"></span>
    <asp:MultiView ID="mtvButtons" runat="server">
      <asp:View ID="vueBtnView" runat="server">
        <vw:ImageLinkButton ID="btnModify" runat="server"></vw:ImageLinkButton>
      </asp:View>
      <asp:View ID="vueBtnEdit" runat="server">
        <vw:ImageLinkButton ID="btnEditOK" runat="server" OnClick="btnEditOK_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnEditCancel" runat="server" OnClick="btnEditCancel_Click"></vw:ImageLinkButton>
        <asp:UpdatePanel ID="uppBody" runat="server">
          <ContentTemplate>
          </ContentTemplate>
        </asp:UpdatePanel>
        <asp:Panel ID="panManFields" runat="server"></asp:Panel>
        <asp:TreeView ID="tvwManFields" runat="server" OnSelectedNodeChanged="tvwManFields_SelectedNodeChanged"></asp:TreeView>
        <asp:Button ID="btnMandatory" runat="server" OnClick="btnMandatory_Click"></asp:Button>
        <asp:Button ID="btnOptional" runat="server" OnClick="btnOptional_Click"></asp:Button>
        <asp:HiddenField ID="hidTreeStatus" runat="server"></asp:HiddenField>
      </asp:View>
    </asp:MultiView>
</asp:Content>
