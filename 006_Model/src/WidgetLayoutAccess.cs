/*
 * Reads, inserts, updates and deletes rows of the layout table through SQL that a new
 * WidgetLayoutAccess2 builder writes for each call; the text is always put together as select or
 * alias part, then table header, then the key where block. Create, Update and Delete each take an
 * AccessBase.ProcessLock on the connection and this type's full name, and run inside their own
 * transaction. Update relies on ReadValues for the stored row, so both must build the same column
 * layout. Read and Create leave their mappings in the shared FieldMappings property, and Read also
 * sets Scope.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

/// <summary>
/// Reads, creates, updates and deletes one dashboard layout, the registered IWidgetLayoutAccess. It
/// works like WidgetConfigAccess over the layout table and its WidgetLayoutAccess2 column mapping.
/// </summary>
class WidgetLayoutAccess : WidgetLayoutAccessBase, IWidgetLayoutAccess
{
    /// <summary>
    /// Starts null in the constructor; only SetSecurity replaces it.
    /// </summary>
    protected ISecContext SecurityContext;

    public WidgetLayoutAccess(IAccessContext c, Action<IWidgetLayoutAccess> whenReady = null)
        : base(c)
    {
        SecurityContext = null;
        // The callback runs last, after the base constructor and the security reset, so it gets a
        // fully built instance.
        if (whenReady != null) whenReady(this);
    }

    public void SetSecurity(ISecContext sctx)
    {
        SecurityContext = sctx;
    }

    KeySchema KeyOf(WidgetLayoutSchema schema)
    {
        // An explicit cast, so a schema whose Id field is not a KeySchema throws
        // InvalidCastException.
        return (KeySchema)schema[FieldName.Id];
    }

    /// <summary>
    /// Reads the keyed layout into o, within the scope; false when no row has that key.
    /// </summary>
    public bool Read(IWidgetLayoutObject o, IScope scope, WidgetLayoutKey key)
    {
        using (var cmd = Connection.CreateCommand())
        {
            var sql = new StringBuilder(1024);
            var bldr = new WidgetLayoutAccess2(Context, cmd, StringTableLoader.GetString(23439));

            // Read, ReadValues, Create and Update call OnBeforeBuild(true) before anything else on
            // the builder.
            bldr.OnBeforeBuild(true);
            // Kept on the instance, so the mappings of the last Read or Create stay in place for
            // later calls.
            FieldMappings = bldr.BuildMultiValueProperties(o.Schema, scope);

            var w = bldr.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), KeyOf(o.Schema), key));
            bldr.AppendSelect(sql);
            bldr.AppendTableHeader(sql);
            bldr.AppendBlock2(sql, w);
            cmd.CommandText = sql.ToString();

            using (var reader = cmd.ExecuteReader())
            {
                // Only the first row is used; any further rows are ignored.
                if (reader.HasRows && reader.Read())
                {
                    // Scope is set only when a row was found, before the record is mapped and
                    // copied into o.
                    Scope = scope;
                    MapRecord(reader, 0).CopyTo(o, scope);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Inserts the layout and gives o the key of the new row.
    /// </summary>
    public bool Create(IWidgetLayoutObject o, IScope scope)
    {
        if (o == null)
            throw new ObjectNotFoundException(StringTableLoader.GetString(64452), ErrorCode.InvalidParameter);

        Int32 id;
        // The 32 slots are filled first by AddAuditValues, then by CollectValues, and written by
        // AppendColumnsAndValues.
        object[] values = new object[32];

        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (var tran = Connection.BeginTransaction())
            {
                using (var cmd = new SqlCommand("", Connection, tran))
                {
                    var sql = new StringBuilder(1024);
                    var bldr = new WidgetLayoutAccess2(Context, cmd, StringTableLoader.GetString(23439));
                    bldr.OnBeforeBuild(true);
                    FieldMappings = bldr.BuildMultiValueProperties(o.Schema, scope);
                    AddAuditValues(o, bldr, values);
                    CollectValues(o, scope, values);

                    // The key column is an identity the insert returns.
                    var exts = new List<SecureRecordBase.DataColumn> { bldr.FindOrAddField(StringTableLoader.GetString(179228)) };
                    bldr.AppendColumnsAndValues(sql, values, exts);
                    cmd.CommandText = sql.ToString();
                    // ExecuteScalar returns the first column of the first row; Convert.ToInt32
                    // gives 0 for a null result and throws for DBNull.
                    id = Convert.ToInt32(cmd.ExecuteScalar());
                }

                // Commit comes only after the insert returned; an exception earlier disposes the
                // transaction uncommitted, which rolls it back.
                tran.Commit();
            }
        }

        // The key is assigned after commit and after the lock is released.
        o.Key.Assign(id);
        return true;
    }

    /// <summary>
    /// Writes the properties in scope that differ from the stored row.
    /// </summary>
    public bool Update(IWidgetLayoutObject o, IScope scope)
    {
        if (o == null)
            throw new ObjectNotFoundException(StringTableLoader.GetString(64452), ErrorCode.InvalidParameter);
        if (!o.Key.HasValue)
            throw new InvalidKeyException(o.Schema, null);

        // The stored row is read on its own command, before the lock and transaction are taken.
        object[] origValues = ReadValues(o.Schema, o.Key);
        if (origValues == null)
            throw new ObjectNotFoundException(o.Schema.ValrariaType, ErrorCode.ObjectNotFound);

        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (var tran = Connection.BeginTransaction())
            using (var cmd = new SqlCommand("", Connection, tran))
            {
                var sql = new StringBuilder(1024);
                var bldr = new WidgetLayoutAccess2(Context, cmd, StringTableLoader.GetString(23439)) { SearchMode = false };
                bldr.OnBeforeBuild(true);

                // A copy, so origValues stays the baseline that TryAppendChangedColumns compares
                // against.
                object[] cols = (object[])origValues.Clone();
                foreach (var name in scope.GetScope())
                {
                    var pSchema = o.Schema[name];
                    // A scoped name the schema does not know stops the update before any SQL runs.
                    if (pSchema == null)
                        throw new InvalidOperationException(StringTableLoader.GetString(9074));
                    var field = bldr.ResolveFieldType(pSchema, scope.GetPropertyScope(name));
                    if (field != null)
                        field.WriteFrom((@int, aMatch) => { cols[@int] = aMatch; }, o[field.ID]);
                }

                var w = bldr.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), KeyOf(o.Schema), o.Key));
                // When no column differs, no UPDATE is sent; the empty transaction still commits
                // and true is returned.
                if (bldr.TryAppendChangedColumns(sql, cols, origValues, null))
                {
                    bldr.AppendTableHeader(sql);
                    bldr.AppendBlock2(sql, w);
                    cmd.CommandText = sql.ToString();
                    cmd.ExecuteNonQuery();
                }

                tran.Commit();
            }
        }

        return true;
    }

    public void Delete(IWidgetLayoutObject o)
    {
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (var tran = Connection.BeginTransaction())
            using (var cmd = new SqlCommand("", Connection, tran))
            {
                var sql = new StringBuilder(1024);
                var bldr = new WidgetLayoutAccess2(Context, cmd, StringTableLoader.GetString(23439));

                // AppendAlias takes the place of AppendSelect, and OnBeforeBuild is not called
                // here.
                bldr.AppendAlias(sql);
                bldr.AppendTableHeader(sql);
                var w = bldr.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), KeyOf(o.Schema), o.Key));
                bldr.AppendBlock2(sql, w);
                cmd.CommandText = sql.ToString();
                cmd.ExecuteNonQuery();

                tran.Commit();
            }
        }
    }

    /// <summary>
    /// The raw column values of the keyed row in select order, or null when no row matches.
    /// </summary>
    public object[] ReadValues(WidgetLayoutSchema c, WidgetLayoutKey key)
    {
        using (SqlCommand cmd = Connection.CreateCommand())
        {
            var sql = new StringBuilder(1024);
            var bldr = new WidgetLayoutAccess2(Context, cmd, StringTableLoader.GetString(23439));

            bldr.OnBeforeBuild(true);
            bldr.AppendSelect(sql);
            bldr.AppendTableHeader(sql);
            var w = bldr.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), KeyOf(c), key));
            bldr.AppendBlock2(sql, w);
            cmd.CommandText = sql.ToString();
            using (var reader = cmd.ExecuteReader())
            {
                if (reader.HasRows && reader.Read())
                {
                    // Sized by the reader's own column count, in select order; Update indexes this
                    // array the same way as the copied row.
                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    return values;
                }
            }
        }

        // Update turns this null into ObjectNotFoundException.
        return null;
    }
}
