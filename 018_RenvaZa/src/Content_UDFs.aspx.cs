/*
 * Declares the state of an ASP.NET Web Forms admin page derived from MaxAdminContentPage: a
 * resource-manager field, a SaaS flag, a list of three mandatory-option strings and two constants,
 * followed by one protected field per server control. ASP.NET assigns a control field only when
 * the page's control tree holds a control with that exact ID, so these fields start null and are
 * usable only once the tree is built. The controls form a top-level MultiView with two views, a
 * tree with two mirrored toolbars, an item tree with two mirrored toolbars, and one edit panel
 * each for items, alphanumeric, formula, numeric, date, age, table, yes/no and folder entries plus
 * a move-to panel. Most field-type panels repeat the same groups of name, client-type, mandatory,
 * access, creation and description controls.
 */
using Valraria;
using RenvaZa;
using Valraria.Web;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Serialization;

namespace RenvaZa {
public partial class Content_UDFs : MaxAdminContentPage
{
    /// <summary>
    /// No access modifier, so this is private. With no initializer it holds null until a
    /// StrResourceMgr is assigned to it.
    /// </summary>
    StrResourceMgr m_StrResMgr;
    /// <summary>
    /// Protected, so the page class ASP.NET generates from this one can read it. The explicit false
    /// is the same as the default for bool.
    /// </summary>
    protected bool isSaaS = false;
    /// <summary>
    /// An instance field, so every page object (ASP.NET builds a new one per request) gets its own
    /// list. The string array is copied into the List, so adding or removing entries changes only
    /// this request's copy. It has three entries in fixed order: index 0 is
    /// MinimumCharactersLabelForMandatory, 1 is FormulaReturnsTrue and 2 is
    /// EnteredIfFormulaReturnsTrue.
    /// </summary>
    List<String> UdfMandatoryOptionsStrings = new List<string>(new string[] { "MinimumCharactersLabelForMandatory", "FormulaReturnsTrue", "EnteredIfFormulaReturnsTrue" });
    #region "Member Variables"
    /// <summary>
    /// A private const string, so its value is fixed at compile time and is reachable only inside
    /// this class. Code that reads or writes with a different literal than this one would be
    /// working with a different key.
    /// </summary>
    private const string UdfItemSessionVarID = "UdfItemStorage";
    /// <summary>
    /// A single-character constant. For example, string.Join with it over "A" and "B" gives "A|B",
    /// and splitting that on it gives the two parts back. A part that itself contains '|' would
    /// come back as two parts.
    /// </summary>
    private const char CHECKEDNODESSEPARATOR = '|';
    #endregion

    #region "Page Controls"
    /// <summary>
    /// Every field from here on is a control reference. If a field is renamed without a control of
    /// the same ID in the page, it stays null, and the first member access on it throws
    /// NullReferenceException.
    /// </summary>
    protected PlaceHolder ScriptPlaceHolder;
    /// <summary>
    /// SectionSubTitlePanel, MainUdfForm and UdfForm are UpdatePanels. An UpdatePanel needs a
    /// ScriptManager on the page, and ASP.NET throws InvalidOperationException while loading one if
    /// none is present.
    /// </summary>
    protected ScriptManager ScrManager;
    protected PlaceHolder phAddFieldMenu;
    protected System.Web.UI.WebControls.Image SectionImage;
    protected Label SectionTitle;
    protected UpdatePanel SectionSubTitlePanel;
    protected Label SectionSubTitle;
    /// <summary>
    /// A MultiView renders only its active View. When ActiveViewIndex is -1 it renders none, and
    /// setting an index at or beyond its number of views throws.
    /// </summary>
    protected MultiView UDFsMultiView;
    protected View HomePage;
    protected Table HomePageTable;
    protected View UDFView;
    protected UpdatePanel MainUdfForm;
    protected HiddenField UdfTreeViewEnabledFlag;
    /// <summary>
    /// Values of HtmlInputHidden and HiddenField controls are sent to the browser and return in the
    /// posted form as strings. Page script can change them between requests, so any number or flag
    /// kept in one has to be parsed when it is read back.
    /// </summary>
    protected HtmlInputHidden InserRight;
    protected HtmlInputHidden MofifyRight;
    protected HtmlInputHidden DeleteRight;
    protected HtmlInputHidden CurrentSelectedTreeNodeValuePath;
    protected HtmlInputHidden CurrentSelectedTreeNodeOrder;
    protected HtmlInputHidden CurrentTableElemText;
    protected HtmlInputHidden NewlyCreatedNodeValue;
    protected HtmlInputHidden NewlyCreatedNodeOrder;
    protected HtmlInputHidden ParentFolderIsInactive;
    protected Panel MainUdfPanel;
    /// <summary>
    /// First toolbar: this MultiView with add, save-as, items, delete, move and reset-order
    /// buttons. After them come views with Yes/No buttons named for delete and reset-order
    /// confirmation, and a view that has only a cancel button.
    /// </summary>
    protected MultiView UdfButtonsMultiView;
    protected View UdfButtonView;
    protected HtmlGenericControl AddFieldDDMenu;
    protected Valraria.Web.UI.ImageLinkButton AddFieldButton;
    protected Valraria.Web.UI.ImageLinkButton AddFolderButton;
    protected Valraria.Web.UI.ImageLinkButton AddYesNoButton;
    protected Valraria.Web.UI.ImageLinkButton AddAlphanumericButton;
    protected Valraria.Web.UI.ImageLinkButton AddFormulaButton;
    protected Valraria.Web.UI.ImageLinkButton AddNumericButton;
    protected Valraria.Web.UI.ImageLinkButton AddDateButton;
    protected Valraria.Web.UI.ImageLinkButton AddAgeButton;
    protected Valraria.Web.UI.ImageLinkButton AddTableButton;
    protected Valraria.Web.UI.ImageLinkButton SaveAsButton;
    protected Valraria.Web.UI.ImageLinkButton ItemsButton;
    protected Valraria.Web.UI.ImageLinkButton DeleteUdfButton;
    protected Valraria.Web.UI.ImageLinkButton MoveUpButton;
    protected Valraria.Web.UI.ImageLinkButton MoveDownButton;
    protected Valraria.Web.UI.ImageLinkButton MoveToButton;
    protected Valraria.Web.UI.ImageLinkButton ResetOrderButton;
    protected View DeleteUdfConfirmView;
    protected Label DeleteUdfConfirmLabel;
    protected Valraria.Web.UI.ImageLinkButton DeleteUdfYesButton;
    protected Valraria.Web.UI.ImageLinkButton DeleteUdfNoButton;
    protected View ResetOrderUdfConfirmView;
    protected Label ResetOrderUdfConfirmLabel;
    protected Valraria.Web.UI.ImageLinkButton ResetOrderUdfYesButton;
    protected Valraria.Web.UI.ImageLinkButton ResetOrderUdfNoButton;
    protected View ManipulateUdfConfirmView;
    protected Label ManipulateUdfConfirmLabel;
    protected Valraria.Web.UI.ImageLinkButton ManipulateUdfCancelButton;
    protected Label lblName;
    protected Label lblType;
    protected Label lblReqBy;
    /// <summary>
    /// TreeView.FindNode looks a node up by a value path whose parts are joined with the tree's
    /// PathSeparator, '/' by default. It returns null when no node matches, for example after the
    /// node at that path has been removed.
    /// </summary>
    protected TreeView UdfTreeView;
    /// <summary>
    /// Second toolbar: every control of the first toolbar, from UdfButtonsMultiView to
    /// ManipulateUdfCancelButton, has a counterpart here with a 2 suffix. TableRow28 and
    /// TableCell62 have no counterpart. Each field refers to its own control, so setting Visible or
    /// Enabled on one leaves its counterpart unchanged.
    /// </summary>
    protected MultiView UdfButtonsMultiView2;
    protected View UdfButtonView2;
    protected HtmlGenericControl AddFieldDDMenu2;
    protected Valraria.Web.UI.ImageLinkButton AddFieldButton2;
    protected Valraria.Web.UI.ImageLinkButton AddFolderButton2;
    protected Valraria.Web.UI.ImageLinkButton AddYesNoButton2;
    protected Valraria.Web.UI.ImageLinkButton AddAlphanumericButton2;
    protected Valraria.Web.UI.ImageLinkButton AddFormulaButton2;
    protected Valraria.Web.UI.ImageLinkButton AddNumericButton2;
    protected Valraria.Web.UI.ImageLinkButton AddDateButton2;
    protected Valraria.Web.UI.ImageLinkButton AddAgeButton2;
    protected Valraria.Web.UI.ImageLinkButton AddTableButton2;
    protected Valraria.Web.UI.ImageLinkButton SaveAsButton2;
    protected Valraria.Web.UI.ImageLinkButton ItemsButton2;
    protected Valraria.Web.UI.ImageLinkButton DeleteUdfButton2;
    protected Valraria.Web.UI.ImageLinkButton MoveUpButton2;
    protected Valraria.Web.UI.ImageLinkButton MoveDownButton2;
    protected Valraria.Web.UI.ImageLinkButton MoveToButton2;
    protected Valraria.Web.UI.ImageLinkButton ResetOrderButton2;
    protected View DeleteUdfConfirmView2;
    protected Label DeleteUdfConfirmLabel2;
    protected Valraria.Web.UI.ImageLinkButton DeleteUdfYesButton2;
    protected Valraria.Web.UI.ImageLinkButton DeleteUdfNoButton2;
    protected View ResetOrderUdfConfirmView2;
    protected Label ResetOrderUdfConfirmLabel2;
    protected TableRow TableRow28;
    protected TableCell TableCell62;
    protected Valraria.Web.UI.ImageLinkButton ResetOrderUdfYesButton2;
    protected Valraria.Web.UI.ImageLinkButton ResetOrderUdfNoButton2;
    protected View ManipulateUdfConfirmView2;
    protected Label ManipulateUdfConfirmLabel2;
    protected Valraria.Web.UI.ImageLinkButton ManipulateUdfCancelButton2;
    /// <summary>
    /// Item panel toolbar: fifteen controls from UdfItemButtonsMultiView to
    /// ResetOrderUdfItemNoButton, covering move, delete, reset-order and cancel buttons and the
    /// delete and reset-order confirmation views. The same fifteen names appear again with a 2
    /// suffix from UdfItemButtonsMultiView2 on, and the two sets are separate controls.
    /// </summary>
    protected Panel UdfItemPanel;
    protected MultiView UdfItemButtonsMultiView;
    protected View UdfItemButtonView;
    protected Valraria.Web.UI.ImageLinkButton MoveUpUdfItemButton;
    protected Valraria.Web.UI.ImageLinkButton MoveDownUdfItemButton;
    protected Valraria.Web.UI.ImageLinkButton DeleteUdfItemButton;
    protected Valraria.Web.UI.ImageLinkButton ResetOrderUdfItemButton;
    protected Valraria.Web.UI.ImageLinkButton CancelUdfItemButton;
    protected View DeleteUdfItemConfirmView;
    protected Label DeleteUdfItemConfirmLabel;
    protected Valraria.Web.UI.ImageLinkButton DeleteUdfItemYesButton;
    protected Valraria.Web.UI.ImageLinkButton DeleteUdfItemNoButton;
    protected View ResetOrderUdfItemConfirmView;
    protected Label ResetOrderUdfItemConfirmLabel;
    protected Valraria.Web.UI.ImageLinkButton ResetOrderUdfItemYesButton;
    protected Valraria.Web.UI.ImageLinkButton ResetOrderUdfItemNoButton;
    protected TreeView UdfItemTreeView;
    protected MultiView UdfItemButtonsMultiView2;
    protected View UdfItemButtonView2;
    protected Valraria.Web.UI.ImageLinkButton MoveUpUdfItemButton2;
    protected Valraria.Web.UI.ImageLinkButton MoveDownUdfItemButton2;
    protected Valraria.Web.UI.ImageLinkButton DeleteUdfItemButton2;
    protected Valraria.Web.UI.ImageLinkButton ResetOrderUdfItemButton2;
    protected Valraria.Web.UI.ImageLinkButton CancelUdfItemButton2;
    protected View DeleteUdfItemConfirmView2;
    protected Label DeleteUdfItemConfirmLabel2;
    protected Valraria.Web.UI.ImageLinkButton DeleteUdfItemYesButton2;
    protected Valraria.Web.UI.ImageLinkButton DeleteUdfItemNoButton2;
    protected View ResetOrderUdfItemConfirmView2;
    protected Label ResetOrderUdfItemConfirmLabel2;
    protected Valraria.Web.UI.ImageLinkButton ResetOrderUdfItemYesButton2;
    protected Valraria.Web.UI.ImageLinkButton ResetOrderUdfItemNoButton2;
    /// <summary>
    /// An asynchronous postback re-renders only UpdatePanel content. A change made during one to a
    /// control outside every UpdatePanel does not reach the browser until a full postback.
    /// </summary>
    protected UpdatePanel UdfForm;
    protected Panel UdfItemUpdatePanel;
    protected Label UdfItemFormLabel;
    protected Valraria.Web.UI.ImageLinkButton UdfItemSubmitButton;
    protected Valraria.Web.UI.ImageLinkButton UdfItemCancelButton;
    protected Table Table2;
    protected Label Label3;
    protected Label lblItemName;
    protected TextBox UdfItemName;
    /// <summary>
    /// Each of the nine edit forms (item, alphanumeric, formula, numeric, date, age, table, yes/no,
    /// folder) has a DuplicateNameWarning label next to its name box. The move-to form has
    /// UdfMoveToWarning in its place.
    /// </summary>
    protected Label UdfItemDuplicateNameWarning;
    protected Label lblCreationDetails;
    protected Label lblItemCreator;
    /// <summary>
    /// Setting SelectedValue on a DropDownList to a value that is not among its Items throws
    /// ArgumentOutOfRangeException. This holds for every Creator, RequestedBy, Owner and ReadAccess
    /// list below.
    /// </summary>
    protected DropDownList UdfItemCreator;
    protected Label lblItemRequestedBy;
    protected DropDownList UdfItemRequestedBy;
    /// <summary>
    /// An unchecked CheckBox posts no value at all, yet ASP.NET still reports Checked as false
    /// after the postback, so Checked reflects both states.
    /// </summary>
    protected CheckBox UdfItemInactive;
    protected CheckBox UdfItemDefault;
    protected Panel UdfAlphanumericPanel;
    protected Label UdfAlphanumericFormLabel;
    protected Table Table3;
    protected Valraria.Web.UI.ImageLinkButton UdfAlphanumericSubmitButton;
    protected Valraria.Web.UI.ImageLinkButton UdfAlphanumericCancelButton;
    protected Label lblFldProp;
    protected Label lblFolderName;
    protected TextBox UdfAlphanumericParentFolder;
    protected Label lblAlphanumericName;
    protected TextBox UdfAlphanumericName;
    protected Label UdfAlphanumericDuplicateNameWarning;
    protected TableRow UdfAlphanumericAbEntrySettings;
    protected Label lblFldMaybeAdded;
    /// <summary>
    /// The Company, Individual and Contact check boxes and the MustSelectClientType label recur in
    /// the alphanumeric, formula, numeric, date, age, table and yes/no forms. The item, folder and
    /// move-to forms have none of them.
    /// </summary>
    protected CheckBox UdfAlphanumericAddedToCompany;
    protected CheckBox UdfAlphanumericAddedToIndividual;
    protected CheckBox UdfAlphanumericAddedToContact;
    protected Label UdfAlphanumericMustSelectClientType;
    protected Label Label1;
    protected CheckBox UdfAlphanumericEncrypted;
    protected CheckBox UdfAlphanumericInactive;
    protected Label UdfAlphanumericInactiveError;
    protected CheckBox UdfAlphanumericUrl;
    protected Label lblAlphanumericMaximumCharacters;
    /// <summary>
    /// Only the alphanumeric form pairs its maximum-characters box with a HiddenField. Its string
    /// lives in Value, not Text, and comes back from the browser with the post.
    /// </summary>
    protected HiddenField UdfAlphanumericMaximumCharactersTemp;
    /// <summary>
    /// Text is a string. int.TryParse returns false, without throwing, for an empty entry, for
    /// "abc", or for "99999999999", which is beyond Int32 range.
    /// </summary>
    protected TextBox UdfAlphanumericMaximumCharacters;
    protected Label UdfAlphanumericMaxCharsValidator;
    protected TableCell TableCell67;
    protected Label UdfAlphanumericMandatoryOptionsLabel;
    /// <summary>
    /// Mandatory-condition group: a saved-option HiddenField, a conditions table, a
    /// RadioButtonList, an insert-field Button, a formula box and an error label. The numeric, date
    /// and table forms repeat these six controls with their own prefixes. The yes/no form has only
    /// the UdfYesNoMandatory box, and the formula and age forms have none of them.
    /// </summary>
    protected HiddenField UdfAlphanumericSavedMandatoryOption;
    protected Table UdfAlphanumericMandatoryConditionsTable;
    protected TableRow TableRow37;
    protected TableCell TableCell64;
    /// <summary>
    /// RadioButtonList.SelectedIndex is -1 while no option is chosen, and SelectedItem is then
    /// null.
    /// </summary>
    protected RadioButtonList UdfAlphanumericMandatoryOptions;
    protected TableCell TableCell65;
    /// <summary>
    /// Unlike the Valraria ImageLinkButton controls, this is a standard Button. With
    /// UseSubmitBehavior at its default of true, it posts back through the browser's own submit
    /// input.
    /// </summary>
    protected Button UdfAlphanumericInsertFieldForMandatoryCondition;
    protected TableRow TableRow38;
    protected TableCell TableCell66;
    protected TextBox UdfAlphanumericMandatoryFormulaText;
    protected Label UdfAlphanumericMandatoryFormulaError;
    protected Label lblAccessRight;
    protected Label lblAlphanumericOwner;
    protected DropDownList UdfAlphanumericOwner;
    protected Label lblAlphanumericReadAccess;
    protected DropDownList UdfAlphanumericReadAccess;
    protected Label lblCreationDetails1;
    protected Label lblAlphanumericCreator;
    protected DropDownList UdfAlphanumericCreator;
    protected Label lblAlphanumericRequestedBy;
    protected DropDownList UdfAlphanumericRequestedBy;
    protected Label lblAlphanumericDescription;
    /// <summary>
    /// A DescriptionLengthError label follows the description box in the same seven forms that
    /// carry the client-type boxes: alphanumeric, formula, numeric, date, age, table and yes/no.
    /// </summary>
    protected TextBox UdfAlphanumericDescription;
    protected Label UdfAlphanumericDescriptionLengthError;
    /// <summary>
    /// The formula panel declares most of its TableRow and TableCell wrappers as fields. Setting a
    /// TableRow's Visible to false keeps the row and every control inside it from rendering, so
    /// rows such as FormulaAttrMaxCharsRow or FormulaAttrDecPlacesRow can be hidden as whole units.
    /// </summary>
    protected Panel UdfFormulaPanel;
    protected Label UdfFormulaFormLabel;
    protected Table Table5;
    protected TableRow TableRow19;
    protected TableCell TableCell25;
    protected Valraria.Web.UI.ImageLinkButton UdfFormulaSubmitButton;
    protected Valraria.Web.UI.ImageLinkButton UdfFormulaCancelButton;
    protected Table Table6;
    protected TableRow TableRow20;
    protected TableCell TableCell26;
    protected Label lblFldProp44;
    protected TableRow TableRow21;
    protected TableCell TableCell27;
    protected Label lblParentFolder44;
    protected TableCell TableCell28;
    protected TextBox UdfFormulaParentFolder;
    protected TableRow TableRow22;
    protected TableCell TableCell29;
    protected Label lblFormulaName;
    protected TableCell TableCell30;
    protected TextBox UdfFormulaName;
    protected TableRow TableRow23;
    protected TableCell TableCell31;
    protected Label UdfFormulaDuplicateNameWarning;
    protected TableRow UdfFormulaAbEntrySettings;
    protected TableCell TableCell32;
    protected Label lblFldMaybeAdded44;
    protected CheckBox UdfFormulaAddedToCompany;
    protected CheckBox UdfFormulaAddedToIndividual;
    protected CheckBox UdfFormulaAddedToContact;
    protected TableRow TableRow24;
    protected TableCell TableCell33;
    protected Label UdfFormulaMustSelectClientType;
    protected TableRow FormulaRow1;
    protected TableCell TableCell50;
    protected Button btnInsertField;
    protected TableRow FormulaRow2;
    protected TableCell TableCell51;
    protected Label lblFormulaHeader;
    protected TableRow FormulaRow3;
    protected TableCell TableCell52;
    protected TextBox txtFormula;
    protected TableRow TableRow26;
    protected TableCell TableCell55;
    protected Label UdfFormulaProblem;
    protected TableRow TableRow25;
    protected TableCell TableCell34;
    protected Label Label7;
    protected TableRow FormulaRow4;
    protected TableCell TableCell53;
    protected Label lblFormulaReturnType;
    protected TableCell TableCell54;
    /// <summary>
    /// The attribute rows after this list hold controls that also exist on the typed forms.
    /// Encrypted, URL and maximum characters appear on the alphanumeric form; currency and decimal
    /// places on the numeric form; hotlist, annually recurring event and retain year on the date
    /// form.
    /// </summary>
    protected DropDownList UdfFormulaReturnType;
    protected TableRow FormulaAttrEncryptedRow;
    protected TableCell TableCell35;
    protected CheckBox UdfFormulaEncrypted;
    protected TableRow FormulaAttrInactiveRow;
    protected TableCell TableCell36;
    protected CheckBox UdfFormulaInactive;
    protected TableRow FormulaAttrURL;
    protected TableCell TableCell83;
    protected CheckBox UdfFormulaUrl;
    protected TableRow FormulaAttrInactive2Row;
    protected TableCell TableCell37;
    protected Label UdfFormulaInactiveError;
    protected TableRow FormulaAttrMaxCharsRow;
    protected TableCell TableCell38;
    protected Label lblFormulaMaximumCharacters;
    protected TextBox UdfFormulaMaximumCharacters;
    protected TableRow FormulaAttrMaxChars2Row;
    protected TableCell TableCell39;
    protected Label UdfFormulaMaxCharsValidator;
    protected TableRow FormulaAttrDecPlacesRow;
    protected TableCell TableCell63;
    protected CheckBox UdfFormulaCurrency;
    protected TableRow TableRow29;
    protected TableCell TableCell56;
    protected Label lblFormulaDecimalPlaces;
    /// <summary>
    /// Like UdfNumericDecimalPlaces, this is free text paired with its own validator label, so a
    /// value such as "2.5" or "-1" reaches the server as typed.
    /// </summary>
    protected TextBox UdfFormulaDecimalPlaces;
    protected TableRow FormulaAttrDecPlaces2Row;
    protected TableCell TableCell57;
    protected Label UdfFormulaDecPlacesValidator;
    protected TableRow FormulaAttrInHotlistRow;
    protected TableCell TableCell58;
    protected CheckBox UdfFormulaIncludeInHotlist;
    protected TableRow FormulaAttrAnnuallyRecurringEvent;
    protected TableCell TableCell59;
    protected CheckBox UdfFormulaAnnuallyRecurringEvent;
    protected TableRow FormulaAttrRetainYear;
    protected TableCell TableCell60;
    protected CheckBox UdfFormulaRetainYear;
    protected TableRow TableRow31;
    protected TableCell TableCell40;
    protected Label lblAccessRight44;
    protected TableRow TableRow32;
    protected TableCell TableCell41;
    protected Label lblFormulaOwner;
    protected TableCell TableCell42;
    protected DropDownList UdfFormulaOwner;
    protected TableRow TableRow33;
    protected TableCell TableCell43;
    protected Label lblFormulaReadAccess;
    protected TableCell TableCell44;
    protected DropDownList UdfFormulaReadAccess;
    protected TableRow TableRow34;
    protected TableCell TableCell45;
    protected Label lblCreationDetails44;
    protected TableRow TableRow35;
    protected TableCell TableCell46;
    protected Label lblFormulaCreator;
    protected TableCell TableCell47;
    protected DropDownList UdfFormulaCreator;
    protected TableRow TableRow36;
    protected TableCell TableCell48;
    protected Label lblFormulaRequestedBy;
    protected TableCell TableCell49;
    protected DropDownList UdfFormulaRequestedBy;
    protected Label lblFormulaDescription;
    protected TextBox UdfFormulaDescription;
    protected Label UdfFormulaDescriptionLengthError;
    protected Panel UdfNumericPanel;
    protected Label UdfNumericFormLabel;
    protected Valraria.Web.UI.ImageLinkButton UdfNumericSubmitButton;
    protected Valraria.Web.UI.ImageLinkButton UdfNumericCancelButton;
    protected Label lblFldProp1;
    protected Label lblFolderName1;
    protected TextBox UdfNumericParentFolder;
    protected Label lblNumericName;
    protected TextBox UdfNumericName;
    protected Label UdfNumericDuplicateNameWarning;
    protected TableRow UdfNumericAbEntrySettings;
    protected Label lblFldMaybeAdded1;
    protected CheckBox UdfNumericAddedToCompany;
    protected CheckBox UdfNumericAddedToIndividual;
    protected CheckBox UdfNumericAddedToContact;
    protected Label UdfNumericMustSelectClientType;
    protected Label lblAttribute;
    protected CheckBox UdfNumericInactive;
    protected CheckBox UdfNumericCurrency;
    protected Label UdfNumericInactiveError;
    protected Label lblNumericDecimalPlaces;
    protected TextBox UdfNumericDecimalPlaces;
    protected Label UdfNumericDecPlacesValidator;
    protected TableRow TableRow30;
    protected TableCell TableCell68;
    protected Label UdfNumericMandatoryOptionsLabel;
    protected TableCell TableCell69;
    protected HiddenField UdfNumericSavedMandatoryOption;
    protected Table UdfNumericMandatoryConditionsTable;
    protected TableRow TableRow39;
    protected TableCell TableCell70;
    protected RadioButtonList UdfNumericMandatoryOptions;
    protected TableCell TableCell71;
    protected Button UdfNumericInsertFieldForMandatoryCondition;
    protected TableRow TableRow40;
    protected TableCell TableCell72;
    protected TextBox UdfNumericMandatoryFormulaText;
    protected Label UdfNumericMandatoryFormulaError;
    protected Label lblAccessRight1;
    protected Label lblNumericOwner;
    protected DropDownList UdfNumericOwner;
    protected Label lblNumericReadAccess;
    protected DropDownList UdfNumericReadAccess;
    protected Label lblCreationDetail;
    protected Label lblNumericCreator;
    protected DropDownList UdfNumericCreator;
    protected Label lblNumericRequestedBy;
    protected DropDownList UdfNumericRequestedBy;
    protected Label lblNumericDescription;
    protected TextBox UdfNumericDescription;
    protected Label UdfNumericDescriptionLengthError;
    protected Panel UdfDatePanel;
    protected Label UdfDateFormLabel;
    protected Valraria.Web.UI.ImageLinkButton UdfDateSubmitButton;
    protected Valraria.Web.UI.ImageLinkButton UdfDateCancelButton;
    protected Label lblFldProp2;
    protected Label lblFolderName2;
    protected TextBox UdfDateParentFolder;
    protected Label lblDateName;
    protected TextBox UdfDateName;
    protected Label UdfDateDuplicateNameWarning;
    protected TableRow UdfDateAbEntrySettings;
    protected Label lblFldMaybeAdded2;
    protected CheckBox UdfDateAddedToCompany;
    protected CheckBox UdfDateAddedToIndividual;
    protected CheckBox UdfDateAddedToContact;
    protected TableRow TableRow1;
    protected TableCell TableCell2;
    protected Label UdfDateMustSelectClientType;
    protected Label lblAttribute2;
    protected CheckBox UdfDateIncludeInHotlist;
    protected CheckBox UdfDateAnnuallyRecurringEvent;
    protected CheckBox UdfDateRetainYear;
    protected CheckBox UdfDateInactive;
    protected Label UdfDateInactiveError;
    protected TableRow TableRow41;
    protected TableCell TableCell73;
    protected Label UdfDateMandatoryOptionsLabel;
    protected TableCell TableCell74;
    protected HiddenField UdfDateSavedMandatoryOption;
    protected Table UdfDateMandatoryConditionsTable;
    protected TableRow TableRow42;
    protected TableCell TableCell75;
    protected RadioButtonList UdfDateMandatoryOptions;
    protected TableCell TableCell76;
    protected Button UdfDateInsertFieldForMandatoryCondition;
    protected TableRow TableRow43;
    protected TableCell TableCell77;
    protected TextBox UdfDateMandatoryFormulaText;
    protected Label UdfDateMandatoryFormulaError;
    protected Label lblAccessRight2;
    protected Label lblDateOwner;
    protected DropDownList UdfDateOwner;
    protected Label lblDateReadAccess;
    protected DropDownList UdfDateReadAccess;
    protected Label lblCreationDetails2;
    protected Label lblDateCreator;
    protected DropDownList UdfDateCreator;
    protected Label lblDateRequestedBy;
    protected DropDownList UdfDateRequestedBy;
    protected Label lblDateDescription;
    protected TextBox UdfDateDescription;
    protected Label UdfDateDescriptionLengthError;
    protected Panel UdfAgePanel;
    protected Label UdfAgeFormLabel;
    protected Valraria.Web.UI.ImageLinkButton UdfAgeSubmitButton;
    protected Valraria.Web.UI.ImageLinkButton UdfAgeCancelButton;
    protected Label lblFldPropAge;
    protected Label lblFolderNameAge;
    protected TextBox UdfAgeParentFolder;
    protected Label lblAgeName;
    protected TextBox UdfAgeName;
    protected Label lblAgeDateField;
    /// <summary>
    /// The age form has a date-field text box with btnAgeInsertField beside it, plus
    /// calculation-method and format lists. It has an Inactive box, but it is the only typed form
    /// with no InactiveError label, and it has no mandatory group.
    /// </summary>
    protected TextBox UdfAgeDateField;
    protected Button btnAgeInsertField;
    protected Label UdfAgeDuplicateNameWarning;
    protected TableRow UdfAgeAbEntrySettings;
    protected Label lblFldMaybeAddedAge;
    protected CheckBox UdfAgeAddedToCompany;
    protected CheckBox UdfAgeAddedToIndividual;
    protected CheckBox UdfAgeAddedToContact;
    protected Label UdfAgeMustSelectClientType;
    protected Label lblAttributeAge;
    protected Label lblUdfAgeCalcmethod;
    /// <summary>
    /// A DropDownList with items always has one selected. With nothing chosen, SelectedIndex is 0,
    /// so the first entry counts as selected.
    /// </summary>
    protected DropDownList UdfAgeCalcMethod;
    protected Label lblUdfAgeFormat;
    protected DropDownList UdfAgeFormat;
    protected CheckBox UdfAgeInactive;
    protected Label lblAccessRightAge;
    protected Label lblAgeOwner;
    protected DropDownList UdfAgeOwner;
    protected Label lblAgeReadAccess;
    protected DropDownList UdfAgeReadAccess;
    protected Label lblCreationDetailsAge;
    protected Label lblAgeCreator;
    protected DropDownList UdfAgeCreator;
    protected Label lblAgeRequestedBy;
    protected DropDownList UdfAgeRequestedBy;
    protected Label lblAgeDescription;
    protected TextBox UdfAgeDescription;
    protected Label UdfAgeDescriptionLengthError;
    protected Panel UdfTablePanel;
    protected Label UdfTableFormLabel;
    protected Valraria.Web.UI.ImageLinkButton UdfTableSubmitButton;
    protected Valraria.Web.UI.ImageLinkButton UdfTableCancelButton;
    protected Label lblFldProp3;
    protected Label lblFolderName3;
    protected TextBox UdfTableParentFolder;
    protected Label lblTableName;
    protected TextBox UdfTableName;
    protected Label UdfTableDuplicateNameWarning;
    protected TableRow UdfTableAbEntrySettings;
    protected Label lblFldMaybeAdded3;
    protected CheckBox UdfTableAddedToCompany;
    protected CheckBox UdfTableAddedToIndividual;
    protected CheckBox UdfTableAddedToContact;
    protected TableRow TableRow2;
    protected TableCell TableCell3;
    protected Label UdfTableMustSelectClientType;
    protected Label lblAttribute3;
    protected CheckBox UdfTableSingleSelection;
    protected CheckBox UdfTableInactive;
    protected Label UdfTableInactiveError;
    protected TableRow TableRow44;
    protected TableCell TableCell78;
    protected Label UdfTableMandatoryOptionsLabel;
    protected TableCell TableCell79;
    protected HiddenField UdfTableSavedMandatoryOption;
    protected Table UdfTableMandatoryConditionsTable;
    protected TableRow TableRow45;
    protected TableCell TableCell80;
    protected RadioButtonList UdfTableMandatoryOptions;
    protected TableCell TableCell81;
    protected Button UdfTableInsertFieldForMandatoryCondition;
    protected TableRow TableRow46;
    protected TableCell TableCell82;
    protected TextBox UdfTableMandatoryFormulaText;
    protected Label UdfTableMandatoryFormulaError;
    protected Label lblAccessRight3;
    protected Label lblTableOwner;
    protected DropDownList UdfTableOwner;
    protected Label lblTableReadAccess;
    protected DropDownList UdfTableReadAccess;
    protected Label lblCreationDetails3;
    protected Label lblTableCreator;
    protected DropDownList UdfTableCreator;
    protected Label lblTableRequestedBy;
    protected DropDownList UdfTableRequestedBy;
    protected Label lblTableDescription;
    protected TextBox UdfTableDescription;
    protected Label UdfTableDescriptionLengthError;
    protected Panel UdfYesNoPanel;
    protected Label UdfYesNoFormLabel;
    protected Table Table1;
    protected TableRow TableRow3;
    protected TableCell TableCell1;
    protected Valraria.Web.UI.ImageLinkButton UdfYesNoSubmitButton;
    protected Valraria.Web.UI.ImageLinkButton UdfYesNoCancelButton;
    protected Table Table4;
    protected TableRow TableRow4;
    protected TableCell TableCell4;
    protected Label lblFldProp4;
    protected TableRow TableRow5;
    protected TableCell TableCell5;
    protected Label lblFolderName5;
    protected TableCell TableCell6;
    protected TextBox UdfYesNoParentFolder;
    protected TableRow TableRow6;
    protected TableCell TableCell7;
    protected Label lblYesNoName;
    protected TableCell TableCell8;
    protected TextBox UdfYesNoName;
    protected TableRow TableRow7;
    protected TableCell TableCell9;
    protected Label UdfYesNoDuplicateNameWarning;
    protected TableRow UdfYesNoAbEntrySettings;
    protected TableCell TableCell10;
    protected Label Label6;
    protected CheckBox UdfYesNoAddedToCompany;
    protected CheckBox UdfYesNoAddedToIndividual;
    protected CheckBox UdfYesNoAddedToContact;
    protected TableRow TableRow8;
    protected TableCell TableCell11;
    protected Label UdfYesNoMustSelectClientType;
    protected TableRow TableRow9;
    protected TableCell TableCell12;
    protected Label lblAttribute4;
    protected TableRow TableRow27;
    protected TableCell TableCell61;
    /// <summary>
    /// A single CheckBox stands in for the mandatory RadioButtonList and formula group that the
    /// alphanumeric, numeric, date and table forms use.
    /// </summary>
    protected CheckBox UdfYesNoMandatory;
    protected TableRow TableRow10;
    protected TableCell TableCell13;
    protected CheckBox UdfYesNoInactive;
    protected TableRow TableRow11;
    protected TableCell TableCell14;
    protected Label UdfYesNoInactiveError;
    protected TableRow TableRow12;
    protected TableCell TableCell15;
    protected Label lblAccessRight4;
    protected TableRow TableRow13;
    protected TableCell TableCell16;
    protected Label lblYesNoOwner;
    protected TableCell TableCell17;
    protected DropDownList UdfYesNoOwner;
    protected TableRow TableRow14;
    protected TableCell TableCell18;
    protected Label lblYesNoReadAccess;
    protected TableCell TableCell19;
    protected DropDownList UdfYesNoReadAccess;
    protected TableRow TableRow15;
    protected TableCell TableCell20;
    protected Label lblCreationDetails4;
    protected TableRow TableRow16;
    protected TableCell TableCell21;
    protected Label lblYesNoCreator;
    protected TableCell TableCell22;
    protected DropDownList UdfYesNoCreator;
    protected TableRow TableRow17;
    protected TableCell TableCell23;
    protected Label lblYesNoRequestedBy;
    protected TableCell TableCell24;
    protected DropDownList UdfYesNoRequestedBy;
    protected TableRow TableRow18;
    protected Label lblYesNoDescription;
    protected TextBox UdfYesNoDescription;
    protected Label UdfYesNoDescriptionLengthError;
    /// <summary>
    /// The folder form has only parent, name and inactive controls, plus a hidden flag and an error
    /// label named for mandatory content. It has none of the client-type, access, creation or
    /// description groups.
    /// </summary>
    protected Panel UdfFolderPanel;
    protected Label UdfFolderFormLabel;
    protected Valraria.Web.UI.ImageLinkButton UdfFolderSubmitButton;
    protected Valraria.Web.UI.ImageLinkButton UdfFolderCancelButton;
    protected Label lblFolderProp;
    protected Label lblParentFolder;
    protected TextBox UdfFolderParentFolder;
    protected Label lblFolderName4;
    protected TextBox UdfFolderName;
    protected CheckBox UdfFolderInactive;
    /// <summary>
    /// Its Value is a string. Comparing it with a bool needs a parse, and bool.TryParse accepts
    /// only "true" or "false" in any letter case, with surrounding whitespace ignored.
    /// </summary>
    protected HtmlInputHidden UdfFolderContainsMandatoryFlag;
    protected Label UdfFolderContainsMandatoryError;
    protected Label UdfFolderDuplicateNameWarning;
    /// <summary>
    /// The move-to form holds a name text box, a destination list UdfMoveToFolder, a hidden input
    /// and a warning label. Unlike the edit forms, it has no duplicate-name label.
    /// </summary>
    protected Panel UdfMoveToPanel;
    protected Label UdfMoveToFormLabel;
    protected Valraria.Web.UI.ImageLinkButton UdfMoveToSubmitButton;
    protected Valraria.Web.UI.ImageLinkButton UdfMoveToCancelButton;
    protected Label lblFldProp5;
    protected Label lblMoveToName;
    protected TextBox UdfMoveToName;
    protected Label lblFolder;
    /// <summary>
    /// If this list has no items, SelectedIndex is -1 and SelectedItem is null. A read of
    /// SelectedItem.Value in that state throws NullReferenceException.
    /// </summary>
    protected DropDownList UdfMoveToFolder;
    protected HtmlInputHidden UdfMoveToMandatory;
    /// <summary>
    /// A Label whose Visible is false is not rendered at all, so it sends nothing to the browser
    /// rather than an empty element.
    /// </summary>
    protected Label UdfMoveToWarning;
    #endregion
}
}
