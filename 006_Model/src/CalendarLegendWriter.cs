/*
 * Inserts, reads, updates and deletes single calendar legend rows. Each write builds SQL with a
 * FieldBinder over a fixed-size value array indexed by column ordinal. It runs inside a
 * ProcessLock named after this type and a transaction on the shared connection. Create fills
 * defaults through the base class and then overlays the item's bound properties. Update starts
 * from the stored row returned by ReadValues, overlays the scoped fields and sends only what
 * TryAppendChangedColumns emits, while Read and ReadValues run a keyed select without a
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class CalendarLegendWriter : CalendarLegendAccessBase, ICalendarLegendAccess, IAccess, IDisposable
{
    /// <summary>
    /// Set only by SetSecurity; the constructor starts it as null.
    /// </summary>
    protected ISecContext securityContext;

    public CalendarLegendWriter(IAccessContext context, Action<ICalendarLegendAccess> callback = null)
        : base(context)
    {
        securityContext = null;
    }

    /// <summary>
    /// Throws when item is null. Returns true after a successful insert.
    /// </summary>
    public bool Create(ICalendarLegendObject item, IScope scope)
    {
        // A null item throws with InvalidParameter before any database work.
        if (item == null)
            throw new ObjectNotFoundException(StringTableLoader.GetString(66056), ErrorCode.InvalidParameter);

        CheckCalendarLegendEntries(item);

        // One slot per column; the ordinals handed out by the builder index into this array.
        object[] pValues = new object[13];

        // The transaction is committed only after the command succeeds. An exception leaves the
        // using block, and disposing the uncommitted SqlTransaction rolls it back.
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (SqlTransaction t = Connection.BeginTransaction())
            {
                using (SqlCommand cmd = new SqlCommand("", Connection, t))
                {
                    // Run the events and fill the Command object
                    List<SecureRecordBase.DataColumn> events = new List<SecureRecordBase.DataColumn>();
                    StringBuilder sb = new StringBuilder(1024);
                    FieldBinder build = new FieldBinder(Context, cmd, StringTableLoader.GetString(61028));
                    build.OnBeforeBuild(true);
                    // The bindings must exist before JoinMultiValues, which walks them.
                    fieldBindings = build.BuildMultiValueProperties(item.Schema, scope);
                    FillSqlValues(item, t, build, pValues);
                    // Runs after FillSqlValues, so any slot both touch ends up with the item's
                    // value instead of the default.
                    JoinMultiValues(item, scope, pValues);
                    events.Add(build.FindOrAddField(StringTableLoader.GetString(46830)));
                    build.AppendColumnsAndValues(sb, pValues, events);
                    cmd.CommandText = sb.ToString();

                    Convert.ToInt32(cmd.ExecuteScalar());
                }

                t.Commit();
            }
        }

        // Post command actions
        item.Key.Assign(SecureRecordBase.DataColumn.ToStringValue(pValues[4], ""));

        return true;
    }

    /// <summary>
    /// Loads the row with the key into the caller's item and returns Ok, or returns ObjectNotFound
    /// when no row matches the key.
    /// </summary>
    public ErrorCode Read(ICalendarLegendObject item, IScope scope, CalendarLegendKey key)
    {
        using (SqlCommand cmd = Connection.CreateCommand())
        {
            StringBuilder sb = new StringBuilder(1024);
            FieldBinder build = new FieldBinder(Context, cmd, StringTableLoader.GetString(61028));
            build.OnBeforeBuild(true);
            fieldBindings = build.BuildMultiValueProperties(item.Schema, scope);
            String cmdKeyWhere = build.ToSql(new UidKeyClause(StringTableLoader.GetString(18245), item.Schema[StringTableLoader.GetString(16533)] as KeySchema, (UidKey)key));
            build.AppendSelect(sb);
            build.AppendTableHeader(sb);
            build.AppendBlock2(sb, cmdKeyWhere);
            cmd.CommandText = sb.ToString();

            using (SqlDataReader dr = cmd.ExecuteReader())
            {
                // Only the first matching row is loaded; an empty result falls through to
                // ObjectNotFound.
                if (dr.HasRows && dr.Read())
                {
                    LoadFromRecord((CalendarLegendObject)item, scope, dr, 0);
                    return ErrorCode.Ok;
                }
            }
        }

        return ErrorCode.ObjectNotFound;
    }

    public Boolean ReadByClause(ICalendarLegendObject obj, IScope scope, Clause subclause)
    {
        return false;
    }

    public bool Update(ICalendarLegendObject item, IScope scope)
    {
        if (item == null)
            throw new ObjectNotFoundException(StringTableLoader.GetString(66056), ErrorCode.InvalidParameter);

        // An item without a key value is rejected before any query, as is one whose row no longer
        // exists.
        if (!item.Key.HasValue)
            throw new InvalidKeyException(item.Schema, item.Key.ToString());

        CheckCalendarLegendEntries(item);

        // The stored row is read outside the transaction. It serves both as the starting values
        // and as the baseline passed to TryAppendChangedColumns.
        object[] oldValues = ReadValues(item.Schema, item.Key);

        if (oldValues == null)
            throw new ObjectNotFoundException(item.Schema, item.Key);

        object[] pValues;
        pValues = new object[13];

        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (SqlTransaction t = Connection.BeginTransaction())
            {
                using (SqlCommand cmd = new SqlCommand("", Connection, t))
                {
                    StringBuilder sb = new StringBuilder(1024);
                    FieldBinder build = new FieldBinder(Context, cmd, StringTableLoader.GetString(61028));
                    build.OnBeforeBuild(true);
                    // Starting from a copy keeps columns outside the scope at their stored values
                    // and leaves oldValues untouched for the comparison below.
                    pValues = (object[])oldValues.Clone();
                    // The timestamp is written before the scoped fields, so if a scoped field maps
                    // to the same column, the item's value wins.
                    SecureRecordBase.DataColumn.SetDateTimeColumn(((DateTimeSchema)item.Schema[StringTableLoader.GetString(17609)]).DateTimeContext.Now, build.FindOrAddField(StringTableLoader.GetString(93489)), delegate(int i, object o) { pValues[i] = o; });
                    Int32 joinedOrdinal = -1;
                    String joinedValues = "";
                    foreach (string fieldName in scope.GetScope())
                    {
                        MxFieldSchema field = item.Schema[fieldName];
                        SecureRecordBase.ColumnBinding p = build.ResolveFieldType(field, scope.GetPropertyScope(fieldName));
                        // Fields the builder cannot resolve are skipped and keep their stored
                        // values.
                        if (p == null)
                            continue;
                        p.WriteFrom(delegate(int i, object o) { pValues[i] = o; }, item[p.ID]);
                        // User and location columns are joined as in JoinMultiValues: concatenated
                        // in scope order, trailing semicolons trimmed, and stored at the last such
                        // column.
                        if (p is FieldBinder.CalendarLegendUserBinding)
                        {
                            joinedOrdinal = ((FieldBinder.CalendarLegendUserBinding)p).Column2.Ordinal;
                            joinedValues = joinedValues + pValues[joinedOrdinal];
                        }
                        else if (p is FieldBinder.CalendarLegendLocationBinding)
                        {
                            joinedOrdinal = ((FieldBinder.CalendarLegendLocationBinding)p).Column3.Ordinal;
                            joinedValues = joinedValues + pValues[joinedOrdinal];
                        }
                    }
                    if (joinedOrdinal != -1)
                    {
                        joinedValues = joinedValues.TrimEnd(';');
                        pValues[joinedOrdinal] = joinedValues;
                    }
                    // When TryAppendChangedColumns returns false no statement is sent, yet the
                    // transaction still commits and true is returned.
                    if (build.TryAppendChangedColumns(sb, pValues, oldValues, null))
                    {
                        build.AppendTableHeader(sb);
                        build.AppendBlock2(sb, build.ToSql(new UidKeyClause(StringTableLoader.GetString(18245), item.Schema[StringTableLoader.GetString(16879)] as KeySchema, (UidKey)item.Key)));
                        cmd.CommandText = sb.ToString();
                        cmd.ExecuteNonQuery();
                    }
                }

                t.Commit();
            }
        }

        return true;
    }

    public void Delete(ICalendarLegendObject obj)
    {
        // Only a null object is rejected here; its key is used as it stands.
        if (obj == null)
            throw new ObjectNotFoundException(StringTableLoader.GetString(66056), ErrorCode.InvalidParameter);

        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (SqlTransaction t = Connection.BeginTransaction())
            {
                using (SqlCommand cmd = new SqlCommand("", Connection, t))
                {
                    StringBuilder sb = new StringBuilder(1024);
                    FieldBinder build = new FieldBinder(Context, cmd, StringTableLoader.GetString(61028));

                    build.AppendAlias(sb);
                    build.AppendTableHeader(sb);
                    build.AppendBlock2(sb, build.ToSql(new UidKeyClause(StringTableLoader.GetString(18245), obj.Schema[StringTableLoader.GetString(16879)] as KeySchema, (UidKey)obj.Key)));

                    cmd.CommandText = sb.ToString();
                    cmd.ExecuteNonQuery();
                }

                t.Commit();
            }
        }
    }

    #region Private methods

    private void CheckCalendarLegendEntries(ICalendarLegendObject item)
    {
        if (((IHasPropertyValue)item).HasPropertyValue(StringTableLoader.GetString(30096)))
        {
            foreach (CalendarLegendUser user in ((IMultiValue)item).Property<CalendarLegendUserEnumField>(StringTableLoader.GetString(30096)))
            {
                if (user.HasPropertyValue(StringTableLoader.GetString(30408)) && user.HasPropertyValue(StringTableLoader.GetString(30400)))
                    user.HasPropertyValue(StringTableLoader.GetString(16533));
            }
        }

        if (((IHasPropertyValue)item).HasPropertyValue(StringTableLoader.GetString(30110)))
        {
            foreach (CalendarLegendLocation location in ((IMultiValue)item).Property<CalendarLegendLocationEnumField>(StringTableLoader.GetString(30110)))
            {
                if (location.HasPropertyValue(StringTableLoader.GetString(30408)) && location.HasPropertyValue(StringTableLoader.GetString(30400)))
                    location.HasPropertyValue(StringTableLoader.GetString(16533));
            }
        }
    }

    #endregion

    internal object[] ReadValues(CalendarLegendSchema schema, CalendarLegendKey key)
    {
        // Stays null when no row matches, which Update treats as not found.
        object[] values = null;

        using (SqlCommand cmd = Connection.CreateCommand())
        {
            StringBuilder sb = new StringBuilder(1024);
            FieldBinder build = new FieldBinder(Context, cmd, StringTableLoader.GetString(61028));
            build.OnBeforeBuild(true);
            build.AppendSelect(sb);
            build.AppendTableHeader(sb);
            build.AppendBlock2(sb, build.ToSql(new UidKeyClause(StringTableLoader.GetString(18245), schema[StringTableLoader.GetString(16879)] as KeySchema, (UidKey)key)));
            cmd.CommandText = sb.ToString();

            using (SqlDataReader dr = cmd.ExecuteReader())
            {
                if (dr.HasRows && dr.Read())
                {
                    // The array is sized by the reader's field count and filled in column order;
                    // null columns come back as DBNull.Value.
                    values = new object[dr.FieldCount];
                    dr.GetValues(values);
                }
            }
        }

        return values;
    }

    public void SetSecurity(ISecContext sctx)
    {
        securityContext = sctx;
    }
}
