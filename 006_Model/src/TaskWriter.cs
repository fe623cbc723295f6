/*
 * Reads, creates and updates task rows in SQL Server through a SqlQueryTranslator, which builds
 * the statement text and maps schema fields to column ordinals. Update and Read both fetch the
 * current row with ReadRow. Update then overlays the scoped fields of the object on a copy of that
 * row and writes the differences back, inside a process lock and a transaction. Create lays out a
 * full row, inserts it and takes the new key from the scalar result. Read checks the row's
 * security descriptor with the handler installed by SetSecurity, so SetSecurity has to run before
 * Read.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal partial class TaskWriter : TaskRecordBase, ITaskAccess
{
    public TaskWriter(IAccessContext c, Action<ITaskAccess>? action = null) : base(c)
    {
        // The optional callback runs once the base is built, so it can configure this writer, for
        // example by calling SetSecurity.
        if (action != null) action(this);
    }

    public bool Update(ITaskObject o, IScope scope)
    {
        if (o == null)
            throw new ObjectNotFoundException("Object", ErrorCode.InvalidParameter);
        if (!o.Key.HasValue == true)
            throw new InvalidKeyException((MxFieldSchema)o.Schema, (string)null);

        object[]? arr = null;
        // Held across the whole read, overlay and write, and named by this type's full name.
        using (new AccessBase.ProcessLock(Connection, this.GetType().FullName))
        using (var tr = Connection.BeginTransaction())
        using (var cmd = new SqlCommand("", Connection, tr))
        {
            var values = new StringBuilder(1024);
            var loader = new SqlQueryTranslator(Context, cmd, StringTableLoader.GetString(17144));
            // The command bound to the transaction is reused here because SqlClient requires
            // commands on a connection with an open transaction to carry it. ReadRow disposes its
            // reader before the update runs on the same command.
            arr = ReadRow(loader, cmd, (MxInt32KeyBase)o.Key, scope)
                ?? throw new ObjectNotFoundException(StringTableLoader.GetString(50227), (MxInt32KeyBase)o.Key);

            object[]? changed = null;
            var setter = new Action<int, object>((c, d) => { changed![c] = d; } );

            // changed starts as a copy of the stored row, so columns outside the scope keep their
            // stored values. The setter captures the variable, and it is assigned here before any
            // WriteFrom call.
            changed = (object[])(arr!.Clone());

            foreach (var id in scope.GetScope())
            {
                var schema = this.Schema[id];
                if (schema == null)
                    throw new InvalidOperationException(StringTableLoader.GetString(9074));

                var m = loader.ResolveFieldType(schema, scope.GetPropertyScope(id));
                // A null binding writes nothing, so its column stays as read.
                m?.WriteFrom(setter, (IValue)o);
                
            }

            var filter = loader.ToSql(new MxInt32KeyClause("EQUAL_TO", (KeySchema)this.Schema["Id"], (MxInt32KeyBase)o.Key));

            // The translator gets both the stored row and the edited copy, so it can compare them
            // when it builds the column assignments. The Id filter is appended after them.
            loader.TryAppendChangedColumns(values, arr, changed, null);
            loader.AppendBlock2(values, filter);

            cmd.CommandText = values.ToString();
            cmd.ExecuteNonQuery();
            tr.Commit();
        }

        return true;
    }

    public void Delete(ITaskObject o)
    {
    }

    public ErrorCode Read(ITaskObject o, IScope scope, TaskKey key)
    {
        using (var cmd = Connection.CreateCommand())
        {
            var loader = new SqlQueryTranslator(Context, cmd, StringTableLoader.GetString(17144));
            var row = ReadRow(loader, cmd, key, scope);
            if (row == null)
                return ErrorCode.ObjectNotFound;

            // Column 1 holds the task's security descriptor text, as in TaskSearcher; a task the
            // user may not read is reported as not found.
            if (!TaskSecurity.CanRead(new ValrariaDataTaskExtensions.SecDescriptor(SecureRecordBase.DataColumn.ToStringValue(row[1], null))))
                throw new ObjectNotFoundException(StringTableLoader.GetString(50227), key);

            // Key and scope are set only after the security check passes, so a task the user may
            // not read leaves o untouched.
            o.ResetKey(key);
            this.Scope = scope;
            BindColumns(pos => row[pos], scope, (TaskObject)o);
        }
        return ErrorCode.Ok;
    }

    public bool Create(ITaskObject o, IScope scope)
    {
        if (o == null)
            throw new ObjectNotFoundException("Object", ErrorCode.InvalidParameter);

        using (var tr = Connection.BeginTransaction())
        using (var cmd = new SqlCommand("", Connection, tr))
        {
            var sb = new StringBuilder(1024);
            var loader = new SqlQueryTranslator(Context, cmd, StringTableLoader.GetString(17144));
            loader.OnBeforeBuild(false);

            var bindings = new List<SecureRecordBase.ColumnBinding>();
            foreach (var id in scope.GetScope())
            {
                var schema = this.Schema[id];
                if (schema == null)
                    throw new InvalidOperationException(StringTableLoader.GetString(9074));
                bindings.Add(loader.ResolveFieldType(schema, scope.GetPropertyScope(id)));
            }

            // The row is laid out by column ordinal once every column is known; the key column is
            // left to the database.
            var row = new object[loader.CountItems()];
            // Columns that no binding writes are sent as NULL rather than as a null reference.
            for (int i = 0; i < row.Length; i++) row[i] = DBNull.Value;
            var setter = new Action<int, object>((c, d) => { row[c] = d; });
            foreach (var m in bindings)
                m?.WriteFrom(setter, (IValue)o);

            loader.AppendColumnsAndValues(sb, row, new List<SecureRecordBase.DataColumn> { loader.FindOrAddField(StringTableLoader.GetString(46830)) });
            cmd.CommandText = sb.ToString();
            // If the insert throws, disposing the uncommitted transaction rolls it back. The
            // object's key is assigned only after Commit, so it stays unassigned on failure.
            var newId = Convert.ToInt32(cmd.ExecuteScalar());
            tr.Commit();

            ((MxInt32KeyBase)o.Key).Assign(newId);
        }
        return true;
    }

    public void SetSecurity(ISecContext ctx)
    {
        this.TaskSecurity = new TaskSecHandler(ctx);
    }

    /// <summary>
    /// Reads the stored row of one task by its key through the loader, laid out by the loader's
    /// column ordinals; null when no row matches.
    /// </summary>
    private object[]? ReadRow(SqlQueryTranslator loader, SqlCommand cmd, MxInt32KeyBase key, IScope scope)
    {
        var sb = new StringBuilder(1024);
        loader.OnBeforeBuild(false);
        // ColumnBindings is replaced on every call with the bindings for this scope.
        this.ColumnBindings = loader.BuildMultiValueProperties(Schema, scope);
        var filter = loader.ToSql(new MxInt32KeyClause("EQUAL_TO", (KeySchema)this.Schema["Id"], key));

        // ReadOption(1) asks for a single record.
        loader.AppendSelectWithOptions(sb, new ReadOption(1));
        loader.AppendTableHeader(sb);
        loader.AppendBlock2(sb, filter);
        cmd.CommandText = sb.ToString();

        using (var rs = cmd.ExecuteReader())
        {
            // No matching row gives null. Update turns this into an ObjectNotFoundException, and
            // Read turns it into ErrorCode.ObjectNotFound.
            if (!rs.Read())
                return null;
            var row = new object[rs.FieldCount];
            rs.GetValues(row);
            return row;
        }
    }

    protected TaskSecHandler TaskSecurity;
}
