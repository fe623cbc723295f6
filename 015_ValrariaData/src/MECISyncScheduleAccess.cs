/*
 * Reads and writes a user's mobile sync schedule rows through one COM table object that the host
 * creates, turning those rows into a MobileSyncSetting and back again. ReadList filters, sorts and
 * walks the table into MECISyncSchedule objects. ReadMobileSyncSetting and RecordExists build a
 * MaxUserId plus Personal=0 search on top of ReadList, and ReadMobileSyncSetting then resolves
 * comma-separated UDF and category id lists into setup items. SaveMobileSyncSetting first copies
 * the user's existing rows into native records, then walks a fixed sequence of sync sections; for
 * each section it updates the matching row when CheckSyncSetting sees a change, or inserts a new
 * one, using criteria strings built by the Make*Definition helpers. Every table operation reuses
 * the same object and starts with Clear, and the save loop ends its selection before any update or
 * insert refilters that object.
 */
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Valraria;
using Valraria.Data;
using BridaTix;

namespace Valraria.Data {
    /// <summary>
    /// Provides access to the Mobile Edition sync schedule
    /// </summary>
    public class MECISyncScheduleAccess : MxAbAccess {
        #region members
        /// <summary>
        /// The one COM table object that every method here drives. Its filter, sort order and open
        /// selection persist between calls, so each read, update and insert starts with Clear, and
        /// Dispose releases it through Clear. The constructor casts with as, so the field holds
        /// null if the host's object does not implement IMECISyncScheduleTbl.
        /// </summary>
        private IMECISyncScheduleTbl m_mECISyncScheduleTbl;
        #endregion

        #region constructors

        /// <summary>
        /// Stores the host and login string, which later methods pass on to the search-string,
        /// detail-field and UDF helpers. It then creates the table object by its COM class name.
        /// </summary>
        public MECISyncScheduleAccess(IMaHost pMaHost, string sLoginString) {
            // Set to true only after every assignment has run. If CreateObject or an assignment
            // throws, the finally block still sees false and calls base.Dispose(true) before the
            // exception leaves the constructor.
            bool bDisposeOfObject = false;
            try {
                this.m_pMaHost = pMaHost;
                this.m_sLoginString = sLoginString;
                // The as cast yields null on a type mismatch rather than throwing, so this line
                // never raises an invalid-cast error.
                this.m_mECISyncScheduleTbl = pMaHost.CreateObject("MaECISync.MECISyncScheduleTbl", sLoginString) as IMECISyncScheduleTbl;

                bDisposeOfObject = true;
            } finally {
                if (! bDisposeOfObject) {
                    // A base call is not virtual, so only the base class disposes here; this
                    // class's override, and with it Clear on a table object that may never have
                    // been created, is not reached.
                    base.Dispose(true);
                }
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Only Dispose calls this. After ReleaseComObject the field still holds the released
        /// reference, so no method here may touch the table afterward.
        /// </summary>
        private void Clear() {
            this.m_mECISyncScheduleTbl.Clear();
            MxAccess.ReleaseComObject(this.m_mECISyncScheduleTbl);
        }

        /// <summary>
        /// Returns the schedule rows matching sSearchString, in Personal then Record_Id order, with
        /// iMaxRecords passed to Select as given. If Select finds nothing, the list comes back
        /// empty. A COM failure arrives as MxMaAccessComException carrying the original exception's
        /// text.
        /// </summary>
        public MECISyncScheduleList ReadList(string sSearchString, Int32 iMaxRecords) {
            MECISyncScheduleList pList = new MECISyncScheduleList();
            try {
                // The do/while(false) acts as a breakable block. When Select reports no rows,
                // break skips the read loop and EndSelect and goes straight to returning the empty
                // list.
                do {
                    // Clears any filter or selection that an earlier call left on the shared table
                    // object before new filters are applied.
                    this.m_mECISyncScheduleTbl.Clear();
                    // A null or empty search string applies no filter, so after the Clear above
                    // all rows are read. ReadList() relies on this by passing "".
                    if (sSearchString != null) {
                        if (0 < sSearchString.Length) new MECISyncScheduleSearchString(m_pMaHost, this.m_sLoginString, sSearchString).SetFilters(ref this.m_mECISyncScheduleTbl);
                    }
                    this.m_mECISyncScheduleTbl.SetSortOrder("Personal, Record_Id ASC");	// Get records in ID order because we happen to need that for backwards-compatible processing.
                    if (! this.m_mECISyncScheduleTbl.Select(iMaxRecords)) break;
                    do {
                        // A new object is made for each row. Field labels are set before Load,
                        // taken from the host, the login and fieldNamesResource, which this class
                        // uses but does not declare.
                        MECISyncSchedule pMECISyncSchedule = new MECISyncSchedule();
                        pMECISyncSchedule.SetFieldLabels(this.m_pMaHost, this.m_sLoginString, this.fieldNamesResource);
                        // Inside a do/while, continue jumps to the while condition, so GetNext
                        // still advances the cursor. A row that fails to Load is left out of the
                        // list rather than ending the read.
                        if (! pMECISyncSchedule.Load(this.m_mECISyncScheduleTbl)) continue;
                        pList.Add(pMECISyncSchedule);
                    } while (this.m_mECISyncScheduleTbl.GetNext());
                    // Reached only when Select succeeded and the loop finished. A COM exception
                    // thrown mid-loop skips it and goes to the catch.
                    this.m_mECISyncScheduleTbl.EndSelect();
                } while (false);
            } catch (COMException e) {
                // Only COMException is wrapped; any other exception type leaves ReadList
                // unchanged.
                throw new MxMaAccessComException(e.ToString());
            }
            return pList;
        }

        /// <summary>
        /// Passes 0 for iMaxRecords, the same value SaveMobileSyncSetting gives Select when it
        /// reads all of a user's rows.
        /// </summary>
        public MECISyncScheduleList ReadList(string sSearchString) {
            return this.ReadList(sSearchString, 0);
        }

        /// <summary>
        /// An empty search string means no filter; see the Length check in the main overload.
        /// </summary>
        public MECISyncScheduleList ReadList() {
            return this.ReadList("", 0);
        }

        /// <summary>
        /// Builds a MobileSyncSetting from the user's non-personal schedule rows. When bStatusOnly
        /// is false, it also resolves the nine id-list strings held in the loaded setting into
        /// setup items. Any exception, including the MxMaAccessComException from ReadList, is
        /// swallowed, so the caller gets the setting as it stood at the point of failure.
        /// </summary>
        public MobileSyncSetting ReadMobileSyncSetting(string sUserId, bool bStatusOnly) {
            MobileSyncSetting pMobileSyncSetting = new MobileSyncSetting();

            MECISyncScheduleList pMECISyncScheduleList = new MECISyncScheduleList();
            try {
                string sSearch = MxSearchString.MakeAND(MxSearchString.MakeEQ("MaxUserId", sUserId), MxSearchString.MakeEQ("Personal", "0")); //Find only non-personal sync schudules for this user
                pMECISyncScheduleList = ReadList(sSearch);
                // Load runs before the lookups below, which read their comma-separated id lists
                // from the setting's m_sValue fields.
                bool bDoneLoading = pMobileSyncSetting.Load(pMECISyncScheduleList);
                
                if (!bStatusOnly) {
                    // Each pair reads an id list such as "x [45],y [46]" and appends matching
                    // setup items to one of the setting's lists; nothing is cleared first. The
                    // _Note and _Doc names are recognised only by the UdfSetupTableItemList
                    // overload of GetUdfList, and the _UDF names only by the UdfSetupList
                    // overload.
                    string sAbEntryNoteCategoryUdfList = pMobileSyncSetting.mNotesCategoryFromAb.m_sValue;
                    this.GetUdfList("AbEntry_Note", sAbEntryNoteCategoryUdfList, pMobileSyncSetting.AbEntryNoteCategoryList);

                    string sAbEntryDocCategoryUdfList = pMobileSyncSetting.mDocCategoryFromAb.m_sValue;
                    this.GetUdfList("AbEntry_Doc", sAbEntryDocCategoryUdfList, pMobileSyncSetting.AbEntryDocCategoryList);

                    string sAbEntryUdfList = pMobileSyncSetting.mUdfListFromAb.m_sValue;
                    this.GetUdfList("AbEntry_UDF", sAbEntryUdfList, pMobileSyncSetting.AbEntryUDFList);

                    string sOppNoteCategoryUdfList = pMobileSyncSetting.mNotesCategoryFromOpp.m_sValue;
                    this.GetUdfList("Opp_Note", sOppNoteCategoryUdfList, pMobileSyncSetting.OppNoteCategoryList);

                    string sOppDocCategoryUdfList = pMobileSyncSetting.mDocCategoryFromOpp.m_sValue;
                    this.GetUdfList("Opp_Doc", sOppDocCategoryUdfList, pMobileSyncSetting.OppDocCategoryList);

                    string sOppUdfList = pMobileSyncSetting.mUdfListFromOpp.m_sValue;
                    this.GetUdfList("Opp_UDF", sOppUdfList, pMobileSyncSetting.OppUDFList);

                    string sCSCaseNoteCategoryUdfList = pMobileSyncSetting.mNotesCategoryFromCsCase.m_sValue;
                    this.GetUdfList("CSCase_Note", sCSCaseNoteCategoryUdfList, pMobileSyncSetting.CSCaseNoteCategoryList);

                    string sCSCaseDocCategoryUdfList = pMobileSyncSetting.mDocCategoryFromCsCase.m_sValue;
                    this.GetUdfList("CSCase_Doc", sCSCaseDocCategoryUdfList, pMobileSyncSetting.CSCaseDocCategoryList);

                    string sCSCaseUdfList = pMobileSyncSetting.mUdfListFromCsCase.m_sValue;
                    this.GetUdfList("CSCase_UDF", sCSCaseUdfList, pMobileSyncSetting.CSCaseUDFList);
                }
            }
            catch (Exception e) {
            }


            return pMobileSyncSetting;
        }

        /// <summary>
        /// Writes the setting back as one row per sync section for sUserId. An existing row is
        /// updated only when CheckSyncSetting finds a difference in the enabled flag, the criteria
        /// or the conflict-resolution text. Rows are never deleted here, only disabled by writing
        /// Enabled 0. A missing row is inserted, always with Enabled 1, and only when its section
        /// is enabled; the plain AbEntry, Opp and CSCase rows are the exception and are inserted
        /// whenever absent.
        /// </summary>
        public void SaveMobileSyncSetting(string sUserId, MobileSyncSetting pMobileSyncSetting) {
            try {
                string sSearch = MxSearchString.MakeAND(MxSearchString.MakeEQ("MaxUserId", sUserId), MxSearchString.MakeEQ("Personal", "0")); //Find only non-personal sync schudules for this user if the Mobile Edition user already has schudules setup
                // Drops the previous filter and selection on the shared table before this method's
                // own filter is set.
                this.m_mECISyncScheduleTbl.Clear();
                if (0 < sSearch.Length) new MECISyncScheduleSearchString(this.m_pMaHost, this.m_sLoginString, sSearch).SetFilters(ref this.m_mECISyncScheduleTbl);
                this.m_mECISyncScheduleTbl.SetSortOrder("Personal, Record_Id ASC");    // Get records in ID order because we happen to need that for backwards-compatible processing.
                // Holds the user's rows as they were before any write. Every lookup below searches
                // only this list, so a row inserted by an earlier section in this same call is not
                // found by a later lookup.
                MobileSyncSettingNativeRecordList pRecords = new MobileSyncSettingNativeRecordList();
                // Read-in the records for this MaxUserId.
                if (this.m_mECISyncScheduleTbl.Select(0)) {
                    do {
                        GetFirstMobileSyncSettingNativeRecordFromList(pRecords, this.m_mECISyncScheduleTbl);
                    } while (this.m_mECISyncScheduleTbl.GetNext());
                    this.m_mECISyncScheduleTbl.EndSelect();
                }

                // Only the exact text "HOST-WINS" gives true. Any other value, including empty,
                // gives false, and rows are then written with MOBILE-WINS.
                bool bDefaultConflictResolution = false;
                int iDefaultConflictResolution = pMobileSyncSetting.ConflictResolution.m_sValue == "HOST-WINS" ? 1 : 0;
                if (iDefaultConflictResolution == 1) bDefaultConflictResolution = true;
                // Reused by every lookup. FindMobileSyncSettingNativeRecordInList resets it to 0,
                // and only a true return leaves it pointing at a record in pRecords.
                int iIndex = 0;

                // AbEntrySync
                if (FindMobileSyncSettingNativeRecordInList("AbEntry", "", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecordAbEntry = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    // The three base rows always want Enabled 1 and empty criteria. Example: an
                    // AbEntry row with Enabled 0, criteria "" and MOBILE-WINS, saved with
                    // HOST-WINS, differs on two points and is rewritten to Enabled 1 and
                    // HOST-WINS.
                    if (this.CheckSyncSetting(1, "", bDefaultConflictResolution, pRecordAbEntry)) {
                        this.UpdateSyncSetting(pRecordAbEntry.Record_Id, 1, "", bDefaultConflictResolution);
                    }
                }
                else {
                    // Inserted even when the user turned AbEntry sync off, since this insert does
                    // not look at the setting.
                    this.InsertSyncSetting(1, sUserId, "AbEntry", "", bDefaultConflictResolution);
                }
                // OppSync
                if (FindMobileSyncSettingNativeRecordInList("Opp", "", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecordOpp = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    if (this.CheckSyncSetting(1, "", bDefaultConflictResolution, pRecordOpp)) {
                        this.UpdateSyncSetting(pRecordOpp.Record_Id, 1, "", bDefaultConflictResolution);
                    }
                }
                else {
                    this.InsertSyncSetting(1, sUserId, "Opp", "", bDefaultConflictResolution);
                }
                // CSCaseSync
                if (FindMobileSyncSettingNativeRecordInList("CSCase", "", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecordCSCase = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    if (this.CheckSyncSetting(1, "", bDefaultConflictResolution, pRecordCSCase)) {
                        this.UpdateSyncSetting(pRecordCSCase.Record_Id, 1, "", bDefaultConflictResolution);
                    }
                }
                else {
                    this.InsertSyncSetting(1, sUserId, "CSCase", "", bDefaultConflictResolution);
                }
                // AbEntryFav
                if (FindMobileSyncSettingNativeRecordInList("AbEntry", "SyncKey", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecordAbEntryFav = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    // The favorites row follows AbEntrySync. Turning it off writes Enabled 0 to an
                    // existing row, and leaves a missing row uninserted.
                    int iEnabled = pMobileSyncSetting.AbEntrySync.Value == false ? 0 : 1;
                    string sSyncCriteriaAddr = pMobileSyncSetting.AbEntryFavListKey.m_sValue;
                    // With no favorite-list key the criteria become "". Otherwise, for example, a
                    // key value of 4 gives "AbList:Favorites=4;".
                    string sSyncCriteria = this.MakeFavoriteListDefinition("AbList:Favorites", sSyncCriteriaAddr);
                    if (this.CheckSyncSetting(iEnabled, sSyncCriteria, bDefaultConflictResolution, pRecordAbEntryFav)) {
                        this.UpdateSyncSetting(pRecordAbEntryFav.Record_Id, iEnabled, sSyncCriteria, bDefaultConflictResolution);
                    }
                }
                else {
                    int iEnabled = pMobileSyncSetting.AbEntrySync.Value == false ? 0 : 1;
                    string sSyncCriteriaAddr = pMobileSyncSetting.AbEntryFavListKey.m_sValue;
                    string sSyncCriteria = this.MakeFavoriteListDefinition("AbList:Favorites", sSyncCriteriaAddr);
                    if (iEnabled == 1) this.InsertSyncSetting(1, sUserId, "AbEntry", sSyncCriteria, bDefaultConflictResolution);
                }

                // NotesSync for AbEntry
                if (FindMobileSyncSettingNativeRecordInList("AbEntry_Note", "AbEntry", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecordAbEntryNote = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    // Address-book notes are enabled only when both AbEntrySync and NotesSync are
                    // on. Either one off gives 0, which disables an existing row and skips the
                    // insert.
                    int iEnabled = pMobileSyncSetting.AbEntrySync.Value == true && pMobileSyncSetting.NotesSync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeNotesSyncDefinition("AbEntry", "Notes:Category=", pMobileSyncSetting);
                    if (this.CheckSyncSetting(iEnabled, sSyncCriteria, bDefaultConflictResolution, pRecordAbEntryNote)) {
                        this.UpdateSyncSetting(pRecordAbEntryNote.Record_Id, iEnabled, sSyncCriteria, bDefaultConflictResolution);
                    }
                }
                else {
                    int iEnabled = pMobileSyncSetting.AbEntrySync.Value == true && pMobileSyncSetting.NotesSync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeNotesSyncDefinition("AbEntry", "Notes:Category=", pMobileSyncSetting);
                    if (iEnabled == 1) this.InsertSyncSetting(1, sUserId, "AbEntry_Note", sSyncCriteria, bDefaultConflictResolution);
                }

                // DocSync for AbEntry
                if (FindMobileSyncSettingNativeRecordInList("AbEntry_Doc", "AbEntry", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecordAbEntryDoc = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    // Same rule as for notes, with DocSync in place of NotesSync.
                    int iEnabled = pMobileSyncSetting.AbEntrySync.Value == true && pMobileSyncSetting.DocSync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeDocSyncDefinition("AbEntry", pMobileSyncSetting);
                    if (this.CheckSyncSetting(iEnabled, sSyncCriteria, bDefaultConflictResolution, pRecordAbEntryDoc)) {
                        this.UpdateSyncSetting(pRecordAbEntryDoc.Record_Id, iEnabled, sSyncCriteria, bDefaultConflictResolution);
                    }
                }
                else {
                    int iEnabled = pMobileSyncSetting.AbEntrySync.Value == true && pMobileSyncSetting.DocSync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeDocSyncDefinition("AbEntry", pMobileSyncSetting);
                    if (iEnabled == 1) this.InsertSyncSetting(1, sUserId, "AbEntry_Doc", sSyncCriteria, bDefaultConflictResolution);
                }
                // AbEntry_UDF
                if (FindMobileSyncSettingNativeRecordInList("AbEntry_UDF", "AbEntry", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecord = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    // The UDF row follows AbEntrySync alone. Its criteria carry no favorites part,
                    // because the first argument is the plain "AbEntry".
                    int iEnabled = pMobileSyncSetting.AbEntrySync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeUdfSyncDefinition("AbEntry", "AbEntry", pMobileSyncSetting);
                    if (this.CheckSyncSetting(iEnabled, sSyncCriteria, bDefaultConflictResolution, pRecord)) {
                        this.UpdateSyncSetting(pRecord.Record_Id, iEnabled, sSyncCriteria, bDefaultConflictResolution);
                    }
                }
                else {
                    int iEnabled = pMobileSyncSetting.AbEntrySync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeUdfSyncDefinition("AbEntry", "AbEntry", pMobileSyncSetting);
                    if (iEnabled == 1) this.InsertSyncSetting(1, sUserId, "AbEntry_UDF", sSyncCriteria, bDefaultConflictResolution);
                }
                // AbEntryFav_UDF
                if (FindMobileSyncSettingNativeRecordInList("AbEntry_UDF", "AbEntry:SyncKey", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecord = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    int iEnabled = pMobileSyncSetting.AbEntrySync.Value == true ? 1 : 0;
                    // Passing "AbEntry:SyncKey" as the first argument makes MakeUdfSyncDefinition
                    // append the favorites-list part after the UDF ids.
                    string sSyncCriteria = this.MakeUdfSyncDefinition("AbEntry:SyncKey", "AbEntry", pMobileSyncSetting);
                    if (this.CheckSyncSetting(iEnabled, sSyncCriteria, bDefaultConflictResolution, pRecord)) {
                        this.UpdateSyncSetting(pRecord.Record_Id, iEnabled, sSyncCriteria, bDefaultConflictResolution);
                    }
                }
                else {
                    int iEnabled = pMobileSyncSetting.AbEntrySync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeUdfSyncDefinition("AbEntry:SyncKey", "AbEntry", pMobileSyncSetting);
                    if (iEnabled == 1) this.InsertSyncSetting(1, sUserId, "AbEntry_UDF", sSyncCriteria, bDefaultConflictResolution);
                }
                // OppFav
                if (FindMobileSyncSettingNativeRecordInList("Opp", "SyncKey", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecordOppFav = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    // Opp favorites follow OppSync in the same way the AbEntry favorites follow
                    // AbEntrySync.
                    int iEnabled = pMobileSyncSetting.OppSync.Value == false ? 0 : 1;
                    string sSyncCriteriaOpp = pMobileSyncSetting.OppFavListKey.m_sValue;
                    string sSyncCriteria = this.MakeFavoriteListDefinition("OppList:Favorites", sSyncCriteriaOpp);
                    if (this.CheckSyncSetting(iEnabled, sSyncCriteria, bDefaultConflictResolution, pRecordOppFav)) {
                        this.UpdateSyncSetting(pRecordOppFav.Record_Id, iEnabled, sSyncCriteria, bDefaultConflictResolution);
                    }
                }
                else {
                    int iEnabled = pMobileSyncSetting.OppSync.Value == false ? 0 : 1;
                    string sSyncCriteriaOpp = pMobileSyncSetting.OppFavListKey.m_sValue;
                    string sSyncCriteria = this.MakeFavoriteListDefinition("OppList:Favorites", sSyncCriteriaOpp);
                    if (iEnabled == 1) this.InsertSyncSetting(1, sUserId, "Opp", sSyncCriteria, bDefaultConflictResolution);
                }
                // NotesSync for Opp
                if (FindMobileSyncSettingNativeRecordInList("Opp_Note", "Opp", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecordOppNote = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    // Opp notes need both OppSync and NotesSync. The parent "Opp" matches the
                    // "SyncKey=Opp;" written into their criteria.
                    int iEnabled = pMobileSyncSetting.OppSync.Value == true && pMobileSyncSetting.NotesSync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeNotesSyncDefinition("Opp", "OppNote:Category=", pMobileSyncSetting);
                    if (this.CheckSyncSetting(iEnabled, sSyncCriteria, bDefaultConflictResolution, pRecordOppNote)) {
                        this.UpdateSyncSetting(pRecordOppNote.Record_Id, iEnabled, sSyncCriteria, bDefaultConflictResolution);
                    }
                }
                else {
                    int iEnabled = pMobileSyncSetting.OppSync.Value == true && pMobileSyncSetting.NotesSync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeNotesSyncDefinition("Opp", "OppNote:Category=", pMobileSyncSetting);
                    if (iEnabled == 1) this.InsertSyncSetting(1, sUserId, "Opp_Note", sSyncCriteria, bDefaultConflictResolution);
                }
                // DocSync for Opp
                if (FindMobileSyncSettingNativeRecordInList("Opp_Doc", "Opp", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecordOppDoc = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    int iEnabled = pMobileSyncSetting.OppSync.Value == true && pMobileSyncSetting.DocSync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeDocSyncDefinition("Opp", pMobileSyncSetting);
                    if (this.CheckSyncSetting(iEnabled, sSyncCriteria, bDefaultConflictResolution, pRecordOppDoc)) {
                        this.UpdateSyncSetting(pRecordOppDoc.Record_Id, iEnabled, sSyncCriteria, bDefaultConflictResolution);
                    }
                }
                else {
                    int iEnabled = pMobileSyncSetting.OppSync.Value == true && pMobileSyncSetting.DocSync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeDocSyncDefinition("Opp", pMobileSyncSetting);
                    if (iEnabled == 1) this.InsertSyncSetting(1, sUserId, "Opp_Doc", sSyncCriteria, bDefaultConflictResolution);
                }
                // Opp_UDF
                if (FindMobileSyncSettingNativeRecordInList("Opp_UDF", "Opp", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecord = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    int iEnabled = pMobileSyncSetting.OppSync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeUdfSyncDefinition("Opp", "Opp", pMobileSyncSetting);
                    if (this.CheckSyncSetting(iEnabled, sSyncCriteria, bDefaultConflictResolution, pRecord)) {
                        this.UpdateSyncSetting(pRecord.Record_Id, iEnabled, sSyncCriteria, bDefaultConflictResolution);
                    }
                }
                else {
                    int iEnabled = pMobileSyncSetting.OppSync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeUdfSyncDefinition("Opp", "Opp", pMobileSyncSetting);
                    if (iEnabled == 1) this.InsertSyncSetting(1, sUserId, "Opp_UDF", sSyncCriteria, bDefaultConflictResolution);
                }
                // OppFav_UDF
                if (FindMobileSyncSettingNativeRecordInList("Opp_UDF", "Opp:SyncKey", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecord = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    int iEnabled = pMobileSyncSetting.OppSync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeUdfSyncDefinition("Opp:SyncKey", "Opp", pMobileSyncSetting);
                    if (this.CheckSyncSetting(iEnabled, sSyncCriteria, bDefaultConflictResolution, pRecord)) {
                        this.UpdateSyncSetting(pRecord.Record_Id, iEnabled, sSyncCriteria, bDefaultConflictResolution);
                    }
                }
                else {
                    int iEnabled = pMobileSyncSetting.OppSync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeUdfSyncDefinition("Opp:SyncKey", "Opp", pMobileSyncSetting);
                    if (iEnabled == 1) this.InsertSyncSetting(1, sUserId, "Opp_UDF", sSyncCriteria, bDefaultConflictResolution);
                }
                // CSCaseFav
                if (FindMobileSyncSettingNativeRecordInList("CSCase", "SyncKey", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecordCSCaseFav = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    // Case favorites follow CSCaseSync, with "CSCaseList:Favorites" as the list
                    // prefix.
                    int iEnabled = pMobileSyncSetting.CSCaseSync.Value == false ? 0 : 1;
                    string sSyncCriteriaCSCase = pMobileSyncSetting.CSCaseFavListKey.m_sValue;
                    string sSyncCriteria = this.MakeFavoriteListDefinition("CSCaseList:Favorites", sSyncCriteriaCSCase);
                    if (this.CheckSyncSetting(iEnabled, sSyncCriteria, bDefaultConflictResolution, pRecordCSCaseFav)) {
                        this.UpdateSyncSetting(pRecordCSCaseFav.Record_Id, iEnabled, sSyncCriteria, bDefaultConflictResolution);
                    }
                }
                else {
                    int iEnabled = pMobileSyncSetting.CSCaseSync.Value == false ? 0 : 1;
                    string sSyncCriteriaCSCase = pMobileSyncSetting.CSCaseFavListKey.m_sValue;
                    string sSyncCriteria = this.MakeFavoriteListDefinition("CSCaseList:Favorites", sSyncCriteriaCSCase);
                    if (iEnabled == 1) this.InsertSyncSetting(1, sUserId, "CSCase", sSyncCriteria, bDefaultConflictResolution);
                }
                // NotesSync for CSCase
                if (FindMobileSyncSettingNativeRecordInList("CSCase_Note", "CSCase", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecordCSCaseNote = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    int iEnabled = pMobileSyncSetting.CSCaseSync.Value == true && pMobileSyncSetting.NotesSync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeNotesSyncDefinition("CSCase", "CSNote:Category=", pMobileSyncSetting);
                    if (this.CheckSyncSetting(iEnabled, sSyncCriteria, bDefaultConflictResolution, pRecordCSCaseNote)) {
                        this.UpdateSyncSetting(pRecordCSCaseNote.Record_Id, iEnabled, sSyncCriteria, bDefaultConflictResolution);
                    }
                }
                else {
                    int iEnabled = pMobileSyncSetting.CSCaseSync.Value == true && pMobileSyncSetting.NotesSync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeNotesSyncDefinition("CSCase", "CSNote:Category=", pMobileSyncSetting);
                    if (iEnabled == 1) this.InsertSyncSetting(1, sUserId, "CSCase_Note", sSyncCriteria, bDefaultConflictResolution);
                }
                // DocSync for CSCase
                if (FindMobileSyncSettingNativeRecordInList("CSCase_Doc", "CSCase", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecordCSCaseDoc = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    int iEnabled = pMobileSyncSetting.CSCaseSync.Value == true && pMobileSyncSetting.DocSync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeDocSyncDefinition("CSCase", pMobileSyncSetting);
                    if (this.CheckSyncSetting(iEnabled, sSyncCriteria, bDefaultConflictResolution, pRecordCSCaseDoc)) {
                        this.UpdateSyncSetting(pRecordCSCaseDoc.Record_Id, iEnabled, sSyncCriteria, bDefaultConflictResolution);
                    }
                }
                else {
                    int iEnabled = pMobileSyncSetting.CSCaseSync.Value == true && pMobileSyncSetting.DocSync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeDocSyncDefinition("CSCase", pMobileSyncSetting);
                    if (iEnabled == 1) this.InsertSyncSetting(1, sUserId, "CSCase_Doc", sSyncCriteria, bDefaultConflictResolution);
                }
                // CSCase_UDF
                if (FindMobileSyncSettingNativeRecordInList("CSCase_UDF", "CSCase", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecord = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    int iEnabled = pMobileSyncSetting.CSCaseSync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeUdfSyncDefinition("CSCase", "CSCase", pMobileSyncSetting);
                    if (this.CheckSyncSetting(iEnabled, sSyncCriteria, bDefaultConflictResolution, pRecord)) {
                        this.UpdateSyncSetting(pRecord.Record_Id, iEnabled, sSyncCriteria, bDefaultConflictResolution);
                    }
                }
                else {
                    int iEnabled = pMobileSyncSetting.CSCaseSync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeUdfSyncDefinition("CSCase", "CSCase", pMobileSyncSetting);
                    if (iEnabled == 1) this.InsertSyncSetting(1, sUserId, "CSCase_UDF", sSyncCriteria, bDefaultConflictResolution);
                }
                // CSCaseFav_UDF
                if (FindMobileSyncSettingNativeRecordInList("CSCase_UDF", "CSCase:SyncKey", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecord = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    int iEnabled = pMobileSyncSetting.CSCaseSync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeUdfSyncDefinition("CSCase:SyncKey", "CSCase", pMobileSyncSetting);
                    if (this.CheckSyncSetting(iEnabled, sSyncCriteria, bDefaultConflictResolution, pRecord)) {
                        this.UpdateSyncSetting(pRecord.Record_Id, iEnabled, sSyncCriteria, bDefaultConflictResolution);
                    }
                }
                else {
                    int iEnabled = pMobileSyncSetting.CSCaseSync.Value == true ? 1 : 0;
                    string sSyncCriteria = this.MakeUdfSyncDefinition("CSCase:SyncKey", "CSCase", pMobileSyncSetting);
                    if (iEnabled == 1) this.InsertSyncSetting(1, sUserId, "CSCase_UDF", sSyncCriteria, bDefaultConflictResolution);
                }
                // ApptSync
                if (FindMobileSyncSettingNativeRecordInList("Appt", "", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecordAppt = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    // Appointment rows follow ApptSync only. If either window value is neither 0
                    // nor -1, the criteria embed the current time, so this row is rewritten on
                    // each save.
                    int iEnabled = pMobileSyncSetting.ApptSync.Value == false ? 0 : 1;
                    string sSyncCriteria = this.MakeApptSyncDefinition(pMobileSyncSetting);
                    if (this.CheckSyncSetting(iEnabled, sSyncCriteria, bDefaultConflictResolution, pRecordAppt)) {
                        this.UpdateSyncSetting(pRecordAppt.Record_Id, iEnabled, sSyncCriteria, bDefaultConflictResolution);
                    }
                }
                else {
                    int iEnabled = pMobileSyncSetting.ApptSync.Value == false ? 0 : 1;
                    string sSyncCriteria = this.MakeApptSyncDefinition(pMobileSyncSetting);
                    if (iEnabled == 1) this.InsertSyncSetting(1, sUserId, "Appt", sSyncCriteria, bDefaultConflictResolution);
                }
                // PrivateAppts
                if (FindMobileSyncSettingNativeRecordInList("PrivateAppt", "", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecordAppt = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    // The PrivateAppt row takes the same enable flag and the same criteria text as
                    // the Appt row.
                    int iEnabled = pMobileSyncSetting.ApptSync.Value == false ? 0 : 1;
                    string sSyncCriteria = this.MakeApptSyncDefinition(pMobileSyncSetting);
                    if (this.CheckSyncSetting(iEnabled, sSyncCriteria, bDefaultConflictResolution, pRecordAppt)) {
                        this.UpdateSyncSetting(pRecordAppt.Record_Id, iEnabled, sSyncCriteria, bDefaultConflictResolution);
                    }
                }
                else {
                    int iEnabled = pMobileSyncSetting.ApptSync.Value == false ? 0 : 1;
                    string sSyncCriteria = this.MakeApptSyncDefinition(pMobileSyncSetting);
                    if (iEnabled == 1) this.InsertSyncSetting(1, sUserId, "PrivateAppt", sSyncCriteria, bDefaultConflictResolution);
                }
                // PointerAppt
                if (FindMobileSyncSettingNativeRecordInList("PointerAppt", "", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecordAppt = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    int iEnabled = pMobileSyncSetting.ApptSync.Value == false ? 0 : 1;
                    // Fixed criteria from MxSearchString.MakeEQ, so only ApptSync and the conflict
                    // setting can change this row.
                    string sSyncCriteria = MxSearchString.MakeEQ("ApptType", "PointerAppt");
                    if (this.CheckSyncSetting(iEnabled, sSyncCriteria, bDefaultConflictResolution, pRecordAppt)) {
                        this.UpdateSyncSetting(pRecordAppt.Record_Id, iEnabled, sSyncCriteria, bDefaultConflictResolution);
                    }
                }
                else {
                    int iEnabled = pMobileSyncSetting.ApptSync.Value == false ? 0 : 1;
                    string sSyncCriteria = MxSearchString.MakeEQ("ApptType", "PointerAppt");
                    if (iEnabled == 1) this.InsertSyncSetting(1, sUserId, "PointerAppt", sSyncCriteria, bDefaultConflictResolution);
                }

                // TasksSync
                if (FindMobileSyncSettingNativeRecordInList("Task", "", ref iIndex, pRecords)) {
                    MobileSyncSettingNativeRecord pRecordTask = pRecords[iIndex] as MobileSyncSettingNativeRecord;
                    // Task rows follow TasksSync; their criteria come from MakeTaskSyncDefinition.
                    int iEnabled = pMobileSyncSetting.TasksSync.Value == false ? 0 : 1;
                    string sSyncCriteria = this.MakeTaskSyncDefinition(pMobileSyncSetting);
                    if (this.CheckSyncSetting(iEnabled, sSyncCriteria, bDefaultConflictResolution, pRecordTask)) {
                        this.UpdateSyncSetting(pRecordTask.Record_Id, iEnabled, sSyncCriteria, bDefaultConflictResolution);
                    }
                }
                else {
                    int iEnabled = pMobileSyncSetting.TasksSync.Value == false ? 0 : 1;
                    string sSyncCriteria = this.MakeTaskSyncDefinition(pMobileSyncSetting);
                    if (iEnabled == 1) this.InsertSyncSetting(1, sUserId, "Task", sSyncCriteria, bDefaultConflictResolution);
                }

            }
            catch (Exception e) {
                // throw; rethrows with the original stack trace. Updates and inserts already
                // issued before the failure are not undone here.
                throw;
            }
        }

        /// <summary>
        /// Linear search that returns true at the first record whose SyncTable equals sSyncTable
        /// exactly and whose SyncCriteria contains sParent, with iIndex set to that record's
        /// position. An empty sParent matches any criteria. On a false return iIndex equals the
        /// list count, and callers do not read it then.
        /// </summary>
        private bool FindMobileSyncSettingNativeRecordInList(string sSyncTable, string sParent, ref Int32 iIndex, MobileSyncSettingNativeRecordList pList) {
            bool bFound = false;
            iIndex = 0;
            foreach (MobileSyncSettingNativeRecord pRecordAbEntry in pList) {
                // A plain substring test, so a short parent such as "Opp" also matches inside
                // longer text such as "OppList:Favorites=4;".
                if (pRecordAbEntry.SyncTable == sSyncTable && pRecordAbEntry.SyncCriteria.Contains(sParent)) {
                    bFound = true;
                    return true;
                }
                else
                    iIndex++;
            }
            return bFound;

        }

        /// <summary>
        /// True when the user has a non-personal row for sSyncTable whose criteria contain
        /// "SyncKey=" followed by sParent. Example: RecordExists(id, "Opp_Note", "Opp") is true for
        /// criteria containing "SyncKey=Opp;". Any exception, including a wrapped COM failure from
        /// ReadList, gives false, the same answer as no match.
        /// </summary>
        public bool RecordExists(string sUserId, string sSyncTable, string sParent) {
            MECISyncScheduleList pMECISyncScheduleList = new MECISyncScheduleList();
            try {
                string sSearch = MxSearchString.MakeAND(MxSearchString.MakeEQ("MaxUserId", sUserId), MxSearchString.MakeEQ("Personal", "0"), MxSearchString.MakeEQ("SyncTable", sSyncTable)); //Find only non-personal sync schudules for this user and table
                pMECISyncScheduleList = ReadList(sSearch);
                for (int i = 0; i < pMECISyncScheduleList.Count; i++) {
                    if (pMECISyncScheduleList[i].SyncCriteria.m_sValue.Contains("SyncKey=" + sParent)) return true;
                }
            }
            catch (Exception e) {
                return false;
            }
            return false;
        }
            
        /// <summary>
        /// For each comma-separated entry, takes the bracketed id, reads the whole setup table for
        /// sUdfCategory and appends every item whose AlternateId equals that id. Category names are
        /// compared upper-cased, so "AbEntry_Note" and "ABENTRY_NOTE" select the same table. A null
        /// or empty list does nothing, and items already in pList stay.
        /// </summary>
        private void GetUdfList(string sUdfCategory, string sUdfList, UdfSetupTableItemList pList) {
            if (!string.IsNullOrEmpty(sUdfList)) { 

                UdfSetupTable pUdfSetupTable;

                DetailFieldAccess pDetailFieldAccess = new DetailFieldAccess(this.m_pMaHost, this.m_sLoginString);
            
                // Split keeps empty entries, so "a,,b" gives three. An empty entry yields the id
                // "" and matches only items whose AlternateId is empty.
                char[] charSeparator = new char[] { ',' };

                    foreach (string sItem in sUdfList.Split(charSeparator)) {
                    
                    string sCurrItem = this.GetUdfField(sItem);

                    // Replaced below when the category is one of the six known names; otherwise
                    // this fresh table is the one searched.
                    pUdfSetupTable = new UdfSetupTable();

                    try {
                        // The setup table is read once for every entry in the list, because the
                        // read sits inside the loop.
                        if (sUdfCategory.ToUpper() == "ABENTRY_NOTE") {
                            pUdfSetupTable = pDetailFieldAccess.ReadAbEntryNoteCategoryUdfSetup() as UdfSetupTable;
                        }
                        else if (sUdfCategory.ToUpper() == "OPP_NOTE") {
                            pUdfSetupTable = pDetailFieldAccess.ReadOpportunityNoteCategoryUdfSetup() as UdfSetupTable;
                        }
                        else if (sUdfCategory.ToUpper() == "CSCASE_NOTE") {
                            pUdfSetupTable = pDetailFieldAccess.ReadCSCaseNoteCategoryUdfSetup() as UdfSetupTable;
                        }
                        else if (sUdfCategory.ToUpper() == "ABENTRY_DOC") {
                            pUdfSetupTable = pDetailFieldAccess.ReadAbEntryDocumentCategoryUdfSetup() as UdfSetupTable;
                        }
                        else if (sUdfCategory.ToUpper() == "OPP_DOC") {
                            pUdfSetupTable = pDetailFieldAccess.ReadOpportunityDocumentCategoryUdfSetup() as UdfSetupTable;
                        }
                        else if (sUdfCategory.ToUpper() == "CSCASE_DOC") {
                            pUdfSetupTable = pDetailFieldAccess.ReadCSCaseDocumentCategoryUdfSetup() as UdfSetupTable;
                        }
                    
                        // If the as cast above yields null, this foreach throws
                        // NullReferenceException and the catch below skips the entry. Any other
                        // failure for one entry is skipped the same way without stopping the rest.
                        foreach (UdfSetupTableItem pItem in pUdfSetupTable.Items) {

                            string sTempId = pItem.AlternateId.m_sValue;

                            if (sTempId == sCurrItem) {
                                pList.Add(pItem); 
                            }
                        }
                    }
                    catch (Exception e) {

                    }
                }
            }
        }

        /// <summary>
        /// UDF-field overload: for each entry it queries the setup list by Alternate_Id and appends
        /// only the first result. The upper-cased category must be ABENTRY_UDF, OPP_UDF or
        /// CSCASE_UDF for any query to run.
        /// </summary>
        private void GetUdfList(string sUdfCategory, string sUdfList, UdfSetupList pList) {
            if (!string.IsNullOrEmpty(sUdfList)) {

                UdfSetupList pUdfSetupList;

                UdfAccess pUdfAccess = new UdfAccess(this.m_pMaHost, this.m_sLoginString);

                char[] charSeparator = new char[] { ',' };

                foreach (string sItem in sUdfList.Split(charSeparator)) {
                    string sCurrItem = this.GetUdfField(sItem);
                    string sSearch = MxSearchString.MakeEQ("Alternate_Id", sCurrItem);

                    pUdfSetupList = new UdfSetupList();

                    try {
                        if (sUdfCategory.ToUpper() == "ABENTRY_UDF") {
                            pUdfSetupList = pUdfAccess.ReadAbEntryUdfSetupList(sSearch);
                        }
                        else if (sUdfCategory.ToUpper() == "OPP_UDF") {
                            pUdfSetupList = pUdfAccess.ReadOpportunityUdfSetupList(sSearch);
                        }
                        else if (sUdfCategory.ToUpper() == "CSCASE_UDF") {
                            pUdfSetupList = pUdfAccess.ReadCSCaseUdfSetupList(sSearch);
                        }

                        // Only the first hit is added, even when several rows share the id. When
                        // the lookup or this indexer throws, the catch drops the entry and the
                        // loop goes on.
                        pList.Add(pUdfSetupList[0]);

                    }
                    catch (Exception e) {

                    }
                }
            }
        }

        /// <summary>
        /// Takes the text after the first '[' and then cuts it at the first ']' in what remains;
        /// either bracket may be missing. Examples: "abc" returns "abc", "x [7" returns "7", and "
        /// 12" keeps its leading space, since nothing is trimmed after Split.
        /// </summary>
        private string GetUdfField(string sId) {
            //Given "9 - ClientFeelingScale [45]" will return "45".
            string sResult = sId;
            if (sId.Contains("[")) {
                sResult = sId.Substring(sId.IndexOf('[') + 1);
            }
            if (sResult.Contains("]")) {
                sResult = sResult.Substring(0, sResult.IndexOf(']'));
            }
            return sResult;
        }

        /// <summary>
        /// Copies the fields of the row under the table's cursor into a new native record and
        /// appends it. SaveMobileSyncSetting calls this once per selected row, so pList ends up
        /// holding every row in selection order.
        /// </summary>
        private void GetFirstMobileSyncSettingNativeRecordFromList(MobileSyncSettingNativeRecordList pList, IMECISyncScheduleTbl mECISyncScheduleTbl) {
            //Read in All These
            MobileSyncSettingNativeRecord pRecord = new MobileSyncSettingNativeRecord();
            pRecord.Record_Id = mECISyncScheduleTbl.Record_Id;
            pRecord.Enabled = mECISyncScheduleTbl.Enabled;
            pRecord.Personal = mECISyncScheduleTbl.Personal;
            pRecord.RecurType = mECISyncScheduleTbl.RecurType;
            pRecord.RecurDataInt = mECISyncScheduleTbl.RecurDataInt;
            pRecord.RecurDataDate = mECISyncScheduleTbl.RecurDataDate;
            pRecord.MaxUserId = mECISyncScheduleTbl.MaxUserId;
            pRecord.ExtType = mECISyncScheduleTbl.ExtType;
            pRecord.ExtDbUserId = mECISyncScheduleTbl.ExtDbUserId;
            pRecord.ExtDbPassword = mECISyncScheduleTbl.ExtDbPassword;
            pRecord.SyncTable = mECISyncScheduleTbl.SyncTable;
            pRecord.SyncCriteria = mECISyncScheduleTbl.SyncCriteria;
            pRecord.SyncCriteriaExt = mECISyncScheduleTbl.SyncCriteriaExt;
            pRecord.MaxExtraInfo = mECISyncScheduleTbl.MaxExtraInfo;
            pRecord.ExtExtraInfo = mECISyncScheduleTbl.ExtExtraInfo;
            pList.Add(pRecord);
            return;
        }

        /// <summary>
        /// Returns true when the stored row differs from the wanted values in enabled flag,
        /// criteria text or conflict resolution, and false only when all three match. The conflict
        /// check asks only whether the stored extension contains "CONFLICT_RESOLUTION=HOST-WINS";
        /// anything else counts as mobile-wins.
        /// </summary>
        private bool CheckSyncSetting(int iEnabled, string sSyncCriteria, bool bDefaultConflictResolution, MobileSyncSettingNativeRecord pRecord) {
            bool bNeedsUpdate = false;
            if (iEnabled != pRecord.Enabled) bNeedsUpdate = true;
            if (sSyncCriteria != pRecord.SyncCriteria) bNeedsUpdate = true;
            //Default criteria extension
            int iDefaultConflictResolution = pRecord.SyncCriteriaExt.Contains("CONFLICT_RESOLUTION=HOST-WINS") ? 1 : 0;
            // Parsed as (wanted == stored) == false, which is true when they differ. Example:
            // wanted true with a stored "CONFLICT_RESOLUTION=MOBILE-WINS" gives stored 0; true ==
            // false is false, false == false is true, so an update is flagged.
            if (bDefaultConflictResolution == (iDefaultConflictResolution == 1) == false) bNeedsUpdate = true;
            return bNeedsUpdate;
        }

        /// <summary>
        /// Selects the row again by Record_Id and overwrites the enabled flag, the criteria and the
        /// conflict text, then stamps RecurDataDate. If Select(1) returns false, nothing is written
        /// and no error is raised.
        /// </summary>
        private void UpdateSyncSetting(int iRecordId, int iEnabled, string sSyncCriteria, bool bDefaultConflictResolution) {
            IMECISyncScheduleTbl tbl = this.m_mECISyncScheduleTbl;
            tbl.Clear();
            // tbl and tbl2 are the same object as the field. Record_Id is set after Clear and
            // before Select, and it is the only value identifying the row here.
            IMECISyncScheduleTbl tbl2 = this.m_mECISyncScheduleTbl;
            tbl2.Record_Id = iRecordId;
            if (this.m_mECISyncScheduleTbl.Select(1)) {
                this.m_mECISyncScheduleTbl.Enabled = iEnabled;
                this.m_mECISyncScheduleTbl.SyncCriteria = sSyncCriteria;
                if (bDefaultConflictResolution) {
                    this.m_mECISyncScheduleTbl.SyncCriteriaExt = "CONFLICT_RESOLUTION=HOST-WINS";
                }
                else {
                    this.m_mECISyncScheduleTbl.SyncCriteriaExt = "CONFLICT_RESOLUTION=MOBILE-WINS";
                }
                // Local time in the MxDateTimePattern format with invariant culture, so the stored
                // text does not depend on the machine's culture settings.
                DateTime pNow = DateTime.Now;
                this.m_mECISyncScheduleTbl.RecurDataDate = pNow.ToString(MxDateTime.MxDateTimePattern, System.Globalization.DateTimeFormatInfo.InvariantInfo);
                this.m_mECISyncScheduleTbl.Update();
                this.m_mECISyncScheduleTbl.EndSelect();
            }
        }

        /// <summary>
        /// Clears the shared table, fills the columns for a new non-personal row and inserts it.
        /// Every call site passes 1 for iEnabled. RecurType 4, RecurDataInt 1, ExtType and
        /// ExtDbName are the same fixed values on every new row.
        /// </summary>
        private void InsertSyncSetting(int iEnabled, string sUserId, string sSyncTable, string sSyncCriteria, bool bDefaultConflictResolution) {
            IMECISyncScheduleTbl tbl = this.m_mECISyncScheduleTbl;
            tbl.Clear();
            IMECISyncScheduleTbl tbl2 = this.m_mECISyncScheduleTbl;
            tbl2.Personal = 0;
            this.m_mECISyncScheduleTbl.Enabled = iEnabled;
            this.m_mECISyncScheduleTbl.RecurType = 4;
            this.m_mECISyncScheduleTbl.RecurDataInt = 1;
            DateTime pNow = DateTime.Now;
            this.m_mECISyncScheduleTbl.RecurDataDate = pNow.ToString(MxDateTime.MxDateTimePattern, System.Globalization.DateTimeFormatInfo.InvariantInfo);
            this.m_mECISyncScheduleTbl.MaxUserId = sUserId;
            this.m_mECISyncScheduleTbl.ExtType = "EXCH-SQL2K";
            this.m_mECISyncScheduleTbl.ExtDbName = "MasterDB";
            this.m_mECISyncScheduleTbl.SyncTable = sSyncTable;
            this.m_mECISyncScheduleTbl.SyncCriteria = sSyncCriteria;
            if (bDefaultConflictResolution) {
                this.m_mECISyncScheduleTbl.SyncCriteriaExt = "CONFLICT_RESOLUTION=HOST-WINS";
            }
            else {
                this.m_mECISyncScheduleTbl.SyncCriteriaExt = "CONFLICT_RESOLUTION=MOBILE-WINS";
            }
            this.m_mECISyncScheduleTbl.Insert();
        }

        /// <summary>
        /// Example: with IncludePrivateAppt on, ApptSyncFromMinutes 0 and ApptSyncToMinutes 1440,
        /// the result is "PrivateAppt,Date-To=" plus the time one day from now and ";". With the
        /// flag off and both values 0, the result is "".
        /// </summary>
        private string MakeApptSyncDefinition(MobileSyncSetting pMobileSyncSetting) {
            string sResult = "";
            string sTemp = pMobileSyncSetting.IncludePrivateAppt.Value ? "PrivateAppt," : "";
            if (sTemp != null) {
                sResult = sTemp;
            }
            sResult = sResult + this.MakeDateDefinition("DateFrom", pMobileSyncSetting.ApptSyncFromMinutes.m_iValue);
            sResult = sResult + this.MakeDateDefinition("DateTo", pMobileSyncSetting.ApptSyncToMinutes.m_iValue);        
            return sResult;
        }

        private string MakeTaskSyncDefinition(MobileSyncSetting pMobileSyncSetting) {
            // Example: carry-forward on, TasksSyncFromMinutes 10080 and TasksSyncToMinutes 0 give
            // "Task,Date-From=" plus now minus seven days, then ";Status<<Completed".
            string sTaskType = "Task" + (pMobileSyncSetting.CarryForwardUnfinishedTasks.Value ? "," : "");
            string sResult = sTaskType + this.MakeDateDefinition("DateFrom", pMobileSyncSetting.TasksSyncFromMinutes.m_iValue);
            sResult = sResult + this.MakeDateDefinition("DateTo", pMobileSyncSetting.TasksSyncToMinutes.m_iValue);
            sResult = sResult + "Status<<Completed";
            return sResult;
        }

        /// <summary>
        /// Builds the category prefix plus the note type and ";", then the optional Date-From,
        /// "SyncKey=&lt;parent&gt;;", the MakeUdfDefinition text and the favorites part. Example
        /// for "Opp" with note type "General" and NotesSyncFromMinutes 0: it begins
        /// "OppNote:Category=General;SyncKey=Opp;". Any other parent still gets the prefix, date
        /// and SyncKey parts, but no type, categories or favorites.
        /// </summary>
        private string MakeNotesSyncDefinition(string sParentTable, string sCategoryCriteria, MobileSyncSetting pMobileSyncSetting) {
            string sTemp = sCategoryCriteria;
            if (sParentTable == "AbEntry") sTemp = sTemp + pMobileSyncSetting.AbEntryNoteType.m_sValue + ";";
            else if (sParentTable == "Opp") sTemp = sTemp + pMobileSyncSetting.OppNoteType.m_sValue + ";";
            else if (sParentTable == "CSCase") sTemp = sTemp + pMobileSyncSetting.CSCaseNoteType.m_sValue + ";";
            string sResult = sTemp + this.MakeDateDefinition("DateFrom", pMobileSyncSetting.NotesSyncFromMinutes.m_iValue);
            sResult = sResult + "SyncKey=" + sParentTable + ";";
            if (sParentTable == "AbEntry") {
                sResult = sResult + this.MakeUdfDefinition(pMobileSyncSetting.AbEntryNoteCategoryList);
                string sSyncKeyParam = pMobileSyncSetting.AbEntryFavListKey.m_sValue;     //This means that all Notes of favorites will get sync'd even if they're not in the selected category list
                sResult = sResult + this.MakeFavoriteListDefinition("AbList:Favorites", sSyncKeyParam);
            }
            else if (sParentTable == "Opp") {
                sResult = sResult + this.MakeUdfDefinition(pMobileSyncSetting.OppNoteCategoryList);
                string sSyncKeyParam = pMobileSyncSetting.OppFavListKey.m_sValue;     //This means that all Notes of favorites will get sync'd even if they're not in the selected category list
                sResult = sResult + this.MakeFavoriteListDefinition("OppList:Favorites", sSyncKeyParam);
            }
            else if (sParentTable == "CSCase") {
                sResult = sResult + this.MakeUdfDefinition(pMobileSyncSetting.CSCaseNoteCategoryList);
                string sSyncKeyParam = pMobileSyncSetting.CSCaseFavListKey.m_sValue;     //This means that all Notes of favorites will get sync'd even if they're not in the selected category list
                sResult = sResult + this.MakeFavoriteListDefinition("CaseList:Favorites", sSyncKeyParam);
            }
            return sResult;
        }

        /// <summary>
        /// Parts in order: "SyncKey=&lt;parent&gt;;", the optional Date-From from DocAgeMinutes,
        /// category ids, favorites, "DocType=...;", "DocSize&lt;...;", and finally "Include +
        /// NoSize" when IgnoreDocSize is on, else "Exclude + NoSize". Example tail: DocType "pdf",
        /// size 1048576 and IgnoreDocSize off end with "DocType=pdf;DocSize&lt;1048576;Exclude +
        /// NoSize".
        /// </summary>
        private string MakeDocSyncDefinition(string sParentTable, MobileSyncSetting pMobileSyncSetting) {
            string sResult = "SyncKey=" + sParentTable + ";";
            string sTemp = sResult + this.MakeDateDefinition("DateFrom", pMobileSyncSetting.DocAgeMinutes.m_iValue);
            if (sParentTable == "AbEntry") {
                sTemp = sTemp + this.MakeUdfDefinition(pMobileSyncSetting.AbEntryDocCategoryList);
                string sSyncKeyParam = pMobileSyncSetting.AbEntryFavListKey.m_sValue;     //This means that all docs of favorites will get sync'd even if they're not in the selected category list
                sTemp = sTemp + this.MakeFavoriteListDefinition("AbList:Favorites", sSyncKeyParam);
            }
            else if (sParentTable == "Opp") {
                sTemp = sTemp + this.MakeUdfDefinition(pMobileSyncSetting.OppDocCategoryList);
                string sSyncKeyParam = pMobileSyncSetting.OppFavListKey.m_sValue;     //This means that all docs of favorites will get sync'd even if they're not in the selected category list
                sTemp = sTemp + this.MakeFavoriteListDefinition("OppList:Favorites", sSyncKeyParam);
            }
            else if (sParentTable == "CSCase") {
                sTemp = sTemp + this.MakeUdfDefinition(pMobileSyncSetting.CSCaseDocCategoryList);
                string sSyncKeyParam = pMobileSyncSetting.CSCaseFavListKey.m_sValue;     //This means that all docs of favorites will get sync'd even if they're not in the selected category list
                sTemp = sTemp + this.MakeFavoriteListDefinition("CaseList:Favorites", sSyncKeyParam);
            }

            // string.Concat over an object array calls ToString on each element, so the size is
            // written in whatever form its ToString gives, and a null DocType value becomes empty
            // text.
            sTemp = sTemp + string.Concat(new object[]
                {
                    "DocType=",
                    pMobileSyncSetting.DocType.m_sValue,
                    ";"
                });
            sTemp += string.Concat(new object[]
            {
                "DocSize<",
                pMobileSyncSetting.DocSizeBytes.m_dValue,
                ";"
            });

            sResult = sTemp;

            if (pMobileSyncSetting.IgnoreDocSize.Value)
            {
                return sResult + "Include + NoSize";
            }
            return sResult + "Exclude + NoSize";
        }

        /// <summary>
        /// sParentTable picks which UDF list goes in, and sParentIdTable only decides whether the
        /// favorites part follows. Example: ("Opp:SyncKey", "Opp") with a favorites key value of 4
        /// gives "SyncKey=Opp;", then the UDF id part, then "OppList:Favorites=4;". A parent
        /// outside the three known names gives just "SyncKey=&lt;parent&gt;;".
        /// </summary>
        private string MakeUdfSyncDefinition(string sParentIdTable, string sParentTable, MobileSyncSetting pMobileSyncSetting) {
            string sResult = "SyncKey=" + sParentTable + ";";
            string sTemp = sResult;
            if (sParentTable == "AbEntry") {
                sTemp = sTemp + this.MakeUdfDefinition(pMobileSyncSetting.AbEntryUDFList);
                if (sParentIdTable == "AbEntry:SyncKey") {
                    string sSyncKeyParam = pMobileSyncSetting.AbEntryFavListKey.m_sValue;     //This means that all Udfs of favorites will get sync'd even if they're not in the selected Udf list.
                    sTemp = sTemp + this.MakeFavoriteListDefinition("AbList:Favorites", sSyncKeyParam);
                }
            }
            else if (sParentTable == "Opp") {
                sTemp = sTemp + this.MakeUdfDefinition(pMobileSyncSetting.OppUDFList);
                if (sParentIdTable == "Opp:SyncKey") {
                    string sSyncKeyParam = pMobileSyncSetting.OppFavListKey.m_sValue;     //This means that all Udfs of favorites will get sync'd even if they're not in the selected Udf list.
                    sTemp = sTemp + this.MakeFavoriteListDefinition("OppList:Favorites", sSyncKeyParam);
                }
            }
            else if (sParentTable == "CSCase") {
                sTemp = sTemp + this.MakeUdfDefinition(pMobileSyncSetting.CSCaseUDFList);
                if (sParentIdTable == "CSCase:SyncKey") {
                    string sSyncKeyParam = pMobileSyncSetting.CSCaseFavListKey.m_sValue;     //This means that all Udfs of favorites will get sync'd even if they're not in the selected Udf list.
                    sTemp = sTemp + this.MakeFavoriteListDefinition("CaseList:Favorites", sSyncKeyParam);
                }
            }
            sResult = sTemp;
            return sResult;
        }

        /// <summary>
        /// Example: items with AlternateId 45 and 46 give "Notes:Category=[45],[46];", and an empty
        /// list gives "Notes:Category=;". The counter places a comma after every item except the
        /// last.
        /// </summary>
        private string MakeUdfDefinition(UdfSetupTableItemList pUdfSetupTableItemList) {
            string sResult = "Notes:Category=";
            int i = 0;
            foreach (UdfSetupTableItem pItem in pUdfSetupTableItemList) {
                string sCategory = pItem.AlternateId.m_sValue;
                sResult = sResult + "[" + sCategory + "]";
                i = i + 1;
                if (i < pUdfSetupTableItemList.Count)
                {
                    sResult = sResult + ",";
                }
            }
            return sResult + ";";   //prepare for the next setting
        }

        /// <summary>
        /// Same format without a prefix: ids 45 and 46 give "[45],[46];", and an empty list gives
        /// just ";".
        /// </summary>
        private string MakeUdfDefinition(UdfSetupList pUdfSetupList) {
            string sResult = "";
            int i = 0;
            foreach (UdfSetup pItem in pUdfSetupList) {
                string sCategory = pItem.AlternateId.m_sValue;
                sResult = sResult + "[" + sCategory + "]";
                i = i + 1;
                if (i < pUdfSetupList.Count) {
                    sResult = sResult + ",";
                }
            }
            return sResult + ";";   //prepare for the next setting
        }

        private string MakeFavoriteListDefinition(string sParent, string sSyncKeyParam) {
            //Example Usage: SyncCriteria = "AbList:Favorites=4;"
            //note: Note, sSyncKeyParam will be empty unless there exists at least one favorite list (those with UDF definitions)
            if (!string.IsNullOrEmpty(sSyncKeyParam)) {

                // Only the key's Value part is used. The integer round trip means a value such as
                // "04" is written as "4".
                MxKey pMxKey = new MxKey(sSyncKeyParam);

                // int.Parse throws a FormatException when the key value is not an integer; in
                // SaveMobileSyncSetting that ends the whole save and reaches its caller, and rows
                // not written yet stay unchanged.
                int iSyncKey = int.Parse(pMxKey.Value);

                return sParent + "=" + iSyncKey + ";"; //prepare for the next setting
            }
            else return "";
        }

        /// <summary>
        /// Example: DateFrom with 1440 gives "Date-From=" plus local now minus one day and ";", and
        /// DateTo with 60 gives one hour ahead. Values below -1 take the else branch and move the
        /// other way, so DateFrom with -30 gives 30 minutes ahead. An unknown sType gives "".
        /// </summary>
        private string MakeDateDefinition(string sType, int iMinutes) {
            //iMinutes passed in should always be 0, -1, or positive
            //"DateFrom" is "Get this sort of item on or after this date'
            //"DateTo" is "Get this sort of thing up until this date"
            if (sType == "DateFrom") {
                if (iMinutes == 0) return ""; //"Date-From=-1920-01-01 00:00:00.00" - so, essentially don't include this filter at all
                else if (iMinutes == -1) return "Date-From=" + MxDateTime.MinValue + ";";
                else {
                    DateTime dtNew = DateTime.Now.AddMinutes(-iMinutes);         
                    // A fixed pattern with invariant culture keeps the text independent of machine
                    // settings. The milliseconds mean the text changes on every call, which
                    // CheckSyncSetting then reports as a difference.
                    return "Date-From=" + dtNew.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + ";";
                }
            }
            else if (sType == "DateTo") {
                if (iMinutes == 0) return ""; //"Date-To=9999-01-01 00:00:00.00" - so, essentially don't include this filter at all
                else if (iMinutes == -1) return "Date-To=" + MxDateTime.MaxValue + ";";
                else {
                    DateTime dtNew = DateTime.Now.AddMinutes(iMinutes);
                    return "Date-To=" + dtNew.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + ";";
                }
            }
            else return "";

        }

        #region IDisposable Members

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing) {
            // With disposing true, Clear releases the COM table, and the finally makes sure
            // base.Dispose(true) still runs if that throws. With disposing false, only the base is
            // called and the COM object is not touched.
            if (disposing) {
                try {
                    this.Clear();
                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }
        #endregion
    }
    #endregion
}
