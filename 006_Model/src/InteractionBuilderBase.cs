/*
 * Turns grouped database rows into InteractionObject instances, using the schema fetched at
 * construction and the column bindings held in Columns. BuildObject takes the rows of one item and
 * picks the row for the current user. For appointments and tasks it returns null when read access
 * is denied; otherwise it builds the type-specific key and copies the bound columns from that row.
 * BuildFromRecord copies bound columns from a single data record and does no permission check.
 * Columns must be assigned before either builder runs, and BuildFromRecord returns a bare object
 * while it is null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Security;


/// <summary>
///   A helper base class that help fetch data from valraria database.</summary>
class InteractionBuilderBase : AccessBase
{
	/// <summary>
	/// Entity-type codes are compared against the first row's EntityType column. Any other value is
	/// built as a phone log.
	/// </summary>
	const int AppointmentEntityType = 10;
	const int TaskEntityType = 15;

	protected InteractionSchema Schema;
	protected IScope Scope;
	protected List<SecureRecordBase.ColumnBinding> Columns;



	/// <summary>
	///   A constructor that should be called by the derived class to do post initialization.</summary>
	///<param name="c">
	///   The access context where the session can obtain the services data.</param>
	public InteractionBuilderBase(IAccessContext c)
	: base(c)
	{
		Schema = Valraria.Model.ModelHelpers.GetSchema<InteractionSchema>(c);
	}

	public InteractionObject BuildObject(RecordList buffer)
	{
		// The buffer must not be empty, because its first row decides the entity type for the
		// whole group.
		bool isAppointment = SecureRecordBase.DataColumn.ToInt32Value(buffer[0].EntityType, null) == AppointmentEntityType;
		bool isTask = SecureRecordBase.DataColumn.ToInt32Value(buffer[0].EntityType, null) == TaskEntityType;
		// Picks the row to build from. For appointments, a user-owned row matching the current
		// user is preferred (see FindFirstMatch).
		ActivityStore.ActivityRecord record = buffer.FindFirstMatch(Valraria.Model.Extensions.AsEnumerable<string>(Context.CurrentUserId));

		if (record == null)
		{
			return null;
		}

		InteractionObject item;
		if (isAppointment)
		{
			// The appointment check uses the owner ids of all user-owned rows in the buffer, not
			// just the chosen row.
			IApptSecDescriptor apptSecurity = buffer.CreateApptSecDescriptor(record);
			if (!Context.Security.ApptHandler.CanRead(apptSecurity))
			{
				return null;
			}
		}
		else if (isTask)
		{
			ISecDataDescriptor secDescriptor = new ValrariaDataTaskExtensions.SecDescriptor(SecureRecordBase.DataColumn.ToStringValue(record.OwnerId, null));
			if (!Context.Security.TaskHandler.CanRead(secDescriptor))
			{
				return null;
			}
		}

		item = Schema.CreateObject<InteractionObject>();

		if (isAppointment)
		{
			var key = new AppointmentKey();
			key.Assign(SecureRecordBase.DataColumn.ToStringValue(record.KeyId, null), SecureRecordBase.DataColumn.ToInt32Value(record.KeyNumber, null), SecureRecordBase.DataColumn.ToStringValue(record.OwnerId, null));
			item.Key.TryParse(key.Value);
		}
		else if (SecureRecordBase.DataColumn.ToInt32Value(buffer[0].EntityType, null) == TaskEntityType)
		{
			var key = new TaskKey();
			key.Assign(SecureRecordBase.DataColumn.ToInt32Value(record.KeyNumber, null));
			item.Key.TryParse(key.Value);
		}
		else // PhoneLog
		{
			var key = new PhoneLogKey();
			key.Assign(SecureRecordBase.DataColumn.ToStringValue(record.KeyId, null), SecureRecordBase.DataColumn.ToInt32Value(record.KeyNumber, null));
			item.Key.TryParse(key.Value);
		}

		object GetValue(int column)
		{
			return record.Data[column];
		}

		foreach (var property in Columns)
		{
			// One field, chosen by a string-table code, is left out of the copy. Every other
			// binding reads from the chosen row's Data by column index.
			if (!FieldCode.Equals(StringTableLoader.GetString(16879), property.ID))
			{
				property.ReadInto(GetValue, item.Property<IValue>(property.ID));
			}
		}

		return item;
	}

	public InteractionObject BuildFromRecord(IDataRecord record)
	{
		InteractionObject item = Schema.CreateObject<InteractionObject>();

		if (Columns != null)
		{
			object GetValue(int column)
			{
				return record[column];
			}

			FillFields(GetValue, Columns, item);
		}

		return item;
	}

	internal void FillFields(Func<int, object> readValue, IEnumerable<SecureRecordBase.ColumnBinding> properties, InteractionObject item)
	{
		foreach (var property in properties)
		{
			property.ReadInto(readValue, item[property.ID]);
		}
	}
}
