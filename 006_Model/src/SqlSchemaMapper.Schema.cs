/*
 * Describes the physical columns behind the mapper and how row values are read back.
 * ResolveColumnName maps a lower-cased logical field id to a column id, and CreateField builds
 * each column with its SQL type, a flag and a width. OnBeforeBuild registers the columns every
 * query needs, plus the rest when asked. ResolveFieldType picks a binding for each field schema so
 * that reading a row turns column values into model values. KeyBinding reads a type column and
 * builds one of three key kinds from it. CreateField throws for an unknown column id, while
 * ResolveColumnName returns null for one.
 */
using Valraria.Model;
using System;

using System.Data;
using System.Data.SqlClient;

partial class SqlSchemaMapper
{
    /// <summary>
    /// The length argument is passed through unchanged. The last argument is a width for VarChar
    /// columns (24, 1024, 4, 12) and -1 for the Int, SmallInt, DateTime and BigInt columns. The two
    /// columns that set PropertyName use the same looked-up property names that AppendKeyClause
    /// passes to AddFieldParameter for those columns.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string fieldId, int length)
    {
        if (fieldId == StringTableLoader.GetString(43809))
            return new SecureRecordBase.DataColumn(ClauseContext, fieldId, length, SqlDbType.VarChar, false, 24) { PropertyName = StringTableLoader.GetString(30314) };
        if (fieldId == StringTableLoader.GetString(43806))
            return new SecureRecordBase.DataColumn(ClauseContext, fieldId, length, SqlDbType.Int, false, -1) { PropertyName = StringTableLoader.GetString(28560) };
        if (fieldId == StringTableLoader.GetString(31988))
            return new SecureRecordBase.DataColumn(ClauseContext, fieldId, length, SqlDbType.Int, false, -1);
        if (fieldId == StringTableLoader.GetString(43934) ||
            fieldId == StringTableLoader.GetString(36259))
            return new SecureRecordBase.DataColumn(ClauseContext, fieldId, length, SqlDbType.Int, true, -1);
        if (fieldId == StringTableLoader.GetString(89526))
            return new SecureRecordBase.DataColumn(ClauseContext, fieldId, length, SqlDbType.VarChar, false, 1024);
        if (fieldId == StringTableLoader.GetString(89528) ||
            fieldId == StringTableLoader.GetString(32651) ||
            fieldId == StringTableLoader.GetString(89422))
            return new SecureRecordBase.DataColumn(ClauseContext, fieldId, length, SqlDbType.SmallInt, true, -1);
        if (fieldId == StringTableLoader.GetString(16539) ||
            fieldId == StringTableLoader.GetString(32044))
            return new SecureRecordBase.DataColumn(ClauseContext, fieldId, length, SqlDbType.DateTime, false, -1);
        if (fieldId == StringTableLoader.GetString(31943))
            return new SecureRecordBase.DataColumn(ClauseContext, fieldId, length, SqlDbType.VarChar, true, 4);
        if (fieldId == StringTableLoader.GetString(33485))
            return new SecureRecordBase.DataColumn(ClauseContext, fieldId, length, SqlDbType.VarChar, false, 12);
        if (fieldId == StringTableLoader.GetString(36174))
            return new SecureRecordBase.DataColumn(ClauseContext, fieldId, length, SqlDbType.VarChar, true, 12);
        if (fieldId == StringTableLoader.GetString(36249))
            return new SecureRecordBase.DataColumn(ClauseContext, fieldId, length, SqlDbType.VarChar, true, 24);
        if (fieldId == StringTableLoader.GetString(31964))
            return new SecureRecordBase.DataColumn(ClauseContext, fieldId, length, SqlDbType.BigInt, true, -1);

        // Any id not matched above throws, with the id formatted into the message.
        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), fieldId));
    }
    protected override string ResolveColumnName(string fieldId)
    {
        // Comparisons run on the lower-cased id. Several pairs of logical ids map to the same
        // column id, and an unmatched id yields null.
        fieldId = ModelHelpers.ToSysLower(fieldId);
        if (fieldId == StringTableLoader.GetString(89425) ||
            fieldId == StringTableLoader.GetString(46884))
            return StringTableLoader.GetString(43809);
        if (fieldId == StringTableLoader.GetString(46883) ||
            fieldId == StringTableLoader.GetString(60627))
            return StringTableLoader.GetString(43806);
        if (fieldId == StringTableLoader.GetString(89436) ||
            fieldId == StringTableLoader.GetString(31882))
            return StringTableLoader.GetString(89526);
        if (fieldId == StringTableLoader.GetString(89446))
            return StringTableLoader.GetString(89528);
        if (fieldId == StringTableLoader.GetString(49820))
            return StringTableLoader.GetString(16539);
        if (fieldId == StringTableLoader.GetString(49830))
            return StringTableLoader.GetString(32044);
        if (fieldId == StringTableLoader.GetString(89460))
            return StringTableLoader.GetString(31988);
        if (fieldId == StringTableLoader.GetString(89471))
            return StringTableLoader.GetString(31964);
        if (fieldId == StringTableLoader.GetString(89344))
            return StringTableLoader.GetString(32651);
        if (fieldId == StringTableLoader.GetString(89354))
            return StringTableLoader.GetString(31943);
        if (fieldId == StringTableLoader.GetString(46094))
            return StringTableLoader.GetString(33485);
        if (fieldId == StringTableLoader.GetString(46210))
            return StringTableLoader.GetString(36249);
        if (fieldId == StringTableLoader.GetString(46228))
            return StringTableLoader.GetString(36259);
        if (fieldId == StringTableLoader.GetString(89363))
            return StringTableLoader.GetString(89422);
        if (fieldId == StringTableLoader.GetString(46756))
            return StringTableLoader.GetString(36174);
        if (fieldId == StringTableLoader.GetString(46097) ||
            fieldId == StringTableLoader.GetString(49812))
            return StringTableLoader.GetString(43934);
        return null;
    }
    /// <summary>
    /// Two field codes map straight to column ids; every other field goes through ResolveColumnName
    /// on its code's ID string and can therefore yield null.
    /// </summary>
    protected override string FormatValue(Valraria.Model.MxFieldSchema field)
    {
        if (field.Code.Equals(StringTableLoader.GetString(31882)))
            return StringTableLoader.GetString(89526);
        if (field.Code.Equals(StringTableLoader.GetString(54522)))
            return StringTableLoader.GetString(33485);
        return ResolveColumnName(field.Code.ID.ToString());
    }

    /// <summary>
    /// Six fields are registered on every call; ten more are added only when includeAll is true.
    /// </summary>
    public override void OnBeforeBuild(bool includeAll = false)
    {
        RequireField(StringTableLoader.GetString(31988));
        RequireField(StringTableLoader.GetString(43809));
        RequireField(StringTableLoader.GetString(43806));
        RequireField(StringTableLoader.GetString(89422));
        RequireField(StringTableLoader.GetString(36174));
        RequireField(StringTableLoader.GetString(53088));

        if (!includeAll)
            return;
        RequireField(StringTableLoader.GetString(89526));
        RequireField(StringTableLoader.GetString(16539));
        RequireField(StringTableLoader.GetString(32044));
        RequireField(StringTableLoader.GetString(89528));
        RequireField(StringTableLoader.GetString(33485));
        RequireField(StringTableLoader.GetString(31943));
        RequireField(StringTableLoader.GetString(32651));
        RequireField(StringTableLoader.GetString(36249));
        RequireField(StringTableLoader.GetString(36259));
        RequireField(StringTableLoader.GetString(31964));
    }

    /// <summary>
    /// Codes are checked in order and the first match wins; the casts are unchecked. Both date-time
    /// fields share the same second column, passed to BuildDateTimeRange. Unmatched fields fall
    /// back to the base resolver.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema field, IScope scope)
    {
        if (field.Code.Equals(StringTableLoader.GetString(16879)))
            return CreateKeyBinding((KeySchema)field);
        if (field.Code.Equals(StringTableLoader.GetString(16539)))
            return BuildDateTimeRange((DateTimeSchema)field, RequireColumnName(StringTableLoader.GetString(16539)), RequireColumnName(StringTableLoader.GetString(89382)), scope);
        if (field.Code.Equals(StringTableLoader.GetString(32044)))
            return BuildDateTimeRange((DateTimeSchema)field, RequireColumnName(StringTableLoader.GetString(32044)), RequireColumnName(StringTableLoader.GetString(89382)), scope);
        if (field.Code.Equals(StringTableLoader.GetString(89344)))
            return BuildBooleanWithValue((BooleanSchema)field, scope, false);
        if (field.Code.Equals(StringTableLoader.GetString(31964)))
            return BuildOptionalDuration((DurationSchema)field, scope);
        if (field.Code.Equals(StringTableLoader.GetString(32052)))
            return CreateInteractionSecurityBinding(StringTableLoader.GetString(32052), scope);
        if (field.Code.Equals(StringTableLoader.GetString(16875)))
            return CreateStringBinding((StringSchema)field);
        return base.ResolveFieldType(field, scope);
    }

    /// <summary>
    /// The three columns are passed in the order KeyBinding expects: entity type, id, number.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateKeyBinding(KeySchema schema)
    {
        return new KeyBinding(schema,
            GetOrAddField(StringTableLoader.GetString(31988), true),
            GetOrAddField(StringTableLoader.GetString(28546), true),
            GetOrAddField(StringTableLoader.GetString(28560), true));
    }

    internal StringAccessor CreateStringBinding(StringSchema schema)
    {
        // When the column yields nothing, the accessor supplies an empty string as its default.
        return new StringAccessor(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(89526), true)) { DefaultValue = "" };
    }

    private SecureRecordBase.ColumnBinding CreateInteractionSecurityBinding(string name, IScope scope)
    {
        // The security handler is built from the access context's security and bound under the
        // given name and scope.
        return new SecureRecordBase.SecHandlerBinding(name, new Valraria.Model.Security.InteractionSecHandler(Context.Security), scope);
    }

    /// <summary>
    /// Reads a composite key from three columns and writes it into an MxKey value.
    /// </summary>
    private class KeyBinding : SecureRecordBase.ColumnBinding
    {
        public SecureRecordBase.DataColumn EntityTypeColumn { get; protected set; }
        public SecureRecordBase.DataColumn IdColumn { get; protected set; }
        public SecureRecordBase.DataColumn NumberColumn { get; protected set; }

        public KeyBinding(KeySchema schema, SecureRecordBase.DataColumn entityTypeColumn, SecureRecordBase.DataColumn idColumn, SecureRecordBase.DataColumn numberColumn)
            : base(schema.Code.ID)
        {
            EntityTypeColumn = entityTypeColumn;
            IdColumn = idColumn;
            NumberColumn = numberColumn;
        }

        /// <summary>
        /// The entity type is read with 0 as the fallback. 10 builds an AppointmentKey from the id
        /// string and number, 15 builds a TaskKey from the number alone, and 20 builds a
        /// PhoneLogKey from id and number. Any other type, including the fallback 0, clears the
        /// value. If value is not an MxKey, the as-cast yields null and the TryParse call throws
        /// NullReferenceException.
        /// </summary>
        public override void ReadInto(Func<int, object> reader, IValue value)
        {
            int entityType = SecureRecordBase.DataColumn.ReadInt32(reader, EntityTypeColumn, 0);
            if (entityType == 10)
            {
                var appointmentKey = new AppointmentKey();
                appointmentKey.Assign(SecureRecordBase.DataColumn.ReadString(reader, IdColumn, null), SecureRecordBase.DataColumn.ReadInt32(reader, NumberColumn, 0));
                (value as MxKey).TryParse(appointmentKey);
                return;
            }
            if (entityType == 15)
            {
                var taskKey = new TaskKey();
                taskKey.Assign(SecureRecordBase.DataColumn.ReadInt32(reader, NumberColumn, 0));
                (value as MxKey).TryParse(taskKey);
                return;
            }
            if (entityType == 20)
            {
                var phoneLogKey = new PhoneLogKey();
                phoneLogKey.Assign(SecureRecordBase.DataColumn.ReadString(reader, IdColumn, null), SecureRecordBase.DataColumn.ReadInt32(reader, NumberColumn, 0));
                (value as MxKey).TryParse(phoneLogKey);
                return;
            }
            value.Clear();
        }
    }
}
