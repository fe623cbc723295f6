/*
 * Builds SQL for email fields: it turns an EmailClause's items, each carrying Addr, Shift or
 * DefAdd values, into a tree of logical clauses or straight into SQL text. It also binds
 * email-related schema fields to column accessors and maps field names and email-type codes to
 * stored column names. OnBeforeBuild registers the needed columns and CreateField gives each known
 * name its SQL type, so a name must be known to CreateField before it can be registered. The
 * nested StringFieldClause and LookupFieldClause set the SQL for empty values and comparisons on
 * plain string columns and on lookups by reference type id.
 */
using Valraria.Model.Query;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Data;
using System.Data.SqlClient;
using Valraria;
using Valraria.Model;

internal class EmailQueryBuilder : SqlClauseBuilder
{
    public EmailQueryBuilder(IAccessContext context, SqlCommand command, string prefix = "EM")
        : base(context, command, StringTableLoader.GetString(98769), prefix)
    {
    }

    internal Clause BuildFieldClause(EmailClause c, IEmailField value)
    {
        // Each property present on the item adds one sub-clause, and all of them must hold;
        // Simplify then collapses the tree, for example when only one sub-clause was added.
        LogicalClause clause = new LogicalClause("And");

        // DefAdd must carry a value, while Shift and Addr only need the property to be present.
        if (value.HasPropertyValue("DefAdd"))
            clause.Clauses.Add(new BooleanClause("Eq", c.Schema["DefAdd"] as BooleanSchema, value.Property<IBooleanValue>("DefAdd")));

        // "¹" is passed on only when it appears after the first character of OP: for OP "Q¹"
        // IndexOf returns 1, so "¹" is used; for OP "¹" it returns 0, so "Eq" is used.
        if (value.HasProperty("Shift"))
            clause.Clauses.Add(new StringClause(ModelHelpers.SysString.IndexOf(c.OP, "¹", 0) > 0 ? "¹" : "Eq", c.Schema["Shift"] as StringSchema, value.Property<IStringValue>("Shift")));

        if (value.HasProperty("Addr"))
            clause.Clauses.Add(new StringClause(ModelHelpers.SysString.IndexOf(c.OP, "¹", 0) > 0 ? "¹" : "Eq", c.Schema["Addr"] as StringSchema, value.Property<IStringValue>("Addr")));

        return LogicalClause.Simplify(clause);
    }

    internal Clause BuildEmailClause(EmailClause c)
    {
        Clause result;
        // The outer join depends on OP: a "Q" prefix with "¹" anywhere gives Or, no "Q" prefix
        // with "¹" gives Not Or, and no "¹" gives And; for example "Q¹" gives Or, "¹" gives Not Or
        // and "Eq" gives And.
        if (ModelHelpers.SysString.StartWith(c.OP, "Q"))
        {
            result = (ModelHelpers.SysString.IndexOf(c.OP, "¹", 0) >= 0 ? new LogicalClause("Or") : new LogicalClause("And"));
        }
        else
        {
            result = (ModelHelpers.SysString.IndexOf(c.OP, "¹", 0) >= 0 ? new LogicalClause("Not Or") : new LogicalClause("And"));
        }
        foreach (var clause in c.Items)
        {
            (result as LogicalClause).Clauses.Add(BuildFieldClause(c, clause));
        }

        return LogicalClause.Simplify(result);
    }

    internal string ToQueryString(EmailClause c)
    {
        string val;
        // List.TrueForAll returns true for an empty list, so a clause with no items also takes
        // this shortcut, with an empty sequence of values.
        if (c.Items.TrueForAll(e => Scope.HasOnly(e, "Addr"))) // all items have only Addr, for a shortcut.
            val = ToSqlWithOption(new StringClause(c.OP, c.Schema["Addr"] as StringSchema, c.Items.Select(e => e.Property<IStringValue>("Addr"))), null);
        else
            val = JoinWithSeparator("$clause", ClauseVisitor.HasPrefix(c.OP), c.Items.Select(e => JoinItemClauses(ClauseVisitor.NormalizePrefix(c.OP), c.Schema, e)));
        return val;
    }

    internal string JoinItemClauses(string op, EmailSchema sch, IEmailField val)
    {
        var items = new List<string>(4);
        foreach (var kv in val.GetProperties())
        {
            // Properties whose key has no field in the email schema are skipped.
            MxFieldSchema _Sch = sch[kv.Key];
            if (_Sch == null)
                continue;
            // A known field whose code is neither Addr, Shift nor DefAdd adds a null entry,
            // leaving it to JoinNonEmpty to handle.
            string item =
                _Sch.Code.Any("Addr", "Shift") ? ToSqlWithOption(new StringClause(op, _Sch as StringSchema, kv.Value as IStringValue), null) :
                _Sch.Code.Any("DefAdd") ? ToSqlWithOption(new BooleanClause(op, _Sch as BooleanSchema, kv.Value as IBooleanValue), null) :
                null;
            items.Add(item);
        }
        return JoinNonEmpty("{", items);
    }

    // email schema
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema col, IScope scope)
    {
        // The order matters: whole email groups are checked first, then boolean fields, then the
        // two named string codes, and anything else goes to the base builder.
        if (col is EmailSchema) return CreateEmailGroup(col as EmailSchema, scope);
        if (col is BooleanSchema) return BuildBooleanWithValue(col as BooleanSchema, scope, false);

        if (col.Code.Equals("Cust_Shift")) return CreateStringColumn(col as StringSchema);
        if (col.Code.Equals("Addr")) return CreateStringAccessorWithDefault(col as StringSchema, "");

        return base.ResolveFieldType(col, scope);
    }

    internal StringAccessor CreateStringColumn(StringSchema sch)
    {
        return new StringAccessor(sch.Code.ID, GetOrAddField("Addr", true)) { DefaultValue = "" };
    }

    internal EmailClause2 CreateEmailGroup(EmailSchema sch, IScope scope)
    {
        var result = new EmailClause2(sch);
        // With no scope given, the group reads only Addr.
        result.Items.AddRange(BuildMultiValueProperties(sch, scope ?? new Scope("Addr")));
        return result;
    }

    internal EmailClause2 CreateScopedEmailGroup(SqlClauseBuilder builder, EmailSchema sch, IScope scope, SecureRecordBase.TypedAliasedName alias)
    {
        var result = new EmailClause2(sch);
        result.Items.AddRange(BuildMultiValueProperties(sch, scope ?? new Scope("Addr")));
        // Each item's field names are remapped through the alias. Three known names get a suffix
        // of the schema index plus one, so Index 2 maps one of them to NoMatch.Shift_3. Any other
        // name f is formatted with the number first, giving NoMatch.3_f.
        result.Items.ForEach(item => item.Remap(builder, alias, f =>
        {
            if (f == StringTableLoader.GetString(98793))
                return string.Format("NoMatch.Addr_{0}", sch.Index + 1);
            if (f == StringTableLoader.GetString(98810))
                return string.Format("NoMatch.Shift_{0}", sch.Index + 1);
            if (f == StringTableLoader.GetString(98800))
                return string.Format("NoMatch.DefAdd_{0}", sch.Index + 1);

            return string.Format("NoMatch.{0}_{1}", sch.Index + 1, f);
        }));
        return result;
    }

    /// <summary>
    /// The key is lowered before matching, so "Addr" and "DefAdd" are matched in lower case. A
    /// name that is not listed returns null.
    /// </summary>
    protected override string ResolveColumnName(string name)
    {
        // Keys are compared in order after lowering, so the first match wins.
        string key = ModelHelpers.ToSysLower(name);

        if (key == StringTableLoader.GetString(46830)) return StringTableLoader.GetString(33363);
        if (key == StringTableLoader.GetString(46210)) return StringTableLoader.GetString(36249);
        if (key == StringTableLoader.GetString(67551)) return StringTableLoader.GetString(35875);
        if (key == StringTableLoader.GetString(90875)) return StringTableLoader.GetString(34304);
        if (key == StringTableLoader.GetString(98779)) return StringTableLoader.GetString(98785);
        if (key == StringTableLoader.GetString(30242)) return StringTableLoader.GetString(98793);
        if (key == "addr") return StringTableLoader.GetString(98800);
        if (key == "defadd") return StringTableLoader.GetString(98810);
        return null;
    }

    protected override string FormatValue(MxFieldSchema fieldinfo)
    {
        // Type1 and Type4 resolve to the same column; any other code goes through
        // ResolveColumnName on its ID and may come back null.
        if (fieldinfo.Code.Equals("Cust_EmailType1")) return StringTableLoader.GetString(98800);
        if (fieldinfo.Code.Equals("Cust_EmailType2")) return StringTableLoader.GetString(98810);
        if (fieldinfo.Code.Equals("Cust_EmailType3")) return StringTableLoader.GetString(98793);
        if (fieldinfo.Code.Equals("Cust_EmailType4")) return StringTableLoader.GetString(98800);

        return ResolveColumnName(fieldinfo.Code.ID);
    }

    /// <summary>
    /// Five columns are always registered; the address, Addr and DefAdd columns are added only when
    /// includeAddress is true.
    /// </summary>
    public override void OnBeforeBuild(bool includeAddress = false)
    {
        RequireField(StringTableLoader.GetString(46830));
        RequireField(StringTableLoader.GetString(46210));
        RequireField(StringTableLoader.GetString(67551));
        RequireField(StringTableLoader.GetString(90875));
        RequireField(StringTableLoader.GetString(98779));
        if (!includeAddress)
            return;
        RequireField(StringTableLoader.GetString(30242));
        RequireField("Addr");
        RequireField("DefAdd");
    }

    /// <summary>
    /// Each known name gets a fixed SQL type: VarChar columns pass a length, while SmallInt and Int
    /// pass -1. Only one column has true as the flag after the type.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int index)
    {
        if (name == StringTableLoader.GetString(98800))
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.VarChar, false, 255);
        if (name == StringTableLoader.GetString(98793))
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.VarChar, true, 16);
        if (name == StringTableLoader.GetString(98785) || name == StringTableLoader.GetString(34304) || name == StringTableLoader.GetString(98810))
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.SmallInt, false, -1);
        if (name == StringTableLoader.GetString(35875) || name == StringTableLoader.GetString(33363))
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.Int, false, -1);
        if (name == StringTableLoader.GetString(36249))
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.VarChar, false, 24);

        // Any name not listed here throws, so every name that RequireField or GetOrAddField can
        // pass must appear above.
        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
    }

    public class StringFieldClause : ClauseBase<StringClause, IStringValue>
    {
        public StringFieldClause(SqlClauseBuilder searcher, MxFieldSchema schema, SecureRecordBase.DataColumn column) : base(searcher, schema)
        {
            // A column-based clause is marked nullable and targets the column's alias when it has
            // one, otherwise its name.
            ColumnNullable = true;
            ColumnName = column.AliasOrName;
        }

        public StringFieldClause(SqlClauseBuilder searcher, MxFieldSchema schema) : base(searcher, schema)
        {
        }

        protected override string GetEmptyClause(string q, StringClause c)
        {
            string sql;
            // Eq and "¹" share one empty-value form and Like and Ne share another; other operators
            // use the base form.
            if (q == "Eq" || q == "¹")
                sql = string.Format(StringTableLoader.GetString(98700), ColumnName);
            else if (q == "Like" || q == "Ne")
                sql = string.Format(StringTableLoader.GetString(98727), ColumnName);
            else
                sql = base.GetEmptyClause(q, c);
            return sql;
        }

        protected override object GetKeyValue(IStringValue value)
        {
            return value.Value;
        }

        protected override bool HasValue(IStringValue value)
        {
            // An empty string counts as no value, the same as a missing one.
            return ModelHelpers.HasValue(value) && !string.IsNullOrEmpty(value.Value);
        }

        protected override string BuildComparison(string q, string sql_replace1, StringClause c)
        {
            // "¹" becomes a plain equality and Ne becomes "<>" against the substituted value;
            // other operators use the base comparison.
            if (q == "¹") return string.Format("{0} = {1}", ColumnName, sql_replace1);
            if (q == "Ne") return string.Format("{0} <> {1}", ColumnName, sql_replace1);
            return base.BuildComparison(q, sql_replace1, c);
        }
    }

    public class LookupFieldClause : StringFieldClause
    {
        public string ColumnIdName { get; set; }

        public int TypeId { get; set; }

        public LookupFieldClause(SqlClauseBuilder searcher, MxFieldSchema schema, int typeId) : base(searcher, schema)
        {
            this.TypeId = typeId;

            // ColumnIdName stays null when no ContactID field can be found or added, which
            // ValidateClause then rejects for a non-zero TypeId.
            SecureRecordBase.DataColumn spec = searcher.FindOrAddField("ContactID");
            if (spec != null)
                ColumnIdName = spec.Name;
            this.TableAlias = "{Invalid}";
        }

        public LookupFieldClause(SqlClauseBuilder searcher, MxFieldSchema schema) : base(searcher, schema)
        {
        }

        public override bool ValidateClause(StringClause c)
        {
            // A type-id lookup cannot be expressed without an id column, so it fails with
            // NotSupportedFieldQuery rather than building SQL.
            if (TypeId != 0 && string.IsNullOrEmpty(ColumnIdName))
                return SetError(ErrorCode.NotSupportedFieldQuery);
            return base.ValidateClause(c);
        }

        protected override string GetEmptyClause(string q, StringClause c)
        {
            string sql = null;
            // TypeId 0 behaves like a plain string field.
            if (TypeId == 0)
                sql = base.GetEmptyClause(q, c);
            else if (q == "Eq" || q == StringTableLoader.GetString(18253))
                sql = string.Format(StringTableLoader.GetString(98656),
                    ColumnIdName, SqlValueFormatter.AddTypedParameter(SqlDbType.Int, TypeId, null));
            else if (q == "Like" || q == "Sn")
                sql = string.Format(@"{0} IN (SELECT TypeID FROM tReferenceTypes WHERE TagType ={1} AND Description LIKE '%|P1%' ESCAPE '|')",
                   ColumnIdName, SqlValueFormatter.AddTypedParameter(SqlDbType.Int, TypeId, null));
            else
                LastErrorCode = ErrorCode.QueryInvalidSyntax;
            return sql;
        }
    }
}
