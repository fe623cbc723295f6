/*
 * Runs a currency-exchange query and streams the result rows as objects. Read closes any earlier
 * reader, builds the SQL through a CurrencyExchangeSchema2 instance, and falls back to a plain
 * top-N limit when paging is not possible. It then keeps the open reader along with the schema,
 * scope and field bindings that CreateFromRecord in the base class needs. Enumeration pulls rows
 * from that one shared reader and counts them, and GetNextPageKey uses the count.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

class CurrencyExchangeSearch : CurrencyExchangeSearchBase, ICurrencyExchangeSearcher, ISearcher<ICurrencyExchangeObject>, IAccess, IDisposable, IEnumerable<ICurrencyExchangeObject>, IEnumerable
{
    private ErrorCode lastErrorCode;
    protected int rowCount;

    protected SqlDataReader reader;

    public ErrorCode LastErrorCode
    {
        get { return lastErrorCode; }
        protected set { lastErrorCode = value; }
    }

    public CurrencyExchangeSearch(IAccessContext ac, Action<ICurrencyExchangeSearcher> init)
        : base(ac)
    {
        LastErrorCode = ErrorCode.Unknown2;

        do
        {
            if (init == null) break;

            init(this);

        } while (false);

    }

    public bool Read(CurrencyExchangeSchema schema, IScope scope, Clause q, int top)
    {
        return Read(schema, scope, q, new ReadOption(top));
    }

    public bool Read(CurrencyExchangeSchema schema, IScope scope, Clause q, ReadOption options)
    {
        int n = -1;

        // The error code stays at the value cast from -1 until the query has run, so an exception
        // from building or running it leaves that value in place.
        LastErrorCode = (ErrorCode)n;

        do
        {
            if (reader == null) break;

            // Only one reader is kept open per searcher, so a new Read ends the enumeration of the
            // earlier one.
            reader.Dispose();

            reader = null;

        } while (false);

        do
        {
            using (var c = Connection.CreateCommand())
            {
                int o = 0;

                var xo = options;

                var sb = new StringBuilder(1024);

                var tx = new CurrencyExchangeSchema2(Context, c, StringTableLoader.GetString(87461));

                tx.ApplyReadOption(xo, scope);

                // These bindings are what BindFieldValues walks for each row when a scope is
                // given.
                this.fields = tx.BuildMultiValueProperties(schema, scope);

                var se = tx.ToSqlWithOption(q, xo);

                var sx = tx.BuildGroupByList(schema, xo);

                var sn = tx.BuildOrderByClause(schema, xo);

                //do we need a paging?
                do
                {
                    if (!xo.HasPaging) break;

                    // Paging needs both an ORDER BY and a page offset. Without either, the page
                    // size becomes a top limit, so a PageSize of 20 gives Top 20 and PageSize 0.
                    if (string.IsNullOrEmpty(sn) || !TryGetPageOffset(xo, out o))
                    {
                        xo.Top = xo.PageSize;
                        xo.PageSize = 0;
                    }
                }
                while (false);

                tx.AppendHeaderSql(sb);

                tx.AppendSelectWithOptions(sb, xo);

                tx.AppendTableHeader(sb);

                tx.AppendBlock2(sb, se);

                tx.AppendClause(sb, sx);

                tx.AppendIndentedLine(sb, sn, xo.PageSize, o);

                tx.AppendFooterSql(sb);

                c.CommandText = sb.ToString();

                // The command is disposed when the using block ends, but the reader it returned
                // stays open in the field.
                reader = c.ExecuteReader();
            }

            rowCount = 0;

            LastErrorCode = ErrorCode.Ok;

            schemaRef = schema;

            this.scope = scope;

        } while (false);

        // True when the query returned at least one row.
        return (reader.HasRows);
    }


    public override bool IsPagingSupported()
    {
        return SqlClauseBuilder.IsVersionAtMost(Connection.ServerVersion, StringTableLoader.GetString(46451));
    }

    public override string GetNextPageKey(ReadOption options)
    {
        return GetPageKey(options, rowCount);
    }

    public IEnumerator<ICurrencyExchangeObject> GetEnumerator()
    {
        // The reader is shared, so a second enumeration continues from the current row rather than
        // starting over.
        while ((reader != null) && (reader.Read()))
        {
            var fw = CreateFromRecord(reader);

            yield return fw;

            // The count goes up only when the consumer asks for the next item, so a row at which
            // enumeration stops is not counted.
            rowCount++; //0-based.
        }

        yield break;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }


    protected override void Dispose(bool disposing)
    {
        do
        {
            if (!disposing) break;

            do
            {
                if (reader == null) break;

                reader.Dispose();

            } while (false);

        } while (false);

        base.Dispose(disposing);
    }
}
