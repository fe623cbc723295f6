<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Content_Preferences" MasterPageFile="~/LeftPanelMenu.master" %>
<%@ Register Src="~/Controls/PageTabs.ascx" TagPrefix="uc" TagName="Controls_PageTabs" %>
<%@ Register Src="~/Content/Controls/Pref_AbDupCheck.ascx" TagPrefix="uc" TagName="Pref_AbDupCheck" %>
<%@ Register Src="~/Content/Controls/Pref_AbLastContact.ascx" TagPrefix="uc" TagName="Pref_AbLastContact" %>
<%@ Register Src="~/Content/Controls/Pref_CampMonitoringSettings.ascx" TagPrefix="uc" TagName="Pref_CampMonitoringSettings" %>
<%@ Register Src="~/Content/Controls/Pref_CsEmailTemplates.ascx" TagPrefix="uc" TagName="Pref_CsEmailTemplates" %>
<%@ Register Src="~/Content/Controls/Pref_CsNotification.ascx" TagPrefix="uc" TagName="Pref_CsNotification" %>
<%@ Register Src="~/Content/Controls/Pref_SysOptSsrsSettings.ascx" TagPrefix="uc" TagName="Pref_SysOptSsrsSettings" %>
<%@ Register Src="~/Content/Controls/Pref_SysOptions.ascx" TagPrefix="uc" TagName="Pref_SysOptions" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:Content ID="PageContent" ContentPlaceHolderID="MaxAdminPageContent" runat="server">
    <asp:ScriptManager ID="ScrManager" runat="server" EnablePageMethods="true"></asp:ScriptManager>
    <asp:HiddenField ID="CurrentKeyFieldList" runat="server"></asp:HiddenField>
    <asp:PlaceHolder ID="ScriptPlaceHolder" runat="server"></asp:PlaceHolder>
    <input type="hidden" id="CurrentSelectedTreeNodeValuePath" runat="server" />
    <input type="hidden" id="HidEntityType" runat="server" />
    <input type="hidden" id="HiddenHosteSmtp" runat="server" />
    <input type="hidden" id="HiddenInvalidEmail" runat="server" />
    <asp:UpdatePanel ID="TitlePanel" runat="server">
      <ContentTemplate>
      </ContentTemplate>
    </asp:UpdatePanel>
    <asp:Image ID="SectionImage" runat="server"></asp:Image>
    <asp:Label ID="SectionTitle" runat="server"></asp:Label>
    <asp:Label ID="SectionSubTitle" runat="server"></asp:Label>
    <asp:MultiView ID="PreferencesMultiView" runat="server">
      <asp:View ID="HomePage" runat="server">
        <asp:Table ID="HomePageTable" runat="server"></asp:Table>
      </asp:View>
      <asp:View ID="AddressBookView" runat="server">
        <uc:Controls_PageTabs ID="pgtAddrPrefs" runat="server" OnTabClickedHandler="pgtAddrPrefs_TabClicked"></uc:Controls_PageTabs>
        <asp:MultiView ID="mtvAddrBookPrefs" runat="server">
          <asp:View ID="vueAddrBookCategories" runat="server">
            <asp:UpdatePanel ID="MainAddressBookForm" runat="server">
              <ContentTemplate>
              </ContentTemplate>
            </asp:UpdatePanel>
            <asp:Panel ID="MainAddressBookPanel" runat="server"></asp:Panel>
            <span id="lblCategory" runat="server"></span>
            <asp:MultiView ID="DeleteABCategoryMultiView" runat="server">
              <asp:View ID="DeleteAbCategoryView" runat="server">
                <vw:ImageLinkButton ID="DeleteAbCategoryButton" runat="server" OnClick="DeleteAbCategoryButton_OnClick"></vw:ImageLinkButton>
                <asp:Label ID="DeleteAbNoItemSelected" runat="server"></asp:Label>
              </asp:View>
              <asp:View ID="DeleteAbCategoryConfirmView" runat="server">
                <asp:Label ID="DeleteAbCategoryConfirmLabel" runat="server"></asp:Label>
                <vw:ImageLinkButton ID="DeleteAbCategoryYesButton" runat="server" OnClick="DeleteAbCategoryYesButton_OnClick"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="DeleteAbCategoryNoButton" runat="server" OnClick="DeleteAbCategoryNoButton_OnClick"></vw:ImageLinkButton>
                <asp:TreeView ID="ABCategoriesTreeView" runat="server" OnSelectedNodeChanged="ABCategoriesTreeView_SelectedNodeChanged"></asp:TreeView>
                <asp:MultiView ID="DeleteABCategoryMultiView2" runat="server">
                  <asp:View ID="DeleteAbCategoryView2" runat="server">
                    <vw:ImageLinkButton ID="DeleteAbCategoryButton2" runat="server" OnClick="DeleteAbCategoryButton2_OnClick"></vw:ImageLinkButton>
                    <asp:Label ID="DeleteAbNoItemSelected2" runat="server"></asp:Label>
                  </asp:View>
                  <asp:View ID="DeleteAbCategoryConfirmView2" runat="server">
                    <asp:Label ID="DeleteAbCategoryConfirmLabel2" runat="server"></asp:Label>
                    <vw:ImageLinkButton ID="DeleteAbCategoryYesButton2" runat="server"></vw:ImageLinkButton>
                    <vw:ImageLinkButton ID="DeleteAbCategoryNoButton2" runat="server"></vw:ImageLinkButton>
                    <asp:UpdatePanel ID="ABCategoryForm" runat="server">
                      <ContentTemplate>
                      </ContentTemplate>
                    </asp:UpdatePanel>
                    <asp:Panel ID="ABCategoryPanel" runat="server"></asp:Panel>
                    <asp:Label ID="ABCategoryFormLabel" runat="server"></asp:Label>
                    <asp:Label ID="AbCatDupeWarningLabel" runat="server"></asp:Label>
                    <vw:ImageLinkButton ID="ABCategorySubmitButton" runat="server" OnClick="ABCategorySubmitButton_Click"></vw:ImageLinkButton>
                    <vw:ImageLinkButton ID="ABCategoryCancelButton" runat="server" OnClick="ABCategoryCancelButton_Click"></vw:ImageLinkButton>
                    <asp:Table ID="Table4" runat="server">
                      <asp:TableRow ID="TableRow8" runat="server">
                        <asp:TableCell ID="TableCell27" runat="server">
                          <asp:Label ID="Label3" runat="server"></asp:Label>
                        </asp:TableCell>
                        <asp:TableCell ID="TableCell28" runat="server">
                          <asp:TextBox ID="ABCategoryValue" runat="server"></asp:TextBox>
                          <asp:RequiredFieldValidator ID="AbCategoryRequired" runat="server"></asp:RequiredFieldValidator>
                        </asp:TableCell>
                      </asp:TableRow>
                      <asp:TableRow ID="TableRow9" runat="server">
                        <asp:TableCell ID="TableCell29" runat="server">
                          <asp:Label ID="Label4" runat="server"></asp:Label>
                        </asp:TableCell>
                        <asp:TableCell ID="TableCell30" runat="server">
                          <asp:DropDownList ID="ABCategoryCreator" runat="server"></asp:DropDownList>
                        </asp:TableCell>
                      </asp:TableRow>
                      <asp:TableRow ID="TableRow10" runat="server">
                        <asp:TableCell ID="TableCell31" runat="server">
                          <asp:Label ID="Label5" runat="server"></asp:Label>
                        </asp:TableCell>
                        <asp:TableCell ID="TableCell32" runat="server">
                          <asp:DropDownList ID="ABCategoryRequestedBy" runat="server"></asp:DropDownList>
                          <asp:CheckBox ID="ABCategoryHidden" runat="server"></asp:CheckBox>
                          <asp:ValidationSummary ID="AbFormValidator" runat="server"></asp:ValidationSummary>
                        </asp:TableCell>
                      </asp:TableRow>
                    </asp:Table>
                  </asp:View>
                </asp:MultiView>
              </asp:View>
            </asp:MultiView>
          </asp:View>
          <asp:View ID="vueAddrBookDupCheck" runat="server">
            <asp:UpdatePanel ID="UpdatePanel4" runat="server">
              <ContentTemplate>
              </ContentTemplate>
            </asp:UpdatePanel>
            <span id="lblAbDupCheck" runat="server"></span>
            <div id="divAbViewMode" runat="server"></div>
            <vw:ImageLinkButton ID="btnAbDupChkModify" runat="server" OnClick="btnAbDupChkModify_Click"></vw:ImageLinkButton>
            <div id="divAbEditMode" runat="server"></div>
            <vw:ImageLinkButton ID="btnAbDupChkSave" runat="server" OnClick="btnAbDupChkSave_Click"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnAbDupChkCancel" runat="server" OnClick="btnAbDupChkCancel_Click"></vw:ImageLinkButton>
            <uc:Pref_AbDupCheck ID="ctlAbDupCheck" runat="server"></uc:Pref_AbDupCheck>
          </asp:View>
          <asp:View ID="vueAddrBookLastContact" runat="server">
            <asp:UpdatePanel ID="UpdatePanel8" runat="server">
              <ContentTemplate>
              </ContentTemplate>
            </asp:UpdatePanel>
            <span id="lblAbLastContact" runat="server"></span>
            <div id="divAbLastContactViewMode" runat="server"></div>
            <vw:ImageLinkButton ID="btnAbLastContactModify" runat="server" OnClick="btnAbLastContactModify_Click"></vw:ImageLinkButton>
            <div id="divAbLastContactEditMode" runat="server"></div>
            <vw:ImageLinkButton ID="btnAbLastContactSave" runat="server" OnClick="btnAbLastContactSave_Click"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnAbLastContactCancel" runat="server" OnClick="btnAbLastContactCancel_Click"></vw:ImageLinkButton>
            <uc:Pref_AbLastContact ID="ctlAbLastContact" runat="server"></uc:Pref_AbLastContact>
          </asp:View>
        </asp:MultiView>
      </asp:View>
      <asp:View ID="CustomerServiceView" runat="server">
        <asp:UpdatePanel ID="CSMultiViewPanel" runat="server">
          <ContentTemplate>
          </ContentTemplate>
        </asp:UpdatePanel>
        <asp:Menu ID="CSSelectMenu" runat="server" OnMenuItemClick="CSSelectMenu_MenuItemClick"></asp:Menu>
        <asp:MultiView ID="CSMultiView" runat="server">
          <asp:View ID="FieldsView" runat="server">
            <asp:UpdatePanel ID="UpdatePanel1" runat="server">
              <ContentTemplate>
              </ContentTemplate>
            </asp:UpdatePanel>
            <asp:Panel ID="MainCSFieldsPanel" runat="server"></asp:Panel>
            <asp:Label ID="Label16" runat="server"></asp:Label>
            <asp:MultiView ID="DeleteCSFieldMultiView" runat="server">
              <asp:View ID="DeleteCSFieldView" runat="server">
                <vw:ImageLinkButton ID="DeleteCSFieldButton" runat="server" OnClick="DeleteCSFieldButton_OnClick"></vw:ImageLinkButton>
                <asp:Label ID="DeleteCSNoItemSelected" runat="server"></asp:Label>
              </asp:View>
              <asp:View ID="DeleteCSFieldConfirmView" runat="server">
                <asp:Label ID="Label10" runat="server"></asp:Label>
                <vw:ImageLinkButton ID="DeleteCSFieldYesButton" runat="server" OnClick="DeleteCSFieldYesButton_OnClick"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="DeleteCSFieldNoButton" runat="server" OnClick="DeleteCSFieldNoButton_OnClick"></vw:ImageLinkButton>
                <asp:TreeView ID="CSFieldsTreeView" runat="server" OnSelectedNodeChanged="CSFieldsTreeView_SelectedNodeChanged"></asp:TreeView>
                <asp:MultiView ID="DeleteCSFieldMultiView2" runat="server">
                  <asp:View ID="DeleteCSFieldView2" runat="server">
                    <vw:ImageLinkButton ID="DeleteCSFieldButton2" runat="server" OnClick="DeleteCSFieldButton2_OnClick"></vw:ImageLinkButton>
                    <asp:Label ID="DeleteCSNoItemSelected2" runat="server"></asp:Label>
                  </asp:View>
                  <asp:View ID="DeleteCSFieldConfirmView2" runat="server">
                    <asp:Label ID="Label102" runat="server"></asp:Label>
                    <vw:ImageLinkButton ID="DeleteCSFieldYesButton2" runat="server"></vw:ImageLinkButton>
                    <vw:ImageLinkButton ID="DeleteCSFieldNoButton2" runat="server"></vw:ImageLinkButton>
                    <asp:UpdatePanel ID="UpdatePanel2" runat="server">
                      <ContentTemplate>
                      </ContentTemplate>
                    </asp:UpdatePanel>
                    <asp:Panel ID="CSFieldFormPanel" runat="server"></asp:Panel>
                    <asp:Label ID="CSFieldFormLabel" runat="server"></asp:Label>
                    <asp:Label ID="CSDupeWarningLabel" runat="server"></asp:Label>
                    <vw:ImageLinkButton ID="SubmitCSFieldButton" runat="server" OnClick="SubmitCSFieldButton_Click"></vw:ImageLinkButton>
                    <vw:ImageLinkButton ID="CancelCSFieldButton" runat="server" OnClick="CancelCSFieldButton_Click"></vw:ImageLinkButton>
                    <asp:Table ID="Table8" runat="server">
                      <asp:TableRow ID="TableRow17" runat="server">
                        <asp:TableCell ID="TableCell55" runat="server">
                          <asp:Label ID="Label13" runat="server"></asp:Label>
                        </asp:TableCell>
                        <asp:TableCell ID="TableCell56" runat="server">
                          <asp:TextBox ID="CSFieldValue" runat="server"></asp:TextBox>
                          <asp:RequiredFieldValidator ID="CSFieldRequired" runat="server"></asp:RequiredFieldValidator>
                        </asp:TableCell>
                      </asp:TableRow>
                      <asp:TableRow ID="TableRowStatus" runat="server">
                        <asp:TableCell ID="TableCell61" runat="server"></asp:TableCell>
                        <asp:TableCell ID="z" runat="server">
                          <asp:CheckBoxList ID="CSFieldStatusAvailability" runat="server"></asp:CheckBoxList>
                        </asp:TableCell>
                      </asp:TableRow>
                      <asp:TableRow ID="TableRow18" runat="server">
                        <asp:TableCell ID="TableCell57" runat="server">
                          <asp:Label ID="Label14" runat="server"></asp:Label>
                        </asp:TableCell>
                        <asp:TableCell ID="TableCell58" runat="server">
                          <asp:DropDownList ID="CSFieldCreator" runat="server"></asp:DropDownList>
                        </asp:TableCell>
                      </asp:TableRow>
                      <asp:TableRow ID="TableRow19" runat="server">
                        <asp:TableCell ID="TableCell59" runat="server">
                          <asp:Label ID="Label15" runat="server"></asp:Label>
                        </asp:TableCell>
                        <asp:TableCell ID="TableCell60" runat="server">
                          <asp:DropDownList ID="CSFieldRequestedBy" runat="server"></asp:DropDownList>
                          <asp:ValidationSummary ID="CSFormValidator" runat="server"></asp:ValidationSummary>
                        </asp:TableCell>
                      </asp:TableRow>
                    </asp:Table>
                  </asp:View>
                </asp:MultiView>
              </asp:View>
            </asp:MultiView>
          </asp:View>
          <asp:View ID="OptionsView" runat="server">
            <asp:UpdatePanel ID="CSOptionsUpdatePanel" runat="server">
              <ContentTemplate>
              </ContentTemplate>
            </asp:UpdatePanel>
            <asp:Label ID="lblViewOptions" runat="server"></asp:Label>
            <vw:ImageLinkButton ID="EditCSOptionsButton" runat="server" OnClick="EditCSOptionsButton_Click"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="SubmitCSOptionsButton" runat="server" OnClick="SubmitCSOptionsButton_Click"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="CancelCSOptionsButton" runat="server" OnClick="CancelCSOptionsButton_Click"></vw:ImageLinkButton>
            <asp:Table ID="CSOptionsTable" runat="server">
              <asp:TableRow ID="TableRow13" runat="server">
                <asp:TableCell ID="TableCell48" runat="server">
                  <asp:Label ID="CaseStatusLabel" runat="server"></asp:Label>
                </asp:TableCell>
                <asp:TableCell ID="TableCell49" runat="server">
                  <asp:DropDownList ID="CaseStatusDropDownList" runat="server"></asp:DropDownList>
                </asp:TableCell>
              </asp:TableRow>
              <asp:TableRow ID="TableRow14" runat="server">
                <asp:TableCell ID="TableCell50" runat="server"></asp:TableCell>
              </asp:TableRow>
              <asp:TableRow ID="TableRow15" runat="server">
                <asp:TableCell ID="TableCell51" runat="server">
                  <asp:Label ID="Label11" runat="server"></asp:Label>
                </asp:TableCell>
              </asp:TableRow>
              <asp:TableRow ID="TableRow21" runat="server">
                <asp:TableCell ID="TableCell34" runat="server">
                  <asp:CheckBoxList ID="CaseActionsOptionsList" runat="server"></asp:CheckBoxList>
                </asp:TableCell>
              </asp:TableRow>
              <asp:TableRow ID="TableRow22" runat="server">
                <asp:TableCell ID="TableCell35" runat="server">
                  <asp:ValidationSummary ID="CaseOptionsValidationSummary" runat="server"></asp:ValidationSummary>
                </asp:TableCell>
              </asp:TableRow>
            </asp:Table>
            <asp:Label ID="Label11_1" runat="server"></asp:Label>
            <asp:Label ID="CaseResponseTimeLabel" runat="server"></asp:Label>
            <asp:TextBox ID="CaseResponseTimeText" runat="server"></asp:TextBox>
            <asp:DropDownList ID="CaseResponseTimeDropDownList" runat="server"></asp:DropDownList>
            <asp:RangeValidator ID="CaseResponseTimeComparer" runat="server"></asp:RangeValidator>
            <asp:RequiredFieldValidator ID="CaseResponseTimeRequired" runat="server"></asp:RequiredFieldValidator>
          </asp:View>
          <asp:View ID="MonitoringView" runat="server">
            <asp:UpdatePanel ID="MonitoringMain" runat="server">
              <ContentTemplate>
              </ContentTemplate>
            </asp:UpdatePanel>
            <asp:Panel ID="MonitoringPanel" runat="server"></asp:Panel>
            <asp:Label ID="lblSelUserForCaseMonitor" runat="server"></asp:Label>
            <asp:MultiView ID="MonitoringActionsMultiView" runat="server">
              <asp:View ID="MonitoringActionsViewModeView" runat="server">
                <vw:ImageLinkButton ID="SwitchToEditModeButton" runat="server" OnClick="SwitchToEditModeButton_Click"></vw:ImageLinkButton>
              </asp:View>
              <asp:View ID="MonitoringActionsEditModeView" runat="server">
                <vw:ImageLinkButton ID="MonitoringSaveButton" runat="server" OnClick="MonitoringSaveButton_Click"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="MonitoringCancelButton" runat="server" OnClick="MonitoringCancelButton_Click"></vw:ImageLinkButton>
              </asp:View>
              <asp:View ID="MonitoringActionsCandidateModeView" runat="server">
                <asp:Label ID="CandidateConfirmMessageLabel" runat="server"></asp:Label>
                <vw:ImageLinkButton ID="MonitoringCandidateYesButton" runat="server" OnClick="MonitoringCandidateYesButton_Click"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="MonitoringCandidateNoButton" runat="server" OnClick="MonitoringCandidateNoButton_Click"></vw:ImageLinkButton>
                <asp:Table runat="server">
                  <asp:TableRow runat="server">
                    <asp:TableCell ID="MonitoringTreeViewCell" runat="server">
                      <asp:Label ID="Label1" runat="server"></asp:Label>
                      <vw:ImageLinkButton ID="SelectAllMonitButton" runat="server" OnClick="SelectAllMonitButton_Click"></vw:ImageLinkButton>
                      <vw:ImageLinkButton ID="DeselectAllMonitButton" runat="server" OnClick="DeselectAllMonitButton_Click"></vw:ImageLinkButton>
                      <rz:PBCBTreeView ID="MonitoringTreeView" runat="server" OnCheckboxClick="MonitoringTreeView_CheckboxClick"></rz:PBCBTreeView>
                    </asp:TableCell>
                    <asp:TableCell ID="MonitoringListBoxCell" runat="server">
                      <asp:Label ID="lblSelUser" runat="server"></asp:Label>
                      <asp:ListBox ID="MonitoringListBox" runat="server"></asp:ListBox>
                      <asp:MultiView ID="MonitoringActionsMultiView2" runat="server">
                        <asp:View ID="MonitoringActionsViewModeView2" runat="server">
                          <vw:ImageLinkButton ID="SwitchToEditModeButton2" runat="server"></vw:ImageLinkButton>
                        </asp:View>
                        <asp:View ID="MonitoringActionsEditModeView2" runat="server">
                          <vw:ImageLinkButton ID="MonitoringSaveButton2" runat="server"></vw:ImageLinkButton>
                          <vw:ImageLinkButton ID="MonitoringCancelButton2" runat="server"></vw:ImageLinkButton>
                        </asp:View>
                        <asp:View ID="MonitoringActionsCandidateModeView2" runat="server"></asp:View>
                      </asp:MultiView>
                    </asp:TableCell>
                  </asp:TableRow>
                </asp:Table>
              </asp:View>
            </asp:MultiView>
          </asp:View>
          <asp:View ID="vueCsNotification" runat="server">
            <asp:UpdatePanel ID="UpdatePanel5" runat="server">
              <ContentTemplate>
              </ContentTemplate>
            </asp:UpdatePanel>
            <asp:Label ID="lblCsNotiHeaderText" runat="server"></asp:Label>
            <div id="spaCsNotiActView" runat="server"></div>
            <vw:ImageLinkButton ID="imbCsNotiModify" runat="server" OnClick="imbCsNotiModify_Click"></vw:ImageLinkButton>
            <div id="spaCsNotiActEdit" runat="server"></div>
            <vw:ImageLinkButton ID="imbCsNotiListSave" runat="server" OnClick="imbCsNotiListSave_Click"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="imbCsNotiListCancel" runat="server" OnClick="imbCsNotiListCancel_Click"></vw:ImageLinkButton>
            <div id="spaCsNotiActAddTemp" runat="server"></div>
            <vw:ImageLinkButton ID="imbCsNotiAddTempSave" runat="server" OnClick="imbCsNotiAddTempSave_Click"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="imbCsNotiAddTempCancel" runat="server" OnClick="imbCsNotiAddTempCancel_Click"></vw:ImageLinkButton>
            <asp:MultiView ID="mtvCsNotification" runat="server">
              <asp:View ID="vueCsNotiList" runat="server">
                <uc:Pref_CsNotification ID="ucCsNotification" runat="server" OnCommand="ucCsNotification_Command"></uc:Pref_CsNotification>
              </asp:View>
              <asp:View ID="vueCsNotiAddTemp" runat="server">
                <asp:HiddenField ID="hdfCsEmailTemplateActionId" runat="server"></asp:HiddenField>
                <asp:HiddenField ID="hdfCsEmailTemplateForUser" runat="server"></asp:HiddenField>
                <uc:Pref_CsEmailTemplates ID="ucCsEmailTemplates" runat="server"></uc:Pref_CsEmailTemplates>
              </asp:View>
            </asp:MultiView>
          </asp:View>
        </asp:MultiView>
      </asp:View>
      <asp:View ID="OpportunityView" runat="server">
        <asp:UpdatePanel ID="MainOpportunityForm" runat="server">
          <ContentTemplate>
          </ContentTemplate>
        </asp:UpdatePanel>
        <asp:Menu ID="OppSelectMenu" runat="server" OnMenuItemClick="OppSelectMenu_MenuItemClick"></asp:Menu>
        <asp:MultiView ID="OppMultiView" runat="server">
          <asp:View ID="OppFieldsView" runat="server">
            <asp:UpdatePanel ID="UpdatePanel3" runat="server">
              <ContentTemplate>
              </ContentTemplate>
            </asp:UpdatePanel>
            <asp:Panel ID="MainOpportunityPanel" runat="server"></asp:Panel>
            <asp:Label ID="lblFldWithCustomizableVal" runat="server"></asp:Label>
            <asp:MultiView ID="DeleteOppCategoryMultiView" runat="server">
              <asp:View ID="DeleteOppCategoryView" runat="server">
                <vw:ImageLinkButton ID="DeleteOppCategoryButton" runat="server"></vw:ImageLinkButton>
                <asp:Label ID="DeleteOppNoItemSelected" runat="server"></asp:Label>
              </asp:View>
              <asp:View ID="DeleteOppCategoryConfirmView" runat="server">
                <asp:Label ID="DeleteOppCategoryWarningLabel" runat="server"></asp:Label>
                <asp:Label ID="DeleteOppCategorySystemStageWarningLabel" runat="server"></asp:Label>
                <asp:Label ID="DeleteOppCategoryConfirmLabel" runat="server"></asp:Label>
                <vw:ImageLinkButton ID="DeleteOppCategoryYesButton" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="DeleteOppCategoryNoButton" runat="server"></vw:ImageLinkButton>
                <asp:Label ID="OppStagesWarningLabel" runat="server"></asp:Label>
                <asp:TreeView ID="OppCategoriesTreeView" runat="server"></asp:TreeView>
                <asp:MultiView ID="DeleteOppCategoryMultiView2" runat="server">
                  <asp:View ID="DeleteOppCategoryView2" runat="server">
                    <vw:ImageLinkButton ID="DeleteOppCategoryButton2" runat="server"></vw:ImageLinkButton>
                    <asp:Label ID="DeleteOppNoItemSelected2" runat="server"></asp:Label>
                  </asp:View>
                  <asp:View ID="DeleteOppCategoryConfirmView2" runat="server">
                    <asp:Label ID="DeleteOppCategoryWarningLabel2" runat="server"></asp:Label>
                    <asp:Label ID="DeleteOppCategorySystemStageWarningLabel2" runat="server"></asp:Label>
                    <asp:Label ID="DeleteOppCategoryConfirmLabel2" runat="server"></asp:Label>
                    <vw:ImageLinkButton ID="DeleteOppCategoryYesButton2" runat="server"></vw:ImageLinkButton>
                    <vw:ImageLinkButton ID="DeleteOppCategoryNoButton2" runat="server"></vw:ImageLinkButton>
                    <asp:UpdatePanel ID="OppCategoryForm" runat="server">
                      <ContentTemplate>
                      </ContentTemplate>
                    </asp:UpdatePanel>
                    <asp:Panel ID="OppCategoryPanel" runat="server"></asp:Panel>
                    <asp:Label ID="OppCategoryFormLabel" runat="server"></asp:Label>
                    <asp:Label ID="OppDupeWarningLabel" runat="server"></asp:Label>
                    <vw:ImageLinkButton ID="OppCategorySubmitButton" runat="server"></vw:ImageLinkButton>
                    <vw:ImageLinkButton ID="OppCategoryCancelButton" runat="server" OnClick="OppCategoryCancelButton_Click"></vw:ImageLinkButton>
                    <asp:Table ID="Table6" runat="server">
                      <asp:TableRow ID="TableRow12" runat="server">
                        <asp:TableCell ID="TableCell36" runat="server">
                          <asp:Label ID="OppCategoryValueLabel" runat="server"></asp:Label>
                        </asp:TableCell>
                        <asp:TableCell ID="TableCell37" runat="server">
                          <asp:TextBox ID="OppCategoryValue" runat="server"></asp:TextBox>
                          <asp:RequiredFieldValidator ID="OppCategoryRequired" runat="server"></asp:RequiredFieldValidator>
                        </asp:TableCell>
                      </asp:TableRow>
                      <asp:TableRow ID="TableRowCreator" runat="server">
                        <asp:TableCell ID="TableCell38" runat="server">
                          <asp:Label ID="Label2" runat="server"></asp:Label>
                        </asp:TableCell>
                        <asp:TableCell ID="TableCell39" runat="server">
                          <asp:DropDownList ID="OppCategoryCreator" runat="server"></asp:DropDownList>
                        </asp:TableCell>
                      </asp:TableRow>
                      <asp:TableRow ID="TableRowRequestedBy" runat="server">
                        <asp:TableCell ID="TableCell40" runat="server">
                          <asp:Label ID="Label6" runat="server"></asp:Label>
                        </asp:TableCell>
                        <asp:TableCell ID="TableCell41" runat="server">
                          <asp:DropDownList ID="OppCategoryRequestedBy" runat="server"></asp:DropDownList>
                        </asp:TableCell>
                      </asp:TableRow>
                      <asp:TableRow ID="TableRowStatuses" runat="server">
                        <asp:TableCell ID="TableCell42" runat="server">
                          <asp:Label ID="Label7" runat="server"></asp:Label>
                        </asp:TableCell>
                        <asp:TableCell ID="TableCell43" runat="server">
                          <asp:RadioButtonList ID="OppCategoryStatusList" runat="server"></asp:RadioButtonList>
                        </asp:TableCell>
                      </asp:TableRow>
                      <asp:TableRow ID="TableRowStageRanges" runat="server">
                        <asp:TableCell ID="TableCell44" runat="server">
                          <asp:Label ID="Label8" runat="server"></asp:Label>
                        </asp:TableCell>
                        <asp:TableCell ID="TableCell45" runat="server">
                          <asp:TextBox ID="StageProbabilityCloseText" runat="server"></asp:TextBox>
                          <asp:Label ID="StageProbabilityCloseExtention" runat="server"></asp:Label>
                          <asp:RangeValidator ID="OppCategoryFromValidator" runat="server"></asp:RangeValidator>
                          <asp:RequiredFieldValidator ID="OppCategoryFromRequired" runat="server"></asp:RequiredFieldValidator>
                        </asp:TableCell>
                      </asp:TableRow>
                      <asp:TableRow ID="TableRowStageRanges2" runat="server">
                        <asp:TableCell ID="TableCell46" runat="server">
                          <asp:Label ID="Label9" runat="server"></asp:Label>
                        </asp:TableCell>
                        <asp:TableCell ID="TableCell47" runat="server">
                          <asp:TextBox ID="StageTargetAgeText" runat="server"></asp:TextBox>
                          <asp:Label ID="StageTargetAgeExtention" runat="server"></asp:Label>
                          <asp:RangeValidator ID="OppCategoryToValidator" runat="server"></asp:RangeValidator>
                          <asp:RequiredFieldValidator ID="OppCategoryToRequired" runat="server"></asp:RequiredFieldValidator>
                          <asp:ValidationSummary ID="OppFormValidator" runat="server"></asp:ValidationSummary>
                        </asp:TableCell>
                      </asp:TableRow>
                    </asp:Table>
                  </asp:View>
                </asp:MultiView>
              </asp:View>
            </asp:MultiView>
          </asp:View>
          <asp:View ID="OppMonitoringView" runat="server">
            <asp:UpdatePanel ID="OppMonitoringMain" runat="server">
              <ContentTemplate>
              </ContentTemplate>
            </asp:UpdatePanel>
            <asp:Panel ID="OppMonitoringPanel" runat="server"></asp:Panel>
            <asp:Label ID="lblSelUserForOppMonitor" runat="server"></asp:Label>
            <asp:MultiView ID="OppMonitoringActionsMultiView" runat="server">
              <asp:View ID="OppMonitoringActionsViewModeView" runat="server">
                <vw:ImageLinkButton ID="OppSwitchToEditModeButton" runat="server" OnClick="OppSwitchToEditModeButton_Click"></vw:ImageLinkButton>
              </asp:View>
              <asp:View ID="OppMonitoringActionsEditModeView" runat="server">
                <vw:ImageLinkButton ID="OppMonitoringSaveButton" runat="server" OnClick="OppMonitoringSaveButton_Click"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="OppMonitoringCancelButton" runat="server" OnClick="OppMonitoringCancelButton_Click"></vw:ImageLinkButton>
              </asp:View>
              <asp:View ID="OppMonitoringActionsCandidateModeView" runat="server">
                <asp:Label ID="OppCandidateConfirmMessageLabel" runat="server"></asp:Label>
                <vw:ImageLinkButton ID="OppMonitoringCandidateYesButton" runat="server" OnClick="OppMonitoringCandidateYesButton_Click"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="OppMonitoringCandidateNoButton" runat="server" OnClick="OppMonitoringCandidateNoButton_Click"></vw:ImageLinkButton>
                <asp:Table ID="Table3" runat="server">
                  <asp:TableRow ID="TableRow4" runat="server">
                    <asp:TableCell ID="OppMonitoringTreeViewCell" runat="server">
                      <asp:Label ID="Label21" runat="server"></asp:Label>
                      <vw:ImageLinkButton ID="OppSelectAllMonitButton" runat="server" OnClick="OppSelectAllMonitButton_Click"></vw:ImageLinkButton>
                      <vw:ImageLinkButton ID="OppDeselectAllMonitButton" runat="server" OnClick="OppDeselectAllMonitButton_Click"></vw:ImageLinkButton>
                      <rz:PBCBTreeView ID="OppMonitoringTreeView" runat="server" OnCheckboxClick="OppMonitoringTreeView_CheckboxClick"></rz:PBCBTreeView>
                    </asp:TableCell>
                    <asp:TableCell ID="OppMonitoringListBoxCell" runat="server">
                      <asp:Label ID="lblOppSelUser" runat="server"></asp:Label>
                      <asp:ListBox ID="OppMonitoringListBox" runat="server"></asp:ListBox>
                      <asp:MultiView ID="OppMonitoringActionsMultiView2" runat="server">
                        <asp:View ID="OppMonitoringActionsViewModeView2" runat="server">
                          <vw:ImageLinkButton ID="OppSwitchToEditModeButton2" runat="server"></vw:ImageLinkButton>
                        </asp:View>
                        <asp:View ID="OppMonitoringActionsEditModeView2" runat="server">
                          <vw:ImageLinkButton ID="OppMonitoringSaveButton2" runat="server"></vw:ImageLinkButton>
                          <vw:ImageLinkButton ID="OppMonitoringCancelButton2" runat="server"></vw:ImageLinkButton>
                        </asp:View>
                        <asp:View ID="OppMonitoringActionsCandidateModeView2" runat="server"></asp:View>
                      </asp:MultiView>
                    </asp:TableCell>
                  </asp:TableRow>
                </asp:Table>
              </asp:View>
            </asp:MultiView>
          </asp:View>
        </asp:MultiView>
      </asp:View>
      <asp:View ID="CampaignView" runat="server">
        <asp:UpdatePanel ID="MainCampaignForm" runat="server">
          <ContentTemplate>
          </ContentTemplate>
        </asp:UpdatePanel>
        <asp:Menu ID="CampaignSelectMenu" runat="server" OnMenuItemClick="CampaignSelectMenu_MenuItemClick"></asp:Menu>
        <asp:MultiView ID="CampaignMultiView" runat="server">
          <asp:View ID="CampaignFieldsView" runat="server">
            <asp:Panel ID="MainCampaignPanel" runat="server"></asp:Panel>
            <asp:Label ID="lblCampFldWithCustomizableVal" runat="server"></asp:Label>
            <asp:MultiView ID="DeleteCampCategoryMultiView" runat="server">
              <asp:View ID="DeleteCampCategoryView" runat="server">
                <vw:ImageLinkButton ID="DeleteCampCategoryButton" runat="server" OnClick="DeleteCampCategoryButton_OnClick"></vw:ImageLinkButton>
                <asp:Label ID="DeleteCampNoItemSelected" runat="server"></asp:Label>
              </asp:View>
              <asp:View ID="DeleteCampCategoryConfirmView" runat="server">
                <asp:Label ID="DeleteCampCategoryWarningLabel" runat="server"></asp:Label>
                <asp:Label ID="DeleteCampCategoryConfirmLabel" runat="server"></asp:Label>
                <vw:ImageLinkButton ID="DeleteCampCategoryYesButton" runat="server" OnClick="DeleteCampCategoryYesButton_OnClick"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="DeleteCampCategoryNoButton" runat="server" OnClick="DeleteCampCategoryNoButton_OnClick"></vw:ImageLinkButton>
                <asp:TreeView ID="CampCategoriesTreeView" runat="server" OnSelectedNodeChanged="CampCategoriesTreeView_SelectedNodeChanged"></asp:TreeView>
                <asp:MultiView ID="DeleteCampCategoryMultiView2" runat="server">
                  <asp:View ID="DeleteCampCategoryView2" runat="server">
                    <vw:ImageLinkButton ID="DeleteCampCategoryButton2" runat="server" OnClick="DeleteCampCategoryButton2_OnClick"></vw:ImageLinkButton>
                    <asp:Label ID="DeleteCampNoItemSelected2" runat="server"></asp:Label>
                  </asp:View>
                  <asp:View ID="DeleteCampCategoryConfirmView2" runat="server">
                    <asp:Label ID="DeleteCampCategoryWarningLabel2" runat="server"></asp:Label>
                    <asp:Label ID="DeleteCampCategoryConfirmLabel2" runat="server"></asp:Label>
                    <vw:ImageLinkButton ID="DeleteCampCategoryYesButton2" runat="server"></vw:ImageLinkButton>
                    <vw:ImageLinkButton ID="DeleteCampCategoryNoButton2" runat="server"></vw:ImageLinkButton>
                    <asp:UpdatePanel ID="CampCategoryForm" runat="server">
                      <ContentTemplate>
                      </ContentTemplate>
                    </asp:UpdatePanel>
                    <asp:Panel ID="CampCategoryPanel" runat="server"></asp:Panel>
                    <asp:Label ID="CampCategoryFormLabel" runat="server"></asp:Label>
                    <asp:Label ID="CampDupeWarningLabel" runat="server"></asp:Label>
                    <vw:ImageLinkButton ID="CampCategorySubmitButton" runat="server" OnClick="CampCategorySubmitButton_Click"></vw:ImageLinkButton>
                    <vw:ImageLinkButton ID="CampCategoryCancelButton" runat="server" OnClick="CampCategoryCancelButton_Click"></vw:ImageLinkButton>
                    <asp:Table ID="Table2" runat="server">
                      <asp:TableRow ID="TableRow2" runat="server">
                        <asp:TableCell ID="TableCell1" runat="server">
                          <asp:Label ID="CampCategoryValueLabel" runat="server"></asp:Label>
                        </asp:TableCell>
                        <asp:TableCell ID="TableCell2" runat="server">
                          <asp:TextBox ID="CampCategoryValue" runat="server"></asp:TextBox>
                          <asp:RequiredFieldValidator ID="CampCategoryRequired" runat="server"></asp:RequiredFieldValidator>
                        </asp:TableCell>
                      </asp:TableRow>
                      <asp:TableRow ID="TableRow3" runat="server">
                        <asp:TableCell ID="TableCell3" runat="server">
                          <asp:Label ID="lblCampStatusTitle" runat="server"></asp:Label>
                        </asp:TableCell>
                        <asp:TableCell ID="TableRowCampStatuses" runat="server">
                          <asp:RadioButtonList ID="CampCategoryStatusList" runat="server"></asp:RadioButtonList>
                          <asp:ValidationSummary ID="CampFormValidator" runat="server"></asp:ValidationSummary>
                        </asp:TableCell>
                      </asp:TableRow>
                    </asp:Table>
                  </asp:View>
                </asp:MultiView>
              </asp:View>
            </asp:MultiView>
          </asp:View>
          <asp:View ID="CampaignMonitoringView" runat="server">
            <asp:UpdatePanel ID="UpdatePanel7" runat="server">
              <ContentTemplate>
              </ContentTemplate>
            </asp:UpdatePanel>
            <asp:Label ID="lblCampaignMonitoringSettings" runat="server"></asp:Label>
            <div id="divCampMonitoringViewMode" runat="server"></div>
            <vw:ImageLinkButton ID="btnCampMonitoringModify" runat="server" OnClick="btnCampMonitoringModify_Click"></vw:ImageLinkButton>
            <div id="divCampMonitoringEditMode" runat="server"></div>
            <vw:ImageLinkButton ID="btnCampMonitoringSave" runat="server" OnClick="btnCampMonitoringSave_Click"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnCampMonitoringCancel" runat="server" OnClick="btnCampMonitoringCancel_Click"></vw:ImageLinkButton>
            <uc:Pref_CampMonitoringSettings ID="Pref_CampMonitoringSettings" runat="server"></uc:Pref_CampMonitoringSettings>
          </asp:View>
        </asp:MultiView>
      </asp:View>
      <asp:View ID="KeyFieldsView" runat="server">
        <asp:UpdateProgress ID="KeyFieldFormLoadingProgress" runat="server">
          <ProgressTemplate></ProgressTemplate>
        </asp:UpdateProgress>
        <asp:UpdatePanel ID="MainKeyFieldsForm" runat="server">
          <ContentTemplate>
          </ContentTemplate>
        </asp:UpdatePanel>
        <asp:Menu ID="keyFieldsMenu" runat="server" OnMenuItemClick="keyFieldsMenu_MenuItemClick"></asp:Menu>
        <asp:Panel ID="MainKeyFieldsPanel" runat="server"></asp:Panel>
        <div id="keyFieldsWrapper" runat="server"></div>
        <span id="lblAvailKeyFldLst" runat="server"></span>
        <asp:MultiView ID="KFActionsMultiView" runat="server">
          <asp:View ID="DefaultKFActionsView" runat="server">
            <vw:ImageLinkButton ID="KeyFieldsAddButton" runat="server" OnClick="KeyFieldsAddButton_Click"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="KeyFieldsDeleteButton" runat="server"></vw:ImageLinkButton>
          </asp:View>
          <asp:View ID="ConfirmDeleteKFActionsView" runat="server">
            <asp:Label ID="DeleteKeyfields1" runat="server"></asp:Label>
            <vw:ImageLinkButton ID="KeyFieldsDeleteConfirmButton" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="KeyFieldsDeleteCancelButton" runat="server"></vw:ImageLinkButton>
            <div id="tableWrapperKeyFields" runat="server"></div>
            <asp:GridView ID="KeyFieldsGridView" runat="server" OnRowDataBound="KeyFieldsGridView_RowDataBound" OnRowEditing="KeyFieldsGridView_OnRowEditing" OnSorting="KeyFieldsGridView_Sorting">
              <Columns>
                <asp:TemplateField>
                  <ItemTemplate>
                    <asp:CheckBox ID="SelectKeyField" runat="server"></asp:CheckBox>
                    <asp:HiddenField ID="hdfOAuth2Key" runat="server"></asp:HiddenField>
                    <asp:CheckBox ID="chkSelect" runat="server"></asp:CheckBox>
                    <asp:Label ID="LoadingWaiting" runat="server"></asp:Label>
                    <asp:LinkButton ID="btnAuditingModify" runat="server" OnClick="btnAuditingModify_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnAuditingDeleteLog" runat="server" OnClick="btnAuditingDeleteLog_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnSysOpOAuthAdd" runat="server" OnClick="btnSysOpOAuthAdd_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnSysOpOAuthDelete" runat="server" OnClick="btnSysOpOAuthDelete_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnSysOpOAuth2Save" runat="server" OnClick="btnSysOpOAuth2Save_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnSysOpOAuth2Cancel" runat="server" OnClick="btnSysOpOAuth2Cancel_Click"></asp:LinkButton>
                    <asp:CheckBox ID="chkOAuth2" runat="server" OnCheckedChanged="chkOAuth2_CheckedChanged"></asp:CheckBox>
                    <asp:LinkButton ID="lnbOAuth2Name" runat="server" OnClick="lnbOAuth2Name_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnSysOpOAuth2ResetSecret" runat="server" OnClick="btnSysOpOAuth2ResetSecret_Click"></asp:LinkButton>
                  </ItemTemplate>
                </asp:TemplateField>
              </Columns>
            </asp:GridView>
            <asp:MultiView ID="KFActionsMultiView2" runat="server">
              <asp:View ID="DefaultKFActionsView2" runat="server">
                <vw:ImageLinkButton ID="KeyFieldsAddButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="KeyFieldsDeleteButton2" runat="server"></vw:ImageLinkButton>
              </asp:View>
              <asp:View ID="ConfirmDeleteKFActionsView2" runat="server">
                <asp:Label ID="DeleteKeyfields2" runat="server"></asp:Label>
                <vw:ImageLinkButton ID="KeyFieldsDeleteConfirmButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="KeyFieldsDeleteCancelButton2" runat="server"></vw:ImageLinkButton>
                <asp:Button ID="btnCloseKeyFields" runat="server"></asp:Button>
                <asp:UpdatePanel ID="KeyFieldsForm" runat="server">
                  <ContentTemplate>
                  </ContentTemplate>
                </asp:UpdatePanel>
                <asp:HiddenField ID="HiddenFieldForSaving" runat="server"></asp:HiddenField>
                <asp:HiddenField ID="HiddenFieldForLoading" runat="server"></asp:HiddenField>
                <asp:HiddenField ID="HiddenFieldClearLists" runat="server"></asp:HiddenField>
                <asp:Panel ID="KeyFieldsPanel" runat="server"></asp:Panel>
                <asp:Label ID="KeyFieldsDupeErrorMessage" runat="server"></asp:Label>
                <vw:ImageLinkButton ID="KeyFieldsSaveButton" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="KeyFieldsCancelButton" runat="server"></vw:ImageLinkButton>
                <div id="layoutMgmtPanel" runat="server"></div>
                <asp:Label ID="lblShowKeyFieldsFor" runat="server"></asp:Label>
                <asp:DropDownList ID="ddlKeyFieldsType" runat="server" OnSelectedIndexChanged="ddlKeyFieldsType_SelectedIndexChanged"></asp:DropDownList>
                <vw:ImageLinkButton ID="btnAddField" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="btnAddSpliter" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="btnAddGroupTitle" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="btnDeleteItem" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="btnMoveUp" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="btnMoveDown" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="btnMoveLeft" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="btnMoveRight" runat="server"></vw:ImageLinkButton>
                <asp:Table ID="KeyFieldsTable" runat="server">
                  <asp:TableRow runat="server">
                    <asp:TableCell ID="LabelCell" runat="server">
                      <asp:Label ID="ListNameLable" runat="server"></asp:Label>
                    </asp:TableCell>
                    <asp:TableCell ID="TableCell13" runat="server">
                      <asp:TextBox ID="ListNameText" runat="server"></asp:TextBox>
                      <asp:RequiredFieldValidator ID="ListNameTextValidator" runat="server"></asp:RequiredFieldValidator>
                      <asp:Label ID="DescriptionLabel" runat="server"></asp:Label>
                      <asp:TextBox ID="DescriptionText" runat="server"></asp:TextBox>
                      <asp:Label ID="OwnerLabel" runat="server"></asp:Label>
                      <asp:DropDownList ID="OwnerDropDownList" runat="server"></asp:DropDownList>
                      <asp:Label ID="ReadAccessLabel" runat="server"></asp:Label>
                      <asp:DropDownList ID="ReadAccessDropDownList" runat="server"></asp:DropDownList>
                      <asp:Label ID="RequestedByLabel" runat="server"></asp:Label>
                      <asp:DropDownList ID="RequestedByDownList" runat="server"></asp:DropDownList>
                      <asp:Label ID="CreatorLabel" runat="server"></asp:Label>
                      <asp:Label ID="CreatorInfo" runat="server"></asp:Label>
                      <asp:Table ID="layoutPanel" runat="server"></asp:Table>
                      <div id="layoutPanel1" runat="server"></div>
                      <div id="pnlLeftCol" runat="server"></div>
                      <div id="list_1" runat="server"></div>
                      <div id="pnlRightCol" runat="server"></div>
                      <div id="list_2" runat="server"></div>
                      <span id="lblEmptyListNameAlert" runat="server"></span>
                    </asp:TableCell>
                  </asp:TableRow>
                  <asp:TableRow ID="DetailsRow1" runat="server"></asp:TableRow>
                  <asp:TableRow ID="DetailsRow2" runat="server"></asp:TableRow>
                  <asp:TableRow ID="DetailsRow3" runat="server"></asp:TableRow>
                </asp:Table>
              </asp:View>
            </asp:MultiView>
          </asp:View>
        </asp:MultiView>
      </asp:View>
      <asp:View ID="SystemFieldsView" runat="server">
        <asp:UpdatePanel ID="MainSystemFieldsForm" runat="server">
          <ContentTemplate>
          </ContentTemplate>
        </asp:UpdatePanel>
        <asp:Panel ID="MainSystemFieldsPanel" runat="server"></asp:Panel>
        <asp:Label ID="Label12" runat="server"></asp:Label>
        <asp:MultiView ID="DeleteSysFieldMultiView" runat="server">
          <asp:View ID="DeleteSysFieldView" runat="server">
            <vw:ImageLinkButton ID="DeleteSysFieldButton" runat="server" OnClick="DeleteSysFieldButton_OnClick"></vw:ImageLinkButton>
            <asp:Label ID="DeleteSysFieldNoItemSelected" runat="server"></asp:Label>
          </asp:View>
          <asp:View ID="DeleteSysFieldConfirmView" runat="server">
            <asp:Label ID="DeleteSysFieldConfirmLabel" runat="server"></asp:Label>
            <vw:ImageLinkButton ID="DeleteSysFieldYesButton" runat="server" OnClick="DeleteSysFieldYesButton_OnClick"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="DeleteSysFieldNoButton" runat="server" OnClick="DeleteSysFieldNoButton_OnClick"></vw:ImageLinkButton>
            <asp:TreeView ID="SystemFieldsTreeView" runat="server" OnSelectedNodeChanged="SystemFieldsTreeView_SelectedNodeChanged"></asp:TreeView>
            <asp:MultiView ID="DeleteSysFieldMultiView2" runat="server">
              <asp:View ID="DeleteSysFieldView2" runat="server">
                <vw:ImageLinkButton ID="DeleteSysFieldButton2" runat="server" OnClick="DeleteSysFieldButton2_OnClick"></vw:ImageLinkButton>
                <asp:Label ID="DeleteSysFieldNoItemSelected2" runat="server"></asp:Label>
              </asp:View>
              <asp:View ID="DeleteSysFieldConfirmView2" runat="server">
                <asp:Label ID="DeleteSysFieldConfirmLabel2" runat="server"></asp:Label>
                <vw:ImageLinkButton ID="DeleteSysFieldYesButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="DeleteSysFieldNoButton2" runat="server"></vw:ImageLinkButton>
                <asp:UpdatePanel ID="SystemFieldForm" runat="server">
                  <ContentTemplate>
                  </ContentTemplate>
                </asp:UpdatePanel>
                <asp:Panel ID="SystemFieldPanel" runat="server"></asp:Panel>
                <asp:Label ID="SystemFieldFormLabel" runat="server"></asp:Label>
                <asp:Label ID="SystemFieldDupeErrorMessage" runat="server"></asp:Label>
                <vw:ImageLinkButton ID="SystemFieldSubmitButton" runat="server" OnClick="SystemFieldSubmitButton_Click"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="SystemFieldCancelButton" runat="server" OnClick="SystemFieldCancelButton_Click"></vw:ImageLinkButton>
                <asp:Table ID="Table1" runat="server">
                  <asp:TableRow ID="TableRow5" runat="server">
                    <asp:TableCell ID="TableCell6" runat="server">
                      <asp:Label ID="SystemFieldValueLabel" runat="server"></asp:Label>
                    </asp:TableCell>
                    <asp:TableCell ID="TableCell7" runat="server">
                      <asp:TextBox ID="SystemFieldValue" runat="server"></asp:TextBox>
                      <asp:RequiredFieldValidator ID="SystemFieldValueRequired" runat="server"></asp:RequiredFieldValidator>
                    </asp:TableCell>
                  </asp:TableRow>
                  <asp:TableRow ID="TableRow6" runat="server">
                    <asp:TableCell ID="TableCell8" runat="server">
                      <asp:Label ID="SystemFieldCreatorLabel" runat="server"></asp:Label>
                    </asp:TableCell>
                    <asp:TableCell ID="TableCell9" runat="server">
                      <asp:DropDownList ID="SystemFieldCreator" runat="server"></asp:DropDownList>
                    </asp:TableCell>
                  </asp:TableRow>
                  <asp:TableRow ID="TableRow7" runat="server">
                    <asp:TableCell ID="TableCell10" runat="server">
                      <asp:Label ID="SystemFieldRequestedByLabel" runat="server"></asp:Label>
                    </asp:TableCell>
                    <asp:TableCell ID="TableCell11" runat="server">
                      <asp:DropDownList ID="SystemFieldRequestedBy" runat="server"></asp:DropDownList>
                      <asp:Panel ID="SystemFieldEmailType" runat="server"></asp:Panel>
                      <asp:Table ID="Table67" runat="server">
                        <asp:TableRow ID="TableRow68" runat="server">
                          <asp:TableCell ID="TableCell66" runat="server">
                            <asp:Label ID="SystemFieldCategoryByLabel" runat="server"></asp:Label>
                          </asp:TableCell>
                          <asp:TableCell ID="TableCell167" runat="server">
                            <asp:DropDownList ID="SystemFieldCategoryBy" runat="server"></asp:DropDownList>
                          </asp:TableCell>
                        </asp:TableRow>
                        <asp:TableRow ID="TableRow69" runat="server">
                          <asp:TableCell ID="TableCell68" runat="server">
                            <asp:CheckBox ID="SystemFieldDefaultEmailTypeCheck" runat="server"></asp:CheckBox>
                            <asp:Label ID="SystemFieldDefaultEmailTypeLabel" runat="server"></asp:Label>
                          </asp:TableCell>
                        </asp:TableRow>
                        <asp:TableRow ID="TableRow70" runat="server">
                          <asp:TableCell ID="TableCell70" runat="server">
                            <asp:Label ID="SystemFieldDescriptionLabel" runat="server"></asp:Label>
                          </asp:TableCell>
                          <asp:TableCell ID="TableCell71" runat="server">
                            <asp:TextBox ID="SystemFieldDescriptionText" runat="server"></asp:TextBox>
                          </asp:TableCell>
                        </asp:TableRow>
                        <asp:TableRow ID="TableRow11" runat="server">
                          <asp:TableCell ID="TableCell12" runat="server">
                            <asp:CheckBox ID="SystemFieldHidden" runat="server"></asp:CheckBox>
                            <asp:Panel ID="SystemFieldProductsServicesPanel" runat="server"></asp:Panel>
                            <asp:Table ID="Table5" runat="server">
                              <asp:TableRow ID="TableRow20" runat="server">
                                <asp:TableCell ID="TableCell24" runat="server">
                                  <asp:Label ID="SystemFieldFullAccessLabel" runat="server"></asp:Label>
                                </asp:TableCell>
                                <asp:TableCell ID="TableCell25" runat="server">
                                  <asp:DropDownList ID="SystemFieldFullAccess" runat="server"></asp:DropDownList>
                                  <asp:Table ID="Table7" runat="server"></asp:Table>
                                  <asp:Label ID="lblAssociatedCategoryItems" runat="server"></asp:Label>
                                  <asp:Table ID="ProductCategoryTable" runat="server"></asp:Table>
                                  <asp:ListBox ID="ProductCategoryList" runat="server"></asp:ListBox>
                                  <input type="hidden" id="ProductCategoryKeyList" runat="server" />
                                </asp:TableCell>
                              </asp:TableRow>
                            </asp:Table>
                            <asp:Label ID="Label18" runat="server"></asp:Label>
                          </asp:TableCell>
                        </asp:TableRow>
                        <asp:TableRow ID="TableRow16" runat="server"></asp:TableRow>
                      </asp:Table>
                    </asp:TableCell>
                  </asp:TableRow>
                  <asp:TableRow ID="TableRow67" runat="server"></asp:TableRow>
                </asp:Table>
              </asp:View>
            </asp:MultiView>
          </asp:View>
        </asp:MultiView>
      </asp:View>
      <asp:View ID="LocationsResourcesView" runat="server">
        <asp:UpdatePanel ID="MainForm" runat="server">
          <ContentTemplate>
          </ContentTemplate>
        </asp:UpdatePanel>
        <asp:Panel ID="MainFormPanel" runat="server"></asp:Panel>
        <asp:Label ID="Label17" runat="server"></asp:Label>
        <asp:MultiView ID="DeleteLocResMultiView" runat="server">
          <asp:View ID="DeleteLocResWizardStep1" runat="server">
            <vw:ImageLinkButton ID="DeleteLocResButton" runat="server" OnClick="DeleteLocResButton_OnClick"></vw:ImageLinkButton>
            <asp:Label ID="DeleteLocResNoItemSelected" runat="server"></asp:Label>
          </asp:View>
          <asp:View ID="DeleteLocResWizardStep2" runat="server">
            <asp:Label ID="DeleteLocResConfirmLabel" runat="server"></asp:Label>
            <vw:ImageLinkButton ID="DeleteLocResYesButton" runat="server" OnClick="DeleteLocResYesButton_OnClick"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="DeleteLocResNoButton" runat="server" OnClick="DeleteLocResNoButton_OnClick"></vw:ImageLinkButton>
            <asp:TreeView ID="LocationsResourcesTreeView" runat="server" OnSelectedNodeChanged="LocationsResourcesTreeView_SelectedNodeChanged"></asp:TreeView>
            <asp:MultiView ID="DeleteLocResMultiView2" runat="server">
              <asp:View ID="DeleteLocResWizard2Step1" runat="server">
                <vw:ImageLinkButton ID="DeleteLocResButton2" runat="server" OnClick="DeleteLocResButton2_OnClick"></vw:ImageLinkButton>
                <asp:Label ID="DeleteLocResNoItemSelected2" runat="server"></asp:Label>
              </asp:View>
              <asp:View ID="DeleteLocResWizard2Step2" runat="server">
                <asp:Label ID="DeleteLocResConfirmLabel2" runat="server"></asp:Label>
                <vw:ImageLinkButton ID="DeleteLocResYesButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="DeleteLocResNoButton2" runat="server"></vw:ImageLinkButton>
                <asp:UpdatePanel ID="LocResForm" runat="server">
                  <ContentTemplate>
                  </ContentTemplate>
                </asp:UpdatePanel>
                <asp:Panel ID="LocResPanel" runat="server"></asp:Panel>
                <asp:Label ID="ItemLabel" runat="server"></asp:Label>
                <vw:ImageLinkButton ID="SubmitLocationButton" runat="server" OnClick="SubmitLocationButton_Click"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="CancelLocationButton" runat="server" OnClick="CancelLocationButton_Click"></vw:ImageLinkButton>
                <asp:Table ID="LocResFormTable" runat="server">
                  <asp:TableRow ID="TableRow24" runat="server">
                    <asp:TableCell ID="TableCell52" runat="server">
                      <asp:Label ID="LocResLabel" runat="server"></asp:Label>
                    </asp:TableCell>
                    <asp:TableCell ID="LocationTextCell" runat="server">
                      <asp:TextBox ID="LocationText" runat="server"></asp:TextBox>
                    </asp:TableCell>
                  </asp:TableRow>
                </asp:Table>
              </asp:View>
            </asp:MultiView>
          </asp:View>
        </asp:MultiView>
      </asp:View>
      <asp:View ID="EmailServerSettingsView" runat="server">
        <asp:UpdatePanel ID="EmailForm" runat="server">
          <ContentTemplate>
          </ContentTemplate>
        </asp:UpdatePanel>
        <asp:Panel ID="EmailFormPanel" runat="server"></asp:Panel>
        <asp:Label ID="EmailFormHeaderLabel" runat="server"></asp:Label>
        <asp:MultiView ID="EmailServerView" runat="server">
          <asp:View ID="DisplayEmailServerView" runat="server">
            <vw:ImageLinkButton ID="ModifyEmailServerButton" runat="server" OnClick="ModifyEmailServerButton_OnClick"></vw:ImageLinkButton>
            <asp:Table ID="AutomatedServicesTableForALL" runat="server"></asp:Table>
            <asp:Label ID="AuForAllHeader" runat="server"></asp:Label>
            <asp:Label ID="AuServCycleTime" runat="server"></asp:Label>
            <asp:TextBox ID="AuServCycleTimeText" runat="server"></asp:TextBox>
            <asp:DropDownList ID="AuServCycleTimeDDL" runat="server"></asp:DropDownList>
            <asp:CheckBox ID="AuServBatchMode" runat="server"></asp:CheckBox>
            <asp:Label ID="AuBatchSize" runat="server"></asp:Label>
            <asp:TextBox ID="AuBatchSizeText" runat="server"></asp:TextBox>
            <asp:Label ID="AuCharacterSet" runat="server"></asp:Label>
            <asp:DropDownList ID="AuCharacterSetDDL" runat="server"></asp:DropDownList>
            <asp:TextBox ID="AuCharacterSetText" runat="server"></asp:TextBox>
            <asp:Label ID="AuCampaignManagerURL" runat="server"></asp:Label>
            <asp:TextBox ID="AuCampaignManagerURLText" runat="server"></asp:TextBox>
            <asp:Table ID="AutomatedServicesTable" runat="server"></asp:Table>
            <asp:Label ID="AuServHeader2" runat="server"></asp:Label>
            <asp:Label ID="SysCopyBCCTo2" runat="server"></asp:Label>
            <asp:TextBox ID="SysBCCText2" runat="server"></asp:TextBox>
            <asp:Label ID="AuServServerLabel" runat="server"></asp:Label>
            <asp:Label ID="AuServServer" runat="server"></asp:Label>
            <asp:CheckBox ID="AuServOverrideHostedChk2" runat="server"></asp:CheckBox>
            <asp:Table ID="EmailServerTable" runat="server"></asp:Table>
            <asp:Label ID="IMAPHeader2" runat="server"></asp:Label>
            <asp:Label ID="IMAPServerLabel" runat="server"></asp:Label>
            <asp:Label ID="IMAPServer" runat="server"></asp:Label>
            <asp:Label ID="IMAPServerPortLabel" runat="server"></asp:Label>
            <asp:Label ID="IMAPServerPort" runat="server"></asp:Label>
            <asp:Label ID="IMAPEncryptionPromptLabel" runat="server"></asp:Label>
            <asp:Label ID="IMAPEncryptionLabel" runat="server"></asp:Label>
            <asp:Label ID="IMAPServerSentItemsFolderLabel" runat="server"></asp:Label>
            <asp:Label ID="IMAPServerSentItemsFolder" runat="server"></asp:Label>
            <asp:Label ID="IMAPServerDeletedItemsFolderLabel" runat="server"></asp:Label>
            <asp:Label ID="IMAPServerDeletedItemsFolder" runat="server"></asp:Label>
            <asp:Label ID="SMTPHeader2" runat="server"></asp:Label>
            <asp:Label ID="SMTPServerLabel" runat="server"></asp:Label>
            <asp:Label ID="SMTPServer" runat="server"></asp:Label>
            <asp:Label ID="ServerPortLabel" runat="server"></asp:Label>
            <asp:Label ID="ServerPort" runat="server"></asp:Label>
            <asp:Label ID="SMTPEncryptionPromptLabel" runat="server"></asp:Label>
            <asp:Label ID="SMTPEncryptionLabel" runat="server"></asp:Label>
            <asp:CheckBox ID="AuthenticationRequiredCheckBox" runat="server"></asp:CheckBox>
            <asp:Label ID="AuthenticationRequiredLabel" runat="server"></asp:Label>
            <asp:CheckBox ID="ImapSmtpCredentialsTheSameCheckBox" runat="server"></asp:CheckBox>
            <asp:Label ID="ImapSmtpCredentialsTheSameLabel" runat="server"></asp:Label>
            <asp:CheckBox ID="ValidateRecipientAddressesCheckBox" runat="server"></asp:CheckBox>
            <asp:Label ID="ValidateRecipientAddressesLabel" runat="server"></asp:Label>
          </asp:View>
          <asp:View ID="ModifyEmailServerView" runat="server">
            <asp:Label ID="Label23" runat="server"></asp:Label>
            <vw:ImageLinkButton ID="SubmitEmailServerButton" runat="server" OnClick="SubmitEmailServerButton_OnClick"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="CancelEmailServerButton" runat="server" OnClick="CancelEmailServerButton_OnClick"></vw:ImageLinkButton>
            <asp:Table ID="AutomatedServicesTableForALL2" runat="server"></asp:Table>
            <asp:Label ID="AuForAllHeader2" runat="server"></asp:Label>
            <asp:Label ID="AuServCycleTime2" runat="server"></asp:Label>
            <asp:TextBox ID="AuServCycleTimeText2" runat="server"></asp:TextBox>
            <asp:DropDownList ID="AuServCycleTimeDDL2" runat="server"></asp:DropDownList>
            <asp:Label ID="AuServCycleTime2ErrLabel" runat="server"></asp:Label>
            <asp:CheckBox ID="AuServBatchMode2" runat="server"></asp:CheckBox>
            <asp:Label ID="AuBatchSize2" runat="server"></asp:Label>
            <asp:TextBox ID="AuBatchSizeText2" runat="server"></asp:TextBox>
            <asp:Label ID="AuBatchSize2ErrLabel" runat="server"></asp:Label>
            <asp:Label ID="AuCharacterSet2" runat="server"></asp:Label>
            <asp:DropDownList ID="AuCharacterSetDDL2" runat="server"></asp:DropDownList>
            <asp:TextBox ID="AuCharacterSetText2" runat="server"></asp:TextBox>
            <asp:Label ID="AuCampaignManagerURL2" runat="server"></asp:Label>
            <asp:TextBox ID="AuCampaignManagerURLText2" runat="server"></asp:TextBox>
            <asp:Table ID="AutomatedServicesTable2" runat="server"></asp:Table>
            <asp:Label ID="AuServHeader" runat="server"></asp:Label>
            <asp:Label ID="SysCopyBCCTo" runat="server"></asp:Label>
            <asp:TextBox ID="SysBCCText" runat="server"></asp:TextBox>
            <asp:CheckBox ID="AuServOverrideHostedChk" runat="server"></asp:CheckBox>
            <asp:Label ID="AuServServiceLabel" runat="server"></asp:Label>
            <asp:TextBox ID="AuServService" runat="server"></asp:TextBox>
            <div id="AuservServiceErr" runat="server"></div>
            <asp:Label ID="AuServServerLabel2" runat="server"></asp:Label>
            <asp:TextBox ID="AuServServer2" runat="server"></asp:TextBox>
            <div id="AuservServer2Err" runat="server"></div>
            <asp:Label ID="AuServServerPortLabel2" runat="server"></asp:Label>
            <asp:TextBox ID="AuServServerPort2" runat="server"></asp:TextBox>
            <asp:Label ID="AuServRequiresAuthenticationLabel2" runat="server"></asp:Label>
            <asp:CheckBox ID="AuServRequiresAuthentication2" runat="server"></asp:CheckBox>
            <asp:Label ID="AuServAccountNameLabel2" runat="server"></asp:Label>
            <asp:TextBox ID="AuServAccountName2" runat="server"></asp:TextBox>
            <div id="AuServAccountName2Err" runat="server"></div>
            <asp:Label ID="AuServPasswordLabel2" runat="server"></asp:Label>
            <asp:TextBox ID="AuServPassword" runat="server"></asp:TextBox>
            <div id="AuServPasswordErr" runat="server"></div>
            <asp:Label ID="AuServConfirmPasswordLabel2" runat="server"></asp:Label>
            <asp:TextBox ID="AuServConfirmPassword" runat="server"></asp:TextBox>
            <asp:Label ID="AuServConfirmPasswordMatchLbl" runat="server"></asp:Label>
            <asp:Label ID="AuServTlsLabel2" runat="server"></asp:Label>
            <asp:CheckBox ID="AuServTls2" runat="server"></asp:CheckBox>
            <asp:Label ID="AuServFromLabel2" runat="server"></asp:Label>
            <asp:TextBox ID="AuServFrom2" runat="server"></asp:TextBox>
            <asp:Label ID="AuServFooterLabel2" runat="server"></asp:Label>
            <asp:TextBox ID="AuServFooter2" runat="server"></asp:TextBox>
            <asp:Label ID="TestSMTPConnection" runat="server"></asp:Label>
            <asp:Label ID="TestEmailSend" runat="server"></asp:Label>
            <asp:Label ID="TestEmailFromLabel" runat="server"></asp:Label>
            <asp:TextBox ID="TestEmailFromText" runat="server"></asp:TextBox>
            <div id="TestEmailFromTextErr" runat="server"></div>
            <asp:Label ID="TestEmailToLabel" runat="server"></asp:Label>
            <asp:TextBox ID="TestEmailToText" runat="server"></asp:TextBox>
            <div id="TestEmailToTextErr" runat="server"></div>
            <asp:Button ID="btnTestSMTPConnection" runat="server"></asp:Button>
            <div id="TestEmailSendErr" runat="server"></div>
            <div id="TestWarningMessage" runat="server"></div>
          </asp:View>
        </asp:MultiView>
      </asp:View>
      <asp:View ID="UserGroupOptionsSettingsView" runat="server">
        <asp:Menu ID="mnuSysOptions" runat="server" OnMenuItemClick="mnuSysOptions_MenuItemClick"></asp:Menu>
        <asp:MultiView ID="mtvSysOpt" runat="server">
          <asp:View ID="vueSysOpt_Options" runat="server">
            <span id="Span1" runat="server"></span>
            <asp:Label ID="lblSystemOptionsTitle" runat="server"></asp:Label>
            <asp:Panel ID="panSysOpViewHeader_Action" runat="server"></asp:Panel>
            <div id="divSysOpViewButtons" runat="server"></div>
            <vw:ImageLinkButton ID="btnSysOpModify" runat="server" OnClick="btnSysOpModify_Click"></vw:ImageLinkButton>
            <div id="divSysOpEditButtons" runat="server"></div>
            <vw:ImageLinkButton ID="btnSysOpSave" runat="server" OnClick="btnSysOpSave_Click"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnSysOpCancel" runat="server" OnClick="btnSysOpCancel_Click"></vw:ImageLinkButton>
            <asp:Panel ID="panSysOpViewHeader_Message" runat="server"></asp:Panel>
            <asp:Label ID="lblSysOpViewMessage" runat="server"></asp:Label>
            <asp:HiddenField ID="hdfSysOpViewMessage" runat="server"></asp:HiddenField>
            <span id="spanAddCurrency" runat="server"></span>
            <asp:CheckBox ID="chkAddCurrencyField" runat="server"></asp:CheckBox>
            <vw:ImageLinkButton ID="btnSysOpViewMsgYes" runat="server" OnClick="btnSysOpViewMsgYes_Click"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnSysOpViewMsgNo" runat="server" OnClick="btnSysOpViewMsgNo_Click"></vw:ImageLinkButton>
            <uc:Pref_SysOptions ID="ctrlSysOptions" runat="server" OnCorporateCurrencyChanging="ctrlSysOptions_CorporateCurrencyChanging" OnFiscalYearChanging="ctrlSysOptions_FiscalYearChanging" OnMultiCurrencyEnabling="ctrlSysOptions_MultiCurrencyEnabling"></uc:Pref_SysOptions>
          </asp:View>
          <asp:View ID="vueSysOpt_SSRS" runat="server">
            <asp:UpdatePanel ID="UpdatePanel6" runat="server">
              <ContentTemplate>
              </ContentTemplate>
            </asp:UpdatePanel>
            <span id="Span2" runat="server"></span>
            <asp:Label ID="lblSysOpt_SSRSTitle" runat="server"></asp:Label>
            <asp:Panel ID="panSysOpSsrsViewHeader_Action" runat="server"></asp:Panel>
            <div id="divSysOpSsrsViewBtns" runat="server"></div>
            <vw:ImageLinkButton ID="btnSysOpSsrsModify" runat="server" OnClick="btnSysOpSsrsModify_Click"></vw:ImageLinkButton>
            <div id="divSysOpSsrsEditwBtns" runat="server"></div>
            <vw:ImageLinkButton ID="btnSysOpSsrsSave" runat="server" OnClick="btnSysOpSsrsSave_Click"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnSysOpSsrsCancel" runat="server" OnClick="btnSysOpSsrsCancel_Click"></vw:ImageLinkButton>
            <asp:Panel ID="panSysOpSsrs_Message" runat="server"></asp:Panel>
            <asp:Label ID="lblSysOpSsrs_Message" runat="server"></asp:Label>
            <asp:HiddenField ID="lblSysOpSsrs_MessageId" runat="server"></asp:HiddenField>
            <vw:ImageLinkButton ID="btnSysOpSsrsMsgYes" runat="server" OnClick="btnSysOpSsrsMsgYes_Click"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnSysOpSsrsMsgNo" runat="server" OnClick="btnSysOpSsrsMsgNo_Click"></vw:ImageLinkButton>
            <uc:Pref_SysOptSsrsSettings ID="ctrlSysOptSsrsSettings" runat="server"></uc:Pref_SysOptSsrsSettings>
          </asp:View>
          <asp:View ID="vueSysOpt_OAuth2" runat="server">
            <asp:UpdatePanel ID="OAuth2List" runat="server">
              <ContentTemplate>
              </ContentTemplate>
            </asp:UpdatePanel>
            <span id="lblOAuthList" runat="server"></span>
            <asp:Label ID="lblSysOpt_OAuth2Title" runat="server"></asp:Label>
            <asp:Panel ID="panSysOpOAuthHeader_Action" runat="server"></asp:Panel>
            <vw:ImageLinkButton ID="btnSysOpOauth2Add" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnSysOpOauth2Delete" runat="server"></vw:ImageLinkButton>
            <asp:Panel ID="panSysOpOAuthHeader_Message" runat="server"></asp:Panel>
            <asp:Label ID="lblSysOpOauth2DelMsg" runat="server"></asp:Label>
            <vw:ImageLinkButton ID="btnSysOpOauth2DelMsgYes" runat="server" OnClick="btnSysOpOauth2DelMsgYes_Click"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnSysOpOauth2DelMsgNo" runat="server" OnClick="btnSysOpOauth2DelMsgNo_Click"></vw:ImageLinkButton>
            <asp:Panel ID="panSysOpOAuthHeader_Edit" runat="server"></asp:Panel>
            <vw:ImageLinkButton ID="btnSysOpOauth2Save" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnSysOpOauth2Cancel" runat="server"></vw:ImageLinkButton>
            <asp:GridView ID="gdvOAuth2" runat="server">
              <Columns>
                <asp:TemplateField>
                  <ItemTemplate>
                    <asp:CheckBox ID="SelectKeyField" runat="server"></asp:CheckBox>
                    <asp:HiddenField ID="hdfOAuth2Key" runat="server"></asp:HiddenField>
                    <asp:CheckBox ID="chkSelect" runat="server"></asp:CheckBox>
                    <asp:Label ID="LoadingWaiting" runat="server"></asp:Label>
                    <asp:LinkButton ID="btnAuditingModify" runat="server" OnClick="btnAuditingModify_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnAuditingDeleteLog" runat="server" OnClick="btnAuditingDeleteLog_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnSysOpOAuthAdd" runat="server" OnClick="btnSysOpOAuthAdd_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnSysOpOAuthDelete" runat="server" OnClick="btnSysOpOAuthDelete_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnSysOpOAuth2Save" runat="server" OnClick="btnSysOpOAuth2Save_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnSysOpOAuth2Cancel" runat="server" OnClick="btnSysOpOAuth2Cancel_Click"></asp:LinkButton>
                    <asp:CheckBox ID="chkOAuth2" runat="server" OnCheckedChanged="chkOAuth2_CheckedChanged"></asp:CheckBox>
                    <asp:LinkButton ID="lnbOAuth2Name" runat="server" OnClick="lnbOAuth2Name_Click"></asp:LinkButton>
                    <asp:LinkButton ID="btnSysOpOAuth2ResetSecret" runat="server" OnClick="btnSysOpOAuth2ResetSecret_Click"></asp:LinkButton>
                  </ItemTemplate>
                </asp:TemplateField>
              </Columns>
            </asp:GridView>
            <asp:Panel ID="panSysOpOAuthEdit" runat="server"></asp:Panel>
            <input type="hidden" id="hidSysOpOAuth2EditId" runat="server" />
            <table id="tblUp" runat="server">
              <tr id="rowAuditError" runat="server"></tr>
            </table>
            <asp:Label ID="lblSysOpOAuthEdit_OAuth2Client" runat="server"></asp:Label>
            <asp:Label ID="lblSysOpOAuthEdit_Name" runat="server"></asp:Label>
            <asp:TextBox ID="txtSysOpOAuthEdit_Name" runat="server"></asp:TextBox>
            <asp:Label ID="lblSysOpOAuthEdit_ClientId" runat="server"></asp:Label>
            <asp:TextBox ID="txtSysOpOAuthEdit_ClientId" runat="server"></asp:TextBox>
            <asp:Label ID="lblSysOpOAuthEdit_ClientSecret" runat="server"></asp:Label>
            <asp:TextBox ID="txtSysOpOAuthEdit_ClientSecret" runat="server"></asp:TextBox>
            <asp:Button ID="btnSysOpOAuthEdit_ResetSecret" runat="server"></asp:Button>
            <asp:Label ID="lblSysOpOAuthEdit_RedirectURI" runat="server"></asp:Label>
            <asp:TextBox ID="txtSysOpOAuthEdit_RedirectURI" runat="server"></asp:TextBox>
            <asp:Label ID="lblSysOpOauth2NameRequiredMsg" runat="server"></asp:Label>
            <asp:UpdatePanel ID="UserGroupOptionsForm" runat="server">
              <ContentTemplate>
              </ContentTemplate>
            </asp:UpdatePanel>
          </asp:View>
        </asp:MultiView>
      </asp:View>
      <asp:View ID="AuditingView" runat="server">
        <asp:MultiView ID="mtvAuditing" runat="server">
          <asp:View ID="vueAuditAuditing" runat="server">
            <asp:Label ID="AuditingFormLabel" runat="server"></asp:Label>
            <asp:Panel ID="Panel1" runat="server"></asp:Panel>
            <div id="divAuditingViewButtons" runat="server"></div>
            <vw:ImageLinkButton ID="btnAuditngModify" runat="server"></vw:ImageLinkButton>
            <span id="lblAuditAuditSettings" runat="server"></span>
            <span id="lblAuditAuditSettingsDesc" runat="server"></span>
            <span id="lblAuditAddressBook" runat="server"></span>
            <input type="checkbox" id="chkAuditReadMode_ABFields" runat="server" />
            <span id="lblAuditFields" runat="server"></span>
            <input type="checkbox" id="chkAuditReadMode_ABNotes" runat="server" />
            <span id="lblAuditNotes" runat="server"></span>
            <input type="checkbox" id="chkAuditReadMode_ABDocuments" runat="server" />
            <span id="lblAuditDocuments" runat="server"></span>
            <span id="lblAuditOpportunity" runat="server"></span>
            <input type="checkbox" id="chkAuditReadMode_OPPFields" runat="server" />
            <span id="lblAuditOPPFields" runat="server"></span>
            <input type="checkbox" id="chkAuditReadMode_OPPNotes" runat="server" />
            <span id="lblAuditOPPNotes" runat="server"></span>
            <input type="checkbox" id="chkAuditReadMode_OPPDocuments" runat="server" />
            <span id="lblAuditOPPDocuments" runat="server"></span>
            <span id="lblAuditCSCase" runat="server"></span>
            <input type="checkbox" id="chkAuditReadMode_CSFields" runat="server" />
            <span id="lblAuditCSFields" runat="server"></span>
            <input type="checkbox" id="chkAuditReadMode_CSNotes" runat="server" />
            <span id="lblAuditCSNotes" runat="server"></span>
            <input type="checkbox" id="chkAuditReadMode_CSDocuments" runat="server" />
            <span id="lblAuditCSDocuments" runat="server"></span>
            <span id="lblAuditManageAuditLog" runat="server"></span>
            <span id="lblAuditManageAuditLogDesc" runat="server"></span>
            <span id="lblAuditSizeOfFile" runat="server"></span>
            <span id="lblAuditSizeOfFileValue" runat="server"></span>
            <span id="lblAuditDeleteOlder" runat="server"></span>
            <input type="text" id="txtAuditDeleteTime" runat="server" />
            <select id="ddAuditDeleteTime" runat="server"></select>
            <asp:Button ID="btnAuditDelete" runat="server"></asp:Button>
            <span id="lblAuditError" runat="server"></span>
            <span id="lblAuditViewReport" runat="server"></span>
            <span id="lblAuditViewReportDesc" runat="server"></span>
            <span id="lblAuditReportFor" runat="server"></span>
            <select id="ddAuditReportFor" runat="server"></select>
            <span id="lblAuditDateRange" runat="server"></span>
            <span id="lblAuditDateFrom" runat="server"></span>
            <vw:MaxDatePicker ID="AuditDateFromInput" runat="server"></vw:MaxDatePicker>
            <span id="lblAuditDateTo" runat="server"></span>
            <vw:MaxDatePicker ID="AuditDateToInput" runat="server"></vw:MaxDatePicker>
            <span id="lblAuditReportUser" runat="server"></span>
            <select id="ddAuditReportUser" runat="server"></select>
            <asp:Button ID="btnAuditViewReport" runat="server"></asp:Button>
            <div id="dateformatErrorMsg" runat="server"></div>
          </asp:View>
          <asp:View ID="vueAuditEditSettings" runat="server">
            <asp:Label ID="AuditingFormLabelEdit" runat="server"></asp:Label>
            <asp:Panel ID="Panel2" runat="server"></asp:Panel>
            <div id="divAuditingEditButtons" runat="server"></div>
            <vw:ImageLinkButton ID="btnAuditingSave" runat="server" OnClick="btnAuditingSave_Click"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnAuditingCancel" runat="server" OnClick="btnAuditingCancel_Click"></vw:ImageLinkButton>
            <span id="lblAuditAuditSettingsEdit" runat="server"></span>
            <span id="lblAuditAuditSettingsDescEdit" runat="server"></span>
            <span id="lblAuditAddressBookEdit" runat="server"></span>
            <input type="checkbox" id="chkAuditEditMode_ABFields" runat="server" />
            <span id="lblAuditFieldsEdit" runat="server"></span>
            <input type="checkbox" id="chkAuditEditMode_ABNotes" runat="server" />
            <span id="lblAuditNotesEdit" runat="server"></span>
            <input type="checkbox" id="chkAuditEditMode_ABDocuments" runat="server" />
            <span id="lblAuditDocumentsEdit" runat="server"></span>
            <span id="lblAuditOpportunityEdit" runat="server"></span>
            <input type="checkbox" id="chkAuditEditMode_OPPFields" runat="server" />
            <span id="lblAuditOPPFieldsEdit" runat="server"></span>
            <input type="checkbox" id="chkAuditEditMode_OPPNotes" runat="server" />
            <span id="lblAuditOPPNotesEdit" runat="server"></span>
            <input type="checkbox" id="chkAuditEditMode_OPPDocuments" runat="server" />
            <span id="lblAuditOPPDocumentsEdit" runat="server"></span>
            <span id="lblAuditCSCaseEdit" runat="server"></span>
            <input type="checkbox" id="chkAuditEditMode_CSFields" runat="server" />
            <span id="lblAuditCSFieldsEdit" runat="server"></span>
            <input type="checkbox" id="chkAuditEditMode_CSNotes" runat="server" />
            <span id="lblAuditCSNotesEdit" runat="server"></span>
            <input type="checkbox" id="chkAuditEditMode_CSDocuments" runat="server" />
            <span id="lblAuditCSDocumentsEdit" runat="server"></span>
          </asp:View>
          <asp:View ID="vueAuditDeleteLog" runat="server">
            <asp:Label ID="AuditingFormLabelConfirmDelete" runat="server"></asp:Label>
            <asp:Panel ID="Panel3" runat="server"></asp:Panel>
            <div id="div1" runat="server"></div>
            <vw:ImageLinkButton ID="btnAuditingDeleteLogYes" runat="server" OnClick="btnAuditingDeleteLogYes_Click"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnAuditingDeleteLogNo" runat="server" OnClick="btnAuditingDeleteLogNo_Click"></vw:ImageLinkButton>
            <span id="lblAuditingDeleteConfirmation" runat="server"></span>
          </asp:View>
        </asp:MultiView>
      </asp:View>
      <asp:View ID="SecurityView" runat="server">
        <asp:MultiView ID="mtvSecurity" runat="server">
          <asp:View ID="vueSecurity" runat="server">
            <asp:Label ID="SecurityFormLabel" runat="server"></asp:Label>
            <asp:Panel ID="Panel4" runat="server"></asp:Panel>
            <div id="divSecurityViewButtons" runat="server"></div>
            <vw:ImageLinkButton ID="btnSecurityModify" runat="server" OnClick="btnSecurityModify_Click"></vw:ImageLinkButton>
            <div id="divdivSecurityEditButtons" runat="server"></div>
            <vw:ImageLinkButton ID="btnSecuritySave" runat="server" OnClick="btnSecuritySave_Click"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="btnSecurityCancel" runat="server" OnClick="btnSecurityCancel_Click"></vw:ImageLinkButton>
            <asp:Label ID="lblComplexity" runat="server"></asp:Label>
            <asp:Label ID="lblComplexityWarn" runat="server"></asp:Label>
            <asp:Label ID="lblComplexityTypes" runat="server"></asp:Label>
            <input type="hidden" id="MinComplexityChars" runat="server" />
            <asp:Label ID="lblComplexityTypesExplanation" runat="server"></asp:Label>
            <asp:Label ID="lblComplexityLength" runat="server"></asp:Label>
            <input type="hidden" id="MinComplexityLength" runat="server" />
            <asp:Label ID="lblAcctLockoutTitle" runat="server"></asp:Label>
            <asp:Label ID="lblWinAuthWarn" runat="server"></asp:Label>
            <asp:Label ID="lblNumAttempt" runat="server"></asp:Label>
            <input type="hidden" id="MaxNumAttempt" runat="server" />
            <asp:Label ID="lblLockoutDuration" runat="server"></asp:Label>
            <input type="hidden" id="LockoutDuration" runat="server" />
            <asp:Label ID="lblMinutes" runat="server"></asp:Label>
            <asp:Label ID="lblLockedUsers" runat="server"></asp:Label>
            <asp:Table ID="tableUsersLocked" runat="server"></asp:Table>
            <asp:Label ID="lblNoUserLocked" runat="server"></asp:Label>
            <asp:Label ID="lblMobileAccess" runat="server"></asp:Label>
            <asp:Label ID="lblMobileAutoLogin" runat="server"></asp:Label>
            <input type="hidden" id="hidCkMobileAutoLogin" runat="server" />
            <asp:HiddenField ID="unLockedUsers" runat="server"></asp:HiddenField>
            <asp:HiddenField ID="hidTreeStatus" runat="server"></asp:HiddenField>
          </asp:View>
        </asp:MultiView>
      </asp:View>
    </asp:MultiView>
</asp:Content>
