/*
 * Binds record fields to SQL columns for a clause builder whose default alias is "NS".
 * ResolveFieldType picks a column binding for each schema code it recognises and passes the rest
 * to the base builder. The bindings obtain their data columns through GetOrAddField or
 * GetOrAddFieldBySchema. ResolveColumnName and FormatValue turn field codes into physical column
 * names, and CreateField gives each of those names its SQL type and size, joining two of them
 * through a shared constraint source. The two nested bindings move single values between a record
 * and ordinal-indexed row delegates.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Valraria.Model;

internal class SchemaColumnMapper : SqlClauseBuilder {
	/// <summary>
	/// Hands the base builder a looked-up string as its source, along with the caller's alias.
	/// </summary>
	public SchemaColumnMapper( IAccessContext context, SqlCommand command, string alias = "NS" )
		: base( context, command, StringTableLoader.GetString( 190291 ), alias ) { }

	/// <summary>
	/// Tests the schema code against each looked-up code in turn, returns at the first match, and
	/// defers unmatched codes to the base class. Several codes share a builder: two go to
	/// BuildRefInteger, two to GetUidKeyAccessor and two to BuildDateTime. A null result means this
	/// builder supplies no binding for that field.
	/// </summary>
	internal override SecureRecordBase.ColumnBinding ResolveFieldType( MxFieldSchema schema, IScope scope ) {
		if( schema.Code.Equals( StringTableLoader.GetString( 16879 ) ) )
			return CreateInt32KeyAccessorDefault<NotificationSetupKey>( (MxInt32KeySchema)schema );
		if( schema.Code.Equals( StringTableLoader.GetString( 29200 ) ) )
			return BuildInteger( (IntegerSchema)schema, scope );
		if( schema.Code.Equals( StringTableLoader.GetString( 89460 ) ) )
			return CreateEntityTypeColumn( (EntityTypeSchema)schema );
		if( schema.Code.Equals( StringTableLoader.GetString( 190387 ) ) )
			return BuildRefInteger( (RefIntegerSchema)schema, scope );
		if( schema.Code.Equals( StringTableLoader.GetString( 29187 ) ) )
			return BuildRefInteger( (RefIntegerSchema)schema, scope );
		if( schema.Code.Equals( StringTableLoader.GetString( 54421 ) ) )
			return CreateSecAccessColumn( (SecAccess2LvlSchema)schema );
		if( schema.Code.Equals( StringTableLoader.GetString( 189244 ) ) )
			return null;
		// The notification target binding exists only in search mode, where it is built against a
		// property sub-scope of the caller's scope; outside search mode the field gets no binding,
		// as with the code just above.
		if( schema.Code.Equals( StringTableLoader.GetString( 189125 ) ) ) {
			if( SearchMode )
				return CreateNotificationTargetColumn( (NotificationTargetEnumSchema)schema, scope.GetPropertyScope( StringTableLoader.GetString( 30915 ) ) );
			else
				return null;
		}
		if( schema.Code.Equals( StringTableLoader.GetString( 190395 ) ) )
			return CreateUidKeyEnumColumn( (UidKeyEnumSchema)schema );
		if( schema.Code.Equals( StringTableLoader.GetString( 190286 ) ) )
			return BuildBoolean( (BooleanSchema)schema, scope );
		if( schema.Code.Equals( StringTableLoader.GetString( 54522 ) ) )
			return GetUidKeyAccessor( Context, (UidKeySchema)schema, scope );
		if( schema.Code.Equals( StringTableLoader.GetString( 57461 ) ) )
			return BuildDateTime( (DateTimeSchema)schema, scope );
		if( schema.Code.Equals( StringTableLoader.GetString( 54402 ) ) )
			return GetUidKeyAccessor( Context, (UidKeySchema)schema, scope );
		if( schema.Code.Equals( StringTableLoader.GetString( 54502 ) ) )
			return BuildDateTime( (DateTimeSchema)schema, scope );
		if( schema.Code.Equals( StringTableLoader.GetString( 16462 ) ) )
			return CreateStringColumn( (StringSchema)schema );
		return base.ResolveFieldType( schema, scope );
	}

	internal StringAccessor CreateStringColumn( StringSchema schema ) {
		// Uses one fixed looked-up field name rather than the schema's own, and sets the
		// accessor's DefaultValue to the empty string.
		return new StringAccessor( schema.Code.ID, GetOrAddField( StringTableLoader.GetString( 52229 ), true ) ) { DefaultValue = "" };
	}
	internal SecureRecordBase.ColumnBinding CreateEntityTypeColumn( EntityTypeSchema schema ) {
		return new EntityReferenceColumn( schema, GetOrAddFieldBySchema( schema, true ) );
	}
	protected SecureRecordBase.ColumnBinding CreateUidKeyEnumColumn( UidKeyEnumSchema schema ) {
		return new UidKeyEnumColumn( schema, GetOrAddFieldBySchema( schema, true ) );
	}

	/// <summary>
	/// Builds a read-only composite mapping whose sub-items are added only for keys present in the
	/// scope. If the scope holds neither key, the mapping comes back with no items.
	/// </summary>
	protected SecureRecordBase.ColumnBinding CreateNotificationTargetColumn( NotificationTargetEnumSchema schema, IScope scope ) {
		var map = new EnumTargetMapping( schema );
		map.ReadOnly = true;
		if( scope.Contains( StringTableLoader.GetString( 16533 ) ) ) {
			// This field name and the one added below are the two that QualifyName leaves
			// unqualified and that CreateField binds to the joined constraint source.
			var c = GetOrAddField( StringTableLoader.GetString( 189408 ), true );
			map.Items.Add( CreateInt32KeyAccessor<NotificationTargetKey>( schema.Item[StringTableLoader.GetString( 16879 )].Code.ID, c, false ) );
		}
		if( scope.Contains( StringTableLoader.GetString( 54810 ) ) ) {
			var c = GetOrAddField( StringTableLoader.GetString( 109696 ), true );
			map.Items.Add( CreateXmlAccessor( (XmlSchema)schema.Item[StringTableLoader.GetString( 109819 )], c ) );
		}
		return map;
	}
	/// <summary>
	/// The four fields go to the access binding's constructor in a fixed positional order, so
	/// reordering these arguments changes which column each slot reads.
	/// </summary>
	private SecureRecordBase.ColumnAccessBinding CreateSecAccessColumn( SecAccess2LvlSchema schema ) {
		return new SecureRecordBase.ColumnAccessBinding( schema.Code.ID,
			GetOrAddField( StringTableLoader.GetString( 46756 ), true ),
			GetOrAddField( StringTableLoader.GetString( 49812 ), true ),
			GetOrAddField( StringTableLoader.GetString( 46314 ), true ),
			GetOrAddField( StringTableLoader.GetString( 46765 ), true ) );
	}

	/// <summary>
	/// Lowercases the name with ModelHelpers.ToSysLower, then maps it, or one of a pair of accepted
	/// spellings, to a physical column name. Unknown names return null. Every name returned here
	/// has a case in CreateField. For example, the field key used by CreateStringColumn resolves to
	/// the name that CreateField types as VarChar of length 2047 with its flag set to true.
	/// </summary>
	protected override string ResolveColumnName( string columnName ) {
		var sysName = ModelHelpers.ToSysLower( columnName );
		if( sysName == StringTableLoader.GetString( 133037 ) || sysName == StringTableLoader.GetString( 46830 ) )
			return StringTableLoader.GetString( 189392 );
		if( sysName == StringTableLoader.GetString( 190316 ) )
			return StringTableLoader.GetString( 190361 );
		if( sysName == StringTableLoader.GetString( 90875 ) )
			return StringTableLoader.GetString( 34304 );
		if( sysName == StringTableLoader.GetString( 17855 ) || sysName == StringTableLoader.GetString( 46235 ) )
			return StringTableLoader.GetString( 46846 );
		if( sysName == StringTableLoader.GetString( 52229 ) || sysName == StringTableLoader.GetString( 87405 ) )
			return StringTableLoader.GetString( 87391 );
		if( sysName == StringTableLoader.GetString( 190320 ) )
			return StringTableLoader.GetString( 190232 );
		if( sysName == StringTableLoader.GetString( 29187 ) || sysName == StringTableLoader.GetString( 93354 ) )
			return StringTableLoader.GetString( 93184 );
		if( sysName == StringTableLoader.GetString( 189350 ) )
			return StringTableLoader.GetString( 189083 );
		if( sysName == StringTableLoader.GetString( 190213 ) )
			return StringTableLoader.GetString( 190253 );
		if( sysName == StringTableLoader.GetString( 190218 ) )
			return StringTableLoader.GetString( 190381 );
		if( sysName == StringTableLoader.GetString( 49812 ) || sysName == StringTableLoader.GetString( 46097 ) )
			return StringTableLoader.GetString( 43934 );
		if( sysName == StringTableLoader.GetString( 46756 ) )
			return StringTableLoader.GetString( 36174 );
		if( sysName == StringTableLoader.GetString( 46305 ) )
			return StringTableLoader.GetString( 34389 );
		if( sysName == StringTableLoader.GetString( 46314 ) )
			return StringTableLoader.GetString( 34398 );
		if( sysName == StringTableLoader.GetString( 46094 ) )
			return StringTableLoader.GetString( 33485 );
		if( sysName == StringTableLoader.GetString( 46192 ) )
			return StringTableLoader.GetString( 33707 );
		if( sysName == StringTableLoader.GetString( 72709 ) )
			return StringTableLoader.GetString( 70255 );
		if( sysName == StringTableLoader.GetString( 46725 ) )
			return StringTableLoader.GetString( 33634 );
		if( sysName == StringTableLoader.GetString( 66151 ) )
			return StringTableLoader.GetString( 26307 );
		if( sysName == StringTableLoader.GetString( 133053 ) )
			return StringTableLoader.GetString( 189408 );
		if( sysName == StringTableLoader.GetString( 109752 ) )
			return StringTableLoader.GetString( 109696 );
		return null;
	}
	/// <summary>
	/// Maps schema codes straight to column names. One check matches when any descendant of the
	/// code matches, not just the code itself. Codes not listed fall back to ResolveColumnName on
	/// the code's ID, so the result can be null.
	/// </summary>
	protected override string FormatValue( MxFieldSchema schema ) {
		if( schema.Code.Equals( StringTableLoader.GetString( 16879 ) ) )
			return StringTableLoader.GetString( 189392 );
		if( schema.Code.Equals( StringTableLoader.GetString( 16571 ) ) )
			return StringTableLoader.GetString( 190361 );
		if( schema.Code.Equals( StringTableLoader.GetString( 31988 ) ) )
			return StringTableLoader.GetString( 34304 );
		if( schema.Code.Equals( StringTableLoader.GetString( 53381 ) ) )
			return StringTableLoader.GetString( 190232 );
		if( schema.Code.AnyDescendant( StringTableLoader.GetString( 53389 ) ) )
			return StringTableLoader.GetString( 190253 );
		if( schema.Code.Equals( StringTableLoader.GetString( 53392 ) ) )
			return StringTableLoader.GetString( 190381 );
		if( schema.Code.Equals( StringTableLoader.GetString( 17705 ) ) )
			return StringTableLoader.GetString( 33485 );
		if( schema.Code.Equals( StringTableLoader.GetString( 17713 ) ) )
			return StringTableLoader.GetString( 33707 );
		if( schema.Code.Equals( StringTableLoader.GetString( 17606 ) ) )
			return StringTableLoader.GetString( 70255 );
		if( schema.Code.Equals( StringTableLoader.GetString( 17609 ) ) )
			return StringTableLoader.GetString( 33634 );
		return ResolveColumnName( schema.Code.ID );
	}
	protected override string QualifyName( MxFieldSchema schema, ref string name ) {
		// Both names come from the joined constraint source created in CreateField, so they are
		// returned as they are instead of being qualified by the base class.
		if( name == StringTableLoader.GetString( 189408 ) || name == StringTableLoader.GetString( 109696 ) )
			return name;
		return base.QualifyName( schema, ref name );
	}
	public override void OnBeforeBuild( bool forUpdate = false ) {
		// This field is registered on every build, before the forUpdate check.
		RequireField( StringTableLoader.GetString( 133037 ) );
		// Read builds stop here; only update builds also register the remaining fields.
		if( !forUpdate )
			return;
		RequireField( StringTableLoader.GetString( 190316 ) );
		RequireField( StringTableLoader.GetString( 90875 ) );
		RequireField( StringTableLoader.GetString( 17855 ) );
		RequireField( StringTableLoader.GetString( 52229 ) );
		RequireField( StringTableLoader.GetString( 190320 ) );
		RequireField( StringTableLoader.GetString( 29187 ) );
		RequireField( StringTableLoader.GetString( 189350 ) );
		RequireField( StringTableLoader.GetString( 190213 ) );
		RequireField( StringTableLoader.GetString( 190218 ) );
		RequireField( StringTableLoader.GetString( 49812 ) );
		RequireField( StringTableLoader.GetString( 46756 ) );
		RequireField( StringTableLoader.GetString( 46305 ) );
		RequireField( StringTableLoader.GetString( 46314 ) );
		RequireField( StringTableLoader.GetString( 46094 ) );
		RequireField( StringTableLoader.GetString( 46192 ) );
		RequireField( StringTableLoader.GetString( 72709 ) );
		RequireField( StringTableLoader.GetString( 46725 ) );
		RequireField( StringTableLoader.GetString( 66151 ) );
	}
	/// <summary>
	/// Gives each physical column name its SQL type, a boolean flag and a length, with -1 passed
	/// for the Int, SmallInt and DateTime columns and for the last joined column; VarChar columns
	/// take lengths of 12, 255, 1023 or 2047. Any other name throws NotImplementedException with
	/// the name formatted into the message, so a column name added in ResolveColumnName also needs
	/// a case here.
	/// </summary>
	protected override SecureRecordBase.DataColumn CreateField( string name, int ordinal ) {
		if( name == StringTableLoader.GetString( 189392 ) )
			return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.Int, false, -1 );
		if( name == StringTableLoader.GetString( 189083 ) )
			return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.Int, true, -1 );
		if( name == StringTableLoader.GetString( 190361 )
			|| name == StringTableLoader.GetString( 190381 )
			|| name == StringTableLoader.GetString( 16566 )
			|| name == StringTableLoader.GetString( 93184 )
			|| name == StringTableLoader.GetString( 34304 )
			|| name == StringTableLoader.GetString( 190232 )
			|| name == StringTableLoader.GetString( 53088 )
			|| name == StringTableLoader.GetString( 43934 )
			|| name == StringTableLoader.GetString( 34389 ) )
			return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.SmallInt, false, -1 );
		if( name == StringTableLoader.GetString( 34398 )
			|| name == StringTableLoader.GetString( 190253 )
			|| name == StringTableLoader.GetString( 36174 )
			|| name == StringTableLoader.GetString( 33485 )
			|| name == StringTableLoader.GetString( 70255 ) )
			return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.VarChar, false, 12 );
		if( name == StringTableLoader.GetString( 17891 ) || name == StringTableLoader.GetString( 46846 ) )
			return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.VarChar, false, 255 );
		if( name == StringTableLoader.GetString( 18395 ) || name == StringTableLoader.GetString( 87391 ) )
			return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.VarChar, true, 2047 );
		if( name == StringTableLoader.GetString( 26307 ) )
			return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.VarChar, true, 1023 );
		if( name == StringTableLoader.GetString( 33707 ) || name == StringTableLoader.GetString( 33634 ) )
			return new SecureRecordBase.DataColumn( ClauseContext, name, ordinal, SqlDbType.DateTime, false, -1 );
		// GetOrCreateField looks the constraint source up by a single looked-up key and calls
		// CreateConstraint only when it is absent, so both joined columns share one source.
		if( name == StringTableLoader.GetString( 189408 ) )
			return new SecureRecordBase.DataColumn(
				GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 53540 ), n => CreateConstraint( n ) ),
				StringTableLoader.GetString( 189408 ), ordinal, SqlDbType.Int, false, -1 );
		if( name == StringTableLoader.GetString( 109696 ) )
			return new SecureRecordBase.DataColumn(
				GetOrCreateField<SecureRecordBase.TypedAliasedName>( StringTableLoader.GetString( 53540 ), n => CreateConstraint( n ) ),
				StringTableLoader.GetString( 109696 ), StringTableLoader.GetString( 190258 ), ordinal, SqlDbType.VarChar, false, -1 );
		throw new NotImplementedException( string.Format( StringTableLoader.GetString( 43183 ), name ) );
	}
	/// <summary>
	/// The last argument is a formatted string built from the builder's alias (or its name when no
	/// alias is set) and the given name.
	/// </summary>
	protected SecureRecordBase.TypedAliasedName CreateConstraint( string name ) {
		return new SecureRecordBase.TypedAliasedName( StringTableLoader.GetString( 196187 ), StringTableLoader.GetString( 189382 ), name,
			string.Format( StringTableLoader.GetString( 190157 ), ClauseContext.AliasOrName, name ) );
	}

	/// <summary>
	/// Moves a RefIntegerField value to and from one integer column.
	/// </summary>
	internal class EntityReferenceColumn : ColumnValueWriter {
		public EntityReferenceColumn( EntityTypeSchema schema, SecureRecordBase.DataColumn column ) : base( schema, column ) { }

		public override void ReadInto( Func<int, object> data, IValue value ) {
			var v = value as RefIntegerField;
			var o = data( Column.Ordinal );
			// A non-null cell is converted to Int32. DBNull falls back to DefaultValue when one is
			// set and otherwise throws.
			if( !DBNull.Value.Equals( o ) ) {
				v.Value = SecureRecordBase.DataColumn.ToInt32Value( o, null );
				return;
			} else if( DefaultValue.HasValue ) {
				v.Value = DefaultValue.Value;
				return;
			} else {
				throw new MxInvalidCastException( o, StringTableLoader.GetString( 116713 ), null );
			}
		}
		public override void WriteFrom( Action<int, object> updateFn, IValue value ) {
			var v = value as RefIntegerField;
			// A set value is boxed to fit the column's type before it is passed to updateFn with
			// the column's ordinal.
			if( v.HasValue ) {
				updateFn( Column.Ordinal, SecureRecordBase.DataColumn.BoxIntForColumn( v.Value, Column ) );
				return;
			}
			// A missing value always throws: a schema that does not allow null gets the Developer
			// error code, and a nullable schema gets the plain cast error.
			if( !v.Schema.Nullable )
				throw new MxInvalidCastException( ErrorCode.Developer, value );
			throw new MxInvalidCastException( value );
		}
	}

	/// <summary>
	/// Stores a UidKeyEnum in a single string column, holding at most one key.
	/// </summary>
	internal class UidKeyEnumColumn : SecureRecordBase.ColumnBinding {
		public SecureRecordBase.DataColumn Column { get; protected set; }

		public UidKeyEnumColumn( UidKeyEnumSchema schema, SecureRecordBase.DataColumn column ) : base( schema.Code.ID ) { Column = column; }

		public override void ReadInto( Func<int, object> data, IValue value ) {
			var v = value as UidKeyEnum;
			var key = SecureRecordBase.DataColumn.ToStringValue( data( Column.Ordinal ), null );
			// The enum is cleared first, so a null or empty cell leaves it empty instead of
			// keeping earlier keys.
			v.Clear();
			if( !string.IsNullOrEmpty( key ) )
				v.AddKey( key, false );
		}

		public override void WriteFrom( Action<int, object> updateFn, IValue value ) {
			var v = value as UidKeyEnum;
			// Only an enum with exactly one item can be written. Zero items or two or more throw
			// NotImplementedException, so the loop runs once.
			if( v.Count == 1 ) {
				foreach( UidKey item in v ) {
					SecureRecordBase.DataColumn.SetStringColumn( item.Uid, Column, updateFn );
				}
				return;
			} else
				throw new NotImplementedException( StringTableLoader.GetString( 190199 ) );
		}
		public override void Remap( SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> fn = null ) {
			// Replaces Column with the builder's resolved reference for the new source, so later
			// reads and writes use the remapped column's ordinal.
			Column = builder.ResolveFieldReference( source, Column, fn );
		}
	}
}
