<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Opportunities.TEntryRemover" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceStringTitle %></title>
</head>
<body>
  <form id="FormOppUnassign" runat="server">
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <asp:Literal id="erMsg" runat="server" />
    <h1><%= interfaceStringTitle %></h1>
    <div><%= strTitleLabel %></div>
    <% foreach (System.Collections.ArrayList entry in selectionList) { %>
    <div><label><input type="checkbox" name="unassign" value="<%= HttpUtility.HtmlAttributeEncode((string)entry[entry.Count - 1]) %>" /><%= HttpUtility.HtmlEncode(entry[0]) %></label></div>
    <% } %>
    <input type="hidden" id="strSelectUnassign" runat="server" />
    <asp:LinkButton id="btnUnassign" runat="server" OnClick="btnUnassign_OnClick" OnClientClick="copyChoices();"><%= interfaceStringUnassign %></asp:LinkButton>
    <a href="<%= strBackUrl %>"><%= interfaceStringCancel %></a>
    <script type="text/javascript">
      // the entries ticked go to the hidden field the code-behind reads ("key1|key2|")
      function copyChoices() {
        var keys = '', boxes = document.getElementsByName('unassign');
        for (var i = 0; i < boxes.length; i++) if (boxes[i].checked) keys += boxes[i].value + '|';
        document.getElementById('strSelectUnassign').value = keys;
      }
    </script>
  </form>
</body>
</html>
