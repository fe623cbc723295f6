/*
 * Builds the customer service case search page and answers the two page methods its script calls.
 * Page_Load checks access and read rights, loads localized labels, and stores an optional "key"
 * query value in session. On first load it also fills the status and assign-to choices, plus the
 * user's favorite lists and saved search catalogs, each filtered by owner and read access.
 * DoCSCasesSearch turns the chosen status, search-by field and text into a search string through
 * ConstructSearchString, which also adds the session key filter, and stores the result in session.
 * GetSearchForItems returns display-to-value choices for the selected search-by field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.Services;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using RenvaZa;
using Valraria.Data;
using Valraria.Web;
using Valraria.Wireless.Comparers;
using RenvaZa.Comparers;
using Valraria.Wireless;

namespace Valraria.Wireless.Content.CSCases
{
    /// <summary>
    ///		Customer service case search page.
    /// </summary>
    public class TDefault : Valraria.Wireless.MaxWirelessPage
    {
        #region "Protected variables to bind to labels"

        /// <summary>
        /// Localized label texts filled by SetInterfaceStrings; each starts empty, so markup bound
        /// before that call shows empty text.
        /// </summary>
        protected string interfaceStringCSCase = "";
        protected string interfaceStringSearchCSCases = "";
        protected string interfaceStringSearchColumn = "";
        protected string interfaceStringAssignedTo = "";
        protected string interfaceStringSearchCaseNum = "";
        protected string interfaceStringSearch = "";
        protected string interfaceStringFavoriteList = "";
        protected string interfaceStringCategoryList = "";
        protected string interfaceStringMyFavoriteList = "";
        protected string interfaceStringAllFavoriteList = "";
        protected string interfaceStringMyCategoryList = "";
        protected string interfaceStringAllCategoryList = ""; 
        protected string interfaceStringSearchBasicFields = "";
        protected string interfaceStringAllCases = "";
        protected string interfaceStringAnyUsers = "";
        protected string interfaceStringMyCase = "";
        protected string interfaceStringMyCurrentCase = "";
        protected string interfaceStringSearchBy = "";
        protected string interfaceStringCompany = "";
        protected string interfaceStringCaseType = "";
        protected string interfaceStringPriority = "";
        protected string interfaceStringSearchFor = "";

        /// <summary>
        /// Message texts, also set in SetInterfaceStrings; strErrorEmptySearchText is stored with
        /// its single quotes backslash-escaped.
        /// </summary>
        protected string msgStringNoFavList = "";
        protected string msgStringNoCatelogList = "";
        protected string strErrorEmptySearchText = "";

        /// <summary>
        /// "id name" texts of favorite lists created by the current user; stays null when the
        /// favorite list read returns null.
        /// </summary>
        protected ArrayList mFListList;
        /// <summary>
        /// Count, as text, of every favorite list the user may see after the access filter, not
        /// only the ones in mFListList.
        /// </summary>
        protected string strSizeAllFavList = "";
        /// <summary>
        /// Set to the current user's key when any assign-to entry contains that key; otherwise left
        /// empty.
        /// </summary>
        protected string selectedAssignTo = "";
        /// <summary>
        /// The current user's key followed by the keys of each group the user belongs to. It is
        /// built in PopulateFavoriteList and read again by PopulateCatgoriesList, so that call must
        /// come first.
        /// </summary>
        private ArrayList arrList;

        /// <summary>
        /// "value display" texts of all status options, built by BindList.
        /// </summary>
        protected ArrayList statusList;
        /// <summary>
        /// "value display" texts of assign-to search options whose value and display text are both
        /// non-empty.
        /// </summary>
        protected ArrayList assignToList;

        /// <summary>
        /// Count, as text, of catalogs left after the access filter, including a "*LAST SEARCH"
        /// entry that CatListList leaves out.
        /// </summary>
        protected string strSizeAllCatList = "";
        /// <summary>
        /// One four-element ArrayList for each listed catalog: identifier, display name, "True" or
        /// "False" for whether values must be prompted, and the redirect value or "".
        /// </summary>
        protected ArrayList CatListList;

        /// <summary>
        /// Notice chosen from the redirectFromCS query value; stays empty when that value is absent
        /// or unknown, or when building the text throws.
        /// </summary>
        protected string warningMsg = "";
        protected string strRedirectFromCS = "";

        protected string interfaceStringCancel = "";
        protected string searchType = ""; //type of search - number, fav, saved, basic

        // Hyperlinks variable
        protected string csDefaultUrl = "";
        /// <summary>
        /// Like csDefaultUrl, this holds its own surrounding double quotes so the markup can write
        /// it directly as a script string literal.
        /// </summary>
        protected string csSearchByUrl = "";
        /// <summary>
        /// Current user's key for the markup; set on every load that passes the rights check.
        /// </summary>
        protected string currentUserKey = "";
        #endregion

        protected HtmlInputHidden textSelectSeachStatus;
        protected HtmlInputHidden textSelectSeachBy;
        protected HtmlInputHidden textSelectSeachFor;

        private Encodable CurrentKey;
        private AddressBookMaster abMaster;
        private User CurrentUser;
        private UserAccess userAccess;
        private OptionAccess optAccess;
        private FavoriteListAccess favoriteListAccess;
        private SearchCatalogAccess oCatalogAccess;
        /// <summary>
        /// Taken from session in SetInterfaceStrings; later message lookups in Page_Load and the
        /// helpers rely on it being set by then.
        /// </summary>
        private StrResourceMgr m_StrMgr = null;

        #region custom methods

        /// <summary>
        /// Loads the string resource manager from session and fills each label field from it. The
        /// closing DataBind runs after the strings are set, so binding expressions in the markup
        /// get localized text.
        /// </summary>
        private void SetInterfaceStrings()
        {
            m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];
            // Joins two resources with " - ", giving "<cases text> - <search text>".
            interfaceStringCSCase = m_StrMgr.GetString(-1, "GEN_PORTAL_CSCASES", true) + " - " + m_StrMgr.GetString(-1, "GEN_TXT_SEARCH", true);
            interfaceStringSearchCSCases = m_StrMgr.GetString(-1, "GEN_CSCASES_SEARCH_CSCASES", true);
            interfaceStringSearchColumn = m_StrMgr.GetString(-1, "GEN_CSCASES_STATUS", true);
            interfaceStringAssignedTo = m_StrMgr.GetString(-1, "GEN_CSCASES_ASSIGNED_TO", true);
            interfaceStringSearch = m_StrMgr.GetString(-1, "GEN_TXT_SEARCH", true);
            interfaceStringFavoriteList = m_StrMgr.GetString(-1, "MNU_TXT_RETRIEVE_FAVORITE_LIST", true);
            interfaceStringCategoryList = m_StrMgr.GetString(-1, "MNU_TXT_RETRIEVE_CATALOG_LIST", true);
            interfaceStringAllCases = m_StrMgr.GetString(-1, "GEN_CSCASES_ALL", true);
            interfaceStringAnyUsers = m_StrMgr.GetString(-1, "GEN_ANY_USERS", true);

            // Search by fields
            interfaceStringSearchBy = m_StrMgr.GetString(-1, "GEN_ABOOK_SEARCH_BY", true);
            interfaceStringCompany = m_StrMgr.GetString(-1, "GEN_OPP_COMPANY", true);
            interfaceStringCaseType = m_StrMgr.GetString(-1, "GEN_CSCASES_FIELD_CASE_TYPE", true);
            interfaceStringPriority = m_StrMgr.GetString(-1, "GEN_CSCASES_FIELD_PRIORITY", true);
            interfaceStringSearchFor = m_StrMgr.GetString(-1, "GEN_ABOOK_SEARCH_FOR", true);
            interfaceStringMyFavoriteList = m_StrMgr.GetString(-1, "GEN_TXT_MY_FAVORITE_LIST", true);
            interfaceStringAllFavoriteList = m_StrMgr.GetString(-1, "GEN_TXT_ALL_FAVORITE_LIST", true);
            interfaceStringMyCategoryList = m_StrMgr.GetString(-1, "GEN_TXT_MY_CATALOG_LIST", true); 
            interfaceStringAllCategoryList = m_StrMgr.GetString(-1, "GEN_TXT_ALL_CATALOG_LIST", true);

            interfaceStringSearchBasicFields = m_StrMgr.GetString(-1, "GEN_SEARCH_BASIC_FIELDS", true);
            interfaceStringSearchCaseNum = m_StrMgr.GetString(-1, "GEN_CSCASES_SEARCH_CASE_NUMBER", true);
            interfaceStringMyCase = m_StrMgr.GetString(-1, "GEN_CSCASES_MY_CASE", true);
            interfaceStringMyCurrentCase = m_StrMgr.GetString(-1, "GEN_CSCASES_MY_CURRENT_CASE", true);
            

            msgStringNoFavList = m_StrMgr.GetString(-1, "MSG_NO_CS_FAVORITE_LIST", true);
            msgStringNoCatelogList = m_StrMgr.GetString(-1, "MSG_NO_CS_CATALOG_LIST", true);            
            // Each ' becomes \' so the message can sit inside a single-quoted script string.
            strErrorEmptySearchText = m_StrMgr.GetString(-1, "MSG_ERROR_SEARCH_EMPTY_FIELD", true).Replace("'", "\\'");
            interfaceStringCancel = m_StrMgr.GetString(-1, "GEN_TXT_CANCEL", true);
            this.DataBind();
        }
        #endregion

        /// <summary>
        /// Runs on every request. It checks access, creates the access objects, sets labels and
        /// back links, and stops with a no-rights report when the user lacks customer service read
        /// rights. It then reads the query options; the lists are filled only on the first,
        /// non-postback load.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            SessionManagement.CheckAccess(this);

            // instantiate the access objects
            abMaster = ValrariaSession.AbMaster;
            string strLoginString = SessionManagement.LoginString(this);

            CurrentUser = SessionManagement.CurrentUser(this);
            // instantiate the access objects
            userAccess = abMaster.CreateUserAccess(strLoginString);
            optAccess = abMaster.CreateOptionAccess(strLoginString);
            favoriteListAccess = abMaster.CreateFavoriteListAccess(strLoginString);
            oCatalogAccess = AbMaster.CreateSearchCatalogAccess(strLoginString);

            SetInterfaceStrings();

            //set back url, only last page before search result
            BackLinkManagement.setBackLinkUrl(this, "blCSCaseDefaultPage");
            // Clear previous page from Back Link
            BackLinkManagement.Clear(this, "blCSCaseSearchResultsPage");
            //clear favorite list back url
            BackLinkManagement.Clear(this, "blAllFavPage");
            //clear catalog back url
            BackLinkManagement.Clear(this, "blAllCatPage");
            //If no rights, report and do not continue page:
            if (!SessionManagement.CurrentUser(this).Rights.CustomerServiceRead.Value)
            {
                // Returns right after the report, so no key, list or URL field below is set for
                // such a user.
                UrlManagement.NoRights(this, m_StrMgr.GetString(-1, "GEN_CSCASES_VIEW", true));
                return;
            }

            //read query parameter to encode if exists:
            CurrentKey = null;
            //remove key session 
            Session.Remove("__max_CaseDefaultCurrentKey__");
            // The session key was removed just above on every load, so ConstructSearchString
            // filters by key only when the latest load of this page carried a "key" query value.
            if (Request.QueryString["key"] != null)
            {
                CurrentKey = new Encodable(this, "key");
                //add session for Key since it get refreshed after search
                Session.Add("__max_CaseDefaultCurrentKey__", CurrentKey);
            }
            if (Request.QueryString["searchType"] != null)
            {
                string session = Request.QueryString["searchType"];
                // Only these four values are accepted; any other searchType leaves the field
                // empty.
                if ((session == "number") || (session == "fav") || (session == "saved") || (session == "basic"))
                {
                    searchType = session;
                }
            }

            // Lists are built only on first load. PopulateFavoriteList must run before
            // PopulateCatgoriesList, because the latter reads arrList, which the former fills.
            if (!IsPostBack)
            {
                PreparePage();
                PopulateFavoriteList();
                PopulateCatgoriesList();
            }

            currentUserKey = CurrentUser.Key;
            // Wraps the URL in double quotes, for example "\"" + app path + case URL +
            // "/DoCSCasesSearch\"", so the page can write it as a ready script literal.
            csDefaultUrl = "\"" + strAppPath + UrlManagement.CSCaseDefaultUrl() + "/DoCSCasesSearch\"";
            csSearchByUrl = "\"" + strAppPath + UrlManagement.CSCaseDefaultUrl() + "/GetSearchForItems\"";
            // The default back target is the search results page; a redirectFromCS value below
            // replaces it with the portal navigation page.
            stringBackUrl = strAppPath + UrlManagement.CSCaseSearchResultUrl(null, isTablet);

            // Marks the favorites context in session as customer service.
            SessionManagement.SetSessionItem(this, "__flag_favorite_master__", "CS");

            // The validated value picks the warning: "0" asks the user to search, "1" reports the
            // result limit and "2" reports an empty result. Any other non-null value only changes
            // the back URL.
            strRedirectFromCS = SessionManagement.ValidateRedirect(Request.QueryString["redirectFromCS"]);
            if (strRedirectFromCS != null)
            {
                stringBackUrl = strAppPath + "/TPortNav.aspx";
                if (strRedirectFromCS == "0")
                {
                    warningMsg = m_StrMgr.GetString(-1, "MSG_PERFORM_SEARCH_RETRIEVE_ENTRIES", true);
                }
                else if (strRedirectFromCS == "1")
                {
                    try
                    {
                        ConfigSettingAccess csAccess = AbMaster.CreateConfigSettingAccess(strLoginString); 
                        int maxReturnRecords = MaxData.MaxNumEntriesReturns(csAccess);
                        // A configured limit of 0 is shown as 1000000 in the message.
                        if (maxReturnRecords == 0)
                        {
                            maxReturnRecords = 1000000;
                        }
                        // The limit fills the placeholder of the overlimit text, then the admin
                        // sentence is appended after a space. Any exception here leaves warningMsg
                        // empty.
                        warningMsg = string.Format(m_StrMgr.GetString(-1, "MSG_SEARCH_RESULT_OVERLIMIT", true), maxReturnRecords) + " " + m_StrMgr.GetString(-1, "MSG_SEARCH_RESULT_OVERLIMIT_ADMIN", true);
                    }
                    catch (Exception)
                    {
                    }

                }
                else if (strRedirectFromCS == "2")
                {
                    // case search with zero returns
                    try
                    {
                        // A failure to read this message is ignored and leaves warningMsg empty.
                        warningMsg = m_StrMgr.GetString(-1, "MSG_STR_CSCASES_FOUND_NOTHING", true);                            
                    }
                    catch (Exception)
                    {
                    }

                }

            }	
        }

        #region "custom methods"

        //utility method to bind strings to the page        
        private void PreparePage()
        {
            //create an empty entry (for field labels):
            CSCase EmptyCase = new CSCase();
            // Labels an empty case for the session's current address book and user, so its Status
            // and AssignedTo fields can drive the option reads below.
            EmptyCase.SetFieldLabels(Session["CurrentAddressBookKey"].ToString(), SessionManagement.CurrentUser(this).UserId.Value);

            //BINDING DROP DOWNS
            statusList = new ArrayList();
            // Status choices come from the full option list without filtering. Assign-to choices
            // come from the search list and skip entries with an empty value or display text.
            BindList(statusList, EmptyCase.Status);

            assignToList = new ArrayList();
            OptionList gOptionList = optAccess.ReadSearchList(EmptyCase.AssignedTo);
            gOptionList = MaxData.SortOptionList(gOptionList);

            if (gOptionList != null && gOptionList.Count > 0)
            {
                foreach (Option opt in gOptionList)
                {
                    if ((opt.FieldValue != string.Empty) && (opt.DisplayValue != string.Empty))
                    {
                        string name = opt.FieldValue + " " + opt.DisplayValue;
                        assignToList.Add(name);
                    }                    
                }
            }

            // Preselects the current user when their key appears anywhere in an entry's text, for
            // example key "U7" inside "U7 Smith". Every match sets the same value, so a later
            // match changes nothing.
            foreach (string name in assignToList)
            {
                if (name.IndexOf(CurrentUser.Key) >= 0)
                {
                    selectedAssignTo = CurrentUser.Key;
                }
            }
            
        }

        //utility method to bind options to drop down menus
        private void BindList(ArrayList ddList, MxField field)
        {
            // Appends "value display" for each sorted option; for example, value "1" with display
            // "Open" gives "1 Open". A null or empty result adds nothing.
            OptionList gOptionList = optAccess.ReadList(field);
            gOptionList = MaxData.SortOptionList(gOptionList);         
            if (gOptionList != null && gOptionList.Count > 0)
            {    
                foreach (Option opt in gOptionList)
                {
                    string name = opt.FieldValue + " " + opt.DisplayValue;
                    ddList.Add(name);
                }                               
            }
        }

        // Populate favoriteList
        private void PopulateFavoriteList()
        {
            // Read favorite list
            arrList = new ArrayList();
            // The access filter below compares owners and read-access values against this user key
            // and the user's group keys.
            arrList.Add(CurrentUser.Key);
            GroupList gList = userAccess.ReadGroupList(CurrentUser);

            IEnumerator etr = gList.GetEnumerator();
            while (etr.MoveNext())
            {
                Group group = (Group)etr.Current;
                arrList.Add(group.Key);
            }

            // Reads favorite lists matching the key of a new, empty CSCase. A null result leaves
            // strSizeAllFavList empty and mFListList null.
            FavoriteListList fList = favoriteListAccess.ReadList(Search.KEY(new CSCase().Key));
            if (fList != null)
            {
                fList = SortFavoriteListList(fList);

                //Filter favorite list based on the read access rights of the user and groups that the user is a member of
                for (int i = 0; i < fList.Count; i++)
                {
                    FavoriteList fList_found = fList[i];

                    // A list stays when either test passes. The owner test passes when the owner
                    // is the user, one of the user's groups or empty, or the user may modify other
                    // users' private entries. The read test passes when read access names the user
                    // or a group, or is empty.
                    bool matchOwner = (CurrentUser.Rights.AllowModifyOtherUsersPrivateEntries.Value) || (arrList.Contains(fList_found.Owner.Value)) || (fList_found.Owner.Value == "");
                    bool matchReadAccess = (arrList.Contains(fList_found.ReadAccess.Value)) || (fList_found.ReadAccess.Value == "");
                    if ((!matchOwner) && (!matchReadAccess))
                    {
                        // Removal shifts later lists down, so i is decremented to check the list
                        // that moved into this index. For example, removing index 2 of 5 rechecks
                        // the former index 3 at index 2.
                        fList.RemoveAt(i);
                        i--;
                    }
                }

                strSizeAllFavList = (fList.Count).ToString();
                mFListList = new ArrayList();
                foreach (FavoriteList FL in fList)
                {
                    // Only lists the current user created are offered, as "id name" text.
                    if (CurrentUser.Key == FL.Creator.Value)
                    {
                        string fListText = FL.FavoriteListId + " " + FL.DisplayName;
                        mFListList.Add(fListText);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the lists into an ArrayList, sorts it with FavoriteListComparer and adds the
        /// sorted items to a new FavoriteListList; the list passed in keeps its order.
        /// </summary>
        private FavoriteListList SortFavoriteListList(FavoriteListList fList)
        {
            ArrayList arr = new ArrayList(fList);
            arr.Sort(new FavoriteListComparer());
            FavoriteListList sList = new FavoriteListList();
            for (int i = 0; i < arr.Count; i++)
            {
                sList.Add((FavoriteList)arr[i]);
            }
            return sList;
        }

        // Populate Catgories List
        private void PopulateCatgoriesList()
        {
            // Read Catgories list
            SearchCatalogList list = oCatalogAccess.ReadList(Search.KEY(new CSCase().Key));
            // Sorted first, then filtered with the same owner and read-access rules as the
            // favorite lists, reusing arrList.
            list = SortCategoriesListList(list); 

            //Filter Catgories list based on the read access rights of the user and groups that the user is a member of
            for (int i = 0; i < list.Count; i++)
            {
                SearchCatalog c = list[i];

                bool matchOwner = (CurrentUser.Rights.AllowModifyOtherUsersPrivateEntries.Value) || (arrList.Contains(c.Owner.Value)) || (c.Owner.Value == "");
                bool matchReadAccess = (arrList.Contains(c.ReadAccess.Value)) || (c.ReadAccess.Value == "");
                if ((!matchOwner) && (!matchReadAccess))
                {
                    list.RemoveAt(i);
                    i--;
                }
            }

            strSizeAllCatList = (list.Count).ToString();
            CatListList = new ArrayList();

            // The validated redirect value is copied into each listed catalog as its fourth
            // element, or "" when it is null or empty.
            string reditectCS = SessionManagement.ValidateRedirect(Request.QueryString["redirectFromCS"]);

            foreach (SearchCatalog cList in list)
            {
                ArrayList ar = new ArrayList();
                if (CurrentUser.Key == cList.Creator.Value)
                {
                    // Skips the "*LAST SEARCH" catalog in any letter case, because the name is
                    // upper-cased before the comparison.
                    if (cList.DisplayName.ToUpper() != "*LAST SEARCH")
                    {
                        // Catalogs that need values prompted are identified by Key with "True";
                        // the others by SearchCatalogId with "False". bool.ToString gives these
                        // capitalized forms.
                        if (MaxData.DoesSearchCatalogNeedPromptForValues(cList))
                        {
                            ar.Add(cList.Key);
                            ar.Add(cList.DisplayName);
                            ar.Add(true.ToString());
                        }
                        else
                        {
                            ar.Add(cList.SearchCatalogId.ToString());
                            ar.Add(cList.DisplayName);
                            ar.Add(false.ToString());
                        }
                        if (reditectCS != null && reditectCS.Length > 0)
                        {
                            ar.Add(reditectCS);
                        }
                        else
                        {
                            ar.Add("");
                        }
                        CatListList.Add(ar);
                    }
                }
            }
        }
        /// <summary>
        /// Same copy, sort and rebuild as SortFavoriteListList, ordered by CategoriesListComparer.
        /// </summary>
        private SearchCatalogList SortCategoriesListList(SearchCatalogList fList)
        {
            ArrayList arr = new ArrayList(fList);
            arr.Sort(new CategoriesListComparer());
            SearchCatalogList sList = new SearchCatalogList();
            for (int i = 0; i < arr.Count; i++)
            {
                sList.Add((SearchCatalog)arr[i]);
            }
            return sList;
        }
    
        #endregion

        protected void performCSSearch(object sender, System.EventArgs e)
        {
            
        }

        //-------------------------------------------------------------------------------------------------
        // Page method to perform CSCase search from client-side
        //      - store search string in Session
        //-------------------------------------------------------------------------------------------------
        [WebMethod]
        public static string DoCSCasesSearch(string SearchStatus, string searchCode, string searchValue, string caseText)
        {
            // This static page method reads session through HttpContext, since no page instance
            // exists for the call.
            HttpSessionState Session = HttpContext.Current.Session;
            // Returns null when no address book master exists; otherwise returns "" whether or not
            // a search string was stored.
            if (ValrariaSession.AbMaster == null)
            {
                return null;
            }

            User CurrentUser = Session["__cu"] as User;

            if (searchCode == "Assign" && searchValue == "-1") // Current user
            {
                // Replaced by the key of the user stored in session under "__cu", before the
                // string is built.
                searchValue = CurrentUser.Key;
            }

            string strSearch = ConstructSearchString(SearchStatus, searchCode, searchValue, caseText);

            // Stored only when non-empty, so an empty result keeps whatever search string the
            // session already held.
            if (strSearch.CompareTo(string.Empty) != 0)
            {
                Session.Add("__cscase_srchstr", strSearch);
            }

            return "";
        }

        //-------------------------------------------------------------------------------------------------
        // utility method to construct the search string
        //-------------------------------------------------------------------------------------------------
        private static string ConstructSearchString(string SearchStatus, string SearchCode, string SearchValue, string caseText)
        {
            // Works in two modes. When both status and search code are empty it builds a
            // case-number search. Otherwise it builds a status filter, optionally ANDed with a
            // search-by filter and the session key filter.
            string str = "";
            string strStatus = "";
            string strSearchBy = "";
            string strCasetText = "";

            if (SearchStatus.CompareTo(string.Empty) == 0 && SearchCode.CompareTo(string.Empty) == 0)
            {
                // search by case number 
                // the wildcard * is converted to %; if no wildcard is given, % is appended
                if (caseText.IndexOf("*") > -1 || caseText.IndexOf("%") > -1) //if user inputs *, replace with %
                {
                    // Example: "A*1" becomes "A%1" and "12" becomes "12%"; text already containing
                    // % is used as typed.
                    caseText = caseText.Replace("*", "%");
                }
                else
                {
                    caseText += "%"; //if user did not put *, add one to search
                }

                // Case-number mode always adds a Status not-equal "-1" condition, wrapped in
                // OR(...), and ANDs it with the LIKE on CaseNumber.
                string statusSearch = Search.NEQ("Status", "-1");
                statusSearch = "OR(" + statusSearch + ")";
                
                string caseSearch = Search.LIKE("CaseNumber", caseText);
                str = Search.AND(statusSearch, caseSearch);
            }
            else
            {
                // An empty or "ALL" status gives a not-equal 9997 condition. Any other value must
                // parse as an integer or int.Parse throws; for example, "5" gives Status equal 5.
                if (SearchStatus.CompareTo(string.Empty) == 0 || SearchStatus.CompareTo("ALL") == 0)
                {
                    strStatus = Search.NEQ("Status", "9997"); //stop searching for completed status
                }
                else
                {
                    int searchStatus = int.Parse(SearchStatus);
                    strStatus = Search.EQ("Status", searchStatus.ToString());
                }

                string SearchText = SearchValue;
                CSCase Case = new CSCase();

                // Construct OptionList search condition and append text search filter
                if ((SearchCode == "Assign") && (SearchText.Trim() != string.Empty))
                {
                    strSearchBy = Search.EQ("AssignedTo", SearchText.Trim());
                }
                else if ((SearchCode == "CaseType") && (SearchText.Trim() != string.Empty))
                {
                    strSearchBy = Search.EQ(Case.Type.FieldName, SearchText.Trim());
                }
                else if ((SearchCode == "Priority") && (SearchText.Trim() != string.Empty))
                {
                    strSearchBy = Search.EQ(Case.Priority.FieldName, SearchText.Trim());
                }
                else if (SearchCode == "Company")
                {
                    // Trailing % signs are trimmed before one is appended, so "Acme%%" and "Acme"
                    // both become "Acme%".
                    strSearchBy = Search.LIKE("PARENTNAME", SearchText.TrimEnd(new Char[] { '%' }) + "%");
                }

                HttpSessionState Session = HttpContext.Current.Session;
                // Reads the key Page_Load saved in session; when present, its value becomes a key
                // condition ANDed on last.
                object convObj = Session["__max_CaseDefaultCurrentKey__"];
                string strKey = "";
                if (convObj != null)
                {
                    Encodable CurrentKey = (Encodable)convObj;
                    strKey = Search.KEY(CurrentKey.Value);
                }

                // combine 3 parts to construct search string: status AND search-by item AND key string
                str = strStatus;
                if (strSearchBy != string.Empty)
                {
                    str = Search.AND(str, strSearchBy);
                }
                if (strKey != string.Empty)
                {
                    str = Search.AND(str, strKey);
                }                
            }

            return str;
        }

        //-------------------------------------------------------------------------------------------------
        // Page method to get search for items by Search By option
        //      - returns dictionary of Display vs FieldValue
        //-------------------------------------------------------------------------------------------------
        [WebMethod]
        public static Dictionary<string, string> GetSearchForItems(string searchBy)
        {
            // Maps display text to field value. Only the first option for each display text is
            // kept.
            Dictionary<string, string> searchForByList = new Dictionary<string, string>();

            // Reads session through HttpContext like DoCSCasesSearch; the login string comes from
            // the session key "loginString".
            HttpSessionState Session = HttpContext.Current.Session;

            if (ValrariaSession.AbMaster == null)
            {
                return null;
            }

            string strLoginString = (string)Session["loginString"];
            AddressBookMaster abMaster = ValrariaSession.AbMaster;

            OptionList list = null;
            CSCase Case = new CSCase();
            
            // searchBy is matched case-insensitively. "company" or any other value leaves list
            // null, so an empty dictionary is returned.
            if (searchBy.ToLower() == "assign")
            {
                list = abMaster.CreateOptionAccess(strLoginString).ReadSearchList(Case.AssignedTo);                
            }
            else if (searchBy.ToLower() == "casetype")
            {
                list = abMaster.CreateOptionAccess(strLoginString).ReadSearchList(Case.Type);                
            }
            else if (searchBy.ToLower() == "priority")
            {
                list = abMaster.CreateOptionAccess(strLoginString).ReadSearchList(Case.Priority);                
            }

            if (list != null)
            {
                searchForByList.Clear();

                // Options are sorted before the duplicate check, so the kept option is the first
                // in sorted order. Entries with an empty value or display text are skipped.
                list = MaxData.SortOptionList(list);
                foreach (Option opt in list)
                {
                    if ((opt.FieldValue != string.Empty) && (opt.DisplayValue != string.Empty) && !searchForByList.ContainsKey(opt.DisplayValue))
                    {
                        searchForByList.Add(opt.DisplayValue, opt.FieldValue);
                    }
                }
            }

            return searchForByList;
        }

        /// <summary>
        /// Runs the empty InitializeComponent before the base page initialization.
        /// </summary>
        protected override void OnInit(System.EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }
    }
}
