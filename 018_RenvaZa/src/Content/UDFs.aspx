<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenvaZa.Content_UDFs" MasterPageFile="~/LeftPanelMenu.master" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI" TagPrefix="vw" %>
<%@ Register Assembly="RenvaZa" Namespace="Valraria.Web.UI.Webcontrols" TagPrefix="vwc" %>
<%@ Register Assembly="RenvaZa" Namespace="RenvaZa" TagPrefix="rz" %>
<asp:Content ID="PageContent" ContentPlaceHolderID="MaxAdminPageContent" runat="server">
    <asp:ScriptManager ID="ScrManager" runat="server" EnablePageMethods="true"></asp:ScriptManager>
    <asp:CheckBox ID="Inactive" runat="server"></asp:CheckBox>
    <asp:RadioButtonList ID="MandatoryOptions" runat="server"></asp:RadioButtonList>
    <asp:HiddenField ID="SavedMandatoryOption" runat="server"></asp:HiddenField>
    <asp:Button ID="InsertFieldForMandatoryCondition" runat="server"></asp:Button>
    <asp:TextBox ID="MandatoryFormulaText" runat="server"></asp:TextBox>
    <asp:PlaceHolder ID="ScriptPlaceHolder" runat="server"></asp:PlaceHolder>
    <asp:PlaceHolder ID="phAddFieldMenu" runat="server"></asp:PlaceHolder>
    <asp:Image ID="SectionImage" runat="server"></asp:Image>
    <asp:Label ID="SectionTitle" runat="server"></asp:Label>
    <asp:UpdatePanel ID="SectionSubTitlePanel" runat="server">
      <ContentTemplate>
      </ContentTemplate>
    </asp:UpdatePanel>
    <asp:Label ID="SectionSubTitle" runat="server"></asp:Label>
    <asp:MultiView ID="UDFsMultiView" runat="server">
      <asp:View ID="HomePage" runat="server">
        <asp:Table ID="HomePageTable" runat="server"></asp:Table>
      </asp:View>
      <asp:View ID="UDFView" runat="server">
        <asp:UpdatePanel ID="MainUdfForm" runat="server">
          <ContentTemplate>
          </ContentTemplate>
        </asp:UpdatePanel>
        <asp:HiddenField ID="UdfTreeViewEnabledFlag" runat="server"></asp:HiddenField>
        <input type="hidden" id="InserRight" runat="server" />
        <input type="hidden" id="MofifyRight" runat="server" />
        <input type="hidden" id="DeleteRight" runat="server" />
        <input type="hidden" id="CurrentSelectedTreeNodeValuePath" runat="server" />
        <input type="hidden" id="CurrentSelectedTreeNodeOrder" runat="server" />
        <input type="hidden" id="CurrentTableElemText" runat="server" />
        <input type="hidden" id="NewlyCreatedNodeValue" runat="server" />
        <input type="hidden" id="NewlyCreatedNodeOrder" runat="server" />
        <input type="hidden" id="ParentFolderIsInactive" runat="server" />
        <asp:Panel ID="MainUdfPanel" runat="server"></asp:Panel>
        <asp:MultiView ID="UdfButtonsMultiView" runat="server">
          <asp:View ID="UdfButtonView" runat="server">
            <div id="AddFieldDDMenu" runat="server"></div>
            <vw:ImageLinkButton ID="AddFieldButton" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="AddFolderButton" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="AddYesNoButton" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="AddAlphanumericButton" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="AddFormulaButton" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="AddNumericButton" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="AddDateButton" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="AddAgeButton" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="AddTableButton" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="SaveAsButton" runat="server" OnClick="SaveAsButton_OnClick"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="ItemsButton" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="DeleteUdfButton" runat="server" OnClick="DeleteUdfButton_OnClick"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="MoveUpButton" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="MoveDownButton" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="MoveToButton" runat="server"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="ResetOrderButton" runat="server" OnClick="ResetOrderButton_OnClick"></vw:ImageLinkButton>
          </asp:View>
          <asp:View ID="DeleteUdfConfirmView" runat="server">
            <asp:Label ID="DeleteUdfConfirmLabel" runat="server"></asp:Label>
            <vw:ImageLinkButton ID="DeleteUdfYesButton" runat="server" OnClick="DeleteUdfYesButton_OnClick"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="DeleteUdfNoButton" runat="server" OnClick="DeleteUdfNoButton_OnClick"></vw:ImageLinkButton>
          </asp:View>
          <asp:View ID="ResetOrderUdfConfirmView" runat="server">
            <asp:Label ID="ResetOrderUdfConfirmLabel" runat="server"></asp:Label>
            <vw:ImageLinkButton ID="ResetOrderUdfYesButton" runat="server" OnClick="ResetOrderUdfYesButton_OnClick"></vw:ImageLinkButton>
            <vw:ImageLinkButton ID="ResetOrderUdfNoButton" runat="server" OnClick="ResetOrderUdfNoButton_OnClick"></vw:ImageLinkButton>
          </asp:View>
          <asp:View ID="ManipulateUdfConfirmView" runat="server">
            <asp:Label ID="ManipulateUdfConfirmLabel" runat="server"></asp:Label>
            <vw:ImageLinkButton ID="ManipulateUdfCancelButton" runat="server"></vw:ImageLinkButton>
            <asp:Label ID="lblName" runat="server"></asp:Label>
            <asp:Label ID="lblType" runat="server"></asp:Label>
            <asp:Label ID="lblReqBy" runat="server"></asp:Label>
            <asp:TreeView ID="UdfTreeView" runat="server" OnSelectedNodeChanged="UdfTreeView_SelectedNodeChanged"></asp:TreeView>
            <asp:MultiView ID="UdfButtonsMultiView2" runat="server">
              <asp:View ID="UdfButtonView2" runat="server">
                <div id="AddFieldDDMenu2" runat="server"></div>
                <vw:ImageLinkButton ID="AddFieldButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="AddFolderButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="AddYesNoButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="AddAlphanumericButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="AddFormulaButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="AddNumericButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="AddDateButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="AddAgeButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="AddTableButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="SaveAsButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="ItemsButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="DeleteUdfButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="MoveUpButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="MoveDownButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="MoveToButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="ResetOrderButton2" runat="server"></vw:ImageLinkButton>
              </asp:View>
              <asp:View ID="DeleteUdfConfirmView2" runat="server">
                <asp:Label ID="DeleteUdfConfirmLabel2" runat="server"></asp:Label>
                <vw:ImageLinkButton ID="DeleteUdfYesButton2" runat="server"></vw:ImageLinkButton>
                <vw:ImageLinkButton ID="DeleteUdfNoButton2" runat="server"></vw:ImageLinkButton>
              </asp:View>
              <asp:View ID="ResetOrderUdfConfirmView2" runat="server">
                <asp:Label ID="ResetOrderUdfConfirmLabel2" runat="server"></asp:Label>
                <asp:Table runat="server">
                  <asp:TableRow ID="TableRow28" runat="server">
                    <asp:TableCell ID="TableCell62" runat="server">
                      <vw:ImageLinkButton ID="ResetOrderUdfYesButton2" runat="server"></vw:ImageLinkButton>
                      <vw:ImageLinkButton ID="ResetOrderUdfNoButton2" runat="server"></vw:ImageLinkButton>
                    </asp:TableCell>
                  </asp:TableRow>
                </asp:Table>
              </asp:View>
              <asp:View ID="ManipulateUdfConfirmView2" runat="server">
                <asp:Label ID="ManipulateUdfConfirmLabel2" runat="server"></asp:Label>
                <vw:ImageLinkButton ID="ManipulateUdfCancelButton2" runat="server"></vw:ImageLinkButton>
                <asp:Panel ID="UdfItemPanel" runat="server"></asp:Panel>
                <asp:MultiView ID="UdfItemButtonsMultiView" runat="server">
                  <asp:View ID="UdfItemButtonView" runat="server">
                    <vw:ImageLinkButton ID="MoveUpUdfItemButton" runat="server"></vw:ImageLinkButton>
                    <vw:ImageLinkButton ID="MoveDownUdfItemButton" runat="server"></vw:ImageLinkButton>
                    <vw:ImageLinkButton ID="DeleteUdfItemButton" runat="server"></vw:ImageLinkButton>
                    <vw:ImageLinkButton ID="ResetOrderUdfItemButton" runat="server" OnClick="ResetOrderUdfItemButton_OnClick"></vw:ImageLinkButton>
                    <vw:ImageLinkButton ID="CancelUdfItemButton" runat="server"></vw:ImageLinkButton>
                  </asp:View>
                  <asp:View ID="DeleteUdfItemConfirmView" runat="server">
                    <asp:Label ID="DeleteUdfItemConfirmLabel" runat="server"></asp:Label>
                    <vw:ImageLinkButton ID="DeleteUdfItemYesButton" runat="server"></vw:ImageLinkButton>
                    <vw:ImageLinkButton ID="DeleteUdfItemNoButton" runat="server"></vw:ImageLinkButton>
                  </asp:View>
                  <asp:View ID="ResetOrderUdfItemConfirmView" runat="server">
                    <asp:Label ID="ResetOrderUdfItemConfirmLabel" runat="server"></asp:Label>
                    <vw:ImageLinkButton ID="ResetOrderUdfItemYesButton" runat="server" OnClick="ResetOrderUdfItemYesButton_OnClick"></vw:ImageLinkButton>
                    <vw:ImageLinkButton ID="ResetOrderUdfItemNoButton" runat="server" OnClick="ResetOrderUdfItemNoButton_OnClick"></vw:ImageLinkButton>
                    <asp:TreeView ID="UdfItemTreeView" runat="server" OnSelectedNodeChanged="UdfItemTreeView_SelectedNodeChanged"></asp:TreeView>
                    <asp:MultiView ID="UdfItemButtonsMultiView2" runat="server">
                      <asp:View ID="UdfItemButtonView2" runat="server">
                        <vw:ImageLinkButton ID="MoveUpUdfItemButton2" runat="server"></vw:ImageLinkButton>
                        <vw:ImageLinkButton ID="MoveDownUdfItemButton2" runat="server"></vw:ImageLinkButton>
                        <vw:ImageLinkButton ID="DeleteUdfItemButton2" runat="server"></vw:ImageLinkButton>
                        <vw:ImageLinkButton ID="ResetOrderUdfItemButton2" runat="server"></vw:ImageLinkButton>
                        <vw:ImageLinkButton ID="CancelUdfItemButton2" runat="server"></vw:ImageLinkButton>
                      </asp:View>
                      <asp:View ID="DeleteUdfItemConfirmView2" runat="server">
                        <asp:Label ID="DeleteUdfItemConfirmLabel2" runat="server"></asp:Label>
                        <vw:ImageLinkButton ID="DeleteUdfItemYesButton2" runat="server"></vw:ImageLinkButton>
                        <vw:ImageLinkButton ID="DeleteUdfItemNoButton2" runat="server"></vw:ImageLinkButton>
                      </asp:View>
                      <asp:View ID="ResetOrderUdfItemConfirmView2" runat="server">
                        <asp:Label ID="ResetOrderUdfItemConfirmLabel2" runat="server"></asp:Label>
                        <vw:ImageLinkButton ID="ResetOrderUdfItemYesButton2" runat="server"></vw:ImageLinkButton>
                        <vw:ImageLinkButton ID="ResetOrderUdfItemNoButton2" runat="server"></vw:ImageLinkButton>
                        <asp:UpdatePanel ID="UdfForm" runat="server">
                          <ContentTemplate>
                          </ContentTemplate>
                        </asp:UpdatePanel>
                        <asp:Panel ID="UdfItemUpdatePanel" runat="server"></asp:Panel>
                        <asp:Label ID="UdfItemFormLabel" runat="server"></asp:Label>
                        <vw:ImageLinkButton ID="UdfItemSubmitButton" runat="server"></vw:ImageLinkButton>
                        <vw:ImageLinkButton ID="UdfItemCancelButton" runat="server"></vw:ImageLinkButton>
                        <asp:Table ID="Table2" runat="server"></asp:Table>
                        <asp:Label ID="Label3" runat="server"></asp:Label>
                        <asp:Label ID="lblItemName" runat="server"></asp:Label>
                        <asp:TextBox ID="UdfItemName" runat="server"></asp:TextBox>
                        <asp:Label ID="UdfItemDuplicateNameWarning" runat="server"></asp:Label>
                        <asp:Label ID="lblCreationDetails" runat="server"></asp:Label>
                        <asp:Label ID="lblItemCreator" runat="server"></asp:Label>
                        <asp:DropDownList ID="UdfItemCreator" runat="server"></asp:DropDownList>
                        <asp:Label ID="lblItemRequestedBy" runat="server"></asp:Label>
                        <asp:DropDownList ID="UdfItemRequestedBy" runat="server"></asp:DropDownList>
                        <asp:CheckBox ID="UdfItemInactive" runat="server"></asp:CheckBox>
                        <asp:CheckBox ID="UdfItemDefault" runat="server"></asp:CheckBox>
                        <asp:Panel ID="UdfAlphanumericPanel" runat="server"></asp:Panel>
                        <asp:Label ID="UdfAlphanumericFormLabel" runat="server"></asp:Label>
                        <asp:Table ID="Table3" runat="server">
                          <asp:TableRow ID="UdfAlphanumericAbEntrySettings" runat="server">
                            <asp:TableCell ID="TableCell67" runat="server">
                              <asp:Label ID="UdfAlphanumericMandatoryOptionsLabel" runat="server"></asp:Label>
                              <asp:HiddenField ID="UdfAlphanumericSavedMandatoryOption" runat="server"></asp:HiddenField>
                              <asp:Table ID="UdfAlphanumericMandatoryConditionsTable" runat="server">
                                <asp:TableRow ID="TableRow37" runat="server">
                                  <asp:TableCell ID="TableCell64" runat="server">
                                    <asp:RadioButtonList ID="UdfAlphanumericMandatoryOptions" runat="server" OnSelectedIndexChanged="UdfAlphanumericMandatoryOptions_SelectedIndexChanged"></asp:RadioButtonList>
                                  </asp:TableCell>
                                  <asp:TableCell ID="TableCell65" runat="server">
                                    <asp:Button ID="UdfAlphanumericInsertFieldForMandatoryCondition" runat="server"></asp:Button>
                                  </asp:TableCell>
                                </asp:TableRow>
                                <asp:TableRow ID="TableRow38" runat="server">
                                  <asp:TableCell ID="TableCell66" runat="server">
                                    <asp:TextBox ID="UdfAlphanumericMandatoryFormulaText" runat="server"></asp:TextBox>
                                    <asp:Label ID="UdfAlphanumericMandatoryFormulaError" runat="server"></asp:Label>
                                    <asp:Label ID="lblAccessRight" runat="server"></asp:Label>
                                    <asp:Label ID="lblAlphanumericOwner" runat="server"></asp:Label>
                                    <asp:DropDownList ID="UdfAlphanumericOwner" runat="server"></asp:DropDownList>
                                    <asp:Label ID="lblAlphanumericReadAccess" runat="server"></asp:Label>
                                    <asp:DropDownList ID="UdfAlphanumericReadAccess" runat="server"></asp:DropDownList>
                                    <asp:Label ID="lblCreationDetails1" runat="server"></asp:Label>
                                    <asp:Label ID="lblAlphanumericCreator" runat="server"></asp:Label>
                                    <asp:DropDownList ID="UdfAlphanumericCreator" runat="server"></asp:DropDownList>
                                    <asp:Label ID="lblAlphanumericRequestedBy" runat="server"></asp:Label>
                                    <asp:DropDownList ID="UdfAlphanumericRequestedBy" runat="server"></asp:DropDownList>
                                    <asp:Label ID="lblAlphanumericDescription" runat="server"></asp:Label>
                                    <asp:TextBox ID="UdfAlphanumericDescription" runat="server"></asp:TextBox>
                                    <asp:Label ID="UdfAlphanumericDescriptionLengthError" runat="server"></asp:Label>
                                    <asp:Panel ID="UdfFormulaPanel" runat="server"></asp:Panel>
                                    <asp:Label ID="UdfFormulaFormLabel" runat="server"></asp:Label>
                                    <asp:Table ID="Table5" runat="server">
                                      <asp:TableRow ID="TableRow19" runat="server">
                                        <asp:TableCell ID="TableCell25" runat="server">
                                          <vw:ImageLinkButton ID="UdfFormulaSubmitButton" runat="server"></vw:ImageLinkButton>
                                          <vw:ImageLinkButton ID="UdfFormulaCancelButton" runat="server" OnClick="UdfFormulaCancelButton_Click"></vw:ImageLinkButton>
                                          <asp:Table ID="Table6" runat="server">
                                            <asp:TableRow ID="TableRow20" runat="server">
                                              <asp:TableCell ID="TableCell26" runat="server">
                                                <asp:Label ID="lblFldProp44" runat="server"></asp:Label>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="TableRow21" runat="server">
                                              <asp:TableCell ID="TableCell27" runat="server">
                                                <asp:Label ID="lblParentFolder44" runat="server"></asp:Label>
                                              </asp:TableCell>
                                              <asp:TableCell ID="TableCell28" runat="server">
                                                <asp:TextBox ID="UdfFormulaParentFolder" runat="server"></asp:TextBox>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="TableRow22" runat="server">
                                              <asp:TableCell ID="TableCell29" runat="server">
                                                <asp:Label ID="lblFormulaName" runat="server"></asp:Label>
                                              </asp:TableCell>
                                              <asp:TableCell ID="TableCell30" runat="server">
                                                <asp:TextBox ID="UdfFormulaName" runat="server"></asp:TextBox>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="TableRow23" runat="server">
                                              <asp:TableCell ID="TableCell31" runat="server">
                                                <asp:Label ID="UdfFormulaDuplicateNameWarning" runat="server"></asp:Label>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="UdfFormulaAbEntrySettings" runat="server">
                                              <asp:TableCell ID="TableCell32" runat="server">
                                                <asp:Label ID="lblFldMaybeAdded44" runat="server"></asp:Label>
                                                <asp:CheckBox ID="UdfFormulaAddedToCompany" runat="server"></asp:CheckBox>
                                                <asp:CheckBox ID="UdfFormulaAddedToIndividual" runat="server"></asp:CheckBox>
                                                <asp:CheckBox ID="UdfFormulaAddedToContact" runat="server"></asp:CheckBox>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="TableRow24" runat="server">
                                              <asp:TableCell ID="TableCell33" runat="server">
                                                <asp:Label ID="UdfFormulaMustSelectClientType" runat="server"></asp:Label>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="FormulaRow1" runat="server">
                                              <asp:TableCell ID="TableCell50" runat="server">
                                                <asp:Button ID="btnInsertField" runat="server"></asp:Button>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="FormulaRow2" runat="server">
                                              <asp:TableCell ID="TableCell51" runat="server">
                                                <asp:Label ID="lblFormulaHeader" runat="server"></asp:Label>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="FormulaRow3" runat="server">
                                              <asp:TableCell ID="TableCell52" runat="server">
                                                <asp:TextBox ID="txtFormula" runat="server"></asp:TextBox>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="TableRow26" runat="server">
                                              <asp:TableCell ID="TableCell55" runat="server">
                                                <asp:Label ID="UdfFormulaProblem" runat="server"></asp:Label>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="TableRow25" runat="server">
                                              <asp:TableCell ID="TableCell34" runat="server">
                                                <asp:Label ID="Label7" runat="server"></asp:Label>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="FormulaRow4" runat="server">
                                              <asp:TableCell ID="TableCell53" runat="server">
                                                <asp:Label ID="lblFormulaReturnType" runat="server"></asp:Label>
                                              </asp:TableCell>
                                              <asp:TableCell ID="TableCell54" runat="server">
                                                <asp:DropDownList ID="UdfFormulaReturnType" runat="server"></asp:DropDownList>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="FormulaAttrEncryptedRow" runat="server">
                                              <asp:TableCell ID="TableCell35" runat="server">
                                                <asp:CheckBox ID="UdfFormulaEncrypted" runat="server"></asp:CheckBox>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="FormulaAttrInactiveRow" runat="server">
                                              <asp:TableCell ID="TableCell36" runat="server">
                                                <asp:CheckBox ID="UdfFormulaInactive" runat="server"></asp:CheckBox>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="FormulaAttrURL" runat="server">
                                              <asp:TableCell ID="TableCell83" runat="server">
                                                <asp:CheckBox ID="UdfFormulaUrl" runat="server"></asp:CheckBox>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="FormulaAttrInactive2Row" runat="server">
                                              <asp:TableCell ID="TableCell37" runat="server">
                                                <asp:Label ID="UdfFormulaInactiveError" runat="server"></asp:Label>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="FormulaAttrMaxCharsRow" runat="server">
                                              <asp:TableCell ID="TableCell38" runat="server">
                                                <asp:Label ID="lblFormulaMaximumCharacters" runat="server"></asp:Label>
                                                <asp:TextBox ID="UdfFormulaMaximumCharacters" runat="server"></asp:TextBox>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="FormulaAttrMaxChars2Row" runat="server">
                                              <asp:TableCell ID="TableCell39" runat="server">
                                                <asp:Label ID="UdfFormulaMaxCharsValidator" runat="server"></asp:Label>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="FormulaAttrDecPlacesRow" runat="server">
                                              <asp:TableCell ID="TableCell63" runat="server">
                                                <asp:CheckBox ID="UdfFormulaCurrency" runat="server"></asp:CheckBox>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="TableRow29" runat="server">
                                              <asp:TableCell ID="TableCell56" runat="server">
                                                <asp:Label ID="lblFormulaDecimalPlaces" runat="server"></asp:Label>
                                                <asp:TextBox ID="UdfFormulaDecimalPlaces" runat="server"></asp:TextBox>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="FormulaAttrDecPlaces2Row" runat="server">
                                              <asp:TableCell ID="TableCell57" runat="server">
                                                <asp:Label ID="UdfFormulaDecPlacesValidator" runat="server"></asp:Label>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="FormulaAttrInHotlistRow" runat="server">
                                              <asp:TableCell ID="TableCell58" runat="server">
                                                <asp:CheckBox ID="UdfFormulaIncludeInHotlist" runat="server"></asp:CheckBox>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="FormulaAttrAnnuallyRecurringEvent" runat="server">
                                              <asp:TableCell ID="TableCell59" runat="server">
                                                <asp:CheckBox ID="UdfFormulaAnnuallyRecurringEvent" runat="server"></asp:CheckBox>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="FormulaAttrRetainYear" runat="server">
                                              <asp:TableCell ID="TableCell60" runat="server">
                                                <asp:CheckBox ID="UdfFormulaRetainYear" runat="server"></asp:CheckBox>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="TableRow31" runat="server">
                                              <asp:TableCell ID="TableCell40" runat="server">
                                                <asp:Label ID="lblAccessRight44" runat="server"></asp:Label>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="TableRow32" runat="server">
                                              <asp:TableCell ID="TableCell41" runat="server">
                                                <asp:Label ID="lblFormulaOwner" runat="server"></asp:Label>
                                              </asp:TableCell>
                                              <asp:TableCell ID="TableCell42" runat="server">
                                                <asp:DropDownList ID="UdfFormulaOwner" runat="server"></asp:DropDownList>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="TableRow33" runat="server">
                                              <asp:TableCell ID="TableCell43" runat="server">
                                                <asp:Label ID="lblFormulaReadAccess" runat="server"></asp:Label>
                                              </asp:TableCell>
                                              <asp:TableCell ID="TableCell44" runat="server">
                                                <asp:DropDownList ID="UdfFormulaReadAccess" runat="server"></asp:DropDownList>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="TableRow34" runat="server">
                                              <asp:TableCell ID="TableCell45" runat="server">
                                                <asp:Label ID="lblCreationDetails44" runat="server"></asp:Label>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="TableRow35" runat="server">
                                              <asp:TableCell ID="TableCell46" runat="server">
                                                <asp:Label ID="lblFormulaCreator" runat="server"></asp:Label>
                                              </asp:TableCell>
                                              <asp:TableCell ID="TableCell47" runat="server">
                                                <asp:DropDownList ID="UdfFormulaCreator" runat="server"></asp:DropDownList>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="TableRow36" runat="server">
                                              <asp:TableCell ID="TableCell48" runat="server">
                                                <asp:Label ID="lblFormulaRequestedBy" runat="server"></asp:Label>
                                              </asp:TableCell>
                                              <asp:TableCell ID="TableCell49" runat="server">
                                                <asp:DropDownList ID="UdfFormulaRequestedBy" runat="server"></asp:DropDownList>
                                                <asp:Label ID="lblFormulaDescription" runat="server"></asp:Label>
                                                <asp:TextBox ID="UdfFormulaDescription" runat="server"></asp:TextBox>
                                                <asp:Label ID="UdfFormulaDescriptionLengthError" runat="server"></asp:Label>
                                                <asp:Panel ID="UdfNumericPanel" runat="server"></asp:Panel>
                                                <asp:Label ID="UdfNumericFormLabel" runat="server"></asp:Label>
                                                <vw:ImageLinkButton ID="UdfNumericSubmitButton" runat="server" OnClick="UdfNumericSubmitButton_Click"></vw:ImageLinkButton>
                                                <vw:ImageLinkButton ID="UdfNumericCancelButton" runat="server" OnClick="UdfNumericCancelButton_Click"></vw:ImageLinkButton>
                                                <asp:Label ID="lblFldProp1" runat="server"></asp:Label>
                                                <asp:Label ID="lblFolderName1" runat="server"></asp:Label>
                                                <asp:TextBox ID="UdfNumericParentFolder" runat="server"></asp:TextBox>
                                                <asp:Label ID="lblNumericName" runat="server"></asp:Label>
                                                <asp:TextBox ID="UdfNumericName" runat="server"></asp:TextBox>
                                                <asp:Label ID="UdfNumericDuplicateNameWarning" runat="server"></asp:Label>
                                                <asp:Label ID="lblFldMaybeAdded1" runat="server"></asp:Label>
                                                <asp:CheckBox ID="UdfNumericAddedToCompany" runat="server"></asp:CheckBox>
                                                <asp:CheckBox ID="UdfNumericAddedToIndividual" runat="server"></asp:CheckBox>
                                                <asp:CheckBox ID="UdfNumericAddedToContact" runat="server"></asp:CheckBox>
                                                <asp:Label ID="UdfNumericMustSelectClientType" runat="server"></asp:Label>
                                                <asp:Label ID="lblAttribute" runat="server"></asp:Label>
                                                <asp:CheckBox ID="UdfNumericInactive" runat="server" OnCheckedChanged="UdfNumericInactive_CheckedChanged"></asp:CheckBox>
                                                <asp:CheckBox ID="UdfNumericCurrency" runat="server"></asp:CheckBox>
                                                <asp:Label ID="UdfNumericInactiveError" runat="server"></asp:Label>
                                                <asp:Label ID="lblNumericDecimalPlaces" runat="server"></asp:Label>
                                                <asp:TextBox ID="UdfNumericDecimalPlaces" runat="server"></asp:TextBox>
                                                <asp:Label ID="UdfNumericDecPlacesValidator" runat="server"></asp:Label>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                            <asp:TableRow ID="UdfNumericAbEntrySettings" runat="server"></asp:TableRow>
                                            <asp:TableRow ID="TableRow30" runat="server">
                                              <asp:TableCell ID="TableCell68" runat="server">
                                                <asp:Label ID="UdfNumericMandatoryOptionsLabel" runat="server"></asp:Label>
                                              </asp:TableCell>
                                              <asp:TableCell ID="TableCell69" runat="server">
                                                <asp:HiddenField ID="UdfNumericSavedMandatoryOption" runat="server"></asp:HiddenField>
                                                <asp:Table ID="UdfNumericMandatoryConditionsTable" runat="server">
                                                  <asp:TableRow ID="TableRow39" runat="server">
                                                    <asp:TableCell ID="TableCell70" runat="server">
                                                      <asp:RadioButtonList ID="UdfNumericMandatoryOptions" runat="server" OnSelectedIndexChanged="UdfNumericMandatoryOptions_SelectedIndexChanged"></asp:RadioButtonList>
                                                    </asp:TableCell>
                                                    <asp:TableCell ID="TableCell71" runat="server">
                                                      <asp:Button ID="UdfNumericInsertFieldForMandatoryCondition" runat="server"></asp:Button>
                                                    </asp:TableCell>
                                                  </asp:TableRow>
                                                  <asp:TableRow ID="TableRow40" runat="server">
                                                    <asp:TableCell ID="TableCell72" runat="server">
                                                      <asp:TextBox ID="UdfNumericMandatoryFormulaText" runat="server"></asp:TextBox>
                                                      <asp:Label ID="UdfNumericMandatoryFormulaError" runat="server"></asp:Label>
                                                      <asp:Label ID="lblAccessRight1" runat="server"></asp:Label>
                                                      <asp:Label ID="lblNumericOwner" runat="server"></asp:Label>
                                                      <asp:DropDownList ID="UdfNumericOwner" runat="server"></asp:DropDownList>
                                                      <asp:Label ID="lblNumericReadAccess" runat="server"></asp:Label>
                                                      <asp:DropDownList ID="UdfNumericReadAccess" runat="server"></asp:DropDownList>
                                                      <asp:Label ID="lblCreationDetail" runat="server"></asp:Label>
                                                      <asp:Label ID="lblNumericCreator" runat="server"></asp:Label>
                                                      <asp:DropDownList ID="UdfNumericCreator" runat="server"></asp:DropDownList>
                                                      <asp:Label ID="lblNumericRequestedBy" runat="server"></asp:Label>
                                                      <asp:DropDownList ID="UdfNumericRequestedBy" runat="server"></asp:DropDownList>
                                                      <asp:Label ID="lblNumericDescription" runat="server"></asp:Label>
                                                      <asp:TextBox ID="UdfNumericDescription" runat="server"></asp:TextBox>
                                                      <asp:Label ID="UdfNumericDescriptionLengthError" runat="server"></asp:Label>
                                                      <asp:Panel ID="UdfDatePanel" runat="server"></asp:Panel>
                                                      <asp:Label ID="UdfDateFormLabel" runat="server"></asp:Label>
                                                      <vw:ImageLinkButton ID="UdfDateSubmitButton" runat="server" OnClick="UdfDateSubmitButton_Click"></vw:ImageLinkButton>
                                                      <vw:ImageLinkButton ID="UdfDateCancelButton" runat="server" OnClick="UdfDateCancelButton_Click"></vw:ImageLinkButton>
                                                      <asp:Label ID="lblFldProp2" runat="server"></asp:Label>
                                                      <asp:Label ID="lblFolderName2" runat="server"></asp:Label>
                                                      <asp:TextBox ID="UdfDateParentFolder" runat="server"></asp:TextBox>
                                                      <asp:Label ID="lblDateName" runat="server"></asp:Label>
                                                      <asp:TextBox ID="UdfDateName" runat="server"></asp:TextBox>
                                                      <asp:Label ID="UdfDateDuplicateNameWarning" runat="server"></asp:Label>
                                                      <asp:Label ID="lblFldMaybeAdded2" runat="server"></asp:Label>
                                                      <asp:CheckBox ID="UdfDateAddedToCompany" runat="server"></asp:CheckBox>
                                                      <asp:CheckBox ID="UdfDateAddedToIndividual" runat="server"></asp:CheckBox>
                                                      <asp:CheckBox ID="UdfDateAddedToContact" runat="server"></asp:CheckBox>
                                                    </asp:TableCell>
                                                  </asp:TableRow>
                                                  <asp:TableRow ID="UdfDateAbEntrySettings" runat="server"></asp:TableRow>
                                                  <asp:TableRow ID="TableRow1" runat="server">
                                                    <asp:TableCell ID="TableCell2" runat="server">
                                                      <asp:Label ID="UdfDateMustSelectClientType" runat="server"></asp:Label>
                                                      <asp:Label ID="lblAttribute2" runat="server"></asp:Label>
                                                      <asp:CheckBox ID="UdfDateIncludeInHotlist" runat="server"></asp:CheckBox>
                                                      <asp:CheckBox ID="UdfDateAnnuallyRecurringEvent" runat="server"></asp:CheckBox>
                                                      <asp:CheckBox ID="UdfDateRetainYear" runat="server"></asp:CheckBox>
                                                      <asp:CheckBox ID="UdfDateInactive" runat="server" OnCheckedChanged="UdfDateInactive_CheckedChanged"></asp:CheckBox>
                                                      <asp:Label ID="UdfDateInactiveError" runat="server"></asp:Label>
                                                    </asp:TableCell>
                                                  </asp:TableRow>
                                                  <asp:TableRow ID="TableRow41" runat="server">
                                                    <asp:TableCell ID="TableCell73" runat="server">
                                                      <asp:Label ID="UdfDateMandatoryOptionsLabel" runat="server"></asp:Label>
                                                    </asp:TableCell>
                                                    <asp:TableCell ID="TableCell74" runat="server">
                                                      <asp:HiddenField ID="UdfDateSavedMandatoryOption" runat="server"></asp:HiddenField>
                                                      <asp:Table ID="UdfDateMandatoryConditionsTable" runat="server">
                                                        <asp:TableRow ID="TableRow42" runat="server">
                                                          <asp:TableCell ID="TableCell75" runat="server">
                                                            <asp:RadioButtonList ID="UdfDateMandatoryOptions" runat="server" OnSelectedIndexChanged="UdfDateMandatoryOptions_SelectedIndexChanged"></asp:RadioButtonList>
                                                          </asp:TableCell>
                                                          <asp:TableCell ID="TableCell76" runat="server">
                                                            <asp:Button ID="UdfDateInsertFieldForMandatoryCondition" runat="server"></asp:Button>
                                                          </asp:TableCell>
                                                        </asp:TableRow>
                                                        <asp:TableRow ID="TableRow43" runat="server">
                                                          <asp:TableCell ID="TableCell77" runat="server">
                                                            <asp:TextBox ID="UdfDateMandatoryFormulaText" runat="server"></asp:TextBox>
                                                            <asp:Label ID="UdfDateMandatoryFormulaError" runat="server"></asp:Label>
                                                            <asp:Label ID="lblAccessRight2" runat="server"></asp:Label>
                                                            <asp:Label ID="lblDateOwner" runat="server"></asp:Label>
                                                            <asp:DropDownList ID="UdfDateOwner" runat="server"></asp:DropDownList>
                                                            <asp:Label ID="lblDateReadAccess" runat="server"></asp:Label>
                                                            <asp:DropDownList ID="UdfDateReadAccess" runat="server"></asp:DropDownList>
                                                            <asp:Label ID="lblCreationDetails2" runat="server"></asp:Label>
                                                            <asp:Label ID="lblDateCreator" runat="server"></asp:Label>
                                                            <asp:DropDownList ID="UdfDateCreator" runat="server"></asp:DropDownList>
                                                            <asp:Label ID="lblDateRequestedBy" runat="server"></asp:Label>
                                                            <asp:DropDownList ID="UdfDateRequestedBy" runat="server"></asp:DropDownList>
                                                            <asp:Label ID="lblDateDescription" runat="server"></asp:Label>
                                                            <asp:TextBox ID="UdfDateDescription" runat="server"></asp:TextBox>
                                                            <asp:Label ID="UdfDateDescriptionLengthError" runat="server"></asp:Label>
                                                            <asp:Panel ID="UdfAgePanel" runat="server"></asp:Panel>
                                                            <asp:Label ID="UdfAgeFormLabel" runat="server"></asp:Label>
                                                            <vw:ImageLinkButton ID="UdfAgeSubmitButton" runat="server" OnClick="UdfAgeSubmitButton_Click"></vw:ImageLinkButton>
                                                            <vw:ImageLinkButton ID="UdfAgeCancelButton" runat="server" OnClick="UdfAgeCancelButton_Click"></vw:ImageLinkButton>
                                                            <asp:Label ID="lblFldPropAge" runat="server"></asp:Label>
                                                            <asp:Label ID="lblFolderNameAge" runat="server"></asp:Label>
                                                            <asp:TextBox ID="UdfAgeParentFolder" runat="server"></asp:TextBox>
                                                            <asp:Label ID="lblAgeName" runat="server"></asp:Label>
                                                            <asp:TextBox ID="UdfAgeName" runat="server"></asp:TextBox>
                                                            <asp:Label ID="lblAgeDateField" runat="server"></asp:Label>
                                                            <asp:TextBox ID="UdfAgeDateField" runat="server"></asp:TextBox>
                                                            <asp:Button ID="btnAgeInsertField" runat="server"></asp:Button>
                                                            <asp:Label ID="UdfAgeDuplicateNameWarning" runat="server"></asp:Label>
                                                            <asp:Label ID="lblFldMaybeAddedAge" runat="server"></asp:Label>
                                                            <asp:CheckBox ID="UdfAgeAddedToCompany" runat="server"></asp:CheckBox>
                                                            <asp:CheckBox ID="UdfAgeAddedToIndividual" runat="server"></asp:CheckBox>
                                                            <asp:CheckBox ID="UdfAgeAddedToContact" runat="server"></asp:CheckBox>
                                                            <asp:Label ID="UdfAgeMustSelectClientType" runat="server"></asp:Label>
                                                            <asp:Label ID="lblAttributeAge" runat="server"></asp:Label>
                                                            <asp:Label ID="lblUdfAgeCalcmethod" runat="server"></asp:Label>
                                                            <asp:DropDownList ID="UdfAgeCalcMethod" runat="server"></asp:DropDownList>
                                                            <asp:Label ID="lblUdfAgeFormat" runat="server"></asp:Label>
                                                            <asp:DropDownList ID="UdfAgeFormat" runat="server"></asp:DropDownList>
                                                            <asp:CheckBox ID="UdfAgeInactive" runat="server"></asp:CheckBox>
                                                            <asp:Label ID="lblAccessRightAge" runat="server"></asp:Label>
                                                            <asp:Label ID="lblAgeOwner" runat="server"></asp:Label>
                                                            <asp:DropDownList ID="UdfAgeOwner" runat="server"></asp:DropDownList>
                                                            <asp:Label ID="lblAgeReadAccess" runat="server"></asp:Label>
                                                            <asp:DropDownList ID="UdfAgeReadAccess" runat="server"></asp:DropDownList>
                                                            <asp:Label ID="lblCreationDetailsAge" runat="server"></asp:Label>
                                                            <asp:Label ID="lblAgeCreator" runat="server"></asp:Label>
                                                            <asp:DropDownList ID="UdfAgeCreator" runat="server"></asp:DropDownList>
                                                            <asp:Label ID="lblAgeRequestedBy" runat="server"></asp:Label>
                                                            <asp:DropDownList ID="UdfAgeRequestedBy" runat="server"></asp:DropDownList>
                                                            <asp:Label ID="lblAgeDescription" runat="server"></asp:Label>
                                                            <asp:TextBox ID="UdfAgeDescription" runat="server"></asp:TextBox>
                                                            <asp:Label ID="UdfAgeDescriptionLengthError" runat="server"></asp:Label>
                                                            <asp:Panel ID="UdfTablePanel" runat="server"></asp:Panel>
                                                            <asp:Label ID="UdfTableFormLabel" runat="server"></asp:Label>
                                                            <vw:ImageLinkButton ID="UdfTableSubmitButton" runat="server" OnClick="UdfTableSubmitButton_Click"></vw:ImageLinkButton>
                                                            <vw:ImageLinkButton ID="UdfTableCancelButton" runat="server" OnClick="UdfTableCancelButton_Click"></vw:ImageLinkButton>
                                                            <asp:Label ID="lblFldProp3" runat="server"></asp:Label>
                                                            <asp:Label ID="lblFolderName3" runat="server"></asp:Label>
                                                            <asp:TextBox ID="UdfTableParentFolder" runat="server"></asp:TextBox>
                                                            <asp:Label ID="lblTableName" runat="server"></asp:Label>
                                                            <asp:TextBox ID="UdfTableName" runat="server"></asp:TextBox>
                                                            <asp:Label ID="UdfTableDuplicateNameWarning" runat="server"></asp:Label>
                                                            <asp:Label ID="lblFldMaybeAdded3" runat="server"></asp:Label>
                                                            <asp:CheckBox ID="UdfTableAddedToCompany" runat="server"></asp:CheckBox>
                                                            <asp:CheckBox ID="UdfTableAddedToIndividual" runat="server"></asp:CheckBox>
                                                            <asp:CheckBox ID="UdfTableAddedToContact" runat="server"></asp:CheckBox>
                                                          </asp:TableCell>
                                                        </asp:TableRow>
                                                        <asp:TableRow ID="UdfAgeAbEntrySettings" runat="server"></asp:TableRow>
                                                        <asp:TableRow ID="UdfTableAbEntrySettings" runat="server"></asp:TableRow>
                                                        <asp:TableRow ID="TableRow2" runat="server">
                                                          <asp:TableCell ID="TableCell3" runat="server">
                                                            <asp:Label ID="UdfTableMustSelectClientType" runat="server"></asp:Label>
                                                            <asp:Label ID="lblAttribute3" runat="server"></asp:Label>
                                                            <asp:CheckBox ID="UdfTableSingleSelection" runat="server"></asp:CheckBox>
                                                            <asp:CheckBox ID="UdfTableInactive" runat="server" OnCheckedChanged="UdfTableInactive_CheckedChanged"></asp:CheckBox>
                                                            <asp:Label ID="UdfTableInactiveError" runat="server"></asp:Label>
                                                          </asp:TableCell>
                                                        </asp:TableRow>
                                                        <asp:TableRow ID="TableRow44" runat="server">
                                                          <asp:TableCell ID="TableCell78" runat="server">
                                                            <asp:Label ID="UdfTableMandatoryOptionsLabel" runat="server"></asp:Label>
                                                          </asp:TableCell>
                                                          <asp:TableCell ID="TableCell79" runat="server">
                                                            <asp:HiddenField ID="UdfTableSavedMandatoryOption" runat="server"></asp:HiddenField>
                                                            <asp:Table ID="UdfTableMandatoryConditionsTable" runat="server">
                                                              <asp:TableRow ID="TableRow45" runat="server">
                                                                <asp:TableCell ID="TableCell80" runat="server">
                                                                  <asp:RadioButtonList ID="UdfTableMandatoryOptions" runat="server" OnSelectedIndexChanged="UdfTableMandatoryOptions_SelectedIndexChanged"></asp:RadioButtonList>
                                                                </asp:TableCell>
                                                                <asp:TableCell ID="TableCell81" runat="server">
                                                                  <asp:Button ID="UdfTableInsertFieldForMandatoryCondition" runat="server"></asp:Button>
                                                                </asp:TableCell>
                                                              </asp:TableRow>
                                                              <asp:TableRow ID="TableRow46" runat="server">
                                                                <asp:TableCell ID="TableCell82" runat="server">
                                                                  <asp:TextBox ID="UdfTableMandatoryFormulaText" runat="server"></asp:TextBox>
                                                                  <asp:Label ID="UdfTableMandatoryFormulaError" runat="server"></asp:Label>
                                                                  <asp:Label ID="lblAccessRight3" runat="server"></asp:Label>
                                                                  <asp:Label ID="lblTableOwner" runat="server"></asp:Label>
                                                                  <asp:DropDownList ID="UdfTableOwner" runat="server"></asp:DropDownList>
                                                                  <asp:Label ID="lblTableReadAccess" runat="server"></asp:Label>
                                                                  <asp:DropDownList ID="UdfTableReadAccess" runat="server"></asp:DropDownList>
                                                                  <asp:Label ID="lblCreationDetails3" runat="server"></asp:Label>
                                                                  <asp:Label ID="lblTableCreator" runat="server"></asp:Label>
                                                                  <asp:DropDownList ID="UdfTableCreator" runat="server"></asp:DropDownList>
                                                                  <asp:Label ID="lblTableRequestedBy" runat="server"></asp:Label>
                                                                  <asp:DropDownList ID="UdfTableRequestedBy" runat="server"></asp:DropDownList>
                                                                  <asp:Label ID="lblTableDescription" runat="server"></asp:Label>
                                                                  <asp:TextBox ID="UdfTableDescription" runat="server"></asp:TextBox>
                                                                  <asp:Label ID="UdfTableDescriptionLengthError" runat="server"></asp:Label>
                                                                  <asp:Panel ID="UdfYesNoPanel" runat="server"></asp:Panel>
                                                                  <asp:Label ID="UdfYesNoFormLabel" runat="server"></asp:Label>
                                                                  <asp:Table ID="Table1" runat="server">
                                                                    <asp:TableRow ID="TableRow3" runat="server">
                                                                      <asp:TableCell ID="TableCell1" runat="server">
                                                                        <vw:ImageLinkButton ID="UdfYesNoSubmitButton" runat="server" OnClick="UdfYesNoSubmitButton_Click"></vw:ImageLinkButton>
                                                                        <vw:ImageLinkButton ID="UdfYesNoCancelButton" runat="server" OnClick="UdfYesNoCancelButton_Click"></vw:ImageLinkButton>
                                                                        <asp:Table ID="Table4" runat="server">
                                                                          <asp:TableRow ID="TableRow4" runat="server">
                                                                            <asp:TableCell ID="TableCell4" runat="server">
                                                                              <asp:Label ID="lblFldProp4" runat="server"></asp:Label>
                                                                            </asp:TableCell>
                                                                          </asp:TableRow>
                                                                          <asp:TableRow ID="TableRow5" runat="server">
                                                                            <asp:TableCell ID="TableCell5" runat="server">
                                                                              <asp:Label ID="lblFolderName5" runat="server"></asp:Label>
                                                                            </asp:TableCell>
                                                                            <asp:TableCell ID="TableCell6" runat="server">
                                                                              <asp:TextBox ID="UdfYesNoParentFolder" runat="server"></asp:TextBox>
                                                                            </asp:TableCell>
                                                                          </asp:TableRow>
                                                                          <asp:TableRow ID="TableRow6" runat="server">
                                                                            <asp:TableCell ID="TableCell7" runat="server">
                                                                              <asp:Label ID="lblYesNoName" runat="server"></asp:Label>
                                                                            </asp:TableCell>
                                                                            <asp:TableCell ID="TableCell8" runat="server">
                                                                              <asp:TextBox ID="UdfYesNoName" runat="server"></asp:TextBox>
                                                                            </asp:TableCell>
                                                                          </asp:TableRow>
                                                                          <asp:TableRow ID="TableRow7" runat="server">
                                                                            <asp:TableCell ID="TableCell9" runat="server">
                                                                              <asp:Label ID="UdfYesNoDuplicateNameWarning" runat="server"></asp:Label>
                                                                            </asp:TableCell>
                                                                          </asp:TableRow>
                                                                          <asp:TableRow ID="UdfYesNoAbEntrySettings" runat="server">
                                                                            <asp:TableCell ID="TableCell10" runat="server">
                                                                              <asp:Label ID="Label6" runat="server"></asp:Label>
                                                                              <asp:CheckBox ID="UdfYesNoAddedToCompany" runat="server"></asp:CheckBox>
                                                                              <asp:CheckBox ID="UdfYesNoAddedToIndividual" runat="server"></asp:CheckBox>
                                                                              <asp:CheckBox ID="UdfYesNoAddedToContact" runat="server"></asp:CheckBox>
                                                                            </asp:TableCell>
                                                                          </asp:TableRow>
                                                                          <asp:TableRow ID="TableRow8" runat="server">
                                                                            <asp:TableCell ID="TableCell11" runat="server">
                                                                              <asp:Label ID="UdfYesNoMustSelectClientType" runat="server"></asp:Label>
                                                                            </asp:TableCell>
                                                                          </asp:TableRow>
                                                                          <asp:TableRow ID="TableRow9" runat="server">
                                                                            <asp:TableCell ID="TableCell12" runat="server">
                                                                              <asp:Label ID="lblAttribute4" runat="server"></asp:Label>
                                                                            </asp:TableCell>
                                                                          </asp:TableRow>
                                                                          <asp:TableRow ID="TableRow27" runat="server">
                                                                            <asp:TableCell ID="TableCell61" runat="server">
                                                                              <asp:CheckBox ID="UdfYesNoMandatory" runat="server"></asp:CheckBox>
                                                                            </asp:TableCell>
                                                                          </asp:TableRow>
                                                                          <asp:TableRow ID="TableRow10" runat="server">
                                                                            <asp:TableCell ID="TableCell13" runat="server">
                                                                              <asp:CheckBox ID="UdfYesNoInactive" runat="server"></asp:CheckBox>
                                                                            </asp:TableCell>
                                                                          </asp:TableRow>
                                                                          <asp:TableRow ID="TableRow11" runat="server">
                                                                            <asp:TableCell ID="TableCell14" runat="server">
                                                                              <asp:Label ID="UdfYesNoInactiveError" runat="server"></asp:Label>
                                                                            </asp:TableCell>
                                                                          </asp:TableRow>
                                                                          <asp:TableRow ID="TableRow12" runat="server">
                                                                            <asp:TableCell ID="TableCell15" runat="server">
                                                                              <asp:Label ID="lblAccessRight4" runat="server"></asp:Label>
                                                                            </asp:TableCell>
                                                                          </asp:TableRow>
                                                                          <asp:TableRow ID="TableRow13" runat="server">
                                                                            <asp:TableCell ID="TableCell16" runat="server">
                                                                              <asp:Label ID="lblYesNoOwner" runat="server"></asp:Label>
                                                                            </asp:TableCell>
                                                                            <asp:TableCell ID="TableCell17" runat="server">
                                                                              <asp:DropDownList ID="UdfYesNoOwner" runat="server"></asp:DropDownList>
                                                                            </asp:TableCell>
                                                                          </asp:TableRow>
                                                                          <asp:TableRow ID="TableRow14" runat="server">
                                                                            <asp:TableCell ID="TableCell18" runat="server">
                                                                              <asp:Label ID="lblYesNoReadAccess" runat="server"></asp:Label>
                                                                            </asp:TableCell>
                                                                            <asp:TableCell ID="TableCell19" runat="server">
                                                                              <asp:DropDownList ID="UdfYesNoReadAccess" runat="server"></asp:DropDownList>
                                                                            </asp:TableCell>
                                                                          </asp:TableRow>
                                                                          <asp:TableRow ID="TableRow15" runat="server">
                                                                            <asp:TableCell ID="TableCell20" runat="server">
                                                                              <asp:Label ID="lblCreationDetails4" runat="server"></asp:Label>
                                                                            </asp:TableCell>
                                                                          </asp:TableRow>
                                                                          <asp:TableRow ID="TableRow16" runat="server">
                                                                            <asp:TableCell ID="TableCell21" runat="server">
                                                                              <asp:Label ID="lblYesNoCreator" runat="server"></asp:Label>
                                                                            </asp:TableCell>
                                                                            <asp:TableCell ID="TableCell22" runat="server">
                                                                              <asp:DropDownList ID="UdfYesNoCreator" runat="server"></asp:DropDownList>
                                                                            </asp:TableCell>
                                                                          </asp:TableRow>
                                                                          <asp:TableRow ID="TableRow17" runat="server">
                                                                            <asp:TableCell ID="TableCell23" runat="server">
                                                                              <asp:Label ID="lblYesNoRequestedBy" runat="server"></asp:Label>
                                                                            </asp:TableCell>
                                                                            <asp:TableCell ID="TableCell24" runat="server">
                                                                              <asp:DropDownList ID="UdfYesNoRequestedBy" runat="server"></asp:DropDownList>
                                                                              <asp:Label ID="lblYesNoDescription" runat="server"></asp:Label>
                                                                              <asp:TextBox ID="UdfYesNoDescription" runat="server"></asp:TextBox>
                                                                              <asp:Label ID="UdfYesNoDescriptionLengthError" runat="server"></asp:Label>
                                                                              <asp:Panel ID="UdfFolderPanel" runat="server"></asp:Panel>
                                                                              <asp:Label ID="UdfFolderFormLabel" runat="server"></asp:Label>
                                                                              <vw:ImageLinkButton ID="UdfFolderSubmitButton" runat="server" OnClick="UdfFolderSubmitButton_Click"></vw:ImageLinkButton>
                                                                              <vw:ImageLinkButton ID="UdfFolderCancelButton" runat="server" OnClick="UdfFolderCancelButton_Click"></vw:ImageLinkButton>
                                                                              <asp:Label ID="lblFolderProp" runat="server"></asp:Label>
                                                                              <asp:Label ID="lblParentFolder" runat="server"></asp:Label>
                                                                              <asp:TextBox ID="UdfFolderParentFolder" runat="server"></asp:TextBox>
                                                                              <asp:Label ID="lblFolderName4" runat="server"></asp:Label>
                                                                              <asp:TextBox ID="UdfFolderName" runat="server"></asp:TextBox>
                                                                              <asp:CheckBox ID="UdfFolderInactive" runat="server"></asp:CheckBox>
                                                                              <input type="hidden" id="UdfFolderContainsMandatoryFlag" runat="server" />
                                                                              <asp:Label ID="UdfFolderContainsMandatoryError" runat="server"></asp:Label>
                                                                              <asp:Label ID="UdfFolderDuplicateNameWarning" runat="server"></asp:Label>
                                                                              <asp:Panel ID="UdfMoveToPanel" runat="server"></asp:Panel>
                                                                              <asp:Label ID="UdfMoveToFormLabel" runat="server"></asp:Label>
                                                                              <vw:ImageLinkButton ID="UdfMoveToSubmitButton" runat="server"></vw:ImageLinkButton>
                                                                              <vw:ImageLinkButton ID="UdfMoveToCancelButton" runat="server"></vw:ImageLinkButton>
                                                                              <asp:Label ID="lblFldProp5" runat="server"></asp:Label>
                                                                              <asp:Label ID="lblMoveToName" runat="server"></asp:Label>
                                                                              <asp:TextBox ID="UdfMoveToName" runat="server"></asp:TextBox>
                                                                              <asp:Label ID="lblFolder" runat="server"></asp:Label>
                                                                              <asp:DropDownList ID="UdfMoveToFolder" runat="server"></asp:DropDownList>
                                                                              <input type="hidden" id="UdfMoveToMandatory" runat="server" />
                                                                              <asp:Label ID="UdfMoveToWarning" runat="server"></asp:Label>
                                                                            </asp:TableCell>
                                                                          </asp:TableRow>
                                                                          <asp:TableRow ID="TableRow18" runat="server"></asp:TableRow>
                                                                        </asp:Table>
                                                                      </asp:TableCell>
                                                                    </asp:TableRow>
                                                                  </asp:Table>
                                                                </asp:TableCell>
                                                              </asp:TableRow>
                                                            </asp:Table>
                                                          </asp:TableCell>
                                                        </asp:TableRow>
                                                      </asp:Table>
                                                    </asp:TableCell>
                                                  </asp:TableRow>
                                                </asp:Table>
                                              </asp:TableCell>
                                            </asp:TableRow>
                                          </asp:Table>
                                        </asp:TableCell>
                                      </asp:TableRow>
                                    </asp:Table>
                                  </asp:TableCell>
                                </asp:TableRow>
                              </asp:Table>
                            </asp:TableCell>
                          </asp:TableRow>
                        </asp:Table>
                        <vw:ImageLinkButton ID="UdfAlphanumericSubmitButton" runat="server"></vw:ImageLinkButton>
                        <vw:ImageLinkButton ID="UdfAlphanumericCancelButton" runat="server" OnClick="UdfAlphanumericCancelButton_Click"></vw:ImageLinkButton>
                        <asp:Label ID="lblFldProp" runat="server"></asp:Label>
                        <asp:Label ID="lblFolderName" runat="server"></asp:Label>
                        <asp:TextBox ID="UdfAlphanumericParentFolder" runat="server"></asp:TextBox>
                        <asp:Label ID="lblAlphanumericName" runat="server"></asp:Label>
                        <asp:TextBox ID="UdfAlphanumericName" runat="server"></asp:TextBox>
                        <asp:Label ID="UdfAlphanumericDuplicateNameWarning" runat="server"></asp:Label>
                        <asp:Label ID="lblFldMaybeAdded" runat="server"></asp:Label>
                        <asp:CheckBox ID="UdfAlphanumericAddedToCompany" runat="server"></asp:CheckBox>
                        <asp:CheckBox ID="UdfAlphanumericAddedToIndividual" runat="server"></asp:CheckBox>
                        <asp:CheckBox ID="UdfAlphanumericAddedToContact" runat="server"></asp:CheckBox>
                        <asp:Label ID="UdfAlphanumericMustSelectClientType" runat="server"></asp:Label>
                        <asp:Label ID="Label1" runat="server"></asp:Label>
                        <asp:CheckBox ID="UdfAlphanumericEncrypted" runat="server"></asp:CheckBox>
                        <asp:CheckBox ID="UdfAlphanumericInactive" runat="server" OnCheckedChanged="UdfAlphanumericInactive_CheckedChanged"></asp:CheckBox>
                        <asp:Label ID="UdfAlphanumericInactiveError" runat="server"></asp:Label>
                        <asp:CheckBox ID="UdfAlphanumericUrl" runat="server"></asp:CheckBox>
                        <asp:Label ID="lblAlphanumericMaximumCharacters" runat="server"></asp:Label>
                        <asp:HiddenField ID="UdfAlphanumericMaximumCharactersTemp" runat="server"></asp:HiddenField>
                        <asp:TextBox ID="UdfAlphanumericMaximumCharacters" runat="server"></asp:TextBox>
                        <asp:Label ID="UdfAlphanumericMaxCharsValidator" runat="server"></asp:Label>
                      </asp:View>
                    </asp:MultiView>
                  </asp:View>
                </asp:MultiView>
              </asp:View>
            </asp:MultiView>
          </asp:View>
        </asp:MultiView>
      </asp:View>
    </asp:MultiView>
</asp:Content>
