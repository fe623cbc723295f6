<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.ABook.TEntryPicker" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceStringTitle %></title>
</head>
<body>
  <form id="EntryPickform" runat="server">
    <asp:ScriptManager id="PageScriptManager" runat="server" EnablePageMethods="true" />
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <h1><%= interfaceStringTitle %> <%= HttpUtility.HtmlEncode(strparentName) %></h1>
    <input type="hidden" id="hidMode" runat="server" />
    <div><%= interfaceStringSearchBy %>
      <select id="searchBy">
        <% if (searchByList != null) foreach (string item in searchByList) { string code = item.Substring(item.IndexOf(strSeparator) + strSeparator.Length); %>
        <option value="<%= code %>" <%= code == strSelectedSearchBy ? "selected=\"selected\"" : "" %>><%= item.Substring(0, item.IndexOf(strSeparator)) %></option>
        <% } %>
      </select></div>
    <div><%= interfaceStringSearchFor %> <input type="text" id="textSearchfor" runat="server" /></div>
    <div><input type="checkbox" id="check_IgnorLead" runat="server" /><%= interfaceStringIgnorLead %></div>
    <div style="<%= isHideCompetitorOnly ? "display:none" : "" %>"><input type="checkbox" id="check_CompetitorOnly" runat="server" /><%= interfaceStringCompetitorsOnly %></div>
    <asp:LinkButton id="btnSearch" runat="server" OnClick="btnSearch_OnClick" OnClientClick="copyChoices();"><%= interfaceStringSearch %></asp:LinkButton>
    <asp:Literal id="erMsg" runat="server" />
    <%-- each result: the entry's key, then its name, title, company and e-mail (HTML) --%>
    <% if (ResultsList != null) foreach (System.Collections.ArrayList entry in ResultsList) { %>
    <div><label><input type="<%= isSingleSelection ? "radio" : "checkbox" %>" name="pickedEntry" value="<%= HttpUtility.HtmlAttributeEncode((string)entry[0]) %>" /><%= entry[1] %></label></div>
    <% } %>
    <input type="hidden" id="textSelectSeachBy" runat="server" />
    <input type="hidden" id="textSelectedEntries" runat="server" />
    <asp:LinkButton id="btnOk" runat="server" OnClick="btnOk_OnClick" OnClientClick="copyChoices();"><%= interfaceStringOk %></asp:LinkButton>
    <asp:LinkButton id="btnRemove" runat="server" OnClick="btnRemove_OnClick"><%= interfaceStringRemove %></asp:LinkButton>
    <asp:LinkButton id="btnCancel" runat="server" OnClick="btnCancel_OnClick"><%= interfaceStringCancel %></asp:LinkButton>
    <script type="text/javascript">
      function submitonenter(e, field) { if (e.keyCode == 13) { copyChoices(); __doPostBack('', 'JavaScript'); } }
      // the search-by choice and the entries ticked ("key1;key2") go to the hidden fields the code-behind reads
      function copyChoices() {
        document.getElementById('textSelectSeachBy').value = document.getElementById('searchBy').value;
        var keys = [], boxes = document.getElementsByName('pickedEntry');
        for (var i = 0; i < boxes.length; i++) if (boxes[i].checked) keys.push(boxes[i].value);
        document.getElementById('textSelectedEntries').value = keys.join(';');
      }
    </script>
  </form>
</body>
</html>
