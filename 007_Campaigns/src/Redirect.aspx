<%@ Page Language="C#" AutoEventWireup="true" Inherits="Campaigns.Redirect" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>E-mail subscription</title>
    <style type="text/css">
        .descriptionDiv { margin-left: 2em; }
        .description { font-size: smaller; color: #555; }
    </style>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Panel ID="panelUnsubscribe" runat="server">
            <p><asp:Label ID="MessageText" runat="server" /></p>
            <p><asp:Label ID="MessageText1" runat="server" /></p>
        </asp:Panel>
        <asp:Panel ID="panelEmailPreference" runat="server">
            <h2><asp:Label ID="Title" runat="server" /></h2>
            <asp:Table ID="MainTable" runat="server">
                <asp:TableRow>
                    <asp:TableCell><asp:Label ID="Name" runat="server" /></asp:TableCell>
                    <asp:TableCell><asp:Label ID="NameTxt" runat="server" /></asp:TableCell>
                </asp:TableRow>
                <asp:TableRow>
                    <asp:TableCell><asp:Label ID="Email" runat="server" /></asp:TableCell>
                    <asp:TableCell><asp:Label ID="EmailTxt" runat="server" /></asp:TableCell>
                </asp:TableRow>
            </asp:Table>
            <p><asp:Label ID="NotificationTxt1" runat="server" /></p>
            <asp:CheckBoxList ID="EmailType" runat="server" />
            <p><asp:Label ID="NotificationTxt2" runat="server" /></p>
            <asp:Label ID="endLine" runat="server" />
            <asp:Button ID="btnSubmit" runat="server" />
        </asp:Panel>
    </form>
</body>
</html>
