/*
 * Keeps per-connection in-memory caches of field definitions, lookup aliases, option labels and
 * resource names, all read through host COM objects, and fills report row value lists from client,
 * case, opportunity and campaign records. LoadCache is reached through EnsureCacheLoaded or
 * ForceReload. It resolves a connection key, decides which caches are stale, and calls LoadDetails
 * and LoadResources to refill them. The Find and Resolve methods then read those dictionaries
 * under the same mutex. The first-pass Fill methods append one value per column instruction in
 * column order, using the caches to turn ids into labels, and leave ids on the target. Later
 * positional passes overwrite the placeholders at those positions with names.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;

using BridaTix;
using Valraria.SharedUtilities.Calculation;
using Valraria.SharedUtilities;



/// <summary>
/// Caches lookup, field and resource data per connection.
/// </summary>

internal static class LookupCache
{

    /// <summary>
    /// Maps a raw connection string to the key GetConnectionKey computed for it, either
    /// "database|server" or the string itself. It is guarded by locking on itself rather than by
    /// cacheMutex, and this class only ever adds entries to it.
    /// </summary>
    public static Dictionary<string, string> ConnectionCache = new Dictionary<string, string>();

    /// <summary>
    /// Storage for Lookup objects
    /// ConnectionString |TableID_UpperValue | Lookup Value
    /// </summary>
    static Dictionary<string, Dictionary<string, MetadataToken>> lookupsByTable = null;

    /// <summary>
    /// Storage for Field objects
    /// ConnectionString | Field key | Field object
    /// </summary>
    static Dictionary<string, Dictionary<string, MetadataToken>> fieldsByName = null;

    /// <summary>
    /// Storage for Field objects
    /// ConnectionString | Ordinal key | Field object
    /// </summary>
    static Dictionary<string, Dictionary<string, MetadataToken>> fieldsByOrdinal = null;

    /// <summary>
    /// Per connection key, option label tables keyed first by SYSITEM and then by the stored
    /// integer value, filled by LoadDetails. CS_PRIORITY and CS_SEVERITY point at one shared inner
    /// dictionary.
    /// </summary>
    static Dictionary<string, Dictionary<SYSITEM, Dictionary<int, string>>> optionLabels = null;

    /// <summary>
    /// Per connection key, resource id to name, filled by LoadResources and read by ResolveLabel.
    /// It has its own 15-minute refresh, separate from the detail caches.
    /// </summary>
    static Dictionary<string, Dictionary<string, string>> resourceNames = null;

    /// <summary>
    /// Time each key's detail caches were last loaded. LoadCache reloads them once more than 30
    /// seconds have passed.
    /// </summary>
    static Dictionary<string, System.DateTime> detailsLoadTime = null;

    /// <summary>
    /// Name of the thread's CurrentCulture at the last detail load. A different culture on a later
    /// LoadCache call forces a reload, because labels come from localized strings.
    /// </summary>
    static Dictionary<string, string> detailsCulture = null;

    /// <summary>
    /// Time each key's resource names were last loaded, checked against a 15-minute window.
    /// </summary>
    static Dictionary<string, System.DateTime> resourcesLoadTime = null;

    /// <summary>
    /// Guards all the cache dictionaries above. Every reader takes it with WaitOne and must release
    /// it on the same thread, so each early return in the Find methods calls ReleaseMutex itself
    /// before leaving.
    /// </summary>
    static Mutex cacheMutex = new Mutex();

    /// <summary>
    /// Get Lookup object using TableID and lookup value
    /// </summary>
    /// <param name="Value">Stored value to be used for lookup</param>
    /// <param name="TableId">Table the lookup belongs to</param>
    /// <param name="sConnectionString">ODBC connection string used</param>
    /// <returns></returns>
    public static MetadataToken FindCachedField(string Value, TableID TableId, string sConnectionString)
    {

        // Two codes are rewritten to fixed names before the key is built, so a call with either
        // code looks for the entry stored under that name instead. The match is case-insensitive
        // because the value is upper-cased below, as the stored keys are.
        if (Value.ToUpperInvariant() == "SYS24788")
        {

            Value = "SALES";
        }

        else if (Value.ToUpperInvariant() == "SYS24784")
        {

            Value = "MARKETING";
        }

        cacheMutex.WaitOne();
        try
        {

            // Key format is the TableID as an integer, a bar, then the upper-cased value, matching
            // the keys LoadDetails adds; a table whose integer is 1 with Value "sales" gives
            // "1|SALES". The outer index uses sConnectionString directly, so it only hits when the
            // caller passes the key LoadCache stored under, the result of GetConnectionKey.
            string sKeyValueupper = (Int32)TableId + "|" + Value.ToUpperInvariant();
            // If no load has run, lookupsByTable is null or lacks this key. The indexer then
            // throws and the empty catch turns that into a null result.
            if (lookupsByTable[sConnectionString].ContainsKey(sKeyValueupper))
            {

                MetadataToken found = lookupsByTable[sConnectionString][sKeyValueupper];
                // The mutex is released before returning inside try. The catch does not run and
                // the release after it is not reached, so the mutex is released exactly once on
                // this path.
                cacheMutex.ReleaseMutex();
                return found;
            }

        }
        catch
        {
        }

        cacheMutex.ReleaseMutex();
        return null;
    }

    /// <summary>
    /// Get Field object using field name
    /// </summary>
    /// <param name="Value">Field Name</param>
    /// <param name="sConnectionString">ODBC connection string used</param>
    /// <returns></returns>
    public static MetadataToken FindFieldByName(string Value, string sConnectionString)
    {

        // Reads fieldsByName, whose keys are MetadataToken.Describe() strings of the standard
        // fields and the loaded detail rows. The key is matched exactly, with no case folding, and
        // it follows the same null-on-miss and single-release pattern as FindCachedField.
        cacheMutex.WaitOne();
        try
        {

            if (fieldsByName[sConnectionString].ContainsKey(Value))
            {

                MetadataToken found = fieldsByName[sConnectionString][Value];
                cacheMutex.ReleaseMutex();
                return found;
            }

        }
        catch
        {
        }

        cacheMutex.ReleaseMutex();
        return null;
    }

    /// <summary>
    /// Returns the label LoadDetails stored for an option value; OP_STATUS with Value 2 gives the
    /// localized text under that key or the default text supplied there. An unknown item, value or
    /// connection key yields null, which the Fill methods append as a cell value.
    /// </summary>
    public static string FindOptionLabel(SYSITEM SysItem, int Value, string sConnectionString)
    {
        cacheMutex.WaitOne();
        try
        {
            // Both levels are checked before indexing, so an item that exists without the
            // requested value returns null rather than throwing.
            if ((optionLabels[sConnectionString].ContainsKey(SysItem) && optionLabels[sConnectionString][SysItem].ContainsKey(Value)))
            {
                string label = optionLabels[sConnectionString][SysItem][Value];
                cacheMutex.ReleaseMutex();
                return label;
            }
        }
        catch
        {
        }

        cacheMutex.ReleaseMutex();
        return null;
    }

    /// <summary>
    /// Never gives null for a missing entry: label starts as Value, so an unknown resource id, an
    /// unloaded connection key or a thrown lookup returns the input itself. Fill methods use this
    /// to turn user and owner ids into names.
    /// </summary>
    public static string ResolveLabel(string Value, string sConnectionString)
    {

        string label = Value;
        cacheMutex.WaitOne();
        try
        {
            if (resourceNames[sConnectionString].ContainsKey(Value))
            {
                label = resourceNames[sConnectionString][Value];
            }
        }
        catch
        {
        }

        cacheMutex.ReleaseMutex();
        return label;
    }

    /// <summary>
    /// Get Template object using field name
    /// </summary>
    /// <param name="Value">Field Name</param>
    /// <param name="sConnectionString">ODBC connection string used</param>
    /// <returns></returns>
    public static MetadataToken FindSecondaryField(string Value, string sConnectionString)
    {

        // Reads fieldsByOrdinal, whose keys are MetadataToken.FormatOrdinal() strings. That store
        // is built only from detail rows, never from the standard fields, and the key must match
        // exactly.
        cacheMutex.WaitOne();
        try
        {

            if (fieldsByOrdinal[sConnectionString].ContainsKey(Value))
            {

                MetadataToken found = fieldsByOrdinal[sConnectionString][Value];
                cacheMutex.ReleaseMutex();
                return found;
            }

        }
        catch
        {
        }

        cacheMutex.ReleaseMutex();
        return null;
    }

    /// <summary>
    /// Return a lookup value from the lookup table
    /// </summary>
    /// <param name="Value">Value to lookup (the StoredValueID)</param>
    /// <param name="TableId">Associated Table</param>
    /// <param name="sConnectionString">ODBC Connection String</param>
    /// <param name="LookupValue">Return Value</param>
    /// <returns>True if value found</returns>
    public static bool TryGetField(string Value, TableID TableId, string sConnectionString, ref string LookupValue)
    {

        // Goes through FindCachedField, so the two code rewrites and the table|VALUE key apply. On
        // a hit the output is the token's Describe() string, the same form used as the key in
        // fieldsByName; on a miss LookupValue is left untouched.
        MetadataToken field = FindCachedField(Value, TableId, sConnectionString);
        if (field == null)
            return false;
        LookupValue = field.Describe();

        return true;
    }

    /// <summary>
    /// GetFieldNameFromPos
    /// </summary>
    /// <param name="sFieldNum"></param>
    /// <param name="TableId"></param>
    /// <param name="sFieldName"></param>
    /// <param name="sConnectionString"></param>
    /// <returns></returns>
    public static bool TryGetFieldName(ref string sFieldNum, TableID TableId, string sFieldName, string sConnectionString)
    {

        // sFieldName is looked up in fieldsByName and the matched token's Name is written into
        // sFieldNum. TableId plays no part, and sFieldNum keeps its old value when nothing is
        // found.
        cacheMutex.WaitOne();
        try
        {
            if (fieldsByName[sConnectionString].ContainsKey(sFieldName))
            {
                sFieldNum = fieldsByName[sConnectionString][sFieldName].Name;
                cacheMutex.ReleaseMutex();
                return true;
            }


        }
        catch
        {
        }


        cacheMutex.ReleaseMutex();
        return false;

    }

    /// <summary>
    /// Parses through Int64 and casts to UInt32, so any text Int64.Parse accepts is taken and a
    /// parse failure leaves 0. Unless the build checks arithmetic, the cast keeps the low 32 bits:
    /// "-1" becomes 4294967295 and "4294967296" becomes 0.
    /// </summary>
    private static UInt32 ParseUInt(string sValue)
    {


        UInt32 parsed = default;


        try
        {


            parsed = (UInt32)Int64.Parse(sValue);


        }
        catch
        {
        }


        return parsed;


    }

    /// <summary>
    /// Splits a space-separated key into numbers through ParseUInt. A key starting with 'B' skips
    /// two characters and yields tday and year: "B:15 2024" gives tday 15 and year 2024. Any other
    /// key yields month and day: "03 14" gives 3 and 14. Only the outputs for the chosen form are
    /// written, and unparsable parts become 0 rather than failing.
    /// </summary>
    public static bool TryParseRangeKey(string sMMddyyyy, ref UInt32 month, ref UInt32 day, ref UInt32 tday, ref UInt32 year)
    {
        if (sMMddyyyy[0] == 'B')
        {
            // The search starts at index 2, so the two leading characters are never taken as the
            // separator. The string must be at least two characters long here and non-empty for
            // the index-0 test above.
            int sp = sMMddyyyy.IndexOf(' ', 2);
            if (sp <= 0)
                return false;

            // A missing separator, or one at the very end, returns false before any output is
            // written, so "B:15" and "B:15 " both fail.
            if (sp + 1 >= sMMddyyyy.Length)
                return false;

            tday = ParseUInt(sMMddyyyy.Substring(2, sp - 2));
            year = ParseUInt(sMMddyyyy.Substring(sp + 1));

            return true;
        }

        // Here the separator must not be the first character: iSpace 0, as in " 14", returns false
        // just as a missing separator does.
        int iSpace = sMMddyyyy.IndexOf(' ');
        if (iSpace <= 0)
            return false;

        if (iSpace + 1 >= sMMddyyyy.Length)
            return false;

        // Only the text up to the first space becomes month; everything after it goes to day. "03
        // 14 2024" therefore gives day 0, because "14 2024" does not parse.
        month = ParseUInt(sMMddyyyy.Substring(0, iSpace));
        day = ParseUInt(sMMddyyyy.Substring(iSpace + 1));

        return true;
    }

    /// <summary>
    /// Maps a connection string to a key built from the database and server the host reports, so
    /// different strings for the same database share one set of caches. Database "Main" on server
    /// "Srv1" gives "Main|Srv1". If either value comes back null the raw string is the key, and
    /// results are memoized in ConnectionCache.
    /// </summary>
    public static string GetConnectionKey(string sConnString, BridaTix.IMaHost host)
    {
        bool found = false;
        string sKey = sConnString;

        lock (ConnectionCache)
        {
            if (ConnectionCache.ContainsKey(sConnString))
            {
                sKey = ConnectionCache[sConnString];
                found = true;
            }
        }

        if (found)
            return sKey;

        // The host calls run outside the lock, so a slow query does not block other threads
        // reading ConnectionCache. Two threads may therefore compute the same key at once.
        object database;
        object server;
        host.GetConnectionDatabase(sConnString, out database);
        host.GetConnectionDbServer(sConnString, out server);
        if ((database != null) && (server != null))
        {
            sKey = database.ToString() + "|" + server.ToString();
        }

        lock (ConnectionCache)
        {
            // Re-checked under the second lock because another thread may have added the entry
            // meanwhile. The first stored entry stays, while this call still returns the value it
            // computed itself.
            if (!ConnectionCache.ContainsKey(sConnString))
            {
                ConnectionCache.Add(sConnString, sKey);
            }
        }

        return sKey;
    }



    /// <summary>
    /// Generates an enumerated Field Type.
    /// </summary>
    /// <param name="iStyleID"></param>
    /// <returns></returns>
    private static TokenType GetTokenType(int iStyleID)
    {

        // Reads Style_Id bits. 768 (both 256 and 512) is tested first and means string; then 256
        // alone means date, 512 alone numeric, and any value below 256 string. So 1280 (1024+256)
        // is date, 1792 (1024+768) is string, and 1024 with neither bit stays FIELD_UNKNOWN.
        // Testing 256 first would wrongly turn 768 into date.
        TokenType tokenType = default;
        tokenType = TokenType.FIELD_UNKNOWN;

        if ((iStyleID & 768) == 768)
        {
            tokenType = TokenType.FIELD_STR;
        }
        else if ((iStyleID & 256) == 256)
        {
            tokenType = TokenType.FIELD_DATE;
        }
        else if ((iStyleID & 512) == 512)
        {
            tokenType = TokenType.FIELD_NUM;
        }
        else if (iStyleID < 256)
        {
            tokenType = TokenType.FIELD_STR;
        }


        return tokenType;


    }

    /// <summary>
    /// Converts a Valraria Field Type to one of our enumerated types.
    /// </summary>
    /// <param name="eType"></param>
    /// <returns></returns>
    public static ReturnType MapReturnType(TokenType eType)
    {


        // One-to-one mapping of the three known token kinds; FIELD_UNKNOWN and any other value
        // give TYPE_UNKNOWN.
        ReturnType returnType = default;


        switch (eType)
        {


            case TokenType.FIELD_STR:
                returnType = ReturnType.TYPE_STRING;
                break;
            case TokenType.FIELD_DATE:
                returnType = ReturnType.TYPE_DATE;
                break;
            case TokenType.FIELD_NUM:
                returnType = ReturnType.TYPE_NUMERIC;
                break;
            default:
                returnType = ReturnType.TYPE_UNKNOWN;
                break;


        }


        return returnType;


    }

    /// <summary>
    /// Format a static system field
    /// </summary>
    /// <param name="id">The class of data</param>
    /// <returns>System field name</returns>
    private static string FormatSystemField(uint id)
    {
        // Wraps the number between "&sys" and "&;", so 12 gives "&sys12&;".
        return "&sys" + id.ToString() + "&;";
    }

    /// <summary>
    /// Gets the details.
    /// </summary>
    /// <param name="iDataMachineID">The Data machine id</param>
    /// <param name="iSeqNum">The Sequence_Num</param>
    /// <param name="host">The ma_host object</param>
    /// <param name="sConnectionString">An ODBC connection</param>
    /// <returns></returns>
    public static MetadataToken LoadDetailDefinition(UInt32 iDataMachineID, UInt32 iSeqNum, BridaTix.IMaHost host, string sConnectionString)
    {
        // Reads a single DetailDefs row for the given data machine id and sequence number straight
        // from the host, without using or updating the caches. It returns null when Select(1)
        // returns false.
        MetadataToken result = null;
        BridaTix.IDetailDefs detailDefs = (BridaTix.IDetailDefs)host.CreateObject("ma.DetailDefs", sConnectionString);
        detailDefs.Clear();
        detailDefs.Data_Machine_Id = (int)iDataMachineID;
        detailDefs.Sequence_Number = (int)iSeqNum;
        if (detailDefs.Select(1))
        {
            TableID tableId = TableID.AB_TABLE;
            // Client_Type 256, 32 and 32768, without the 4096 flag, map to campaign, case and
            // opportunity; any other value falls back to the contact table.
            int clientType = ContactFieldSync.StripFlag4096(detailDefs.Client_Type);
            if (clientType == 256)
                tableId = TableID.CAMPAIGN_TABLE;

            else if (clientType == 32)
                tableId = TableID.CS_TABLE;

            else if (clientType == 32768)
                tableId = TableID.OPP_TABLE;
            result = new MetadataToken(tableId, detailDefs.Description);
            // Index holds Client_Type with the 4096 flag stripped and Major and Minor the two ids
            // passed in. Principal stays empty unless Priv is non-zero, in which case it is
            // Owner_Id. Unlike the tokens LoadDetails builds, Ordinal and Flags are not set here.
            result.Index = clientType;
            result.Major = iDataMachineID;
            result.Minor = iSeqNum;
            result.TokenKind = GetTokenType(detailDefs.Style_Id);
            result.Principal = (detailDefs.Priv == 0) ? "" : detailDefs.Owner_Id;
        }

        // EndSelect runs whether or not a row was found, and the COM object is released afterwards
        // on both paths.
        detailDefs.EndSelect();
        ComObjects.Release(detailDefs);

        return result;

    }


    /// <summary>
    /// Method LoadResources
    /// </summary>
    /// <param name="sConnString"></param>
    /// <param name="host"></param>
    /// <param name="dict"></param>
    private static void LoadResources(string sConnString, BridaTix.IMaHost host, Dictionary<string, string> dict)
    {
        // Adds each Resource_Id to Name pair from rows with Record_Type 1 into dict, and the first
        // name seen for an id wins. dict is the per-key dictionary LoadCache has just created or
        // cleared, and the caller holds cacheMutex throughout.
        BridaTix.IResources resources = (BridaTix.IResources)host.CreateObject("ma.Resources", sConnString);


        resources.Clear();


        resources.Record_Type = 1;
        // The do/while is the body of the if, so GetNext is only called after a successful Select,
        // and an empty result adds nothing.
        if (resources.Select())

            do
            {

                string resourceId = resources.Resource_Id;

                string name = resources.Name;
                if (!dict.ContainsKey(resourceId))
                {

                    dict.Add(resourceId, name);
                }

            }

            while (resources.GetNext());

        ComObjects.Release(resources);


    }

    /// <summary>
    /// Method LoadDetails
    /// </summary>
    /// <param name="sConnString"></param>
    /// <param name="host"></param>
    /// <param name="lookups"></param>
    /// <param name="fields"></param>
    /// <param name="ordinalFields"></param>
    /// <param name="labels"></param>
    private static void LoadDetails(string sConnString, BridaTix.IMaHost host, Dictionary<string, MetadataToken> lookups, Dictionary<string, MetadataToken> fields, Dictionary<string, MetadataToken> ordinalFields, Dictionary<SYSITEM, Dictionary<int, string>> labels)
    {
        // Get standard lookups

        List<MetadataToken> standardFields = GetStandardFields();
        // localizedStrings maps Resource_Id to localized Value for a handful of interface names.
        // It feeds the standard-field renames and the GetResourceString calls below, which fall
        // back to their built-in text when a key is missing.
        Dictionary<string, string> localizedStrings = new Dictionary<string, string>();
        BridaTix.ICustomizationString customStrings = (BridaTix.ICustomizationString)host.CreateObject("ma.CustomizationString", sConnString);

        customStrings.Clear();
        customStrings.SubFilterStart(false, false);
        customStrings.SetLikeValue("@INTERFACE_NAME", "SYS24788");
        customStrings.SetLikeValue("@INTERFACE_NAME", "SYSSYS366");
        customStrings.SetLikeValue("@INTERFACE_NAME", "SYSSYSAD5");
        customStrings.SetLikeValue("@INTERFACE_NAME", "SYS24784");
        customStrings.SetLikeValue("@INTERFACE_NAME", "SYSSYS367");
        customStrings.SetLikeValue("@INTERFACE_NAME", "SYSSYSAD6");
        customStrings.SetLikeValue("@INTERFACE_NAME", "CampaignMethods");
        customStrings.SubFilterEnd();
        // Only the first Value for each Resource_Id is kept and later rows with the same id are
        // skipped, so Add never sees a duplicate.
        if ((customStrings.Select() == true))

            do
            {
                if ((localizedStrings.ContainsKey(customStrings.Resource_Id) == false))
                {
                    localizedStrings.Add(customStrings.Resource_Id, customStrings.Value);
                }
            }

            while (customStrings.GetNext() == true);
        // EndSelect closes this query, but customStrings is only released at the end of the
        // method.
        customStrings.EndSelect();

        // Get our standard objects for localization
        foreach (MetadataToken standardField in standardFields)
        {
            // A standard field is renamed when a localized string exists under its Prefix and is
            // non-empty; an empty localized value keeps the built-in name. The rename happens
            // before the lookup key is built, so the alias uses the localized name.
            string prefix = standardField.Prefix;
            if (localizedStrings.ContainsKey(prefix))
            {
                string localized = localizedStrings[prefix];
                if (localized.Length > 0)
                {
                    standardField.Name = localized;
                }
            }

            // Lookup keys combine the table's integer and the upper-cased name, and the first
            // token for a key wins. A detail row added later with the same table and name
            // therefore does not replace a standard field.
            string sKey = ((int)standardField.TableId).ToString() + "|" + standardField.Name.ToUpperInvariant();
            if (!lookups.ContainsKey(sKey))
            {
                lookups.Add(sKey, standardField);
            }

            // fields.Add has no existence check, so Describe() must differ across all standard
            // fields and fields must start empty; LoadCache clears it first. A duplicate throws
            // out of LoadDetails into LoadCache's catch, and the rest of the load is skipped.
            fields.Add(standardField.Describe(), standardField);
        }

        // First DetailDefs pass: Table_Id 1 with Style_Id 1024 selects the rows used as folder
        // nodes. Each Type_Id is kept once, with its Code_Id, stripped Client_Type and
        // Description.
        BridaTix.IDetailDefs detailDefs = (BridaTix.IDetailDefs)host.CreateObject("ma.DetailDefs", sConnString);
        Dictionary<uint, PathNode> folderNodes = new Dictionary<uint, PathNode>();
        detailDefs.Clear();
        detailDefs.Table_Id = 1;
        detailDefs.Style_Id = 1024;

        if (detailDefs.Select())


            do
            {

                if (folderNodes.ContainsKey((uint)detailDefs.Type_Id) == false)
                {

                    folderNodes.Add((uint)detailDefs.Type_Id, new PathNode((uint)detailDefs.Type_Id, (uint)detailDefs.Code_Id, (uint)ContactFieldSync.StripFlag4096(detailDefs.Client_Type), detailDefs.Description));
                }

            }

            while (detailDefs.GetNext() == true);
        detailDefs.EndSelect();
        // Links each node to the node whose Type_Id equals its Serial. A Serial of 0, or one with
        // no matching node, leaves Parent unset.
        foreach (PathNode node in folderNodes.Values)
        {
            if (((node.Serial != 0) && folderNodes.ContainsKey(node.Serial)))
            {
                node.Parent = folderNodes[node.Serial];
            }

        }

        // Option label tables are built from localizedStrings with built-in fallbacks. labels.Add
        // throws on an existing SYSITEM, so this dictionary must be empty here; LoadCache clears
        // optionLabels for the key before a reload.
        Dictionary<int, string> priorities = new Dictionary<int, string>();
        priorities.Add(57900, GetResourceString(localizedStrings, "SYS24900", "High"));
        priorities.Add(57901, GetResourceString(localizedStrings, "SYS24901", "Medium"));
        priorities.Add(57902, GetResourceString(localizedStrings, "SYS24902", "Low"));
        labels.Add(SYSITEM.CS_PRIORITY, priorities);

        // Severity is registered with the very same dictionary object as priority, so both map
        // 57900, 57901 and 57902 to the same labels.
        labels.Add(SYSITEM.CS_SEVERITY, priorities);
        // Territory status values are sparse: 0, 1, 101, 102 and 201. Any other Territory_Status
        // makes FindOptionLabel return null.
        Dictionary<int, string> territoryStatus = new Dictionary<int, string>();
        territoryStatus.Add(0, GetResourceString(localizedStrings, "SYS24922", "No Change"));
        territoryStatus.Add(1, GetResourceString(localizedStrings, "SYS24763", "Assigned"));
        territoryStatus.Add(101, GetResourceString(localizedStrings, "SYS24772", "User Updated"));
        territoryStatus.Add(102, GetResourceString(localizedStrings, "SYS24768", "User Assigned"));
        territoryStatus.Add(201, GetResourceString(localizedStrings, "SYS24894", "Closed"));
        labels.Add(SYSITEM.AB_TERRITORY_STATUS, territoryStatus);

        // Opportunity status runs 0 to 6. FillOpportunityColumns also treats Status 3 specially
        // for revenue and 3 to 5 for RateDate.
        Dictionary<int, string> oppStatus = new Dictionary<int, string>();
        oppStatus.Add(0, GetResourceString(localizedStrings, "SYS24897", "Not Started"));
        oppStatus.Add(1, GetResourceString(localizedStrings, "SYS24889", "In Progress"));
        oppStatus.Add(2, GetResourceString(localizedStrings, "SYS24771", "Complete"));
        oppStatus.Add(3, GetResourceString(localizedStrings, "SYS24767", "Unsuccessful"));
        oppStatus.Add(4, GetResourceString(localizedStrings, "SYS24780", "Hold"));
        oppStatus.Add(5, GetResourceString(localizedStrings, "SYS24914", "Closed"));
        oppStatus.Add(6, GetResourceString(localizedStrings, "SYS24740", "Won"));
        labels.Add(SYSITEM.OP_STATUS, oppStatus);

        // Campaign status adds 99 after 0 to 6; a CampStatus outside these gives a null label in
        // FillCampaignColumns.
        Dictionary<int, string> campaignStatus = new Dictionary<int, string>();

        campaignStatus.Add(0, GetResourceString(localizedStrings, "SYS24935", "Not Started"));
        campaignStatus.Add(1, GetResourceString(localizedStrings, "SYS24799", "In Progress"));
        campaignStatus.Add(2, GetResourceString(localizedStrings, "SYS24783", "Complete"));
        campaignStatus.Add(3, GetResourceString(localizedStrings, "SYSSYS335", "Scheduled"));
        campaignStatus.Add(4, GetResourceString(localizedStrings, "SYSSYS336", "Running"));
        campaignStatus.Add(5, GetResourceString(localizedStrings, "SYS24914", "Closed"));
        campaignStatus.Add(6, GetResourceString(localizedStrings, "SYS24740", "Won"));
        campaignStatus.Add(99, GetResourceString(localizedStrings, "SYSSYS384", "Lead"));
        labels.Add(SYSITEM.CA_STATUS, campaignStatus);

        // Campaign types are keyed 10, 15, 20 and 30 and are read back through CA_TYPE for
        // campaign column 24.
        Dictionary<int, string> campaignTypes = new Dictionary<int, string>();
        campaignTypes.Add(10, GetResourceString(localizedStrings, "SYS24901", "Email"));
        campaignTypes.Add(15, GetResourceString(localizedStrings, "SYSSYS343", "SMS/Text"));
        campaignTypes.Add(20, GetResourceString(localizedStrings, "SYS24913", "Web"));
        campaignTypes.Add(30, GetResourceString(localizedStrings, "SYSSYS363", "Regular Mail"));
        labels.Add(SYSITEM.CA_TYPE, campaignTypes);

        // Second DetailDefs pass, reusing the same object after Clear. The sub-filter sets a
        // Type_Id range of 0 to 57999 and then ten single Type_Id values, among them the three
        // renamed below (58850, 58852, 58853), which lie above the range.
        detailDefs.Clear();
        detailDefs.Table_Id = 1;
        detailDefs.SubFilterStart(false, false);

        detailDefs.SetRange("Type_Id", 0, 57999);

        detailDefs.Type_Id = 60030;
        detailDefs.Type_Id = 60031;
        detailDefs.Type_Id = 58850;
        detailDefs.Type_Id = 58852;
        detailDefs.Type_Id = 58853;
        detailDefs.Type_Id = 59900;
        detailDefs.Type_Id = 58851;
        detailDefs.Type_Id = 60059;
        detailDefs.Type_Id = 60025;
        detailDefs.Type_Id = 60028;

        detailDefs.SubFilterEnd();
        if ((detailDefs.Select() == true))

            do
            {
                // clientType has the 4096 flag stripped. The table choice below matches only the
                // exact values 256, 32 and 32768, so a combined value such as 288 (256+32) passes
                // the filter but stays on AB_TABLE.
                int clientType;
                clientType = ContactFieldSync.StripFlag4096(detailDefs.Client_Type);
                TableID tableId = TableID.AB_TABLE;
                if ((clientType == 256))
                    tableId = TableID.CAMPAIGN_TABLE;

                else if ((clientType == 32))
                    tableId = TableID.CS_TABLE;

                else if ((clientType == 32768))
                    tableId = TableID.OPP_TABLE;
                // A row is kept when clientType is at most 7 or has bit 256, 32 or 32768 set. So 5
                // and 288 are kept, while 8 and 64 are skipped and never cached.
                if (((clientType <= 7)
                            || ((((clientType & 256) > 0)
                                    || ((((clientType & 32) > 0)
                                            || ((clientType & 32768) > 0)))))))
                {
                    string description = detailDefs.Description;
                    // Three Type_Ids take their description from localizedStrings rather than from
                    // the row, with the given text as fallback; the folder path below is still
                    // prefixed to them.
                    if ((detailDefs.Type_Id == 58850))
                    {
                        description = GetResourceString(localizedStrings, "SYS24783", "Title");
                    }

                    if ((detailDefs.Type_Id == 58852))
                    {
                        description = GetResourceString(localizedStrings, "SYS24787", "Firm");
                    }

                    if ((detailDefs.Type_Id == 58853))
                    {
                        description = GetResourceString(localizedStrings, "SYS24778", "Department");
                    }

                    // When Code_Id names a folder node, the node's GetPath() text is put in front
                    // of the description. Code_Id 0, or a code with no node, keeps the plain
                    // description.
                    uint codeId = ((uint)detailDefs.Code_Id);
                    if (((codeId > 0)
                                && folderNodes.ContainsKey(codeId)))
                    {
                        description = (folderNodes[codeId].GetPath() + description);
                    }

                    MetadataToken field = new MetadataToken(tableId, description);
                    // Index is recomputed from Client_Type with the same stripping, so it equals
                    // clientType. Ordinal is Type_Id cast to ushort; the Type_Ids in the filter
                    // above are all below 65536, so they keep their value.
                    field.Index = ContactFieldSync.StripFlag4096(detailDefs.Client_Type);
                    field.Major = ((uint)detailDefs.Data_Machine_Id);
                    field.Minor = ((uint)detailDefs.Sequence_Number);
                    field.Ordinal = ((ushort)detailDefs.Type_Id);
                    field.Flags = ((uint)detailDefs.Style_Id);
                    field.TokenKind = GetTokenType(detailDefs.Style_Id);
                    field.Principal = (detailDefs.Priv == 0) ? "" : detailDefs.Owner_Id;
                    // fieldsByName keeps the first token for a Describe() key, so a standard field
                    // added earlier under the same key stays in place.
                    string sKeyValue = field.Describe();
                    if (!fields.ContainsKey(sKeyValue))
                    {
                        fields.Add(sKeyValue, field);
                    }

                    // Build secondary store for unique name and table ids

                    string sKeyName = field.FormatOrdinal();
                    // ordinalFields is keyed by FormatOrdinal() and filled only from these detail
                    // rows; FindSecondaryField reads it. The first row for a key wins.
                    if (!ordinalFields.ContainsKey(sKeyName))
                    {
                        ordinalFields.Add(sKeyName, field);
                    }

                    // Now put field alias lookup's in main lookup storage

                    for (int i = 0; (i < 4); i = (i + 1))
                    {

                        tableId = TableID.AB_TABLE; // This is to account for our non-consecutive table ids.


                        if ((i == 1))
                            tableId = TableID.CAMPAIGN_TABLE;

                        else if ((i == 2))
                            tableId = TableID.CS_TABLE;

                        else if ((i == 3))
                            tableId = TableID.OPP_TABLE;

                        // For AB_TABLE the row belongs when any of bits 1, 2 or 4 is set, so
                        // clientType 1 to 7. For the other three tables, the TableID's own integer
                        // value is used as the bit mask against clientType, so a row can be
                        // aliased under more than one table. clientType 0 passes the filter above
                        // but matches no table here, so it is stored in fields and ordinalFields
                        // with no alias.
                        bool belongs = false;
                        if ((tableId == TableID.AB_TABLE))
                        {
                            belongs = (((clientType & 1) > 0)
                                        || (((clientType & 2) > 0)
                                            || ((clientType & 4) > 0)));
                        }

                        else
                        {
                            belongs = ((clientType & ((int)tableId)) > 0);
                        }

                        if (belongs)
                        {
                            // Alias keys use the same table|UPPERNAME form as the standard entries
                            // and FindCachedField. Standard fields were added first and win on a
                            // clash.
                            string aliasKey = (((int)(tableId)).ToString() + "|" + field.Name.ToUpperInvariant());
                            if (!lookups.ContainsKey(aliasKey))
                            {
                                lookups.Add(aliasKey, field);
                            }
                        }
                    }
                }
            }
            while (detailDefs.GetNext() == true);
        detailDefs.EndSelect();

        // Both COM objects are released at the end, after their queries have been closed with
        // EndSelect.
        if (customStrings != null)
        {
            ComObjects.Release(customStrings);
        }

        if (detailDefs != null)
        {
            ComObjects.Release(detailDefs);
        }
    }


    /// <summary>
    /// Returns the localized text for key, or defaultValue when the key is absent. A present but
    /// empty value is returned as is, unlike the Prefix rename above, which ignores empty strings.
    /// </summary>
    private static string GetResourceString(Dictionary<string, string> resources, string key, string defaultValue)
    {
        if ((resources.ContainsKey(key) == true))
        {
            return resources[key];
        }

        return defaultValue;
    }

    /// <summary>
    /// Public method to load front-end definition values for
    /// detail records.
    /// </summary>
    /// <param name="sConnString">The ODBC connection</param>
    /// <param name="host">The Valraria Host</param>
    public static void ForceReload(string sConnString, BridaTix.IMaHost host)
    {


        // Forces only the detail caches to reload; resource names still follow their own 15-minute
        // check in LoadCache.
        LoadCache(sConnString, host, true);


    }

    /// <summary>
    /// Public mehtod to conditionally reload lookup values for the
    /// detail lookup objects.
    /// </summary>
    /// <param name="sConnString"></param>
    /// <param name="host"></param>
    public static void EnsureCacheLoaded(string sConnString, BridaTix.IMaHost host)
    {
        // Reloads only what LoadCache finds missing, older than its window, or, for details,
        // loaded under another culture.
        LoadCache(sConnString, host, false);
    }

    /// <summary>
    /// Private method to load standard and non-standard detail definitions
    /// </summary>
    /// <param name="sConnString">The ODBC connection</param>
    /// <param name="host"></param>
    /// <param name="forceLoad">Forces loading if set</param>
    private static void LoadCache(string sConnString, BridaTix.IMaHost host, bool forceLoad)
    {
        // The whole load, including every host query, runs while cacheMutex is held. Find and
        // Resolve calls on other threads wait until it finishes, while this thread can re-enter
        // the mutex.
        cacheMutex.WaitOne();


        try
        {
            // The outer dictionaries are created lazily on the first load. Until then the Find
            // methods see null and return their miss value.
            if ((lookupsByTable == null))
            {
                lookupsByTable = new Dictionary<string, Dictionary<string, MetadataToken>>();
            }

            if ((fieldsByName == null))
            {
                fieldsByName = new Dictionary<string, Dictionary<string, MetadataToken>>();
            }

            if ((fieldsByOrdinal == null))
            {
                fieldsByOrdinal = new Dictionary<string, Dictionary<string, MetadataToken>>();
            }

            if ((optionLabels == null))
            {
                optionLabels = new Dictionary<string, Dictionary<SYSITEM, Dictionary<int, string>>>();
            }

            if ((detailsLoadTime == null))
            {
                detailsLoadTime = new Dictionary<string, System.DateTime>();
            }

            if ((detailsCulture == null))
            {
                detailsCulture = new Dictionary<string, string>();
            }

            if ((resourceNames == null))
            {
                resourceNames = new Dictionary<string, Dictionary<string, string>>();
            }

            if ((resourcesLoadTime == null))
            {
                resourcesLoadTime = new Dictionary<string, System.DateTime>();
            }

            // Everything below is keyed by the GetConnectionKey result, not the raw string, so two
            // connection strings for the same database and server share one set of caches.
            string sKey = GetConnectionKey(sConnString, host);
            System.DateTime now = System.DateTime.Now;
            bool reloadDetails = true;
            bool reloadResources = true;
            // Details reload when no earlier load is recorded, when forced, when more than 30
            // seconds have passed, or when the thread culture has changed. If the load was at
            // 10:00:00, a call at 10:00:30 finds now equal to loadedAt plus 30 s, CompareTo
            // returns 0 and the cache is kept; at 10:00:31 it reloads.
            if (((detailsLoadTime.ContainsKey(sKey)
                                && detailsCulture.ContainsKey(sKey))))
            {
                System.DateTime loadedAt = detailsLoadTime[sKey];
                string culture = detailsCulture[sKey];
                if (((forceLoad
                                || ((0 < now.CompareTo(loadedAt.AddSeconds(30d)))
                                    || (culture != System.Threading.Thread.CurrentThread.CurrentCulture.Name)))))
                {
                    // Inner dictionaries are cleared in place rather than replaced, so LoadDetails
                    // refills the same objects and its Add calls without checks start from empty.
                    if (lookupsByTable.ContainsKey(sKey))
                    {
                        lookupsByTable[sKey].Clear();
                    }

                    if (fieldsByName.ContainsKey(sKey))
                    {
                        fieldsByName[sKey].Clear();
                    }

                    if (fieldsByOrdinal.ContainsKey(sKey))
                    {
                        fieldsByOrdinal[sKey].Clear();
                    }

                    if (optionLabels.ContainsKey(sKey))
                    {
                        optionLabels[sKey].Clear();
                    }
                }

                else
                {
                    reloadDetails = false;
                }
            }

            // Resources use a separate 15-minute window and ignore both forceLoad and culture. If
            // loaded at 10:00, they reload on the first call after 10:15.
            if (resourcesLoadTime.ContainsKey(sKey))
            {
                System.DateTime resourcesLoadedAt = resourcesLoadTime[sKey];
                if ((0 < now.CompareTo(resourcesLoadedAt.AddMinutes(15d))))
                {
                    if (resourceNames.ContainsKey(sKey))
                    {
                        resourceNames[sKey].Clear();
                    }

                }

                else
                {
                    reloadResources = false;
                }
            }

            // A key missing from any inner store forces the matching reload even when the
            // timestamps say fresh. The empty dictionary is added so both the loader and the
            // readers find it.
            if ((lookupsByTable.ContainsKey(sKey) == false))
            {
                reloadDetails = true;
                lookupsByTable.Add(sKey, new Dictionary<string, MetadataToken>());
            }

            if ((fieldsByName.ContainsKey(sKey) == false))
            {
                reloadDetails = true;
                fieldsByName.Add(sKey, new Dictionary<string, MetadataToken>());
            }

            if ((fieldsByOrdinal.ContainsKey(sKey) == false))
            {
                reloadDetails = true;
                fieldsByOrdinal.Add(sKey, new Dictionary<string, MetadataToken>());
            }

            if ((optionLabels.ContainsKey(sKey) == false))
            {
                reloadDetails = true;
                optionLabels.Add(sKey, new Dictionary<SYSITEM, Dictionary<int, string>>());
            }

            if ((resourceNames.ContainsKey(sKey) == false))
            {
                reloadResources = true;
                resourceNames.Add(sKey, new Dictionary<string, string>());
            }

            // Timestamp and culture are stored before LoadDetails runs. If it throws part-way, the
            // partly filled caches still count as fresh until the 30 seconds pass.
            if (reloadDetails)
            {
                if ((detailsLoadTime.ContainsKey(sKey) == true))
                {
                    detailsLoadTime.Remove(sKey);
                }

                if ((detailsCulture.ContainsKey(sKey) == true))
                {
                    detailsCulture.Remove(sKey);
                }

                detailsLoadTime.Add(sKey, now);
                detailsCulture.Add(sKey, System.Threading.Thread.CurrentThread.CurrentCulture.Name);
                // LoadDetails receives this key's inner dictionaries and fills them in place. It
                // takes no lock itself and relies on the mutex held here.
                LoadDetails(sConnString, host, lookupsByTable[sKey], fieldsByName[sKey], fieldsByOrdinal[sKey], optionLabels[sKey]);
            }

            if (reloadResources)
            {
                if ((resourcesLoadTime.ContainsKey(sKey) == true))
                {
                    resourcesLoadTime.Remove(sKey);
                }

                resourcesLoadTime.Add(sKey, now);
                // LoadResources fills the resourceNames entry for this key in place, also under
                // the mutex held here.
                LoadResources(sConnString, host, resourceNames[sKey]);
            }

        }
        catch (System.Exception ex)
        {
            // Any exception from the host or the loaders is swallowed here, so the mutex is still
            // released below; callers get no sign that a load stopped early.
            _ = ex.Message;
        }


        cacheMutex.ReleaseMutex();


    }

    /// <summary>
    /// Builds the list of standard fields.
    /// </summary>
    /// <returns> List of Default Fields</returns>
    private static List<MetadataToken> GetStandardFields()
    {
        // Builds the fixed fields for each table, each with its table, a column number, a name
        // string, a token kind and a second string from ResourceStringDecoder.LookupString. The
        // numbers for each table are the same sets the matching Fill methods switch on; AB 33 and
        // 35 are FIELD_NUM, and FillContactColumns adds them as doubles. A new list is built on
        // every call, so the renames in LoadDetails touch only this list.
        List<MetadataToken> QgQ = new List<MetadataToken>();

        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 1, ResourceStringDecoder.LookupString(29303), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(29305)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 2, ResourceStringDecoder.LookupString(29569), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(29580)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 3, ResourceStringDecoder.LookupString(29657), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(29637)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 4, ResourceStringDecoder.LookupString(29463), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(29469)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 5, ResourceStringDecoder.LookupString(29481), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(29526)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 6, ResourceStringDecoder.LookupString(29538), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(29545)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 7, ResourceStringDecoder.LookupString(28859), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(28835)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 8, ResourceStringDecoder.LookupString(28914), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(28921)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 9, ResourceStringDecoder.LookupString(28683), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(28720)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 10, ResourceStringDecoder.LookupString(28764), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(28751)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 11, ResourceStringDecoder.LookupString(29087), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(29070)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 12, ResourceStringDecoder.LookupString(29150), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(29123)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 13, ResourceStringDecoder.LookupString(29163), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(28952)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 14, ResourceStringDecoder.LookupString(28969), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(29023)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 15, ResourceStringDecoder.LookupString(29034), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(30354)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 16, ResourceStringDecoder.LookupString(30393), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(30369)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 17, ResourceStringDecoder.LookupString(30415), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(30461)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 18, ResourceStringDecoder.LookupString(30256), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(30264)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 19, ResourceStringDecoder.LookupString(30278), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(30324)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 20, ResourceStringDecoder.LookupString(30603), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(30643)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 21, ResourceStringDecoder.LookupString(30681), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(30671)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 22, ResourceStringDecoder.LookupString(30466), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(30474)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 23, ResourceStringDecoder.LookupString(30544), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(30534)));
        // The same LookupString argument is reused across tables for corresponding columns, such
        // as 29845 for AB 27, OPP 17, CS 31 and CAMPAIGN 17. Lookup keys include the table number,
        // so these repeats do not clash there.
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 27, ResourceStringDecoder.LookupString(29845), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(29828)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 29, ResourceStringDecoder.LookupString(29904), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(29909)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 33, ResourceStringDecoder.LookupString(29921), TokenType.FIELD_NUM, ResourceStringDecoder.LookupString(29715)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 35, ResourceStringDecoder.LookupString(29731), TokenType.FIELD_NUM, ResourceStringDecoder.LookupString(29778)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 36, ResourceStringDecoder.LookupString(29795), TokenType.FIELD_STR, ""));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 38, ResourceStringDecoder.LookupString(29803), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(30102)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 39, ResourceStringDecoder.LookupString(30115), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(30123)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 40, ResourceStringDecoder.LookupString(30198), TokenType.FIELD_DATE, ResourceStringDecoder.LookupString(30176)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 42, ResourceStringDecoder.LookupString(30000), TokenType.FIELD_DATE, ResourceStringDecoder.LookupString(29991)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 45, ResourceStringDecoder.LookupString(30069), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(30049)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 46, ResourceStringDecoder.LookupString(31411), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(31422)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 47, ResourceStringDecoder.LookupString(31435), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(31483)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 50, ResourceStringDecoder.LookupString(31241), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(31293)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 51, ResourceStringDecoder.LookupString(31350), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(31338)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 52, ResourceStringDecoder.LookupString(31679), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(31699)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 53, ResourceStringDecoder.LookupString(31716), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(31512)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 54, ResourceStringDecoder.LookupString(31533), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(31555)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 55, ResourceStringDecoder.LookupString(30868), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(30856)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 56, ResourceStringDecoder.LookupString(30941), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(30961)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 58, ResourceStringDecoder.LookupString(30730), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(30769)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 61, ResourceStringDecoder.LookupString(30787), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(30832)));
        QgQ.Add(new MetadataToken(TableID.AB_TABLE, 62, ResourceStringDecoder.LookupString(26307), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(31111)));

        // Opportunity numbers skip 4, 21, 24, 27 and 28, which FillOpportunityColumns also leaves
        // to its default empty string.
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 1, ResourceStringDecoder.LookupString(31184), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(31195)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 2, ResourceStringDecoder.LookupString(31209), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(31004)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 3, ResourceStringDecoder.LookupString(31058), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(31064)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 5, ResourceStringDecoder.LookupString(31081), TokenType.FIELD_NUM, ResourceStringDecoder.LookupString(32401)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 6, ResourceStringDecoder.LookupString(32416), TokenType.FIELD_DATE, ResourceStringDecoder.LookupString(32431)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 7, ResourceStringDecoder.LookupString(32487), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(32493)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 8, ResourceStringDecoder.LookupString(32317), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(32336)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 9, ResourceStringDecoder.LookupString(32358), TokenType.FIELD_NUM, ResourceStringDecoder.LookupString(32666)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 10, ResourceStringDecoder.LookupString(32720), TokenType.FIELD_NUM, ResourceStringDecoder.LookupString(32725)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 11, ResourceStringDecoder.LookupString(32737), TokenType.FIELD_DATE, ResourceStringDecoder.LookupString(32748)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 12, ResourceStringDecoder.LookupString(32573), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(32553)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 13, ResourceStringDecoder.LookupString(32632), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(32623)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 14, ResourceStringDecoder.LookupString(31908), TokenType.FIELD_DATE, ResourceStringDecoder.LookupString(31961)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 15, ResourceStringDecoder.LookupString(31767), TokenType.FIELD_DATE, ResourceStringDecoder.LookupString(31751)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 16, ResourceStringDecoder.LookupString(26367), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(31828)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 17, ResourceStringDecoder.LookupString(29845), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(31848)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 18, ResourceStringDecoder.LookupString(30198), TokenType.FIELD_DATE, ResourceStringDecoder.LookupString(32189)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 19, ResourceStringDecoder.LookupString(30115), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(32241)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 20, ResourceStringDecoder.LookupString(30000), TokenType.FIELD_DATE, ResourceStringDecoder.LookupString(32000)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 22, ResourceStringDecoder.LookupString(30069), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(32090)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 23, ResourceStringDecoder.LookupString(32104), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(17054)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 25, ResourceStringDecoder.LookupString(17068), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(17113)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 26, ResourceStringDecoder.LookupString(17132), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(16920)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 29, ResourceStringDecoder.LookupString(16942), TokenType.FIELD_NUM, ResourceStringDecoder.LookupString(16988)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 30, ResourceStringDecoder.LookupString(17310), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(17287)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 31, ResourceStringDecoder.LookupString(17374), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(17352)));
        QgQ.Add(new MetadataToken(TableID.OPP_TABLE, 32, ResourceStringDecoder.LookupString(17159), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(17167)));

        // Case numbers skip 9, 14, 17 and 30, which FillCaseColumns also does not handle.
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 1, ResourceStringDecoder.LookupString(17246), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(17226)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 2, ResourceStringDecoder.LookupString(31209), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(16535)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 3, ResourceStringDecoder.LookupString(17068), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(16544)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 4, ResourceStringDecoder.LookupString(16626), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(16638)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 5, ResourceStringDecoder.LookupString(16395), TokenType.FIELD_DATE, ResourceStringDecoder.LookupString(16446)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 6, ResourceStringDecoder.LookupString(31184), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(16457)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 7, ResourceStringDecoder.LookupString(16794), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(16771)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 8, ResourceStringDecoder.LookupString(16850), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(16859)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 10, ResourceStringDecoder.LookupString(30198), TokenType.FIELD_DATE, ResourceStringDecoder.LookupString(16874)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 11, ResourceStringDecoder.LookupString(16693), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(16672)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 12, ResourceStringDecoder.LookupString(16718), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(16762)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 13, ResourceStringDecoder.LookupString(18055), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(18099)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 15, ResourceStringDecoder.LookupString(18140), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(18116)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 16, ResourceStringDecoder.LookupString(32573), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(17938)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 18, ResourceStringDecoder.LookupString(17980), TokenType.FIELD_NUM, ResourceStringDecoder.LookupString(17957)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 19, ResourceStringDecoder.LookupString(17999), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(18040)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 20, ResourceStringDecoder.LookupString(18314), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(18352)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 21, ResourceStringDecoder.LookupString(18399), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(18369)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 22, ResourceStringDecoder.LookupString(18413), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(18203)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 23, ResourceStringDecoder.LookupString(30000), TokenType.FIELD_DATE, ResourceStringDecoder.LookupString(18218)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 24, ResourceStringDecoder.LookupString(18299), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(18279)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 25, ResourceStringDecoder.LookupString(17584), TokenType.FIELD_DATE, ResourceStringDecoder.LookupString(17568)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 26, ResourceStringDecoder.LookupString(17651), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(17663)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 27, ResourceStringDecoder.LookupString(17416), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(17463)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 28, ResourceStringDecoder.LookupString(17475), TokenType.FIELD_NUM, ResourceStringDecoder.LookupString(17484)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 29, ResourceStringDecoder.LookupString(17822), TokenType.FIELD_NUM, ResourceStringDecoder.LookupString(17800)));
        QgQ.Add(new MetadataToken(TableID.CS_TABLE, 31, ResourceStringDecoder.LookupString(29845), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(17883)));

        // Campaign numbers are 1, 2, 5 to 8, 10 to 13, 16 to 20, 22 to 24 and 28 to 30, exactly
        // the cases FillCampaignColumns handles.
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 1, ResourceStringDecoder.LookupString(31184), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(17894)));
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 2, ResourceStringDecoder.LookupString(29904), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(17713)));
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 5, ResourceStringDecoder.LookupString(17758), TokenType.FIELD_NUM, ResourceStringDecoder.LookupString(17743)));
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 6, ResourceStringDecoder.LookupString(32416), TokenType.FIELD_DATE, ResourceStringDecoder.LookupString(19075)));
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 7, ResourceStringDecoder.LookupString(32487), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(19158)));
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 8, ResourceStringDecoder.LookupString(19171), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(18963)));
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 10, ResourceStringDecoder.LookupString(18978), TokenType.FIELD_NUM, ResourceStringDecoder.LookupString(18981)));
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 11, ResourceStringDecoder.LookupString(32737), TokenType.FIELD_DATE, ResourceStringDecoder.LookupString(19056)));
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 12, ResourceStringDecoder.LookupString(32573), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(19330)));
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 13, ResourceStringDecoder.LookupString(32632), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(19410)));
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 16, ResourceStringDecoder.LookupString(19428), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(19437)));
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 17, ResourceStringDecoder.LookupString(29845), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(19234)));
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 18, ResourceStringDecoder.LookupString(30198), TokenType.FIELD_DATE, ResourceStringDecoder.LookupString(19277)));
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 19, ResourceStringDecoder.LookupString(30115), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(18562)));
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 20, ResourceStringDecoder.LookupString(30000), TokenType.FIELD_DATE, ResourceStringDecoder.LookupString(18606)));
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 22, ResourceStringDecoder.LookupString(30069), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(18685)));
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 23, ResourceStringDecoder.LookupString(32104), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(18444)));
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 24, ResourceStringDecoder.LookupString(18523), TokenType.FIELD_STR, ResourceStringDecoder.LookupString(18524)));
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 28, ResourceStringDecoder.LookupString(18533), TokenType.FIELD_DATE, ResourceStringDecoder.LookupString(18832)));
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 29, ResourceStringDecoder.LookupString(18862), TokenType.FIELD_NUM, ResourceStringDecoder.LookupString(18906)));
        QgQ.Add(new MetadataToken(TableID.CAMPAIGN_TABLE, 30, ResourceStringDecoder.LookupString(18707), TokenType.FIELD_NUM, ResourceStringDecoder.LookupString(18695)));
        return QgQ;


    }

    /// <summary>
    /// Uses DateTime.Parse with the current culture, so the same text can parse differently under
    /// another culture. Null or unparsable text yields DateTime.MinValue rather than an error;
    /// callers that want null for empty text check Length first.
    /// </summary>
    public static DateTime ParseDateOrDefault(string value)
    {

        DateTime result = default;
        try
        {
            result = DateTime.Parse(value);
        }

        catch
        {
            result = default(DateTime);
        }

        return result;


    }

    /// <summary>
    /// Second pass over a ValueList that already holds one entry per column. It overwrites, by
    /// position, the placeholders FillContactColumns left for columns 46 and 62 with ContactName
    /// and TerritoryName. index advances for every column, so positions stay aligned even for
    /// columns it leaves untouched.
    /// </summary>
    public static void FillReportFlags(ContactFieldSync.ContactTarget target, List<FormulaProgram.ColumnInstruction> columns)
    {
        int index = 0;
        foreach (FormulaProgram.ColumnInstruction column in columns)
        {
            switch (column.SecondOffset)
            {


                case 46:

                    // ValueList must have at least as many entries as there are columns, or the
                    // indexer throws.
                    target.ValueList[index] = target.ContactName;
                    break;
                case 62:
                    target.ValueList[index] = target.TerritoryName;

                    break;
            }


            index = index + 1;
        }
    }

    /// <summary>
    /// Positional second pass for opportunity rows. Columns 7, 16, 23 and 25, where
    /// FillOpportunityColumns added null and recorded ids, get the names now held on target. Column
    /// 29 is rewritten with the current Amount, so any change to Amount between the passes shows.
    /// </summary>
    public static void FillNumericColumns(ContactFieldSync.ContactTarget target, List<FormulaProgram.ColumnInstruction> columns)
    {
        int index = 0;
        foreach (FormulaProgram.ColumnInstruction column in columns)
        {


            switch (column.SecondOffset)
            {


                case 7:
                    target.ValueList[index] = target.TeamName;
                    break;


                case 16:
                    target.ValueList[index] = target.StrategyName;
                    break;


                case 23:


                    target.ValueList[index] = target.StepName;
                    break;


                // Column 24 is listed but writes nothing, so the value from the first pass stays.
                case 24:

                    break;
                case 25:
                    target.ValueList[index] = target.LinkName;
                    break;
                case 29:
                    target.ValueList[index] = target.Amount;
                    break;
            }


            index = index + 1;


        }
    }

    /// <summary>
    /// Same positional pass for campaign rows, where FillCampaignColumns left null at columns 7 and
    /// 23; only TeamName and StepName are written.
    /// </summary>
    public static void FillNameColumns(ContactFieldSync.ContactTarget target, List<FormulaProgram.ColumnInstruction> columns)
    {
        int index = 0;
        foreach (FormulaProgram.ColumnInstruction column in columns)
        {
            switch (column.SecondOffset)
            {


                case 7:
                    target.ValueList[index] = target.TeamName;
                    break;
                case 23:
                    target.ValueList[index] = target.StepName;
                    break;
            }


            index = index + 1;
        }
    }

    /// <summary>
    /// First pass for a client row. It appends exactly one value per column in column order, so
    /// ValueList position i matches column i as long as the list starts empty, and every unlisted
    /// column adds an empty string. The first character of Record_Type picks the row kind: '1', '2'
    /// or '3'.
    /// </summary>
    public static void FillContactColumns(ContactFieldSync.ContactTarget target, BridaTix.IClients client, List<FormulaProgram.ColumnInstruction> columns, string sConnString)
    {
        ContactFieldSync.ContactTarget parent = target.Parent;
        int typeLength = client.Record_Type.Length;
        bool isCompany = (typeLength > 0) && (client.Record_Type[0] == '1');
        bool isIndividual = (typeLength > 0) && (client.Record_Type[0] == '2');
        // The '3' test needs at least two characters while the other two need one, so a
        // Record_Type of just "3" counts as none of the three.
        bool isContact = (typeLength > 1) && (client.Record_Type[0] == '3');
        // Address columns copy the parent's value when this is a '3' row with Address_Id 0 whose
        // parent target has the same Client_Id. The parent must have been filled with the same
        // column list, since its value is read at the position about to be written.
        bool useParentAddress = isContact
                    && (client.Address_Id == 0)
                    && (parent != null)
                    && (parent.ClientId == client.Client_Id);

        foreach (FormulaProgram.ColumnInstruction column in columns)
        {
            switch (column.SecondOffset)
            {


                // Columns 1 to 4 hold personal name parts and stay empty for rows that are neither
                // '2' nor '3'.
                case 1:
                    if (isContact || isIndividual)
                    {
                        target.ValueList.Add(client.Mr_Ms);
                    }


                    else
                    {
                        target.ValueList.Add("");
                    }

                    break;


                case 2:
                    if (isContact || isIndividual)
                    {
                        target.ValueList.Add(client.First_Name);
                    }


                    else
                    {
                        target.ValueList.Add("");
                    }
                    break;


                case 3:
                    if (isContact || isIndividual)
                    {
                        target.ValueList.Add(client.Initial);
                    }


                    else
                    {
                        target.ValueList.Add("");
                    }

                    break;

                case 4:
                    if (isContact || isIndividual)
                    {
                        target.ValueList.Add(client.Name);
                    }


                    else
                    {
                        target.ValueList.Add("");
                    }
                    break;

                case 5:
                    target.ValueList.Add(client.Title);
                    break;

                case 6:
                    target.ValueList.Add(client.Salutation);
                    break;

                case 7:
                    // Column 7 gives Firm for '2' and '3' rows and the record's own Name
                    // otherwise.
                    if (isContact || isIndividual)
                    {
                        target.ValueList.Add(client.Firm);
                    }


                    else
                    {
                        target.ValueList.Add(client.Name);
                    }

                    break;


                case 8:
                    target.ValueList.Add(client.Department);
                    break;

                case 9:
                    target.ValueList.Add(client.Division);
                    break;

                case 10:
                    if (useParentAddress)
                    {
                        // target.ValueList.Count is the index this column is about to take, so the
                        // parent's entry at that same index is copied. With columns 4, 10 and 12,
                        // column 10 reads parent position 1 and column 12 reads parent position 2.
                        target.ValueList.Add(parent.ValueList[target.ValueList.Count]);
                    }

                    else
                    {
                        target.ValueList.Add(client.Address_Line_1);
                    }
                    break;
                case 11:
                    if (useParentAddress)
                    {
                        target.ValueList.Add(parent.ValueList[target.ValueList.Count]);
                    }

                    else
                    {
                        target.ValueList.Add(client.Address_Line_2);
                    }

                    break;

                case 12:
                    if (useParentAddress)
                    {
                        target.ValueList.Add(parent.ValueList[target.ValueList.Count]);
                    }

                    else
                    {
                        target.ValueList.Add(client.City);
                    }

                    break;


                case 13:
                    if (useParentAddress)
                    {
                        target.ValueList.Add(parent.ValueList[target.ValueList.Count]);
                    }

                    else
                    {
                        target.ValueList.Add(client.State_Province);
                    }

                    break;


                case 14:
                    if (useParentAddress)
                    {
                        target.ValueList.Add(parent.ValueList[target.ValueList.Count]);
                    }

                    else
                    {
                        target.ValueList.Add(client.Zip_Code);
                    }

                    break;


                case 15:
                    if (useParentAddress)
                    {
                        target.ValueList.Add(parent.ValueList[target.ValueList.Count]);
                    }

                    else
                    {
                        target.ValueList.Add(client.Country);
                    }

                    break;


                case 16:
                    target.ValueList.Add(client.Phone1);
                    break;


                case 17:
                    target.ValueList.Add(client.Phone_1_Extension);
                    break;


                case 18:
                    target.ValueList.Add(client.Phone2);
                    break;


                case 19:
                    target.ValueList.Add(client.Phone_2_Extension);
                    break;


                case 20:
                    target.ValueList.Add(client.Phone3);
                    break;


                case 21:
                    target.ValueList.Add(client.Phone_3_Extension);
                    break;


                case 22:
                    target.ValueList.Add(client.Phone4);
                    break;

                case 23:
                    target.ValueList.Add(client.Phone_4_Extension);
                    break;

                case 27:
                    // Column 27 is Client_Id, extended with "|" and Contact_Number for '3' rows,
                    // as in "C100|2".
                    string clientKey = client.Client_Id;
                    if (isContact)
                    {
                        clientKey = clientKey + "|" + client.Contact_Number.ToString();
                    }

                    target.ValueList.Add(clientKey);
                    break;


                case 29:
                    target.ValueList.Add(client.Name);
                    break;


                case 33:
                    // Numeric columns 33 and 35 are stored as double, matching their FIELD_NUM
                    // standard definitions.
                    target.ValueList.Add((double)client.Receives_Letters);
                    break;


                case 35:
                    target.ValueList.Add((double)client.Contact_Number);
                    break;


                case 36:

                    target.ValueList.Add(client.Record_Type);
                    break;

                case 38:

                    target.ValueList.Add(client.Name_Type);
                    break;

                case 39:

                    // Id columns 39, 45 and 47 go through ResolveLabel, so an id without a cached
                    // resource name is shown as the id itself.
                    target.ValueList.Add(ResolveLabel(client.Creator_Id, sConnString));
                    break;

                case 40:
                    // Column 40 is parsed without an empty check and gives DateTime.MinValue for
                    // empty text, while column 42 stores null when empty.
                    target.ValueList.Add(ParseDateOrDefault(client.Create_Date));


                    break;
                case 42:
                    if (client.Last_Modify_Date.Length == 0)
                    {


                        target.ValueList.Add(null);


                    }

                    else
                        target.ValueList.Add(ParseDateOrDefault(client.Last_Modify_Date));

                    break;


                case 45:

                    target.ValueList.Add(ResolveLabel(client.Updated_By_Id, sConnString));
                    break;

                case 46:
                    // Column 46 only records the Reports_To contact number and adds an empty
                    // placeholder; FillReportFlags later writes ContactName into that position.
                    target.LinkedContactNumber = client.Reports_To_Contact_Number;


                    target.ValueList.Add("");
                    break;

                case 47:

                    target.ValueList.Add(ResolveLabel(client.Assigned_To, sConnString));
                    break;


                case 50:

                    target.ValueList.Add(client.Phone_1_Desc);
                    break;


                case 51:

                    target.ValueList.Add(client.Phone_2_Desc);
                    break;


                case 52:

                    target.ValueList.Add(client.Phone_3_Desc);
                    break;


                case 53:

                    target.ValueList.Add(client.Phone_4_Desc);
                    break;


                case 54:

                    target.ValueList.Add(client.Email_1_Desc);
                    break;


                case 55:

                    target.ValueList.Add(client.Email_2_Desc);
                    break;


                case 56:

                    target.ValueList.Add(client.Email_3_Desc);
                    break;


                case 58:

                    // Lead_Status is stored as its text form, not as a number.
                    target.ValueList.Add(client.Lead_Status.ToString());
                    break;


                case 61:

                    // Territory status goes through the AB_TERRITORY_STATUS labels. A value not
                    // among 0, 1, 101, 102 and 201, or an unloaded cache, adds null.
                    target.ValueList.Add(FindOptionLabel(SYSITEM.AB_TERRITORY_STATUS, client.Territory_Status, sConnString));
                    break;


                case 62:

                    // TerritoryId is recorded only for '1' and '2' rows. The empty placeholder is
                    // later overwritten with TerritoryName by FillReportFlags.
                    if (isCompany || isIndividual)
                    {

                        target.TerritoryId = client.Territory_Id;
                    }

                    target.ValueList.Add("");
                    break;


                default:

                    target.ValueList.Add("");


                    break;


            }


        }
    }

    /// <summary>
    /// Positional overwrite of the six address columns 10 to 15 with this client's address, leaving
    /// other positions alone. ValueList must already hold an entry for every column.
    /// </summary>
    public static void FillAddressColumns(ContactFieldSync.ContactTarget target, BridaTix.IClients client, List<FormulaProgram.ColumnInstruction> columns)
    {
        int index = 0;
        foreach (FormulaProgram.ColumnInstruction column in columns)
        {


            switch (column.SecondOffset)
            {


                case 10:

                    target.ValueList[index] = client.Address_Line_1;
                    break;
                case 11:
                    target.ValueList[index] = client.Address_Line_2;
                    break;
                case 12:
                    target.ValueList[index] = client.City;
                    break;
                case 13:
                    target.ValueList[index] = client.State_Province;
                    break;
                case 14:
                    target.ValueList[index] = client.Zip_Code;
                    break;
                case 15:
                    target.ValueList[index] = client.Country;
                    break;
            }


            index = index + 1;
        }
    }

    /// <summary>
    /// Copies the positions of columns 10 to 15 from the parent target's ValueList at the same
    /// index. target.Parent must be set and both lists must have been built from the same column
    /// list; otherwise values land in the wrong columns or the indexer throws.
    /// </summary>
    public static void CopyAddressColumns(ContactFieldSync.ContactTarget target, List<FormulaProgram.ColumnInstruction> columns)
    {
        ContactFieldSync.ContactTarget parent = target.Parent;
        int index = 0;
        foreach (FormulaProgram.ColumnInstruction column in columns)
        {

            switch (column.SecondOffset)
            {

                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                    target.ValueList[index] = parent.ValueList[index];
                    break;
            }


            index = index + 1;
        }
    }

    /// <summary>
    /// Appends one value per column for a case record, in column order, with an empty string for
    /// unhandled columns such as 9, 14, 17 and 30. Date columns 5, 23 and 25 store null for empty
    /// text, while Create_Date at column 10 is parsed directly and becomes DateTime.MinValue if
    /// empty.
    /// </summary>
    public static void FillCaseColumns(ContactFieldSync.ContactTarget target, BridaTix.ICSCase csCase, List<FormulaProgram.ColumnInstruction> columns, string sConnString)
    {
        foreach (FormulaProgram.ColumnInstruction column in columns)
        {


            switch (column.SecondOffset)
            {


                case 1:

                    target.ValueList.Add(csCase.User_Case_Id);
                    break;

                case 2:

                    target.ValueList.Add(csCase.Client_Name);
                    break;


                case 3:

                    target.ValueList.Add(csCase.Contact_Name);
                    break;


                case 4:

                    // Id columns 4, 11, 24, 26 and 27 are turned into names through ResolveLabel,
                    // falling back to the id itself.
                    target.ValueList.Add(ResolveLabel(csCase.Assigned_To_Id, sConnString));
                    break;


                case 5:
                    if (csCase.Deadline_Date.Length != 0)
                    {

                        target.ValueList.Add(ParseDateOrDefault(csCase.Deadline_Date));


                    }

                    else

                        target.ValueList.Add(null);
                    break;


                case 6:

                    target.ValueList.Add(csCase.Status_Name);
                    break;


                case 7:

                    // Priority and severity read separate SYSITEM entries that LoadDetails pointed
                    // at the same table, so both use the 57900 to 57902 labels; any other value
                    // adds null.
                    target.ValueList.Add(FindOptionLabel(SYSITEM.CS_PRIORITY, csCase.Priority, sConnString));
                    break;


                case 8:

                    target.ValueList.Add(FindOptionLabel(SYSITEM.CS_SEVERITY, csCase.Severity, sConnString));
                    break;


                case 10:

                    target.ValueList.Add(ParseDateOrDefault(csCase.Create_Date));
                    break;


                case 11:

                    target.ValueList.Add(ResolveLabel(csCase.Creator_Id, sConnString));
                    break;


                case 12:

                    target.ValueList.Add(csCase.Reason_Name);
                    break;


                case 13:

                    target.ValueList.Add(csCase.Origin_Name);
                    break;


                case 15:

                    target.ValueList.Add(csCase.Subject);
                    break;


                case 16:

                    target.ValueList.Add(csCase.Description);
                    break;


                case 18:

                    target.ValueList.Add(csCase.Fee);
                    break;


                case 19:

                    target.ValueList.Add(csCase.Fee_Type_Name);
                    break;


                case 20:

                    target.ValueList.Add(csCase.Type_Name);
                    break;


                case 21:

                    target.ValueList.Add(csCase.Queue_Name);
                    break;


                case 22:

                    target.ValueList.Add(csCase.Article_Number);
                    break;
                case 23:
                    if (csCase.Last_Modify_Date.Length != 0)
                    {

                        target.ValueList.Add(ParseDateOrDefault(csCase.Last_Modify_Date));


                    }

                    else

                        target.ValueList.Add(null);
                    break;


                case 24:

                    target.ValueList.Add(ResolveLabel(csCase.Modified_By_Id, sConnString));
                    break;

                case 25:
                    if (csCase.Case_Resolved_Date.Length != 0)
                    {

                        target.ValueList.Add(ParseDateOrDefault(csCase.Case_Resolved_Date));
                    }

                    else
                        target.ValueList.Add(null);

                    break;


                case 26:

                    target.ValueList.Add(ResolveLabel(csCase.Case_Resolved_By, sConnString));
                    break;


                case 27:

                    target.ValueList.Add(ResolveLabel(csCase.Case_Owner_Id, sConnString));
                    break;


                case 28:

                    target.ValueList.Add(csCase.BillRate);
                    break;


                case 29:

                    target.ValueList.Add(csCase.BillableTime);
                    break;


                case 31:

                    target.ValueList.Add(csCase.Case_Id);
                    break;


                default:

                    target.ValueList.Add("");


                    break;
            }
        }
    }

    /// <summary>
    /// Appends one value per column for an opportunity. Columns 7, 16, 23 and 25 add null and only
    /// store ids on target, which FillNumericColumns later replaces with names at those positions.
    /// </summary>
    public static void FillOpportunityColumns(ContactFieldSync.ContactTarget target, BridaTix.IOpportunity opportunity, List<FormulaProgram.ColumnInstruction> columns, string sConnString)
    {
        foreach (FormulaProgram.ColumnInstruction column in columns)
        {


            switch (column.SecondOffset)
            {


                case 1:

                    target.ValueList.Add(FindOptionLabel(SYSITEM.OP_STATUS, opportunity.Status, sConnString));
                    break;

                case 2:

                    target.ValueList.Add(opportunity.Name);
                    break;


                case 3:

                    target.ValueList.Add(opportunity.Objective);
                    break;
                case 5:
                    // Column 5 reports Actual_Revenue when Status is 3 and Forecast_Revenue for
                    // any other status.
                    if ((3 == opportunity.Status))
                    {

                        target.ValueList.Add(opportunity.Actual_Revenue);
                    }

                    else

                        target.ValueList.Add(opportunity.Forecast_Revenue);

                    break;

                case 6:
                    // Column 6 prefers Close_Date and falls back to User_Close_Date, giving null
                    // only when both are empty. Column 14 uses Close_Date alone and column 15 uses
                    // User_Close_Date alone.
                    string closeDate = opportunity.Close_Date;
                    if (closeDate.Length == 0)

                        closeDate = opportunity.User_Close_Date;

                    if (closeDate.Length > 0)
                    {
                        target.ValueList.Add(ParseDateOrDefault(closeDate));
                    }

                    else

                        target.ValueList.Add(null);
                    break;


                case 7:
                    // Team_Id 65535 sets a fixed team name at once. Because 65535 is also greater
                    // than 0, TeamId is still recorded.
                    if (opportunity.Team_Id == 65535)
                    {

                        target.TeamName = ResourceStringDecoder.LookupString(18757);
                    }


                    if (opportunity.Team_Id > 0)
                    {

                        target.TeamId = opportunity.Team_Id;
                    }


                    target.ValueList.Add(null);
                    break;


                case 8:

                    target.ValueList.Add(ResolveLabel(opportunity.Owner_Id, sConnString));
                    break;


                case 9:

                    target.ValueList.Add((double)opportunity.Probability_Closing);
                    break;


                case 10:

                    target.ValueList.Add(opportunity.Cost);
                    break;
                case 11:
                    string startDate = opportunity.Start_Date;
                    if (startDate.Length == 0)
                    {

                        target.ValueList.Add(null);
                    }

                    else
                        target.ValueList.Add(ParseDateOrDefault(startDate));

                    break;

                case 12:

                    target.ValueList.Add(opportunity.Comment);
                    break;


                case 13:

                    target.ValueList.Add(opportunity.Completion_Comment);
                    break;


                case 14:
                    string actualCloseDate = opportunity.Close_Date;
                    if (actualCloseDate.Length > 0)
                    {
                        target.ValueList.Add(ParseDateOrDefault(actualCloseDate));
                    }

                    else
                        target.ValueList.Add(null);

                    break;
                case 15:
                    if (opportunity.User_Close_Date.Length == 0)
                    {

                        target.ValueList.Add(null);
                    }

                    else
                        target.ValueList.Add(ParseDateOrDefault(opportunity.User_Close_Date));

                    break;


                case 16:

                    target.StrategyId = opportunity.Strategy_Id;
                    target.ValueList.Add(null);
                    break;


                case 17:

                    target.ValueList.Add(opportunity.Opp_Id);
                    break;


                case 18:

                    target.ValueList.Add(ParseDateOrDefault(opportunity.Create_Date));
                    break;


                case 19:

                    target.ValueList.Add(ResolveLabel(opportunity.Creator_Id, sConnString));
                    break;
                case 20:
                    if (opportunity.Last_Update_Date.Length == 0)
                    {

                        target.ValueList.Add(null);
                    }

                    else
                        target.ValueList.Add(ParseDateOrDefault(opportunity.Last_Update_Date));

                    break;


                case 22:

                    target.ValueList.Add(ResolveLabel(opportunity.Updated_By_Id, sConnString));
                    break;


                case 23:

                    target.StepId = opportunity.Reason_Id;
                    target.ValueList.Add(null);
                    break;


                case 25:
                    // A link is recorded only when Cont_Client_Id is non-empty; otherwise
                    // LinkClientId and LinkContactNumber keep whatever target already held.
                    if (opportunity.Cont_Client_Id.Length > 0)
                    {

                        target.LinkClientId = opportunity.Cont_Client_Id;
                        target.LinkContactNumber = opportunity.Cont_Cont_No;
                    }

                    target.ValueList.Add(null);
                    break;


                case 26:

                    target.ValueList.Add(opportunity.NextAction);
                    break;
                case 29:
                    // Column 29 sets Amount by the same Status 3 rule as column 5 and records the
                    // currency id as text. It sets RateDate to Close_Date only for Status 3, 4 or
                    // 5, then adds Amount, which FillNumericColumns may rewrite later.
                    if ((3 == opportunity.Status))
                    {

                        target.Amount = opportunity.Actual_Revenue;
                    }


                    else

                        target.Amount = opportunity.Forecast_Revenue;

                    target.CurrencyId = opportunity.Revenue_Currency_Id.ToString();
                    if (((opportunity.Status >= 3)
                                && (opportunity.Status <= 5)))
                    {

                        target.RateDate = opportunity.Close_Date;
                    }

                    target.ValueList.Add(target.Amount);
                    break;

                case 30:

                    // Columns 30 and 31 both add the revenue currency id as text.
                    target.ValueList.Add(opportunity.Revenue_Currency_Id.ToString());
                    break;

                case 31:

                    target.ValueList.Add(opportunity.Revenue_Currency_Id.ToString());
                    break;

                case 32:

                    target.ValueList.Add(opportunity.Process_Name);
                    break;

                default:

                    target.ValueList.Add("");


                    break;
            }
        }
    }

    /// <summary>
    /// Appends one value per column for a campaign. Columns 7 and 23 add null and store team and
    /// step ids for FillNameColumns. Status and type columns become labels through CA_STATUS and
    /// CA_TYPE, or null when the value has no label.
    /// </summary>
    public static void FillCampaignColumns(ContactFieldSync.ContactTarget target, BridaTix.ICampaignData campaign, List<FormulaProgram.ColumnInstruction> columns, string sConnString)
    {
        foreach (FormulaProgram.ColumnInstruction column in columns)
        {


            switch (column.SecondOffset)
            {


                case 1:

                    target.ValueList.Add(FindOptionLabel(SYSITEM.CA_STATUS, campaign.CampStatus, sConnString));
                    break;


                case 2:

                    target.ValueList.Add(campaign.CampName);
                    break;


                case 5:

                    target.ValueList.Add(campaign.Actual_Revenue);
                    break;
                case 6:
                    if (campaign.FinishTime.Length != 0)
                    {

                        target.ValueList.Add(ParseDateOrDefault(campaign.FinishTime));


                    }

                    else

                        target.ValueList.Add(null);
                    break;


                case 7:
                    // Same team handling as for opportunities: 65535 sets a fixed name, and any
                    // positive Team_Id is recorded.
                    if (campaign.Team_Id == 65535)
                    {

                        target.TeamName = ResourceStringDecoder.LookupString(18757);
                    }


                    if (campaign.Team_Id > 0)
                    {

                        target.TeamId = campaign.Team_Id;
                    }


                    target.ValueList.Add(null);
                    break;


                case 8:

                    target.ValueList.Add(ResolveLabel(campaign.Owner_Id, sConnString));
                    break;


                case 10:

                    target.ValueList.Add(campaign.Budget);
                    break;
                case 11:
                    string startDate = campaign.Start_Date;
                    if (startDate.Length == 0)
                    {

                        target.ValueList.Add(null);
                    }

                    else
                        target.ValueList.Add(ParseDateOrDefault(startDate));

                    break;


                case 12:

                    target.ValueList.Add(campaign.Description);
                    break;


                case 13:

                    target.ValueList.Add(campaign.Completion_Comment);
                    break;


                case 16:

                    target.ValueList.Add(campaign.ProgName);
                    break;


                case 17:

                    target.ValueList.Add(campaign.CampID);
                    break;


                case 18:

                    target.ValueList.Add(ParseDateOrDefault(campaign.Create_Date));
                    break;


                case 19:

                    target.ValueList.Add(ResolveLabel(campaign.Creator_Id, sConnString));
                    break;
                case 20:
                    if (campaign.Last_Modify_Date.Length == 0)
                    {

                        target.ValueList.Add(null);
                    }

                    else
                        target.ValueList.Add(ParseDateOrDefault(campaign.Last_Modify_Date));

                    break;


                case 22:

                    target.ValueList.Add(ResolveLabel(campaign.Updated_By_Id, sConnString));
                    break;
                case 23:
                    // StepId is set only for a positive Reason_Id, unlike opportunity column 23,
                    // which copies Reason_Id whatever its value.
                    if ((campaign.Reason_Id > 0))
                    {

                        target.StepId = campaign.Reason_Id;
                    }


                    target.ValueList.Add(null);
                    break;



                case 24:

                    target.ValueList.Add(FindOptionLabel(SYSITEM.CA_TYPE, campaign.CampType, sConnString));
                    break;
                case 28:
                    // Date columns 6, 11, 20 and 28 add null when empty, while Create_Date at
                    // column 18 is parsed without a check and gives DateTime.MinValue for empty
                    // text.
                    if (campaign.Last_Cal_Date.Length != 0)
                    {

                        target.ValueList.Add(ParseDateOrDefault(campaign.Last_Cal_Date));


                    }

                    else

                        target.ValueList.Add(null);
                    break;


                case 29:

                    target.ValueList.Add(campaign.Calculated_Won_Revenue);
                    break;


                case 30:

                    target.ValueList.Add(campaign.Calculated_InProgress_Revenue);
                    break;


                default:

                    target.ValueList.Add("");


                    break;

            }

        }

    }
}
