/*
 * Holds the declarations behind a preferences administration page built on ASP.NET Web Forms.
 * These are two separator characters, session-key strings, audit table names and module ids, and a
 * protected field for each named server control. The control fields are grouped by section, from
 * address book through security. Most list sections repeat one shape: a tree or grid between two
 * mirrored MultiViews of delete and confirm buttons, plus a form panel with submit and cancel. A
 * new page object serves each request, so only values put into session or view state outlast a
 * postback. The string constants are the keys for those session values.
 */
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using RenvaZa;

namespace RenvaZa {
public partial class Content_Preferences : RenvaZa.MaxAdminContentPage
{
    /// <summary>
    /// A char, so any text split on it breaks at every comma, and a value that itself contains a
    /// comma comes apart into extra pieces. For example, splitting "A1,B2" gives two pieces, "A1"
    /// and "B2".
    /// </summary>
    private const char CODEKEYPAIRSEPARATOR = ',';
    /// <summary>
    /// Differs from the comma above, so a list split on '|' can hold comma-joined pairs inside each
    /// piece. For example, "1,a|2,b" splits on '|' into "1,a" and "2,b", and each of those splits
    /// on ',' into two parts. Swapping the two characters would change every such split.
    /// </summary>
    private const char CHECKEDNODESSEPARATOR = '|';

    /// <summary>
    /// Private and without an initializer, so it is null until code in this class assigns it.
    /// Unlike the protected control fields below, nothing outside this class can reach it.
    /// </summary>
    private HiddenField CurrentKeyFieldList;

    #region Address book categories and options variables ...

    // Provide a key for the key/value pair session var that this
    // page uses to hold the ABCategories object.
    private const string ABCategoriesSessionVarID = "ABCategoriesStorage";
    // Provide a key for the key/value pair session var that this
    // page uses to hold the Camp Preferences object.
    private const string CampPreferencesSessionVarID = "CampaignPrefsStorage";

    #endregion

    #region Opportunities variables...

    // Provide a key for the key/value pair session var that this
    // page uses to hold the Opp ABCategories object.
    private const string OppPreferencesSessionVarID = "OpportunityPrefsStorage";

    /// <summary>
    /// Session state is shared by every page of one user's session, so each key string must stay
    /// unique there; within this class all the key strings differ. This key and the next differ
    /// from the customer-service monitoring pair only by the Opp prefix, which keeps the two sets
    /// of entries apart.
    /// </summary>
    private const string OppMonitoringSelectedUsersSessionID = "__OppMonitoringSelectedUsersSessionID";
    /// <summary>
    /// Renaming this string would leave any value already stored under the old text unreachable for
    /// sessions still open, since the entry is found by its key text.
    /// </summary>
    private const string OppMonitoringAvailableUsersSessionID = "__OppMonitoringAvailableUsersSessionID";

    /// <summary>
    /// A page instance lives for one request, so this list starts as null on every postback and
    /// anything it held before is gone. Whatever must survive between requests has to be kept under
    /// a session or view-state entry instead.
    /// </summary>
    private ArrayList OppCandidateList = null;

    #endregion

    #region Customer Service variables...

    // Provide a key for the key/value pair session var that this
    // page uses to hold the CS ABCategories object.
    private const string CSPreferencesSessionVarID = "CSPrefsStorage";

    // Provide a key for the key/value pair session var that this
    // page uses to hold a node's code while the confirmation form
    // which involves the code is displayed to the user.
    private const string CSPreferencesStatusNodeCode = "CSPreferencesStatusNodeCode";

    /// <summary>
    /// The customer-service counterparts of the Opp monitoring keys. The leading double underscore
    /// is part of the key text, and the entry matches only this exact string.
    /// </summary>
    private const string MonitoringSelectedUsersSessionID = "__MonitoringSelectedUsersSessionID";
    private const string MonitoringAvailableUsersSessionID = "__MonitoringAvailableUsersSessionID";

    /// <summary>
    /// Like OppCandidateList, it is declared null and starts over on each request, since the page
    /// object does not carry it across postbacks.
    /// </summary>
    private ArrayList CandidateList = null;

    #endregion

    #region Maintenance variables...

    // Provide a key for the key/value pair session var that this 
    // page uses to hold the System Fields object.
    private const string SystemFieldsSessionVarID = "SystemFieldsStorage";

    // Provide a key for the key/value pair session var that this 
    // page uses to hold the Locations And Resources object.
    private const string LocResSessionVarID = "LocResSessionVarID";

    #endregion

    #region Key Fileds...

    /// <summary>
    /// Each session key here is a compile-time constant. Because they are private, every use is in
    /// this class and a rename touches only this line, but values stored under the old text in live
    /// sessions would no longer be found.
    /// </summary>
    private const string KeyFieldsSessionVarID = "KeyFieldsStorage";

    // Base on the expand/collapse mode of the keyfields list, will use different action panel.
    const string KFDetailsVisibleStateSessionId = "__KFDetailsVisibleState";
    /// <summary>
    /// Has no access modifier, like the key above it, so C# makes both private members of the
    /// class. The index it names is held under a session key rather than in this page object, which
    /// is rebuilt on each request.
    /// </summary>
    const string KFSelectedKFIndexSessionId = "__KFSelectedKFIndexSessionId";

    #endregion

    #region Email Server Variables...
    /// <summary>
    /// Only the name of a session entry, not a password value. The doc comment below pairs it with
    /// a host entry, so the two entries belong together, and a change to one should be matched in
    /// the other.
    /// </summary>
    private const string SMTPServerPassword = "SMTPServerPassword";
    /// <summary>
    /// The session key of the SMTP server the password kept under SMTPServerPassword is stored for.
    /// </summary>
    private const string SMTPServerPasswordHost = "SMTPServerPasswordHost";

    #endregion

    /// <summary>
    /// No access modifier and no initializer, so it is private and null until this class sets it.
    /// Any call through it before then throws NullReferenceException.
    /// </summary>
    StrResourceMgr m_StrResMgr;
    /// <summary>
    /// Database table names kept as plain strings, so a typo is not caught by the compiler, only
    /// where the text is used. Three of these constants share a prefix with the three module ids
    /// below (ABENTRY, OPPORTUNITIES, CSCASE). The user-field, access-rights, notes and documents
    /// tables have no id in this class.
    /// </summary>
    private const string ABENTRY_AUDIT_TABLE = "AMGR_Client_Tbl";
    private const string OPPORTUNITIES_AUDIT_TABLE = "AMGR_Opportunity_Tbl";
    private const string CSCASE_AUDIT_TABLE = "AMGR_CSCases_Tbl";
    private const string UDF_AUDIT_TABLE = "AMGR_User_Fields_Tbl";
    private const string ACCOUNT_MANAGER_AUDIT_TABLE = "ADMN_RecordAccessRights";
    private const string NOTES_AUDIT_TABLE = "AMGR_Notes_Tbl";
    private const string DOCUMENTS_AUDIT_TABLE = "AMGR_Letters_Tbl";
    //Audit location Id
    private const int ABENTRY_AUDIT_MODULE = 1;
    /// <summary>
    /// Only 1, 2 and 5 are declared as module ids in this class; no constant here takes 3 or 4.
    /// </summary>
    private const int OPPORTUNITIES_AUDIT_MODULE = 2;
    /// <summary>
    /// Being const, 5 is copied into each place that uses it at compile time, so changing it takes
    /// effect only when this class is rebuilt.
    /// </summary>
    private const int CSCASE_AUDIT_MODULE = 5;

    #region Page controls

    /// <summary>
    /// ASP.NET AJAX allows one ScriptManager per page, and every UpdatePanel declared below needs
    /// it present before partial postbacks can work.
    /// </summary>
    protected ScriptManager ScrManager;
    /// <summary>
    /// Like every protected control field below, it is assigned by the page framework from the
    /// control whose ID matches the field name. Renaming either side alone leaves the field null. A
    /// PlaceHolder renders no markup of its own, only its child controls.
    /// </summary>
    protected PlaceHolder ScriptPlaceHolder;
    /// <summary>
    /// An HtmlInputHidden posts its Value back as plain text, so after a postback it holds whatever
    /// text the browser sent.
    /// </summary>
    protected HtmlInputHidden CurrentSelectedTreeNodeValuePath;
    /// <summary>
    /// These hidden inputs, like the one above, keep their Value across postbacks only because the
    /// browser sends it back with the form.
    /// </summary>
    protected HtmlInputHidden HidEntityType;
    protected HtmlInputHidden HiddenHosteSmtp;
    protected HtmlInputHidden HiddenInvalidEmail;
    /// <summary>
    /// Content inside an UpdatePanel is re-rendered on an asynchronous postback only when that
    /// panel updates. Controls outside it keep what the browser already shows.
    /// </summary>
    protected UpdatePanel TitlePanel;
    protected Image SectionImage;
    protected Label SectionTitle;
    protected Label SectionSubTitle;
    /// <summary>
    /// A MultiView renders only its active View. ActiveViewIndex -1 renders none, and an index
    /// beyond the last View throws ArgumentOutOfRangeException.
    /// </summary>
    protected MultiView PreferencesMultiView;
    protected View HomePage;
    protected Table HomePageTable;

    // Address book
    protected View AddressBookView;
    protected Controls_PageTabs pgtAddrPrefs;
    /// <summary>
    /// Setting a MultiView's active view hides the other views at render time, but their controls
    /// stay in the control tree and keep their view state.
    /// </summary>
    protected MultiView mtvAddrBookPrefs;
    protected View vueAddrBookCategories;
    protected UpdatePanel MainAddressBookForm;
    protected Panel MainAddressBookPanel;
    protected HtmlGenericControl lblCategory;
    /// <summary>
    /// The views declared after it are a delete view, holding the delete button and a no-selection
    /// label, and a confirm view, holding a confirm label with Yes and No buttons.
    /// </summary>
    protected MultiView DeleteABCategoryMultiView;
    protected View DeleteAbCategoryView;
    protected Valraria.Web.UI.ImageLinkButton DeleteAbCategoryButton;
    protected Label DeleteAbNoItemSelected;
    protected View DeleteAbCategoryConfirmView;
    protected Label DeleteAbCategoryConfirmLabel;
    protected Valraria.Web.UI.ImageLinkButton DeleteAbCategoryYesButton;
    protected Valraria.Web.UI.ImageLinkButton DeleteAbCategoryNoButton;
    /// <summary>
    /// A node's ValuePath joins the Value of each ancestor with the tree's PathSeparator, '/' by
    /// default, so a node value containing that character makes the path ambiguous. For example,
    /// nodes "A" then "B/C" give "A/B/C", the same path as three nodes A, B and C.
    /// </summary>
    protected TreeView ABCategoriesTreeView;
    /// <summary>
    /// Mirrors the delete controls above with a 2 suffix on every name. Each control there has a
    /// twin here, so any change to the views, labels or button handling has to be made for both
    /// sets.
    /// </summary>
    protected MultiView DeleteABCategoryMultiView2;
    protected View DeleteAbCategoryView2;
    protected Valraria.Web.UI.ImageLinkButton DeleteAbCategoryButton2;
    protected Label DeleteAbNoItemSelected2;
    protected View DeleteAbCategoryConfirmView2;
    protected Label DeleteAbCategoryConfirmLabel2;
    protected Valraria.Web.UI.ImageLinkButton DeleteAbCategoryYesButton2;
    protected Valraria.Web.UI.ImageLinkButton DeleteAbCategoryNoButton2;
    protected UpdatePanel ABCategoryForm;
    protected Panel ABCategoryPanel;
    protected Label ABCategoryFormLabel;
    protected Label AbCatDupeWarningLabel;
    protected Valraria.Web.UI.ImageLinkButton ABCategorySubmitButton;
    protected Valraria.Web.UI.ImageLinkButton ABCategoryCancelButton;
    /// <summary>
    /// Table4 through TableCell32 lay out the category form. Each row pairs a label cell with an
    /// input cell, for the category value, the creator and the requested-by fields in turn.
    /// </summary>
    protected Table Table4;
    protected TableRow TableRow8;
    protected TableCell TableCell27;
    protected Label Label3;
    protected TableCell TableCell28;
    protected TextBox ABCategoryValue;
    /// <summary>
    /// RequiredFieldValidator trims leading and trailing spaces before checking, so input of only
    /// spaces fails too. Server code still has to check Page.IsValid, since a post can arrive
    /// without the browser check having run.
    /// </summary>
    protected RequiredFieldValidator AbCategoryRequired;
    protected TableRow TableRow9;
    protected TableCell TableCell29;
    protected Label Label4;
    protected TableCell TableCell30;
    /// <summary>
    /// A DropDownList with items always reports a selection, so SelectedIndex is 0 unless another
    /// item is chosen. On an empty list SelectedIndex is -1.
    /// </summary>
    protected DropDownList ABCategoryCreator;
    protected TableRow TableRow10;
    protected TableCell TableCell31;
    protected Label Label5;
    protected TableCell TableCell32;
    protected DropDownList ABCategoryRequestedBy;
    protected CheckBox ABCategoryHidden;
    /// <summary>
    /// A ValidationSummary lists the ErrorMessage of each failed validator in its own
    /// ValidationGroup; validators in other groups do not appear here.
    /// </summary>
    protected ValidationSummary AbFormValidator;
    protected View vueAddrBookDupCheck;
    protected UpdatePanel UpdatePanel4;
    protected HtmlGenericControl lblAbDupCheck;
    /// <summary>
    /// Declared in the same order as the last-contact block below: a view-mode container with its
    /// Modify button, then an edit-mode container with Save and Cancel.
    /// </summary>
    protected HtmlGenericControl divAbViewMode;
    protected Valraria.Web.UI.ImageLinkButton btnAbDupChkModify;
    protected HtmlGenericControl divAbEditMode;
    protected Valraria.Web.UI.ImageLinkButton btnAbDupChkSave;
    protected Valraria.Web.UI.ImageLinkButton btnAbDupChkCancel;
    protected RenvaZa.Content.Controls.Pref_AbDupCheck ctlAbDupCheck;
    protected View vueAddrBookLastContact;
    protected UpdatePanel UpdatePanel8;
    protected HtmlGenericControl lblAbLastContact;
    protected HtmlGenericControl divAbLastContactViewMode;
    protected Valraria.Web.UI.ImageLinkButton btnAbLastContactModify;
    protected HtmlGenericControl divAbLastContactEditMode;
    protected Valraria.Web.UI.ImageLinkButton btnAbLastContactSave;
    protected Valraria.Web.UI.ImageLinkButton btnAbLastContactCancel;
    protected RenvaZa.Content.Controls.Pref_AbLastContact ctlAbLastContact;

    // Customer service
    protected View CustomerServiceView;
    protected UpdatePanel CSMultiViewPanel;
    protected Menu CSSelectMenu;
    protected MultiView CSMultiView;
    protected View FieldsView;
    protected UpdatePanel UpdatePanel1;
    protected Panel MainCSFieldsPanel;
    protected Label Label16;
    protected MultiView DeleteCSFieldMultiView;
    protected View DeleteCSFieldView;
    protected Valraria.Web.UI.ImageLinkButton DeleteCSFieldButton;
    protected Label DeleteCSNoItemSelected;
    protected View DeleteCSFieldConfirmView;
    protected Label Label10;
    protected Valraria.Web.UI.ImageLinkButton DeleteCSFieldYesButton;
    protected Valraria.Web.UI.ImageLinkButton DeleteCSFieldNoButton;
    protected TreeView CSFieldsTreeView;
    /// <summary>
    /// Same twin arrangement as the address book delete controls: every name here repeats one above
    /// with a 2 suffix.
    /// </summary>
    protected MultiView DeleteCSFieldMultiView2;
    protected View DeleteCSFieldView2;
    protected Valraria.Web.UI.ImageLinkButton DeleteCSFieldButton2;
    protected Label DeleteCSNoItemSelected2;
    protected View DeleteCSFieldConfirmView2;
    protected Label Label102;
    protected Valraria.Web.UI.ImageLinkButton DeleteCSFieldYesButton2;
    protected Valraria.Web.UI.ImageLinkButton DeleteCSFieldNoButton2;
    protected UpdatePanel UpdatePanel2;
    protected Panel CSFieldFormPanel;
    protected Label CSFieldFormLabel;
    protected Label CSDupeWarningLabel;
    protected Valraria.Web.UI.ImageLinkButton SubmitCSFieldButton;
    protected Valraria.Web.UI.ImageLinkButton CancelCSFieldButton;
    protected Table Table8;
    protected TableRow TableRow17;
    protected TableCell TableCell55;
    protected Label Label13;
    protected TableCell TableCell56;
    protected TextBox CSFieldValue;
    protected RequiredFieldValidator CSFieldRequired;
    protected TableRow TableRowStatus;
    protected TableCell TableCell61;
    protected TableCell z;
    /// <summary>
    /// A CheckBoxList lets several items be checked at once. Read each ListItem.Selected rather
    /// than SelectedValue, which returns only the first checked item.
    /// </summary>
    protected CheckBoxList CSFieldStatusAvailability;
    protected TableRow TableRow18;
    protected TableCell TableCell57;
    protected Label Label14;
    protected TableCell TableCell58;
    protected DropDownList CSFieldCreator;
    protected TableRow TableRow19;
    protected TableCell TableCell59;
    protected Label Label15;
    protected TableCell TableCell60;
    protected DropDownList CSFieldRequestedBy;
    protected ValidationSummary CSFormValidator;
    protected View OptionsView;
    protected UpdatePanel CSOptionsUpdatePanel;
    protected Label lblViewOptions;
    protected Valraria.Web.UI.ImageLinkButton EditCSOptionsButton;
    protected Valraria.Web.UI.ImageLinkButton SubmitCSOptionsButton;
    protected Valraria.Web.UI.ImageLinkButton CancelCSOptionsButton;
    protected Table CSOptionsTable;
    protected Label Label11_1;
    protected Label CaseResponseTimeLabel;
    protected TextBox CaseResponseTimeText;
    protected DropDownList CaseResponseTimeDropDownList;
    /// <summary>
    /// RangeValidator treats empty input as valid, so only CaseResponseTimeRequired catches an
    /// empty box. With Type left at String the bounds compare as text, so "10" counts as less than
    /// "9".
    /// </summary>
    protected RangeValidator CaseResponseTimeComparer;
    protected RequiredFieldValidator CaseResponseTimeRequired;
    protected TableRow TableRow13;
    protected TableCell TableCell48;
    protected Label CaseStatusLabel;
    protected TableCell TableCell49;
    protected DropDownList CaseStatusDropDownList;
    protected TableRow TableRow14;
    protected TableCell TableCell50;
    protected TableRow TableRow15;
    protected TableCell TableCell51;
    protected Label Label11;
    protected TableRow TableRow21;
    protected TableCell TableCell34;
    protected CheckBoxList CaseActionsOptionsList;
    protected TableRow TableRow22;
    protected TableCell TableCell35;
    protected ValidationSummary CaseOptionsValidationSummary;
    protected View MonitoringView;
    protected UpdatePanel MonitoringMain;
    protected Panel MonitoringPanel;
    protected Label lblSelUserForCaseMonitor;
    /// <summary>
    /// Three views follow for the monitoring buttons. View mode has a switch-to-edit button, edit
    /// mode has Save and Cancel, and candidate mode has a confirm label with Yes and No buttons.
    /// </summary>
    protected MultiView MonitoringActionsMultiView;
    protected View MonitoringActionsViewModeView;
    protected Valraria.Web.UI.ImageLinkButton SwitchToEditModeButton;
    protected View MonitoringActionsEditModeView;
    protected Valraria.Web.UI.ImageLinkButton MonitoringSaveButton;
    protected Valraria.Web.UI.ImageLinkButton MonitoringCancelButton;
    protected View MonitoringActionsCandidateModeView;
    protected Label CandidateConfirmMessageLabel;
    protected Valraria.Web.UI.ImageLinkButton MonitoringCandidateYesButton;
    protected Valraria.Web.UI.ImageLinkButton MonitoringCandidateNoButton;
    protected TableCell MonitoringTreeViewCell;
    protected Label Label1;
    protected Valraria.Web.UI.ImageLinkButton SelectAllMonitButton;
    protected Valraria.Web.UI.ImageLinkButton DeselectAllMonitButton;
    protected RenvaZa.PBCBTreeView MonitoringTreeView;
    protected TableCell MonitoringListBoxCell;
    protected Label lblSelUser;
    /// <summary>
    /// A ListBox allows more than one selection only when SelectionMode is Multiple. With the
    /// default Single, at most one item is selected.
    /// </summary>
    protected ListBox MonitoringListBox;
    /// <summary>
    /// Twin of MonitoringActionsMultiView with a 2 suffix; its view-mode and edit-mode views repeat
    /// the buttons above.
    /// </summary>
    protected MultiView MonitoringActionsMultiView2;
    protected View MonitoringActionsViewModeView2;
    protected Valraria.Web.UI.ImageLinkButton SwitchToEditModeButton2;
    protected View MonitoringActionsEditModeView2;
    protected Valraria.Web.UI.ImageLinkButton MonitoringSaveButton2;
    protected Valraria.Web.UI.ImageLinkButton MonitoringCancelButton2;
    protected View MonitoringActionsCandidateModeView2;
    protected View vueCsNotification;
    protected UpdatePanel UpdatePanel5;
    protected Label lblCsNotiHeaderText;
    /// <summary>
    /// The notification header holds three button sets, declared in order: view (Modify), edit list
    /// (Save, Cancel) and add template (Save, Cancel).
    /// </summary>
    protected HtmlGenericControl spaCsNotiActView;
    protected Valraria.Web.UI.ImageLinkButton imbCsNotiModify;
    protected HtmlGenericControl spaCsNotiActEdit;
    protected Valraria.Web.UI.ImageLinkButton imbCsNotiListSave;
    protected Valraria.Web.UI.ImageLinkButton imbCsNotiListCancel;
    protected HtmlGenericControl spaCsNotiActAddTemp;
    protected Valraria.Web.UI.ImageLinkButton imbCsNotiAddTempSave;
    protected Valraria.Web.UI.ImageLinkButton imbCsNotiAddTempCancel;
    protected MultiView mtvCsNotification;
    protected View vueCsNotiList;
    protected RenvaZa.Content.Controls.Pref_CsNotification ucCsNotification;
    protected View vueCsNotiAddTemp;
    /// <summary>
    /// A HiddenField's Value travels in the posted form and comes back to the server as a string,
    /// so an id kept in it must be converted before numeric use.
    /// </summary>
    protected HiddenField hdfCsEmailTemplateActionId;
    protected HiddenField hdfCsEmailTemplateForUser;
    protected RenvaZa.Content.Controls.Pref_CsEmailTemplates ucCsEmailTemplates;

    // Opportunities
    protected View OpportunityView;
    protected UpdatePanel MainOpportunityForm;
    protected Menu OppSelectMenu;
    protected MultiView OppMultiView;
    protected View OppFieldsView;
    protected UpdatePanel UpdatePanel3;
    protected Panel MainOpportunityPanel;
    protected Label lblFldWithCustomizableVal;
    /// <summary>
    /// The Opp delete confirmation adds two warning labels, a general one and a system-stage one,
    /// before the confirm label. The twin set under DeleteOppCategoryMultiView2 repeats all three.
    /// </summary>
    protected MultiView DeleteOppCategoryMultiView;
    protected View DeleteOppCategoryView;
    protected Valraria.Web.UI.ImageLinkButton DeleteOppCategoryButton;
    protected Label DeleteOppNoItemSelected;
    protected View DeleteOppCategoryConfirmView;
    protected Label DeleteOppCategoryWarningLabel;
    protected Label DeleteOppCategorySystemStageWarningLabel;
    protected Label DeleteOppCategoryConfirmLabel;
    protected Valraria.Web.UI.ImageLinkButton DeleteOppCategoryYesButton;
    protected Valraria.Web.UI.ImageLinkButton DeleteOppCategoryNoButton;
    protected Label OppStagesWarningLabel;
    protected TreeView OppCategoriesTreeView;
    protected MultiView DeleteOppCategoryMultiView2;
    protected View DeleteOppCategoryView2;
    protected Valraria.Web.UI.ImageLinkButton DeleteOppCategoryButton2;
    protected Label DeleteOppNoItemSelected2;
    protected View DeleteOppCategoryConfirmView2;
    protected Label DeleteOppCategoryWarningLabel2;
    protected Label DeleteOppCategorySystemStageWarningLabel2;
    protected Label DeleteOppCategoryConfirmLabel2;
    protected Valraria.Web.UI.ImageLinkButton DeleteOppCategoryYesButton2;
    protected Valraria.Web.UI.ImageLinkButton DeleteOppCategoryNoButton2;
    protected UpdatePanel OppCategoryForm;
    protected Panel OppCategoryPanel;
    protected Label OppCategoryFormLabel;
    protected Label OppDupeWarningLabel;
    protected Valraria.Web.UI.ImageLinkButton OppCategorySubmitButton;
    protected Valraria.Web.UI.ImageLinkButton OppCategoryCancelButton;
    /// <summary>
    /// Some rows of this form are named for what they hold (creator, requested by, statuses, stage
    /// ranges), unlike the numbered rows of the other forms.
    /// </summary>
    protected Table Table6;
    protected TableRow TableRow12;
    protected TableCell TableCell36;
    protected Label OppCategoryValueLabel;
    protected TableCell TableCell37;
    protected TextBox OppCategoryValue;
    protected RequiredFieldValidator OppCategoryRequired;
    protected TableRow TableRowCreator;
    protected TableCell TableCell38;
    protected Label Label2;
    protected TableCell TableCell39;
    protected DropDownList OppCategoryCreator;
    protected TableRow TableRowRequestedBy;
    protected TableCell TableCell40;
    protected Label Label6;
    protected TableCell TableCell41;
    protected DropDownList OppCategoryRequestedBy;
    protected TableRow TableRowStatuses;
    protected TableCell TableCell42;
    protected Label Label7;
    protected TableCell TableCell43;
    /// <summary>
    /// A RadioButtonList allows one choice; SelectedIndex is -1 until an item is selected.
    /// </summary>
    protected RadioButtonList OppCategoryStatusList;
    protected TableRow TableRowStageRanges;
    protected TableCell TableCell44;
    protected Label Label8;
    protected TableCell TableCell45;
    /// <summary>
    /// The range and required validators declared after its extension label both check this box.
    /// The Type setting on the RangeValidator decides whether the bounds compare as numbers or as
    /// text.
    /// </summary>
    protected TextBox StageProbabilityCloseText;
    protected Label StageProbabilityCloseExtention;
    /// <summary>
    /// As with CaseResponseTimeComparer, an empty box passes this validator and is caught only by
    /// OppCategoryFromRequired.
    /// </summary>
    protected RangeValidator OppCategoryFromValidator;
    protected RequiredFieldValidator OppCategoryFromRequired;
    protected TableRow TableRowStageRanges2;
    protected TableCell TableCell46;
    protected Label Label9;
    protected TableCell TableCell47;
    protected TextBox StageTargetAgeText;
    protected Label StageTargetAgeExtention;
    /// <summary>
    /// Same pairing as the probability box above: this validator checks the range, and
    /// OppCategoryToRequired catches the empty case.
    /// </summary>
    protected RangeValidator OppCategoryToValidator;
    protected RequiredFieldValidator OppCategoryToRequired;
    protected ValidationSummary OppFormValidator;
    protected View OppMonitoringView;
    protected UpdatePanel OppMonitoringMain;
    protected Panel OppMonitoringPanel;
    protected Label lblSelUserForOppMonitor;
    /// <summary>
    /// Copy of the customer-service monitoring controls with an Opp prefix; the same three modes
    /// and the same twin set follow.
    /// </summary>
    protected MultiView OppMonitoringActionsMultiView;
    protected View OppMonitoringActionsViewModeView;
    protected Valraria.Web.UI.ImageLinkButton OppSwitchToEditModeButton;
    protected View OppMonitoringActionsEditModeView;
    protected Valraria.Web.UI.ImageLinkButton OppMonitoringSaveButton;
    protected Valraria.Web.UI.ImageLinkButton OppMonitoringCancelButton;
    protected View OppMonitoringActionsCandidateModeView;
    protected Label OppCandidateConfirmMessageLabel;
    protected Valraria.Web.UI.ImageLinkButton OppMonitoringCandidateYesButton;
    protected Valraria.Web.UI.ImageLinkButton OppMonitoringCandidateNoButton;
    protected Table Table3;
    protected TableRow TableRow4;
    protected TableCell OppMonitoringTreeViewCell;
    protected Label Label21;
    protected Valraria.Web.UI.ImageLinkButton OppSelectAllMonitButton;
    protected Valraria.Web.UI.ImageLinkButton OppDeselectAllMonitButton;
    protected RenvaZa.PBCBTreeView OppMonitoringTreeView;
    protected TableCell OppMonitoringListBoxCell;
    protected Label lblOppSelUser;
    protected ListBox OppMonitoringListBox;
    protected MultiView OppMonitoringActionsMultiView2;
    protected View OppMonitoringActionsViewModeView2;
    protected Valraria.Web.UI.ImageLinkButton OppSwitchToEditModeButton2;
    protected View OppMonitoringActionsEditModeView2;
    protected Valraria.Web.UI.ImageLinkButton OppMonitoringSaveButton2;
    protected Valraria.Web.UI.ImageLinkButton OppMonitoringCancelButton2;
    protected View OppMonitoringActionsCandidateModeView2;

    // Campaigns
    protected View CampaignView;
    protected UpdatePanel MainCampaignForm;
    protected Menu CampaignSelectMenu;
    protected MultiView CampaignMultiView;
    protected View CampaignFieldsView;
    protected Panel MainCampaignPanel;
    protected Label lblCampFldWithCustomizableVal;
    /// <summary>
    /// Campaign deletion has one warning label before its confirm label, one fewer than opportunity
    /// deletion, and its twin set repeats both.
    /// </summary>
    protected MultiView DeleteCampCategoryMultiView;
    protected View DeleteCampCategoryView;
    protected Valraria.Web.UI.ImageLinkButton DeleteCampCategoryButton;
    protected Label DeleteCampNoItemSelected;
    protected View DeleteCampCategoryConfirmView;
    protected Label DeleteCampCategoryWarningLabel;
    protected Label DeleteCampCategoryConfirmLabel;
    protected Valraria.Web.UI.ImageLinkButton DeleteCampCategoryYesButton;
    protected Valraria.Web.UI.ImageLinkButton DeleteCampCategoryNoButton;
    protected TreeView CampCategoriesTreeView;
    protected MultiView DeleteCampCategoryMultiView2;
    protected View DeleteCampCategoryView2;
    protected Valraria.Web.UI.ImageLinkButton DeleteCampCategoryButton2;
    protected Label DeleteCampNoItemSelected2;
    protected View DeleteCampCategoryConfirmView2;
    protected Label DeleteCampCategoryWarningLabel2;
    protected Label DeleteCampCategoryConfirmLabel2;
    protected Valraria.Web.UI.ImageLinkButton DeleteCampCategoryYesButton2;
    protected Valraria.Web.UI.ImageLinkButton DeleteCampCategoryNoButton2;
    protected UpdatePanel CampCategoryForm;
    protected Panel CampCategoryPanel;
    protected Label CampCategoryFormLabel;
    protected Label CampDupeWarningLabel;
    protected Valraria.Web.UI.ImageLinkButton CampCategorySubmitButton;
    protected Valraria.Web.UI.ImageLinkButton CampCategoryCancelButton;
    protected Table Table2;
    protected TableRow TableRow2;
    protected TableCell TableCell1;
    protected Label CampCategoryValueLabel;
    protected TableCell TableCell2;
    protected TextBox CampCategoryValue;
    protected RequiredFieldValidator CampCategoryRequired;
    protected TableRow TableRow3;
    protected TableCell TableCell3;
    protected Label lblCampStatusTitle;
    /// <summary>
    /// Despite the TableRow prefix in its name, this is a TableCell.
    /// </summary>
    protected TableCell TableRowCampStatuses;
    protected RadioButtonList CampCategoryStatusList;
    protected ValidationSummary CampFormValidator;
    /// <summary>
    /// Unlike the fields view, the monitoring settings use a view-mode div with Modify and an
    /// edit-mode div with Save and Cancel, around one settings user control.
    /// </summary>
    protected View CampaignMonitoringView;
    protected UpdatePanel UpdatePanel7;
    protected Label lblCampaignMonitoringSettings;
    protected HtmlGenericControl divCampMonitoringViewMode;
    protected Valraria.Web.UI.ImageLinkButton btnCampMonitoringModify;
    protected HtmlGenericControl divCampMonitoringEditMode;
    protected Valraria.Web.UI.ImageLinkButton btnCampMonitoringSave;
    protected Valraria.Web.UI.ImageLinkButton btnCampMonitoringCancel;
    protected RenvaZa.Content.Controls.Pref_CampMonitoringSettings Pref_CampMonitoringSettings;

    // Key fields
    protected View KeyFieldsView;
    /// <summary>
    /// UpdateProgress shows its content while an asynchronous postback runs. With
    /// AssociatedUpdatePanelID unset, it reacts to every UpdatePanel on the page, not only the key
    /// fields ones.
    /// </summary>
    protected UpdateProgress KeyFieldFormLoadingProgress;
    protected UpdatePanel MainKeyFieldsForm;
    protected Menu keyFieldsMenu;
    protected Panel MainKeyFieldsPanel;
    protected HtmlGenericControl keyFieldsWrapper;
    protected HtmlGenericControl lblAvailKeyFldLst;
    /// <summary>
    /// Holds a default view with Add and Delete buttons and a confirm-delete view with a message
    /// and confirm and cancel buttons. KFActionsMultiView2 below is its twin.
    /// </summary>
    protected MultiView KFActionsMultiView;
    protected View DefaultKFActionsView;
    protected Valraria.Web.UI.ImageLinkButton KeyFieldsAddButton;
    protected Valraria.Web.UI.ImageLinkButton KeyFieldsDeleteButton;
    protected View ConfirmDeleteKFActionsView;
    protected Label DeleteKeyfields1;
    protected Valraria.Web.UI.ImageLinkButton KeyFieldsDeleteConfirmButton;
    protected Valraria.Web.UI.ImageLinkButton KeyFieldsDeleteCancelButton;
    protected HtmlGenericControl tableWrapperKeyFields;
    /// <summary>
    /// GridView row indexes count within the current page of rows. An index maps to a data source
    /// position only when paging is off or the page offset is added.
    /// </summary>
    protected GridView KeyFieldsGridView;
    protected MultiView KFActionsMultiView2;
    protected View DefaultKFActionsView2;
    protected Valraria.Web.UI.ImageLinkButton KeyFieldsAddButton2;
    protected Valraria.Web.UI.ImageLinkButton KeyFieldsDeleteButton2;
    protected View ConfirmDeleteKFActionsView2;
    protected Label DeleteKeyfields2;
    protected Valraria.Web.UI.ImageLinkButton KeyFieldsDeleteConfirmButton2;
    protected Valraria.Web.UI.ImageLinkButton KeyFieldsDeleteCancelButton2;
    protected Button btnCloseKeyFields;
    protected UpdatePanel KeyFieldsForm;
    /// <summary>
    /// These three HiddenFields carry their Value to and from the browser as strings, so whatever
    /// reads them must parse the text.
    /// </summary>
    protected HiddenField HiddenFieldForSaving;
    protected HiddenField HiddenFieldForLoading;
    protected HiddenField HiddenFieldClearLists;
    protected Panel KeyFieldsPanel;
    protected Label KeyFieldsDupeErrorMessage;
    protected Valraria.Web.UI.ImageLinkButton KeyFieldsSaveButton;
    protected Valraria.Web.UI.ImageLinkButton KeyFieldsCancelButton;
    protected HtmlGenericControl layoutMgmtPanel;
    protected Label lblShowKeyFieldsFor;
    protected DropDownList ddlKeyFieldsType;
    /// <summary>
    /// The eight layout buttons are declared in order: btnAddField, btnAddSpliter,
    /// btnAddGroupTitle, btnDeleteItem, then move up, down, left and right.
    /// </summary>
    protected Valraria.Web.UI.ImageLinkButton btnAddField;
    protected Valraria.Web.UI.ImageLinkButton btnAddSpliter;
    protected Valraria.Web.UI.ImageLinkButton btnAddGroupTitle;
    protected Valraria.Web.UI.ImageLinkButton btnDeleteItem;
    protected Valraria.Web.UI.ImageLinkButton btnMoveUp;
    protected Valraria.Web.UI.ImageLinkButton btnMoveDown;
    protected Valraria.Web.UI.ImageLinkButton btnMoveLeft;
    protected Valraria.Web.UI.ImageLinkButton btnMoveRight;
    protected Table KeyFieldsTable;
    protected TableCell LabelCell;
    protected Label ListNameLable;
    protected TableCell TableCell13;
    protected TextBox ListNameText;
    protected RequiredFieldValidator ListNameTextValidator;
    /// <summary>
    /// DetailsRow1 to DetailsRow3 hold the description, the owner and read access, and then
    /// requested by and creator. CreatorInfo is a Label, so the creator is shown but not edited in
    /// this form.
    /// </summary>
    protected TableRow DetailsRow1;
    protected Label DescriptionLabel;
    protected TextBox DescriptionText;
    protected TableRow DetailsRow2;
    protected Label OwnerLabel;
    protected DropDownList OwnerDropDownList;
    protected Label ReadAccessLabel;
    protected DropDownList ReadAccessDropDownList;
    protected TableRow DetailsRow3;
    protected Label RequestedByLabel;
    protected DropDownList RequestedByDownList;
    protected Label CreatorLabel;
    protected Label CreatorInfo;
    protected Table layoutPanel;
    protected HtmlGenericControl layoutPanel1;
    /// <summary>
    /// Two columns are declared, left and right, each followed by its list container, list_1 and
    /// list_2.
    /// </summary>
    protected HtmlGenericControl pnlLeftCol;
    protected HtmlGenericControl list_1;
    protected HtmlGenericControl pnlRightCol;
    protected HtmlGenericControl list_2;
    protected HtmlGenericControl lblEmptyListNameAlert;

    // System fields
    protected View SystemFieldsView;
    protected UpdatePanel MainSystemFieldsForm;
    protected Panel MainSystemFieldsPanel;
    protected Label Label12;
    protected MultiView DeleteSysFieldMultiView;
    protected View DeleteSysFieldView;
    protected Valraria.Web.UI.ImageLinkButton DeleteSysFieldButton;
    protected Label DeleteSysFieldNoItemSelected;
    protected View DeleteSysFieldConfirmView;
    protected Label DeleteSysFieldConfirmLabel;
    protected Valraria.Web.UI.ImageLinkButton DeleteSysFieldYesButton;
    protected Valraria.Web.UI.ImageLinkButton DeleteSysFieldNoButton;
    protected TreeView SystemFieldsTreeView;
    protected MultiView DeleteSysFieldMultiView2;
    protected View DeleteSysFieldView2;
    protected Valraria.Web.UI.ImageLinkButton DeleteSysFieldButton2;
    protected Label DeleteSysFieldNoItemSelected2;
    protected View DeleteSysFieldConfirmView2;
    protected Label DeleteSysFieldConfirmLabel2;
    protected Valraria.Web.UI.ImageLinkButton DeleteSysFieldYesButton2;
    protected Valraria.Web.UI.ImageLinkButton DeleteSysFieldNoButton2;
    protected UpdatePanel SystemFieldForm;
    protected Panel SystemFieldPanel;
    protected Label SystemFieldFormLabel;
    protected Label SystemFieldDupeErrorMessage;
    protected Valraria.Web.UI.ImageLinkButton SystemFieldSubmitButton;
    protected Valraria.Web.UI.ImageLinkButton SystemFieldCancelButton;
    protected Table Table1;
    protected TableRow TableRow5;
    protected TableCell TableCell6;
    protected Label SystemFieldValueLabel;
    protected TableCell TableCell7;
    protected TextBox SystemFieldValue;
    protected RequiredFieldValidator SystemFieldValueRequired;
    protected TableRow TableRow6;
    protected TableCell TableCell8;
    protected Label SystemFieldCreatorLabel;
    protected TableCell TableCell9;
    protected DropDownList SystemFieldCreator;
    protected TableRow TableRow7;
    protected TableCell TableCell10;
    protected Label SystemFieldRequestedByLabel;
    protected TableCell TableCell11;
    protected DropDownList SystemFieldRequestedBy;
    protected TableRow TableRow67;
    /// <summary>
    /// Setting Visible to false on a Panel hides every control inside it together, and none of them
    /// render.
    /// </summary>
    protected Panel SystemFieldEmailType;
    protected Table Table67;
    protected TableRow TableRow68;
    protected TableCell TableCell66;
    protected Label SystemFieldCategoryByLabel;
    protected TableCell TableCell167;
    protected DropDownList SystemFieldCategoryBy;
    protected TableRow TableRow69;
    protected TableCell TableCell68;
    protected CheckBox SystemFieldDefaultEmailTypeCheck;
    protected Label SystemFieldDefaultEmailTypeLabel;
    protected TableRow TableRow70;
    protected TableCell TableCell70;
    protected Label SystemFieldDescriptionLabel;
    protected TableCell TableCell71;
    protected TextBox SystemFieldDescriptionText;
    protected TableRow TableRow11;
    protected TableCell TableCell12;
    protected CheckBox SystemFieldHidden;
    protected TableRow TableRow16;
    protected Panel SystemFieldProductsServicesPanel;
    protected Table Table5;
    protected Label Label18;
    protected TableRow TableRow20;
    protected TableCell TableCell24;
    protected Label SystemFieldFullAccessLabel;
    protected TableCell TableCell25;
    protected DropDownList SystemFieldFullAccess;
    protected Table Table7;
    protected Label lblAssociatedCategoryItems;
    protected Table ProductCategoryTable;
    protected ListBox ProductCategoryList;
    /// <summary>
    /// An HtmlInputHidden's Value is posted as one string, so a list of keys kept in it arrives as
    /// a single piece of text to split.
    /// </summary>
    protected HtmlInputHidden ProductCategoryKeyList;

    // Locations and resources
    protected View LocationsResourcesView;
    protected UpdatePanel MainForm;
    protected Panel MainFormPanel;
    protected Label Label17;
    /// <summary>
    /// The two views are named as wizard steps. Step 1 has the delete button and the no-selection
    /// label, and step 2 has the confirm label with Yes and No; DeleteLocResMultiView2 repeats
    /// them.
    /// </summary>
    protected MultiView DeleteLocResMultiView;
    protected View DeleteLocResWizardStep1;
    protected Valraria.Web.UI.ImageLinkButton DeleteLocResButton;
    protected Label DeleteLocResNoItemSelected;
    protected View DeleteLocResWizardStep2;
    protected Label DeleteLocResConfirmLabel;
    protected Valraria.Web.UI.ImageLinkButton DeleteLocResYesButton;
    protected Valraria.Web.UI.ImageLinkButton DeleteLocResNoButton;
    protected TreeView LocationsResourcesTreeView;
    protected MultiView DeleteLocResMultiView2;
    protected View DeleteLocResWizard2Step1;
    protected Valraria.Web.UI.ImageLinkButton DeleteLocResButton2;
    protected Label DeleteLocResNoItemSelected2;
    protected View DeleteLocResWizard2Step2;
    protected Label DeleteLocResConfirmLabel2;
    protected Valraria.Web.UI.ImageLinkButton DeleteLocResYesButton2;
    protected Valraria.Web.UI.ImageLinkButton DeleteLocResNoButton2;
    protected UpdatePanel LocResForm;
    protected Panel LocResPanel;
    protected Label ItemLabel;
    protected Valraria.Web.UI.ImageLinkButton SubmitLocationButton;
    protected Valraria.Web.UI.ImageLinkButton CancelLocationButton;
    protected Table LocResFormTable;
    protected TableRow TableRow24;
    protected TableCell TableCell52;
    protected Label LocResLabel;
    protected TableCell LocationTextCell;
    protected TextBox LocationText;

    // Email server settings
    protected View EmailServerSettingsView;
    protected UpdatePanel EmailForm;
    protected Panel EmailFormPanel;
    protected Label EmailFormHeaderLabel;
    /// <summary>
    /// Two views follow. DisplayEmailServerView shows the settings with a Modify button, and
    /// ModifyEmailServerView holds the editable boxes with Submit and Cancel.
    /// </summary>
    protected MultiView EmailServerView;
    protected View DisplayEmailServerView;
    protected Valraria.Web.UI.ImageLinkButton ModifyEmailServerButton;
    protected Table AutomatedServicesTableForALL;
    protected Label AuForAllHeader;
    protected Label AuServCycleTime;
    protected TextBox AuServCycleTimeText;
    protected DropDownList AuServCycleTimeDDL;
    protected CheckBox AuServBatchMode;
    protected Label AuBatchSize;
    protected TextBox AuBatchSizeText;
    protected Label AuCharacterSet;
    protected DropDownList AuCharacterSetDDL;
    protected TextBox AuCharacterSetText;
    protected Label AuCampaignManagerURL;
    protected TextBox AuCampaignManagerURLText;
    /// <summary>
    /// In this display block the automated-services fields carry a 2 suffix (AuServHeader2,
    /// SysBCCText2, AuServOverrideHostedChk2). Their counterparts declared under
    /// ModifyEmailServerView drop it, the reverse of the cycle-time and batch-size fields. Match
    /// display and edit controls by their block, not by suffix.
    /// </summary>
    protected Table AutomatedServicesTable;
    protected Label AuServHeader2;
    protected Label SysCopyBCCTo2;
    protected TextBox SysBCCText2;
    protected Label AuServServerLabel;
    protected Label AuServServer;
    protected CheckBox AuServOverrideHostedChk2;
    /// <summary>
    /// Server names, ports, folders and encryption here are Labels, so they are shown, not edited.
    /// Only the three check boxes further down are input controls, and no IMAP field is declared
    /// under ModifyEmailServerView.
    /// </summary>
    protected Table EmailServerTable;
    protected Label IMAPHeader2;
    protected Label IMAPServerLabel;
    protected Label IMAPServer;
    protected Label IMAPServerPortLabel;
    protected Label IMAPServerPort;
    protected Label IMAPEncryptionPromptLabel;
    protected Label IMAPEncryptionLabel;
    protected Label IMAPServerSentItemsFolderLabel;
    protected Label IMAPServerSentItemsFolder;
    protected Label IMAPServerDeletedItemsFolderLabel;
    protected Label IMAPServerDeletedItemsFolder;
    protected Label SMTPHeader2;
    protected Label SMTPServerLabel;
    protected Label SMTPServer;
    protected Label ServerPortLabel;
    protected Label ServerPort;
    protected Label SMTPEncryptionPromptLabel;
    protected Label SMTPEncryptionLabel;
    protected CheckBox AuthenticationRequiredCheckBox;
    protected Label AuthenticationRequiredLabel;
    protected CheckBox ImapSmtpCredentialsTheSameCheckBox;
    protected Label ImapSmtpCredentialsTheSameLabel;
    protected CheckBox ValidateRecipientAddressesCheckBox;
    protected Label ValidateRecipientAddressesLabel;
    protected View ModifyEmailServerView;
    protected Label Label23;
    protected Valraria.Web.UI.ImageLinkButton SubmitEmailServerButton;
    protected Valraria.Web.UI.ImageLinkButton CancelEmailServerButton;
    protected Table AutomatedServicesTableForALL2;
    protected Label AuForAllHeader2;
    protected Label AuServCycleTime2;
    protected TextBox AuServCycleTimeText2;
    protected DropDownList AuServCycleTimeDDL2;
    /// <summary>
    /// Error labels such as this one and AuBatchSize2ErrLabel sit beside their inputs, apart from
    /// validator controls; no validator is declared in either email view.
    /// </summary>
    protected Label AuServCycleTime2ErrLabel;
    protected CheckBox AuServBatchMode2;
    protected Label AuBatchSize2;
    protected TextBox AuBatchSizeText2;
    protected Label AuBatchSize2ErrLabel;
    protected Label AuCharacterSet2;
    protected DropDownList AuCharacterSetDDL2;
    protected TextBox AuCharacterSetText2;
    protected Label AuCampaignManagerURL2;
    protected TextBox AuCampaignManagerURLText2;
    protected Table AutomatedServicesTable2;
    protected Label AuServHeader;
    protected Label SysCopyBCCTo;
    protected TextBox SysBCCText;
    protected CheckBox AuServOverrideHostedChk;
    protected Label AuServServiceLabel;
    protected TextBox AuServService;
    /// <summary>
    /// The Err controls in this view are HtmlGenericControls, not Labels. They sit next to the
    /// service, server, account name, password and test address fields.
    /// </summary>
    protected HtmlGenericControl AuservServiceErr;
    protected Label AuServServerLabel2;
    protected TextBox AuServServer2;
    protected HtmlGenericControl AuservServer2Err;
    protected Label AuServServerPortLabel2;
    protected TextBox AuServServerPort2;
    protected Label AuServRequiresAuthenticationLabel2;
    protected CheckBox AuServRequiresAuthentication2;
    protected Label AuServAccountNameLabel2;
    protected TextBox AuServAccountName2;
    protected HtmlGenericControl AuServAccountName2Err;
    protected Label AuServPasswordLabel2;
    protected TextBox AuServPassword;
    protected HtmlGenericControl AuServPasswordErr;
    protected Label AuServConfirmPasswordLabel2;
    /// <summary>
    /// Confirmation box for the password above; AuServConfirmPasswordMatchLbl is the Label declared
    /// beside it.
    /// </summary>
    protected TextBox AuServConfirmPassword;
    protected Label AuServConfirmPasswordMatchLbl;
    protected Label AuServTlsLabel2;
    protected CheckBox AuServTls2;
    protected Label AuServFromLabel2;
    protected TextBox AuServFrom2;
    protected Label AuServFooterLabel2;
    protected TextBox AuServFooter2;
    protected Label TestSMTPConnection;
    protected Label TestEmailSend;
    protected Label TestEmailFromLabel;
    protected TextBox TestEmailFromText;
    protected HtmlGenericControl TestEmailFromTextErr;
    protected Label TestEmailToLabel;
    protected TextBox TestEmailToText;
    protected HtmlGenericControl TestEmailToTextErr;
    /// <summary>
    /// A plain Button, unlike the ImageLinkButtons used elsewhere. btnCloseKeyFields,
    /// btnSysOpOAuthEdit_ResetSecret, btnAuditDelete and btnAuditViewReport are the only other
    /// fields of this type.
    /// </summary>
    protected Button btnTestSMTPConnection;
    protected HtmlGenericControl TestEmailSendErr;
    protected HtmlGenericControl TestWarningMessage;

    // System options
    protected View UserGroupOptionsSettingsView;
    /// <summary>
    /// The views of mtvSysOpt are declared in the order options, SSRS settings and OAuth2.
    /// </summary>
    protected Menu mnuSysOptions;
    protected MultiView mtvSysOpt;
    protected View vueSysOpt_Options;
    protected HtmlGenericControl Span1;
    protected Label lblSystemOptionsTitle;
    protected Panel panSysOpViewHeader_Action;
    protected HtmlGenericControl divSysOpViewButtons;
    protected Valraria.Web.UI.ImageLinkButton btnSysOpModify;
    protected HtmlGenericControl divSysOpEditButtons;
    protected Valraria.Web.UI.ImageLinkButton btnSysOpSave;
    protected Valraria.Web.UI.ImageLinkButton btnSysOpCancel;
    protected Panel panSysOpViewHeader_Message;
    protected Label lblSysOpViewMessage;
    /// <summary>
    /// The view message label has a HiddenField partner, as does the SSRS message;
    /// lblSysOpSsrs_MessageId is a HiddenField despite its lbl prefix.
    /// </summary>
    protected HiddenField hdfSysOpViewMessage;
    protected HtmlGenericControl spanAddCurrency;
    protected CheckBox chkAddCurrencyField;
    protected Valraria.Web.UI.ImageLinkButton btnSysOpViewMsgYes;
    protected Valraria.Web.UI.ImageLinkButton btnSysOpViewMsgNo;
    protected RenvaZa.Content.Controls.Pref_SysOptions ctrlSysOptions;
    protected View vueSysOpt_SSRS;
    protected UpdatePanel UpdatePanel6;
    protected HtmlGenericControl Span2;
    protected Label lblSysOpt_SSRSTitle;
    protected Panel panSysOpSsrsViewHeader_Action;
    protected HtmlGenericControl divSysOpSsrsViewBtns;
    protected Valraria.Web.UI.ImageLinkButton btnSysOpSsrsModify;
    protected HtmlGenericControl divSysOpSsrsEditwBtns;
    protected Valraria.Web.UI.ImageLinkButton btnSysOpSsrsSave;
    protected Valraria.Web.UI.ImageLinkButton btnSysOpSsrsCancel;
    protected Panel panSysOpSsrs_Message;
    protected Label lblSysOpSsrs_Message;
    protected HiddenField lblSysOpSsrs_MessageId;
    protected Valraria.Web.UI.ImageLinkButton btnSysOpSsrsMsgYes;
    protected Valraria.Web.UI.ImageLinkButton btnSysOpSsrsMsgNo;
    protected RenvaZa.Content.Controls.Pref_SysOptSsrsSettings ctrlSysOptSsrsSettings;
    protected View vueSysOpt_OAuth2;
    protected UpdatePanel OAuth2List;
    protected HtmlGenericControl lblOAuthList;
    protected Label lblSysOpt_OAuth2Title;
    protected Panel panSysOpOAuthHeader_Action;
    protected Valraria.Web.UI.ImageLinkButton btnSysOpOauth2Add;
    protected Valraria.Web.UI.ImageLinkButton btnSysOpOauth2Delete;
    protected Panel panSysOpOAuthHeader_Message;
    protected Label lblSysOpOauth2DelMsg;
    protected Valraria.Web.UI.ImageLinkButton btnSysOpOauth2DelMsgYes;
    protected Valraria.Web.UI.ImageLinkButton btnSysOpOauth2DelMsgNo;
    protected Panel panSysOpOAuthHeader_Edit;
    protected Valraria.Web.UI.ImageLinkButton btnSysOpOauth2Save;
    protected Valraria.Web.UI.ImageLinkButton btnSysOpOauth2Cancel;
    /// <summary>
    /// The edit panel declared next carries an id in hidSysOpOAuth2EditId, plus text boxes for
    /// name, client id, client secret and redirect URI.
    /// </summary>
    protected GridView gdvOAuth2;
    protected Panel panSysOpOAuthEdit;
    protected HtmlInputHidden hidSysOpOAuth2EditId;
    protected HtmlTable tblUp;
    protected Label lblSysOpOAuthEdit_OAuth2Client;
    protected Label lblSysOpOAuthEdit_Name;
    protected TextBox txtSysOpOAuthEdit_Name;
    protected Label lblSysOpOAuthEdit_ClientId;
    protected TextBox txtSysOpOAuthEdit_ClientId;
    protected Label lblSysOpOAuthEdit_ClientSecret;
    protected TextBox txtSysOpOAuthEdit_ClientSecret;
    protected Button btnSysOpOAuthEdit_ResetSecret;
    protected Label lblSysOpOAuthEdit_RedirectURI;
    protected TextBox txtSysOpOAuthEdit_RedirectURI;
    protected Label lblSysOpOauth2NameRequiredMsg;
    protected UpdatePanel UserGroupOptionsForm;

    // Auditing
    protected View AuditingView;
    /// <summary>
    /// Three views follow: audit settings and reports in read mode, edit settings, and a delete-log
    /// confirmation with Yes and No.
    /// </summary>
    protected MultiView mtvAuditing;
    protected View vueAuditAuditing;
    protected Label AuditingFormLabel;
    protected Panel Panel1;
    protected HtmlGenericControl divAuditingViewButtons;
    protected Valraria.Web.UI.ImageLinkButton btnAuditngModify;
    protected HtmlGenericControl lblAuditAuditSettings;
    protected HtmlGenericControl lblAuditAuditSettingsDesc;
    protected HtmlGenericControl lblAuditAddressBook;
    /// <summary>
    /// An HtmlInputCheckBox posts nothing when unchecked, so on postback Checked is false for a
    /// cleared box. The nine read-mode boxes cover fields, notes and documents for each of address
    /// book, opportunity and CS case.
    /// </summary>
    protected HtmlInputCheckBox chkAuditReadMode_ABFields;
    protected HtmlGenericControl lblAuditFields;
    protected HtmlInputCheckBox chkAuditReadMode_ABNotes;
    protected HtmlGenericControl lblAuditNotes;
    protected HtmlInputCheckBox chkAuditReadMode_ABDocuments;
    protected HtmlGenericControl lblAuditDocuments;
    protected HtmlGenericControl lblAuditOpportunity;
    protected HtmlInputCheckBox chkAuditReadMode_OPPFields;
    protected HtmlGenericControl lblAuditOPPFields;
    protected HtmlInputCheckBox chkAuditReadMode_OPPNotes;
    protected HtmlGenericControl lblAuditOPPNotes;
    protected HtmlInputCheckBox chkAuditReadMode_OPPDocuments;
    protected HtmlGenericControl lblAuditOPPDocuments;
    protected HtmlGenericControl lblAuditCSCase;
    protected HtmlInputCheckBox chkAuditReadMode_CSFields;
    protected HtmlGenericControl lblAuditCSFields;
    protected HtmlInputCheckBox chkAuditReadMode_CSNotes;
    protected HtmlGenericControl lblAuditCSNotes;
    protected HtmlInputCheckBox chkAuditReadMode_CSDocuments;
    protected HtmlGenericControl lblAuditCSDocuments;
    protected HtmlGenericControl lblAuditManageAuditLog;
    protected HtmlGenericControl lblAuditManageAuditLogDesc;
    protected HtmlGenericControl lblAuditSizeOfFile;
    protected HtmlGenericControl lblAuditSizeOfFileValue;
    protected HtmlGenericControl lblAuditDeleteOlder;
    /// <summary>
    /// Declared beside lblAuditDeleteOlder together with ddAuditDeleteTime. Its Value arrives as a
    /// string and must be parsed before use, and HtmlSelect.Value gives the selected option's
    /// value.
    /// </summary>
    protected HtmlInputText txtAuditDeleteTime;
    protected HtmlSelect ddAuditDeleteTime;
    protected Button btnAuditDelete;
    /// <summary>
    /// Setting Visible to false on a server-side row leaves it out of the rendered HTML entirely,
    /// rather than hiding it by style.
    /// </summary>
    protected HtmlTableRow rowAuditError;
    protected HtmlGenericControl lblAuditError;
    protected HtmlGenericControl lblAuditViewReport;
    protected HtmlGenericControl lblAuditViewReportDesc;
    protected HtmlGenericControl lblAuditReportFor;
    protected HtmlSelect ddAuditReportFor;
    protected HtmlGenericControl lblAuditDateRange;
    protected HtmlGenericControl lblAuditDateFrom;
    protected Valraria.Web.UI.MaxDatePicker AuditDateFromInput;
    protected HtmlGenericControl lblAuditDateTo;
    protected Valraria.Web.UI.MaxDatePicker AuditDateToInput;
    protected HtmlGenericControl lblAuditReportUser;
    protected HtmlSelect ddAuditReportUser;
    protected Button btnAuditViewReport;
    protected HtmlGenericControl dateformatErrorMsg;
    protected View vueAuditEditSettings;
    protected Label AuditingFormLabelEdit;
    protected Panel Panel2;
    protected HtmlGenericControl divAuditingEditButtons;
    protected Valraria.Web.UI.ImageLinkButton btnAuditingSave;
    protected Valraria.Web.UI.ImageLinkButton btnAuditingCancel;
    protected HtmlGenericControl lblAuditAuditSettingsEdit;
    protected HtmlGenericControl lblAuditAuditSettingsDescEdit;
    protected HtmlGenericControl lblAuditAddressBookEdit;
    /// <summary>
    /// The nine edit-mode boxes mirror the read-mode ones one to one, matched by the suffix after
    /// chkAuditEditMode_.
    /// </summary>
    protected HtmlInputCheckBox chkAuditEditMode_ABFields;
    protected HtmlGenericControl lblAuditFieldsEdit;
    protected HtmlInputCheckBox chkAuditEditMode_ABNotes;
    protected HtmlGenericControl lblAuditNotesEdit;
    protected HtmlInputCheckBox chkAuditEditMode_ABDocuments;
    protected HtmlGenericControl lblAuditDocumentsEdit;
    protected HtmlGenericControl lblAuditOpportunityEdit;
    protected HtmlInputCheckBox chkAuditEditMode_OPPFields;
    protected HtmlGenericControl lblAuditOPPFieldsEdit;
    protected HtmlInputCheckBox chkAuditEditMode_OPPNotes;
    protected HtmlGenericControl lblAuditOPPNotesEdit;
    protected HtmlInputCheckBox chkAuditEditMode_OPPDocuments;
    protected HtmlGenericControl lblAuditOPPDocumentsEdit;
    protected HtmlGenericControl lblAuditCSCaseEdit;
    protected HtmlInputCheckBox chkAuditEditMode_CSFields;
    protected HtmlGenericControl lblAuditCSFieldsEdit;
    protected HtmlInputCheckBox chkAuditEditMode_CSNotes;
    protected HtmlGenericControl lblAuditCSNotesEdit;
    protected HtmlInputCheckBox chkAuditEditMode_CSDocuments;
    protected HtmlGenericControl lblAuditCSDocumentsEdit;
    protected View vueAuditDeleteLog;
    protected Label AuditingFormLabelConfirmDelete;
    protected Panel Panel3;
    protected HtmlGenericControl div1;
    protected Valraria.Web.UI.ImageLinkButton btnAuditingDeleteLogYes;
    protected Valraria.Web.UI.ImageLinkButton btnAuditingDeleteLogNo;
    protected HtmlGenericControl lblAuditingDeleteConfirmation;

    // Security
    protected View SecurityView;
    protected MultiView mtvSecurity;
    protected View vueSecurity;
    protected Label SecurityFormLabel;
    protected Panel Panel4;
    protected HtmlGenericControl divSecurityViewButtons;
    protected Valraria.Web.UI.ImageLinkButton btnSecurityModify;
    /// <summary>
    /// The doubled div prefix is part of the field name and must match the control ID exactly.
    /// </summary>
    protected HtmlGenericControl divdivSecurityEditButtons;
    protected Valraria.Web.UI.ImageLinkButton btnSecuritySave;
    protected Valraria.Web.UI.ImageLinkButton btnSecurityCancel;
    protected Label lblComplexity;
    protected Label lblComplexityWarn;
    protected Label lblComplexityTypes;
    /// <summary>
    /// Security numbers are carried in HtmlInputHidden fields (MinComplexityChars,
    /// MinComplexityLength, MaxNumAttempt, LockoutDuration), so each arrives as text. Any code
    /// turning one into a number must handle empty or non-digit text.
    /// </summary>
    protected HtmlInputHidden MinComplexityChars;
    protected Label lblComplexityTypesExplanation;
    protected Label lblComplexityLength;
    protected HtmlInputHidden MinComplexityLength;
    protected Label lblAcctLockoutTitle;
    protected Label lblWinAuthWarn;
    protected Label lblNumAttempt;
    protected HtmlInputHidden MaxNumAttempt;
    protected Label lblLockoutDuration;
    protected HtmlInputHidden LockoutDuration;
    protected Label lblMinutes;
    protected Label lblLockedUsers;
    /// <summary>
    /// Declared beside lblNoUserLocked. Rows added to a Table in code are not kept in view state,
    /// so they must be added again on each postback.
    /// </summary>
    protected Table tableUsersLocked;
    protected Label lblNoUserLocked;
    protected Label lblMobileAccess;
    protected Label lblMobileAutoLogin;
    protected HtmlInputHidden hidCkMobileAutoLogin;
    /// <summary>
    /// A HiddenField posts back as one string, so a list of users kept in it arrives as text to be
    /// split.
    /// </summary>
    protected HiddenField unLockedUsers;
    protected HiddenField hidTreeStatus;

    #endregion
}
}
