/*
 * Maps schema field identifiers onto a fixed set of columns of one table and supplies the column
 * types, sort terms, default column set and joins that the base clause builder needs to query it.
 * ResolveColumnName turns one or two accepted identifiers into a column name, and CreateField then
 * gives each column name its SQL type, flag and size. Two of those names are served instead from
 * joined sources described by CreateError. ResolveFieldType sends the key and string fields to
 * CreateKeyField and CreateStringField. BuildProcessSetup gathers the bindings for one node, adds
 * a key binding if none is present, remaps them all and records the key's primary column so that
 * ProcessSetupNode.ReadInto can clear a value whose key column reads as a database null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using Valraria.Model;
using Valraria.Model.Access;

/// <summary>
/// Builds the SQL clauses used to search process setups.
/// </summary>

internal class ProcessSetupSearchBuilder : SqlClauseBuilder
{
    /// <summary>
    /// For the one field code matched here, the sort term is two columns joined by a separator
    /// string, both in the requested direction, and each column name is first passed through
    /// FindOrAddField. Every other field is sorted by the base class.
    /// </summary>
    internal override string BuildSortExpression(MxFieldSchema field, ReadOption.FieldSortOrder order)
    {
        if (field.Code.Equals(StringTableLoader.GetString(16879)))
        {
            return (FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(82741)), order.Direction) + StringTableLoader.GetString(30457) + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(82633)), order.Direction));
        }

        return (base.BuildSortExpression(field, order));
    }

    /// <summary>
    /// Hands the base builder a table identifier taken from the string table, along with the alias,
    /// which is "T" unless the caller gives one.
    /// </summary>
    public ProcessSetupSearchBuilder(IAccessContext ctx, SqlCommand cmd, string sqlTableAlias = "T")
        : base(ctx, cmd, StringTableLoader.GetString(161140), sqlTableAlias) { }

    /// <summary>
    /// The identifier is lowered once, and each test compares that lowered form. The first eight
    /// tests accept either of two identifiers for the same column, and the last four accept one
    /// identifier each. Anything unmatched returns null, so callers get no column name for it.
    /// </summary>
    protected override string ResolveColumnName(string schemaID)
    {
        string id = ModelHelpers.ToSysLower(schemaID);

        if (id == StringTableLoader.GetString(61675) || id == StringTableLoader.GetString(46884)) return StringTableLoader.GetString(82741);
        if (id == StringTableLoader.GetString(46883) || id == StringTableLoader.GetString(61694)) return StringTableLoader.GetString(82633);
        if (id == StringTableLoader.GetString(90875) || id == StringTableLoader.GetString(89460)) return StringTableLoader.GetString(34304);
        if (id == StringTableLoader.GetString(17855) || id == StringTableLoader.GetString(46235)) return StringTableLoader.GetString(46846);
        if (id == StringTableLoader.GetString(46192) || id == StringTableLoader.GetString(54517)) return StringTableLoader.GetString(33707);
        if (id == StringTableLoader.GetString(46094) || id == StringTableLoader.GetString(54522)) return StringTableLoader.GetString(33485);
        if (id == StringTableLoader.GetString(46725) || id == StringTableLoader.GetString(54502)) return StringTableLoader.GetString(33634);
        if (id == StringTableLoader.GetString(72709) || id == StringTableLoader.GetString(54402)) return StringTableLoader.GetString(70255);
        if (id == StringTableLoader.GetString(66151)) return StringTableLoader.GetString(26307);
        if (id == StringTableLoader.GetString(57432)) return StringTableLoader.GetString(29691);
        if (id == StringTableLoader.GetString(44003)) return StringTableLoader.GetString(43960);
        if (id == StringTableLoader.GetString(44029)) return StringTableLoader.GetString(43850);

        return (null);
    }

    /// <summary>
    /// Reuses the name mapping on the field's code ID, so a field with no mapped column formats to
    /// null.
    /// </summary>
    protected override string FormatValue(MxFieldSchema field)
    {
        return (ResolveColumnName(field.Code.ID));
    }

    protected override SecureRecordBase.DataColumn CreateField(string schemaID, int ordinal)
    {
        if (schemaID == StringTableLoader.GetString(82741))
            return (new SecureRecordBase.DataColumn(ClauseContext, schemaID, ordinal, SqlDbType.VarChar, false, 24));
        if (schemaID == StringTableLoader.GetString(82633))
            return (new SecureRecordBase.DataColumn(ClauseContext, schemaID, ordinal, SqlDbType.Int, false, -1));
        if (schemaID == StringTableLoader.GetString(34304) || schemaID == StringTableLoader.GetString(29691))
            return (new SecureRecordBase.DataColumn(ClauseContext, schemaID, ordinal, SqlDbType.SmallInt, false, -1));
        if (schemaID == StringTableLoader.GetString(46846))
            return (new SecureRecordBase.DataColumn(ClauseContext, schemaID, ordinal, SqlDbType.VarChar, false, 255));
        if (schemaID == StringTableLoader.GetString(33707) || schemaID == StringTableLoader.GetString(33634))
            return (new SecureRecordBase.DataColumn(ClauseContext, schemaID, ordinal, SqlDbType.DateTime, false, -1));
        if (schemaID == StringTableLoader.GetString(33485) || schemaID == StringTableLoader.GetString(70255))
            return (new SecureRecordBase.DataColumn(ClauseContext, schemaID, ordinal, SqlDbType.VarChar, false, 12));
        if (schemaID == StringTableLoader.GetString(26307))
            return (new SecureRecordBase.DataColumn(ClauseContext, schemaID, ordinal, SqlDbType.VarChar, true, 255));
        // These two columns are not read from the table directly. Each comes from its own joined
        // source, built through GetOrCreateField under its own alias and joined on a different
        // column.
        if (schemaID == StringTableLoader.GetString(43960))
            return (new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(43150), x => CreateError(x, StringTableLoader.GetString(33485))), StringTableLoader.GetString(43152), ordinal, SqlDbType.VarChar, false, 80));
        if (schemaID == StringTableLoader.GetString(43850))
            return (new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(43162), x => CreateError(x, StringTableLoader.GetString(70255))), StringTableLoader.GetString(43152), ordinal, SqlDbType.VarChar, false, 80));

        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), schemaID));
    }

    /// <summary>
    /// The field argument is ignored, and sqlAlias is treated as the column name.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema field, string sqlAlias, int ordinal)
    {
        return (CreateField(sqlAlias, ordinal));
    }

    /// <summary>
    /// Without includeDefaults no column is required. With it, ten identifiers are required, one
    /// for each of the first ten mappings in ResolveColumnName. The two joined columns are left
    /// out, so they are only added when a query asks for them.
    /// </summary>
    public override void OnBeforeBuild(bool includeDefaults = false)
    {
        if (!includeDefaults)
        {
            return;
        }

        RequireField(StringTableLoader.GetString(61675));
        RequireField(StringTableLoader.GetString(61694));
        RequireField(StringTableLoader.GetString(90875));
        RequireField(StringTableLoader.GetString(17855));
        RequireField(StringTableLoader.GetString(46192));
        RequireField(StringTableLoader.GetString(46094));
        RequireField(StringTableLoader.GetString(46725));
        RequireField(StringTableLoader.GetString(72709));
        RequireField(StringTableLoader.GetString(66151));
        RequireField(StringTableLoader.GetString(57432));
    }

    /// <summary>
    /// Describes a joined source from two fixed strings, the given column and a join condition. The
    /// condition is formatted from the context's alias or name, that column and bitValue.
    /// CreateField passes one of this table's column names as bitValue.
    /// </summary>
    protected SecureRecordBase.TypedAliasedName CreateError(string bitMaskField, string bitValue)
    {
        return (new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(43081), bitMaskField, string.Format(StringTableLoader.GetString(43103), ClauseContext.AliasOrName, bitMaskField, bitValue)));
    }

    /// <summary>
    /// The casts assume that a field with the key code is a KeySchema and a field with the string
    /// code is a StringSchema. A field of another type would raise InvalidCastException here.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema field, IScope scope)
    {
        if (field.Code.Equals(StringTableLoader.GetString(16533)))
        {
            return (CreateKeyField((KeySchema) field));
        }

        if (field.Code.Equals(StringTableLoader.GetString(16462)))
        {
            return (CreateStringField((StringSchema) field));
        }

        return (base.ResolveFieldType(field, scope));
    }

    /// <summary>
    /// Both columns of the key binding come from GetOrAddField, with true passed for each.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateKeyField(KeySchema field)
    {
        SqlClauseBuilder.EntityKeyBinding<ProcessSetupKey> key = default(SqlClauseBuilder.EntityKeyBinding<ProcessSetupKey>);

        key = new SqlClauseBuilder.EntityKeyBinding<ProcessSetupKey>(field, GetOrAddField(StringTableLoader.GetString(46884), true), GetOrAddField(StringTableLoader.GetString(133668), true));
        return (key);
    }

    internal SqlClauseBuilder.StringAccessor CreateStringField(StringSchema field)
    {
        SqlClauseBuilder.StringAccessor avk = default(SqlClauseBuilder.StringAccessor);

        avk = new SqlClauseBuilder.StringAccessor(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(17891), true))
        {
        };

        // Sets the binding's default value to an empty string.
        avk.DefaultValue = ("");
        return (avk);
    }

    /// <summary>
    /// When scope is null, no scoped bindings are gathered, and the node starts with only the key
    /// binding. The key binding is then resolved from the schema with no scope.
    /// </summary>
    internal ProcessSetupSearchBuilder.ProcessSetupNode BuildProcessSetup(SqlClauseBuilder builder, ProcessSetupSchema instanceID, IScope scope, SecureRecordBase.TypedAliasedName idfld)
    {
        ProcessSetupSearchBuilder.ProcessSetupNode ffm = default(ProcessSetupSearchBuilder.ProcessSetupNode);
        SqlClauseBuilder.EntityKeyBinding<ProcessSetupKey> key = default(SqlClauseBuilder.EntityKeyBinding<ProcessSetupKey>);

        ffm = new ProcessSetupNode(instanceID);
        if (scope != null)
        {
            ffm.Items.AddRange(BuildMultiValueProperties(instanceID, scope));
        }

        // Looks for the key binding by the same identifier used in the sort special case, compared
        // without regard to case.
        key = ffm.Items.FirstOrDefault(x => ModelHelpers.CaselessSysEqual(x.ID, StringTableLoader.GetString(16879))) as SqlClauseBuilder.EntityKeyBinding<ProcessSetupKey>;
        if (key == null)
        {
            key = ResolveFieldType(instanceID[StringTableLoader.GetString(16879)], null) as SqlClauseBuilder.EntityKeyBinding<ProcessSetupKey>;
            ffm.Items.Add(key);
        }

        // Every binding, including any key binding appended just above, is remapped onto builder
        // and idfld before the node is returned.
        ffm.Items.ForEach(x => x.Remap(builder, idfld, null));
        ffm.FilterColumn = (key.primaryColumn);
        return (ffm);
    }

    /// <summary>
    /// A binding collection whose FilterColumn, when set, decides whether a row yields a value at
    /// all.
    /// </summary>
    internal class ProcessSetupNode : SecureRecordBase.BindingCollection
    {
        public SecureRecordBase.DataColumn FilterColumn;
        public ProcessSetupNode(ProcessSetupSchema wf)
            : base(wf.Code.ID)
        {
        }

        /// <summary>
        /// getter returns the raw row value for a column ordinal. If FilterColumn is set and its
        /// value is a database null, the value is cleared and the bindings are not read; otherwise
        /// the base class reads them.
        /// </summary>
        public override void ReadInto(Func<int, object> getter, IValue value)
        {
            if (FilterColumn != null && DbValueConverter.IsDbNull(getter(FilterColumn.Ordinal)))
            {
                value.Clear();
                return;
            }
            base.ReadInto(getter, value);
        }
    }
}
