<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Content.Controls.Pref_CampMonitoringSettings" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:Label ID="lblServerSettingsTitle" runat="server"></asp:Label>
<asp:Label ID="lblMonitorServer" runat="server"></asp:Label>
<asp:TextBox ID="MonitorServer" runat="server"></asp:TextBox>
<asp:Label ID="lblMonitorPort" runat="server"></asp:Label>
<asp:TextBox ID="MonitorPort" runat="server"></asp:TextBox>
<asp:RangeValidator ID="rvMonitorPortValidator" runat="server"></asp:RangeValidator>
<asp:RequiredFieldValidator ID="rfvMonitorPortValidator" runat="server"></asp:RequiredFieldValidator>
<asp:CheckBox ID="UseSSL" runat="server"></asp:CheckBox>
<asp:Label ID="lblAccountFromTitle" runat="server"></asp:Label>
<asp:Label ID="lblAccountFrom" runat="server"></asp:Label>
<asp:TextBox ID="AccountFrom" runat="server"></asp:TextBox>
<asp:Label ID="lblAccountFromPassword" runat="server"></asp:Label>
<asp:TextBox ID="AccountFromPassword" runat="server"></asp:TextBox>
<asp:Label ID="lblAccountFromPasswordConfirm" runat="server"></asp:Label>
<asp:TextBox ID="AccountFromPasswordConfirm" runat="server"></asp:TextBox>
<asp:CompareValidator ID="cpvAccountFromPasswordConfirm" runat="server"></asp:CompareValidator>
<asp:Label ID="lblAccountReplyToTitle" runat="server"></asp:Label>
<asp:Label ID="lblAccountReplyTo" runat="server"></asp:Label>
<asp:TextBox ID="AccountReplyTo" runat="server"></asp:TextBox>
<asp:Label ID="lblAccountReplyToPassword" runat="server"></asp:Label>
<asp:TextBox ID="AccountReplyToPassword" runat="server"></asp:TextBox>
<asp:Label ID="lblAccountReplyToPasswordConfirm" runat="server"></asp:Label>
<asp:TextBox ID="AccountReplyToPasswordConfirm" runat="server"></asp:TextBox>
<asp:CompareValidator ID="cpvAccountReplyToPasswordConfirm" runat="server"></asp:CompareValidator>
<asp:ValidationSummary ID="ValidationSummary1" runat="server"></asp:ValidationSummary>
<asp:CustomValidator ID="cmvError" runat="server"></asp:CustomValidator>
