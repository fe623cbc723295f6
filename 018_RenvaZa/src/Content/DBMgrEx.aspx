<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.DBMgrEx" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
  <title id="pageTitle" runat="server"></title>
</head>
<body>
  <form id="form1" runat="server">
    <asp:ScriptManager ID="ScriptManagerPage" runat="server" EnablePageMethods="true"></asp:ScriptManager>
      <asp:Image ID="logoImage" runat="server"></asp:Image>
      <asp:MultiView ID="mtvDBMgr" runat="server">
        <asp:View ID="vueNewAB" runat="server">
          <asp:Label ID="Label2" runat="server"></asp:Label>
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
        <asp:View ID="vueLoginAB" runat="server">
          <asp:Label ID="Label3" runat="server"></asp:Label>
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
          <asp:ValidationSummary ID="vsmLoginAB" runat="server"></asp:ValidationSummary>
          <asp:CustomValidator ID="vcmDBMLoginABExtra" runat="server"></asp:CustomValidator>
        </asp:View>
        <asp:View ID="vueMessage" runat="server">
          <asp:Label ID="Label5" runat="server"></asp:Label>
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
      </asp:MultiView>
  </form>
</body>
</html>
