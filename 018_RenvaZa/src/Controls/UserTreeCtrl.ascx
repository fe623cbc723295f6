<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Controls_UserTreeCtrl" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:TreeView ID="tvwUsers" runat="server" OnSelectedNodeChanged="tvwUsers_SelectedNodeChanged"></asp:TreeView>
