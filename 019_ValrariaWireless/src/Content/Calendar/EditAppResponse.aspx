<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Calendar.TEditAppResponse" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= strTitle %></title>
</head>
<body>
  <form id="formAppResponse" runat="server">
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <div><input type="radio" id="radiochoice_empty" name="radiochoice" runat="server" />-</div>
    <div><input type="radio" id="radiochoice_accept" name="radiochoice" runat="server" /><%= interfaceStringAccepted %></div>
    <div><input type="radio" id="radiochoice_decline" name="radiochoice" runat="server" /><%= interfaceStringDeclined %></div>
    <div><input type="radio" id="radiochoice_tentative" name="radiochoice" runat="server" /><%= interfaceStringTentative %></div>
    <asp:LinkButton id="btnOk" runat="server" OnClick="btnOk_OnClick"><%= interfaceStringOk %></asp:LinkButton>
  </form>
</body>
</html>
