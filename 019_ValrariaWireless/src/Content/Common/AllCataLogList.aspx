<%@ Page Language="C#" Inherits="Valraria.Wireless.AllCatalogList" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceBrowserTitle %></title>
</head>
<body>
  <form id="formAllFav" runat="server">
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <% if (CatListList != null) { %><table id="CatListList"><% foreach (object row in CatListList) { %><tr><% foreach (object cell in (row is System.Collections.ArrayList ? (System.Collections.IEnumerable)row : new object[] { row })) { %><td><%= HttpUtility.HtmlEncode(Convert.ToString(cell)) %></td><% } %></tr><% } %></table><% } %>
  </form>
</body>
</html>
