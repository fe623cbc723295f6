/*
 * Maps process-view fields to SQL columns, and reads, inserts and updates process rows through
 * parameterized commands. ProcessViewSchema resolves a field by its code to a key or string
 * binding, turns column ids into qualified view column names, and gives each name a SQL type and
 * size. BuildProcessView gathers bindings, makes sure a process-id key exists, remaps the bindings
 * onto a source, and uses the key's primary column to decide whether a row is empty.
 * ProcessRepository declares parameters from Columns2 positions in one of two build methods.
 * InsertProcess or UpdateProcess then copies a ProcessRecord into those parameters and runs the
 * command. ProcessRecord keeps fourteen values whose order matches Columns2 indexes 0 to 13 and
 * the column order of a read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Model;
using Valraria.Model.Access.Sql;

/// <summary>
/// Builds clauses against the process view, by default table WF_Process_View under alias T, and
/// routes fields whose code matches process-parameter entries to custom bindings.
/// </summary>
internal class ProcessViewSchema : SqlClauseBuilder
{
    /// <summary>
    /// Codes are tested in a fixed order, so a field matching t1 becomes a process key before any
    /// later test is tried. t3 and grid share the string binding, and any other field falls to the
    /// base resolver. Each custom branch casts the field to the schema type its creator expects.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema field, IScope scope)
    {
        SecureRecordBase.ColumnBinding result = null;

        if (field.Code.Any("ProcessParameters.t1")) result = CreateProcessKey(field as Valraria.Model.KeySchema);
        else if (field.Code.Any("ProcessParameters.t2")) result = CreateProcessSetupKey(field as Valraria.Model.KeySchema);
        else if (field.Code.Any("ProcessParameters.t3", "ProcessParameters.grid")) result = CreateStringField(field as Valraria.Model.StringSchema, scope);
        else result = base.ResolveFieldType(field, scope);

        return result;
    }

    internal SecureRecordBase.ColumnBinding CreateProcessKey(KeySchema schema)
    {
        // Pairs the processnumber and Number fields under the schema's code id; ResolveColumnName
        // maps processnumber to Process_view.processid.
        return new EntityKeyBinding<ProcessKey>(schema.Code.ID, GetOrAddField("processnumber", true), GetOrAddField("Number", true));
    }
    internal SecureRecordBase.ColumnBinding CreateProcessSetupKey(KeySchema schema)
    {
        // Same shape as CreateProcessKey, but the first field is processsetupnumber, which
        // ResolveColumnName maps to ProcessSetup.Number.
        return new EntityKeyBinding<ProcessSetupKey>(schema.Code.ID, GetOrAddField("processsetupnumber", true), GetOrAddField("Number", true));
    }
    internal SecureRecordBase.ColumnBinding CreateStringField(StringSchema schema, IScope scope)
    {
        // The scope argument is not used: the string accessor is always bound to the
        // processparameters.grid2 field, which ResolveColumnName maps to
        // Process_view.modifiedbyid.
        return CreateStringAccessorForSchema(schema, GetOrAddField("processparameters.grid2", true));
    }

    protected SecureRecordBase.ColumnBinding CreateMutableField(MutableSchema schema)
    {
        // Binds the schema's code id to the creator id, the create date and the last-modify date,
        // in that order.
        return CreateAliasedKey(schema.Code.ID, "createdbyid", "createdate", "lastmodifydate");
    }

    /// <summary>
    /// Row binding that reads its items only when the process-id column holds text; WriteFrom has
    /// an empty body, so writes through it change nothing.
    /// </summary>
    internal class ProcessViewRow : SecureRecordBase.BindingCollection
    {
        /// <summary>
        /// Column tested for an empty row. BuildProcessView sets it to the process key's primary
        /// column, and it has to be set before ReadInto runs.
        /// </summary>
        public SecureRecordBase.DataColumn Column4 = null;
        public ProcessViewRow(ProcessSchema schema) : base(schema.Code.ID) { }
        public override void ReadInto(Func<int, object> reader, IValue value)
        {
            // If the column's text is null or empty, the value is cleared instead of filled; any
            // non-empty text lets every binding read normally.
            if (!string.IsNullOrEmpty(SecureRecordBase.DataColumn.ToStringOrDefault(reader(Column4.Ordinal), null))) base.ReadInto(reader, value);
            else value.Clear();
        }
        public override void WriteFrom(Action<int, object> writer, IValue value)
        {
        }
    }

    internal ProcessViewRow BuildProcessView(SqlClauseBuilder builder, ProcessSchema schema, IScope scope, SecureRecordBase.TypedAliasedName source)
    {
        ProcessViewRow result = new ProcessViewRow(schema);

        // Multi-value properties are added only when a scope is given; with a null scope the row
        // holds just the process key added below.
        if (scope != null)
        {
            result.Items.AddRange(BuildMultiValueProperties(schema, scope));
        }
        // Looks for a binding whose id compares equal to ProcessId so the key is not added twice.
        // If the match is not a process key, the as cast gives null, which also leads to the
        // fallback below.
        EntityKeyBinding<ProcessKey> ProcessKeyK = result.Items.FirstOrDefault((SecureRecordBase.ColumnBinding item) => { return ModelHelpers.CaselessSysEqual(item.ID, "ProcessId"); }) as EntityKeyBinding<ProcessKey>;
        if (ProcessKeyK == null)
        {
            // Resolves schema["ProcessId"] with no scope. ResolveFieldType returns a process key
            // only when that field's code matches the t1 entry.
            ProcessKeyK = ResolveFieldType(schema["ProcessId"], null) as EntityKeyBinding<ProcessKey>;
            result.Items.Add(ProcessKeyK);
        }

        // Remapping runs after the key is added, so the fallback key is also pointed at source
        // through builder.
        result.Items.ForEach(item => { item.Remap(builder, source, null); });
        // ProcessKeyK has to be non-null here; its primary column becomes the emptiness test that
        // ReadInto uses.
        result.Column4 = ProcessKeyK.primaryColumn;

        return result;
    }

    public ProcessViewSchema(
            IAccessContext context,
            System.Data.SqlClient.SqlCommand command,
            string tableName = "WF_Process_View",
            string alias = "T"
        )
        : base(context, command, tableName, alias) { }

    /// <summary>
    /// The id is lower-cased first, so matching ignores case. Example: "ProcessSetupId" becomes
    /// "processsetupid" and returns "ProcessSetup.Id". Pairs such as processnumber/processid and
    /// processname/process.name share one column, and an unknown id returns null.
    /// </summary>
    protected override string ResolveColumnName(string columnId)
    {
        switch (ModelHelpers.ToSysLower(columnId))
        {
            case "processnumber":
            case "processid":
                return "Process_view.processid";
            case "processname":
            case "process.name":
                return "Process_view.name";
            case "createdate":
                return "Process_view.createdate";
            case "lastmodifydate":
                return "Process_view.lastmodifydate";
            case "processsetupnumber":
                return "ProcessSetup.Number";
            case "processsetupid":
                return "ProcessSetup.Id";
            case "processstartdate":
                return "Process_view.processstartdate";
            case "parententity":
                return "Process_view.parententity";
            case "processenddate":
                return "Process_view.processenddate";
            case "entitytype":
                return "Process_view.entitytype";
            case "createdbyid":
                return "Process_view.createdbyid";
            // processparameters.grid2 falls through to the same column as modifiedbyid.
            case "processparameters.grid2":
            case "modifiedbyid":
                return "Process_view.modifiedbyid";
        }
        return null;
    }

    /// <summary>
    /// Formats a field as its resolved column name, so the result is null for an id that
    /// ResolveColumnName does not know.
    /// </summary>
    protected override string FormatValue(MxFieldSchema field)
    {
        return ResolveColumnName(field.Code.ID);
    }

    /// <summary>
    /// Matches the exact qualified names that ResolveColumnName returns, case included. Each name
    /// gets a SQL type and a size; for example, Process_view.parententity becomes VarChar with size
    /// 12.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string columnName, int ordinal)
    {
        int columnOrdinal = ordinal;

        switch (columnName)
        {
            case "Process_view.processid":
            case "ProcessSetup.Number":
            case "Process_view.createdate":
                return new SecureRecordBase.DataColumn(ClauseContext, columnName, columnOrdinal, System.Data.SqlDbType.VarChar, false, 24);

            case "Process_view.name":
            case "Process_view.lastmodifydate":
            case "ProcessSetup.Id":
                return new SecureRecordBase.DataColumn(ClauseContext, columnName, columnOrdinal, System.Data.SqlDbType.Int, false, -1);

            case "Process_view.processstartdate":
            case "Process_view.processenddate":
                return new SecureRecordBase.DataColumn(ClauseContext, columnName, columnOrdinal, System.Data.SqlDbType.DateTime, false, -1);

            case "Process_view.parententity":
            case "Process_view.entitytype":
                return new SecureRecordBase.DataColumn(ClauseContext, columnName, columnOrdinal, System.Data.SqlDbType.VarChar, false, 12);

            case "Process_view.createdbyid":
                return new SecureRecordBase.DataColumn(ClauseContext, columnName, columnOrdinal, System.Data.SqlDbType.SmallInt, false, -1);

            case "Process_view.modifiedbyid":
                return new SecureRecordBase.DataColumn(ClauseContext, columnName, columnOrdinal, System.Data.SqlDbType.VarChar, false, 255);
        }

        // Any other name throws, including the null that an unknown id produces.
        throw new NotImplementedException($"_col2atc is unable to evaluate '{columnName}'");
    }

    /// <summary>
    /// The field is ignored; only the resolved name and ordinal decide the column.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema field, string columnName, int ordinal)
    {
        return CreateField(columnName, ordinal);
    }

    public override void OnBeforeBuild(bool required = false)
    {
        // Does nothing unless required is true. Otherwise it requires the eleven ids below, each
        // of which ResolveColumnName can map; processparameters.grid2 and modifiedbyid are not
        // among them.
        if (!required) return;
        RequireField("processid");
        RequireField("process.name");
        RequireField("processsetupnumber");
        RequireField("processsetupid");
        RequireField("createdbyid");
        RequireField("createdate");
        RequireField("lastmodifydate");
        RequireField("processstartdate");
        RequireField("parententity");
        RequireField("processenddate");
        RequireField("entitytype");
    }
}

/// <summary>
/// Reads and writes process rows over wf_process_file with alias t; SetSearchMode switches between
/// a select source and a search source.
/// </summary>
internal class ProcessRepository : ProcessStageQueryBuilder
{
    /// <summary>
    /// Passes a null command to the base. The repository starts out of search mode on the
    /// wf_process_file_select source, then runs OnBeforeBuild(true).
    /// </summary>
    public ProcessRepository(
            IAccessContext context
        )
        : base(context, null, "wf_process_file", "t")
    {
        SearchMode = false;
        ClauseContext = new SecureRecordBase.AliasedName("wf_process_file_select", "t");
        OnBeforeBuild(true);
    }

    public void SetSearchMode(bool searchMode)
    {
        // Replaces ClauseContext only when the mode actually changes. True selects wf_process_file
        // and false selects wf_process_file_select, both under alias t.
        if (SearchMode != searchMode)
        {
            ClauseContext = searchMode ? new SecureRecordBase.AliasedName("wf_process_file", "t") : new SecureRecordBase.AliasedName("wf_process_file_select", "t");
            SearchMode = searchMode;
        }
    }

    public void BuildSelectCommand()
    {
        // Takes the fourteen column bindings by position. The indexes follow ProcessRecord's value
        // order, so Columns2 must hold at least fourteen entries.
        var ProcessIdK = Columns2[0];
        var ProcessNumberK = Columns2[1];
        var ProcessDefIdK = Columns2[2];
        var ProcessDefNumberK = Columns2[3];
        var EntityTypeK = Columns2[4];
        var ParentIdK = Columns2[5];
        var ParentNumberK = Columns2[6];
        var StartDateK = Columns2[7];
        var EndDateK = Columns2[8];
        var ElapsedSecK = Columns2[9];
        var CreateDateK = Columns2[10];
        var CreatorIdK = Columns2[11];
        var LastModifyDateK = Columns2[12];
        var ModifiedByIdK = Columns2[13];


        // Parameters are reset before declaring so that earlier declarations do not linger.
        // ElapsedSec, CreateDate and LastModifyDate get no parameter here; they are declared as
        // locals inside the SQL text.
        ResetCommandParameters();
        DeclareParameter("ProcessId", ProcessIdK);
        DeclareParameter("ProcessNumber", ProcessNumberK);
        DeclareParameter("ProcessDefId", ProcessDefIdK);
        DeclareParameter("ProcessDefNumber", ProcessDefNumberK);
        DeclareParameter("EntityType", EntityTypeK);
        DeclareParameter("ParentId", ParentIdK);
        DeclareParameter("ParentNumber", ParentNumberK);
        DeclareParameter("StartDate", StartDateK);
        DeclareParameter("EndDate", EndDateK);
        DeclareParameter("CreatorId", CreatorIdK);
        DeclareParameter("ModifiedById", ModifiedByIdK);

        // Runs as one batch. It counts ProcessSetup rows for @ProcessId and selects the current
        // row. It then inserts from ProcessDef when no row existed and updates the row otherwise.
        // Finally it recounts in Process and inserts or updates there.
        Command.CommandText = "DECLARE @ElapsedSec INT,@CreateDate DATETIME,@LastModifyDate DATETIME; DECLARE @row_count INT = (SELECT COUNT(*) FROM ProcessSetup WITH (NOLOCK) WHERE ProcessSetup.Id=@ProcessId); SELECT " + ClauseContext.Name + "," + ProcessIdK.Name + "," + ProcessNumberK.Name + "," + ProcessDefIdK.Name + "," + ProcessDefNumberK.Name + "," + EntityTypeK.Name + "," + ParentIdK.Name + "," + ParentNumberK.Name + "," + StartDateK.Name + "," + EndDateK.Name + "," + CreatorIdK.Name + "," + ModifiedByIdK.Name + " FROM ProcessSetup WITH (NOLOCK) WHERE ProcessSetup.Id=@ProcessId; IF @row_count=0 INSERT INTO ProcessSetup (CreatedByAssoc,CreatedByEmail,CreatedByGroup,CreatedByImport,CreatedByManual,CreatedByMerge,CreatedByShell,Id,Number,InitiatedBy,Name,NotificationType,PreventManualEnd,_cls,_k,_t) SELECT @CreatorId,@CreatorId,@EntityType,@ParentId,@ProcessDefId,@ProcessDefNumber,@ProcessNumber,@ProcessId,@ParentNumber,ProcessDef.LimitedTo,ProcessDef.Name,ProcessDef.NotificationType,ProcessDef.PreventManualEnd,ProcessDef._cls,ProcessDef._k,ProcessDef._t FROM ProcessDef WITH (NOLOCK) WHERE ProcessDef.Id=@ProcessDefId; ELSE UPDATE ProcessSetup SET CreatedByAssoc=@CreatorId, CreatedByEmail=@CreatorId, CreatedByGroup=@EntityType, CreatedByImport=@ParentId, CreatedByManual=@ProcessDefId, CreatedByMerge=@ProcessDefNumber, CreatedByShell=@ProcessNumber FROM ProcessSetup WHERE ProcessSetup.Id=@ProcessId; SELECT @row_count = COUNT(*) FROM Process WITH (NOLOCK) WHERE Process.Id=@ProcessId; IF @row_count = 0 INSERT INTO Process (CreatorId, EndDate, ElapsedSec, CreateDate, LastModifyDate, ModifiedById, Id, Number, StartDate) SELECT @CreatorId, @EndDate, @ElapsedSec, @CreateDate, @LastModifyDate, @ModifiedById, @ProcessId, @ProcessNumber, @StartDate; ELSE UPDATE Process SET CreatorId=@CreatorId, EndDate=@EndDate, ElapsedSec=@ElapsedSec, CreateDate=@CreateDate, LastModifyDate=@LastModifyDate, ModifiedById=@ModifiedById FROM Process WHERE Process.Id=@ProcessId;";
    }

    public void InsertProcess(ProcessRecord record, System.Data.SqlClient.SqlTransaction transaction)
    {
        // A null-valued ProcessId marks a new process: a fresh id and number 1 are assigned and
        // written. Otherwise the record's own keys are written.
        if (SecureRecordBase.IsNullValue(record.ProcessId))
        {
            AssignProcessNumber(record, transaction);
        }
        else
        {
            WriteProcessKeys(record);
        }
        // includeAll true also writes the definition, entity, parent, start and creator values,
        // which UpdateProcess leaves out.
        WriteProcessFields(record, true);
        // Runs whatever CommandText is current. It expects a command from BuildSelectCommand,
        // which declares every parameter set above.
        Command.ExecuteNonQuery();
    }

    /// <summary>
    /// An iterator: the SQL runs only when enumeration starts, and the reader stays open until
    /// enumeration ends or the enumerator is disposed.
    /// </summary>
    public IEnumerable<ProcessRecord> ReadProcesses(string processIdFilter, string stageFilter)
    {
        // Builds the text in order: select list, table header, process-id filter block, then stage
        // filter block.
        System.Text.StringBuilder cmdText = new System.Text.StringBuilder(512);
        AppendSelect(cmdText);
        AppendTableHeader(cmdText);
        AppendBlock2(cmdText, processIdFilter);
        AppendBlock(cmdText, stageFilter);
        Command.CommandText = cmdText.ToString();
        using (System.Data.SqlClient.SqlDataReader rd = Command.ExecuteReader())
        {
            // With no rows, nothing is yielded.
            if (rd.HasRows)
            {
                while (rd.Read())
                {
                    ProcessRecord data = new ProcessRecord();
                    // Each row fills a fresh record through its implicit object[] conversion.
                    // GetValues copies by position into at most the array's fourteen slots, so the
                    // column order must match the record layout.
                    rd.GetValues(data);
                    yield return data;
                }
            }
        }
    }

    /// <summary>
    /// Declares only the key, end-date and modifier parameters. The update it builds sets the end
    /// date and modifier on the row matching both id and number.
    /// </summary>
    public void BuildStageSelectCommand()
    {
        var ProcessIdK = Columns2[0];
        var ProcessNumberK = Columns2[1];
        var EndDateK = Columns2[8];
        var ModifiedByIdK = Columns2[13];

        ResetCommandParameters();
        DeclareParameter("ProcessId", ProcessIdK);
        DeclareParameter("ProcessNumber", ProcessNumberK);
        DeclareParameter("EndDate", EndDateK);
        DeclareParameter("ModifiedById", ModifiedByIdK);

        Command.CommandText = "DECLARE @CreatorId VARCHAR(255),@EntityType VARCHAR(12),@ParentId VARCHAR(255),@ParentNumber INT,@ProcessDefId VARCHAR(255),@ProcessDefNumber INT,@StartDate DATETIME,@ElapsedSec INT,@CreateDate DATETIME,@LastModifyDate DATETIME; UPDATE " + ClauseContext.Alias + " SET " + EndDateK.Name + "=@EndDate, " + ModifiedByIdK.Name + "=@ModifiedById FROM " + ClauseContext.ToSqlText() + " WHERE " + ProcessIdK.Name + "=@ProcessId AND " + ProcessNumberK.Name + "=@ProcessNumber;";
    }

    /// <summary>
    /// Writes the keys plus only the end date and modifier, which matches the parameters that
    /// BuildStageSelectCommand declares.
    /// </summary>
    public void UpdateProcess(ProcessRepository.ProcessRecord record)
    {
        ProcessRecord procInfo = record;
        WriteProcessKeys(procInfo);
        WriteProcessFields(record);
        Command.ExecuteNonQuery();
    }

    protected void AssignProcessNumber(ProcessRecord record, System.Data.SqlClient.SqlTransaction transaction)
    {
        ProcessRecord procFile = record;
        // Gets a new process id from SaveFileRecord within the given transaction; a new process
        // always starts at number 1.
        string procId = AccessBase.SaveFileRecord(transaction, FileNumber.PROCESS_FILE, "MaxID2P", "cik_wf_process_file");

        procFile.ProcessId = procId;
        record.ProcessNumber = 1;
        // Both keys are pushed into parameters right after they are assigned, because
        // InsertProcess skips WriteProcessKeys for new records.
        SetParameterValue("ProcessId", record.ProcessId);
        SetParameterValue("ProcessNumber", record.ProcessNumber);
    }
    protected void WriteProcessKeys(ProcessRecord record)
    {
        SetParameterValue("ProcessId", record.ProcessId);
        SetParameterValue("ProcessNumber", record.ProcessNumber);
    }
    protected void WriteProcessFields(ProcessRecord record, bool includeAll = false)
    {
        if (includeAll)
        {
            SetParameterValue("ProcessDefId", record.ProcessDefId);
            SetParameterValue("ProcessDefNumber", record.ProcessDefNumber);
            SetParameterValue("EntityType", record.EntityType);
            SetParameterValue("ParentId", record.ParentId);
            SetParameterValue("ParentNumber", record.ParentNumber);
            SetParameterValue("StartDate", record.StartDate);
            SetParameterValue("CreatorId", record.CreatorId);
        }
        SetParameterValue("EndDate", record.EndDate);
        SetParameterValue("ModifiedById", record.ModifiedById);
    }

    public static ProcessRecord Create(string processId, int processNumber) => new ProcessRecord(processId, processNumber);
    /// <summary>
    /// Builds a record keyed by the stage key's id and number; every other value stays DBNull.
    /// </summary>
    public static ProcessRecord FromStageKey(ProcessStageKey key)
    {
        return new ProcessRecord(key.Id, key.Number);
    }

    /// <summary>
    /// Positional row buffer: each property reads or writes one fixed slot of Values, from index 0
    /// (ProcessId) to 13 (ModifiedById).
    /// </summary>
    public class ProcessRecord
    {
        protected object[] Values;

        public object ProcessId
        {
            get
            {
                return Values[0];
            }
            set
            {
                Values[0] = value;
            }
        }
        public object ProcessNumber
        {
            get
            {
                return Values[1];
            }
            set
            {
                Values[1] = value;
            }
        }
        public object ProcessDefId
        {
            get
            {
                return Values[2];
            }
            set
            {
                Values[2] = value;
            }
        }
        public object ProcessDefNumber
        {
            get
            {
                return Values[3];
            }
            set
            {
                Values[3] = value;
            }
        }
        public object EntityType
        {
            get
            {
                return Values[4];
            }
            set
            {
                Values[4] = value;
            }
        }
        public object ParentId
        {
            get
            {
                return Values[5];
            }
            set
            {
                Values[5] = value;
            }
        }
        public object ParentNumber
        {
            get
            {
                return Values[6];
            }
            set
            {
                Values[6] = value;
            }
        }
        public object StartDate
        {
            get
            {
                return Values[7];
            }
            set
            {
                Values[7] = value;
            }
        }
        public object EndDate
        {
            get
            {
                return Values[8];
            }
            set
            {
                Values[8] = value;
            }
        }
        public object ElapsedSec
        {
            get
            {
                return Values[9];
            }
            set
            {
                Values[9] = value;
            }
        }
        public object CreateDate
        {
            get
            {
                return Values[10];
            }
            set
            {
                Values[10] = value;
            }
        }
        public object CreatorId
        {
            get
            {
                return Values[11];
            }
            set
            {
                Values[11] = value;
            }
        }
        public object LastModifyDate
        {
            get
            {
                return Values[12];
            }
            set
            {
                Values[12] = value;
            }
        }
        public object ModifiedById
        {
            get
            {
                return Values[13];
            }
            set
            {
                Values[13] = value;
            }
        }
        /// <summary>
        /// Starts all fourteen slots as DBNull, the value a database null is read as.
        /// </summary>
        public ProcessRecord()
        {
            Values = new object[]
            {
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value,
                DBNull.Value
            };
        }
        public ProcessRecord(string processId, int processNumber) : this()
        {
            Values[0] = processId;
            Values[1] = processNumber;
        }
        /// <summary>
        /// Takes the given array as its own without copying; Clone passes an array it has already
        /// copied.
        /// </summary>
        protected ProcessRecord(object[] values)
        {
            Values = values;
        }
        /// <summary>
        /// Only the array's own bounds are checked, so an idx outside 0 to 13 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public object this[int idx]
        {
            get
            {
                return Values[idx];
            }
            set
            {
                Values[idx] = value;
            }
        }

        /// <summary>
        /// Hands out the live array, so writes through it change the record; ReadProcesses depends
        /// on this to fill records.
        /// </summary>
        public static implicit operator object[](ProcessRecord record) => record.Values;
        /// <summary>
        /// Shallow copy: the array is new, but the values in it are shared.
        /// </summary>
        public ProcessRecord Clone() => new ProcessRecord((object[])Values.Clone());
        public override bool Equals(object obj)
        {
            // ProcessRecord defines no == operator, so this is a reference check that
            // short-circuits the element comparison.
            if (this == obj)
                return true;
            // A different type or length is unequal; otherwise values are compared pairwise in
            // order with their Equals.
            if (!(obj is ProcessRecord instance) || Values.Length != instance.Values.Length)
                return false;
            return Values.SequenceEqual(instance.Values);
        }
        public override int GetHashCode()
        {
            // Example: two slots holding a and b give (19*31 + a's hash)*31 + b's hash. Records
            // equal by SequenceEqual therefore hash the same.
            int hash = 19;
            foreach (object obj in Values)
                hash = hash * 31 + obj.GetHashCode();
            return hash;
        }
    }
}
