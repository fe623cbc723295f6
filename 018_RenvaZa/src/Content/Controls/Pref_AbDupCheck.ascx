<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Content.Controls.Pref_AbDupCheck" %>
<%@ Register Src="~/Controls/DropDownListEx.ascx" TagPrefix="uc" TagName="DropDownListEx" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:HiddenField ID="hdfCtrlMode" runat="server"></asp:HiddenField>
<asp:CheckBox ID="ckCheckDups" runat="server" OnCheckedChanged="ckCheckDups_CheckedChanged"></asp:CheckBox>
<span id="lblCheckDupsText" runat="server"></span>
<asp:Label ID="lblDupList" runat="server"></asp:Label>
<uc:DropDownListEx ID="ddlDupList" runat="server"></uc:DropDownListEx>
<asp:Label ID="lblFldToMatchs" runat="server"></asp:Label>
<asp:MultiView ID="mtvMatchLists" runat="server">
  <asp:View ID="vueList1" runat="server">
    <asp:Label ID="lblList1_1stField" runat="server"></asp:Label>
    <uc:DropDownListEx ID="ddlList1_1stField" runat="server"></uc:DropDownListEx>
    <asp:Label ID="lblList1_2ndField" runat="server"></asp:Label>
    <uc:DropDownListEx ID="ddlList1_2ndField" runat="server"></uc:DropDownListEx>
    <asp:Label ID="lblList1_3rdField" runat="server"></asp:Label>
    <uc:DropDownListEx ID="ddlList1_3rdField" runat="server"></uc:DropDownListEx>
  </asp:View>
  <asp:View ID="vueList2" runat="server">
    <asp:Label ID="lblList2_1stField" runat="server"></asp:Label>
    <uc:DropDownListEx ID="ddlList2_1stField" runat="server"></uc:DropDownListEx>
    <asp:Label ID="lblList2_2ndField" runat="server"></asp:Label>
    <uc:DropDownListEx ID="ddlList2_2ndField" runat="server"></uc:DropDownListEx>
    <asp:Label ID="lblList2_3rdField" runat="server"></asp:Label>
    <uc:DropDownListEx ID="ddlList2_3rdField" runat="server"></uc:DropDownListEx>
  </asp:View>
  <asp:View ID="vueList3" runat="server">
    <asp:Label ID="lblList3_1stField" runat="server"></asp:Label>
    <uc:DropDownListEx ID="ddlList3_1stField" runat="server"></uc:DropDownListEx>
    <asp:Label ID="lblList3_2ndField" runat="server"></asp:Label>
    <uc:DropDownListEx ID="ddlList3_2ndField" runat="server"></uc:DropDownListEx>
    <asp:Label ID="lblList3_3rdField" runat="server"></asp:Label>
    <uc:DropDownListEx ID="ddlList3_3rdField" runat="server"></uc:DropDownListEx>
    <asp:CheckBox ID="ckAllowPartialMatch" runat="server"></asp:CheckBox>
    <span id="lblAllowPartialMatchText" runat="server"></span>
    <asp:Label ID="lblDupEnterBy" runat="server"></asp:Label>
    <uc:DropDownListEx ID="ddlDupEnteredBy" runat="server"></uc:DropDownListEx>
    <div id="divMessage" runat="server"></div>
  </asp:View>
</asp:MultiView>
