<%@ Page Language="C#" Inherits="Valraria.Wireless.Error" %>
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
      <mobile:Label id="srcText" runat="server" />
      <mobile:Label id="errorText" runat="server" />
      <mobile:Label id="innererrorText" runat="server" />
      <mobile:Label runat="server" Text='<%# interfaceStringErrMsg %>' />
      <mobile:Label runat="server" Text='<%# interfaceStringErrSrc %>' />
      <mobile:Label runat="server" Text='<%# interfaceStringChkLog %>' />
    </mobile:Form>
  </form>
</body>
</html>
