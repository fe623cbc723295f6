<%@ Page Language="C#" Inherits="Valraria.Wireless.TPreferences" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceStringTitle %></title>
</head>
<body>
  <form id="formPreferences" runat="server">
    <asp:ScriptManager id="PageScriptManager" runat="server" EnablePageMethods="true" />
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <h2><%= interfaceStringStartupOption %></h2>
    <div><%= interfaceStringStartGoTo %>
      <select id="startupOption">
        <% foreach (Valraria.Wireless.StartUpOption option in StartupOptions) { %>
        <option value="<%= option.Id %>" <%= option.Id.ToString() == SelectedStartupOption ? "selected=\"selected\"" : "" %>><%= HttpUtility.HtmlEncode(option.Name) %></option>
        <% } %>
      </select>
    </div>
    <a href="javascript:saveStartupOption();"><%= interfaceStringOk %></a>
    <a href="<%= strNavHomeUrl %>"><%= interfaceStringCancel %></a>
    <script type="text/javascript">
      // SaveStartupOption keeps the chosen id, which the sign-in reads to open that page; null: the session ended.
      function saveStartupOption() {
        PageMethods.SaveStartupOption(document.getElementById('startupOption').value, function (result) {
          location.href = result == null ? '<%= strAppPath %>/SessionTimeout.aspx' : '<%= strNavHomeUrl %>';
        });
      }
    </script>
  </form>
</body>
</html>
