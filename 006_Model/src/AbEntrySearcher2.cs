using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

/// <summary>
/// AbEntry Searcher. Basically only the queries AbEntry table.
/// </summary>
internal class AbEntrySearcher2 : AccessBase, IAbEntrySearcher, IEnumerable<IAbEntryObject>
{
    /// <summary>
    /// Called by caller when we are done with this object - reader
    /// must be closed.
    /// </summary>
    /// <param name="disposing">True to dispose managed objects.</param>
    protected override void Dispose(
        bool disposing)
    {
        // Only the reader is released here; the command that produced it was already disposed by
        // the using block in Read.
        if (disposing)
        {
            if (this.rd != null)
            {
                this.rd.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    #region Implementation details

    // The last error code
    private ErrorCode lastErrorCode;

    // The schema of the records to return
    protected AbEntrySchema entrySchema;

    // Scope in effect
    protected IScope scope;

    // Count records
    protected int rowOffset;

    // The underlying reader
    protected SqlDataReader rd;

    // The list of fields to read
    protected List<SecureRecordBase.ColumnBinding> fieldMappings;

    #endregion

    #region IAbEntrySearcher implementation

    /// <summary>
    /// Last error code.
    /// </summary>
    public ErrorCode LastErrorCode
    {
        get { return this.lastErrorCode; }
        protected set { lastErrorCode = value; }
    }

    /// <summary>
    /// Constructor used by model
    /// </summary>
    /// <param name="c">Context object</param>
    /// <param name="a">Optional delegate for initialzing</param>
    public AbEntrySearcher2(IAccessContext c, Action<IAbEntrySearcher> a = null)
        : base(c)
    {
        // Unknown2 marks a searcher that has never run Read, so callers can tell it apart from a
        // Read that failed part way (Unknown).
        this.LastErrorCode = ErrorCode.Unknown2;
        if (a != null)
        {
            a(this);
        }
    }

    /// <summary>
    /// Set the security used for this searcher.
    /// </summary>
    /// <param name="ctx">Security context</param>
    public void SetSecurity(ISecContext ctx)
    {
    }

    /// <summary>
    /// Read.
    /// </summary>
    /// <param name="schema">Property schema</param>
    /// <param name="scope">Scope</param>
    /// <param name="q">Search criteria</param>
    /// <param name="top">Max number of records to return if non-zero</param>
    public bool Read(AbEntrySchema schema, IScope scope, Clause q, int top)
    {
        return this.Read(schema, scope, q, new ReadOption(top));
    }

    /// <summary>
    /// Read properties
    /// </summary>
    /// <param name="schema"></param>
    /// <param name="scope"></param>
    /// <param name="q"></param>
    /// <param name="options"></param>
    public bool Read(AbEntrySchema schema, IScope scope, Clause q, ReadOption options)
    {
        // Set to Unknown before any work so an exception thrown mid-read leaves a non-Ok code
        // behind.
        this.LastErrorCode = ErrorCode.Unknown;

        // Permission is checked before the previous reader is closed, so a denied call leaves an
        // earlier result set still readable.
        if (!this.Context.Security.AbEntryHandler.CanRead())
        {
            this.LastErrorCode = ErrorCode.AccessDenied;
            return false;
        }
        // Close previous read (if not already closed)
        if (rd != null)
        {
            // A connection can hold only one open reader unless multiple active result sets are
            // enabled, so the old one must go before ExecuteReader.
            rd.Dispose();
        }
        using (SqlCommand cmd = Connection.CreateCommand())
        {
            int pagingKeyValue = 0;
            // Build into this
            StringBuilder sb = new StringBuilder(1024);
            //
            // Construct command helper
            //
            AbEntryQuery helper = new AbEntryQuery(this.Context, cmd, StringTableLoader.GetString(23439));
            //
            // Re-set selection
            //
            helper.ApplyReadOption(options, scope);
            //
            // Get field list
            //
            this.fieldMappings = helper.BuildMultiValueProperties(schema, scope);
            //
            // Get from
            //
            string sqlFrom = helper.ToSqlWithOption(q, options);
            string sqlOrderBy = helper.BuildGroupByList(schema, options);
            string sqlOrderByForCount = helper.BuildOrderByClause(schema, options);
            //
            // Without a usable page key, fall back to a plain top query
            //
            if (options.HasPaging)
            {
                // Paging needs both an order by clause and a resolvable page key; if either is
                // missing the request becomes a single top query of PageSize rows, e.g. PageSize
                // 50 gives Top 50 and PageSize 0.
                if (string.IsNullOrEmpty(sqlOrderByForCount) || !this.TryGetPageOffset(options, out pagingKeyValue))
                {
                    // This changes the caller's ReadOption object, so the caller sees Top and
                    // PageSize rewritten after the call.
                    options.Top = options.PageSize;
                    options.PageSize = 0;
                }
            }
            //
            // Assemble reader
            //
            helper.AppendHeaderSql(sb);
            helper.AppendSelectWithOptions(sb, options);
            helper.AppendTableHeader(sb);
            helper.AppendBlock2(sb, sqlFrom);
            helper.AppendClause(sb, sqlOrderBy);
            // With PageSize 0 from the fallback above, the paging line carries no page limit and
            // the top value from the select limits the rows.
            helper.AppendIndentedLine(sb, sqlOrderByForCount, options.PageSize, pagingKeyValue);
            helper.AppendFooterSql(sb);
            cmd.CommandText = sb.ToString();
            this.rd = cmd.ExecuteReader();
        }

        // Schema and scope are stored only after the query runs, so a failed ExecuteReader keeps
        // the previous values for CreateEntry.
        this.entrySchema = schema;
        this.scope = scope;
        // The offset restarts for each Read and counts rows actually enumerated, which
        // GetNextPageKey turns into the next page key.
        this.rowOffset = 0;

        this.LastErrorCode = ErrorCode.Ok;

        // Return code
        return this.rd.HasRows;
    }

    /// <summary>
    /// Set a cache for AbEntryObjects
    /// </summary>
    /// <param name="cache"></param>
    public void SetCache(IAbEntryObjectCache<IAbEntryObject> cache)
    {
    }
    #endregion

    #region IEnumerable implementation

    /// <summary>
    /// Check if the server supports paging.
    /// </summary>
    /// <returns></returns>
    public override bool IsPagingSupported()
    {
        return SqlClauseBuilder.IsVersionAtMost(Connection.ServerVersion, StringTableLoader.GetString(46451));
    }

    /// <summary>
    /// Return the value for the next page key
    /// </summary>
    /// <param name="options"></param>
    /// <returns></returns>
    public override string GetNextPageKey(ReadOption options)
    {
        return GetPageKey(options, rowOffset);
    }

    /// <summary>
    /// Get enumerator used for returning AbEntryObjects
    /// </summary>
    /// <returns></returns>
    public IEnumerator<IAbEntryObject> GetEnumerator()
    {
        if (this.rd != null)
        {
            // The enumerator reads from the shared reader, so it can be walked only once per Read;
            // a second pass yields nothing.
            while (this.rd.Read())
            {
                // Create Obj pre-defined schema
                yield return this.CreateEntry(this.rd);

                // Done
                rowOffset++;
            }
        }
    }

    /// <summary>
    /// Implementation of non-generic IEnumerator interface.
    /// </summary>
    /// <returns></returns>
    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    /// <summary>
    /// Create an AbObj object from the current record in the current
    /// read of the schema.
    /// </summary>
    /// <param name="cur">Current record</param>
    /// <returns></returns>
    protected AbEntryObject CreateEntry(
        IDataRecord cur)
    {
        // Return result
        var obj = this.entrySchema.CreateObject<AbEntryObject>();

        // Without a scope no fields are read and the object has only what the schema's
        // CreateObject gives it.
        if (this.scope != null)
        {
            this.PopulateFields((j) => cur[j], this.scope, obj);
        }

        // Return result
        return obj;
    }

    protected void PopulateFields(Func<int, object> cur, IScope fieldScope, AbEntryObject obj)
    {
        foreach (SecureRecordBase.ColumnBinding binding in this.fieldMappings)
        {
            // Every bound column is copied regardless of scope; the scope only controls the key
            // replacement below.
            binding.ReadInto(cur, obj[binding.ID]);
        }

        // Replace the key with the one of the entry
        if (fieldScope.Contains(StringTableLoader.GetString(54704)))
        {
            // The key is replaced only when the related entry was both requested and actually has
            // a value, otherwise the key read from the row stays.
            if (fieldScope.Contains(StringTableLoader.GetString(54715))
                && obj.HasPropertyValue(StringTableLoader.GetString(54715)))
            {
                obj.Property<AbEntryKey>(StringTableLoader.GetString(54704)).Assign(
                    obj.Property<AbEntryObject>(StringTableLoader.GetString(54715)).Key);
            }
        }
    }

    #endregion
}
