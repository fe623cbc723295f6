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
    <asp:Literal id="erMsg" runat="server" />
    <input type="hidden" id="textSelectedLocation" runat="server" />
    <input type="hidden" id="textSelectedUsers" runat="server" />
    <input type="hidden" id="textSelectedResources" runat="server" />
    <asp:LinkButton id="btnOk" runat="server" OnClick="btnOk_OnClick">OK</asp:LinkButton>
    <asp:LinkButton id="btnCancel" runat="server" OnClick="btnCancel_OnClick">Cancel</asp:LinkButton>
  </form>
</body>
</html>
