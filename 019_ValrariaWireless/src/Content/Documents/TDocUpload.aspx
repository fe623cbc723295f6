<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Documents.TDocUpload" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceStringTitle %></title>
</head>
<body>
  <form id="formModifyHyperlinkDoc" runat="server" enctype="multipart/form-data">
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <a id="A2" href="#" runat="server">A2</a>
    <input type="text" id="docName" runat="server" /><br />
    <input type="hidden" id="textSelectedOwner" runat="server" />
    <input type="hidden" id="textSelectedRead" runat="server" />
    <input type="hidden" id="textSelectedCategory" runat="server" />
    <asp:Literal id="erMsg" runat="server" />
    <asp:FileUpload id="selectFile" runat="server" /><br />
    <textarea id="tDesc" rows="4" cols="30" runat="server"></textarea><br />
    <asp:LinkButton id="btnOk" runat="server" OnClick="btnOk_OnClick">OK</asp:LinkButton>
  </form>
</body>
</html>
