<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Dialogs.SelectMergeFieldsDlg" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
  <title></title>
</head>
<body>
  <form id="Form1" runat="server">
    <asp:ScriptManager ID="ScriptManagerPage" runat="server" EnablePageMethods="true"></asp:ScriptManager>
      <div id="title" runat="server"></div>
      <asp:HiddenField ID="hidFieldValForKF1" runat="server"></asp:HiddenField>
      <asp:HiddenField ID="hidFieldValForKF2" runat="server"></asp:HiddenField>
      <asp:HiddenField ID="hidFieldValForKF3" runat="server"></asp:HiddenField>
      <asp:HiddenField ID="hidForKeyField" runat="server"></asp:HiddenField>
      <asp:HiddenField ID="hidOpenedFrom" runat="server"></asp:HiddenField>
      <asp:HiddenField ID="hidIsModify" runat="server"></asp:HiddenField>
      <asp:RadioButtonList ID="rblOwnerType" runat="server"></asp:RadioButtonList>
      <asp:ListBox ID="FieldsList" runat="server"></asp:ListBox>
      <asp:PlaceHolder ID="IFramePlaceHolder" runat="server"></asp:PlaceHolder>
      <asp:TextBox ID="SelectedMergeField" runat="server"></asp:TextBox>
      <asp:Button ID="OkButton" runat="server"></asp:Button>
      <asp:Button ID="CancelButton" runat="server"></asp:Button>
  </form>
</body>
</html>
