<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Content.Controls.Pref_AbLastContact" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:HiddenField ID="hdfCtrlMode" runat="server"></asp:HiddenField>
<asp:Label ID="lblAbLastContactInfo" runat="server"></asp:Label>
<asp:CheckBox ID="ckCompletedAppointment" runat="server"></asp:CheckBox>
<span id="lblCompletedAppointment" runat="server"></span>
<asp:CheckBox ID="ckEmailSent" runat="server"></asp:CheckBox>
<span id="lblEmailSent" runat="server"></span>
<asp:CheckBox ID="ckPhoneCall" runat="server"></asp:CheckBox>
<span id="lblPhoneCall" runat="server"></span>
<asp:CheckBox ID="ckEmailSavedOutlook" runat="server"></asp:CheckBox>
<span id="lblEmailSavedOutlook" runat="server"></span>
<asp:CheckBox ID="ckCampaignSent" runat="server"></asp:CheckBox>
<span id="lblCampaignSent" runat="server"></span>
<asp:CheckBox ID="ckManualNote" runat="server"></asp:CheckBox>
<span id="lblManualNote" runat="server"></span>
<asp:CheckBox ID="ckUpdateParent" runat="server"></asp:CheckBox>
<span id="lblUpdateParent" runat="server"></span>
