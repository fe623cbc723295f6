<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Calendar.TEditAppointment" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceBrowserTitle %></title>
</head>
<body>
  <form id="FormEditAppt" runat="server">
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <a id="ApptEditSaveBtn" href="#" runat="server">ApptEditSaveBtn</a>
    <asp:Literal id="erMsg" runat="server" />
    <h1><%= interfaceStringNewAppt %></h1>
    <div><input type="checkbox" id="chkignoreConflict" runat="server" /><label id="ignoreConflictLabel" runat="server"></label></div>
    <div><input type="radio" id="radio_personal" name="radio" runat="server" /><%= interfaceStringPersonalApp %>
      <input type="radio" id="radio_AB" name="radio" runat="server" /><%= interfaceStringAppWithCurrentEntry %></div>
    <div><input type="checkbox" id="checkboxIncludeAB" runat="server" /><label id="labelcheckboxIncludeAB" runat="server"></label><label id="labelcheckboxIncludeLead" runat="server"></label></div>
    <div><%= interfaceStringSubj %>
      <select id="subject"><% for (int i = 0; i < subjectList.Count; i++) { %><option value="<%= i %>" <%= i.ToString() == strSelectedSubjectIndex ? "selected=\"selected\"" : "" %>><%= subjectList[i] %></option><% } %></select>
      <input type="text" id="tSubject" runat="server" /></div>
    <div><%= interfaceStringLocation %>
      <select id="location"><% for (int i = 0; i < locationList.Count; i++) { %><option value="<%= i %>" <%= i.ToString() == strSelectedLocationIndex ? "selected=\"selected\"" : "" %>><%= ((System.Collections.ArrayList)locationList[i])[0] %></option><% } %></select>
      <input type="text" id="tLocation" runat="server" /></div>
    <div><%= interfaceStringDate %> <input type="date" id="date" value="<%= strSelectDate %>" /> - <input type="date" id="endDate" value="<%= strSelectEndDate %>" />
      <label><input type="checkbox" id="allDay" <%= isAllDay ? "checked=\"checked\"" : "" %> /><%= interfaceAllDay %></label></div>
    <div><%= interfaceStringFrom %>
      <select id="from"><% foreach (DateTime t in fromtimeList) { %><option value="<%= t.Ticks %>" <%= t.Ticks.ToString() == strSelectFrom ? "selected=\"selected\"" : "" %>><%= t.ToString("t") %></option><% } %></select>
      <%= interfaceStringUntil %>
      <select id="until"><% foreach (DateTime t in untiltimeList) { %><option value="<%= t.Ticks %>" <%= t.Ticks.ToString() == strSelectUntil ? "selected=\"selected\"" : "" %>><%= t.ToString("t") %></option><% } %></select></div>
    <div><%= interfaceStringReminder %>
      <select id="reminder"><% foreach (System.Collections.ArrayList item in reminderList) { %><option value="<%= item[1] %>" <%= (string)item[1] == strSelectReminderMinutes ? "selected=\"selected\"" : "" %>><%= item[0] %></option><% } %></select> <%= interfaceStringPriorToAppt %></div>
    <div><%= interfaceStringPriority %>
      <select id="priority"><% foreach (string item in priorityList) { string value = item == "&nbsp" ? "" : item; %><option value="<%= value %>" <%= value == strSelectPriority ? "selected=\"selected\"" : "" %>><%= item %></option><% } %></select></div>
    <div><%= interfaceStringResources %>
      <% foreach (System.Collections.ArrayList item in resourcesList) { %><label><input type="checkbox" name="resource" value="<%= HttpUtility.HtmlAttributeEncode((string)item[1]) %>" <%= ("|" + strSelectResourcesKeys + "|").Contains("|" + (string)item[1] + "|") ? "checked=\"checked\"" : "" %> /><%= HttpUtility.HtmlEncode(item[0]) %></label><% } %></div>
    <div><%= interfaceAttendees %>
      <% foreach (var attendee in attendeeList) { %><div><img src="<%= attendee.ImgPath %>" alt="" /><%= HttpUtility.HtmlEncode(attendee.Name) %></div><% } %>
      <a id="idInviteABs" href="#" runat="server"></a> <a id="idInviteUsers" href="#" runat="server"></a></div>
    <div><input type="checkbox" id="checkboxprivate" runat="server" /><%= interfaceStringPrivate %>
      <input type="checkbox" id="checkboxComplete" runat="server" /><%= interfaceStringCompleted %></div>
    <div><%= interfaceStringEmailNotification %> <select id="notify"><option value="0"><%= interfaceNo %></option><option value="1"><%= interfaceYes %></option></select></div>
    <div><%= interfaceStringNote %></div>
    <textarea id="textNote" rows="4" cols="30" runat="server"></textarea><br />
    <input type="hidden" id="textSelectedSubject" runat="server" />
    <input type="hidden" id="textSelectedLocation" runat="server" />
    <input type="hidden" id="textSelectedDate" runat="server" />
    <input type="hidden" id="textSelectedEndDate" runat="server" />
    <input type="hidden" id="textSelectedFrom" runat="server" />
    <input type="hidden" id="textSelectedUntil" runat="server" />
    <input type="hidden" id="textSelectedReminder" runat="server" />
    <input type="hidden" id="textSelectedPriority" runat="server" />
    <input type="hidden" id="textSelectedResources" runat="server" />
    <input type="hidden" id="textSelectedAskOption" runat="server" />
    <input type="hidden" id="textABKeys" runat="server" />
    <input type="hidden" id="textUserKeys" runat="server" />
    <input type="hidden" id="textAllDay" runat="server" />
    <asp:LinkButton id="lblUser" runat="server" OnClick="lblUser_OnClick" OnClientClick="copyChoices();"><%= interfaceStringOtherUsersAttend %></asp:LinkButton>
    <asp:LinkButton id="lblABs" runat="server" OnClick="lblABs_OnClick" OnClientClick="copyChoices();"><%= interfaceStringInviteABAttend %></asp:LinkButton>
    <asp:LinkButton id="lblAvailable" runat="server" OnClick="lblAvailable_OnClick" OnClientClick="copyChoices();"><%= interfaceStringViewAvailable %></asp:LinkButton>
    <asp:LinkButton id="btnOk" runat="server" OnClick="btnOk_OnClick" OnClientClick="copyChoices();"><%= interfaceStringOk %></asp:LinkButton>
    <asp:LinkButton id="btnCancel" runat="server" OnClick="btnCancel_OnClick"><%= interfaceStringCancel %></asp:LinkButton>
    <script type="text/javascript">
      // the choices go to the hidden fields the code-behind reads: the subject and location as their index in the
      // lists, the times as their ticks, the resources as "key1|key2"; the attendees chosen stay as they are
      function copyChoices() {
        var value = function (id) { return document.getElementById(id).value; }, set = function (id, v) { document.getElementById(id).value = v; };
        set('textSelectedSubject', value('subject')); set('textSelectedLocation', value('location'));
        set('textSelectedDate', value('date')); set('textSelectedEndDate', value('endDate') || value('date'));
        set('textAllDay', document.getElementById('allDay').checked ? 'on' : 'off');
        set('textSelectedFrom', value('from')); set('textSelectedUntil', value('until'));
        set('textSelectedReminder', value('reminder')); set('textSelectedPriority', value('priority'));
        var keys = [], boxes = document.getElementsByName('resource');
        for (var i = 0; i < boxes.length; i++) if (boxes[i].checked) keys.push(boxes[i].value);
        set('textSelectedResources', keys.join('|'));
        set('textSelectedAskOption', value('notify'));
        if (value('textABKeys') == '') set('textABKeys', '<%= HttpUtility.JavaScriptStringEncode(strSelectedABKeys) %>');
        if (value('textUserKeys') == '') set('textUserKeys', '<%= HttpUtility.JavaScriptStringEncode(strSelectedUserKeys) %>');
      }
    </script>
  </form>
</body>
</html>
