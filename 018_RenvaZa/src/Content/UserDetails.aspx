<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Content_UserDetails" MasterPageFile="~/LeftPanelMenu.master" %>
<%@ Register Src="~/Controls/AccessRightsCtrl.ascx" TagPrefix="uc" TagName="Controls_AccessRightsCtrl" %>
<%@ Register Src="~/Controls/PageTabs.ascx" TagPrefix="uc" TagName="Controls_PageTabs" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:Content ID="PageContent" ContentPlaceHolderID="MaxAdminPageContent" runat="server">
    <asp:ScriptManager ID="ScriptManagerUsers" runat="server" EnablePageMethods="true"></asp:ScriptManager>
    <input type="hidden" id="hidDebugMsg" runat="server" />
    <input type="hidden" id="hidTMRegionIndex" runat="server" />
    <input type="hidden" id="hidBrowserTimezoneOffSet" runat="server" />
    <asp:UpdatePanel ID="uppRoot" runat="server">
      <ContentTemplate>
      </ContentTemplate>
    </asp:UpdatePanel>
    <asp:Image ID="SectionImage" runat="server"></asp:Image>
    <asp:Label ID="SectionTitle" runat="server"></asp:Label>
    <asp:Label ID="SectionSubTitle" runat="server"></asp:Label>
    <asp:HiddenField ID="hdfUserKey" runat="server"></asp:HiddenField>
    <asp:HiddenField ID="hdfUserCopyFlag" runat="server"></asp:HiddenField>
    <asp:MultiView ID="mtvUserRoot" runat="server">
      <asp:View ID="vueUserProps" runat="server">
        <uc:Controls_PageTabs ID="pgtUserPropTabs" runat="server" OnTabClickedHandler="pgtUserPropTabs_TabClicked"></uc:Controls_PageTabs>
        <asp:MultiView ID="mtvUserProperties" runat="server">
          <asp:View ID="vueMessage" runat="server">
            <asp:Label ID="lblDelMainTitle" runat="server"></asp:Label>
            <asp:HiddenField ID="hdfMsgSender" runat="server"></asp:HiddenField>
            <asp:HiddenField ID="hdfMsgArg" runat="server"></asp:HiddenField>
            <asp:Label ID="lblMessage" runat="server"></asp:Label>
            <asp:Button ID="btnMsgOK" runat="server" OnClick="btnMsgOK_Click"></asp:Button>
          </asp:View>
          <asp:View ID="vueUserGeneral" runat="server">
            <asp:Label ID="Label4" runat="server"></asp:Label>
            <vw:ImageLinkButton ID="btnUserGenSave" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnUserGenCancel" runat="server"></vw:ImageLinkButton>
            <asp:Panel ID="panViewUserGeneral" runat="server"></asp:Panel>
            <asp:Label ID="lblNamePosition" runat="server"></asp:Label>
            <asp:Label ID="lblUserId" runat="server"></asp:Label>
            <asp:Label ID="lblMrMs" runat="server"></asp:Label>
            <asp:Label ID="lblFirstName" runat="server"></asp:Label>
            <asp:Label ID="lblInitial" runat="server"></asp:Label>
            <asp:Label ID="lblLastName" runat="server"></asp:Label>
            <asp:Label ID="lblSalution" runat="server"></asp:Label>
            <asp:TextBox ID="txtUserId" runat="server"></asp:TextBox>
            <asp:RequiredFieldValidator ID="vrfGeneralUserId" runat="server"></asp:RequiredFieldValidator>
            <asp:RegularExpressionValidator ID="vreGeneralUserIdInvalidate" runat="server"></asp:RegularExpressionValidator>
            <asp:TextBox ID="txtMrMs" runat="server"></asp:TextBox>
            <asp:TextBox ID="txtFirstName" runat="server"></asp:TextBox>
            <asp:TextBox ID="txtInitial" runat="server"></asp:TextBox>
            <asp:TextBox ID="txtLastName" runat="server"></asp:TextBox>
            <asp:RequiredFieldValidator ID="vrfGeneralLastName" runat="server"></asp:RequiredFieldValidator>
            <asp:TextBox ID="txtSalution" runat="server"></asp:TextBox>
            <asp:Label ID="lblDisplayName" runat="server"></asp:Label>
            <asp:Label ID="lblPosition" runat="server"></asp:Label>
            <asp:Label ID="lblReportTo" runat="server"></asp:Label>
            <asp:TextBox ID="txtDisplayName" runat="server"></asp:TextBox>
            <asp:TextBox ID="txtPosition" runat="server"></asp:TextBox>
            <asp:DropDownList ID="ddlReportTo" runat="server"></asp:DropDownList>
            <asp:Label ID="lblCompanyAddr" runat="server"></asp:Label>
            <asp:Label ID="lblCompany" runat="server"></asp:Label>
            <asp:TextBox ID="txtCompany" runat="server"></asp:TextBox>
            <asp:Label ID="lblDept" runat="server"></asp:Label>
            <asp:TextBox ID="txtDept" runat="server"></asp:TextBox>
            <asp:Label ID="lblDivision" runat="server"></asp:Label>
            <asp:TextBox ID="txtDivision" runat="server"></asp:TextBox>
            <asp:Label ID="lblAddr1" runat="server"></asp:Label>
            <asp:TextBox ID="txtAddr1" runat="server"></asp:TextBox>
            <asp:Label ID="lblAddr2" runat="server"></asp:Label>
            <asp:TextBox ID="txtAddr2" runat="server"></asp:TextBox>
            <asp:Label ID="lblCityTown" runat="server"></asp:Label>
            <asp:TextBox ID="txtCity" runat="server"></asp:TextBox>
            <asp:Label ID="lblStCoProv" runat="server"></asp:Label>
            <asp:TextBox ID="txtStCoProv" runat="server"></asp:TextBox>
            <asp:Label ID="lblZip" runat="server"></asp:Label>
            <asp:TextBox ID="txtZip" runat="server"></asp:TextBox>
            <asp:Label ID="lblCountry" runat="server"></asp:Label>
            <asp:TextBox ID="txtCountry" runat="server"></asp:TextBox>
            <asp:Label ID="lblInternet" runat="server"></asp:Label>
            <asp:Label ID="lblEmail1" runat="server"></asp:Label>
            <asp:TextBox ID="txtEmail1" runat="server"></asp:TextBox>
            <asp:Label ID="lblStar" runat="server"></asp:Label>
            <asp:Label ID="lblEmailDisplay1" runat="server"></asp:Label>
            <asp:TextBox ID="txtEmailDisplay1" runat="server"></asp:TextBox>
            <table>
              <tr id="rowEmail2" runat="server"></tr>
              <tr id="rowEmail3" runat="server"></tr>
            </table>
            <asp:Label ID="lblEmail2" runat="server"></asp:Label>
            <asp:TextBox ID="txtEmail2" runat="server"></asp:TextBox>
            <asp:Label ID="lblEmailDisplay2" runat="server"></asp:Label>
            <asp:TextBox ID="txtEmailDisplay2" runat="server"></asp:TextBox>
            <asp:Label ID="lblEmail3" runat="server"></asp:Label>
            <asp:TextBox ID="txtEmail3" runat="server"></asp:TextBox>
            <asp:Label ID="lblEmailDisplay3" runat="server"></asp:Label>
            <asp:TextBox ID="txtEmailDisplay3" runat="server"></asp:TextBox>
            <asp:Label ID="lblWebsite" runat="server"></asp:Label>
            <asp:TextBox ID="txtWebsite" runat="server"></asp:TextBox>
            <asp:Label ID="lblGenTimeZone" runat="server"></asp:Label>
            <asp:Label ID="lblGenTMRegion" runat="server"></asp:Label>
            <asp:DropDownList ID="ddlGenTMRegion" runat="server"></asp:DropDownList>
            <input type="checkbox" id="ckGenTMUseDST" runat="server" />
            <asp:Label ID="lblGenTMUseDST" runat="server"></asp:Label>
            <asp:Label ID="lblPhones" runat="server"></asp:Label>
            <asp:Label ID="lblPhone1" runat="server"></asp:Label>
            <vwc:PhoneEdit ID="txtPhone1" runat="server"></vwc:PhoneEdit>
            <asp:TextBox ID="txtPhoneExt1" runat="server"></asp:TextBox>
            <asp:Label ID="lblPhone2" runat="server"></asp:Label>
            <vwc:PhoneEdit ID="txtPhone2" runat="server"></vwc:PhoneEdit>
            <asp:TextBox ID="txtPhoneExt2" runat="server"></asp:TextBox>
            <asp:Label ID="lblPhone3" runat="server"></asp:Label>
            <vwc:PhoneEdit ID="txtPhone3" runat="server"></vwc:PhoneEdit>
            <asp:TextBox ID="txtPhoneExt3" runat="server"></asp:TextBox>
            <asp:Label ID="lblPhone4" runat="server"></asp:Label>
            <vwc:PhoneEdit ID="txtPhone4" runat="server"></vwc:PhoneEdit>
            <asp:TextBox ID="txtPhoneExt4" runat="server"></asp:TextBox>
            <asp:Label ID="lblSecurity" runat="server"></asp:Label>
            <asp:RadioButton ID="rdbPublic" runat="server"></asp:RadioButton>
            <asp:RadioButton ID="rdbPrivate" runat="server"></asp:RadioButton>
            <asp:Label ID="lblLogin" runat="server"></asp:Label>
            <asp:GridView ID="gdvLicModules" runat="server" OnRowDataBound="gdvLicModules_RowDataBound">
              <Columns>
                <asp:TemplateField>
                  <ItemTemplate>
                    <asp:HiddenField ID="hdfLicPrefix" runat="server"></asp:HiddenField>
                    <asp:DropDownList ID="ddlLicEnabled" runat="server" OnSelectedIndexChanged="ddlLicEnabled_SelectedIndexChanged"></asp:DropDownList>
                    <asp:Label ID="lblModuleName" runat="server"></asp:Label>
                    <asp:HiddenField ID="hdfGTMemberItemType" runat="server"></asp:HiddenField>
                    <asp:HiddenField ID="hdfGTMemberItemKey" runat="server"></asp:HiddenField>
                    <asp:HiddenField ID="hdfGTAvailItemKey" runat="server"></asp:HiddenField>
                    <asp:Label ID="lblGTAvailItemName" runat="server"></asp:Label>
                    <asp:HiddenField ID="hdfGTAvailItemType" runat="server"></asp:HiddenField>
                    <asp:Label ID="lblGTMemberItemName" runat="server"></asp:Label>
                    <asp:CheckBox ID="chkGTAvailItem" runat="server"></asp:CheckBox>
                    <asp:CheckBox ID="chkGTMemberItem" runat="server"></asp:CheckBox>
                    <asp:LinkButton ID="lnbGTAvailItemName" runat="server" OnClick="lnbGTAvailItemName_Click"></asp:LinkButton>
                    <asp:LinkButton ID="lnbGTMemberItemName" runat="server" OnClick="lnbGTMemberItemName_Click"></asp:LinkButton>
                    <asp:HiddenField ID="hdfLicEnabled" runat="server"></asp:HiddenField>
                    <asp:HiddenField ID="hdfLicEditable" runat="server"></asp:HiddenField>
                    <asp:CheckBox ID="chkSelect" runat="server"></asp:CheckBox>
                    <asp:LinkButton ID="lnbName" runat="server"></asp:LinkButton>
                    <asp:HiddenField ID="hidWinAuthUserId" runat="server"></asp:HiddenField>
                    <asp:HiddenField ID="hidWinAuthNtUserId" runat="server"></asp:HiddenField>
                    <asp:HiddenField ID="hidWinAuthNtUserEnabled" runat="server"></asp:HiddenField>
                    <asp:LinkButton ID="btnUserSave" runat="server" OnClick="btnUserSave_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserCancel" runat="server" OnClick="btnUserCancel_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserGroupSave" runat="server" OnClick="btnUserGroupSave_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserGroupCancel" runat="server" OnClick="btnUserGroupCancel_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserRightModify" runat="server" OnClick="btnUserRightModify_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserRightDefMxDist" runat="server" OnClick="btnUserRightDefMxDist_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserRightSave" runat="server" OnClick="btnUserRightSave_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserRightCancel" runat="server" OnClick="btnUserRightCancel_Click"></asp:LinkButton>
                    <asp:CheckBox ID="chkWinAuthUsers" runat="server" OnCheckedChanged="chkWinAuthUsers_CheckedChanged"></asp:CheckBox>
                    <asp:LinkButton ID="lnbWinUserName" runat="server" OnClick="lnbWinUserName_Click"></asp:LinkButton>
                  </ItemTemplate>
                </asp:TemplateField>
              </Columns>
            </asp:GridView>
            <asp:ValidationSummary ID="vsmGeneral" runat="server"></asp:ValidationSummary>
            <asp:CustomValidator ID="vcmGeneral" runat="server"></asp:CustomValidator>
            <asp:CustomValidator ID="emlGeneral" runat="server"></asp:CustomValidator>
            <asp:CustomValidator ID="vrfGeneralEmail" runat="server"></asp:CustomValidator>
          </asp:View>
          <asp:View ID="vueUserAccessRights" runat="server">
            <asp:MultiView ID="mtvUserRights" runat="server">
              <asp:View ID="vueUserRightsView" runat="server">
                <asp:Label ID="Label5" runat="server"></asp:Label>
                <vw:ImageLinkButton ID="btnUserAR1Modify" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="btnUserAR1Save" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="btnUserAR1Cancel" runat="server"></vw:ImageLinkButton>
                <asp:Panel ID="panViewUserRights" runat="server"></asp:Panel>
                <uc:Controls_AccessRightsCtrl ID="ucUserRightsView" runat="server"></uc:Controls_AccessRightsCtrl>
              </asp:View>
              <asp:View ID="vueUserRightsModify" runat="server">
                <asp:Label ID="Label6" runat="server"></asp:Label>
                <vw:ImageLinkButton ID="ImageLinkButton1" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="ImageLinkButton3" runat="server"></vw:ImageLinkButton>
                <asp:Panel ID="panDelRights" runat="server"></asp:Panel>
                <asp:Label ID="lblDelMsg" runat="server"></asp:Label>
                <asp:TextBox ID="txtDelRights" runat="server"></asp:TextBox>
                <vw:ImageLinkButton ID="btnDelOK" runat="server" OnClick="btnDelOK_Click"></vw:ImageLinkButton>
                <uc:Controls_AccessRightsCtrl ID="ucUserRightsModify" runat="server"></uc:Controls_AccessRightsCtrl>
              </asp:View>
            </asp:MultiView>
          </asp:View>
          <asp:View ID="vueUserGroupsAndTeams" runat="server">
            <asp:Label ID="Label3" runat="server"></asp:Label>
            <vw:ImageLinkButton ID="btnUserGTSave" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnUserGTCancel" runat="server"></vw:ImageLinkButton>
            <asp:Panel ID="panDelRightsTeam" runat="server"></asp:Panel>
            <asp:Label ID="lblDelMsgTeam" runat="server"></asp:Label>
            <asp:TextBox ID="txtDelRightsTeam" runat="server"></asp:TextBox>
            <vw:ImageLinkButton ID="btnDelOKTeam" runat="server" OnClick="btnDelOKTeam_Click"></vw:ImageLinkButton>
            <asp:Panel ID="panViewUserGroupsTeams" runat="server"></asp:Panel>
            <asp:Label ID="lblAvailable" runat="server"></asp:Label>
            <asp:Label ID="lblMemberOf" runat="server"></asp:Label>
            <asp:Panel ID="panAvailable" runat="server"></asp:Panel>
            <asp:GridView ID="gdvGTAvailable" runat="server" OnSorting="gdvGTAvailable_OnSorting">
              <Columns>
                <asp:TemplateField>
                  <ItemTemplate>
                    <asp:HiddenField ID="hdfLicPrefix" runat="server"></asp:HiddenField>
                    <asp:DropDownList ID="ddlLicEnabled" runat="server" OnSelectedIndexChanged="ddlLicEnabled_SelectedIndexChanged"></asp:DropDownList>
                    <asp:Label ID="lblModuleName" runat="server"></asp:Label>
                    <asp:HiddenField ID="hdfGTMemberItemType" runat="server"></asp:HiddenField>
                    <asp:HiddenField ID="hdfGTMemberItemKey" runat="server"></asp:HiddenField>
                    <asp:HiddenField ID="hdfGTAvailItemKey" runat="server"></asp:HiddenField>
                    <asp:Label ID="lblGTAvailItemName" runat="server"></asp:Label>
                    <asp:HiddenField ID="hdfGTAvailItemType" runat="server"></asp:HiddenField>
                    <asp:Label ID="lblGTMemberItemName" runat="server"></asp:Label>
                    <asp:CheckBox ID="chkGTAvailItem" runat="server"></asp:CheckBox>
                    <asp:CheckBox ID="chkGTMemberItem" runat="server"></asp:CheckBox>
                    <asp:LinkButton ID="lnbGTAvailItemName" runat="server" OnClick="lnbGTAvailItemName_Click"></asp:LinkButton>
                    <asp:LinkButton ID="lnbGTMemberItemName" runat="server" OnClick="lnbGTMemberItemName_Click"></asp:LinkButton>
                    <asp:HiddenField ID="hdfLicEnabled" runat="server"></asp:HiddenField>
                    <asp:HiddenField ID="hdfLicEditable" runat="server"></asp:HiddenField>
                    <asp:CheckBox ID="chkSelect" runat="server"></asp:CheckBox>
                    <asp:LinkButton ID="lnbName" runat="server"></asp:LinkButton>
                    <asp:HiddenField ID="hidWinAuthUserId" runat="server"></asp:HiddenField>
                    <asp:HiddenField ID="hidWinAuthNtUserId" runat="server"></asp:HiddenField>
                    <asp:HiddenField ID="hidWinAuthNtUserEnabled" runat="server"></asp:HiddenField>
                    <asp:LinkButton ID="btnUserSave" runat="server" OnClick="btnUserSave_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserCancel" runat="server" OnClick="btnUserCancel_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserGroupSave" runat="server" OnClick="btnUserGroupSave_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserGroupCancel" runat="server" OnClick="btnUserGroupCancel_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserRightModify" runat="server" OnClick="btnUserRightModify_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserRightDefMxDist" runat="server" OnClick="btnUserRightDefMxDist_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserRightSave" runat="server" OnClick="btnUserRightSave_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserRightCancel" runat="server" OnClick="btnUserRightCancel_Click"></asp:LinkButton>
                    <asp:CheckBox ID="chkWinAuthUsers" runat="server" OnCheckedChanged="chkWinAuthUsers_CheckedChanged"></asp:CheckBox>
                    <asp:LinkButton ID="lnbWinUserName" runat="server" OnClick="lnbWinUserName_Click"></asp:LinkButton>
                  </ItemTemplate>
                </asp:TemplateField>
              </Columns>
            </asp:GridView>
            <asp:Button ID="btnGroupTeamAdd" runat="server" OnClick="btnGroupTeamAdd_Click"></asp:Button>
            <asp:Button ID="btnGroupTeamRemove" runat="server" OnClick="btnGroupTeamRemove_Click"></asp:Button>
            <asp:Panel ID="panMemberOf" runat="server"></asp:Panel>
            <asp:GridView ID="gdvGTMemberOf" runat="server" OnSorting="gdvGTMemberOf_OnSorting">
              <Columns>
                <asp:TemplateField>
                  <ItemTemplate>
                    <asp:HiddenField ID="hdfLicPrefix" runat="server"></asp:HiddenField>
                    <asp:DropDownList ID="ddlLicEnabled" runat="server" OnSelectedIndexChanged="ddlLicEnabled_SelectedIndexChanged"></asp:DropDownList>
                    <asp:Label ID="lblModuleName" runat="server"></asp:Label>
                    <asp:HiddenField ID="hdfGTMemberItemType" runat="server"></asp:HiddenField>
                    <asp:HiddenField ID="hdfGTMemberItemKey" runat="server"></asp:HiddenField>
                    <asp:HiddenField ID="hdfGTAvailItemKey" runat="server"></asp:HiddenField>
                    <asp:Label ID="lblGTAvailItemName" runat="server"></asp:Label>
                    <asp:HiddenField ID="hdfGTAvailItemType" runat="server"></asp:HiddenField>
                    <asp:Label ID="lblGTMemberItemName" runat="server"></asp:Label>
                    <asp:CheckBox ID="chkGTAvailItem" runat="server"></asp:CheckBox>
                    <asp:CheckBox ID="chkGTMemberItem" runat="server"></asp:CheckBox>
                    <asp:LinkButton ID="lnbGTAvailItemName" runat="server" OnClick="lnbGTAvailItemName_Click"></asp:LinkButton>
                    <asp:LinkButton ID="lnbGTMemberItemName" runat="server" OnClick="lnbGTMemberItemName_Click"></asp:LinkButton>
                    <asp:HiddenField ID="hdfLicEnabled" runat="server"></asp:HiddenField>
                    <asp:HiddenField ID="hdfLicEditable" runat="server"></asp:HiddenField>
                    <asp:CheckBox ID="chkSelect" runat="server"></asp:CheckBox>
                    <asp:LinkButton ID="lnbName" runat="server"></asp:LinkButton>
                    <asp:HiddenField ID="hidWinAuthUserId" runat="server"></asp:HiddenField>
                    <asp:HiddenField ID="hidWinAuthNtUserId" runat="server"></asp:HiddenField>
                    <asp:HiddenField ID="hidWinAuthNtUserEnabled" runat="server"></asp:HiddenField>
                    <asp:LinkButton ID="btnUserSave" runat="server" OnClick="btnUserSave_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserCancel" runat="server" OnClick="btnUserCancel_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserGroupSave" runat="server" OnClick="btnUserGroupSave_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserGroupCancel" runat="server" OnClick="btnUserGroupCancel_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserRightModify" runat="server" OnClick="btnUserRightModify_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserRightDefMxDist" runat="server" OnClick="btnUserRightDefMxDist_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserRightSave" runat="server" OnClick="btnUserRightSave_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnUserRightCancel" runat="server" OnClick="btnUserRightCancel_Click"></asp:LinkButton>
                    <asp:CheckBox ID="chkWinAuthUsers" runat="server" OnCheckedChanged="chkWinAuthUsers_CheckedChanged"></asp:CheckBox>
                    <asp:LinkButton ID="lnbWinUserName" runat="server" OnClick="lnbWinUserName_Click"></asp:LinkButton>
                  </ItemTemplate>
                </asp:TemplateField>
              </Columns>
            </asp:GridView>
          </asp:View>
          <asp:View ID="vueUserUdfs" runat="server">
            <asp:Label ID="Label1" runat="server"></asp:Label>
            <vw:ImageLinkButton ID="btnUserUdfSave" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnUserUdfCancel" runat="server"></vw:ImageLinkButton>
            <asp:Panel ID="panViewUserUdfs" runat="server"></asp:Panel>
          </asp:View>
          <asp:View ID="vueUserWinAuth" runat="server">
            <asp:Label ID="Label2" runat="server"></asp:Label>
            <asp:MultiView ID="WinUserEditMultiView" runat="server">
              <asp:View ID="WinUserEditView" runat="server">
                <vw:ImageLinkButton ID="btnUserWinAdd" runat="server" OnClick="btnUserWinAdd_Click"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="btnUserWinDelete" runat="server" OnClick="btnUserWinDelete_Click"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="btnUserWinSave" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="btnUserWinCancel" runat="server"></vw:ImageLinkButton>
              </asp:View>
              <asp:View ID="WinUserDeleteView" runat="server">
                <asp:Label ID="WinUserDeleteConfirmLabel2" runat="server"></asp:Label>
                <vw:ImageLinkButton ID="WinUserDeleteYesButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="WinUserDeleteNoButton2" runat="server"></vw:ImageLinkButton>
                <asp:Panel ID="panViewUserWinAuth" runat="server"></asp:Panel>
                <asp:HiddenField ID="hidWinAuthUserIdTemp" runat="server"></asp:HiddenField>
                <asp:GridView ID="gdvViewUserWinAuth" runat="server" OnSorting="gdvViewUserWinAuth_OnSorting">
                  <Columns>
                    <asp:TemplateField>
                      <ItemTemplate>
                        <asp:HiddenField ID="hdfLicPrefix" runat="server"></asp:HiddenField>
                        <asp:DropDownList ID="ddlLicEnabled" runat="server" OnSelectedIndexChanged="ddlLicEnabled_SelectedIndexChanged"></asp:DropDownList>
                        <asp:Label ID="lblModuleName" runat="server"></asp:Label>
                        <asp:HiddenField ID="hdfGTMemberItemType" runat="server"></asp:HiddenField>
                        <asp:HiddenField ID="hdfGTMemberItemKey" runat="server"></asp:HiddenField>
                        <asp:HiddenField ID="hdfGTAvailItemKey" runat="server"></asp:HiddenField>
                        <asp:Label ID="lblGTAvailItemName" runat="server"></asp:Label>
                        <asp:HiddenField ID="hdfGTAvailItemType" runat="server"></asp:HiddenField>
                        <asp:Label ID="lblGTMemberItemName" runat="server"></asp:Label>
                        <asp:CheckBox ID="chkGTAvailItem" runat="server"></asp:CheckBox>
                        <asp:CheckBox ID="chkGTMemberItem" runat="server"></asp:CheckBox>
                        <asp:LinkButton ID="lnbGTAvailItemName" runat="server" OnClick="lnbGTAvailItemName_Click"></asp:LinkButton>
                        <asp:LinkButton ID="lnbGTMemberItemName" runat="server" OnClick="lnbGTMemberItemName_Click"></asp:LinkButton>
                        <asp:HiddenField ID="hdfLicEnabled" runat="server"></asp:HiddenField>
                        <asp:HiddenField ID="hdfLicEditable" runat="server"></asp:HiddenField>
                        <asp:CheckBox ID="chkSelect" runat="server"></asp:CheckBox>
                        <asp:LinkButton ID="lnbName" runat="server"></asp:LinkButton>
                        <asp:HiddenField ID="hidWinAuthUserId" runat="server"></asp:HiddenField>
                        <asp:HiddenField ID="hidWinAuthNtUserId" runat="server"></asp:HiddenField>
                        <asp:HiddenField ID="hidWinAuthNtUserEnabled" runat="server"></asp:HiddenField>
                        <asp:LinkButton ID="btnUserSave" runat="server" OnClick="btnUserSave_Click"></asp:LinkButton>
                        <asp:LinkButton ID="btnUserCancel" runat="server" OnClick="btnUserCancel_Click"></asp:LinkButton>
                        <asp:LinkButton ID="btnUserGroupSave" runat="server" OnClick="btnUserGroupSave_Click"></asp:LinkButton>
                        <asp:LinkButton ID="btnUserGroupCancel" runat="server" OnClick="btnUserGroupCancel_Click"></asp:LinkButton>
                        <asp:LinkButton ID="btnUserRightModify" runat="server" OnClick="btnUserRightModify_Click"></asp:LinkButton>
                        <asp:LinkButton ID="btnUserRightDefMxDist" runat="server" OnClick="btnUserRightDefMxDist_Click"></asp:LinkButton>
                        <asp:LinkButton ID="btnUserRightSave" runat="server" OnClick="btnUserRightSave_Click"></asp:LinkButton>
                        <asp:LinkButton ID="btnUserRightCancel" runat="server" OnClick="btnUserRightCancel_Click"></asp:LinkButton>
                        <asp:CheckBox ID="chkWinAuthUsers" runat="server" OnCheckedChanged="chkWinAuthUsers_CheckedChanged"></asp:CheckBox>
                        <asp:LinkButton ID="lnbWinUserName" runat="server" OnClick="lnbWinUserName_Click"></asp:LinkButton>
                      </ItemTemplate>
                    </asp:TemplateField>
                  </Columns>
                </asp:GridView>
              </asp:View>
              <asp:View ID="vueUserRootMessage" runat="server">
                <asp:Label ID="lblUserRootMsg" runat="server"></asp:Label>
                <asp:HiddenField ID="hdfMsgField" runat="server"></asp:HiddenField>
                <asp:Label ID="lblMessage1" runat="server"></asp:Label>
                <asp:Button ID="btnMsgOk1" runat="server"></asp:Button>
              </asp:View>
            </asp:MultiView>
          </asp:View>
          <asp:View ID="vueUserWinAuthAdd" runat="server">
            <asp:Label ID="Label9" runat="server"></asp:Label>
            <vw:ImageLinkButton ID="btnWinUserChangeSave" runat="server" OnClick="btnWinUserChangeSave_Click"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnWinUserChangeCancel" runat="server" OnClick="btnWinUserChangeCancel_Click"></vw:ImageLinkButton>
            <asp:Panel ID="panViewUserWinAuthAddForm" runat="server"></asp:Panel>
            <asp:Label ID="Label23" runat="server"></asp:Label>
            <asp:Label ID="lblWinUserName" runat="server"></asp:Label>
            <asp:TextBox ID="txtWinUserNameValue" runat="server"></asp:TextBox>
            <asp:HiddenField ID="WebUserNameValue" runat="server"></asp:HiddenField>
            <asp:CheckBox ID="ckWinUserEnabeld" runat="server"></asp:CheckBox>
            <asp:ValidationSummary ID="vdsWinUserValidator" runat="server"></asp:ValidationSummary>
            <asp:CustomValidator ID="vcmWinUserValidator" runat="server"></asp:CustomValidator>
          </asp:View>
          <asp:View ID="vueGroupProps" runat="server">
            <asp:Label ID="Label7" runat="server"></asp:Label>
            <vw:ImageLinkButton ID="ImageLinkButton2" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="ImageLinkButton4" runat="server"></vw:ImageLinkButton>
            <asp:Panel ID="panDelRightsGroup" runat="server"></asp:Panel>
            <asp:Label ID="lblDelMsgGroup" runat="server"></asp:Label>
            <asp:TextBox ID="txtDelRightsGroup" runat="server"></asp:TextBox>
            <vw:ImageLinkButton ID="btnDelOKGroup" runat="server" OnClick="btnDelOKGroup_Click"></vw:ImageLinkButton>
            <asp:Panel ID="panViewGroupProps" runat="server"></asp:Panel>
            <asp:Label ID="lblUserGroupProp" runat="server"></asp:Label>
            <asp:HiddenField ID="hdfUserGroupKey" runat="server"></asp:HiddenField>
            <asp:Label ID="lblUserGroupName" runat="server"></asp:Label>
            <asp:TextBox ID="txtUserGroupName" runat="server"></asp:TextBox>
            <asp:Label ID="lblUserGroupID" runat="server"></asp:Label>
            <asp:TextBox ID="txtUserGroupID" runat="server"></asp:TextBox>
            <uc:Controls_AccessRightsCtrl ID="ucUserGroupRights" runat="server"></uc:Controls_AccessRightsCtrl>
            <asp:Label ID="lblErrMsgGroup" runat="server"></asp:Label>
          </asp:View>
          <asp:View ID="vueDistributions" runat="server">
            <asp:Label ID="Label8" runat="server"></asp:Label>
            <vw:ImageLinkButton ID="btnUserDistSave" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnUserDistCancel" runat="server"></vw:ImageLinkButton>
            <asp:Panel ID="panViewUserDist" runat="server"></asp:Panel>
          </asp:View>
        </asp:MultiView>
      </asp:View>
    </asp:MultiView>
</asp:Content>
