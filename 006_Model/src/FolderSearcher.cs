/*
 * Runs a folder query against SQL and exposes the matching rows as folder objects. Read builds the
 * SELECT text through a column mapper, executes it and keeps the open reader. Enumeration then
 * pulls rows one by one and converts each through the base reader. That conversion depends on the
 * bindings, schema and scope stored by Read. LastErrorCode starts at its constructor default,
 * becomes Unknown when Read begins and becomes Ok only when Read ends.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class FolderSearcher : FolderReaderBase, IFolderSearcher, IDisposable, IEnumerable<IFolderObject>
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

    /// <summary>Folder reads apply no record rights here, so the context is not kept.</summary>
    public void SetSecurity(Valraria.Model.Security.ISecContext ctx)
    {
    }

    /// <summary>
    /// Like SecGroupSearcher, this constructor invokes action when one is given.
    /// </summary>
    public FolderSearcher(AccessContext c, Action<IFolderSearcher> action = null) : base(c)
    {
        // Set default to unknown error.
        LastErrorCode = ErrorCode.Unknown2;
        action?.Invoke(this);
    }

    public bool Read(FolderSchema schema, IScope scope, Clause query, ReadOption options)
    {
        // Read() default to unknown error.
        LastErrorCode = ErrorCode.Unknown;

        var cmd = Connection.CreateCommand();

        try
        {
            var whereClause = new StringBuilder(1024);
            var vrsn = schema.Version.Major;
            // Schemas at or above the latest version-1 major number get a mapper built with an
            // extra string-table entry. Both branches otherwise assemble the statement in the same
            // order: select list, table header, filter block, then order-by block.
            if (vrsn >= FolderSchema.Version_1_Latest.Major)
            {
                var c = new SqlColumnMapper(Context, cmd, StringTableLoader.GetString(181062), StringTableLoader.GetString(17144));

                folderBindings = c.BuildMultiValueProperties(schema, scope);

                // WHERE
                var qc = c.ToSqlWithOption(query, options);

                var s = c.BuildOrderByClause(schema, options);

                c.AppendSelect(whereClause);
                c.AppendTableHeader(whereClause);

                c.AppendBlock2(whereClause, qc);
                c.AppendBlock(whereClause, s);
            }
            else
            {
                var c = new SqlColumnMapper(Context, cmd, StringTableLoader.GetString(17144));

                folderBindings = c.BuildMultiValueProperties(schema, scope);

                // WHERE
                var qc = c.ToSqlWithOption(query, options);

                var s = c.BuildOrderByClause(schema, options);

                c.AppendSelect(whereClause);
                c.AppendTableHeader(whereClause);

                c.AppendBlock2(whereClause, qc);
                c.AppendBlock(whereClause, s);
            }

            cmd.CommandText = whereClause.ToString();

            reader = cmd.ExecuteReader();
        }
        finally
        {
            // The command is disposed whether or not execution throws. On a throw, LastErrorCode
            // stays Unknown and the schema and scope fields keep their previous values.
            cmd?.Dispose();
        }

        this.folderSchema = schema;
        this.scope = scope;

        // Read() success.
        LastErrorCode = ErrorCode.Ok;

        return reader.HasRows;
    }

    public IEnumerator<IFolderObject> GetEnumerator()
    {
        // The reader only moves forward, so rows consumed here are not seen by a later
        // enumeration. When no scope is set, a row whose key has no value is yielded as null.
        while(reader.Read())
        {
            yield return CreateFolderFromRecord(reader);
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
            reader?.Dispose();
        }

        base.Dispose(disposing);
    }
}
