/*
 * Runs a permission-checked SQL SELECT built from a schema, scope and clause, then keeps the
 * resulting SqlDataReader open so that enumerating the object yields one mapped ICustomObject per
 * row. Read must run before enumeration, because the enumerator reads the reader stored by the
 * last successful Read. Enumeration also counts rows, and GetNextPageKey turns that count into the
 * key for the next page. Dispose releases the open reader together with the base resources.
 */
using Valraria.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class CustomObjectReader : RecordMapper, ICustomSearcher, ISearcher<ICustomObject>, IAccess, IDisposable, IEnumerable<ICustomObject>
{
    protected int rowCount;

    protected SqlDataReader reader;

    public ErrorCode LastErrorCode { get; protected set; }

    public CustomObjectReader(IAccessContext context, Action<ICustomSearcher> init = null) : base(context)
    {
        LastErrorCode = ErrorCode.Ok;
        if (init != null)
            init(this);
    }

    public bool Read(CustomSchema sch, IScope scope, Clause q, int top = 0)
    {
        return Read(sch, scope, q, new ReadOption(0) { Top = top });
    }

    public bool Read(CustomSchema schema, IScope scope, Clause q, ReadOption options)
    {
        LastErrorCode = ErrorCode.Ok;
        // On a failed permission check the previous reader, Schema and Scope are left untouched
        // and only LastErrorCode changes.
        if (!Context.Security.CustomHandler.CanRead())
        {
            LastErrorCode = ErrorCode.AccessDenied;
            return false;
        }

        using (SqlCommand command = Connection.CreateCommand())
        {
            int offset = 0;
            string where, orderBy;
            StringBuilder sql = new StringBuilder(1024);
            QueryFieldBuilder builder = new QueryFieldBuilder(Context, command, StringTableLoader.GetString(23439)) { SearchMode = true };
            Fields = builder.BuildMultiValueProperties(schema, scope);
            where = builder.ToSqlWithOption(q, options);
            orderBy = builder.BuildOrderByClause(schema, options);
            if (options.HasPaging)
            {
                // Paging needs both an ORDER BY and a resolvable offset; otherwise the request is
                // turned into a plain TOP query, so PageSize 20 becomes Top 20 with PageSize 0 and
                // offset 0.
                if (string.IsNullOrEmpty(orderBy) || !TryGetPageOffset(options, out offset))
                {
                    options.Top = options.PageSize;
                    options.PageSize = 0;
                }
            }
            builder.AppendSelectWithOptions(sql, options);
            builder.AppendTableHeader(sql);
            builder.AppendBlock2(sql, where);
            builder.AppendIndentedLine(sql, orderBy, options.PageSize, offset);
            command.CommandText = sql.ToString();
            // A reader left over from an earlier Read is disposed before it is replaced, so one
            // instance holds at most one open result set.
            if (reader != null)
            {
                reader.Dispose();
                reader = null;
            }
            // The command is disposed when the using block ends, but the reader it returned stays
            // open for later enumeration.
            reader = command.ExecuteReader();
        }
        Schema = schema;
        Scope = scope;
        // The counter restarts so that the next page key reflects only rows read from this query.
        rowCount = 0;
        LastErrorCode = ErrorCode.Ok;
        // Only reports whether rows exist; no row is consumed until enumeration.
        return reader.HasRows;
    }

    public override bool IsPagingSupported()
    {
        return SqlClauseBuilder.IsVersionAtMost(Connection.ServerVersion, StringTableLoader.GetString(46451));
    }

    public override string GetNextPageKey(ReadOption options)
    {
        return GetPageKey(options, rowCount);
    }

    public IEnumerator<ICustomObject> GetEnumerator()
    {
        // Enumerating before any Read yields nothing instead of throwing.
        if (reader == null)
            yield break;
        // The reader moves forward only, so a second enumeration continues where the first stopped
        // instead of starting again.
        while (reader.Read())
        {
            rowCount++;
            yield return ReadObject(reader);
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && reader != null)
            reader.Dispose();
        base.Dispose(disposing);
    }
}
