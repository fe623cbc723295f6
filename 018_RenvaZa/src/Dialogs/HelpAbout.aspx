<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Dialogs.HelpAbout" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
  <title></title>
</head>
<body>
  <form id="MxAbout" runat="server">
    <asp:ScriptManager ID="ScriptManagerPage" runat="server" EnablePageMethods="true"></asp:ScriptManager>
      <div id="pageTitle" runat="server"></div>
      <input type="hidden" id="bCustomizationOn" runat="server" />
      <asp:Image ID="imgValraria" runat="server"></asp:Image>
      <asp:Panel ID="PanelTopLeft" runat="server"></asp:Panel>
      <asp:Panel ID="PanelTopRight" runat="server"></asp:Panel>
      <asp:Label ID="lblHeader" runat="server"></asp:Label>
      <asp:TextBox ID="txtMessage" runat="server"></asp:TextBox>
      <asp:Panel ID="PanelMidLeft" runat="server"></asp:Panel>
      <asp:Panel ID="PanelMidRight" runat="server"></asp:Panel>
      <asp:Panel ID="PanelBottomLeft" runat="server"></asp:Panel>
      <asp:Panel ID="PanelBottomRight" runat="server"></asp:Panel>
      <asp:Button ID="CloseButton" runat="server"></asp:Button>
      <asp:Label ID="lblVersion" runat="server"></asp:Label>
      <asp:Label ID="lblDate" runat="server"></asp:Label>
  </form>
</body>
</html>
