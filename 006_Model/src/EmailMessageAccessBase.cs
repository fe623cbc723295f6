/*
 * Maps email message objects to and from positional value arrays through column bindings.
 * MapRecord and MapFields copy row columns into an object, CopyPropertiesToArray copies object
 * properties into an array, and FillDefaultValues seeds a new record's array before those
 * properties are copied over it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using Valraria.Model;

internal class EmailMessageAccessBase : AccessBase
{
	public EmailMessageAccessBase(IAccessContext context): base(context)
	{}

	/// <summary>
	/// Returns so as passed; a null fields list leaves it unchanged.
	/// </summary>
	public EmailMessageObject MapRecord(IDataRecord reader, IEnumerable<SecureRecordBase.ColumnBinding> fields, EmailMessageObject so)
	{
		if (fields != null)
			MapFields((pos) => reader[pos], fields, so);
		return so;
	}

	internal void MapFields(Func<int, object> read, IEnumerable<SecureRecordBase.ColumnBinding> fields, EmailMessageObject so)
	{
		foreach (var f in fields)
		{
			f.ReadInto(read, so[f.ID]);
		}
	}

	internal void CopyPropertiesToArray(IEmailMessageObject o, IEnumerable<SecureRecordBase.ColumnBinding> fields, object[] values)
	{
		foreach (var f in fields)
		{
			f.WriteFrom((pos, x) => { values[pos] = x; }, ((IMultiValue)o).Property<IValue>(f.ID));
		}
	}
	/*
	 * Assign default values of a new record to the values array
	 */
	internal void FillDefaultValues(IEmailMessageObject o, SqlTransaction t, SqlClauseBuilder builder, object[] values)
	{
		// Now from this date-time context stamps slots 5, 29 and 31; slots 0, 14 to 19 and 34 stay
		// null.
		var context = ((DateTimeSchema)o.Schema[StringTableLoader.GetString(17713)]).DateTimeContext;
		
		values[1] = ResolveTableName(t);
		values[2] = 0;

		long first, last;
		AccessBase.AllocateDefaultIdRange(t, 63, out first, out last);
		values[3] = first;
		values[4] = last;
		values[5] = context.Now;
		values[6] = DBNull.Value;
		values[7] = 0;
		values[8] = 0;
		values[9] = DBNull.Value;
		values[10] = "";
		values[11] = 0;
		values[12] = 0;
		values[13] = "";
		values[20] = 1;
		values[21] = "";
		values[22] = 0;
		values[23] = 0;
		values[24] = "";
		values[25] = 0;
		values[26] = "";
		values[27] = 0;
		values[28] = this.Context.CurrentUserId ;
		values[29] = context.Now ;
		values[30] = this.Context.CurrentUserId ;
		values[31] = context.Now ;
		values[32] = this.Context.CurrentUserId ;
		values[33] = 0;
	}

	/// <summary>
	/// The transaction is not used; the generated value becomes slot 1, which Create later assigns
	/// as the first part of the key.
	/// </summary>
	protected String ResolveTableName(SqlTransaction t)
	{
		return GenerateUniqueKey(StringTableLoader.GetString(129218));
	}
}
