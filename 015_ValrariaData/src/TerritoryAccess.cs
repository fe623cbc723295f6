using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Reflection;

using BridaTix;

namespace Valraria.Data
{
	/// <summary>
	/// Business object for Territory object.
	/// </summary>
	public class TerritoryAccess : MxAbAccess
	{
		private const int kNoRecordsFound = 2007;

		private BridaTix.ITerritory			m_ITerritoryObj;
		private BridaTix.ITerritoryManager	m_ITerritoryManagerObj;
		private BridaTix.IAccount			m_IAbEntryObj;

												// align stats
		private int				mm_iRetrieved;			// records retrieved
		private int				mm_iAligned;			// records changed
		private int				mm_iUnassigned;			// records set to Un-assigned
		private int				mm_iSkipped;			// records left un-changed
		private int				mm_iFailed;				// records that failed to update


		private void resetAlignStats()
		{
			mm_iRetrieved = mm_iAligned = mm_iUnassigned = mm_iSkipped = mm_iFailed = 0;
		}


		/// <summary>
		/// Returns the territory id held in the key's value, not a catalog id. Throws
		/// MxKeyTypeException for an empty key or a key for another object. A non-numeric value
		/// makes Convert.ToInt32 throw.
		/// </summary>
		private int GetCatalogForTerritory(string sKey )
		{
			if (0 == sKey.Length)
			{
				throw new MxKeyTypeException(sKey);
			}

			using (MxKey key = new MxKey(sKey))
			{
				if (false == key.IsForObject(StringLookup.coe(30946)))
				{
					throw new MxKeyTypeException(sKey);
				}

				return System.Convert.ToInt32(key.Value);
			}
		}


		/// <summary>
		/// Links a territory to a search catalog id, where 0 unlinks it. The row is written only
		/// when the id differs, and a missing territory is ignored.
		/// </summary>
		private void SetCatalogForTerritory(string sKey, int iCatalogId)
		{
			int iTerritoryId = GetCatalogForTerritory(sKey);
			try
			{
				m_ITerritoryObj.Clear();
				m_ITerritoryObj.Territory_Id = iTerritoryId;
				if (m_ITerritoryObj.Select(0))
				{
					if (m_ITerritoryObj.Catalog_Id != iCatalogId)
					{
						m_ITerritoryObj.Catalog_Id = iCatalogId;
						m_ITerritoryObj.Update();
					}
					m_ITerritoryObj.EndSelect();
				}
				else if (kNoRecordsFound != m_ITerritoryObj.GetLastEventCode())
				{
					throw new MxMaAccessReadException(m_ITerritoryObj.GetLastEventDesc());
				}
			}
			catch (System.Runtime.InteropServices.COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}


		/// <summary>
		/// Returns the catalog id stored on the territory row, or 0 when there is none or the
		/// territory is missing.
		/// </summary>
		private int GetCatalogIdFromTerritory(string sKey)
		{
			int iCatalogId = 0;
			int iTerritoryId = GetCatalogForTerritory(sKey);

			try
			{
				m_ITerritoryObj.Clear();
				m_ITerritoryObj.Territory_Id = iTerritoryId;
				if (m_ITerritoryObj.Select(0))
				{
					iCatalogId = m_ITerritoryObj.Catalog_Id;
					m_ITerritoryObj.EndSelect();
				}
				else if (kNoRecordsFound != m_ITerritoryObj.GetLastEventCode())
				{
					throw new MxMaAccessReadException(m_ITerritoryObj.GetLastEventDesc());
				}
			}
			catch (System.Runtime.InteropServices.COMException comEx)
			{
				throw new MxMaAccessComException((comEx).ToString());
			}

			return iCatalogId;
		}


		private void moveTerritory(bool bMoveUp, string sTargetKey)
		{
			string sSearchString = MxSearchString.MakeKEY(sTargetKey);
			Territory target = ReadList(sSearchString)[0];
			TerritoryList TL = ReadList("");
			SortedList SL = new SortedList();
			foreach (Territory TO in TL)
			{
				// The sort key is the alternate sort value followed by the name, as text. A
				// colliding key gets a suffix appended until it is unique, so territories with
				// equal values keep distinct slots.
				string index = TO.AlternateSortValue.ToString() + TO.Name.ToString();
				while (SL.ContainsKey(index))
				{
					index += StringLookup.coe(60151);
				}

				SL.Add(index, TO);
			}

			// find the index of the territory in the sorted list
			int iIndex = 0;
			foreach (Territory TO in SL.Values)
			{
				if (0 == TO.m_key.ToString().CompareTo(target.m_key.ToString()))
				{
					target = TO;
					break;
				}

				++iIndex;
			}

			// get the new index based on the move direction
			if (bMoveUp)
			{
				// Moves are clamped, so moving the first territory up or the last one down leaves
				// it in place, but every territory is still renumbered.
				iIndex -= 1;
				if (0 > iIndex)
				{
					iIndex = 0;
				}
			}
			else
			{
				iIndex += 1;
				if (SL.Values.Count <= iIndex)
				{
					iIndex = SL.Values.Count - 1;
				}
			}

			// renumber the territories with the moved territory placed at the new index
			const int kFirstSortOrder = -1431655766;
			// Each call to UpdateSortOrder lowers the value by 21845, so the territories get
			// -1431655766, -1431677611, -1431699456 and so on, in list order.
			int iTerritorySortOrder = kFirstSortOrder;
			bool bTargetPlaced = false;
			int i1 = 0;
			foreach (Territory TO in SL.Values)
			{
				// The target is left out here and written just before the territory that now sits
				// at the new index.
				if (0 == TO.m_key.ToString().CompareTo(target.m_key.ToString()))
				{
					continue;
				}

				if (i1 == iIndex)
				{
					UpdateSortOrder(target.TerritoryId.m_iValue, ref iTerritorySortOrder);
					bTargetPlaced = true;
				}

				UpdateSortOrder(TO.TerritoryId.m_iValue, ref iTerritorySortOrder);
				++i1;
			}

			// When the new index is the last slot, the loop ends before reaching it, so the target
			// is written last.
			if (false == bTargetPlaced)
			{
				UpdateSortOrder(target.TerritoryId.m_iValue, ref iTerritorySortOrder);
			}
		}


		/// <summary>
		/// Writes the sort order to one territory only when it differs, then always lowers the
		/// counter. This keeps the numbering evenly spaced whether or not a row was written. A
		/// missing territory throws MxFindObjectException.
		/// </summary>
		private void UpdateSortOrder(int iTerritoryId, ref int iTerritorySortOrder)
		{
			m_ITerritoryObj.Clear();
			try
			{
				m_ITerritoryObj.Clear();
				m_ITerritoryObj.Territory_Id = iTerritoryId;
				if (m_ITerritoryObj.Select(1))
				{
					if (m_ITerritoryObj.SortOrder != iTerritorySortOrder)
					{
						m_ITerritoryObj.SortOrder = iTerritorySortOrder;
						if (false == m_ITerritoryObj.Update())
						{
							throw new MxMaAccessUpdateException(m_ITerritoryObj.GetLastEventDesc());
						}
					}
					m_ITerritoryObj.EndSelect();
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}

			m_ITerritoryObj.Clear();

			// step down to space sort order numbers
			iTerritorySortOrder -= 21845;
		}

		private List<string>  getMatchingEntriesFromSearchString(string sSearchString)
		{
			List<string> KList = new List<string>();
			try
			{
				m_IAbEntryObj.Clear();

				bool bSelectWithList = false;
				if (0 == sSearchString.IndexOf(StringLookup.coe(30237)) ||
					0 == sSearchString.IndexOf(StringLookup.coe(98192)))
				{
					bSelectWithList = true;
				}

				bool bSelectFromFavoriteList = false;
				// A favorite-list marker at the start takes precedence over the list markers
				// checked above.
				bSelectFromFavoriteList = 0 != sSearchString.IndexOf(StringLookup.coe(30106))
					? bSelectFromFavoriteList
					: true;

				bool bSelectStatus = false;
				if (false == bSelectFromFavoriteList)
				{
					if (bSelectWithList)
					{
						using (AbEntrySearchString seachString = new AbEntrySearchString(m_pMaHost, m_sLoginString, sSearchString))
						{
							seachString.SetFilters(ref m_IAbEntryObj);
							bSelectStatus = m_IAbEntryObj.SelectWithList(seachString.m_incList);
						}
					}
					else
					{
						// The record-type filters and the caller's filters are added inside the
						// nested filter groups. Each BeginSelectFilter needs its own
						// EndSelectFilter before Select.
						m_IAbEntryObj.BeginSelectFilter(true);
						m_IAbEntryObj.BeginSelectFilter(false);
						m_IAbEntryObj.SetFilterLike(StringLookup.coe(52456), StringLookup.coe(17502), false, false);
						m_IAbEntryObj.SetFilterLike(StringLookup.coe(52456), StringLookup.coe(17504), false, false);
						m_IAbEntryObj.SetFilterLike(StringLookup.coe(52456), StringLookup.coe(32361), false, false);
						m_IAbEntryObj.SetFilterLike(StringLookup.coe(52456), StringLookup.coe(32364), false, false);
						m_IAbEntryObj.EndSelectFilter();
						if (null != sSearchString && 0 < sSearchString.Length)
						{
							using (AbEntrySearchString seachString = new AbEntrySearchString(m_pMaHost, m_sLoginString, sSearchString))
							{
								seachString.SetFilters(ref m_IAbEntryObj);
							}
						}
						m_IAbEntryObj.EndSelectFilter();
						bSelectStatus = m_IAbEntryObj.Select(0);
					}
				}
				else
				{
					using (AbEntrySearchString seachString = new AbEntrySearchString(m_pMaHost, m_sLoginString, sSearchString))
					{
						seachString.SetFilters(ref m_IAbEntryObj);
						bSelectStatus = m_IAbEntryObj.SelectFromFavoriteList(seachString.m_incListLength);
					}
				}

				if (true == bSelectStatus)
				{
					MxKey key = new MxKey();
					do
					{
						if (0 == m_IAbEntryObj.Record_Type.CompareTo(StringLookup.coe(17502)))
						{
							key.ObjectName = StringLookup.coe(17532);
						}
						else if (0 == m_IAbEntryObj.Record_Type.CompareTo(StringLookup.coe(17504)))
						{
							key.ObjectName = StringLookup.coe(17420);
						}
						else if (0 == m_IAbEntryObj.Record_Type.CompareTo(StringLookup.coe(32361)) ||
								 0 == m_IAbEntryObj.Record_Type.CompareTo(StringLookup.coe(32364)))
						{
							key.ObjectName = StringLookup.coe(17412);
						}

						// The key value is the client id, a separator and the contact number.
						key.Value = m_IAbEntryObj.Client_Id + StringLookup.coe(17518) + System.Convert.ToString(m_IAbEntryObj.Contact_Number);
						KList.Add(key.ToString());
					}
					while (m_IAbEntryObj.GetNext() == true);

					m_IAbEntryObj.EndSelect();
				}
				else if (kNoRecordsFound != m_IAbEntryObj.GetLastEventCode())
				{
					throw new MxMaAccessReadException(m_IAbEntryObj.GetLastEventDesc());
				}
			}
			catch (System.Runtime.InteropServices.COMException comEx)
			{
				throw new MxMaAccessComException((comEx).ToString());
			}
			m_IAbEntryObj.Clear();

			return KList;
		}


		/// <summary>
		/// Updates all Contact objects to set Territory based on Territory SearchString using this business object
		/// </summary>
		/// <param name="sSearchString">Search string that selects the contacts to align.</param>
		/// <param name="bOverwriteSetByManager">When false, contacts whose Territory was set by a manager are left unchanged.
		///								When true, those contacts are aligned as well.</param>
		/// <param name="bResetOnly">When true, contacts are reset and not updated (Territory and Territory Status are cleared).</param>
		public void AlignAbEntryList(string sSearchString, bool bOverwriteSetByManager, bool bResetOnly)
		{
			string sContactObjectSearchString;
			// A search string that already contains either list marker anywhere is used as given.
			// Any other string is limited by AND to two record types.
			if (-1 != sSearchString.IndexOf(StringLookup.coe(30237)) ||
				-1 != sSearchString.IndexOf(StringLookup.coe(30106)))
			{
				sContactObjectSearchString = sSearchString;
			}
			else
			{
				sContactObjectSearchString = MxSearchString.MakeAND(MxSearchString.MakeOR(MxSearchString.MakeEQ(StringLookup.coe(72040), StringLookup.coe(17532)),
																						 MxSearchString.MakeEQ(StringLookup.coe(72040), StringLookup.coe(17420))),
																	sSearchString);
			}

			List<string> ChangedRecordsKList = getMatchingEntriesFromSearchString(sContactObjectSearchString);
			Hashtable records = new Hashtable();
			// An empty value marks a record that no territory has claimed yet. Hashtable.Add
			// throws if the same key is listed twice.
			foreach (string s in ChangedRecordsKList)
				records.Add(s, "");
			string sMngObjectSearchString = "";
			// Above 10,000 records no key restriction is built, so each territory query runs over
			// the whole address book. The records table still limits which entries get aligned.
			if (ChangedRecordsKList.Count <= 10000)
			{
				List<string> MKList = new List<string>();
				foreach (string s in ChangedRecordsKList)
				{
					// Each record key becomes one term, and all terms are joined by OR to form the
					// restriction added to every territory query.
					MKList.Add(StringLookup.coe(30101) + s + StringLookup.coe(18645));
				}

				sMngObjectSearchString = MxSearchString.MakeOR(MKList.ToArray());
			}
			Align(records, sMngObjectSearchString, bOverwriteSetByManager, bResetOnly);
		}


		private void Align(Hashtable records, string sGlobalMngObjectSearchString, bool bOverwriteSetByManager, bool bResetOnly)
		{
			// Clear out align stats
			resetAlignStats();

			TerritoryList TL;

														// managers of each territory, by territory key.
														// The entry with the empty key holds no managers and applies
														// to the records that fall into no territory.
			Hashtable managersHashTable = new Hashtable();
			managersHashTable.Add("", new List<string>());
			TL = ReadList("");
			// Territories are visited from the last in list order back to the first, and a record
			// keeps the first territory that claims it, so later entries in the list take
			// precedence over earlier ones.
			for (int iTerritory = TL.Count - 1; iTerritory >= 0; --iTerritory)
			{
				Territory territory = TL[iTerritory];

				// Run the search agains each of the contacts based on the Territory's
				// search string and save the matching cids in the list.
				string sLocalSearchString;
				string sTerritoryKey = territory.m_key.ToString();

				if (true == territory.CatchAll.Value)
				{
					// A catch-all territory takes every record still unclaimed and ends the loop.
					// Territories before it in the list are never searched, and their managers are
					// not collected.
					SetCatalogOnAbEntrysToTerritory(records, sTerritoryKey, null);
					List<string> oManagerList = new List<string>();
					foreach (string sUserId in territory.m_ManagerList)
					{
						oManagerList.Add(sUserId);
					}

					managersHashTable.Add(sTerritoryKey, oManagerList);

					// the catch-all territory takes all remaining entries
					break;
				}
				else
				{
					bool bMatchAll = false;

					// retrieve the search string for this territory
					sLocalSearchString = ReadSearchStringForTerritory(sTerritoryKey, ref bMatchAll);

					// append the global search string to the territory query
					if (0 < sGlobalMngObjectSearchString.Length)
					{
						sLocalSearchString = MxSearchString.MakeAND(sLocalSearchString, sGlobalMngObjectSearchString);
					}

					// Run the complete search string against the database and track all Contacts that match the search string.
					List<string> ChangedRecordsKList = getMatchingEntriesFromSearchString(sLocalSearchString);

					// set these contacts to have this territory catalog.
					SetCatalogOnAbEntrysToTerritory(records, sTerritoryKey, ChangedRecordsKList);

					// track the manager ids for to set on the entries later
					List<string> oManagerList = new List<string>();
					foreach (string sUserId in territory.m_ManagerList)
					{
						oManagerList.Add(sUserId);
					}
					managersHashTable.Add(sTerritoryKey, oManagerList);
				}
			}

			// build map of territory id to territory name to use when creating Notes
			Hashtable territoryMap = BuildTerritoryNamesMap(TL);

			// write a note to every entry that has been updated
			INotes note = m_pMaHost.CreateObject(StringLookup.coe(5781), m_sLoginString) as BridaTix.INotes;

			foreach (object key in records.Keys)
			{
				string sClientID;
				string sTerritoryKey;

				sClientID = key.ToString();
				sTerritoryKey = records[key].ToString();

				AlignItem(note, territoryMap, managersHashTable, sClientID, sTerritoryKey, bOverwriteSetByManager, bResetOnly);
			}

			// clean up
			note.Clear();
			MxAccess.ReleaseComObject(note);
		}

		private void SetCatalogOnAbEntrysToTerritory(Hashtable records, string territoryKey, List<string> changedRecordKList)
		{
			if (null != changedRecordKList)
			{
				foreach (string s in changedRecordKList)
				{
					// Only records from the alignment set that no territory has claimed yet are
					// taken. Matches outside the set are ignored, which keeps the result right
					// even when no key restriction was added to the territory query.
					if (records.ContainsKey(s) && 0 == records[s].ToString().Length)
					{
						records[s] = territoryKey;
					}
				}
			}
			else
			{
				// add the remaining default entries for the catch all
				ArrayList copyRecordKeys = new ArrayList(records.Keys);
				// Iterates a copy of the keys because setting a Hashtable value through the
				// indexer while enumerating its Keys makes the enumerator throw.
				foreach (string sClientID in copyRecordKeys)
				{
					if (0 != records[sClientID].ToString().Length)
						continue;

					records[sClientID] = territoryKey;
				}
			}
		}


		private void AlignItem(INotes note,
							   Hashtable territoryNamesMap,
							   Hashtable managersMap,
							   string sClientID,
							   string sTerritoryKey,
							   bool bOverwriteSetByManager,
							   bool bResetOnly)
		{
			int iNowTerritoryID,
				iToBeTerritoryID = 0,
				iTerritoryStatus = 0;
			bool bSetByManager;

			List<string> oNowMngIDCollection;
			List<string> oToBeMngIDCollection;

			AbEntryAccess oAbEntryManager = new AbEntryAccess(m_pMaHost, m_sLoginString);	// for updating manager values

			// Retrieve existing Territory Info and determine
			// New Territory based on where this Contact falls
			// in the hierarchy.
			string clientId = new MxKey(sClientID).Value1;

			if (0 < sTerritoryKey.Length)
			{
				iToBeTerritoryID = System.Int32.Parse(new MxKey(sTerritoryKey).Value);
			}

			oNowMngIDCollection = new List<string>();
			oToBeMngIDCollection = new List<string>();
			m_IAbEntryObj.Clear();
			m_IAbEntryObj.Client_Id = clientId;
			m_IAbEntryObj.Contact_Number = 0;
			// Only the record with contact number 0 is read. A client that is not found is not
			// counted and stays unchanged.
			if (true == m_IAbEntryObj.Select(1))
			{
				++mm_iRetrieved;

				iNowTerritoryID = m_IAbEntryObj.Territory_Id;
				int iNowTerritoryStatus = m_IAbEntryObj.Territory_Status;

				if (false == string.IsNullOrEmpty(m_IAbEntryObj.Assigned_To))
				{
					// When Assigned_To equals this value, compared case-insensitively, the current
					// managers are read from the territory manager table for the record's current
					// territory instead.
					if (0 != string.Compare(m_IAbEntryObj.Assigned_To, StringLookup.coe(25254), true))
					{
						oNowMngIDCollection.Add(m_IAbEntryObj.Assigned_To);
					}
					else
					{
						m_ITerritoryManagerObj.Clear();
						m_ITerritoryManagerObj.Territory_Id = m_IAbEntryObj.Territory_Id;
						if (true == m_ITerritoryManagerObj.Select(0))
						{
							do
							{
								oNowMngIDCollection.Add(m_ITerritoryManagerObj.Manager_Id);
							}
							while (m_ITerritoryManagerObj.GetNext() == true);

							m_ITerritoryManagerObj.EndSelect();
						}
					}
				}

				// Status 201 marks a territory set by a manager. Such records are touched only
				// when bOverwriteSetByManager is true.
				bSetByManager = (201 == iNowTerritoryStatus);
				oToBeMngIDCollection.AddRange(oNowMngIDCollection);

				bool bApply = false;
				if (false == bSetByManager || true == bOverwriteSetByManager)
				{
					if (true == bResetOnly)
					{
						// Managers are cleared only when both territory and status are set. The
						// record counts as unassigned when either is set. Territory and status
						// always go to 0.
						if (0 != iNowTerritoryID && 0 != iNowTerritoryStatus)
						{
							oToBeMngIDCollection.Clear();
						}
						iToBeTerritoryID = 0;
						iTerritoryStatus = 0;

						if (0 != iNowTerritoryID || 0 != iNowTerritoryStatus)
						{
							++mm_iUnassigned;
						}

						bApply = true;
					}
					else if (0 == iToBeTerritoryID)
					{
						// No territory claimed this record. One that had a territory loses it,
						// gets status 1, keeps its managers and is counted as aligned. One without
						// a territory is left unchanged.
						if (0 < iNowTerritoryID)
						{
							iTerritoryStatus = 1;
							++mm_iAligned;
							bApply = true;
						}
						else
						{
							oToBeMngIDCollection.Clear();
						}
					}
					else
					{
						// A claimed record gets status 102 and the managers of its new territory.
						iTerritoryStatus = 102;
						try
						{
							oToBeMngIDCollection.Clear();
							foreach (string sPerson in (List<string>)managersMap[sTerritoryKey])
							{
								oToBeMngIDCollection.Add(User.GetUserIdFromKey(sPerson));
							}
						}
						catch (System.Exception)
						{
							// A territory missing from the manager map yields null from the cast,
							// so the loop throws. The current managers are then kept.
							oToBeMngIDCollection.Clear();
							oToBeMngIDCollection.AddRange(oNowMngIDCollection);
						}

						// Both outcomes go on to apply the changes, but when nothing differs no
						// field is set and nothing is written.
						if (iNowTerritoryID == iToBeTerritoryID &&
							true == AreCollectionsEqual(oToBeMngIDCollection, oNowMngIDCollection) &&
							iTerritoryStatus == iNowTerritoryStatus)
						{
							++mm_iSkipped;
						}
						else
						{
							++mm_iAligned;
						}

						bApply = true;
					}
				}

				if (true == bApply)
				{
					bool bDoneOnce = false;
					if (iNowTerritoryID != iToBeTerritoryID)
					{
						m_IAbEntryObj.Territory_Id = iToBeTerritoryID;
						bDoneOnce = true;
					}

					if (iNowTerritoryStatus != iTerritoryStatus)
					{
						m_IAbEntryObj.Territory_Status = iTerritoryStatus;
						bDoneOnce = true;
					}

					// The comparison above has sorted both manager lists, so the note lists
					// managers in sorted order.
					if (false == AreCollectionsEqual(oToBeMngIDCollection, oNowMngIDCollection))
					{
						m_IAbEntryObj.Assigned_To = User.GetUserIdFromKey(AbEntry.GetAccountManagerValue((List<string>)managersMap[sTerritoryKey]));
						bDoneOnce = true;
					}

					if (true == bDoneOnce)
					{
						if (true == m_IAbEntryObj.Update())
						{
							if (false == AreCollectionsEqual(oToBeMngIDCollection, oNowMngIDCollection))
							{
								// Account managers are replaced only after the record update
								// succeeds.
								oAbEntryManager.UpdateAccountManagers(sClientID, (List<string>)managersMap[sTerritoryKey]);
							}

							// Save a formal note about the change done to this contact
							AppendUpdateNote(note,
											 territoryNamesMap,
											 managersMap,
											 clientId,
											 iNowTerritoryID,
											 iToBeTerritoryID,
											 iNowTerritoryStatus,
											 iTerritoryStatus,
											 oNowMngIDCollection,
											 oToBeMngIDCollection);
						}
						else
						{
							// A failed write is counted here in addition to the aligned or
							// unassigned count already taken for this record, and no note is
							// written.
							++mm_iFailed;
						}
					}
				}

				m_IAbEntryObj.EndSelect();
			}

			// clean up
			m_IAbEntryObj.Clear();
		}


		private void AppendUpdateNote(INotes note,
									  Hashtable namesMap,
									  Hashtable managersMap,
									  string sClientID,
									  int iNowTerritoryID,
									  int iToBeTerritoryID,
									  int iNowTerritoryStatus,
									  int iToBeTerritoryStatus,
									  List<string> oNowMngIDCollection,
									  List<string> oToBeMngIDCollection)
		{
			string sContent;

			ResourceManager rm = new ResourceManager(StringLookup.coe(30809), GetType().Assembly);

			Note newNote = new Note();
			newNote.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
			newNote.OwnerAddressBookUserId = GetLoggedInUserId();

			bool bTerritoryChanged = iToBeTerritoryID != iNowTerritoryID;
			bool bStatusChanged = iToBeTerritoryStatus != iNowTerritoryStatus;
			bool bManagersChanged = false == AreCollectionsEqual(oToBeMngIDCollection, oNowMngIDCollection);

			// Let's see if anything Territory Managment Related was done to this object
			if (false == bTerritoryChanged && false == bStatusChanged && false == bManagersChanged)
			{
				// Nothing related to territories changed, so no note is written.
				return;
			}

			string PerformNote = "";

			// Did he/she change the territory?
			if (bTerritoryChanged)
			{
				if (0 < PerformNote.Length)
				{
					// Parts of the note are joined with this separator, only between parts.
					PerformNote += StringLookup.coe(31526);
				}
				PerformNote += string.Format(newNote.GetStringValue(rm, StringLookup.coe(121509)),
											 GetTerritoryMap(namesMap, iNowTerritoryID),
											 GetTerritoryMap(namesMap, iToBeTerritoryID));
			}

			// Did he/she change the territory status?
			if (bStatusChanged)
			{
				if (0 < PerformNote.Length)
				{
					PerformNote += StringLookup.coe(31526);
				}
				PerformNote += string.Format(newNote.GetStringValue(rm, StringLookup.coe(121408)),
											 GetTerritoryStatusName(iNowTerritoryStatus),
											 GetTerritoryStatusName(iToBeTerritoryStatus));
			}

			// Did he/she change the Assigned to (manager)?
			if (bManagersChanged)
			{
				if (0 < PerformNote.Length)
				{
					PerformNote += StringLookup.coe(31526);
				}

				StringBuilder NowManagers = new StringBuilder();
				StringBuilder ToBeManagers = new StringBuilder();
				foreach (string sID in oNowMngIDCollection)
				{
					if (0 != NowManagers.Length)
					{
						NowManagers.Append(StringLookup.coe(23515));
					}

					NowManagers.Append(sID);
				}
				foreach (string sID in oToBeMngIDCollection)
				{
					if (0 != ToBeManagers.Length)
					{
						ToBeManagers.Append(StringLookup.coe(23515));
					}

					ToBeManagers.Append(sID);
				}

				PerformNote += string.Format(newNote.GetStringValue(rm, StringLookup.coe(121442)),
											 NowManagers.ToString(),
											 ToBeManagers.ToString()
										  );
			}

			sContent = PerformNote;

			// Errors while writing the note are swallowed, so a note problem never stops the
			// alignment or undoes the record update already made.
			try
			{
				note.Clear();
				note.Client_Id = sClientID;
				note.Contact_Number = 0;
				note.Type = 9;
				note.Entity_Type = 1;
				note.Text = sContent;
				note.Insert();
				note.Clear();
			}
			catch (System.Exception)
			{
			}
		}

		private Hashtable BuildTerritoryNamesMap(TerritoryList oTL)
		{
			Hashtable h = new Hashtable();
			foreach (Territory oTerritory in oTL)
			{
				string sKey;

				sKey = oTerritory.m_key.ToString();
				if (true == h.ContainsKey(sKey))
				{
					continue;
				}

				h.Add(oTerritory.TerritoryId.ToString(), oTerritory.Name.m_sValue);
			}

			return h;
		}


		private string GetTerritoryMap(Hashtable h, int iTerritoryID)
		{
			string sName = "";

			try
			{
				// An id with no entry, such as 0 for no territory, makes the lookup return null
				// and ToString throw. The catch turns that into an empty name.
				sName = h[System.Convert.ToString(iTerritoryID)].ToString();
			}
			catch (System.Exception)
			{
				sName = "";
			}

			return sName;
		}


		/// <summary>
		/// Sorts both lists in place before comparing, so callers get their lists back reordered.
		/// Items are compared case-insensitively: {"b","A"} and {"a","B"} are equal, and lists of
		/// different length never are.
		/// </summary>
		private bool AreCollectionsEqual(List<string> c1, List<string> c2)
		{
			// Lists of different sizes are never equal.
			int i = c1.Count;
			int j = c2.Count;
			if (i != j)
			{
				return false;
			}
			else
			{
				// Sort the lists so that we can properly compare them
				// from the same vantage point
				c1.Sort();
				c2.Sort();

				for (int k = 0; k < c1.Count; ++k)
				{
					if (0 == string.Compare(c1[k], c2[k], true/*ignore case*/))
					{
					}
					else
					{
						return false;
					}
				}
			}

			return true;
		}


		/// <summary>
		/// Loads a new TerritoryAccess
		/// </summary>
		public TerritoryAccess(IMaHost pMaHost, string sLoginString)
		{
			// The flag lets any exception propagate while still releasing the base resources of a
			// partly built object.
			bool bPassedFullConstructorIntact = false;

			try
			{
				InitAbFields(ref pMaHost, sLoginString);
				m_ITerritoryObj = pMaHost.CreateObject(StringLookup.coe(30946), sLoginString) as BridaTix.ITerritory;
				m_ITerritoryManagerObj = pMaHost.CreateObject(StringLookup.coe(121347), sLoginString) as BridaTix.ITerritoryManager;
				m_IAbEntryObj = pMaHost.CreateObject(StringLookup.coe(52448), sLoginString) as BridaTix.IAccount;
				resetAlignStats();

				bPassedFullConstructorIntact = true;
			}
			finally
			{
				if (false == bPassedFullConstructorIntact)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseComObjects()
		{
			m_ITerritoryObj.Clear();
			m_IAbEntryObj.Clear();

			MxAccess.ReleaseComObject(m_ITerritoryObj);
			MxAccess.ReleaseComObject(m_ITerritoryManagerObj);
			MxAccess.ReleaseComObject(m_IAbEntryObj);
		}

		/// <summary>
		/// Releases the COM objects held by this business object.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseComObjects();
				}
				finally
				{
					// Base disposal runs even if releasing a COM object throws.
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		/// <summary>
		/// Loads a list of TerritoryList objects based on a SearchString expression.
		/// </summary>
		/// <param name="sSearchString">search string generator built using TerritorySearchString class.</param>
		/// <param name="iMaxRecords">Maximum number of records to return</param>
		/// <returns>TerritoryList of TerritoryList objects</returns>
		public TerritoryList ReadList(string sSearchString, int iMaxRecords)
		{
			TerritoryList aTL = new TerritoryList();
			Territory a;

			try
			{
				m_ITerritoryObj.Clear();
				if (null != sSearchString && 0 < sSearchString.Length)
				{
					new TerritorySearchString(m_pMaHost, m_sLoginString, sSearchString).SetFilters(ref m_ITerritoryObj);
				}

				m_ITerritoryObj.SetSortOrder(StringLookup.coe(121364));
				if (true == m_ITerritoryObj.Select(iMaxRecords))
				{
					do
					{
						a = new Territory();
						a.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

						// A continue inside a do-while jumps to the GetNext condition, so a row
						// that cannot be loaded is skipped without ending the read.
						if (false == a.LoadFromObject(m_ITerritoryObj))
						{
							continue;
						}
						aTL.Add(a);

						// get territory managers
						m_ITerritoryManagerObj.Clear();
						m_ITerritoryManagerObj.Territory_Id = m_ITerritoryObj.Territory_Id;
						if (true == m_ITerritoryManagerObj.Select(0))
						{
							do
							{
								// Manager ids are stored through User.GetUserKeyFromId here. Writes convert them
								// back with User.GetUserIdFromKey.
								a.m_ManagerList.Add(User.GetUserKeyFromId(m_ITerritoryManagerObj.Manager_Id));
							} while (true == m_ITerritoryManagerObj.GetNext());

							m_ITerritoryManagerObj.EndSelect();
						}
					} while (true == m_ITerritoryObj.GetNext());

					m_ITerritoryObj.EndSelect();
				}
				else if (kNoRecordsFound != m_ITerritoryObj.GetLastEventCode())
				{
					throw new MxMaAccessReadException(m_ITerritoryObj.GetLastEventDesc());
				}
			}
			catch (System.Runtime.InteropServices.COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}

			return aTL;
		}

		/// <summary>
		/// Same as ReadList(string sSearchString, int iMaxRecords) but returns all matching objects.
		/// </summary>
		/// <param name="sSearchString"></param>
		/// <returns></returns>
		public TerritoryList ReadList(string sSearchString)
		{
			// 0 means no limit.
			return ReadList(sSearchString, 0 /* returns all */);
		}

		/// <summary>
		/// Same as ReadList(string sSearchString) but uses an empty SearchString expression.
		/// </summary>
		/// <returns></returns>
		public TerritoryList ReadList()
		{
			return ReadList("" /* select all */, 0 /* returns all */);
		}

		/// <summary>
		/// Maps Territory Status Ids to text values
		/// </summary>
		/// <param name="territoryStatusId">Internal id for a territory status</param>
		/// <returns>Name of the territory status, or an empty string for an unknown id</returns>
		public string GetTerritoryStatusName(int territoryStatusId)
		{
			string ResID;
			System.Resources.ResourceManager rm =
				new System.Resources.ResourceManager(StringLookup.coe(30809), System.Reflection.Assembly.GetAssembly(typeof(Note))
			);

			string localName = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
			string localIP = GetLoggedInUserId();

			System.Collections.Specialized.NameValueCollection nvcResource =
				MxAbObject.GetCustomizedSharedStrings(localName, localIP);

			switch (territoryStatusId)
			{
				case 0:
					ResID = StringLookup.coe(76795);
					break;

				case 1:
					ResID = StringLookup.coe(76699);
					break;

				case 101:
					ResID = StringLookup.coe(76730);
					break;

				case 102:
					ResID = StringLookup.coe(76639);
					break;

				case 201:
					ResID = StringLookup.coe(76548);
					break;

				default:
					return "";
			}

			// A value from the address book's name-value collection takes precedence over the
			// assembly resource.
			if (null != nvcResource[ResID])
				return nvcResource[ResID];
			return rm.GetString(ResID);
		}

		/// <summary>
		/// Move the territory up in the hierarchy, thereby changing the search order.
		/// </summary>
		/// <param name="sTerritoryKey"></param>
		public void MoveUp(string sTerritoryKey)
		{
			moveTerritory(true, sTerritoryKey);
		}

		/// <summary>
		/// Same as MoveUp(string sTerritoryKey) but takes in an existing business object.
		/// </summary>
		/// <param name="pTerritory"></param>
		public void MoveUp(Territory pTerritory)
		{
			MoveUp(pTerritory.m_key.ToString());
		}

		/// <summary>
		/// Move the territory down in the hierarchy, thereby changing the search order.
		/// </summary>
		/// <param name="sTerritoryKey"></param>
		public void MoveDown(string sTerritoryKey)
		{
			moveTerritory(false, sTerritoryKey);
		}

		/// <summary>
		/// Same as MoveDown(string sTerritoryKey) but takes in an existing business object.
		/// </summary>
		/// <param name="pTerritory"></param>
		public void MoveDown(Territory pTerritory)
		{
			MoveDown(pTerritory.m_key.ToString());
		}

		/// <summary>
		/// Returns a raw, un-managed SearchString expression stored in the back-end
		/// for the given territory.  The upper SearchString control should be set
		/// with this value so that the user can save any changes and have it align
		/// correctly. NOTE: the matchAll overload can be used to also obtain the "match-all" setting
		/// for the territory
		/// </summary>
		/// <param name="territoryKey">Territory Key to retrieve search string for</param>
		/// <returns>SearchString</returns>
		public string ReadSearchStringForTerritory(string territoryKey, ref bool matchAll)
		{
			string sSearchString = "";

			int iCatalogId = GetCatalogIdFromTerritory(territoryKey);

			// A territory without a catalog returns an empty string and leaves matchAll unchanged.
			// matchAll is read only when exactly one catalog row matches.
			if (0 != iCatalogId)
			{
				MxKey key = new MxKey();
				key.ObjectName = StringLookup.coe(73710);
				key.Value = System.Convert.ToString(iCatalogId) + StringLookup.coe(17518) + StringLookup.coe(52522);

				SearchCatalogAccess savedSearchCatalog = new SearchCatalogAccess(m_pMaHost, m_sLoginString);
				sSearchString = savedSearchCatalog.ReadSearchString(key.ToString());

				// See if the Search String is saved as MatchAll
				string skey = MxSearchString.MakeKEY(key.ToString());
				SearchCatalogList kL = savedSearchCatalog.ReadList(skey, 0);
				if (1 == kL.Count)
				{
					matchAll = kL[0].PropertyAbEntryOr.Value;
				}

				if (null != savedSearchCatalog)
				{
					savedSearchCatalog.Dispose();
				}
			}

			return sSearchString;
		}

		/// <summary>
		/// Same as ReadSearchStringForTerritory(string territoryKey, ref bool matchAll) except that
		/// the match-all option is not returned
		/// </summary>
		/// <param name="territoryKey"></param>
		/// <returns></returns>
		public string ReadSearchStringForTerritory(string territoryKey)
		{
			bool matchAll = false;
			return ReadSearchStringForTerritory(territoryKey, ref matchAll);
		}

		/// <summary>
		/// Saves a new SearchString from UI back to the server.
		/// </summary>
		/// <param name="territoryKey"></param>
		/// <param name="searchString"></param>
		public void SaveSearchStringForTerritory(string territoryKey, string searchString)
		{
			bool bCurrentMatchAll = false;

			string currentSearchString = ReadSearchStringForTerritory(territoryKey, ref bCurrentMatchAll);
			// An unchanged string writes nothing.
			if (0 == currentSearchString.CompareTo(searchString))
			{
				return;
			}

			// The match-all flag comes from the prefix of the new string.
			bool bMatchAll = searchString.StartsWith(StringLookup.coe(30254));

			SearchCatalogAccess savedSearchCatalog;
			savedSearchCatalog = new SearchCatalogAccess(m_pMaHost, m_sLoginString);

			int iCatalogId = GetCatalogIdFromTerritory(territoryKey);
			if (0 != iCatalogId)
			{
				MxKey key = new MxKey();
				key.ObjectName = StringLookup.coe(73710);
				key.Value = System.Convert.ToString(iCatalogId) + StringLookup.coe(17518) + StringLookup.coe(52522);
				string keyString = key.ToString();
				string s = MxSearchString.MakeKEY(keyString);
				SearchCatalogList cL = savedSearchCatalog.ReadList(s, 0);
				// An empty new string, or a catalog key that does not match exactly one row,
				// deletes the catalog and unlinks it by setting the territory's catalog id to 0.
				if (0 < searchString.Length && 1 == cL.Count)
				{
					SearchCatalog co = cL[0];
					co.PropertyAbEntryOr.Value = bMatchAll;
					savedSearchCatalog.Update(co);

					savedSearchCatalog.SetSearchString(keyString, searchString);
				}
				else
				{
					savedSearchCatalog.Delete(keyString);
					SetCatalogForTerritory(territoryKey, 0);
				}
			}
			else if (0 < searchString.Length)
			{
				SearchCatalog savedSearchCatalogObj = new SearchCatalog();
				savedSearchCatalogObj.RelatedTo.m_iValue = 11;
				savedSearchCatalogObj.Name.m_sValue = StringLookup.coe(30946);
				savedSearchCatalogObj.PropertyAbEntryOr.Value = bMatchAll;
				// Insert has to come first because the catalog id linked to the territory is read
				// from the object after Insert.
				savedSearchCatalog.Insert(savedSearchCatalogObj);

				savedSearchCatalog.SetSearchString(savedSearchCatalogObj, searchString);
				SetCatalogForTerritory(territoryKey, savedSearchCatalogObj.m_SearchCatalogId.m_iValue);
			}
			else
			{
				SetCatalogForTerritory(territoryKey, 0);
			}

			if (null != savedSearchCatalog)
			{
				savedSearchCatalog.Dispose();
			}
		}

		/// <summary>
		/// Returns the Alignment Statistics in 5 variables.
		/// </summary>
		/// <param name="retrieved">Number of records retrieved from server</param>
		/// <param name="aligned">Number of records aligned to a new territory</param>
		/// <param name="unassigned">Number of records set to an unassigned state</param>
		/// <param name="skipped">Number of records that do not require changes</param>
		/// <param name="failed">Number of records that failed to be changed</param>
		public void ReadAlignStats(ref int retrieved, ref int aligned, ref int unassigned, ref int skipped, ref int failed)
		{
			retrieved = mm_iRetrieved;
			aligned = mm_iAligned;
			unassigned = mm_iUnassigned;
			skipped = mm_iSkipped;
			failed = mm_iFailed;
		}

		/// <summary>
		/// Insert this business object into the MA50_TERRITORY table.  Stores the business logic but
		/// not the Search String that is associated with this object.  Use
		/// SaveSearchStringForTerritory to store it.
		/// </summary>
		/// <param name="pTerritory"></param>
		public void Insert(Territory pTerritory)
		{
			try
			{
				m_ITerritoryObj.Clear();

				bool bAutoAssignSortOrder = false;

				if (false == pTerritory.LoadValues(m_ITerritoryObj, true, ref bAutoAssignSortOrder))
				{
					throw new MxSaveObjectPropsException();
				}

				if (false == m_ITerritoryObj.Insert())
				{
					throw new MxMaAccessInsertException(m_ITerritoryObj.GetLastEventDesc());
				}

				pTerritory.LoadFromObject(m_ITerritoryObj);

				foreach (string sManagerID in pTerritory.m_ManagerList)
				{
					m_ITerritoryManagerObj.Clear();
					m_ITerritoryManagerObj.Territory_Id = m_ITerritoryObj.Territory_Id;
					m_ITerritoryManagerObj.Manager_Id = User.GetUserIdFromKey(sManagerID);
					m_ITerritoryManagerObj.Insert();
				}
			}
			catch (System.Runtime.InteropServices.COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}


		/// <summary>
		/// Updates the record in the MA50_TERRITORY table.  Stores the business logic but
		/// not the Search String that is associated with this object.  Use
		/// SaveSearchStringForTerritory to store it.
		/// </summary>
		/// <param name="pTerritory"></param>
		public void Update(Territory pTerritory)
		{
			try
			{
				m_ITerritoryObj.Clear();
				Territory.LoadKeyFromString(ref m_ITerritoryObj, pTerritory.m_key.ToString());
				if (m_ITerritoryObj.Select(1))
				{
					bool bAutoAssignSortOrder = false;

					if (false == pTerritory.LoadValues(m_ITerritoryObj, false, ref bAutoAssignSortOrder))
					{
						throw new MxSaveObjectPropsException();
					}

					if (true == bAutoAssignSortOrder)
					{
						if (false == m_ITerritoryObj.Update())
						{
							throw new MxMaAccessUpdateException(m_ITerritoryObj.GetLastEventDesc());
						}

						pTerritory.LoadFromObject(m_ITerritoryObj);
					}

					// handle managers
					List<string> DeleteList = new List<string>();		// managers to remove
					List<string> ManagerList = new List<string>();		// managers to add

					foreach (string sO in pTerritory.m_ManagerList)	// collection of Manager's User ID's
					{
						ManagerList.Add(User.GetUserIdFromKey(sO));
					}

					m_ITerritoryManagerObj.Clear();
					m_ITerritoryManagerObj.Territory_Id = m_ITerritoryObj.Territory_Id;
					if (true == m_ITerritoryManagerObj.Select(0))
					{
						do
						{
							// Managers already stored are removed from the to-add list. Stored
							// managers not wanted go to the delete list. Comparison is
							// case-sensitive.
							if (true == ManagerList.Contains(m_ITerritoryManagerObj.Manager_Id))	// ID already exists
							{
								ManagerList.Remove(m_ITerritoryManagerObj.Manager_Id);
							}
							else
							{
								DeleteList.Add(m_ITerritoryManagerObj.Manager_Id);
							}

						} while (true == m_ITerritoryManagerObj.GetNext());
						m_ITerritoryManagerObj.EndSelect();
					}
					// the remaining managers are new
					foreach (string sO in ManagerList)
					{
						m_ITerritoryManagerObj.Clear();
						m_ITerritoryManagerObj.Territory_Id = m_ITerritoryObj.Territory_Id;
						m_ITerritoryManagerObj.Manager_Id = sO;
						m_ITerritoryManagerObj.Insert();
					}

					// delete these manager id's
					foreach (string sO in DeleteList)
					{
						m_ITerritoryManagerObj.Clear();
						m_ITerritoryManagerObj.Territory_Id = m_ITerritoryObj.Territory_Id;
						m_ITerritoryManagerObj.Manager_Id = sO;
						// Each manager row is selected before it is deleted, and rows not found
						// are skipped.
						if (true == m_ITerritoryManagerObj.Select(1))
						{
							m_ITerritoryManagerObj.Delete();
						}
					}
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch (System.Runtime.InteropServices.COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}


		/// <summary>
		/// Deletes a single territory from the database together with its Territory Managers
		/// and its SearchCatalog.
		/// </summary>
		/// <param name="territoryKey">Key to locate the object to delete.</param>
		public void Delete(string territoryKey)
		{
			try
			{
				bool bIsViableKey;
				using (MxKey key = new MxKey(territoryKey))
				{
					bIsViableKey = key.IsForObject(StringLookup.coe(30946));
				}

				if (false == bIsViableKey)
				{
					throw new MxKeyTypeException(territoryKey);
				}

				int iCatalogId = 0;

				m_ITerritoryObj.Clear();
				Territory.LoadKeyFromString(ref m_ITerritoryObj, territoryKey);
				if (m_ITerritoryObj.Select(1))
				{
					SearchCatalogAccess scA;

					scA = new SearchCatalogAccess(m_pMaHost, m_sLoginString);
					// The catalog id is read before the territory row is deleted, because it is
					// stored on that row.
					iCatalogId = GetCatalogIdFromTerritory(territoryKey);

					if (false == m_ITerritoryObj.Delete())
					{
						throw new MxMaAccessDeleteException();
					}

					m_ITerritoryManagerObj.Clear();
					// Managers are found by the Territory_Id still held by the object after its
					// Delete.
					m_ITerritoryManagerObj.Territory_Id = m_ITerritoryObj.Territory_Id;
					if (true == m_ITerritoryManagerObj.Select(0))
					{
						do
						{
							m_ITerritoryManagerObj.Delete();
						}
						while (true == m_ITerritoryManagerObj.GetNext());

						m_ITerritoryManagerObj.EndSelect();
					}

					if (0 != iCatalogId)
					{
						MxKey mxKey = new MxKey();
						mxKey.ObjectName = StringLookup.coe(73710);
						mxKey.Value = System.Convert.ToString(iCatalogId) + StringLookup.coe(17518) + StringLookup.coe(52522);

						string kString = mxKey.ToString();

						SearchCatalogList cL = scA.ReadList(MxSearchString.MakeKEY(kString));
						if (1 == cL.Count)
						{
							scA.Delete(cL[0]);
						}
					}
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch (System.Runtime.InteropServices.COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}

		/// <summary>
		/// Same as Delete(string territoryKey) but takes in an existing Object.
		/// </summary>
		/// <param name="pTerritory"></param>
		public void Delete(Territory pTerritory)
		{
			Delete(pTerritory.m_key.ToString());
		}

		/// <summary>
		/// Returns the Description of the TERRITORY
		/// </summary>
		/// <param name="territoryKey">The TERRITORY key to read.</param>
		/// <returns>Description</returns>
		public string GetDescription(string territoryKey)
		{
			object Obj = null;
			string sDescription = "";

			int iTerritoryId = GetCatalogForTerritory(territoryKey);
			// A non-positive territory id returns an empty description without reading.
			if (0 >= iTerritoryId)
				return "";

			try
			{
				m_ITerritoryObj.Clear();
				m_ITerritoryObj.Territory_Id = iTerritoryId;

				if (true == m_ITerritoryObj.Select(1))
				{
					Obj = new object();
					if (true == m_ITerritoryObj.GetDescription(out Obj))
					{
						if (null != Obj)
						{
							sDescription = Obj.ToString();
						}
					}

					m_ITerritoryObj.EndSelect();
				}
				m_ITerritoryObj.Clear();
			}
			catch (System.Exception e)
			{
				throw e;
			}

			return sDescription;
		}

		/// <summary>
		/// Retrieves the memo from the TERRITORY
		/// </summary>
		/// <param name="territory"></param>
		/// <returns></returns>
		public string GetDescription(Territory territory)
		{
			string sKey = territory.m_key.ToString();
			return GetDescription(sKey);
		}

		/// <summary>
		/// Inserts or updates a memo field on the given TERRITORY.
		/// </summary>
		/// <param name="territoryKey">key of the TERRITORY</param>
		/// <param name="description">TERRITORY description</param>
		public void SetDescription(string territoryKey, string description)
		{
			int iTerritoryId = GetCatalogForTerritory(territoryKey);

			if (0 < iTerritoryId)
			{
				try
				{
					m_ITerritoryObj.Clear();
					m_ITerritoryObj.Territory_Id = iTerritoryId;
					if (m_ITerritoryObj.Select(1))
					{
						m_ITerritoryObj.SetDescription(description);

						m_ITerritoryObj.EndSelect();
					}
					m_ITerritoryObj.Clear();
				}
				catch (System.Exception e)
				{
					throw e;
				}
			}
		}

		/// <summary>
		/// Sets the contents of the memo field attached to this TERRITORY.
		/// </summary>
		/// <param name="territory">Existing TERRITORY to update</param>
		/// <param name="sDescription">String to set memo to</param>
		public void SetDescription(Territory territory, string sDescription)
		{
			SetDescription(territory.m_key.ToString(), sDescription);
		}
	}
}
