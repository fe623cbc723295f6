/*
 * Keeps a per-connection, in-memory cache of compiled formula programs and the index tables used
 * to find them, all guarded by one mutex. Refresh builds or rebuilds a connection's entries by
 * calling Load, which reads formula records and their detail definitions through host-created
 * objects and fills the caller's lists and dictionaries. SelectUdfs maps column or field keys to
 * the formula-valued UDFs or mandatory conditions of a table. LookupFormulaTexts and LookupTypeIds
 * translate between table UDF type ids and their stored texts. The lookups read only what an
 * earlier EnsureLoaded or ForceReload built, and every entry point holds the mutex for its whole
 * body.
 */
using BridaTix;
using Valraria.SharedUtilities.Calculation;
using static Valraria.SharedUtilities.Calculation.UdfCalculation;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Valraria.SharedUtilities;

static class FormulaCache
{
    /// <summary>
    /// Prefix for the per-table key under which Load files programs that apply to a whole table,
    /// formed as KeyPrefix, separator and the table's integer value; the static constructor sets
    /// it.
    /// </summary>
    public static string KeyPrefix;
    /// <summary>
    /// Every field below is keyed first by the connection key from LookupCache.GetConnectionKey.
    /// The lists here hold programs in load order, and the list positions are the ints stored in
    /// the matching lookup.
    /// </summary>
    private static Dictionary<string, List<FormulaProgram>> formulaValuedUdfs;
    /// <summary>
    /// Connection, then table, then reference key, mapping to indexes into formulaValuedUdfs for
    /// the same connection; an index can appear under several keys.
    /// </summary>
    private static Dictionary<string, Dictionary<TableID, Dictionary<string, List<int>>>> formulaValuedUdfLookup;
    private static Dictionary<string, List<FormulaProgram>> mandatoryConditions;
    private static Dictionary<string, Dictionary<TableID, Dictionary<string, List<int>>>> mandatoryConditionLookup;
    /// <summary>
    /// Connection, then table, mapping a table UDF type id to its text, which is either the
    /// unwrapped formula text or a field ordinal as a string.
    /// </summary>
    private static Dictionary<string, Dictionary<TableID, Dictionary<int, string>>> tableUdfTypeTexts;
    /// <summary>
    /// Reverse of tableUdfTypeTexts for field ordinals only, keeping the first type id seen for
    /// each ordinal.
    /// </summary>
    private static Dictionary<string, Dictionary<TableID, Dictionary<string, int>>> tableUdfTypeIds;
    /// <summary>
    /// Time of the last load for each connection; Refresh compares it against a 45-second window.
    /// </summary>
    private static Dictionary<string, DateTime> loadTimes;
    private static Mutex cacheMutex;

    /// <summary>
    /// Returns one string per entry of typeIds, in the same order, with "" for ids that have no
    /// text, so callers can match results by position. If the fields were never initialised, the
    /// thrown exception is swallowed and the list comes back empty instead.
    /// </summary>
    public static List<string> LookupFormulaTexts(List<int> typeIds, TableID table, string cacheKey)
    {
        List<string> result = new List<string>();
        cacheMutex.WaitOne();
        try
        {
            bool found = false;
            // Presence is tested on tableUdfTypeIds but the texts are read from tableUdfTypeTexts;
            // Refresh creates both for a connection together.
            if (tableUdfTypeIds.ContainsKey(cacheKey))
            {
                Dictionary<TableID, Dictionary<int, string>> byTable = tableUdfTypeTexts[cacheKey];
                if (byTable.ContainsKey(table))
                {
                    found = true;
                    Dictionary<int, string> texts = byTable[table];
                    foreach (int typeId in typeIds)
                    {
                        if (texts.ContainsKey(typeId))
                        {
                            result.Add(texts[typeId]);
                        }
                        else
                        {
                            result.Add("");
                        }
                    }
                }
            }
            // With no data for this connection or table, every requested id still gets a blank
            // entry so the output length equals the input length.
            if (!found)
            {
                foreach (int typeId in typeIds)
                {
                    result.Add("");
                }
            }
        }
        catch
        {
        }
        // Release is reached on every path because the catch above swallows any exception.
        cacheMutex.ReleaseMutex();
        return result;
    }

    /// <summary>
    /// Returns a list holding at most one element: the type id, as a string, filed under text (a
    /// field ordinal string) for this connection and table. It is empty when nothing matches.
    /// </summary>
    public static List<string> LookupTypeIds(string text, TableID table, string cacheKey)
    {
        List<string> result = new List<string>();
        cacheMutex.WaitOne();
        try
        {
            if (tableUdfTypeIds.ContainsKey(cacheKey))
            {
                Dictionary<TableID, Dictionary<string, int>> byTable = tableUdfTypeIds[cacheKey];
                if (byTable.ContainsKey(table))
                {
                    Dictionary<string, int> typeIds = byTable[table];
                    if (typeIds.ContainsKey(text))
                    {
                        result.Add(typeIds[text].ToString());
                    }
                }
            }
        }
        catch
        {
        }
        cacheMutex.ReleaseMutex();
        return result;
    }

    /// <summary>
    /// Collects the programs of the requested kind that are filed under any of keys for the table,
    /// each returned once and in ascending load order. A null keys list selects every program filed
    /// for the table. Other formula types, or a connection that was never loaded (the dictionary
    /// indexer throws and the catch swallows it), give an empty list.
    /// </summary>
    public static List<FormulaProgram> SelectUdfs(List<string> keys, TableID table, string cacheKey, FormulaType formulaType)
    {
        List<FormulaProgram> result = new List<FormulaProgram>();
        cacheMutex.WaitOne();
        try
        {
            // Used as an ordered set: the value is unused, ContainsKey drops duplicate indexes,
            // and the keys come back sorted. For example, key A giving indexes [3, 1] and key B
            // giving [1, 5] yield programs 1, 3, 5.
            SortedList<int, int> indexes = new SortedList<int, int>();
            Dictionary<TableID, Dictionary<string, List<int>>> lookup = null;
            if (formulaType == FormulaType.FORMULA_VALUED_UDF)
            {
                lookup = formulaValuedUdfLookup[cacheKey];
            }
            else if (formulaType == FormulaType.MANDATORY_CONDITION)
            {
                lookup = mandatoryConditionLookup[cacheKey];
            }

            if (lookup != null && lookup.ContainsKey(table))
            {
                Dictionary<string, List<int>> tableLookup = lookup[table];
                List<FormulaProgram> programs = null;
                if (formulaType == FormulaType.FORMULA_VALUED_UDF)
                {
                    programs = formulaValuedUdfs[cacheKey];
                }
                else if (formulaType == FormulaType.MANDATORY_CONDITION)
                {
                    programs = mandatoryConditions[cacheKey];
                }

                if (programs != null)
                {
                    if (keys == null)
                    {
                        foreach (string key in tableLookup.Keys)
                        {
                            foreach (int index in tableLookup[key])
                            {
                                if (!indexes.ContainsKey(index))
                                {
                                    indexes.Add(index, 0);
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (string key in keys)
                        {
                            if (tableLookup.ContainsKey(key))
                            {
                                foreach (int index in tableLookup[key])
                                {
                                    if (!indexes.ContainsKey(index))
                                    {
                                        indexes.Add(index, 0);
                                    }
                                }
                            }
                        }
                    }
                    foreach (int index in indexes.Keys)
                    {
                        result.Add(programs[index]);
                    }
                }
            }
        }
        catch
        {
        }
        cacheMutex.ReleaseMutex();
        return result;
    }

    /// <summary>
    /// Reloads the connection's cache whether or not the 45-second window has passed.
    /// </summary>
    public static void ForceReload(string sToken, IMaHost host)
    {
        Refresh(sToken, host, true);
    }

    /// <summary>
    /// Loads the connection's cache if it is missing or older than 45 seconds; otherwise leaves it
    /// as it is.
    /// </summary>
    public static void EnsureLoaded(string sToken, IMaHost host)
    {
        Refresh(sToken, host, false);
    }

    /// <summary>
    /// Fills the supplied, empty collections for one connection in three passes: read formula
    /// records, assign each program its table from the detail definitions, then build the reference
    /// indexes and the type-id maps. The caller holds the mutex and owns the collections.
    /// </summary>
    private static void Load(string sToken, IMaHost host, List<FormulaProgram> valuedUdfs, List<FormulaProgram> conditions, Dictionary<TableID, Dictionary<string, List<int>>> valuedUdfLookup, Dictionary<TableID, Dictionary<string, List<int>>> conditionLookup, Dictionary<TableID, Dictionary<int, string>> typeTexts, Dictionary<TableID, Dictionary<string, int>> typeIds, string cacheKey)
    {
        // The three maps are keyed by machine id, separator and sequence number, the same key
        // rebuilt from the detail definitions below to find the matching program.
        Dictionary<string, FormulaProgram> valuedUdfByKey = new Dictionary<string, FormulaProgram>();
        Dictionary<string, FormulaProgram> conditionByKey = new Dictionary<string, FormulaProgram>();
        Dictionary<string, FormulaProgram> tableUdfByKey = new Dictionary<string, FormulaProgram>();
        Dictionary<string, string> tableUdfTexts = new Dictionary<string, string>();
        Dictionary<string, int> tableUdfTypeIdByKey = new Dictionary<string, int>();

        IFormulaTbl formulaTbl = (IFormulaTbl)host.CreateObject(ResourceStringDecoder.LookupString(26624), sToken);
        formulaTbl.Clear();
        // Sub-filter over record types 1, 2 and 3: formula-valued UDFs, mandatory conditions and
        // table UDFs respectively.
        formulaTbl.SubFilterStart(false, false);
        formulaTbl.Record_Type = 1;
        formulaTbl.Record_Type = 2;
        formulaTbl.Record_Type = 3;
        formulaTbl.SubFilterEnd();
        if (formulaTbl.Select(0))
        {
            do
            {
                string postfix = formulaTbl.Formula_Postfix;
                string formulaText = formulaTbl.Formula_Text;
                // Records of types 1 and 2 are compiled from their postfix; records without one
                // are skipped here.
                if (!string.IsNullOrEmpty(postfix))
                {
                    try
                    {
                        // The table starts as AB_TABLE and is overwritten once the detail
                        // definitions are read.
                        FormulaProgram program = new FormulaProgram(formulaTbl.Formula_Postfix, (uint)formulaTbl.Ref_Data_Machine_Id, (uint)formulaTbl.Ref_Sequence_Number, TableID.AB_TABLE);
                        if (formulaTbl.Record_Type == 1)
                        {
                            // The program enters the list before the keyed map, so a duplicate key
                            // throws on the map Add and is swallowed, while the program stays in
                            // the list without a table assignment and keeps AB_TABLE.
                            valuedUdfs.Add(program);
                            string key = formulaTbl.Ref_Data_Machine_Id.ToString() + ResourceStringDecoder.LookupString(26328) + formulaTbl.Ref_Sequence_Number.ToString();
                            valuedUdfByKey.Add(key, program);
                        }
                        else if (formulaTbl.Record_Type == 2)
                        {
                            conditions.Add(program);
                            string key = formulaTbl.Ref_Data_Machine_Id.ToString() + ResourceStringDecoder.LookupString(26328) + formulaTbl.Ref_Sequence_Number.ToString();
                            conditionByKey.Add(key, program);
                        }
                    }
                    catch
                    {
                    }
                }
                // Type 3 records are kept only for their text; the program is built with an empty
                // postfix just to carry the keys and the table.
                if (!string.IsNullOrEmpty(formulaText) && formulaTbl.Record_Type == 3)
                {
                    try
                    {
                        FormulaProgram program = new FormulaProgram("", (uint)formulaTbl.Ref_Data_Machine_Id, (uint)formulaTbl.Ref_Sequence_Number, TableID.AB_TABLE);
                        string key = formulaTbl.Ref_Data_Machine_Id.ToString() + ResourceStringDecoder.LookupString(26328) + formulaTbl.Ref_Sequence_Number.ToString();
                        tableUdfByKey.Add(key, program);
                        tableUdfTexts.Add(key, formulaText);
                    }
                    catch
                    {
                    }
                }
            } while (formulaTbl.GetNext());
        }
        formulaTbl.EndSelect();
        ComObjects.Release(formulaTbl);

        IDetailDefs detailDefs = (IDetailDefs)host.CreateObject(ResourceStringDecoder.LookupString(26285), sToken);
        detailDefs.Clear();
        detailDefs.SubFilterStart(false, false);
        foreach (FormulaProgram program in valuedUdfByKey.Values)
        {
            detailDefs.SubFilterStart(true, false);
            detailDefs.Data_Machine_Id = (int)program.PrimaryKey;
            detailDefs.Sequence_Number = (int)program.SecondaryKey;
            detailDefs.SubFilterEnd();
        }
        foreach (FormulaProgram program in conditionByKey.Values)
        {
            detailDefs.SubFilterStart(true, false);
            detailDefs.Data_Machine_Id = (int)program.PrimaryKey;
            detailDefs.Sequence_Number = (int)program.SecondaryKey;
            detailDefs.SubFilterEnd();
        }
        foreach (FormulaProgram program in tableUdfByKey.Values)
        {
            detailDefs.SubFilterStart(true, false);
            detailDefs.Data_Machine_Id = (int)program.PrimaryKey;
            detailDefs.Sequence_Number = (int)program.SecondaryKey;
            detailDefs.SubFilterEnd();
        }
        detailDefs.SubFilterEnd();
        // Each select is ended and its object released before the next object is created.
        detailDefs.Table_Id = 1;
        if (detailDefs.Select(0))
        {
            do
            {
                string key = detailDefs.Data_Machine_Id.ToString() + ResourceStringDecoder.LookupString(26328) + detailDefs.Sequence_Number.ToString();
                TableID tableId = TableID.AB_TABLE;
                // The checks run in order and the last match wins, so bit 32 beats bit 32768,
                // which beats bit 256. For example, Client_Type 288 (256 + 32) gives CS_TABLE, and
                // 33024 (256 + 32768) gives OPP_TABLE.
                if ((detailDefs.Client_Type & 256) > 0)
                {
                    tableId = TableID.CAMPAIGN_TABLE;
                }
                if ((detailDefs.Client_Type & 32768) > 0)
                {
                    tableId = TableID.OPP_TABLE;
                }
                if ((detailDefs.Client_Type & 32) > 0)
                {
                    tableId = TableID.CS_TABLE;
                }
                if (valuedUdfByKey.ContainsKey(key))
                {
                    valuedUdfByKey[key].TableId = tableId;
                }
                if (conditionByKey.ContainsKey(key))
                {
                    conditionByKey[key].TableId = tableId;
                }
                if (tableUdfByKey.ContainsKey(key))
                {
                    tableUdfByKey[key].TableId = tableId;
                    // Only table UDFs that got a definition receive a type id; the final pass
                    // walks this map, so table UDFs without one are left out of the type maps.
                    tableUdfTypeIdByKey.Add(key, detailDefs.Type_Id);
                }
            } while (detailDefs.GetNext());
        }
        detailDefs.EndSelect();
        ComObjects.Release(detailDefs);

        // Indexes each formula-valued UDF by its position i. A program with any field reference
        // that LookupCache cannot resolve is left out of the lookup entirely. Otherwise it is
        // filed under the whole-table key, each direct reference key and each resolved field
        // ordinal key.
        for (int i = 0; i < valuedUdfs.Count; i++)
        {
            List<FormulaProgram.ColumnInstruction> directRefs;
            List<FormulaProgram.ColumnInstruction> fieldRefs;
            valuedUdfs[i].SplitReferences(out directRefs, out fieldRefs);
            TableID tableId = valuedUdfs[i].TableId;
            // The table entry is created even when the program is later skipped, so SelectUdfs
            // finds the table but no keys for it.
            if (!valuedUdfLookup.ContainsKey(tableId))
            {
                valuedUdfLookup.Add(tableId, new Dictionary<string, List<int>>());
            }
            bool allResolved = true;
            foreach (FormulaProgram.ColumnInstruction fieldRef in fieldRefs)
            {
                MetadataToken token = LookupCache.FindFieldByName(fieldRef.GetKeyText(), cacheKey);
                if (token == null)
                {
                    allResolved = false;
                }
            }
            if (allResolved)
            {
                string tableKey = KeyPrefix + ResourceStringDecoder.LookupString(26328) + ((int)tableId).ToString();
                if (!valuedUdfLookup[tableId].ContainsKey(tableKey))
                {
                    valuedUdfLookup[tableId].Add(tableKey, new List<int>());
                }
                valuedUdfLookup[tableId][tableKey].Add(i);
                foreach (FormulaProgram.ColumnInstruction directRef in directRefs)
                {
                    string key = directRef.GetKeyText();
                    if (!valuedUdfLookup[tableId].ContainsKey(key))
                    {
                        valuedUdfLookup[tableId].Add(key, new List<int>());
                    }
                    valuedUdfLookup[tableId][key].Add(i);
                }
                foreach (FormulaProgram.ColumnInstruction fieldRef in fieldRefs)
                {
                    // Calls the lookup a second time and reads Ordinal directly, relying on the
                    // first pass having found every token.
                    MetadataToken token = LookupCache.FindFieldByName(fieldRef.GetKeyText(), cacheKey);
                    string key = ResourceStringDecoder.LookupString(26639) + token.Ordinal.ToString();
                    if (!valuedUdfLookup[tableId].ContainsKey(key))
                    {
                        valuedUdfLookup[tableId].Add(key, new List<int>());
                    }
                    valuedUdfLookup[tableId][key].Add(i);
                }
            }
        }

        // Indexes mandatory conditions in the same way as the UDFs above, except for when the
        // whole-table key is used.
        for (int i = 0; i < conditions.Count; i++)
        {
            List<FormulaProgram.ColumnInstruction> directRefs;
            List<FormulaProgram.ColumnInstruction> fieldRefs;
            conditions[i].SplitReferences(out directRefs, out fieldRefs);
            TableID tableId = conditions[i].TableId;
            if (!conditionLookup.ContainsKey(tableId))
            {
                conditionLookup.Add(tableId, new Dictionary<string, List<int>>());
            }
            bool allResolved = true;
            foreach (FormulaProgram.ColumnInstruction fieldRef in fieldRefs)
            {
                MetadataToken token = LookupCache.FindFieldByName(fieldRef.GetKeyText(), cacheKey);
                if (token == null)
                {
                    allResolved = false;
                }
            }
            if (!allResolved)
            {
                continue;
            }
            // A condition goes under the whole-table key only if it has direct references or no
            // field references. A condition with only field references, such as two field refs and
            // no direct ones, is found only through its field ordinal keys.
            if (directRefs.Count > 0 || fieldRefs.Count == 0)
            {
                string tableKey = KeyPrefix + ResourceStringDecoder.LookupString(26328) + ((int)tableId).ToString();
                if (!conditionLookup[tableId].ContainsKey(tableKey))
                {
                    conditionLookup[tableId].Add(tableKey, new List<int>());
                }
                conditionLookup[tableId][tableKey].Add(i);
            }
            foreach (FormulaProgram.ColumnInstruction directRef in directRefs)
            {
                string key = directRef.GetKeyText();
                if (!conditionLookup[tableId].ContainsKey(key))
                {
                    conditionLookup[tableId].Add(key, new List<int>());
                }
                conditionLookup[tableId][key].Add(i);
            }
            foreach (FormulaProgram.ColumnInstruction fieldRef in fieldRefs)
            {
                MetadataToken token = LookupCache.FindFieldByName(fieldRef.GetKeyText(), cacheKey);
                string key = ResourceStringDecoder.LookupString(26639) + token.Ordinal.ToString();
                if (!conditionLookup[tableId].ContainsKey(key))
                {
                    conditionLookup[tableId].Add(key, new List<int>());
                }
                conditionLookup[tableId][key].Add(i);
            }
        }

        // Builds the type-id maps from the table UDFs that got a definition, in both directions.
        foreach (string key in tableUdfTypeIdByKey.Keys)
        {
            FormulaProgram program = tableUdfByKey[key];
            string text = tableUdfTexts[key];
            string innerText = null;
            // Only text that starts and ends with the two delimiter strings is used. Substring
            // removes one character from each end, so a 10-character text yields an 8-character
            // inner text.
            if (text.StartsWith(ResourceStringDecoder.LookupString(26674)) && text.EndsWith(ResourceStringDecoder.LookupString(26672)))
            {
                innerText = text.Substring(1, text.Length - 2);
            }
            int typeId = tableUdfTypeIdByKey[key];
            TableID tableId = program.TableId;
            if (!typeTexts.ContainsKey(tableId))
            {
                typeTexts.Add(tableId, new Dictionary<int, string>());
            }
            if (!typeIds.ContainsKey(tableId))
            {
                typeIds.Add(tableId, new Dictionary<string, int>());
            }
            if (innerText != null)
            {
                if (innerText.StartsWith(ResourceStringDecoder.LookupString(26678)))
                {
                    // Inner text with this prefix is stored as it is and gets no reverse entry in
                    // typeIds.
                    typeTexts[tableId].Add(typeId, innerText);
                }
                else
                {
                    MetadataToken token = LookupCache.FindFieldByName(innerText, cacheKey);
                    if (token != null)
                    {
                        // Otherwise the inner text is taken as a field name and stored as the
                        // field's ordinal. A duplicate type id makes Add throw out of Load, and
                        // the catch in Refresh leaves the cache holding whatever had been filled
                        // up to that point.
                        typeTexts[tableId].Add(typeId, token.Ordinal.ToString());
                        if (!typeIds[tableId].ContainsKey(token.Ordinal.ToString()))
                        {
                            typeIds[tableId].Add(token.Ordinal.ToString(), typeId);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Decides under the mutex whether the connection's cache must be rebuilt and, if so, calls
    /// Load on that connection's collections.
    /// </summary>
    private static void Refresh(string sToken, IMaHost host, bool force)
    {
        cacheMutex.WaitOne();
        try
        {
            // The top-level dictionaries stay null until the first Refresh; lookups made before
            // then throw inside their try and return empty results.
            if (formulaValuedUdfs == null)
            {
                formulaValuedUdfs = new Dictionary<string, List<FormulaProgram>>();
            }
            if (mandatoryConditions == null)
            {
                mandatoryConditions = new Dictionary<string, List<FormulaProgram>>();
            }
            if (formulaValuedUdfLookup == null)
            {
                formulaValuedUdfLookup = new Dictionary<string, Dictionary<TableID, Dictionary<string, List<int>>>>();
            }
            if (mandatoryConditionLookup == null)
            {
                mandatoryConditionLookup = new Dictionary<string, Dictionary<TableID, Dictionary<string, List<int>>>>();
            }
            if (tableUdfTypeTexts == null)
            {
                tableUdfTypeTexts = new Dictionary<string, Dictionary<TableID, Dictionary<int, string>>>();
            }
            if (tableUdfTypeIds == null)
            {
                tableUdfTypeIds = new Dictionary<string, Dictionary<TableID, Dictionary<string, int>>>();
            }
            if (loadTimes == null)
            {
                loadTimes = new Dictionary<string, DateTime>();
            }

            string cacheKey = LookupCache.GetConnectionKey(sToken, host);
            // DateTime.Now is the load time recorded below.
            DateTime now = DateTime.Now;
            bool reload = true;
            if (loadTimes.ContainsKey(cacheKey))
            {
                DateTime loadedAt = loadTimes[cacheKey];
                // Reloads when forced or strictly more than 45 seconds after the last load. For
                // example, a load at time t followed by a call at t+30s keeps the cache, and a
                // call at t+46s clears and reloads it.
                if (force || 0 < now.CompareTo(loadedAt.AddSeconds(45d)))
                {
                    if (formulaValuedUdfs.ContainsKey(cacheKey))
                    {
                        // The existing collections are cleared in place rather than replaced, so
                        // Load refills the same instances that the dictionaries hold.
                        formulaValuedUdfs[cacheKey].Clear();
                    }
                    if (mandatoryConditions.ContainsKey(cacheKey))
                    {
                        mandatoryConditions[cacheKey].Clear();
                    }
                    if (tableUdfTypeTexts.ContainsKey(cacheKey))
                    {
                        tableUdfTypeTexts[cacheKey].Clear();
                    }
                    if (formulaValuedUdfLookup.ContainsKey(cacheKey))
                    {
                        formulaValuedUdfLookup[cacheKey].Clear();
                    }
                    if (mandatoryConditionLookup.ContainsKey(cacheKey))
                    {
                        mandatoryConditionLookup[cacheKey].Clear();
                    }
                    if (tableUdfTypeIds.ContainsKey(cacheKey))
                    {
                        tableUdfTypeIds[cacheKey].Clear();
                    }
                }
                else
                {
                    reload = false;
                }
            }

            // A connection seen for the first time has no load time, so reload stays true. Any
            // collection missing for the connection is created here and also forces a reload, so
            // Load always receives six non-null collections.
            if (!formulaValuedUdfs.ContainsKey(cacheKey))
            {
                reload = true;
                formulaValuedUdfs.Add(cacheKey, new List<FormulaProgram>());
            }
            if (!mandatoryConditions.ContainsKey(cacheKey))
            {
                reload = true;
                mandatoryConditions.Add(cacheKey, new List<FormulaProgram>());
            }
            if (!formulaValuedUdfLookup.ContainsKey(cacheKey))
            {
                reload = true;
                formulaValuedUdfLookup.Add(cacheKey, new Dictionary<TableID, Dictionary<string, List<int>>>());
            }
            if (!mandatoryConditionLookup.ContainsKey(cacheKey))
            {
                reload = true;
                mandatoryConditionLookup.Add(cacheKey, new Dictionary<TableID, Dictionary<string, List<int>>>());
            }
            if (!tableUdfTypeTexts.ContainsKey(cacheKey))
            {
                reload = true;
                tableUdfTypeTexts.Add(cacheKey, new Dictionary<TableID, Dictionary<int, string>>());
            }
            if (!tableUdfTypeIds.ContainsKey(cacheKey))
            {
                reload = true;
                tableUdfTypeIds.Add(cacheKey, new Dictionary<TableID, Dictionary<string, int>>());
            }

            if (reload)
            {
                // The load time is recorded before Load runs, so a load that fails part way still
                // counts as fresh for the next 45 seconds unless ForceReload is used.
                if (loadTimes.ContainsKey(cacheKey))
                {
                    loadTimes.Remove(cacheKey);
                }
                loadTimes.Add(cacheKey, now);
                Load(sToken, host, formulaValuedUdfs[cacheKey], mandatoryConditions[cacheKey], formulaValuedUdfLookup[cacheKey], mandatoryConditionLookup[cacheKey], tableUdfTypeTexts[cacheKey], tableUdfTypeIds[cacheKey], cacheKey);
            }
        }
        catch
        {
        }
        cacheMutex.ReleaseMutex();
    }

    /// <summary>
    /// Gets KeyPrefix from a resource string and creates the process-local, initially unowned
    /// mutex. The collections stay null until Refresh creates them.
    /// </summary>
    static FormulaCache()
    {
        KeyPrefix = ResourceStringDecoder.LookupString(26676);
        formulaValuedUdfs = null;
        formulaValuedUdfLookup = null;
        mandatoryConditions = null;
        mandatoryConditionLookup = null;
        tableUdfTypeTexts = null;
        tableUdfTypeIds = null;
        loadTimes = null;
        cacheMutex = new Mutex();
    }
}
