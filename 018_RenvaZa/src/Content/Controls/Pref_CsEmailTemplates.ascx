<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Content.Controls.Pref_CsEmailTemplates" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:HiddenField ID="hdfForCustomer" runat="server"></asp:HiddenField>
<asp:HiddenField ID="hdfCurrentTempKey" runat="server"></asp:HiddenField>
<asp:HiddenField ID="hdfCurrentTempId" runat="server"></asp:HiddenField>
<asp:HiddenField ID="hdfCurrentTempName" runat="server"></asp:HiddenField>
<asp:GridView ID="gdvTemplates" runat="server" OnRowDataBound="gdvTemplates_RowDataBound">
  <Columns>
    <asp:TemplateField>
      <ItemTemplate>
        <asp:HiddenField ID="hfdTempKey" runat="server"></asp:HiddenField>
        <asp:Label ID="hdfTempName" runat="server"></asp:Label>
      </ItemTemplate>
    </asp:TemplateField>
  </Columns>
</asp:GridView>
