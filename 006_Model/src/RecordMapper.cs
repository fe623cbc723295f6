/*
 * Maps data rows onto custom objects and back. ReadObject creates an object from the schema; when
 * Scope is set, each field binding in Fields copies its value out of the row, otherwise only the
 * key is read from the first two columns. CollectFieldValues goes the other way, letting each
 * binding write the object's property value into a row array at the binding's own indexes.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Valraria.Model;
using Valraria.Model.Security;

#region RecordMapper

internal class RecordMapper : AccessBase
{
	protected CustomSchema Schema;
	protected IScope Scope;
	protected List<SecureRecordBase.ColumnBinding> Fields;
	public RecordMapper( IAccessContext c ) : base( c )
	{
		Schema = ModelHelpers.GetSchema<CustomSchema>( c );
	}

	/// <summary>
	/// Returns false only in the keyless path, when the key cannot be assigned or ends up without a
	/// value; with a scope, fields are bound and the result is always true.
	/// </summary>
	public bool TryReadRecord( ICustomObject misc, IDataRecord reader, IScope scope )
	{
		if( scope != null )
			BindFieldValues( ( i => reader[ i ] ), scope, misc );
		else
			if( !TryAssignKey( ( i => reader[ i ] ), misc.Key ) ) return false;

		return true;
	}
	/// <summary>
	/// Returns null instead of a half-filled object when the key in columns 0 and 1 is rejected.
	/// </summary>
	public CustomObject ReadObject( IDataRecord r )
	{
		CustomObject misc = Schema.CreateObject<CustomObject>();

		if( Scope != null )
		{
			BindFieldValues( ( i => r[ i ] ), Scope, misc );
		}
		else
			if( !TryAssignKey( ( i => r[ i ] ), misc.Key ) ) return null;

		return misc;
	}
	/// <summary>
	/// Column 0 is read as a string and column 1 as an int.
	/// </summary>
	public bool TryAssignKey( Func<int, object> value, CustomKey key )
	{
		string table = SecureRecordBase.DataColumn.ToStringValue( value( 0 ), null );
		int id = SecureRecordBase.DataColumn.ToInt32Value( value( 1 ), null );

		if( !key.Assign( table, id ) ) return false;

		return key.HasValue;
	}
	public void BindFieldValues( Func<int, object> value, IScope scope, ICustomObject misc )
	{
		foreach( var field in Fields )
			field.ReadInto( value, misc[ field.ID ] );
	}

	public void CollectFieldValues( ICustomObject misc, IScope scope, object[] row )
	{
		Action<int, object> set = ( ( i, v ) => row[ i ] = v );
		foreach( var field in Fields )
			field.WriteFrom( set, ( ( IMultiValue ) misc ).Property<IValue>( field.ID ) );
	}

	public void SetSecurity( ISecContext ctx ) { }
}
#endregion
