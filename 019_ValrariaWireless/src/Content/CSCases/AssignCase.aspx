<%@ Page Language="C#" Inherits="Wireless.Content.CSCases.TAssignCase" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceBrowserTitle %></title>
</head>
<body>
  <form id="formAssignCaseContent" runat="server">
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <a id="A1" href="#" runat="server">A1</a>
    <a id="A2" href="#" runat="server">A2</a>
    <asp:Literal id="erMsg" runat="server" />
    <textarea id="tNote" rows="4" cols="30" runat="server"></textarea><br />
    <input type="hidden" id="textAssignToType" runat="server" />
    <input type="hidden" id="textStatusType" runat="server" />
    <input type="hidden" id="textNote" runat="server" />
    <input type="hidden" id="cbFollowUpAction" runat="server" />
    <asp:LinkButton id="btnOk" runat="server" OnClick="btnOk_OnClick"><%= interfaceStringOk %></asp:LinkButton>
    <asp:LinkButton id="btnCancel" runat="server" OnClick="btnCancel_OnClick"><%= interfaceStringCancel %></asp:LinkButton>
  </form>
</body>
</html>
