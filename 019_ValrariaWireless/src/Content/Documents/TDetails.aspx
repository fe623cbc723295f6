<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Documents.TDetails" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceStringTitle %></title>
</head>
<body>
  <form id="FormDocDetail" runat="server">
    <asp:ScriptManager id="PageScriptManager" runat="server" EnablePageMethods="true" />
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <a id="Ae" href="#" runat="server">Ae</a>
    <a id="Ad" href="#" runat="server">Ad</a>
    <h1><%= interfaceStringTitle %></h1>
    <div><%= strDisplayText %></div>
    <div id="emailContent"></div>
    <% if (strViewUrl != "") { %><a href="<%= strViewUrl %>"><%= interfaceStringView %></a><% } %>
    <% if (strModifyUrl != "") { %><a href="<%= strModifyUrl %>"><%= interfaceStringModify %></a><% } %>
    <% if (strReplaceUrl != "") { %><a href="<%= strReplaceUrl %>"><%= interfaceStringReplace %></a><% } %>
    <span style="<%= hideEmailButton ? "display:none" : "" %>"><asp:LinkButton id="btnSendEmail" runat="server" OnClick="SendEmailDoc"><%= interfaceStringEmail %></asp:LinkButton></span>
    <span style="<%= hideDelete ? "display:none" : "" %>"><asp:LinkButton id="btnDelete" runat="server" OnClick="DeleteDoc"><%= interfaceStringDelete %></asp:LinkButton></span>
    <% if (isEmailDoc) { %>
    <script type="text/javascript">
      // GetEmailContent answers the stored e-mail as HTML (its attachments as download links), keeping the message in
      // the session under the id it writes; CleanEmailSession drops it when the page is left.
      PageMethods.GetEmailContent('<%= HttpUtility.JavaScriptStringEncode(CurrentKey == null ? "" : CurrentKey.Value) %>', function (html) {
        if (html == null) { location.href = '<%= strAppPath %>/SessionTimeout.aspx'; return; }
        document.getElementById('emailContent').innerHTML = html;
      });
      window.addEventListener('pagehide', function () {
        var mid = document.getElementById('__hide_max_email_mid__');
        if (mid != null) PageMethods.CleanEmailSession(mid.getAttribute('value'));
      });
    </script>
    <% } %>
  </form>
</body>
</html>
