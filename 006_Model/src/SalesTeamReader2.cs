/*
 * Runs a sales team query and streams its results. Read builds the SQL with SalesTeamQueryBuilder,
 * executes it and keeps the SqlDataReader open. Enumeration then turns each later row into a sales
 * team object through ReadRecord. Read must be called before enumerating, and each call to Read
 * disposes the reader from the previous call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class SalesTeamReader2 : SalesTeamReader, ISalesTeamSearcher
{
    private ErrorCode _LastErrorCode;
    protected SqlDataReader Reader;

    public ErrorCode LastErrorCode
    {
        get => _LastErrorCode;
        protected set => _LastErrorCode = value;
    }

    internal SalesTeamReader2(IAccessContext context, Action<ISalesTeamSearcher> action = null) : base(context)
    {
        // LastErrorCode starts at Unknown2, is set to Unknown while Read runs, and becomes Ok only
        // when Read completes.
        LastErrorCode = ErrorCode.Unknown2;
        // The optional callback receives this instance at the end of construction.
        action?.Invoke(this);
    }

    public bool Read(SalesTeamSchema schema, IScope scope, Clause q, ReadOption options)
    {
        LastErrorCode = ErrorCode.Unknown;
        using (var command = Connection.CreateCommand())
        {
            var sb = new StringBuilder(1024);
            var sc = new SalesTeamQueryBuilder(Context, command);
            Columns = sc.BuildMultiValueProperties(schema, scope);

            var sqlfrom = sc.ToSqlWithOption(q, options);
            var sqlselect = sc.BuildOrderByClause(schema, options);
            sc.AppendSelectWithOptions(sb, options);
            sc.AppendTableHeader(sb);
            sc.AppendBlock2(sb, sqlfrom);
            sc.AppendBlock(sb, sqlselect);

            command.CommandText = sb.ToString();
            if (Reader != null)
                Reader.Dispose();
            // The reader outlives the using block that disposes the command, and it is
            // released by the next Read or in Dispose.
            Reader = command.ExecuteReader();
        }
        SalesTeamSchema = schema;
        Scope = scope;
        LastErrorCode = ErrorCode.Ok;
        // Schema and scope are stored only after the query has executed. HasRows reports whether
        // any row exists without consuming one.
        return Reader.HasRows;
    }

    public IEnumerator<ISalesTeamObject> GetEnumerator()
    {
        // Every step advances the one shared reader, so the rows can be enumerated only once per
        // call to Read.
        while (Reader.Read())
            yield return ReadRecord(Reader, 0);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Disposing releases the last open reader before the base class is disposed.
            if (Reader != null)
                Reader.Dispose();
        }
        base.Dispose(disposing);
    }
}
