<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Content_DBManagement" MasterPageFile="~/LeftPanelMenu.master" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:Content ID="PageContent" ContentPlaceHolderID="MaxAdminPageContent" runat="server">
    <asp:ScriptManager ID="ScriptManagerDBM" runat="server" EnablePageMethods="true"></asp:ScriptManager>
    <asp:UpdatePanel ID="updUsersPage" runat="server">
      <ContentTemplate>
      </ContentTemplate>
    </asp:UpdatePanel>
    <asp:Image ID="SectionImage" runat="server"></asp:Image>
    <asp:Label ID="SectionTitle" runat="server"></asp:Label>
    <asp:Label ID="SectionSubTitle" runat="server"></asp:Label>
    <asp:MultiView ID="mtvDBM" runat="server">
      <asp:View ID="vueDBMHome" runat="server">
        <asp:Table ID="HomePageTable" runat="server"></asp:Table>
      </asp:View>
      <asp:View ID="vueDBMNew" runat="server">
        <asp:Label ID="Label19" runat="server"></asp:Label>
        <vw:ImageLinkButton ID="btnDBMNewSave" runat="server" OnClick="btnDBMNewSave_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnDBMNewCancel" runat="server" OnClick="btnDBMNewCancel_Click"></vw:ImageLinkButton>
        <asp:Label ID="lblDBNewHeading" runat="server"></asp:Label>
        <asp:Label ID="Label4" runat="server"></asp:Label>
        <asp:TextBox ID="txtDBMNewName" runat="server"></asp:TextBox>
        <asp:RequiredFieldValidator ID="vrfDBMNewABName" runat="server"></asp:RequiredFieldValidator>
        <asp:Label ID="Label11" runat="server"></asp:Label>
        <asp:TextBox ID="txtDBMNewDbName" runat="server"></asp:TextBox>
        <asp:DropDownList ID="ddlDBMNewAddrBook" runat="server" OnSelectedIndexChanged="ddlDBMNewAddrBook_SelectedIndexChanged"></asp:DropDownList>
        <asp:RequiredFieldValidator ID="vrfDBMNewDbName" runat="server"></asp:RequiredFieldValidator>
        <asp:RegularExpressionValidator ID="revDBMNewDbName" runat="server"></asp:RegularExpressionValidator>
        <asp:Label ID="Label12" runat="server"></asp:Label>
        <asp:DropDownList ID="ddlDBMNewDbCollations" runat="server"></asp:DropDownList>
        <asp:RequiredFieldValidator ID="vrfDBMNewCol" runat="server"></asp:RequiredFieldValidator>
        <asp:RadioButton ID="rdDBMNewCreate" runat="server"></asp:RadioButton>
        <asp:RadioButton ID="rdDBMNewEmploy" runat="server"></asp:RadioButton>
        <asp:ValidationSummary ID="vsmDBMNew" runat="server"></asp:ValidationSummary>
        <asp:CustomValidator ID="vcmDBMNewExtra" runat="server"></asp:CustomValidator>
      </asp:View>
      <asp:View ID="vueDBMOpen" runat="server">
        <asp:Label ID="Label16" runat="server"></asp:Label>
        <vw:ImageLinkButton ID="btnDBMOpenLogin" runat="server" OnClick="btnDBMOpenLogin_Click"></vw:ImageLinkButton>
        <asp:Label ID="Label7" runat="server"></asp:Label>
        <asp:DropDownList ID="ddlDBMOpenAddrBook" runat="server"></asp:DropDownList>
        <asp:Label ID="Label5" runat="server"></asp:Label>
        <asp:TextBox ID="txtDBMOpenUserId" runat="server"></asp:TextBox>
        <asp:RequiredFieldValidator ID="vrfDBMOpenId" runat="server"></asp:RequiredFieldValidator>
        <asp:Label ID="Label6" runat="server"></asp:Label>
        <asp:TextBox ID="txtDBMOpenPwd" runat="server"></asp:TextBox>
        <asp:RequiredFieldValidator ID="vrfDBMOpenPwd" runat="server"></asp:RequiredFieldValidator>
        <asp:ValidationSummary ID="vsmDBMOpen" runat="server"></asp:ValidationSummary>
        <asp:CustomValidator ID="vcmDBMOpenExtra" runat="server"></asp:CustomValidator>
      </asp:View>
      <asp:View ID="vueDBMDel" runat="server">
        <asp:Label ID="Label3" runat="server"></asp:Label>
        <vw:ImageLinkButton ID="btnDBMDelDel" runat="server" OnClick="btnDBMDelDel_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnDBMDelCancel" runat="server" OnClick="btnDBMDelCancel_Click"></vw:ImageLinkButton>
        <asp:Label ID="Label8" runat="server"></asp:Label>
        <asp:DropDownList ID="ddlDBMDelAddrBook" runat="server"></asp:DropDownList>
        <asp:Label ID="Label9" runat="server"></asp:Label>
        <asp:TextBox ID="txtDBMDelUserId" runat="server"></asp:TextBox>
        <asp:RequiredFieldValidator ID="vrfDBMDelId" runat="server"></asp:RequiredFieldValidator>
        <asp:Label ID="Label10" runat="server"></asp:Label>
        <asp:TextBox ID="txtDBMDelPwd" runat="server"></asp:TextBox>
        <asp:RequiredFieldValidator ID="vrfDBMDelPwd" runat="server"></asp:RequiredFieldValidator>
        <asp:ValidationSummary ID="vsmDBMDel" runat="server"></asp:ValidationSummary>
        <asp:CustomValidator ID="vcmDBMDelExtra" runat="server"></asp:CustomValidator>
      </asp:View>
      <asp:View ID="vueDBMLogonAB" runat="server">
        <asp:Label ID="Label20" runat="server"></asp:Label>
        <vw:ImageLinkButton ID="btnDBMLoginABOK" runat="server" OnClick="btnDBMLoginABOK_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnDBMLoginABCancel" runat="server" OnClick="btnDBMLoginABCancel_Click"></vw:ImageLinkButton>
        <asp:Label ID="Label1" runat="server"></asp:Label>
        <asp:Label ID="Label13" runat="server"></asp:Label>
        <asp:TextBox ID="txtDBMLoginABName" runat="server"></asp:TextBox>
        <asp:Label ID="Label14" runat="server"></asp:Label>
        <asp:TextBox ID="txtDBMLoginABUserID" runat="server"></asp:TextBox>
        <asp:RequiredFieldValidator ID="vrfLoginABId" runat="server"></asp:RequiredFieldValidator>
        <asp:Label ID="Label15" runat="server"></asp:Label>
        <asp:TextBox ID="txtDBMLoginABPwd" runat="server"></asp:TextBox>
        <asp:RequiredFieldValidator ID="vrfLoginABPwd" runat="server"></asp:RequiredFieldValidator>
        <asp:CustomValidator ID="vcmDBMLoginABExtra" runat="server"></asp:CustomValidator>
      </asp:View>
      <asp:View ID="vueDBMLoginDB" runat="server">
        <asp:Label ID="Label2" runat="server"></asp:Label>
        <vw:ImageLinkButton ID="btnDBMLoginDBOK" runat="server" OnClick="btnDBMLoginDBOK_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnDBMLoginDBCancel" runat="server" OnClick="btnDBMLoginDBCancel_Click"></vw:ImageLinkButton>
        <asp:Label ID="lblDBNewSubHeading" runat="server"></asp:Label>
        <asp:Label ID="Label25" runat="server"></asp:Label>
        <asp:RadioButton ID="rdDBMLoginDBWin" runat="server"></asp:RadioButton>
        <asp:RadioButton ID="rdDBMLoginDBSQL" runat="server"></asp:RadioButton>
        <asp:Label ID="Label17" runat="server"></asp:Label>
        <asp:TextBox ID="txtDBMLoginDBUserId" runat="server"></asp:TextBox>
        <asp:RequiredFieldValidator ID="vrfDBMLoginDBId" runat="server"></asp:RequiredFieldValidator>
        <asp:Label ID="Label18" runat="server"></asp:Label>
        <asp:TextBox ID="txtDBMLoginDBPwd" runat="server"></asp:TextBox>
        <asp:RequiredFieldValidator ID="vrfDBMLoginDBPwd" runat="server"></asp:RequiredFieldValidator>
        <asp:ValidationSummary ID="vsmDBLogin" runat="server"></asp:ValidationSummary>
        <asp:CustomValidator ID="vcmDBMLoginDBExtra" runat="server"></asp:CustomValidator>
      </asp:View>
      <asp:View ID="vueDBMMsg" runat="server">
        <asp:Label ID="Label21" runat="server"></asp:Label>
        <vw:ImageLinkButton ID="btnDBMMsgOK" runat="server" OnClick="btnDBMMsgOK_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnDBMMsgCancel" runat="server" OnClick="btnDBMMsgCancel_Click"></vw:ImageLinkButton>
        <asp:Label ID="lblDBMMsg" runat="server"></asp:Label>
        <asp:HiddenField ID="hdfDBMMsgType" runat="server"></asp:HiddenField>
        <asp:HiddenField ID="hdfDBMMsgCallerID" runat="server"></asp:HiddenField>
        <asp:HiddenField ID="hdfDBMMsgTaskID" runat="server"></asp:HiddenField>
        <asp:HiddenField ID="hdfCmdArg01" runat="server"></asp:HiddenField>
        <asp:HiddenField ID="hdfCmdArg02" runat="server"></asp:HiddenField>
        <asp:HiddenField ID="hdfCmdArg03" runat="server"></asp:HiddenField>
        <asp:HiddenField ID="hdfCmdArg04" runat="server"></asp:HiddenField>
      </asp:View>
      <asp:View ID="vueDBMImport" runat="server">
        <asp:Label ID="Label22" runat="server"></asp:Label>
        <vw:ImageLinkButton ID="btnDBMImpOK" runat="server" OnClick="btnDBMImpOK_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnDBMImpCancel" runat="server" OnClick="btnDBMImpCancel_Click"></vw:ImageLinkButton>
        <asp:UpdatePanel ID="uppDMBImp" runat="server">
          <ContentTemplate>
          </ContentTemplate>
        </asp:UpdatePanel>
        <asp:Label ID="Label23" runat="server"></asp:Label>
        <asp:Label ID="lblDBMImpFileName" runat="server"></asp:Label>
        <asp:FileUpload ID="fupDBMImpUpload" runat="server"></asp:FileUpload>
        <asp:CheckBox ID="ckDBMImpReset" runat="server" OnCheckedChanged="ckDBMImpReset_CheckedChanged"></asp:CheckBox>
        <asp:Label ID="lblDBMImpMessage" runat="server"></asp:Label>
        <asp:Label ID="lblDBMIndicator" runat="server"></asp:Label>
        <asp:CustomValidator ID="vcmDBMImport" runat="server"></asp:CustomValidator>
      </asp:View>
      <asp:View ID="vueDBMReset" runat="server">
        <asp:Label ID="Label24" runat="server"></asp:Label>
        <vw:ImageLinkButton ID="btnDBMResetOK" runat="server" OnClick="btnDBMResetOK_Click"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnDBMResetCancel" runat="server" OnClick="btnDBMResetCancel_Click"></vw:ImageLinkButton>
        <asp:Label ID="lblDBMResetMessage" runat="server"></asp:Label>
        <asp:CustomValidator ID="vcmDBMReset" runat="server"></asp:CustomValidator>
      </asp:View>
    </asp:MultiView>
</asp:Content>
