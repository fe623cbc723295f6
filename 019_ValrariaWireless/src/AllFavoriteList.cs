using System;
using System.Collections;
using System.Web.UI.MobileControls;
using Valraria.Data;
using Valraria.Web;
using RenvaZa;
using System.Data;
using System.Data.SqlClient;

namespace Valraria.Wireless
{
	/// <summary>
	/// Lists the favorite lists the current user may view.
	/// </summary>
	public class AllFavoriteList : MaxWirelessPage
	{
		#region Private member variables

		private UserAccess pUserAccess;
		private FavoriteListAccess oFavoriteListAccess;
		private StrResourceMgr m_StrMgr = null;

		#endregion

		#region Page controls

		protected System.Collections.ArrayList FavListList;
		protected System.Web.UI.HtmlControls.HtmlForm formAllFav;
		
		// Used as replacements for page strings
		protected String interfaceStringAllFavoriteList = "";

		// Used for populating hidden field for result redirects...
		protected String strResultPath = "";

		#endregion
		
		#region Event handlers

		// Page initialization
		protected void Page_Load(System.Object sender, System.EventArgs e) 
		{
			// check the session whether it is okay
			SessionManagement.CheckAccess(this);

			// Create the AbMaster so we can connect and read tables
			string login = SessionManagement.LoginString(this);
			// The connection objects must exist before SetInterfaceStrings and
			// PopulateFavoriteList, which both use them or the session they rely on.
			AbMaster = ValrariaSession.AbMaster;
			CurrentUser = SessionManagement.CurrentUser(this);
			pUserAccess = AbMaster.CreateUserAccess(login);
			oFavoriteListAccess = AbMaster.CreateFavoriteListAccess(login);

			// Set the strings after establishing connection
			SetInterfaceStrings();

			// Set indicator to correct link session variable for back link.  Prevents infinite redirect looping.
			BackLinkManagement.setBackLinkUrl(this, "blAllFavPage");

			// Clear AddressBook Details back link...
			BackLinkManagement.Clear(this, "blABDetailsPage");

			// Set the strings after establishing connection
			SetInterfaceStrings();

			// Assign to variables for populating page links
			stringBackUrl = BackLinkManagement.BackUrl;

			// Populate the list
			PopulateFavoriteList();

			// Change back link depending on which module we're returning to
			if (SessionManagement.GetSessionItem(this,"__flag_favorite_master__") != null)
			if (SessionManagement.GetSessionItem(this,"__flag_favorite_master__").ToString() == "AB")
			{
				// Dynamically change back link - make sure it's not being redirected from AB
				String strABResult = SessionManagement.ValidateRedirect(Request.QueryString["redirectFromAB"]);
                
				// Return to AB TDefault.aspx
				strResultPath = strNavABUrl;
				// A validated redirect value is carried back on the link so the module page knows
				// it came from here; with none the plain module page is used.
				if (strABResult != null && strABResult.Length > 0)
				{
					stringBackUrl = strAppPath + "/Content/ABook/TDefault.aspx?" + "redirectFromAB" + "=" + strABResult;
				}
				else
				{
					stringBackUrl = strAppPath + "/Content/ABook/TDefault.aspx";
				}
			}
			else
			if (SessionManagement.GetSessionItem(this,"__flag_favorite_master__").ToString() == "OPP")
			{
				// Dynamically change back link - make sure it's not being redirected from OPP
				String strOPPResult = SessionManagement.ValidateRedirect(Request.QueryString["redirectFromOPP"]);
                
				// Return to OPP TDefault.aspx
				strResultPath = strNavOppUrl;
				// Same rule as the address book branch, with the opportunities module and its own
				// query key.
				if (strOPPResult != null && strOPPResult.Length > 0)
				{
					stringBackUrl = strAppPath + "/Content/Opportunities/TDefault.aspx?" + "redirectFromOPP" + "=" + strOPPResult;
				}
				else
				{
					stringBackUrl = strAppPath + "/Content/Opportunities/TDefault.aspx";
				}
			}
			else
			if (SessionManagement.GetSessionItem(this,"__flag_favorite_master__").ToString() == "CS")
			{
				// Dynamically change back link - make sure it's not being redirected from CS
				String strCSResult = Valraria.Wireless.SessionManagement.ValidateRedirect(Request.QueryString["redirectFromCS"]);
                
				// Return to CS TDefault.aspx
				strResultPath = strNavCSUrl;
				// Same rule again for support cases; any other flag value leaves the back link
				// from BackLinkManagement unchanged.
				if (strCSResult != null && strCSResult.Length > 0)
				{
					stringBackUrl = strAppPath + "/Content/CSCases/TDefault.aspx?" + "redirectFromCS" + "=" + strCSResult;
				}
				else
				{
					stringBackUrl = strAppPath + "/Content/CSCases/TDefault.aspx";
				}
			}
		}
		
		/// <summary>
		/// Populate page strings
		/// </summary>
		private void SetInterfaceStrings() 
		{
			m_StrMgr = (StrResourceMgr)Session["StringResourceManager"];
			interfaceStringAllFavoriteList = m_StrMgr.GetString(-1, "GEN_TXT_ALL_FAVORITE_LIST", true);
			// Databind here...
			this.DataBind();
		}
				
		//This function will populate the listing on this page
		private void PopulateFavoriteList()
		{
			// Holds the user's own key plus every group key, so owner and read-access values can
			// be matched against any of them.
			ArrayList lAllUserKeys = new ArrayList();
			lAllUserKeys.Add(CurrentUser.Key);

			//Groups
			GroupList lGroupList = pUserAccess.ReadGroupList(CurrentUser);
			foreach (Group lgroup in lGroupList)
				lAllUserKeys.Add(lgroup.Key);

			// fvList stays empty unless the session flag is AB, OPP or CS.
			System.Collections.CollectionBase fvList = new FavoriteListList();
			if (Convert.ToString(SessionManagement.GetSessionItem(this,"__flag_favorite_master__")) == "AB")
			{
				fvList = this.oFavoriteListAccess.ReadList(Search.KEY(new AbEntry().Key));
			}
			else if (Convert.ToString(SessionManagement.GetSessionItem(this,"__flag_favorite_master__")) == "OPP")
			{
				fvList = this.oFavoriteListAccess.ReadList(Search.KEY(new Opportunity().Key));
			}
			else if (Convert.ToString(SessionManagement.GetSessionItem(this,"__flag_favorite_master__")) == "CS")
			{
				fvList = this.oFavoriteListAccess.ReadList(Search.KEY(new CSCase().Key));
			}
			#region Sorting List
			// Sorting happens before filtering, so the shown entries keep the comparer's order.
			fvList = SortFavoriteListList((FavoriteListList)fvList);
			#endregion

			//Remove the items that this user can't read
			FavListList = new ArrayList();
			for (int i = 0; i < fvList.Count; i++)
			{
				FavoriteList lFavoriteList = ((FavoriteListList)fvList)[i];

				//owner check: the owner of the item must either be current user or group user belongs to
				bool lHasViewRightsOnOwner =
					CurrentUser.Rights.AllowModifyOtherUsersPrivateEntries.Value ||
					lAllUserKeys.Contains(lFavoriteList.Owner.Value) ||
					lFavoriteList.Owner.Value == "";
				bool lHasViewRightsOnReadAccess = lAllUserKeys.Contains(lFavoriteList.ReadAccess.Value) ||
					lFavoriteList.ReadAccess.Value == "";

				if (!lHasViewRightsOnOwner && !lHasViewRightsOnReadAccess)
				{
					// Removing at i shifts later items down one place, so i is stepped back to
					// visit the item that now sits at i. Count is re-read each pass, so the loop
					// ends correctly as the list shrinks.
					fvList.RemoveAt(i);
					i--;
				}
				else
				{
					// Each entry is stored as the id, a space, then the display name, e.g. id 12
					// and name "Top" gives "12 Top".
					string s = lFavoriteList.FavoriteListId + " " + lFavoriteList.DisplayName;
					FavListList.Add(s);
				}
			}
		}

		private FavoriteListList SortFavoriteListList(FavoriteListList fList)
		{
			// Copies into an ArrayList so the comparer can sort it, then rebuilds a
			// FavoriteListList in the sorted order.
			System.Collections.ArrayList fFavoriteListAListList = new System.Collections.ArrayList(fList);
			fFavoriteListAListList.Sort(new RenvaZa.Comparers.FavoriteListComparer());

			FavoriteListList outList = new FavoriteListList();
			for (int i=0; i<fFavoriteListAListList.Count; i++)
			{
				outList.Add((FavoriteList)fFavoriteListAListList[i]);
			}
			return outList;
		}
		
		#endregion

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

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}


		#endregion

		
	}
}
