<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Calendar.TDetailsAppt" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= strTitle %></title>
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
    <h1><%= strTitle %></h1>
    <div><%= strEmptyMsg.Length > 0 && strSubj.Length == 0 ? strEmptyMsg : "" %></div>
    <div><%= strAppWith %></div>
    <div><%= strWhen %></div>
    <div><%= strSubj %></div>
    <div><a href="<%= strLocationMapUrl %>"><%= strLocation %></a></div>
    <div><%= interfaceReminder %> <%= strReminder %></div>
    <div><%= interfaceResources %> <%= strResources %></div>
    <div><%= interfacePriority %> <%= strPriority %></div>
    <div><%= interfaceProduct %> <%= strProduct %></div>
    <div><%= interfaceCategory %> <%= strCategory %></div>
    <div><%= interfacePrivate %> <%= strPrivate %></div>
    <div><%= interfaceCompleted %> <%= strComplete %></div>
    <div><%= interfaceNotes %> <%= strNotes %></div>
    <%-- each attendee: name, the entry's key (a user: the response page), is a user, icon --%>
    <h2><%= interfaceAttendees %></h2>
    <% foreach (System.Collections.ArrayList a in attendees) { %>
    <div><img src="<%= a[3] %>" alt="" />
      <% if ((bool)a[2]) { %><% if ((string)a[1] != "") { %><a href="<%= a[1] %>"><%= a[0] %></a><% } else { %><%= a[0] %><% } %>
      <% } else if ((string)a[1] != "") { %><a href="javascript:tombstone('<%= a[1] %>');"><%= a[0] %></a><div id="tomb<%= a[1] %>"></div>
      <% } else { %><%= a[0] %><% } %></div>
    <% } %>
    <% if (strParentLinkUrl != "") { %><a href="<%= strParentLinkUrl %>"><%= interfaceMoreDetails %></a><% } %>
    <div class="actions"><%= interfaceAction %>
      <% if (canModifyAll) { %><a href="<%= strEditModifyUrl %>"><%= interfaceModify %></a>
      <a href="<%= strEditProductUrl %>"><%= interfaceEditProduct %></a>
      <a href="<%= strEditCategoriesUrl %>"><%= interfaceEditCategories %></a>
      <a href="<%= strDeleteUrl %>"><%= interfaceDelete %></a><% } %>
      <% if (canModifyComplete) { %><a href="javascript:changeStatus(<%= appointmentStatus == 1 ? 0 : 1 %>);"><%= appointmentStatus == 1 ? interfaceInComplete : interfaceComplete %></a><% } %></div>
    <script type="text/javascript">
      // DisplayTombstone answers the entry's phone, e-mail, web site and address blocks ([label, value] rows).
      function tombstone(key) {
        PageMethods.DisplayTombstone(key, function (blocks) {
          if (blocks == null) { location.href = '<%= strAppPath %>/SessionTimeout.aspx'; return; }
          var text = function (v) { return v instanceof Array ? v.map(text).join(' ') : v; };
          document.getElementById('tomb' + key).textContent = blocks.map(text).join(' / ');
        });
      }
      // ChangeAppointmentStatus marks the appointment complete (1) or not (0).
      function changeStatus(status) {
        PageMethods.ChangeAppointmentStatus(status, function (done) { if (done) location.reload(); });
      }
    </script>
  </form>
</body>
</html>
