<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Opportunities.TSearchResultsTable" %>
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
    <div class="warning"><%= errorMsg %></div>
    <% if (!hideSearch) { %><a href="<%= strSearchPageUrl %>"><%= interfaceStringSearchBasicFields %></a><% } %>
    <a href="<%= strSettingsUrl %>"><%= interfaceStringSettings %></a>
    <%-- each row: the opportunity's key (URL-encoded), its status icon, then each column's text and detail --%>
    <table>
      <tr><th></th><% foreach (string header in headerList) { %><th><%= HttpUtility.HtmlEncode(header) %></th><% } %></tr>
      <% foreach (System.Collections.ArrayList row in displayList) if (row.Count > 2) { %>
      <tr><td><a href="<%= strAppPath %>/Content/Opportunities/TDetails.aspx?key=<%= row[0] %>"><img src="<%= row[1] %>" alt="" /></a></td>
        <% for (int i = 2; i + 1 < row.Count; i += 2) { %><td><%= row[i] %> <%= row[i + 1] %></td><% } %></tr>
      <% } %>
    </table>
  </form>
</body>
</html>
