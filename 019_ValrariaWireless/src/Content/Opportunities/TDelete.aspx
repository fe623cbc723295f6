<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Opportunities.TDelete" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceBrowserTitle %></title>
</head>
<body>
  <form id="FormOppDelete" runat="server">
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <a id="opp_delete_ok" href="#" runat="server">opp_delete_ok</a>
    <a id="opp_delete_cancel" href="#" runat="server">opp_delete_cancel</a>
    <asp:LinkButton id="btnOk" runat="server" OnClick="ok_onclick"><%= interfaceStringOk %></asp:LinkButton>
    <asp:LinkButton id="btnCancel" runat="server" OnClick="cancel_onclick"><%= interfaceStringcancel %></asp:LinkButton>
  </form>
</body>
</html>
