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
    <input type="hidden" id="hidMode" runat="server" />
    <input type="text" id="textSearchfor" runat="server" /><br />
    <input type="checkbox" id="check_IgnorLead" runat="server" /><br />
    <input type="checkbox" id="check_CompetitorOnly" runat="server" /><br />
    <asp:Literal id="erMsg" runat="server" />
    <input type="hidden" id="textSelectSeachBy" runat="server" />
    <input type="hidden" id="textSelectedEntries" runat="server" />
  </form>
</body>
</html>
