/*
 * Reads, inserts, updates and deletes quota header records through m_qta, and keeps each quota's
 * twelve monthly child rows (a percentage in Milestone and an amount in Amount) through m_qms.
 * Both query objects are created in the constructor, shared by every method and released in
 * Dispose. ReadList filters headers by the caller's privacy rights, then loads the child rows for
 * all returned quotas in two batched queries keyed by "Data_Machine_Id + delimiter +
 * Sequence_Number" and copies them onto each Quota. Insert and Update write the header first and
 * then call SaveMilestones for the months. The dashboard metric methods run ReadList again and
 * count or sum the quotas into two-column DataTables grouped by a quota field.
 */
using BridaTix;
using System;
using System.Collections;
using System.Data;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;

namespace Valraria.Data
{
    /// <summary>
    /// QuotaAccess provides all the elements necessary to create, read, update, and delete Quotas
    /// from the Valraria address book.
    /// </summary>
    public partial class QuotaAccess : MxAbAccessFiscal
    {
        /// <summary>
        /// Query object for quota header rows. Each method clears it before setting a filter, so
        /// that no filter or field left by an earlier call applies to the next one.
        /// </summary>
        private IQuota m_qta;
        /// <summary>
        /// Query object for the monthly child rows of a quota, keyed by Quota_Data_Machine_Id,
        /// Quota_Sequence_Number and MonthNumber; reused by the two load methods, SaveMilestones,
        /// SetMilestone and UpdateMilestone.
        /// </summary>
        private IQuotaMilestones m_qms;

        /// <summary>
        /// Fills each ArrayList in hashMilestones with the Milestone percentages of that quota's
        /// child rows, as strings in month order. Every key must already map to an empty ArrayList,
        /// as ReadList arranges. One child query covers all keys, instead of one query per quota.
        /// </summary>
        private void AddMilestonePercentages(Hashtable hashMilestones)
        {
            m_qms.Clear();
            // The outer SubFilterStart holds one nested SubFilterStart(true, false)/SubFilterEnd
            // pair per key, and the outer SubFilterEnd closes it after the loop; the pairs must
            // stay balanced for the filter to be built.
            m_qms.SubFilterStart(false, false);
            foreach (string key in hashMilestones.Keys)
            {
                try
                {
                    // A key splits into its two number parts; for example machine 3 and sequence
                    // 17 give the parts "3" and "17". A key without exactly two parts adds no
                    // filter, and an int.Parse failure is swallowed by the empty catch, so that
                    // key is skipped as well.
                    string[] strArray = key.Split(MxConstants.Strings.COLLECTION_KEY_DELIMITER.ToCharArray());
                    if (strArray.Length == 2)
                    {
                        int machinePart = int.Parse(strArray[0].ToString());
                        int sequencePart = int.Parse(strArray[1].ToString());
                        m_qms.SubFilterStart(true, false);
                        m_qms.Quota_Data_Machine_Id = machinePart;
                        m_qms.Quota_Sequence_Number = sequencePart;
                        m_qms.SubFilterEnd();
                    }
                }
                catch (Exception)
                { }
            }
            m_qms.SubFilterEnd();
            // Sorting by MonthNumber inside each quota makes list index 0 month 1 and index 11
            // month 12, which is the order ReadList relies on when it copies the values onto
            // QuotaWeightMonth1..12.
            m_qms.SetSortOrder("Quota_Data_Machine_Id,Quota_Sequence_Number,MonthNumber");
            if (m_qms.Select(0))
            {
               // The key is rebuilt from the returned row with the same format ReadList used, so
               // each row appends to the list of its own quota. Values are stored as strings and
               // parsed back to double in ReadList.
               do
               {
                   (hashMilestones[Convert.ToString(m_qms.Quota_Data_Machine_Id) + MxConstants.Strings.COLLECTION_KEY_DELIMITER + Convert.ToString(m_qms.Quota_Sequence_Number)] as ArrayList).Add(Convert.ToString(m_qms.Milestone));
               } while (m_qms.GetNext());
               // EndSelect closes the cursor only when Select returned rows; when no child rows
               // match, the lists stay empty and ReadList leaves the monthly fields as they were.
               m_qms.EndSelect();
            }
        }

        /// <summary>
        /// Uses the same filter and sort as AddMilestonePercentages, but collects each child row's
        /// Amount instead of its Milestone, so ReadList can load saved monthly amounts alongside
        /// the percentages.
        /// </summary>
        private void AddMilestonePercentages2(Hashtable hashMilestones)
        {
            m_qms.Clear();
            m_qms.SubFilterStart(false, false);
            foreach (string key in hashMilestones.Keys)
            {
                try
                {
                    string[] strArray = key.Split(MxConstants.Strings.COLLECTION_KEY_DELIMITER.ToCharArray());
                    if (strArray.Length == 2)
                    {
                        int machinePart = int.Parse(strArray[0].ToString());
                        int sequencePart = int.Parse(strArray[1].ToString());
                        m_qms.SubFilterStart(true, false);
                        m_qms.Quota_Data_Machine_Id = machinePart;
                        m_qms.Quota_Sequence_Number = sequencePart;
                        m_qms.SubFilterEnd();
                    }
                }
                catch (Exception)
                { }
            }
            m_qms.SubFilterEnd();
            m_qms.SetSortOrder("Quota_Data_Machine_Id,Quota_Sequence_Number,MonthNumber");
            if (m_qms.Select(0))
            {
               // Appends the Amount of each child row, in month order, to the list of its quota;
               // ReadList treats an amount of 0 as unsaved and computes it from the weight
               // instead.
               do
               {
                   (hashMilestones[Convert.ToString(m_qms.Quota_Data_Machine_Id) + MxConstants.Strings.COLLECTION_KEY_DELIMITER + Convert.ToString(m_qms.Quota_Sequence_Number)] as ArrayList).Add(Convert.ToString(m_qms.Amount));
               } while (m_qms.GetNext());
               m_qms.EndSelect();
            }
        }

        /// <summary>
        /// Makes the child rows of one quota match the twelve given amounts: rows that exist and
        /// differ are updated, and months with no row are inserted. quotaValue is needed to
        /// recompute the percentage of every row written.
        /// </summary>
        private void SaveMilestones(int dataMachineId, int sequenceNum, double quotaValue,
                                    double amount1, double amount2, double amount3, double amount4,
                                    double amount5, double amount6, double amount7, double amount8,
                                    double amount9, double amount10, double amount11, double amount12)
        {
            double[] amounts = new double[] { amount1, amount2, amount3, amount4, amount5, amount6,
                                              amount7, amount8, amount9, amount10, amount11, amount12 };
            // found[i] records that a child row for month i + 1 already exists, so the second loop
            // inserts only the missing months and never creates a duplicate row.
            bool[] found = new bool[12];

            // Update the existing child percentage records whose amount has changed
            m_qms.Clear();
            m_qms.Quota_Data_Machine_Id = dataMachineId;
            m_qms.Quota_Sequence_Number = sequenceNum;
            if (m_qms.Select(0))
            {
                do
                {
                    // MonthNumber runs 1..12 and maps to index 0..11; a row with a month outside
                    // that range is ignored and is neither updated nor counted.
                    int index = m_qms.MonthNumber - 1;
                    if (0 <= index && index < 12)
                    {
                        found[index] = true;
                        // Only rows whose stored Amount differs from the new one are rewritten; a
                        // row with an equal amount is left untouched, Milestone included.
                        // UpdateMilestone writes to the row the cursor is on, so it must run
                        // inside this loop.
                        if (m_qms.Amount != amounts[index])
                        {
                            UpdateMilestone(quotaValue, amounts[index]);
                        }
                    }
                } while (m_qms.GetNext());
                m_qms.EndSelect();
            }

            // Insert the months that have no child record yet
            for (int month = 1; month <= 12; ++month)
            {
                // Inserts run only after EndSelect, because SetMilestone calls Clear on m_qms and
                // would discard the cursor the update loop is walking.
                if (!found[month - 1])
                {
                    SetMilestone(dataMachineId, sequenceNum, month, quotaValue, amounts[month - 1]);
                }
            }
        }

        /// <summary>
        /// Inserts one child row. The percentage is the month's share of the quota, rounded to two
        /// places: an amount of 2500 against a quotaValue of 30000 gives 2500 / 30000 * 100 =
        /// 8.333... and stores 8.33.
        /// </summary>
        private void SetMilestone(int sourceDataMachineId, int sourceSequenceNum, int monthNum, double quotaValue, double milestone)
        {
            m_qms.Clear();
            m_qms.Quota_Data_Machine_Id = sourceDataMachineId;
            m_qms.Quota_Sequence_Number = sourceSequenceNum;
            m_qms.MonthNumber = monthNum;
            m_qms.Amount = milestone;
            // A quotaValue of 0 stores a percentage of 0 rather than dividing by zero.
            m_qms.Milestone = (quotaValue != 0      ? System.Math.Round(milestone / quotaValue * 100, 2)                  : 0);

            m_qms.Insert();
        }

        /// <summary>
        /// Precondition: m_qms is positioned on the child row to change inside an open Select.
        /// Recomputes the percentage with the same formula and zero guard as SetMilestone, then
        /// writes amount and percentage with Update.
        /// </summary>
        private void UpdateMilestone(double quotaValue, double milestone)
        {
            m_qms.Milestone = (quotaValue != 0 ? System.Math.Round(milestone / quotaValue * 100, 2) : 0);

            m_qms.Amount = milestone;
            m_qms.Update();
        }

        /// <summary>
        /// Tells whether sID names the owner sOwner or one of the groups in gril. The text
        /// comparisons are case-insensitive because both sides are upper-cased before CompareTo.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool IsInList(string sOwner, GroupList gril, string sID)
        {
            // An empty sID counts as a match, so a record with no owner id is treated as
            // accessible.
            if (0 == sID.Length || 0 == sID.CompareTo(""))
                return true;

            //make sure the owner is a user
            if (0 == sOwner.ToUpper().CompareTo(sID.ToUpper()))
                return true;

            // Walks every group and compares its InternalGroupId text with sID; the first match
            // returns true, and false is returned only after all groups fail to match.
            IEnumerator ienum = gril.GetEnumerator();

            while (ienum.MoveNext())
            {
                Group curr = ienum.Current as Group;
                if (0 == curr.InternalGroupId.ToString().ToUpper().CompareTo(sID.ToUpper()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets up the base address-book fields and then creates the two query objects used by all
        /// other methods. The flag named disposeOnError is set only after both CreateObject calls
        /// succeed.
        /// </summary>
        public QuotaAccess(IMaHost pMaHost, string sLoginString)
            : base()
        {
            bool disposeOnError = false;

            try
            {
                InitAbFields(ref pMaHost, sLoginString);

                m_qta = pMaHost.CreateObject("Quota", sLoginString) as IQuota;
                m_qms = pMaHost.CreateObject("QuotaMilestones", sLoginString) as IQuotaMilestones;

                // When anything above throws, this line is not reached, so the finally block
                // disposes the base before the exception leaves the constructor.
                disposeOnError = true;
            }
            finally
            {
                if (!disposeOnError)
                {
                    // Calls base.Dispose rather than this class's Dispose, because the override
                    // would run FreeObjects on query objects that may never have been created.
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Clears and then releases both COM query objects; after this call neither field may be
        /// used again, so it runs only from Dispose(true).
        /// </summary>
        private void FreeObjects()
        {
            m_qta.Clear();
            m_qms.Clear();

            MxAccess.ReleaseComObject(m_qta);
            MxAccess.ReleaseComObject(m_qms);
        }

        /// <summary>
        /// Returns the quotas matching sSearchString, up to the count passed to Select (the shorter
        /// overloads pass 0). Each Quota gets an AccessPermitted flag and, when all twelve child
        /// rows exist, its monthly weights and amounts. Errors while loading the months of one
        /// quota are swallowed, so that quota is returned with its monthly fields as loaded by
        /// Internal_Fetch.
        /// </summary>
        public QuotaList ReadList(string sSearchString, int iMaxRecords)
        {
            QuotaList qtal = new QuotaList();
            Hashtable htMilestones = null;
            Hashtable htAmounts = null;
            ArrayList arlMilestones = null;
            ArrayList arlAmounts = null;
            User loggedInUser = null;
            GroupList grl = null;

            try
            {
                m_qta.Clear();

                // Get the logged in user before we initialize the search
                loggedInUser = GetLoggedInUser(m_sLoginString);

                // Get the logged in user and all groups they belong to before we initialize the search
                ArrayList alIds = new ArrayList();
                // alIds holds the logged-in user's id followed by the ids of all the user's
                // groups; these are the ids tried as owner or read-only holder in the privacy
                // filter below.
                alIds.Add(loggedInUser.UserId.ToString());

                // Get the groups the user belongs to and add the user name followed by the group names
                grl = GetGroupListForLoggedInUser(m_sLoginString);
                foreach (Group grp in grl)
                {
                    alIds.Add(grp.InternalGroupId.ToString());
                }

                // Users allowed to modify other users' private entries skip the privacy filter,
                // and their quotas are never marked as denied below.
                bool bAdmin = loggedInUser.Rights.AllowModifyOtherUsersPrivateEntries.Value;

                // A search string that starts with GET_ALL_PRIVATE also skips the privacy filter.
                // The prefix is removed as 7 characters: a string of exactly 7 characters becomes
                // empty, and a longer one keeps what follows them.
                if (sSearchString != null && sSearchString.StartsWith(MxConstants.Strings.GET_ALL_PRIVATE.ToString()))
                {
                    bAdmin = true;
                    //remove get_all_priv
                    if (7 == sSearchString.Length)
                    {
                        sSearchString = "";
                    }
                    else
                    {
                        sSearchString = sSearchString.Substring(7);
                    }
                }
                else if (!bAdmin)
                {
                    // For users without that right, a sub-filter on ReadPriv, Private, ReadOnly_Id
                    // and Owner_Id built from alIds limits which headers Select can return.
                    m_qta.SubFilterStart(false, false);
                    m_qta.ReadPriv = 0;

                    // Add the user ID and group IDs
                    m_qta.Private = 0;
                    foreach (object o in alIds)
                    {
                        m_qta.ReadOnly_Id = o.ToString();
                        m_qta.Owner_Id = o.ToString();
                    }
                    m_qta.SubFilterEnd();
                }

                // A remaining non-empty search string is turned into further filters on m_qta by
                // QuotaSearchString; a null or empty string adds none.
                if (sSearchString != null && 0 < sSearchString.Length)
                {
                    //use the search string
                    QuotaSearchString search = new QuotaSearchString(m_pMaHost, m_sLoginString, sSearchString);
                    search.SetFilters(ref m_qta);
                }

                htAmounts = new Hashtable();
                htMilestones = new Hashtable();

                // Every returned header gets an empty ArrayList in both hashtables under the same
                // key, for example "3" + delimiter + "17" for machine 3 and sequence 17; the child
                // loaders depend on these lists existing.
                if (m_qta.Select(iMaxRecords))
                {
                    do
                    {
                        htAmounts[Convert.ToString(m_qta.Data_Machine_Id) + MxConstants.Strings.COLLECTION_KEY_DELIMITER + Convert.ToString(m_qta.Sequence_Number)] = new ArrayList();
                        htMilestones[Convert.ToString(m_qta.Data_Machine_Id) + MxConstants.Strings.COLLECTION_KEY_DELIMITER + Convert.ToString(m_qta.Sequence_Number)] = new ArrayList();

                        Quota qta = new Quota();
                        qta.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
                        // A header that Internal_Fetch cannot load is left out of the list, but
                        // its key stays in both hashtables and its child rows are still queried.
                        if (qta.Internal_Fetch(m_qta))
                        {
                            // test security
                            int accessPermitted;
                            // Access is denied only when the user lacks the modify right, the
                            // quota has a non-empty Owner, and IsInList finds the Owner_Id to be
                            // neither the user nor one of the user's groups.
                            if (!loggedInUser.Rights.AllowModifyOtherUsersPrivateEntries.Value && 0 != qta.Owner.ToString().Length && !IsInList(loggedInUser.UserId.ToString(), grl, m_qta.Owner_Id))
                                accessPermitted = 0;
                            else
                                accessPermitted = 1;

                            qta.AccessPermitted = (1 == accessPermitted);

                            // This object is added to the collection whether or not it has benn "inserted" because
                            // it's limited by m_iMaxRecords property and overriding that behavior seems inappropriate.
                            qtal.Add(qta);

                        }
                    } while (m_qta.GetNext());

                    // The header cursor is closed before the child rows are loaded, since the two
                    // load methods run their own Select on m_qms.
                    m_qta.EndSelect();
                    
                    // Now that we've inserted these objects we need to enumerate them and load the amounts
                    AddMilestonePercentages(htMilestones);
                    AddMilestonePercentages2(htAmounts);
                }

                else if (2007 != m_qta.GetLastEventCode())
                {
                    // When Select returns nothing, a last event code of 2007 yields an empty list;
                    // any other code becomes MxMaAccessReadException with the event text.
                    throw new MxMaAccessReadException(m_qta.GetLastEventDesc());
                }

                // Joins each returned quota with its two lists through the same key format built
                // from its data machine id and sequence number.
                foreach (Quota quota in qtal)
                {
                    try
                    {
                        // Retrieve the equivalent ArrayLists from the hashtables
                        String id = quota.m_xDataMachineId.ToString() + MxConstants.Strings.COLLECTION_KEY_DELIMITER + quota.m_xSequenceNumber.ToString();
                        // The months are set only when both lists exist and each holds exactly 12
                        // values; a quota with missing or extra child rows keeps its monthly
                        // fields unchanged.
                        if (htMilestones.ContainsKey(id) && htAmounts.ContainsKey(id))
                        {
                            arlMilestones = htMilestones[id] as ArrayList;
                            arlAmounts = htAmounts[id] as ArrayList;
                            //twelve months in a year
                            if (12 == arlMilestones.Count && 12 == arlAmounts.Count)
                            {
                                // Weights are copied in list order, which AddMilestonePercentages
                                // sorted by MonthNumber, so arlMilestones[0] is month 1.
                                quota.QuotaWeightMonth1.Value = Double.Parse(arlMilestones[0].ToString());
                                quota.QuotaWeightMonth2.Value = Double.Parse(arlMilestones[1].ToString());
                                quota.QuotaWeightMonth3.Value = Double.Parse(arlMilestones[2].ToString());
                                quota.QuotaWeightMonth4.Value = Double.Parse(arlMilestones[3].ToString());
                                quota.QuotaWeightMonth5.Value = Double.Parse(arlMilestones[4].ToString());
                                quota.QuotaWeightMonth6.Value = Double.Parse(arlMilestones[5].ToString());
                                quota.QuotaWeightMonth7.Value = Double.Parse(arlMilestones[6].ToString());
                                quota.QuotaWeightMonth8.Value = Double.Parse(arlMilestones[7].ToString());
                                quota.QuotaWeightMonth9.Value = Double.Parse(arlMilestones[8].ToString());
                                quota.QuotaWeightMonth10.Value = Double.Parse(arlMilestones[9].ToString());
                                quota.QuotaWeightMonth11.Value = Double.Parse(arlMilestones[10].ToString());
                                quota.QuotaWeightMonth12.Value = Double.Parse(arlMilestones[11].ToString());

                                // If an amount was saved, load it; otherwise calculate it from the weight.
                                if (Double.Parse(arlAmounts[0].ToString()) != 0)
                                    quota.QuotaAmountMonth1.Value = Double.Parse(arlAmounts[0].ToString());
                                else
                                    quota.QuotaAmountMonth1.Value = System.Math.Round(quota.QuotaWeightMonth1.m_dValue * quota.QuotaValue.m_dValue / 100, 2);

                                // A saved amount of 0 is replaced by weight * quota value / 100
                                // rounded to two places; for example a weight of 8.33 on a quota
                                // value of 30000 gives 8.33 * 30000 / 100 = 2499.
                                if (Double.Parse(arlAmounts[1].ToString()) != 0)
                                    quota.QuotaAmountMonth2.Value = Double.Parse(arlAmounts[1].ToString());
                                else
                                    quota.QuotaAmountMonth2.Value = System.Math.Round(quota.QuotaWeightMonth2.m_dValue * quota.QuotaValue.m_dValue / 100, 2);

                                if (Double.Parse(arlAmounts[2].ToString()) != 0)
                                    quota.QuotaAmountMonth3.Value = Double.Parse(arlAmounts[2].ToString());
                                else
                                    quota.QuotaAmountMonth3.Value = System.Math.Round(quota.QuotaWeightMonth3.m_dValue * quota.QuotaValue.m_dValue / 100, 2);

                                if (Double.Parse(arlAmounts[3].ToString()) != 0)
                                    quota.QuotaAmountMonth4.Value = Double.Parse(arlAmounts[3].ToString());
                                else
                                    quota.QuotaAmountMonth4.Value = System.Math.Round(quota.QuotaWeightMonth4.m_dValue * quota.QuotaValue.m_dValue / 100, 2);

                                if (Double.Parse(arlAmounts[4].ToString()) != 0)
                                    quota.QuotaAmountMonth5.Value = Double.Parse(arlAmounts[4].ToString());
                                else
                                    quota.QuotaAmountMonth5.Value = System.Math.Round(quota.QuotaWeightMonth5.m_dValue * quota.QuotaValue.m_dValue / 100, 2);

                                if (Double.Parse(arlAmounts[5].ToString()) != 0)
                                    quota.QuotaAmountMonth6.Value = Double.Parse(arlAmounts[5].ToString());
                                else
                                    quota.QuotaAmountMonth6.Value = System.Math.Round(quota.QuotaWeightMonth6.m_dValue * quota.QuotaValue.m_dValue / 100, 2);

                                if (Double.Parse(arlAmounts[6].ToString()) != 0)
                                    quota.QuotaAmountMonth7.Value = Double.Parse(arlAmounts[6].ToString());
                                else
                                    quota.QuotaAmountMonth7.Value = System.Math.Round(quota.QuotaWeightMonth7.m_dValue * quota.QuotaValue.m_dValue / 100, 2);

                                if (Double.Parse(arlAmounts[7].ToString()) != 0)
                                    quota.QuotaAmountMonth8.Value = Double.Parse(arlAmounts[7].ToString());
                                else
                                    quota.QuotaAmountMonth8.Value = System.Math.Round(quota.QuotaWeightMonth8.m_dValue * quota.QuotaValue.m_dValue / 100, 2);

                                if (Double.Parse(arlAmounts[8].ToString()) != 0)
                                    quota.QuotaAmountMonth9.Value = Double.Parse(arlAmounts[8].ToString());
                                else
                                    quota.QuotaAmountMonth9.Value = System.Math.Round(quota.QuotaWeightMonth9.m_dValue * quota.QuotaValue.m_dValue / 100, 2);

                                if (Double.Parse(arlAmounts[9].ToString()) != 0)
                                    quota.QuotaAmountMonth10.Value = Double.Parse(arlAmounts[9].ToString());
                                else
                                    quota.QuotaAmountMonth10.Value = System.Math.Round(quota.QuotaWeightMonth10.m_dValue * quota.QuotaValue.m_dValue / 100, 2);

                                if (Double.Parse(arlAmounts[10].ToString()) != 0)
                                    quota.QuotaAmountMonth11.Value = Double.Parse(arlAmounts[10].ToString());
                                else
                                    quota.QuotaAmountMonth11.Value = System.Math.Round(quota.QuotaWeightMonth11.m_dValue * quota.QuotaValue.m_dValue / 100, 2);

                                if (Double.Parse(arlAmounts[11].ToString()) != 0)
                                    quota.QuotaAmountMonth12.Value = Double.Parse(arlAmounts[11].ToString());
                                else
                                    quota.QuotaAmountMonth12.Value = System.Math.Round(quota.QuotaWeightMonth12.m_dValue * quota.QuotaValue.m_dValue / 100, 2);
                            }
                        }
                    }
                    catch (Exception)
                    { /* Consume the Exception and move on */ }
                }
            }
            catch (COMException comEx)
            {
                // Every COM failure inside the read is rethrown as MxMaAccessComException carrying
                // the full text of the original exception; other exception types pass through
                // unchanged.
                throw new MxMaAccessComException(comEx.ToString());
            }

            return qtal;
        }

        /// <summary>
        /// Same as ReadList(sSearchString, 0).
        /// </summary>
        public QuotaList ReadList(string sSearchString)
        {
            return ReadList(sSearchString, 0);
        }

        /// <summary>
        /// Reads with an empty search string and a record limit of 0, so only the privacy filter
        /// applies; ComputeMetricForRecords uses this path.
        /// </summary>
        public QuotaList ReadList()
        {
            return ReadList("", 0);
        }

        /// <summary>
        /// Inserts pQuota as a new header and then creates its twelve monthly child rows. With
        /// isTemplate the header is stored as Record_Type 0 with its territory, team and sales
        /// leader cleared; otherwise as Record_Type 1.
        /// </summary>
        public void Insert(Quota pQuota, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool isTemplate)
        {
            try
            {
                m_qta.Clear();

                bool bModified = false;

                // SqlFetch with true copies pQuota's fields into m_qta for an insert; a false
                // return stops the insert before anything is written.
                if (!pQuota.SqlFetch(m_qta, true, ref bModified))
                {
                    throw new MxSaveObjectPropsException();
                }

                if (isTemplate)
                {
                    m_qta.Record_Type = 0;
                    m_qta.Territory_Id = 0;
                    m_qta.Team_Id = 0;
                    m_qta.SalesLeader_Id = "";
                }
                else m_qta.Record_Type = 1;

                // The header insert must succeed before any child row is written, because the
                // child rows are keyed by the ids the inserted header carries.
                if (!m_qta.Insert())
                {
                    throw new MxMaAccessInsertException(m_qta.GetLastEventDesc());
                }

                // The monthly amounts are captured before Internal_Fetch reloads pQuota from
                // m_qta, so the values saved are the ones the caller supplied even if that reload
                // changes these fields.
                double milestoneAmount1 = pQuota.QuotaAmountMonth1.m_dValue;
                double milestoneAmount2 = pQuota.QuotaAmountMonth2.m_dValue;
                double milestoneAmount3 = pQuota.QuotaAmountMonth3.m_dValue;
                double milestoneAmount4 = pQuota.QuotaAmountMonth4.m_dValue;
                double milestoneAmount5 = pQuota.QuotaAmountMonth5.m_dValue;
                double milestoneAmount6 = pQuota.QuotaAmountMonth6.m_dValue;
                double milestoneAmount7 = pQuota.QuotaAmountMonth7.m_dValue;
                double milestoneAmount8 = pQuota.QuotaAmountMonth8.m_dValue;
                double milestoneAmount9 = pQuota.QuotaAmountMonth9.m_dValue;
                double milestoneAmount10 = pQuota.QuotaAmountMonth10.m_dValue;
                double milestoneAmount11 = pQuota.QuotaAmountMonth11.m_dValue;
                double milestoneAmount12 = pQuota.QuotaAmountMonth12.m_dValue;

                // Reloading gives pQuota the data machine id and sequence number of the new
                // header, which SaveMilestones needs as the child key.
                pQuota.Internal_Fetch(m_qta);

                double quotaValue = pQuota.QuotaValue.m_dValue;
                int    sequenceNum = pQuota.m_xSequenceNumber.m_iValue;
                int    dataMachineId = pQuota.m_xDataMachineId.m_iValue;

                // Update the child percentage records
                SaveMilestones(dataMachineId, sequenceNum, quotaValue,
                               milestoneAmount1, milestoneAmount2, milestoneAmount3, milestoneAmount4,
                               milestoneAmount5, milestoneAmount6, milestoneAmount7, milestoneAmount8,
                               milestoneAmount9, milestoneAmount10, milestoneAmount11, milestoneAmount12);
            }
            catch (COMException comEx)
            {
                throw new MxMaAccessComException(comEx.ToString());
            }
        }

        /// <summary>
        /// Updates the header of pQuota when any field changed and then brings its twelve monthly
        /// child rows in line with the quota's monthly amounts. Throws MxFindObjectException when
        /// no header matches the quota's key.
        /// </summary>
        public void Update(Quota pQuota)
        {
            //try to update
            try
            {
                // Amounts are read before any reload of pQuota, so the monthly values saved are
                // the caller's even when Internal_Fetch runs below.
                double milestoneAmount1 = pQuota.QuotaAmountMonth1.m_dValue;
                double milestoneAmount2 = pQuota.QuotaAmountMonth2.m_dValue;
                double milestoneAmount3 = pQuota.QuotaAmountMonth3.m_dValue;
                double milestoneAmount4 = pQuota.QuotaAmountMonth4.m_dValue;
                double milestoneAmount5 = pQuota.QuotaAmountMonth5.m_dValue;
                double milestoneAmount6 = pQuota.QuotaAmountMonth6.m_dValue;
                double milestoneAmount7 = pQuota.QuotaAmountMonth7.m_dValue;
                double milestoneAmount8 = pQuota.QuotaAmountMonth8.m_dValue;
                double milestoneAmount9 = pQuota.QuotaAmountMonth9.m_dValue;
                double milestoneAmount10 = pQuota.QuotaAmountMonth10.m_dValue;
                double milestoneAmount11 = pQuota.QuotaAmountMonth11.m_dValue;
                double milestoneAmount12 = pQuota.QuotaAmountMonth12.m_dValue;

                m_qta.Clear();
                // The filter comes from the quota's key string, and Select(1) asks for a single
                // header.
                Quota.InitIQueryFromKeyString(ref m_qta, pQuota.m_key.ToString());

                if (m_qta.Select(1))
                {
                    // Load any modified fields
                    bool modified = false;

                    // SqlFetch with false reports through modified whether any field differs; only
                    // then is the header written and reloaded, while SaveMilestones runs in both
                    // cases.
                    if (pQuota.SqlFetch(m_qta, false, ref modified))
                    {
                        if (modified)
                        {
                            if (!m_qta.Update())
                            {
                                throw new MxMaAccessUpdateException(m_qta.GetLastEventDesc());
                            }

                            pQuota.Internal_Fetch(m_qta);
                        }

                        // quotaValue is read after the possible reload, so the percentages of
                        // rewritten months use the quota value just saved.
                        double quotaValue = pQuota.QuotaValue.m_dValue;
                        int dataMachineId = pQuota.m_xDataMachineId.m_iValue;
                        int sequenceNum = pQuota.m_xSequenceNumber.m_iValue;

                        // Update the child percentage records
                        SaveMilestones(dataMachineId, sequenceNum, quotaValue,
                                       milestoneAmount1, milestoneAmount2, milestoneAmount3, milestoneAmount4,
                                       milestoneAmount5, milestoneAmount6, milestoneAmount7, milestoneAmount8,
                                       milestoneAmount9, milestoneAmount10, milestoneAmount11, milestoneAmount12);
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
            catch (COMException comEx)
            {
                throw new MxMaAccessComException(comEx.ToString());
            }
        }

        /// <summary>
        /// Fills salesTeams with the non-export sales teams the logged-in user belongs to, sorted
        /// by name, and otherMembers with each distinct member of those teams. withLeaderRoleOnly
        /// keeps only teams where the user has the team leader role. Both lists are cleared first,
        /// so previous contents are replaced.
        /// </summary>
        public void ReadSalesTeamsForLoggedInUser([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool withLeaderRoleOnly, ref OptionList salesTeams, ref OptionList otherMembers)
        {
            salesTeams.Clear();
            otherMembers.Clear();

            ITeamMember objO = null;
            ITeam objT = null;
            StringBuilder sb = new StringBuilder();
            MxKey key;

            // Two local query objects are created for this call only and released at its end; the
            // shared m_qta and m_qms are not touched.
            objO = m_pMaHost.CreateObject(MxConstants.Type.TEAM_MEMBER, m_sLoginString) as ITeamMember;
            objT = m_pMaHost.CreateObject(MxConstants.Type.TEAM, m_sLoginString) as ITeam;

            objO.Clear();

            // The first query finds the user's own membership rows in non-dynamic sales teams,
            // which yields the candidate team ids.
            objO.Team_Type = (int)MxConstants.TeamTypes.SALES_TEAM;
            objO.Owner_Id = GetLoggedInUserId();
            objO.Dynamic_Team = 0;

            if (withLeaderRoleOnly)
            {
                objO.Member_Role = (int)MxConstants.TeamMemberRole.TEAM_LEADER;
            }

            if (objO.Select(0))
            {
                do
                {
                    sb.Append(Convert.ToString(objO.Team_Id));
                    sb.Append(",");
                } while (objO.GetNext());
                objO.EndSelect();
            }

            // The ids are joined with commas and the trailing comma trimmed; for team ids 4 and 9
            // the builder holds "4,9," and teamIds becomes "4,9". With no memberships the string
            // is empty and both lists stay empty.
            string teamIds = sb.ToString().Trim(",".ToCharArray());
            if (0 < teamIds.Length)
            {
                key = new MxKey();

                objT.Clear();

                objT.Team_Type = (int)MxConstants.TeamTypes.SALES_TEAM;
                objT.Team_Code = (int)MxConstants.TeamTeamCodes.NONE; //not an export team
                // The team query is limited to the collected ids through the TEAM_ID_FILTER_ID
                // enum value and further to Team_Code NONE, so export teams drop out here.
                objT.SetEnumValue(MxConstants.ContextKeys.TEAM_ID_FILTER_ID, teamIds);
                objT.SetSortOrder("Name");

                // The id list is rebuilt from the teams that passed this filter, so the member
                // query below only covers teams that were added to salesTeams.
                sb = new StringBuilder();
                if (objT.Select(0))
                {
                    do
                    {
                        key.ObjectName = MxConstants.Type.TEAM;
                        key.Value = Convert.ToString(objT.Team_Id);
                        salesTeams.Add(new Option(0, objT.Name.ToString(), key.ToString()));
                        sb.Append(Convert.ToString(objT.Team_Id));
                        sb.Append(",");
                    } while (objT.GetNext());
                    objT.EndSelect();
                }

                teamIds = sb.ToString().Trim(",".ToCharArray());
                if (0 < teamIds.Length)
                {
                    objO.Clear();
                    objO.SetEnumValue(MxConstants.ContextKeys.TEAM_ID_FILTER_ID, teamIds);
                    objO.SetSortOrder("Name");
                    ArrayList ids = new ArrayList();

                    if (objO.Select(0))
                    {
                        do
                        {
                            // Member rows with Team_Code 0 are skipped, and ids records each
                            // Owner_Id already added, so a person in several of the teams appears
                            // in otherMembers once.
                            if (0 != objO.Team_Code && !ids.Contains(objO.Owner_Id))
                            {
                                key.ObjectName = MxConstants.Type.USER;
                                key.Value = objO.Owner_Id;
                                otherMembers.Add(new Option(0, objO.Name.ToString(), key.ToString()));

                                ids.Add(objO.Owner_Id);
                            }
                        } while (objO.GetNext());
                        objO.EndSelect();
                    }
                }
            }

            // Both local query objects are cleared and released once the lists are complete.
            objO.Clear();     MxAccess.ReleaseComObject(objO);
            objT.Clear();     MxAccess.ReleaseComObject(objT);
        }

        /// <summary>
        /// Returns the description of the quota named by quotaKey, or "" when the key's Value1 is
        /// empty, no quota matches, or no description is returned. A key for any other object type
        /// throws MxKeyTypeException.
        /// </summary>
        public string GetDescription(string quotaKey)
        {
            object oDescription = null;
            string sRet = "";
            MxKey key = new MxKey(quotaKey);

            try
            {
                if (key.IsForObject(MxConstants.Type.QUOTA))
                {
                    string val = key.Value1;
                    // An empty Value1 skips the query and returns "".
                    if (0 < val.Length)
                    {
                        m_qta.Clear();
                        m_qta.Quota_Id = key.Value1;
                        if (m_qta.Select(1))
                        {
                            // The description comes back through the out parameter; a null result
                            // leaves sRet as "".
                            oDescription = new object();
                            if (m_qta.GetDescription(out oDescription))
                            {
                                if (null != oDescription)
                                {
                                    sRet = oDescription.ToString();
                                }
                            }
                            m_qta.EndSelect();
                        }
                        // m_qta is cleared again after the read, so no Quota_Id filter remains for
                        // the next call.
                        m_qta.Clear();
                    }
                }
                else
                {
                    throw new MxKeyTypeException(quotaKey);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return sRet;
        }

        /// <summary>
        /// Same as GetDescription(string) with the quota's own key.
        /// </summary>
        public string GetDescription(Quota quota)
        {
            string sKey = quota.m_key.ToString();
            return GetDescription(sKey);
        }

        /// <summary>
        /// Stores description on the quota named by quotaKey. Nothing is written when the key's
        /// Value1 is empty or no quota matches; a key for another object type throws
        /// MxKeyTypeException.
        /// </summary>
        public void SetDescription(string quotaKey, string description)
        {
            MxKey key = new MxKey(quotaKey);

            if (key.IsForObject(MxConstants.Type.QUOTA))
            {
                string val = key.Value1;

                if (0 < val.Length)
                {
                    try
                    {
                        m_qta.Clear();
                        m_qta.Quota_Id = val;
                        // SetDescription is called while the selected record is current, and the
                        // cursor is closed afterwards.
                        if (m_qta.Select(1))
                        {
                            m_qta.SetDescription(description);
                            m_qta.EndSelect();
                        }
                        m_qta.Clear();
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
            else
            {
                throw new MxKeyTypeException(quotaKey);
            }
        }

        /// <summary>
        /// Same as SetDescription(string, string) with the quota's own key.
        /// </summary>
        public void SetDescription(Quota quota, string sDescription)
        {
            SetDescription(quota.m_key.ToString(), sDescription);
        }

        /// <summary>
        /// Deletes the quota whose key is sKey. A key for another object type throws
        /// MxKeyTypeException, a key matching no quota throws MxFindObjectException, and a failed
        /// delete throws MxMaAccessDeleteException.
        /// </summary>
        public void Delete(string sKey)
        {
            try
            {
                bool isQuotaKey;
                // The key object is disposed right after its type is checked; only the key string
                // is used for the query.
                using (MxKey key = new MxKey(sKey))
                {
                    isQuotaKey = key.IsForObject(MxConstants.Type.QUOTA);
                }

                if (!isQuotaKey)
                {
                    throw new MxKeyTypeException(sKey);
                }

                // Delete the quota
                m_qta.Clear();
                // The filter is built from the key string, and Select(1) positions m_qta on the
                // record that Delete then removes.
                Quota.InitIQueryFromKeyString(ref m_qta, sKey);

                if (m_qta.Select(1))
                {
                    if (!m_qta.Delete())
                    {
                        throw new MxMaAccessDeleteException();
                    }
                }
                else
                {
                    throw new MxFindObjectException();
                }
            }
            catch (COMException comEx)
            {
                throw new MxMaAccessComException(comEx.ToString());
            }
        }

        /// <summary>
        /// Deletes the quota by its own key with the same find-then-delete steps, but without
        /// checking the key's object type first.
        /// </summary>
        public void Delete(Quota pQuota)
        {
            try
            {
                m_qta.Clear();
                Quota.InitIQueryFromKeyString(ref m_qta, pQuota.m_key.ToString());

                // Delete the quota
                if (m_qta.Select(1))
                {
                    if (!m_qta.Delete())
                    {
                        throw new MxMaAccessDeleteException();
                    }
                }
                else
                {
                    throw new MxFindObjectException();
                }
            }
            catch (COMException comEx)
            {
                throw new MxMaAccessComException(comEx.ToString());
            }
        }

        /// <summary>
        /// Return a specific metric based on a set of required parameters entered by a user.  The executing code is
        /// responsible for ensuring that all parameters are passed in and valid.
        /// </summary>
        /// <param name="metricID">The ID that prefixes the returned metric.</param>
        /// <param name="teamTerritoryLeader">The type of filter</param>
        /// <param name="teamTerritoryLeaderID">The ID of the object to use as the filter</param>
        /// <param name="dateRange">The date range of the data</param>
        /// <param name="function">The function to apply</param>
        /// <param name="primaryField">The field to apply the function to</param>
        /// <param name="groupBy">The field to group by</param>
        /// <param name="sortBy">The field to sort by</param>
        /// <param name="sortOrder">The order to sort by</param>
        public string GetSearchMetricValue(string metricID,
                                           string teamTerritoryLeader,
                                           string teamTerritoryLeaderID,
                                           string dateRange,
                                           string function,
                                           string primaryField,
                                           string groupBy,
                                           string sortBy, int sortOrder)
        {
            // Builds a two-column table (group, value), fills it through ComputeMetricForRecords,
            // optionally sorts it, and formats the result as metricID, METRIC_SEPERATOR, the
            // indicator value text and METRIC_DELIM.
            String dataType = null;
            String result = null;
            String groupLabel = null;
            String valueLabel = null;
            String sortFieldDb = null;
            DataTable dataTable = new DataTable();

            // Resource strings for labels come from the assembly's ErrorMessages resources.
            ResourceManager infoResource = new ResourceManager(MxConstants.Resources.Name + ".ErrorMessages", this.GetType().Assembly);

            if (!string.IsNullOrEmpty(groupBy))
            {
                string groupingDbField = "";
                string strGroupByType = MxConstants.Types.TYPE_STRING;
                bool groupingDbFieldFound = false;

                ////
                // The first column is always the group-by column
                ////

                groupLabel = GetQuotaFieldLabel(groupBy, ref groupingDbField, ref strGroupByType, ref groupingDbFieldFound);
                dataType = MxConstants.Types.TYPE_STRING;

                // The group column is named with the field's display label and typed from the type
                // name GetQuotaFieldLabel returns; that type stays TYPE_STRING when the field is
                // not found.
                dataTable.Columns.Add(groupLabel, Type.GetType(strGroupByType));
                if (strGroupByType != MxConstants.Types.TYPE_STRING)
                {
                    dataTable.Columns[groupLabel].AllowDBNull = true;
                }

                ////
                // The second column is always the aggregate data column
                ////

                if (!string.IsNullOrEmpty(primaryField))
                {
                    string primaryDbField = "";
                    bool primaryFieldDbFound = false;

                    valueLabel = GetQuotaFieldLabel(primaryField, ref primaryDbField, ref dataType, ref primaryFieldDbFound);
                    // Column names in a DataTable must be unique, so a value label equal to the
                    // group label gets a trailing space; for example grouping and summing on the
                    // same field gives "Amount" and "Amount ".
                    if (valueLabel == groupLabel)
                    {
                        valueLabel = valueLabel + " ";
                    }
                }
                else
                {
                    // Without a primary field the value column is an integer column with the
                    // generic value label, since the metric then counts quotas.
                    valueLabel = infoResource.GetString(IndicatorHelpers.labelFieldValue);
                    dataType = MxConstants.Types.TYPE_INTEGER;
                }

                dataTable.Columns.Add(valueLabel, Type.GetType(dataType));
                if (dataType != MxConstants.Types.TYPE_STRING)
                {
                    dataTable.Columns[valueLabel].AllowDBNull = true;
                }
            }
            else
            {
                // Without groupBy the group column has an empty name, and the value column is an
                // integer for COUNT and a double otherwise.
                dataTable.Columns.Add("", Type.GetType(MxConstants.Types.TYPE_STRING));

                if (function == ((int)MxConstants.IExpressChartFunctions.COUNT).ToString())
                {
                    dataTable.Columns.Add(infoResource.GetString(IndicatorHelpers.labelFieldValue), Type.GetType(MxConstants.Types.TYPE_INTEGER));
                    dataTable.Columns[infoResource.GetString(IndicatorHelpers.labelFieldValue)].AllowDBNull = true;
                }
                else
                {
                    dataTable.Columns.Add("", Type.GetType(MxConstants.Types.TYPE_DOUBLE));
                }
            }

            // Get the dataset...
            dataTable = ComputeMetricForRecords(dataTable, teamTerritoryLeader, teamTerritoryLeaderID, dateRange,
                function, primaryField, groupBy);

            // Apply sorting
            DataRow[] drSorted;
            // Sort direction: a sortOrder of 0 sorts descending and any other value ascending.
            String orderBy;
            if (!string.IsNullOrEmpty(sortBy))
            {
                // The sort column is found through the display label of sortBy, the same label
                // used to name the table's columns above.
                sortFieldDb = GetSortMetricFieldName(sortBy);
                if (sortOrder == 0)
                {
                    orderBy = MxConstants.SmallStrings.DESCENDING;
                }
                else
                {
                    orderBy = MxConstants.SmallStrings.ASCENDING;
                }
                // DataTable.Select with an empty filter returns all rows, ordered by the given
                // sort expression.
                drSorted = dataTable.Select("", sortFieldDb + " " + orderBy);
                result = GetDashboardIndicatorValue(drSorted, groupBy);
            }
            else
            {
                result = GetDashboardIndicatorValue(dataTable, groupBy);
            }

            // Output shape: metricID, METRIC_SEPERATOR, the indicator text, then METRIC_DELIM.
            return metricID + MxConstants.Strings.METRIC_SEPERATOR + result + MxConstants.Strings.METRIC_DELIM;
        }

        /// <summary>
        /// The quota metric's rows for the dashboard's list control: the group column and the value column, sorted on
        /// sortBy (sortOrder 0 descending) and cut to numberOfRows (0: all).
        /// </summary>
        public DataTable GetSearchMetricValueForListControl(string teamTerritoryLeader, string teamTerritoryLeaderID, string dateRange,
            string function, string primaryField, string groupBy, int numberOfRows, string fields, string sortBy, int sortOrder)
        {
            // Columns here are named by the raw groupBy and primaryField names, or "Group" and
            // "Value" when those are empty; the value column is typed double, including for
            // counts.
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(string.IsNullOrEmpty(groupBy) ? "Group" : groupBy, typeof(string));
            dataTable.Columns.Add(string.IsNullOrEmpty(primaryField) ? "Value" : primaryField, typeof(double));
            dataTable = ComputeMetricForRecords(dataTable, teamTerritoryLeader, teamTerritoryLeaderID, dateRange, function, primaryField, groupBy);
            // The sort column name is wrapped in brackets so a label with spaces still works in
            // the sort expression; an empty sortBy keeps the rows in table order.
            DataRow[] rows = dataTable.Select("", string.IsNullOrEmpty(sortBy) ? "" : "[" + GetSortMetricFieldName(sortBy) + "] " + (sortOrder == 0 ? "DESC" : "ASC"));
            // Clone copies only the schema, and ImportRow then copies the selected rows in sorted
            // order.
            DataTable result = dataTable.Clone();
            // A numberOfRows of 0 or less keeps every row; for example 5 with 12 sorted rows keeps
            // the first 5.
            for (int i = 0; i < rows.Length && (numberOfRows <= 0 || i < numberOfRows); i++)
                result.ImportRow(rows[i]);
            return result;
        }

        /// <summary>
        /// Fills the metric table (group column, value column) from the quotas of the team or
        /// territory (by its key, or by its leader's id) and, when dateRange is a year, of that
        /// fiscal year: the count of quotas per group, or the sum of the primary field.
        /// </summary>
        private DataTable ComputeMetricForRecords(DataTable dataTable, string teamTerritoryLeader, string teamTerritoryLeaderID,
            string dateRange, string function, string primaryField, string groupBy)
        {
            int fiscalYear;
            // Any dateRange that parses as an integer is treated as a fiscal year to match; empty
            // or non-numeric text applies no year filter.
            bool byYear = int.TryParse(dateRange, out fiscalYear);
            // The metric counts quotas when function is the COUNT code or no primary field is
            // given, and sums the primary field otherwise.
            bool count = function == ((int)MxConstants.IExpressChartFunctions.COUNT).ToString() || string.IsNullOrEmpty(primaryField);
            // Quotas come from ReadList(""), so the user's privacy filter applies to the metric as
            // well.
            foreach (Quota quota in ReadList(""))
            {
                // The parent key must equal teamTerritoryLeader exactly, while the owner
                // comparison below ignores case.
                if (!string.IsNullOrEmpty(teamTerritoryLeader) && quota.ParentKey.m_sValue != teamTerritoryLeader)
                    continue;
                if (!string.IsNullOrEmpty(teamTerritoryLeaderID) && string.Compare(quota.Owner.m_sValue, teamTerritoryLeaderID, true) != 0)
                    continue;
                if (byYear && quota.FiscalYear.m_iValue != fiscalYear)
                    continue;
                MxField groupField = string.IsNullOrEmpty(groupBy) ? null : quota.FieldList[groupBy];
                // "" rather than null: the Aggregate* methods find a row's group by comparing its stored text.
                string groupName = groupField == null ? "" : groupField.ToString();
                if (count)
                {
                    AggregateDataForCount(ref dataTable, groupName);
                }
                else
                {
                    double value;
                    MxField valueField = quota.FieldList[primaryField];
                    // The field's text is parsed with the invariant culture; text that does not
                    // parse, or a missing field, leaves value at 0, so that quota adds 0 to its
                    // group's sum.
                    double.TryParse(valueField == null ? "" : valueField.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value);
                    AggregateDataForSum(dataTable, groupName, value);
                }
            }
            return dataTable;
        }

        /// <summary>
        /// Returns the display label of fieldName, which is how the metric tables name their
        /// columns; the database name and type found along the way are discarded.
        /// </summary>
        private String GetSortMetricFieldName(String fieldName)
        {
            string strGroupFieldType = null;
            string strDBName = "";
            bool fieldExists = false;

            return GetQuotaFieldLabel(fieldName, ref strDBName, ref strGroupFieldType, ref fieldExists);
        }

        /// <summary>
        /// Dynamically retrieve the display label for fields based on the 'name' that's passed in.
        /// With that, try to find the normal Valraria object properties for the object type.  Once
        /// we detect a property that matches the desired label, we also want to insert the database name
        /// for that field.
        /// </summary>
        public string GetQuotaFieldLabel(string fieldName, ref string fieldDbName, ref string fieldType, ref bool fieldExists)
        {
            // When no mapping below matches, the label returned is fieldName itself and the ref
            // parameters keep the values the caller passed in.
            string label = fieldName;
            bool found = false;

            // A fresh Quota with labels set supplies the field list, so each field's label and
            // physical name can be read without loading a record.
            Quota quota = new Quota();
            quota.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

            // Find the label based on the dynamically-passed-in field name
            foreach (MxField field in quota.FieldList)
            {
                // Compare the label to find the physical DB name
                if (field.m_sFieldName == fieldName)
                {
                    // The first field whose m_sFieldName equals fieldName, case-sensitively,
                    // supplies the label; the loop then stops.
                    label = field.m_sFieldLabel;

                    found = true;

                    // Types are matched exactly: only MxDateTime and MxDouble get their own type
                    // names, and every other field type, including subclasses of those two, is
                    // reported as a string.
                    if (field.GetType().Equals(typeof(MxDateTime)))
                    {
                        fieldType = MxConstants.Types.TYPE_MX_DATE;
                    }
                    else if (field.GetType().Equals(typeof(MxDouble)))
                    {
                        fieldType = MxConstants.Types.TYPE_DOUBLE;
                    }
                    else
                    {
                        fieldType = MxConstants.Types.TYPE_STRING;
                    }

                    fieldDbName = field.m_PhysicalName;
                    break;
                }
            }

            // Stop if we already found it and set it above
            if (!found)
            {
                // Get the strings resource file for common field names that aren't extended fields
                ResourceManager labelResource = new ResourceManager(
                    MxConstants.Resources.Name + ".ErrorMessages",
                    this.GetType().Assembly);

                #region Specially Coded Field Mappings...

                // The fixed mappings below run only when no quota field matched. The first six
                // compare case-insensitively and keep fieldName as the label; the financial
                // summary ones need an exact match and take their label from resources.
                if (0 == string.Compare(fieldName, "Name", true))
                {
                    fieldDbName = MxConstants.FieldName.ContactLastNameDb;
                    fieldType = MxConstants.Types.TYPE_STRING;
                }
                else if (0 == string.Compare(fieldName, MxConstants.FieldName.ContactFirstName, true))
                {
                    fieldDbName = MxConstants.FieldName.ContactFirstNameDb;
                    fieldType = MxConstants.Types.TYPE_STRING;
                }
                else if (0 == string.Compare(fieldName, MxConstants.FieldName.ContactAddress, true))
                {
                    fieldDbName = MxConstants.FieldName.ContactAddressDb;
                    fieldType = MxConstants.Types.TYPE_INTEGER;
                }
                else if (0 == string.Compare(fieldName, MxConstants.FieldName.ContactCall, true))
                {
                    fieldDbName = MxConstants.FieldName.ContactCallDb;
                    fieldType = MxConstants.Types.TYPE_INTEGER;
                }
                else if (0 == string.Compare(fieldName, MxConstants.Type.QUOTA, true))
                {
                    fieldDbName = MxConstants.FieldName.ContactAmountDb;
                    fieldType = MxConstants.Types.TYPE_DOUBLE;
                }
                else if (0 == string.Compare(fieldName, MxConstants.FieldName.PhysicalName, true))
                {
                    fieldDbName = MxConstants.FieldName.TerritoryName;
                    fieldType = MxConstants.Types.TYPE_STRING;
                }
                else if (fieldName == MxConstants.IndicatorHelpers.financialSummaryStageOneProbability)
                {
                    label = labelResource.GetString(IndicatorHelpers.labelFinancialSummaryStageOneProbability);
                    fieldType = MxConstants.Types.TYPE_DOUBLE;
                    // These database names are Balances-qualified with a trailing space, and the
                    // Actual variants append indicatorDefaultLabelExtension to their label.
                    fieldDbName = MxConstants.TablesNames.Balances + "." + MxConstants.FieldNamesDb.StageOneProb + " ";
                }
                else if (fieldName == MxConstants.IndicatorHelpers.financialSummaryStageOneActual)
                {
                    label = labelResource.GetString(IndicatorHelpers.labelFinancialSummaryStageOneActual) +
                        MxConstants.IndicatorHelpers.indicatorDefaultLabelExtension;
                    fieldType = MxConstants.Types.TYPE_DOUBLE;
                    fieldDbName = MxConstants.TablesNames.Balances + "." + MxConstants.FieldNamesDb.StageOneActual + " ";
                }
                else if (fieldName == MxConstants.IndicatorHelpers.financialSummaryStageTwoProbability)
                {
                    label = labelResource.GetString(IndicatorHelpers.labelFinancialSummaryStageTwoProbability);
                    fieldType = MxConstants.Types.TYPE_DOUBLE;
                    fieldDbName = MxConstants.TablesNames.Balances + "." + MxConstants.FieldNamesDb.StageTwoProb + " ";
                }
                else if (fieldName == MxConstants.IndicatorHelpers.financialSummaryStageTwoActual)
                {
                    label = labelResource.GetString(IndicatorHelpers.labelFinancialSummaryStageTwoActual) +
                            MxConstants.IndicatorHelpers.indicatorDefaultLabelExtension;
                    fieldType = MxConstants.Types.TYPE_DOUBLE;
                    fieldDbName = MxConstants.TablesNames.Balances + "." + MxConstants.FieldNamesDb.StageTwoActual + " ";
                }
                else if (fieldName == MxConstants.IndicatorHelpers.financialSummaryStageThreeProbability)
                {
                    label = labelResource.GetString(IndicatorHelpers.labelFinancialSummaryStageThreeProbability);
                    fieldType = MxConstants.Types.TYPE_DOUBLE;
                    fieldDbName = MxConstants.TablesNames.Balances + "." + MxConstants.FieldNamesDb.StageThreeProb + " ";
                }
                else if (fieldName == MxConstants.IndicatorHelpers.financialSummaryStageThreeActual)
                {
                    label = labelResource.GetString(IndicatorHelpers.labelFinancialSummaryStageThreeActual) +
                            MxConstants.IndicatorHelpers.indicatorDefaultLabelExtension;
                    fieldType = MxConstants.Types.TYPE_DOUBLE;
                    fieldDbName = MxConstants.TablesNames.Balances + "." + MxConstants.FieldNamesDb.StageThreeActual + " ";
                }
                else if (fieldName == MxConstants.IndicatorHelpers.financialSummaryStageFourProbability)
                {
                    label = labelResource.GetString(IndicatorHelpers.labelFinancialSummaryStageFourProbability);
                    fieldType = MxConstants.Types.TYPE_DOUBLE;
                    fieldDbName = MxConstants.TablesNames.Balances + "." + MxConstants.FieldNamesDb.StageFourProb + " ";
                }
                else if (fieldName == MxConstants.IndicatorHelpers.financialSummaryStageFourActual)
                {
                    label = labelResource.GetString(IndicatorHelpers.labelFinancialSummaryStageFourActual) +
                            MxConstants.IndicatorHelpers.indicatorDefaultLabelExtension;
                    fieldType = MxConstants.Types.TYPE_DOUBLE;
                    fieldDbName = MxConstants.TablesNames.Balances + "." + MxConstants.FieldNamesDb.StageFourActual + " ";
                }
                #endregion
            }

            // The label is the value callers use as a DataTable column name, so it must match the
            // names given to the metric table's columns.
            return label;
        }

        /// <summary>
        /// Aggregate the sum of possibly multiple records (as in the case of quotas)
        /// </summary>
        private void AggregateDataForSum(DataTable dataTable, String strName, double dValue)
        {
            // Rows are matched on the text of column 0, and the first match receives the added
            // value. A new row stores its value rounded to two places away from zero, for example
            // 1.125 becomes 1.13; a later addition of 2.5 to that row gives 3.63 with no further
            // rounding.
            bool bNotSet = true;

            foreach (DataRow dr in dataTable.Rows)
            {
                // Both null counts as a match, and otherwise both sides must be non-null with
                // equal text; this is why ComputeMetricForRecords passes "" rather than null as
                // the group name.
                if ((null == dr[0] && null == strName) || (null != dr[0] && null != strName &&
                    dr[0].ToString() == strName.ToString()))
                {
                    dr[1] = Convert.ToDouble(dr[1]) + dValue;
                    bNotSet = false;
                    break;
                }
            }

            if (bNotSet) dataTable.Rows.Add(new object[] { strName, Math.Round(dValue, 2, MidpointRounding.AwayFromZero) });
        }

        /// <summary>
        /// Aggregate the maximum of possibly multiple records (as in the case of quotas)
        /// </summary>
        private void AggregateDataForMax(ref DataTable dataTable, String strName, double dValue)
        {
            // The stored value is replaced only by a strictly larger one; the first value of a
            // group is stored rounded to two places away from zero.
            bool bNotSet = true;

            foreach (DataRow dr in dataTable.Rows)
            {
                if ((null == dr[0] && null == strName) || (null != dr[0] && null != strName &&
                    dr[0].ToString() == strName.ToString()))
                {
                    if (dValue > Convert.ToDouble(dr[1]))
                        dr[1] = dValue;
                    bNotSet = false;
                    break;
                }
            }

            if (bNotSet) dataTable.Rows.Add(new object[] { strName, Math.Round(dValue, 2, MidpointRounding.AwayFromZero) });
        }

        /// <summary>
        /// Aggregate the minimum of possibly multiple records (as in the case of quotas)
        /// </summary>
        private void AggregateDataForMin(ref DataTable dataTable, String strName, double dValue)
        {
            // The stored value is replaced only by a strictly smaller one; the first value of a
            // group is stored rounded to two places away from zero.
            bool bNotSet = true;

            foreach (DataRow dr in dataTable.Rows)
            {
                if ((null == dr[0] && null == strName) || (null != dr[0] && null != strName &&
                    dr[0].ToString() == strName.ToString()))
                {
                    if (dValue < Convert.ToDouble(dr[1]))
                        dr[1] = dValue;
                    bNotSet = false;
                    break;
                }
            }

            if (bNotSet) dataTable.Rows.Add(new object[] { strName, Math.Round(dValue, 2, MidpointRounding.AwayFromZero) });
        }

        /// <summary>
        /// Aggregate the number of records (as in the case of quotas)
        /// </summary>
        private void AggregateDataForCount(ref DataTable dataTable, String strName)
        {
            // The first row of a group stores 1 and each later quota in the same group adds 1 to
            // it, so three quotas in one group end with a count of 3.
            bool bNotSet = true;

            foreach (DataRow dr in dataTable.Rows)
            {
                if ((null == dr[0] && null == strName) || (null != dr[0] && null != strName &&
                    dr[0].ToString() == strName.ToString()))
                {
                    dr[1] = Convert.ToInt32(dr[1]) + 1;
                    bNotSet = false;
                    break;
                }
            }

            if (bNotSet) dataTable.Rows.Add(new object[] { strName, 1 });
        }

        /// <summary>
        /// Calculate the average if there are multiple records (as in the case of quotas)
        /// </summary>
        private DataTable AverageRecordsForAvgFunction(DataTable dataTable, DataTable countTable)
        {
            // Builds a new table with dataTable's schema and one row per row of countTable, each
            // holding sum divided by count; for a sum of 300 and a count of 4 the row holds 75.
            DataTable dtNew = dataTable.Clone();

            foreach (DataRow drMain in countTable.Rows)
            {
                double dSum = 0;
                double dAverage = 0;
                object sColName = drMain[0];
                double dCount = Convert.ToDouble(drMain[1]);

                // Find the sum
                foreach (DataRow drSecond in dataTable.Rows)
                {
                    if ((null == drSecond[0] && null == sColName) || (null != drSecond[0] && null != sColName &&
                        drSecond[0].ToString() == sColName.ToString()))
                    {
                        dSum = Convert.ToDouble(drSecond[1]);
                        break;
                    }
                }

                // Don't allow the denominator to ever be zero
                if (dCount != 0)
                {
                    // A count of 0, or a group with no matching sum row, leaves the average at 0.
                    dAverage = dSum / dCount;
                }

                object[] drNew = new object[] { sColName, Math.Round(dAverage, 2, MidpointRounding.AwayFromZero) };
                dtNew.Rows.Add(drNew);
            }
            return dtNew;
        }

        /// <summary>
        /// Calculate the count/number of records relevant for quotas sharing the same team/territory leader
        /// </summary>
        private DataTable AverageRecordsForCountFunction(DataTable dataTable, DataTable countTable)
        {
            // Builds one row per row of dataTable holding its value divided by the matching count,
            // rounded to two places; 100 with a count of 3 gives 33.33, and a missing or zero
            // count gives 0.
            DataTable dtNew = dataTable.Clone();

            foreach (DataRow drMain in dataTable.Rows)
            {
                int sSum = 0;
                double dCount = 0;
                object sColName = drMain[0];
                double dAmount = Convert.ToDouble(drMain[1]);

                // Find the sum
                foreach (DataRow drSecond in countTable.Rows)
                {
                    if ((null == drSecond[0] && null == sColName) || (null != drSecond[0] && null != sColName &&
                        drSecond[0].ToString() == sColName.ToString()))
                    {
                        sSum = Convert.ToInt32(drSecond[1]);
                        break;
                    }
                }

                if (sSum > 0)
                {
                    dCount = dAmount / sSum;
                }

                object[] drNew = new object[] { sColName, Math.Round(dCount, 2, MidpointRounding.AwayFromZero) };
                dtNew.Rows.Add(drNew);
            }
            return dtNew;
        }

        /// <summary>
        /// Calculate the difference between the matching amount record and each record of the data table
        /// </summary>
        private DataTable AverageAmountRecordsForAmountFunction(DataTable dataTable, DataTable amountTable)
        {
            // Builds one row per row of dataTable holding the matching amountTable value minus the
            // row's own value; a group with no match subtracts from 0.
            DataTable dtNew = dataTable.Clone();

            foreach (DataRow drMain in dataTable.Rows)
            {
                double sSum = 0;
                double dDifference = 0;
                object sColName = drMain[0];
                double dAmount = Convert.ToDouble(drMain[1]);

                // Find the matching amount
                foreach (DataRow drSecond in amountTable.Rows)
                {
                    if ((null == drSecond[0] && null == sColName) || (null != drSecond[0] && null != sColName &&
                        drSecond[0].ToString() == sColName.ToString()))
                    {
                        // Convert.ToInt32 rounds the matched amount to a whole number before the
                        // subtraction; for example 250.6 becomes 251, and with a row value of 200
                        // the difference stored is 51.
                        sSum = Convert.ToInt32(drSecond[1]);
                        break;
                    }
                }

                dDifference = sSum - dAmount;

                object[] drNew = new object[] { sColName, Math.Round(dDifference, 2, MidpointRounding.AwayFromZero) };
                dtNew.Rows.Add(drNew);
            }
            return dtNew;
        }

        /// <summary>
        /// With disposing true, both COM query objects are released before the base class is
        /// disposed; with false, only the base class disposal runs and the query objects are left
        /// alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    FreeObjects();
                }
                finally
                {
                    // The finally block makes the base class dispose even when releasing the query
                    // objects throws.
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
