/*
 * Runs a filtered, sorted query over users and streams the result as user objects. Read builds the
 * select with SqlFieldMapper3, stores the field bindings, schema and scope that the inherited
 * ReadUser needs, and keeps the data reader open. Enumeration then reads one row per step. Read
 * must succeed before enumerating, and each new Read replaces the previous result.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class UserSearcher : UserLoader, IUserSearcher, IDisposable
{
    private ErrorCode lastError;
    protected SqlDataReader Reader;
    public ErrorCode LastErrorCode { get => lastError; protected set => lastError = value; }

    public UserSearcher(IAccessContext c, Action<IUserSearcher>? action = null) : base(c)
    {
        LastErrorCode = ErrorCode.Unknown2;
    }

    public bool Read(UserSchema schema, IScope scope, Clause? q, int maxRecords)
    {
        return this.Read(schema, scope, q, new ReadOption(maxRecords));
    }

    public bool Read(UserSchema schema, IScope scope, Clause? q, ReadOption options)
    {
        // LastErrorCode is Unknown2 after construction, becomes Unknown at the start of a read and
        // becomes Ok only at the end. A query that throws leaves it at Unknown.
        this.LastErrorCode = ErrorCode.Unknown;

        using (var cmd = Connection.CreateCommand())
        {
            var values = new SqlFieldMapper3(Context, cmd, StringTableLoader.GetString(59998));

            this.Fields = values.BuildMultiValueProperties(schema, scope);

            var filter = values.ToSql(q);
            var sortfilter = values.BuildOrderByClause(schema, options);

            var sql = new StringBuilder(1024);
            values.AppendSelect(sql);
            values.AppendTableHeader(sql);
            values.AppendBlock2(sql, filter);
            values.AppendBlock(sql, sortfilter);
            cmd.CommandText = sql.ToString();

            Reader?.Dispose();
            // The reader is kept past the command's using block. It stays open until the next Read
            // or until this searcher is disposed.
            Reader = cmd.ExecuteReader();
        }

        this.Schema = schema;
        this.Scope = scope;
        this.LastErrorCode = ErrorCode.Ok;

        // True when the query matched at least one row; the rows themselves are read only by
        // enumeration.
        return this.Reader.HasRows;
    }

    public IEnumerator<IUserObject> GetEnumerator()
    {
        while (Reader.Read())
            yield return ReadUser(Reader, 0);
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => this.GetEnumerator();

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            Reader?.Dispose();
        }
        base.Dispose(disposing);
    }
}
