<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Intro" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
  <title></title>
</head>
<body>
  <form id="Form1" runat="server">
    <asp:ScriptManager ID="ScriptManagerPage" runat="server" EnablePageMethods="true"></asp:ScriptManager>
      <asp:Label ID="ErrorMessageLine" runat="server"></asp:Label>
      <input type="hidden" id="hidBrowserTimezoneOffSet" runat="server" />
      <input type="hidden" id="hidClientDate" runat="server" />
  </form>
</body>
</html>
