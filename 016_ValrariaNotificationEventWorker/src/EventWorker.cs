/*
 * Turns a "GenerateNotifications" request into outgoing "NotificationEvent" messages by checking
 * audit log entries against active notification rules. Event works out a time window that starts
 * at the stored last-completed time, is limited to 24 hours back, and ends now. It saves the new
 * end time, then handles three entity kinds in turn: address book, opportunity and case. For each
 * kind it loads the active rules, reads the matching audit entries once, and tests every rule
 * against every entry. A rule fires for a recipient when its criteria match the new record (and,
 * for updates, did not match the original), and one message per enabled target goes out through
 * the controller passed to Init, so Init must run before Event.
 */
using Valraria.ServiceBus.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using QuaneTec.Client;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using System.Xml.Linq;

namespace Valraria.Notification.EventWorker
{
    public partial class EventWorker : IMicroservice
    {
        /// <summary>
        /// Trigger codes compared against a rule's "Trigger" value; a rule with any other code gets
        /// neither the insert nor the update checks in FilterRecipientsFromCondition.
        /// </summary>
        private const int TRIGGER_INSERT = 1;
        private const int TRIGGER_UPDATE = 2;

        /// <summary>
        /// Only rules whose "status" equals this are loaded.
        /// </summary>
        private const int STATUS_ACTIVE = 1;

        /// <summary>
        /// Window length used when no last-completed time is read.
        /// </summary>
        private const int MINUTES_TO_SEARCH_FIRST_TIME = 5;
        /// <summary>
        /// Lower bound on the window start: if the last run finished three days ago, the start is
        /// moved up to exactly 24 hours before now.
        /// </summary>
        private const int MINUTES_TO_SEARCH_MAXIMUM = 1440; //24 hours

        /// <summary>
        /// Codes matched against a rule's "EntityType" field and mapped to audit source names by
        /// GetEntityName.
        /// </summary>
        private const int ADDRESS_BOOK_ENTITY_TYPE = 1;
        private const int OPPORTUNITY_ENTITY_TYPE = 2;
        private const int CS_ENTITY_TYPE = 5;

        /// <summary>
        /// Target id whose XML "Data" must contain an "enabled" element equal to "1" before a
        /// message is sent.
        /// </summary>
        private const Int32 EMAIL_TARGET = 60001;

        /// <summary>
        /// Set by Init and used by CreateEvent to publish each notification.
        /// </summary>
        private IServiceBusController m_controller;

        public EventWorker()
        {
        }

        /// <summary>
        /// Names the one message this worker declares in its filter.
        /// </summary>
        public List<string> GetMessageFilter()
        {
            return new List<string>() { "GenerateNotifications" };
        }

        /// <summary>
        /// Keeps the controller for later sends; without this call CreateEvent has nothing to
        /// publish to.
        /// </summary>
        public void Init(IServiceBusController S)
        {
            m_controller = S;
        }

        public void Stop()
        {
        }

        public void Event(IMessage E)
        {
            // One reader serves the config, schema, rule and audit-log lookups for the whole run.
            Reader reader = new Reader(E);

            // Find search range
            DateTime searchRangeStart = DateTime.UtcNow.AddMinutes(-MINUTES_TO_SEARCH_FIRST_TIME);
            // Each bound reads the clock separately, so the end is taken after the start values.
            DateTime searchRangeMaximum = DateTime.UtcNow.AddMinutes(-MINUTES_TO_SEARCH_MAXIMUM);
            DateTime searchRangeEnd = DateTime.UtcNow;

            ConfigurationSettingSchema setting;
            // A failure here ends the run before any module is processed, so no notifications are
            // produced.
            try
            {
                // Read from ConfigurationSettings
                setting = reader.ReadConfigSettingSchema();
                // The default start is passed in alongside the stored setting.
                searchRangeStart = reader.ReadLastCompletedTime(setting, searchRangeStart);

                // We will not search back further than this date - most probably a sign the service was not running
                if (searchRangeStart < searchRangeMaximum)
                    searchRangeStart = searchRangeMaximum;

                // The end time is stored before any rule is evaluated, so the next run starts from
                // here whatever happens in the module blocks below.
                reader.UpdateLastCompletedTime(setting, searchRangeEnd);
            }
            catch (Exception)
            {
                // Leaves quietly without logging.
                return;
            }

            // Address Book
            try
            {
                // Extract schemas
                AbEntrySchema AbEntrySchema = reader.ReadAbEntrySchema();
                // The setup schema is built from the entity schema, so rule fields are read in
                // terms of this entity.
                NotificationSetupSchema setupSchema = reader.ReadNotificationSetupSchema(AbEntrySchema);
                QuaneTec.Client.TJson.AbEntryTransformer abEntrySchemaTransformer = new QuaneTec.Client.TJson.AbEntryTransformer(AbEntrySchema);

                // Extract all 'enabled' notifications for this entity type
                Clause setupClause = new LogicalClause("$AND", new Clause[] {
                    new MxIntegerClause("status", "$EQ", STATUS_ACTIVE) ,
                    new MxIntegerClause("EntityType", "$EQ", ADDRESS_BOOK_ENTITY_TYPE)
                });
                // Only rules that are active and tied to this entity type are returned.
                List<NotificationSetup> rules = reader.ReadNotificationSetupList(setupSchema, setupClause);
                E.Logging.Info(rules.Count.ToString() + " rules enabled for Address Book", null, null);

                // There is at least one rule that could be triggered in this search
                if (rules.Count > 0)
                {
                    // Extract AuditLogEntrySchema
                    AuditLogSchema auditLogEntrySchema = reader.ReadAuditLogSchema("AbEntry", AbEntrySchema, abEntrySchemaTransformer);
                    // Each module block has its own catch, so a failure here still lets the
                    // opportunity and case blocks run.
                    ProcessRules(reader, rules, ADDRESS_BOOK_ENTITY_TYPE, searchRangeStart, searchRangeEnd, AbEntrySchema, auditLogEntrySchema, E);
                }
            }
            catch (Exception)
            {
            }


            // Opportunity
            try
            {
                // Extract schemas
                OpportunitySchema OpportunityEntrySchema = reader.ReadOpportunitySchema();
                // Same steps as the address book block, for opportunities.
                NotificationSetupSchema setupSchema = reader.ReadNotificationSetupSchema(OpportunityEntrySchema);
                QuaneTec.Client.TJson.OpportunityTransformer opportunitySchemaTransformer = new QuaneTec.Client.TJson.OpportunityTransformer(OpportunityEntrySchema);

                // Extract all 'enabled' notifications for this entity type
                Clause setupClause = new LogicalClause("$AND", new Clause[] {
                    new MxIntegerClause("status", "$EQ", STATUS_ACTIVE) ,
                    new MxIntegerClause("EntityType", "$EQ", OPPORTUNITY_ENTITY_TYPE)
                });
                List<NotificationSetup> rules = reader.ReadNotificationSetupList(setupSchema, setupClause);
                E.Logging.Info(rules.Count.ToString() + " rules enabled for Opportunity", null, null);

                // There is at least one rule that could be triggered in this search
                if (rules.Count > 0)
                {
                    // Extract AuditLogEntrySchema
                    AuditLogSchema auditLogEntrySchema = reader.ReadAuditLogSchema("Opportunity", OpportunityEntrySchema, opportunitySchemaTransformer);
                    ProcessRules(reader, rules, OPPORTUNITY_ENTITY_TYPE, searchRangeStart, searchRangeEnd, OpportunityEntrySchema, auditLogEntrySchema, E);
                }
            }
            catch (Exception)
            {
            }

            // Customer Service case
            try
            {
                // Extract schemas
                CaseSchema CsCaseSchema = reader.ReadCaseSchema();
                // Same steps again, for customer service cases.
                NotificationSetupSchema setupSchema = reader.ReadNotificationSetupSchema(CsCaseSchema);
                QuaneTec.Client.TJson.CaseTransformer caseSchemaTransformer = new QuaneTec.Client.TJson.CaseTransformer(CsCaseSchema);

                // Extract all 'enabled' notifications for this entity type
                Clause setupClause = new LogicalClause("$AND", new Clause[] {
                    new MxIntegerClause("status", "$EQ", STATUS_ACTIVE) ,
                    new MxIntegerClause("EntityType", "$EQ", CS_ENTITY_TYPE)
                });
                List<NotificationSetup> rules = reader.ReadNotificationSetupList(setupSchema, setupClause);
                E.Logging.Info(rules.Count.ToString() + " rules enabled for Customer Service", null, null);

                // There is at least one rule that could be triggered in this search
                if (rules.Count > 0)
                {
                    // Extract AuditLogEntrySchema
                    AuditLogSchema auditLogEntrySchema = reader.ReadAuditLogSchema("Case", CsCaseSchema, caseSchemaTransformer);
                    ProcessRules(reader, rules, CS_ENTITY_TYPE, searchRangeStart, searchRangeEnd, CsCaseSchema, auditLogEntrySchema, E);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the audit entries for one entity kind once, then passes that shared list to every
        /// rule.
        /// </summary>
        private void ProcessRules(Reader reader, List<NotificationSetup> rules, int EntityType, DateTime searchRangeStart, DateTime searchRangeEnd, MxEntrySchema entrySchema, AuditLogSchema auditLogEntrySchema, IMessage E)
        {
            // Read all log entries once and evaluate them all against all rules in this module
            List<AuditLog> logForModule = ReadLogForModule(reader, rules, GetEntityName(EntityType), searchRangeStart, searchRangeEnd, auditLogEntrySchema);
            // With no entries in the window there is nothing to test, and nothing is logged.
            if (logForModule.Count == 0)
                return;
            
            E.Logging.Info(logForModule.Count.ToString() + " audit log operations read for this module that contain changes to the fields in the rules", null, null);

            foreach (NotificationSetup n in rules)
            {
                // Rules are tested independently, so two rules matching one entry produce separate
                // messages.
                EvaluateRule(EntityType, n, logForModule, E);
            }
        }


        /// <summary>
        /// Builds the audit query for one entity kind: the source must equal the entity name and
        /// must not be the notes or letters tables, and the creation time must fall between the
        /// window bounds.
        /// </summary>
        private List<AuditLog> ReadLogForModule(Reader reader, List<NotificationSetup> rules, string EntityName, DateTime searchRangeStart, DateTime searchRangeEnd, AuditLogSchema auditLogEntrySchema)
        {
            // Extract relevant fields from this set of rules (only for this entity type)
            List<string> relevantFields = RuleTraverser.ExtractRelevantFields(rules, EntityName);

            // Extract the updated entries since this event last ran, excluding notes and letters
            Clause auditLogClause = new LogicalClause("$AND", new Clause[] {
                new MxStringClause("Source", "$EQ", EntityName) ,
                new LogicalClause("$NOR", new Clause[] {
                    new MxStringClause("Source", "$EQ", "AMGR_Notes_Tbl"),
                    new MxStringClause("Source", "$EQ", "AMGR_Letters_Tbl")
                }),
                new MxDateTimeClause("Created", "$RANGE", searchRangeStart, searchRangeEnd)
            });

            // The fields named in these rules are passed along so the reader can limit the entries
            // to those touching them.
            return reader.ReadAuditLogList(auditLogEntrySchema,auditLogClause, EntityName, relevantFields);
        }

        /// <summary>
        /// Tests one rule against every audit entry. For each entry it picks recipients, filters
        /// them by the rule's trigger and criteria, and sends one message for each target that
        /// passes the email check.
        /// </summary>
        private void EvaluateRule(int EntityType, NotificationSetup n, List<AuditLog> logForModule, IMessage E)
        {
            MxCriteria c = n.Property<MxCriteria>("Criteria");
            // Both flags come from the same "Trigger" value, so at most one of them is true.
            bool EventCreate = n.Property<MxInteger>("Trigger").Value == TRIGGER_INSERT;
            bool EventUpdate = n.Property<MxInteger>("Trigger").Value == TRIGGER_UPDATE;
            bool NotifySourceUser = n.Property<MxBoolean>("NotifySource").Value;
            MxUidKeyEnum Recipients = n.Property<MxUidKeyEnum>("Recipients");
            NotificationTargetEnum Targets = n.Property<NotificationTargetEnum>("Targets");

            string Subject = n.Property<MxString>("Name").Value;
            string Body = n.Property<MxString>("Description").Value;

            NotificationSetupKey SetupKey = n.Property<NotificationSetupKey>("Key");

            // A rule with no criteria never fires.
            if (!c.HasValue)
                return;

            foreach (AuditLog a in logForModule)
            {
                // Only take users from relevant recipient fields that are not the same as the originating user
                List<string> RecipientUids = GetRecipientUids(a, Recipients, NotifySourceUser);

                // Recipients are worked out again for each entry, because the creator exclusion
                // and the criteria checks depend on that entry.
                RecipientUids = FilterRecipientsFromCondition(RecipientUids, c.Value, a, EventCreate, EventUpdate);
                if (RecipientUids.Count == 0)
                {
                    continue;
                }
                
                // Send one message for each enabled target of this event
                MxEntityKey entryKey = GetNewObjectKey(EntityType, a.Property<MxMutable>("New"));
                // The entity key comes from the entry's new object and is shared by all targets of
                // this entry.
                foreach (NotificationTarget target in Targets)
                {
                    if (target.Key.Id == EMAIL_TARGET)
                    {
                        string isEnabled = "0";
                        try
                        {
                            // A missing Data value or a missing "enabled" element throws, is
                            // caught, and leaves "0", which skips the email target.
                            isEnabled = target.Property<MxXml>("Data").Value.Descendants("enabled").First().Value;
                        }
                        catch
                        {
                        }
                        // Only the email target is gated; every other target is always sent.
                        if (isEnabled != "1")
                            continue;
                    }
                     // One message per target per audit entry, each carrying the whole surviving
                     // recipient list.
                     CreateEvent(target.Key.Id, RecipientUids, entryKey, SetupKey, E, Subject, Body);
                }
            }
        }
        
        /// <summary>
        /// Lists the rule's recipient uids, leaving out the entry's creator when the rule does not
        /// notify the source user. For example, with recipients "a1" and "B2", creator "b2" and
        /// NotifySource false, only "a1" is kept, because the comparison ignores case.
        /// </summary>
        private List<string> GetRecipientUids(AuditLog a, MxUidKeyEnum recipients, bool notifySourceUser)
        {
            List<string> RecipientUids = new List<string>();

            // A rule with no recipients yields an empty list, and the entry is skipped by the
            // caller.
            if (!recipients.HasValue)
                return RecipientUids;

            foreach (string Uid in (recipients.Items.ConvertAll(new Converter<MxUidKey, string>(x => x.Uid))))
            {
                // When the entry has no creator, the exclusion cannot apply and every recipient is
                // kept.
                if (!notifySourceUser && a.HasPropertyValue("Creator"))
                {
                    string creator = a.Property<MxUidKey>("Creator").Uid;
                    if (creator.ToUpperInvariant() != Uid.ToUpperInvariant())
                        RecipientUids.Add(Uid);
                }
                else
                {
                    // No creator, so send it to everyone in the recipients list
                    RecipientUids.Add(Uid);
                }
            }
            return RecipientUids;
        }

        /// <summary>
        /// Keeps only the recipients for whom the rule fires on this entry. The entry's "Type" must
        /// match the rule's trigger ("U" for update, "I" for insert) and the needed objects must be
        /// present. If the mode fails, an empty list is returned at once; otherwise each recipient
        /// is tested on their own.
        /// </summary>
        private List<string> FilterRecipientsFromCondition(List<string> RecipientUids, Clause criteria, AuditLog a, bool checkRuleForInsert, bool checkRuleForUpdate)
        {
            if (RecipientUids.Count == 0)
                return RecipientUids;

            // Determine if this is an INSERT or UPDATE, against the rules in this rule set
            string mode = a.Property<MxString>("Type").Value;

            // Need to clone new and original and run transforms on them so they evaluate against the same format recipient
            MxMutable info = (MxMutable)a.Property<MxObject>("Info");
            MxMutable oOriginal = (MxMutable)a.Property<MxObject>("Org");
            MxMutable oNew = (MxMutable)a.Property<MxObject>("New");
            info.CloneTo(oOriginal);
            info.CloneTo(oNew);


            if (checkRuleForUpdate)
            {
                // An update rule needs both the original and the new object to compare.
                if (mode != "U" || oOriginal.Object == null || oNew.Object == null)
                {
                    return new List<string>(); // for an UPDATE - the operation must be an UPDATE in the original record as well
                }
            }
            else if (checkRuleForInsert)
            {
                // An insert rule only looks at the new object.
                if (mode != "I" || oNew.Object == null)
                {
                    return new List<string>(); // for an INSERT - the operation type must be an insert, and there must be a new object
                }
            }

            // Any errors in the rule that cause the evaluation to fail mean the entries are removed from recipients
            foreach (string uid in RecipientUids.ToList())
            {
                // A separate evaluator is built for each recipient uid.
                var qe = new QueryEvaluator<MxMultiValue>(uid);

                if (checkRuleForUpdate)
                {
                    if (!EvaluateUpdateCondition(oOriginal, oNew, qe, criteria))
                    {
                        // Removing entries inside the loop works because the loop walks a ToList
                        // copy; changing the list being enumerated would throw.
                        RecipientUids.Remove(uid);
                    }
                }
                else if (checkRuleForInsert)
                {
                    if (!EvaluateCreateCondition(oNew, qe, criteria))
                    {
                        RecipientUids.Remove(uid);
                    }
                }
            }
            return RecipientUids;
        }

        /// <summary>
        /// True only when the criteria match the new object. Any exception, such as a failed cast
        /// or evaluation, counts as no match.
        /// </summary>
        private bool EvaluateCreateCondition(MxMutable objectNew, QueryEvaluator<MxMultiValue> qe, Clause criteria)
        {
            try
            {
                if (qe.Evaluate(criteria, (MxMultiValue)objectNew.Object))
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Fires only on a transition: the criteria must match the new object and not the original.
        /// For example, a "status = 2" rule fires when status goes from 1 to 2, but not when an
        /// already-2 record is edited. Exceptions count as no match.
        /// </summary>
        private bool EvaluateUpdateCondition(MxMutable objectOriginal, MxMutable objectNew, QueryEvaluator<MxMultiValue> qe, Clause criteria)
        {
            try
            {
                if (qe.Evaluate(criteria, (MxMultiValue)objectNew.Object)
                    && !qe.Evaluate(criteria, (MxMultiValue)objectOriginal.Object))
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }
        
        /// <summary>
        /// Packs one notification into a message that copies the connection details of the incoming
        /// request, then publishes it through the stored controller.
        /// </summary>
        private void CreateEvent(int target, List<string> RecipientUidsForThisChange, MxEntityKey entryKey, NotificationSetupKey setupKey, IMessage E, string Subject, string Body)
        {
                // Create the NotificationEventMessage to send notification from
                NotificationEventMessage X = new NotificationEventMessage(E);
                X.ExtendedProperties.Add("Recipients", RecipientUidsForThisChange);
                X.ExtendedProperties.Add("SetupKey", setupKey.Id);
                X.ExtendedProperties.Add("EntityType", (int)entryKey.EntityType);
                X.ExtendedProperties.Add("EntryKeyID", entryKey.Id);
                X.ExtendedProperties.Add("EntryKeyNumber", entryKey.Number);
                X.ExtendedProperties.Add("TargetKey", target);
                X.ExtendedProperties.Add("Subject", Subject);
                X.ExtendedProperties.Add("Body", Body);

                // Fails if Init was never called, because m_controller would still be null.
                m_controller.Event(X);
        }

        /// <summary>
        /// Maps an entity type code to the audit source name also used for the audit schema; any
        /// other code throws.
        /// </summary>
        private string GetEntityName(int EntityType)
        {
            switch (EntityType)
            {
                case ADDRESS_BOOK_ENTITY_TYPE:
                    return "AbEntry";
                case OPPORTUNITY_ENTITY_TYPE:
                    return "Opportunity";
                case CS_ENTITY_TYPE:
                    return "Case";
                default:
                    throw new InvalidOperationException();
            }
        }
    }
    /// <summary>
    /// Outgoing message whose name is fixed to "NotificationEvent"; the rule details travel in
    /// ExtendedProperties.
    /// </summary>
    public class NotificationEventMessage : IMessage
    {        
        /// <summary>
        /// Assignments are ignored, so the name can never change.
        /// </summary>
        public string Message { get { return "NotificationEvent"; } set { } }
        public string API_token { get; set; }
        public string API_URL { get; set; }
        public string API_basicAuthenticationPassword { get; set; }
        public string UserId { get; set; }
        public string DBID { get; set; }
        public ILogging Logging { get; set; }
        public Dictionary<string, object> ExtendedProperties { get; set; }

        /// <summary>
        /// Leaves every connection field null, with an empty property bag.
        /// </summary>
        public NotificationEventMessage()
        {
            API_URL = null;
            API_token = null;
            API_basicAuthenticationPassword = null;
            UserId = null;
            DBID = null;
            Logging = null;
            ExtendedProperties = new Dictionary<string, object>();
        }

        /// <summary>
        /// Copies the connection and logging details from the triggering message. The source must
        /// carry a "WEB_URL" entry in its extended properties, since that value is copied over by
        /// key.
        /// </summary>
        public NotificationEventMessage(IMessage E)
        {
            API_URL = E.API_URL;
            API_token = E.API_token;
            API_basicAuthenticationPassword = E.API_basicAuthenticationPassword;
            UserId = E.UserId;
            DBID = E.DBID;
            Logging = E.Logging;
            ExtendedProperties = new Dictionary<string, object>();
            ExtendedProperties.Add("WEB_URL", E.ExtendedProperties["WEB_URL"]);
        }
    }
}
