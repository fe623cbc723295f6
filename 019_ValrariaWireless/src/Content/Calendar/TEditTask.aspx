<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Calendar.TEditTask" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceBrowserTitle %></title>
</head>
<body>
  <form id="FormEditTask" runat="server">
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <a id="A1" href="#" runat="server">A1</a>
    <a id="TaskEditSaveBtn" href="#" runat="server">TaskEditSaveBtn</a>
    <asp:Literal id="erMsg" runat="server" />
    <div><input type="radio" id="radio_personal" name="radio" runat="server" /><%= interfaceStringPersonalApp %>
      <input type="radio" id="radio_AB" name="radio" runat="server" /><%= interfaceStringTaskWithCurrentEntry %></div>
    <div><%= interfaceStringActivity %>
      <select id="activity" onchange="if (this.selectedIndex > 0) document.getElementById('tActivity').value = this.value;">
        <% foreach (string item in activityList) { %><option value="<%= item %>"><%= item %></option><% } %>
      </select></div>
    <textarea id="tActivity" rows="4" cols="30" runat="server"></textarea><br />
    <div><%= interfaceStringDate %> <input type="date" id="date" value="<%= strSelectDate %>" /></div>
    <div><%= interfaceStringTime %>
      <select id="time"><% foreach (object t in timeList) { string ticks = t is DateTime ? ((DateTime)t).Ticks.ToString() : ""; %>
        <option value="<%= ticks %>" <%= ticks == strSelectTime ? "selected=\"selected\"" : "" %>><%= t is DateTime ? ((DateTime)t).ToString("t") : "" %></option><% } %>
      </select></div>
    <div><%= interfaceStringPriority %>
      <select id="priority"><% foreach (string item in priorityList) { string value = item == "&nbsp" ? "" : item; %>
        <option value="<%= value %>" <%= value == strSelectPriority ? "selected=\"selected\"" : "" %>><%= item %></option><% } %>
      </select></div>
    <div><%= interfaceStringAssignedTo %>
      <select id="assignTo"><% foreach (System.Collections.ArrayList item in assignToList) { %>
        <option value="<%= HttpUtility.HtmlAttributeEncode((string)item[1]) %>" <%= (string)item[1] == strAssignTo ? "selected=\"selected\"" : "" %>><%= HttpUtility.HtmlEncode(item[0]) %></option><% } %>
      </select></div>
    <div><%= interfaceStringEmailNotification %> <select id="notify"><option value="0"><%= interfaceNo %></option><option value="1"><%= interfaceYes %></option></select></div>
    <div><input type="checkbox" id="checkboxComplete" runat="server" /><%= interfaceStringCompleted %></div>
    <input type="hidden" id="textSelectedActivity" runat="server" />
    <input type="hidden" id="textSelectedDate" runat="server" />
    <input type="hidden" id="textSelectedTime" runat="server" />
    <input type="hidden" id="textSelectedPriority" runat="server" />
    <input type="hidden" id="textSelectedAssignTo" runat="server" />
    <input type="hidden" id="textSelectedNotification" runat="server" />
    <asp:LinkButton id="btnOk" runat="server" OnClick="btnOk_OnClick" OnClientClick="copyChoices();"><%= interfaceStringOk %></asp:LinkButton>
    <asp:LinkButton id="btnCancel" runat="server" OnClick="btnCancel_OnClick"><%= interfaceStringCancel %></asp:LinkButton>
    <script type="text/javascript">
      if (document.getElementById('tActivity').value == '') document.getElementById('tActivity').value = '<%= strCurrentActivity %>';
      // the choices go to the hidden fields the code-behind reads (the time as its ticks)
      function copyChoices() {
        var activity = document.getElementById('activity');
        document.getElementById('textSelectedActivity').value = activity.selectedIndex > 0 ? activity.value : '';
        document.getElementById('textSelectedDate').value = document.getElementById('date').value;
        document.getElementById('textSelectedTime').value = document.getElementById('time').value;
        document.getElementById('textSelectedPriority').value = document.getElementById('priority').value;
        document.getElementById('textSelectedAssignTo').value = document.getElementById('assignTo').value;
        document.getElementById('textSelectedNotification').value = document.getElementById('notify').value;
      }
    </script>
  </form>
</body>
</html>
