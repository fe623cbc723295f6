using System;
using System.Data;
using System.Data.SqlClient;

using Valraria.Model;

/// <summary>
/// Maps the columns of the link table.
/// </summary>
internal class LinkColumnMap : UdfFieldQueryBase
{
	/// <summary>
	/// Initializes a new instance of the <see cref="LinkColumnMap"/> class.
	/// </summary>
	/// <param name="access">The access.</param>
	/// <param name="cmd">The CMD.</param>
	/// <param name="tableSuffix">The table suffix.</param>
	public LinkColumnMap( IAccessContext access,
		 SqlCommand cmd,
		 string tableSuffix = "LN" )
		: base( access,
		 cmd,
		 StringTableLoader.GetString( 158607 ),
		 tableSuffix )
	{
	}

	/// <summary>
	/// Resolves the column name for the specified name.
	/// </summary>
	/// <param name="name">The name.</param>
	/// <returns>The column name, or null if the name is unknown.</returns>
	protected override string ResolveColumnName(
		 string name )
	{
		string lowerName = ModelHelpers.ToSysLower( name );

		// Input names are lowercased with ToSysLower and then mapped to column names. Two pairs of
		// input names go to the same column, and unknown names give null.
		if ( lowerName == StringTableLoader.GetString( 46830 ) )
			return StringTableLoader.GetString( 33363 );
		if ( lowerName == StringTableLoader.GetString( 136135 ) )
			return StringTableLoader.GetString( 136075 );
		if ( lowerName == StringTableLoader.GetString( 136143 ) )
			return StringTableLoader.GetString( 136083 );
		if ( lowerName == StringTableLoader.GetString( 136147 ) )
			return StringTableLoader.GetString( 158815 );
		if ( lowerName == StringTableLoader.GetString( 136152 ) )
			return StringTableLoader.GetString( 158820 );
		if ( lowerName == StringTableLoader.GetString( 136161 ) )
			return StringTableLoader.GetString( 158829 );
		if ( lowerName == StringTableLoader.GetString( 136183 ) )
			return StringTableLoader.GetString( 161541 );
		if ( lowerName == StringTableLoader.GetString( 136188 ) )
			return StringTableLoader.GetString( 161538 );
		if ( lowerName == StringTableLoader.GetString( 136069 ) )
			return StringTableLoader.GetString( 138254 );
		if ( lowerName == StringTableLoader.GetString( 29200 )
			|| lowerName == StringTableLoader.GetString( 91896 ) )
			return StringTableLoader.GetString( 90798 );
		if ( lowerName == StringTableLoader.GetString( 30242 )
			|| lowerName == StringTableLoader.GetString( 148383 ) )
			return StringTableLoader.GetString( 98793 );

		return null;
	}

	/// <summary>
	/// Formats the value for the specified field.
	/// </summary>
	/// <param name="field">The field.</param>
	/// <returns>The formatted value.</returns>
	protected override string FormatValue( MxFieldSchema field )
	{
		// Fields with this code format as the name of the nullable VarChar(255) column, not as a
		// value.
		if ( field.Code.Equals( (object)StringTableLoader.GetString( 18395 ) ) )
		{
			return StringTableLoader.GetString( 98793 );
		}
		return base.FormatValue( field );
	}

	/// <summary>
	/// Registers the names of the link columns.
	/// </summary>
	public void RegisterNames()
	{
		// Only the first name of each aliased pair is registered here; the second name resolves to
		// the same column.
		RequireField( StringTableLoader.GetString( 46830 ) );
		RequireField( StringTableLoader.GetString( 136135 ) );
		RequireField( StringTableLoader.GetString( 136143 ) );
		RequireField( StringTableLoader.GetString( 136147 ) );
		RequireField( StringTableLoader.GetString( 136152 ) );
		RequireField( StringTableLoader.GetString( 136161 ) );
		RequireField( StringTableLoader.GetString( 136183 ) );
		RequireField( StringTableLoader.GetString( 136188 ) );
		RequireField( StringTableLoader.GetString( 136069 ) );
		RequireField( StringTableLoader.GetString( 29200 ) );
		RequireField( StringTableLoader.GetString( 30242 ) );
	}

	/// <summary>
	/// Creates the column for the specified name.
	/// </summary>
	/// <param name="name">The name.</param>
	/// <param name="index">The index.</param>
	/// <returns>The column.</returns>
	protected override SecureRecordBase.DataColumn CreateField(
		 string name,
		 int index )
	{
		// Int columns: both entity numbers and two other integer columns. Every column here is not
		// nullable.
		if ( name == StringTableLoader.GetString( 33363 )
			|| name == StringTableLoader.GetString( 136083 )
			|| name == StringTableLoader.GetString( 161538 )
			|| name == StringTableLoader.GetString( 158820 ) )
		{
			return new SecureRecordBase.DataColumn( (SecureRecordBase.NamedSource)ClauseContext, name, index, SqlDbType.Int, false, -1 );
		}
		// The two id columns and one more, each VarChar(24) and not nullable.
		if ( name == StringTableLoader.GetString( 136075 )
			|| name == StringTableLoader.GetString( 161541 )
			|| name == StringTableLoader.GetString( 158815 ) )
		{
			return new SecureRecordBase.DataColumn( (SecureRecordBase.NamedSource)ClauseContext, name, index, SqlDbType.VarChar, false, 24 );
		}
		if ( name == StringTableLoader.GetString( 90798 )
			|| name == StringTableLoader.GetString( 138254 )
			|| name == StringTableLoader.GetString( 158829 ) )
		{
			// SmallInt columns: both entity types and one more. Load reads these with
			// ToInt16Value.
			return new SecureRecordBase.DataColumn( (SecureRecordBase.NamedSource)ClauseContext, name, index, SqlDbType.SmallInt, false, -1 );
		}
		if ( name == StringTableLoader.GetString( 98793 ) )
		{
			// The only nullable column, VarChar(255).
			return new SecureRecordBase.DataColumn( (SecureRecordBase.NamedSource)ClauseContext, name, index, SqlDbType.VarChar, true, 255 );
		}

		// Any name not handled above throws, so a column added to ResolveColumnName needs a case
		// here as well.
		throw new NotImplementedException( string.Format( StringTableLoader.GetString( 43183 ), name ) );
	}

	/// <summary>
	/// Resolves the column binding for the specified field.
	/// </summary>
	/// <param name="field">The field.</param>
	/// <param name="scope">The scope.</param>
	/// <returns>The binding.</returns>
	internal override SecureRecordBase.ColumnBinding ResolveFieldType( MxFieldSchema field, IScope scope )
	{
		SecureRecordBase.ColumnBinding result;

		if ( field.Code.Equals( (object)StringTableLoader.GetString( 16879 ) ) )
		{
			result = this.BuildEntityKeyRange<LinkKey>( (KeySchema)(object)field, StringTableLoader.GetString( 136075 ), StringTableLoader.GetString( 136083 ) );
		}
		else if ( field.Code.Equals( (object)StringTableLoader.GetString( 63570 ) ) )
		{
			result = BuildSourceClause( (MutableSchema)(object)field );
		}
		else if ( field.Code.Equals( (object)StringTableLoader.GetString( 63578 ) ) )
		{
			result = BuildTargetClause( (MutableSchema)(object)field );
		}
		else if ( field.Code.Equals( (object)StringTableLoader.GetString( 16462 ) ) )
		{
			// Fields with this code get no binding.
			result = null;
		}
		else
		{
			result = base.ResolveFieldType( field, scope );
		}

		return result;
	}

	/// <summary>
	/// Builds the binding for the left side of the link.
	/// </summary>
	/// <param name="field">The field.</param>
	/// <returns>The binding.</returns>
	protected SecureRecordBase.ColumnBinding BuildSourceClause( MutableSchema field )
	{
		// Left side: type, id and number columns, the same three columns Load filters on.
		return CreateAliasedKey( field.Code.ID, StringTableLoader.GetString( 158829 ), StringTableLoader.GetString( 158815 ), StringTableLoader.GetString( 158820 ) );
	}

	/// <summary>
	/// Builds the binding for the right side of the link.
	/// </summary>
	/// <param name="field">The field.</param>
	/// <returns>The binding.</returns>
	protected SecureRecordBase.ColumnBinding BuildTargetClause( MutableSchema field )
	{
		return CreateAliasedKey( field.Code.ID, StringTableLoader.GetString( 138254 ), StringTableLoader.GetString( 161541 ), StringTableLoader.GetString( 161538 ) );
	}

	/// <summary>
	/// Creates the mapping of an entity key onto the right side columns.
	/// </summary>
	/// <param name="builder">The clause builder.</param>
	/// <param name="keySchema">The entity key schema.</param>
	/// <param name="alias">The aliased name.</param>
	/// <returns>The mapping.</returns>
	internal SqlClauseBuilder.EntityKeyFieldMapping CreateFieldDefinition( SqlClauseBuilder builder, MxEntityKeySchema keySchema, SecureRecordBase.TypedAliasedName alias )
	{
		// The right side is mapped as type, id and number, in the same order BuildTargetClause
		// uses.
		SqlClauseBuilder.EntityKeyFieldMapping mapping = new SqlClauseBuilder.EntityKeyFieldMapping(
			(MxFieldSchema)keySchema,
			GetOrAddField( StringTableLoader.GetString( 138254 ), true ),
			GetOrAddField( StringTableLoader.GetString( 161541 ), true ),
			GetOrAddField( StringTableLoader.GetString( 161538 ), true ) );
		mapping.Remap( builder, alias, null );
		return mapping;
	}
}
