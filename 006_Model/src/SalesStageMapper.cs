/*
 * Maps sales-stage records between schema codes and SQL columns, following the same pattern as the
 * process mapper. ResolveColumnName folds lowercased names onto eleven physical columns, and
 * CreateField types them. FormatValue sends three codes directly to their columns. OnBeforeBuild
 * requires 46830 always and every other column with includeAll. BuildSalesStageObject wires a
 * SalesStageRow onto another builder's table, using fixed source columns 161626 and 161635, and
 * the row's ReadInto either reads the items into a SalesStageObject or clears it.
 */
using Valraria.Model;
using System.Data;
using System.Data.SqlClient;

internal class SalesStageMapper : SqlClauseBuilder
{
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(Valraria.Model.MxFieldSchema schema, Valraria.Model.IScope scope)
    {
        SecureRecordBase.ColumnBinding mxSqlQueryItem;
        // The key is built from a MxEntityKeySchema by BuildSalesStageKey, and code 16462 becomes
        // the string accessor. Every other code goes to the base class, and a schema of the wrong
        // subtype throws InvalidCastException.
        if (schema.Code.Equals((object)StringTableLoader.GetString(16879)))
            mxSqlQueryItem = BuildSalesStageKey<SalesStageKey>((Valraria.Model.MxEntityKeySchema)schema);
        else if (schema.Code.Equals((object)StringTableLoader.GetString(16462)))
            mxSqlQueryItem = CreateStringItem((StringSchema)schema);
        else
            mxSqlQueryItem = base.ResolveFieldType(schema, scope);
        return mxSqlQueryItem;
    }
    internal SqlClauseBuilder.StringAccessor CreateStringItem(StringSchema schema)
    {
        // Column 18395 is what ResolveColumnName returns for 52229, and CreateField makes it a
        // nullable VarChar(80).
        return new SqlClauseBuilder.StringAccessor(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(18395), true))
        {
            DefaultValue = string.Empty
        };
    }
    /// <summary>
    /// Unlike the process mapper, this method has no fallback name. Both column names go through
    /// builder.RequireColumnName. The source columns are always 161626 and 161635, the same columns
    /// this mapper resolves 46884 and 46883 to.
    /// </summary>
    internal SalesStageRow BuildSalesStageObject(string alias, SqlClauseBuilder builder, SecureRecordBase.TypedAliasedName table, string nameColumn, string valueColumn, SalesStageSchema schema, IScope scope)
    {
        var mxSalesStageRow = new SalesStageRow(alias);
        mxSalesStageRow.NameColumn = builder.GetOrAddField(builder.RequireColumnName(nameColumn), true);
        mxSalesStageRow.ValueColumn = builder.GetOrAddField(builder.RequireColumnName(valueColumn), true);
        if (scope != null)
            mxSalesStageRow.Items.AddRange(BuildMultiValueProperties(schema, scope));
        mxSalesStageRow.Items.ForEach(item => item.Remap(builder, table, null));
        // Reuses a column only when its name and its table's alias both match, ignoring case.
        // Otherwise it creates a nullable VarChar(24) column here, or a nullable Int column on the
        // next line.
        mxSalesStageRow.NameSourceColumn = builder.FindOrAddFieldWith(StringTableLoader.GetString(161626), column => ModelHelpers.CaselessSysEqual(column.AliasOrName, StringTableLoader.GetString(161626)) && ModelHelpers.CaselessSysEqual(column.Table.AliasOrName, table.AliasOrName), (name, ordinal) => new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.VarChar, true, 24));
        mxSalesStageRow.ValueSourceColumn = builder.FindOrAddFieldWith(StringTableLoader.GetString(161635), column => ModelHelpers.CaselessSysEqual(column.AliasOrName, StringTableLoader.GetString(161635)) && ModelHelpers.CaselessSysEqual(column.Table.AliasOrName, table.AliasOrName), (name, ordinal) => new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.Int, true, -1));
        return mxSalesStageRow;
    }

    /// <summary>
    /// Passes table string 93156 to the base class, with "SPS" as the default alias.
    /// </summary>
    public SalesStageMapper(IAccessContext context, SqlCommand command, string alias = "SPS")
        : base(context, command, StringTableLoader.GetString(93156), alias)
    {
    }
    /// <summary>
    /// Every column ResolveColumnName returns has a branch here. 180264 is the only Float column,
    /// and 18395 is the only VarChar(80). Any other name throws NotImplementedException.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string columnName, int ordinal)
    {
        if (columnName == StringTableLoader.GetString(161635) || columnName == StringTableLoader.GetString(33363) || columnName == StringTableLoader.GetString(43806) || columnName == StringTableLoader.GetString(82633))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.Int, false, -1);
        if (columnName == StringTableLoader.GetString(43809) || columnName == StringTableLoader.GetString(161626) || columnName == StringTableLoader.GetString(82741))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, false, 24);
        if (columnName == StringTableLoader.GetString(96723))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, true, 24);
        if (columnName == StringTableLoader.GetString(96751) || columnName == StringTableLoader.GetString(180285) || columnName == StringTableLoader.GetString(135059))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.Int, true, -1);
        if (columnName == StringTableLoader.GetString(180264))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.Float, true, -1);
        if (columnName == StringTableLoader.GetString(18395))
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, true, 80);
        throw new System.NotImplementedException(string.Format(StringTableLoader.GetString(43183), columnName));
    }
    protected override string ResolveColumnName(string name)
    {
        // Here 46884 and 46883 map to the stage columns 161626 and 161635, while 61675 and 61694
        // map to 82741 and 82633. 16879 and 46830 share 33363, and three names share 135059. A
        // name with no match returns null.
        var lowerName = Valraria.Model.ModelHelpers.ToSysLower(name);
        if (lowerName == StringTableLoader.GetString(46884) || lowerName == StringTableLoader.GetString(61442))
            return StringTableLoader.GetString(161626);
        if (lowerName == StringTableLoader.GetString(46883) || lowerName == StringTableLoader.GetString(61451))
            return StringTableLoader.GetString(161635);
        if (lowerName == StringTableLoader.GetString(182223))
            return StringTableLoader.GetString(180264);
        if (lowerName == StringTableLoader.GetString(16879) || lowerName == StringTableLoader.GetString(46830))
            return StringTableLoader.GetString(33363);
        if (lowerName == StringTableLoader.GetString(61675))
            return StringTableLoader.GetString(82741);
        if (lowerName == StringTableLoader.GetString(61694))
            return StringTableLoader.GetString(82633);
        if (lowerName == StringTableLoader.GetString(96815))
            return StringTableLoader.GetString(96723);
        if (lowerName == StringTableLoader.GetString(96827))
            return StringTableLoader.GetString(96751);
        if (lowerName == StringTableLoader.GetString(182236))
            return StringTableLoader.GetString(180285);
        if (lowerName == StringTableLoader.GetString(32880) || lowerName == StringTableLoader.GetString(135042) || lowerName == StringTableLoader.GetString(135167))
            return StringTableLoader.GetString(135059);
        if (lowerName == StringTableLoader.GetString(52229))
            return StringTableLoader.GetString(18395);
        return null;
    }
    protected override string FormatValue(MxFieldSchema schema)
    {
        // Codes 53711, 26343 and 27964 go directly to 180285, 135059 and 180264, the same columns
        // that 182236, 32880 and 182223 resolve to. All other codes go through ResolveColumnName
        // on their ID text.
        if (schema.Code.Equals((object)StringTableLoader.GetString(53711)))
            return StringTableLoader.GetString(180285);
        else if (schema.Code.Equals((object)StringTableLoader.GetString(26343)))
            return StringTableLoader.GetString(135059);
        else if (schema.Code.Equals((object)StringTableLoader.GetString(27964)))
            return StringTableLoader.GetString(180264);
        return ResolveColumnName(schema.Code.ID.ToString());
    }
    public override void OnBeforeBuild(bool includeAll = false)
    {
        // 46830 resolves to 33363. With includeAll, the ten further names each resolve to a
        // different column, so together they require all eleven mapped columns.
        this.RequireField(StringTableLoader.GetString(46830));

        if (!includeAll)
            return;

        this.RequireField(StringTableLoader.GetString(61442));
        this.RequireField(StringTableLoader.GetString(61451));
        this.RequireField(StringTableLoader.GetString(96815));
        this.RequireField(StringTableLoader.GetString(96827));
        this.RequireField(StringTableLoader.GetString(61675));
        this.RequireField(StringTableLoader.GetString(61694));
        this.RequireField(StringTableLoader.GetString(182223));
        this.RequireField(StringTableLoader.GetString(52229));
        this.RequireField(StringTableLoader.GetString(182236));
        this.RequireField(StringTableLoader.GetString(135167));
    }

    internal class SalesStageRow : SecureRecordBase.BindingCollection
    {
        public SecureRecordBase.DataColumn NameColumn;
        public SecureRecordBase.DataColumn ValueColumn;
        public SecureRecordBase.DataColumn NameSourceColumn;
        public SecureRecordBase.DataColumn ValueSourceColumn;

        private SecureRecordBase.DataColumn _Column;
        public SecureRecordBase.DataColumn Column
        {
            get { return _Column; }
            protected set { _Column = value; }
        }
        public SalesStageRow(string alias) : base(alias) { }
        public override void ReadInto(System.Func<int, object> getValue, IValue value)
        {
            this.FillSalesStage(getValue, value as SalesStageObject);
        }
        public void FillSalesStage(System.Func<int, object> getValue, SalesStageObject stage)
        {
            var mxName = SecureRecordBase.DataColumn.ToStringOrDefault(getValue(NameColumn.Ordinal), null);
            SecureRecordBase.DataColumn.ToInt32Value(getValue(ValueColumn.Ordinal), 0);

            string mxSource;
            if (NameSourceColumn != null)
            {
                mxSource = SecureRecordBase.DataColumn.ToStringOrDefault(getValue(NameSourceColumn.Ordinal), null);
                SecureRecordBase.DataColumn.ToInt32Value(getValue(ValueSourceColumn.Ordinal), 0);
            }
            else
                mxSource = null;
                
            // The items are read only when both the name and the source name are non-empty. Every
            // other case clears the stage, including a present name whose source column is missing
            // or empty. In that case the process row would instead return without clearing.
            if(!string.IsNullOrEmpty(mxName))
            {
                if (!string.IsNullOrEmpty(mxSource))
                {
                    ReadIntoItems(getValue, stage);
                    return;
                }
            }

            stage.Clear();
        }
        /// <summary>
        /// The body is empty, so remapping this row leaves its columns as BuildSalesStageObject
        /// bound them.
        /// </summary>
        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, System.Func<string, string> rename = null)
        {
        }
    }
}
