<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.TrialStatus" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
  <title></title>
</head>
<body>
  <form id="form1" runat="server">
    <asp:ScriptManager ID="ScriptManagerPage" runat="server" EnablePageMethods="true"></asp:ScriptManager>
      <asp:Label ID="lblTrialInfo" runat="server"></asp:Label>
      <asp:Button ID="btnContinue" runat="server" OnClick="btnContinue_Click"></asp:Button>
      <asp:HiddenField ID="hdfErrCode" runat="server"></asp:HiddenField>
  </form>
</body>
</html>
