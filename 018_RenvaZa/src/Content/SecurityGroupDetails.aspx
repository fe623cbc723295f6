<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Content_SecurityGroupDetails" MasterPageFile="~/LeftPanelMenu.master" %>
<%@ Register Src="~/Controls/AccessRightsCtrl.ascx" TagPrefix="uc" TagName="Controls_AccessRightsCtrl" %>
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
    <asp:UpdatePanel ID="GroupList" runat="server">
      <ContentTemplate>
      </ContentTemplate>
    </asp:UpdatePanel>
    <asp:MultiView ID="mtvRoot" runat="server">
      <asp:View ID="vueGroup" runat="server">
        <uc:Controls_PageTabs ID="pgtGroupTabs" runat="server" OnTabClickedHandler="pgtGroupTabs_TabClicked"></uc:Controls_PageTabs>
        <asp:MultiView ID="mtvGroup" runat="server">
          <asp:View ID="vueGroupInfo" runat="server">
            <asp:Label ID="Label2" runat="server"></asp:Label>
            <vw:ImageLinkButton ID="btnGrpInfoSave" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnGrpInfoCancel" runat="server"></vw:ImageLinkButton>
            <asp:Panel ID="panDelRightsGroup" runat="server"></asp:Panel>
            <asp:Label ID="lblDelMsgGroup" runat="server"></asp:Label>
            <asp:TextBox ID="txtDelRightsGroup" runat="server"></asp:TextBox>
            <vw:ImageLinkButton ID="btnDelOKGroup" runat="server" OnClick="btnDelOKGroup_Click"></vw:ImageLinkButton>
            <asp:Panel ID="panViewGroupInfo" runat="server"></asp:Panel>
            <asp:Label ID="lblTitleGroupAndId" runat="server"></asp:Label>
            <asp:HiddenField ID="hdfGroupKey" runat="server"></asp:HiddenField>
            <asp:Label ID="lblName" runat="server"></asp:Label>
            <asp:TextBox ID="txtName" runat="server"></asp:TextBox>
            <asp:RequiredFieldValidator ID="rfvName" runat="server"></asp:RequiredFieldValidator>
            <asp:Label ID="lblID" runat="server"></asp:Label>
            <asp:TextBox ID="txtID" runat="server"></asp:TextBox>
            <asp:RequiredFieldValidator ID="rfvID" runat="server"></asp:RequiredFieldValidator>
            <asp:RegularExpressionValidator ID="revID" runat="server"></asp:RegularExpressionValidator>
            <asp:Label ID="lblTitleRights" runat="server"></asp:Label>
            <uc:Controls_AccessRightsCtrl ID="ucGroupRights" runat="server"></uc:Controls_AccessRightsCtrl>
            <asp:ValidationSummary ID="vdsGroupMsg" runat="server"></asp:ValidationSummary>
            <asp:CustomValidator ID="vcmGeneral" runat="server"></asp:CustomValidator>
          </asp:View>
          <asp:View ID="vueGroupMember" runat="server">
            <asp:Label ID="Label1" runat="server"></asp:Label>
            <vw:ImageLinkButton ID="btnGrpMemSave" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnGrpMemCancel" runat="server"></vw:ImageLinkButton>
            <asp:Panel ID="panDelRightsGroupMember" runat="server"></asp:Panel>
            <asp:Label ID="lblDelMsgGroupMember" runat="server"></asp:Label>
            <asp:TextBox ID="txtDelRightsGroupMember" runat="server"></asp:TextBox>
            <vw:ImageLinkButton ID="btnDelOKGroupMember" runat="server" OnClick="btnDelOKGroupMember_Click"></vw:ImageLinkButton>
            <asp:Panel ID="panViewGroupMember" runat="server"></asp:Panel>
            <asp:Label ID="lblAvailableUsers" runat="server"></asp:Label>
            <asp:Label ID="lblMembers" runat="server"></asp:Label>
            <asp:Panel ID="panUserTree" runat="server"></asp:Panel>
            <uc:Controls_UserTreeCtrl ID="ucUserTree" runat="server" OnUserNodeClicked="ucUserTree_UserNodeClicked"></uc:Controls_UserTreeCtrl>
            <asp:Button ID="btnMemAdd" runat="server" OnClick="btnMemAdd_Click"></asp:Button>
            <asp:Button ID="btnMemAddAll" runat="server" OnClick="btnMemAddAll_Click"></asp:Button>
            <asp:Button ID="btnMemRemove" runat="server" OnClick="btnMemRemove_Click"></asp:Button>
            <asp:Button ID="btnMemRemoveAll" runat="server" OnClick="btnMemRemoveAll_Click"></asp:Button>
            <asp:Button ID="btnMemAddFrom" runat="server" OnClick="btnMemAddFrom_Click"></asp:Button>
            <asp:Button ID="btnMemRemoveFrom" runat="server" OnClick="btnMemRemoveFrom_Click"></asp:Button>
            <asp:Panel ID="panMembers" runat="server"></asp:Panel>
            <asp:GridView ID="gdvGroupMembers" runat="server" OnSorting="gdvGroupMembers_OnSorting">
              <Columns>
                <asp:TemplateField>
                  <ItemTemplate>
                    <asp:HiddenField ID="hdfMemberUserKey" runat="server"></asp:HiddenField>
                    <asp:CheckBox ID="chkGrpMember" runat="server"></asp:CheckBox>
                    <asp:LinkButton ID="lnbMemberName" runat="server" OnClick="lnbMemberName_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnGroupSave" runat="server" OnClick="btnGroupSave_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnGroupCancel" runat="server" OnClick="btnGroupCancel_Click"></asp:LinkButton>
                  </ItemTemplate>
                </asp:TemplateField>
              </Columns>
            </asp:GridView>
          </asp:View>
        </asp:MultiView>
      </asp:View>
      <asp:View ID="vueUsrRights" runat="server">
        <asp:Label ID="Label4" runat="server"></asp:Label>
        <vw:ImageLinkButton ID="btnUserRightModifySave" runat="server" OnClick="btnUserRightModifySave_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnUserRightCancel" runat="server" OnClick="btnUserRightCancel_Click"></vw:ImageLinkButton>
        <asp:Label ID="lblTitleRightUser" runat="server"></asp:Label>
        <asp:Label ID="lblUserNameOfRights" runat="server"></asp:Label>
        <asp:HiddenField ID="hdfUserKeyOfRights" runat="server"></asp:HiddenField>
        <uc:Controls_AccessRightsCtrl ID="ucUserRights" runat="server"></uc:Controls_AccessRightsCtrl>
        <asp:ValidationSummary ID="vsmUserRights" runat="server"></asp:ValidationSummary>
        <asp:CustomValidator ID="vcmUserRights" runat="server"></asp:CustomValidator>
      </asp:View>
      <asp:View ID="vueTeamAndGroupList" runat="server">
        <asp:Label ID="Label3" runat="server"></asp:Label>
        <vw:ImageLinkButton ID="btnListOK" runat="server" OnClick="btnListOK_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnListCancel" runat="server" OnClick="btnListCancel_Click"></vw:ImageLinkButton>
        <asp:HiddenField ID="hdfOprCommand" runat="server"></asp:HiddenField>
        <asp:Panel ID="panGroupTeamList" runat="server"></asp:Panel>
        <uc:Controls_GroupTeamListCtrl ID="ucGroupTeamList" runat="server"></uc:Controls_GroupTeamListCtrl>
      </asp:View>
      <asp:View ID="vueMessage" runat="server">
        <asp:Label ID="lblDelMainTitle" runat="server"></asp:Label>
        <asp:Label ID="lblMessage" runat="server"></asp:Label>
        <asp:Button ID="btnMsgOK" runat="server"></asp:Button>
      </asp:View>
    </asp:MultiView>
</asp:Content>
