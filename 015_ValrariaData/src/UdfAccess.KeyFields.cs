/*
 * Reads and maintains key field definition lists held in the host's Favorites objects. A header
 * row per process and entry type uses Data_Type 1, the fields of each list are FavoritesData rows
 * under the header's Type_Id, and group titles are Misc rows. Most methods create their COM
 * objects through m_pMaHost with m_sLoginString, set criteria after Clear, walk rows with Select,
 * GetNext and EndSelect, then release the objects. Modify rebuilds a list's field rows, creating
 * the header if needed, while Delete goes from a list's assignment row to every key row of its
 * process. The file also reads and writes the tree-view and hide-logging-notes config settings,
 * and records note text on Opportunity and CSCase entries after a field insert.
 */
using System;
using System.Collections;
using Valraria;
using BridaTix;
using MaConfigLib;


namespace Valraria.Data
{
	public partial class UdfAccess : MxAbAccess
	{
		/// <summary>
		/// Deletes a key field list. The list id parsed from the key finds the assignment row
		/// (Related_To 9999), and that row's Process_Id then selects every key row of the same
		/// process. Each such row loses its group titles and is deleted, and the collected type ids
		/// drive deletion of the matching FavoritesData rows.
		/// </summary>
		public void DeleteKeyFieldList(string sKeyFieldListKey)
		{
			// The body runs at most once because every path ends in break, and an empty key string
			// skips it entirely.
			foreach (char ch in sKeyFieldListKey)
			{
				int		iListId = -1;
				MxKey	listKey = new MxKey(sKeyFieldListKey);

				try
				{
					// A key value that is not an integer ends the method without touching any
					// rows.
					iListId = Convert.ToInt32(listKey.Value);
				}
				catch (Exception)
				{
					break;
				}

				IFavoritesData	favDataCrit = m_pMaHost.CreateObject("bca.FavoritesData.3", m_sLoginString) as IFavoritesData;
				IFavorites		pfav = m_pMaHost.CreateObject("bca.Favorites.10", m_sLoginString) as IFavorites;
				string			sFieldList = "";
				int				iProcessId = 0;

				// Clear resets all criteria, so each select filters only on the fields set after
				// it.
				pfav.Clear();
				pfav.Type_Id = iListId;

				// Data Type = 1 - Key
				pfav.Data_Type = 1;

				// Related To = 9999 - Assignment
				pfav.Related_To = 9999;

				// Get Process Id to delete the Assignments
				if (pfav.Select(MxCursorType.ctFwd))
				{
					// Process_Id must be read before Delete, because the second select filters on
					// it.
					iProcessId = pfav.Process_Id;
					pfav.Delete();
					pfav.EndSelect();
				}
				else
				{
					// Both objects are released here because the break skips the releases at the
					// end of the loop body.
					MxAccess.ReleaseComObject(favDataCrit);
					MxAccess.ReleaseComObject(pfav);
					break;
				}

				// With no assignment row found, nothing further is deleted.
				pfav.Clear();

				// Data Type = 1 - Key
				pfav.Data_Type = 1;

				// Process Id criteria
				pfav.Process_Id = iProcessId;
				// With no Type_Id or Related_To criterion, this matches every key row that shares
				// the process id.
				if (pfav.Select(MxCursorType.ctFwd))
				{
					do
					{
						// Passing an empty XML deletes the group titles of this type id and
						// inserts none.
						ModifyKeyFieldListGroupTitles(pfav.Type_Id, "");
						// Builds a separator-led id list: type ids 12 and 15 give sep12sep15,
						// which the TrimStart below turns into 12sep15.
						sFieldList += MxAbLookupItemList.sm_sLookupListIdSep + Convert.ToString(pfav.Type_Id);
						pfav.Delete();

					} while (pfav.GetNext());

					pfav.EndSelect();
				}
				pfav.Clear();

				// Now delete all the lookup items
				sFieldList = sFieldList.TrimStart(MxAbLookupItemList.sm_sLookupListIdSep.ToCharArray());

				favDataCrit.Clear();
				// Selects the FavoritesData rows whose list id is in the collected ids, so the
				// field rows of every deleted list go in one pass.
				favDataCrit.SetEnumValue(MxAbLookupItemList.OPTION_LIST_IN, sFieldList);

				if (favDataCrit.Select(MxCursorType.ctFwd))
				{
					do
					{
						favDataCrit.Delete();
					}
					while (favDataCrit.GetNext());

					favDataCrit.EndSelect();
				}
				favDataCrit.Clear();

				MxAccess.ReleaseComObject(favDataCrit);
				MxAccess.ReleaseComObject(pfav);
				break;
			}
		}

		/// <summary>
		/// Returns an empty list when the key is empty or its value is not an integer. Otherwise it
		/// fills the list from the row matching the list id, key data type and the given entry
		/// type, and leaves it empty when no row matches.
		/// </summary>
		public KeyFieldDefinitionList ReadKeyFieldDefinitionList(string sKeyFieldListKey, int iEntryType)
		{
			if (0 == sKeyFieldListKey.Length)
			{
				return new KeyFieldDefinitionList();
			}

			int iListId = -1;
			MxKey	listKey = new MxKey(sKeyFieldListKey);

			try
			{
				iListId = Convert.ToInt32(listKey.Value);
			}
			catch (Exception)
			{
				return new KeyFieldDefinitionList();
			}

			IFavorites				favList = m_pMaHost.CreateObject("bca.Favorites.10", m_sLoginString) as IFavorites;
			KeyFieldDefinitionList	keyFieldDefList = new KeyFieldDefinitionList();

			favList.Clear();
			favList.Type_Id = iListId;

			// Data Type = 1 - Key
			favList.Data_Type = 1;
			// Related_To is the caller's entry type here, not the assignment value 9999 used by
			// the other lookups.
			favList.Related_To = iEntryType;

			if (favList.Select(MxCursorType.ctFwd))
			{
				keyFieldDefList.pullFromFavorite(favList);
			}

			favList.Clear();

			MxAccess.ReleaseComObject(favList);

			return keyFieldDefList;
		}

		/// <summary>
		/// Returns the stored description of a list, or an empty string in several cases: the id
		/// cannot be resolved, is not positive, or no row matches. It is also empty when the
		/// description call returns false or a null value.
		/// </summary>
		public string GetKeyFieldDefinitionListDescription(string sKeyFieldDefinitionList)
		{
			string		sDescription = "";
			int			iListId = -1;

			try
			{
				iListId = GetKeyFieldDefinitionListId(sKeyFieldDefinitionList);
			}
			catch (Exception)
			{
				return "";
			}

			IFavorites	favList = m_pMaHost.CreateObject("bca.Favorites.10", m_sLoginString) as IFavorites;

			if (0 < iListId)
			{
				try
				{
					favList.Clear();
					favList.Type_Id = iListId;
					// Only Type_Id is used as the criterion for this lookup.
					if (favList.Select(MxCursorType.ctKeyset))
					{
						object vRet = new object();
						if (favList.GetKeyFieldsListDescription(out vRet))
						{
							if (null != vRet)
							{
								sDescription = vRet.ToString();
							}
						}

						favList.EndSelect();
					}

					favList.Clear();
				}
				catch (Exception e)
				{
					throw e;
				}
			}

			favList.Clear();

			MxAccess.ReleaseComObject(favList);

			return sDescription;
		}

		/// <summary>
		/// Writes a description onto a list. Any exception while reading the process id or
		/// resolving the list id returns silently, and an id of 0 writes nothing.
		/// </summary>
		public void SetKeyFieldDefinitionListDescription(KeyFieldDefinitionList sKeyFieldDefinitionList, string sDescription)
		{
			int iListId = -1, iProcessId = -1;

			try
			{
				iProcessId = sKeyFieldDefinitionList.ProcessId.m_iValue;
				iListId = GetKeyFieldDefinitionListId(sKeyFieldDefinitionList.Key);
			}
			catch (Exception)
			{
				return;
			}

			IFavorites	favList = m_pMaHost.CreateObject("bca.Favorites.10", m_sLoginString) as IFavorites;

			// A negative id falls back to the process's assignment row (Related_To 9999, key data
			// type) to find the type id. If that select finds nothing, the id stays negative and
			// nothing is written.
			if (0 > iListId)
			{
				favList.Clear();
				favList.Process_Id = iProcessId;
				favList.Related_To = 9999;
				favList.Data_Type = 1;
				if (favList.Select(MxCursorType.ctKeyset))
				{
					iListId = favList.Type_Id;
					favList.EndSelect();
				}
			}

			if (0 < iListId)
			{
				try
				{
					favList.Clear();
					favList.Type_Id = iListId;
					if (favList.Select(MxCursorType.ctKeyset))
					{
						favList.SetKeyFieldsListDescription(sDescription);
						favList.EndSelect();
					}

					favList.Clear();
				}
				catch (Exception e)
				{
					throw e;
				}
			}

			favList.Clear();

			MxAccess.ReleaseComObject(favList);
		}

		/// <summary>
		/// Pushes list changes in two passes over the process's Favorites rows, updating only rows
		/// for which pushToFavorite reports a change. The first pass covers the assignment rows and
		/// throws MxFindObjectException when there are none. The second pass runs with the Tag
		/// emptied and a sub-filter around Related_To 9999.
		/// </summary>
		public void UpdateKeyFieldDefinitionList(KeyFieldDefinitionList KeyFieldDefList)
		{
			IFavorites	favList = m_pMaHost.CreateObject("bca.Favorites.10", m_sLoginString) as IFavorites;
			MxString	sTag;
			int			iProcessId;
			string		sAssignedFieldsXml;

			// Update the Group Titles
			favList.Clear();
			iProcessId = KeyFieldDefList.ProcessId.m_iValue;
			favList.Process_Id = iProcessId;
			favList.Related_To = 9999;
			if (favList.Select(MxCursorType.ctFwd))
			{
				do
				{
					bool bUpdated = false;

					if (KeyFieldDefList.pushToFavorite(favList, false, ref bUpdated))
					{
						if (bUpdated)
						{
							if (false == favList.Update())
							{
								// A failed Update stops the method with the host's last event
								// description.
								throw new MxMaAccessUpdateException(favList.GetLastEventDesc());
							}
						}
					}
				}
				while (favList.GetNext());

				favList.EndSelect();
			}
			else
			{
				throw new MxFindObjectException();
			}

			// The Tag XML is saved here and written back after the second pass; if either pass
			// throws, the Tag is left empty.
			sTag = KeyFieldDefList.Tag;
			sAssignedFieldsXml = sTag.m_sValue;
			sTag.Value = ""; // To skip the second zone - insert existing assigned zones
			favList.Clear();

			iProcessId = KeyFieldDefList.ProcessId.m_iValue;
			favList.Process_Id = iProcessId;
			// Only the Related_To criterion sits inside the sub-filter; Process_Id stays outside
			// it.
			favList.SubFilterStart(false, true);
			favList.Related_To = 9999;
			favList.SubFilterEnd();

			if (favList.Select(MxCursorType.ctFwd))
			{
				do
				{
					bool bUpdated = false;

					if (KeyFieldDefList.pushToFavorite(favList, false, ref bUpdated))
					{
						if (bUpdated)
						{
							if (false == favList.Update())
							{
								throw new MxMaAccessUpdateException(favList.GetLastEventDesc());
							}
						}
					}
				}
				while (favList.GetNext());

				favList.EndSelect();
			}
			favList.Clear();

			KeyFieldDefList.Tag.Value = sAssignedFieldsXml;

			MxAccess.ReleaseComObject(favList);
		}

		/// <summary>
		/// Inserts a new Favorites row filled by pushToFavorite in insert mode. Nothing is written
		/// when pushToFavorite returns false, and a failed Insert throws with the host's last event
		/// description.
		/// </summary>
		public void InsertKeyFieldDefinitionList(KeyFieldDefinitionList KeyFieldDefList)
		{
			IFavorites	favList = m_pMaHost.CreateObject("bca.Favorites.10", m_sLoginString) as IFavorites;

			favList.Clear();

			bool bUpdated = false;
			if (KeyFieldDefList.pushToFavorite(favList, true, ref bUpdated))
			{
				if (false == favList.Insert())
				{
					throw new MxMaAccessInsertException(favList.GetLastEventDesc());
				}
			}

			favList.Clear();

			MxAccess.ReleaseComObject(favList);
		}

		// Assigned entries are to be cleared and then re-assigned.
		// grpTitleXml is an XML string with Tags <GrpTitle></GrpTitle> surrounding the
		// actual Group Title string. If empty, it is not modified
		public void ModifyKeyFieldDefinitionList(KeyFieldDefinitionList KfDefList, int iEntryType, UdfDefinitionList AssignedUdfList, string grpTitleXml)
		{
			IFavorites		favs = m_pMaHost.CreateObject("bca.Favorites.10", m_sLoginString) as IFavorites;
			IFavoritesData	favDataList = m_pMaHost.CreateObject("bca.FavoritesData.3", m_sLoginString) as IFavoritesData;
			IDetailDefs		pDetailDefs = m_pMaHost.CreateObject("bca.Admin.DetailDefs.15", m_sLoginString) as IDetailDefs;
			// iListId starts as the list's own TypeId and is replaced by the stored header's id
			// once a header is found or created. With no header and no assigned fields it keeps
			// the TypeId.
			int				iListId = KfDefList.TypeId.m_iValue;
			int				iProcessId = KfDefList.ProcessId.m_iValue;

			favs.Clear();
			favs.Process_Id = iProcessId;
			favs.Related_To = iEntryType;
			favs.Data_Type = 1;

			// If already exists, clear previous entries
			if (favs.Select(MxCursorType.ctKeyset))
			{
				// The header's Type_Id keys its FavoritesData rows, and all of them are deleted so
				// the loop below can re-insert the full set.
				iListId = favs.Type_Id;
				favs.EndSelect();
				favDataList.Clear();
				favDataList.Type_Id = iListId;
				if (favDataList.Select(MxCursorType.ctFwd))
				{
					do
					{
						favDataList.Delete();
					}
					while (favDataList.GetNext());

					favDataList.EndSelect();
				}
			}
			else if (0 < AssignedUdfList.Count)
			{
				// A new header is inserted only when there are fields to assign. It is then
				// re-selected by the same criteria to learn the type id the store gave it, and a
				// failed lookup throws.
				KeyFieldDefinitionList keyFieldDefList = new KeyFieldDefinitionList(KfDefList, iEntryType);
				InsertKeyFieldDefinitionList(keyFieldDefList);
				favs.Clear();
				favs.Process_Id = iProcessId;
				favs.Related_To = iEntryType;
				favs.Data_Type = 1;
				if (favs.Select(MxCursorType.ctKeyset))
				{
					iListId = favs.Type_Id;
					favs.EndSelect();
				}
				else
				{
					throw new MxFindObjectException("Could not find Key Field Definition List");
				}
			}

			// Update the Group Titles
			if (0 < grpTitleXml.Length)
			{
				// An empty title XML leaves the existing group titles untouched here.
				ModifyKeyFieldListGroupTitles(iListId, grpTitleXml);
			}

			// Now create the lookup list
			IEnumerator iEnum;

			// Left-column items take iDisplaySequence as is: 65535, then 65525, 65515.
			// Right-column items add a high-word offset, so the first is 65535 + (-65536) = -1,
			// which the uint cast stores as 0xFFFFFFFF. The second right-column item is 65525 -
			// 720896 = -655371.
			int iLookupDisplayOrderLeftCol = 0;
			int iLookupDisplayOrderRightCol = -65536;
			int iDisplaySequence = 65535;
			iEnum = AssignedUdfList.GetEnumerator();
            while (iEnum.MoveNext())
            {
                int iSeqNum = 0;
                UdfDefinition pUDF = iEnum.Current as UdfDefinition;
                bool IsUdfField = false;
                KeyFieldDefinition AsKeyFieldDef = pUDF as KeyFieldDefinition;
                if (AsKeyFieldDef != null)
                {
                    IsUdfField = AsKeyFieldDef.m_IsUdfField;
                }

                iSeqNum = iDisplaySequence;

                if (pUDF.m_bRightCol)
                {
                    iSeqNum = (iSeqNum & 0xFFFF) + iLookupDisplayOrderRightCol;
                }

                if (!IsUdfField)
                {
                    favDataList.Clear();
                    favDataList.Data_Machine_Id_Ref = pUDF.m_iCodeId;
                    switch (pUDF.m_iCodeId)
                    {
                        case 6:
                        case 7:
                            {
                                // Code ids 6 and 7 use a running counter as sequence reference
                                // that advances only for such items, so the first gets 1 and the
                                // second 2 wherever they sit in the list.
                                iLookupDisplayOrderLeftCol++;
                                favDataList.Sequence_Number_Ref = iLookupDisplayOrderLeftCol;
                            }
                            break;
                        default:
                            {
                                // For entry types 4 and 5, type id -2 is stored as sequence
                                // reference 2; ReadUdfDefinitionListForKeyFields gives that id to
                                // the <Last 3 Notes> entry. Every other item keeps its own type
                                // id.
                                if (
                                    (iEntryType == 4 ||
                                        iEntryType == 5) &&
                                        (pUDF.m_iTypeId == -2)
                                    )
                                {
                                    favDataList.Sequence_Number_Ref = 2;
                                }
                                else
                                {
                                    favDataList.Sequence_Number_Ref = pUDF.m_iTypeId;
                                }
                            }
                            break;
                    }

                    favDataList.Type_Id = iListId;
                    favDataList.Display_Sequence = (uint)iSeqNum;

                    favDataList.Key_Field_Data_Id = 0;
                    favDataList.Key_Field_Data_Type = pUDF.m_iCodeId;

                    if (false == favDataList.Insert())
                    {
                        throw new MxMaAccessInsertException(favDataList.GetLastEventDesc());
                    }
                }
                else
                {
                    // User-defined fields are resolved through their detail definition (Table_Id 1
                    // and their type id), whose machine id and sequence number become the
                    // references. A field with no definition row inserts nothing but still uses up
                    // a display sequence step.
                    pDetailDefs.Clear();
                    int iTypeId = pUDF.m_iTypeId;
                    pDetailDefs.Type_Id = iTypeId;
                    pDetailDefs.Table_Id = 1;
                    if (pDetailDefs.Select(MxCursorType.ctKeyset))
                    {
                        uint uiMachineId = (uint)pDetailDefs.Data_Machine_Id;
                        uint uiSeqNumber = (uint)pDetailDefs.Sequence_Number;
                        uint uiKeyFieldDataType = 0;
                        // Sequence number 60044 is stored as sequence 36 with machine id 2 and key
                        // field data type 2; all other definitions use key field data type 0.
                        if (60044 == uiSeqNumber)
                        {
                            uiSeqNumber = 36;
                            uiKeyFieldDataType = 2;
                            uiMachineId = 2;
                        }

                        favDataList.Clear();
                        favDataList.Data_Machine_Id_Ref = (int)uiMachineId;
                        favDataList.Sequence_Number_Ref = (int)uiSeqNumber;
                        favDataList.Type_Id = iListId;
                        favDataList.Display_Sequence = (uint)iSeqNum;
                        favDataList.Key_Field_Data_Id = 0;
                        favDataList.Key_Field_Data_Type = (int)uiKeyFieldDataType;
                        if (false == favDataList.Insert())
                        {
                            throw new MxMaAccessInsertException(favDataList.GetLastEventDesc());
                        }
                        pDetailDefs.EndSelect();
                    }
                }

                // Left Col - Decr by 10
                // Right Col - Decr by 10 * 65536
                iDisplaySequence -= 10;
                iLookupDisplayOrderRightCol -= 655360;
            }

			// If there are no assigned fields, we need to delete the Key Field Definition List
			if ((0 == AssignedUdfList.Count) &&
				(0 == grpTitleXml.Length))
			{
				// Only the header row is deleted here; if it existed, its field rows were already
				// removed above.
				favs.Clear();
				favs.Process_Id = iProcessId;
				favs.Related_To = iEntryType;
				favs.Data_Type = 1;
				if (favs.Select(MxCursorType.ctKeyset))
				{
					favs.Delete();
					favs.EndSelect();
				}
			}			

			MxAccess.ReleaseComObject(favs);
			MxAccess.ReleaseComObject(favDataList);
			MxAccess.ReleaseComObject(pDetailDefs);
		}

		/// <summary>
		/// Calls the four-argument overload with an empty title XML, so group titles are kept. An
		/// empty field list then also deletes the header.
		/// </summary>
		public void ModifyKeyFieldDefinitionList(KeyFieldDefinitionList KfDefList, int iEntryType, UdfDefinitionList AssignedUdfList)
		{
			ModifyKeyFieldDefinitionList(KfDefList, iEntryType, AssignedUdfList, "");
		}

		/// <summary>
		/// Replaces the group titles of a list type id in Misc table 22. Every row with this type
		/// id is deleted, then one row owned by the current user code and holding the XML is
		/// inserted when the XML is not empty.
		/// </summary>
		public void ModifyKeyFieldListGroupTitles(int typeId, string grpTitleXml)
		{
			IMisc	mx = m_pMaHost.CreateObject("bca.Admin.Misc.15", m_sLoginString) as IMisc;
			int		iId = typeId;

			// Delete any existing titles
			mx.Clear();
			mx.Table_Id = 22;
			mx.Type_Id = typeId;
			if (mx.Select(MxCursorType.ctKeyset))
			{
				// The id read back here is used for both the delete pass and the insert; when no
				// row exists it stays the given typeId.
				iId = mx.Type_Id;
				mx.EndSelect();
				mx.Clear();
				mx.Type_Id = iId;
				mx.Table_Id = 22;
				if (mx.Select(MxCursorType.ctFwd))
				{
					do
					{
						mx.Delete();
					}
					while (mx.GetNext());

					mx.EndSelect();
				}
			}

			// Insert the new Group Titles portion
			if (0 < grpTitleXml.Length)
			{
				mx.Clear();
				mx.Table_Id = 22;
				mx.Type_Id = iId;
				mx.Owner_Id = m_sUserCode;

				mx.TextCol = grpTitleXml;

				if (false == mx.Insert())
				{
					throw new MxMaAccessInsertException("Failed to insert KeyFieldGroupTitle");
				}
			}
		}

		/// <summary>
		/// Builds the list offered for key fields. Opportunity, case and individual keys get a
		/// &lt;Last 3 Notes&gt; pseudo entry with type id -2 and code id 1 at the front; company
		/// keys get code id 2 and person keys code id 3. The UDF definitions read for the parent
		/// key follow in their stored order, and other entry types get no pseudo entry.
		/// </summary>
		public UdfDefinitionList ReadUdfDefinitionListForKeyFields(string sParentKey)
		{
			UdfDefinitionList	lstKeyFields = ReadUdfDefinitionList(sParentKey);
			UdfDefinition		pUDF;
			UdfDefinitionList	pReturnList = new UdfDefinitionList();

			MxKey pObjKey = new MxKey(sParentKey);

			if (pObjKey.IsForObject(MxConsts.EntryTypeOpportunity) ||
				pObjKey.IsForObject(MxConsts.EntryTypeCSCase) ||
				pObjKey.IsForObject(MxConsts.EntryTypeIndividual))
			{
				pUDF = new UdfDefinition();
				pUDF.m_sFieldName = "<Last 3 Notes>";
				pUDF.m_iTypeId = -2;
				pUDF.m_iCodeId = 1;
				pUDF.m_iStyleId = 1023;

				pReturnList.Add(pUDF);
			}
			else if (pObjKey.IsForObject(MxConsts.EntryTypeCompany))
			{
				pUDF = new UdfDefinition();
				pUDF.m_sFieldName = "<Last 3 Notes>";
				pUDF.m_iTypeId = -2;
				pUDF.m_iCodeId = 2;
				pUDF.m_iStyleId = 1023;

				pReturnList.Add(pUDF);
			}
			else if (pObjKey.IsForObject(MxConsts.EntryTypePerson))
			{
				pUDF = new UdfDefinition();
				pUDF.m_sFieldName = "<Last 3 Notes>";
				pUDF.m_iTypeId = -2;
				pUDF.m_iCodeId = 3;
				pUDF.m_iStyleId = 1023;

				pReturnList.Add(pUDF);
			}

			int iIndex = 0;
			if (0 < lstKeyFields.Count)
			{
				do
				{
					pReturnList.Add(lstKeyFields[iIndex]);
					iIndex++;
				}
				while (iIndex < lstKeyFields.Count);
			}

			return pReturnList;
		}

		/// <summary>
		/// Reads all values of the definition's type id for the parent key and returns the first
		/// field whose option list id equals that type id, or null when none does.
		/// </summary>
		public MxField ReadUdf(UdfDefinition pUdfDefinition, string sParentKey)
		{
			int iTypeId = pUdfDefinition.m_iTypeId;
			IEnumerator enumAssigned = ReadUdfValues(sParentKey, iTypeId, false, null).GetEnumerator();

			while (enumAssigned.MoveNext())
			{
				MxField pField = enumAssigned.Current as MxField;
				if (pField.m_iOptionListId == pUdfDefinition.m_iTypeId)
				{
					return pField;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the description of the detail definition for NamesDistributionMethodOut in table
		/// 1. It falls back to "Distribution" when no row is found, the read throws or the
		/// description is empty.
		/// </summary>
		public string ReadMaxExchangeDistributionFieldName()
		{
			string	sDistributionLabel = "Distribution";
			IDetailDefs	pDefs = m_pMaHost.CreateObject("bca.Admin.DetailDefs.15", m_sLoginString) as IDetailDefs;

			try
			{
				pDefs.Clear();
				pDefs.Table_Id = 1;
				pDefs.Type_Id = (int)FieldId.NamesDistributionMethodOut;

				if (pDefs.Select(MxCursorType.ctFwd))
				{
					sDistributionLabel = pDefs.Description.ToString();
					pDefs.EndSelect();
				}
			}
			catch (Exception)
			{
				sDistributionLabel = "";
			}

			if (0 == sDistributionLabel.Length)
			{
				sDistributionLabel = "Distribution";
			}

			pDefs.Clear();

			MxAccess.ReleaseComObject(pDefs);

			return sDistributionLabel;
		}

		/// <summary>
		/// Returns the first definition whose type id equals the field's option list id. The outer
		/// while runs at most once as a null guard, so a null list or field yields null.
		/// </summary>
		public UdfDefinition FindUdfDefinition(UdfDefinitionList pDefinitionList, MxField pField)
		{
			IEnumerator enumAssigned;

			while (null != pDefinitionList && null != pField)
			{
				enumAssigned = pDefinitionList.GetEnumerator();

				while (enumAssigned.MoveNext())
				{
					UdfDefinition pUDF = enumAssigned.Current as UdfDefinition;
					if (pUDF.m_iTypeId == pField.m_iOptionListId)
					{
						return pUDF;
					}
				}

				break;
			}

			return null;
		}

		/// <summary>
		/// True when any config row with the global-user key code, the tree-view group code and the
		/// logged-in user id as task code holds 1. No row, or only other values, gives false.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool GetShowTreeViewSetting()
		{
			string sUser = GetLoggedInUserId();
			ConfigSettingAccess settingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			string sCriteria = MxSearchString.MakeAND((MxSearchString.MakeEQ(MxConsts.SiteSettingFieldKeyCode, MxConsts.MxConfigSettingKeyCodeGlobalUser)),
															(MxSearchString.MakeEQ(MxConsts.SiteSettingFieldGroupCode, MxConsts.MxConfigSettingGroupCodeShowTreeView)),
															(MxSearchString.MakeEQ(MxConsts.SiteSettingFieldTaskCode, sUser)));

			IEnumerator enumSettings = settingAccess.ReadList(sCriteria, 0).GetEnumerator();

			while (enumSettings.MoveNext())
			{
				MxInteger value = (enumSettings.Current as ConfigSetting).IntegerValue;
				if (1 == value.m_iValue)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Only the first matching row is examined: it is left alone when its value already equals
		/// bVal, and otherwise set to 1 or 0 and updated. When no row matches, a new one is
		/// inserted with the user id upper-cased as task code.
		/// </summary>
		public void SetShowTreeViewSetting(
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
				bool bVal)
		{
			string sUser = GetLoggedInUserId();
			ConfigSettingAccess settingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			string sCriteria = MxSearchString.MakeAND((MxSearchString.MakeEQ(MxConsts.SiteSettingFieldKeyCode, MxConsts.MxConfigSettingKeyCodeGlobalUser)),
															(MxSearchString.MakeEQ(MxConsts.SiteSettingFieldGroupCode, MxConsts.MxConfigSettingGroupCodeShowTreeView)),
															(MxSearchString.MakeEQ(MxConsts.SiteSettingFieldTaskCode, sUser)));
			IEnumerator enumSettings = settingAccess.ReadList(sCriteria, 0).GetEnumerator();
			ConfigSetting pSetting;

			while (enumSettings.MoveNext())
			{
				pSetting = enumSettings.Current as ConfigSetting;
				MxInteger pVal = pSetting.IntegerValue;
				if ((1 == pVal.m_iValue) == bVal)	// Does not need changes
				{
					return;
				}

				int iVal = bVal ? 1 : 0;
				pVal.Value = iVal;

				settingAccess.Update(pSetting);
				return;
			}

			// If no settings are present at all
			pSetting = new ConfigSetting();
			pSetting.KeyCode.Value = MxConsts.MxConfigSettingKeyCodeGlobalUser;
			pSetting.SubKeyCode.Value = MxConsts.MxConfigSettingGroupCodeShowTreeView;
			pSetting.TaskCode.Value = sUser.ToUpper();
			pSetting.IntegerValue.Value = bVal ? 1 : 0;
			settingAccess.Insert(pSetting);
		}

		/// <summary>
		/// The criteria carry no task code, so any matching row holding 1 makes this true whichever
		/// user is logged in.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool GetHideLoggingNotesSetting()
		{
			ConfigSettingAccess settingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			string sCriteria = MxSearchString.MakeAND((MxSearchString.MakeEQ(MxConsts.SiteSettingFieldKeyCode, MxConsts.MxConfigSettingKeyCodeGlobalUser)),
															(MxSearchString.MakeEQ(MxConsts.SiteSettingFieldGroupCode, MxConsts.MxConfigSettingGroupCodeHideLoggingNotes)));

			IEnumerator enumSettings = settingAccess.ReadList(sCriteria, 0).GetEnumerator();

			while (enumSettings.MoveNext())
			{
				MxInteger value = (enumSettings.Current as ConfigSetting).IntegerValue;
				if (1 == value.m_iValue)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Inserts a field value through the key-based overload. For Opportunity and CSCase parents
		/// it then records the changed field id and the returned note text on the entry. The checks
		/// compare exact runtime types, so derived types get neither unified logging nor note
		/// recording.
		/// </summary>
		public void Insert(MxField pField, MxAbObject parentEntry,
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
				bool bLogNote)
		{
			string	sNoteText = null;
			bool	bUnifiedNoteLogging = false;

			if (typeof(Opportunity) == parentEntry.GetType())
			{
				bUnifiedNoteLogging = ((Opportunity)parentEntry).UnifiedNoteLogging;
			}
			else if (typeof(CSCase) == parentEntry.GetType())
			{
				bUnifiedNoteLogging = ((CSCase)parentEntry).UnifiedNoteLogging;
			}

			// The overload may set sNoteText by reference; when it stays null or empty, nothing is
			// recorded.
			Insert(pField, parentEntry.m_key.ToString(), bLogNote, ref sNoteText, bUnifiedNoteLogging);

			if (string.IsNullOrEmpty(sNoteText))
			{
				return;
			}

			if (typeof(Opportunity) == parentEntry.GetType())
			{
				Opportunity pOpportunity = (Opportunity)parentEntry;
				pOpportunity.m_ChangedFieldIdList.Add(pField.m_iOptionListId);
				pOpportunity.m_NotesToBeLogged.Append(sNoteText);

				User pUser = GetLoggedInUser(m_sLoginString);
				// The note is also queued for insertion only when the entry uses unified note
				// logging and the logged-in user's logging option for opportunities is set.
				if (pOpportunity.UnifiedNoteLogging &&
					pUser.Logging.OpportunitiesToNote.Value &&
					0 < sNoteText.Length)
				{
					pOpportunity.m_NoteTextLogInsert.Append(sNoteText);
				}
			}
			else if (typeof(CSCase) == parentEntry.GetType())
			{
				CSCase pCase = (CSCase)parentEntry;
				pCase.m_ChangedFieldIdList.Add(pField.m_iOptionListId);
				pCase.m_NotesToBeLogged.Append(sNoteText);

				User pUser = GetLoggedInUser(m_sLoginString);
				// The same rule as for opportunities, using the user's case logging option.
				if (pCase.UnifiedNoteLogging &&
					pUser.Logging.CSCaseToNote.Value &&
					0 < sNoteText.Length)
				{
					pCase.m_NoteTextLogInsert.Append(sNoteText);
				}
			}
		}
	}

}
