<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Controls.DropDownListEx" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:DropDownList ID="ddlMe" runat="server" OnSelectedIndexChanged="ddlMe_SelectedIndexChanged"></asp:DropDownList>
<asp:Label ID="lblMe" runat="server"></asp:Label>
