/*
 * Builds SQL fragments and column bindings for queries against the process-stage view. Logical
 * field codes are mapped to physical view columns by ResolveColumnName, and CreateField gives each
 * of those columns a fixed SQL type and size. Some composite fields expand into two or three
 * columns when grouping, sorting, filtering or reading. Some mappings hold only when
 * ClauseContext.Name equals "WF_Process_Stage_View"; otherwise those lookups return null or throw
 * NotImplementedException. BuildProcessStageKeys and the nested ProcessStageCollection work
 * together so that a row whose stage key column is DB null reads as an empty value.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

internal class ProcessStageQueryBuilder : SqlClauseBuilder
{
    #region Constructors

    /// <summary>
    /// ResolveColumnName and CreateField compare ClauseContext.Name with the same default view
    /// literal before they allow the view-only columns.
    /// </summary>
    public ProcessStageQueryBuilder(IAccessContext ctx, SqlCommand cmd,
        string view = "WF_Process_Stage_View",
        string viewAlias = "T")
        : base(ctx, cmd, view, viewAlias) { }

    #endregion

    #region Overrides

    /// <summary>
    /// A field matching this code groups by two columns joined by the separator entry 30457. It is
    /// the same column pair that BuildSortExpression uses for code 135115 and that
    /// ResolveColumnName returns for codes 160357 and 160372.
    /// </summary>
    protected override string ResolveGroupColumn(MxFieldSchema c)
    {
        if (c.Code.Any(StringTableLoader.GetString(62663)))
        {
            return GetColumnName(FindOrAddField(StringTableLoader.GetString(159993)))
                + StringTableLoader.GetString(30457)
                + GetColumnName(FindOrAddField(StringTableLoader.GetString(159880)));
        }
        return base.ResolveGroupColumn(c);
    }

    /// <summary>
    /// Each composite code expands into several order terms that all take the same direction,
    /// joined by the separator used in ResolveGroupColumn. For example, a descending sort on code
    /// 16879 gives two descending terms, on columns 82741 and 82633.
    /// </summary>
    internal override string BuildSortExpression(MxFieldSchema c, ReadOption.FieldSortOrder i)
    {
        if (c.Code.Equals(StringTableLoader.GetString(16879)))
        {
            return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(82741)), i.Direction)
                + StringTableLoader.GetString(30457)
                + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(82633)), i.Direction);
        }
        if (c.Code.Equals(StringTableLoader.GetString(135115)))
        {
            return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(159993)), i.Direction)
                + StringTableLoader.GetString(30457)
                + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(159880)), i.Direction);
        }
        // These three columns are the ones ResolveColumnName returns for codes 90875, 63454 and
        // 63456, which WriteMutableItem and CreateMutableKey also use. Sorting therefore follows
        // the same parts of the value that filtering reads.
        if (c.Code.Equals(StringTableLoader.GetString(52191)))
        {
            return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(34304)), i.Direction)
                + StringTableLoader.GetString(30457)
                + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(115389)), i.Direction)
                + StringTableLoader.GetString(30457)
                + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(115271)), i.Direction);
        }
        return base.BuildSortExpression(c, i);
    }

    /// <summary>
    /// Mutable clauses are rendered entirely by BuildOperatorSql and never reach the base handling;
    /// every other clause kind is passed on unchanged.
    /// </summary>
    protected override void AppendFieldClause(StringBuilder s, FieldClause c)
    {
        if (c is MutableClause)
        {
            s.Append(BuildOperatorSql((MutableClause)c));
        }
        else
        {
            base.AppendFieldClause(s, c);
        }
    }

    /// <summary>
    /// Two entity-key codes get restricted operator handling. For the first operator pair, at most
    /// one item is allowed: two items throw NotSupportedValue, while one item or a null Items list
    /// passes. The second operator pair accepts any number of items. Any other operator throws
    /// QueryInvalidOperator before any SQL is appended.
    /// </summary>
    public override void AppendEntityKeyClause(StringBuilder sql, MxEntityKeyClause e)
    {
        if (e.Code.Equals(StringTableLoader.GetString(62663)))
        {
            string op = e.OP;
            if (op == StringTableLoader.GetString(18245) || op == StringTableLoader.GetString(18241))
            {
                if (e.Items != null && e.Items.Count > 1)
                    throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, e);
            }
            else if (!(op == StringTableLoader.GetString(18253) || op == StringTableLoader.GetString(18249)))
            {
                throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, (FieldClause)e);
            }

            // Both codes passed here resolve to columns 159993 and 159880, the pair that the group
            // and sort overrides use for this composite.
            new EntityKeyClauseWriter(this, StringTableLoader.GetString(160357), StringTableLoader.GetString(160372)).AppendClause(sql, e);
            return;
        }
        else if (e.Code.Equals(StringTableLoader.GetString(135132)))
        {
            string op = e.OP;
            if (op == StringTableLoader.GetString(18245) || op == StringTableLoader.GetString(18241))
            {
                if (e.Items != null && e.Items.Count > 1)
                    throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, e);
            }
            else if (!(op == StringTableLoader.GetString(18253) || op == StringTableLoader.GetString(18249)))
            {
                throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, (FieldClause)e);
            }

            // The second part is null, so the key is written against the single code 61675, which
            // ResolveColumnName maps to column 82741.
            new EntityKeyClauseWriter(this, StringTableLoader.GetString(61675), (string)null).AppendClause(sql, e);
            return;
        }
        base.AppendEntityKeyClause(sql, e);
    }

    /// <summary>
    /// Uses the same three codes as CreateMutableKey, so a mutable value is filtered on the same
    /// columns it is read from.
    /// </summary>
    internal override string WriteMutableItem(IMutable i, bool isKey)
    {
        return BuildEntityKeyCondition(ResolveEntityKey(i), StringTableLoader.GetString(90875),
            StringTableLoader.GetString(63454), StringTableLoader.GetString(63456), isKey);
    }

    /// <summary>
    /// The tests run in order and the first match wins. Three key codes need an exact Equals, while
    /// the string and duration tests use Any. Each cast requires the schema to be of that type;
    /// otherwise an InvalidCastException is thrown.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema c, IScope scope)
    {
        if (c.Code.Equals(StringTableLoader.GetString(16533)))
            return CreateProcessStageKey((KeySchema)c);
        if (c.Code.Equals(StringTableLoader.GetString(26453)))
            return CreateProcessKey((KeySchema)c);
        if (c.Code.Equals(StringTableLoader.GetString(26438)))
            return CreateProcessStageSetupKey((KeySchema)c);
        if (c.Code.Any(StringTableLoader.GetString(16462)))
            return CreateStringKey((StringSchema)c, scope);
        if (c is MutableSchema)
            return CreateMutableKey((MutableSchema)c);
        if (c is ProcessStageSetupSchema)
            return CreateSetupKeyGroup((ProcessStageSetupSchema)c, scope);
        if (c.Code.Any(StringTableLoader.GetString(32880)))
            return CreateDurationKey((DurationSchema)c, scope);
        return base.ResolveFieldType(c, scope);
    }

    /// <summary>
    /// The id is lowered first, so matching depends on the lowered form. Several codes can alias
    /// one column; for example, both 46884 and 61675 yield column 82741. A null result means the
    /// code has no column.
    /// </summary>
    protected override string ResolveColumnName(string id)
    {
        string code = ModelHelpers.ToSysLower(id);
        if (code == StringTableLoader.GetString(46884) || code == StringTableLoader.GetString(61675))
            return StringTableLoader.GetString(82741);
        if (code == StringTableLoader.GetString(46883) || code == StringTableLoader.GetString(61694))
            return StringTableLoader.GetString(82633);
        if (code == StringTableLoader.GetString(63454))
            return StringTableLoader.GetString(115389);
        if (code == StringTableLoader.GetString(63456))
            return StringTableLoader.GetString(115271);
        if (code == StringTableLoader.GetString(160357))
            return StringTableLoader.GetString(159993);
        if (code == StringTableLoader.GetString(160372))
            return StringTableLoader.GetString(159880);
        if (code == StringTableLoader.GetString(49820) || code == StringTableLoader.GetString(82374))
            return StringTableLoader.GetString(33579);
        if (code == StringTableLoader.GetString(73250) || code == StringTableLoader.GetString(49830))
            return StringTableLoader.GetString(36240);
        if (code == StringTableLoader.GetString(32880) || code == StringTableLoader.GetString(135143))
            return StringTableLoader.GetString(135147);
        if (code == StringTableLoader.GetString(46192))
            return StringTableLoader.GetString(33707);
        if (code == StringTableLoader.GetString(46094))
            return StringTableLoader.GetString(33485);
        if (code == StringTableLoader.GetString(46725))
            return StringTableLoader.GetString(33634);
        if (code == StringTableLoader.GetString(72709))
            return StringTableLoader.GetString(70255);
        if (code == StringTableLoader.GetString(90875))
            return StringTableLoader.GetString(34304);

        // Under any other context name, the view-only codes below are left unmapped and the method
        // returns null.
        if (!ModelHelpers.EqualSysCaseless(ClauseContext.Name, "WF_Process_Stage_View")) return null;

        if (code == StringTableLoader.GetString(17855) || code == StringTableLoader.GetString(46235))
            return StringTableLoader.GetString(46846);
        if (code == StringTableLoader.GetString(63478))
            return StringTableLoader.GetString(26345);
        if (code == StringTableLoader.GetString(135167) || code == StringTableLoader.GetString(135042))
            return StringTableLoader.GetString(135059);
        if (code == StringTableLoader.GetString(135060))
            return StringTableLoader.GetString(26380);
        return null;
    }

    protected override string FormatValue(MxFieldSchema c)
    {
        // Returns the physical column for the field's ID, or null when ResolveColumnName has no
        // mapping for it.
        return ResolveColumnName(c.Code.ID);
    }

    public override List<SecureRecordBase.DataColumn> BuildColumnSpecs(MxFieldSchema c)
    {
        // This composite code expands to three columns in the order 115389, 115271, 34304.
        if (c.Code.Any(StringTableLoader.GetString(135078)))
        {
            return new List<SecureRecordBase.DataColumn>(3) {
                FindOrAddField(StringTableLoader.GetString(115389)),
                FindOrAddField(StringTableLoader.GetString(115271)),
                FindOrAddField(StringTableLoader.GetString(34304)),
            };
        }
        return base.BuildColumnSpecs(c);
    }

    /// <summary>
    /// Each composite pair gets one VarChar(24) part and one Int part; for example, 82741 is
    /// VarChar(24) and 82633 is Int. Ids not listed throw NotImplementedException.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string id, int ord)
    {
        if (id == StringTableLoader.GetString(159993) || id == StringTableLoader.GetString(82741) || id == StringTableLoader.GetString(115389))
            return new SecureRecordBase.DataColumn(ClauseContext, id, ord, SqlDbType.VarChar, false, 24);
        if (id == StringTableLoader.GetString(115271) || id == StringTableLoader.GetString(82633) || id == StringTableLoader.GetString(159880))
            return new SecureRecordBase.DataColumn(ClauseContext, id, ord, SqlDbType.Int, false, -1);
        if (id == StringTableLoader.GetString(135147))
            return new SecureRecordBase.DataColumn(ClauseContext, id, ord, SqlDbType.Int, true, -1);
        if (id == StringTableLoader.GetString(33579) || id == StringTableLoader.GetString(36240))
            return new SecureRecordBase.DataColumn(ClauseContext, id, ord, SqlDbType.DateTime, true, -1);
        if (id == StringTableLoader.GetString(33707) || id == StringTableLoader.GetString(33634))
            return new SecureRecordBase.DataColumn(ClauseContext, id, ord, SqlDbType.DateTime, false, -1);
        if (id == StringTableLoader.GetString(33485) || id == StringTableLoader.GetString(70255))
            return new SecureRecordBase.DataColumn(ClauseContext, id, ord, SqlDbType.VarChar, false, 12);
        if (id == StringTableLoader.GetString(26380) || id == StringTableLoader.GetString(34304))
            return new SecureRecordBase.DataColumn(ClauseContext, id, ord, SqlDbType.SmallInt, false, -1);

        // Like ResolveColumnName, this refuses the view-only columns unless the context name
        // matches; there it returns null, here it throws.
        if (!ModelHelpers.EqualSysCaseless(ClauseContext.Name, "WF_Process_Stage_View"))
            throw new NotImplementedException(string.Format("Get Primitive Column '{0}' is not supported.", id));

        if (id == StringTableLoader.GetString(46846))
            return new SecureRecordBase.DataColumn(ClauseContext, id, ord, SqlDbType.VarChar, false, 255);
        if (id == StringTableLoader.GetString(26345) || id == StringTableLoader.GetString(135059))
            return new SecureRecordBase.DataColumn(ClauseContext, id, ord, SqlDbType.Int, false, -1);

        throw new NotImplementedException(string.Format("Get Primitive Column '{0}' is not supported.", id));
    }

    protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema c, string id, int ord)
    {
        // The schema argument is ignored, so the column type depends on the id alone.
        return CreateField(id, ord);
    }

    #endregion

    #region Utilities

    internal SecureRecordBase.ColumnBinding CreateProcessStageKey(KeySchema c)
    {
        // A stage key binds two columns. Its first column, 46884, is the only one CreateProcessKey
        // binds, so both key kinds read that column.
        return new EntityKeyBinding<ProcessStageKey>(c.Code.ID,
            GetOrAddField(StringTableLoader.GetString(46884), true),
            GetOrAddField(StringTableLoader.GetString(133668), true));
    }

    internal SecureRecordBase.ColumnBinding CreateProcessKey(KeySchema c)
    {
        return new EntityKeyBinding<ProcessKey>(c.Code.ID,
            GetOrAddField(StringTableLoader.GetString(46884), true));
    }

    internal SecureRecordBase.ColumnBinding CreateProcessStageSetupKey(KeySchema c)
    {
        // Column 160357 is also bound on its own for ProcessSetupKey inside CreateSetupKeyGroup.
        return new EntityKeyBinding<ProcessStageSetupKey>(c.Code.ID,
            GetOrAddField(StringTableLoader.GetString(160357), true),
            GetOrAddField(StringTableLoader.GetString(133679), true));
    }

    internal SecureRecordBase.ColumnBinding CreateStringKey(StringSchema c, IScope scope)
    {
        // The scope argument is not used; the binding always rests on the single column 17855.
        return CreateStringAccessorForSchema(c, GetOrAddField(StringTableLoader.GetString(17855), true));
    }

    protected SecureRecordBase.ColumnBinding CreateMutableKey(MutableSchema c)
    {
        // These are the same three codes that WriteMutableItem filters on.
        return CreateAliasedKey(c.Code.ID, StringTableLoader.GetString(90875),
            StringTableLoader.GetString(63454), StringTableLoader.GetString(63456));
    }

    /// <summary>
    /// With a null scope, the group holds only the stage-setup key taken from sub-field 16879.
    /// Otherwise, each scope name the schema lacks is skipped, and key fields get special bindings.
    /// Every other field goes back through ResolveFieldType, which can build a nested group for a
    /// nested setup schema. Nothing removes duplicate names, so a name repeated in the scope adds a
    /// repeated binding.
    /// </summary>
    protected SecureRecordBase.ColumnBinding CreateSetupKeyGroup(ProcessStageSetupSchema c, IScope scope)
    {
        SecureRecordBase.BindingCollection result = new SecureRecordBase.BindingCollection(c.Code.ID);
        if (scope == null)
        {
            result.Items.Add(CreateProcessStageSetupKey((KeySchema)c[StringTableLoader.GetString(16879)]));
            return result;
        }

        foreach (string name in scope.GetScope())
        {
            MxFieldSchema field = c[name];
            if (field == null)
            {
                continue;
            }
            if (field.Code.Any(StringTableLoader.GetString(16879)))
            {
                result.Items.Add(CreateProcessStageSetupKey((KeySchema)field));
                continue;
            }
            if (field.Code.Any(StringTableLoader.GetString(159022)))
            {
                // The process-setup key uses only the first setup column, with null for the second
                // part.
                result.Items.Add(new EntityKeyBinding<ProcessSetupKey>(field.Code.ID,
                    GetOrAddField(StringTableLoader.GetString(160357), true), (SecureRecordBase.DataColumn)null));
                continue;
            }
            result.Items.Add(ResolveFieldType(field, scope));
        }
        return result;
    }

    /// <summary>
    /// With a null scope, the collection ends up holding only the stage key. When the scope did not
    /// already yield a binding with the stage key's ID and type, one is resolved and appended. Its
    /// primary column becomes StageKey, which ProcessStageCollection.ReadInto checks.
    /// </summary>
    internal ProcessStageCollection BuildProcessStageKeys(SqlClauseBuilder owner, ProcessStageSchema schema,
        IScope scope, SecureRecordBase.TypedAliasedName alias)
    {
        ProcessStageCollection keys = new ProcessStageCollection(schema);
        if (scope != null)
        {
            keys.Items.AddRange(BuildMultiValueProperties(schema, scope));
        }

        string stageKeyId = StringTableLoader.GetString(16879);
        EntityKeyBinding<ProcessStageKey> stageKey =
            keys.Items.FirstOrDefault(item => ModelHelpers.CaselessSysEqual(item.ID, stageKeyId)) as EntityKeyBinding<ProcessStageKey>;
        if (stageKey == null)
        {
            stageKey = ResolveFieldType(schema[stageKeyId], null) as EntityKeyBinding<ProcessStageKey>;
            keys.Items.Add(stageKey);
        }

        // Remapping runs after the stage key may have been appended, so that binding is remapped
        // to the owner and alias too.
        keys.Items.ForEach(item => item.Remap(owner, alias, null));
        keys.StageKey = stageKey.primaryColumn;
        return keys;
    }

    internal SecureRecordBase.ColumnBinding CreateDurationKey(DurationSchema c, IScope scope)
    {
        // All duration handling is delegated to BuildOptionalDuration; the scope is passed
        // through.
        return BuildOptionalDuration(c, scope);
    }

    #endregion

    #region ISetupable

    /// <summary>
    /// Passing false does nothing. Passing true registers 14 fields, all of them codes that
    /// ResolveColumnName maps before its view-name check.
    /// </summary>
    public override void OnBeforeBuild(bool supported = false)
    {
        if (supported)
        {
            RequireField(StringTableLoader.GetString(61675));
            RequireField(StringTableLoader.GetString(61694));
            RequireField(StringTableLoader.GetString(160357));
            RequireField(StringTableLoader.GetString(160372));
            RequireField(StringTableLoader.GetString(90875));
            RequireField(StringTableLoader.GetString(63454));
            RequireField(StringTableLoader.GetString(63456));
            RequireField(StringTableLoader.GetString(82374));
            RequireField(StringTableLoader.GetString(73250));
            RequireField(StringTableLoader.GetString(135143));
            RequireField(StringTableLoader.GetString(46192));
            RequireField(StringTableLoader.GetString(46094));
            RequireField(StringTableLoader.GetString(46725));
            RequireField(StringTableLoader.GetString(72709));
        }
    }

    #endregion

    /// <summary>
    /// Lets a whole process-stage value read as empty when its stage key column holds no value.
    /// </summary>
    internal class ProcessStageCollection : SecureRecordBase.BindingCollection
    {
        /// <summary>
        /// Set by BuildProcessStageKeys. While it is null, ReadInto skips the null check and reads
        /// normally.
        /// </summary>
        public SecureRecordBase.DataColumn StageKey;

        public ProcessStageCollection(ProcessStageSchema schema)
            : base(schema.Code.ID)
        {
        }

        public override void ReadInto(Func<int, object> read, IValue value)
        {
            // When the stage key column is DB null, the value is cleared and no other binding is
            // read, so a row without a stage gives an empty value rather than a partly filled one.
            if (StageKey != null && DbValueConverter.IsDbNull(read(StageKey.Ordinal)))
            {
                value.Clear();
                return;
            }
            base.ReadInto(read, value);
        }
    }
}
