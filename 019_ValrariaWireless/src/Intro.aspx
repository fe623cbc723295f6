<%@ Page Language="C#" Inherits="Valraria.Wireless.Intro" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceStringPageCaption %></title>
</head>
<body>
  <form id="MobileForm" runat="server">
    <mobile:Form id="Form1" runat="server">
      <mobile:DeviceSpecific id="iPhone" runat="server" />
      <mobile:Label id="ErrorMessageLine" runat="server" />
      <mobile:Command id="btnPWChange" runat="server" Text="OK" />
      <mobile:Label runat="server" Text='<%# interfaceStringPageCaption %>' />
      <mobile:Label runat="server" Text='<%# interfaceStringLoginTo %>' />
      <mobile:Label runat="server" Text='<%# interfaceStringUserID %>' />
      <mobile:Label runat="server" Text='<%# interfaceStringPswd %>' />
      <mobile:Label runat="server" Text='<%# interfaceStringEnter %>' />
      <mobile:Label runat="server" Text='<%# interfaceStringPswdResetRequired %>' />
      <mobile:Label runat="server" Text='<%# interfaceStringResetPswd %>' />
      <mobile:Label runat="server" Text='<%# interfaceStringNewPswd %>' />
      <mobile:Label runat="server" Text='<%# interfaceStringNewPswdConfirm %>' />
      <mobile:Label runat="server" Text='<%# interfaceStringPswdSave %>' />
      <mobile:Label runat="server" Text='<%# interfaceStringPswdCancel %>' />
    </mobile:Form>
  </form>
</body>
</html>
