<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Calendar.TDetailsTask" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= strTitle %></title>
</head>
<body>
  <form id="MainForm" runat="server">
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <uc:Overlay id="idOverlay" runat="server" />
    <h1><%= strTitle %></h1>
    <div><%= strTaskDate %> <%= strTaskTime %></div>
    <div><%= strActivity %></div>
    <div><%= interfaceStringTaskWith %> <a href="<%= strTaskWithUrl %>"><%= strTaskWith %></a></div>
    <div><a href="<%= strParentUrl %>"><%= strParent %></a></div>
    <% if (canModifyAll) { %><div><%= interfaceStringTaskAction %>
      <a href="<%= strActionModifyUrl %>"><%= interfaceModify %></a> <a href="<%= strActionDeleteUrl %>"><%= interfaceDelete %></a>
      <a href="<%= strCompleteUrl %>"><%= interfaceComplete %></a></div><% } %>
  </form>
</body>
</html>
