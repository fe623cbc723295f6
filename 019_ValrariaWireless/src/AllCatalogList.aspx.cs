/*
 * Shows the saved search catalogs for the record type picked by the session flag
 * "__flag_favorite_master__" ("AB", "OPP" or "CS"). Page_Load builds the user and catalog access
 * objects from the login string, binds the localized title, then PopulateCatalogList fills
 * CatListList with one row per catalog the user may see, sorted by SortCatalogListList. After
 * that, the same flag picks strResultPath and a back URL to that module's default page, carrying
 * any redirect value from the query string. When the flag is missing or has another value, the
 * catalog list stays empty and the back URL comes from BackLinkManagement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Valraria.Data;
using Valraria.Wireless;

namespace Valraria.Wireless
{
	/// <summary>
	/// Catalog List Screen
	/// </summary>
	public class AllCatalogList : MaxWirelessPage
	{
		/// <summary>
		/// Created fresh on every load from the session login string: this one supplies the current
		/// user's groups and oCatalogListAccess supplies the catalogs.
		/// </summary>
		private UserAccess pUserAccess;
		private SearchCatalogAccess  oCatalogListAccess;
		
		private RenvaZa.StrResourceMgr m_StrMgr;

		/// <summary>
		/// ArrayList for catalog list item
		/// </summary>
		protected ArrayList CatListList;

		protected HtmlForm formAllFav;

		protected string interfaceStringAllCatalogList = "";
		/// <summary>
		/// Navigation URL of the module chosen by the session flag; it stays empty when the flag is
		/// missing or unrecognised.
		/// </summary>
		protected string strResultPath = "";
		
		/// <summary>
		/// Page Load function
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			// Runs before any session value is read, so the rest of the load works on a session
			// that has passed the access check.
			Valraria.Wireless.SessionManagement.CheckAccess(this);

			string loginString = SessionManagement.LoginString(this);
			AbMaster = Valraria.Web.ValrariaSession.AbMaster;

			CurrentUser = SessionManagement.CurrentUser(this);
			pUserAccess = AbMaster.CreateUserAccess(loginString);
			oCatalogListAccess = AbMaster.CreateSearchCatalogAccess(loginString);
			
			SetInterfaceStrings();

			BackLinkManagement.setBackLinkUrl(this, "blAllCatPage");
			BackLinkManagement.Clear(this, "blABDetailsPage");

			SetInterfaceStrings();
			stringBackUrl = BackLinkManagement.BackUrl;

			PopulateCatalogList();

			// Each branch runs ValidateRedirect on its own query parameter and appends the result
			// to the back URL only when it is non-empty; a null or empty result leaves the plain
			// TDefault.aspx URL.
			if(SessionManagement.GetSessionItem(this, "__flag_favorite_master__") != null)
			{
				if(SessionManagement.GetSessionItem(this, "__flag_favorite_master__").ToString() == "AB")
				{
					string sRurl = SessionManagement.ValidateRedirect(Request.QueryString["redirectFromAB"]);
					strResultPath = strNavABUrl;

					if(sRurl != null && sRurl.Length > 0) 
					{
						stringBackUrl = strAppPath + "/Content/ABook/TDefault.aspx?redirectFromAB=" + sRurl;
					}
					else
					{
						stringBackUrl = strAppPath + "/Content/ABook/TDefault.aspx";
					}
				}
				else if(SessionManagement.GetSessionItem(this, "__flag_favorite_master__").ToString() == "OPP")
				{
					string sRurl = SessionManagement.ValidateRedirect(Request.QueryString["redirectFromOPP"]);
					strResultPath = strNavOppUrl;
					
					if(sRurl != null && sRurl.Length > 0) 
					{
						stringBackUrl = strAppPath + "/Content/Opportunities/TDefault.aspx?redirectFromOPP=" + sRurl;
					}
					else
					{
						stringBackUrl = strAppPath + "/Content/Opportunities/TDefault.aspx";
					}
				}
				else if(SessionManagement.GetSessionItem(this, "__flag_favorite_master__").ToString() == "CS")
				{
					string sRurl = SessionManagement.ValidateRedirect(Request.QueryString["redirectFromCS"]);
					strResultPath = strNavCSUrl;
					
					if(sRurl != null && sRurl.Length > 0) 
					{
						stringBackUrl = strAppPath + "/Content/CSCases/TDefault.aspx?redirectFromCS=" + sRurl;
					}
					else
					{
						stringBackUrl = strAppPath + "/Content/CSCases/TDefault.aspx";
					}
				}
			}
		}

		private void SetInterfaceStrings()
		{
			m_StrMgr = (RenvaZa.StrResourceMgr)Session["StringResourceManager"];
			interfaceStringAllCatalogList = m_StrMgr.GetString(-1, "GEN_TXT_ALL_CATALOG_LIST", true) ;
			
			DataBind();
		}
		/// <summary>
		/// Populates the list of the catalog to be displayed in the screen
		/// </summary>
		private void PopulateCatalogList()
		{
			// Keys that count as "the current user" in the access checks below: the user's own key
			// followed by the key of every group the user belongs to.
			ArrayList lst = new ArrayList();
			lst.Add(CurrentUser.Key);

			GroupList groupList = pUserAccess.ReadGroupList(CurrentUser);
			
			foreach(Group grp in groupList)
			{
				lst.Add(grp.Key);
			}

			SearchCatalogList searchCatalogs = new SearchCatalogList();

			// Convert.ToString turns a missing session item into an empty string, so no branch
			// matches and searchCatalogs stays the empty list created above.
			if (Convert.ToString(SessionManagement.GetSessionItem(this, "__flag_favorite_master__")) == "AB")
			{
				searchCatalogs = oCatalogListAccess.ReadList(Search.KEY(new AbEntry().Key));
			}
			else if (Convert.ToString(SessionManagement.GetSessionItem(this, "__flag_favorite_master__")) == "OPP")
			{
				searchCatalogs = oCatalogListAccess.ReadList(Search.KEY(new Opportunity().Key));
			}
			else if (Convert.ToString(SessionManagement.GetSessionItem(this, "__flag_favorite_master__")) == "CS")
			{
				searchCatalogs = oCatalogListAccess.ReadList(Search.KEY(new CSCase().Key));
			}

			// Sort based on the caption.
			searchCatalogs = SortCatalogListList(searchCatalogs);

			// Each row is an ArrayList of four strings: the catalog id, the display name, "True"
			// or "False" from bool.ToString telling whether the search prompts for values, and the
			// redirect query fragment.
			CatListList = new ArrayList();

			// Only the first redirect parameter present is used (AB, then OPP, then CS); for
			// example redirectFromOPP=X gives "&RedirectFrom=" followed by the validated X.
			string sRedirectFromURL = "";
			if(Request.QueryString["redirectFromAB"] != null) sRedirectFromURL = "&RedirectFrom=" + SessionManagement.ValidateRedirect(Request.QueryString["redirectFromAB"]);
			else if (Request.QueryString["redirectFromOPP"] != null) sRedirectFromURL = "&RedirectFrom=" + SessionManagement.ValidateRedirect(Request.QueryString["redirectFromOPP"]);
			else if (Request.QueryString["redirectFromCS"] != null) sRedirectFromURL = "&RedirectFrom=" + SessionManagement.ValidateRedirect(Request.QueryString["redirectFromCS"]);

			// The bound is re-read on every pass because rows are removed from searchCatalogs
			// inside the loop.
			for( int i=0; i<searchCatalogs.Count; i++) 
			{
				SearchCatalog oCurSearchCatalog = searchCatalogs[i];

				// An empty Owner counts as open to everyone, and the right to modify other users'
				// private entries overrides ownership altogether.
				bool hasNoOwnershipAccess = (
						!CurrentUser.Rights.AllowModifyOtherUsersPrivateEntries.Value
						&& !lst.Contains(oCurSearchCatalog.Owner.Value)
						&& oCurSearchCatalog.Owner.Value != "");

				bool hasNoReadAccess = (
						!lst.Contains(oCurSearchCatalog.ReadAccess.Value)
						&& oCurSearchCatalog.ReadAccess.Value != "");

				// A catalog is hidden only when both checks fail. For example, Owner "U2" and
				// ReadAccess "G5", seen by a user in group G5 without the modify right: ownership
				// fails but read access passes, so the row is kept. On removal, i-- makes the next
				// pass look at the item that moved into slot i.
				if( hasNoOwnershipAccess && hasNoReadAccess)
				{
					searchCatalogs.RemoveAt(i);
					i--;
					continue;
				}

				// The comparison uses ToUpper, so any casing of "*last search" is left out of the
				// rows, although it stays in searchCatalogs.
				if(oCurSearchCatalog.DisplayName.ToUpper() != "*LAST SEARCH")
				{
					ArrayList sItem = new ArrayList();

					// A catalog that prompts for values is identified by its Key; any other
					// catalog is identified by its SearchCatalogId.
					if(MaxData.DoesSearchCatalogNeedPromptForValues(oCurSearchCatalog)) 
					{
						sItem.Add(oCurSearchCatalog.Key);
						sItem.Add(oCurSearchCatalog.DisplayName);
						sItem.Add(true.ToString());
					}
					else
					{
						sItem.Add(oCurSearchCatalog.SearchCatalogId.ToString());
						sItem.Add(oCurSearchCatalog.DisplayName);
						sItem.Add(false.ToString());
					}

					sItem.Add(sRedirectFromURL);
					CatListList.Add(sItem);
				}
			}
		}

		// Sorts the Catalogs using the CategoriesListComparer class.
		private SearchCatalogList SortCatalogListList(SearchCatalogList fList)
		{
			// Copies the list into an ArrayList so it can be sorted with the comparer, then
			// rebuilds a SearchCatalogList in the sorted order; ArrayList.Sort is not stable, so
			// items the comparer rates as equal may change places.
			ArrayList list = new ArrayList(fList);
			list.Sort(new Valraria.Wireless.Comparers.CategoriesListComparer());

			SearchCatalogList cats = new SearchCatalogList();
			for (int i = 0; i < list.Count; i++)
			{
				cats.Add((SearchCatalog)list[i]);
			}
			
			return cats;
		}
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
		}
		#endregion

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}
	}
}
