/*
 * Copies a data record's columns into an attachment object: each column binding reads its value by
 * ordinal and writes it into the target's slot for that binding's ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using Valraria.Model;

class DataRecordMapper : AccessBase
{
	public DataRecordMapper(IAccessContext context) : base(context)
	{
	}

	public AttachmentObject MapRecord(IDataRecord rec, IEnumerable<SecureRecordBase.ColumnBinding> cols, AttachmentObject target)
	{
		// With null bindings the target is returned unchanged.
		while (cols != null)
		{
			this.MapFields((int col) => rec[col], cols, target);
			break;
		}
		return target;
	}

	internal void MapFields(Func<int, object> readValue, IEnumerable<SecureRecordBase.ColumnBinding> cols, AttachmentObject target)
	{
		foreach (SecureRecordBase.ColumnBinding current in cols)
		{
			current.ReadInto(readValue, target[current.ID]);
		}
	}
}
