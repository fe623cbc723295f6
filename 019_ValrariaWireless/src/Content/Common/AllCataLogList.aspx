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
    <h1><%= interfaceStringAllCatalogList %></h1>
    <%-- each saved search: its key and name and "True" when it asks for values, else its id, name and "False" --%>
    <% string module = strResultPath == strNavOppUrl ? "opp" : strResultPath == strNavCSUrl ? "cs" : "ab"; %>
    <% if (CatListList != null) foreach (System.Collections.ArrayList item in CatListList) { %>
    <div><a href="<%= (string)item[2] == "True" ? strAppPath + "/mvc/Dialogs/SearchCatalogPromptForValues?key=" + HttpUtility.UrlEncode((string)item[0]) + "&module=" + module + "&fromAllCategories=true" : strResultPath + "?CatalogsSearch=" + HttpUtility.UrlEncode((string)item[0]) %>"><%= HttpUtility.HtmlEncode(item[1]) %></a></div>
    <% } %>
  </form>
</body>
</html>
