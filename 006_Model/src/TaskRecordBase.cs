/*
 * Reads task rows from a SQL search and yields them as task objects with per-row security applied.
 * TaskRecordBase maps one record into a TaskObject, taking the integer key from column 0 and
 * copying further fields through the stored column bindings. TaskSearcher builds and runs the
 * query and keeps the open reader in a field. During enumeration it hides rows the task security
 * handler rejects, refreshes task-status fields, and marks attached leads the lead handler cannot
 * read. A running row offset feeds the next page key, and SetSecurity must be called before
 * enumerating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Access;
using Valraria.Model.Security;

//************************************
// Class: TaskRecordBase
// Maps a data record into the task object schema.
//************************************  
internal class TaskRecordBase : AccessBase
{
    protected TaskSchema Schema;
    protected IScope Scope;
    protected List<SecureRecordBase.ColumnBinding> ColumnBindings;

    public TaskRecordBase(IAccessContext ctx):base(ctx)
    {
        this.Schema = Valraria.Model.ModelHelpers.GetSchema<TaskSchema>(ctx);
    }

    /// <summary>
    /// The key is always taken from column 0, whether or not a scope is set, while bindings are
    /// applied only when Scope is non-null.
    /// </summary>
    public TaskObject ReadTaskObject(IDataRecord rs, int key_ofs=0)
    {
        Func<int, object> read_field = (pos) => rs[pos];

        var obj = Schema.CreateObject<TaskObject>();

        //First, read the key
        obj.Key.Assign(SecureRecordBase.DataColumn.ToInt32Value(read_field(0), null));

        if (Scope != null)
        {
            BindColumns(read_field, Scope, obj);
        }
        return obj;

    }

    public void BindColumns(Func<int, object> read_field, IScope scope, TaskObject obj)
    {
        foreach(var c in ColumnBindings)
        {
            //Prepare here for what the function receives
            c.ReadInto(read_field, obj[c.ID]);
        }


    }


}



//Reads tasks from SqlDataReader, with security handler for access objects.
internal class TaskSearcher : TaskRecordBase, ITaskSearcher
{
    protected int PageOffset;
    protected SqlDataReader DataReader;
    protected TaskSecHandler TaskSecurity;
    private LeadSecHandler leadsecHandler_;
    /// <summary>
    /// The handler is created on first access from the context's security and reused after that.
    /// </summary>
    protected LeadSecHandler leadsecHandler
    {
        get
        {
            if (leadsecHandler_ == null)
                leadsecHandler_ = new LeadSecHandler(this.Context.Security);
            return leadsecHandler_;
        }
    }

    //Error Code
    private ErrorCode lastErrorCode_;
    public ErrorCode LastErrorCode 
    { 
        get { return lastErrorCode_; }
        protected set { lastErrorCode_ = value; }
    }

    public TaskSearcher(IAccessContext ctx, Action<ITaskSearcher> init = null):base(ctx)
    {
        LastErrorCode = ErrorCode.Unknown2;

        if (init != null)
        {
            init(this);
        }
    }
    #region Read Methods
    /// <summary>
    /// Shortcut that wraps the record limit in a new ReadOption.
    /// </summary>
    public bool Read(TaskSchema schema, IScope scope, Clause q, int maxRecords)
    {
        return this.Read(schema, scope, q, new ReadOption(maxRecords));
    }

    public bool Read(TaskSchema schema, IScope scope, Clause q, ReadOption options)
    {
        int newKey = -1;
        LastErrorCode = (ErrorCode)newKey;
        using (var cmd = this.Connection.CreateCommand())
        {
            var sb = new StringBuilder(1024);
            int pageOffset = 0;

            var thisAccessor = new SqlQueryTranslator(this.Context, cmd, StringTableLoader.GetString(17144)) { SearchMode = true };

            thisAccessor.OnBeforeBuild(false);

            this.ColumnBindings = thisAccessor.BuildMultiValueProperties(schema, scope);

            var whereClause = thisAccessor.ToSqlWithOption(q, options);
            var orderBy = thisAccessor.BuildOrderByClause(schema, options);
            // Paging needs both an ORDER BY and a page offset from the options, and if either is
            // missing the page size becomes a plain row limit. For PageSize 50 with no ordering,
            // Top becomes 50 and PageSize becomes 0, so the order-by line is written without
            // paging. The caller's options object is changed in place.
            if (options.HasPaging)
            {
                if (string.IsNullOrEmpty(orderBy) || !TryGetPageOffset(options, out pageOffset))
                {
                    //force to query without paging it not possible
                    options.Top = options.PageSize;
                    options.PageSize = 0;
                }
            }

            thisAccessor.AppendSelectWithOptions(sb, options);
            thisAccessor.AppendTableHeader(sb);
            thisAccessor.AppendBlock2(sb, whereClause);
            thisAccessor.AppendIndentedLine(sb, orderBy, options.PageSize, pageOffset);

            cmd.CommandText = sb.ToString();
            if (this.DataReader != null)
                this.DataReader.Dispose();
            // The reader outlives the disposed command and is released by the next Read or in Dispose.
            this.DataReader = cmd.ExecuteReader();
        }
        // PageOffset restarts at 0 on every Read, so page keys count rows from the start of this
        // result.
        this.Schema = schema;
        this.Scope = scope;
        this.PageOffset = 0;
        LastErrorCode = ErrorCode.Ok;
        return DataReader.HasRows;
    }

    /// <summary>
    /// Replaces any earlier handler. GetEnumerator calls it for every row, so this must run before
    /// enumeration.
    /// </summary>
    public void SetSecurity(ISecContext ctx)
    {
        this.TaskSecurity = new TaskSecHandler(ctx);
    }

    public override bool IsPagingSupported()
    {
        // The answer comes from comparing the connection's reported server version with a fixed
        // version string.
        return SqlClauseBuilder.IsVersionAtMost(this.Connection.ServerVersion, "Microsoft SQL Azure (RTM) - 12.0.2000.8");
    }


    /// <summary>
    /// The key reflects the rows consumed so far, including those hidden by security.
    /// </summary>
    public override string GetNextPageKey(ReadOption options)
    {
        return this.GetPageKey(options, this.PageOffset);
    }

    #endregion


    public IEnumerator<ITaskObject> GetEnumerator()
    {
        while (DataReader.Read())
        {
            // Column 1 holds the string from which each row's security descriptor is built.
            var security = new ValrariaDataTaskExtensions.SecDescriptor(SecureRecordBase.DataColumn.ToStringValue(DataReader[1], null));

            // A rejected row is counted in PageOffset but not returned, so the next page key moves
            // past it. For example, 10 rows read with 3 rejected gives an offset of 10.
            if (!TaskSecurity.CanRead(security))
            {
                PageOffset++;
                continue;
            }

            ITaskObject obj = ReadTaskObject(DataReader);

            // The task-status field is refreshed when either TASKSTATUS or SalesStageSetup is in
            // scope, and always with the TASKSTATUS sub-scope.
            if (Scope.Contains("TASKSTATUS") || Scope.Contains("SalesStageSetup"))
            {
                obj.Property<TaskSecStatusField>("TASKSTATUS").Update(this.TaskSecurity, security, Scope.GetPropertyScope("TASKSTATUS"));
            }

            // A lead the handler cannot read is marked as denied, but the task itself is still
            // returned and the lead's TASKSTATUS sub-scope is still processed.
            if (Scope.Contains("Lead"))
            {
                //check the security of the lead
                if (!leadsecHandler.CanRead())
                    obj.Property<ILeadObject>("Lead").MarkAccessDenied("Cannot read lead attached to task.");

                var subscope = Scope.GetPropertyScope("Lead");

                if (subscope.Contains("TASKSTATUS"))
                {
                    obj.Property<ILeadObject>("Lead").Property<SecStatusField>("TASKSTATUS")
                        .Update(leadsecHandler, subscope.GetPropertyScope("TASKSTATUS"));
                }
            }

            yield return obj;
            // The count for a returned row is added only when the consumer asks for the next item,
            // so a consumer that stops right after a row leaves that row uncounted.
            PageOffset++;
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    #region IDisposable Members

    protected override void Dispose(bool disposing)
    {
        if (disposing && DataReader != null)
        {
            DataReader.Dispose();
        }
        base.Dispose(disposing);
    }

    #endregion
}
