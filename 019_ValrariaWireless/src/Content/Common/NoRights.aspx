<%@ Page Language="C#" Inherits="Valraria.Wireless.NoRights" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title>Valraria</title>
</head>
<body>
  <form id="MobileForm" runat="server">
    <mobile:Form id="Form1" runat="server">
      <mobile:DeviceSpecific id="iPhone" runat="server" />
      <mobile:Label id="justaLabel" runat="server" />
      <mobile:Label id="errorMessage" runat="server" />
      <mobile:Image id="backLink" runat="server" ImageUrl="~/images/blank.png" />
      <mobile:Image id="mainLink" runat="server" ImageUrl="~/images/blank.png" />
    </mobile:Form>
  </form>
</body>
</html>
