<%@ Page Language="C#" Inherits="Valraria.Wireless.Logout" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title>Valraria</title>
</head>
<body>
  <form id="MobileForm" runat="server">
    <mobile:Form id="Form1" runat="server">
    </mobile:Form>
  </form>
</body>
</html>
