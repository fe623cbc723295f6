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
    <h1><%= interfaceStringComposeEmail %></h1>
    <div><%= interfaceStringEmailTo %></div><textarea id="textTo" rows="4" cols="30" runat="server"></textarea><br />
    <div><%= interfaceStringEmailCC %></div><textarea id="textCC" rows="4" cols="30" runat="server"></textarea><br />
    <div><%= interfaceStringEmailBCC %></div><textarea id="textBCC" rows="4" cols="30" runat="server"></textarea><br />
    <div><%= interfaceStringEmailSubj %> <input type="text" id="tSubject" runat="server" /></div>
    <div><%= interfaceStringEmailBody %></div><textarea id="tBody" rows="4" cols="30" runat="server"></textarea><br />
    <div><%= interfaceStringEmailImportance %> <input type="radio" id="chLow" name="ch" runat="server" /><%= interfaceStringLow %>
      <input type="radio" id="chNormal" name="ch" runat="server" /><%= interfaceStringNormal %>
      <input type="radio" id="chHigh" name="ch" runat="server" /><%= interfaceStringHigh %></div>
    <div><%= interfacestringEmailLogging %></div>
    <div><input type="checkbox" id="incBody" runat="server" /><%= interfaceStringIncludBody %></div>
    <div><input type="checkbox" id="saveCopyN" runat="server" /><%= interfaceStringSaveCopy %></div>
    <div><%= interfaceStringTextForNote %></div><textarea id="tNote" rows="4" cols="30" runat="server"></textarea><br />
    <div><input type="checkbox" id="saveCopyJ" runat="server" /><%= interfaceStringSaveCopy %></div>
    <input type="hidden" id="textEmailToLocalStorageKey" runat="server" />
    <asp:LinkButton id="btnTo" runat="server" OnClick="btnTo_OnClick"><%= interfaceStringEmailTo %></asp:LinkButton>
    <asp:LinkButton id="btnCc" runat="server" OnClick="btnCc_OnClick"><%= interfaceStringEmailCC %></asp:LinkButton>
    <asp:LinkButton id="btnBcc" runat="server" OnClick="btnBcc_OnClick"><%= interfaceStringEmailBCC %></asp:LinkButton>
    <asp:LinkButton id="btnOk" runat="server" OnClick="btnOk_OnClick"><%= interfaceStringSend %></asp:LinkButton>
    <asp:LinkButton id="btnCancel" runat="server" OnClick="btnCancel_OnClick"><%= interfaceStringCancel %></asp:LinkButton>
  </form>
</body>
</html>
