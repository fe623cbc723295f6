<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.CSCases.TDefault" %>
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
    <% string searchResultsUrl = strAppPath + Valraria.Wireless.UrlManagement.CSCaseSearchResultUrl(null, isTablet); %>
    <div class="warning"><%= warningMsg %></div>
    <input type="hidden" id="textSelectSeachStatus" runat="server" />
    <input type="hidden" id="textSelectSeachBy" runat="server" />
    <input type="hidden" id="textSelectSeachFor" runat="server" />
    <h2><%= interfaceStringSearchCSCases %></h2>
    <div><%= interfaceStringSearchColumn %>
      <select id="searchStatus"><option value="ALL"><%= interfaceStringAllCases %></option>
        <% if (statusList != null) foreach (string item in statusList) { %><option value="<%= HttpUtility.HtmlAttributeEncode(item.Split(' ')[0]) %>"><%= HttpUtility.HtmlEncode(item.Substring(item.IndexOf(' ') + 1)) %></option><% } %>
      </select></div>
    <div><%= interfaceStringSearchBy %>
      <select id="searchBy" onchange="searchByChanged();">
        <option value="Assign"><%= interfaceStringAssignedTo %></option>
        <option value="Company"><%= interfaceStringCompany %></option>
        <option value="CaseType"><%= interfaceStringCaseType %></option>
        <option value="Priority"><%= interfaceStringPriority %></option>
      </select></div>
    <div><%= interfaceStringSearchFor %>
      <select id="searchForList"><option value="-1"><%= interfaceStringMyCase %></option><option value=""><%= interfaceStringAnyUsers %></option>
        <% if (assignToList != null) foreach (string item in assignToList) { %><option value="<%= HttpUtility.HtmlAttributeEncode(item.Split(' ')[0]) %>"><%= HttpUtility.HtmlEncode(item.Substring(item.IndexOf(' ') + 1)) %></option><% } %>
      </select>
      <input type="text" id="searchForText" style="display:none" /></div>
    <a href="javascript:searchCases(false);"><%= interfaceStringSearch %></a>
    <h2><%= interfaceStringSearchCaseNum %></h2>
    <div><input type="text" id="caseNumber" /> <a href="javascript:searchCases(true);"><%= interfaceStringSearch %></a></div>
    <h2><%= interfaceStringFavoriteList %></h2>
    <% if (mFListList != null) foreach (string item in mFListList) { %>
    <div><a href="<%= searchResultsUrl %>?FavoriteSearch=<%= HttpUtility.UrlEncode(item.Split(' ')[0]) %>"><%= HttpUtility.HtmlEncode(item.Substring(item.IndexOf(' ') + 1)) %></a></div>
    <% } %>
    <h2><%= interfaceStringCategoryList %></h2>
    <% if (CatListList != null) foreach (System.Collections.ArrayList item in CatListList) { %>
    <div><a href="<%= (string)item[2] == "True" ? strAppPath + "/mvc/Dialogs/SearchCatalogPromptForValues?key=" + HttpUtility.UrlEncode((string)item[0]) + "&module=cs&fromAllCategories=false" : searchResultsUrl + "?CatalogsSearch=" + HttpUtility.UrlEncode((string)item[0]) %>"><%= HttpUtility.HtmlEncode(item[1]) %></a></div>
    <% } %>
    <script type="text/javascript">
      var searchResults = '<%= searchResultsUrl %>';
      // The status, search-by and search-for choices go to DoCSCasesSearch, which keeps the search for the results
      // page; an empty status and search-by search by case number.
      function searchCases(byNumber) {
        var by = byNumber ? '' : document.getElementById('searchBy').value;
        var value = by == 'Company' ? document.getElementById('searchForText').value : document.getElementById('searchForList').value;
        var caseText = document.getElementById('caseNumber').value;
        if ((byNumber && caseText == '') || (by == 'Company' && value == '')) { alert('<%= strErrorEmptySearchText %>'); return; }
        document.getElementById('textSelectSeachStatus').value = byNumber ? '' : document.getElementById('searchStatus').value;
        document.getElementById('textSelectSeachBy').value = by;
        document.getElementById('textSelectSeachFor').value = value;
        PageMethods.DoCSCasesSearch(document.getElementById('textSelectSeachStatus').value, by, value, caseText, function (result) {
          location.href = result == null ? '<%= strAppPath %>/SessionTimeout.aspx' : searchResults;
        });
      }
      // A company is typed; the assignees, case types and priorities come from GetSearchForItems (display: value).
      function searchByChanged() {
        var by = document.getElementById('searchBy').value, list = document.getElementById('searchForList');
        document.getElementById('searchForText').style.display = by == 'Company' ? '' : 'none';
        list.style.display = by == 'Company' ? 'none' : '';
        if (by == 'Company') return;
        PageMethods.GetSearchForItems(by, function (items) {
          list.options.length = 0;
          if (by == 'Assign') { list.add(new Option('<%= HttpUtility.JavaScriptStringEncode(interfaceStringMyCase) %>', '-1')); list.add(new Option('<%= HttpUtility.JavaScriptStringEncode(interfaceStringAnyUsers) %>', '')); }
          for (var name in items) list.add(new Option(name, items[name]));
        });
      }
    </script>
  </form>
</body>
</html>
