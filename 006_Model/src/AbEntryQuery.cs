/*
 * Translates address-book entry queries into SQL Server text and reads the resulting rows back
 * into model values. Schema codes are dispatched to column bindings, logical field names are
 * mapped to physical columns, and columns are created on demand through CreateField, with joined
 * aliases supplied by small factory methods further down. Nested entities come from a second
 * AbEntryQuery in search mode: its SELECT becomes a statement source inside the calling builder,
 * and its bindings are then remapped onto that source. Field clauses, phrase clauses and per-type
 * filters each produce condition text, and ToSqlWithOption joins the clause condition with
 * client-type, favorite-list and user filters. The nested classes hold the row readers and the
 * string clause builders that these methods create.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

/// <summary>
/// Each override in this class is an if/else chain on schema codes or column names, and the first
/// matching test wins. Inserting a new case above an existing one can therefore change which
/// binding, column or condition an existing field gets. The constructor fixes the base table and
/// the default alias, and starts with ClientType set to AbEntry.
/// </summary>
internal class AbEntryQuery : UdfFieldQueryBase {

    internal const string MainAddress = "*Main Address";

    /// <summary>
    /// Three code families get multi-column sort terms, each starting with the 46210 column. A code
    /// in the first family sorts on that column alone. The second family adds 46228 and the third
    /// adds 46084; terms are joined by the 30457 separator and all use the same direction. The
    /// tests use Any and run in order, so a code matching several families sorts as the earliest
    /// one. Any other code goes to the base sort.
    /// </summary>
    internal override string BuildSortExpression( MxFieldSchema property, ReadOption.FieldSortOrder option ) {
        if ( property.Code.Any( StringTableLoader.GetString( 96887 ) ) )
            return FormatOrderTerm( FindOrAddField( StringTableLoader.GetString( 46210 ) ), option.Direction );
        else
        if ( property.Code.Any( StringTableLoader.GetString( 16879 ) ) )
            return FormatOrderTerm( FindOrAddField( StringTableLoader.GetString( 46210 ) ), option.Direction )
                + StringTableLoader.GetString( 30457 )
                + FormatOrderTerm( FindOrAddField( StringTableLoader.GetString( 46228 ) ), option.Direction );
        else
        if ( property.Code.Any( StringTableLoader.GetString( 29200 ) ) )
            return FormatOrderTerm( FindOrAddField( StringTableLoader.GetString( 46210 ) ), option.Direction )
                + StringTableLoader.GetString( 30457 )
                + FormatOrderTerm( FindOrAddField( StringTableLoader.GetString( 46084 ) ), option.Direction );
        else
            return base.BuildSortExpression( property, option );
    }

    /// <summary>
    /// Appends exactly the text SqlPhraseClause returns. A phrase failure therefore surfaces as a
    /// QueryPhraseException before anything is written to the buffer.
    /// </summary>
    public override void AppendPhraseClause( StringBuilder buffer, PhraseClause clause ) {
        buffer.Append( SqlPhraseClause( clause ) );
    }

    /// <summary>
    /// A fresh PhraseSearchRunner is built for each call around this builder, so the parameters and
    /// filters it registers belong to this query's session. The runner processes the clause's terms
    /// and then yields a handler key naming the combined filter.
    /// </summary>
    public string SqlPhraseClause( PhraseClause clause ) {
        PhraseSearchRunner runner = new PhraseSearchRunner( this );

        runner.ProcessClause( clause );
        string handlerKey = runner.GetHandlerKey();

        // The error code is checked only after the key has been fetched. Any code other than Ok
        // throws with the clause attached, so no partial condition is returned.
        if ( runner.LastErrorCode != ErrorCode.Ok )
            throw new QueryPhraseException( runner.LastErrorCode, clause, StringTableLoader.GetString( 345 ) );

        // An empty key means no term produced a filter, and a fixed condition text is returned
        // instead of a formatted one.
        if ( string.IsNullOrEmpty( handlerKey ) )
            return StringTableLoader.GetString( 85931 );

        // FindOrAddField registers both columns on this builder as a side effect. Calling this
        // method therefore adds them to the query's field set even if the returned text is
        // discarded.
        return string.Format( StringTableLoader.GetString( 77678 ), handlerKey
                , FindOrAddField( StringTableLoader.GetString( 46884 ) ).Name
                , FindOrAddField( StringTableLoader.GetString( 46883 ) ).Name
                );
    }

    /// <summary>
    /// The tests mix exact Equals, family Any, Match and type checks, and the first hit decides.
    /// Hard casts such as (KeySchema) throw InvalidCastException when a code arrives with an
    /// unexpected schema type, while the as casts pass null onward instead. Several branches return
    /// null outside SearchMode, and BuildMultiValueProperties drops those nulls. Both enum branches
    /// wrap the scope with SqlClauseBuilder.EnsureScope under the 61127 key before building their
    /// slot items.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType( MxFieldSchema schema, IScope scope ) {
        if ( schema.Code.Equals( StringTableLoader.GetString( 16879 ) ) )
            return CreateAbEntryKeyBinding( (KeySchema)schema );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 52191 ) ) )
            return CreateAbEntryLinkBinding( (KeySchema)schema );
        else if ( schema.Code.Any( StringTableLoader.GetString( 52193 ) ) )
            return CreateParentEntity( schema as AbEntrySchema, scope );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 29200 ) ) )
            return CreateRecordTypeBinding();
        else if ( schema.Code.Equals( StringTableLoader.GetString( 54569 ) ) )
            return CreateStringField( (StringSchema)schema );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 54330 ) ) )
            return CreateStringFieldWithDefault( (StringSchema)schema );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 16875 ) ) )
            return CreateDisplayNameWithCompanyBinding( (StringSchema)schema );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 54338 ) ) )
            return CreateDisplayNameBinding( (StringSchema)schema );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 77319 ) ) )
            return CreateRelatedEntity( schema.Code.ID, null, null );
        else if ( schema.Code.Any( StringTableLoader.GetString( 52200 ) ) )
            return CreateRelatedEntity( schema.Code.ID, schema as AbEntrySchema, scope );
        else if ( schema.Code.Any( StringTableLoader.GetString( 54675 ) ) )
            return CreateTerritoryBinding( schema as TerritorySchema, scope );
        else if ( schema.Code.Any( StringTableLoader.GetString( 53895 ) ) )
            return CreateInt32KeyAccessorDefault<TerritoryKey>( (MxInt32KeySchema)schema );
        else if ( schema.Code.Any( StringTableLoader.GetString( 11848 ) ) )
            return CreateUidKeyEnumBinding( schema as UidKeyEnumSchema );
        else if ( schema.Match( StringTableLoader.GetString( 29978 ) ) )
            return CreateAccessColumnSet( StringTableLoader.GetString( 29978 ) );
        else if ( schema.Match( StringTableLoader.GetString( 32052 ) ) )
            return CreateAccessDescriptor( StringTableLoader.GetString( 32052 ), scope );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 77322 ) ) )
            return CreateIndexedKeyBinding( (KeySchema)schema );
        else if ( schema.Code.Any( StringTableLoader.GetString( 77343 ) ) )
            return CreateIndexedEntity( schema as AbEntrySchema, scope );
        else if ( schema is PhoneSchema )
            return BuildPhoneFilter( (PhoneSchema)schema, scope );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 54495 ) ) )
            return CreatePhoneEnumBinding( (PhoneEnumSchema)schema, SqlClauseBuilder.EnsureScope( scope, StringTableLoader.GetString( 61127 ) ) );
        else if ( schema is EmailSchema )
            return BuildEmailFilter( (EmailSchema)schema, scope );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 54562 ) ) )
            return CreateEmailEnumBinding( (EmailEnumSchema)schema, SqlClauseBuilder.EnsureScope( scope, StringTableLoader.GetString( 61127 ) ) );
        else if ( schema is AddressSchema )
            return CreateAddressBinding( (AddressSchema)schema, scope );
        else
            return base.ResolveFieldType( schema, scope );
    }

    /// <summary>
    /// Codes descending from the 77345/16533 pair are single-column default keys read from the
    /// 46210 column. Every other key gets an AbEntryRefColumn over 46210, 46228 and 46084. Its
    /// ReadInto uses the second column to tell indexed keys apart and the third to choose the key
    /// type.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateAbEntryKeyBinding( KeySchema schema ) {
        if ( schema.Code.DescentFrom( StringTableLoader.GetString( 77345 ), StringTableLoader.GetString( 16533 ) ) )
            return new SqlClauseBuilder.EntityKeyBinding<AbEntryDefaultKey>( schema, GetOrAddField( StringTableLoader.GetString( 46210 ), true ) );
        else
            return new AbEntryRefColumn( schema, GetOrAddField( StringTableLoader.GetString( 46210 ), true ), GetOrAddField( StringTableLoader.GetString( 46228 ), true ), GetOrAddField( StringTableLoader.GetString( 46084 ), true ) );
    }

    /// <summary>
    /// The type column is the same 65712 column the display-name bindings use as their record-type
    /// input, so the type read here and the display-name branch chosen come from one value. The
    /// binding id is the 16571 string, which AppendStringCondition also tests to route client-type
    /// conditions.
    /// </summary>
    internal RecordTypeBinding CreateRecordTypeBinding() {
        SecureRecordBase.DataColumn column = GetOrAddField( StringTableLoader.GetString( 65712 ), true );
        return new RecordTypeBinding( StringTableLoader.GetString( 16571 ) ) { typeColumn = column };
    }

    /// <summary>
    /// Uses the same three columns as AbEntryRefColumn. AbEntryLinkColumn, however, clears the
    /// value whenever the second column reads zero, and always gives the key it builds index 0.
    /// </summary>
    internal SqlClauseBuilder.EntityKeyBinding<AbEntryKey> CreateAbEntryLinkBinding( KeySchema schema ) {
        return new AbEntryLinkColumn( schema.Code.ID, GetOrAddField( StringTableLoader.GetString( 46210 ), true ), GetOrAddField( StringTableLoader.GetString( 46228 ), true ), GetOrAddField( StringTableLoader.GetString( 46084 ), true ) );
    }

    /// <summary>
    /// Returns null outside SearchMode, so the property is left out of the result. In search mode a
    /// second AbEntryQuery builds the entity with this builder as the outer one and links on the
    /// 91753 and 46228 columns. It adds access columns unless Context.ImGod is set, and its filter
    /// clears rows whose index is zero.
    /// </summary>
    internal AbEntryEntity CreateParentEntity( AbEntrySchema ps, IScope scope ) {
        if ( !SearchMode )
            return null;
        return new AbEntryQuery( Context, null, StringTableLoader.GetString( 17144 ) ) { SearchMode = true }.
            CreateEntity( this, ps, scope, StringTableLoader.GetString( 43079 ), StringTableLoader.GetString( 85598 ), string.Format( StringTableLoader.GetString( 77360 ), ClauseContext.AliasOrName, StringTableLoader.GetString( 85598 ) ), !Context.ImGod, StringTableLoader.GetString( 91753 ), StringTableLoader.GetString( 46228 ),
                         ( id, index ) => index != 0
                        );
    }

    /// <summary>
    /// Only codes descending from the 77345/12221 pair read from the fixed 34176 column. Other
    /// codes fall back to CreateStringAccessor for the schema.
    /// </summary>
    internal SqlClauseBuilder.StringAccessor CreateStringField( StringSchema ss ) {
        if ( ss.Code.DescentFrom( StringTableLoader.GetString( 77345 ), StringTableLoader.GetString( 12221 ) ) )
            return CreateStringAccessorForSchema( ss, GetOrAddField( StringTableLoader.GetString( 34176 ), true ) );
        return CreateStringAccessor( ss );
    }

    /// <summary>
    /// Same split as CreateStringField, keyed on the 77345/12184 pair. Matching values come from
    /// the 46846 column through a DefaultStringAccessor, so their null handling follows
    /// DefaultMode.
    /// </summary>
    internal SqlClauseBuilder.StringAccessor CreateStringFieldWithDefault( StringSchema ss ) {
        if ( ss.Code.DescentFrom( StringTableLoader.GetString( 77345 ), StringTableLoader.GetString( 12184 ) ) )
            return CreateDefaultStringAccessor( ss, GetOrAddField( StringTableLoader.GetString( 46846 ), true ) );
        return CreateStringAccessor( ss );
    }

    /// <summary>
    /// DefaultValue is null in DefaultMode and an empty string otherwise.
    /// DefaultStringAccessor.ReadInto uses it for database nulls: with null the target is cleared,
    /// with the empty string it is set to empty. Outside DefaultMode a null column therefore never
    /// leaves the value unset.
    /// </summary>
    public DefaultStringAccessor CreateDefaultStringAccessor( StringSchema ss, SecureRecordBase.DataColumn column ) {
        string defaultValue = DefaultMode ? null : "";
        return new DefaultStringAccessor( ss, column ) { DefaultValue = defaultValue };
    }

    /// <summary>
    /// Passes the record-type column and then the 77197, 77202, 77221 and 77229 columns in the
    /// order the constructor takes them. ReadInto relies on that order when it treats them as the
    /// company, first, middle and last name inputs.
    /// </summary>
    internal DisplayNameBinding CreateDisplayNameBinding( StringSchema ss ) {
        return new DisplayNameBinding( ss, GetOrAddField( StringTableLoader.GetString( 65712 ), true ), GetOrAddField( StringTableLoader.GetString( 77197 ), true ), GetOrAddField( StringTableLoader.GetString( 77202 ), true ), GetOrAddField( StringTableLoader.GetString( 77221 ), true ), GetOrAddField( StringTableLoader.GetString( 77229 ), true ) );
    }

    /// <summary>
    /// Uses the same five columns in the same order as CreateDisplayNameBinding. Only the
    /// subclass's ReadInto differs: it adds the company column in the prefix-typed branch.
    /// </summary>
    internal DisplayNameBinding CreateDisplayNameWithCompanyBinding( StringSchema ss ) {
        return new DisplayNameWithCompanyBinding( ss, GetOrAddField( StringTableLoader.GetString( 65712 ), true ), GetOrAddField( StringTableLoader.GetString( 77197 ), true ), GetOrAddField( StringTableLoader.GetString( 77202 ), true ), GetOrAddField( StringTableLoader.GetString( 77221 ), true ), GetOrAddField( StringTableLoader.GetString( 77229 ), true ) );
    }

    /// <summary>
    /// Returns null outside SearchMode. In search mode the alias is fetched first under the 77239
    /// key, so AddressSqlBuilder works against the same key that QualifyName and CreateField use
    /// for address columns in search mode.
    /// </summary>
    public SecureRecordBase.ColumnBinding CreateAddressBinding( AddressSchema ads, IScope scope ) {
        if ( !SearchMode )
            return null;
        SecureRecordBase.TypedAliasedName alias = GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 77239 ), AddressJoinAlias );
        return new AddressSqlBuilder( Context, null, StringTableLoader.GetString( 17144 ) ) { SearchMode = true }.BuildAddressObject( this, ads, scope, alias );
    }

    /// <summary>
    /// Pairs the two Decimal columns that CreateField places on the 77239 joined alias in
    /// SearchMode and on the main alias otherwise.
    /// </summary>
    internal SqlClauseBuilder.GeoLocationMapping CreateGeoLocationBinding( GeoLocationSchema gs, IScope scope ) {
        return new SqlClauseBuilder.GeoLocationMapping( gs, GetOrAddField( StringTableLoader.GetString( 30947 ), true ), GetOrAddField( StringTableLoader.GetString( 30937 ), true ) );
    }

    /// <summary>
    /// Returns null outside SearchMode. In search mode a TerritoryQueryBuilder builds the filter
    /// against this builder. Its condition is formatted from this builder's alias and the 77246
    /// source name, and it links on the 34031 column.
    /// </summary>
    protected SecureRecordBase.ColumnBinding CreateTerritoryBinding( TerritorySchema ts, IScope scope ) {
        if ( !SearchMode )
            return null;
        return new TerritoryQueryBuilder( Context, null, StringTableLoader.GetString( 77235 ) ) { SearchMode = true }.
            CreateTerritoryFilter( this, ts, scope, StringTableLoader.GetString( 43079 ), StringTableLoader.GetString( 77246 ), string.Format( StringTableLoader.GetString( 77133 ), ClauseContext.AliasOrName, StringTableLoader.GetString( 77246 ) ), false, StringTableLoader.GetString( 34031 ) );
    }

    /// <summary>
    /// Returns null outside SearchMode. Unlike CreateEntityById, the inner query here writes its
    /// own ToSql(null) block and selects its key columns from an extra aliased source rather than
    /// from the main table. The entity keeps the default non-empty-id filter. Its entry columns
    /// point straight at this builder's 46210 and 46228 columns, and its link columns are looked up
    /// by name rather than added.
    /// </summary>
    internal AbEntryEntity CreateRelatedEntity( string id, AbEntrySchema ps, IScope scope ) {
        if ( !SearchMode )
            return null;

        AbEntryEntity entity = new AbEntryEntity( id, null ) {
            entryIdColumn = GetOrAddField( StringTableLoader.GetString( 46210 ), true ),
            entryIndexColumn = GetOrAddField( StringTableLoader.GetString( 46228 ), true )
        };
        // Starts empty and is replaced by the property list when both a schema and a scope are
        // supplied. The key-range step below therefore always has a list to append to.
        List<SecureRecordBase.ColumnBinding> bindings = new List<SecureRecordBase.ColumnBinding>();

        AbEntryQuery sub = new AbEntryQuery( Context, null, StringTableLoader.GetString( 17144 ) ) { SearchMode = true };
        // ClientType is reset on the inner query, replacing the AbEntry value its constructor set.
        // OnBeforeBuild(false) then requires only the two base key columns and skips the long
        // group-by list.
        sub.ClientType = ClientType.Unknown;
        sub.OnBeforeBuild( false );

        // The extra aliased source is formatted from the inner query's alias and the 6337 name. It
        // is added to the inner query so that the two factory columns below can be selected from
        // it.
        SecureRecordBase.TypedAliasedName keyAlias = new SecureRecordBase.TypedAliasedName( StringTableLoader.GetString( 85585 ), StringTableLoader.GetString( 77162 ), StringTableLoader.GetString( 6337 ), string.Format( StringTableLoader.GetString( 77056 ), sub.ClauseContext.AliasOrName, StringTableLoader.GetString( 6337 ) ) );
        sub.AddField( keyAlias );
        // The factories build these two columns on keyAlias rather than on the inner query's main
        // table: a VarChar of size 24 and an Int. This is the same VarChar 24 / Int pairing that
        // CreateField uses for the 36249 and 36259 key columns.
        sub.AddFieldFromFactory( StringTableLoader.GetString( 33451 ), ( name, ordinal ) => new SecureRecordBase.DataColumn( keyAlias, name, StringTableLoader.GetString( 115389 ), ordinal, SqlDbType.VarChar, false, 24 ) );
        sub.AddFieldFromFactory( StringTableLoader.GetString( 33440 ), ( name, ordinal ) => new SecureRecordBase.DataColumn( keyAlias, name, StringTableLoader.GetString( 115271 ), ordinal, SqlDbType.Int, false, -1 ) );

        if ( ps != null && scope != null ) {
            bindings = sub.BuildMultiValueProperties( ps, scope );
            // Binding ids are compared caselessly. When the requested scope did not already
            // produce the 16879 binding, a key-range binding over the 16533 key and the
            // 36249/36259 columns is appended. The entity thus always carries a key binding,
            // whichever properties were asked for.
            if ( !bindings.Exists( b => ModelHelpers.CaselessSysEqual( b.ID, StringTableLoader.GetString( 16879 ) ) ) )
                bindings.Add( (SecureRecordBase.ColumnBinding)sub.BuildNamedEntityKeyRange<AbEntryKey>( StringTableLoader.GetString( 16533 ), StringTableLoader.GetString( 36249 ), StringTableLoader.GetString( 36259 ) ) );
        }
        else
            bindings.Add( (SecureRecordBase.ColumnBinding)sub.BuildNamedEntityKeyRange<AbEntryKey>( StringTableLoader.GetString( 16533 ), StringTableLoader.GetString( 36249 ), StringTableLoader.GetString( 36259 ) ) );

        // The statement text is the 17877 opener, the inner select list, the table header, the
        // inner WHERE block from ToSql(null), and then the 17879 closer. CreateEntityById builds
        // the same text without the WHERE block. The text is captured once by ToString, so inner
        // columns must all be added before this point.
        StringBuilder sb = new StringBuilder( 1024 );
        sb.AppendLine( StringTableLoader.GetString( 17877 ) );
        sub.AppendSelect( sb );
        sub.AppendTableHeader( sb );
        sub.AppendBlock2( sb, sub.ToSql( null ) );
        sb.Append( StringTableLoader.GetString( 17879 ) );

        // The source uses the same 43079 type string that CreateJoinAlias gives its aliases. Its
        // condition is formatted from this builder's alias and the 54715 name, the same name
        // BuildMultiValueProperties looks for in the scope before skipping 54704 codes.
        SecureRecordBase.StatementSource source = new SecureRecordBase.StatementSource( StringTableLoader.GetString( 43079 ), sb.ToString(), StringTableLoader.GetString( 54715 ), string.Format( StringTableLoader.GetString( 77025 ), ClauseContext.AliasOrName, StringTableLoader.GetString( 54715 ) ) );
        AddField( source );
        // Remap rewires each binding from the inner query's columns to this builder's references
        // to them through source. From then on the outer row is the one the bindings read.
        bindings.ForEach( b => b.Remap( this, source, null ) );

        entity.Items.AddRange( bindings );
        // The link columns are found by the 76970 and 76868 names on this builder rather than
        // created. They are therefore expected to exist on it before this method runs.
        entity.idColumn = FindFieldByName( StringTableLoader.GetString( 76970 ) );
        entity.indexColumn = FindFieldByName( StringTableLoader.GetString( 76868 ) );
        return entity;
    }

    /// <summary>
    /// Builds four slots, indices 1 through 4. PhoneEnumBinding.ReadInto hands the nth item to
    /// phones[n-1], so the slot order here fixes which array position each phone lands in.
    /// </summary>
    internal PhoneEnumBinding CreatePhoneEnumBinding( PhoneEnumSchema ps, IScope scope ) {
        PhoneEnumBinding binding = new PhoneEnumBinding( ps );

        for ( int index = 1; index <= 4; index++ )
            binding.Items.Add( (SecureRecordBase.ColumnBinding)BuildPhoneItems( index, ps.Item, scope ) );

        return binding;
    }

    /// <summary>
    /// Builds three slots, indices 1 through 3, matching the three email slots AppendEmailClause
    /// can select. Reading uses BindingCollection's own ReadInto.
    /// </summary>
    internal SecureRecordBase.BindingCollection CreateEmailEnumBinding( EmailEnumSchema ps, IScope openScope ) {
        SecureRecordBase.BindingCollection bindings = new SecureRecordBase.BindingCollection( ps.Code.ID );

        for ( int index = 1; index <= 3; index++ )
            bindings.Items.Add( (SecureRecordBase.ColumnBinding)BuildEmailItems( index, ps.Item, openScope ) );

        return bindings;
    }

    /// <summary>
    /// Binds the single column GetOrAddFieldBySchema supplies for this schema.
    /// </summary>
    public SqlClauseBuilder.UidKeyEnumBinding CreateUidKeyEnumBinding( UidKeyEnumSchema uks ) {
        return new SqlClauseBuilder.UidKeyEnumBinding( uks, GetOrAddFieldBySchema( uks, true ) );
    }

    /// <summary>
    /// The 36249 column supplies the id and the 34094 column the index. IndexedKeyBinding assigns
    /// the key only when that index is nonzero.
    /// </summary>
    internal IndexedKeyBinding CreateIndexedKeyBinding( KeySchema schema ) {
        return new IndexedKeyBinding( schema, GetOrAddField( StringTableLoader.GetString( 36249 ), true ), GetOrAddField( StringTableLoader.GetString( 34094 ), true ) );
    }

    /// <summary>
    /// Same shape as CreateParentEntity, with three differences: the joined source is named 76883,
    /// access columns are never added, and the link runs over 36249 and 34094, the columns
    /// IndexedKeyBinding also reads. Rows with index zero are cleared by the filter.
    /// </summary>
    internal AbEntryEntity CreateIndexedEntity( AbEntrySchema ps, IScope scope ) {
        if ( !SearchMode )
            return null;
        return new AbEntryQuery( Context, null, StringTableLoader.GetString( 17144 ) ) { SearchMode = true }.
            CreateEntity( this, ps, scope, StringTableLoader.GetString( 43079 ), StringTableLoader.GetString( 76883 ), string.Format( StringTableLoader.GetString( 76895 ), ClauseContext.AliasOrName, StringTableLoader.GetString( 76883 ) ), false, StringTableLoader.GetString( 36249 ), StringTableLoader.GetString( 34094 ),
                         ( id, index ) => index != 0
                        );
    }

    #region Hint/Conditon

    /// <summary>
    /// Passes the same six columns in the same order as CreateAccessDescriptor, so both bindings
    /// read access data from identical inputs.
    /// </summary>
    private SecureRecordBase.ColumnBinding CreateAccessColumnSet( string id ) {
        return new SecureRecordBase.AccessColumnSet( id, GetOrAddField( StringTableLoader.GetString( 49812 ), true ), GetOrAddField( StringTableLoader.GetString( 46292 ), true ), GetOrAddField( StringTableLoader.GetString( 46301 ), true ), GetOrAddField( StringTableLoader.GetString( 46305 ), true ), GetOrAddField( StringTableLoader.GetString( 46314 ), true ), GetOrAddField( StringTableLoader.GetString( 46334 ), true ) );
    }
    /// <summary>
    /// The security handler is cast to ISecHandler2LvlEx. This throws InvalidCastException if the
    /// context supplies a handler of another type.
    /// </summary>
    private SecureRecordBase.ColumnBinding CreateAccessDescriptor( string id, IScope scope ) {
        return new SecureRecordBase.AccessDescriptor( (Valraria.Model.Security.ISecHandler2LvlEx)Context.Security.AbEntryHandler, id, scope, GetOrAddField( StringTableLoader.GetString( 49812 ), true ), GetOrAddField( StringTableLoader.GetString( 46292 ), true ), GetOrAddField( StringTableLoader.GetString( 46301 ), true ), GetOrAddField( StringTableLoader.GetString( 46305 ), true ), GetOrAddField( StringTableLoader.GetString( 46314 ), true ), GetOrAddField( StringTableLoader.GetString( 46334 ), true ) );
    }
    /// <summary>
    /// Takes the binding id from ps.Code.ID, so ps must be non-null here. CreateEntityById, by
    /// contrast, only skips the property step when ps or scope is null.
    /// </summary>
    internal AbEntryEntity CreateEntity( SqlClauseBuilder outer, AbEntrySchema ps, IScope scope, string sourceType, string sourceAlias, string sourceCondition, bool withAccessColumns = false, string idColumnName = "client_id", string indexColumnName = "contact_number", Func<string,int,bool> filter = null ) {
        return CreateEntityById( outer, ps.Code.ID, ps, scope, sourceType, sourceAlias, sourceCondition, withAccessColumns, idColumnName, indexColumnName, filter );
    }
    /// <summary>
    /// Runs on the inner builder and writes into outer. The inner columns are rendered into a
    /// SELECT that is wrapped as a statement source on outer. The bindings and the two entry
    /// columns are then re-expressed through that source, and the link columns are fetched or added
    /// on outer by name. The search-mode callers in this class always pass their own link names, so
    /// the defaults apply only to other callers.
    /// </summary>
    internal AbEntryEntity CreateEntityById( SqlClauseBuilder outer, string id, AbEntrySchema ps, IScope scope, string sourceType, string sourceAlias, string sourceCondition, bool withAccessColumns = false, string idColumnName = "client_id", string indexColumnName = "contact_number", Func<string,int,bool> filter = null ) {
        AbEntryEntity entity = new AbEntryEntity( id, filter );

        // Both columns are fetched on the inner builder before its SELECT is rendered below. They
        // therefore appear in the inner select list and can later be resolved through the source.
        SecureRecordBase.DataColumn idColumn = GetOrAddField( StringTableLoader.GetString( 46210 ), true ), indexColumn = GetOrAddField( StringTableLoader.GetString( 46228 ), true );
        if ( ps != null && scope != null )
            entity.Items.AddRange( BuildMultiValueProperties( ps, scope ) );

        // withAccessColumns adds access-related columns to the select so the joined rows can be checked against
        // the user's rights.
        if ( withAccessColumns ) {
            RequireField( StringTableLoader.GetString( 41054 ) );
            RequireField( StringTableLoader.GetString( 46814 ) );
            RequireField( StringTableLoader.GetString( 49812 ) );
            RequireField( StringTableLoader.GetString( 46756 ) );
            RequireField( StringTableLoader.GetString( 46765 ) );
            RequireField( StringTableLoader.GetString( 74707 ) );
        }

        // Unlike CreateRelatedEntity, no WHERE block is written. The inner select is unfiltered,
        // and the only condition attached is sourceCondition, which the caller formats from the
        // outer alias.
        StringBuilder sb = new StringBuilder( 1024 );
        sb.AppendLine( StringTableLoader.GetString( 17877 ) );
        AppendSelect( sb );
        AppendTableHeader( sb );
        sb.Append( StringTableLoader.GetString( 17879 ) );
        SecureRecordBase.StatementSource source = new SecureRecordBase.StatementSource( sourceType, sb.ToString(), sourceAlias, sourceCondition );
        outer.AddField( source );
        // Bindings built on this inner builder are remapped to point at the statement source
        // inside the outer builder.
        entity.Items.ForEach( b => b.Remap( outer, source, null ) );

        // ResolveFieldReference turns each inner column into the outer builder's reference to it
        // through source. ReadEntity later reads entryIdColumn to check whether the joined entry
        // id is non-empty.
        entity.entryIdColumn = outer.ResolveFieldReference( source, idColumn, null );
        entity.entryIndexColumn = outer.ResolveFieldReference( source, indexColumn, null );

        // The link columns idColumnName and indexColumnName belong to the outer builder and are added there if missing.
        entity.idColumn = outer.GetOrAddField( idColumnName, true );
        entity.indexColumn = outer.GetOrAddField( indexColumnName, true );
        return entity;
    }
    #endregion

    /// <summary>
    /// The base receives the 34677 table string, the same table CreateMainAlias and CreateJoinAlias
    /// use. ClientType starts as AbEntry, the flag ToSqlWithOption tests before adding a
    /// client-type filter outside DefaultMode. ExpandScope is switched on as well.
    /// </summary>
    public AbEntryQuery( IAccessContext dataContext, SqlCommand command, string alias = "C" ) : base( dataContext, command, StringTableLoader.GetString( 34677 ), alias ) {
        ClientType = ClientType.AbEntry;

        ExpandScope = true;
    }

    /// <summary>
    /// Each scope entry is parsed against the schema's code into a sub-field, turned into a
    /// property schema, and resolved with that sub-field's own scope. Entries that yield no schema
    /// are skipped, as are 54704 codes when the scope also contains the 54715 name. Null bindings,
    /// which the search-only builders return outside SearchMode, are left out, so the result can be
    /// shorter than the scope.
    /// </summary>
    public override List<SecureRecordBase.ColumnBinding> BuildMultiValueProperties( MxMultiValueSchema mvs, IScope openedScope ) {
        List<SecureRecordBase.ColumnBinding> results = new List<SecureRecordBase.ColumnBinding>();

        foreach ( string subscope in openedScope.GetScope() ) {
            string code = subscope;
            string subField = FieldCode.ParseScode( mvs.Code, ref code );
            MxFieldSchema schema = mvs.CreateProperty( subField );
            if ( schema == null || ( schema.Code.Any( StringTableLoader.GetString( 54704 ) ) && openedScope.Contains( StringTableLoader.GetString( 54715 ) ) ) )
                continue;

            SecureRecordBase.ColumnBinding column = ResolveFieldType( schema, openedScope.GetPropertyScope( subField ) );
            if ( column != null )
                results.Add( column );
        }
        return results;
    }

    /// <summary>
    /// Maps a logical field name to a physical column name after passing it through
    /// ModelHelpers.ToSysLower; the lowered input is then compared with each table key using
    /// ordinary ==. Several pairs share one column: both 46884 and 46210 give 36249, and both 46883
    /// and 46228 give 36259. These are the two columns OnBeforeBuild always requires. Tests run top
    /// to bottom, the first equal key wins, and unknown names return null.
    /// </summary>
    protected override string ResolveColumnName( string value ) {
        string lowerName = ModelHelpers.ToSysLower( value );
        if ( lowerName == StringTableLoader.GetString( 46884 ) || lowerName == StringTableLoader.GetString( 46210 ) )
            return StringTableLoader.GetString( 36249 );
        if ( lowerName == StringTableLoader.GetString( 46883 ) || lowerName == StringTableLoader.GetString( 46228 ) )
            return StringTableLoader.GetString( 36259 );
        if ( lowerName == StringTableLoader.GetString( 65712 ) )
            return StringTableLoader.GetString( 33808 );
        if ( lowerName == StringTableLoader.GetString( 77202 ) )
            return StringTableLoader.GetString( 34293 );
        if ( lowerName == StringTableLoader.GetString( 77221 ) )
            return StringTableLoader.GetString( 34296 );
        if ( lowerName == StringTableLoader.GetString( 17855 ) || lowerName == StringTableLoader.GetString( 46235 ) )
            return StringTableLoader.GetString( 46846 );
        if ( lowerName == StringTableLoader.GetString( 74727 ) || lowerName == StringTableLoader.GetString( 74740 ) )
            return StringTableLoader.GetString( 34044 );
        if ( lowerName == StringTableLoader.GetString( 74624 ) )
            return StringTableLoader.GetString( 33921 );
        if ( lowerName == StringTableLoader.GetString( 74632 ) )
            return StringTableLoader.GetString( 33929 );
        if ( lowerName == StringTableLoader.GetString( 74650 ) || lowerName == StringTableLoader.GetString( 74671 ) )
            return StringTableLoader.GetString( 33947 );
        if ( lowerName == StringTableLoader.GetString( 74683 ) )
            return StringTableLoader.GetString( 33960 );
        if ( lowerName == StringTableLoader.GetString( 74563 ) )
            return StringTableLoader.GetString( 33968 );
        if ( lowerName == StringTableLoader.GetString( 74589 ) || lowerName == StringTableLoader.GetString( 74594 ) )
            return StringTableLoader.GetString( 33858 );
        if ( lowerName == StringTableLoader.GetString( 74622 ) )
            return StringTableLoader.GetString( 33879 );
        if ( lowerName == StringTableLoader.GetString( 74502 ) )
            return StringTableLoader.GetString( 33887 );
        if ( lowerName == StringTableLoader.GetString( 74512 ) || lowerName == StringTableLoader.GetString( 74533 ) )
            return StringTableLoader.GetString( 33897 );
        if ( lowerName == StringTableLoader.GetString( 74545 ) )
            return StringTableLoader.GetString( 33918 );
        if ( lowerName == StringTableLoader.GetString( 74553 ) )
            return StringTableLoader.GetString( 33798 );
        if ( lowerName == StringTableLoader.GetString( 74443 ) || lowerName == StringTableLoader.GetString( 74456 ) )
            return StringTableLoader.GetString( 34159 );
        if ( lowerName == StringTableLoader.GetString( 74484 ) || lowerName == StringTableLoader.GetString( 74489 ) )
            return StringTableLoader.GetString( 34172 );
        if ( lowerName == StringTableLoader.GetString( 74389 ) || lowerName == StringTableLoader.GetString( 74394 ) )
            return StringTableLoader.GetString( 34049 );
        if ( lowerName == StringTableLoader.GetString( 46242 ) || lowerName == StringTableLoader.GetString( 46257 ) )
            return StringTableLoader.GetString( 34225 );
        if ( lowerName == StringTableLoader.GetString( 46150 ) || lowerName == StringTableLoader.GetString( 46165 ) )
            return StringTableLoader.GetString( 34112 );
        if ( lowerName == StringTableLoader.GetString( 74422 ) )
            return StringTableLoader.GetString( 46718 );
        if ( lowerName == StringTableLoader.GetString( 46383 ) )
            return StringTableLoader.GetString( 17789 );
        if ( lowerName == StringTableLoader.GetString( 46388 ) || lowerName == StringTableLoader.GetString( 46170 ) )
            return StringTableLoader.GetString( 34135 );
        if ( lowerName == StringTableLoader.GetString( 46395 ) || lowerName == StringTableLoader.GetString( 46184 ) )
            return StringTableLoader.GetString( 34150 );
        if ( lowerName == StringTableLoader.GetString( 46284 ) )
            return StringTableLoader.GetString( 17786 );
        if ( lowerName == StringTableLoader.GetString( 46192 ) )
            return StringTableLoader.GetString( 33707 );
        if ( lowerName == StringTableLoader.GetString( 74306 ) || lowerName == StringTableLoader.GetString( 41054 ) )
            return StringTableLoader.GetString( 33732 );
        if ( lowerName == StringTableLoader.GetString( 74334 ) || lowerName == StringTableLoader.GetString( 46814 ) )
            return StringTableLoader.GetString( 33748 );
        if ( lowerName == StringTableLoader.GetString( 74346 ) )
            return StringTableLoader.GetString( 34031 );
        if ( lowerName == StringTableLoader.GetString( 46084 ) )
            return StringTableLoader.GetString( 33828 );
        if ( lowerName == StringTableLoader.GetString( 46756 ) )
            return StringTableLoader.GetString( 36174 );
        if ( lowerName == StringTableLoader.GetString( 46094 ) )
            return StringTableLoader.GetString( 33485 );
        if ( lowerName == StringTableLoader.GetString( 46742 ) )
            return StringTableLoader.GetString( 33505 );
        if ( lowerName == StringTableLoader.GetString( 74367 ) )
            return StringTableLoader.GetString( 34070 );
        if ( lowerName == StringTableLoader.GetString( 46314 ) )
            return StringTableLoader.GetString( 34398 );
        if ( lowerName == StringTableLoader.GetString( 49812 ) || lowerName == StringTableLoader.GetString( 46097 ) )
            return StringTableLoader.GetString( 43934 );
        if ( lowerName == StringTableLoader.GetString( 46107 ) )
            return StringTableLoader.GetString( 34189 );
        if ( lowerName == StringTableLoader.GetString( 46126 ) )
            return StringTableLoader.GetString( 33838 );
        if ( lowerName == StringTableLoader.GetString( 43973 ) )
            return StringTableLoader.GetString( 48069 );
        if ( lowerName == StringTableLoader.GetString( 74243 ) )
            return StringTableLoader.GetString( 34192 );
        if ( lowerName == StringTableLoader.GetString( 74268 ) )
            return StringTableLoader.GetString( 34209 );
        if ( lowerName == StringTableLoader.GetString( 74284 ) )
            return StringTableLoader.GetString( 34094 );
        if ( lowerName == StringTableLoader.GetString( 74182 ) )
            return StringTableLoader.GetString( 48080 );
        if ( lowerName == StringTableLoader.GetString( 54304 ) )
            return StringTableLoader.GetString( 12166 );
        if ( lowerName == StringTableLoader.GetString( 87433 ) )
            return StringTableLoader.GetString( 34287 );
        if ( lowerName == StringTableLoader.GetString( 52180 ) )
            return StringTableLoader.GetString( 12202 );
        if ( lowerName == StringTableLoader.GetString( 54454 ) )
            return StringTableLoader.GetString( 12097 );
        if ( lowerName == StringTableLoader.GetString( 74197 ) )
            return StringTableLoader.GetString( 34176 );
        if ( lowerName == StringTableLoader.GetString( 54457 ) )
            return StringTableLoader.GetString( 12116 );
        if ( lowerName == StringTableLoader.GetString( 46725 ) )
            return StringTableLoader.GetString( 33634 );
        if ( lowerName == StringTableLoader.GetString( 74194 ) )
            return StringTableLoader.GetString( 48043 );
        if ( lowerName == StringTableLoader.GetString( 74208 ) )
            return StringTableLoader.GetString( 48103 );
        if ( lowerName == StringTableLoader.GetString( 74224 ) )
            return StringTableLoader.GetString( 48119 );
        if ( lowerName == StringTableLoader.GetString( 74112 ) )
            return StringTableLoader.GetString( 48007 );
        if ( lowerName == StringTableLoader.GetString( 74128 ) )
            return StringTableLoader.GetString( 48023 );
        if ( lowerName == StringTableLoader.GetString( 46830 ) )
            return StringTableLoader.GetString( 33363 );
        if ( lowerName == StringTableLoader.GetString( 46305 ) )
            return StringTableLoader.GetString( 34389 );
        if ( lowerName == StringTableLoader.GetString( 74144 ) )
            return StringTableLoader.GetString( 34074 );
        if ( lowerName == StringTableLoader.GetString( 74164 ) )
            return StringTableLoader.GetString( 33984 );
        if ( lowerName == StringTableLoader.GetString( 74050 ) )
            return StringTableLoader.GetString( 34014 );
        if ( lowerName == StringTableLoader.GetString( 74067 ) )
            return StringTableLoader.GetString( 48039 );
        if ( lowerName == StringTableLoader.GetString( 43984 ) )
            return StringTableLoader.GetString( 30947 );
        if ( lowerName == StringTableLoader.GetString( 43993 ) )
            return StringTableLoader.GetString( 30937 );
        if ( lowerName == StringTableLoader.GetString( 77229 ) )
            return StringTableLoader.GetString( 74014 );
        if ( lowerName == StringTableLoader.GetString( 77197 ) )
            return StringTableLoader.GetString( 48057 );
        if ( lowerName == StringTableLoader.GetString( 74087 ) )
            return StringTableLoader.GetString( 47988 );
        if ( lowerName == StringTableLoader.GetString( 74095 ) )
            return StringTableLoader.GetString( 47996 );
        if ( lowerName == StringTableLoader.GetString( 74103 ) )
            return StringTableLoader.GetString( 47876 );
        if ( lowerName == StringTableLoader.GetString( 46301 ) )
            return StringTableLoader.GetString( 43936 );
        if ( lowerName == StringTableLoader.GetString( 46334 ) )
            return StringTableLoader.GetString( 43956 );
        if ( lowerName == StringTableLoader.GetString( 74111 ) )
            return StringTableLoader.GetString( 74016 );
        if ( lowerName == StringTableLoader.GetString( 73999 ) )
            return StringTableLoader.GetString( 74032 );
        if ( lowerName == StringTableLoader.GetString( 44003 ) )
            return StringTableLoader.GetString( 43960 );
        if ( lowerName == StringTableLoader.GetString( 44029 ) )
            return StringTableLoader.GetString( 43850 );
        if ( lowerName == StringTableLoader.GetString( 96613 ) )
            return StringTableLoader.GetString( 82587 );
        if ( lowerName == StringTableLoader.GetString( 43914 ) )
            return StringTableLoader.GetString( 43879 );
        return null;
    }

    /// <summary>
    /// Maps a schema code to the physical column holding its value. Exact-code tests run first,
    /// then the family tests built from Is and Any, whose order matters. The 34159, 34172 and 34049
    /// columns, which AppendEmailClause also uses for its slots, are each followed by a family test
    /// returning the matching 47988, 47996 or 47876 joined column. Codes matching none of these
    /// fall through to the base.
    /// </summary>
    protected override string FormatValue( MxFieldSchema schema ) {
        if ( schema.Code.Equals( StringTableLoader.GetString( 29200 ) ) )
            return StringTableLoader.GetString( 33808 );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 54569 ) ) )
            return StringTableLoader.GetString( 48057 );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 54317 ) ) )
            return StringTableLoader.GetString( 34293 );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 54327 ) ) )
            return StringTableLoader.GetString( 34296 );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 54330 ) ) )
            return StringTableLoader.GetString( 74014 );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 52163 ) ) )
            return StringTableLoader.GetString( 34287 );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 73927 ) ) )
            return StringTableLoader.GetString( 74016 );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 46257 ) ) )
            return StringTableLoader.GetString( 34225 );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 46165 ) ) )
            return StringTableLoader.GetString( 34112 );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 46383 ) ) )
            return StringTableLoader.GetString( 17789 );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 46170 ) ) )
            return StringTableLoader.GetString( 34135 );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 46184 ) ) )
            return StringTableLoader.GetString( 34150 );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 46284 ) ) )
            return StringTableLoader.GetString( 17786 );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 54522 ) ) )
            return StringTableLoader.GetString( 33485 );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 54517 ) ) )
            return StringTableLoader.GetString( 33707 );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 54402 ) ) )
            return StringTableLoader.GetString( 33505 );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 54502 ) ) )
            return StringTableLoader.GetString( 33634 );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 54433 ) ) )
            return StringTableLoader.GetString( 34074 );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 73942 ) ) )
            return StringTableLoader.GetString( 34031 );
        else if ( schema.Code.Equals( StringTableLoader.GetString( 73947 ) ) )
            return StringTableLoader.GetString( 34014 );
        else if ( schema.Code.Is( StringTableLoader.GetString( 36798 ) ) )
            return StringTableLoader.GetString( 34159 );
        else if ( schema.Code.Any( StringTableLoader.GetString( 11533 ) ) || schema.Code.Is( StringTableLoader.GetString( 36703 ), StringTableLoader.GetString( 73963 ) ) )
            return StringTableLoader.GetString( 47988 );
        else if ( schema.Code.Is( StringTableLoader.GetString( 11811 ) ) )
            return StringTableLoader.GetString( 34159 );
        else if ( schema.Code.Any( StringTableLoader.GetString( 11531 ) ) || schema.Code.Is( StringTableLoader.GetString( 36680 ), StringTableLoader.GetString( 73862 ) ) )
            return StringTableLoader.GetString( 47988 );
        else if ( schema.Code.Is( StringTableLoader.GetString( 11838 ) ) )
            return StringTableLoader.GetString( 34172 );
        else if ( schema.Code.Any( StringTableLoader.GetString( 11538 ) ) || schema.Code.Is( StringTableLoader.GetString( 36717 ), StringTableLoader.GetString( 73874 ) ) )
            return StringTableLoader.GetString( 47996 );
        else if ( schema.Code.Is( StringTableLoader.GetString( 11721 ) ) )
            return StringTableLoader.GetString( 34049 );
        else if ( schema.Code.Any( StringTableLoader.GetString( 11545 ) ) || schema.Code.Is( StringTableLoader.GetString( 36732 ), StringTableLoader.GetString( 73902 ) ) )
            return StringTableLoader.GetString( 47876 );

        return base.FormatValue( schema );
    }

    /// <summary>
    /// Returns the SQL reference for a column name. The first group, which CreateField builds as
    /// expressions or on separate aliases, is returned bare. The six address columns get the 77239
    /// joined alias in SearchMode and the main alias otherwise, matching where CreateField puts
    /// them. The 33634 column uses the joined alias only for schemas matching 73914 in SearchMode.
    /// Three names are replaced by fixed text, and everything else goes to the base; name itself is
    /// never rewritten here.
    /// </summary>
    protected override string QualifyName( MxFieldSchema schema, ref string name ) {
        string columnName = name;
        if ( columnName == StringTableLoader.GetString( 74016 ) || columnName == StringTableLoader.GetString( 48057 ) || columnName == StringTableLoader.GetString( 47988 )
            || columnName == StringTableLoader.GetString( 43936 ) || columnName == StringTableLoader.GetString( 43879 ) || columnName == StringTableLoader.GetString( 74014 )
            || columnName == StringTableLoader.GetString( 47996 ) || columnName == StringTableLoader.GetString( 47876 ) || columnName == StringTableLoader.GetString( 43956 ) )
            return name;

        if ( columnName == StringTableLoader.GetString( 34150 ) || columnName == StringTableLoader.GetString( 17786 ) || columnName == StringTableLoader.GetString( 34225 )
            || columnName == StringTableLoader.GetString( 34112 ) || columnName == StringTableLoader.GetString( 17789 ) || columnName == StringTableLoader.GetString( 34135 ) ) {
            // The alias is requested through QualifiedAddressAlias, but every factory used with
            // the 77239 key returns CreateJoinAlias. The prefix therefore has the same form
            // whichever call created the alias.
            if ( SearchMode )
                return String.Format( StringTableLoader.GetString( 59062 ), GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 77239 ), QualifiedAddressAlias ).AliasOrName, name );
            return String.Format( StringTableLoader.GetString( 59062 ), ClauseContext.AliasOrName, name );
        }

        if ( columnName == StringTableLoader.GetString( 33634 ) ) {
            // schema may be null here. Callers without a schema always get the main-alias prefix.
            if ( schema != null && schema.Match( StringTableLoader.GetString( 73914 ) ) && SearchMode )
                return String.Format( StringTableLoader.GetString( 59062 ), GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 77239 ), QualifiedDateAlias ).AliasOrName, name );
            return String.Format( StringTableLoader.GetString( 59062 ), ClauseContext.AliasOrName, name );
        }

        // These three names belong to the columns CreateField builds on the territory alias and on
        // the two lookup aliases. They are answered with fixed text instead of an alias prefix.
        if ( columnName == StringTableLoader.GetString( 74032 ) )
            return StringTableLoader.GetString( 73809 );
        if ( columnName == StringTableLoader.GetString( 43960 ) )
            return StringTableLoader.GetString( 43883 );
        if ( columnName == StringTableLoader.GetString( 43850 ) )
            return StringTableLoader.GetString( 43783 );

        return base.QualifyName( schema, ref name );
    }

    /// <summary>
    /// Lists the columns that stand in for a key field. The first family yields the 82587
    /// expression plus a SmallInt literal column rendered from EntityType.User with the 24716
    /// format. The second yields 36249, 36259 and the same kind of literal for
    /// EntityType.AddressBook. The third keeps 36249 but replaces the index with an Int expression
    /// column named 36259, built from the 30055 text. The exact 49854 code yields the structured
    /// 43879 column alone.
    /// </summary>
    public override List<SecureRecordBase.DataColumn> BuildColumnSpecs( MxFieldSchema field ) {
        if ( field.Code.Any( StringTableLoader.GetString( 29313 ) ) )
            return new List<SecureRecordBase.DataColumn>( 2 ) { FindOrAddField( StringTableLoader.GetString( 82587 ) ),
                new SecureRecordBase.TablelessDataColumn( EntityType.User.ToString( StringTableLoader.GetString( 24716 ) ),
                    StringTableLoader.GetString( 34304 ), -1, SqlDbType.SmallInt, false, -1 ) };
        else
        if ( field.Code.Any( StringTableLoader.GetString( 16879 ) ) )
            return new List<SecureRecordBase.DataColumn>( 3 ) { FindOrAddField( StringTableLoader.GetString( 36249 ) ), FindOrAddField( StringTableLoader.GetString( 36259 ) ),
                new SecureRecordBase.TablelessDataColumn( EntityType.AddressBook.ToString( StringTableLoader.GetString( 24716 ) ),
                    StringTableLoader.GetString( 34304 ), -1, SqlDbType.SmallInt, false, -1 ) };
        else
        if ( field.Code.Any( StringTableLoader.GetString( 46708 ) ) )
            return new List<SecureRecordBase.DataColumn>( 3 ) { FindOrAddField( StringTableLoader.GetString( 36249 ) ),
                new SecureRecordBase.TablelessDataColumn( StringTableLoader.GetString( 30055 ),
                    StringTableLoader.GetString( 36259 ), -1, SqlDbType.Int, true, -1 ),
                new SecureRecordBase.TablelessDataColumn( EntityType.AddressBook.ToString( StringTableLoader.GetString( 24716 ) ),
                    StringTableLoader.GetString( 34304 ), -1, SqlDbType.SmallInt, false, -1 ) };

        else if ( field.Code.Equals( StringTableLoader.GetString( 49854 ) ) )
            return new List<SecureRecordBase.DataColumn>( 1 ) { FindOrAddField( StringTableLoader.GetString( 43879 ) ) };

        return base.BuildColumnSpecs( field );
    }

    //Create Default Select Columns
    public override void OnBeforeBuild( bool groupBy = false ) {
        RequireField( StringTableLoader.GetString( 36249 ) );
        RequireField( StringTableLoader.GetString( 36259 ) );

        if ( !groupBy )
            return;

        RequireField( StringTableLoader.GetString( 33732 ) );
        RequireField( StringTableLoader.GetString( 33748 ) );
        RequireField( StringTableLoader.GetString( 33808 ) );
        RequireField( StringTableLoader.GetString( 36174 ) );
        RequireField( StringTableLoader.GetString( 53088 ) );
        RequireField( StringTableLoader.GetString( 33828 ) );
        RequireField( StringTableLoader.GetString( 17891 ) );
        RequireField( StringTableLoader.GetString( 34189 ) );
        RequireField( StringTableLoader.GetString( 33634 ) );
        RequireField( StringTableLoader.GetString( 48043 ) );
        RequireField( StringTableLoader.GetString( 33838 ) );
        RequireField( StringTableLoader.GetString( 33921 ) );
        RequireField( StringTableLoader.GetString( 48103 ) );
        RequireField( StringTableLoader.GetString( 33929 ) );
        RequireField( StringTableLoader.GetString( 33960 ) );
        RequireField( StringTableLoader.GetString( 48119 ) );
        RequireField( StringTableLoader.GetString( 33968 ) );
        RequireField( StringTableLoader.GetString( 33879 ) );
        RequireField( StringTableLoader.GetString( 48007 ) );
        RequireField( StringTableLoader.GetString( 33887 ) );
        RequireField( StringTableLoader.GetString( 33918 ) );
        RequireField( StringTableLoader.GetString( 48023 ) );
        RequireField( StringTableLoader.GetString( 33798 ) );
        RequireField( StringTableLoader.GetString( 48069 ) );
        RequireField( StringTableLoader.GetString( 34192 ) );
        RequireField( StringTableLoader.GetString( 34209 ) );
        RequireField( StringTableLoader.GetString( 34293 ) );
        RequireField( StringTableLoader.GetString( 34296 ) );
        RequireField( StringTableLoader.GetString( 12166 ) );
        RequireField( StringTableLoader.GetString( 34287 ) );
        RequireField( StringTableLoader.GetString( 12202 ) );
        RequireField( StringTableLoader.GetString( 12097 ) );
        RequireField( StringTableLoader.GetString( 34176 ) );
        RequireField( StringTableLoader.GetString( 12116 ) );
        RequireField( StringTableLoader.GetString( 34225 ) );
        RequireField( StringTableLoader.GetString( 34112 ) );
        RequireField( StringTableLoader.GetString( 17789 ) );
        RequireField( StringTableLoader.GetString( 34135 ) );
        RequireField( StringTableLoader.GetString( 17786 ) );
        RequireField( StringTableLoader.GetString( 34150 ) );
        RequireField( StringTableLoader.GetString( 48080 ) );
        RequireField( StringTableLoader.GetString( 33363 ) );
        RequireField( StringTableLoader.GetString( 33485 ) );
        RequireField( StringTableLoader.GetString( 33707 ) );
        RequireField( StringTableLoader.GetString( 33505 ) );
        RequireField( StringTableLoader.GetString( 34094 ) );
        RequireField( StringTableLoader.GetString( 34070 ) );
        RequireField( StringTableLoader.GetString( 34389 ) );
        RequireField( StringTableLoader.GetString( 34398 ) );
        RequireField( StringTableLoader.GetString( 34044 ) );
        RequireField( StringTableLoader.GetString( 33947 ) );
        RequireField( StringTableLoader.GetString( 33858 ) );
        RequireField( StringTableLoader.GetString( 33897 ) );
        RequireField( StringTableLoader.GetString( 34159 ) );
        RequireField( StringTableLoader.GetString( 34172 ) );
        RequireField( StringTableLoader.GetString( 34049 ) );
        RequireField( StringTableLoader.GetString( 34074 ) );
        RequireField( StringTableLoader.GetString( 48039 ) );
        RequireField( StringTableLoader.GetString( 33984 ) );
        RequireField( StringTableLoader.GetString( 34014 ) );
        RequireField( StringTableLoader.GetString( 34031 ) );
        RequireField( StringTableLoader.GetString( 30947 ) );
        RequireField( StringTableLoader.GetString( 30937 ) );
    }

    /// <summary>
    /// Builds the column object for a physical name by exact comparison, without the lowering
    /// ResolveColumnName applies. Each group fixes a SqlDbType, a flag and a size, and some also
    /// attach a PropertyName. A few cases depend on GroupByMode, DefaultMode or SearchMode. A name
    /// matching no case throws NotImplementedException.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField( string name, int ordinal ) {
        if ( name == StringTableLoader.GetString( 33748 ) || name == StringTableLoader.GetString( 34031 ) || name == StringTableLoader.GetString( 33732 ) )
            return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.Decimal, true, -1 );

        // In GroupByMode the record-type column becomes an expression over the current alias
        // instead of a plain column. Both forms are VarChar of size 2, so readers see the same
        // shape either way.
        if ( name == StringTableLoader.GetString( 33808 ) ) {
            if ( GroupByMode )
                return new SecureRecordBase.TablelessDataColumn( string.Format( StringTableLoader.GetString( 73819 ), ClauseContext.AliasOrName ), name, ordinal, SqlDbType.VarChar, true, 2 );
            return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.VarChar, true, 2 );
        }

        if ( name == StringTableLoader.GetString( 33828 ) )
            return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.VarChar, true, 2 );

        // These five VarChar 12 columns share PropertyName 43816 with the code-match column that
        // the schema overload of CreateField builds. Two of them, 33485 and 33505, are the join
        // columns of the two lookup aliases.
        if ( name == StringTableLoader.GetString( 36174 ) || name == StringTableLoader.GetString( 34398 ) || name == StringTableLoader.GetString( 33485 )
            || name == StringTableLoader.GetString( 33505 ) || name == StringTableLoader.GetString( 34070 ) )
            return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.VarChar, true, 12 ) { PropertyName = StringTableLoader.GetString( 43816 ) };

        // The 36259 index column and 43806 are Int with PropertyName 28560. Below, the 36249 id
        // column and 43809 are VarChar 24 with PropertyName 30314.
        if ( name == StringTableLoader.GetString( 43806 ) || name == StringTableLoader.GetString( 36259 ) )
            return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.Int, true, -1 ) { PropertyName = StringTableLoader.GetString( 28560 ) };

        if ( name == StringTableLoader.GetString( 48069 ) || name == StringTableLoader.GetString( 34094 ) || name == StringTableLoader.GetString( 43934 )
            || name == StringTableLoader.GetString( 34189 ) || name == StringTableLoader.GetString( 33838 ) || name == StringTableLoader.GetString( 34192 )
            || name == StringTableLoader.GetString( 34209 ) )
            return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.Int, true, -1 );

        if ( name == StringTableLoader.GetString( 43809 ) || name == StringTableLoader.GetString( 36249 ) )
            return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.VarChar, true, 24 ) { PropertyName = StringTableLoader.GetString( 30314 ) };

        if ( name == StringTableLoader.GetString( 48080 ) )
            return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.VarChar, true, 24 );

        if ( name == StringTableLoader.GetString( 34293 ) || name == StringTableLoader.GetString( 34287 ) || name == StringTableLoader.GetString( 34176 )
            || name == StringTableLoader.GetString( 34296 ) || name == StringTableLoader.GetString( 46846 ) || name == StringTableLoader.GetString( 12166 )
            || name == StringTableLoader.GetString( 12202 ) || name == StringTableLoader.GetString( 12097 ) || name == StringTableLoader.GetString( 12116 ) )
            return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.VarChar, true, 80 );

        // The six address columns read from the 77239 joined alias in SearchMode and from the main
        // alias otherwise. QualifyName makes the same choice when it prefixes their names.
        if ( name == StringTableLoader.GetString( 17786 ) || name == StringTableLoader.GetString( 34150 ) || name == StringTableLoader.GetString( 34225 )
            || name == StringTableLoader.GetString( 34112 ) || name == StringTableLoader.GetString( 17789 ) || name == StringTableLoader.GetString( 34135 ) ) {
            SecureRecordBase.NamedSource src = SearchMode ? (SecureRecordBase.NamedSource)GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 77239 ), AddressFieldAlias ) : ClauseContext;
            return new SecureRecordBase.DataColumn( src, name, ordinal, SqlDbType.VarChar, true, 80 );
        }

        // The geo columns follow the same SearchMode rule as the address columns, but through
        // GeoFieldAlias. Because every factory under the 77239 key returns CreateJoinAlias, either
        // factory yields the same kind of alias.
        if ( name == StringTableLoader.GetString( 30947 ) || name == StringTableLoader.GetString( 30937 ) ) {
            SecureRecordBase.AliasedName s = ClauseContext;
            if ( SearchMode )
                s = GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 77239 ), GeoFieldAlias );
            return new SecureRecordBase.DataColumn( s, name, ordinal, SqlDbType.Decimal, true, -1 );
        }

        if ( name == StringTableLoader.GetString( 48043 ) || name == StringTableLoader.GetString( 33634 ) || name == StringTableLoader.GetString( 33707 ) )
            return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.DateTime, true, -1 );

        if ( name == StringTableLoader.GetString( 33897 ) || name == StringTableLoader.GetString( 33858 ) || name == StringTableLoader.GetString( 33887 )
            || name == StringTableLoader.GetString( 33947 ) || name == StringTableLoader.GetString( 33921 ) || name == StringTableLoader.GetString( 33960 )
            || name == StringTableLoader.GetString( 33879 ) || name == StringTableLoader.GetString( 33918 ) || name == StringTableLoader.GetString( 48007 )
            || name == StringTableLoader.GetString( 48119 ) || name == StringTableLoader.GetString( 48103 ) || name == StringTableLoader.GetString( 48023 )
            || name == StringTableLoader.GetString( 33968 ) || name == StringTableLoader.GetString( 34044 ) || name == StringTableLoader.GetString( 33798 )
            || name == StringTableLoader.GetString( 33929 ) )
            return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.VarChar, true, 22 );

        if ( name == StringTableLoader.GetString( 33363 ) )
            return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.Int, false, -1 );

        if ( name == StringTableLoader.GetString( 33984 ) || name == StringTableLoader.GetString( 34014 ) || name == StringTableLoader.GetString( 34389 )
            || name == StringTableLoader.GetString( 34074 ) )
            return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.SmallInt, true, -1 );

        if ( name == StringTableLoader.GetString( 34159 ) || name == StringTableLoader.GetString( 34172 ) || name == StringTableLoader.GetString( 34049 ) )
            return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.VarChar, true, 16 );

        if ( name == StringTableLoader.GetString( 48039 ) )
            return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.VarBinary, true, -1 );

        // The 48057 column is an expression over the main alias stored under the 16751 key.
        // NameClauseBuilder uses the same key when it obtains the alias through CreateMainAlias.
        if ( name == StringTableLoader.GetString( 48057 ) )
            return new SecureRecordBase.TablelessDataColumn( string.Format( StringTableLoader.GetString( 73781 ), GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 16751 ), MainTableAlias ).AliasOrName ), name, ordinal, SqlDbType.VarChar, true, 80 );

        if ( name == StringTableLoader.GetString( 74014 ) )
            return new SecureRecordBase.TablelessDataColumn( string.Format( StringTableLoader.GetString( 75672 ), ClauseContext.AliasOrName ), name, ordinal, SqlDbType.VarChar, true, 80 );

        // Each of the three joined columns reads the 46778 column of its own UDF alias, keyed
        // 75611, 75618 and 75625, so the three slots come from three separate aliases. They are
        // VarChar 254, and QualifyName returns their names bare.
        if ( name == StringTableLoader.GetString( 47988 ) )
            return new SecureRecordBase.DataColumn( GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 75611 ), FirstUdfAlias ), StringTableLoader.GetString( 46778 ), name, ordinal, SqlDbType.VarChar, true, 254 );
        if ( name == StringTableLoader.GetString( 47996 ) )
            return new SecureRecordBase.DataColumn( GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 75618 ), SecondUdfAlias ), StringTableLoader.GetString( 46778 ), name, ordinal, SqlDbType.VarChar, true, 254 );
        if ( name == StringTableLoader.GetString( 47876 ) )
            return new SecureRecordBase.DataColumn( GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 75625 ), ThirdUdfAlias ), StringTableLoader.GetString( 46778 ), name, ordinal, SqlDbType.VarChar, true, 254 );

        // Computed over the current alias with no size limit. Like the UDF columns, QualifyName
        // returns these names bare.
        if ( name == StringTableLoader.GetString( 43936 ) )
            return new SecureRecordBase.TablelessDataColumn( string.Format( StringTableLoader.GetString( 43828 ), ClauseContext.AliasOrName ), name, ordinal, SqlDbType.VarChar, true, -1 );
        if ( name == StringTableLoader.GetString( 43956 ) )
            return new SecureRecordBase.TablelessDataColumn( string.Format( StringTableLoader.GetString( 43480 ), ClauseContext.AliasOrName ), name, ordinal, SqlDbType.VarChar, true, -1 );

        // GroupByMode is tested before DefaultMode. In group-by queries the column is therefore
        // always the secondary-alias expression, VarChar 12 with the flag false, even when
        // DefaultMode is also set. Otherwise DefaultMode picks its own expression, and the last
        // form covers the remaining case.
        if ( name == StringTableLoader.GetString( 74016 ) ) {
            if ( GroupByMode )
                return new SecureRecordBase.TablelessDataColumn( string.Format( StringTableLoader.GetString( 75632 ), ClauseContext.AliasOrName, GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 75480 ), SecondaryTableAlias ).AliasOrName ), name, ordinal, SqlDbType.VarChar, false, 12 );
            if ( DefaultMode )
                return new SecureRecordBase.TablelessDataColumn( string.Format( StringTableLoader.GetString( 75492 ), ClauseContext.AliasOrName ), name, ordinal, SqlDbType.VarChar, true, -1 );
            return new SecureRecordBase.TablelessDataColumn( string.Format( StringTableLoader.GetString( 74857 ), ClauseContext.AliasOrName ), name, ordinal, SqlDbType.VarChar, true, -1 );
        }

        // Formatted from both the current alias and the 77239 joined alias. Asking for this column
        // therefore also obtains that alias through GetOrCreateField.
        if ( name == StringTableLoader.GetString( 46718 ) )
            return new SecureRecordBase.TablelessDataColumn( string.Format( StringTableLoader.GetString( 121339 ), ClauseContext.AliasOrName, GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 77239 ), JoinedAddressAlias ).AliasOrName ), name, ordinal, SqlDbType.VarChar, true, 80 );

        // The territory column and the two lookup columns each read a fixed column of their joined
        // alias: 46846 for the territory alias and 43152 for both lookup aliases, which differ in
        // their join column. QualifyName answers these names with fixed text rather than an alias
        // prefix.
        if ( name == StringTableLoader.GetString( 74032 ) )
            return new SecureRecordBase.DataColumn( GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 77235 ), TerritoryFieldAlias ), StringTableLoader.GetString( 46846 ), ordinal, SqlDbType.VarChar, true, 80 );
        if ( name == StringTableLoader.GetString( 43960 ) )
            return new SecureRecordBase.DataColumn( GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 43150 ), FirstLookupAlias ), StringTableLoader.GetString( 43152 ), ordinal, SqlDbType.VarChar, false, 80 );
        if ( name == StringTableLoader.GetString( 43850 ) )
            return new SecureRecordBase.DataColumn( GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 43162 ), SecondLookupAlias ), StringTableLoader.GetString( 43152 ), ordinal, SqlDbType.VarChar, false, 80 );

        // 82587 is the expression BuildColumnSpecs returns first for its user-key family.
        if ( name == StringTableLoader.GetString( 82587 ) )
            return new SecureRecordBase.TablelessDataColumn( string.Format( StringTableLoader.GetString( 121275 ), ClauseContext.AliasOrName ), name, ordinal, SqlDbType.VarChar, true, 24 );

        // A Structured column on the 77239 joined alias. BuildColumnSpecs returns it alone for the
        // 49854 code, and QualifyName returns its name bare.
        if ( name == StringTableLoader.GetString( 43879 ) )
            return new SecureRecordBase.DataColumn( GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 77239 ), StructuredFieldAlias ), name, ordinal, SqlDbType.Structured, true, -1 );

        // The exception message is formatted with the requested name, which identifies the name
        // that had no case.
        throw new NotImplementedException( String.Format( StringTableLoader.GetString( 43183 ), name ) );
    }

    /// <summary>
    /// Schemas matching 73914 get a DateTime column on the 77239 joined alias; this is the same
    /// Match test QualifyName applies to the 33634 column. Schemas matching 121044 get a VarChar 12
    /// column with PropertyName 43816 on that alias. Unlike the name-only overload, the joined
    /// alias is used here regardless of SearchMode.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField( MxFieldSchema schema, string name, int ordinal ) {
        if ( schema.Match( StringTableLoader.GetString( 73914 ) ) ) {
            return new SecureRecordBase.DataColumn( GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 77239 ), DateMatchAlias ), name, ordinal, SqlDbType.DateTime, true, -1 );
        }
        else if ( schema.Match( StringTableLoader.GetString( 121044 ) ) ) {
            return new SecureRecordBase.DataColumn( GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 77239 ), CodeMatchAlias ), name, ordinal, SqlDbType.VarChar, true, 12 ) { PropertyName = StringTableLoader.GetString( 43816 ) };
        }
        else {
            return base.CreateField( schema, name, ordinal );
        }
    }

    /// <summary>
    /// Builds an aliased view of the 34677 table, the one the constructor hands to the base. It is
    /// typed 85585 and joined by a condition formatted from the current alias and the new one.
    /// CreateJoinAlias below differs only in its 43079 type and its condition format.
    /// </summary>
    protected SecureRecordBase.TypedAliasedName CreateMainAlias( string alias ) {
        return new SecureRecordBase.TypedAliasedName( StringTableLoader.GetString( 85585 ), StringTableLoader.GetString( 34677 ), alias, string.Format( StringTableLoader.GetString( 121063 ), ClauseContext.AliasOrName, alias ) );
    }
    protected SecureRecordBase.TypedAliasedName CreateJoinAlias( string alias ) {
        return new SecureRecordBase.TypedAliasedName( StringTableLoader.GetString( 43079 ), StringTableLoader.GetString( 34677 ), alias, string.Format( StringTableLoader.GetString( 120984 ), ClauseContext.AliasOrName, alias ) );
    }
    /// <summary>
    /// Targets the 77246 source with the same 77133 condition format CreateTerritoryBinding uses
    /// for its filter.
    /// </summary>
    protected SecureRecordBase.TypedAliasedName CreateTerritoryAlias( string alias ) {
        return new SecureRecordBase.TypedAliasedName( StringTableLoader.GetString( 43079 ), StringTableLoader.GetString( 77246 ), alias, string.Format( StringTableLoader.GetString( 77133 ), ClauseContext.AliasOrName, alias ) );
    }
    /// <summary>
    /// Favorite alias over the 82186 source. Within this class only BuildFavoriteFilter requests
    /// it, through FavoriteListAlias.
    /// </summary>
    protected SecureRecordBase.TypedAliasedName CreateFavoriteAlias( string alias ) {
        return new SecureRecordBase.TypedAliasedName( StringTableLoader.GetString( 85585 ), StringTableLoader.GetString( 82186 ), alias, string.Format( StringTableLoader.GetString( 82214 ), ClauseContext.AliasOrName, alias ) );
    }

    /// <summary>
    /// Secondary alias over the 34565 source. Within this class only the group-by expression for
    /// the 74016 column requests it.
    /// </summary>
    protected SecureRecordBase.TypedAliasedName CreateSecondaryAlias( string alias ) {
        return new SecureRecordBase.TypedAliasedName( StringTableLoader.GetString( 43079 ), StringTableLoader.GetString( 34565 ), alias, string.Format( StringTableLoader.GetString( 120934 ), ClauseContext.AliasOrName, alias ) );
    }

    /// <summary>
    /// Adds the join column as a third format argument. The two lookup aliases differ only by the
    /// 33485 or 33505 column they join on.
    /// </summary>
    protected SecureRecordBase.TypedAliasedName CreateLookupAlias( string alias, string joinColumn ) {
        return new SecureRecordBase.TypedAliasedName( StringTableLoader.GetString( 43079 ), StringTableLoader.GetString( 43081 ), alias, string.Format( StringTableLoader.GetString( 43103 ), ClauseContext.AliasOrName, alias, joinColumn ) );
    }


    /// <summary>
    /// Holds bit flags. ToSqlWithOption tests the AbEntry bit and, when it is set, builds the
    /// client-type filter from the whole value.
    /// </summary>
    public ClientType ClientType {
        get; set;
    }

    /// <summary>
    /// Gathers conditions in a fixed order: the clause's own SQL, one client-type filter, the
    /// favorite filter, then the user filter; all are joined with the 34658 connector. In
    /// DefaultMode the client-type filter covers ClientType.Default only and ignores this property.
    /// For example, with ClientType set to AbEntry | RemoteContact outside DefaultMode, the AbEntry
    /// test passes and the filter lists both types. A null clause or a null option contributes
    /// nothing.
    /// </summary>
    public override string ToSqlWithOption( Clause clause, ReadOption option ) {

        List<string> conditions = new List<string>();

        if ( clause != null )
            conditions.Add( ToSql( clause ) );

        if ( DefaultMode )
            conditions.Add( BuildClientTypeFilter( ClientType.Default ) );
        else {
            if ( ( ClientType & ClientType.AbEntry ) != 0 )
                conditions.Add( BuildClientTypeFilter( ClientType ) );
        }

        if ( option != null && option.HasFavoriteList )
            conditions.Add( this.BuildFavoriteFilter( option.FavoriteListKeys ) );

        // The user filter is always added. BuildUserFilter returns null for administrators in
        // DefaultMode and for Context.ImGod otherwise, and BuildClientTypeFilter can return an
        // empty string. JoinNonEmpty can therefore receive null or empty entries.
        conditions.Add( BuildUserFilter( Context.CurrentUserId, this.DefaultMode ) );

        return SqlClauseBuilder.JoinNonEmpty( StringTableLoader.GetString( 34658 ), conditions );
    }

    /// <summary>
    /// Order matters here. AbEntryClause is tested first and always throws, and the FID match for
    /// type clauses comes before the phone, email and address type tests. The SecAccessSchema
    /// branch casts to UidKeyClause and throws InvalidCastException for any other clause type.
    /// </summary>
    protected override void AppendFieldClause( StringBuilder buffer, FieldClause clause ) {
        if ( clause is AbEntryClause )
            AppendAbEntryClause( buffer, (AbEntryClause)clause );
        else
        if ( FieldCode.Equals( clause.Code.FID, StringTableLoader.GetString( 122861 ) ) )
            AppendTypeClause( buffer, (StringClause)clause );
        else
        if ( clause is PhoneClause )
            AppendPhoneClause( buffer, (PhoneClause)clause );
        else if ( clause is EmailClause )
            AppendEmailClause( buffer, (EmailClause)clause );
        else if ( clause is AddressClause )
            AppendAddressClause( buffer, (AddressClause)clause );
        else if ( FieldCode.Equals( clause.Code.FID, StringTableLoader.GetString( 122879 ) ) )
            AppendUidKeyClause( buffer, (UidKeyClause)clause );
        else if ( clause.GetSchema() is SecAccessSchema )
            BuildSecAccessClause( buffer, (UidKeyClause)clause );
        else
            base.AppendFieldClause( buffer, clause );
    }


    /// <summary>
    /// Both the clause and its lower item must carry values, otherwise QueryNullValue is thrown. A
    /// lower item carrying the 16533 property is rejected as not queryable, with that name in the
    /// exception. The six column names handed to AddressClauseBuilder are the same six address
    /// columns CreateField and QualifyName place on the joined alias in SearchMode.
    /// </summary>
    public void AppendAddressClause( StringBuilder builder, AddressClause ac ) {
        if ( !ac.HasValue || !ac.LowerItem.HasValue )
            throw new ValrariaDataFieldQueryException( ErrorCode.QueryNullValue, ac );
        if ( ( (IHasPropertyValue)ac.LowerItem ).HasPropertyValue( StringTableLoader.GetString( 16533 ) ) )
            throw new ValrariaDataFieldQueryException( ErrorCode.QueryFieldNotQueryable, ac, StringTableLoader.GetString( 16533 ) );

        SqlClauseBuilder.AddressClauseBuilder addressBuilder = new SqlClauseBuilder.AddressClauseBuilder( this, StringTableLoader.GetString( 34225 ), StringTableLoader.GetString( 34112 ), StringTableLoader.GetString( 17789 ), StringTableLoader.GetString( 34135 ), StringTableLoader.GetString( 17786 ), StringTableLoader.GetString( 34150 ) );
        builder.Append( addressBuilder.BuildAddressClause( ac ) );
    }

    /// <summary>
    /// Validation matches AppendAddressClause, except that the 17697 property is the one rejected.
    /// Each of the four phone slots adds a condition when the clause code names it, and the 8980
    /// code names all four. Every logical name passed here has an entry in ResolveColumnName. With
    /// the 8980 code and an operator lacking the 34670 prefix, the four conditions are joined by
    /// the 32897 connector; with the prefix they are joined by 34658.
    /// </summary>
    public void AppendPhoneClause( StringBuilder builder, PhoneClause pc ) {
        if ( !pc.HasValue || !pc.LowerItem.HasValue )
            throw new ValrariaDataFieldQueryException( ErrorCode.QueryNullValue, pc );
        if ( ( (IHasPropertyValue)pc.LowerItem ).HasPropertyValue( StringTableLoader.GetString( 17697 ) ) )
            throw new ValrariaDataFieldQueryException( ErrorCode.QueryFieldNotQueryable, pc, StringTableLoader.GetString( 17697 ) );

        List<string> conditions = new List<string>( 3 );
        if ( object.Equals( pc.Code, StringTableLoader.GetString( 8978 ) ) || object.Equals( pc.Code, StringTableLoader.GetString( 8980 ) ) ) {
            SqlClauseBuilder.PhoneClauseBuilder phoneBuilder = new SqlClauseBuilder.PhoneClauseBuilder( this, StringTableLoader.GetString( 74727 ), StringTableLoader.GetString( 74624 ), StringTableLoader.GetString( 74632 ), StringTableLoader.GetString( 74208 ) );
            conditions.Add( phoneBuilder.BuildClause( pc ) );
        }

        if ( object.Equals( pc.Code, StringTableLoader.GetString( 8985 ) ) || object.Equals( pc.Code, StringTableLoader.GetString( 8980 ) ) ) {
            SqlClauseBuilder.PhoneClauseBuilder phoneBuilder = new SqlClauseBuilder.PhoneClauseBuilder( this, StringTableLoader.GetString( 74650 ), StringTableLoader.GetString( 74683 ), StringTableLoader.GetString( 74563 ), StringTableLoader.GetString( 74224 ) );
            conditions.Add( phoneBuilder.BuildClause( pc ) );
        }

        if ( object.Equals( pc.Code, StringTableLoader.GetString( 8992 ) ) || object.Equals( pc.Code, StringTableLoader.GetString( 8980 ) ) ) {
            SqlClauseBuilder.PhoneClauseBuilder phoneBuilder = new SqlClauseBuilder.PhoneClauseBuilder( this, StringTableLoader.GetString( 74589 ), StringTableLoader.GetString( 74622 ), StringTableLoader.GetString( 74502 ), StringTableLoader.GetString( 74112 ) );
            conditions.Add( phoneBuilder.BuildClause( pc ) );
        }

        if ( object.Equals( pc.Code, StringTableLoader.GetString( 9007 ) ) || object.Equals( pc.Code, StringTableLoader.GetString( 8980 ) ) ) {
            SqlClauseBuilder.PhoneClauseBuilder phoneBuilder = new SqlClauseBuilder.PhoneClauseBuilder( this, StringTableLoader.GetString( 74512 ), StringTableLoader.GetString( 74545 ), StringTableLoader.GetString( 74553 ), StringTableLoader.GetString( 74128 ) );
            conditions.Add( phoneBuilder.BuildClause( pc ) );
        }

        AppendJoinedClauses( builder, pc.OP.StartsWith( StringTableLoader.GetString( 34670 ) ) ? StringTableLoader.GetString( 34658 ) : StringTableLoader.GetString( 32897 ), false, conditions );
    }

    /// <summary>
    /// Same validation and connector rule as AppendPhoneClause, over three email slots selected by
    /// code, with 11533 selecting all of them. The id and number columns are resolved once and
    /// shared by every slot. Each slot pairs one of 34159, 34172 or 34049 with 47988, 47996 or
    /// 47876, the same columns FormatValue hands out for the email families.
    /// </summary>
    public void AppendEmailClause( StringBuilder builder, EmailClause ec ) {
        if ( !ec.HasValue || !ec.LowerItem.HasValue )
            throw new ValrariaDataFieldQueryException( ErrorCode.QueryNullValue, ec );
        if ( ( (IHasPropertyValue)ec.LowerItem ).HasPropertyValue( StringTableLoader.GetString( 17697 ) ) )
            throw new ValrariaDataFieldQueryException( ErrorCode.QueryFieldNotQueryable, ec, StringTableLoader.GetString( 17697 ) );

        List<string> conditions = new List<string>( 3 );
        SecureRecordBase.DataColumn idColumn = FindOrAddField( StringTableLoader.GetString( 46884 ) ), numberColumn = FindOrAddField( StringTableLoader.GetString( 46883 ) );
        if ( object.Equals( ec.Code, StringTableLoader.GetString( 11531 ) ) || object.Equals( ec.Code, StringTableLoader.GetString( 11533 ) ) ) {
            SqlClauseBuilder.EmailClauseBuilder emailBuilder = new SqlClauseBuilder.EmailClauseBuilder( this, idColumn, numberColumn, FindOrAddField( StringTableLoader.GetString( 34159 ) ), FindOrAddField( StringTableLoader.GetString( 47988 ) ) );
            conditions.Add( emailBuilder.BuildClause( ec ) );
        }
        if ( object.Equals( ec.Code, StringTableLoader.GetString( 11538 ) ) || object.Equals( ec.Code, StringTableLoader.GetString( 11533 ) ) ) {
            SqlClauseBuilder.EmailClauseBuilder emailBuilder = new SqlClauseBuilder.EmailClauseBuilder( this, idColumn, numberColumn, FindOrAddField( StringTableLoader.GetString( 34172 ) ), FindOrAddField( StringTableLoader.GetString( 47996 ) ) );
            conditions.Add( emailBuilder.BuildClause( ec ) );
        }
        if ( object.Equals( ec.Code, StringTableLoader.GetString( 11545 ) ) || object.Equals( ec.Code, StringTableLoader.GetString( 11533 ) ) ) {
            SqlClauseBuilder.EmailClauseBuilder emailBuilder = new SqlClauseBuilder.EmailClauseBuilder( this, idColumn, numberColumn, FindOrAddField( StringTableLoader.GetString( 34049 ) ), FindOrAddField( StringTableLoader.GetString( 47876 ) ) );
            conditions.Add( emailBuilder.BuildClause( ec ) );
        }
        AppendJoinedClauses( builder, ec.OP.StartsWith( StringTableLoader.GetString( 34670 ) ) ? StringTableLoader.GetString( 34658 ) : StringTableLoader.GetString( 32897 ), false, conditions );
    }

    /// <summary>
    /// Dispatches by field id. The 122775 field goes through EntityIdClauseWriter on 46210/46228,
    /// the 122786 and 122814 fields through AppendRelatedClause, and the 122699 field through a key
    /// writer on 46210 and 74284. Keys descending from 77345/16533 go through
    /// BuildDefaultKeyClause, and the rest go to the base. The FID tests come before the
    /// DescentFrom test, so a field matching both takes its FID branch.
    /// </summary>
    public override void AppendEntityKeyClause( StringBuilder builder, MxEntityKeyClause clause ) {
        if ( FieldCode.Equals( clause.Code.FID, StringTableLoader.GetString( 122775 ) ) )
            AppendEntityIdClause( builder, clause );
        else if ( FieldCode.Equals( clause.Code.FID, StringTableLoader.GetString( 122786 ) ) || FieldCode.Equals( clause.Code.FID, StringTableLoader.GetString( 122814 ) ) )
            AppendRelatedClause( builder, clause );
        else if ( FieldCode.Equals( clause.Code.FID, StringTableLoader.GetString( 122699 ) ) )
            AppendEntityRefClause( builder, clause );
        else if ( clause.Code.DescentFrom( StringTableLoader.GetString( 77345 ), StringTableLoader.GetString( 16533 ) ) )
            builder.Append( BuildDefaultKeyClause( clause ) );
        else
            base.AppendEntityKeyClause( builder, clause );
    }

    /// <summary>
    /// FID 122721 routes to the multi-column name builder. A code equal to the 16571 string, the id
    /// RecordTypeBinding receives, routes to the client-type filter. Other string clauses use the
    /// base.
    /// </summary>
    public override void AppendStringCondition( StringBuilder builder, StringClause sc ) {
        if ( FieldCode.Equals( sc.Code.FID, StringTableLoader.GetString( 122721 ) ) )
            AppendNameClause( builder, sc );
        else
        if ( sc.Code.Equals( StringTableLoader.GetString( 16571 ) ) )
            AppendClientTypeClause( builder, sc );
        else
            base.AppendStringCondition( builder, sc );
    }

    /// <summary>
    /// Only the 122750 field is supported; its filter links on the names of the 46210 and 46228
    /// fields. Any other link field throws NotImplementedException.
    /// </summary>
    public override void AppendLinkClause( StringBuilder buffer, LinkClause clause ) {
        if ( FieldCode.Equals( clause.Field.Code.FID, StringTableLoader.GetString( 122750 ) ) )
            AppendLinkFilter( buffer, clause, FindOrAddField( StringTableLoader.GetString( 46210 ) ).Name, FindOrAddField( StringTableLoader.GetString( 46228 ) ).Name );
        else
            throw new NotImplementedException();
    }

    /// <summary>
    /// A single-column writer on 46884 with no number column. GetId is set to ResolveEntityId, so a
    /// key whose id is UidKey.CurrentUser is compared against the current user's converted id
    /// rather than against CurrentUser itself.
    /// </summary>
    internal string BuildDefaultKeyClause( MxEntityKeyClause clause ) {
        return new SqlClauseBuilder.EntityKeyClauseWriter( this, FindOrAddField( StringTableLoader.GetString( 46884 ) ), (SecureRecordBase.DataColumn)null ) { GetId = ResolveEntityId }.BuildWhere( clause );
    }

    /// <summary>
    /// EntityIdClauseWriter emits a condition only for keys that carry an id. The id is passed as a
    /// parameter, and the number column name is used in the same condition.
    /// </summary>
    public void AppendEntityIdClause( StringBuilder sb, MxEntityKeyClause mekc ) {
        new EntityIdClauseWriter( this, StringTableLoader.GetString( 46210 ), StringTableLoader.GetString( 46228 ) ).AppendClause( sb, mekc );
    }

    /// <summary>
    /// The 74284 name resolves to 34094, the index column that IndexedKeyBinding and
    /// CreateIndexedEntity also use.
    /// </summary>
    public void AppendEntityRefClause( StringBuilder builder, MxEntityKeyClause mekc ) {
        new SqlClauseBuilder.EntityKeyClauseWriter( this, StringTableLoader.GetString( 46210 ), StringTableLoader.GetString( 74284 ) ).AppendClause( builder, mekc );
    }

    /// <summary>
    /// The negation flag comes from the 34670 prefix on the operator, the same test the phone,
    /// email and uid clauses use. The link columns are the names of the 46210 and 46228 fields,
    /// which FindOrAddField adds if they are absent.
    /// </summary>
    public void AppendRelatedClause( StringBuilder builder, MxEntityKeyClause mekc ) {
        AppendRelatedClauseBody( builder, mekc.OP.StartsWith( StringTableLoader.GetString( 34670 ) ), Valraria.Model.Extensions.AsEnumerable<int>( 23 ), mekc, FindOrAddField( StringTableLoader.GetString( 46210 ) ).Name, FindOrAddField( StringTableLoader.GetString( 46228 ) ).Name, false );
    }

    /// <summary>
    /// Starting from ClientType.Unknown, each listed value is mapped through Misc.Entity2ClientType
    /// and the results are ORed together. Only the values matter here; the combined mask goes
    /// through the same BuildClientTypeFilter that ToSqlWithOption uses. A lower item without a
    /// value throws QueryNullValue.
    /// </summary>
    internal void AppendClientTypeClause( StringBuilder builder, StringClause clause ) {

        ClientType clientType = ClientType.Unknown;
        if ( clause.LowerItem.HasValue )
            foreach ( IStringValue item in clause.Items )
                clientType |= Misc.Entity2ClientType( item.Value );
        else
            throw new SqlFieldQueryException( ErrorCode.QueryNullValue, clause );

        builder.Append( BuildClientTypeFilter( clientType ) );
    }
    /// <summary>
    /// Appends one type string per set flag, in the fixed order Default, AbEntry, RemoteContact,
    /// NewCustomer, with the 29850 separator before every entry but the first. For AbEntry |
    /// NewCustomer the list is the 122639 string, the separator, then the 122649 string. A mask
    /// with none of the four flags returns an empty string instead of a condition; otherwise the
    /// list is formatted with the current alias.
    /// </summary>
    public string BuildClientTypeFilter( ClientType clientType ) {
        string typeList = "";

        if ( ( clientType & ClientType.Default ) > 0 ) {
            typeList += ( typeList.Length > 0 ? StringTableLoader.GetString( 29850 ) : "" ) + StringTableLoader.GetString( 122627 );
        }
        if ( ( clientType & ClientType.AbEntry ) > 0 ) {
            typeList += ( typeList.Length > 0 ? StringTableLoader.GetString( 29850 ) : "" ) + StringTableLoader.GetString( 122639 );
        }
        if ( ( clientType & ClientType.RemoteContact ) > 0 ) {
            typeList += ( typeList.Length > 0 ? StringTableLoader.GetString( 29850 ) : "" ) + StringTableLoader.GetString( 122635 );
        }
        if ( ( clientType & ClientType.NewCustomer ) > 0 ) {
            if ( typeList.Length > 0 )
                typeList += StringTableLoader.GetString( 29850 );
            typeList += StringTableLoader.GetString( 122649 );
        }

        if ( typeList.Length == 0 )
            return "";

        return string.Format( StringTableLoader.GetString( 122661 ), ClauseContext.AliasOrName, typeList );
    }

    public void AppendNameClause( StringBuilder builder, StringClause clause ) {
        builder.Append( BuildNameClause( clause ) );
    }

    /// <summary>
    /// A new NameClauseBuilder is made per clause. Its three column expressions, and the main alias
    /// it requests, are fixed at construction from this query.
    /// </summary>
    public string BuildNameClause( StringClause clause ) {
        NameClauseBuilder nameBuilder = new NameClauseBuilder( this, clause.Schema );
        return nameBuilder.GetSql( clause );
    }

    public void AppendTypeClause( StringBuilder builder, StringClause clause ) {
        builder.Append( BuildTypeClause( clause ) );
    }

    /// <summary>
    /// A new TypeClauseBuilder is likewise made per clause; it reads the 17855 column and the
    /// record-type column.
    /// </summary>
    public string BuildTypeClause( StringClause clause ) {
        TypeClauseBuilder typeBuilder = new TypeClauseBuilder( this, clause.Schema );
        return typeBuilder.GetSql( clause );
    }

    /// <summary>
    /// Accepts only the operators 18245, 18241, 18253 and 18249, the same four the string builders'
    /// GetEmptyClause recognises; anything else throws QueryInvalidOperator. The 74367 column,
    /// named city here, and the 46883 column must both be obtainable, otherwise
    /// NotSupportedFieldQuery is thrown. Negation comes from the 34670 prefix and is applied once
    /// to the whole joined result, not to each part.
    /// </summary>
    public void AppendUidKeyClause( StringBuilder builder, UidKeyClause clause ) {
        string op = clause.OP;
        if ( op != StringTableLoader.GetString( 18245 ) && op != StringTableLoader.GetString( 18241 )
            && op != StringTableLoader.GetString( 18253 ) && op != StringTableLoader.GetString( 18249 ) )
            throw new SqlFieldQueryException( ErrorCode.QueryInvalidOperator, clause );

        SecureRecordBase.DataColumn city = FindOrAddField( StringTableLoader.GetString( 74367 ) );
        if ( city == null )
            throw new SqlFieldQueryException( ErrorCode.NotSupportedFieldQuery, clause );
        SecureRecordBase.DataColumn uid = FindOrAddField( StringTableLoader.GetString( 46883 ) );
        if ( uid == null )
            throw new SqlFieldQueryException( ErrorCode.NotSupportedFieldQuery, clause );

        bool negated = ModelHelpers.SysString.StartWith( clause.OP, StringTableLoader.GetString( 34670 ) );
        bool hasNull;
        IEnumerable<UidKey> values;
        if ( clause.HasValue ) {
            // hasNull is true when any requested value is null, or when the clause has no value at all.
            // That adds a condition on the null/missing side.
            hasNull = clause.Items.Any( key => !key.HasValue );
            // values holds only the non-null values. It is enumerated more than once below, once for
            // Any and once for each list.
            values = clause.Items.Where( key => key.HasValue );
        }
        else { hasNull = true; values = null; }

        // The null condition is formatted from the uid and city column names. It is built only
        // when a null value was requested or the clause has no value.
        string nullCondition;
        if ( hasNull )
            nullCondition = string.Format( StringTableLoader.GetString( 122686 ), uid.Name, city.Name );
        else nullCondition = null;

        string listCondition;
        // With no non-null values, listCondition stays null and only the null condition remains.
        if ( values != null && values.Any() ) {
            // Both in-lists use the 18253 operator whatever the clause operator is. One runs over
            // the city column with FormatUidKey and the other over the 36174 column with
            // FormatUidKeyValue; the city name and the current alias fill the format between them.
            ErrorCode errorCode = ErrorCode.Ok;
            // errorCode collects errors from both lists but is not checked afterwards.
            listCondition = string.Format( StringTableLoader.GetString( 122406 ), new object[] { uid.Name, BuildInList<UidKey>( StringTableLoader.GetString( 18253 ), city.Name, values, FormatUidKey, ref errorCode ),
                                city.Name, ClauseContext.AliasOrName, BuildInList<UidKey>( StringTableLoader.GetString( 18253 ), StringTableLoader.GetString( 36174 ), values, FormatUidKeyValue, ref errorCode ) } );
        }
        else listCondition = null;

        // Worked example: items {k1, null} with a non-negated operator give hasNull true and
        // values {k1}. Both the null condition and the list condition are then joined by the 32897
        // connector. With only nulls, or with no value at all, just the null condition remains.
        AppendJoinedParams( builder, StringTableLoader.GetString( 32897 ), negated, new string[] { nullCondition, listCondition } );
    }


    /// <summary>
    /// AppendFieldClause routes every AbEntryClause here, where it is rejected with
    /// NotSupportedFieldQuery.
    /// </summary>
    public void AppendAbEntryClause( StringBuilder builder, AbEntryClause clause ) {
        throw new SqlFieldQueryException( ErrorCode.NotSupportedFieldQuery, clause );
    }


    /// <summary>
    /// No user filter is produced for administrators in DefaultMode, or when Context.ImGod is set
    /// outside it. In DefaultMode the user id is converted with AbEntryDefaultKey.UserId2Id, the
    /// same conversion ResolveEntityId applies to CurrentUser keys. Outside DefaultMode the id is
    /// formatted as given.
    /// </summary>
    internal string BuildUserFilter( String userId, bool defaultMode ) {
        if ( defaultMode ) {
            if ( Context.Security.Role.Administrator )
                return null;

            return string.Format( StringTableLoader.GetString( 119763 ), ClauseContext.AliasOrName, AbEntryDefaultKey.UserId2Id( userId ) );
        } else {
            if ( Context.ImGod )
                return null;

            return string.Format( StringTableLoader.GetString( 43070 ), ClauseContext.AliasOrName, userId );
        }
    }


    public string BuildFavoriteFilter( IEnumerable<FavoriteListKey> keys ) {
        // The alias is obtained under the 96848 key before the list is built, so building this
        // filter also brings in the alias CreateFavoriteAlias describes. For keys with ids 3 and
        // 7, two Int parameters are added and joined by the 30457 separator.
        SecureRecordBase.TypedAliasedName alias = GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 96848 ), FavoriteListAlias );

        string list = "";
        // Each key becomes its own Int parameter, with a separator between them. An empty sequence
        // leaves list empty inside the format.
        foreach ( FavoriteListKey key in keys ) {
            if ( string.IsNullOrEmpty( list ) == false )
                list += StringTableLoader.GetString( 30457 );
            list += AddTypedParameter( SqlDbType.Int, key.Id, null );
        }

        return string.Format( StringTableLoader.GetString( 96863 ), alias.AliasOrName, list );
    }

    #region Hint/Conditon
    /// <summary>
    /// These factories are handed to GetOrCreateField. Every one used with the 77239 key (address
    /// join, qualified address, qualified date, address field, geo, joined address, structured,
    /// date match and code match) returns CreateJoinAlias, so the alias under that key has the same
    /// form whichever factory runs first.
    /// </summary>
    private SecureRecordBase.TypedAliasedName AddressJoinAlias( string alias ) {
        return CreateJoinAlias( alias );
    }

    private SecureRecordBase.TypedAliasedName QualifiedAddressAlias( string alias ) {
        return CreateJoinAlias( alias );
    }
    #endregion

    #region Hint/Select

    private SecureRecordBase.TypedAliasedName QualifiedDateAlias( string alias ) {
        return CreateJoinAlias( alias );
    }
    #endregion

    #region Hint/Insert

    private SecureRecordBase.TypedAliasedName AddressFieldAlias( string alias ) {
        return CreateJoinAlias( alias );
    }
    #endregion

    #region Hint/Update

    private SecureRecordBase.TypedAliasedName GeoFieldAlias( string alias ) {
        return CreateJoinAlias( alias );
    }
    #endregion

    #region Hint/Delete

    /// <summary>
    /// The main alias is stored under the 16751 key. NameClauseBuilder builds the same kind of
    /// alias through its own lambda over CreateMainAlias.
    /// </summary>
    private SecureRecordBase.TypedAliasedName MainTableAlias( string alias ) {
        return CreateMainAlias( alias );
    }
    #endregion

    #region
    private SecureRecordBase.TypedAliasedName FirstUdfAlias( string alias ) {
        // Each UDF slot builds its alias through CreateUdfReference with its own numeric argument,
        // and CreateField stores the three under distinct keys.
        return CreateUdfReference( alias, 58850 );
    }
    private SecureRecordBase.TypedAliasedName SecondUdfAlias( string alias ) {
        return CreateUdfReference( alias, 58852 );
    }
    private SecureRecordBase.TypedAliasedName ThirdUdfAlias( string alias ) {
        return CreateUdfReference( alias, 58853 );
    }
    #endregion

    private SecureRecordBase.TypedAliasedName SecondaryTableAlias( string alias ) {
        // Requested only by the group-by expression for the 74016 column.
        return CreateSecondaryAlias( alias );
    }



    // Hint/JOIN
    private SecureRecordBase.TypedAliasedName JoinedAddressAlias( string alias ) {
        return CreateJoinAlias( alias );
    }
    private SecureRecordBase.TypedAliasedName TerritoryFieldAlias( string alias ) {
        return CreateTerritoryAlias( alias );
    }
    private SecureRecordBase.TypedAliasedName FirstLookupAlias( string alias ) {
        // The two lookup aliases differ only in the column they join on, 33485 or 33505. Both are
        // VarChar 12 columns in CreateField.
        return CreateLookupAlias( alias, StringTableLoader.GetString( 33485 ) );
    }
    private SecureRecordBase.TypedAliasedName SecondLookupAlias( string alias ) {
        return CreateLookupAlias( alias, StringTableLoader.GetString( 33505 ) );
    }

    private SecureRecordBase.TypedAliasedName StructuredFieldAlias( string alias ) {
        return CreateJoinAlias( alias );
    }

    private SecureRecordBase.TypedAliasedName DateMatchAlias( string alias ) {
        return CreateJoinAlias( alias );
    }
    private SecureRecordBase.TypedAliasedName CodeMatchAlias( string alias ) {
        return CreateJoinAlias( alias );
    }


    // Value/Custom
    private object ResolveEntityId( MxEntityKey key ) {
        // CurrentUser is boxed and compared with key.Id through Equals. Only an id equal to
        // CurrentUser is converted, through the same UserId2Id step BuildUserFilter uses; any
        // other id passes through unchanged.
        if ( ( (object)UidKey.CurrentUser ).Equals( key.Id ) ) {
            return AbEntryDefaultKey.UserId2Id( Context.CurrentUserId );
        }
        return key.Id;
    }


    private string FormatUidKey( UidKey key ) {
        // Both formatters delegate to ResolveUidValue. AppendUidKeyClause passes one to each of
        // its two in-lists.
        return ResolveUidValue( key );
    }
    private string FormatUidKeyValue( UidKey key ) {
        return ResolveUidValue( key );
    }


    private SecureRecordBase.TypedAliasedName FavoriteListAlias( string alias ) {
        return CreateFavoriteAlias( alias );
    }

    /// <summary>
    /// The constructor registers one handler per term name, including AppendSqlWhere itself under
    /// the 85946 name. Handlers add their conditions through AddFilter with a negation flag. The
    /// handlers shown here pass their values as typed parameters through Session.
    /// </summary>
    internal class PhraseSearchRunner : UdfPhraseBuilder<SqlClauseBuilder> {

        public PhraseSearchRunner( SqlClauseBuilder builder ) : base( builder, ClientType.AbEntry ) {
            Handlers.Add( StringTableLoader.GetString( 17855 ), HandleNameTerm );
            Handlers.Add( StringTableLoader.GetString( 49495 ), HandleCodeTerm );
            Handlers.Add( StringTableLoader.GetString( 54347 ), HandleExactTerm );
            Handlers.Add( StringTableLoader.GetString( 54589 ), HandleJoinedTerm );
            Handlers.Add( StringTableLoader.GetString( 54564 ), HandlePrefixTerm );
            Handlers.Add( StringTableLoader.GetString( 119796 ), HandleIdListTerm );
            Handlers.Add( StringTableLoader.GetString( 119795 ), HandleNumberListTerm );
            Handlers.Add( StringTableLoader.GetString( 119684 ), HandleKeyListTerm );
            Handlers.Add( StringTableLoader.GetString( 85946 ), AppendSqlWhere );
        }

        protected override void AppendSqlWhere( PhraseClause.Term t ) {
            // Each word becomes one filter, negated if the word is. The word condition is always
            // tried; a prefix condition is added when ClassifyHyphenation returns zero or more,
            // and a contains condition when ClassifyDigitWord does. Null conditions are dropped
            // and the rest are joined with the 81594 connector. For a word with hyphen -1 and
            // digits 0, the filter holds the word and contains conditions.
            Action<List<string>, string> addIfPresent = ( list, condition ) => {
                if ( condition != null ) list.Add( condition );
            };

            foreach ( PhraseClause.Word word in t.Words ) {
                int hyphen = PhraseClauseHandler.ClassifyHyphenation( word ), digits = PhraseClauseHandler.ClassifyDigitWord( word );

                List<string> conditions = new List<string>( 8 );

                addIfPresent( conditions, BuildWordCondition( word ) );
                if ( hyphen >= 0 )
                    addIfPresent( conditions, BuildPrefixCondition( word ) );

                if ( digits >= 0 )
                    addIfPresent( conditions, BuildContainsCondition( word ) );

                // A word whose every tried condition came back null adds no filter at all.
                if ( conditions.Count == 0 ) continue;

                AddFilter( SqlClauseBuilder.JoinNonEmpty( StringTableLoader.GetString( 81594 ), conditions ), word.Not );
            }
        }

        /// <summary>
        /// Handles only single-word terms. The word's value is parsed again as a phrase, hints are
        /// converted, and each parsed word is formatted by FormatSearchTerm; nulls are skipped and
        /// the rest are joined with the 20756 separator. If parsed words format to A, null and B,
        /// the list is A, separator, B, sent as one VarChar parameter. An empty list adds no
        /// filter, and the filter is never negated.
        /// </summary>
        protected void HandleIdListTerm( PhraseClause.Term t ) {
            if ( t.Words.Count != 1 )
                return;
            string values = "";
            foreach ( PhraseClause.Word word in t.Words ) {
                foreach ( PhraseClause.Term parsedTerm in PhraseClause.Parse( word.Value ) ) {
                    if ( parsedTerm.HasHint )
                        parsedTerm.ConvertHint();
                    foreach ( PhraseClause.Word parsedWord in parsedTerm.Words ) {
                        string formatted = PhraseClauseHandler.FormatSearchTerm( parsedWord.Value );
                        if ( formatted != null ) {
                            if ( values.Length != 0 )
                                values += StringTableLoader.GetString( 20756 );
                            values += formatted;
                        }
                    }
                }
            }
            if ( string.IsNullOrEmpty( values ) )
                return;
            string name = Session.AddTypedParameter( SqlDbType.VarChar, values, null );
            string code = string.Format( StringTableLoader.GetString( 119688 ), name );

            AddFilter( code, false );
        }

        protected string BuildWordCondition( PhraseClause.Word word ) {
            // Quoted words go through FormatQuotedTerm and the rest through FormatSearchTerm. A
            // null formatted term yields no condition, which AppendSqlWhere then drops.
            string term = word.Quoted ? PhraseClauseHandler.FormatQuotedTerm( word.Value ) : PhraseClauseHandler.FormatSearchTerm( word.Value );
            if ( term == null )
                return null;
            return String.Format( StringTableLoader.GetString( 119576 ), Session.AddTypedParameter( SqlDbType.VarChar, term, null ) );
        }

        public void HandleNameTerm( PhraseClause.Term t ) {
            // The 120472 format wraps whatever AddTermFilter supplies for the term.
            AddTermFilter( t, u => String.Format( StringTableLoader.GetString( 120472 ), u ) );
        }

        protected void HandleNumberListTerm( PhraseClause.Term t ) {
            // Same parse-and-join procedure as HandleIdListTerm, but it reads t.Words[0] directly,
            // and only the final 119180 format differs.
            if ( t.Words.Count != 1 )
                return;

            string values = "";
            foreach ( PhraseClause.Term parsedTerm in PhraseClause.Parse( t.Words[0].Value ) ) {
                if ( parsedTerm.HasHint )
                    parsedTerm.ConvertHint();
                foreach ( PhraseClause.Word parsedWord in parsedTerm.Words ) {
                    string formatted = PhraseClauseHandler.FormatSearchTerm( parsedWord.Value );
                    if ( formatted != null ) {
                        if ( values.Length != 0 )
                            values += StringTableLoader.GetString( 20756 );
                        values += formatted;
                    }
                }
            }
            if ( string.IsNullOrEmpty( values ) )
                return;
            string name = Session.AddTypedParameter( SqlDbType.VarChar, values, null );
            string code = string.Format( StringTableLoader.GetString( 119180 ), name );

            AddFilter( code, false );
        }

        public void HandleCodeTerm( PhraseClause.Term t ) {
            // Same pattern as HandleNameTerm, with the 120351 format.
            AddTermFilter( t, u => String.Format( StringTableLoader.GetString( 120351 ), u ) );
        }
        protected void HandleKeyListTerm( PhraseClause.Term t ) {
            // Same as HandleNumberListTerm, with the 119047 format.
            if ( t.Words.Count != 1 )
                return;
            string values = "";
            foreach ( PhraseClause.Term parsedTerm in PhraseClause.Parse( t.Words[0].Value ) ) {
                if ( parsedTerm.HasHint )
                    parsedTerm.ConvertHint();
                foreach ( PhraseClause.Word parsedWord in parsedTerm.Words ) {
                    string formatted = PhraseClauseHandler.FormatSearchTerm( parsedWord.Value );
                    if ( formatted != null ) {
                        if ( values.Length != 0 )
                            values += StringTableLoader.GetString( 20756 );
                        values += formatted;
                    }
                }
            }
            if ( string.IsNullOrEmpty( values ) )
                return;
            string name = Session.AddTypedParameter( SqlDbType.VarChar, values, null );
            string code = string.Format( StringTableLoader.GetString( 119047 ), name );

            AddFilter( code, false );
        }
        public void HandleExactTerm( PhraseClause.Term t ) {
            // Makes two passes over the same term: quoted words use the 119994 format and unquoted
            // ones the 117316 format. Each word matches exactly one of the two predicates.
            AddFilteredTerm( t, u => String.Format( StringTableLoader.GetString( 119994 ), u ), u => u.Quoted );
            AddFilteredTerm( t, u => String.Format( StringTableLoader.GetString( 117316 ), u ), u => !u.Quoted );
        }


        public void HandleJoinedTerm( PhraseClause.Term t ) {
            // All words are joined with the 29854 separator through string.Join, which uses each
            // Word's ToString, and the result is searched as one unquoted word. The filter takes
            // its negation from the first word only, and an empty term adds nothing.
            if ( t.Words.Count > 0 )
                AddFilter( BuildContainsCondition( new PhraseClause.Word( false, string.Join<PhraseClause.Word>( StringTableLoader.GetString( 29854 ), t.Words ), false ) ), t.Words[0].Not );
        }
        public string BuildContainsCondition( PhraseClause.Word word ) {
            // Two parameters come from the same word value: the normalized text and the suffix
            // pattern. The result is never null, so AppendSqlWhere always keeps it.
            return string.Format( StringTableLoader.GetString( 118915 ), Session.AddTypedParameter( SqlDbType.VarChar, PhraseClauseHandler.NormalizeSearchText( word.Value ), null ), Session.AddTypedParameter( SqlDbType.VarChar, PhraseClauseHandler.ToSuffixPattern( word.Value ), null ) );
        }
        public void HandlePrefixTerm( PhraseClause.Term t ) {
            // Adds one filter per word, each carrying its own negation.
            foreach ( PhraseClause.Word word in t.Words )
                AddFilter( BuildPrefixCondition( word ), word.Not );
        }

        public string BuildPrefixCondition( PhraseClause.Word word ) {
            // When ToLikePattern returns null, no condition is produced.
            string pattern = PhraseClauseHandler.ToLikePattern( word.Value );
            if ( pattern == null )
                return null;
            return String.Format( StringTableLoader.GetString( 120690 ), Session.AddTypedParameter( SqlDbType.VarChar, pattern, null ) );
        }


    }

    /// <summary>
    /// Key reader over id, index and type columns. An empty id clears the value, and a nonzero
    /// index gives a 16762-typed key with that index. Otherwise the type column, or the 17150
    /// string when no type column was given, is compared caselessly with 23439 and 36342 to pick
    /// the 16751 or 16759 type, with an untyped Assign as the fallback. For id X, index 0 and type
    /// 36342, the key becomes 16759-typed with id X.
    /// </summary>
    internal class AbEntryRefColumn : SqlClauseBuilder.EntityKeyBinding<AbEntryKey> {
        public SecureRecordBase.DataColumn typeColumn;
        public AbEntryRefColumn( KeySchema schema, SecureRecordBase.DataColumn column, SecureRecordBase.DataColumn recordIdColumn, SecureRecordBase.DataColumn typeColumn_ ) : base( schema.Code.ID, column, recordIdColumn ) {
            typeColumn = typeColumn_;
        }

        public override void ReadInto( Func<int, object> getValue, IValue value ) {
            string id = SecureRecordBase.DataColumn.ToStringOrDefault( getValue( primaryColumn.Ordinal ), null );
            if ( string.IsNullOrEmpty( id ) ) {
                value.Clear();
                return;
            }

            AbEntryKey key = value as AbEntryKey;
            int index = SecureRecordBase.DataColumn.ToInt32Value( getValue( secondaryColumn.Ordinal ), null );
            if ( index != 0 ) {
                key.AssignTyped( StringTableLoader.GetString( 16762 ), id, index );
                return;
            }

            string type = typeColumn != null ? SecureRecordBase.DataColumn.ToStringOrDefault( getValue( typeColumn.Ordinal ), null ) : StringTableLoader.GetString( 17150 );
            if ( ModelHelpers.CaselessSysEqual( type, StringTableLoader.GetString( 23439 ) ) )
                key.AssignTyped( StringTableLoader.GetString( 16751 ), id, index );
            else if ( ModelHelpers.CaselessSysEqual( type, StringTableLoader.GetString( 36342 ) ) )
                key.AssignTyped( StringTableLoader.GetString( 16759 ), id, index );
            else
                key.Assign( id, index );
        }

        public override void Remap( SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> rename = null ) {
            // The base remaps the id and index columns. typeColumn must be remapped here as well,
            // or ReadInto would keep the old ordinal for the type after the binding moves onto an
            // outer source.
            base.Remap( builder, source, rename );

            typeColumn = builder.ResolveFieldReference( source, typeColumn, rename );
        }
    }


    /// <summary>
    /// Turns the raw record-type column into one of the type strings keys also use. An exact 46832
    /// gives 16751, an exact 46834 gives 16759, a value starting with 46844 gives 16762, and
    /// anything else clears the value. Writing through this binding is not supported.
    /// </summary>
    internal class RecordTypeBinding : SecureRecordBase.ColumnBindingBase {
        public SecureRecordBase.DataColumn typeColumn;
        public RecordTypeBinding( string v = "Type" ) : base( v ) {
        }

        public override void ReadInto( Func<int, object> getValue, IValue value ) {
            IStringValue text = value as IStringValue;
            string type = SecureRecordBase.DataColumn.ToStringValue( getValue( typeColumn.Ordinal ), "" );

            if ( type == StringTableLoader.GetString( 46832 ) )
                text.Value = StringTableLoader.GetString( 16751 );
            else if ( type == StringTableLoader.GetString( 46834 ) )
                text.Value = StringTableLoader.GetString( 16759 );
            else if ( type.StartsWith( StringTableLoader.GetString( 46844 ) ) )
                text.Value = StringTableLoader.GetString( 16762 );
            else
                text.Clear();
        }

        public override void WriteFrom( Action<int, object> setValue, IValue value ) {
            throw new NotImplementedException();
        }

        public override void Remap( SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> rename = null ) {
            // The type column is this binding's only column, so remapping it is the whole job.
            typeColumn = builder.ResolveFieldReference( source, typeColumn, rename );
        }
    }

    /// <summary>
    /// Reads a key only when the id is non-empty and the index column is nonzero; otherwise the
    /// value is cleared. The resulting key always has index 0: it is 16751-typed when the type
    /// column caselessly equals 23439 and 16759-typed for any other type. For id X, index 5 and
    /// type 23439, the key is 16751, X, 0.
    /// </summary>
    internal class AbEntryLinkColumn : SqlClauseBuilder.EntityKeyBinding<AbEntryKey> {
        public SecureRecordBase.DataColumn typeColumn;
        public AbEntryLinkColumn( string schemaName, SecureRecordBase.DataColumn column, SecureRecordBase.DataColumn recordIdColumn, SecureRecordBase.DataColumn typeColumn_ ) : base( schemaName, column, recordIdColumn ) {
            typeColumn = typeColumn_;
        }

        public override void ReadInto( Func<int, object> getValue, IValue value ) {
            string id = SecureRecordBase.DataColumn.ToStringOrDefault( getValue( primaryColumn.Ordinal ), null );
            if ( string.IsNullOrEmpty( id ) ) {
                value.Clear();
                return;
            }
            if ( SecureRecordBase.DataColumn.ToInt32Value( getValue( secondaryColumn.Ordinal ), 0 ) == 0 ) {
                value.Clear();
                return;
            }
            AbEntryKey key = value as AbEntryKey;
            if ( ModelHelpers.CaselessSysEqual( SecureRecordBase.DataColumn.ToStringOrDefault( getValue( typeColumn.Ordinal ), null ), StringTableLoader.GetString( 23439 ) ) )
                key.AssignTyped( StringTableLoader.GetString( 16751 ), id, 0 );
            else
                key.AssignTyped( StringTableLoader.GetString( 16759 ), id, 0 );
        }

        public override void Remap( SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> rename = null ) {
            // As in AbEntryRefColumn, the type column is remapped after the base columns.
            base.Remap( builder, source, rename );

            typeColumn = builder.ResolveFieldReference( source, typeColumn, rename );
        }
    }

    /// <summary>
    /// Null handling follows the DefaultValue that CreateDefaultStringAccessor sets. A non-null
    /// value is converted by DbValueConverter, and a value equal to the 32908 string is stored as
    /// an empty string instead.
    /// </summary>
    internal class DefaultStringAccessor : SqlClauseBuilder.StringAccessor {
        public DefaultStringAccessor( StringSchema schema, SecureRecordBase.DataColumn column ) : base( schema, column ) {
        }

        public override void ReadInto( Func<int, object> getValue, IValue value ) {
            IStringValue text = value as IStringValue;
            object raw = getValue( Column.Ordinal );
            if ( SecureRecordBase.IsNullValue( raw ) ) {
                if ( DefaultValue != null ) {
                    text.Value = DefaultValue;
                    return;
                }
                value.Clear();
                return;
            }

            string s = DbValueConverter.ToStringValue( raw );
            if ( ModelHelpers.SysString.Equal( s, StringTableLoader.GetString( 32908 ) ) )
                text.Value = "";
            else
                text.Value = s;
        }
    }

    /// <summary>
    /// Builds a display name from five columns chosen by record type. Type 46832 uses the company
    /// only; 46834 uses last, first, middle and company; a type starting with 46844 uses the person
    /// parts without the company. Each column reads as empty when null, so FormatName always
    /// receives non-null strings. Other types clear the value.
    /// </summary>
    internal class DisplayNameBinding : SecureRecordBase.ColumnBindingBase {
        public SecureRecordBase.DataColumn colRType { get; protected set; }
        public SecureRecordBase.DataColumn colCName { get; protected set; }
        public SecureRecordBase.DataColumn colFName { get; protected set; }
        public SecureRecordBase.DataColumn colMName { get; protected set; }
        public SecureRecordBase.DataColumn colLName { get; protected set; }

        public DisplayNameBinding( StringSchema schema, SecureRecordBase.DataColumn recordTypeColumn, SecureRecordBase.DataColumn companyNameColumn, SecureRecordBase.DataColumn firstNameColumn, SecureRecordBase.DataColumn middleNameColumn, SecureRecordBase.DataColumn lastNameColumn ) : base( schema.Code.ID ) {
            colRType = recordTypeColumn;
            colCName = companyNameColumn;
            colFName = firstNameColumn;
            colMName = middleNameColumn;
            colLName = lastNameColumn;
        }

        public override void ReadInto( Func<int, object> getValue, IValue value ) {
            IStringValue text = value as IStringValue;
            string rtype = SecureRecordBase.DataColumn.ToStringValue( getValue( colRType.Ordinal ), "" );
            if ( rtype == StringTableLoader.GetString( 46832 ) )
                text.Value = FormatName( "", "", "", SecureRecordBase.DataColumn.ToStringValue( getValue( colCName.Ordinal ), "" ) );
            else if ( rtype == StringTableLoader.GetString( 46834 ) )
                text.Value = FormatName(
                        SecureRecordBase.DataColumn.ToStringValue( getValue( colLName.Ordinal ), "" ),
                        SecureRecordBase.DataColumn.ToStringValue( getValue( colFName.Ordinal ), "" ),
                        SecureRecordBase.DataColumn.ToStringValue( getValue( colMName.Ordinal ), "" ),
                        SecureRecordBase.DataColumn.ToStringValue( getValue( colCName.Ordinal ), "" )
                );
            else if ( rtype.StartsWith( StringTableLoader.GetString( 46844 ) ) )
                text.Value = FormatName( SecureRecordBase.DataColumn.ToStringValue( getValue( colLName.Ordinal ), "" ), SecureRecordBase.DataColumn.ToStringValue( getValue( colFName.Ordinal ), "" ), SecureRecordBase.DataColumn.ToStringValue( getValue( colMName.Ordinal ), "" ), "" );
            else
                text.Clear();
        }

        /// <summary>
        /// Parts are appended in the order last, first, middle, company, and any one-character part
        /// gets the 29405 suffix. After the last name the 30457 separator follows if a first or
        /// middle name comes next. The middle name follows the first after a 29854 separator, or
        /// directly when there is no first name. The company follows the 116956 separator when
        /// anything precedes it. Last "Doe" with first "J" gives Doe, the 30457 separator, J, then
        /// 29405.
        /// </summary>
        public static String FormatName( string lastName, string firstName, string middleName, string companyName ) {
            string name = "";
            if ( lastName.Length > 0 ) {
                name += lastName;
                if ( lastName.Length == 1 )
                    name += StringTableLoader.GetString( 29405 );
                if ( firstName.Length != 0 || middleName.Length != 0 )
                    name += StringTableLoader.GetString( 30457 );
            }
            if ( firstName.Length > 0 ) {
                name += firstName;
                if ( firstName.Length == 1 )
                    name += StringTableLoader.GetString( 29405 );
            }
            if ( middleName.Length > 0 ) {
                if ( firstName.Length == 0 && lastName.Length >= 0 )
                    name += middleName;
                else
                    name = name + StringTableLoader.GetString( 29854 ) + middleName;

                if ( middleName.Length == 1 )
                    name += StringTableLoader.GetString( 29405 );
            }

            if ( companyName.Length > 0 ) {
                if ( name.Length > 0 )
                    name += StringTableLoader.GetString( 116956 );
                name += companyName;
            }

            return name;
        }

        /// <summary>
        /// Display names are read-only through this binding.
        /// </summary>
        public override void WriteFrom( Action<int, object> setValue, IValue value ) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// All five columns are remapped, since ReadInto may read any of them depending on the
        /// record type.
        /// </summary>
        public override void Remap( SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> rename = null ) {
            colRType = builder.ResolveFieldReference( source, colRType, rename );
            colCName = builder.ResolveFieldReference( source, colCName, rename );
            colFName = builder.ResolveFieldReference( source, colFName, rename );
            colMName = builder.ResolveFieldReference( source, colMName, rename );
            colLName = builder.ResolveFieldReference( source, colLName, rename );
        }

    }
    /// <summary>
    /// Differs from the base only for types starting with 46844, where the company column is passed
    /// to FormatName as well.
    /// </summary>
    internal class DisplayNameWithCompanyBinding : DisplayNameBinding {
        public DisplayNameWithCompanyBinding( StringSchema schema, SecureRecordBase.DataColumn recordTypeColumn, SecureRecordBase.DataColumn companyNameColumn, SecureRecordBase.DataColumn firstNameColumn, SecureRecordBase.DataColumn middleNameColumn, SecureRecordBase.DataColumn lastNameColumn ) : base( schema, recordTypeColumn, companyNameColumn, firstNameColumn, middleNameColumn, lastNameColumn ) { }
        public override void ReadInto( Func<int, object> getValue, IValue value ) {
            IStringValue text = value as IStringValue;
            string rtype = SecureRecordBase.DataColumn.ToStringValue( getValue( colRType.Ordinal ), "" );
            if ( rtype == StringTableLoader.GetString( 46832 ) )
                text.Value = FormatName( "", "", "", SecureRecordBase.DataColumn.ToStringValue( getValue( colCName.Ordinal ), "" ) );
            else if ( rtype == StringTableLoader.GetString( 46834 ) )
                text.Value = FormatName(
                        SecureRecordBase.DataColumn.ToStringValue( getValue( colLName.Ordinal ), "" ),
                        SecureRecordBase.DataColumn.ToStringValue( getValue( colFName.Ordinal ), "" ),
                        SecureRecordBase.DataColumn.ToStringValue( getValue( colMName.Ordinal ), "" ),
                        SecureRecordBase.DataColumn.ToStringValue( getValue( colCName.Ordinal ), "" )
                );
            else if ( rtype.StartsWith( StringTableLoader.GetString( 46844 ) ) )
                text.Value = FormatName( SecureRecordBase.DataColumn.ToStringValue( getValue( colLName.Ordinal ), "" ), SecureRecordBase.DataColumn.ToStringValue( getValue( colFName.Ordinal ), "" ), SecureRecordBase.DataColumn.ToStringValue( getValue( colMName.Ordinal ), "" ), SecureRecordBase.DataColumn.ToStringValue( getValue( colCName.Ordinal ), "" ) );
            else
                text.Clear();
        }

    }

    internal class PhoneEnumBinding : SecureRecordBase.BindingCollection {
        public PhoneEnumBinding( PhoneEnumSchema schema ) : base( schema.Code.ID ) {
        }

        /// <summary>
        /// Reads the nth item into phones[n-1], so the array is expected to offer a slot for every
        /// item; CreatePhoneEnumBinding adds four.
        /// </summary>
        public override void ReadInto( Func<int, object> getValue, IValue value ) {
            PhoneEnumArray phones = value as PhoneEnumArray;
            int index = 0;
            foreach ( SecureRecordBase.ColumnBinding item in Items )
                item.ReadInto( getValue, phones[index++] );
        }
    }

    internal class IndexedKeyBinding : SqlClauseBuilder.EntityKeyBinding<AbEntryKey> {
        public IndexedKeyBinding( KeySchema schema, SecureRecordBase.DataColumn column, SecureRecordBase.DataColumn recordIdColumn ) : base( schema.Code.ID, column, recordIdColumn ) { }
        /// <summary>
        /// Assigns the key only for a nonzero index. Index zero, including a null index column read
        /// as 0, clears the key.
        /// </summary>
        public override void ReadInto( Func<int, object> getValue, IValue value ) {
            AbEntryKey key = value as AbEntryKey;
            string id = SecureRecordBase.DataColumn.ToStringOrDefault( getValue( primaryColumn.Ordinal ), null );
            int index = SecureRecordBase.DataColumn.ToInt32Value( getValue( secondaryColumn.Ordinal ), 0 );
            if ( index != 0 )
                key.Assign( id, index );
            else
                key.Clear();
        }
    }
    /// <summary>
    /// Reads a linked entry. The link columns give the id and index, the entry columns show whether
    /// the joined source returned an entry id, and the filter decides whether the row counts at
    /// all. Without an explicit filter only a non-empty id is required; the search-mode builders in
    /// this class pass filters that require a nonzero index instead.
    /// </summary>
    internal class AbEntryEntity : SecureRecordBase.BindingCollection {
        public SecureRecordBase.DataColumn idColumn, indexColumn, entryIdColumn, entryIndexColumn;
        protected Func<String, int, bool> filter;

        public AbEntryEntity( string bindingId, Func<String, int, bool> rowFilter = null ) : base( bindingId ) {
            if ( rowFilter == null )
                rowFilter = ( id, index ) => ( !string.IsNullOrEmpty( id ) );

            filter = rowFilter;
        }

        public override void ReadInto( Func<int, object> getValue, IValue value ) {
            // Full entry objects are checked before keys; any other value type is left untouched.
            if ( value is IAbEntryObject )
                ReadEntity( getValue, value as IAbEntryObject );
            else
                if ( value is AbEntryKey )
                    ReadKey( getValue, value as AbEntryKey );
        }

        public override void WriteFrom( Action<int, object> setValue, IValue value ) {

        }

        /// <summary>
        /// A row failing the filter clears the entry. A row that passes but whose key Assign
        /// returns false is marked access denied with the 116866 reason. If the key is accepted but
        /// the entry id from the joined source is empty, it is marked with the 116952 reason; only
        /// otherwise are the sub-bindings read. For id X, index 2 and no joined entry id, the
        /// parent-entity filter passes and the entry is marked with 116952.
        /// </summary>
        protected void ReadEntity( Func<int, object> getValue, IAbEntryObject entry ) {
            string id = SecureRecordBase.DataColumn.ToStringOrDefault( getValue( idColumn.Ordinal ), null );
            int index = SecureRecordBase.DataColumn.ToInt32Value( getValue( indexColumn.Ordinal ), 0 );
            string entryId;
            if ( entryIdColumn != null ) {
                entryId = SecureRecordBase.DataColumn.ToStringOrDefault( getValue( entryIdColumn.Ordinal ), null );
                SecureRecordBase.DataColumn.ToInt32Value( getValue( entryIndexColumn.Ordinal ), 0 );
            }
            else
                entryId = null;

            if ( filter( id, index ) ) {
                if ( entry.Key.Assign( id, index ) ) {
                    if ( string.IsNullOrEmpty( entryId ) == false )
                        base.ReadInto( getValue, (IValue)entry );
                    else
                        entry.MarkAccessDenied( StringTableLoader.GetString( 116952 ) );
                }
                else
                    entry.MarkAccessDenied( StringTableLoader.GetString( 116866 ) );
            }
            else
                entry.Clear();
        }

        /// <summary>
        /// Uses the same filter as ReadEntity and assigns or clears the key; the entry columns are
        /// not consulted.
        /// </summary>
        protected void ReadKey( Func<int, object> getValue, AbEntryKey key ) {
            string id = SecureRecordBase.DataColumn.ToStringOrDefault( getValue( idColumn.Ordinal ), null );
            int index = SecureRecordBase.DataColumn.ToInt32Value( getValue( indexColumn.Ordinal ), 0 );
            if ( filter( id, index ) )
                key.Assign( id, index );
            else
                key.Clear();
        }
    }


    /// <summary>
    /// String clause builder over three column expressions on the main alias, built from
    /// ResolveColumnName of 33808, 17855 and 74197. Each is prefixed with the alias in the same
    /// 59062 format QualifyName uses. Every comparison formats the operand against all three, and
    /// an unknown operator sets LastErrorCode to QueryInvalidSyntax and returns null.
    /// </summary>
    internal class NameClauseBuilder : SqlClauseBuilder.StringClauseBuilder {
        string companyColumnName, firmColumnName;
        public string CompanyColumnName {
            get { return companyColumnName; }
            set { companyColumnName = value; }
        }
        public string FirmColumnName {
            get { return firmColumnName; }
            set { firmColumnName = value; }
        }

        public NameClauseBuilder( AbEntryQuery query, MxFieldSchema schema ) : base( query, schema ) {
            Func<string, SecureRecordBase.TypedAliasedName> createAlias = alias => query.CreateMainAlias( alias );

            SecureRecordBase.NamedSource mainAlias = query.GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 16751 ), createAlias );

            ColumnDbType = SqlDbType.VarChar;
            ColumnName = string.Format( StringTableLoader.GetString( 59062 ), mainAlias.AliasOrName, query.ResolveColumnName( StringTableLoader.GetString( 33808 ) ) );
            CompanyColumnName = string.Format( StringTableLoader.GetString( 59062 ), mainAlias.AliasOrName, query.ResolveColumnName( StringTableLoader.GetString( 17855 ) ) );
            FirmColumnName = string.Format( StringTableLoader.GetString( 59062 ), mainAlias.AliasOrName, query.ResolveColumnName( StringTableLoader.GetString( 74197 ) ) );
        }

        protected override string BuildComparison( string op, string operand, StringClause c ) {
            if ( op == StringTableLoader.GetString( 18245 ) )
                return string.Format( StringTableLoader.GetString( 116894 ), operand, ColumnName, CompanyColumnName, FirmColumnName );
            if ( op == StringTableLoader.GetString( 18241 ) )
                return string.Format( StringTableLoader.GetString( 116816 ), operand, ColumnName, CompanyColumnName, FirmColumnName );
            if ( op == StringTableLoader.GetString( 17649 ) )
                return string.Format( StringTableLoader.GetString( 116756 ), operand, ColumnName, CompanyColumnName, FirmColumnName );
            if ( op == StringTableLoader.GetString( 11552 ) )
                return string.Format( StringTableLoader.GetString( 118740 ), operand, ColumnName, CompanyColumnName, FirmColumnName );
            if ( op == StringTableLoader.GetString( 31438 ) )
                return string.Format( StringTableLoader.GetString( 118684 ), operand, ColumnName, CompanyColumnName, FirmColumnName );
            if ( op == StringTableLoader.GetString( 31434 ) )
                return string.Format( StringTableLoader.GetString( 118614 ), operand, ColumnName, CompanyColumnName, FirmColumnName );
            if ( op == StringTableLoader.GetString( 31430 ) )
                return string.Format( StringTableLoader.GetString( 118538 ), operand, ColumnName, CompanyColumnName, FirmColumnName );
            if ( op == StringTableLoader.GetString( 31426 ) )
                return string.Format( StringTableLoader.GetString( 118476 ), operand, ColumnName, CompanyColumnName, FirmColumnName );

            LastErrorCode = ErrorCode.QueryInvalidSyntax;
            return null;
        }
        /// <summary>
        /// Only two range operators are known. For any other operator null is returned without
        /// setting an error code, unlike BuildComparison.
        /// </summary>
        protected override string BuildBetween( string op, string lower, string upper, StringClause c ) {
            if ( op == StringTableLoader.GetString( 31543 ) )
                return string.Format( StringTableLoader.GetString( 118400 ), lower, upper, ColumnName, CompanyColumnName, FirmColumnName );
            if ( op == StringTableLoader.GetString( 31550 ) )
                return string.Format( StringTableLoader.GetString( 118366 ), lower, upper, ColumnName, CompanyColumnName, FirmColumnName );
            return null;
        }

        protected override string GetEmptyClause( string op, StringClause c ) {
            // 18245 shares a format with 18253, and 18241 with 18249. Any other operator sets
            // QueryInvalidSyntax.
            if ( op == StringTableLoader.GetString( 18245 ) || op == StringTableLoader.GetString( 18253 ) )
                return string.Format( StringTableLoader.GetString( 118332 ), ColumnName, FirmColumnName, CompanyColumnName );
            if ( op == StringTableLoader.GetString( 18241 ) || op == StringTableLoader.GetString( 18249 ) )
                return string.Format( StringTableLoader.GetString( 118166 ), ColumnName, FirmColumnName, CompanyColumnName );

            LastErrorCode = ErrorCode.QueryInvalidSyntax;
            return null;
        }

        /// <summary>
        /// Builds two parallel lists from the same parameters, one against the firm column and one
        /// against the company column; each value is added once as a parameter and its name
        /// appended to both. The first value chooses the prefixes from the operator, 18253 or
        /// 18249; any other operator, or an empty value list, sets QueryInvalidSyntax and returns
        /// null. Values A and B give each list its prefix, A, the 30457 separator, B and the 117988
        /// closer, combined with the 117984 format.
        /// </summary>
        protected override string BuildInList( string op, IEnumerable<IStringValue> values, StringClause c ) {
            bool isFirst = true;
            StringBuilder firmList = new StringBuilder( 512 );
            StringBuilder companyList = new StringBuilder( 512 );
            foreach ( IStringValue item in values ) {
                if ( isFirst ) {
                    if ( op == StringTableLoader.GetString( 18253 ) ) {
                        firmList.AppendFormat( StringTableLoader.GetString( 118140 ), ColumnName, FirmColumnName );
                        companyList.AppendFormat( StringTableLoader.GetString( 118036 ), ColumnName, CompanyColumnName );
                    }
                    else if ( op == StringTableLoader.GetString( 18249 ) ) {
                        firmList.AppendFormat( StringTableLoader.GetString( 118060 ), ColumnName, FirmColumnName );
                        companyList.AppendFormat( StringTableLoader.GetString( 117952 ), ColumnName, CompanyColumnName );
                    }
                    else {
                        LastErrorCode = ErrorCode.QueryInvalidSyntax;
                        return null;
                    }
                    isFirst = false;
                } else {
                    firmList.Append( StringTableLoader.GetString( 30457 ) );
                    companyList.Append( StringTableLoader.GetString( 30457 ) );
                }

                string parameter = SqlValueFormatter.AddTypedParameter( ColumnDbType, GetKeyValue( item ), TableAlias );
                firmList.Append( parameter );
                companyList.Append( parameter );
            }
            if ( isFirst ) {
                LastErrorCode = ErrorCode.QueryInvalidSyntax;
                return null;
            }
            firmList.Append( StringTableLoader.GetString( 117988 ) );
            companyList.Append( StringTableLoader.GetString( 117988 ) );

            return String.Format( StringTableLoader.GetString( 117984 ), firmList, companyList );
        }
    }
    /// <summary>
    /// Pairs the 17855 column with the 65712 record-type column. Comparisons put the record-type
    /// name first, while BuildBetween puts the value column first. Unknown comparison or
    /// empty-clause operators set QueryInvalidSyntax; unknown range operators only return null.
    /// </summary>
    internal class TypeClauseBuilder : SqlClauseBuilder.StringClauseBuilder {
        string columnRType;
        public string ColumnRType {
            get { return columnRType; }
            set { columnRType = value; }
        }
        public TypeClauseBuilder( AbEntryQuery query, MxFieldSchema schema ) : base( query, schema ) {
            ColumnDbType = SqlDbType.VarChar;
            ColumnName = query.FindOrAddField( StringTableLoader.GetString( 17855 ) ).Name;
            ColumnRType = query.FindOrAddField( StringTableLoader.GetString( 65712 ) ).Name;
        }

        protected override string BuildComparison( string op, string operand, StringClause c ) {
            if ( op == StringTableLoader.GetString( 18245 ) || op == StringTableLoader.GetString( 18253 ) )
                return string.Format( StringTableLoader.GetString( 118005 ), ColumnRType, ColumnName, operand );
            if ( op == StringTableLoader.GetString( 18241 ) || op == StringTableLoader.GetString( 18249 ) )
                return string.Format( StringTableLoader.GetString( 117911 ), ColumnRType, ColumnName, operand );
            if ( op == StringTableLoader.GetString( 17649 ) )
                return string.Format( StringTableLoader.GetString( 117938 ), ColumnRType, ColumnName, operand );
            if ( op == StringTableLoader.GetString( 11552 ) )
                return string.Format( StringTableLoader.GetString( 117855 ), ColumnRType, ColumnName, operand );
            if ( op == StringTableLoader.GetString( 31430 ) )
                return string.Format( StringTableLoader.GetString( 117760 ), ColumnRType, ColumnName, operand );
            if ( op == StringTableLoader.GetString( 31426 ) )
                return string.Format( StringTableLoader.GetString( 117794 ), ColumnRType, ColumnName, operand );
            if ( op == StringTableLoader.GetString( 31438 ) )
                return string.Format( StringTableLoader.GetString( 115661 ), ColumnRType, ColumnName, operand );
            if ( op == StringTableLoader.GetString( 31434 ) )
                return string.Format( StringTableLoader.GetString( 115695 ), ColumnRType, ColumnName, operand );

            LastErrorCode = ErrorCode.QueryInvalidSyntax;
            return null;
        }
        protected override string BuildBetween( string op, string lower, string upper, StringClause c ) {
            if ( op == StringTableLoader.GetString( 31543 ) )
                return string.Format( StringTableLoader.GetString( 115594 ), lower, upper, ColumnName, ColumnRType );
            if ( op == StringTableLoader.GetString( 31550 ) )
                return string.Format( StringTableLoader.GetString( 115642 ), lower, upper, ColumnName, ColumnRType );
            return null;
        }

        protected override string GetEmptyClause( string op, StringClause c ) {
            if ( op == StringTableLoader.GetString( 18245 ) || op == StringTableLoader.GetString( 18253 ) )
                return string.Format( StringTableLoader.GetString( 115568 ), ColumnRType, ColumnName );
            if ( op == StringTableLoader.GetString( 18241 ) || op == StringTableLoader.GetString( 18249 ) )
                return string.Format( StringTableLoader.GetString( 115490 ), ColumnRType, ColumnName );

            LastErrorCode = ErrorCode.QueryInvalidSyntax;
            return null;
        }

        /// <summary>
        /// Single-list form of NameClauseBuilder.BuildInList. The first value picks the prefix from
        /// 18253 or 18249, later values add the 30457 separator, and an empty list or any other
        /// operator fails with QueryInvalidSyntax.
        /// </summary>
        protected override string BuildInList( string op, IEnumerable<IStringValue> values, StringClause c ) {
            bool isFirst = true;
            StringBuilder list = new StringBuilder( 512 );
            foreach ( IStringValue item in values ) {
                if ( isFirst ) {
                    if ( op == StringTableLoader.GetString( 18253 ) )
                        list.AppendFormat( StringTableLoader.GetString( 115418 ), ColumnRType, ColumnName );
                    else if ( op == StringTableLoader.GetString( 18249 ) )
                        list.AppendFormat( StringTableLoader.GetString( 115449 ), ColumnRType, ColumnName );
                    else {
                        LastErrorCode = ErrorCode.QueryInvalidSyntax;
                        return null;
                    }
                    isFirst = false;
                } else {
                    list.Append( StringTableLoader.GetString( 30457 ) );
                }

                list.Append( SqlValueFormatter.AddTypedParameter( ColumnDbType, GetKeyValue( item ), TableAlias ) );
            }
            if ( isFirst ) {
                LastErrorCode = ErrorCode.QueryInvalidSyntax;
                return null;
            }
            list.Append( StringTableLoader.GetString( 117988 ) );
            return list.ToString();
        }
    }

    /// <summary>
    /// Writer that AppendEntityIdClause uses for the 122775 field.
    /// </summary>
    protected class EntityIdClauseWriter : SqlClauseBuilder.EntityKeyClauseWriter {
        public EntityIdClauseWriter( SqlClauseBuilder instance, string idColumn, String numberColumn ) : base( instance, idColumn, numberColumn ) { }

        /// <summary>
        /// The result depends only on the two columns and item.HasId. A condition is produced when
        /// both columns exist and the key has an id: the id goes through AddFieldParameter, and the
        /// number column is named in the same format. Any other key yields null.
        /// </summary>
        protected override string BuildKeyCondition( MxEntityKey item, bool excludeNumber, bool numberOnly ) {
            if ( IdColumn != null ) {
                if ( NumberColumn != null && item.HasId )
                    return string.Format( StringTableLoader.GetString( 115364 ), IdColumn.Name, owner.AddFieldParameter( IdColumn, item.Id, null ), NumberColumn.Name );
            }

            return null;
        }
    }

}
