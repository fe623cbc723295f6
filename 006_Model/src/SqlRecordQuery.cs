/*
 * Runs a command and hands back its rows lazily, either through a caller's mapping or as object
 * arrays.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Valraria.Model;

internal class SqlRecordQuery : AccessBase
{
    public SqlRecordQuery(IAccessContext ctx)
        : base(ctx)
    {
    }

    /// <summary>
    /// Nothing executes until enumeration starts, and the reader closes when the loop ends or the
    /// enumerator is disposed. e must copy data out, because the record it receives is the live
    /// reader.
    /// </summary>
    public IEnumerable<T> QueryRecords<T>(Func<IDataRecord, T> e, SqlCommand cmd)
    {
        using (SqlDataReader r = cmd.ExecuteReader())
        {
            if (r.HasRows)
            {
                while (r.Read())
                {
                    yield return e(r);
                }
            }
        }
    }

    public IEnumerable<object[]> QueryObjectArrays(SqlCommand cmd)
    {
        return QueryRecords<object[]>(
            new Func<IDataRecord, object[]>(x =>
                {
                    // A fresh array is made for each row, sized by FieldCount; nulls arrive as
                    // DBNull.Value.
                    object[] ea = new object[x.FieldCount];
                    x.GetValues(ea);

                    return ea;
                }),
                cmd
            );
    }
}
