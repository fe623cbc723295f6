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
                this.m_MaAcctObject.Clear();
                this.m_MaAcctObject.Data_Machine_Id = (int)Convert.ToUInt32(dataMachineId);
                this.m_MaAcctObject.Sequence_Number = (int)Convert.ToUInt32(sequenceNumber);
                if (this.m_MaAcctObject.Select(1)) {
                    pKey = new MxKey();
                    if (this.m_MaAcctObject.Record_Type.CompareTo(MXTAGINDIVIDUALENTRY) != 0) {
                        pKey.ObjectName = TABLECOMPANY;
                    }
                    else if (this.m_MaAcctObject.Record_Type.CompareTo(MXTAGCONTACT) != 0) {
                        pKey.ObjectName = TABLEINDIVIDUAL;
                    }
                    else if ((this.m_MaAcctObject.Record_Type.CompareTo(TYPEEVENTCONTACT) == 0) &&
                             (this.m_MaAcctObject.Record_Type.CompareTo(TYPEEVENTSPONSOR) == 0)) {
                        pKey.ObjectName = TABLEEXTERNALACCTENTRY;
                    }
                    else {
                        pKey.ObjectName = TABLECONTACT;
                    }
                    pKey.Value = this.m_MaAcctObject.Client_Id + MxKey.SEPARATOR_KEY +
                                 System.Convert.ToString(this.m_MaAcctObject.Contact_Number);
                    key = pKey.ToString();
                    this.m_MaAcctObject.EndSelect();
                }
                else {
                    key = "";
                }
            }
            catch (Exception) {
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
            MxKey pAbEntryKey = new MxKey(sAbEntryKey);
            if (!pAbEntryKey.IsForObject(TABLEEXTERNALACCTENTRY) &&
                !pAbEntryKey.IsForObject(TABLECOMPANY) &&
                !pAbEntryKey.IsForObject(TABLEINDIVIDUAL) &&
                !pAbEntryKey.IsForObject(TABLECONTACT)) {
                throw new MxKeyTypeException(sAbEntryKey);
            }
            string sClientId = pAbEntryKey.Value1;
            int iContactNumber = Convert.ToInt32(pAbEntryKey.Value2);

            mPDetail = this.m_pMaHost.CreateObject(MaxTable.ipDetails, this.m_sLoginString) as IDetail;
            mPDetail.Clear();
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
            mPDetail.Type_Id = 60036;
            mPDetail.Code_Id = 0;
            mPDetail.Client_Id = sClientId;
            mPDetail.Contact_Number = iContactNumber;
            if (mPDetail.Select(1)) {
                if (sOldPassword.ToUpper().CompareTo(mPDetail.AlphaNumericCol.ToUpper()) == 0) {
                    // change password
                    mPDetail.AlphaNumericCol = sNewPassword.ToUpper();
                    if (!mPDetail.Update()) {
                        mPDetail.EndSelect();
                        throw new MxChangePasswordException();
                    }
                    mPDetail.EndSelect();
                } else {
                    throw new MxChangePasswordOldPasswordCorrectException();
                }
            } else {
                if (sOldPassword.Length == 0) {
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
            sIsResultSetBasedOnPartialMatchesOnly = bool.FalseString;
            bool bExactTryOnly = false;
            bool bFuzzyTryMore = false;
            string sExactTryOn = "";
            this.ReadAttributeDuplicateCheckList(ref bExactTryOnly, ref bFuzzyTryMore, ref sExactTryOn);
            if (bExactTryOnly == false) return pAbEntryList;

            // check filter conditions
            this.BuildFilterConditionStringOfDuplicateDetection(ref s, ref sEmai2, ref sEmail3);
            sPhoneDest = "";
            if (pAbEntry.ClientId.m_sValue.Length > 0) {
                sClientId = pAbEntry.ClientId.m_sValue;
                sPhoneDest = MxSearchString.MakeNEQ(MxSearchString.sReservedWordReturnsPhones, sClientId);
            }
            List<string> lSearchStringList;
            HashSet<string> hHashMapToEliminateDuplicateInSearchStrings;
            lSearchStringList = this.GetExactMatchSearchStrings(pAbEntry, sEmailAddress2, sEmailAddress3, s, sEmai2,
                                                                sEmail3, sPhoneDest);
            if (lSearchStringList.Count > 0) {
                hHashMapToEliminateDuplicateInSearchStrings = new HashSet<string>();
                this.m_MaAcctObject.RetrievePrivateEntries(true);
                foreach (string sSearchString in lSearchStringList) {
                    foreach (AbEntry pAbEntry1 in this.ReadList(sSearchString, 0)) {
                        if (!hHashMapToEliminateDuplicateInSearchStrings.Contains(pAbEntry1.Key)) {
                            hHashMapToEliminateDuplicateInSearchStrings.Add(pAbEntry1.Key);
                            pAbEntryList.Add(pAbEntry1);
                        }
                    }
                }
                this.m_MaAcctObject.RetrievePrivateEntries(false);
            }

            if ((0 == pAbEntryList.Count) && bFuzzyTryMore) {
                List<string> pListWithStringValueOfMatches;
                pListWithStringValueOfMatches = this.GetFuzzyMatchSearchStrings(pAbEntry, sEmailAddress2, sEmailAddress3, s,
                                                                                sEmai2, sEmail3, sPhoneDest);
                if (0 == pListWithStringValueOfMatches.Count) return pAbEntryList;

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
            this.ReadAttributeDuplicateCheckList(ref bDuplicateCheckingEnabled, ref bFuzzyTryMore, ref sEntityGroupId);
            String sNoGroupId = "0";
            if (!bDuplicateCheckingEnabled || sEntityGroupId.CompareTo(sNoGroupId) == 0) return true;

            GroupList pUserGroupsList = this.GetGroupListForLoggedInUser(this.m_sLoginString);
            if (sEntityGroupId.CompareTo(sLoggedInUser) == 0) return true;

            IEnumerator pEnumerator = pUserGroupsList.GetEnumerator();
            if (pEnumerator.MoveNext()) {
                while (true) {
                    Group pGroup = pEnumerator.Current as Group;
                    if (sEntityGroupId.CompareTo(pGroup.InternalGroupId.ToString()) == 0) return true;
                    if (!pEnumerator.MoveNext()) break;
                }
            }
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
            MxKey pKey = new MxKey(contactEntryKey);
            string sClientId = pKey.Value1;
            int iContactNumber = Convert.ToInt32(pKey.Value2);

            string sNewIndividualsClientId = null;
            if (!pKey.IsForObject(TABLECONTACT) ||
                !this.CreateIndividualRecordFromContact(sClientId, iContactNumber, ref sNewIndividualsClientId,
                                                        usingAddress)) {
                throw new MxKeyTypeException(contactEntryKey);
            }

            IDetail pIDetail;
            pIDetail = this.m_pMaHost.CreateObject(MaxTable.ipDetails, this.m_sLoginString) as IDetail;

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

            this.ReassignRecordsByClientIdContactNoRowLevelRights(
                sClientId,
                iContactNumber,
                sNewIndividualsClientId,
                0,
                pIDetail, true);

            IOppLink pIOppLink;
            INotes pINotes;
            ILetters pILetters;
            pIOppLink = this.m_pMaHost.CreateObject(MaxTable.ipOppLinks, this.m_sLoginString) as IOppLink;

            this.ReassignOppLinksByClientIdContactNo(sClientId,
                                                     iContactNumber,
                                                     sNewIndividualsClientId,
                                                     0,
                                                     pIOppLink, true);

            this.ReassignAction_By_Key(sClientId,
                                       iContactNumber,
                                       sNewIndividualsClientId,
                                       0,
                                       pIOppLink, true);

            pINotes = this.m_pMaHost.CreateObject(MaxTable.ipNotes, this.m_sLoginString) as INotes;
            this.ReassignNotesClientIdContactNo(sClientId,
                                                iContactNumber,
                                                sNewIndividualsClientId,
                                                0,
                                                pINotes, true);

            pILetters = this.m_pMaHost.CreateObject(MaxTable.ipLetters, this.m_sLoginString) as ILetters;
            this.ReassignLettersClientIdContactNo(sClientId,
                                                  iContactNumber,
                                                  sNewIndividualsClientId,
                                                  0,
                                                  pILetters, true);

            MxKey pNewContactKey = new MxKey();
            pNewContactKey.ObjectName = TABLEINDIVIDUAL;
            pNewContactKey.Value = sNewIndividualsClientId + MxKey.SEPARATOR_KEY + LOWEST_NUMBER;
            int iNewContactNumber = Convert.ToInt32(pNewContactKey.Value2);
            IAppointments pIAppointments;
            IHotList pIHotList;
            pIAppointments = this.m_pMaHost.CreateObject(MaxTable.ipAppointments, this.m_sLoginString) as IAppointments;

            this.ReassignAppointmentsClientIdContactNo(sClientId,
                                                       iContactNumber,
                                                       sNewIndividualsClientId,
                                                       0,
                                                       pNewContactKey.ToString(), pIAppointments, false);

            pIHotList = this.m_pMaHost.CreateObject(MaxTable.ipHotList, this.m_sLoginString) as IHotList;
            this.ReassignHotListByClientIdContactNo(sClientId,
                                                    iContactNumber,
                                                    sNewIndividualsClientId,
                                                    0,
                                                    pIHotList);

            this.AddNewRecordToSynchData(contactEntryKey,
                                         pNewContactKey.ToString(),
                                         pNewContactKey.Value1,
                                         iNewContactNumber,
                                         false, true);

            ICustomChild pCustomChildOfIndividualRecordsOnly;
            ICustomChild pCustomChildOfCompanyRecordOnly;
            pCustomChildOfIndividualRecordsOnly = this.m_pMaHost.CreateObject(MaxTable.ipCustomChild, this.m_sLoginString) as ICustomChild;
            pCustomChildOfCompanyRecordOnly = this.m_pMaHost.CreateObject(MaxTable.ipCustomChild, this.m_sLoginString) as ICustomChild;

            this.ReassignCustomChildsByParentChildKeys(sClientId, iContactNumber, sNewIndividualsClientId, 0,
                                                       pCustomChildOfIndividualRecordsOnly,
                                                       pCustomChildOfCompanyRecordOnly,
                                                       pIDetail, pINotes, pILetters, true);

            this.RemoveRecordFromSynchData(pKey.ToString(), pNewContactKey.ToString(), true);

            this.m_MaAcctObject.Clear();
            this.m_MaAcctObject.Client_Id = sClientId;
            this.m_MaAcctObject.Contact_Number = iContactNumber;

            if (this.m_MaAcctObject.Select(1)) {
                this.m_MaAcctObject.Delete();
            }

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
            pUdfAccess.CalculateAffectedFormulaUDFs(pNewContactKey.ToString(), new ArrayList());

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

            if (!pKey.IsForObject(TABLEINDIVIDUAL)) {
                throw new MxKeyTypeException(individualEntryKey);
            }
            string sClientId = null;
            int iContactNumber = 0;
            if (!pKey.IsForObject(TABLEINDIVIDUAL) ||
                !this.CreateCompanyContactRecordFromIndividual(pKey.Value1, ref sClientId, ref iContactNumber)) {
                return null;
            }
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

            this.ReassignRecordsByClientIdContactNoRowLevelRights(pKey.Value1,
                                                                  0,
                                                                  sClientId,
                                                                  iContactNumber,
                                                                  pIDetail, true);

            IOppLink pIOppLink;
            INotes pINotes;
            ILetters pILetters;
            pIOppLink = this.m_pMaHost.CreateObject(MaxTable.ipOppLinks, this.m_sLoginString) as IOppLink;

            this.ReassignOppLinksByClientIdContactNo(pKey.Value1,
                                                     0,
                                                     sClientId,
                                                     iContactNumber,
                                                     pIOppLink, true);
            this.ReassignAction_By_Key(pKey.Value1,
                                       0,
                                       sClientId,
                                       iContactNumber,
                                       pIOppLink, true);

            pINotes = this.m_pMaHost.CreateObject(MaxTable.ipNotes, this.m_sLoginString) as INotes;
            this.ReassignNotesClientIdContactNo(pKey.Value1,
                                                0,
                                                sClientId,
                                                iContactNumber,
                                                pINotes, true);

            pILetters = this.m_pMaHost.CreateObject(MaxTable.ipLetters, this.m_sLoginString) as ILetters;
            this.ReassignLettersClientIdContactNo(pKey.Value1,
                                                  0,
                                                  sClientId,
                                                  iContactNumber,
                                                  pILetters, true);

            var pCustomChildOfIndividualRecordsOnly = this.m_pMaHost.CreateObject(MaxTable.ipCustomChild, this.m_sLoginString) as ICustomChild;

            var pCustomChildOfCompanyRecordOnly = this.m_pMaHost.CreateObject(MaxTable.ipCustomChild, this.m_sLoginString) as ICustomChild;

            this.ReassignCustomChildsByParentChildKeys(pKey.Value1, 0, sClientId, iContactNumber,
                                                       pCustomChildOfIndividualRecordsOnly,
                                                       pCustomChildOfCompanyRecordOnly,
                                                       pIDetail, pINotes, pILetters, true);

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

            this.AddNewRecordToSynchData(individualEntryKey,
                                         pNewCompanyKey.ToString(),
                                         pNewCompanyKey.Value1,
                                         iContactNumber, false, true);

            pIOpportunityTblWithNoParentRecord = this.m_pMaHost.CreateObject(MaxTable.ipOpportunityTbl, this.m_sLoginString) as IOpportunityTbl;

            this.ReassignOpportunitiesByClientIdContactNo(pKey.Value1,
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

            this.ReassignTechSupportCaseByClientIdContactNo(pKey.Value1,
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

            this.RemoveRecordFromSynchData(pKey.ToString(), pNewContactKey.ToString(), true);

            this.ReassignAppointmentsClientIdContactNo(pKey.Value1,
                                                       0,
                                                       sClientId,
                                                       iContactNumber,
                                                       pNewCompanyKey.ToString(), pIAppointments, false);

            this.ReassignHotListByClientIdContactNo(pKey.Value1,
                                                    0,
                                                    sClientId,
                                                    iContactNumber,
                                                    pIHotList);

            IAccount pIAccount;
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
                    this.CreateContactFromIndividualKeepingTheTasksActions(pIAccount.Client_Id,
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
                pIAccount.EndSelect();
            }

            MxAccess.ReleaseComObject(pIAccount);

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
            MxAccess.ReleaseComObject(this.m_MaRowLevelRightsObject);
            MxAccess.ReleaseComObject(pCustomChildOfIndividualRecordsOnly);
            MxAccess.ReleaseComObject(pCustomChildOfCompanyRecordOnly);

            // update formula udf values
            UdfAccess pUdfAccess = new UdfAccess(this.m_pMaHost, this.m_sLoginString);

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

            if (!pKey.IsForObject(TABLEINDIVIDUAL)) {
                throw new MxKeyTypeException(individualEntryKey);
            }

            MxKey pCompanyKey = new MxKey(CompanyEntryKey);

            if (pCompanyKey.IsForObject(TABLECOMPANY) == false) {
                if (pCompanyKey.IsForObject(TABLEINDIVIDUAL) == false) {
                    throw new MxKeyTypeException(CompanyEntryKey);
                }
            }

            if (!pKey.IsForObject(TABLEINDIVIDUAL)) return null;
            if (this.CreateContactRecordFromIndividual(pKey.Value1, pCompanyKey.Value1, ref iContactNumber) == false) return null;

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

            this.ReassignRecordsByClientIdContactNoRowLevelRights(
                pKey.Value1,
                0,
                sClientId,
                iContactNumber,
                pIDetail, true);

            IOppLink pIOppLink;
            INotes pINotes;
            ILetters pILetters;
            pIOppLink = this.m_pMaHost.CreateObject(MaxTable.ipOppLinks, this.m_sLoginString) as IOppLink;

            this.ReassignOppLinksByClientIdContactNo(pKey.Value1,
                                                     0,
                                                     sClientId,
                                                     iContactNumber,
                                                     pIOppLink, true);

            this.ReassignAction_By_Key(pKey.Value1,
                                       0,
                                       sClientId,
                                       iContactNumber,
                                       pIOppLink, true);

            pINotes = this.m_pMaHost.CreateObject(MaxTable.ipNotes, this.m_sLoginString) as INotes;
            this.ReassignNotesClientIdContactNo(pKey.Value1,
                                                0,
                                                sClientId,
                                                iContactNumber,
                                                pINotes, true);

            pILetters = this.m_pMaHost.CreateObject(MaxTable.ipLetters, this.m_sLoginString) as ILetters;
            this.ReassignLettersClientIdContactNo(pKey.Value1,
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

            this.ReassignCustomChildsByParentChildKeys(pKey.Value1, 0, sClientId, iContactNumber,
                                                       pCustomChildOfIndividualRecordsOnly,
                                                       pCustomChildOfCompanyRecordOnly,
                                                       pIDetail, pINotes, pILetters, true);

            ICSCase pISCaseWithNoParentRecord;
            IOpportunityTbl pIOpportunityTblWithNoParentRecord;
            pIOpportunityTblWithNoParentRecord = this.m_pMaHost.CreateObject(MaxTable.ipOpportunityTbl, this.m_sLoginString) as IOpportunityTbl;
            this.ReassignOpportunitiesByClientIdContactNo(pKey.Value1,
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

            this.ReassignTechSupportCaseByClientIdContactNo(pKey.Value1,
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
            pIRowLevelRights = this.m_pMaHost.CreateObject(MaxTable.ipRowLevelRights, this.m_sLoginString) as IRowLevelRights;

            IAccount pIAccount;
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
                    this.CreateContactFromIndividualKeepingTheTasksActions(pIAccount.Client_Id,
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
            pNewContactKey.Value = pCompanyKey.Value1 + MxKey.SEPARATOR_KEY + Convert.ToString(iContactNumber);

            int individualContactNo = Convert.ToInt32(pKey.Value2);
            this.ReassignAppointmentsClientIdContactNo(pKey.Value1,
                                                       individualContactNo,
                                                       sClientId,
                                                       iContactNumber,
                                                       pNewContactKey.ToString(), pIAppointments, false);
            this.ReassignHotListByClientIdContactNo(pKey.Value1,
                                                    individualContactNo,
                                                    sClientId,
                                                    iContactNumber,
                                                    pIHotList);

            this.AddNewRecordToSynchData(individualEntryKey,
                                         pNewContactKey.ToString(),
                                         pNewContactKey.Value1,
                                         iContactNumber, false, true);
            this.RemoveRecordFromSynchData(pKey.ToString(), pNewContactKey.ToString(), true);

            if (copyaddress) {
                var abEntryKey = MxSearchString.MakeKEY(individualEntryKey);
                var individualsFromKey = this.ReadList(abEntryKey, 0);
                var abEntryKey2 = MxSearchString.MakeKEY(pNewContactKey.ToString());
                AbEntryList contactsFromKey = this.ReadList(abEntryKey2, 0);
                if (individualsFromKey.Count > 0 && contactsFromKey.Count > 0) {
                    this.CopyAllPhoneEmailAddressFax(contactsFromKey[0], individualsFromKey[0], true, false);
                }
            }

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
            pIDetailDefs.SetEnumValue(MxForDetailDefs.s_DetailDefType, MxForDetailDefsOption.s_RCContact);
            pIDetailDefs.Type_Id = 59900;
            bool _exists = (pIDetailDefs.Select(0)) ? true : false;
            pIDetailDefs.Clear();
            MxAccess.ReleaseComObject(pIDetailDefs);
            return _exists;
        }

        /// <summary>
        /// Is Full Text Searching Supported
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsFullTextSearchingSupported() {
            return this.IsFullTextSearchingSupportedForCode(4);
        }

        /// <summary>
        /// Delete ab entry
        /// </summary>
        /// <param name="sKey">The sKey.</param>
        public void Delete(string sKey) {
            try {
                MxKey pObjectIndividual_or_Company_or_Contact = new MxKey(sKey);

                bool pObjectKindOfSupport = false;
                if (pObjectIndividual_or_Company_or_Contact.IsForObject(TABLEEXTERNALACCTENTRY) ||
                    pObjectIndividual_or_Company_or_Contact.IsForObject(TABLECOMPANY) ||
                    pObjectIndividual_or_Company_or_Contact.IsForObject(TABLEINDIVIDUAL) ||
                    pObjectIndividual_or_Company_or_Contact.IsForObject(TABLECONTACT)) {
                    pObjectKindOfSupport = true;
                }
                ((IDisposable)pObjectIndividual_or_Company_or_Contact).Dispose();
                if (!pObjectKindOfSupport) {
                    throw new MxKeyTypeException(sKey);
                }

                // remove related link in session data
                this.RemoveRelatedLinkInSession(sKey);

                this.m_MaAcctObject.Clear();
                AbEntry.SetAddressBookKeyFields(ref this.m_MaAcctObject, sKey);
                if (this.m_MaAcctObject.Select(1)) {
                    if (!this.m_MaAcctObject.Delete()) {
                        throw new MxMaAccessDeleteException();
                    }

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
                    this.DeleteAbEntryPhoto(sKey);
                } else {
                    throw new MxFindObjectException();
                }
                this.m_MaAcctObject.EndSelect();
            } catch (COMException e1) {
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
            this.Delete(pAbEntry.m_key.ToString());
        }

        /// <summary>
        /// Read Default Startup View Option
        /// </summary>
        public string ReadDefaultStartupViewOption() {
            string default_StartupView = "";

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
                pConfigSettingOption = pReturnedConfigSettings[0];
            }
            catch (Exception) {
                return default_StartupView;
            }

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
                pConfigSettingOption = pReturnedConfigSettings[0];
            }
            catch (Exception) {
                pConfigSettingOption = new ConfigSetting();
            }
            pConfigSettingOption.ApplicationCode.Value = "";
            pConfigSettingOption.TaskCode.Value = sUserName;
            pConfigSettingOption.KeyCode.Value = MxForDefaultStartupView.s_CONTENT;
            pConfigSettingOption.StringValue.m_sValue = option;

            try {
                int iLocalSearchId = pConfigSettingOption.RecordId.m_iValue;
                if (iLocalSearchId > 0) {
                    this.m_cfgSettingAccess.Update(pConfigSettingOption);
                } else {
                    this.m_cfgSettingAccess.Insert(pConfigSettingOption);
                }
            }
            catch (Exception) {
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
                pConfigSettingOption = pReturnedConfigSettings[0];
            }
            catch (Exception) {
                pConfigSettingOption = new ConfigSetting();
            }
            pConfigSettingOption.ApplicationCode.Value = "";
            pConfigSettingOption.TaskCode.Value = sUserName;
            pConfigSettingOption.KeyCode.Value = MxForDefaultStartupView.s_REQUESTTYPE;
            pConfigSettingOption.IntegerValue.m_iValue = 0;
            string sSearch = MxForDefaultStartupView.s_EXPRS;
            pConfigSettingOption.StringValue.m_sValue = sSearch;

            try {
                int iLocalSearchId = pConfigSettingOption.RecordId.m_iValue;
                if (iLocalSearchId > 0) {
                    this.m_cfgSettingAccess.Update(pConfigSettingOption);
                } else {
                    this.m_cfgSettingAccess.Insert(pConfigSettingOption);
                }
            }
            catch (Exception) {
                this.m_cfgSettingAccess.Insert(pConfigSettingOption);
            }
        }
    }
}
