<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Calendar.TEditTask" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceBrowserTitle %></title>
</head>
<body>
  <form id="FormEditTask" runat="server">
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <a id="A1" href="#" runat="server">A1</a>
    <a id="TaskEditSaveBtn" href="#" runat="server">TaskEditSaveBtn</a>
    <asp:Literal id="erMsg" runat="server" />
    <input type="radio" id="radio_personal" name="radio" runat="server" /><br />
    <input type="radio" id="radio_AB" name="radio" runat="server" /><br />
    <textarea id="tActivity" rows="4" cols="30" runat="server"></textarea><br />
    <input type="checkbox" id="checkboxComplete" runat="server" /><br />
    <input type="hidden" id="textSelectedActivity" runat="server" />
    <input type="hidden" id="textSelectedDate" runat="server" />
    <input type="hidden" id="textSelectedTime" runat="server" />
    <input type="hidden" id="textSelectedPriority" runat="server" />
    <input type="hidden" id="textSelectedAssignTo" runat="server" />
    <input type="hidden" id="textSelectedNotification" runat="server" />
    <asp:LinkButton id="btnOk" runat="server" OnClick="btnOk_OnClick"><%= interfaceStringOk %></asp:LinkButton>
    <asp:LinkButton id="btnCancel" runat="server" OnClick="btnCancel_OnClick"><%= interfaceStringCancel %></asp:LinkButton>
  </form>
</body>
</html>
