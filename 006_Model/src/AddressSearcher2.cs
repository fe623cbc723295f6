/*
 * Runs an address query and streams its rows as AddressObjects. Read builds the SQL with
 * AddressSqlBuilder, disposes any earlier reader, and keeps the new reader open in a field along
 * with the schema and scope. Enumerating then reads rows through the column bindings in Fields and
 * counts them in pageOffset, which GetNextPageKey uses. Read must come before enumeration, and
 * Dispose closes the reader.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class AddressSearcher2 : AccessBase, IAddressSearcher
{
    private ErrorCode mErrorCode;
    protected AddressSchema schema;
    protected IScope scope;
    protected int pageOffset;
    protected SqlDataReader reader;
    protected List<SecureRecordBase.ColumnBinding> Fields;

    public ErrorCode LastErrorCode { get => mErrorCode; protected set => mErrorCode = value; }

    public AddressSearcher2(IAccessContext c, Action<IAddressSearcher> func = null) : base(c)
    {
        // Read sets Unknown at its start and Ok only after the query has run, so an exception
        // leaves Unknown behind.
        LastErrorCode = ErrorCode.Unknown2;
        func?.Invoke(this);
    }
    public void SetSecurity(ISecContext ctx)
    {
    }

    public bool Read(AddressSchema schema, IScope scope, Clause q, int top)
    {
        return Read(schema, scope, q, new ReadOption(top));
    }

    public bool Read(AddressSchema schema, IScope scope, Clause q, ReadOption options)
    {
        LastErrorCode = ErrorCode.Unknown;
        if (reader != null)
        {
            reader.Dispose();
        }
        using (SqlCommand cmd = Connection.CreateCommand())
        {
            int topper = 0;

            var sel = new AddressSqlBuilder(Context, cmd, StringTableLoader.GetString(46454));
            sel.ApplyReadOption(options, scope);

            Fields = sel.BuildMultiValueProperties(schema, scope);

            StringBuilder sb = new StringBuilder(1024);
            string where = sel.ToSqlWithOption(q, options);
            string order = sel.BuildGroupByList(schema, options);
            string paging = sel.BuildOrderByClause(schema, options);

            // If paging is requested but there is no clause in paging or no page offset, the query
            // falls back to a plain limit: for example, PageSize 50 becomes Top 50 and PageSize
            // becomes 0.
            if(options.HasPaging)
            {
                if (string.IsNullOrEmpty(paging) || !TryGetPageOffset(options, out topper))
                {
                    options.Top = options.PageSize;
                    options.PageSize = 0;
                }
            }

            sel.AppendHeaderSql(sb);
            sel.AppendSelectWithOptions(sb, options);
            sel.AppendTableHeader(sb);
            sel.AppendBlock2(sb, where);
            sel.AppendClause(sb, order);
            sel.AppendIndentedLine(sb, paging, options.PageSize, topper);
            sel.AppendFooterSql(sb);

            cmd.CommandText = sb.ToString();

            // The reader outlives the command's using block and stays open for GetEnumerator.
            reader = cmd.ExecuteReader();
        }
        this.schema = schema;
        this.scope = scope;
        // The offset restarts at zero for each query and grows by one after each yielded object,
        // once the consumer asks for the next row.
        pageOffset = 0;

        LastErrorCode = ErrorCode.Ok;
        return reader.HasRows;
    }

    public override bool IsPagingSupported() => SqlClauseBuilder.IsVersionAtMost(Connection.ServerVersion, StringTableLoader.GetString(46451));

    public override string GetNextPageKey(ReadOption options) 
        => GetPageKey(options, pageOffset);

    public IEnumerator<IAddressObject> GetEnumerator()
    {
        if(reader != null) 
        {
            while(reader.Read())
            {
                yield return ReadAddress(reader);
                pageOffset++;
            }
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    protected AddressObject ReadAddress(IDataRecord rs)
    {
        var o = schema.CreateObject<AddressObject>();
        // Without a scope the object is returned with no fields filled.
        if (scope != null)
        {
            FillFields(c => rs[c], scope, o);
        }
        return o;
    }
    protected void FillFields(Func<int, object> c, IScope fillable, AddressObject o)
    {
        foreach (var f in Fields)
        {
            f.ReadInto(c, o[f.ID]); 
        }
    }

    protected override void Dispose(bool disposing)
    {
        if(disposing)
        {
            if (reader != null)
            {
                reader.Dispose();
            }
        }
        base.Dispose(disposing);
    }
}
