/*
 * Copies or re-points rows that hang off one record key (an id plus a number) so they hang off
 * another, working through data-access objects that share one cursor pattern: Clear the filter,
 * set key fields, Select, walk the rows with GetNext, rewrite the key fields and call Insert
 * (copy) or Update (re-point), then EndSelect. Most methods take an optional access object and
 * create one from m_pMaHost with the login string only when given null, so a caller can reuse one
 * object across many calls. The opportunity, case and custom-child methods insert a new parent
 * row, read the id it was given, then call the simpler methods to carry that parent's detail,
 * link, note, letter, hot-list, appointment and custom-child rows across. When deleteOldRow is
 * true the old rows are removed once copied. GetRecordLock separately selects an account row by
 * key and tries to lock it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Valraria.SharedUtilities;

using BridaTix;

namespace Valraria.Data
{
    public partial class AbEntryAccess : MxAbAccess
    {
        /// <summary>
        /// Copies every detail row of type spHppType from the old key to the new key, then
        /// optionally deletes the old rows in a second pass. Only Client_Id and Contact_Number are
        /// rewritten before Insert; the other fields of the current row stay as Select loaded them.
        /// </summary>
        internal void CopyOfSpecialRecordHppData(int spHppType, string oldId, int oldNumber, string newId, int newNumber, BridaTix.IDetail hppdet, bool deleteOldRow)
        {
            // A caller-supplied object is reused as is. The opportunity and case copies pass one
            // object to many calls in a row.
            if (hppdet == null)
                hppdet = m_pMaHost.CreateObject(ar.coe(82899), m_sLoginString) as BridaTix.IDetail;
            // Clear drops filter values left on a shared object by an earlier call, so they don't
            // narrow this Select.
            hppdet.Clear();
            hppdet.Client_Id = oldId;
            hppdet.Contact_Number = oldNumber;
            hppdet.Type_Id = spHppType;
            // If Select reports no rows, both the copy loop and its EndSelect are skipped.
            if (hppdet.Select(0))
            {
                do
                {
                    // The key is overwritten on the selected row itself. GetNext then moves the
                    // same cursor on to the next old row.
                    hppdet.Client_Id = newId;
                    hppdet.Contact_Number = newNumber;
                    hppdet.Insert();
                }
                while (hppdet.GetNext());
                hppdet.EndSelect();
            }
            // Deletion is a separate pass, started only after every copy is inserted. It
            // re-applies the exact filter of the copy pass, so it reads the same old rows again.
            // Rows under the new key don't match unless the new key equals the old one.
            if (deleteOldRow)
            {
                //special row in detail will have old proper id removed
                hppdet.Clear();
                hppdet.Client_Id = oldId;
                hppdet.Contact_Number = oldNumber;
                hppdet.Type_Id = spHppType;
                if (hppdet.Select(0))
                {
                    // Each matched row is deleted and the cursor advances until GetNext reports no
                    // more.
                    do hppdet.Delete();
                    while (hppdet.GetNext());
                    //cleanup
                    hppdet.EndSelect();
                }
            }
        }

        /// <summary>
        /// Same copy-then-delete flow as CopyOfSpecialRecordHppData, but the type filter is
        /// replaced by a SetMaxValue condition on the field named by ar.coe(90805), with 58849 and
        /// true.
        /// </summary>
        internal void CopyOfSpecialRecordHpkData(string oldId, int oldNumber, string newId, int newNumber, BridaTix.IDetail hppdet, bool deleteOldRow)
        {
            if (hppdet == null)
                hppdet = m_pMaHost.CreateObject(ar.coe(82899), m_sLoginString) as BridaTix.IDetail;
            hppdet.Clear();
            hppdet.Client_Id = oldId;
            hppdet.Contact_Number = oldNumber;
            // The condition is set after the key fields and before Select, so it narrows this
            // select only.
            hppdet.SetMaxValue(ar.coe(90805), 58849, true);
            if (hppdet.Select(0))
            {
                do
                {
                    hppdet.Client_Id = newId;
                    hppdet.Contact_Number = newNumber;
                    hppdet.Insert();
                }
                while (hppdet.GetNext());
                hppdet.EndSelect();
            }
            if (deleteOldRow)
            {
                //special row in detail will have old proper id removed
                hppdet.Clear();
                hppdet.Client_Id = oldId;
                hppdet.Contact_Number = oldNumber;
                // The SetMaxValue condition is set again after Clear so the delete pass matches
                // the rows the copy pass read.
                hppdet.SetMaxValue(ar.coe(90805), 58849, true);
                if (hppdet.Select(0))
                {
                    do hppdet.Delete();
                    while (hppdet.GetNext());
                    //cleanup
                    hppdet.EndSelect();
                }
            }
        }
        /// <summary>
        /// Copies row-level-rights rows whose master is table 1 with the old machine id and
        /// sequence number, so the copies point at the new pair. Deletion of the old rows is
        /// optional and follows the copies.
        /// </summary>
        internal void CopyOfSpecialRecordRankStatus(int oldMachineId, int oldSequenceNumber, int newMachineId, int newSequenceNumber, BridaTix.IRowLevelRights RowLevelRights, bool deleteOldRow)
        {
            // -1 in any of the four values ends the call before anything is read. For example,
            // newSequenceNumber = -1 means no copy and no delete, even with deleteOldRow true.
            if (oldMachineId == -1 || oldSequenceNumber == -1 || newMachineId == -1 || newSequenceNumber == -1)
                return;

            if (RowLevelRights == null)
                RowLevelRights = m_pMaHost.CreateObject(ar.coe(72025), m_sLoginString) as BridaTix.IRowLevelRights;

            RowLevelRights.Clear();
            // Master_Table_Id is fixed at 1 in both the copy and the delete filter, so rows whose
            // master is another table are never touched.
            RowLevelRights.Master_Table_Id = 1;
            RowLevelRights.Master_Data_Machine_Id = oldMachineId;
            RowLevelRights.Master_Sequence_Number = oldSequenceNumber;

            if (RowLevelRights.Select(0))
            {
                do
                {
                    RowLevelRights.Master_Data_Machine_Id = newMachineId;
                    RowLevelRights.Master_Sequence_Number = newSequenceNumber;
                    // The row's own Data_Machine_Id and Sequence_Number are reset to 0 rather than
                    // carried over from the source row. The OppLink and opportunity copies below
                    // do the same.
                    RowLevelRights.Data_Machine_Id = 0;
                    RowLevelRights.Sequence_Number = 0;
                    RowLevelRights.Insert();
                }
                while (RowLevelRights.GetNext());
                RowLevelRights.EndSelect();
            }
            if (deleteOldRow)
            {
                // The filter is rebuilt from scratch because the copy loop left the new master
                // values on the object.
                RowLevelRights.Clear();
                RowLevelRights.Master_Table_Id = 1;
                RowLevelRights.Master_Data_Machine_Id = oldMachineId;
                RowLevelRights.Master_Sequence_Number = oldSequenceNumber;
                if (RowLevelRights.Select(0))
                {
                    do RowLevelRights.Delete();
                    while (RowLevelRights.GetNext());
                    //cleanup
                    RowLevelRights.EndSelect();
                }
            }
        }
        /// <summary>
        /// Copies link rows of link type spOlkType whose Opp_Id and Opp_Number equal the old key,
        /// giving the copies the new key. The old rows can then be deleted in a second pass.
        /// </summary>
        internal void CopyOfSpecialRecordOppLink(int spOlkType, string oldId, int oldNumber, string newId, int newNumber, BridaTix.IOppLink ol, bool deleteOldRow)
        {
            if (ol == null)
                ol = m_pMaHost.CreateObject(ar.coe(82891), m_sLoginString) as BridaTix.IOppLink;
            ol.Clear();
            ol.Opp_Id = oldId;
            ol.Opp_Number = oldNumber;
            ol.Type = spOlkType;
            if (ol.Select(0))
            {
                do
                {
                    ol.Opp_Id = newId;
                    ol.Opp_Number = newNumber;
                    // The copy's own row identifiers are zeroed before Insert instead of being
                    // taken from the source link.
                    ol.Data_Machine_Id = 0;
                    ol.Sequence_Number = 0;
                    ol.Insert();
                }
                while (ol.GetNext());
                ol.EndSelect();
            }
            if (deleteOldRow)
            {
                //special row in oppl will have old proper id removed
                ol.Clear();
                ol.Opp_Id = oldId;
                ol.Opp_Number = oldNumber;
                ol.Type = spOlkType;
                if (ol.Select(0))
                {
                    do ol.Delete();
                    while (ol.GetNext());
                    //cleanup
                    ol.EndSelect();
                }
            }
        }
        /// <summary>
        /// Delegates to CopyOfSpecialRecordOppLink with the link type fixed at 0x17. Copying and
        /// deletion follow that method unchanged.
        /// </summary>
        internal void CopyOfSpecialRecordCaseOppLink(string oldId, int oldNumber, string newId, int newNumber, BridaTix.IOppLink ol, bool deleteOldRow)
        {
            CopyOfSpecialRecordOppLink(0x17, oldId, oldNumber, newId, newNumber, ol, deleteOldRow);
        }
        /// <summary>
        /// Works only on link type 14, where the old key can sit in either of two field pairs. One
        /// pass copies rows keyed by Opp_Id/Opp_Number, a second copies rows keyed by
        /// Client_Id/Contact_Number, and a single combined pass deletes when asked.
        /// </summary>
        internal void CopyOfSpecialRecordOpportunityOppLink(string oldId, int oldNumber, string newId, int newNumber, BridaTix.IOppLink ol, bool deleteOldRow)
        {
            if (ol == null)
                ol = m_pMaHost.CreateObject(ar.coe(82891), m_sLoginString) as BridaTix.IOppLink;
            ol.Clear();
            ol.Opp_Id = oldId;
            ol.Opp_Number = oldNumber;
            ol.Type = 14;
            if (ol.Select(0))
            {
                do
                {
                    ol.Opp_Id = newId;
                    ol.Opp_Number = newNumber;
                    ol.Data_Machine_Id = 0;
                    ol.Sequence_Number = 0;
                    ol.Insert();
                }
                while (ol.GetNext());
                ol.EndSelect();
            }
            // The second pass matches on the client pair instead. Besides the row identifiers it
            // also resets Step_Id to 0 on each copy.
            ol.Clear();
            ol.Client_Id = oldId;
            ol.Contact_Number = oldNumber;
            ol.Type = 14;
            if (ol.Select(0))
            {
                do
                {
                    ol.Client_Id = newId;
                    ol.Contact_Number = newNumber;
                    ol.Data_Machine_Id = 0;
                    ol.Sequence_Number = 0;
                    ol.Step_Id = 0;
                    ol.Insert();
                }
                while (ol.GetNext());
                ol.EndSelect();
            }
            if (deleteOldRow)
            {
                //special row in oppl will have old proper id removed
                ol.Clear();
                // The type is set outside the sub-filter groups, so it applies to the whole delete
                // select.
                ol.Type = 14;
                // The old key is put in two inner sub-filter groups, one per field pair, nested in
                // an outer group. The single delete select is aimed at the rows read by both copy
                // passes.
                ol.SubFilterStart(false, false);
                ol.SubFilterStart(true, false);
                ol.Opp_Id = oldId;
                ol.Opp_Number = oldNumber;
                ol.SubFilterEnd();
                ol.SubFilterStart(true, false);
                ol.Client_Id = oldId;
                ol.Contact_Number = oldNumber;
                ol.SubFilterEnd();
                ol.SubFilterEnd();
                if (ol.Select(0))
                {
                    do ol.Delete();
                    while (ol.GetNext());
                    //cleanup
                    ol.EndSelect();
                }
            }
        }
        /// <summary>
        /// Copies notes from the old client key to the new one. Each copy is built on a separate
        /// newNote object, field by field, so the nt cursor stays on the source row, which can then
        /// be deleted in the same iteration.
        /// </summary>
        internal void CopyOfSpecialRecordNotes(string oldId, int oldNumber, string newId, int newNumber, BridaTix.INotes nt, bool deleteOldRow)
        {
            if (nt == null)
                nt = m_pMaHost.CreateObject(ar.coe(5781), m_sLoginString) as BridaTix.INotes;
            // newNote is always created here, whatever the caller passed, and is released at the
            // end of the method.
            INotes newNote = m_pMaHost.CreateObject(ar.coe(5781), m_sLoginString) as BridaTix.INotes;
            nt.Clear();
            nt.Client_Id = oldId;
            nt.Contact_Number = oldNumber;
            // SkipBlobs is turned off before Select because the loop reads RichText and Text from
            // each row.
            nt.SkipBlobs = false;
            if (nt.Select(0))
            {
                do
                {
                    // newNote is cleared on every iteration so no field from the previous copy is
                    // carried into the next Insert.
                    newNote.Clear();
                    newNote.Client_Id = newId;
                    newNote.Contact_Number = newNumber;
                    newNote.Type = nt.Type;
                    newNote.Note_Type = nt.Note_Type;
                    newNote.Date = nt.Date;
                    newNote.Time = nt.Time;
                    newNote.Private = nt.Private;
                    newNote.Decorated_Owner_Id = nt.Decorated_Owner_Id;
                    newNote.ReadPriv = nt.ReadPriv;
                    newNote.ReadOnly_Id = nt.ReadOnly_Id;
                    newNote.Entity_Type = nt.Entity_Type;
                    newNote.NoteFlags = nt.NoteFlags;
                    newNote.Creator_Id = nt.Creator_Id;
                    // RichText is preferred. Text is copied only when RichText is null or empty;
                    // for example, RichText "" and Text "abc" give a copy with Text "abc".
                    if (!string.IsNullOrEmpty(nt.RichText))
                        newNote.RichText = nt.RichText;
                    else 
                        newNote.Text = nt.Text;
                    newNote.Insert();
                    // Unlike the detail and link copies, the old note is deleted right after its
                    // copy is inserted, while the cursor still sits on it.
                    if (deleteOldRow)
                        //special row in notes will have old proper id removed
                        nt.Delete();
                }
                while (nt.GetNext());
                //cleanup
                nt.EndSelect();
            }
            // Only the internally created newNote is released; nt belongs to the caller or stays
            // with this call.
            MxAccess.ReleaseComObject(newNote);
        }
        /// <summary>
        /// Same pattern as CopyOfSpecialRecordNotes for letters: a separate rml object receives
        /// each copy and the source row can be deleted in the same iteration. TextCol is copied
        /// unconditionally.
        /// </summary>
        internal void CopyOfSpecialRecordLetters(string oldId, int oldNumber, string newId, int newNumber, BridaTix.ILetters lt, bool deleteOldRow)
        {
            if (lt == null)
                lt = m_pMaHost.CreateObject(ar.coe(51175), m_sLoginString) as BridaTix.ILetters;
            ILetters rml = m_pMaHost.CreateObject(ar.coe(51175), m_sLoginString) as BridaTix.ILetters;
            lt.Clear();
            lt.Client_Id = oldId;
            lt.Contact_Number = oldNumber;
            // SkipBlobs is off so TextCol and the document fields are loaded with each source row.
            lt.SkipBlobs = false;
            if (lt.Select(0))
            {
                do
                {
                    rml.Clear();
                    rml.Client_Id = newId;
                    rml.Contact_Number = newNumber;
                    rml.Entity_Type = lt.Entity_Type;
                    rml.Description = lt.Description;
                    rml.DateCol = lt.DateCol;
                    rml.Category = lt.Category;
                    rml.Private = lt.Private;
                    rml.Owner_Id = lt.Owner_Id;
                    rml.ReadPriv = lt.ReadPriv;
                    rml.ReadOnly_Id = lt.ReadOnly_Id;
                    rml.Creator_Id = lt.Creator_Id;
                    rml.Doc_Size = lt.Doc_Size;
                    rml.SynchFlags = lt.SynchFlags;
                    rml.Ole_Doc_Type = lt.Ole_Doc_Type;
                    rml.Table_Id = lt.Table_Id;
                    rml.TextCol = lt.TextCol;
                    rml.Insert();
                    // Deletion happens per row, after rml.Insert, with lt still positioned on the
                    // source letter.
                    if (deleteOldRow)
                        //special row in Letters will have old proper id removed
                        lt.Delete();
                }
                while (lt.GetNext());
                //cleanup
                lt.EndSelect();
            }
            MxAccess.ReleaseComObject(rml);
        }
        /// <summary>
        /// Copies custom-child rows from the old key to the new one in three phases. First it reads
        /// and inserts each row, recording old and new Custom_Id/Custom_Number pairs. Then it
        /// copies each pair's Hpk detail, notes and letters. Last, if asked, it deletes the old
        /// rows. enStre and ccs must be supplied, as no object is created for them here.
        /// </summary>
        internal void CopyOfSpecialRecordCustomChild(string oldId, int oldNumber, string newId, int newNumber, BridaTix.ICustomChild enStre, BridaTix.ICustomChild ccs, BridaTix.IDetail hppdet, BridaTix.INotes nt, BridaTix.ILetters lt, bool deleteOldRow)
        {
            int recid;
            List<string> ccsList = new List<string>();
            int srcIndex;
            int dstIndex;
            List<int> ccsListNo = new List<int>();
            List<string> newCcsList = new List<string>();
            List<int> newCcsListNo = new List<int>();
            string ccsLag, lastCCS, lastNewCCS;
            enStre.Clear();
            enStre.Client_Id = oldId;
            enStre.Client_Number = oldNumber;
            // The sort order decides which rows come next to each other, and that matters for the
            // Custom_Id grouping below.
            enStre.SetSortOrder(ar.coe(53495));
            if (enStre.Select(0))
            {
                lastCCS = null; lastNewCCS = null;
                do          
                {
                    // Every source field is captured into a local before ccs is cleared and
                    // filled.
                    string customId = enStre.App_Id;
                    int entityType = enStre.Entity_Type;
                    string stre_Name = enStre.Name;
                    string defined_Stre_Fields = enStre.Description;
                    string text1 = enStre.Text1;
                    string text2 = enStre.Text2;
                    string text3 = enStre.Text3;
                    string text4 = enStre.Text4;
                    int number1 = enStre.Number1;
                    int number2 = enStre.Number2;
                    int number3 = enStre.Number3;
                    int number4 = enStre.Number4;
                    int number5 = enStre.Number5;
                    int number6 = enStre.Number6;
                    int number7 = enStre.Number7;
                    int number8 = enStre.Number8;
                    string date1 = enStre.Date1;
                    string date2 = enStre.Date2;
                    string date3 = enStre.Date3;
                    string date4 = enStre.Date4;
                    double currency1 = enStre.Currency1;
                    double currency2 = enStre.Currency2;
                    double currency3 = enStre.Currency3;
                    double currency4 = enStre.Currency4;
                    int privacy = enStre.Private;
                    string ownerId = enStre.Owner_Id;
                    int readPriv = enStre.ReadPriv;
                    string readOnlyId = enStre.ReadOnly_Id;
                    int custom_Number = enStre.Custom_Number;
                    ccsLag = null;
                    // Consecutive source rows with the same Custom_Id get the same new Custom_Id.
                    // For rows A, A, B: the first A has no ccsLag and receives a new id, say X;
                    // the second A gets X; B starts afresh. Only adjacent rows are grouped this
                    // way.
                    if (lastCCS == enStre.Custom_Id) { ccsLag = lastNewCCS; }
                    lastCCS = enStre.Custom_Id;
                    ccs.Clear();
                    if (ccsLag != null) ccs.Custom_Id = ccsLag;
                    // Custom_Number is always copied from the source. Custom_Id is set only for a
                    // repeat within a group and is left cleared otherwise.
                    ccs.Custom_Number = custom_Number;
                    ccs.Client_Id = newId;
                    ccs.Client_Number = newNumber;
                    ccs.App_Id = customId;
                    ccs.Entity_Type = entityType;
                    ccs.Name = stre_Name;
                    ccs.Description = defined_Stre_Fields;
                    ccs.Text1 = text1;
                    ccs.Text2 = text2;
                    ccs.Text3 = text3;
                    ccs.Text4 = text4;
                    ccs.Number1 = number1;
                    ccs.Number2 = number2;
                    ccs.Number3 = number3;
                    ccs.Number4 = number4;
                    ccs.Number5 = number5;
                    ccs.Number6 = number6;
                    ccs.Number7 = number7;
                    ccs.Number8 = number8;
                    ccs.Date1 = date1;
                    ccs.Date2 = date2;
                    ccs.Date3 = date3;
                    ccs.Date4 = date4;
                    ccs.Currency1 = currency1;
                    ccs.Currency2 = currency2;
                    ccs.Currency3 = currency3;
                    ccs.Currency4 = currency4;
                    ccs.Private = privacy;
                    ccs.Owner_Id = ownerId;
                    ccs.ReadPriv = readPriv;
                    ccs.ReadOnly_Id = readOnlyId;
                    if (ccs.Insert())
                    {
                        // The inserted row is read back by its Record_Id with Select(1), so the
                        // Custom_Id and Custom_Number it ended up with are known.
                        recid = ccs.Record_Id;
                        ccs.Clear();
                        ccs.Record_Id = recid;
                        if (ccs.Select(1))
                        {
                            // The four lists are appended together and only when the read-back
                            // succeeds, so they stay the same length and index-aligned. A row
                            // whose read-back fails has no children copied and is not deleted
                            // later.
                            lastNewCCS = ccs.Custom_Id;
                            ccsList.Add(enStre.Custom_Id);
                            ccsListNo.Add(enStre.Custom_Number);
                            newCcsList.Add(ccs.Custom_Id);
                            newCcsListNo.Add(ccs.Custom_Number);
                        }
                        // EndSelect on ccs is called whether or not the read-back found the row.
                        ccs.EndSelect();
                    }
                }
                while (enStre.GetNext());
                //cleanup
                enStre.EndSelect();
            }
            // Runs after the source cursor is closed. Passing false means the old custom rows'
            // detail, notes and letters are kept even when deleteOldRow is true.
            for (srcIndex = 0; srcIndex < ccsList.Count; srcIndex++)
            {
                string id = ccsList[srcIndex];
                int ccsNo = ccsListNo[srcIndex];
                string ccsSource = newCcsList[srcIndex];
                int ccsSourceNo = newCcsListNo[srcIndex];
                CopyOfSpecialRecordHpkData(id, ccsNo, ccsSource, ccsSourceNo, hppdet, false);
                CopyOfSpecialRecordNotes(id, ccsNo, ccsSource, ccsSourceNo, nt, false);
                CopyOfSpecialRecordLetters(id, ccsNo, ccsSource, ccsSourceNo, lt, false);
            }
            if (!deleteOldRow)
                return;
            // Each old custom row is looked up by its recorded Custom_Id and Custom_Number. A row
            // that is no longer found is skipped silently.
            for (dstIndex = 0; dstIndex < ccsList.Count; dstIndex++)
            {
                enStre.Clear();
                enStre.Custom_Id = ccsList[dstIndex];
                enStre.Custom_Number = ccsListNo[dstIndex];
                if (enStre.Select(1))
                {
                    // A failed delete throws MxMaAccessDeleteException carrying the last event
                    // description, and the remaining old rows are left in place.
                    if (!enStre.Delete())
                        throw new MxMaAccessDeleteException(enStre.GetLastEventDesc());
                }
            }
        }
        /// <summary>
        /// Re-points appointments of the old client key with Update rather than copying them. When
        /// newId is empty the client key is left unchanged. When planid is given, the Master_Id and
        /// Master_Number may also be set from it.
        /// </summary>
        internal void CopyOfSpecialRecordAppointments(string oldId, int oldNumber, string newId, int newNumber, string planid, BridaTix.IAppointments appts, bool deleteOldRow)
        {
            if (appts == null)
                appts = m_pMaHost.CreateObject(ar.coe(7736), m_sLoginString) as BridaTix.IAppointments;
            appts.Clear();
            appts.Client_Id = oldId;
            appts.Contact_Number = oldNumber;
            if (appts.Select(0))
            {
                do
                {
                    if (!string.IsNullOrEmpty(newId))
                    {
                        appts.Client_Id = newId;
                        appts.Contact_Number = newNumber;
                    }
                    // OldPlanId and OldPlanNumber are read before any change. They decide both the
                    // master check and whether the row is saved.
                    MxKey _planId;
                    string OldPlanId = appts.Plan_Id;
                    int OldPlanNumber = appts.Plan_Number;
                    if (!string.IsNullOrEmpty(planid))
                    {
                        _planId = new MxKey(planid);
                        // Operator precedence makes the parenthesised group plus the Length check
                        // a single term. A key for one of the first three object names always sets
                        // the master. A key for one of the other four sets it only when the row
                        // has a non-empty Plan_Id.
                        if (_planId.IsForObject(ar.coe(19326)) || _planId.IsForObject(ar.coe(19219)) || _planId.IsForObject(ar.coe(19210))
                            || (
                            _planId.IsForObject(ar.coe(19318)) || _planId.IsForObject(ar.coe(17532)) || _planId.IsForObject(ar.coe(17412)) || _planId.IsForObject(ar.coe(17420))
                            ) && OldPlanId.Length > 0) //plan id to plan on given and record has a master plan
                        {
                            appts.Master_Id = _planId.Value1;
                            // Value2 is parsed with int.Parse, so a non-numeric second key part
                            // throws FormatException out of the loop.
                            appts.Master_Number = int.Parse(_planId.Value2);
                        }
                    }
                    // Changes are saved only when deleteOldRow is true or the row has no plan id
                    // or plan number. Example: deleteOldRow false, Plan_Id "P", Plan_Number 3 → no
                    // Update, so that row keeps its old values.
                    if (deleteOldRow || string.IsNullOrEmpty(OldPlanId) || OldPlanNumber == 0)
                        appts.Update();
                }
                while (appts.GetNext());
                //cleanup
                appts.EndSelect();
            }
        }
        /// <summary>
        /// Re-points hot-list entries matching the old client key and opportunity id to the new
        /// client key and new opportunity id, in place with Update. There is no delete option.
        /// </summary>
        internal void CopyOfSpecialRecordCopyOfSpecialRecordHotList(string oldId, int oldNumber, string newId, int newNumber, string opptyId, string newOpptyId, BridaTix.IHotList hl)
        {
            if (hl == null)
                hl = m_pMaHost.CreateObject(ar.coe(85493), m_sLoginString) as BridaTix.IHotList;
            hl.Clear();
            hl.Client_Id = oldId;
            hl.Contact_Number = oldNumber;
            hl.Opp_Id = opptyId;
            if (hl.Select(0))
            {
                do
                {
                    hl.Client_Id = newId;
                    hl.Contact_Number = newNumber;
                    hl.Opp_Id = newOpptyId;
                    hl.Update();
                }
                while (hl.GetNext());
                //cleanup
                hl.EndSelect();
            }
        }
        /// <summary>
        /// Re-points every hot-list entry of the old client key to the new one with Update; no rows
        /// are inserted or deleted.
        /// </summary>
        internal void CopyOfSpecialRecordHotList(string oldId, int oldNumber, string newId, int newNumber, BridaTix.IHotList hl)
        {
            if (hl == null)
                hl = m_pMaHost.CreateObject(ar.coe(85493), m_sLoginString) as BridaTix.IHotList;
            hl.Clear();
            hl.Client_Id = oldId;
            hl.Contact_Number = oldNumber;
            if (hl.Select(0))
            {
                do
                {
                    hl.Client_Id = newId;
                    hl.Contact_Number = newNumber;
                    hl.Update();
                }
                while (hl.GetNext());
                //cleanup
                hl.EndSelect();
            }
        }
        /// <summary>
        /// Moves opportunities whose contact key (Cont_Client_Id, Cont_Cont_No) equals the old key
        /// onto the new key with Update.
        /// </summary>
        internal void CopyOfSpecialRecordOpportunityTbl(string oldId, int oldNumber, string newId, int newNumber, BridaTix.IOpportunityTbl opportunityTable)
        {
            if (opportunityTable == null)
                opportunityTable = m_pMaHost.CreateObject(ar.coe(65662), m_sLoginString) as BridaTix.IOpportunityTbl;
            opportunityTable.Clear();
            opportunityTable.Cont_Client_Id = oldId;
            opportunityTable.Cont_Cont_No = oldNumber;
            if (opportunityTable.Select(0))
            {
                do
                {
                    opportunityTable.Cont_Client_Id = newId;
                    opportunityTable.Cont_Cont_No = newNumber;
                    opportunityTable.Update();
                }
                while (opportunityTable.GetNext());
                //cleanup
                opportunityTable.EndSelect();
            }
        }
        /// <summary>
        /// Moves cases whose Contact_Id and Contact_Number equal the old key onto the new key with
        /// Update.
        /// </summary>
        internal void CopyOfSpecialRecordCSCase(string oldId, int oldNumber, string newId, int newNumber, BridaTix.ICSCase CSCase)
        {
            if (CSCase == null)
                CSCase = m_pMaHost.CreateObject(ar.coe(19219), m_sLoginString) as BridaTix.ICSCase;
            CSCase.Clear();
            CSCase.Contact_Id = oldId;
            CSCase.Contact_Number = oldNumber;
            if (CSCase.Select(0))
            {
                do
                {
                    CSCase.Contact_Id = newId;
                    CSCase.Contact_Number = newNumber;
                    CSCase.Update();
                }
                while (CSCase.GetNext());
                //cleanup
                CSCase.EndSelect();
            }
        }
        /// <summary>
        /// For each opportunity whose Client_Id is oldId, inserts a copy under newId, reads the
        /// Opp_Id the insert produced, and copies that opportunity's dependent rows across. The old
        /// opportunities are then deleted when deleteOldRow is true. newNumber is a string here and
        /// lands in Cont_Client_Id; newIndex is the contact number.
        /// </summary>
        internal void CopyOfSpecialRecordOpportunities(string oldId, int oldNumber, string newId, string newNumber, int newIndex, BridaTix.IOpportunityTbl opportunityTable, BridaTix.IOppLink ol, BridaTix.IDetail hppdet, BridaTix.INotes nt, BridaTix.ILetters lt, BridaTix.IAppointments appts, BridaTix.IHotList hl, BridaTix.ICustomChild ec, BridaTix.ICustomChild customChildEx, bool deleteOldRow)
        {
            if (opportunityTable == null)
                opportunityTable = m_pMaHost.CreateObject(ar.coe(65662), m_sLoginString) as BridaTix.IOpportunityTbl;
            opportunityTable.Clear();
            opportunityTable.Client_Id = oldId;
            if (opportunityTable.Select(0))
            {
                do
                {
                    string comment = opportunityTable.Comment;
                    string completionComment = opportunityTable.Completion_Comment;
                    string oldOppId = opportunityTable.Opp_Id;
                    opportunityTable.Client_Id = newId;
                    // The contact key is replaced only on opportunities with no contact number
                    // (0). Those that already name a contact keep it.
                    if (opportunityTable.Cont_Cont_No == 0)
                    {
                        opportunityTable.Cont_Client_Id = newNumber;
                        opportunityTable.Cont_Cont_No = newIndex;
                    }
                    opportunityTable.Data_Machine_Id = 0;
                    opportunityTable.Sequence_Number = 0;
                    // Opp_Id and the identifiers are blanked so the insert produces a new row. The
                    // Opp_Id read right after Insert is the new one.
                    opportunityTable.Opp_Id = "";
                    opportunityTable.Opp_Number = 0;
                    // Comment and Completion_Comment were captured before the key fields changed
                    // and are written back before Insert.
                    opportunityTable.Comment = comment;
                    opportunityTable.Completion_Comment = completionComment;
                    opportunityTable.Insert();
                    string newOppId = opportunityTable.Opp_Id;
                    // Children are keyed by opportunity id with number 0 and are moved from
                    // oldOppId to newOppId. Each call gets deleteOldRow, so old children go too
                    // when asked.
                    CopyOfSpecialRecordHppData(60025, oldOppId, 0, newOppId, 0, hppdet, deleteOldRow);
                    CopyOfSpecialRecordHppData(60028, oldOppId, 0, newOppId, 0, hppdet, deleteOldRow);
                    CopyOfSpecialRecordHppData(60045, oldOppId, 0, newOppId, 0, hppdet, deleteOldRow);
                    CopyOfSpecialRecordHpkData(oldOppId, 0, newOppId, 0, hppdet, deleteOldRow);
                    CopyOfSpecialRecordOppLink(1, oldOppId, 0, newOppId, 0, ol, deleteOldRow);
                    CopyOfSpecialRecordOppLink(2, oldOppId, 0, newOppId, 0, ol, deleteOldRow);
                    CopyOfSpecialRecordOppLink(3, oldOppId, 0, newOppId, 0, ol, deleteOldRow);
                    CopyOfSpecialRecordOppLink(4, oldOppId, 0, newOppId, 0, ol, deleteOldRow);
                    CopyOfSpecialRecordOppLink(13, oldOppId, 0, newOppId, 0, ol, deleteOldRow);
                    CopyOfSpecialRecordOppLink(8, oldOppId, 0, newOppId, 0, ol, deleteOldRow);
                    CopyOfSpecialRecordOppLink(20, oldOppId, 0, newOppId, 0, ol, deleteOldRow);
                    CopyOfSpecialRecordNotes(oldOppId, 0, newOppId, 0, nt, deleteOldRow);
                    CopyOfSpecialRecordLetters(oldOppId, 0, newOppId, 0, lt, deleteOldRow);
                    // Hot-list entries are matched on the owner's oldId with number 0 together
                    // with oldOppId.
                    CopyOfSpecialRecordCopyOfSpecialRecordHotList(oldId, 0, newId, 0, oldOppId, newOppId, hl);
                    MxKey planKey = new MxKey();
                    planKey.ObjectName = ar.coe(19326);
                    // The plan key value joins the new opp id, the separator from ar.coe(17518),
                    // and the Opp_Number read after Insert.
                    planKey.Value = newOppId.ToString() + ar.coe(17518) + Convert.ToString(opportunityTable.Opp_Number);
                    // Appointments are selected by the owner's old client key. The empty newId
                    // leaves that key alone, and true forces each row to be saved with the new
                    // master.
                    CopyOfSpecialRecordAppointments(oldId, oldNumber, "", 0, planKey.ToString(), appts, true);
                    CopyOfSpecialRecordCustomChild(oldOppId, 0, newOppId, 0, ec, customChildEx, hppdet, nt, lt, deleteOldRow);
                }
                while (opportunityTable.GetNext());
                //cleanup
                opportunityTable.EndSelect();
            }
            // Deletion runs as a separate pass after the copy cursor is closed. Each old
            // opportunity gets Strategy_Id 0 and is updated before it is deleted.
            if (deleteOldRow)
            {
                opportunityTable.Clear();
                opportunityTable.Client_Id = oldId;
                if (opportunityTable.Select(0))
                {
                    do
                    {
                        opportunityTable.Strategy_Id = 0;
                        opportunityTable.Update();
                        opportunityTable.Delete();
                    }
                    while (opportunityTable.GetNext());
                    //cleanup
                    opportunityTable.EndSelect();
                }
            }
        }
        /// <summary>
        /// Same flow as CopyOfSpecialRecordOpportunities for cases: each case with Client_Id oldId
        /// is inserted again under newId, and its dependent rows follow the new Case_Id. Old cases
        /// are deleted afterwards if deleteOldRow is true.
        /// </summary>
        internal void CopyOfSpecialRecordCases(string oldId, int oldNumber, string newId, string newNumber, int newIndex, BridaTix.ICSCase CSCase, BridaTix.IOppLink ol, BridaTix.IDetail hppdet, BridaTix.INotes nt, BridaTix.ILetters lt, BridaTix.IAppointments appts, BridaTix.IHotList hl, BridaTix.ICustomChild ec, BridaTix.ICustomChild customChildEx, bool deleteOldRow)
        {
            if (CSCase == null)
                CSCase = m_pMaHost.CreateObject(ar.coe(19219), m_sLoginString) as BridaTix.ICSCase;
            CSCase.Clear();
            CSCase.Client_Id = oldId;
            if (CSCase.Select(0))
            {
                do
                {
                    string _owner3 = CSCase.Description;
                    object solutionNote;
                    // The solution note is read out before the row is changed and is written back
                    // with SetSolutionNote only after Insert.
                    CSCase.GetSolutionNote(out solutionNote);
                    string notes = solutionNote.ToString();
                    string oldcsxli = CSCase.Case_Id;
                    CSCase.Client_Id = newId;
                    // As with opportunities, only cases without a contact number receive newNumber
                    // and newIndex as their contact key.
                    if (CSCase.Contact_Number == 0)
                    {
                        CSCase.Contact_Id = newNumber;
                        CSCase.Contact_Number = newIndex;
                    }
                    CSCase.Data_Machine_Id = 0;
                    CSCase.Sequence_Number = 0;
                    CSCase.Case_Id = "";
                    CSCase.Description = _owner3;
                    CSCase.Insert();
                    CSCase.SetSolutionNote(notes);
                    string csxli = CSCase.Case_Id;
                    // Cases carry two detail types, the Hpk detail and one link type (0x16),
                    // versus more for opportunities.
                    CopyOfSpecialRecordHppData(60025, oldcsxli, 0, csxli, 0, hppdet, deleteOldRow);
                    CopyOfSpecialRecordHppData(60028, oldcsxli, 0, csxli, 0, hppdet, deleteOldRow);
                    CopyOfSpecialRecordHpkData(oldcsxli, 0, csxli, 0, hppdet, deleteOldRow);
                    CopyOfSpecialRecordOppLink(0x16, oldcsxli, 0, csxli, 0, ol, deleteOldRow);
                    CopyOfSpecialRecordNotes(oldcsxli, 0, csxli, 0, nt, deleteOldRow);
                    CopyOfSpecialRecordLetters(oldcsxli, 0, csxli, 0, lt, deleteOldRow);
                    // Unlike the opportunity copy, the hot-list call here uses the real oldNumber
                    // and newIndex rather than 0.
                    CopyOfSpecialRecordCopyOfSpecialRecordHotList(oldId, oldNumber, newId, newIndex, oldcsxli, csxli, hl);
                    MxKey registerer = new MxKey();
                    registerer.ObjectName = ar.coe(19219);
                    // The appointment master key is built from the new case id, the separator from
                    // ar.coe(17518) and the value from ar.coe(17500).
                    registerer.Value = csxli.ToString() + ar.coe(17518) + ar.coe(17500);
                    CopyOfSpecialRecordAppointments(oldId, oldNumber, "", 0, registerer.ToString(), appts, true);
                    CopyOfSpecialRecordCustomChild(oldcsxli, 0, csxli, 0, ec, customChildEx, hppdet, nt, lt, deleteOldRow);
                }
                while (CSCase.GetNext());
                //cleanup
                CSCase.EndSelect();
            }
            // Old cases are deleted directly, with no field reset first.
            if (deleteOldRow)
            {
                CSCase.Clear();
                CSCase.Client_Id = oldId;
                if (CSCase.Select(0))
                {
                    do CSCase.Delete();
                    while (CSCase.GetNext());
                    //cleanup
                    CSCase.EndSelect();
                }
            }
        }
        /// <summary>
        /// The bool is marshalled as a single byte for unmanaged callers. The method selects the
        /// account for key on the shared m_MaAcctObject and tries to lock it. If no row is found,
        /// lockSuccessful stays true and is returned.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetRecordLock(string key, ref string lockingUserId)
        {
            // Receives the holder of the lock from LockRecord when the lock is refused.
            object lockingUserIdObj = null;
            m_MaAcctObject.Clear();
            AbEntry.ToAccountKey(ref m_MaAcctObject, key);
            bool lockSuccessful = true;
            if (m_MaAcctObject.Select(1))
            {
                lockSuccessful = m_MaAcctObject.LockRecord(out lockingUserIdObj);
            }
            // EndSelect runs whether or not the account was found.
            m_MaAcctObject.EndSelect();
            // lockingUserId is written only when the lock failed and a holder came back. With "as
            // string", a non-string holder comes out as null, and on success the caller's value is
            // left unchanged.
            if (!lockSuccessful && lockingUserIdObj != null)
                lockingUserId = lockingUserIdObj as string;
            return lockSuccessful;
        }
    }
}
