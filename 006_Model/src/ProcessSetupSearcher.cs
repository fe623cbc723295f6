/*
 * Runs a search by building one SQL statement with ProcessSetupSearchBuilder, executing it and
 * keeping the open reader so that enumeration can turn rows into objects one at a time. Read must
 * run before enumerating: it replaces any earlier reader, stores the schema and scope, and resets
 * RowIndex. GetEnumerator advances RowIndex, and GetNextPageKey uses it to form the next page key.
 * LastErrorCode becomes Ok only when Read finishes without an exception.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Security;

/// <summary>
/// An <code>IProcessSetupSearcher</code> that obtains <code>IProcessSetupObject</code> instances from the server by searching for instances that have designated combinations of values, using a SQL server search.
/// </summary>

internal class ProcessSetupSearcher : ProcessSetupBase
    , IProcessSetupSearcher
{
    /// <summary>
    /// RowIndex counts the rows consumed by enumeration since the last Read, and Reader stays open
    /// between calls.
    /// </summary>
    protected int RowIndex;
    protected System.Data.SqlClient.SqlDataReader Reader;

    public ErrorCode LastErrorCode { get { return lastErrorCode; } protected set { lastErrorCode = (value); } }
    private ErrorCode lastErrorCode;

    /// <param name="onRequestCustom">A callback method that may perform delegated custom processing on this searcher.</param>
    public ProcessSetupSearcher(IAccessContext ctx, Action<IProcessSetupSearcher> onRequestCustom = null)
        : base(ctx)
    {
        // Unknown2 marks a searcher that has not run Read yet. The callback runs afterwards, so it
        // sees this state.
        LastErrorCode = ErrorCode.Unknown2;
        if (onRequestCustom != null)
        {
            onRequestCustom(this);
        }
    }

    /// <inheritdoc/>
    public bool Read(ProcessSetupSchema schema, IScope scope, Valraria.Model.Query.Clause q, ReadOption options)
    {
        // Set to Unknown first, so an exception during the query leaves this code in place rather
        // than Ok.
        LastErrorCode = ErrorCode.Unknown;

        using (var cmd = Connection.CreateCommand())
        {
            int validPageKeyRangeOutput = 0;
            StringBuilder stm = new StringBuilder(1024);

            string queryString, queryOrdering;
            ProcessSetupSearchBuilder sql = new ProcessSetupSearchBuilder(Context, cmd, StringTableLoader.GetString(17144)) { SearchMode = true };

            processSetupFields = sql.BuildMultiValueProperties(schema, scope);
            queryString = sql.ToSqlWithOption(q, options);
            queryOrdering = sql.BuildOrderByClause(schema, options);

            // Falls back to a plain row limit when there is no ordering or no page offset can be
            // obtained. For example, a PageSize of 50 becomes Top 50 with PageSize 0, so the first
            // 50 rows come back. This changes the caller's options object.
            if (options.HasPaging)
            {
                if (string.IsNullOrEmpty(queryOrdering) || !TryGetPageOffset(options, out validPageKeyRangeOutput))
                {
                    options.Top = options.PageSize;
                    options.PageSize = 0;
                }
            }

            // The statement is assembled in a fixed order: select list, table, clause block, then
            // ordering with the page size and offset.
            sql.AppendSelectWithOptions(stm, options);
            sql.AppendTableHeader(stm);
            sql.AppendBlock2(stm, queryString);
            sql.AppendIndentedLine(stm, queryOrdering, options.PageSize, validPageKeyRangeOutput);

            cmd.CommandText = stm.ToString();

            if (Reader != null)
            {
                Reader.Dispose();
            }
            // The reader stays open after the command's using block ends, and GetEnumerator
            // consumes it later.
            Reader = cmd.ExecuteReader();
        }

        processSetupSchema = schema;
        this.scope = scope;
        RowIndex = 0;
        LastErrorCode = ErrorCode.Ok;
        // Returns true when the query produced at least one row.
        return (Reader.HasRows);
    }

    public override bool IsPagingSupported()
    {
        return SqlClauseBuilder.IsVersionAtMost(Connection.ServerVersion, StringTableLoader.GetString(46451));
    }
    
    public override string GetNextPageKey(ReadOption options)
    {
        return (GetPageKey(options, RowIndex));
    }

    /// <summary>
    /// Each step reads the next row and increments RowIndex before yielding, so after n objects
    /// RowIndex is n. A second enumeration continues from the reader's current position instead of
    /// restarting.
    /// </summary>
    public IEnumerator<IProcessSetupObject> GetEnumerator()
    {
        while (Reader.Read())
        {
            RowIndex = (RowIndex) + (1);
            yield return (ReadObject(Reader, 0));
        }
        yield break;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// The reader is disposed only when disposing is true.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (Reader != null)
            {
                Reader.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    public void SetSecurity(ISecContext ctx)
    {
        // Nothing applicable.
    }
}
