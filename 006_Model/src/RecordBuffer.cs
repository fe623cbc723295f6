using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Model;

/// <summary>
/// Represents an Email parameter set
/// </summary>
class RecordBuffer
{

		public EmailSchema Schema { get; protected set; }
		public EntityTableAccess.EntityRow Row { get; set; }

		public RecordBuffer(EmailSchema schema)
		{
			Schema = schema;
		}

		public void ResetValues()
		{
			if (Row == null)
				return;
			Row.ClearValues();
		}

		/// <summary>
		/// Creates a deep copy of the instance
		/// </summary>
		public RecordBuffer Clone()
		{
			// Clone copies the row's value array, so editing the copy's row leaves this buffer's
			// row untouched; a null row stays null in the copy.
			RecordBuffer co = new RecordBuffer(Schema);
			EntityTableAccess.EntityRow r = Row;
			while (r != null)
			{
				co.Row = Row.Clone();
				break;
			}
			return co;
		}

		/// <summary>
		/// Determines if a parameter row has an address or a description.
		/// </summary>
		/// <param name="row"></param>
		/// <returns></returns>
		public bool HasAddressOrDescription(EntityTableAccess.EntityRow row)
		{
			// A row counts as filled only when either field is neither DBNull nor empty; a row
			// with both blank is treated as absent, which drives the add and delete decisions.
			return	(!DbValueConverter.IsDbNull(row.Address) && !string.IsNullOrEmpty((string) row.Address)) ||
							(!DbValueConverter.IsDbNull(row.Description) && string.IsNullOrEmpty((string) row.Description) == false);
		}

		/// <summary>
		/// Sets the row value.
		/// </summary>
		/// <param name="entityKey"></param>
		/// <param name="index"></param>
		/// <param name="value"></param>
		public void SetRowFromKey(MxEntityKey entityKey, int index, object value)
		{
			// The row is created lazily from the key on first write, with the schema index as its
			// slot, so later writes keep the parent columns set here.
			while (Row == null)
			{
				Row = EntityTableAccess.CreateRowFromKey(entityKey, (short) Schema.Index);
				break;
			}
			Row[index] = value;
		}

		public object GetValue(int index)
		{
			if (Row == null)
				return DBNull.Value;
			return Row[index];
		}

		/// <summary>
		/// Sets the results by comparing the information.
		/// </summary>
		/// <param name="adds">The additions to the database.</param>
		/// <param name="updates">The updates to the database.</param>
		/// <param name="deletes">The deletes to the database.</param>
		/// <param name="original">The original values, whose row could be null.</param>
		public void CompareWith(ref List<EntityTableAccess.EntityRow> adds, ref List<EntityTableAccess.EntityRow> updates, ref List<EntityTableAccess.EntityRow> deletes, RecordBuffer original)
		{
			// Four cases: current and original both present gives a delete if the current is
			// blank, else an update when values differ; only current present gives an add if
			// filled; only original present gives a delete; neither gives nothing.
			while (this.Row != null)
			{
				EntityTableAccess.EntityRow originalRow = original.Row;
				while (originalRow != null)
				{
					if (HasAddressOrDescription(this.Row) == false)
						EnsureList(ref deletes).Add(original.Row);
					else
					{
						// Equals compares all eight values in order, including the record id, so a
						// row read from the database and a clone of it compare equal until a field
						// changes.
						if (this.Row.Equals(original.Row) == false)
							EnsureList(ref updates).Add(this.Row);
					}
					return;
				}
				if (HasAddressOrDescription(this.Row))
					EnsureList(ref adds).Add(this.Row);
				return;
			}
			while (original.Row != null)
			{
				EnsureList(ref deletes).Add(original.Row);
				break;
			}
		}

		/// <summary>
		/// Compares the current buffers with the original ones.
		/// </summary>
		/// <param name="adds">The additions to the database.</param>
		/// <param name="updates">The updates to the database.</param>
		/// <param name="deletes">The deletes to the database.</param>
		/// <param name="originals">The original buffers, which could be null.</param>
		/// <param name="currents">The current buffers.</param>
		public static void CompareRowSets(ref List<EntityTableAccess.EntityRow> adds, ref List<EntityTableAccess.EntityRow> updates, ref List<EntityTableAccess.EntityRow> deletes, Dictionary<int, RecordBuffer> originals, Dictionary<int, RecordBuffer> currents)
		{
			// With no originals every filled current row is an add; blank ones are dropped rather
			// than deleted, since nothing exists to delete.
			if (originals == null)
			{
				foreach (KeyValuePair<int, RecordBuffer> current in currents)
				{
					if (current.Value.Row != null && current.Value.HasAddressOrDescription(current.Value.Row))
						EnsureList(ref adds).Add(current.Value.Row);
				}
				return;
			}
			foreach (KeyValuePair<int, RecordBuffer> current in currents)
			{
				RecordBuffer original;
				if (originals.TryGetValue(current.Key, out original))
					current.Value.CompareWith(ref adds, ref updates, ref deletes, original);
				else if (current.Value.HasAddressOrDescription(current.Value.Row))
					EnsureList(ref adds).Add(current.Value.Row);
			}
			// Originals whose key is missing from the currents are deleted, even if their row is
			// null, so callers may see null entries in deletes.
			foreach (KeyValuePair<int, RecordBuffer> original in originals)
			{
				if (!currents.ContainsKey(original.Key))
					EnsureList(ref deletes).Add(original.Value.Row);
			}
		}

		/// <summary>
		/// Lists are created only when something is added, so each out list stays null when it has
		/// no rows.
		/// </summary>
		public static List<EntityTableAccess.EntityRow> EnsureList(ref List<EntityTableAccess.EntityRow> list)
		{
			if (list == null)
				list = new List<EntityTableAccess.EntityRow>();
			return list;
		}
	}
