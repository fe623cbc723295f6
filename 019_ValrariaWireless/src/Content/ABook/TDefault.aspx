<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.ABook.TDefault" %>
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
    <uc:Overlay id="idOverlay" runat="server" />
    <% string searchResultsUrl = strAppPath + Valraria.Wireless.UrlManagement.AbSearchResultsUrl(null, isTablet); %>
    <div class="warning"><%= warningMsg %></div>
    <h2><%= interfaceStringSearchABook %></h2>
    <div><%= interfaceStringSearchBy %>
      <select id="searchBy">
        <option value="LastName"><%= interfaceStringLastName %></option><option value="FirstName"><%= interfaceStringFisrtName %></option>
        <option value="CompanyName"><%= interfaceStringCompany %></option><option value="Phones"><%= interfaceStringPhone %></option>
        <option value="EmailAddress1"><%= interfaceStringEmail %></option><option value="City"><%= interfaceStringCity %></option>
        <option value="StateProvince"><%= interfaceStringProvince %></option><option value="ZipCode"><%= interfaceStringPostcode %></option>
        <option value="AddressLine1"><%= interfaceStringAddressLine1 %></option>
      </select></div>
    <div><%= interfaceStringSearchFor %> <input type="text" id="textSearchfor" runat="server" /></div>
    <div><%= interfaceStringMatching %>
      <input type="checkbox" id="ichkCompany" runat="server" checked="checked" /><%= interfaceStringCompanies %>
      <input type="checkbox" id="ichkIndividual" runat="server" checked="checked" /><%= interfaceStringIndividual %>
      <input type="checkbox" id="ichkContact" runat="server" checked="checked" /><%= interfaceStringContact %></div>
    <a id="abSearchBtn1" href="javascript:searchEntries();" runat="server"><%= interfaceStringSearch %></a>
    <input type="hidden" id="textSelectSeachBy" runat="server" />
    <h2><%= interfaceStringFavoriteList %></h2>
    <% if (ABListList != null) foreach (string item in ABListList) { %>
    <div><a href="<%= searchResultsUrl %>?FavoriteSearch=<%= HttpUtility.UrlEncode(item.Split(' ')[0]) %>"><%= item.Substring(item.IndexOf(' ') + 1) %></a></div>
    <% } %>
    <h2><%= interfaceStringCategoryList %></h2>
    <% if (CatListList != null) foreach (System.Collections.ArrayList item in CatListList) { %>
    <div><a href="<%= (string)item[2] == "True" ? strAppPath + "/mvc/Dialogs/SearchCatalogPromptForValues?key=" + HttpUtility.UrlEncode((string)item[0]) + "&module=ab&fromAllCategories=false" : searchResultsUrl + "?CatalogsSearch=" + HttpUtility.UrlEncode((string)item[0]) %>"><%= HttpUtility.HtmlEncode(item[1]) %></a></div>
    <% } %>
    <a id="abSearchBtn2" href="javascript:searchEntries();" runat="server"><%= interfaceStringSearch %></a>
    <script type="text/javascript">
      function submitonenter(e, field) { if (e.keyCode == 13) searchEntries(); }
      function ticked(id) { return document.getElementById(id).checked ? '1' : '0'; }
      // DoAjaxAbSearch keeps the search (the text in the chosen field, among the entry types ticked) for the results page.
      function searchEntries() {
        var text = document.getElementById('textSearchfor').value;
        if (text == '') { alert('<%= strErrorEmptySearchText %>'); return; }
        if (ticked('ichkCompany') + ticked('ichkIndividual') + ticked('ichkContact') == '000') { alert('<%= strErrorNoFindMatchSelect %>'); return; }
        document.getElementById('textSelectSeachBy').value = document.getElementById('searchBy').value;
        PageMethods.DoAjaxAbSearch(text, document.getElementById('searchBy').value, ticked('ichkCompany'), ticked('ichkIndividual'), ticked('ichkContact'),
          function (result) { location.href = result == null ? '<%= strAppPath %>/SessionTimeout.aspx' : '<%= searchResultsUrl %>'; });
      }
    </script>
  </form>
</body>
</html>
