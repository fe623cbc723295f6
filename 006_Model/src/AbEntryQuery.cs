using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class AbEntryQuery : UdfFieldQueryBase {

    internal const string MainAddress = "*Main Address";

    internal override string BuildSortExpression( MxFieldSchema f, ReadOption.FieldSortOrder r ) {
        // The first code that matches wins, so the order of these tests sets which sort applies
        // when codes overlap.
        if ( f.Code.Any( StringTableLoader.GetString( 96887 ) ) )
            return FormatOrderTerm( FindOrAddField( StringTableLoader.GetString( 46210 ) ), r.Direction );
        else
        if ( f.Code.Any( StringTableLoader.GetString( 16879 ) ) )
            return FormatOrderTerm( FindOrAddField( StringTableLoader.GetString( 46210 ) ), r.Direction )
                + StringTableLoader.GetString( 30457 )
                + FormatOrderTerm( FindOrAddField( StringTableLoader.GetString( 46228 ) ), r.Direction );
        else
        if ( f.Code.Any( StringTableLoader.GetString( 29200 ) ) )
            return FormatOrderTerm( FindOrAddField( StringTableLoader.GetString( 46210 ) ), r.Direction )
                + StringTableLoader.GetString( 30457 )
                + FormatOrderTerm( FindOrAddField( StringTableLoader.GetString( 46084 ) ), r.Direction );
        else
            return base.BuildSortExpression( f, r );
    }

    public override void AppendPhraseClause( StringBuilder o, PhraseClause pc ) {
        o.Append( SqlPhraseClause( pc ) );
    }

    public string SqlPhraseClause( PhraseClause pc ) {
        PhraseSearchRunner pq = new PhraseSearchRunner( this );

        pq.ProcessClause( pc );
        // The handler key is read before the error check; a failed clause throws even if a key was
        // produced.
        string pr = pq.GetHandlerKey();

        if ( pq.LastErrorCode != ErrorCode.Ok )
            throw new QueryPhraseException( pq.LastErrorCode, pc, StringTableLoader.GetString( 345 ) );

        // An empty handler key means no term produced SQL, so a fixed clause is returned instead
        // of the formatted search.
        if ( string.IsNullOrEmpty( pr ) )
            return StringTableLoader.GetString( 85931 );

        return string.Format( StringTableLoader.GetString( 77678 ), pr
                , FindOrAddField( StringTableLoader.GetString( 46884 ) ).Name
                , FindOrAddField( StringTableLoader.GetString( 46883 ) ).Name
                );
    }

    /// <summary>
    /// Tests run in order and the first match wins. Prefix (Any) tests must stay after the exact
    /// (Equals) tests they would otherwise capture.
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

    internal SecureRecordBase.ColumnBinding CreateAbEntryKeyBinding( KeySchema schema ) {
        if ( schema.Code.DescentFrom( StringTableLoader.GetString( 77345 ), StringTableLoader.GetString( 16533 ) ) )
            return new SqlClauseBuilder.EntityKeyBinding<AbEntryDefaultKey>( schema, GetOrAddField( StringTableLoader.GetString( 46210 ), true ) );
        else
            return new AbEntryRefColumn( schema, GetOrAddField( StringTableLoader.GetString( 46210 ), true ), GetOrAddField( StringTableLoader.GetString( 46228 ), true ), GetOrAddField( StringTableLoader.GetString( 46084 ), true ) );
    }

    internal RecordTypeBinding CreateRecordTypeBinding() {
        SecureRecordBase.DataColumn xr = GetOrAddField( StringTableLoader.GetString( 65712 ), true );
        return new RecordTypeBinding( StringTableLoader.GetString( 16571 ) ) { typeColumn = xr };
    }

    internal SqlClauseBuilder.EntityKeyBinding<AbEntryKey> CreateAbEntryLinkBinding( KeySchema schema ) {
        return new AbEntryLinkColumn( schema.Code.ID, GetOrAddField( StringTableLoader.GetString( 46210 ), true ), GetOrAddField( StringTableLoader.GetString( 46228 ), true ), GetOrAddField( StringTableLoader.GetString( 46084 ), true ) );
    }

    internal AbEntryEntity CreateParentEntity( AbEntrySchema ps, IScope scope ) {
        // Joined entities exist only in SearchMode; outside it the property gets no binding and
        // BuildMultiValueProperties drops the null.
        if ( !SearchMode )
            return null;
        return new AbEntryQuery( Context, null, StringTableLoader.GetString( 17144 ) ) { SearchMode = true }.
            CreateEntity( this, ps, scope, StringTableLoader.GetString( 43079 ), StringTableLoader.GetString( 85598 ), string.Format( StringTableLoader.GetString( 77360 ), ClauseContext.AliasOrName, StringTableLoader.GetString( 85598 ) ), !Context.ImGod, StringTableLoader.GetString( 91753 ), StringTableLoader.GetString( 46228 ),
                         ( id, ct ) => ct != 0
                        );
    }

    internal SqlClauseBuilder.StringAccessor CreateStringField( StringSchema ss ) {
        if ( ss.Code.DescentFrom( StringTableLoader.GetString( 77345 ), StringTableLoader.GetString( 12221 ) ) )
            return CreateStringAccessorForSchema( ss, GetOrAddField( StringTableLoader.GetString( 34176 ), true ) );
        return CreateStringAccessor( ss );
    }

    internal SqlClauseBuilder.StringAccessor CreateStringFieldWithDefault( StringSchema ss ) {
        if ( ss.Code.DescentFrom( StringTableLoader.GetString( 77345 ), StringTableLoader.GetString( 12184 ) ) )
            return CreateDefaultStringAccessor( ss, GetOrAddField( StringTableLoader.GetString( 46846 ), true ) );
        return CreateStringAccessor( ss );
    }

    public DefaultStringAccessor CreateDefaultStringAccessor( StringSchema ss, SecureRecordBase.DataColumn col ) {
        // In DefaultMode the default is null, so a database null clears the value. Otherwise a
        // null reads back as the empty string.
        string dv = DefaultMode ? null : "";
        return new DefaultStringAccessor( ss, col ) { DefaultValue = dv };
    }

    internal DisplayNameBinding CreateDisplayNameBinding( StringSchema ss ) {
        return new DisplayNameBinding( ss, GetOrAddField( StringTableLoader.GetString( 65712 ), true ), GetOrAddField( StringTableLoader.GetString( 77197 ), true ), GetOrAddField( StringTableLoader.GetString( 77202 ), true ), GetOrAddField( StringTableLoader.GetString( 77221 ), true ), GetOrAddField( StringTableLoader.GetString( 77229 ), true ) );
    }

    internal DisplayNameBinding CreateDisplayNameWithCompanyBinding( StringSchema ss ) {
        return new DisplayNameWithCompanyBinding( ss, GetOrAddField( StringTableLoader.GetString( 65712 ), true ), GetOrAddField( StringTableLoader.GetString( 77197 ), true ), GetOrAddField( StringTableLoader.GetString( 77202 ), true ), GetOrAddField( StringTableLoader.GetString( 77221 ), true ), GetOrAddField( StringTableLoader.GetString( 77229 ), true ) );
    }

    public SecureRecordBase.ColumnBinding CreateAddressBinding( AddressSchema ads, IScope scope ) {
        // Address bindings need a join and so are only built in SearchMode.
        if ( !SearchMode )
            return null;
        SecureRecordBase.TypedAliasedName alias = GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 77239 ), AddressJoinAlias );
        return new AddressSqlBuilder( Context, null, StringTableLoader.GetString( 17144 ) ) { SearchMode = true }.BuildAddressObject( this, ads, scope, alias );
    }

    internal SqlClauseBuilder.GeoLocationMapping CreateGeoLocationBinding( GeoLocationSchema gs, IScope scope ) {
        return new SqlClauseBuilder.GeoLocationMapping( gs, GetOrAddField( StringTableLoader.GetString( 30947 ), true ), GetOrAddField( StringTableLoader.GetString( 30937 ), true ) );
    }

    protected SecureRecordBase.ColumnBinding CreateTerritoryBinding( TerritorySchema ts, IScope scope ) {
        // Territory bindings need a join and so are only built in SearchMode.
        if ( !SearchMode )
            return null;
        return new TerritoryQueryBuilder( Context, null, StringTableLoader.GetString( 77235 ) ) { SearchMode = true }.
            CreateTerritoryFilter( this, ts, scope, StringTableLoader.GetString( 43079 ), StringTableLoader.GetString( 77246 ), string.Format( StringTableLoader.GetString( 77133 ), ClauseContext.AliasOrName, StringTableLoader.GetString( 77246 ) ), false, StringTableLoader.GetString( 34031 ) );
    }

    internal AbEntryEntity CreateRelatedEntity( string s, AbEntrySchema ps, IScope scope ) {
        // Only SearchMode can nest the subquery this builds.
        if ( !SearchMode )
            return null;

        AbEntryEntity pw = new AbEntryEntity( s, null ) {
            entryIdColumn = GetOrAddField( StringTableLoader.GetString( 46210 ), true ),
            entryIndexColumn = GetOrAddField( StringTableLoader.GetString( 46228 ), true )
        };
        List<SecureRecordBase.ColumnBinding> iy = new List<SecureRecordBase.ColumnBinding>();

        // The subquery has its own field set. ClientType.Unknown keeps ToSqlWithOption from adding
        // a type filter inside it.
        AbEntryQuery sub = new AbEntryQuery( Context, null, StringTableLoader.GetString( 17144 ) ) { SearchMode = true };
        sub.ClientType = ClientType.Unknown;
        // The two key fields are required first so the subquery always returns the entry key
        // columns.
        sub.OnBeforeBuild( false );

        SecureRecordBase.TypedAliasedName keyAlias = new SecureRecordBase.TypedAliasedName( StringTableLoader.GetString( 85585 ), StringTableLoader.GetString( 77162 ), StringTableLoader.GetString( 6337 ), string.Format( StringTableLoader.GetString( 77056 ), sub.ClauseContext.AliasOrName, StringTableLoader.GetString( 6337 ) ) );
        sub.AddField( keyAlias );
        // These two columns read from the extra alias added just above, so it must be added first.
        sub.AddFieldFromFactory( StringTableLoader.GetString( 33451 ), ( name, ordinal ) => new SecureRecordBase.DataColumn( keyAlias, name, StringTableLoader.GetString( 115389 ), ordinal, SqlDbType.VarChar, false, 24 ) );
        sub.AddFieldFromFactory( StringTableLoader.GetString( 33440 ), ( name, ordinal ) => new SecureRecordBase.DataColumn( keyAlias, name, StringTableLoader.GetString( 115271 ), ordinal, SqlDbType.Int, false, -1 ) );

        if ( ps != null && scope != null ) {
            iy = sub.BuildMultiValueProperties( ps, scope );
            // The entry key is added when the requested properties do not already include it, so
            // every row can still be identified.
            if ( !iy.Exists( b => ModelHelpers.CaselessSysEqual( b.ID, StringTableLoader.GetString( 16879 ) ) ) )
                iy.Add( (SecureRecordBase.ColumnBinding)sub.BuildNamedEntityKeyRange<AbEntryKey>( StringTableLoader.GetString( 16533 ), StringTableLoader.GetString( 36249 ), StringTableLoader.GetString( 36259 ) ) );
        }
        else
            iy.Add( (SecureRecordBase.ColumnBinding)sub.BuildNamedEntityKeyRange<AbEntryKey>( StringTableLoader.GetString( 16533 ), StringTableLoader.GetString( 36249 ), StringTableLoader.GetString( 36259 ) ) );

        // The subquery text is fully assembled before it is wrapped as a source; later field
        // additions to sub are not reflected in it.
        StringBuilder sb = new StringBuilder( 1024 );
        sb.AppendLine( StringTableLoader.GetString( 17877 ) );
        sub.AppendSelect( sb );
        sub.AppendTableHeader( sb );
        sub.AppendBlock2( sb, sub.ToSql( null ) );
        sb.Append( StringTableLoader.GetString( 17879 ) );

        SecureRecordBase.StatementSource source = new SecureRecordBase.StatementSource( StringTableLoader.GetString( 43079 ), sb.ToString(), StringTableLoader.GetString( 54715 ), string.Format( StringTableLoader.GetString( 77025 ), ClauseContext.AliasOrName, StringTableLoader.GetString( 54715 ) ) );
        AddField( source );
        // Bindings were built against the subquery's columns and are remapped onto the wrapping
        // source in this builder.
        iy.ForEach( b => b.Remap( this, source, null ) );

        pw.Items.AddRange( iy );
        // These are resolved on the outer builder, not the subquery.
        pw.idColumn = FindFieldByName( StringTableLoader.GetString( 76970 ) );
        pw.indexColumn = FindFieldByName( StringTableLoader.GetString( 76868 ) );
        return pw;
    }

    internal PhoneEnumBinding CreatePhoneEnumBinding( PhoneEnumSchema ps, IScope scope ) {
        PhoneEnumBinding vi = new PhoneEnumBinding( ps );

        // The four slots are numbered 1 to 4, and PhoneEnumBinding.ReadInto relies on this order.
        for ( int index = 1; index <= 4; index++ )
            vi.Items.Add( (SecureRecordBase.ColumnBinding)BuildPhoneItems( index, ps.Item, scope ) );

        return vi;
    }

    internal SecureRecordBase.BindingCollection CreateEmailEnumBinding( EmailEnumSchema ps, IScope openScope ) {
        SecureRecordBase.BindingCollection vi = new SecureRecordBase.BindingCollection( ps.Code.ID );

        // Email slots are numbered 1 to 3; the order of Items is the order of the values read
        // back.
        for ( int index = 1; index <= 3; index++ )
            vi.Items.Add( (SecureRecordBase.ColumnBinding)BuildEmailItems( index, ps.Item, openScope ) );

        return vi;
    }

    public SqlClauseBuilder.UidKeyEnumBinding CreateUidKeyEnumBinding( UidKeyEnumSchema uks ) {
        return new SqlClauseBuilder.UidKeyEnumBinding( uks, GetOrAddFieldBySchema( uks, true ) );
    }

    internal IndexedKeyBinding CreateIndexedKeyBinding( KeySchema schema ) {
        return new IndexedKeyBinding( schema, GetOrAddField( StringTableLoader.GetString( 36249 ), true ), GetOrAddField( StringTableLoader.GetString( 34094 ), true ) );
    }

    internal AbEntryEntity CreateIndexedEntity( AbEntrySchema ps, IScope scope ) {
        if ( !SearchMode )
            return null;
        return new AbEntryQuery( Context, null, StringTableLoader.GetString( 17144 ) ) { SearchMode = true }.
            CreateEntity( this, ps, scope, StringTableLoader.GetString( 43079 ), StringTableLoader.GetString( 76883 ), string.Format( StringTableLoader.GetString( 76895 ), ClauseContext.AliasOrName, StringTableLoader.GetString( 76883 ) ), false, StringTableLoader.GetString( 36249 ), StringTableLoader.GetString( 34094 ),
                         ( id, ct ) => ct != 0
                        );
    }

    #region Hint/Conditon

    private SecureRecordBase.ColumnBinding CreateAccessColumnSet( string s ) {
        return new SecureRecordBase.AccessColumnSet( s, GetOrAddField( StringTableLoader.GetString( 49812 ), true ), GetOrAddField( StringTableLoader.GetString( 46292 ), true ), GetOrAddField( StringTableLoader.GetString( 46301 ), true ), GetOrAddField( StringTableLoader.GetString( 46305 ), true ), GetOrAddField( StringTableLoader.GetString( 46314 ), true ), GetOrAddField( StringTableLoader.GetString( 46334 ), true ) );
    }
    private SecureRecordBase.ColumnBinding CreateAccessDescriptor( string s, IScope scope ) {
        return new SecureRecordBase.AccessDescriptor( (Valraria.Model.Security.ISecHandler2LvlEx)Context.Security.AbEntryHandler, s, scope, GetOrAddField( StringTableLoader.GetString( 49812 ), true ), GetOrAddField( StringTableLoader.GetString( 46292 ), true ), GetOrAddField( StringTableLoader.GetString( 46301 ), true ), GetOrAddField( StringTableLoader.GetString( 46305 ), true ), GetOrAddField( StringTableLoader.GetString( 46314 ), true ), GetOrAddField( StringTableLoader.GetString( 46334 ), true ) );
    }
    internal AbEntryEntity CreateEntity( SqlClauseBuilder c, AbEntrySchema ps, IScope scope, string gr, string o, string p, bool ge = false, string q = "client_id", string r = "contact_number", Func<string,int,bool> jm = null ) {
        return CreateEntityById( c, ps.Code.ID, ps, scope, gr, o, p, ge, q, r, jm );
    }
    internal AbEntryEntity CreateEntityById( SqlClauseBuilder c, string s, AbEntrySchema ps, IScope scope, string gr, string o, string p, bool ge = false, string q = "client_id", string r = "contact_number", Func<string,int,bool> jm = null ) {
        AbEntryEntity pw = new AbEntryEntity( s, jm );

        // Key columns are added before the select is written, so the statement text includes them.
        SecureRecordBase.DataColumn hn = GetOrAddField( StringTableLoader.GetString( 46210 ), true ), io = GetOrAddField( StringTableLoader.GetString( 46228 ), true );
        if ( ps != null && scope != null )
            pw.Items.AddRange( BuildMultiValueProperties( ps, scope ) );

        // ge adds access-related columns to the select so the joined rows can be checked against
        // the user's rights.
        if ( ge ) {
            RequireField( StringTableLoader.GetString( 41054 ) );
            RequireField( StringTableLoader.GetString( 46814 ) );
            RequireField( StringTableLoader.GetString( 49812 ) );
            RequireField( StringTableLoader.GetString( 46756 ) );
            RequireField( StringTableLoader.GetString( 46765 ) );
            RequireField( StringTableLoader.GetString( 74707 ) );
        }

        // Fields must all be registered before AppendSelect; anything added afterwards is missing
        // from the statement text.
        StringBuilder sb = new StringBuilder( 1024 );
        sb.AppendLine( StringTableLoader.GetString( 17877 ) );
        AppendSelect( sb );
        AppendTableHeader( sb );
        sb.Append( StringTableLoader.GetString( 17879 ) );
        SecureRecordBase.StatementSource source = new SecureRecordBase.StatementSource( gr, sb.ToString(), o, p );
        c.AddField( source );
        // Bindings built on this inner builder are remapped to point at the statement source
        // inside the outer builder c.
        pw.Items.ForEach( b => b.Remap( c, source, null ) );

        // The entry id and index are resolved through the source so ReadEntity can read them from
        // the outer row.
        pw.entryIdColumn = c.ResolveFieldReference( source, hn, null );
        pw.entryIndexColumn = c.ResolveFieldReference( source, io, null );

        // The link columns q and r belong to the outer builder and are added there if missing.
        pw.idColumn = c.GetOrAddField( q, true );
        pw.indexColumn = c.GetOrAddField( r, true );
        return pw;
    }
    #endregion

    public AbEntryQuery( IAccessContext a, SqlCommand sc, string zs = "C" ) : base( a, sc, StringTableLoader.GetString( 34677 ), zs ) {
        ClientType = ClientType.AbEntry;

        ExpandScope = true;
    }

    public override List<SecureRecordBase.ColumnBinding> BuildMultiValueProperties( MxMultiValueSchema mvs, IScope openedScope ) {
        List<SecureRecordBase.ColumnBinding> iy = new List<SecureRecordBase.ColumnBinding>();

        // Each scope entry becomes one property. Nulls from unknown codes are skipped, as is one
        // code when its scope is already open, which avoids nesting the same join twice.
        foreach ( string vb in openedScope.GetScope() ) {
            string vc = vb;
            string vd = FieldCode.ParseScode( mvs.Code, ref vc );
            MxFieldSchema schema = mvs.CreateProperty( vd );
            if ( schema == null || ( schema.Code.Any( StringTableLoader.GetString( 54704 ) ) && openedScope.Contains( StringTableLoader.GetString( 54715 ) ) ) )
                continue;

            SecureRecordBase.ColumnBinding ad = ResolveFieldType( schema, openedScope.GetPropertyScope( vd ) );
            // A resolver may return null, for example outside SearchMode; such properties are
            // silently dropped.
            if ( ad != null )
                iy.Add( ad );
        }
        return iy;
    }

    /// <summary>
    /// The input is lower-cased before matching, so matching is case-insensitive; unknown names
    /// return null.
    /// </summary>
    protected override string ResolveColumnName( string ve ) {
        string d = ModelHelpers.ToSysLower( ve );
        if ( d == StringTableLoader.GetString( 46884 ) || d == StringTableLoader.GetString( 46210 ) )
            return StringTableLoader.GetString( 36249 );
        if ( d == StringTableLoader.GetString( 46883 ) || d == StringTableLoader.GetString( 46228 ) )
            return StringTableLoader.GetString( 36259 );
        if ( d == StringTableLoader.GetString( 65712 ) )
            return StringTableLoader.GetString( 33808 );
        if ( d == StringTableLoader.GetString( 77202 ) )
            return StringTableLoader.GetString( 34293 );
        if ( d == StringTableLoader.GetString( 77221 ) )
            return StringTableLoader.GetString( 34296 );
        if ( d == StringTableLoader.GetString( 17855 ) || d == StringTableLoader.GetString( 46235 ) )
            return StringTableLoader.GetString( 46846 );
        if ( d == StringTableLoader.GetString( 74727 ) || d == StringTableLoader.GetString( 74740 ) )
            return StringTableLoader.GetString( 34044 );
        if ( d == StringTableLoader.GetString( 74624 ) )
            return StringTableLoader.GetString( 33921 );
        if ( d == StringTableLoader.GetString( 74632 ) )
            return StringTableLoader.GetString( 33929 );
        if ( d == StringTableLoader.GetString( 74650 ) || d == StringTableLoader.GetString( 74671 ) )
            return StringTableLoader.GetString( 33947 );
        if ( d == StringTableLoader.GetString( 74683 ) )
            return StringTableLoader.GetString( 33960 );
        if ( d == StringTableLoader.GetString( 74563 ) )
            return StringTableLoader.GetString( 33968 );
        if ( d == StringTableLoader.GetString( 74589 ) || d == StringTableLoader.GetString( 74594 ) )
            return StringTableLoader.GetString( 33858 );
        if ( d == StringTableLoader.GetString( 74622 ) )
            return StringTableLoader.GetString( 33879 );
        if ( d == StringTableLoader.GetString( 74502 ) )
            return StringTableLoader.GetString( 33887 );
        if ( d == StringTableLoader.GetString( 74512 ) || d == StringTableLoader.GetString( 74533 ) )
            return StringTableLoader.GetString( 33897 );
        if ( d == StringTableLoader.GetString( 74545 ) )
            return StringTableLoader.GetString( 33918 );
        if ( d == StringTableLoader.GetString( 74553 ) )
            return StringTableLoader.GetString( 33798 );
        if ( d == StringTableLoader.GetString( 74443 ) || d == StringTableLoader.GetString( 74456 ) )
            return StringTableLoader.GetString( 34159 );
        if ( d == StringTableLoader.GetString( 74484 ) || d == StringTableLoader.GetString( 74489 ) )
            return StringTableLoader.GetString( 34172 );
        if ( d == StringTableLoader.GetString( 74389 ) || d == StringTableLoader.GetString( 74394 ) )
            return StringTableLoader.GetString( 34049 );
        if ( d == StringTableLoader.GetString( 46242 ) || d == StringTableLoader.GetString( 46257 ) )
            return StringTableLoader.GetString( 34225 );
        if ( d == StringTableLoader.GetString( 46150 ) || d == StringTableLoader.GetString( 46165 ) )
            return StringTableLoader.GetString( 34112 );
        if ( d == StringTableLoader.GetString( 74422 ) )
            return StringTableLoader.GetString( 46718 );
        if ( d == StringTableLoader.GetString( 46383 ) )
            return StringTableLoader.GetString( 17789 );
        if ( d == StringTableLoader.GetString( 46388 ) || d == StringTableLoader.GetString( 46170 ) )
            return StringTableLoader.GetString( 34135 );
        if ( d == StringTableLoader.GetString( 46395 ) || d == StringTableLoader.GetString( 46184 ) )
            return StringTableLoader.GetString( 34150 );
        if ( d == StringTableLoader.GetString( 46284 ) )
            return StringTableLoader.GetString( 17786 );
        if ( d == StringTableLoader.GetString( 46192 ) )
            return StringTableLoader.GetString( 33707 );
        if ( d == StringTableLoader.GetString( 74306 ) || d == StringTableLoader.GetString( 41054 ) )
            return StringTableLoader.GetString( 33732 );
        if ( d == StringTableLoader.GetString( 74334 ) || d == StringTableLoader.GetString( 46814 ) )
            return StringTableLoader.GetString( 33748 );
        if ( d == StringTableLoader.GetString( 74346 ) )
            return StringTableLoader.GetString( 34031 );
        if ( d == StringTableLoader.GetString( 46084 ) )
            return StringTableLoader.GetString( 33828 );
        if ( d == StringTableLoader.GetString( 46756 ) )
            return StringTableLoader.GetString( 36174 );
        if ( d == StringTableLoader.GetString( 46094 ) )
            return StringTableLoader.GetString( 33485 );
        if ( d == StringTableLoader.GetString( 46742 ) )
            return StringTableLoader.GetString( 33505 );
        if ( d == StringTableLoader.GetString( 74367 ) )
            return StringTableLoader.GetString( 34070 );
        if ( d == StringTableLoader.GetString( 46314 ) )
            return StringTableLoader.GetString( 34398 );
        if ( d == StringTableLoader.GetString( 49812 ) || d == StringTableLoader.GetString( 46097 ) )
            return StringTableLoader.GetString( 43934 );
        if ( d == StringTableLoader.GetString( 46107 ) )
            return StringTableLoader.GetString( 34189 );
        if ( d == StringTableLoader.GetString( 46126 ) )
            return StringTableLoader.GetString( 33838 );
        if ( d == StringTableLoader.GetString( 43973 ) )
            return StringTableLoader.GetString( 48069 );
        if ( d == StringTableLoader.GetString( 74243 ) )
            return StringTableLoader.GetString( 34192 );
        if ( d == StringTableLoader.GetString( 74268 ) )
            return StringTableLoader.GetString( 34209 );
        if ( d == StringTableLoader.GetString( 74284 ) )
            return StringTableLoader.GetString( 34094 );
        if ( d == StringTableLoader.GetString( 74182 ) )
            return StringTableLoader.GetString( 48080 );
        if ( d == StringTableLoader.GetString( 54304 ) )
            return StringTableLoader.GetString( 12166 );
        if ( d == StringTableLoader.GetString( 87433 ) )
            return StringTableLoader.GetString( 34287 );
        if ( d == StringTableLoader.GetString( 52180 ) )
            return StringTableLoader.GetString( 12202 );
        if ( d == StringTableLoader.GetString( 54454 ) )
            return StringTableLoader.GetString( 12097 );
        if ( d == StringTableLoader.GetString( 74197 ) )
            return StringTableLoader.GetString( 34176 );
        if ( d == StringTableLoader.GetString( 54457 ) )
            return StringTableLoader.GetString( 12116 );
        if ( d == StringTableLoader.GetString( 46725 ) )
            return StringTableLoader.GetString( 33634 );
        if ( d == StringTableLoader.GetString( 74194 ) )
            return StringTableLoader.GetString( 48043 );
        if ( d == StringTableLoader.GetString( 74208 ) )
            return StringTableLoader.GetString( 48103 );
        if ( d == StringTableLoader.GetString( 74224 ) )
            return StringTableLoader.GetString( 48119 );
        if ( d == StringTableLoader.GetString( 74112 ) )
            return StringTableLoader.GetString( 48007 );
        if ( d == StringTableLoader.GetString( 74128 ) )
            return StringTableLoader.GetString( 48023 );
        if ( d == StringTableLoader.GetString( 46830 ) )
            return StringTableLoader.GetString( 33363 );
        if ( d == StringTableLoader.GetString( 46305 ) )
            return StringTableLoader.GetString( 34389 );
        if ( d == StringTableLoader.GetString( 74144 ) )
            return StringTableLoader.GetString( 34074 );
        if ( d == StringTableLoader.GetString( 74164 ) )
            return StringTableLoader.GetString( 33984 );
        if ( d == StringTableLoader.GetString( 74050 ) )
            return StringTableLoader.GetString( 34014 );
        if ( d == StringTableLoader.GetString( 74067 ) )
            return StringTableLoader.GetString( 48039 );
        if ( d == StringTableLoader.GetString( 43984 ) )
            return StringTableLoader.GetString( 30947 );
        if ( d == StringTableLoader.GetString( 43993 ) )
            return StringTableLoader.GetString( 30937 );
        if ( d == StringTableLoader.GetString( 77229 ) )
            return StringTableLoader.GetString( 74014 );
        if ( d == StringTableLoader.GetString( 77197 ) )
            return StringTableLoader.GetString( 48057 );
        if ( d == StringTableLoader.GetString( 74087 ) )
            return StringTableLoader.GetString( 47988 );
        if ( d == StringTableLoader.GetString( 74095 ) )
            return StringTableLoader.GetString( 47996 );
        if ( d == StringTableLoader.GetString( 74103 ) )
            return StringTableLoader.GetString( 47876 );
        if ( d == StringTableLoader.GetString( 46301 ) )
            return StringTableLoader.GetString( 43936 );
        if ( d == StringTableLoader.GetString( 46334 ) )
            return StringTableLoader.GetString( 43956 );
        if ( d == StringTableLoader.GetString( 74111 ) )
            return StringTableLoader.GetString( 74016 );
        if ( d == StringTableLoader.GetString( 73999 ) )
            return StringTableLoader.GetString( 74032 );
        if ( d == StringTableLoader.GetString( 44003 ) )
            return StringTableLoader.GetString( 43960 );
        if ( d == StringTableLoader.GetString( 44029 ) )
            return StringTableLoader.GetString( 43850 );
        if ( d == StringTableLoader.GetString( 96613 ) )
            return StringTableLoader.GetString( 82587 );
        if ( d == StringTableLoader.GetString( 43914 ) )
            return StringTableLoader.GetString( 43879 );
        return null;
    }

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

    protected override string QualifyName( MxFieldSchema schema, ref string mg ) {
        string n = mg;
        // These names are computed expressions or already carry their own alias, so they are
        // returned unqualified.
        if ( n == StringTableLoader.GetString( 74016 ) || n == StringTableLoader.GetString( 48057 ) || n == StringTableLoader.GetString( 47988 )
            || n == StringTableLoader.GetString( 43936 ) || n == StringTableLoader.GetString( 43879 ) || n == StringTableLoader.GetString( 74014 )
            || n == StringTableLoader.GetString( 47996 ) || n == StringTableLoader.GetString( 47876 ) || n == StringTableLoader.GetString( 43956 ) )
            return mg;

        if ( n == StringTableLoader.GetString( 34150 ) || n == StringTableLoader.GetString( 17786 ) || n == StringTableLoader.GetString( 34225 )
            || n == StringTableLoader.GetString( 34112 ) || n == StringTableLoader.GetString( 17789 ) || n == StringTableLoader.GetString( 34135 ) ) {
            // In SearchMode address columns come from the joined address alias instead of the main
            // table.
            if ( SearchMode )
                return String.Format( StringTableLoader.GetString( 59062 ), GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 77239 ), QualifiedAddressAlias ).AliasOrName, mg );
            return String.Format( StringTableLoader.GetString( 59062 ), ClauseContext.AliasOrName, mg );
        }

        if ( n == StringTableLoader.GetString( 33634 ) ) {
            // The date column is taken from the date join only for matching schemas in SearchMode.
            if ( schema != null && schema.Match( StringTableLoader.GetString( 73914 ) ) && SearchMode )
                return String.Format( StringTableLoader.GetString( 59062 ), GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 77239 ), QualifiedDateAlias ).AliasOrName, mg );
            return String.Format( StringTableLoader.GetString( 59062 ), ClauseContext.AliasOrName, mg );
        }

        if ( n == StringTableLoader.GetString( 74032 ) )
            return StringTableLoader.GetString( 73809 );
        if ( n == StringTableLoader.GetString( 43960 ) )
            return StringTableLoader.GetString( 43883 );
        if ( n == StringTableLoader.GetString( 43850 ) )
            return StringTableLoader.GetString( 43783 );

        return base.QualifyName( schema, ref mg );
    }

    public override List<SecureRecordBase.DataColumn> BuildColumnSpecs( MxFieldSchema f ) {
        if ( f.Code.Any( StringTableLoader.GetString( 29313 ) ) )
            return new List<SecureRecordBase.DataColumn>( 2 ) { FindOrAddField( StringTableLoader.GetString( 82587 ) ),
                new SecureRecordBase.TablelessDataColumn( EntityType.User.ToString( StringTableLoader.GetString( 24716 ) ),
                    StringTableLoader.GetString( 34304 ), -1, SqlDbType.SmallInt, false, -1 ) };
        else
        if ( f.Code.Any( StringTableLoader.GetString( 16879 ) ) )
            return new List<SecureRecordBase.DataColumn>( 3 ) { FindOrAddField( StringTableLoader.GetString( 36249 ) ), FindOrAddField( StringTableLoader.GetString( 36259 ) ),
                new SecureRecordBase.TablelessDataColumn( EntityType.AddressBook.ToString( StringTableLoader.GetString( 24716 ) ),
                    StringTableLoader.GetString( 34304 ), -1, SqlDbType.SmallInt, false, -1 ) };
        else
        if ( f.Code.Any( StringTableLoader.GetString( 46708 ) ) )
            return new List<SecureRecordBase.DataColumn>( 3 ) { FindOrAddField( StringTableLoader.GetString( 36249 ) ),
                new SecureRecordBase.TablelessDataColumn( StringTableLoader.GetString( 30055 ),
                    StringTableLoader.GetString( 36259 ), -1, SqlDbType.Int, true, -1 ),
                new SecureRecordBase.TablelessDataColumn( EntityType.AddressBook.ToString( StringTableLoader.GetString( 24716 ) ),
                    StringTableLoader.GetString( 34304 ), -1, SqlDbType.SmallInt, false, -1 ) };

        else if ( f.Code.Equals( StringTableLoader.GetString( 49854 ) ) )
            return new List<SecureRecordBase.DataColumn>( 1 ) { FindOrAddField( StringTableLoader.GetString( 43879 ) ) };

        return base.BuildColumnSpecs( f );
    }

    //Create Default Select Columns
    public override void OnBeforeBuild( bool groupBy = false ) {
        // The two key columns are always selected because every row is read back into an entry
        // key.
        RequireField( StringTableLoader.GetString( 36249 ) );
        RequireField( StringTableLoader.GetString( 36259 ) );

        // The full column list is only required for grouped builds.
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
    /// Types and lengths here must match the table columns. An unknown name throws instead of
    /// guessing a type.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField( string name, int ordinal ) {
        if ( name == StringTableLoader.GetString( 33748 ) || name == StringTableLoader.GetString( 34031 ) || name == StringTableLoader.GetString( 33732 ) )
            return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.Decimal, true, -1 );

        if ( name == StringTableLoader.GetString( 33808 ) ) {
            // Grouped queries read this value through an expression instead of the bare column.
            if ( GroupByMode )
                return new SecureRecordBase.TablelessDataColumn( string.Format( StringTableLoader.GetString( 73819 ), ClauseContext.AliasOrName ), name, ordinal, SqlDbType.VarChar, true, 2 );
            return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.VarChar, true, 2 );
        }

        if ( name == StringTableLoader.GetString( 33828 ) )
            return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.VarChar, true, 2 );

        if ( name == StringTableLoader.GetString( 36174 ) || name == StringTableLoader.GetString( 34398 ) || name == StringTableLoader.GetString( 33485 )
            || name == StringTableLoader.GetString( 33505 ) || name == StringTableLoader.GetString( 34070 ) )
            return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.VarChar, true, 12 ) { PropertyName = StringTableLoader.GetString( 43816 ) };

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

        if ( name == StringTableLoader.GetString( 17786 ) || name == StringTableLoader.GetString( 34150 ) || name == StringTableLoader.GetString( 34225 )
            || name == StringTableLoader.GetString( 34112 ) || name == StringTableLoader.GetString( 17789 ) || name == StringTableLoader.GetString( 34135 ) ) {
            // In SearchMode address columns read from the shared address join, and the alias is
            // created on first use.
            SecureRecordBase.NamedSource src = SearchMode ? (SecureRecordBase.NamedSource)GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 77239 ), AddressFieldAlias ) : ClauseContext;
            return new SecureRecordBase.DataColumn( src, name, ordinal, SqlDbType.VarChar, true, 80 );
        }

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

        if ( name == StringTableLoader.GetString( 48057 ) )
            return new SecureRecordBase.TablelessDataColumn( string.Format( StringTableLoader.GetString( 73781 ), GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 16751 ), MainTableAlias ).AliasOrName ), name, ordinal, SqlDbType.VarChar, true, 80 );

        if ( name == StringTableLoader.GetString( 74014 ) )
            return new SecureRecordBase.TablelessDataColumn( string.Format( StringTableLoader.GetString( 75672 ), ClauseContext.AliasOrName ), name, ordinal, SqlDbType.VarChar, true, 80 );

        if ( name == StringTableLoader.GetString( 47988 ) )
            return new SecureRecordBase.DataColumn( GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 75611 ), FirstUdfAlias ), StringTableLoader.GetString( 46778 ), name, ordinal, SqlDbType.VarChar, true, 254 );
        if ( name == StringTableLoader.GetString( 47996 ) )
            return new SecureRecordBase.DataColumn( GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 75618 ), SecondUdfAlias ), StringTableLoader.GetString( 46778 ), name, ordinal, SqlDbType.VarChar, true, 254 );
        if ( name == StringTableLoader.GetString( 47876 ) )
            return new SecureRecordBase.DataColumn( GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 75625 ), ThirdUdfAlias ), StringTableLoader.GetString( 46778 ), name, ordinal, SqlDbType.VarChar, true, 254 );

        if ( name == StringTableLoader.GetString( 43936 ) )
            return new SecureRecordBase.TablelessDataColumn( string.Format( StringTableLoader.GetString( 43828 ), ClauseContext.AliasOrName ), name, ordinal, SqlDbType.VarChar, true, -1 );
        if ( name == StringTableLoader.GetString( 43956 ) )
            return new SecureRecordBase.TablelessDataColumn( string.Format( StringTableLoader.GetString( 43480 ), ClauseContext.AliasOrName ), name, ordinal, SqlDbType.VarChar, true, -1 );

        if ( name == StringTableLoader.GetString( 74016 ) ) {
            // The mode decides which expression is used: GroupByMode first, then DefaultMode, then
            // the plain form.
            if ( GroupByMode )
                return new SecureRecordBase.TablelessDataColumn( string.Format( StringTableLoader.GetString( 75632 ), ClauseContext.AliasOrName, GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 75480 ), SecondaryTableAlias ).AliasOrName ), name, ordinal, SqlDbType.VarChar, false, 12 );
            if ( DefaultMode )
                return new SecureRecordBase.TablelessDataColumn( string.Format( StringTableLoader.GetString( 75492 ), ClauseContext.AliasOrName ), name, ordinal, SqlDbType.VarChar, true, -1 );
            return new SecureRecordBase.TablelessDataColumn( string.Format( StringTableLoader.GetString( 74857 ), ClauseContext.AliasOrName ), name, ordinal, SqlDbType.VarChar, true, -1 );
        }

        if ( name == StringTableLoader.GetString( 46718 ) )
            return new SecureRecordBase.TablelessDataColumn( string.Format( StringTableLoader.GetString( 121339 ), ClauseContext.AliasOrName, GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 77239 ), JoinedAddressAlias ).AliasOrName ), name, ordinal, SqlDbType.VarChar, true, 80 );

        if ( name == StringTableLoader.GetString( 74032 ) )
            return new SecureRecordBase.DataColumn( GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 77235 ), TerritoryFieldAlias ), StringTableLoader.GetString( 46846 ), ordinal, SqlDbType.VarChar, true, 80 );
        if ( name == StringTableLoader.GetString( 43960 ) )
            return new SecureRecordBase.DataColumn( GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 43150 ), FirstLookupAlias ), StringTableLoader.GetString( 43152 ), ordinal, SqlDbType.VarChar, false, 80 );
        if ( name == StringTableLoader.GetString( 43850 ) )
            return new SecureRecordBase.DataColumn( GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 43162 ), SecondLookupAlias ), StringTableLoader.GetString( 43152 ), ordinal, SqlDbType.VarChar, false, 80 );

        if ( name == StringTableLoader.GetString( 82587 ) )
            return new SecureRecordBase.TablelessDataColumn( string.Format( StringTableLoader.GetString( 121275 ), ClauseContext.AliasOrName ), name, ordinal, SqlDbType.VarChar, true, 24 );

        if ( name == StringTableLoader.GetString( 43879 ) )
            return new SecureRecordBase.DataColumn( GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 77239 ), StructuredFieldAlias ), name, ordinal, SqlDbType.Structured, true, -1 );

        throw new NotImplementedException( String.Format( StringTableLoader.GetString( 43183 ), name ) );
    }

    protected override SecureRecordBase.DataColumn CreateField( MxFieldSchema schema, string zq, int jm ) {
        // Matching schemas read from joined aliases rather than the main table; all others use the
        // base lookup.
        if ( schema.Match( StringTableLoader.GetString( 73914 ) ) ) {
            return new SecureRecordBase.DataColumn( GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 77239 ), DateMatchAlias ), zq, jm, SqlDbType.DateTime, true, -1 );
        }
        else if ( schema.Match( StringTableLoader.GetString( 121044 ) ) ) {
            return new SecureRecordBase.DataColumn( GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 77239 ), CodeMatchAlias ), zq, jm, SqlDbType.VarChar, true, 12 ) { PropertyName = StringTableLoader.GetString( 43816 ) };
        }
        else {
            return base.CreateField( schema, zq, jm );
        }
    }

    protected SecureRecordBase.TypedAliasedName CreateMainAlias( string zq ) {
        return new SecureRecordBase.TypedAliasedName( StringTableLoader.GetString( 85585 ), StringTableLoader.GetString( 34677 ), zq, string.Format( StringTableLoader.GetString( 121063 ), ClauseContext.AliasOrName, zq ) );
    }
    protected SecureRecordBase.TypedAliasedName CreateJoinAlias( string zq ) {
        return new SecureRecordBase.TypedAliasedName( StringTableLoader.GetString( 43079 ), StringTableLoader.GetString( 34677 ), zq, string.Format( StringTableLoader.GetString( 120984 ), ClauseContext.AliasOrName, zq ) );
    }
    protected SecureRecordBase.TypedAliasedName CreateTerritoryAlias( string zq ) {
        return new SecureRecordBase.TypedAliasedName( StringTableLoader.GetString( 43079 ), StringTableLoader.GetString( 77246 ), zq, string.Format( StringTableLoader.GetString( 77133 ), ClauseContext.AliasOrName, zq ) );
    }
    protected SecureRecordBase.TypedAliasedName CreateFavoriteAlias( string zq ) {
        return new SecureRecordBase.TypedAliasedName( StringTableLoader.GetString( 85585 ), StringTableLoader.GetString( 82186 ), zq, string.Format( StringTableLoader.GetString( 82214 ), ClauseContext.AliasOrName, zq ) );
    }

    protected SecureRecordBase.TypedAliasedName CreateSecondaryAlias( string zq ) {
        return new SecureRecordBase.TypedAliasedName( StringTableLoader.GetString( 43079 ), StringTableLoader.GetString( 34565 ), zq, string.Format( StringTableLoader.GetString( 120934 ), ClauseContext.AliasOrName, zq ) );
    }

    protected SecureRecordBase.TypedAliasedName CreateLookupAlias( string zq, string jm ) {
        return new SecureRecordBase.TypedAliasedName( StringTableLoader.GetString( 43079 ), StringTableLoader.GetString( 43081 ), zq, string.Format( StringTableLoader.GetString( 43103 ), ClauseContext.AliasOrName, zq, jm ) );
    }


    public ClientType ClientType {
        get; set;
    }

    public override string ToSqlWithOption( Clause c, ReadOption o ) {

        List<string> iy = new List<string>();

        if ( c != null )
            iy.Add( ToSql( c ) );

        // DefaultMode always filters on the Default client type and ignores the ClientType
        // property.
        if ( DefaultMode )
            iy.Add( BuildClientTypeFilter( ClientType.Default ) );
        else {
            // A type filter is added only when the AbEntry bit is set. ClientType.Unknown, set on
            // related-entity subqueries, adds none.
            if ( ( ClientType & ClientType.AbEntry ) != 0 )
                iy.Add( BuildClientTypeFilter( ClientType ) );
        }

        if ( o != null && o.HasFavoriteList )
            iy.Add( this.BuildFavoriteFilter( o.FavoriteListKeys ) );

        // The user filter is always attempted and yields null for administrators (in DefaultMode)
        // or ImGod. Only non-empty parts are joined.
        iy.Add( BuildUserFilter( Context.CurrentUserId, this.DefaultMode ) );

        return SqlClauseBuilder.JoinNonEmpty( StringTableLoader.GetString( 34658 ), iy );
    }

    protected override void AppendFieldClause( StringBuilder cb, FieldClause fc ) {
        if ( fc is AbEntryClause )
            AppendAbEntryClause( cb, (AbEntryClause)fc );
        else
        if ( FieldCode.Equals( fc.Code.FID, StringTableLoader.GetString( 122861 ) ) )
            AppendTypeClause( cb, (StringClause)fc );
        else
        if ( fc is PhoneClause )
            AppendPhoneClause( cb, (PhoneClause)fc );
        else if ( fc is EmailClause )
            AppendEmailClause( cb, (EmailClause)fc );
        else if ( fc is AddressClause )
            AppendAddressClause( cb, (AddressClause)fc );
        else if ( FieldCode.Equals( fc.Code.FID, StringTableLoader.GetString( 122879 ) ) )
            AppendUidKeyClause( cb, (UidKeyClause)fc );
        else if ( fc.GetSchema() is SecAccessSchema )
            BuildSecAccessClause( cb, (UidKeyClause)fc );
        else
            base.AppendFieldClause( cb, fc );
    }


    public void AppendAddressClause( StringBuilder c, AddressClause ac ) {
        // Null values and the key sub-property cannot be queried and are rejected before any SQL
        // is built.
        if ( !ac.HasValue || !ac.LowerItem.HasValue )
            throw new ValrariaDataFieldQueryException( ErrorCode.QueryNullValue, ac );
        if ( ( (IHasPropertyValue)ac.LowerItem ).HasPropertyValue( StringTableLoader.GetString( 16533 ) ) )
            throw new ValrariaDataFieldQueryException( ErrorCode.QueryFieldNotQueryable, ac, StringTableLoader.GetString( 16533 ) );

        SqlClauseBuilder.AddressClauseBuilder aue = new SqlClauseBuilder.AddressClauseBuilder( this, StringTableLoader.GetString( 34225 ), StringTableLoader.GetString( 34112 ), StringTableLoader.GetString( 17789 ), StringTableLoader.GetString( 34135 ), StringTableLoader.GetString( 17786 ), StringTableLoader.GetString( 34150 ) );
        c.Append( aue.BuildAddressClause( ac ) );
    }

    public void AppendPhoneClause( StringBuilder c, PhoneClause pc ) {
        if ( !pc.HasValue || !pc.LowerItem.HasValue )
            throw new ValrariaDataFieldQueryException( ErrorCode.QueryNullValue, pc );
        if ( ( (IHasPropertyValue)pc.LowerItem ).HasPropertyValue( StringTableLoader.GetString( 17697 ) ) )
            throw new ValrariaDataFieldQueryException( ErrorCode.QueryFieldNotQueryable, pc, StringTableLoader.GetString( 17697 ) );

        List<string> iy = new List<string>( 3 );
        // The all-phones code matches each of the four blocks, so a single clause can produce up
        // to four conditions.
        if ( object.Equals( pc.Code, StringTableLoader.GetString( 8978 ) ) || object.Equals( pc.Code, StringTableLoader.GetString( 8980 ) ) ) {
            SqlClauseBuilder.PhoneClauseBuilder zu = new SqlClauseBuilder.PhoneClauseBuilder( this, StringTableLoader.GetString( 74727 ), StringTableLoader.GetString( 74624 ), StringTableLoader.GetString( 74632 ), StringTableLoader.GetString( 74208 ) );
            iy.Add( zu.BuildClause( pc ) );
        }

        if ( object.Equals( pc.Code, StringTableLoader.GetString( 8985 ) ) || object.Equals( pc.Code, StringTableLoader.GetString( 8980 ) ) ) {
            SqlClauseBuilder.PhoneClauseBuilder zu = new SqlClauseBuilder.PhoneClauseBuilder( this, StringTableLoader.GetString( 74650 ), StringTableLoader.GetString( 74683 ), StringTableLoader.GetString( 74563 ), StringTableLoader.GetString( 74224 ) );
            iy.Add( zu.BuildClause( pc ) );
        }

        if ( object.Equals( pc.Code, StringTableLoader.GetString( 8992 ) ) || object.Equals( pc.Code, StringTableLoader.GetString( 8980 ) ) ) {
            SqlClauseBuilder.PhoneClauseBuilder zu = new SqlClauseBuilder.PhoneClauseBuilder( this, StringTableLoader.GetString( 74589 ), StringTableLoader.GetString( 74622 ), StringTableLoader.GetString( 74502 ), StringTableLoader.GetString( 74112 ) );
            iy.Add( zu.BuildClause( pc ) );
        }

        if ( object.Equals( pc.Code, StringTableLoader.GetString( 9007 ) ) || object.Equals( pc.Code, StringTableLoader.GetString( 8980 ) ) ) {
            SqlClauseBuilder.PhoneClauseBuilder zu = new SqlClauseBuilder.PhoneClauseBuilder( this, StringTableLoader.GetString( 74512 ), StringTableLoader.GetString( 74545 ), StringTableLoader.GetString( 74553 ), StringTableLoader.GetString( 74128 ) );
            iy.Add( zu.BuildClause( pc ) );
        }

        // Negated operators join the parts one way and others the opposite way, so a negation must
        // hold for every phone.
        AppendJoinedClauses( c, pc.OP.StartsWith( StringTableLoader.GetString( 34670 ) ) ? StringTableLoader.GetString( 34658 ) : StringTableLoader.GetString( 32897 ), false, iy );
    }

    public void AppendEmailClause( StringBuilder c, EmailClause ec ) {
        if ( !ec.HasValue || !ec.LowerItem.HasValue )
            throw new ValrariaDataFieldQueryException( ErrorCode.QueryNullValue, ec );
        if ( ( (IHasPropertyValue)ec.LowerItem ).HasPropertyValue( StringTableLoader.GetString( 17697 ) ) )
            throw new ValrariaDataFieldQueryException( ErrorCode.QueryFieldNotQueryable, ec, StringTableLoader.GetString( 17697 ) );

        List<string> iy = new List<string>( 3 );
        SecureRecordBase.DataColumn eo = FindOrAddField( StringTableLoader.GetString( 46884 ) ), ep = FindOrAddField( StringTableLoader.GetString( 46883 ) );
        // The all-emails code matches each of the three blocks.
        if ( object.Equals( ec.Code, StringTableLoader.GetString( 11531 ) ) || object.Equals( ec.Code, StringTableLoader.GetString( 11533 ) ) ) {
            SqlClauseBuilder.EmailClauseBuilder zv = new SqlClauseBuilder.EmailClauseBuilder( this, eo, ep, FindOrAddField( StringTableLoader.GetString( 34159 ) ), FindOrAddField( StringTableLoader.GetString( 47988 ) ) );
            iy.Add( zv.BuildClause( ec ) );
        }
        if ( object.Equals( ec.Code, StringTableLoader.GetString( 11538 ) ) || object.Equals( ec.Code, StringTableLoader.GetString( 11533 ) ) ) {
            SqlClauseBuilder.EmailClauseBuilder zv = new SqlClauseBuilder.EmailClauseBuilder( this, eo, ep, FindOrAddField( StringTableLoader.GetString( 34172 ) ), FindOrAddField( StringTableLoader.GetString( 47996 ) ) );
            iy.Add( zv.BuildClause( ec ) );
        }
        if ( object.Equals( ec.Code, StringTableLoader.GetString( 11545 ) ) || object.Equals( ec.Code, StringTableLoader.GetString( 11533 ) ) ) {
            SqlClauseBuilder.EmailClauseBuilder zv = new SqlClauseBuilder.EmailClauseBuilder( this, eo, ep, FindOrAddField( StringTableLoader.GetString( 34049 ) ), FindOrAddField( StringTableLoader.GetString( 47876 ) ) );
            iy.Add( zv.BuildClause( ec ) );
        }
        AppendJoinedClauses( c, ec.OP.StartsWith( StringTableLoader.GetString( 34670 ) ) ? StringTableLoader.GetString( 34658 ) : StringTableLoader.GetString( 32897 ), false, iy );
    }

    public override void AppendEntityKeyClause( StringBuilder c, MxEntityKeyClause iad ) {
        if ( FieldCode.Equals( iad.Code.FID, StringTableLoader.GetString( 122775 ) ) )
            AppendEntityIdClause( c, iad );
        else if ( FieldCode.Equals( iad.Code.FID, StringTableLoader.GetString( 122786 ) ) || FieldCode.Equals( iad.Code.FID, StringTableLoader.GetString( 122814 ) ) )
            AppendRelatedClause( c, iad );
        else if ( FieldCode.Equals( iad.Code.FID, StringTableLoader.GetString( 122699 ) ) )
            AppendEntityRefClause( c, iad );
        else if ( iad.Code.DescentFrom( StringTableLoader.GetString( 77345 ), StringTableLoader.GetString( 16533 ) ) )
            c.Append( BuildDefaultKeyClause( iad ) );
        else
            base.AppendEntityKeyClause( c, iad );
    }

    public override void AppendStringCondition( StringBuilder c, StringClause sc ) {
        if ( FieldCode.Equals( sc.Code.FID, StringTableLoader.GetString( 122721 ) ) )
            AppendNameClause( c, sc );
        else
        if ( sc.Code.Equals( StringTableLoader.GetString( 16571 ) ) )
            AppendClientTypeClause( c, sc );
        else
            base.AppendStringCondition( c, sc );
    }

    public override void AppendLinkClause( StringBuilder bb, LinkClause lc ) {
        if ( FieldCode.Equals( lc.Field.Code.FID, StringTableLoader.GetString( 122750 ) ) )
            AppendLinkFilter( bb, lc, FindOrAddField( StringTableLoader.GetString( 46210 ) ).Name, FindOrAddField( StringTableLoader.GetString( 46228 ) ).Name );
        else
            throw new NotImplementedException();
    }

    internal string BuildDefaultKeyClause( MxEntityKeyClause ikc ) {
        return new SqlClauseBuilder.EntityKeyClauseWriter( this, FindOrAddField( StringTableLoader.GetString( 46884 ) ), (SecureRecordBase.DataColumn)null ) { GetId = ResolveEntityId }.BuildWhere( ikc );
    }

    public void AppendEntityIdClause( StringBuilder sb, MxEntityKeyClause mekc ) {
        new EntityIdClauseWriter( this, StringTableLoader.GetString( 46210 ), StringTableLoader.GetString( 46228 ) ).AppendClause( sb, mekc );
    }

    public void AppendEntityRefClause( StringBuilder c, MxEntityKeyClause mekc ) {
        new SqlClauseBuilder.EntityKeyClauseWriter( this, StringTableLoader.GetString( 46210 ), StringTableLoader.GetString( 74284 ) ).AppendClause( c, mekc );
    }

    public void AppendRelatedClause( StringBuilder c, MxEntityKeyClause mekc ) {
        AppendRelatedClauseBody( c, mekc.OP.StartsWith( StringTableLoader.GetString( 34670 ) ), Valraria.Model.Extensions.AsEnumerable<int>( 23 ), mekc, FindOrAddField( StringTableLoader.GetString( 46210 ) ).Name, FindOrAddField( StringTableLoader.GetString( 46228 ) ).Name, false );
    }

    internal void AppendClientTypeClause( StringBuilder c, StringClause sw ) {

        ClientType ll = ClientType.Unknown;
        if ( sw.LowerItem.HasValue )
            foreach ( IStringValue hu in sw.Items )
                ll |= Misc.Entity2ClientType( hu.Value );
        else
            throw new SqlFieldQueryException( ErrorCode.QueryNullValue, sw );

        c.Append( BuildClientTypeFilter( ll ) );
    }
    public string BuildClientTypeFilter( ClientType jl ) {
        string mp = "";

        // Each set flag adds one fragment, with a separator before every fragment but the first.
        // Example: Default | NewCustomer gives two fragments and one separator.
        if ( ( jl & ClientType.Default ) > 0 ) {
            mp += ( mp.Length > 0 ? StringTableLoader.GetString( 29850 ) : "" ) + StringTableLoader.GetString( 122627 );
        }
        if ( ( jl & ClientType.AbEntry ) > 0 ) {
            mp += ( mp.Length > 0 ? StringTableLoader.GetString( 29850 ) : "" ) + StringTableLoader.GetString( 122639 );
        }
        if ( ( jl & ClientType.RemoteContact ) > 0 ) {
            mp += ( mp.Length > 0 ? StringTableLoader.GetString( 29850 ) : "" ) + StringTableLoader.GetString( 122635 );
        }
        if ( ( jl & ClientType.NewCustomer ) > 0 ) {
            if ( mp.Length > 0 )
                mp += StringTableLoader.GetString( 29850 );
            mp += StringTableLoader.GetString( 122649 );
        }

        // When no known flag is set there is nothing to filter on, so an empty string is returned
        // instead of the wrapped format.
        if ( mp.Length == 0 )
            return "";

        return string.Format( StringTableLoader.GetString( 122661 ), ClauseContext.AliasOrName, mp );
    }

    public void AppendNameClause( StringBuilder o, StringClause sw ) {
        o.Append( BuildNameClause( sw ) );
    }

    public string BuildNameClause( StringClause sw ) {
        NameClauseBuilder ov = new NameClauseBuilder( this, sw.Schema );
        return ov.GetSql( sw );
    }

    public void AppendTypeClause( StringBuilder o, StringClause sw ) {
        o.Append( BuildTypeClause( sw ) );
    }

    public string BuildTypeClause( StringClause sw ) {
        TypeClauseBuilder pq = new TypeClauseBuilder( this, sw.Schema );
        return pq.GetSql( sw );
    }

    public void AppendUidKeyClause( StringBuilder cb, UidKeyClause uikc ) {
        string op = uikc.OP;
        // Only the four equality and list operators are supported; anything else is rejected
        // before any column is looked up.
        if ( op != StringTableLoader.GetString( 18245 ) && op != StringTableLoader.GetString( 18241 )
            && op != StringTableLoader.GetString( 18253 ) && op != StringTableLoader.GetString( 18249 ) )
            throw new SqlFieldQueryException( ErrorCode.QueryInvalidOperator, uikc );

        SecureRecordBase.DataColumn city = FindOrAddField( StringTableLoader.GetString( 74367 ) );
        if ( city == null )
            throw new SqlFieldQueryException( ErrorCode.NotSupportedFieldQuery, uikc );
        SecureRecordBase.DataColumn uid = FindOrAddField( StringTableLoader.GetString( 46883 ) );
        if ( uid == null )
            throw new SqlFieldQueryException( ErrorCode.NotSupportedFieldQuery, uikc );

        bool u = ModelHelpers.SysString.StartWith( uikc.OP, StringTableLoader.GetString( 34670 ) );
        bool c;
        IEnumerable<UidKey> p;
        if ( uikc.HasValue ) {
            // c is true when any requested value is null, or when the clause has no value at all.
            // That adds a condition on the null/missing side.
            c = uikc.Items.Any( aer => !aer.HasValue );
            // p holds only the non-null values. It is enumerated more than once below, once for
            // Any and once for each list.
            p = uikc.Items.Where( aer => aer.HasValue );
        }
        else { c = true; p = null; }

        string bs;
        if ( c )
            bs = string.Format( StringTableLoader.GetString( 122686 ), uid.Name, city.Name );
        else bs = null;

        string gi;
        // With no non-null values, gi stays null and only the null condition remains.
        if ( p != null && p.Any() ) {
            ErrorCode ec = ErrorCode.Ok;
            // ec collects errors from both lists but is not checked afterwards.
            gi = string.Format( StringTableLoader.GetString( 122406 ), new object[] { uid.Name, BuildInList<UidKey>( StringTableLoader.GetString( 18253 ), city.Name, p, FormatUidKey, ref ec ),
                                city.Name, ClauseContext.AliasOrName, BuildInList<UidKey>( StringTableLoader.GetString( 18253 ), StringTableLoader.GetString( 36174 ), p, FormatUidKeyValue, ref ec ) } );
        }
        else gi = null;

        AppendJoinedParams( cb, StringTableLoader.GetString( 32897 ), u, new string[] { bs, gi } );
    }


    public void AppendAbEntryClause( StringBuilder es, AbEntryClause abc ) {
        // Queries on the entry clause itself are not supported and always throw.
        throw new SqlFieldQueryException( ErrorCode.NotSupportedFieldQuery, abc );
    }


    internal string BuildUserFilter( String fgd, bool kp ) {
        // In DefaultMode the current user's id is turned into an entry id first, and only the
        // administrator role is exempt. Otherwise the raw user id is used and only ImGod is
        // exempt.
        if ( kp ) {
            if ( Context.Security.Role.Administrator )
                return null;

            return string.Format( StringTableLoader.GetString( 119763 ), ClauseContext.AliasOrName, AbEntryDefaultKey.UserId2Id( fgd ) );
        } else {
            if ( Context.ImGod )
                return null;

            return string.Format( StringTableLoader.GetString( 43070 ), ClauseContext.AliasOrName, fgd );
        }
    }


    public string BuildFavoriteFilter( IEnumerable<FavoriteListKey> jm ) {
        // The favourite-list join alias is created once per builder and reused across calls.
        SecureRecordBase.TypedAliasedName fm = GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 96848 ), FavoriteListAlias );

        string gi = "";
        // Each key becomes its own Int parameter, with a separator between them. An empty sequence
        // leaves gi empty inside the format.
        foreach ( FavoriteListKey ao in jm ) {
            if ( string.IsNullOrEmpty( gi ) == false )
                gi += StringTableLoader.GetString( 30457 );
            gi += AddTypedParameter( SqlDbType.Int, ao.Id, null );
        }

        return string.Format( StringTableLoader.GetString( 96863 ), fm.AliasOrName, gi );
    }

    #region Hint/Conditon
    private SecureRecordBase.TypedAliasedName AddressJoinAlias( string mp ) {
        return CreateJoinAlias( mp );
    }

    private SecureRecordBase.TypedAliasedName QualifiedAddressAlias( string mp ) {
        return CreateJoinAlias( mp );
    }
    #endregion

    #region Hint/Select

    private SecureRecordBase.TypedAliasedName QualifiedDateAlias( string mp ) {
        return CreateJoinAlias( mp );
    }
    #endregion

    #region Hint/Insert

    private SecureRecordBase.TypedAliasedName AddressFieldAlias( string mp ) {
        return CreateJoinAlias( mp );
    }
    #endregion

    #region Hint/Update

    private SecureRecordBase.TypedAliasedName GeoFieldAlias( string mp ) {
        return CreateJoinAlias( mp );
    }
    #endregion

    #region Hint/Delete

    private SecureRecordBase.TypedAliasedName MainTableAlias( string mp ) {
        return CreateMainAlias( mp );
    }
    #endregion

    #region
    private SecureRecordBase.TypedAliasedName FirstUdfAlias( string mp ) {
        return CreateUdfReference( mp, 58850 );
    }
    private SecureRecordBase.TypedAliasedName SecondUdfAlias( string mp ) {
        return CreateUdfReference( mp, 58852 );
    }
    private SecureRecordBase.TypedAliasedName ThirdUdfAlias( string mp ) {
        return CreateUdfReference( mp, 58853 );
    }
    #endregion

    private SecureRecordBase.TypedAliasedName SecondaryTableAlias( string mp ) {
        return CreateSecondaryAlias( mp );
    }



    // Hint/JOIN
    private SecureRecordBase.TypedAliasedName JoinedAddressAlias( string mp ) {
        return CreateJoinAlias( mp );
    }
    private SecureRecordBase.TypedAliasedName TerritoryFieldAlias( string mp ) {
        return CreateTerritoryAlias( mp );
    }
    private SecureRecordBase.TypedAliasedName FirstLookupAlias( string mp ) {
        return CreateLookupAlias( mp, StringTableLoader.GetString( 33485 ) );
    }
    private SecureRecordBase.TypedAliasedName SecondLookupAlias( string mp ) {
        return CreateLookupAlias( mp, StringTableLoader.GetString( 33505 ) );
    }

    private SecureRecordBase.TypedAliasedName StructuredFieldAlias( string mp ) {
        return CreateJoinAlias( mp );
    }

    private SecureRecordBase.TypedAliasedName DateMatchAlias( string mp ) {
        return CreateJoinAlias( mp );
    }
    private SecureRecordBase.TypedAliasedName CodeMatchAlias( string mp ) {
        return CreateJoinAlias( mp );
    }


    // Value/Custom
    private object ResolveEntityId( MxEntityKey c ) {
        // The current-user placeholder key is replaced by the current user's entry id. Every other
        // id is passed through unchanged.
        if ( ( (object)UidKey.CurrentUser ).Equals( c.Id ) ) {
            return AbEntryDefaultKey.UserId2Id( Context.CurrentUserId );
        }
        return c.Id;
    }


    private string FormatUidKey( UidKey c ) {
        return ResolveUidValue( c );
    }
    private string FormatUidKeyValue( UidKey c ) {
        return ResolveUidValue( c );
    }


    private SecureRecordBase.TypedAliasedName FavoriteListAlias( string mp ) {
        return CreateFavoriteAlias( mp );
    }

    internal class PhraseSearchRunner : UdfPhraseBuilder<SqlClauseBuilder> {

        public PhraseSearchRunner( SqlClauseBuilder c ) : base( c, ClientType.AbEntry ) {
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

        /// <summary>
        /// Each word becomes one filter. Every word gets a word condition; hyphenated words also
        /// get a prefix condition and digit words a contains condition.
        /// </summary>
        protected override void AppendSqlWhere( PhraseClause.Term t ) {
            Action<List<string>, string> gb = ( bq, qp ) => {
                // Null conditions are dropped so that only real alternatives are joined.
                if ( qp != null ) bq.Add( qp );
            };

            foreach ( PhraseClause.Word y in t.Words ) {
                int hyphen = PhraseClauseHandler.ClassifyHyphenation( y ), digits = PhraseClauseHandler.ClassifyDigitWord( y );

                List<string> iy = new List<string>( 8 );

                gb( iy, BuildWordCondition( y ) );
                if ( hyphen >= 0 )
                    gb( iy, BuildPrefixCondition( y ) );

                if ( digits >= 0 )
                    gb( iy, BuildContainsCondition( y ) );

                // A word that yields no condition, such as one that formats to null, is skipped
                // and adds no filter.
                if ( iy.Count == 0 ) continue;

                // The alternatives for one word are joined together and negated as a group when
                // the word is marked Not.
                AddFilter( SqlClauseBuilder.JoinNonEmpty( StringTableLoader.GetString( 81594 ), iy ), y.Not );
            }
        }

        protected void HandleIdListTerm( PhraseClause.Term t ) {
            // List terms are handled only with exactly one word; their value is parsed again as a
            // phrase.
            if ( t.Words.Count != 1 )
                return;
            string s = "";
            foreach ( PhraseClause.Word v in t.Words ) {
                foreach ( PhraseClause.Term p in PhraseClause.Parse( v.Value ) ) {
                    if ( p.HasHint )
                        p.ConvertHint();
                    foreach ( PhraseClause.Word q in p.Words ) {
                        string r = PhraseClauseHandler.FormatSearchTerm( q.Value );
                        if ( r != null ) {
                            if ( s.Length != 0 )
                                s += StringTableLoader.GetString( 20756 );
                            s += r;
                        }
                    }
                }
            }
            // When nothing usable was parsed, no filter is added and the term is ignored.
            if ( string.IsNullOrEmpty( s ) )
                return;
            // All parsed values travel as one joined VarChar parameter rather than one parameter
            // each.
            string name = Session.AddTypedParameter( SqlDbType.VarChar, s, null );
            string code = string.Format( StringTableLoader.GetString( 119688 ), name );

            AddFilter( code, false );
        }

        protected string BuildWordCondition( PhraseClause.Word ba ) {
            string term = ba.Quoted ? PhraseClauseHandler.FormatQuotedTerm( ba.Value ) : PhraseClauseHandler.FormatSearchTerm( ba.Value );
            // A term that formats to null produces no condition.
            if ( term == null )
                return null;
            return String.Format( StringTableLoader.GetString( 119576 ), Session.AddTypedParameter( SqlDbType.VarChar, term, null ) );
        }

        public void HandleNameTerm( PhraseClause.Term t ) {
            AddTermFilter( t, u => String.Format( StringTableLoader.GetString( 120472 ), u ) );
        }

        protected void HandleNumberListTerm( PhraseClause.Term t ) {
            // Same single-word rule and empty handling as HandleIdListTerm.
            if ( t.Words.Count != 1 )
                return;

            string s = "";
            foreach ( PhraseClause.Term v in PhraseClause.Parse( t.Words[0].Value ) ) {
                if ( v.HasHint )
                    v.ConvertHint();
                foreach ( PhraseClause.Word q in v.Words ) {
                    string r = PhraseClauseHandler.FormatSearchTerm( q.Value );
                    if ( r != null ) {
                        if ( s.Length != 0 )
                            s += StringTableLoader.GetString( 20756 );
                        s += r;
                    }
                }
            }
            if ( string.IsNullOrEmpty( s ) )
                return;
            string name = Session.AddTypedParameter( SqlDbType.VarChar, s, null );
            string code = string.Format( StringTableLoader.GetString( 119180 ), name );

            AddFilter( code, false );
        }

        public void HandleCodeTerm( PhraseClause.Term t ) {
            AddTermFilter( t, u => String.Format( StringTableLoader.GetString( 120351 ), u ) );
        }
        protected void HandleKeyListTerm( PhraseClause.Term t ) {
            // Same single-word rule and empty handling as HandleIdListTerm.
            if ( t.Words.Count != 1 )
                return;
            string s = "";
            foreach ( PhraseClause.Term v in PhraseClause.Parse( t.Words[0].Value ) ) {
                if ( v.HasHint )
                    v.ConvertHint();
                foreach ( PhraseClause.Word q in v.Words ) {
                    string r = PhraseClauseHandler.FormatSearchTerm( q.Value );
                    if ( r != null ) {
                        if ( s.Length != 0 )
                            s += StringTableLoader.GetString( 20756 );
                        s += r;
                    }
                }
            }
            if ( string.IsNullOrEmpty( s ) )
                return;
            string name = Session.AddTypedParameter( SqlDbType.VarChar, s, null );
            string code = string.Format( StringTableLoader.GetString( 119047 ), name );

            AddFilter( code, false );
        }
        public void HandleExactTerm( PhraseClause.Term t ) {
            // Quoted and unquoted words go through different formats; each word matches exactly
            // one of the two predicates.
            AddFilteredTerm( t, u => String.Format( StringTableLoader.GetString( 119994 ), u ), u => u.Quoted );
            AddFilteredTerm( t, u => String.Format( StringTableLoader.GetString( 117316 ), u ), u => !u.Quoted );
        }


        public void HandleJoinedTerm( PhraseClause.Term t ) {
            // All words are joined into one unquoted word, and negation is taken from the first
            // word only.
            if ( t.Words.Count > 0 )
                AddFilter( BuildContainsCondition( new PhraseClause.Word( false, string.Join<PhraseClause.Word>( StringTableLoader.GetString( 29854 ), t.Words ), false ) ), t.Words[0].Not );
        }
        public string BuildContainsCondition( PhraseClause.Word ba ) {
            // Two parameters are added for each call: the normalised text and its suffix pattern.
            return string.Format( StringTableLoader.GetString( 118915 ), Session.AddTypedParameter( SqlDbType.VarChar, PhraseClauseHandler.NormalizeSearchText( ba.Value ), null ), Session.AddTypedParameter( SqlDbType.VarChar, PhraseClauseHandler.ToSuffixPattern( ba.Value ), null ) );
        }
        public void HandlePrefixTerm( PhraseClause.Term t ) {
            foreach ( PhraseClause.Word v in t.Words )
                AddFilter( BuildPrefixCondition( v ), v.Not );
        }

        public string BuildPrefixCondition( PhraseClause.Word ba ) {
            string t = PhraseClauseHandler.ToLikePattern( ba.Value );
            // A word that yields no LIKE pattern produces no condition; callers handle the null.
            if ( t == null )
                return null;
            return String.Format( StringTableLoader.GetString( 120690 ), Session.AddTypedParameter( SqlDbType.VarChar, t, null ) );
        }


    }

    internal class AbEntryRefColumn : SqlClauseBuilder.EntityKeyBinding<AbEntryKey> {
        public SecureRecordBase.DataColumn typeColumn;
        public AbEntryRefColumn( KeySchema schema, SecureRecordBase.DataColumn column, SecureRecordBase.DataColumn recordIdColumn, SecureRecordBase.DataColumn typeColumn_ ) : base( schema.Code.ID, column, recordIdColumn ) {
            typeColumn = typeColumn_;
        }

        /// <summary>
        /// The row index decides the key kind first. Any non-zero index takes the typed assignment
        /// before the type column is looked at.
        /// </summary>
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

            // With no type column bound, a fixed fallback type string is compared instead of a row
            // value.
            string type = typeColumn != null ? SecureRecordBase.DataColumn.ToStringOrDefault( getValue( typeColumn.Ordinal ), null ) : StringTableLoader.GetString( 17150 );
            if ( ModelHelpers.CaselessSysEqual( type, StringTableLoader.GetString( 23439 ) ) )
                key.AssignTyped( StringTableLoader.GetString( 16751 ), id, index );
            else if ( ModelHelpers.CaselessSysEqual( type, StringTableLoader.GetString( 36342 ) ) )
                key.AssignTyped( StringTableLoader.GetString( 16759 ), id, index );
            else
                key.Assign( id, index );
        }

        public override void Remap( SqlClauseBuilder c, SecureRecordBase.NamedSource source, Func<string, string> rename = null ) {
            base.Remap( c, source, rename );

            typeColumn = c.ResolveFieldReference( source, typeColumn, rename );
        }
    }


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

        public override void Remap( SqlClauseBuilder c, SecureRecordBase.NamedSource source, Func<string, string> rename = null ) {
            typeColumn = c.ResolveFieldReference( source, typeColumn, rename );
        }
    }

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
            // A zero index means the link does not exist, so the key is cleared even when an id is
            // present.
            if ( SecureRecordBase.DataColumn.ToInt32Value( getValue( secondaryColumn.Ordinal ), 0 ) == 0 ) {
                value.Clear();
                return;
            }
            AbEntryKey key = value as AbEntryKey;
            // Any type value other than the first match is treated as the second kind. The index
            // passed is always 0 here.
            if ( ModelHelpers.CaselessSysEqual( SecureRecordBase.DataColumn.ToStringOrDefault( getValue( typeColumn.Ordinal ), null ), StringTableLoader.GetString( 23439 ) ) )
                key.AssignTyped( StringTableLoader.GetString( 16751 ), id, 0 );
            else
                key.AssignTyped( StringTableLoader.GetString( 16759 ), id, 0 );
        }

        public override void Remap( SqlClauseBuilder c, SecureRecordBase.NamedSource source, Func<string, string> rename = null ) {
            base.Remap( c, source, rename );

            typeColumn = c.ResolveFieldReference( source, typeColumn, rename );
        }
    }

    internal class DefaultStringAccessor : SqlClauseBuilder.StringAccessor {
        public DefaultStringAccessor( StringSchema c, SecureRecordBase.DataColumn col ) : base( c, col ) {
        }

        public override void ReadInto( Func<int, object> getValue, IValue value ) {
            IStringValue text = value as IStringValue;
            object raw = getValue( Column.Ordinal );
            // A database null yields DefaultValue when one is set, which
            // CreateDefaultStringAccessor does only outside DefaultMode. Otherwise the value is
            // cleared.
            if ( SecureRecordBase.IsNullValue( raw ) ) {
                if ( DefaultValue != null ) {
                    text.Value = DefaultValue;
                    return;
                }
                value.Clear();
                return;
            }

            string s = DbValueConverter.ToStringValue( raw );
            // One stored marker string is read back as the empty string rather than passed
            // through.
            if ( ModelHelpers.SysString.Equal( s, StringTableLoader.GetString( 32908 ) ) )
                text.Value = "";
            else
                text.Value = s;
        }
    }

    internal class DisplayNameBinding : SecureRecordBase.ColumnBindingBase {
        public SecureRecordBase.DataColumn colRType { get; protected set; }
        public SecureRecordBase.DataColumn colCName { get; protected set; }
        public SecureRecordBase.DataColumn colFName { get; protected set; }
        public SecureRecordBase.DataColumn colMName { get; protected set; }
        public SecureRecordBase.DataColumn colLName { get; protected set; }

        public DisplayNameBinding( StringSchema c, SecureRecordBase.DataColumn rt, SecureRecordBase.DataColumn cn, SecureRecordBase.DataColumn fn, SecureRecordBase.DataColumn mn, SecureRecordBase.DataColumn ln ) : base( c.Code.ID ) {
            colRType = rt;
            colCName = cn;
            colFName = fn;
            colMName = mn;
            colLName = ln;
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
        /// Builds "last, first middle" plus company from four parts, in that order, all non-null. A
        /// one-letter part gets a suffix added after it. Example: ("Smith", "J", "", "Acme") gives
        /// Smith, a separator, J with its suffix, then the company separator and Acme.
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
                // The second test is always true, so with no first name the middle name is
                // appended with no separator. For example ("Smith", "", "Lee", "") puts the list
                // separator after Smith and then Lee directly.
                if ( firstName.Length == 0 && lastName.Length >= 0 )
                    name += middleName;
                else
                    name = name + StringTableLoader.GetString( 29854 ) + middleName;

                if ( middleName.Length == 1 )
                    name += StringTableLoader.GetString( 29405 );
            }

            // The company separator is added only when some personal name came before it, so a
            // company-only entry never starts with a separator.
            if ( companyName.Length > 0 ) {
                if ( name.Length > 0 )
                    name += StringTableLoader.GetString( 116956 );
                name += companyName;
            }

            return name;
        }

        public override void WriteFrom( Action<int, object> setValue, IValue value ) {
            throw new NotImplementedException();
        }

        public override void Remap( SqlClauseBuilder c, SecureRecordBase.NamedSource source, Func<string, string> rename = null ) {
            colRType = c.ResolveFieldReference( source, colRType, rename );
            colCName = c.ResolveFieldReference( source, colCName, rename );
            colFName = c.ResolveFieldReference( source, colFName, rename );
            colMName = c.ResolveFieldReference( source, colMName, rename );
            colLName = c.ResolveFieldReference( source, colLName, rename );
        }

    }
    internal class DisplayNameWithCompanyBinding : DisplayNameBinding {
        public DisplayNameWithCompanyBinding( StringSchema c, SecureRecordBase.DataColumn rt, SecureRecordBase.DataColumn cn, SecureRecordBase.DataColumn fn, SecureRecordBase.DataColumn mn, SecureRecordBase.DataColumn ln ) : base( c, rt, cn, fn, mn, ln ) { }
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
        public PhoneEnumBinding( PhoneEnumSchema c ) : base( c.Code.ID ) {
        }

        public override void ReadInto( Func<int, object> getValue, IValue value ) {
            PhoneEnumArray phones = value as PhoneEnumArray;
            int index = 0;
            // Items and the phone array are matched by position. Items holds exactly the four
            // bindings from CreatePhoneEnumBinding, so the target array must have at least four
            // slots.
            foreach ( SecureRecordBase.ColumnBinding item in Items )
                item.ReadInto( getValue, phones[index++] );
        }
    }

    internal class IndexedKeyBinding : SqlClauseBuilder.EntityKeyBinding<AbEntryKey> {
        public IndexedKeyBinding( KeySchema zt, SecureRecordBase.DataColumn vq, SecureRecordBase.DataColumn od ) : base( zt.Code.ID, vq, od ) { }
        public override void ReadInto( Func<int, object> getValue, IValue value ) {
            AbEntryKey bk = value as AbEntryKey;
            string id = SecureRecordBase.DataColumn.ToStringOrDefault( getValue( primaryColumn.Ordinal ), null );
            int index = SecureRecordBase.DataColumn.ToInt32Value( getValue( secondaryColumn.Ordinal ), 0 );
            // The id is taken only together with a non-zero index; a zero index clears the key
            // even if an id was read.
            if ( index != 0 )
                bk.Assign( id, index );
            else
                bk.Clear();
        }
    }
    internal class AbEntryEntity : SecureRecordBase.BindingCollection {
        public SecureRecordBase.DataColumn idColumn, indexColumn, entryIdColumn, entryIndexColumn;
        protected Func<String, int, bool> filter;

        public AbEntryEntity( string v, Func<String, int, bool> jm = null ) : base( v ) {
            // Default filter: a row holds an entity when its id is non-empty; the index is
            // ignored.
            if ( jm == null )
                jm = ( id, jc ) => ( !string.IsNullOrEmpty( id ) );

            filter = jm;
        }

        public override void ReadInto( Func<int, object> getValue, IValue value ) {
            if ( value is IAbEntryObject )
                ReadEntity( getValue, value as IAbEntryObject );
            else
                if ( value is AbEntryKey )
                    ReadKey( getValue, value as AbEntryKey );
        }

        public override void WriteFrom( Action<int, object> bqu, IValue vf ) {

        }

        protected void ReadEntity( Func<int, object> getValue, IAbEntryObject ap ) {
            string vb = SecureRecordBase.DataColumn.ToStringOrDefault( getValue( idColumn.Ordinal ), null );
            int ga = SecureRecordBase.DataColumn.ToInt32Value( getValue( indexColumn.Ordinal ), 0 );
            string entryId;
            if ( entryIdColumn != null ) {
                entryId = SecureRecordBase.DataColumn.ToStringOrDefault( getValue( entryIdColumn.Ordinal ), null );
                // Only the entry id decides access below; this index value is read and discarded.
                SecureRecordBase.DataColumn.ToInt32Value( getValue( entryIndexColumn.Ordinal ), 0 );
            }
            else
                entryId = null;

            // The filter decides if the row carries an entity at all. The default filter needs a
            // non-empty id; the ones passed in CreateParentEntity and CreateIndexedEntity need a
            // non-zero index.
            if ( filter( vb, ga ) ) {
                // A key that cannot take the id/index pair is reported as access denied rather
                // than cleared, so callers can tell "hidden" from "absent".
                if ( ap.Key.Assign( vb, ga ) ) {
                    // An empty entry id from the joined statement means the row's columns were not
                    // returned for this user. The properties are then left unread and the entity
                    // is marked denied.
                    if ( string.IsNullOrEmpty( entryId ) == false )
                        base.ReadInto( getValue, (IValue)ap );
                    else
                        ap.MarkAccessDenied( StringTableLoader.GetString( 116952 ) );
                }
                else
                    ap.MarkAccessDenied( StringTableLoader.GetString( 116866 ) );
            }
            else
                ap.Clear();
        }

        protected void ReadKey( Func<int, object> getValue, AbEntryKey ap ) {
            string vb = SecureRecordBase.DataColumn.ToStringOrDefault( getValue( idColumn.Ordinal ), null );
            int ga = SecureRecordBase.DataColumn.ToInt32Value( getValue( indexColumn.Ordinal ), 0 );
            if ( filter( vb, ga ) )
                ap.Assign( vb, ga );
            else
                ap.Clear();
        }
    }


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

        public NameClauseBuilder( AbEntryQuery c, MxFieldSchema f ) : base( c, f ) {
            Func<string, SecureRecordBase.TypedAliasedName> vz = zq => c.CreateMainAlias( zq );

            SecureRecordBase.NamedSource hu = c.GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 16751 ), vz );

            ColumnDbType = SqlDbType.VarChar;
            ColumnName = string.Format( StringTableLoader.GetString( 59062 ), hu.AliasOrName, c.ResolveColumnName( StringTableLoader.GetString( 33808 ) ) );
            CompanyColumnName = string.Format( StringTableLoader.GetString( 59062 ), hu.AliasOrName, c.ResolveColumnName( StringTableLoader.GetString( 17855 ) ) );
            FirmColumnName = string.Format( StringTableLoader.GetString( 59062 ), hu.AliasOrName, c.ResolveColumnName( StringTableLoader.GetString( 74197 ) ) );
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
        protected override string BuildBetween( string op, string lower, string upper, StringClause c ) {
            if ( op == StringTableLoader.GetString( 31543 ) )
                return string.Format( StringTableLoader.GetString( 118400 ), lower, upper, ColumnName, CompanyColumnName, FirmColumnName );
            if ( op == StringTableLoader.GetString( 31550 ) )
                return string.Format( StringTableLoader.GetString( 118366 ), lower, upper, ColumnName, CompanyColumnName, FirmColumnName );
            return null;
        }

        protected override string GetEmptyClause( string op, StringClause c ) {
            if ( op == StringTableLoader.GetString( 18245 ) || op == StringTableLoader.GetString( 18253 ) )
                return string.Format( StringTableLoader.GetString( 118332 ), ColumnName, FirmColumnName, CompanyColumnName );
            if ( op == StringTableLoader.GetString( 18241 ) || op == StringTableLoader.GetString( 18249 ) )
                return string.Format( StringTableLoader.GetString( 118166 ), ColumnName, FirmColumnName, CompanyColumnName );

            LastErrorCode = ErrorCode.QueryInvalidSyntax;
            return null;
        }

        /// <summary>
        /// Two parallel lists are built over the same parameters, one paired with the firm column
        /// and one with the company column. Each value is added as a parameter once and used in
        /// both lists.
        /// </summary>
        protected override string BuildInList( string op, IEnumerable<IStringValue> values, StringClause c ) {
            bool isFirst = true;
            StringBuilder firmList = new StringBuilder( 512 );
            StringBuilder companyList = new StringBuilder( 512 );
            foreach ( IStringValue item in values ) {
                if ( isFirst ) {
                    // Only the two list operators are accepted; any other operator fails on the
                    // first value with a syntax error.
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
            // An empty value list is a syntax error rather than an always-false condition.
            if ( isFirst ) {
                LastErrorCode = ErrorCode.QueryInvalidSyntax;
                return null;
            }
            firmList.Append( StringTableLoader.GetString( 117988 ) );
            companyList.Append( StringTableLoader.GetString( 117988 ) );

            return String.Format( StringTableLoader.GetString( 117984 ), firmList, companyList );
        }
    }
    internal class TypeClauseBuilder : SqlClauseBuilder.StringClauseBuilder {
        string columnRType;
        public string ColumnRType {
            get { return columnRType; }
            set { columnRType = value; }
        }
        public TypeClauseBuilder( AbEntryQuery c, MxFieldSchema f ) : base( c, f ) {
            ColumnDbType = SqlDbType.VarChar;
            ColumnName = c.FindOrAddField( StringTableLoader.GetString( 17855 ) ).Name;
            ColumnRType = c.FindOrAddField( StringTableLoader.GetString( 65712 ) ).Name;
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
            // As in the name builder, an empty value list is a syntax error.
            if ( isFirst ) {
                LastErrorCode = ErrorCode.QueryInvalidSyntax;
                return null;
            }
            list.Append( StringTableLoader.GetString( 117988 ) );
            return list.ToString();
        }
    }

    protected class EntityIdClauseWriter : SqlClauseBuilder.EntityKeyClauseWriter {
        public EntityIdClauseWriter( SqlClauseBuilder c, string v, String jm ) : base( c, v, jm ) { }

        protected override string BuildKeyCondition( MxEntityKey def, bool xa, bool sjx ) {
            // A condition is produced only when both columns are bound and the key has an id;
            // otherwise null.
            if ( IdColumn != null ) {
                if ( NumberColumn != null && def.HasId )
                    return string.Format( StringTableLoader.GetString( 115364 ), IdColumn.Name, owner.AddFieldParameter( IdColumn, def.Id, null ), NumberColumn.Name );
            }

            return null;
        }
    }

}
