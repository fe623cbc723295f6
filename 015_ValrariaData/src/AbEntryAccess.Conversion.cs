namespace Valraria.Data {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.Mail;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.Web;
    using BridaTix;

    /// <summary>
    /// Ab Entry Access Class
    /// </summary>
    public partial class AbEntryAccess : MxAbAccess {
        // <summary>
        // Set Default Entry
        // </summary>
        // <param name="pDefaultEntry">
        // The p Default Entry.
        // </param>
        // <param name="sUserKey">
        // The s User Key.
        // </param>
        public void SetDefaultEntry(DefaultEntry pDefaultEntry, string sUserKey) {
            // The cast to EntityRights makes the null argument pick the overload that takes a
            // rights object, so this form sets the default entry with no rights and the given user
            // key.
            this.SetDefaultEntry(pDefaultEntry, (EntityRights)null, sUserKey);
        }

        /// <summary>
        /// Read Ab Entry Key From Ids
        /// </summary>
        /// <param name="dataMachineId">
        /// The data Machine Id.
        /// </param>
        /// <param name="sequenceNumber">
        /// The sequence Number.
        /// </param>
        public string ReadAbEntryKeyFromIds(long dataMachineId, long sequenceNumber) {
            MxKey pKey;
            string key = "";
            try {
                // Clear resets the shared account object, so fields set by an earlier call do not
                // carry over into this lookup by data machine id and sequence number.
                this.m_MaAcctObject.Clear();
                // Convert.ToUInt32 throws OverflowException for an id below zero or above
                // UInt32.MaxValue, and the catch below turns that into an empty key; an id within
                // range is then cast to int for the row field.
                this.m_MaAcctObject.Data_Machine_Id = (int)Convert.ToUInt32(dataMachineId);
                this.m_MaAcctObject.Sequence_Number = (int)Convert.ToUInt32(sequenceNumber);
                // A key is built only when Select(1) finds a row; when no row matches, the method
                // returns an empty string instead of throwing.
                if (this.m_MaAcctObject.Select(1)) {
                    pKey = new MxKey();
                    // The record type decides which table name the key carries: the company and
                    // individual entry types map to their own tables, the two event types share
                    // TABLEEXTERNALACCTENTRY, and every other type, including an unknown one,
                    // falls through to TABLECONTACT.
                    if (this.m_MaAcctObject.Record_Type.CompareTo(Resources.EntryType_Company) == 0) {
                        pKey.ObjectName = TABLECOMPANY;
                    }
                    else if (this.m_MaAcctObject.Record_Type.CompareTo(Resources.EntryType_Individual) == 0) {
                        pKey.ObjectName = TABLEINDIVIDUAL;
                    }
                    else if ((this.m_MaAcctObject.Record_Type.CompareTo(TYPEEVENTCONTACT) == 0) ||
                             (this.m_MaAcctObject.Record_Type.CompareTo(TYPEEVENTSPONSOR) == 0)) {
                        pKey.ObjectName = TABLEEXTERNALACCTENTRY;
                    }
                    else {
                        pKey.ObjectName = TABLECONTACT;
                    }
                    // The key value joins the client id and contact number with
                    // MxKey.SEPARATOR_KEY; for example client id "C42" and contact number 3 give
                    // "C42" + SEPARATOR_KEY + "3", which the methods below read back as Value1 and
                    // Value2.
                    pKey.Value = this.m_MaAcctObject.Client_Id + MxKey.SEPARATOR_KEY +
                                 System.Convert.ToString(this.m_MaAcctObject.Contact_Number);
                    key = pKey.ToString();
                    // EndSelect runs only after the key has been formed from the fields of the
                    // selected row.
                    this.m_MaAcctObject.EndSelect();
                }
                else {
                    key = "";
                }
            }
            catch (Exception) {
                // Any failure, such as a null record type or an id out of range, ends up here, so
                // callers test for "" rather than catch an exception.
                key = "";
            }
            return key;
        }

        /// <summary>
        /// Change External Password
        /// </summary>
        /// <param name="sAbEntryKey">
        /// The s Ab Entry Key.
        /// </param>
        /// <param name="sOldPassword">
        /// The s Old Password.
        /// </param>
        /// <param name="sNewPassword">
        /// The s New Password.
        /// </param>
        public void ChangeExternalPassword(string sAbEntryKey, string sOldPassword, string sNewPassword) {
            IDetail mPDetail;
            // The key must name an external account entry, a company, an individual or a contact;
            // any other table makes the method throw MxKeyTypeException before any row is read.
            MxKey pAbEntryKey = new MxKey(sAbEntryKey);
            if (!pAbEntryKey.IsForObject(TABLEEXTERNALACCTENTRY) &&
                !pAbEntryKey.IsForObject(TABLECOMPANY) &&
                !pAbEntryKey.IsForObject(TABLEINDIVIDUAL) &&
                !pAbEntryKey.IsForObject(TABLECONTACT)) {
                throw new MxKeyTypeException(sAbEntryKey);
            }
            // Value1 is used as the client id and Value2 as the contact number; Convert.ToInt32
            // throws FormatException when Value2 is not numeric, and nothing here catches it.
            string sClientId = pAbEntryKey.Value1;
            int iContactNumber = Convert.ToInt32(pAbEntryKey.Value2);

            // One detail object serves every lookup below, and Clear before each one resets the
            // fields set by the previous lookup.
            mPDetail = this.m_pMaHost.CreateObject(MaxTable.ipDetails, this.m_sLoginString) as IDetail;
            mPDetail.Clear();
            // The first check requires a type 60035 detail row for this client and contact whose
            // AlphaNumericCol is not empty; a missing row and an empty column both throw
            // MxExistsExternalAccountException, so no password row is touched without it.
            mPDetail.Type_Id = 60035;
            mPDetail.Code_Id = 0;
            mPDetail.Client_Id = sClientId;
            mPDetail.Contact_Number = iContactNumber;
            if (mPDetail.Select(1)) {
                if (mPDetail.AlphaNumericCol.Length == 0) {
                    // this user is does not have an external account
                    throw new MxExistsExternalAccountException();
                }
                mPDetail.EndSelect();
            } else {
                throw new MxExistsExternalAccountException();
            }

            mPDetail.Clear();
            // The password value itself is kept in AlphaNumericCol of the type 60036 detail row
            // for the same client and contact.
            mPDetail.Type_Id = 60036;
            mPDetail.Code_Id = 0;
            mPDetail.Client_Id = sClientId;
            mPDetail.Contact_Number = iContactNumber;
            if (mPDetail.Select(1)) {
                // Both sides are upper-cased before the comparison, so the match ignores case; for
                // example an old value "abc" matches a stored "ABC". sOldPassword must not be null
                // here or below, since ToUpper and Length are called on it.
                if (sOldPassword.ToUpper().CompareTo(mPDetail.AlphaNumericCol.ToUpper()) == 0) {
                    // change password
                    mPDetail.AlphaNumericCol = sNewPassword.ToUpper();
                    // A failed Update ends the selection before throwing
                    // MxChangePasswordException, so the row is not left selected.
                    if (!mPDetail.Update()) {
                        mPDetail.EndSelect();
                        throw new MxChangePasswordException();
                    }
                    mPDetail.EndSelect();
                } else {
                    // A mismatch with the stored value throws
                    // MxChangePasswordOldPasswordCorrectException and leaves the row unchanged.
                    throw new MxChangePasswordOldPasswordCorrectException();
                }
            } else {
                // With no type 60036 row yet, only an empty old password is accepted and the row
                // is created by Insert; a non-empty old password throws the same exception as a
                // mismatch.
                if (sOldPassword.Length == 0) {
                    // Clear resets the object after the failed Select, and the key fields are set
                    // again before the new row is built for Insert.
                    mPDetail.Clear();
                    mPDetail.Type_Id = 60036;
                    mPDetail.Code_Id = 0;
                    mPDetail.Client_Id = sClientId;
                    mPDetail.Contact_Number = iContactNumber;
                    mPDetail.AlphaNumericCol = sNewPassword.ToUpper();
                    if (!mPDetail.Insert()) {
                        throw new MxChangePasswordException();
                    }
                } else {
                    throw new MxChangePasswordOldPasswordCorrectException();
                }
            }

            // The detail object created above is cleared and released once the password has been
            // set or created.
            mPDetail.Clear();
            MxAccess.ReleaseComObject(mPDetail);
        }

        /// <summary>
        /// Read Duplicate Ab Entry List
        /// </summary>
        /// <param name="pAbEntry">
        /// The p Ab Entry.
        /// </param>
        /// <param name="sEmailAddress2">
        /// The s Email Address2.
        /// </param>
        /// <param name="sEmailAddress3">
        /// The s Email Address3.
        /// </param>
        /// <param name="sIsResultSetBasedOnPartialMatchesOnly">
        /// The s Is Result Set Based On Partial Matches Only.
        /// </param>
        public AbEntryList ReadDuplicateAbEntryList(AbEntry pAbEntry, string sEmailAddress2, string sEmailAddress3,
                                                    ref string sIsResultSetBasedOnPartialMatchesOnly) {
            AbEntryList pAbEntryList;
            string s = String.Empty;
            string sEmai2 = String.Empty;
            string sEmail3 = String.Empty;
            string sClientId = String.Empty;
            string sPhoneDest = String.Empty;

            // check company list flag
            pAbEntryList = new AbEntryList();
            // The out flag is a string, bool.FalseString or bool.TrueString; it stays "False"
            // unless the result comes from the partial-match pass.
            sIsResultSetBasedOnPartialMatchesOnly = bool.FalseString;
            bool bExactTryOnly = false;
            bool bFuzzyTryMore = false;
            string sExactTryOn = "";
            // bExactTryOnly receives whether duplicate checking is on and bFuzzyTryMore whether
            // partial matches may be tried; with checking off the empty list is returned at once
            // and no search runs.
            this.ReadAttributeDuplicateCheckList(ref bExactTryOnly, ref bFuzzyTryMore, ref sExactTryOn);
            if (bExactTryOnly == false) return pAbEntryList;

            // check filter conditions
            this.BuildFilterConditionStringOfDuplicateDetection(ref s, ref sEmai2, ref sEmail3);
            sPhoneDest = "";
            // When the entry already has a client id, sPhoneDest becomes a not-equal condition on
            // it, which GetDuplicateSearchStrings adds to every search so an existing entry is not
            // reported as its own duplicate; an entry without a client id gets no such condition.
            if (pAbEntry.ClientId.m_sValue.Length > 0) {
                sClientId = pAbEntry.ClientId.m_sValue;
                sPhoneDest = MxSearchString.MakeNEQ(MxSearchString.sReservedWordReturnsPhones, sClientId);
            }
            List<string> lSearchStringList;
            HashSet<string> hHashMapToEliminateDuplicateInSearchStrings;
            lSearchStringList = this.GetExactMatchSearchStrings(pAbEntry, sEmailAddress2, sEmailAddress3, s, sEmai2,
                                                                sEmail3, sPhoneDest);
            // Exact searches run only if at least one checking list had a field the entry fills;
            // with none, the exact pass is skipped but the partial pass may still run.
            if (lSearchStringList.Count > 0) {
                hHashMapToEliminateDuplicateInSearchStrings = new HashSet<string>();
                // RetrievePrivateEntries is switched on for the searches and back off after the
                // loop, so the setting does not carry over into later reads on the shared account
                // object.
                this.m_MaAcctObject.RetrievePrivateEntries(true);
                foreach (string sSearchString in lSearchStringList) {
                    foreach (AbEntry pAbEntry1 in this.ReadList(sSearchString, 0)) {
                        // An entry found by more than one search string is added once, keyed by
                        // its Key; for example when two lists both match entry K, K appears once,
                        // at the place where it was first found.
                        if (!hHashMapToEliminateDuplicateInSearchStrings.Contains(pAbEntry1.Key)) {
                            hHashMapToEliminateDuplicateInSearchStrings.Add(pAbEntry1.Key);
                            pAbEntryList.Add(pAbEntry1);
                        }
                    }
                }
                this.m_MaAcctObject.RetrievePrivateEntries(false);
            }

            // The partial pass runs only when the exact pass found nothing and the rule allows
            // partial matches; a single exact match skips it entirely.
            if ((0 == pAbEntryList.Count) && bFuzzyTryMore) {
                List<string> pListWithStringValueOfMatches;
                pListWithStringValueOfMatches = this.GetFuzzyMatchSearchStrings(pAbEntry, sEmailAddress2, sEmailAddress3, s,
                                                                                sEmai2, sEmail3, sPhoneDest);
                // No partial search strings means the entry fills none of the listed fields, so
                // the empty list is returned with the flag still "False".
                if (0 == pListWithStringValueOfMatches.Count) return pAbEntryList;

                // A fresh set is enough here, because the exact pass added nothing to the list.
                hHashMapToEliminateDuplicateInSearchStrings = new HashSet<string>();
                this.m_MaAcctObject.RetrievePrivateEntries(true);
                foreach (string sFuzzyMatch in pListWithStringValueOfMatches) {
                    foreach (AbEntry pAbEntry2 in this.ReadList(sFuzzyMatch, 0)) {
                        if (!hHashMapToEliminateDuplicateInSearchStrings.Contains(pAbEntry2.Key)) {
                            hHashMapToEliminateDuplicateInSearchStrings.Add(pAbEntry2.Key);
                            pAbEntryList.Add(pAbEntry2);
                        }
                    }
                }
                this.m_MaAcctObject.RetrievePrivateEntries(false);

                // The flag becomes "True" only when the partial searches found something; an empty
                // partial result leaves it "False".
                if (0 < pAbEntryList.Count) {
                    sIsResultSetBasedOnPartialMatchesOnly = bool.TrueString;
                }
            }
            return pAbEntryList;
        }

        /// <summary>
        /// Is Adding Duplicates Allowed For Logged In User
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times",
            Justification = "Checked For Return Values and Exceptions")]
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsAddingDuplicatesAllowedForLoggedInUser() {
            string sLoggedInUser = this.GetLoggedInUserId();
            bool bDuplicateCheckingEnabled = false;
            bool bFuzzyTryMore = false;
            string sEntityGroupId = "";
            // The override id comes back as "0" when no user or group may add duplicates, as
            // ReadAttributeDuplicateCheckList sets it.
            this.ReadAttributeDuplicateCheckList(ref bDuplicateCheckingEnabled, ref bFuzzyTryMore, ref sEntityGroupId);
            String sNoGroupId = "0";
            // With checking off or no override set, anyone may add duplicates.
            if (!bDuplicateCheckingEnabled || sEntityGroupId.CompareTo(sNoGroupId) == 0) return true;

            GroupList pUserGroupsList = this.GetGroupListForLoggedInUser(this.m_sLoginString);
            // The override id may name the user or one of the user's groups; the user id is
            // compared first, and only then each group in the list read above.
            if (sEntityGroupId.CompareTo(sLoggedInUser) == 0) return true;

            // The enumerator walk visits each group once and returns true at the first
            // InternalGroupId whose string form equals the override; for example an override "17"
            // matches a group whose id prints as "17". An empty group list falls through to false.
            IEnumerator pEnumerator = pUserGroupsList.GetEnumerator();
            if (pEnumerator.MoveNext()) {
                while (true) {
                    Group pGroup = pEnumerator.Current as Group;
                    if (sEntityGroupId.CompareTo(pGroup.InternalGroupId.ToString()) == 0) return true;
                    if (!pEnumerator.MoveNext()) break;
                }
            }
            // No match with the user or any of the user's groups means the user may not add
            // duplicates.
            return false;
        }

        /// <summary>
        /// Convert Contact To Individual
        /// </summary>
        /// <param name="contactEntryKey">
        /// The contact Entry Key.
        /// </param>
        /// <param name="usingAddress">
        /// The using Address.
        /// </param>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times",
            Justification = "Checked For Return Values and Exceptions")]
        public string ConvertContactToIndividual(string contactEntryKey, [MarshalAs(UnmanagedType.U1)] bool usingAddress) {
            // The key is split before its type is checked; Value1 is the contact's client id and
            // Value2 its contact number.
            MxKey pKey = new MxKey(contactEntryKey);
            string sClientId = pKey.Value1;
            int iContactNumber = Convert.ToInt32(pKey.Value2);

            string sNewIndividualsClientId = null;
            // The || stops at a non-contact key, so CreateIndividualRecordFromContact runs only
            // for contact keys; a wrong key type and a failed creation both throw
            // MxKeyTypeException. On success sNewIndividualsClientId holds the client id used for
            // the new individual.
            if (!pKey.IsForObject(TABLECONTACT) ||
                !this.CreateIndividualRecordFromContact(sClientId, iContactNumber, ref sNewIndividualsClientId,
                                                        usingAddress)) {
                throw new MxKeyTypeException(contactEntryKey);
            }

            IDetail pIDetail;
            // One detail object is shared by every detail copy below and by the custom child copy,
            // and is released near the end.
            pIDetail = this.m_pMaHost.CreateObject(MaxTable.ipDetails, this.m_sLoginString) as IDetail;

            // Each of these calls copies the detail rows of one type id from the contact (its
            // client id and contact number) to the new client id with contact number 0; each
            // passes true as its last argument.
            this.CopyOfSpecialRecordHppData(58850,
                                                           sClientId,
                                                           iContactNumber,
                                                           sNewIndividualsClientId,
                                                           0,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(58852,
                                                           sClientId,
                                                           iContactNumber,
                                                           sNewIndividualsClientId,
                                                           0,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(58853,
                                                           sClientId,
                                                           iContactNumber,
                                                           sNewIndividualsClientId,
                                                           0,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(58851,
                                                           sClientId,
                                                           iContactNumber,
                                                           sNewIndividualsClientId,
                                                           0,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(60030,
                                                           sClientId,
                                                           iContactNumber,
                                                           sNewIndividualsClientId,
                                                           0,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(60031,
                                                           sClientId,
                                                           iContactNumber,
                                                           sNewIndividualsClientId,
                                                           0,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(57798,
                                                           sClientId,
                                                           iContactNumber,
                                                           sNewIndividualsClientId,
                                                           0,
                                                           pIDetail, true);

            // Type 59900 is read from contact number 0 under the contact's client id, not from the
            // contact's own number.
            this.CopyOfSpecialRecordHppData(59900,
                                                           sClientId,
                                                           0,
                                                           sNewIndividualsClientId,
                                                           0,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(58854,
                                                           sClientId,
                                                           iContactNumber,
                                                           sNewIndividualsClientId,
                                                           0,
                                                           pIDetail, true);

            // The Hpk copy takes no type id and is called with the same source and target as the
            // detail copies.
            this.CopyOfSpecialRecordHpkData(
                sClientId,
                iContactNumber,
                sNewIndividualsClientId,
                0,
                pIDetail, true);

            IOppLink pIOppLink;
            INotes pINotes;
            ILetters pILetters;
            // One OppLink object is shared by the opportunity link and case link copies.
            pIOppLink = this.m_pMaHost.CreateObject(MaxTable.ipOppLinks, this.m_sLoginString) as IOppLink;

            this.CopyOfSpecialRecordOpportunityOppLink(sClientId,
                                                     iContactNumber,
                                                     sNewIndividualsClientId,
                                                     0,
                                                     pIOppLink, true);

            this.CopyOfSpecialRecordCaseOppLink(sClientId,
                                       iContactNumber,
                                       sNewIndividualsClientId,
                                       0,
                                       pIOppLink, true);

            // The notes and letters objects stay alive after their own copies because
            // CopyOfSpecialRecordCustomChild takes them again below.
            pINotes = this.m_pMaHost.CreateObject(MaxTable.ipNotes, this.m_sLoginString) as INotes;
            this.CopyOfSpecialRecordNotes(sClientId,
                                                iContactNumber,
                                                sNewIndividualsClientId,
                                                0,
                                                pINotes, true);

            pILetters = this.m_pMaHost.CreateObject(MaxTable.ipLetters, this.m_sLoginString) as ILetters;
            this.CopyOfSpecialRecordLetters(sClientId,
                                                  iContactNumber,
                                                  sNewIndividualsClientId,
                                                  0,
                                                  pILetters, true);

            // The new individual's key pairs the new client id with LOWEST_NUMBER, and
            // iNewContactNumber is that number parsed back from Value2; for example a new client
            // id "N7" gives "N7" + SEPARATOR_KEY + LOWEST_NUMBER.
            MxKey pNewContactKey = new MxKey();
            pNewContactKey.ObjectName = TABLEINDIVIDUAL;
            pNewContactKey.Value = sNewIndividualsClientId + MxKey.SEPARATOR_KEY + LOWEST_NUMBER;
            int iNewContactNumber = Convert.ToInt32(pNewContactKey.Value2);
            IAppointments pIAppointments;
            IHotList pIHotList;
            pIAppointments = this.m_pMaHost.CreateObject(MaxTable.ipAppointments, this.m_sLoginString) as IAppointments;

            // Besides the client ids and numbers, the appointment copy receives the new key as a
            // string and false as its last argument.
            this.CopyOfSpecialRecordAppointments(sClientId,
                                                       iContactNumber,
                                                       sNewIndividualsClientId,
                                                       0,
                                                       pNewContactKey.ToString(), pIAppointments, false);

            pIHotList = this.m_pMaHost.CreateObject(MaxTable.ipHotList, this.m_sLoginString) as IHotList;
            this.CopyOfSpecialRecordHotList(sClientId,
                                                    iContactNumber,
                                                    sNewIndividualsClientId,
                                                    0,
                                                    pIHotList);

            // The contact's sync records are pointed at the new individual before the contact row
            // is deleted, because GetSyncRecId reads the record ids through both keys and gives ""
            // for a record it cannot find.
            this.AddNewRecordToSynchData(contactEntryKey,
                                         pNewContactKey.ToString(),
                                         pNewContactKey.Value1,
                                         iNewContactNumber,
                                         false, true);

            ICustomChild pCustomChildOfIndividualRecordsOnly;
            ICustomChild pCustomChildOfCompanyRecordOnly;
            // Two custom child objects are created and passed side by side to
            // CopyOfSpecialRecordCustomChild together with the detail, notes and letters objects
            // created above.
            pCustomChildOfIndividualRecordsOnly = this.m_pMaHost.CreateObject(MaxTable.ipCustomChild, this.m_sLoginString) as ICustomChild;
            pCustomChildOfCompanyRecordOnly = this.m_pMaHost.CreateObject(MaxTable.ipCustomChild, this.m_sLoginString) as ICustomChild;

            this.CopyOfSpecialRecordCustomChild(sClientId, iContactNumber, sNewIndividualsClientId, 0,
                                                       pCustomChildOfIndividualRecordsOnly,
                                                       pCustomChildOfCompanyRecordOnly,
                                                       pIDetail, pINotes, pILetters, true);

            // Runs after AddNewRecordToSynchData, so it deletes only the entity sync records that
            // still carry the contact's old id; it also needs the contact row, which is deleted
            // just below.
            this.RemoveRecordFromSynchData(pKey.ToString(), pNewContactKey.ToString(), true);

            // The contact's own account row is deleted last, after everything has been copied from
            // it; a row that can no longer be selected is skipped without error.
            this.m_MaAcctObject.Clear();
            this.m_MaAcctObject.Client_Id = sClientId;
            this.m_MaAcctObject.Contact_Number = iContactNumber;

            if (this.m_MaAcctObject.Select(1)) {
                this.m_MaAcctObject.Delete();
            }

            // Each COM object created in this method is released here; the shared account object
            // is not.
            MxAccess.ReleaseComObject(pIDetail);
            MxAccess.ReleaseComObject(pIOppLink);
            MxAccess.ReleaseComObject(pINotes);
            MxAccess.ReleaseComObject(pILetters);
            MxAccess.ReleaseComObject(pIAppointments);
            MxAccess.ReleaseComObject(pIHotList);
            MxAccess.ReleaseComObject(pCustomChildOfIndividualRecordsOnly);
            MxAccess.ReleaseComObject(pCustomChildOfCompanyRecordOnly);

            // update formula udf values
            UdfAccess pUdfAccess = new UdfAccess(this.m_pMaHost, this.m_sLoginString);
            // Formula UDFs are recalculated for the new key once the conversion is complete, with
            // an empty ArrayList as the second argument.
            pUdfAccess.CalculateAffectedFormulaUDFs(pNewContactKey.ToString(), new ArrayList());

            // Returns the new individual's key string, the same value passed to the appointment
            // copy and the sync calls.
            return pNewContactKey.ToString();
        }

        /// <summary>
        /// Convert Individual To Company And Contact
        /// </summary>
        /// <param name="individualEntryKey">
        /// The individual Entry Key.
        /// </param>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times",
            Justification = "Checked For Return Values and Exceptions")]
        public string ConvertIndividualToCompanyAndContact(string individualEntryKey) {
            MxKey pKey = new MxKey(individualEntryKey);

            // Only an individual key is accepted; any other type throws MxKeyTypeException.
            if (!pKey.IsForObject(TABLEINDIVIDUAL)) {
                throw new MxKeyTypeException(individualEntryKey);
            }
            string sClientId = null;
            int iContactNumber = 0;
            // After the type check above, only CreateCompanyContactRecordFromIndividual can fail
            // here, and its failure returns null instead of throwing. On success sClientId holds
            // the client id of the new keys built below and iContactNumber the number of the new
            // contact under it.
            if (!pKey.IsForObject(TABLEINDIVIDUAL) ||
                !this.CreateCompanyContactRecordFromIndividual(pKey.Value1, ref sClientId, ref iContactNumber)) {
                return null;
            }
            IDetail pIDetail;
            pIDetail = this.m_pMaHost.CreateObject(MaxTable.ipDetails, this.m_sLoginString) as IDetail;

            // The individual's rows are read from its client id with contact number 0 and copied
            // to the new contact, sClientId with iContactNumber.
            this.CopyOfSpecialRecordHppData(58850,
                                                           pKey.Value1,
                                                           0,
                                                           sClientId,
                                                           iContactNumber,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(58852,
                                                           pKey.Value1,
                                                           0,
                                                           sClientId,
                                                           iContactNumber,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(58853,
                                                           pKey.Value1,
                                                           0,
                                                           sClientId,
                                                           iContactNumber,
                                                           pIDetail, true);

            // Type 58851 is copied twice: first to the new contact with false as the last
            // argument, then to contact number 0 under sClientId with true; type 59900 below goes
            // only to contact number 0.
            this.CopyOfSpecialRecordHppData(58851,
                                                           pKey.Value1,
                                                           0,
                                                           sClientId,
                                                           iContactNumber,
                                                           pIDetail, false);

            this.CopyOfSpecialRecordHppData(58851,
                                                           pKey.Value1,
                                                           0,
                                                           sClientId,
                                                           0,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(60030,
                                                           pKey.Value1,
                                                           0,
                                                           sClientId,
                                                           iContactNumber,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(60031,
                                                           pKey.Value1,
                                                           0,
                                                           sClientId,
                                                           iContactNumber,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(57798,
                                                           pKey.Value1,
                                                           0,
                                                           sClientId,
                                                           iContactNumber,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(59900,
                                                           pKey.Value1,
                                                           0,
                                                           sClientId,
                                                           0,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(58854,
                                                           pKey.Value1,
                                                           0,
                                                           sClientId,
                                                           iContactNumber,
                                                           pIDetail, true);

            // The Hpk copy uses the same source and target as the detail copies above.
            this.CopyOfSpecialRecordHpkData(pKey.Value1,
                                                                  0,
                                                                  sClientId,
                                                                  iContactNumber,
                                                                  pIDetail, true);

            IOppLink pIOppLink;
            INotes pINotes;
            ILetters pILetters;
            // One OppLink object is shared by the link copies here and by the opportunity, case
            // and account row copies further down.
            pIOppLink = this.m_pMaHost.CreateObject(MaxTable.ipOppLinks, this.m_sLoginString) as IOppLink;

            this.CopyOfSpecialRecordOpportunityOppLink(pKey.Value1,
                                                     0,
                                                     sClientId,
                                                     iContactNumber,
                                                     pIOppLink, true);
            this.CopyOfSpecialRecordCaseOppLink(pKey.Value1,
                                       0,
                                       sClientId,
                                       iContactNumber,
                                       pIOppLink, true);

            pINotes = this.m_pMaHost.CreateObject(MaxTable.ipNotes, this.m_sLoginString) as INotes;
            this.CopyOfSpecialRecordNotes(pKey.Value1,
                                                0,
                                                sClientId,
                                                iContactNumber,
                                                pINotes, true);

            pILetters = this.m_pMaHost.CreateObject(MaxTable.ipLetters, this.m_sLoginString) as ILetters;
            this.CopyOfSpecialRecordLetters(pKey.Value1,
                                                  0,
                                                  sClientId,
                                                  iContactNumber,
                                                  pILetters, true);

            // The two custom child objects are reused later by the opportunity, case and account
            // row copies.
            var pCustomChildOfIndividualRecordsOnly = this.m_pMaHost.CreateObject(MaxTable.ipCustomChild, this.m_sLoginString) as ICustomChild;

            var pCustomChildOfCompanyRecordOnly = this.m_pMaHost.CreateObject(MaxTable.ipCustomChild, this.m_sLoginString) as ICustomChild;

            this.CopyOfSpecialRecordCustomChild(pKey.Value1, 0, sClientId, iContactNumber,
                                                       pCustomChildOfIndividualRecordsOnly,
                                                       pCustomChildOfCompanyRecordOnly,
                                                       pIDetail, pINotes, pILetters, true);

            // Two keys are built from sClientId: the company key with LOWEST_NUMBER and the
            // contact key with iContactNumber; for example client "N7" and contact number 2 give a
            // company key ending in LOWEST_NUMBER and a contact key "N7" + SEPARATOR_KEY + "2".
            MxKey pNewCompanyKey = new MxKey();
            pNewCompanyKey.ObjectName = TABLECOMPANY;
            pNewCompanyKey.Value = sClientId + MxKey.SEPARATOR_KEY + LOWEST_NUMBER;

            IAppointments pIAppointments;
            IHotList pIHotList;
            ICSCase pISCaseWithNoParentRecord;
            IOpportunityTbl pIOpportunityTblWithNoParentRecord;

            MxKey pNewContactKey = new MxKey();
            pNewContactKey.ObjectName = TABLECONTACT;
            pNewContactKey.Value = sClientId + MxKey.SEPARATOR_KEY + Convert.ToString(iContactNumber);

            pIAppointments = this.m_pMaHost.CreateObject(MaxTable.ipAppointments, this.m_sLoginString) as IAppointments;
            pIHotList = this.m_pMaHost.CreateObject(MaxTable.ipHotList, this.m_sLoginString) as IHotList;

            // The sync target is computed from pNewCompanyKey.Value1 and iContactNumber, that is
            // the new contact record, while the old id comes from the individual's key.
            this.AddNewRecordToSynchData(individualEntryKey,
                                         pNewCompanyKey.ToString(),
                                         pNewCompanyKey.Value1,
                                         iContactNumber, false, true);

            // Opportunities and cases are copied with an empty string as the fourth argument,
            // where ConvertIndividualToContact passes the target's client id, and they receive all
            // the shared objects created so far.
            pIOpportunityTblWithNoParentRecord = this.m_pMaHost.CreateObject(MaxTable.ipOpportunityTbl, this.m_sLoginString) as IOpportunityTbl;

            this.CopyOfSpecialRecordOpportunities(pKey.Value1,
                                                          0,
                                                          sClientId,
                                                          "",
                                                          iContactNumber,
                                                          pIOpportunityTblWithNoParentRecord,
                                                          pIOppLink,
                                                          pIDetail,
                                                          pINotes,
                                                          pILetters,
                                                          pIAppointments,
                                                          pIHotList,
                                                          pCustomChildOfIndividualRecordsOnly,
                                                          pCustomChildOfCompanyRecordOnly, true);

            pISCaseWithNoParentRecord = this.m_pMaHost.CreateObject(MaxTable.ipSCase, this.m_sLoginString) as ICSCase;

            this.CopyOfSpecialRecordCases(pKey.Value1,
                                                            0,
                                                            sClientId,
                                                            "",
                                                            iContactNumber,
                                                            pISCaseWithNoParentRecord,
                                                            pIOppLink,
                                                            pIDetail,
                                                            pINotes,
                                                            pILetters,
                                                            pIAppointments,
                                                            pIHotList,
                                                            pCustomChildOfIndividualRecordsOnly,
                                                            pCustomChildOfCompanyRecordOnly,
                                                            true);

            // Deletes the entity sync records that still name the individual after the repointing
            // above, while the individual's row still exists.
            this.RemoveRecordFromSynchData(pKey.ToString(), pNewContactKey.ToString(), true);

            // Appointments receive the new company key string besides the contact's client id and
            // number; hot list entries go to the new contact.
            this.CopyOfSpecialRecordAppointments(pKey.Value1,
                                                       0,
                                                       sClientId,
                                                       iContactNumber,
                                                       pNewCompanyKey.ToString(), pIAppointments, false);

            this.CopyOfSpecialRecordHotList(pKey.Value1,
                                                    0,
                                                    sClientId,
                                                    iContactNumber,
                                                    pIHotList);

            IAccount pIAccount;
            // The account table is walked under the individual's client id, with contact number 0
            // set inside a sub-filter and a maximum value set on the contact number for the
            // individual list type; each row found is copied to sClientId by CopyContactRecords.
            pIAccount = this.m_pMaHost.CreateObject(MaxTable.ipAccount, this.m_sLoginString) as IAccount;
            pIAccount.Clear();
            pIAccount.Client_Id = pKey.Value1;
            pIAccount.SubFilterStart(true, true);

            pIAccount.Contact_Number = 0;
            pIAccount.SubFilterEnd();


            pIAccount.SetMaxValue(MxForContact.s_contact_number, MxForRelatedListType.s_Individual, false);
            if (pIAccount.Select(0)) {
                do {
                    // retrieve the contact number
                    int newContactNumber = -1;
                    this.CopyContactRecords(pIAccount.Client_Id,
                                                                           pIAccount.Contact_Number,
                                                                           sClientId,
                                                                           ref newContactNumber,
                                                                           pIDetail,
                                                                           this.m_MaRowLevelRightsObject,
                                                                           pIOppLink,
                                                                           pINotes,
                                                                           pILetters,
                                                                           pIAppointments,
                                                                           pIHotList,
                                                                           pIOpportunityTblWithNoParentRecord,
                                                                           pISCaseWithNoParentRecord,
                                                                           pCustomChildOfIndividualRecordsOnly,
                                                                           pCustomChildOfCompanyRecordOnly, true);
                }
                while (pIAccount.GetNext());
                // EndSelect runs only when Select found rows.
                pIAccount.EndSelect();
            }

            MxAccess.ReleaseComObject(pIAccount);

            // The individual's own account row, contact number 0 under its client id, is deleted
            // after everything has been copied from it.
            this.m_MaAcctObject.Clear();
            this.m_MaAcctObject.Client_Id = pKey.Value1;
            this.m_MaAcctObject.Contact_Number = 0;
            if (this.m_MaAcctObject.Select(1)) {
                this.m_MaAcctObject.Delete();
            }

            MxAccess.ReleaseComObject(pIDetail);
            MxAccess.ReleaseComObject(pIOppLink);
            MxAccess.ReleaseComObject(pINotes);
            MxAccess.ReleaseComObject(pILetters);
            MxAccess.ReleaseComObject(pIAppointments);
            MxAccess.ReleaseComObject(pIHotList);
            MxAccess.ReleaseComObject(pIOpportunityTblWithNoParentRecord);
            MxAccess.ReleaseComObject(pISCaseWithNoParentRecord);
            // Here the shared m_MaRowLevelRightsObject field, which was passed to
            // CopyContactRecords, is released too; ConvertIndividualToContact creates and releases
            // a rights object of its own instead.
            MxAccess.ReleaseComObject(this.m_MaRowLevelRightsObject);
            MxAccess.ReleaseComObject(pCustomChildOfIndividualRecordsOnly);
            MxAccess.ReleaseComObject(pCustomChildOfCompanyRecordOnly);

            // update formula udf values
            UdfAccess pUdfAccess = new UdfAccess(this.m_pMaHost, this.m_sLoginString);

            // Both the recalculation and the return value use the company key, not the contact
            // key.
            pUdfAccess.CalculateAffectedFormulaUDFs(pNewCompanyKey.ToString(), new ArrayList());

            return pNewCompanyKey.ToString();
        }

        /// <summary>
        /// Convert Individual To Contact
        /// </summary>
        /// <param name="individualEntryKey">
        /// The individual Entry Key.
        /// </param>
        /// <param name="CompanyEntryKey">
        /// The Company Entry Key.
        /// </param>
        /// <param name="copyaddress">
        /// The copy address.
        /// </param>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times",
            Justification = "Checked For Return Values and Exceptions")]
        public string ConvertIndividualToContact(string individualEntryKey, string CompanyEntryKey, [MarshalAs(UnmanagedType.U1)] bool copyaddress) {
            int iContactNumber = 0;
            MxKey pKey = new MxKey(individualEntryKey);

            // The entry being converted must be an individual.
            if (!pKey.IsForObject(TABLEINDIVIDUAL)) {
                throw new MxKeyTypeException(individualEntryKey);
            }

            MxKey pCompanyKey = new MxKey(CompanyEntryKey);

            // The target may be a company key or another individual key; anything else throws
            // MxKeyTypeException.
            if (pCompanyKey.IsForObject(TABLECOMPANY) == false) {
                if (pCompanyKey.IsForObject(TABLEINDIVIDUAL) == false) {
                    throw new MxKeyTypeException(CompanyEntryKey);
                }
            }

            if (!pKey.IsForObject(TABLEINDIVIDUAL)) return null;
            // A failed CreateContactRecordFromIndividual returns null; on success iContactNumber
            // holds the new contact's number under the target's client id.
            if (this.CreateContactRecordFromIndividual(pKey.Value1, pCompanyKey.Value1, ref iContactNumber) == false) return null;

            // sClientId is the target's client id, so every copy below lands on the new contact
            // under that client.
            string sClientId = pCompanyKey.Value1;

            IDetail pIDetail;
            pIDetail = this.m_pMaHost.CreateObject(MaxTable.ipDetails, this.m_sLoginString) as IDetail;

            this.CopyOfSpecialRecordHppData(58850,
                                                           pKey.Value1,
                                                           0,
                                                           sClientId,
                                                           iContactNumber,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(58852,
                                                           pKey.Value1,
                                                           0,
                                                           sClientId,
                                                           iContactNumber,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(58853,
                                                           pKey.Value1,
                                                           0,
                                                           sClientId,
                                                           iContactNumber,
                                                           pIDetail, true);

            // As in ConvertIndividualToCompanyAndContact, type 58851 goes once to the new contact
            // with false and once to contact number 0 of the target with true, and type 59900 goes
            // only to contact number 0.
            this.CopyOfSpecialRecordHppData(58851,
                                                           pKey.Value1,
                                                           0,
                                                           sClientId,
                                                           iContactNumber,
                                                           pIDetail, false);

            this.CopyOfSpecialRecordHppData(58851,
                                                           pKey.Value1,
                                                           0,
                                                           sClientId,
                                                           0,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(60030,
                                                           pKey.Value1,
                                                           0,
                                                           sClientId,
                                                           iContactNumber,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(60031,
                                                           pKey.Value1,
                                                           0,
                                                           sClientId,
                                                           iContactNumber,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(57798,
                                                           pKey.Value1,
                                                           0,
                                                           sClientId,
                                                           iContactNumber,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(59900,
                                                           pKey.Value1,
                                                           0,
                                                           sClientId,
                                                           0,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHppData(58854,
                                                           pKey.Value1,
                                                           0,
                                                           sClientId,
                                                           iContactNumber,
                                                           pIDetail, true);

            this.CopyOfSpecialRecordHpkData(
                pKey.Value1,
                0,
                sClientId,
                iContactNumber,
                pIDetail, true);

            IOppLink pIOppLink;
            INotes pINotes;
            ILetters pILetters;
            pIOppLink = this.m_pMaHost.CreateObject(MaxTable.ipOppLinks, this.m_sLoginString) as IOppLink;

            this.CopyOfSpecialRecordOpportunityOppLink(pKey.Value1,
                                                     0,
                                                     sClientId,
                                                     iContactNumber,
                                                     pIOppLink, true);

            this.CopyOfSpecialRecordCaseOppLink(pKey.Value1,
                                       0,
                                       sClientId,
                                       iContactNumber,
                                       pIOppLink, true);

            pINotes = this.m_pMaHost.CreateObject(MaxTable.ipNotes, this.m_sLoginString) as INotes;
            this.CopyOfSpecialRecordNotes(pKey.Value1,
                                                0,
                                                sClientId,
                                                iContactNumber,
                                                pINotes, true);

            pILetters = this.m_pMaHost.CreateObject(MaxTable.ipLetters, this.m_sLoginString) as ILetters;
            this.CopyOfSpecialRecordLetters(pKey.Value1,
                                                  0,
                                                  sClientId,
                                                  iContactNumber,
                                                  pILetters, true);

            IAppointments pIAppointments;
            IHotList pIHotList;
            pIAppointments = this.m_pMaHost.CreateObject(MaxTable.ipAppointments, this.m_sLoginString) as IAppointments;
            pIHotList = this.m_pMaHost.CreateObject(MaxTable.ipHotList, this.m_sLoginString) as IHotList;

            ICustomChild pCustomChildOfIndividualRecordsOnly;
            ICustomChild pCustomChildOfCompanyRecordOnly;
            pCustomChildOfIndividualRecordsOnly = this.m_pMaHost.CreateObject(MaxTable.ipCustomChild, this.m_sLoginString) as ICustomChild;
            pCustomChildOfCompanyRecordOnly = this.m_pMaHost.CreateObject(MaxTable.ipCustomChild, this.m_sLoginString) as ICustomChild;

            this.CopyOfSpecialRecordCustomChild(pKey.Value1, 0, sClientId, iContactNumber,
                                                       pCustomChildOfIndividualRecordsOnly,
                                                       pCustomChildOfCompanyRecordOnly,
                                                       pIDetail, pINotes, pILetters, true);

            ICSCase pISCaseWithNoParentRecord;
            IOpportunityTbl pIOpportunityTblWithNoParentRecord;
            pIOpportunityTblWithNoParentRecord = this.m_pMaHost.CreateObject(MaxTable.ipOpportunityTbl, this.m_sLoginString) as IOpportunityTbl;
            // The target's client id is passed as the fourth argument here, where
            // ConvertIndividualToCompanyAndContact passes an empty string.
            this.CopyOfSpecialRecordOpportunities(pKey.Value1,
                                                          0,
                                                          sClientId,
                                                          pCompanyKey.Value1.ToString(),
                                                          iContactNumber,
                                                          pIOpportunityTblWithNoParentRecord,
                                                          pIOppLink,
                                                          pIDetail,
                                                          pINotes,
                                                          pILetters,
                                                          pIAppointments,
                                                          pIHotList,
                                                          pCustomChildOfIndividualRecordsOnly,
                                                          pCustomChildOfCompanyRecordOnly, true);

            pISCaseWithNoParentRecord = this.m_pMaHost.CreateObject(MaxTable.ipSCase, this.m_sLoginString) as ICSCase;

            this.CopyOfSpecialRecordCases(pKey.Value1,
                                                            0,
                                                            sClientId,
                                                            pCompanyKey.Value1.ToString(),
                                                            iContactNumber,
                                                            pISCaseWithNoParentRecord,
                                                            pIOppLink,
                                                            pIDetail,
                                                            pINotes,
                                                            pILetters,
                                                            pIAppointments,
                                                            pIHotList,
                                                            pCustomChildOfIndividualRecordsOnly,
                                                            pCustomChildOfCompanyRecordOnly,
                                                            true);

            IRowLevelRights pIRowLevelRights;
            // A rights object of its own is created for CopyContactRecords and released at the
            // end.
            pIRowLevelRights = this.m_pMaHost.CreateObject(MaxTable.ipRowLevelRights, this.m_sLoginString) as IRowLevelRights;

            IAccount pIAccount;
            pIAccount = this.m_pMaHost.CreateObject(MaxTable.ipAccount, this.m_sLoginString) as IAccount;
            // As in ConvertIndividualToCompanyAndContact, every account row selected under the
            // individual's client id is copied to the target's client id.
            pIAccount.Clear();
            pIAccount.Client_Id = pKey.Value1;
            pIAccount.SubFilterStart(true, true);

            pIAccount.Contact_Number = 0;
            pIAccount.SubFilterEnd();

            pIAccount.SetMaxValue(MxForContact.s_contact_number, MxForRelatedListType.s_Individual, false);

            if (pIAccount.Select(0)) {
                do {
                    // retrieve the contact number
                    int newContactNumber = -1;
                    this.CopyContactRecords(pIAccount.Client_Id,
                                                                           pIAccount.Contact_Number,
                                                                           sClientId,
                                                                           ref newContactNumber,
                                                                           pIDetail, pIRowLevelRights,
                                                                           pIOppLink,
                                                                           pINotes,
                                                                           pILetters,
                                                                           pIAppointments,
                                                                           pIHotList,
                                                                           pIOpportunityTblWithNoParentRecord,
                                                                           pISCaseWithNoParentRecord,
                                                                           pCustomChildOfIndividualRecordsOnly,
                                                                           pCustomChildOfCompanyRecordOnly, true);
                }
                while (pIAccount.GetNext());
                pIAccount.EndSelect();
            }

            MxAccess.ReleaseComObject(pIAccount);

            MxKey pNewContactKey = new MxKey();
            pNewContactKey.ObjectName = TABLECONTACT;
            // The returned key joins the target's client id with the new contact number; for
            // example target client "C9" and contact number 4 give "C9" + SEPARATOR_KEY + "4".
            pNewContactKey.Value = pCompanyKey.Value1 + MxKey.SEPARATOR_KEY + Convert.ToString(iContactNumber);

            // Appointments and hot list entries are read from the individual's own contact number
            // in Value2, where the other two conversions read from 0.
            int individualContactNo = Convert.ToInt32(pKey.Value2);
            this.CopyOfSpecialRecordAppointments(pKey.Value1,
                                                       individualContactNo,
                                                       sClientId,
                                                       iContactNumber,
                                                       pNewContactKey.ToString(), pIAppointments, false);
            this.CopyOfSpecialRecordHotList(pKey.Value1,
                                                    individualContactNo,
                                                    sClientId,
                                                    iContactNumber,
                                                    pIHotList);

            // Sync records move from the individual to the new contact, and the leftovers naming
            // the individual are then deleted; both steps read the individual's row, which is
            // deleted below.
            this.AddNewRecordToSynchData(individualEntryKey,
                                         pNewContactKey.ToString(),
                                         pNewContactKey.Value1,
                                         iContactNumber, false, true);
            this.RemoveRecordFromSynchData(pKey.ToString(), pNewContactKey.ToString(), true);

            // With copyaddress both records are read back by key and the individual's phones,
            // e-mail fields and current address are written over the contact's, since bOnlyEmpty
            // is false; if either read finds nothing, no copy is made. This has to run before the
            // individual's row is deleted.
            if (copyaddress) {
                var abEntryKey = MxSearchString.MakeKEY(individualEntryKey);
                var individualsFromKey = this.ReadList(abEntryKey, 0);
                var abEntryKey2 = MxSearchString.MakeKEY(pNewContactKey.ToString());
                AbEntryList contactsFromKey = this.ReadList(abEntryKey2, 0);
                if (individualsFromKey.Count > 0 && contactsFromKey.Count > 0) {
                    this.CopyAllPhoneEmailAddressFax(contactsFromKey[0], individualsFromKey[0], true, false);
                }
            }

            // The individual's own account row is deleted last, after the optional copy above.
            this.m_MaAcctObject.Clear();
            this.m_MaAcctObject.Client_Id = pKey.Value1;
            this.m_MaAcctObject.Contact_Number = 0;
            if (this.m_MaAcctObject.Select(1)) {
                this.m_MaAcctObject.Delete();
            }

            MxAccess.ReleaseComObject(pIDetail);
            MxAccess.ReleaseComObject(pIOppLink);
            MxAccess.ReleaseComObject(pINotes);
            MxAccess.ReleaseComObject(pILetters);
            MxAccess.ReleaseComObject(pIAppointments);
            MxAccess.ReleaseComObject(pIHotList);
            MxAccess.ReleaseComObject(pIOpportunityTblWithNoParentRecord);
            MxAccess.ReleaseComObject(pISCaseWithNoParentRecord);
            MxAccess.ReleaseComObject(pIRowLevelRights);
            MxAccess.ReleaseComObject(pCustomChildOfIndividualRecordsOnly);
            MxAccess.ReleaseComObject(pCustomChildOfCompanyRecordOnly);

            // update formula UDF
            UdfAccess pUdfAccess = new UdfAccess(this.m_pMaHost, this.m_sLoginString);
            // Formula UDFs are recalculated for the new contact key, which is also the return
            // value.
            pUdfAccess.CalculateAffectedFormulaUDFs(pNewContactKey.ToString(), new ArrayList());

            return pNewContactKey.ToString();
        }

        /// <summary>
        /// Check Max Exchange Distribution Enabled
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times",
            Justification = "Checked For Return Values and Exceptions")]
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CheckMaxExchangeDistributionEnabled() {
            IDetailDefs pIDetailDefs;
            pIDetailDefs = this.m_pMaHost.CreateObject(MaxTable.ipDetailDefs, this.m_sLoginString) as IDetailDefs;
            pIDetailDefs.Clear();
            // Looks for a detail definition of the RC contact kind with type id 59900; the result
            // is true when Select finds at least one.
            pIDetailDefs.SetEnumValue(MxForDetailDefs.s_DetailDefType, MxForDetailDefsOption.s_RCContact);
            pIDetailDefs.Type_Id = 59900;
            bool _exists = (pIDetailDefs.Select(0)) ? true : false;
            // The object is cleared and released before returning, so only the bool leaves the
            // method.
            pIDetailDefs.Clear();
            MxAccess.ReleaseComObject(pIDetailDefs);
            return _exists;
        }

        /// <summary>
        /// Is Full Text Searching Supported
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsFullTextSearchingSupported() {
            // Delegates to IsFullTextSearchingSupportedForCode with code 4 and returns its answer
            // unchanged.
            return this.IsFullTextSearchingSupportedForCode(4);
        }

        /// <summary>
        /// Delete ab entry
        /// </summary>
        /// <param name="sKey">The sKey.</param>
        public void Delete(string sKey) {
            try {
                // The key is parsed only to check its table, and the MxKey is disposed before the
                // type check can throw, so it is disposed on both paths.
                MxKey pObjectIndividual_or_Company_or_Contact = new MxKey(sKey);

                bool pObjectKindOfSupport = false;
                if (pObjectIndividual_or_Company_or_Contact.IsForObject(TABLEEXTERNALACCTENTRY) ||
                    pObjectIndividual_or_Company_or_Contact.IsForObject(TABLECOMPANY) ||
                    pObjectIndividual_or_Company_or_Contact.IsForObject(TABLEINDIVIDUAL) ||
                    pObjectIndividual_or_Company_or_Contact.IsForObject(TABLECONTACT)) {
                    pObjectKindOfSupport = true;
                }
                ((IDisposable)pObjectIndividual_or_Company_or_Contact).Dispose();
                // MxKeyTypeException is not a COMException, so it passes through the catch below
                // unchanged. The entry is then dropped from the recent entry list before its row
                // is looked up, so a key with no row has already left that list when
                // MxFindObjectException is thrown.
                if (!pObjectKindOfSupport) {
                    throw new MxKeyTypeException(sKey);
                }

                // remove related link in session data
                this.RemoveRelatedLinkInSession(sKey);

                this.m_MaAcctObject.Clear();
                // ToAccountKey fills the account object's key fields from sKey after Clear has
                // reset them.
                AbEntry.ToAccountKey(ref this.m_MaAcctObject, sKey);
                if (this.m_MaAcctObject.Select(1)) {
                    // A Delete that reports failure throws MxMaAccessDeleteException before any
                    // rights rows or the photo are touched.
                    if (!this.m_MaAcctObject.Delete()) {
                        throw new MxMaAccessDeleteException();
                    }

                    // Row-level rights rows are found by master table id 1001 and the deleted
                    // row's data machine id and sequence number, read from the account object
                    // after its Delete; this relies on those fields still holding the selected
                    // row's values. Each matching rights row is deleted.
                    this.m_MaRowLevelRightsObject.Clear();
                    this.m_MaRowLevelRightsObject.Master_Table_Id = 1001;
                    this.m_MaRowLevelRightsObject.Master_Data_Machine_Id = this.m_MaAcctObject.Data_Machine_Id;
                    this.m_MaRowLevelRightsObject.Master_Sequence_Number = this.m_MaAcctObject.Sequence_Number;
                    if (this.m_MaRowLevelRightsObject.Select(0)) {
                        do {
                            this.m_MaRowLevelRightsObject.Delete();
                        }
                        while (this.m_MaRowLevelRightsObject.GetNext());
                        this.m_MaRowLevelRightsObject.EndSelect();
                    }
                    // The photo is removed last, by the same entry key.
                    this.DeleteAbEntryPhoto(sKey);
                } else {
                    // No row for the key throws MxFindObjectException.
                    throw new MxFindObjectException();
                }
                this.m_MaAcctObject.EndSelect();
            } catch (COMException e1) {
                // Only COMException is wrapped, into MxMaAccessComException with the full
                // exception text; the exceptions thrown above propagate as they are.
                throw new MxMaAccessComException(e1.ToString());
            }
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="pAbEntry">
        /// The p Ab Entry.
        /// </param>
        public void Delete(AbEntry pAbEntry) {
            // Deletes by the string form of the entry's key, with the same checks and exceptions
            // as Delete(string).
            this.Delete(pAbEntry.m_key.ToString());
        }

        /// <summary>
        /// Read Default Startup View Option
        /// </summary>
        public string ReadDefaultStartupViewOption() {
            string default_StartupView = "";

            string sUserName = this.GetLoggedInUserId();
            // The config setting access is created on first use and kept in the field for later
            // calls.
            if (this.m_cfgSettingAccess == null)
                this.m_cfgSettingAccess = new ConfigSettingAccess(this.m_pMaHost, this.m_sLoginString);

            ConfigSettingList pReturnedConfigSettings = new ConfigSettingList();
            ConfigSetting pConfigSettingOption = new ConfigSetting();
            try {
                // IgnoreDeletes is false only for this read and is set back to true once the read
                // returns.
                this.m_cfgSettingAccess.IgnoreDeletes = false;
                // The setting is found by an empty application code, the logged-in user id as task
                // code and the startup view content key code.
                pReturnedConfigSettings = this.m_cfgSettingAccess.ReadList(
                    MxSearchString.MakeAND(
                        MxSearchString.MakeEQ(MxForConfigSetting.s_ApplicationCode, ""),
                        MxSearchString.MakeEQ(MxForConfigSetting.s_TaskCode, sUserName),
                        MxSearchString.MakeEQ(MxForConfigSetting.s_KeyCode, MxForDefaultStartupView.s_CONTENT)));
                this.m_cfgSettingAccess.IgnoreDeletes = true;
                // Indexing an empty list throws, and the catch turns that, like any read failure,
                // into ""; when several rows match, the first one is used.
                pConfigSettingOption = pReturnedConfigSettings[0];
            }
            catch (Exception) {
                return default_StartupView;
            }

            // An empty stored value also gives "", so callers cannot tell a blank setting from a
            // missing one.
            if (pConfigSettingOption.StringValue.m_sValue.Length > 0) {
                default_StartupView = pConfigSettingOption.StringValue.m_sValue;
            }

            return default_StartupView;
        }

        /// <summary>
        /// Set Default Startup View Option
        /// </summary>
        /// <param name="option">
        /// The option.
        /// </param>
        public void SetDefaultStartupViewOption(string option) {
            string sUserName = this.GetLoggedInUserId();
            if (this.m_cfgSettingAccess == null)
                this.m_cfgSettingAccess = new ConfigSettingAccess(this.m_pMaHost, this.m_sLoginString);

            ConfigSettingList pReturnedConfigSettings = new ConfigSettingList();
            ConfigSetting pConfigSettingOption = new ConfigSetting();
            try {
                this.m_cfgSettingAccess.IgnoreDeletes = false;
                pReturnedConfigSettings = this.m_cfgSettingAccess.ReadList(
                    MxSearchString.MakeAND(
                        MxSearchString.MakeEQ(MxForConfigSetting.s_ApplicationCode, ""),
                        MxSearchString.MakeEQ(MxForConfigSetting.s_TaskCode, sUserName),
                        MxSearchString.MakeEQ(MxForConfigSetting.s_KeyCode, MxForDefaultStartupView.s_CONTENT)));
                this.m_cfgSettingAccess.IgnoreDeletes = true;
                // The lookup is the same as in ReadDefaultStartupViewOption; when several rows
                // match, the first is the one changed.
                pConfigSettingOption = pReturnedConfigSettings[0];
            }
            catch (Exception) {
                // No existing setting, or a failed read, means a new setting is built and then
                // inserted by the code below.
                pConfigSettingOption = new ConfigSetting();
            }
            // The lookup fields are set on both paths, so a new setting is stored under the same
            // keys the read uses.
            pConfigSettingOption.ApplicationCode.Value = "";
            pConfigSettingOption.TaskCode.Value = sUserName;
            pConfigSettingOption.KeyCode.Value = MxForDefaultStartupView.s_CONTENT;
            pConfigSettingOption.StringValue.m_sValue = option;

            try {
                // A RecordId above zero marks a setting read from storage, which is updated in
                // place; otherwise a new row is inserted.
                int iLocalSearchId = pConfigSettingOption.RecordId.m_iValue;
                if (iLocalSearchId > 0) {
                    this.m_cfgSettingAccess.Update(pConfigSettingOption);
                } else {
                    this.m_cfgSettingAccess.Insert(pConfigSettingOption);
                }
            }
            catch (Exception) {
                // If the update or insert throws, one more insert is tried; an exception from that
                // insert reaches the caller.
                this.m_cfgSettingAccess.Insert(pConfigSettingOption);
            }
        }

        /// <summary>
        /// Set Default Startup View Empty List
        /// </summary>
        public void SetDefaultStartupViewEmptyList() {
            string sUserName = this.GetLoggedInUserId();
            if (this.m_cfgSettingAccess == null)
                this.m_cfgSettingAccess = new ConfigSettingAccess(this.m_pMaHost, this.m_sLoginString);

            ConfigSettingList pReturnedConfigSettings = new ConfigSettingList();
            ConfigSetting pConfigSettingOption = new ConfigSetting();
            try {
                this.m_cfgSettingAccess.IgnoreDeletes = false;
                pReturnedConfigSettings = this.m_cfgSettingAccess.ReadList(
                    MxSearchString.MakeAND(
                        MxSearchString.MakeEQ(MxForConfigSetting.s_ApplicationCode, ""),
                        MxSearchString.MakeEQ(MxForConfigSetting.s_TaskCode, sUserName),
                        MxSearchString.MakeEQ(MxForConfigSetting.s_KeyCode, MxForDefaultStartupView.s_REQUESTTYPE)));
                this.m_cfgSettingAccess.IgnoreDeletes = true;
                // Same lookup as SetDefaultStartupViewOption, but on the request type key code.
                pConfigSettingOption = pReturnedConfigSettings[0];
            }
            catch (Exception) {
                pConfigSettingOption = new ConfigSetting();
            }
            pConfigSettingOption.ApplicationCode.Value = "";
            pConfigSettingOption.TaskCode.Value = sUserName;
            pConfigSettingOption.KeyCode.Value = MxForDefaultStartupView.s_REQUESTTYPE;
            // The integer value is set to 0 and the string value to
            // MxForDefaultStartupView.s_EXPRS on both the updated and the new setting.
            pConfigSettingOption.IntegerValue.m_iValue = 0;
            string sSearch = MxForDefaultStartupView.s_EXPRS;
            pConfigSettingOption.StringValue.m_sValue = sSearch;

            try {
                int iLocalSearchId = pConfigSettingOption.RecordId.m_iValue;
                // A RecordId above zero means the setting came from storage and is updated;
                // otherwise it is inserted.
                if (iLocalSearchId > 0) {
                    this.m_cfgSettingAccess.Update(pConfigSettingOption);
                } else {
                    this.m_cfgSettingAccess.Insert(pConfigSettingOption);
                }
            }
            catch (Exception) {
                // A failed update or insert falls back to one more insert, whose exception is not
                // caught.
                this.m_cfgSettingAccess.Insert(pConfigSettingOption);
            }
        }

        /// <summary>
        /// Points the mobile sync records of the entry oldKey at the entry newKey (newId, newNumber),
        /// so a device that synchronised the old record keeps it under the new one. The sync records
        /// name a record by its data machine id and sequence number.
        /// </summary>
        internal void AddNewRecordToSynchData(string oldKey, string newKey, string newId, int newNumber, bool bOpportunity, bool bMove) {
            string sOldRecId = this.GetSyncRecId(oldKey);
            // The new record id comes from newId and newNumber; the newKey string does not enter
            // the lookup.
            string sNewRecId = this.GetSyncRecId(AbEntry.ToAbEntryKey(newId, newNumber));
            // Nothing changes unless bMove is set, both records are found and their ids differ;
            // for example old and new records with the same data machine id and sequence number
            // leave the sync records as they are.
            if (!bMove || 0 == sOldRecId.Length || 0 == sNewRecId.Length || sOldRecId == sNewRecId) return;
            IMECISyncRecTbl syncRec = this.m_pMaHost.CreateObject(ar.coe(72764), this.m_sLoginString) as IMECISyncRecTbl;
            syncRec.Clear();
            // true in bOpportunity picks the opportunity sync table; the conversions in this file
            // pass false, the entity table.
            syncRec.SyncTable = bOpportunity ? MaConstants.TABLE_OPP : MaConstants.TABLE_ENTITY;
            syncRec.MaxRecId = sOldRecId;
            // Each sync record of that table holding the old id is rewritten to the new id one at
            // a time.
            if (syncRec.Select(0)) {
                do {
                    syncRec.MaxRecId = sNewRecId;
                    syncRec.Update();
                }
                while (syncRec.GetNext());
                syncRec.EndSelect();
            }
            MxAccess.ReleaseComObject(syncRec);
        }

        /// <summary>Removes the mobile sync records that still name the entry oldKey once it is replaced by newKey.</summary>
        internal void RemoveRecordFromSynchData(string oldKey, string newKey, bool bEntity) {
            string sOldRecId = this.GetSyncRecId(oldKey);
            // An old record that cannot be found, or old and new keys that are equal, leave the
            // sync records untouched.
            if (0 == sOldRecId.Length || oldKey == newKey) return;
            IMECISyncRecTbl syncRec = this.m_pMaHost.CreateObject(ar.coe(72764), this.m_sLoginString) as IMECISyncRecTbl;
            syncRec.Clear();
            // Here true selects the entity table, the opposite sense of the bOpportunity flag in
            // AddNewRecordToSynchData.
            syncRec.SyncTable = bEntity ? MaConstants.TABLE_ENTITY : MaConstants.TABLE_OPP;
            syncRec.MaxRecId = sOldRecId;
            if (syncRec.Select(0)) {
                // Each matching sync record is deleted.
                do syncRec.Delete();
                while (syncRec.GetNext());
                syncRec.EndSelect();
            }
            MxAccess.ReleaseComObject(syncRec);
        }

        // The sync record id of an entry: its data machine id and sequence number joined as
        // BuildSearchFilter splits them; "" when the entry is not found.
        private string GetSyncRecId(string sKey) {
            int iDataMachineId = 0, iSequenceNumber = 0;
            // A record that ReadRecordIds cannot find, such as one already deleted, gives "",
            // which makes both sync methods return early.
            if (!this.ReadRecordIds(sKey, ref iDataMachineId, ref iSequenceNumber)) return "";
            // For example data machine id 5 and sequence number 100 give "5" and "100" joined by
            // ListSeparator.Tilda.
            return Convert.ToString(iDataMachineId) + ListSeparator.Tilda + Convert.ToString(iSequenceNumber);
        }

        /// <summary>
        /// Copies the phone numbers, e-mail addresses and (with bCopyAddress) the current address of
        /// source into target and saves target. bOnlyEmpty keeps the target values that are set.
        /// </summary>
        internal void CopyAllPhoneEmailAddressFax(AbEntry target, AbEntry source, bool bCopyAddress, bool bOnlyEmpty) {
            // The two arrays list the same sixteen fields in the same order, so index i in to and
            // from names the same field; a new field must go at the same position in both.
            MxString[] to = { target.Phone1, target.Phone2, target.Phone3, target.Phone4, target.Phone1Extension, target.Phone2Extension,
                              target.Phone3Extension, target.Phone4Extension, target.Phone1Description, target.Phone2Description,
                              target.Phone3Description, target.Phone4Description, target.EmailAddress1, target.EmailAddress1Description, target.EmailAddress2Description, target.EmailAddress3Description };
            MxString[] from = { source.Phone1, source.Phone2, source.Phone3, source.Phone4, source.Phone1Extension, source.Phone2Extension,
                                source.Phone3Extension, source.Phone4Extension, source.Phone1Description, source.Phone2Description,
                                source.Phone3Description, source.Phone4Description, source.EmailAddress1, source.EmailAddress1Description, source.EmailAddress2Description, source.EmailAddress3Description };
            for (int i = 0; i < to.Length; i++) {
                // A field that is null on either side is skipped, and with bOnlyEmpty a target
                // field that already has text keeps it, so only empty fields are filled.
                if (to[i] == null || from[i] == null || (bOnlyEmpty && !string.IsNullOrEmpty(to[i].m_sValue))) continue;
                to[i].m_sValue = from[i].m_sValue;
            }
            string sAddressKey = "";
            // The address is copied only when asked and when the source has a current address;
            // CopyAddress gets both entry keys and returns the address key that Update receives.
            if (bCopyAddress && source.CurrentAddress != null) {
                sAddressKey = this.CopyAddress(source.m_key.ToString(), target.m_key.ToString(), 0, false);
            }
            // target is saved on every call, with "" as the address key when no address was copied
            // or CopyAddress returned null.
            this.Update(target, sAddressKey ?? "");
        }

        /// <summary>
        /// Drops an entry that is being deleted from the data kept across sessions: the recent entry
        /// list of the logged-in user.
        /// </summary>
        internal void RemoveRelatedLinkInSession(string sKey) {
            MxKey key = new MxKey(sKey);
            // Recent entries are held as client id, Enums.g_sEnumerator_Entry and contact number
            // joined, so the key is rebuilt in that form for comparison.
            string sEntry = key.Value1 + Enums.g_sEnumerator_Entry + key.Value2;
            // 50 is passed by ref to ReadRecentEntryList, so the test below compares with whatever
            // value the read leaves in iSelectSize.
            int iSelectSize = 50;
            ArrayList remaining = new ArrayList();
            foreach (string sRecent in this.ReadRecentEntryList(ref iSelectSize)) {
                // Every occurrence of the entry is left out of the kept list.
                if (sRecent != sEntry) remaining.Add(sRecent);
            }
            // When the kept count equals iSelectSize, nothing is saved.
            if (remaining.Count == iSelectSize) return;
            if (this.m_cfgSettingAccess == null)
                this.m_cfgSettingAccess = new ConfigSettingAccess(this.m_pMaHost, this.m_sLoginString);
            // The filtered list replaces the logged-in user's saved recent entry list.
            this.m_cfgSettingAccess.SaveRecentEntryList(this.GetLoggedInUserId(), remaining);
        }
        /// <summary>
        /// The duplicate checking rule in short: whether checking is on, whether partial (fuzzy)
        /// matches are tried when no exact match is found, and the id of the user or group allowed
        /// to add duplicates ("0" for none).
        /// </summary>
        internal void ReadAttributeDuplicateCheckList(ref bool bEnabled, ref bool bTryPartialMatches, ref string sOverrideId) {
            AbDuplicateCheckingRule rule = this.ReadDuplicateCheckingRule();
            bEnabled = rule.Enabled;
            bTryPartialMatches = rule.AllowPartialMatch;
            // The "0" for an empty override is the value IsAddingDuplicatesAllowedForLoggedInUser
            // reads as no override; a set override is reduced to its id by User.ParseKey.
            sOverrideId = string.IsNullOrEmpty(rule.OverwriteUser) ? "0" : User.ParseKey(rule.OverwriteUser);
        }

        /// <summary>
        /// The field codes of the duplicate checking lists, each list's codes joined by "," and the
        /// lists by ";", and the field names of the second and third e-mail address, which an
        /// e-mail code in a list is also matched against.
        /// </summary>
        internal void BuildFilterConditionStringOfDuplicateDetection(ref string sFieldLists, ref string sEmail2Field, ref string sEmail3Field) {
            List<string> lists = new List<string>();
            foreach (AbDuplicateCheckingRule.AbDupCheckList list in this.ReadDuplicateCheckingRule().DuplicateCheckLists) {
                List<string> codes = new List<string>();
                // Empty codes are dropped and a list left with none adds nothing; for example
                // lists (X, Y, empty) and (Z, empty, empty) give "X,Y;Z".
                foreach (string code in new string[] { list.FirstFieldCode, list.SecondFieldCode, list.ThirdFieldCode }) {
                    if (!string.IsNullOrEmpty(code)) codes.Add(code);
                }
                if (0 < codes.Count) lists.Add(string.Join(",", codes.ToArray()));
            }
            sFieldLists = string.Join(";", lists.ToArray());
            // The second e-mail field name comes from StringLookup, while the third is the fixed
            // name "EmailAddress4".
            sEmail2Field = StringLookup.GetString(15356);
            sEmail3Field = "EmailAddress4";
        }

        /// <summary>
        /// Exact form: each field the entry fills must be equal in a match.
        /// </summary>
        internal List<string> GetExactMatchSearchStrings(AbEntry pAbEntry, string sEmailAddress2, string sEmailAddress3, string sFieldLists,
                                                         string sEmail2Field, string sEmail3Field, string sPhoneDest) {
            return this.GetDuplicateSearchStrings(pAbEntry, sEmailAddress2, sEmailAddress3, sFieldLists, sEmail2Field, sEmail3Field, sPhoneDest, false);
        }

        /// <summary>
        /// Partial form: filled fields are matched with LIKE, while the extra e-mail alternatives
        /// still use equality.
        /// </summary>
        internal List<string> GetFuzzyMatchSearchStrings(AbEntry pAbEntry, string sEmailAddress2, string sEmailAddress3, string sFieldLists,
                                                         string sEmail2Field, string sEmail3Field, string sPhoneDest) {
            return this.GetDuplicateSearchStrings(pAbEntry, sEmailAddress2, sEmailAddress3, sFieldLists, sEmail2Field, sEmail3Field, sPhoneDest, true);
        }

        // One search string per duplicate checking list: every field of the list that the entry
        // fills must match (exactly, or as LIKE when bFuzzy), and sPhoneDest, when given, keeps the
        // entry itself out. A list none of whose fields the entry fills gives no search string.
        private List<string> GetDuplicateSearchStrings(AbEntry pAbEntry, string sEmailAddress2, string sEmailAddress3, string sFieldLists,
                                                       string sEmail2Field, string sEmail3Field, string sPhoneDest, bool bFuzzy) {
            List<string> result = new List<string>();
            // Splitting on ";" with RemoveEmptyEntries means an empty sFieldLists gives no search
            // strings at all.
            foreach (string sList in sFieldLists.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) {
                List<string> terms = new List<string>();
                foreach (string sCode in sList.Split(',')) {
                    // A field the entry leaves empty adds no condition, so a list narrows the
                    // search only by the fields the entry fills.
                    string sValue = this.GetAbEntryFieldValue(pAbEntry, sCode, null);
                    if (string.IsNullOrEmpty(sValue)) continue;
                    string sTerm = bFuzzy ? MxSearchString.MakeLIKE(sCode, sValue) : MxSearchString.MakeEQ(sCode, sValue);
                    // An e-mail address also matches the entries that hold it as their second or third address.
                    if (sCode == "EmailAddress1") {
                        // The address is also matched by equality against the second and third
                        // e-mail fields, even in the partial pass, and each extra address from the
                        // caller is ORed against all three fields; for example addresses a and b
                        // give (first matches a OR second = a OR third = a) OR (first = b OR
                        // second = b OR third = b).
                        sTerm = MxSearchString.MakeOR(sTerm, MxSearchString.MakeEQ(sEmail2Field, sValue), MxSearchString.MakeEQ(sEmail3Field, sValue));
                        foreach (string sOther in new string[] { sEmailAddress2, sEmailAddress3 }) {
                            if (!string.IsNullOrEmpty(sOther))
                                sTerm = MxSearchString.MakeOR(sTerm, MxSearchString.MakeEQ(sCode, sOther), MxSearchString.MakeEQ(sEmail2Field, sOther), MxSearchString.MakeEQ(sEmail3Field, sOther));
                        }
                    }
                    terms.Add(sTerm);
                }
                if (0 == terms.Count) continue;
                // The exclusion condition is added to each search that has at least one term.
                if (!string.IsNullOrEmpty(sPhoneDest)) terms.Add(sPhoneDest);
                // A single term is used as it is, and two or more are ANDed; for example X filled,
                // Y empty and sPhoneDest set give AND(X = v, sPhoneDest).
                string sSearch = 1 == terms.Count ? terms[0] : MxSearchString.MakeAND(terms.ToArray());
                // Identical search strings from different lists are kept once, in the order of the
                // lists.
                if (!result.Contains(sSearch)) result.Add(sSearch);
            }
            return result;
        }
    }
}
