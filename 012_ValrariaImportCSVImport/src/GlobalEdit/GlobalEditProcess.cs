/*
 * Applies one global edit package to a list of record keys. It first works out which entity kind
 * the package targets, loads the matching schema, and builds a read scope from the edited fields.
 * For each key it then reads the record, merges the package's field changes through
 * GlobalEditMerge, saves only when a merge reported a change, and may attach a note. All reads and
 * writes go through the shared m_client, and each helper turns a failed Result into an apiMessage
 * string. Progress goes to GlobalEditStatus during the loop and once at the end, and the
 * default-schema paths replace the client's driver map, which stays replaced for later calls.
 */
using QuaneTec.Client;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.TJson;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Import.CSVImport.GlobalEdit
{
    /// <summary>
    /// Holds one client and runs every read, save and note insert through it, so an instance's
    /// driver map changes carry over from one call to the next.
    /// </summary>
    class GlobalEditProcess
    {
        /// <summary>
        /// Seconds before the first progress report; after that first report the loop switches to
        /// SUBSEQUENT_UPDATE_SECONDS.
        /// </summary>
        static int INITIAL_UPDATE_SECONDS = 2;
        /// <summary>
        /// Seconds between later progress reports once the first report has been sent.
        /// </summary>
        static int SUBSEQUENT_UPDATE_SECONDS = 10;

        /// <summary>
        /// Shared by every query, update and insert helper; its Drivers map is cleared and
        /// overwritten by the default-schema paths and is not restored here.
        /// </summary>
        private QuaneTecClient m_client;

        public bool IsDeFault = false;

        public GlobalEditProcess(QuaneTecClient client)
        {
            m_client = client;
        }

     
        /// <summary>
        /// Runs the whole package: entity detection, schema load, scope build, then one
        /// read-merge-save pass per key, with an optional note and throttled progress reporting.
        /// Keys are handled one by one, and a key that cannot be read only adds to the count.
        /// UpdateFinal is called after the loop, even when KeyList is empty.
        /// </summary>
        public void ProcessGlobalEditPackage(
            GlobalEditPackage package,
            List<string> KeyList,
            GlobalEditStatus status,
            string CurrentUserId)
        {
            // The field-key prefix decides the entity kind first; package.Entity is consulted only
            // when no field carries a known prefix.
            var globalEntity = getGlobalEditEntity(package.Fields);
            if (globalEntity == GlobalEditEntityType.none)
            {
                // Case-insensitive substring checks in a fixed order, with a null Entity treated
                // as AbEntry. For example, Entity "Lead" lowercases to "lead", fails the first
                // three checks and selects Lead. If nothing matches, the type stays none, schema
                // stays null, and every key then falls through the loop's switch with keyUpdated
                // false.
                if (package.Entity == null || package.Entity.ToLower().IndexOf("abentry") != -1)
                {
                    globalEntity = GlobalEditEntityType.AbEntry;
                }
                else if (package.Entity.ToLower().IndexOf("opportunity") != -1)
                {
                    globalEntity = GlobalEditEntityType.Opportinty;
                }
                else if (package.Entity.ToLower().IndexOf("case") != -1)
                {
                    globalEntity = GlobalEditEntityType.Case;
                }
                else if (package.Entity.ToLower().IndexOf("lead") != -1)
                {
                    globalEntity = GlobalEditEntityType.Lead;
                }
            }

            // A new provider is built for each package; it supplies the entity schemas, the note
            // schema, and the table field setup below.
            ISchemaProvider schemaProvider = new BuiltInSchemaProvider(m_client);
            MxEntrySchema schema = null;

            
            // IsDefault picks the default schema variant for AbEntry, Opportunity and Case. Lead
            // has only one schema, so its flag is ignored here.
            switch (globalEntity)
            {
                case GlobalEditEntityType.AbEntry:
                    if (package.IsDefault)
                    {
                        schema = schemaProvider.ReadAbEntryDefaultSchema(m_client.Environment);
                    }
                    else
                        schema = schemaProvider.ReadAbEntrySchema(m_client.Environment);
                    break;
                case GlobalEditEntityType.Opportinty:
                    if (package.IsDefault)
                    {
                        schema = schemaProvider.ReadOpportunityDefaultSchema(m_client.Environment);
                    }
                    else
                        schema = schemaProvider.ReadOpportunitySchema(m_client.Environment);
                    break;
                case GlobalEditEntityType.Case:
                    if (package.IsDefault)
                    {
                        schema = schemaProvider.ReadCaseDefaultSchema(m_client.Environment);
                    }
                    else
                        schema = schemaProvider.ReadCaseSchema(m_client.Environment);
                    break;
                case GlobalEditEntityType.Lead:
                    schema = schemaProvider.ReadLeadSchema(m_client.Environment);
                    break;
            }

                

            // The scope lists the properties the reads fetch. Lead also needs Status, because the
            // loop reads that value to skip converted and archived leads.
            Scope scope = ConstructScope(package.Fields);
            if (globalEntity == GlobalEditEntityType.Lead)
            {
                scope.Add("Status");
            }
            // Starting the clock now means the first status.Update comes at least
            // INITIAL_UPDATE_SECONDS after processing begins.
            DateTime lastUpdateTime = DateTime.UtcNow;
            User currentUser  = ReadCurrentUser(CurrentUserId);
            // Cleaned field names, in the same form ConstructScope uses, so the provider's table
            // setup and the read scope refer to the same properties.
            var itemList = GetFieldList(package.Fields);
            
            schemaProvider.InitializeTableFieldItems(schema, itemList);
            
            int updateInterval = INITIAL_UPDATE_SECONDS;
            int keyCount = 0;
            
            // apiMessage and keyUpdated are reset for each key, so one key's outcome does not leak
            // into the next.
            foreach (var applyKey in KeyList)
            {
                var apiMessage = "";
                bool keyUpdated = false;
                switch (globalEntity)
                {
                    case GlobalEditEntityType.AbEntry:
                        if (package.IsDefault)
                        {
                            keyUpdated = AbEntryDefaultUpdate(package, schema, scope, applyKey, currentUser, schemaProvider, ref apiMessage);
                        }
                        else
                            keyUpdated = AbEntryUpdate(package, schema, scope, applyKey, currentUser, schemaProvider, ref apiMessage);
                        break;
                    case GlobalEditEntityType.Opportinty:
                        if (package.IsDefault)
                        {
                            keyUpdated = OppDefaultUpdate(package, schema, scope, applyKey, currentUser, schemaProvider, ref apiMessage);
                        }
                        else
                        {
                            keyUpdated = OppUpdate(package, schema, scope, applyKey, currentUser, schemaProvider, ref apiMessage);
                        }
                        break;
                    case GlobalEditEntityType.Case:
                        if (package.IsDefault)
                        {
                            keyUpdated = CaseDefaultUpdate(package, schema, scope, applyKey, currentUser, schemaProvider, ref apiMessage);
                        }
                        else
                        {
                            keyUpdated = CaseUpdate(package, schema, scope, applyKey, currentUser, schemaProvider, ref apiMessage);
                        }
                        break;
                    case GlobalEditEntityType.Lead:
                        // Lead is handled inline with the four-argument overload, which has no
                        // default-key or driver variant.
                        var leadEntry = QueryDatabaseByKey(applyKey, (LeadSchema)schema, scope, ref apiMessage);
                        if (leadEntry != null)
                        {
                            // Status is an object whose integer Value is compared with
                            // LeadStatusSchema_Status. Converted and Archived leads are left
                            // unchanged and keyUpdated stays false, so they also get no note.
                            var leadStatusField = leadEntry.Property<LeadStatusField>("Status");
                            var leadStatus = leadStatusField.Property<MxInteger>("Value").Value;
                            var isConvertedOrDeleted = leadStatus == (int)LeadStatusSchema_Status.Converted ||
                                leadStatus == (int)LeadStatusSchema_Status.Archived;
                            if (!isConvertedOrDeleted)
                            {
                                bool modified = false;
                                // Security preprocessing runs on the entry before any field merge,
                                // as in the AbEntry path; the Lead path does not repeat it after
                                // merging.
                                GlobalEditMerge.PreprocessSecurity((LeadSchema)schema, leadEntry);
                                foreach (GlobalEditField item in package.Fields)
                                {
                                    // Each merge may set modified; once set it stays true for the
                                    // rest of the fields, so one save covers all the changes.
                                    GlobalEditMerge.MergeLeadChanges(item, (LeadSchema)schema, leadEntry, schemaProvider, ref modified);
                                }
                                if (modified)
                                {
                                    Update(leadEntry, (LeadSchema)schema, scope, ref apiMessage);
                                }
                                // keyUpdated means the lead was found and eligible, not that a
                                // save happened or succeeded; the note step depends on this
                                // meaning.
                                keyUpdated = true;
                            }
                        }
                        break;
                }
                // Notes are attached only to keys whose record was found (and, for leads, not
                // converted or archived).
                if (keyUpdated)
                {
                    // A GlobalNote with a non-blank body takes priority, and the plain Note string
                    // is used only when there is no such GlobalNote. A whitespace-only body or
                    // note adds nothing.
                    if (package.GlobalNote != null && package.GlobalNote.Body.Trim().Length > 0)
                    {
                        var noteSchema = schemaProvider.ReadNoteSchema(m_client.Environment);
                        var noteEntry = new Note(noteSchema);
                        noteEntry.Property<MxString>("Text").Value = package.GlobalNote.Body;
                        // ParentKey ties the new note to the record just edited, using the same
                        // key string that was read.
                        noteEntry.Property<MxEntityKey>("ParentKey").Assign(applyKey);
                        // The note's access levels come from the GlobalNote; the plain-Note branch
                        // below sets no SecAccess and no Category.
                        noteEntry.Property<MxSecAccess2Lvl>("SecAccess").Set(package.GlobalNote.FullAccess, package.GlobalNote.ReadAccess);
                        noteEntry.Property<MxString>("Category").Value = package.GlobalNote.Category;
                        var errMsg = "";
                        var noteScope = new Scope() { "Text", "ParentKey" };
                        // The insert result and errMsg are not examined, so the note outcome has
                        // no effect on keyCount or the progress reports.
                        Insert(noteEntry, noteSchema, noteScope, ref errMsg);
                    }
                    else if (package.Note != null && package.Note.Trim().Length > 0)
                    {
                        var noteSchema = schemaProvider.ReadNoteSchema(m_client.Environment);
                        var noteEntry = new Note(noteSchema);
                        noteEntry.Property<MxString>("Text").Value = package.Note;
                        noteEntry.Property<MxEntityKey>("ParentKey").Assign(applyKey);
                        var errMsg = "";
                        var noteScope = new Scope() { "Text", "ParentKey" };
                        Insert(noteEntry, noteSchema, noteScope, ref errMsg);
                    }
                }
                // Counts every key processed, whether it was found, skipped or saved, so the
                // progress value tracks position in KeyList.
                ++keyCount;

                // Checked only after each key. Example: at 0.5 s per key, the first report goes
                // out after key 4 (2.0 s), the interval then becomes 10 s, and the next report
                // comes after key 24.
                if ((DateTime.UtcNow - lastUpdateTime).TotalSeconds >= updateInterval)
                {
                    lastUpdateTime = DateTime.UtcNow;
                    updateInterval = SUBSEQUENT_UPDATE_SECONDS;
                    status.Update(keyCount);
                }
            }

            // Sent once after the loop ends, whatever happened to the individual keys.
            status.UpdateFinal();
        }

        /// <summary>
        /// Reads the record with the non-default key form, since this path runs only when
        /// package.IsDefault is false. Each package field is merged into it, and it is saved once
        /// only if a merge set modified. Returns true whenever the record was found, even if
        /// nothing changed or the save failed; a save error reaches the caller only through
        /// apiMessage.
        /// </summary>
        private bool AbEntryUpdate(GlobalEditPackage package, MxEntrySchema schema, Scope scope, string key, User user, ISchemaProvider schemaProvider , ref string apiMessage)
        {
            var keyUpdated = false;
            var abEntry = QueryDatabaseByKey(key, (AbEntrySchema)schema, scope, ref apiMessage, package.IsDefault);
            if (abEntry != null)
            {
                bool modified = false;
                GlobalEditMerge.PreprocessSecurity((AbEntrySchema)schema, abEntry);
                foreach (GlobalEditField item in package.Fields)
                {
                    GlobalEditMerge.MergeABChanges(item, (AbEntrySchema)schema, abEntry, user, schemaProvider, ref modified);
                }
                // Security preprocessing runs again after merging, so security properties changed
                // by the merges get the same processing before the save.
                GlobalEditMerge.PreprocessSecurity((AbEntrySchema)schema, abEntry);
                if (modified)
                {
                    Update(abEntry, (AbEntrySchema)schema, scope, ref apiMessage);
                }
                keyUpdated = true;
            }

            return keyUpdated;
        }


        /// <summary>
        /// Same steps as AbEntryUpdate, but the casts pick the default overloads. The read gets
        /// IsDefault true, so it builds an AbEntryDefaultKey and sets the searcher driver. Update
        /// resolves to the AbEntryDefaultSchema overload, which sets the access driver before
        /// saving.
        /// </summary>
        private bool AbEntryDefaultUpdate(GlobalEditPackage package, MxEntrySchema schema, Scope scope, string key, User user, ISchemaProvider schemaProvider, ref string apiMessage)
        {
            var keyUpdated = false;
            var abEntry = QueryDatabaseByKey(key, (AbEntryDefaultSchema)schema, scope, ref apiMessage, package.IsDefault);
            if (abEntry != null)
            {
                bool modified = false;
                GlobalEditMerge.PreprocessSecurity((AbEntryDefaultSchema)schema, abEntry);
                foreach (GlobalEditField item in package.Fields)
                {
                    GlobalEditMerge.MergeABChanges(item, (AbEntryDefaultSchema)schema, abEntry, user, schemaProvider, ref modified);
                }
                GlobalEditMerge.PreprocessSecurity((AbEntryDefaultSchema)schema, abEntry);
                if (modified)
                {
                    Update(abEntry, (AbEntryDefaultSchema)schema, scope, ref apiMessage);
                }
                keyUpdated = true;
            }

            return keyUpdated;
        }

        /// <summary>
        /// Opportunity edits skip the security preprocessing that the AbEntry and Lead paths run.
        /// Returns true whenever the record was found.
        /// </summary>
        private bool OppUpdate(GlobalEditPackage package, MxEntrySchema schema, Scope scope, string key, User user, ISchemaProvider schemaProvider, ref string apiMessage)
        {
            var keyUpdated = false;
            var oppEntry = QueryDatabaseByKey(key, (OpportunitySchema)schema, scope, ref apiMessage, package.IsDefault);
            if (oppEntry != null)
            {
                bool modified = false;
                foreach (GlobalEditField item in package.Fields)
                {
                    GlobalEditMerge.MergeOppChanges(item, (OpportunitySchema)schema, oppEntry, schemaProvider, ref modified);
                }
                if (modified)
                {
                    Update(oppEntry, (OpportunitySchema)schema, scope, ref apiMessage);
                }
                
                keyUpdated = true;
            }

            return keyUpdated;
        }


        /// <summary>
        /// Merges into a record read through the default key and searcher driver. The
        /// OpportunityDefaultSchema save overload does not touch the driver map, so it runs with
        /// whatever map the preceding read left on the client.
        /// </summary>
        private bool OppDefaultUpdate(GlobalEditPackage package, MxEntrySchema schema, Scope scope, string key, User user, ISchemaProvider schemaProvider, ref string apiMessage)
        {
            var keyUpdated = false;
            var oppEntry = QueryDatabaseByKey(key, (OpportunityDefaultSchema)schema, scope, ref apiMessage, package.IsDefault);
            if (oppEntry != null)
            {
                bool modified = false;
                
                foreach (GlobalEditField item in package.Fields)
                {
                    GlobalEditMerge.MergeOppChanges(item, (OpportunityDefaultSchema)schema, oppEntry, schemaProvider, ref modified);
                }
                if (modified)
                {
                    Update(oppEntry, (OpportunityDefaultSchema)schema, scope, ref apiMessage);
                }

                keyUpdated = true;
            }

            return keyUpdated;
        }


        /// <summary>
        /// Same read-merge-save pattern for cases, with no security preprocessing. Returns true
        /// whenever the record was found.
        /// </summary>
        private bool CaseUpdate(GlobalEditPackage package, MxEntrySchema schema, Scope scope, string key, User user, ISchemaProvider schemaProvider, ref string apiMessage)
        {
            var keyUpdated = false;
            var csEntry = QueryDatabaseByKey(key, (CaseSchema)schema, scope, ref apiMessage, package.IsDefault);
            if (csEntry != null)
            {
                bool modified = false;
                foreach (GlobalEditField item in package.Fields)
                {
                    GlobalEditMerge.MergeCaseChanges(item, (CaseSchema)schema, csEntry, schemaProvider, ref modified);
                }
                if (modified)
                {
                    Update(csEntry, (CaseSchema)schema, scope, ref apiMessage);
                }

                keyUpdated = true;
            }

            return keyUpdated;
        }

        /// <summary>
        /// Default-key variant for cases. As with opportunities, the save leaves the driver map
        /// that the read set.
        /// </summary>
        private bool CaseDefaultUpdate(GlobalEditPackage package, MxEntrySchema schema, Scope scope, string key, User user, ISchemaProvider schemaProvider, ref string apiMessage)
        {
            var keyUpdated = false;
            var csEntry = QueryDatabaseByKey(key, (CaseDefaultSchema)schema, scope, ref apiMessage, package.IsDefault);
            if (csEntry != null)
            {
                bool modified = false;
                foreach (GlobalEditField item in package.Fields)
                {
                    GlobalEditMerge.MergeCaseChanges(item, (CaseDefaultSchema)schema, csEntry, schemaProvider, ref modified);
                }
                if (modified)
                {
                    Update(csEntry, (CaseDefaultSchema)schema, scope, ref apiMessage);
                }

                keyUpdated = true;
            }

            return keyUpdated;
        }

        /// <summary>
        /// One cleaned name per field in input order, duplicates kept.
        /// </summary>
        private List<string> GetFieldList(List<GlobalEditField> fields)
        {
            var result = new List<string>();
            foreach (var field in fields)
            {
                result.Add(CleanGlobalEditFieldKey(field.MaxFieldKey));
            }
            return result;
        }

        /// <summary>
        /// Strips the first matching entity prefix. "/Case/Status" becomes "Status", and
        /// "/AbEntry/Territory" becomes "TerritoryKey" because only the exact AbEntry name
        /// Territory is renamed. A key with no known prefix comes back unchanged. ConstructScope's
        /// checks depend on this output form.
        /// </summary>
        static internal string CleanGlobalEditFieldKey(string fieldKey)
        {

            if (fieldKey.StartsWith("/AbEntry/"))
            {
                string key =  fieldKey.Substring("/AbEntry/".Length);
                if (key == "Territory")
                {
                    key = "TerritoryKey";
                }
                return key;
            }
            else if (fieldKey.StartsWith("/Opportunity/"))
            {
                return fieldKey.Substring("/Opportunity/".Length);
            }
            else if (fieldKey.StartsWith("/Case/"))
            {
                return fieldKey.Substring("/Case/".Length);
            }
            else if (fieldKey.StartsWith("/Lead/"))
            {
                return fieldKey.Substring("/Lead/".Length);
            }
            return fieldKey;
        }

        /// <summary>
        /// The first field with a recognised prefix decides the result, and later fields are not
        /// checked against it. An empty list, or one with no known prefix, yields none, and the
        /// caller then falls back to package.Entity.
        /// </summary>
        internal static GlobalEditEntityType getGlobalEditEntity(List<GlobalEditField> fields)
        {
            foreach (var field in fields)
            {
                var key = field.MaxFieldKey;
                if (key.StartsWith("/AbEntry/"))
                {
                    return GlobalEditEntityType.AbEntry;
                }
                else if (key.StartsWith("/Opportunity/"))
                {
                    return GlobalEditEntityType.Opportinty;
                }
                else if (key.StartsWith("/Case/"))
                {
                    return GlobalEditEntityType.Case;
                }
                else if (key.StartsWith("/Lead/"))
                {
                    return GlobalEditEntityType.Lead;
                }
            }

            return GlobalEditEntityType.none;
        }

        /// <summary>
        /// Builds a minimal user schema holding Key and Role/SalesManager, reads the user whose Uid
        /// equals that of the key parsed from currentUserId, and asks only for Role/SalesManager.
        /// Returns the first match, or null when the read does not return SC_OK. The result is
        /// passed to the AbEntry merges.
        /// </summary>
        public User ReadCurrentUser(string currentUserId)
        {
            User user = null;
            UserKey userKey = new UserKey();
            userKey.Assign(currentUserId);
            MxUidKeyClause clause = new MxUidKeyClause("Key", "$EQ", userKey.Uid);
            RoleSchema roleSchema = new RoleSchema(m_client.Environment, new FieldCode("Role"));
            // The factory ignores its argument and always names the property SalesManager,
            // matching the path used in the read scope.
            roleSchema.AddProperty("SalesManager", (FieldCode) => new MxBooleanSchema(m_client.Environment, new FieldCode("SalesManager")));

            UserSchema schema = new UserSchema(m_client.Environment, new FieldCode("User"));
            schema.AddProperty("Key", (FieldCode) => new MxUidKeySchema(m_client.Environment, FieldCode));
            schema.AddProperty("Role", roleSchema);
            ReadEntityOperation<UserSchema, User> operation
                = new ReadEntityOperation<UserSchema, User>("User", new UserTransformer(schema), schema, new Scope() { "Role/SalesManager" }, clause);
            QuaneTecClient.Result result = m_client.Execute(m_client.Read, new Operation[] { operation });
            if (result.Code == StatusCode.SC_OK)
            {
                user = operation.GetData().FirstOrDefault();
            }

            return user;
        }

        /// <summary>
        /// Returns the entry only when exactly one record matches. Zero or several matches give
        /// null and leave apiMessage unchanged. A non-OK result gives null, with apiMessage set to
        /// the first message plus its trace on a new line, when the result carries any message. The
        /// isDefault flag selects the key type and whether the driver map is replaced.
        /// </summary>
        public AbEntry QueryDatabaseByKey(string key, AbEntrySchema schema, Scope scope, ref string apiMessage, bool isDefault)
        {
            AbEntry abEntry = null;
            MxEntityKeyClause clause = null;
            AbEntryReadOperation operation = null;
            

            if (!isDefault)
            {
                AbEntryKey abEntryKey = new AbEntryKey();
                abEntryKey.Assign(key);
                clause = new MxEntityKeyClause("Key", "$EQ", abEntryKey);
                 operation = new AbEntryReadOperation(new AbEntryTransformer(schema), schema, scope, clause);
            }
            else
            {
                AbEntryDefaultKey abEntryKey = new AbEntryDefaultKey();
                abEntryKey.Assign(key);
                clause = new MxEntityKeyClause("Key", "$EQ", abEntryKey);
                operation = new AbEntryReadOperation(new AbEntryTransformer(schema), schema, scope, clause);
                // Clearing first leaves this searcher as the only driver entry on the shared
                // client, and it stays that way after this call returns.
                m_client.Drivers.Clear();
                m_client.Drivers["IAbEntrySearcher"] = "Valraria.Model.Access.Sql.AbEntrySearcher"; // Out of concern for security, we limit the access to default SideCar IAbEntrySearcher
            }

            QuaneTecClient.Result result = m_client.Execute(m_client.AbEntryRead, new Operation[] { operation });
            if (result.Code == StatusCode.SC_OK)
            {
                var entrys = operation.GetData();
                // A record is accepted only when exactly one matches, never the first of several.
                if (entrys.Count() == 1)
                {
                    abEntry = entrys.First();
                }
            }
            else if (result.Msg.Count > 0)
            {
                apiMessage = result.Msg[0].Message;
                if (result.Msg[0].Trace != null)
                {
                    apiMessage = apiMessage + "\n" + result.Msg[0].Trace;
                }
            }

            return abEntry;
        }


        /// <summary>
        /// Numeric values follow the order of the prefix checks in getGlobalEditEntity; none marks
        /// that no entity was found.
        /// </summary>
        public enum GlobalEditEntityType
        {
            none = 0,
            AbEntry = 1,
            Opportinty = 2,
            Case = 3,
            Lead = 4
        }

        /// <summary>
        /// Compared with the integer Value of a lead's Status property; Converted and Archived are
        /// the two states the loop skips.
        /// </summary>
        public enum LeadStatusSchema_Status
        {
            Unknown = 0,
            Active = 1,
            Converted = 2,
            Archived = 3
        }

        /// <summary>
        /// Opportunity counterpart of the AbEntry read. It uses OpportunityDefaultKey and replaces
        /// the driver map only when isDefault is set, and returns a record only on exactly one
        /// match.
        /// </summary>
        public Opportunity QueryDatabaseByKey(string key, OpportunitySchema schema, Scope scope, ref string apiMessage, bool isDefault)
        {
            Opportunity opportunity = null;
            MxEntityKeyClause clause = null;
            OpportunityReadOperation operation = null;
            if (!isDefault)
            {
                OpportunityKey oppKey = new OpportunityKey();
                oppKey.Assign(key);
                clause = new MxEntityKeyClause("Key", "$EQ", oppKey);

                operation = new OpportunityReadOperation(new OpportunityTransformer(schema), schema, scope, clause);
            }
            else
            {
                var oppDefaultKey = new OpportunityDefaultKey();
                oppDefaultKey.Assign(key);
                clause = new MxEntityKeyClause("Key", "$EQ", oppDefaultKey);

                operation = new OpportunityReadOperation(new OpportunityTransformer(schema), schema, scope, clause);
                m_client.Drivers.Clear();
                m_client.Drivers["IOpportunitySearcher"] = "Valraria.Model.Access.Sql.OpportunitySearcher"; // Out of concern for security, we limit the access to default SideCar IOpportunitySearcher
            }

            QuaneTecClient.Result result = m_client.Execute(m_client.OpportunityRead, new Operation[] { operation });
            if (result.Code == StatusCode.SC_OK)
            {
                var opps = operation.GetData();
                if (opps.Count() == 1)
                {
                    opportunity = opps.First();
                }
            }
            else if (result.Msg.Count > 0)
            {
                apiMessage = result.Msg[0].Message;
                if (result.Msg[0].Trace != null)
                {
                    apiMessage = apiMessage + "\n" + result.Msg[0].Trace;
                }
            }

            return opportunity;
        }
        /// <summary>
        /// Case counterpart, with the same exactly-one rule, error text, and driver replacement for
        /// default keys.
        /// </summary>
        public Case QueryDatabaseByKey(string key, CaseSchema schema, Scope scope, ref string apiMessage, bool isDefault)
        {
            Case cs = null;
            CaseReadOperation operation = null;
            MxEntityKeyClause clause = null;
            if (!isDefault)
            {
                CaseKey csKey = new CaseKey();
                csKey.Assign(key);
                clause = new MxEntityKeyClause("Key", "$EQ", csKey);
                operation = new CaseReadOperation(new CaseTransformer(schema), schema, scope, clause);
            }
            else
            {
                var csDefaultKey = new CaseDefaultKey();
                csDefaultKey.Assign(key);
                clause = new MxEntityKeyClause("Key", "$EQ", csDefaultKey);
                operation = new CaseReadOperation(new CaseTransformer(schema), schema, scope, clause);
                m_client.Drivers.Clear();
                m_client.Drivers["ICaseSearcher"] = "Valraria.Model.Access.Sql.CaseSearcher"; // Out of concern for security, we limit the access to default SideCar ICaseSearcher
            }

            QuaneTecClient.Result result = m_client.Execute(m_client.CaseRead, new Operation[] { operation });
            if (result.Code == StatusCode.SC_OK)
            {
                var cases = operation.GetData();
                if (cases.Count() == 1)
                {
                    cs = cases.First();
                }
            }
            else if (result.Msg.Count > 0)
            {
                apiMessage = result.Msg[0].Message;
                if (result.Msg[0].Trace != null)
                {
                    apiMessage = apiMessage + "\n" + result.Msg[0].Trace;
                }
            }

            return cs;
        }

        /// <summary>
        /// Lead read with no default branch, so it never touches the driver map. Null is returned
        /// on zero, several, or a failed read.
        /// </summary>
        public Lead QueryDatabaseByKey(string key, LeadSchema schema, Scope scope, ref string apiMessage)
        {
            Lead lead = null;
            LeadKey leadKey = new LeadKey();
            leadKey.Assign(key);
            MxEntityKeyClause clause = new MxEntityKeyClause("Key", "$EQ", leadKey);
            LeadReadOperation operation = new LeadReadOperation(new LeadTransformer(schema), schema, scope, clause);

            QuaneTecClient.Result result = m_client.Execute(m_client.LeadRead, new Operation[] { operation });
            if (result.Code == StatusCode.SC_OK)
            {
                var leads = operation.GetData();
                if (leads.Count() == 1)
                {
                    lead = leads.First();
                }
            }
            else if (result.Msg.Count > 0)
            {
                apiMessage = result.Msg[0].Message;
                if (result.Msg[0].Trace != null)
                {
                    apiMessage = apiMessage + "\n" + result.Msg[0].Trace;
                }
            }

            return lead;
        }

        /// <summary>
        /// Returns true only for SC_OK. On failure it copies the first message plus its trace into
        /// apiMessage, when the result has one. The save runs with whatever driver map the earlier
        /// read left on the client.
        /// </summary>
        public bool Update(AbEntry abEntry, AbEntrySchema abschema, Scope scope, ref string apiMessage)
        {
            bool status = false;

            AbEntrySaveOperation operation = new AbEntrySaveOperation(new AbEntryTransformer(abschema), abEntry);
            QuaneTecClient.Result result
                = m_client.Execute(m_client.AbEntryUpdate, new Operation[] { operation });

            status = result.Code == StatusCode.SC_OK;
            if (!status && (result.Msg.Count > 0))
            {
                apiMessage = result.Msg[0].Message;
                if (result.Msg[0].Trace != null)
                {
                    apiMessage = apiMessage + "\n" + result.Msg[0].Trace;
                }
            }

            return status;
        }


        /// <summary>
        /// The default AbEntry save clears the driver map again and sets only the access driver,
        /// which replaces the searcher entry the read installed. That entry stays on the client
        /// afterwards.
        /// </summary>
        public bool Update(AbEntry abEntry, AbEntryDefaultSchema abschema, Scope scope, ref string apiMessage)
        {
            bool status = false;

            AbEntrySaveOperation operation = new AbEntrySaveOperation(new AbEntryTransformer(abschema), abEntry);
            m_client.Drivers.Clear();
            m_client.Drivers["IAbEntryAccess"] = "Valraria.Model.Access.Sql.AbEntryAccess"; // Out of concern for security, we limit the access to default SideCar IAbEntryAccess
            QuaneTecClient.Result result
                = m_client.Execute(m_client.AbEntryUpdate, new Operation[] { operation });

            status = result.Code == StatusCode.SC_OK;
            if (!status && (result.Msg.Count > 0))
            {
                apiMessage = result.Msg[0].Message;
                if (result.Msg[0].Trace != null)
                {
                    apiMessage = apiMessage + "\n" + result.Msg[0].Trace;
                }
            }

            return status;
        }

        /// <summary>
        /// Saves through OpportunityUpdate and returns true only for SC_OK, reporting the first
        /// failure message and its trace.
        /// </summary>
        public bool Update(Opportunity oppEntry, OpportunitySchema oppschema, Scope scope, ref string apiMessage)
        {
            bool status = false;

            OpportunitySaveOperation operation = new OpportunitySaveOperation(new OpportunityTransformer(oppschema), oppEntry);
            
            QuaneTecClient.Result result
                = m_client.Execute(m_client.OpportunityUpdate, new Operation[] { operation });

            status = result.Code == StatusCode.SC_OK;
            if (!status && (result.Msg.Count > 0))
            {
                apiMessage = result.Msg[0].Message;
                if (result.Msg[0].Trace != null)
                {
                    apiMessage = apiMessage + "\n" + result.Msg[0].Trace;
                }
            }
            return status;
        }

        /// <summary>
        /// Same body as the non-default overload; the schema type only picks this overload, and the
        /// driver map is left as the read set it.
        /// </summary>
        public bool Update(Opportunity oppEntry, OpportunityDefaultSchema oppschema, Scope scope, ref string apiMessage)
        {
            bool status = false;

            OpportunitySaveOperation operation = new OpportunitySaveOperation(new OpportunityTransformer(oppschema), oppEntry);

            QuaneTecClient.Result result
                = m_client.Execute(m_client.OpportunityUpdate, new Operation[] { operation });

            status = result.Code == StatusCode.SC_OK;
            if (!status && (result.Msg.Count > 0))
            {
                apiMessage = result.Msg[0].Message;
                if (result.Msg[0].Trace != null)
                {
                    apiMessage = apiMessage + "\n" + result.Msg[0].Trace;
                }
            }
            return status;
        }

        /// <summary>
        /// Case save with the same success test and error text as the other Update overloads.
        /// </summary>
        public bool Update(Case csEntry, CaseSchema csschema, Scope scope, ref string apiMessage)
        {
            bool status = false;

            CaseSaveOperation operation = new CaseSaveOperation(new CaseTransformer(csschema), csEntry);

            QuaneTecClient.Result result
                = m_client.Execute(m_client.CaseUpdate, new Operation[] { operation });

            status = result.Code == StatusCode.SC_OK;
            if (!status && (result.Msg.Count > 0))
            {
                apiMessage = result.Msg[0].Message;
                if (result.Msg[0].Trace != null)
                {
                    apiMessage = apiMessage + "\n" + result.Msg[0].Trace;
                }
            }
            return status;
        }
        /// <summary>
        /// Default-case save; like the opportunity one, it changes no drivers.
        /// </summary>
        public bool Update(Case csEntry, CaseDefaultSchema csschema, Scope scope, ref string apiMessage)
        {
            bool status = false;

            CaseSaveOperation operation = new CaseSaveOperation(new CaseTransformer(csschema), csEntry);

            QuaneTecClient.Result result
                = m_client.Execute(m_client.CaseUpdate, new Operation[] { operation });

            status = result.Code == StatusCode.SC_OK;
            if (!status && (result.Msg.Count > 0))
            {
                apiMessage = result.Msg[0].Message;
                if (result.Msg[0].Trace != null)
                {
                    apiMessage = apiMessage + "\n" + result.Msg[0].Trace;
                }
            }
            return status;
        }

        /// <summary>
        /// Lead save, called only when a merge set modified and the lead was neither converted nor
        /// archived.
        /// </summary>
        public bool Update(Lead leadEntry, LeadSchema leadschema, Scope scope, ref string apiMessage)
        {
            bool status = false;

            LeadSaveOperation operation = new LeadSaveOperation(new LeadTransformer(leadschema), leadEntry);

            QuaneTecClient.Result result
                = m_client.Execute(m_client.LeadUpdate, new Operation[] { operation });

            status = result.Code == StatusCode.SC_OK;
            if (!status && (result.Msg.Count > 0))
            {
                apiMessage = result.Msg[0].Message;
                if (result.Msg[0].Trace != null)
                {
                    apiMessage = apiMessage + "\n" + result.Msg[0].Trace;
                }
            }

            return status;
        }

        /// <summary>
        /// Creates a note through NoteCreate and returns true only for SC_OK; the caller discards
        /// both the result and apiMessage.
        /// </summary>
        public bool Insert(Note entry, NoteSchema schema, Scope scope, ref string apiMessage)
        {
            bool status = false;

            NoteSaveOperation operation = new NoteSaveOperation(new NoteTransformer(schema), entry);
            QuaneTecClient.Result result = m_client.Execute(m_client.NoteCreate, new Operation[] { operation });
            status = result.Code == StatusCode.SC_OK;
            if (!status && (result.Msg.Count > 0))
            {
                apiMessage = result.Msg[0].Message;
                if (result.Msg[0].Trace != null)
                {
                    apiMessage = apiMessage + "\n" + result.Msg[0].Trace;
                }
            }
            return status;
        }
        /// <summary>
        /// Key is always added first, then each field's cleaned name in input order, duplicates
        /// included. Paired properties are added for one-sided edits. Example: fields
        /// "/AbEntry/SecAccess/Read" and "/AbEntry/Territory" give Key, SecAccess/Read and
        /// TerritoryKey, then SecAccess/Write and AccountManager.
        /// </summary>
        private Scope ConstructScope(List<GlobalEditField> fields)
        {
            Scope scope = new Scope();
            scope.Add("Key");
            bool mergeReadAccess = false;
            bool mergeWriteAccess = false;
            bool mergeTerritory = false;
            bool mergeAccountManager = false;
            foreach(var field in fields)
            {
                var key = CleanGlobalEditFieldKey(field.MaxFieldKey);
                if( key == "SecAccess/Read")
                {
                    mergeReadAccess = true;
                }
                if( key == "SecAccess/Write")
                {
                    mergeWriteAccess = true;
                }
                if( key == "TerritoryKey")
                {
                    mergeTerritory = true;
                }
                if( key == "AccountManager")
                {
                    mergeAccountManager = true;
                }
                scope.Add(key);
            }


            // Editing only one access level still reads the other, so the record reaches the merge
            // and save with both levels loaded.
            if( mergeReadAccess && ! (mergeWriteAccess))
            {
                scope.Add("SecAccess/Write");
            }

            if( mergeWriteAccess && !(mergeReadAccess))
            {
                scope.Add("SecAccess/Read");
            }

            // A territory edit also brings in AccountManager unless AccountManager is itself one
            // of the edited fields.
            if( mergeTerritory && ! mergeAccountManager )
            {
                scope.Add("AccountManager");
            }

            return scope;
        }
    }
}
