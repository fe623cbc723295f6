<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Content.Controls.Pref_SysOptions" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:HiddenField ID="hdfCtrlMode" runat="server"></asp:HiddenField>
<asp:Label ID="lblSysTitle" runat="server"></asp:Label>
<asp:Label ID="lblAbName" runat="server"></asp:Label>
<asp:TextBox ID="txtAbName" runat="server"></asp:TextBox>
<asp:Label ID="lblIDPrefix" runat="server"></asp:Label>
<asp:TextBox ID="txtIdPrefix" runat="server"></asp:TextBox>
<asp:Label ID="lblOverviewPageTitle" runat="server"></asp:Label>
<asp:TextBox ID="txtOverviewTitle" runat="server"></asp:TextBox>
<asp:CheckBox ID="ckAutoAssignAbId" runat="server"></asp:CheckBox>
<asp:CheckBox ID="ckAutoAssignOppId" runat="server"></asp:CheckBox>
<asp:CheckBox ID="ckPhoneFormat" runat="server"></asp:CheckBox>
<span id="lblPhoneFormatText" runat="server"></span>
<asp:CheckBox ID="ckNotifyPartner" runat="server"></asp:CheckBox>
<span id="lblNotifyPartnerText" runat="server"></span>
<asp:CheckBox ID="ckShowOnlyMemOf" runat="server"></asp:CheckBox>
<span id="lblShowOnlyMemOfText" runat="server"></span>
<asp:CheckBox ID="ckHideLoggingNoteValue" runat="server"></asp:CheckBox>
<span id="lblckHideLoggingNoteValue" runat="server"></span>
<asp:Label ID="lblVoipTitle" runat="server"></asp:Label>
<asp:Label ID="lblVoipOption1" runat="server"></asp:Label>
<asp:Label ID="lblVoipDesc1" runat="server"></asp:Label>
<asp:TextBox ID="txtVoipDesc1" runat="server"></asp:TextBox>
<asp:Label ID="lblVoipURL1" runat="server"></asp:Label>
<asp:TextBox ID="txtVoipURL1" runat="server"></asp:TextBox>
<asp:Label ID="lblVoipOption2" runat="server"></asp:Label>
<asp:Label ID="lblVoipDesc2" runat="server"></asp:Label>
<asp:TextBox ID="txtVoipDesc2" runat="server"></asp:TextBox>
<asp:Label ID="lblVoipURL2" runat="server"></asp:Label>
<asp:TextBox ID="txtVoipURL2" runat="server"></asp:TextBox>
<asp:Label ID="lblVoipOption3" runat="server"></asp:Label>
<asp:Label ID="lblVoipDesc3" runat="server"></asp:Label>
<asp:TextBox ID="txtVoipDesc3" runat="server"></asp:TextBox>
<asp:Label ID="lblVoipURL3" runat="server"></asp:Label>
<asp:TextBox ID="txtVoipURL3" runat="server"></asp:TextBox>
<asp:Label ID="lblVoipOption4" runat="server"></asp:Label>
<asp:Label ID="lblVoipDesc4" runat="server"></asp:Label>
<asp:TextBox ID="txtVoipDesc4" runat="server"></asp:TextBox>
<asp:Label ID="lblVoipURL4" runat="server"></asp:Label>
<asp:TextBox ID="txtVoipURL4" runat="server"></asp:TextBox>
<asp:Label ID="VOIPOptionErrorLabel" runat="server"></asp:Label>
<asp:Label ID="lblFiscalTitle" runat="server"></asp:Label>
<asp:Label ID="lblFiscalYear" runat="server"></asp:Label>
<asp:HiddenField ID="hdfFiscalYear" runat="server"></asp:HiddenField>
<asp:DropDownList ID="ddlFiscalYear" runat="server" OnSelectedIndexChanged="ddlFiscalYear_SelectedIndexChanged"></asp:DropDownList>
<asp:Label ID="lblFiscalYearText" runat="server"></asp:Label>
<asp:Panel ID="panelCurrencyMgr" runat="server"></asp:Panel>
<asp:Label ID="lblCurrencyTitle" runat="server"></asp:Label>
<asp:HiddenField ID="hdfMultiCurrencyEnabled" runat="server"></asp:HiddenField>
<asp:HiddenField ID="hdfAddCurrencyField" runat="server"></asp:HiddenField>
<asp:CheckBox ID="ckEnableMultiCurrency" runat="server" OnCheckedChanged="ckEnableMultiCurrency_CheckedChanged"></asp:CheckBox>
<span id="lblEnableMultiCurrencyText" runat="server"></span>
<asp:Label ID="lblCorpCurrency" runat="server"></asp:Label>
<asp:HiddenField ID="hdfCorpCurrencyId" runat="server"></asp:HiddenField>
<asp:DropDownList ID="ddlCurrency" runat="server" OnSelectedIndexChanged="ddlCurrency_SelectedIndexChanged"></asp:DropDownList>
<asp:Label ID="lblCorpCurrencyText" runat="server"></asp:Label>
<asp:TextBox ID="txtCurrency" runat="server"></asp:TextBox>
<asp:Panel ID="lblUIUserTrackSettingPanel" runat="server"></asp:Panel>
<asp:Label ID="lblUIUserTrackSettingTitle" runat="server"></asp:Label>
<asp:HiddenField ID="hdfUIUserTrackEnabled" runat="server"></asp:HiddenField>
<asp:CheckBox ID="ckEnableUIUserTrack" runat="server" OnCheckedChanged="ckEnableUIUserTrack_CheckedChanged"></asp:CheckBox>
<span id="lblEnableUIUserTrackText" runat="server"></span>
<asp:Label ID="lblEnableUIUserTrackPolicyText" runat="server"></asp:Label>
<asp:HyperLink ID="lblEnableUIUserTrackPolicyLink" runat="server"></asp:HyperLink>
<asp:Label ID="lblEnableUIUserTrackNoteText" runat="server"></asp:Label>
<asp:Label ID="lblMobileAccess" runat="server"></asp:Label>
<asp:Label ID="lblMaxNumEntriesReturn" runat="server"></asp:Label>
<asp:DropDownList ID="ddlMaxNumEntries" runat="server" OnSelectedIndexChanged="ddlMaxNumEntries_SelectedIndexChanged"></asp:DropDownList>
