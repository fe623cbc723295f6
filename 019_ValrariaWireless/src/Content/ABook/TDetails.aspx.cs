/*
 * Shows one address-book entry on mobile: Page_Load checks rights, then DisplayTombstone loads the
 * entry named by the encoded "key" parameter and its user-defined and system field definitions,
 * fills the header, contact blocks and action URLs, and the menu is built last. DisplayEntryInfo
 * must run before DisplayEntryDetails, which reads the dropdown and selection it leaves. The
 * static GetKeyFields web method builds two-column key-field rows; with no page instance it reads
 * the entry, both definition lists, login, strings and user from session slots, and writes back
 * the chosen list and show-blank flag for the next load.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Collections.Generic;
using System.Xml;
using System.Web.SessionState;
using System.Web.Services;

using Valraria.Data;
using RenvaZa;
using Valraria.Web;
using Valraria.Wireless.DetailsOutput.AddressBook;
using Valraria.Wireless.Comparers;
using Valraria.Portal.Shared;

namespace Valraria.Wireless.Content.ABook
{
    /// <summary>
    /// Most protected fields are filled during Page_Load, so when Page_Load returns early after the
    /// no-rights hand-off they keep their initial values ("" or true).
    /// </summary>
    public class TDetails : MaxWirelessPage
    {
        public const bool DoNotShowEmptyRows = true;
        // Current action
        string CurrentAction = "-none-";

        /// <summary>
        /// Built from the "key" request parameter in Page_Load; its Value is the entry key used for
        /// every lookup, and the whole Encodable is passed to the UrlManagement builders.
        /// </summary>
        Encodable CurrentKey;
        /// <summary>
        /// Set in DisplayTombstone; every Display method and getActionUrl dereferences it, so they
        /// run only after that load.
        /// </summary>
        AbEntry CurrentEntry = null;
        /// <summary>
        /// Logged-in user from SessionManagement; Page_Load derives the capability flags from its
        /// rights, and the lead-status check reads its UdfRead right.
        /// </summary>
        User oUser;


        /// <summary>
        /// Data access objects, each created in DisplayTombstone from the session's
        /// AddressBookMaster with the current login string; the static GetKeyFields cannot see them
        /// and creates its own.
        /// </summary>
        UdfAccess udfAccess;
        AbEntryAccess eAccess;
        UserAccess userAccess;
        OptionAccess optAccess;
        GroupAccess groupAccess;
        DetailFieldAccess dfAccess;
        OpportunityAccess oppAccess;

        /// <summary>
        /// udfDefList is read through udfAccess, sysUdfDefList through dfAccess; after both are
        /// stored in session every sysUdfDefList item is also appended to udfDefList, so id lookups
        /// in udfDefList reach system definitions too.
        /// </summary>
        UdfDefinitionList udfDefList;
        UdfDefinitionList sysUdfDefList;

        /// <summary>
        /// Output helper created in DisplayTombstone for the current entry; the type-specific
        /// Display methods get their phone, email, website, address and other-field rows from it.
        /// </summary>
        AddressBookDetailsOutputAssistant abDet;

        /// <summary>
        /// Taken from the "StringResourceManager" session slot in Page_Load; GetKeyFields reads the
        /// same slot.
        /// </summary>
        private StrResourceMgr m_StrMgr;

        /// <summary>
        /// Localized labels read once in Page_Load.
        /// </summary>
        protected string strExt;
        protected string strWebSite;
        protected string strKeyFields;
        protected string strOtherFields;

        protected string Title;

        protected string interfaceStringABAction = "";
        protected string interfaceStringActionModify = "";
        protected string interfaceStringActionAddContact = "";
        protected string interfaceStringActionAddApptment = "";
        protected string interfaceStringActionAddTask = "";
        protected string interfaceStringActionWriteNote = "";
        protected string interfaceStringActionCreateCase = "";
        protected string interfaceStringActionCreateOpp = "";
        protected string interfaceStringActionRetrieveOpp = "";
        protected string interfaceStringActionRetrieveCase = "";
        protected string interfaceStringActionRetrieveContact = "";
        protected string interfaceStringActionAddFavorite = "";
        protected string interfaceStringActionRemoveFromFavorite = "";
        protected string interfaceStringActionDelete = "";
        protected string interfaceStringShowBlankItem = "";
        protected string interfaceStringHideBlankItem = "";
        protected string interfaceStringNoValue = "";
        protected string interfaceAddress = "";

        protected string strImgUrl = "";
        protected string strUdfUrl = "";
        protected string strActivityUrl = "";
        protected string strNoteUrl = "";
        protected string strDocsUrl = "";
        protected string strActionModifyUrl = "";
        protected string strActionAddContactUrl = "";
        protected string strActionAddApptmentUrl = "";
        protected string strActionAddTaskUrl = "";
        protected string strActionWriteNoteUrl = "";
        protected string strActionCreateCaseUrl = "";
        protected string strActionCreateOppUrl = "";
        protected string strActionRetrieveOppUrl = "";
        protected string strActionRetrieveCaseUrl = "";
        protected string strActionRetrieveContactUrl = "";
        protected string strActionAddFavoriteUrl = "";
        protected string strActionRemoveFromFavoriteUrl = "";
        protected string strActionDeleteUrl = "";
        
        protected string abName = "";
        protected string strAddress = "";
 
        protected string strMapUrl = "";

        protected string initKeyFieldKey = "";
        
        /// <summary>
        /// Filled by the type-specific Display method; webSite stays null when the entry has no
        /// website row.
        /// </summary>
        protected string webSite;
        protected ArrayList phoneList;
        protected ArrayList emailList;
        
        /// <summary>
        /// Capability flags start true and Page_Load clears each one whose matching user right is
        /// missing; isModifiable is also cleared when MaxData.hasModifyABRight fails.
        /// getActionMenuList reads them to decide which menu items to emit.
        /// </summary>
        protected bool isModifiable = true;
        protected bool canAddNewContact = true;
        protected bool canAddNewOpp = true;
        protected bool canAddNewCS = true;
        protected bool canAddNewNote = true;
        protected bool canReadOpp = true;
        protected bool canReadCS = true;
        protected bool canDelete = true;

        /// <summary>
        /// keyFieldList holds what GetKeyFields returns: the left-column rows, then the
        /// right-column rows.
        /// </summary>
        protected ArrayList keyFieldList;
        /// <summary>
        /// One two-item ArrayList per available key-field list: the display name with angle
        /// brackets replaced, then the option's field value.
        /// </summary>
        protected ArrayList keyFieldDropdownList;
        /// <summary>
        /// Department and division rows added by the type-specific Display method, each only when
        /// the helper returns a non-empty row.
        /// </summary>
        protected ArrayList otherFieldList;

        /// <summary>
        /// Stays empty unless DisplayEntryDetails finds a mandatory field without a value.
        /// </summary>
        protected string strWarnMsg = "";
        /// <summary>
        /// Set in DisplayEntryInfo when the key-field key cached in session matches one of the
        /// available options; DisplayEntryDetails consults the saved setting only when it is false.
        /// </summary>
        private bool containKeyFieldKey;

        protected global::Wireless.UserControls.Overlay idOverlay;
        
        /// <summary>
        /// Fixed ids passed to UdfManager lookups; MAXEX_DIST_UDF_ID is looked up in sysUdfDefList
        /// for the EditMaxExchDistr action, the others in udfDefList.
        /// </summary>
        private static int CATEGORY_UDF_ID = 60030;
        private static int DNSBY_UDF_ID = 60031;
        private static int WEBSITE_UDF_ID = 58851;
        private static int LEADSTATUS_UDF_ID = 57998;
        private static int MAXEX_DIST_UDF_ID = 59900;
        /// <summary>
        /// "1" shows blank key-field rows and any other value hides them; DisplayEntryDetails
        /// replaces it from session and forces "1" on tablets.
        /// </summary>
        protected string showblank = "0";

        /// <summary>
        /// HTML list items built by getActionMenuList at the end of Page_Load, with single quotes
        /// escaped.
        /// </summary>
        protected string strActionMenuList = "";

        /// <summary>
        /// Order matters: the access check and string resources come first, the read right is
        /// checked before anything is loaded, the hook redirect happens before DisplayTombstone,
        /// and the menu is built last because it needs the URLs from setLinkUrls and the final
        /// isModifiable.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            SessionManagement.CheckAccess(this);
									
            BackLinkManagement.Clear(this, "blNoRightsPage");
            BackLinkManagement.setBackLinkUrl(this, "blABDetailsPage");

            // The session must already hold a StrResourceMgr under this name; every label below is
            // read from it, so a missing entry fails at the first GetString call.
            this.m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];
            
            strExt = m_StrMgr.GetString(-1, "GEN_OUTPUT_EXT", true);
            strWebSite = m_StrMgr.GetString(-1, "FLD_OUTPUT_WEBSITE", true);
            strKeyFields = m_StrMgr.GetString(-1, "GEN_KEY_FIELDS", true);
            strOtherFields = m_StrMgr.GetString(-1, "GEN_OTHER_FIELDS", true);

            interfaceStringABAction = m_StrMgr.GetString(-1, "MNU_TXT_ACTIONS", true);
            interfaceStringActionModify = m_StrMgr.GetString(-1, "MNU_TXT_MODIFY", true);
            interfaceStringActionAddContact = m_StrMgr.GetString(-1, "GEN_ABOOK_ADD_NEW_CONTACT", true);
            interfaceStringActionAddApptment = m_StrMgr.GetString(-1, "GEN_APPT_EDIT_NEW_APPT", true);
            interfaceStringActionAddTask = m_StrMgr.GetString(-1, "MNU_ADD_A_TASK", true);
            interfaceStringActionWriteNote = m_StrMgr.GetString(-1, "MNU_WRITE_A_NOTE", true);
            interfaceStringActionCreateCase = m_StrMgr.GetString(-1, "MNU_TXT_CREATE_CASE", true);
            interfaceStringActionCreateOpp = m_StrMgr.GetString(-1, "MNU_TXT_CREATE_OPPORTUNITY", true);
            interfaceStringActionRetrieveOpp = m_StrMgr.GetString(-1, "MNU_RETRIEVE_OPP", true);
            interfaceStringActionRetrieveCase = m_StrMgr.GetString(-1, "MNU_RETRIEVE_CASE", true);
            interfaceStringActionRetrieveContact = m_StrMgr.GetString(-1, "MNU_RETRIEVE_CONTACT", true);
            interfaceStringActionAddFavorite = m_StrMgr.GetString(-1, "MNU_ADD_TO_FAVORITE", true);
            interfaceStringActionRemoveFromFavorite = m_StrMgr.GetString(-1, "MNU_REMOVE_FROM_FAVORITE", true);
            interfaceStringActionDelete = m_StrMgr.GetString(-1, "MNU_TXT_DELETE", true);

            interfaceStringShowBlankItem = m_StrMgr.GetString(-1, "GEN_KEYFIELD_SHOW_BLANK_FIELDS", true);
            interfaceStringHideBlankItem = m_StrMgr.GetString(-1, "GEN_KEYFIELD_HIDE_BLANK_FIELDS", true);
            interfaceStringNoValue = m_StrMgr.GetString(-1, "GEN_TXT_NO_VALUE", true);

            // The address label gets a trailing colon here, so the markup shows it as "label:".
            interfaceAddress = m_StrMgr.GetString(-1, "FLD_ABOOK_ADDR", true) + ":";

            // Get the string encoded parameters...
            CurrentKey = new Encodable(this, "key");

            // Put the hash key to the session to keep this alive until the user 
            // goes back to the place she came from.

            MaxData.AddKeyToSessionHashTable(this, CurrentKey.Value);
            Session.Remove("__current_case_key");

            // Each flag below mirrors one right of the logged-in user; only the entry read right
            // stops the page.
            oUser = SessionManagement.CurrentUser(this);

            if (!oUser.Rights.AbEntryRead.Value)
            {
                // Without entry read rights the user is handed to the no-rights page with this
                // message and the method returns, so no entry is loaded and the fields keep their
                // initial values.
                UrlManagement.NoRights(this, m_StrMgr.GetString(-1, "MSG_ABOOK_VIEW_ENTRIES", true));
                return;
            }

            if (!oUser.Rights.AbEntryModify.Value)
            {
                isModifiable = false;
            }

            if (!oUser.Rights.AbEntryInsert.Value)
            {
                canAddNewContact = false;
            }

            if (!oUser.Rights.OpportunityInsert.Value)
            {
                canAddNewOpp = false;
            }

            if (!oUser.Rights.CustomerServiceInsert.Value)
            {
                canAddNewCS = false;
            }

            if (!oUser.Rights.NoteInsert.Value)
            {
                canAddNewNote = false;
            }

            if (!oUser.Rights.OpportunityRead.Value)
            {
                canReadOpp = false;
            }

            if (!oUser.Rights.CustomerServiceRead.Value)
            {
                canReadCS = false;
            }

            if (!oUser.Rights.AbEntryDelete.Value)
            {
                canDelete = false;
            }

            // Compose the backUrl for this page
            stringBackUrl = BackLinkManagement.BackUrl;
            string appName = Redirection.MobileApplicationPath(this.Request);
            // Replaces the value taken from BackLinkManagement just above: the back link becomes
            // the application path plus the search-results URL for the current key, in its tablet
            // or phone form.
            stringBackUrl = appName + UrlManagement.AbSearchResultsUrl(CurrentKey, this.isTablet);

            // When the HookAddressBook setting is present and non-empty, the request goes to that
            // address with the current key's KeyValue as its query string, e.g. a setting of
            // "/x.aspx" gives "/x.aspx?" followed by KeyValue, and no entry is loaded.
            if (System.Configuration.ConfigurationSettings.AppSettings["HookAddressBook"] != null && System.Configuration.ConfigurationSettings.AppSettings["HookAddressBook"].ToString() != "")
            {
                Redirection.MobileRedirect(this, System.Configuration.ConfigurationSettings.AppSettings["HookAddressBook"].ToString() + "?" + CurrentKey.KeyValue);
                return;
            }

            DisplayTombstone();

            // An entry-level check made after the entry is loaded; a user who holds the role
            // modify right can still lose isModifiable here.
            if (!MaxData.hasModifyABRight(Session, oUser, AbMaster))
            {
                isModifiable = false;
            }

            // clear opp session var
            Session.Remove("__current_opp_key");
            Session.Remove("__current_case_key");

            // for paging on ab contacts list and activity list
            Session.Remove("__max_current_app_ab_keys");
            Session.Remove("__max_current_app_ab_attendee_keys");
            Session.Remove("__max_current_app_user_attendee_keys");

            // Built last because it embeds the action URLs set by setLinkUrls inside
            // DisplayTombstone and reads the final value of isModifiable.
            strActionMenuList = getActionMenuList();
        }

        /// <summary>
        /// Kept in ViewState so it survives postbacks; returns "" when never set. The Display
        /// methods set it to the address text that getDisplayFieldBlock leaves in its ref argument,
        /// and both the map link and the DrawMap action build their URL from it.
        /// </summary>
        private string AddressInfo
        {
            get
            {
                if (this.ViewState["__addressInfo"] != null)
                {
                    return (string)this.ViewState["__addressInfo"];
                }
                return "";
            }
            set
            {
                this.ViewState["__addressInfo"] = value;
            }
        }

       
        /// <summary>
        /// Maps an action name to a URL and, for several actions, first writes session slots and
        /// clears a back-link slot for the target page. Most URLs are prefixed with the mobile
        /// application path; DrawMap is not. Unknown names, and AddCONTACT with an empty key, give
        /// "".
        /// </summary>
        private string getActionUrl(string cAction, EntryCounts counts)
        {
            string action_url = "";
            string appName = Redirection.MobileApplicationPath(this.Request);

            switch (cAction)
            {
              
                //ViewActions
                case "ViewAPPTS":
                    BackLinkManagement.Clear(this, "blCalApptsAbEntry");

                    // With no note parent key in session, or a non-empty one that decodes to a
                    // different entry, the URL gets viewtype=ViewAll and the carry-forward flag is
                    // dropped; an empty key or one that matches this entry keeps the plain URL.
                    // E.g. a URL-encoded key of another entry leads to ViewAll.
                    string noteParentKey1 = (string)Session["__note_parentkey"];
                    if (noteParentKey1 == null || (noteParentKey1.Length > 0 && Server.UrlDecode(noteParentKey1) != CurrentEntry.Key))
                    {
                        action_url = appName + UrlManagement.AbEntryApptsUrl(CurrentKey) + "&viewtype=ViewAll";
                        // refresh the case alert
                        Session.Remove("__flag_carryward__");
                    }
                    else
                    {
                        action_url = appName + UrlManagement.AbEntryApptsUrl(CurrentKey);
                    }					

                    break;

                case "ViewUDFS":
                    // The UDF list page gets this entry as its parent through this session slot.
                    Session["__udf_parent_key"] = CurrentEntry.Key;
                    BackLinkManagement.Clear(this, "blUDFsDefaultPage");
                    action_url = appName + UrlManagement.UDFsListUrl(CurrentKey);

                    break;

                case "ViewNOTES":
                    Session["__note_parentname"] = CurrentEntry.FullName;
                    // The previous note parent is compared before it is overwritten below:
                    // switching to another entry drops the saved note search string, while coming
                    // back to the same entry keeps it. The new parent key is stored only after the
                    // URL is built.
                    string noteParentKey2 = (string) Session["__note_parentkey"];
                    if (noteParentKey2 != null && noteParentKey2.Length > 0 && Server.UrlDecode(noteParentKey2) != CurrentEntry.Key)
                    {
                        Session.Remove("__note_srchstr");
                    }
                    BackLinkManagement.Clear(this, "blNotesSearchPage");
                    action_url = appName + UrlManagement.NoteListAllUrl(CurrentKey, new Encodable(this, "parentkey", true, CurrentKey.Value));
                    Session["__note_parentkey"] = CurrentEntry.Key;

                    break;

                case "ViewDOCUMENTS":
                    Session["__doc_parentname"] = CurrentEntry.FullName;
                    // Same pattern as the notes case, using the document session slots.
                    string docParentKey = (string) Session["__doc_parentkey"];
                    if (docParentKey != null && docParentKey.Length > 0 && Server.UrlDecode(docParentKey) != CurrentEntry.Key)
                    {
                        Session.Remove("__doc_srchstr");
                    }
                    BackLinkManagement.Clear(this, "blDocSearchPage");
                    action_url = appName + UrlManagement.DocListAllUrl(CurrentKey, new Encodable(this, "parentkey", true, CurrentKey.Value));
                    Session["__doc_parentkey"] = CurrentEntry.Key;

                    break;

                case "ViewCSCASES":
                    Session["__cscase_parentname"] = CurrentEntry.FullName;
                    action_url = appName + UrlManagement.CSCaseListAllUrl(CurrentKey, this.isTablet);

                    break;

                case "ViewOPPTS":
                    Session["__opp_parentname"] = CurrentEntry.FullName;
                    action_url = appName + UrlManagement.OpportunityListAllUrl(CurrentKey, this.isTablet);

                    break;

                // actions
                case "AddAPPT":
                    BackLinkManagement.Clear(this, "blCalApptEditDetails");
                    action_url = appName + UrlManagement.EditAppointmentUrl(CurrentKey);

                    break;

                case "AddTASK":
                    BackLinkManagement.Clear(this, "blCalTaskEditDetails");
                    action_url = appName + UrlManagement.EditTaskUrl(CurrentKey, CurrentKey.Value);

                    break;

                case "AddNOTE":
                    Session["__note_parentname"] = CurrentEntry.FullName;
                    BackLinkManagement.Clear(this, "blNoteEditPage");
                    action_url = appName + UrlManagement.NoteAddUrl(new Encodable(
                        this, "parentkey", true, CurrentKey.Value), true);

                    break;

                case "AddCONTACT":
                    BackLinkManagement.Clear(this, "blABModifyCompanyPage");
                    // Adding a contact needs a parent key; with an empty key no URL is produced
                    // and the menu link stays empty.
                    if (CurrentKey.Value.Length > 0)
                    {
                        Encodable eParentKey = new Encodable(this, "parentkey", false, CurrentKey.Value);
                        action_url = appName + UrlManagement.AbEntryAddContactUrl(eParentKey);
                    }

                    break;

                case "AddOPPTY":
                    // Both slots get the entry key, and the opportunity add page also receives it
                    // as an encoded parentkey parameter.
                    Session["__current_abentry_key"] = CurrentEntry.Key;
                    Session["__new_opp_parent_key"] = CurrentEntry.Key;
                    action_url = appName + UrlManagement.OppAddUrl(new Encodable(this, "parentkey", true, CurrentEntry.Key));

                    break;
                case "AddCSCASE":
                    // Same pattern as AddOPPTY, with the case session slots and the case add page.
                    Session["__current_abentry_key"] = CurrentEntry.Key;
                    Session["__new_case_parent_key"] = CurrentEntry.Key;
                    action_url = appName + UrlManagement.CSCaseAddUrl(new Encodable(this, "parentkey", true, CurrentEntry.Key));

                    break;

                case "EditMaxExchDistr":
                    BackLinkManagement.Clear(this, "blUDFsModifyPage");
                    // Depends on sysUdfDefList, so this action works only after DisplayTombstone
                    // has loaded it; the edit URL carries that definition's key, the entry key and
                    // the "ABOOK" type.
                    UdfDefinition syncIDUdf = UdfManager.GetUdfDefByID(sysUdfDefList, MAXEX_DIST_UDF_ID);
                    action_url = appName + UrlManagement.EditUdfUrl(syncIDUdf.Key, CurrentKey.Value.ToString(), "ABOOK");

                    break;

                case "MODIFY":
                    BackLinkManagement.Clear(this, "blABModifyCompanyPage");
                    action_url = appName + UrlManagement.AbEntryModifyUrl(CurrentKey);

                    break;

                case "DrawMap":
                    BackLinkManagement.Clear(this, "blDrawMap");
                    // Unlike the other actions, this URL gets no application path prefix.
                    action_url = UrlManagement.DrawMapUrl(AddressInfo);

                    break;

                case "DELETE":
                    BackLinkManagement.Clear(this, "blABDeletePage");
                    // Stored so the delete page can show the entry's name.
                    Session["__current_delete_abentry_name__"] = CurrentEntry.FullName;
                    action_url = appName + UrlManagement.AbEntryDeleteUrl(CurrentKey);

                    break;

                case "AddToFavoriteList":
                    BackLinkManagement.Clear(this, "blModifyFavoriteListPage");
                    action_url = appName + UrlManagement.ModifyFavoriteListUrl(CurrentKey, Server.UrlEncode(new AbEntry().Key),
                        "ADD");

                    break;

                case "RemoveFromFavoriteList":
                    BackLinkManagement.Clear(this, "blModifyFavoriteListPage");
                    action_url = appName + UrlManagement.ModifyFavoriteListUrl(CurrentKey, Server.UrlEncode(new AbEntry().Key),
                        "REMOVE");

                    break;
                default:
                    break;

            }

            return action_url;
        }

        /// <summary>
        /// Creates the access objects with the session login, reads the entry and both definition
        /// lists, publishes them in session for GetKeyFields, copies mandatory flags, then fills
        /// the display fields through DisplayEntryInfo and DisplayEntryDetails in that order and
        /// finally all link URLs.
        /// </summary>
        private void DisplayTombstone()
        {
            Trace.Write("Tombstone enter...");
            //create all needed accesses using one session
            AddressBookMaster abm = ValrariaSession.AbMaster;
            string login = SessionManagement.LoginString(this);
            this.optAccess = abm.CreateOptionAccess(login);
            this.udfAccess = abm.CreateUdfAccess(login);
            this.dfAccess = abm.CreateDetailFieldAccess(login);
            Trace.Write("Slow ccesses created.");

            this.eAccess = abm.CreateAbEntryAccess(login);
            this.userAccess = abm.CreateUserAccess(login);
            this.groupAccess = abm.CreateGroupAccess(login);
            this.oppAccess = abm.CreateOpportunityAccess(login);
            Trace.Write("Other access created.");

            CurrentEntry = MaxData.getEntryByKey(eAccess, CurrentKey.Value);
            // When no entry matches the key, the user is sent back to the search results with no
            // key.
            if (CurrentEntry == null)
            {

                Redirection.MobileRedirect(this, UrlManagement.AbSearchResultsUrl(null, this.isTablet));
            }
            // GetKeyFields reads the entry from this slot, and the two definition lists from the
            // slots set just below.
            Session["__max_current_ab_entry"] = CurrentEntry;
            Trace.Write("Enrty read.");

            udfDefList = this.udfAccess.ReadUdfDefinitionAndUdfList(this.CurrentKey.Value, true);
            Session["__max_udf_id"] = this.udfDefList;
            sysUdfDefList = this.dfAccess.ReadUdfDefinitionAndUdfList(this.CurrentKey.Value, true);
            Session["__max_sys_udf_id"] = this.sysUdfDefList;

            // Copies each system field's mandatory flag onto the entry's basic fields, so the
            // checks in DisplayEntryDetails see it; a type with no definition leaves the entry
            // unchanged.
            SetSystemFieldMandatoryProperty(sysUdfDefList, (int)SystemUdfTypes.DistributionField);
            SetSystemFieldMandatoryProperty(sysUdfDefList, (int)SystemUdfTypes.Category_CPN);
            SetSystemFieldMandatoryProperty(sysUdfDefList, (int)SystemUdfTypes.DNSBY_CPN);

            Trace.Write("Udfs read");

            // Appended only after both lists went to session; from here on lookups by id in
            // udfDefList also find the system definitions.
            foreach (UdfDefinition def in sysUdfDefList)
            {
                this.udfDefList.Add(def);
            }

            Trace.Write("Stats counted.");

            this.abDet = new AddressBookDetailsOutputAssistant(this, dfAccess,
                CurrentEntry, null, m_StrMgr);

            // Icon type name: the namespace prefix is dropped from the runtime type name and
            // "_Lead" is added for lead entries; e.g. a Valraria.Data.Company with LeadStatus 1
            // gives "Company_Lead".
            String type = CurrentEntry.GetType().ToString().Replace("Valraria.Data.", "");
            if (CurrentEntry.LeadStatus.Value == 1)
                type += "_Lead";
            strImgUrl = TSearchResults.entryImageUrl(type);

            DisplayEntryInfo();
            Trace.Write("Info displayed.");

            DisplayEntryDetails();
            Trace.Write("Details displayed.");

            // Runs last because the URLs need CurrentEntry and the map address captured by
            // DisplayEntryInfo.
            setLinkUrls(null);
        }

        /// <summary>
        /// Fills each protected URL field through getActionUrl; several of those calls also write
        /// session slots and clear back-link slots, so those effects happen on every page load,
        /// whichever action the user later picks. The contacts search link is built directly from
        /// the URL-encoded entry key.
        /// </summary>
        private void setLinkUrls(EntryCounts counts)
        {
            strUdfUrl = this.getActionUrl("ViewUDFS", counts);
            strActivityUrl = this.getActionUrl("ViewAPPTS", counts);
            strNoteUrl = this.getActionUrl("ViewNOTES", counts);
            strDocsUrl = this.getActionUrl("ViewDOCUMENTS", counts);

            strActionModifyUrl = getActionUrl("MODIFY", counts);
            strActionAddContactUrl = getActionUrl("AddCONTACT", counts);
            strActionAddApptmentUrl = getActionUrl("AddAPPT", counts);
            strActionAddTaskUrl = getActionUrl("AddTASK", counts);
            strActionWriteNoteUrl = getActionUrl("AddNOTE", counts);
            strActionCreateCaseUrl = getActionUrl("AddCSCASE", counts);
            strActionCreateOppUrl = getActionUrl("AddOPPTY", counts);
            strActionRetrieveOppUrl = getActionUrl("ViewOPPTS", counts);
            strActionRetrieveCaseUrl = getActionUrl("ViewCSCASES", counts);
            string appName = Redirection.MobileApplicationPath(this.Request);
            strActionRetrieveContactUrl = appName + UrlManagement.AbSearchContactsResultsUrl(Server.UrlEncode(CurrentEntry.Key), this.isTablet);
            strActionAddFavoriteUrl = getActionUrl("AddToFavoriteList", counts);
            strActionRemoveFromFavoriteUrl = getActionUrl("RemoveFromFavoriteList", counts);
            strActionDeleteUrl = getActionUrl("DELETE", counts);
        }

        /// <summary>
        /// Fills the header and contact blocks by entry type, then builds the key-field dropdown; a
        /// type other than Contact, Company or Individual gets no header block.
        /// </summary>
        private void DisplayEntryInfo()
        {
            string abEntryType = MaxData.GetEntryTypeString(CurrentEntry);

            switch (abEntryType)
            {
                case "Contact":
                    DisplayContact();
                    break;

                case "Company":
                    DisplayCompany();
                    break;

                case "Individual":
                    DisplayIndividual();
                    break;

            }

            // The key-field list chosen in an earlier GetKeyFields call is cached in session; it
            // becomes the initial choice if it is still among the available options.
            if (Session["__max_ab_keyfield_key"] != null)
            {
                initKeyFieldKey = (string)Session["__max_ab_keyfield_key"];
            }

            OptionList oAvailKeyFields = eAccess.ReadKeyFieldListList(CurrentEntry, optAccess, false);

            // initial keyFieldDropdownList, 
            keyFieldDropdownList = new ArrayList();

            // initial keyFieldList,
            if (oAvailKeyFields != null)
            {
                foreach (Option item in oAvailKeyFields)
                {    
                    ArrayList argList = new ArrayList();
                    string keyFieldName = item.DisplayValue;
                    // Options with an empty display name are left out of the dropdown and cannot
                    // set containKeyFieldKey.
                    if (keyFieldName.Length > 0)
                    {
                        // Angle brackets become the single angle quotation entities so the name is
                        // not read as markup, e.g. "<Default>" becomes "&lsaquo;Default&rsaquo;".
                        keyFieldName = keyFieldName.Replace("<", "&lsaquo;").Replace(">", "&rsaquo;");                            
                        argList.Add(keyFieldName);
                        argList.Add(item.FieldValue);

                        keyFieldDropdownList.Add(argList);

                        if (initKeyFieldKey.Length > 0 && initKeyFieldKey == item.FieldValue)
                        {
                            containKeyFieldKey = true;
                        }
                    }
                }
            }

             abDet.DisplayCaption = true;
        }
       
        /// <summary>
        /// Checks the mandatory basic fields and sets one warning when any is empty, then picks the
        /// key-field list and fills keyFieldList through GetKeyFields. It runs after
        /// DisplayEntryInfo because it reads keyFieldDropdownList, containKeyFieldKey and
        /// initKeyFieldKey.
        /// </summary>
        private void DisplayEntryDetails()
        {
            try
            {
                // Convert.ToBoolean returns false for a missing setting or "false", so the method
                // ends here; "true" continues, and text that is not a boolean throws, is
                // swallowed, and also continues.
                if (!Convert.ToBoolean(System.Configuration.ConfigurationSettings.AppSettings["AbEntryDetailsDisplayBasicFields"]))
                {
                    return;
                }
            }
            catch
            {
            }

            this.keyFieldList = new ArrayList();

            string abEntryType = MaxData.GetEntryTypeString(CurrentEntry);

            // One flag collects all the checks below; any single missing mandatory value gives the
            // same single warning.
            bool isMissingMandatoryField = false;

            // FLD_ABOOK_CATEGORY
            MyUdf udfCategory = UdfManager.GetMyUdfByID(udfDefList, CATEGORY_UDF_ID);
            abDet.getDisplayField(udfCategory.Name, udfCategory.DisplayValue);
            if (udfCategory != null && udfCategory.definition.Mandatory)
            {
                if (String.IsNullOrEmpty(udfCategory.DisplayValue))
                {
                    isMissingMandatoryField = true;
                }
            }

            // FLD_ABOOK_DNSD_BY
            MyUdf udfDnsdBy = UdfManager.GetMyUdfByID(udfDefList, DNSBY_UDF_ID);
            // The lookup result is null-checked before its definition is read.
            if (udfDnsdBy != null && udfDnsdBy.definition.Mandatory)
            {
                if (String.IsNullOrEmpty(udfDnsdBy.DisplayValue))
                {
                    isMissingMandatoryField = true;
                }
            }

            switch (abEntryType)
            {
                // FLD_ABOOK_REPORTS_TO
                case "Contact":

                    Contact currentContact = CurrentEntry as Contact;

                    // For a contact the field checked is ReportsTo; companies and individuals
                    // check AccountManager instead.
                    if (currentContact.ReportsTo.Mandatory)
                    {
                        if (String.IsNullOrEmpty(currentContact.ReportsTo.Value))
                        {
                            isMissingMandatoryField = true;
                        }
                    }

                    break;

                case "Company":
                case "Individual":

                    // FLD_TXT_ACCT_MGR
                    if (CurrentEntry.AccountManager.Mandatory)
                    {
                        if (String.IsNullOrEmpty(CurrentEntry.AccountManager.Value))
                        {
                            isMissingMandatoryField = true;
                        }
                    }

                    break;
            }

            // FLD_ABOOK_PARTNER
            if (CurrentEntry.IsPartnerFieldMandatory)
            {
                Hashtable partnerTypes = new Hashtable();
                // The partner requirement counts as met when ReadPartnerList returns at least one
                // entry.
                AbEntryList partners = eAccess.ReadPartnerList(CurrentEntry, ref partnerTypes);
                if (partners.Count == 0)
                {
                    isMissingMandatoryField = true;
                }
            }  
          
            // FLD_ABOOK_SALES_LEAD
            this.abDet.getDisplayBooleanField(
                this.m_StrMgr.GetString(-1, "FLD_ABOOK_SALES_LEAD", true),
                CurrentEntry.LeadStatus.Value);

            if (CurrentEntry.LeadStatus.Mandatory)
            {
                // However since our editions are such that
                // leadstatus is actually a udf, it is null if
                // the lead is false. And the value is never null
                // in the UI. It is false.
                if (String.IsNullOrEmpty(CurrentEntry.LeadStatus.Value.ToString()))
                {
                    isMissingMandatoryField = true;
                }
            }

            // FLD_ABOOK_LEADSTATUS
            if (oUser.Rights.UdfRead.Value)
            {
                MyUdf udfLeadStatus = UdfManager.GetMyUdfByID(udfDefList, LEADSTATUS_UDF_ID);
                if ((udfLeadStatus.definition != null) && udfLeadStatus.definition.Mandatory)
                {
                    if (udfLeadStatus == null || udfLeadStatus.FieldKey == null || String.IsNullOrEmpty(udfLeadStatus.DisplayValue))
                    {
                        isMissingMandatoryField = true;
                    }
                }
            }

            // mandatory missing, prompt
            if (isMissingMandatoryField)
            {
                strWarnMsg = m_StrMgr.GetString(-1, "MSG_OPP_WARN_EMPTY_MANDATORY", true);
            }


            // The show-blank choice saved by the last GetKeyFields call is reused; tablets always
            // show blanks.
            if (Session["__max_ab_keyfield_show_blank"] != null)
            {
                showblank = (string)Session["__max_ab_keyfield_show_blank"];
            }

            if (this.isTablet)
            {
                showblank = "1";
            }

            keyFieldList = new ArrayList();
            // Key fields are computed only when at least one key-field list is available;
            // otherwise keyFieldList stays empty.
            if (keyFieldDropdownList != null && keyFieldDropdownList.Count > 0)
            {
                // Fallback order: the session choice if it matches an option, else the setting
                // saved for this entry, else the first option's value. E.g. options K1 and K2, K9
                // in session and nothing saved gives K1.
                if (!containKeyFieldKey)
                {
                    initKeyFieldKey = eAccess.ReadKeyFieldSettings(CurrentEntry);

                    if (initKeyFieldKey == null || initKeyFieldKey.Length == 0)
                    {
                        initKeyFieldKey = (string)((ArrayList)keyFieldDropdownList[0])[1];
                    }

                }
                // GetKeyFields also writes the chosen key and show-blank value back to session and
                // saves the choice for this entry.
                keyFieldList = GetKeyFields(initKeyFieldKey, showblank);

            }
        }
        /// <summary>
        /// Looks up the system definition by id and, when one exists, marks the matching basic
        /// field of CurrentEntry as mandatory or not; the static overload below does the same for a
        /// given entry.
        /// </summary>
        private void SetSystemFieldMandatoryProperty(UdfDefinitionList sysUdfDefList, int id)
        {
            UdfDefinition def = UdfManager.GetMyUdfByID(sysUdfDefList, id).definition;
            if (def != null)
            {
                this.CurrentEntry.SetBasicFieldMandatoryProperty(def);
            }
        }


        /// <summary>
        /// Gated on the AbEntryDetailsDisplayKeyFields setting in the same way DisplayEntryDetails
        /// is gated; users without UDF read rights get an empty titled section and nothing else.
        /// </summary>
        private void DisplayEntryKeyUDFs()
        {
            try
            {
                if (!Convert.ToBoolean(System.Configuration.ConfigurationSettings.AppSettings["AbEntryDetailsDisplayKeyFields"]))
                {
                    return;
                }
            }
            catch
            {
            }

            if (!oUser.Rights.UdfRead.Value)
            {
                abDet.DisplayTitle("");
                abDet.DisplayEnd();
                return;
            }

            UdfDefinitionList keyUdfList = new UdfDefinitionList();

            int entryLeadStatus = CurrentEntry.LeadStatus.Value;

            if (keyUdfList.Count > 0)
            {
                // Sorts a copy of the list with UDFComparer, then writes one row for each
                // definition that has a field value, formatted for the portal culture.
                ArrayList keyUdfList1 = new ArrayList(keyUdfList);
                keyUdfList1.Sort(new RenvaZa.Comparers.UDFComparer());

                abDet.DisplayTitle("Key Fields");
                foreach (UdfDefinition item in keyUdfList1)
                {
                    if (item.Field != null)
                    {
                        abDet.DisplayField(item.FieldName, item.Field.ToFriendlyString(MaxData.GetPortalCultureString()));
                    }
                }
                abDet.DisplayEnd();
            }
        }

        private void DisplayViewActionsCombos()
        {

        }


        // For ContactType
        private void DisplayContact()
        {
            // Header for a contact: the bold, HTML-encoded full name, then the position only when
            // it is non-empty.
            Contact c = (Contact) this.CurrentEntry;

            // Title
            this.Title = c.FullName.Value.ToString();

			// Name
			this.abName = "<b>"+Server.HtmlEncode(c.FullName.Value.ToString())+"</b>";

			if (c.Position != null && c.Position.Value.ToString().Length>0)
				this.abName += "<br>"+Server.HtmlEncode(c.Position.Value.ToString());

            // The parent is found through findParentKeyOfContact; an Individual parent is linked
            // by full name, any other parent is cast to Company and linked by company name in
            // normal weight.
            AbEntry parent = MaxData.getEntryByKey(eAccess, MaxData.findParentKeyOfContact(eAccess, c));
            if (parent != null)
            {
                string parentDetailUrl = showDetailsLink(parent.Key);
                if (ObjectType.GetObjectType(parent.Key) == (int)ABookConstants.ObjectTypes.Individual)
                    abName += "<br><a href=\"" + parentDetailUrl + "\" rel=\"external\">" + Server.HtmlEncode(((Individual)parent).FullName.Value) +
                        "</a>";
                else
                    abName += "<br><a style=\"font-weight:normal;\" href=\"" + parentDetailUrl + "\" rel=\"external\">" + Server.HtmlEncode(((Company)parent).CompanyName.Value) + "</a>";
            }
            // Receives text from every getDisplayFieldBlock call in turn; only its value after the
            // Address call is kept, as AddressInfo.
            String ignore = "";

            //Phone block
            phoneList = abDet.getDisplayFieldBlock("Phones", udfDefList, ref ignore);

            // Emails block
            emailList = abDet.getDisplayFieldBlock("Emails", udfDefList, ref ignore);

            // Websites
            ArrayList websiteList = abDet.getDisplayFieldBlock("Website", udfDefList, ref ignore);
            // Only the first website row is shown.
            if (websiteList.Count > 0)
                webSite = (string)websiteList[0];

            // Others
            otherFieldList = new ArrayList();

            //FLD_ABOOK_DEPT
            ArrayList deptList = abDet.getDisplayField(c.Department);
            // The contact version passes the field objects themselves, while the company and
            // individual versions pass a resource label and the field value.
            if (deptList.Count > 0)
            {
                otherFieldList.Add(deptList);
            }

            //FLD_ABOOK_DIVISION
            ArrayList divList = abDet.getDisplayField(c.Division);
            if (divList.Count > 0)
            {
                otherFieldList.Add(divList);
            }

            // Address Block
            ArrayList addressList = abDet.getDisplayFieldBlock("Address", udfDefList, ref ignore);
            // Only the first address row is displayed; the map URL is built from the address text
            // captured in ignore.
            if (addressList.Count > 0)
            {
                this.strAddress = (string)addressList[0];
                this.AddressInfo = ignore;
                strMapUrl = UrlManagement.DrawMapUrl(AddressInfo);
            }

        }

        // For CompanyType
        private void DisplayCompany()
        {
            // Company header is only the bold, HTML-encoded full name; the blocks follow the same
            // pattern as DisplayContact.
            Company c = (Company) this.CurrentEntry;

            // Title
            this.Title = c.FullName.Value;

            // Fullname
            this.abName = "<b>"+Server.HtmlEncode(c.FullName.Value)+"</b>";

            //Phon Block
            String ignore = "";
            phoneList = abDet.getDisplayFieldBlock("Phones", udfDefList, ref ignore);

            // Email Block
            emailList = abDet.getDisplayFieldBlock("Emails", udfDefList, ref ignore);

            // Website
            ArrayList websiteList = abDet.getDisplayFieldBlock("Website", udfDefList, ref ignore);
            if (websiteList.Count > 0)
                webSite = (string)websiteList[0];

            // Others
            otherFieldList = new ArrayList();

            //FLD_ABOOK_DEPT
            ArrayList deptList = abDet.getDisplayField(
                m_StrMgr.GetString(-1, "GEN_TXT_DEPARTMENT", true),
                c.Department.Value);
            if (deptList.Count > 0)
            {
                otherFieldList.Add(deptList);
            }

            //FLD_ABOOK_DIVISION
            ArrayList divList = abDet.getDisplayField(
                this.m_StrMgr.GetString(-1, "Gen_TXT_DIVISION", true),
                c.Division.Value);
            if (divList.Count > 0)
            {
                otherFieldList.Add(divList);
            }

            // Address Block
            ArrayList addressList = abDet.getDisplayFieldBlock("Address", udfDefList, ref ignore);
            if (addressList.Count > 0)
            {
                this.strAddress = (string)addressList[0];
                this.AddressInfo = ignore;
                strMapUrl = UrlManagement.DrawMapUrl(AddressInfo);
            }

        }

        // For IndividualType
        private void DisplayIndividual()
        {
            // Individual header adds the position and company name below the name, each only when
            // non-null and non-empty.
            Individual i = (Individual) this.CurrentEntry;

            // Title
            this.Title = i.FullName.Value;

            // Fullname, Position, Company
            this.abName = "<b>"+Server.HtmlEncode(i.FullName.Value)+"</b>";

			if (i.Position != null && i.Position.Value!=null && i.Position.Value.Length>0)
				this.abName += "<br>"+Server.HtmlEncode(i.Position.Value);

            if (i.CompanyName != null && i.CompanyName.Value != null && i.CompanyName.Value.Length > 0)
				this.abName += "<br>"+Server.HtmlEncode(i.CompanyName.Value);

            // Emails Block
            String ignore = "";
            phoneList = abDet.getDisplayFieldBlock("Phones", udfDefList, ref ignore);
            emailList = abDet.getDisplayFieldBlock("Emails", udfDefList, ref ignore);

            // Website
            ArrayList websiteList = abDet.getDisplayFieldBlock("Website", udfDefList, ref ignore);
            if (websiteList.Count > 0)
                webSite = (string)websiteList[0];

            //for other
            otherFieldList = new ArrayList();

            //FLD_ABOOK_DEPT
            ArrayList deptList = abDet.getDisplayField(m_StrMgr.GetString(-1, "GEN_TXT_DEPARTMENT", true), i.Department.Value);
            if (deptList.Count > 0)
            {
                otherFieldList.Add(deptList);
            }

            //FLD_ABOOK_DIVISION
            ArrayList divList = abDet.getDisplayField(m_StrMgr.GetString(-1, "Gen_TXT_DIVISION", true), i.Division.Value);
            if (divList.Count > 0)
            {
                otherFieldList.Add(divList);
            }

            // Address Block
            ArrayList addressList = abDet.getDisplayFieldBlock("Address", udfDefList, ref ignore);
            if (addressList.Count> 0)
            {
                this.strAddress = (string)addressList[0];
                this.AddressInfo = ignore;
                strMapUrl = UrlManagement.DrawMapUrl(AddressInfo);
            }

        }



        /// <summary>
        /// Details URL for another entry, carrying the URL-encoded current key as fromLink; e.g. it
        /// is used for the parent link in DisplayContact.
        /// </summary>
        private string showDetailsLink(string aKey)
        {
            string appName = Redirection.MobileApplicationPath(HttpContext.Current.Request);
            return appName + UrlManagement.AbDetailsPageUrl(Server.UrlEncode(aKey)) + "&fromLink=" + Server.UrlEncode(CurrentKey.Value);
        }

        /// <summary>
        /// For a contact the count and search use its parent's key instead of aKey; the composed
        /// contact search string is stored in session and the contact count is returned.
        /// </summary>
        private int prepareContactsLink(string aKey)
        {
            string parentKey = aKey;
            if (MaxData.GetEntryTypeString(CurrentEntry) == "Contact")
            {
                parentKey = ((Contact)CurrentEntry).ParentKey.Value;
            }

            int count = eAccess.ReadContactCount(parentKey);
            string cSrchStr = eAccess.ComposeSearchStringForContactList(parentKey);
            Session.Add("__ab_cntctssrchstr", cSrchStr);

            return count;
        }

        /// <summary>
        /// An empty owner key gives the public label; user and group keys are resolved to display
        /// names, and any other object type throws.
        /// </summary>
        private string GetOwnerDisplayName()
        {
            string ownerKey = CurrentEntry.Owner.Value;

            if (ownerKey.Length == 0)
            {
                return m_StrMgr.GetString(-1, "GEN_TXT_PUBLIC", true);
            }

            switch (ObjectType.GetObjectType(ownerKey))
            {
                case (int)ValrariaSessionManager.ObjectType.User:
                    return MaxData.getUserDisplayNameByKey(this, userAccess, ownerKey);
                case (int)ValrariaSessionManager.ObjectType.Group:
                    return MaxData.getGroupDisplayNameByKey(groupAccess, ownerKey);
                default:
                    throw new Exception("GetOwnerDisplayName(): Unable to identify the object by Owner's key. ");
            }

        }

        /// <summary>
        /// Builds jQuery Mobile list items, each an external link that shows the loading message on
        /// click. Appointment, task, contact search and both favorite items are always added; the
        /// rest depend on the flags, and the case items are also hidden in team edition.
        /// </summary>
        private string getActionMenuList()
        {
            string list = "";
            if (isModifiable)
            {
                list += "<li id=\"ab_view_modify\"><a href='" + strActionModifyUrl + "' rel=\"external\" onclick=\"javascript:$.mobile.showPageLoadingMsg();\">" + interfaceStringActionModify + "</a></li>";
            }
            if (canAddNewContact)
            {
                list += "<li id='ab_view_AddContact'><a href='" + strActionAddContactUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();' >" + interfaceStringActionAddContact + "</a></li>";
            }
            list += "<li id='ab_view_AddAppt'><a href='" + strActionAddApptmentUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();'>" + interfaceStringActionAddApptment + "</a></li>";
            list += "<li id='ab_view_AddTask'><a href='" + strActionAddTaskUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();'>" + interfaceStringActionAddTask + "</a></li>";
            if (canAddNewNote)
            {
                list += "<li id='ab_view_WriteNote'><a href='" + strActionWriteNoteUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();'>" + interfaceStringActionWriteNote + "</a></li>";
            }
            if (canAddNewCS && !this.isTeamEdition)
            {
                list += "<li id='ab_view_CreateCase'><a href='" + strActionCreateCaseUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();'>" + interfaceStringActionCreateCase + "</a></li>";
            }
            if (canAddNewOpp)
            {
                list += "<li id='ab_view_CreateOpp'><a href='" + strActionCreateOppUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();' >" + interfaceStringActionCreateOpp + "</a></li>";
            }
            if (canReadOpp)
            {
                list += "<li id='ab_view_RetrieveOpp'><a href='" + strActionRetrieveOppUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();' >" + interfaceStringActionRetrieveOpp + "</a></li>";
            }
            if (canReadCS && !this.isTeamEdition)
            {
                list += "<li id='ab_view_RetrieveCase'><a href='" + strActionRetrieveCaseUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();'>" + interfaceStringActionRetrieveCase + "</a></li>";
            }
            list += "<li id='ab_view_RetrieveContacts'><a href='" + strActionRetrieveContactUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();'>" + interfaceStringActionRetrieveContact + "</a></li>";
            list += "<li id='ab_view_AddFavorite'><a href='" + strActionAddFavoriteUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();'>" + interfaceStringActionAddFavorite + "</a></li>";
            list += "<li id='ab_view_RemoveFavorite'><a href='" + strActionRemoveFromFavoriteUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();'>" + interfaceStringActionRemoveFromFavorite + "</a></li>";
            if (canDelete)
            {
                list += "<li id='ab_view_Delete'><a href='" + strActionDeleteUrl + "' rel='external' onclick='javascript:$.mobile.showPageLoadingMsg();'>" + interfaceStringActionDelete + "</a></li>";
            }
            // Every single quote is escaped with a backslash, e.g. id='ab_view_AddAppt' becomes
            // id=\'ab_view_AddAppt\'; the double quotes of the Modify item stay as they are.
            return list.Replace("'", "\\'");
        }

        #region WebMethod
        //get keyFields - keyFieldCtrolService.asmx.cs has this method too. modify both when update
        [WebMethod]
        public static ArrayList GetKeyFields(string selkeyValue, string showBlank)
        {
            // Only "1" turns blanks on; "true" or "" hide them.
            bool showblank = showBlank == "1";            
            
            ArrayList keyFieldList = new ArrayList();
            // As a static web method it has no page instance, so all state comes from the current
            // HttpContext session.
            System.Web.SessionState.HttpSessionState session = System.Web.HttpContext.Current.Session;

            // Returns null without touching the session when there is no AddressBookMaster.
            if (ValrariaSession.AbMaster == null)
            {
                return null;
            }
            // cache selected keyFieldkey, recall it when re-enter the AB details page
            session["__max_ab_keyfield_key"] = selkeyValue;            
            // Cached before the list is read, so the choice is kept even when ReadKeyFieldList
            // fails below.
            session["__max_ab_keyfield_show_blank"] = showBlank;

            AddressBookMaster abMaster = ValrariaSession.AbMaster;
            string login = (string)session["loginString"];
            // Set by DisplayTombstone; a session without it fails at the GetType call.
            AbEntry curentEntry = (AbEntry)session["__max_current_ab_entry"];
            string abType = curentEntry.GetType().Name;

            UdfAccess udfAccess = abMaster.CreateUdfAccess(login);
            DetailFieldAccess dfAccess = abMaster.CreateDetailFieldAccess(login);
            dfAccess.SetObjectCulture(MaxData.GetPortalCultureString());
            UdfDefinitionList sysUdfDefList = (UdfDefinitionList)session["__max_sys_udf_id"];
            UdfDefinitionList udfDefList = (UdfDefinitionList)session["__max_udf_id"];
            AbEntryAccess eAccess = abMaster.CreateAbEntryAccess(login);
            // Saves the chosen list as this entry's setting, which DisplayEntryDetails later reads
            // back through ReadKeyFieldSettings.
            eAccess.SaveKeyFieldSettings(curentEntry, selkeyValue);
            UserAccess userAccess = abMaster.CreateUserAccess(login);

            UdfDefinitionList keyUdfList = null;

            UdfAccess ka = udfAccess;
            ka.SetObjectCulture(MaxData.GetPortalCultureString());


            StrResourceMgr mgr = (StrResourceMgr)session["StringResourceManager"];
            string appName = Redirection.MobileApplicationPath(HttpContext.Current.Request);
            // Edit links here follow isABModifiable, the role right combined with the full-access
            // rules, not the page's isModifiable.
            bool isModifiable = isABModifiable(session, eAccess, curentEntry);
            User CurrentUser = session["__cu"] as User;
            // Duration names for the current address book and user, passed to every
            // getDisplayField call below.
            MxDurationNames DurationNames = MxDuration.GetDurationNames(session["CurrentAddressBookKey"].ToString(), CurrentUser.UserId.Value);

            // Re-applies the mandatory flags to the entry taken from session, as DisplayTombstone
            // does for the page.
            SetSystemFieldMandatoryProperty(curentEntry, sysUdfDefList, (int)SystemUdfTypes.DistributionField);
            SetSystemFieldMandatoryProperty(curentEntry, sysUdfDefList, (int)SystemUdfTypes.Category_CPN);
            SetSystemFieldMandatoryProperty(curentEntry, sysUdfDefList, (int)SystemUdfTypes.DNSBY_CPN);

            // If the chosen key-field list cannot be read, the result is returned empty, without
            // the two column lists.
            try
            {
                keyUdfList = ka.ReadKeyFieldList(selkeyValue);
            }
            catch
            {
                return keyFieldList;
            }

            // get group titles from xml
            string titleText = ka.ReadKeyFieldListGroupTitles(selkeyValue);
            List<KeyFieldGroupTitle> cols0 = new List<KeyFieldGroupTitle>();
            List<KeyFieldGroupTitle> cols1 = new List<KeyFieldGroupTitle>();
            // Expected shape: a KeyFieldSkin root whose Separator children carry Idx, Column and
            // Title attributes; Column "0" goes to the left list and any other value to the right.
            // A parse error or a missing attribute keeps the titles collected so far, and empty
            // text leaves both lists empty.
            try
            {
                if (titleText.Length > 0)
                {
                    XmlDocument inXml = new XmlDocument();
                    inXml.LoadXml(titleText);
                    foreach (XmlNode child in inXml.ChildNodes)
                    {
                        if (child.Name == "KeyFieldSkin")
                        {
                            foreach (XmlNode title in child.ChildNodes)
                            {
                                if (title.Name == "Separator")
                                {
                                    string titleIdx = title.Attributes["Idx"].Value;
                                    string titleColumn = title.Attributes["Column"].Value;
                                    string titleName = title.Attributes["Title"].Value;
                                    KeyFieldGroupTitle gt = new KeyFieldGroupTitle(Int32.Parse(titleIdx), titleName);
                                    if (titleColumn == "0")
                                    {
                                        cols0.Add(gt);
                                    }
                                    else
                                    {
                                        cols1.Add(gt);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            { }


            ArrayList displayList = new ArrayList();
            ArrayList displayItemList = new ArrayList();

            int groupTitleIndexLeft = 0;
            int groupTitleIndexRight = 0;

            // Rows go to displayItemList for the left column and to displayList for the right.
            // Each row keeps the helper's items and gets an edit URL, or "", appended.
            for (int i = 0; i < keyUdfList.Count; i++)
            {
                if (keyUdfList[i] != null)
                {
                    KeyFieldDefinition def = (KeyFieldDefinition)keyUdfList[i];

                    // skip Username fields
                    if (!def.IsUdfField && def.CodeId == (int)UdfLibCode.Usernames && def.TypeId != (int)KeyFieldTypes.GroupTitle)
                        continue;

                    int i_TypeId = def.TypeId;
                    bool bRightCol = def.RightColumn;

                    // group title, hard code.
                    if (i_TypeId == (int)KeyFieldTypes.GroupTitle)
                    {
                        string titleString = "";
                        // Group titles are consumed in order per column: the nth group title row
                        // on the left uses the left Separator whose Idx is n, counting from 0, and
                        // likewise on the right. The counter advances even when no title is found,
                        // and an empty title adds no row.
                        if ( !bRightCol)
                        {
                            titleString = GetGroupTitleText(cols0, groupTitleIndexLeft);
                            groupTitleIndexLeft++;
                        }
                        else
                        {
                            titleString = GetGroupTitleText(cols1, groupTitleIndexRight);
                            groupTitleIndexRight++;
                        }
                        if (titleString.Length > 0)
                        {
                            // A fixed suffix is appended to the title text, and blanks are passed
                            // as shown so an empty value still yields a row.
                            ArrayList tempTitle = MaxData.buildDisplayItem(session, titleString + "__max_mobile_group_title__#dT76", "", false, true);
                            tempTitle.Add(""); // add an empty column for the "Edit" link
                            if (bRightCol)
                            {
                                displayList.Add(tempTitle);
                            }
                            else
                            {
                                displayItemList.Add(tempTitle);
                            }
                        }

                    }


                    if (IsSpecialBasicField(def.TypeId))
                    {
                        // In team edition the lead-status, DNSBY and distribution system fields
                        // are skipped entirely.
                        if (Editions.IsTeamEdtion() && (def.TypeId == (int)SystemUdfTypes.LeadStatus_CP ||
                                                        def.TypeId == (int)SystemUdfTypes.DNSBY_CPN ||
                                                        def.TypeId == (int)SystemUdfTypes.DistributionField))
                        {
                            // just ignore the row, do nothing.
                        }
                        else
                        {
                            UdfDefinition udf = MaxData.getUDFById(udfDefList, sysUdfDefList, def);
                            ArrayList displayField = MaxData.getDisplayField(session, udf, showblank, DurationNames);
                            // Only rows with more than two items are kept.
                            if (displayField.Count > 2)
                            {
                                // Editing is allowed by default; the distribution field also needs
                                // AllowModifyDistributionField and SyncID needs
                                // AllowModifySystemTables. The result is combined with
                                // isModifiable to decide whether a link is added.
                                bool hasPermissionForDistributionField = true;
                                if (def.TypeId == (int)SystemUdfTypes.DistributionField)
                                {
                                    hasPermissionForDistributionField = CurrentUser.Rights.AllowModifyDistributionField.Value;
                                }
                                if (def.TypeId == (int)SystemUdfTypes.SyncID)
                                {
                                    hasPermissionForDistributionField = CurrentUser.Rights.AllowModifySystemTables.Value; //if he can modify MaxEx DF he should be able to modify SyncID
                                }
                                if (isModifiable && hasPermissionForDistributionField != false) // if the user has no permission to modify a field, there should be no link and no pencil.
                                {
                                    string titleUrl = appName + UrlManagement.EditUdfUrl(HttpContext.Current.Server.UrlEncode(def.Key), HttpContext.Current.Server.UrlEncode(curentEntry.Key), "ABOOK");
                                    displayField.Add(titleUrl);
                                }
                                else
                                {
                                    displayField.Add("");
                                }
                                if (bRightCol)
                                {
                                    displayList.Add(displayField);
                                }
                                else
                                {
                                    displayItemList.Add(displayField);
                                }
                            }
                        }
                    }
                    else if (def.IsUdfField)
                    {
                        // A UDF is shown only when its client type covers this entry's type; see
                        // IsUdfValidForCurrentEntry.
                        if (IsUdfValidForCurrentEntry(abType, def))
                        {
                            UdfDefinition udf = MaxData.getUDFById(udfDefList, sysUdfDefList, def);

                            ArrayList displayField = MaxData.getDisplayField(session, udf, showblank, DurationNames);
                            if (displayField.Count > 2)
                            {
                                // Formula and bit-field UDFs never get an edit link. Otherwise the
                                // link needs isModifiable and either UdfModify, or UdfInsert when
                                // the value at index 1 is blank after trimming; e.g. a value of "
                                // " lets an insert-only user fill it in.
                                bool isEditAllowed = !udf.FormulaStyle && udf.DataType != DataType.BitField;
                                if (isEditAllowed && isModifiable && (CurrentUser.Rights.UdfModify.Value || (CurrentUser.Rights.UdfInsert.Value && ((string)displayField[1]).Trim().Length == 0)))
                                {
                                    // The edit URL uses the key of the MyUdf found by this
                                    // definition's type id in udfDefList.
                                    MyUdf uudfTypeId = UdfManager.GetMyUdfByID(udfDefList, def.TypeId);
                                    string titleUrl = appName + UrlManagement.EditUdfUrl(HttpContext.Current.Server.UrlEncode(uudfTypeId.Key), HttpContext.Current.Server.UrlEncode(curentEntry.Key), "ABOOK");
                                    displayField.Add(titleUrl);

                                    if (udf.UrlStyle)
                                    {
                                        // The marker follows the edit URL and is added only when a
                                        // link was added.
                                        displayField.Add("URL_TYPE_UDF");
                                    }
                                }
                                else
                                {
                                    displayField.Add("");
                                }
                                if (bRightCol)
                                {
                                    displayList.Add(displayField);
                                }
                                else
                                {
                                    displayItemList.Add(displayField);
                                }
                            }
                        }
                    }
                    else
                    {
                        switch ((KeyFieldTypes)i_TypeId)
                        {
                            case KeyFieldTypes.Identification:

                                // Built by hand in the same shape as the helper rows: label with
                                // ": ", value, "true", then an empty edit link.
                                string identification = MaxData.GetIDentification(curentEntry);
                                ArrayList idArray = new ArrayList();
                                mgr.GetString(-1, "GEN_FIELD_IDENTIFICATION", true);
                                idArray.Add(mgr.GetString(-1, "GEN_FIELD_IDENTIFICATION", true) + ": ");
                                idArray.Add(identification);
                                idArray.Add(true.ToString().ToLower());
                                idArray.Add("");
                                if (bRightCol)
                                {
                                    displayList.Add(idArray);
                                }
                                else
                                {
                                    displayItemList.Add(idArray);
                                }
                                break;
                            case KeyFieldTypes.ReportsTo:

                                // Only contacts show ReportsTo; the value shown is the name of the
                                // entry its key points to.
                                if (abType.IndexOf("Contact") > -1)
                                {
                                    string rTitle = ((Contact)curentEntry).ReportsTo.FieldName;
                                    string rValue = MaxData.getEntryName(MaxData.getEntryByKey(eAccess, ((Contact)curentEntry).ReportsTo.Value));
                                    ArrayList reportsToList = MaxData.buildDisplayItem(session, rTitle, rValue, ((Contact)curentEntry).ReportsTo.Mandatory, showblank);
                                    if (reportsToList != null && reportsToList.Count > 1)
                                    {

                                        reportsToList.Add("");
                                        if (bRightCol)
                                        {
                                            displayList.Add(reportsToList);
                                        }
                                        else
                                        {
                                            displayItemList.Add(reportsToList);
                                        }
                                    }
                                }
                                break;
                            case KeyFieldTypes.Territory:
                                // Needs territory management; only companies and individuals carry
                                // a territory, so other entry types produce no row.
                                if (!Editions.IsTerritoryManagementAvailable())
                                {
                                    break;
                                }
                                // Must get territory info from subclass
                                // Note: these don't show up in the UDF list for "company" and "individuals"
                                MxString terrItem = null;
                                if (MaxData.IsCompany(curentEntry))
                                {
                                    terrItem = ((Company)curentEntry).Territory;
                                }
                                else if (MaxData.IsIndividual(curentEntry))
                                {
                                    terrItem = ((Individual)curentEntry).Territory;
                                }

                                if (terrItem != null)
                                {
                                    TerritoryAccess terrAccess = abMaster.CreateTerritoryAccess(login);
                                    string terrName = MaxData.GetTerritoryDisplayNameByKey(terrAccess, terrItem.Value);
                                    ArrayList terrList = MaxData.buildDisplayItem(session, terrItem.FieldLabel, terrName, terrItem.Mandatory, showblank);
                                    if (terrList.Count > 2)
                                    {

                                        terrList.Add("");
                                        if (bRightCol)
                                        {
                                            displayList.Add(terrList);
                                        }
                                        else
                                        {
                                            displayItemList.Add(terrList);
                                        }
                                    }
                                }
                                break;
                            case KeyFieldTypes.TerritoryStatus:
                                if (!Editions.IsTerritoryManagementAvailable())
                                {
                                    break;
                                }
                                // Must get territory info from subclass
                                // Note: these don't show up in the UDF list for "company" and "individuals"
                                MxInteger terrStatusItem = null;
                                if (MaxData.IsCompany(curentEntry))
                                {
                                    terrStatusItem = ((Company)curentEntry).TerritoryStatus;
                                }
                                else if (MaxData.IsIndividual(curentEntry))
                                {
                                    terrStatusItem = ((Individual)curentEntry).TerritoryStatus;
                                }

                                if (terrStatusItem != null)
                                {
                                    abMaster.CreateTerritoryAccess(login);
                                    string terrStatusValue = "";
                                    // A status of 0 shows as blank; other values are turned into
                                    // text by GetTerritoryStatusString.
                                    if (terrStatusItem.Value != 0)
                                    {
                                        terrStatusValue = Territory.GetTerritoryStatusString(terrStatusItem.ToString());
                                    }
                                    ArrayList terrStatusList = MaxData.buildDisplayItem(session, terrStatusItem.FieldLabel, terrStatusValue, terrStatusItem.Mandatory, showblank);
                                    if (terrStatusList.Count > 2)
                                    {

                                        terrStatusList.Add("");
                                        if (bRightCol)
                                        {
                                            displayList.Add(terrStatusList);
                                        }
                                        else
                                        {
                                            displayItemList.Add(terrStatusList);
                                        }
                                    }
                                }
                                break;


                            case KeyFieldTypes.AccountManager:
                                // Contacts never show the account manager row.
                                if (abType.IndexOf("Contact") > -1)
                                    break;

                                string amlabel = curentEntry.AccountManager.FieldLabel;
                                string amvalue = MaxData.getAccountManagersName(null, userAccess, eAccess, curentEntry);

                                ArrayList lsDisplay = MaxData.buildDisplayItem(session, amlabel, amvalue, curentEntry.AccountManager.Mandatory, showblank);
                                if (lsDisplay != null && lsDisplay.Count > 1)
                                {

                                    if (isModifiable)
                                    {
                                        // Basic fields are edited through keyFieldEditUrl with the
                                        // field type id and the selected key-field list, not
                                        // through the UDF editor.
                                        string titleUrl = appName + UrlManagement.keyFieldEditUrl(HttpContext.Current.Server.UrlEncode(curentEntry.Key), i_TypeId.ToString(), selkeyValue);
                                        lsDisplay.Add(titleUrl);
                                    }
                                    else
                                    {
                                        lsDisplay.Add("");
                                    }

                                    if (bRightCol)
                                    {
                                        displayList.Add(lsDisplay);
                                    }
                                    else
                                    {
                                        displayItemList.Add(lsDisplay);
                                    }
                                }
                                break;

                            case KeyFieldTypes.FullReadAccess:
                                EntityRightsAccess eaccess = abMaster.CreateEntityRightsAccess(login);
                                EntityRights entityRights = eaccess.Read(curentEntry.Key);
                                // Member names come from the full-access list; an empty result
                                // shows the public label. Both lists go into the edit URL so the
                                // editor receives the current state.
                                string fa = entityRights.GetFullAccessMemberListStr();
                                string ra = entityRights.GetReadAccessMemberListStr();
                                string members = Valraria.Portal.Shared.EntityRightsHelper.GetMemberNameListStr(fa);
                                if (members.Length == 0)
                                {
                                    members = mgr.GetString(-1, "GEN_TXT_PUBLIC", true);
                                }

                                ArrayList faDisplay = MaxData.buildDisplayItem(session, mgr.GetString(-1, "FLD_ABOOK_FULL_ACCESS2", true), members, true, showblank);

                                if (faDisplay != null && faDisplay.Count > 1)
                                {
                                    if (isModifiable)
                                    {
                                        string titleUrl = appName + MakeUrlForFullReadAccess("f",fa,ra,curentEntry.Key,"ab");
                                        faDisplay.Add(titleUrl);
                                    }
                                    else
                                    {
                                        faDisplay.Add("");
                                    }

                                    if (bRightCol)
                                    {
                                        displayList.Add(faDisplay);
                                    }
                                    else
                                    {
                                        displayItemList.Add(faDisplay);
                                    }
                                }
                                break;

                            case KeyFieldTypes.ReadAccess:
                                eaccess = abMaster.CreateEntityRightsAccess(login);
                                entityRights = eaccess.Read(curentEntry.Key);
                                fa = entityRights.GetFullAccessMemberListStr();
                                ra = entityRights.GetReadAccessMemberListStr();

                                // When the entity rights hold no read-access members, the entry's
                                // own ReadAccess value is used.
                                if (ra.Length == 0)
                                {
                                    ra = curentEntry.ReadAccess.Value;
                                }

                                members = Valraria.Portal.Shared.EntityRightsHelper.GetMemberNameListStr(ra);

                                mgr = (StrResourceMgr)session["StringResourceManager"];
                                if (members.Length == 0)
                                {
                                    members = mgr.GetString(-1, "GEN_TXT_PUBLIC", true);
                                }

                                ArrayList raDisplay = MaxData.buildDisplayItem(session, mgr.GetString(-1, "FLD_ABOOK_READ_ACCESS2", true), members, true, showblank);
                                
                                // A row is kept when the helper returns any items; the full-access
                                // case requires more than one.
                                if (raDisplay != null && raDisplay.Count > 0)
                                {

                                    if (isModifiable)
                                    {
                                        string titleUrl = appName + MakeUrlForFullReadAccess("r", fa, ra, curentEntry.Key, "ab");
                                        raDisplay.Add(titleUrl);
                                    }
                                    else
                                    {
                                        raDisplay.Add("");
                                    }

                                    if (bRightCol)
                                    {
                                        displayList.Add(raDisplay);
                                    }
                                    else
                                    {
                                        displayItemList.Add(raDisplay);
                                    }
                                }
                                break;

                            case KeyFieldTypes.PartnerKey:
                                // Team edition shows no partner row; otherwise only the first
                                // partner's name is shown, blank when there are none.
                                if (Editions.IsTeamEdtion())
                                    break;

                                Hashtable partnerTypes = new Hashtable();
                                AbEntryList partners = eAccess.ReadPartnerList(curentEntry, ref partnerTypes);
                                mgr = (StrResourceMgr)session["StringResourceManager"];


                                String partnerName = "";
                                if (partners.Count > 0)
                                {
                                    partnerName = MaxData.getEntryName(partners[0]);
                                }
                                ArrayList piDisplay = MaxData.buildDisplayItem(session, mgr.GetString(-1, "GEN_TXT_PARTNER", true), partnerName, curentEntry.IsPartnerFieldMandatory, showblank);

                                if ( piDisplay != null && piDisplay.Count > 1)
                                {

                                    piDisplay.Add("");

                                    if (bRightCol)
                                    {
                                        displayList.Add(piDisplay);
                                    }
                                    else
                                    {
                                        displayItemList.Add(piDisplay);
                                    }
                                }
                                break;
                            case KeyFieldTypes.LeadStatus:
                                // Team edition shows no lead row; otherwise the text is Yes when
                                // LeadStatus equals 1 and No for anything else, e.g. 0 shows No.
                                if (Editions.IsTeamEdtion())
                                    break;
                               
                                mgr = (StrResourceMgr)session["StringResourceManager"];

                                ArrayList leadStatusValue = MaxData.buildDisplayItem(
                                    session,
                                    mgr.GetString(-1, "FLD_ABOOK_SALES_LEAD", true),
                                        curentEntry.LeadStatus.Value == 1
                                        ? mgr.GetString(-1, "GEN_TXT_YES", true)
                                        : mgr.GetString(-1, "GEN_TXT_NO", true),
                                    curentEntry.LeadStatus.Mandatory,
                                    showblank);
                                
                                if (leadStatusValue.Count > 2)
                                {

                                    if (isModifiable)
                                    {
                                        string titleUrl = appName + UrlManagement.keyFieldEditUrl(HttpContext.Current.Server.UrlEncode(curentEntry.Key), i_TypeId.ToString(), selkeyValue);
                                        leadStatusValue.Add(titleUrl);
                                    }
                                    else
                                    {
                                        leadStatusValue.Add("");
                                    }

                                    if (bRightCol)
                                    {
                                        displayList.Add(leadStatusValue);
                                    }
                                    else
                                    {
                                        displayItemList.Add(leadStatusValue);
                                    }
                                }
                                break;
                            default:
                                break;
                        }   //end switch
                    }
                }
            }   //end for
            
            // Left rows first, right rows second; callers index the result by that position.
            keyFieldList.Add(displayItemList);
            keyFieldList.Add(displayList);
            return keyFieldList;
        }

        /// <summary>
        /// True only when the UDF has a definition marked mandatory, its type id is not already in
        /// keyUdfList, and its display value is empty; any failed condition gives false.
        /// </summary>
        private static bool AddMandatoryFieldIfMissing(HttpSessionState session, UdfDefinitionList keyUdfList,
            MyUdf mUdf)
        {
            // Note: null may occur if this is the "team" edition.
            if ((mUdf.definition != null) && mUdf.definition.Mandatory &&
                !MaxData.isContains(keyUdfList, mUdf.definition.TypeId) &&
                String.IsNullOrEmpty(mUdf.DisplayValue))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Team edition rejects the review flag first. The three lists are the values from 1 to 7
        /// with the 1, 2 or 4 bit set, matched by substring search on the type name and list text.
        /// E.g. ClientType 3 matches Company and Individual but not Contact; 4 matches only
        /// Contact.
        /// </summary>
        private static bool IsUdfValidForCurrentEntry(string abType, UdfDefinition def)
        {
            if (Editions.IsTeamEdtion() && def.TypeId == (int)SystemUdfTypes.ReviewFlag)
                return false;

            string cIndiType = "1,3,5,7";
            string individualTypes = "2,3,6,7";
            string contactTypes = "4,5,6,7";
            int type = def.ClientType;
            // a udf client type has composite value: udf has multiple client type, 
            // for ex: company Checkbox UDF.                
            if (abType.IndexOf("Company") > -1 && cIndiType.IndexOf(type.ToString()) > -1)
                return true;
            if (abType.IndexOf("Individual") > -1 && individualTypes.IndexOf(type.ToString()) > -1)
                return true;
            if (abType.IndexOf("Contact") > -1 && contactTypes.IndexOf(type.ToString()) > -1)
                return true;
            return false;
        }

        /// <summary>
        /// True for the five system types that GetKeyFields renders through the system definitions
        /// instead of the UDF or basic-field branches.
        /// </summary>
        private static bool IsSpecialBasicField(int typeId)
        {
            return
             typeId == (int)SystemUdfTypes.Category_CPN ||
             typeId == (int)SystemUdfTypes.DNSBY_CPN ||
             typeId == (int)SystemUdfTypes.LeadStatus_CP ||
             typeId == (int)SystemUdfTypes.DistributionField ||
             typeId == (int)SystemUdfTypes.SyncID;
        }

        /// <summary>
        /// Path from the site root, which callers prefix with the application path. fa, ra and the
        /// key are URL-encoded while mode and type are inserted as given; e.g. mode "r", key "K 1"
        /// and type "ab" end in "&amp;key=K+1&amp;type=ab".
        /// </summary>
        private static string MakeUrlForFullReadAccess(string mode, string fa, string ra, string returnKey, string type)
        {
            return string.Format("/Content/ABook/TModifyFullReadAccess.aspx?mo={0}&fa={1}&ra={2}&key={3}&type={4}",
                mode, HttpContext.Current.Server.UrlEncode(fa), HttpContext.Current.Server.UrlEncode(ra), HttpContext.Current.Server.UrlEncode(returnKey), type);

        }

        /// <summary>
        /// Requires the role modify right, then either full access to the entry or the right to
        /// modify other users' private entries; e.g. role right, no full access and that right
        /// gives true, while no role right gives false regardless. The session must hold the user
        /// under "__cu".
        /// </summary>
        private static bool isABModifiable(HttpSessionState session, AbEntryAccess abAccess, AbEntry curentEntry)
        {
            User CurrentUser = session["__cu"] as User;
            //first check abmodify from user role
            if (!CurrentUser.Rights.AbEntryModify.Value) {
                return false;
            }
            //cofirm currentuser has fullAccess of it.
            //and confirm current user can modify other Public ones
            if (!abAccess.IsFullAccessGranted(curentEntry.Key) && !(CurrentUser.Rights.AllowModifyOtherUsersPrivateEntries.Value))
            {
                return false;
            }            
            else
            {
                return true;
            }         

        }

        /// <summary>
        /// Static form of the instance method above, used from GetKeyFields, which has no page
        /// instance.
        /// </summary>
        private static void SetSystemFieldMandatoryProperty(AbEntry currentEntry, UdfDefinitionList sysUdfDefList, int id)
        {
            UdfDefinition def = UdfManager.GetMyUdfByID(sysUdfDefList, id).definition;
            if (def != null)
            {
                currentEntry.SetBasicFieldMandatoryProperty(def);
            }
        }

        // Find group title text, return empty text, if it cannot found the indexed title
        private static string GetGroupTitleText(List<KeyFieldGroupTitle> TitleTexts, int index)
        {
            // Returns the text of the first title whose Index equals index, or "" when none does,
            // which makes the caller add no title row.
            foreach (KeyFieldGroupTitle title in TitleTexts)
            {
                if (title.Index == index)
                {
                    return title.Text;
                }
            }

            return "";
        }
        #endregion

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent runs before base.OnInit so anything it wires up is in place when the
        /// Init handlers run.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
		
        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion
    }
}
