<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Content.Controls.Pref_SysOptSsrsSettings" %>
<%@ Register Src="~/Controls/CheckBoxEx.ascx" TagPrefix="uc" TagName="CheckBoxEx" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:UpdatePanel ID="uppSsrsSettings" runat="server">
  <ContentTemplate>
  </ContentTemplate>
</asp:UpdatePanel>
<asp:HiddenField ID="hdfCtrlMode" runat="server"></asp:HiddenField>
<uc:CheckBoxEx ID="ckEnable" runat="server" OnCheckedChanged="ckEnable_CheckedChanged"></uc:CheckBoxEx>
<table id="tblUp" runat="server">
  <tr id="fdsDbCheckbox" runat="server"></tr>
</table>
<asp:Label ID="lblUrl" runat="server"></asp:Label>
<asp:TextBox ID="txtUrl" runat="server"></asp:TextBox>
<asp:RequiredFieldValidator ID="rfvUrl" runat="server"></asp:RequiredFieldValidator>
<asp:Label ID="lblPathName" runat="server"></asp:Label>
<asp:TextBox ID="txtPathName" runat="server"></asp:TextBox>
<asp:RequiredFieldValidator ID="rfvPath" runat="server"></asp:RequiredFieldValidator>
<div id="fdsDb" runat="server"></div>
<asp:Label ID="lblDbSvsAccount" runat="server"></asp:Label>
<asp:Label ID="lblDbSvsAccountTxt" runat="server"></asp:Label>
<asp:Label ID="lblDbSvsAcntName" runat="server"></asp:Label>
<asp:TextBox ID="txtDbSvsAcntName" runat="server"></asp:TextBox>
<asp:RequiredFieldValidator ID="rfvDbSvsName" runat="server"></asp:RequiredFieldValidator>
<asp:Label ID="lblDbSvsAcntPwd" runat="server"></asp:Label>
<asp:TextBox ID="txtDbSvsAcntPwd" runat="server"></asp:TextBox>
<asp:RequiredFieldValidator ID="rfvDbSvsPwd" runat="server"></asp:RequiredFieldValidator>
<asp:CheckBox ID="ckDbSvsCrendialType" runat="server"></asp:CheckBox>
<asp:ValidationSummary ID="ValidationSummary1" runat="server"></asp:ValidationSummary>
<asp:CustomValidator ID="cmvError" runat="server"></asp:CustomValidator>
<asp:UpdateProgress ID="upgProgress" runat="server">
  <ProgressTemplate></ProgressTemplate>
</asp:UpdateProgress>
