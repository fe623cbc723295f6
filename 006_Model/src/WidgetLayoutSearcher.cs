/*
 * Queries widget layout records with a caller's clause and ordering, then yields the matching rows
 * lazily as objects. Read builds the SELECT and keeps the open reader, layout schema and scope.
 * Enumeration maps each row through MapRecord, so Read must come before enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

class WidgetLayoutSearcher : WidgetLayoutAccessBase, IWidgetLayoutSearcher, IEnumerable<IWidgetLayoutObject>
{
    ErrorCode m_error;
    protected SqlDataReader Reader;

    public ErrorCode LastErrorCode
    {
        get { return m_error; }
        protected set { m_error = value; }
    }

    internal WidgetLayoutSearcher(IAccessContext c, Action<IWidgetLayoutSearcher> whenReady = null) :
        base(c)
    {
        // Unknown2 marks a searcher on which Read has not yet run.
        LastErrorCode = ErrorCode.Unknown2;
        if (whenReady != null) whenReady(this);
    }

    public bool Read(WidgetLayoutSchema schema, IScope scope, Clause q, ReadOption option)
    {
        // Set first so that a failure while building or executing the query leaves QueryFailure;
        // Ok is set only once the reader is open.
        LastErrorCode = ErrorCode.QueryFailure;

        using (SqlCommand cmd = Connection.CreateCommand())
        {
            var sql = new System.Text.StringBuilder(1024);
            var bldr = new WidgetLayoutAccess2(Context, cmd, StringTableLoader.GetString(23439));
            FieldMappings = bldr.BuildMultiValueProperties(schema, scope);
            var v = bldr.ToSql(q);
            var o = bldr.BuildOrderByClause(schema, option);

            bldr.AppendSelect(sql);
            bldr.AppendTableHeader(sql);
            bldr.AppendBlock2(sql, v);
            bldr.AppendBlock(sql, o);
            cmd.CommandText = sql.ToString();

            if (Reader != null) Reader.Dispose();
            // The reader outlives the disposed command and stays open until the next Read or
            // until this searcher is disposed, keeping the connection busy.
            Reader = cmd.ExecuteReader();
        }

        // MapRecord fills created objects only while Scope is non-null, so both are stored here
        // for the enumeration that follows.
        LayoutSchema = schema;
        Scope = scope;

        LastErrorCode = ErrorCode.Ok;
        return Reader.HasRows;
    }

    public IEnumerator<IWidgetLayoutObject> GetEnumerator()
    {
        // Forward-only: a second enumeration resumes where the last one stopped and yields nothing
        // once the rows are used up.
        while (Reader.Read())
        {
            yield return MapRecord(Reader, 0);
        }
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (Reader != null) Reader.Dispose();
        }

        base.Dispose(disposing);
    }
}
