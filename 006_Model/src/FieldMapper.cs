/*
 * Converts values in both directions between the model's typed values (keys, strings, numbers,
 * booleans, dates, currencies, locations, option lists and security access lists) and the Mx
 * record fields, with one method for each direction. Methods that write a record field return
 * early when the field is null or not Modifiable. Methods that read a record field clear the
 * target value when the field is null or IsNull. Data-access helpers are created from the shared
 * AccessContext on first use and released in Dispose. OpenOperation brackets a unit of work
 * between OperationStart and OperationEnd on the context's data object.
 */
using System;
using System.Linq;

using Valraria.Authentication;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Security;
using MxObject = Valraria.Model.MxObject;
using MxKey = Valraria.Model.MxKey;

/// <summary>
/// The virtual Copy methods can be overridden by derived mappers. The four protected access fields
/// start null and are filled by the properties at the end of the class.
/// </summary>
internal class FieldMapper : MxDisposable
{
	/// <summary>
	/// Supplies the current user id, the data object and the login string that OpenOperation and
	/// every lazy helper property rely on.
	/// </summary>
	protected AccessContext accessContext;
	protected IDateTimeContext dateTimeContext;
	protected IRecordSource rowRightsAccess;
	protected CurrencyAccess currencyAccess;
	protected UserAccess userAccess;
	protected GroupAccess groupAccess;

	public FieldMapper(AccessContext ctx)
	{
		accessContext = ctx;
	}

	/// <summary>
	/// The operation starts as soon as this returns and ends when the scope is disposed, so callers
	/// wrap their work in a using block.
	/// </summary>
	public IDisposable OpenOperation()
	{
		return new OperationScope(accessContext.ValrariaData, accessContext.LoginString);
	}

	public void CopyKeyToString(MxKey key, MxString field)
	{
		if (field == null) return;
		if (!field.Modifiable) return;
		// A key without a value writes an empty string, so any earlier text in the field is
		// overwritten.
		if (key.HasValue) field.Value = key.Value;
		else field.Value = "";
	}
	/// <summary>
	/// A null or IsNull field clears the key; text that the key cannot parse throws
	/// InvalidKeyException.
	/// </summary>
	public void ParseKeyFromString(MxString field, MxKey key)
	{
		if ((field != null) && !field.IsNull)
		{
			if (!key.TryParse(field.Value)) throw new InvalidKeyException();
		}
		else key.Clear();
	}
	/// <summary>
	/// With fix true the key form is written (Value, or Uid2Key of the id); with fix false the raw
	/// uid is written. A current-user expression is replaced by the actual current user id, so the
	/// record stores a concrete user.
	/// </summary>
	public void CopyUidToString(UidKey key, MxString field, bool fix)
	{
		if (field == null) return;
		if (!field.Modifiable) return;
		if (key.HasValue)
		{
			if (UidKey.IsCurrentUserExpression(key))
			{
				field.Value = fix ? UidKey.Uid2Key(accessContext.CurrentUserId) : accessContext.CurrentUserId;
			}
			else field.Value = fix ? key.Value : key.Uid;
		}
		else field.Value = "";
	}
	/// <summary>
	/// With fix true the text must parse as a key or InvalidKeyException is thrown; with fix false
	/// the text is assigned as it stands, without checking.
	/// </summary>
	public void ParseUidFromString(MxString field, bool fix, UidKey key)
	{
		if ((field != null) && !field.IsNull)
		{
			if (fix)
			{
				if (!key.TryParse(field.Value)) throw new InvalidKeyException();
			}
			else key.Assign(field.Value);
		}
		else key.Clear();
	}
	public void AssignStringToMutable(MxString field, Mutable obj)
	{
		var ekey = field;
		if ((field != null) && !field.IsNull)
		{
			// Registered key types are tried in order, and the first MxEntityKeyBase whose
			// TryParse accepts the text becomes the anchor. If none accepts it, the text is
			// wrapped in a plain MxEntityKey.
			var key = ModelHelpers.Keys.FirstOrDefault(k => k is MxEntityKeyBase && (k as MxEntityKeyBase).TryParse(ekey.Value));
			if (key != null)
			{
				obj.Anchor = key;
			}
			else obj.Anchor = new MxEntityKey(ekey.Value);
		}
		else obj.Clear();
	}
	/// <summary>
	/// Resolve the parent key of an object from its "ParentKey" or else its "Parent" property, as an <see cref="MxKey"/>, an <see cref="MxEntityKey"/> or an <see cref="MxObject"/>.
	/// </summary>
	public string GetParentKey(IObject value, string keyProperty = "ParentKey", string parentProperty = "Parent")
	{
		Mutable mutable;
		if (value.HasPropertyValue(keyProperty)) mutable = value.Property<Mutable>(keyProperty);
		else if (value.HasPropertyValue(parentProperty)) mutable = value.Property<Mutable>(parentProperty);
		else return null;
		// The anchor wins over the attached object when both are set.
		var e = mutable.Anchor ?? mutable.Object;
		if (e is MxKey key)
		{
			// A key with text returns it directly. An entity key without text is rebuilt by
			// finding the first registered key type whose Assign accepts its entity type, id and
			// number; if none does, the result is null.
			if (key.Value != null) return key.Value;
			else if (e is MxEntityKey ekey) return ModelHelpers.Keys.FirstOrDefault(k => k is MxEntityKeyBase && (k as MxEntityKeyBase).Assign(ekey.EntityType, ekey.Id, ekey.Number))?.Value;
		}
		else if (e is MxObject obj) return obj.GetKey().Value;
		return null;
	}
	public void CopyIntegerValue(IIntegerValue value, MxInteger field)
	{
		if (field == null) return;
		if (!field.Modifiable) return;
		// A missing value leaves the field untouched, unlike the string copies, which write an
		// empty string.
		if (value.HasValue) field.Value = value.Value;
	}
	public void CopyIntegerField(MxInteger field, IIntegerValue value, IScope scope)
	{
		if ((field != null) && !field.IsNull) value.Value = field.Value;
		else value.Clear();
	}
	public void CopyIntegerToRef(MxInteger field, RefIntegerField value, IScope scope)
	{
		if ((field != null) && !field.IsNull) value.Value = field.Value;
		else value.Clear();
	}
	public void CopyLongToInteger(ILongValue value, MxInteger field)
	{
		if (field == null) return;
		if (!field.Modifiable) return;
		if (value.HasValue) field.Value = (int)value.Value;
	}

	public void CopyIntegerToLong(MxInteger field, ILongValue value, IScope scope)
	{
		if ((field != null) && !field.IsNull) value.Value = (uint)field.Value;
		else value.Clear();
	}

	/// <summary>
	/// A null string is stored as an empty string rather than left unchanged.
	/// </summary>
	protected void SetStringValue(string value, MxString field)
	{
		if (field == null) return;
		if (!field.Modifiable) return;
		if (value != null) field.Value = value;
		else field.Value = "";
	}
	/// <summary>
	/// Copy a <see cref="StringValue"/> value into a generic <see cref="MxString"/> field.
	/// </summary>
	public virtual void CopyStringValue(StringValue value, MxString field)
	{
		SetStringValue(value.Value, field);
	}
	/// <summary>
	/// Retrieve a string field into an <see cref="StringValue"/> value.
	/// </summary>
	public virtual void CopyStringField(MxString field, StringValue value)
	{
		// Missing text clears the value only when the schema is nullable; otherwise the value
		// becomes an empty string.
		if ((field != null) && !field.IsNull) value.Value = field.Value;
		else if (!value.Schema.Nullable)
		{
			value.Value = "";
		}
		else value.Clear();
	}

	public void CopyAddressLocation(Address field, IGeoLocation value)
	{
		// The address is expected to hold MxDouble subfields named Latitude and Longitude.
		var latitude = ((MxDouble)field.FieldList["Latitude"]).Value;
		var longitude = ((MxDouble)field.FieldList["Longitude"]).Value;
		// A zero in either coordinate counts as no location. For example, latitude 0 with
		// longitude 12.5 clears the value.
		if ((latitude != 0) && (longitude != 0)) value.Assign(latitude, longitude);
		else value.Clear();
	}
	/// <summary>
	/// A cleared location is stored as 0,0, which CopyAddressLocation reads back as no location.
	/// </summary>
	public void CopyLocationToAddress(IGeoLocation value, Address field)
	{
		if (value.HasValue)
		{
			((MxDouble)field.FieldList["Latitude"]).Value = value.Property<INumeric>("Latitude").Value;
			((MxDouble)field.FieldList["Longitude"]).Value = value.Property<INumeric>("Longitude").Value;
		}
		else
		{
			((MxDouble)field.FieldList["Latitude"]).Value = 0;
			((MxDouble)field.FieldList["Longitude"]).Value = 0;
		}
	}

	public virtual void CopyTableToEnumField(MxTable field, StringEnumField value)
	{
		// The list is cleared first, so a null or IsNull field yields an empty list.
		value.Clear();
		if ((field != null) && !field.IsNull)
		foreach (Option opt in field.Items)
			value.Add(new StringItemKey(opt.FieldValue));
	}
	/// <summary>
	/// Replaces the field's options with the chosen keys of the list; keys that the schema's items
	/// don't hold are skipped. The reverse of CopyTableToEnumField.
	/// </summary>
	public virtual void CopyEnumFieldToTable(StringEnumField value, MxTable field)
	{
		if (field == null)
			return;
		// Existing options are dropped before the chosen keys are added, so the table mirrors the
		// list exactly.
		field.Items.Clear();
		foreach (StringItemKey key in value)
		{
			StringItem item;
			if (value.Schema.Items.TryGetValue(key, out item))
				field.Items.Add(new Option(field.OptionListId, item.Value, key.Value));
		}
	}
	public virtual void CopyBooleanToField(BooleanFieldValue value, MxField field)
	{
		if (field == null) return;
		if (!field.Modifiable) return;
		// Table-typed booleans can only be read (see CopyFieldToBoolean), so writing one throws.
		if (value.Schema.Type == BooleanSchema.SchemaType.Table)
		{
			throw new NotSupportedException();
		}
		if (value.HasValue)
		{
			// Integer fields store 1 for true and 0 for false; other field types are left
			// unchanged.
			if (field is MxInteger mi) mi.Value = value.Value ? 1 : 0;
			else if (field is MxBoolean mb) mb.Value = value.Value;
		}
	}
	public virtual void CopyFieldToBoolean(MxField field, BooleanFieldValue value, IScope scope)
	{
		if ((field != null) && !field.IsNull)
		{
			if (value.Schema.Type == BooleanSchema.SchemaType.Table)
			{
				if (field is MxTable table)
				{
					// Only the first option is checked: the value is true when that option's value
					// equals the schema's True key. An empty table clears the value. A non-table
					// field under a table schema leaves the value untouched.
					if (table.Items.Count > 0) value.Value = value.Schema.True.Key == table.Items[0].FieldValue;
					else value.Clear();
				}
			}
			else
			{
				// Any positive integer reads as true; zero and negative integers read as false.
				if (field is MxInteger mi) value.Value = mi.Value > 0;
				else if (field is MxBoolean mb) value.Value = mb.Value;
			}
		}
		else value.Clear();
	}
	public virtual void CopyDateTimeToField(DateTimeField value, MxDateTime field)
	{
		if (field == null) return;
		if (!field.Modifiable) return;
		if (value.HasValue)
		{
			var datetime = value.Value;
			if (value.HasDate)
			{
				if (value.HasTime)
				{
					// Output is month first with a 12-hour clock and AM/PM, so a time of 14:05:30
					// is written as 2:05 PM and its seconds are lost.
					if (value.Schema.IgnoreYear) field.Value = datetime.ToString("MM/dd h:mm tt"); // Ignore year and seconds!
					else field.Value = datetime.ToString("MM/dd/yyyy h:mm tt"); // Ignore seconds!
				}
				else
				{
					if (value.Schema.IgnoreYear) field.Value = datetime.ToString("MM/dd"); // Ignore year!
					else field.Value = datetime.ToString("MM/dd/yyyy");
				}
			}
			else throw new NotSupportedException();
		}
		else field.Value = "";
	}
	public virtual void CopyFieldToDateTime(MxDateTime field, DateTimeField value)
	{
		if (field != null && !field.IsNull)
		{
			if ((!string.IsNullOrEmpty(field.TimeValue)))
			{
				DateTime datetime; bool datemod, timemod;
				// With one dash, or none (both indexes are -1), the date has no year, so the
				// context's current year is prefixed. For example, "03-15" becomes "<year>-03-15".
				if (field.DateValue.IndexOf('-') == field.DateValue.LastIndexOf('-'))
				{
					// If parsing fails, the method returns and the previous value stays.
					if (!DateTimeSchema.TryParseAny(out datetime, out datemod, out timemod, $"{value.Schema.DateTimeContext.Now.Year}-{field.DateValue} {field.TimeValue}", value.Schema.DateTimeContext.IsDatabaseUtc)) return;
				}
				else
				{
					if (!DateTimeSchema.TryParseAny(out datetime, out datemod, out timemod, $"{field.DateValue} {field.TimeValue}", value.Schema.DateTimeContext.IsDatabaseUtc)) return;
				}
				// Both a date part and a time part must have been recognised, or
				// NotSupportedException is thrown.
				if (datemod && timemod) value.SetDateTime(datetime);
				else throw new NotSupportedException();
			}
			else
			{
				if (!string.IsNullOrEmpty(field.DateValue))
				{
					DateTime date;
					// Two or more dashes mean the year is present, so the text is parsed as it
					// stands.
					if (field.DateValue.IndexOf('-') != field.DateValue.LastIndexOf('-'))
					{
						if (!DateTimeSchema.TryParseFallback(out date, $"{field.DateValue}", value.Schema.DateTimeContext.IsDatabaseUtc)) return;
					}
					else if (!DateTimeSchema.TryParseFallback(out date, $"{value.Schema.DateTimeContext.Now.Year}-{field.DateValue}", value.Schema.DateTimeContext.IsDatabaseUtc)) return;
					value.SetDate(date);
				}
				else value.Clear();
			}
		}
		else value.Clear();
	}
	public virtual void CopyDurationToField(Duration value, MxDuration field)
	{
		if (field == null) return;
		if (!field.Modifiable) return;
		if (value.HasValue)
		{
		}
	}
	public virtual void CopyFieldToDuration(MxDuration field, Duration value)
	{
		if ((field != null) && !field.IsNull) value.Value = field.Value;
		else value.Clear();
	}

	public virtual void CopyNumericToDouble(Numeric value, MxDouble field)
	{
		if (field == null) return;
		if (!field.Modifiable) return;
		if (value.HasValue) field.Value = value.Value;
	}

	public virtual void CopyDoubleToNumeric(MxDouble field, Numeric value, IScope scope)
	{
		if ((field != null) && !field.IsNull) value.Value = field.Value;
		else value.Clear();
	}

	public virtual void CopyDoubleToNumericField(MxDouble field, NumericField value)
	{
		if ((field != null) && !field.IsNull) value.Value = field.Value;
		else value.Clear();
	}

	public virtual void CopyCurrencyToDouble(ICurrency value, MxDouble field)
	{
		if (field == null) return;
		if (!field.Modifiable) return;
		if (value.HasValue) field.Value = value.Value;
	}

	public virtual void CopyDoubleToCurrency(MxDouble field, ICurrency value, IScope scope)
	{
		// The currency code is not stored in the field. On read it is set to the schema's
		// corporate currency before the amount.
		if ((field == null) || field.IsNull) value.Clear();
		else
		{
			value.CurrencyCode = ((CurrencySchema)value.Schema).GetCorporateCurrencyCode();
			value.Value = field.Value;
		}
	}

	public void ApplySecAccess(MxString field, bool uid, ISecAccess access)
	{
		// Null or empty text makes the access list public instead of adding a member.
		if ((field != null) && !string.IsNullOrEmpty(field.Value))
		{
			var key = access.Schema.Item.CreateObject<UidKey>();
			// The uid flag chooses between parsing the text as key form and assigning it as a raw
			// uid.
			if (uid) key.TryParse(field.Value); else key.Assign(field.Value);
			access.Add(key);
		}
		else access.MakePublic();
	}
	public void ApplySecAccess2Lvl(MxString field1, MxString field2, ISecAccess2Lvl access)
	{
		// The full list is filled first. If it ends up public, the read list is made public as
		// well, and the second field is ignored.
		ApplySecAccess(field1, true, access.Property<SecAccessList>("FullAccess"));
		if (access.Property<SecAccessList>("FullAccess").IsPublic) access.Property<SecAccessList>("ReadAccess").MakePublic();
		else ApplySecAccess(field2, true, access.Property<SecAccessList>("ReadAccess"));
	}
	public void CopyFirstAccessKey(ISecAccess access, bool uid, MxString field)
	{
		// A list without a value leaves the field untouched. A public list writes an empty string.
		// Otherwise only the first member is written.
		if (access.HasValue)
		{
			if (!field.Modifiable) return;
			if (!access.IsPublic)
			{
				field.Value = uid ? access.First().Value : access.First().Uid;
			}
			else field.Value = "";
		}
	}

	/// <summary>
	/// A single member is written directly. Two or more write a marker key to the field and record
	/// every member in rights. rights is created on demand, and the ref lets the caller receive it.
	/// </summary>
	public void WriteFullAccessRights(ISecAccess access, MxString field, ref EntityRights rights)
	{
		if (access.HasValue)
		{
			if (!field.Modifiable) return;
			if (!access.IsPublic)
			{
				if (access.Count() > 1)
				{
					if (rights == null) rights = new EntityRights();
					field.Value = UidKey.Uid2Key("(MULTIPLE)"); //Placeholder
					foreach (var key in access) rights.AddFullAccessMember(key.Value);
				}
				else if (access.Count() == 1)
				{
					field.Value = access.First().Value;
				}
				else field.Value = "";
			}
			else field.Value = "";
		}
	}
	/// <summary>
	/// Mirrors WriteFullAccessRights, but the members are recorded as read-access members.
	/// </summary>
	public void WriteReadAccessRights(ISecAccess access, MxString field, ref EntityRights rights)
	{
		if (access.HasValue)
		{
			if (!field.Modifiable) return;
			if (!access.IsPublic)
			{
				if (access.Count() > 1)
				{
					if (rights == null) rights = new EntityRights();
					field.Value = UidKey.Uid2Key("(MULTIPLE)"); //Placeholder
					foreach (var key in access) rights.AddReadAccessMember(key.Value);
				}
				else if (access.Count() == 1)
				{
					field.Value = access.First().Value;
				}
				else field.Value = "";
			}
			else field.Value = "";
		}
	}

	public void CopySecAccessKeys(ISecAccess2Lvl access, MxString field1, MxString field2)
	{
		// Both lists are written in key form (uid true).
		CopyFirstAccessKey(access.Property<SecAccessList>("FullAccess"), true, field1);
		CopyFirstAccessKey(access.Property<SecAccessList>("ReadAccess"), true, field2);
	}

	public void CopyDescriptorToAccess(ISecDescriptor2LvlEx descriptor, ISecAccess2Lvl access)
	{
		// Cleared first, so members of an earlier descriptor are not merged with the new ones.
		access.Clear();
		var fullAccess = access.Property<SecAccessList>("FullAccess");
		var readAccess = access.Property<SecAccessList>("ReadAccess");
		var display = access.Property<IStringValue>("DisplayString");
		//Full rights computations
		if (descriptor.FullAccess.Any(key => UidKey.IsPublic(key, false)))
		{
			access.MakePublic();
		}
		else
		{
			foreach (var key in descriptor.FullAccess)
			{
				// Each member is a new UidKey created from the schema's item and assigned from the
				// descriptor key.
				var member = ((SecAccessSchema)access.Schema["FullAccess"]).Item.CreateObject<UidKey>(akey => akey.Assign(key));
				fullAccess.Add(member);
			}
			//Read access computations
			if (descriptor.ReadAccess.Any(key => UidKey.IsPublic(key, false))) readAccess.MakePublic();
			else foreach (var key in descriptor.ReadAccess)
			{
				var member = ((SecAccessSchema)access.Schema["ReadAccess"]).Item.CreateObject<UidKey>(akey => akey.Assign(key));
				readAccess.Add(member);
			}
		}
		//Display
		display.Value = $"{fullAccess.DisplayValue}/{readAccess.DisplayValue}";
	}
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// The first two fields are reset to null after disposal, so their properties would
			// create fresh instances if read again.
			if (rowRightsAccess != null)
			{
				rowRightsAccess.Dispose();
				rowRightsAccess = null;
			}
			if (currencyAccess != null)
			{
				currencyAccess.Dispose();
				currencyAccess = null;
			}
			if (userAccess != null)
			{
				userAccess.Dispose();
			}
			if (groupAccess != null)
			{
				groupAccess.Dispose();
			}
		}
	}
	protected IRecordSource RowRightsAccess
	{
		get
		{
			// Created on the first read and reused until Dispose.
			if (rowRightsAccess == null) rowRightsAccess = accessContext.CreateAccess<IRecordSource>(null, null);
			return rowRightsAccess;
		}
	}
	protected CurrencyAccess ACurrency
	{
		get
		{
			if (currencyAccess == null) currencyAccess = accessContext.ValrariaData.CreateCurrencyAccess(accessContext.LoginString);
			return currencyAccess;
		}
	}
	protected UserAccess UserAccess
	{
		get
		{
			if (userAccess == null) userAccess = accessContext.ValrariaData.CreateUserAccess(accessContext.LoginString);
			return userAccess;
		}
	}
	protected GroupAccess GroupAccess
	{
		get
		{
			if (groupAccess == null) groupAccess = accessContext.ValrariaData.CreateGroupAccess(accessContext.LoginString);
			return groupAccess;
		}
	}

	/// <summary>
	/// Holds the id returned by OperationStart. Dispose calls OperationEnd at most once, because it
	/// sets the id to null afterwards, and it does not check the disposing argument.
	/// </summary>
	internal sealed class OperationScope : MxDisposable
	{
		private string operationId;
		private string loginString;
		private AddressBookMaster addressBook;

		public OperationScope(AddressBookMaster addressBook, string loginString)
		{
			this.addressBook = addressBook;
			this.loginString = loginString;
			operationId = this.addressBook.OperationStart(this.loginString);
		}

		protected override void Dispose(bool disposing)
		{
			if (operationId != null)
			{
				addressBook.OperationEnd(loginString, operationId);
				operationId = null;
			}
		}
	}
}
