/*
 * Reads, creates, updates and deletes import records in SQL Server, building each statement with
 * an ImportTable builder bound to the command. Every statement is assembled in the same order:
 * OnBeforeBuild, then the select or column part, then the table header, then the where block built
 * from the object's key. Create, Update and Delete first check permission through an
 * ImportSecHandler built from the SecurityContext that SetSecurity stores. After that check they
 * take a ProcessLock named after this class and run inside a transaction that commits only after
 * the command succeeds. Update compares the row loaded by LoadValues with a copy changed from the
 * scoped properties.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class ImportAccess : ImportAccessBase, IImportAccess
{
    /// <summary>
    /// Null from construction until SetSecurity assigns it; each permission check in Create, Update
    /// and Delete builds its handler from this field.
    /// </summary>
    protected ISecContext SecurityContext;

    public ImportAccess(IAccessContext c, Action<IImportAccess> d = null) : base(c)
    {
        this.SecurityContext = null;
    }

    /// <summary>
    /// Returns true when a row matches the key, and fills the caller's object from that row.
    /// </summary>
    public bool Read(IImportObject o, IScope scope, ImportKey key)
    {
        using (SqlCommand cmd = this.Connection.CreateCommand())
        {
            StringBuilder csb = new StringBuilder(1024);
            // The builder is tied to this command, and OnBeforeBuild runs before any column or
            // clause is produced from it.
            ImportTable param = new ImportTable(base.Context, cmd, StringTableLoader.GetString(194987));
            param.OnBeforeBuild(true);
            // Stored on the instance rather than locally because FillObject iterates Columns, so
            // this must run before the row is read below.
            this.Columns = param.BuildMultiValueProperties(o.Schema, scope);
            // Matches the object's key schema field against the requested key.
            string whereClause = param.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16533)] as KeySchema, key));
            // Order matters: the select list, then the table header, then the where block, which
            // together form the statement text.
            param.AppendSelect(csb);
            param.AppendTableHeader(csb);
            param.AppendBlock2(csb, whereClause);

            cmd.CommandText = csb.ToString();

            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                // Only the first matching row is used even if more match; no row at all falls
                // through to return false.
                if (reader.HasRows && reader.Read())
                {
                    // Values are fetched from the reader by column position; the cast throws
                    // InvalidCastException if the caller passes another IImportObject
                    // implementation.
                    this.FillObject(i => reader[i], scope, (ImportObject)o);
                    return true;
                }
            }
        }
        return false;
    }

    public bool Create(IImportObject o, IScope scope)
    {
        if (o == null)
        {
            // The null check comes before the permission check and before any database work.
            throw new ObjectNotFoundException(StringTableLoader.GetString(57157), ErrorCode.InvalidParameter);
        }

        // Every index written here, 1 to 3 by SetHistoryDefaults and each binding ID by
        // ReadObjectValues, must be below 19, or the write throws IndexOutOfRangeException.
        object[] data = new object[19];

        ImportSecHandler handler = new ImportSecHandler(this.SecurityContext);
        // The permission check runs before the lock and the transaction, so a denied caller leaves
        // no database state behind.
        if (false == handler.CanCreate())
        {
            throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, o.Schema);
        }

        // The lock name is the class's full type name, so every ImportAccess write on this
        // connection goes through the same named lock, and the lock is released only after the
        // transaction block ends.
        using (new ProcessLock(this.Connection, this.GetType().FullName))
        {
            using (SqlTransaction transaction = this.Connection.BeginTransaction())
            {
                using (SqlCommand cmd = new SqlCommand(string.Empty, transaction.Connection, transaction))
                {
                    List<SecureRecordBase.DataColumn> updateData = new List<SecureRecordBase.DataColumn>();
                    StringBuilder csb = new StringBuilder(1024);
                    ImportTable param = new ImportTable(base.Context, cmd, StringTableLoader.GetString(194987));
                    param.OnBeforeBuild(true);
                    this.Columns = param.BuildMultiValueProperties(o.Schema, scope);
                    // Defaults go in first and object values after, so a binding whose ID is 1, 2
                    // or 3 overwrites the default at that index.
                    this.SetHistoryDefaults(transaction, null, data);
                    this.ReadObjectValues(o, scope, data);

                    // This first field is always added; each later one is added only when the
                    // object lacks the named property, and the name checked and the field added
                    // are not always the same string.
                    updateData.Add(param.FindOrAddField(StringTableLoader.GetString(46830)));
                    if (!o.Contains(StringTableLoader.GetString(46192)))
                    {
                        updateData.Add(param.FindOrAddField(StringTableLoader.GetString(46192)));
                    }
                    if (!o.Contains(StringTableLoader.GetString(29187)))
                    {
                        updateData.Add(param.FindOrAddField(StringTableLoader.GetString(29187)));
                    }
                    if (!o.Contains(StringTableLoader.GetString(91087)))
                    {
                        updateData.Add(param.FindOrAddField(StringTableLoader.GetString(82374)));
                    }
                    if (!o.Contains(StringTableLoader.GetString(91093)))
                    {
                        updateData.Add(param.FindOrAddField(StringTableLoader.GetString(93277)));
                    }
                    if (!o.Contains(StringTableLoader.GetString(93281)))
                    {
                        updateData.Add(param.FindOrAddField(StringTableLoader.GetString(93281)));
                    }
                    if (!o.Contains(StringTableLoader.GetString(93295)))
                    {
                        updateData.Add(param.FindOrAddField(StringTableLoader.GetString(93295)));
                    }
                    if (!o.Contains(StringTableLoader.GetString(93297)))
                    {
                        updateData.Add(param.FindOrAddField(StringTableLoader.GetString(93297)));
                    }
                    if (!o.Contains(StringTableLoader.GetString(93304)))
                    {
                        updateData.Add(param.FindOrAddField(StringTableLoader.GetString(93304)));
                    }
                    if (!o.Contains(StringTableLoader.GetString(195006)))
                    {
                        updateData.Add(param.FindOrAddField(StringTableLoader.GetString(93375)));
                    }

                    // Writes the column list and values taken from data, together with the extra
                    // fields gathered in updateData, into the statement text.
                    param.AppendColumnsAndValues(csb, data, updateData);
                    cmd.CommandText = csb.ToString();
                    // The scalar result is converted and discarded; a null result converts to 0,
                    // while a DBNull result makes Convert throw InvalidCastException.
                    Convert.ToInt32(cmd.ExecuteScalar());
                }
                // Commit is reached only if nothing above threw; disposing an uncommitted
                // SqlTransaction rolls it back.
                transaction.Commit();
            }
        }
        // The key is assigned only after the commit: data[1] holds the name from
        // GetHistoryFileName and data[2] holds 0 unless a binding overwrote it, so a new record
        // gets the key (that name, 0).
        o.Key.Assign(SecureRecordBase.DataColumn.ToStringValue(data[1], null), SecureRecordBase.DataColumn.ToInt32Value(data[2], default(int?)));
        return true;
    }

    /// <summary>
    /// Needs a non-null object with a set key, and the update permission.
    /// </summary>
    public bool Update(IImportObject o, IScope scope)
    {
        if (o == null)
        {
            throw new ObjectNotFoundException(StringTableLoader.GetString(57157), ErrorCode.InvalidParameter);
        }
        if (false == o.Key.HasValue)
        {
            throw new InvalidKeyException(o.Schema, null);
        }
        ImportSecHandler handler = new ImportSecHandler(this.SecurityContext);
        if (false == handler.CanUpdate())
        {
            throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema);
        }
        // Read outside the lock; if no row matches, LoadValues returns null and the Clone below
        // throws NullReferenceException.
        object[] data = this.LoadValues(o.Schema, o.Key);
        using (new ProcessLock(this.Connection, this.GetType().FullName))
        {
            using (SqlTransaction transaction = this.Connection.BeginTransaction())
            using (SqlCommand cmd = new SqlCommand(string.Empty, transaction.Connection, transaction))
            {
                StringBuilder csb = new StringBuilder(1024);
                ImportTable param = new ImportTable(base.Context, cmd, StringTableLoader.GetString(194987)) { SearchMode = false };
                param.OnBeforeBuild(true);
                // The shallow copy keeps data as the stored row while newData collects the new
                // values, so the two can be compared column by column.
                object[] newData = (object[])data.Clone();

                // Only properties named in the scope are written; any name the schema does not
                // know aborts with InvalidOperationException before any SQL runs.
                foreach (string name in scope.GetScope())
                {
                    MxFieldSchema schema = o.Schema[name];
                    if (schema == null)
                    {
                        throw new InvalidOperationException(StringTableLoader.GetString(9074));
                    }

                    SecureRecordBase.ColumnBinding fh = param.ResolveFieldType(schema, scope.GetPropertyScope(name));
                    // A property with no binding is skipped and keeps its loaded value in newData.
                    if (fh != null)
                    {
                        fh.WriteFrom((id, v) => { newData[id] = v; }, o[fh.ID]);
                    }
                }
                string whereClause = param.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245), (KeySchema)o.Schema[StringTableLoader.GetString(16533)], o.Key));

                // The update is emitted only when the builder reports changed columns; if nothing
                // differs, no statement runs, yet the empty transaction still commits and the
                // method returns true.
                if (param.TryAppendChangedColumns(csb, newData, data, null))
                {
                    param.AppendTableHeader(csb);

                    param.AppendBlock2(csb, whereClause);

                    cmd.CommandText = csb.ToString();

                    cmd.ExecuteNonQuery();
                }
                transaction.Commit();
            }
        }
        return true;
    }

    public void Delete(IImportObject o)
    {
        ImportSecHandler handler = new ImportSecHandler(this.SecurityContext);
        if (false == handler.CanDelete())
        {
            throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema);
        }
        using (new ProcessLock(this.Connection, this.GetType().FullName))
        {
            using (SqlTransaction transaction = this.Connection.BeginTransaction())
            using (SqlCommand cmd = new SqlCommand(StringTableLoader.GetString(194894), transaction.Connection, transaction) { CommandType = System.Data.CommandType.StoredProcedure })
            {
                cmd.Parameters.Add(new SqlParameter(StringTableLoader.GetString(194913), System.Data.SqlDbType.NVarChar, 24) { Direction = System.Data.ParameterDirection.Input, Value = o.Key.Id });
                cmd.Parameters.Add(new SqlParameter(StringTableLoader.GetString(194932), System.Data.SqlDbType.Int) { Direction = System.Data.ParameterDirection.Input, Value = o.Key.Number });
                cmd.Parameters.Add(new SqlParameter(StringTableLoader.GetString(42789), System.Data.SqlDbType.Int) { Direction = System.Data.ParameterDirection.ReturnValue });

                cmd.ExecuteNonQuery();

                // The procedure's return value is read after execution; any nonzero result throws
                // before Commit, so disposing the transaction rolls the delete back.
                int res = (int)cmd.Parameters[StringTableLoader.GetString(42789)].Value;
                if (res != 0)
                {
                    throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema);
                }

                transaction.Commit();
            }

        }
    }

    public object[] LoadValues(ImportSchema schema, ImportKey key)
    {
        // Stays null when no row matches, and callers receive that null.
        object[] data = null;
        using (SqlCommand cmd = this.Connection.CreateCommand())
        {

            StringBuilder csb = new StringBuilder(1024);
            ImportTable param = new ImportTable(base.Context, cmd, StringTableLoader.GetString(194987));
            param.OnBeforeBuild(true);
            param.AppendSelect(csb);
            param.AppendTableHeader(csb);
            string whereClause = param.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245), (KeySchema)schema[StringTableLoader.GetString(16879)], key));

            param.AppendBlock2(csb, whereClause);

            cmd.CommandText = csb.ToString();
            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                if (reader.HasRows && reader.Read())
                {
                    // Sized from the reader's field count, so each index equals the column
                    // position in the select; GetValues copies each column, with DBNull for SQL
                    // nulls.
                    data = new object[reader.FieldCount];
                    reader.GetValues(data);

                }
            }

        }
        return data;
    }

    /// <summary>
    /// Must be called before Create, Update or Delete, or their permission checks run with a null context.
    /// </summary>
    public void SetSecurity(ISecContext sctx)
    {
        this.SecurityContext = sctx;
    }

}
