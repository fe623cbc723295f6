<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.LoginPage" %>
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
      <input type="hidden" id="hidBrowserTimezoneOffSet" runat="server" />
      <input type="hidden" id="hidClientDate" runat="server" />
      <input type="hidden" id="hidCustomerID" runat="server" />
      <input type="hidden" id="hidUrl" runat="server" />
      <input type="hidden" id="hidSSoTxt" runat="server" />
      <input type="hidden" id="hisIsSamlLogin" runat="server" />
      <asp:Image ID="logoImage" runat="server"></asp:Image>
      <asp:Panel ID="panelMain" runat="server"></asp:Panel>
      <asp:DropDownList ID="cmbAbList" runat="server"></asp:DropDownList>
      <asp:Label ID="txtAbHardcode" runat="server"></asp:Label>
      <input type="hidden" id="ntAbHardCodeKey" runat="server" />
      <asp:TextBox ID="LoginName" runat="server"></asp:TextBox>
      <asp:TextBox ID="LoginPassword" runat="server" TextMode="Password"></asp:TextBox>
      <asp:CheckBox ID="cbRememberMe" runat="server"></asp:CheckBox>
      <asp:DropDownList ID="GoToPage" runat="server"></asp:DropDownList>
      <asp:ImageButton ID="btnLogin" runat="server"></asp:ImageButton>
      <asp:Button ID="smalbtn" runat="server" OnClick="smalbtn_Click"></asp:Button>
      <asp:Label ID="TrialLabel" runat="server"></asp:Label>
      <asp:Label ID="ErrorLabel" runat="server"></asp:Label>
      <asp:Panel ID="panelNT" runat="server"></asp:Panel>
      <asp:Label ID="NtLoginMessage" runat="server"></asp:Label>
      <asp:TextBox ID="LoginNameNt" runat="server"></asp:TextBox>
      <asp:TextBox ID="LoginPasswordNt" runat="server" TextMode="Password"></asp:TextBox>
      <asp:ImageButton ID="btnLoginNt" runat="server"></asp:ImageButton>
      <asp:ImageButton ID="btnCancelNt" runat="server"></asp:ImageButton>
      <asp:Label ID="ErrorLabelNt" runat="server"></asp:Label>
      <div id="pwBox" runat="server"></div>
      <asp:Label ID="pwTitile" runat="server"></asp:Label>
      <asp:Label ID="pwBody" runat="server"></asp:Label>
      <asp:Label ID="pwFooter" runat="server"></asp:Label>
  </form>
</body>
</html>
