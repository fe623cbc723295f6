/*
 * Builds the SQL for opportunity queries by overriding the per-schema hooks of SchemaFieldBuilder.
 * Each hook compares a field code or column name with strings loaded from StringTableLoader and
 * returns an opportunity-specific binding, column name, value column or typed column, and
 * otherwise falls back to the base class. Joined sources (member, sales process, sales process
 * setup) are obtained through GetOrCreateField with a builder lambda, so a column that needs a
 * join fetches or builds that source when it is created. Phrase search runs through the nested
 * PhraseQueryHandler, whose two result strings become up to two formatted conditions, and
 * ToSqlWithOption adds fixed visibility filters to the caller's clause.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

/// <summary>
/// Provide the opportunity query generator for the query execution.
/// </summary>
internal class OpportunitySqlBuilder : SchemaFieldBuilder
{
    /// <summary>
    /// The prefix defaults to "O" and goes to the base class together with the access context and
    /// command; ExpandScope is switched on for every instance once base construction has finished.
    /// </summary>
    public OpportunitySqlBuilder(IAccessContext context, SqlCommand command, string prefix = "O")
        : base(context, command, prefix)
    {
        ExpandScope = true;
    }

    #region Handle the conversion function for the basic context.

    /// <summary>
    /// Convert the given field schema to the column used for grouping.
    /// </summary>
    /// <param name="schema">The target field schema needs conversion.</param>
    protected override string ResolveGroupColumn(MxFieldSchema schema)
    {
        // Grouping on the code that ResolveFieldType sends to CreateCampaignKey uses a separate
        // column from FindOrAddField instead of the schema's own column. This test uses Any, while
        // BuildSortExpression tests the same string with Equals.
        if (schema.Code.Any(new[] { StringTableLoader.GetString(16488) }))
            return GetColumnName(FindOrAddField(StringTableLoader.GetString(96769)));

        return base.ResolveGroupColumn(schema);
    }

    /// <summary>
    /// Convert the given field schema to the target form of current SQL expression.
    /// </summary>
    /// <param name="schema">The target field schema needs conversion.</param>
    /// <param name="sort">The details about sort operation.</param>
    internal override string BuildSortExpression(MxFieldSchema schema, ReadOption.FieldSortOrder sort)
    {
        // Sorting on the campaign code orders by the column that AppendPipelineClause filters on,
        // not by the campaign key column; sort.Direction is passed through unchanged to
        // FormatOrderTerm.
        if (schema.Code.Equals((object)StringTableLoader.GetString(16488)))
            return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(82842)), sort.Direction);

        return base.BuildSortExpression(schema, sort);
    }

    #endregion

    #region Phrase search

    /// <summary>
    /// The phrase SQL is appended as one piece; building and error checking happen in
    /// BuildPhraseSql, which throws before anything is appended when the handler reports an error.
    /// </summary>
    public override void AppendPhraseClause(StringBuilder sql, PhraseClause phrase)
    {
        sql.Append(BuildPhraseSql(phrase));
    }

    /// <summary>
    /// Runs the handler over the clause and then reads two results: GetHandlerKey from the handler
    /// itself, and ReadPhraseResult from its lazily created word runner. Each non-empty result is
    /// formatted into its own template with the column names it needs, and an error after either
    /// read throws QueryPhraseException. With no result, a fixed fallback string is returned. For
    /// example, when only the word runner produced text, the list holds one entry and that entry is
    /// the whole result.
    /// </summary>
    public string BuildPhraseSql(PhraseClause phrase)
    {
        // At most two entries are ever added to this list, one for each result read below.
        List<string> fullQueryCollection = new List<string>(4);
        string results;

        PhraseQueryHandler analyzer = new PhraseQueryHandler(this);
        // ProcessClause must run before either result is read: it dispatches each term to the
        // Handlers registered in the PhraseQueryHandler constructor, and HandleTerm creates the
        // word runner during this call.
        analyzer.ProcessClause(phrase);

        // The first result is read before the error check, so a failure during ProcessClause or
        // during this read is caught by the same test.
        results = analyzer.GetHandlerKey();

        if (analyzer.LastErrorCode != ErrorCode.NOERROR)
            throw new QueryPhraseException(analyzer.LastErrorCode, phrase, StringTableLoader.GetString(345));

        if (!string.IsNullOrEmpty(results))
        {
            // The first template takes the handler result followed by the names of two columns,
            // which FindOrAddField fetches or adds so they are part of the query.
            fullQueryCollection.Add(string.Format(StringTableLoader.GetString(84690),
                results,
                FindOrAddField(StringTableLoader.GetString(46884)).Name,
                FindOrAddField(StringTableLoader.GetString(46883)).Name));
        }

        // ReadPhraseResult returns null when no term reached HandleTerm, and it copies the
        // runner's error code into LastErrorCode, which is why the error check is repeated after
        // this read.
        results = analyzer.ReadPhraseResult();

        // Check the error is occurred.
        if (analyzer.LastErrorCode != ErrorCode.NOERROR)
            throw new QueryPhraseException(analyzer.LastErrorCode, phrase, StringTableLoader.GetString(345));

        if (!string.IsNullOrEmpty(results))
        {
            // The second template takes the word runner's result followed by four column names,
            // each fetched or added through FindOrAddField.
            fullQueryCollection.Add(string.Format(StringTableLoader.GetString(84403),
                results,
                FindOrAddField(StringTableLoader.GetString(46210)).Name,
                FindOrAddField(StringTableLoader.GetString(46228)).Name,
                FindOrAddField(StringTableLoader.GetString(85911)).Name,
                FindOrAddField(StringTableLoader.GetString(85926)).Name));
        }

        // No usable result from either read means the caller still gets the fixed fallback string,
        // never an empty string.
        if (fullQueryCollection.Count == 0) return StringTableLoader.GetString(85931);

        // Two conditions are joined with the same separator string that ToSqlWithOption uses for
        // its condition list.
        return SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(34658), fullQueryCollection);
    }

    #endregion

    #region internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema schema, IScope scope)

    /// <summary>
    /// Create the binding for query condition handler to use.
    /// </summary>
    /// <param name="schema">Field schema which this expression is related with.</param>
    /// <param name="scope">The context handler will providing here.</param>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema schema, IScope scope)
    {
        // An ordered chain in which the first matching code wins and returns at once. Most tests
        // use Equals; the date-time and campaign tests use Any. Each branch casts the schema to
        // the type its builder expects, so a schema whose code matches but whose runtime type
        // differs throws InvalidCastException instead of reaching the base class.
        if (schema.Code.Equals((object)StringTableLoader.GetString(16879)))
            return CreateOpportunityKey((KeySchema)schema);

        if (schema.Code.Any(new[] { StringTableLoader.GetString(28602) }))
            return CreateDateTimeColumn((DateTimeSchema)schema, scope);

        if (schema.Code.Equals((object)StringTableLoader.GetString(27973)))
            return CreateSalesProcessKey((KeySchema)schema);

        if (schema.Code.Equals((object)StringTableLoader.GetString(28147)))
            return CreateSalesProcessSetupKey((KeySchema)schema);

        if (schema.Code.Equals((object)StringTableLoader.GetString(27989)))
            return CreateSalesProcessLookup((SalesProcessSchema)schema, scope);

        if (schema.Code.Equals((object)StringTableLoader.GetString(28040)))
            return CreateSalesProcessSetupLookup((SalesProcessSetupSchema)schema, scope);

        if (schema.Code.Equals((object)StringTableLoader.GetString(27994)))
            return CreateSalesStageKey((KeySchema)schema);

        if (schema.Code.Equals((object)StringTableLoader.GetString(28058)))
            return CreateSalesStageSetupKey((KeySchema)schema);

        if (schema.Code.Equals((object)StringTableLoader.GetString(28023)))
            return CreateSalesStageLookup((SalesStageSchema)schema, scope);

        if (schema.Code.Equals((object)StringTableLoader.GetString(28085)))
            return CreateSalesStageSetupLookup((SalesStageSetupSchema)schema, scope);

        if (schema.Code.Equals((object)StringTableLoader.GetString(27905)))
            return CreateDurationField2((DurationSchema)schema, scope);

        if (schema.Code.Equals((object)StringTableLoader.GetString(28492)))
            return CreateSalesTeamField((SalesTeamSchema)schema, scope);

        // The campaign test comes last, so a code that also satisfies an earlier Equals or Any
        // test gets that earlier binding.
        if (schema.Code.Any(new[] { StringTableLoader.GetString(16488) }))
            return CreateCampaignKey((KeySchema)schema);

        return base.ResolveFieldType(schema, scope);
    }

    /// <summary>
    /// Codes that descend from either listed parent get a single-column default key on the
    /// opportunity key column. All other codes get a key range over that column and a second one,
    /// the same pair that AppendOpportunityClause filters on. AppendEntityKeyClause uses the same
    /// DescentFrom test.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateOpportunityKey(KeySchema schema)
    {
        if (schema.Code.DescentFrom(new[] { StringTableLoader.GetString(96785), StringTableLoader.GetString(16533) }))
            return BuildEntityKey<OpportunityDefaultKey>(schema, StringTableLoader.GetString(41070));

        return BuildEntityKeyRange<OpportunityKey>(schema, StringTableLoader.GetString(41070), StringTableLoader.GetString(41077));
    }

    /// <summary>
    /// Generate the expression for field definition, the context schema is date time type.
    /// </summary>
    /// <param name="schema">Field schema which this expression is related with.</param>
    /// <param name="scope">The context handler will providing here.</param>
    internal LastModifyDateSource CreateDateTimeColumn(DateTimeSchema schema, IScope scope)
    {
        // The binding is built on the column that FormatValue also returns for one of its codes.
        // The second GetOrAddField argument is true, and the last-modify column is passed as null,
        // so colLastModifyDate stays null for this binding.
        return new LastModifyDateSource(schema, GetOrAddField(StringTableLoader.GetString(33634), true), null);
    }

    /// <summary>
    /// Generate the expression for opportunity query on sales process key.
    /// </summary>
    /// <param name="schema">Field schema which this expression is related with.</param>
    internal SecureRecordBase.ColumnBinding CreateSalesProcessKey(KeySchema schema)
    {
        // The key range spans the same column pair as AppendSalesProcessClause and
        // AppendValueClause. ResolveColumnName maps the two names, and CreateField types the
        // mapped names as VarChar(24) and Int.
        return BuildEntityKeyRange<SalesProcessKey>(schema, StringTableLoader.GetString(61675), StringTableLoader.GetString(61694));
    }

    /// <summary>
    /// Generate the expression for opportunity query on the sales process setup key schema.
    /// </summary>
    /// <param name="schema">Field schema which this expression is related with.</param>
    internal SecureRecordBase.ColumnBinding CreateSalesProcessSetupKey(KeySchema schema)
    {
        // Outside search mode, or whenever DefaultMode is set, the key binds straight to the two
        // sales process columns on the main table. Only a search in non-default mode goes through
        // SalesProcessMapper with the joined sales process source.
        if (DefaultMode || !SearchMode)
            return new SqlClauseBuilder.EntityKeyBinding<SalesProcessSetupKey>(schema.Code.ID,
                GetOrAddField(StringTableLoader.GetString(61675), true),
                GetOrAddField(StringTableLoader.GetString(61694), true));

        // The join is fetched or built under the same alias string that SalesProcessMapper
        // receives, so the mapper and this builder refer to one source. The two trailing strings
        // name the key and ID columns passed to BuildSetupKeyItem.
        return new SalesProcessMapper(Context, null, StringTableLoader.GetString(96812)) { SearchMode = true }
            .BuildSetupKeyItem(schema.Code.ID, this,
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(96812),
                    name => BuildSalesProcessSource(StringTableLoader.GetString(96812))),
                StringTableLoader.GetString(96815), StringTableLoader.GetString(96827), schema);
    }

    internal SalesProcessMapper.SalesProcessRow CreateSalesProcessLookup(SalesProcessSchema schema, IScope scope)
    {
        // Uses the same joined sales process source as the key lookup. The two nulls fill the
        // column arguments of BuildProcessObject.
        return new SalesProcessMapper(Context, null, StringTableLoader.GetString(96812)) { SearchMode = true }
            .BuildProcessObject(schema.Code.ID, this,
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(96812),
                    name => BuildSalesProcessSource(StringTableLoader.GetString(96812))),
                null, null, schema, scope);
    }

    /// <summary>
    /// The setup reader works on the joined sales process source and always runs in search mode;
    /// only the key and ID column names change with DefaultMode.
    /// </summary>
    internal SalesProcessSetupReader.SalesProcessSetupFields CreateSalesProcessSetupLookup(SalesProcessSetupSchema schema, IScope scope)
    {
        SalesProcessSetupReader reader = new SalesProcessSetupReader(Context, null, StringTableLoader.GetString(96812));
        reader.SearchMode = true;

        string keyColumn;
        string idColumn;

        // In default mode the reader is switched to default mode as well and given the two names
        // that ResolveColumnName returns for the sales process key pair. Otherwise it gets a
        // different pair.
        if (DefaultMode)
        {
            reader.DefaultMode = true;
            keyColumn = StringTableLoader.GetString(82741);
            idColumn = StringTableLoader.GetString(82633);
        }
        else
        {
            keyColumn = StringTableLoader.GetString(96723);
            idColumn = StringTableLoader.GetString(96751);
        }

        return reader.BuildSetupQuery(schema.Code.ID, this,
            GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(96812),
                name => BuildSalesProcessSource(StringTableLoader.GetString(96812))),
            null, null, keyColumn, idColumn, schema, scope);
    }

    internal SecureRecordBase.ColumnBinding CreateSalesStageKey(KeySchema schema)
    {
        // The key schema is cast to MxEntityKeySchema for BuildSalesStageKey, so a key schema of
        // another runtime type throws InvalidCastException.
        return BuildSalesStageKey<SalesStageKey>((MxEntityKeySchema)schema);
    }

    /// <summary>
    /// Generate the expression for opportunity query on the sales stage schema (indirect).
    /// </summary>
    /// <param name="schema">Field schema which this expression is related with.</param>
    /// <param name="scope">The context handler will providing here.</param>
    internal SalesStageMapper.SalesStageRow CreateSalesStageLookup(SalesStageSchema schema, IScope scope)
    {
        // Stage lookups use the joined sales process setup source, not the sales process source
        // used above.
        SalesStageMapper mapper = new SalesStageMapper(Context, null, StringTableLoader.GetString(96647));
        mapper.SearchMode = true;
        SecureRecordBase.TypedAliasedName source = GetOrCreateField<SecureRecordBase.TypedAliasedName>(
            StringTableLoader.GetString(96647), name => BuildSalesProcessSetupSource(name));

        // Both stage columns go through ResolveColumnName first, so the mapper receives the mapped
        // names that CreateField types as VarChar(24) and Int.
        return mapper.BuildSalesStageObject(schema.Code.ID, this, source,
            ResolveColumnName(StringTableLoader.GetString(82858)),
            ResolveColumnName(StringTableLoader.GetString(82875)), schema, scope);
    }

    /// <summary>
    /// Generate the expression for opportunity query on sales stage setup key schema.
    /// </summary>
    /// <param name="schema">Field schema which this expression is related with.</param>
    /// <param name="scope">The context handler will providing here.</param>
    internal SalesStageQuery.SalesStageRecord CreateSalesStageSetupLookup(SalesStageSetupSchema schema, IScope scope)
    {
        // Built the same way as CreateSalesStageLookup, but with SalesStageQuery and
        // CreateSalesStageView, so the stage and stage-setup lookups share one joined source and
        // one column pair.
        SalesStageQuery query = new SalesStageQuery(Context, null, StringTableLoader.GetString(96647));
        query.SearchMode = true;
        SecureRecordBase.TypedAliasedName source = GetOrCreateField<SecureRecordBase.TypedAliasedName>(
            StringTableLoader.GetString(96647), name => BuildSalesProcessSetupSource(name));

        return query.CreateSalesStageView(schema.Code.ID, this, source,
            ResolveColumnName(StringTableLoader.GetString(82858)),
            ResolveColumnName(StringTableLoader.GetString(82875)), schema, scope);
    }

    internal SecureRecordBase.ColumnBinding CreateSalesStageSetupKey(KeySchema schema)
    {
        // The range spans the same stage column pair as AppendSalesStageClause.
        return BuildEntityKeyRange<SalesStageSetupKey>(schema, StringTableLoader.GetString(82858), StringTableLoader.GetString(82875));
    }

    /// <summary>
    /// Generate the expression for opportunity query on the sales process gap.
    /// </summary>
    /// <param name="schema">Field schema which this expression is related with.</param>
    /// <param name="scope">The context handler will providing here.</param>
    internal SecureRecordBase.ColumnBinding CreateDurationField2(DurationSchema schema, IScope scope)
    {
        // The duration binding comes entirely from BuildOptionalDuration with the schema and scope
        // passed through unchanged.
        return BuildOptionalDuration(schema, scope);
    }

    /// <summary>
    /// Provide this to generate the campaign in relationship to the given schema.
    /// </summary>
    /// <param name="schema">Field schema which this expression is related with.</param>
    internal SecureRecordBase.ColumnBinding CreateCampaignKey(KeySchema schema)
    {
        // Binds the campaign key to one column fetched or added with GetOrAddField.
        // BuildColumnSpecs lists the same column first for campaign codes, and CreateField types
        // it as VarChar(24).
        return new SqlClauseBuilder.EntityKeyBinding<CampaignKey>(schema, GetOrAddField(StringTableLoader.GetString(33205), true));
    }

    #endregion

    #region Handle the conversion function for the column names.

    /// <summary>
    /// The incoming name is lowercased with ToSysLower and then compared with each table string in
    /// order; the first match returns its mapped name. A table string with any uppercase character
    /// therefore never matches here. For example, the first sales process key name maps to the name
    /// that CreateField types as VarChar(24) with a PropertyName.
    /// </summary>
    protected override string ResolveColumnName(string columnName)
    {
        string name = ModelHelpers.ToSysLower(columnName);

        if (name == StringTableLoader.GetString(46228)) return StringTableLoader.GetString(36259);
        if (name == StringTableLoader.GetString(61694)) return StringTableLoader.GetString(82633);
        if (name == StringTableLoader.GetString(82875)) return StringTableLoader.GetString(82648);
        if (name == StringTableLoader.GetString(82431)) return StringTableLoader.GetString(33295);
        if (name == StringTableLoader.GetString(42967)) return StringTableLoader.GetString(33308);
        if (name == StringTableLoader.GetString(42944)) return StringTableLoader.GetString(33598);
        if (name == StringTableLoader.GetString(82406)) return StringTableLoader.GetString(33651);
        if (name == StringTableLoader.GetString(32785)) return StringTableLoader.GetString(28536);
        if (name == StringTableLoader.GetString(82316)) return StringTableLoader.GetString(33411);
        if (name == StringTableLoader.GetString(82335)) return StringTableLoader.GetString(28475);
        if (name == StringTableLoader.GetString(82367)) return StringTableLoader.GetString(33542);
        if (name == StringTableLoader.GetString(96685)) return StringTableLoader.GetString(84749);
        if (name == StringTableLoader.GetString(96695)) return StringTableLoader.GetString(84759);
        if (name == StringTableLoader.GetString(96697)) return StringTableLoader.GetString(84761);
        if (name == StringTableLoader.GetString(82715)) return StringTableLoader.GetString(84799);
        if (name == StringTableLoader.GetString(32880)) return StringTableLoader.GetString(27964);
        if (name == StringTableLoader.GetString(85679)) return StringTableLoader.GetString(96534);
        if (name == StringTableLoader.GetString(85689)) return StringTableLoader.GetString(96544);
        if (name == StringTableLoader.GetString(96613)) return StringTableLoader.GetString(82587);
        if (name == StringTableLoader.GetString(40994)) return StringTableLoader.GetString(33438);
        if (name == StringTableLoader.GetString(61675)) return StringTableLoader.GetString(82741);
        if (name == StringTableLoader.GetString(82858)) return StringTableLoader.GetString(82744);
        if (name == StringTableLoader.GetString(82298)) return StringTableLoader.GetString(82571);
        if (name == StringTableLoader.GetString(41012)) return StringTableLoader.GetString(33527);
        if (name == StringTableLoader.GetString(82409)) return StringTableLoader.GetString(33401);
        if (name == StringTableLoader.GetString(82251)) return StringTableLoader.GetString(33225);
        if (name == StringTableLoader.GetString(40980)) return StringTableLoader.GetString(30899);
        if (name == StringTableLoader.GetString(40977)) return StringTableLoader.GetString(33562);
        if (name == StringTableLoader.GetString(42979)) return StringTableLoader.GetString(33268);
        if (name == StringTableLoader.GetString(43002)) return StringTableLoader.GetString(33155);
        if (name == StringTableLoader.GetString(82374)) return StringTableLoader.GetString(33579);
        if (name == StringTableLoader.GetString(82377)) return StringTableLoader.GetString(33350);
        if (name == StringTableLoader.GetString(82272)) return StringTableLoader.GetString(96636);
        if (name == StringTableLoader.GetString(46830)) return StringTableLoader.GetString(33363);
        if (name == StringTableLoader.GetString(82338)) return StringTableLoader.GetString(33340);
        if (name == StringTableLoader.GetString(96643)) return StringTableLoader.GetString(33113);
        if (name == StringTableLoader.GetString(96669)) return StringTableLoader.GetString(84861);
        if (name == StringTableLoader.GetString(82707)) return StringTableLoader.GetString(28594);
        if (name == StringTableLoader.GetString(96607)) return StringTableLoader.GetString(28126);

        // Names with no mapping reach the base class in their original case, not the lowercased
        // copy used for the comparisons above.
        return base.ResolveColumnName(columnName);
    }

    /// <summary>
    /// Convert the given field schema to the target form of current SQL expression.
    /// </summary>
    /// <param name="schema">The target field schema needs conversion.</param>
    protected override string FormatValue(MxFieldSchema schema)
    {
        // Maps a schema code to the column that holds its value. Several targets are computed
        // columns defined in CreateField, such as the tableless expressions and the columns on the
        // joined setup source. The first matching test wins.
        if (schema.Code.Equals((object)StringTableLoader.GetString(52229)))
            return StringTableLoader.GetString(28536);

        if (schema.Code.Equals((object)StringTableLoader.GetString(54522)))
            return StringTableLoader.GetString(33485);

        if (schema.Code.Equals((object)StringTableLoader.GetString(17606)))
            return StringTableLoader.GetString(33505);

        if (schema.Code.Equals((object)StringTableLoader.GetString(54517)))
            return StringTableLoader.GetString(33707);

        if (schema.Code.Equals((object)StringTableLoader.GetString(54502)))
            return StringTableLoader.GetString(33488);

        if (schema.Code.Equals((object)StringTableLoader.GetString(82677)))
            return StringTableLoader.GetString(33598);

        if (schema.Code.Equals((object)StringTableLoader.GetString(82683)))
            return StringTableLoader.GetString(33562);

        if (schema.Code.Equals((object)StringTableLoader.GetString(49820)))
            return StringTableLoader.GetString(33579);

        if (schema.Code.Equals((object)StringTableLoader.GetString(96553)))
            return StringTableLoader.GetString(33634);

        if (schema.Code.Equals((object)StringTableLoader.GetString(96563)))
            return StringTableLoader.GetString(84749);

        if (schema.Code.Equals((object)StringTableLoader.GetString(96570)))
            return StringTableLoader.GetString(84861);

        if (schema.Code.Equals((object)StringTableLoader.GetString(28536)))
            return StringTableLoader.GetString(33411);

        if (schema.Code.Equals((object)StringTableLoader.GetString(28691)))
            return StringTableLoader.GetString(33438);

        if (schema.Code.Equals((object)StringTableLoader.GetString(27994)))
            return StringTableLoader.GetString(84761);

        if (schema.Code.Equals((object)StringTableLoader.GetString(28366)))
            return StringTableLoader.GetString(84799);

        // This test uses Is with a one-element array rather than Equals, so it matches according
        // to Is, not by plain equality.
        if (schema.Code.Is(new[] { StringTableLoader.GetString(96471) }))
            return StringTableLoader.GetString(33554);

        // Three codes share one value column, which CreateField builds as a tableless VarChar(80)
        // expression over the main alias.
        if (schema.Code.Is(new[] { StringTableLoader.GetString(96485), StringTableLoader.GetString(96500), StringTableLoader.GetString(96386) }))
            return StringTableLoader.GetString(84759);

        // This code maps to a column of the same string; CreateField defines that column on the
        // joined sales process setup source.
        if (schema.Code.Equals((object)StringTableLoader.GetString(28126)))
            return StringTableLoader.GetString(28126);

        if (schema.Code.Equals((object)StringTableLoader.GetString(85679)))
            return StringTableLoader.GetString(96534);

        if (schema.Code.Equals((object)StringTableLoader.GetString(85689)))
            return StringTableLoader.GetString(96544);

        return base.FormatValue(schema);
    }

    /// <summary>
    /// Convert the given field schema to the target tag.
    /// </summary>
    /// <param name="schema">Field schema which this expression is related with.</param>
    /// <param name="tag">Targeting tag which need update to represent the table.</param>
    /// <returns>Tag for replacing the container of the field schema.</returns>
    protected override string QualifyName(MxFieldSchema schema, ref string tag)
    {
        // The tag is only compared and is not reassigned here; the base class receives it by
        // reference and may change it.
        string name = tag;

        // These seven names skip base qualification and are returned exactly as given. Several of
        // them are built in CreateField as tableless expressions or as columns on a joined source.
        if (name == StringTableLoader.GetString(84749)
            || name == StringTableLoader.GetString(28594)
            || name == StringTableLoader.GetString(84799)
            || name == StringTableLoader.GetString(84861)
            || name == StringTableLoader.GetString(84759)
            || name == StringTableLoader.GetString(84761)
            || name == StringTableLoader.GetString(27964))
            return tag;

        // Two names are swapped for fixed replacements, and the caller's tag is left as it was.
        if (name == StringTableLoader.GetString(43960)) return StringTableLoader.GetString(43883);
        if (name == StringTableLoader.GetString(43850)) return StringTableLoader.GetString(43783);

        return base.QualifyName(schema, ref tag);
    }

    /// <summary>
    /// Three code groups get fixed column lists, each ending with a tableless SmallInt column named
    /// by the same string and holding an EntityType value formatted with one shared format. The
    /// list capacities match their lengths: two for the user list, three for the opportunity and
    /// campaign lists.
    /// </summary>
    public override List<SecureRecordBase.DataColumn> BuildColumnSpecs(MxFieldSchema schema)
    {
        if (schema.Code.Any(new[] { StringTableLoader.GetString(29313) }))
        {
            // The first column is the one ResolveColumnName returns for a mapped name, and
            // CreateField builds it as a tableless VarChar(24) expression.
            return new List<SecureRecordBase.DataColumn>(2)
            {
                FindOrAddField(StringTableLoader.GetString(82587)),
                new SecureRecordBase.TablelessDataColumn(EntityType.User.ToString(StringTableLoader.GetString(24716)),
                    StringTableLoader.GetString(34304), -1, SqlDbType.SmallInt, false, -1)
            };
        }

        if (schema.Code.Any(new[] { StringTableLoader.GetString(16879) }))
        {
            // The opportunity list has two real columns followed by the Opportunity entity-type
            // constant.
            return new List<SecureRecordBase.DataColumn>(3)
            {
                FindOrAddField(StringTableLoader.GetString(43809)),
                FindOrAddField(StringTableLoader.GetString(43806)),
                new SecureRecordBase.TablelessDataColumn(EntityType.Opportunity.ToString(StringTableLoader.GetString(24716)),
                    StringTableLoader.GetString(34304), -1, SqlDbType.SmallInt, false, -1)
            };
        }

        if (schema.Code.Any(new[] { StringTableLoader.GetString(16488) }))
        {
            // Besides the campaign key column, the campaign list has a tableless Int column built
            // from fixed strings and then the Campaign entity-type constant.
            return new List<SecureRecordBase.DataColumn>(3)
            {
                FindOrAddField(StringTableLoader.GetString(33205)),
                new SecureRecordBase.TablelessDataColumn(StringTableLoader.GetString(30055),
                    StringTableLoader.GetString(96409), -1, SqlDbType.Int, false, -1),
                new SecureRecordBase.TablelessDataColumn(EntityType.Campaign.ToString(StringTableLoader.GetString(24716)),
                    StringTableLoader.GetString(34304), -1, SqlDbType.SmallInt, false, -1)
            };
        }

        return base.BuildColumnSpecs(schema);
    }

    /// <summary>
    /// Gives each known column name its SQL type, nullability and size, with -1 used where no
    /// length applies. Names that match nothing go to the base class. Tableless entries are SQL
    /// expressions formatted with ClauseContext.AliasOrName, so they follow whatever alias the main
    /// table has.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal)
    {
        if (name == StringTableLoader.GetString(33438))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Decimal, true, -1);

        // The two VarChar(24) key columns also carry a PropertyName; these are the mapped names of
        // the sales process and sales stage key columns.
        if (name == StringTableLoader.GetString(82741) || name == StringTableLoader.GetString(82744))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 24)
            {
                PropertyName = StringTableLoader.GetString(30314)
            };

        if (name == StringTableLoader.GetString(33205) || name == StringTableLoader.GetString(33320))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 24);

        // The two Int columns with a PropertyName are the mapped ID partners of those key columns.
        if (name == StringTableLoader.GetString(82648) || name == StringTableLoader.GetString(82633))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, true, -1)
            {
                PropertyName = StringTableLoader.GetString(28560)
            };

        if (name == StringTableLoader.GetString(16566)
            || name == StringTableLoader.GetString(33317)
            || name == StringTableLoader.GetString(33554)
            || name == StringTableLoader.GetString(33386)
            || name == StringTableLoader.GetString(33185)
            || name == StringTableLoader.GetString(82571))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, true, -1);

        // Three VarChar(12) columns share one PropertyName, two of which are targets that
        // FormatValue returns.
        if (name == StringTableLoader.GetString(36174)
            || name == StringTableLoader.GetString(33485)
            || name == StringTableLoader.GetString(33505))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 12)
            {
                PropertyName = StringTableLoader.GetString(43816)
            };

        if (name == StringTableLoader.GetString(33295)
            || name == StringTableLoader.GetString(33401)
            || name == StringTableLoader.GetString(33225)
            || name == StringTableLoader.GetString(33527)
            || name == StringTableLoader.GetString(33308))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.SmallInt, true, -1);

        if (name == StringTableLoader.GetString(30899)
            || name == StringTableLoader.GetString(33155)
            || name == StringTableLoader.GetString(33562)
            || name == StringTableLoader.GetString(33598)
            || name == StringTableLoader.GetString(33268))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Float, true, -1);

        if (name == StringTableLoader.GetString(96636))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.DateTime, true, -1);

        // Both of these are 508-character VarChar columns; one of them is also the value column
        // that FormatValue returns for a code.
        if (name == StringTableLoader.GetString(28536) || name == StringTableLoader.GetString(33411))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 508);

        if (name == StringTableLoader.GetString(33340) || name == StringTableLoader.GetString(28475))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 64);

        if (name == StringTableLoader.GetString(33542))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 5);

        if (name == StringTableLoader.GetString(33113))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.DateTime, true, -1);

        // The expression refers to both the main alias and the alias of the joined sales process
        // setup source, so that source is fetched or built before the format is filled in.
        if (name == StringTableLoader.GetString(84861))
            return new SecureRecordBase.TablelessDataColumn(string.Format(StringTableLoader.GetString(96437),
                    ClauseContext.AliasOrName,
                    GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(96647),
                        n => BuildSalesProcessSetupSource(StringTableLoader.GetString(96647))).AliasOrName),
                name, ordinal, SqlDbType.Decimal, true, -1);

        if (name == StringTableLoader.GetString(84749))
            return new SecureRecordBase.TablelessDataColumn(string.Format(StringTableLoader.GetString(98101), ClauseContext.AliasOrName),
                name, ordinal, SqlDbType.VarChar, true, 12);

        if (name == StringTableLoader.GetString(84759))
            return new SecureRecordBase.TablelessDataColumn(string.Format(StringTableLoader.GetString(97514), ClauseContext.AliasOrName),
                name, ordinal, SqlDbType.VarChar, true, 80);

        // This is a real Int column on the joined setup source instead of an expression, and it is
        // exposed under the requested name.
        if (name == StringTableLoader.GetString(84761))
            return new SecureRecordBase.DataColumn(
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(96647),
                    n => BuildSalesProcessSetupSource(StringTableLoader.GetString(96647))),
                StringTableLoader.GetString(33363), name, ordinal, SqlDbType.Int, true, -1);

        if (name == StringTableLoader.GetString(27964))
            return new SecureRecordBase.TablelessDataColumn(string.Format(StringTableLoader.GetString(94234), ClauseContext.AliasOrName),
                name, ordinal, SqlDbType.Decimal, true, -1);

        // Like the branch above, this is a column on the joined setup source, but VarChar(80).
        if (name == StringTableLoader.GetString(28126))
            return new SecureRecordBase.DataColumn(
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(96647),
                    n => BuildSalesProcessSetupSource(StringTableLoader.GetString(96647))),
                StringTableLoader.GetString(87391), name, ordinal, SqlDbType.VarChar, true, 80);

        if (name == StringTableLoader.GetString(96534))
        {
            // The member source is fetched or built only for its side effect; its return value is
            // discarded, and the expression below is formatted with the main alias alone.
            GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(95958),
                n => BuildMemberSource(StringTableLoader.GetString(95958)));
            return new SecureRecordBase.TablelessDataColumn(string.Format(StringTableLoader.GetString(95954), ClauseContext.AliasOrName),
                name, ordinal, SqlDbType.Int, true, -1);
        }

        if (name == StringTableLoader.GetString(96544))
        {
            // Same side-effect call as the branch above, so either member expression makes the
            // member source available no matter which of the two is requested first.
            GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(95958),
                n => BuildMemberSource(StringTableLoader.GetString(95958)));
            return new SecureRecordBase.TablelessDataColumn(string.Format(StringTableLoader.GetString(95631), ClauseContext.AliasOrName),
                name, ordinal, SqlDbType.Int, true, -1);
        }

        if (name == StringTableLoader.GetString(82587))
            return new SecureRecordBase.TablelessDataColumn(string.Format(StringTableLoader.GetString(82610), ClauseContext.AliasOrName),
                name, ordinal, SqlDbType.VarChar, true, 24);

        return base.CreateField(name, ordinal);
    }

    #endregion

    #region Joined sources

    /// <summary>
    /// The join text is formatted with the given alias, the main table alias and
    /// Context.CurrentUserId, so the member source depends on the current user. The alias defaults
    /// to "MEM", but the callers in this file pass a table string.
    /// </summary>
    internal SecureRecordBase.TypedAliasedName BuildMemberSource(string alias = "MEM")
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(95376), alias,
            string.Format(StringTableLoader.GetString(95387), alias, ClauseContext.AliasOrName, Context.CurrentUserId));
    }

    /// <summary>
    /// Built from the given alias and the main table alias. The alias defaults to "SP", while the
    /// callers here always pass the same table string so that GetOrCreateField and the mappers
    /// agree on one name.
    /// </summary>
    internal SecureRecordBase.TypedAliasedName BuildSalesProcessSource(string alias = "SP")
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(95237), alias,
            string.Format(StringTableLoader.GetString(95248), alias, ClauseContext.AliasOrName));
    }

    /// <summary>
    /// The setup source follows the same pattern with a default alias of "SPS". Callers pass one
    /// shared table string, so the stage lookups and the CreateField columns refer to one source.
    /// </summary>
    internal SecureRecordBase.TypedAliasedName BuildSalesProcessSetupSource(string alias = "SPS")
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(93156), alias,
            string.Format(StringTableLoader.GetString(93181), alias, ClauseContext.AliasOrName));
    }

    #endregion

    #region Clause generation

    /// <summary>
    /// Collects the conditions in order: the caller's clause when it is not null, a fixed test on
    /// one column, a default or normal test on the opportunity key column, an optional
    /// favorite-list filter, and the owner filter. They are then joined with the shared separator.
    /// For example, a null clause and a null option give three conditions; a clause plus a favorite
    /// list gives five.
    /// </summary>
    public override string ToSqlWithOption(Clause clause, ReadOption option)
    {
        List<string> conditions = new List<string>();

        if (clause != null)
            conditions.Add(ToSql(clause));

        conditions.Add(string.Format(StringTableLoader.GetString(92465), FindOrAddField(StringTableLoader.GetString(42967)).Name));

        // A null option counts as non-default, so it gets the same key condition as an option
        // whose DefaultMode is false.
        if (option != null && option.DefaultMode)
            conditions.Add(string.Format(StringTableLoader.GetString(92473), FindOrAddField(StringTableLoader.GetString(41070)).Name));
        else
            conditions.Add(string.Format(StringTableLoader.GetString(92363), FindOrAddField(StringTableLoader.GetString(41070)).Name));

        if (option != null && option.HasFavoriteList)
            conditions.Add(BuildFavoriteListFilter(option.FavoriteListKeys));

        // The owner filter uses this builder's own DefaultMode and the current user ID, not
        // option.DefaultMode, so the two settings can differ within one statement.
        conditions.Add(BuildOwnerFilter(Context.CurrentUserId, DefaultMode));

        return SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(34658), conditions);
    }

    /// <summary>
    /// Dispatches on clause.Code.FID in a fixed order; the first match appends its SQL and returns.
    /// The DescentFrom test is checked before the pipeline FID, so a clause that satisfies both
    /// takes the generic key-filter path. Anything left over goes to the base class.
    /// </summary>
    public override void AppendEntityKeyClause(StringBuilder sql, MxEntityKeyClause clause)
    {
        if (FieldCode.Equals(clause.Code.FID, StringTableLoader.GetString(82067))
            || FieldCode.Equals(clause.Code.FID, StringTableLoader.GetString(82091)))
        {
            AppendOwnerClause(sql, clause);
            return;
        }

        if (FieldCode.Equals(clause.Code.FID, StringTableLoader.GetString(92385))
            || FieldCode.Equals(clause.Code.FID, StringTableLoader.GetString(82020)))
        {
            AppendCreatorClause(sql, clause);
            return;
        }

        if (FieldCode.Equals(clause.Code.FID, StringTableLoader.GetString(92409)))
        {
            AppendOpportunityClause(sql, clause);
            return;
        }

        if (FieldCode.Equals(clause.Code.FID, StringTableLoader.GetString(92306)))
        {
            AppendSalesProcessClause(sql, clause);
            return;
        }

        if (FieldCode.Equals(clause.Code.FID, StringTableLoader.GetString(92343))
            || FieldCode.Equals(clause.Code.FID, StringTableLoader.GetString(92243)))
        {
            AppendValueClause(sql, clause);
            return;
        }

        if (FieldCode.Equals(clause.Code.FID, StringTableLoader.GetString(92285)))
        {
            AppendEntityIdClause(sql, clause);
            return;
        }

        if (FieldCode.Equals(clause.Code.FID, StringTableLoader.GetString(92191))
            || FieldCode.Equals(clause.Code.FID, StringTableLoader.GetString(94144)))
        {
            AppendSalesStageClause(sql, clause);
            return;
        }

        if (clause.Code.DescentFrom(new[] { StringTableLoader.GetString(96785), StringTableLoader.GetString(16533) }))
        {
            sql.Append(BuildEntityKeyFilter(clause));
            return;
        }

        if (FieldCode.Equals(clause.Code.FID, StringTableLoader.GetString(94176)))
        {
            AppendPipelineClause(sql, clause);
            return;
        }

        base.AppendEntityKeyClause(sql, clause);
    }

    internal void AppendEntityIdClause(StringBuilder sql, MxEntityKeyClause clause)
    {
        // The column is taken from the clause's schema, and no second column is passed. GetId
        // turns each key Id into an int with Convert.ToInt32, so every Id must convert to a 32-bit
        // integer; for example, "42" becomes 42.
        new SqlClauseBuilder.EntityKeyClauseWriter(this, FindFieldBySchema(clause.Schema), (SecureRecordBase.DataColumn)null)
        {
            GetId = key => System.Convert.ToInt32(key.Id)
        }.AppendClause(sql, clause);
    }

    internal void AppendSalesStageClause(StringBuilder sql, MxEntityKeyClause clause)
    {
        // Stage clauses filter on the same column pair that CreateSalesStageSetupKey and the stage
        // lookups use.
        new SqlClauseBuilder.EntityKeyClauseWriter(this, StringTableLoader.GetString(82858), StringTableLoader.GetString(82875))
            .AppendClause(sql, clause);
    }

    internal void AppendSalesProcessClause(StringBuilder sql, MxEntityKeyClause clause)
    {
        // Sales process clauses use the key and ID column pair shared with CreateSalesProcessKey.
        new SqlClauseBuilder.EntityKeyClauseWriter(this, StringTableLoader.GetString(61675), StringTableLoader.GetString(61694))
            .AppendClause(sql, clause);
    }

    /// <summary>
    /// Requires exactly one value and exactly the one operator loaded from the table, each failure
    /// with its own ErrorCode. The count is checked first, so a clause with two values throws
    /// NotSupportedValue even when its operator is invalid.
    /// </summary>
    internal void AppendValueClause(StringBuilder sql, MxEntityKeyClause clause)
    {
        if (clause.Count != 1)
            throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, clause);

        if (!ModelHelpers.SysString.Equal(StringTableLoader.GetString(18245), clause.OP))
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, clause);

        // When a value is present, the condition is built from a template with the two sales
        // process columns and two parameters: the value's Id typed as VarChar and its Number typed
        // as Int. Both values reach the SQL as parameters, not as text.
        if (ModelHelpers.HasValue(clause.Value))
        {
            string condition = string.Format(StringTableLoader.GetString(94201),
                FindOrAddField(StringTableLoader.GetString(61675)).Name,
                FindOrAddField(StringTableLoader.GetString(61694)).Name,
                AddTypedParameter(SqlDbType.VarChar, clause.Value.Id, null),
                AddTypedParameter(SqlDbType.Int, clause.Value.Number, null));
            sql.Append(condition);
            return;
        }

        // With no value, the clause is written by the generic key writer over the same two
        // columns.
        new SqlClauseBuilder.EntityKeyClauseWriter(this, StringTableLoader.GetString(61675), StringTableLoader.GetString(61694))
            .AppendClause(sql, clause);
    }

    internal void AppendOpportunityClause(StringBuilder sql, MxEntityKeyClause clause)
    {
        // Passes the single value 20 as a sequence, the opportunity key and ID column names, and
        // false to AppendRelatedClause; these are the same columns as the key range in
        // CreateOpportunityKey.
        AppendRelatedClause(sql, Extensions.AsEnumerable<int>(20), clause,
            FindOrAddField(StringTableLoader.GetString(41070)).Name,
            FindOrAddField(StringTableLoader.GetString(41077)).Name, false);
    }

    internal void AppendPipelineClause(StringBuilder sql, MxEntityKeyClause clause)
    {
        // Filters on the single column that BuildSortExpression orders campaign codes by; no
        // second column is given.
        new SqlClauseBuilder.EntityKeyClauseWriter(this, StringTableLoader.GetString(82842), (string)null)
            .AppendClause(sql, clause);
    }

    #endregion

    #region Define Phrase Query Helpers

    /// <summary>
    /// Helper for normalizing phrase clause for opportunity.
    /// </summary>
    internal class PhraseQueryHandler : UdfPhraseBuilder<OpportunitySqlBuilder>
    {
        /// <summary>
        /// Created lazily by HandleTerm. It stays null when no term reaches HandleTerm, in which
        /// case ReadPhraseResult returns null and BuildPhraseSql adds no second condition.
        /// </summary>
        protected AbEntryQuery.PhraseSearchRunner wordQuery;

        /// <summary>
        /// Handlers are keyed by term name. Add throws on a duplicate key, so the same name cannot
        /// be registered twice. Names not listed go to AppendSqlWhere.
        /// </summary>
        public PhraseQueryHandler(OpportunitySqlBuilder owner)
            : base(owner, ClientType.Opportunity)
        {
            // Only the first name gets HandleQuotedTerm. The six names below share HandleTerm, so
            // they behave the same as unlisted names routed through AppendSqlWhere.
            Handlers.Add(StringTableLoader.GetString(93740), HandleQuotedTerm);

            Handlers.Add(StringTableLoader.GetString(85946), HandleTerm);
            Handlers.Add(StringTableLoader.GetString(49495), HandleTerm);
            Handlers.Add(StringTableLoader.GetString(17855), HandleTerm);
            Handlers.Add(StringTableLoader.GetString(54347), HandleTerm);
            Handlers.Add(StringTableLoader.GetString(54589), HandleTerm);
            Handlers.Add(StringTableLoader.GetString(54564), HandleTerm);
        }

        /// <summary>
        /// Read the result of the collected phrase terms.
        /// </summary>
        public string ReadPhraseResult()
        {
            // Returning null with no runner leaves LastErrorCode unchanged, so BuildPhraseSql's
            // second error check only sees errors from earlier steps.
            if (wordQuery == null) return null;

            string results = wordQuery.GetHandlerKey();

            // On error the runner's code replaces LastErrorCode and the partial result is dropped,
            // so the caller gets null together with the error.
            if (wordQuery.LastErrorCode == ErrorCode.NOERROR) return results;

            LastErrorCode = wordQuery.LastErrorCode;
            return null;
        }

        protected override void AppendSqlWhere(PhraseClause.Term term)
        {
            // Routing unlisted names to HandleTerm sends them to the shared word runner instead of
            // a SQL fragment of their own.
            HandleTerm(term);
        }

        /// <summary>
        /// Handle the scope clause.
        /// </summary>
        /// <param name="term">Phrase clause term which needs normalization.</param>
        protected void HandleQuotedTerm(PhraseClause.Term term)
        {
            // Each word is sent by whether it is quoted: quoted words go through one format and
            // unquoted words through another. A word for which ContainsValue reports the loaded
            // value is left out of both. For example, a term with one quoted and one unquoted word
            // adds each word once, under its own format.
            AddFilteredTerm(term,
                n => string.Format(StringTableLoader.GetString(85842), n),
                w => w.Quoted && !ContainsValue(StringTableLoader.GetString(85829), w.Value));
            AddFilteredTerm(term,
                n => string.Format(StringTableLoader.GetString(85705), n),
                w => !w.Quoted && !ContainsValue(StringTableLoader.GetString(85829), w.Value));
        }

        /// <summary>
        /// Handle query conditions which have a specialized context.
        /// </summary>
        /// <param name="term">Phrase clause term which needs normalization.</param>
        protected void HandleTerm(PhraseClause.Term term)
        {
            // All HandleTerm calls share one runner, created on the first call with the base
            // class's Session; later terms are dispatched to that same instance.
            if (wordQuery == null) wordQuery = new AbEntryQuery.PhraseSearchRunner(Session);
            wordQuery.DispatchTerm(term);
        }
    }

    #endregion

    #region class LastModifyDateSource

    /// <summary>
    /// Date time clause with an optional last modify date column.
    /// </summary>
    internal class LastModifyDateSource : SqlClauseBuilder.DateTimeClause2
    {
        /// <summary>
        /// Can be set only through the constructor or by a derived class, since the property setter
        /// is protected.
        /// </summary>
        private SecureRecordBase.DataColumn lastModifyDate;

        /// <summary>
        /// Last modify date column.
        /// </summary>
        public SecureRecordBase.DataColumn colLastModifyDate
        {
            get { return this.lastModifyDate; }
            protected set { this.lastModifyDate = value; }
        }

        /// <summary>
        /// Create new instance for <see cref="LastModifyDateSource"/>.
        /// </summary>
        /// <param name="schema">Date time schema.</param>
        /// <param name="indexCode">Indexed column.</param>
        /// <param name="colLastModifyDate">Last modify date.</param>
        public LastModifyDateSource(DateTimeSchema schema, SecureRecordBase.DataColumn indexCode, SecureRecordBase.DataColumn colLastModifyDate)
            : base(schema, indexCode, false)
        {
            // The one construction in this file, CreateDateTimeColumn, passes null here.
            this.colLastModifyDate = colLastModifyDate;
        }

        /// <summary>
        /// Generate the query clause.
        /// </summary>
        /// <param name="GetId">It is a callback function to get queried object id.</param>
        /// <param name="clause">Expression based on SQL syntax.</param>
        public override void ReadInto(Func<int, object> GetId, IValue clause)
        {
            // Reading is left entirely to DateTimeClause2 with the same callback and value; this
            // class adds only the last-modify column.
            base.ReadInto(GetId, clause);
        }
    }

    #endregion

    /// <summary>
    /// A binding collection keyed by the sales process schema's code ID; it adds no members of its
    /// own.
    /// </summary>
    internal class SalesProcessIdentity : SecureRecordBase.BindingCollection
    {
        public SalesProcessIdentity(SalesProcessSchema schema)
            : base(schema.Code.ID)
        {
        }
    }
}
