using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Runtime.InteropServices;
using BridaTix;
using Valraria.SharedUtilities;
using Valraria.SharedUtilities.Calculation;

namespace Valraria.Data
{
    /// <summary>
    /// Valraria opportunity db utility class.
    /// </summary>
    public partial class OpportunityAccess : MxAbAccessFiscal
    {
        /// <summary>
        /// Returns a list of encoded Opportunity keys which meet the specified criteria.
        /// </summary>
        /// <param name="sSearchString">The search condition encoded in an opportunity search string.</param>
        /// <param name="iMaxRecords">The number of records to be searched.  If 0, all records are searched.</param>
        /// <returns>A list of string keys representing Opportunities.</returns>
        public ArrayList ReadKeyList(string sSearchString, int iMaxRecords)
        {
            IAccount pAccount = null;
            string sFirstName = null;
            string sLastName = null;
            bool bIsFavoriteList = false;

            MxKey key;

            bool bIsAlert = false;
            bool bResult;

            try
            {
                pAccount = m_pMaHost.CreateObject(SharedConstants.S_CLASS_ACCOUNT, m_sLoginString) as IAccount;

                m_oppSearcher.Clear();

                // Alert and favourite modes are detected by a prefix at index 0 of the search
                // string. A null search string throws NullReferenceException here, before the null
                // check further down.
                bIsAlert = (0 == sSearchString.IndexOf(SharedConstants.S_TEXT_ALERT) || 0 == sSearchString.IndexOf(SharedConstants.S_TEXT_STRATEGY_ALERT)) ? true : false;
                bIsFavoriteList = (0 == sSearchString.IndexOf(SharedConstants.S_TEXT_FAVORITE)) ? true : false;

                // Favourite lists skip the open-status and type filters and select straight from
                // the stored list; every other search is limited to open opportunities that are
                // not transactions.
                if (false ==bIsFavoriteList)
                {
                    // Matches any stored status ending in the sort-append character plus the shown
                    // text for Open, so the sort prefix stored in front of the status does not
                    // matter.
                    m_oppSearcher.SetFilterLike(MxSchemaConstants.S_REALNAME_OPPROOT_OPP_STATUS, "*" + SharedConstants.SORT_APPEND_CHAR + new Opportunity().GetStatusName(Opportunity.Status_OPEN), true, false);
                    m_oppSearcher.Opp_Type = 0; //exclude "Transactions"

                    OpportunitySearchString osOpportunitySearchString = null;

                    if (null != sSearchString && 0 < sSearchString.Length)
                    {
                        AbEntryAccess AbEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
                        sLastName = sFirstName = "";
                        // Splits the compound string: the first part becomes an account condition
                        // and the second part becomes opportunity filters.
                        AbEntryAccess.SplitAddressBookSearchStringFromCompound(sSearchString, ref sFirstName, ref sLastName);
                        AbEntryAccess.Dispose();
                        if (null != sFirstName && 0 < sFirstName.Length)
                        {
                            pAccount.Clear();
                            AbEntrySearchString abOppSearchString = new AbEntrySearchString(m_pMaHost, m_sLoginString, sFirstName);
                            abOppSearchString.SetFilters(ref pAccount);
                            m_oppSearcher.AddAccountCondition(pAccount);
                        }
                        if (null != sLastName && 0 < sLastName.Length)
                        {
							osOpportunitySearchString = new OpportunitySearchString(m_pMaHost, m_sLoginString, sLastName);

                            //predefined flags
                            osOpportunitySearchString.SetFilters(ref m_oppSearcher);
                        }
                    }

                    // Alert searches with opportunity filters use the filter list; without filters
                    // they fall back to a plain select capped at iMaxRecords.
                    if (bIsAlert)
                    {
                        if (null != osOpportunitySearchString)
                        {
                            bResult = m_oppSearcher.SelectWithList(osOpportunitySearchString.m_listIndexFilter);
                        }
                        else
                        {
                            bResult = m_oppSearcher.Select(iMaxRecords);
                        }
                    }
                    else if (null != osOpportunitySearchString)
                    {
                        // Partner manager takes precedence over partner type; a competitor search
                        // runs only when the manager is empty.
                        if (((false == string.IsNullOrEmpty(osOpportunitySearchString.m_sPartnerManager)) || (false == string.IsNullOrEmpty(osOpportunitySearchString.m_sPartnerType))))
                        {
                            if (false == string.IsNullOrEmpty(osOpportunitySearchString.m_sPartnerManager))
                            {
                                bResult = m_oppSearcher.SelectByPartner(osOpportunitySearchString.m_sPartnerManager, osOpportunitySearchString.m_bKeyContactFlag);
                            }
                            else
                            {
                                bResult = m_oppSearcher.SelectByCompetitor(osOpportunitySearchString.m_sPartnerType, osOpportunitySearchString.m_bKeyCompetitorFlag);
                            }
                        }
                        else
                        {
                            bResult = m_oppSearcher.Select(iMaxRecords);
                        }
                    }
                    else
                    {
                        bResult = m_oppSearcher.Select(iMaxRecords);
                    }
                }
                else
                {
                    // The whole favourite string is parsed so that m_nFavoriteList identifies
                    // which list to read.
                    OpportunitySearchString osOpportunitySearchString = new OpportunitySearchString(m_pMaHost, m_sLoginString, sSearchString);
                    //predefined flags
                    osOpportunitySearchString.SetFilters(ref m_oppSearcher);
                    bResult = m_oppSearcher.SelectFromFavoriteList(osOpportunitySearchString.iFavoriteListKey);
                    osOpportunitySearchString.Dispose();
                }

                ArrayList oOpportunityKeyList = new ArrayList();
                // A failed select that reports target-not-found is treated as an empty result; any
                // other failure code throws a read exception.
                if (true == bResult)
                {

                    key = new MxKey();
                    key.ObjectName = SharedConstants.S_OPPORTUNITY_KEY_OBJNAME;
                    // Loop is do-while because a successful select is already positioned on the
                    // first row. The same MxKey is reused and only its string form is stored, so
                    // each entry is a separate string.
                    do
                    {
                        // The key value is the opportunity id followed by the default contact
                        // number, so every key names the opportunity's default contact row.
                        key.Value = m_oppSearcher.Opp_Id + SharedConstants.OPPORTUNITY_CONTACT_NUMBER + SharedConstants.DEFAULT_OPPORTUNITY_CONTACT_NUMBER;
                        oOpportunityKeyList.Add(key.ToString());
                    } while (m_oppSearcher.GetNext());
                    m_oppSearcher.EndSelect();
                }
                else
                {
                    if ((uint)MxError.Code.FRCODE_E_TARGET_NOT_FOUND != m_oppSearcher.GetLastEventCode())
                    {
                        throw new global::Valraria.Data.MxMaAccessReadException(m_oppSearcher.GetLastEventDesc());
                    }
                }

                // Released only on the normal path; a COM exception or a read exception skips this
                // call.
                MxAccess.ReleaseComObject(pAccount);


                return oOpportunityKeyList;
            }
            catch (COMException Ex)
            {
                // COM failures are rewrapped with the full exception text; other exceptions pass
                // through unchanged.
                throw new global::Valraria.Data.MxMaAccessComException(Ex.ToString());
            }
        }

        /// <summary>
        /// Returns a list of full populated Opportunity records for the specified search condition.
        /// </summary>
        /// <param name="sSearchString">The search condition encoded in an opportunity search string.</param>
        /// <param name="pUdfTypeIdList">The list of UDF Definition TypeIds to be included in the returned Opportunity list.</param>
        /// <param name="iMaxRecords">The number of records to be searched.  If 0, all records are searched.</param>
        /// <returns>An OpportunityList object containing Opportunity objects.</returns>
        public OpportunityList ReadListFull(string sSearchString, System.Collections.ArrayList pUdfTypeIdList, int iMaxRecords)
        {
            IAccount pAccount = null;
            string sFirstName = null;
            string sLastName = null;
            bool bIsFavoriteList = false;

            bool bIsAlert = false;
            bool bResult;
            ResourceManager uiResource = new ResourceManager(SharedConstants.SharedConstant_ResourceManager_UI, GetType().Assembly);
            try
            {
                pAccount = m_pMaHost.CreateObject(SharedConstants.S_CLASS_ACCOUNT, m_sLoginString) as IAccount;

                m_oppSearcher.Clear();

                bIsAlert = (0 == sSearchString.IndexOf(SharedConstants.S_TEXT_ALERT) || 0 == sSearchString.IndexOf(SharedConstants.S_TEXT_STRATEGY_ALERT)) ? true : false;
                bIsFavoriteList = (0 == sSearchString.IndexOf(SharedConstants.S_TEXT_FAVORITE)) ? true : false;

                if (false ==bIsFavoriteList)
                {
                    m_oppSearcher.SetFilterLike(MxSchemaConstants.S_REALNAME_OPPROOT_OPP_STATUS, "*" + SharedConstants.SORT_APPEND_CHAR + new Opportunity().GetStatusName(Opportunity.Status_OPEN), true, false);
                    m_oppSearcher.Opp_Type = 0; //exclude "Transactions"

                    OpportunitySearchString osOpportunitySearchString = null;

                    if (null != sSearchString && 0 < sSearchString.Length)
                    {
                        AbEntryAccess AbEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
                        AbEntryAccess.m_oObjectCulture = m_oObjectCulture;
                        sLastName = sFirstName = "";
                        AbEntryAccess.SplitAddressBookSearchStringFromCompound(sSearchString, ref sFirstName, ref sLastName);
                        AbEntryAccess.Dispose();
                        if (null != sFirstName && 0 < sFirstName.Length)
                        {
                            pAccount.Clear();
                            AbEntrySearchString abOppSearchString = new AbEntrySearchString(m_pMaHost, m_sLoginString, sFirstName);
                            abOppSearchString.SetFilters(ref pAccount);
                            m_oppSearcher.AddAccountCondition(pAccount);
                        }
                        else
                        {
                            // When the compound string yields no first name, the whole search
                            // string is used as the opportunity search, so opportunity filters
                            // still apply; ReadKeyList has no such fallback and searches only the
                            // last-name part.
                            sLastName = sSearchString;
                        }
                        if (null != sLastName && 0 < sLastName.Length)
                        {
                            osOpportunitySearchString = new OpportunitySearchString(m_pMaHost, m_sLoginString, sLastName);
                            //predefined flags
                            osOpportunitySearchString.SetFilters(ref m_oppSearcher);
                        }
                    }

                    if (bIsAlert)
                    {
                        if (null != osOpportunitySearchString)
                        {
                            bResult = m_oppSearcher.SelectWithList(osOpportunitySearchString.m_listIndexFilter);
                        }
                        else
                        {
                            bResult = m_oppSearcher.Select(iMaxRecords);
                        }
                    }
                    else if (null != osOpportunitySearchString)
                    {
                        if (((false == string.IsNullOrEmpty(osOpportunitySearchString.m_sPartnerManager)) || (false == string.IsNullOrEmpty(osOpportunitySearchString.m_sPartnerType))))
                        {
                            if (false == string.IsNullOrEmpty(osOpportunitySearchString.m_sPartnerManager))
                            {
                                bResult = m_oppSearcher.SelectByPartner(osOpportunitySearchString.m_sPartnerManager, osOpportunitySearchString.m_bKeyContactFlag);
                            }
                            else
                            {
                                bResult = m_oppSearcher.SelectByCompetitor(osOpportunitySearchString.m_sPartnerType, osOpportunitySearchString.m_bKeyCompetitorFlag);
                            }
                        }
                        else
                        {
                            bResult = m_oppSearcher.Select(iMaxRecords);
                        }
                    }
                    else
                    {
                        bResult = m_oppSearcher.Select(iMaxRecords);
                    }
                }
                else
                {
                    OpportunitySearchString osOpportunitySearchString = new OpportunitySearchString(m_pMaHost, m_sLoginString, sSearchString);
                    //predefined flags
                    osOpportunitySearchString.SetFilters(ref m_oppSearcher);
                    bResult = m_oppSearcher.SelectFromFavoriteList(osOpportunitySearchString.iFavoriteListKey);
                    osOpportunitySearchString.Dispose();
                }

                OpportunityList oOpportunityList = new OpportunityList();
                if (true == bResult)
                {
                    Dictionary<string, MxFieldList> udfDescList = null;
                    Dictionary<int, string> oppKeysAndLabels = new Dictionary<int, string>();
                    Dictionary<int, UdfDefinition> _udfDefnsById = new Dictionary<int, UdfDefinition>();
                    DateTime dtToday;
                    // UDF descriptions are loaded only when UDF type ids were requested; otherwise
                    // udfDescList stays null and is passed to AddFieldsAndDurations as null. A null
                    // pUdfTypeIdList throws here.
                    if (0 < pUdfTypeIdList.Count)
                    {
                        List<int> validTypeIds = new List<int>();
                        var oUdfAccess = new UdfAccess(m_pMaHost, m_sLoginString);
                        oUdfAccess.m_oObjectCulture = m_oObjectCulture;
                        // Keeps only the valid requested type ids and fills the definition and
                        // label maps that AddFieldsAndDurations uses for each row.
                        ExpandDurationUdfs(oUdfAccess, new Opportunity().Key, TableID.MX_ENT_TYPE_OPPORTUNITY, pUdfTypeIdList, validTypeIds, _udfDefnsById, oppKeysAndLabels);
                        udfDescList = oUdfAccess.GetUdfFromOppCondition(m_oppSearcher, validTypeIds);
                    }

                    Opportunity pOpportunity;
                    string sOwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
                    string sOwnerAddressBookId = GetLoggedInUserId();

                    dtToday = GetCurrentDateTime();
                    // Truncated to midnight so age and exception checks compare whole days; one
                    // value is shared by every row in this read.
                    dtToday = new DateTime(dtToday.Year, dtToday.Month, dtToday.Day, 0, 0, 0);

                    string locNotifyOppIdList = "";

                    do
                    {
                        pOpportunity = new Opportunity(m_sUserId);

                        pOpportunity.SetFieldLabels(sOwnerAddressBook, sOwnerAddressBookId, fieldNamesResource, null);

                        // Rows that fail to initialize are skipped rather than failing the whole
                        // list.
                        if (pOpportunity.GetOpportunity(m_oppSearcher))
                        {
                            pOpportunity.OpportunityAge.m_today = dtToday;

                            pOpportunity.OwnerAddressBook = sOwnerAddressBook;
                            pOpportunity.OwnerAddressBookUserId = sOwnerAddressBookId;
                            pOpportunity.SetStatusName(uiResource);
                            // Formula UDFs are calculated before the currency default and
                            // exceptions, so those steps see calculated values.
                            CalculateFormulaUdfs(ref pOpportunity);

                            string sLocalRevenueCurrencyKey = pOpportunity.RevenueCurrencyKey.m_sValue;
                            // Opportunities with no revenue currency take the corporate currency
                            // key.
                            if (0 == sLocalRevenueCurrencyKey.Length)
                            {
                                string sCorporateCurrencyKey = ReadCorporateCurrencyKey();
                                pOpportunity.RevenueCurrencyKey.m_sValue = sCorporateCurrencyKey;
                            }

                            AddFieldsAndDurations(pOpportunity, udfDescList, oppKeysAndLabels, _udfDefnsById, dtToday);

                            oOpportunityList.Add(pOpportunity);

                            // Collects ids of e-mail-notify opportunities as a quoted, comma
                            // separated list, e.g. 'A1','B2', for one batched link query after the
                            // main select ends.
                            if ((int)Opportunity.NotifyFlagEnum.EMAIL == pOpportunity.NotifyFlag.m_iValue)
                            {
                                if (0 < locNotifyOppIdList.Length)
                                {
                                    locNotifyOppIdList += ",'" + pOpportunity.OpportunityId.m_sValue + "'";
                                }
                                else
                                {
                                    locNotifyOppIdList = "'" + pOpportunity.OpportunityId.m_sValue + "'";
                                }
                            }
                        }
                    } while (m_oppSearcher.GetNext());
                    m_oppSearcher.EndSelect();

                    // Runs only after EndSelect on the opportunity searcher, since the link
                    // searcher is a separate object; skipped entirely when no opportunity asked
                    // for e-mail.
                    if (0 < locNotifyOppIdList.Length)
                    {
                        IOppLink pOppLinkSearcher = m_pMaHost.CreateObject(SharedConstants.S_CLASS_OPPLINK_SEARCHER, m_sLoginString) as IOppLink;
                        pOppLinkSearcher.Clear();
                        // Only contact-type links are read; each contact becomes a monitoring user
                        // of its opportunity.
                        pOppLinkSearcher.Type = MxOppLinkConstants.CO_CON;
                        pOppLinkSearcher.SetEnumValue(MxSchemaConstants.S_REALNAME_OPPLINK_OPPLINK_OPP_ID, locNotifyOppIdList);
                        if (pOppLinkSearcher.Select(0))
                        {
                            System.Collections.Hashtable locNotifyOpps = new System.Collections.Hashtable();
                            do
                            {
                                ArrayList locKeyList = new ArrayList();
                                MxKey pKey = new MxKey();
                                pKey.ObjectName = SharedConstants.S_CONTACT_KEY_OBJNAME;
                                pKey.Value = pOppLinkSearcher.Client_Id;

                                // Groups contact keys by opportunity id, so an opportunity with
                                // several linked contacts gets all of them in one list.
                                if (locNotifyOpps.ContainsKey(pOppLinkSearcher.Opp_Id))
                                {
                                    locKeyList = locNotifyOpps[pOppLinkSearcher.Opp_Id] as ArrayList;
                                    locKeyList.Add(pKey.ToString());
                                }
                                else
                                {
                                    locKeyList.Add(pKey.ToString());
                                    locNotifyOpps.Add(pOppLinkSearcher.Opp_Id, locKeyList);
                                }
                            } while (pOppLinkSearcher.GetNext());
                            pOppLinkSearcher.EndSelect();

                            // Opportunities with e-mail notify but no contact link keep their
                            // MonitoringUsers unchanged.
                            foreach (Opportunity oTmpOpp in oOpportunityList)
                            {
                                if ((int)Opportunity.NotifyFlagEnum.EMAIL == oTmpOpp.NotifyFlag.m_iValue)
                                {
                                    string locOppId = oTmpOpp.OpportunityId.m_sValue;
                                    if (locNotifyOpps.ContainsKey(locOppId))
                                    {
                                        oTmpOpp.MonitoringUsers = locNotifyOpps[oTmpOpp.OpportunityId.m_sValue] as ArrayList;
                                    }
                                }
                            }
                        }
                        MxAccess.ReleaseComObject(pOppLinkSearcher);
                    }
                }
                else
                {
                    if ((uint)MxError.Code.FRCODE_E_TARGET_NOT_FOUND != m_oppSearcher.GetLastEventCode())
                    {
                        throw new Data.MxMaAccessReadException(m_oppSearcher.GetLastEventDesc());
                    }
                }

                MxAccess.ReleaseComObject(pAccount);


                return oOpportunityList;
            }
            catch (COMException Ex)
            {
                throw new global::Valraria.Data.MxMaAccessComException(Ex.ToString());
            }
        }

        /// <summary>
        /// Returns MxKey.ToString() format AbEntry ContactKey which is the primary contact
        /// associated with the specified Opportunity.
        /// </summary>
        /// <param name="opportunityKey">The Opportunity Key.</param>
        /// <returns>The ContactKey is in the MxKey.ToString() format of the primary contact associated with the specified Opportunity. Null if no associated contact is found.</returns>
        public string ReadParentAbEntryKey(string opportunityKey)
        {
            string parentKey;
            MxKey k;

            try
            {
                m_oppSearcher.Clear();
                // The lookup is limited to open, non-transaction opportunities, so a closed
                // opportunity returns null rather than a contact.
                m_oppSearcher.SetFilterLike(MxSchemaConstants.S_REALNAME_OPPROOT_OPP_STATUS, "*" + SharedConstants.SORT_APPEND_CHAR + new Opportunity().GetStatusName(Opportunity.Status_OPEN), true, false);
                m_oppSearcher.Opp_Type = 0; //exclude "Transactions"

				MxKey pKey = new MxKey(opportunityKey);
				if (!pKey.IsForObject(SharedConstants.S_OPPORTUNITY_KEY_OBJNAME))
				{
					throw new MxKeyTypeException(opportunityKey);
				}
				m_oppSearcher.Opp_Id = pKey.Value1;
				// Contact number 0 with a select limited to 1 row picks the opportunity root row;
				// its Client_Id and Contact_Number identify the primary contact.
				m_oppSearcher.Opp_Number = 0;


                if (m_oppSearcher.Select(1))
                {
                    k = new MxKey();
                    k.ObjectName = SharedConstants.S_CONTACT_KEY_OBJNAME;
                    // Contact key is the client id, then the contact-number separator, then the
                    // number, e.g. contact number 3 is appended as "3".
                    k.Value = m_oppSearcher.Client_Id + SharedConstants.CONTACT_CONTACTNUMBER_LEFT + Convert.ToString(m_oppSearcher.Contact_Number);
                    parentKey = k.ToString();
                }
                else
                    parentKey = null;
            }
            catch (COMException Ex)
            {
                throw new MxMaAccessComException(Ex.ToString());
            }

            return parentKey;
        }

        /// <summary>
        /// Returns true if the specified Opportunity Key is for a Strategy.
        /// </summary>
        /// <param name="sStrategyKey">The Opportunity Key to check.</param>
        /// <returns>True if the specified key is for a Strategy.  False otherwise.</returns>
        public static bool IsStrategy(string sStrategyKey)
        {
            MxKey pKey = null;

            // Null or empty keys and keys for other object types return false; the assignment
            // inside the condition lets the else branch dispose a key that was created but did not
            // match.
            if ((null != sStrategyKey) && (sStrategyKey != string.Empty) && ((pKey = new MxKey(sStrategyKey)).IsForObject(SharedConstants.S_OPPORTUNITY_STRATEGY_KEY_OBJNAME)))
            {
                // Int32.Parse throws on a non-numeric value; only a positive id counts as a
                // strategy.
                int iStrategyId = Int32.Parse(pKey.Value);
                pKey.Dispose();
                return (0 < iStrategyId);
            }
            else if (null != pKey) pKey.Dispose();

            return false;
        }


        /// <summary>
        /// Returns an Opportunity NoteList collection containing the notes associated with the
        /// Opportunity with the specified Opportunity Key.
        /// </summary>
        /// <param name="sOpportunityKey">The Opportunity which we want to get its associated notes.</param>
        /// <returns>An Opportunity NoteList collection containing the notes associated with the specified Opportunity.  An empty NoteList might be returned if no Note is found.</returns>
        public NoteList ReadNoteList(string sOpportunityKey)
        {
            MxKey pOpportunityKey = new MxKey(sOpportunityKey);

            // Compares two shared key object names; when they are equal, an opportunity key cannot
            // be told apart from a contact key, so proposal, activity, address book and contact
            // keys are accepted instead of requiring the opportunity key type.
            if (0 == SharedConstants.S_CONTACT_KEY_OBJNAME.CompareTo(SharedConstants.S_OPPORTUNITY_KEY_OBJNAME))
            {
                if ((!pOpportunityKey.IsForObject(SharedConstants.S_PROPOSAL_KEY_OBJNAME)) &&
                    (!pOpportunityKey.IsForObject(SharedConstants.S_ACTIVITY_KEY_OBJNAME)) &&
                    (!pOpportunityKey.IsForObject(SharedConstants.S_ABENTRY_KEY_OBJNAME)) &&
                    (!pOpportunityKey.IsForObject(SharedConstants.S_CONTACT_KEY_OBJNAME)))
                {
                    throw new global::Valraria.Data.MxKeyTypeException(sOpportunityKey);
                }
            }
            else if (!pOpportunityKey.IsForObject(SharedConstants.S_OPPORTUNITY_KEY_OBJNAME))
            {
                throw new global::Valraria.Data.MxKeyTypeException(sOpportunityKey);
            }

            NoteAccess noteAccessor = new NoteAccess(m_pMaHost, m_sLoginString);
            noteAccessor.m_sUserId = m_sUserId;
            // Notes are read by the event-record form of the key, with 0 meaning no record limit.
            string sEventRecordKey = MxSearchString.MakeKEY(sOpportunityKey);
            NoteList entries = noteAccessor.ReadList(sEventRecordKey, 0);
            noteAccessor.Dispose();

            pOpportunityKey.Dispose();

            return entries;
        }

        /// <summary>
        /// Returns an Opportunity NoteList collection containing the notes associated with the
        /// specified Opportunity.
        /// </summary>
        /// <param name="pOpportunity">The Opportunity which we want to get its associated notes.</param>
        /// <returns>An Opportunity NoteList collection containing the notes associated with the specified Opportunity.  An empty NoteList might be returned if no Note is found.</returns>
        public NoteList ReadNoteList(Opportunity pOpportunity)
        {
            string sOpportunityKey = pOpportunity.m_key.ToString();

            return ReadNoteList(sOpportunityKey);
        }

        /// <summary>
        /// Returns a Document List collection containing the documents associated with the
        /// Opportunity with the specified Opportunity Key.
        /// </summary>
        /// <param name="sOpportunityKey">The Opportunity which we want to get its associated Document.</param>
        /// <returns>An Document List collection containing the Documents associated with the specified Opportunity.  An empty DocumentList might be returned if no Document is found.</returns>
        public DocumentList ReadDocumentList(string sOpportunityKey)
        {
            MxKey pOpportunityKey = new MxKey(sOpportunityKey);

            // Same key-type rule as ReadNoteList: when the contact and opportunity key object
            // names are equal, the key may be a proposal, activity, address book or contact key;
            // otherwise it must be an opportunity key.
            if (0 == SharedConstants.S_CONTACT_KEY_OBJNAME.CompareTo(SharedConstants.S_OPPORTUNITY_KEY_OBJNAME))
            {
                if ((!pOpportunityKey.IsForObject(SharedConstants.S_PROPOSAL_KEY_OBJNAME)) &&
                    (!pOpportunityKey.IsForObject(SharedConstants.S_ACTIVITY_KEY_OBJNAME)) &&
                    (!pOpportunityKey.IsForObject(SharedConstants.S_ABENTRY_KEY_OBJNAME)) &&
                    (!pOpportunityKey.IsForObject(SharedConstants.S_CONTACT_KEY_OBJNAME)))
                {
                    throw new global::Valraria.Data.MxKeyTypeException(sOpportunityKey);
                }
            }
            else if (!pOpportunityKey.IsForObject(SharedConstants.S_OPPORTUNITY_KEY_OBJNAME))
            {
                throw new global::Valraria.Data.MxKeyTypeException(sOpportunityKey);
            }

            DocumentAccess docAccessor = new DocumentAccess(m_pMaHost, m_sLoginString);
            docAccessor.m_sUserId = m_sUserId;
            string sEventRecordKey = MxSearchString.MakeKEY(sOpportunityKey);
            DocumentList entries = docAccessor.ReadList(sEventRecordKey, 0);
            docAccessor.Dispose();
            
            pOpportunityKey.Dispose();
            
            return entries;
        }

        /// <summary>
        /// Returns a Document List collection containing the Document associated with the specified Opportunity.
        /// </summary>
        /// <param name="pOpportunity">The Opportunity which we want to get its associated documents.</param>
        /// <returns>A Document List collection containing the documents associated with the specified Opportunity.  An empty DocumentList might be returned if no Document is found.</returns>
        public DocumentList ReadDocumentList(Opportunity pOpportunity)
        {
            string sOpportunityKey = pOpportunity.m_key.ToString();

            return ReadDocumentList(sOpportunityKey);
        }

        /// <summary>
        /// Inserts a Valraria opportunity object and multiple object references into the database.<BR/> 
        /// </summary>
        /// <param name="pOpportunity">The opportunity object to be inserted.</param>
        /// <param name="sProductStringToLog">A comma delimited string containing the Opportunity's products which should include that fractions of Opportunity products</param>
        /// <param name="sCategoryStringToLog">A comma delimited string containing the Opportunity's categories</param>
        /// <param name="partnerKeys">A list of partner keys for logging.</param>
        /// <param name="sSalesProcessDefinitionKey">The key of the Opportunity's sales process.</param>
        /// <param name="sSalesStageKey">The key of the Opportunity's starting sales stage.</param>
        public void Insert(Opportunity pOpportunity, string sProductStringToLog, string sCategoryStringToLog, List<string> partnerKeys, string sSalesProcessDefinitionKey, string sSalesStageKey)
        {
            try
            {
                m_opportunity.Clear();
                bool bDoNotify = false;
                // The record is inserted only when the object's fields were written successfully;
                // otherwise a save-props exception is thrown.
                if (pOpportunity.CompareOpportunity(m_opportunity, true, ref bDoNotify, this))
                {
                    // The sales process and stage are set only when both keys are given; the
                    // shorter overloads pass null and skip this.
                    if (!string.IsNullOrEmpty(sSalesProcessDefinitionKey) && !string.IsNullOrEmpty(sSalesStageKey))
                    {
                        UpdateStage(pOpportunity, sSalesProcessDefinitionKey, sSalesStageKey);
                    }
					if (!m_opportunity.Insert())
					{
						throw new global::Valraria.Data.MxMaAccessInsertException(m_opportunity.GetLastEventDesc());
					}
                    else
                    {
						// Re-reads the inserted row so the opportunity picks up database-assigned
						// values such as its id before logging and caching.
						m_oppSearcher.Clear();
						m_oppSearcher.Opp_Id = m_opportunity.Opp_Id;
                        if (m_oppSearcher.Select(1))
                        {
                            pOpportunity.GetOpportunity(m_oppSearcher);
                            CalculateFormulaUdfs(ref pOpportunity);
                            string oppId = pOpportunity.OpportunityId.m_sValue;
                            // Cache bookkeeping uses the id read back from the database, not the
                            // caller's copy.
                            CacheId_OppRoot_OpportunityAddedOrDeleted(oppId, 0);
                            if (pOpportunity.NotifyFlag.m_iValue == (int)Opportunity.NotifyFlagEnum.EMAIL)
                            {
                                UserAccess pUserAccess = new UserAccess(m_pMaHost, m_sLoginString);
                                pUserAccess.CacheUserList(pOpportunity.MonitoringUsers, pOpportunity);
                            }
                            // The strategy message is reset before each history write so it is not
                            // carried over from an earlier call.
                            m_sStrategyMessage = "";
                            LogOpportunityHistory(pOpportunity);
                            NotifyOpportunityChange(0, pOpportunity, sProductStringToLog, sCategoryStringToLog, partnerKeys, "", m_oObjectCulture, true);
                            //log the opportunity created activity
                            LogOpportunityStatusChange(pOpportunity, 1);    //metric = opportunity created!

                        }
                        else
                        {
                            throw new global::Valraria.Data.MxFindObjectException();
                        }
                        m_oppSearcher.EndSelect();
                        m_oppSearcher.Clear();
                    }
                }
                else
                {
                    throw new global::Valraria.Data.MxSaveObjectPropsException();
                }

                // Formula UDFs that depend on this opportunity are recalculated after every
                // successful insert.
                new UdfAccess(m_pMaHost, m_sLoginString).CalculateAffectedFormulaUDFs(pOpportunity.Key, new ArrayList());
            }
            catch (COMException Ex)
            {
                throw new global::Valraria.Data.MxMaAccessComException(Ex.ToString());
            }
        }

        /// <summary>
        /// Inserts a Valraria opportunity object and multiple object references into the database.<BR/> 
        /// </summary>
        /// <param name="pOpportunity">The opportunity object to be inserted.</param>
        /// <param name="sProductStringToLog">A comma delimited string containing the Opportunity's products which should include that fractions of Opportunity products</param>
        /// <param name="sCategoryStringToLog">A comma delimited string containing the Opportunity's categories</param>
        /// <param name="partnerKeys">A list of partner keys for logging.</param>
        public void Insert(Opportunity pOpportunity, string sProductStringToLog, string sCategoryStringToLog, List<string> partnerKeys)
        {
            Insert(pOpportunity, sProductStringToLog, sCategoryStringToLog, partnerKeys, null, null);
        }
        /// <summary>
        /// Inserts a Valraria opportunity object and multiple object references into the database.<BR/> 
        /// </summary>
        /// <param name="pOpportunity">The opportunity object to be inserted.</param>
        /// <param name="sProductStringToLog">A comma delimited string containing the Opportunity's products which should include that fractions of Opportunity products</param>
        /// <param name="sCategoryStringToLog">A comma delimited string containing the Opportunity's categories</param>
        public void Insert(Opportunity pOpportunity, string sProductStringToLog, string sCategoryStringToLog)
        {
            Insert(pOpportunity, sProductStringToLog, sCategoryStringToLog, null, null, null);
        }
        /// <summary>
        /// Inserts a Valraria opportunity object and multiple object references into the database.<BR/> 
        /// </summary>
        /// <param name="pOpportunity">The opportunity object to be inserted.</param>
        public void Insert(Opportunity pOpportunity)
        {
            // The four-argument overload is used, so partner keys are null and no sales process is
            // set.
            string sEmptyString = "";

            Insert(pOpportunity, sEmptyString, sEmptyString, null);
        }

        /// <summary>
        /// Updates a Valraria opportunity object and multiple object references into the database.<BR/> 
        /// </summary>
        /// <param name="pOpportunity">The opportunity object to be updated or inserted.</param>
        /// <param name="sProductStringToLog">A comma delimited string containing the Opportunity's products which should include that fractions of Opportunity products</param>
        /// <param name="sCategoryStringToLog">A comma delimited string containing the Opportunity's categories</param>
        /// <param name="sUdfStringToLog">A colon delimited string containing the Opportunity's UDFs</param>
        /// <param name="bSendNotificationEmail">True if we need to do UDF calculation and send notification email; false otherwise</param>
        public void Update(Opportunity pOpportunity, string sProductStringToLog, string sCategoryStringToLog, string sUdfStringToLog, bool bSendNotificationEmail)
        {
            try
            {
                m_opportunity.Clear();
                pOpportunity.ReconstructMainKey(ref m_opportunity);
                // The stored row is loaded first so its status, owner and projected next action
                // can be compared with the incoming values.
                if (m_opportunity.Select(1))
                {
                    bool bStatusChangeParam = false;
                    // When the status changed, the owner address book is set to the global master
                    // book and the current user.
                    if (pOpportunity.Status.m_iValue != m_opportunity.Status)
                    {
                        ResourceManager oFieldResourceManager = new ResourceManager(SharedConstants.SharedConstant_ResourceManager_UI, GetType().Assembly);
                        pOpportunity.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
                        pOpportunity.OwnerAddressBookUserId = GetLoggedInUserId();
                        switch (pOpportunity.Status.m_iValue)
                        {
                            case (int)OppStatusType.OST_LOST:
                                {
                                    string sObjective = pOpportunity.Objective.m_sValue;
                                    string sOppNo = pOpportunity.OpportunityId.m_sValue;
                                    m_sStatusSubject_OppStatusChanged = string.Format(pOpportunity.GetStringValue(oFieldResourceManager, SharedConstants.S_OPP_STATUS_CHANGED_LOST_SUBJECT), sOppNo, sObjective);
                                    break;
                                }
                            case (int)OppStatusType.OST_WON:
                                {
                                    string sObjective = pOpportunity.Objective.m_sValue;
                                    string sOppNo = pOpportunity.OpportunityId.m_sValue;
                                    m_sStatusSubject_OppStatusChanged = string.Format(pOpportunity.GetStringValue(oFieldResourceManager, SharedConstants.S_OPP_STATUS_CHANGED_WON_SUBJECT), sOppNo, sObjective);
                                    break;
                                }
                            case (int)OppStatusType.OST_CANCELLED:
                                {
                                    string sObjective = pOpportunity.Objective.m_sValue;
                                    string sOppNo = pOpportunity.OpportunityId.m_sValue;
                                    m_sStatusSubject_OppStatusChanged = string.Format(pOpportunity.GetStringValue(oFieldResourceManager, SharedConstants.S_OPP_STATUS_CHANGED_CANCELLED_SUBJECT), sOppNo, sObjective);
                                    break;
                                }
                            case (int)OppStatusType.OST_DORMANT:
                                {
                                    string sObjective = pOpportunity.Objective.m_sValue;
                                    string sOppNo = pOpportunity.OpportunityId.m_sValue;
                                    m_sStatusSubject_OppStatusChanged = string.Format(pOpportunity.GetStringValue(oFieldResourceManager, SharedConstants.S_OPP_STATUS_CHANGED_DELETED_SUBJECT), sOppNo, sObjective);
                                    break;
                                }
                            default:
                                break;
                        }

                        // The status change is logged only when the status crosses the
                        // Status_NOTOPEN boundary in either direction, e.g. open to won or lost
                        // back to open; a move between two not-open states sets only the e-mail
                        // subject above.
                        if ((pOpportunity.Status.m_iValue < Opportunity.Status_NOTOPEN && m_opportunity.Status >= Opportunity.Status_NOTOPEN) ||
                            (pOpportunity.Status.m_iValue >= Opportunity.Status_NOTOPEN && m_opportunity.Status < Opportunity.Status_NOTOPEN))
                        {
                            bStatusChangeParam = true;

                        }
                    }

                    // The previous owner is remembered only when the team leader's user id differs
                    // from the stored owner.
                    if ((User.ISGetUserIdFromName(pOpportunity.TeamLeader.m_sValue) != m_opportunity.Owner_Id))
                    {
                        m_OldOwnerId = m_opportunity.Owner_Id;
                    }
                    // The default date string means no date, so the next action is cleared both on
                    // the object and on the stored record.
                    if (pOpportunity.EstimatedNextAction.m_sValue == SharedConstants.DEFAULT_OPPORTUNITY_DATE_STRING)
                    {
                        string sEmptyString = "";
                        pOpportunity.EstimatedNextAction.m_sValue = sEmptyString;
                        m_opportunity.NextAction_Projected = "";
                    }

                    bool bDoNotify = false;
                    if (pOpportunity.CompareOpportunity( m_opportunity, false, ref bDoNotify, this ) == true)
                    {
                        if (false == string.IsNullOrEmpty(pOpportunity.m_sChangedFieldsNote))
                        {
                            pOpportunity.m_NotesToBeLogged.Append(pOpportunity.m_sChangedFieldsNote);
                        }
                        // The record is written to the database only when CompareOpportunity
                        // reported a change that needs notify; otherwise only the history and link
                        // logs may be written.
                        if (true == bDoNotify)
                        {
                            string sCurrenUserId = GetLoggedInUserId();
                            //If the current user id is not empty
                            if (0 < sCurrenUserId.Length)
                            {
                                if (0 != m_opportunity.Updated_By_Id.CompareTo(sCurrenUserId))
                                {
                                    m_opportunity.Updated_By_Id = sCurrenUserId;
                                }

                                //Last protector
                                if (0 == m_opportunity.Owner_Id.Length)
                                {
                                    m_opportunity.Owner_Id = sCurrenUserId;
                                }
                            }

							if (!m_opportunity.Update())
							{
								throw new global::Valraria.Data.MxMaAccessUpdateException(m_opportunity.GetLastEventDesc());
							}
							else
							{
								m_oppSearcher.Clear();
								m_oppSearcher.Opp_Id = m_opportunity.Opp_Id;

                                if (m_oppSearcher.Select(1))
                                {

									string sNewStrategyName = pOpportunity.StrategyName.m_sValue;
									// Captured before GetOpportunity overwrites
									// pOpportunity with the stored record, so the strategy name
									// sent by the caller can be compared with the one saved; when
									// it changed, history and link logging are skipped.
									bool bIsStrategyChanged = m_oppSearcher.Strategy_Name != sNewStrategyName;
                                    pOpportunity.GetOpportunity(m_oppSearcher);
                                    CalculateFormulaUdfs(ref pOpportunity);
                                    if (false == bIsStrategyChanged)
                                    {
                                        if ((int)Opportunity.NotifyFlagEnum.EMAIL == pOpportunity.NotifyFlag.m_iValue)
                                        {
                                            UserAccess pUserAccess = new UserAccess(m_pMaHost, m_sLoginString);
                                            pUserAccess.CacheUserList(pOpportunity.MonitoringUsers, pOpportunity);
                                        }
                                        m_sStrategyMessage = "";
                                        LogOpportunityHistory(pOpportunity);
                                        NotifyOpportunityChange(1, pOpportunity, sProductStringToLog, sCategoryStringToLog, null, sUdfStringToLog, m_oObjectCulture, bSendNotificationEmail);
                                    }
                                    m_oppSearcher.EndSelect();
                                    m_oppSearcher.Clear();
                                    // Strategy records, identified by the id prefix, never get a
                                    // status-change log.
                                    if (bStatusChangeParam && false == pOpportunity.OpportunityId.m_sValue.StartsWith(SharedConstants.SHARED_CONSTANT_WORD_STRATEGY))
                                    {
                                        LogOpportunityStatusChange(pOpportunity);
                                    }

                                    new UdfAccess(m_pMaHost, m_sLoginString).CalculateAffectedFormulaUDFs(pOpportunity.Key, new ArrayList());
                                }
                                else
                                {
                                    throw new global::Valraria.Data.MxFindObjectException();
                                }
                            }
                        }
                        //Value(s) of UDF(s) changed
                        else if (false == string.IsNullOrEmpty(sUdfStringToLog))
                        {
                            m_sStrategyMessage = "";
                            LogOpportunityHistory(pOpportunity);
                            NotifyOpportunityChange(1, pOpportunity, sProductStringToLog, sCategoryStringToLog, null, sUdfStringToLog, m_oObjectCulture, bSendNotificationEmail);
                        }
                        else if (!string.IsNullOrEmpty(pOpportunity.m_NotesToBeLogged.ToString()) || 0 != string.Compare(pOpportunity.m_sNewContactKey, pOpportunity.m_sPrevContactKey))
                        {
                            m_sStrategyMessage = "";
                            LogOpportunityHistory(pOpportunity);
                            NotifyOpportunityChange(1, pOpportunity, sProductStringToLog, sCategoryStringToLog, null, sUdfStringToLog, m_oObjectCulture, bSendNotificationEmail);
                        }

                    }
                    else
                    {
                        throw new global::Valraria.Data.MxSaveObjectPropsException();
                    }
                }
                else
                {
                    throw new global::Valraria.Data.MxFindObjectException();
                }
            }
            catch (COMException Ex)
            {
                throw new global::Valraria.Data.MxMaAccessComException(Ex.ToString());
            }
        }
        
        /// <summary>
        /// Updates a Valraria opportunity object and multiple object references into the database.<BR/> 
        /// </summary>
        /// <param name="pOpportunity">The opportunity object to be updated or inserted.</param>
        /// <param name="sProductStringToLog">A comma delimited string containing the Opportunity's products which should include that fractions of Opportunity products</param>
        /// <param name="sCategoryStringToLog">A comma delimited string containing the Opportunity's categories</param>
        /// <param name="sUdfStringToLog">A colon delimited string containing the Opportunity's UDFs</param>
        public void Update(Opportunity pOpportunity, string sProductStringToLog, string sCategoryStringToLog, string sUdfStringToLog)
        {
            Update(pOpportunity, sProductStringToLog, sCategoryStringToLog, sUdfStringToLog, true);
        }
        /// <summary>
        /// Updates a Valraria opportunity object and multiple object references into the database.<BR/> 
        /// </summary>
        /// <param name="pOpportunity">The opportunity object to be updated or inserted.</param>
        public void Update(Opportunity pOpportunity)
        {
            string sEmptyString = "";
            // Defaults to sending notification e-mail with empty product, category and UDF log
            // strings.
            Update(pOpportunity, sEmptyString, sEmptyString, sEmptyString, true);
        }
    }
}
