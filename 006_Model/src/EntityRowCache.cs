using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Valraria.Model;

#region EntityRowCache

/// <summary>
/// 	Stores lists of links.
/// </summary>
internal class EntityRowCache : AccessFilter
{
	/// <summary>
	/// Stays unset until Load or ApplyKey runs; SetLeftValue, SetRightValue and SetTypeValue stamp
	/// new rows with it, so a row made before then takes whatever this holds.
	/// </summary>
	private MxEntityKey m_leftKey;

	/// <summary>
	/// Keyed by the code from LinkAccess.LinkRecord.Combine of link type and right entity type.
	/// Null until the first AddRowSet, and HasData reads that null as "no data".
	/// </summary>
	protected Dictionary<int, EntityRowCache.RowSet> rowSets;

	private Func<LinkAccess> m_creator;

	protected LinkAccess crudTable;

	/// <summary>
	/// 	Gets or sets the key used to identify the left entity in queries.
	/// </summary>
	public MxEntityKey Key
	{
		get { return m_leftKey; }
		internal set { m_leftKey = value; }
	}

	/// <summary>
	/// The row set code for link type 27, built with the same Combine call that Load uses on each
	/// row it reads, so loaded type 27 rows land in this set.
	/// </summary>
	private int m_typeRowSetCode = LinkAccess.LinkRecord.Combine( 27, 1 );

	/// <summary>
	/// 	Initializes a new instance of the <see cref="EntityRowCache"/> class.
	/// </summary>
	/// <param name="context">The context that will be used.</param>
	public EntityRowCache( IAccessContext context )
		: base( context )
	{
	}

	/// <summary>
	/// 	Copies the internal function into a clean new object.
	/// 	Used for cloning.
	/// </summary>
	/// <param name="cloneTo">The object that the information will be cloned to.</param>
	public override void MergeInto( AccessFilter cloneTo )
	{
		// The cast gives null for any other type, and the loop below would then throw; only an
		// EntityRowCache can be passed in.
		EntityRowCache clone = cloneTo as EntityRowCache;

		// Now only clone if HasData
		if ( this.HasData )
		{
			// Each row is copied through CloneRows, so edits on the clone do not reach this
			// instance's rows. That keeps the two apart when one is later passed as the original
			// to SaveChanges.
			clone.rowSets = new Dictionary<int, EntityRowCache.RowSet>( 2 );

			foreach ( KeyValuePair<int, EntityRowCache.RowSet> current in this.rowSets )
			{
				// Create a new EntityRowCache.RowSet
				var newRowList = current.Value.CloneRows();

				// Add this new RowSet to the dictionary
				clone.rowSets.Add( current.Key, newRowList );
			}
		}
	}

	/// <summary>
	/// 	Clears any existing Link data.
	/// </summary>
	public override void Clear()
	{
		// Reading Crud runs the Creator factory on first use, so Creator must be set before Clear
		// is called.
		this.Crud.Clear();

		// Only clear if the Dictionary has been initialized
		if ( this.rowSets != null )
		{
			foreach ( KeyValuePair<int, EntityRowCache.RowSet> current in this.rowSets )
			{
				// The row sets stay registered after this; only their contents go, so later loads
				// still find every code.
				current.Value.Clear2();
			}
		}
	}

	/// <summary>
	/// 	Sets the left side for links created.
	/// </summary>
	/// <param name="key">The entity key for the left side.</param>
	public void ApplyKey( MxEntityKey key )
	{
		// Only set the Left values when the dictionary has data
		if ( this.rowSets != null )
		{
			// Change the Left side of each LinkRecord
			foreach ( KeyValuePair<int, EntityRowCache.RowSet> current in this.rowSets )
			{
				// Ignore possible NULL rowList
				if ( current.Value != null )
				{
					// The left key is written over every cached row, including rows already
					// loaded, so SaveChanges will then see them as changed.
					foreach ( LinkAccess.LinkRecord row in current.Value.Rows )
					{
						row.LeftId = key.Id;
						row.LeftNumber = key.Number;
						row.LeftEntityType = (int)key.EntityType;
					}
				}
			}
		}

		this.Key = key;
	}

	/// <summary>
	/// 	Retrieves the links for a specific entity.
	/// </summary>
	/// <param name="connection">The connection.</param>
	/// <param name="transaction">The transaction.</param>
	/// <param name="entityKey">The entity key.</param>
	/// <returns>
	/// 	True if the links were retrieved successfully.
	/// </returns>
	public bool Load( SqlConnection connection, SqlTransaction transaction, MxEntityKey entityKey )
	{
		// The command text starts empty; the Crud calls below fill and run it.
		using ( SqlCommand cmd = new SqlCommand( "", connection, transaction ) )
		{
			this.Crud.UseCommand( cmd );

			// The filter takes field names and values in pairs: left id, left number, then left
			// entity type as an int.
			string query = String.Format( StringTableLoader.GetString( 138268 ),
				 this.Crud.FindOrAddField( StringTableLoader.GetString( 158815 ) ).Name, entityKey.Id,
				 this.Crud.FindOrAddField( StringTableLoader.GetString( 158820 ) ).Name, entityKey.Number,
				 this.Crud.FindOrAddField( StringTableLoader.GetString( 158829 ) ).Name, (int)entityKey.EntityType );

			// Loaded rows are added to whatever the sets already hold, so calling Load twice
			// without Clear doubles them.
			foreach ( LinkAccess.LinkRecord l in this.Crud.ReadLinks( query, null ) )
			{
				// Get the row set code for the row
				short type = SecureRecordBase.DataColumn.ToInt16Value( l.Type, (short)0 );
				short rightType = SecureRecordBase.DataColumn.ToInt16Value( l.RightEntityType, (short)0 );
				// Null or unreadable type columns fall back to 0 before they are combined.
				int code = LinkAccess.LinkRecord.Combine( type, rightType );

				EntityRowCache.RowSet rowList;

				// Successfully get the row list, then add the row
				if ( this.rowSets.TryGetValue( code, out rowList ) )
				{
					// Rows whose code has no registered set are dropped. Only codes added through
					// AddRowSet beforehand are kept, and if no set was ever added the dictionary
					// is null here.
					rowList.Rows.Add( l );
				}
			}
		}
		// Store the entity key
		this.Key = entityKey;

		// Always true; a failed read throws rather than returning false.
		return true;
	}

	/// <summary>
	/// 	Updates the database with the changes that have been made.
	/// </summary>
	/// <param name="transaction">The transaction to use for updates and deletions.</param>
	/// <param name="original">The original cache.</param>
	/// <returns>
	/// 	True if any changes were made.
	/// </returns>
	public bool SaveChanges( SqlTransaction transaction, EntityRowCache original )
	{
		bool result = false;

		// The command joins the caller's transaction, so all deletes, updates and inserts commit
		// or roll back together.
		using ( SqlCommand cmd = new SqlCommand( "", transaction.Connection, transaction ) )
		{
			this.Crud.UseCommand( cmd );

			// Compare and add/delete/update changed rows
			List<LinkAccess.LinkRecord> added = null;
			List<LinkAccess.LinkRecord> updated = null;
			List<LinkAccess.LinkRecord> deleted = null;
			// Rows are matched on RecordId and then compared with Equals to tell updated from
			// unchanged. A null original sends every current row to the added list.
			AccessFilter.MergeSetsWith<int, EntityRowCache.RowSet, LinkAccess.LinkRecord>(
				ref added,
				ref updated,
				ref deleted,
				this.rowSets,
				(original == null) ? null : original.rowSets,
				( a, b ) => a.RecordId == b.RecordId,
				( a, b ) => a.Equals( (object)b ) );

			// The order is deletes, then updates, then inserts, and each group first prepares its
			// own command on Crud.
			if ( deleted != null )
			{
				this.Crud.BuildLookupCommand();
				foreach ( LinkAccess.LinkRecord t in deleted )
				{
					this.Crud.DeleteLink( t );
				}
				result = true;
			}
			if ( updated != null )
			{
				this.Crud.BuildAliasedSelectCommand();
				foreach ( LinkAccess.LinkRecord t2 in updated )
				{
					this.Crud.SaveLink( t2 );
				}
				result = true;
			}
			if ( added != null )
			{
				this.Crud.BuildSelectCommand();

				foreach ( LinkAccess.LinkRecord t3 in added )
				{
					this.Crud.InsertLink( t3, transaction );
				}
				result = true;
			}
		}
		// False when all three lists are still null, meaning nothing was written.
		return result;
	}

	/// <summary>
	/// 	Gets a value indicating whether the current instance has data.
	/// </summary>
	/// <value>
	/// 	<c>true</c> if the current instance has any data; otherwise, <c>false</c>.
	/// </value>
	public bool HasData
	{
		get
		{
			return this.rowSets != null;
		}
	}

	/// <summary>
	/// 	Generic method that checks the incoming field and type.
	/// 	If the row set for the code doesn't exist it creates one.
	/// </summary>
	/// <param name="rowListCode">The code for the row list to associate with.</param>
	/// <param name="key">The field to add to the collection.</param>
	public void AddRowSet( int rowListCode, MxFieldSchema key )
	{
		// If the dictionary has never been created, create a new one now
		if ( this.rowSets == null )
		{
			// Codes that already exist are kept, so the field passed with a repeated code is
			// ignored.
			this.rowSets = new Dictionary<int, RowSet>( 3 );
		}

		// If the dictionary already has the code, bail now
		if ( this.rowSets.ContainsKey( rowListCode ) )
		{
			return;
		}

		this.rowSets.Add( rowListCode, CreateRowSet( rowListCode, key ) );
	}

	/// <summary>
	/// 	Makes the row list.
	/// </summary>
	/// <param name="rowListCode">Code of the row list.</param>
	/// <param name="key">The key.</param>
	/// <returns>A RowSet</returns>
	internal RowSet CreateRowSet( int rowListCode, MxFieldSchema key )
	{
		// The code and field are not used here; every set starts empty.
		return new RowSet();
	}

	/// <summary>
	/// 	Adds the specified field to the link list with code value 1.
	/// </summary>
	/// <param name="key">The field to add to the collection.</param>
	public void AddLeftField( MxFieldSchema key )
	{
		AddRowSet( 1, key );
	}

	/// <summary>
	/// 	Gets the value of the field provided from the link list with code value 1.
	/// </summary>
	/// <param name="key">The field to search for.</param>
	/// <returns>
	/// 	The value requested or, if the value is not found, the null value.
	/// </returns>
	public object GetLeftValue( int key )
	{
		EntityRowCache.RowSet rowList;

		// Throws if no row set was ever added, because rowSets is still null then.
		if ( !this.rowSets.TryGetValue( 1, out rowList ) )
		{
			return SecureRecordBase.DbNullValue;
		}

		if ( rowList.Rows.Count == 0 )
		{
			return SecureRecordBase.DbNullValue;
		}

		// Only the first row is read; any other rows in the set are ignored.
		return rowList.Rows[ 0 ][ key ];
	}

	/// <summary>
	/// 	Sets the field provided in the link list with code value 1.
	/// 	If the list has no row yet, one is created; a null value empties the list.
	/// </summary>
	/// <param name="key">The key to set within the dataset.</param>
	/// <param name="value">The value to set for the field.</param>
	public void SetLeftValue( int key, object value )
	{
		if ( SecureRecordBase.IsNullValue( value ) )
		{
			// This empties the whole set of all its rows, not just this field. The set itself
			// stays registered for later calls for code 1.
			EntityRowCache.RowSet rowList;
			if ( this.rowSets.TryGetValue( 1, out rowList ) )
			{
				rowList.Rows.Clear();
			}
		}
		else
		{
			EntityRowCache.RowSet rowList;
			this.rowSets.TryGetValue( 1, out rowList );

			// Code 1 must have been added first; if it was never added, rowList is null
			// here and this throws.
			if ( rowList.Rows.Count == 0 )
			{
				// The new row uses the current Key as its left side with link type 0.
				rowList.Rows.Add( LinkAccess.CreateSingleLink( this.Key, 0 ) );
			}

			rowList.Rows[ 0 ][ key ] = value;
		}
	}

	/// <summary>
	/// 	Adds the specified field to the link list with code value 2.
	/// </summary>
	/// <param name="key">The field to add to the collection.</param>
	public void AddRightField( MxFieldSchema key )
	{
		AddRowSet( 2, key );
	}

	/// <summary>
	/// 	Gets the value of the field provided from the link list with code value 2.
	/// </summary>
	/// <param name="key">The field to search for.</param>
	/// <returns>
	/// 	The value requested or, if the value is not found, the null value.
	/// </returns>
	public object GetRightValue( int key )
	{
		EntityRowCache.RowSet rowList;

		if ( !this.rowSets.TryGetValue( 2, out rowList ) )
		{
			return SecureRecordBase.DbNullValue;
		}

		if ( rowList.Rows.Count == 0 )
		{
			return SecureRecordBase.DbNullValue;
		}

		return rowList.Rows[ 0 ][ key ];
	}

	/// <summary>
	/// 	Sets the field provided in the link list with code value 2.
	/// 	If the list has no row yet, one is created; a null value empties the list.
	/// </summary>
	/// <param name="key">The key to set within the dataset.</param>
	/// <param name="value">The value to set for the field.</param>
	public void SetRightValue( int key, object value )
	{
		if ( SecureRecordBase.IsNullValue( value ) )
		{
			// This empties the whole code 2 set of every row in it.
			EntityRowCache.RowSet rowList;
			if ( this.rowSets.TryGetValue( 2, out rowList ) )
			{
				rowList.Rows.Clear();
			}
		}
		else
		{
			EntityRowCache.RowSet rowList;
			this.rowSets.TryGetValue( 2, out rowList );

			// Code 2 must have been added first; otherwise rowList is null here.
			if ( rowList.Rows.Count == 0 )
			{
				rowList.Rows.Add( LinkAccess.CreateSingleLink( this.Key, 0 ) );
			}

			rowList.Rows[ 0 ][ key ] = value;
		}
	}

	/// <summary>
	/// 	Adds the specified field to the link list for type 27.
	/// </summary>
	/// <param name="key">The field to add to the collection.</param>
	public void AddTypeField( MxFieldSchema key )
	{
		AddRowSet( m_typeRowSetCode, key );
	}

	/// <summary>
	/// 	Gets the value of the field provided from the link list for type 27.
	/// </summary>
	/// <param name="key">The field to search for.</param>
	/// <returns>
	/// 	The value requested or, if the value is not found, the null value.
	/// </returns>
	public object GetTypeValue( int key )
	{
		EntityRowCache.RowSet rowList;

		if ( !this.rowSets.TryGetValue( m_typeRowSetCode, out rowList ) )
		{
			return SecureRecordBase.DbNullValue;
		}

		if ( rowList.Rows.Count == 0 )
		{
			return SecureRecordBase.DbNullValue;
		}

		return rowList.Rows[ 0 ][ key ];
	}

	/// <summary>
	/// 	Sets the field provided in the link list for type 27.
	/// 	If the list has no row yet, one is created; a null value empties the list.
	/// </summary>
	/// <param name="key">The key to set within the dataset.</param>
	/// <param name="value">The value to set for the field.</param>
	public void SetTypeValue( int key, object value )
	{
		if ( SecureRecordBase.IsNullValue( value ) )
		{
			EntityRowCache.RowSet rowList;
			if ( this.rowSets.TryGetValue( m_typeRowSetCode, out rowList ) )
			{
				rowList.Rows.Clear();
			}
		}
		else
		{
			EntityRowCache.RowSet rowList;
			this.rowSets.TryGetValue( m_typeRowSetCode, out rowList );

			if ( rowList.Rows.Count == 0 )
			{
				// Here the new row uses type 27, unlike the left and right sets, which use 0.
				rowList.Rows.Add( LinkAccess.CreateSingleLink( this.Key, 27 ) );
			}

			rowList.Rows[ 0 ][ key ] = value;
		}
	}

	/// <summary>
	/// 	Gets or sets the factory that creates the link access object.
	/// </summary>
	public Func<LinkAccess> Creator
	{
		get { return m_creator; }
		set { m_creator = value; }
	}

	/// <summary>
	/// 	Gets the link access object, creating it on first use.
	/// </summary>
	internal LinkAccess Crud
	{
		get
		{
			if ( crudTable == null )
			{
				// Throws if Creator was never set. The result is cached, so changing Creator later
				// has no effect.
				crudTable = Creator();
			}
			return crudTable;
		}
	}

	/// <summary>
	/// 	A list of link records.
	/// </summary>
	internal class RowSet : AccessFilter.RowSet<LinkAccess.LinkRecord>
	{
		public RowSet()
			: base( 16 )
		{
		}

		public RowSet( IEnumerable<LinkAccess.LinkRecord> rows )
			: base( rows )
		{
		}

		/// <summary>
		/// 	Creates a copy holding duplicates of each row.
		/// </summary>
		/// <returns>A RowSet</returns>
		public EntityRowCache.RowSet CloneRows()
		{
			// Each row is copied with Duplicate, so changes to the copy stay out of this set.
			return new EntityRowCache.RowSet( Enumerable.Select<LinkAccess.LinkRecord, LinkAccess.LinkRecord>( this.Rows, row => row.Duplicate() ) );
		}
	}
}

#endregion EntityRowCache
