using System;
using System.Linq;
using System.Collections;
using BridaTix;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
	public partial class AbEntryAccess : MxAbAccess
	{
		# region Default Startup View

		/// <summary>
		/// Called by the Max Exchange COM object which always sets the default
		/// view even when the module is blank.
		/// </summary>
		public void SaveDefaultStartupViewListFromThisSession(ArrayList listOfKeys)
		{
			BridaTix.IFavorites favoriteObject = m_pMaHost.CreateObject("BridaTix.Favorites", m_sLoginString) as IFavorites;
			FavoriteListAccess newFavoriteListAccess = new FavoriteListAccess(m_pMaHost, m_sLoginString);

			string userId = GetLoggedInUserId();

			try
			{
				// Clear out any existing items for this user
				favoriteObject.Clear();
				favoriteObject.Owner_Id = userId;
				favoriteObject.Description = "";
				favoriteObject.Related_To = 0;
				// Every favourite list for this user with an empty description and Related_To of
				// zero is deleted. This leaves at most one such session list after the new one is
				// inserted below.
				if (favoriteObject.Select(0))
				{
					do
					{
						FavoriteList doomedFavoriteList = new FavoriteList();
						// Rows that fail to read are skipped rather than aborting the delete loop.
						if (doomedFavoriteList.Read(favoriteObject))
						{
							newFavoriteListAccess.Delete(doomedFavoriteList.Key);
						}
					}
					while (favoriteObject.GetNext());
					favoriteObject.EndSelect();
				}

				// Create the Favorite

				FavoriteList newFavoriteList = new FavoriteList(new AbEntry().Key); //We have to use an AbEntry entry as the placeholder.
				newFavoriteList.Initialize(m_pMaHost, m_sLoginString, fieldNamesResource);

				newFavoriteList.Name.Value = "";
				string currentUserId = User.GetUserKeyFromId(GetLoggedInUserId());
				newFavoriteList.Owner.Value = currentUserId;
				newFavoriteList.ReadAccess.Value = currentUserId;
				
				newFavoriteListAccess.Insert(newFavoriteList); 

				// Add the entries to the list
				newFavoriteListAccess.AddEntriesToFavoriteList(newFavoriteList.Key, listOfKeys);

				// If the user's default startup view option is set to 'last list' then set the new favorite as the default view. (This is the behavior expected by the Max Exchange addin)
				if (DefaultStartupViewExists() && ReadDefaultStartupViewOption().CompareTo(ENHANCED_STARTUP_VIEW_OPTION_LASTLIST) == 0)
					SetDefaultStartupViewFavoriteList(newFavoriteList.Key);

				// Save the last list in the Users table so we can recall it later
				IUsers userdata = null;
				userdata = m_pMaHost.CreateObject("BridaTix.Users", m_sLoginString) as IUsers;
				try
				{
					userdata.Clear();
					userdata.User_Id = userId;
					// If the user row is not found, the last list is silently left unrecorded.
					if (userdata.Select(0))
					{
						// Only the numeric part of the list key is stored. int.Parse throws if
						// that value is not an integer, and the outer catch turns this into
						// MxMaAccessReadException.
						int favoriteListId = int.Parse(new MxKey(newFavoriteList.Key).Value);
						userdata.Client_List_Create_Id = favoriteListId;
						userdata.Update();
						userdata.EndSelect();
					}
				}
				catch (Exception ex)
				{
					// Failures are reported with the engine's last event description rather than
					// the caught exception.
					throw new MxMaAccessReadException(userdata.GetLastEventDesc());
				}
				MxAccess.ReleaseComObject(userdata);
			}
			catch (Exception ex)
			{
				throw new MxMaAccessReadException(favoriteObject.GetLastEventDesc());
			}
			MxAccess.ReleaseComObject(favoriteObject);
		}

		/// <summary>
		/// Returns the key of the FavoriteList which is holds the last list from the last main Valraria session.
		/// </summary>
		public string GetListFromLastMESession()
		{
			string favListKey = "";
			
			// Read the key for the last fav that was used
			IUsers userdata = null;
			userdata = m_pMaHost.CreateObject("BridaTix.Users", m_sLoginString) as IUsers;

			try
			{
				userdata.Clear();
				userdata.User_Id = GetLoggedInUserId();
				if (userdata.Select(0))
				{
					// When the user row is missing, this method returns an empty string. When the
					// row exists, a key is always built, even when the stored id is zero.
					int favoriteListId = userdata.Client_List_Create_Id;
					MxKey favoriteListKey = new MxKey();
					favoriteListKey.ObjectName = MxPartialKeys.FAVORITE_LIST_2;
					favoriteListKey.Value = Convert.ToString(favoriteListId);
					favListKey = favoriteListKey.ToString();
					userdata.EndSelect();
				}
			}
			catch (Exception ex)
			{
				throw new MxMaAccessReadException(userdata.GetLastEventDesc());
			}
			MxAccess.ReleaseComObject(userdata);

			return favListKey;
		}
		
		/// <summary>
		/// Called by the Max Exchange COM object which always sets the default
		/// view even when the module is blank.
		/// </summary>
		public void SetDefaultStartupViewListFromLastMESession()
		{
			string favoriteListKey = GetListFromLastMESession();

			// An empty key means no Users row was found for the current user, so the existing
			// startup setting is left unchanged.
			if (String.IsNullOrEmpty(favoriteListKey))
				return;

			SetDefaultStartupViewFavoriteList(favoriteListKey);
		}

		/// <summary>
		/// Called by the Max Exchange COM object which always sets the default
		/// view even when the module is blank.
		/// </summary>
		public string GetLastSearchCatalog()
		{
			string key = "";

			SearchCatalogAccess sca = new SearchCatalogAccess(m_pMaHost, m_sLoginString);
			sca.IgnoreDeletes = false;

			int relatedTo;
			string userKey = User.GetUserKeyFromId(GetLoggedInUserId());
			foreach (SearchCatalog sc in sca.ReadList("", 0))
				if (sc.Name.m_sValue.ToUpper() == LAST_SEARCH_CATALOG && sc.Owner.m_sValue.ToString() == userKey)
				{
					relatedTo = sc.RelatedTo.m_iValue;
					// Only catalogs related to contacts or organizations qualify. The first match
					// wins, so with duplicates the order of ReadList decides.
					if ((relatedTo == (int)RelatedTo.Contact) || (relatedTo == (int)RelatedTo.Organization))
					{
						key = sc.m_key.ToString();
						break;
					}
				}

			return key;
		}

		/// <summary>
		/// Called by the Max Exchange COM object which always sets the default
		/// view even when the module is blank.
		/// </summary>
		public void SetDefaultStartupViewLastSearchCatalog()
		{
			string searchCatalogKey = GetLastSearchCatalog();

			if (String.IsNullOrEmpty(searchCatalogKey))
				return;

			SetDefaultStartupViewSearchCatalog(searchCatalogKey);
		}

		/// <summary>
		/// Returns the key of the fav list which is the user's chosen default startup view
		/// </summary>
		public string ReadDefaultStartupViewFavoriteList()
		{
			string defaultStartupViewKey = "";

			//Get a Valraria ConfigSetting object to hold the Side Views setting.

			if (m_cfgSettingAccess == null)
			{
				m_cfgSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			}

			ConfigSettingList configItems = new ConfigSettingList();
			ConfigSetting defStartupView = new ConfigSetting();

			try
			{
				m_cfgSettingAccess.IgnoreDeletes = false;

				configItems = m_cfgSettingAccess.ReadList(
										MxSearchString.MakeAND(
												MxSearchString.MakeEQ(VERB_APPLICATIONCODE, ""),
												MxSearchString.MakeEQ(VERB_TASKCODE, GetLoggedInUserId()),
												MxSearchString.MakeEQ(VERB_KEY, "com")));
				
				m_cfgSettingAccess.IgnoreDeletes = true;

				// Indexing an empty result throws, and the catch then returns an empty key. "No
				// row" and "read failure" therefore look the same to callers.
				defStartupView = configItems[0];
			}
			catch
			{
				return defaultStartupViewKey;
			}

			// An empty string value means the setting row exists but holds no option.
			if (defStartupView.StringValue.m_sValue.Length > 0) //if there actually IS a setting for this user...
			{
				// VALUE_BOOL_TRUE in the string value marks favourite-list mode. The list id is
				// kept in the integer value of the same row.
				if (defStartupView.StringValue.m_sValue.CompareTo(VALUE_BOOL_TRUE) == 0)
				{
					//We have a custom default view AND it has been cached against the current user.
					int currentFavoriteID = defStartupView.IntegerValue.m_iValue;
					MxKey favoriteListKey = new MxKey();
					favoriteListKey.ObjectName = MxPartialKeys.FAVORITE_LIST_2;
					// For example, an integer value of 42 gives a key with object name
					// FAVORITE_LIST_2 and value "42".
					favoriteListKey.Value = System.Convert.ToString(currentFavoriteID);
					defaultStartupViewKey = favoriteListKey.ToString();
				}

				return defaultStartupViewKey;
			}

			return defaultStartupViewKey;
		}

		/// <summary>
		/// Sets the fav list's integer value in the HDB, flagged as the new custom default startup view
		/// </summary>
		public void SetDefaultStartupViewFavoriteList(string favoriteListKey)
		{
			if (String.IsNullOrEmpty(favoriteListKey))
				return;

			//Get a Valraria ConfigSetting object to hold the Side Views setting.

			if (m_cfgSettingAccess == null)
			{
				m_cfgSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			}

			ConfigSettingList configItems = new ConfigSettingList();
			ConfigSetting defStartupView = new ConfigSetting();

			// Try to get any existing generic config object for side views.
			try
			{
				m_cfgSettingAccess.IgnoreDeletes = false;

				configItems = m_cfgSettingAccess.ReadList(
										MxSearchString.MakeAND(
												MxSearchString.MakeEQ(VERB_APPLICATIONCODE, ""),
												MxSearchString.MakeEQ(VERB_TASKCODE, GetLoggedInUserId()),
												MxSearchString.MakeEQ(VERB_KEY, "com")));
				m_cfgSettingAccess.IgnoreDeletes = true;

				// If no row exists, the catch starts a new setting with no record id, so the write
				// below becomes an Insert.
				defStartupView = configItems[0];
			}
			//If the user isn't already cached, make this the first one.
			catch
			{
				defStartupView = new ConfigSetting();
			}

			// Write the new generic config object.
			defStartupView.ApplicationCode.Value = "";
			defStartupView.TaskCode.Value = GetLoggedInUserId();
			defStartupView.KeyCode.Value = "com";
			// The key must carry an integer value. A malformed key throws FormatException here,
			// outside any catch, and nothing is written.
			int currentFavoriteKey = int.Parse(new MxKey(favoriteListKey).Value);
			defStartupView.IntegerValue.m_iValue = currentFavoriteKey;
			defStartupView.StringValue.m_sValue = VALUE_BOOL_TRUE;

			//Write the custom default view Favorite List ID field out to the DB.
			try
			{
				int currentSettingsRecordId = defStartupView.RecordId.m_iValue;
				// A record id above zero means the row came from the database and is updated in
				// place. Zero means it is new and gets inserted.
				if (currentSettingsRecordId > 0)
				{
					m_cfgSettingAccess.Update(defStartupView);
				}
				else
				{
					m_cfgSettingAccess.Insert(defStartupView);
				}

			}
			catch
			{
				// If the Update or Insert throws, an Insert is attempted again. A second failure
				// propagates to the caller.
				m_cfgSettingAccess.Insert(defStartupView);
			}
		}

		/// <summary>
		/// Returns the key of the search catalog which is the user's chosen default startup view
		/// </summary>
		public string ReadDefaultStartupViewSearchCatalog()
		{
			string defaultStartupViewKey = "";

			//Get a Valraria ConfigSetting object to hold the Side Views setting.

			if (m_cfgSettingAccess == null)
			{
				m_cfgSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			}

			ConfigSettingList configItems = new ConfigSettingList();
			ConfigSetting defStartupView = new ConfigSetting();

			try
			{
				m_cfgSettingAccess.IgnoreDeletes = false;

				configItems = m_cfgSettingAccess.ReadList(
										MxSearchString.MakeAND(
												MxSearchString.MakeEQ(VERB_APPLICATIONCODE, ""),
												MxSearchString.MakeEQ(VERB_TASKCODE, GetLoggedInUserId()),
												MxSearchString.MakeEQ(VERB_KEY, "com")));
				m_cfgSettingAccess.IgnoreDeletes = true;

				defStartupView = configItems[0];
			}
			catch
			{
				return defaultStartupViewKey;
			}

			if (defStartupView.StringValue.m_sValue.Length > 0) //if there actually IS a setting for this user...
			{
				// ENHANCED_STARTUP_VIEW_OPTION_LASTSEARCH is stored as the string value itself,
				// unlike favourite mode, which stores VALUE_BOOL_TRUE.
				if (defStartupView.StringValue.m_sValue.CompareTo(ENHANCED_STARTUP_VIEW_OPTION_LASTSEARCH) == 0)
				{
					int currentSearchCatalogID = defStartupView.IntegerValue.m_iValue;
					MxKey searchCatalogKey = new MxKey();
					searchCatalogKey.ObjectName = MxPartialKeys.SEARCH_CATALOG_2;
					// Search catalog keys are composite. For example, an id of 42 becomes the
					// value "42," followed by CONTACT_2.
					searchCatalogKey.Value = System.Convert.ToString(currentSearchCatalogID) + "," + MxPartialKeys.CONTACT_2;
					defaultStartupViewKey = searchCatalogKey.ToString();
				}

				return defaultStartupViewKey;
			}

			return defaultStartupViewKey;
		}

		/// <summary>
		/// Sets the Search Catalog's integer value in the HDB, flagged as the new custom default startup view
		/// </summary>
		public void SetDefaultStartupViewSearchCatalog(string searchCatalogKey)
		{
			if (String.IsNullOrEmpty(searchCatalogKey))
				return;

			//Get a Valraria ConfigSetting object to hold the Side Views setting.

			if (m_cfgSettingAccess == null)
			{
				m_cfgSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			}

			ConfigSettingList configItems = new ConfigSettingList();
			ConfigSetting defStartupView = new ConfigSetting();

			// Try to get any existing config object for default search catalog.
			try
			{
				m_cfgSettingAccess.IgnoreDeletes = false;

				configItems = m_cfgSettingAccess.ReadList(
										MxSearchString.MakeAND(
												MxSearchString.MakeEQ(VERB_APPLICATIONCODE, ""),
												MxSearchString.MakeEQ(VERB_TASKCODE, GetLoggedInUserId()),
												MxSearchString.MakeEQ(VERB_KEY, "com")));
				m_cfgSettingAccess.IgnoreDeletes = true;

				defStartupView = configItems[0];
			}
			//If the user isn't already cached, make this the first one.
			catch
			{
				defStartupView = new ConfigSetting();
			}

			// Write the new default search catalog ID object.
			defStartupView.ApplicationCode.Value = "";
			defStartupView.TaskCode.Value = GetLoggedInUserId();
			defStartupView.KeyCode.Value = "com";
			// Value1 takes only the first part of the composite key. For "42," followed by
			// CONTACT_2, that part is 42, which is the integer stored.
			int currentSearchCatalogKeyID = int.Parse(new MxKey(searchCatalogKey).Value1);
			defStartupView.IntegerValue.m_iValue = currentSearchCatalogKeyID;
			// Writing the search option overwrites the same "com" row that favourite mode uses, so
			// only one startup view mode is kept per user.
			defStartupView.StringValue.m_sValue = ENHANCED_STARTUP_VIEW_OPTION_LASTSEARCH;

			//Write the custom default view Search Catalog ID field out to the DB.
			try
			{
				int currentSettingsRecordId = defStartupView.RecordId.m_iValue;
				if (currentSettingsRecordId > 0)
				{
					m_cfgSettingAccess.Update(defStartupView);
				}
				else
				{
					m_cfgSettingAccess.Insert(defStartupView);
				}

			}
			catch
			{
				m_cfgSettingAccess.Insert(defStartupView);
			}
		}

		/// <summary>
		/// Checks if we have the keys cached for the default startup view both in terms of what client list is loading
		/// as well as the config settings that tell us what startup view type is being used. Typically used when the
		/// user is about to close the app or log out. The reason this is done is to limit the amount of needless network
		/// traffic that would otherwise relate to reconstructing the default startup view between app launches 
		/// as per HSN-17360.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool DefaultStartupViewExists(User forUser)
		{
			bool defaultStartupViewExists = false;
			bool defaultStartupViewCached = false;

			if (m_cfgSettingAccess == null)
			{
				m_cfgSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			}

			ConfigSettingList configItems = new ConfigSettingList();
			ConfigSetting defStartupView = new ConfigSetting();

			try
			{
				m_cfgSettingAccess.IgnoreDeletes = false;
				configItems = m_cfgSettingAccess.ReadList(
								MxSearchString.MakeAND(
										MxSearchString.MakeEQ(VERB_APPLICATIONCODE, ""),
										//We must limit our search by username because this isn't cached on a per-user
										//basis within the config settings entity. In other words, this will always
										//search for the config settings for the user currently logged in who often
										//isn't the user whose astartup preferences are cached.
										MxSearchString.MakeEQ(VERB_TASKCODE, GetLoggedInUserId()),
										MxSearchString.MakeEQ(VERB_KEY, "com")));
				m_cfgSettingAccess.IgnoreDeletes = true;

				defStartupView = configItems[0];
			}
			catch
			{
				return false;
			}

			if (defStartupView.StringValue.m_sValue.Length > 0)
				defaultStartupViewExists = true;

			//Check if we have the defaut favlist view active and cached
			if (defStartupView.StringValue.m_sValue.CompareTo(VALUE_BOOL_TRUE) == 0)
			{
				int currentFavoriteID = defStartupView.IntegerValue.m_iValue;

				MxKey favoriteListKey = new MxKey();
				favoriteListKey.ObjectName = MxPartialKeys.FAVORITE_LIST_2;
				favoriteListKey.Value = System.Convert.ToString(currentFavoriteID);
				string defaultStartupViewKey = favoriteListKey.ToString();

				//Now that we know we even have a cached config setting value, let's check if it's
				//actually for the user starting up. But wait... the config settings aren't actually
				//limited in search by username as addressed above. Let's run the same search as above
				//with the further limitation of checking the username for the user 'supposedly' logged
				//in.
				try
				{
					m_cfgSettingAccess.IgnoreDeletes = false;
					// This runs the same filter, but with ENHANCED_STARTUP_VIEW_OPTION_LASTLIST as
					// the key code. If no row matches, indexing throws and the empty catch keeps
					// the earlier defStartupView.
					configItems = m_cfgSettingAccess.ReadList(
									MxSearchString.MakeAND(
											MxSearchString.MakeEQ(VERB_APPLICATIONCODE, ""),
											//First, let's ensure that we do indeed have settings for the user we ARE
											//caching. If this is empty, do not move forward.
											MxSearchString.MakeEQ(VERB_TASKCODE, GetLoggedInUserId()),
											//Finally, we need to check that we actually DO have list default '-' selected
											//which is the only reason we would need to run any of this code in the first
											//place. If we are using '-' and there are things cached, do not continue!
											MxSearchString.MakeEQ(VERB_KEY, ENHANCED_STARTUP_VIEW_OPTION_LASTLIST)));
					m_cfgSettingAccess.IgnoreDeletes = true;

					defStartupView = configItems[0];
				}
				catch
				{
				}

				// This is reached with the record from the second query when that query found a
				// row. Otherwise it is still the "com" record, whose string value is
				// VALUE_BOOL_TRUE here, so the comparison fails and the favourite lists are
				// searched instead.
				if (defStartupView.StringValue.m_sValue.CompareTo(ENHANCED_STARTUP_VIEW_OPTION_LASTLIST) == 0)
				{
					defaultStartupViewCached = true;
				}
				else
				{
					AbEntry abEntry = new AbEntry();
					FavoriteListAccess fla = new FavoriteListAccess(m_pMaHost, m_sLoginString);
					
					// With the parameterless overload this is null, so the favourite lists are
					// read in whatever user context the access object uses by default.
					fla.ReadUserContext = forUser;
					fla.IgnoreDeletes = false;

					string searchFilter = MxSearchString.MakeKEY(abEntry.m_key.ToString());

					FavoriteListList fl = fla.ReadList(searchFilter, 0);
					fla.IgnoreDeletes = true;

					foreach (FavoriteList fav in fl)
					{
						if (fav.m_key.ToString() == defaultStartupViewKey)
						{
							defaultStartupViewCached = true;
							break;
						}
					}
				}
				
			}
			else if (defStartupView.StringValue.m_sValue.CompareTo(ENHANCED_STARTUP_VIEW_OPTION_LASTSEARCH) == 0)
			{
				// Check if we have the default search catalog mode selected and if so 
				// check if the search catalog name has been cached.
				int currentSearchCatalogID = defStartupView.IntegerValue.m_iValue;

				MxKey searchCatalogKey = new MxKey();
				searchCatalogKey.ObjectName = MxPartialKeys.SEARCH_CATALOG_2;
				searchCatalogKey.Value = System.Convert.ToString(currentSearchCatalogID) + "," + MxPartialKeys.CONTACT_2;
				string defaultStartupViewKey = searchCatalogKey.ToString();

				SearchCatalogAccess sca = new SearchCatalogAccess(m_pMaHost, m_sLoginString);
				foreach (SearchCatalog sc in sca.ReadList("", 0))
					if (sc.m_key.ToString() == defaultStartupViewKey)
					{
						defaultStartupViewCached = true;
						break;
					}
			}
			else
			{
				// Any other stored option, including all contacts and an empty value, counts as
				// cached. So only the favourite-list and search-catalog modes can lead to the
				// settings being cleared below.
				defaultStartupViewCached = true;
			}

			// if the default startup view wasn't found/cached
			// we should delete any default startup view (config settings)
			if (!defaultStartupViewCached)
				ClearDefaultStartupView();

			// True only when a non-empty option is stored and its target was found. An empty
			// option still returns false, even though nothing is cleared.
			if (defaultStartupViewExists && defaultStartupViewCached)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Checks if we have the keys cached for the default startup view both in terms of what client list is loading
		/// as well as the config settings that tell us what startup view type is being used. Typically used when the
		/// user is about to close the app or log out. The reason this is done is to limit the amount of needless network
		/// traffic that would otherwise relate to reconstructing the default startup view between app launches 
		/// as per HSN-17360.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool DefaultStartupViewExists()
		{
			// A null user means the favourite lists are read without an explicit user context.
			return this.DefaultStartupViewExists((User)null);
		}

		/// <summary>
		/// Returns the default startup view search string depending on which type is set as default.
		/// </summary>
		public string ReadDefaultStartupView()
		{
			string defaultSearchCatalogKey = "";

			//Get a Valraria ConfigSetting object to hold the Side Views setting.

			if (m_cfgSettingAccess == null)
			{
				m_cfgSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			}

			ConfigSettingList configItems = new ConfigSettingList();
			ConfigSetting defStartupView = new ConfigSetting();

			try
			{
				m_cfgSettingAccess.IgnoreDeletes = false;

				configItems = m_cfgSettingAccess.ReadList(
										MxSearchString.MakeAND(
												MxSearchString.MakeEQ(VERB_APPLICATIONCODE, ""),
												MxSearchString.MakeEQ(VERB_TASKCODE, GetLoggedInUserId()),
												MxSearchString.MakeEQ(VERB_KEY, "com")));
				m_cfgSettingAccess.IgnoreDeletes = true;

				defStartupView = configItems[0];
			}
			catch
			{
				return defaultSearchCatalogKey;
			}

			if (defStartupView.StringValue.m_sValue.Length > 0) //if there actually IS a setting for this user...
			{
				if (defStartupView.StringValue.m_sValue.CompareTo(ENHANCED_STARTUP_VIEW_OPTION_ALLCONTACTS) == 0)
				{
					// This returns a display literal rather than a search string, so callers must
					// treat "All Contacts" as a special value.
					defaultSearchCatalogKey = "All Contacts";
				}
				else if (defStartupView.StringValue.m_sValue.CompareTo(VALUE_BOOL_TRUE) == 0)
				{
					int currentFavoriteID = defStartupView.IntegerValue.m_iValue;

					MxKey favoriteListKey = new MxKey();
					favoriteListKey.ObjectName = MxPartialKeys.FAVORITE_LIST_2;
					favoriteListKey.Value = System.Convert.ToString(currentFavoriteID);
					// In favourite mode, the key is wrapped as a favourite-list search string
					// rather than returned as a bare key.
					defaultSearchCatalogKey = MxSearchString.MakeFLIST(favoriteListKey.ToString());
				}
				else if (defStartupView.StringValue.m_sValue.CompareTo(ENHANCED_STARTUP_VIEW_OPTION_LASTSEARCH) == 0)
				{
					SearchCatalogAccess sca = new SearchCatalogAccess(m_pMaHost, m_sLoginString);

					int currentSearchCatalogKeyID = defStartupView.IntegerValue.m_iValue;
					MxKey searchCatalogKey = new MxKey();
					searchCatalogKey.ObjectName = MxPartialKeys.SEARCH_CATALOG_2;
					searchCatalogKey.Value = System.Convert.ToString(currentSearchCatalogKeyID) + "," + MxPartialKeys.CONTACT_2;
					string scKey = searchCatalogKey.ToString();
					// The stored search string is fetched by its catalog key. The result is a
					// search expression, not a key.
					defaultSearchCatalogKey = sca.ReadSearchString(scKey);

					// A stored "Personal =" clause is rewritten as "Private =" before the string
					// is returned for use as a search.
					if (defaultSearchCatalogKey.Contains("Personal ="))
					{
						defaultSearchCatalogKey = defaultSearchCatalogKey.Replace("Personal =", "Private =");
					}
				}

				return defaultSearchCatalogKey;
			}

			return defaultSearchCatalogKey;
		}

		/// <summary>
		/// Returns the existing default startup view key. This is either a fav or search catalog key. This can be used to preserve the user's default startup view in the case of creating fav entries, or needless to say, more search catalogs. We want to avoid changing the user's default startup view because are just creating records that will never be displayed in the ME interface anyway.
		/// </summary>
		public string ReadDefaultStartupViewSearchCatalogKey()
		{
			string defaultSearchCatalogKey = "";

			//Get a Valraria ConfigSetting object to hold the Side Views setting.
			if (m_cfgSettingAccess == null)
			{
				m_cfgSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			}

			ConfigSettingList configItems = new ConfigSettingList();
			ConfigSetting defStartupView = new ConfigSetting();

			// Try to get any existing generic config object for side views.
			try
			{
				m_cfgSettingAccess.IgnoreDeletes = false;
				configItems = m_cfgSettingAccess.ReadList(
										MxSearchString.MakeAND(
												MxSearchString.MakeEQ(VERB_APPLICATIONCODE, ""),
												MxSearchString.MakeEQ(VERB_TASKCODE, GetLoggedInUserId()),
												MxSearchString.MakeEQ(VERB_KEY, "com")));
				m_cfgSettingAccess.IgnoreDeletes = true;

				// Unlike ReadDefaultStartupView, this returns a key only in last-search mode.
				// Favourite mode gives an empty string here.
				defStartupView = configItems[0];
			}
			//If the user isn't already cached... which should never happen, this will prevent the method breaking preventing users from logging in entirely.
			catch
			{
				return defaultSearchCatalogKey;
			}

			//if there actually IS a setting for this user...
			if (defStartupView.StringValue.m_sValue.Length > 0)
			{
				if (defStartupView.StringValue.m_sValue.CompareTo(ENHANCED_STARTUP_VIEW_OPTION_LASTSEARCH) == 0)
				{
					int currentSearchCatalogID = defStartupView.IntegerValue.m_iValue;

					MxKey searchCatalogKey = new MxKey();
					searchCatalogKey.ObjectName = MxPartialKeys.SEARCH_CATALOG_2;
					searchCatalogKey.Value = System.Convert.ToString(currentSearchCatalogID) + "," + MxPartialKeys.CONTACT_2;
					defaultSearchCatalogKey = searchCatalogKey.ToString();
				}

				return defaultSearchCatalogKey;
			}

			return defaultSearchCatalogKey;
		}

		/// <summary>
		/// Clears the work settings that define the user's default startup view. Does not delete the search catalog or fav list the config settings link to, but clears JUST the config settings.
		/// </summary>
		public void ClearDefaultStartupView()
		{
			//Get a Valraria ConfigSetting object to hold the Side Views setting.
			if (m_cfgSettingAccess == null)
			{
				m_cfgSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			}

			// Try to get any existing config objects and soak them up into our collection.
			ConfigSettingList configItems = new ConfigSettingList();
			try
			{
				m_cfgSettingAccess.IgnoreDeletes = false;
				// This reads every "com" row for the user. A read failure leaves the list empty,
				// so nothing is deleted.
				configItems = m_cfgSettingAccess.ReadList(
					MxSearchString.MakeAND(
						MxSearchString.MakeEQ(VERB_APPLICATIONCODE, ""),
						MxSearchString.MakeEQ(VERB_TASKCODE, GetLoggedInUserId()),
						MxSearchString.MakeEQ(VERB_KEY, "com")));
				m_cfgSettingAccess.IgnoreDeletes = true;
			}
			catch
			{
			}

			//Remove each one individually.
			foreach (ConfigSetting cs in configItems)
			{
				string defaultSearchCatalogKey = cs.m_key.ToString();
				// Only the setting rows are deleted. The favourite lists and search catalogs they
				// point to are kept.
				m_cfgSettingAccess.Delete(defaultSearchCatalogKey);
			}
		}
		#endregion

		#region Favorite List Access
		/// <summary>
		/// Get the key of the Favorite List which has been set to the user's custom default view ONLY IF the user has indicated that
		/// a custom default should be used. This method simply looks for the Favorite list key in the User's record ONLY - it does not
		/// check if the user has first turned the default custom favorite list view on. 
		/// </summary>
		public string ReadDefaultStartupFavoriteList()
		{
			string favListKey = "";

			// Read the key for the last fav that was used
			IUsers userdata = null;
			userdata = m_pMaHost.CreateObject("BridaTix.Users", m_sLoginString) as IUsers;

			try
			{
				userdata.Clear();
				userdata.User_Id = GetLoggedInUserId();
				if (userdata.Select(0))
				{
					// This reads Def_Client_List_Id, a different column from the last-session
					// Client_List_Create_Id, whether or not favourite mode is enabled.
					int favoriteListId = userdata.Def_Client_List_Id;
					MxKey favoriteListKey = new MxKey();
					favoriteListKey.ObjectName = MxPartialKeys.FAVORITE_LIST_2;
					favoriteListKey.Value = Convert.ToString(favoriteListId);
					favListKey = favoriteListKey.ToString();
					userdata.EndSelect();
				}
			}
			catch (Exception ex)
			{
				throw new MxMaAccessReadException(userdata.GetLastEventDesc());
			}
			MxAccess.ReleaseComObject(userdata);

			return favListKey;
		}

		/// <summary>
		/// Sets the specified Favorite List key as the user's default view and ensures that the user
		/// has the preferences set for it (defStartupView.StringValue.m_sValue = VALUE_BOOL_TRUE)
		/// </summary>
		public void SetDefaultStartupFavoriteList(string favoriteListKey)
		{
			if (String.IsNullOrEmpty(favoriteListKey))
				return;

			// Get the current Favorite List key
			IUsers userdata = null;
			userdata = m_pMaHost.CreateObject("BridaTix.Users", m_sLoginString) as IUsers;

			try
			{
				userdata.Clear();
				userdata.User_Id = GetLoggedInUserId();
				if (userdata.Select(0))
				{
					int favoriteListKeyValue = int.Parse(new MxKey(favoriteListKey).Value);
					userdata.Def_Client_List_Id = favoriteListKeyValue;
					userdata.Update();
					userdata.EndSelect();

					// Save it in the generic config object.
					if (ReadDefaultStartupViewOption() == VALUE_BOOL_TRUE)
					{
						SetDefaultStartupViewFavoriteList(favoriteListKey);
					}
				}
			}
			catch (Exception ex)
			{
				throw new MxMaAccessReadException(userdata.GetLastEventDesc());
			}
			MxAccess.ReleaseComObject(userdata);
		}

		/// <summary>
		/// Clear the Favorite List id from the User's record and go back to using either All Contacts,
		/// ttasks or Search Catalog as the default startup view.
		/// </summary>
		public void ClearDefaultStartupFavoriteList()
		{
			// Get the current Favorite List key
			IUsers users = m_pMaHost.CreateObject("BridaTix.Users", m_sLoginString) as IUsers;

			string userId = GetLoggedInUserId();

			try
			{
				users.Clear();
				users.User_Id = userId;
				if (users.Select(0))
				{
					users.Def_Client_List_Id = 0;
					users.Update();
					users.EndSelect();

					// The "com" settings are cleared only in favourite mode. Other modes keep
					// their startup view.
					if (ReadDefaultStartupViewOption() == VALUE_BOOL_TRUE)
					{
						ClearDefaultStartupView();
					}
				}
			}
			catch (Exception ex)
			{
				throw new MxMaAccessReadException(users.GetLastEventDesc());
			}
			MxAccess.ReleaseComObject(users);
		}
		#endregion

		#region Search Catalog Access
		/// <summary>
		/// Get the key of the Search Catalog which has been set to the user's custom default view ONLY IF the user has indicated that
		/// a custom default should be used. This method simply looks at the setting hosting this info rather than looking at the
		/// users record (which holds the favorite list setting stuff). 
		/// </summary>
		public string ReadDefaultStartupSearchCatalog()
		{
			string scKey = "";
			//Get a Valraria ConfigSetting object to hold the Side Views setting.
			if (m_cfgSettingAccess == null)
			{
				m_cfgSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			}

			ConfigSettingList configItems = new ConfigSettingList();
			ConfigSetting defSC = new ConfigSetting();

			// Try to get any existing generic config object for side views.
			try
			{
				m_cfgSettingAccess.IgnoreDeletes = false;
				configItems = m_cfgSettingAccess.ReadList(
										MxSearchString.MakeAND(
												MxSearchString.MakeEQ(VERB_APPLICATIONCODE, ""),
												MxSearchString.MakeEQ(VERB_TASKCODE, GetLoggedInUserId()),
												MxSearchString.MakeEQ(VERB_KEY, VALUE_KEYCODE_CONFIG_DEF_SCAT_ID_4)));
				m_cfgSettingAccess.IgnoreDeletes = true;

				defSC = configItems[0];
			}
			//If the user isn't already cached, there is no default search catalog.
			catch
			{
				return scKey;
			}

			// An id of zero or below means no default catalog and yields an empty key.
			if (defSC.IntegerValue.m_iValue > 0)
			{
				int searchCatalogId = defSC.IntegerValue.m_iValue;

				MxKey searchCatalogKey = new MxKey();
				searchCatalogKey.ObjectName = MxPartialKeys.SEARCH_CATALOG_2;
				searchCatalogKey.Value = Convert.ToString(searchCatalogId) + "," + MxPartialKeys.CONTACT_2;
				scKey = searchCatalogKey.ToString();
			}

			return scKey;
		}

		/// <summary>
		/// Sets the specified Search Catalog key as the user's default view and ensures that the user
		/// has the preferences set for it when the last search is the chosen startup view option.
		/// </summary>
		public void SetDefaultStartupSearchCatalog(string searchCatalogKey)
		{
			if (String.IsNullOrEmpty(searchCatalogKey))
				return;

			//Get a Valraria ConfigSetting object to hold the Side Views setting.
			if (m_cfgSettingAccess == null)
			{
				m_cfgSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			}

			ConfigSettingList configItems = new ConfigSettingList();
			ConfigSetting defSC = new ConfigSetting();

			// Try to get any existing generic config object for side views.
			try
			{
				m_cfgSettingAccess.IgnoreDeletes = false;
				configItems = m_cfgSettingAccess.ReadList(
										MxSearchString.MakeAND(
												MxSearchString.MakeEQ(VERB_APPLICATIONCODE, ""),
												MxSearchString.MakeEQ(VERB_TASKCODE, GetLoggedInUserId()),
												MxSearchString.MakeEQ(VERB_KEY, VALUE_KEYCODE_CONFIG_DEF_SCAT_ID_4)));
				m_cfgSettingAccess.IgnoreDeletes = true;

				defSC = configItems[0];
			}
			//If the user isn't already cached, make this the first one.
			catch
			{
				defSC = new ConfigSetting();
			}

			// Write the new generic config object.
			defSC.ApplicationCode.Value = "";
			defSC.TaskCode.Value = GetLoggedInUserId();
			defSC.KeyCode.Value = VALUE_KEYCODE_CONFIG_DEF_SCAT_ID_4;

			int searchCatalogKeyValue = int.Parse(new MxKey(searchCatalogKey).Value1);	//the ID of Val1 minus the data type
			defSC.IntegerValue.m_iValue = searchCatalogKeyValue;

			//Write the custom default search catalog ID field out to the DB.
			try
			{
				int currentSettingsRecordId = defSC.RecordId.m_iValue;
				if (currentSettingsRecordId > 0)
				{
					m_cfgSettingAccess.Update(defSC);
				}
				else
				{
					m_cfgSettingAccess.Insert(defSC);
				}

			}
			catch
			{
				m_cfgSettingAccess.Insert(defSC);
			}

			// Save it in the generic config object.
			if (ReadDefaultStartupViewOption() == ENHANCED_STARTUP_VIEW_OPTION_LASTSEARCH)
			{
				SetDefaultStartupViewSearchCatalog(searchCatalogKey);
			}
		}

		/// <summary>
		/// Clear the Seach Catalog id from the User's settings and go back to using either All Contacts,
		/// ttasks or Favorite Lists as the default startup view.
		/// </summary>
		public void ClearDefaultStartupSearchCatalog()
		{
			//Get a Valraria ConfigSetting object to hold the Side Views setting.
			string userKey = GetLoggedInUserId();

			if (m_cfgSettingAccess == null)
			{
				m_cfgSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			}

			// Try to get any existing config objects and soak them up into our collection.
			ConfigSettingList configItems = new ConfigSettingList();
			try
			{
				m_cfgSettingAccess.IgnoreDeletes = false;
				configItems = m_cfgSettingAccess.ReadList(
										MxSearchString.MakeAND(
												MxSearchString.MakeEQ(VERB_APPLICATIONCODE, ""),
												MxSearchString.MakeEQ(VERB_TASKCODE, userKey),
												MxSearchString.MakeEQ(VERB_KEY, VALUE_KEYCODE_CONFIG_DEF_SCAT_ID_4)));
				m_cfgSettingAccess.IgnoreDeletes = true;
			}
			catch
			{
			}

			//Remove each one individually.
			foreach (ConfigSetting cs in configItems)
			{
				string defaultSearchCatalogKey = cs.m_key.ToString();
				m_cfgSettingAccess.Delete(defaultSearchCatalogKey);

				// This is checked once per deleted row. After the first clear, later iterations
				// may find the option gone and do nothing.
				if (ReadDefaultStartupViewOption() == ENHANCED_STARTUP_VIEW_OPTION_LASTSEARCH)
				{
					ClearDefaultStartupView();
				}
			}
		}
		#endregion
	}
}
