/*
 * Runs a filtered, ordered select over field mappings and streams the matching rows as objects.
 * Read builds the SQL from the clause and read option. It stores the bindings, schema and scope
 * that ReadObject needs, and keeps the reader open on the instance. Enumeration then advances that
 * same reader, so Read must come first, and each Read's rows can be enumerated only once. Dispose
 * closes the reader.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

internal class FieldMappingSearcher : FieldMappingAccessBase, IFieldMappingSearcher
{
    protected SqlDataReader reader;

    public ErrorCode LastErrorCode { get; protected set; }

    internal FieldMappingSearcher(IAccessContext c, Action<IFieldMappingSearcher> d = null)
        : base(c)
    {
        // LastErrorCode starts at Unknown2 and becomes Unknown as Read begins. It reaches Ok only
        // when Read finishes without throwing, so a failed query leaves it at Unknown.
        LastErrorCode = ErrorCode.Unknown2;
        d?.Invoke(this);
    }

    public bool Read(FieldMappingSchema schema, IScope scope, Clause q, ReadOption option)
    {
        LastErrorCode = ErrorCode.Unknown;

        using (SqlCommand sqlCommand = Connection.CreateCommand())
        {
            StringBuilder stringBuilder = new StringBuilder(1024);
            SqlFieldMapping fieldMapping = new SqlFieldMapping(Context, sqlCommand, StringTableLoader.GetString(60801));

            mappedFields = fieldMapping.BuildMultiValueProperties(schema, scope);
            string where = fieldMapping.ToSql(q);
            string option2 = fieldMapping.BuildOrderByClause(schema, option);
            fieldMapping.AppendSelect(stringBuilder);
            fieldMapping.AppendTableHeader(stringBuilder);
            fieldMapping.AppendBlock2(stringBuilder, where);
            fieldMapping.AppendBlock(stringBuilder, option2);
            sqlCommand.CommandText = stringBuilder.ToString();
            reader?.Dispose();
            // The reader stays open after the command's using block ends. The next Read or Dispose closes it.
            reader = sqlCommand.ExecuteReader();
        }

        this.schema = schema;
        this.scope = scope;

        LastErrorCode = ErrorCode.Ok;
        // HasRows reports whether anything matched without consuming a row, so enumeration still
        // starts at the first row.
        return reader.HasRows;
    }

    public IEnumerator<IFieldMappingObject> GetEnumerator()
    {
        while (reader.Read())
        {
            yield return ReadObject(reader);
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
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
