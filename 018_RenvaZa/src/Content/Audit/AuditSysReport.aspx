<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Content.Audit.AuditSysReport" MasterPageFile="~/LeftPanelMenu.master" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:Content ID="PageContent" ContentPlaceHolderID="MaxAdminPageContent" runat="server">
    <asp:ScriptManager ID="ScriptManagerPage" runat="server" EnablePageMethods="true"></asp:ScriptManager>
    <input type="hidden" id="hidAPIURL" runat="server" />
    <asp:PlaceHolder ID="ScriptPlaceHolder" runat="server"></asp:PlaceHolder>
    <input type="hidden" id="hidAuditSystemTable" runat="server" />
    <input type="hidden" id="hidAuditSystemHeader" runat="server" />
    <input type="hidden" id="hidAuditSystemExtraInfo" runat="server" />
    <asp:Panel ID="panelAuditReport" runat="server"></asp:Panel>
    <asp:Table ID="AuditSystemReportHeader" runat="server"></asp:Table>
    <asp:Button ID="exportExcelBtn" runat="server"></asp:Button>
    <asp:Label ID="Title" runat="server"></asp:Label>
    <asp:Label ID="creationDate" runat="server"></asp:Label>
    <asp:Table ID="AuditSystemReportToolbar" runat="server"></asp:Table>
    <asp:Label ID="FilterActionlbl" runat="server"></asp:Label>
    <asp:DropDownList ID="FilterActionDrop" runat="server"></asp:DropDownList>
    <asp:Label ID="dateRange" runat="server"></asp:Label>
    <asp:Label ID="dateRangeDes" runat="server"></asp:Label>
    <asp:Label ID="filtermsg" runat="server"></asp:Label>
    <asp:Label ID="user" runat="server"></asp:Label>
    <asp:Label ID="userDes" runat="server"></asp:Label>
    <div id="AuditSystemReportDiv" runat="server"></div>
    <asp:Table ID="AuditSystemReport" runat="server"></asp:Table>
    <asp:Label ID="changedDate" runat="server"></asp:Label>
    <asp:Label ID="changedby" runat="server"></asp:Label>
    <asp:Label ID="action" runat="server"></asp:Label>
    <asp:Label ID="objectCol" runat="server"></asp:Label>
    <asp:Label ID="entry" runat="server"></asp:Label>
    <asp:Label ID="field" runat="server"></asp:Label>
    <asp:Label ID="valueChanged" runat="server"></asp:Label>
</asp:Content>
