<%@ Page Language="C#" Inherits="Valraria.Wireless.TPortNav" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceStringTitle %></title>
</head>
<body>
  <form id="FormPortNav" runat="server">
    <asp:ScriptManager id="PageScriptManager" runat="server" EnablePageMethods="true" />
    <h1><%= interfaceStringTitle %></h1>
    <div class="quicksearch">
      <%= interfaceStringQuickSearch %>
      <input type="text" id="quickSearchText" placeholder="<%= interfaceStringSearchCoByName %>" />
      <a href="javascript:doQuickSearch();"><%= interfaceStringQuickSearch %></a>
    </div>
    <ul class="menu">
      <li><a href="<%= strNavABUrl %>"><img src="<%= strImgAB %>" alt="" /><%= interfaceStringABook %></a></li>
      <li><a href="<%= strNavOppUrl %>"><img src="<%= strImgOpp %>" alt="" /><%= interfaceStringOpps %></a></li>
      <li><a href="<%= strNavCSUrl %>"><img src="<%= strImgCS %>" alt="" /><%= interfaceStringCSCases %></a></li>
      <li><a href="<%= strNavCalendarUrl %>"><img src="<%= strImgCal %>" alt="" /><%= interfaceStringCal %></a></li>
      <li><a href="<%= strCLibUrl %>"><img src="<%= strImgCLib %>" alt="" /><%= interfaceStringCLibrary %></a></li>
      <li><a href="<%= strNavdashUrl %>"><img src="<%= strImgDash %>" alt="" /><%= interfaceStringDashboards %></a></li>
      <li><a href="<%= strPrefUrl %>"><img src="<%= strImgPref %>" alt="" /><%= interfaceStringPreferences %></a></li>
      <li><a href="<%= strHelpUrl %>"><img src="<%= strImgHelp %>" alt="" /><%= interfaceStringHelp %></a></li>
    </ul>
    <div class="quickaccess"><%= interfaceStringQA %>
      <% foreach (var group in qaList) { foreach (Valraria.Wireless.QuichAccessItem item in group.Value) { %>
      <a href="javascript:quickAccess('<%= HttpUtility.JavaScriptStringEncode(item.QAKey) %>', '<%= HttpUtility.JavaScriptStringEncode(item.Module) %>');"><img src="<%= item.Icon %>" alt="" /><%= item.LabelTxt %></a>
      <% } } %>
    </div>
    <a href="javascript:doLogOut();"><%= interfaceStringLogout %></a>
    <script type="text/javascript">
      function doQuickSearch() {
        var text = document.getElementById('quickSearchText').value;
        if (text == '') { alert('<%= HttpUtility.JavaScriptStringEncode(strErrorEmptySearchText) %>'); return; }
        PageMethods.DoQuickSearch(text, function (result) {
          if (result != null) location.href = '<%= strNavABUrl %>';
          else location.href = '<%= strAppPath %>/SessionTimeout.aspx';
        });
      }
      // QuickAccessSearch answers "PROMPT<catalog key>" (a saved search that asks for values), "SAVEDSEARCH<id>",
      // "FAVLIST<id>", or the message to show.
      function quickAccess(key, module) {
        var results = { ab: '<%= strNavABUrl %>', opp: '<%= strNavOppUrl %>', cs: '<%= strNavCSUrl %>' }[module] || '<%= strNavABUrl %>';
        PageMethods.QuickAccessSearch(key, module, function (reply) {
          if (reply == null) location.href = '<%= strAppPath %>/SessionTimeout.aspx';
          else if (reply.indexOf('PROMPT') == 0) location.href = '<%= strAppPath %>/mvc/Dialogs/SearchCatalogPromptForValues?key=' + encodeURIComponent(reply.substring(6)) + '&module=' + module + '&fromAllCategories=false&FromNav=true';
          else if (reply.indexOf('SAVEDSEARCH') == 0) location.href = results + '?CatalogsSearch=' + encodeURIComponent(reply.substring(11));
          else if (reply.indexOf('FAVLIST') == 0) location.href = results + '?FavoriteSearch=' + encodeURIComponent(reply.substring(7));
          else alert(reply);
        });
      }
      function doLogOut() {
        PageMethods.DoLogOut(function (url) { location.href = url ? url : '<%= strOutUrl %>'; });
      }
    </script>
  </form>
</body>
</html>
