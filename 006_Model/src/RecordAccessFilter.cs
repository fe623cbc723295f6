/*
 * Builds SQL for one record table from a query model by mapping model field ids to table column
 * names, creating typed columns for them and binding schema fields to readers. Column names and
 * SQL fragments come from StringTableLoader, and the same name links several methods: a field id
 * is resolved to a column by ResolveColumnName and FormatValue, made into a typed column by
 * CreateField, and pulled in by RequireField or GetOrAddField. ToSqlWithOption joins the caller's
 * clause with an owner restriction on Context.CurrentUserId unless Context.ImGod is true.
 * AccessColumnDefinition reads an entity-type column and a key column from each row and fills a
 * column-definition field through one of four lazily built resolvers.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

internal class RecordAccessFilter : SqlClauseBuilder
{
    /// <summary>
    /// Column binding that reads two columns from each result row: an entity type that picks a
    /// resolver, and a key that the resolver uses to load column definitions into the target value.
    /// </summary>
    internal class AccessColumnDefinition : SecureRecordBase.ColumnBinding
    {
        private SecureRecordBase.DataColumn columnEntityType;
        private SecureRecordBase.DataColumn columnKey;
        /// <summary>
        /// Used both to build each schema in the lazy properties below and to read rows in
        /// ReadInto, so the constructor must set it before any of them is used.
        /// </summary>
        protected IAccessContext AccessContext;

        /// <summary>
        /// Backing fields for the four properties below, each created on first use and then reused
        /// for every row this binding reads.
        /// </summary>
        protected ColumnSetupMapper.AbEntryFieldResolver AbEntryDefinitionCache;
        protected ColumnSetupMapper.UdfFieldResolver OpportunityDefinitionCache;
        protected ColumnSetupMapper.CompanyFieldResolver CaseDefinitionCache;
        protected ColumnSetupMapper.StandardColumnBuilder LeadDefinitionCache;

        /// <summary>
        /// Built on first read from AccessContext and reused afterwards; the three properties that
        /// follow work the same way.
        /// </summary>
        protected ColumnSetupMapper.AbEntryFieldResolver abEntryDX
        {
            get
            {
                if(AbEntryDefinitionCache == null)
                {
                    AbEntryDefinitionCache = new ColumnSetupMapper.AbEntryFieldResolver(new AbEntrySchema(AccessContext, new FieldCode(StringTableLoader.GetString(25961)), ClientType.AbEntry));
                }
                return AbEntryDefinitionCache;
            }
        }

        protected ColumnSetupMapper.UdfFieldResolver opportunityDX
        {
            get
            {
                if(OpportunityDefinitionCache == null)
                {
                    OpportunityDefinitionCache = new ColumnSetupMapper.UdfFieldResolver(new OpportunitySchema(AccessContext, new FieldCode(StringTableLoader.GetString(25659))));
                }
                return OpportunityDefinitionCache;
            }
        }

        protected ColumnSetupMapper.CompanyFieldResolver caseDX
        {
            get
            {
                if(CaseDefinitionCache == null)
                {
                    CaseDefinitionCache = new ColumnSetupMapper.CompanyFieldResolver(new CaseSchema(AccessContext, new FieldCode(StringTableLoader.GetString(25822))));
                }
                return CaseDefinitionCache;
            }
        }

        protected ColumnSetupMapper.StandardColumnBuilder leadDX
        {
            get
            {
                if(LeadDefinitionCache == null)
                {
                    LeadDefinitionCache = new ColumnSetupMapper.StandardColumnBuilder(new LeadSchema(AccessContext, new FieldCode(StringTableLoader.GetString(6844)), ClientType.Lead));
                }
                return LeadDefinitionCache;
            }
        }

        public SecureRecordBase.DataColumn ColumnEntityType
        {
            get { return columnEntityType;  }
            protected set { columnEntityType = value; }
        }

        public SecureRecordBase.DataColumn ColumnKey
        {
            get { return columnKey; }
            protected set { columnKey = value; }
        }

        /// <summary>
        /// fid goes to the base binding; entityTypeColumn and keyColumn are the two columns
        /// ReadInto reads from each row.
        /// </summary>
        public AccessColumnDefinition(IAccessContext dbContext, String fid, SecureRecordBase.DataColumn entityTypeColumn, SecureRecordBase.DataColumn keyColumn) : base(fid)
        {
            this.AccessContext = dbContext;
            this.ColumnEntityType = entityTypeColumn;
            this.ColumnKey = keyColumn;
        }

        /// <summary>
        /// Reads the entity type, picks the matching resolver, loads definitions for the row's key
        /// and writes them into target, which must be a ColumnDefEnumField.
        /// </summary>
        public override void ReadInto(Func<Int32, Object> dataReader, IValue target)
        {
            Int32 entityType = SecureRecordBase.DataColumn.ReadInt32(dataReader, ColumnEntityType, 0);

            ColumnSetupMapper.FieldResolverBase dex = null;

            // Only the four ClientType values below select a resolver; any other value, including
            // the 0 passed to ReadInt32, leaves dex null and reaches the throw at the end.
            switch(entityType)
            {
                case (Int32)ClientType.AbEntry:
                    dex = abEntryDX;
                    break;
                case (Int32)ClientType.Opportunity:
                    dex = opportunityDX;
                    break;
                case (Int32)ClientType.Case:
                    dex = caseDX;
                    break;
                case (Int32)ClientType.Lead:
                    dex = leadDX;
                    break;
            }

            if(dex != null)
            {
                List<ColumnDefObject> defs = new List<ColumnDefObject>();
                Int32 key = SecureRecordBase.DataColumn.ReadInt32(dataReader, ColumnKey, 0);
                // When BuildColumnDefs returns a negative number, AddColumnDefs is called on the
                // same defs list before it is copied into the target.
                if(dex.BuildColumnDefs(dex.ReadRows(AccessContext, key), defs) < 0)
                {
                    dex.AddColumnDefs(defs);
                }

                ColumnDefEnumField target_enum = target as ColumnDefEnumField;
                // An empty list clears the target instead of leaving in it values from an earlier
                // read; a non-empty list is passed to AddRange.
                if(defs.Count > 0)
                {
                    target_enum.AddRange(defs);
                }
                else
                {
                    target_enum.Clear();
                }

                return;
            }

            // Reached only for an entity type with no resolver; the message is formatted with the
            // numeric type.
            throw new NotImplementedException(String.Format(StringTableLoader.GetString(77633), entityType));
        }
    }

    /// <summary>
    /// binding defaults to "T" and is handed to the base builder together with a name from the
    /// string table.
    /// </summary>
    public RecordAccessFilter(IAccessContext ctx, SqlCommand cmd, String binding = "T") : base(ctx, cmd, StringTableLoader.GetString(77772), binding)
    {
    }

    /// <summary>
    /// Key schemas are matched by type before any code checks, so a key schema never reaches the
    /// code comparisons; one code returns null and so gets no binding; codes not listed fall
    /// through to the base builder.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema c, IScope scope)
    {
        MxInt32KeySchema keySchema = c as MxInt32KeySchema;
        if(keySchema != null)
        {
            return CreateColumnKeyAccess(keySchema);
        }
        if(c.Code.Equals(StringTableLoader.GetString(16875)))
        {
            return null;
        }
        if(c.Code.Equals(StringTableLoader.GetString(29978)))
        {
            // The cast throws InvalidCastException when the schema with this code is not a
            // SecAccess2LvlSchema.
            return CreateTwoLevelAccess((SecAccess2LvlSchema)c);
        }
        if(c.Code.Equals(StringTableLoader.GetString(54873)))
        {
            return CreateColumnAccess(Context, c);
        }
        return base.ResolveFieldType(c, scope);
    }

    /// <summary>
    /// Binds the key schema to a column obtained from GetOrAddField, using the generic key accessor
    /// with ColumnSetupKey.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateColumnKeyAccess(MxInt32KeySchema c)
    {
        return this.CreateInt32KeyAccessorWithColumn<ColumnSetupKey>(c, GetOrAddField(StringTableLoader.GetString(76355), true));
    }

    /// <summary>
    /// The first column is made as SmallInt and the second as Int in CreateField; ReadInto uses
    /// them as the entity-type and key columns.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateColumnAccess(IAccessContext ctx, MxFieldSchema c)
    {
        return new AccessColumnDefinition(ctx, c.Code.ID, GetOrAddField(StringTableLoader.GetString(34304), true), GetOrAddField(StringTableLoader.GetString(33363), true));
    }

    /// <summary>
    /// Binds one field to four columns in the argument order ColumnAccessBinding takes, each
    /// obtained through GetOrAddField.
    /// </summary>
    private SecureRecordBase.ColumnBinding CreateTwoLevelAccess(SecAccess2LvlSchema c)
    {
        return new SecureRecordBase.ColumnAccessBinding(
            c.Code.ID,
            GetOrAddField(StringTableLoader.GetString(46756), true),
            GetOrAddField(StringTableLoader.GetString(49812), true),
            GetOrAddField(StringTableLoader.GetString(46314), true),
            GetOrAddField(StringTableLoader.GetString(46305), true));
    }

    /// <summary>
    /// Collects up to two parts and joins them with a separator from the string table; option is
    /// not read here.
    /// </summary>
    public override string ToSqlWithOption(Clause c, ReadOption option)
    {
        List<String> s = new List<string>();
        if(c != null)
        {
            s.Add(ToSql(c));
        }
        // When ImGod is false the owner part is always added, so the result is never empty; when c
        // is also non-null both parts are joined, giving "clause SEP owner".
        if(!Context.ImGod)
        {
            s.Add(FormatOwnerFilter(Context.CurrentUserId));
        }
        // Only a null clause combined with ImGod true reaches this branch.
        if(s.Count == 0)
        {
            return "";
        }
        return SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(34658), s);
    }

    /// <summary>
    /// One field id is written as a single-value uid clause, and any field whose schema is a
    /// SecAccessSchema goes to BuildSecAccessClause; every other field uses the base formatting.
    /// </summary>
    protected override void AppendFieldClause(StringBuilder cmd, FieldClause c)
    {
        Boolean hit = c.Code.FID.Equals(StringTableLoader.GetString(76372));
        if(hit)
        {
            cmd.Append(FormatUidClause(c as UidKeyClause));
            return;
        }
        if(c.GetSchema() is SecAccessSchema)
        {
            cmd.Append(BuildSecAccessClause(c as UidKeyClause));
            return;
        }
        base.AppendFieldClause(cmd, c);
    }

    /// <summary>
    /// Formats the clause with the table alias or name and a VarChar parameter made from its one
    /// item, so the value goes into the command as a parameter rather than as text in the SQL.
    /// </summary>
    internal String FormatUidClause(UidKeyClause c)
    {
        // Exactly one item is allowed: a clause with 0 or 2 items throws QuerySyntaxException.
        if(c.Count != 1)
        {
            throw new QuerySyntaxException(c.ToString(), StringTableLoader.GetString(345));
        }
        return String.Format(
          StringTableLoader.GetString(76392),
          ClauseContext.AliasOrName,
          AddTypedParameter(SqlDbType.VarChar, ResolveUidValue(c.Items[0]), StringTableLoader.GetString(43816))
          );
    }

    /// <summary>
    /// Formats the current-user restriction for the table alias or name; ToSqlWithOption calls it
    /// with Context.CurrentUserId.
    /// </summary>
    internal string FormatOwnerFilter(string uid)
    {
        return String.Format(StringTableLoader.GetString(79684), ClauseContext.AliasOrName, uid);
    }

    /// <summary>
    /// Lower-cases the id with ModelHelpers.ToSysLower and compares it against a fixed table of
    /// ids; an unmatched id returns null.
    /// </summary>
    protected override string ResolveColumnName(string c)
    {
        String fid = ModelHelpers.ToSysLower(c);
        if(fid == StringTableLoader.GetString(46830))
        {
            return StringTableLoader.GetString(33363);
        }
        if(fid == StringTableLoader.GetString(77788))
        {
            return StringTableLoader.GetString(77717);
        }
        if(fid == StringTableLoader.GetString(90875))
        {
            return StringTableLoader.GetString(34304);
        }
        if(fid == StringTableLoader.GetString(17855))
        {
            return StringTableLoader.GetString(46846);
        }
        if(fid == StringTableLoader.GetString(52229))
        {
            return StringTableLoader.GetString(87391);
        }
        if(fid == StringTableLoader.GetString(77797))
        {
            return StringTableLoader.GetString(77720);
        }
        if(fid == StringTableLoader.GetString(77804))
        {
            return StringTableLoader.GetString(78380);
        }
        if(fid == StringTableLoader.GetString(77815))
        {
            return StringTableLoader.GetString(77729);
        }
        // This id and the next one both map to the same column name.
        if(fid == StringTableLoader.GetString(46097))
        {
            return StringTableLoader.GetString(43934);
        }
        if(fid == StringTableLoader.GetString(49812))
        {
            return StringTableLoader.GetString(43934);
        }
        if(fid == StringTableLoader.GetString(46756))
        {
            return StringTableLoader.GetString(36174);
        }
        if(fid == StringTableLoader.GetString(46305))
        {
            return StringTableLoader.GetString(34389);
        }
        if(fid == StringTableLoader.GetString(46314))
        {
            return StringTableLoader.GetString(34398);
        }
        if(fid == StringTableLoader.GetString(77817))
        {
            return StringTableLoader.GetString(77739);
        }
        if(fid == StringTableLoader.GetString(46192))
        {
            return StringTableLoader.GetString(33707);
        }
        if(fid == StringTableLoader.GetString(46094))
        {
            return StringTableLoader.GetString(33485);
        }
        if(fid == StringTableLoader.GetString(46725))
        {
            return StringTableLoader.GetString(33634);
        }
        if(fid == StringTableLoader.GetString(72709))
        {
            return StringTableLoader.GetString(70255);
        }
        if(fid == StringTableLoader.GetString(77704))
        {
            return StringTableLoader.GetString(77754);
        }
        if(fid == StringTableLoader.GetString(66151))
        {
            return StringTableLoader.GetString(26307);
        }
        if(fid == StringTableLoader.GetString(29200))
        {
            return StringTableLoader.GetString(90798);
        }
        return null;
    }

    /// <summary>
    /// A few codes are matched directly on c.Code first; every other field falls back to
    /// ResolveColumnName on its ID, so an unknown field yields null.
    /// </summary>
    protected override string FormatValue(MxFieldSchema c)
    {
        if(c.Code.Equals(StringTableLoader.GetString(16879)))
        {
            return StringTableLoader.GetString(33363);
        }
        if(c.Code.Equals(StringTableLoader.GetString(89460)))
        {
            return StringTableLoader.GetString(34304);
        }
        if(c.Code.Equals(StringTableLoader.GetString(54522)))
        {
            return StringTableLoader.GetString(33485);
        }
        if(c.Code.Equals(StringTableLoader.GetString(17855)))
        {
            return StringTableLoader.GetString(46846);
        }
        if(c.Code.Equals(StringTableLoader.GetString(54502)))
        {
            return StringTableLoader.GetString(33634);
        }
        if(c.Code.Equals(StringTableLoader.GetString(77704)))
        {
            return StringTableLoader.GetString(77754);
        }
        if(c.Code.Equals(StringTableLoader.GetString(77797)))
        {
            return StringTableLoader.GetString(77720);
        }
        return ResolveColumnName(c.Code.ID);
    }

    /// <summary>
    /// One field is always required; the remaining 17 are added only when alias is true.
    /// </summary>
    public override void OnBeforeBuild(Boolean alias = false)
    {
        RequireField(StringTableLoader.GetString(46830));
        if(!alias)
        {
            return;
        }
        // Three ids that ResolveColumnName knows are not required here, and one of them maps to a
        // column name that CreateField does not handle.
        RequireField(StringTableLoader.GetString(90875));
        RequireField(StringTableLoader.GetString(17855));
        RequireField(StringTableLoader.GetString(52229));
        RequireField(StringTableLoader.GetString(77797));
        RequireField(StringTableLoader.GetString(77804));
        RequireField(StringTableLoader.GetString(77815));
        RequireField(StringTableLoader.GetString(49812));
        RequireField(StringTableLoader.GetString(46756));
        RequireField(StringTableLoader.GetString(46305));
        RequireField(StringTableLoader.GetString(46314));
        RequireField(StringTableLoader.GetString(77817));
        RequireField(StringTableLoader.GetString(46192));
        RequireField(StringTableLoader.GetString(46094));
        RequireField(StringTableLoader.GetString(46725));
        RequireField(StringTableLoader.GetString(72709));
        RequireField(StringTableLoader.GetString(77704));
        RequireField(StringTableLoader.GetString(66151));
    }

    /// <summary>
    /// Maps a column name to a typed column at the given index, with length -1 for non-text types
    /// and 255 or 12 for VarChar; any name not listed throws NotImplementedException.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int index)
    {
        if(name == StringTableLoader.GetString(33363))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.Int, false, -1);
        }
        if(name == StringTableLoader.GetString(77717))
        {
            // Outside SearchMode this name gets no column, and null is returned instead.
            if(SearchMode)
            {
                return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.SmallInt, false, -1);
            }
            return null;
        }
        if(name == StringTableLoader.GetString(34304))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.SmallInt, false, -1);
        }
        if(name == StringTableLoader.GetString(46846))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.VarChar, false, 255);
        }
        if(name == StringTableLoader.GetString(87391))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.VarChar, true, 255);
        }
        if(name == StringTableLoader.GetString(77720))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.SmallInt, false, -1);
        }
        if(name == StringTableLoader.GetString(78380))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.SmallInt, false, -1);
        }
        if(name == StringTableLoader.GetString(77729))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.VarChar, true, 255);
        }
        if(name == StringTableLoader.GetString(43934))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.SmallInt, false, -1);
        }
        if(name == StringTableLoader.GetString(36174))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.VarChar, false, 12);
        }
        if(name == StringTableLoader.GetString(34389))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.SmallInt, false, -1);
        }
        if(name == StringTableLoader.GetString(34398))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.VarChar, false, 12);
        }
        if(name == StringTableLoader.GetString(77739))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.VarChar, true, 12);
        }
        if(name == StringTableLoader.GetString(33707))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.DateTime, false, -1);
        }
        if(name == StringTableLoader.GetString(33485))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.VarChar, false, 12);
        }
        if(name == StringTableLoader.GetString(33634))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.DateTime, false, -1);
        }
        if(name == StringTableLoader.GetString(70255))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.VarChar, false, 12);
        }
        if(name == StringTableLoader.GetString(77754))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.SmallInt, false, -1);
        }
        if(name == StringTableLoader.GetString(26307))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, name, index, SqlDbType.VarChar, true, 255);
        }
        throw new NotImplementedException(String.Format(StringTableLoader.GetString(43183), name));
    }

    /// <summary>
    /// The schema argument is ignored; the column is created from bindingRow as its name and
    /// bindingColumn as its index.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema c, String bindingRow, Int32 bindingColumn)
    {
        return CreateField(bindingRow, bindingColumn);
    }
}
