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

    protected abstract string ResolveColumnName(string value);
    protected abstract string FormatValue(MxFieldSchema value);

    public CustomSortClause BuildCustomSort(CustomSortSchema c, string d)
    {
        return new CustomSortClause(
            c.Code.ID,
            GetOrAddFieldBySchema(c, true),
            GetOrAddField(d, true));
    }
    internal EmailClause2 BuildEmailFilter(EmailSchema c, IScope scope)
    {
        // The first matching code wins, so the order of these checks decides the category; a code
        // matching none uses category 1, the same as the first check.
        if (c.Code.Any(StringTableLoader.GetString(54608)))
            return BuildEmailItems(1, c, scope);
        if (c.Code.Any(StringTableLoader.GetString(54623)))
            return BuildEmailItems(2, c, scope);
        if (c.Code.Any(StringTableLoader.GetString(54630)))
            return BuildEmailItems(3, c, scope);
        return BuildEmailItems(1, c, scope);
    }
    internal EmailClause2 BuildEmailItems(int category, EmailSchema c, IScope scope)
    {
        var cs = new EmailClause2(c);
        // With no scope, only the single default property is bound rather than every property of
        // the schema.
        var e = scope != null ? scope.GetScope() : Valraria.Model.Extensions.AsEnumerable(StringTableLoader.GetString(54347));
        foreach (var i in e)
        {
            var p = c[i];
            if (p == null)
                continue;
            // Properties matching these codes are skipped entirely and get no column binding.
            if (p.Code.Any(StringTableLoader.GetString(46681), StringTableLoader.GetString(59885)))
                continue;

            // The category number is formatted into the column name, so each category binds its
            // own set of columns.
            if (p.Code.Any(StringTableLoader.GetString(52229)))
                cs.Items.Add(CreateStringAccessorForSchema((StringSchema)p, GetOrAddField(string.Format(StringTableLoader.GetString(143455), category), true)));
            else
                cs.Items.Add(CreateStringAccessorForSchema((StringSchema)p, GetOrAddField(string.Format(StringTableLoader.GetString(143477), category), true)));
        }
        return cs;
    }

    internal SecureRecordBase.ColumnBinding BuildKeyExpression(KeySchema c, string d, string e, string f)
    {
        return new KeyClause(c, e, f, GetOrAddField(d, true));
    }
    public SecureRecordBase.ColumnBinding BuildEntityKeyEnum<T>(MxEntityKeyEnum2Schema c, string d, string e) where T : MxEntityKeyBase
    {
        return new EntityKeyEnumClause<T>(c,
            GetOrAddField(d, true), GetOrAddField(e, true));
    }
    public SecureRecordBase.ColumnBinding BuildFieldReference(MxFieldSchema c)
    {
        return new FieldReferenceClause(c.Code.ID);
    }
    internal UdfItemSchemaMapping BuildUdfItems(UdfItemSchema c, IScope scope)
    {
        var cs = new UdfItemSchemaMapping(c);
        // Without a scope, only the one default item is considered, and it is handled by the key
        // branch below.
        var e = scope == null ? Valraria.Model.Extensions.AsEnumerable(StringTableLoader.GetString(16533)) : scope.GetScope();
        foreach (var i in e)
        {
            var p = c.GetProperty(i);
            if (p == null)
                continue;
            // Key items are bound through BuildNullableKey and go no further; the continue keeps
            // them out of the checks that follow.
            if (p.Code.Any(StringTableLoader.GetString(16533)))
            {
                cs.Items.Add(BuildNullableKey((KeySchema)p));
                continue;
            }

            if (p.Code.Any(StringTableLoader.GetString(17891), StringTableLoader.GetString(16462)))
            {
                // These items bind to the column of the parent schema, not to a column of their
                // own.
                cs.Items.Add(new UdfItemClause2(p.Code.ID, c, GetOrAddFieldBySchema(c, true)));
                continue;
            }
        }
        return cs;
    }
    public KeyDefaultClause BuildNullableKey(KeySchema c)
    {
        bool nullable = c.Nullable;
        // A non-nullable key falls back to 0; a nullable one keeps null so absent values stay
        // absent.
        int? defaultValue = nullable ? (int?)null : 0;
        return BuildKeyWithDefault(c, defaultValue);
    }
    public KeyDefaultClause BuildKeyWithDefault(KeySchema c, int? d)
    {
        // When DefaultMode is on, the supplied default is dropped and the key binding gets null,
        // so no fallback value is applied.
        bool defaultMode = DefaultMode;
        d = defaultMode ? null : d;
        return CreateKeyNode(c, GetOrAddFieldBySchema(c, true), d);
    }
    public KeyDefaultClause CreateKeyNode(KeySchema c, SecureRecordBase.DataColumn d, int? e)
    {
        return new KeyDefaultClause(c, d)
        {
            DefaultValue = e
        };
    }
    public RefLongClause BuildRefLong(RefLongSchema c, IScope d, long? e = default(long?))
    {
        return new RefLongClause(c, GetOrAddFieldBySchema(c, true))
        {
            DefaultValue = e
        };
    }
    internal PhoneClause2 BuildPhoneFilter(PhoneSchema c, IScope scope)
    {
        // Same first-match rule as the email filter, with four categories and category 1 as the
        // fallback.
        if (c.Code.Any(StringTableLoader.GetString(54587)))
            return BuildPhoneItems(1, c, scope);
        if (c.Code.Any(StringTableLoader.GetString(54466)))
            return BuildPhoneItems(2, c, scope);
        if (c.Code.Any(StringTableLoader.GetString(54473)))
            return BuildPhoneItems(3, c, scope);
        if (c.Code.Any(StringTableLoader.GetString(54480)))
            return BuildPhoneItems(4, c, scope);
        return BuildPhoneItems(1, c, scope);
    }
    internal PhoneClause2 BuildPhoneItems(int category, PhoneSchema c, IScope scope)
    {
        var cs = new PhoneClause2(c);
        var e = scope != null ? scope.GetScope() : Valraria.Model.Extensions.AsEnumerable(StringTableLoader.GetString(60627));
        foreach (var i in e)
        {
            var p = c[i];
            if (p == null)
                continue;
            if (p.Code.Any(StringTableLoader.GetString(46681), StringTableLoader.GetString(59885)))
                continue;

            // Three column families exist for phones, chosen by code; anything not matching the
            // first two uses the third.
            if (p.Code.Any(StringTableLoader.GetString(52229)))
                cs.Items.Add(CreateStringAccessorForSchema((StringSchema)p, GetOrAddField(string.Format(StringTableLoader.GetString(143487), category), true)));
            else if (p.Code.Any(StringTableLoader.GetString(36124)))
                cs.Items.Add(CreateStringAccessorForSchema((StringSchema)p, GetOrAddField(string.Format(StringTableLoader.GetString(143381), category), true)));
            else
                cs.Items.Add(CreateStringAccessorForSchema((StringSchema)p, GetOrAddField(string.Format(StringTableLoader.GetString(143393), category), true)));
        }
        return cs;
    }
    public StringEnumClause2 BuildStringEnum(StringEnumSchema c, IScope scope)
    {
        // Only custom-field codes produce a clause; any other code returns null, so callers must
        // handle a null result.
        if (c.Code is UdfFieldCode)
        {
            return CreateStringEnum(c, GetOrAddFieldBySchema(c, true), scope);
        }
        return null;
    }
    public StringEnumClause2 CreateStringEnum(StringEnumSchema c, SecureRecordBase.DataColumn d, IScope scope)
    {
        return new StringEnumClause2(c, d);
    }
    public HyperlinkClause BuildHyperlink(HyperlinkSchema c, string d = null)
    {
        SecureRecordBase.DataColumn e = GetOrAddFieldBySchema(c, true);
        return new HyperlinkClause(c, e)
        {
            DefaultValue = d
        };
    }
    public RefIntegerClause BuildRefInteger(RefIntegerSchema c, IScope d)
    {
        bool nullable = c.Nullable;
        int? defaultValue = nullable ? (int?)null : 0;
        return BuildRefIntegerWithDefault(c, d, defaultValue);
    }
    public RefIntegerClause BuildRefIntegerWithDefault(RefIntegerSchema c, IScope d, int? e)
    {
        bool defaultMode = DefaultMode;
        e = defaultMode ? null : e;
        return CreateRefInteger(c, d, GetOrAddFieldBySchema(c, true), e);
    }
    public RefIntegerClause CreateRefInteger(RefIntegerSchema c, IScope d, SecureRecordBase.DataColumn e, int? f)
    {
        return new RefIntegerClause(c, e)
        {
            DefaultValue = f
        };
    }

    public ColumnValueWriter BuildInteger(IntegerSchema c, IScope d)
    {
        bool defaultMode = DefaultMode;
        // DefaultMode overrides nullability here, so the default is null in that mode even for
        // non-nullable fields; otherwise non-nullable fields default to 0.
        int? defaultValue = defaultMode ? null : (c.Nullable ? null : (int?)0);
        return BuildIntegerWithDefault(c, d, defaultValue);
    }
    public ColumnValueWriter BuildIntegerWithDefault(IntegerSchema c, IScope d, int? e)
    {
        return CreateInteger(c, d, GetOrAddFieldBySchema(c, true), e);
    }
    public ColumnValueWriter CreateInteger(IntegerSchema c, IScope d, SecureRecordBase.DataColumn e, int? f)
    {
        return new ColumnValueWriter(c, e)
        {
            DefaultValue = f
        };
    }
    public SecureRecordBase.ColumnBinding BuildSalesStageKey<T>(MxEntityKeySchema c) where T : SalesStageKey
    {
        return new EntityKeyMapper<T>(
            c.Code.ID,
            GetOrAddFieldBySchema(c, true),
            c.Nullable
            );
    }
    public void AppendClause(StringBuilder c, string d)
    {
        // Null or empty text appends nothing, so no empty wrapper is written around a missing
        // clause.
        if (string.IsNullOrEmpty(d))
            return;
        c.AppendLine(StringTableLoader.GetString(143403));
        {
            c.Append(d);
        }
        c.AppendLine(StringTableLoader.GetString(29854));
    }
    public string BuildGroupByList(MxMultiValueSchema c, Valraria.Model.Access.ReadOption d)
    {
        // No read option or no grouping gives null rather than an empty string.
        if (d == null || !d.HasGroupBy)
            return null;

        var sbSql = new StringBuilder(1024);
        bool first = true;
        foreach (var key in d.GroupBy)
        {
            var f1 = c[key];
            // Keys with no matching field, or whose field has no column yet, are skipped silently,
            // so the list can end up empty.
            if (f1 == null)
                continue;

            var column = ResolveGroupColumn(f1);
            if (column == null)
                continue;

            // The separator goes only between entries, so skipped keys never leave a dangling
            // separator.
            if (!first)
                sbSql.AppendLine(StringTableLoader.GetString(30457));
            else
                first = false;
            sbSql.Append(StringTableLoader.GetString(16626));
            sbSql.Append(column);
        }
        return sbSql.ToString();
    }

    protected virtual string ResolveGroupColumn(MxFieldSchema c)
    {
        // Only columns already registered are looked up; this never adds a new one.
        var field = FindFieldBySchema(c);
        if (field == null)
            return null;
        return GetColumnName(field);
    }

    internal string GetColumnName(SecureRecordBase.DataColumn c)
    {
        return c.Name;
    }

    public virtual string BuildCaseStatusGroupKey(Valraria.Model.Query.CaseStatusGroupKeyClause c)
    {
        var cs = new CaseStatusGroupKeyBuilder(this, c.Schema);
        return cs.GetSql(c);
    }
    public virtual void BuildCaseStatusGroupKey(StringBuilder c, Valraria.Model.Query.CaseStatusGroupKeyClause d)
    {
        c.Append(BuildCaseStatusGroupKey(d));
    }
    public virtual void AppendExistsClause(StringBuilder c, Valraria.Model.Query.ExistsClause d)
    {
        new ExistsClauseBuilder(this, ExistsClauseBuilder.CreateMapper(Context, Command, d.ObjectType)).WriteExists(c, d);
    }
    public string BuildUidKeyClause(Valraria.Model.Query.UidKeyClause c, string d, string e)
    {
        var builder = new UidEntityKeyBuilder();
        builder.keyPrefix = d;
        builder.owner = this;
        builder.keySuffix = e;
        var keyClause = new Valraria.Model.Query.MxEntityKeyClause(c.OP, (KeySchema)c.Schema);
        // All UID keys are matched against a single fixed column, with each key rebuilt from the
        // given prefix and suffix.
        var writer = new EntityKeyClauseWriter(this, FindOrAddField(StringTableLoader.GetString(46884)), null);
        keyClause.SetValues(c.Items.Select<UidKey, MxEntityKey>(builder.BuildEntityKey));
        return writer.BuildWhere(keyClause);
    }
    public void AppendLongClause(StringBuilder c, Valraria.Model.Query.LongClause d)
    {
        var cs = new LongClauseBuilder(this, d.Schema);
        cs.AppendSql(c, d);
    }
    public string BuildRangeCondition(string c, SecureRecordBase.DataColumn d, long e, long f, ref ErrorCode i)
    {
        // Both bounds are sent as separate parameters rather than placed in the SQL text; an
        // unknown operator sets the error code and returns null.
        if (c == StringTableLoader.GetString(31543))
            return string.Format(StringTableLoader.GetString(143421), d.Name, AddFieldParameter(d, e, StringTableLoader.GetString(87461)), AddFieldParameter(d, f, StringTableLoader.GetString(87461)));
        if (c == StringTableLoader.GetString(31550))
            return string.Format(StringTableLoader.GetString(145365), d.Name, AddFieldParameter(d, e, StringTableLoader.GetString(87461)), AddFieldParameter(d, f, StringTableLoader.GetString(87461)));
        i = ErrorCode.QueryInvalidOperator;
        return null;
    }
    public string BuildComparisonCondition(string c, SecureRecordBase.DataColumn d, long e, ref ErrorCode f)
    {
        // Each pair of operator spellings maps to the same SQL pattern. Anything unmatched sets
        // QueryInvalidOperator and returns null, so callers must check the error code as well as
        // the result.
        if (c == StringTableLoader.GetString(18245) || c == StringTableLoader.GetString(18253))
            return string.Format(StringTableLoader.GetString(93424), d.Name, AddFieldParameter(d, e, StringTableLoader.GetString(87461)));
        if (c == StringTableLoader.GetString(18241) || c == StringTableLoader.GetString(18249))
            return string.Format(StringTableLoader.GetString(145385), d.Name, AddFieldParameter(d, e, StringTableLoader.GetString(87461)));
        if (c == StringTableLoader.GetString(31430))
            return string.Format(StringTableLoader.GetString(145404), d.Name, AddFieldParameter(d, e, StringTableLoader.GetString(87461)));
        if (c == StringTableLoader.GetString(31426))
            return string.Format(StringTableLoader.GetString(145286), d.Name, AddFieldParameter(d, e, StringTableLoader.GetString(87461)));
        if (c == StringTableLoader.GetString(31438))
            return string.Format(StringTableLoader.GetString(145289), d.Name, AddFieldParameter(d, e, StringTableLoader.GetString(87461)));
        if (c == StringTableLoader.GetString(31434))
            return string.Format(StringTableLoader.GetString(145299), d.Name, AddFieldParameter(d, e, StringTableLoader.GetString(87461)));
        f = ErrorCode.QueryInvalidOperator;
        return null;
    }
    public virtual string BuildUdfItemKeyClause(Valraria.Model.Query.UdfItemKeyClause c)
    {
        var cs = new UdfItemKeyBuilder(this, (MxFieldSchema)c.Schema);
        return cs.GetSql(c);
    }
    public virtual void BuildUdfItemKeyClause(StringBuilder c, Valraria.Model.Query.UdfItemKeyClause d)
    {
        c.Append(BuildUdfItemKeyClause(d));
    }
    public virtual string BuildSecAccessClause(Valraria.Model.Query.UidKeyClause c)
    {
        var cs = new SecAccessBuilder(this, c.GetSchema() as SecAccessSchema);
        return cs.GetSql(c);
    }
    public virtual void BuildSecAccessClause(StringBuilder c, Valraria.Model.Query.UidKeyClause d)
    {
        c.Append(BuildSecAccessClause(d));
    }
    public DurationClause BuildDuration(DurationSchema c, IScope d)
    {
        bool defaultMode = DefaultMode;
        // In DefaultMode the default is null; otherwise non-nullable durations default to 0.0
        // days.
        double? defaultValue = defaultMode ? null : (c.Nullable ? null : (double?)0.0);
        return BuildDurationWithDefault(c, d, defaultValue);
    }
    public DurationClause BuildDurationWithDefault(DurationSchema c, IScope d, double? e)
    {
        // The column comes from the anchor schema, not the duration itself, and is null when there
        // is no anchor.
        return CreateDuration(c, d, c.Anchor != null ? GetOrAddFieldBySchema(c.Anchor, true) : null, e);
    }
    public DurationClause CreateDuration(DurationSchema c, IScope d, SecureRecordBase.DataColumn e, double? f)
    {
        return new DurationClause(c, e)
        {
            DefaultDays = f
        };
    }
    public DurationValueBinding BuildOptionalDuration(DurationSchema c, IScope d)
    {
        bool defaultMode = DefaultMode;
        double? defaultValue = defaultMode ? null : (c.Nullable ? null : (double?)0.0);
        return BuildOptionalDurationWithDefault(c, d, defaultValue);
    }
    public DurationValueBinding BuildOptionalDurationWithDefault(DurationSchema c, IScope d, double? e)
    {
        return CreateOptionalDuration(c, d, GetOrAddFieldBySchema(c, true), e);
    }
    public DurationValueBinding CreateOptionalDuration(DurationSchema c, IScope d, SecureRecordBase.DataColumn e, double? f)
    {
        return new DurationValueBinding(c, e)
        {
            FallbackDays = f
        };
    }
    public DateTimeClause2 BuildDateTime(DateTimeSchema c, IScope d)
    {
        return CreateDateTime(c, GetOrAddFieldBySchema(c, true), d, false);
    }
    public DateTimeClause2 BuildDateTimeWithFlag(DateTimeSchema c, IScope d, bool e)
    {
        return CreateDateTime(c, GetOrAddFieldBySchema(c, true), d, e);
    }
    public DateTimeClause2 CreateDateTime(DateTimeSchema c, SecureRecordBase.DataColumn d, IScope e, bool f)
    {
        return new DateTimeClause2(c, d, f);
    }
    public DateTimeFieldMapping BuildDateTimeRange(DateTimeSchema c, string d, string e, IScope f)
    {
        return new DateTimeFieldMapping(c)
        {
            DateColumn = GetOrAddField(d, true),
            FlagColumn = GetOrAddField(e, true)
        };
    }
    internal void AppendLinkClause(StringBuilder c, Valraria.Model.Query.LinkClause d, EntityType e, string f, string i)
    {
        AppendLinkedEntityClause(c, d.Types, e, f, i, d.Field, EntityType.Unknown);
    }
    internal void AppendLinkedEntityClause(StringBuilder c, IEnumerable<int> d, EntityType e, string f, string i, Valraria.Model.Query.MxEntityKeyClause k, EntityType l = EntityType.Unknown)
    {
        var lst = new List<string>();
        LinkColumnMap cm = new LinkColumnMap(Context, Command, null);
        cm.RequireField(StringTableLoader.GetString(46830));
        // The type ids are joined straight into the SQL text as ints, not passed as parameters;
        // only integer values pass through here.
        lst.Add(string.Format(StringTableLoader.GetString(145318), cm.FindOrAddField(StringTableLoader.GetString(29200)).Name, string.Join(StringTableLoader.GetString(29850), d)));
        // The entity type enum is cast to its int value before being formatted into the condition.
        lst.Add(string.Format(StringTableLoader.GetString(42515), new object[] { cm.FindOrAddField(StringTableLoader.GetString(136161)).Name, (int)e, cm.FindOrAddField(StringTableLoader.GetString(136147)).Name, f, cm.FindOrAddField(StringTableLoader.GetString(136152)).Name, i }));

        bool exists;
        // A missing key value or a set of only empty keys counts as "exists" with no key
        // condition. Any identified key forces an explicit key condition, even when empty keys are
        // also present.
        if (!k.HasValue)
            exists = true;
        else if (k.Items.Any(PredicateCache.Instance.IsIdentifiedKey))
            exists = false;
        else
            exists = k.Items.All(PredicateCache.Instance.IsEntityKeyEmpty);

        if (!exists)
        {
            lst.Add(new EntityKeyClauseWriter(cm, StringTableLoader.GetString(136069), StringTableLoader.GetString(136183), StringTableLoader.GetString(136188)).BuildWhere(k));
        }
        else if (l != EntityType.Unknown)
        {
            // With no key filter, the linked type is limited to l, but only when one was given.
            lst.Add(string.Format(StringTableLoader.GetString(93424), cm.FindOrAddField(StringTableLoader.GetString(136069)).Name, (int)l));
        }
        // The opening keyword depends on both the exists result and the operator prefix, so the
        // same subquery serves positive and negated forms.
        c.AppendLine(exists && !ModelHelpers.SysString.StartWith(k.OP, StringTableLoader.GetString(34670)) ? StringTableLoader.GetString(145331) : StringTableLoader.GetString(145323));
        cm.AppendSelect(c);
        cm.AppendTableHeader(c);
        // Conditions are joined by the separator while empty entries are left out, which covers a
        // key writer that yields nothing.
        cm.AppendBlock2(c, JoinNonEmpty(StringTableLoader.GetString(34658), lst));
        c.AppendLine(StringTableLoader.GetString(145223));
    }

    internal void AppendLinkFilter(StringBuilder c, Valraria.Model.Query.LinkClause d, string e, string f)
    {
        AppendRelatedClause(c, d.Types, d.Field, e, f, d.OrRelated);
    }
    internal void AppendRelatedClause(StringBuilder c, IEnumerable<int> d, Valraria.Model.Query.MxEntityKeyClause e, string f, string i, bool k)
    {
        AppendRelatedClauseBody(c, false, d, e, f, i, k);
    }

    internal void AppendRelatedClauseBody(StringBuilder c, bool d, IEnumerable<int> e, Valraria.Model.Query.MxEntityKeyClause f, string i, string k, bool l)
    {
        var lst = new List<string>();
        OpportunityLinkAccess cm = new OpportunityLinkAccess(Context, Command, StringTableLoader.GetString(77162));
        cm.RequireField(StringTableLoader.GetString(46830));
        lst.Add(string.Format(StringTableLoader.GetString(145318), cm.FindOrAddField(StringTableLoader.GetString(29200)).Name, string.Join(StringTableLoader.GetString(29850), e)));
        // When OrRelated is set, only the first link column is matched; otherwise both columns
        // must match their given values.
        if (l)
            lst.Add(string.Format(StringTableLoader.GetString(93424), cm.FindOrAddField(StringTableLoader.GetString(41070)).Name, i));
        else
            lst.Add(string.Format(StringTableLoader.GetString(46902), new object[] { cm.FindOrAddField(StringTableLoader.GetString(41070)).Name, i, cm.FindOrAddField(StringTableLoader.GetString(41077)).Name, k }));
        if (f.HasValue)
        {
            // A key condition is added only when at least one key is identified; empty keys add no
            // restriction.
            if (f.Items.Any(PredicateCache.Instance.IsIdentifiedEntityKey))
            {
                lst.Add(new EntityKeyClauseWriter(cm, StringTableLoader.GetString(46210), StringTableLoader.GetString(46228)).BuildWhere(f));
            }
        }
        c.AppendLine(StringTableLoader.GetString(145323));
        cm.AppendSelect(c);
        cm.AppendTableHeader(c);
        cm.AppendBlock2(c, JoinNonEmpty(StringTableLoader.GetString(34658), lst));

        c.AppendLine(StringTableLoader.GetString(145223));
    }
    public BooleanClause2 BuildBoolean(BooleanSchema c, IScope d)
    {
        return BuildBooleanWithDefault(c, d, GetOrAddFieldBySchema(c, true));
    }
    /// <summary>
    /// The given value is used as the default as is, ignoring DefaultMode and nullability.
    /// </summary>
    public BooleanClause2 BuildBooleanWithValue(BooleanSchema c, IScope d, bool e)
    {
        return CreateBoolean(c, d, GetOrAddFieldBySchema(c, true), new bool?(e));
    }
    public BooleanClause2 BuildBooleanWithDefault(BooleanSchema c, IScope d, SecureRecordBase.DataColumn e)
    {
        bool defaultMode = DefaultMode;
        bool? defaultValue;
        if (defaultMode)
        {
            defaultValue = null;
        }
        else
        {
            bool nullable = c.Nullable;
            // When not in DefaultMode and not nullable, the default is true only for table-type
            // schemas whose true option is marked default; every other case defaults to false.
            defaultValue = nullable ? (bool?)null : (((c.Type != BooleanSchema.SchemaType.Table) || (!c.True.Default)) ? false : true);
        }
        return CreateBoolean(c, d, e, defaultValue);
    }
    public BooleanClause2 CreateBoolean(BooleanSchema c, IScope d, SecureRecordBase.DataColumn e, bool? f)
    {
        return new BooleanClause2(c, e)
        {
            DefaultValue = f
        };
    }
    public EmailAddressEnumClause BuildEmailAddressEnum(EmailAddressEnumSchema c, string d = null)
    {
        SecureRecordBase.DataColumn e = GetOrAddFieldBySchema(c, true);
        return new EmailAddressEnumClause(c.Code.ID, e)
        {
            DefaultValue = d
        };
    }
    public EmailAddressBinding BuildEmailAddress(EmailAddressSchema c, string d = null)
    {
        SecureRecordBase.DataColumn e = GetOrAddFieldBySchema(c, true);
        return new EmailAddressBinding(c.Code.ID, e)
        {
            DefaultValue = d
        };
    }
    public CurrencyBinding BuildCurrency(CurrencySchema c, IScope d)
    {
        return CreateCurrency(c, d, GetOrAddFieldBySchema(c, true), null);
    }
    public CurrencyBinding CreateCurrency(CurrencySchema c, IScope d, SecureRecordBase.DataColumn e, SecureRecordBase.DataColumn f)
    {
        bool defaultMode = DefaultMode;
        // DefaultMode gives null; otherwise non-nullable currency defaults to 0.0. The second
        // column comes from the caller and is null when built through BuildCurrency.
        double? defaultValue = defaultMode ? null : (c.Nullable ? null : (double?)0.0);
        return new CurrencyBinding(c, e, f)
        {
            DefaultValue = defaultValue
        };
    }
    public EntityKeyBinding<T> BuildEntityKeyRange<T>(KeySchema c, string d, string e) where T : MxEntityKeyBase
    {
        return CreateEntityKeyRange<T>(c, GetOrAddField(d, true), GetOrAddField(e, true));
    }
    public EntityKeyBinding<T> BuildEntityKey<T>(KeySchema c, string d) where T : MxEntityKeyBase
    {
        return CreateEntityKey<T>(c, GetOrAddField(d, true));
    }
    public EntityKeyBinding<T> CreateEntityKeyRange<T>(MxFieldSchema c, SecureRecordBase.DataColumn d, SecureRecordBase.DataColumn e) where T : MxEntityKeyBase
    {
        return new EntityKeyBinding<T>(c, d, e);
    }
    public EntityKeyBinding<T> CreateEntityKey<T>(MxFieldSchema c, SecureRecordBase.DataColumn d) where T : MxEntityKeyBase
    {
        return new EntityKeyBinding<T>(c, d);
    }

    public EntityKeyBinding<T> BuildNamedEntityKeyRange<T>(string c, string d, string e) where T : MxEntityKeyBase
    {
        return new EntityKeyBinding<T>(c, GetOrAddField(d, true), GetOrAddField(e, true));
    }
    public EntityKeyBinding<T> CreateNamedEntityKeyRange<T>(string c, SecureRecordBase.DataColumn d, SecureRecordBase.DataColumn e) where T : MxEntityKeyBase
    {
        return new EntityKeyBinding<T>(c, d, e);
    }
    public SecureRecordBase.ColumnBinding BuildAliasedKey(KeySchema c, string d, string e, string f)
    {
        return CreateAliasedKey(c.Code.ID, d, e, f);
    }
    public SecureRecordBase.ColumnBinding CreateAliasedKey(string c, string d, string e, string f)
    {
        // Three named columns are registered or reused, one for each part of the aliased key.
        return new AliasedKeyClause(c, GetOrAddField(d, true), GetOrAddField(e, true), GetOrAddField(f, true));
    }
}
