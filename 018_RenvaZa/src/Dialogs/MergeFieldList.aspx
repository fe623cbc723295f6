<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Dialogs.MergeFieldList" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
  <title></title>
</head>
<body>
  <form id="FieldsList" runat="server">
    <asp:ScriptManager ID="ScriptManagerPage" runat="server" EnablePageMethods="true"></asp:ScriptManager>
      <asp:Panel ID="LoadingPanel" runat="server"></asp:Panel>
      <span id="lblWait" runat="server"></span>
      <asp:Panel ID="TreeViewPanel" runat="server"></asp:Panel>
      <asp:TreeView ID="TreeViewControl" runat="server"></asp:TreeView>
  </form>
</body>
</html>
