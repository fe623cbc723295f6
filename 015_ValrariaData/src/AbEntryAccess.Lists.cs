/*
 * Reads and updates the lists hung off an address-book entry: partner and contact lists, parent
 * and contact keys, contact counts, campaigns, account managers, a user's default entry and
 * key-field settings. Incoming key strings are parsed into MxKey objects and their object type is
 * checked before any query is built; a key of the wrong type raises MxKeyTypeException. Queries go
 * out either as search strings passed to ReadList, or as filters set on the shared m_MaAcctObject
 * and m_MaRowLevelRightsObject, or on COM objects created through m_pMaHost for one call. Each
 * method that opens a selection on a shared object clears it first and walks rows with Select,
 * GetNext and EndSelect, so one selection must end before another method starts on that object.
 * COMExceptions are rethrown as MxMaAccessComException carrying the original exception's text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using BridaTix;
using Valraria.Utilities;
namespace Valraria.Data
{
	public partial class AbEntryAccess : MxAbAccess
	{
		/// <summary>
		/// Two steps: one OR filter over all parent keys on a link object finds the links, and the
		/// contact side of each link becomes a contact key. Those keys are then read as entries
		/// through ReadList. If no link matches, an empty list is returned and ReadList is not
		/// called.
		/// </summary>
		public AbEntryList ReadPartnerLists(List<string> parentKeys)
		{
			string queryString = "";
			ArrayList patentKeys = new ArrayList();

			// The link object is created for this call alone and released before returning or
			// before throwing for a bad key.
			IOppLink oppLink = m_pMaHost.CreateObject("Valraria.Oppcust", m_sLoginString) as IOppLink;
			oppLink.Clear();
			// The outer subfilter groups the alternatives; each valid parent adds one inner
			// subfilter matching Opp_Id to the key's Value1, Opp_Number to its Value2, Type 23 and
			// Step_Id 0.
			oppLink.SubFilterStart(false, false);
			foreach (var sParentKey in parentKeys)
			{
				MxKey mxKey = new MxKey(sParentKey);
				if (mxKey.IsForObject(MxKey.CON_KEY) ||
					mxKey.IsForObject(MxKey.ACC_KEY) ||
					mxKey.IsForObject(MxKey.COM_KEY) ||
					mxKey.IsForObject(MxKey.IND_KEY))
				{
					oppLink.SubFilterStart(true, false);
					oppLink.Opp_Id = mxKey.Value1;
					// A Value2 that is not a whole number makes Convert.ToInt32 throw
					// FormatException here.
					oppLink.Opp_Number = System.Convert.ToInt32(mxKey.Value2);
					oppLink.Type = 23;
					oppLink.Step_Id = 0;
					oppLink.SubFilterEnd();
				}
				else
				{
					// On a key of another type the selection is ended and the COM object released,
					// so it is not left holding a selection when the exception propagates.
					oppLink.EndSelect();
					MxAccess.ReleaseComObject(oppLink);
					throw new MxKeyTypeException(sParentKey);
				}
			}
			oppLink.SubFilterEnd();

			if (oppLink.Select(0))
			{
				do
				{
					MxKey key = new MxKey();
					// Each row gives a CON_KEY whose value is Client_Id, DELIM and Contact_Number;
					// a row with client "K7" and number 3 yields "K7", DELIM, "3".
					key.Value = oppLink.Client_Id + MxKey.DELIM + System.Convert.ToString(oppLink.Contact_Number);
					key.ObjectName = MxKey.CON_KEY;
					patentKeys.Add(key.ToString());
				} while (oppLink.GetNext());
				oppLink.EndSelect();
			}
			MxAccess.ReleaseComObject(oppLink);
			queryString.TrimEnd(MxSearchString.ORIT.ToCharArray());
			if (0 == patentKeys.Count)
			{
				return new AbEntryList();
			}
			// MakeLIST is given a plain string array, so the ArrayList entries are copied across
			// in order.
			string[] lists = new string[patentKeys.Count];
			int index = 0;
			for (; index < patentKeys.Count; ++index)
			{
				lists[index] = patentKeys[index].ToString();
			}
			queryString = MxSearchString.MakeLIST(lists);
			return ReadList(queryString, 0);
		}

		/// <summary>
		/// Builds one search string: LP, RECORD_TYPE equal to IND_KEY, ANDT, then one KEYWORDS
		/// equality per parent joined by ORIT, then RP. For two parents with Value1 "A" and "B" it
		/// reads LP, type=IND, ANDT, keywords=A, ORIT, keywords=B, RP.
		/// </summary>
		public AbEntryList ReadContactList(List<string> parentKeys)
		{
			var queryString = new StringBuilder();
			queryString.Append(MxSearchString.LP);
			queryString.Append(MxSearchString.MakeEQ(MxSort.RECORD_TYPE, MxKey.IND_KEY));
			queryString.Append(MxSearchString.ANDT);
			int count = 0;
			foreach (var parent in parentKeys)
			{
				MxKey key = new MxKey(parent);
				if (key.IsForObject(MxKey.ACC_KEY) ||
					key.IsForObject(MxKey.COM_KEY) ||
					key.IsForObject(MxKey.IND_KEY) ||
					key.IsForObject(MxKey.CON_KEY))
				{
					queryString.Append(MxSearchString.MakeEQ(MxSort.KEYWORDS, key.Value1));
					++count;
					// The separator goes after every key except the last; because any invalid key
					// throws, count equals parentKeys.Count exactly at the last key.
					if (count < parentKeys.Count)
						queryString.Append(MxSearchString.ORIT);
				}
				else
				{
					// Not valid key
					throw new MxKeyTypeException(parent);
				}
			}
			queryString.Append(MxSearchString.RP);
			// IgnoreDeletes is cleared before ReadList; the flag is consumed by the base access class.
			IgnoreDeletes = false;
			return ReadList(queryString.ToString(), 0);
		}

		/// <summary>
		/// Single-key form; the search string comes from ComposeSearchStringForContactList, and
		/// IgnoreDeletes is cleared as in the list overload.
		/// </summary>
		public AbEntryList ReadContactList(String sParentKey)
		{
			string queryString = ComposeSearchStringForContactList(sParentKey);
			IgnoreDeletes = false;
			return ReadList(queryString, 0);
		}

		/// <summary>
		/// Uses the entry's own key as the parent key.
		/// </summary>
		public AbEntryList ReadContactList(AbEntry pAbEntry)
		{
			var sParentKey = pAbEntry.m_key.ToString();
			return ReadContactList(sParentKey);
		}

		/// <summary>
		/// Collects the distinct lower-cased Value1 of each parent, packs them into a fixed-width
		/// byte buffer, and runs SelectContactsWithList with that buffer under a record-type
		/// filter. Each matching row is returned as an IND_KEY string built from Client_Id and
		/// Contact_Number.
		/// </summary>
		public ArrayList ReadContactKeyList(List<string> parentKeys)
		{
			HashSet<string> keywords = new HashSet<string>();
			foreach (var parent in parentKeys)
			{
				MxKey key = new MxKey(parent);
				if (key.IsForObject(MxKey.ACC_KEY) ||
					key.IsForObject(MxKey.COM_KEY) ||
					key.IsForObject(MxKey.IND_KEY) ||
					key.IsForObject(MxKey.CON_KEY))
				{
					// Lower-casing with the invariant culture first means "Smith" and "SMITH" from
					// two parents give one keyword.
					if (!keywords.Contains(key.Value1.ToLowerInvariant()))
						keywords.Add(key.Value1.ToLowerInvariant());
				}
				else
				{
					// Not valid key
					throw new MxKeyTypeException(parent);
				}
			}
			// Each keyword takes a 26-byte slot, so three keywords need 78 bytes.
			int nLength = keywords.Count * 26;
			byte[] byteArray = new byte[nLength];
			for (int i = 0; i < nLength; ++i)
			{
				byteArray[i] = 0;
			}
			// counter marks the last byte of the current slot, which starts at counter - 25.
			// Characters are copied from the slot start and the loop stops after index 23, so at
			// most 24 are kept, and the slot's bytes 24 and 25 are zeroed. "smith" in the first
			// slot fills bytes 0 to 4; a 30-character keyword keeps its first 24. The byte cast
			// keeps only the low 8 bits of each character.
			int counter = 25;
			foreach (var keyword in keywords)
			{
				int i = 0;
				for (; i < keyword.Length; ++i)
				{
					byte temp = (byte)keyword[i];
					byteArray[i + counter - 25] = temp;
					if (i >= 23)
						break;
				}
				byteArray[counter - 1] = (byte)0;
				byteArray[counter] = (byte)0;
				counter += 26;
			}
			var contactKeysArray = new ArrayList();
			try
			{
				m_MaAcctObject.Clear();
				// Two RECORD_TYPE filters, for MX_RECTYPE_CON and MX_RECTYPE_IC, are set inside
				// the nested filter, and rows are sorted by KEYWORDS before the list select.
				m_MaAcctObject.BeginSelectFilter(true);
				m_MaAcctObject.BeginSelectFilter(false);
				m_MaAcctObject.SetFilterLike(MxSort.RECORD_TYPE, MxMa.MX_RECTYPE_CON, false, false);
				m_MaAcctObject.SetFilterLike(MxSort.RECORD_TYPE, MxMa.MX_RECTYPE_IC, false, false);
				m_MaAcctObject.EndSelectFilter();
				m_MaAcctObject.SetSortOrder(MxSort.KEYWORDS);
				if (m_MaAcctObject.SelectContactsWithList(byteArray))
				{
					// One MxKey is reused; ObjectName and Value are set again for every row before
					// ToString, so each added string reflects that row only.
					MxKey key = new MxKey();
					do
					{
						key.ObjectName = MxKey.IND_KEY;
						key.Value = m_MaAcctObject.Client_Id + MxKey.DELIM + Convert.ToString(m_MaAcctObject.Contact_Number);
						contactKeysArray.Add(key.ToString());
					} while (m_MaAcctObject.GetNext());
					m_MaAcctObject.EndSelect();
				}
				// COM error 2007 means record set return was empty, so don't throw.
				else if (m_MaAcctObject.GetLastEventCode() != 2007)
				{
					throw new MxMaAccessReadException(m_MaAcctObject.GetLastEventDesc());
				}
			}
			catch (System.Runtime.InteropServices.COMException comex)
			{
				// Only the exception text survives the rewrap.
				var ex = new MxMaAccessComException(comex.ToString());
				throw ex;
			}
			return contactKeysArray;
		}

		/// <summary>
		/// Mirrors ReadContactKeyList on the parent side: same keyword set and 26-byte packing, but
		/// filters on account and company record types and calls SelectParentsWithList. Each row's
		/// Record_Type picks ACC_KEY or COM_KEY; a row of any other type adds nothing.
		/// </summary>
		public ArrayList ReadParentKeyList(List<string> contactKeys)
		{
			// Create a keyword list, that will be passed to the API, which does 
			// the searching.
			HashSet<string> keywords = new HashSet<string>();
			foreach( var contact in contactKeys )
			{
				MxKey key = new MxKey(contact);
				if (key.IsForObject(MxKey.ACC_KEY) ||
					key.IsForObject(MxKey.COM_KEY) ||
					key.IsForObject(MxKey.IND_KEY) ||
					key.IsForObject(MxKey.CON_KEY))
				{
					if (!keywords.Contains(key.Value1.ToLowerInvariant()))
						keywords.Add(key.Value1.ToLowerInvariant());
				}
				else
				{
					// Not valid key
					throw new MxKeyTypeException(contact);
				}
			}

			// Same layout as above: slot n spans bytes 26n to 26n + 25, with at most 24 characters
			// and the last two bytes zero.
			int totalSize = keywords.Count * 26;
			var byteArray = new byte[totalSize];
			for(int i=0; i<totalSize; ++i)
				byteArray[i] = 0;

			int counter = 25;
			foreach( string keyword in keywords )
			{
				for(int i = 0; i < keyword.Length; ++i)
				{
					byte temp = (byte)keyword[i];
					byteArray[i + counter - 25] = temp;
					if(i >= 23) break;
				}
				byteArray[counter - 1] = (byte)0;
				byteArray[counter] = (byte)0;
				counter = counter + 26;
			}
			var parentKeysArray = new ArrayList();
			try
			{
				m_MaAcctObject.Clear();
				m_MaAcctObject.BeginSelectFilter(true);
				m_MaAcctObject.BeginSelectFilter(false);
				m_MaAcctObject.SetFilterLike(MxSort.RECORD_TYPE, MxMa.MX_RECTYPE_ACC, false, false);
				m_MaAcctObject.SetFilterLike(MxSort.RECORD_TYPE, MxMa.MX_RECTYPE_COM, false, false);
				m_MaAcctObject.EndSelectFilter();
				m_MaAcctObject.SetSortOrder(MxSort.KEYWORDS);
				if (m_MaAcctObject.SelectParentsWithList(byteArray))
				{
					MxKey key = new MxKey();
					do
					{
						// CompareTo returns 0 only on an exact, case-sensitive match with the
						// record-type constant.
						if (0 == m_MaAcctObject.Record_Type.CompareTo(MxMa.MX_RECTYPE_ACC))
						{
							key.ObjectName = MxKey.ACC_KEY;
							key.Value = m_MaAcctObject.Client_Id + MxKey.DELIM + System.Convert.ToString(m_MaAcctObject.Contact_Number);
							parentKeysArray.Add(key.ToString());
						}
						else if (0 == m_MaAcctObject.Record_Type.CompareTo(MxMa.MX_RECTYPE_COM))
						{
							key.ObjectName = MxKey.COM_KEY;
							key.Value = m_MaAcctObject.Client_Id + MxKey.DELIM + System.Convert.ToString(m_MaAcctObject.Contact_Number);
							parentKeysArray.Add(key.ToString());
						}
					} while (m_MaAcctObject.GetNext());
					m_MaAcctObject.EndSelect();
				}
				// COM error 2007 means record set return was empty, so don't throw.
				else if (m_MaAcctObject.GetLastEventCode() != 2007)
				{
					throw new MxMaAccessReadException(m_MaAcctObject.GetLastEventDesc());
				}
			}
			catch (System.Runtime.InteropServices.COMException comex)
			{
				var ex = new MxMaAccessComException(comex.ToString());
				throw ex;
			}
			return parentKeysArray;
		}

		/// <summary>
		/// Counts contact rows under one parent. Only CON_KEY, ACC_KEY or COM_KEY keys with a
		/// non-empty client id and a Value2 of 0 are counted; any other key gives 0. Any exception,
		/// including a null parentKey or an int.Parse failure, is caught and 0 is returned.
		/// </summary>
		public int ReadContactCount(string parentKey)
		{
			var count = 0;
			try
			{
				// The body runs at most once, ending at the break after its first pass; an empty
				// parentKey skips it and the count stays 0.
				for (int i = 0, length = parentKey.Length; i < length; i++)
				{
					var key = new MxKey(parentKey);
					if (key.IsForObject(MxKey.CON_KEY) || key.IsForObject(MxKey.ACC_KEY) || key.IsForObject(MxKey.COM_KEY))
					{
						var number = int.Parse(key.Value2);
						var clientId = key.Value1;
						// A key such as client "K7" with number 0 is counted; the same client with
						// number 5 returns 0 without a query.
						if (clientId.Length > 0 && 0 == number)
						{
							m_MaAcctObject.Clear();
							m_MaAcctObject.Client_Id = clientId;
							m_MaAcctObject.BeginSelectFilter(false);
							m_MaAcctObject.Record_Type = MxMa.MX_RECTYPE_CON;
							m_MaAcctObject.Record_Type = MxMa.MX_RECTYPE_IC;
							m_MaAcctObject.EndSelectFilter();
							if (m_MaAcctObject.Select(0))
							{
								do
								{
									++count;
								} while (m_MaAcctObject.GetNext());
								m_MaAcctObject.EndSelect();
							}
						}
					}
					break;
				}
			}
			catch(Exception)
			{
				// Whatever rows were counted before the exception are discarded.
				count = 0;
			}

			// m_MaAcctObject is shared by every method in this class, so its filter state is reset before
			// returning.
			m_MaAcctObject.Clear();
			return count;
		}

        /// <summary>
        /// Single-key counterpart of the list search: KEYWORDS equal to the key's Value1 ANDed with
        /// RECORD_TYPE equal to IND_KEY, after the same key-type check.
        /// </summary>
        public string ComposeSearchStringForContactList(string parentKey)
		{
			var key = new MxKey(parentKey);
			if (!(key.IsForObject(MxKey.ACC_KEY) || key.IsForObject(MxKey.COM_KEY) || key.IsForObject(MxKey.IND_KEY) || key.IsForObject(MxKey.CON_KEY)))
			{
				throw new MxKeyTypeException(parentKey);
			}
			return MxSearchString.MakeAND(MxSearchString.MakeEQ(MxSort.KEYWORDS, key.Value1), MxSearchString.MakeEQ(MxSort.RECORD_TYPE, MxKey.IND_KEY));
		}

		/// <summary>
		/// Two-step lookup: a link object gives the campaign ids tied to the key's client id and
		/// contact number, and a data object then reads those campaigns. iMaxRecords is passed to
		/// both selects. A campaign joins the list only when ReadViaCommand returns true.
		/// </summary>
		public CampaignList ReadCampaignList(String sParentKey, int iMaxRecords)
		{
			MxKey key = new MxKey(sParentKey);
			if (!(key.IsForObject(MxKey.ACC_KEY) || key.IsForObject(MxKey.COM_KEY) || key.IsForObject(MxKey.IND_KEY) || key.IsForObject(MxKey.CON_KEY)))
			{
				throw new MxKeyTypeException(sParentKey);
			}
			var list = new CampaignList();
			try
			{
				ICampaignAccounts accounts = m_pMaHost.CreateObject("Valraria.CampLinks", m_sLoginString) as ICampaignAccounts;
				ICampaignData data = m_pMaHost.CreateObject("Valraria.CampData", m_sLoginString) as ICampaignData;
				accounts.Clear();
				accounts.ClientID = key.Value1;
				accounts.ContactNo = System.Convert.ToInt32(key.Value2);
				var campaignIds = new System.Text.StringBuilder();
				// isFirst puts ORIT between ids but not before the first; ids 7 and 9 give '7'
				// ORIT '9'.
				bool isFirst = true;
                if (accounts.Select(iMaxRecords))
                {
                    do
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                        }
                        else
                        {
                            campaignIds.Append(MxSearchString.ORIT);
                        }
                        campaignIds.Append("'");
                        campaignIds.Append(accounts.CampID);
                        campaignIds.Append("'");
                    }
                    while (accounts.GetNext());
                    accounts.EndSelect();

                    // Given a set of campaign ids, get the info and add it to the list.
                    data.Clear();
                    // This runs only when the link select found rows, so the id string passed here
                    // is never empty.
                    data.SetEnumValue(MxSort.CAMPAIGN_ID, campaignIds.ToString());
                    if (data.Select(iMaxRecords))
                    {
                        do
                        {
                            Campaign campaign = new AutomatedCampaign();
                            campaign.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
                            if (campaign.ReadViaCommand(data))
                                list.Add(campaign);
                        } while (data.GetNext());
                        data.EndSelect();
                    }
                }
				MxAccess.ReleaseComObject(accounts);
				MxAccess.ReleaseComObject(data);
			}
			catch (System.Runtime.InteropServices.COMException comex)
			{
				var ex = new MxMaAccessComException(comex.ToString());
				throw ex;
			}
			return list;
		}

        /// <summary>
        /// Requires a USR_KEY. The six descriptions are filled from resource strings before the
        /// read, so they are set even when no row is found. The row is looked up by USR record
        /// type, a client id of CLIENT_ID_PREFIX plus the key's value, and contact number 0; a
        /// missing row with event code 2007 returns the entry without account data.
        /// </summary>
        public DefaultEntry ReadDefaultEntry(string sUserKey)
		{
			var key = new MxKey(sUserKey);
			if (!key.IsForObject(MxKey.USR_KEY))
			{
				throw new MxKeyTypeException(sUserKey);
			}
			var defaultEntry = new DefaultEntry();
			defaultEntry.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
			// The resource set is looked up in this class's own assembly under the given base
			// name.
			var resourceManager = new System.Resources.ResourceManager("Valraria.Data.Resource.Strings", GetType().Assembly);
			string resource = resourceManager.GetString("String._1_");
			defaultEntry.Phone1Description.m_sValue = resource;
			resource = resourceManager.GetString("String._2_");
			defaultEntry.Phone2Description.m_sValue = resource;
			resource = resourceManager.GetString("String._3.2_");
			defaultEntry.Phone3Description.m_sValue = resource;
			resource = resourceManager.GetString("String._4_");
			defaultEntry.EmailAddress1Description.m_sValue = resource;
			resource = resourceManager.GetString("String._5_");
			defaultEntry.EmailAddress2Description.m_sValue = resource;
			resource = resourceManager.GetString("String._6_");
			defaultEntry.EmailAddress3Description.m_sValue = resource;

			try 
			{
				m_MaAcctObject.Clear();
				m_MaAcctObject.Record_Type = MxMa.MX_RECTYPE_USR;
				m_MaAcctObject.Client_Id = MxMa.CLIENT_ID_PREFIX + key.Value;
				m_MaAcctObject.Contact_Number = 0;
				m_MaAcctObject.SetSortOrder(MxSort.KEYWORDS);
				if (m_MaAcctObject.Select(0))
				{
					if (((Individual)defaultEntry).ReadFromAccount(m_MaAcctObject, true))
					{
						// setPhoneEmailData reads the current row of m_MaAcctObject, so it has to
						// run before EndSelect below.
						setPhoneEmailData(defaultEntry);
					}
					m_MaAcctObject.EndSelect();
				}
				// COM error 2007 means record set return was empty, so don't throw.
				else if (m_MaAcctObject.GetLastEventCode() != 2007)
				{
					throw new MxMaAccessReadException(m_MaAcctObject.GetLastEventDesc());
				}
			}
			catch (System.Runtime.InteropServices.COMException comex)
			{
				var ex = new MxMaAccessComException(comex.ToString());
				throw ex;
			}
			return defaultEntry;
		}

		public string GetSearchStringForMeciSyncIds(String deviceId, System.Collections.ArrayList deviceRecordIds)
		{
			// Sync ids are looked up in PRIVATE_FIELD_1 of the accounts.
			var fieldName = MxSort.PRIVATE_FIELD_1;
			return GetAccounts(deviceId, fieldName, deviceRecordIds);
		}

		/// <summary>
		/// Reads the account for the key through a temporary object. When Assigned_To names a user
		/// other than the system user (compared ignoring case), that one user's key is returned, or
		/// nothing if it is empty. When it is the system user, each row-level rights row for the
		/// account adds its owner's key. An account that is not found gives an empty list.
		/// </summary>
		public List<string> ReadAccountManagers(string abEntryKey)
		{
			IAccount account = null;
			var managers = new List<string>();
			try
			{
				account = m_pMaHost.CreateObject("Valraria.TempResult", m_sLoginString) as IAccount;
				account.Clear();
				AbEntry.ToAccountKey(ref account, abEntryKey);
				if (account.Select(1))
				{
					if (string.Compare(account.Assigned_To, MxMa.USER_NAME_SYSTEM, true) != 0)
					{
						if (!string.IsNullOrEmpty(account.Assigned_To))
							managers.Add(User.GetUserKeyFromId(account.Assigned_To));
					}
					else
					{
						m_MaRowLevelRightsObject.Clear();
						// Rights rows are matched on table id 1001 plus the account's
						// Data_Machine_Id and Sequence_Number.
						m_MaRowLevelRightsObject.Master_Table_Id = 1001;
						m_MaRowLevelRightsObject.Master_Data_Machine_Id = account.Data_Machine_Id;
						m_MaRowLevelRightsObject.Master_Sequence_Number = account.Sequence_Number;
						if (m_MaRowLevelRightsObject.Select(0))
						{
							do
							{
								managers.Add(User.GetUserKeyFromId(m_MaRowLevelRightsObject.Owner_Id));
							} while (m_MaRowLevelRightsObject.GetNext());
							m_MaRowLevelRightsObject.EndSelect();
						}
					}
					account.EndSelect();
				}
				MxAccess.ReleaseComObject(account);
			}
			catch (System.Runtime.InteropServices.COMException comex)
			{
				var ex = new MxMaAccessComException(comex.ToString());
				throw ex;
			}
			return managers;
		}

		/// <summary>
		/// Uses the entry's stored AccountManager: a system-user id means the full list is read
		/// from the store; any other non-empty id gives a one-item list holding that stored value;
		/// an empty id gives an empty list.
		/// </summary>
		public List<string> ReadAccountManagers(AbEntry abEntry)
		{
			var managers = new List<string>();
			if (0 == string.Compare(User.GetUserIdFromKey(abEntry.AccountManager.m_sValue), MxMa.USER_NAME_SYSTEM, true)) // this means more than one AM
			{
				var abEntryKey = abEntry.m_key.ToString();
				managers = ReadAccountManagers(abEntryKey);
			}
			else if (!string.IsNullOrEmpty(User.GetUserIdFromKey(abEntry.AccountManager.m_sValue)))
			{
				managers.Add(abEntry.AccountManager.m_sValue);
			}
			return managers;
		}

		/// <summary>
		/// With more than one manager, the account's rights rows are brought in line with the list:
		/// existing rows whose owner is listed are kept, the others are deleted, and listed users
		/// without a row are inserted with Rights 0. With a null list or one with at most one
		/// manager, every rights row for the account is deleted. Nothing happens when the account
		/// is not found.
		/// </summary>
		public void UpdateAccountManagers(string abEntryKey, List<string> accountManagers)
		{
			try
			{
				m_MaAcctObject.Clear();
				AbEntry.ToAccountKey(ref m_MaAcctObject, abEntryKey);
				if (m_MaAcctObject.Select(1))
				{
					m_MaRowLevelRightsObject.Clear();
					m_MaRowLevelRightsObject.Master_Table_Id = 1001;
					m_MaRowLevelRightsObject.Master_Data_Machine_Id = m_MaAcctObject.Data_Machine_Id;
					m_MaRowLevelRightsObject.Master_Sequence_Number = m_MaAcctObject.Sequence_Number;
					if (accountManagers != null && accountManagers.Count > 1) // delete extra owners
					{
						// The copy keeps the caller's list intact while matched owners are struck
						// off. For managers A, B, C and rows for A and D: A is kept, D deleted,
						// and B and C inserted.
						var accountManagersList = new List<string>();
						accountManagersList.AddRange(accountManagers);
						if (m_MaRowLevelRightsObject.Select(0))
						{
							do
							{
								if (accountManagersList.Contains(User.GetUserKeyFromId(m_MaRowLevelRightsObject.Owner_Id)))
								{
									accountManagersList.Remove(User.GetUserKeyFromId(m_MaRowLevelRightsObject.Owner_Id));
								}
								else
								{
									m_MaRowLevelRightsObject.Delete();
								}
							} while (m_MaRowLevelRightsObject.GetNext());
							m_MaRowLevelRightsObject.EndSelect();
						}
						foreach (var am in accountManagersList)
						{
							// Each insert starts from Clear, so the three master fields are set
							// again along with the owner.
							m_MaRowLevelRightsObject.Clear();
							m_MaRowLevelRightsObject.Master_Table_Id = 1001;
							m_MaRowLevelRightsObject.Master_Data_Machine_Id = m_MaAcctObject.Data_Machine_Id;
							m_MaRowLevelRightsObject.Master_Sequence_Number = m_MaAcctObject.Sequence_Number;
							m_MaRowLevelRightsObject.Owner_Id = User.GetUserIdFromKey(am);
							m_MaRowLevelRightsObject.Rights = 0;
							m_MaRowLevelRightsObject.Insert();
						}
					}
					else if (m_MaRowLevelRightsObject.Select(0))
					{
						do
						{
							m_MaRowLevelRightsObject.Delete();
						} while (m_MaRowLevelRightsObject.GetNext());
						m_MaRowLevelRightsObject.EndSelect();
					}
					m_MaAcctObject.EndSelect();
				}
			}
			catch (System.Runtime.InteropServices.COMException comex)
			{
				var ex = new MxMaAccessComException(comex.ToString());
				throw ex;
			}
		}

		public void UpdateAccountManagers(AbEntry abEntry, List<string> accountManagers)
		{
			var abEntryKey = abEntry.m_key.ToString();
			UpdateAccountManagers(abEntryKey, accountManagers);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsAccountManagersChanged(AbEntry abEntry, List<string> accountManagers)
		{
			// With more than one manager, the result is true unless the stored AccountManager is
			// the system user's key; in that case the stored list is read and compared by count
			// and membership. With at most one, the stored value is compared with
			// GetAccountManagerValue of the list. The bool is marshalled as one byte.
			var result = false;
			if (accountManagers.Count > 1)
			{
				if (0 != string.Compare(abEntry.AccountManager.m_sValue, User.GetUserKeyFromId(MxMa.USER_NAME_SYSTEM)))
				{
					result = true;
				}
				else
				{
					var abEntryKey = abEntry.m_key.ToString();
					var _accountManagers = ReadAccountManagers(abEntryKey);
					_accountManagers.Sort();
					// Sort reorders the caller's list in place.
					accountManagers.Sort();
					if (_accountManagers.Count != accountManagers.Count)
					{
						result = true;
					}
					else
					{
						foreach (var accountManager in _accountManagers)
						{
							if (!accountManagers.Contains(accountManager))
							{
								result = true;
								break;
							}
						}
					}
				}
			}
			else
			{
				if (string.Compare(abEntry.AccountManager.m_sValue, AbEntry.GetAccountManagerValue(accountManagers)) != 0)
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Picks the option-list type from the entry. With bRetrieveAllTypes the type stays -10.
		/// Otherwise ACC_KEY gives 0, COM_KEY 2, IND_KEY 4, any other key 0, and a LeadStatus of 0
		/// adds one; a company with LeadStatus 0 passes 3. A null entry throws MxException.
		/// </summary>
		public OptionList ReadKeyFieldListList( AbEntry pAbEntry, OptionAccess optAccess, [MarshalAs(UnmanagedType.U1)] bool bRetrieveAllTypes, [MarshalAs(UnmanagedType.U1)] bool bNoLead )
		{
			AbEntry pAbEntryCopy = pAbEntry;
			if( pAbEntryCopy == null ) 
				throw new MxException("null parent object");
			int type = -10;
			if( !bRetrieveAllTypes )
			{
				MxKey key = new MxKey( pAbEntry.m_key.ToString() );
				if( key.IsForObject( MxKey.ACC_KEY ) )
					type = 0;
				else if( key.IsForObject( MxKey.COM_KEY ) )
					type = 2;
				else if( key.IsForObject( MxKey.IND_KEY ) )
					type = 4;
				else 
					type = 0;
				if( pAbEntry.LeadStatus.m_iValue == 0 )
				   ++type;
			}
			return optAccess.getFieldOptionList( type, bNoLead );
		}
		/// <summary>
		/// Passes false for bNoLead.
		/// </summary>
		public OptionList ReadKeyFieldListList( AbEntry pAbEntry, OptionAccess optAccess, [MarshalAs(UnmanagedType.U1)] bool bRetrieveAllTypes )
		{
			return ReadKeyFieldListList(pAbEntry, optAccess, bRetrieveAllTypes, false);
		}
		/// <summary>
		/// Passes false for bRetrieveAllTypes, so the type comes from the entry.
		/// </summary>
		public OptionList ReadKeyFieldListList( AbEntry pAbEntry, OptionAccess optAccess )
		{
			return ReadKeyFieldListList(pAbEntry, optAccess, false);
		}

		/// <summary>
		/// Builds a config key from the entry's key letter plus LEAD_KEY when LeadStatus is
		/// non-zero; any other key type adds no letter. It reads integer config settings for that
		/// key whose Sort_Order is the logged-in user id. If the first setting holds a non-zero
		/// value, that value is returned as a RELATION_KEY string; otherwise an empty string.
		/// </summary>
		public string ReadKeyFieldSettings( AbEntry pAbEntry )
		{
			AbEntry pAbEntryCopy = pAbEntry;
			if( pAbEntryCopy == null ) 
				throw new MxException("null parent object");
			string entryPromptType = "";
			MxKey key = new MxKey( pAbEntry.m_key.ToString() );
			if( key.IsForObject( MxKey.ACC_KEY ) )
				entryPromptType += MxKey.ACC_KEY;
			else if( key.IsForObject( MxKey.COM_KEY ) )
				entryPromptType += MxKey.COM_KEY;
			else if( key.IsForObject( MxKey.IND_KEY ) )
				entryPromptType += MxKey.IND_KEY;
			if( pAbEntry.LeadStatus.m_iValue != 0 )
				entryPromptType += MxKey.LEAD_KEY;
			string userId = GetLoggedInUserId();
			ConfigSettingList configSettingList;
			if (m_cfgSettingAccess == null)
			{
				// The config access object is created on first use and kept for later calls.
				m_cfgSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			}
			m_cfgSettingAccess.IgnoreDeletes = false;
			string query = MxSearchString.MakeAND(
				MxSearchString.MakeEQ("Config_Key", entryPromptType),
				MxSearchString.MakeEQ("Data_Type", MxMa.MX_CONFIG_DATATYPE_INT),
				MxSearchString.MakeEQ("Sort_Order", userId)
				);
			configSettingList = m_cfgSettingAccess.ReadList(query, 0);
			// IgnoreDeletes is set back to true after the read.
			m_cfgSettingAccess.IgnoreDeletes = true;
			var enumerator = configSettingList.GetEnumerator();
			if (enumerator.MoveNext())
			{
				int iValue = (enumerator.Current as ConfigSetting).IntegerValue.m_iValue;
				if (iValue != 0)
				{
					var _current = new MxKey();
					_current.ObjectName = MxKey.RELATION_KEY;
					_current.Value = Convert.ToString(iValue);
					return _current.ToString();
				}
				return "";
			}
			return "";
		}
		/// <summary>
		/// Completes a default entry just read from the current account row: its first e-mail
		/// address and its current address.
		/// </summary>
		private void setPhoneEmailData(DefaultEntry defaultEntry)
		{
			defaultEntry.EmailAddress1.m_sValue = m_MaAcctObject.Email1;
			// The address is copied only when the entry already has a CurrentAddress object; when
			// it is null the address is left unset.
			if (defaultEntry.CurrentAddress != null)
				defaultEntry.CurrentAddress.FromAccountObject(m_MaAcctObject);
		}
	}
}
