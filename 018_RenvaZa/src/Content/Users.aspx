<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Content_Users" MasterPageFile="~/LeftPanelMenu.master" %>
<%@ Register Src="~/Controls/MaxGridViewPager.ascx" TagPrefix="uc" TagName="Controls_MaxGridViewPagger" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:Content ID="PageContent" ContentPlaceHolderID="MaxAdminPageContent" runat="server">
    <asp:ScriptManager ID="ScriptManagerUsers" runat="server" EnablePageMethods="true" OnAsyncPostBackError="ScriptManagerUsers_OnAsyncPostBackError"></asp:ScriptManager>
    <asp:Image ID="SectionImage" runat="server"></asp:Image>
    <asp:Label ID="SectionTitle" runat="server"></asp:Label>
    <asp:Label ID="SectionSubTitle" runat="server"></asp:Label>
    <asp:MultiView ID="mtvRoot" runat="server">
      <asp:View ID="vueUsers" runat="server">
        <span id="lblUserList" runat="server"></span>
        <vw:ImageLinkButton ID="btnAdd" runat="server" OnClick="btnAdd_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnDel" runat="server" OnClick="btnDel_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnPwd" runat="server" OnClick="btnPwd_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnPref" runat="server" OnClick="btnPref_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnPwdset" runat="server" OnClick="btnPwdset_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="VideoButton" runat="server"></vw:ImageLinkButton>
        <asp:Label ID="lblSearch" runat="server"></asp:Label>
        <asp:TextBox ID="txtSearch" runat="server"></asp:TextBox>
        <asp:RegularExpressionValidator ID="vreSearch" runat="server"></asp:RegularExpressionValidator>
        <vw:ImageLinkButton ID="btnSearch" runat="server" OnClick="btnSearch_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnSearchAll" runat="server" OnClick="btnSearchAll_Click"></vw:ImageLinkButton>
        <asp:GridView ID="gdvUsers" runat="server" OnPageIndexChanging="gdvUsers_PageIndexChanging" OnRowDataBound="gdvUsers_RowDataBound" OnSelectedIndexChanged="gdvUsers_SelectedIndexChanged" OnSorting="gdvUsers_Sorting">
          <PagerTemplate>
            <uc:Controls_MaxGridViewPagger ID="gdvUsersPager" runat="server" OnPageSizeChanged="gdvUsers_PageSizeChanged" />
          </PagerTemplate>
          <Columns>
            <asp:TemplateField>
              <ItemTemplate>
                <asp:CheckBox ID="checkboxHeader" runat="server" OnCheckedChanged="checkboxHeader_OnCheckedChanged"></asp:CheckBox>
                <asp:HiddenField ID="hdfUserKey" runat="server"></asp:HiddenField>
                <asp:CheckBox ID="chkUser" runat="server" OnCheckedChanged="chkUser_CheckedChanged"></asp:CheckBox>
                <asp:LinkButton ID="btnVideo" runat="server" OnClick="btnVideo_Click"></asp:LinkButton>
                <asp:LinkButton ID="btnCopyPropOK" runat="server" OnClick="btnCopyPropOK_Click"></asp:LinkButton>
                <asp:LinkButton ID="btnCopyPropCancel" runat="server" OnClick="btnCopyPropCancel_Click"></asp:LinkButton>
              </ItemTemplate>
            </asp:TemplateField>
          </Columns>
        </asp:GridView>
        <asp:ValidationSummary ID="vsmUserList" runat="server"></asp:ValidationSummary>
      </asp:View>
      <asp:View ID="vuePassword" runat="server">
        <span id="lblChangePswd" runat="server"></span>
        <vw:ImageLinkButton ID="btnPwdSave" runat="server" OnClick="btnPwdSave_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnPwdCancel" runat="server" OnClick="btnPwdCancel_Click"></vw:ImageLinkButton>
        <asp:HiddenField ID="hdfPwdUserKey" runat="server"></asp:HiddenField>
        <asp:Label ID="lblPwdUserIdTitle" runat="server"></asp:Label>
        <asp:Label ID="lblPwdUserId" runat="server"></asp:Label>
        <asp:Label ID="lblPwdOldPwd" runat="server"></asp:Label>
        <asp:TextBox ID="txtPwdOldPwd" runat="server"></asp:TextBox>
        <asp:Label ID="lblPwdNewPwd" runat="server"></asp:Label>
        <asp:TextBox ID="txtPwdNewPwd" runat="server"></asp:TextBox>
        <asp:RequiredFieldValidator ID="rfvNewPwd" runat="server"></asp:RequiredFieldValidator>
        <asp:Label ID="lblPwdConfirmPwd" runat="server"></asp:Label>
        <asp:TextBox ID="txtPwdConfirmPwd" runat="server"></asp:TextBox>
        <asp:RequiredFieldValidator ID="rfvConFirmPwd" runat="server"></asp:RequiredFieldValidator>
        <asp:CompareValidator ID="cpvConfirmPwd" runat="server"></asp:CompareValidator>
        <asp:Label ID="lblPwdPasswordStrength" runat="server"></asp:Label>
        <asp:ValidationSummary ID="vdsPassword" runat="server"></asp:ValidationSummary>
        <asp:Label ID="lblErrMsgPwd" runat="server"></asp:Label>
      </asp:View>
      <asp:View ID="vueDelUser" runat="server">
        <asp:Label ID="lblDelMainTitle" runat="server"></asp:Label>
        <vw:ImageLinkButton ID="btnDelYes" runat="server" OnClick="btnDelYes_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnDelNo" runat="server" OnClick="btnDelNo_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnDelCancel" runat="server" OnClick="btnDelCancel_Click"></vw:ImageLinkButton>
        <asp:HiddenField ID="hdfDelStepId" runat="server"></asp:HiddenField>
        <asp:HiddenField ID="hdfDelUserKey" runat="server"></asp:HiddenField>
        <asp:HiddenField ID="hdfDelTransCasesTo" runat="server"></asp:HiddenField>
        <asp:HiddenField ID="hdfDelTransNotesTo" runat="server"></asp:HiddenField>
        <asp:Label ID="lblDelSubTitle" runat="server"></asp:Label>
        <asp:DropDownList ID="ddlDelTransferUserList" runat="server"></asp:DropDownList>
        <asp:DropDownList ID="ddlDelTransferCasesUserList" runat="server"></asp:DropDownList>
      </asp:View>
      <asp:View ID="vueResetPwd" runat="server">
        <asp:Label ID="lblRspwdMailTitle" runat="server"></asp:Label>
        <vw:ImageLinkButton ID="btnResetPwdYes" runat="server" OnClick="btnResetPwdYes_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnResetPwdCancel" runat="server" OnClick="btnResetPwdCancel_Click"></vw:ImageLinkButton>
        <asp:Label ID="lblPwdResetSubtitle" runat="server"></asp:Label>
      </asp:View>
      <asp:View ID="vueAddUser" runat="server">
        <span id="lblCopyUserProp" runat="server"></span>
        <vw:ImageLinkButton ID="btnAddOK" runat="server"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnAddCancel" runat="server"></vw:ImageLinkButton>
        <asp:Label ID="lblAddTitle" runat="server"></asp:Label>
        <asp:HiddenField ID="hdfAddUserKey" runat="server"></asp:HiddenField>
        <asp:DropDownList ID="ddlAddCopyPropUsers" runat="server" OnSelectedIndexChanged="ddlAddCopyPropUsers_SelectedIndexChanged"></asp:DropDownList>
        <asp:Label ID="lblAddSelProps" runat="server"></asp:Label>
        <asp:CheckBox ID="chkAddCopyBasicInfo" runat="server"></asp:CheckBox>
        <asp:Panel ID="CopyUserUDFsPanel" runat="server"></asp:Panel>
        <asp:CheckBox ID="chkAddCopyUDFs" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkAddCopyRights" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkAddCopyGroupTeams" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkAddCopyPrefs" runat="server"></asp:CheckBox>
      </asp:View>
    </asp:MultiView>
</asp:Content>
