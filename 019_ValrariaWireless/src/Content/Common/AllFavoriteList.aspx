<%@ Page Language="C#" Inherits="Valraria.Wireless.AllFavoriteList" %>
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
    <h1><%= interfaceStringAllFavoriteList %></h1>
    <% if (FavListList != null) foreach (string item in FavListList) { %>
    <div><a href="<%= strResultPath %>?FavoriteSearch=<%= HttpUtility.UrlEncode(item.Split(' ')[0]) %>"><%= HttpUtility.HtmlEncode(item.Substring(item.IndexOf(' ') + 1)) %></a></div>
    <% } %>
  </form>
</body>
</html>
