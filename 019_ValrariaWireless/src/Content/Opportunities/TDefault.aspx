<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Opportunities.TDefault" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceBrowserTitle %></title>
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
    <% string searchResultsUrl = strAppPath + Valraria.Wireless.UrlManagement.OpportunitySearchResultUrl(null, isTablet); %>
    <div class="warning"><%= warningMsg %></div>
    <h2><%= interfaceStringSearchOpp %></h2>
    <div><%= interfaceStringStatus %>
      <select id="searchStatus">
        <option value="sALL"><%= interfaceStringStatusAll %></option><option value="s0"><%= interfaceStringStatusNew %></option>
        <option value="s2"><%= interfaceStringStatusInProgress %></option><option value="s3"><%= interfaceStringStatusWon %></option>
        <option value="s4"><%= interfaceStringStatusLost %></option><option value="s5"><%= interfaceStringStatusAbandoned %></option>
        <option value="s6"><%= interfaceStringStatusSuspended %></option>
      </select></div>
    <div><%= interfaceStringSearchBy %>
      <select id="searchBy" onchange="searchByChanged();">
        <option value="Company"><%= interfaceStringCompany %></option><option value="Stage"><%= interfaceStringStage %></option>
        <option value="Team"><%= interfaceStringTeam %></option><option value="TeamLeader"><%= interfaceStringLeader %></option>
      </select></div>
    <div id="processRow" style="display:none"><%= interfaceStringSearchProcess %> <select id="searchProcess" runat="server" onchange="loadStages();"></select></div>
    <div><%= interfaceStringSearchFor %> <input type="text" id="textSearchCmpy" runat="server" /><select id="searchForList" style="display:none"></select></div>
    <a id="oppSearchBtn" href="javascript:searchOpps();" runat="server"><%= interfaceStringSearch %></a>
    <input type="hidden" id="textSelectSearchStatus" runat="server" />
    <input type="hidden" id="textSelectSearchBy" runat="server" />
    <input type="hidden" id="textSelectSearchProcess" runat="server" />
    <input type="hidden" id="textSelectSearchFor" runat="server" />
    <h2><%= interfaceStringFavoriteList %></h2>
    <% if (ABListList != null) foreach (string item in ABListList) { %>
    <div><a href="<%= searchResultsUrl %>?FavoriteSearch=<%= HttpUtility.UrlEncode(item.Split(' ')[0]) %>"><%= item.Substring(item.IndexOf(' ') + 1) %></a></div>
    <% } %>
    <h2><%= interfaceStringCategoryList %></h2>
    <% if (CatListList != null) foreach (System.Collections.ArrayList item in CatListList) { %>
    <div><a href="<%= (string)item[2] == "True" ? strAppPath + "/mvc/Dialogs/SearchCatalogPromptForValues?key=" + HttpUtility.UrlEncode((string)item[0]) + "&module=opp&fromAllCategories=false" : searchResultsUrl + "?CatalogsSearch=" + HttpUtility.UrlEncode((string)item[0]) %>"><%= HttpUtility.HtmlEncode(item[1]) %></a></div>
    <% } %>
    <script type="text/javascript">
      function submitonenter(e, field) { if (e.keyCode == 13) searchOpps(); }
      // DoAjaxOppSearch keeps the search for the results page: a company name typed, a team or leader chosen, or a
      // stage, whose opportunity search key stands for the page's key.
      function searchOpps() {
        var by = document.getElementById('searchBy').value, list = document.getElementById('searchForList');
        var value = by == 'Company' ? document.getElementById('textSearchCmpy').value : list.value;
        if (value == '' || value == null) { alert('<%= HttpUtility.JavaScriptStringEncode(strErrorEmptySearchText) %>'); return; }
        document.getElementById('textSelectSearchStatus').value = document.getElementById('searchStatus').value;
        document.getElementById('textSelectSearchBy').value = by;
        document.getElementById('textSelectSearchFor').value = value;
        PageMethods.DoAjaxOppSearch(by == 'Stage' ? value : '<%= HttpUtility.JavaScriptStringEncode(sCurrentKey) %>',
          document.getElementById('searchStatus').value, by, by == 'Stage' ? '' : value, function (result) {
            location.href = result == null ? '<%= strAppPath %>/SessionTimeout.aspx' : '<%= searchResultsUrl %>';
          });
      }
      function fill(items) {
        var list = document.getElementById('searchForList');
        list.options.length = 0;
        for (var name in items) list.add(new Option(name, items[name]));
      }
      // The teams and leaders come from GetSearchForItems, the stages of the chosen sales process from GetStageItems.
      function searchByChanged() {
        var by = document.getElementById('searchBy').value;
        document.getElementById('textSearchCmpy').style.display = by == 'Company' ? '' : 'none';
        document.getElementById('searchForList').style.display = by == 'Company' ? 'none' : '';
        document.getElementById('processRow').style.display = by == 'Stage' ? '' : 'none';
        if (by == 'Stage') loadStages();
        else if (by != 'Company') PageMethods.GetSearchForItems(by, fill);
      }
      function loadStages() {
        var process = document.getElementById('searchProcess').value;
        document.getElementById('textSelectSearchProcess').value = process;
        PageMethods.GetStageItems(process, 1, fill);
      }
    </script>
  </form>
</body>
</html>
