/*
 * Reads, creates, updates and deletes single rows of one table, building each statement with a
 * search builder or a process list and running it on the access's connection. Read and LoadValues
 * select one row by key: Read copies it into the object's properties through column binders, and
 * LoadValues returns the raw values by ordinal. Create, Update and Delete each run under a process
 * lock named after the class, inside a transaction that is committed only after the statement has
 * run. Update takes LoadValues as its baseline and sends only the columns that changed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

class ProcessSetupAccess : ProcessSetupBase,
                           IProcessSetupAccess
{
    protected ISecContext securityContext;

    public ProcessSetupAccess(IAccessContext c, Action<IProcessSetupAccess> creationAction = null) : base(c)
    {
        securityContext = null;
    }

    public bool Read(IProcessSetupObject o, IScope scope, ProcessSetupKey key)
    {
        using (SqlCommand cmd = Connection.CreateCommand())
        {
            StringBuilder sb = new StringBuilder(1024);

            var sqlBinder = new ProcessSetupSearchBuilder(Context, cmd, StringTableLoader.GetString(17144));
            sqlBinder.OnBeforeBuild(true);

            // The binders are stored in processSetupFields, which is shared with ProcessSetupBase,
            // and replace whatever an earlier call left there.
            processSetupFields = sqlBinder.BuildMultiValueProperties(o.Schema, scope);

            string clause = sqlBinder.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245),
                                                                  o.Schema[StringTableLoader.GetString(16533)] as KeySchema,
                                                                  key));

            sqlBinder.AppendSelect(sb);
            sqlBinder.AppendTableHeader(sb);
            sqlBinder.AppendBlock2(sb, clause);

            cmd.CommandText = sb.ToString();

            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                // Only the first row is used. With no row the method returns false and the object
                // is not touched.
                if (reader.HasRows && reader.Read())
                {
                    foreach (var fieldBinder in processSetupFields)
                        fieldBinder.ReadInto(ordinal => reader[ordinal], o.Property<IValue>(fieldBinder.ID));
                    return true;
                }
            }
        }
        return false;
    }

    public bool Create(IProcessSetupObject o, IScope scope)
    {
        if (o == null)
            throw new ObjectNotFoundException(StringTableLoader.GetString(26416),
                                              ErrorCode.InvalidParameter);

        ProcessList sql = new ProcessList(Context, true);
        // The array is sized from the process list's item count. The audit fields are written
        // before the object's values, so WriteValues wins for any slot both touch.
        var objValues = new object[sql.CountItems()];

        // The usings dispose in reverse order: command, then transaction, which rolls back if
        // Commit was not reached, then the lock. The lock therefore spans the whole transaction.
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        using (SqlTransaction sqlTran = Connection.BeginTransaction())
        using (SqlCommand cmd = new SqlCommand("", Connection, sqlTran))
        {
            List<SecureRecordBase.DataColumn> bindCols = new List<SecureRecordBase.DataColumn>();
            StringBuilder sb = new StringBuilder(1024);

            sql.UseCommand(cmd);
            processSetupFields = sql.BuildMultiValueProperties(o.Schema, scope);

            WriteAuditFields(sqlTran, sql, objValues);
            WriteValues(o, scope, objValues);

            bindCols.Add(sql.FindOrAddField(StringTableLoader.GetString(46192)));
            bindCols.Add(sql.FindOrAddField(StringTableLoader.GetString(46725)));

            sql.AppendColumnsAndValues(sb, objValues, bindCols);
            cmd.CommandText = sb.ToString();
            cmd.ExecuteNonQuery();

            sqlTran.Commit();
        }

        // After the commit, the new key is read from slot 0 of the value array, converted to a
        // string and assigned at index 0.
        o.Key.Assign(SecureRecordBase.DataColumn.ToStringValue(objValues[0], null), 0);
        return true;
    }

    public bool Update(IProcessSetupObject o, IScope scope)
    {
        if (o == null)
            throw new ObjectNotFoundException(StringTableLoader.GetString(26416),
                                              ErrorCode.InvalidParameter);

        if (!o.Key.HasValue)
            throw new InvalidKeyException(o.Schema, (string)null);

        // The stored row is the comparison baseline. When no row has this key, LoadValues returns
        // null and the Clone below throws.
        var objValues = LoadValues(o.Schema, o.Key);

        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        using (SqlTransaction sqlTran = Connection.BeginTransaction())
        using (SqlCommand cmd = new SqlCommand("", Connection, sqlTran))
        {
            StringBuilder sb = new StringBuilder(1024);
            var sql = new ProcessSetupSearchBuilder(Context, cmd, StringTableLoader.GetString(17144)) { SearchMode = false };

            sql.OnBeforeBuild(true);

            // Edits go into a copy so the original array stays as the baseline. Each binder writes
            // the object's value at its own ordinal.
            var objValues2 = (object[])objValues.Clone();
            Action<int, object> setValue = (ordinal, value) => objValues2[ordinal] = value;

            foreach (string fieldName in scope.GetScope())
            {
                var fieldSchema = o.Schema[fieldName];
                // A scope name unknown to the schema aborts the update before anything is written,
                // while binders that resolve to null are skipped.
                if (fieldSchema == null)
                    throw new InvalidOperationException(StringTableLoader.GetString(9074));

                var fieldBinder = sql.ResolveFieldType(fieldSchema, scope.GetPropertyScope(fieldName));

                if (fieldBinder != null)
                    fieldBinder.WriteFrom(setValue, o[fieldBinder.ID]);
            }

            // The time and user columns are stamped after the scoped fields, so they override any
            // scoped value at the same ordinal.
            SecureRecordBase.DataColumn.SetDateTimeColumn(((DateTimeSchema)o.Schema[StringTableLoader.GetString(17713)]).DateTimeContext.Now,
                                                          sql.FindOrAddField(StringTableLoader.GetString(46725)),
                                                          setValue);

            SecureRecordBase.DataColumn.SetStringColumn(Context.CurrentUserId,
                                                        sql.FindOrAddField(StringTableLoader.GetString(72709)),
                                                        setValue);

            string clause = sql.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245),
                                                            (KeySchema)o.Schema[StringTableLoader.GetString(16533)],
                                                            o.Key));

            // Only write when at least one column changed.
            if (sql.TryAppendChangedColumns(sb, objValues2, objValues, null))
            {
                sql.AppendTableHeader(sb);
                sql.AppendBlock2(sb, clause);

                cmd.CommandText = sb.ToString();

                cmd.ExecuteNonQuery();
            }

            // Commits even when no column changed, so the transaction always ends here on success.
            sqlTran.Commit();
        }
        return true;
    }

    public void Delete(IProcessSetupObject o)
    {
        LoadValues(o.Schema, o.Key);

        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        using (SqlTransaction sqlTran = Connection.BeginTransaction())
        using (SqlCommand cmd = new SqlCommand("", Connection, sqlTran))
        {
            StringBuilder sb = new StringBuilder(1024);

            var sql = new ProcessSetupSearchBuilder(Context, cmd, StringTableLoader.GetString(17144));

            // The statement is built from the alias, the table header and the key clause, with no
            // column list.
            sql.AppendAlias(sb);
            sql.AppendTableHeader(sb);

            string clause = sql.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245),
                                                            o.Schema[StringTableLoader.GetString(16879)] as KeySchema,
                                                            o.Key));

            sql.AppendBlock2(sb, clause);
            cmd.CommandText = sb.ToString();
            cmd.ExecuteNonQuery();
            sqlTran.Commit();
        }
    }

    /// <summary>
    /// Returns every selected column of the row matching the key in reader order, or null when no
    /// row matches. Update writes into a clone of this array by binder ordinal, so this select
    /// order has to match the ordinals its builder assigns.
    /// </summary>
    public object[] LoadValues(ProcessSetupSchema schema, ProcessSetupKey key)
    {
        object[] objValues = null;

        using (SqlCommand cmd = Connection.CreateCommand())
        {
            StringBuilder sb = new StringBuilder(1024);

            var sqlBinder = new ProcessSetupSearchBuilder(Context, cmd, StringTableLoader.GetString(17144));
            sqlBinder.OnBeforeBuild(true);

            sqlBinder.AppendSelect(sb);
            sqlBinder.AppendTableHeader(sb);
            sqlBinder.AppendBlock2(sb, sqlBinder.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245),
                                                                             (KeySchema)schema[StringTableLoader.GetString(16879)],
                                                                             key)));

            cmd.CommandText = sb.ToString();

            using (var rdr = cmd.ExecuteReader())
            {
                if (rdr.HasRows && rdr.Read())
                {
                    objValues = new object[rdr.FieldCount];
                    rdr.GetValues(objValues);
                }
            }
        }
        return objValues;
    }

    public void SetSecurity(ISecContext sctx)
    {
        securityContext = sctx;
    }
}
