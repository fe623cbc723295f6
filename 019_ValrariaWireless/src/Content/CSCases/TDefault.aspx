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
    <input type="hidden" id="textSelectSeachStatus" runat="server" />
    <input type="hidden" id="textSelectSeachBy" runat="server" />
    <input type="hidden" id="textSelectSeachFor" runat="server" />
    <% if (mFListList != null) { %><table id="mFListList"><% foreach (object row in mFListList) { %><tr><% foreach (object cell in (row is System.Collections.ArrayList ? (System.Collections.IEnumerable)row : new object[] { row })) { %><td><%= HttpUtility.HtmlEncode(Convert.ToString(cell)) %></td><% } %></tr><% } %></table><% } %>
    <% if (statusList != null) { %><table id="statusList"><% foreach (object row in statusList) { %><tr><% foreach (object cell in (row is System.Collections.ArrayList ? (System.Collections.IEnumerable)row : new object[] { row })) { %><td><%= HttpUtility.HtmlEncode(Convert.ToString(cell)) %></td><% } %></tr><% } %></table><% } %>
    <% if (assignToList != null) { %><table id="assignToList"><% foreach (object row in assignToList) { %><tr><% foreach (object cell in (row is System.Collections.ArrayList ? (System.Collections.IEnumerable)row : new object[] { row })) { %><td><%= HttpUtility.HtmlEncode(Convert.ToString(cell)) %></td><% } %></tr><% } %></table><% } %>
    <% if (CatListList != null) { %><table id="CatListList"><% foreach (object row in CatListList) { %><tr><% foreach (object cell in (row is System.Collections.ArrayList ? (System.Collections.IEnumerable)row : new object[] { row })) { %><td><%= HttpUtility.HtmlEncode(Convert.ToString(cell)) %></td><% } %></tr><% } %></table><% } %>
  </form>
</body>
</html>
