<%@ Control Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Controls_MaxGridViewPagger" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:ImageButton ID="imbFirst" runat="server" CommandName="Page" CommandArgument="First" OnCommand="PageNavigation_Command"></asp:ImageButton>
<asp:LinkButton ID="lnbFirst" runat="server" CommandName="Page" CommandArgument="First" OnCommand="PageNavigation_Command"></asp:LinkButton>
<asp:ImageButton ID="imbPrev" runat="server" CommandName="Page" CommandArgument="Prev" OnCommand="PageNavigation_Command"></asp:ImageButton>
<asp:LinkButton ID="lnbPrev" runat="server" CommandName="Page" CommandArgument="Prev" OnCommand="PageNavigation_Command"></asp:LinkButton>
<asp:LinkButton ID="lnbPrevHiddenPage" runat="server" CommandName="Page" OnCommand="PageNavigation_Command"></asp:LinkButton>
<asp:PlaceHolder ID="phdNumBtns" runat="server"></asp:PlaceHolder>
<asp:LinkButton ID="lnbNextHiddenPage" runat="server" CommandName="Page" OnCommand="PageNavigation_Command"></asp:LinkButton>
<asp:ImageButton ID="imbNext" runat="server" CommandName="Page" CommandArgument="Next" OnCommand="PageNavigation_Command"></asp:ImageButton>
<asp:LinkButton ID="lnbNext" runat="server" CommandName="Page" CommandArgument="Next" OnCommand="PageNavigation_Command"></asp:LinkButton>
<asp:ImageButton ID="imbLast" runat="server" CommandName="Page" CommandArgument="Last" OnCommand="PageNavigation_Command"></asp:ImageButton>
<asp:LinkButton ID="lnbLast" runat="server" CommandName="Page" CommandArgument="Last" OnCommand="PageNavigation_Command"></asp:LinkButton>
<asp:Label ID="lblRecPerPage" runat="server"></asp:Label>
<asp:DropDownList ID="ddlRecPerPage" runat="server" OnSelectedIndexChanged="ddlRecPerPage_SelectedIndexChanged"></asp:DropDownList>
<asp:HiddenField ID="hdfCommand" runat="server"></asp:HiddenField>
