<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Controls_GroupTeamListCtrl" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:GridView ID="gdvGroupTeam" runat="server" OnSorting="gdvGroupTeam_Sorting">
  <Columns>
    <asp:TemplateField>
      <ItemTemplate>
        <asp:CheckBox ID="chkGroupTeam" runat="server"></asp:CheckBox>
        <asp:HiddenField ID="hdfType" runat="server"></asp:HiddenField>
        <asp:HiddenField ID="hdfKey" runat="server"></asp:HiddenField>
      </ItemTemplate>
    </asp:TemplateField>
  </Columns>
</asp:GridView>
