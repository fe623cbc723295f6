/*
 * Maps phone-record fields to table columns, declares their SQL types and turns phone and string
 * filters into SQL text. ResolveColumnName and OnBeforeBuild cover the same eleven logical names,
 * and CreateField covers every column that ResolveColumnName can return. When a stored string is
 * written, it also goes to a second column as a digit form read from the last character to the
 * first. String comparisons bind two typed parameters, a pattern-escaped value and that reversed
 * digit form, against both columns. EscapeLikePattern and EscapePhoneNumber share the same eight
 * character-translation sets and differ only in scan direction and wildcard handling.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Query;

/// <summary>
/// A SqlClauseBuilder subclass. The base does the query building, and this class supplies the
/// column naming, typing and binding rules plus the phone-specific clause SQL.
/// </summary>
internal class PhoneFieldMapper : SqlClauseBuilder
{
    /// <summary>
    /// The table name handed to the base comes from the string table, and the alias defaults to
    /// "PH" unless a caller supplies another.
    /// </summary>
    public PhoneFieldMapper(IAccessContext context, SqlCommand command, string alias = "PH") : base(context, command, StringTableLoader.GetString(161269), alias)
    {
    }

    /// <summary>
    /// Lowers the name once and then tests it against the eleven logical names in order, returning
    /// the first matching physical column.
    /// </summary>
    protected override string ResolveColumnName(string name)
    {
        // Only the lowered form is compared, so a table entry containing uppercase letters could
        // never match.
        string lowerName = ModelHelpers.ToSysLower(name);

        if (lowerName == StringTableLoader.GetString(46830))
            return StringTableLoader.GetString(33363);
        if (lowerName == StringTableLoader.GetString(46210))
            return StringTableLoader.GetString(36249);
        if (lowerName == StringTableLoader.GetString(67551))
            return StringTableLoader.GetString(35875);
        if (lowerName == StringTableLoader.GetString(90875))
            return StringTableLoader.GetString(34304);
        if (lowerName == StringTableLoader.GetString(98779))
            return StringTableLoader.GetString(98785);
        if (lowerName == StringTableLoader.GetString(30242))
            return StringTableLoader.GetString(98793);
        if (lowerName == StringTableLoader.GetString(60627))
            return StringTableLoader.GetString(28560);
        if (lowerName == StringTableLoader.GetString(36124))
            return StringTableLoader.GetString(9014);
        if (lowerName == StringTableLoader.GetString(46681))
            return StringTableLoader.GetString(98810);
        if (lowerName == StringTableLoader.GetString(136898))
            return StringTableLoader.GetString(136930);
        if (lowerName == StringTableLoader.GetString(136915))
            return StringTableLoader.GetString(136947);

        // Unknown names yield null rather than an exception, and FormatValue passes that null
        // straight back to its caller.
        return null;
    }

    /// <summary>
    /// Five schema codes are mapped directly to columns, and in two of these cases the column
    /// string is the same entry as the code.
    /// </summary>
    protected override string FormatValue(MxFieldSchema schema)
    {
        if (schema.Code.Equals(StringTableLoader.GetString(8980)))
            return StringTableLoader.GetString(28560);
        if (schema.Code.Equals(StringTableLoader.GetString(17697)))
            return StringTableLoader.GetString(98810);
        if (schema.Code.Equals(StringTableLoader.GetString(18395)))
            return StringTableLoader.GetString(98793);
        if (schema.Code.Equals(StringTableLoader.GetString(28560)))
            return StringTableLoader.GetString(28560);
        if (schema.Code.Equals(StringTableLoader.GetString(9014)))
            return StringTableLoader.GetString(9014);

        // Any other code falls back to the logical-name lookup by the code's ID.
        return ResolveColumnName(schema.Code.ID);
    }

    /// <summary>
    /// The five names before the early return are always registered. The six after it are added
    /// only when includeAll is true, for eleven in total, matching ResolveColumnName's keys in the
    /// same order.
    /// </summary>
    public override void OnBeforeBuild(bool includeAll = false)
    {
        RequireField(StringTableLoader.GetString(46830));
        RequireField(StringTableLoader.GetString(46210));
        RequireField(StringTableLoader.GetString(67551));
        RequireField(StringTableLoader.GetString(90875));
        RequireField(StringTableLoader.GetString(98779));

        if (!includeAll)
            return;

        RequireField(StringTableLoader.GetString(30242));
        RequireField(StringTableLoader.GetString(60627));
        RequireField(StringTableLoader.GetString(36124));
        RequireField(StringTableLoader.GetString(46681));
        RequireField(StringTableLoader.GetString(136898));
        RequireField(StringTableLoader.GetString(136915));
    }

    /// <summary>
    /// Declares each physical column's SQL type, a boolean flag and a size. The size is -1 for the
    /// Int and SmallInt columns and 22, 24 or 32 for VarChar. The flag is true only for the 9014
    /// and 98793 columns.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string columnName, int ordinal)
    {
        if (columnName == StringTableLoader.GetString(28560))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, false, 22);
        if (columnName == StringTableLoader.GetString(136947))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, false, 32);
        if (columnName == StringTableLoader.GetString(136930))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, false, 32);
        if (columnName == StringTableLoader.GetString(35875))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.Int, false, -1);
        if (columnName == StringTableLoader.GetString(33363))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.Int, false, -1);
        if (columnName == StringTableLoader.GetString(98785))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.SmallInt, false, -1);
        if (columnName == StringTableLoader.GetString(98810))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.SmallInt, false, -1);
        if (columnName == StringTableLoader.GetString(34304))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.SmallInt, false, -1);
        if (columnName == StringTableLoader.GetString(36249))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, false, 24);
        if (columnName == StringTableLoader.GetString(9014))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, true, 22);
        if (columnName == StringTableLoader.GetString(98793))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, true, 22);

        // A column with no case here throws instead of getting a default type, so a new name added
        // to ResolveColumnName also needs a case in this method.
        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), columnName));
    }

    /// <summary>
    /// Code checks run before type checks. A schema whose code matches one of the two listed
    /// entries therefore never reaches the boolean, phone or base branches, whatever its runtime
    /// type.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema schema, IScope scope)
    {
        SecureRecordBase.ColumnBinding binding;
        if (schema.Code.Equals(StringTableLoader.GetString(60627)))
        {
            // In search mode the field binds as a plain accessor with an empty default and writes
            // no reversed-digit column. Outside search mode PhoneRevNumberField also fills that
            // column.
            if (SearchMode)
            {
                binding = CreateStringAccessorWithDefault((StringSchema)schema, "");
            }
            else
            {
                binding = CreateStringField((StringSchema)schema, scope);
            }
        }
        else if (schema.Code.Equals(StringTableLoader.GetString(54373)))
        {
            binding = CreateStringMapping((StringSchema)schema);
        }
        else if (schema is BooleanSchema)
        {
            binding = BuildBooleanWithValue((BooleanSchema)schema, scope, false);
        }
        else if (schema is PhoneSchema)
        {
            binding = CreatePhoneField((PhoneSchema)schema, scope);
        }
        else
        {
            binding = base.ResolveFieldType(schema, scope);
        }

        return binding;
    }

    /// <summary>
    /// Reads the 60627 field under the schema's own ID, so a second logical name shares that
    /// column, with an empty string as its default value.
    /// </summary>
    internal SqlClauseBuilder.StringAccessor CreateStringMapping(StringSchema schema)
    {
        return new SqlClauseBuilder.StringAccessor(schema.Code.ID, GetOrAddField(StringTableLoader.GetString(60627), true))
        {
            DefaultValue = ""
        };
    }

    /// <summary>
    /// Scans left to right and keeps digits unchanged. A character found in one of the eight sets
    /// is replaced by that set's string, and any other character is dropped. Branch order decides
    /// overlaps: a character in an earlier set takes that set's replacement even when wildcards are
    /// allowed.
    /// </summary>
    public static string EscapeLikePattern(string text, bool allowWildcards = false)
    {
        string result = "";

        for (int index = 0; index < text.Length; index++)
        {
            char current = text[index];

            if (char.IsDigit(current))
            {
                result += current.ToString();
            }
            else if (Enumerable.Contains(StringTableLoader.GetString(136834), current))
            {
                result += StringTableLoader.GetString(46834);
            }
            else if (Enumerable.Contains(StringTableLoader.GetString(136841), current))
            {
                result += StringTableLoader.GetString(46844);
            }
            else if (Enumerable.Contains(StringTableLoader.GetString(136848), current))
            {
                result += StringTableLoader.GetString(136863);
            }
            else if (Enumerable.Contains(StringTableLoader.GetString(136857), current))
            {
                result += StringTableLoader.GetString(136864);
            }
            else if (Enumerable.Contains(StringTableLoader.GetString(136866), current))
            {
                result += StringTableLoader.GetString(136873);
            }
            else if (Enumerable.Contains(StringTableLoader.GetString(136875), current))
            {
                result += StringTableLoader.GetString(136892);
            }
            else if (Enumerable.Contains(StringTableLoader.GetString(136894), current))
            {
                result += StringTableLoader.GetString(136773);
            }
            else if (Enumerable.Contains(StringTableLoader.GetString(136775), current))
            {
                result += StringTableLoader.GetString(136776);
            }
            else if (allowWildcards && Enumerable.Contains(StringTableLoader.GetString(136778), current))
            {
                result += current.ToString();
            }
            else if (allowWildcards && current == '*')
            {
                result += StringTableLoader.GetString(34760);
            }
            else if (allowWildcards && current == '?')
            {
                result += StringTableLoader.GetString(59988);
            }
        }

        return result;
    }

    /// <summary>
    /// Uses the same eight translations as EscapeLikePattern but walks from the last character to
    /// the first, so digits come out reversed ("0123" gives "3210"). A multi-character replacement
    /// string is still appended in its own forward order. There is no wildcard handling here.
    /// </summary>
    public static string EscapePhoneNumber(string text)
    {
        string result = "";

        for (int index = text.Length - 1; index >= 0; index--)
        {
            char current = text[index];

            if (char.IsDigit(current))
            {
                result += current.ToString();
            }
            else if (Enumerable.Contains(StringTableLoader.GetString(136834), current))
            {
                result += StringTableLoader.GetString(46834);
            }
            else if (Enumerable.Contains(StringTableLoader.GetString(136841), current))
            {
                result += StringTableLoader.GetString(46844);
            }
            else if (Enumerable.Contains(StringTableLoader.GetString(136848), current))
            {
                result += StringTableLoader.GetString(136863);
            }
            else if (Enumerable.Contains(StringTableLoader.GetString(136857), current))
            {
                result += StringTableLoader.GetString(136864);
            }
            else if (Enumerable.Contains(StringTableLoader.GetString(136866), current))
            {
                result += StringTableLoader.GetString(136873);
            }
            else if (Enumerable.Contains(StringTableLoader.GetString(136875), current))
            {
                result += StringTableLoader.GetString(136892);
            }
            else if (Enumerable.Contains(StringTableLoader.GetString(136894), current))
            {
                result += StringTableLoader.GetString(136773);
            }
            else if (Enumerable.Contains(StringTableLoader.GetString(136775), current))
            {
                result += StringTableLoader.GetString(136776);
            }
        }

        return result;
    }

    /// <summary>
    /// Registers both the schema's own column and the 136947 column, so PhoneRevNumberField can
    /// write both.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateStringField(StringSchema schema, IScope scope)
    {
        SecureRecordBase.DataColumn column = GetOrAddFieldBySchema(schema, true);
        SecureRecordBase.DataColumn revNumberColumn = GetOrAddField(StringTableLoader.GetString(136947), true);

        return new PhoneRevNumberField(schema.Code.ID, column, revNumberColumn)
        {
            DefaultValue = ""
        };
    }

    /// <summary>
    /// Builds one composite phone clause whose items are the per-property bindings. When no scope
    /// is given, a Scope built from entry 60627 is used instead.
    /// </summary>
    internal SqlClauseBuilder.PhoneClause2 CreatePhoneField(PhoneSchema schema, IScope scope)
    {
        SqlClauseBuilder.PhoneClause2 result = new SqlClauseBuilder.PhoneClause2(schema);
        result.Items.AddRange(BuildMultiValueProperties(schema, scope ?? new Scope(StringTableLoader.GetString(60627))));

        return result;
    }

    /// <summary>
    /// Same as CreatePhoneField, then remaps every binding onto the given builder and source with
    /// indexed names. Two specific columns get their own formats, and every other name goes through
    /// a general format that receives the index and the name. The index is zero-based but formatted
    /// as index + 1, so index 0 yields labels numbered 1.
    /// </summary>
    internal SqlClauseBuilder.PhoneClause2 CreateLabeledPhoneField(SqlClauseBuilder builder, int index, PhoneSchema schema, IScope scope, SecureRecordBase.TypedAliasedName source)
    {
        SqlClauseBuilder.PhoneClause2 result = new SqlClauseBuilder.PhoneClause2(schema);
        result.Items.AddRange(BuildMultiValueProperties(schema, scope ?? new Scope(StringTableLoader.GetString(60627))));
        result.Items.ForEach(binding => binding.Remap(builder, source, name =>
        {
            if (name == StringTableLoader.GetString(98793))
                return string.Format(StringTableLoader.GetString(136651), index + 1);
            if (name == StringTableLoader.GetString(98810))
                return string.Format(StringTableLoader.GetString(136666), index + 1);

            return string.Format(StringTableLoader.GetString(136692), index + 1, name);
        }));

        return result;
    }

    /// <summary>
    /// Phone clauses are tested first. Next, clauses whose code matches entry 60627 are cast to
    /// StringClause for the two-column string SQL, and everything else goes to the base.
    /// </summary>
    protected override void AppendFieldClause(StringBuilder builder, FieldClause clause)
    {
        if (clause is PhoneClause)
        {
            builder.Append(BuildPhoneClause((PhoneClause)clause));
        }
        else if (clause.Code.Any(new string[] { StringTableLoader.GetString(60627) }))
        {
            builder.Append(BuildStringClause((StringClause)clause));
        }
        else
        {
            base.AppendFieldClause(builder, clause);
        }
    }

    /// <summary>
    /// Looks up the two logical names that OnBeforeBuild registers only in its includeAll group,
    /// then delegates the SQL to a PhoneStringClauseBuilder.
    /// </summary>
    internal string BuildStringClause(StringClause clause)
    {
        PhoneStringClauseBuilder builder = new PhoneStringClauseBuilder(this, clause.Schema, FindOrAddField(StringTableLoader.GetString(136898)), FindOrAddField(StringTableLoader.GetString(136915)));

        return builder.GetSql(clause);
    }

    /// <summary>
    /// If every phone item carries only the 60627 property, the whole clause collapses into one
    /// StringClause over those values. TrueForAll is true for an empty list, so an empty clause
    /// also takes this path. Otherwise each item is built separately with the normalized operator
    /// and joined with separator 32897, and HasPrefix of the original operator is passed as the
    /// join's flag.
    /// </summary>
    internal string BuildPhoneClause(PhoneClause clause)
    {
        return clause.Items.TrueForAll(phone => Scope.HasOnly(phone, new string[] { StringTableLoader.GetString(60627) }))
            ? ToSqlWithOption(new StringClause(clause.OP, clause.Schema[StringTableLoader.GetString(60627)] as StringSchema, clause.Items.Select(phone => ((IMultiValue)phone).Property<IStringValue>(StringTableLoader.GetString(60627)))), null)
            : SqlClauseBuilder.JoinWithSeparator(StringTableLoader.GetString(32897), ClauseVisitor.HasPrefix(clause.OP), clause.Items.Select(phone => BuildPhoneValueClause(ClauseVisitor.NormalizePrefix(clause.OP), clause.Schema, phone)));
    }

    /// <summary>
    /// Builds one item's SQL from its properties. Properties the schema does not know are skipped.
    /// The three string codes become string comparisons, the 46681 code becomes a boolean
    /// comparison, and anything else adds a null placeholder. All parts are joined with
    /// JoinNonEmpty using separator 34658.
    /// </summary>
    internal string BuildPhoneValueClause(string op, PhoneSchema schema, IPhone phone)
    {
        List<string> parts = new List<string>(4);

        foreach (KeyValuePair<string, IValue> property in phone.GetProperties())
        {
            MxFieldSchema fieldSchema = schema[property.Key];

            if (fieldSchema == null)
                continue;

            if (fieldSchema.Code.Any(new string[] { StringTableLoader.GetString(60627), StringTableLoader.GetString(36124), StringTableLoader.GetString(52229) }))
                parts.Add(ToSqlWithOption(new StringClause(op, fieldSchema as StringSchema, property.Value as IStringValue), null));
            else if (fieldSchema.Code.Any(new string[] { StringTableLoader.GetString(46681) }))
                parts.Add(ToSqlWithOption(new BooleanClause(op, fieldSchema as BooleanSchema, property.Value as IBooleanValue), null));
            else
                parts.Add(null);
        }

        return SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(34658), parts);
    }

    /// <summary>
    /// A string accessor that, besides the base column, writes the reversed-digit form into a
    /// second column whose ordinal comes from RevNumberColumn.
    /// </summary>
    public class PhoneRevNumberField : SqlClauseBuilder.StringAccessor
    {
        private SecureRecordBase.DataColumn revNumberColumn;

        public SecureRecordBase.DataColumn RevNumberColumn
        {
            get => revNumberColumn;
            protected set => revNumberColumn = value;
        }

        public PhoneRevNumberField(string id, SecureRecordBase.DataColumn column, SecureRecordBase.DataColumn revNumberColumn) : base(id, column)
        {
            RevNumberColumn = revNumberColumn;
        }

        /// <summary>
        /// The base write happens first. The second column then receives EscapePhoneNumber's
        /// result, or an empty string when the value has none or the translation produces nothing,
        /// so null is never written to it.
        /// </summary>
        public override void WriteFrom(Action<int, object> write, IValue value)
        {
            base.WriteFrom(write, value);

            IStringValue stringValue = value as IStringValue;

            if (stringValue.HasValue)
            {
                string reversed = PhoneFieldMapper.EscapePhoneNumber(stringValue.Value);

                if (!string.IsNullOrEmpty(reversed))
                {
                    write(RevNumberColumn.Ordinal, reversed);
                }
                else
                {
                    write(RevNumberColumn.Ordinal, string.Empty);
                }
            }
            else
            {
                write(RevNumberColumn.Ordinal, string.Empty);
            }
        }
    }

    /// <summary>
    /// Compares against a string column and its reversed-digit companion, keeping the companion's
    /// alias-or-name and SQL type so its parameter is typed to match.
    /// </summary>
    public class PhoneStringClauseBuilder : SqlClauseBuilder.ClauseBase<StringClause, IStringValue>
    {
        private string revNumberName;
        private SqlDbType revNumberDbType;

        public string ColumnRevNumberName
        {
            get => revNumberName;
            set => revNumberName = value;
        }

        public SqlDbType ColumnRevNumberDbType
        {
            get => revNumberDbType;
            set => revNumberDbType = value;
        }

        public PhoneStringClauseBuilder(SqlClauseBuilder builder, MxFieldSchema schema, SecureRecordBase.DataColumn column, SecureRecordBase.DataColumn revNumberColumn) : base(builder, schema)
        {
            // Both names come from AliasOrName, so the generated SQL follows whatever alias the
            // builder assigned to each column.
            ColumnNullable = true;
            ColumnRevNumberName = revNumberColumn.AliasOrName;
            ColumnRevNumberDbType = revNumberColumn.DbType;
            ColumnName = column.AliasOrName;
        }

        /// <summary>
        /// An empty key value goes to GetEmptyClause. Otherwise two parameters are registered
        /// before the operator is checked. For "0123", the first parameter is
        /// EscapeLikePattern("0123", true), which is "0123", and the second is "3210" followed by
        /// entry 34760.
        /// </summary>
        protected override string BuildComparison(string op, IStringValue value, StringClause clause)
        {
            string sql;

            if (string.IsNullOrEmpty(GetKeyValue(value)?.ToString()))
            {
                sql = GetEmptyClause(op, clause);
            }
            else
            {
                string valueParameter = SqlValueFormatter.AddTypedParameter(ColumnDbType, EscapeValue(value), TableAlias);
                string revNumberParameter = SqlValueFormatter.AddTypedParameter(ColumnRevNumberDbType, WildcardRevNumber(value), TableAlias);

                // Each of the four handled operators has its own format, which takes the value
                // parameter, the reversed parameter, the column and the reversed column in that
                // order. Other operators use the base comparison.
                if (op == StringTableLoader.GetString(18245))
                {
                    sql = string.Format(StringTableLoader.GetString(136789), valueParameter, revNumberParameter, ColumnName, ColumnRevNumberName);
                }
                else if (op == StringTableLoader.GetString(18241))
                {
                    sql = string.Format(StringTableLoader.GetString(136809), valueParameter, revNumberParameter, ColumnName, ColumnRevNumberName);
                }
                else if (op == StringTableLoader.GetString(17649))
                {
                    sql = string.Format(StringTableLoader.GetString(136713), valueParameter, revNumberParameter, ColumnName, ColumnRevNumberName);
                }
                else if (op == StringTableLoader.GetString(11552))
                {
                    sql = string.Format(StringTableLoader.GetString(136744), valueParameter, revNumberParameter, ColumnName, ColumnRevNumberName);
                }
                else
                {
                    sql = base.BuildComparison(op, value, clause);
                }
            }

            return sql;
        }

        /// <summary>
        /// Only two operators get custom empty-value SQL, and both reference only the main column,
        /// never the reversed-digit column.
        /// </summary>
        protected override string GetEmptyClause(string op, StringClause clause)
        {
            string sql;

            if (op == StringTableLoader.GetString(18245))
            {
                sql = string.Format(StringTableLoader.GetString(98700), ColumnName);
            }
            else if (op == StringTableLoader.GetString(18241))
            {
                sql = string.Format(StringTableLoader.GetString(98727), ColumnName);
            }
            else
            {
                sql = base.GetEmptyClause(op, clause);
            }

            return sql;
        }

        /// <summary>
        /// Appends the same string that EscapeLikePattern emits for '*', after the reversed digits.
        /// </summary>
        protected object WildcardRevNumber(IStringValue value)
        {
            return PhoneFieldMapper.EscapePhoneNumber(value.Value) + StringTableLoader.GetString(34760);
        }

        /// <summary>
        /// Wildcards are enabled here, so '*' and '?' typed by the user are translated rather than
        /// dropped.
        /// </summary>
        protected object EscapeValue(IStringValue value)
        {
            return PhoneFieldMapper.EscapeLikePattern(value.Value, true);
        }

        /// <summary>
        /// The raw string is the key, so BuildComparison treats a null or empty string as the empty
        /// case.
        /// </summary>
        protected override object GetKeyValue(IStringValue value)
        {
            return value.Value;
        }
    }
}
