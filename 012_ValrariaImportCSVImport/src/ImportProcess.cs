/*
 * Imports parsed CSV rows into the database by running each row through the package's ordered list
 * of phases. ProcessImportPackage first prepares the schema field items for each phase's mapped
 * fields. It then sends every row through its phases in order, and each per-entity method builds a
 * candidate record from the row, checks it against the phase's source filter, picks insert, update
 * or skip through the matching rules, writes the record and attaches notes. Phases pass data to
 * later phases only through key properties stored on the row, so a child phase depends on its
 * parent phase having run earlier for the same row. Each row's outcome is kept in its bProcessed,
 * bSkipped and bFailed flags and its logMessages, and the history object receives start, per-row,
 * periodic and finish calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Valraria.Import.CSVImport.JSON;
using QuaneTec.Client;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.TJson;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Valraria.Import.CSVImport
{
    /// <summary>
    /// Holds one set of collaborators and one environment, and uses them for every row and phase of
    /// an import run. All per-row state lives on the ImportRow passed in, so one instance keeps no
    /// row data between rows.
    /// </summary>
    public class ImportProcess
    {
        /// <summary>
        /// Does all reads and writes: queries for matching, inserts, updates, and the reads and
        /// writes of address keys.
        /// </summary>
        private IDatabase m_Database;
        /// <summary>
        /// Builds typed candidate records and note lists from a row and a phase's field map.
        /// </summary>
        private ITransform m_Transform;
        /// <summary>
        /// Merges an import candidate into a matched record, and reports whether the result should
        /// be written.
        /// </summary>
        private IMerge m_Merge;
        /// <summary>
        /// Supplies the schema for each entity type; every read passes m_env.
        /// </summary>
        private ISchemaProvider m_SchemaProvider;
        /// <summary>
        /// Builds the field scope for a phase from its entity type and map.
        /// </summary>
        private IScopeProvider m_ScopeProvider;
        /// <summary>
        /// Receives run progress: start with the row count, each finished row, periodic flushes,
        /// favorite list choices and the finish.
        /// </summary>
        private IHistory m_History;
        /// <summary>
        /// Passed to every schema read, so it decides which schema every phase works against.
        /// </summary>
        private MxEnvironment m_env;

        /// <summary>
        /// Builds the built-in implementations from the client and takes the environment from the
        /// client. Only the history object comes from the caller.
        /// </summary>
        public ImportProcess(QuaneTecClient client, IHistory history)
        {
            m_Database = new BuiltInDatabase(client);
            m_Merge = new BuiltInMerge();
            m_Transform = new BuiltInTransformer();
            m_SchemaProvider = new BuiltInSchemaProvider(client);
            m_ScopeProvider = new BuiltInScopeProvider();
            m_History = history;
            m_env = client.Environment;
        }

        /// <summary>
        /// Takes every collaborator from the caller. No client is given to this constructor, so it
        /// creates its own environment.
        /// </summary>
        public ImportProcess(IDatabase database, ITransform transform, IMerge merge, ISchemaProvider schemaProvider, IScopeProvider scopeProvider, IHistory history)
        {
            m_Database = database;
            m_Transform = transform;
            m_Merge = merge;
            m_SchemaProvider = schemaProvider;
            m_ScopeProvider = scopeProvider;
            m_History = history;
            // The environment is constructed with one compatibility value and then has
            // CompatibilityLevel set to a different one. The schema reads of all phases use the
            // result.
            m_env = new MxEnvironment((Compatibility)0x000000D9);
            m_env.CompatibilityLevel = (Compatibility)0x000000D1;
        }

        /// <summary>
        /// Runs the whole import. It prepares the schemas, then runs every phase on every row, and
        /// reports to the history object. Failures inside a phase are caught for each row and
        /// phase, so one bad row does not stop the run.
        /// </summary>
        public void ProcessImportPackage(ImportPackage package, IEnumerable<ImportRow> Rows)
        {
            // Rows is enumerated here for the count and again in the row loop. It must yield the
            // same rows both times, or the count given to SetStarted will not match the rows
            // processed.
            var rowCount = Rows.Count();
            // Marks the last periodic flush. Together with the check after each row, it limits
            // UpdateHistory calls to about one every 30 seconds.
            var lastHistoryUpdate = DateTime.UtcNow;

            m_History.SetStarted(rowCount);

            // Favorite list settings are optional. When they are present, they are recorded before
            // any row is processed.
            if(package.FavoriteList != null)
            {
                SetFavoriteList(package.FavoriteList);
            }
            // Prepares each phase's schema with the field names its map uses, before any row runs.
            // Company, contact and individual phases all use the AbEntry schema. Address phases
            // and any other entity types get no preparation here.
            foreach (var phase in package.Phases)
            {
                if (phase.EntityType == PhaseEntityType.company ||
                    phase.EntityType == PhaseEntityType.contact ||
                    phase.EntityType == PhaseEntityType.individual)
                {
                    var abEntrySchema = m_SchemaProvider.ReadAbEntrySchema(m_env);
                    var phaseFields = GetFieldNameList(phase.Map);

                    m_SchemaProvider.InitializeTableFieldItems(abEntrySchema, phaseFields);
                }
                else if (phase.EntityType == PhaseEntityType.opportunity)
                {
                    var opportunitySchema = m_SchemaProvider.ReadOpportunitySchema(m_env);
                    var phaseFields = GetFieldNameList(phase.Map);

                    m_SchemaProvider.InitializeTableFieldItems(opportunitySchema, phaseFields);
                }
                else if (phase.EntityType == PhaseEntityType.@case)
                {
                    var caseSchema = m_SchemaProvider.ReadCaseSchema(m_env);
                    var phaseFields = GetFieldNameList(phase.Map);

                    m_SchemaProvider.InitializeTableFieldItems(caseSchema, phaseFields);
                }
                else if (phase.EntityType == PhaseEntityType.lead)
                {
                    var leadSchema = m_SchemaProvider.ReadLeadSchema(m_env);
                    var phaseFields = GetFieldNameList(phase.Map);

                    m_SchemaProvider.InitializeTableFieldItems(leadSchema, phaseFields);
                }
            }

            // Every row runs through every phase in package order. The results of earlier phases
            // for a row live only on that row.
            foreach (var row in Rows)
            {
                // Each row starts as skipped and not failed. A phase clears bSkipped only after it
                // actually writes something, or has notes to add, so a row that no phase touches
                // is reported as skipped.
                row.bProcessed = true;
                row.bSkipped = true;
                row.bFailed = false;
                // The first phase sees none as its previous phase. The entity methods use this to
                // treat a filter miss on the first phase as a blank-row failure instead of a
                // silent pass.
                var previousPhase = PhaseEntityType.none;

                for(int i = 0 , n = package.Phases.Count; i < n; i++)
                {
                    var phase = package.Phases[i];
                    var nextPhase = PhaseEntityType.none;

                    // Looks ahead to the next phase, stepping over one address phase. Example: for
                    // phases [company, address, contact] at i = 0, the next is address, and 0 < 3
                    // - 2, so nextPhase becomes contact. For [company, address], 0 < 0 fails, so
                    // nextPhase stays address.
                    if (i < (n - 1))
                    {
                        nextPhase = package.Phases[i + 1].EntityType;
                        if (nextPhase == PhaseEntityType.address && (i < n - 2))
                        {
                            nextPhase = package.Phases[i + 2].EntityType;
                        }
                    }

                    // The entity-type prefix goes in front of every log message this phase writes.
                    var modulePrefix = String.Format(ImportString.HEADER_MODULEPREFIX, phase.EntityType);

                    // Once any phase fails the row, the remaining phases do nothing. previousPhase
                    // still advances, so it always names the phase just before the current one.
                    if (row.bFailed)
                    {
                        previousPhase = phase.EntityType;
                        continue;
                    }

                    // Sends the row to the matching entity method. Any exception that escapes it
                    // marks the row failed and logs the message, so the later phases of this row
                    // are skipped. Entity types not listed here do nothing for the row.
                    if (phase.EntityType == PhaseEntityType.company ||
                        phase.EntityType == PhaseEntityType.contact ||
                        phase.EntityType == PhaseEntityType.individual)
                    {
                        try
                        {
                            ProcessAbEntryImportRow(phase, row, previousPhase, nextPhase);
                        }
                        catch (Exception e)
                        {
                            row.bFailed = true;
							string reason = e.Message;
							// A thrown exception normally carries a stack trace. The null check
							// keeps the message alone when there is none.
							if(e.StackTrace != null) {
                            	reason = reason + "\n" + e.StackTrace;
							}
                            row.logMessages.Add(modulePrefix + ImportString.FAIL_REASON_GENERAL_EXCEPTION + reason);
                        }
                    }
                    else if (phase.EntityType == PhaseEntityType.address)
                    {
                        try
                        {
                            // Address phases get no nextPhase. They never feed the lowest-child
                            // rule in ResolveAction.
                            ProcessAddressImportRow(phase, row, previousPhase);
                        }
                        catch (Exception e)
                        {
                            row.bFailed = true;
							string reason = e.Message;
							if(e.StackTrace != null) {
                            	reason = reason + "\n" + e.StackTrace;
							}
                            row.logMessages.Add(modulePrefix + ImportString.FAIL_REASON_GENERAL_EXCEPTION + reason);
                        }
                    }
                    else if (phase.EntityType == PhaseEntityType.opportunity)
                    {
                        try
                        {
                            // Opportunity and case phases pass a fixed true for the lowest-child
                            // flag inside their own methods, so they need no lookahead.
                            ProcessOpportunityImportRow(phase, row, previousPhase);
                        }
                        catch (Exception e)
                        {
                            row.bFailed = true;
							string reason = e.Message;
							if(e.StackTrace != null) {
                            	reason = reason + "\n" + e.StackTrace;
							}
                            row.logMessages.Add(modulePrefix + ImportString.FAIL_REASON_GENERAL_EXCEPTION + reason);
                        }
                    }
                    else if (phase.EntityType == PhaseEntityType.@case)
                    {
                        try
                        {
                            ProcessCaseImportRow(phase, row, previousPhase);
                        }
                        catch (Exception e)
                        {
                            row.bFailed = true;
							string reason = e.Message;
							if(e.StackTrace != null) {
                            	reason = reason + "\n" + e.StackTrace;
							}
                            row.logMessages.Add(modulePrefix + ImportString.FAIL_REASON_GENERAL_EXCEPTION + reason);
                        }
                    }
                    else if (phase.EntityType == PhaseEntityType.lead)
                    {
                        try
                        {
                            // Lead phases, like ab entry phases, use the lookahead to decide
                            // whether a single Skip match fails the row.
                            ProcessLeadImportRow(phase, row, previousPhase, nextPhase);
                        }
                        catch (Exception e)
                        {
                            row.bFailed = true;
							string reason = e.Message;
							if(e.StackTrace != null) {
                            	reason = reason + "\n" + e.StackTrace;
							}
                            row.logMessages.Add(modulePrefix + ImportString.FAIL_REASON_GENERAL_EXCEPTION + reason);
                        }
                    }
                    // Updated after every phase, including one that failed or did nothing, so the
                    // next phase sees the real predecessor type.
                    previousPhase = phase.EntityType;
                }
                
                // Every row reaches the history after all its phases, whatever its final flags.
                m_History.AddRowToHistory(row);

                // Checked only after a row is finished, so one slow row can stretch the gap
                // between flushes past 30 seconds.
                if ((DateTime.UtcNow - lastHistoryUpdate).TotalSeconds >= 30.0d)
                {
                    lastHistoryUpdate = DateTime.UtcNow;
                    m_History.UpdateHistory();
                }
            }
            // Reached only when no exception escapes the loops. The per-phase try blocks do not
            // cover exceptions thrown by the history or schema provider calls outside them.
            m_History.SetFinished();
        }

        /// <summary>
        /// Handles company, individual and contact phases. The steps are build the candidate, apply
        /// the source filter, resolve the matching action, then insert, merge-and-update or record
        /// a skip. On success it stores the record key on the row so child phases can link to it.
        /// </summary>
        public void ProcessAbEntryImportRow(Phase phase, ImportRow r, PhaseEntityType previousPhase, PhaseEntityType nextPhase)
        {
            // Assume data model has been initialized and that phase has been validated
            var abEntrySchema = m_SchemaProvider.ReadAbEntrySchema(m_env);
            // The empty string is the evaluator's constructor argument. The filter itself comes
            // from the phase source query below.
            var abEntryNodeEvaluator = new QueryEvaluator<AbEntry>("");
            var phaseScope = m_ScopeProvider.GetScopeFromMap(phase.EntityType, phase.Map);
            var modulePrefix = String.Format(ImportString.HEADER_MODULEPREFIX, phase.EntityType);
            // True unless the next non-address phase is contact, opportunity or case. Example:
            // company followed by contact gives false, so in ResolveAction a single match whose
            // action is Skip logs a message but does not fail the row, and the contact phase can
            // still run. Lead is not in the list, so a company before a lead counts as lowest.
            bool isLowestChildPhase = !(nextPhase == PhaseEntityType.contact || nextPhase == PhaseEntityType.opportunity || nextPhase == PhaseEntityType.@case);
            AbEntry importCandidate = null;
            // Filled by the transform. It is used as the scope for matching queries, insert and
            // update in this method.
            Scope scopeUpdate = null;

            if (phase.EntityType == PhaseEntityType.company)
            {
                importCandidate = m_Transform.TransformRowToCompany(modulePrefix, r, abEntrySchema, m_SchemaProvider, phase.Map, phaseScope, out scopeUpdate);
            }
            else if (phase.EntityType == PhaseEntityType.individual)
            {
                importCandidate = m_Transform.TransformRowToIndividual(modulePrefix, r, abEntrySchema, m_SchemaProvider, phase.Map, phaseScope, out scopeUpdate);
            }
            else if (phase.EntityType == PhaseEntityType.contact)
            {
                // A contact is built only when an earlier phase left a company or individual key
                // on the row, or when contact is the first phase. Otherwise the phase returns and
                // leaves the row flags unchanged.
                if (!String.IsNullOrEmpty(r.AssociatedKeyCompanyIndividual) || previousPhase == PhaseEntityType.none)
                {
                    importCandidate = m_Transform.TransformRowToContact(modulePrefix, r, abEntrySchema, m_SchemaProvider, phase.Map, phaseScope, out scopeUpdate);
                }
                else
                {
                    return;
                }
            }
            // A null candidate makes the phase do nothing, and the row stays skipped unless
            // another phase writes.
            if (importCandidate == null)
            {
                return;
            }
            // The transform can mark the row failed, for example on a bad field value. Stopping
            // here keeps a partly built record out of the database.
            if (r.bFailed)
            {
                return;
            }

            Clause importClause = null;
            var bClauseFail = false;
            // The phase source query is cleaned, parsed as JSON and turned into a clause against
            // the AbEntry schema, then evaluated on the candidate. Any exception on this path,
            // whether in cleaning, parsing, deserializing or evaluating, fails the row with the
            // selector reason.
            try
            {
                // Convert our compatipatable clause string (with "ReplaceLabel" in AbLookup fields) to a clean query
                string cleanQueryString = QueryClean.CleanQuery(phase.Source.Row.Query);
                var clauseTransformer = new AbEntryTransformer(abEntrySchema).CreateClauseTransformer();
                var jsonReader = new JsonTextReader(new System.IO.StringReader(cleanQueryString));
                // With date parsing off, Json.NET leaves date-like strings as string tokens, so
                // the clause transformer receives the literal text from the query.
                jsonReader.DateParseHandling = DateParseHandling.None;
                var importClauseToken = JToken.Load(jsonReader);
                clauseTransformer.Deserialize(importClauseToken, ref importClause);

                // A true result means the candidate satisfies the source filter and processing
                // continues, whatever the variable name suggests.
                bClauseFail = abEntryNodeEvaluator.Evaluate(importClause, importCandidate);
            }
            catch
            {
                r.bFailed = true;
                r.logMessages.Add(modulePrefix + ImportString.FAIL_REASON_SELECTOR);
                return;
            }
            // A candidate that does not satisfy the filter fails the row only when this is the
            // first phase. After a parent phase, the phase just yields and the row keeps the
            // outcome of the earlier phases.
            if(!bClauseFail)
            {
                if(previousPhase == PhaseEntityType.none)
                {                   
                    r.logMessages.Add(modulePrefix + ImportString.FAIL_REASON_BLANK);
                    r.bFailed = true;
                }
                return;
            }
            
            // Notes are built before matching so they can be attached to either the inserted
            // record or the matched record.
            var noteSchema = m_SchemaProvider.ReadNoteSchema(m_env);
            var notes = m_Transform.TransformRowToNoteList(r, noteSchema, phase.Map);
            MxMultiValue matchedRecord = null;

            // matchedRecord is filled only when a rule finds exactly one record. The Update and
            // Skip-with-match branches below depend on that value.
            var matchingAction = ResolveAction(modulePrefix, phase.EntityType, isLowestChildPhase, importCandidate, phase.Target.MatchingRules, abEntrySchema, scopeUpdate, ref matchedRecord, r);
            if (matchingAction == ImportMatchingAction.Insert)
            {
                try
                {
                    var insertResultMessage = "";
                    // After a successful insert, the new key is stored on the row for child
                    // phases, and then notes are attached to it. The row is marked written only if
                    // every note also inserts. Clearing logMessages also drops messages written
                    // earlier for this row, such as a non-failing skip message from a parent
                    // phase.
                    if (m_Database.Insert(importCandidate, abEntrySchema, scopeUpdate, ref insertResultMessage))
                    {
                        if (phase.EntityType == PhaseEntityType.company || phase.EntityType == PhaseEntityType.individual)
                        {
                            r.AssociatedKeyCompanyIndividual = importCandidate.Key.Value;
                        }
                        else if (phase.EntityType == PhaseEntityType.contact)
                        {
                            r.AssociatedKeyContact = importCandidate.Key.Value;
                        }
                        InsertNotes(r, notes, importCandidate.Key.Value);
                        if (!r.bFailed)
                        {
                            r.bSkipped = false;
                            r.logMessages.Clear();
                        }
                    }
                    else
                    {
                        // The database message is kept in the log so the reason for a rejected
                        // insert is visible per row.
                        r.bFailed = true;
                        r.logMessages.Add(modulePrefix + String.Format(ImportString.FAIL_REASON_INSERT_ERROR, insertResultMessage));
                    }
                }
                catch
                {
                    // An exception on the insert path marks the row failed without adding a log
                    // message.
                    r.bFailed = true;
                }
            }
            else if (matchingAction == ImportMatchingAction.Update)
            {
                try
                {
                    // Passed to MergeRecords as its last argument. It is true only for contact
                    // phases and false for company and individual phases.
                    bool bNotEmpty = (phase.EntityType == PhaseEntityType.contact);
                    // The cast relies on ResolveAction having set matchedRecord from an AbEntry
                    // schema query.
                    var mergedRecord = (AbEntry)matchedRecord;
                    var bMergeSuccess = m_Merge.MergeRecords(mergedRecord, importCandidate, phase.Map, bNotEmpty);
                    if (bMergeSuccess)
                    {
                        var updateResultMessage = "";
                        if (m_Database.Update(mergedRecord, abEntrySchema, scopeUpdate, ref updateResultMessage))
                        {
                            if (phase.EntityType == PhaseEntityType.company || phase.EntityType == PhaseEntityType.individual)
                            {
                                r.AssociatedKeyCompanyIndividual = mergedRecord.Key.Value;
                            }
                            else if (phase.EntityType == PhaseEntityType.contact)
                            {
                                r.AssociatedKeyContact = mergedRecord.Key.Value;
                                if(String.IsNullOrEmpty(r.AssociatedKeyCompanyIndividual))
                                {
                                    // An updated contact on a row with no company or individual
                                    // key takes its ParentKey from the matched record. A later
                                    // address phase then has the company key it requires.
                                    r.AssociatedKeyCompanyIndividual = mergedRecord.Property<AbEntryKey>("ParentKey").Value;
                                }
                            }
                            r.bSkipped = false;
                            r.logMessages.Clear();
                        }
                        else
                        {
                            r.bFailed = true;
                            r.logMessages.Add(modulePrefix + String.Format(ImportString.FAIL_REASON_UPDATE_ERROR, updateResultMessage));
                        }
                    }
                    else
                    {
                        // When the merge reports nothing to write, the record is left unchanged.
                        // The row still counts as written if notes will be added to it, and the
                        // matched key is still stored for child phases.
                        if (notes.Count > 0)
                        {
                            r.bSkipped = false;
                        }
                        else
                        {
                            r.logMessages.Add(modulePrefix + ImportString.SKIP_REASON_GENERAL);
                        }
                        if (phase.EntityType == PhaseEntityType.company || phase.EntityType == PhaseEntityType.individual)
                        {
                            r.AssociatedKeyCompanyIndividual = matchedRecord.Key.Value;
                        }
                        else if (phase.EntityType == PhaseEntityType.contact)
                        {
                            r.AssociatedKeyContact = matchedRecord.Key.Value;
                        }
                    }

                    // Notes go to the matched key, which is the same record as mergedRecord. They
                    // are skipped when the update failed.
                    if (!r.bFailed)
                    {
                        InsertNotes(r, notes, matchedRecord.Key.Value);
                    }
                }
                catch (Exception e)
                {
                    // Any exception in the update path is logged with the update error format and
                    // fails the row.
                    r.logMessages.Add(modulePrefix + String.Format(ImportString.FAIL_REASON_UPDATE_ERROR, e.Message));
                    r.bFailed = true;
                }
            }
            else if (matchingAction == ImportMatchingAction.Skip && matchedRecord != null)
            {
                // User selected matching action "Skip", but a match was found; we still need to set particular key values in case
                // a child phase attempts to match on the parent key
                if (phase.EntityType == PhaseEntityType.company || phase.EntityType == PhaseEntityType.individual)
                {
                    // When a record was matched but the action is Skip, no record is written and
                    // the row stays skipped. Only the keys are recorded, so child phases can still
                    // link to the existing record.
                    r.AssociatedKeyCompanyIndividual = matchedRecord.Key.Value;
                }
                else if (phase.EntityType == PhaseEntityType.contact)
                {
                    r.AssociatedKeyContact = matchedRecord.Key.Value;
                }
            }

        }

        /// <summary>
        /// Handles an address phase. It does not match addresses directly. It builds an address
        /// under the row's company or individual key, looks for an equal address under that parent,
        /// then either inserts it and points the parent record at it, or points the parent at the
        /// existing match.
        /// </summary>
        public void ProcessAddressImportRow(Phase phase, ImportRow r, PhaseEntityType previousPhase)
        {
            // Assume data model has been initialized and that phase has been validated
            var addressSchema = m_SchemaProvider.ReadAddressSchema(m_env);
            var addressNodeEvaluator = new QueryEvaluator<Address>("");     // Empty object as parse target since currently not supporting address phase filter
            var phaseScope = m_ScopeProvider.GetScopeFromMap(phase.EntityType, phase.Map);
            var modulePrefix = String.Format(ImportString.HEADER_MODULEPREFIX, phase.EntityType);
            // The address's ParentKey always comes from the company or individual key, even when
            // the previous phase was a contact.
            var associatedCompanyKey = r.AssociatedKeyCompanyIndividual;
            string previousPhaseParentKey = null;

            // The record whose address pointer is updated: the company or individual for those
            // previous phases, or the contact when a contact phase came just before. For any other
            // previous phase it stays null.
            if (previousPhase == PhaseEntityType.company || previousPhase == PhaseEntityType.individual)
            {
                previousPhaseParentKey = r.AssociatedKeyCompanyIndividual;
            }
            else if (previousPhase == PhaseEntityType.contact)
            {
                previousPhaseParentKey = r.AssociatedKeyContact;
            }

            
            Address importCandidate = null;
            // Without a company or individual key on the row, no candidate is built and the phase
            // returns without changing the row.
            if (!String.IsNullOrEmpty(associatedCompanyKey))
            {
                importCandidate = m_Transform.TransformRowToAddress(modulePrefix, r, addressSchema, m_SchemaProvider, phase.Map);
                ((MxEntityKey)importCandidate.Property("ParentKey")).Assign(associatedCompanyKey);
            }
            if (importCandidate == null)
            {
                return;
            }
            if (r.bFailed)
            {
                return;
            }

            Address matchedRecord = null;
            // Matching here uses phaseScope. These are the same fields AddressesMatch compares,
            // and the same fields the insert below writes.
            var matchingAction = ResolveAddressAction(modulePrefix, importCandidate, associatedCompanyKey, addressSchema, phaseScope, ref matchedRecord, r);

            if (matchingAction == ImportMatchingAction.Insert)
            {
                try
                {
                    var insertResultMessage = "";
                    if (m_Database.Insert(importCandidate, addressSchema, phaseScope, ref insertResultMessage))
                    {

                        // Since our insert fails if an _athUsrkey is not present, and Address does not have one as an exposed property,
                        // we need to insert it as it is already in our schema then perform an update to our key
                        var parentKey = new AbEntryKey();
                        // With a contact as the previous phase, this is the contact's key, so the
                        // contact's record is pointed at the new address, not the company's
                        // record. Nothing here inspects what UpdateAddressKey reports, and the row
                        // is marked written once the insert itself succeeds.
                        parentKey.Assign(previousPhaseParentKey);
                        var defaultAbEntrySchema = m_SchemaProvider.ReadAbEntrySchema(m_env);
                        m_Database.UpdateAddressKey(defaultAbEntrySchema, parentKey, importCandidate.Key, ref insertResultMessage);
                        r.bSkipped = false;
                        r.logMessages.Clear();
                    }
                    else
                    {
                        r.bFailed = true;
                        r.logMessages.Add(modulePrefix + String.Format(ImportString.FAIL_REASON_INSERT_ERROR, insertResultMessage));
                    }
                }
                catch (Exception e)
                {
                    // Marks the row failed without adding a log message.
                    r.bFailed = true;
                }
            }
            else if (matchingAction == ImportMatchingAction.Update)
            {
                // No merge is done for an existing address. The parent record is only pointed at
                // the matched address. Example: if the parent currently points at address X and
                // the match is Y, the pointer is changed to Y and the row counts as written. If it
                // already points at Y, nothing is written and the row stays skipped with no
                // message.
                try
                {
                    // We can ignore a merge if the primary key already matches due to our custom insert wokaround, simply update the PK
                    var parentKey = new AbEntryKey();
                    parentKey.Assign(previousPhaseParentKey);
                    var defaultAbEntrySchema = m_SchemaProvider.ReadAbEntrySchema(m_env);

                    var resultMessage = "";
                    var queriedAddressPK = m_Database.ReadAddressKey(defaultAbEntrySchema, parentKey);
                    if (queriedAddressPK != matchedRecord.Key.Value)
                    {
                        m_Database.UpdateAddressKey(defaultAbEntrySchema, parentKey, matchedRecord.Key, ref resultMessage);
                        r.bSkipped = false;
                        r.logMessages.Clear();
                    }
                }
                catch (Exception e)
                {
                    r.logMessages.Add(modulePrefix + String.Format(ImportString.FAIL_REASON_UPDATE_ERROR, e.Message));
                    r.bFailed = true;
                }
            }
        }

        /// <summary>
        /// Same flow as the ab entry method, for opportunities. A candidate is built only when the
        /// row already holds a company or individual key, and its key is stored in
        /// AssociatedKeyOpportunity.
        /// </summary>
        public void ProcessOpportunityImportRow(Phase phase, ImportRow r, PhaseEntityType previousPhase)
        {
            // Assume data model has been initialized and that phase has been validated
            var opportunitySchema = m_SchemaProvider.ReadOpportunitySchema(m_env);
            var opportunityNodeEvaluator = new QueryEvaluator<Opportunity>("");
            var phaseScope = m_ScopeProvider.GetScopeFromMap(phase.EntityType, phase.Map);
            var modulePrefix = String.Format(ImportString.HEADER_MODULEPREFIX, phase.EntityType);
            Opportunity importCandidate = null;
            Scope scopeUpdate = null;

			// Without a parent key, the phase returns without touching the row flags.
			if( ! String.IsNullOrEmpty( r.AssociatedKeyCompanyIndividual ) ) 
			{
				importCandidate = m_Transform.TransformRowToOpportunity(modulePrefix, r, opportunitySchema, m_SchemaProvider, phase.Map, phaseScope, out scopeUpdate);
			}

            if (importCandidate == null)
            {
                return;
            }
            if (r.bFailed)
            {
                return;
            }

            Clause importClause = null;
            var bClauseFail = false;
            try
            {
                // Convert our compatipatable clause string (with "ReplaceLabel" in AbLookup fields) to a clean query
                string cleanQueryString = QueryClean.CleanQuery(phase.Source.Row.Query);
                var clauseTransformer = new OpportunityTransformer(opportunitySchema).CreateClauseTransformer();
                var jsonReader = new JsonTextReader(new System.IO.StringReader(cleanQueryString));
                jsonReader.DateParseHandling = DateParseHandling.None;
                var importClauseToken = JToken.Load(jsonReader);
                clauseTransformer.Deserialize(importClauseToken, ref importClause);

                // A true result means the candidate satisfies the source filter, so the row
                // proceeds.
                bClauseFail = opportunityNodeEvaluator.Evaluate(importClause, importCandidate);
            }
            catch
            {
                r.bFailed = true;
                r.logMessages.Add(modulePrefix + ImportString.FAIL_REASON_SELECTOR);
                return;
            }
            if (!bClauseFail)
            {
                if (previousPhase == PhaseEntityType.none)
                {
                    r.logMessages.Add(modulePrefix + ImportString.FAIL_REASON_BLANK);
                    r.bFailed = true;
                }
                return;
            }

            var noteSchema = m_SchemaProvider.ReadNoteSchema(m_env);
            var notes = m_Transform.TransformRowToNoteList(r, noteSchema, phase.Map);
            MxMultiValue matchedRecord = null;

            // The lowest-child flag is fixed at true, so a single match with action Skip always
            // fails the row. Matching uses phaseScope here, while insert and update below use
            // scopeUpdate from the transform.
            var matchingAction = ResolveAction(modulePrefix, phase.EntityType, true, importCandidate, phase.Target.MatchingRules, opportunitySchema, phaseScope, ref matchedRecord, r);

            if (matchingAction == ImportMatchingAction.Insert)
            {
                try
                {
                    var insertResultMessage = "";
                    if (m_Database.Insert(importCandidate, opportunitySchema, scopeUpdate, ref insertResultMessage))
                    {
                        r.AssociatedKeyOpportunity = importCandidate.Key.Value;
                        InsertNotes(r, notes, importCandidate.Key.Value);
                        if (!r.bFailed)
                        {
                            r.bSkipped = false;
                            r.logMessages.Clear();
                        }
                    }
                    else
                    {
                        r.bFailed = true;
                        r.logMessages.Add(modulePrefix + String.Format(ImportString.FAIL_REASON_INSERT_ERROR, insertResultMessage));
                    }
                }
                catch
                {
                    r.bFailed = true;
                }
            }
            else if (matchingAction == ImportMatchingAction.Update)
            {
                try
                {
                    var mergedRecord = (Opportunity)matchedRecord;
                    // The last merge argument is false for opportunities, unlike contact phases.
                    var bMergeSuccess = m_Merge.MergeRecords(mergedRecord, importCandidate, phase.Map, false);
                    if (bMergeSuccess)
                    {
                        var updateResultMessage = "";
                        if (m_Database.Update(mergedRecord, opportunitySchema, scopeUpdate, ref updateResultMessage))
                        {
                            r.AssociatedKeyOpportunity = mergedRecord.Key.Value;
                            r.bSkipped = false;
                            r.logMessages.Clear();
                        }
                        else
                        {
                            r.bFailed = true;
                            r.logMessages.Add(modulePrefix + String.Format(ImportString.FAIL_REASON_UPDATE_ERROR, updateResultMessage));
                        }
                    }
                    else
                    {
                        if (notes.Count > 0)
                        {
                            r.bSkipped = false;
                        }
                        else
                        {
                            r.logMessages.Add(modulePrefix + ImportString.SKIP_REASON_GENERAL);
                        }
                        // The matched key is stored even when the merge reports no change, so the
                        // row points at the existing opportunity.
                        r.AssociatedKeyOpportunity = matchedRecord.Key.Value;
                    }

                    if (!r.bFailed)
                    {
                        InsertNotes(r, notes, matchedRecord.Key.Value);
                    }
                }
                catch (Exception e)
                {
                    r.logMessages.Add(modulePrefix + String.Format(ImportString.FAIL_REASON_UPDATE_ERROR, e.Message));
                    r.bFailed = true;
                }
            }
        }

        /// <summary>
        /// Same flow as the opportunity method, for cases. It needs a company or individual key on
        /// the row and stores the result in AssociatedKeyCase.
        /// </summary>
        public void ProcessCaseImportRow(Phase phase, ImportRow r, PhaseEntityType previousPhase)
        {
            // Assume data model has been initialized and that phase has been validated
            var caseSchema = m_SchemaProvider.ReadCaseSchema(m_env);
            var caseNodeEvaluator = new QueryEvaluator<Case>("");
            var phaseScope = m_ScopeProvider.GetScopeFromMap(phase.EntityType, phase.Map);
            var modulePrefix = String.Format(ImportString.HEADER_MODULEPREFIX, phase.EntityType);
            Case importCandidate = null;
            Scope scopeUpdate = null;
			
            if (!String.IsNullOrEmpty(r.AssociatedKeyCompanyIndividual))
            {
                importCandidate = m_Transform.TransformRowToCase(modulePrefix, r, caseSchema, m_SchemaProvider, phase.Map, phaseScope, out scopeUpdate);
            }

            if (importCandidate == null)
            {
                return;
            }
            if (r.bFailed)
            {
                return;
            }

            Clause importClause = null;
            var bClauseFail = false;
            try
            {
                // Convert our compatipatable clause string (with "ReplaceLabel" in AbLookup fields) to a clean query
                string cleanQueryString = QueryClean.CleanQuery(phase.Source.Row.Query);
                var clauseTransformer = new CaseTransformer(caseSchema).CreateClauseTransformer();
                var jsonReader = new JsonTextReader(new System.IO.StringReader(cleanQueryString));
                jsonReader.DateParseHandling = DateParseHandling.None;
                var importClauseToken = JToken.Load(jsonReader);
                clauseTransformer.Deserialize(importClauseToken, ref importClause);

                // A true result means the candidate satisfies the source filter, so the row
                // proceeds.
                bClauseFail = caseNodeEvaluator.Evaluate(importClause, importCandidate);
            }
            catch
            {
                r.bFailed = true;
                r.logMessages.Add(modulePrefix + ImportString.FAIL_REASON_SELECTOR);
                return;
            }
            if (!bClauseFail)
            {
                if (previousPhase == PhaseEntityType.none)
                {
                    r.logMessages.Add(modulePrefix + ImportString.FAIL_REASON_BLANK);
                    r.bFailed = true;
                }
                return;
            }

            var noteSchema = m_SchemaProvider.ReadNoteSchema(m_env);
            var notes = m_Transform.TransformRowToNoteList(r, noteSchema, phase.Map);
            MxMultiValue matchedRecord = null;

            // Like opportunities, cases pass true for the lowest-child flag and match using
            // phaseScope, while inserts and updates use scopeUpdate.
            var matchingAction = ResolveAction(modulePrefix, phase.EntityType, true, importCandidate, phase.Target.MatchingRules, caseSchema, phaseScope, ref matchedRecord, r);

            if (matchingAction == ImportMatchingAction.Insert)
            {
                try
                {
                    var insertResultMessage = "";
                    if (m_Database.Insert(importCandidate, caseSchema, scopeUpdate, ref insertResultMessage))
                    {
                        r.AssociatedKeyCase = importCandidate.Key.Value;
                        InsertNotes(r, notes, importCandidate.Key.Value);
                        if (!r.bFailed)
                        {
                            r.bSkipped = false;
                            r.logMessages.Clear();
                        }
                    }
                    else
                    {
                        r.bFailed = true;
                        r.logMessages.Add(modulePrefix + String.Format(ImportString.FAIL_REASON_INSERT_ERROR, insertResultMessage));
                    }
                }
                catch
                {
                    r.bFailed = true;
                }
            }
            else if (matchingAction == ImportMatchingAction.Update)
            {
                try
                {
                    var mergedRecord = (Case)matchedRecord;
                    var bMergeSuccess = m_Merge.MergeRecords(mergedRecord, importCandidate, phase.Map, false);
                    if (bMergeSuccess)
                    {
                        var updateResultMessage = "";
                        if (m_Database.Update(mergedRecord, caseSchema, scopeUpdate, ref updateResultMessage))
                        {
                            r.AssociatedKeyCase = mergedRecord.Key.Value;
                            r.bSkipped = false;
                            r.logMessages.Clear();
                        }
                        else
                        {
                            r.bFailed = true;
                            r.logMessages.Add(modulePrefix + String.Format(ImportString.FAIL_REASON_UPDATE_ERROR, updateResultMessage));
                        }
                    }
                    else
                    {
                        if (notes.Count > 0)
                        {
                            r.bSkipped = false;
                        }
                        else
                        {
                            r.logMessages.Add(modulePrefix + ImportString.SKIP_REASON_GENERAL);
                        }
                        // Recorded even when the merge reports no change, so the row points at the
                        // existing case.
                        r.AssociatedKeyCase = matchedRecord.Key.Value;
                    }

                    if (!r.bFailed)
                    {
                        InsertNotes(r, notes, matchedRecord.Key.Value);
                    }
                }
                catch (Exception e)
                {
                    r.logMessages.Add(modulePrefix + String.Format(ImportString.FAIL_REASON_UPDATE_ERROR, e.Message));
                    r.bFailed = true;
                }
            }
        }

        /// <summary>
        /// Same flow as the ab entry method, for leads. Unlike opportunity and case phases, the
        /// candidate is built whether or not the row holds a parent key.
        /// </summary>
        public void ProcessLeadImportRow(Phase phase, ImportRow r, PhaseEntityType previousPhase, PhaseEntityType nextPhase)
        {
            // Assume data model has been initialized and that phase has been validated
            var leadSchema = m_SchemaProvider.ReadLeadSchema(m_env);
            var leadNodeEvaluator = new QueryEvaluator<Lead>("");
            var phaseScope = m_ScopeProvider.GetScopeFromMap(phase.EntityType, phase.Map);
            var modulePrefix = String.Format(ImportString.HEADER_MODULEPREFIX, phase.EntityType);
            // Same rule as for ab entries: a lead followed by a contact, opportunity or case phase
            // does not fail on a single Skip match.
            bool isLowestChildPhase = !(nextPhase == PhaseEntityType.contact || nextPhase == PhaseEntityType.opportunity || nextPhase == PhaseEntityType.@case);
            Scope scopeUpdate = null;

            var importCandidate = m_Transform.TransformRowToLead(modulePrefix, r, leadSchema, m_SchemaProvider, phase.Map, phaseScope, out scopeUpdate);
            if (importCandidate == null)
            {
                return;
            }
            if (r.bFailed)
            {
                return;
            }

            Clause importClause = null;
            var bClauseFail = false;
            try
            {
                // Convert our compatipatable clause string (with "ReplaceLabel" in AbLookup fields) to a clean query
                string cleanQueryString = QueryClean.CleanQuery(phase.Source.Row.Query);
                var clauseTransformer = new LeadTransformer(leadSchema).CreateClauseTransformer();
                var jsonReader = new JsonTextReader(new System.IO.StringReader(cleanQueryString));
                jsonReader.DateParseHandling = DateParseHandling.None;
                var importClauseToken = JToken.Load(jsonReader);
                clauseTransformer.Deserialize(importClauseToken, ref importClause);

                bClauseFail = leadNodeEvaluator.Evaluate(importClause, importCandidate);
            }
            catch
            {
                r.bFailed = true;
                r.logMessages.Add(modulePrefix + ImportString.FAIL_REASON_SELECTOR);
                return;
            }
            if (!bClauseFail)
            {
                if (previousPhase == PhaseEntityType.none)
                {
                    r.logMessages.Add(modulePrefix + ImportString.FAIL_REASON_BLANK);
                    r.bFailed = true;
                }
                return;
            }

            var noteSchema = m_SchemaProvider.ReadNoteSchema(m_env);
            var notes = m_Transform.TransformRowToNoteList(r, noteSchema, phase.Map);
            MxMultiValue matchedRecord = null;

            // Leads match with scopeUpdate, as ab entries do, not with phaseScope.
            var matchingAction = ResolveAction(modulePrefix, phase.EntityType, isLowestChildPhase, importCandidate, phase.Target.MatchingRules, leadSchema, scopeUpdate, ref matchedRecord, r);

            if (matchingAction == ImportMatchingAction.Insert)
            {
                try
                {
                    var insertResultMessage = "";
                    if (m_Database.Insert(importCandidate, leadSchema, scopeUpdate, ref insertResultMessage))
                    {
                        r.AssociatedKeyLead = importCandidate.Key.Value;
                        InsertNotes(r, notes, importCandidate.Key.Value);
                        if (!r.bFailed)
                        {
                            r.bSkipped = false;
                            r.logMessages.Clear();
                        }
                    }
                    else
                    {
                        r.bFailed = true;
                        r.logMessages.Add(modulePrefix + String.Format(ImportString.FAIL_REASON_INSERT_ERROR, insertResultMessage));
                    }
                }
                catch
                {
                    r.bFailed = true;
                }
            }
            else if (matchingAction == ImportMatchingAction.Update)
            {
                try
                {
                    // Leads pass false for the last merge argument.
                    bool bNotEmpty = false;
                    var mergedRecord = (Lead)matchedRecord;
                    var bMergeSuccess = m_Merge.MergeRecords(mergedRecord, importCandidate, phase.Map, bNotEmpty);
                    if (bMergeSuccess)
                    {
                        var updateResultMessage = "";
                        if (m_Database.Update(mergedRecord, leadSchema, scopeUpdate, ref updateResultMessage))
                        {
                            r.AssociatedKeyLead = mergedRecord.Key.Value;
                            r.bSkipped = false;
                            r.logMessages.Clear();
                        }
                        else
                        {
                            r.bFailed = true;
                            r.logMessages.Add(modulePrefix + String.Format(ImportString.FAIL_REASON_UPDATE_ERROR, updateResultMessage));
                        }
                    }
                    else
                    {
                        if (notes.Count > 0)
                        {
                            r.bSkipped = false;
                        }
                        else
                        {
                            r.logMessages.Add(modulePrefix + ImportString.SKIP_REASON_GENERAL);
                        }
                        r.AssociatedKeyLead = matchedRecord.Key.Value;
                    }

                    if (!r.bFailed)
                    {
                        InsertNotes(r, notes, matchedRecord.Key.Value);
                    }
                }
                catch (Exception e)
                {
                    r.logMessages.Add(modulePrefix + String.Format(ImportString.FAIL_REASON_UPDATE_ERROR, e.Message));
                    r.bFailed = true;
                }
            }
            else if (matchingAction == ImportMatchingAction.Skip && matchedRecord != null)
            {
                // User selected matching action "Skip", but a match was found; we still need to set particuler key values in case
                // a child phase attempts to match on the parent key
                r.AssociatedKeyLead = matchedRecord.Key.Value;
            }
        }

        // Need special matching logic for addresses since Address phases do not directly query on the Address entity
        public ImportMatchingAction ResolveAddressAction(String modulePrefix, Address importCandidate, String sParentKey, MxEntrySchema schema, Scope scope, ref Address matchedRecord, ImportRow r)
        {
            // Only interested in the first matching action using the key for child phases
            ImportMatchingAction action = ImportMatchingAction.Skip;

            // Turns the parent key string into an entity key for the ParentKey clause. This method
            // is only reached when that string is non-empty.
            var abEntrykey = new AbEntryKey();
            abEntrykey.Assign(sParentKey);

            // Query where Address.ParentKey is same as candidate imported address
            var parentAbEntryKeyClause = new MxEntityKeyClause("ParentKey", "$EQ", abEntrykey);
            IEnumerable<MxMultiValue> matchedRecords = null;
            var errorMessage = "";
            // Fetches every address under the parent, limited to the scope fields. Equality is
            // then checked in memory, not in the query.
            matchedRecords = m_Database.QueryDatabase(parentAbEntryKeyClause, (AddressSchema)schema, scope, ref errorMessage);
            // A query error fails the row with the matching reason, and the Skip action keeps the
            // address unwritten.
            if (!String.IsNullOrEmpty(errorMessage))
            {
                // Skip the row if we have an error querying the database
                action = ImportMatchingAction.Skip;
                r.bFailed = true;
                r.logMessages.Add(modulePrefix + String.Format(ImportString.FAIL_REASON_MATCHING, errorMessage));
            }
            else
            {
                // Insert is the default when nothing matches. Example: if the parent has addresses
                // A and B and only B matches the candidate, the action is Update with
                // matchedRecord set to B. The first match in query order wins.
                action = ImportMatchingAction.Insert;
                foreach (Address m in matchedRecords)
                {
                    if (AddressesMatch(importCandidate, m, scope))
                    {
                        action = ImportMatchingAction.Update;
                        matchedRecord = m;
                        break;
                    }
                }
            }
            return action;
        }

        /// <summary>
        /// Two addresses match when every scope field except Key and ParentKey is equal after
        /// trimming and lowercasing, with null counted as empty. Example: " Main St" matches "main
        /// st". An empty scope therefore matches the first queried address. A scope field that is
        /// not an MxString makes the cast throw, and ProcessImportPackage records that as a failed
        /// row.
        /// </summary>
        public bool AddressesMatch(Address a1, Address a2, Scope scope)
        {
            var bMatch = true;
            foreach (string scopeField in scope.GetScope())
            {
                // Key/ParentKey cannot be null to be valid entity key
                if (scopeField == "Key" || scopeField == "ParentKey") continue;
                if (bMatch)
                {
                    var fieldA1 = a1.Property(scopeField);
                    var fieldA2 = a2.Property(scopeField);
                    string stringA1 = ((MxString)fieldA1).Value;
                    string stringA2 = ((MxString)fieldA2).Value;
                    if (stringA1 == null) stringA1 = "";
                    if (stringA2 == null) stringA2 = "";
                    if (stringA1.ToLowerInvariant().Trim() != stringA2.ToLowerInvariant().Trim())
                    {
                        bMatch = false;
						break;
                    }
                }
            }
            return bMatch;
        }

        // Determines the action to be taken with respect to duplicate detection and matching on a candidate record
        public ImportMatchingAction ResolveAction(String modulePrefix, PhaseEntityType entityType, bool bLowestChildPhase, MxMultiValue importCandidate, List<ImportMatchingRule> matchingRules, MxEntrySchema schema, Scope scope, ref MxMultiValue matchedRecord, ImportRow r)
        {
            // Always the failure case unless we match a merge condition
            var action = ImportMatchingAction.Skip;
            // With no rules, every candidate is inserted without any query, and matchedRecord
            // stays null.
            if (matchingRules.Count == 0)
            {
                action = ImportMatchingAction.Insert;
            }
            else
            {
                // Only interested in the first matching action
                foreach (var rule in matchingRules)
                {
                    // Rules are tried in list order until one yields something other than Skip. A
                    // rule whose Match0 is Skip moves on to the next rule, and the row fails
                    // there only when no later rule is left to give Insert or Update.
                    if (action == ImportMatchingAction.Skip)
                    {
                        string clause;
                        try
                        {
                            // Fills the rule's query template with values from the candidate. A
                            // value with characters the parameterizer rejects fails the row at
                            // once and returns Skip, and no further rules are tried.
                            clause = QueryParameter.ParameterizeQuery(rule.Query, importCandidate);
                        }
                        catch (QueryParameterCharacterException e)
                        {
                            r.bFailed = true;
                            r.logMessages.Add(modulePrefix + ImportString.FAIL_REASON_SEARCH_CHARACTERS);
                            return action;
                        }

                        Clause q = null;
                        // The schema type picks which transformer turns the rule's JSON into a
                        // clause. Date parsing is off for the same reason as for the source
                        // filter.
                        if (schema is AbEntrySchema)
                        {
                            var clauseTransformer = new AbEntryTransformer((AbEntrySchema)schema).CreateClauseTransformer();
                            var jsonReader = new JsonTextReader(new System.IO.StringReader(clause));
                            jsonReader.DateParseHandling = DateParseHandling.None;
                            var importClauseToken = JToken.Load(jsonReader);
                            clauseTransformer.Deserialize(importClauseToken, ref q);
                        }
                        else if (schema is OpportunitySchema)
                        {
                            var clauseTransformer = new OpportunityTransformer((OpportunitySchema)schema).CreateClauseTransformer();
                            var jsonReader = new JsonTextReader(new System.IO.StringReader(clause));
                            jsonReader.DateParseHandling = DateParseHandling.None;
                            var importClauseToken = JToken.Load(jsonReader);
                            clauseTransformer.Deserialize(importClauseToken, ref q);
                        }
                        else if (schema is CaseSchema)
                        {
                            var clauseTransformer = new CaseTransformer((CaseSchema)schema).CreateClauseTransformer();
                            var jsonReader = new JsonTextReader(new System.IO.StringReader(clause));
                            jsonReader.DateParseHandling = DateParseHandling.None;
                            var importClauseToken = JToken.Load(jsonReader);
                            clauseTransformer.Deserialize(importClauseToken, ref q);
                        }
                        else if (schema is LeadSchema)
                        {
                            var clauseTransformer = new LeadTransformer((LeadSchema)schema).CreateClauseTransformer();
                            var jsonReader = new JsonTextReader(new System.IO.StringReader(clause));
                            jsonReader.DateParseHandling = DateParseHandling.None;
                            var importClauseToken = JToken.Load(jsonReader);
                            clauseTransformer.Deserialize(importClauseToken, ref q);
                        }

                        // Narrows the rule clause so matches stay within the phase's own kind of
                        // record. Company and individual add a Type filter. A contact is limited
                        // to contacts, and to the same parent when the candidate has a ParentKey,
                        // so contacts under different companies are not matched. Opportunities and
                        // cases are limited to the candidate's AbEntry/Key, and leads to Type
                        // Lead.
                        if (entityType == PhaseEntityType.company)
                        {
                            q = new LogicalClause("$AND",
                                q,
                                new MxStringClause("Type", "$EQ", "Company")
                            );
                        }
                        else if (entityType == PhaseEntityType.individual)
                        {
                            q = new LogicalClause("$AND",
                                q,
                                new MxStringClause("Type", "$EQ", "Individual")
                            );
                        }
                        else if (entityType == PhaseEntityType.contact)
                        {
                            // Without a parent key, any contact that satisfies the rule can match,
                            // whichever company it belongs to.
                            var candidateParentKey = importCandidate.Property<MxEntityKey>("ParentKey");
                            LogicalClause queryContactPhase = null;
                            if (candidateParentKey.HasValue)
                            {
                                queryContactPhase = new LogicalClause("$AND",
                                q,
                                new MxStringClause("Type", "$EQ", "Contact"),
                                new MxEntityKeyClause("ParentKey", "$EQ", candidateParentKey)
                                );
                            }
                            else
                            {
                                queryContactPhase = new LogicalClause("$AND",
                                q,
                                new MxStringClause("Type", "$EQ", "Contact")
                                );
                            }
                            q = queryContactPhase;
                        }
                        else if (entityType == PhaseEntityType.opportunity)
                        {
                            var opportunityKey = importCandidate.Property<MxEntityKey>("AbEntry/Key");
                            var queryOpportunityPhase = new LogicalClause("$AND",
                                q,
                                new MxEntityKeyClause("AbEntry/Key", "$EQ", opportunityKey)
                                );
                            q = queryOpportunityPhase;
                        }
                        else if (entityType == PhaseEntityType.@case)
                        {
                            var caseKey = importCandidate.Property<MxEntityKey>("AbEntry/Key");
                            var queryCasePhase = new LogicalClause("$AND",
                                q,
                                new MxEntityKeyClause("AbEntry/Key", "$EQ", caseKey)
                                );
                            q = queryCasePhase;
                        }
                        else if (entityType == PhaseEntityType.lead)
                        {
                            var leadPhase = new LogicalClause("$AND",
                                q,
                                new MxStringClause("Type", "$EQ", "Lead")
                                );
                            q = leadPhase;
                        }

                        // The query goes through the overload for the schema type. The scope
                        // limits the fields loaded into matchedRecord.
                        IEnumerable<MxMultiValue> matchedRecords = null;
                        var errorMessage = "";
                        if (schema is AbEntrySchema)
                        {
                            matchedRecords = m_Database.QueryDatabase(q, (AbEntrySchema)schema, scope, ref errorMessage);
                        }
                        else if (schema is OpportunitySchema)
                        {
                            matchedRecords = m_Database.QueryDatabase(q, (OpportunitySchema)schema, scope, ref errorMessage);
                        }
                        else if (schema is CaseSchema)
                        {
                            matchedRecords = m_Database.QueryDatabase(q, (CaseSchema)schema, scope, ref errorMessage);
                        }
                        else if (schema is LeadSchema)
                        {
                            matchedRecords = m_Database.QueryDatabase(q, (LeadSchema)schema, scope, ref errorMessage);
                        }

                        // A query error fails the row. Because action stays Skip, the loop still
                        // tries any remaining rule.
                        if (!String.IsNullOrEmpty(errorMessage))
                        {
                            action = ImportMatchingAction.Skip;
                            r.bFailed = true;
                            r.logMessages.Add(modulePrefix + String.Format(ImportString.FAIL_REASON_MATCHING, errorMessage));
                        }
                        else if (matchedRecords.Count() == 0)
                        {
                            // Rule was not satisfied. Continue to next rule if there is one.
                            action = rule.Action.Match0;
                            // Match0 decides what happens when a rule finds nothing. Example: with
                            // rules [A: Match0 = Skip, B: Match0 = Insert] and no hits, A leaves
                            // Skip, which is not the last rule, so B runs and returns Insert. Only
                            // a Skip from the last rule fails the row.
                            if (action == ImportMatchingAction.Skip && rule.Equals(matchingRules[matchingRules.Count - 1]))
                            {
                                r.bFailed = true;
                                r.logMessages.Add(modulePrefix + ImportString.FAIL_REASON_UPDATE_NONE);
                            }
                        }
                        else if (matchedRecords.Count() == 1)
                        {
                            // Rule was satisfied but we still need to check for insert/fail cases
                            action = rule.Action.Match1;
                            // Only here is matchedRecord set. The update and key-recording
                            // branches of the callers use it.
                            matchedRecord = matchedRecords.First();
                            if (action == ImportMatchingAction.Skip)
                            {
                                r.logMessages.Add(modulePrefix + ImportString.FAIL_REASON_INSERT);
                                // A single Skip match fails the row only in the lowest phase. A
                                // parent phase logs the message but continues, so its caller can
                                // still record the matched key for child phases.
                                if (bLowestChildPhase)
                                {
                                    r.bFailed = true;
                                }
                            }
                        }
                        else if (matchedRecords.Count() > 1)
                        {
                            // With several hits, a Skip from MatchN always fails the row. The
                            // logged reason depends on whether Match1 would also have been Skip.
                            action = rule.Action.MatchN;
                            if (action == ImportMatchingAction.Skip)
                            {
                                r.bFailed = true;
                                if (rule.Action.Match1 == ImportMatchingAction.Skip)
                                {
                                    r.logMessages.Add(modulePrefix + ImportString.FAIL_REASON_INSERT);
                                }
                                else
                                {
                                    r.logMessages.Add(modulePrefix + ImportString.FAIL_REASON_UPDATE_MULTIPLE);
                                }
                            }
                        }
                    }
                }
            }
            // The action returned is the first non-Skip action from a rule, or Skip when every
            // rule gave Skip.
            return action;
        }

        /// <summary>
        /// Attaches each note to the record with the given key, writing only Text and ParentKey.
        /// The row failure flag is checked before each note, so nothing is inserted for a row that
        /// has already failed, and insertion stops at the first failed note. An empty list does
        /// nothing.
        /// </summary>
        private void InsertNotes(ImportRow row, List<Note> notes, string key)
        {
            Scope noteScope = new Scope { "Text", "ParentKey" };
            var noteSchema = m_SchemaProvider.ReadNoteSchema(m_env);
            foreach (var note in notes)
            {
                if (row.bFailed == false)
                {
                    string insertResultMessage = "";

                    // The notes from the transform have no parent yet. The key is set here because
                    // the record's key is only known after insert or match.
                    note.Property<MxEntityKey>("ParentKey").Assign(key);

                    if (!m_Database.Insert(note, noteSchema, noteScope, ref insertResultMessage))
                    {
                        // Note failures use the note module prefix, not the phase's prefix, so the
                        // log shows the failure came from a note.
                        var moduleName = String.Format(ImportString.HEADER_MODULEPREFIX, ImportString.MODULE_NOTE);
                        row.logMessages.Add(moduleName + String.Format(ImportString.FAIL_REASON_INSERT_ERROR, insertResultMessage));
                        row.bFailed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Copies each map entry's Field in order, keeping any duplicates. The result is what
        /// InitializeTableFieldItems receives for a phase.
        /// </summary>
        private List<String> GetFieldNameList(List<MapField> mapFields)
        {
            List<String> fieldNameList = new List<String>();
            foreach (var mapField in mapFields)
            {
                fieldNameList.Add(mapField.Field);
            }
            return fieldNameList;
        }

        /// <summary>
        /// Records the chosen favorite lists with the history object. The first argument of each
        /// call tells the lists apart. The opportunity list is checked on its own, while the
        /// address book list is recorded only when the case list id is not positive. Example: with
        /// case id 7 and address book id 3, only the case list is recorded, plus the opportunity
        /// list if its id is above zero.
        /// </summary>
        private void SetFavoriteList(FavoriteListOption option)
        {
            if (option.OpportunityFavoriteListId > 0)
            {
                m_History.SetSuccessFavoriteList(2, option.OpportunityFavoriteListId, option.FavListOption);
            }
            if (option.CaseFavoriteListId > 0)
            {
                m_History.SetSuccessFavoriteList(5, option.CaseFavoriteListId, option.FavListOption);
            }
            else if (option.AddressBookFavoriteListId > 0)
            {
                m_History.SetSuccessFavoriteList(1, option.AddressBookFavoriteListId, option.FavListOption);
            }
        }
    }
}
