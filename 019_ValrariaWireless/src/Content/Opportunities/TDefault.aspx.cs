namespace Valraria.Wireless.Content.Opportunities
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Web;
    using System.Web.Security;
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

    /// <summary>
    /// Wireless page displaying search settings for opportunity
    /// </summary>
    public class TDefault : MaxWirelessPage
    {
        /// <summary>
        /// Current key
        /// </summary>
        private Encodable CurrentKey;

        /// <summary>
        /// Reference to A/B master object
        /// </summary>
        private AddressBookMaster abMaster;

        /// <summary>
        /// Reference to the current user
        /// </summary>
        private User CurrentUser;

        /// <summary>
        /// Reference to User preferences
        /// </summary>
        private UserAccess pUserAccess;

        /// <summary>
        /// Reference to Favorite Lists
        /// </summary>
        private FavoriteListAccess oFavoriteListAccess;

        /// <summary>
        /// Reference to Category Lists
        /// </summary>
        private SearchCatalogAccess oCatalogAccess;

        /// <summary>
        /// Reference to Sales Process
        /// </summary>
        private SalesProcessAccess salesProcessAccess;

        /// <summary>
        /// String mgr to refer to resource string tables
        /// </summary>
        private StrResourceMgr m_StrMgr;

        /// <summary>
        /// List to hold favorite list info
        /// </summary>
        private ArrayList arrList;

        /// <summary>
        /// Interface string: Opportunities
        /// </summary>
        protected string interfaceStringOpp = string.Empty;

        /// <summary>
        /// Interface string: Search Opportunities
        /// </summary>
        protected string interfaceStringSearchOpp = string.Empty;

        /// <summary>
        /// Interface string: Search column (status)
        /// </summary>
        protected string interfaceStringSearchColumn = string.Empty;

        /// <summary>
        /// Interface string: Search by
        /// </summary>
        protected string interfaceStringSearchBy = string.Empty;

        /// <summary>
        /// Interface string: Search for
        /// </summary>
        protected string interfaceStringSearchFor = string.Empty;

        /// <summary>
        /// Interface string: Search process
        /// </summary>
        protected string interfaceStringSearchProcess = string.Empty;

        /// <summary>
        /// Interface string: Company
        /// </summary>
        protected string interfaceStringCompany = string.Empty;

        /// <summary>
        /// Interface string: Stage
        /// </summary>
        protected string interfaceStringStage = string.Empty;

        /// <summary>
        /// Interface string: Team
        /// </summary>
        protected string interfaceStringTeam = string.Empty;

        /// <summary>
        /// Interface string: Leader
        /// </summary>
        protected string interfaceStringLeader = string.Empty;

        /// <summary>
        /// Interface string: Search
        /// </summary>
        protected string interfaceStringSearch = string.Empty;

        /// <summary>
        /// Interface string: Favorite List
        /// </summary>
        protected string interfaceStringFavoriteList = string.Empty;

        /// <summary>
        /// Interface string: Category List
        /// </summary>
        protected string interfaceStringCategoryList = string.Empty;

        /// <summary>
        /// Interface string: My Favorite List
        /// </summary>
        protected string interfaceStringMyFavoriteList = string.Empty;

        /// <summary>
        /// Interface string: All Favorite List
        /// </summary>
        protected string interfaceStringAllFavoriteList = string.Empty;

        /// <summary>
        /// Interface string: My Category List
        /// </summary>
        protected string interfaceStringMyCategoryList = string.Empty;

        /// <summary>
        /// Interface string: All Category List
        /// </summary>
        protected string interfaceStringAllCategoryList = string.Empty;

        /// <summary>
        /// Interface string: Search Basic Fields
        /// </summary>
        protected string interfaceStringSearchBasicFields = string.Empty;

        /// <summary>
        /// Interface string: Status
        /// </summary>
        protected string interfaceStringStatus = string.Empty;

        /// <summary>
        /// Interface string: no favorite list
        /// </summary>
        protected string msgStringNoFavList = string.Empty;

        /// <summary>
        /// Interface string: no category list
        /// </summary>
        protected string msgStringNoCatelogList = string.Empty;

        /// <summary>
        /// Interface string: all
        /// </summary>
        protected string interfaceStringStatusAll = string.Empty;

        /// <summary>
        /// Interface string: new
        /// </summary>
        protected string interfaceStringStatusNew = string.Empty;

        /// <summary>
        /// Interface string: in progress
        /// </summary>
        protected string interfaceStringStatusInProgress = string.Empty;

        /// <summary>
        /// Interface string: won
        /// </summary>
        protected string interfaceStringStatusWon = string.Empty;

        /// <summary>
        /// Interface string: lost
        /// </summary>
        protected string interfaceStringStatusLost = string.Empty;

        /// <summary>
        /// Interface string: abandoned
        /// </summary>
        protected string interfaceStringStatusAbandoned = string.Empty;

        /// <summary>
        /// Interface string: suspended
        /// </summary>
        protected string interfaceStringStatusSuspended = string.Empty;

        /// <summary>
        /// Interface string: cancel
        /// </summary>
        protected string interfaceStringCancel = string.Empty;

        /// <summary>
        /// Error msg about empty search text
        /// </summary>
        protected string strErrorEmptySearchText = string.Empty;

        /// <summary>
        /// Favroite List Size
        /// </summary>
        protected string strSizeAllFavList = string.Empty;

        /// <summary>
        /// Catalog List Size
        /// </summary>
        protected string strSizeAllCatList = string.Empty;

        /// <summary>
        /// Warning message
        /// </summary>
        protected string warningMsg = string.Empty;

        /// <summary>
        /// Redirect from OPP
        /// </summary>
        protected string strRedirectFromOPP = string.Empty;

        /// <summary>
        /// Current key
        /// </summary>
        protected string sCurrentKey = string.Empty;

        /// <summary>
        /// Opp search url
        /// </summary>
        protected string oppDefaultUrl = string.Empty;

        /// <summary>
        /// Opp search by url
        /// </summary>
        protected string oppSearchByUrl = string.Empty;

        /// <summary>
        /// Opp stage items url
        /// </summary>
        protected string oppStageItemsUrl = string.Empty;

        /// <summary>
        /// Opp promt for values url
        /// </summary>
        protected string oppPromptForValues = string.Empty;

        /// <summary>
        /// Type of search
        /// </summary>
        protected string searchType = string.Empty;

        /// <summary>
        /// Key of the current user
        /// </summary>
        protected string currentUserKey = string.Empty;

        /// <summary>
        /// List of Favorite List Ids
        /// </summary>
        protected ArrayList ABListList;

        /// <summary>
        /// List of Catalog Ids
        /// </summary>
        protected ArrayList CatListList;

        /// <summary>
        /// Reference to search button control
        /// </summary>
        protected HtmlAnchor oppSearchBtn;

        /// <summary>
        /// Reference to search process
        /// </summary>
        protected HtmlSelect searchProcess;

        /// <summary>
        /// Reference to company name control
        /// </summary>
        protected HtmlInputText textSearchCmpy;

        /// <summary>
        /// Reference to search column
        /// </summary>
        protected HtmlInputHidden textSelectSearchStatus;

        /// <summary>
        /// Reference to search by
        /// </summary>
        protected HtmlInputHidden textSelectSearchBy;

        /// <summary>
        /// Reference to search process
        /// </summary>
        protected HtmlInputHidden textSelectSearchProcess;

        /// <summary>
        /// Reference to search for
        /// </summary>
        protected HtmlInputHidden textSelectSearchFor;

        /// <summary>
        /// Set interface string
        /// </summary>
        private void SetInterfaceStrings()
        {
            this.m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];

            // interface strings
            this.interfaceStringOpp = this.m_StrMgr.GetString(-1, "GEN_PORTAL_OPPS", true) + " - " + this.m_StrMgr.GetString(-1, "GEN_TXT_SEARCH", true);
            this.interfaceStringSearchOpp = this.m_StrMgr.GetString(-1, "GEN_OPP_SEARCH_OPP", true);
            this.interfaceStringSearchColumn = this.m_StrMgr.GetString(-1, "GEN_CSCASES_STATUS", true);
            this.interfaceStringCompany = this.m_StrMgr.GetString(-1, "GEN_OPP_COMPANY", true);
            this.interfaceStringStage = this.m_StrMgr.GetString(-1, "FLD_OPP_STAGE", true);
            this.interfaceStringSearchProcess = this.m_StrMgr.GetString(-1, "GEN_OPP_SEARCH_PROCESS", true);
            this.interfaceStringTeam = this.m_StrMgr.GetString(-1, "GEN_FIELD_TEAM_NAME", true);
            this.interfaceStringLeader = this.m_StrMgr.GetString(-1, "GEN_OPP_LEADER", true);
            this.interfaceStringSearchBy = this.m_StrMgr.GetString(-1, "GEN_ABOOK_SEARCH_BY", true);
            this.interfaceStringSearchFor = this.m_StrMgr.GetString(-1, "GEN_ABOOK_SEARCH_FOR", true);
            this.interfaceStringSearch = this.m_StrMgr.GetString(-1, "GEN_TXT_SEARCH", true);
            this.interfaceStringFavoriteList = this.m_StrMgr.GetString(-1, "MNU_TXT_RETRIEVE_FAVORITE_LIST", true);
            this.interfaceStringCategoryList = this.m_StrMgr.GetString(-1, "MNU_TXT_RETRIEVE_CATALOG_LIST", true);
            this.interfaceStringMyFavoriteList = this.m_StrMgr.GetString(-1, "GEN_TXT_MY_FAVORITE_LIST", true);
            this.interfaceStringAllFavoriteList = this.m_StrMgr.GetString(-1, "GEN_TXT_ALL_FAVORITE_LIST", true);
            this.interfaceStringMyCategoryList = this.m_StrMgr.GetString(-1, "GEN_TXT_MY_CATALOG_LIST", true);
            this.interfaceStringAllCategoryList = this.m_StrMgr.GetString(-1, "GEN_TXT_ALL_CATALOG_LIST", true);
            this.interfaceStringSearchBasicFields = this.m_StrMgr.GetString(-1, "GEN_SEARCH_BASIC_FIELDS", true);

            // message strings
            this.msgStringNoFavList = this.m_StrMgr.GetString(-1, "MSG_NO_OPP_FAVORITE_LIST", true);
            this.msgStringNoCatelogList = this.m_StrMgr.GetString(-1, "MSG_NO_OPP_CATALOG_LIST", true);
            this.interfaceStringCancel = this.m_StrMgr.GetString(-1, "GEN_TXT_CANCEL", true);

            // error msg: emppty search text
            this.strErrorEmptySearchText = this.m_StrMgr.GetString(-1, "MSG_ERROR_SEARCH_EMPTY_FIELD", true);

            // after setting value, bind to all label...
            this.DataBind();
        }

        /// <summary>
        /// Page load
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args for this event</param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            string sLogin = SessionManagement.LoginString(this);
            this.abMaster = ValrariaSession.AbMaster;
            this.CurrentUser = SessionManagement.CurrentUser(this);
            this.currentUserKey = CurrentUser.Key;
            this.pUserAccess = abMaster.CreateUserAccess(sLogin);
            this.oFavoriteListAccess = abMaster.CreateFavoriteListAccess(sLogin);
            this.oCatalogAccess = AbMaster.CreateSearchCatalogAccess(sLogin);
            this.salesProcessAccess = abMaster.CreateSalesProcessAccess(sLogin);

            // initialize interface string
            this.SetInterfaceStrings();

            // clears back link url and scroll back url session vars
            // so that it back link does not point to where it was before on a different page
            BackLinkManagement.setBackLinkUrl(this, "blOppDefaultPage");
            // This clears the back links of the pages this one leads to, so they do not return to
            // a page visited earlier.
            BackLinkManagement.Clear(this, "blOppSearchResultsPage");
            BackLinkManagement.Clear(this, "blAllFavPage");
            BackLinkManagement.Clear(this, "blAllCatPage");

            // check for sufficient rights
            if (!SessionManagement.CurrentUser(this).Rights.OpportunityRead.Value)
            {
                // Users without opportunity read rights are sent to the no-rights page, and the
                // rest of the page setup is skipped.
                UrlManagement.NoRights(this, this.m_StrMgr.GetString(-1, "GEN_OPP_VIEW", true));
                return;
            }

            // add handler for ENTER key press in company search textbox
            textSearchCmpy.Attributes.Add(keyEnterEvent, "submitonenter(event,this)");

            this.CurrentKey = null;
            if (Request.QueryString["key"] != null)
            {
                this.CurrentKey = new Encodable(this, "key");
                sCurrentKey = CurrentKey.Value;
            }

            // check for search type
            if (Request.QueryString["searchType"] != null)
            {
                string sType = Request.QueryString["searchType"];
                // Only "fav", "saved" and "basic" are kept. Any other value leaves searchType
                // empty.
                if (sType == "fav" || sType == "saved" || sType == "basic")
                {
                    this.searchType = sType;
                }
            }

            // PreparePage runs on every request, because the status labels live in fields that are
            // not kept across postbacks.
            if (IsPostBack)
            {
                this.PreparePage();

                // check for ajax posting of search
                if (Request[postEventArgumentID] == "JavaScript")
                {
                    DoOppSearch();
                }
            }
            else
            {
                this.PreparePage();
                // PopulateFavoriteList must run before PopulateCatgoriesList, because it fills
                // arrList, which the category filter reads.
                this.PopulateFavoriteList();
                this.PopulateCatgoriesList();
                this.PopulateSalesProcessList();
            }

            // reference urls for ajax posting
            this.oppDefaultUrl = "\"" + this.strAppPath + UrlManagement.OpportunityDefaultUrl() + "/DoAjaxOppSearch\"";
            this.oppSearchByUrl = "\"" + this.strAppPath + UrlManagement.OpportunityDefaultUrl() + "/GetSearchForItems\"";
            this.oppStageItemsUrl = "\"" + this.strAppPath + UrlManagement.OpportunityDefaultUrl() + "/GetStageItems\"";

            // string back url
            this.stringBackUrl = this.strAppPath + UrlManagement.OpportunitySearchResultUrl(null, this.isTablet);

            // set favorite list masterfile flag for opportunity
            SessionManagement.SetSessionItem(this, "__flag_favorite_master__", "OPP");

            // check if page was redirected from Opportunity search result
            this.strRedirectFromOPP = SessionManagement.ValidateRedirect(Request.QueryString["redirectFromOPP"]);
            // ValidateRedirect returns null when there is no redirect. Codes "0", "1" and "2" each
            // choose a warning, and any other value changes only the back link.
            if (this.strRedirectFromOPP != null)
            {
                this.stringBackUrl = this.strAppPath + "/TPortNav.aspx";
                if (strRedirectFromOPP == "0")
                {
                    this.warningMsg = this.m_StrMgr.GetString(-1, "MSG_PERFORM_SEARCH_RETRIEVE_ENTRIES", true);
                }
                else if (strRedirectFromOPP == "1")
                {
                    // greater than max number of return limit
                    try
                    {
                        ConfigSettingAccess pConfigAccess = this.AbMaster.CreateConfigSettingAccess(sLogin);
                        int iMax = MaxData.MaxNumEntriesReturns(pConfigAccess);
                        // A configured maximum of 0 is shown as 1000000 in the over-limit message.
                        if (iMax == 0)
                        {
                            iMax = 1000000;
                        }

                        this.warningMsg = string.Format(this.m_StrMgr.GetString(-1, "MSG_SEARCH_RESULT_OVERLIMIT", true), iMax) + " " + this.m_StrMgr.GetString(-1, "MSG_SEARCH_RESULT_OVERLIMIT_ADMIN", true);
                    }
                    catch (Exception) { }
                }
                else if (strRedirectFromOPP == "2")
                {
                    // no matching record found
                    try
                    {
                        this.warningMsg = this.m_StrMgr.GetString(-1, "MSG_STR_OPP_FOUND_NOTHING", true);
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Prepare the page
        /// </summary>
        private void PreparePage()
        {
            // status drop down list            
            this.interfaceStringStatus = this.m_StrMgr.GetString(-1, "GEN_OPP_STATUS", true);

            // populate the status drop down list
            this.interfaceStringStatusAll = this.m_StrMgr.GetString(-1, "GEN_OPP_ALL", true);
            this.interfaceStringStatusNew = this.m_StrMgr.GetString(-1, "GEN_OPP_NEW", true);
            this.interfaceStringStatusInProgress = this.m_StrMgr.GetString(-1, "GEN_OPP_IN_PROGRESS", true);
            this.interfaceStringStatusWon = this.m_StrMgr.GetString(-1, "GEN_OPP_WON", true);
            this.interfaceStringStatusLost = this.m_StrMgr.GetString(-1, "GEN_OPP_LOST", true);
            this.interfaceStringStatusAbandoned = this.m_StrMgr.GetString(-1, "GEN_OPP_ABANDONED", true);
            this.interfaceStringStatusSuspended = this.m_StrMgr.GetString(-1, "GEN_OPP_SUSPENDED", true);
        }

        /// <summary>
        /// Populate Favorite List
        /// </summary>
        private void PopulateFavoriteList()
        {
            // populate its own list
            this.arrList = new ArrayList();
            // arrList holds the user's key and the keys of the user's groups. Owner and
            // read-access values are checked against it.
            this.arrList.Add(this.CurrentUser.Key);
            GroupList gList = this.pUserAccess.ReadGroupList(this.CurrentUser);
            foreach (Group item in gList)
            {
                this.arrList.Add(item.Key);
            }

            FavoriteListList fList = this.oFavoriteListAccess.ReadList(Search.KEY(new Valraria.Data.Opportunity().Key));

            // sort according to displayname
            fList = this.SortFavoriteListList(fList);

            if (fList != null)
            {
                // remove private list
                for (int i = 0; i < fList.Count; i++)
                {
                    FavoriteList item = fList[i];
                    // A list stays if the user may modify other users' private entries, owns it,
                    // belongs to a group that owns it, or it has no owner. Failing that, it also
                    // stays when its read access names the user or a group, or is empty.
                    bool bIsOwner = (this.CurrentUser.Rights.AllowModifyOtherUsersPrivateEntries.Value || this.arrList.Contains(item.Owner.Value) || item.Owner.Value == string.Empty);
                    bool bIsReadSharable = (this.arrList.Contains(item.ReadAccess.Value) || item.ReadAccess.Value == string.Empty);
                    if (!bIsOwner && !bIsReadSharable)
                    {
                        fList.RemoveAt(i);
                        // This steps the index back so the item that moved into the removed slot
                        // is still checked.
                        --i;
                    }
                }

                // The count is taken after filtering but before the creator filter below, so it
                // can be larger than the number of entries in ABListList.
                strSizeAllFavList = fList.Count.ToString();

                this.ABListList = new ArrayList();
                foreach (FavoriteList item in fList)
                {
                    // Only lists the user created are shown. The "*LAST SEARCH" entry is left out,
                    // compared without regard to case.
                    if ((this.CurrentUser.Key == item.Creator.Value) && (item.DisplayName.ToUpper() != "*LAST SEARCH"))
                    {
                        // Each entry is the list id, a space, then the HTML-encoded display name.
                        string s = item.FavoriteListId + " " + this.Server.HtmlEncode(item.DisplayName);
                        this.ABListList.Add(s);
                    }
                }
            }
        }

        /// <summary>
        /// Populate sales process drop down list
        /// </summary>
        private void PopulateSalesProcessList()
        {
            searchProcess.Items.Clear();
            
            SalesProcessList oProcessList = salesProcessAccess.ReadSalesProcessDefinitions();
            foreach (SalesProcess oProcess in oProcessList)
            {
                // Only processes that have at least one stage are offered.
                if (salesProcessAccess.ReadSalesProcessStages(oProcess.Key).Count > 0)
                {
                    searchProcess.Items.Add(new ListItem(oProcess.Description.Value, oProcess.Key));
                }
            }

            // default selection
            textSelectSearchProcess.Value = string.Empty;
            if (searchProcess.Items.Count > 0)
            {
                // The first process is preselected, and its key is copied to the hidden field.
                // When there are no processes, the hidden field stays empty.
                textSelectSearchProcess.Value = searchProcess.Items[0].Value;
                searchProcess.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// Populate Categories List
        /// </summary>
        private void PopulateCatgoriesList()
        {
            SearchCatalogList oCatList = oCatalogAccess.ReadList(Search.KEY(new Valraria.Data.Opportunity().Key));

            // sort according to displayname
            oCatList = this.SortCategoriesListList(oCatList);

            // remove private list
            for (int i = 0; i < oCatList.Count; i++)
            {
                SearchCatalog item = oCatList[i];
                bool bIsOwner = (this.CurrentUser.Rights.AllowModifyOtherUsersPrivateEntries.Value || this.arrList.Contains(item.Owner.Value) || item.Owner.Value == string.Empty);
                bool bIsReadSharable = (this.arrList.Contains(item.ReadAccess.Value) || item.ReadAccess.Value == string.Empty);
                if (!bIsOwner && !bIsReadSharable)
                {
                    oCatList.RemoveAt(i);
                    --i;
                }
            }

            strSizeAllCatList = oCatList.Count.ToString();

            CatListList = new ArrayList();

            // if called from the advanced search result, list
            // should also carry the prompt value
            string sCatListPromptValues = SessionManagement.ValidateRedirect(Request.QueryString["redirectFromOPP"]);

            // look for zero one value in the fields map clause
            foreach (SearchCatalog item in oCatList)
            {
                ArrayList lstCatDetail = new ArrayList();
                if ((this.CurrentUser.Key == item.Creator.Value) &&
                    (item.DisplayName.ToUpper() != "*LAST SEARCH"))
                {
                    if (MaxData.DoesSearchCatalogNeedPromptForValues(item))
                    {
                        // Entries that need prompt values carry the catalog key. The others carry
                        // the catalog id. The third item records which of the two was used, as
                        // "True" or "False".
                        lstCatDetail.Add(item.Key);
                        lstCatDetail.Add(item.DisplayName);
                        lstCatDetail.Add(true.ToString());
                    }
                    else
                    {
                        lstCatDetail.Add(item.SearchCatalogId.ToString());
                        lstCatDetail.Add(item.DisplayName);
                        lstCatDetail.Add(false.ToString());
                    }

                    if (sCatListPromptValues != null && sCatListPromptValues.Length > 0)
                    {
                        lstCatDetail.Add(sCatListPromptValues);
                    }
                    else
                    {
                        lstCatDetail.Add(string.Empty);
                    }

                    CatListList.Add(lstCatDetail);
                }
            }
        }

        /// <summary>
        /// Sorts a favorite list list.
        /// </summary>
        /// <param name="fList">The favorite list list.</param>
        /// <returns>A Valraria.Data.FavoriteListList</returns>
        private FavoriteListList SortFavoriteListList(FavoriteListList fList)
        {
            ArrayList arList = new ArrayList(fList);
            arList.Sort(new FavoriteListComparer());
            FavoriteListList fNewList = new FavoriteListList();
            for (int i = 0; i < arList.Count; i++)
            {
                fNewList.Add((FavoriteList)arList[i]);
            }

            return fNewList;
        }

        /// <summary>
        /// Sorts a categories list list.
        /// </summary>
        /// <param name="fList">The favorite list list.</param>
        /// <returns>A Valraria.Data.SearchCatalogList</returns>
        private SearchCatalogList SortCategoriesListList(SearchCatalogList fList)
        {
            ArrayList arList = new ArrayList(fList);
            arList.Sort(new CategoriesListComparer());
            SearchCatalogList fNewList = new SearchCatalogList();
            for (int i = 0; i < arList.Count; i++)
            {
                fNewList.Add((SearchCatalog)arList[i]);
            }

            return fNewList;
        }

        #region ajax service

        /// <summary>
        /// Performs an opportunity search
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args for this event</param>
        protected void performOppSearch(object sender, System.EventArgs e)
        {
            this.DoOppSearch();
        }

        /// <summary>
        /// Prepares and validates the opportunity search string for 
        /// a non-ajax postback
        /// </summary>
        private void DoOppSearch()
        {
            string sSearchStatus = textSelectSearchStatus.Value;
            string sSearchByCode = textSelectSearchBy.Value;
            string sSearchCompany = textSearchCmpy.Value;

            // For every search-by choice other than Company, the value comes from the "search for"
            // selection, not from the company text box.
            if (sSearchByCode != "Company")
            {
                sSearchCompany = textSelectSearchFor.Value;
            }

            string stringSearch = string.Empty;

            // construct search string here
            if (this.CurrentKey != null)
            {
                stringSearch = ConstructSearchString(this.CurrentKey.Value, sSearchStatus, sSearchByCode, sSearchCompany);
            }
            else
            {
                stringSearch = ConstructSearchString(null, sSearchStatus, sSearchByCode, sSearchCompany);
            }

            // An empty string stays on this page. Otherwise, tablets get the table view of the
            // results and other devices get the list view.
            if (stringSearch.CompareTo(string.Empty) != 0)
            {
                Session.Add("__opp_srchstr", stringSearch);
                if (this.isTablet)
                {
                    // load the search results page as table
                    Redirection.MobileRedirect(this, "Content/Opportunities/TSearchResultsTable.aspx");
                }
                else
                {
                    // load the search results page as list
                    Redirection.MobileRedirect(this, "Content/Opportunities/TSearchResults.aspx");
                }
            }
        }
        
        /// <summary>
        /// Constructs the full search string
        /// </summary>
        /// <param name="currentKey">current key</param>
        /// <param name="SearchStatus">to search by status- all, new, inprogress, won, lost, abandoned, and suspended</param>
        /// <param name="searchCode">to search by company, team, team leader or rating</param>
        /// <param name="SearchValue">search value: (depends on searchCode)</param>
        /// <returns>Search string</returns>
        private static string ConstructSearchString(string currentKey, string SearchStatus, string searchCode, string SearchValue)
        {
            string sSearchStatusString = string.Empty;
            string sSearchString = string.Empty;

            if (SearchStatus.CompareTo(string.Empty) == 0 ||
                SearchStatus.CompareTo("sALL") == 0)
            {
                // "9997" is matched with NEQ, so this clause puts no limit on status; an empty
                // status or "sALL" both end up here.
                sSearchStatusString = Search.NEQ("Status", "9997"); // 9997 is for search all
            }
            else
            {
                // The status code arrives as "s" plus a number, so "s3" gives EQ(Status, 3). Any
                // value that is not "sALL" must still parse as an int once every "s" is removed,
                // or int.Parse throws.
                int s = int.Parse(SearchStatus.Replace("s", string.Empty));
                sSearchStatusString = Search.EQ("Status", s.ToString());
            }

            if (currentKey == null || currentKey.Length == 0)
            {
                if (searchCode == "Company")
                {
                    if (SearchValue.CompareTo(string.Empty) == 0)
                    {
                        // An empty company name gives an EQ clause on the value "9998" in place of
                        // a name clause. The result is still a non-empty search string, so the
                        // search goes ahead.
                        sSearchString = Search.EQ("Status", "9998"); // 9998 is for none
                    }
                    else
                    {
                        string sName = SearchValue;

                        // clean up wild cards first
                        sName = sName.Trim();

                        // The length check keeps a lone "*" away from both wildcard rewrites, so
                        // the exact-match branch below can turn it into "%". For example, "*acme*"
                        // becomes "%acme%".
                        if (sName.StartsWith("*") && 1 < sName.Length)
                        {
                            sName = "%" + sName.Substring(1, sName.Length - 1);
                        }

                        if (sName.EndsWith("*") && 1 < sName.Length)
                        {
                            sName = sName.Substring(0, sName.Length - 1) + "%";
                        }

                        if (sName.CompareTo("*") == 0)
                        {
                            sName = "%";
                        }

                        // A name with no "%" gets a trailing "%", so it matches as a prefix. For
                        // example, "acme" becomes "acme%".
                        if (0 < sName.Length && 0 > sName.IndexOf("%"))
                        {
                            sName += "%";
                        }

                        // This collapses the "%%" left when a name already ended in "%" and then
                        // got one more added, or when "**" was written at an edge.
                        sName = sName.Replace("%%", "%");

                        // Normal character is used in the wireless version
                        sSearchString = Search.LIKE("ParentName", sName);
                    }
                }
                else
                {
                    sSearchString = ConstructFieldSearchString(searchCode, SearchValue);
                }
            }
            else
            {
                // A key from the query string overrides the search-by choice and the value, and
                // only the status clause is combined with it.
                sSearchString = Search.KEY(currentKey);
            }

            // When the field clause is empty, for example a team search with no value, only the
            // status clause has real content. The result is still non-empty, so callers treat it
            // as a valid search.
            return Search.AND(sSearchStatusString, sSearchString);
        }

        /// <summary>
        /// Constructs search string for team, teamleader and rating
        /// </summary>
        /// <param name="searchCode">Code of the field</param>
        /// <param name="SearchValue">Field search value</param>
        /// <returns>Search string</returns>
        private static string ConstructFieldSearchString(string searchCode, string SearchValue)
        {
            // TEAM and TEAMLEADER need a value, or the result is empty. RATING is always quoted,
            // even when its value is empty. Any other code gives an empty string.
            if (searchCode.ToUpper() == "TEAM" || searchCode.ToUpper() == "TEAMLEADER")
            {
                if (!string.IsNullOrEmpty(SearchValue))
                {
                    // The value is double-quoted through Search.DoubleQuote, but the field code is
                    // inserted as is.
                    return string.Format("EQ({0}, {1})", searchCode, Search.DoubleQuote(SearchValue));
                }
            }
            else if (searchCode.ToUpper() == "RATING")
            {
                return string.Format("EQ({0}, {1})", searchCode, Search.DoubleQuote(SearchValue));
            }

            return string.Empty;
        }

        /// <summary>
        /// Validates (and prepares) the opportunity search string
        /// </summary>
        /// <param name="currentKey">Current key</param>
        /// <param name="searchStatus">The search status</param>
        /// <param name="searchCode">The search code</param>
        /// <param name="searchValue">The search value</param>
        /// <returns>An empty string on success, otherwise null</returns>
        [System.Web.Services.WebMethod()]
        public static string DoAjaxOppSearch(string currentKey, string searchStatus, string searchCode, string searchValue)
        {
            // construct search string
            string sSearchString = ConstructSearchString(currentKey, searchStatus, searchCode, searchValue);

            // check if searchstring has a complete search string
            if (sSearchString.CompareTo(string.Empty) != 0)
            {
                // store search string to session
                System.Web.SessionState.HttpSessionState oSession = System.Web.HttpContext.Current.Session;
                // If there is no session master, the search is refused: the method returns null
                // and no search string is stored.
                if (ValrariaSession.AbMaster == null)
                {
                    return null;
                }

                // The search results pages read the search from this session key. The non-AJAX
                // DoOppSearch path uses the same key.
                oSession.Add("__opp_srchstr", sSearchString);

                return string.Empty;
            }

            return null;
        }

        /// <summary>
        /// Gets all the search by items listing
        /// </summary>
        /// <param name="searchBy">The item in the Search By drop down</param>
        /// <returns>A string type JSON object</returns>
        [System.Web.Services.WebMethod()]
        public static Dictionary<string, string> GetSearchForItems(string searchBy)
        {
            Dictionary<string, string> oSearchForList = new Dictionary<string, string>();

            System.Web.SessionState.HttpSessionState oSession = System.Web.HttpContext.Current.Session;
            if (ValrariaSession.AbMaster == null)
            {
                return null;
            }

            string sLogin = (string)oSession["loginString"];
            AddressBookMaster abMaster = ValrariaSession.AbMaster;
            OptionList optionlist = null;
            
            // Only "team" and "teamleader" give items. Any other value returns an empty
            // dictionary, not null.
            if (searchBy.ToLower() == "team")
            {
                optionlist = abMaster.CreateOptionAccess(sLogin).ReadSearchList(new Valraria.Data.Opportunity().Team);
            }
            else if (searchBy.ToLower() == "teamleader")
            {
                UserList lUser = abMaster.CreateOptionAccess(sLogin).GetAllUsersLight();
                MaxData.RemoveSystemUsersWhenRequired(ref lUser, oSession);
                foreach (User u in lUser)
                {
                    // The display name is the key, so only the first user of each display name is
                    // kept.
                    if (!oSearchForList.ContainsKey(u.DisplayName))
                        oSearchForList.Add(u.DisplayName, u.Key);
                }
            }

            if (optionlist != null)
            {
                // An option list was read only for "team". Clearing first makes that dictionary
                // hold only team options.
                oSearchForList.Clear();
                foreach (Option item in optionlist)
                {
                    // Display values become the keys here as well, so only the first option of
                    // each display value is kept.
                    if (!oSearchForList.ContainsKey(item.DisplayValue))
                        oSearchForList.Add(item.DisplayValue, item.FieldValue);
                }
            }

            return oSearchForList;
        }

        /// <summary>
        /// Get all the stage items listing
        /// </summary>
        /// <param name="salesProcessKey">The sales process key</param>
        /// <param name="isSearch">The flag if it is for searching, 1 for yes, 0 for no</param>
        /// <returns>A string type JSON object</returns>
        [System.Web.Services.WebMethod()]
        public static Dictionary<string, string> GetStageItems(string salesProcessKey, int isSearch)
        {
            Dictionary<string, string> oStageList = new Dictionary<string, string>();

            System.Web.SessionState.HttpSessionState oSession = System.Web.HttpContext.Current.Session;
            if (ValrariaSession.AbMaster == null)
            {
                return null;
            }

            string sLogin = (string)oSession["loginString"];
            AddressBookMaster abMaster = ValrariaSession.AbMaster;
            SalesProcessAccess salesProcessAccess = abMaster.CreateSalesProcessAccess(sLogin);

            if (!string.IsNullOrEmpty(salesProcessKey))
            {
                SalesProcessStageList stageList = salesProcessAccess.ReadSalesProcessStages(salesProcessKey);

                foreach (SalesProcessStage item in stageList)
                {
                    // A search needs the stage's opportunity search key. Any other use gets the
                    // stage record key. Only 1 counts as a search; every other value is treated as
                    // not a search.
                    if (isSearch == 1)
                    {
                        oStageList.Add(item.Description.Value, item.OpportunitySearchKey);
                    }
                    else
                    {
                        oStageList.Add(item.Description.Value, item.Key);
                    }
                }
            }

            return oStageList;
        }

        #endregion ajax service

        #region Web Form Designer generated code

        /// <summary>
        /// Raises the Init event
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data</param>
        protected override void OnInit(EventArgs e)
        {
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
        
        /// <summary>
        /// Registers the search postback for event validation
        /// </summary>
        /// <param name="writer">An HtmlTextWriter that represents the output stream to render HTML content on the client</param>
        protected override void Render(HtmlTextWriter writer)
        {
		    // This registers the "JavaScript" postback argument so event validation accepts the
		    // client-side search postback.
		    ClientScript.RegisterForEventValidation("idOppSearchDone", "JavaScript");
			base.Render(writer);
        }

        #endregion
    } // TDefault
}
