/*
 * A list of sharing records that can be copied, cleared, turned into joined owner ids, and
 * compared by owner with another set.
 */
using Valraria.Model;
internal class RowSet
{
	public System.Collections.Generic.List<RecordSharingStore.SharedRecord> Rows = new System.Collections.Generic.List<RecordSharingStore.SharedRecord>();

	/// <summary>
	/// The copy gets a new list filled with each record's Clone.
	/// </summary>
	public RowSet Clone()
	{
		return new RowSet
		{
			Rows = new System.Collections.Generic.List<RecordSharingStore.SharedRecord>(System.Linq.Enumerable.Select(Rows, (RecordSharingStore.SharedRecord x) => x.Clone()))
		};
	}

	/// <summary>
	/// The null check is needed because Rows is a public field that can be reassigned.
	/// </summary>
	public void ClearRows()
	{
		if (Rows != null)
		{
			Rows.Clear();
		}
	}

	/// <summary>
	/// An empty set gives DBNull.Value rather than an empty string. Otherwise the owner ids are
	/// joined in list order with a string-table separator.
	/// </summary>
	public object JoinOwnerIds(int elementType)
	{
		if (Rows.Count == 0)
		{
			return System.DBNull.Value;
		}
		return string.Join(StringTableLoader.GetString(29850), System.Linq.Enumerable.Select(Rows, (RecordSharingStore.SharedRecord m) => m.OwnerId.ToString()));
	}

	/// <summary>
	/// Compares owners only. Source rows with no matching owner here go to delRow, and rows here
	/// with no match in the source go to addRow, while updateRow is left as passed. For example,
	/// this set {a,b} against source {b,c} gives add {a} and delete {c}.
	/// </summary>
	public void MergeWith(ref System.Collections.Generic.List<RecordSharingStore.SharedRecord> addRow, ref System.Collections.Generic.List<RecordSharingStore.SharedRecord> updateRow, ref System.Collections.Generic.List<RecordSharingStore.SharedRecord> delRow, RowSet srcEmail)
	{
		bool flag;
		foreach (RecordSharingStore.SharedRecord email in srcEmail.Rows)
		{
			flag = false;
			foreach (RecordSharingStore.SharedRecord item in Rows)
			{
				if (ModelHelpers.SysString.Equal((string)email.OwnerId, (string)item.OwnerId))
				{
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				EnsureList(ref delRow).Add(email);
			}
		}
		foreach (RecordSharingStore.SharedRecord email2 in Rows)
		{
			flag = false;
			foreach (RecordSharingStore.SharedRecord item2 in srcEmail.Rows)
			{
				if (ModelHelpers.SysString.Equal((string)item2.OwnerId, (string)email2.OwnerId))
				{
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				EnsureList(ref addRow).Add(email2);
			}
		}
	}

	/// <summary>
	/// Creates the list on the first call and returns the same one afterward, so a list that never
	/// receives a record stays null.
	/// </summary>
	public static System.Collections.Generic.List<RecordSharingStore.SharedRecord> EnsureList(ref System.Collections.Generic.List<RecordSharingStore.SharedRecord> workingList)
	{
		if (workingList == null)
		{
			workingList = new System.Collections.Generic.List<RecordSharingStore.SharedRecord>();
		}
		return workingList;
	}
}
