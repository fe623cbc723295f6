/*
 * Moves values between database rows and typed model fields, and turns entity-key query clauses
 * into SQL condition text for the enclosing SqlClauseBuilder. Each accessor holds one or more
 * DataColumn references and works only through two delegates: asRow returns the raw object at a
 * column ordinal, and asColumn writes a value at an ordinal. Remap replaces the held columns with
 * what the builder's ResolveFieldReference returns, so it has to run before reads or writes
 * whenever the columns come from another source. EntityKeyClauseWriter gets its columns through
 * FindOrAddField and registers compared values as parameters on that same builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Query;

internal abstract partial class SqlClauseBuilder : SecureRecordBase
{
    public partial class NumericAccessor : ColumnBindingBase
    {
        /// <summary>
        /// Picks the first available source for the column: the field's own value, then
        /// defaultValue, then database null if the column allows it. Failing all three, it throws
        /// FieldSetNullInvalidAccess with the schema code. Example: an empty field with
        /// defaultValue 0.5 writes 0.5, even on a nullable column. An empty field with no default
        /// on a non-nullable column throws.
        /// </summary>
        internal static void WriteNumeric(INumeric value, double? defaultValue, DataColumn column, Action<int, object> asColumn)
        {
            if (ModelHelpers.HasValue(value))
            {
                // The field value is wrapped as a double? and passed through DbValueConverter
                // before it reaches the column. The default below is written as the raw double
                // instead.
                asColumn(column.Ordinal, DbValueConverter.FromNullableDouble(new double?(value.Value)));
                return;
            }

            if (defaultValue.HasValue)
            {
                asColumn(column.Ordinal, defaultValue.Value);
                return;
            }

            if (column.AllowNull)
            {
                asColumn(column.Ordinal, SecureRecordBase.DbNullValue);
                return;
            }

            throw new SqlAccessException(ErrorCode.FieldSetNullInvalidAccess, value.Schema.Code);
        }
    }

    /// <summary>
    /// Binds one string field to one column. Both reads and writes fall back to DefaultValue when
    /// the row or the field has no value.
    /// </summary>
    public class StringAccessor : ColumnBindingBase
    {
        public DataColumn Column { get; protected set; }

        public string DefaultValue { get; set; }

        /// <summary>
        /// Leaves Column unset, and the setter is protected, so a derived type must assign it.
        /// ReadInto, WriteFrom and Remap all dereference it.
        /// </summary>
        protected StringAccessor(string name)
            : base(name)
        {
        }

        public StringAccessor(string name, DataColumn column)
            : base(name)
        {
            Column = column;
        }

        /// <summary>
        /// Takes its binding name from the schema code's ID and does not keep the schema itself.
        /// </summary>
        public StringAccessor(StringSchema schema, DataColumn column)
            : base(schema.Code.ID)
        {
            Column = column;
        }

        public override void ReadInto(Func<int, object> asRow, IValue value)
        {
            ReadStringValue(asRow, Column, DefaultValue, value as IStringValue);
        }

        public override void WriteFrom(Action<int, object> asColumn, IValue value)
        {
            WriteStringValue(value as IStringValue, DefaultValue, Column, asColumn);
        }

        public override void Remap(SqlClauseBuilder command, NamedSource column, Func<string, string> translate)
        {
            Column = command.ResolveFieldReference(column, Column, translate);
        }

        /// <summary>
        /// A non-null raw value is converted with DbValueConverter.ToStringValue. A database null
        /// yields defaultValue when one is set and otherwise clears the field, so the field never
        /// keeps a value from an earlier row.
        /// </summary>
        internal static void ReadStringValue(Func<int, object> asRow, DataColumn column, string defaultValue, IStringValue value)
        {
            var raw = asRow(column.Ordinal);

            if (!SecureRecordBase.IsNullValue(raw))
            {
                value.Value = DbValueConverter.ToStringValue(raw);
            }
            else if (defaultValue != null)
            {
                value.Value = defaultValue;
            }
            else
            {
                value.Clear();
            }
        }

        /// <summary>
        /// Uses the same fallback order as ReadStringValue. Only the non-null conversion differs:
        /// it goes through DbValueConverter.ToTrimmedString.
        /// </summary>
        internal static void ReadAlternateStringValue(Func<int, object> asRow, DataColumn column, string defaultValue, IStringValue value)
        {
            var raw = asRow(column.Ordinal);

            if (!SecureRecordBase.IsNullValue(raw))
            {
                value.Value = DbValueConverter.ToTrimmedString(raw);
            }
            else if (defaultValue != null)
            {
                value.Value = defaultValue;
            }
            else
            {
                value.Clear();
            }
        }

        /// <summary>
        /// Uses the same precedence as NumericAccessor.WriteNumeric: the field value, then the
        /// default, then database null if the column allows it. Otherwise it throws an exception
        /// carrying the schema code.
        /// </summary>
        public static void WriteStringValue(IStringValue value, string defaultValue, DataColumn column, Action<int, object> asColumn)
        {
            if (ModelHelpers.HasValue(value))
            {
                asColumn(column.Ordinal, value.Value);
            }
            else if (defaultValue != null)
            {
                asColumn(column.Ordinal, defaultValue);
            }
            else if (column.AllowNull)
            {
                asColumn(column.Ordinal, SecureRecordBase.DbNullValue);
            }
            else
            {
                throw new SqlAccessException(ErrorCode.FieldSetNullInvalidAccess, value.Schema.Code);
            }
        }
    }

    /// <summary>
    /// Spreads one entity key over three columns (entity type, id and number) and rebuilds the key
    /// from them.
    /// </summary>
    internal class EntityKeyFieldMapping : ColumnBindingBase
    {
        public DataColumn EntityTypeColumn2;
        public DataColumn IdColumn2;
        public DataColumn NumberColumn2;

        public EntityKeyFieldMapping(MxFieldSchema schema, DataColumn entityTypeColumn, DataColumn idColumn, DataColumn numberColumn)
            : base(schema.Code.ID)
        {
            EntityTypeColumn2 = entityTypeColumn;
            IdColumn2 = idColumn;
            NumberColumn2 = numberColumn;
        }

        public EntityKeyFieldMapping(string name, DataColumn entityTypeColumn, DataColumn idColumn, DataColumn numberColumn)
            : base(name)
        {
            EntityTypeColumn2 = entityTypeColumn;
            IdColumn2 = idColumn;
            NumberColumn2 = numberColumn;
        }

        public override void ReadInto(Func<int, object> asRow, IValue value)
        {
            var info = value as MxEntityKey;
            // The id column alone decides whether a key is present. A null or empty id clears the
            // target, whatever the other two columns hold.
            var id = DataColumn.ToStringOrDefault(asRow(IdColumn2.Ordinal), null);

            if (!string.IsNullOrEmpty(id))
            {
                // Missing entity type or number values become 0 through the default passed to
                // ToInt32Value.
                var entityType = DataColumn.ToInt32Value(asRow(EntityTypeColumn2.Ordinal), 0);
                var number = DataColumn.ToInt32Value(asRow(NumberColumn2.Ordinal), 0);

                // Where is lazy, so Assign runs on the candidates in ModelHelpers.Keys, in order,
                // only until one returns true. Candidates that are not MxEntityKeyBase are
                // skipped. If the match is not an MxEntityKey, the cast gives null and the raw
                // parts are assigned to info instead.
                var none = ModelHelpers.Keys.Where(key =>
                {
                    var v = key as MxEntityKeyBase;
                    if (null == v) return false;

                    return v.Assign((EntityType)entityType, id, number);
                }).FirstOrDefault() as MxEntityKey;

                if (none != null)
                {
                    info.Assign(none);
                }
                else
                {
                    info.Assign((EntityType)entityType, id, number);
                }
            }
            else
            {
                info.Clear();
            }
        }

        public override void WriteFrom(Action<int, object> asColumn, IValue value)
        {
            var id = value as MxEntityKey;

            // A key is written only when all three parts are present. A partial or empty key
            // leaves all three columns untouched rather than writing nulls.
            if (id.HasEntityType && id.HasId && id.HasNumber)
            {
                DataColumn.SetIntColumn((int)id.EntityType, EntityTypeColumn2, asColumn);
                DataColumn.SetStringColumn(id.Id, IdColumn2, asColumn);
                DataColumn.SetIntColumn(id.Number, NumberColumn2, asColumn);
            }
        }

        public override void Remap(SqlClauseBuilder command, NamedSource column, Func<string, string> translate = null)
        {
            EntityTypeColumn2 = command.ResolveFieldReference(column, EntityTypeColumn2, translate);
            IdColumn2 = command.ResolveFieldReference(column, IdColumn2, translate);
            NumberColumn2 = command.ResolveFieldReference(column, NumberColumn2, translate);
        }
    }

    internal class ReadOnlyTargetMapping : BindingCollection
    {
        bool readOnly;

        public ReadOnlyTargetMapping(NotificationTargetSchema schema)
            : base(schema.Code.ID)
        {
        }

        /// <summary>
        /// Once ReadOnly is true, this returns without touching any column. With ReadOnly false it
        /// throws NotImplementedException, so owners must set ReadOnly before any write pass
        /// reaches this mapping.
        /// </summary>
        public override void WriteFrom(Action<int, object> asColumn, IValue value)
        {
            if (readOnly)
            {
                return;
            }

            throw new NotImplementedException(StringTableLoader.GetString(188005));
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }
    }

    internal class EnumTargetMapping : BindingCollection
    {
        bool readOnly;

        public EnumTargetMapping(NotificationTargetEnumSchema schema)
            : base(schema.Code.ID)
        {
        }

        /// <summary>
        /// Each row creates a new NotificationTargetObject from the field's schema, fills it
        /// through the base collection's bindings and appends it. Reading n rows into the same
        /// field therefore adds n objects rather than replacing one.
        /// </summary>
        public override void ReadInto(Func<int, object> asRow, IValue value)
        {
            var ntv = value as NotificationTargetEnumField;
            var nte = ntv.Schema.CreateObject<NotificationTargetObject>();

            base.ReadInto(asRow, nte);
            ntv.Add(nte);
        }

        /// <summary>
        /// Follows the same write rule as ReadOnlyTargetMapping: a no-op when ReadOnly is true,
        /// otherwise NotImplementedException.
        /// </summary>
        public override void WriteFrom(Action<int, object> asColumn, IValue value)
        {
            if (readOnly)
            {
                return;
            }

            throw new NotImplementedException(StringTableLoader.GetString(187916));
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }
    }

    internal class XmlAccessor : ColumnBinding
    {
        public DataColumn Column { get; protected set; }

        public XmlAccessor(string name, DataColumn column)
            : base(name)
        {
            Column = column;
        }

        public override void ReadInto(Func<int, object> asRow, IValue value)
        {
            // Null and empty strings are treated alike and clear the field. Anything else is
            // parsed through XmlSchema.StringToXml.
            var x = DataColumn.ToStringOrDefault(asRow(Column.Ordinal), null);

            if (!string.IsNullOrEmpty(x))
            {
                (value as Xml).Value = XmlSchema.StringToXml(x);
            }
            else
            {
                value.Clear();
            }
        }

        public override void WriteFrom(Action<int, object> asColumn, IValue value)
        {
            var x = value as Xml;

            // An empty field is written as database null only when the column allows null. On a
            // non-nullable column, nothing is written for it.
            if (x.HasValue)
            {
                asColumn(Column.Ordinal, DataColumn.BoxStringOrNull(XmlSchema.XmlToString(x.Value), Column));
            }
            else if (Column.AllowNull)
            {
                SecureRecordBase.SetNull(Column, asColumn);
            }
        }

        public override void Remap(SqlClauseBuilder command, NamedSource column, Func<string, string> translate = null)
        {
            Column = command.ResolveFieldReference(column, Column, translate);
        }
    }

    internal class Int64KeyAccessor<TValue> : ColumnBinding where TValue : MxInt64KeyBase
    {
        public DataColumn Column
        {
            get;
            protected set;
        }

        public Int64KeyAccessor(string name, DataColumn column)
            : base(name)
        {
            Column = column;
        }

        /// <summary>
        /// There is no null or zero check here, unlike in Int32KeyAccessor. Whatever ToInt64Value
        /// returns, with null as its fallback, goes straight to Assign.
        /// </summary>
        public override void ReadInto(Func<int, object> asRow, IValue value)
        {
            (value as TValue).Assign(DataColumn.ToInt64Value(asRow(Column.Ordinal), null));
        }

        public override void WriteFrom(Action<int, object> asColumn, IValue value)
        {
            // The key's Id is written as it stands, with no HasValue check.
            DataColumn.SetLongColumn((value as TValue).Id, Column, asColumn);
        }

        public override void Remap(SqlClauseBuilder command, NamedSource column, Func<string, string> translate = null)
        {
            Column = command.ResolveFieldReference(column, Column, translate);
        }
    }

    /// <summary>
    /// Reads an Int32 key, optionally with a revision from a second column, and writes only the id
    /// back.
    /// </summary>
    internal class Int32KeyAccessor<TValueKey> : ColumnBindingBase where TValueKey : MxInt32KeyBase
    {
        public DataColumn Column
        {
            get;
            protected set;
        }

        /// <summary>
        /// Lets a database null be read even when the column itself does not allow null. On writes,
        /// it alone decides whether an empty key becomes database null.
        /// </summary>
        public bool Nullable
        {
            get;
            set;
        }

        public DataColumn ColumnRevision
        {
            get;
            protected set;
        }

        public Int32KeyAccessor(MxInt32KeySchema schema, DataColumn column, DataColumn revision = null)
            : base(schema.Code.ID)
        {
            Column = column;
            Nullable = schema.Nullable;
            ColumnRevision = revision;
        }

        public Int32KeyAccessor(string name, DataColumn column, bool nullable = false)
            : base(name)
        {
            Column = column;
            Nullable = nullable;
            ColumnRevision = null;
        }

        /// <summary>
        /// A database null throws MxInvalidCastException only when neither Column.AllowNull nor
        /// Nullable permits it; otherwise it clears the key. A non-null id of 0 also clears the
        /// key.
        /// </summary>
        public override void ReadInto(Func<int, object> asRow, IValue value)
        {
            var v = asRow(Column.Ordinal);

            if (SecureRecordBase.IsNullValue(v))
            {
                if (!Column.AllowNull && !Nullable)
                {
                    throw new MxInvalidCastException(v, StringTableLoader.GetString(48800),
                        string.Format(StringTableLoader.GetString(141896), Column.ToString()));
                }

                value.Clear();
            }
            else
            {
                var id = DataColumn.ToInt32Value(v, null);
                // The revision column is read only when one was supplied. Without it, revision is
                // 0 and the plain Assign path is taken. Example: id 42 with revision 3 calls
                // AssignRev(42, 3), id 42 with revision 0 calls Assign(42), and id 0 clears the
                // key whatever the revision.
                var revision = ColumnRevision == null ? 0 : DataColumn.ReadInt32(asRow, ColumnRevision, 1);

                if (id != 0)
                {
                    if (revision != 0)
                    {
                        (value as TValueKey).AssignRev(id, revision);
                    }
                    else
                    {
                        (value as TValueKey).Assign(id);
                    }
                }
                else
                {
                    value.Clear();
                }
            }
        }

        /// <summary>
        /// ColumnRevision is never written. An empty key on a non-Nullable accessor writes nothing,
        /// even if Column.AllowNull is true.
        /// </summary>
        public override void WriteFrom(Action<int, object> asColumn, IValue value)
        {
            if (value.HasValue)
            {
                DataColumn.SetIntColumn((value as TValueKey).Id, Column, asColumn);
            }
            else if (Nullable)
            {
                SecureRecordBase.SetNull(Column, asColumn);
            }
        }

        public override void Remap(SqlClauseBuilder command, NamedSource column, Func<string, string> translate = null)
        {
            Column = command.ResolveFieldReference(column, Column, translate);
        }
    }

    /// <summary>
    /// Builds SQL condition text for MxEntityKeyClause values. Any of the three columns may be
    /// null, and a null column is left out of the conditions. Only the four-argument constructor
    /// can set EntityTypeColumn.
    /// </summary>
    public class EntityKeyClauseWriter
    {
        public DataColumn EntityTypeColumn
        {
            get;
            protected set;
        }

        public DataColumn IdColumn
        {
            get;
            protected set;
        }

        public DataColumn NumberColumn
        {
            get;
            protected set;
        }

        /// <summary>
        /// When set, this supplies the value compared with IdColumn in place of item.Id. It also
        /// bypasses the suffix check in BuildKeyCondition.
        /// </summary>
        public Func<MxEntityKey, object> GetId
        {
            get;
            set;
        }

        protected SqlClauseBuilder owner;

        public EntityKeyClauseWriter(SqlClauseBuilder instance)
        {
            owner = instance;
            EntityTypeColumn = null;

            // FindOrAddField may add these columns to the owner's field list, so constructing the
            // writer can change the owner.
            IdColumn = owner.FindOrAddField(StringTableLoader.GetString(46884));
            NumberColumn = owner.FindOrAddField(StringTableLoader.GetString(46883));
        }

        public EntityKeyClauseWriter(SqlClauseBuilder instance, string idColumn, string numberColumn)
        {
            owner = instance;
            EntityTypeColumn = null;

            // A null or empty name leaves that column null instead of asking the owner for it.
            IdColumn = string.IsNullOrEmpty(idColumn) ? null : owner.FindOrAddField(idColumn);
            NumberColumn = string.IsNullOrEmpty(numberColumn) ? null : owner.FindOrAddField(numberColumn);
        }

        public EntityKeyClauseWriter(SqlClauseBuilder instance, DataColumn idColumn, DataColumn numberColumn)
        {
            owner = instance;
            EntityTypeColumn = null;
            IdColumn = idColumn;
            NumberColumn = numberColumn;
        }

        public EntityKeyClauseWriter(SqlClauseBuilder instance, string entityTypeColumn, string idColumn, string numberColumn)
        {
            owner = instance;
            EntityTypeColumn = string.IsNullOrEmpty(entityTypeColumn) ? null : owner.FindOrAddField(entityTypeColumn);
            IdColumn = string.IsNullOrEmpty(idColumn) ? null : owner.FindOrAddField(idColumn);
            NumberColumn = string.IsNullOrEmpty(numberColumn) ? null : owner.FindOrAddField(numberColumn);
        }

        public string BuildWhere(MxEntityKeyClause clause)
        {
            // 1024 is only the initial StringBuilder capacity; longer clauses grow it.
            var sb = new StringBuilder(1024);
            AppendClause(sb, clause);
            return sb.ToString();
        }

        public string BuildKeyList(IEnumerable<MxEntityKey> keys)
        {
            // Joins one condition per key with the same separator AppendClause uses for value
            // lists. It keeps the number comparison and never uses binary packing. Keys that yield
            // no condition are dropped by EnumerateClauses.
            return SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(32897), EnumerateClauses(keys, false, false));
        }

        public virtual void AppendClause(StringBuilder sb, MxEntityKeyClause clause)
        {
            // inactive is set when the operator starts with a particular prefix string. It selects
            // the empty-clause form below and is passed to AppendJoinedClauses for the value list.
            var inactive = clause.OP.StartsWith(StringTableLoader.GetString(34670));

            if (clause.HasValue)
            {
                // Large lists switch to the packed binary parameter, but only when the owner has
                // ExpandScope set, the item count exceeds clause.Optimize and the clause does not
                // also match null. Example: with Optimize at 10, eleven keys take the binary path
                // and ten keys take the joined form.
                if (owner.ExpandScope && clause.Items.Count > clause.Optimize && !clause.OrNull)
                {
                    // OrRelated is passed as excludeNumber and Parent as numberOnly, both here and
                    // in the joined form below.
                    sb.Append(BuildBinaryKeyClause(clause.Items, clause.OrRelated, clause.Parent));
                    return;
                }

                // If AppendJoinedClauses returns false, the clause fails with QueryNullValue.
                if (!owner.AppendJoinedClauses(sb, StringTableLoader.GetString(32897), inactive, EnumerateClauses(clause.Items, clause.OrRelated, clause.Parent)))
                {
                    throw new SqlFieldQueryException(ErrorCode.QueryNullValue, clause);
                }
            }
            else if (inactive)
            {
                // A clause with no values compares IdColumn alone, so IdColumn must be set. Each
                // branch rejects one specific operator as NotSupportedValue before writing its
                // form.
                if (clause.OP == StringTableLoader.GetString(18253))
                {
                    throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, clause);
                }

                sb.AppendFormat(StringTableLoader.GetString(187956), IdColumn.Name);
            }
            else
            {
                if (clause.OP == StringTableLoader.GetString(18249))
                {
                    throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, clause);
                }

                sb.AppendFormat(StringTableLoader.GetString(141939), IdColumn.Name);
            }
        }

        /// <summary>
        /// This is lazy: BuildKeyCondition, and so each AddFieldParameter call, runs only as the
        /// consumer iterates. Null conditions are skipped.
        /// </summary>
        protected IEnumerable<string> EnumerateClauses(IEnumerable<MxEntityKey> items, bool excludeNumber, bool numberOnly)
        {
            foreach (var item in items)
            {
                var v = BuildKeyCondition(item, excludeNumber, numberOnly);

                if (v != null)
                {
                    yield return v;
                }
            }
        }

        /// <summary>
        /// A key with no parts at all falls back to the same id-column form that AppendClause
        /// writes for an empty clause. If there is no IdColumn, it returns null.
        /// </summary>
        protected virtual string BuildKeyCondition(MxEntityKey item, bool excludeNumber, bool numberOnly)
        {
            if (!item.HasEntityType && !item.HasId && !item.HasNumber)
            {
                if (IdColumn != null)
                {
                    return string.Format(StringTableLoader.GetString(141939), IdColumn.Name);
                }

                return null;
            }

            // Collects one comparison for each present part whose column exists, registering each
            // value as an owner parameter, and joins them with one separator. Example: a key with
            // type, id and number, and all three columns set, yields three comparisons. With
            // NumberColumn null, the same key yields two.
            var list = new List<string>();

            if (EntityTypeColumn != null)
            {
                if (item.HasEntityType)
                {
                    list.Add(string.Format(StringTableLoader.GetString(93424), EntityTypeColumn.Name, owner.AddFieldParameter(EntityTypeColumn, (int)item.EntityType, null)));
                }
            }

            if (IdColumn != null && item.HasId)
            {
                if (GetId == null)
                {
                    // An id ending in a particular suffix string uses a different comparison
                    // format from the plain one.
                    if (item.Id.EndsWith(StringTableLoader.GetString(34760)))
                    {
                        list.Add(string.Format(StringTableLoader.GetString(142213), IdColumn.Name, owner.AddFieldParameter(IdColumn, item.Id, null)));
                    }
                    else
                    {
                        list.Add(string.Format(StringTableLoader.GetString(93424), IdColumn.Name, owner.AddFieldParameter(IdColumn, item.Id, null)));
                    }
                }
                else
                {
                    list.Add(string.Format(StringTableLoader.GetString(93424), IdColumn.Name, owner.AddFieldParameter(IdColumn, GetId(item), null)));
                }
            }

            if (NumberColumn != null && item.HasNumber && !excludeNumber)
            {
                // numberOnly formats a condition from the column name alone and adds no parameter
                // for the number.
                if (numberOnly)
                {
                    list.Add(string.Format(StringTableLoader.GetString(92465), NumberColumn.Name));
                }
                else
                {
                    list.Add(string.Format(StringTableLoader.GetString(93424), NumberColumn.Name, owner.AddFieldParameter(NumberColumn, item.Number, null)));
                }
            }

            if (list.Count > 0)
            {
                return SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(34658), list);
            }

            // A key whose present parts all lack columns leaves the list empty. If it has an
            // entity type, it still gets the id-column fallback; otherwise it returns null and
            // EnumerateClauses drops it.
            if (item.HasEntityType && IdColumn != null)
            {
                return string.Format(StringTableLoader.GetString(141939), IdColumn.Name);
            }

            return null;
        }

        /// <summary>
        /// Packs the keys into one binary parameter and returns a condition that refers to it
        /// through the owner's default text. As side effects, it sets the owner's header and footer
        /// SQL.
        /// </summary>
        internal string BuildBinaryKeyClause(List<MxEntityKey> value, bool excludeNumber, bool numberOnly)
        {
            var ct = owner.GetDefaultText();

            owner.SetHeaderSql(string.Format(StringTableLoader.GetString(187852), ct));

            var position = 0;
            // Each key takes 26 bytes: 24 from the id and 2 from the number. Slots are filled only
            // for keys that have a value.
            var buffer = new byte[value.Count * 26];

            foreach (var item in value)
            {
                if (ModelHelpers.HasValue(item))
                {
                    for (var index = 0; index < 24; index++)
                    {
                        // Each id char is cast to byte, keeping its low 8 bits. Ids longer than 24
                        // chars are cut, and shorter ones are padded with zeros. Example: id "AB"
                        // gives 65, 66 and then 22 zero bytes.
                        buffer[position++] = index < item.Id.Length ? (byte)item.Id[index] : (byte)0;
                    }

                    // The number is stored low byte first, and only its low 16 bits are kept.
                    // Example: 258 gives byte 2, then byte 1.
                    buffer[position++] = (byte)item.Number;
                    buffer[position++] = (byte)(item.Number >> 8);
                }
            }

            owner.AddTypedParameter(System.Data.SqlDbType.Binary, buffer,
                string.Format(StringTableLoader.GetString(187429), ct));
            owner.SetFooterSql(string.Format(StringTableLoader.GetString(187438), ct));

            // The returned form depends on how much of the key the condition must match. It
            // matches the id only when numbers are excluded or there is no NumberColumn, uses the
            // numberOnly form when that is set, and otherwise matches id and number together.
            if (excludeNumber || NumberColumn == null)
            {
                return string.Format(StringTableLoader.GetString(187454), ct, IdColumn.Name);
            }

            if (numberOnly)
            {
                return string.Format(StringTableLoader.GetString(185156), ct, IdColumn.Name, NumberColumn.Name);
            }

            return string.Format(StringTableLoader.GetString(185046), ct, IdColumn.Name, NumberColumn.Name);
        }
    }
}
