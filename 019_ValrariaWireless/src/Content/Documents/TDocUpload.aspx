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
    <h1><%= interfaceStringTitle %></h1>
    <div><%= interfaceStringName %> <input type="text" id="docName" runat="server" /></div>
    <input type="hidden" id="textSelectedOwner" runat="server" />
    <input type="hidden" id="textSelectedRead" runat="server" />
    <input type="hidden" id="textSelectedCategory" runat="server" />
    <asp:Literal id="erMsg" runat="server" />
    <div><%= interfaceStringOwner %> <select onchange="document.getElementById('textSelectedOwner').value = this.value;"><% foreach (System.Collections.ArrayList item in ownerSelections) { %>
        <option value="<%= HttpUtility.HtmlAttributeEncode((string)item[1]) %>" <%= (string)item[1] == textSelectedOwner.Value ? "selected=\"selected\"" : "" %>><%= HttpUtility.HtmlEncode(item[0]) %></option><% } %>
      </select></div>
    <div><%= interfaceStringRead %> <select onchange="document.getElementById('textSelectedRead').value = this.value;"><% foreach (System.Collections.ArrayList item in readAccessSelections) { %>
        <option value="<%= HttpUtility.HtmlAttributeEncode((string)item[1]) %>" <%= (string)item[1] == textSelectedRead.Value ? "selected=\"selected\"" : "" %>><%= HttpUtility.HtmlEncode(item[0]) %></option><% } %>
      </select></div>
    <div><%= interfaceStringCategory %> <select onchange="document.getElementById('textSelectedCategory').value = this.value;"><% foreach (System.Collections.ArrayList item in CategorySelections) { %>
        <option value="<%= HttpUtility.HtmlAttributeEncode((string)item[1]) %>" <%= (string)item[1] == textSelectedCategory.Value ? "selected=\"selected\"" : "" %>><%= HttpUtility.HtmlEncode(item[0]) %></option><% } %>
      </select></div>
    <div><%= interfaceStringSelectFile %> <asp:FileUpload id="selectFile" runat="server" /></div>
    <div><%= interfaceStringDescription %></div>
    <textarea id="tDesc" rows="4" cols="30" runat="server"></textarea><br />
    <asp:LinkButton id="btnOk" runat="server" OnClick="btnOk_OnClick"><%= interfaceStringSave %></asp:LinkButton>
    <a href="<%= backUrl %>"><%= interfaceStringCancel %></a>
  </form>
</body>
</html>
