<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.CSCases.TModify" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceBrowserTitle %></title>
</head>
<body>
  <form id="FormEditCS" runat="server">
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <mobile:Image id="backLink" runat="server" ImageUrl="~/images/blank.png" />
    <asp:Literal id="erMsg" runat="server" />
    <input type="text" id="tSubject" runat="server" /><br />
    <textarea id="tDescription" rows="4" cols="30" runat="server"></textarea><br />
    <textarea id="tSolutionNote" rows="4" cols="30" runat="server"></textarea><br />
    <input type="hidden" id="textSelectedStatus" runat="server" />
    <input type="hidden" id="textSelectedBillType" runat="server" />
    <input type="hidden" id="textSelectedBillTime" runat="server" />
    <input type="hidden" id="textSelectedBillRate" runat="server" />
    <input type="hidden" id="textSelectedBillFee" runat="server" />
    <mobile:Image id="mainLink" runat="server" ImageUrl="~/images/blank.png" />
    <asp:LinkButton id="btnOk" runat="server" OnClick="btnOk_OnClick"><%= interfaceStringOk %></asp:LinkButton>
    <asp:LinkButton id="btnCancel" runat="server" OnClick="btnCancel_OnClick"><%= interfaceStringCancel %></asp:LinkButton>
  </form>
</body>
</html>
