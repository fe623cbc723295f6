/*
 * Caches, per database id, the postfix formulas read from the formula table together with a
 * dependency map from record type and key string to positions in that formula list, so callers can
 * find which formulas to recalculate when given fields or field types change. InitFormulaCache and
 * RefreshFormulaCache both run InitFormulaCacheGeneral, which rebuilds one database's entries
 * through buildFormulaHash when forced, when they are missing, or when they are older than 45
 * seconds. GetListOfDependentFormulas reads the map and returns matching formulas in ascending
 * index order. All three static dictionaries are shared across callers and guarded by one Mutex. A
 * database must be initialised before lookups for it return anything.
 */
using System;
using System.Collections.Generic;
using BridaTix;
using System.Threading;

namespace Valraria.SharedUtilities.Calculation
{
    static internal class FormulaCache
    {
        /// <summary>
        /// Joined with "|" and a field's dataMachineOrTableId to form per-table keys in the
        /// dependency map, so callers can ask for every formula reading any UDF of that table.
        /// </summary>
        public static string BASICKEY = "BASICKEY";
        /// <summary>
        /// The integers stored in the dependency map are positions in these lists, so a database's
        /// list and map must be cleared and rebuilt together or the indexes point at the wrong
        /// formulas.
        /// </summary>
        static private Dictionary<String, List< PostfixFormula > > formulaHash = null;
        // Dependency Map
        // (TableID) ==> string | (TableID) ==> sorted list of Formula indexes
        // "T " + field type ID ==> formulas to be refreshed
        // BASICKEY + "|" (TableID) ==> formulas to be refreshed
        // field numeric key ==> formulas to be refreshed
        static private Dictionary<String, Dictionary<TableID, Dictionary<String, List<int>>>> dependencyMapHash = null;

        /// <summary>
        /// Time of the last build per database id, compared with the current time to decide whether
        /// the 45-second window has passed.
        /// </summary>
        static private Dictionary<String, DateTime> databaseUpdateRecord = null;
        /// <summary>
        /// This one mutex serialises both lookup and rebuild on all three dictionaries; a Mutex is
        /// owned by the thread that waits on it, so the release must happen on that thread.
        /// </summary>
        static private Mutex formulaCacheMutex = new Mutex();

        static public List<PostfixFormula> GetListOfDependentFormulas(String typeKey, TableID recordType, 
            String uniqueDatabaseId)
        {
            List<String> typeKeys = new List<string>();
            typeKeys.Add(typeKey);
            return GetListOfDependentFormulas(typeKeys, recordType, uniqueDatabaseId);
        }

        /// <summary>
        /// Merges the index lists of every matching key into a SortedList used as a set, so a
        /// formula reached through several keys is returned once. For example, keys with [2,5] and
        /// [5,0] yield the formulas at 0, 2 and 5, in that order.
        /// </summary>
        static public List<PostfixFormula> GetListOfDependentFormulas(List<string> typeKeys, 
            TableID recordType, String uniqueDatabaseId)
        {
            List<PostfixFormula> retVal = new List<PostfixFormula>();

            // The release at the end sits after the catch, so any exception is swallowed, the
            // mutex is still released, and retVal is returned as filled so far.
            formulaCacheMutex.WaitOne();
            try
            {
                SortedList<int, int> chosenIndexes = new SortedList<int, int>();
                // An unknown database id, or a cache never initialised, throws here and the catch
                // turns it into an empty result.
                Dictionary<TableID, Dictionary<string, List<int>>> typeMap = dependencyMapHash[uniqueDatabaseId];
                if (typeMap.ContainsKey(recordType))
                {
                    Dictionary<string, List<int>> innerMap = typeMap[recordType];
                    List<PostfixFormula> formulaList = formulaHash[uniqueDatabaseId];
                    foreach (String typeKey in typeKeys)
                    {
                        if (innerMap.ContainsKey(typeKey))
                        {
                            foreach (int chosenIndex in innerMap[typeKey])
                            {
                                if (!chosenIndexes.ContainsKey(chosenIndex))
                                {
                                    chosenIndexes.Add(chosenIndex, 0);
                                }
                            }
                        }
                    }
                    foreach (int chosenIndex in chosenIndexes.Keys)
                    {
                        retVal.Add(formulaList[chosenIndex]);
                    }
                }
            }
            catch (Exception e)
            {
            }
            formulaCacheMutex.ReleaseMutex();

            return retVal;
        }

        /// <summary>
        /// Forces a rebuild for the login's database whatever the age of its cached entries.
        /// </summary>
        static public void RefreshFormulaCache(String loginString, MaHost MaHost)
        {
            InitFormulaCacheGeneral(loginString, MaHost, true);
        }

        /// <summary>
        /// Rebuilds only when the database has no entries yet or they are older than 45 seconds.
        /// </summary>
        static public void InitFormulaCache(String loginString, MaHost MaHost)
        {
            InitFormulaCacheGeneral(loginString, MaHost, false);
        }

        /// <summary>
        /// Appends to formulaList and dependencyMap as passed in, which the caller has either just
        /// created or cleared. Step 1 loads formulas, step 2 sets each one's record type from its
        /// UDF definition, and step 3 indexes them.
        /// </summary>
        static private void buildFormulaHash(String loginString, MaHost MaHost, 
            List<PostfixFormula> formulaList, 
            Dictionary<TableID, Dictionary<String, List<int>>>  dependencyMap, 
            String databaseUniqueID)
        {
            // STEP 1:  FILL UP LIST OF FORMULAS 
            // AND THEN FILL UP A HASH OF THE LIST, MATCHING FORMULA ID TO POSTFIXFORMULA
            BridaTix.FormulaTbl formulaTbl = (BridaTix.FormulaTbl)MaHost.CreateObject(
                "FormulaTbl", loginString);
            formulaTbl.Clear();
            formulaTbl.Record_Type = 1; // 1 is Formuls
            // Keyed by "machine id|sequence number" of the formula's UDF. A duplicate key makes
            // Add throw after the formula was already appended to formulaList, so that formula
            // stays in the list but is not reached by step 2.
            Dictionary<String, PostfixFormula> innerFormulaHash = new Dictionary<string,PostfixFormula>();
            if (formulaTbl.Select(0))
            {
                do
                {
                    String postfix = formulaTbl.Formula_Postfix;
                    // Records with a null or empty postfix are skipped, and a record whose
                    // PostfixFormula cannot be built is skipped by the catch.
                    if (postfix != null && postfix.Length > 0)
                    {
                        try
                        {
                            // Every formula starts as AB_TABLE; step 2 overrides this only when a
                            // matching definition is found.
                            PostfixFormula postfixFormula = new PostfixFormula(formulaTbl.Formula_Postfix,
                                (uint)formulaTbl.Ref_Data_Machine_Id,
                                (uint)formulaTbl.Ref_Sequence_Number, TableID.AB_TABLE);
                            formulaList.Add(postfixFormula);
                            String refHashKey = formulaTbl.Ref_Data_Machine_Id.ToString() + "|" + formulaTbl.Ref_Sequence_Number.ToString();
                            innerFormulaHash.Add(refHashKey, postfixFormula);
                        }
                        catch (Exception e)
                        {
                        }
                    }
                } while (formulaTbl.GetNext());
            }
            formulaTbl.EndSelect();


            // STEP 2... Got to match the postfix formulas to their UDFs... no other way to determine
            // what table the formula is operating.
            DetailDefs detailDefs = (DetailDefs)MaHost.CreateObject("DetailDefs", loginString);
            detailDefs.Clear();
            // Between SubFilterStart and SubFilterEnd the loop sets Data_Machine_Id and
            // Sequence_Number once per formula collected in step 1.
            detailDefs.SubFilterStart(false, false);
            foreach (PostfixFormula postfixFormula in innerFormulaHash.Values)
            {
                detailDefs.Data_Machine_Id = (int) postfixFormula.m_calcUdfDataMachineID;
                detailDefs.Sequence_Number = (int)postfixFormula.m_calcUdfSequenceNumber;
            }
            detailDefs.SubFilterEnd();
            detailDefs.Table_Id = 1;  // RECORD TYPE FORMULAS
            if (detailDefs.Select(0))
            {
                do
                {
                    String refHashKey = detailDefs.Data_Machine_Id.ToString() + "|" + detailDefs.Sequence_Number.ToString();
                    if (innerFormulaHash.ContainsKey(refHashKey))
                    {
                        TableID calcUdfTableId = TableID.AB_TABLE;
                        // The flag tests run in order and a later match overwrites an earlier one,
                        // so CS (0x20) beats OPP (0x8000), which beats CAMPAIGN (0x100). For
                        // example Client_Type 0x8120 gives CS_TABLE, and 0x8100 gives OPP_TABLE.
                        if ((detailDefs.Client_Type & 0x100) > 0)
                        {
                            calcUdfTableId = TableID.CAMPAIGN_TABLE;
                        }
                        if ((detailDefs.Client_Type & 0x8000) > 0)
                        {
                            calcUdfTableId = TableID.OPP_TABLE;
                        }
                        if ((detailDefs.Client_Type & 0x20) > 0)
                        {
                            calcUdfTableId = TableID.CS_TABLE;
                        }
                        innerFormulaHash[refHashKey].m_recordType = calcUdfTableId;
                    }
                } while (detailDefs.GetNext());
            }
            detailDefs.EndSelect();

            // STEP 3... BUILD THE HASH

            // First fill up the tables needed for formulas... 
            for (int chosenIndex = 0; chosenIndex < formulaList.Count; chosenIndex++)
            {
                List<PostfixFormula.FieldItem> chosenUdfFields;
                List<PostfixFormula.FieldItem> fieldItems;
                // chosenUdfFields supply the basic and per-table keys, while fieldItems are
                // validated and supply the type keys; chosenIndex is the formula's position in
                // formulaList, which is what the map stores.
                formulaList[chosenIndex].GetIndexedFields(out chosenUdfFields, out fieldItems);
                TableID recordType = formulaList[chosenIndex].m_recordType;
                // The record-type entry is created before validation, so a type whose formulas are
                // all rejected still has an empty inner map.
                if (!dependencyMap.ContainsKey(recordType))
                {
                    dependencyMap.Add(recordType, new Dictionary<String, List<int>>());
                }
                // NOW, for any formula that contains a bad (undefined, deleted, etc.) field, 
                // don't add in...
                bool allFieldsValid = true;
                // One field in fieldItems that does not resolve keeps the whole formula out of the
                // map, though it remains in formulaList so later indexes are unchanged;
                // chosenUdfFields are not checked here.
                foreach (PostfixFormula.FieldItem fieldItem in fieldItems)
                {
                    Field field = FieldConversion.FieldNumericToField(fieldItem.numericKey(), databaseUniqueID);
                    if (field == null)
                    {
                        allFieldsValid = false;
                    }
                }
                if (allFieldsValid)
                {
                    // NOW, fill up the dependency map to reflect the formula...
                    // FIRST THE BASIC FIELD AS KEY!!!!!          
                    foreach (PostfixFormula.FieldItem fieldItem in chosenUdfFields)
                    {
                        // If a formula lists the same field twice its index is added twice; the
                        // lookup's SortedList removes the repeat.
                        String basicKey = fieldItem.numericKey();
                        if (!dependencyMap[recordType].ContainsKey(basicKey))
                        {
                            dependencyMap[recordType].Add(basicKey, new List<int>());
                        }
                        dependencyMap[recordType][basicKey].Add(chosenIndex);

                        // One BASICKEY entry per formula and table: only the first UDF field of
                        // each table adds the formula's index, so a formula reading
                        // three UDFs of one table is listed once under that key.
                        String basicTableKey = BASICKEY + "|" + fieldItem.dataMachineOrTableId.ToString();
                        if (!dependencyMap[recordType].ContainsKey(basicTableKey))
                        {
                            dependencyMap[recordType].Add(basicTableKey, new List<int>());
                        }
                        if (!dependencyMap[recordType][basicTableKey].Contains(chosenIndex))
                        {
                            dependencyMap[recordType][basicTableKey].Add(chosenIndex);
                        }
                    }
                    foreach (PostfixFormula.FieldItem fieldItem in fieldItems)
                    {
                        Field field = FieldConversion.FieldNumericToField(fieldItem.numericKey(), databaseUniqueID);
                        // field is non-null here because validation passed above. For example a
                        // typeID of 7 gives the key "T 7".
                        String typeKey = "T " + field.typeID.ToString();
                        if (!dependencyMap[recordType].ContainsKey(typeKey))
                        {
                            dependencyMap[recordType].Add(typeKey, new List<int>());
                        }
                        dependencyMap[recordType][typeKey].Add(chosenIndex);
                    }
                }
            }
        }


        /// <summary>
        /// Timing example: built at 10:00:00, a call at 10:00:30 without forcing changes nothing,
        /// while one at 10:00:46 clears the lists in place and rebuilds.
        /// </summary>
        static private void InitFormulaCacheGeneral(String loginString, MaHost MaHost, bool forceRefresh)
        {
            formulaCacheMutex.WaitOne();
            try
            {
                if (formulaHash == null)
                {
                    formulaHash = new Dictionary<String, List<PostfixFormula>>();
                }
                if (dependencyMapHash == null)
                {
                    dependencyMapHash = new Dictionary<string, Dictionary<TableID, Dictionary<string, List<int>>>>();
                }
                if (databaseUpdateRecord == null)
                {
                    databaseUpdateRecord = new Dictionary<string, DateTime>();
                }
                // The database id selects which cache entries this call reads or replaces.
                String currentDatabaseId = FieldConversion.getUniqueDatabaseId(loginString, MaHost);
                DateTime dateTimeThen;
                DateTime dateNow = System.DateTime.Now;
                bool refreshNeeded = true;
                if (databaseUpdateRecord.ContainsKey(currentDatabaseId))
                {
                    dateTimeThen = databaseUpdateRecord[currentDatabaseId];
                    if (forceRefresh || dateNow.CompareTo(dateTimeThen.AddSeconds(45)) > 0)
                    {
                        if (formulaHash.ContainsKey(currentDatabaseId))
                        {
                            formulaHash[currentDatabaseId].Clear();
                        }
                        if (dependencyMapHash.ContainsKey(currentDatabaseId))
                        {
                            dependencyMapHash[currentDatabaseId].Clear();
                        }
                    }
                    else
                    {
                        refreshNeeded = false;
                    }
                }
                // Missing entries force a build even inside the 45-second window, which is how the
                // first call for a database loads it.
                if (!formulaHash.ContainsKey(currentDatabaseId))
                {
                    refreshNeeded = true;
                    formulaHash.Add(currentDatabaseId, new List<PostfixFormula>());
                }
                if (!dependencyMapHash.ContainsKey(currentDatabaseId))
                {
                    refreshNeeded = true;
                    dependencyMapHash.Add(currentDatabaseId, new Dictionary<TableID, Dictionary<string, List<int>>>());
                }
                if (refreshNeeded)
                {
                    if (databaseUpdateRecord.ContainsKey(currentDatabaseId))
                    {
                        databaseUpdateRecord.Remove(currentDatabaseId);
                    }
                    // The timestamp is recorded before the build, so if the build throws, the
                    // partly filled cache is still treated as fresh until the window passes or a
                    // refresh is forced.
                    databaseUpdateRecord.Add(currentDatabaseId, dateNow);
                    buildFormulaHash(loginString, MaHost, formulaHash[currentDatabaseId],
                        dependencyMapHash[currentDatabaseId], currentDatabaseId);
                }
            }
            catch (Exception e)
            {
            }
            // Released after the catch, so a failed build never leaves the mutex held.
            formulaCacheMutex.ReleaseMutex();
            return;
        }
        
    }
}
