/*
 * Maps sales-process records between schema codes and SQL columns for a clause builder.
 * ResolveColumnName turns lowercased names into physical column names, and CreateField gives each
 * of those columns its SQL type, nullability and size. OnBeforeBuild requires the key pair of
 * columns, and with includeAll the rest, before a build. ResolveFieldType and BuildSetupItems
 * choose the binding for a schema code or a scope. BuildProcessObject wires a SalesProcessRow to
 * name, value and source columns on another builder's table, so that ReadInto can fill a
 * SalesProcessObject from a result row.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Valraria.Model;

internal class SalesProcessMapper : SqlClauseBuilder
{
    /// <summary>
    /// Every name that ResolveColumnName can return has a branch here, with two extra names
    /// besides. The Int columns pass -1 as their size, and the VarChar columns pass 24 or 80. Any
    /// other name throws NotImplementedException, so a column added to ResolveColumnName needs a
    /// matching branch here.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string columnName, int ordinal)
    {
        if (columnName == StringTableLoader.GetString(43809) || columnName == StringTableLoader.GetString(82741))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, false, 24);
        if (columnName == StringTableLoader.GetString(96723))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, true, 24);
        if (columnName == StringTableLoader.GetString(16571) || columnName == StringTableLoader.GetString(96751))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.Int, true, -1);
        if (columnName == StringTableLoader.GetString(43806) || columnName == StringTableLoader.GetString(82633))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.Int, false, -1);
        if (columnName == StringTableLoader.GetString(87391))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, true, 80);
        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), columnName));
    }
    /// <summary>
    /// Code 16879 becomes a key range over table strings 180255 and 61694, and code 16462 becomes
    /// the string accessor. Every other code falls through to the base class. The casts throw
    /// InvalidCastException when the schema is not the subtype that its code implies.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(Valraria.Model.MxFieldSchema schema, Valraria.Model.IScope scope)
    {
        SecureRecordBase.ColumnBinding mxSqlQueryItem;
        if (schema.Code.Equals((object)StringTableLoader.GetString(16879)))
            mxSqlQueryItem = BuildEntityKeyRange<SalesProcessKey>((KeySchema)schema, StringTableLoader.GetString(180255), StringTableLoader.GetString(61694));
        else if (schema.Code.Equals((object)StringTableLoader.GetString(16462)))
            mxSqlQueryItem = CreateStringItem((StringSchema)schema);
        else
            mxSqlQueryItem = base.ResolveFieldType(schema, scope);
        return mxSqlQueryItem;
    }
    /// <summary>
    /// With a scope, each entity name must equal table string 16879, or NotSupportedException is
    /// thrown at the first name that does not. Each match adds one key-range item, so a repeated
    /// name adds a repeated item, and a non-null but empty scope adds none. A null scope adds
    /// exactly one item.
    /// </summary>
    internal SecureRecordBase.ColumnBinding BuildSetupItems(SalesProcessSetupSchema schema, IScope scope)
    {
        var mxSalesProcessSetupSchema = new SecureRecordBase.BindingCollection(schema.Code.ID);
        if (scope != null)
        {
            foreach (string entityName in scope.GetScope())
            {
                if (Valraria.Model.ModelHelpers.SysString.Equal(entityName, StringTableLoader.GetString(16879)))
                    mxSalesProcessSetupSchema.Items.Add(BuildNamedEntityKeyRange<SalesProcessSetupKey>(StringTableLoader.GetString(16533), StringTableLoader.GetString(96723), StringTableLoader.GetString(96751)));
                else
                    throw new NotSupportedException(StringTableLoader.GetString(180258));
            }
        }
        else  // undefined scope
            mxSalesProcessSetupSchema.Items.Add(BuildNamedEntityKeyRange<SalesProcessSetupKey>(StringTableLoader.GetString(16533), StringTableLoader.GetString(96723), StringTableLoader.GetString(96751)));
        return mxSalesProcessSetupSchema;
    }
    internal SqlClauseBuilder.StringAccessor CreateStringItem(StringSchema schema)
    {
        // The accessor reads column 87391 and is added as needed through GetOrAddField. An empty
        // string is used as its default value.
        return new SqlClauseBuilder.StringAccessor(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(87391), true))
                   {
                       DefaultValue = string.Empty
                   };
    }
    /// <summary>
    /// The name and value columns are added to the given builder, not to this mapper. When no names
    /// are given, they fall back to this mapper's own mapping. Scope items are remapped onto the
    /// builder and table before the source columns are found or created.
    /// </summary>
    internal SalesProcessRow BuildProcessObject(string alias, SqlClauseBuilder builder, SecureRecordBase.TypedAliasedName table, string nameColumn, string valueColumn, SalesProcessSchema schema, IScope scope)
    {
        // Through this mapper's mapping, 46884 resolves to 82741 and 46883 resolves to 82633.
        var keyColumnName = ResolveColumnName(StringTableLoader.GetString(46884));
        var valueColumnName = ResolveColumnName(StringTableLoader.GetString(46883));
        var mxSalesProcessRow = new SalesProcessRow(alias);
        mxSalesProcessRow.NameColumn = builder.GetOrAddField(nameColumn ?? keyColumnName, true);
        mxSalesProcessRow.ValueColumn = builder.GetOrAddField(valueColumn ?? valueColumnName, true);
        if (scope != null)
            mxSalesProcessRow.Items.AddRange(BuildMultiValueProperties(schema, scope));
        mxSalesProcessRow.Items.ForEach(item => item.Remap(builder, table, null));
        // FindOrAddFieldWith reuses a column only when both its alias-or-name and its table's
        // alias-or-name match, ignoring case. Otherwise it creates a nullable VarChar(24) column
        // on the table, or for the value source on the next line a nullable Int column.
        mxSalesProcessRow.NameSourceColumn = builder.FindOrAddFieldWith(keyColumnName, column => ModelHelpers.CaselessSysEqual(column.AliasOrName, keyColumnName) && ModelHelpers.CaselessSysEqual(column.Table.AliasOrName, table.AliasOrName), (name, ordinal) => new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.VarChar, true, 24));
        mxSalesProcessRow.ValueSourceColumn = builder.FindOrAddFieldWith(valueColumnName, column => ModelHelpers.CaselessSysEqual(column.AliasOrName, valueColumnName) && ModelHelpers.CaselessSysEqual(column.Table.AliasOrName, table.AliasOrName), (name, ordinal) => new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.Int, true, -1));
        return mxSalesProcessRow;
    }
    /// <summary>
    /// Finds or adds the key column as a nullable VarChar(24) and the value column as a nullable
    /// Int on the table, using the same case-insensitive match as BuildProcessObject. It then pairs
    /// them into a named key range.
    /// </summary>
    internal SecureRecordBase.ColumnBinding BuildSetupKeyItem(string alias, SqlClauseBuilder builder, SecureRecordBase.TypedAliasedName table, string keyName, string valueName, KeySchema schema)
    {
        var mxJoin1 = builder.FindOrAddFieldWith(keyName, column => ModelHelpers.CaselessSysEqual(column.AliasOrName, keyName) && ModelHelpers.CaselessSysEqual(column.Table.AliasOrName, table.AliasOrName), (name, ordinal) => new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.VarChar, true, 24));
        var mxJoin2 = builder.FindOrAddFieldWith(valueName, column => ModelHelpers.CaselessSysEqual(column.AliasOrName, valueName) && ModelHelpers.CaselessSysEqual(column.Table.AliasOrName, table.AliasOrName), (name, ordinal) => new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.Int, true, -1));
        return CreateNamedEntityKeyRange<SalesProcessSetupKey>(alias, mxJoin1, mxJoin2);
    }

    /// <summary>
    /// Passes table string 95237 to the base class, with "SP" as the default alias.
    /// </summary>
    public SalesProcessMapper(IAccessContext context, SqlCommand command, string alias = "SP")
        : base(context, command, StringTableLoader.GetString(95237), alias)
    {
    }
    protected override string ResolveColumnName(string name)
    {
        // The input is lowercased first, so every comparison below is against the lowercased form.
        // Several inputs share a column: 46884 and 61675 both give 82741. A name with no match
        // returns null.
        var lowerName = Valraria.Model.ModelHelpers.ToSysLower(name);
        if (lowerName == StringTableLoader.GetString(46884) || lowerName == StringTableLoader.GetString(61675))
            return StringTableLoader.GetString(82741);
        if (lowerName == StringTableLoader.GetString(46883) || lowerName == StringTableLoader.GetString(61694))
            return StringTableLoader.GetString(82633);
        if (lowerName == StringTableLoader.GetString(29200))
            return StringTableLoader.GetString(16571);
        if (lowerName == StringTableLoader.GetString(96815))
            return StringTableLoader.GetString(96723);
        if (lowerName == StringTableLoader.GetString(96827))
            return StringTableLoader.GetString(96751);
        if (lowerName == StringTableLoader.GetString(52229) || lowerName == StringTableLoader.GetString(87405))
            return StringTableLoader.GetString(87391);

        return null;
    }
    protected override string FormatValue(MxFieldSchema schema)
    {
        // Uses the code's ID as a column alias, so a code with no mapping yields null.
        return this.ResolveColumnName(schema.Code.ID);
    }
    public override void OnBeforeBuild(bool includeAll = false)
    {
        // These two always-required names resolve to the key columns 82741 and 82633. With
        // includeAll, the four further names resolve to 16571, 96723, 96751 and 87391, which
        // covers every column ResolveColumnName returns.
        this.RequireField(StringTableLoader.GetString(61675));
        this.RequireField(StringTableLoader.GetString(61694));

        if (includeAll)
        {
            this.RequireField(StringTableLoader.GetString(29200));
            this.RequireField(StringTableLoader.GetString(96815));
            this.RequireField(StringTableLoader.GetString(96827));
            this.RequireField(StringTableLoader.GetString(87405));
        }
    }

    /// <summary>
    /// Holds the column ordinals that FillSalesProcess reads. The two source columns are set by
    /// BuildProcessObject.
    /// </summary>
    internal class SalesProcessRow : SecureRecordBase.BindingCollection
    {
        public SecureRecordBase.DataColumn NameColumn;
        public SecureRecordBase.DataColumn ValueColumn;
        public SecureRecordBase.DataColumn NameSourceColumn;
        public SecureRecordBase.DataColumn ValueSourceColumn;
        public SalesProcessRow(string alias) : base(alias) { }
        public override void ReadInto(Func<int, object> getValue, IValue value)
        {
            // The as cast makes process null when value is another type. Both the Key.Assign path
            // and the Clear path below would then throw NullReferenceException.
            this.FillSalesProcess(getValue, value as SalesProcessObject);
        }
        public void FillSalesProcess(Func<int, object> getValue, SalesProcessObject process)
        {
            // The name falls back to null and the value falls back to 0 when ToStringOrDefault and
            // ToInt32Value cannot produce one.
            var mxName = SecureRecordBase.DataColumn.ToStringOrDefault(getValue(NameColumn.Ordinal), null);
            var mxValue = SecureRecordBase.DataColumn.ToInt32Value(getValue(ValueColumn.Ordinal), 0);

            string mxSource;
            if (NameSourceColumn != null)
            {
                mxSource = SecureRecordBase.DataColumn.ToStringOrDefault(getValue(NameSourceColumn.Ordinal), null);
                SecureRecordBase.DataColumn.ToInt32Value(getValue(ValueSourceColumn.Ordinal), 0);
            }
            else
                mxSource = null;

            // An empty or null name clears the process. Otherwise the key is assigned from the
            // name and value pair, and the items are read only when Assign returns true and the
            // source name is non-empty. In every other case the method returns without clearing.
            // For example, name "A" with Assign returning false leaves the object as Assign left
            // it.
            if (!string.IsNullOrEmpty(mxName))
            {
                if (process.Key.Assign(mxName, mxValue) && !string.IsNullOrEmpty(mxSource))
                    ReadIntoItems(getValue, process);
                return;
            }
            process.Clear();
        }
    }
}
