<%@ Page Language="C#" Inherits="Valraria.Wireless.SessionTimeout" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title>Valraria</title>
</head>
<body>
  <form id="MobileForm" runat="server">
    <mobile:Form id="Form1" runat="server">
      <mobile:Link id="loginlink" runat="server" NavigateUrl="~/Default.aspx" />
      <mobile:DeviceSpecific id="iPhone" runat="server" />
      <mobile:Label runat="server" Text='<%# interfaceStringSessionTimeout %>' />
    </mobile:Form>
  </form>
</body>
</html>
