/*
 * Records and advances a lead's process stages inside a SQL transaction. LeadProcessWorkFlowEngine
 * keeps the process setup key, the parent lead key, the current stage record key and the current
 * step. Process compares the lead status stored by Load with the requested status and chooses
 * Start, Complete or Do. Those methods read the lead's stage rows through the data provider when
 * Status is Unknown, then close the open stage, insert a new one, or both.
 * LeadProcessWFDataProvider does the reads and writes through lazily created repositories on the
 * transaction's connection. WorkFlowStep and FlowSetting hold copied stage setup keys for steps
 * and their links.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valraria.Transactions;
using Valraria.Model.Crud;
using Valraria.Model.Snap.Schema;
using Valraria.Model.Snap;
namespace Valraria.Model
{
    /// <summary>
    /// Status is what the engine knows about the lead's stage rows. Unknown means nothing has been
    /// read yet, so Start and Complete call LoadProcess before they act. The key fields are objects
    /// created from the schema and are mostly changed in place through Assign.
    /// </summary>
    public class LeadProcessWorkFlowEngine : ILeadProcessWorkFlowEngine, IWorkFlowEngine<ProcessSetupKey, ProcessStageKey, ProcessStageSetupKey, LeadStatusSchema.Status>
    {
        protected IAccessContext context = null;
        /// <summary>
        /// Built on demand by LoadTemplate and reset to null whenever setupKey changes to another
        /// process setup.
        /// </summary>
        protected IWorkFlowTempalte template = null;
        /// <summary>
        /// Null when no stage is known; otherwise it holds a copy of the stage setup key of the
        /// loaded or most recently created stage.
        /// </summary>
        protected IWorkFlowStep CurrentStep = null;
        protected ProcessStatus Status = ProcessStatus.Unknown;
        protected ProcessStageKey processKey = null;
        protected ProcessSetupKey setupKey = null;
        protected MxEntityKey parentKey = null;
        /// <summary>
        /// The lead status recorded by Load; Process compares the requested status against it to
        /// pick a transition.
        /// </summary>
        protected LeadStatusSchema.Status orgStatus = LeadStatusSchema.Status.Empty;
        protected ILeadProcessWFDataProvider dataProvider = null;
        public LeadProcessWorkFlowEngine(IAccessContext ctx, LeadSchema schema, ILeadProcessWFDataProvider dp)
        {
            context = ctx;
            // Key objects come from the lead schema's fields, so they share that schema's key
            // definitions.
            setupKey = schema[StringTable.GetString(26456)].CreateObject<ProcessSetupKey>();
            parentKey = schema[StringTable.GetString(16533)].CreateObject<LeadKey>();
            // Where the stage key definition is read from depends on the schema's major version:
            // newer schemas expose it directly, older ones through a nested ProcessStageSchema.
            processKey = schema.Version.Major >= LeadSchema.Version_1_Latest.Major ? schema[StringTable.GetString(26379)].CreateObject<ProcessStageKey>() : (schema[StringTable.GetString(64508)] as ProcessStageSchema)[StringTable.GetString(16533)].CreateObject<ProcessStageKey>();
            Status = ProcessStatus.Unknown;
            dataProvider = dp;
        }

        public ProcessStageKey CurrentPorcessKey { get { return processKey; } }
        public ProcessStageSetupKey CurrentStageKey { get { return CurrentStep == null ? null : CurrentStep.SetupKey; } }
        /// <summary>
        /// When both keys have values the engine treats that stage as open (SetProcess sets Status
        /// to Active); otherwise only the parent key is copied and Status keeps its previous value.
        /// </summary>
        public void Load(ProcessStageKey currentkey, ProcessStageSetupKey currentSetupKey, LeadKey parentKey, LeadStatusSchema.Status currentStatus)
        {
            if (ModelHelpers.HasValue(currentkey) && ModelHelpers.HasValue(currentSetupKey))
            {
                this.SetProcess(currentkey, currentSetupKey, parentKey);
                // Setting Unknown here overrides the Active status that SetProcess just set, so
                // the next Start or Complete calls LoadProcess.
                if (currentStatus == LeadStatusSchema.Status.Converted || currentStatus == LeadStatusSchema.Status.Archived)
                {
                    // stage state must be read from database
                    Status = ProcessStatus.Unknown;
                }
            }
            else
            {
                this.parentKey.Assign(parentKey);
            }
            orgStatus = currentStatus;
        }

        /// <summary>
        /// 根据线索状态管理流程。
        /// </summary>
        public bool Process(SqlTransaction t, ProcessSetupKey requestedProcess, ProcessStageSetupKey requestedStage, LeadStatusSchema.Status requestedStatus)
        {
            // Returns true only when a stage operation ran and ended in the expected status; any
            // combination it ignores returns false and touches no data.
            bool isComplete = false;
            // Early exits: Empty to Empty, Active to Active on the same stage, and any other
            // original status to anything but Active. For example, Converted to Archived returns
            // false with no database work.
            if ((orgStatus == LeadStatusSchema.Status.Empty && requestedStatus == LeadStatusSchema.Status.Empty)
                || (orgStatus == LeadStatusSchema.Status.Active && requestedStatus == LeadStatusSchema.Status.Active && Equals(CurrentStageKey, requestedStage))
                || (orgStatus != LeadStatusSchema.Status.Empty && orgStatus != LeadStatusSchema.Status.Active && requestedStatus != LeadStatusSchema.Status.Active))
                return isComplete; //only status is active,can process different stage
            // With no open stage in hand, a process setup is chosen first. SetProcess then resets
            // the stage state to Unknown, so the next call reads the lead's rows from the
            // database.
            if (Status != ProcessStatus.Active)
            {
                if (ModelHelpers.HasValue(requestedStage))
                {
                    // The setup key takes the requested stage setup key's Id with Number 0, the
                    // same mapping used in SetProcess(ProcessStageKey, ...).
                    var pk = ModelHelpers.GetSchema<ProcessSetupSchema>(context)[StringTable.GetString(16533)].CreateObject<ProcessSetupKey>(c => { return c.Assign(requestedStage.Id, 0); });
                    SetProcess(pk, this.parentKey);
                }
                else
                {
                    // Without a requested stage, the provider picks the process setup for the
                    // current user.
                    SetProcess(dataProvider.GetProcessSetupKey(t), this.parentKey);
                }
            }
            if (orgStatus == LeadStatusSchema.Status.Empty)
            {
                if (requestedStatus == LeadStatusSchema.Status.Active)
                {
                    if (ModelHelpers.HasValue(requestedStage))
                    {
                        Start(t, requestedStage);
                    }
                    else
                    {
                        Start(t);
                    }
                    // New counts as success as well as Active; New means this was the lead's first
                    // stage row.
                    isComplete = Status == ProcessStatus.Active || Status == ProcessStatus.New;
                }
                else if (requestedStatus == LeadStatusSchema.Status.Converted || requestedStatus == LeadStatusSchema.Status.Archived)
                {
                    if (ModelHelpers.HasValue(requestedStage))
                    {
                        this.Complete(t, requestedStage);
                    }
                    else
                    {
                        this.Complete(t);
                    }
                    isComplete = Status == ProcessStatus.Complete;
                }
                else
                {
                    // From Empty, any requested status other than Active, Converted or Archived
                    // does nothing.
                    return isComplete;
                }
            }
            else if (orgStatus == LeadStatusSchema.Status.Active)
            {
                if (requestedStatus == LeadStatusSchema.Status.Empty)
                {
                    // Moving an active lead back to Empty closes the open stage without adding a
                    // new one.
                    this.Complete(t);
                    isComplete = Status == ProcessStatus.Complete;
                }
                else if (requestedStatus == LeadStatusSchema.Status.Converted || requestedStatus == LeadStatusSchema.Status.Archived)
                {
                    if (ModelHelpers.HasValue(requestedStage))
                    {
                        this.Complete(t, requestedStage);
                    }
                    else
                    {
                        this.Complete(t);
                    }
                    isComplete = Status == ProcessStatus.Complete;
                }
                else if (requestedStatus == LeadStatusSchema.Status.Active)
                {
                    // 修改流程及其流程环节
                    if (ModelHelpers.HasValue(requestedStage) && !Equals(CurrentStageKey, requestedStage))
                    {
                        // Do goes through Start, which closes the current stage and opens the
                        // requested one.
                        Do(t, requestedStage);
                        isComplete = Status == ProcessStatus.Active || Status == ProcessStatus.New;
                    }
                    else
                    {
                        // Staying Active with no stage given, or the same stage, needs no change.
                        return isComplete;
                    }
                }
            }
            else if (orgStatus == LeadStatusSchema.Status.Converted || orgStatus == LeadStatusSchema.Status.Archived)
            {
                // Reopening a Converted or Archived lead: Load left Status Unknown, so Start reads
                // the rows. A closed last stage yields Complete, so Start only inserts a new open
                // stage and sets Active.
                if (requestedStatus == LeadStatusSchema.Status.Active)
                {
                    if (ModelHelpers.HasValue(requestedStage))
                    {
                        this.Start(t, requestedStage);
                    }
                    else
                    {
                        this.Start(t);
                    }
                   isComplete = Status == ProcessStatus.Active || Status == ProcessStatus.New;
                }

            }
            // Combinations not handled above return false.
            return isComplete;
        }
        /// <summary>
        /// Used when no stage is known. The setup key and parent key are updated in place.
        /// processKey is replaced by a new instance, so an object obtained earlier from
        /// CurrentPorcessKey no longer follows the engine.
        /// </summary>
        public void SetProcess(ProcessSetupKey setupKey, MxEntityKey parentKey)
        {
            if (!this.setupKey.Equals(setupKey))
            {
                this.setupKey.Assign(setupKey);
                this.template = null;
            }
            if (!this.parentKey.Equals(parentKey))
                this.parentKey.Assign(parentKey);
            processKey = new ProcessStageKey();
            CurrentStep = null;
            // Unknown makes the next Start or Complete call LoadProcess, which fills processKey
            // and CurrentStep from the lead's rows.
            Status = ProcessStatus.Unknown;
        }

        /// <summary>
        /// Adopts a stage already known to the caller. The process setup key is derived from the
        /// stage setup key's Id with Number 0; for example, stage setup ("X", 3) gives process
        /// setup ("X", 0).
        /// </summary>
        public void SetProcess(ProcessStageKey key, ProcessStageSetupKey setupKey, MxEntityKey parentKey)
        {
            var key1 = new ProcessSetupKey(setupKey.Id, 0);
            if (!this.setupKey.Equals(key1))
            {
                this.setupKey.Assign(key1);
                this.template = null; // wait for load, reload template.
            }
            if (!this.parentKey.Equals(parentKey))
                this.parentKey.Assign(parentKey);
            processKey.Assign(key);
            CurrentStep = new WorkFlowStep(setupKey);
            // The stage is assumed to be open; Load changes this to Unknown for Converted and
            // Archived leads.
            Status = ProcessStatus.Active;
        }
        /// <summary>
        /// Starts at the template's first step, loading the template only the first time it is
        /// needed for the current setup key.
        /// </summary>
        public ProcessStatus Start(SqlTransaction t)
        {
            if (template == null)
            {
                LoadTemplate(t);
            }
            return Start(t, template.Start.SetupKey);
        }

        /// <summary>
        /// Moves the lead to requestedkey. Any open stage is closed first and a new open stage row
        /// is inserted, unless the requested stage is already the open one.
        /// </summary>
        public ProcessStatus Start(SqlTransaction t, ProcessStageSetupKey requestedkey)
        {
            // Both the setup key and the parent key must have values before any stage row is read
            // or written.
            if (!setupKey.HasValue || !parentKey.HasValue)
            {
                throw new MxException(StringTable.GetString(63441));
            }
            // load process status from database,includes status

            var status = Status;
            // Rows are read only when the state is still Unknown, so repeated calls in one
            // transaction reuse the state already held.
            if (status == ProcessStatus.Unknown)
            {
                LoadProcess(t);
            }
            // LoadProcess sets Error when the provider returns null or more than one stage row is
            // open.
            if (Status == ProcessStatus.Error)
            {
                return ProcessStatus.Error;
            }
            // The same open stage is returned without writes; a different one is closed first so
            // that at most one stage stays open.
            if (Status == ProcessStatus.Active || Status == ProcessStatus.New)
            {
                // close running stage
                if (CurrentStep.SetupKey.Equals(requestedkey))
                {
                    // current status matchs !
                    return Status;
                }
                dataProvider.CloseStage(t, processKey);
            }
            // CreateStage derives the new row's key from the current processKey. For example,
            // ("P", 2) becomes ("P", 3).
            var key = dataProvider.CreateStage(t, processKey, requestedkey, parentKey, true);
            CurrentStep = new WorkFlowStep(requestedkey);
            processKey.Assign(key.Value);
            // Empty (no rows before) becomes New; Complete becomes Active; Active and New keep
            // their value.
            if (Status == ProcessStatus.Empty)
            {
                Status = ProcessStatus.New;
            }
            else if (Status != ProcessStatus.Active)
            {
                Status = ProcessStatus.Active;
            }            
            return Status;
        }
        /// <summary>
        /// Closes the open stage if there is one. For Empty, Complete or Error the status is
        /// returned unchanged with no writes.
        /// </summary>
        public ProcessStatus Complete(SqlTransaction t)
        {
            var status = Status;
            if (status == ProcessStatus.Unknown)
            {
                // load from database .
                bool r = LoadProcess(t);
            }
            if (Status == ProcessStatus.Active || Status == ProcessStatus.New)
            {
                // first close current step
                dataProvider.CloseStage(t, processKey);
                Status = ProcessStatus.Complete;
            }
            return Status;
        }
        /// <summary>
        /// Completes the lead at requestedkey, adding a closed stage row when the lead is not
        /// already on that stage.
        /// </summary>
        public ProcessStatus Complete(SqlTransaction t, ProcessStageSetupKey requestedkey)
        {
            var status = Status;
            if (status == ProcessStatus.Unknown)
            {
                // load from database .
                bool r = LoadProcess(t);
            }
            // With no rows, or a closed last stage for another setup, a closed row for the
            // requested stage is appended. If the closed last stage already matches, nothing is
            // written and Complete is returned.
            if (Status == ProcessStatus.Empty || (Status == ProcessStatus.Complete && !CurrentStep.SetupKey.Equals(requestedkey)))
            {
                // create a new completed step, append to the end of process.
                var key1 = dataProvider.CreateStage(t, processKey, requestedkey, parentKey, false);
                processKey.Assign(key1.Value);
                CurrentStep = new WorkFlowStep(requestedkey);
                Status = ProcessStatus.Complete;
                return Status;
            }
            // An open stage is closed first. If it is not the requested one, a closed row for the
            // requested stage follows it, and that row becomes the current step.
            if ( Status == ProcessStatus.Active || Status == ProcessStatus.New ) {
                if (CurrentStep.SetupKey.Equals(requestedkey))
                {
                    // just close current step
                    dataProvider.CloseStage(t, processKey);
                }
                else
                {
                    // first close current step
                    dataProvider.CloseStage(t, processKey);
                    // create a new completed step, append to the end of process.
                    var key1 = dataProvider.CreateStage(t, processKey, requestedkey, parentKey, false);
                    processKey.Assign(key1.Value);
                    CurrentStep = new WorkFlowStep(requestedkey);
                }
                Status = ProcessStatus.Complete;
            }
            return Status;
        }

        /// <summary>
        /// Same as Start with an explicit stage.
        /// </summary>
        public ProcessStatus Do(SqlTransaction t, ProcessStageSetupKey key)
        {
            return this.Start(t, key);
        }


        /// <summary>
        /// Load process from database table.
        /// </summary>
        protected bool LoadProcess(SqlTransaction t)
        {
            if (dataProvider == null)
            {
                throw new MxException(StringTable.GetString(63441));
            }
            // Reads every stage row stored for the parent lead.
            var l = dataProvider.LoadProcess(t, parentKey);
            if (l == null)
            {
                this.Status = ProcessStatus.Error;
                return false;
            }

            var l1 = l.ToList();
            if (l1.Count() == 0)
            {
                //process setup has no steps.
                this.Status = ProcessStatus.Empty;
                CurrentStep = null;
                return true;
            }
            // Rows without a value in this property count as still open.
            var l2 = l1.Where(c => !c.HasPropertyValue(StringTable.GetString(32044))).ToList();
            // With no open row, the last row in the order the provider returned them becomes the
            // current stage, marked Complete.
            if (l2.Count() == 0)
            {
                // read last stage
                CurrentStep = new WorkFlowStep(l1.Last().Property<ProcessStageSetupKey>(StringTable.GetString(26438)));
                this.Status = ProcessStatus.Complete;
                processKey.Assign(l1.Last().Key.Value);
                return true;
            }
            // More than one open row is an inconsistent state, so the engine reports Error and
            // does not pick one.
            if (l2.Count() > 1)
            {
                this.Status = ProcessStatus.Error;
                return false;
            }
            // Exactly one open row becomes the current, active stage.
            CurrentStep = new WorkFlowStep(l2.First().Property<ProcessStageSetupKey>(StringTable.GetString(26438)));
            processKey.Assign(l2.First().Key.Value);
            this.Status = ProcessStatus.Active;
            return true;
        }
        /// <summary>
        /// Builds a linear template from the provider's ordered stage setup keys. The first key is
        /// Start, the last is End, and each other step links only to the step after it. A single
        /// key is both Start and End.
        /// </summary>
        protected bool LoadTemplate(SqlTransaction t)
        {
            if (dataProvider == null)
            {
                throw new MxException(StringTable.GetString(63441));
            }
            if (!setupKey.HasValue)
            {
                throw new MxException(StringTable.GetString(63441));
            }
            var l = dataProvider.LoadProcessTemplate(t, setupKey);
            if (l == null)
            {
                throw new MxException(StringTable.GetString(63441));
            }
            var l1 = l.ToList();
            int i = 0;
            template = new WorkFlowTempalte() ;
            foreach (var c in l1)
            {
                var s1 = new WorkFlowStep(c);
                // first one is start.
                if (i == 0)
                {
                    template.Start = s1;
                }
                if (i == l1.Count() - 1)
                {
                    //end
                    template.End = s1;
                }
                else
                {
                    // else make flow setting.
                    s1.NextSteps.Add(new FlowSetting(l1[i + 1]));
                }
                // Steps are indexed by their stage setup key.
                template.Steps.Add(c, s1);
                i++;
            }
            return true;
        }
    }



    /// <summary>
    /// Reads and writes stage rows through repository objects that are created on first use. Each
    /// method builds a command bound to the caller's transaction and connection.
    /// </summary>
    public class LeadProcessWFDataProvider : ILeadProcessWFDataProvider
    {
        public LeadProcessWFDataProvider(IAccessContext ctx)
        {
            Context = ctx;
        }
        public IAccessContext Context { get; protected set; }
        /// <summary>
        /// The creator functions must be assigned before the repository properties are first read;
        /// the first read calls the creator and keeps the result for later calls.
        /// </summary>
        internal Func<ProcessRepository> ProcessStageCreator { get; set; }
        ProcessRepository processStageCrud = null;
        internal ProcessRepository ProcessStageCrud => processStageCrud ?? (processStageCrud = ProcessStageCreator());
        internal Func<ProcessStageQuery> ProcessStageSetupCreator { get; set; }
        ProcessStageQuery processStageSetupCrud = null;
        internal ProcessStageQuery ProcessStageSetupCrud => processStageSetupCrud ?? (processStageSetupCrud = ProcessStageSetupCreator());

        /// <summary>
        /// Returns one stage object for each stage row of the parent, in the order the repository
        /// yields the rows.
        /// </summary>
        public IEnumerable<IProcessStageObject> LoadProcess(SqlTransaction t, MxEntityKey parentKey)
        {
            var l = new List<IProcessStageObject>();
            // The date is stored only when both key assignments succeed and a date is present; the
            // object is added to the list in every case.
            var addStage = new Action<string, int, string, int, DateTime?>((c, d, e, f, Date) =>
                {
                    var p = ModelHelpers.GetSchema<ProcessStageSchema>(Context).CreateObject<ProcessStageObject>();
                    if (p.Property<ProcessStageKey>(StringTable.GetString(16879)).Assign(c, d) &&
                        p.Property<ProcessStageSetupKey>(StringTable.GetString(62663)).Assign(e, f) &&
                        Date.HasValue)
                    {
                        // The ticks are kept and only the kind is marked Utc, so the value is not
                        // converted between time zones.
                        p.Property<IDateTimeValue>(StringTable.GetString(62664)).Value = new DateTime(Date.Value.Ticks, DateTimeKind.Utc);
                    }
                    l.Add(p);
                }
            );
            // The command text starts empty; the repository fills it after UseCommand.
            using (var cmd = new SqlCommand("", t.Connection, t))
            {
                // Search mode is on for reads; CreateStage and CloseStage turn it off before
                // writing.
                ProcessStageCrud.SetSearchMode(true);
                ProcessStageCrud.UseCommand(cmd);
                var keyC1 = ProcessStageCrud.FindOrAddField(StringTable.GetString(63454));
                var keyC2 = ProcessStageCrud.FindOrAddField(StringTable.GetString(63456));
                // The parent key's Id and Number are placed directly into the formatted filter
                // text together with the two field names.
                string sql = string.Format(StringTable.GetString(61506), keyC1.Name, parentKey.Id, keyC2.Name, parentKey.Number);
                foreach (var a in ProcessStageCrud.ReadProcesses(sql, null))
                {
                    // Missing values fall back to null ids, number 0 and no date.
                    addStage(SecureRecordBase.DataColumn.ToStringValue(a.ProcessId, null), SecureRecordBase.DataColumn.ToInt32Value(a.ProcessNumber, 0), SecureRecordBase.DataColumn.ToStringValue(a.ProcessDefId, null), SecureRecordBase.DataColumn.ToInt32Value(a.ProcessDefNumber, 0), SecureRecordBase.DataColumn.ToNullableDateTime(a.EndDate, null));
                }
                return l;
            }
        }
        /// <summary>
        /// Returns the stage setup keys of a process setup, sorted by the repository's order field.
        /// </summary>
        public IEnumerable<ProcessStageSetupKey> LoadProcessTemplate(SqlTransaction t, ProcessSetupKey parentKey)
        {
            var l = new List<ProcessStageSetupKey>();
            using (var cmd = new SqlCommand("", t.Connection, t))
            {
                var c = ProcessStageSetupCrud;
                c.UseCommand(cmd);
                var ParentId = ProcessStageSetupCrud.FindOrAddField(StringTable.GetString(61675));
                var OrderId = ProcessStageSetupCrud.FindOrAddField(StringTable.GetString(63478)).Name;
                // The filter and sort clauses are built by concatenating the field names,
                // string-table fragments and the setup Id.
                string where = ParentId.Name + StringTable.GetString(63487) + parentKey.Id + StringTable.GetString(29818);
                string order = OrderId + StringTable.GetString(63364);
                // Rows are read into a list before any keys are created from them.
                var rows = ProcessStageSetupCrud.EnumerateStages(where, order).ToList();
                var c1 = ModelHelpers.GetSchema<ProcessStageSetupSchema>(Context)[StringTable.GetString(16879)] as MxEntityKeySchema;
                foreach (var a in rows)
                {
                    l.Add( c1.CreateObject<ProcessStageSetupKey>( c2 => { return c2.Assign(SecureRecordBase.DataColumn.ToStringValue(a.ProcessId, null), SecureRecordBase.DataColumn.ToInt32Value(a.ProcessNumber, null)); }));
                }
                return l;
            }
        }
        /// <summary>
        /// Inserts one stage row for the parent. The row is left open, or closed right away when
        /// open is false.
        /// </summary>
        public ProcessStageKey CreateStage(SqlTransaction t, ProcessStageKey key, ProcessStageSetupKey setupKey, MxEntityKey parentKey, bool open = true)
        {
            using (var cmd = new SqlCommand("", t.Connection, t))
            {
                var c = ProcessStageCrud;
                c.SetSearchMode(false);
                ProcessStageCrud.UseCommand(cmd);
                ProcessRepository.ProcessRecord stageRecord;
                // A keyed row reuses the current stage Id with the next Number. For example, ("P",
                // 4) inserts ("P", 5); without a value, the record gets its default identity.
                if (key.HasValue)
                {
                    stageRecord = new ProcessRepository.ProcessRecord(key.Id, key.Number + 1);
                }
                else
                {
                    stageRecord = new ProcessRepository.ProcessRecord();
                }
                stageRecord.ProcessDefId = setupKey.Id;
                stageRecord.ProcessDefNumber = setupKey.Number;

                stageRecord.EntityType = (int)parentKey.EntityType;
                stageRecord.ParentId = parentKey.Id;
                stageRecord.ParentNumber = parentKey.Number;
                stageRecord.StartDate = Context.DateTimeContext.UtcNow;
                stageRecord.CreatorId = Context.CurrentUserId;
                stageRecord.ModifiedById = Context.CurrentUserId;
                // A closed row gets the same timestamp for start and end, as read from the context
                // clock.
                if (!open)
                {
                    stageRecord.EndDate = Context.DateTimeContext.UtcNow;
                }
                ProcessStageCrud.BuildSelectCommand();
                ProcessStageCrud.InsertProcess(stageRecord, t);
                // The returned key is read from the record's ProcessId and ProcessNumber after the
                // insert.
                return ModelHelpers.GetSchema<ProcessStageSchema>(Context)[StringTable.GetString(16879)].CreateObject<ProcessStageKey>(c2 => { return c2.Assign(SecureRecordBase.DataColumn.ToStringValue(stageRecord.ProcessId, null), SecureRecordBase.DataColumn.ToInt32Value(stageRecord.ProcessNumber, null)); });
            }
        }
        /// <summary>
        /// Marks the row identified by key as ended, modified now, and modified by the current
        /// user; it returns true once the update call returns.
        /// </summary>
        public bool CloseStage(SqlTransaction t, ProcessStageKey key)
        {
            using (var cmd = new SqlCommand("", t.Connection, t))
            {
                var c = ProcessStageCrud;
                c.SetSearchMode(false);
                ProcessStageCrud.UseCommand(cmd);
                var k1 = new ProcessRepository.ProcessRecord(key.Id, key.Number);
                k1.EndDate = Context.DateTimeContext.UtcNow;
                k1.LastModifyDate = Context.DateTimeContext.UtcNow;
                k1.ModifiedById = Context.CurrentUserId;
                ProcessStageCrud.BuildStageSelectCommand();
                ProcessStageCrud.UpdateProcess(k1);
            }
            return true;
        }

        /// <summary>
        /// Runs a scalar query formatted with the current user id. The result is cast to string and
        /// paired with Number 0 as the process setup key.
        /// </summary>
        public ProcessSetupKey GetProcessSetupKey(SqlTransaction t)
        {
            using (var cmd = new SqlCommand("", t.Connection, t))
            {
                cmd.CommandText = string.Format(StringTable.GetString(63361), Context.CurrentUserId);
                return ModelHelpers.GetSchema<ProcessSetupSchema>(Context)[StringTable.GetString(16533)].CreateObject<ProcessSetupKey>(c => c.Assign((string)cmd.ExecuteScalar(), 0));
            }
        }
    }

    /// <summary>
    /// Holds its own copy of the stage setup key, so later Assign calls on the caller's key do not
    /// change the step.
    /// </summary>
    public class WorkFlowStep : IWorkFlowStep
    {
        public ProcessStageSetupKey SetupKey { get; protected set; }

        public List<FlowSetting> NextSteps { get; protected set; }
        public WorkFlowStep ( ProcessStageSetupKey key)
        {
            SetupKey = new ProcessStageSetupKey(key.Id, key.Number);
            NextSteps = new List<FlowSetting>();
        }
    }

    /// <summary>
    /// A link from one template step to the next; the target key is copied in the same way as in
    /// WorkFlowStep.
    /// </summary>
    public class FlowSetting : IFlowSetting
    {
        public ProcessStageSetupKey To { get; protected set; }
        public FlowSetting(ProcessStageSetupKey to)
        {
            To = new ProcessStageSetupKey(to.Id, to.Number);
        }
    }


}
