<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Content_MaxMobile" MasterPageFile="~/LeftPanelMenu.master" %>
<%@ Register Src="~/Controls/UserTreeCtrl.ascx" TagPrefix="uc" TagName="Controls_UserTreeCtrl" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:Content ID="PageContent" ContentPlaceHolderID="MaxAdminPageContent" runat="server">
    <asp:ScriptManager ID="ScriptManagerPage" runat="server" EnablePageMethods="true"></asp:ScriptManager>
    <asp:Label ID="SectionTitle" runat="server"></asp:Label>
    <asp:Label ID="SectionSubTitle" runat="server"></asp:Label>
    <asp:MultiView ID="mtvPages" runat="server">
      <asp:View ID="vueViewPage" runat="server"></asp:View>
      <asp:View ID="vueEditPage" runat="server"></asp:View>
      <asp:View ID="vueAdvancedPage" runat="server">
        <asp:Label ID="lblViewLicenseMsg" runat="server"></asp:Label>
        <asp:Label ID="lblViewSyncUrlTitle" runat="server"></asp:Label>
        <asp:Label ID="lblViewSyncUrl" runat="server"></asp:Label>
        <asp:Label ID="lblViewUsersTitle" runat="server"></asp:Label>
        <asp:TextBox ID="txtViewSyncUrl" runat="server"></asp:TextBox>
        <asp:GridView ID="gdvViewSelUsers" runat="server">
          <Columns>
            <asp:TemplateField>
              <ItemTemplate>
                <asp:HiddenField ID="hdfEditUserKey" runat="server"></asp:HiddenField>
                <asp:CheckBox ID="ckEditUser" runat="server"></asp:CheckBox>
                <asp:HiddenField ID="hdfEditUserEmail" runat="server"></asp:HiddenField>
                <asp:Label ID="lblEditUserName" runat="server"></asp:Label>
                <asp:LinkButton ID="btnViewModify" runat="server" OnClick="btnViewModify_Click"></asp:LinkButton>
                <asp:LinkButton ID="btnEditAdvSet" runat="server" OnClick="btnEditAdvSet_Click"></asp:LinkButton>
              </ItemTemplate>
            </asp:TemplateField>
          </Columns>
        </asp:GridView>
        <vw:ImageLinkButton ID="btnModify" runat="server"></vw:ImageLinkButton>
        <asp:Label ID="lblEditMsgEx" runat="server"></asp:Label>
        <asp:Label ID="lblEditLicenseMsg" runat="server"></asp:Label>
        <asp:Label ID="lblEditSyncUrlTitle" runat="server"></asp:Label>
        <asp:Label ID="lblEditSyncUrl" runat="server"></asp:Label>
        <asp:Label ID="lblEditUserTitle" runat="server"></asp:Label>
        <asp:Label ID="lblEditUserAvaTitle" runat="server"></asp:Label>
        <asp:Label ID="lblEditUserSelTitle" runat="server"></asp:Label>
        <asp:TextBox ID="txtEditSyncUrl" runat="server"></asp:TextBox>
        <uc:Controls_UserTreeCtrl ID="utvUsers" runat="server"></uc:Controls_UserTreeCtrl>
        <asp:GridView ID="gdvEditSelUsers" runat="server">
          <Columns>
            <asp:TemplateField>
              <ItemTemplate>
                <asp:HiddenField ID="hdfEditUserKey" runat="server"></asp:HiddenField>
                <asp:CheckBox ID="ckEditUser" runat="server"></asp:CheckBox>
                <asp:HiddenField ID="hdfEditUserEmail" runat="server"></asp:HiddenField>
                <asp:Label ID="lblEditUserName" runat="server"></asp:Label>
                <asp:LinkButton ID="btnViewModify" runat="server" OnClick="btnViewModify_Click"></asp:LinkButton>
                <asp:LinkButton ID="btnEditAdvSet" runat="server" OnClick="btnEditAdvSet_Click"></asp:LinkButton>
              </ItemTemplate>
            </asp:TemplateField>
          </Columns>
        </asp:GridView>
        <asp:HiddenField ID="hdfEditSelAllState" runat="server"></asp:HiddenField>
        <asp:HiddenField ID="hidSelectedKey" runat="server"></asp:HiddenField>
        <vw:ImageLinkButton ID="btnEditAdd" runat="server" OnClick="btnEditAdd_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnEditRemove" runat="server" OnClick="btnEditRemove_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnEditSelAll" runat="server" OnClick="btnEditSelAll_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnEditInit" runat="server" OnClick="btnEditInit_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnEditOK" runat="server" OnClick="btnEditOK_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnEditCancel" runat="server" OnClick="btnEditCancel_Click"></vw:ImageLinkButton>
        <asp:Label ID="lblAdvTitle" runat="server"></asp:Label>
        <asp:Label ID="lblAdvGwName" runat="server"></asp:Label>
        <asp:Label ID="lblAdvGwIP" runat="server"></asp:Label>
        <asp:Label ID="lblAdvGwPort" runat="server"></asp:Label>
        <asp:Label ID="lblAdvApnName" runat="server"></asp:Label>
        <asp:Label ID="lblAdvApnPwd" runat="server"></asp:Label>
        <asp:Label ID="lblAdvNoteMsg" runat="server"></asp:Label>
        <asp:TextBox ID="txtAdvGwName" runat="server"></asp:TextBox>
        <asp:TextBox ID="txtAdvGwIP" runat="server"></asp:TextBox>
        <asp:TextBox ID="txtAdvGwPort" runat="server"></asp:TextBox>
        <asp:TextBox ID="txtAdvApnName" runat="server"></asp:TextBox>
        <asp:TextBox ID="txtAdvApnPwd" runat="server"></asp:TextBox>
        <vw:ImageLinkButton ID="btnAdvOK" runat="server" OnClick="btnAdvOK_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnAdvCancel" runat="server" OnClick="btnAdvCancel_Click"></vw:ImageLinkButton>
      </asp:View>
    </asp:MultiView>
</asp:Content>
