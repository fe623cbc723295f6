<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Opportunities.TEditStatus" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceBrowserTitle %></title>
</head>
<body>
  <form id="FormOppEditStatus" runat="server">
    <asp:ScriptManager id="PageScriptManager" runat="server" EnablePageMethods="true" />
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <asp:Literal id="erMsg" runat="server" />
    <div><%= interfaceStringComment %></div>
    <textarea id="statusComment" rows="4" cols="30" runat="server"></textarea><br />
    <input type="hidden" id="strSelectStatus" runat="server" />
    <input type="hidden" id="strSelectReason" runat="server" />
    <input type="hidden" id="strSelectDate" runat="server" />
    <input type="hidden" id="strSelectLostTo" runat="server" />
    <input type="hidden" id="strSelectRevenue" runat="server" />
    <h1><%= interfaceHeaderTitle %></h1>
    <div><%= interfaceStringStatus %>
      <select id="status" onchange="loadReasons();">
        <% foreach (System.Collections.ArrayList item in statusList) { %><option value="<%= HttpUtility.HtmlAttributeEncode((string)item[1]) %>" <%= (string)item[2] == "True" ? "selected=\"selected\"" : "" %>><%= HttpUtility.HtmlEncode(item[0]) %></option><% } %>
      </select></div>
    <div><%= interfaceStringRevenue %> <input type="text" id="revenue" value="<%= HttpUtility.HtmlAttributeEncode(sInitRevenue) %>" /></div>
    <div><%= interfaceStringDate %> <input type="date" id="closeDate" value="<%= sInitDate %>" /></div>
    <div><%= interfaceStringReason %>
      <select id="reason">
        <% foreach (System.Collections.ArrayList item in reasonList) { %><option value="<%= HttpUtility.HtmlAttributeEncode((string)item[1]) %>" <%= (string)item[2] == "True" ? "selected=\"selected\"" : "" %>><%= HttpUtility.HtmlEncode(item[0]) %></option><% } %>
      </select></div>
    <div><%= interfaceStringLostto %>
      <select id="lostTo">
        <% foreach (System.Collections.ArrayList item in lostToList) { %><option value="<%= HttpUtility.HtmlAttributeEncode((string)item[1]) %>" <%= (string)item[2] == "True" ? "selected=\"selected\"" : "" %>><%= HttpUtility.HtmlEncode(item[0]) %></option><% } %>
      </select></div>
    <asp:LinkButton id="btnOk" runat="server" OnClick="btnOk_OnClick" OnClientClick="copyChoices();"><%= interfaceStringOk %></asp:LinkButton>
    <a href="<%= strBackUrl %>"><%= interfaceStringCancel %></a>
    <script type="text/javascript">
      function fill(id, items) {
        var list = document.getElementById(id);
        list.options.length = 0;
        for (var i = 0; i < items.length; i++) list.add(new Option(items[i][0], items[i][1], false, items[i][2] == 'True'));
      }
      // getReasonListItems lists the reasons of the chosen status, getLostToListItems the opportunity's competitors
      // ([name, value, selected]).
      function loadReasons() {
        PageMethods.getReasonListItems(document.getElementById('status').value, function (items) { if (items != null) fill('reason', items); });
        PageMethods.getLostToListItems(function (items) { if (items != null) fill('lostTo', items); });
      }
      var comment = document.getElementById('statusComment');
      if (comment.value == '') comment.value = '<%= HttpUtility.JavaScriptStringEncode(sInitComment.Replace("\\r\\n", "\r\n")) %>';
      // the choices go to the hidden fields the code-behind reads
      function copyChoices() {
        document.getElementById('strSelectStatus').value = document.getElementById('status').value;
        document.getElementById('strSelectRevenue').value = document.getElementById('revenue').value;
        document.getElementById('strSelectDate').value = document.getElementById('closeDate').value;
        document.getElementById('strSelectReason').value = document.getElementById('reason').value;
        document.getElementById('strSelectLostTo').value = document.getElementById('lostTo').value;
      }
    </script>
  </form>
</body>
</html>
