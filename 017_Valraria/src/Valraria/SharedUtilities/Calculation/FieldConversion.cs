/*
 * Caches, for each database, the field schema that formula evaluation works from, and copies
 * record values into a Client's basicFieldValues. The schema comes from a fixed list of built-in
 * fields (renamed where a customization string exists), user-defined fields read through
 * DetailDefs, fixed code-to-text tables and user display names. InitFieldNameHash or
 * RefreshFieldNameHash must run for a database before the lookup methods can find anything; until
 * then they return null or false, or echo the user id back. Every cache map is static, keyed first
 * by the string from getUniqueDatabaseId, and guarded by the single fieldCacheMutex. The
 * Copy...BasicFields methods append exactly one value per FieldItem in list order, so the
 * Copy...Extended and ReCopy methods can later overwrite values by the same index.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Evaluator;
using PostfixFormula;
using BridaTix;

namespace Valraria.SharedUtilities.Calculation
{
    /// <summary>
    /// Has only static members, so the caches and the mutex below are shared by every caller and
    /// every database connection in the process; the inner maps are separated only by the unique
    /// database id string.
    /// </summary>
    internal static class FieldConversion
    {
        
        /// <summary>
        /// Builds the key from the integer value of tableID, a bar and the upper-cased display
        /// name, which is the same shape of key that buildFieldNameHash stores, so "First Name" and
        /// "first name" find the same Field. Returns null when the name is absent. It also returns
        /// null when no schema has been built for uniqueDatabaseID (the indexer throws
        /// KeyNotFoundException, which the empty catch absorbs) and when fieldDisplayName is null.
        /// </summary>
        public static Field FieldNameToField(string fieldDisplayName, TableID tableID, string uniqueDatabaseID)
        {
            // The mutex is taken before the try so that every way out of the method, including a
            // swallowed exception, reaches exactly one ReleaseMutex. A Mutex is owned by the
            // thread that acquired it, so the release has to happen on this same thread.
            fieldCacheMutex.WaitOne();

            try
            {
                string hashKey = ((int)tableID).ToString()
                               + "|" + fieldDisplayName.ToUpperInvariant();

                if (fieldNameHash[uniqueDatabaseID].ContainsKey(hashKey))
                {
                    
                    Field mqldResult = fieldNameHash[uniqueDatabaseID][hashKey];

                    // Released here because this path returns early; the release at the bottom of
                    // the method is then skipped, so the mutex is released only once per WaitOne.
                    fieldCacheMutex.ReleaseMutex();
                    return mqldResult;
                }
            }
            catch // Don't really need to do anything here.
            {
            }

            fieldCacheMutex.ReleaseMutex(); // clean up before returning
            return null;
        }

        /// <summary>
        /// Looks a field up by the string that Field.numericKey() produced when the schema was
        /// built; both built-in and user-defined fields are stored under that key. Returns null
        /// when the key is absent or when the database has no schema yet.
        /// </summary>
        public static Field FieldNumericToField(string fieldNumeric, string uniqueDatabaseID)
        {
            fieldCacheMutex.WaitOne();

            try
            {
                if (fieldNumericHash[uniqueDatabaseID].ContainsKey(fieldNumeric))
                {
                    Field mqldResult = fieldNumericHash[uniqueDatabaseID][fieldNumeric];
                    fieldCacheMutex.ReleaseMutex();
                    return mqldResult;
                }
            }
            catch // Don't really need to do anything here.
            {
            }

            fieldCacheMutex.ReleaseMutex();
            return null;
        }

        /// <summary>
        /// Two-level lookup: first the system item, then the stored code. For example,
        /// SYSITEM.CS_PRIORITY with codeId 57902 gives "High", and SYSITEM.OP_STATUS with 4 gives
        /// "Lost". An unknown item or code yields null, and the Copy methods below store that null
        /// directly as the field value.
        /// </summary>
        public static string GetSystemUDFDesc(SYSITEM sysFieldId, int codeId, string uniqueDatabaseID)
        {
            fieldCacheMutex.WaitOne();

            try
            {
                if (systemUdfItemDescHash[uniqueDatabaseID].ContainsKey(sysFieldId) &&
                    systemUdfItemDescHash[uniqueDatabaseID][sysFieldId].ContainsKey(codeId))
                {
                    string retString = systemUdfItemDescHash[uniqueDatabaseID][sysFieldId][codeId];
                    fieldCacheMutex.ReleaseMutex();
                    return retString;
                }
            }
            catch // Don't really need to do anything here.
            {
            }

            fieldCacheMutex.ReleaseMutex();
            return null;
        }

        /// <summary>
        /// Unlike the other lookups, a miss does not give null: the id itself is returned, so an
        /// unresolved creator or owner still shows up as its raw id.
        /// </summary>
        public static string GetUserNameFromID(string sUserID, string uniqueDatabaseID)
        {
            // Preset to the input so that a missing database entry, a missing id or a swallowed
            // exception all fall through to returning the id unchanged.
            string ret = sUserID;

            fieldCacheMutex.WaitOne();

            try
            {
                if (userNameHash[uniqueDatabaseID].ContainsKey(sUserID))
                {
                    ret = userNameHash[uniqueDatabaseID][sUserID];
                }
            }
            catch
            {
            }

            fieldCacheMutex.ReleaseMutex();
            return ret;
        }

        /// <summary>
        /// The key is the typeIDKey() of a user-defined field. Only fields read from DetailDefs in
        /// buildFieldNameHash are put into this map, so a built-in field from getFieldsRaw is never
        /// found here.
        /// </summary>
        public static Field FieldTypeIDToField(string fieldTypeID, string uniqueDatabaseID)
        {
            fieldCacheMutex.WaitOne();

            try
            {
                if (fieldTypeIDHash[uniqueDatabaseID].ContainsKey(fieldTypeID))
                {
                    Field mqldResult = fieldTypeIDHash[uniqueDatabaseID][fieldTypeID];
                    fieldCacheMutex.ReleaseMutex();
                    return mqldResult;
                }
            }
            catch // Don't really need to do anything here.
            {
            }

            fieldCacheMutex.ReleaseMutex();
            return null;
        }

        /// <summary>
        /// Takes no lock itself; FieldNameToField acquires and releases the mutex around its own
        /// lookup. On false, numericString keeps whatever value the caller passed in.
        /// </summary>
        public static bool FieldNameToNumericString(string fieldDisplayName, TableID tableID, string uniqueDatabaseID, ref string numericString)
        {
            Field MFld = FieldNameToField(fieldDisplayName, tableID, uniqueDatabaseID);
            if (null == MFld) return false;

            numericString = MFld.numericKey();
            return true;
        }

        /// <summary>
        /// Writes the cached fieldDesc into fieldDisplayName; that is the customized name wherever
        /// buildFieldNameHash applied one. Only numericString and uniqueDatabaseID select the
        /// entry. On false, the ref argument is left unchanged.
        /// </summary>
        public static bool FieldNumericToName(ref string fieldDisplayName, TableID tableID, string numericString, string uniqueDatabaseID)
        {
            fieldCacheMutex.WaitOne();

            try
            {
                if (fieldNumericHash[uniqueDatabaseID].ContainsKey(numericString))
                {
                    fieldDisplayName = fieldNumericHash[uniqueDatabaseID][numericString].fieldDesc;
                    fieldCacheMutex.ReleaseMutex();
                    return true;
                }
            }
            catch // Don't really need to do anything here.
            {
            }

            fieldCacheMutex.ReleaseMutex();
            return false;
        }

        /// <summary>
        /// Parses through long and then casts to uint. Any text that long.Parse rejects (null,
        /// empty, non-digits, or a number beyond the long range) leaves the result at 0 rather than
        /// throwing.
        /// </summary>
        private static uint getIntFromString(string number)
        {
            uint uintVal = 0;
            try
            {
                long longVal = long.Parse(number);
                uintVal = (uint)longVal;
            }
            catch
            {
            }

            return uintVal;
        }

        /// <summary>
        /// Reads one of two text layouts. If the string starts with 'B', it fills only fieldTableID
        /// and fieldID. Otherwise it fills only fieldDataMachineID and fieldSequenceNumber. The two
        /// ref arguments that are not filled keep their incoming values. An empty string throws at
        /// the index read, because nothing here checks the length first.
        /// </summary>
        public static bool ParseNumericString(string fieldString, ref uint fieldDataMachineID, ref uint fieldSequenceNumber, ref uint fieldTableID, ref uint fieldID)
        {
            // Indexed form: the search for the separating space starts at index 2. For "B 12 34"
            // that space is at 4, so the table id is Substring(2, 2) = "12" and the field id is
            // Substring(5) = "34". A one-character "B" throws, because the start index 2 lies past
            // its end.
            if (fieldString[0] == 'B')
            {
                // special case indexed field
                int space = fieldString.IndexOf(' ', 2);
                // The second test requires at least one character after the space, so "B 12 " is
                // rejected rather than parsed into an empty field id.
                if ((space > 0) && (space + 1 < fieldString.Length))
                {
                    fieldTableID = getIntFromString(fieldString.Substring(2, space - 2));
                    fieldID = getIntFromString(fieldString.Substring(space + 1));
                    return true;
                }
            }
            else
            {
                // Plain form: for "1234 5678" the first space is at 4, giving machine id 1234 and
                // sequence number 5678. A leading space (index 0) fails the space > 0 test.
                int space = fieldString.IndexOf(' ');
                if ((space > 0) && (space + 1 < fieldString.Length))
                {
                    fieldDataMachineID = getIntFromString(fieldString.Substring(0, space));
                    fieldSequenceNumber = getIntFromString(fieldString.Substring(space + 1));
                    return true;
                }
            }
            // Reached when there is no usable space or nothing follows it. Numbers that fail to
            // parse still return true, with 0 from getIntFromString.
            return false;
        }
        
        /// <summary>
        /// Get a unique string to identify the database and the Valraria server (future use)
        /// </summary>
        /// <param name="loginString">Login string to be used to access the specific Valraria database</param>
        /// <param name="MaHost">an instance of the Valraria HOST object</param>
        /// <returns>a unique string to reference a database (or two connections to the same database) as in a cached set of data objects.</returns>
        public static string getUniqueDatabaseId(string loginString, MaHost MaHost)
        {
            // Falls back to the login string itself, so two logins to the same database share one
            // cache entry only when both the database and the server are reported.
            string retString = loginString;
            object resultDb;
            MaHost.GetConnectionDatabase(loginString, out resultDb);
            object resultDbServer;
            MaHost.GetConnectionDbServer(loginString, out resultDbServer);
            // The key has the form "<database>|<server>", built from the two out values. This key
            // indexes every per-database map in this class.
            if (resultDb != null && resultDbServer != null)
                retString = resultDb + "|" + resultDbServer;

            return retString;
        }

        /// <summary>
        /// Maps formatting flags to a field type: bit 256 means date, bit 512 means number, and a
        /// value below 256 means string. Examples: 257 gives FIELD_DATE, 512 gives FIELD_NUM and
        /// 100 gives FIELD_STR.
        /// </summary>
        private static TokenType StyleIDToTokenType(int styleID)
        {
            TokenType tt = TokenType.FIELD_UNKNOWN;
            // Tested first because a value with both bits, such as 768, would otherwise be caught
            // by the date test; here it becomes FIELD_STR.
            if ((styleID & (256 + 512)) == (256 + 512))
            {
                // special case when both number and currency formatting codes are set treat as a string field
                tt = TokenType.FIELD_STR;
            }
            else if ((styleID & 256) == 256)
            {
                tt = TokenType.FIELD_DATE;
            }
            else if ((styleID & 512) == 512)
            {
                tt = TokenType.FIELD_NUM;
            }
            else if (styleID < 256)
            {
                // It's a string field
                tt = TokenType.FIELD_STR;
            }
            // Anything of 256 or more with neither of the two bits set stays FIELD_UNKNOWN. For
            // example, 1024, the style used for folder rows in buildFieldNameHash, lands here.
            return tt;
        }

        /// <summary>
        /// Only the three field types known here have a return type; every other TokenType,
        /// including FIELD_UNKNOWN, maps to TYPE_UNKNOWN.
        /// </summary>
        public static ReturnType TokenTypeToReturnType(TokenType t)
        {
            ReturnType r = ReturnType.TYPE_UNKNOWN;
            if (t == TokenType.FIELD_STR)
            {
                r = ReturnType.TYPE_STRING;
            }
            else if (t == TokenType.FIELD_DATE)
            {
                r = ReturnType.TYPE_DATE;
            }
            else if (t == TokenType.FIELD_NUM)
            {
                r = ReturnType.TYPE_NUMERIC;
            }
            return r;
        }

        /// <summary>
        /// Builds the Resource_Id text for a customization string. For example, 300 gives
        /// "MxStr32|S|300|0|". The same format is used for the range bounds and for the lookup keys
        /// in buildFieldNameHash, so the keys match exactly.
        /// </summary>
        private static string StringResourceID(uint id)
        {
            return "MxStr32" + "|" + "S|" + id.ToString() + "|0|";
        }

        // Retrieves the numeric definition for a UDF
        public static Field GetUDFDefinition(uint dataMachineId, uint sequenceNumber, MaHost MaHost, String loginString)
        {
            // Stays null unless the DetailDefs select below finds a row, so callers must handle a
            // null result for an unknown machine id and sequence number pair.
            Field MFld = null;
            // The object is created through the host for this login. Clear resets any earlier
            // criteria before the two ids are set as the search values.
            DetailDefs objDetail = (DetailDefs)MaHost.CreateObject("DetailDefs", loginString);

            objDetail.Clear();
            objDetail.Data_Machine_Id = (int)dataMachineId;
            objDetail.Sequence_Number = (int)sequenceNumber;

            // EndSelect below runs whether or not a row was found, so the select is closed on both
            // paths.
            if (objDetail.Select(1))
            {
                TableID tableId = TableID.AB_TABLE;
                int client_type = objDetail.Client_Type;
                // Only exact client types pick a table: 256 gives campaign, 32 gives CS and 32768
                // gives opportunity. Every other value, including combined flags such as 33, keeps
                // AB_TABLE.
                if (client_type == 256)
                {
                    tableId = TableID.CAMPAIGN_TABLE;
                }
                else if (client_type == 32)
                {
                    tableId = TableID.CS_TABLE;
                }
                else if (client_type == 32768)
                {
                    tableId = TableID.OPP_TABLE;
                }

                MFld = new Field(tableId
                    , objDetail.Description);

                MFld.client_type = client_type;
                MFld.dataMachineID = dataMachineId;
                MFld.sequenceNumber = sequenceNumber;
                // The return type comes from the row's Style_Id through StyleIDToTokenType, so the
                // same 256/512 bit rules apply as for the cached fields.
                MFld.fieldReturnType = StyleIDToTokenType(objDetail.Style_Id);
                MFld.fullAccess = objDetail.Owner_Id;
            }

            // Free resources
            objDetail.EndSelect();

            return MFld;
        }

        /// <summary>
        /// Fills userNames with resource id → display name for resources whose Record_Type is 1.
        /// InitFieldNameHash passes in the per-database map, which it has just cleared or created.
        /// </summary>
        private static void buildUserNameHash(string loginString, MaHost MaHost, Dictionary<string, string> userNames)
        {
            Resources objResource = (Resources)MaHost.CreateObject("Resources", loginString);

            objResource.Clear();
            objResource.Record_Type = 1;
            if (objResource.Select(0))
            {
                do
                {
                    string resId = objResource.Resource_Id;
                    string resName = objResource.Name;

                    // When an id appears more than once, the first row read keeps its name and
                    // later rows are ignored; without this guard, Add would throw on the
                    // duplicate.
                    if (!userNames.ContainsKey(resId))
                    {
                        userNames.Add(resId, resName);
                    }
                }
                while (objResource.GetNext());
            }
        }

        /// <summary>
        /// Fills the four per-database maps in a fixed order. First come the built-in fields
        /// (renamed from customization strings), then the user-defined folders, the fixed code
        /// tables, and the user-defined fields. The unguarded Add calls require every map to start
        /// empty, which InitFieldNameHash ensures by clearing or creating them first. Any exception
        /// propagates to InitFieldNameHash's catch.
        /// </summary>
        private static void buildFieldNameHash(string loginString, MaHost MaHost, Dictionary<string, Field> fieldNames, Dictionary<string, Field> fieldNumeric, Dictionary<string, Field> fieldTypeID,
                                               Dictionary<SYSITEM, Dictionary<int, string>> systemUdfItemDesc)
        {
            // A fresh list is built on every call, so renaming entries below does not affect
            // another database's Field objects.
            List<Field> fields = getFieldsRaw();

            // try to build dictionary of audio field string resource values
            Dictionary<string, string> audioFieldDescResources = new Dictionary<string, string>();

            CustomizationString objCustString = (CustomizationString)MaHost.CreateObject("CustomizationString", loginString);

            objCustString.Clear();
            objCustString.SubFilterStart(false, false);
            // The four ranges bracket the customization numbers used in getFieldsRaw (299–357,
            // 6661–6691, 6741–6771 and 6820–6848), so only strings that can rename a built-in
            // field are read.
            objCustString.SetRange("Resource_Id", StringResourceID(299), StringResourceID(377));
            objCustString.SetRange("Resource_Id", StringResourceID(6661), StringResourceID(6711));
            objCustString.SetRange("Resource_Id", StringResourceID(6741), StringResourceID(6791));
            objCustString.SetRange("Resource_Id", StringResourceID(6820), StringResourceID(6868));
            objCustString.SubFilterEnd();

            if (objCustString.Select(0))
            {
                do
                {
                    // The first value read for a Resource_Id is kept; later duplicates are skipped
                    // rather than overwriting it.
                    if (!audioFieldDescResources.ContainsKey(objCustString.Resource_Id))
                    {
                        audioFieldDescResources.Add(objCustString.Resource_Id, objCustString.Value);
                    }

                }
                while (objCustString.GetNext());
            }
            objCustString.EndSelect();

            // proceed to use audio field desc resource values
            foreach (Field entry in fields)
            {

                // Valraria users have the ability to customize fields in Desktop using the Customize Interface dialog (Update->Interface).
                // In the above mentioned call, we retrieved the system level names for each field. We now check to see if there are any
                // customized field names and use those if they exist.

                string customizationStringId = StringResourceID(entry.fieldCustomizationID);

                // The key is built with the same StringResourceID format that was used for the
                // query ranges, so a stored customization is found by exact text match.
                if (audioFieldDescResources.ContainsKey(customizationStringId))
                {
                    string customizedName = audioFieldDescResources[customizationStringId];
                    // An empty customized string is ignored, and the field keeps its built-in
                    // name.
                    if (customizedName.Length > 0)
                    {
                        entry.fieldDesc = customizedName;
                    }
                }

                // The key is built after the rename, so FieldNameToField finds built-in fields by
                // their customized name and no longer by the built-in one.
                string hashKey = ((int)entry.fieldClientType).ToString()
                               + "|" + entry.fieldDesc.ToUpperInvariant();

                // Built-in fields are added before any user-defined field, so when a user-defined
                // field has the same table and name, the built-in field keeps the key.
                if (!fieldNames.ContainsKey(hashKey))
                {
                    fieldNames.Add(hashKey, entry);
                }
                // This Add has no ContainsKey guard, so numericKey values must be distinct across
                // getFieldsRaw; a duplicate would throw and end the build early.
                fieldNumeric.Add(entry.numericKey(), entry);
            }

            // Query db for user defined fields and add to hashtables
            DetailDefs objDetail = (DetailDefs)MaHost.CreateObject("DetailDefs", loginString);
            // Folder rows are keyed by their Type_Id. User-defined fields later find their folder
            // by matching their Code_Id against these keys.
            Dictionary<uint, Folder> uloadFolders = new Dictionary<uint,Folder>();
            objDetail.Clear();
            // Table 1 rows with Style_Id 1024 are read here as folders; StyleIDToTokenType would
            // give such a row FIELD_UNKNOWN.
            objDetail.Table_Id = 1;
            objDetail.Style_Id = 1024;
            if (objDetail.Select(0))
            {
                do
                {
                    // A folder's Type_Id is stored only once; the first row read wins.
                    if (!uloadFolders.ContainsKey((uint)objDetail.Type_Id))
                    {
                        uloadFolders.Add((uint)objDetail.Type_Id, new Folder((uint)objDetail.Type_Id, (uint)objDetail.Code_Id, (uint)objDetail.Client_Type, objDetail.Description));
                    }
                }
                while (objDetail.GetNext());
            }

            objDetail.EndSelect();

            // second pass to set parent folders.
            foreach (Folder folder in uloadFolders.Values)
            {
                // Parents are linked in a separate pass because a parent folder may be read after
                // its child. Only once the first loop is done does the dictionary hold every
                // folder. A parent id of 0, or one with no matching folder, leaves parentFolder
                // unset.
                if (folder.folderParentID != 0)
                {
                    if (uloadFolders.ContainsKey(folder.folderParentID))
                    {
                        folder.parentFolder = uloadFolders[folder.folderParentID];
                    }
                }
            }

            //Now get all system listing fields
            Dictionary<int, string> priorityDesc = new Dictionary<int, string>();
            // Fixed code-to-text table; GetSystemUDFDesc turns a stored code such as 57901 into
            // "Medium".
            priorityDesc.Add(57900 ,"Low");
            priorityDesc.Add(57901 ,"Medium");
            priorityDesc.Add(57902 ,"High");

            // Priority and severity share this one dictionary instance, so a change to it would
            // affect both lookups.
            systemUdfItemDesc.Add(SYSITEM.CS_PRIORITY, priorityDesc);
            systemUdfItemDesc.Add(SYSITEM.CS_SEVERITY, priorityDesc);

            Dictionary<int, string> tStatusDesc = new Dictionary<int, string>();
            // Territory status codes use gaps (0, 1, 101, 102, 201); any code not listed gives
            // null from GetSystemUDFDesc.
            tStatusDesc.Add(0, "Unassigned");
            tStatusDesc.Add(1, "Unaligned");
            tStatusDesc.Add(101, "Set by User");
            tStatusDesc.Add(102, "Set by Rule");
            tStatusDesc.Add(201, "Set by Manager");

            systemUdfItemDesc.Add(SYSITEM.AB_TERRITORY_STATUS, tStatusDesc);

            Dictionary<int, string> opStatusDesc = new Dictionary<int, string>();
            // Status 6, "Suspended", is also the value that CopyOppBasicFields treats specially
            // when it fills the close date.
            opStatusDesc.Add(0, "New");
            opStatusDesc.Add(1, "Updated");
            opStatusDesc.Add(2, "In Progress");
            opStatusDesc.Add(3, "Won");
            opStatusDesc.Add(4, "Lost");
            opStatusDesc.Add(5, "Abandoned");
            opStatusDesc.Add(6, "Suspended");

            // Each SYSITEM key can be added only once, which is why the target map must be empty
            // when this method runs.
            systemUdfItemDesc.Add(SYSITEM.OP_STATUS, opStatusDesc);

            Dictionary<int, string> caStatusDesc = new Dictionary<int, string>();
            caStatusDesc.Add(0, "New");
            caStatusDesc.Add(1, "Updated");
            caStatusDesc.Add(2, "In Progress");
            caStatusDesc.Add(3, "Completed");
            caStatusDesc.Add(4, "Completed with Failure");
            caStatusDesc.Add(5, "Abandoned");
            caStatusDesc.Add(6, "Suspended");
            caStatusDesc.Add(99, "Failed");

            systemUdfItemDesc.Add(SYSITEM.CA_STATUS, caStatusDesc);

            Dictionary<int, string> caTypeDesc = new Dictionary<int, string>();
            // Campaign type codes; for example, CopyCampaignBasicFields shows a CampType of 15 as
            // "Ongoing Automated Campaign".
            caTypeDesc.Add(10, "Fixed-Date Automated Campaign");
            caTypeDesc.Add(15, "Ongoing Automated Campaign");
            caTypeDesc.Add(20, "Automated Campaign from Web");
            caTypeDesc.Add(30, "Traditional Campaign");

            systemUdfItemDesc.Add(SYSITEM.CA_TYPE, caTypeDesc);
            
            // Search system udf definitions
            objDetail.Clear();
            // The same DetailDefs object is reused for a second query: Clear resets the folder
            // criteria before the user-defined field criteria are set.
            objDetail.Table_Id = 1;
            objDetail.SubFilterStart(false, false);
            objDetail.SetRange("Type_Id", 0, 57999);
            objDetail.Type_Id = 60030;
            objDetail.Type_Id = 60031;
            // Type ids 58850, 58852 and 58853 are selected here so that the loop below can give
            // them fixed email address names.
            objDetail.Type_Id = 58850;
            objDetail.Type_Id = 58852;
            objDetail.Type_Id = 58853;
            objDetail.Type_Id = 59900; //SYSMAT_CAS_LAM
            objDetail.Type_Id = 58851; // special ID used by audio to find email address list based templates
            objDetail.Type_Id = 60025; // call type
            objDetail.Type_Id = 60028; // call result
            objDetail.SubFilterEnd();
            
            if (objDetail.Select(0))
            {
                do
                {
                    // The same exact-match mapping as in GetUDFDefinition picks the Field's own
                    // table; combined flag values stay AB_TABLE.
                    int clientType = objDetail.Client_Type;
                    TableID tableId = TableID.AB_TABLE;
                    if (clientType == 256)
                    {
                        tableId = TableID.CAMPAIGN_TABLE;
                    }
                    else if (clientType == 32)
                    {
                        tableId = TableID.CS_TABLE;
                    }
                    else if (clientType == 32768)
                    {
                        tableId = TableID.OPP_TABLE;
                    }
                    
                    // A row is kept only when its client type is 7 or lower, or has the 0x100,
                    // 0x20 or 0x8000 bit set. For example, 5 and 32 are kept, while 64 is skipped
                    // entirely and never reaches any map.
                    if (clientType <= 7 || (clientType & 0x100) > 0 || (clientType & 0x20) > 0 ||
                        (clientType & 0x8000) > 0)
                    {
                        String description = objDetail.Description;
                        // These three type ids get fixed names in place of their stored
                        // Description, so they always match the same display names.
                        if (objDetail.Type_Id == 58850)
                        {
                            description = "Email Address";
                        }
                        else if (objDetail.Type_Id == 58852)
                        {
                            description = "Email Address 2";
                        }
                        else if (objDetail.Type_Id == 58853)
                        {
                            description = "Email Address 3";
                        }

                        uint codeId = (uint)objDetail.Code_Id;

                        // A Code_Id of 0 means no folder. Otherwise, when a folder with that
                        // Type_Id exists, the string from getFolderName() is put in front of the
                        // description, and that longer name becomes the name used for lookups.
                        if (codeId > 0 && uloadFolders.ContainsKey(codeId))
                        {
                            description = uloadFolders[codeId].getFolderName() + description;
                        }

                        Field entry = new Field(tableId, description);

                        entry.client_type = objDetail.Client_Type;
                        entry.dataMachineID = (uint)objDetail.Data_Machine_Id;
                        entry.sequenceNumber = (uint)objDetail.Sequence_Number;
                        // Cast to ushort; the selected type ids, up to 60031, fit within its 65535
                        // limit.
                        entry.typeID = (ushort)objDetail.Type_Id;
                        entry.styleID = (uint) objDetail.Style_Id;
                        entry.fieldReturnType = StyleIDToTokenType(objDetail.Style_Id);
                        entry.fullAccess = objDetail.Owner_Id;
                        string numKey = entry.numericKey();
                        // Here, unlike for built-in fields, a duplicate numeric key is skipped, so
                        // the first field read keeps it.
                        if (!fieldNumeric.ContainsKey(numKey))
                        {
                            fieldNumeric.Add(numKey, entry);
                        }

                        string typeIDKey = entry.typeIDKey();
                        // The first field with a given typeIDKey wins, and this map holds only
                        // user-defined fields.
                        if (!fieldTypeID.ContainsKey(typeIDKey))
                        {
                            fieldTypeID.Add(typeIDKey, entry);
                        }

                        // One user-defined field can be put under up to four table keys in the
                        // name map, so the same Field object can be found by name from each table
                        // whose flag it carries.
                        for (int i = 0; i < 4; i++)
                        {
                            TableID tableIdLoop = TableID.AB_TABLE;
                            if (i == 1)
                            {
                                tableIdLoop = TableID.CAMPAIGN_TABLE;
                            }
                            else if (i == 2)
                            {
                                tableIdLoop = TableID.CS_TABLE;
                            }
                            else if (i == 3)
                            {
                                tableIdLoop = TableID.OPP_TABLE;
                            }

                            bool shouldIncludeInBasicFieldHash = false;
                            if (tableIdLoop == TableID.AB_TABLE)
                            {
                                // The AB table accepts any of the three low bits, so client types
                                // 1 through 7 all make the field visible by name from AB_TABLE.
                                shouldIncludeInBasicFieldHash = ((clientType & 0x01) > 0 ||
                                                                 (clientType & 0x02) > 0 ||
                                                                 (clientType & 0x04) > 0);
                            }
                            else
                            {
                                // The other tables AND the client type with the TableID's own
                                // integer value, so a field is listed there only when that value
                                // shares a bit with the client type.
                                shouldIncludeInBasicFieldHash = ((clientType & ((int)tableIdLoop)) > 0);
                            }
                            if (shouldIncludeInBasicFieldHash)
                            {
                                
                                // The same key shape as FieldNameToField builds: the table
                                // integer, a bar and the upper-cased name, here the name after any
                                // folder prefix.
                                string fieldKey = ((int)tableIdLoop).ToString()
                                                + "|" + entry.fieldDesc.ToUpperInvariant();
                                // Built-in fields were added earlier, so a user-defined field
                                // whose name matches a built-in one in the same table cannot
                                // replace it in this map.
                                if (!fieldNames.ContainsKey(fieldKey))
                                {
                                    fieldNames.Add(fieldKey, entry);
                                }
                            }
                        }

                    }
                }
                while (objDetail.GetNext());
            }

            // Free resources
            objDetail.EndSelect();
        }

        /// <summary>
        /// Forces the schema maps to be rebuilt even inside the 30-second window; user names still
        /// follow their own 15-minute rule.
        /// </summary>
        public static void RefreshFieldNameHash(string loginString, MaHost MaHost)
        {
            InitFieldNameHash(loginString, MaHost, true);
        }

        /// <summary>
        /// Normal entry point: it rebuilds only what is missing or stale, so it can be called
        /// before each use without re-querying every time.
        /// </summary>
        public static void InitFieldNameHash(string loginString, MaHost MaHost)
        {
            InitFieldNameHash(loginString, MaHost, false);
        }

        /// <summary>
        /// The whole check-and-build runs while holding fieldCacheMutex, so lookups on other
        /// threads wait until the database queries finish and never see half-cleared maps.
        /// </summary>
        private static void InitFieldNameHash(string loginString, MaHost MaHost, bool forceRefresh)
        {
            fieldCacheMutex.WaitOne();

            try
            {
                // The top-level maps are created on first use; each one then holds one inner map
                // per database id.
                if (fieldNameHash == null)
                {
                    fieldNameHash =
                        new Dictionary<string, Dictionary<string, Field>>();
                }
                if (fieldNumericHash == null)
                {
                    fieldNumericHash =
                        new Dictionary<string, Dictionary<string, Field>>();
                }
                if (fieldTypeIDHash == null)
                {
                    fieldTypeIDHash =
                        new Dictionary<string, Dictionary<string, Field>>();
                }
                if (systemUdfItemDescHash == null)
                {
                    systemUdfItemDescHash =
                        new Dictionary<string, Dictionary<SYSITEM, Dictionary<int, string>>>();
                }
                if (databaseUpdateRecord == null)
                {
                    databaseUpdateRecord =
                        new Dictionary<string, DateTime>();
                }

                // create user hash
                if (userNameHash == null)
                {
                    userNameHash =
                        new Dictionary<string, Dictionary<string, string>>();
                }
                if (userDatabaseUpdateRecord == null)
                {
                    userDatabaseUpdateRecord =
                        new Dictionary<string, DateTime>();
                }

                string uniqueDatabaseID = getUniqueDatabaseId(loginString, MaHost);
                
                // One timestamp is used both for the staleness checks and as the new refresh time,
                // so both caches refreshed in this call record the same moment.
                DateTime now = DateTime.Now;

                bool refreshSchema = true;
                bool refreshUserNames = true;

                // refresh the fields if we haven't done so in the last 30 seconds
                if (databaseUpdateRecord.ContainsKey(uniqueDatabaseID))
                {
                    DateTime then = databaseUpdateRecord[uniqueDatabaseID];
                    // Refreshes when forced or when more than 30 seconds have passed. For example,
                    // with a last refresh at 10:00:00, a call at 10:00:29 reuses the maps and a
                    // call at 10:00:31 rebuilds them; at exactly 10:00:30, CompareTo returns 0 and
                    // nothing is rebuilt.
                    if (forceRefresh || 0 < now.CompareTo(then.AddSeconds(30)))
                    {
                        // The inner maps are cleared in place rather than replaced, so the same
                        // dictionary instances are refilled by buildFieldNameHash.
                        if (fieldNameHash.ContainsKey(uniqueDatabaseID))
                            fieldNameHash[uniqueDatabaseID].Clear();

                        if (fieldNumericHash.ContainsKey(uniqueDatabaseID))
                            fieldNumericHash[uniqueDatabaseID].Clear();

                        if (fieldTypeIDHash.ContainsKey(uniqueDatabaseID))
                            fieldTypeIDHash[uniqueDatabaseID].Clear();

                        if (systemUdfItemDescHash.ContainsKey(uniqueDatabaseID))
                            systemUdfItemDescHash[uniqueDatabaseID].Clear();
                    }
                    else
                    {
                        refreshSchema = false;
                    }

                    
                }

                if (userDatabaseUpdateRecord.ContainsKey(uniqueDatabaseID))
                {
                    DateTime then = userDatabaseUpdateRecord[uniqueDatabaseID];
                    // User names use a longer 15-minute window, and forceRefresh is not checked
                    // here.
                    if (0 < now.CompareTo(then.AddMinutes(15)))
                    {
                        if (userNameHash.ContainsKey(uniqueDatabaseID))
                            userNameHash[uniqueDatabaseID].Clear();
                    }
                    else
                    {
                        refreshUserNames = false;
                    }
                }

                // create a hash for this database if we haven't
                if (!fieldNameHash.ContainsKey(uniqueDatabaseID))
                {
                    // A database seen for the first time, or one with any inner map missing, is
                    // always rebuilt, whatever its timestamps say.
                    refreshSchema = true;
                    fieldNameHash.Add(uniqueDatabaseID, new Dictionary<string, Field>());
                }
                if (!fieldNumericHash.ContainsKey(uniqueDatabaseID))
                {
                    refreshSchema = true;
                    fieldNumericHash.Add(uniqueDatabaseID, new Dictionary<string, Field>());
                }
                if (!fieldTypeIDHash.ContainsKey(uniqueDatabaseID))
                {
                    refreshSchema = true;
                    fieldTypeIDHash.Add(uniqueDatabaseID, new Dictionary<string, Field>());
                }
                if (!systemUdfItemDescHash.ContainsKey(uniqueDatabaseID))
                {
                    refreshSchema = true;
                    systemUdfItemDescHash.Add(uniqueDatabaseID, new Dictionary<SYSITEM, Dictionary<int, string>>());
                }
                if (!userNameHash.ContainsKey(uniqueDatabaseID))
                {
                    refreshUserNames = true;
                    userNameHash.Add(uniqueDatabaseID, new Dictionary<string, string>());
                }
                
                // refresh the hashes as necessary
                if (refreshSchema)
                {
                    // The time is recorded before the build, so a build that throws is not tried
                    // again until the 30-second window passes or a refresh is forced.
                    if (databaseUpdateRecord.ContainsKey(uniqueDatabaseID))
                        databaseUpdateRecord.Remove(uniqueDatabaseID);

                    databaseUpdateRecord.Add(uniqueDatabaseID, now);
                    
                    // Passes the per-database inner maps, so buildFieldNameHash fills exactly the
                    // maps that the lookups read.
                    buildFieldNameHash(loginString, MaHost, fieldNameHash[uniqueDatabaseID],
                                       fieldNumericHash[uniqueDatabaseID],
                                       fieldTypeIDHash[uniqueDatabaseID],
                                       systemUdfItemDescHash[uniqueDatabaseID]);
                }
                if (refreshUserNames)
                {
                    if (userDatabaseUpdateRecord.ContainsKey(uniqueDatabaseID))
                        userDatabaseUpdateRecord.Remove(uniqueDatabaseID);

                    userDatabaseUpdateRecord.Add(uniqueDatabaseID, now);

                    // The timestamp was set just before this call, following the same order as the
                    // schema refresh.
                    buildUserNameHash(loginString, MaHost, userNameHash[uniqueDatabaseID]);
                }
            }
            catch
            {
                // Don't really need to do anything here.
            }

            // The single release for the WaitOne at the top; the catch above swallows every
            // exception, so this line is always reached.
            fieldCacheMutex.ReleaseMutex();
        }

        /// <summary>
        /// Returns the built-in fields of the four tables. Each one gets its default name and value
        /// type here, and buildFieldNameHash may rename it from a customization string.
        /// </summary>
        private static List<Field> getFieldsRaw()
        {
            List<Field> fields = new List<Field>();

            //system name for fields
            fields.Add(new Field(TableID.AB_TABLE, 1, "Mr/Ms", TokenType.FIELD_STR, 299));
            // The last argument is the customization number; for these address-book fields it
            // falls within the 299–377 range that buildFieldNameHash queries.
            fields.Add(new Field(TableID.AB_TABLE, 2, "First Name", TokenType.FIELD_STR, 300));
            fields.Add(new Field(TableID.AB_TABLE, 3, "Middle Name", TokenType.FIELD_STR, 301));
            fields.Add(new Field(TableID.AB_TABLE, 4, "Last Name", TokenType.FIELD_STR, 302));
            fields.Add(new Field(TableID.AB_TABLE, 5, "Position", TokenType.FIELD_STR, 303));
            fields.Add(new Field(TableID.AB_TABLE, 6, "Salutation", TokenType.FIELD_STR, 304));
            fields.Add(new Field(TableID.AB_TABLE, 7, "Company", TokenType.FIELD_STR, 305));
            fields.Add(new Field(TableID.AB_TABLE, 8, "Department", TokenType.FIELD_STR, 306));
            fields.Add(new Field(TableID.AB_TABLE, 9, "Division", TokenType.FIELD_STR, 307));
            fields.Add(new Field(TableID.AB_TABLE, 10, "Address Line 1", TokenType.FIELD_STR, 308));
            fields.Add(new Field(TableID.AB_TABLE, 11, "Address Line 2", TokenType.FIELD_STR, 309));
            fields.Add(new Field(TableID.AB_TABLE, 12, "City", TokenType.FIELD_STR, 310));
            fields.Add(new Field(TableID.AB_TABLE, 13, "State / Province", TokenType.FIELD_STR, 311));
            fields.Add(new Field(TableID.AB_TABLE, 14, "Zip / Postal Code", TokenType.FIELD_STR, 312));
            fields.Add(new Field(TableID.AB_TABLE, 15, "Country", TokenType.FIELD_STR, 313));
            fields.Add(new Field(TableID.AB_TABLE, 16, "Phone 1", TokenType.FIELD_STR, 314));
            fields.Add(new Field(TableID.AB_TABLE, 17, "Phone 1 Extension", TokenType.FIELD_STR, 315));
            fields.Add(new Field(TableID.AB_TABLE, 18, "Phone 2", TokenType.FIELD_STR, 316));
            fields.Add(new Field(TableID.AB_TABLE, 19, "Phone 2 Extension", TokenType.FIELD_STR, 317));
            fields.Add(new Field(TableID.AB_TABLE, 20, "Phone 3", TokenType.FIELD_STR, 318));
            fields.Add(new Field(TableID.AB_TABLE, 21, "Phone 3 Extension", TokenType.FIELD_STR, 319));
            fields.Add(new Field(TableID.AB_TABLE, 22, "Phone 4", TokenType.FIELD_STR, 320));
            fields.Add(new Field(TableID.AB_TABLE, 23, "Phone 4 Extension", TokenType.FIELD_STR, 321));
            fields.Add(new Field(TableID.AB_TABLE, 27, "IDentification", TokenType.FIELD_STR, 322));
            fields.Add(new Field(TableID.AB_TABLE, 29, "Name", TokenType.FIELD_STR, 324));
            fields.Add(new Field(TableID.AB_TABLE, 33, "Receives Mail", TokenType.FIELD_NUM, 328));
            fields.Add(new Field(TableID.AB_TABLE, 35, "Contact Number", TokenType.FIELD_NUM, 330));
            fields.Add(new Field(TableID.AB_TABLE, 36, "RecType", TokenType.FIELD_STR, 331));
            fields.Add(new Field(TableID.AB_TABLE, 38, "Entry Type", TokenType.FIELD_STR, 333));
            fields.Add(new Field(TableID.AB_TABLE, 39, "Creator", TokenType.FIELD_STR, 334));
            fields.Add(new Field(TableID.AB_TABLE, 40, "Creation Date", TokenType.FIELD_DATE, 335));
            fields.Add(new Field(TableID.AB_TABLE, 42, "Last Modified Date", TokenType.FIELD_DATE, 337));
            fields.Add(new Field(TableID.AB_TABLE, 45, "Modified by", TokenType.FIELD_STR, 340));
            fields.Add(new Field(TableID.AB_TABLE, 46, "Reports To", TokenType.FIELD_STR, 341));            
            fields.Add(new Field(TableID.AB_TABLE, 47, "Account Manager", TokenType.FIELD_STR, 342));
            fields.Add(new Field(TableID.AB_TABLE, 50, "Phone 1 Description", TokenType.FIELD_STR, 345));
            fields.Add(new Field(TableID.AB_TABLE, 51, "Phone 2 Description", TokenType.FIELD_STR, 346));
            fields.Add(new Field(TableID.AB_TABLE, 52, "Phone 3 Description", TokenType.FIELD_STR, 347));
            fields.Add(new Field(TableID.AB_TABLE, 53, "Phone 4 Description", TokenType.FIELD_STR, 348));
            fields.Add(new Field(TableID.AB_TABLE, 54, "Email Description", TokenType.FIELD_STR, 349));
            fields.Add(new Field(TableID.AB_TABLE, 55, "Email Description 2", TokenType.FIELD_STR, 350));
            fields.Add(new Field(TableID.AB_TABLE, 56, "Email Description 3", TokenType.FIELD_STR, 351));
            fields.Add(new Field(TableID.AB_TABLE, 58, "Sales Lead", TokenType.FIELD_STR, 353));
            fields.Add(new Field(TableID.AB_TABLE, 61, "Territory Status", TokenType.FIELD_STR, 356));
            fields.Add(new Field(TableID.AB_TABLE, 62, "Territory", TokenType.FIELD_STR, 357));
            
            //system name for Opp fields
            fields.Add(new Field(TableID.OPP_TABLE, 1, "Status", TokenType.FIELD_STR, 6661));
            // Opportunity entries use customization numbers from 6661 up, which lie within the
            // 6661–6711 query range.
            fields.Add(new Field(TableID.OPP_TABLE, 2, "Company/Individual", TokenType.FIELD_STR, 6662));
            fields.Add(new Field(TableID.OPP_TABLE, 3, "Objective", TokenType.FIELD_STR, 6663));
            fields.Add(new Field(TableID.OPP_TABLE, 5, "Revenue", TokenType.FIELD_NUM, 6665));
            fields.Add(new Field(TableID.OPP_TABLE, 6, "Close Date", TokenType.FIELD_DATE, 6666));
            fields.Add(new Field(TableID.OPP_TABLE, 7, "Team Name", TokenType.FIELD_STR, 6667));
            fields.Add(new Field(TableID.OPP_TABLE, 8, "Opportunity Leader", TokenType.FIELD_STR, 6668));
            fields.Add(new Field(TableID.OPP_TABLE, 9, "Probability Closing", TokenType.FIELD_NUM, 6669));
            fields.Add(new Field(TableID.OPP_TABLE, 10, "Cost", TokenType.FIELD_NUM, 6670));
            fields.Add(new Field(TableID.OPP_TABLE, 11, "Start Date", TokenType.FIELD_DATE, 6671));
            fields.Add(new Field(TableID.OPP_TABLE, 12, "Description", TokenType.FIELD_STR, 6672));
            fields.Add(new Field(TableID.OPP_TABLE, 13, "Completion Comment", TokenType.FIELD_STR, 6673));
            fields.Add(new Field(TableID.OPP_TABLE, 14, "Projected Close Date", TokenType.FIELD_DATE, 6674));
            fields.Add(new Field(TableID.OPP_TABLE, 15, "User Close Date", TokenType.FIELD_DATE, 6675));
            fields.Add(new Field(TableID.OPP_TABLE, 16, "Strategy", TokenType.FIELD_STR, 6668)); //This one appears to be unused by any UI component ????
            fields.Add(new Field(TableID.OPP_TABLE, 17, "IDentification", TokenType.FIELD_STR, 6677));
            fields.Add(new Field(TableID.OPP_TABLE, 18, "Creation Date", TokenType.FIELD_DATE, 6678)); // Originally "Create_Date"
            fields.Add(new Field(TableID.OPP_TABLE, 19, "Creator", TokenType.FIELD_STR, 6679));
            fields.Add(new Field(TableID.OPP_TABLE, 20, "Last Modified Date", TokenType.FIELD_DATE, 6680));
            fields.Add(new Field(TableID.OPP_TABLE, 22, "Modified by", TokenType.FIELD_STR, 6682));
            fields.Add(new Field(TableID.OPP_TABLE, 23, "Completion Reason", TokenType.FIELD_STR, 6683));
            fields.Add(new Field(TableID.OPP_TABLE, 25, "Contact Name", TokenType.FIELD_STR, 6685));
            fields.Add(new Field(TableID.OPP_TABLE, 26, "Next Action", TokenType.FIELD_STR, 6686));
            fields.Add(new Field(TableID.OPP_TABLE, 29, "Corporate Revenue", TokenType.FIELD_NUM, 6689));
            fields.Add(new Field(TableID.OPP_TABLE, 30, "Currency", TokenType.FIELD_STR, 6690));
            fields.Add(new Field(TableID.OPP_TABLE, 31, "Currency Code", TokenType.FIELD_STR, 6691));

            //system name for CS Tab fields
            fields.Add(new Field(TableID.CS_TABLE, 1, "Case Number", TokenType.FIELD_STR, 6741));
            // Case entries use customization numbers from 6741 up, which lie within the 6741–6791
            // query range.
            fields.Add(new Field(TableID.CS_TABLE, 2, "Company/Individual", TokenType.FIELD_STR, 6742));
            fields.Add(new Field(TableID.CS_TABLE, 3, "Contact Name", TokenType.FIELD_STR, 6743));
            fields.Add(new Field(TableID.CS_TABLE, 4, "Assigned To", TokenType.FIELD_STR, 6744));
            fields.Add(new Field(TableID.CS_TABLE, 5, "Follow-up Deadline", TokenType.FIELD_DATE, 6745));
            fields.Add(new Field(TableID.CS_TABLE, 6, "Status", TokenType.FIELD_STR, 6746));
            fields.Add(new Field(TableID.CS_TABLE, 7, "Priority", TokenType.FIELD_STR, 6747));
            fields.Add(new Field(TableID.CS_TABLE, 8, "Severity", TokenType.FIELD_STR, 6748));
            fields.Add(new Field(TableID.CS_TABLE, 10, "Creation Date", TokenType.FIELD_DATE, 6750));
            fields.Add(new Field(TableID.CS_TABLE, 11, "Created By", TokenType.FIELD_STR, 6751));
            fields.Add(new Field(TableID.CS_TABLE, 12, "Case Reason", TokenType.FIELD_STR, 6752));
            fields.Add(new Field(TableID.CS_TABLE, 13, "Case Origin", TokenType.FIELD_STR, 6753));
            fields.Add(new Field(TableID.CS_TABLE, 15, "Subject", TokenType.FIELD_STR, 6755));
            fields.Add(new Field(TableID.CS_TABLE, 16, "Description", TokenType.FIELD_STR, 6756));
            fields.Add(new Field(TableID.CS_TABLE, 18, "Case Fee", TokenType.FIELD_NUM, 6758));
            fields.Add(new Field(TableID.CS_TABLE, 19, "Billing Type", TokenType.FIELD_STR, 6759));
            fields.Add(new Field(TableID.CS_TABLE, 20, "Case Type", TokenType.FIELD_STR, 6760));
            fields.Add(new Field(TableID.CS_TABLE, 21, "Queue", TokenType.FIELD_STR, 6761));
            fields.Add(new Field(TableID.CS_TABLE, 22, "Article #", TokenType.FIELD_STR, 6762));
            fields.Add(new Field(TableID.CS_TABLE, 23, "Last Modified Date", TokenType.FIELD_DATE, 6763));
            fields.Add(new Field(TableID.CS_TABLE, 24, "Modified By", TokenType.FIELD_STR, 6764));
            fields.Add(new Field(TableID.CS_TABLE, 25, "Resolution Date", TokenType.FIELD_DATE, 6765));
            fields.Add(new Field(TableID.CS_TABLE, 26, "Resolved By", TokenType.FIELD_STR, 6766));
            fields.Add(new Field(TableID.CS_TABLE, 27, "Case Owner", TokenType.FIELD_STR, 6767));
            fields.Add(new Field(TableID.CS_TABLE, 28, "Billing Rate", TokenType.FIELD_NUM, 6768));
            fields.Add(new Field(TableID.CS_TABLE, 29, "Billable Time", TokenType.FIELD_NUM, 6769));
            fields.Add(new Field(TableID.CS_TABLE, 31, "Case Id", TokenType.FIELD_STR, 6771));

            // Campaign fields
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 1, "Status", TokenType.FIELD_STR, 6820));
            // Campaign entries use customization numbers from 6820 up, which lie within the
            // 6820–6868 query range.
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 2, "Name", TokenType.FIELD_STR, 6821));
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 5, "Revenue", TokenType.FIELD_NUM, 6824));
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 6, "Completion Date", TokenType.FIELD_DATE, 6825));
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 7, "Team Name", TokenType.FIELD_STR, 6826));
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 8, "Campaign Leader", TokenType.FIELD_STR, 6827));
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 10, "Budget", TokenType.FIELD_NUM, 6829));
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 11, "Start Date", TokenType.FIELD_DATE, 6830));
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 12, "Description", TokenType.FIELD_STR, 6831));
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 13, "Completion Comment", TokenType.FIELD_STR, 6832));
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 16, "Template", TokenType.FIELD_STR, 6835));
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 17, "IDentification", TokenType.FIELD_STR, 6836));
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 18, "Creation Date", TokenType.FIELD_DATE, 6837));
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 19, "Creator", TokenType.FIELD_STR, 6838));
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 20, "Last Modified Date", TokenType.FIELD_DATE, 6839));
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 22, "Modified by", TokenType.FIELD_STR, 6841));
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 23, "Completion Reason", TokenType.FIELD_STR, 6842));
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 24, "Type", TokenType.FIELD_STR, 6843));
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 28, "As of Date", TokenType.FIELD_DATE, 6846));
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 29, "Revenue Won", TokenType.FIELD_NUM, 6847));
            fields.Add(new Field(TableID.CAMPAIGN_TABLE, 30, "In Progress Revenue", TokenType.FIELD_NUM, 6848));

            // The order of the list matters for names: when two entries share a table key and a
            // name, the earlier one keeps the name map entry.
            return fields;
        }

        /// <summary>
        /// Parses with DateTime.Parse under the current culture. Unparsable text, including an
        /// empty string or null, gives the default DateTime (year 1) rather than an exception.
        /// </summary>
        public static DateTime DateFromString(string inputDate)
        {

            DateTime retValue;
            try
            {
                retValue = DateTime.Parse(inputDate);
            }
            catch
            {
                // The default DateTime is the value used for a failed parse; callers that need
                // null for an empty date check Length before calling.
                retValue = new DateTime();
            }
            return retValue;
        }

        /// <summary>
        /// Correct the fields from AB_TABLE (those which don't have dynamic content).
        /// </summary>
        /// <param name="client">Client to populate.</param>
        /// <param name="fields">Field list from the client prefetch.</param>
        public static void CopyClientExtendedFieldsAb(Evaluator.Client client, List<FieldItem> fields)
        {
            // Overwrites values by position, so it must run after CopyClientBasicFields has
            // appended one value per FieldItem from this same list; an index past the end would
            // throw. The reports-to and territory slots get the names the client object holds at
            // that time.
            int fieldNumber = 0;
            foreach (FieldItem f in fields)
            {
                switch (f.sequenceOrFieldId)
                {
                    case ((int)FIELD_ID.AB_REPORTS_TO_NAME):
                        // The basic copy left only a placeholder at this position; the resolved
                        // name is written into it here.
                        client.basicFieldValues[fieldNumber] = client.reportsToName;
                        break;
                    case ((int)FIELD_ID.AB_TERRITORY):
                        client.basicFieldValues[fieldNumber] = client.territoryName;
                        break;
                }

                fieldNumber++;
            }

        }

        /// <summary>
        /// Fills the opportunity slots that CopyOppBasicFields left as null, using the team,
        /// strategy, contact and reason names held on the client. It must run after that method
        /// with the same field list.
        /// </summary>
        public static void CopyClientExtendedFieldsOpp(Evaluator.Client client, List<FieldItem> fields)
        {
            int fieldNumber = 0;
            foreach (FieldItem f in fields)
            {
                switch (f.sequenceOrFieldId)
                {
                    case ((int)FIELD_ID.OPP_TEAM_NAME):
                        client.basicFieldValues[fieldNumber] = client.teamName;
                        break;
                    case ((int)FIELD_ID.OPP_STRATEGY):
                        client.basicFieldValues[fieldNumber] = client.strategyName;
                        break;
                    case ((int)FIELD_ID.OPP_CONTACT_NAME):
                        client.basicFieldValues[fieldNumber] = client.contactName;
                        break;
                    case ((int)FIELD_ID.OPP_COMPLETION_REASON):
                        client.basicFieldValues[fieldNumber] = client.reasonName;
                        break;
                }

                fieldNumber++;
            }

        }
        
        /// <summary>
        /// Fills the campaign team and completion-reason slots that CopyCampaignBasicFields left as
        /// null, matching positions through the same field list.
        /// </summary>
        public static void CopyClientExtendedFieldsCampaign(Evaluator.Client client, List<FieldItem> fields)
        {
            int fieldNumber = 0;
            foreach (FieldItem f in fields)
            {
                switch (f.sequenceOrFieldId)
                {
                    case ((int)FIELD_ID.CA_TEAM_NAME):
                        client.basicFieldValues[fieldNumber] = client.teamName;
                        break;
                    case ((int)FIELD_ID.CA_COMPLETION_REASON):
                        client.basicFieldValues[fieldNumber] = client.reasonName;
                        break;
                }

                fieldNumber++;
            }

        }

        /// <summary>
        /// Appends exactly one value per FieldItem, including the default case. That keeps
        /// basicFieldValues.Count equal to the index of the current field, which the address
        /// branches and the later by-index methods rely on. Some cases only record an id on the
        /// client and append a placeholder.
        /// </summary>
        public static void CopyClientBasicFields(Client client, Clients maClient, List<FieldItem> fields, string uniqueDatabaseId)
        {
            Client parentClient = client.parent;

            // table id encoded in record type
            bool clientIsAbTable       = maClient.Record_Type.Length > 0 && maClient.Record_Type[0] == '1';
            // The record type's first character picks the kind of row: '1', '2' or '3'. The
            // contacts test also requires at least two characters.
            bool clientIsEmailTable    = maClient.Record_Type.Length > 0 && maClient.Record_Type[0] == '2';
            bool clientIsContactsTable = maClient.Record_Type.Length > 1 && maClient.Record_Type[0] == '3';
            // An address child is a contacts row with Address_Id 0 whose parent client has the
            // same client id; such a row takes its address from the parent's values instead of its
            // own.
            bool clientIsAddressesChild = clientIsContactsTable && maClient.Address_Id == 0 && parentClient != null && parentClient.m_clientID == maClient.Client_Id;

            foreach (PostfixFormula.FieldItem f in fields)
            {
                switch (f.sequenceOrFieldId)
                {
                    case ((int)FIELD_ID.AB_SALUTATION):
                        if (clientIsContactsTable || clientIsEmailTable)
                        {
                            // The personal name parts are taken only from contacts or email rows;
                            // other rows get an empty string in this slot.
                            client.basicFieldValues.Add(maClient.Mr_Ms);
                        }
                        else
                        {
                            client.basicFieldValues.Add("");
                        }
                        break;

                    case ((int)FIELD_ID.AB_FIRST_NAME):
                        if (clientIsContactsTable || clientIsEmailTable)
                        {
                            client.basicFieldValues.Add(maClient.First_Name);
                        }
                        else
                        {
                            client.basicFieldValues.Add("");
                        }
                        break;
                    case ((int)FIELD_ID.AB_MIDDLE_NAME):
                        if (clientIsContactsTable || clientIsEmailTable)
                        {
                            client.basicFieldValues.Add(maClient.Initial);
                        }
                        else
                        {
                            client.basicFieldValues.Add("");
                        }
                        break;
                    case ((int)FIELD_ID.AB_LAST_NAME):
                        if (clientIsContactsTable || clientIsEmailTable)
                        {
                            client.basicFieldValues.Add(maClient.Name);
                        }
                        else
                        {
                            client.basicFieldValues.Add("");
                        }
                        break;
                    case ((int)FIELD_ID.AB_POSITION):
                        client.basicFieldValues.Add(maClient.Title);
                        break;
                    case ((int)FIELD_ID.AB_KEY_WORD):
                        client.basicFieldValues.Add(maClient.Salutation);
                        break;
                    case ((int)FIELD_ID.AB_COMPANY):
                        // Contacts and email rows show the Firm value as the company, while other
                        // rows use their Name.
                        if (clientIsContactsTable || clientIsEmailTable)
                        {
                            client.basicFieldValues.Add(maClient.Firm);
                        }
                        else
                        {
                            client.basicFieldValues.Add(maClient.Name);
                        }
                        break;
                    case ((int)FIELD_ID.AB_DEPARTMENT):
                        client.basicFieldValues.Add(maClient.Department);
                        break;
                    case ((int)FIELD_ID.AB_DIVISION):
                        client.basicFieldValues.Add(maClient.Division);
                        break;
                    case ((int)FIELD_ID.AB_ADDRESS_LINE_1):
                        if (clientIsAddressesChild)
                        {
                            // The current Count is the index of this field, so the parent's value
                            // at the same position is copied. For example, if the address line is
                            // the third field, Count is 2 and parent value 2 is read. The parent
                            // must have been filled from the same field list.
                            client.basicFieldValues.Add(parentClient.basicFieldValues[client.basicFieldValues.Count]);
                        }
                        else
                        {
                            client.basicFieldValues.Add(maClient.Address_Line_1);
                        }
                        break;
                    case ((int)FIELD_ID.AB_ADDRESS_LINE_2):
                        if (clientIsAddressesChild)
                        {
                            client.basicFieldValues.Add(parentClient.basicFieldValues[client.basicFieldValues.Count]);
                        }
                        else
                        {
                            client.basicFieldValues.Add(maClient.Address_Line_2);
                        }
                        break;
                    case ((int)FIELD_ID.AB_CITY):
                        if (clientIsAddressesChild)
                        {
                            client.basicFieldValues.Add(parentClient.basicFieldValues[client.basicFieldValues.Count]);
                        }
                        else
                        {
                            client.basicFieldValues.Add(maClient.City);
                        }
                        break;
                    case ((int)FIELD_ID.AB_STATE):
                        if (clientIsAddressesChild)
                        {
                            client.basicFieldValues.Add(parentClient.basicFieldValues[client.basicFieldValues.Count]);
                        }
                        else
                        {
                            client.basicFieldValues.Add(maClient.State_Province);
                        }
                        break;
                    case ((int)FIELD_ID.AB_POSTAL_CODE):
                        if (clientIsAddressesChild)
                        {
                            client.basicFieldValues.Add(parentClient.basicFieldValues[client.basicFieldValues.Count]);
                        }
                        else
                        {
                            client.basicFieldValues.Add(maClient.Zip_Code);
                        }
                        break;
                    case ((int)FIELD_ID.AB_COUNTRY):
                        if (clientIsAddressesChild)
                        {
                            client.basicFieldValues.Add(parentClient.basicFieldValues[client.basicFieldValues.Count]);
                        }
                        else
                        {
                            client.basicFieldValues.Add(maClient.Country);
                        }
                        break;
                    case ((int)FIELD_ID.AB_TELEPHONE_1):
                        client.basicFieldValues.Add(maClient.Phone_1);
                        break;
                    case ((int)FIELD_ID.AB_TELEPHONE_1_EXTENSION):
                        client.basicFieldValues.Add(maClient.Phone_1_Extension);
                        break;
                    case ((int)FIELD_ID.AB_TELEPHONE_2):
                        client.basicFieldValues.Add(maClient.Phone_2);
                        break;
                    case ((int)FIELD_ID.AB_TELEPHONE_2_EXTENSION):
                        client.basicFieldValues.Add(maClient.Phone_2_Extension);
                        break;
                    case ((int)FIELD_ID.AB_TELEPHONE_3):
                        client.basicFieldValues.Add(maClient.Phone_3);
                        break;
                    case ((int)FIELD_ID.AB_TELEPHONE_3_EXTENSION):
                        client.basicFieldValues.Add(maClient.Phone_3_Extension);
                        break;
                    case ((int)FIELD_ID.AB_TELEPHONE_4):
                        client.basicFieldValues.Add(maClient.Phone_4);
                        break;
                    case ((int)FIELD_ID.AB_TELEPHONE_4_EXTENSION):
                        client.basicFieldValues.Add(maClient.Phone_4_Extension);
                        break;
                    case ((int)FIELD_ID.AB_CLIENT_ID):
                        string tmpclient = maClient.Client_Id;
                        // Contacts rows add ":" and the contact number to the client id, so "X"
                        // with contact number 2 becomes "X:2".
                        if (clientIsContactsTable)
                        {
                            tmpclient = tmpclient + ":" + maClient.Contact_Number.ToString();
                        }
                        client.basicFieldValues.Add(tmpclient);
                        break;
                    case ((int)FIELD_ID.AB_AB_COMPANY):
                        client.basicFieldValues.Add(maClient.Name);
                        break;
                    case ((int)FIELD_ID.AB_RECEIVES_MAIL):
                        // Numeric fields are stored as double, matching the FIELD_NUM type that
                        // getFieldsRaw gives them.
                        client.basicFieldValues.Add((double)maClient.Receives_Letters);
                        break;
                    case ((int)FIELD_ID.AB_CONTACT_NO):
                        client.basicFieldValues.Add((double)maClient.Contact_Number);
                        break;
                    case ((int)FIELD_ID.AB_ENTRY_TYPE):
                        client.basicFieldValues.Add(maClient.Record_Type);
                        break;
                    case ((int)FIELD_ID.AB_ENTRY_TAGS):
                        client.basicFieldValues.Add(maClient.Name_Type);
                        break;
                    case ((int)FIELD_ID.AB_CREATOR_ID):
                        // User ids are turned into names through the cache; an unknown id is
                        // stored as the id itself.
                        client.basicFieldValues.Add(FieldConversion.GetUserNameFromID(maClient.Creator_Id, uniqueDatabaseId));
                        break;
                    case ((int)FIELD_ID.AB_CREATION_DATE):
                        // Unlike the other dates, an empty creation date is not turned into null:
                        // it goes through DateFromString and becomes the default DateTime.
                        client.basicFieldValues.Add(DateFromString(maClient.Create_Date));
                        break;
                    case ((int)FIELD_ID.AB_LAST_MODIFY_DATE):
                        // An empty last-modified date is stored as null rather than as a default
                        // date.
                        if (maClient.Last_Modify_Date.Length == 0)
                        {
                            client.basicFieldValues.Add(null);
                        }
                        else
                        {
                            client.basicFieldValues.Add(DateFromString(maClient.Last_Modify_Date));
                        }
                        break;
                    case ((int)FIELD_ID.AB_UPDATED_BY_ID):
                        client.basicFieldValues.Add(FieldConversion.GetUserNameFromID(maClient.Updated_By_Id, uniqueDatabaseId));
                        break;
                    case ((int)FIELD_ID.AB_REPORTS_TO):
                        // Only the id is recorded here; the name is written later by
                        // CopyClientExtendedFieldsAb, into the slot for the reports-to name field.
                        client.reportsToId = maClient.Reports_To_Contact_Number;
                        client.basicFieldValues.Add("");
                        break;
                    case ((int)FIELD_ID.AB_ASSIGNED_TO_ID):
                        client.basicFieldValues.Add(FieldConversion.GetUserNameFromID(maClient.Assigned_To, uniqueDatabaseId));
                        break;
                    case ((int)FIELD_ID.AB_PHONE1_DESC):
                        client.basicFieldValues.Add(maClient.Phone_1_Desc);
                        break;
                    case ((int)FIELD_ID.AB_PHONE2_DESC):
                        client.basicFieldValues.Add(maClient.Phone_2_Desc);
                        break;
                    case ((int)FIELD_ID.AB_PHONE3_DESC):
                        client.basicFieldValues.Add(maClient.Phone_3_Desc);
                        break;
                    case ((int)FIELD_ID.AB_PHONE4_DESC):
                        client.basicFieldValues.Add(maClient.Phone_4_Desc);
                        break;
                    case ((int)FIELD_ID.AB_EMAIL1_DESC):
                        client.basicFieldValues.Add(maClient.Email_1_Desc);
                        break;
                    case ((int)FIELD_ID.AB_EMAIL2_DESC):
                        client.basicFieldValues.Add(maClient.Email_2_Desc);
                        break;
                    case ((int)FIELD_ID.AB_EMAIL3_DESC):
                        client.basicFieldValues.Add(maClient.Email_3_Desc);
                        break;
                    case ((int)FIELD_ID.AB_SALES_LEAD):
                        client.basicFieldValues.Add(maClient.Lead_Status.ToString());
                        break;
                    case ((int)FIELD_ID.AB_TERRITORY_STATUS):
                        // The stored territory status code is shown as text, for example 102 as
                        // "Set by Rule"; an unlisted code gives null.
                        client.basicFieldValues.Add(GetSystemUDFDesc(SYSITEM.AB_TERRITORY_STATUS, maClient.Territory_Status, uniqueDatabaseId));
                        break;
                    case ((int)FIELD_ID.AB_TERRITORY):
                        // The territory id is recorded only for AB and email rows, and an empty
                        // placeholder is appended in every case.
                        if (clientIsAbTable || clientIsEmailTable)
                        {
                            client.territoryId = maClient.Territory_Id;
                        }
                        client.basicFieldValues.Add("");
                        break;

                    // Unhandled field ids still get an empty string, so positions stay aligned
                    // with the field list.
                    default:
                        client.basicFieldValues.Add("");
                        break;
                }
                
            }
        }


        /// <summary>
        /// Recopy the address fields.  This is needed after an email address have been selected as the last action
        /// for the client.
        /// </summary>
        /// <param name="client">Client to populate.</param>
        /// <param name="maClient">MaxObject to copy from.</param>
        /// <param name="fields">Field list from the client prefetch.</param>
        public static void ReCopyClientAddressFields(Evaluator.Client client, Clients maClient, List<FieldItem> fields)
        {
            // Overwrites only the six address slots, by position, with this record's values. The
            // rest of basicFieldValues is left as it was.
            int fieldNumber = 0;
            foreach (PostfixFormula.FieldItem f in fields)
            {
                switch (f.sequenceOrFieldId)
                {
                    case ((int)FIELD_ID.AB_ADDRESS_LINE_1):
                        client.basicFieldValues[fieldNumber] = maClient.Address_Line_1;
                        break;
                    case ((int)FIELD_ID.AB_ADDRESS_LINE_2):
                        client.basicFieldValues[fieldNumber] = maClient.Address_Line_2;
                        break;
                    case ((int)FIELD_ID.AB_CITY):
                        client.basicFieldValues[fieldNumber] = maClient.City;
                        break;
                    case ((int)FIELD_ID.AB_STATE):
                        client.basicFieldValues[fieldNumber] = maClient.State_Province;
                        break;
                    case ((int)FIELD_ID.AB_POSTAL_CODE):
                        client.basicFieldValues[fieldNumber] = maClient.Zip_Code;
                        break;
                    case ((int)FIELD_ID.AB_COUNTRY):
                        client.basicFieldValues[fieldNumber] = maClient.Country;
                        break;
                }

                fieldNumber++;
            }
        }

        public static void ReCopyClientAddressFields(Client client, List<FieldItem> fields)
        {
            // Copies the six address slots from the parent at the same positions, so the parent
            // must exist and hold at least as many values as this client.
            Client parentClient = client.parent;

            int fieldNumber = 0;
            foreach (PostfixFormula.FieldItem f in fields)
            {
                switch (f.sequenceOrFieldId)
                {
                    case ((int)FIELD_ID.AB_ADDRESS_LINE_1):
                    case ((int)FIELD_ID.AB_ADDRESS_LINE_2):
                    case ((int)FIELD_ID.AB_CITY):
                    case ((int)FIELD_ID.AB_STATE):
                    case ((int)FIELD_ID.AB_POSTAL_CODE):
                    case ((int)FIELD_ID.AB_COUNTRY):
                        client.basicFieldValues[fieldNumber] = parentClient.basicFieldValues[fieldNumber];
                        break;
                }

                fieldNumber++;
            }
        }

        /// <summary>
        /// Appends one value per FieldItem for a case record, in the same way as
        /// CopyClientBasicFields, so that values line up with the field list by index.
        /// </summary>
        public static void CopyCSBasicFields(Client client, CSCase maCSCase, List<FieldItem> fields, string uniqueDatabaseId)
        {
            foreach (PostfixFormula.FieldItem f in fields)
            {
                switch (f.sequenceOrFieldId)
                {
                    case ((int)FIELD_ID.CS_CASE_NUMBER):
                        client.basicFieldValues.Add(maCSCase.User_Case_Id);
                        break;
                    case ((int)FIELD_ID.CS_FIRM):
                        client.basicFieldValues.Add(maCSCase.Client_Name);
                        break;
                    case ((int)FIELD_ID.CS_CONTACT):
                        client.basicFieldValues.Add(maCSCase.Contact_Name);
                        break;
                    case ((int)FIELD_ID.CS_ASSIGNED_TO):
                        client.basicFieldValues.Add(FieldConversion.GetUserNameFromID(maCSCase.Assigned_To_Id, uniqueDatabaseId));
                        break;
                    case ((int)FIELD_ID.CS_FOLLOW_UP_DEADLINE):
                        // An empty deadline becomes null, while a non-empty one goes through
                        // DateFromString; unparsable text there gives the default DateTime.
                        if (maCSCase.Deadline_Date.Length == 0)
                        {
                            client.basicFieldValues.Add(null);
                        }
                        else
                        {
                            client.basicFieldValues.Add(DateFromString(maCSCase.Deadline_Date));
                        }
                        break;
                    case ((int)FIELD_ID.CS_STATUS):
                        client.basicFieldValues.Add(maCSCase.Status_Name);
                        break;
                    case ((int)FIELD_ID.CS_PRIORITY):
                        // Priority and severity codes are looked up in the shared table, so 57900
                        // shows as "Low"; any other code gives null.
                        client.basicFieldValues.Add(GetSystemUDFDesc(SYSITEM.CS_PRIORITY, maCSCase.Priority, uniqueDatabaseId));
                        break;
                    case ((int)FIELD_ID.CS_SEVERITY):
                        client.basicFieldValues.Add(GetSystemUDFDesc(SYSITEM.CS_SEVERITY, maCSCase.Severity, uniqueDatabaseId));
                        break;
                    case ((int)FIELD_ID.CS_CREATION_DATE):
                        client.basicFieldValues.Add(DateFromString(maCSCase.Create_Date));
                        break;
                    case ((int)FIELD_ID.CS_CREATOR):
                        client.basicFieldValues.Add(FieldConversion.GetUserNameFromID(maCSCase.Creator_Id, uniqueDatabaseId));
                        break;
                    case ((int)FIELD_ID.CS_CASE_REASON):
                        client.basicFieldValues.Add(maCSCase.Reason_Name);
                        break;
                    case ((int)FIELD_ID.CS_CASE_ORIGIN):
                        client.basicFieldValues.Add(maCSCase.Origin_Name);
                        break;
                    case ((int)FIELD_ID.CS_SUBJECT):
                        client.basicFieldValues.Add(maCSCase.Subject);
                        break;
                    case ((int)FIELD_ID.CS_DESCRIPTION):
                        client.basicFieldValues.Add(maCSCase.Description);
                        break;
                    case ((int)FIELD_ID.CS_CASE_FEE):
                        // Fee, rate and time are stored as double to match the numeric field type.
                        client.basicFieldValues.Add((double)maCSCase.Fee);
                        break;
                    case ((int)FIELD_ID.CS_BILLING_TYPE):
                        client.basicFieldValues.Add(maCSCase.Fee_Type_Name);
                        break;
                    case ((int)FIELD_ID.CS_CASE_TYPE):
                        client.basicFieldValues.Add(maCSCase.Type_Name);
                        break;
                    case ((int)FIELD_ID.CS_QUEUE):
                        client.basicFieldValues.Add(maCSCase.Queue_Name);
                        break;
                    case ((int)FIELD_ID.CS_ARTICLE_NUMBER):
                        client.basicFieldValues.Add(maCSCase.Article_Number);
                        break;
                    case ((int)FIELD_ID.CS_LAST_MODIFIED_DATE):
                        if (maCSCase.Last_Modify_Date.Length == 0)
                        {
                            client.basicFieldValues.Add(null);
                        }
                        else
                        {
                            client.basicFieldValues.Add(DateFromString(maCSCase.Last_Modify_Date));
                        }
                        break;
                    case ((int)FIELD_ID.CS_MODIFIED_BY):
                        client.basicFieldValues.Add(FieldConversion.GetUserNameFromID(maCSCase.Modified_By_Id, uniqueDatabaseId));
                        break;
                    case ((int)FIELD_ID.CS_RESOLUTION_DATE):
                        if (maCSCase.Case_Resolved_Date.Length == 0)
                        {
                            client.basicFieldValues.Add(null);
                        }
                        else
                        {
                            client.basicFieldValues.Add(DateFromString(maCSCase.Case_Resolved_Date));
                        }
                        break;
                    case ((int)FIELD_ID.CS_RESOLVED_BY):
                        client.basicFieldValues.Add(FieldConversion.GetUserNameFromID(maCSCase.Case_Resolved_By, uniqueDatabaseId));
                        break;
                    case ((int)FIELD_ID.CS_CASE_OWNER):
                        client.basicFieldValues.Add(FieldConversion.GetUserNameFromID(maCSCase.Case_Owner_Id, uniqueDatabaseId));
                        break;
                    case ((int)FIELD_ID.CS_BILLING_RATE):
                        client.basicFieldValues.Add((double)maCSCase.BillRate);
                        break;
                    case ((int)FIELD_ID.CS_BILLABLE_TIME):
                        client.basicFieldValues.Add((double)maCSCase.BillableTime);
                        break;
                    case ((int)FIELD_ID.CS_CASE_ID):
                        client.basicFieldValues.Add(maCSCase.Case_Id);
                        break;                    
                    // Unhandled ids still get an empty string, so each later field keeps its
                    // position.
                    default:
                        client.basicFieldValues.Add("");
                        break;
                }

            }
        }

        /// <summary>
        /// Appends one value per FieldItem for an opportunity. The team, strategy, reason and
        /// contact cases only record ids on the client and append null placeholders, which
        /// CopyClientExtendedFieldsOpp fills in later by position.
        /// </summary>
        public static void CopyOppBasicFields(Client client, Opportunity maOppTbl, List<FieldItem> fields, string uniqueDatabaseId)
        {
            foreach (PostfixFormula.FieldItem f in fields)
            {
                switch (f.sequenceOrFieldId)
                {
                    case ((int)FIELD_ID.OPP_STATUS):
                        client.basicFieldValues.Add(GetSystemUDFDesc(SYSITEM.OP_STATUS, maOppTbl.Status, uniqueDatabaseId));
                        break;
                    case ((int)FIELD_ID.OPP_COMPANY_INDIVIDUAL):
                        client.basicFieldValues.Add(maOppTbl.Name);
                        break;
                    case ((int)FIELD_ID.OPP_OBJECTIVE):
                        client.basicFieldValues.Add(maOppTbl.Objective);
                        break;
                    case ((int)FIELD_ID.OPP_REVENUE):
                        client.basicFieldValues.Add((double)maOppTbl.Forecast_Revenue);
                        break;
                    case ((int)FIELD_ID.OPP_CLOSE_DATE):
                        {
                            // The close date uses Close_Date and falls back to User_Close_Date
                            // when Close_Date is empty.
                            string dateString = maOppTbl.Close_Date;
                            if (dateString.Length == 0)
                            {
                                dateString = maOppTbl.User_Close_Date;
                            }

                            // Status 6 is "Suspended" in the status table built by
                            // buildFieldNameHash; for such records the close date is forced to
                            // null.
                            if (maOppTbl.Status == 6)
                            { // Don't filter on projected close date when opp is suspended
                                dateString = "";
                            }
                            if (dateString.Length > 0)
                            {
                                client.basicFieldValues.Add(DateFromString(dateString));
                            }
                            else
                            {
                                client.basicFieldValues.Add(null);
                            }
                            break;
                        }
                    case ((int)FIELD_ID.OPP_TEAM_NAME):
                        //*Single user is team ID 65535
                        if (maOppTbl.Team_Id == 65535)
                            client.teamName = "*Single User";
                        // The value 65535 is also greater than 0, so a single-user team gets both
                        // the fixed name and the team id.
                        if (maOppTbl.Team_Id > 0)
                        {
                            client.teamId = maOppTbl.Team_Id;
                        }
                        client.basicFieldValues.Add(null);                        
                        break;
                    case ((int)FIELD_ID.OPP_OPPORTUNITY_LEADER):
                        client.basicFieldValues.Add(FieldConversion.GetUserNameFromID(maOppTbl.Owner_Id, uniqueDatabaseId));
                        break;
                    case ((int)FIELD_ID.OPP_PROBABILITY_CLOSING):
                        client.basicFieldValues.Add((double)maOppTbl.Probability_Closing);
                        break;
                    case ((int)FIELD_ID.OPP_COST):
                        client.basicFieldValues.Add((double)maOppTbl.Cost);
                        break;
                    case ((int)FIELD_ID.OPP_START_DATE):
                        if (maOppTbl.Start_Date.Length == 0)
                        {
                            client.basicFieldValues.Add(null);
                        }
                        else
                        {
                            client.basicFieldValues.Add(DateFromString(maOppTbl.Start_Date));
                        }
                        break;
                    case ((int)FIELD_ID.OPP_DESCRIPTION):
                        client.basicFieldValues.Add(maOppTbl.Comment);
                        break;
                    case ((int)FIELD_ID.OPP_COMPLETION_COMMENT):
                        client.basicFieldValues.Add(maOppTbl.Completion_Comment);
                        break;
                    case ((int)FIELD_ID.OPP_PROJECTED_CLOSE_DATE):
                        {
                            // The projected close date reads Close_Date only, with no fallback, so
                            // an empty value gives null here even when a user close date exists.
                            string dateString = maOppTbl.Close_Date;
                            if (dateString.Length > 0)
                            {
                                client.basicFieldValues.Add(DateFromString(dateString));
                            }
                            else
                            {
                                client.basicFieldValues.Add(null);
                            }
                            break;
                        }
                    case ((int)FIELD_ID.OPP_USER_CLOSE_DATE):
                        if (maOppTbl.User_Close_Date.Length == 0)
                        {
                            client.basicFieldValues.Add(null);
                        }
                        else
                        {
                            client.basicFieldValues.Add(DateFromString(maOppTbl.User_Close_Date));
                        }
                        break;
                    case ((int)FIELD_ID.OPP_STRATEGY):
                        // Only the strategy id is stored here; the strategy name arrives later,
                        // through CopyClientExtendedFieldsOpp.
                        client.strategyId = maOppTbl.Strategy_Id;
                        client.basicFieldValues.Add(null);
                        break;
                    case ((int)FIELD_ID.OPP_IDENTIFICATION):
                        client.basicFieldValues.Add(maOppTbl.Opp_Id);
                        break;
                    case ((int)FIELD_ID.OPP_CREATION_DATE):
                        client.basicFieldValues.Add(DateFromString(maOppTbl.Create_Date));
                        break;
                    case ((int)FIELD_ID.OPP_CREATOR):
                        client.basicFieldValues.Add(FieldConversion.GetUserNameFromID(maOppTbl.Creator_Id, uniqueDatabaseId));
                        break;
                    case ((int)FIELD_ID.OPP_LAST_MODIFIED_DATE):
                        if (maOppTbl.Last_Modify_Date.Length == 0)
                        {
                            client.basicFieldValues.Add(null);
                        }
                        else
                        {
                            client.basicFieldValues.Add(DateFromString(maOppTbl.Last_Modify_Date));
                        }
                        break;
                    case ((int)FIELD_ID.OPP_MODIFIED_BY):
                        client.basicFieldValues.Add(FieldConversion.GetUserNameFromID(maOppTbl.Updated_By_Id, uniqueDatabaseId));
                        break;
                    case ((int)FIELD_ID.OPP_COMPLETION_REASON):
                        client.reasonId = maOppTbl.Reason_Id;
                        client.basicFieldValues.Add(null);
                        break;
                    case ((int)FIELD_ID.OPP_CONTACT_NAME):
                        // The contact ids are recorded only when a contact client id is present;
                        // the slot is null either way until the extended copy runs.
                        if (maOppTbl.Cont_Client_Id.Length > 0)
                        {                            
                            client.contactClientId = maOppTbl.Cont_Client_Id;
                            client.contactContactNumber = maOppTbl.Cont_Cont_No;
                        }
                        client.basicFieldValues.Add(null);
                        break;
                    case ((int)FIELD_ID.OPP_NEXT_ACTION):
                        client.basicFieldValues.Add(maOppTbl.NextAction);
                        break;
                    case ((int)FIELD_ID.OPP_CURRENCY):
                        // The currency id is stored as text for both the currency and the currency
                        // code fields.
                        client.basicFieldValues.Add(maOppTbl.Revenue_Currency_Id.ToString());
                        break;
                    case ((int)FIELD_ID.OPP_CURRENCY_CODE):
                        client.basicFieldValues.Add(maOppTbl.Revenue_Currency_Id.ToString());
                        break;
                    default:
                        client.basicFieldValues.Add("");
                        break;
                }

            }            
        }

        /// <summary>
        /// Appends one value per FieldItem for a campaign, in the same position-keeping way as the
        /// other basic copies; the team and completion-reason slots stay null until
        /// CopyClientExtendedFieldsCampaign runs.
        /// </summary>
        public static void CopyCampaignBasicFields(Client client, CampaignData maCampaign, List<FieldItem> fields, string uniqueDatabaseId)
        {

            foreach (PostfixFormula.FieldItem f in fields)
            {
                switch (f.sequenceOrFieldId)
                {
                    case ((int)FIELD_ID.CA_STATUS):
                        // The campaign status code is shown as text, for example 99 as "Failed"; a
                        // code not in the table gives null.
                        client.basicFieldValues.Add(GetSystemUDFDesc(SYSITEM.CA_STATUS, maCampaign.CampStatus, uniqueDatabaseId));
                        break;
                    case ((int)FIELD_ID.CA_NAME):
                        client.basicFieldValues.Add(maCampaign.CampName);
                        break;
                    case ((int)FIELD_ID.CA_REVENUE):
                        client.basicFieldValues.Add((double)maCampaign.Actual_Revenue);
                        break;
                    case ((int)FIELD_ID.CA_COMPLETION_DATE):
                        if (maCampaign.FinishTime.Length == 0)
                        {
                            client.basicFieldValues.Add(null);
                        }
                        else
                        {
                            client.basicFieldValues.Add(DateFromString(maCampaign.FinishTime));
                        }
                        break;
                    case ((int)FIELD_ID.CA_TEAM_NAME):
                        //*Single user is team ID 65535
                        if (maCampaign.Team_Id == 65535)
                            client.teamName = "*Single User";
                        // As for opportunities, team id 65535 sets both the fixed team name and
                        // the team id, since 65535 is greater than 0.
                        if (maCampaign.Team_Id > 0)
                        {
                            client.teamId = maCampaign.Team_Id;
                        }
                        client.basicFieldValues.Add(null); 
                        break;
                    case ((int)FIELD_ID.CA_CAMPAIGN_LEADER):
                        client.basicFieldValues.Add(FieldConversion.GetUserNameFromID(maCampaign.Owner_Id, uniqueDatabaseId));
                        break;
                    case ((int)FIELD_ID.CA_BUDGET):
                        client.basicFieldValues.Add((double)maCampaign.Budget);
                        break;
                    case ((int)FIELD_ID.CA_START_DATE):
                        if (maCampaign.Start_Date.Length == 0)
                        {
                            client.basicFieldValues.Add(null);
                        }
                        else
                        {
                            client.basicFieldValues.Add(DateFromString(maCampaign.Start_Date));
                        }
                        break;
                    case ((int)FIELD_ID.CA_DESCRIPTION):
                        client.basicFieldValues.Add(maCampaign.Description);
                        break;
                    case ((int)FIELD_ID.CA_COMPLETION_COMMENT):
                        client.basicFieldValues.Add(maCampaign.Completion_Comment);
                        break;
                    case ((int)FIELD_ID.CA_TEMPLATE):
                        client.basicFieldValues.Add(maCampaign.ProgName);
                        break;
                    case ((int)FIELD_ID.CA_IDENTIFICATION):
                        client.basicFieldValues.Add(maCampaign.CampID);
                        break;
                    case ((int)FIELD_ID.CA_CREATION_DATE):
                        client.basicFieldValues.Add(DateFromString(maCampaign.Create_Date));
                        break;
                    case ((int)FIELD_ID.CA_CREATOR):
                        client.basicFieldValues.Add(FieldConversion.GetUserNameFromID(maCampaign.Creator_Id, uniqueDatabaseId));
                        break;
                    case ((int)FIELD_ID.CA_LAST_MODIFIED_DATE):
                        if (maCampaign.Last_Modify_Date.Length == 0)
                        {
                            client.basicFieldValues.Add(null);
                        }
                        else
                        {
                            client.basicFieldValues.Add(DateFromString(maCampaign.Last_Modify_Date));
                        }
                        break;
                    case ((int)FIELD_ID.CA_MODIFIED_BY):
                        client.basicFieldValues.Add(FieldConversion.GetUserNameFromID(maCampaign.Updated_By_Id, uniqueDatabaseId));
                        break;
                    case ((int)FIELD_ID.CA_COMPLETION_REASON):
                        // A reason id of 0 or less is not recorded, so the client keeps whatever
                        // reasonId it already had.
                        if (maCampaign.Reason_Id > 0)
                        {
                            client.reasonId = maCampaign.Reason_Id;
                        }
                        client.basicFieldValues.Add(null);
                        break;
                    case ((int)FIELD_ID.CA_TYPE):
                        // The type code is shown as text through the campaign type table, for
                        // example 30 as "Traditional Campaign".
                        client.basicFieldValues.Add(GetSystemUDFDesc(SYSITEM.CA_TYPE, maCampaign.CampType, uniqueDatabaseId));
                        break;                    
                    case ((int)FIELD_ID.CA_AS_OF_DATE):
                        if (maCampaign.Last_Cal_Date.Length == 0)
                        {
                            client.basicFieldValues.Add(null);
                        }
                        else
                        {
                            client.basicFieldValues.Add(DateFromString(maCampaign.Last_Cal_Date));
                        }
                        break;
                    case ((int)FIELD_ID.CA_REVENUE_WON):
                        client.basicFieldValues.Add((double)maCampaign.Calculated_Won_Revenue);
                        break;
                    case ((int)FIELD_ID.CA_CURRENCY):
                        client.basicFieldValues.Add((double)maCampaign.Calculated_InProgress_Revenue);
                        break;
                    default:
                        client.basicFieldValues.Add("");
                        break;
                }

            }
        }        
        
        /// <summary>
        /// Database id → key of table integer, bar and upper-cased display name → Field; filled by
        /// buildFieldNameHash and read by FieldNameToField.
        /// </summary>
        private static Dictionary<string, Dictionary<string, Field>> fieldNameHash = null;
        /// <summary>
        /// Database id → Field.numericKey() → Field, covering both built-in and user-defined
        /// fields.
        /// </summary>
        private static Dictionary<string, Dictionary<string, Field>> fieldNumericHash = null;
        /// <summary>
        /// Database id → typeIDKey → Field; this map holds user-defined fields only.
        /// </summary>
        private static Dictionary<string, Dictionary<string, Field>> fieldTypeIDHash = null;
        /// <summary>
        /// Database id → system item → stored code → display text, filled from the fixed tables in
        /// buildFieldNameHash.
        /// </summary>
        private static Dictionary<string, Dictionary<SYSITEM, Dictionary<int, string>>> systemUdfItemDescHash = null;
        /// <summary>
        /// Database id → resource id → user name, refreshed at most every 15 minutes.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> userNameHash = null;
        /// <summary>
        /// Database id → time of the last schema build, used for the 30-second refresh window.
        /// </summary>
        private static Dictionary<string, DateTime> databaseUpdateRecord = null;
        /// <summary>
        /// Database id → time of the last user-name build, used for the 15-minute refresh window.
        /// </summary>
        private static Dictionary<string, DateTime> userDatabaseUpdateRecord = null;
        /// <summary>
        /// Guards every map above. A Mutex belongs to the thread that acquired it and can be
        /// re-entered by that thread, so each WaitOne must be matched by one ReleaseMutex on the
        /// same thread.
        /// </summary>
        private static Mutex fieldCacheMutex = new Mutex();
    }
}
