/*
 * Runs a filtered, optionally paged query for campaign subscribers and streams the matching rows
 * as objects. `Read` builds the SQL from the field map, stores the bindings in the shared `Fields`
 * member, and leaves the data reader open on the instance. Enumeration then turns each row into an
 * object through `CreateSubscriber`, counting the rows it hands out. `GetNextPageKey` derives the
 * next page from that count. The shared base class holds the schema, scope and bindings used for
 * row conversion.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

class CampaignSubscriberSearch : CampaignSubscriberBase, ICampaignSubscriberSearcher
{
    #region Variables -------------------------------------------------------
    ErrorCode m_lastErrorCode;
    protected int RowsRead;
    protected SqlDataReader DataReader;
    #endregion ///////////////////////////////////////////////////////////////

    public ErrorCode LastErrorCode
    {
        get
        {
            return m_lastErrorCode;
        }
        protected set
        {
            m_lastErrorCode = value;
        }
    }
    #region Construction and Destruction ------------------------------------

    /// <summary>
    /// `LastErrorCode` starts as `Unknown2` until a `Read` completes.
    /// </summary>
    public CampaignSubscriberSearch(IAccessContext c, Action<ICampaignSubscriberSearcher> init) : base(c)
    {
        LastErrorCode = ErrorCode.Unknown2;
        if (init != null) init(this);
    }

    #endregion ///////////////////////////////////////////////////////////////

    public bool Read(CampaignSubscriberSchema schema, IScope scope, Clause q, int top)
    {
        return Read(schema, scope, q, new ReadOption(top));
    }

    /// <summary>
    /// `LastErrorCode` is set to -1 before the query and to `Ok` only after the reader opens, so a
    /// thrown exception leaves it at -1. Any reader left from a previous `Read` is disposed first.
    /// </summary>
    public bool Read(CampaignSubscriberSchema schema, IScope scope, Clause q, ReadOption options)
    {
        int c = -1; // error in default
        LastErrorCode = (ErrorCode)c;

        if (DataReader != null) DataReader.Dispose();

        using (SqlCommand cmd = Connection.CreateCommand())
        {
            var sql = new StringBuilder(1024);
            var crud = new CampaignFieldMap(Context, cmd, StringTableLoader.GetString(23439));

            crud.ApplyReadOption(options, scope);
            Fields = crud.BuildMultiValueProperties(schema, scope);

            string where = crud.ToSqlWithOption(q, options);
            string select = crud.BuildGroupByList(schema, options);
            string orderby = crud.BuildOrderByClause(schema, options);
            int skip = 0;

            // When paging is requested but there is no order-by, or no page offset can be found,
            // the query falls back to the first rows only. For example, a `PageSize` of 50 becomes
            // `Top` 50 with `PageSize` 0, and `skip` stays 0.
            if (options.HasPaging && (string.IsNullOrEmpty(orderby) || !TryGetPageOffset(options, out skip)))
            {
                options.Top = options.PageSize;
                options.PageSize = 0;
            }

            crud.AppendHeaderSql(sql);
            crud.AppendSelectWithOptions(sql, options);
            crud.AppendTableHeader(sql);
            crud.AppendBlock2(sql, where);
            crud.AppendClause(sql, select);
            crud.AppendIndentedLine(sql, orderby, options.PageSize, skip);
            crud.AppendFooterSql(sql);

            cmd.CommandText = sql.ToString();

            // The reader stays open after the command is disposed and is kept for enumeration,
            // until the next `Read` or `Dispose`.
            DataReader = cmd.ExecuteReader();
        }

        SubscriberSchema = schema;
        Scope = scope;
        RowsRead = 0;
        LastErrorCode = ErrorCode.Ok;

        // True when the query returned at least one row; no row has been consumed yet.
        return DataReader.HasRows;
    }

    public override bool IsPagingSupported()
    {
        return SqlClauseBuilder.IsVersionAtMost(Connection.ServerVersion, StringTableLoader.GetString(46451));
    }

    /// <summary>
    /// Based on the number of rows enumerated so far, not the number returned by the query.
    /// </summary>
    public override string GetNextPageKey(ReadOption options)
    {
        return GetPageKey(options, RowsRead);
    }

    /// <summary>
    /// Can be enumerated only once per Read, because the reader moves forward only. RowsRead counts
    /// a row as it is handed to the caller.
    /// </summary>
    public IEnumerator<ICampaignSubscriberObject> GetEnumerator()
    {
        while (DataReader != null && DataReader.Read())
        {
            var row = CreateSubscriber(DataReader);
            RowsRead++;
            yield return row;
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Disposes the open reader only on explicit disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && DataReader != null)
        {
            DataReader.Dispose();
        }
        base.Dispose(disposing);
    }
}

/// <summary>
/// Holds the schema, scope and column bindings that subscriber rows are converted with. The
/// constructor loads the schema from the context, and a search `Read` replaces it with the schema
/// it was given.
/// </summary>
class CampaignSubscriberBase : AccessBase
{
    #region Variables -------------------------------------------------------
    protected CampaignSubscriberSchema SubscriberSchema;
    protected IScope Scope;
    protected List<SecureRecordBase.ColumnBinding> Fields;
    #endregion ///////////////////////////////////////////////////////////////
    #region Construction and Destruction ------------------------------------

    public CampaignSubscriberBase(IAccessContext c) : base(c)
    {
        this.SubscriberSchema = ModelHelpers.GetSchema<CampaignSubscriberSchema>(c);
    }

    #endregion ///////////////////////////////////////////////////////////////

    /// <summary>
    /// Returns an empty object when no bindings have been built yet. The loop runs at most once and
    /// acts as a null check.
    /// </summary>
    public CampaignSubscriberObject CreateSubscriber(IDataRecord res)
    {
        CampaignSubscriberObject to = SubscriberSchema.CreateObject<CampaignSubscriberObject>();

        while (Fields != null)
        {
            ReadFields(n =>
            {
                return res[n];
            }, Fields, to);
            break;
        }
        return to;
    }

    internal void ReadFields(Func<int, object> g, IEnumerable<SecureRecordBase.ColumnBinding> dataSources, CampaignSubscriberObject model)
    {
        foreach (var iter in dataSources)
        {
            iter.ReadInto(g, model[iter.ID]);
        }
    }
}
