<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Opportinities.TDetails" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= HttpUtility.HtmlEncode(strTitle) %></title>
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
    <h1><%= HttpUtility.HtmlEncode(strTitle) %></h1>
    <div class="warning"><%= strWarnMsg %></div>
    <div><%= interfaceStringCompanyIndiv %> <a href="<%= strCompanyIndivUrl %>"><%= strCompanyIndiv %></a></div>
    <div><%= interfaceStringContact %> <a href="<%= strContactUrl %>"><%= strContact %></a></div>
    <div><%= interfaceStringProbability %> <%= strProbability %></div>
    <div><%= interfaceStringStage %> <%= strStage %></div>
    <div><%= interfaceStringStageAge %> <%= strStageAge %></div>
    <div><%= interfaceStringConfidence %> <%= strConfidence %></div>
    <div><%= interfaceStringStatus %> <%= strStatus %></div>
    <div><%= interfaceStringObjective %> <%= strObjective %></div>
    <div><%= interfaceStringProduct %> <%= strProduct %></div>
    <div><%= interfaceStringCategory %> <%= strCategory %></div>
    <div><%= interfaceStringDescription %> <%= strDescription %></div>
    <div><%= interfaceStringOtherInfo %> <%= strOtherInfo %></div>
    <div><%= interfaceStringCompetitors %> <%= strCompetitors %></div>
    <div><%= interfaceStringPartners %> <%= strPartners %></div>
    <div><%= interfaceStringStrategy %> <%= strStrategy %></div>
    <div><%= interfaceStringCreationDate %> <%= strCreationDate %></div>
    <div><%= interfaceStringRevenue %> <%= strRevenue %></div>
    <div><%= interfaceStringCompletion %> <%= strCompletion %></div>
    <div><%= interfaceStringReason %> <%= strReason %></div>
    <div><%= interfaceStringComment %> <%= strComment %></div>
    <div><%= interfaceStringLostTo %> <%= strLostTo %></div>
    <div><a href="<%= strUdfUrl %>">User-defined fields</a> <a href="<%= strActivityUrl %>">Activities</a>
      <a href="<%= strNoteUrl %>">Notes</a> <a href="<%= strDocsUrl %>">Documents</a></div>
    <div><%= interfaceStringOppAction %><ul id="actionMenu"></ul></div>
    <h2><%= interfaceStringKeyFields %></h2>
    <select id="keyFieldSet" onchange="loadKeyFields();">
      <% if (keyFieldDropdownList != null) foreach (System.Collections.ArrayList item in keyFieldDropdownList) { %>
      <option value="<%= HttpUtility.HtmlAttributeEncode((string)item[1]) %>" <%= (string)item[1] == initKeyFieldKey ? "selected=\"selected\"" : "" %>><%= item[0] %></option>
      <% } %>
    </select>
    <label><input type="checkbox" id="showBlank" onclick="loadKeyFields();" <%= showblank == "1" ? "checked=\"checked\"" : "" %> /><%= interfaceStringShowBlankItem %></label>
    <div id="keyFields"></div>
    <script type="text/javascript">
      // the opportunity's actions, as the code-behind writes them (quotes escaped for a script string)
      document.getElementById('actionMenu').innerHTML = '<%= strActionMenuList %>';
      // GetKeyFields keeps the chosen key-field set and answers its two columns of rows: label, value, mandatory
      // mark, then the field's edit page when it may be changed.
      function loadKeyFields() {
        var set = document.getElementById('keyFieldSet').value;
        if (set == '') return;
        PageMethods.GetKeyFields(set, document.getElementById('showBlank').checked ? '1' : '0', function (columns) {
          if (columns == null) { location.href = '<%= strAppPath %>/SessionTimeout.aspx'; return; }
          var box = document.getElementById('keyFields');
          box.innerHTML = '';
          for (var c = 0; c < columns.length; c++) for (var r = 0; r < columns[c].length; r++) {
            var row = columns[c][r], div = document.createElement(row[3] ? 'a' : 'div');
            if (row[3]) div.href = row[3];
            div.textContent = row[0] + row[2] + ': ' + row[1];
            box.appendChild(div); box.appendChild(document.createElement('br'));
          }
        });
      }
      loadKeyFields();
    </script>
    <% if (keyFieldList != null) { %><table id="keyFieldList"><% foreach (object row in keyFieldList) { %><tr><% foreach (object cell in (row is System.Collections.ArrayList ? (System.Collections.IEnumerable)row : new object[] { row })) { %><td><%= HttpUtility.HtmlEncode(Convert.ToString(cell)) %></td><% } %></tr><% } %></table><% } %>
    <% if (keyFieldDropdownList != null) { %><table id="keyFieldDropdownList"><% foreach (object row in keyFieldDropdownList) { %><tr><% foreach (object cell in (row is System.Collections.ArrayList ? (System.Collections.IEnumerable)row : new object[] { row })) { %><td><%= HttpUtility.HtmlEncode(Convert.ToString(cell)) %></td><% } %></tr><% } %></table><% } %>
  </form>
</body>
</html>
