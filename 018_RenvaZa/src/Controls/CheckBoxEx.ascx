<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Controls.CheckBoxEx" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:CheckBox ID="checkbox" runat="server" OnCheckedChanged="checkbox_CheckedChanged"></asp:CheckBox>
<div id="label" runat="server"></div>
