<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Calendar.TUserLocResPicker" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceStringTitle %></title>
</head>
<body>
  <form id="UserLocResform" runat="server">
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <h1><%= interfaceStringTitle %></h1>
    <asp:Literal id="erMsg" runat="server" />
    <h2><%= interfaceStringUsers %></h2>
    <% foreach (System.Collections.ArrayList item in userList) { %>
    <div><label><input type="checkbox" name="pickUser" value="<%= HttpUtility.HtmlAttributeEncode((string)item[1]) %>" <%= (string)item[2] == "1" ? "checked=\"checked\"" : "" %> /><%= HttpUtility.HtmlEncode(item[0]) %></label></div>
    <% } %>
    <h2><%= interfaceStringLocations %></h2>
    <% foreach (System.Collections.ArrayList item in locationList) { %>
    <div><label><input type="radio" name="pickLocation" value="<%= HttpUtility.HtmlAttributeEncode((string)item[1]) %>" <%= (string)item[2] == "1" ? "checked=\"checked\"" : "" %> /><%= HttpUtility.HtmlEncode(item[0]) %></label></div>
    <% } %>
    <h2><%= interfaceStringResource %></h2>
    <% foreach (System.Collections.ArrayList item in resourceList) { %>
    <div><label><input type="checkbox" name="pickResource" value="<%= HttpUtility.HtmlAttributeEncode((string)item[1]) %>" <%= (string)item[2] == "1" ? "checked=\"checked\"" : "" %> /><%= HttpUtility.HtmlEncode(item[0]) %></label></div>
    <% } %>
    <input type="hidden" id="textSelectedLocation" runat="server" />
    <input type="hidden" id="textSelectedUsers" runat="server" />
    <input type="hidden" id="textSelectedResources" runat="server" />
    <asp:LinkButton id="btnOk" runat="server" OnClick="btnOk_OnClick" OnClientClick="copyChoices();"><%= interfaceStringOk %></asp:LinkButton>
    <asp:LinkButton id="btnCancel" runat="server" OnClick="btnCancel_OnClick">Cancel</asp:LinkButton>
    <script type="text/javascript">
      function ticked(name) {
        var keys = '', boxes = document.getElementsByName(name);
        for (var i = 0; i < boxes.length; i++) if (boxes[i].checked) keys += boxes[i].value + '|';
        return keys;
      }
      // the users, location and resources ticked go to the hidden fields the code-behind reads ("key1|key2|")
      function copyChoices() {
        document.getElementById('textSelectedUsers').value = ticked('pickUser');
        document.getElementById('textSelectedLocation').value = ticked('pickLocation');
        document.getElementById('textSelectedResources').value = ticked('pickResource');
      }
    </script>
  </form>
</body>
</html>
