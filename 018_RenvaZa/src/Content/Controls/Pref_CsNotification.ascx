<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Content.Controls.Pref_CsNotification" %>
<%@ Register Src="~/Controls/CheckBoxEx.ascx" TagPrefix="uc" TagName="CheckBoxEx" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:Label ID="lblTemplates" runat="server"></asp:Label>
<asp:GridView ID="gdvActionTemplates" runat="server" OnRowDataBound="gdvActionTemplates_RowDataBound">
  <Columns>
    <asp:TemplateField>
      <ItemTemplate>
        <asp:ImageButton ID="imbUserTemplateAdd" runat="server" OnCommand="AssignTemplate_Command"></asp:ImageButton>
        <asp:ImageButton ID="imbUserTemplateRemove" runat="server" OnCommand="UnassignTemplate_Command"></asp:ImageButton>
        <asp:ImageButton ID="imbCustomerTemplateAdd" runat="server" OnCommand="AssignTemplate_Command"></asp:ImageButton>
        <asp:ImageButton ID="imbCustomerTemplateRemove" runat="server" OnCommand="UnassignTemplate_Command"></asp:ImageButton>
        <asp:Label ID="lblCustomerTemplateName" runat="server"></asp:Label>
        <asp:Label ID="lblUserTemplateName" runat="server"></asp:Label>
        <asp:HiddenField ID="hdfActId" runat="server"></asp:HiddenField>
        <asp:HiddenField ID="hdfCustomerTemplateKey" runat="server"></asp:HiddenField>
        <asp:HiddenField ID="hdfUserTemplateKey" runat="server"></asp:HiddenField>
      </ItemTemplate>
    </asp:TemplateField>
  </Columns>
</asp:GridView>
<uc:CheckBoxEx ID="ckNotifyAb" runat="server"></uc:CheckBoxEx>
<uc:CheckBoxEx ID="ckCopyPartner" runat="server"></uc:CheckBoxEx>
