<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Content_TeamDetails" MasterPageFile="~/LeftPanelMenu.master" %>
<%@ Register Src="~/Controls/GroupTeamListCtrl.ascx" TagPrefix="uc" TagName="Controls_GroupTeamListCtrl" %>
<%@ Register Src="~/Controls/PageTabs.ascx" TagPrefix="uc" TagName="Controls_PageTabs" %>
<%@ Register Src="~/Controls/UserTreeCtrl.ascx" TagPrefix="uc" TagName="Controls_UserTreeCtrl" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:Content ID="PageContent" ContentPlaceHolderID="MaxAdminPageContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true"></asp:ScriptManager>
    <asp:Image ID="SectionImage" runat="server"></asp:Image>
    <asp:Label ID="SectionTitle" runat="server"></asp:Label>
    <asp:Label ID="SectionSubTitle" runat="server"></asp:Label>
    <asp:HiddenField ID="hdfTeamKey" runat="server"></asp:HiddenField>
    <asp:MultiView ID="mtvRoot" runat="server">
      <asp:View ID="vueTeamInfo" runat="server">
        <uc:Controls_PageTabs ID="pgtTabs" runat="server" OnTabClickedHandler="pgtTabs_TabClicked"></uc:Controls_PageTabs>
        <asp:MultiView ID="mtvTeamInfo" runat="server">
          <asp:View ID="vueGeneral" runat="server">
            <asp:Label ID="Label1" runat="server"></asp:Label>
            <vw:ImageLinkButton ID="btnViewInfoSave" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnViewInfoCancel" runat="server"></vw:ImageLinkButton>
            <asp:Panel ID="panViewGeneral" runat="server"></asp:Panel>
            <asp:Label ID="lblName" runat="server"></asp:Label>
            <asp:TextBox ID="txtTeamName" runat="server"></asp:TextBox>
            <asp:RequiredFieldValidator ID="rfvTeamName" runat="server"></asp:RequiredFieldValidator>
            <asp:Label ID="lblType" runat="server"></asp:Label>
            <asp:DropDownList ID="ddlTeamType" runat="server"></asp:DropDownList>
            <asp:ValidationSummary ID="vdsMsg" runat="server"></asp:ValidationSummary>
          </asp:View>
          <asp:View ID="vueMembers" runat="server">
            <asp:Label ID="Label2" runat="server"></asp:Label>
            <vw:ImageLinkButton ID="btnViewMemSave" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnViewMemCancel" runat="server"></vw:ImageLinkButton>
            <asp:Panel ID="panViewMember" runat="server"></asp:Panel>
            <asp:Label ID="lblUsers" runat="server"></asp:Label>
            <asp:Label ID="lblMembers" runat="server"></asp:Label>
            <asp:UpdatePanel ID="uppUcUserTree" runat="server">
              <ContentTemplate>
              </ContentTemplate>
            </asp:UpdatePanel>
            <asp:Panel ID="Panel1" runat="server"></asp:Panel>
            <uc:Controls_UserTreeCtrl ID="utvUsers" runat="server"></uc:Controls_UserTreeCtrl>
            <asp:UpdatePanel ID="uppMemberBtns" runat="server">
              <ContentTemplate>
              </ContentTemplate>
            </asp:UpdatePanel>
            <asp:Button ID="btnAdd" runat="server" OnClick="btnAdd_Click"></asp:Button>
            <asp:Button ID="btnAddAll" runat="server" OnClick="btnAddAll_Click"></asp:Button>
            <asp:Button ID="btnRemove" runat="server" OnClick="btnRemove_Click"></asp:Button>
            <asp:Button ID="btnRemoveAll" runat="server" OnClick="btnRemoveAll_Click"></asp:Button>
            <asp:Button ID="btnAddFrom" runat="server" OnClick="btnAddFrom_Click"></asp:Button>
            <asp:Button ID="btnRemoveFrom" runat="server" OnClick="btnRemoveFrom_Click"></asp:Button>
            <asp:Panel ID="panMembers" runat="server"></asp:Panel>
            <asp:UpdatePanel ID="uppMembers" runat="server">
              <ContentTemplate>
              </ContentTemplate>
            </asp:UpdatePanel>
            <asp:GridView ID="gdvMembers" runat="server" OnRowDataBound="gdvMembers_RowDataBound" OnSorting="gdvMembers_Sorting">
              <Columns>
                <asp:TemplateField>
                  <ItemTemplate>
                    <asp:CheckBox ID="chkMember" runat="server"></asp:CheckBox>
                    <asp:HiddenField ID="hdfUserKey" runat="server"></asp:HiddenField>
                    <asp:HiddenField ID="hdfMemberRight" runat="server"></asp:HiddenField>
                    <asp:Label ID="lblMemberName" runat="server"></asp:Label>
                    <asp:DropDownList ID="ddlMemberRole" runat="server" OnSelectedIndexChanged="ddlMemberRole_SelectedIndexChanged"></asp:DropDownList>
                    <asp:DropDownList ID="ddlMemberRight" runat="server" OnSelectedIndexChanged="ddlMemberRight_SelectedIndexChanged"></asp:DropDownList>
                    <asp:LinkButton ID="btnSave" runat="server" OnClick="btnSave_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnCancel" runat="server" OnClick="btnCancel_Click"></asp:LinkButton>
                  </ItemTemplate>
                </asp:TemplateField>
              </Columns>
            </asp:GridView>
            <asp:ValidationSummary ID="vdsMember" runat="server"></asp:ValidationSummary>
            <asp:CustomValidator ID="vcmMember" runat="server"></asp:CustomValidator>
            <asp:Label ID="lblErrMsg" runat="server"></asp:Label>
          </asp:View>
        </asp:MultiView>
      </asp:View>
      <asp:View ID="vueGroupTeamList" runat="server">
        <asp:Label ID="Label3" runat="server"></asp:Label>
        <vw:ImageLinkButton ID="btnListOK" runat="server" OnClick="btnListOK_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnListCancel" runat="server" OnClick="btnListCancel_Click"></vw:ImageLinkButton>
        <asp:HiddenField ID="hdfOprCommand" runat="server"></asp:HiddenField>
        <asp:Panel ID="panGroupTeamList" runat="server"></asp:Panel>
        <uc:Controls_GroupTeamListCtrl ID="ucGroupTeamList" runat="server"></uc:Controls_GroupTeamListCtrl>
      </asp:View>
    </asp:MultiView>
</asp:Content>
