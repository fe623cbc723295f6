/*
 * Turns field schemas into column-bound clause and binding objects, and writes SQL fragments for
 * filters, links and grouping. Most Build methods resolve a DataColumn, either from the schema
 * through GetOrAddFieldBySchema or from a column name through GetOrAddField, and pass it to a
 * Create method that constructs the binding and sets its default. Callers that already hold a
 * column can call the Create method directly. Defaults follow one rule: when DefaultMode is true
 * the default is null; otherwise it is null for nullable schemas and zero or false for the rest.
 * SQL text comes from string-table templates, with column names and AddFieldParameter results
 * filled in, and is either returned or appended to a caller's StringBuilder.
 */
using Valraria;
using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Access;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Data.SqlClient;

internal abstract partial class SqlClauseBuilder : SecureRecordBase
{
    private System.Data.SqlClient.SqlCommand command;
    private BuildState mode;
    private bool defaultMode;
    internal bool ExpandScope;
    internal SecureRecordBase.AliasedName ClauseContext;

    protected string OpenQuote;
    protected string CloseQuote;

    /// <summary>
    /// Each concrete subclass must supply these two conversions, from a name to a column name and
    /// from a field schema to value text.
    /// </summary>
    protected abstract string ResolveColumnName(string value);
    protected abstract string FormatValue(MxFieldSchema value);

    /// <summary>
    /// The clause keeps the schema's code ID and two columns: one resolved from the schema itself
    /// and one from the given name column.
    /// </summary>
    public CustomSortClause BuildCustomSort(CustomSortSchema schema, string nameColumn)
    {
        return new CustomSortClause(
            schema.Code.ID,
            GetOrAddFieldBySchema(schema, true),
            GetOrAddField(nameColumn, true));
    }
    /// <summary>
    /// Picks the category from the first of three string-table codes that the schema's code
    /// matches, checked in order. A schema matching both the second and third codes gets category
    /// 2. When none match, category 1 is used, the same as for the first code.
    /// </summary>
    internal EmailClause2 BuildEmailFilter(EmailSchema schema, IScope scope)
    {
        if (schema.Code.Any(StringTableLoader.GetString(54608)))
            return BuildEmailItems(1, schema, scope);
        if (schema.Code.Any(StringTableLoader.GetString(54623)))
            return BuildEmailItems(2, schema, scope);
        if (schema.Code.Any(StringTableLoader.GetString(54630)))
            return BuildEmailItems(3, schema, scope);
        return BuildEmailItems(1, schema, scope);
    }
    /// <summary>
    /// Builds one string accessor per property in scope. The category is substituted into a
    /// column-name template, so category 2 resolves the template's name with 2 in place, and
    /// properties of the same schema share the category.
    /// </summary>
    internal EmailClause2 BuildEmailItems(int category, EmailSchema schema, IScope scope)
    {
        var cs = new EmailClause2(schema);
        // With no scope, a single default property code taken from the string table is used
        // instead of the caller's list.
        var propertyCodes = scope != null ? scope.GetScope() : Valraria.Model.Extensions.AsEnumerable(StringTableLoader.GetString(54347));
        foreach (var i in propertyCodes)
        {
            // Codes that the schema does not know give null and are skipped rather than failing.
            var p = schema[i];
            if (p == null)
                continue;
            // Properties matching either of these two codes get no column at all.
            if (p.Code.Any(StringTableLoader.GetString(46681), StringTableLoader.GetString(59885)))
                continue;

            // The cast assumes every remaining property is a StringSchema; any other type throws
            // InvalidCastException here. Properties matching this code use one name template, and
            // every other property uses the second template.
            if (p.Code.Any(StringTableLoader.GetString(52229)))
                cs.Items.Add(CreateStringAccessorForSchema((StringSchema)p, GetOrAddField(string.Format(StringTableLoader.GetString(143455), category), true)));
            else
                cs.Items.Add(CreateStringAccessorForSchema((StringSchema)p, GetOrAddField(string.Format(StringTableLoader.GetString(143477), category), true)));
        }
        return cs;
    }

    /// <summary>
    /// Prefix and suffix are not applied here; they are handed unchanged to KeyClause together with
    /// the column resolved by name.
    /// </summary>
    internal SecureRecordBase.ColumnBinding BuildKeyExpression(KeySchema schema, string columnName, string prefix, string suffix)
    {
        return new KeyClause(schema, prefix, suffix, GetOrAddField(columnName, true));
    }
    /// <summary>
    /// The entity key is split over two named columns, one for the ID and one for the number, both
    /// resolved before construction.
    /// </summary>
    public SecureRecordBase.ColumnBinding BuildEntityKeyEnum<T>(MxEntityKeyEnum2Schema schema, string idColumnName, string numberColumnName) where T : MxEntityKeyBase
    {
        return new EntityKeyEnumClause<T>(schema,
            GetOrAddField(idColumnName, true), GetOrAddField(numberColumnName, true));
    }
    /// <summary>
    /// Only the schema's code ID is carried, and no column is resolved, so this call adds nothing
    /// to the builder's fields.
    /// </summary>
    public SecureRecordBase.ColumnBinding BuildFieldReference(MxFieldSchema schema)
    {
        return new FieldReferenceClause(schema.Code.ID);
    }
    /// <summary>
    /// With no scope, the only code looked up is the same code that selects the key branch below.
    /// Properties matching neither branch are dropped without a column.
    /// </summary>
    internal UdfItemSchemaMapping BuildUdfItems(UdfItemSchema schema, IScope scope)
    {
        var cs = new UdfItemSchemaMapping(schema);
        var propertyCodes = scope == null ? Valraria.Model.Extensions.AsEnumerable(StringTableLoader.GetString(16533)) : scope.GetScope();
        foreach (var i in propertyCodes)
        {
            var p = schema.GetProperty(i);
            if (p == null)
                continue;
            // Key properties go through BuildNullableKey, so they get the same DefaultMode and
            // nullability handling as any other key.
            if (p.Code.Any(StringTableLoader.GetString(16533)))
            {
                cs.Items.Add(BuildNullableKey((KeySchema)p));
                continue;
            }

            if (p.Code.Any(StringTableLoader.GetString(17891), StringTableLoader.GetString(16462)))
            {
                // The UDF item clause receives the property's code ID, the whole UDF schema and
                // the column resolved from that schema.
                cs.Items.Add(new UdfItemClause2(p.Code.ID, schema, GetOrAddFieldBySchema(schema, true)));
                continue;
            }
        }
        return cs;
    }
    /// <summary>
    /// A non-nullable key defaults to 0 and a nullable one to null; BuildKeyWithDefault may still
    /// replace this with null.
    /// </summary>
    public KeyDefaultClause BuildNullableKey(KeySchema schema)
    {
        bool nullable = schema.Nullable;
        int? defaultValue = nullable ? (int?)null : 0;
        return BuildKeyWithDefault(schema, defaultValue);
    }
    /// <summary>
    /// DefaultMode overrides any supplied default. For example, BuildKeyWithDefault(schema, 5)
    /// yields DefaultValue 5 when DefaultMode is false and null when it is true.
    /// </summary>
    public KeyDefaultClause BuildKeyWithDefault(KeySchema schema, int? defaultValue)
    {
        bool defaultMode = DefaultMode;
        defaultValue = defaultMode ? null : defaultValue;
        return CreateKeyNode(schema, GetOrAddFieldBySchema(schema, true), defaultValue);
    }
    public KeyDefaultClause CreateKeyNode(KeySchema schema, SecureRecordBase.DataColumn column, int? defaultValue)
    {
        return new KeyDefaultClause(schema, column)
        {
            DefaultValue = defaultValue
        };
    }
    /// <summary>
    /// Unlike the integer and key builders, this one does not consult DefaultMode; the caller's
    /// default, null when omitted, is stored as given. The scope argument is not read.
    /// </summary>
    public RefLongClause BuildRefLong(RefLongSchema schema, IScope scope, long? defaultValue = default(long?))
    {
        return new RefLongClause(schema, GetOrAddFieldBySchema(schema, true))
        {
            DefaultValue = defaultValue
        };
    }
    /// <summary>
    /// Same selection scheme as BuildEmailFilter but with four codes checked in order. A schema
    /// matching none of them falls back to category 1.
    /// </summary>
    internal PhoneClause2 BuildPhoneFilter(PhoneSchema schema, IScope scope)
    {
        if (schema.Code.Any(StringTableLoader.GetString(54587)))
            return BuildPhoneItems(1, schema, scope);
        if (schema.Code.Any(StringTableLoader.GetString(54466)))
            return BuildPhoneItems(2, schema, scope);
        if (schema.Code.Any(StringTableLoader.GetString(54473)))
            return BuildPhoneItems(3, schema, scope);
        if (schema.Code.Any(StringTableLoader.GetString(54480)))
            return BuildPhoneItems(4, schema, scope);
        return BuildPhoneItems(1, schema, scope);
    }
    /// <summary>
    /// Three column-name templates are used: one for code 52229, one for code 36124, and one for
    /// every other property. Each takes the category as its placeholder value.
    /// </summary>
    internal PhoneClause2 BuildPhoneItems(int category, PhoneSchema schema, IScope scope)
    {
        var cs = new PhoneClause2(schema);
        var propertyCodes = scope != null ? scope.GetScope() : Valraria.Model.Extensions.AsEnumerable(StringTableLoader.GetString(60627));
        foreach (var i in propertyCodes)
        {
            var p = schema[i];
            if (p == null)
                continue;
            if (p.Code.Any(StringTableLoader.GetString(46681), StringTableLoader.GetString(59885)))
                continue;

            if (p.Code.Any(StringTableLoader.GetString(52229)))
                cs.Items.Add(CreateStringAccessorForSchema((StringSchema)p, GetOrAddField(string.Format(StringTableLoader.GetString(143487), category), true)));
            else if (p.Code.Any(StringTableLoader.GetString(36124)))
                cs.Items.Add(CreateStringAccessorForSchema((StringSchema)p, GetOrAddField(string.Format(StringTableLoader.GetString(143381), category), true)));
            else
                cs.Items.Add(CreateStringAccessorForSchema((StringSchema)p, GetOrAddField(string.Format(StringTableLoader.GetString(143393), category), true)));
        }
        return cs;
    }
    /// <summary>
    /// Only schemas whose code is a UdfFieldCode get a clause; every other schema returns null, so
    /// callers must expect null.
    /// </summary>
    public StringEnumClause2 BuildStringEnum(StringEnumSchema schema, IScope scope)
    {
        if (schema.Code is UdfFieldCode)
        {
            return CreateStringEnum(schema, GetOrAddFieldBySchema(schema, true), scope);
        }
        return null;
    }
    public StringEnumClause2 CreateStringEnum(StringEnumSchema schema, SecureRecordBase.DataColumn column, IScope scope)
    {
        return new StringEnumClause2(schema, column);
    }
    /// <summary>
    /// The hyperlink default is stored exactly as passed, with no DefaultMode check.
    /// </summary>
    public HyperlinkClause BuildHyperlink(HyperlinkSchema schema, string defaultValue = null)
    {
        SecureRecordBase.DataColumn column = GetOrAddFieldBySchema(schema, true);
        return new HyperlinkClause(schema, column)
        {
            DefaultValue = defaultValue
        };
    }
    /// <summary>
    /// Mirrors BuildNullableKey: non-nullable gives 0, nullable gives null, and DefaultMode is
    /// applied one level down.
    /// </summary>
    public RefIntegerClause BuildRefInteger(RefIntegerSchema schema, IScope scope)
    {
        bool nullable = schema.Nullable;
        int? defaultValue = nullable ? (int?)null : 0;
        return BuildRefIntegerWithDefault(schema, scope, defaultValue);
    }
    public RefIntegerClause BuildRefIntegerWithDefault(RefIntegerSchema schema, IScope scope, int? defaultValue)
    {
        bool defaultMode = DefaultMode;
        defaultValue = defaultMode ? null : defaultValue;
        return CreateRefInteger(schema, scope, GetOrAddFieldBySchema(schema, true), defaultValue);
    }
    public RefIntegerClause CreateRefInteger(RefIntegerSchema schema, IScope scope, SecureRecordBase.DataColumn column, int? defaultValue)
    {
        return new RefIntegerClause(schema, column)
        {
            DefaultValue = defaultValue
        };
    }

    /// <summary>
    /// DefaultMode is applied here rather than in BuildIntegerWithDefault. A caller of
    /// BuildIntegerWithDefault therefore gets its default stored unchanged, unlike
    /// BuildRefIntegerWithDefault and BuildKeyWithDefault.
    /// </summary>
    public ColumnValueWriter BuildInteger(IntegerSchema schema, IScope scope)
    {
        bool defaultMode = DefaultMode;
        int? defaultValue = defaultMode ? null : (schema.Nullable ? null : (int?)0);
        return BuildIntegerWithDefault(schema, scope, defaultValue);
    }
    public ColumnValueWriter BuildIntegerWithDefault(IntegerSchema schema, IScope scope, int? defaultValue)
    {
        return CreateInteger(schema, scope, GetOrAddFieldBySchema(schema, true), defaultValue);
    }
    public ColumnValueWriter CreateInteger(IntegerSchema schema, IScope scope, SecureRecordBase.DataColumn column, int? defaultValue)
    {
        return new ColumnValueWriter(schema, column)
        {
            DefaultValue = defaultValue
        };
    }
    /// <summary>
    /// The schema's Nullable flag is passed to the mapper, which takes no default value.
    /// </summary>
    public SecureRecordBase.ColumnBinding BuildSalesStageKey<T>(MxEntityKeySchema schema) where T : SalesStageKey
    {
        return new EntityKeyMapper<T>(
            schema.Code.ID,
            GetOrAddFieldBySchema(schema, true),
            schema.Nullable
            );
    }
    /// <summary>
    /// Null or empty SQL writes nothing, so no empty wrapper appears. Otherwise the SQL is placed
    /// between an opening line and a closing line from the string table, and the SQL itself gets no
    /// line break of its own.
    /// </summary>
    public void AppendClause(StringBuilder builder, string sql)
    {
        if (string.IsNullOrEmpty(sql))
            return;
        builder.AppendLine(StringTableLoader.GetString(143403));
        {
            builder.Append(sql);
        }
        builder.AppendLine(StringTableLoader.GetString(29854));
    }
    /// <summary>
    /// Returns null when there is no read option or no grouping. Each group key that maps to a
    /// field and a column is prefixed by a string-table entry, and a separator line goes before
    /// every column except the first. For keys A, B and C where B is unknown, the output is A,
    /// separator, C. If every key is skipped, the result is an empty string, not null.
    /// </summary>
    public string BuildGroupByList(MxMultiValueSchema schema, Valraria.Model.Access.ReadOption readOption)
    {
        if (readOption == null || !readOption.HasGroupBy)
            return null;

        var sbSql = new StringBuilder(1024);
        bool first = true;
        foreach (var key in readOption.GroupBy)
        {
            var field = schema[key];
            if (field == null)
                continue;

            var column = ResolveGroupColumn(field);
            if (column == null)
                continue;

            if (!first)
                sbSql.AppendLine(StringTableLoader.GetString(30457));
            else
                first = false;
            sbSql.Append(StringTableLoader.GetString(16626));
            sbSql.Append(column);
        }
        return sbSql.ToString();
    }

    /// <summary>
    /// Subclasses can override this to map group columns differently. It returns null when
    /// FindFieldBySchema finds no field, and BuildGroupByList then skips that key.
    /// </summary>
    protected virtual string ResolveGroupColumn(MxFieldSchema fieldSchema)
    {
        var field = FindFieldBySchema(fieldSchema);
        if (field == null)
            return null;
        return GetColumnName(field);
    }

    /// <summary>
    /// Returns the column's Name exactly as stored; no quoting is added here.
    /// </summary>
    internal string GetColumnName(SecureRecordBase.DataColumn column)
    {
        return column.Name;
    }

    /// <summary>
    /// The work is delegated to a CaseStatusGroupKeyBuilder that holds this builder and the
    /// clause's schema. The StringBuilder overload below appends the same text.
    /// </summary>
    public virtual string BuildCaseStatusGroupKey(Valraria.Model.Query.CaseStatusGroupKeyClause clause)
    {
        var cs = new CaseStatusGroupKeyBuilder(this, clause.Schema);
        return cs.GetSql(clause);
    }
    public virtual void BuildCaseStatusGroupKey(StringBuilder builder, Valraria.Model.Query.CaseStatusGroupKeyClause clause)
    {
        builder.Append(BuildCaseStatusGroupKey(clause));
    }
    /// <summary>
    /// The mapper is created from this builder's Context and Command and the clause's object type,
    /// and the SQL is then written straight into the builder.
    /// </summary>
    public virtual void AppendExistsClause(StringBuilder builder, Valraria.Model.Query.ExistsClause clause)
    {
        new ExistsClauseBuilder(this, ExistsClauseBuilder.CreateMapper(Context, Command, clause.ObjectType)).WriteExists(builder, clause);
    }
    /// <summary>
    /// UidEntityKeyBuilder must have prefix, suffix and owner set before its BuildEntityKey runs.
    /// Select is deferred, so the conversion happens when SetValues enumerates the items. The
    /// operator is copied from the UID clause into an entity key clause over the same schema, cast
    /// to KeySchema.
    /// </summary>
    public string BuildUidKeyClause(Valraria.Model.Query.UidKeyClause clause, string keyPrefix, string keySuffix)
    {
        var builder = new UidEntityKeyBuilder();
        builder.keyPrefix = keyPrefix;
        builder.owner = this;
        builder.keySuffix = keySuffix;
        var keyClause = new Valraria.Model.Query.MxEntityKeyClause(clause.OP, (KeySchema)clause.Schema);
        // The writer is bound to a single field resolved from the string table, and its third
        // argument is null.
        var writer = new EntityKeyClauseWriter(this, FindOrAddField(StringTableLoader.GetString(46884)), null);
        keyClause.SetValues(clause.Items.Select<UidKey, MxEntityKey>(builder.BuildEntityKey));
        return writer.BuildWhere(keyClause);
    }
    public void AppendLongClause(StringBuilder builder, Valraria.Model.Query.LongClause clause)
    {
        var cs = new LongClauseBuilder(this, clause.Schema);
        cs.AppendSql(builder, clause);
    }
    /// <summary>
    /// Supports two range operators, each with its own template taking the column name and two
    /// parameters, lower then upper. Any other operator sets errorCode to QueryInvalidOperator and
    /// returns null. On success errorCode is left untouched, so callers must initialise it.
    /// </summary>
    public string BuildRangeCondition(string op, SecureRecordBase.DataColumn column, long lower, long upper, ref ErrorCode errorCode)
    {
        if (op == StringTableLoader.GetString(31543))
            return string.Format(StringTableLoader.GetString(143421), column.Name, AddFieldParameter(column, lower, StringTableLoader.GetString(87461)), AddFieldParameter(column, upper, StringTableLoader.GetString(87461)));
        if (op == StringTableLoader.GetString(31550))
            return string.Format(StringTableLoader.GetString(145365), column.Name, AddFieldParameter(column, lower, StringTableLoader.GetString(87461)), AddFieldParameter(column, upper, StringTableLoader.GetString(87461)));
        errorCode = ErrorCode.QueryInvalidOperator;
        return null;
    }
    /// <summary>
    /// Maps six kinds of comparison to templates. The first two kinds each accept either of two
    /// operator strings. Each template takes the column name and one parameter added through
    /// AddFieldParameter. Unknown operators set QueryInvalidOperator and return null.
    /// </summary>
    public string BuildComparisonCondition(string op, SecureRecordBase.DataColumn column, long value, ref ErrorCode errorCode)
    {
        if (op == StringTableLoader.GetString(18245) || op == StringTableLoader.GetString(18253))
            return string.Format(StringTableLoader.GetString(93424), column.Name, AddFieldParameter(column, value, StringTableLoader.GetString(87461)));
        if (op == StringTableLoader.GetString(18241) || op == StringTableLoader.GetString(18249))
            return string.Format(StringTableLoader.GetString(145385), column.Name, AddFieldParameter(column, value, StringTableLoader.GetString(87461)));
        if (op == StringTableLoader.GetString(31430))
            return string.Format(StringTableLoader.GetString(145404), column.Name, AddFieldParameter(column, value, StringTableLoader.GetString(87461)));
        if (op == StringTableLoader.GetString(31426))
            return string.Format(StringTableLoader.GetString(145286), column.Name, AddFieldParameter(column, value, StringTableLoader.GetString(87461)));
        if (op == StringTableLoader.GetString(31438))
            return string.Format(StringTableLoader.GetString(145289), column.Name, AddFieldParameter(column, value, StringTableLoader.GetString(87461)));
        if (op == StringTableLoader.GetString(31434))
            return string.Format(StringTableLoader.GetString(145299), column.Name, AddFieldParameter(column, value, StringTableLoader.GetString(87461)));
        errorCode = ErrorCode.QueryInvalidOperator;
        return null;
    }
    /// <summary>
    /// The clause schema is cast to MxFieldSchema, so a schema of another type throws here.
    /// </summary>
    public virtual string BuildUdfItemKeyClause(Valraria.Model.Query.UdfItemKeyClause clause)
    {
        var cs = new UdfItemKeyBuilder(this, (MxFieldSchema)clause.Schema);
        return cs.GetSql(clause);
    }
    public virtual void BuildUdfItemKeyClause(StringBuilder builder, Valraria.Model.Query.UdfItemKeyClause clause)
    {
        builder.Append(BuildUdfItemKeyClause(clause));
    }
    /// <summary>
    /// The as cast gives SecAccessBuilder a null schema when the clause schema is not a
    /// SecAccessSchema, instead of throwing.
    /// </summary>
    public virtual string BuildSecAccessClause(Valraria.Model.Query.UidKeyClause clause)
    {
        var cs = new SecAccessBuilder(this, clause.GetSchema() as SecAccessSchema);
        return cs.GetSql(clause);
    }
    public virtual void BuildSecAccessClause(StringBuilder builder, Valraria.Model.Query.UidKeyClause clause)
    {
        builder.Append(BuildSecAccessClause(clause));
    }
    /// <summary>
    /// Default days follow the shared rule. The column comes from the schema's Anchor, and the
    /// column is null when there is no anchor.
    /// </summary>
    public DurationClause BuildDuration(DurationSchema schema, IScope scope)
    {
        bool defaultMode = DefaultMode;
        double? defaultValue = defaultMode ? null : (schema.Nullable ? null : (double?)0.0);
        return BuildDurationWithDefault(schema, scope, defaultValue);
    }
    public DurationClause BuildDurationWithDefault(DurationSchema schema, IScope scope, double? defaultValue)
    {
        return CreateDuration(schema, scope, schema.Anchor != null ? GetOrAddFieldBySchema(schema.Anchor, true) : null, defaultValue);
    }
    public DurationClause CreateDuration(DurationSchema schema, IScope scope, SecureRecordBase.DataColumn column, double? defaultValue)
    {
        return new DurationClause(schema, column)
        {
            DefaultDays = defaultValue
        };
    }
    /// <summary>
    /// Differs from BuildDuration in two ways: the column comes from the duration schema itself,
    /// and the default is stored as FallbackDays instead of DefaultDays.
    /// </summary>
    public DurationValueBinding BuildOptionalDuration(DurationSchema schema, IScope scope)
    {
        bool defaultMode = DefaultMode;
        double? defaultValue = defaultMode ? null : (schema.Nullable ? null : (double?)0.0);
        return BuildOptionalDurationWithDefault(schema, scope, defaultValue);
    }
    public DurationValueBinding BuildOptionalDurationWithDefault(DurationSchema schema, IScope scope, double? defaultValue)
    {
        return CreateOptionalDuration(schema, scope, GetOrAddFieldBySchema(schema, true), defaultValue);
    }
    public DurationValueBinding CreateOptionalDuration(DurationSchema schema, IScope scope, SecureRecordBase.DataColumn column, double? defaultValue)
    {
        return new DurationValueBinding(schema, column)
        {
            FallbackDays = defaultValue
        };
    }
    /// <summary>
    /// Same as BuildDateTimeWithFlag with usePresetIfNoValue false. No default value is set for
    /// date-time clauses.
    /// </summary>
    public DateTimeClause2 BuildDateTime(DateTimeSchema schema, IScope scope)
    {
        return CreateDateTime(schema, GetOrAddFieldBySchema(schema, true), scope, false);
    }
    public DateTimeClause2 BuildDateTimeWithFlag(DateTimeSchema schema, IScope scope, bool usePresetIfNoValue)
    {
        return CreateDateTime(schema, GetOrAddFieldBySchema(schema, true), scope, usePresetIfNoValue);
    }
    public DateTimeClause2 CreateDateTime(DateTimeSchema schema, SecureRecordBase.DataColumn column, IScope scope, bool usePresetIfNoValue)
    {
        return new DateTimeClause2(schema, column, usePresetIfNoValue);
    }
    /// <summary>
    /// Date and flag columns are resolved from explicit names rather than from the schema.
    /// </summary>
    public DateTimeFieldMapping BuildDateTimeRange(DateTimeSchema schema, string dateColumnName, string flagColumnName, IScope scope)
    {
        return new DateTimeFieldMapping(schema)
        {
            DateColumn = GetOrAddField(dateColumnName, true),
            FlagColumn = GetOrAddField(flagColumnName, true)
        };
    }
    /// <summary>
    /// Forwards with linkedType Unknown, so no linked-type condition is ever added on this path.
    /// </summary>
    internal void AppendLinkClause(StringBuilder builder, Valraria.Model.Query.LinkClause clause, EntityType entityType, string idColumnName, string numberColumnName)
    {
        AppendLinkedEntityClause(builder, clause.Types, entityType, idColumnName, numberColumnName, clause.Field, EntityType.Unknown);
    }
    /// <summary>
    /// Writes a subquery over the link table. Conditions are collected in a list: the link-type
    /// filter, a correlation tying three link columns to entityType and the outer ID and number
    /// columns, and then either a key filter or an optional linked-type check. The conditions are
    /// joined with a string-table separator inside a select, header and block, followed by a
    /// closing line.
    /// </summary>
    internal void AppendLinkedEntityClause(StringBuilder builder, IEnumerable<int> linkTypes, EntityType entityType, string idColumnName, string numberColumnName, Valraria.Model.Query.MxEntityKeyClause keyClause, EntityType linkedType = EntityType.Unknown)
    {
        var lst = new List<string>();
        LinkColumnMap cm = new LinkColumnMap(Context, Command, null);
        cm.RequireField(StringTableLoader.GetString(46830));
        lst.Add(string.Format(StringTableLoader.GetString(145318), cm.FindOrAddField(StringTableLoader.GetString(29200)).Name, string.Join(StringTableLoader.GetString(29850), linkTypes)));
        lst.Add(string.Format(StringTableLoader.GetString(42515), new object[] { cm.FindOrAddField(StringTableLoader.GetString(136161)).Name, (int)entityType, cm.FindOrAddField(StringTableLoader.GetString(136147)).Name, idColumnName, cm.FindOrAddField(StringTableLoader.GetString(136152)).Name, numberColumnName }));

        // The decision goes in three steps. With no key value, exists is true. Any identified key
        // makes it false. Otherwise it is true only when every key is empty, so a mix of empty and
        // unidentified non-empty keys gives false.
        bool exists;
        if (!keyClause.HasValue)
            exists = true;
        else if (keyClause.Items.Any(PredicateCache.Instance.IsIdentifiedKey))
            exists = false;
        else
            exists = keyClause.Items.All(PredicateCache.Instance.IsEntityKeyEmpty);

        // When exists is false, the key clause is written as a condition on three link columns.
        if (!exists)
        {
            lst.Add(new EntityKeyClauseWriter(cm, StringTableLoader.GetString(136069), StringTableLoader.GetString(136183), StringTableLoader.GetString(136188)).BuildWhere(keyClause));
        }
        else if (linkedType != EntityType.Unknown)
        {
            // With no key filter, the linked type is limited to linkedType, but only when one was given.
            lst.Add(string.Format(StringTableLoader.GetString(93424), cm.FindOrAddField(StringTableLoader.GetString(136069)).Name, (int)linkedType));
        }
        // The first opening line is chosen only when exists is true and the key operator does not
        // start with the string-table prefix. Every other case uses the second line, which is also
        // the one AppendRelatedClauseBody uses.
        builder.AppendLine(exists && !ModelHelpers.SysString.StartWith(keyClause.OP, StringTableLoader.GetString(34670)) ? StringTableLoader.GetString(145331) : StringTableLoader.GetString(145323));
        cm.AppendSelect(builder);
        cm.AppendTableHeader(builder);
        cm.AppendBlock2(builder, JoinNonEmpty(StringTableLoader.GetString(34658), lst));
        builder.AppendLine(StringTableLoader.GetString(145223));
    }

    /// <summary>
    /// Passes the link clause's types, key field and OrRelated flag through to AppendRelatedClause.
    /// </summary>
    internal void AppendLinkFilter(StringBuilder builder, Valraria.Model.Query.LinkClause clause, string idColumnName, string numberColumnName)
    {
        AppendRelatedClause(builder, clause.Types, clause.Field, idColumnName, numberColumnName, clause.OrRelated);
    }
    /// <summary>
    /// Always calls the body with negated false.
    /// </summary>
    internal void AppendRelatedClause(StringBuilder builder, IEnumerable<int> linkTypes, Valraria.Model.Query.MxEntityKeyClause keyClause, string idColumnName, string numberColumnName, bool orRelated)
    {
        AppendRelatedClauseBody(builder, false, linkTypes, keyClause, idColumnName, numberColumnName, orRelated);
    }

    /// <summary>
    /// With orRelated true, the link row is matched on the ID column only. Otherwise it must match
    /// both the ID and the number columns. A key condition is added only when the key clause has a
    /// value and at least one item is an identified entity key; otherwise keys are ignored.
    /// </summary>
    internal void AppendRelatedClauseBody(StringBuilder builder, bool negated, IEnumerable<int> linkTypes, Valraria.Model.Query.MxEntityKeyClause keyClause, string idColumnName, string numberColumnName, bool orRelated)
    {
        var lst = new List<string>();
        OpportunityLinkAccess cm = new OpportunityLinkAccess(Context, Command, StringTableLoader.GetString(77162));
        cm.RequireField(StringTableLoader.GetString(46830));
        lst.Add(string.Format(StringTableLoader.GetString(145318), cm.FindOrAddField(StringTableLoader.GetString(29200)).Name, string.Join(StringTableLoader.GetString(29850), linkTypes)));
        if (orRelated)
            lst.Add(string.Format(StringTableLoader.GetString(93424), cm.FindOrAddField(StringTableLoader.GetString(41070)).Name, idColumnName));
        else
            lst.Add(string.Format(StringTableLoader.GetString(46902), new object[] { cm.FindOrAddField(StringTableLoader.GetString(41070)).Name, idColumnName, cm.FindOrAddField(StringTableLoader.GetString(41077)).Name, numberColumnName }));
        if (keyClause.HasValue)
        {
            if (keyClause.Items.Any(PredicateCache.Instance.IsIdentifiedEntityKey))
            {
                lst.Add(new EntityKeyClauseWriter(cm, StringTableLoader.GetString(46210), StringTableLoader.GetString(46228)).BuildWhere(keyClause));
            }
        }
        builder.AppendLine(StringTableLoader.GetString(145323));
        cm.AppendSelect(builder);
        cm.AppendTableHeader(builder);
        cm.AppendBlock2(builder, JoinNonEmpty(StringTableLoader.GetString(34658), lst));

        builder.AppendLine(StringTableLoader.GetString(145223));
    }
    /// <summary>
    /// The default comes from BuildBooleanWithDefault, which here receives the column resolved from
    /// the schema.
    /// </summary>
    public BooleanClause2 BuildBoolean(BooleanSchema schema, IScope scope)
    {
        return BuildBooleanWithDefault(schema, scope, GetOrAddFieldBySchema(schema, true));
    }
    /// <summary>
    /// The explicit value bypasses DefaultMode and nullability entirely.
    /// </summary>
    public BooleanClause2 BuildBooleanWithValue(BooleanSchema schema, IScope scope, bool value)
    {
        return CreateBoolean(schema, scope, GetOrAddFieldBySchema(schema, true), new bool?(value));
    }
    /// <summary>
    /// With DefaultMode on, or with a nullable schema, the default is null. Otherwise it is true
    /// only for a Table-type schema whose True.Default is set, and false in every other case. A
    /// non-nullable Table schema with True.Default true gets true.
    /// </summary>
    public BooleanClause2 BuildBooleanWithDefault(BooleanSchema schema, IScope scope, SecureRecordBase.DataColumn column)
    {
        bool defaultMode = DefaultMode;
        bool? defaultValue;
        if (defaultMode)
        {
            defaultValue = null;
        }
        else
        {
            bool nullable = schema.Nullable;
            defaultValue = nullable ? (bool?)null : (((schema.Type != BooleanSchema.SchemaType.Table) || (!schema.True.Default)) ? false : true);
        }
        return CreateBoolean(schema, scope, column, defaultValue);
    }
    public BooleanClause2 CreateBoolean(BooleanSchema schema, IScope scope, SecureRecordBase.DataColumn column, bool? defaultValue)
    {
        return new BooleanClause2(schema, column)
        {
            DefaultValue = defaultValue
        };
    }
    /// <summary>
    /// The schema's code ID and the resolved column are passed in, and the default is stored
    /// unchanged.
    /// </summary>
    public EmailAddressEnumClause BuildEmailAddressEnum(EmailAddressEnumSchema schema, string defaultValue = null)
    {
        SecureRecordBase.DataColumn column = GetOrAddFieldBySchema(schema, true);
        return new EmailAddressEnumClause(schema.Code.ID, column)
        {
            DefaultValue = defaultValue
        };
    }
    /// <summary>
    /// Same as BuildEmailAddressEnum, but for a single address binding.
    /// </summary>
    public EmailAddressBinding BuildEmailAddress(EmailAddressSchema schema, string defaultValue = null)
    {
        SecureRecordBase.DataColumn column = GetOrAddFieldBySchema(schema, true);
        return new EmailAddressBinding(schema.Code.ID, column)
        {
            DefaultValue = defaultValue
        };
    }
    /// <summary>
    /// No second column is supplied here. CreateCurrency computes the default itself, so direct
    /// callers of CreateCurrency also get the DefaultMode rule.
    /// </summary>
    public CurrencyBinding BuildCurrency(CurrencySchema schema, IScope scope)
    {
        return CreateCurrency(schema, scope, GetOrAddFieldBySchema(schema, true), null);
    }
    public CurrencyBinding CreateCurrency(CurrencySchema schema, IScope scope, SecureRecordBase.DataColumn column, SecureRecordBase.DataColumn column2)
    {
        bool defaultMode = DefaultMode;
        double? defaultValue = defaultMode ? null : (schema.Nullable ? null : (double?)0.0);
        return new CurrencyBinding(schema, column, column2)
        {
            DefaultValue = defaultValue
        };
    }
    /// <summary>
    /// Resolves the key column and the record-ID column by name and binds both.
    /// </summary>
    public EntityKeyBinding<T> BuildEntityKeyRange<T>(KeySchema schema, string columnName, string recordIdColumnName) where T : MxEntityKeyBase
    {
        return CreateEntityKeyRange<T>(schema, GetOrAddField(columnName, true), GetOrAddField(recordIdColumnName, true));
    }
    public EntityKeyBinding<T> BuildEntityKey<T>(KeySchema schema, string columnName) where T : MxEntityKeyBase
    {
        return CreateEntityKey<T>(schema, GetOrAddField(columnName, true));
    }
    public EntityKeyBinding<T> CreateEntityKeyRange<T>(MxFieldSchema schema, SecureRecordBase.DataColumn column, SecureRecordBase.DataColumn recordIdColumn) where T : MxEntityKeyBase
    {
        return new EntityKeyBinding<T>(schema, column, recordIdColumn);
    }
    public EntityKeyBinding<T> CreateEntityKey<T>(MxFieldSchema schema, SecureRecordBase.DataColumn column) where T : MxEntityKeyBase
    {
        return new EntityKeyBinding<T>(schema, column);
    }

    /// <summary>
    /// Identifies the schema by name instead of by schema object; the columns are still resolved by
    /// name.
    /// </summary>
    public EntityKeyBinding<T> BuildNamedEntityKeyRange<T>(string schemaName, string columnName, string recordIdColumnName) where T : MxEntityKeyBase
    {
        return new EntityKeyBinding<T>(schemaName, GetOrAddField(columnName, true), GetOrAddField(recordIdColumnName, true));
    }
    public EntityKeyBinding<T> CreateNamedEntityKeyRange<T>(string schemaName, SecureRecordBase.DataColumn column, SecureRecordBase.DataColumn recordIdColumn) where T : MxEntityKeyBase
    {
        return new EntityKeyBinding<T>(schemaName, column, recordIdColumn);
    }
    /// <summary>
    /// Only the schema's code ID is used. CreateAliasedKey resolves all three named columns, in the
    /// order entity type, identifier and record ID.
    /// </summary>
    public SecureRecordBase.ColumnBinding BuildAliasedKey(KeySchema schema, string entityTypeColumnName, string identifierColumnName, string recordIdColumnName)
    {
        return CreateAliasedKey(schema.Code.ID, entityTypeColumnName, identifierColumnName, recordIdColumnName);
    }
    public SecureRecordBase.ColumnBinding CreateAliasedKey(string schemaCode, string entityTypeColumnName, string identifierColumnName, string recordIdColumnName)
    {
        return new AliasedKeyClause(schemaCode, GetOrAddField(entityTypeColumnName, true), GetOrAddField(identifierColumnName, true), GetOrAddField(recordIdColumnName, true));
    }
}
