<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Controls_PageTabs" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:Menu ID="menuTabs" runat="server" OnMenuItemClick="menuTabs_MenuItemClick"></asp:Menu>
