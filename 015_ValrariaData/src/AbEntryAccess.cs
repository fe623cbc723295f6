/*
 * Reads address-book entries (companies, individuals and contacts) through a COM account object
 * created by the host, and answers questions built on those reads. Each list read clears the one
 * shared account object and picks a selection path from how the search string starts: favourites,
 * an all-records list, or a filter on the four entry types plus the search's own filters. It then
 * walks the cursor with GetNext and closes it with EndSelect. ReadKeyList turns each row into a
 * key string, while ReadListFull builds typed entries with user-defined field values and access
 * flags; the other entry readers reach it through ReadList. Because every read resets and reuses
 * that one account object, calls on one instance must not interleave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Resources;
using System.Runtime.InteropServices;
using Valraria.SharedUtilities.Calculation;
using Valraria.SharedUtilities;

namespace Valraria.Data
{
    public partial class AbEntryAccess : MxAbAccess
    {
        private ConfigSettingAccess m_cfgSettingAccess;
        /// <summary>
        /// Null until ReadListFull, IsFullAccessGranted or IsReadAccessGranted first needs it; each
        /// of them creates it on demand and later calls reuse it.
        /// </summary>
        private EntityRightsAccess m_entityRightsAccess;
        private ColumnSetupAccess m_csAccess;
        /// <summary>
        /// The account cursor every list read in this class clears, filters, selects and walks. It
        /// is created once in the constructor and released only by ClearMaAccessObjects.
        /// </summary>
        private BridaTix.IAccount m_MaAcctObject;
        /// <summary>
        /// Created with the account object in the constructor and cleared and released together
        /// with it in ClearMaAccessObjects.
        /// </summary>
        private BridaTix.IRowLevelRights m_MaRowLevelRightsObject;

        public AbEntryAccess(BridaTix.IMaHost pMaHost, string sLoginString)
        {
            // Stays false until every step has succeeded. If any step throws, the finally block
            // disposes the base so that whatever InitAbFields acquired is not kept by a half-built
            // object; the exception still reaches the caller.
            bool isConstructed = false;
            try
            {
                InitAbFields(ref pMaHost, sLoginString);
                this.m_MaAcctObject = pMaHost.CreateObject(Resources.AccountOfAddressBook, sLoginString) as BridaTix.IAccount;
                // Uses the m_pMaHost and m_sLoginString fields rather than the parameters, so it
                // relies on them being set by this point, after InitAbFields has run.
                this.m_MaRowLevelRightsObject = m_pMaHost.CreateObject(Resources.RowLevelRights, this.m_sLoginString) as BridaTix.IRowLevelRights;
                m_cfgSettingAccess = null;
                m_entityRightsAccess = null;
                this.m_csAccess = null;
                isConstructed = true;
            }
            finally
            {
                if (!isConstructed)
                {
                    base.Dispose(true);
                }
            }
        }

        private void ClearMaAccessObjects()
        {
            // Each COM object is cleared before it is released. Any read method called after this
            // would reach released objects, so this must be the last use of the instance's
            // cursors.
            this.m_MaAcctObject.Clear();
            this.m_MaRowLevelRightsObject.Clear();
            MxAccess.ReleaseComObject(this.m_MaAcctObject);
            MxAccess.ReleaseComObject(this.m_MaRowLevelRightsObject);
        }

        public AbEntryList ReadList(string sSearchString, int iMaxRecords)
        {
            // An empty type-id list makes ReadListFull skip all user-defined field work. The
            // three-argument overload also passes false for the rights flag, so plain ReadList
            // results carry no full-read-access rights.
            ArrayList pUdfTypeIdList = new ArrayList();
            return this.ReadListFull(sSearchString, pUdfTypeIdList, iMaxRecords);
        }

        public AbEntryList ReadList(string sSearchString)
        {
            return this.ReadList(sSearchString, 0);
        }

        public AbEntryList ReadList()
        {
            return this.ReadList("", 0);
        }

        public ArrayList ReadKeyList(string sSearchString)
        {
            return this.ReadKeyList(sSearchString, 0);
        }

        public ArrayList ReadKeyList(string sSearchString, int iMaxRecords)
        {
            // Returns only key strings, one per selected row, without building entry objects,
            // user-defined fields or rights. sSearchString must not be null, because IndexOf is
            // called on it before any null check.
            ArrayList arrayList = new ArrayList();
            try
            {
                // Clear current selects.
                this.m_MaAcctObject.Clear();

                bool isAllRecords = false;
                bool isFavoriteOnly = false;
                // An IndexOf result of 0 means the search string begins with the marker. Either of
                // the two all-records markers chooses the list path.
                if (0 == sSearchString.IndexOf(Resources.SearchType_AllRecords) || 0 == sSearchString.IndexOf(Resources.SearchType_AllRecords_sl))
                {
                    isAllRecords = true;
                }
                if (0 == sSearchString.IndexOf(Resources.SearchType_FavoriteOnly))
                {
                    isFavoriteOnly = true;
                }

                // When both flags are set, the favourites branch wins because it is tested first.
                bool isSelected = false;
                if (isFavoriteOnly)
                {
                    // SetFilters applies the parsed search to the account object before the
                    // favourite select is given the list length that the same parsed object holds.
                    AbEntrySearchString asc = new AbEntrySearchString(this.m_pMaHost, this.m_sLoginString, sSearchString);
                    asc.SetFilters(ref this.m_MaAcctObject);
                    isSelected = this.m_MaAcctObject.SelectFromFavoriteList(asc.m_incListLength);
                    if (asc != null)
                        asc.Dispose();
                }
                else if (isAllRecords)
                {
                    AbEntrySearchString asc = new AbEntrySearchString(this.m_pMaHost, this.m_sLoginString, sSearchString);
                    asc.SetFilters(ref this.m_MaAcctObject);
                    isSelected = this.m_MaAcctObject.SelectWithList(asc.m_incList);
                    if (asc != null)
                        asc.Dispose();
                }
                else
                {
                    // The two Begin calls are matched by the two EndSelectFilter calls below.
                    // Between them the four entry types are admitted first and the search string's
                    // own filters are applied after that, so rows of any other record type are
                    // left out of this path.
                    this.m_MaAcctObject.BeginSelectFilter(true);
                    this.m_MaAcctObject.BeginSelectFilter(false);
                    this.m_MaAcctObject.SetFilterLike(Resources.Account_FieldName_EntryType, Resources.EntryType_Company, false, false);
                    this.m_MaAcctObject.SetFilterLike(Resources.Account_FieldName_EntryType, Resources.EntryType_Individual, false, false);
                    this.m_MaAcctObject.SetFilterLike(Resources.Account_FieldName_EntryType, Resources.EntryType_Contact, false, false);
                    this.m_MaAcctObject.SetFilterLike(Resources.Account_FieldName_EntryType, Resources.EntryType_Inactive_Contact, false, false);
                    this.m_MaAcctObject.EndSelectFilter();

                    AbEntrySearchString asc = new AbEntrySearchString(this.m_pMaHost, this.m_sLoginString, sSearchString);
                    // With an empty search string no extra filters are applied, so the select
                    // returns every row of the four entry types in the common sort order.
                    if (sSearchString != null && 0 < sSearchString.Length)
                    {
                        asc.SetFilters(ref this.m_MaAcctObject);
                        if (asc != null)
                            asc.Dispose();
                    }
                    this.m_MaAcctObject.EndSelectFilter();
                    this.m_MaAcctObject.SetSortOrder(Resources.Sort_AbEntry_Common);

                    // A search that names a partner client selects by partner instead, and then
                    // iMaxRecords is not passed on.
                    if (string.IsNullOrEmpty(asc.PartnerClientID))
                    {
                        isSelected = this.m_MaAcctObject.Select(iMaxRecords);
                    }
                    else
                    {
                        isSelected = this.m_MaAcctObject.SelectByPartner(asc.PartnerClientID, asc.PartnerContactNumber);
                    }
                }

                // When the select fails and the last event code is 2007, an empty list is
                // returned; any other code raises MxMaAccessReadException with the host's event
                // description. The do-while handles the row the cursor is already on before
                // calling GetNext.
                if (isSelected)
                {
                    MxKey mxKey = new MxKey();
                    do
                    {
                        if (0 == this.m_MaAcctObject.Record_Type.CompareTo(Resources.EntryType_Company))
                        {
                            mxKey.ObjectName = Resources.EntityName_Company;
                            // The key value joins the client id and contact number with the
                            // first-level delimiter. For example, client id "ABC" with contact
                            // number 3 gives "ABC", the delimiter, then "3", under the company
                            // entity name.
                            mxKey.Value = this.m_MaAcctObject.Client_Id.ToString() + Resources.FirstLevelDelim + Convert.ToString(this.m_MaAcctObject.Contact_Number);
                        }
                        else if (0 == this.m_MaAcctObject.Record_Type.CompareTo(Resources.EntryType_Individual))
                        {
                            mxKey.ObjectName = Resources.EntityName_Individual;
                            mxKey.Value = this.m_MaAcctObject.Client_Id.ToString() + Resources.FirstLevelDelim + Convert.ToString(this.m_MaAcctObject.Contact_Number);
                        }
                        else if (0 == this.m_MaAcctObject.Record_Type.CompareTo(Resources.EntryType_Contact) || 0 == this.m_MaAcctObject.Record_Type.CompareTo(Resources.EntryType_Inactive_Contact))
                        {
                            mxKey.ObjectName = Resources.EntityName_Contact;
                            mxKey.Value = this.m_MaAcctObject.Client_Id.ToString() + Resources.FirstLevelDelim + Convert.ToString(this.m_MaAcctObject.Contact_Number);
                        }
                        // ToString takes the key text, so the list holds strings and not the one
                        // MxKey reused for every row.
                        arrayList.Add(mxKey.ToString());
                    }
                    while (this.m_MaAcctObject.GetNext());
                    this.m_MaAcctObject.EndSelect();
                }
                else if (2007 != this.m_MaAcctObject.GetLastEventCode())
                    throw new MxMaAccessReadException(this.m_MaAcctObject.GetLastEventDesc());
            }
            catch (COMException ex)
            {
                // Only COM failures are wrapped, carrying the full text of the exception. The read
                // exception thrown above is not a COMException, so it passes through unchanged.
                throw new MxMaAccessComException(ex.ToString());
            }
            return arrayList;
        }

        public AbEntryList ReadListFull(string sSearchString, string sExtraCondition, ArrayList pUdfTypeIdList, bool readFullReadAccessValues, string sSortField, int iMaxRecords)
        {
            // Only the favourites path sets this from iMaxRecords and checks the count inside the
            // loop. The other paths pass the limit to Select or SelectByPartner instead.
            bool isUncapped = true;
            AbEntryList abEntryList = new AbEntryList();
            // Read once per call and used for every row: the user id for field labels and the
            // user's rights for the editable flags.
            User loggedInUserLight = this.GetLoggedInUserLight(this.m_sLoginString);
            if (this.m_entityRightsAccess == null)
            {
                this.m_entityRightsAccess = new EntityRightsAccess(this.m_pMaHost, this.m_sLoginString);
            }

            try
            {
                this.m_MaAcctObject.Clear();

                bool isAllRecords = false;
                bool isFavoriteOnly = false;
                if (0 == sSearchString.IndexOf(Resources.SearchType_AllRecords) || 0 == sSearchString.IndexOf(Resources.SearchType_AllRecords_sl))
                {
                    isAllRecords = true;
                }
                if (0 == sSearchString.IndexOf(Resources.SearchType_FavoriteOnly))
                {
                    isFavoriteOnly = true;
                }

                bool isSelected = false;
                if (isFavoriteOnly)
                {
                    // On this path -1 or less means no limit, and any other value is counted row
                    // by row. For example, iMaxRecords 5 keeps the first five rows the favourite
                    // select returns.
                    isUncapped = iMaxRecords <= -1;
                    AbEntrySearchString absEntrySearchString = new AbEntrySearchString(this.m_pMaHost, this.m_sLoginString, sSearchString);
                    absEntrySearchString.SetFilters(ref this.m_MaAcctObject);
                    isSelected = this.m_MaAcctObject.SelectFromFavoriteList(absEntrySearchString.m_incListLength);
                    if (absEntrySearchString != null)
                        absEntrySearchString.Dispose();
                }
                else if (isAllRecords)
                {
                    AbEntrySearchString absEntrySearchString = new AbEntrySearchString(this.m_pMaHost, this.m_sLoginString, sSearchString);
                    absEntrySearchString.SetFilters(ref this.m_MaAcctObject);
                    isSelected = this.m_MaAcctObject.SelectWithList(absEntrySearchString.m_incList);
                    if (absEntrySearchString != null)
                        absEntrySearchString.Dispose();
                }
                else
                {
                    this.m_MaAcctObject.BeginSelectFilter(true);
                    this.m_MaAcctObject.BeginSelectFilter(false);
                    this.m_MaAcctObject.SetFilterLike(Resources.Account_FieldName_EntryType, Resources.EntryType_Company, false, false);
                    this.m_MaAcctObject.SetFilterLike(Resources.Account_FieldName_EntryType, Resources.EntryType_Individual, false, false);
                    this.m_MaAcctObject.SetFilterLike(Resources.Account_FieldName_EntryType, Resources.EntryType_Contact, false, false);
                    this.m_MaAcctObject.SetFilterLike(Resources.Account_FieldName_EntryType, Resources.EntryType_Inactive_Contact, false, false);
                    this.m_MaAcctObject.EndSelectFilter();

                    AbEntrySearchString absEntrySearchString = new AbEntrySearchString(this.m_pMaHost, this.m_sLoginString, sSearchString);
                    if (sSearchString != null && 0 < sSearchString.Length)
                    {
                        absEntrySearchString.SetFilters(ref this.m_MaAcctObject);
                        if (absEntrySearchString != null)
                            absEntrySearchString.Dispose();
                    }

                    this.m_MaAcctObject.EndSelectFilter();

                    // The extra condition and a custom sort only affect this filtered path. The
                    // favourites and all-records paths ignore both sExtraCondition and sSortField.
                    if (!string.IsNullOrEmpty(sExtraCondition))
                    {
                        this.m_MaAcctObject.AddExtraCondition(sExtraCondition);
                    }
                    // An empty or null sort field falls back to the same common sort that
                    // ReadKeyList uses.
                    if (!string.IsNullOrEmpty(sSortField))
                    {
                        this.m_MaAcctObject.SetSortOrder(sSortField);
                    }
                    else
                    {
                        this.m_MaAcctObject.SetSortOrder(Resources.Sort_AbEntry_Common);
                    }

                    if (string.IsNullOrEmpty(absEntrySearchString.PartnerClientID))
                    {
                        isSelected = this.m_MaAcctObject.Select(iMaxRecords);
                    }
                    else
                    {
                        isSelected = this.m_MaAcctObject.SelectByPartner(absEntrySearchString.PartnerClientID, absEntrySearchString.PartnerContactNumber);
                    }
                }

                if (isSelected)
                {
                    Dictionary<string, MxFieldList> udfValuesByKey = null;
                    Dictionary<string, List<EntityRightsRecord>> rightsRecordsByKey = null;
                    // These stay empty when no type ids are given, in which case udfValuesByKey
                    // stays null and is passed to AssignUdfStrings as null for every row.
                    Dictionary<int, string> durationFields = new Dictionary<int, string>();
                    Dictionary<int, UdfDefinition> udfDefinitionsById = new Dictionary<int, UdfDefinition>();
                    DateTime now = this.GetCurrentDateTime();
                    // Drops the time of day so that all rows are compared against the same date.
                    // For example, 14:35 on a given day becomes 00:00 of that day.
                    now = new DateTime(now.Year, now.Month, now.Day);
                    // User-defined field values are fetched once for the whole selection, not row
                    // by row. ExpandDurationUdfs receives the empty mask list and dictionaries
                    // that GetUdfFromAccountCondition and AssignUdfStrings then use.
                    if (0 < pUdfTypeIdList.Count)
                    {
                        List<int> iFieldMasks = new List<int>();
                        UdfAccess udfAccess = new UdfAccess(this.m_pMaHost, this.m_sLoginString);
                        udfAccess.SetFieldNamesResource(this.fieldNamesResource);
                        udfAccess.SetAlternateFieldNamesResource(this.alternateFieldNamesResource);
                        udfAccess.m_oObjectCulture = this.m_oObjectCulture;
                        udfAccess.m_bPopulateFieldLabels = false;
                        this.ExpandDurationUdfs(udfAccess, new AbEntry().Key, TableID.AbEntry, pUdfTypeIdList, iFieldMasks, udfDefinitionsById, durationFields);
                        udfValuesByKey = udfAccess.GetUdfFromAccountCondition(this.m_MaAcctObject, iFieldMasks);
                    }
                    if (readFullReadAccessValues)
                    {
                        // Rights records are likewise read in one pass over the selection and
                        // later looked up per row by machine id and sequence number.
                        rightsRecordsByKey = this.m_entityRightsAccess.ReadAllEntityRightsRecords(this.m_MaAcctObject);
                    }
                    int rowCount = 0;
                    // Uses the address book set through SetOwnerAddressBook, and otherwise the one
                    // derived from the connection of this login.
                    string localDataPath = this.m_sOwnerAddressBook ?? MxAbObject.GetAddressBookKeyFromConnectionId(this.m_pMaHost, this.m_sLoginString);
                    do
                    {
                        // Checked before each row. A cancel keeps the entries already added, and
                        // EndSelect below still closes the cursor.
                        if (this._bReadViewCancelled)
                            break;
                        if (!isUncapped)
                        {
                            // The check comes before the increment, so with a cap of 2 the third
                            // pass breaks and two rows are kept.
                            if (rowCount >= iMaxRecords)
                                break;
                            else
                                ++rowCount;
                        }
                        // Stays null when the record type matches none of the three branches or
                        // ReadFromAccount returns false. Such a row is neither added to the list
                        // nor given rights.
                        AbEntry abEntry = null;
                        if (0 == this.m_MaAcctObject.Record_Type.CompareTo(Resources.EntryType_Company))
                        {
                            Company company = new Company(this.m_bPopulateFieldLabels);
                            company.SetFieldLabels(localDataPath, loggedInUserLight.UserId.ToString(), this.fieldNamesResource, null);
                            if (company.ReadFromAccount(this.m_MaAcctObject, true))
                            {
                                this.CopyAddressFields(company, false);
                                this.AssignUdfStrings(company, udfValuesByKey, durationFields, udfDefinitionsById, now);
                                // For companies and individuals, the account manager is locked
                                // only when the user cannot access the entry and a manager is
                                // already set. For example, no access with manager "X" locks the
                                // field, while no access with an empty manager leaves it editable.
                                // Territory is editable exactly when access is granted.
                                bool canAccessEntry = this.CanUserAccessEntry(loggedInUserLight, company);
                                int managerModifiable;
                                if (!canAccessEntry && !string.IsNullOrEmpty(company.AccountManager.m_sValue))
                                    managerModifiable = 0;
                                else
                                    managerModifiable = 1;
                                company.AccountManager.m_bModifiable = managerModifiable != 0;
                                company.Territory.m_bModifiable = canAccessEntry;
                                abEntryList.Add(company);
                                abEntry = company;
                            }
                        }
                        else if (0 == this.m_MaAcctObject.Record_Type.CompareTo(Resources.EntryType_Individual))
                        {
                            Individual individual = new Individual(this.m_bPopulateFieldLabels);
                            individual.SetFieldLabels(localDataPath, loggedInUserLight.UserId.ToString(), this.fieldNamesResource, null);
                            if (individual.ReadFromAccount(this.m_MaAcctObject, true))
                            {
                                this.CopyAddressFields(individual, false);
                                this.AssignUdfStrings(individual, udfValuesByKey, durationFields, udfDefinitionsById, now);
                                bool canAccessEntry = this.CanUserAccessEntry(loggedInUserLight, individual);
                                int managerModifiable;
                                if (!canAccessEntry && !string.IsNullOrEmpty(individual.AccountManager.m_sValue))
                                    managerModifiable = 0;
                                else
                                    managerModifiable = 1;
                                individual.AccountManager.m_bModifiable = managerModifiable != 0;
                                individual.Territory.m_bModifiable = canAccessEntry;
                                abEntryList.Add(individual);
                                abEntry = individual;
                            }
                        }
                        else if (0 == this.m_MaAcctObject.Record_Type.CompareTo(Resources.EntryType_Contact) || 0 == this.m_MaAcctObject.Record_Type.CompareTo(Resources.EntryType_Inactive_Contact))
                        {
                            Contact contact = new Contact(this.m_bPopulateFieldLabels);
                            contact.SetFieldLabels(localDataPath, loggedInUserLight.UserId.ToString(), this.fieldNamesResource, null);
                            if (contact.ReadFromAccount(this.m_MaAcctObject, true))
                            {
                                this.CopyAddressFields(contact, false);
                                this.AssignUdfStrings(contact, udfValuesByKey, durationFields, udfDefinitionsById, now);
                                int managerModifiable;
                                // Contacts use the user's sales-manager right in place of the
                                // per-entry access check, and their territory flag is left as
                                // ReadFromAccount set it.
                                if (!loggedInUserLight.Rights.SalesManager.Value && !string.IsNullOrEmpty(contact.AccountManager.m_sValue))
                                    managerModifiable = 0;
                                else
                                    managerModifiable = 1;
                                contact.AccountManager.m_bModifiable = managerModifiable != 0;
                                abEntryList.Add(contact);
                                abEntry = contact;
                            }
                        }
                        if (readFullReadAccessValues && abEntry != null)
                        {
                            List<EntityRightsRecord> rightsRecordsList = null;
                            // The rights map is keyed by data machine id and sequence number, not
                            // by client id. A row with no entry there gets a null list, and
                            // ReadEntityRightsRecords then works from the row's own privacy and
                            // owner fields.
                            string key = string.Concat(this.m_MaAcctObject.Data_Machine_Id, Resources.FirstLevelDelim, Convert.ToString(this.m_MaAcctObject.Sequence_Number));
                            if (rightsRecordsByKey.ContainsKey(key))
                                rightsRecordsList = rightsRecordsByKey[key];
                            abEntry.m_FullReadAccessRights = this.m_entityRightsAccess.ReadEntityRightsRecords(rightsRecordsList, 1, this.m_MaAcctObject.Data_Machine_Id, this.m_MaAcctObject.Sequence_Number, this.m_MaAcctObject.ReadPriv, this.m_MaAcctObject.ReadOnly_Id, this.m_MaAcctObject.Private, this.m_MaAcctObject.Owner_Id);
                        }
                    }
                    while (this.m_MaAcctObject.GetNext());
                    this.m_MaAcctObject.EndSelect();
                }
                else if (2007 != this.m_MaAcctObject.GetLastEventCode())
                    throw new MxMaAccessReadException(this.m_MaAcctObject.GetLastEventDesc());
            }
            catch (COMException ex)
            {
                throw new MxMaAccessComException(ex.ToString());
            }
            return abEntryList;
        }

        public AbEntryList ReadListFull(string sSearchString, string sExtraCondition, ArrayList pUdfTypeIdList, bool readFullReadAccessValues, int iMaxRecords)
        {
            // An empty sort field here falls back to the common sort order.
            return this.ReadListFull(sSearchString, sExtraCondition, pUdfTypeIdList, readFullReadAccessValues, "", iMaxRecords);
        }

        public AbEntryList ReadListFull(string sSearchString, ArrayList pUdfTypeIdList, bool readFullReadAccessValues, int iMaxRecords)
        {
            // No extra condition is added.
            return this.ReadListFull(sSearchString, null, pUdfTypeIdList, readFullReadAccessValues, iMaxRecords);
        }

        public AbEntryList ReadListFull(string sSearchString, ArrayList pUdfTypeIdList, int iMaxRecords)
        {
            // Full-read-access rights are not read.
            return this.ReadListFull(sSearchString, pUdfTypeIdList, false, iMaxRecords);
        }

        public CompanyList ReadCompanyOnlyList(string sSearchString, int iMaxRecords)
        {
            CompanyList companyList = new CompanyList();
            // BuildSearchCriteria narrows the search to companies, and each result is copied into
            // the typed list with an as cast.
            foreach (object entry in this.ReadList(this.BuildSearchCriteria(sSearchString, Resources.EntityName_Company), iMaxRecords))
                companyList.Add(entry as Company);
            return companyList;
        }

        public IndividualList ReadIndividualOnlyList(string sSearchString, int iMaxRecords)
        {
            IndividualList individualList = new IndividualList();
            // Same pattern as ReadCompanyOnlyList, narrowed to individuals.
            foreach (object entry in this.ReadList(this.BuildSearchCriteria(sSearchString, Resources.EntityName_Individual), iMaxRecords))
                individualList.Add(entry as Individual);
            return individualList;
        }

        public ContactList ReadContactOnlyList(string sSearchString, int iMaxRecords)
        {
            ContactList contactList = new ContactList();
            // Same pattern as ReadCompanyOnlyList, narrowed to contacts.
            foreach (object entry in this.ReadList(this.BuildSearchCriteria(sSearchString, Resources.EntityName_Contact), iMaxRecords))
                contactList.Add(entry as Contact);
            return contactList;
        }

        public NoteList ReadNoteList(string sAbEntryKey)
        {
            MxKey mxKey = new MxKey(sAbEntryKey);
            // Accepts company, individual, contact or note keys; any other kind throws
            // MxKeyTypeException before a helper is created. The helper inherits this object's
            // label flag and reads every record matching a KEY search on the entry, with no limit
            // passed, and is disposed before returning.
            if (!mxKey.IsForObject(Resources.EntityName_Company) && !mxKey.IsForObject(Resources.EntityName_Individual) && !mxKey.IsForObject(Resources.EntityName_Contact) && !mxKey.IsForObject(Resources.EntityName_Note))
                throw new MxKeyTypeException(sAbEntryKey);

            NoteAccess noteAccess = new NoteAccess(this.m_pMaHost, this.m_sLoginString);
            noteAccess.m_bPopulateFieldLabels = this.m_bPopulateFieldLabels;
            NoteList noteList = noteAccess.ReadList(MxSearchString.MakeKEY(sAbEntryKey), 0);
            noteAccess.Dispose();
            mxKey.Dispose();
            return noteList;
        }

        public NoteList ReadNoteList(AbEntry pAbEntry)
        {
            // The entry's key text is handed to the string overload, which applies the key-kind
            // check.
            string sAbEntryKey = pAbEntry.m_key.ToString();
            return this.ReadNoteList(sAbEntryKey);
        }

        public AddressList ReadAddressList(string sAbEntryKey)
        {
            MxKey mxKey = new MxKey(sAbEntryKey);
            // Same key check and delegation as ReadNoteList, here to AddressAccess.
            if (!mxKey.IsForObject(Resources.EntityName_Company) && !mxKey.IsForObject(Resources.EntityName_Individual) && !mxKey.IsForObject(Resources.EntityName_Contact) && !mxKey.IsForObject(Resources.EntityName_Note))
                throw new MxKeyTypeException(sAbEntryKey);

            AddressAccess addressAccess = new AddressAccess(this.m_pMaHost, this.m_sLoginString);
            addressAccess.m_bPopulateFieldLabels = this.m_bPopulateFieldLabels;
            AddressList addressList = addressAccess.ReadList(MxSearchString.MakeKEY(sAbEntryKey), 0);
            addressAccess.Dispose();
            mxKey.Dispose();
            return addressList;
        }

        public AddressList ReadAddressList(AbEntry pAbEntry)
        {
            string sAbEntryKey = pAbEntry.m_key.ToString();
            return this.ReadAddressList(sAbEntryKey);
        }

        public OpportunityList ReadOpportunityList(string sAbEntryKey)
        {
            MxKey mxKey = new MxKey(sAbEntryKey);
            // Same key check and delegation as ReadNoteList, here to OpportunityAccess.
            if (!mxKey.IsForObject(Resources.EntityName_Company) && !mxKey.IsForObject(Resources.EntityName_Individual) && !mxKey.IsForObject(Resources.EntityName_Contact) && !mxKey.IsForObject(Resources.EntityName_Note))
                throw new MxKeyTypeException(sAbEntryKey);

            OpportunityAccess opportunityAccess = new OpportunityAccess(this.m_pMaHost, this.m_sLoginString);
            opportunityAccess.m_bPopulateFieldLabels = this.m_bPopulateFieldLabels;
            OpportunityList opportunityList = opportunityAccess.ReadList(MxSearchString.MakeKEY(sAbEntryKey), 0);
            opportunityAccess.Dispose();
            mxKey.Dispose();
            return opportunityList;
        }

        public OpportunityList ReadOpportunityList(AbEntry pAbEntry)
        {
            string sAbEntryKey = pAbEntry.m_key.ToString();
            return this.ReadOpportunityList(sAbEntryKey);
        }

        public TaskList ReadTaskList(string sAbEntryKey)
        {
            MxKey mxKey = new MxKey(sAbEntryKey);
            // Same key check and delegation as ReadNoteList, here to TaskAccess.
            if (!mxKey.IsForObject(Resources.EntityName_Company) && !mxKey.IsForObject(Resources.EntityName_Individual) && !mxKey.IsForObject(Resources.EntityName_Contact) && !mxKey.IsForObject(Resources.EntityName_Note))
                throw new MxKeyTypeException(sAbEntryKey);

            TaskAccess taskAccess = new TaskAccess(this.m_pMaHost, this.m_sLoginString);
            taskAccess.m_bPopulateFieldLabels = this.m_bPopulateFieldLabels;
            TaskList taskList = taskAccess.ReadList(MxSearchString.MakeKEY(sAbEntryKey), 0);
            taskAccess.Dispose();
            mxKey.Dispose();
            return taskList;
        }

        public TaskList ReadTaskList(AbEntry pAbEntry)
        {
            string sAbEntryKey = pAbEntry.m_key.ToString();
            return this.ReadTaskList(sAbEntryKey);
        }

        public DocumentList ReadDocumentList(string sAbEntryKey)
        {
            MxKey mxKey = new MxKey(sAbEntryKey);
            // Same key check and delegation as ReadNoteList, here to DocumentAccess.
            if (!mxKey.IsForObject(Resources.EntityName_Company) && !mxKey.IsForObject(Resources.EntityName_Individual) && !mxKey.IsForObject(Resources.EntityName_Contact) && !mxKey.IsForObject(Resources.EntityName_Note))
                throw new MxKeyTypeException(sAbEntryKey);

            DocumentAccess documentAccess = new DocumentAccess(this.m_pMaHost, this.m_sLoginString);
            documentAccess.m_bPopulateFieldLabels = this.m_bPopulateFieldLabels;
            DocumentList documentList = documentAccess.ReadList(MxSearchString.MakeKEY(sAbEntryKey), 0);
            documentAccess.Dispose();
            mxKey.Dispose();
            return documentList;
        }

        public DocumentList ReadDocumentList(AbEntry pAbEntry)
        {
            string sAbEntryKey = pAbEntry.m_key.ToString();
            return this.ReadDocumentList(sAbEntryKey);
        }

        public CSCaseList ReadCSCaseList(string sAbEntryKey)
        {
            MxKey mxKey = new MxKey(sAbEntryKey);
            // Same key check and delegation as ReadNoteList, here to CSCaseAccess.
            if (!mxKey.IsForObject(Resources.EntityName_Company) && !mxKey.IsForObject(Resources.EntityName_Individual) && !mxKey.IsForObject(Resources.EntityName_Contact) && !mxKey.IsForObject(Resources.EntityName_Note))
                throw new MxKeyTypeException(sAbEntryKey);

            CSCaseAccess csCaseAccess = new CSCaseAccess(this.m_pMaHost, this.m_sLoginString);
            csCaseAccess.m_bPopulateFieldLabels = this.m_bPopulateFieldLabels;
            CSCaseList csCaseList = csCaseAccess.ReadList(MxSearchString.MakeKEY(sAbEntryKey), 0);
            csCaseAccess.Dispose();
            mxKey.Dispose();
            return csCaseList;
        }

        public CSCaseList ReadCSCaseList(AbEntry pAbEntry)
        {
            string sAbEntryKey = pAbEntry.m_key.ToString();
            return this.ReadCSCaseList(sAbEntryKey);
        }

        public void RefreshMandatoryFieldProperty(AbEntry pAbEntry)
        {
            // Delegates to the entry, which recomputes its own mandatory-field state.
            pAbEntry.CheckMandatoryFields();
        }

        public bool IsFullAccessGranted(string sAbEntryKey)
        {
            if (this.m_entityRightsAccess == null)
            {
                this.m_entityRightsAccess = new EntityRightsAccess(this.m_pMaHost, this.m_sLoginString);
            }

            bool fullAccess = false;

            string loginUserId = this.GetLoggedInUserId();

            bool hasReadAccess = false;
            // CheckUserAccessRights fills both flags through ref. Only the full-access flag is
            // returned here, so read-only access alone gives false.
            this.m_entityRightsAccess.CheckUserAccessRights(sAbEntryKey, User.GetUserKeyFromId(loginUserId), ref fullAccess, ref hasReadAccess);

            return fullAccess;
        }

        public bool IsReadAccessGranted(string sAbEntryKey)
        {
            if (this.m_entityRightsAccess == null)
            {
                this.m_entityRightsAccess = new EntityRightsAccess(this.m_pMaHost, this.m_sLoginString);
            }

            bool ret = false;

            string loginUserId = this.GetLoggedInUserId();

            bool fullAccess = false;
            bool hasReadAccess = false;
            // Full access counts as read access, so the result is true when either flag is set and
            // false only when both are false.
            this.m_entityRightsAccess.CheckUserAccessRights(sAbEntryKey, User.GetUserKeyFromId(loginUserId), ref fullAccess, ref hasReadAccess);

            if (fullAccess)
            {
                ret = true;
            }
            else if (hasReadAccess)
            {
                ret = true;
            }
            else
            {
                ret = false;
            }

            return ret;
        }

        public string GetAbEntryCustomString(string strID, string OwnerAddressBookKey, string OwnerAddressBookUserId)
        {
            ResourceManager resourceManager = new ResourceManager(Resources.AbEntryCustomStringsBaseName, this.GetType().Assembly);
            NameValueCollection customStrings = MxAbObject.GetCustomizedSharedStrings(OwnerAddressBookKey, OwnerAddressBookUserId);
            string customString;
            // A value from the address book's customized shared strings overrides the assembly
            // resource. The resource is looked up only when no custom value exists, and
            // ResourceManager.GetString gives null when neither has the id.
            if (customStrings[strID] != null)
            {
                customString = customStrings[strID];
            }
            else
            {
                customString = resourceManager.GetString(strID);
            }
            return customString;
        }

        public AbEntryList ReadPartnerList(string sParentKey, ref Hashtable arrDescriptions)
        {
            // Partners are links of type 1 in ReadLinkedList's numbering.
            return this.ReadLinkedList(sParentKey, 1, ref arrDescriptions);
        }

        public AbEntryList ReadPartnerList(Opportunity pOpportunity, ref Hashtable arrDescriptions)
        {
            string sParentKey = pOpportunity.m_key.ToString();
            return this.ReadPartnerList(sParentKey, ref arrDescriptions);
        }

        public AbEntryList ReadPartnerList(AbEntry pAbEntry, ref Hashtable arrDescriptions)
        {
            string sParentKey = pAbEntry.m_key.ToString();
            return this.ReadPartnerList(sParentKey, ref arrDescriptions);
        }
        // Set by a list view to stop a running read between two rows.
        internal bool _bReadViewCancelled;
        // Whether the search strings given to this object may use the alias operators; a caller
        // that builds a plain quoted key list turns it off.
        internal bool m_bCanUseAliasOperator = true;
        // The address book the entries read are labelled for (SetOwnerAddressBook); null for the
        // address book of the login.
        private string m_sOwnerAddressBook;

        /// <summary>Makes the entries read label their fields for the address book sOwnerAddressBook.</summary>
        internal void SetOwnerAddressBook(string sOwnerAddressBook)
        {
            // An empty string is stored as null, so the ?? in ReadListFull falls back to the
            // address book of the connection.
            this.m_sOwnerAddressBook = string.IsNullOrEmpty(sOwnerAddressBook) ? null : sOwnerAddressBook;
        }

        /// <summary>
        /// The entries linked to the record sParentKey by links of linkType (1 partners, 2
        /// competitors; the numbering of CreateLink), with each link's description in
        /// arrDescriptions under the entry's key. An entry no longer found is left out.
        /// </summary>
        public AbEntryList ReadLinkedList(string sParentKey, int linkType, ref Hashtable arrDescriptions)
        {
            MxKey parentKey = new MxKey(sParentKey);
            bool keyIsForOpp = parentKey.IsForObject(ar.coe(19326));
            // Maps the caller's link type to the value stored on the link object. Type 1 gives 20
            // when the parent key is for the object named by that resource and 23 otherwise; type
            // 2 gives 8 for any parent; any other value gives -84.
            int opplinkType = 1 == linkType ? (keyIsForOpp ? 20 : 23) : (2 == linkType ? 8 : -84);
            // The caller's table is always emptied, even when no links are found, so it never
            // keeps descriptions from an earlier call.
            if (arrDescriptions == null)
                arrDescriptions = new Hashtable();
            arrDescriptions.Clear();
            List<string> keys = new List<string>();
            Dictionary<string, string> descriptions = new Dictionary<string, string>();
            BridaTix.IOppLink oppLink = this.m_pMaHost.CreateObject(ar.coe(82891), this.m_sLoginString) as BridaTix.IOppLink;
            oppLink.Clear();
            oppLink.Opp_Id = parentKey.Value1;
            // The parent key's second value must parse as an integer; otherwise Convert.ToInt32
            // throws before any select runs.
            oppLink.Opp_Number = Convert.ToInt32(parentKey.Value2);
            oppLink.Type = opplinkType;
            if (oppLink.Select(0))
            {
                do
                {
                    // Deduplicates links to the same client id and contact number, so the first
                    // link's description is the one kept.
                    string sId = oppLink.Client_Id + ":" + Convert.ToString(oppLink.Contact_Number);
                    if (!descriptions.ContainsKey(sId))
                    {
                        descriptions.Add(sId, oppLink.Description);
                        MxKey key = new MxKey();
                        key.ObjectName = MxKey.CON_KEY;
                        key.Value = oppLink.Client_Id + MxKey.DELIM + Convert.ToString(oppLink.Contact_Number);
                        keys.Add(key.ToString());
                    }
                } while (oppLink.GetNext());
                oppLink.EndSelect();
            }
            // Released whether or not the select found rows.
            MxAccess.ReleaseComObject(oppLink);
            // With no links, an empty list is returned without building a LIST search from no
            // keys.
            if (0 == keys.Count)
                return new AbEntryList();
            // All linked entries are read in one ReadList call. A key whose entry no longer exists
            // simply yields no entry, so it gets no description.
            AbEntryList entries = this.ReadList(MxSearchString.MakeLIST(keys), 0);
            // The descriptions are keyed by each entry's own key.
            foreach (AbEntry entry in entries)
            {
                // Rebuilds the same "id:number" form used when collecting, so each found entry is
                // matched to its link's description and stored under the entry's full key.
                string sId = entry.ClientId.m_sValue + ":" + Convert.ToString(entry.ContactNumber.m_iValue);
                if (descriptions.ContainsKey(sId) && !arrDescriptions.ContainsKey(entry.m_key.ToString()))
                    arrDescriptions.Add(entry.m_key.ToString(), descriptions[sId]);
            }
            return entries;
        }

        /// <summary>
        /// The key object name of the record the id and number name: that of the address-book
        /// entry (company, individual or contact), else of the opportunity, else of the case;
        /// "" for none of them.
        /// </summary>
        public string GetAbEntryType(string sClientId, int iContactNumber)
        {
            if (string.IsNullOrEmpty(sClientId))
                return ""; // a library template's letter row: linked to no entry
            // Address-book entries are tried first, limited to one row. Then the object named by
            // the first resource is tried with id and number, and then the one named by the second
            // resource with the id alone; the first match wins.
            AbEntryList entries = this.ReadList(MxSearchString.MakeKEY(AbEntry.ToAbEntryKey(sClientId, iContactNumber)), 1);
            if (0 < entries.Count)
                return entries[0].m_key.ObjectName;
            string sType = "";
            BridaTix.IOpportunity opp = this.m_pMaHost.CreateObject(ar.coe(19326), this.m_sLoginString) as BridaTix.IOpportunity;
            opp.Clear();
            opp.Opp_Id = sClientId;
            opp.Opp_Number = iContactNumber;
            if (opp.Select(1))
            {
                sType = ar.coe(19326);
                opp.EndSelect();
            }
            // Released whether or not the select found a row.
            MxAccess.ReleaseComObject(opp);
            if (0 < sType.Length)
                return sType;
            BridaTix.ICSCase csCase = this.m_pMaHost.CreateObject(ar.coe(19219), this.m_sLoginString) as BridaTix.ICSCase;
            csCase.Clear();
            csCase.Case_Id = sClientId;
            // The contact number plays no part in this last lookup, so any record with the client
            // id as its case id matches.
            if (csCase.Select(1))
            {
                sType = ar.coe(19219);
                csCase.EndSelect();
            }
            MxAccess.ReleaseComObject(csCase);
            return sType;
        }

        /// <summary>
        /// Records an activity scheduled with the entry of the id and number: a lead among them
        /// gets its last contact date set.
        /// </summary>
        internal void AddLeadEntityRelation(string sClientId, int iContactNumber)
        {
            string sKey = AbEntry.ToAbEntryKey(sClientId, iContactNumber);
            // Reads at most one entry. An unknown key or a lead status of 0 leaves the last
            // contact date untouched.
            AbEntryList entries = this.ReadList(MxSearchString.MakeKEY(sKey), 1);
            if (0 < entries.Count && 0 != entries[0].LeadStatus.m_iValue)
                this.UpdateLastContactDate(sKey, false);
        }
        /// <summary>
        /// The value of a dashboard metric over the entries the saved search selects, as
        /// "metricID||Value|v|": v is their number (COUNT), the average (AVERAGE) or the sum (any
        /// other function) of primaryField, or empty for an unknown search. With groupBy, v is
        /// that of the first group in the order of sortBy (sortOrder 0 ascending).
        /// </summary>
        public string GetSearchMetricValue(string metricID, string savedSearchToUse, string function, string primaryField, string groupBy, string sortBy, int sortOrder)
        {
            string sValue = "";
            // An empty groupBy is passed as null, with no row limit and no display fields, so in
            // the ungrouped case the value comes only from the table's "Total" property.
            DataTable table = this.GetSearchMetricValueForListControl(savedSearchToUse, function, primaryField,
                                                                      string.IsNullOrEmpty(groupBy) ? null : groupBy, 0, "", sortBy, sortOrder);
            if (!string.IsNullOrEmpty(groupBy))
            {
                // After SortAndCut, row 0 is the first group in the requested order and column 1
                // holds its aggregated value. Invariant culture keeps the decimal point fixed, so
                // 2.5 gives "m1||Value|2.5|" for metricID "m1".
                if (0 < table.Rows.Count)
                    sValue = Convert.ToString(table.Rows[0][1], System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (table.ExtendedProperties.ContainsKey("Total"))
            {
                sValue = Convert.ToString(table.ExtendedProperties["Total"], System.Globalization.CultureInfo.InvariantCulture);
            }
            // An unknown search, or an empty grouped table, leaves sValue empty. For metricID "m1"
            // that gives "m1||Value||".
            return metricID + "||Value|" + sValue + "|";
        }

        /// <summary>
        /// At most numberOfRows rows (0: all) of the entries the saved search selects, sorted by
        /// sortBy (sortOrder 0 ascending). With groupBy: one row per value of groupBy with the
        /// primaryField of its entries counted (COUNT), averaged (AVERAGE) or summed (any other
        /// function). Without: one row per entry of the fields (',' or ';' separated); the
        /// function's value over all entries is kept in the table's "Total" property. Columns are
        /// named by the fields; an unknown search gives an empty table.
        /// </summary>
        public DataTable GetSearchMetricValueForListControl(string savedSearchToUse, string function, string primaryField, string groupBy, int numberOfRows, string fields, string sortBy, int sortOrder)
        {
            DataTable table = new DataTable();
            SearchCatalogAccess searchCatalogAccess = new SearchCatalogAccess(this.m_pMaHost, this.m_sLoginString);
            // The name of the saved search is resolved to its catalog key, and an unknown name
            // returns the empty table before any entries are read.
            string sCatalogKey = searchCatalogAccess.ReadSearchCatalogKey(savedSearchToUse);
            if (string.IsNullOrEmpty(sCatalogKey))
                return table;
            // Reads every entry the stored search selects, with no limit passed. numberOfRows is
            // applied only afterwards by SortAndCut.
            AbEntryList entries = this.ReadList(searchCatalogAccess.ReadFullSearchString(sCatalogKey), 0);
            if (!string.IsNullOrEmpty(groupBy))
            {
                table.Columns.Add(groupBy, typeof(string));
                // DataTable column names must differ, so the value column takes groupBy plus a
                // trailing space when primaryField is empty or equals groupBy. For example,
                // groupBy "City" with no primaryField gives the columns "City" and "City ".
                table.Columns.Add(string.IsNullOrEmpty(primaryField) || primaryField == groupBy ? groupBy + " " : primaryField, typeof(double));
                Dictionary<string, List<double>> groups = new Dictionary<string, List<double>>();
                foreach (AbEntry entry in entries)
                {
                    string sGroup = ReadFieldText(entry, groupBy);
                    if (!groups.ContainsKey(sGroup))
                        groups.Add(sGroup, new List<double>());
                    groups[sGroup].Add(ReadFieldNumber(entry, primaryField));
                }
                // Builds one row per distinct group text with its list aggregated by
                // AggregateMetric; the order of rows is left to SortAndCut.
                foreach (KeyValuePair<string, List<double>> group in groups)
                    table.Rows.Add(group.Key, AggregateMetric(function, group.Value));
            }
            else
            {
                // Empty pieces are dropped, so "Name,,City;" gives two fields. A repeated field
                // gets extra trailing spaces until its column name is unique, as with "Name,Name"
                // giving "Name" and "Name ", and column i always matches fieldList[i].
                string[] fieldList = (fields ?? "").Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string field in fieldList)
                {
                    string sColumn = field;
                    while (table.Columns.Contains(sColumn))
                        sColumn = sColumn + " ";
                    table.Columns.Add(sColumn, typeof(string));
                }
                List<double> values = new List<double>();
                foreach (AbEntry entry in entries)
                {
                    DataRow row = table.NewRow();
                    for (int i = 0; i < fieldList.Length; i++)
                        row[i] = ReadFieldText(entry, fieldList[i]);
                    table.Rows.Add(row);
                    // The number for primaryField is collected for every entry, whether or not it
                    // is shown as a column.
                    values.Add(ReadFieldNumber(entry, primaryField));
                }
                // Computed over every entry before SortAndCut trims rows, so the total still
                // covers entries that numberOfRows leaves out.
                table.ExtendedProperties["Total"] = AggregateMetric(function, values);
            }
            return SortAndCut(table, sortBy, sortOrder, numberOfRows);
        }
        // The entry kinds a user-defined field of the address book applies to: bits of its client
        // type (1 company, 2 individual, 4 contact; 4096 marks the lead variant of the same kinds).
        private const int UDF_CLIENT_TYPE_COMPANY = 1;
        private const int UDF_CLIENT_TYPE_INDIVIDUAL = 2;
        private const int UDF_CLIENT_TYPE_CONTACT = 4;

        /// <summary>Whether the user-defined field applies to companies.</summary>
        public static bool UdfDefinitionAppliesToCompany(UdfDefinition definition)
        {
            // Tests only the company bit. For example, ClientType 5 (1 plus 4) applies to
            // companies and contacts but not individuals, and 4097 (4096 plus 1) still counts as a
            // company here.
            return 0 != (definition.ClientType & UDF_CLIENT_TYPE_COMPANY);
        }

        /// <summary>Whether the user-defined field applies to individuals.</summary>
        public static bool UdfDefinitionAppliesToIndividual(UdfDefinition definition)
        {
            // Tests only the individual bit: ClientType 6 (2 plus 4) gives true, while 5 gives
            // false.
            return 0 != (definition.ClientType & UDF_CLIENT_TYPE_INDIVIDUAL);
        }

        /// <summary>Whether the user-defined field applies to contacts.</summary>
        public static bool UdfDefinitionAppliesToContact(UdfDefinition definition)
        {
            // Tests only the contact bit: ClientType 4 or 6 gives true, while 3 gives false.
            return 0 != (definition.ClientType & UDF_CLIENT_TYPE_CONTACT);
        }
    }
}
