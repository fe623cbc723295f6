/*
 * Runs a security-group query and yields each matching row as a group object. Read stores the
 * schema and scope, builds the statement with a group field mapper, swaps in a new reader and
 * returns whether it has rows. Enumeration converts rows through the base reader using those
 * stored values.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class SecGroupSearcher : SecGroupReaderBase, ISecGroupSearcher, IDisposable, IEnumerable<ISecGroupObject>
{
    private ErrorCode _lastErrorCode;
    /// <summary>
    /// The SqlDataReader object.
    /// </summary>
    protected SqlDataReader reader;

    public ErrorCode LastErrorCode
    {
        get { return _lastErrorCode; }
        protected set { _lastErrorCode = value; }
    }

    internal SecGroupSearcher(IAccessContext context, Action<ISecGroupSearcher> action = null) : base(context)
    {
        // Set default to unknown error.
        LastErrorCode = ErrorCode.Unknown2;
        action?.Invoke(this);
    }

    public bool Read(SecGroupSchema schema, IScope scope, Clause q, ReadOption options)
    {
        // Read() default to unknown error.
        LastErrorCode = ErrorCode.Unknown;

        // Schema and scope are set before the query is built. They therefore change even if
        // building or execution then throws, which leaves LastErrorCode at Unknown.
        this.secGroupSchema = schema;
        this.scope = scope;

        var cmd = Connection.CreateCommand();

        try
        {
            var whereClause = new StringBuilder(1024);
            var c = new SecGroupFieldMapper(Context, cmd, StringTableLoader.GetString(143834));

            securityBindings = c.BuildMultiValueProperties(schema, scope);

            // WHERE
            var qc = c.ToSqlWithOption(q, options);

            var s = c.BuildOrderByClause(schema, options);

            c.AppendSelect(whereClause);
            c.AppendTableHeader(whereClause);

            c.AppendBlock2(whereClause, qc);
            c.AppendBlock(whereClause, s);

            cmd.CommandText = whereClause.ToString();

            // Any reader left from an earlier Read is closed before being replaced.
            reader?.Dispose();
            reader = cmd.ExecuteReader();
        }
        finally
        {
            cmd?.Dispose();
        }

        // Read() success.
        LastErrorCode = ErrorCode.Ok;

        return reader.HasRows;
    }

    public IEnumerator<ISecGroupObject> GetEnumerator()
    {
        // Rows are read forward only, so a second enumeration continues from wherever the first
        // stopped.
        while(reader.Read())
        {
            yield return CreateObjectFromRecord(reader);
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The reader is closed before the base class releases its own resources.
            reader?.Dispose();
        }

        base.Dispose(disposing);
    }
}
