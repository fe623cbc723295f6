/*
 * Runs a sales-stage-setup search and streams the matching rows as objects. Read builds the SQL
 * text through a SalesStageQuery in search mode: the select list, table header, filter block and
 * order-by block, in that order. It then opens a reader kept in a field and stores the schema and
 * scope that ReadSalesStageSetup uses for each row. Enumeration pulls rows from that reader one at
 * a time. Each new Read disposes the previous reader, and Dispose releases the last one.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using System.Collections.Generic;
using Valraria.Model.Query;
using Valraria.Data;

// Access Class to access SalesStage from the database
internal class SalesStageSetupSearcher : AccessBase, ISalesStageSetupSearcher
{
    private ErrorCode codeError;

    public ErrorCode LastErrorCode
    {
        get { return codeError; }
        protected set { codeError = value; }
    }

    //Schema for sales stage setups
    protected SalesStageSetupSchema Schema;
    //Scope for sales stage setups
    protected IScope Scope;
    protected List<SecureRecordBase.ColumnBinding> ColumnBindings;
    //SqlData
    protected SqlDataReader DataReader;

    /// <summary>
    /// LastErrorCode starts at Unknown2, and the optional init callback runs last, after the base
    /// constructor and the error code are set.
    /// </summary>
    public SalesStageSetupSearcher(AccessContext ctx, Action<SalesStageSetupSearcher> init = null)
        : base(ctx)
    {
        LastErrorCode = ErrorCode.Unknown2;

        if (init != null)
        {
            init(this);
        }
    }

    

    /// <summary>
    /// The error code is set to -1 while the query is built and run, and becomes Ok only after the
    /// reader opens. An exception from building or executing the query therefore leaves it at -1.
    /// The return value tells whether the result has at least one row.
    /// </summary>
    public bool Read(SalesStageSetupSchema schema, IScope scope, Clause q, Valraria.Model.Access.ReadOption options)
    {
        int newKey = -1;
        LastErrorCode = (ErrorCode)newKey;
        using (var cmd = this.Connection.CreateCommand())
        {
            var sb = new StringBuilder(1024 /* starting max length; will be increased if necessary */);

            // Construct the WHERE part and identify the columns used
            var thisAccessor = new SalesStageQuery(this.Context, cmd, "DB") { SearchMode = true };
            // The bindings are computed from the schema and scope before the WHERE text is built,
            // and they are what ReadSalesStageSetup iterates for each row.
            this.ColumnBindings = thisAccessor.BuildMultiValueProperties(schema, scope);
            var whereClause = thisAccessor.ToSqlWithOption(q, options);
            var orderBy = thisAccessor.BuildOrderByClause(schema, options);

            thisAccessor.AppendSelect(sb);
            thisAccessor.AppendTableHeader(sb);
            thisAccessor.AppendBlock2(sb, whereClause);
            thisAccessor.AppendBlock(sb, orderBy);
            cmd.CommandText = sb.ToString();

            if (this.DataReader != null)
                this.DataReader.Dispose();
            // The reader stays open after the command is disposed and is closed by the next Read or in Dispose;
            // enumerating it a second time yields nothing.
            this.DataReader = cmd.ExecuteReader();

        }
        // Schema and Scope are stored only after execution succeeds, so a failed Read keeps the
        // previous values.
        this.Schema = schema;
        this.Scope = scope;
        LastErrorCode = ErrorCode.Ok;
        return DataReader.HasRows;
    }

    #region IEnumerable<ISalesStageSetupObject> Members

    /// <summary>
    /// Requires a prior Read, since rows come from the reader that Read opens and the field is null
    /// until then.
    /// </summary>
    public IEnumerator<ISalesStageSetupObject> GetEnumerator()
    {
        while (DataReader.Read())
        {
            yield return ReadSalesStageSetup(DataReader);
        }
    }

    #endregion

    protected ISalesStageSetupObject ReadSalesStageSetup(IDataRecord rs)
    {
        Func<int, object> read_field = (pos) => rs[pos];

        ISalesStageSetupObject obj = Schema.CreateObject<SalesStageSetupObject>();


        // With a null scope, the object is created from the schema but no columns are copied into
        // it.
        if (Scope != null)
        {
            foreach (var field in this.ColumnBindings)
            {
                field.ReadInto(read_field, obj[field.ID]);
            }
        }
        return obj;

    }

    #region IEnumerable Members

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    #endregion

    #region IDisposable Members

    /// <summary>
    /// The reader is released only when disposing is true, and before the base class runs its own
    /// cleanup.
    /// </summary>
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
