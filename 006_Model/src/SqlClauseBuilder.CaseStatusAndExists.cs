/*
 * Nested types of SqlClauseBuilder move single field values between model objects and row slots,
 * and turn query clauses into SQL text. Each column-binding class holds a DataColumn: ReadInto
 * reads the slot at its ordinal through a get callback, WriteFrom writes it through a set
 * callback, and Remap swaps the column for the one ResolveFieldReference returns for another
 * source. CaseStatusGroupKeyBuilder expands group keys into status ids and emits a parameterised
 * list predicate, reporting failures through LastErrorCode and a null result. ExistsClauseBuilder
 * pairs two builders' column specs by position and writes a subquery of the second builder joined
 * on those pairs.
 */
#pragma warning disable IDE0006
#pragma warning disable CS0618
#pragma warning disable CS1591
using System.Collections.Generic;
using System.Linq;
using Valraria.Model;

internal abstract partial class SqlClauseBuilder : SecureRecordBase
{
    //- StringEnumField
    public partial class StringEnumClause2 : ColumnBindingBase
    {
        /// <summary>
        /// With no value, a nullable schema gets DBNull and any other schema throws. With a value,
        /// each key in the field is written as an int to the same ordinal, so set is called once
        /// per key and the set callback decides how several calls combine.
        /// </summary>
        public void WriteStringEnum(System.Action<int, object> set, StringEnumField field)
        {
            var v = field.HasValue;
            if (!v)
            {
                if (field.Schema.Nullable)
                    set(column.Ordinal, System.DBNull.Value);
                else
                    throw new SqlAccessException(ErrorCode.FieldSetNullInvalidAccess, field.Schema.Code);
            }
            else
            {
                var singleSelect = field.Schema.SingleSelect;
                // For a schema that is not single-select, DBNull goes to the ordinal before any
                // key is written, so a multi-select write always starts with a null call.
                if (!singleSelect)
                    set(column.Ordinal, System.DBNull.Value);
                foreach (StringItemKey k in field)
                {
                    // A key without a value stops the write with MxValueException; keys already
                    // sent through set stay sent.
                    if (!k.HasValue)
                        throw new MxValueException(field.Schema, k.Value, ErrorCode.NotSupportedValue);
                    set(column.Ordinal, System.Convert.ToInt32(k.Value));
                }
            }
        }
        /// <summary>
        /// Replaces the bound column with the one ResolveFieldReference finds in the given source,
        /// optionally renamed; later reads and writes use the new ordinal.
        /// </summary>
        public override void Remap(SqlClauseBuilder builder, NamedSource source, System.Func<string, string> rename = null)
        {
            column = builder.ResolveFieldReference(source, column, rename);
        }
    }
    //- HyperlinkField
    public class HyperlinkClause : ColumnBindingBase
    {
        /// <summary>
        /// Substitute used when the field or the row slot is empty; null means no substitute.
        /// </summary>
        private string defaultValue;
        protected DataColumn column;
        //- property
        public DataColumn Column
        {
            get { return column; }
        }
        //- property
        public string DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }
        /// <summary>
        /// Only the schema's code id reaches the base; the schema itself is not kept, so
        /// nullability is read from the field's own schema at read and write time.
        /// </summary>
        public HyperlinkClause(HyperlinkSchema schema, DataColumn builder) : base(schema.Code.ID)
        {
            column = builder;
        }
        /// <summary>
        /// Forwards to ReadHyperlink; a value that is not an IHyperlink arrives as null and fails
        /// at its first member access.
        /// </summary>
        public override void ReadInto(System.Func<int, object> get, IValue value)
        {
            ReadHyperlink(get, DefaultValue, column, value as IHyperlink);
        }
        public override void WriteFrom(System.Action<int, object> set, IValue value)
        {
            WriteHyperlink(value as IHyperlink, DefaultValue, column.Ordinal, set);
        }
        public override void Remap(SqlClauseBuilder builder, NamedSource source, System.Func<string, string> rename)
        {
            column = builder.ResolveFieldReference(source, column, rename);
        }
        /// <summary>
        /// Order on an empty field: the default value wins over nullability, then DBNull if the
        /// schema is nullable, else SqlAccessException with the schema code. The read path checks
        /// nullability first, so a nullable field with a default writes the default but reads back
        /// a DB null as cleared.
        /// </summary>
        public void WriteHyperlink(IHyperlink field, string defValue, int ordinal, System.Action<int, object> set)
        {
            if (field.HasValue)
            {
                set(ordinal, field.Value);
            }
            else
            {
                if (defValue != null)
                {
                    set(ordinal, defValue);
                }
                else if (field.Schema.Nullable)
                    set(ordinal, System.DBNull.Value);
                else
                    throw new SqlAccessException(ErrorCode.FieldSetNullInvalidAccess, field.Schema.Code);
            }
        }
        /// <summary>
        /// A non-null slot is converted with DbValueConverter.ToStringValue and stored.
        /// </summary>
        internal static void ReadHyperlink(System.Func<int, object> get, string defValue, DataColumn builder, IHyperlink value)
        {
            object o = get(builder.Ordinal);
            if (!DbValueConverter.IsDbNull(o))
            {
                value.Value = DbValueConverter.ToStringValue(o);
            }
            else
            {
                // For a null slot, clearing comes before the default: a nullable field with
                // defValue "x" is cleared, a non-nullable one gets "x", and one with no default
                // throws FieldGetNullInvalidAccess.
                if (value.Schema.Nullable)
                    value.Clear();
                else if (defValue != null)
                    value.Value = defValue;
                else
                    throw new SqlAccessException(ErrorCode.FieldGetNullInvalidAccess, value.Schema.Code);
            }
        }
    }
    //- RefIntegerField
    public class RefIntegerClause : ColumnBindingBase
    {
        //- property
        public DataColumn Column { get; protected set; }
        //- property
        public int? DefaultValue { get; set; }
        //- property
        public RefIntegerSchema Schema { get; protected set; }
        /// <summary>
        /// Keeps the schema, unlike the hyperlink binding, and binds the column the slot is read
        /// from and written to.
        /// </summary>
        public RefIntegerClause(RefIntegerSchema schema, DataColumn builder) : base(schema.Code.ID)
        {
            Schema = schema;
            Column = builder;
        }
        public override void ReadInto(System.Func<int, object> get, IValue value)
        {
            ReadRefInteger(get, Column, DefaultValue, value as RefIntegerField);
        }
        public override void WriteFrom(System.Action<int, object> set, IValue value)
        {
            WriteRefInteger(value as RefIntegerField, DefaultValue, Column, set);
        }
        /// <summary>
        /// Reads the slot and converts it with DataColumn.ToInt32Value; on DBNull the field is
        /// cleared if its schema is nullable, set to the default if one exists, or else an
        /// MxInvalidCastException is thrown.
        /// </summary>
        public static void ReadRefInteger(System.Func<int, object> get, DataColumn builder, int? defValue, RefIntegerField value)
        {
            object o = get(builder.Ordinal);
            // Only the DBNull.Value singleton counts as null here; the other readers in this file
            // ask DbValueConverter.IsDbNull instead.
            if (!System.DBNull.Value.Equals(o))
            {
                value.Value = DataColumn.ToInt32Value(o, null);
            }
            else
            {
                if (value.Schema.Nullable)
                    value.Clear();
                else if (defValue != null)
                    value.Value = defValue.Value;
                else
                    throw new MxInvalidCastException(o, StringTableLoader.GetString(116713), null);
            }
        }
        /// <summary>
        /// Writing decides nullability from the column's AllowNull, not from the schema as reading
        /// does. Order on an empty field: default, then DbNullValue if the column allows null, else
        /// MxInvalidCastException. Values go through BoxIntForColumn so the boxed type follows the
        /// column.
        /// </summary>
        public static void WriteRefInteger(RefIntegerField field, int? defValue, DataColumn builder, System.Action<int, object> set)
        {
            if (!field.HasValue)
            {
                if (defValue != null)
                    set(builder.Ordinal, DataColumn.BoxIntForColumn(defValue.Value, builder));
                else if (builder.AllowNull)
                {
                    set(builder.Ordinal, DbNullValue);
                }
                else
                    throw new MxInvalidCastException(field);
            }
            else
            {
                set(builder.Ordinal, DataColumn.BoxIntForColumn(field.Value, builder));
            }
        }
        /// <summary>
        /// Same column swap as the other bindings, assigned through the protected setter.
        /// </summary>
        public override void Remap(SqlClauseBuilder builder, NamedSource source, System.Func<string, string> rename = null)
        {
            Column = builder.ResolveFieldReference(source, Column, rename);
        }
    }
    //- IntegerField - int
    public class ColumnValueWriter : ColumnBindingBase
    {
        //- property
        public DataColumn Column { get; protected set; }
        //- property
        public int? DefaultValue { get; set; }
        /// <summary>
        /// The schema only supplies the code id passed to the base; it is not stored.
        /// </summary>
        public ColumnValueWriter(IntegerSchema schema, DataColumn builder)
            : base(schema.Code.ID)
        {
            Column = builder;
        }
        public override void ReadInto(System.Func<int, object> get, IValue value)
        {
            ReadInteger(get, Column, DefaultValue, value as IIntegerValue);
        }
        public override void WriteFrom(System.Action<int, object> set, IValue value)
        {
            WriteInteger(value as IIntegerValue, DefaultValue, Column, set);
        }
        public override void Remap(SqlClauseBuilder builder, NamedSource source, System.Func<string, string> rename = null)
        {
            Column = builder.ResolveFieldReference(source, Column, rename);
        }
        /// <summary>
        /// Never throws on a null slot: the default is used if present, otherwise the value is
        /// cleared, whatever the schema says about nullability.
        /// </summary>
        internal static void ReadInteger(System.Func<int, object> get, DataColumn builder, int? defValue, IIntegerValue value)
        {
            object o = get(builder.Ordinal);
            if (!DbValueConverter.IsDbNull(o))
            {
                value.Value = DataColumn.ToInt32Value(o, null);
            }
            else
            {
                // Example: with DefaultValue 0, a DB null reads back as 0 rather than as an empty
                // field.
                if (defValue != null)
                    value.Value = defValue.Value;
                else
                    value.Clear();
            }
        }
        /// <summary>
        /// Emptiness is tested with ModelHelpers.HasValue on the field. Order on an empty field:
        /// default, then DbNullValue if the column allows null, else SqlAccessException with the
        /// schema code.
        /// </summary>
        internal static void WriteInteger(IIntegerValue field, int? defValue, DataColumn builder, System.Action<int, object> set)
        {
            if (!ModelHelpers.HasValue(field))
            {
                if (defValue != null)
                    set(builder.Ordinal, DataColumn.BoxIntForColumn(defValue.Value, builder));
                else if (builder.AllowNull)
                {
                    set(builder.Ordinal, DbNullValue);
                }
                else
                    throw new SqlAccessException(ErrorCode.FieldSetNullInvalidAccess, field.Schema.Code);
            }
            else
            {
                set(builder.Ordinal, DataColumn.BoxIntForColumn(field.Value, builder));
            }
        }
        /// <summary>
        /// Writes a fixed int without a field, boxed for the column like the other integer writes.
        /// </summary>
        internal static void WriteConstant(int value, DataColumn builder, System.Action<int, object> set)
        {
            set(builder.Ordinal, DataColumn.BoxIntForColumn(value, builder));
        }
    }
    /// <summary>
    /// Binds a key of type T, a SalesStageKey, to an int column; Nullable controls whether a null
    /// slot clears the key on read and whether an empty key writes null.
    /// </summary>
    internal class EntityKeyMapper<T> : ColumnBindingBase
    where T : SalesStageKey
    {
        public bool Nullable { get; set; }
        public DataColumn Column { get; protected set; }
        public EntityKeyMapper(string name, DataColumn builder, bool nullable = false) : base(name)
        {
            Column = builder;
            Nullable = nullable;
        }
        /// <summary>
        /// A null slot clears the value when Nullable is set and otherwise throws
        /// MxInvalidCastException naming the column.
        /// </summary>
        public override void ReadInto(System.Func<int, object> get, IValue value)
        {
            object o = get(Column.Ordinal);
            if (IsNullValue(o))
            {
                if (Nullable)
                    value.Clear();
                else
                    throw new MxInvalidCastException(o, StringTableLoader.GetString(48800), string.Format(StringTableLoader.GetString(141896), Column.ToString()));
            }
            else
            {
                var key = value as T;
                var id = DataColumn.ToInt32Value(o, null);
                // An id of 0 is treated as no key and clears it; any other id is assigned as its
                // decimal text, so slot value 42 becomes Id "42".
                if (id != 0)
                    ((MxEntityKey)key).Assign(id.ToString(), 0);
                else
                    ((MxValue)key).Clear();
            }
        }
        /// <summary>
        /// The key's Id must parse as an int or int.Parse throws. An empty value with Nullable
        /// false writes nothing, so the slot keeps what it had.
        /// </summary>
        public override void WriteFrom(System.Action<int, object> set, IValue value)
        {
            if (value.HasValue)
            {
                DataColumn.SetIntColumn(int.Parse((value as T).Id), Column, set);
            }
            else if (Nullable)
                SetNull(Column, set);
        }
        public override void Remap(SqlClauseBuilder builder, NamedSource source, System.Func<string, string> rename = null)
        {
            Column = builder.ResolveFieldReference(source, Column, rename);
        }
    }
    /// <summary>
    /// Builds predicates on a status column from case-status group keys by expanding each group
    /// into its status ids.
    /// </summary>
    internal class CaseStatusGroupKeyBuilder : ClauseBase<Valraria.Model.Query.CaseStatusGroupKeyClause, CaseStatusGroupKey>
    {
        //- property
        public CaseStatusGroupKeyEnumSchema Schema { get; protected set; }
        /// <summary>
        /// The column comes from the field matched to the schema's CSSchema; if none is found the
        /// constructor returns early and ColumnName, ColumnDbType and ColumnNullable keep their
        /// defaults.
        /// </summary>
        public CaseStatusGroupKeyBuilder(SqlClauseBuilder columns, CaseStatusGroupKeyEnumSchema schema) : base(columns)
        {
            Schema = schema;
            var p = SqlValueFormatter.FindFieldBySchema(Schema.CSSchema);
            if (p == null) return;
            ColumnName = p.Name;
            ColumnDbType = p.DbType;
            ColumnNullable = p.AllowNull;
        }
        /// <summary>
        /// Three operator groups are handled; failures set LastErrorCode to QueryInvalidSyntax and
        /// return null rather than throw.
        /// </summary>
        public override string GetClause(Valraria.Model.Query.CaseStatusGroupKeyClause clause)
        {
            string query = null;
            // The first pair of operators takes one value or none: an empty clause, or a single
            // empty value, goes through GetEmptyClause, and more than one value is a syntax error.
            if (ModelHelpers.SysString.Equals(clause.OP, new string[] { StringTableLoader.GetString(18245), StringTableLoader.GetString(18241) }))
            {
                if (clause.Count == 1)
                {
                    if (HasValue(clause.Value))
                        query = BuildComparison(clause.OP, clause.Value, clause);
                    else
                        query = GetEmptyClause(clause.OP, clause);
                }
                else if (clause.Count == 0)
                    query = GetEmptyClause(clause.OP, clause);
                else
                    LastErrorCode = ErrorCode.QueryInvalidSyntax;
            }
            else if (ModelHelpers.SysString.Equals(clause.OP, new string[] { StringTableLoader.GetString(18253), StringTableLoader.GetString(18249) }))
            {
                // The second pair of operators needs at least one item; an empty item list is a
                // syntax error.
                if (clause.Count > 0)
                {
                    // When any item has no value, the list text is passed through
                    // JoinWithSeparatorParams with a separator chosen by whether
                    // ClauseVisitor.HasPrefix matches the operator; otherwise the list text is
                    // returned as built.
                    if (clause.Items.Any(IsNonNullKey))
                    {
                        var s = BuildInList(clause.OP, clause.Items, clause);
                        if (s == null)
                            LastErrorCode = ErrorCode.QueryInvalidSyntax;
                        else
                            query = JoinWithSeparatorParams(ClauseVisitor.HasPrefix(clause.OP) ? StringTableLoader.GetString(34658) : StringTableLoader.GetString(32897), false, s, null);
                    }
                    else
                    {
                        query = BuildInList(clause.OP, clause.Items, clause);
                    }
                }
                else
                    LastErrorCode = ErrorCode.QueryInvalidSyntax;
            }
            else
            {
                // Every other operator needs exactly one item that has a value and goes through
                // BuildComparison.
                if (clause.Count == 1)
                {
                    if (HasValue(clause.Value))
                        query = BuildComparison(clause.OP, clause.Value, clause);
                    else
                        LastErrorCode = ErrorCode.QueryInvalidSyntax;
                }
                else
                    LastErrorCode = ErrorCode.QueryInvalidSyntax;
            }
            return query;
        }
        protected override object GetKeyValue(CaseStatusGroupKey item)
        {
            return item.Value;
        }
        /// <summary>
        /// A value is expanded as a one-item list; an empty one falls back to GetEmptyClause.
        /// </summary>
        protected override string BuildComparison(string OP, CaseStatusGroupKey clauseValueOrDefaultValue, Valraria.Model.Query.CaseStatusGroupKeyClause clause)
        {
            return ModelHelpers.HasValue(clauseValueOrDefaultValue) ?
                BuildInList(OP, Valraria.Model.Extensions.AsEnumerable(clauseValueOrDefaultValue), clause) : GetEmptyClause(OP, clause);
        }
        /// <summary>
        /// Builds a fresh key from the schema's item and lists it, so the predicate comes from
        /// whatever GroupKey2Status returns for a key that has no value.
        /// </summary>
        protected override string GetEmptyClause(string OP, Valraria.Model.Query.CaseStatusGroupKeyClause clause)
        {
            var item_value = Schema.Item.CreateObject<CaseStatusGroupKey>();
            return BuildInList(OP, Valraria.Model.Extensions.AsEnumerable(item_value), clause);
        }
        /// <summary>
        /// Collects status ids for all keys, then writes an opening fragment with the column name
        /// chosen by operator, one typed parameter per id with a separator between them, and a
        /// closing fragment.
        /// </summary>
        protected override string BuildInList(string OP, System.Collections.Generic.IEnumerable<CaseStatusGroupKey> clauseValue, Valraria.Model.Query.CaseStatusGroupKeyClause clause)
        {
            int i = 1;
            var sb = new System.Text.StringBuilder(512);
            List<string> vs = new List<string>();
            foreach (CaseStatusGroupKey itemValue in clauseValue)
            {
                // A key without a value is looked up as string.Empty.
                var groupId = ModelHelpers.HasValue(itemValue) ? itemValue.Value : string.Empty;
                // An id already gathered from an earlier key is not added again. Example: groups
                // mapping to {3,5} and {5,7} yield ids 3, 5, 7, giving three parameters.
                var s = from csoid in Schema.GroupKey2Status(groupId).ToList()
                        where !vs.Contains(csoid.ToString())
                        select csoid.ToString();
                vs.AddRange(s);
            }
            // When no key maps to any id, a fixed placeholder entry is listed so the predicate
            // still has one parameter.
            if (vs.Count == 0)
            {
                vs.Add(StringTableLoader.GetString(141919));
            }
            foreach (var s in vs)
            {
                // Only the first entry writes the opening fragment; an operator outside both pairs
                // stops the build with a syntax error and null.
                if (i == 1)
                {
                    if (OP == StringTableLoader.GetString(18253) || OP == StringTableLoader.GetString(18245))
                        sb.AppendFormat(StringTableLoader.GetString(132942), ColumnName);
                    else if (OP == StringTableLoader.GetString(18249) || OP == StringTableLoader.GetString(18241))
                        sb.AppendFormat(StringTableLoader.GetString(144440), ColumnName);
                    else
                    {
                        LastErrorCode = ErrorCode.QueryInvalidSyntax;
                        return null;
                    }
                    i = 0;
                }
                else
                    sb.Append(StringTableLoader.GetString(30457));
                // Each id becomes a parameter typed with the column's SqlDbType and the builder's
                // table alias, so ids never enter the SQL text literally.
                sb.Append(SqlValueFormatter.AddTypedParameter(ColumnDbType, s, TableAlias));
            }
            if (i == 1)
            {
                LastErrorCode = ErrorCode.QueryInvalidSyntax;
                return null;
            }
            // The closing fragment is appended once, after the last parameter.
            sb.Append(StringTableLoader.GetString(145223));
            return sb.ToString();
        }
        private bool IsNonNullKey(CaseStatusGroupKey item)
        {
            return !HasValue(item);
        }
    }
    /// <summary>
    /// Holds the outer builder on the left and the builder the subquery runs against on the right.
    /// </summary>
    private class ExistsClauseBuilder
    {
        protected SqlClauseBuilder leftMapper;
        protected SqlClauseBuilder rightMapper;
        public ExistsClauseBuilder(SqlClauseBuilder master, SqlClauseBuilder slave)
        {
            leftMapper = master;
            rightMapper = slave;
        }
        /// <summary>
        /// Validation runs before any text is written: both builders must exist, the operator must
        /// be one of two accepted forms, and both sides must resolve column specs. Any failure
        /// throws, leaving sb untouched.
        /// </summary>
        public void WriteExists(System.Text.StringBuilder sb, Valraria.Model.Query.ExistsClause clause)
        {
            if (leftMapper is null)
                throw new QueryExistsException(ErrorCode.QueryExistsUnknownObject, clause, StringTableLoader.GetString(345));

            if (rightMapper is null)
                throw new QueryExistsException(ErrorCode.QueryExistsUnknownObject, clause, StringTableLoader.GetString(345));

            // The operator is upper-cased for this check only; the prefix test further down uses
            // the original text.
            var op = ModelHelpers.SysString.ToUpper(clause.OP);
            if (op != StringTableLoader.GetString(18262) && op != StringTableLoader.GetString(18270))
                throw new PlainQueryOperatorException(clause);

            // The right builder is prepared before its column specs are built, so this call must
            // come first.
            rightMapper.OnBeforeBuild(false);
            var ms = leftMapper.BuildColumnSpecs(clause.Schema);
            var ss = rightMapper.BuildColumnSpecs(clause.SchemaR);

            if (ms is null)
                throw new QueryExistsException(ErrorCode.QueryExistsUnknownField, clause, StringTableLoader.GetString(345));

            if (ss is null)
                throw new QueryExistsException(ErrorCode.QueryExistsUnknownFieldR, clause, StringTableLoader.GetString(345));

            // The related-or option is honoured only when either side's schema is an entity key
            // schema; otherwise it is treated as false.
            var relatedOR = clause.Schema is MxEntityKeySchema || clause.SchemaR is MxEntityKeySchema ?
                clause.OrRelated : false;

            var joins = new List<string>();
            // Specs are paired by position up to the shorter list, so extra columns on the longer
            // side are ignored. Each pair must have compatible types or the whole clause throws.
            for (int i = 0; i < System.Math.Min(ms.Count, ss.Count); ++i)
            {
                var m = ms[i];
                var s = ss[i];

                if (!AreTypesCompatible(m.DbType, s.DbType))
                    throw new QueryExistsException(ErrorCode.QueryExistsMismatchType, clause, StringTableLoader.GetString(345));

                // With related-or on, a left spec whose property name matches one fixed name is
                // left out of the join; every other pair adds a condition joining the left and
                // right column names.
                if (!relatedOR || !ModelHelpers.SysString.Equal(m.PropertyName, StringTableLoader.GetString(28560)))
                    joins.Add(m.Name + StringTableLoader.GetString(41128) + s.Name);
            }
            // At least one join condition must remain, so a clause whose only pair was left out
            // throws.
            if (joins.Count == 0)
                throw new QueryExistsException(ErrorCode.QueryExistsMismatchType, clause, StringTableLoader.GetString(345));

            // An inner query is rendered by the right builder and added as one more condition; a
            // null rendering throws.
            if (clause.Query != null)
            {
                var query = rightMapper.ToSqlWithOption(clause.Query, null);
                if (query is null)
                    throw new QueryExistsException(ErrorCode.QueryExistsInvalidQueryR, clause, StringTableLoader.GetString(345));
                else
                    joins.Add(query);
            }

            // The conditions are combined with one separator, JoinNonEmpty taking only non-empty
            // parts.
            var exists = JoinNonEmpty(StringTableLoader.GetString(34658), joins);

            // The opening line is chosen by whether the original operator starts with a fixed
            // prefix; then the right builder writes its select list, table header and a block
            // holding the combined conditions, followed by a closing line.
            sb.AppendLine(ModelHelpers.SysString.StartWith(clause.OP, StringTableLoader.GetString(34670)) ? StringTableLoader.GetString(145331) : StringTableLoader.GetString(145323));
            rightMapper.AppendSelect(sb);
            rightMapper.AppendTableHeader(sb);
            rightMapper.AppendBlock2(sb, exists);
            sb.AppendLine(StringTableLoader.GetString(17879));
        }
        /// <summary>
        /// Picks a builder class by comparing the name with fixed names one at a time; the first
        /// match wins and an unknown name returns null. The lead builder is built from the schema
        /// found through the context, the others from the context itself.
        /// </summary>
        public static SqlClauseBuilder CreateMapper(IAccessContext context, System.Data.SqlClient.SqlCommand cmd, string clause)
        {
            if (ModelHelpers.SysString.Equal(clause, StringTableLoader.GetString(31843)))
                return new AbEntryQuery(context, cmd, null);
            if (ModelHelpers.SysString.Equal(clause, StringTableLoader.GetString(31748)))
                return new OpportunitySqlBuilder(context, cmd, null);
            if (ModelHelpers.SysString.Equal(clause, StringTableLoader.GetString(31766)))
                return new CaseQueryWriter(context, cmd, null);
            if (ModelHelpers.SysString.Equal(clause, StringTableLoader.GetString(31857)))
                return new LeadQueryBuilder(ModelHelpers.GetSchema<LeadSchema>(context), cmd, null);
            if (ModelHelpers.SysString.Equal(clause, StringTableLoader.GetString(31769)))
                return new QueryFieldBuilder(context, cmd, null);
            if (ModelHelpers.SysString.Equal(clause, StringTableLoader.GetString(31790)))
                return new CustomChildSqlBuilder(context, cmd, null);
            if (ModelHelpers.SysString.Equal(clause, StringTableLoader.GetString(57063)))
                return new EpSqlBuilder(context, cmd, null);
            if (ModelHelpers.SysString.Equal(clause, StringTableLoader.GetString(61886)))
                return new SqlFieldMapper3(context, cmd, null);
            if (ModelHelpers.SysString.Equal(clause, StringTableLoader.GetString(30859)))
                return new CampaignFieldBuilder(context, cmd, null);
            if (ModelHelpers.SysString.Equal(clause, StringTableLoader.GetString(16636)))
                return new CampaignFieldMap(context, cmd, null);
            if (ModelHelpers.SysString.Equal(clause, StringTableLoader.GetString(26827)))
                return new SqlQueryBuilder(context, cmd, null);
            if (ModelHelpers.SysString.Equal(clause, StringTableLoader.GetString(26843)))
                return new ExtendedFieldSqlMapper(context, cmd, null);
            return null;
        }
        /// <summary>
        /// The four integer types match each other in any combination; every other type matches
        /// only itself. Example: Int with BigInt is true, Int with Decimal is false, and NVarChar
        /// with VarChar is false.
        /// </summary>
        public static bool AreTypesCompatible(System.Data.SqlDbType dbtype, System.Data.SqlDbType dbtype2)
        {
            switch (dbtype)
            {
                case System.Data.SqlDbType.BigInt:
                    if ((((dbtype2 == System.Data.SqlDbType.BigInt) || (dbtype2 == System.Data.SqlDbType.TinyInt) || (dbtype2 == System.Data.SqlDbType.SmallInt)) || (dbtype2 == System.Data.SqlDbType.Int)))
                        return true;
                    break;
                case System.Data.SqlDbType.TinyInt:
                    if ((((dbtype2 == System.Data.SqlDbType.BigInt) || (dbtype2 == System.Data.SqlDbType.TinyInt) || (dbtype2 == System.Data.SqlDbType.SmallInt)) || (dbtype2 == System.Data.SqlDbType.Int)))
                        return true;
                    break;
                case System.Data.SqlDbType.SmallInt:
                    if ((((dbtype2 == System.Data.SqlDbType.BigInt) || (dbtype2 == System.Data.SqlDbType.TinyInt) || (dbtype2 == System.Data.SqlDbType.SmallInt)) || (dbtype2 == System.Data.SqlDbType.Int)))
                        return true;
                    break;
                case System.Data.SqlDbType.Int:
                    if ((((dbtype2 == System.Data.SqlDbType.BigInt) || (dbtype2 == System.Data.SqlDbType.TinyInt) || (dbtype2 == System.Data.SqlDbType.SmallInt)) || (dbtype2 == System.Data.SqlDbType.Int)))
                        return true;
                    break;
                // Non-integer types require an exact match; an integer type paired with a
                // non-integer type falls through to false.
                default:
                    return dbtype == dbtype2;
            }
            return false;
        }
    }
    /// <summary>
    /// Clause builder for long values whose key value for comparison is the stored long.
    /// </summary>
    public class LongClauseBuilder : ClauseBase<Valraria.Model.Query.LongClause, ILongValue>
    {
        public LongClauseBuilder(SqlClauseBuilder columns, LongSchema schema) : base(columns, schema)
        {
            // Both constructors set the same fixed table alias, so predicates from either
            // constructor name the column the same way.
            TableAlias = StringTableLoader.GetString(87461);
        }
        public LongClauseBuilder(SqlClauseBuilder columns, DataColumn column) : base(columns, column)
        {
            TableAlias = StringTableLoader.GetString(87461);
        }
        protected override object GetKeyValue(ILongValue item)
        {
            return item.Value;
        }
    }
    //- AddressField
    public partial class AddressClauseBuilder
    {
        /// <summary>
        /// Six address column bindings; only the first two are exposed through properties, whose
        /// setters stay protected.
        /// </summary>
        private DataColumn addressLine1Column;
        private DataColumn addressLine2Column;
        private DataColumn cityColumn;
        private DataColumn column4;
        private DataColumn column5;
        private DataColumn column6;
        /// <summary>
        /// The enclosing builder this address binding belongs to.
        /// </summary>
        protected SqlClauseBuilder ParentBuilder;
        //- property
        public DataColumn AddressLine1Column
        {
            get { return addressLine1Column; }
            protected set { addressLine1Column = value; }
        }
        //- property
        public DataColumn AddressLine2Column
        {
            get { return addressLine2Column; }
            protected set { addressLine2Column = value; }
        }
    }
}
#pragma warning restore CS0618
#pragma warning restore CS1591
#pragma warning restore IDE0006
