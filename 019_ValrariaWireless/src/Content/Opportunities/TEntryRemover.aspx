<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Opportunities.TEntryRemover" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceStringTitle %></title>
</head>
<body>
  <form id="FormOppUnassign" runat="server">
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <asp:Literal id="erMsg" runat="server" />
    <input type="hidden" id="strSelectUnassign" runat="server" />
    <asp:LinkButton id="btnUnassign" runat="server" OnClick="btnUnassign_OnClick"><%= interfaceStringUnassign %></asp:LinkButton>
  </form>
</body>
</html>
