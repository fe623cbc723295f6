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
    <h1><%= sTitle %></h1>
    <div><%= interfaceStringCompanyIndiv %> <%= HttpUtility.HtmlEncode(strCompanyIndiv) %></div>
    <div><%= interfaceStringContact %> <%= HttpUtility.HtmlEncode(strContact) %></div>
    <div><%= interfaceStringSubject %> <input type="text" id="tSubject" runat="server" /></div>
    <div><%= interfaceStringCaseDescription %></div>
    <textarea id="tDescription" rows="4" cols="30" runat="server"></textarea><br />
    <div><%= interfaceStringBilling %></div>
    <div><%= interfaceStringCaseBillType %>
      <select id="billType"><% foreach (System.Collections.ArrayList item in billtypeList) { %>
        <option value="<%= HttpUtility.HtmlAttributeEncode(((string)item[1]).Trim()) %>" <%= ((string)item[1]).Trim() == strCaseBillType ? "selected=\"selected\"" : "" %>><%= item[0] %></option><% } %>
      </select></div>
    <div><%= interfaceStringCaseBillTime %> <input type="text" id="billTime" value="<%= strCaseBillTime %>" /></div>
    <div><%= interfaceStringCaseBillRate %> <input type="text" id="billRate" value="<%= strCaseBillRate %>" /></div>
    <div><%= interfaceStringCaseBillFee %> <input type="text" id="billFee" value="<%= strCaseBillFee %>" /></div>
    <div><%= interfaceStringResolution %> <%= interfaceStringCaseResolveNote %></div>
    <textarea id="tSolutionNote" rows="4" cols="30" runat="server"></textarea><br />
    <input type="hidden" id="textSelectedStatus" runat="server" />
    <input type="hidden" id="textSelectedBillType" runat="server" />
    <input type="hidden" id="textSelectedBillTime" runat="server" />
    <input type="hidden" id="textSelectedBillRate" runat="server" />
    <input type="hidden" id="textSelectedBillFee" runat="server" />
    <mobile:Image id="mainLink" runat="server" ImageUrl="~/images/blank.png" />
    <asp:LinkButton id="btnOk" runat="server" OnClick="btnOk_OnClick" OnClientClick="copyChoices();"><%= interfaceStringOk %></asp:LinkButton>
    <asp:LinkButton id="btnCancel" runat="server" OnClick="btnCancel_OnClick"><%= interfaceStringCancel %></asp:LinkButton>
    <script type="text/javascript">
      // the case keeps its status; the billing choices go to the hidden fields the code-behind reads
      function copyChoices() {
        document.getElementById('textSelectedStatus').value = '<%= strCaseStatus %>';
        document.getElementById('textSelectedBillType').value = document.getElementById('billType').value || '<%= strCaseBillType %>';
        document.getElementById('textSelectedBillTime').value = document.getElementById('billTime').value;
        document.getElementById('textSelectedBillRate').value = document.getElementById('billRate').value;
        document.getElementById('textSelectedBillFee').value = document.getElementById('billFee').value;
      }
    </script>
  </form>
</body>
</html>
