<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Calendar.TDetailsAppt" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= strTitle %></title>
</head>
<body>
  <form id="MainForm" runat="server">
    <asp:ScriptManager id="PageScriptManager" runat="server" EnablePageMethods="true" />
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <uc:Overlay id="idOverlay" runat="server" />
  </form>
</body>
</html>
