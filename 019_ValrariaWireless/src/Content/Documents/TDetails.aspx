<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Documents.TDetails" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceStringTitle %></title>
</head>
<body>
  <form id="FormDocDetail" runat="server">
    <asp:ScriptManager id="PageScriptManager" runat="server" EnablePageMethods="true" />
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <a id="Ae" href="#" runat="server">Ae</a>
    <a id="Ad" href="#" runat="server">Ad</a>
    <asp:LinkButton id="btnSendEmail" runat="server" OnClick="SendEmailDoc"><%= interfaceStringEmail %></asp:LinkButton>
    <asp:LinkButton id="btnDelete" runat="server" OnClick="DeleteDoc"><%= interfaceStringDelete %></asp:LinkButton>
  </form>
</body>
</html>
