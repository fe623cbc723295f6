/*
 * Collects consecutive result rows that belong to one interaction and then chooses among them.
 * ReadRow always adds a row when the list is empty. After that it adds a row only when the row is
 * an appointment whose type, key number and key id match the first row. A false result tells the
 * caller to build the current group and start a new one. FindFirstMatch, OwnerIds and
 * CreateApptSecDescriptor then read the group to choose the row to build from and to describe who
 * may see it. OwnerIdComparer treats rows with equal owner ids as duplicates.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valraria.Model;
using Valraria.Model.Security;

class RecordList : List<ActivityStore.ActivityRecord>
{
	public const int DefaultCapacity = 16;

	const int AppointmentEntityType = 10;
	const int UserOwnerType = 0;

	public bool HasValue => Count > 0;

	public RecordList()
	{
	}

	public RecordList(int capacity)
		:base(capacity)
	{
	}

	public bool MatchesKey(int entityType, string keyId, int keyNumber)
	{
		if (entityType != (int)this[0].EntityType)
		{
			return false;
		}
		if ((int)this[0].KeyNumber != keyNumber)
		{
			return false;
		}
		if (!ModelHelpers.SysString.Equal(SecureRecordBase.DataColumn.ToStringValue(this[0].KeyId, null), keyId))
		{
			return false;
		}
		return true;
	}

	
	/// <summary>
	/// Reads the first three columns as entity type, key id and key number. For example,
	/// appointment rows (10, "A", 5) and (10, "A", 5) join one list, while (10, "A", 6) returns
	/// false. A row of any other type returns false whenever the list is not empty, so each
	/// non-appointment forms its own group.
	/// </summary>
	public bool ReadRow(IDataRecord reader)
	{
		if (Count > 0)
		{
			if (reader.GetInt32(0) != AppointmentEntityType)
			{
				return false;
			}
			if (!MatchesKey(reader.GetInt32(0), reader.GetString(1), reader.GetInt32(2)))
			{	
				return false;
			}
		}

		var row = new object[reader.FieldCount];
		reader.GetValues(row);
		Add(new ActivityStore.ActivityRecord(row));
		return true;
	}

	public ActivityStore.ActivityRecord FindFirstMatch(IEnumerable<string> ownerIds)
	{
		if (Count == 0)
		{
			return null;
		}

		if (SecureRecordBase.DataColumn.ToInt32Value(this[0].EntityType, null) == AppointmentEntityType)
		{
			ActivityStore.ActivityRecord found;
			if (ownerIds != null)
			{
				// Owner ids are tried in order, so the first id that has a user-owned row wins. If
				// none match, the first user-owned row is used, or null when there is none.
				foreach (var id in ownerIds)
				{
					found = this.FirstOrDefault(c => (SecureRecordBase.DataColumn.ToInt32Value(c.OwnerType, null) == UserOwnerType) &&
						ModelHelpers.SysString.Equal(SecureRecordBase.DataColumn.ToStringValue(c.OwnerId, null), id));
					if (found != null)
					{
						return found;
					}
				}
			}

			found = this.FirstOrDefault((c) => (SecureRecordBase.DataColumn.ToInt32Value(c.OwnerType, null) == UserOwnerType));

			return found;
		}

		return this.FirstOrDefault();
	}

	public IEnumerable<ActivityStore.ActivityRecord> DistinctOwned()
	{
		return this.Where(c => (SecureRecordBase.DataColumn.ToInt32Value(c.OwnerType, null) == UserOwnerType)).Distinct(new OwnerIdComparer());
	}

	public IEnumerable<string> OwnerIds()
	{
		return DistinctOwned().Select(c => SecureRecordBase.DataColumn.ToStringValue(c.OwnerId, null));
	}

	public IApptSecDescriptor CreateApptSecDescriptor(ActivityStore.ActivityRecord item)
	{
		return new Valraria.Model.Access.Sql.AppointmentData.ApptSecDescriptor(Valraria.Model.Extensions.AsEnumerable<string>(string.Empty), OwnerIds(), SecureRecordBase.DataColumn.ToInt32Value(item.Private, null) == 1);
	}
}

class OwnerIdComparer : IEqualityComparer<ActivityStore.ActivityRecord>
{
	public OwnerIdComparer()
	{
	}

	public bool Equals(ActivityStore.ActivityRecord x, ActivityStore.ActivityRecord y)
	{
		return ModelHelpers.SysString.Equal(SecureRecordBase.DataColumn.ToStringValue(x.OwnerId, null), SecureRecordBase.DataColumn.ToStringValue(y.OwnerId, null));
	}

	public int GetHashCode(ActivityStore.ActivityRecord obj)
	{
		return obj.OwnerId.GetHashCode();
	}
}
