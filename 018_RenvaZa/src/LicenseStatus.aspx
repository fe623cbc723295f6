<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.LicenseStatus" %>
<%@ Register Src="~/Controls/MaxGridViewPager.ascx" TagPrefix="uc" TagName="Controls_MaxGridViewPagger" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
  <title></title>
</head>
<body>
  <form id="form1" runat="server">
    <asp:ScriptManager ID="ScriptManagerLicenseStatus" runat="server" EnablePageMethods="true" OnAsyncPostBackError="ScriptManagerLicenseStatus_OnAsyncPostBackError"></asp:ScriptManager>
      <asp:Label ID="SectionTitle" runat="server"></asp:Label>
      <asp:Label ID="SectionSubTitle" runat="server"></asp:Label>
      <asp:Label ID="ErrorHeader" runat="server"></asp:Label>
      <asp:Label ID="ErrorDescription" runat="server"></asp:Label>
      <asp:Label ID="DatabaseNameLabel" runat="server"></asp:Label>
      <asp:Label ID="CurrentUserLabel" runat="server"></asp:Label>
      <asp:Label ID="CurrentDateLabel" runat="server"></asp:Label>
      <span id="lblAdmin" runat="server"></span>
      <span id="lblDate" runat="server"></span>
      <span id="lblCurrUser" runat="server"></span>
      <asp:Panel ID="panelErrorDescription" runat="server"></asp:Panel>
      <asp:GridView ID="gdvUsers" runat="server" OnPageIndexChanging="gdvUsers_PageIndexChanging" OnRowDataBound="gdvUsers_RowDataBound" OnSorting="gdvUsers_Sorting">
        <PagerTemplate>
          <uc:Controls_MaxGridViewPagger ID="gdvUsersPager" runat="server" OnPageSizeChanged="gdvUsers_PageSizeChanged" />
        </PagerTemplate>
        <Columns>
          <asp:TemplateField>
            <ItemTemplate>
              <asp:CheckBox ID="chkUser" runat="server" OnCheckedChanged="chkUser_CheckedChanged"></asp:CheckBox>
            </ItemTemplate>
          </asp:TemplateField>
        </Columns>
      </asp:GridView>
      <asp:Button ID="ContinueButton" runat="server" OnClick="ContinueButton_OnClick"></asp:Button>
  </form>
</body>
</html>
