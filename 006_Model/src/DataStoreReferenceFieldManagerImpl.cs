/*
 * Maps logical field names and field codes to physical column names and typed column descriptors
 * for two data reference field tables, and drives insert, select, update and delete statements for
 * customization records over the second table. ListLookupSchema and ListSearchSchema plug into
 * UdfFieldQueryBase by overriding name resolution, value formatting and column creation.
 * CustomizationStore2 builds on the search schema, registers its columns once in its constructor,
 * and then reuses a single Command. Each Build method resets the command's parameters and rewrites
 * its text, so it must run before the matching Insert, Update4 or Delete, and building another
 * statement replaces the previous one. Records keep their values in a fixed nine-slot array that
 * the data reader fills directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

using Valraria.Model;

/// <summary>
/// Column mapping for the table the base receives as CCLIENTDATAREFERENCEFIELD, aliased CL unless
/// the caller passes another alias.
/// </summary>
internal class ListLookupSchema : UdfFieldQueryBase
{
	public ListLookupSchema( IAccessContext context, SqlCommand command, string alias = ("CL") )
		: base( context, command, ("CCLIENTDATAREFERENCEFIELD"), alias )
	{ }

	/// <summary>
	/// Normalises the incoming name with ModelHelpers.ToSysLower and maps the ten known names to
	/// their upper-case column; any other name returns null.
	/// </summary>
	protected override String ResolveColumnName( String name )
	{
		var nameSysLower = ModelHelpers.ToSysLower( name );

		switch( nameSysLower )
		{
			case "chk_combo_lock":
				return ("CHK_COMBO_LOCK");

			case "created_by_id":
				return ("CREATED_BY_ID");

			case "created_date":
				return ("CREATED_DATE");

			case "dataref_id":
				return ("DATAREF_ID");

			case "field_type":
				return ("FIELD_TYPE");

			case "last_combo_act_date":
				return ("LAST_COMBO_ACT_DATE");

			case "last_combo_mod_by_id":
				return ("LAST_COMBO_MOD_BY_ID");

			case "last_combo_mod_date":
				return ("LAST_COMBO_MOD_DATE");

			case "modified_date":
				return ("MODIFIED_DATE");

			case "modify_by_id":
				return ("MODIFY_BY_ID");
		}

		return null;
	}

	/// <summary>
	/// Field codes are matched with ordinal, case-sensitive comparison, so "CreatedById" maps to
	/// CREATED_BY_ID but "createdById" falls through to base.FormatValue, as do all codes not
	/// listed here.
	/// </summary>
	protected override String FormatValue( MxFieldSchema field )
	{
		if( field.Code.Equals( "CreatedById", StringComparison.Ordinal ) )
			return ("CREATED_BY_ID");

		if( field.Code.Equals( "DataRefId", StringComparison.Ordinal ) )
			return ("DATAREF_ID");

		if( field.Code.Equals( "CreatedDate", StringComparison.Ordinal ) )
			return ("CREATED_DATE");

		if( field.Code.Equals( "ModifiedDate", StringComparison.Ordinal ) )
			return ("MODIFIED_DATE");

		if( field.Code.Equals( "FieldType", StringComparison.Ordinal ) )
			return ("FIELD_TYPE");

		return base.FormatValue( field );
	}

	/// <summary>
	/// Requests nine of the names ResolveColumnName knows; last_combo_mod_by_id resolves and has a
	/// column type below but is not requested here.
	/// </summary>
	public void AddLookupColumns()
	{
		RequireField( ("modify_by_id") );
		RequireField( ("last_combo_act_date") );
		RequireField( ("chk_combo_lock") );
		RequireField( ("created_by_id") );
		RequireField( ("last_combo_mod_date") );
		RequireField( ("created_date") );
		RequireField( ("dataref_id") );
		RequireField( ("field_type") );
		RequireField( ("modified_date") );
	}

	/// <summary>
	/// Receives the resolved upper-case name, so each case must match a ResolveColumnName result
	/// exactly; an unlisted name throws NotImplementedException. The last argument is a size only
	/// for the VarChar columns (12) and -1 for the rest.
	/// </summary>
	protected override SecureRecordBase.DataColumn CreateField( String name, Int32 index )
	{
		switch( name )
		{
			case "MODIFY_BY_ID":
				return new SecureRecordBase.DataColumn( ClauseContext, name, index, System.Data.SqlDbType.Int, false, -1);

			case "LAST_COMBO_ACT_DATE":
			case "CHK_COMBO_LOCK":
				return new SecureRecordBase.DataColumn( ClauseContext, name, index, System.Data.SqlDbType.Decimal, true, -1);

			case "LAST_COMBO_MOD_DATE":
				return new SecureRecordBase.DataColumn( ClauseContext, name, index, System.Data.SqlDbType.Decimal, false, -1);

			case "CREATED_BY_ID":
			case "LAST_COMBO_MOD_BY_ID":
			case "DATAREF_ID":
			case "MODIFIED_DATE":
				return new SecureRecordBase.DataColumn( ClauseContext, name, index, System.Data.SqlDbType.VarChar, true, 12);

			case "CREATED_DATE":
			case "FIELD_TYPE":
				return new SecureRecordBase.DataColumn( ClauseContext, name, index, System.Data.SqlDbType.DateTime, true, -1);
		}

		throw new NotImplementedException( string.Format( "column is not defined - [{0}]", name ) );
	}

}

/*
 * this is the implementation for Data Store Reference Fields.
 */
internal class ListSearchSchema : UdfFieldQueryBase
{
	/// <summary>
	/// Same shape as ListLookupSchema but over C_DATAREFERENCEFIELD with default alias C; it knows
	/// CREATOR instead of the created-by and last-mod-by ids.
	/// </summary>
	public ListSearchSchema( IAccessContext context, SqlCommand command, string alias = ("C") )
		: base( context, command, ("C_DATAREFERENCEFIELD"), alias )
	{ }

	protected override String ResolveColumnName( String name )
	{
		var nameSloLower = ModelHelpers.ToSysLower( name );

		switch( nameSloLower )
		{
			case "creator":
				return ("CREATOR");

			case "created_date":
				return ("CREATED_DATE");

			case "dataref_id":
				return ("DATAREF_ID");

			case "field_type":
				return ("FIELD_TYPE");

			case "chk_combo_lock":
				return ("CHK_COMBO_LOCK");

			case "last_combo_act_date":
				return ("LAST_COMBO_ACT_DATE");

			case "last_combo_mod_date":
				return ("LAST_COMBO_MOD_DATE");

			case "modified_date":
				return ("MODIFIED_DATE");

			case "modify_by_id":
				return ("MODIFY_BY_ID");
		}
		return null;
	}

	/// <summary>
	/// Same ordinal code mapping as the lookup schema minus CreatedById, which here falls through
	/// to base.FormatValue.
	/// </summary>
	protected override String FormatValue( MxFieldSchema field )
	{
		if( field.Code.Equals( "DataRefId", StringComparison.Ordinal ) )
			return ("DATAREF_ID");

		if( field.Code.Equals( "CreatedDate", StringComparison.Ordinal ) )
			return ("CREATED_DATE");

		if( field.Code.Equals( "ModifiedDate", StringComparison.Ordinal ) )
			return ("MODIFIED_DATE");

		if( field.Code.Equals( "FieldType", StringComparison.Ordinal ) )
			return ("FIELD_TYPE");

		return base.FormatValue( field );
	}

	public void AddSearchColumns()
	{
		RequireField( ("modify_by_id") );
		RequireField( ("last_combo_act_date") );
		RequireField( ("chk_combo_lock") );
		RequireField( ("last_combo_mod_date") );
		RequireField( ("creator") );
		RequireField( ("created_date") );
		RequireField( ("dataref_id") );
		RequireField( ("field_type") );
		RequireField( ("modified_date") );
	}

	/// <summary>
	/// CREATOR is the only VarChar column sized 1024; DATAREF_ID and MODIFIED_DATE use 12, and an
	/// unknown name throws.
	/// </summary>
	protected override SecureRecordBase.DataColumn CreateField( String name, Int32 index )
	{
		switch( name )
		{
			case "MODIFY_BY_ID":
				return new SecureRecordBase.DataColumn( ClauseContext, name, index, System.Data.SqlDbType.Int, false, -1);

			case "LAST_COMBO_ACT_DATE":
			case "CHK_COMBO_LOCK":
				return new SecureRecordBase.DataColumn( ClauseContext, name, index, System.Data.SqlDbType.Decimal, true, -1);

			case "LAST_COMBO_MOD_DATE":
				return new SecureRecordBase.DataColumn( ClauseContext, name, index, System.Data.SqlDbType.Decimal, false, -1);

			case "DATAREF_ID":
			case "MODIFIED_DATE":
				return new SecureRecordBase.DataColumn( ClauseContext, name, index, System.Data.SqlDbType.VarChar, true, 12);

			case "CREATED_DATE":
			case "FIELD_TYPE":
				return new SecureRecordBase.DataColumn( ClauseContext, name, index, System.Data.SqlDbType.DateTime, true, -1);

			case "CREATOR":
				return new SecureRecordBase.DataColumn( ClauseContext, name, index, System.Data.SqlDbType.VarChar, true, 1024);
		}

		throw new NotImplementedException( string.Format( "column is not defined - [{0}]", name ) );
	}
}

internal class CustomizationStore2 : ListSearchSchema
{
	/// <summary>
	/// Passes no command and uses RECORDID as the alias, turns SearchMode off, then registers the
	/// nine search columns before any Build method reads Columns2.
	/// </summary>
	public CustomizationStore2( IAccessContext context )
		: base( context, null, ("RECORDID") )
	{
		SearchMode = false;
		AddSearchColumns();
	}

	public void BuildSelectCommand()
	{
		SecureRecordBase.DataColumn dataRefIdField;      // dataref_id
		SecureRecordBase.DataColumn sequenceNumberField; // sequenceNumber
		SecureRecordBase.DataColumn recordIdField;       // recordId

		// Columns are taken by position, so the names in the trailing comments hold only while
		// Columns2 keeps this order; slot 0 is not bound by the insert.
		dataRefIdField = Columns2[1];
		sequenceNumberField = Columns2[2];
		recordIdField = Columns2[3];

		SecureRecordBase.DataColumn  descriptionField;  // DESCRIPTION
		SecureRecordBase.DataColumn  creationDateField; // CREATION_DATE
		SecureRecordBase.DataColumn  creatorField;      // CREATOR
		SecureRecordBase.DataColumn  modifiedDateField; // MODIFIED_DATE
		SecureRecordBase.DataColumn  modifyUserField;   // MODIFYUSER

		descriptionField = Columns2[4];
		creationDateField = Columns2[5];
		creatorField = Columns2[6];
		modifiedDateField = Columns2[7];
		modifyUserField = Columns2[8];

		// Clears the parameters of any previously built statement so the names declared below are
		// the only ones bound.
		ResetCommandParameters();

		DeclareParameter( ("dataref_id"), dataRefIdField );
		DeclareParameter( ("sequenceNumber"), sequenceNumberField );
		DeclareParameter( ("recordId"), recordIdField );

		DeclareParameter( ("DESCRIPTION"), descriptionField );
		DeclareParameter( ("CREATION_DATE"), creationDateField );
		DeclareParameter( ("CREATOR"), creatorField );
		DeclareParameter( ("MODIFIED_DATE"), modifiedDateField );
		DeclareParameter( ("MODIFYUSER"), modifyUserField );

		// Column names come from the descriptors and values from parameters, so record data never
		// enters the SQL text; the eight column names and eight parameters must stay in the same
		// order.
		Command.CommandText = string.Format( ("insert into {0}( {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8} ) values ( @dataref_id, @sequenceNumber, @recordId, @DESCRIPTION, @CREATION_DATE, @CREATOR, @MODIFIED_DATE, @MODIFYUSER )")
										  , ClauseContext.Name
										  , dataRefIdField.Name
										  , sequenceNumberField.Name
										  , recordIdField.Name
										  , descriptionField.Name
										  , creationDateField.Name
										  , creatorField.Name
										  , modifiedDateField.Name
										  , modifyUserField.Name );
	}

	/// <summary>
	/// Needs BuildSelectCommand first, since it only sets values on parameters declared there. The
	/// transaction is used for id allocation, and the value ExecuteScalar returns then overwrites
	/// slot 0 of the record.
	/// </summary>
	public void Insert( CustomizationRecord rec, SqlTransaction t )
	{
		ReadIdentityValues( rec, t );

		SetAuditParameters( rec, true );

		rec.RecordId = Command.ExecuteScalar();
	}

	/// <summary>
	/// This is an iterator: nothing, including setting CommandText, runs until the caller starts
	/// enumerating, and the reader stays open until enumeration ends or the enumerator is disposed.
	/// </summary>
	public IEnumerable<CustomizationRecord> Select( string filter, string sortOrder )
	{
		var query = new StringBuilder( 512 );

		AppendSelect( query );
		AppendTableHeader( query );
		AppendBlock2( query, filter );
		AppendBlock( query, sortOrder );

		Command.CommandText = query.ToString();

		using( var sqlreader = Command.ExecuteReader() )
		{
			if( sqlreader.HasRows )
				while( sqlreader.Read() )
				{
					var treeEntry = new CustomizationRecord();

					// The record converts implicitly to its own Values array, so GetValues writes
					// the row straight into the record; it copies at most nine values, the smaller
					// of the array length and the row's field count.
					sqlreader.GetValues( treeEntry );

					yield return treeEntry;
				}
		}
	}

	/// <summary>
	/// Prepares an update of description, modified date and modify user for the row whose recordId
	/// matches; creator and creation date are neither declared nor changed.
	/// </summary>
	public void BuildDetailQuery()
	{
		SecureRecordBase.DataColumn recordIdField; // recordId

		recordIdField = Columns2[3];

		SecureRecordBase.DataColumn descriptionField;  // DESCRIPTION
		SecureRecordBase.DataColumn modifiedDateField; // MODIFIED_DATE
		SecureRecordBase.DataColumn modifyUserField;   // MODIFYUSER

		descriptionField = Columns2[4];
		modifiedDateField = Columns2[7];
		modifyUserField = Columns2[8];

		ResetCommandParameters();

		DeclareParameter( ("recordId"), recordIdField );

		DeclareParameter( ("DESCRIPTION"), descriptionField );
		DeclareParameter( ("MODIFIED_DATE"), modifiedDateField );
		DeclareParameter( ("MODIFYUSER"), modifyUserField );

		// Uses the T-SQL update-from form: the alias names the target row set and
		// ClauseContext.ToSqlText() supplies the FROM source.
		Command.CommandText = string.Format( ("update {1} set {3} = @DESCRIPTION, {4} = @MODIFIED_DATE, {5} = @MODIFYUSER from {0} where {1}.{2} = @recordId")
										  , ClauseContext.ToSqlText()
										  , ClauseContext.Alias
										  , recordIdField.Name
										  , descriptionField.Name
										  , modifiedDateField.Name
										  , modifyUserField.Name );
	}

	/// <summary>
	/// Needs BuildDetailQuery first; binds the key from CustomizationId and only the three
	/// modifiable values.
	/// </summary>
	public void Update4( CustomizationRecord rec )
	{
		SetKeyParameter( rec );

		SetAuditParameters( rec, false );

		Command.ExecuteNonQuery();
	}

	/// <summary>
	/// Prepares a delete of the row whose recordId matches, using the same alias and FROM form as
	/// the update.
	/// </summary>
	public void BuildCountQuery()
	{
		var recordIdField = Columns2[3]; // recordId

		ResetCommandParameters();

		DeclareParameter( ("recordId"), recordIdField );

		Command.CommandText = string.Format( ("delete {1} from {0} where {1}.{2} = @recordId")
										  , ClauseContext.ToSqlText(), ClauseContext.Alias, recordIdField.Name );
	}

	/// <summary>
	/// Needs BuildCountQuery first; only recordId is bound, taken from the record's
	/// CustomizationId.
	/// </summary>
	public void Delete( CustomizationRecord rec )
	{
		SetKeyParameter( rec );

		Command.ExecuteNonQuery();
	}

	/// <summary>
	/// The key parameter takes CustomizationId (slot 3), not RecordId (slot 0).
	/// </summary>
	protected void SetKeyParameter( CustomizationRecord p )
	{
		SetParameterValue( ("recordId"), p.CustomizationId );
	}

	/// <summary>
	/// Allocates an id range inside the transaction and stores left as DataMachineId and right as
	/// SequenceNumber. Convert.ToUInt32 throws OverflowException if right is negative or above
	/// UInt32.MaxValue, before any parameter is set.
	/// </summary>
	protected void ReadIdentityValues( CustomizationRecord p, SqlTransaction t )
	{
		AccessBase.AllocateDefaultIdRange( t
					, 105
					, out long left
					, out long right );

		p.DataMachineId = left;
		p.SequenceNumber = right;

		p.CustomizationId = AccessBase.MakeTimestampWithSuffix( Convert.ToUInt32( right ) );

		SetParameterValue( ("dataref_id"), p.DataMachineId );
		SetParameterValue( ("sequenceNumber"), p.SequenceNumber );
		SetParameterValue( ("recordId"), p.CustomizationId );
	}

	/// <summary>
	/// With prepOnly true (the insert) also binds creator and creation date; with false (the
	/// update) those parameters are left alone, which matches the update statement that never
	/// declares them.
	/// </summary>
	protected void SetAuditParameters( CustomizationRecord p, bool prepOnly )
	{
		if( prepOnly )
		{
			SetParameterValue( ("CREATOR"), p.CreatorId );
			SetParameterValue( ("CREATION_DATE"), p.CreateDate );
		}

		SetParameterValue( ("DESCRIPTION"), p.Description );
		SetParameterValue( ("MODIFIED_DATE"), p.LastModifyDate );
		SetParameterValue( ("MODIFYUSER"), p.ModifiedById );
	}

	/// <summary>
	/// Holds the column values in one array; each property is a fixed slot, with RecordId in slot 0
	/// and slots 1 through 8 following the insert's column order.
	/// </summary>
	public class CustomizationRecord
	{
		protected Object[] Values;

		public object RecordId
		{
			get
			{
				return Values[0];
			}
			set
			{
				Values[0] = value;
			}
		}

		public object DataMachineId
		{
			get
			{
				return Values[1];
			}
			set
			{
				Values[1] = value;
			}
		}

		public object SequenceNumber
		{
			get
			{
				return Values[2];
			}
			set
			{
				Values[2] = value;
			}
		}

		public object CustomizationId
		{
			get
			{
				return Values[3];
			}
			set
			{
				Values[3] = value;
			}
		}

		public object Description
		{
			get
			{
				return Values[4];
			}
			set
			{
				Values[4] = value;
			}
		}

		public object CreateDate
		{
			get
			{
				return Values[5];
			}
			set
			{
				Values[5] = value;
			}
		}

		public object CreatorId
		{
			get
			{
				return Values[6];
			}
			set
			{
				Values[6] = value;
			}
		}

		public object LastModifyDate
		{
			get
			{
				return Values[7];
			}
			set
			{
				Values[7] = value;
			}
		}

		public object ModifiedById
		{
			get
			{
				return Values[8];
			}
			set
			{
				Values[8] = value;
			}
		}

		public CustomizationRecord() // the default constructor
		{
			// Every slot starts as DBNull.Value, the ADO.NET marker for a database NULL, rather
			// than a null reference.
			Values = new object[] { DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
		}

		// a constructor that takes over the incoming array.
		protected CustomizationRecord( Object[] p )
		{
			// The array length is not checked; a shorter array makes the higher-slot properties
			// throw IndexOutOfRangeException.
			Values = p;
		}

		/*
		 * the indexer on the actual records themselves.
		 */
		public object this[int idx]
		{
			// Only the array bounds check the index, so 0 to 8 are valid for a default record.
			get { return Values[idx]; }
			set { Values[idx] = value; }
		}

		/// <summary>
		/// Returns the live array, not a copy, so writes through it change the record.
		/// </summary>
		public static implicit operator object[]( CustomizationRecord r ) { return r.Values; }

		public CustomizationRecord Clone()
		{
			// Array.Clone is shallow: the slots are copied, but the objects they refer to are
			// shared.
			return new CustomizationRecord( (Object[])Values.Clone() );
		}

		public override bool Equals( Object obj )
		{
			// Records are equal when both are records with arrays of the same length whose
			// elements are pairwise equal by their own Equals.
			if( (Object)this == obj )
				return true;

			if( null == obj )
				return false;

			if( obj is CustomizationRecord rhs
			&&  Values.Length == rhs.Values.Length )
			{
				return Values.SequenceEqual( rhs.Values );
			}
			else return false;
		}

		public override Int32 GetHashCode()
		{
			// Combines element hashes with seed 19 and multiplier 31, treating null as 0; for two
			// slots a and b this gives (19*31 + hash(a))*31 + hash(b). Because it reads the
			// mutable array, the hash changes when a slot changes.
			var hash = 19;

			foreach( var obj in Values )
				hash = hash * 31 + (obj == null ? 0 : obj.GetHashCode());

			return hash;
		}
	}
}
