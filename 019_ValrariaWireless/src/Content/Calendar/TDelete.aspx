<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Calendar.TDelete" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceBrowserTitle %></title>
</head>
<body>
  <form id="FormAppDelete" runat="server">
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <div><input type="checkbox" id="checkboxEmailNotification" runat="server" /><label id="labelcheckboxEmailNotification" runat="server"></label></div>
    <a id="app_delete_ok" href="#" runat="server">app_delete_ok</a>
    <a id="app_delete_cancel" href="#" runat="server">app_delete_cancel</a>
    <asp:LinkButton id="btnOk" runat="server" OnClick="ok_onclick"><%= interfaceStringDelOk %></asp:LinkButton>
    <asp:LinkButton id="btnCancel" runat="server" OnClick="cancel_onclick"><%= interfaceStringDelNo %></asp:LinkButton>
  </form>
</body>
</html>
