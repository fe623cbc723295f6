/*
 * Queries key field lists and yields one object per row. Read assembles the SELECT from a
 * KeyFieldListQueryBuilder in the order select list, table, WHERE, ORDER BY, runs it and keeps the
 * open reader. GetEnumerator then walks that reader forward, so rows already read are not seen
 * again without another Read.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class KeyFieldListSearcher : KeyFieldListReaderBase, IKeyFieldListSearcher
{
    private ErrorCode lec;
    protected SqlDataReader dataReader;

    public ErrorCode LastErrorCode
    {
        get { return lec; }
        protected set { lec = value; }
    }

    internal KeyFieldListSearcher(IAccessContext ctx, Action<IKeyFieldListSearcher> f = null)
        : base(ctx)
    {
        // Unknown2 until Read runs; Read sets Unknown on entry and Ok only after the reader opens,
        // so an exception from the query leaves Unknown.
        LastErrorCode = ErrorCode.Unknown2;
        if (f != null)
            f(this);
    }

    public bool Read(KeyFieldListSchema schema, IScope scope, Clause q, ReadOption options)
    {
        LastErrorCode = ErrorCode.Unknown;

        using (SqlCommand cmd = Connection.CreateCommand())
        {
            StringBuilder sb = new StringBuilder(1024);
            var sw = new KeyFieldListQueryBuilder(Context, cmd, StringTableLoader.GetString(133063));
            // Fields is replaced on each Read, and the base reader uses it for every row of the
            // new result.
            Fields = sw.BuildMultiValueProperties(schema, scope);
            string where = sw.ToSqlWithOption(q, options);
            string siq = sw.BuildOrderByClause(schema, options);

            sw.AppendSelect(sb);
            sw.AppendTableHeader(sb);
            sw.AppendBlock2(sb, where);
            sw.AppendBlock(sb, siq);

            cmd.CommandText = sb.ToString();

            // The reader outlives the command's using block and is released by the next Read or in
            // Dispose.
            if (dataReader != null)
                dataReader.Dispose();
            dataReader = cmd.ExecuteReader();
        }

        this.Schema = schema;
        this.Scope = scope;
        LastErrorCode = ErrorCode.Ok;

        // True when the query matched at least one row; no row has been consumed yet.
        return dataReader.HasRows;
    }

    public IEnumerator<IKeyFieldListObject> GetEnumerator()
    {
        while (dataReader.Read())
        {
            // get the next object
            yield return this.ReadKeyFieldList(dataReader);
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (dataReader != null)
                dataReader.Dispose();
        }

        base.Dispose(disposing);
    }
}
