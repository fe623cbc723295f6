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
    <a id="abSearchBtn1" href="#" runat="server">abSearchBtn1</a>
    <a id="abSearchBtn2" href="#" runat="server">abSearchBtn2</a>
    <input type="text" id="textSearchfor" runat="server" /><br />
    <input type="checkbox" id="ichkCompany" runat="server" /><br />
    <input type="checkbox" id="ichkIndividual" runat="server" /><br />
    <input type="checkbox" id="ichkContact" runat="server" /><br />
    <input type="hidden" id="textSelectSeachBy" runat="server" />
    <% if (ABListList != null) { %><table id="ABListList"><% foreach (object row in ABListList) { %><tr><% foreach (object cell in (row is System.Collections.ArrayList ? (System.Collections.IEnumerable)row : new object[] { row })) { %><td><%= HttpUtility.HtmlEncode(Convert.ToString(cell)) %></td><% } %></tr><% } %></table><% } %>
    <% if (CatListList != null) { %><table id="CatListList"><% foreach (object row in CatListList) { %><tr><% foreach (object cell in (row is System.Collections.ArrayList ? (System.Collections.IEnumerable)row : new object[] { row })) { %><td><%= HttpUtility.HtmlEncode(Convert.ToString(cell)) %></td><% } %></tr><% } %></table><% } %>
  </form>
</body>
</html>
