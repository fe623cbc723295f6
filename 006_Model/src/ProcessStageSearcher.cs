/*
 * Runs process-stage queries and streams the rows. Read builds the SQL with
 * ProcessStageQueryBuilder, executes it and keeps the open reader in a field, and the enumerator
 * then walks that reader. Enumeration needs a prior Read. Each Read disposes the previous reader,
 * which ends any enumeration in progress. The enumerator counts rows so that GetNextPageKey can
 * work out where the next page starts.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

internal class ProcessStageSearcher : ProcessStageAccess2, IProcessStageSearcher
{
    #region Fields

    /// <summary>
    /// Counts rows yielded since the last Read; Read resets it to zero.
    /// </summary>
    protected int rowsRead;
    protected SqlDataReader dataReader;

    #endregion

    #region Properties

    /// <summary>
    /// Holds Unknown2 before the first Read and -1 while a Read is running, so it stays -1 if
    /// building or executing the query throws. It is Ok after success.
    /// </summary>
    public ErrorCode LastErrorCode { get; protected set; }

    #endregion

    #region Constructors

    public ProcessStageSearcher(IAccessContext ctx,
        Action<IProcessStageSearcher> handler = null)
        : base(ctx)
    {
        this.LastErrorCode = ErrorCode.Unknown2;
        if (handler != null)
        {
            // The handler runs once the base constructor has finished and before any query.
            handler(this);
        }
    }
    #endregion

    #region IProcessStageSearcher

    public bool Read(ProcessStageSchema schema, IScope scope, Clause q, ReadOption options)
    {
        int ec = -1;
        this.LastErrorCode = (ErrorCode)ec;

        SqlDataReader old = this.dataReader;
        if (old != null)
        {
            old.Dispose();
        }

        using (SqlCommand cmd = this.Connection.CreateCommand())
        {
            // SELECT ...
            // [WHERE]
            // [ORDER BY]
            int startIndex = 0;

            StringBuilder builder = new StringBuilder(1024);
            var cb = new ProcessStageQueryBuilder(this.Context, cmd, "WF_Process_Stage_View", StringTableLoader.GetString(17144));
            cb.ApplyReadOption(options, scope);
            this.Fields = cb.BuildMultiValueProperties(schema, scope);
            var whereClause = cb.ToSqlWithOption(q, options);
            var orderByClause = cb.BuildGroupByList(schema, options);
            var keysetClause = cb.BuildOrderByClause(schema, options);

            // When paging cannot use an offset (no clause from BuildOrderByClause, or no page
            // offset), it falls back to a plain row limit. For example, a PageSize of 50 becomes
            // Top 50 with PageSize 0 and a start of 0. This changes the caller's options object.
            if (options.HasPaging)
            {
                if (string.IsNullOrEmpty(keysetClause) || !TryGetPageOffset(options, out startIndex))
                {
                    options.Top = options.PageSize;
                    options.PageSize = 0;
                }
            }

            // Make SQL Statement
            cb.AppendHeaderSql(builder);
            // The statement is built in this order: select list, table, where clause, the
            // BuildGroupByList clause, the ordering with paging, then the footer.
            cb.AppendSelectWithOptions(builder, options);
            cb.AppendTableHeader(builder);
            cb.AppendBlock2(builder, whereClause);
            cb.AppendClause(builder, orderByClause);
            cb.AppendIndentedLine(builder, keysetClause, options.PageSize, startIndex);
            cb.AppendFooterSql(builder);

            cmd.CommandText = builder.ToString();

            if (this.dataReader != null)
                this.dataReader.Dispose();
            // The reader outlives the command's using block and stays open until the next Read or
            // Dispose.
            this.dataReader = cmd.ExecuteReader();
        }

        this.StageSchema = schema;
        this.Scope = scope;

        this.rowsRead = 0;
        this.LastErrorCode = ErrorCode.Ok;

        // Reports whether the query matched any row; the rows themselves are read later through
        // the enumerator.
        return this.dataReader.HasRows;
    }

    public override bool IsPagingSupported()
    {
        return SqlClauseBuilder.IsVersionAtMost(this.Connection.ServerVersion, "12");
    }

    public override string GetNextPageKey(ReadOption options)
    {
        return GetPageKey(options, this.rowsRead);
    }

    /// <summary>
    /// Lazy and single-pass, because every enumerator shares the one reader. rowsRead is
    /// incremented before each object is yielded.
    /// </summary>
    public IEnumerator<IProcessStageObject> GetEnumerator()
    {
        while (this.dataReader.Read())
        {
            ++this.rowsRead;
            yield return this.ReadObject(this.dataReader, 0);
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion

    #region IDisposable

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (this.dataReader != null)
            {
                this.dataReader.Dispose();
            }
        }

        base.Dispose(disposing);
    }

    #endregion

    #region ISecurable

    public void SetSecurity(ISecContext ctx) { }

    #endregion
}
