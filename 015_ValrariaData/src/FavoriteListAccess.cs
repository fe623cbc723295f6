/*
 * Reads and maintains favorite lists, their entries and per-user recently-used lists through COM
 * server objects that the host creates. One favorites object is created in the constructor and
 * shared by ReadList, GetDescription, SetDescription, Insert, Delete and Update, and each of these
 * clears it before building its own filter. Entry membership goes through separately created
 * favorites-data objects: adding packs entry keys into a byte buffer, while removing first
 * resolves the keys to "machineId~sequenceNumber" pairs and then deletes the matching rows. Recent
 * lists are stored under the LAST_USED_ENTRY_LIST key for the logged-in user. The object-type
 * overloads use IConfig with a sub-key per type and keep up to ten ids; the parameterless ones use
 * ConfigSettingAccess and keep up to five. Temporary COM objects are released after use, and the
 * shared one is released on Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

using BridaTix;

using Valraria;
using Valraria.SharedUtilities;

namespace Valraria.Data
{
	/// <summary>
	/// For using favorite lists
	/// </summary>
	public class FavoriteListAccess : MxAbAccess
	{
        #region data

        /// <summary>
        /// Shared favorites object, created in the constructor and released by ReleaseComObjects
        /// during Dispose. Several public methods clear and re-filter it, so a filter or selection
        /// left by one call is never carried into the next; calls on one instance must not overlap.
        /// </summary>
        private IFavorites m_pFavorites  = null;
        #endregion data
		#region local private data
        #endregion local private data
		#region local singleton methods

        /// <summary>
        /// Moves a favorite-list id to the front of the IConfig recent list for one object type
        /// when addOrDelete is true, or drops it from that list when false. paramType 1, 2 and 3
        /// select the sub-key; any other value leaves the config untouched. Example: stored ids 5,
        /// 7, 9 and add of 7 give 7, 5, 9; a delete of 7 gives 5, 9.
        /// </summary>
        internal void UpdateRecentEntryList(int paramType, string lastUsedFavoritListKey, bool addOrDelete)
        {
            // The config object is created before the type check, so it is also created and
            // released for an unsupported paramType.
            IConfig pConfig = m_pMaHost.CreateObject("MaUtilServer.WinConfig", m_sLoginString) as IConfig;

            switch (paramType)
            {
                case 1:
                case 2:
                case 3:
                    {
                        // The numeric id is what is stored in the record and compared with each
                        // stored piece below.
                        int iFavoriteListId = FavoriteList.convertKeyToCode(lastUsedFavoritListKey);

                        pConfig.Clear();
                        // A record is identified by the logged-in user id as task code, the fixed
                        // key code and a sub-key: empty for 1, CSCASE for 2 and OPPORTUNITY for 3.
                        // ReadRecentEntryList(int) and ClearRecentEntryList(int) build the same
                        // triple, so they must stay in step.
                        pConfig.TaskCode = GetLoggedInUserId();
                        pConfig.KeyCode = "LAST_USED_ENTRY_LIST";
                        switch (paramType)
                        {
                            case 1:
                                {
                                    pConfig.SubKeyCode = "";
                                    break;
                                }
                            case 2:
                                {
                                    pConfig.SubKeyCode = "CSCASE";
                                    break;
                                }
                            case 3:
                                {
                                    pConfig.SubKeyCode = "OPPORTUNITY";
                                    break;
                                }
                        }

                        // On add, the id is placed first and then filtered out of the old values,
                        // so it ends up at the front exactly once. On delete, it is never added
                        // and is still filtered out, so it disappears.
                        List<int> newFavoriteListIdls = new List<int>();

                        if (addOrDelete)
                            newFavoriteListIdls.Add(iFavoriteListId);

                        // Select(1) finds the existing record for this user and sub-key. If none
                        // exists, only an add creates one in the branch below.
                        if (pConfig.Select(1))
                        {
                            // RemoveEmptyEntries drops pieces left by doubled or trailing
                            // separators, so they never reach Convert.ToInt32. A non-numeric piece
                            // still throws FormatException.
                            string[] values = pConfig.CharValue.Split(FavoriteList.LIST_ID_SEPARATOR.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                            for (int i = 0; i < values.Length; ++i)
                            {
                                int value = Convert.ToInt32(values[i]);

                                // Skipping the current id keeps the list free of duplicates of the
                                // id being added or removed.
                                if (value != iFavoriteListId)
                                    newFavoriteListIdls.Add(value);
                            }

                            // submit new values
	                        StringBuilder actualValueStr = new StringBuilder();
	                        // Joins the ids with LIST_ID_SEPARATOR and puts a separator only
	                        // between items, because the builder is non-empty from the second item
	                        // on.
	                        for (int i = 0; i < newFavoriteListIdls.Count; ++i)
	                        {
		                        if (actualValueStr.Length > 0)
			                        actualValueStr.Append(FavoriteList.LIST_ID_SEPARATOR);

		                        actualValueStr.Append(Convert.ToString(newFavoriteListIdls[i]));

		                        // The break after index 9 caps the stored list at ten ids.
		                        // Example: twelve ids keep the first ten, so the oldest two are
		                        // lost.
		                        if (i >= 9)      // just store 10 items
			                        break;
	                        }

	                        // A delete that empties the list writes an empty string, and the
	                        // record stays in place.
	                        pConfig.CharValue = actualValueStr.ToString();

                            pConfig.Update();
                            pConfig.EndSelect();
                        }
                        else if (addOrDelete)
                        {
                            // nothing selected yet, so create a entry
                            pConfig.Clear();
                            // No record exists and this is an add, so the key fields are set again
                            // after the Clear and a record holding only the new id is inserted. A
                            // delete with no record reaches neither branch and changes nothing.
                            pConfig.TaskCode = GetLoggedInUserId();
                            pConfig.KeyCode = "LAST_USED_ENTRY_LIST";
                            switch (paramType)
                            {
                                case 1:
                                    {
                                        pConfig.SubKeyCode = "";
                                        break;
                                    }
                                case 2:
                                    {
                                        pConfig.SubKeyCode = "CSCASE";
                                        break;
                                    }
                                case 3:
                                    {
                                        pConfig.SubKeyCode = "OPPORTUNITY";
                                        break;
                                    }
                            }

                            pConfig.CharValue = Convert.ToString(iFavoriteListId);

                            pConfig.Insert();
                        }
                        break;
                    }
            }

            // Released on every path that returns normally; an exception thrown above leaves it to
            // the runtime.
            MxAccess.ReleaseComObject(pConfig);
        }

        /// <summary>
        /// Maps a favorite list's relation value to the recent-list object type used by
        /// UpdateRecentEntryList: 0 becomes 1, 1 becomes 2, 2 becomes 3, and any other value falls
        /// back to 1. ReadRecentEntryList(int) reverses this by comparing m_Rel_To with objectType
        /// - 1.
        /// </summary>
        internal int GetRecentlyUsedObjectType(int ListTypeDesc)
        {
            switch (ListTypeDesc)
            {
                case 0:
                    {
                        return 1;
                    }
                case 1:
                    {
                        return 2;
                    }
                case 2:
                    {
                        return 3;
                    }
            }
            return 1;
        }

        internal int GetRecentlyUsedObjectType(FavoriteList fl)
        {
            // The relation value of the list decides which recent list (1, 2 or 3) it belongs to.
            int iTypeDesc = fl.m_Rel_To.m_iValue;
            return GetRecentlyUsedObjectType(iTypeDesc);
        }
        #endregion local singleton methods
		#region constructor & destructor

        /// <summary>
        /// Initialises the base fields and creates the shared favorites object. If either step
        /// throws, bConstructorOk stays false, so the finally block disposes the base before the
        /// exception leaves the constructor. Because of the "as" cast, a creation result of the
        /// wrong type gives null rather than an exception.
        /// </summary>
        public FavoriteListAccess(IMaHost pMaHost, string sLoginString)
		{
			bool bConstructorOk = false;
			try
			{
				InitAbFields(ref pMaHost, sLoginString);
                m_pFavorites = pMaHost.CreateObject("MaUtilServer.WinFavorites", sLoginString) as IFavorites;
				bConstructorOk = true;
			}
			finally
			{
				if(!bConstructorOk)
				{
					base.Dispose(true);
				}
			}
		}

        /// <summary>
        /// Releases only the shared favorites object; every other COM object is released by the
        /// method that created it.
        /// </summary>
        private void ReleaseComObjects()
        {
            MxAccess.ReleaseComObject(m_pFavorites); 
        }

        #endregion constructor & destructor
        #region access methods

        /// <summary>Write a description of ReadList(string, int) here.</summary>    
        // The user whose rights ReadList reads with; null: the signed-in user.
        internal User ReadUserContext;

        /// <summary>
        /// Builds one nested filter on the shared favorites object and selects up to iMaxRecords
        /// rows into FavoriteList objects. The filter covers the search string, the private-entry
        /// rights of the user and the visible object kinds. Each row gets its column-setup name and
        /// field labels before it is added. COMException is rethrown as MxMaAccessComException, and
        /// a failed select is rethrown as a read exception unless its event code is 2007.
        /// </summary>
        public FavoriteListList ReadList(string sSearchString, int iMaxRecords)
		{
			FavoriteListList eventList = new FavoriteListList();
			try
			{
                // rFavorites and m_pFavorites refer to the same object, so the filter calls below
                // on either name add to one filter.
                IFavorites rFavorites = m_pFavorites;
                rFavorites.Clear();

                // open outer filter
                rFavorites.SubFilterStart(true, false);
                rFavorites.Data_Type = 0;

                // A blank search string sets a fixed Related_To value. A whitespace-only string
                // also passes the second check, which tests the untrimmed length, so it is handed
                // to FavoriteListSearchString as well.
                if (null == sSearchString || 0 == sSearchString.Trim().Length)
                    m_pFavorites.Related_To = 27362;
                if(sSearchString != null && 0 < sSearchString.Length)
                {
                    // The parsed search string writes its filter fields straight onto the shared
                    // favorites object through the ref parameter.
                    FavoriteListSearchString s = new FavoriteListSearchString(m_pMaHost, m_sLoginString, sSearchString);
                    s.SetFilters(ref m_pFavorites);
                }

                // find user rights
                User loggedInUser = ReadUserContext ?? GetLoggedInUserLight(m_sLoginString);

                // create users and group ids array
                ArrayList userAndGroupIds = new ArrayList();
                // The user id goes in first and the group ids follow. The groups come from
                // GetGroupListForLoggedInUser with the login string, even when ReadUserContext
                // names another user.
                userAndGroupIds.Add(loggedInUser.UserId.ToString());
                // get all groups user belongs to
			    foreach(Group group in GetGroupListForLoggedInUser(m_sLoginString))
                    userAndGroupIds.Add(group.InternalGroupId.ToString());

                // filter for private entries for this user
                if (!loggedInUser.Rights.AllowModifyOtherUsersPrivateEntries.Value)
                {
                    // Only for users without the right to modify other users' private entries:
                    // this nested group combines ReadPriv, Private and each owner and read-only id
                    // from the list above.
                    m_pFavorites.SubFilterStart(false, false);
                    m_pFavorites.ReadPriv = 0;
                    m_pFavorites.Private = 0;

                    // create read only and read write
                    foreach(object userGroup in userAndGroupIds)
                    {
                        // Assigned once for every user or group id inside the open sub-filter, in
                        // list order.
                        m_pFavorites.ReadOnly_Id = userGroup.ToString();
                        m_pFavorites.Owner_Id = userGroup.ToString();
                    }

                    m_pFavorites.SubFilterEnd();
                }
                
                // get only objects, which are visible to the employee
                m_pFavorites.SubFilterStart(false, true);
                m_pFavorites.Description = "AB Entries";
                m_pFavorites.Description = "ColumnSetups";
                m_pFavorites.SubFilterEnd();                
                
                // close outer filter
                m_pFavorites.SubFilterEnd();                

                // The column and group-member objects are created per call, used for each row's
                // column-setup lookup and released after the loop.
                IColumns pColumns = m_pMaHost.CreateObject("MaUtilServer.WinColumns", m_sLoginString) as IColumns;
                IGroupMembers pGrpMemb  = m_pMaHost.CreateObject("MaWinData.WinGroupMembers", m_sLoginString) as IGroupMembers;
                // These ids come from GetLoggedInUserId rather than from ReadUserContext, so the
                // column-setup lookup and the private-entry filter above can be based on different
                // users.
                ArrayList alUserGroupList = UserAccess.GetUserAndGroupIds(GetLoggedInUserId(), pGrpMemb);

                // iMaxRecords is passed straight to Select; ReadList(string) and ReadList() pass
                // 0.
                if(rFavorites.Select(iMaxRecords))
				{
					do
					{
						FavoriteList fillFavoriteList = new FavoriteList();
                        // Rows that getFavoriteListProperties cannot fill are skipped rather than added half-filled.
                        if (fillFavoriteList.getFavoriteListProperties(rFavorites))
                        {
                            string sColumnSetupKey;
                            // Resolved per row from the row's Ref_Setup_Id, the user and group ids
                            // and the same user as the rights filter. A null result is stored as
                            // the name and handled just below.
                            sColumnSetupKey = ColumnSetupAccess.GetColumnSetupDescription(rFavorites.Ref_Setup_Id, alUserGroupList, pColumns, loggedInUser); 
                            fillFavoriteList.m_AssocColumnSetupName = sColumnSetupKey;
                            if(null == sColumnSetupKey)
                            {
                                fillFavoriteList.AssociatedColumnSetup.Value = "";      // otherwise new ColumnSetupAccess() will throw an exception
                            }

                            // from AbsAccess
                            fillFavoriteList.populateFieldLabels = m_bPopulateFieldLabels;
                            // m_bPopulateFieldLabels and fieldNamesResource come from the base
                            // access class and control label filling for each list.
                            fillFavoriteList.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

                            eventList.Add(fillFavoriteList);
                        }
                    }while(rFavorites.GetNext());

                    rFavorites.EndSelect();
				}
                else if(2007 != rFavorites.GetLastEventCode()) // event not found not an event
                {
                    // Any other failure of Select is reported with the server's last event
                    // description.
                    throw new MxMaAccessReadException(rFavorites.GetLastEventDesc());
                }
                MxAccess.ReleaseComObject(pColumns);          // get rid of the COM pointer right now
                MxAccess.ReleaseComObject(pGrpMemb);          // get rid of the COM pointer right now
			}
			catch(COMException e)
            {
                // Only COMException is converted; other exceptions, including the read exception
                // above, pass through unchanged.
                throw new MxMaAccessComException(e.ToString());
            }

			return eventList;
        }

		/// <summary>Write a description of ReadList(string) here.</summary>    
        public FavoriteListList ReadList(string sSearchString)
        {
            // Passes 0 as the record limit.
            return ReadList(sSearchString, 0);
        }
        /// <summary>Write a description of ReadList() here.</summary>    
        public FavoriteListList ReadList()
        {
            // An empty search string takes the blank branch in ReadList, so it sets the fixed
            // Related_To value and builds no parsed filter.
            return ReadList("", 0);
        }
        /// <summary>Write a description of AddEntriesToFavoriteList(string, ArrayList) here.</summary>    
        public void AddEntriesToFavoriteList(string sFavoriteListKey, ArrayList pListOfEntryKeys)
        {
            // Writes all given entry keys into one favorite list in a single InsertWithList call.
            // An empty key list returns at once without checking the list key; a key that is not a
            // favorites key throws MxKeyTypeException from GetFavoriteListId.
            if (0 < pListOfEntryKeys.Count)
            {
                // convert split and convert key
                int iIdOfFavoriteList = GetFavoriteListId(sFavoriteListKey);

                // each key is stored as up to 24 characters of its id followed by two bytes of its number
                const int NumberOfBytes = 24 + 2;

                // The type sent with the buffer comes from the first key only: CSCASE gives 1,
                // OPPORTUNITY gives 2, anything else gives 0. These codes differ from the 1 to 3
                // codes of the recent lists.
                int iObjectType;

                // detect object type by inspecting the first key, other keys are ignored
                MxKey firstKey = new MxKey(pListOfEntryKeys[0].ToString());
                if (firstKey.IsForObject("CSCASE"))
                    iObjectType = 1;
                else if (firstKey.IsForObject("OPPORTUNITY"))
                    iObjectType = 2;
                else
                    iObjectType = 0;

                // write list to disk
                if (0 < iIdOfFavoriteList)
                {
                    // Reached only for a positive list id; otherwise nothing is written.
                    IFavoritesData pFavoritesData = m_pMaHost.CreateObject("MaUtilServer.WinFavoritesData", m_sLoginString) as IFavoritesData;

                    try
                    {
                        // pack keys into a string
                        byte[] pCharList = null;
                        // Each key takes 26 bytes, so three keys give a 78-byte buffer with key n
                        // starting at n * 26.
                        int pStringLength = pListOfEntryKeys.Count * NumberOfBytes;

                        pCharList = new byte[pStringLength];

                        int charCounter = 0;
                        // Zero-filling leaves unused id bytes at 0, so an id shorter than 24
                        // characters is padded with zero bytes.
                        while (charCounter < pStringLength)
                        {
                            pCharList[charCounter] = 0;
                            ++charCounter;
                        }

                        int keyCounter = 0;
                        // The foreach casts each element to string, so a non-string element throws
                        // InvalidCastException even though the first key was read with ToString.
                        foreach (string sStringKey in pListOfEntryKeys)
                        {
                            long lEntryId;
                            int iEntryIdDevPart;
                            int iEntryIdModPart;

                            using (MxKey entryKey = new MxKey(sStringKey))
                            {
                                // pack the id (up to 24 characters)
                                for (int i = 0; i < 24 && i < entryKey.Value1.ToString().Length; ++i)
                                {
                                    // The char is cast to byte, so only its low eight bits are
                                    // stored; characters after the 24th are dropped.
                                    byte bOneChar = (byte)entryKey.Value1.ToString()[i];         // convert char to int
                                    pCharList[i + keyCounter] = bOneChar;
                                }

                                // pack the second key value into two bytes
                                lEntryId = Convert.ToInt32(entryKey.Value2);
                                // Splits Value2 into two bytes. Example: 300 gives 1 for the
                                // quotient and 44 for the remainder. Convert.ToByte throws
                                // OverflowException for values of 65536 or more, or for negative
                                // ones.
                                iEntryIdDevPart = Convert.ToByte(lEntryId / 256);
                                iEntryIdModPart = Convert.ToByte(lEntryId % 256);

                                // The low byte goes to offset 24 and the high byte to offset 25;
                                // for 300 that is 44, then 1.
                                pCharList[keyCounter + 24] = (byte)iEntryIdModPart;
                                pCharList[keyCounter + 25] = (byte)iEntryIdDevPart;
                            }

                            // next possible key
                            keyCounter += NumberOfBytes;                            
                        }

                        // write list into the database
                        pFavoritesData.Clear();            // some current Select-ion needs to be cleared, else InsertWithList wont' work
                        // The list is identified only by Type_Id on the cleared data object; the
                        // entries travel in the buffer.
                        pFavoritesData.Type_Id              = iIdOfFavoriteList;

                        // The object type is passed with the whole buffer, so all keys are written
                        // as the type of the first key.
                        pFavoritesData.InsertWithList(pCharList, iObjectType);
                    }
                    catch (COMException e)
                    {
                        throw new MxMaAccessComException(e.ToString());
                    }

                    // Released only after a successful insert, because a converted COM error
                    // leaves the method before this line.
                    MxAccess.ReleaseComObject(pFavoritesData);
                }
            }
        }

        /// <summary>Write a description of method AddEntriesToFavoriteList(string , AbEntryList) here.</summary>    
        /// <see>FavoriteListAccess.AddEntriesToFavoriteList(string, ArrayList)</see>
        public void AddEntriesToFavoriteList(string sFavoriteListKey, AbEntryList pList)
        {
            // convert list to strings and call the other AddEntriesToFavoriteList(string, ArrayList)
            ArrayList alListOfKeys = new ArrayList();

            // Collects the key string of every AbEntry in the list and hands the keys to the
            // ArrayList overload.
            IEnumerator listOfEntriesEnumerator = pList.GetEnumerator();
            while (listOfEntriesEnumerator.MoveNext())
            {
                try
                {
                    // convert it to a ab entry and throw it away again to check
                    var pEntry = listOfEntriesEnumerator.Current as AbEntry;
                    // An element that is not an AbEntry turns into null through the "as" cast, and
                    // reading Key then throws. Any such failure becomes MxException("Wrong Object
                    // Type"), and nothing is written.
                    string sKeyValue = pEntry.Key.ToString();

                    alListOfKeys.Add(sKeyValue);
                }
                catch (Exception)
                {
                    throw new MxException("Wrong Object Type");
                }
            }

           // An empty entry list reaches the other overload with zero keys, which returns without
           // doing anything.
           AddEntriesToFavoriteList(sFavoriteListKey, alListOfKeys);
        }

       /// <summary>
       /// Removes the given entries from one favorite list. The keys are first turned into
       /// "machineId~sequenceNumber" strings by ReadListOfDbIdSeqNo; then a filter is built with
       /// the list id and one nested group per pair, and every selected row is deleted. An empty
       /// key list does nothing.
       /// </summary>
       public void RemoveEntriesFromFavoriteList(string sFavoriteListKey, ArrayList pListOfEntryKeys)
        {
            int iCounter = 0;
            int iNumberOfEntries = pListOfEntryKeys.Count;

            // iCounter is 0 here, so this tests only that the key list is not empty.
            if (iCounter != iNumberOfEntries)
            {
                // convert split and convert key
                int iIdOfFavoriteList = GetFavoriteListId(sFavoriteListKey);

                if (0 < iIdOfFavoriteList)
                {
                    // build a list of keys or search string
                    IFavoritesData pFavoritesData = m_pMaHost.CreateObject("MaUtilServer.WinFavoritesData", m_sLoginString) as IFavoritesData;

                    try
                    {
                        // The object type for the lookup is taken from the first key, as in
                        // ReadListOfDbIdSeqNo.
                        ArrayList alPotentialDbSeqNumList = ReadListOfDbIdSeqNo(pListOfEntryKeys);

                        // build search string
                        pFavoritesData.Clear();

                        // search for the favorites type and id      
                        pFavoritesData.SubFilterStart(true, false);
                        // The outer group holds the list id, and the inner group opened next holds
                        // the per-entry groups.
                        pFavoritesData.Type_Id = iIdOfFavoriteList;
                        pFavoritesData.SubFilterStart(false, false);     

                        // search for each favorite in the list (in theory one favorites can only contain a entry once, so this simply might fail

                        int iInnerCounter = 0;
                        // Each resolved pair adds its own nested group with the machine id and
                        // sequence number of one entry.
                        foreach (object oListEntry in alPotentialDbSeqNumList)
                        {
                            UInt32 iDataMachineIdRef = 0;
                            UInt32 iSequenceNumberRef = 0;

                            // A string without "~", or one ending in "~", comes back as 0 and 0.
                            GetDataMachineIdSequenceNumber(oListEntry.ToString(), ref iDataMachineIdRef, ref iSequenceNumberRef);

                            // Pairs with a zero part are skipped, and only the skipped-free pairs
                            // are counted toward the select below.
                            if (0 < iDataMachineIdRef && 0 < iSequenceNumberRef)
                            {
                                pFavoritesData.SubFilterStart(true, false);
                                pFavoritesData.Data_Machine_Id_Ref = (int)iDataMachineIdRef;
                                pFavoritesData.Sequence_Number_Ref = (int)iSequenceNumberRef;
                                pFavoritesData.SubFilterEnd();

                                ++iInnerCounter;
                            }
                        }

                        pFavoritesData.SubFilterEnd();
                        pFavoritesData.SubFilterEnd();

                        // If no key resolved to a pair, Select is never called, which avoids
                        // running the filter with only the list id.
                        if (0 < iInnerCounter)
                        {
                            // only do delete if there is a point doing it
                            if (pFavoritesData.Select(0))
                            {
                                do
                                {
                                    // Deletes the current row and then moves to the next one until
                                    // GetNext returns false.
                                    pFavoritesData.Delete();
                                }while (pFavoritesData.GetNext());

                                pFavoritesData.EndSelect();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }

                    // Released only on success; a rethrown exception skips this line.
                    MxAccess.ReleaseComObject(pFavoritesData);
                }
            }
        }

        /// <summary>Write a description of RemoveEntriesFromFavoriteList(string, AbEntryList) here.</summary>    
        public void RemoveEntriesFromFavoriteList(string sFavoriteListKey, AbEntryList pList)
        {
            // An empty list does nothing, and the ArrayList overload is not called.
            if (0 != pList.Count)
            {
                // convert list to strings and call the other RemoveEntriesFromFavoriteList(string, ArrayList)
                ArrayList alListOfKeys = new ArrayList();

                IEnumerator listOfEntriesEnumerator = pList.GetEnumerator();
                while (listOfEntriesEnumerator.MoveNext())
                {
                    try
                    {
                        // convert it to a ab entry and throw it away again to check
                        var pEntry = listOfEntriesEnumerator.Current as AbEntry;
                        // Elements that are not AbEntry objects, or whose key cannot be read, are
                        // skipped silently, unlike in AddEntriesToFavoriteList, which throws for
                        // them.
                        string sKeyValue = pEntry.Key.ToString();

                        alListOfKeys.Add(sKeyValue);
                    }
                    catch (Exception)
                    {
                    }
                }
                // The remaining keys are removed through the ArrayList overload.
                RemoveEntriesFromFavoriteList(sFavoriteListKey, alListOfKeys);
            }
        }

        /// <summary>Write a description of RemoveAllEntriesFromFavoriteList(string) here.</summary>    
        public void RemoveAllEntriesFromFavoriteList(string sFavoriteListKey)
        {
            // convert split and convert key
            int iIdOfFavoriteList = GetFavoriteListId(sFavoriteListKey);

            // A non-favorites key has already thrown in GetFavoriteListId; a non-positive id
            // deletes nothing.
            if (0 < iIdOfFavoriteList)
            {
                // write list to database
                IFavoritesData pFavoritesData = m_pMaHost.CreateObject("MaUtilServer.WinFavoritesData", m_sLoginString) as IFavoritesData;

                try
                {
                    // delete all favorites list
                    pFavoritesData.Clear();   
                    pFavoritesData.Type_Id              = iIdOfFavoriteList;

                    // DeleteList removes every entry row of the list that Type_Id names in a
                    // single call.
                    pFavoritesData.DeleteList();
                }
                catch (Exception e)
                {
                    throw e;
                }

                // Released only when DeleteList returns without throwing.
                MxAccess.ReleaseComObject(pFavoritesData);
            }
        }

        /// <summary>Write a description of GetNumberOfVisibleEntries(string) here.</summary>    
        public int GetNumberOfVisibleEntries(string sFavoriteListKey)
        {
            // call AbEntries, Campaign and cs case because of the moment, all list with AbEntries are of one speciality
            // in the future, this will have to be changed, when favorites can contain multiple object types
            return GetNumberOfVisibleAbEntries(sFavoriteListKey);
        }

        /// <summary>Write a description of GetNumberOfVisibleAbEntries(string) here.</summary>    
        public int GetNumberOfVisibleAbEntries(string sFavoriteListKey)
        {
            // Counts the accounts that the server selects for the favorite list by stepping
            // through the selection. It returns 0 when nothing is selected.
            int iFavoriteList;

            IAccount pAccess = null;
            int iHowMany = 0;

            try
            {
                // create the search string
                iFavoriteList = Int32.Parse(new MxKey(sFavoriteListKey).Value);

                // The key's Value is parsed without checking the key type, unlike
                // GetFavoriteListId. A non-numeric value throws FormatException before any COM
                // object exists.
                pAccess = m_pMaHost.CreateObject("MaUtilServer.WinAccount", m_sLoginString) as IAccount;

                // clear any filters
                pAccess.Clear();

                // set filter
                if(pAccess.SelectFromFavoriteList(iFavoriteList))
                {
                    // The do-while counts the first selected row and each row that GetNext reaches
                    // after it.
                    do
                    {
                        ++iHowMany;
                    }while(pAccess.GetNext());

                    pAccess.EndSelect();
                }

                // Filters are cleared again before release. On an exception, the account object is
                // not released here.
                pAccess.Clear();
                MxAccess.ReleaseComObject(pAccess);
            }
            catch (Exception e)
            {
                throw e;
            }

            return iHowMany;
        }

        /// <summary>Write a description of GetNumberOfVisibleOpportunities(string) here.</summary>    
        public int GetNumberOfVisibleOpportunities(string sFavoriteListKey)
        {
            // Same counting pattern as GetNumberOfVisibleAbEntries, run against the opportunity
            // searcher.
            int iFavoriteList;

            IOppSearcher pAccess = null;
            int iHowMany = 0;

            try
            {
                // create the search string
                iFavoriteList = Int32.Parse(new MxKey(sFavoriteListKey).Value);

                // Filters come from SelectFromFavoriteList alone, after the Clear below.
                pAccess = m_pMaHost.CreateObject("MaUtilServer.WinOpps", m_sLoginString) as IOppSearcher;

                // clear any filters
                pAccess.Clear();

                // set filter
                if(pAccess.SelectFromFavoriteList(iFavoriteList))
                {
                    do
                    {
                        ++iHowMany;
                    }while(pAccess.GetNext());

                    pAccess.EndSelect();
                }

                pAccess.Clear();
                MxAccess.ReleaseComObject(pAccess);
            }
            catch (Exception e)
            {
                throw e;
            }

            return iHowMany;
        }

        /// <summary>Write a description of GetNumberOfVisibleCSCases(string) here.</summary>    
        public int GetNumberOfVisibleCSCases(string sFavoriteListKey)
        {
            // Same counting pattern as GetNumberOfVisibleAbEntries, run against the case object.
            int iFavoriteList;

            ICSCase pAccess = null;
            int iHowMany = 0;

            try
            {
                // create the search string
                iFavoriteList = Int32.Parse(new MxKey(sFavoriteListKey).Value);

                // The parsed list id is the only filter, set by SelectFromFavoriteList after the
                // Clear.
                pAccess = m_pMaHost.CreateObject("MaUtilServer.WinCSCase", m_sLoginString) as ICSCase;

                // clear any filters
                pAccess.Clear();

                // set filter
                if(pAccess.SelectFromFavoriteList(iFavoriteList))
                {
                    do
                    {
                        ++iHowMany;
                    }while(pAccess.GetNext());

                    pAccess.EndSelect();
                }

                pAccess.Clear();

                MxAccess.ReleaseComObject(pAccess);
            }
            catch (Exception e)
            {
                throw e;
            }

            return iHowMany;
        }
        /// <summary>Write a description of GetNumberOfVisibleCampaigns(string) here.</summary>    
        public int GetNumberOfVisibleCampaigns(string sFavoriteListKey)
        {
            return 0;
        }
        /// <summary>Write a description of GetDescription(string) here.</summary>    
        public string GetDescription(string sFavoriteListKey)
        {
            // Returns the description of the favorite list, or "" when the id is not positive, no
            // list is found or the server gives no description. It uses the shared favorites
            // object and clears it afterwards, so the Type_Id filter is not left behind for other
            // methods.
            Object oDescription = null;
            string sReturn = "";

            // convert split and convert key
            int iIdOfFavoriteList = GetFavoriteListId(sFavoriteListKey);

            if (0 < iIdOfFavoriteList)
            {
                try
                {
                    m_pFavorites.Clear();
                    m_pFavorites.Type_Id = iIdOfFavoriteList;

                    // Select(1) reads at most one list with this Type_Id.
                    if(m_pFavorites.Select(1))
                    {
                        oDescription = new Object();
                        // The description comes back through an out object; a false result or null
                        // leaves sReturn as "".
                        if(m_pFavorites.GetDescription(out oDescription) && null != oDescription)
                        {
                            sReturn = oDescription.ToString();
                        }
                        m_pFavorites.EndSelect();
                    }
                    m_pFavorites.Clear();
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            return sReturn;
        }
        /// <summary>Write a description of GetDescription(FavoriteList) here.</summary>    
        public string GetDescription(FavoriteList pFavoriteList)
        {
            // The list's m_key string goes through the same key check as any other key.
            string sFavoriteListKey = pFavoriteList.m_key.ToString();
            return GetDescription(sFavoriteListKey);
        }
        /// <summary>Write a description of SetDescription(string, string) here.</summary>    
        public void SetDescription(string sFavoriteListKey, string sDescription)
        {
            // convert split and convert key
            int iIdOfFavoriteList = GetFavoriteListId(sFavoriteListKey);

            if (0 < iIdOfFavoriteList)
            {
                try
                {
                    // Writes the description of an existing list. If the id is not positive or no
                    // list is selected, nothing is written and no exception is raised.
                    m_pFavorites.Clear();
                    m_pFavorites.Type_Id = iIdOfFavoriteList;

                    if(m_pFavorites.Select(1))
                    {
                        // The description is set on the selected row through its own call; no
                        // Update follows.
                        m_pFavorites.SetDescription(sDescription);
                        m_pFavorites.EndSelect();
                    }
                    m_pFavorites.Clear();
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }
        /// <summary>Write a description of method SetDescription(FavoriteList, string) here.</summary>    
        public void SetDescription(FavoriteList pFavoriteList, string sDescription)
        {
            // Delegates with the list's key string, so the same key-type check applies.
            SetDescription(pFavoriteList.m_key.ToString(), sDescription);
        }
        /// <summary>
        /// Inserts a new favorite list from the object's properties and then sets its description
        /// separately. It then reads the stored row back into the same object. If
        /// setFavoriteListProperties rejects the properties, MxSaveObjectPropsException is thrown
        /// and nothing is inserted.
        /// </summary>
        public void Insert(FavoriteList favoriteList)
        {
            try
            {
                m_pFavorites.Clear();

                bool bDirty = false;

                // The true flag is the insert-mode argument; Update passes false. bDirty is not
                // used after this call.
                var isPropertiesSaved = favoriteList.setFavoriteListProperties(m_pFavorites, true, ref bDirty);

                if (isPropertiesSaved)
                {
                    // A failed insert is reported with the server's last event description and
                    // stops before the description is set.
                    if (!m_pFavorites.Insert())
                    {
                        throw new MxMaAccessInsertException(m_pFavorites.GetLastEventDesc());
                    }

                    string sDescriptionValue = favoriteList.Description.m_sValue;
                    // The description is written only after the row exists, because SetDescription
                    // acts on the inserted record.
                    m_pFavorites.SetDescription(sDescriptionValue);

                    // Refreshes favoriteList from the server object, so its fields match the
                    // stored row.
                    favoriteList.getFavoriteListProperties(m_pFavorites);
                }
                else
                {
                    throw new MxSaveObjectPropsException();
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        }
        /// <summary>
        /// Deletes the favorite list that a key names. A key of the wrong type throws
        /// MxKeyTypeException; if no list is found, MxFindObjectException is thrown; a failed
        /// delete throws MxMaAccessDeleteException.
        /// </summary>
        public void Delete(string key)
        {
            try
            {
                
                MxKey convertedKey = new MxKey(key);
                // The using block disposes the key on every path out of the block, including the
                // thrown exceptions.
                using (convertedKey)
                {
                    bool isOk = convertedKey.IsForObject(KeyType.ID_FAVORITES);
                    if (!isOk)
                        throw new MxKeyTypeException(key);
                    m_pFavorites.Clear();
                    // Turns the key into filter properties on the cleared shared object, so Select
                    // finds only that list.
                    FavoriteList.convertKeyToProeprties(ref m_pFavorites, key);
                    if (m_pFavorites.Select(1))
                    {
                        if (!m_pFavorites.Delete())
                        {
                            throw new MxMaAccessDeleteException();
                        }
                        m_pFavorites.EndSelect();
                    }
                    else
                    {
                        throw new MxFindObjectException();
                    }
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        }
        /// <summary>
        /// Uses the list's own key string, so the same type check applies.
        /// </summary>
        public void Delete(FavoriteList favoriteList)
        {
            Delete(favoriteList.m_key.ToString());
        }
        /// <summary>
        /// Update the favorite list. 
        ///   - If the object is not selectable because it has been deleted, an Exception is thrown.
        /// </summary>
		public void Update(FavoriteList favoriteList)
        {

            // Writes changed properties and a changed description to an existing list. The row is
            // updated only when setFavoriteListProperties reports a change. The description is
            // compared separately and written through SetDescription when it differs. If either
            // kind of change occurred, the object is refreshed from the server.
            try
            {
                m_pFavorites.Clear();
                FavoriteList.convertKeyToProeprties(ref m_pFavorites, favoriteList.m_key.ToString());

                if (m_pFavorites.Select(1))
                {
                    //validate the object properties.
                    bool bDirty = false;
                    // Validates the properties and copies them onto the selected row; bDirty comes
                    // back true when any value differs.
                    if (favoriteList.setFavoriteListProperties(m_pFavorites, false, ref bDirty))
                    {
                        // When nothing changed, the row update is skipped.
                        if (bDirty)
                        {
                            if (!m_pFavorites.Update())
                            {
                                throw new MxMaAccessUpdateException(m_pFavorites.GetLastEventDesc());
                            }
                        }

                        //Get the description for comparing.
                        Object oDescription = new Object();
                        string sDescriptionValue = "";
                        // A failed or null description read leaves "" as the value for comparison,
                        // so any non-empty description in the object is then written.
                        if (m_pFavorites.GetDescription(out oDescription) && null != oDescription)
                        {
                            sDescriptionValue = oDescription.ToString();
                        }

                        //Update the description if its changed
                        if (0 != sDescriptionValue.CompareTo(favoriteList.Description.m_sValue))
                        {
                            // A changed description goes through SetDescription instead of Update;
                            // it only sets bDirty, so the object is refreshed below.
                            String sDescriptionToBeSet = favoriteList.Description.m_sValue;
                            m_pFavorites.SetDescription(sDescriptionToBeSet);
                            bDirty = true;
                        }

                        if (bDirty)
                        {
                            favoriteList.getFavoriteListProperties(m_pFavorites);
                        }

                        // EndSelect runs only on this success path; each throw above leaves the
                        // selection open until the next Clear.
                        m_pFavorites.EndSelect();
                    }
                    else
                    {
                        throw new MxSaveObjectPropsException();
                    }
                }
                else
                {
                    throw new MxFindObjectException();
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
		}

        /// <summary>
        /// Returns the favorite lists stored in the IConfig recent list of one object type (1, 2 or
        /// 3). They come back in stored order and only those whose relation value equals objectType
        /// - 1 are kept. Other types, a missing record and an empty pattern all give an empty list.
        /// </summary>
        public FavoriteListList ReadRecentEntryList(int objectType)
        {
            var entryList = new FavoriteListList();

            IConfig pConfig = m_pMaHost.CreateObject("MaUtilServer.WinConfig", m_sLoginString) as IConfig;
            switch (objectType)
            {
                case 1:
                case 2:
                case 3:
                    {
                        pConfig.Clear();
                        // Uses the same user, key code and sub-key triple as
                        // UpdateRecentEntryList.
                        pConfig.TaskCode = GetLoggedInUserId();
                        pConfig.KeyCode = "LAST_USED_ENTRY_LIST";
                        switch (objectType)
                        {
                            case 1:
                                {
                                    pConfig.SubKeyCode = "";
                                    break;
                                }
                            case 2:
                                {
                                    pConfig.SubKeyCode = "CSCASE";
                                    break;
                                }
                            case 3:
                                {
                                    pConfig.SubKeyCode = "OPPORTUNITY";
                                    break;
                                }
                        }

                        StringBuilder sb = new StringBuilder();

                        // The pattern starts as "^(". Each stored id is appended as "|(" + id +
                        // ")", and the pattern is closed with ")$".
                        sb.Append(@"^("); // begin regexp

                        // build list
                        string[] lastUsedFavoriteLists = null;
                        // Without a record, the pattern stays "^()$" and the method returns an
                        // empty list.
                        if (pConfig.Select(1))
                        {
                            lastUsedFavoriteLists = pConfig.CharValue.Split(FavoriteList.LIST_ID_SEPARATOR.ToCharArray());
                            for (int i = 0; i < lastUsedFavoriteLists.Length; ++i)
                            {
                                string sFavoriteList = lastUsedFavoriteLists[i];

                                // punctuation if not the first item
                                if (sb.Length != 3)
                                    sb.Append("|");

                                sb.Append("(");
                                sb.Append(sFavoriteList);
                                sb.Append(")");
                            }
                            pConfig.EndSelect();
                        }

                        sb.Append(@")$"); // end regexp

                        // get last used list as string & object
                        if (("^()$") == sb.ToString())
                            break;

                        string sSearchString = sb.ToString();
                        // The pattern goes to ReadList as a search string, with no record limit.
                        var lastUsedFavoriteListCollection = ReadList(sSearchString);

                        // convert all last used favorite lists
                        if (null != lastUsedFavoriteLists)
                        {
                            // The stored ids form the outer loop, so the result follows the stored
                            // order rather than the order of ReadList. Convert.ToInt32 throws
                            // FormatException for a piece that is not a number.
                            foreach (string sLastUsedList in lastUsedFavoriteLists)
                            {
                                // find the favorite lists
                                foreach (FavoriteList favoriteList in lastUsedFavoriteListCollection)
                                {
                                    // Favorites type can be one of <1>, <2> and <3>, which are part of the name, too
                                    if (favoriteList.m_FavLst_Id.m_iValue == Convert.ToInt32(sLastUsedList) &&
                                        favoriteList.m_Rel_To.m_iValue == objectType - 1)
                                    {
                                        // Only lists whose relation value matches this object type
                                        // are added; 1 matches 0, 2 matches 1 and 3 matches 2.
                                        entryList.Add(favoriteList);
                                    }
                                }
                            }
                        }

                        break;
                    }
            }
            // Released on normal exit, including the early break for an empty pattern.
            MxAccess.ReleaseComObject(pConfig);

            return entryList;
        }
           
        /// <summary>
        /// Returns up to five favorite lists from the first LAST_USED_ENTRY_LIST setting of the
        /// logged-in user, read through ConfigSettingAccess. The lists come back in stored order,
        /// and ids with no matching list are skipped. With no setting stored, the result is empty.
        /// </summary>
        public FavoriteListList ReadRecentEntryList()
        {
            const int iNumberOfListItems = 5;
            var retVal = new FavoriteListList();

            IEnumerator oAbList;
            IEnumerator oDynEntryIdList;
            IEnumerator oFavListList;
            SortedList alPotentialMatches = new SortedList();

            StringBuilder regularExpressionBuilder = new StringBuilder();
            regularExpressionBuilder.Append(@"^(");

            int iFounItems = 0;

            string sTaskCode = GetLoggedInUserId();
            ConfigSettingAccess configSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
            // Only the key code and the task code are filtered; no sub-key is given, and only the
            // first setting returned is used.
            string sSearchString = MxSearchString.MakeAND(
                    MxSearchString.MakeEQ(ConfigSetting.KEY_CODE, "LAST_USED_ENTRY_LIST")
                    , MxSearchString.MakeEQ(ConfigSetting.TASK_CODE, sTaskCode));
	
	        ConfigSettingList oConfigList = configSettingAccess.ReadList(sSearchString, 0);
            oAbList = oConfigList.GetEnumerator();
            if(oAbList.MoveNext())
            {
                ConfigSetting oConfigSetting;
                oConfigSetting = oAbList.Current as ConfigSetting;

                string[] SearchStrings = oConfigSetting.StringValue.m_sValue.Split(FavoriteList.LIST_ID_SEPARATOR.ToCharArray());

                try
                {
                    // Every stored piece, empty ones included, goes into the sorted list and the
                    // pattern.
                    int iCounter = 0;
                    while(iCounter < SearchStrings.Length)
                    {
                        // sort them to get them in the correct order
                        alPotentialMatches.Add(Convert.ToString(iCounter).PadLeft(5, '0'), Convert.ToString(SearchStrings[iCounter]));

                        // Before the first item the builder holds only "^(" (length 2), so
                        // LIST_ID_SEPARATOR goes only between items. Example: 5 and 7 give
                        // "^((5)", then the separator, then "(7))$".
                        if (3 < regularExpressionBuilder.Length)
                            regularExpressionBuilder.Append(FavoriteList.LIST_ID_SEPARATOR);

                        regularExpressionBuilder.Append("(");
                        regularExpressionBuilder.Append(Convert.ToString(SearchStrings[iCounter]));
                        regularExpressionBuilder.Append(")");
                        ++iFounItems;

                        ++iCounter;
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            regularExpressionBuilder.Append(")$");

            sSearchString = regularExpressionBuilder.ToString();
            // A pattern other than "^()$" means at least one piece was stored.
            if (0 != sSearchString.CompareTo("^()$"))
            {
                // a single list is searched for directly
                if (1 == iFounItems)
                {
                    // With exactly one id, the pattern is replaced by an equality search on the
                    // list-type keyword field holding that id.
                    sSearchString = MxSearchString.MakeEQ(MxKeywordFields.sFavListType, (string) alPotentialMatches.GetByIndex(0));
                }

                int counter = 0;
                var fllFavoriteLists = ReadList(sSearchString);
                // try to match keys and favoritelist
                oDynEntryIdList = alPotentialMatches.Values.GetEnumerator();

                // Walks the stored ids in order and, for each, takes the first read list whose id
                // string is equal to it, until five lists are collected.
                if (oDynEntryIdList.MoveNext())
                {
                    do
                    {
                        // Stops once iNumberOfListItems (5) lists have been added, however many
                        // ids are stored.
                        if (counter >= iNumberOfListItems) break;

                        string sDynEntryId;
                        sDynEntryId = oDynEntryIdList.Current as string;

                        oFavListList = fllFavoriteLists.GetEnumerator();

                        if (oFavListList.MoveNext())
                        {
                            FavoriteList oFavoriteList;
                            do
                            {
                                oFavoriteList = oFavListList.Current as FavoriteList;

                                // The match compares with the string form of m_FavLst_Id; the
                                // break keeps at most one list per stored id.
                                if (0 == sDynEntryId.CompareTo(Convert.ToString(oFavoriteList.m_FavLst_Id)))
                                {
                                    retVal.Add(oFavoriteList);

                                    ++counter;
                                    break;
                                }

                            } while (oFavListList.MoveNext());
                        }

                    } while (oDynEntryIdList.MoveNext());
                }
            }

            return retVal;
        }

        public FavoriteListList ReadAddressBookRecentEntryList()
        {
            // Recent-list type 1 uses the empty sub-key; 2 and 3 select CSCASE and OPPORTUNITY.
            return (ReadRecentEntryList(1));
        }
        /// <summary>Write a description of ReadCsCaseRecentEntryList() here.</summary>    
        public FavoriteListList ReadCsCaseRecentEntryList()
        {
            return (ReadRecentEntryList(2));
        }
        /// <summary>Write a description of ReadOpportunityRecentEntryList() here.</summary>    
        public FavoriteListList ReadOpportunityRecentEntryList()
        {
            return (ReadRecentEntryList(3));
        }

        /// <summary>Write a description of AddToRecentEntryList(string) here.</summary>    
        // appends one entry, this entry must be a favorite list, favoriites item not allowed
        public void AddToRecentEntryList(string sKey)
        {
            // Puts a favorite-list id first in the ConfigSettingAccess recent list and keeps up to
            // four older ids after it. Example: old lists 3, 5, 8, 9, 11 with new id 8 give 8, 3,
            // 5, 9, 11. A key that is not a favorites key throws MxKeyTypeException.
            MxKey keyKey = new MxKey(sKey);

            if (keyKey.IsForObject(KeyType.ID_FAVORITES))
            {
                int iNewItemID;
                // The id is the key's Value as an integer; Convert.ToInt32 throws for a
                // non-numeric value.
                iNewItemID = Convert.ToInt32(keyKey.Value);

                // add id to list of recently used item id's
                string sTaskCode;
                sTaskCode = GetLoggedInUserId();
                ConfigSettingAccess pConfig = new ConfigSettingAccess(m_pMaHost, m_sLoginString);

                // build new list
                int iEntry;
                ArrayList alNewList = new ArrayList();

                // The new id always comes first, so the list holds at most 1 + 4 = 5 ids.
                alNewList.Add(Convert.ToString(iNewItemID));            // add new item id first, so we have exactly five entries
                
                // ALL of the lists below do have the same type.
                IEnumerator itOldValues;
                // The old order comes from ReadRecentEntryList(), so only ids that still resolve
                // to a readable list are carried over.
                itOldValues = ReadRecentEntryList().GetEnumerator();

                const int c_iMaxRecentlyUsed = 4;
                int iItemsToStore = c_iMaxRecentlyUsed;
                if (itOldValues.MoveNext())
                {
                    do
                    {
                        // Stops after four older ids have been copied.
                        if (0 >= iItemsToStore)
                            break;

                        iEntry = (itOldValues.Current as FavoriteList).m_FavLst_Id.m_iValue;

                        // check entry 
                        if (iEntry != iNewItemID)
                        {
                            // The new id is skipped among the old ones, so it appears only once,
                            // at the front.
                            alNewList.Add(Convert.ToString(iEntry));
                            --iItemsToStore;
                        }
                        
                    }while (itOldValues.MoveNext());
                }

                // SaveRecentEntryList stores the list for this task code; the access object is
                // then disposed.
                pConfig.SaveRecentEntryList(sTaskCode, alNewList);
                pConfig.Dispose();
            }
            else
            {
                throw new MxKeyTypeException(sKey);
            }
        }

        /// <summary>Write a description of AddToRecentEntryList(string) here.</summary>
        /// <see cref="FavoriteListAccess.AddToRecentEntryList(string)"/>
        public void AddToRecentEntryList(int objectType, string lastUsedFavoriteListKey)
        {
            // Validates nothing itself; convertKeyToCode and the object-type switch in
            // UpdateRecentEntryList decide what happens.
            UpdateRecentEntryList(objectType, lastUsedFavoriteListKey, true);
        }	// AddToRecentEntryList(int, string)

        public void AddToRecentEntryList(FavoriteList favoriteList)
        {
            string key = favoriteList.m_key.ToString();
            int iTypeDesc = favoriteList.m_Rel_To.m_iValue;
            // The type comes from the list's relation value: 0, 1 and 2 become 1, 2 and 3, and
            // anything else becomes 1.
            int recentlyUsedObjectType = GetRecentlyUsedObjectType(iTypeDesc);

            UpdateRecentEntryList(recentlyUsedObjectType, key, true);
        }
        public void RemoveFromRecentEntryList(FavoriteList favoriteList)
        {
            string key = favoriteList.m_key.ToString();
            int iTypeDesc = favoriteList.m_Rel_To.m_iValue;
            int recentlyUsedObjectType = GetRecentlyUsedObjectType(iTypeDesc);

            // The same mapping as for adding, with addOrDelete false, so the id is dropped from
            // that type's list.
            UpdateRecentEntryList(recentlyUsedObjectType, key, false);
        }
        public void RemoveFromRecentEntryList(int objectType, string lastUsedFavoriteListKey)
        {
            UpdateRecentEntryList(objectType, lastUsedFavoriteListKey, false);
        }

        /// <summary>Write a description of ClearRecentEntryList() here.</summary>    
        public void ClearRecentEntryList()
        {
            // Clears every recent-list setting of this task code, whatever its object
            // type.
            string sTaskCode = GetLoggedInUserId();
            // Deletes through ConfigSettingAccess for this task code only; the access object is
            // disposed afterwards.
            ConfigSettingAccess pConfig = new ConfigSettingAccess(m_pMaHost, m_sLoginString);

            pConfig.DeleteRecentEntryList(sTaskCode);
            
            pConfig.Dispose();
        }

        /// <summary>Write a description of ClearRecentEntryList(int) here.</summary>    
        public void ClearRecentEntryList(int objectType)
        {
            // Empties the IConfig recent list of one object type by writing an empty string into
            // the existing record. The record stays, and if no record or an unsupported type is
            // given, nothing changes.
            IConfig pConfig = m_pMaHost.CreateObject("MaUtilServer.WinConfig", m_sLoginString) as IConfig;

            switch (objectType)
            {
            case 1:
            case 2:
            case 3:
                {
                    pConfig.Clear();
                    pConfig.TaskCode = GetLoggedInUserId();
                    pConfig.KeyCode = "LAST_USED_ENTRY_LIST";
                    switch (objectType)
                    {
                    case 1:
                        {
                            pConfig.SubKeyCode = "";
                            break;
                        }
                    case 2:
                        {
                            pConfig.SubKeyCode = "CSCASE";
                            break;
                        }
                    case 3:
                        {
                            pConfig.SubKeyCode = "OPPORTUNITY";
                            break;
                        }
                    }

                    // build list
                    if (pConfig.Select(1))
    		        {
                        // An empty value is read by ReadRecentEntryList(int) as one empty piece
                        // rather than as a missing record.
                        pConfig.CharValue = "";
                        pConfig.Update();

                        pConfig.EndSelect();
		            }

                    break;
                }
            }                

            MxAccess.ReleaseComObject(pConfig);
            
        }

        /// <summary>Write a description of AddIn_AddEntry(int, int, int) here.</summary>    
        public void AddIn_AddEntry(int list, int dbid, int seqnum)
        {
            // Inserts one entry row for the given list id, data-machine id and sequence number. No
            // key conversion or check is made, and the Insert result is not examined.
            IFavoritesData pFavoritesData = m_pMaHost.CreateObject("MaUtilServer.WinFavoritesData", m_sLoginString) as IFavoritesData;

            pFavoritesData.Clear();
            pFavoritesData.Type_Id = list;

            pFavoritesData.Data_Machine_Id_Ref = dbid;
            pFavoritesData.Sequence_Number_Ref = seqnum;

            pFavoritesData.Insert();

            MxAccess.ReleaseComObject(pFavoritesData);
        }

        /// <summary>Write a description of ReadListOfDbIdSeqNo(ArrayList) here.</summary>    
        public ArrayList ReadListOfDbIdSeqNo(ArrayList pKeyList)
        {
            // get work around - reading ListofDbIdSeqNo

            IAccount pAccount;
            IOppSearcher pOpportunity;
            ICSCase pCsCase;

            // Resolves entry keys to "dataMachineId~sequenceNumber" strings by selecting the
            // matching cases, opportunities or accounts; the first key decides which kind is
            // searched. The strings come back in the order the server selects the rows, not in key
            // order. An empty list, TL_CAMPAIGN keys or no matches give an empty list.
            uint iCounter = 0;
	
	        // read the the entries from the database
	        ArrayList alIdListToRemove = new ArrayList();
	
	        uint uNumberOfKeysInList = (uint) pKeyList.Count;

            if (iCounter < uNumberOfKeysInList)
            {   
                uint         iCounterInner;
                IEnumerator  eKeyEnumerator;

                // Only the first key's type is checked; the other keys are treated as the same
                // kind.
                MxKey FirstKey = new MxKey(pKeyList[0].ToString());

		        if (FirstKey.IsForObject("CSCASE"))
                {
			        pCsCase = m_pMaHost.CreateObject("MaUtilServer.WinCSCase", m_sLoginString) as ICSCase;
			        pCsCase.Clear();

			        // set filter
			        pCsCase.SubFilterStart(false, false);

			        // search for matching case keys
                    iCounterInner = 0;
                    eKeyEnumerator = pKeyList.GetEnumerator();

                    if (eKeyEnumerator.MoveNext())
                    {
			            do
                        {
                        // Every non-empty Value1 is assigned to Case_Id inside one sub-filter, and
                        // each one is counted.
                        string csCaseId = new MxKey(eKeyEnumerator.Current.ToString()).Value1;
				        if(0 < csCaseId.Length)
				        {
					        pCsCase.Case_Id = csCaseId;
					        ++iCounterInner;
				        }
			            } while (eKeyEnumerator.MoveNext());
                    }

		            pCsCase.SubFilterEnd();

			        // read case list
                    if (0 < iCounterInner)
                    {
			            if (pCsCase.Select(0))
			            {
				            do
				            {
                            // Each selected row is written as its data-machine id and sequence
                            // number joined by "~", the form that GetDataMachineIdSequenceNumber
                            // parses.
                            alIdListToRemove.Add(Convert.ToString(pCsCase.Data_Machine_Id) + "~" + Convert.ToString(pCsCase.Sequence_Number));
				            } while (pCsCase.GetNext());

				            pCsCase.EndSelect();
			            }
                    }
			
			        // clear all criteria
			        pCsCase.Clear();

			        MxAccess.ReleaseComObject(pCsCase);
		        }
                else if (FirstKey.IsForObject("OPPORTUNITY"))
                {
			        pOpportunity = m_pMaHost.CreateObject("MaUtilServer.WinOpps", m_sLoginString) as IOppSearcher;
			        pOpportunity.Clear();

			        // set filter
			        pOpportunity.SubFilterStart(false, false);

			        // search for matching opportunity keys
                    iCounterInner = 0;

                    eKeyEnumerator = pKeyList.GetEnumerator();

                    if (eKeyEnumerator.MoveNext())
                    {
                        do
                        {

                            // Same pattern as the case branch, using Opp_Id.
                            string oppId = new MxKey(eKeyEnumerator.Current.ToString()).Value1;
                            if(0 < oppId.Length)
				            {
					            pOpportunity.Opp_Id = oppId;
					            ++iCounterInner;
				            }

                        } while (eKeyEnumerator.MoveNext());
                    }

			        pOpportunity.SubFilterEnd();

			        // read opportunity list
                    if (0 < iCounterInner)
                    {
			            if (pOpportunity.Select(0))
			            {
				            do
				            {
                                alIdListToRemove.Add(Convert.ToString(pOpportunity.Data_Machine_Id) + "~" + Convert.ToString(pOpportunity.Sequence_Number));
				            } while (pOpportunity.GetNext());

				            pOpportunity.EndSelect();
			            }
                    }
			
			        // clear all criteria
			        pOpportunity.Clear();

			        MxAccess.ReleaseComObject(pOpportunity);
		        }
                else if (FirstKey.IsForObject("TL_CAMPAIGN"))
                {
                    // nothing to read for campaigns
		        }
		        else
		        {
			        // Keys of any other type are searched as accounts by client id and contact
			        // number.
			        pAccount = m_pMaHost.CreateObject("MaUtilServer.WinAccount", m_sLoginString) as IAccount;
			        pAccount.Clear();
			
			        // set filter
			        pAccount.SubFilterStart(false, false);

			        // search for matching account primary keys
                    iCounterInner = 0;

                    eKeyEnumerator = pKeyList.GetEnumerator();

                    if (eKeyEnumerator.MoveNext())
                    {
                        do
                        {
                            MxKey SecondKey = new MxKey(eKeyEnumerator.Current.ToString());
                            string sClientId = SecondKey.Value1;
                            // Value2 is parsed before the client id is checked, so a non-numeric
                            // Value2 throws FormatException even for a key with an empty client
                            // id.
                            int count = int.Parse(SecondKey.Value2);
                            if (0 < sClientId.Length)
                            {
                                // Each account key gets its own nested group, so the client id and
                                // the contact number are matched together for that key.
                                pAccount.SubFilterStart(true, false);
                                pAccount.Client_Id = sClientId;
                                pAccount.Contact_Number = count;
                                pAccount.SubFilterEnd();

                                ++iCounterInner;
                            }

                        } while (eKeyEnumerator.MoveNext());
                    }

			        pAccount.SubFilterEnd();

			        // read account list
                    if (0 < iCounterInner)
                    {
			            if (pAccount.Select(0))
			            {
				            do
				            {
                                // Accounts produce the same "machineId~sequenceNumber" form as the
                                // other branches.
                                alIdListToRemove.Add(Convert.ToString(pAccount.Data_Machine_Id) + "~" + Convert.ToString(pAccount.Sequence_Number));
				            } while (pAccount.GetNext());

				            pAccount.EndSelect();
			            }
                    }
			
			        // clear all criteria
			        pAccount.Clear();

			        MxAccess.ReleaseComObject(pAccount);
		        }
	        }

            return alIdListToRemove;
        }

        /// <summary>Write a description of GetDataMachineIdSequenceNumber(string, ref uint, ref uint) here.</summary>    
        public void GetDataMachineIdSequenceNumber(string sKeyValue, ref uint iDataMachineId, ref uint iSequenceNumber)
        {
            // Both outputs are reset first, so they stay 0 when there is no "~", when "~" is the
            // last character, or on an early exit.
            iDataMachineId = 0;
            iSequenceNumber = 0;

            try
            {
                // Only the first "~" splits the string. Example: "12~345" gives 12 and 345, while
                // "1~2~3" throws FormatException because "2~3" is not a number.
                int iSeperator = sKeyValue.IndexOf("~");
                if (iSeperator >= 0)
                {
                    int idx = iSeperator;
                    // The loop body runs at most once: it breaks either on a trailing "~" or after
                    // parsing both parts.
                    while(idx >= 0)
                    {
                        int iNextChar = idx + 1;

                        if (iNextChar >= sKeyValue.Length)
                            break;
                        // If the second parse throws, iDataMachineId already holds its parsed
                        // value when the exception propagates.
                        iDataMachineId = (uint) long.Parse(sKeyValue.Substring(0, iSeperator));
                        iSequenceNumber = (uint) long.Parse(sKeyValue.Substring(iNextChar));

                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion access methods

        #region local private methods

        /// <summary>
        /// Turns a favorites key string into its numeric id. An empty string skips the loop, and a
        /// key of another type breaks out of it; both end in MxKeyTypeException. A valid key
        /// returns on the first pass, and a non-numeric Value throws from Convert.ToInt32.
        /// </summary>
        private int GetFavoriteListId(string sKeyString)
        {

            MxKey sKey = null;
            for (int i = 0; i < sKeyString.Length; i++)
            {
                sKey = new MxKey(sKeyString);
                bool bKeyIsOk = sKey.IsForObject(KeyType.ID_FAVORITES);
                if (!bKeyIsOk)
                {
                    break;
                }
                using (sKey)
                {
                    // The using block disposes the key after its value has been read.
                    return Convert.ToInt32(sKey.Value);
                }
            }

            throw new MxKeyTypeException(sKeyString);
        }

        #endregion local private methods
        #region IDisposable Support

        /// <summary>
        /// On explicit disposal, the shared favorites object is released first; the finally block
        /// still disposes the base if that release throws. Finalizer-path disposal leaves the COM
        /// object untouched and passes false to the base.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				try
				{
                    // After this call the shared favorites object must not be used again by any
                    // method of this instance.
                    ReleaseComObjects();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
            }
        }
		#endregion IDisposable Support
    }
}
