<%@ Page Language="C#" Inherits="RequestTimeout" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title>Valraria</title>
</head>
<body>
  <form id="MobileForm" runat="server">
    <mobile:Form id="Form1" runat="server">
      <mobile:DeviceSpecific id="DeviceSpecific1" runat="server">
        <FooterTemplate>
          <mobile:Image id="mainLink" runat="server" ImageUrl="../images/blank.png" BreakAfter="false" />
          <mobile:Image id="backLink" runat="server" ImageUrl="../images/blank.png" BreakAfter="false" />
          <mobile:Image id="mainABLink" runat="server" ImageUrl="../images/blank.png" BreakAfter="false" />
          <mobile:Image id="mainOppLink" runat="server" ImageUrl="../images/blank.png" BreakAfter="false" />
          <mobile:Image id="mainCSCasesLink" runat="server" ImageUrl="../images/blank.png" BreakAfter="false" />
          <mobile:Image id="mainCLibraryLink" runat="server" ImageUrl="../images/blank.png" BreakAfter="false" />
          <mobile:Image id="mainCalendarLink" runat="server" ImageUrl="../images/blank.png" BreakAfter="false" />
          <mobile:Image id="mainDashboardsLink" runat="server" ImageUrl="../images/blank.png" BreakAfter="false" />
        </FooterTemplate>
      </mobile:DeviceSpecific>
      <mobile:Panel id="bPanel" runat="server" />
      <mobile:Label runat="server" Text='<%# interfaceStringRequestTimeout %>' />
    </mobile:Form>
  </form>
</body>
</html>
