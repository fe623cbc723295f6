<%@ Page Language="C#" Inherits="Valraria.Wireless.Default" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= strTitle %></title>
</head>
<body>
  <form id="FormLogin" runat="server">
    <asp:ScriptManager id="PageScriptManager" runat="server" EnablePageMethods="true" />
    <img src="<%= strUrlLogoImage %>" alt="" />
    <h1><%= interfaceStringPageCaption %></h1>
    <asp:Literal id="azureTrialMsg" runat="server" />
    <asp:Literal id="azurePurchaseLink" runat="server" />
    <div id="loginMessage"><asp:Literal id="erMsg" runat="server" /></div>
    <div id="loginSection" style="<%= strIsResetPassword == "1" ? "display:none" : "" %>">
      <div><%= interfaceStringLoginTo %>
        <select id="abSelect" onchange="abChanged(this.value);">
          <% if (abList != null) for (int i = 0; i < abList.Count; i++) { %>
          <option value="<%= i %>" <%= i.ToString() == strselectedABIndex ? "selected=\"selected\"" : "" %>><%= HttpUtility.HtmlEncode(abList[i].DisplayName) %></option>
          <% } %>
        </select>
      </div>
      <div><%= interfaceStringUserID %> <input type="text" id="textUserid" runat="server" /></div>
      <div><%= interfaceStringPswd %> <asp:TextBox id="textPassword" runat="server" TextMode="Password" /></div>
      <div id="rememberRow"><input type="checkbox" id="chkRememberMe" runat="server" /> <%= interfaceStringRememberMe %></div>
      <div id="ssoProviders"></div>
      <a id="ALogin" href="javascript:doLogin();" runat="server"><%= interfaceStringEnter %></a>
      <div><%= interfaceStringSSOSection %> <asp:Button id="smalbtn" runat="server" Text="SSO" OnClick="SMALButton_Click" /></div>
    </div>
    <div id="resetSection" style="<%= strIsResetPassword == "1" ? "" : "display:none" %>">
      <div><%= strResetPasswordMsg %></div>
      <div><%= interfaceStringNewPswd %> <input type="password" id="textNewPW" runat="server" /></div>
      <div><%= interfaceStringNewPswdConfirm %> <input type="password" id="textConfirmPW" runat="server" /></div>
      <a id="PWResetOK" href="#" runat="server" onserverclick="performResetPW">OK</a>
      <a id="PWResetCancel" href="Default.aspx" runat="server"><%= interfaceStringLoginCancel %></a>
    </div>
    <input type="hidden" id="textSelectedAB" runat="server" />
    <input type="hidden" id="textIsJavascriptEnabled" runat="server" />
    <input type="hidden" id="hidCustomerID" runat="server" />
    <input type="hidden" id="hidGroupName" runat="server" />
    <input type="hidden" id="hidGroupID" runat="server" />
    <input type="hidden" id="hidCRMLiveEdition" runat="server" />
    <input type="hidden" id="hidAccountSubScriptionDate" runat="server" />
    <input type="hidden" id="hidAccoutnExpireDate" runat="server" />
    <input type="hidden" id="hidAlias" runat="server" />
    <input type="hidden" id="hidDatabaseName" runat="server" />
    <input type="hidden" id="hidIsTrial" runat="server" />
    <noscript><%= nonJavascriptMsg %></noscript>
    <script type="text/javascript">
      document.getElementById('textIsJavascriptEnabled').value = 'true';
      if (document.getElementById('textSelectedAB').value == '')
        document.getElementById('textSelectedAB').value = '<%= strselectedABIndex %>';
      // The address book chosen: getIsHideUserIDEncrPasswordByAB answers whether its remembered sign-in is hidden
      // ("true") and the user id and password remembered for it; ReadDatabaseName its single sign-on providers (JSON).
      function abChanged(index) {
        document.getElementById('textSelectedAB').value = index;
        PageMethods.getIsHideUserIDEncrPasswordByAB(index, function (saved) {
          document.getElementById('rememberRow').style.display = saved[0] == 'true' ? 'none' : '';
          if (saved[1] != '') {
            document.getElementById('textUserid').value = saved[1];
            document.getElementById('textPassword').value = saved[2];
            document.getElementById('chkRememberMe').checked = true;
          }
        });
        PageMethods.ReadDatabaseName(index, function (json) {
          var box = document.getElementById('ssoProviders');
          box.innerHTML = '';
          JSON.parse(json).forEach(function (idp) {
            if (idp.Status != 1 || !idp.LoginURL) return;
            var link = document.createElement('a');
            link.href = idp.LoginURL; link.textContent = idp.Name;
            box.appendChild(link);
          });
        });
      }
      // Signs in through the page method ajLogin: "" opens the home menu, "_Max_Redir_URL_<path>" the start-up
      // page, anything else is the error to show.
      function doLogin() {
        var device = window.screen.width >= 768 ? 'tablet' : 'phone';
        PageMethods.ajLogin(document.getElementById('textSelectedAB').value,
          document.getElementById('textUserid').value, document.getElementById('textPassword').value,
          document.getElementById('chkRememberMe').checked ? '1' : '0',
          document.getElementById('hidCustomerID').value, device, '',
          function (result) {
            if (result == null || result == '') location.href = '<%= strAppPath %>/TPortNav.aspx';
            else if (result.indexOf('_Max_Redir_URL_') == 0) location.href = '<%= strAppPath %>' + result.substring(15);
            else document.getElementById('loginMessage').innerHTML = result;
          },
          function (error) { document.getElementById('loginMessage').innerHTML = error.get_message(); });
      }
    </script>
  </form>
</body>
</html>
