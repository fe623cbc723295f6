<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Content_UserPreferences" MasterPageFile="~/LeftPanelMenu.master" %>
<%@ Register Src="~/Controls/PageTabs.ascx" TagPrefix="uc" TagName="Controls_PageTabs" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:Content ID="PageContent" ContentPlaceHolderID="MaxAdminPageContent" runat="server">
    <asp:ScriptManager ID="ScriptManagerUsers" runat="server" EnablePageMethods="true"></asp:ScriptManager>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
      <ContentTemplate>
      </ContentTemplate>
    </asp:UpdatePanel>
    <asp:Image ID="SectionImage" runat="server"></asp:Image>
    <asp:Label ID="SectionTitle" runat="server"></asp:Label>
    <asp:HiddenField ID="hdfUserKey" runat="server"></asp:HiddenField>
    <asp:Label ID="SectionSubTitle" runat="server"></asp:Label>
    <uc:Controls_PageTabs ID="pgtTabs" runat="server" OnTabClickedHandler="pgtTabs_TabClicked"></uc:Controls_PageTabs>
    <asp:MultiView ID="mtvPreferences" runat="server">
      <asp:View ID="vueLogging" runat="server">
        <asp:Label ID="Label16" runat="server"></asp:Label>
        <vw:ImageLinkButton ID="btnLogSave" runat="server"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnLogCancel" runat="server"></vw:ImageLinkButton>
        <asp:Label ID="lblLogDocuments" runat="server"></asp:Label>
        <asp:Label ID="lblLogOpportunities" runat="server"></asp:Label>
        <asp:Table runat="server">
          <asp:TableRow runat="server">
            <asp:TableCell ID="cellLabel1" runat="server"></asp:TableCell>
            <asp:TableCell ID="cellLabel2" runat="server">
              <asp:Label ID="lblLogLabels" runat="server"></asp:Label>
            </asp:TableCell>
            <asp:TableCell ID="cellEnvelope1" runat="server"></asp:TableCell>
            <asp:TableCell ID="cellEnvelope2" runat="server">
              <asp:Label ID="lblLogEnvelopes" runat="server"></asp:Label>
              <asp:Label ID="lblLogTimers" runat="server"></asp:Label>
              <asp:RadioButtonList ID="rdlLogDocs" runat="server"></asp:RadioButtonList>
              <asp:RadioButtonList ID="rdlLogOpportunities" runat="server"></asp:RadioButtonList>
            </asp:TableCell>
            <asp:TableCell ID="cellLabel3" runat="server"></asp:TableCell>
            <asp:TableCell ID="cellLabel4" runat="server">
              <asp:RadioButtonList ID="rdlLogLabels" runat="server"></asp:RadioButtonList>
            </asp:TableCell>
            <asp:TableCell ID="cellEnvelope3" runat="server"></asp:TableCell>
            <asp:TableCell ID="cellEnvelope4" runat="server">
              <asp:RadioButtonList ID="rdlLogEnvelopes" runat="server"></asp:RadioButtonList>
              <asp:RadioButtonList ID="rdlLogTimers" runat="server"></asp:RadioButtonList>
              <asp:Label ID="lblLogSchTasks" runat="server"></asp:Label>
              <asp:Label ID="lblModifyTasks" runat="server"></asp:Label>
              <asp:Label ID="lblLogComTasks" runat="server"></asp:Label>
              <asp:Label ID="lblLogCSs" runat="server"></asp:Label>
              <asp:Label ID="lblLogCampaigns" runat="server"></asp:Label>
              <asp:RadioButtonList ID="rdlLogSchTasks" runat="server"></asp:RadioButtonList>
              <asp:RadioButtonList ID="rdlModifyTasks" runat="server"></asp:RadioButtonList>
              <asp:RadioButtonList ID="rdlLogComTasks" runat="server"></asp:RadioButtonList>
            </asp:TableCell>
            <asp:TableCell ID="tcellLogCS" runat="server">
              <asp:RadioButtonList ID="rdlLogCS" runat="server"></asp:RadioButtonList>
            </asp:TableCell>
            <asp:TableCell ID="tcellLogCampaigns" runat="server">
              <asp:RadioButtonList ID="rdlLogCampaigns" runat="server"></asp:RadioButtonList>
              <asp:Label ID="lblLogCalls" runat="server"></asp:Label>
              <asp:Label ID="lblLogEmail" runat="server"></asp:Label>
              <asp:RadioButtonList ID="rdlLogPhoneCalls" runat="server"></asp:RadioButtonList>
              <asp:CheckBox ID="chkLogViewOnHangup" runat="server"></asp:CheckBox>
              <asp:RadioButtonList ID="rdlLogEmail" runat="server"></asp:RadioButtonList>
            </asp:TableCell>
          </asp:TableRow>
        </asp:Table>
      </asp:View>
      <asp:View ID="vueFormat" runat="server">
        <asp:Label ID="Label1" runat="server"></asp:Label>
        <vw:ImageLinkButton ID="btnFormatSave" runat="server"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnFormatCancel" runat="server"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnFormatInsert" runat="server"></vw:ImageLinkButton>
        <asp:Label ID="lblFormatDate" runat="server"></asp:Label>
        <asp:RadioButton ID="rdoFormatDateLong" runat="server"></asp:RadioButton>
        <asp:RadioButton ID="rdoFormatDateShort" runat="server"></asp:RadioButton>
        <asp:Label ID="lblFormatAddr" runat="server"></asp:Label>
        <asp:TextBox ID="txtFormatAddr" runat="server"></asp:TextBox>
        <asp:Panel ID="panFormatFields" runat="server"></asp:Panel>
        <asp:GridView ID="gdvFormatFields" runat="server">
          <Columns>
            <asp:TemplateField>
              <ItemTemplate>
                <asp:DropDownList ID="ddlEmailNotification" runat="server" OnSelectedIndexChanged="ddlEmailNotification_SelectedIndexChanged"></asp:DropDownList>
                <asp:LinkButton ID="btnCancel" runat="server" OnClick="btnCancel_Click"></asp:LinkButton>
                <asp:LinkButton ID="btnSave" runat="server" OnClick="btnSave_Click"></asp:LinkButton>
              </ItemTemplate>
            </asp:TemplateField>
          </Columns>
        </asp:GridView>
      </asp:View>
      <asp:View ID="vueCalendarHotlist" runat="server">
        <asp:Label ID="Label2" runat="server"></asp:Label>
        <vw:ImageLinkButton ID="btnCHSave" runat="server"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnCHCancel" runat="server"></vw:ImageLinkButton>
        <asp:Label ID="lblCHDefSettings" runat="server"></asp:Label>
        <asp:Label ID="lblCHOptions" runat="server"></asp:Label>
        <asp:Label ID="lblCHAlarmLead" runat="server"></asp:Label>
        <asp:TextBox ID="txtCHAlarmLead" runat="server"></asp:TextBox>
        <asp:DropDownList ID="ddlCHAleamLeadUnit" runat="server"></asp:DropDownList>
        <asp:Label ID="lblCHDefInterval" runat="server"></asp:Label>
        <asp:DropDownList ID="ddlCHDefInterval" runat="server"></asp:DropDownList>
        <asp:Label ID="lblCHDefIntervalUnit" runat="server"></asp:Label>
        <asp:CheckBox ID="chkCHSetAlarm" runat="server"></asp:CheckBox>
        <asp:Label ID="lblCHDefView" runat="server"></asp:Label>
        <asp:DropDownList ID="ddlCHDefView" runat="server"></asp:DropDownList>
        <asp:Label ID="lblCHFirstDay" runat="server"></asp:Label>
        <asp:DropDownList ID="ddlCHFirstDay" runat="server"></asp:DropDownList>
        <asp:Label ID="lblCHWorkingFrom" runat="server"></asp:Label>
        <asp:DropDownList ID="ddlCHWorkingFrom" runat="server"></asp:DropDownList>
        <asp:Label ID="lblCHWorkingTo" runat="server"></asp:Label>
        <asp:DropDownList ID="ddlCHWorkingTo" runat="server" OnSelectedIndexChanged="ddlCHWorkingTo_SelectedIndexChanged"></asp:DropDownList>
        <asp:HiddenField ID="hdfLastWorkingToIdx" runat="server"></asp:HiddenField>
        <asp:CheckBox ID="chkCHNoConflictChecking" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkCHNoAlarms" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkCHEditUserApp" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkCHNoDispHolidays" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkCHCarryOn" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkCHCarryApp" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkCHCompleteTask" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkCHCompleteApp" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkCHShowNonWorkDays" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkCHSuppressFollowUp" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkCHIncAbEntries" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="ckCHShowWkNumbers" runat="server"></asp:CheckBox>
        <asp:Label ID="lblCH1stWkOfYr" runat="server"></asp:Label>
        <asp:DropDownList ID="ddlCH1stWkOfYr" runat="server"></asp:DropDownList>
        <asp:Label ID="lblCHEmailAppNoti" runat="server"></asp:Label>
        <asp:DropDownList ID="ddlCHEmailNotification" runat="server"></asp:DropDownList>
        <asp:CheckBox ID="chkAddiCalAttachment" runat="server"></asp:CheckBox>
        <asp:Label ID="lblCHAccessCalendar" runat="server"></asp:Label>
        <asp:Label ID="lblCHFullCal" runat="server"></asp:Label>
        <asp:DropDownList ID="ddlCHFullCal" runat="server"></asp:DropDownList>
        <asp:Label ID="lblCHReadCal" runat="server"></asp:Label>
        <asp:DropDownList ID="ddlCHReadCal" runat="server"></asp:DropDownList>
        <asp:Label ID="lblCHAccessHotlist" runat="server"></asp:Label>
        <asp:Label ID="lblCHFullHot" runat="server"></asp:Label>
        <asp:DropDownList ID="ddlCHFullHot" runat="server"></asp:DropDownList>
        <asp:Label ID="lblCHReadHot" runat="server"></asp:Label>
        <asp:DropDownList ID="ddlCHReadHot" runat="server"></asp:DropDownList>
        <asp:Label ID="lblCHWorkdays" runat="server"></asp:Label>
        <asp:CheckBox ID="chkCHSunday" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkCHMonday" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkCHTuesday" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkCHWednesday" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkCHThursday" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkCHFriday" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkCHSaturday" runat="server"></asp:CheckBox>
      </asp:View>
      <asp:View ID="vueTransfer" runat="server">
        <asp:Label ID="Label3" runat="server"></asp:Label>
        <vw:ImageLinkButton ID="btnTransSave" runat="server"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnTransCancel" runat="server"></vw:ImageLinkButton>
      </asp:View>
      <asp:View ID="vueOverview" runat="server">
        <asp:Label ID="Label4" runat="server"></asp:Label>
        <vw:ImageLinkButton ID="btnOverSave" runat="server"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnOverCancel" runat="server"></vw:ImageLinkButton>
        <asp:Label ID="lblStarup" runat="server"></asp:Label>
        <asp:Label ID="lblGoToModule" runat="server"></asp:Label>
        <asp:DropDownList ID="ddlGoToMWD" runat="server"></asp:DropDownList>
        <asp:Label ID="lblOptions" runat="server"></asp:Label>
        <asp:CheckBox ID="chkShowDashboards" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkShowTasksAndAppts" runat="server"></asp:CheckBox>
        <asp:CheckBox ID="chkShowAnnouncements" runat="server"></asp:CheckBox>
      </asp:View>
      <asp:View ID="vueNotification" runat="server">
        <asp:Label ID="Label5" runat="server"></asp:Label>
        <vw:ImageLinkButton ID="btnNotificationSave" runat="server"></vw:ImageLinkButton>
        <vw:ImageLinkButton ID="btnNotificationCancel" runat="server"></vw:ImageLinkButton>
        <asp:Label ID="lblNotiRulesFor" runat="server"></asp:Label>
        <asp:DropDownList ID="ddlNotiRulesFor" runat="server" OnSelectedIndexChanged="ddlNotiRulesFor_SelectedIndexChanged"></asp:DropDownList>
        <asp:Label ID="lblNotiSectTitle" runat="server"></asp:Label>
        <asp:MultiView ID="mtvNotification" runat="server">
          <asp:View ID="vueNotificationOpp" runat="server">
            <asp:Label ID="lblOppNotiSectText" runat="server"></asp:Label>
            <asp:CheckBox ID="ckOppNotiRecvNote" runat="server"></asp:CheckBox>
            <asp:CheckBox ID="ckOppNotiRecvFields" runat="server"></asp:CheckBox>
            <asp:RadioButton ID="rdOppNotiFieldsAll" runat="server"></asp:RadioButton>
            <asp:RadioButton ID="rdOppNotiFieldsSelected" runat="server"></asp:RadioButton>
            <asp:TextBox ID="txtOppNotiFieldsSelected" runat="server"></asp:TextBox>
            <div id="divOppFieldsTree" runat="server"></div>
            <rz:PBCBTreeView ID="tvwOppFields" runat="server"></rz:PBCBTreeView>
          </asp:View>
          <asp:View ID="vueNotificationCS" runat="server">
            <asp:Label ID="lblCsNotiSectText" runat="server"></asp:Label>
            <asp:CheckBox ID="ckCsNotiRecvNote" runat="server"></asp:CheckBox>
            <asp:CheckBox ID="ckCsNotiRecvFields" runat="server"></asp:CheckBox>
            <asp:RadioButton ID="rdCsNotiFieldsAll" runat="server"></asp:RadioButton>
            <asp:RadioButton ID="rdCsNotiFieldsSelected" runat="server"></asp:RadioButton>
            <asp:TextBox ID="txtCsNotiFieldsSelected" runat="server"></asp:TextBox>
            <div id="divCsFieldsTree" runat="server"></div>
            <asp:TreeView ID="tvwCSFields" runat="server"></asp:TreeView>
          </asp:View>
          <asp:View ID="EmailView" runat="server">
            <asp:Table ID="Table1" runat="server"></asp:Table>
            <asp:Label ID="lblOptionsHeader" runat="server"></asp:Label>
            <asp:CheckBoxList ID="cblOptions" runat="server"></asp:CheckBoxList>
            <asp:DropDownList ID="cbAutoSaveTime" runat="server"></asp:DropDownList>
            <asp:Label ID="lblMinutesIndicator" runat="server"></asp:Label>
            <asp:Panel ID="panEmailSettings" runat="server"></asp:Panel>
            <asp:Table ID="EmailFolderSetting" runat="server"></asp:Table>
            <asp:Label ID="lblEmailFolderHeader" runat="server"></asp:Label>
            <asp:Label ID="lblWidth" runat="server"></asp:Label>
            <asp:TextBox ID="txtWidth" runat="server"></asp:TextBox>
            <asp:Label ID="lblUnit" runat="server"></asp:Label>
            <asp:Table ID="IMAPTable" runat="server"></asp:Table>
            <asp:Label ID="IMAPHeader" runat="server"></asp:Label>
            <asp:Label ID="IMAPUserIDLabel" runat="server"></asp:Label>
            <asp:TextBox ID="IMAPUserID" runat="server"></asp:TextBox>
            <asp:Label ID="IMAPPasswordLabel" runat="server"></asp:Label>
            <asp:TextBox ID="IMAPPassword" runat="server"></asp:TextBox>
            <asp:Button ID="btnChangeIMAPPassword" runat="server"></asp:Button>
            <asp:Table ID="SMTPTable" runat="server"></asp:Table>
            <asp:Label ID="SMTPHeader" runat="server"></asp:Label>
            <asp:Label ID="SMTPUserIDLabel" runat="server"></asp:Label>
            <asp:TextBox ID="SMTPUserID" runat="server"></asp:TextBox>
            <asp:Label ID="SMTPPasswordLabel" runat="server"></asp:Label>
            <asp:TextBox ID="SMTPPassword" runat="server"></asp:TextBox>
            <asp:Button ID="btnChangeSMTPPassword" runat="server"></asp:Button>
            <asp:Button ID="btnFonts" runat="server"></asp:Button>
            <asp:Button ID="btnAutoSignature" runat="server"></asp:Button>
            <asp:Label ID="lblErrMsg" runat="server"></asp:Label>
          </asp:View>
        </asp:MultiView>
      </asp:View>
    </asp:MultiView>
</asp:Content>
