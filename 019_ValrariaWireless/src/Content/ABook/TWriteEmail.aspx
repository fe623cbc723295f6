<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.ABook.TWriteEmail" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceBrowserTitle %></title>
</head>
<body>
  <form id="FormEmailComDlg" runat="server">
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <mobile:Image id="backLink" runat="server" ImageUrl="~/images/blank.png" />
    <mobile:Image id="mainLink" runat="server" ImageUrl="~/images/blank.png" />
    <input type="hidden" id="hidMode" runat="server" />
    <asp:Literal id="erMsg" runat="server" />
    <textarea id="textTo" rows="4" cols="30" runat="server"></textarea><br />
    <textarea id="textCC" rows="4" cols="30" runat="server"></textarea><br />
    <textarea id="textBCC" rows="4" cols="30" runat="server"></textarea><br />
    <input type="text" id="tSubject" runat="server" /><br />
    <textarea id="tBody" rows="4" cols="30" runat="server"></textarea><br />
    <input type="radio" id="chLow" name="ch" runat="server" /><br />
    <input type="radio" id="chNormal" name="ch" runat="server" /><br />
    <input type="radio" id="chHigh" name="ch" runat="server" /><br />
    <input type="checkbox" id="incBody" runat="server" /><br />
    <input type="checkbox" id="saveCopyN" runat="server" /><br />
    <textarea id="tNote" rows="4" cols="30" runat="server"></textarea><br />
    <input type="checkbox" id="saveCopyJ" runat="server" /><br />
    <input type="hidden" id="textEmailToLocalStorageKey" runat="server" />
    <asp:LinkButton id="btnTo" runat="server" OnClick="btnTo_OnClick"><%= interfaceStringEmailTo %></asp:LinkButton>
    <asp:LinkButton id="btnCc" runat="server" OnClick="btnCc_OnClick"><%= interfaceStringEmailCC %></asp:LinkButton>
    <asp:LinkButton id="btnBcc" runat="server" OnClick="btnBcc_OnClick"><%= interfaceStringEmailBCC %></asp:LinkButton>
    <asp:LinkButton id="btnOk" runat="server" OnClick="btnOk_OnClick"><%= interfaceStringSend %></asp:LinkButton>
    <asp:LinkButton id="btnCancel" runat="server" OnClick="btnCancel_OnClick"><%= interfaceStringCancel %></asp:LinkButton>
  </form>
</body>
</html>
