<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.ABook.TDetails" %>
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
    <% if (phoneList != null) { %><table id="phoneList"><% foreach (object row in phoneList) { %><tr><% foreach (object cell in (row is System.Collections.ArrayList ? (System.Collections.IEnumerable)row : new object[] { row })) { %><td><%= HttpUtility.HtmlEncode(Convert.ToString(cell)) %></td><% } %></tr><% } %></table><% } %>
    <% if (emailList != null) { %><table id="emailList"><% foreach (object row in emailList) { %><tr><% foreach (object cell in (row is System.Collections.ArrayList ? (System.Collections.IEnumerable)row : new object[] { row })) { %><td><%= HttpUtility.HtmlEncode(Convert.ToString(cell)) %></td><% } %></tr><% } %></table><% } %>
    <% if (keyFieldList != null) { %><table id="keyFieldList"><% foreach (object row in keyFieldList) { %><tr><% foreach (object cell in (row is System.Collections.ArrayList ? (System.Collections.IEnumerable)row : new object[] { row })) { %><td><%= HttpUtility.HtmlEncode(Convert.ToString(cell)) %></td><% } %></tr><% } %></table><% } %>
    <% if (keyFieldDropdownList != null) { %><table id="keyFieldDropdownList"><% foreach (object row in keyFieldDropdownList) { %><tr><% foreach (object cell in (row is System.Collections.ArrayList ? (System.Collections.IEnumerable)row : new object[] { row })) { %><td><%= HttpUtility.HtmlEncode(Convert.ToString(cell)) %></td><% } %></tr><% } %></table><% } %>
    <% if (otherFieldList != null) { %><table id="otherFieldList"><% foreach (object row in otherFieldList) { %><tr><% foreach (object cell in (row is System.Collections.ArrayList ? (System.Collections.IEnumerable)row : new object[] { row })) { %><td><%= HttpUtility.HtmlEncode(Convert.ToString(cell)) %></td><% } %></tr><% } %></table><% } %>
  </form>
</body>
</html>
