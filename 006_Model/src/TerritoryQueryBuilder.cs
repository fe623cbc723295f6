/*
 * Maps schema fields onto the columns of one table and builds a filter subquery over it.
 * ResolveColumnName turns lower-cased logical names into column names, FormatValue does the same
 * for field codes, and CreateField gives each column name its SQL type. OnBeforeBuild registers
 * the fields a query needs. CreateTerritoryFilter registers a statement source on an owning
 * builder and rebases its items onto it. The nested TerritoryItemGroup then reads result rows by
 * ordinal into territory objects or keys.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Query;

/// <summary>
/// SELECT TgTerritoryBase from Account Command 
/// </summary>
internal class TerritoryQueryBuilder : SqlClauseBuilder
{
    /// <summary>
    /// The checks run in order and the first match wins. A field whose code matches none of them is
    /// resolved by the base builder.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema field, IScope scope)
    {
        bool enabled = field.Code.Equals(StringTableLoader.GetString(16879));
        if (enabled)
            return CreateInt32KeyAccessorDefault<TerritoryKey>((MxInt32KeySchema)field);
        if (field.Code.Equals(StringTableLoader.GetString(54289)))
            return CreateUidEnumColumn((UidKeyEnumSchema)field);
        if (field.Code.Equals(StringTableLoader.GetString(54373)))
            return CreateStringColumn((StringSchema)field);
        return base.ResolveFieldType(field, scope);
    }

    /// <summary>
    /// The column is looked up, or added, by schema rather than by name.
    /// </summary>
    public SqlClauseBuilder.UidKeyEnumBinding CreateUidEnumColumn(UidKeyEnumSchema field)
    {
        return new SqlClauseBuilder.UidKeyEnumBinding(field, GetOrAddFieldBySchema(field, true));
    }

    internal SqlClauseBuilder.StringAccessor CreateStringColumn(StringSchema field) => new SqlClauseBuilder.StringAccessor("SalesTeamKey", GetOrAddField(StringTableLoader.GetString(17855), true)) { DefaultValue = "" };

    /// <summary>
    /// Creates the group and its key column first, then builds the subquery text, registers it on
    /// owner as a statement source, and finally rebases every item and the key column onto that
    /// source. The territory column is taken from owner by groupKey, which defaults to
    /// "Territory_Id".
    /// </summary>
    internal TerritoryItemGroup CreateTerritoryFilter(SqlClauseBuilder owner, TerritorySchema field, IScope scope, string name, string desc, string connect,
        bool isOr = false, string groupKey = "Territory_Id")
    {
        var enumItem = new TerritoryItemGroup(field);
        var keyColumn = GetOrAddField(StringTableLoader.GetString(34031), true);
        // With a null field or scope the group is still returned, but it has no items.
        if (field != null && scope != null)
            enumItem.Items.AddRange(BuildMultiValueProperties(field, scope));

        var queryBuilder = new StringBuilder(1024);

        AppendSelect(queryBuilder);
        AppendTableHeader(queryBuilder);
        // The WHERE clause is always true, so the subquery filters nothing by itself.
        queryBuilder.Append("WHERE 1=1");
        var source = new SecureRecordBase.StatementSource(name, queryBuilder.ToString(), desc, connect);
        owner.AddField(source);
        enumItem.Items.ForEach(item => item.Remap(owner, source, null));
        // ObjectColumn and TerritoryColumn must both be set before TerritoryItemGroup reads rows,
        // since it uses their ordinals.
        enumItem.ObjectColumn = owner.ResolveFieldReference(source, keyColumn, null);

        enumItem.TerritoryColumn = owner.GetOrAddField(groupKey, true);
        return enumItem;
    }

    /// <summary>
    /// Uses entity code "TRY", and command type "TT" unless the caller passes another.
    /// </summary>
    public TerritoryQueryBuilder(IAccessContext dataContext, SqlCommand command, string commandType = "TT")
        : base(dataContext, command, "TRY", commandType)
    {
    }

    /// <summary>
    /// The input is lower-cased with ModelHelpers.ToSysLower before each comparison, so matching
    /// ignores case as far as that helper does. Two inputs map to the same column. Any name not
    /// listed returns null, and FormatValue passes that null on for unmatched field codes.
    /// </summary>
    protected override string ResolveColumnName(string column)
    {
        var columnName = ModelHelpers.ToSysLower(column);
        if (columnName == StringTableLoader.GetString(46830))
            return StringTableLoader.GetString(33363);
        if (columnName == StringTableLoader.GetString(41054))
            return StringTableLoader.GetString(33732);
        if (columnName == StringTableLoader.GetString(46814))
            return StringTableLoader.GetString(33748);
        if (columnName == StringTableLoader.GetString(74346))
            return StringTableLoader.GetString(34031);
        if (columnName == StringTableLoader.GetString(17855) || columnName == StringTableLoader.GetString(46235))
            return StringTableLoader.GetString(46846);
        if (columnName == StringTableLoader.GetString(135060))
            return StringTableLoader.GetString(26380);
        if (columnName == StringTableLoader.GetString(186186))
            return StringTableLoader.GetString(30211);
        if (columnName == StringTableLoader.GetString(146859))
            return StringTableLoader.GetString(146694);
        if (columnName == StringTableLoader.GetString(46192))
            return StringTableLoader.GetString(33707);
        if (columnName == StringTableLoader.GetString(46094))
            return StringTableLoader.GetString(33485);
        if (columnName == StringTableLoader.GetString(46725))
            return StringTableLoader.GetString(33634);
        if (columnName == StringTableLoader.GetString(72709))
            return StringTableLoader.GetString(70255);
        if (columnName == StringTableLoader.GetString(186204))
            return StringTableLoader.GetString(186221);
        if (columnName == StringTableLoader.GetString(74111))
            return StringTableLoader.GetString(74016);
        if (columnName == StringTableLoader.GetString(44003))
            return StringTableLoader.GetString(43960);
        if (columnName == StringTableLoader.GetString(44029))
            return StringTableLoader.GetString(43850);
        return null;
    }

    /// <summary>
    /// Several of these results are the same string-table entries that ResolveColumnName returns. A
    /// field code and a logical name can therefore reach the same column. Any other code falls back
    /// to ResolveColumnName on the code's ID.
    /// </summary>
    protected override string FormatValue(MxFieldSchema field)
    {
        if (field.Code.Equals(StringTableLoader.GetString(16879)))
            return StringTableLoader.GetString(34031);
        if (field.Code.Equals(StringTableLoader.GetString(54517)))
            return StringTableLoader.GetString(33707);
        if (field.Code.Equals(StringTableLoader.GetString(54522)))
            return StringTableLoader.GetString(33485);
        if (field.Code.Equals(StringTableLoader.GetString(54502)))
            return StringTableLoader.GetString(33634);
        if (field.Code.Equals(StringTableLoader.GetString(54402)))
            return StringTableLoader.GetString(70255);
        if (field.Code.Equals(StringTableLoader.GetString(54289)))
            return StringTableLoader.GetString(74016);
        return ResolveColumnName(field.Code.ID);
    }

    /// <summary>
    /// One field is always required. The rest are required only when includeAll is true. The full
    /// list covers the logical names ResolveColumnName knows, except the second name of its shared
    /// pair and its last three entries.
    /// </summary>
    public override void OnBeforeBuild(bool includeAll = false)
    {
        RequireField(StringTableLoader.GetString(46830));
        if (!includeAll)
            return;
        RequireField(StringTableLoader.GetString(41054));
        RequireField(StringTableLoader.GetString(46814));
        RequireField(StringTableLoader.GetString(74346));
        RequireField(StringTableLoader.GetString(17855));
        RequireField(StringTableLoader.GetString(135060));
        RequireField(StringTableLoader.GetString(186186));
        RequireField(StringTableLoader.GetString(146859));
        RequireField(StringTableLoader.GetString(46192));
        RequireField(StringTableLoader.GetString(46094));
        RequireField(StringTableLoader.GetString(46725));
        RequireField(StringTableLoader.GetString(72709));
        RequireField(StringTableLoader.GetString(186204));
    }

    /// <summary>
    /// This alias is the same entry that CreateField builds as a tableless column, so it is
    /// returned as is instead of going through the base qualification.
    /// </summary>
    protected override string QualifyName(MxFieldSchema field, ref string parentAlias)
    {
        if (parentAlias == StringTableLoader.GetString(74016))
            return parentAlias;
        return base.QualifyName(field, ref parentAlias);
    }

    /// <summary>
    /// Picks the SQL type, the flag and the size for each column name that ResolveColumnName can
    /// produce. Sizes are 80 or 12 where given and -1 otherwise. Any other name throws
    /// NotImplementedException, with the name formatted into the message.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string column, int ordinal)
    {
        if (column == StringTableLoader.GetString(33363))
            return new SecureRecordBase.DataColumn(ClauseContext, column, ordinal, SqlDbType.Int, false, -1);
        if (column == StringTableLoader.GetString(33748) || column == StringTableLoader.GetString(33732) || column == StringTableLoader.GetString(34031))
            return new SecureRecordBase.DataColumn(ClauseContext, column, ordinal, SqlDbType.Decimal, true, -1);
        if (column == StringTableLoader.GetString(46846))
            return new SecureRecordBase.DataColumn(ClauseContext, column, ordinal, SqlDbType.VarChar, true, 80);
        if (column == StringTableLoader.GetString(26380))
            return new SecureRecordBase.DataColumn(ClauseContext, column, ordinal, SqlDbType.SmallInt, true, -1);
        if (column == StringTableLoader.GetString(30211) || column == StringTableLoader.GetString(146694))
            return new SecureRecordBase.DataColumn(ClauseContext, column, ordinal, SqlDbType.Int, true, -1);
        if (column == StringTableLoader.GetString(33707) || column == StringTableLoader.GetString(33634) || column == StringTableLoader.GetString(186221))
            return new SecureRecordBase.DataColumn(ClauseContext, column, ordinal, SqlDbType.DateTime, true, -1);
        if (column == StringTableLoader.GetString(33485) || column == StringTableLoader.GetString(70255))
            return new SecureRecordBase.DataColumn(ClauseContext, column, ordinal, SqlDbType.VarChar, true, 12);
        // No table column backs this one; its expression is a string-table template filled with
        // this builder's alias.
        if (column == StringTableLoader.GetString(74016))
            return new SecureRecordBase.TablelessDataColumn(string.Format(StringTableLoader.GetString(186238), ClauseContext.AliasOrName), column, ordinal, SqlDbType.VarChar, true, -1);
        // These last two columns are read from a derived item fetched through GetOrCreateField
        // under one shared name. The factory passed is either CreateCodeClause or
        // CreateAlternateCodeClause.
        if (column == StringTableLoader.GetString(43960))
            return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(43150), CreateCodeClause), StringTableLoader.GetString(43152), ordinal, SqlDbType.VarChar, false, 80);
        if (column == StringTableLoader.GetString(43850))
            return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(43150), CreateAlternateCodeClause), StringTableLoader.GetString(43152), ordinal, SqlDbType.VarChar, false, 80);
        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), column));
    }

    /// <summary>
    /// The schema is ignored and the choice rests on the alias alone, so the alias must be a name
    /// the other overload accepts or it throws.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema field, string alias, int ordinal)
    {
        return CreateField(alias, ordinal);
    }

    /// <summary>
    /// Builds a derived item of type "PARTS_UDF_BUCKET". Its expression fills a string-table
    /// template with this builder's alias, the item name and the column in value.
    /// </summary>
    protected SecureRecordBase.TypedAliasedName CreateTerritoryClause(string name, string value)
    {
        return new SecureRecordBase.TypedAliasedName("PARTS_UDF_BUCKET", StringTableLoader.GetString(43081), name, string.Format(StringTableLoader.GetString(43103), ClauseContext.AliasOrName, name, value));
    }

    protected override void AppendFieldClause(StringBuilder builder, FieldClause clause)
    {
        base.AppendFieldClause(builder, clause);
    }

    private SecureRecordBase.TypedAliasedName CreateCodeClause(string name)
    {
        // Passes one of the two VarChar(12) columns that CreateField declares.
        return CreateTerritoryClause(name, StringTableLoader.GetString(33485));
    }

    private SecureRecordBase.TypedAliasedName CreateAlternateCodeClause(string name)
    {
        return CreateTerritoryClause(name, StringTableLoader.GetString(70255));
    }

    /// <summary>
    /// Named by the schema code ID, or null when no schema is given.
    /// </summary>
    internal class TerritoryItemGroup : SecureRecordBase.BindingCollection
    {
        public SecureRecordBase.DataColumn TerritoryColumn;
        public SecureRecordBase.DataColumn ObjectColumn;

        public TerritoryItemGroup(TerritorySchema schema) : base(schema?.Code.ID)
        {
        }

        /// <summary>
        /// An ITerritoryObject is checked first and a TerritoryKey second. Any other value,
        /// including null, is left untouched.
        /// </summary>
        public override void ReadInto(Func<int, object> getValue, IValue value)
        {
            var territoryObject = value as ITerritoryObject;
            if (territoryObject != null)
                AssignTerritoryObject(getValue, territoryObject);
            else if (value is TerritoryKey)
                AssignTerritoryKey(getValue, value as TerritoryKey);
        }

        public override void WriteFrom(Action<int, object> setValue, IValue value)
        {
        }

        /// <summary>
        /// Both ordinals read as 0 when the value is null. A territory id of 0 clears the target.
        /// Otherwise the key and the items are read only when the object id is non-zero. For
        /// example, territory 7 with object 0 changes nothing, while territory 7 with object 3
        /// assigns 7 and reads the items.
        /// </summary>
        public void AssignTerritoryObject(Func<int, object> getValue, ITerritoryObject territory)
        {
            object objectValue = getValue(ObjectColumn.Ordinal);
            // Convert.ToInt32 rounds a fractional value and throws OverflowException when the
            // value is outside the Int32 range.
            int objectId = SecureRecordBase.IsNullValue(objectValue) ? 0 : Convert.ToInt32(objectValue);
            object territoryValue = getValue(TerritoryColumn.Ordinal);
            int territoryId = SecureRecordBase.IsNullValue(territoryValue) ? 0 : Convert.ToInt32(territoryValue);
            if (territoryId == 0)
            {
                territory.Clear();
                return;
            }
            var target = territory as TerritoryObject;
            if (objectId != 0)
            {
                target.Key.Assign(territoryId);
                ReadIntoItems(getValue, target);
            }
        }

        /// <summary>
        /// Null or 0 clears the key, so a row with territory 12 assigns 12 and an empty row leaves
        /// the key cleared.
        /// </summary>
        public void AssignTerritoryKey(Func<int, object> getValue, TerritoryKey key)
        {
            object territoryValue = getValue(TerritoryColumn.Ordinal);
            int territoryId = SecureRecordBase.IsNullValue(territoryValue) ? 0 : Convert.ToInt32(territoryValue);
            if (territoryId != 0)
                key.Assign(territoryId);
            else
                key.Clear();
        }
    }
}
