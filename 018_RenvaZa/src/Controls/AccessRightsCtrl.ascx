<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Controls_AccessRightsCtrl" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:Label ID="lblPermission" runat="server"></asp:Label>
<asp:Panel ID="PanelPermission" runat="server"></asp:Panel>
<asp:GridView ID="gdvPermission" runat="server">
  <Columns>
    <asp:TemplateField>
      <ItemTemplate>
        <vwc:TriStateCheckBox ID="tchPerInsert" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchPerModify" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchPerDelete" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchPerRead" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchPriAccess" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchRolAccess" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchPrnAccess" runat="server"></vwc:TriStateCheckBox>
      </ItemTemplate>
    </asp:TemplateField>
  </Columns>
</asp:GridView>
<asp:Label ID="Label1" runat="server"></asp:Label>
<asp:Panel ID="PanelPrivilege" runat="server"></asp:Panel>
<asp:GridView ID="gdvPrivilege" runat="server">
  <Columns>
    <asp:TemplateField>
      <ItemTemplate>
        <vwc:TriStateCheckBox ID="tchPerInsert" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchPerModify" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchPerDelete" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchPerRead" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchPriAccess" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchRolAccess" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchPrnAccess" runat="server"></vwc:TriStateCheckBox>
      </ItemTemplate>
    </asp:TemplateField>
  </Columns>
</asp:GridView>
<asp:Label ID="Label2" runat="server"></asp:Label>
<asp:Panel ID="PanelRoles" runat="server"></asp:Panel>
<asp:GridView ID="gdvUserRole" runat="server">
  <Columns>
    <asp:TemplateField>
      <ItemTemplate>
        <vwc:TriStateCheckBox ID="tchPerInsert" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchPerModify" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchPerDelete" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchPerRead" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchPriAccess" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchRolAccess" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchPrnAccess" runat="server"></vwc:TriStateCheckBox>
      </ItemTemplate>
    </asp:TemplateField>
  </Columns>
</asp:GridView>
<asp:Label ID="Label3" runat="server"></asp:Label>
<asp:Panel ID="PanelPrinting" runat="server"></asp:Panel>
<asp:GridView ID="gdvPrinting" runat="server">
  <Columns>
    <asp:TemplateField>
      <ItemTemplate>
        <vwc:TriStateCheckBox ID="tchPerInsert" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchPerModify" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchPerDelete" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchPerRead" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchPriAccess" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchRolAccess" runat="server"></vwc:TriStateCheckBox>
        <vwc:TriStateCheckBox ID="tchPrnAccess" runat="server"></vwc:TriStateCheckBox>
      </ItemTemplate>
    </asp:TemplateField>
  </Columns>
</asp:GridView>
<vwc:TriStateCheckBox ID="cbRead" runat="server"></vwc:TriStateCheckBox>
