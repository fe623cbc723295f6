using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

/// <summary>
/// The reader class for objects.
/// </summary>
class UdfItemReader : AccessBase, IUdfItemDefinitionSearcher, ISearcher<IUdfItem>
{
    private ErrorCode lastErrorCode;

    protected UdfItemSchema schema;

    protected IScope scope;

    protected int rowCount;

    protected SqlDataReader reader;

    protected List<SecureRecordBase.ColumnBinding> fieldSchemas;

    /// <summary>
    /// Has the last call to Read Succeeded?
    /// </summary>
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
    /// Initialize the access object.
    /// </summary>
    /// <param name="c">Connection and other environment services</param>
    /// <param name="d">Pre-search handler</param>
    public UdfItemReader(IAccessContext c, Action<IUdfItemDefinitionSearcher> d) : base(c)
    {
        // Stays at this value until the first Read completes, so callers can tell that no search
        // has run yet.
        LastErrorCode = ErrorCode.Unknown2;
        // The pre-search handler runs inside the constructor, before any Read, so it can configure
        // the searcher.
        if (d != null)
            d.Invoke(this);
    }

    /// <summary>
    /// Execute a search on entity.
    /// </summary>
    /// <param name="typeId">Register type id of the entity being the target of the search.</param>
    /// <param name="schema">An Udf schema for the entity and the IUdfItem objects.</param>
    /// <param name="scope">Content areas and window scope within the database.</param>
    /// <param name="q">Subject of search.</param>
    /// <param name="options">Limits number of records, their pages and offset.</param>
    /// <returns>Return true if the search found any rows.</returns>
    public bool Read(int typeId, UdfItemSchema schema, IScope scope, Clause q, ReadOption options)
    {
        // The code is set to -1 while the query runs. If building or executing throws, it stays -1
        // instead of Ok.
        int o = -1;
        LastErrorCode = (ErrorCode)o;
        while (true)
        {
            // A reader left over from the previous search is released before a new one replaces
            // it.
            if (reader != null)
                reader.Dispose();

            using (SqlCommand c = Connection.CreateCommand())
            {
                int d = 0 /* locally modified top value */;

                var e = default(string);
                var f = default(string);
                var i = default(string);

                var k = new StringBuilder(1024);

                var l = new ProductSetupSqlBuilder(Context, typeId, c, StringTableLoader.GetString(59998));

                // The column bindings kept here are later used by FillFields for every row, so
                // they always match the current query.
                fieldSchemas = l.BuildMultiValueProperties(schema, scope);

                e = l.ToSqlWithOption(q, options);
                f = l.BuildGroupByList(schema, options);
                i = l.BuildOrderByClause(schema, options);

                if (options.HasPaging)
                {
                    // Paging needs both an ORDER BY and a page offset. Otherwise the page size
                    // becomes a TOP limit, e.g. PageSize 50 turns into Top 50 with PageSize 0, so
                    // only the first rows come back.
                    if (string.IsNullOrEmpty(i) || !TryGetPageOffset(options, out d))
                    {
                        // paging is not possible, fall back to a plain top limit
                        options.Top = options.PageSize;
                        options.PageSize = 0;
                    }
                }

                l.AppendHeaderSql(k);
                l.AppendSelectWithOptions(k, options);
                l.AppendTableHeader(k);
                l.AppendBlock2(k, e);
                l.AppendClause(k, f);
                // Page size and offset go with the order clause. After the fallback above the size
                // is zero.
                l.AppendIndentedLine(k, i, options.PageSize, d);
                l.AppendFooterSql(k);

                c.CommandText = k.ToString();

                // The command is disposed at the end of the using block, but the reader it
                // produced is kept open for GetEnumerator.
                reader = c.ExecuteReader();
            }

            // track the most recent search performed. 
            this.schema = schema;
            // Schema and scope are stored only after the reader opens successfully; ReadItem uses
            // them for every row.
            this.scope = scope;

            break;
        }

        // The row counter restarts with each search, so GetNextPageKey counts only the rows
        // enumerated from this result.
        rowCount = 0;
        LastErrorCode = ErrorCode.Ok;

        return reader.HasRows;
    }

    /// <summary>
    /// Does the underlying server support paging in sql?
    /// </summary>
    /// <returns>Return true if paging is supported.</returns>
    public override bool IsPagingSupported()
    {
        return SqlClauseBuilder.IsVersionAtMost(Connection.ServerVersion, StringTableLoader.GetString(46451));
    }

    /// <summary>
    /// Gets the next key to use when the query paging is turned on and the search is 
    /// across complex entity.
    /// </summary>
    /// <param name="options">Search data to determine the next record key</param>
    /// <returns>Return the key of the next page.</returns>
    public override string GetNextPageKey(ReadOption options)
    {
        return GetPageKey(options, rowCount);
    }

    /// <summary>
    /// Returns an enumerator over the objects in the object stream.
    /// </summary>
    /// <returns>Return the enumerator.</returns>
    public IEnumerator<IUdfItem> GetEnumerator()
    {
        // Enumeration moves the one shared reader forward, so a second enumeration continues from
        // where the first stopped and does not restart.
        while (reader != null && reader.Read())
        {
            yield return ReadItem(reader);
            // The count goes up only after the caller resumes, so a row yielded but then abandoned
            // is not counted.
            rowCount++;
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Read current record of <see cref="IDataRecord"/> and convert it to the model 
    /// <see cref="IUdfItem"/> object which is returned.
    /// </summary>
    /// <param name="c">Can be a <see cref="SqlDataReader"/> object.</param>
    /// <returns>A non-null object.</returns>
    internal IUdfItem ReadItem(IDataRecord c)
    {
        var d = c;
        UdfItem e = schema.CreateObject<UdfItem>();

        // With no scope the item is returned without any field values filled in.
        if (scope != null)
            FillFields(i => d[i], scope, e);

        return e;
    }

    /// <summary>
    /// Serialize the Udf columns from the row in the action.
    /// </summary>
    /// <param name="c">Row reader method.</param>
    /// <param name="d">Scope to use</param>
    /// <param name="e">Output element.</param>
    internal void FillFields(Func<int, object> c, IScope d, UdfItem e)
    {
        // The scope argument is not used here; the bindings built by the last Read decide which
        // columns are read.
        foreach (var k in fieldSchemas)
        {
            k.ReadInto(c, e[k.ID]);
        }
    }

    /// <summary>
    /// Release the data reader and free all resources.
    /// </summary>
    /// <param name="disposing">Is the object being removed from memory and will a call to 
    /// the destructor suppressed?</param>
    protected override void Dispose(bool disposing)
    {
        var c = disposing;

        while (true)
        {
            // The reader is released only on an explicit dispose, not from a finalizer.
            if (c)
            {
                if (reader != null)
                    reader.Dispose();
            }

            break;
        }

        base.Dispose(disposing);
    }
}
