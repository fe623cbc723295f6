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
    <input type="checkbox" id="chkignoreConflict" runat="server" /><br />
    <label id="ignoreConflictLabel" runat="server"></label>
    <input type="radio" id="radio_personal" name="radio" runat="server" /><br />
    <input type="radio" id="radio_AB" name="radio" runat="server" /><br />
    <input type="checkbox" id="checkboxIncludeAB" runat="server" /><br />
    <label id="labelcheckboxIncludeLead" runat="server"></label>
    <label id="labelcheckboxIncludeAB" runat="server"></label>
    <input type="text" id="tSubject" runat="server" /><br />
    <input type="text" id="tLocation" runat="server" /><br />
    <a id="idInviteABs" href="#" runat="server">idInviteABs</a>
    <a id="idInviteUsers" href="#" runat="server">idInviteUsers</a>
    <input type="checkbox" id="checkboxprivate" runat="server" /><br />
    <input type="checkbox" id="checkboxComplete" runat="server" /><br />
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
    <asp:LinkButton id="lblUser" runat="server" OnClick="lblUser_OnClick"><%= interfaceStringOtherUsersAttend %></asp:LinkButton>
    <asp:LinkButton id="lblABs" runat="server" OnClick="lblABs_OnClick"><%= interfaceStringInviteABAttend %></asp:LinkButton>
    <asp:LinkButton id="lblAvailable" runat="server" OnClick="lblAvailable_OnClick"><%= interfaceStringViewAvailable %></asp:LinkButton>
    <asp:LinkButton id="btnOk" runat="server" OnClick="btnOk_OnClick"><%= interfaceStringOk %></asp:LinkButton>
    <asp:LinkButton id="btnCancel" runat="server" OnClick="btnCancel_OnClick"><%= interfaceStringCancel %></asp:LinkButton>
  </form>
</body>
</html>
