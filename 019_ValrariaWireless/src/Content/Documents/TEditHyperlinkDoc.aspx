<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Documents.TEditHyperlinkDoc" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceStringTitle %></title>
</head>
<body>
  <form id="formModifyHyperlinkDoc" runat="server">
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <a id="A2" href="#" runat="server">A2</a>
    <asp:Literal id="erMsg" runat="server" />
    <h1><%= interfaceStringTitle %></h1>
    <div><%= interfaceStringName %> <input type="text" id="docName" runat="server" /></div>
    <div><%= interfaceStringHyperlink %> <input type="text" id="dochyperlink" runat="server" /></div>
    <div><%= interfaceStringOwner %> <select onchange="document.getElementById('textSelectedOwner').value = this.value;"><% foreach (System.Collections.ArrayList item in ownerSelections) { %>
        <option value="<%= HttpUtility.HtmlAttributeEncode((string)item[1]) %>" <%= (string)item[1] == textSelectedOwner.Value ? "selected=\"selected\"" : "" %>><%= HttpUtility.HtmlEncode(item[0]) %></option><% } %>
      </select></div>
    <div><%= interfaceStringRead %> <select onchange="document.getElementById('textSelectedRead').value = this.value;"><% foreach (System.Collections.ArrayList item in readAccessSelections) { %>
        <option value="<%= HttpUtility.HtmlAttributeEncode((string)item[1]) %>" <%= (string)item[1] == textSelectedRead.Value ? "selected=\"selected\"" : "" %>><%= HttpUtility.HtmlEncode(item[0]) %></option><% } %>
      </select></div>
    <div><%= interfaceStringCategory %> <select onchange="document.getElementById('textSelectedCategory').value = this.value;"><% foreach (System.Collections.ArrayList item in CategorySelections) { %>
        <option value="<%= HttpUtility.HtmlAttributeEncode((string)item[1]) %>" <%= (string)item[1] == textSelectedCategory.Value ? "selected=\"selected\"" : "" %>><%= HttpUtility.HtmlEncode(item[0]) %></option><% } %>
      </select></div>
    <div><%= interfaceStringDate %> <input type="date" value="<%= textSelectedDate.Value %>" onchange="document.getElementById('textSelectedDate').value = this.value;" /></div>
    <div><%= interfaceStringTime %>
      <select onchange="document.getElementById('textSelectedTime').value = this.value;"><% foreach (DateTime t in timeList) { %>
        <option value="<%= t.Ticks %>" <%= t.Ticks.ToString() == textSelectedTime.Value ? "selected=\"selected\"" : "" %>><%= t.ToString("t") %></option><% } %>
      </select></div>
    <div><%= interfaceStringDescription %></div>
    <textarea id="tDesc" rows="4" cols="30" runat="server"></textarea><br />
    <input type="hidden" id="textSelectedOwner" runat="server" />
    <input type="hidden" id="textSelectedRead" runat="server" />
    <input type="hidden" id="textSelectedDate" runat="server" />
    <input type="hidden" id="textSelectedTime" runat="server" />
    <input type="hidden" id="textSelectedCategory" runat="server" />
    <asp:LinkButton id="btnOk" runat="server" OnClick="btnOk_OnClick"><%= interfaceStringSave %></asp:LinkButton>
    <a href="<%= backUrl %>"><%= interfaceStringCancel %></a>
  </form>
</body>
</html>
