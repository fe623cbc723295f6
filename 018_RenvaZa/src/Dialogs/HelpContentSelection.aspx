<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Dialogs.HelpContentSelection" %>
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
      <asp:Panel ID="mainPanel" runat="server"></asp:Panel>
      <asp:Table ID="mainTable" runat="server"></asp:Table>
      <asp:Label ID="labelTitle" runat="server"></asp:Label>
      <asp:Label ID="labelMsg1" runat="server"></asp:Label>
      <asp:RadioButtonList ID="rbtnListSelection" runat="server"></asp:RadioButtonList>
      <asp:Label ID="labelMsg2" runat="server"></asp:Label>
      <asp:Label ID="labelMsg3" runat="server"></asp:Label>
      <asp:Button ID="btnOk" runat="server"></asp:Button>
  </form>
</body>
</html>
