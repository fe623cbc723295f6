/*
 * Shows a mobile list of opportunities found by a search string. The search comes from the query
 * string (favorite list, search catalog or key) or from the last search kept in session under
 * "__opp_srchstr". Page_Load checks read rights, loads the user's startup options and passes a
 * search string to DisplaySearchResults. That method checks the match count against a configured
 * cap, picks a column setup, reads a DataTable view, sorts it and fills headerList and
 * displayList. When nothing can be shown, the reason is stored in redirectToSearch, and the end of
 * Page_Load uses it with the startup options to redirect or to run a saved catalog or favorite
 * search.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Diagnostics;
using Valraria.Data;
using Valraria.Authentication;
using RenvaZa;
using Valraria.Web;

namespace Valraria.Wireless.Content.Opportunities
{
	public class TSearchResultsTable : Valraria.Wireless.MaxWirelessPage
	{
        /// <summary>
        /// Default column setup name passed to ColumnSetupSelection.Get when no column setup key
        /// comes from the user's config setting.
        /// </summary>
        private const string DEFAULT_OPPORTUNITY_COLUMNSETUP = "*Default Opportunity View";
		/// <summary>
		/// Filled in DisplaySearchResults with one ArrayList per result row: the URL-encoded key, a
		/// status icon URL, then an HTML-encoded text/value pair for each data column pair.
		/// </summary>
		protected System.Collections.ArrayList displayList = new System.Collections.ArrayList();
		protected System.Collections.ArrayList headerList = new System.Collections.ArrayList();
		protected string errorMsg = "";
		protected string strTitle = "";
		protected string strSearch = "";
		protected string interfaceStringStartupOption = string.Empty;
		protected string strStartupOptionUrl = string.Empty;
		protected string interfaceStringType = "";
		protected string interfaceStringSearchBasicFields = "";
		protected string interfaceStringFavoriteList = "";
		protected string interfaceStringCategoryList = "";
		protected string interfaceStringSettings = "";
		protected string strSearchPageUrl = "";
		protected string strActionUrl = "";
		protected string strSettingsUrl = "";

		/// <summary>
		/// Status codes matched by the integer overload of oppImageUrl; UPDATED and IN_PROGRESS
		/// have no case there and get the default "inprogress" icon.
		/// </summary>
		public const int OPPORTUNITY_NEW = 0;		
		public const int OPPORTUNITY_UPDATED = 1;
		public const int OPPORTUNITY_IN_PROGRESS = 2;
		public const int OPPORTUNITY_WON = 3;
		public const int OPPORTUNITY_LOST = 4;
		public const int OPPORTUNITY_ABANDONED = 5;
		public const int OPPORTUNITY_SUSPENDED = 6;
		
		
		/// <summary>
		/// Key from the oppKey query value; DisplaySearchResults appends it to the results and ORs
		/// it into the stored session search when it is not already among the matches.
		/// </summary>
		protected string oppKeyToAdd = "";

		private RenvaZa.StrResourceMgr m_StrMgr;

		protected bool hideSearch;

		protected global::Wireless.UserControls.Overlay idOverlay;

		/// <summary>
		/// -1 means no redirect; 0 means there was nothing to search, 1 means too many results, 2
		/// means nothing found. Page_Load sends the value on as redirectFromOPP.
		/// </summary>
		private int redirectToSearch = -1;
		
		/// <summary>
		/// May be replaced by the user's stored sort setting before the view is sorted.
		/// </summary>
		protected bool SortDirection = true;   // Ascending
		/// <summary>
		/// Index into the column setup, not the DataTable; DisplaySearchResults maps it to data
		/// column SortColumnIndex * 2 + 2.
		/// </summary>
		protected int SortColumnIndex = 0;
		protected string oppColumnSetupKey = "";

		/// <summary>
		/// Page load
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// get the string resource manager to localize the content
			m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];
			SessionManagement.CheckAccess(this);			

			strTitle = m_StrMgr.GetString(-1, "GEN_PORTAL_OPPS", true);
			// Trailing colons are trimmed from the localized label.
			strSearch = m_StrMgr.GetString(-1, "MNU_TXT_ACTIONS", true).TrimEnd(@":".ToCharArray());
			interfaceStringType = m_StrMgr.GetString(-1, "FLD_OPP_STATUS", true);
			interfaceStringSearchBasicFields = m_StrMgr.GetString(-1, "GEN_SEARCH_BASIC_FIELDS", true);
            interfaceStringFavoriteList = m_StrMgr.GetString(-1, "MNU_TXT_RETRIEVE_FAVORITE_LIST", true);
            interfaceStringCategoryList = m_StrMgr.GetString(-1, "MNU_TXT_RETRIEVE_CATALOG_LIST", true);
			interfaceStringSettings = interfaceStringSettings = m_StrMgr.GetString(-1, "GEN_TXT_COLUMN_SETUP", true);
			interfaceStringStartupOption = m_StrMgr.GetString(-1, "GEN_TXT_STARTUP_OPTION", true);

			//Check permissions
			Valraria.Data.User cu = SessionManagement.CurrentUser(this);
			// Without the read right the search is hidden and an access-denied message is set, and
			// Page_Load returns before any search or redirect runs.
			if (!cu.Rights.OpportunityRead.Value)
			{
				hideSearch = true;
				stringBackUrl = BackLinkManagement.BackUrl;
				errorMsg =
					string.Format(m_StrMgr.GetString(-1, "MSG_ACCESS_DENIED_MESSAGE", true),
					m_StrMgr.GetString(-1, "GEN_OPP_VIEW", true));
				return;
			}


			// When the request comes back from the startup option flow, the startup keys stay
			// empty and the redirect block at the end is skipped too.
			if (!string.Equals(Request.QueryString["isFromStartup"],"true"))
			{
				GetStartupOptionList();
			}

			//if add a new opportunity, then this function will add the opp key to the
			//search string and return the opportunity list.
			if (Request.QueryString["oppKey"] != null)
			{
				oppKeyToAdd = Request.QueryString["oppKey"];
			}


			// Only the first present source runs, in this order: FavoriteSearch, CatalogsSearch,
			// key, then the stored session search.
			if (Request.QueryString["FavoriteSearch"] != null)
			{
				SetFavoriteSearch(Request.QueryString["FavoriteSearch"]);
			}
			else if (Request.QueryString["CatalogsSearch"] != null)
			{
				SetCatlogSearch(Request.QueryString["CatalogsSearch"]);
			}
			else
				if (Request.QueryString["key"] != null)
				{
					BackLinkManagement.Clear(this, "blOppDetailsPage");
					BackLinkManagement.setBackLinkUrl(this, "blOppSearchResultsPage");

					// The key search is stored in the session, before the results merge a newly
					// added key into it, so a later visit without parameters reruns it.
					string s = Search.KEY(Request.QueryString["key"].ToString());
					Session.Add("__opp_srchstr", s);
					DisplaySearchResults(s);
				}
				else if (Session["__opp_srchstr"] != null)
				{
					BackLinkManagement.Clear(this, "blOppDetailsPage");
					BackLinkManagement.setBackLinkUrl(this, "blOppSearchResultsPage");

					DisplaySearchResults((string) Session["__opp_srchstr"]);
				}
				else
				{

					// this is a result of adding a new opportunity
					// or the URL is invalid.

					if (oppKeyToAdd.Length > 0)
					{
						string search = Search.KEY(oppKeyToAdd);
						Session["__opp_srchstr"] = search;
						DisplaySearchResults(search);
					}
					else
					{
						redirectToSearch = 0;
					}

					BackLinkManagement.Clear(this, "blOppDetailsPage");
					BackLinkManagement.setBackLinkUrl(this, "blOppSearchResultsPage");
				}
			stringBackUrl = BackLinkManagement.BackUrl;
			strSearchPageUrl = strAppPath + @"/Content/Opportunities/TDefault.aspx";
            strSettingsUrl = strAppPath + @"/Content/Common/TSettings.aspx?type=OPP";
			strStartupOptionUrl = strAppPath + @"/Content/Common/TStartupOption.aspx?type=OPP";


			// For 1 or 2 this always redirects to the search page. For 0 with a startup option, a
			// saved catalog search wins, then a favorite search, then the search screen if that is
			// the option; any other option leaves the page with an empty list. Without a startup
			// option, 0 redirects.
			if (redirectToSearch > -1 && !string.Equals(Request.QueryString["isFromStartup"], "true"))
			{
				if (!string.IsNullOrEmpty(strSelectStartupOptionKey) && redirectToSearch == 0)
				{
					if (!string.IsNullOrEmpty(strSelectRetrieveSaveSearchKey))
					{
						// These calls run DisplaySearchResults again and can set redirectToSearch
						// again, but the redirect check is not repeated afterwards.
						SetCatlogSearch(strSelectRetrieveSaveSearchKey);
					}
					else if (!string.IsNullOrEmpty(strSelectRetrieveFavSearchKey))
					{
						SetFavoriteSearch(strSelectRetrieveFavSearchKey);
					}
					else if (strSelectStartupOptionKey == CaseStatus.StartupKey.OppSearchScreen.ToString())
					{
						Valraria.Wireless.Redirection.MobileRedirect(this, UrlManagement.OpportunityDefaultUrl() + "?redirectFromOPP=" + redirectToSearch);
					}
				}
				else
				{
					Valraria.Wireless.Redirection.MobileRedirect(this, UrlManagement.OpportunityDefaultUrl() + "?redirectFromOPP=" + redirectToSearch);
				}
			}
		}

		/// <summary>
		/// fkey is a numeric favorite list type id that is converted to a key and searched as
		/// "FLIST(key)". Any exception, such as a non-numeric fkey in Int32.Parse, is swallowed and
		/// leaves no results and redirectToSearch unchanged.
		/// </summary>
		private void SetFavoriteSearch(string fkey)
		{
			BackLinkManagement.Clear(this, "blOppDetailsPage");
			BackLinkManagement.setBackLinkUrl(this, "blOppSearchResultsPage");
			try
			{
				fkey = FavoriteList.ConvertTypeIdToKey(Int32.Parse(fkey));
				Session.Add("__opp_srchstr", "FLIST(" + fkey + ")");
				DisplaySearchResults("FLIST(" + fkey + ")");
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Looks the catalog up by its id and acts only on exactly one match. A catalog that needs
		/// prompted values redirects to the prompt dialog with its key; otherwise its full search
		/// string is stored and displayed. No match, several matches or an exception do nothing.
		/// </summary>
		private void SetCatlogSearch(string catKey)
		{
			BackLinkManagement.Clear(this, "blOppDetailsPage");
			BackLinkManagement.setBackLinkUrl(this, "blOppSearchResultsPage");

			Valraria.Data.AddressBookMaster abMaster = ValrariaSession.AbMaster;
			Valraria.Data.SearchCatalogAccess scAccess = abMaster.CreateSearchCatalogAccess(SessionManagement.LoginString(this));
			try
			{
				Valraria.Data.SearchCatalogList lstSc = scAccess.ReadList(MxSearchString.MakeEQ("SEARCHCATALOGID", catKey));
				if (lstSc.Count == 1)
				{
					Valraria.Data.SearchCatalog sc = lstSc[0];
					if (MaxData.DoesSearchCatalogNeedPromptForValues(sc))
					{
						string url = strAppPath + @"/mvc/Dialogs/SearchCatalogPromptForValues";
						url += "?key=" + sc.Key + "&module=opp&fromAllCategories=false&RedirectFrom=" + 0;
						Valraria.Wireless.Redirection.MobileRedirect(this, url);
					}
					else
					{
						string ss = scAccess.ReadFullSearchString(sc.Key);
						Session.Add("__opp_srchstr", ss);
						DisplaySearchResults(ss);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Takes three entries by position: 0 is the startup option key, 1 the saved catalog search
		/// key and 2 the favorite list key. The redirect block in Page_Load reads them.
		/// </summary>
		private void GetStartupOptionList()
		{
			Valraria.Data.User cu = Session["__cu"] as Valraria.Data.User;
			ArrayList retList = MaxData.GetStartupOptionList(cu, this.AbMaster, this.LoginString, "Mobile OPP StartupOption", "OPP");
			strSelectStartupOptionKey = retList[0].ToString();
			strSelectRetrieveSaveSearchKey = retList[1].ToString();
			strSelectRetrieveFavSearchKey = retList[2].ToString();
		}


		private void DisplaySearchResults(string SearchString)
		{
			// Used as the cap only if reading the configured maximum throws.
			int max = 200;
			string debug = "";
            bool skipOneRecordList = false;

			Valraria.Data.AddressBookMaster abMaster = ValrariaSession.AbMaster;
			Valraria.Data.OpportunityAccess oppAccess = abMaster.CreateOpportunityAccess(SessionManagement.LoginString(this));
			Valraria.Data.ColumnSetupAccess csAccess = abMaster.CreateColumnSetupAccess(SessionManagement.LoginString(this));
			oppColumnSetupKey = SessionManagement.GetOpportunityColumnSetupKey(this);
			ColumnList csList = new ColumnList();
			DataTable dtOpportunities = new DataTable();

			try
			{
                Valraria.Data.ConfigSettingAccess confAccess = abMaster.CreateConfigSettingAccess(this.LoginString);
				max = MaxData.MaxNumEntriesReturns(confAccess);
				// A configured maximum of 0 is treated as no limit by using 1000000.
				if (max == 0) max = 1000000;
			}
			catch (Exception ex)
			{
				debug += string.Format("Exception on JavaAppKey! {0}. ", ex.Message);
			}
			try
			{
				// Convert.ToBoolean returns false for a missing key; a value that cannot be parsed
				// throws and is caught, so skipOneRecordList stays false.
				skipOneRecordList = Convert.ToBoolean(ConfigurationSettings.AppSettings["SkipOneRecordList"]);
			}
			catch
			{
				// if the SkipOneRecordList key is not found on the App.config, then we will use the default value false
			}

			debug += string.Format("MaxRecords set to {0}. ", max);

			// One more row than max is requested so an overflow can be seen. With max 200, 201
			// returned rows give the over-limit error and redirectToSearch 1, and the method
			// returns before any columns are read.
			Valraria.Data.OpportunityList oppList = oppAccess.ReadList(SearchString, max + 1);
			if (oppList.Count == max + 1)
			{
				errorMsg = string.Format(m_StrMgr.GetString(-1, "MSG_SEARCH_RESULT_OVERLIMIT", true), max)
					+ " " + m_StrMgr.GetString(-1, "MSG_SEARCH_RESULT_OVERLIMIT_ADMIN", true);
				redirectToSearch = 1;
				return;
			}

			// Rewrites the search as an explicit key list; keys A and B give ",KEY(A),KEY(B)", and
			// Substring(1) drops the leading comma to make "OR(KEY(A),KEY(B))".
			if (oppList.Count > 0)
			{
				SearchString = "";
				bool AlreadyContain = false;

				// With no key to add, the key counts as already present, so nothing is appended.
				if (oppKeyToAdd.Length == 0)
					AlreadyContain = true;

				foreach (Opportunity o in oppList)
				{
					SearchString += string.Format(",KEY({0})", o.Key);

					if (oppKeyToAdd.Length > 0 && o.Key == oppKeyToAdd)
						AlreadyContain = true;
				}

				if (!AlreadyContain)
				{
					oppKeyToAdd = Server.UrlDecode(oppKeyToAdd);
					// Only when GetObjectType returns 3 is the key appended, both to this list and
					// to the stored session search through Search.OR, so later reruns include it.
					if (ObjectType.GetObjectType(oppKeyToAdd) == 3)
					{
						SearchString += string.Format(",KEY({0})", oppKeyToAdd);
						string search = Search.KEY(oppKeyToAdd);

						string currentSearch = Session["__opp_srchstr"].ToString();
						currentSearch = Search.OR(currentSearch, search);
						Session["__opp_srchstr"] = currentSearch;
					}
				}

				SearchString = "OR(" + SearchString.Substring(1) + ")" ;
			}
			else
			{
				// With zero matches, the view search becomes the stored search ORed with the added
				// key, when the key passes the same type check.
				oppKeyToAdd = Server.UrlDecode(oppKeyToAdd);
				if (ObjectType.GetObjectType(oppKeyToAdd) == 3)
				{
					SearchString = string.Format(",KEY({0})", oppKeyToAdd);
					SearchString = "LIST(" + SearchString + ")";

					string search = Search.KEY(oppKeyToAdd);

					string currentSearch = Session["__opp_srchstr"].ToString();
					currentSearch = Search.OR(currentSearch, search);
					Session["__opp_srchstr"] = currentSearch;
					SearchString = currentSearch;
				}
			}

			try
			{
                Valraria.Data.ConfigSettingAccess confAccess = abMaster.CreateConfigSettingAccess(this.LoginString);
				// A per-user "Mobile Opp Column Setup" setting takes priority over the available
				// column setups.
				Valraria.Data.ConfigSetting csConfSetting = confAccess.GetConfigSetting(
					"", CurrentUser.UserId.Value, "Mobile Opp Column Setup", "ColKey");
				if (csConfSetting != null)
				{
					oppColumnSetupKey = csConfSetting.StringValue.Value;
				}
				else
				{



					ColumnSetupList csList2 = csAccess.ReadOpportunityColumnSetupList();
					if (csList2.Count == 0)
					{
						errorMsg = m_StrMgr.GetString(-1, "MSG_WARN_COLUMN_SETUP_NO_AVAILABLE", true);
						return;
					}


					ColumnSetupSelection selection = new ColumnSetupSelection(this.Session,abMaster,this.LoginString,CurrentUser);
					// Uses the selection's stored or default setup; if that is empty, the first
					// setup with a non-empty key is taken.
					oppColumnSetupKey = selection.Get(ColumnSetupSelection.Grid.Opportunity,DEFAULT_OPPORTUNITY_COLUMNSETUP);



					if (oppColumnSetupKey == null || oppColumnSetupKey.Length == 0)
					{
						foreach (ColumnSetup cs in csList2)
						{
							if (cs.Key != null && cs.Key.Length > 0)
							{
								oppColumnSetupKey = cs.Key;
								break;
							}
						}
					}
				}
				//Load selected columns
				try
				{
					// A failure here leaves csList empty, which leads to the fallback below.
					csList = csAccess.ReadColumnList(oppColumnSetupKey,true);
				}
				catch (Exception)
				{
					//just continue and load default if no columns is loaded
				}


				// The fallback ignores the configured key and uses the selection; if that still
				// gives no columns, a warning is set and the method returns.
				if (csList == null || csList.Count <= 0)
				{
					ColumnSetupSelection selection = new ColumnSetupSelection(this.Session,abMaster,this.LoginString,CurrentUser);
					oppColumnSetupKey = selection.Get(ColumnSetupSelection.Grid.Opportunity,DEFAULT_OPPORTUNITY_COLUMNSETUP);
					if (!String.IsNullOrEmpty(oppColumnSetupKey))
					{
						csList = csAccess.ReadColumnList(oppColumnSetupKey,true);
					}
					if (csList == null || csList.Count <= 0)
					{
						errorMsg = m_StrMgr.GetString(-1, "MSG_WARN_COLUMN_SETUP_NO_AVAILABLE", true);
						return;
					}
				}

				// Adds one header per column, in csList order.
				foreach (Valraria.Data.Column col in csList.Values)
				{
					string temp =  col.Text.ToString();
					headerList.Add(col.Header.Value);
				}
				Trace.Write("Column setup read.");

				// Reads max + 5 rows so that more than max can be detected below. Any exception in
				// this block is swallowed; dtOpportunities stays an empty table and the page
				// reports nothing found with redirectToSearch 2.
				dtOpportunities = csAccess.ReadOpportunityView(oppColumnSetupKey, SearchString, max + 5,MaxData.GetPortalCultureString(),MaxData.GetUsersAndGroupsHashForGrids(this, csAccess));
                Trace.Write("Entries read.");
			}
			catch
			{
			}
			// logging debug stuff

			debug += string.Format(m_StrMgr.GetString(-1, "MSG_SEARCH_NUM_OF_RECORD", true), dtOpportunities.Rows.Count);

			// With DoDebug on, the event source is created if missing and the debug text (cap,
			// config exceptions, row count) is written to the event log.
			if (ConfigurationSettings.AppSettings["DoDebug"] != null && Convert.ToBoolean(ConfigurationSettings.AppSettings["DoDebug"]))
			{
				string sourceName = "ValrariaWireless";
				if (!(EventLog.SourceExists(sourceName)))
					EventLog.CreateEventSource(sourceName, sourceName);
            
				EventLog myLog = new EventLog();
				myLog.Source = sourceName;
				myLog.WriteEntry(debug, EventLogEntryType.Information);
			}

			string strFoundAndLimited = "";
			// Picks the count message: none, one, or the formatted count. It is used only in the
			// over-limit error.
			if (dtOpportunities.Rows.Count == 0)
			{
				strFoundAndLimited = m_StrMgr.GetString(-1, "MSG_STR_OPP_FOUND_NOTHING", true);
			}
			else if (1 == dtOpportunities.Rows.Count)
			{
				strFoundAndLimited = m_StrMgr.GetString(-1, "MSG_STR_OPP_FOUND_ONE", true);
			}
			else
			{
				strFoundAndLimited = string.Format(m_StrMgr.GetString(-1, "MSG_STR_OPP_FOUND_RECS", true), dtOpportunities.Rows.Count);
			}

			// More rows than max: the error is set, redirectToSearch becomes 1 and displayList
			// stays empty.
			if (dtOpportunities.Rows.Count > max)
			{
				errorMsg = strFoundAndLimited + string.Format(m_StrMgr.GetString(-1, "MSG_STR_OPP_CANT_DISPLAY", true) +
					m_StrMgr.GetString(-1, "MSG_STR_OPP_CANT_DISPLAY_HINT", true), max);
				redirectToSearch = 1;
			}
			else
			{
				strTitle = m_StrMgr.GetString(-1, "GEN_PORTAL_OPPS", true) + " (0)";
				if (dtOpportunities.Rows.Count > 0)
				{
					// A single row with SkipOneRecordList set redirects to Details, passing the
					// first column as the key.
					if (dtOpportunities.Rows.Count == 1 && skipOneRecordList)
					{
						string url = "Details.aspx?key=" + Server.UrlEncode(dtOpportunities.Rows[0][0].ToString());
						Redirection.MobileRedirect(this, url);
					}
					Valraria.Data.ConfigSettingAccess confAccess = abMaster.CreateConfigSettingAccess(this.LoginString);
					SortSettings ss = SortSettingHelper.ReadColSetupSortSetting(confAccess, CurrentUser.Key, SortSettingHelper.ModuleType.Opportunity, this.oppColumnSetupKey, csList.Count);
					if (ss != null)
					{
						this.SortColumnIndex = ss.ColumnIndex;
						this.SortDirection = (ss.Order == SortSettings.SortOrder.Ascending ? true : false);
					}
					// Data columns are laid out as 0 key, 1 status type, then a pair per setup
					// column starting at 2, so sort index 1 maps to column 4. An index outside the
					// table leaves the view unsorted.
					if (SortColumnIndex * 2 + 2 < dtOpportunities.Columns.Count)
					{
						string sortExpression = dtOpportunities.Columns[SortColumnIndex * 2 + 2].ColumnName;
						sortExpression += " " + (!SortDirection ? "DESC" : "ASC");
						dtOpportunities.DefaultView.Sort = sortExpression;
					}
					strTitle = m_StrMgr.GetString(-1, "GEN_PORTAL_OPPS", true) + " (" + dtOpportunities.Rows.Count + ")";
					// Iterates DefaultView so rows come out in the sort order.
					foreach (DataRowView drv in dtOpportunities.DefaultView)
					{
						ArrayList NewErrorsTable = new ArrayList();

						// A table with three or fewer columns adds an empty list for each row.
						if (dtOpportunities.Columns.Count > 3)
						{
							string strFirstColumn = drv[0].ToString();
							string strSecondColumn = drv[1].ToString();
							NewErrorsTable.Add(Server.UrlEncode(strFirstColumn));
							NewErrorsTable.Add(oppImageUrl(strSecondColumn));

							for (int i = 2; i < drv.Row.ItemArray.Length; i += 2)
							{
								string t = drv[i].ToString();
								string d = drv[i + 1].ToString();

								// A second value equal to the first (case-sensitive) is blanked so
								// it is not shown twice.
								if (string.Compare(t, d, false) == 0)
								{
									d = "";
								}

								// Line breaks become <br /> only after encoding; replacing them
								// first would encode the tag as text.
								NewErrorsTable.Add(Server.HtmlEncode(t).Replace("\r\n", "<br />"));
								NewErrorsTable.Add(Server.HtmlEncode(d));
							}
						}

						displayList.Add(NewErrorsTable);
					}
				}
				else
				{
					errorMsg = m_StrMgr.GetString(-1, "MSG_STR_OPP_FOUND_NOTHING", true);
					redirectToSearch = 2;
				}
			}
		}

		/// <summary>
		/// Exact, case-sensitive name match. Names not listed, such as updated or in-progress ones,
		/// get "inprogress"; "Opportunity_Won" gives "images/ico_won.gif".
		/// </summary>
		private static string oppImageUrl(string type)
		{
			string status = "";
			if (type.CompareTo("Opportunity_New") == 0)
				status = "new";
			else if (type.CompareTo("Opportunity_Won") == 0)
				status = "won";
			else if (type.CompareTo("Opportunity_Lost") == 0)
				status = "lost";
			else if (type.CompareTo("Opportunity_Abandoned") == 0)
				status = "abandoned";
			else if (type.CompareTo("Opportunity_Suspended") == 0)
				status = "suspended";
			else
				status = "inprogress";

			return ("images/ico_" + status.ToLower() + ".gif");
		}


		/// <summary>
		/// Maps the status constants to PNG icons; OPPORTUNITY_WON (3) gives
		/// "images/ico_status_won_ipho.png".
		/// </summary>
		private static string oppImageUrl(int type)
		{
			string status = "";

			switch (type)
			{
				case OPPORTUNITY_NEW:
					status = "new";
					break;
				case OPPORTUNITY_WON:
					status = "won";
					break;
				case OPPORTUNITY_LOST:
					status = "lost";
					break;
				case OPPORTUNITY_ABANDONED:
					status = "abandoned";
					break;
				case OPPORTUNITY_SUSPENDED:
					status = "suspended";
					break;
				default:
					status = "inprogress";
					break;
			}

			return ("images/ico_status_" + status.ToLower() + "_ipho" +".png");
		}



		#region Web Form Designer generated code
		/// <summary>
		/// Runs InitializeComponent before base.OnInit.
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
		/// <summary>
		/// Filled by GetStartupOptionList; they stay empty when the request has isFromStartup=true.
		/// </summary>
		protected string strSelectStartupOptionKey = string.Empty;
		protected string strSelectRetrieveSaveSearchKey = string.Empty;
		protected string strSelectRetrieveFavSearchKey = string.Empty;
	}
}
