/*
 * Server side of a mobile page that shows one opportunity: its header values, a localized action
 * menu and a configurable key-field panel. Page_Load checks the session user's rights. When the
 * query string carries a key, DisplayTombstone loads the entry and runs DisplayOpportunity,
 * setLinkUrls and checkMandatoryFields in that order, and getActionMenuList then turns the
 * resulting flags and URLs into HTML list items. The key-field panel comes from the static web
 * method GetKeyFields, which has no page instance. The instance code therefore leaves the entry,
 * its field definitions and the chosen key-field set in session for it. Labels, values and links
 * are handed on through protected string fields rather than return values.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Data.SqlClient;

using System.Globalization;
using Valraria.Wireless;
using Valraria;
using Valraria.Portal.Shared;
using Valraria.Web;
using RenvaZa;
using Wireless.UserControls;
using System.Collections.Generic;
using System.Web.Services;


namespace Valraria.Wireless.Content.Opportinities
{
    /// <summary>
    /// Page class derived from MaxWirelessPage. Members used below but not declared here, such as
    /// stringBackUrl, strAppPath, isTablet, isTeamEdition, StrResMgr, AbMaster and LoginString, are
    /// inherited from that base.
    /// </summary>
    public class TDetails : MaxWirelessPage
    {
        public const bool DoNotShowEmptyRows = true;
        /// <summary>
        /// Encoded opportunity key taken from the "key" query-string parameter. It stays null when
        /// that parameter is absent, so DisplayTombstone, getActionUrl and the session key
        /// bookkeeping in Page_Load only run or succeed once it is set.
        /// </summary>
        private Encodable CurrentKey;
        /// <summary>
        /// Opportunity loaded by DisplayTombstone from CurrentKey. It is also copied into session
        /// under "__max_current_opp_entry", which is where the static GetKeyFields reads it back.
        /// </summary>
        private Valraria.Data.Opportunity CurrentEntry;  //mla41767 Use of this variable for passing opp entry

        protected global::Wireless.UserControls.Overlay idOverlay;

        /// <summary>
        /// Page title: the raw opportunity objective, or a localized fallback when the objective is
        /// blank or whitespace. getActionUrl also stores it in session as the parent name for note
        /// and document pages.
        /// </summary>
        protected string strTitle = "";
        /// <summary>
        /// The labels from here down are filled by SetInterfaceStrings from the string resource
        /// manager. Those ending in ": " can later be rewritten by checkMandatoryFields into a
        /// starred form, optionally wrapped in a red span.
        /// </summary>
        protected string interfaceStringNoValue = "";
        protected string interfaceStringProbability = "";
        protected string interfaceStringStage = "";
        protected string interfaceStringStageAge = "";
        protected string interfaceStringConfidence = "";
        protected string interfaceStringStatus = "";
        protected string interfaceStringCompanyIndiv = "";
        protected string interfaceStringContact = "";
        protected string interfaceStringObjective = "";
        protected string interfaceStringProduct = "";
        protected string interfaceStringCategory = "";
        protected string interfaceStringDescription = "";
        protected string interfaceStringKeyFields = "";
        protected string interfaceStringOtherInfo = "";
        protected string interfaceStringCompetitors = "";
        protected string interfaceStringPartners = "";
        protected string interfaceStringStrategy = "";
        protected string interfaceStringCreationDate = "";
        protected string interfaceStringRevenue = "";
        protected string interfaceStringCompletion = "";
        protected string interfaceStringReason = "";
        protected string interfaceStringComment = "";
        protected string interfaceStringLostTo = "";
        /// <summary>
        /// Captions for the key-field panel toggle that shows or hides rows without a value; the
        /// current mode itself is kept in showblank.
        /// </summary>
        protected string interfaceStringShowBlankItem = "";
        protected string interfaceStringHideBlankItem = "";

        // Action menu items
        protected string interfaceStringOppAction = "";
        /// <summary>
        /// Action menu captions, also loaded by SetInterfaceStrings. getActionMenuList places a
        /// caption into the HTML only when its menu item passes the rights checks there.
        /// </summary>
        protected string interfaceStringActionModify = "";
        protected string interfaceStringActionEditStatus = "";
        protected string interfaceStringActionEditContact = "";
        protected string interfaceActionProduct = "";
        protected string interfaceActionCategory = "";
        protected string interfaceActionSaleTeam = "";
        protected string interfaceActionCompetitor = "";
        protected string interfaceActionPartners = "";
        protected string interfaceStringActionAddApptment = "";
        protected string interfaceStringActionAddTask = "";
        protected string interfaceStringActionWriteNote = "";
        protected string interfaceStringActionWriteEmail = "";
        protected string interfaceStringActionCreateCase = "";
        protected string interfaceStringActionCreateOpp = "";
        protected string interfaceStringActionDrawMap = "";
        protected string interfaceStringActionAddFavorite = "";
        protected string interfaceStringActionRemoveFromFavorite = "";
        protected string interfaceStringActionDelete = "";

        //mla07124 Links relating to counts
        protected string strUdfUrl = "";
        /// <summary>
        /// Links to related lists (UDFs, appointments, notes and documents), built by setLinkUrls
        /// through getActionUrl.
        /// </summary>
        protected string strActivityUrl = "";
        protected string strNoteUrl = "";
        protected string strDocsUrl = "";

        //add restful url
        protected string strActionModifyUrl = "";
        /// <summary>
        /// Targets for each action menu item, filled one per action by setLinkUrls. They stay empty
        /// for a request without a key, because setLinkUrls is only reached through
        /// DisplayTombstone.
        /// </summary>
        protected string strActionEditStatusUrl = "";
        protected string strActionEditContactUrl = "";
        protected string strActionEditProductUrl = "";
        protected string strActionEditCategoriesUrl = "";
        protected string strActionEditSalesTeamUrl = "";
        protected string strActionEditCompetitorUrl = "";
        protected string strActionEditPartnersUrl = "";
        protected string strActionAddApptmentUrl = "";
        protected string strActionAddTaskUrl = "";
        protected string strActionWriteNoteUrl = "";
        protected string strActionCreateCaseUrl = "";
        protected string strActionCreateOppUrl = "";
        protected string strActionDrawMapUrl = "";
        protected string strActionAddFavoriteUrl = "";
        protected string strActionRemoveFromFavoriteUrl = "";
        protected string strActionDeleteUrl = "";
        protected string strActionEmailUrl = "";

        /// <summary>
        /// Closing probability followed by a percent sign. It is paired with strProbabilityColor,
        /// which DisplayOpportunity picks from three bands.
        /// </summary>
        protected string strProbability = "";
        protected string strProbabilityColor = "";
        protected string strStage = "";
        protected string strStageAge = "";
        protected string strConfidence = "";
        protected string strStatus = "";
        /// <summary>
        /// Name of the opportunity's parent entry. The matching URL below is built only when that
        /// entry resolves, and it is blanked for users without the address-book read right.
        /// </summary>
        protected string strCompanyIndiv = "";
        protected string strCompanyIndivUrl = "";
        protected string strContact = "";
        protected string strContactUrl = "";
        protected string strObjective = "";
        protected string strProduct = "";
        protected string strCategory = "";
        protected string strDescription = "";
        protected string strOtherInfo = "";
        protected string strCompetitors = "";
        protected string strPartners = "";
        protected string strStrategy = "";
        protected string strCreationDate = "";
        /// <summary>
        /// Revenue text. Which revenue field and which currency formatting are used depends on the
        /// status value and on the currency settings; see DisplayOpportunity.
        /// </summary>
        protected string strRevenue = "";
        protected string strCompletion = "";
        protected string strReason = "";
        protected string strComment = "";
        protected string strLostTo = "";
        /// <summary>
        /// Warning text, set only when checkMandatoryFields finds at least one required field
        /// empty.
        /// </summary>
        protected string strWarnMsg = "";

        /// <summary>
        /// Pipe-separated address of the parent or contact entry, filled by GetAssociateAbEntryInfo
        /// for the map action. It is empty when that lookup fails.
        /// </summary>
        private string addressInfo = "";
        /// <summary>
        /// Recipient for the WriteEmail action: the contact's e-mail, or the parent entry's e-mail
        /// when there is no contact or the contact's address is blank.
        /// </summary>
        private string emailAddress = "";

        //Tombstone data to be Modify permitted
        protected bool isModifiable = true;
        //Tombstone data to be add new opp permitted
        protected bool canAddNewOpp = true;
        //Tombstone data to be add new case permitted
        protected bool canAddNewCS = true;

        protected bool canAddNewApp = true;
        protected bool canAddNewTask = true;
        protected bool canAddNewNote = true;

        /// <summary>
        /// DisplayTombstone clears this unless the user has the opportunity delete right and is
        /// also the entry's team leader.
        /// </summary>
        protected bool canDelete = true;

        private string CurrentAction = "-none-";

        //Store the key field key passed from select key field page
        protected string initKeyFieldKey = "";
        /// <summary>
        /// Blank-row mode for the key-field panel as a string: "1" shows blank items and any other
        /// value hides them. DisplayOpportunity reads it from session, forces it to "1" on tablets
        /// and passes it to GetKeyFields.
        /// </summary>
        protected string showblank = "0";

        //Current opportunity
        private Valraria.Data.UserAccess userAccess;
        /// <summary>
        /// Data-access objects created by DisplayTombstone for the current login. They are null
        /// until then, so every method that uses them must run after DisplayTombstone.
        /// </summary>
        private Valraria.Data.AbEntryAccess abAccess;
        private Valraria.Data.DetailFieldAccess dfAccess;
        private Valraria.Data.UdfAccess udfAccess;
        private Valraria.Data.OpportunityAccess eAccess;
        private Valraria.Data.SalesProcessAccess salesProcessAccess;
        /// <summary>
        /// String resource manager taken from session in SetInterfaceStrings. Page_Load's no-rights
        /// message, DisplayTombstone and checkMandatoryFields all reuse it, so SetInterfaceStrings
        /// must run first.
        /// </summary>
        private RenvaZa.StrResourceMgr m_StrMgr;

        //store sync url and unsync url
        protected string strActionMenuList = "";

        //Store the key fields
        protected System.Collections.ArrayList keyFieldList;
        /// <summary>
        /// Available key-field sets. Each element is a two-item ArrayList of [escaped display text,
        /// field value], built in DisplayTombstone. keyFieldList above it holds the two-column
        /// result of GetKeyFields.
        /// </summary>
        protected System.Collections.ArrayList keyFieldDropdownList;
        //Still contain key field key switch by other web page
        private bool containKeyFieldKey = false;

        /// <summary>
        /// set interface string
        /// </summary>
        private void SetInterfaceStrings()
        {
            // Every string comes from the session's resource manager, with -1 and true as the
            // first and third arguments. The session must already hold "StringResourceManager", or
            // the first GetString call fails on a null manager.
            m_StrMgr =
                (RenvaZa.StrResourceMgr)Session["StringResourceManager"];
            interfaceStringNoValue =
                m_StrMgr.GetString(-1, "GEN_TXT_NO_VALUE", true);
            interfaceStringProbability =
                m_StrMgr.GetString(-1, "GEN_PROBABILITY", true);

            // Labels used as row captions get a trailing ": " here. checkMandatoryFields later
            // trims that suffix and rebuilds it as "*:" for required fields.
            interfaceStringStage =
                m_StrMgr.GetString(-1, "FLD_OPP_STAGE", true) + ": ";
            interfaceStringStageAge =
                m_StrMgr.GetString(-1, "FLD_OPP_STAGE_AGE", true) + ": ";
            interfaceStringConfidence =
                m_StrMgr.GetString(-1, "FLD_OPP_CONFIDENCE", true) + ": ";
            interfaceStringStatus =
                m_StrMgr.GetString(-1, "FLD_OPP_STATUS", true) + ": ";
            interfaceStringCompanyIndiv =
                m_StrMgr.GetString(-1, "GEN_OPP_COMPANY_INDIVIDUAL", true);
            interfaceStringContact =
                m_StrMgr.GetString(-1, "GEN_OPP_CONTACT", true);
            interfaceStringObjective =
                m_StrMgr.GetString(-1, "GEN_TXT_OPP_OBJECTIVE", true);
            interfaceStringProduct =
                m_StrMgr.GetString(-1, "FLD_OPP_PROD_SERV", true) + ": ";
            interfaceStringCategory =
                m_StrMgr.GetString(-1, "FLD_OPP_CATEGORIES", true) + ": ";
            interfaceStringDescription =
                m_StrMgr.GetString(-1, "GEN_TXT_DESCRIPTION", true) + ": ";
            interfaceStringKeyFields =
                m_StrMgr.GetString(-1, "GEN_KEY_FIELDS", true);
            interfaceStringOtherInfo =
                m_StrMgr.GetString(-1, "GEN_OTHER_INFO", true);
            interfaceStringCompetitors =
                m_StrMgr.GetString(-1, "GEN_OPP_COMPETITORS", true) + ": ";
            interfaceStringPartners =
                m_StrMgr.GetString(-1, "GEN_OPP_PARTNER_PLURAL", true) + ": ";
            interfaceStringStrategy =
                m_StrMgr.GetString(-1, "FLD_OPP_STRATEGY", true) + ": ";
            interfaceStringCreationDate =
                m_StrMgr.GetString(-1, "FLD_OPP_CREATED_DATE", true) + ": ";
            interfaceStringRevenue =
                m_StrMgr.GetString(-1, "GEN_TXT_OPP_REVENUE", true) + ": ";
            interfaceStringCompletion =
                m_StrMgr.GetString(-1, "GEN_OPP_COMPLETION", true) + ": ";
            interfaceStringReason =
                m_StrMgr.GetString(-1, "GEN_TXT_OPP_REASON", true) + ": ";
            interfaceStringComment =
                m_StrMgr.GetString(-1, "GEN_TXT_OPP_COMMENT", true) + ": ";
            interfaceStringLostTo =
                m_StrMgr.GetString(-1, "GEN_TXT_OPP_LOST_TO", true) + ": ";
            // Captions for the show/hide blank fields toggle of the key-field panel.
            interfaceStringShowBlankItem =
                m_StrMgr.GetString(-1, "GEN_KEYFIELD_SHOW_BLANK_FIELDS", true);
            interfaceStringHideBlankItem =
                m_StrMgr.GetString(-1, "GEN_KEYFIELD_HIDE_BLANK_FIELDS", true);

            // action menu items
            interfaceStringOppAction =
                m_StrMgr.GetString(-1, "MNU_TXT_ACTIONS", true);
            interfaceStringActionModify =
                m_StrMgr.GetString(-1, "MNU_TXT_MODIFY", true);
            interfaceStringActionEditStatus =
                m_StrMgr.GetString(-1, "GEN_OPP_EDIT_STATUS", true);
            interfaceStringActionEditContact =
                m_StrMgr.GetString(-1, "GEN_EDIT_CONTACT", true);
            interfaceActionProduct =
                m_StrMgr.GetString(-1, "MNU_TXT_EDIT_PRODUCTS", true);

            interfaceActionCategory =
                m_StrMgr.GetString(-1, "MNU_TXT_EDIT_CATEGORIES", true);
            interfaceActionSaleTeam =
                m_StrMgr.GetString(-1, "GEN_EDIT_SALE_TEAM", true);
            interfaceActionCompetitor =
                m_StrMgr.GetString(-1, "GEN_EDIT_COMPETITOR", true);
            interfaceActionPartners =
                m_StrMgr.GetString(-1, "GEN_EDIT_PARTNERS", true);
            interfaceStringActionAddApptment =
                m_StrMgr.GetString(-1, "GEN_APPT_EDIT_NEW_APPT", true);
            interfaceStringActionAddTask =
                m_StrMgr.GetString(-1, "MNU_ADD_A_TASK", true);
            interfaceStringActionWriteNote =
                m_StrMgr.GetString(-1, "MNU_WRITE_A_NOTE", true);
            interfaceStringActionWriteEmail =
                m_StrMgr.GetString(-1, "MNU_TXT_WRITE_EMAIL", true);
            interfaceStringActionCreateCase =
                m_StrMgr.GetString(-1, "MNU_TXT_CREATE_CASE", true);
            interfaceStringActionCreateOpp =
                m_StrMgr.GetString(-1, "MNU_TXT_CREATE_OPPORTUNITY", true);
            interfaceStringActionDrawMap =
                m_StrMgr.GetString(-1, "MNU_TXT_DRAWMAP", true);
            interfaceStringActionAddFavorite =
                m_StrMgr.GetString(-1, "MNU_ADD_TO_FAVORITE", true);
            interfaceStringActionRemoveFromFavorite =
                m_StrMgr.GetString(-1, "MNU_REMOVE_FROM_FAVORITE", true);
            interfaceStringActionDelete =
                m_StrMgr.GetString(-1, "MNU_TXT_DELETE", true);

            // Page.DataBind runs here, so data-binding expressions are evaluated with the labels
            // just set but before Page_Load fills the opportunity values, links and action menu.
            this.DataBind();
        }

        /// <summary>
        /// Request entry point: access check, back-link setup and labels, then the rights flags.
        /// The opportunity is loaded only when the query string has a key, and the action menu is
        /// built last from whatever DisplayTombstone produced.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The session access check runs before anything else reads session state such as the
            // string manager or the current user.
            SessionManagement.CheckAccess(this);

            //mla05116
            BackLinkManagement.Clear(this, "blNoRightsPage");
            // Clear modify back link
            BackLinkManagement.Clear(this, "blOppModifyPage");

            //back opp list page
            BackLinkManagement.setBackLinkUrl(this, "blOppDetailsPage");
            // The default back target is whatever BackLinkManagement computed for this page. It is
            // overwritten below with the search-result URL when a key is present.
            stringBackUrl = BackLinkManagement.BackUrl;

            // Labels must be loaded before the rights checks, because the no-rights redirect
            // builds its message through m_StrMgr.
            SetInterfaceStrings();

            //Set the readonly and modifiable flag
            if (!SessionManagement.CurrentUser(this).Rights.OpportunityRead.Value)
            {
                // Without the read right the user is sent to the no-rights page. The early return
                // also skips the session cleanup and the menu build below.
                UrlManagement.NoRights(this, m_StrMgr.GetString(-1, "GEN_OPP_VIEW", true));
                return;
            }

            // Each missing right clears its flag so getActionMenuList leaves out the matching
            // item. The flags start true, so a user holding every right keeps all of these items.
            if (!SessionManagement.CurrentUser(this).Rights.OpportunityModify.Value)
            {
                isModifiable = false;
            }

            if (!SessionManagement.CurrentUser(this).Rights.OpportunityInsert.Value)
            {
                canAddNewOpp = false;
            }
            if (!SessionManagement.CurrentUser(this).Rights.CustomerServiceInsert.Value)
            {
                canAddNewCS = false;
            }
            if (!SessionManagement.CurrentUser(this).Rights.NoteInsert.Value)
            {
                canAddNewNote = false;
            }

            //Get the opportunity key from session if it is not given by url
            if (Request.QueryString["key"] != null)
            {
                //Get the current opportunity key
                CurrentKey = new Encodable(this, "key");
				
                //mli Display all data belong to the current key
                DisplayTombstone();

                //Always show the current result page to back
                stringBackUrl = strAppPath + UrlManagement.OpportunitySearchResultUrl(CurrentKey, isTablet);
            }

            //Memory the key into session logic,
            if (CurrentKey != null)
            {
                // Records the opportunity key in a session hash table through MaxData; this is
                // skipped when the request had no key.
                MaxData.AddKeyToSessionHashTable(this, CurrentKey.Value);
            }

            // Clears the opportunity edit state and the current case key from session on every
            // load that passes the read-rights check.
            Session.Remove("__MAX_OPP_EDIT_SESSION__");
            Session.Remove("__current_case_key");

            //Remove the current parent ab entry key, current attendee ab entry key
            Session.Remove("__current_abentry_key");
            // Also drops the appointment parent and attendee key lists, together with the current
            // address-book entry key removed just above.
            Session.Remove("__max_current_app_ab_keys");
            Session.Remove("__max_current_app_ab_attendee_keys");
            Session.Remove("__max_current_app_user_attendee_keys");

            //Get the action combo list
            strActionMenuList = getActionMenuList();
        }


        //--------------------------------------
        private void DisplayTombstone()
        {
            // All access objects are created from the session's AddressBookMaster with this
            // request's login string. Both field-access objects also get the portal culture, so
            // the field values they return are formatted in it.
            Valraria.Data.AddressBookMaster master = Valraria.Web.ValrariaSession.AbMaster;
            string loginString = SessionManagement.LoginString(this);

            eAccess = master.CreateOpportunityAccess(loginString);
            userAccess = master.CreateUserAccess(loginString);
            abAccess = master.CreateAbEntryAccess(loginString);
            dfAccess = master.CreateDetailFieldAccess(loginString);
            dfAccess.SetObjectCulture(MaxData.GetPortalCultureString());
            udfAccess = master.CreateUdfAccess(loginString);
            udfAccess.SetObjectCulture(MaxData.GetPortalCultureString());
            salesProcessAccess = master.CreateSalesProcessAccess(loginString);

            // The result of MaxData.getEntryByKey is used at once without a null test, so an entry
            // must exist for the key.
            CurrentEntry = MaxData.getEntryByKey(eAccess, CurrentKey.Value);

            // Can only delete if current user is the team leader.
            if (!SessionManagement.CurrentUser(this).Rights.OpportunityDelete.Value
                || CurrentEntry.TeamLeader.Value !=
                    SessionManagement.CurrentUser(this).Key)
            {
                // Example: a user who has the delete right but is not the team leader still loses
                // the Delete menu item.
                canDelete = false;
            }

            //To give the key value to modify page, new opp page
            Session["__max_current_opp_entry"] = CurrentEntry;

            // Only a blank or whitespace-only objective triggers the localized fallback title; the
            // objective itself is not trimmed.
            strTitle = CurrentEntry.Objective.Value;
            if (strTitle.Trim().Length == 0)
            {
                strTitle = m_StrMgr.GetString(-1, "GEN_VIEW_OPPORTUNITY", true);
            }

            // A key-field set chosen earlier through GetKeyFields is remembered in session. It
            // becomes the initial choice only if it is still one of this entry's options; see
            // containKeyFieldKey.
            if (Session["__max_opp_keyfield_key"] != null)
            {
                initKeyFieldKey = (string)Session["__max_opp_keyfield_key"];
            }

            // Reads the key-field sets available for this entry. A null list leaves the dropdown
            // empty, and DisplayOpportunity then does not call GetKeyFields.
            Valraria.Data.OptionList keyfieldEntryList =
                eAccess.ReadKeyFieldListList(CurrentEntry, master.CreateOptionAccess(loginString));
            keyFieldDropdownList = new System.Collections.ArrayList();
            // Move for change key field url service
            if (keyfieldEntryList != null)
            {
                foreach (Valraria.Data.Option op in keyfieldEntryList)
                {
                    System.Collections.ArrayList selitem = new System.Collections.ArrayList();
                    String displayItem = op.DisplayValue;
                    // Options with empty display text are left out entirely, both from the
                    // dropdown and from the test against the remembered set.
                    if (displayItem.Length > 0)
                    {
                        // Angle brackets become single angle quotation entities, so option text
                        // renders as quote marks instead of being read as markup. For example,
                        // "<North>" becomes "&lsaquo;North&rsaquo;".
                        displayItem = displayItem.Replace("<", "&lsaquo;").Replace(">", "&rsaquo;");
                        selitem.Add(displayItem);
                        selitem.Add(op.FieldValue);
                        keyFieldDropdownList.Add(selitem);

                        // Marks that the remembered set is still offered for this entry;
                        // DisplayOpportunity then keeps initKeyFieldKey instead of reading the
                        // saved setting.
                        if (initKeyFieldKey.Length > 0 && initKeyFieldKey == op.FieldValue)
                        {
                            containKeyFieldKey = true;
                        }
                    }
                } //end foreach key field
            }

            //Display the current entry
            DisplayOpportunity();

            //Add spoken url into current acton menu
            setLinkUrls(null);

            // Any problems with mandatory fields?
            checkMandatoryFields();

        }

        //--------------------------------------
        private void GetAssociateAbEntryInfo()
        {
            // Builds addressInfo for the map action from the parent entry, falling back to the
            // contact when the parent search returns nothing. Any exception leaves addressInfo
            // empty, including indexing an empty list when neither search finds an entry.
            try
            {
                Valraria.Data.AbEntryAccess abEntryAccess =
                    Valraria.Web.ValrariaSession.AbMaster.CreateAbEntryAccess(
                        SessionManagement.LoginString(this));
                Valraria.Data.AbEntryList abEntryList = abEntryAccess.ReadList(Valraria.Data.MxSearchString.MakeKEY(CurrentEntry.ParentKey), 1);
                if (abEntryList.Count <= 0)
                {
                    abEntryList = abEntryAccess.ReadList(Valraria.Data.MxSearchString.MakeKEY(CurrentEntry.ContactKey.Value), 1);
                }
                Valraria.Data.AbEntry associateEntry = abEntryList[0];

                // Example: line L, city C, state S and country N give "L|C|S|N". Empty parts keep
                // their separators, so an entry with only state and country gives "||S|N".
                addressInfo = string.Format("{0}|{1}|{2}|{3}",
                    associateEntry.CurrentAddress.AddressLine1.Value,
                    associateEntry.CurrentAddress.City.Value,
                    associateEntry.CurrentAddress.StateProvince.Value,
                    associateEntry.CurrentAddress.Country.Value);
            }
            catch (Exception)
            {
                addressInfo = "";
            }

        }

        //--------------------------------------
        private void DisplayViewActionsCombos()
        {

        }

        /// <summary>
        /// Looks up currency display data through session state only, which lets the static web
        /// method use it too. It returns false, with all three outputs empty, when no corporate
        /// currency key is configured. Otherwise it returns true, even when the opportunity uses
        /// the corporate currency itself.
        /// </summary>
        public static bool GetCurrencyInfo(
            string sCurrencyKey, ref string sCurrencyFriendlyName,
            ref string sCurrencyPrefix, ref string sCorporateCurrencyPrefix)
        {
            bool bRC = true;
            sCurrencyFriendlyName = "";
            sCurrencyPrefix = "";
            sCorporateCurrencyPrefix = "";

            // Uses HttpContext.Current.Session and its "loginString" entry rather than page
            // members, because the method is static.
            HttpSessionState session = HttpContext.Current.Session;
            Valraria.Data.AddressBookMaster master = Valraria.Web.ValrariaSession.AbMaster;

            String loginString = (String)session["loginString"];

            Valraria.Data.OpportunityAccess oppAccess = master.CreateOpportunityAccess(loginString);

            String sDesiredCurrencyKey = sCurrencyKey;
            String sCorporateCurrencyKey = oppAccess.ReadCorporateCurrencyKey();
            if (0 < sCorporateCurrencyKey.Length)
            {
                if (sDesiredCurrencyKey.Length == 0)
                {
                    // Example: a blank opportunity currency key becomes the corporate key. The
                    // friendly name and both prefixes then all describe the corporate currency,
                    // and the prefixes compare equal.
                    sDesiredCurrencyKey = sCorporateCurrencyKey.ToString();//IMPORTANT!
                }

                Valraria.Data.OptionList currencyList = new Valraria.Data.OptionList();
                // A failed option read is ignored and leaves the empty list. The friendly name
                // then stays empty, while both prefixes are still read.
                try
                {
                    currencyList = master.CreateOptionAccess(loginString).ReadList(new Valraria.Data.Opportunity().RevenueCurrencyKey);
                }
                catch (Exception)
                {
                }
                foreach (Valraria.Data.Option op in currencyList)
                {
                    // The first option whose field value exactly equals the desired key supplies
                    // the friendly name; without a match the name stays empty.
                    if (op.FieldValue.CompareTo(sDesiredCurrencyKey) == 0)
                    {
                        sCurrencyFriendlyName = op.DisplayValue.ToString();
                        break;
                    }
                }

                // Both prefixes are returned so that callers can compare them and decide whether
                // to append a bracketed corporate amount.
                sCurrencyPrefix = oppAccess.ReadCurrencyPrefix(sDesiredCurrencyKey);
                sCorporateCurrencyPrefix = oppAccess.ReadCurrencyPrefix(sCorporateCurrencyKey);
            }
            else
            {
                bRC = false;
            }
            return bRC;
        }


        /// <summary>
        /// Fills the display fields from CurrentEntry. It needs DisplayTombstone's access objects
        /// and must run before checkMandatoryFields, which inspects the values set here. It also
        /// stores both UDF definition lists in session and finally calls GetKeyFields to fill
        /// keyFieldList.
        /// </summary>
        void DisplayOpportunity()
        {
            Valraria.Data.Opportunity curEntry = CurrentEntry;

            //Display urlString subfile
            string appPath = Redirection.MobileApplicationPath(this.Request);

            // Probability of closing is arbitrary, but if the user doesn't
            // enter a value, we will display 0% as the closing probability
            strProbability = curEntry.ProbabilityClosing.ToString() + "%";
            // Bands: 50 and above is lightgreen, 20 to 49 is yellow, below 20 is red. A value of
            // 35 fails only the first test and stays yellow, while 10 fails both and ends red; the
            // second test must follow the first so that red overrides yellow.
            strProbabilityColor = "lightgreen";
            if (curEntry.ProbabilityClosing.Value < 50)
            {
                strProbabilityColor = "yellow";
            }

            if (curEntry.ProbabilityClosing.Value < 20)
            {
                strProbabilityColor = "red";
            }

            // The current user and the address-book key are read straight from session. The
            // duration names returned for them supply the sDay and sDays words used in the stage
            // age.
            Valraria.Data.User userST = Session["__cu"] as Valraria.Data.User;
            Valraria.Data.MxDurationNames durationNames = Valraria.Data.MxDuration.GetDurationNames(((String)Session["CurrentAddressBookKey"]).ToString(), userST.UserId.Value);

            strStage = "";
            strStageAge = "";
            // Stage age is measured against the user's local time, converted from server time by
            // the login user's time-zone helper.
            TimeZoneHelper tzh = TimeZoneHelper.GetLoginUserTimeZoneHelper("__cu");
            DateTime now = tzh.ConvertServerTimeToUserTime(DateTime.Now);

            if (curEntry.SalesProcessKey.Value.Length > 0)
            {
                //Walk through each sales process stage and determine if
                //it is the current stage, and if so, how old it is.

                Valraria.Data.SalesProcessStageList stageList =
                    this.salesProcessAccess.ReadSalesProcessStages(
                        curEntry.SalesProcessKey.Value);

                // Every stage is scanned. If more than one were flagged current, the last one
                // would win, since each match overwrites strStage and strStageAge.
                foreach (Valraria.Data.SalesProcessStage stage in stageList)
                {
                    if (stage.Current)
                    {
                        strStage = stage.Description.ToString();
                        // Age is rounded to the nearest whole day by adding 0.5 before the int
                        // cast: 2.4 gives 2 and 2.5 gives 3.
                        int nStageAge = ((int)(0.5 + stage.GetAge(now)));
                        strStageAge = nStageAge.ToString() + " ";

                        // The singular word is used only for exactly 1, while 0 and 2 both take
                        // the plural. A full result looks like "3 <days> (<target label>: 5
                        // <days>)".
                        if (nStageAge == 1)
                        {
                            strStageAge += durationNames.sDay;
                        }
                        else
                        {
                            strStageAge += durationNames.sDays;
                        }

                        //If a target age for the stage has been specified, display it.
                        int nTargetAge = stage.TargetAge.Value;
                        // Target text is appended only for a positive target age; zero or below
                        // shows the age alone.
                        if (nTargetAge > 0)
                        {
                            strStageAge += " (" +
                                StrResMgr.GetString(-1, "FLD_OPP_TARGET_AGE", true) +
                                ": " +
                                nTargetAge.ToString() + " ";

                            if (nTargetAge == 1)
                            {
                                strStageAge += durationNames.sDay;
                            }
                            else
                            {
                                strStageAge += durationNames.sDays;
                            }
                            strStageAge += ")";
                        }
                    }
                }
            }

            //Get detail field and udf definition and udf list
            Valraria.Data.UdfDefinitionList prodUdfDefList = udfAccess.ReadUdfDefinitionAndUdfList(curEntry.Key, true);
            // Both definition lists are kept in session so that the static GetKeyFields can
            // resolve key fields without reloading them.
            Session["__max_udf_opp_id"] = prodUdfDefList;

            Valraria.Data.UdfDefinitionList sysUdfDefList =
                dfAccess.ReadUdfDefinitionAndUdfList(curEntry.Key, true);
            Session["__max_sys_udf_opp_id"] = sysUdfDefList;

            // 60045 is the system field that the inline comment names as confidence.
            // checkMandatoryFields repeats this lookup on a fresh read.
            MyUdf udf = UdfManager.GetMyUdfByID(sysUdfDefList, 60045);// OpportunityConfidence
            strConfidence = udf.DisplayValue;

            strStatus = curEntry.StatusName.Value;

            //Make sure the corporation url
            //ParentKey could store both ab and profile entry key
            strCompanyIndiv = curEntry.ParentName.Value;
            // The company link is built only when getEntryByKey finds an address-book entry for
            // the parent key. Otherwise strCompanyIndivUrl stays empty while the name still shows.
            Valraria.Data.AbEntryAccess abEntryAccess = this.AbMaster.CreateAbEntryAccess(this.LoginString);
            Valraria.Data.AbEntry corEntry = MaxData.getEntryByKey(abEntryAccess, curEntry.ParentKey);
            if (corEntry != null)
            {
                // fromLink carries this opportunity's key, URL-encoded, on to the address-book
                // view page.
                strCompanyIndivUrl = appPath +
                    UrlManagement.OppViewAbEntryUrl(new Encodable(
                        this, "key", true, corEntry.Key))
                    + "&fromLink=" + Server.UrlEncode(CurrentKey.Value);
            }

            //Contact is not mandatory so it could be empty or string.Empty
            //Add !null check to ensure not null.
            if (!String.IsNullOrEmpty(curEntry.ContactKey.Value) && !String.IsNullOrEmpty(curEntry.ContactName.Value))
            {
                // Both a contact key and a contact name are required to show a contact; a key
                // without a name leaves strContact empty, which checkMandatoryFields may then
                // flag.
                strContact = curEntry.ContactName.Value;
                Valraria.Data.AbEntry contactCorporationEntry = MaxData.getEntryByKey(abEntryAccess, curEntry.ContactKey.Value);
                if (contactCorporationEntry != null)
                {
                    strContactUrl = appPath +
                        UrlManagement.OppViewAbEntryUrl(new Encodable(
                            this, "key", true, contactCorporationEntry.Key))
                            + "&fromLink=" + Server.UrlEncode(CurrentKey.Value);
                }
            }

            // Links to address-book entries are blanked for users without the address-book read
            // right, leaving the names as plain text.
            if (!SessionManagement.CurrentUser(this).Rights.AbEntryRead.Value)
            {
                strCompanyIndivUrl = "";

                strContactUrl = "";
            }

            // The objective is HTML-encoded for display, while strTitle keeps the raw value.
            strObjective = Server.HtmlEncode(curEntry.Objective.Value);

            //Show the Product (s)
            strProduct = dfAccess.GetFieldValue(60028, curEntry.Key, ", ");

            //Show the Categories (s)
            strCategory = dfAccess.GetFieldValue(60025, curEntry.Key, ", ");

            // Encoding happens before CRLF pairs become <br /> tags, so the inserted tags survive
            // while user text is escaped. A lone LF is left as is.
            strDescription = curEntry.Comment.Value != null ? Server.HtmlEncode(curEntry.Comment.Value).Replace(
                "\r\n", "<br />") : "";


            string sRevenueFriendlyName = "";
            string sRevenuePrefix = "";
            string sCorporateRevenuePrefix = "";
            // The result is true whenever a corporate currency is configured, so the revenue
            // branches below also compare prefixes to decide whether to add a bracketed corporate
            // amount.
            bool revenueIsForeign = GetCurrencyInfo(curEntry.RevenueCurrencyKey.ToString(), ref sRevenueFriendlyName, ref sRevenuePrefix, ref sCorporateRevenuePrefix);
            CultureInfo culture = MaxData.GetPortalCulture();

            // A fresh hashtable is passed by reference to each of the competitor and partner list
            // reads.
            Hashtable hash = new Hashtable();
            Valraria.Data.AbEntryList competitorList = eAccess.ReadFullCompetitorList(curEntry.Key, ref hash);
            foreach (Valraria.Data.AbEntry compatitor in competitorList)
            {
                //We should get name for non individual
                strCompetitors += GetEntryDisplayValue(compatitor) + ", ";
            }

            // Names are joined as "A, B, ", and the trailing comma and space are trimmed when at
            // least one entry was read, giving "A, B". With no entries the field stays empty.
            char[] charsToTrim = { ',', ' ' };
            if (competitorList.Count > 0)
            {
                strCompetitors = strCompetitors.TrimEnd(charsToTrim);
            }

            hash = new Hashtable();
            Valraria.Data.AbEntryList partnerList = eAccess.ReadFullPartnerList(curEntry.Key, ref hash);
            foreach (Valraria.Data.AbEntry partner in partnerList)
            {
                //We should get name for not individual type.
                strPartners += GetEntryDisplayValue(partner) + ", ";
            }

            if (partnerList.Count > 0)
            {
                strPartners = strPartners.TrimEnd(charsToTrim);
            }

            // The strategy name is shown unless the strategy key is empty. In that case a
            // localized no-strategy text replaces it, so the mandatory check only sees an empty
            // value when the key is set but the name is blank.
            strStrategy = curEntry.StrategyName.Value;
            if (curEntry.Strategy.Value == "")
            {
                strStrategy = StrResMgr.GetString(-1, "GEN_OPP_NOT_USING_A_STRATEGY", true);
            }

            //Converted dot net char into mobile display char
            DateTime creationDate = DateTime.Parse(curEntry.CreationDate.Value);
            // DateTime.Parse uses the server's current culture; the display format is the
            // abbreviated month, the day without a leading zero, a comma and the four-digit year.
            strCreationDate = creationDate.ToString("MMM d, yyyy");

            // Status value 2 shows forecast revenue through Common.WriteCurrency. When a corporate
            // currency exists and the text is not empty, it is redone with the opportunity prefix,
            // adding the corporate amount in brackets when the prefixes differ, e.g. "<p>100
            // [<c>120]". Any status other than 2 or 3 leaves strRevenue empty.
            if (curEntry.Status.Value == 2)
            {
                strRevenue = Common.WriteCurrency(this, curEntry.ForecastRevenue.Value);
                if (revenueIsForeign && strRevenue != null && strRevenue.Length > 0)
                {
                    if (sCorporateRevenuePrefix.CompareTo(sRevenuePrefix) != 0)
                    {
                        strRevenue = Valraria.Data.MxDouble.ToCurrencyString(curEntry.ForecastRevenue.Value,
                            culture, sRevenuePrefix) +
                            " [" + Valraria.Data.MxDouble.ToCurrencyString(curEntry.CorporateForecastRevenue.Value,
                            culture, sCorporateRevenuePrefix) + "]";
                    }
                    else
                    {
                        strRevenue = Valraria.Data.MxDouble.ToCurrencyString(curEntry.ForecastRevenue.Value,
                            culture, sRevenuePrefix);
                    }
                }
            }

            //display closed completion data.
            if (curEntry.Status.Value == 3)
            {
                // Status value 3 switches the revenue label to the actual-revenue field label,
                // ending in ":" with no space. It also fills the reason and completion comment,
                // and formats actual revenue by the same prefix rules as above.
                interfaceStringRevenue = curEntry.ActualRevenue.FieldLabel + ":";
                strRevenue = Common.WriteCurrency(this, curEntry.ActualRevenue.Value);

                //Added for reason                  
                strReason = curEntry.ReasonName.Value;
                strComment = curEntry.CompletionComment.Value;
                if (revenueIsForeign)
                {
                    if (sCorporateRevenuePrefix.CompareTo(sRevenuePrefix) != 0)
                    {
                        strRevenue = Valraria.Data.MxDouble.ToCurrencyString(curEntry.ActualRevenue.Value,
                            culture, sRevenuePrefix) +
                            " [" + Valraria.Data.MxDouble.ToCurrencyString(curEntry.CorporateActualRevenue.Value,
                            culture, sCorporateRevenuePrefix) + "]";
                    }
                    else
                    {
                        strRevenue =
                            Valraria.Data.MxDouble.ToCurrencyString(curEntry.ActualRevenue.Value,
                            culture, sRevenuePrefix);
                    }
                }
            }

            // Statuses 4, 5 and 6 all show the reason and completion comment; only 4 also resolves
            // the LostTo entry to a display name.
            if (curEntry.Status.Value == 4)
            {
                Valraria.Data.AbEntry loseEntry = MaxData.getEntryByKey(abEntryAccess, curEntry.LostTo.Value);
                strLostTo = GetEntryDisplayValue(loseEntry);

                strReason = curEntry.ReasonName.Value;
                strComment = curEntry.CompletionComment.Value;
            }

            if (curEntry.Status.Value == 5)
            {
                strReason = curEntry.ReasonName.Value;
                strComment = curEntry.CompletionComment.Value;
            }

            if (curEntry.Status.Value == 6)
            {
                strReason = curEntry.ReasonName.Value;
                strComment = curEntry.CompletionComment.Value;
            }

            // The completion comment is HTML-encoded once here, after whichever status branch set
            // it.
            strComment = Server.HtmlEncode(strComment);
            // The blank-row mode saved by the last GetKeyFields call is reused; tablets always
            // show blank rows regardless of it.
            if (Session["__max_opp_keyfield_show_blank"] != null)
            {
                showblank = (String)Session["__max_opp_keyfield_show_blank"];
            }
            if (isTablet)
            {
                showblank = "1";
            }
            keyFieldList = new System.Collections.ArrayList();
            // Key fields are built only when the entry offers at least one set. The choice order
            // is the set remembered in session if still offered, then the saved setting from
            // ReadKeyFieldSettings, then the first dropdown entry.
            if (keyFieldDropdownList != null && keyFieldDropdownList.Count > 0)
            {
                if (!containKeyFieldKey)
                {
                    initKeyFieldKey = eAccess.ReadKeyFieldSettings();
                    if (initKeyFieldKey == null || initKeyFieldKey.Length == 0)
                    {
                        // Index 1 of each dropdown pair is the option's field value.
                        initKeyFieldKey = (string)((System.Collections.ArrayList)keyFieldDropdownList[0])[1];
                    }
                }
                // Calling the static web method here also writes the chosen set and blank mode
                // back to session and saves the set through SaveKeyFieldSettings.
                keyFieldList = GetKeyFields(initKeyFieldKey, showblank);
            }

            // If the current opportunity has a contact,
            // the Write an E-mail will be to the opportunity contact.
            // Otherwise the E-mail will be the E-mail of the corporation
            if (CurrentEntry.ContactKey.Value != null && CurrentEntry.ContactKey.Value.Length > 0)
            {
                // The contact's e-mail is tried first; a blank or whitespace result falls back to
                // the parent entry's e-mail.
                emailAddress = MaxData.GetABEntryEmailByKey(this.udfAccess, CurrentEntry.ContactKey.Value);
                if (emailAddress.Trim().Length == 0)
                {
                    emailAddress = MaxData.GetABEntryEmailByKey(this.udfAccess, CurrentEntry.ParentKey);
                }
            }
            else
            {
                emailAddress = MaxData.GetABEntryEmailByKey(this.udfAccess, CurrentEntry.ParentKey);
            }
        }

        /// *************************************************************
        /// <summary>
        /// Get display value for competitors and part.
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        private string GetEntryDisplayValue(Valraria.Data.AbEntry entry)
        {
            // Returns an empty string for a null entry. A name that is all whitespace is returned
            // as is, and any other name is HTML-encoded.
            string displayValue = "";
            if (entry != null)
            {
                displayValue = MaxData.getEntryNameWithFirstNameFirst(entry, true, true);
            }

            if (displayValue.Trim().Length > 0)
            {
                displayValue = Server.HtmlEncode(displayValue);
            }

            return displayValue;
        }

        /// <summary>
        /// check mandatory fields
        /// </summary>
        private void checkMandatoryFields()
        {
            //if any of system mandatory fields are not filled, blinking alert icon
            bool hasEmptyMandatory = false;
            // Must run after DisplayOpportunity. For each required display field it adds an
            // asterisk to the label; if the value is empty, it wraps the label in a red span,
            // replaces the value with the localized unassigned text and records the gap. Dates,
            // next action, revenue, cost, team and team leader only raise the flag, without
            // changing any label.
            Valraria.Data.Opportunity oppEntry = CurrentEntry;
            Valraria.Data.UdfDefinitionList sysUdfDefList =
                dfAccess.ReadUdfDefinitionAndUdfList(oppEntry.Key, true);

            MyUdf udf = UdfManager.GetMyUdfByID(sysUdfDefList, 60045);// OpportunityConfidence
            strConfidence = udf.DisplayValue;
            if (oppEntry.Rating.Mandatory)
            {
                // Example: "Confidence: " is trimmed to "Confidence:", loses the colon and becomes
                // "Confidence*:". The star is added whether or not a value is present.
                interfaceStringConfidence =
                    interfaceStringConfidence.Trim().TrimEnd(":".ToCharArray()) + "*:";
                if (strConfidence == null || strConfidence.Length == 0)
                {
                    // The red span wraps the already starred label, e.g. <span
                    // style="color:red;">Confidence*:</span>.
                    interfaceStringConfidence =
                        "<span style=\"color:red;\">" + interfaceStringConfidence + "</span>";

                    // The empty value is replaced by the unassigned text, so the row still shows
                    // something after the label.
                    strConfidence = m_StrMgr.GetString(-1, "FLD_CS_UNASSIGNED", true);
                    hasEmptyMandatory = true;
                }
            }

            if (oppEntry.ContactName.Mandatory)
            {
                interfaceStringContact =
                    interfaceStringContact.Trim().TrimEnd(":".ToCharArray()) + "*:";
                if (strContact == null || strContact.Length == 0)
                {
                    interfaceStringContact =
                        "<span style=\"color:red;\">" + interfaceStringContact + "</span>";

                    strContact =
                        m_StrMgr.GetString(-1, "FLD_CS_UNASSIGNED", true);
                    hasEmptyMandatory = true;
                }
            }

            if (oppEntry.Objective.Mandatory)
            {
                interfaceStringObjective =
                    interfaceStringObjective.Trim().TrimEnd(":".ToCharArray()) + "*:";
                if (strObjective == null || strObjective.Length == 0)
                {
                    interfaceStringObjective =
                        "<span style=\"color:red;\">" + interfaceStringObjective + "</span>";

                    strObjective =
                        m_StrMgr.GetString(-1, "FLD_CS_UNASSIGNED", true);
                    hasEmptyMandatory = true;
                }
            }

            if (oppEntry.Product.Mandatory)
            {
                interfaceStringProduct =
                    interfaceStringProduct.Trim().TrimEnd(":".ToCharArray()) + "*:";
                if (strProduct == null || strProduct.Length == 0)
                {
                    interfaceStringProduct =
                        "<span style=\"color:red;\">" + interfaceStringProduct + "</span>";

                    strProduct =
                        m_StrMgr.GetString(-1, "FLD_CS_UNASSIGNED", true);
                    hasEmptyMandatory = true;
                }
            }

            if (oppEntry.Category.Mandatory)
            {
                interfaceStringCategory =
                    interfaceStringCategory.Trim().TrimEnd(":".ToCharArray()) + "*:";
                if (strCategory == null || strCategory.Length == 0)
                {
                    interfaceStringCategory =
                        "<span style=\"color:red;\">" + interfaceStringCategory + "</span>";

                    strCategory =
                        m_StrMgr.GetString(-1, "FLD_CS_UNASSIGNED", true);
                    hasEmptyMandatory = true;
                }
            }

            if (oppEntry.Comment.Mandatory)
            {
                interfaceStringDescription =
                    interfaceStringDescription.Trim().TrimEnd(":".ToCharArray()) + "*:";
                if (strDescription == null || strDescription.Length == 0)
                {
                    interfaceStringDescription =
                        "<span style=\"color:red;\">" + interfaceStringDescription + "</span>";

                    strDescription =
                        m_StrMgr.GetString(-1, "FLD_CS_UNASSIGNED", true);
                    hasEmptyMandatory = true;
                }
            }

            if (oppEntry.StartDate.Mandatory)
            {
                if (oppEntry.StartDate.Value.Length == 0)
                {
                    hasEmptyMandatory = true;
                }
            }

            if (oppEntry.CloseDate.Mandatory)
            {
                if (oppEntry.CloseDate.Value.Length == 0)
                {
                    hasEmptyMandatory = true;
                }
            }

            if (oppEntry.NextAction.Mandatory)
            {
                if (oppEntry.NextAction.Value.Length == 0)
                {
                    hasEmptyMandatory = true;
                }
            }
            // Status values above 2 test the actual-revenue setting; status values 2 and below
            // test the forecast-revenue setting.
            if (2 < oppEntry.Status.Value)
            {
                if (oppEntry.ActualRevenue.Mandatory)
                {
                    double t = oppEntry.ActualRevenue.Value;
                    if (t.ToString().Length == 0)
                    {
                        hasEmptyMandatory = true;
                    }
                }
            }
            else
            {
                if (oppEntry.ForecastRevenue.Mandatory)
                {
                    double t = oppEntry.ForecastRevenue.Value;
                    if (t.ToString().Length == 0)
                    {
                        hasEmptyMandatory = true;
                    }
                }
            }
            if (oppEntry.Cost.Mandatory)
            {
                if (oppEntry.Cost.Value.ToString().Length == 0)
                {
                    hasEmptyMandatory = true;
                }
            }
            if (oppEntry.Team.Mandatory)
            {
                if (oppEntry.TeamName.Value.Length == 0)
                {
                    hasEmptyMandatory = true;
                }
            }
            if (oppEntry.TeamLeader.Mandatory)
            {
                if (oppEntry.TeamLeader.Value.Length == 0)
                {
                    hasEmptyMandatory = true;
                }
            }

            if (oppEntry.Strategy.Mandatory)
            {
                interfaceStringStrategy =
                    interfaceStringStrategy.Trim().TrimEnd(":".ToCharArray()) + "*:";
                // Strategy, competitors and partners are tested for length only. These fields
                // start as empty strings and DisplayOpportunity only appends to them or assigns
                // them.
                if (strStrategy.Length == 0)
                {
                    interfaceStringStrategy =
                        "<span style=\"color:red;\">" + interfaceStringStrategy + "</span>";

                    strStrategy =
                        m_StrMgr.GetString(-1, "FLD_CS_UNASSIGNED", true);
                    hasEmptyMandatory = true;
                }
            }

            if (oppEntry.CompetitorAssigned.Mandatory)
            {
                interfaceStringCompetitors =
                    interfaceStringCompetitors.Trim().TrimEnd(":".ToCharArray()) + "*:";
                if (strCompetitors.Length == 0)
                {
                    interfaceStringCompetitors =
                        "<span style=\"color:red;\">" + interfaceStringCompetitors + "</span>";

                    strCompetitors =
                        m_StrMgr.GetString(-1, "FLD_CS_UNASSIGNED", true);
                    hasEmptyMandatory = true;
                }
            }

            if (oppEntry.PartnerAssigned.Mandatory)
            {
                interfaceStringPartners =
                    interfaceStringPartners.Trim().TrimEnd(":".ToCharArray()) + "*:";
                if (strPartners.Length == 0)
                {
                    interfaceStringPartners =
                        "<span style=\"color:red;\">" + interfaceStringPartners + "</span>";

                    strPartners =
                        m_StrMgr.GetString(-1, "FLD_CS_UNASSIGNED", true);
                    hasEmptyMandatory = true;
                }
            }
            // The completion checks apply only to status values 3 to 6. Revenue is tested only for
            // 3, the comment for every one of them except 6, and LostTo only for 4.
            if (oppEntry.Status.Value == 3 || oppEntry.Status.Value == 4 ||
                oppEntry.Status.Value == 5 || oppEntry.Status.Value == 6)
            {
                if (oppEntry.Reason.Mandatory)
                {
                    interfaceStringReason =
                        interfaceStringReason.Trim().TrimEnd(":".ToCharArray()) + "*:";
                    if (strReason.Length == 0)
                    {
                        interfaceStringReason =
                            "<span style=\"color:red;\">" + interfaceStringReason + "</span>";

                        strReason =
                            m_StrMgr.GetString(-1, "FLD_CS_UNASSIGNED", true);
                        hasEmptyMandatory = true;
                    }
                }

                if (oppEntry.Status.Value == 3 && oppEntry.ActualRevenue.Mandatory)
                {
                    interfaceStringRevenue =
                        interfaceStringRevenue.Trim().TrimEnd(":".ToCharArray()) + "*:";
                    if (strRevenue.Length == 0)
                    {
                        interfaceStringRevenue =
                            "<span style=\"color:red;\">" + interfaceStringRevenue + "</span>";

                        strRevenue =
                            m_StrMgr.GetString(-1, "FLD_CS_UNASSIGNED", true);
                        hasEmptyMandatory = true;
                    }
                }

                if (oppEntry.Status.Value != 6 && oppEntry.CompletionComment.Mandatory)
                {
                    interfaceStringComment =
                        interfaceStringComment.Trim().TrimEnd(":".ToCharArray()) + "*:";
                    if (strComment.Length == 0)
                    {
                        interfaceStringComment =
                            "<span style=\"color:red;\">" + interfaceStringComment + "</span>";

                        strComment =
                            m_StrMgr.GetString(-1, "FLD_CS_UNASSIGNED", true);
                        hasEmptyMandatory = true;
                    }
                }

                if (oppEntry.Status.Value == 4 && oppEntry.LostTo.Mandatory)
                {
                    // LostTo gets its asterisk only when it is empty, unlike the other fields,
                    // which are starred whenever they are required.
                    if (strLostTo.Length == 0)
                    {
                        interfaceStringLostTo =
                            interfaceStringLostTo.Trim().TrimEnd(":".ToCharArray()) + "*:";
                        if (strLostTo.Length == 0)
                        {
                            interfaceStringLostTo =
                                "<span style=\"color:red;\">" + interfaceStringLostTo + "</span>";

                            strLostTo =
                                m_StrMgr.GetString(-1, "FLD_CS_UNASSIGNED", true);
                            hasEmptyMandatory = true;
                        }
                    }
                }
            }

            // One combined warning is shown no matter how many required fields were empty.
            if (hasEmptyMandatory)
            {
                strWarnMsg =
                    m_StrMgr.GetString(-1, "MSG_OPP_WARN_EMPTY_MANDATORY", true);
            }
        }

        /// <summary>
        /// Maps an action code to the URL for that link. It first clears the target page's back
        /// link, so that page records this page anew, and returns an empty string for an unknown
        /// code. Some cases also write session values for the target page, such as parent names and
        /// keys. Every call reads the system field definitions for the product (60028) and category
        /// (60025) keys, which must exist.
        /// </summary>
        private string getActionUrl(string cAction, EntryCounts counts)
        {
            string retStr = "";

            //Display urlString subfile
            string appPath = Redirection.MobileApplicationPath(this.Request);

            //mla42978 To deal with the sales team for opp
            Valraria.Data.UdfDefinitionList prodUdfDefList =
                dfAccess.ReadUdfDefinitionAndUdfList(CurrentKey.Value, true);
            Valraria.Data.UdfDefinition prodUdfDef =
                UdfManager.GetUdfDefByID(
                prodUdfDefList,
                60028);
            Valraria.Data.UdfDefinition catUdfDef =
                UdfManager.GetUdfDefByID(
                prodUdfDefList,
                60025);
            // Both definition keys are URL-encoded once here for the edit-products and
            // edit-categories URLs.
            string encProdUdfDefKey = Server.UrlEncode(prodUdfDef.Key);
            string encCatUdfDefKey = Server.UrlEncode(catUdfDef.Key);

            switch (cAction)
            {
                case "ViewNOTES":
                    // A note search saved in session is dropped when the stored note parent
                    // differs from this opportunity, so a search from another record does not
                    // carry over. This opportunity then becomes the stored parent.
                    Session["__note_parentname"] = strTitle;

                    string cpKey = (String)Session["__note_parentkey"];
                    if (cpKey != null && cpKey.Length > 0 &&
                        Server.UrlDecode(cpKey) !=
                        CurrentEntry.Key)
                    {
                        Session.Remove("__note_srchstr");
                    }

                    BackLinkManagement.Clear(this, "blNotesSearchPage");
                    retStr = appPath + UrlManagement.NoteListAllUrl(
                        CurrentKey, new Encodable(this, "parentkey", true, CurrentKey.Value));
                    Session["__note_parentkey"] =
                        CurrentEntry.Key;
                    break;
                case "ViewDOCUMENTS":
                    Session["__doc_parentname"] = strTitle;

                    // Same pattern for documents: a saved document search for another parent is
                    // removed before this opportunity becomes the stored parent.
                    cpKey = (String)Session["__doc_parentkey"];
                    if (cpKey != null && cpKey.Length > 0 && Server.UrlDecode(cpKey) !=
                        CurrentEntry.Key)
                    {
                        Session.Remove("__doc_srchstr");
                    }

                    retStr = appPath + UrlManagement.DocListAllUrl(
                        CurrentKey, new Encodable(this, "parentkey", true, CurrentKey.Value));
                    Session["__doc_parentkey"] = CurrentEntry.Key;
                    break;
                case "AddAPPT":
                    BackLinkManagement.Clear(this, "blCalApptEditDetails");
                    retStr = appPath + UrlManagement.EditAppointmentUrl(CurrentKey);
                    break;
                case "AddNOTE":
                    BackLinkManagement.Clear(this, "blNoteEditPage");
                    //mla38332 add message for note when parent name is too long
                    Session["__note_parentname"] = strTitle;

                    BackLinkManagement.Clear(this, "blNoteEditPage");
                    retStr = appPath + UrlManagement.NoteAddUrl(
                        new Encodable(this, "parentkey", true, CurrentKey.Value), true);
                    break;
                case "AddTASK":
                    BackLinkManagement.Clear(this, "blCalTaskEditDetails");
                    retStr = appPath + UrlManagement.EditTaskUrl(CurrentKey, CurrentKey.Value);
                    break;
                case "ViewAPPTS":
                    BackLinkManagement.Clear(this, "blCalApptsAbEntry");
                    // Picks the appointment view from the note parent key. It uses ViewAll when no
                    // key is stored or the key names another record, and the plain URL otherwise.
                    // setLinkUrls calls this case before ViewNOTES, so the stored key is the one
                    // left by an earlier request.
                    string pKey = (String)Session["__note_parentkey"];
                    if (pKey == null || (pKey.Length > 0 &&
                        Server.UrlDecode(pKey) != CurrentEntry.Key))
                    {
                        retStr = appPath + UrlManagement.AbEntryApptsUrl(CurrentKey) + "&viewtype=ViewAll";
                        // With the ViewAll branch the carry-forward flag is also removed from
                        // session.
                        Session.Remove("__flag_carryward__");
                    }
                    else
                    {
                        retStr = appPath + UrlManagement.AbEntryApptsUrl(CurrentKey);
                    }
                    break;
                case "ViewUDFS":
                    // The UDF list page receives its parent through session as well as through
                    // CurrentKey in the URL.
                    Session["__udf_parent_key"] = CurrentEntry.Key;
                    BackLinkManagement.Clear(this, "blUDFsDefaultPage");
                    retStr = appPath + UrlManagement.UDFsListUrl(CurrentKey);
                    break;
                case "EditContact":
                    BackLinkManagement.Clear(this, "blOppEditContactPage");
                    retStr = appPath + UrlManagement.OppEditContactUrl(CurrentKey, "opp");
                    break;
                case "EditProducts":
                    BackLinkManagement.Clear(this, "blUDFsModifyPage");
                    retStr = appPath + UrlManagement.EditProductsUrl(encProdUdfDefKey, CurrentKey.Value.ToString(), false);
                    break;
                case "EditCategories":
                    BackLinkManagement.Clear(this, "blUDFsModifyPage");
                    retStr = appPath + UrlManagement.EditOppCategoriesUrl(encCatUdfDefKey, CurrentKey.Value.ToString(), false);
                    break;
                case "EditSalesTeam":
                    BackLinkManagement.Clear(this, "blOppEditSalesTeamPage");
                    retStr = appPath + UrlManagement.OppEditSalesTeamUrl(CurrentKey);
                    break;
                case "EditCompetitors":
                    BackLinkManagement.Clear(this, "blOppEditEntryPage");
                    retStr = appPath + UrlManagement.OppEditEntryUrl(CurrentKey, "competitors");
                    break;
                case "EditPartners":
                    BackLinkManagement.Clear(this, "blOppEditEntryPage");
                    retStr = appPath + UrlManagement.OppEditEntryUrl(CurrentKey, "partners");
                    break;
                case "EditStatus":
                    BackLinkManagement.Clear(this, "blOppEditStatusPage");
                    retStr = appPath + UrlManagement.OppEditStatusUrl(CurrentKey);
                    break;

                case "MODIFY":// MODIFY the current opportunity
                    // The modify page receives the key through session as well as in its URL.
                    Session["__current_opp_key"] = CurrentEntry.Key;

                    // Clear the previous back link address of "Modify opportunity" page
                    BackLinkManagement.Clear(this, "blOppModifyPage");
                    retStr = appPath + UrlManagement.OppModifyUrl(CurrentKey);
                    break;

                case "AddOPPTY":
                    // A new opportunity inherits this one's parent, and also its contact when one
                    // is set.
                    Session["__new_opp_parent_key"] = CurrentEntry.ParentKey;//deprecated!
                    if (!string.IsNullOrEmpty(CurrentEntry.ContactKey.Value))
                    {
                        retStr = appPath + UrlManagement.OppAddUrl(
                            new Encodable(this, "parentkey", true, CurrentEntry.ParentKey),
                            new Encodable(this, "contactkey", true, CurrentEntry.ContactKey.Value));
                    }
                    else
                    {
                        retStr = appPath + UrlManagement.OppAddUrl(
                            new Encodable(this, "parentkey", true, CurrentEntry.ParentKey));
                    }
                    break;

                case "DELETE":
                    BackLinkManagement.Clear(this, "blOppDeletePage");
                    retStr = appPath + UrlManagement.OppDeleteUrl(CurrentKey);
                    break;

                case "AddToFavoriteList":
                    BackLinkManagement.Clear(this, "blModifyFavoriteListPage");
                    // Both favourite actions share one target page, differing only in the final
                    // operation argument, ADD or REMOVE.
                    retStr = appPath + UrlManagement.ModifyFavoriteListUrl(CurrentKey,
                        new Valraria.Data.Opportunity().Key, "ADD");
                    break;
                case "RemoveFromFavoriteList":
                    BackLinkManagement.Clear(this, "blModifyFavoriteListPage");
                    retStr = appPath + UrlManagement.ModifyFavoriteListUrl(CurrentKey,
                        new Valraria.Data.Opportunity().Key, "REMOVE");
                    break;

                case "DrawMap":
                    // The address is resolved when this case runs, and the map URL is used without
                    // the application path prefix.
                    GetAssociateAbEntryInfo();
                    BackLinkManagement.Clear(this, "blDrawMap");
                    retStr = UrlManagement.DrawMapUrl(addressInfo);
                    break;
                case "AddCSCASE":
                    // Like AddOPPTY, a new case inherits the parent and, when set, the contact;
                    // the opportunity key also goes into session.
                    Session["__current_opp_key"] = CurrentEntry.Key;
                    BackLinkManagement.Clear(this, "blUDFsModifyPage");
                    if (!string.IsNullOrEmpty(CurrentEntry.ContactKey.Value))
                    {
                        retStr = appPath + UrlManagement.CSCaseAddUrl(
                            new Encodable(this, "parentkey", true, CurrentEntry.ParentKey),
                            new Encodable(this, "contactkey", true, CurrentEntry.ContactKey.Value));
                    }
                    else
                    {
                        retStr = appPath + UrlManagement.CSCaseAddUrl(
                            new Encodable(this, "parentkey", true, CurrentEntry.ParentKey));
                    }
                    break;
                case "WriteEmail":
                    // Only the e-mail address is URL-encoded; it comes from emailAddress, so
                    // DisplayOpportunity must already have run.
                    string eurlString = appPath + "/Content/ABook/TWriteEmail.aspx?key=" + CurrentEntry.Key + "&email=" + Server.UrlEncode(emailAddress);
                    retStr = eurlString;
                    retStr = eurlString;
                    break;
            }

            return retStr;
        }

        /// <summary> 
        /// Set action url
        /// </summary>
        private void setLinkUrls(EntryCounts counts)
        {
            // Fills every link field through getActionUrl, one call per action, passing counts
            // along each time. It must run after DisplayOpportunity, because WriteEmail needs
            // emailAddress and the DrawMap case triggers its own address lookup.
            strUdfUrl = getActionUrl("ViewUDFS", counts);
            strActivityUrl = getActionUrl("ViewAPPTS", counts);
            strNoteUrl = getActionUrl("ViewNOTES", counts);
            strDocsUrl = getActionUrl("ViewDOCUMENTS", counts);

            strActionModifyUrl = getActionUrl("MODIFY", counts);
            strActionEditStatusUrl = getActionUrl("EditStatus", counts);
            strActionEditContactUrl = getActionUrl("EditContact", counts);
            strActionEditProductUrl = getActionUrl("EditProducts", counts);
            strActionEditCategoriesUrl = getActionUrl("EditCategories", counts);
            strActionEditSalesTeamUrl = getActionUrl("EditSalesTeam", counts);
            strActionEditCompetitorUrl = getActionUrl("EditCompetitors", counts);
            strActionEditPartnersUrl = getActionUrl("EditPartners", counts);
            strActionAddApptmentUrl = getActionUrl("AddAPPT", counts);
            strActionAddTaskUrl = getActionUrl("AddTASK", counts);
            strActionWriteNoteUrl = getActionUrl("AddNOTE", counts);
            strActionEmailUrl = getActionUrl("WriteEmail", counts);
            strActionCreateCaseUrl = getActionUrl("AddCSCASE", counts);
            strActionCreateOppUrl = getActionUrl("AddOPPTY", counts);
            strActionDrawMapUrl = getActionUrl("DrawMap", counts);
            strActionAddFavoriteUrl = getActionUrl("AddToFavoriteList", counts);
            strActionRemoveFromFavoriteUrl = getActionUrl("RemoveFromFavoriteList", counts);
            strActionDeleteUrl = getActionUrl("DELETE", counts);

        }

        /// <summary> 
        /// Build the action menu list
        /// </summary>
        private string getActionMenuList()
        {
            // Builds the action menu as concatenated <li> HTML from the captions and URLs. It only
            // reads fields, so it must run after setLinkUrls for the hrefs to be filled.
            string strMenu = "";

            // The edit items (modify, status, contact, products and categories) depend only on the
            // modify right.
            if (true == isModifiable)
            {
                // add edit opportunity menu
                strMenu += "<li><a href='" +
                    strActionModifyUrl + "' rel=\"external\" onclick=\"javascript:$.mobile.showPageLoadingMsg();\">" +
                    interfaceStringActionModify + "</a></li>";
                // add edit status menu
                strMenu += "<li><a href='" +
                    strActionEditStatusUrl + "' rel=\"external\" onclick=\"javascript:$.mobile.showPageLoadingMsg();\">" +
                    interfaceStringActionEditStatus + "</a></li>";
                // add edit opportunity entry
                strMenu += "<li><a href='" +
                    strActionEditContactUrl + "' rel=\"external\" onclick=\"javascript:$.mobile.showPageLoadingMsg();\">" +
                    interfaceStringActionEditContact + "</a></li>";
                // add edit opportunity products
                strMenu += "<li><a href='" +
                    strActionEditProductUrl + "' rel=\"external\" onclick=\"javascript:$.mobile.showPageLoadingMsg();\">" +
                    interfaceActionProduct + "</a></li>";

                // add edit opportunity categories
                strMenu += "<li><a href='" +
                    strActionEditCategoriesUrl + "' rel=\"external\" onclick=\"javascript:$.mobile.showPageLoadingMsg();\">" +
                    interfaceActionCategory + "</a></li>";
            }

            // Edit of competitors is not permitted when the current user is not the sales team
            if (!isTeamEdition && isModifiable)
            {
                // add edit competitors
                strMenu += "<li><a href='" +
                    strActionEditCompetitorUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();' >" +
                    interfaceActionCompetitor + "</a></li>";

                // add edit partners
                strMenu += "<li><a href='" +
                    strActionEditPartnersUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();' >" +
                    interfaceActionPartners + "</a></li>";
            }

            // add new appointment
            if (canAddNewApp)
            {
                // Appointment, task and note items each depend on their own flag. The e-mail, map
                // and both favourite items below are added unconditionally.
                strMenu += "<li><a href='" +
                    strActionAddApptmentUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();'>" +
                    interfaceStringActionAddApptment + "</a></li>";
            }
            // add new task
            if (canAddNewTask)
            {
                strMenu += "<li><a href='" +
                    strActionAddTaskUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();'>" +
                    interfaceStringActionAddTask + "</a></li>";
            }
            // add new note
            if (canAddNewNote)
            {
                strMenu += "<li><a href='" +
                    strActionWriteNoteUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();'>" +
                    interfaceStringActionWriteNote + "</a></li>";
            }

            // add new e-mail
            strMenu += "<li><a href='" +
                strActionEmailUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();'>" +
                interfaceStringActionWriteEmail + "</a></li>";

            // Case creation requires the case insert right and also that isTeamEdition is false.
            if (canAddNewCS && !isTeamEdition)
            {
                // add create new case
                strMenu += "<li><a href='" +
                    strActionCreateCaseUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();'>" +
                    interfaceStringActionCreateCase + "</a></li>";
            }

            if (canAddNewOpp)
            {
                strMenu += "<li><a href='" +
                    strActionCreateOppUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();' >" +
                    interfaceStringActionCreateOpp + "</a></li>";
            }

            // add drawmap
            strMenu += "<li><a href='" +
                strActionDrawMapUrl + "' rel='external' target='_blank' onclick='javascript:$.mobile.sdCurrentDialog.close();' >" +
                interfaceStringActionDrawMap + "</a></li>";

            // add favorite list
            strMenu += "<li><a href='" +
                strActionAddFavoriteUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();'>" +
                interfaceStringActionAddFavorite + "</a></li>";

            // remove from favorite list
            strMenu += "<li><a href='" +
                strActionRemoveFromFavoriteUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();'>" +
                interfaceStringActionRemoveFromFavorite + "</a></li>";

            // Delete gets its own element id and appears only when DisplayTombstone left canDelete
            // set.
            if (canDelete)
            {
                // add delete opportunity
                strMenu += "<li id='ab_view_Delete'><a href='" +
                    strActionDeleteUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();'>" +
                    interfaceStringActionDelete + "</a></li>";
            }
            // Every single quote becomes backslash plus quote, so the result reads correctly
            // inside a single-quoted JavaScript string literal.
            return strMenu.Replace("'", "\\'");
        }

        /// <summary>
        /// Static web method that builds the key-field panel for the opportunity held in session.
        /// The page calls it directly, and client script can also call it as a page method. It
        /// returns null without an AddressBookMaster and an empty list when the chosen set cannot
        /// be read. Otherwise it returns two lists, index 0 for the left column and index 1 for the
        /// right, each item being a list of display values followed by an edit URL or an empty
        /// string.
        /// </summary>
        [WebMethod]
        public static ArrayList GetKeyFields(string selkeyValue, string showBlank)
        {
            // Only the exact string "1" shows blank items; any other value, including null, hides
            // them.
            bool showBlankItems = (showBlank == "1");
            ArrayList finalResult = new ArrayList();

            HttpSessionState session = HttpContext.Current.Session;
            if (ValrariaSession.AbMaster == null)
            {
                return null;
            }

            // The selection is written before the key-field read, so it persists even if the
            // method returns early below.
            session["__max_opp_keyfield_key"] = selkeyValue;
            session["__max_opp_keyfield_show_blank"] = showBlank;
            Valraria.Data.AddressBookMaster master = ValrariaSession.AbMaster;

            //mli Get key field definition list
            String loginString = (String)session["loginString"];

            // The entry and both definition lists come from session keys set by DisplayTombstone
            // and DisplayOpportunity, so a detail page must have loaded in this session first.
            Valraria.Data.Opportunity currentEntry =
                (Valraria.Data.Opportunity)session["__max_current_opp_entry"];
            //step 1 get comment, PhoneAddressAccess
            Valraria.Data.UdfAccess udfAccess = master.CreateUdfAccess(loginString);
            Valraria.Data.DetailFieldAccess dfAccess =
                master.CreateDetailFieldAccess(loginString);
            dfAccess.SetObjectCulture(MaxData.GetPortalCultureString());
            Valraria.Data.UdfDefinitionList sysUdfDefList =
                (Valraria.Data.UdfDefinitionList)session["__max_sys_udf_opp_id"];
            Valraria.Data.UdfDefinitionList prodUdfDefList =
                (Valraria.Data.UdfDefinitionList)session["__max_udf_opp_id"];

            // Store the selected key fields key.
            Valraria.Data.OpportunityAccess keyAccess =
                master.CreateOpportunityAccess(loginString);
            // The chosen set is saved as the key-field setting; DisplayOpportunity reads it back
            // through ReadKeyFieldSettings when no valid session choice exists.
            keyAccess.SaveKeyFieldSettings(selkeyValue);

            ////mli Get key field definition list
            Valraria.Data.UserAccess userAccess = master.CreateUserAccess(loginString);
            Valraria.Data.UdfDefinitionList kfList = null;
            // Read user defined fields and system fields
            Valraria.Data.UdfAccess keyAccess1 =
                udfAccess;
            // keyAccess1 is the same object as udfAccess, so setting its culture here applies to
            // every UDF read below.
            keyAccess1.SetObjectCulture(MaxData.GetPortalCultureString());
            RenvaZa.StrResourceMgr aStrResourceMgr =
                (RenvaZa.StrResourceMgr)session["StringResourceManager"];

            // Base URL that is prefixed to every edit link built in the loop.
            string url = Redirection.MobileApplicationPath(HttpContext.Current.Request);

            // only send modify request when the current user has modify right for opp
            bool canModifyOpp = isOppModifiable(session, keyAccess, currentEntry);
            // If the key-field list cannot be read, the empty result is returned before the title
            // XML, currency info or session lists are used.
            try
            {
                kfList = keyAccess1.ReadKeyFieldList(selkeyValue);
            }
            catch
            {
                return finalResult;
            }

            //Read key field group titles
            string groupTitles =
                keyAccess1.ReadKeyFieldListGroupTitles(selkeyValue);

            //to storte separator text
            List<KeyFieldGroupTitle> leftTitleList =
                new List<KeyFieldGroupTitle>();
            List<KeyFieldGroupTitle> rightTitleList =
                new List<KeyFieldGroupTitle>();

            // Group titles arrive as XML. The first top-level node named KeyFieldSkin holds
            // Separator children with Idx, Column and Title attributes; Column "0" goes to the
            // left list and any other value to the right. Parse errors and missing attributes are
            // swallowed, keeping only the titles added before the failure.
            try
            {
                if (groupTitles.Length > 0)
                {
                    System.Xml.XmlDocument xmlDoc;
                    xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.LoadXml(groupTitles);
                    foreach (System.Xml.XmlNode childNode in xmlDoc.ChildNodes)
                    {
                        if (childNode.Name == "KeyFieldSkin")
                        {
                            foreach (System.Xml.XmlNode grandNode in childNode.ChildNodes)
                            {
                                if (grandNode.Name == "Separator")
                                {
                                    string idxString = grandNode.Attributes["Idx"].Value;
                                    string columnString = grandNode.Attributes["Column"].Value;
                                    string titleString = grandNode.Attributes["Title"].Value;
                                    KeyFieldGroupTitle t = new KeyFieldGroupTitle(int.Parse(idxString), titleString);
                                    if (columnString == "0")
                                    {
                                        leftTitleList.Add(t);
                                    }
                                    else
                                    {
                                        rightTitleList.Add(t);
                                    }
                                }
                            }
                            // Only the first KeyFieldSkin node is used; the loop stops after it.
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            String revenueCurrencyFriendlyName = "";
            String revenueCurrencyPrefix = "";
            String corporateRevenueCurrencyPrefix = "";
            // As in DisplayOpportunity, the result is true whenever a corporate currency is
            // configured. The revenue and cost cases branch on it.
            bool revenueIsForeign = GetCurrencyInfo(currentEntry.RevenueCurrencyKey.ToString(), ref revenueCurrencyFriendlyName, ref revenueCurrencyPrefix, ref corporateRevenueCurrencyPrefix);
            CultureInfo culture = MaxData.GetPortalCulture();

            Valraria.Data.User userST = session["__cu"] as Valraria.Data.User;
            Valraria.Data.MxDurationNames durationNames = Valraria.Data.MxDuration.GetDurationNames(((String)session["CurrentAddressBookKey"]).ToString(), userST.UserId.Value);
            // When the opportunity is scheduled, close date, cost, start date and next action get
            // no edit URL.
            bool isScheduled =
                keyAccess.ReadIsOpportunityScheduled(currentEntry.Key);
            //Read key samplefield
            ArrayList sampleAbEntyFieldSchema = new ArrayList();
            // The schema list collects left-column items and the value list right-column items;
            // they become result indexes 0 and 1.
            ArrayList sampleAbEntyFieldValue = new ArrayList();

            // Per-column separator counters: the nth separator in a column, counting from 0, takes
            // the title whose Idx is n from that column's list.
            int loopLeftCount = 0;
            int loopRightCount = 0;

            for (int i = 0; i < kfList.Count; i++)
            {
                Valraria.Data.KeyFieldDefinition kfDef =
                    (Valraria.Data.KeyFieldDefinition)kfList[i];
                int defTypeId = kfDef.TypeId;
                bool isRightColumn = kfDef.RightColumn;//false-left column

                // separator
                if (defTypeId == 99999)
                {
                    // Example: left separators at positions 2 and 7 of kfList look up Idx 0 and
                    // Idx 1 in leftTitleList. A separator with no matching title adds no row but
                    // still advances its counter.
                    string tempTitle = "";
                    if (!isRightColumn)
                    {
                        tempTitle = GetGroupTitleText(leftTitleList, loopLeftCount);
                        loopLeftCount++;
                    }
                    else
                    {
                        tempTitle = GetGroupTitleText(rightTitleList, loopRightCount);
                        loopRightCount++;
                    }
                    if (tempTitle.Length > 0)
                    {
                        // The title gets a fixed marker suffix before buildDisplayItem, plus an
                        // empty URL slot like other items, and goes to the column of its
                        // separator.
                        ArrayList itemGroupTitle = MaxData.buildDisplayItem(session, tempTitle + "__max_mobile_group_title__#dT76", "", false, true);
                        itemGroupTitle.Add("");
                        if (isRightColumn)
                        {
                            sampleAbEntyFieldValue.Add(itemGroupTitle);
                        }
                        else
                        {
                            sampleAbEntyFieldSchema.Add(itemGroupTitle);
                        }
                    }
                }

                // A separator also reaches this test. When it is not a UDF field, the dictionary
                // lookup fails for 99999, so nothing more is added for it.
                if (!kfDef.IsUdfField)
                {
                    // Only type ids listed in OppKeyFieldDict are handled. -1 is listed but has no
                    // case, so it reaches default and is skipped. A continue inside this switch
                    // moves on to the next key field.
                    if (OppKeyFieldDict.ContainsKey(defTypeId))
                    {
                        switch (defTypeId)
                        {
                            case 1: // opportunity id
                                {
                                    // The id row is built by hand rather than through
                                    // buildDisplayItem, so it is added even when the id is blank.
                                    // Its third element is the text "true", and its URL slot is
                                    // empty.
                                    ArrayList idItem = new ArrayList();
                                    idItem.Add(aStrResourceMgr.GetString(-1, "GEN_FIELD_IDENTIFICATION", true) + ": ");
                                    idItem.Add(currentEntry.OpportunityId.Value);
                                    idItem.Add(true.ToString().ToLower());
                                    idItem.Add("");

                                    if (isRightColumn)
                                    {
                                        sampleAbEntyFieldValue.Add(idItem);
                                    }
                                    else
                                    {
                                        sampleAbEntyFieldSchema.Add(idItem);
                                    }
                                    break;
                                }

                            // Shows the friendly name from GetCurrencyInfo and is never marked
                            // mandatory. The row gets an empty URL slot whether or not the user
                            // may modify the opportunity.
                            case 40: // revenue currency
                                {
                                    String fieldLable = aStrResourceMgr.GetString(-1, "GEN_TXT_CURRENCY", true);
                                    String fieldValue = revenueCurrencyFriendlyName;
                                    ArrayList fieldItem =
                                        MaxData.buildDisplayItem(session, fieldLable, fieldValue, false, showBlankItems);
                                    // Rows are added only when buildDisplayItem returns a list
                                    // with more than one element; the same test is used for every
                                    // case below.
                                    if (fieldItem != null && fieldItem.Count > 1)
                                    {
                                        if (canModifyOpp)
                                        {
                                            string fldUrl = url + UrlManagement.keyFieldEditUrl(HttpContext.Current.Server.UrlEncode(currentEntry.Key),
                                            defTypeId.ToString(),
                                            selkeyValue);
                                            fieldItem.Add("");
                                        }
                                        else
                                        {
                                            fieldItem.Add("");
                                        }

                                        if (isRightColumn)
                                        {
                                            sampleAbEntyFieldValue.Add(fieldItem);
                                        }
                                        else
                                        {
                                            sampleAbEntyFieldSchema.Add(fieldItem);
                                        }
                                    }
                                    break;
                                }

                            case 11: // status
                                {

                                    // The status row uses the status field's mandatory flag, and
                                    // both branches below append an empty URL, so it never links
                                    // to an editor.
                                    String fieldLable = currentEntry.Status.FieldLabel;
                                    String fieldValue = currentEntry.StatusName.Value;
                                    ArrayList fieldItem =
                                        MaxData.buildDisplayItem(session, fieldLable, fieldValue, currentEntry.Status.Mandatory, showBlankItems);
                                    if (fieldItem != null && fieldItem.Count > 1)
                                    {
                                        // only send modify request when the current user has modify right for opp
                                        if (canModifyOpp)
                                        {
                                            fieldItem.Add("");
                                        }
                                        else
                                        {
                                            fieldItem.Add("");
                                        }

                                        if (isRightColumn)
                                        {
                                            sampleAbEntyFieldValue.Add(fieldItem);
                                        }
                                        else
                                        {
                                            sampleAbEntyFieldSchema.Add(fieldItem);
                                        }
                                    }
                                    break;
                                }
                            // Status value 3 uses the actual-revenue label and amount; every other
                            // status uses the forecast fields. The mandatory flag always comes
                            // from ForecastRevenue.
                            case 15: // revenue
                                String label;
                                if (currentEntry.Status.Value == 3)
                                {
                                    label = currentEntry.ActualRevenue.FieldLabel;
                                }
                                else
                                {
                                    label = currentEntry.ForecastRevenue.FieldLabel;
                                }

                                String value;
                                if (!revenueIsForeign)
                                {
                                    if (currentEntry.Status.Value == 3)
                                    {
                                        // Without a corporate currency the amount goes through
                                        // Common.WriteCurrency with no page, since this method is
                                        // static.
                                        value = Common.WriteCurrency(null, currentEntry.ActualRevenue.Value);
                                    }
                                    else
                                    {
                                        value = Common.WriteCurrency(null, currentEntry.ForecastRevenue.Value);
                                    }
                                }
                                else
                                {
                                    // Differing prefixes add the corporate amount in brackets,
                                    // e.g. "<p>100 [<c>120]"; matching prefixes show only the
                                    // amount with its prefix.
                                    if (corporateRevenueCurrencyPrefix.CompareTo(revenueCurrencyPrefix) != 0)
                                    {
                                        if (currentEntry.Status.Value == 3)
                                        {
                                            value = Valraria.Data.MxDouble.ToCurrencyString(currentEntry.ActualRevenue.Value,
                                                culture, revenueCurrencyPrefix) +
                                                " [" + Valraria.Data.MxDouble.ToCurrencyString(currentEntry.CorporateActualRevenue.Value,
                                                culture, corporateRevenueCurrencyPrefix) + "]";
                                        }
                                        else
                                        {
                                            value = Valraria.Data.MxDouble.ToCurrencyString(currentEntry.ForecastRevenue.Value,
                                                culture, revenueCurrencyPrefix) +
                                                " [" + Valraria.Data.MxDouble.ToCurrencyString(currentEntry.CorporateForecastRevenue.Value,
                                                culture, corporateRevenueCurrencyPrefix) + "]";
                                        }
                                    }
                                    else
                                    {
                                        if (currentEntry.Status.Value == 3)
                                        {
                                            value = Valraria.Data.MxDouble.ToCurrencyString(currentEntry.ActualRevenue.Value,
                                                culture, revenueCurrencyPrefix);
                                        }
                                        else
                                        {
                                            value = Valraria.Data.MxDouble.ToCurrencyString(currentEntry.ForecastRevenue.Value,
                                                culture, revenueCurrencyPrefix);
                                        }
                                    }
                                }


                                ArrayList item =
                                    MaxData.buildDisplayItem(session, label, value, currentEntry.ForecastRevenue.Mandatory, showBlankItems);
                                if (item != null && item.Count > 1)
                                {
                                    if (canModifyOpp)
                                    {
                                        string fldUrl = "";
                                        fldUrl = url + UrlManagement.keyFieldEditUrl(HttpContext.Current.Server.UrlEncode(currentEntry.Key),
                                        defTypeId.ToString(),
                                        selkeyValue);
                                        //fieldItem type is String
                                        item.Add(fldUrl);
                                    }
                                    else
                                    {
                                        item.Add("");
                                    }

                                    if (isRightColumn)
                                    {
                                        sampleAbEntyFieldValue.Add(item);
                                    }
                                    else
                                    {
                                        sampleAbEntyFieldSchema.Add(item);
                                    }
                                }
                                break;

                            // An empty close date stays empty. Otherwise it is parsed and shown as
                            // the abbreviated month, day and four-digit year. The value comes from
                            // DisplayCloseDate, but the mandatory flag from CloseDate.
                            case 16: // display close date
                                label = currentEntry.DisplayCloseDate.FieldLabel;
                                value = "";

                                if (currentEntry.DisplayCloseDate.Value.Length > 0)
                                {
                                    DateTime closeDate = DateTime.Parse(currentEntry.DisplayCloseDate.Value);
                                    value = closeDate.ToString("MMM d, yyyy");
                                }
                                item =
                                    MaxData.buildDisplayItem(session, label, value, currentEntry.CloseDate.Mandatory, showBlankItems);
                                if (item != null && item.Count > 1)
                                {
                                    // only send modify request when the current user has modify right for opp
                                    if (canModifyOpp && !isScheduled)
                                    {
                                        string fldUrl = "";
                                        fldUrl = url + UrlManagement.keyFieldEditUrl(HttpContext.Current.Server.UrlEncode(currentEntry.Key),
                                        defTypeId.ToString(),
                                        selkeyValue);

                                        item.Add(fldUrl);
                                    }
                                    else
                                    {
                                        item.Add("");
                                    }

                                    if (isRightColumn)
                                    {
                                        sampleAbEntyFieldValue.Add(item);
                                    }
                                    else
                                    {
                                        sampleAbEntyFieldSchema.Add(item);
                                    }
                                }
                                break;

                            // An empty team key shows the localized single-user text. This row and
                            // the team leader row link to the sales-team editor rather than the
                            // generic key-field editor.
                            case 17: // sales team
                                label = currentEntry.Team.FieldLabel;
                                value = currentEntry.TeamName.Value;
                                if (currentEntry.Team.Value == "")
                                {
                                    value = aStrResourceMgr.GetString(-1, "MNU_OPPT_SINGLE_USER", true);
                                }
                                item =
                                    MaxData.buildDisplayItem(session, label, value, currentEntry.Team.Mandatory, showBlankItems);
                                if (item != null && item.Count > 1)
                                {
                                    if (canModifyOpp)
                                    {
                                        string fldUrl = url + UrlManagement.OppEditSalesTeamUrl(System.Web.HttpUtility.UrlEncode(currentEntry.Key));
                                        item.Add(fldUrl);
                                    }
                                    else
                                    {
                                        item.Add("");
                                    }

                                    if (isRightColumn)
                                    {
                                        sampleAbEntyFieldValue.Add(item);
                                    }
                                    else
                                    {
                                        sampleAbEntyFieldSchema.Add(item);
                                    }
                                }
                                break;

                            // A leader key that resolves to no user name skips the row entirely
                            // through continue.
                            case 18: // team leader
                                label = currentEntry.TeamLeader.FieldLabel;
                                string key = currentEntry.TeamLeader.Value;

                                String displayName = MaxData.getUserDisplayNameByKey(null, userAccess, key);
                                if (displayName == null)
                                {
                                    continue;
                                }

                                value = displayName;
                                item =
                                    MaxData.buildDisplayItem(session, label, value, currentEntry.TeamLeader.Mandatory, showBlankItems);
                                if (item != null && item.Count > 1)
                                {
                                    if (canModifyOpp)
                                    {
                                        string fldUrl = url + UrlManagement.OppEditSalesTeamUrl(System.Web.HttpUtility.UrlEncode(currentEntry.Key));
                                        item.Add(fldUrl);
                                    }
                                    else
                                    {
                                        item.Add("");
                                    }

                                    if (isRightColumn)
                                    {
                                        sampleAbEntyFieldValue.Add(item);
                                    }
                                    else
                                    {
                                        sampleAbEntyFieldSchema.Add(item);
                                    }
                                }
                                break;

                            // Without a corporate currency, cost goes through
                            // Common.WriteCurrency; with one, it is formatted with the corporate
                            // prefix, unlike revenue, which uses the opportunity's prefix.
                            case 20: // cost
                                label = currentEntry.Cost.FieldLabel;
                                if (!revenueIsForeign)
                                {
                                    value = Common.WriteCurrency(null, currentEntry.Cost.Value);
                                }
                                else
                                {
                                    value = Valraria.Data.MxDouble.ToCurrencyString(currentEntry.Cost.Value,
                                        culture, corporateRevenueCurrencyPrefix);
                                }
                                item =
                                    MaxData.buildDisplayItem(session, label, value, currentEntry.Cost.Mandatory, showBlankItems);
                                if (item != null && item.Count > 1)
                                {
                                    if (canModifyOpp && !isScheduled && currentEntry.Cost.Modifiable)
                                    {
                                        string fldUrl = url + UrlManagement.keyFieldEditUrl(HttpContext.Current.Server.UrlEncode(currentEntry.Key),
                                        defTypeId.ToString(),
                                        selkeyValue);

                                        item.Add(fldUrl);
                                    }
                                    else
                                    {
                                        item.Add("");
                                    }

                                    if (isRightColumn)
                                    {
                                        sampleAbEntyFieldValue.Add(item);
                                    }
                                    else
                                    {
                                        sampleAbEntyFieldSchema.Add(item);
                                    }
                                }
                                break;

                            // The start date is formatted like the close date. Its edit link also
                            // requires that the start date field itself is modifiable.
                            case 21: // start date
                                label = currentEntry.StartDate.FieldLabel;
                                value = "";
                                if (currentEntry.StartDate.Value.Length > 0)
                                {
                                    DateTime startDate = DateTime.Parse(currentEntry.StartDate.Value);
                                    value = startDate.ToString("MMM d, yyyy");
                                }
                                item =
                                    MaxData.buildDisplayItem(session, label, value, currentEntry.StartDate.Mandatory, showBlankItems);
                                if (item != null && item.Count > 1)
                                {
                                    // only send modify url if it is modifiable
                                    if (canModifyOpp && !isScheduled && currentEntry.StartDate.Modifiable)
                                    {
                                        string fldUrl = url + UrlManagement.keyFieldEditUrl(HttpContext.Current.Server.UrlEncode(currentEntry.Key),
                                        defTypeId.ToString(),
                                        selkeyValue);
                                        item.Add(fldUrl);
                                    }
                                    else
                                    {
                                        item.Add("");
                                    }

                                    if (isRightColumn)
                                    {
                                        sampleAbEntyFieldValue.Add(item);
                                    }
                                    else
                                    {
                                        sampleAbEntyFieldSchema.Add(item);
                                    }
                                }
                                break;

                            // The campaign row is skipped for users without the campaign read
                            // right. Shown rows get an empty URL slot in both branches.
                            case 58: // campaign
                                Valraria.Data.User cu = session["__cu"] as Valraria.Data.User;
                                if (!cu.Rights.CampaignRead.Value)
                                {
                                    continue;
                                }

                                label = currentEntry.CampaignName.FieldLabel;
                                value = currentEntry.CampaignName.Value;
                                item =
                                    MaxData.buildDisplayItem(session, label, value, currentEntry.CampaignName.Mandatory, showBlankItems);
                                if (item != null && item.Count > 1)
                                {
                                    if (canModifyOpp)
                                    {
                                        string fldUrl = url + UrlManagement.keyFieldEditUrl(HttpContext.Current.Server.UrlEncode(currentEntry.Key),
                                        defTypeId.ToString(),
                                        selkeyValue);

                                        item.Add("");
                                    }
                                    else
                                    {
                                        item.Add("");
                                    }

                                    if (isRightColumn)
                                    {
                                        sampleAbEntyFieldValue.Add(item);
                                    }
                                    else
                                    {
                                        sampleAbEntyFieldSchema.Add(item);
                                    }
                                }
                                break;

                            // Next action is shown as stored text and is editable only when the
                            // opportunity is not scheduled.
                            case 36: // next action
                                label = currentEntry.NextAction.FieldLabel;
                                value = currentEntry.NextAction.Value;
                                item =
                                    MaxData.buildDisplayItem(session, label, value, currentEntry.NextAction.Mandatory, showBlankItems);
                                if (item != null && item.Count > 1)
                                {
                                    if (canModifyOpp && !isScheduled)
                                    {
                                        string fldUrl =
                                            url + UrlManagement.keyFieldEditUrl(
                                            HttpContext.Current.Server.UrlEncode(currentEntry.Key),
                                        defTypeId.ToString(),
                                        selkeyValue);

                                        item.Add(fldUrl);
                                    }
                                    else
                                    {
                                        item.Add("");
                                    }

                                    if (isRightColumn)
                                    {
                                        sampleAbEntyFieldValue.Add(item);
                                    }
                                    else
                                    {
                                        sampleAbEntyFieldSchema.Add(item);
                                    }
                                }
                                break;

                            // The age text is formatted with the portal culture and duration
                            // names. It is never marked mandatory and always gets an empty URL
                            // slot.
                            case 59:// opportunity age
                                label = currentEntry.OpportunityAge.FieldLabel;
                                value = currentEntry.OpportunityAge.ToFriendlyString(MaxData.GetPortalCulture(), "", durationNames);
                                item =
                                    MaxData.buildDisplayItem(
                                    session, label, value, false, showBlankItems);
                                if (item != null && item.Count > 1)
                                {
                                    item.Add("");

                                    if (isRightColumn)
                                    {
                                        sampleAbEntyFieldValue.Add(item);
                                    }
                                    else
                                    {
                                        sampleAbEntyFieldSchema.Add(item);
                                    }
                                }
                                break;
                            // Listed ids without a case end here and are skipped.
                            default:
                                continue;
                        }
                    }
                }
                else
                {
                    // UDF and system fields are resolved through both session definition lists and
                    // rendered by getDisplayField. Only items with more than two elements are
                    // shown.
                    Valraria.Data.UdfDefinition definition = MaxData.getUDFById(prodUdfDefList, sysUdfDefList, kfDef);
                    ArrayList udfItem =
                        MaxData.getDisplayField(
                        session, definition, showBlankItems, durationNames);
                    if (udfItem.Count > 2)
                    {
                        //Append the URL
                        bool udfModifiable = definition.FormulaStyle || definition.DataType == Valraria.Data.MxFieldType.MX_FIELD_TYPE_DURATION ? false : true;//method is only for Udf file fields
                        // Formula fields and duration fields always get an empty URL slot.
                        if (udfModifiable)
                        {
                            if (canModifyOpp)
                            {
                                // With the modify right on the opportunity, a UDF is editable for
                                // users with UdfModify, or with UdfInsert when the displayed value
                                // at index 1 is blank. A user with only the insert right can
                                // therefore fill an empty field but not change a filled one.
                                if (userST.Rights.UdfModify.Value || ((userST.Rights.UdfInsert.Value) && ((string)udfItem[1]).Trim().Length == 0))
                                {
                                    //Edit udf field
                                    MyUdf keyUdf =
                                        UdfManager.GetMyUdfByID(prodUdfDefList, kfDef.TypeId);
                                    string fldUrl = url + UrlManagement.EditUdfUrl(HttpContext.Current.Server.UrlEncode(keyUdf.Key),
                                    HttpContext.Current.Server.UrlEncode(currentEntry.Key), "OPP");
                                    udfItem.Add(fldUrl);

                                    // A URL-style field gets an extra marker element after its
                                    // edit URL, so such items carry one more element than others.
                                    if (definition.UrlStyle)
                                    {
                                        udfItem.Add("URL_TYPE_UDF");
                                    }
                                }
                                else
                                {
                                    udfItem.Add("");
                                }
                            }
                            else
                            {
                                udfItem.Add("");
                            }
                        }
                        else //Farget keyfield fields do not allow modify
                        {
                            udfItem.Add("");
                        }

                        if (isRightColumn)
                        {
                            sampleAbEntyFieldValue.Add(udfItem);
                        }
                        else
                        {
                            sampleAbEntyFieldSchema.Add(udfItem);
                        }
                    }
                }
            }

            // Left-column items first, then right-column items; callers index the result as 0 and
            // 1.
            finalResult.Add(sampleAbEntyFieldSchema);
            finalResult.Add(sampleAbEntyFieldValue);
            return finalResult;

        }

        /// <summary>
        ///display opporunity modify button 
        /// </summary>
        /// <param name="session"></param>
        /// <param name="oppAccess"></param>
        /// <param name="curentEntry"></param>
        /// <returns></returns>
        private static bool isOppModifiable(HttpSessionState session, Valraria.Data.OpportunityAccess oppAccess, Valraria.Data.Opportunity curentEntry)
        {
            // The result depends only on the session user's OpportunityModify right.
            Valraria.Data.User userST = session["__cu"] as Valraria.Data.User;

            // if user dont have right to modify opportunity
            if (!userST.Rights.OpportunityModify.Value)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the mandatory setting from the system field definition with the given id onto an
        /// address-book entry. Nothing changes when no definition is found for that id.
        /// </summary>
        private static void SetSystemFieldMandatoryProperty(Valraria.Data.AbEntry currentEntry, Valraria.Data.UdfDefinitionList sysUdfDefList, int id)
        {
            //Temp UdfDefinition used to store the UdfDefinition which need to be better userdefinition set function.
            Valraria.Data.UdfDefinition tempUdfDef =
                UdfManager.GetMyUdfByID(sysUdfDefList, id).definition;
            if (tempUdfDef != null)
            {
                currentEntry.SetBasicFieldMandatoryProperty(tempUdfDef);
            }
        }



        /// <summary>
        ///Get the group title by its index
        /// </summary>
        /// <param name="TitleTexts"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private static string GetGroupTitleText(List<KeyFieldGroupTitle> TitleTexts, int index)
        {
            // Linear search returning the first title with a matching Index, or an empty string
            // when none matches, which GetKeyFields treats as no title.
            foreach (KeyFieldGroupTitle temp in TitleTexts)
            {
                if (temp.Index == index)
                {
                    return temp.Text;
                }
            }

            return "";
        }

        /// <summary>
        /// InitializeComponent runs before base.OnInit, so anything it wires is in place before
        /// base-class initialization.
        /// </summary>
        protected override void OnInit(System.EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }

        //KEY [FIELD]=OPP [FIELD]

        public static Dictionary<int, string> OppKeyFieldDict = new Dictionary<int, string>(){
        {1,"[O.OPPORTUNITYID]"},//key 1
        {11,"[O.STATUSNAME]"},
        {21,"[O.STARTDATE]"},
        {16,"[O.DISPLAYCLOSEDATE]"},
        {-1,"[U.60044]"},//USER FILE
        {15,"[O.ACTUALREVENUE]"},
        {20,"[O.COST]"},
        {17,"[O.TEAMNAME]"},
        {18,"[O.TEAMLEADER]"},
        {40,"[O.REVENUECURRENCYKEY]"},
        {58,"[O.CAMPAIGNNAME]"},
        {36,"[U.60044]"},
        {59,"[O.OPPORTUNITYAGE]"}
        };
    }
}
