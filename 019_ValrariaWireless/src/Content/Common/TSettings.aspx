<%@ Page Language="C#" Inherits="Valraria.Wireless.TSettings" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceStringTitle %></title>
</head>
<body>
  <form id="formSettings" runat="server">
    <asp:ScriptManager id="PageScriptManager" runat="server" EnablePageMethods="true" />
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <h2><%= interfaceStringSelectColView %></h2>
    <div><input type="radio" name="colView" id="viewMy" value="true" onclick="loadViews('true');" <%= initView == "my" ? "checked=\"checked\"" : "" %> /><%= interfaceStringMyColView %>
      <input type="radio" name="colView" id="viewAll" value="false" onclick="loadViews('false');" <%= initView == "all" ? "checked=\"checked\"" : "" %> /><%= interfaceStringAllColView %></div>
    <select id="colSetup">
      <% foreach (System.Collections.ArrayList pair in colSetupList) { %>
      <option value="<%= HttpUtility.HtmlAttributeEncode((string)pair[0]) %>" <%= (string)pair[0] == strSelectColSetupKey ? "selected=\"selected\"" : "" %>><%= HttpUtility.HtmlEncode(pair[1]) %></option>
      <% } %>
    </select>
    <div id="noViews"><%= colSetupList.Count == 0 ? (initView == "my" ? strErrorMyCol : strErrorAllCol) : "" %></div>
    <a href="javascript:saveView();"><%= interfaceStringOk %></a>
    <a href="<%= stringBackUrl %>"><%= interfaceStringCancel %></a>
    <script type="text/javascript">
      var type = '<%= HttpUtility.JavaScriptStringEncode(type) %>';
      // loadColSetupList lists the user's own column setups ("true") or all of them ([key, name] pairs).
      function loadViews(isMy) {
        PageMethods.loadColSetupList(type, isMy, function (list) {
          var select = document.getElementById('colSetup');
          select.options.length = 0;
          for (var i = 0; i < list.length; i++) select.add(new Option(list[i][1], list[i][0]));
          document.getElementById('noViews').innerHTML = list.length > 0 ? '' : isMy == 'true'
            ? '<%= HttpUtility.JavaScriptStringEncode(strErrorMyCol) %>' : '<%= HttpUtility.JavaScriptStringEncode(strErrorAllCol) %>';
        });
      }
      // SaveColSetupSetting keeps the chosen column setup, and which list it was chosen from, for the results pages.
      function saveView() {
        PageMethods.SaveColSetupSetting(type, document.getElementById('colSetup').value, document.getElementById('viewMy').checked ? 'true' : 'false',
          function (result) { location.href = result == null ? '<%= strAppPath %>/SessionTimeout.aspx' : '<%= stringBackUrl %>'; });
      }
    </script>
  </form>
</body>
</html>
