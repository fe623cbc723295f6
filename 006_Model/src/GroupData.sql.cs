/*
 * Maps rows of one table to RecordRow objects and runs parameterized commands on the inherited
 * Command. Each Build method resets the parameters, declares a set under string-table keys bound
 * to Columns2 entries, and formats the command text. Insert, Update2 and Delete then only fill
 * values for those keys and execute. The keys match in pairs: Insert fills what BuildSelectQuery
 * declares, Update2 what BuildFilteredQuery declares, and Delete what BuildSelectByIdQuery
 * declares, so each builder runs before its partner. ReadRecords sets its own command text and
 * streams rows.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Generic;
using System.Linq;

internal class RecordDataAccess : ListLookupSchema
{
	public RecordDataAccess( Valraria.Model.IAccessContext context ) : base( context , null , StringTableLoader.GetString( 112923 ) ) {  SearchMode = false ; AddLookupColumns() ;  }

	public void BuildSelectQuery()
	{
		// Columns2 positions 1 to 8 line up with RecordRow slots 1 to 8, so column n and values[n]
		// are the same field. RecordId at position 0 is left out here because Insert reads it back
		// from the command.
		var columnDataMachineId = Columns2[1] ;
		var columnSequenceNumber = Columns2[2] ;
		var columnUserId = Columns2[3] ;
		var columnCustomizationId = Columns2[4] ;
		var columnCreateDate = Columns2[5] ;
		var columnCreatorId = Columns2[6] ;
		var columnLastModifyDate = Columns2[7] ;
		var columnModifiedById = Columns2[8] ;
		ResetCommandParameters() ;
		DeclareParameter( StringTableLoader.GetString( 112934 ) , columnDataMachineId ) ;
		DeclareParameter( StringTableLoader.GetString( 112940 ) , columnSequenceNumber ) ;
		DeclareParameter( StringTableLoader.GetString( 112938 ) , columnUserId ) ;
		DeclareParameter( StringTableLoader.GetString( 112945 ) , columnCustomizationId ) ;
		DeclareParameter( StringTableLoader.GetString( 112953 ) , columnCreateDate ) ;
		DeclareParameter( StringTableLoader.GetString( 112832 ) , columnCreatorId ) ;
		DeclareParameter( StringTableLoader.GetString( 112847 ) , columnLastModifyDate ) ;
		DeclareParameter( StringTableLoader.GetString( 112854 ) , columnModifiedById ) ;
		Command.CommandText = String.Format( StringTableLoader.GetString( 112861 ) , ClauseContext.Name , columnDataMachineId.Name , columnSequenceNumber.Name , columnUserId.Name , columnCustomizationId.Name , columnCreateDate.Name , columnCreatorId.Name , columnLastModifyDate.Name , columnModifiedById.Name ) ;
	}

	public void Insert( RecordRow record , SqlTransaction transaction )
	{
		// The identifiers are allocated inside the caller's transaction, so allocation and insert
		// share one unit of work.
		LoadSequence( record , transaction ) ;
		AddAuditParameters( record , true ) ;
		Command.Transaction = transaction ;
		// ExecuteScalar returns the first column of the first result row, or null when no row
		// comes back, and that value becomes RecordId.
		record.RecordId = Command.ExecuteScalar();
	}

	public IEnumerable<RecordRow> ReadRecords( String filter , String orderBy )
	{
		var sb = new StringBuilder( 512 ) ;
		AppendSelect( sb ) ;
		AppendTableHeader( sb ) ;
		AppendBlock2( sb , filter ) ;
		AppendBlock( sb , orderBy ) ;
		// Only the text is replaced: parameters left by an earlier Build call stay on the command.
		this.Command.CommandText = sb.ToString() ;
		// Because this is an iterator, nothing executes until enumeration starts, and the reader
		// stays open until the loop ends or the enumerator is disposed.
		using (SqlDataReader reader = Command.ExecuteReader())
		{
			if (reader.HasRows)
			{
				while (reader.Read())
				{
					var record = new RecordRow();
					// The implicit conversion passes the row's own array, so fields land directly
					// in slots by ordinal. GetValues copies as many values as the smaller of the
					// array length and the field count, so a query with fewer than nine columns
					// leaves the later slots at DBNull.
					reader.GetValues( record );
					yield return record ;
				}
			}
		}
	}

	public void BuildFilteredQuery()
	{
		var columnRecordId = Columns2[0] ;
		var columnUserId = Columns2[3] ;
		var columnCustomizationId = Columns2[4] ;
		var columnLastModifyDate = Columns2[7] ;
		var columnModifiedById = Columns2[8] ;
		ResetCommandParameters() ;
		DeclareParameter( StringTableLoader.GetString( 114647 ) , columnRecordId ) ;
		DeclareParameter( StringTableLoader.GetString( 112938 ) , columnUserId ) ;
		DeclareParameter( StringTableLoader.GetString( 112945 ) , columnCustomizationId ) ;
		DeclareParameter( StringTableLoader.GetString( 112847 ) , columnLastModifyDate ) ;
		DeclareParameter( StringTableLoader.GetString( 112854 ) , columnModifiedById ) ;
		Command.CommandText = String.Format( StringTableLoader.GetString( 114654 ) , ClauseContext.ToSqlText() , ClauseContext.Alias , columnRecordId.Name , columnUserId.Name , columnCustomizationId.Name , columnLastModifyDate.Name , columnModifiedById.Name ) ;
	}

	public void Update2( RecordRow record )
	{
		AddRecordIdParameter( record ) ;
		// With insertMode false the creator and create date are skipped, which matches the keys
		// BuildFilteredQuery declares.
		AddAuditParameters( record , false ) ;
		// Unlike Insert, this assigns no transaction, so the command runs under whatever
		// Transaction it already holds.
		Command.ExecuteNonQuery();
	}

	public void BuildSelectByIdQuery( )
	{
		var columnRecordId = Columns2[0] ;
		ResetCommandParameters() ;
		DeclareParameter( StringTableLoader.GetString( 114647 ) , columnRecordId ) ;
		Command.CommandText = String.Format( StringTableLoader.GetString( 114480 ) , ClauseContext.ToSqlText() , ClauseContext.Alias , columnRecordId.Name ) ;
	}

	public void Delete( RecordRow record )
	{
		AddRecordIdParameter( record ) ;
		Command.ExecuteNonQuery();
	}

	protected void AddRecordIdParameter( RecordRow record )
	{
		SetParameterValue( StringTableLoader.GetString( 114647 ) , record.RecordId );
	}

	protected void LoadSequence( RecordRow record , SqlTransaction transaction )
	{
		AccessBase.AllocateDefaultIdRange( transaction , 125, out long institutionId, out long sequenceNumber ) ;
		// The allocated pair is stored on the row before it is bound, so after Insert the caller's
		// row carries both values.
		record.DataMachineId = institutionId ;
		record.SequenceNumber = sequenceNumber ;
		SetParameterValue( StringTableLoader.GetString( 112934 ) , record.DataMachineId );
		SetParameterValue( StringTableLoader.GetString( 112940 ) , record.SequenceNumber );
	}

	protected void AddAuditParameters( RecordRow record , Boolean insertMode )
	{
		if (insertMode)
		{
			SetParameterValue( StringTableLoader.GetString( 112832 ) , record.CreatorId );
			SetParameterValue( StringTableLoader.GetString( 112953 ) , record.CreateDate );
		}
		SetParameterValue( StringTableLoader.GetString( 112938 ) , record.UserId );
		SetParameterValue( StringTableLoader.GetString( 112945 ) , record.CustomizationId );
		SetParameterValue( StringTableLoader.GetString( 112847 ) , record.LastModifyDate );
		SetParameterValue( StringTableLoader.GetString( 112854 ) , record.ModifiedById );
	}

	public static RecordRow Create( String userId , Int32 customizationId )
	{
		// User id goes to slot 3 and customization id to slot 4, and every other slot starts as
		// DBNull.
		return new RecordRow( userId , customizationId );
	}

	public class RecordRow
	{
		/// <summary>
		/// Nine slots in column order, from RecordId at 0 to ModifiedById at 8. The public
		/// constructors always create exactly nine.
		/// </summary>
		protected object[] values ;

		public object RecordId { get { return values[0] ; } set { values[0] = value ; } }
		public object DataMachineId { get { return values[1] ; } set { values[1] = value ; } }
		public object SequenceNumber { get { return values[2] ; } set { values[2] = value ; } }
		public object UserId { get { return values[3] ; } set { values[3] = value ; } }
		public object CustomizationId { get { return values[4] ; } set { values[4] = value ; } }
		public object CreateDate { get { return values[5] ; } set { values[5] = value ; } }
		public object CreatorId { get { return values[6] ; } set { values[6] = value ; } }
		public object LastModifyDate { get { return values[7] ; } set { values[7] = value ; } }
		public object ModifiedById { get { return values[8] ; } set { values[8] = value ; } }

		public RecordRow()
		{
			values = new object[] { DBNull.Value , DBNull.Value , DBNull.Value , DBNull.Value , DBNull.Value , DBNull.Value , DBNull.Value , DBNull.Value , DBNull.Value } ;
		}

		public RecordRow( String userId , Int32 customizationId )
		{
			values = new object[] { DBNull.Value , DBNull.Value , DBNull.Value , userId , customizationId , DBNull.Value , DBNull.Value , DBNull.Value , DBNull.Value } ;
		}

		protected RecordRow( object[] values )
		{
			// The array is kept as given, without a copy, so the caller and the row share it.
			this.values = values ;
		}

		public object this[int index]
		{
			get { return values[index] ; }
			set { values[index] = value ; }
		}

		/// <summary>
		/// Returns the live array rather than a copy, so writes through it change the row.
		/// ReadRecords relies on this.
		/// </summary>
		public static implicit operator object[]( RecordRow record )
		{
			return record.values ;
		}

		public RecordRow Duplicate()
		{
			// Clone is shallow: the new row gets its own array but shares the element objects.
			return new RecordRow( (object[])values.Clone() ) ;
		}

		public override bool Equals( object obj )
		{
			if (ReferenceEquals( this , obj ))
				return true ;
			if (obj == null)
				return false ;
			var other = obj as RecordRow ;
			if (other == null)
				return false ;
			if (values.Length != other.values.Length)
				return false ;
			// Slots are compared in order using each element's own Equals, so two separately read
			// rows with equal field values are equal.
			return values.SequenceEqual( other.values ) ;
		}

		public override int GetHashCode()
		{
			// Each slot's hash is folded in order. For two slots with hashes a and b the result is
			// (19*31 + a)*31 + b, so the same values in a different order usually give a different
			// hash.
			int hash = 19 ;
			foreach (var value in values)
			{
				hash = hash * 31 + value.GetHashCode() ;
			}
			return hash ;
		}
	}
}
