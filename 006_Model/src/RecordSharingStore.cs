/*
 * Reads, inserts and deletes sharing rows whose eight columns map by position onto the eight slots
 * of SharedRecord. A caller first runs one of the Build...Command methods, which reset the shared
 * Command's parameters, declare them against Columns2 and set its SQL text. It then calls the
 * matching action: InsertRecord after BuildUpdateCommand, DeleteRecord after BuildSelectCommand,
 * DeleteSingleRecord after BuildLookupCommand. The action methods only fill parameter values by
 * the same names and execute. SelectRecords replaces the command text itself and streams rows back
 * as SharedRecord objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Valraria.Model;

internal class RecordSharingStore : MachineQueryBuilder {

	public RecordSharingStore(IAccessContext aAccessContext) 
		: base( aAccessContext, null, StringTableLoader.GetString( 23433 ) ) {

		// SearchMode is cleared before OnBeforeBuild runs, so the build happens with it already
		// off.
		SearchMode	= false;
		OnBeforeBuild( true );
	}

	public void BuildUpdateCommand() {
		// Columns2 positions 1 to 7 line up with SharedRecord slots DataMachineId through Rights.
		// Position 0, the record id, is not declared here; InsertRecord reads it back as the
		// scalar result instead.
		SecureRecordBase.DataColumn dataMachineIdColumn = Columns2[1];
		SecureRecordBase.DataColumn sequenceNumberColumn = Columns2[2];
		SecureRecordBase.DataColumn masterTableIdColumn = Columns2[3];
		SecureRecordBase.DataColumn masterDataMachineIdColumn = Columns2[4];
		SecureRecordBase.DataColumn masterSequenceNumberColumn = Columns2[5];
		SecureRecordBase.DataColumn ownerIdColumn = Columns2[6];
		SecureRecordBase.DataColumn rightsColumn = Columns2[7];

		ResetCommandParameters();
		DeclareParameter( StringTableLoader.GetString( 23435 ), dataMachineIdColumn );
		DeclareParameter( StringTableLoader.GetString( 23440 ), sequenceNumberColumn );
		DeclareParameter( StringTableLoader.GetString( 23453 ), masterTableIdColumn );
		DeclareParameter( StringTableLoader.GetString( 23450 ), masterDataMachineIdColumn );
		DeclareParameter( StringTableLoader.GetString( 23456 ), masterSequenceNumberColumn );
		DeclareParameter( StringTableLoader.GetString( 23470 ), ownerIdColumn );
		DeclareParameter( StringTableLoader.GetString( 23467 ), rightsColumn );

		// The format text takes the table name as {0} and the seven column names as {1} to {7}, in
		// the same order as the parameters declared above.
		Command.CommandText = string.Format( StringTableLoader.GetString( 23479 ), new object[] {
			ClauseContext.Name, dataMachineIdColumn.Name, sequenceNumberColumn.Name, masterTableIdColumn.Name,
			masterDataMachineIdColumn.Name, masterSequenceNumberColumn.Name, ownerIdColumn.Name, rightsColumn.Name } );
	}

	/// <summary>
	/// Order matters. FetchSequenceNumbers allocates the new ids and writes them into both the
	/// record and the parameters before the command runs, and the scalar the statement returns
	/// becomes RecordId, so aRecord comes back fully keyed.
	/// </summary>
	public void InsertRecord(SharedRecord aRecord) {
		FetchSequenceNumbers( aRecord );
		AddMasterParameters( aRecord, true );
		AddOwnerParameters( aRecord, true );
		aRecord.RecordId = Command.ExecuteScalar();
	}

	public IEnumerable<SharedRecord> GetSharedRecords(string aFirstFilter, string aSecondFilter) {
		// The identity selector yields each row as the SharedRecord itself.
		return SelectRecords( aFirstFilter, aSecondFilter, record => record );
	}

	/// <summary>
	/// As an iterator, this builds the SQL, assigns it to Command and executes it only when
	/// enumeration starts, not when the method is called. The reader stays open until enumeration
	/// finishes or the enumerator is disposed. The select list, table header and two filter blocks
	/// are appended in that order, and argument position decides which block each filter goes into.
	/// </summary>
	public IEnumerable<T> SelectRecords<T>(string aFirstFilter, string aSecondFilter, Func<SharedRecord, T> aSelector) {
		StringBuilder sql = new StringBuilder();
		AppendSelect( sql );
		AppendTableHeader( sql );
		AppendBlock2( sql, aFirstFilter );
		AppendBlock( sql, aSecondFilter );
		Command.CommandText = sql.ToString();

		using (SqlDataReader reader = Command.ExecuteReader()) {
			if (reader.HasRows) {
				while (reader.Read()) {
					// Each row gets a fresh record, so yielded records share no storage. GetValues
					// writes into the record's own array through the implicit object[] conversion,
					// column i into slot i, so the reader's column order must match
					// RecordId..Rights. If fewer columns come back, the remaining slots keep
					// DBNull; extra columns are not copied.
					SharedRecord record = new SharedRecord();
					reader.GetValues( record );
					yield return aSelector( record );
				}
			}
		}
	}

	/// <summary>
	/// Declares every column except DataMachineId and SequenceNumber (positions 1 and 2); these are
	/// the parameters DeleteRecord fills.
	/// </summary>
	public void BuildSelectCommand() {
		SecureRecordBase.DataColumn recordIdColumn = Columns2[0];
		SecureRecordBase.DataColumn masterTableIdColumn = Columns2[3];
		SecureRecordBase.DataColumn masterDataMachineIdColumn = Columns2[4];
		SecureRecordBase.DataColumn masterSequenceNumberColumn = Columns2[5];
		SecureRecordBase.DataColumn ownerIdColumn = Columns2[6];
		SecureRecordBase.DataColumn rightsColumn = Columns2[7];

		ResetCommandParameters();
		DeclareParameter( StringTableLoader.GetString( 23076 ), recordIdColumn );
		DeclareParameter( StringTableLoader.GetString( 23453 ), masterTableIdColumn );
		DeclareParameter( StringTableLoader.GetString( 23450 ), masterDataMachineIdColumn );
		DeclareParameter( StringTableLoader.GetString( 23456 ), masterSequenceNumberColumn );
		DeclareParameter( StringTableLoader.GetString( 23470 ), ownerIdColumn );
		DeclareParameter( StringTableLoader.GetString( 23467 ), rightsColumn );

		// {0} and {1} receive the table's SQL text and alias, and {2} to {7} the column names in
		// parameter order.
		Command.CommandText = string.Format( StringTableLoader.GetString( 23075 ), new object[] {
			ClauseContext.ToSqlText(), ClauseContext.Alias, recordIdColumn.Name, masterTableIdColumn.Name,
			masterDataMachineIdColumn.Name, masterSequenceNumberColumn.Name, ownerIdColumn.Name, rightsColumn.Name } );
	}

	/// <summary>
	/// Fills the record id, master and owner parameters that BuildSelectCommand declares, then runs
	/// the current command text without reading results.
	/// </summary>
	public void DeleteRecord(SharedRecord aRecord) {
		AddRecordIdParameter( aRecord );
		AddMasterParameters( aRecord, false );
		AddOwnerParameters( aRecord, false );
		Command.ExecuteNonQuery();
	}

	/// <summary>
	/// Declares only the record id parameter, the one DeleteSingleRecord fills.
	/// </summary>
	public void BuildLookupCommand() {
		SecureRecordBase.DataColumn recordIdColumn = Columns2[0];

		ResetCommandParameters();
		DeclareParameter( StringTableLoader.GetString( 23076 ), recordIdColumn );

		Command.CommandText = string.Format( StringTableLoader.GetString( 22815 ), ClauseContext.ToSqlText(), ClauseContext.Alias, recordIdColumn.Name );
	}

	public void DeleteSingleRecord(SharedRecord aRecord) {
		AddRecordIdParameter( aRecord );
		Command.ExecuteNonQuery();
	}

	/// <summary>
	/// Uses the same parameter name as the record-id parameter declared by BuildSelectCommand and
	/// BuildLookupCommand.
	/// </summary>
	internal void AddRecordIdParameter(SharedRecord aRecord) {
		SetParameterValue( StringTableLoader.GetString( 23076 ), aRecord.RecordId );
	}

	internal void FetchSequenceNumbers(SharedRecord aRecord) {
		long dataMachineId;
		long sequenceNumber;
		// The allocation is passed the command's current transaction, so it runs on the same
		// transaction as the insert that follows.
		AccessBase.AllocateDefaultIdRange( Command.Transaction, 117, out dataMachineId, out sequenceNumber );

		aRecord.DataMachineId = dataMachineId;
		aRecord.SequenceNumber = sequenceNumber;

		SetParameterValue( StringTableLoader.GetString( 23435 ), aRecord.DataMachineId );
		SetParameterValue( StringTableLoader.GetString( 23440 ), aRecord.SequenceNumber );
	}

	internal void AddMasterParameters(SharedRecord aRecord, bool aInsert) {
		// Values are set from the record's slots as they stand, DBNull included.
		SetParameterValue( StringTableLoader.GetString( 23453 ), aRecord.MasterTableId );
		SetParameterValue( StringTableLoader.GetString( 23450 ), aRecord.MasterDataMachineId );
		SetParameterValue( StringTableLoader.GetString( 23456 ), aRecord.MasterSequenceNumber );
	}

	internal void AddOwnerParameters(SharedRecord aRecord, bool aInsert) {
		SetParameterValue( StringTableLoader.GetString( 23470 ), aRecord.OwnerId );
		SetParameterValue( StringTableLoader.GetString( 23467 ), aRecord.Rights );
	}

	/// <summary>
	/// RecordId, DataMachineId and SequenceNumber stay DBNull for InsertRecord to fill. Argument
	/// order differs from slot order: CreateRecord(4, 10, 2, owner) gives slots [DBNull, DBNull,
	/// DBNull, 2, 4, 10, owner, 0].
	/// </summary>
	internal static SharedRecord CreateRecord(long aMasterDataMachineId, long aMasterSequenceNumber, int aMasterTableId, string aOwnerId, int aRights = 0) {
		return new SharedRecord() {
			MasterTableId = aMasterTableId,
			MasterDataMachineId = aMasterDataMachineId,
			MasterSequenceNumber = aMasterSequenceNumber,
			OwnerId = aOwnerId,
			Rights = aRights
		};
	}

	/// <summary>
	/// Holds one row as an object array with fixed positions, 0 RecordId through 7 Rights, matching
	/// the Columns2 positions the build methods use.
	/// </summary>
	public class SharedRecord : IEquatable<SharedRecord> {
		protected object[] values;

		public object RecordId {
			get { return values[0]; }
			set { values[0] = value; }
		}

		public object DataMachineId {
			get { return values[1]; }
			set { values[1] = value; }
		}

		public object SequenceNumber {
			get { return values[2]; }
			set { values[2] = value; }
		}

		public object MasterTableId {
			get { return values[3]; }
			set { values[3] = value; }
		}

		public object MasterDataMachineId {
			get { return values[4]; }
			set { values[4] = value; }
		}

		public object MasterSequenceNumber {
			get { return values[5]; }
			set { values[5] = value; }
		}

		public object OwnerId {
			get { return values[6]; }
			set { values[6] = value; }
		}

		public object Rights {
			get { return values[7]; }
			set { values[7] = value; }
		}

		public SharedRecord() {
			// Every slot starts as DBNull, so unset fields hold the database null marker rather
			// than null.
			values = new object[] { DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
		}

		protected SharedRecord(object[] aValues) {
			values = aValues;
		}

		/// <summary>
		/// Drops all existing values and replaces them with a new array whose slots are null, not
		/// DBNull; calling ClearValues afterwards restores DBNull.
		/// </summary>
		public void Resize(int aLength) {
			values = new object[aLength];
		}

		public object this[int idx] {
			get { return values[idx]; }
			set { values[idx] = value; }
		}

		public int GetLength() {
			return values.Length;
		}

		/// <summary>
		/// Returns the live array, not a copy, so writes through the result change the record;
		/// SelectRecords relies on this for GetValues.
		/// </summary>
		public static implicit operator object[](SharedRecord aRecord) {
			return aRecord.values;
		}

		public void ClearValues() {
			for (int index = 0; index < values.Length; index++) {
				values[index] = DBNull.Value;
			}
		}

		public SharedRecord Clone() {
			// Array.Clone is shallow: the copy gets its own array but keeps the same element
			// objects.
			return new SharedRecord( (object[])values.Clone() );
		}

		public override bool Equals(object obj) {
			if (ReferenceEquals( this, obj )) {
				return true;
			}
			if (obj == null) {
				return false;
			}
			SharedRecord other = obj as SharedRecord;
			if (other == null) {
				return false;
			}
			if (values.Length != other.values.Length) {
				return false;
			}
			// SequenceEqual compares each slot with the element's own Equals, so DBNull slots
			// match each other and a boxed int never equals a boxed long of the same number.
			return values.SequenceEqual( other.values );
		}

		/// <summary>
		/// Compares every slot, the same as Equals(object), so IEquatable callers and object.Equals
		/// callers agree.
		/// </summary>
		public bool Equals(SharedRecord other) {
			return Equals( (object)other );
		}

		public override int GetHashCode() {
			// Folds each slot's hash as hash*31 + h, starting from 19. For two slots hashing to 1
			// and 2 this gives (19*31+1)*31+2 = 18292. Records that are equal by Equals hash the
			// same because both walk every slot in order.
			int hash = 19;
			foreach (object value in values) {
				hash = hash * 31 + value.GetHashCode();
			}
			return hash;
		}
	}
}
