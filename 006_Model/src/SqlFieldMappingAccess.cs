/*
 * Reads, creates, updates and deletes single field-mapping rows over the context's connection.
 * Reads build a select filtered by the integer key and fill the object through the base class's
 * bindings. Create and Update each take a process lock named after this type and open a
 * transaction. They then drive a FieldMappingWriter2 through its staging steps before committing.
 * A SqlTransaction disposed without Commit rolls back, so an exception partway through leaves
 * nothing written. Delete issues one key-filtered statement under the same lock.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

internal class SqlFieldMappingAccess : FieldMappingAccessBase, IFieldMappingAccess
{
    public SqlFieldMappingAccess(IAccessContext c, Action<IFieldMappingAccess> d = null)
        : base(c)
    {
        d?.Invoke(this);
    }

    /// <summary>
    /// Returns false when no row matches and leaves o untouched; only the first returned row is
    /// used.
    /// </summary>
    public bool Read(IFieldMappingObject o, IScope scope, FieldMappingKey key)
    {
        using (SqlCommand command = Connection.CreateCommand())
        {
            StringBuilder stringBuilder = new StringBuilder(1024);
            SqlFieldMapping fieldMapping = new SqlFieldMapping(Context, command, StringTableLoader.GetString(60801));
            fieldMapping.OnBeforeBuild(true);

            // WriteFields reads mappedFields, so it is set before the reader is opened.
            mappedFields = fieldMapping.BuildMultiValueProperties(o.Schema, scope);
            string where = fieldMapping.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16533)] as KeySchema, key));
            fieldMapping.AppendSelect(stringBuilder);
            fieldMapping.AppendTableHeader(stringBuilder);
            fieldMapping.AppendBlock2(stringBuilder, where);
            command.CommandText = stringBuilder.ToString();

            using (SqlDataReader sqlDataReader = command.ExecuteReader())
            {
                if (sqlDataReader.HasRows && sqlDataReader.Read())
                {
                    // The cast requires o to be a FieldMappingObject, or InvalidCastException is
                    // thrown.
                    WriteFields(i => sqlDataReader[i], scope, (FieldMappingObject)o);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// A null object throws before the lock is taken. The new id is copied into o.Key only after
    /// commit, once the lock has been released.
    /// </summary>
    public bool Create(IFieldMappingObject o, IScope scope)
    {
        if (o == null)
        {
            throw new ObjectNotFoundException(StringTableLoader.GetString(52366), ErrorCode.InvalidParameter);
        }

        int num = 0;
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (SqlTransaction sqlTransaction = Connection.BeginTransaction())
            {
                using (FieldMappingWriter2 fieldMappingCrud = new FieldMappingWriter2(o.Schema, () => new SqlFieldMapping(Context, null, StringTableLoader.GetString(60801))
                {
                    SearchMode = false
                }, () => new FieldMappingWriter(Context)))
                {
                    // The defaults are written before PrepareValues, which keeps an existing
                    // array. No snapshot is taken, so SaveChanges inserts instead of updating.
                    fieldMappingCrud.InitializeInsertValues(sqlTransaction);
                    fieldMappingCrud.PrepareValues(o, scope, false);
                    fieldMappingCrud.WriteFieldValues(o, scope);
                    fieldMappingCrud.SaveChanges(sqlTransaction);
                    sqlTransaction.Commit();
                    num = fieldMappingCrud.Key.Id;
                }
            }
        }

        o.Key.Assign(num);

        return true;
    }

    /// <summary>
    /// A missing key throws InvalidKeyException before any locking. When no stored row matches the
    /// key, nothing is written or committed, and the method still returns true.
    /// </summary>
    public bool Update(IFieldMappingObject o, IScope scope)
    {
        if (o == null)
        {
            throw new ObjectNotFoundException(StringTableLoader.GetString(52366), ErrorCode.InvalidParameter);
        }

        if (!o.Key.HasValue)
        {
            throw new InvalidKeyException(o.Schema, null);
        }

        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (SqlTransaction sqlTransaction = Connection.BeginTransaction())
            {
                using (FieldMappingWriter2 fieldMappingCrud = new FieldMappingWriter2(o.Schema, () => new SqlFieldMapping(Context, null, StringTableLoader.GetString(60801))
                {
                    SearchMode = false
                }, () => new FieldMappingWriter(Context)))
                {
                    // The order matters. PrepareValues allocates the state, LoadCurrentValues
                    // fills it from the database, and SnapshotState copies those stored values as
                    // originals. WriteFieldValues then overlays the object's values, so
                    // SaveChanges writes only differences. For example, a stored 5 overlaid with 5
                    // sends no update for that column.
                    fieldMappingCrud.PrepareValues(o, scope);

                    if (fieldMappingCrud.LoadCurrentValues(sqlTransaction, o.Key))
                    {
                        fieldMappingCrud.SetKey(o.Key);
                        fieldMappingCrud.SnapshotState();
                        fieldMappingCrud.WriteFieldValues(o, scope);
                        fieldMappingCrud.SaveChanges(sqlTransaction);
                        sqlTransaction.Commit();
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Builds one statement from the alias, table header and key clause, runs it once, and commits.
    /// </summary>
    public void Delete(IFieldMappingObject o)
    {
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (SqlTransaction sqlTransaction = Connection.BeginTransaction())
            {
                using (SqlCommand sqlCommand = new SqlCommand("", Connection, sqlTransaction))
                {
                    StringBuilder stringBuilder = new StringBuilder(1024);
                    SqlFieldMapping fieldMapping = new SqlFieldMapping(Context, sqlCommand, null);

                    fieldMapping.AppendAlias(stringBuilder);
                    fieldMapping.AppendTableHeader(stringBuilder);
                    fieldMapping.AppendBlock2(stringBuilder, fieldMapping.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16879)] as KeySchema, o.Key)));

                    sqlCommand.CommandText = stringBuilder.ToString();
                    sqlCommand.ExecuteNonQuery();
                    sqlTransaction.Commit();
                }
            }
        }
    }

    /// <summary>
    /// Returns null when no row matches the key. Otherwise it returns every column of the first row
    /// in select order, without going through the field bindings.
    /// </summary>
    public object[] ReadValuesByKey(FieldMappingSchema c, FieldMappingKey d)
    {
        object[] result = null;

        using (SqlCommand currentCommand = Connection.CreateCommand())
        {
            StringBuilder stringBuilder = new StringBuilder(1024);
            SqlFieldMapping fieldMapping = new SqlFieldMapping(Context, currentCommand, StringTableLoader.GetString(60801));
            fieldMapping.OnBeforeBuild(true);
            fieldMapping.AppendSelect(stringBuilder);
            fieldMapping.AppendTableHeader(stringBuilder);

            string where = fieldMapping.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), (KeySchema)c[StringTableLoader.GetString(16879)], d));
            fieldMapping.AppendBlock2(stringBuilder, where);
            currentCommand.CommandText = stringBuilder.ToString();

            using (SqlDataReader sqlDataReader = currentCommand.ExecuteReader())
            {
                if (sqlDataReader.HasRows && sqlDataReader.Read())
                {
                    // The array is sized to the reader's column count, so it holds exactly one
                    // value per selected column.
                    result = new object[sqlDataReader.FieldCount];
                    sqlDataReader.GetValues(result);
                }
            }
        }

        return result;
    }
}
