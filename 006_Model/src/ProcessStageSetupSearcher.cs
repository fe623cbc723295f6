/*
 * Runs a search over process stage setup rows and streams the matches as objects. Read builds one
 * SELECT from the clause and the read options, executes it and keeps the open reader in a field.
 * GetEnumerator then consumes that reader and counts the rows it hands out in pageIndex, which
 * GetNextPageKey uses. Read must come before enumeration; each Read disposes the previous reader,
 * and Dispose closes the last one.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class ProcessStageSetupSearcher : ProcessStageSetupAccessBase, IProcessStageSetupSearcher, ISearcher<IProcessStageSetupObject>, IAccess, IDisposable, IEnumerable<IProcessStageSetupObject>, System.Collections.IEnumerable
{
    private ErrorCode lastErrorCode;
    protected int pageIndex;
    protected SqlDataReader reader;

    public ErrorCode LastErrorCode
    {
        get
        {
            return lastErrorCode;
        }
        protected set
        {
            lastErrorCode = value;
        }
    }

    /// <summary>
    /// The error code starts as Unknown2, and d runs only after it is set.
    /// </summary>
    public ProcessStageSetupSearcher(IAccessContext c, Action<IProcessStageSetupSearcher> d = null) : base(c)
    {
        LastErrorCode = ErrorCode.Unknown2;
        if (d != null)
        {
            d(this);
        }
    }

    public bool Read(ProcessStageSetupSchema schema, IScope scope, Clause q, ReadOption options)
    {
        // Stays Unknown if building or executing the query throws, and becomes Ok only on success.
        LastErrorCode = ErrorCode.Unknown;

        using (var cmd = Connection.CreateCommand())
        {
            int i = 0;
            string filter, sort;
            System.Text.StringBuilder sb = new StringBuilder(1024);

            ProcessStageSetupSqlBuilder f = new ProcessStageSetupSqlBuilder(Context, cmd, "T")
            {
                SearchMode = true
            };

            SetupFields = f.BuildMultiValueProperties(schema, scope);

            filter = f.ToSqlWithOption(q, options);
            sort = f.BuildOrderByClause(schema, options);

            if (options.HasPaging)
            {
                // Without a sort or a usable page offset, paging falls back to a plain row limit:
                // PageSize 50 becomes Top 50 with PageSize 0. The caller's options object is
                // changed in place.
                if (string.IsNullOrEmpty(sort) || !TryGetPageOffset(options, out i))
                {
                    options.Top = options.PageSize;
                    options.PageSize = 0;
                }
            }


            f.AppendSelectWithOptions(sb, options);

            f.AppendTableHeader(sb);

            f.AppendBlock2(sb, filter);

            // i is 0 when the sort is empty, because TryGetPageOffset is then not called.
            f.AppendIndentedLine(sb, sort, options.PageSize, i);

            cmd.CommandText = sb.ToString();
            if (reader != null)
                reader.Dispose();
            // The reader stays open after the command is disposed; it is consumed by GetEnumerator
            // and closed by the next Read or in Dispose.
            reader = cmd.ExecuteReader();
        }

        SetupSchema = schema;
        SetupScope = scope;
        // Reset so that page keys count only the rows of this result.
        pageIndex = 0;

        LastErrorCode = ErrorCode.Ok;
        return reader.HasRows;
    }


    public override bool IsPagingSupported()
    {
        return SqlClauseBuilder.IsVersionAtMost(Connection.ServerVersion, "10.0.0.0");
    }


    public override string GetNextPageKey(ReadOption options)
    {
        return GetPageKey(options, pageIndex);
    }


    /// <summary>
    /// Single pass over the shared reader: enumerating again continues from the row where the
    /// previous pass stopped.
    /// </summary>
    public System.Collections.Generic.IEnumerator<IProcessStageSetupObject> GetEnumerator()
    {
        while (reader.Read())
        {
            pageIndex = pageIndex + 1;
            var o = ReadSetupObject(reader, 0);
            yield return o;
        }

        yield break;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (reader != null)
            {
                reader.Dispose();
            }
        }

        base.Dispose(disposing);
    }


    /// <summary>
    /// Does nothing; the context is not stored.
    /// </summary>
    public void SetSecurity(Valraria.Model.Security.ISecContext ctx)
    {
    }
}
