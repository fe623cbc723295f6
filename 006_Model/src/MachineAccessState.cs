/*
 * Holds sharing records for one machine, grouped by an integer key, and reads and writes them
 * through a RecordSharingStore that is created on first use. AddField registers keys.
 * LoadMachineRows then fetches rows only for the registered keys and records the machine id and
 * sequence number that later new rows are stamped with. Rows under key 1 carry rights bits that
 * GetViewOwners and GetEditOwners test, and rows added under key 1001 get rights 0. PersistChanges
 * compares this state with another one and sends deletions, updates and insertions through the
 * same store.
 */
using Valraria.Model;
internal class MachineAccessState : AccessFilter
{
	/// <summary>
	/// Row group for one key. CloneGroup builds a new group from each record's Clone instead of
	/// reusing the source group.
	/// </summary>
	internal class AccessRowGroup : AccessFilter.RowSet<RecordSharingStore.SharedRecord>
	{
		/// <summary>
		/// Passes 16 to the base. AddField, AddAccountManager and CreateField all make their empty
		/// groups through this constructor.
		/// </summary>
		public AccessRowGroup()
			: base(16)
		{
		}

		public AccessRowGroup(System.Collections.Generic.IEnumerable<RecordSharingStore.SharedRecord> rows)
			: base(rows)
		{
		}

		public AccessRowGroup CloneGroup()
		{
			return new AccessRowGroup(System.Linq.Enumerable.Select(Rows, (RecordSharingStore.SharedRecord c) => c.Clone()));
		}
	}

	/// <summary>
	/// LoadMachineRows sets this and Clear resets it to 0. AddAccountManager, AddViewRight and
	/// AddEditRight stamp new records with it, so those records carry 0 if no load ran first.
	/// </summary>
	private long dataMachineId;

	private long sequenceNumber;

	/// <summary>
	/// Stays null until AddField or MergeInto creates it, and HasData tests only that. Clear,
	/// RemoveAccountManager and RemoveSecurityRows empty groups but keep their keys.
	/// </summary>
	protected System.Collections.Generic.Dictionary<int, AccessRowGroup> RowsByKey;

	/// <summary>
	/// Read by Crud on its first access to build the store.
	/// </summary>
	private System.Func<RecordSharingStore> creator;

	protected RecordSharingStore crudInstance;

	public long DataMachineId
	{
		get
		{
			return dataMachineId;
		}
		protected set
		{
			dataMachineId = value;
		}
	}

	public long SequenceNumber
	{
		get
		{
			return sequenceNumber;
		}
		protected set
		{
			sequenceNumber = value;
		}
	}

	public MachineAccessState(Valraria.Model.IAccessContext context)
		: base(context)
	{
		DataMachineId = 0L;
		SequenceNumber = 0L;
	}

	/// <summary>
	/// Only when this instance has data does it replace the target's dictionary with clones of
	/// every group. Otherwise the target is left unchanged. DataMachineId and SequenceNumber are
	/// not copied.
	/// </summary>
	public override void MergeInto(AccessFilter target)
	{
		MachineAccessState state = target as MachineAccessState;
		if (HasData)
		{
			state.RowsByKey = new System.Collections.Generic.Dictionary<int, AccessRowGroup>(2);
			foreach (System.Collections.Generic.KeyValuePair<int, AccessRowGroup> item in RowsByKey)
			{
				AccessRowGroup value = item.Value.CloneGroup();
				state.RowsByKey.Add(item.Key, value);
			}
		}
	}

	/// <summary>
	/// Needs Creator when the store does not exist yet. Rows are emptied but keys stay, so HasData
	/// remains true once the dictionary exists.
	/// </summary>
	public override void Clear()
	{
		RecordSharingStore crud = Crud;
		crud.Clear();
		if (RowsByKey != null)
		{
			foreach (System.Collections.Generic.KeyValuePair<int, AccessRowGroup> item in RowsByKey)
			{
				item.Value.Clear2();
			}
		}
		DataMachineId = 0L;
		SequenceNumber = 0L;
	}

	/// <summary>
	/// RowsByKey must be non-null, because its keys are joined into the query text. Each fetched
	/// row is appended to the group for its MasterTableId (0 when missing), and rows whose key has
	/// no group are dropped. Existing rows are kept, so two loads without Clear hold both result
	/// sets. The method always returns true.
	/// </summary>
	public bool LoadMachineRows(System.Data.SqlClient.SqlConnection connection, System.Data.SqlClient.SqlTransaction transaction, long dataMachineId, long sequenceNumber)
	{
		using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("", connection, transaction))
		{
			Crud.UseCommand(cmd);
			// The format receives three field names from the store, the two ids, and the
			// registered keys joined by a string-table separator in dictionary order.
			string text = string.Format(StringTableLoader.GetString(46630), Crud.FindOrAddField(StringTableLoader.GetString(46536)).Name, dataMachineId, Crud.FindOrAddField(StringTableLoader.GetString(46567)).Name, sequenceNumber, Crud.FindOrAddField(StringTableLoader.GetString(46590)).Name, string.Join(StringTableLoader.GetString(30457), RowsByKey.Keys));
			string cmdText = StringTableLoader.GetString(46478);
			foreach (RecordSharingStore.SharedRecord item in Crud.GetSharedRecords(text, cmdText))
			{
				int key = SecureRecordBase.DataColumn.ToInt32Value(item.MasterTableId, 0);
				if (RowsByKey.TryGetValue(key, out var value))
				{
					value.Rows.Add(item);
				}
			}
		}
		DataMachineId = dataMachineId;
		SequenceNumber = sequenceNumber;
		return true;
	}

	/// <summary>
	/// MergeSetsFull diffs this state's groups against eq's. It is passed an OwnerId comparison, a
	/// Rights comparison (null Rights counts as 0), and a callback that copies RecordId from the
	/// first record to the second. Each list stays null when nothing falls into it.
	/// </summary>
	public bool PersistChanges(System.Data.SqlClient.SqlTransaction transaction, MachineAccessState eq)
	{
		bool result = false;
		using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("", transaction.Connection, transaction))
		{
			Crud.UseCommand(cmd);
			System.Collections.Generic.List<RecordSharingStore.SharedRecord> add = null;
			System.Collections.Generic.List<RecordSharingStore.SharedRecord> update = null;
			System.Collections.Generic.List<RecordSharingStore.SharedRecord> delete = null;
			AccessFilter.MergeSetsFull(ref add, ref update, ref delete, RowsByKey, eq.RowsByKey, (RecordSharingStore.SharedRecord a, RecordSharingStore.SharedRecord b) => ModelHelpers.SysString.Equals((string)a.OwnerId, (string)b.OwnerId), (RecordSharingStore.SharedRecord a, RecordSharingStore.SharedRecord b) => SecureRecordBase.DataColumn.ToInt32Value(a.Rights, 0) == SecureRecordBase.DataColumn.ToInt32Value(b.Rights, 0), (RecordSharingStore.SharedRecord a, RecordSharingStore.SharedRecord b) =>
			{
				b.RecordId = a.RecordId;
			});
			// Deletions run first, then updates, then insertions, and each pass prepares the
			// store's command before its loop. The method returns true if any of the three lists
			// was non-null.
			if (delete != null)
			{
				Crud.BuildLookupCommand();
				foreach (RecordSharingStore.SharedRecord item in delete)
				{
					Crud.DeleteSingleRecord(item);
				}
				result = true;
			}
			if (update != null)
			{
				Crud.BuildSelectCommand();
				foreach (RecordSharingStore.SharedRecord item2 in update)
				{
					Crud.DeleteRecord(item2);
				}
				result = true;
			}
			if (add != null)
			{
				Crud.BuildUpdateCommand();
				foreach (RecordSharingStore.SharedRecord item3 in add)
				{
					Crud.InsertRecord(item3);
				}
				result = true;
			}
		}
		return result;
	}

	public bool HasData => RowsByKey != null;

	/// <summary>
	/// Creates the dictionary on first use and adds an empty group only for a new key. A key that
	/// is already present keeps its group and rows.
	/// </summary>
	public void AddField(int masterTableId, Valraria.Model.MxFieldSchema nameCol)
	{
		if (RowsByKey == null)
		{
			RowsByKey = new System.Collections.Generic.Dictionary<int, AccessRowGroup>(2);
		}
		if (!RowsByKey.ContainsKey(masterTableId))
		{
			RowsByKey.Add(masterTableId, CreateField(masterTableId, nameCol));
		}
	}

	/// <summary>
	/// Returns an empty group, and neither argument changes the result.
	/// </summary>
	internal AccessRowGroup CreateField(int masterTableId, Valraria.Model.MxFieldSchema nameCol)
	{
		return new AccessRowGroup();
	}

	/// <summary>
	/// True once key 1001 is registered, even when its group holds no rows.
	/// </summary>
	internal bool HasAccountManager
	{
		get
		{
			if (RowsByKey == null)
			{
				return false;
			}
			return RowsByKey.ContainsKey(1001);
		}
	}

	/// <summary>
	/// Unlike AddField, this needs RowsByKey to exist already. It adds a row with rights 0 without
	/// looking for an existing owner, so repeated calls with one name add duplicate rows.
	/// </summary>
	public void AddAccountManager(string alternateKeyName)
	{
		if (!RowsByKey.TryGetValue(1001, out var value))
		{
			value = new AccessRowGroup();
			RowsByKey.Add(1001, value);
		}
		RecordSharingStore.SharedRecord item = RecordSharingStore.CreateRecord(DataMachineId, SequenceNumber, 1001, alternateKeyName, 0);
		value.Rows.Add(item);
	}

	/// <summary>
	/// The key stays registered, so HasAccountManager remains true afterward.
	/// </summary>
	public void RemoveAccountManager()
	{
		if (RowsByKey.TryGetValue(1001, out var value))
		{
			value.Clear2();
		}
	}

	/// <summary>
	/// Yields every key 1001 owner whatever its rights. As an iterator it reads RowsByKey only when
	/// enumeration starts.
	/// </summary>
	public System.Collections.Generic.IEnumerable<string> GetManagerOwners()
	{
		if (RowsByKey.TryGetValue(1001, out var accountAK))
		{
			foreach (RecordSharingStore.SharedRecord item in accountAK.Rows)
			{
				yield return SecureRecordBase.DataColumn.ToStringValue(item.OwnerId, null);
			}
		}
	}

	internal bool HasSecAccess
	{
		get
		{
			if (RowsByKey == null)
			{
				return false;
			}
			return RowsByKey.ContainsKey(1);
		}
	}

	/// <summary>
	/// Returns without change unless key 1 is registered. The first row whose owner matches gets
	/// bit 1 ORed into its Rights, so Rights 2 becomes 3. When no row matches, a new row with
	/// Rights 1 is added.
	/// </summary>
	internal void AddViewRight(string ownerId)
	{
		if (!RowsByKey.TryGetValue(1, out var value))
		{
			return;
		}
		foreach (RecordSharingStore.SharedRecord row in value.Rows)
		{
			if (ModelHelpers.SysString.Equals(SecureRecordBase.DataColumn.ToStringOrDefault(row.OwnerId, null), ownerId))
			{
				row.Rights = SecureRecordBase.DataColumn.BoxIntForDbType(1 | SecureRecordBase.DataColumn.ToInt32Value(row.Rights, 0), System.Data.SqlDbType.Int);
				return;
			}
		}
		RecordSharingStore.SharedRecord item = RecordSharingStore.CreateRecord(DataMachineId, SequenceNumber, 1, ownerId, 1);
		value.Rows.Add(item);
	}

	/// <summary>
	/// Yields owners whose Rights has bit 1 set. A row with Rights 3 appears here and also in
	/// GetEditOwners.
	/// </summary>
	internal System.Collections.Generic.IEnumerable<string> GetViewOwners()
	{
		if (RowsByKey.TryGetValue(1, out var secAccessAK))
		{
			foreach (RecordSharingStore.SharedRecord item in secAccessAK.Rows)
			{
				if ((SecureRecordBase.DataColumn.ToInt32Value(item.Rights, 0) & 1) != 0)
				{
					yield return SecureRecordBase.DataColumn.ToStringValue(item.OwnerId, null);
				}
			}
		}
	}

	/// <summary>
	/// Same as AddViewRight but with bit 2: Rights 1 becomes 3, and a new owner gets Rights 2.
	/// </summary>
	internal void AddEditRight(string ownerId)
	{
		if (!RowsByKey.TryGetValue(1, out var value))
		{
			return;
		}
		foreach (RecordSharingStore.SharedRecord row in value.Rows)
		{
			if (ModelHelpers.SysString.Equals(SecureRecordBase.DataColumn.ToStringOrDefault(row.OwnerId, null), ownerId))
			{
				row.Rights = SecureRecordBase.DataColumn.BoxIntForDbType(2 | SecureRecordBase.DataColumn.ToInt32Value(row.Rights, 0), System.Data.SqlDbType.Int);
				return;
			}
		}
		RecordSharingStore.SharedRecord item = RecordSharingStore.CreateRecord(DataMachineId, SequenceNumber, 1, ownerId, 2);
		value.Rows.Add(item);
	}

	internal System.Collections.Generic.IEnumerable<string> GetEditOwners()
	{
		if (RowsByKey.TryGetValue(1, out var secAccessAK))
		{
			foreach (RecordSharingStore.SharedRecord item in secAccessAK.Rows)
			{
				if ((SecureRecordBase.DataColumn.ToInt32Value(item.Rights, 0) & 2) != 0)
				{
					yield return SecureRecordBase.DataColumn.ToStringValue(item.OwnerId, null);
				}
			}
		}
	}

	/// <summary>
	/// The key stays registered, so HasSecAccess remains true and AddViewRight and AddEditRight can
	/// still add rows.
	/// </summary>
	internal void RemoveSecurityRows()
	{
		if (RowsByKey.TryGetValue(1, out var value))
		{
			value.Clear2();
		}
	}

	public System.Func<RecordSharingStore> Creator
	{
		get
		{
			return creator;
		}
		set
		{
			creator = value;
		}
	}

	/// <summary>
	/// Built from Creator on first access and reused after that. If Creator was never set, invoking
	/// the null delegate throws.
	/// </summary>
	internal RecordSharingStore Crud => crudInstance ?? (crudInstance = Creator());
}
