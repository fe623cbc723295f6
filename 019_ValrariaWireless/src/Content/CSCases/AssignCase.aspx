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
    <h1><%= sTitle %></h1>
    <div><%= interfaceStringCaseNumber %> <%= HttpUtility.HtmlEncode(strCaseNumber) %></div>
    <div><%= interfaceStringCompanyIndividual %> <%= HttpUtility.HtmlEncode(strCompanyIndividual) %></div>
    <div><%= interfaceStringContact %> <%= HttpUtility.HtmlEncode(strContact) %></div>
    <div><%= interfaceStringCurrentlyAssignedTo %> <%= HttpUtility.HtmlEncode(strCurrentlyAssignedTo) %></div>
    <div><%= interfaceStringAssignTo %> <select id="assignTo"><% foreach (System.Collections.ArrayList item in assignToList) { %><option value="<%= HttpUtility.HtmlAttributeEncode((string)item[1]) %>" <%= (string)item[1] == strAssignTo ? "selected=\"selected\"" : "" %>><%= item[0] %></option><% } %></select></div>
    <div><%= interfaceStringStatus %> <select id="status"><% foreach (System.Collections.ArrayList item in statusList) { %><option value="<%= HttpUtility.HtmlAttributeEncode((string)item[1]) %>" <%= (string)item[1] == strStatus ? "selected=\"selected\"" : "" %>><%= item[0] %></option><% } %></select></div>
    <div><label><input type="checkbox" id="followUp" /><%= interfaceStringAction %></label></div>
    <div><%= interfaceStringNote %></div>
    <textarea id="tNote" rows="4" cols="30" runat="server"></textarea><br />
    <input type="hidden" id="textAssignToType" runat="server" />
    <input type="hidden" id="textStatusType" runat="server" />
    <input type="hidden" id="textNote" runat="server" />
    <input type="hidden" id="cbFollowUpAction" runat="server" />
    <span style="<%= strOkVisibility %>"><asp:LinkButton id="btnOk" runat="server" OnClick="btnOk_OnClick" OnClientClick="copyChoices();"><%= interfaceStringOk %></asp:LinkButton></span>
    <asp:LinkButton id="btnCancel" runat="server" OnClick="btnCancel_OnClick"><%= interfaceStringCancel %></asp:LinkButton>
    <script type="text/javascript">
      // the choices go to the hidden fields the code-behind reads
      function copyChoices() {
        document.getElementById('textAssignToType').value = document.getElementById('assignTo').value;
        document.getElementById('textStatusType').value = document.getElementById('status').value;
        document.getElementById('textNote').value = document.getElementById('tNote').value;
        document.getElementById('cbFollowUpAction').value = document.getElementById('followUp').checked ? 'true' : 'false';
      }
    </script>
  </form>
</body>
</html>
