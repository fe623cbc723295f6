using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

/// <summary>
/// Shared base for widget setting access: holds the schema, the scope and the column bindings that
/// map object properties to result or value array positions.
/// </summary>
class WidgetConfigAccessBase : AccessBase
{
    protected WidgetConfigSchema Schema;
    protected IScope Scope;
    /// <summary>
    /// Set by each operation from the builder; MapRecord and CollectValues index record and value
    /// arrays through these bindings, so they must be built before either is called.
    /// </summary>
    protected List<SecureRecordBase.ColumnBinding> FieldMappings;

    public WidgetConfigAccessBase(IAccessContext c) : base(c)
    {
        Schema = ModelHelpers.GetSchema<WidgetConfigSchema>(c);
    }

    /// <summary>
    /// Creat a WidgetConfigObject with given schema object and DataRecord.
    /// </summary>
    /// <param name="record">The data record to read the values from.</param>
    /// <returns>An WidgetConfigObject.</returns>
    public WidgetConfigObject MapRecord(IDataRecord record, int i = 0)
    {
        // A new object is always returned; with no Scope set no columns are copied and the object
        // carries only schema defaults.
        WidgetConfigObject o = Schema.CreateObject<WidgetConfigObject>();

        if (Scope != null)
        {
            // Each binding reads its own column positions from the record, so the record must come
            // from the query that produced these bindings.
            foreach (var atom in FieldMappings)
            {
                atom.ReadInto( 
                    @int => record[@int], o[atom.ID]);
            }
        }

        return o;
    }

    /// <summary>
    /// Build to a parameter column assignment values for SQL column creation.
    /// </summary>
    /// <param name="c">A WidgetConfig object which value to be assigned to a column.</param>
    /// <param name="scope">A list of of properties.</param>
    /// <param name="values">An array to accept the values.</param>
    public void CollectValues(IWidgetConfigObject c, IScope scope, object[] values)
    {
        // Writes each bound property into values at the binding's index; the array must be at
        // least as long as the highest index used.
        foreach (var atom in FieldMappings)
        {
            atom.WriteFrom(
                (@int, aMatch) => { values[@int] = aMatch; }, ((IMultiValue) c).Property<IValue>(atom.ID));
        }
    }

    /// <summary>
    /// Build internal column assignment values for object creation SQL statement.
    /// </summary>
    /// <param name="c">The object being created, may be used to access system provided values.</param>
    /// <param name="builder">The builder used for create the SQL statement.</param>
    /// <param name="values">An array for accept the values of internal columns.</param>
    protected void AddAuditValues(IWidgetConfigObject c, SqlClauseBuilder builder, object[] values)
    {
        // Audit columns are written into the same values array as property columns, so
        // CollectValues, called after this, overwrites any slot both share.
        SecureRecordBase.DataColumn.SetStringColumn("", builder.FindOrAddField(StringTableLoader.GetString(69311)), (index, value) => values[index] = value);
        SecureRecordBase.DataColumn.SetStringColumn("", builder.FindOrAddField(StringTableLoader.GetString(179262)), (index, value) => values[index] = value);

        // The creation time comes from the schema's date-time context rather than the machine
        // clock, so every insert uses the same time source as the rest of the model.
        var now = ((DateTimeSchema)c.Schema[StringTableLoader.GetString(17713)]).DateTimeContext.Now;

        SecureRecordBase.DataColumn.SetDateTimeColumn(now, builder.FindOrAddField(StringTableLoader.GetString(46192)), (index, value) => values[index] = value);
        SecureRecordBase.DataColumn.SetStringColumn(Context.CurrentUserId, builder.FindOrAddField(StringTableLoader.GetString(46094)), (index, value) => values[index] = value);
        SecureRecordBase.DataColumn.SetStringColumn("", builder.FindOrAddField(StringTableLoader.GetString(109819)), (index, value) => values[index] = value);
    }

    /// <summary>
    /// Intentionally does nothing here; the derived access class hides it with its own version.
    /// </summary>
    public void SetSecurity(ISecContext ctx)
    {
    }
}

class WidgetConfigAccess : WidgetConfigAccessBase, IWidgetConfigAccess
{
    protected ISecContext SecurityContext;

    public WidgetConfigAccess(IAccessContext c,
        Action<IWidgetConfigAccess> whenReady = null)
        : base(c)
    {
        // whenReady is accepted but never invoked by this constructor.
        SecurityContext = null;
    }

    /// <summary>
    /// Read a WidgetConfig object.
    /// </summary>
    /// <param name="o">The IWidgetConfigObject to read the information into.</param>
    /// <param name="scope">A list of properties to read.</param>
    /// <param name="key">A WidgetConfig key.</param>
    /// <returns>True if the WidgetConfig was read.</returns>
    public bool Read(IWidgetConfigObject o, IScope scope, WidgetConfigKey key)
    {
        using (var cmd = Connection.CreateCommand())
        {
            // first try the read the WidgetConfig
            var sql = new StringBuilder(1024);
            var bldr = new WidgetConfigAccess2(Context, cmd, StringTableLoader.GetString(17144));

            bldr.OnBeforeBuild(true);
            // Bindings are rebuilt per call and stored on the instance, so one instance must not
            // run two operations at once.
            FieldMappings = bldr.BuildMultiValueProperties(o.Schema, scope);

            var w = bldr.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16533)] as KeySchema, (MxInt32KeyBase)key));
            bldr.AppendSelect(sql);

            bldr.AppendTableHeader(sql);
            bldr.AppendBlock2(sql, w);
            cmd.CommandText = sql.ToString();

            using (var reader = cmd.ExecuteReader())
            {
                // get the WidgetConfig
                if (reader.HasRows && reader.Read())
                {
                    // Each binding reads its columns from the record into the caller's object.
                    foreach (var atom in FieldMappings)
                    {
                        atom.ReadInto(@int => reader[@int], o[atom.ID]);
                    }
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Create a WidgetConfig object. IWidgetConfigObject should not be shared between threads.
    /// </summary>
    /// <param name="o">A IWidgetConfigObject to be created.</param>
    /// <returns>True if the WidgetConfig object is created, else false.</returns>
    public bool Create(IWidgetConfigObject o, IScope scope)
    {
        if (o == null)
            throw new ObjectNotFoundException(StringTableLoader.GetString(64452), ErrorCode.InvalidParameter);

        Int32 id = -1;
        // Seven slots cover the audit and property columns; a schema with more bound columns would
        // index past the end.
        object[] values = new object[7];

        // write the WidgetConfig
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (var tran = Connection.BeginTransaction())
            {
                using (var cmd = new SqlCommand("", Connection, tran))
                {
                    var exts = new List<SecureRecordBase.DataColumn>();
                    var sql = new StringBuilder(1024);
                    var bldr = new WidgetConfigAccess2(Context, cmd, StringTableLoader.GetString(17144));
                    bldr.OnBeforeBuild(true);
                    FieldMappings = bldr.BuildMultiValueProperties(o.Schema, scope);
                    AddAuditValues(o, bldr, values);
                    CollectValues(o, scope, values);

                    exts.Add(bldr.FindOrAddField(StringTableLoader.GetString(179245)));

                    // The creation-date column is added to the insert list only when the object
                    // lacks that property, so a caller-supplied value is not overwritten.
                    if (!o.Contains(StringTableLoader.GetString(17713)))
                    {
                        exts.Add(bldr.FindOrAddField(StringTableLoader.GetString(46192)));
                    }

                    bldr.AppendColumnsAndValues(sql, values, exts);
                    cmd.CommandText = sql.ToString();
                    // The insert statement is expected to return the new identity as a single
                    // scalar, converted to Int32.
                    id = Convert.ToInt32(cmd.ExecuteScalar());
                }

                tran.Commit();
            }
        }

        // The key is assigned only after commit, so a failed insert leaves the object without a
        // key.
        o.Key.Assign(id);
        return true;
    }

    /// <summary>
    /// Update a WidgetConfig object. IWidgetConfigObject should not be shared between threads.
    /// </summary>
    /// <param name="o">A WidgetConfig object to be updated.</param>
    /// <returns>True if the WidgetConfig object is updated, else false.</returns>
    public bool Update(IWidgetConfigObject o, IScope scope)
    {
        object[] origValues = null;

        if (o == null)
            throw new ObjectNotFoundException(StringTableLoader.GetString(64452), ErrorCode.InvalidParameter);

        // the object must have a key.
        if (!o.Key.HasValue) throw new InvalidKeyException(o.Schema, null);

        // Current row values are read before locking; a null result here (no row) makes the Clone
        // below throw.
        origValues = ReadValues(o.Schema, o.Key);
        // write the WidgetConfig
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (var tran = Connection.BeginTransaction())
            using (var cmd = new SqlCommand("", Connection, tran))
            {
                var sql = new StringBuilder(1024);
                var bldr = new WidgetConfigAccess2(Context, cmd, StringTableLoader.GetString(17144)){SearchMode = false};
                bldr.OnBeforeBuild(true);

                // Starts from a copy of the stored row so only properties in scope change; the
                // original array stays untouched for comparison.
                object[] cols = (object[])origValues.Clone();

                // update each property individually.
                foreach (var name in scope.GetScope())
                {
                    var pSchema = o.Schema[name];
                    // Every name in the scope must exist in the schema, otherwise the update
                    // aborts before any SQL runs.
                    if (pSchema == null)
                        throw new InvalidOperationException(StringTableLoader.GetString(9074));
                    var field = bldr.ResolveFieldType(pSchema, scope.GetPropertyScope(name));

                    if (field != null)
                    {
                        field.WriteFrom((@int, aMatch) => { cols[@int] = aMatch; }, o[field.ID]);
                    }
                }

                var w = bldr.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), (KeySchema)o.Schema[StringTableLoader.GetString(16533)], (MxInt32KeyBase)o.Key));
                // When no column differs from the stored row no statement is sent, yet the
                // transaction still commits and true is returned.
                if (bldr.TryAppendChangedColumns(sql, cols, origValues, null))
                {
                    bldr.AppendTableHeader(sql);
                    bldr.AppendBlock2(sql, w);

                    cmd.CommandText = sql.ToString();
                    var nRowChanged = cmd.ExecuteNonQuery();
                }

                tran.Commit();
            }
        }

        return true;
    }

    public void Delete(IWidgetConfigObject o)
    {
        // The result is discarded; the read only runs a query against the key before deleting.
        ReadValues(o.Schema, o.Key);

        // write the WidgetConfig
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (var tran = Connection.BeginTransaction())
            using (var cmd = new SqlCommand("", Connection, tran))
            {
                var sql = new StringBuilder(1024);
                var bldr = new WidgetConfigAccess2(Context, cmd, StringTableLoader.GetString(17144));

                bldr.AppendAlias(sql);
                bldr.AppendTableHeader(sql);
                // The row count is not checked, so deleting a missing key completes without error.
                var w = bldr.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16879)] as KeySchema, (MxInt32KeyBase)o.Key));
                bldr.AppendBlock2(sql, w);
                cmd.CommandText = sql.ToString();
                var nRowChanged = cmd.ExecuteNonQuery();

                tran.Commit();
            }
        }
    }

    /// <summary>
    /// Returns the raw column values of the keyed row in select order, or null when no row matches.
    /// </summary>
    public object[] ReadValues(WidgetConfigSchema c, WidgetConfigKey key)
    {
        object[] values = null;

        using (SqlCommand cmd = Connection.CreateCommand())
        {
            var sql = new StringBuilder(1024);
            var bldr = new WidgetConfigAccess2(Context, cmd, StringTableLoader.GetString(17144));

            bldr.OnBeforeBuild(true);

            bldr.AppendSelect(sql);
            bldr.AppendTableHeader(sql);
            var w = bldr.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), (KeySchema)c[StringTableLoader.GetString(16879)], (MxInt32KeyBase)key));
            bldr.AppendBlock2(sql, w);
            cmd.CommandText = sql.ToString();
            using (var reader = cmd.ExecuteReader())
            {
                if (reader.HasRows && reader.Read())
                {
                    values = new object[reader.FieldCount];
                    reader.GetValues(values);
                }
            }
        }

        return values;
    }

    /// <summary>
    /// Hides the empty base version; calls through a base-typed reference still reach the no-op.
    /// </summary>
    public new void SetSecurity(ISecContext sctx)
    {
        SecurityContext = sctx;
    }
}
