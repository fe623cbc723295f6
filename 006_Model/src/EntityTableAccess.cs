/*
 * Runs insert, save, delete and search commands for eight-slot entity rows over one command
 * inherited from the query builder. Each Build method resets the parameters, declares the ones it
 * needs and sets the command text. The matching operation then only fills in values and executes:
 * InsertRow after BuildSelectQuery, SaveRow after BuildDetailQuery, and DeleteRow after
 * BuildDeleteQuery. EntityRow slots 0 to 7 line up with the column indices used when parameters
 * are declared.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;

/// <summary>
/// Reads and writes the rows of an entity table.
/// </summary>
class EntityTableAccess : EmailQueryBuilder
{

	public EntityTableAccess(IAccessContext context) : base(context, null, StringTableLoader.GetString(108639))
	{
		SearchMode = false;
		this.OnBeforeBuild(true);
	}

	/// <summary>
	/// Initializes the command that inserts a row.
	/// </summary>
	public void BuildSelectQuery()
	{
		// Columns 1 to 7 are bound here; column 0, the record ID, is filled afterwards from the
		// scalar result in InsertRow.
		var parentId = Columns2[1];
		var parentNumber = Columns2[2];
		var entityType = Columns2[3];
		var index = Columns2[4];
		var description = Columns2[5];
		var address = Columns2[6];
		var defaultValue = Columns2[7];
		this.ResetCommandParameters();
		this.DeclareParameter(StringTableLoader.GetString(108634), parentId);
		this.DeclareParameter(StringTableLoader.GetString(108641), parentNumber);
		this.DeclareParameter(StringTableLoader.GetString(108648), entityType);
		this.DeclareParameter(StringTableLoader.GetString(108663), index);
		this.DeclareParameter(StringTableLoader.GetString(108670), description);
		this.DeclareParameter(StringTableLoader.GetString(108667), address);
		this.DeclareParameter(StringTableLoader.GetString(108544), defaultValue);
		Command.CommandText = String.Format(StringTableLoader.GetString(108559), ClauseContext.Name, parentId.Name, parentNumber.Name, entityType.Name, index.Name, description.Name, address.Name, defaultValue.Name);
	}

	/// <summary>
	/// Inserts the row into the database.
	/// </summary>
	/// <param name="row">The row.</param>
	public void InsertRow(EntityRow row)
	{
		AddRowParameters(row, true);
		// The first column of the first result row becomes the record ID; if no row comes back,
		// ExecuteScalar gives null and RecordId becomes null.
		row.RecordId = Command.ExecuteScalar();
	}

	/// <summary>
	/// Reads from the from the database.
	/// </summary>
	/// <param name="firstFilter">The first filter.</param>
	/// <param name="secondFilter">The second filter.</param>
	/// <returns></returns>
	public IEnumerable<EntityRow> SearchRows(string firstFilter, string secondFilter)
	{
		// Deferred: nothing runs until the result is enumerated, and the reader stays open until
		// enumeration ends or the enumerator is disposed.
		StringBuilder stringBuilder = new StringBuilder(512);
		AppendSelect(stringBuilder);
		AppendTableHeader(stringBuilder);
		AppendBlock2(stringBuilder, firstFilter);
		AppendBlock(stringBuilder, secondFilter);
		// This replaces the shared command's text, so the matching Build method must run again
		// before InsertRow, SaveRow or DeleteRow is called.
		Command.CommandText = stringBuilder.ToString();
		using (SqlDataReader reader = Command.ExecuteReader())
		{
			while (reader.Read())
			{
				EntityRow row = new EntityRow();
				// The implicit conversion hands over the row's own array, so GetValues writes
				// directly into its eight slots and copies no more columns than the array holds.
				reader.GetValues((object[])row);
				yield return row;
			}
		}
	}

	/// <summary>
	/// Initializes the command that saves a row.
	/// </summary>
	public void BuildDetailQuery()
	{
		var recordId = Columns2[0];
		var index = Columns2[4];
		var description = Columns2[5];
		var address = Columns2[6];
		var defaultValue = Columns2[7];
		this.ResetCommandParameters();
		this.DeclareParameter(StringTableLoader.GetString(110449), recordId);
		this.DeclareParameter(StringTableLoader.GetString(108663), index);
		this.DeclareParameter(StringTableLoader.GetString(108670), description);
		this.DeclareParameter(StringTableLoader.GetString(108667), address);
		this.DeclareParameter(StringTableLoader.GetString(108544), defaultValue);
		Command.CommandText = String.Format(StringTableLoader.GetString(110456), ClauseContext.ToSqlText(), ClauseContext.Alias, recordId.Name, index.Name, description.Name, address.Name, defaultValue.Name);
	}

	/// <summary>
	/// Updates from the database.
	/// </summary>
	/// <param name="row">The row.</param>
	public void SaveRow(EntityRow row)
	{
		AddIdParameter(row);
		AddRowParameters(row, false);
		Command.ExecuteNonQuery();
	}

	/// <summary>
	/// Initializes the command that deletes a row.
	/// </summary>
	public void BuildDeleteQuery()
	{
		var recordId = Columns2[0];
		this.ResetCommandParameters();
		this.DeclareParameter(StringTableLoader.GetString(110449), recordId);
		Command.CommandText = String.Format(StringTableLoader.GetString(110084), ClauseContext.ToSqlText(), ClauseContext.Alias, recordId.Name);
	}

	/// <summary>
	/// Deletes from the database.
	/// </summary>
	/// <param name="row">The row to delete.</param>
	public void DeleteRow(EntityRow row)
	{
		AddIdParameter(row);
		Command.ExecuteNonQuery();
	}

	protected void AddIdParameter(EntityRow row)
	{
		SetParameterValue(StringTableLoader.GetString(110449), row.RecordId);
	}

	/// <summary>
	/// Parameter names must match the ones the current Build method declared; with includeParent
	/// true, the parent ID, parent number and entity type are also set, and only BuildSelectQuery
	/// declares those.
	/// </summary>
	protected void AddRowParameters(EntityRow row, bool includeParent)
	{
		if (includeParent)
		{
			SetParameterValue(StringTableLoader.GetString(108634), row.ParentId);
			SetParameterValue(StringTableLoader.GetString(108641), row.ParentNumber);
			SetParameterValue(StringTableLoader.GetString(108648), row.EntityType);
		}
		SetParameterValue(StringTableLoader.GetString(108663), row.Index);
		SetParameterValue(StringTableLoader.GetString(108670), row.Description);
		SetParameterValue(StringTableLoader.GetString(108667), row.Address);
		SetParameterValue(StringTableLoader.GetString(108544), row.Default);
	}

	public static EntityRow CreateRowFromKey(MxEntityKey key, short index)
	{
		// The entity type is narrowed to short here and widened back to int in CreateRow, so only
		// values within the short range come through unchanged.
		return CreateRow(key.Id, key.Number, (short)key.EntityType, index);
	}

	public static EntityRow CreateRow(String parentId, int parentNumber, short entityType, short index)
	{
		return new EntityRow(parentId, parentNumber, (int)entityType, (int)index);
	}
	

	/// <summary>
	/// Slot order: 0 record ID, 1 parent ID, 2 parent number, 3 entity type, 4 index, 5
	/// description, 6 address, 7 default.
	/// </summary>
	public class EntityRow
	{
		protected object[] values;

		public object RecordId
		{
			get { return values[0]; }
			set { values[0] = value; }
		}

		public object ParentId
		{
			get { return values[1]; }
			set { values[1] = value; }
		}

		public object ParentNumber
		{
			get { return values[2]; }
			set { values[2] = value; }
		}

		public object EntityType
		{
			get { return values[3]; }
			set { values[3] = value; }
		}

		public object Index
		{
			get { return values[4]; }
			set { values[4] = value; }
		}

		public object Description
		{
			get { return values[5]; }
			set { values[5] = value; }
		}

		public object Address
		{
			get { return values[6]; }
			set { values[6] = value; }
		}

		public object Default
		{
			get { return values[7]; }
			set { values[7] = value; }
		}

		public EntityRow()
		{
			values = new object[8] { DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
		}

		public EntityRow(string parentId, int parentNumber, int entityType, int index)
		{
			// A new row has no record ID or description yet (both DBNull), an empty address and a
			// default of 0; for example ("X", 2, 3, 1) gives { DBNull, "X", 2, 3, 1, DBNull, "", 0
			// }.
			values = new object[8] { DBNull.Value, parentId, parentNumber, entityType, index, DBNull.Value, string.Empty, 0 };
		}

		protected EntityRow(object[] row)
		{
			values = row;
		}

		public object this[int idx]
		{
			get { return values[idx]; }
			set { values[idx] = value; }
		}

		public static implicit operator object[](EntityRow r)
		{
			return r.values;
		}

		public EntityRow Clone()
		{
			// Copies the slot references into a new array, so a later slot assignment on either
			// row does not affect the other.
			return new EntityRow((object[])values.Clone());
		}

		public void ClearValues()
		{
			int i = 0;
			while (i < values.Length)
			{
				values[i] = DBNull.Value;
				i++;
				continue;
			}
		}

		public override bool Equals(object obj)
		{
			EntityRow pr = this;
			object o = obj;
			// Rows are equal when they are the same instance, or when the other object is an
			// EntityRow with as many slots whose values match pairwise by Equals; a boxed 2 equals
			// another boxed 2 but not a boxed 2L.
			while (pr != o)
			{
				object other = obj;
				while (other != null)
				{
					EntityRow otherRow = obj as EntityRow;
					if (otherRow != null)
					{
						while (this.values.Length == otherRow.values.Length)
						{
							return this.values.SequenceEqual(otherRow.values);
						}
						return false;
					}
					return false;
				}
				return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			// Starts at 19 and applies hash = hash * 31 + slot hash for each slot; for example, a
			// lone slot hashing to 5 would give 19 * 31 + 5 = 594.
			int num = 19;
			object[] items = values;
			int i = 0;
			while (i < items.Length)
			{
				num = ((num * 31 + items[i].GetHashCode()));
				i++;
			}
			return num;
		}
	}
}
