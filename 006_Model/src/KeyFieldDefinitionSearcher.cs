/*
 * Runs a SELECT for key field definitions and streams the rows as objects. Read builds the SQL
 * through a query builder, stores the column bindings, schema and scope that the base reader
 * needs, and keeps an open SqlDataReader. Enumerating then consumes that reader row by row, and
 * Dispose closes it.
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

internal class KeyFieldDefinitionSearcher : KeyFieldDefinitionReaderBase, IKeyFieldDefinitionSearcher
{
    private ErrorCode lec;
    protected SqlDataReader dataReader;

    public ErrorCode LastErrorCode
    {
        get { return lec; }
        protected set { lec = value; }
    }

    internal KeyFieldDefinitionSearcher(IAccessContext ctx, Action<IKeyFieldDefinitionSearcher> f = null)
        : base(ctx)
    {
        // Unknown2 marks a searcher whose Read has not run; Read sets Unknown on entry and Ok only
        // once the reader is open, so a query that throws leaves Unknown.
        LastErrorCode = ErrorCode.Unknown2;
        // The optional callback receives the constructed instance, for example to run Read right
        // away.
        if (f != null)
            f(this);
    }

    public bool Read(KeyFieldDefinitionSchema schema, IScope scope, Clause q, ReadOption options)
    {
        LastErrorCode = ErrorCode.Unknown;

        using (SqlCommand cmd = Connection.CreateCommand())
        {
            StringBuilder sb = new StringBuilder(1024);
            var sw = new FieldQueryBuilder(Context, cmd, StringTableLoader.GetString(133063));
            Fields = sw.BuildMultiValueProperties(schema, scope);

            string where = sw.ToSqlWithOption(q, options);
            string siq = sw.BuildOrderByClause(schema, options);

            sw.AppendSelect(sb);
            sw.AppendTableHeader(sb);
            sw.AppendBlock2(sb, where);
            sw.AppendBlock(sb, siq);

            cmd.CommandText = sb.ToString();

            // The reader outlives the command's using block, so any previous reader is closed
            // before the new query replaces it.
            if (dataReader != null)
                dataReader.Dispose();
            dataReader = cmd.ExecuteReader();
        }

        this.Schema = schema;
        this.Scope = scope;
        LastErrorCode = ErrorCode.Ok;

        return dataReader.HasRows;
    }

    public IEnumerator<IKeyFieldDefinitionObject> GetEnumerator()
    {
        while (dataReader.Read())
        {
            // get the next object
            yield return this.ReadKeyFieldDefinition(dataReader);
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
