/*
 * Shared plumbing for calendar legend data access. It resolves the legend schema from the
 * connection, fills an insert's value array with default column values, copies row values into
 * legend objects through the current column bindings, and writes an object's bound properties back
 * into a value array. A caller must build the bindings in fieldBindings before LoadScopedFields or
 * JoinMultiValues runs, since both walk that list. Values pass by column ordinal: each binding or
 * setter gets a callback that stores into, or a function that reads from, the slot with that
 * index.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Valraria.Model;

internal class CalendarLegendAccessBase : AccessBase
{
    protected CalendarLegendSchema schema;

    protected IScope scope;

    /// <summary>
    /// Column bindings for the properties in the current scope. Callers set them from
    /// FieldBinder.BuildMultiValueProperties before values are loaded or joined.
    /// </summary>
    protected List<SecureRecordBase.ColumnBinding> fieldBindings;

    public CalendarLegendAccessBase(IAccessContext connection)
        : base(connection)
    {
        schema = ModelHelpers.GetSchema<CalendarLegendSchema>(connection);
    }

    protected void FillSqlValues(ICalendarLegendObject o, SqlTransaction transaction, SqlClauseBuilder build, object[] pValues)
    {
        long insertUserId, insertLocationId;
        // Both ids are allocated inside the caller's transaction, so they commit or roll back
        // together with the insert.
        AllocateDefaultIdRange(transaction, 61, out insertUserId, out insertLocationId);

        // Each setter finds or adds the column on the builder and stores the value at that
        // column's ordinal in pValues. pValues must therefore be large enough for every column
        // touched here.
        SecureRecordBase.DataColumn.SetLongColumn(insertUserId, build.FindOrAddField(StringTableLoader.GetString(41054)), delegate(int i, object v) { pValues[i] = v; });
        SecureRecordBase.DataColumn.SetLongColumn(insertLocationId, build.FindOrAddField(StringTableLoader.GetString(46814)), delegate(int i, object v) { pValues[i] = v; });
        SecureRecordBase.DataColumn.SetStringColumn("", build.FindOrAddField(StringTableLoader.GetString(93661)), delegate(int i, object v) { pValues[i] = v; });
        SecureRecordBase.DataColumn.SetStringColumn("", build.FindOrAddField(StringTableLoader.GetString(93669)), delegate(int i, object v) { pValues[i] = v; });
        SecureRecordBase.DataColumn.SetStringColumn("", build.FindOrAddField(StringTableLoader.GetString(93678)), delegate(int i, object v) { pValues[i] = v; });
        SecureRecordBase.DataColumn.SetStringColumn("", build.FindOrAddField(StringTableLoader.GetString(93686)), delegate(int i, object v) { pValues[i] = v; });
        SecureRecordBase.DataColumn.SetIntColumn(0, build.FindOrAddField(StringTableLoader.GetString(29516)), delegate(int i, object v) { pValues[i] = v; });
        SecureRecordBase.DataColumn.SetIntColumn(0, build.FindOrAddField(StringTableLoader.GetString(93492)), delegate(int i, object v) { pValues[i] = v; });
        SecureRecordBase.DataColumn.SetStringColumn("", build.FindOrAddField(StringTableLoader.GetString(93451)), delegate(int i, object v) { pValues[i] = v; });
        SecureRecordBase.DataColumn.SetStringColumn("", build.FindOrAddField(StringTableLoader.GetString(93459)), delegate(int i, object v) { pValues[i] = v; });
        // The timestamp comes from the DateTimeContext of one of the object's own schema fields.
        SecureRecordBase.DataColumn.SetDateTimeColumn(((DateTimeSchema)o.Schema[StringTableLoader.GetString(17609)]).DateTimeContext.Now, build.FindOrAddField(StringTableLoader.GetString(93489)), delegate(int i, object v) { pValues[i] = v; });
    }

    public CalendarLegendObject CreateFromDataReader(IDataRecord rdr, int orginResultIncr = 0)
    {
        CalendarLegendObject item = schema.CreateObject<CalendarLegendObject>();
        LoadFromRecord(item, scope, rdr, orginResultIncr);
        return item;
    }

    public CalendarLegendObject LoadFromRecord(CalendarLegendObject item, IScope scope, IDataRecord rdr, int orginResultIncr = 0)
    {
        // With a null scope nothing is read and the item is returned unchanged.
        if (scope != null)
            LoadScopedFields(delegate(int i) { return rdr[i]; }, scope, item);

        return item;
    }

    public void LoadScopedFields(Func<int, object> fetch, IScope scope, CalendarLegendObject rec)
    {
        foreach (SecureRecordBase.ColumnBinding binding in fieldBindings)
        {
            // Values are read through fetch by ordinal, so this works for a live reader or any
            // other indexed source.
            binding.ReadInto(fetch, rec[binding.ID]);
        }
    }

    public void JoinMultiValues(ICalendarLegendObject o, IScope scope, object[] pValues)
    {
        // Only user and location bindings take part in joining. Their column values are
        // concatenated in binding order, the trailing semicolons are trimmed, and the result is
        // stored at the last such column seen. Example: a user column holding "a;b;" followed by a
        // location column holding "c;" gives "a;b;c" in the location column's slot.
        int joinedOrdinal = -1;
        string joinedValues = "";
        foreach (SecureRecordBase.ColumnBinding binding in fieldBindings)
        {
            binding.WriteFrom(delegate(int i, object v) { pValues[i] = v; }, ((IMultiValue)o).Property<IValue>(binding.ID));
            if (binding is FieldBinder.CalendarLegendUserBinding)
            {
                joinedOrdinal = ((FieldBinder.CalendarLegendUserBinding)binding).Column2.Ordinal;
                joinedValues = joinedValues + pValues[joinedOrdinal];
            }
            else if (binding is FieldBinder.CalendarLegendLocationBinding)
            {
                joinedOrdinal = ((FieldBinder.CalendarLegendLocationBinding)binding).Column3.Ordinal;
                joinedValues = joinedValues + pValues[joinedOrdinal];
            }
        }
        // If neither binding kind is in scope, the ordinal stays -1 and pValues is left as the
        // bindings wrote it.
        if (joinedOrdinal != -1)
        {
            joinedValues = joinedValues.TrimEnd(';');
            pValues[joinedOrdinal] = joinedValues;
        }
    }
}
