/*
 * Serves the mobile address book landing page, offering a quick search and the user's own favorite
 * lists and saved searches. Page_Load reads the session's user and access objects and loads
 * localized text. It then checks rights and either runs a search on a script postback or fills the
 * favorite and catalog lists. DoAbSearch and the static DoAjaxAbSearch share
 * ConstructSearchString, and both store the result in the session under "__ab_srchstr". DoAbSearch
 * then redirects to a results page, while the web method returns "" for a stored search or null
 * otherwise. PopulateFavoriteList must run before PopulateCatgoriesList, because it fills arrList,
 * which the catalog filter reads.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Valraria.Data;
using Valraria.Web;
using RenvaZa;
using Valraria.Authentication;

namespace Valraria.Wireless.Content.ABook
{
    /// <summary>
    /// Relies on MaxWirelessPage.OnLoad to set strAppPath, isTablet, keyEnterEvent and strNavABUrl,
    /// which it does before calling the base OnLoad that raises Load.
    /// </summary>
    public class TDefault : MaxWirelessPage
    {
        private UserAccess			pUserAccess;
        private FavoriteListAccess  oFavoriteListAccess;
        private SearchCatalogAccess oCatalogAccess;
        private StrResourceMgr		m_StrMgr;
        /// <summary>
        /// Holds the current user's key followed by the key of each group the user belongs to. Both
        /// list filters match owners and read access against it.
        /// </summary>
        private ArrayList			arrList;

        //These variables are accessible in the ASPX page
        protected ArrayList ABListList;
        /// <summary>
        /// Each element is itself an ArrayList of four strings: a key or id, the display name,
        /// "True" or "False" for whether the search prompts for values, and the validated redirect
        /// value or "".
        /// </summary>
        protected ArrayList CatListList;
        /// <summary>
        /// Set to true when the user lacks the right to insert address book entries.
        /// </summary>
        protected bool hideAdd = false;

        protected string interfaceStringABook = "";
        protected string interfaceStringAddNewCo = "";
        protected string interfaceStringAddNewInd = "";

        protected string interfaceStringSearchABook = "";
        protected string interfaceStringSearchBy = "";
        protected string interfaceStringSearchFor = "";
        protected string interfaceStringMatching = "";
        protected string interfaceStringCompany = "";
        protected string interfaceStringCompanies = "";
        protected string interfaceStringIndividual = "";
        protected string interfaceStringContact = "";
        protected string interfaceStringShowPhoneNum = "";
        protected string interfaceStringSearch = "";

        protected string interfaceStringFavoriteList = "";
        protected string interfaceStringCategoryList = "";
        protected string interfaceStringMyFavoriteList = "";
        protected string interfaceStringAllFavoriteList = "";
        protected string interfaceStringMyCategoryList = "";
        protected string interfaceStringAllCategoryList = "";
        protected string interfaceStringAddABEntry = "";
        protected string msgStringNoFavList = "";
        protected string msgStringNoCatelogList = "";

        protected string interfaceStringSearchBasicFields = "";
        protected string strActions = "";
        protected string interfaceStringCancel = "";
        protected string interfaceStringLastName = "";
        protected string interfaceStringFisrtName = "";
        protected string interfaceStringPhone = "";
        protected string interfaceStringEmail = "";
        protected string interfaceStringCity = "";
        protected string interfaceStringProvince = "";
        protected string interfaceStringPostcode = "";
        protected string interfaceStringAddressLine1 = "";

        protected string strErrorEmptySearchText = "";
        protected string strErrorNoFindMatchSelect = "";

        protected global::Wireless.UserControls.Overlay idOverlay;
		protected System.Web.UI.HtmlControls.HtmlAnchor abSearchBtn1;
		protected System.Web.UI.HtmlControls.HtmlAnchor abSearchBtn2;
		
		protected HtmlInputText textSearchfor;

		protected HtmlInputCheckBox ichkCompany;
		protected HtmlInputCheckBox ichkIndividual;
		protected HtmlInputCheckBox ichkContact;
        protected HtmlInputHidden textSelectSeachBy;

        /// <summary>
        /// Counts every list that survives the rights filter, including lists created by other
        /// users, so it can exceed the number of entries shown.
        /// </summary>
        protected string strSizeAllFavList = "";
        protected string strSizeAllCatList = "";
        protected string warningMsg = "";

        protected string strAddCompanyUrl = "";
        protected string strAddIndividualUrl = "";

        protected string strRedirectFromAB = "";
        protected string strActionUrl = "";

        protected string abDefaultUrl = "";

        /// <summary>
        /// Stays "" unless the query string carries one of the three accepted values.
        /// </summary>
        protected string searchType = "";

        #region Web Form Designer generated code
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

        override protected void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
        #endregion

        private void SetInterfaceStrings()
        {
            // A missing resource manager in the session makes the first GetString call below
            // throw.
            m_StrMgr						= (StrResourceMgr)Session["StringResourceManager"];
            interfaceStringABook			= m_StrMgr.GetString(-1, "GEN_PORTAL_ABOOK", true) + " - " + m_StrMgr.GetString(-1, "GEN_TXT_SEARCH", true);
            interfaceStringAddNewCo			= m_StrMgr.GetString(-1, "GEN_ABOOK_ADD_NEW_CO", true);
            interfaceStringAddNewInd		= m_StrMgr.GetString(-1, "GEN_ABOOK_ADD_NEW_INDIVIDUAL", true);
            interfaceStringSearchABook		= m_StrMgr.GetString(-1, "GEN_ABOOK_SEARCH_ABOOK", true);
            interfaceStringSearchBy			= m_StrMgr.GetString(-1, "GEN_ABOOK_SEARCH_BY", true);
            interfaceStringSearchFor		= m_StrMgr.GetString(-1, "GEN_ABOOK_SEARCH_FOR", true);
            interfaceStringMatching			= m_StrMgr.GetString(-1, "GEN_ABOOK_MATCHING", true);
            interfaceStringCompanies		= m_StrMgr.GetString(-1, "GEN_ABOOK_COMPANIES", true);
            interfaceStringCompany			= m_StrMgr.GetString(-1, "GEN_ABOOK_COMPANY", true);
            interfaceStringIndividual		= m_StrMgr.GetString(-1, "GEN_ABOOK_INDIVIDUALS", true);
            interfaceStringContact			= m_StrMgr.GetString(-1, "GEN_ABOOK_CONTACTS", true);
            interfaceStringShowPhoneNum		= m_StrMgr.GetString(-1, "GEN_ABOOK_SHOW_PHONE_NUM", true);
            interfaceStringSearch			= m_StrMgr.GetString(-1, "GEN_TXT_SEARCH", true);
            interfaceStringFavoriteList		= m_StrMgr.GetString(-1, "MNU_TXT_RETRIEVE_FAVORITE_LIST", true);
            interfaceStringCategoryList		= m_StrMgr.GetString(-1, "MNU_TXT_RETRIEVE_CATALOG_LIST", true);
            interfaceStringMyFavoriteList	= m_StrMgr.GetString(-1, "GEN_TXT_MY_FAVORITE_LIST", true);
            interfaceStringAllFavoriteList	= m_StrMgr.GetString(-1, "GEN_TXT_ALL_FAVORITE_LIST", true);
            interfaceStringMyCategoryList	= m_StrMgr.GetString(-1, "GEN_TXT_MY_CATALOG_LIST", true);
            interfaceStringAllCategoryList	= m_StrMgr.GetString(-1, "GEN_TXT_ALL_CATALOG_LIST", true);
            interfaceStringAddABEntry		= m_StrMgr.GetString(-1, "GEN_TITLE_ADD_AB_ENTRY", true);
            interfaceStringSearchBasicFields = m_StrMgr.GetString(-1, "GEN_SEARCH_BASIC_FIELDS", true);
            interfaceStringLastName			= m_StrMgr.GetString(-1, "GEN_ABOOK_LAST_NAME", true);
            interfaceStringFisrtName		= m_StrMgr.GetString(-1, "GEN_ABOOK_FIRST_NAME", true);
            interfaceStringPhone			= m_StrMgr.GetString(-1, "GEN_ABOOK_PHONE_NUMBER", true);
            interfaceStringEmail			= m_StrMgr.GetString(-1, "GEN_ABOOK_EMAIL_ADDRESS", true);
            interfaceStringCity				= m_StrMgr.GetString(-1, "GEN_TXT_CITY", true);
            interfaceStringProvince			= m_StrMgr.GetString(-1, "GEN_TXT_STATE_PROVINCE", true);
            interfaceStringPostcode			= m_StrMgr.GetString(-1, "GEN_ZIP_POST_CODE", true);
            interfaceStringAddressLine1		= m_StrMgr.GetString(-1, "FLD_ABOOK_ADDR_LINE_1", true);
            msgStringNoFavList				= m_StrMgr.GetString(-1, "MSG_NO_AB_FAVORITE_LIST", true);
            msgStringNoCatelogList			= m_StrMgr.GetString(-1, "MSG_NO_AB_CATALOG_LIST", true);
            interfaceStringCancel			= m_StrMgr.GetString(-1, "GEN_TXT_CANCEL", true);
            // Each single quote gets a backslash in front of it, so the message can sit inside a
            // single-quoted JavaScript string.
            strErrorEmptySearchText			= m_StrMgr.GetString(-1, "MSG_ERROR_SEARCH_EMPTY_FIELD", true).Replace("'", "\\'");
            strErrorNoFindMatchSelect		= m_StrMgr.GetString(-1, "MSG_NO_FIND_MATCH_SELECT", true).Replace("'", "\\'");
            // Strips trailing colons, so "Actions:" becomes "Actions".
            strActions						= m_StrMgr.GetString(-1, "MNU_TXT_ACTIONS", true).TrimEnd(":".ToCharArray());
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            Trace.IsEnabled					= false;
            string strLoginString			= SessionManagement.LoginString(this);
            AbMaster						= ValrariaSession.AbMaster;
            CurrentUser						= SessionManagement.CurrentUser(this);
            // The access objects for users, favorite lists and saved searches are built from the
            // login string read just above.
            pUserAccess						= AbMaster.CreateUserAccess(strLoginString);
            oFavoriteListAccess				= AbMaster.CreateFavoriteListAccess(strLoginString);
            oCatalogAccess					= AbMaster.CreateSearchCatalogAccess(strLoginString);

            SetInterfaceStrings();
            // Registers this page as the back target and clears the back links of the results,
            // details and all-lists pages, so navigation restarts from here.
            BackLinkManagement.setBackLinkUrl(this, "blABDefaultPage");

            BackLinkManagement.Clear(this, "blABSearchResultsPage");
            BackLinkManagement.Clear(this, "blABDetailsPage");
            BackLinkManagement.Clear(this, "blAllFavPage");
            BackLinkManagement.Clear(this, "blAllCatPage");

            // keyEnterEvent is "onkeyup", or "onkeypress" when the base page detected an iOS user
            // agent.
            textSearchfor.Attributes.Add(keyEnterEvent, "submitonenter(event,this)");

            // Without read rights the user is sent to the no-rights page and nothing below runs,
            // including DataBind.
            if (!(SessionManagement.CurrentUser(this)).Rights.AbEntryRead.Value)
            {
                UrlManagement.NoRights(this, m_StrMgr.GetString(-1, "MSG_ABOOK_VIEW_ENTRIES", true));
                return;
            }

            if (!(SessionManagement.CurrentUser(this)).Rights.AbEntryInsert.Value)
            {
                hideAdd = true;
            }

            //if the PostBack is from JavaScript
            if (IsPostBack && Request[postEventArgumentID] == "JavaScript")
            {
                // On this path the lists are not populated, so ABListList and CatListList stay
                // null.
                DoAbSearch();
            }
            else
            {
                //search was not sent from Javascript
                PopulateFavoriteList();
                // Must follow PopulateFavoriteList, which builds the arrList used here for
                // filtering.
                PopulateCatgoriesList();
            }

			// Wrapped in double quotes so it can be dropped straight into script as a string
			// literal naming the DoAjaxAbSearch web method.
			abDefaultUrl			= "\"" + strAppPath + UrlManagement.AbEntryDefaultUrl() + "/DoAjaxAbSearch\"";
            stringBackUrl			= strNavABUrl;
            strActionUrl			= strAppPath + "/Content/ABook/TSearchResultAction.aspx";
            // Marks the address book as the source for pages that read this session flag.
            SessionManagement.SetSessionItem(this, "__flag_favorite_master__", "AB");
            strAddCompanyUrl        = strAppPath + "/Content/ABook/TModifyDetailsCompany.aspx?fromList=AB";
			strAddIndividualUrl		= strAppPath + "/Content/ABook/TModifyDetailsIndividual.aspx?fromList=AB";

            // Runs before searchType, strRedirectFromAB and warningMsg are assigned below.
            this.DataBind();

			if (Request.QueryString["searchType"] != null)
            {
				string tmpType				= Request.QueryString["searchType"];
                // Only "fav", "saved" and "basic" are accepted; any other value leaves searchType
                // empty.
                if ((tmpType == "fav") || (tmpType == "saved") || (tmpType == "basic"))
                {
					searchType				= tmpType;
                }
            }

            // A non-null value means the user was redirected here, and the back link then points
            // to the portal navigation page. "0", "1" and "2" pick the warning; other values set
            // no message.
            strRedirectFromAB					= SessionManagement.ValidateRedirect(Request.QueryString["redirectFromAB"]);
            if (strRedirectFromAB != null)
            {
                stringBackUrl						= strAppPath + "/TPortNav.aspx";
                if (strRedirectFromAB == "0")
                {
                    warningMsg						= m_StrMgr.GetString(-1, "MSG_PERFORM_SEARCH_RETRIEVE_ENTRIES", true);
                }
                else if (strRedirectFromAB == "1")
                {
                    try
                    {
                        ConfigSettingAccess configAccess = AbMaster.CreateConfigSettingAccess(strLoginString);
                        // A limit of 0 is shown as 1000000, so a configured 0 yields the overlimit
                        // text with 1000000 in its placeholder. Any exception is swallowed. If the
                        // second lookup fails, warningMsg keeps only the first sentence.
                        int maxNumEntriesReturns = MaxData.MaxNumEntriesReturns(configAccess);
                        if (maxNumEntriesReturns == 0)
                        {
                            maxNumEntriesReturns = 1000000;
                        }
                        warningMsg = String.Format(m_StrMgr.GetString(-1, "MSG_SEARCH_RESULT_OVERLIMIT", true), maxNumEntriesReturns);
                        warningMsg += " " + m_StrMgr.GetString(-1, "MSG_SEARCH_RESULT_OVERLIMIT_ADMIN", true);
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (strRedirectFromAB == "2")
                {
                    try
                    {
                        warningMsg = m_StrMgr.GetString(-1, "MSG_SEARCH_NO_RESULT", true);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Reads every favorite list for address book entries and sorts it. It then drops each list
        /// whose owner and read access both fail: the owner test passes with the modify-others
        /// right, an owner in arrList, or an empty owner. The read test passes when read access is
        /// in arrList or empty.
        /// </summary>
        private void PopulateFavoriteList()
        {
            arrList					= new ArrayList();
            arrList.Add(CurrentUser.Key);
            GroupList gList			= pUserAccess.ReadGroupList(CurrentUser);
            foreach (Group group in gList)
            {
                arrList.Add(group.Key);
            }
            //read favorite list
            FavoriteListList fList	= oFavoriteListAccess.ReadList(Search.KEY((new AbEntry()).Key));
            //set sizeAllFavList
            fList					= SortFavoriteListList(fList);
            for (int i = 0; i < fList.Count; i++)
            {
                FavoriteList fav	= fList[i];
                bool modParty		= ((CurrentUser.Rights.AllowModifyOtherUsersPrivateEntries.Value) || (arrList.Contains(fav.Owner.Value)) || fav.Owner.Value == "");
                bool readGroup		= (arrList.Contains(fav.ReadAccess.Value) || fav.ReadAccess.Value == "");
                if (!(modParty) && !(readGroup))
                {
                    // The decrement makes the loop examine the item that slid into the removed
                    // slot. Removing index 2 sets i to 1, and the increment brings it back to 2,
                    // now the former index 3.
                    fList.RemoveAt(i--);
                }
            }
            strSizeAllFavList		= fList.Count.ToString();
            // ABListList for displaying favorite list
            ABListList				= new ArrayList();
            foreach (FavoriteList fav in fList)
            {
                // Only lists created by the current user are shown, each as its id, a space and
                // the HTML-encoded display name.
                if (CurrentUser.Key == fav.Creator.Value)
                {
                    string favStr	= fav.FavoriteListId + " " + Server.HtmlEncode(fav.DisplayName);
                    ABListList.Add(favStr);
                }
            }
        }

        /// <summary>
        /// Applies the same owner and read-access filter as the favorite lists, using the arrList
        /// filled there.
        /// </summary>
        private void PopulateCatgoriesList()
        {
            SearchCatalogList list  = oCatalogAccess.ReadList(Search.KEY((new AbEntry()).Key));
            list                    = SortCategoriesListList(list);
            for (int i = 0; i < list.Count; i++)
            {
                SearchCatalog cat   = list[i];
                bool modParty       = ((CurrentUser.Rights.AllowModifyOtherUsersPrivateEntries.Value) || (arrList.Contains(cat.Owner.Value)) || cat.Owner.Value == "");
                bool readGroup      = (arrList.Contains(cat.ReadAccess.Value) || cat.ReadAccess.Value == "");
                if (!(modParty) && !(readGroup))
                {
                    list.RemoveAt(i--);
                }
            }
            strSizeAllCatList = list.Count.ToString();
            // CatListList for displaying category list
            CatListList = new ArrayList();
			string tmpStrRedirect		= SessionManagement.ValidateRedirect(Request.QueryString["redirectFromAB"]);
            foreach (SearchCatalog cat in list)
            {
                // The "*LAST SEARCH" entry is excluded case-insensitively through ToUpper.
                if (CurrentUser.Key == cat.Creator.Value && cat.DisplayName.ToUpper() != "*LAST SEARCH")
                {
                    ArrayList tmpArr = new ArrayList();
					// Searches that prompt for values carry their Key and "True"; the others carry
					// SearchCatalogId and "False".
					if (MaxData.DoesSearchCatalogNeedPromptForValues(cat))
					{
						tmpArr.Add(cat.Key);
						tmpArr.Add(cat.DisplayName);
						tmpArr.Add(true.ToString());
					}
					else
					{
						tmpArr.Add(cat.SearchCatalogId.ToString());
						tmpArr.Add(cat.DisplayName);
						tmpArr.Add(false.ToString());
					}

                    // The redirect value is validated once before the loop and appended to every
                    // row, or "" when absent or empty.
                    if (tmpStrRedirect != null && tmpStrRedirect.Length > 0)
                    {
                        tmpArr.Add(tmpStrRedirect);
                    }
                    else
                    {
                        tmpArr.Add("");
                    }

					CatListList.Add(tmpArr);
                }
            }
        }

        /// <summary>
        /// Sorts a copy in an ArrayList with the comparer and rebuilds a new FavoriteListList in
        /// that order. The list passed in is not reordered.
        /// </summary>
        private FavoriteListList SortFavoriteListList(FavoriteListList fList)
        {
            RenvaZa.Comparers.FavoriteListComparer comparer = new RenvaZa.Comparers.FavoriteListComparer();
            ArrayList list = new ArrayList(fList);
            list.Sort(comparer);
            FavoriteListList sortList = new FavoriteListList();
            for (int i = 0; i < list.Count; i++)
            {
                sortList.Add((FavoriteList)list[i]);
            }
            return sortList;
        }

        private SearchCatalogList SortCategoriesListList(SearchCatalogList fList)
        {
            Wireless.Comparers.CategoriesListComparer comparer = new Wireless.Comparers.CategoriesListComparer();
            ArrayList list = new ArrayList(fList);
            list.Sort(comparer);
            SearchCatalogList sortList = new SearchCatalogList();
            for (int i = 0; i < list.Count; i++)
            {
                sortList.Add((SearchCatalog)list[i]);
            }
            return sortList;
        }

        /// <summary>
        /// Reads the posted form controls. An empty search string causes no redirect, so the page
        /// renders without populated lists.
        /// </summary>
        private void DoAbSearch()
        {
            string srchBy,srchFor;
            FindMatchingSet fmSet   = new FindMatchingSet();
            srchFor = textSearchfor.Value;
            srchBy = textSelectSeachBy.Value;
            fmSet.fmCompany         = ichkCompany.Checked;
            fmSet.fmIndividual      = ichkIndividual.Checked;
            fmSet.fmContact         = ichkContact.Checked;
            
            string srchStr          = ConstructSearchString(srchBy, srchFor, fmSet);
            if (srchStr.CompareTo(String.Empty) != 0)
            {
                // The results page reads the search from this session key; the previous contact
                // search is removed from the session.
                Session.Add("__ab_srchstr", srchStr);
                // reset contact search for cleanning
                Session.Remove("__ab_contactsearch");

                // Tablet sessions go to the table layout of the results page.
                if (isTablet)
                {
                    Redirection.MobileRedirect(this, "Content/ABook/TSearchResultsTable.aspx");
                }
                else
                {
                    Redirection.MobileRedirect(this, "Content/ABook/TSearchResults.aspx");
                }
            }
        }

        /// <summary>
        /// Turns the user's text into a LIKE pattern on SearchBy, combined with the entry-type
        /// filter, or returns "" when the text is empty or fmSet yields an empty filter.
        /// </summary>
        private static string ConstructSearchString(string SearchBy, string SearchFor, FindMatchingSet fmSet)
        {
            if (SearchFor.CompareTo(String.Empty) == 0)
            {
                return "";
            }

            // Phone searches always get a leading "%" and turn "*" into "%". "555*12" becomes
            // "%555%12" and "555" becomes "%555".
            if (SearchBy == "Phones")
            {
                if (SearchFor.IndexOf("*") > -1)
                {
                    SearchFor = SearchFor.Replace("*", "%");
                }
                SearchFor = "%" + SearchFor;
            }
            else
            {
                // Other fields turn "*" into "%" when the text has a wildcard. "s*th" becomes
                // "s%th", "50%" stays unchanged, and "smi" becomes "smi%".
                if ((SearchFor.IndexOf("*") > -1) || (SearchFor.IndexOf("%") > -1))
                {
                    SearchFor = SearchFor.Replace("*", "%");
                }
                else
                {
                    SearchFor = SearchFor + "%";
                }
            }

            string fmString			= fmSet.SearchString();
            string likeString		= Search.LIKE(SearchBy, SearchFor);
            // The LIKE string is built first but discarded when no entry type produces a filter.
            if (fmString.CompareTo(String.Empty) == 0)
            {
                return "";
            }
            return Search.AND(likeString, fmString);
        }
        /// <summary>
        /// Server-side handler that takes the same search path as the JavaScript postback.
        /// </summary>
        protected void performABSearch(object sender, System.EventArgs e)
        {
            DoAbSearch();
        }

        /// <summary>
        /// Script-callable search: a checkbox argument counts as checked only when it is "1".
        /// Returns null when the session has no AbMaster or the search is empty, and "" once the
        /// search is stored; it never redirects.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string DoAjaxAbSearch(string searchFor, string selectSeachBy, string chkCompany, string chkIndividual, string chkContact)
        {
            FindMatchingSet fmSet   = new FindMatchingSet();
            fmSet.fmCompany         = (chkCompany == "1");
            fmSet.fmIndividual      = (chkIndividual == "1");
            fmSet.fmContact         = (chkContact == "1");

            string _searchFor       = searchFor;
            string _searchBy        = selectSeachBy;

            string srchStr          = ConstructSearchString(_searchBy, _searchFor, fmSet);

            System.Web.SessionState.HttpSessionState Session = System.Web.HttpContext.Current.Session;
            // The session check comes after the search string is built but before anything is
            // written to the session.
            if (ValrariaSession.AbMaster == null)
            {
                return null;
            }

            if (srchStr.CompareTo(String.Empty) != 0)
            {
                Session.Add("__ab_srchstr", srchStr);
                // reset contact search for cleanning
                Session.Remove("__ab_contactsearch");
                
                return "";
            }
            
            return null;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // RegisterForEventValidation is allowed only during Render. It registers
            // "idABSearchDone" with the argument "JavaScript", so the postback Page_Load tests for
            // passes event validation.
            ClientScript.RegisterForEventValidation("idABSearchDone", "JavaScript");
            base.Render(writer);
        }
    }
}
