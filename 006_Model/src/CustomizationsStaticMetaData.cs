/*
 * Maps one SQL table of customization entries onto typed records and parameterized commands.
 * CustomizationStore builds statement text from string-table templates into its shared Command,
 * using column descriptors it takes by position from Columns2, and declares matching parameters.
 * Insert, Update3 and Delete then only assign values to those parameters and execute, so the
 * matching Build method must run first. CustomizationSchemaBase supplies the name lookups and
 * column typing that the clause builder uses. CustomizationRecord holds fourteen values in an
 * object array whose slot order matches the Columns2 indexes used here.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;

// AUTO-GENERATED CODE

internal class CustomizationStore : CustomizationSchemaBase
{
	/// <summary>
	/// Passes a null command to the base, turns SearchMode off and registers the fourteen required
	/// fields.
	/// </summary>
	public CustomizationStore(IAccessContext context)
	    : base(context, null, StringTableLoader.GetString(36845))
	{
		SearchMode = false;
		RegisterColumns();
	}

	/// <summary>
	/// Same setup as the other constructor, but binds to the SqlCommand the caller supplies.
	/// </summary>
	public CustomizationStore(IAccessContext context, SqlCommand command)
	    : base(context, command, StringTableLoader.GetString(36845))
	{
		SearchMode = false;
		RegisterColumns();
	}

	/// <summary>
	/// Declares parameters for Columns2 slots 1 to 13 and skips slot 0, the record id, which Insert
	/// takes from the statement's scalar result. The parameter names come from the same
	/// string-table entries that ReadIdentityOutputs and AddValueParameters use to assign values,
	/// so a name changed in one place and not the other leaves that value unassigned.
	/// </summary>
	public void BuildInsertCommand()
	{
		SecureRecordBase.DataColumn dataMachineId = Columns2[1];
		SecureRecordBase.DataColumn sequenceNumber = Columns2[2];
		SecureRecordBase.DataColumn customizationId = Columns2[3];
		SecureRecordBase.DataColumn customizationType = Columns2[4];
		SecureRecordBase.DataColumn resourceType = Columns2[5];
		SecureRecordBase.DataColumn resourceId = Columns2[6];
		SecureRecordBase.DataColumn defaultValue = Columns2[7];
		SecureRecordBase.DataColumn value = Columns2[8];
		SecureRecordBase.DataColumn comment = Columns2[9];
		SecureRecordBase.DataColumn createDate = Columns2[10];
		SecureRecordBase.DataColumn creatorId = Columns2[11];
		SecureRecordBase.DataColumn lastModifyDate = Columns2[12];
		SecureRecordBase.DataColumn modifiedById = Columns2[13];

		ResetCommandParameters();
		DeclareParameter(StringTableLoader.GetString(114360), dataMachineId);
		DeclareParameter(StringTableLoader.GetString(114246), sequenceNumber);
		DeclareParameter(StringTableLoader.GetString(114252), customizationId);
		DeclareParameter(StringTableLoader.GetString(114251), customizationType);
		DeclareParameter(StringTableLoader.GetString(114257), resourceType);
		DeclareParameter(StringTableLoader.GetString(114264), resourceId);
		DeclareParameter(StringTableLoader.GetString(114279), defaultValue);
		DeclareParameter(StringTableLoader.GetString(114285), value);
		DeclareParameter(StringTableLoader.GetString(114282), comment);
		DeclareParameter(StringTableLoader.GetString(114288), createDate);
		DeclareParameter(StringTableLoader.GetString(114303), creatorId);
		DeclareParameter(StringTableLoader.GetString(114182), lastModifyDate);
		DeclareParameter(StringTableLoader.GetString(114189), modifiedById);

		// The template gets the table name as {0} and the thirteen column names as {1} to {13}, in
		// the same order as the declarations above.
		Command.CommandText = string.Format(StringTableLoader.GetString(114196), new object[]
		{
			ClauseContext.Name, dataMachineId.Name, sequenceNumber.Name, customizationId.Name,
			customizationType.Name, resourceType.Name, resourceId.Name, defaultValue.Name,
			value.Name, comment.Name, createDate.Name, creatorId.Name,
			lastModifyDate.Name, modifiedById.Name
		});
	}

	/// <summary>
	/// Requires BuildInsertCommand first. The id pair is allocated inside the caller's transaction,
	/// then the creation and value fields are set, and only then does the command run.
	/// </summary>
	public void Insert(CustomizationRecord record, SqlTransaction transaction)
	{
		ReadIdentityOutputs(record, transaction);
		AddValueParameters(record, true);
		// ExecuteScalar returns the first column of the first row, so the record id is whatever
		// the insert statement selects back.
		record.RecordId = Command.ExecuteScalar();
	}

	/// <summary>
	/// An identity projection, so each row comes back as its own CustomizationRecord.
	/// </summary>
	public IEnumerable<CustomizationRecord> Select(string filter, string sort)
	{
		return SelectProjected(filter, sort, record => record);
	}

	/// <summary>
	/// This is an iterator, so nothing runs until enumeration starts. At that point it overwrites
	/// Command.CommandText, replacing any text a Build method set earlier. The reader is disposed
	/// when enumeration finishes or the enumerator is disposed.
	/// </summary>
	public IEnumerable<T> SelectProjected<T>(string filter, string sort, Func<CustomizationRecord, T> selector)
	{
		StringBuilder sql = new StringBuilder(512);
		AppendSelect(sql);
		AppendTableHeader(sql);
		AppendBlock2(sql, filter);
		AppendBlock(sql, sort);
		Command.CommandText = sql.ToString();

		using (SqlDataReader reader = Command.ExecuteReader())
		{
			// With no rows the loop is skipped and the sequence is empty.
			if (reader.HasRows)
			{
				while (reader.Read())
				{
					CustomizationRecord record = new CustomizationRecord();
					// The implicit conversion hands GetValues the record's own array, so the row
					// is copied straight into its fourteen slots in column order.
					reader.GetValues(record);
					// A fresh record is made per row, so the selector may keep the instance it is
					// given.
					yield return selector(record);
				}
			}
		}
	}

	/// <summary>
	/// Declares the key (slot 0) and the nine editable columns. It leaves out slots 1 and 2, which
	/// hold the allocated ids, and slots 10 and 11, the creation fields. This is exactly the set
	/// that SetKeyParameter plus AddValueParameters(record, false) fill in Update3.
	/// </summary>
	public void BuildSelectCommand()
	{
		SecureRecordBase.DataColumn recordId = Columns2[0];
		SecureRecordBase.DataColumn customizationId = Columns2[3];
		SecureRecordBase.DataColumn customizationType = Columns2[4];
		SecureRecordBase.DataColumn resourceType = Columns2[5];
		SecureRecordBase.DataColumn resourceId = Columns2[6];
		SecureRecordBase.DataColumn defaultValue = Columns2[7];
		SecureRecordBase.DataColumn value = Columns2[8];
		SecureRecordBase.DataColumn comment = Columns2[9];
		SecureRecordBase.DataColumn lastModifyDate = Columns2[12];
		SecureRecordBase.DataColumn modifiedById = Columns2[13];

		ResetCommandParameters();
		DeclareParameter(StringTableLoader.GetString(113907), recordId);
		DeclareParameter(StringTableLoader.GetString(114252), customizationId);
		DeclareParameter(StringTableLoader.GetString(114251), customizationType);
		DeclareParameter(StringTableLoader.GetString(114257), resourceType);
		DeclareParameter(StringTableLoader.GetString(114264), resourceId);
		DeclareParameter(StringTableLoader.GetString(114279), defaultValue);
		DeclareParameter(StringTableLoader.GetString(114285), value);
		DeclareParameter(StringTableLoader.GetString(114282), comment);
		DeclareParameter(StringTableLoader.GetString(114182), lastModifyDate);
		DeclareParameter(StringTableLoader.GetString(114189), modifiedById);

		// Template arguments: {0} is the clause context's SQL text, {1} its alias, {2} the key
		// column, and {3} to {11} the editable columns.
		Command.CommandText = string.Format(StringTableLoader.GetString(113914), new object[]
		{
			ClauseContext.ToSqlText(), ClauseContext.Alias, recordId.Name, customizationId.Name,
			customizationType.Name, resourceType.Name, resourceId.Name, defaultValue.Name,
			value.Name, comment.Name, lastModifyDate.Name, modifiedById.Name
		});
	}

	/// <summary>
	/// Needs BuildSelectCommand first. Passing false leaves the creator and create date untouched,
	/// since no parameters are declared for them in that command.
	/// </summary>
	public void Update3(CustomizationRecord record)
	{
		SetKeyParameter(record);
		AddValueParameters(record, false);
		Command.ExecuteNonQuery();
	}

	/// <summary>
	/// Declares only the key parameter. The template receives the clause text, the alias and the
	/// key column name as {0}, {1} and {2}.
	/// </summary>
	public void BuildSelectByKeyCommand()
	{
		SecureRecordBase.DataColumn recordId = Columns2[0];
		ResetCommandParameters();
		DeclareParameter(StringTableLoader.GetString(113907), recordId);
		Command.CommandText = string.Format(StringTableLoader.GetString(111531), ClauseContext.ToSqlText(), ClauseContext.Alias, recordId.Name);
	}

	/// <summary>
	/// Needs BuildSelectByKeyCommand, or another command declaring the key parameter, first. Only
	/// the record id is sent.
	/// </summary>
	public void Delete(CustomizationRecord record)
	{
		SetKeyParameter(record);
		Command.ExecuteNonQuery();
	}

	/// <summary>
	/// Uses the same string-table entry as the key parameter declared in BuildSelectCommand and
	/// BuildSelectByKeyCommand.
	/// </summary>
	protected void SetKeyParameter(CustomizationRecord record)
	{
		SetParameterValue(StringTableLoader.GetString(113907), record.RecordId);
	}

	/// <summary>
	/// Gets a data-machine id and sequence number from AccessBase under the given transaction. It
	/// writes them to the record before setting the parameters, so the caller sees the new ids
	/// after Insert returns.
	/// </summary>
	protected void ReadIdentityOutputs(CustomizationRecord record, SqlTransaction transaction)
	{
		long dataMachineId;
		long sequenceNumber;
		AccessBase.AllocateDefaultIdRange(transaction, 106, out dataMachineId, out sequenceNumber);
		record.DataMachineId = dataMachineId;
		record.SequenceNumber = sequenceNumber;
		SetParameterValue(StringTableLoader.GetString(114360), record.DataMachineId);
		SetParameterValue(StringTableLoader.GetString(114246), record.SequenceNumber);
	}

	/// <summary>
	/// includeCreation is true only on the Insert path, so the creator and create date are sent
	/// once, at creation, and never on update.
	/// </summary>
	protected void AddValueParameters(CustomizationRecord record, bool includeCreation)
	{
		if (includeCreation)
		{
			SetParameterValue(StringTableLoader.GetString(114303), record.CreatorId);
			SetParameterValue(StringTableLoader.GetString(114288), record.CreateDate);
		}
		SetParameterValue(StringTableLoader.GetString(114252), record.CustomizationId);
		SetParameterValue(StringTableLoader.GetString(114251), record.CustomizationType);
		SetParameterValue(StringTableLoader.GetString(114257), record.ResourceType);
		SetParameterValue(StringTableLoader.GetString(114264), record.ResourceID);
		SetParameterValue(StringTableLoader.GetString(114279), record.DefaultValue);
		SetParameterValue(StringTableLoader.GetString(114285), record.Value);
		SetParameterValue(StringTableLoader.GetString(114282), record.Comment);
		SetParameterValue(StringTableLoader.GetString(114182), record.LastModifyDate);
		SetParameterValue(StringTableLoader.GetString(114189), record.ModifiedById);
	}

	/// <summary>
	/// A row as an object array. Each property is a fixed slot, and slot indexes match the Columns2
	/// positions used by the store.
	/// </summary>
	public class CustomizationRecord
	{
		/// <summary>
		/// Always fourteen slots for records built by the public constructor; a record built by the
		/// protected constructor uses whatever array it is handed.
		/// </summary>
		protected object[] values;

		public object RecordId
		{
			get { return values[0]; }
			set { values[0] = value; }
		}

		public object DataMachineId
		{
			get { return values[1]; }
			set { values[1] = value; }
		}

		public object SequenceNumber
		{
			get { return values[2]; }
			set { values[2] = value; }
		}

		public object CustomizationId
		{
			get { return values[3]; }
			set { values[3] = value; }
		}

		public object CustomizationType
		{
			get { return values[4]; }
			set { values[4] = value; }
		}

		public object ResourceType
		{
			get { return values[5]; }
			set { values[5] = value; }
		}

		public object ResourceID
		{
			get { return values[6]; }
			set { values[6] = value; }
		}

		public object DefaultValue
		{
			get { return values[7]; }
			set { values[7] = value; }
		}

		public object Value
		{
			get { return values[8]; }
			set { values[8] = value; }
		}

		public object Comment
		{
			get { return values[9]; }
			set { values[9] = value; }
		}

		public object CreateDate
		{
			get { return values[10]; }
			set { values[10] = value; }
		}

		public object CreatorId
		{
			get { return values[11]; }
			set { values[11] = value; }
		}

		public object LastModifyDate
		{
			get { return values[12]; }
			set { values[12] = value; }
		}

		public object ModifiedById
		{
			get { return values[13]; }
			set { values[13] = value; }
		}

		/// <summary>
		/// Every slot starts as DBNull.Value, so unset fields go to the database as SQL NULL, and
		/// Equals and GetHashCode never meet a null slot on a fresh record.
		/// </summary>
		public CustomizationRecord()
		{
			values = new object[]
			{
				DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value,
				DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value
			};
		}

		/// <summary>
		/// Adopts the given array without copying it; Duplicate passes in a clone.
		/// </summary>
		protected CustomizationRecord(object[] values)
		{
			this.values = values;
		}

		/// <summary>
		/// Raw positional access. An index outside the array throws IndexOutOfRangeException.
		/// </summary>
		public object this[int idx]
		{
			get { return values[idx]; }
			set { values[idx] = value; }
		}

		/// <summary>
		/// Returns the internal array itself, not a copy, so writes through it change the record.
		/// SelectProjected relies on this to fill records with GetValues.
		/// </summary>
		public static implicit operator object[](CustomizationRecord record)
		{
			return record.values;
		}

		/// <summary>
		/// Array.Clone is shallow: the copy gets its own slots, but reference-type values in them
		/// are shared with the original.
		/// </summary>
		public CustomizationRecord Duplicate()
		{
			return new CustomizationRecord((object[])values.Clone());
		}

		/// <summary>
		/// Compares slot by slot with each element's Equals. DBNull.Value is a single instance, so
		/// unset slots compare equal, and two records equal each other when every slot holds equal
		/// values.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj)) return true;
			if (obj == null) return false;
			CustomizationRecord other = obj as CustomizationRecord;
			if (other == null) return false;
			if (values.Length != other.values.Length) return false;
			return values.SequenceEqual(other.values);
		}

		/// <summary>
		/// Starts at 19 and folds each slot in as hash * 31 + slot hash. For example, slot hashes 5
		/// then 7 give (19 * 31 + 5) * 31 + 7 = 18421. The result changes whenever any slot
		/// changes, so a record must not be modified while it is a key in a hash set or dictionary.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = 19;
			foreach (object item in values)
			{
				hash = hash * 31 + item.GetHashCode();
			}
			return hash;
		}
	}
}

/// <summary>
/// Passes a fixed string-table entry and the database name, which defaults to "CS", on to
/// SqlClauseBuilder.
/// </summary>
internal class CustomizationSchemaBase : SqlClauseBuilder
{
	public CustomizationSchemaBase(IAccessContext context, SqlCommand command, string database = "CS")
	    : base(context, command, StringTableLoader.GetString(111411), database)
	{
	}

	/// <summary>
	/// Lower-cases the input with ModelHelpers.ToSysLower, then checks the string-table keys in
	/// order and returns the first match's column name. Two different keys resolve to the same
	/// column name. Unknown input returns null, leaving the caller to handle a missing column.
	/// </summary>
	protected override string ResolveColumnName(string type)
	{
		string key = ModelHelpers.ToSysLower(type);
		if (key == StringTableLoader.GetString(46830)) return StringTableLoader.GetString(33363);
		if (key == StringTableLoader.GetString(41054)) return StringTableLoader.GetString(33732);
		if (key == StringTableLoader.GetString(46814)) return StringTableLoader.GetString(33748);
		if (key == StringTableLoader.GetString(111317)) return StringTableLoader.GetString(111257);
		if (key == StringTableLoader.GetString(16879)) return StringTableLoader.GetString(111257);
		if (key == StringTableLoader.GetString(111334)) return StringTableLoader.GetString(111274);
		if (key == StringTableLoader.GetString(111345)) return StringTableLoader.GetString(111173);
		if (key == StringTableLoader.GetString(111239)) return StringTableLoader.GetString(111179);
		if (key == StringTableLoader.GetString(111243)) return StringTableLoader.GetString(111199);
		if (key == StringTableLoader.GetString(31508)) return StringTableLoader.GetString(31529);
		if (key == StringTableLoader.GetString(32785)) return StringTableLoader.GetString(28536);
		if (key == StringTableLoader.GetString(46192)) return StringTableLoader.GetString(33707);
		if (key == StringTableLoader.GetString(46094)) return StringTableLoader.GetString(33485);
		if (key == StringTableLoader.GetString(46725)) return StringTableLoader.GetString(33634);
		if (key == StringTableLoader.GetString(72709)) return StringTableLoader.GetString(70255);
		return null;
	}

	/// <summary>
	/// Matches field.Code against nine string-table entries, and the first match wins. Otherwise it
	/// falls back to ResolveColumnName on the code's ID, so it returns null when neither lookup
	/// matches.
	/// </summary>
	protected override string FormatValue(MxFieldSchema field)
	{
		if (field.Code.Equals(StringTableLoader.GetString(55154))) return StringTableLoader.GetString(111274);
		if (field.Code.Equals(StringTableLoader.GetString(55052))) return StringTableLoader.GetString(111173);
		if (field.Code.Equals(StringTableLoader.GetString(55057))) return StringTableLoader.GetString(111179);
		if (field.Code.Equals(StringTableLoader.GetString(55076))) return StringTableLoader.GetString(111199);
		if (field.Code.Equals(StringTableLoader.GetString(55081))) return StringTableLoader.GetString(31529);
		if (field.Code.Equals(StringTableLoader.GetString(17705))) return StringTableLoader.GetString(33485);
		if (field.Code.Equals(StringTableLoader.GetString(17713))) return StringTableLoader.GetString(33707);
		if (field.Code.Equals(StringTableLoader.GetString(17606))) return StringTableLoader.GetString(70255);
		if (field.Code.Equals(StringTableLoader.GetString(17609))) return StringTableLoader.GetString(33634);
		return ResolveColumnName(field.Code.ID);
	}

	/// <summary>
	/// Registers fourteen fields, one per lookup key in ResolveColumnName, leaving out the one key
	/// there that only shares another key's column name.
	/// </summary>
	public void RegisterColumns()
	{
		RequireField(StringTableLoader.GetString(46830));
		RequireField(StringTableLoader.GetString(41054));
		RequireField(StringTableLoader.GetString(46814));
		RequireField(StringTableLoader.GetString(111317));
		RequireField(StringTableLoader.GetString(111334));
		RequireField(StringTableLoader.GetString(111345));
		RequireField(StringTableLoader.GetString(111239));
		RequireField(StringTableLoader.GetString(111243));
		RequireField(StringTableLoader.GetString(31508));
		RequireField(StringTableLoader.GetString(32785));
		RequireField(StringTableLoader.GetString(46192));
		RequireField(StringTableLoader.GetString(46094));
		RequireField(StringTableLoader.GetString(46725));
		RequireField(StringTableLoader.GetString(72709));
	}

	/// <summary>
	/// Gives each known column name its SqlDbType, a flag and a size. -1 is passed for types
	/// without a length, and the VarChar columns are sized 12, 64 or 8000.
	/// </summary>
	protected override SecureRecordBase.DataColumn CreateField(string name, int index)
	{
		if (name == StringTableLoader.GetString(111173) || name == StringTableLoader.GetString(33363))
			return new SecureRecordBase.DataColumn(ClauseContext, name, index, System.Data.SqlDbType.Int, false, -1);
		if (name == StringTableLoader.GetString(33732) || name == StringTableLoader.GetString(33748))
			return new SecureRecordBase.DataColumn(ClauseContext, name, index, System.Data.SqlDbType.Decimal, true, -1);
		if (name == StringTableLoader.GetString(111257))
			return new SecureRecordBase.DataColumn(ClauseContext, name, index, System.Data.SqlDbType.Decimal, false, -1);
		if (name == StringTableLoader.GetString(33485) || name == StringTableLoader.GetString(70255))
			return new SecureRecordBase.DataColumn(ClauseContext, name, index, System.Data.SqlDbType.VarChar, true, 12);
		if (name == StringTableLoader.GetString(111274))
			return new SecureRecordBase.DataColumn(ClauseContext, name, index, System.Data.SqlDbType.VarChar, false, 64);
		if (name == StringTableLoader.GetString(111179))
			return new SecureRecordBase.DataColumn(ClauseContext, name, index, System.Data.SqlDbType.VarChar, true, 64);
		if (name == StringTableLoader.GetString(111199) || name == StringTableLoader.GetString(31529) || name == StringTableLoader.GetString(28536))
			return new SecureRecordBase.DataColumn(ClauseContext, name, index, System.Data.SqlDbType.VarChar, true, 8000);
		if (name == StringTableLoader.GetString(33707) || name == StringTableLoader.GetString(33634))
			return new SecureRecordBase.DataColumn(ClauseContext, name, index, System.Data.SqlDbType.DateTime, true, -1);
		// Any column name not listed above throws, so a new column must be given a type here as
		// well as registered.
		throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
	}
}
