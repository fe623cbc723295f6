using System;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Text;
using BridaTix;

namespace Valraria.Data
{
	/// <summary>Provides the helper methods for selecting, inserting, and updating Company, Contact or Journal records</summary>
	public partial class AbEntryAccess : MxAbAccess
	{
		/// <summary>This API is used by Valraria to save user's key field settings for a certain Account Manager type
		/// (Company, Contact, Journal). This API should be called while user changes key field settings from options page.</summary>
		/// <remarks>The give key needs to be a company, contact or journal key.  This function is intended for use
		/// by the Valraria application only. It may not appear in future releases of this library.</remarks>
		/// <param name="entryKey">A primary key for an AbEntry object. Use keys of company, contact or journal.</param>
		/// <param name="leadStatus">This is the lead status condition value for saving user's company's key field 
		/// settings.</param>
		/// <param name="sKeyFieldListKey">The column id list of key fields.</param>
		/// <see cref="AbEntry"/>
		public void SaveKeyFieldSettings(string entryKey, int leadStatus, string sKeyFieldListKey)
		{
			string sLSCondition = "";
			// Settings are stored per login, so each user keeps separate key field settings.
			string sTaskCode = GetLoggedInUserId();

			MxKey maxiKey = new MxKey(entryKey);
			// The key code combines the entry type with a lead prefix when leadStatus is non-zero;
			// other key types give only the lead prefix or an empty code.
			if (maxiKey.IsForObject(Enums.g_sEnumerator_Company)) 
				sLSCondition += Enums.g_sEnumerator_Company;
			else if (maxiKey.IsForObject(Enums.g_sEnumerator_Contact)) 
				sLSCondition += Enums.g_sEnumerator_Contact;
			else if (maxiKey.IsForObject(Enums.g_sEnumerator_Journal)) 
				sLSCondition += Enums.g_sEnumerator_Journal;

			// based on lead status
			if (leadStatus != 0)	
				sLSCondition += Enums.g_sEnumerator_LeadPrefix; 	

			// get list of settings for this user
			if (m_cfgSettingAccess == null)
				m_cfgSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			// Write-level checks are turned off only for this read and turned back on before any
			// Update or Insert.
			m_cfgSettingAccess.IsCheckWriteLevel = false; // read bypasses write level check
			string sWhere = MxSearchString.MakeAND(MxSearchString.MakeEQ(ConfigSetting.m_sFLD_KEYCODE, sLSCondition), 
																					   MxSearchString.MakeEQ(ConfigSetting.m_sFLD_SUBKEYCODE, ConfigSetting.m_sSUBKEYCODE_AB_KEY_FIELD), 
																					   MxSearchString.MakeEQ(ConfigSetting.m_sFLD_TASKCODE, sTaskCode));
			ConfigSettingList cslAcctMgrKeyFieldSetSettings = m_cfgSettingAccess.ReadList(sWhere, 0);
			m_cfgSettingAccess.IsCheckWriteLevel = true; // reset
			MxKey keyFieldListMxKey = new MxKey(sKeyFieldListKey);
			IEnumerator cslIterator = cslAcctMgrKeyFieldSetSettings.GetEnumerator();
			// Only the first matching setting is updated; any further duplicates are left as they
			// are.
			if (cslIterator.MoveNext()) // only handles first one
			{
				ConfigSetting csAcctMgrKeyFieldSet = (ConfigSetting)cslIterator.Current;
				// The key field list key's value must convert to an integer, otherwise Convert
				// throws before anything is saved.
				int iFirstID = System.Convert.ToInt32(keyFieldListMxKey.Value);
				csAcctMgrKeyFieldSet.IntegerValue.m_iValue = iFirstID;
				m_cfgSettingAccess.Update(csAcctMgrKeyFieldSet);
			}
			else // new ConfigSetting
			{
				ConfigSetting csAcctMgrKeyFieldSet = new ConfigSetting();
				csAcctMgrKeyFieldSet.KeyCode.Value			= sLSCondition;
				csAcctMgrKeyFieldSet.SubKeyCode.Value		= ConfigSetting.m_sSUBKEYCODE_AB_KEY_FIELD;
				csAcctMgrKeyFieldSet.TaskCode.Value			= sTaskCode; 
				int iFirstID = System.Convert.ToInt32(keyFieldListMxKey.Value);
				csAcctMgrKeyFieldSet.IntegerValue.m_iValue	= iFirstID;
				m_cfgSettingAccess.Insert(csAcctMgrKeyFieldSet);
			}
		}

		/// <summary>This API is used by Valraria to save user's key field settings for a certain pAbEntry Account Manager type
		/// (Company, Contact, Journal). This API should be called while user changes key field settings from options page.</summary>
		/// <remarks>The give key needs to be a company, contact or journal key.  This function is intended for use
		/// by the Valraria application only. It may not appear in future releases of this library.</remarks>
		/// <param name="pAbEntry">An AbEntry object for which its key and lead status are used</param>
		/// <param name="sKeyFieldListKey">The key fields.</param>
		/// <see cref="AbEntry"/>
		public void SaveKeyFieldSettings(AbEntry pAbEntry, string sKeyFieldListKey)
		{
			int iLeadStatus = pAbEntry.LeadStatus.m_iValue;
			SaveKeyFieldSettings(pAbEntry.m_key.ToString(), iLeadStatus, sKeyFieldListKey);
		}

		/// <summary>Adds a partner link.</summary>
		/// <param name="pParentKey">The key for the parent.</param>
		/// <param name="sPartnerKey">The key for the partner.</param>
		/// <param name="bReplace">True to replace existing partner links; false otherwise.</param>
		/// <param name="sDescription">Description of the partner.</param>
		public void AddPartnerLink(string pParentKey, string sPartnerKey, bool bReplace, string sDescription)
		{
			// These overloads pass 1 as the fourth argument.
			CreateLink(pParentKey, sPartnerKey, bReplace, 1, sDescription); 
		}

		/// <summary>Adds a partner link.</summary>
		/// <param name="pOpportunity">The opportunity with which to associate the partner.</param>
		/// <param name="sPartnerKey">The key for the partner.</param>
		/// <param name="bReplace">True to replace existing partner links; false otherwise.</param>
		/// <param name="sDescription">Description of the partner.</param> 
		public void AddPartnerLink(Opportunity pOpportunity, string sPartnerKey, bool bReplace, string sDescription)
		{
			AddPartnerLink(pOpportunity.m_key.ToString(), sPartnerKey, bReplace, sDescription); 
		}

		/// <summary>Adds a partner link.</summary>
		/// <param name="pAbEntry">The AbEntry (account or journal) with which to associate the partner.</param>
		/// <param name="sPartnerKey">The key for the partner.</param>
		/// <param name="bReplace">True to replace existing partner links; false otherwise.</param>
		/// <param name="sDescription">Description of the partner.</param> 
		public void AddPartnerLink(AbEntry pAbEntry, string sPartnerKey, bool bReplace, string sDescription)
		{
			AddPartnerLink(pAbEntry.m_key.ToString(), sPartnerKey, bReplace, sDescription); 
		}

		/// <summary>Adds a partner link.</summary>
		/// <param name="sParentKey">The key for the parent.</param>
		/// <param name="pPartner">The partner to add.</param>
		/// <param name="bReplace">True to replace existing partner links; false otherwise.</param>
		/// <param name="sDescription">Description of the partner.</param> 
		public void AddPartnerLink(string sParentKey, AbEntry pPartner, bool bReplace, string sDescription)
		{
			AddPartnerLink(sParentKey, pPartner.m_key.ToString(), bReplace, sDescription);
		}

		/// <summary>Adds a partner link.</summary>
		/// <param name="pOpportunity">The opportunity with which to associate the partner.</param>
		/// <param name="pPartner">The partner to add.</param>
		/// <param name="bReplace">True to replace existing partner links; false otherwise.</param>
		/// <param name="sDescription">Description of the partner.</param> 
		public void AddPartnerLink(Opportunity pOpportunity, AbEntry pPartner, bool bReplace, string sDescription)
		{
			// The partner's key, not a parent key, is passed second, despite the variable name.
			string sParentKey = pPartner.m_key.ToString();
			AddPartnerLink(pOpportunity.m_key.ToString(), sParentKey, bReplace, sDescription); 
		}

		/// <summary>Adds a partner link.</summary>
		/// <param name="pAbEntry">The AbEntry (account or journal) with which to associate the partner.</param>
		/// <param name="pPartner">The partner to add.</param>
		/// <param name="bReplace">True to replace existing partner links; false otherwise.</param>
		/// <param name="sDescription">Description of the partner.</param> 
		public void AddPartnerLink(AbEntry pAbEntry, AbEntry pPartner, bool bReplace, string sDescription)
		{
			string sParentKey = pPartner.m_key.ToString();
			AddPartnerLink(pAbEntry.m_key.ToString(), sParentKey, bReplace, sDescription); 
		}

		/// <summary>Deletes the specified partner link.</summary>
		/// <param name="pParentKey">The key for the parent.</param>
		/// <param name="sPartnerKey">The key for the partner.</param>
		public void DeletePartnerLink(string pParentKey, string sPartnerKey)
		{
			DeleteLink(pParentKey, sPartnerKey, 1);
		}

		/// <summary>Deletes the specified partner link.</summary>
		/// <param name="pOpportunity">The opportunity with which to associate the partner.</param>
		/// <param name="sPartnerKey">The key for the partner.</param>
		public void DeletePartnerLink(Opportunity pOpportunity, string sPartnerKey)
		{
			DeletePartnerLink(pOpportunity.m_key.ToString(), sPartnerKey);
		}

		/// <summary>Deletes the specified partner link.</summary>
		/// <param name="pAbEntry">The AbEntry (account or journal) with which to associate the partner.</param>
		/// <param name="sPartnerKey">The key for the partner.</param>
		public void DeletePartnerLink(AbEntry pAbEntry, string sPartnerKey)
		{
			DeletePartnerLink(pAbEntry.m_key.ToString(), sPartnerKey);
		}

		/// <summary>Deletes the specified partner link.</summary>
		/// <param name="sParentKey">The key for the parent.</param>
		/// <param name="pPartner">The partner to add.</param>
		public void DeletePartnerLink(string sParentKey, AbEntry pPartner)
		{
			DeletePartnerLink(sParentKey, pPartner.m_key.ToString());
		}

		/// <summary>Deletes the specified partner link.</summary>
		/// <param name="pOpportunity">The opportunity with which to associate the partner.</param>
		/// <param name="pPartner">The partner to add.</param>
		public void DeletePartnerLink(Opportunity pOpportunity, AbEntry pPartner)
		{
			string sParentKey = pPartner.m_key.ToString();
			DeletePartnerLink(pOpportunity.m_key.ToString(), sParentKey);
		}

		/// <summary>Deletes the specified partner link.</summary>
		/// <param name="pAbEntry">The AbEntry (account or journal) with which to associate the partner.</param>
		/// <param name="pPartner">The partner to add.</param>
		public void DeletePartnerLink(AbEntry pAbEntry, AbEntry pPartner)
		{
			string sParentKey = pPartner.m_key.ToString();
			DeletePartnerLink(pAbEntry.m_key.ToString(), sParentKey);
		}

		/// <summary>Adds an entry to the recent entry list, i.e. to be read by ReadRecentEntryList</summary>
		/// <param name="sKey">The key of a company, contact or journal to add to the recent entry list.</param>
		public void AddToRecentEntryList(string sKey)
		{
			MxKey mxkRecent = new MxKey(sKey);
			// Only address book, company, contact and journal keys are accepted; any other key
			// type throws MxKeyTypeException and the stored list is left unchanged.
			if (mxkRecent.IsForObject(Enums.g_sEnumerator_AbEntry)
				|| mxkRecent.IsForObject(Enums.g_sEnumerator_Company)
				|| mxkRecent.IsForObject(Enums.g_sEnumerator_Contact)
				|| mxkRecent.IsForObject(Enums.g_sEnumerator_Journal)) 
			{
				string sEntryTask = mxkRecent.Value1.ToString();
				int iEntryNumber = Convert.ToInt32(mxkRecent.Value2.ToString());
				int iSelectSize = 50;
				string sTaskCode = GetLoggedInUserId(); 
				if (m_cfgSettingAccess == null)
					m_cfgSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
				ArrayList slNewRecentEntries = new ArrayList();
				// Entries are stored as task and entry number joined by the entry enumerator, the
				// same form ReadRecentEntryList later rebuilds from ClientId and ContactNumber to
				// match records.
				string sNewRecentEntry = sEntryTask+Enums.g_sEnumerator_Entry+Convert.ToString(iEntryNumber);
				slNewRecentEntries.Add(sNewRecentEntry);
				// The read may shrink iSelectSize to the stored list's size, so the kept count
				// below is measured from that value rather than always from 50.
				IEnumerator oldEntriesEnum = ReadRecentEntryList(ref iSelectSize).GetEnumerator();
				// One slot is already used by the new entry, so at most iSelectSize - 1 older
				// entries are carried over; with a size of 50, 49 old entries follow the new one.
				int iRemaining = iSelectSize - 1;
				while (oldEntriesEnum.MoveNext())
				{
					if (iRemaining <= 0)
						break;
					string sOldRecentEntry = oldEntriesEnum.Current as string;
					// Skipping an existing copy of the new entry moves it to the front instead of
					// listing it twice.
					if (sOldRecentEntry != sNewRecentEntry) 
					{
						slNewRecentEntries.Add(sOldRecentEntry);
						iRemaining--;
					}
				}
				m_cfgSettingAccess.SaveRecentEntryList(sTaskCode, slNewRecentEntries);
			}
			else
				throw new MxKeyTypeException(sKey);
		}

		/// <summary>Adds an entry to the recent entry list, i.e. to be read by ReadRecentEntryList</summary>
		/// <param name="pAbEntry">The AbEntry to be added to the recent entry list.</param>
		public void AddToRecentEntryList(AbEntry pAbEntry)
		{
			AddToRecentEntryList(pAbEntry.m_key.ToString());
		}

		/// <summary>Reads recent company, contact and journal entries.</summary>
		/// <returns>List of recent companies, contacts and journals.</returns>
		public AbEntryList ReadRecentEntryList()
		{
			int iSelectSize = 50;
			AbEntryList aelRecentEntries = new AbEntryList();
			string[] arRecentEntryKeys = ReadRecentEntryList(ref iSelectSize);
			MxKey mxkEntry = new MxKey();
			mxkEntry.ObjectName = Enums.g_sEnumerator_AbEntry;
			SortedList slOrderedKeys = new SortedList();
			StringBuilder sbSearch = new StringBuilder();
			sbSearch.Append(Enums.g_sSEARCH_LIST_OPEN);
			IEnumerator keysEnum = arRecentEntryKeys.GetEnumerator();
			int iOrder = 0;
			while (keysEnum.MoveNext())
			{
				string sEntryKey = keysEnum.Current.ToString().Trim();
				string sOrder = Convert.ToString(iOrder);
				// Zero-padding to five digits makes the SortedList's string ordering match read
				// order, so "00002" sorts before "00010"; unpadded, "10" would sort before "2".
				slOrderedKeys.Add(sOrder.PadLeft(5, '0'), sEntryKey);
				// A comma is added only after the opening token plus at least one item, so no
				// comma goes before the first item.
				if (3 < sbSearch.Length)
					sbSearch.Append(Enums.g_sPUNCTUATION_COMMA);
				sbSearch.Append(Enums.g_sSEARCH_ITEM_OPEN);
				mxkEntry.Value = sEntryKey;
				sbSearch.Append(mxkEntry.ToString());
				sbSearch.Append(Enums.g_sSEARCH_CLOSE);
				iOrder++;
			}
			sbSearch.Append(Enums.g_sSEARCH_CLOSE);
			string sWhere = sbSearch.ToString();
			// With no stored keys the search string is just the open and close tokens, and the
			// empty list is returned without querying.
			if (0 == sWhere.CompareTo(Enums.g_sSEARCH_LIST_EMPTY))
				return aelRecentEntries;

			int iFound = 0;
			AbEntryList aelEntries = ReadList(sWhere, 0);
			IEnumerator orderedEnum = slOrderedKeys.Values.GetEnumerator();
			// Results are walked in the saved order rather than database order, so the most recent
			// entry stays first; keys whose record no longer exists are skipped without using a
			// slot.
			while (orderedEnum.MoveNext())
			{
				if (iFound >= iSelectSize)
					break;
				string sEntryKey = orderedEnum.Current as string;
				IEnumerator entriesEnum = aelEntries.GetEnumerator();
				while (entriesEnum.MoveNext())
				{
					AbEntry abEntry = entriesEnum.Current as AbEntry;
					// A record matches when its ClientId, the entry enumerator and its
					// ContactNumber join into the stored key string.
					if (0 == sEntryKey.CompareTo(abEntry.ClientId.ToString() + Enums.g_sEnumerator_Entry + abEntry.ContactNumber.ToString()))
					{
						aelRecentEntries.Add(abEntry);
						iFound++;
						break;
					}
				}
			}
			return aelRecentEntries;
		}

		/// <summary>Returns the key of the map that equals the value ignoring case, or the upper-cased value when none does.</summary>
		private static string FindMatchingKey(Hashtable map, string sValue)
		{
			foreach (object oKey in map.Keys)
				if (string.Compare(oKey.ToString(), sValue, true) == 0)
					return oKey.ToString();
			return sValue.ToUpper();
		}

		/// <summary>
		/// Maps each AcctMgrKeyCol in the AbEntry* table to an AccountAlpha in the Detail table. ie. an AccountAlpha
		/// Detail could be in a different order in the list than the AbEntry*'s.  Therefore, the AccountAlpha Detail 
		/// values are added to mapAccEntry indexed by its corresponding ClientId integer as a string value.
		/// </summary>
		/// <param name="mapAbEntry">By Reference, this is a hash table of keys to the empty string "".  The name of each matching
		/// entry is added to the hash under the matching key, overwriting the empty string value.</param>
		public void PopulateAbEntryNamesInEmailHash(ref Hashtable mapAbEntry)
		{
			// Two nested filter groups are opened: record types are filtered in the inner one, the
			// detail-value filters in a second inner group, and both ends close the outer group.
			m_MaAcctObject.Clear();
			m_MaAcctObject.BeginSelectFilter(true);
			m_MaAcctObject.BeginSelectFilter(false);
			m_MaAcctObject.SetFilterLike(Individual.m_iFLD_RECORD_TYPE, Enums.g_sRECORDTYPE_CONTACT, false, false/*ISO*/);
			m_MaAcctObject.SetFilterLike(Individual.m_iFLD_RECORD_TYPE, Enums.g_sRECORDTYPE_HOMEPAGE, false, false/*ISO*/);
			m_MaAcctObject.SetFilterLike(Individual.m_iFLD_RECORD_TYPE, Enums.g_sRECORDTYPE_ANSWERINGMACHINE, false, false/*ISO*/);
			m_MaAcctObject.SetFilterLike(Individual.m_iFLD_RECORD_TYPE, Enums.g_sRECORDTYPE_WEBPAGE, false, false/*ISO*/);
			m_MaAcctObject.EndSelectFilter();
			IDetail iDetail;
			StringBuilder sbKeyListSQL = new StringBuilder();
			IEnumerator keysEnum = mapAbEntry.Keys.GetEnumerator();
			if (keysEnum.MoveNext())
			{
				bool bFirstKey = true;
				do
				{
					if (bFirstKey)
						bFirstKey = false;
					else
						sbKeyListSQL.Append(Enums.g_sPUNCTUATION_COMMA);
					sbKeyListSQL.Append(Enums.g_sPUNCTUATION_SINGLEQUOTE);
					sbKeyListSQL.Append(keysEnum.Current.ToString());
					sbKeyListSQL.Append(Enums.g_sPUNCTUATION_SINGLEQUOTE);
				} while (keysEnum.MoveNext());
			}
			m_MaAcctObject.BeginSelectFilter(false);
			m_MaAcctObject.SetDetailIn(58850, 3, sbKeyListSQL.ToString(), false);
			m_MaAcctObject.SetDetailIn(58852, 3, sbKeyListSQL.ToString(), false);
			m_MaAcctObject.SetDetailIn(58853, 3, sbKeyListSQL.ToString(), false);
			m_MaAcctObject.EndSelectFilter();
			m_MaAcctObject.EndSelectFilter();
			m_MaAcctObject.SetSortOrder(AbEntry.m_sFLD_CLIENTID);
			if (m_MaAcctObject.Select(0/*forward*/))
			{
				string sEntryOut;
				// Keys are wrapped in commas and upper-cased so each detail value can be tested as
				// a whole quoted item; matching is case-insensitive.
				string sKeyGuaranteedToExist = Enums.g_sPUNCTUATION_COMMA + sbKeyListSQL.ToString().ToUpper() + Enums.g_sPUNCTUATION_COMMA;
				Hashtable mapKeyToIDetail = new Hashtable();
				// A failure while reading details is swallowed, leaving the map partly filled;
				// records are still walked, and unmatched ones write under the empty-string key.
				try
				{
					iDetail = m_pMaHost.CreateObject(Enums.g_sAccServerDetail, m_sLoginString) as IDetail;
					iDetail.Clear();
					iDetail.SubFilterStart(false, false);
					iDetail.Type_Id = 58850;
					iDetail.Type_Id = 58852;
					iDetail.Type_Id = 58853;
					iDetail.SubFilterEnd();
					iDetail.SetSortOrder(AbEntry.m_sFLD_ALPHANUMERICCOL);
					iDetail.SetSortOrder(AbEntry.m_sFLD_DETAIL_CLIENTID);
					iDetail.SetSortOrder(AbEntry.m_sFLD_CONTACTNUMBER);
					if (iDetail.SelectWithAccountCondition(m_MaAcctObject))
					{
						string up;
						do 
						{
							up = Enums.g_sEMAIL_MATCH_PREFIX + iDetail.AlphaNumericCol.ToString().ToUpper() + Enums.g_sEMAIL_MATCH_SUFFIX;
							// The slash-joined client id and contact number is the lookup key
							// shared with the record loop below.
							sEntryOut = iDetail.Client_Id + Enums.g_sPUNCTUATION_SLASH + Convert.ToString(iDetail.Contact_Number); // primary key for hashtable : client id + '/' + contact number
							// Only the first detail found for a client id and contact number pair
							// is kept, so a record with several matching detail types maps to one
							// value.
							if (sKeyGuaranteedToExist.IndexOf(up, 0) >= 0 && !mapKeyToIDetail.ContainsKey(sEntryOut)) 
							{
								mapKeyToIDetail.Add(sEntryOut, iDetail.AlphaNumericCol.ToString());
							}
						} while (iDetail.GetNext());
						iDetail.EndSelect();
					}
					iDetail.Clear();
					MxAccess.ReleaseComObject(iDetail);
				}
				catch(Exception) 
				{
				}
				// Each record is looked up by the same client id and contact number key; a record
				// with no matching detail writes to the empty-string key.
				do
				{
					// A failure on one record is swallowed so the remaining records are still
					// processed.
					try
					{
						sEntryOut = "";
						string sWhere = m_MaAcctObject.Client_Id + Enums.g_sPUNCTUATION_SLASH + Convert.ToString(m_MaAcctObject.Contact_Number);
						if (mapKeyToIDetail.ContainsKey(sWhere))
							sEntryOut = FindMatchingKey(mapAbEntry, mapKeyToIDetail[sWhere].ToString());
						string sName = m_MaAcctObject.Name;
						// For record types other than the contact type, a non-empty first name is
						// appended after a comma and space.
						if (m_MaAcctObject.Record_Type.CompareTo(Enums.g_sRECORDTYPE_CONTACT) != 0  && m_MaAcctObject.First_Name.Length > 0)
							sName += Enums.g_sPUNCTUATION_COMMA_SPACE + m_MaAcctObject.First_Name;

						// first one wins
						if (mapAbEntry[sEntryOut]==null || mapAbEntry[sEntryOut].ToString().CompareTo("") == 0) // 0 = they are equal
							mapAbEntry[sEntryOut] = sName;
					}
					catch(Exception) 
					{
					}
				} while (m_MaAcctObject.GetNext());
				m_MaAcctObject.EndSelect();
			}
			m_MaAcctObject.Clear();
		}

		/// <summary>Add an AbEntry - being Company, Contact or Journal - completely while associating records by key and foreign keys</summary>
		/// <param name="pAbEntry">An AbEntry (Company, Contact or Journal) Valraria database record</param>
		/// <param name="sNewSelectedAddressKey">When the associated AbEntry address is new to the database, this is the key for the new Address that will 
		/// set to replace the AbEntry's CurrentAddress.  Set to "" to not create a new Address record, or to "Overwrite" to overwrite the current address 
		/// in place.</param>
		/// <param name="entityRights">The rights of the entity being inserted.</param>
		public void Insert(AbEntry pAbEntry, string sNewSelectedAddressKey, EntityRights entityRights)
		{
			int iCurrentAddressContactNumber = -1;
			try
			{
				string sClientId = pAbEntry.ClientId.m_sValue;

				// The Company and Individual entities use the Client_Id as a unique primary key
				if (sClientId.Length > 0)
				{
					// Only Company and Individual are checked for an existing record with the same
					// Client_Id and contact number 0; other types are inserted without this check.
					if (pAbEntry.GetType().Equals(typeof(Company)) || pAbEntry.GetType().Equals(typeof(Individual)))
					{
						m_MaAcctObject.Clear();
						m_MaAcctObject.Client_Id = pAbEntry.ClientId.m_sValue;
						m_MaAcctObject.Contact_Number = 0;
						if (m_MaAcctObject.Select(0/*forward*/))
						{
							m_MaAcctObject.EndSelect();
							throw new MxDupKeyInsertException(pAbEntry.ClientId.Value);
						}
					}
				}

				// The overwrite choice is compared upper-cased and bypasses address key parsing,
				// leaving iCurrentAddressContactNumber at -1.
				if (0 < sNewSelectedAddressKey.Length && sNewSelectedAddressKey.ToUpper() != Enums.g_sENTRY_CHOICE_NEW_ADDRESS_OVERWRITE) // overwrite ignores address_id
				{
					MxKey pKeySelectedAddress = new MxKey(sNewSelectedAddressKey);
					if (pKeySelectedAddress.IsForObject(Enums.g_sEnumerator_Address))
						iCurrentAddressContactNumber = int.Parse(pKeySelectedAddress.Value2);
					else
						throw new MxKeyTypeException(sNewSelectedAddressKey);
				}

				// begin account manager table inserts:
				m_MaAcctObject.Clear();

				bool bIgnoreAddressInformation = false;
				int iObjectAddressContactNumber = 0;
				// The address fields are copied before UpdateUserSym and InsertObjectProps, which
				// may change CurrentAddress, and are written back before the address is saved.
				Address addrTemp = pAbEntry.CurrentAddress;
				string sAddressLine1 = addrTemp.AddressLine1.m_sValue;
				string sAddressLine2 = addrTemp.AddressLine2.m_sValue;
				string sCity = addrTemp.City.m_sValue;
				string sState = addrTemp.StateProvince.m_sValue;
				string sZip = addrTemp.ZipCode.m_sValue;
				string sCountry = addrTemp.Country.m_sValue;
				double dLat = addrTemp.Latitude.m_dValue;
				double dLon = addrTemp.Longitude.m_dValue;
				
				if (pAbEntry.WriteToAccount(m_MaAcctObject, true/*new*/, ref bIgnoreAddressInformation, ref iObjectAddressContactNumber))
				{
					// BEGIN defaults handling
					if (iCurrentAddressContactNumber > -1
						&& m_MaAcctObject.Address_Id != iCurrentAddressContactNumber)
					{
						m_MaAcctObject.Address_Id = iCurrentAddressContactNumber;
					}
					if (!m_MaAcctObject.Insert())
						throw new MxMaAccessInsertException(m_MaAcctObject.GetLastEventDesc());
					// Rights are stored against the new row's machine id and sequence number, so
					// this must follow a successful Insert.
					if (entityRights != null)
					{
						IRowLevelRights rlr = (IRowLevelRights)m_pMaHost.CreateObject(Enums.g_sAccServerRLS, m_sLoginString);
						StringCollection arReadAccess = entityRights.m_ReadAccessList;
						StringCollection arFullAccess = entityRights.m_FullAccessList;
						EntityRightsAccess.StoreFullaReadLevelSecurityForTaskRecord(rlr, EntityRightsDataType.AbEntry, m_MaAcctObject.Data_Machine_Id, m_MaAcctObject.Sequence_Number, arFullAccess, arReadAccess);
						MxAccess.ReleaseComObject(rlr);
					}
					// Address Dtls mgmt
					AddressAccess dtlsAAcc = new AddressAccess(m_pMaHost, m_sLoginString);

					pAbEntry.ReadFromAccount(m_MaAcctObject, false);
					SetLocalDatasetDuplicationState(iObjectAddressContactNumber, true/*inserting, not overwriting any existing Address Dtls record*/, pAbEntry);

					string sNewDtlsClientId = pAbEntry.CurrentAddress.ClientId.m_sValue;
					// An address with no client id is bound to the new record's Client_Id: the
					// selected contact number when one was given, otherwise 0.
					if (0 == sNewDtlsClientId.Length)
					{
						if (iCurrentAddressContactNumber > -1)
						{
							string sNewLDCKey = m_MaAcctObject.Client_Id;
							pAbEntry.CurrentAddress.ClientId.m_sValue = sNewLDCKey;
							pAbEntry.CurrentAddress.ContactNumber.m_iValue = iCurrentAddressContactNumber;
							pAbEntry.CurrentAddress.BuildKey();
							// Contact number 0 is the default address, so its description is not
							// looked up.
							if (iCurrentAddressContactNumber > 0) 
							{
								IEnumerator addrsEnum = dtlsAAcc.ReadList(MxSearchString.MakeKEY(pAbEntry.Key)).GetEnumerator();
								while (addrsEnum.MoveNext())
								{
									Address addrDesiredContactDescription = (Address)addrsEnum.Current;
									if (addrDesiredContactDescription.ContactNumber.m_iValue == iCurrentAddressContactNumber)
									{
										string sDesiredContactDescription = addrDesiredContactDescription.Description.m_sValue; 
										pAbEntry.CurrentAddress.Description.m_sValue = sDesiredContactDescription;
										break; // done
									}
								}
							}
						}
						else // default case
						{
							string sNewLDCKey = m_MaAcctObject.Client_Id;
							// default contact number
							pAbEntry.CurrentAddress.ClientId.m_sValue = sNewLDCKey;
							pAbEntry.CurrentAddress.ContactNumber.m_iValue = 0;
							pAbEntry.CurrentAddress.BuildKey();
						}
					}
					// reset address info
					pAbEntry.CurrentAddress.AddressLine1.m_sValue = sAddressLine1;
					pAbEntry.CurrentAddress.AddressLine2.m_sValue = sAddressLine2;
					pAbEntry.CurrentAddress.City.m_sValue = sCity;
					pAbEntry.CurrentAddress.StateProvince.m_sValue = sState;
					pAbEntry.CurrentAddress.ZipCode.m_sValue = sZip;
					pAbEntry.CurrentAddress.Country.m_sValue = sCountry;
					pAbEntry.CurrentAddress.Latitude.m_dValue = dLat; 
					pAbEntry.CurrentAddress.Longitude.m_dValue = dLon;
					// With the overwrite choice the address is not saved here.
					if (sNewSelectedAddressKey.ToUpper() != Enums.g_sENTRY_CHOICE_NEW_ADDRESS_OVERWRITE)
						dtlsAAcc.Update(pAbEntry.CurrentAddress);
					((IDisposable)dtlsAAcc).Dispose();
					// END defaults handling
				}
				else
					throw new MxSaveObjectPropsException(); // API code error    

				int iNewSelectedAddressContactNumber = pAbEntry.ContactNumber.m_iValue;
				string sNewSelectedAddressClientId = pAbEntry.ClientId.m_sValue;
				AddLDCKeyToRecentEntryList(sNewSelectedAddressClientId, iNewSelectedAddressContactNumber);

				// A contact with a client id is linked to its company as contact number 0.
				if (pAbEntry.GetType().Equals(typeof(Contact)))
				{
					string sCompanyClientKey = pAbEntry.ClientId.m_sValue;
					if (sCompanyClientKey.Length > 0)
						LinkContactToCompany(pAbEntry.ClientId.m_sValue, 0);
				}
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}

			// Formula fields run after the try block, so they are skipped when any insert step
			// throws.
			string sRecordKey = pAbEntry.m_key.ToString();
			UdfAccess FormulaAccess = new UdfAccess(m_pMaHost, m_sLoginString);
			FormulaAccess.CalculateAffectedFormulaUDFs(sRecordKey, new ArrayList() /*no udfs*/);
		}

		/// <summary>Add an AbEntry - being Company, Contact or Journal - completely while associating records by key and foreign keys</summary>
		/// <param name="pAbEntry">An AbEntry (Company, Contact or Journal) Valraria database record</param>
		/// <param name="entityRights">The rights of the entity being inserted.</param>
		public void Insert(AbEntry pAbEntry, EntityRights entityRights)
		{
			Insert(pAbEntry, "", entityRights);
		}

		/// <summary>Add an AbEntry - being Company, Contact or Journal - completely while associating records by key and foreign keys</summary>
		/// <param name="pAbEntry">An AbEntry (Company, Contact or Journal) Valraria database record</param>
		/// <param name="sNewSelectedAddressKey">When the associated AbEntry address is new to the database, this is the key for the new Address that will 
		/// set to replace the AbEntry's CurrentAddress.  Set to "" to not create a new Address record, or to "Overwrite" to overwrite the current address 
		/// in place.</param>
		public void Insert(AbEntry pAbEntry, string sNewSelectedAddressKey)
		{
			Insert(pAbEntry, sNewSelectedAddressKey, null);
		}

		/// <summary>Add an AbEntry - being Company, Contact or Journal - completely while associating records by key and foreign keys</summary>
		/// <param name="pAbEntry">An AbEntry (Company, Contact or Journal) Valraria database record</param>
		public void Insert(AbEntry pAbEntry)
		{
			Insert(pAbEntry, "", null);
		}

		/// <summary>Updates the record, including UDFs and calls to InsertObjectProps and AddressAccess</summary>
		/// <param name="pAbEntry">The record to update.</param>
		/// <param name="sNewSelectedAddressKey">The address key for the address being updated.</param>
		/// <param name="entityRights">The rights for this entity.</param>
		public void Update(AbEntry pAbEntry, string sNewSelectedAddressKey, EntityRights entityRights)
		{
			int iCurrentAddressContactNumber = -1;
			bool bDatasetModified = false;
			bool bAddressSaved = false;
			try
			{
				string sLoginId = GetLoggedInUserId();
				AddressAccess dtlsAAcc = new AddressAccess(m_pMaHost, m_sLoginString);
				// Unlike Insert, there is no overwrite choice here; any non-empty key must be an
				// address key or MxKeyTypeException is thrown.
				if (0 < sNewSelectedAddressKey.Length)
				{
					MxKey pKeySelectedAddress = new MxKey(sNewSelectedAddressKey);
					if (pKeySelectedAddress.IsForObject(Enums.g_sEnumerator_Address))
						iCurrentAddressContactNumber = int.Parse(pKeySelectedAddress.Value2);
					else
						throw new MxKeyTypeException(sNewSelectedAddressKey);
				}
				m_MaAcctObject.Clear();

				pAbEntry.SeekAccount(ref m_MaAcctObject);
				// The first select only switches Address_Id; the record is cleared and selected
				// again so UpdateUserSym compares against the saved row.
				if (m_MaAcctObject.Select(1/*current*/))
				{
					// change the current address to the desired one
					if (iCurrentAddressContactNumber > -1 && m_MaAcctObject.Address_Id != iCurrentAddressContactNumber)
					{
						m_MaAcctObject.Address_Id = iCurrentAddressContactNumber; 
						m_MaAcctObject.Updated_By_Id = sLoginId;
						if (!m_MaAcctObject.Update())
							throw new MxMaAccessUpdateException(m_MaAcctObject.GetLastEventDesc());
						// bDatasetModified records that the row was already written, so the
						// separate last-modify update below is not also needed.
						bDatasetModified = true;
						if (0 < iCurrentAddressContactNumber)
						{
							IEnumerator addrsEnum = dtlsAAcc.ReadList(MxSearchString.MakeKEY(pAbEntry.Key)).GetEnumerator();
							while (addrsEnum.MoveNext())
							{
								Address addrDesiredContactDescription = (Address)addrsEnum.Current;
								if (addrDesiredContactDescription.ContactNumber.m_iValue == iCurrentAddressContactNumber)
								{
									string sDesiredContactDescription = addrDesiredContactDescription.Description.m_sValue; 
									pAbEntry.CurrentAddress.Description.m_sValue = sDesiredContactDescription;
									break; // found it
								}
							}
						}
					    string sNewLDCKey = m_MaAcctObject.Client_Id;
						pAbEntry.CurrentAddress.ClientId.m_sValue = sNewLDCKey;
						pAbEntry.CurrentAddress.ContactNumber.m_iValue = iCurrentAddressContactNumber;
						pAbEntry.CurrentAddress.BuildKey();
					}
					m_MaAcctObject.EndSelect();

					int iObjectCurrentAddressContactNumber = 0;
					m_MaAcctObject.Clear();
					pAbEntry.SeekAccount(ref m_MaAcctObject);
					if (m_MaAcctObject.Select(1/*current*/))
					{
						bool bModifiedProp = false;
						if (pAbEntry.WriteToAccount(m_MaAcctObject, false/* new*/, ref bModifiedProp, ref iObjectCurrentAddressContactNumber))
						{
							if (bModifiedProp)
							{
								m_MaAcctObject.Updated_By_Id = sLoginId;
								if (!m_MaAcctObject.Update())
									throw new MxMaAccessUpdateException(m_MaAcctObject.GetLastEventDesc());
								bDatasetModified = true;
							}

							SetLocalDatasetDuplicationState(iObjectCurrentAddressContactNumber, false/*existing address*/, pAbEntry);

							string sNewDtlsClientId = pAbEntry.CurrentAddress.ClientId.m_sValue;
							if (0 == sNewDtlsClientId.Length)
							{
								string sNewLDCKey = m_MaAcctObject.Client_Id;
								pAbEntry.CurrentAddress.ClientId.m_sValue = sNewLDCKey;
								pAbEntry.CurrentAddress.ContactNumber.m_iValue = 0;
								pAbEntry.CurrentAddress.BuildKey();
							}

							m_MaAcctObject.Updated_By_Id = sLoginId;

							if (iCurrentAddressContactNumber > -1)
							{
								// Saving the default address, contact number 0, ignores
								// MxFindObjectException and leaves bAddressSaved false.
								if (0 == iCurrentAddressContactNumber)
								{
									try
									{
										bAddressSaved = dtlsAAcc.UpdateAddress(pAbEntry.CurrentAddress, 0);
									}
									catch (MxFindObjectException)
									{
									}
								}
								else
									bAddressSaved = dtlsAAcc.UpdateAddress(pAbEntry.CurrentAddress, iCurrentAddressContactNumber);
							}
							else
							{
								Address addrCurrent = pAbEntry.CurrentAddress;
								if (0 == addrCurrent.ContactNumber.m_iValue)
								{
									try
									{
										bAddressSaved = dtlsAAcc.UpdateAddress(pAbEntry.CurrentAddress, -1);
									}
									catch (MxFindObjectException)
									{
									}
								}
								else
									bAddressSaved = dtlsAAcc.UpdateAddress(addrCurrent, -1);
							}

							// The last modify date is only touched when nothing on the row was
							// written, and either a different address was saved or the entry asks
							// for it.
							bool bAddressDifferent = bAddressSaved && pAbEntry.CurrentAddress.ContactNumber.m_iValue != pAbEntry.ContactNumber.m_iValue;
							if (!bDatasetModified && (bAddressDifferent || pAbEntry.LastModifyDateUpdated))
								UpdateParentModifyDate(pAbEntry.Key);

							pAbEntry.ReadFromAccount(m_MaAcctObject, false);
							((IDisposable)dtlsAAcc).Dispose();

							if (entityRights != null)
							{
								IRowLevelRights rlr = (IRowLevelRights)m_pMaHost.CreateObject(Enums.g_sAccServerRLS, m_sLoginString);
								StringCollection arReadAccess = entityRights.m_ReadAccessList;
								StringCollection arFullAccess = entityRights.m_FullAccessList;
								EntityRightsAccess.StoreFullaReadLevelSecurityForTaskRecord(rlr, EntityRightsDataType.AbEntry, m_MaAcctObject.Data_Machine_Id, m_MaAcctObject.Sequence_Number, arFullAccess, arReadAccess);
								MxAccess.ReleaseComObject(rlr);
							}
							// Rights use m_MaAcctObject's machine id and sequence number, so they are stored
							// before EndSelect.
							m_MaAcctObject.EndSelect();

							string sRecordKey = pAbEntry.Key;
							UdfAccess FormulaAccess = new UdfAccess(m_pMaHost, m_sLoginString);
							FormulaAccess.CalculateAffectedFormulaUDFs(sRecordKey, new ArrayList() /*no udfs*/);
						}
						else
							throw new MxSaveObjectPropsException(); // API code error    
					}
					else
						throw new MxFindObjectException(); // API code error    
				}
				else
					throw new MxFindObjectException(); // API code error    
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		/// <summary>Updates the record, including UDFs and calls to InsertObjectProps and AddressAccess</summary>
		/// <param name="pAbEntry">The record to update.</param>
		/// <param name="entityRights">The rights for this entity.</param>
		public void Update(AbEntry pAbEntry, EntityRights entityRights)
		{
			Update(pAbEntry, "", entityRights);
		}

		/// <summary>Update account with a new selected address</summary>
		/// <param name="pAbEntry">The AbEntry object.</param>
		/// <param name="sNewAddressKey">The address key for the address being updated.</param>
		public void Update(AbEntry pAbEntry, string sNewAddressKey)
		{
			Update(pAbEntry, sNewAddressKey, null);
		}

		/// <summary>Update account</summary>
		/// <param name="pAbEntry">The AbEntry object.</param>
		public void Update(AbEntry pAbEntry)
		{
			Update(pAbEntry, "", null);
		}

		/// <summary>Saves the default entry of the given user, inserting it when it does not exist yet</summary>
		/// <param name="pDefaultEntry">The default entry to save.</param>
		/// <param name="fullReadRights">The default rights settings.</param>
		/// <param name="sUserKey">The user's key.</param>
		public void SetDefaultEntry(DefaultEntry pDefaultEntry, EntityRights fullReadRights, string sUserKey)
		{
			try 
			{
				Address addr;
				AddressAccess dtlsAAcc = new AddressAccess(m_pMaHost, m_sLoginString);
				string sOwnerUserKey="";
				// An empty user key, a non-individual key or an empty key value each throws
				// MxKeyTypeException before any write.
				if (0 < sUserKey.Length)
				{
					MxKey pKey = new MxKey(sUserKey);
					if (pKey.IsForObject(Enums.g_sEnumerator_Individual))
					{
						if (0 < pKey.Value.Length)
						{
							sOwnerUserKey = pKey.Value;
							m_MaAcctObject.Clear();
							// The individual's record id is the prefix plus the user key value, at
							// contact number 0; the same id is set again after UpdateUserSym on
							// insert, since that call may overwrite it.
							m_MaAcctObject.Client_Id = Enums.g_sLDC_INVIDUALS_RECORD_PREFIX + sOwnerUserKey;
							m_MaAcctObject.Contact_Number = 0;
							m_MaAcctObject.Record_Type = Enums.g_sRECORDTYPE_INDIVIDUAL;
							int iObjectCurrentAddressContactNumber = 0;
							if (m_MaAcctObject.Select(1/*current*/))
							{
								bool bModifiedProp = false;
								if (((Individual)pDefaultEntry).WriteToAccount(m_MaAcctObject, false/* new*/, ref bModifiedProp, ref iObjectCurrentAddressContactNumber))
								{
									if (bModifiedProp)
									{
										if (!m_MaAcctObject.Update())
											throw new MxMaAccessUpdateException(m_MaAcctObject.GetLastEventDesc());
									}

									SetLocalDatasetDuplicationState(iObjectCurrentAddressContactNumber, false/*existing address*/, pDefaultEntry);

									string sNewDtlsClientId = pDefaultEntry.CurrentAddress.ClientId.m_sValue;
									if (0 == sNewDtlsClientId.Length)
									{
										string sNewLDCKey = m_MaAcctObject.Client_Id;
										pDefaultEntry.CurrentAddress.ClientId.m_sValue = sNewLDCKey;
										pDefaultEntry.CurrentAddress.ContactNumber.m_iValue = 0;
										pDefaultEntry.CurrentAddress.BuildKey();
									}
									// END defaults handling
									dtlsAAcc.Update(pDefaultEntry.CurrentAddress);
									((Individual)pDefaultEntry).ReadFromAccount(m_MaAcctObject, false/*insert*/);
									m_MaAcctObject.EndSelect();
								}
								else
									throw new MxSaveObjectPropsException(); // API code error    
							}
							else
							{
								m_MaAcctObject.Clear();
								bool bIgnoreAddressInformation = false;
								int iCurrentAddressContactNumber = 0;
								addr = pDefaultEntry.CurrentAddress;
								string sAddressLine1 = addr.AddressLine1.m_sValue;
								string sAddressLine2 = addr.AddressLine2.m_sValue;
								string sCity = addr.City.m_sValue;
								string sState = addr.StateProvince.m_sValue;
								string sZip = addr.ZipCode.m_sValue;
								string sCountry = addr.Country.m_sValue;
								if (((Individual)pDefaultEntry).WriteToAccount(m_MaAcctObject, true/*new*/, ref bIgnoreAddressInformation, ref iCurrentAddressContactNumber))
								{
									m_MaAcctObject.Client_Id = Enums.g_sLDC_INVIDUALS_RECORD_PREFIX + sOwnerUserKey;
									m_MaAcctObject.Contact_Number = 0;
									m_MaAcctObject.Record_Type = Enums.g_sRECORDTYPE_INDIVIDUAL;
									if (!m_MaAcctObject.Insert())
										throw new MxMaAccessInsertException(m_MaAcctObject.GetLastEventDesc());
									((Individual)pDefaultEntry).ReadFromAccount(m_MaAcctObject, false/*insert*/);
									SetLocalDatasetDuplicationState(iCurrentAddressContactNumber, true/*inserting, not overwriting any existing Address Dtls record*/, pDefaultEntry);
									string sNewDtlsClientId = pDefaultEntry.CurrentAddress.ClientId.m_sValue;
									if (0 == sNewDtlsClientId.Length)
									{
										string sNewLDCKey = m_MaAcctObject.Client_Id;
										pDefaultEntry.CurrentAddress.ClientId.m_sValue = sNewLDCKey;
										pDefaultEntry.CurrentAddress.ContactNumber.m_iValue = 0;
										pDefaultEntry.CurrentAddress.BuildKey();
									}
									// reset address info
									pDefaultEntry.CurrentAddress.AddressLine1.m_sValue = sAddressLine1;
									pDefaultEntry.CurrentAddress.AddressLine2.m_sValue = sAddressLine2;
									pDefaultEntry.CurrentAddress.City.m_sValue = sCity;
									pDefaultEntry.CurrentAddress.StateProvince.m_sValue = sState;
									pDefaultEntry.CurrentAddress.ZipCode.m_sValue = sZip;
									pDefaultEntry.CurrentAddress.Country.m_sValue = sCountry;
									dtlsAAcc.Update(pDefaultEntry.CurrentAddress);
								}
								else
									throw new MxSaveObjectPropsException(); // API code error    
							}
						}
						else
							throw new MxKeyTypeException(sUserKey);
					}
					else
						throw new MxKeyTypeException(sUserKey);
				}
				else
					throw new MxKeyTypeException(sUserKey);
				// Rights use whichever row m_MaAcctObject last selected or inserted; with null rights the COM
				// object is still created and released.
				IRowLevelRights rlr = (IRowLevelRights)m_pMaHost.CreateObject(Enums.g_sAccServerRLS, m_sLoginString);
				if (fullReadRights != null)
				{
					StringCollection arReadAccess = fullReadRights.m_ReadAccessList;
					StringCollection arFullAccess = fullReadRights.m_FullAccessList;
					EntityRightsAccess.StoreFullaReadLevelSecurityForTaskRecord(rlr, EntityRightsDataType.AbEntry, m_MaAcctObject.Data_Machine_Id, m_MaAcctObject.Sequence_Number, arFullAccess, arReadAccess);
				}
				MxAccess.ReleaseComObject(rlr);
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		/// <summary>
		/// The stored recent entries of the logged-in user, newest first: one "LAST_USED_ENTRY_LIST"
		/// setting (see ConfigSettingAccess.SaveRecentEntryList). At most iSelectSize entries are
		/// returned; iSelectSize is lowered to the number returned when fewer are stored.
		/// </summary>
		private string[] ReadRecentEntryList(ref int iSelectSize)
		{
			if (m_cfgSettingAccess == null)
				m_cfgSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			string sSearch = MxSearchString.MakeAND(MxSearchString.MakeEQ(ConfigSetting.KEY_CODE, "LAST_USED_ENTRY_LIST"),
								   MxSearchString.MakeEQ(ConfigSetting.TASK_CODE, GetLoggedInUserId()));
			ArrayList entries = new ArrayList();
			foreach (ConfigSetting oSetting in m_cfgSettingAccess.ReadList(sSearch, 0))
			{
				foreach (string sEntry in oSetting.StringValue.ToString().Split(FavoriteList.LIST_ID_SEPARATOR.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
				{
					if (entries.Count < iSelectSize)
						entries.Add(sEntry.Trim());
				}
			}
			if (entries.Count < iSelectSize)
				iSelectSize = entries.Count;
			return (string[])entries.ToArray(typeof(string));
		}

		/// <summary>
		/// Binds the entry's current address to the address row the account write reported
		/// (iAddressContactNumber; 0 or less keeps the entry's own number). A new address loses
		/// its client id, so the caller binds it to the written account row.
		/// </summary>
		private void SetLocalDatasetDuplicationState(int iAddressContactNumber, bool bNewAddress, AbEntry pAbEntry)
		{
			Address addr = pAbEntry.CurrentAddress;
			if (bNewAddress)
				addr.ClientId.m_sValue = "";
			if (0 < iAddressContactNumber)
				addr.ContactNumber.m_iValue = iAddressContactNumber;
			addr.BuildKey();
		}

		/// <summary>Adds the entry of a client id and contact number to the recent entry list.</summary>
		private void AddLDCKeyToRecentEntryList(string sClientId, int iContactNumber)
		{
			MxKey key = new MxKey();
			key.ObjectName = Enums.g_sEnumerator_AbEntry;
			key.Value = sClientId + MxKey.SEPARATOR_KEY + Convert.ToString(iContactNumber);
			AddToRecentEntryList(key.ToString());
		}

		/// <summary>
		/// A contact belongs to the company that shares its client id; linking it touches that
		/// company's record (contact number iCompanyContactNumber) so its modify date shows the change.
		/// </summary>
		private void LinkContactToCompany(string sClientId, int iCompanyContactNumber)
		{
			UpdateOppParentModifyDate(sClientId, iCompanyContactNumber);
		}
	}
}
