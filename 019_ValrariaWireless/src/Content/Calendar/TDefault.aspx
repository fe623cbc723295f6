<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Calendar.TDefault" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceBrowserTitle %></title>
</head>
<body>
  <form id="MainForm" runat="server">
    <asp:ScriptManager id="PageScriptManager" runat="server" EnablePageMethods="true" />
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <uc:Overlay id="idOverlay" runat="server" />
    <h1><%= interfaceStrCalendarTitle %></h1>
    <div><%= interfaceStringSelectUser %>
      <select id="calUser" onchange="location.href = '<%= strAppPath %>/Content/Calendar/TDefault.aspx?calUser=' + encodeURIComponent(this.value);">
        <% foreach (Valraria.Wireless.Content.Calendar.CalendarUser user in CalendarUsers) { %>
        <option value="<%= HttpUtility.HtmlAttributeEncode(user.userKey) %>" <%= user.userKey == strCurrentUserKey ? "selected=\"selected\"" : "" %>><%= HttpUtility.HtmlEncode(user.displayName) %></option>
        <% } %>
      </select></div>
    <div><a href="<%= strCurrentDateLeftShiftUrl %>">&lt;</a> <%= strWeekDailyTitle %> <a href="<%= strCurrentDateRightShiftUrl %>">&gt;</a></div>
    <div class="actions"><%= interfaceStringAction %>
      <a href="<%= strDailyWeeklyActionUrl %>"><%= interfaceStringActionViewDailyWeekly %></a>
      <a href="<%= strViewAvailableUrl %>"><%= interfaceStringActionViewAvailable %></a>
      <% if (canModifyAppt) { %><a href="<%= strAddAppActionUrl %>"><%= interfaceStringActionAddApp %></a><% } %>
      <% if (canModifyTask) { %><a href="<%= strAddTaskActionUrl %>"><%= interfaceStringActionAddTask %></a><% } %>
      <a href="<%= strViewHideOverdueActionUrl %>"><%= interfaceStringActionOverdueTask %></a></div>
    <%-- each appointment: rsvp, icon, time, details link, text, with whom, priority, completed (1) --%>
    <h2><%= interfaceStringApps %></h2>
    <div><%= interfaceStrCalendarNoAppDate %><%= interfaceStrCalendarNoAppWeek %></div>
    <% foreach (var day in displayAppList) { %>
    <h3><%= day.Key.Substring(0, day.Key.LastIndexOf('_')) %></h3>
    <% foreach (System.Collections.ArrayList a in day.Value) { %>
    <div><img src="<%= a[1] %>" alt="" /> <%= a[2] %> <a href="<%= a[3] %>"><%= HttpUtility.HtmlEncode(a[4]) %></a> <%= HttpUtility.HtmlEncode(a[5]) %> <%= (string)a[0] == "2" ? interfaceStringDeclined : "" %>
      <% if ((string)a[3] != "") { %><a href="javascript:complete('<%= a[3] %>', 'false');"><%= (string)a[7] == "1" ? interfaceStringInComplete : interfaceStringComplete %></a><% } %></div>
    <% } } %>
    <%-- each task: icon, time, details link, text, with whom, priority, completed (1) --%>
    <h2><%= interfaceStringTasks %></h2>
    <div><%= interfaceStrCalendarNoTaskDate %><%= interfaceStrCalendarNoTaskWeek %></div>
    <% foreach (var day in displayTaskList) { %>
    <h3><%= day.Key.Substring(0, day.Key.LastIndexOf('_')) %></h3>
    <% foreach (System.Collections.ArrayList t in day.Value) { %>
    <div><img src="<%= t[0] %>" alt="" /> <%= t[1] %> <a href="<%= t[2] %>"><%= HttpUtility.HtmlEncode(t[3]) %></a> <%= HttpUtility.HtmlEncode(t[4]) %>
      <a href="javascript:complete('<%= t[2] %>', 'true');"><%= (string)t[6] == "1" ? interfaceStringInComplete : interfaceStringComplete %></a></div>
    <% } } %>
    <script type="text/javascript">
      // performComplete marks the appointment or task of a details link complete, or not complete again; it takes
      // the link's key once decoded, and answers "" or the message to show (null: the session ended).
      function complete(detailsUrl, isTask) {
        var key = decodeURIComponent(/[?&]key=([^&]*)/.exec(detailsUrl)[1]);
        PageMethods.performComplete(key, isTask, function (result) {
          if (result == null) location.href = '<%= strAppPath %>/SessionTimeout.aspx';
          else if (result != '') alert(result);
          else location.reload();
        });
      }
    </script>
  </form>
</body>
</html>
