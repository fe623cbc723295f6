/*
 * Holds one custom record's base-table row and its user-defined field rows, loads them inside a
 * SQL transaction, tracks edits against a snapshot and writes them back. LoadFields decides from a
 * scope which parts exist: each UDF field gets a FieldRowSet keyed by its type id, and any other
 * schema field makes the ValueSet. TryLoadByKey fills these parts, SnapshotData copies them as the
 * baseline, WriteFieldValues puts object values into them, and SaveRecord inserts or updates the
 * row and passes UDF row differences to SaveUdfChanges. The access properties read security values
 * from the loaded row for the security handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;

using Valraria.Model;
using Valraria.Model.Security;
using Valraria.Model.Query;

using DataColumn = SecureRecordBase.DataColumn;

#region Security definition

/// <summary>
/// Security and user-defined field descriptor of a custom record.
/// </summary>
internal class UdfObjectDescriptor : ISecDescriptor2LvlAppl, ISecDescriptor2Lvl, ISecDataDescriptor, ISecDescriptor
{
	private IAccessContext m_Context;
	private CustomSchema m_Schema;
	private CustomKey m_Key;

	/// <summary>
	/// Created on first use by UdfCrud from udfCrudFactory, then shared by loading and saving.
	/// </summary>
	protected ClientCodeTable udfCrudService;
	protected Func<ClientCodeTable> udfCrudFactory;

	/// <summary>
	/// One row set per UDF type id; stays null until LoadFields meets a UDF field, so HasUdfData is
	/// false until then.
	/// </summary>
	protected Dictionary<int, FieldRowSet> udfFields;
	/// <summary>
	/// Baseline copy made by SnapshotData; SaveUdfChanges compares it with udfFields to find added,
	/// updated and deleted rows.
	/// </summary>
	protected Dictionary<int, FieldRowSet> savedUdfFields;

	public QueryFieldBuilder DataAccess;

	protected ValueSets.ValueSet data;
	/// <summary>
	/// While originalData is null, SaveRecord treats the row as new and inserts it instead of
	/// comparing for an update.
	/// </summary>
	protected ValueSets.ValueSet originalData;

	public IAccessContext Context { get { return m_Context; } protected set { m_Context = value; } }
	public CustomSchema Schema { get { return m_Schema; } protected set { m_Schema = value; } }
	public CustomKey Key { get { return m_Key; } protected set { m_Key = value; } }

	public bool HasData { get { return data != null; } }
	public bool HasUdfData { get { return udfFields != null; } }

	/// <summary>
	/// The query builder is obtained at once, while the UDF table service is only created later
	/// through UdfCrud.
	/// </summary>
	public UdfObjectDescriptor( CustomSchema schema, Func<QueryFieldBuilder> conn, Func<ClientCodeTable> u )
	{
		Context = schema.AContext;
		Schema = schema;
		DataAccess = conn();
		udfCrudFactory = u;
	}
	public void SetKey( CustomKey key )
	{
		Key = key;
	}
	public void EnsureData()
	{
		if( data == null )
			data = new ValueSets.ValueSet();
	}
	///<summary>Snapshots the current data.</summary>
	public void SnapshotData()
	{
		// Each row set is cloned separately so later edits to udfFields leave the baseline
		// untouched; calling this after loading is what lets SaveRecord update rather than insert.
		if( HasData ) originalData = data.Clone();
		if( HasUdfData )
		{
			savedUdfFields = new Dictionary<int, FieldRowSet>();
			foreach( var kv in udfFields )
			{
				var pre = kv.Value.Clone();
				savedUdfFields.Add( kv.Key, pre );
			}
		}
	}
	public void LoadFields( ICustomObject c, IScope scope, bool read = true )
	{
		// The key name and names unknown to the schema are skipped. Adding a second field with the
		// same UDF type id throws, because Dictionary.Add rejects duplicate keys.
		foreach( var pName in scope.GetScope() )
		{
			if( ModelHelpers.CaselessSysEqual( pName, StringTableLoader.GetString( 16879 ) ) ) continue;
			var field = Schema[ pName ];
			if( field == null ) continue;
			if( field.Code is UdfFieldCode )
			{
				if( udfFields == null )
					udfFields = new Dictionary<int, FieldRowSet>( 32 );

				var d = FieldRowSet.FromSchema( field );

				udfFields.Add( ( ( UdfFieldCode ) field.Code ).TypeId, d );
				continue;
			}
			else if( data == null )
				data = new ValueSets.ValueSet();
		}
	}
	/// <summary>
	/// Fails with AccessSqlException when no key id is found or when either allocated id is 0. On
	/// success, data is rebuilt with default column values: empty strings, zeros, the current time
	/// for both timestamps and the current user for both user columns. originalData stays
	/// untouched, so a later SaveRecord without a snapshot inserts this row.
	/// </summary>
	public void CreateNewRecord( SqlTransaction transaction )
	{
		DateTime now = ( ( DateTimeSchema ) Schema[ StringTableLoader.GetString( 17713 ) ] ).DateTimeContext.Now;
		string keyId = AccessBase.FindFirstMatching( transaction, StringTableLoader.GetString( 17150 ), StringTableLoader.GetString( 98385 ) );
		int keyNumber = 1;
		if( keyId == null )
			throw new AccessSqlException( ErrorCode.AccessInvalidNewMaxId, Schema[ StringTableLoader.GetString( 16879 ) ].ValrariaType );

		long machineId, sequenceId;
		AccessBase.AllocateDefaultIdRange( transaction, 99, out machineId, out sequenceId );
		if( machineId == 0L || sequenceId == 0L )
			throw new AccessSqlException( ErrorCode.AccessInvalidNewMachSeqId, Schema[ StringTableLoader.GetString( 16879 ) ].ValrariaType );

		data = new ValueSets.ValueSet();
		DataAccess.OnBeforeBuild( true );
		// FindOrAddField supplies each column's index, and the lambda stores the value at that
		// index in data.
		Action<int, object> setData = ( ( i, v ) => data[ i ] = v );
		DataColumn.SetLongColumn( machineId, DataAccess.FindOrAddField( StringTableLoader.GetString( 41054 ) ), setData );
		DataColumn.SetLongColumn( sequenceId, DataAccess.FindOrAddField( StringTableLoader.GetString( 46814 ) ), setData );
		DataColumn.SetStringColumn( keyId, DataAccess.FindOrAddField( StringTableLoader.GetString( 128409 ) ), setData );
		DataColumn.SetIntColumn( keyNumber, DataAccess.FindOrAddField( StringTableLoader.GetString( 128419 ) ), setData );
		DataColumn.SetStringColumn( string.Empty, DataAccess.FindOrAddField( StringTableLoader.GetString( 52229 ) ), setData );
		DataColumn.SetStringColumn( string.Empty, DataAccess.FindOrAddField( StringTableLoader.GetString( 8277 ) ), setData );
		DataColumn.SetStringColumn( string.Empty, DataAccess.FindOrAddField( StringTableLoader.GetString( 8275 ) ), setData );
		DataColumn.SetStringColumn( string.Empty, DataAccess.FindOrAddField( StringTableLoader.GetString( 8281 ) ), setData );
		DataColumn.SetStringColumn( string.Empty, DataAccess.FindOrAddField( StringTableLoader.GetString( 8295 ) ), setData );
		DataColumn.SetIntColumn( 0, DataAccess.FindOrAddField( StringTableLoader.GetString( 128329 ) ), setData );
		DataColumn.SetIntColumn( 0, DataAccess.FindOrAddField( StringTableLoader.GetString( 128337 ) ), setData );
		DataColumn.SetIntColumn( 0, DataAccess.FindOrAddField( StringTableLoader.GetString( 128345 ) ), setData );
		DataColumn.SetIntColumn( 0, DataAccess.FindOrAddField( StringTableLoader.GetString( 128353 ) ), setData );
		DataColumn.SetIntColumn( 0, DataAccess.FindOrAddField( StringTableLoader.GetString( 128361 ) ), setData );
		DataColumn.SetIntColumn( 0, DataAccess.FindOrAddField( StringTableLoader.GetString( 128369 ) ), setData );
		DataColumn.SetIntColumn( 0, DataAccess.FindOrAddField( StringTableLoader.GetString( 128377 ) ), setData );
		DataColumn.SetIntColumn( 0, DataAccess.FindOrAddField( StringTableLoader.GetString( 128257 ) ), setData );
		DataColumn.SetIntColumn( 0, DataAccess.FindOrAddField( StringTableLoader.GetString( 128289 ) ), setData );
		DataColumn.SetIntColumn( 0, DataAccess.FindOrAddField( StringTableLoader.GetString( 128299 ) ), setData );
		DataColumn.SetIntColumn( 0, DataAccess.FindOrAddField( StringTableLoader.GetString( 128317 ) ), setData );
		DataColumn.SetIntColumn( 0, DataAccess.FindOrAddField( StringTableLoader.GetString( 128199 ) ), setData );
		DataColumn.SetStringColumn( string.Empty, DataAccess.FindOrAddField( StringTableLoader.GetString( 46756 ) ), setData );
		DataColumn.SetStringColumn( string.Empty, DataAccess.FindOrAddField( StringTableLoader.GetString( 46314 ) ), setData );
		DataColumn.SetIntColumn( 0, DataAccess.FindOrAddField( StringTableLoader.GetString( 49812 ) ), setData );
		DataColumn.SetIntColumn( 0, DataAccess.FindOrAddField( StringTableLoader.GetString( 46305 ) ), setData );
		DataColumn.SetDateTimeColumn( now, DataAccess.FindOrAddField( StringTableLoader.GetString( 46192 ) ), setData );
		DataColumn.SetStringColumn( DataAccess.Context.CurrentUserId, DataAccess.FindOrAddField( StringTableLoader.GetString( 46094 ) ), setData );
		DataColumn.SetStringColumn( DataAccess.Context.CurrentUserId, DataAccess.FindOrAddField( StringTableLoader.GetString( 72709 ) ), setData );
		DataColumn.SetDateTimeColumn( now, DataAccess.FindOrAddField( StringTableLoader.GetString( 46725 ) ), setData );
		// The key is built from the looked-up key id and the fixed number 1.
		Key = Schema[ StringTableLoader.GetString( 16533 ) ].CreateObject<CustomKey>();
		Key.Assign( keyId, keyNumber );
	}
	/// <summary>
	/// The base row is queried only when HasData is true. The method returns false when no row
	/// comes back or when the security handler refuses read access. UDF records are then appended
	/// to their row sets, and the result is true.
	/// </summary>
	public bool TryLoadByKey( SqlTransaction transaction, CustomKey key )
	{
		if( HasData )
		{
			using( var cmd = new SqlCommand( "", transaction.Connection, transaction ) )
			{
				DataAccess.UseCommand( cmd );
				DataAccess.OnBeforeBuild( true );
				cmd.CommandText = string.Format( StringTableLoader.GetString( 98343 ), key.Id, key.Number );

				bool canRead = false;
				using( SqlDataReader r = cmd.ExecuteReader() )
				{
					if( r.HasRows && r.Read() )
					{
						// The row is copied into data before CanRead is called, because the
						// handler receives this descriptor and can read access values such as
						// ApplicationId, FullAccess and ReadAccess from that row.
						r.GetValues( ( object[] ) data );
						canRead = Context.Security.CustomHandler.CanRead( this );
					}
				}
				if( !canRead ) return false;
			}
		}
		if( HasUdfData )
		{
			using( var udfCmd = new SqlCommand( "", transaction.Connection, transaction ) )
			{
				// The filter is formatted from UDF column names, the key's id and number, and
				// every type id in udfFields joined by a separator.
				string filter = string.Format( StringTableLoader.GetString( 98996 ),
					UdfCrud.FindOrAddField( StringTableLoader.GetString( 36249 ) ).Name, key.Id,
					UdfCrud.FindOrAddField( StringTableLoader.GetString( 36259 ) ).Name, key.Number,
					UdfCrud.FindOrAddField( StringTableLoader.GetString( 47860 ) ).Name,
					string.Join( StringTableLoader.GetString( 29850 ), udfFields.Select( kv => kv.Key ) ) );
				string order = string.Format( StringTableLoader.GetString( 98911 ),
					UdfCrud.FindOrAddField( StringTableLoader.GetString( 47860 ) ).Name,
					UdfCrud.FindOrAddField( StringTableLoader.GetString( 98920 ) ).Name );
				UdfCrud.UseCommand( udfCmd );

				// Records arrive sorted by the order built above, so the dictionary is consulted
				// only when the type id changes; records with type ids 3, 3, 5 cause lookups for
				// the first 3 and for 5 only.
				int typeId = 0;
				FieldRowSet rows = null;
				foreach( ClientCodeTable.ClientCodeRecord record in UdfCrud.ReadRecords( filter, order ) )
				{
					if( typeId != ( int ) record.TypeId )
					{
						typeId = ( int ) record.TypeId;
						rows = udfFields[ typeId ];
					}
					rows.Entries.Add( record );
				}
			}
		}
		return true;
	}
	/// <summary>
	/// An unknown property name throws InvalidOperationException, and properties without a binding
	/// are skipped. UDF values go through FieldRowSet.SetValue together with the current Key, and
	/// other values go into data by column index. The result is always true.
	/// </summary>
	public bool WriteFieldValues( ICustomObject c, IScope scope, SqlTransaction transaction )
	{
		foreach( var property in scope.GetScope() )
		{
			MxFieldSchema f = m_Schema[ property ];
			if( f == null )
				throw new InvalidOperationException( StringTableLoader.GetString( 9074 ) );

			// Skip key fields
			if( f.Code.Equals( StringTableLoader.GetString( 16879 ) ) ) continue;

			SecureRecordBase.ColumnBinding binding;
			if( f.Code is UdfFieldCode )
			{
				binding = UdfCrud.ResolveFieldType( f, scope.GetPropertyScope( property ) );
				if( binding == null ) continue;

				int typeId = ( ( UdfFieldCode ) f.Code ).TypeId;
				FieldRowSet udfField;
				udfFields.TryGetValue( typeId, out udfField );
				binding.WriteFrom( ( i, v ) => udfField.SetValue( Key, i, v ), c[ binding.ID ] );
				continue;
			}

			binding = DataAccess.ResolveFieldType( f, scope.GetPropertyScope( property ) );
			if( binding == null ) continue;

			binding.WriteFrom( ( i, v ) => data[ i ] = v, c[ binding.ID ] );
		}
		return true;
	}
	/// <summary>
	/// When data exists without a snapshot, the row is inserted with one extra column added to the
	/// list. UDF changes are saved whenever UDF data is loaded, but the base row is updated only
	/// when skipUpdate is false and something changed. For example, with skipUpdate false and a
	/// snapshot, editing only a UDF row still updates the base row's modification time and user.
	/// </summary>
	public bool SaveRecord( SqlTransaction transaction, bool skipUpdate = true )
	{
		bool changed = false;
		if( HasData )
		{
			using( var cmd = new SqlCommand( "", transaction.Connection, transaction ) )
			{
				if( originalData == null )
				{
					DataAccess.UseCommand( cmd );
					var columns = new List<DataColumn>();
					var sql = new StringBuilder( 1024 );
					columns.Add( DataAccess.FindOrAddField( StringTableLoader.GetString( 46830 ) ) );
					DataAccess.AppendColumnsAndValues( sql, ( object[] ) data, columns );
					cmd.CommandText = sql.ToString();
					Convert.ToInt32( cmd.ExecuteScalar() );
				}
			}
		}
		if( HasUdfData )
			changed |= SaveUdfChanges( transaction );

		// Data can only count as changed against a snapshot; a freshly inserted row without one is
		// not compared.
		changed |= HasData && originalData != null && !data.Equals( originalData );

		if( !skipUpdate && changed )
		{
			using( var cmd = new SqlCommand( "", transaction.Connection, transaction ) )
			{
				DataAccess.UseCommand( cmd );
				var sql = new StringBuilder( 1024 );
				if( data == null )
					data = new ValueSets.ValueSet();
				if( originalData == null )
					originalData = new ValueSets.ValueSet();

				// The modification time and user are written into data before the changed columns
				// are computed, so they are included in the update.
				DataColumn.SetDateTimeColumn( ( ( DateTimeSchema ) Schema[ StringTableLoader.GetString( 17609 ) ] ).DateTimeContext.Now, DataAccess.FindOrAddField( StringTableLoader.GetString( 46725 ) ), ( i, v ) => data[ i ] = v );
				DataColumn.SetStringColumn( DataAccess.Context.CurrentUserId, DataAccess.FindOrAddField( StringTableLoader.GetString( 72709 ) ), ( i, v ) => data[ i ] = v );
				string where = DataAccess.ToSql( new MxEntityKeyClause( StringTableLoader.GetString( 18245 ), ( KeySchema ) Schema[ StringTableLoader.GetString( 16533 ) ], ( MxEntityKey ) Key ) );
				// When no column differs from the baseline, no statement is built or executed.
				if( DataAccess.TryAppendChangedColumns( sql, ( object[] ) data, ( object[] ) originalData, null ) )
				{
					DataAccess.AppendTableHeader( sql );
					DataAccess.AppendBlock2( sql, where );
					cmd.CommandText = sql.ToString();
					cmd.ExecuteNonQuery();
				}
			}
		}
		return true;
	}
	/// <summary>
	/// Each change list stays null when empty. Deletes run first, then updates, then inserts, and
	/// the service's command is prepared once per category before the loop. Returns true if any
	/// category had rows.
	/// </summary>
	protected bool SaveUdfChanges( SqlTransaction transaction )
	{
		bool changed = false;
		using( var cmd = new SqlCommand( "", transaction.Connection, transaction ) )
		{
			UdfCrud.UseCommand( cmd );
			List<ClientCodeTable.ClientCodeRecord> added = null;
			List<ClientCodeTable.ClientCodeRecord> updated = null;
			List<ClientCodeTable.ClientCodeRecord> deleted = null;
			FieldRowSet.ComputeChanges( ref added, ref updated, ref deleted, savedUdfFields, udfFields );
			if( deleted != null )
			{
				udfCrudService.BuildDeleteCommand();
				foreach( var record in deleted )
					UdfCrud.DeleteRecord( record );
				changed = true;
			}
			if( updated != null )
			{
				udfCrudService.BuildUpdateCommand();
				foreach( var record in updated )
					UdfCrud.UpdateRecord( record );
				changed = true;
			}
			if( added != null )
			{
				udfCrudService.BuildSelectCommand();
				foreach( var record in added )
					UdfCrud.InsertRecord( record );
				changed = true;
			}
		}
		return changed;
	}
	public ClientCodeTable UdfCrud
	{
		get
		{
			if( udfCrudService == null )
				udfCrudService = udfCrudFactory();
			return udfCrudService;
		}
	}
	public string ApplicationId
	{
		get
		{
			// Null without a loaded row, like FullAccess and ReadAccess below.
			if( data == null ) return null;
			return DataColumn.ToStringOrDefault( data.AppId, null );
		}
	}
	public string FullAccess
	{
		get
		{
			if( data == null ) return null;
			// A missing or zero Private flag reads as 0 and yields the fixed table string; any
			// other value yields the owner id.
			if( DataColumn.ToInt16Value( data.Private, ( short ) 0 ) == 0 )
				return StringTableLoader.GetString( 61837 );
			return DataColumn.ToStringOrDefault( data.Owner_Id, null );
		}
	}
	public string ReadAccess
	{
		get
		{
			if( data == null ) return null;
			// Follows the same rule as FullAccess, using ReadPriv and ReadOnlyId.
			if( DataColumn.ToInt16Value( data.ReadPriv, ( short ) 0 ) == 0 )
				return StringTableLoader.GetString( 61837 );
			return DataColumn.ToStringOrDefault( data.ReadOnlyId, null );
		}
	}
}
#endregion
