/*
 * Reads and writes sales process definitions and their ordered stages through two COM table
 * objects that the constructor creates from the host and Dispose releases. Each method follows one
 * pattern on these shared tables: Clear, set key or filter values, Select, walk rows with GetNext,
 * then EndSelect. Rows become SalesProcess or SalesProcessStage objects through
 * PopulateByPhysicalDataObject and go back through WriteToPhysicalDataObject. A failed select
 * whose last event code is 2007 gives an empty or null result, any other code raises
 * MxMaAccessReadException, and COM exceptions in the write paths are rethrown as
 * MxMaAccessComException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Valraria.Data
{
    public class SalesProcessAccess : MxAbAccess
    {
        /// <summary>
        /// Table object for sales process rows, created in the constructor. It holds filter and
        /// cursor state between calls, so the read methods lock on it while they use it.
        /// </summary>
        private BridaTix.ISalesProcessTbl m_pSalesProcessTbl;
        /// <summary>
        /// Table object for sales process stage rows, created in the constructor. Stage reads lock
        /// on it, and Delete also uses it to remove the stages of a deleted process.
        /// </summary>
        private BridaTix.ISalesProcessStageTbl m_pSalesProcessStageTbl;
        /// <summary>
        /// Returns every process row that matches the Type filter, ordered by description. It
        /// returns an empty list when the select finds nothing and the last event code is 2007.
        /// </summary>
        public SalesProcessList ReadSalesProcessDefinitions()
        {
            SalesProcess salesProcess;
            SalesProcessList salesProcessList = new SalesProcessList();
            // The lock covers the whole Clear, Select, GetNext and EndSelect sequence, because
            // another read on the same table would overwrite its filter and cursor.
            lock (m_pSalesProcessTbl)
            {
                // Clear drops any filter or key left by an earlier call before the new criteria
                // are set.
                m_pSalesProcessTbl.Clear();
                // Type 0 is the same filter ReadSearchLabel uses when it lists processes.
                m_pSalesProcessTbl.Type = 0;
                m_pSalesProcessTbl.SetSortOrder("Description");
                if (m_pSalesProcessTbl.Select(0))
                {
                    do
                    {
                        salesProcess = new SalesProcess();
                        // Labels must be set before populating so the object carries the host's
                        // field labels.
                        salesProcess.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

                        // A row that fails to populate is skipped instead of stopping the loop.
                        if (salesProcess.PopulateByPhysicalDataObject(m_pSalesProcessTbl))
                        {
                            salesProcessList.Add(salesProcess);
                        }
                    } while (m_pSalesProcessTbl.GetNext());

                    // EndSelect runs only on the success path, after the cursor has passed the
                    // last row.
                    m_pSalesProcessTbl.EndSelect();
                }
                else if (2007 != m_pSalesProcessTbl.GetLastEventCode())
                {
                    throw new MxMaAccessReadException(m_pSalesProcessTbl.GetLastEventDesc());
                }
            }
            return salesProcessList;
        }
        /// <summary>
        /// Looks up one process by its key string. It returns null when no row matches and the
        /// event code is 2007, and it throws for any other failing code.
        /// </summary>
        public SalesProcess ReadSalesProcessByKey(string salesProcessKey)
        {
            SalesProcess salesProcess = null;
            lock (m_pSalesProcessTbl)
            {
                m_pSalesProcessTbl.Clear();
                // Sets the key fields of the table from the key string, so the following Select
                // matches that one process.
                SalesProcess.PopulatePhysicalDataObjectWithKeys(
                    ref m_pSalesProcessTbl,
                    salesProcessKey);
                if (m_pSalesProcessTbl.Select(0))
                {
                    salesProcess = new SalesProcess();
                    salesProcess.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

                    salesProcess.PopulateByPhysicalDataObject(m_pSalesProcessTbl);
                    m_pSalesProcessTbl.EndSelect();
                }
                else if (2007 != m_pSalesProcessTbl.GetLastEventCode())
                {
                    throw new MxMaAccessReadException(m_pSalesProcessTbl.GetLastEventDesc());
                }
            }
            return salesProcess;
        }
        /// <summary>
        /// Adds a new process row from the object. The return value is the flag that
        /// WriteToPhysicalDataObject sets, not the result of the insert; a failed insert throws
        /// instead.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Insert(SalesProcess pSalesProcess)
        {
            bool IsInserted = false;
            try
            {
                m_pSalesProcessTbl.Clear();
                // Passing true selects insert mode. A false result means the object could not be
                // written to the table and raises MxSaveObjectPropsException.
                if (pSalesProcess.WriteToPhysicalDataObject(
                    m_pSalesProcessTbl,
                    true,
                    ref IsInserted))
                {
                    if (!m_pSalesProcessTbl.Insert())
                    {
                        throw new MxMaAccessInsertException(
                            m_pSalesProcessTbl.GetLastEventDesc());
                    }
                    // Copies the inserted row back into the object, so it reflects what the table
                    // holds after the insert.
                    pSalesProcess.PopulateByPhysicalDataObject(m_pSalesProcessTbl);
                }
                else
                {
                    throw new MxSaveObjectPropsException();
                }
                return IsInserted;
            }
            catch (COMException comException)
            {
                throw new MxMaAccessComException(comException.ToString());
            }
        }
        /// <summary>
        /// Finds the row by the object's key, writes changed fields and updates it. It returns
        /// false without touching the table row when WriteToPhysicalDataObject reports no change.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Update(SalesProcess pSalesProcess)
        {
            bool IsUpdated = false;
            try
            {
                m_pSalesProcessTbl.Clear();
                // The object's own key locates the row, so the object must already carry the key
                // of a stored process.
                SalesProcess.PopulatePhysicalDataObjectWithKeys(
                    ref m_pSalesProcessTbl,
                    pSalesProcess.m_key.ToString());

                // The write paths call Select(1) while the plain reads call Select(0). A miss here
                // raises MxFindObjectException instead of the 2007 check.
                if (m_pSalesProcessTbl.Select(1))
                {
                    // Passing false selects update mode, and IsUpdated comes back true only when
                    // something was written into the table fields.
                    if (pSalesProcess.WriteToPhysicalDataObject(
                        m_pSalesProcessTbl,
                        false,
                        ref IsUpdated))
                    {
                        if (IsUpdated)
                        {
                            if (!m_pSalesProcessTbl.Update())
                            {
                                throw new MxMaAccessUpdateException(
                                    m_pSalesProcessTbl.GetLastEventDesc());
                            }

                            // Refreshes the object from the row after the update succeeds.
                            pSalesProcess.PopulateByPhysicalDataObject(m_pSalesProcessTbl);
                        }

                        // EndSelect runs whether or not an update took place.
                        m_pSalesProcessTbl.EndSelect();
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

                return IsUpdated;
            }
            catch (COMException comException)
            {
                throw new MxMaAccessComException(comException.ToString());
            }
        }
        /// <summary>
        /// Deletes a process row and then the stage rows that carry its Id and Number. The result
        /// is true once the process row is deleted, whatever happens to the stages.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Delete(string SalesProcessKey)
        {
            bool IsDeleted = false;
            try
            {
                m_pSalesProcessTbl.Clear();
                // The stage table is cleared first so that only the process Id and Number set
                // below act as the filter for the stage walk.
                m_pSalesProcessStageTbl.Clear();
                SalesProcess.PopulatePhysicalDataObjectWithKeys(
                    ref m_pSalesProcessTbl,
                    SalesProcessKey);

                if (m_pSalesProcessTbl.Select(1))
                {
                    // The Id and Number are copied from the selected process row before it is
                    // deleted, because they are the link between a process and its stages.
                    m_pSalesProcessStageTbl.Process_Id = m_pSalesProcessTbl.Process_Id;
                    m_pSalesProcessStageTbl.Process_Number = m_pSalesProcessTbl.Process_Number;
                    if (m_pSalesProcessTbl.Delete())
                    {
                        m_pSalesProcessTbl.EndSelect();
                        IsDeleted = true;
                        // Stages are removed one row at a time while walking the selection. No
                        // stages is not an error, and the result stays true.
                        if (m_pSalesProcessStageTbl.Select(0))
                        {
                            do
                            {
                                m_pSalesProcessStageTbl.Delete();
                            } while (m_pSalesProcessStageTbl.GetNext());
                        }
                    }
                    else
                    {
                        // A failed process delete raises MxMaAccessDeleteException before any
                        // stage is touched.
                        throw new MxMaAccessDeleteException();
                    }
                }
                else
                {
                    throw new MxFindObjectException();
                }
                return IsDeleted;
            }
            catch (COMException comException)
            {
                throw new MxMaAccessComException(comException.ToString());
            }
        }
        /// <summary>
        /// Convenience overload that deletes by the object's key string, with the same results and
        /// exceptions.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Delete(SalesProcess pSalesProcess)
        {
            string SalesProcessKey = pSalesProcess.m_key.ToString();
            return Delete(SalesProcessKey);
        }
        /// <summary>
        /// Lists the stages of one process in Stage_Order and marks the stage that matches the
        /// opportunity's current stage. An empty key returns an empty list without touching the
        /// table, and a key for another object type raises MxKeyTypeException.
        /// </summary>
        public SalesProcessStageList ReadSalesProcessStages(string salesProcessKey, Opportunity oppDefaultEntry)
        {
            if (string.IsNullOrEmpty(salesProcessKey))
            {
                return new SalesProcessStageList();
            }
            lock (m_pSalesProcessStageTbl)
            {
                SalesProcessStageList SalesProcessStageList = new SalesProcessStageList();

                m_pSalesProcessStageTbl.Clear();
                // The key is parsed into Value1, the process Id, and Value2, the process number as
                // text. Convert.ToInt32 throws FormatException when Value2 is not numeric.
                MxKey identityKeySalesProcess = new MxKey(salesProcessKey);
                if (identityKeySalesProcess.IsForObject(MaConstants.cmOCSalesProcess))
                {
                    m_pSalesProcessStageTbl.Process_Id = identityKeySalesProcess.Value1;
                    m_pSalesProcessStageTbl.Process_Number = Convert.ToInt32(identityKeySalesProcess.Value2);
                    m_pSalesProcessStageTbl.SetSortOrder("Stage_Order");
                    if (m_pSalesProcessStageTbl.Select(0))
                    {
                        do
                        {
                            SalesProcessStage aSalesProcessStage = new SalesProcessStage();
                            aSalesProcessStage.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

                            if (aSalesProcessStage.PopulateByPhysicalDataObject(m_pSalesProcessStageTbl))
                            {
                                // A stage is marked current only when both its StageId and
                                // StageNumber equal the opportunity's. With a null opportunity, no
                                // stage is marked.
                                if (
                                    (oppDefaultEntry != null) &&
                                    (aSalesProcessStage.StageId == oppDefaultEntry.CurrentStageId) &&
                                    (aSalesProcessStage.StageNumber == oppDefaultEntry.CurrentStageNumber))
                                {
                                    aSalesProcessStage.m_bCurrentStage = true;
                                }
                                SalesProcessStageList.Add(aSalesProcessStage);
                            }
                        } while (m_pSalesProcessStageTbl.GetNext());
                        m_pSalesProcessStageTbl.EndSelect();
                    }
                    else if (2007 != m_pSalesProcessStageTbl.GetLastEventCode())
                    {
                        throw new MxMaAccessReadException(m_pSalesProcessStageTbl.GetLastEventDesc());
                    }

                    return SalesProcessStageList;
                }

                // Reached only when the key is not for a sales process. Successful reads return
                // inside the if.
                throw new MxKeyTypeException(salesProcessKey);
            }
        }
        /// <summary>
        /// Same as the overload above without marking a current stage. It shares the empty-key and
        /// key-type rules.
        /// </summary>
        public SalesProcessStageList ReadSalesProcessStages(string salesProcessKey)
        {
            if (string.IsNullOrEmpty(salesProcessKey))
            {
                return new SalesProcessStageList();
            }
            lock (m_pSalesProcessStageTbl)
            {
                SalesProcessStageList SalesProcessStageList = new SalesProcessStageList();

                m_pSalesProcessStageTbl.Clear();
                MxKey identityKeySalesProcess = new MxKey(salesProcessKey);
                if (identityKeySalesProcess.IsForObject(MaConstants.cmOCSalesProcess))
                {
                    m_pSalesProcessStageTbl.Process_Id = identityKeySalesProcess.Value1;
                    m_pSalesProcessStageTbl.Process_Number = Convert.ToInt32(identityKeySalesProcess.Value2);
                    m_pSalesProcessStageTbl.SetSortOrder("Stage_Order");
                    if (m_pSalesProcessStageTbl.Select(0))
                    {
                        do
                        {
                            SalesProcessStage aSalesProcessStage = new SalesProcessStage();
                            aSalesProcessStage.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

                            if (aSalesProcessStage.PopulateByPhysicalDataObject(m_pSalesProcessStageTbl))
                            {
                                SalesProcessStageList.Add(aSalesProcessStage);
                            }
                        } while (m_pSalesProcessStageTbl.GetNext());
                        m_pSalesProcessStageTbl.EndSelect();
                    }
                    else if (2007 != m_pSalesProcessStageTbl.GetLastEventCode())
                    {
                        throw new MxMaAccessReadException(m_pSalesProcessStageTbl.GetLastEventDesc());
                    }

                    return SalesProcessStageList;
                }

                throw new MxKeyTypeException(salesProcessKey);
            }
        }
        /// <summary>
        /// Looks up one stage by its key string, returning null on a miss with event code 2007.
        /// Other failing codes throw.
        /// </summary>
        public SalesProcessStage ReadSalesProcessStageByKey(string salesProcessStageKey)
        {
            SalesProcessStage SalesProcessStage = null;
            lock (m_pSalesProcessStageTbl)
            {
                m_pSalesProcessStageTbl.Clear();
                SalesProcessStage.PopulatePhysicalDataObjectWithKeys(
                    ref m_pSalesProcessStageTbl,
                    salesProcessStageKey);

                if (m_pSalesProcessStageTbl.Select(0))
                {
                    SalesProcessStage = new SalesProcessStage();
                    SalesProcessStage.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

                    SalesProcessStage.PopulateByPhysicalDataObject(m_pSalesProcessStageTbl);

                    m_pSalesProcessStageTbl.EndSelect();
                }
                else if (2007 != m_pSalesProcessStageTbl.GetLastEventCode())
                {
                    throw new MxMaAccessReadException(m_pSalesProcessStageTbl.GetLastEventDesc());
                }
            }
            return SalesProcessStage;
        }
        /// <summary>
        /// For a list of opportunities, returns the stage record of each one's current stage, keyed
        /// by the opportunity key string. It uses one list-based select instead of one query per
        /// opportunity.
        /// </summary>
        public Dictionary<string, SalesProcessStage> ReadSalesProcessStageByOpportunityKey(OpportunityList opportunityList)
        {

            Dictionary<string, SalesProcessStage> salesProcessStageList = new Dictionary<string, SalesProcessStage>();

            m_pSalesProcessStageTbl.Clear();
            // Opportunities are grouped by a "processId||processNumber" key. Only the first
            // opportunity seen for each process is kept, so later opportunities on the same
            // process get no entry in the result. For example, with A and B both on one process,
            // only A's key can appear.
            Dictionary<string, Opportunity> stageKeys = new Dictionary<string, Opportunity>();
            OpportunityList uniqueOpps = new OpportunityList();

            foreach (Opportunity opp in opportunityList)
            {
                // Opportunities with an empty SalesProcessKey are left out and get no entry.
                if (opp.SalesProcessKey.m_sValue.Length > 0)
                {
                    int procNum = 0;
                    string procId = SalesProcess.GetProcessIdFromKey(opp.SalesProcessKey.m_sValue, ref procNum);
                    string stageKey = string.Format("{0}||{1}", procId, procNum);
                    if (!stageKeys.ContainsKey(stageKey))
                    {
                        stageKeys.Add(stageKey, opp);
                        uniqueOpps.Add(opp);
                    }
                }
            }
            // With no usable opportunities, no select runs and the result is an empty dictionary.
            if (uniqueOpps.Count > 0)
            {
                // The byte buffer lists one 26-byte record per kept opportunity. SelectWithList
                // returns the stage rows of all those processes together.
                if (m_pSalesProcessStageTbl.SelectWithList(GetCriteriaSearchProcessListFromOpportunityList(uniqueOpps)))
                {
                    do
                    {
                        string processId = m_pSalesProcessStageTbl.Process_Id;
                        int processNumber = m_pSalesProcessStageTbl.Process_Number;
                        string tKey = string.Format("{0}||{1}", processId, processNumber);
                        // Rows are matched back to their opportunity with the same "Id||Number"
                        // key built above. A row whose process is not in the map is ignored.
                        if (stageKeys.ContainsKey(tKey))
                        {
                            Opportunity opp = stageKeys[tKey];
                            // Only the stage equal to the opportunity's current Stage_Id and
                            // Stage_Number is kept. The other stages of that process are skipped.
                            if ((m_pSalesProcessStageTbl.Stage_Id == opp.CurrentStageId) &&
                                (m_pSalesProcessStageTbl.Stage_Number == opp.CurrentStageNumber))
                            {
                                SalesProcessStage salesProcessStage = new SalesProcessStage();

                                if (salesProcessStage.PopulateByPhysicalDataObject(m_pSalesProcessStageTbl))
                                {
                                    string spKey = opp.m_key.ToString();
                                    // The ContainsKey check keeps the first match if the select
                                    // returns the same stage more than once.
                                    if (!salesProcessStageList.ContainsKey(spKey))
                                    {
                                        salesProcessStageList.Add(opp.m_key.ToString(), salesProcessStage);
                                    }
                                }
                            }
                        }
                    } while (m_pSalesProcessStageTbl.GetNext());

                    m_pSalesProcessStageTbl.EndSelect();
                }
                else if (2007 != m_pSalesProcessStageTbl.GetLastEventCode())
                {
                    throw new MxMaAccessReadException(m_pSalesProcessStageTbl.GetLastEventDesc());
                }
            }
            return salesProcessStageList;
        }
        /// <summary>
        /// Inserts a stage row from the object, following the same flag, refresh and exception
        /// rules as Insert.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool InsertStage(SalesProcessStage pSalesProcessStage)
        {
            bool IsInserted = false;
            try
            {
                m_pSalesProcessStageTbl.Clear();
                if (pSalesProcessStage.WriteToPhysicalDataObject(
                    m_pSalesProcessStageTbl,
                    true,
                    ref IsInserted))
                {
                    if (!m_pSalesProcessStageTbl.Insert())
                    {
                        throw new MxMaAccessInsertException(
                            m_pSalesProcessStageTbl.GetLastEventDesc());
                    }
                    pSalesProcessStage.PopulateByPhysicalDataObject(m_pSalesProcessStageTbl);
                }
                else
                {
                    throw new MxSaveObjectPropsException();
                }
                return IsInserted;
            }
            catch (COMException comException)
            {
                throw new MxMaAccessComException(comException.ToString());
            }
        }
        /// <summary>
        /// Updates a stage row located by the object's key, following the same rules as Update:
        /// false when nothing changed, MxFindObjectException when the row is not found.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool UpdateStage(SalesProcessStage pSalesProcessStage)
        {
            bool IsUpdated = false;
            try
            {
                m_pSalesProcessStageTbl.Clear();
                SalesProcessStage.PopulatePhysicalDataObjectWithKeys(
                                  ref m_pSalesProcessStageTbl,
                    pSalesProcessStage.m_key.ToString());

                if (m_pSalesProcessStageTbl.Select(1))
                {
                    if (pSalesProcessStage.WriteToPhysicalDataObject(
                        m_pSalesProcessStageTbl,
                        false,
                        ref IsUpdated))
                    {
                        if (IsUpdated)
                        {
                            if (!m_pSalesProcessStageTbl.Update())
                            {
                                throw new MxMaAccessUpdateException(
                                    m_pSalesProcessStageTbl.GetLastEventDesc());
                            }

                            pSalesProcessStage.PopulateByPhysicalDataObject(m_pSalesProcessStageTbl);
                        }

                        m_pSalesProcessStageTbl.EndSelect();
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

                return IsUpdated;
            }
            catch (COMException comException)
            {
                throw new MxMaAccessComException(comException.ToString());
            }
        }
        /// <summary>
        /// Deletes the single stage row found by the key string. It returns true on success, raises
        /// MxFindObjectException when no row is found, and raises MxMaAccessDeleteException when
        /// the delete fails.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool DeleteStage(string SalesProcessStageKey)
        {
            bool IsDeleted = false;
            try
            {
                m_pSalesProcessStageTbl.Clear();
                SalesProcessStage.PopulatePhysicalDataObjectWithKeys(
                                  ref m_pSalesProcessStageTbl,
                    SalesProcessStageKey);
                if (m_pSalesProcessStageTbl.Select(1))
                {
                    if (m_pSalesProcessStageTbl.Delete())
                    {
                        m_pSalesProcessStageTbl.EndSelect();
                        IsDeleted = true;
                    }
                    else
                    {
                        throw new MxMaAccessDeleteException();
                    }
                }
                else
                {
                    throw new MxFindObjectException();
                }
                return IsDeleted;
            }
            catch (COMException comException)
            {
                throw new MxMaAccessComException(comException.ToString());
            }
        }
        /// <summary>
        /// Convenience overload that deletes by the stage object's key string.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool DeleteStage(SalesProcessStage pSalesProcessStage)
        {
            string SalesProcessStageKey = pSalesProcessStage.m_key.ToString();
            return DeleteStage(SalesProcessStageKey);
        }
        /// <summary>
        /// Builds a display label for a stage search key made of a stage Id, the separator and a
        /// stage number. The label is the stage description followed by the owning process
        /// description in parentheses, or null when the key or the stage cannot be resolved.
        /// </summary>
        public string ReadSearchLabel(string StageSearchKey)
        {
            if (string.IsNullOrEmpty(StageSearchKey))
            {
                return null;
            }
            // The split uses the last separator, so the Id may itself contain the separator. A
            // position of 0 or -1 means there is no Id part, and the method returns null.
            int LastBarPos = StageSearchKey.LastIndexOf(DataConst.cSEPARATOR);
            if (LastBarPos > 0)
            {
                string sDesc;
                string sBuf = StageSearchKey.Substring(LastBarPos + 1);
                string sStageId = StageSearchKey.Substring(0, LastBarPos);
                int iStageNumber = 0;
                // When the text after the separator is not an integer, the parse error is
                // swallowed and stage number 0 is used.
                try
                {
                    iStageNumber = int.Parse(sBuf);
                }
                catch (Exception) { }

                // The stage Id and number are set first. The process criteria below are then added
                // to the same stage filter.
                m_pSalesProcessStageTbl.Clear();
                m_pSalesProcessStageTbl.Stage_Id = sStageId;
                m_pSalesProcessStageTbl.Stage_Number = iStageNumber;
                // Find the processes it applies to
                m_pSalesProcessTbl.Clear();
                m_pSalesProcessTbl.Type = 0;
                if (m_pSalesProcessTbl.Select(0))
                {
                    // Opens an outer sub-filter, and each process row adds a nested sub-filter
                    // holding its Id and Number. Every SubFilterStart is paired with a
                    // SubFilterEnd.
                    m_pSalesProcessStageTbl.SubFilterStart(false, false);
                    do
                    {
                        m_pSalesProcessStageTbl.SubFilterStart(true, false);
                        m_pSalesProcessStageTbl.Process_Id = m_pSalesProcessTbl.Process_Id;
                        m_pSalesProcessStageTbl.Process_Number = m_pSalesProcessTbl.Process_Number;
                        m_pSalesProcessStageTbl.SubFilterEnd();
                    } while (m_pSalesProcessTbl.GetNext());
                    m_pSalesProcessTbl.EndSelect();
                    m_pSalesProcessStageTbl.SubFilterEnd();
                }
                else
                {
                    // When no process rows are selected, no filter is built and there is no label.
                    return null;
                }

                // Find it and see if there is a label
                if (m_pSalesProcessStageTbl.Select(1))
                {
                    sDesc = m_pSalesProcessStageTbl.Description;
                    string sProcId = m_pSalesProcessStageTbl.Process_Id;
                    int iProcNum = m_pSalesProcessStageTbl.Process_Number;
                    // The stage row's process Id and Number are read before EndSelect and then
                    // used to select the owning process.
                    m_pSalesProcessStageTbl.EndSelect();
                    m_pSalesProcessTbl.Clear();
                    m_pSalesProcessTbl.Process_Id = sProcId;
                    m_pSalesProcessTbl.Process_Number = iProcNum;
                    if (m_pSalesProcessTbl.Select(1))
                    {
                        // Append the process descr to the sales stage one
                        sDesc = sDesc + " (" + m_pSalesProcessTbl.Description + ")";
                        m_pSalesProcessTbl.EndSelect();
                    }
                    // When the owning process cannot be selected, the stage description is
                    // returned without the suffix. For example, "Qualify" becomes "Qualify
                    // (Standard)" only when the process row is found.
                    return sDesc;
                }
                else
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Constructs a new SalesProcessAccess object
        /// </summary>
        /// <param name="pMaHost">valraria access host</param>
        /// <param name="loginString">login string</param>
        public SalesProcessAccess(
            BridaTix.IMaHost pMaHost,
            string loginString)
        {
            // The flag is set only after both tables are created. Any exception before that runs
            // base.Dispose(true) in the finally block and then propagates, so a half-built
            // instance releases what the base class set up.
            bool bHasCompleted = false;
            try
            {
                // The base fields (host, login string) are set first, because later methods read
                // them through m_pMaHost and m_sLoginString.
                InitAbFields(ref pMaHost, loginString);
                // The "as" cast leaves the field null when the host returns an object of another
                // type, and that causes no exception here.
                m_pSalesProcessTbl = pMaHost.CreateObject(
                    DataConst.cSALES_PROCESS_Tbl,
                    loginString) as BridaTix.ISalesProcessTbl;
                m_pSalesProcessStageTbl = pMaHost.CreateObject(
                    DataConst.cSALES_PROCESS_STAGE_Tbl,
                    loginString) as BridaTix.ISalesProcessStageTbl;

                bHasCompleted = true;
            }
            finally
            {
                if (!bHasCompleted)
                {
                    // Calls the base Dispose directly rather than this class's override, because
                    // ReleaseManagedObjects would touch table fields that may not be set yet.
                    base.Dispose(true);
                }
            }
        }
        /// <summary>
        /// Clears both tables and then releases their COM objects. It is called only from
        /// Dispose(true).
        /// </summary>
        private void ReleaseManagedObjects()
        {
            lock (m_pSalesProcessTbl)
            {
                m_pSalesProcessTbl.Clear();
                m_pSalesProcessStageTbl.Clear();
                MxAccess.ReleaseComObject(m_pSalesProcessTbl);
            }
            MxAccess.ReleaseComObject(m_pSalesProcessStageTbl);
        }
        /// <summary>
        /// Packs the processes of the given opportunities into a fixed-width byte buffer for
        /// SelectWithList, with one 26-byte record per opportunity: 24 bytes of process Id
        /// characters padded with zeros, then the process number as two bytes, low byte first.
        /// </summary>
        internal static byte[] GetCriteriaSearchProcessListFromOpportunityList(OpportunityList oppList)
        {
            string sProcNum;
            int period = 26;
            // For example, three opportunities give 78 bytes, with records starting at offsets 0,
            // 26 and 52.
            int bufSize = oppList.Count * period;
            int resultIndex = 0;
            byte[] sbuf = new byte[bufSize];
            byte[] selBuf = sbuf;

            for (int i = 0; i < bufSize; i++)
            {
                selBuf[i] = 0;
            }
            foreach (Opportunity opp in oppList)
            {
                MxKey key = new MxKey(opp.SalesProcessKey.m_sValue);
                // Each Id character is cast to a byte, so only its low 8 bits are kept. Ids longer
                // than 24 characters are cut off at 24.
                for (int k = 0; k < 24 &&
                         k < key.Value1.ToString().Length; k++)
                {
                    selBuf[k + resultIndex] = (byte)key.Value1.ToString()[k];
                }
                sProcNum = key.Value2;
                int val = Convert.ToInt32(sProcNum);
                // For process number 300, the high byte is 1 and the low byte is 44.
                // Convert.ToByte throws OverflowException for numbers of 65536 or more and for
                // negative numbers.
                byte bHigh = Convert.ToByte(val / 256);
                byte bLow = Convert.ToByte(val % 256);
                selBuf[resultIndex + 24] = bLow;
                selBuf[resultIndex + 25] = bHigh;
                ((IDisposable)key).Dispose();
                resultIndex = resultIndex + period;
            }
            return selBuf;
        }
        /// <summary>
        /// With disposing true, the COM tables are released and base.Dispose(true) runs in the
        /// finally block even if the release throws. With disposing false, only the base cleanup
        /// runs.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseManagedObjects();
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
    }
}
