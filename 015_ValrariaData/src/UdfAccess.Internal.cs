/*
 * Private helpers that keep user-defined field setups in step with their stored rows. They split a
 * setup's slash-separated AlternateId into two ids to read, write or recalculate its formula row,
 * and reorder folders and fields by rewriting CustomSort values. They also look up folders, next
 * ids and Client_Type values in the definitions table, and build folder paths. Each table step
 * creates a COM object through m_pMaHost with m_sLoginString, sets key fields after Clear,
 * selects, and on its normal path releases the object through MxAccess.ReleaseComObject. Calls
 * into UdfCalculation sit in empty catch blocks, while table failures are rethrown as Mx
 * exceptions.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
    public partial class UdfAccess : MxAbAccess
    {
        #region Private implementation

        /// <summary>
        /// Pushes the formula text held by a formula setup into the calculation engine, and
        /// recalculates only when the text differs from what is stored.
        /// </summary>
        private void InternalCalculateExFormulaField(UdfSetup udfSetup)
        {
            string newFormulaText = string.Empty;
            uint id1 = 0;
            uint id2 = 0;
            // AlternateId must look like "first/second". For example "12/34" gives id1 = 12 and
            // id2 = 34. "12" alone throws at keyParts[1], and text that is not a number throws in
            // long.Parse; both land in the catch.
            try
            {
                char[] slashJoin ={ '/' };
                string[] keyParts =
                    udfSetup.AlternateId.ToString().Split(slashJoin);
                id1 = (uint)long.Parse(keyParts[0]);
                id2 = (uint)long.Parse(keyParts[1]);
            }
            catch (Exception)
            {
                id1 = 0;
                id2 = 0;
            }
            if (0 < id1 && 0 < id2)
            {
                newFormulaText = "";
                // The match uses the exact runtime type through GetType().Equals, so a subclass of
                // these three setup types matches none of them. Any other setup type leaves the
                // text as "".
                if (
                    udfSetup.GetType().Equals(
                    typeof(UdfSetupAlphanumericFormula)))
                {
                    newFormulaText =
                        (udfSetup as UdfSetupAlphanumericFormula).Formula.ToString();
                }
                else
                {
                    if (
                        udfSetup.GetType().Equals(
                        typeof(UdfSetupNumericFormula)))
                    {
                        newFormulaText =
                            (udfSetup as UdfSetupNumericFormula).Formula.ToString();
                    }
                    else
                    {
                        if (
                            udfSetup.GetType().Equals(
                            typeof(UdfSetupDateFormula)))
                        {
                            newFormulaText =
                                (udfSetup as UdfSetupDateFormula).Formula.ToString();
                        }
                    }
                }
                // The text is trimmed before the comparison, so surrounding whitespace alone never
                // counts as a change.
                newFormulaText = newFormulaText.Trim();
                try
                {
                    Valraria.SharedUtilities.Calculation.UdfCalculation
                        calc =
                        new Valraria.SharedUtilities.Calculation.
                        UdfCalculation();
                    // LoadFormula fills cur by reference. It starts as "" so the comparison has a
                    // value even if the load leaves it unchanged.
                    string cur = "";
                    calc.LoadFormula(ref cur, id1, id2, m_sLoginString,
                        m_pMaHost as BridaTix.IMaHost);
                    // UpdateFormula and RecalculateFormula run only on a difference, and always in
                    // this order, so the recalculation uses the text just saved. Any exception
                    // from the load, update or recalculation is dropped by the empty catch.
                    if (0 != cur.CompareTo(newFormulaText))
                    {
                        calc.UpdateFormula(newFormulaText, id1, id2, m_sLoginString,
                            m_pMaHost as BridaTix.IMaHost,
                            m_sUserCode);
                        calc.RecalculateFormula(id1, id2, m_sLoginString,
                            m_pMaHost as BridaTix.IMaHost, 0, 0);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Reads the stored formula row for an age setup and copies its text into the setup's
        /// FieldRef, which is the reverse direction of InternalWriteFormulaField.
        /// </summary>
        private void InternalRefreshFormulaField(UdfSetupAge udfSetup)
        {
            // The "" default is what reaches FieldRef when the ids are unusable or no row matches.
            // In those cases the field is cleared rather than left with its old value.
            string newFormulaText = "";
            if (udfSetup == null)
                return;
            uint id1 = 0;
            uint id2 = 0;
            try
            {
                char[] slashJoin ={ '/' };
                string[] keyParts =
                    udfSetup.AlternateId.ToString().Split(slashJoin);
                id1 = (uint)long.Parse(keyParts[0]);
                id2 = (uint)long.Parse(keyParts[1]);
            }
            catch (Exception)
            {
                id1 = 0;
                id2 = 0;
            }
            if (0 < id1 && 0 < id2)
            {
                // Table rows are keyed by the two ids plus Record_Type 3, the same three keys used
                // by InternalWriteFormulaField. Select(1) is used here, as in other single-row
                // reads in this class.
                BridaTix.IFormulaTbl formulaTbl =
                    m_pMaHost.CreateObject(MxClass.FORMULATBL, m_sLoginString)
                    as BridaTix.IFormulaTbl;
                formulaTbl.Clear();
                formulaTbl.Ref_Data_Machine_Id = (int)id1;
                formulaTbl.Ref_Sequence_Number = (int)id2;
                formulaTbl.Record_Type = 3;
                if (formulaTbl.Select(1))
                {
                    newFormulaText = formulaTbl.Formula_Text;
                }
                MxAccess.ReleaseComObject(formulaTbl);
            }
            (udfSetup as UdfSetupAge).FieldRef.Value = newFormulaText;
        }

        /// <summary>
        /// Saves an age setup's FieldRef text as its formula row. An existing row with empty text
        /// is deleted, changed text is updated, and new non-empty text is inserted. The duration
        /// calculations are then refreshed.
        /// </summary>
        private void InternalWriteFormulaField(UdfSetupAge udfSetup)
        {
            if (udfSetup == null)
                return;
            uint id1 = 0;
            uint id2 = 0;
            // Same parse as in InternalCalculateExFormulaField: a missing part or a non-numeric
            // part leaves both ids at zero and skips the table work.
            try
            {
                char[] slashJoin ={ '/' };
                string[] keyParts =
                    udfSetup.AlternateId.ToString().Split(slashJoin);
                id1 = (uint)long.Parse(keyParts[0]);
                id2 = (uint)long.Parse(keyParts[1]);
            }
            catch (Exception)
            {
                id1 = 0;
                id2 = 0;
            }
            if (0 < id1 && 0 < id2)
            {
                BridaTix.IFormulaTbl formulaTbl =
                    m_pMaHost.CreateObject(MxClass.FORMULATBL, m_sLoginString)
                    as BridaTix.IFormulaTbl;
                formulaTbl.Clear();
                formulaTbl.Ref_Data_Machine_Id = (int)id1;
                formulaTbl.Ref_Sequence_Number = (int)id2;
                formulaTbl.Record_Type = 3;
                if (formulaTbl.Select(1))
                {
                    // An empty value with an existing row removes the row, so a cleared field
                    // leaves no formula row behind.
                    if (0 == udfSetup.FieldRef.m_sValue.Length)
                    {
                        formulaTbl.Delete();
                    }
                    else
                    {
                        string curText = udfSetup.FieldRef.m_sValue;
                        // The update is skipped when the stored text already equals the value,
                        // which avoids a write when nothing changed.
                        if (formulaTbl.Formula_Text != curText)
                        {
                            string newText =
                                udfSetup.FieldRef.m_sValue;
                            formulaTbl.Formula_Text = newText;
                            formulaTbl.Update();
                        }
                    }
                }
                else
                {
                    // No row matched. An empty value means there is nothing to store, so only
                    // non-empty text leads to an insert.
                    if (0 < udfSetup.FieldRef.m_sValue.Length)
                    {
                        // The key fields are set again after Clear, so the inserted row carries
                        // the same three keys the failed select used.
                        formulaTbl.Clear();
                        formulaTbl.Ref_Data_Machine_Id = (int)id1;
                        formulaTbl.Ref_Sequence_Number = (int)id2;
                        formulaTbl.Record_Type = 3;
                        string newText = udfSetup.FieldRef.m_sValue;
                        formulaTbl.Formula_Text = newText;
                        formulaTbl.Insert();
                    }
                }
                MxAccess.ReleaseComObject(formulaTbl);
            }
            // This refresh runs even when the ids were unusable and nothing was written. Any error
            // it raises is swallowed.
            try
            {
                Valraria.SharedUtilities.Calculation.UdfCalculation
                    calc =
                    new Valraria.SharedUtilities.Calculation.
                    UdfCalculation();
                calc.RefreshForDurationUDFUpdate(m_sLoginString,
                    m_pMaHost as BridaTix.IMaHost);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A historied setup keeps its calculated values stored, so after its row is saved they
        /// are calculated again for every record. Setups without both formula ids are skipped and
        /// failures are ignored, as for the formula text above.
        /// </summary>
        private void UdfSetupHistoricalInsert(UdfSetup udfSetup)
        {
            uint id1 = 0;
            uint id2 = 0;
            try
            {
                // A key without a slash throws at keyParts[1], and a non-numeric part throws in
                // long.Parse. Either one ends the method through the return in the catch.
                string[] keyParts = udfSetup.AlternateId.ToString().Split(new char[] { '/' });
                id1 = (uint)long.Parse(keyParts[0]);
                id2 = (uint)long.Parse(keyParts[1]);
            }
            catch (Exception)
            {
                return;
            }
            // "0/5" parses but fails this test, so no recalculation is made for it.
            if (0 < id1 && 0 < id2)
            {
                try
                {
                    new Valraria.SharedUtilities.Calculation.UdfCalculation().RecalculateFormula(id1, id2, m_sLoginString, m_pMaHost as BridaTix.IMaHost, 0, 0);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The year, month and day units of an age setup live in its style; once they are saved the
        /// cached age and duration calculations are reloaded so that they take effect.
        /// </summary>
        private void UdfSetupAgeUnitsInsert(UdfSetupAge udfSetup)
        {
            if (udfSetup == null)
                return;
            try
            {
                // This is the same refresh that InternalWriteFormulaField runs after saving
                // formula text. Any exception it raises is dropped.
                new Valraria.SharedUtilities.Calculation.UdfCalculation().RefreshForDurationUDFUpdate(m_sLoginString, m_pMaHost as BridaTix.IMaHost);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Deletes every dependency row that refers to the given field, either in its
        /// Type_Id/Code_Id pair or in its Type_Id_Dep/Code_Id_Dep pair. A code_id of -1 or lower
        /// leaves the code out of both matches, so every code under type_id is covered.
        /// </summary>
        private void InternalManageUdfDependencies(int type_id,
            int code_id)
        {
            // A type_id of zero returns before any table object is created.
            if (0 == type_id)
                return;
            BridaTix.IUDFDependency udfDep = m_pMaHost.CreateObject(
                MxClass.UDFDEPENDENCY, m_sLoginString) as BridaTix.IUDFDependency;
            udfDep.Clear();
            /* Select entry matching criteria */
            udfDep.SubFilterStart(false, false);
            udfDep.SubFilterStart(true, false);
            udfDep.Type_Id = type_id;
            if (-1 < code_id)
            {
                udfDep.Code_Id = code_id;
            }
            udfDep.SubFilterEnd();
            udfDep.SubFilterStart(true, false);
            udfDep.Type_Id_Dep = type_id;
            if (-1 < code_id)
            {
                udfDep.Code_Id_Dep = code_id;
            }
            udfDep.SubFilterEnd();
            udfDep.SubFilterEnd();
            if (udfDep.Select(0))
            {
                // Each selected row is deleted and the cursor is advanced with GetNext until it
                // returns false. The first failed Delete raises MxMaAccessDeleteException with the
                // table's last event text, so later rows are left in place.
                do
                {
                    if (!udfDep.Delete())
                    {
                        throw new MxMaAccessDeleteException(
                            udfDep.GetLastEventDesc());
                    }
                }
                while (udfDep.GetNext());
                udfDep.EndSelect();
            }
            udfDep.Clear();
            MxAccess.ReleaseComObject(udfDep);
        }

        /// <summary>
        /// Moves a setup folder one place up or down among the folders that share its parent. The
        /// new order is written as fresh CustomSort values through InternalUpdateFolderCustomSort.
        /// </summary>
        private void InternalModifyFolderCustomSort(
            [MarshalAs(UnmanagedType.U1)] bool up, string key)
        {
            UdfSetup currUdfSetup =
                ReadUdfSetupList(0,
                MxSearchString.MakeKEY(key), false)[0];
            // An empty parent folder is replaced by MxField.TEXTA, so root-level folders are
            // searched with that value rather than an empty string.
            string udfSetupFolderPath = currUdfSetup.ParentFolder.m_sValue;
            if (0 == udfSetupFolderPath.Length)
                udfSetupFolderPath = MxField.TEXTA;
            int folder_type_id = 0;
            // The first true flag decides the folder type id passed to ReadUdfSetupList. When none
            // of the flags is set, the id stays 0.
            if (currUdfSetup.ForAbEntry)
                folder_type_id = 1;
            else if (currUdfSetup.ForOpportunity)
                folder_type_id = 2;
            else if (currUdfSetup.ForCSCase)
                folder_type_id = 3;
            else if (currUdfSetup.ForCampaign)
                folder_type_id = 4;
            else if (currUdfSetup.ForUser)
                folder_type_id = 5;
            else if (currUdfSetup.ForCustom)
                folder_type_id = 7;
            UdfSetupList udfSetupList =
                ReadUdfSetupList(folder_type_id,
                MxSearchString.MakeEQ(MxField.PARENTFOLDER,
                udfSetupFolderPath), false);
            // The SortedList key is AlternateSortValue followed by Name, so the order matches the
            // list's string key order.
            SortedList sortedList = new SortedList();
            foreach (UdfSetup udfSetup in udfSetupList)
            {
                string val =
                    udfSetup.AlternateSortValue.ToString() +
                    udfSetup.Name.ToString();
                // Equal keys get "~" appended until they are unique. Two setups with key "10Alpha"
                // become "10Alpha" and "10Alpha~", and a third becomes "10Alpha~~". SortedList.Add
                // would throw on a duplicate key.
                if (sortedList.ContainsKey(val))
                {
                    do
                    {
                        val = val + "~";
                    }
                    while (sortedList.ContainsKey(val));
                }
                sortedList.Add(val, udfSetup);
            }
            int index = 0;
            IEnumerator enuAlteredSortedList =
                sortedList.Values.GetEnumerator();
            enuAlteredSortedList.Reset();
            // Counts the setups before the current one by comparing m_key strings, which gives the
            // current setup's position in the sorted order.
            while (enuAlteredSortedList.MoveNext())
            {
                UdfSetup udfSetup =
                    enuAlteredSortedList.Current as UdfSetup;
                string currKey = currUdfSetup.m_key.ToString();
                string setupKey = udfSetup.m_key.ToString();
                if (0 == setupKey.CompareTo(currKey))
                {
                    currUdfSetup = udfSetup;
                    break;
                }
                index += 1;
            }
            int target_index;
            // The target position is clamped to the list. Moving up from position 0 stays at 0,
            // and moving down from the last position stays on the last one.
            if (up)
            {
                target_index = index - 1;
                if (0 > target_index)
                    target_index = 0;
            }
            else
            {
                target_index = index + 1;
                if (sortedList.Values.Count <= target_index)
                {
                    target_index = sortedList.Values.Count - 1;
                }
            }
            // Every update call takes newCustomSort by reference and lowers it by 21845. The first
            // setup written gets -1431655766, the second -1431677611, and so on down the list.
            int newCustomSort = -1431655766;
            index = 0;
            enuAlteredSortedList.Reset();
            bool found = false;
            // Rewrites all sorted setups except the current one in their existing order, and
            // writes the current one just before the setup at target_index. For A, B, C with B
            // current: moving up gives B, A, C. Moving down never reaches position 2, so B is
            // written last, giving A, C, B.
            while (enuAlteredSortedList.MoveNext())
            {
                UdfSetup udfSetup =
                    enuAlteredSortedList.Current as UdfSetup;
                string currKey = currUdfSetup.m_key.ToString();
                string setupKey = udfSetup.m_key.ToString();
                if (0 == setupKey.CompareTo(currKey))
                    continue;
                if (index == target_index)
                {
                    InternalUpdateFolderCustomSort(
                        currUdfSetup.TypeId.m_iValue,
                        ref newCustomSort);
                    found = true;
                }
                InternalUpdateFolderCustomSort(
                    udfSetup.TypeId.m_iValue, ref newCustomSort);
                ++index;
            }
            // The target was not reached among the remaining setups, so the current setup is
            // written after all of them.
            if (false == found)
            {
                InternalUpdateFolderCustomSort(
                    currUdfSetup.TypeId.m_iValue,
                    ref newCustomSort);
            }
        }

        /// <summary>
        /// Writes custom_sort to the folder row (Table_Id 1) whose Type_Id matches. The database is
        /// touched only when the stored value differs. The shared counter is then lowered for the
        /// next call.
        /// </summary>
        private void InternalUpdateFolderCustomSort(int type_id,
            ref int custom_sort)
        {
            BridaTix.IUDFDefsTbl udfDefTbl =
                m_pMaHost.CreateObject(MxClass.UDFDEFSTBL, m_sLoginString)
                as BridaTix.IUDFDefsTbl;
            udfDefTbl.Clear();
            try
            {
                udfDefTbl.Clear();
                udfDefTbl.Type_Id = type_id;
                udfDefTbl.Table_Id = 1;
                // A missing row raises MxFindObjectException and a failed Update raises
                // MxMaAccessUpdateException. Only COMException is converted into
                // MxMaAccessComException.
                if (udfDefTbl.Select(1))
                {
                    int sv = custom_sort;
                    if (udfDefTbl.CustomSort != sv)
                    {
                        udfDefTbl.CustomSort = sv;
                        if (false == udfDefTbl.Update())
                        {
                            throw new MxMaAccessUpdateException(
                                udfDefTbl.GetLastEventDesc());
                        }
                    }
                    udfDefTbl.EndSelect();
                }
                else
                {
                    throw new MxFindObjectException();
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
            MxAccess.ReleaseComObject(udfDefTbl);
            // The decrement runs only after a successful pass. Any exception leaves the caller's
            // counter unchanged.
            custom_sort += -21845;
        }

        /// <summary>
        /// Moves one field definition (Table_Id 2) up or down among the fields of its folder type,
        /// using the same sort-and-rewrite scheme as InternalModifyFolderCustomSort.
        /// </summary>
        private void InternalModifyCustomSort(
            [MarshalAs(UnmanagedType.U1)] bool up, string key)
        {
            // The key must be non-empty and must pass IsForObject("UDFDEFS"). Its Value1 is then
            // parsed with int.Parse as the folder type id.
            if (0 == key.Length)
            {
                throw new MxKeyTypeException(key);
            }
            MxKey k = new MxKey(key);
            if (false == k.IsForObject("UDFDEFS"))
            {
                throw new MxKeyTypeException(key);
            }
            int folder_type_id = int.Parse(k.Value1);
            UdfSetupTableItemList udfSetupTableItemList =
                new UdfSetupTableItemList();
            UdfSetupTableItem currUdfSetup = null;
            BridaTix.IUDFDefsTbl udfDefTbl =
                m_pMaHost.CreateObject(MxClass.UDFDEFSTBL, m_sLoginString)
                as BridaTix.IUDFDefsTbl;
            // Loads every field row of the folder type. Any exception here is dropped, so a
            // failure partway leaves only the rows read so far in the list.
            try
            {
                udfDefTbl.Clear();
                udfDefTbl.Type_Id = folder_type_id;
                udfDefTbl.Table_Id = 2;
                if (udfDefTbl.Select(0))
                {
                    do
                    {
                        UdfSetupTableItem udfSetup =
                            new UdfSetupTableItem();
                        udfSetup.FillFromTable(udfDefTbl);
                        udfSetupTableItemList.Add(udfSetup);
                    }
                    while (udfDefTbl.GetNext());
                    udfDefTbl.EndSelect();
                }
            }
            catch (Exception)
            {
            }
            udfDefTbl.Clear();
            MxAccess.ReleaseComObject(udfDefTbl);
            IEnumerator enuSetupList =
                udfSetupTableItemList.GetEnumerator();
            // The current field is found by comparing each item's m_key string with the whole key
            // argument.
            if (enuSetupList.MoveNext())
            {
                while (true)
                {
                    UdfSetupTableItem udfSetup =
                        enuSetupList.Current as UdfSetupTableItem;
                    string setupKey = udfSetup.m_key.ToString();
                    if (0 == setupKey.CompareTo(key))
                    {
                        currUdfSetup = udfSetup;
                        break;
                    }
                    if (false == enuSetupList.MoveNext())
                        break;
                }
            }
            SortedList sortedList = new SortedList();
            IEnumerator enumerator =
                udfSetupTableItemList.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    UdfSetupTableItem udfSetup =
                        enumerator.Current as UdfSetupTableItem;
                    string val =
                        udfSetup.AlternateSortValue.ToString() +
                        udfSetup.Name.ToString();
                    // Duplicate sort keys are made unique with "~" suffixes, exactly as in the
                    // folder version.
                    if (sortedList.ContainsKey(val))
                    {
                        do
                        {
                            val = val + "~";
                        }
                        while (sortedList.ContainsKey(val));
                    }
                    sortedList.Add(val, udfSetup);
                }
                while (enumerator.MoveNext());
            }
            int index = 0;
            IEnumerator enuAlteredSortedList =
                sortedList.Values.GetEnumerator();
            enuAlteredSortedList.Reset();
            while (enuAlteredSortedList.MoveNext())
            {
                UdfSetupTableItem udfSetup =
                    enuAlteredSortedList.Current as
                    UdfSetupTableItem;
                string currKey = currUdfSetup.m_key.ToString();
                string setupKey = udfSetup.m_key.ToString();
                if (0 == setupKey.CompareTo(currKey))
                {
                    currUdfSetup = udfSetup;
                    break;
                }
                index += 1;
            }
            int target_index;
            if (up)
            {
                target_index = index - 1;
                if (0 > target_index)
                    target_index = 0;
            }
            else
            {
                target_index = index + 1;
                if (sortedList.Values.Count <= target_index)
                {
                    target_index = sortedList.Values.Count - 1;
                }
            }
            // The counter starts and steps as in InternalModifyFolderCustomSort, so the first
            // field written gets -1431655766 and each later one gets 21845 less.
            int newCustomSort = -1431655766;
            index = 0;
            enuAlteredSortedList.Reset();
            bool found = false;
            // The current field is skipped in the loop and written just before the field at
            // target_index, or at the end when that index is never reached.
            while (enuAlteredSortedList.MoveNext())
            {
                UdfSetupTableItem udfSetup =
                    enuAlteredSortedList.Current as
                    UdfSetupTableItem;
                string currKey = currUdfSetup.m_key.ToString();
                string setupKey = udfSetup.m_key.ToString();
                if (0 == setupKey.CompareTo(currKey))
                    continue;
                if (index == target_index)
                {
                    InternalUpdateCustomSort(
                        currUdfSetup.TypeId.m_iValue,
                        currUdfSetup.CodeId.m_iValue,
                        ref newCustomSort);
                    found = true;
                }
                InternalUpdateCustomSort(udfSetup.TypeId.m_iValue,
                    udfSetup.CodeId.m_iValue, ref newCustomSort);
                ++index;
            }
            if (false == found)
            {
                InternalUpdateCustomSort(
                    currUdfSetup.TypeId.m_iValue,
                    currUdfSetup.CodeId.m_iValue,
                    ref newCustomSort);
            }
        }

        /// <summary>
        /// Writes custom_sort to the field row matching type_id and code_id under Table_Id 2, then
        /// lowers the shared counter by 21845. Errors are handled as in
        /// InternalUpdateFolderCustomSort.
        /// </summary>
        private void InternalUpdateCustomSort(int type_id,
            int code_id, ref int custom_sort)
        {
            BridaTix.IUDFDefsTbl udfDefTbl =
                m_pMaHost.CreateObject(MxClass.UDFDEFSTBL, m_sLoginString)
                as BridaTix.IUDFDefsTbl;
            udfDefTbl.Clear();
            try
            {
                udfDefTbl.Clear();
                udfDefTbl.Type_Id = type_id;
                udfDefTbl.Code_Id = code_id;
                udfDefTbl.Table_Id = 2;
                if (udfDefTbl.Select(1))
                {
                    int sv = custom_sort;
                    if (udfDefTbl.CustomSort != sv)
                    {
                        udfDefTbl.CustomSort = sv;
                        if (false == udfDefTbl.Update())
                        {
                            throw new MxMaAccessUpdateException(
                                udfDefTbl.GetLastEventDesc());
                        }
                    }
                    udfDefTbl.EndSelect();
                }
                else
                {
                    throw new MxFindObjectException();
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
            MxAccess.ReleaseComObject(udfDefTbl);
            custom_sort += -21845;
        }

        /// <summary>
        /// Selects folder rows (Table_Id 1) that match the description and the other given
        /// criteria, and returns whether any row matched. No row is written here.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool InternalWriteFolder(int folder_type_id, string key,
            string description, string caption_id)
        {
            bool retVal = false;
            BridaTix.IUDFDefsTbl udfDefTbl =
                m_pMaHost.CreateObject(MxClass.UDFDEFSTBL, m_sLoginString)
                as BridaTix.IUDFDefsTbl;
            try
            {
                udfDefTbl.Clear();
                udfDefTbl.Table_Id = 1; /* Folder setup. */
                udfDefTbl.Description = description;
                // When caption_id holds a key whose Value parses to a positive number, that number
                // is added as a Type_Id criterion inside its own sub-filter. A parse failure or a
                // value of zero or below adds nothing.
                if (0 < caption_id.Length)
                {
                    MxKey k = new MxKey(caption_id);
                    int parsed_id = 0;
                    try
                    {
                        parsed_id = int.Parse(k.Value);
                    }
                    catch (Exception)
                    {
                        parsed_id = 0;
                    }
                    if (0 < parsed_id)
                    {
                        udfDefTbl.SubFilterStart(false, true);
                        udfDefTbl.Type_Id = parsed_id;
                        udfDefTbl.SubFilterEnd();
                    }
                }
                // A non-empty key sets Code_Id from its Value. A Value that does not parse throws
                // a FormatException, which is not caught here.
                if (0 < key.Length)
                {
                    MxKey k = new MxKey(key);
                    udfDefTbl.Code_Id = int.Parse(k.Value);
                }
                else
                {
                    // Without a key, Code_Id is 0 and a Client_Type criterion depends on
                    // folder_type_id. Cases 1, 2, 3 and 9 set several values inside one
                    // sub-filter, cases 4 to 7 set a single value, and any other type sets none.
                    udfDefTbl.Code_Id = 0;
                    switch (folder_type_id)
                    {
                        case 1:
                            {
                                udfDefTbl.SubFilterStart(false, false);
                                udfDefTbl.Client_Type = 1;
                                udfDefTbl.Client_Type = 2;
                                udfDefTbl.Client_Type = 3;
                                udfDefTbl.Client_Type = 4;
                                udfDefTbl.Client_Type = 5;
                                udfDefTbl.Client_Type = 6;
                                udfDefTbl.Client_Type = 7;
                                udfDefTbl.Client_Type = 4097;
                                udfDefTbl.Client_Type = 4098;
                                udfDefTbl.Client_Type = 4099;
                                udfDefTbl.Client_Type = 4100;
                                udfDefTbl.Client_Type = 4101;
                                udfDefTbl.Client_Type = 4102;
                                udfDefTbl.Client_Type = 4103;
                                udfDefTbl.SubFilterEnd();
                                break;
                            }
                        case 2:
                            {
                                udfDefTbl.SubFilterStart(false, false);
                                udfDefTbl.Client_Type = 32768;
                                udfDefTbl.Client_Type = 33248;
                                udfDefTbl.SubFilterEnd();
                                break;
                            }
                        case 3:
                            {
                                udfDefTbl.SubFilterStart(false, false);
                                udfDefTbl.Client_Type = 32;
                                udfDefTbl.Client_Type = 33248;
                                udfDefTbl.SubFilterEnd();
                                break;
                            }
                        case 4:
                            {
                                udfDefTbl.Client_Type = 256;
                                break;
                            }
                        case 5:
                            {
                                udfDefTbl.Client_Type = 16;
                                break;
                            }
                        case 6:
                            {
                                udfDefTbl.Client_Type = 768;
                                break;
                            }
                        case 7:
                            {
                                udfDefTbl.Client_Type = 512;
                                break;
                            }
                        case 9:
                            {
                                udfDefTbl.SubFilterStart(false, false);
                                udfDefTbl.Client_Type = 1;
                                udfDefTbl.Client_Type = 2;
                                udfDefTbl.Client_Type = 3;
                                udfDefTbl.Client_Type = 4;
                                udfDefTbl.Client_Type = 5;
                                udfDefTbl.Client_Type = 6;
                                udfDefTbl.Client_Type = 7;
                                udfDefTbl.Client_Type = 4096;
                                udfDefTbl.Client_Type = 4097;
                                udfDefTbl.Client_Type = 4098;
                                udfDefTbl.Client_Type = 4099;
                                udfDefTbl.Client_Type = 4100;
                                udfDefTbl.Client_Type = 4101;
                                udfDefTbl.Client_Type = 4102;
                                udfDefTbl.Client_Type = 4103;
                                udfDefTbl.SubFilterEnd();
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }
                // A match returns true. A non-match returns false only for event code 2007, and
                // any other code raises MxMaAccessReadException.
                if (true == udfDefTbl.Select(0))
                {
                    retVal = true;
                    udfDefTbl.EndSelect();
                }
                else /* Only allow failure from not found. */
                {
                    if (2007 != udfDefTbl.GetLastEventCode())
                    {
                        throw new MxMaAccessReadException(
                            udfDefTbl.GetLastEventDesc());
                    }
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
            udfDefTbl.Clear();
            MxAccess.ReleaseComObject(udfDefTbl);
            return retVal;
        }

        /// <summary>
        /// Returns the first setup whose ALTERNATESORT equals folder_id under the folder type. When
        /// none matches, it raises MxFindObjectException with the localized message followed by the
        /// id.
        /// </summary>
        private UdfSetup InternalReadUdfSetup(int folder_type_id,
            int folder_id)
        {
            UdfSetupList udfSetupList =
                ReadUdfSetupList(folder_type_id,
                MxSearchString.MakeEQ(MxField.ALTERNATESORT,
                Convert.ToString(folder_id)), true);
            if (1 > udfSetupList.Count)
            {
                throw new MxFindObjectException(
                    MxLocalize.IDS_ACCESS_ERR_NOUFDEFFLDR +
                    folder_id.ToString());
            }
            return udfSetupList[0];
        }

        /// <summary>
        /// Selects folder rows (Table_Id 1) with SetMaxValue(TYPEID, 57000) and sorted by TYPEID,
        /// reads the Type_Id of the first row returned, and adds one. A first row with Type_Id 120
        /// gives 121. With no row the result is 1.
        /// </summary>
        private int InternalGetMaxFolderID()
        {
            int maxID = 0;
            BridaTix.IUDFDefsTbl udfDefTbl =
                m_pMaHost.CreateObject(MxClass.UDFDEFSTBL, m_sLoginString)
                as BridaTix.IUDFDefsTbl;
            try
            {
                udfDefTbl.Clear();
                udfDefTbl.Table_Id = 1;
                udfDefTbl.SetMaxValue(MxField.TYPEID,
                    Convert.ToString(57000), false);
                udfDefTbl.SetSortOrder(MxSortOrder.TYPEID);
                if (true == udfDefTbl.Select(1))
                {
                    maxID = udfDefTbl.Type_Id;
                    udfDefTbl.EndSelect();
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
            udfDefTbl.Clear();
            MxAccess.ReleaseComObject(udfDefTbl);
            return maxID + 1;
        }

        /// <summary>
        /// Does the same as InternalGetMaxFolderID for field rows (Table_Id 2) of one folder type,
        /// using Code_Id. A first row with Code_Id 8 gives 9, and an empty folder gives 1.
        /// </summary>
        private int InternalGetMaxKeyID(int folder_type_id)
        {
            int maxID = 0;
            BridaTix.IUDFDefsTbl udfDefTbl =
                m_pMaHost.CreateObject(MxClass.UDFDEFSTBL, m_sLoginString)
                as BridaTix.IUDFDefsTbl;
            try
            {
                udfDefTbl.Clear();
                udfDefTbl.Type_Id = folder_type_id;
                udfDefTbl.Table_Id = 2;
                udfDefTbl.SetMaxValue(MxField.CODEID,
                    Convert.ToString(57000), false);
                udfDefTbl.SetSortOrder(MxSortOrder.CODEID);
                if (true == udfDefTbl.Select(1))
                {
                    maxID = udfDefTbl.Code_Id;
                    udfDefTbl.EndSelect();
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
            udfDefTbl.Clear();
            MxAccess.ReleaseComObject(udfDefTbl);
            return maxID + 1;
        }

        /// <summary>
        /// Returns the Client_Type stored on the folder row whose Type_Id comes from the folder
        /// key. A missing row raises MxFindObjectException, which is passed on unwrapped.
        /// </summary>
        private int InternalGetAvailSecurity(string folder_path)
        {
            int security = 0;
            BridaTix.IUDFDefsTbl udfDefTbl =
                m_pMaHost.CreateObject(MxClass.UDFDEFSTBL, m_sLoginString)
                as BridaTix.IUDFDefsTbl;
            udfDefTbl.Clear();
            try
            {
                udfDefTbl.Clear();
                udfDefTbl.Table_Id = 1;
                udfDefTbl.Type_Id =
                    (int)GetTypeIdFromUdfSetupKey(folder_path);
                if (false == udfDefTbl.Select(1))
                {
                    throw new MxFindObjectException();
                }
                security = udfDefTbl.Client_Type;
                udfDefTbl.EndSelect();
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
            MxAccess.ReleaseComObject(udfDefTbl);
            return security;
        }

        /// <summary>
        /// Builds a backslash path by recursing up ParentFolder until it reaches an empty path.
        /// With folder B under A and A at root, the result is "" + "\A" + "\B" = "\A\B", so the
        /// path always starts with a backslash.
        /// </summary>
        private string InternalFormFolderPath(UdfSetupList udfSetupList,
            string path, ref bool disabled)
        {
            string retVal = "";
            if (0 == path.Length)
            {
                return retVal;
            }
            UdfSetupFolder udfFolderSetup =
                udfSetupList[path] as UdfSetupFolder;
            // disabled is only ever set to true. It turns true when any folder along the chain is
            // inactive, so the caller must pass it in as false.
            if (udfFolderSetup.Inactive.Value == true)
            {
                disabled = true;
            }
            retVal = InternalFormFolderPath(udfSetupList,
                udfFolderSetup.ParentFolder.ToString(), ref disabled) +
                "\\" + udfFolderSetup.Name.ToString();
            return retVal;
        }

        /// <summary>
        /// Returns ReadUdfSetupList for the folder type and search string, passing false as its
        /// last argument.
        /// </summary>
        private UdfSetupList InternalGetByIdList(int folder_type_id,
            string search_string)
        {
            return ReadUdfSetupList(folder_type_id,
                search_string, false);
        }

        #endregion
    }
}
