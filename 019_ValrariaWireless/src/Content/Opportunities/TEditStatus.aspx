<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Opportunities.TEditStatus" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceBrowserTitle %></title>
</head>
<body>
  <form id="FormOppEditStatus" runat="server">
    <asp:ScriptManager id="PageScriptManager" runat="server" EnablePageMethods="true" />
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <asp:Literal id="erMsg" runat="server" />
    <textarea id="statusComment" rows="4" cols="30" runat="server"></textarea><br />
    <input type="hidden" id="strSelectStatus" runat="server" />
    <input type="hidden" id="strSelectReason" runat="server" />
    <input type="hidden" id="strSelectDate" runat="server" />
    <input type="hidden" id="strSelectLostTo" runat="server" />
    <input type="hidden" id="strSelectRevenue" runat="server" />
    <asp:LinkButton id="btnOk" runat="server" OnClick="btnOk_OnClick">OK</asp:LinkButton>
  </form>
</body>
</html>
