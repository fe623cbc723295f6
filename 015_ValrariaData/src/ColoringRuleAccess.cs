using System;
using Valraria.SharedUtilities;
using System.Collections;

// Summary 
//		The ColoringRuleAccess class provides coloring rule related services.

namespace Valraria.Data {

	/// <summary>
	/// Wraps two COM access objects, one for the coloring rules and one for their rule data rows;
	/// both are released together in Dispose.
	/// </summary>
	public class ColoringRuleAccess : MxAbAccess {

		#region Class Data Members

		private BridaTix.IColoringRules			maAccessObj = null;
		private BridaTix.IColoringRulesData		maAccessRuleDataObj = null;
		
		#endregion

		#region Private Methods

		/// <summary>
		/// Returns the numeric value of a coloring rule key. The loop builds the same key on every
		/// pass, so it either returns on the first pass or throws MxKeyTypeException; an empty key
		/// string skips the loop and always throws.
		/// </summary>
		private int BindingData(string sKey)
		{
			int iKeyLen, iIndex;
			
			iKeyLen = sKey.Length;

			for (iIndex = 0; iIndex < iKeyLen; iIndex++)
			{
				MxKey key = new MxKey(sKey);

				// check if this key is for a Coloring Rule object
				if (key.IsForObject(ar.coe(122623)) == true)
				{
					int iCatalogId;
					// Convert.ToInt32 throws if the key value is not numeric, before the key is
					// disposed.
					iCatalogId = Convert.ToInt32(key.Value);
					key.Dispose();
					return iCatalogId;
				}
			}
					
			// If we are here, this means that the ObjectName was not found.
			throw new MxKeyTypeException(sKey);

		} //BindingData

		/// <summary>
		/// Stores a catalog id on rule data. If the row already exists it is updated in place, and
		/// only when the id differs; otherwise the id is only set on the in-memory object so a
		/// later insert carries it.
		/// </summary>
		private void AssignCatalogIdToRuleData(ColoringRuleData RuleData, int Catalog_Id)
		{
			int RecordId;

			try
			{	
				// Preserve the record id of the rule data
				RecordId = RuleData.recordId.m_iValue;
				// Clear comes first so filters left from an earlier select do not narrow this
				// lookup.
				maAccessRuleDataObj.Clear();
				maAccessRuleDataObj.Record_Id = RecordId;
												
				if (maAccessRuleDataObj.Select(0))
				{
					if (maAccessRuleDataObj.Catalog_Id != Catalog_Id)
					{
						maAccessRuleDataObj.Catalog_Id = Catalog_Id;
						maAccessRuleDataObj.Update();
					}
					maAccessRuleDataObj.EndSelect();
				}
				else
				{
					RuleData.catalogId.m_iValue = Catalog_Id;
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}

		} // private void AssignCatalogIdToRuleData(ColoringRuleData RuleData, int Catalog_Id)

		// Delete the specified search catalog
		private void DeleteSearchCatalog(int Catalog_Id)
		{
			// Deletes one search catalog by id; an id of 0 means no catalog and deletes nothing,
			// though the access object is still created and disposed.
			MxKey key;
			SearchCatalogAccess catalogAccess;

			catalogAccess = new SearchCatalogAccess(m_pMaHost, m_sLoginString);

			if(0 != Catalog_Id)
			{
				key = new MxKey();
				key.ObjectName = ar.coe(73710);
				key.Value = Convert.ToString(Catalog_Id) + ar.coe(17518) + ar.coe(70724);

				catalogAccess.Delete(key.ToString());
			}

			if(null != catalogAccess)
			    ((IDisposable)catalogAccess).Dispose();

		} //DeleteSearchCatalog

		// Delete the rule data of the Coloring Rule and their related search catalogs
		private void DeleteRuleDataCatalogs(ColoringRule Rule)
		{			
			// Deletes every rule data row of the rule, and each row's catalog before the row
			// itself, so no catalog is left without a row pointing at it. The first failed row
			// delete throws and leaves the remaining rows in place.
			try
			{				
				// Read all of the Rule data for the Coloring Rule
				maAccessRuleDataObj.Clear();

				maAccessRuleDataObj.Rule_Data_Machine_Id = Rule.RuleDataMachineId;
				maAccessRuleDataObj.Rule_Sequence_Number = Rule.RuleSequenceNumber;

				if (maAccessRuleDataObj.Select(0))
				{
					while(true)
					{
						DeleteSearchCatalog(maAccessRuleDataObj.Catalog_Id);

						if (!maAccessRuleDataObj.Delete())
						{
							throw new MxMaAccessDeleteException();
						}

						if(maAccessRuleDataObj.GetNext())
							continue;
						break;
					}
											
					maAccessRuleDataObj.EndSelect();
				}
			}
			catch (Exception ex1)
			{
				throw ex1;
			}
		} //private void DeleteRuleDataCatalogs()
		
		// Map Rule Data Type
		private int MapRuleDataType(int iDataType) 
		{
			switch(iDataType)
			{
				case 0:
					return 3;	// Company
				case 1:
					return 6;	// Opportunity
				case 2:
					return 10;	// Activity
				case 3:
					return 12;	// Group
				default:
					return -1;
			}
		}

		/// <summary>
		/// Clears both access objects before releasing them; a later call on this instance would
		/// use released COM objects.
		/// </summary>
		private void ReleaseAccessObjects()
		{
			maAccessRuleDataObj.Clear();
			maAccessObj.Clear();
			MxAccess.ReleaseComObject(maAccessRuleDataObj);
			MxAccess.ReleaseComObject(maAccessObj);
		}
		#endregion		
			
		#region Constructor/Destructor

		/// <summary>
		/// If a step fails, the base is disposed before the exception leaves, so a half-built
		/// instance does not hold the host.
		/// </summary>
		public ColoringRuleAccess(BridaTix.IMaHost pMaHost, string sLoginString)
		{
			bool success = false;
			try
			{
				// Initialize all of the Abstract Access related fields.
				InitAbFields(ref pMaHost, sLoginString);

				maAccessObj = pMaHost.CreateObject(ar.coe(122425), sLoginString) as BridaTix.IColoringRules;
				maAccessRuleDataObj = pMaHost.CreateObject(ar.coe(122311), sLoginString) as BridaTix.IColoringRulesData;
				success = true;
			}
			finally
			{
				if (!success)
					base.Dispose(true);
			}
		}
		#endregion

		#region Public Methods

		/// *************************************
		/// Summary 
		///		the list equivalent of ReadSearchResults
		///		Searches the Coloring Rule collection and populates a MxObjectList
		///		with the entries that matched the search string.
		/// </summary>
		public ColoringRuleList ReadList(string sSearchString, int iMaxRecords)
		{
			ColoringRule Rule;
			ColoringRuleList coloring_rules = new ColoringRuleList();

			try
			{
				// Clear any search parameters
				maAccessObj.Clear();
				
				// Set the search criteria
				string strSearchString = sSearchString;
				if(null != strSearchString)
				{
					int i = 0;
					int j = sSearchString.Length;
					if(i < j)
					{
						ColoringRuleSearchString srch = new ColoringRuleSearchString(m_pMaHost, m_sLoginString, sSearchString);
						srch.SetFilters(ref maAccessObj);
					}
				}

				//
				// Development Note:
				//		In order to implement security for Coloring Rules we need to 
				//		get the users groups and create a filter based on the Private and ReadOnly
				//		properties.  We add the private and ReadOnly filters
				//		even when we don't have a search string.
				//
				string sAction = GetLoggedInUserId();
				User user = GetLoggedInUser(m_sLoginString);
				//
				// Can the user modify other people's private entries?
				//
				if(false == user.Rights.AllowModifyOtherUsersPrivateEntries.Value && 0 != sAction.CompareTo(ar.coe(7292)) && (null == sSearchString || -1 == sSearchString.ToUpper().IndexOf(ar.coe(80688))))
				{
					//
					// Is the user logged in an entry owned by him or his groups?
					//
					ArrayList owners = new ArrayList();
					owners.Add(user.UserId.ToString());
					IEnumerator groups = GetGroupListForLoggedInUser(m_sLoginString).GetEnumerator();
					while(groups.MoveNext())
					{
						Group group = groups.Current as Group;
						owners.Add(group.InternalGroupId.ToString());
					}
					
					//
					// Setup the filter
					//
					maAccessObj.SubFilterStart(false, false);
					// Each repeated assignment of ReadOnly_Id and Owner_Id inside the subfilter
					// adds one owner to the filter; the user id comes first, then each group id.
					maAccessObj.ReadPriv = 0;
					maAccessObj.Private = 0;
					IEnumerator owenersEnum = owners.GetEnumerator();
					while(owenersEnum.MoveNext())
					{
						maAccessObj.ReadOnly_Id = owenersEnum.Current.ToString();
						maAccessObj.Owner_Id = owenersEnum.Current.ToString();
					}
					//
					// Close up the filter
					//
					maAccessObj.SubFilterEnd();
				}
				//
				// Is the user trying to modify the records?
				//
				else if(0 == sAction.CompareTo(ar.coe(7292)) || null == sSearchString || -1 >= sSearchString.ToUpper().IndexOf(ar.coe(80576)))
				{
					//
					// Is the user logged in an entry owned by him or his groups?
					//
					if(0 == sAction.CompareTo(ar.coe(7292)))
					{
						ArrayList owners = new ArrayList();
						owners.Add(user.UserId.ToString());
						IEnumerator groups = GetGroupListForLoggedInUser(m_sLoginString).GetEnumerator();
						while(groups.MoveNext())
						{
							Group group = groups.Current as Group;
							owners.Add(group.InternalGroupId.ToString());
						}

						//
						// Setup the filter
						//
						maAccessObj.SubFilterStart(true, true);
							maAccessObj.SubFilterStart(true, false);
								maAccessObj.SubFilterStart(false, false);
								maAccessObj.SubFilterEnd();
							maAccessObj.SubFilterEnd();
							maAccessObj.SubFilterStart(false, true);

								maAccessObj.ReadPriv = 0;
								maAccessObj.Private = 0;
								IEnumerator owenersEnum = owners.GetEnumerator();
								while(owenersEnum.MoveNext())
								{
									maAccessObj.ReadOnly_Id = owenersEnum.Current.ToString();
									maAccessObj.Owner_Id = owenersEnum.Current.ToString();
								}

							maAccessObj.SubFilterEnd();
						maAccessObj.SubFilterEnd();
					}
				}
																		
				// A failed select with event code 2007 is treated as no matches and gives an empty
				// list; any other code throws.
				if (maAccessObj.Select(iMaxRecords))
				{
					// Read the first Coloring Rule
					while(true)
					{
						Rule = new ColoringRule();
						Rule.populateFieldLabels = PopulateFieldLabels;
						Rule.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
						// Rules whose properties fail to read are skipped rather than failing the
						// whole list.
						if (Rule.ReadFrom(maAccessObj))
						{
							coloring_rules.Add(Rule);
						}

						if(maAccessObj.GetNext())
							continue;
						break;
					}
						
					maAccessObj.EndSelect();
				}
				else
				{
					if (2007 != maAccessObj.GetLastEventCode())
					{
						throw new MxMaAccessReadException(maAccessObj.GetLastEventDesc());
					}
				}

			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}

			return coloring_rules;

		} //ReadList

		///
		/// Summary 
		///		the list equivalent of ReadSearchResults
		///		Searches the Coloring Rule collection and populates a MxObjectList
		///		with the entries that matched the search string.
		/// </summary>
		public ColoringRuleList ReadList(string sSearchString)
		{
			return ReadList(sSearchString, 0);
		} //ReadList

		///
		/// <summary>
		///		the list equivalent of ReadSearchResults
		///		Searches the Coloring Rule collection and populates a MxObjectList
		///		with the entries that matched the search string.
		/// </summary>
		public ColoringRuleList ReadList()
		{
			return ReadList("", 0);
		} //ReadList

		/// *************************************
		/// <summary>
		///		Inserts a Coloring Rule into Valraria
		/// </summary>
		public void Insert(ColoringRule pColoringRule)
		{			
			try
			{
				// Clear the Valraria access properties 
				maAccessObj.Clear();

				bool bAssignFirstUser = false;
				// WriteTo with true prepares the fields for insert; if it returns false
				// nothing is written.
				if (! pColoringRule.WriteTo(maAccessObj, true, ref bAssignFirstUser))
				{
					throw new MxSaveObjectPropsException();
				}

				// Insert a new Coloring Rule into Valraria
				if (!maAccessObj.Insert())
				{
					throw new MxMaAccessInsertException(maAccessObj.GetLastEventDesc());
				}
				
				// Read back the Coloring Rule values
				pColoringRule.ReadFrom(maAccessObj);

			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}

		} //Insert

		/// **************************************
		/// <summary>
		///		Updates Coloring Rule properties.
		/// </summary>
		///<param name=pColoringRule> 
		/// Summary 
		///		The Coloring Rule object to update
		/// Semantics 
		///		[Required] pointer must be valid
		///		[Pre] pColoringRule is a valid Coloring Rule pointer to read
		///		[Post] If  pColoringRule has a valid key, it will be bound back to its current 
		///		entry in Valraria, and the Valraria properties will be set from it
		/// </param>
		public void Update(ColoringRule pColoringRule)
		{
			try
			{
				// Bind the record to its entry in the database
				maAccessObj.Clear();
				string key = pColoringRule.m_key.ToString();
				ColoringRule.ApplyKey(ref maAccessObj, key);

				if (maAccessObj.Select(1))
				{
				
					bool bAssignFirstUser = false;
					if (! pColoringRule.WriteTo(maAccessObj, false, ref bAssignFirstUser))
					{
						throw new MxSaveObjectPropsException();
					}

					// The row is written only when WriteTo sets bAssignFirstUser;
					// otherwise a found record is left unchanged without an error.
					if (bAssignFirstUser)
					{
						// Update
						if (!maAccessObj.Update())
						{
							throw new MxMaAccessUpdateException(maAccessObj.GetLastEventDesc());
						}

						// Read back values in case something changed during the update call
						pColoringRule.ReadFrom(maAccessObj);
					}
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
			
		} //Update

		/// *************************************
		/// <summary>
		///		Deletes a Coloring Rule from Valraria
		/// </summary>
		/// <param name="pColoringRule">the Coloring Rule to delete</param>
		public void Delete(ColoringRule pColoringRule)
		{
			try
			{
				// Bind the record to its entry in the database
				maAccessObj.Clear();
				string key = pColoringRule.m_key.ToString();
				ColoringRule.ApplyKey(ref maAccessObj, key);

				if (maAccessObj.Select(1))
				{					
					// Rule data and their catalogs are removed first so none remain pointing at
					// the deleted rule.
					DeleteRuleDataCatalogs(pColoringRule);

					// Delete the Coloring Rule
					if (!maAccessObj.Delete())
					{
						throw new MxMaAccessDeleteException(maAccessObj.GetLastEventDesc());
					}
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
			
		} //Delete

		/// *************************************
		/// <summary>
		///		Returns a Coloring Rule's description
		/// </summary>
		/// <param name="ColoringRuleKey"></param>
		public string GetDescription(string ColoringRuleKey)
		{
			object ObjVal = null;
			string sDescription = "";
			int iColoringRuleId;

			iColoringRuleId = BindingData(ColoringRuleKey);
						
			// Ids of zero or less are skipped and an empty description is returned.
			if (iColoringRuleId > 0)
			{
				try
				{
					maAccessObj.Clear();
					maAccessObj.Record_Id = iColoringRuleId;
					if (maAccessObj.Select(1))
					{
						ObjVal = new Object();

						if (maAccessObj.GetDescription(out ObjVal))
						{
							if (ObjVal != null)
							{
								sDescription = ObjVal.ToString();
							}
						}
						maAccessObj.EndSelect();
					}
					maAccessObj.Clear();
				}
				catch (Exception ex1)
				{
					throw ex1;
				}
			}

			return sDescription;

		} // GetDescription

		/// <summary>
		///		Returns a Coloring Rule's description
		/// </summary>
		/// <param name="ColoringRule"></param>
		public string GetDescription(ColoringRule ColoringRule)
		{
			string sKey = ColoringRule.m_key.ToString();

			return GetDescription(sKey);

		} // GetDescription

		/// *************************************
		/// <summary>
		///		Sets a Coloring Rule's description
		/// </summary>
		/// <param name="ColoringRuleKey"></param>
		public void SetDescription(string ColoringRuleKey, string description)
		{
			int iColoringRuleId;

			iColoringRuleId = BindingData(ColoringRuleKey);
						
			// Ids of zero or less leave the description unchanged, with no error.
			if (iColoringRuleId > 0)
			{
				try
				{
					maAccessObj.Clear();
					maAccessObj.Record_Id = iColoringRuleId;
					if (maAccessObj.Select(1))
					{
						maAccessObj.SetDescription(description);
						maAccessObj.EndSelect();
					}
					maAccessObj.Clear();
				}
				catch (Exception ex1)
				{
					throw ex1;
				}
			}
		}//SetDescription

		///
		/// <summary>
		///		Sets a Coloring Rule's description
		/// </summary>
		/// <param name="ColoringRule"></param>
		public void SetDescription(ColoringRule ColoringRule, string sDescription)
		{
			string sKey = ColoringRule.m_key.ToString();

			SetDescription(sKey, sDescription);

		}//SetDescription

		/// *************************************
		/// Summary 
		///		Read a list of Coloring Rule data associated with a specific coloring rule.
		/// Semantics 
		///		[Required] none
		/// Parameters 
		///		ColoringRule is the rule that the data should be retrieved for
		///		Reverse indicates the sequence in which the rule data should be retrieved
		/// Return Value - the list of rule data
		public ColoringRuleDataList ReadColoringRuleDataList(ColoringRule ColoringRule, bool Reverse)
		{
			ColoringRuleData RuleData;
			ColoringRuleDataList ColoringRuleDataList = new ColoringRuleDataList();

			try
			{
				// Clear the Valraria access properties 
				maAccessRuleDataObj.Clear();
				
				maAccessRuleDataObj.Rule_Data_Machine_Id = ColoringRule.RuleDataMachineId;
				maAccessRuleDataObj.Rule_Sequence_Number = ColoringRule.RuleSequenceNumber;
				
				if (maAccessRuleDataObj.Select(0))
				{
					// Read the first Rule data
					while(true)
					{
						RuleData = new ColoringRuleData();
						if (RuleData.RecordToNative(maAccessRuleDataObj))
						{							
							// Each row's data type is taken from the rule's object type, not from
							// the row.
							int RuleDataMachineId = ColoringRule.ObjectType.m_iValue;
							RuleData.iObjectType = RuleDataMachineId;
							
							if (Reverse)
							{
								ColoringRuleDataList.Insert(0, RuleData);
							}
							else
							{
								ColoringRuleDataList.Add(RuleData);
							}
						}

						if(maAccessRuleDataObj.GetNext())
							continue;
						break;
					}
						
					maAccessRuleDataObj.EndSelect();
				}
				else
				{
					if (2007 != maAccessRuleDataObj.GetLastEventCode())
					{
						throw new MxMaAccessReadException(maAccessRuleDataObj.GetLastEventDesc());
					}
				}

			}
			catch (Exception ex1)
			{
				throw ex1;
			}

			return ColoringRuleDataList;

		} //ReadColoringRuleDataList

		///
		/// <summary>
		///		Read a list of Coloring Rule data associated with a specific coloring rule.
		/// </summary>
		/// <param name="ColoringRule">is the rule that the data should be retrieved for</param>
		/// <returns></returns>
		public ColoringRuleDataList ReadColoringRuleDataList(ColoringRule ColoringRule)
		{			
			return ReadColoringRuleDataList(ColoringRule, false);
		} //ReadColoringRuleDataList

		/// *************************************
		/// Summary 
		///		Read the Search String for this rule data
		/// Semantics 
		///		[Required] none
		/// Parameters 
		///		the rule data to get the catalog entry for
		/// </summary>
		public string ReadColoringRuleDataSearchString(ColoringRuleData RuleData)
		{
			string sSearchString = string.Empty;
			
			int iSearchCatalog = RuleData.catalogId.m_iValue;
			if(0 < iSearchCatalog)
			{
				MxKey key = new MxKey();
				key.ObjectName = ar.coe(73710);
				key.Value = Convert.ToString(iSearchCatalog) + ar.coe(17518) + ar.coe(70724);


				SearchCatalogAccess catalogAccess = new SearchCatalogAccess(m_pMaHost, m_sLoginString);
				catalogAccess.bAppendWildCards = false;
				sSearchString = catalogAccess.ReadSearchStringForObjectType(key.ToString(), MapRuleDataType(RuleData.iObjectType));

				if(null != catalogAccess)
				    ((IDisposable)catalogAccess).Dispose();
			}
			
			return sSearchString;
			
		} //ReadColoringRuleDataSearchString

		/// *************************************
		/// Summary 
		///		Save the Search String for this rule data
		/// Semantics 
		///		[Required] none
		/// Parameters 
		///		the rule data to save the catalog entry for
		/// </summary>
		public void SaveColoringRuleDataSearchString(ColoringRuleData RuleData)
		{
			string SearchString = RuleData.strSearchString;
			
			// A null FastSearch makes CompareTo return nonzero, and the Length checks below then
			// throw.
			if(ReadColoringRuleDataSearchString(RuleData).CompareTo(SearchString) == 0)
				return;
			
			SearchCatalogAccess catalogAccess = new SearchCatalogAccess(m_pMaHost, m_sLoginString);

			// Get the CatalogId.
			int iSearchCatalog = RuleData.catalogId.m_iValue;

			if(0 != iSearchCatalog)
			{
				MxKey key = new MxKey();
				key.ObjectName = ar.coe(73710);
				key.Value = Convert.ToString(iSearchCatalog) + ar.coe(17518) + ar.coe(70724);
				string s = key.ToString();

				if(0 < SearchString.Length)					
				{
					// save search string
					catalogAccess.SetSearchString(s, SearchString);
				}
				else
				{
					// Delete 
					catalogAccess.Delete(s);
					AssignCatalogIdToRuleData(RuleData, 0);
				}
			}
			else
			{					
				if(0 < SearchString.Length)
				{
					SearchCatalog newCatalogEntry = new SearchCatalog();
					// Catalogs for rule data are always created as related to type 12, whatever
					// the rule data type.
					newCatalogEntry.RelatedTo.m_iValue = 12; //MACREL_GROUP

					// make sure the search name is valid
					newCatalogEntry.Name.m_sValue = ar.coe(122408);
					catalogAccess.Insert(newCatalogEntry);
						
					string s = newCatalogEntry.m_key.ToString();
							
					// set the catalog string
					catalogAccess.SetSearchStringForObjectType(s, SearchString, MapRuleDataType(RuleData.iObjectType));

					// The new catalog id is attached to the rule data, so later saves update this
					// catalog and do not insert another.
					AssignCatalogIdToRuleData(RuleData, newCatalogEntry.m_SearchCatalogId.m_iValue);
				}
				else
				{
					AssignCatalogIdToRuleData(RuleData, 0);
				}
			}

			if(null != catalogAccess)
			    ((IDisposable)catalogAccess).Dispose();

		} //SaveColoringRuleDataSearchString

		///
		/// <summary>
		///		Save a list of coloring rule data associated with this coloring rule.
		/// </summary>
		/// <param name="Rule">specifies which rule the rule data should be saved for</param>
		/// <param name="RuleDataList">is the list of rule data to be saved</param>
		public void SaveColoringRuleDataList(ColoringRule Rule, ColoringRuleDataList RuleDataList)
		{
			// Remove the existing rule data and their search catalogs
			DeleteRuleDataCatalogs(Rule);

			bool bAssignFirstUser = false;
			foreach (ColoringRuleData RuleData in RuleDataList)
			{								
				SaveColoringRuleDataSearchString(RuleData);

				// The same flag is shared by every item in the loop. Items whose IsDirty
				// returns false are not inserted.
				if (RuleData.IsDirty(maAccessRuleDataObj, true, ref bAssignFirstUser))
				{
					if (!maAccessRuleDataObj.Insert())
					{
						throw new MxMaAccessInsertException(maAccessRuleDataObj.GetLastEventDesc());
					}

					// Read back the Coloring Rule values
					RuleData.RecordToNative(maAccessRuleDataObj);
				}
			}
		}//SaveColoringRuleDataList

		#endregion

		#region IDisposable Support

		/// <summary>
		/// Disposing with true releases the COM objects, and the finally ensures the base is
		/// disposed even if the release throws.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing) 
		{
			if (disposing) 
			{
				try
				{
					ReleaseAccessObjects();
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
		#endregion
	}
}
