/*
 * Moves case data between a CSCase record, whose FieldList holds Mx-typed fields keyed by each
 * schema's Code.MaxID, and a schema-driven ICaseObject, in both directions. Only the field names
 * listed by an IScope are copied. CopyScopedFields fills the object from the record and
 * WriteScopedFields writes the object back, each choosing a converter by pattern-matching the
 * field schema, so the first matching case wins. The read helpers treat a null, Null or zero
 * source as empty, and WriteUdfKeyValue stores an empty key as 0 so the value round-trips. A
 * CSCaseAccess is created on first use and released by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Access;
using Valraria.Model.TypeSupport;
using Valraria.Model.Security;

internal class CaseReaderBase2 : UdfFieldWriter
{
	////////////////////
	///// Variables ////
	////////////////////
	protected CSCaseAccess caseAccess = null;
	
	////////////////////
	/// Constructors ///
	////////////////////
	public CaseReaderBase2(AccessContext c) : base(c) 
	{
	}

	////////////////////
	///// Functions ////
	////////////////////
	public void CopyScopedFields(CSCase f, IScope scope, ICaseObject t) 
	{
		// One field name read from the string table is always skipped here, and WriteScopedFields
		// skips the same name.
		foreach(string fieldName in scope.GetScope() ) {
			if (fieldName == StringTableLoader.GetString(16533))
				continue;

			MxFieldSchema fieldSchema = t.Schema[fieldName];
			// Cases are tried in order, so a StringSchema field whose code matches the name tested
			// in the case below goes to CopyDisplayName, not CopyStringField. The two later
			// code-based cases apply only when the schema is none of the types listed before them.
			switch(fieldSchema) {
			case UdfItemSchema _:
				CopyUdfItemValue((MxInteger)f.FieldList[fieldSchema.Code.MaxID], t.Property<UdfItem>(fieldName), scope.GetPropertyScope(fieldName));
				break;
			case var _ when fieldSchema.Code.Any(StringTableLoader.GetString(16462)):
				CopyDisplayName(f, t.Property<StringValue>(fieldName));
				break;
			case StringSchema _:
				CopyStringField((MxString)f.FieldList[fieldSchema.Code.MaxID], t.Property<StringValue>(fieldName));
				break;
			case DateTimeSchema _:
				CopyFieldToDateTime((MxDateTime)f.FieldList[fieldSchema.Code.MaxID], t.Property<DateTimeField>(fieldName));
				break;
			case CurrencySchema _:
				CopyDoubleToCurrency((MxDouble)f.FieldList[fieldSchema.Code.MaxID], t.Property<ICurrency>(fieldName), scope.GetPropertyScope(fieldName));
				break;
			case DurationSchema _:
				CopyFieldToDuration((MxDuration)f.FieldList[fieldSchema.Code.MaxID], t.Property<Duration>(fieldName));
				break;
			case NumericSchema _:
				CopyDoubleToNumeric((MxDouble)f.FieldList[fieldSchema.Code.MaxID], (Numeric)t.Property<NumericField>(fieldName), 
					scope.GetPropertyScope(fieldName));
				break;
			case BooleanSchema _:
				CopyFieldToBoolean((MxBoolean)f.FieldList[fieldSchema.Code.MaxID], t.Property<BooleanFieldValue>(fieldName), scope.GetPropertyScope(fieldName));
				break;
			case StringEnumSchema _:
				CopyTableToEnumField((MxTable)f.FieldList[fieldSchema.Code.MaxID], t.Property<StringEnumField>(fieldName));
				break;
			case UidKeySchema _:
				ParseUidFromString((MxString)f.FieldList[fieldSchema.Code.MaxID], true, t.Property<UidKey>(fieldName));
				break;
			case AbEntrySchema _:
				CopyAbEntryObject(f, fieldSchema.Code.MaxID, t.Property<AbEntryObject>(fieldName));
				break;
			case RefIntegerSchema _:
				CopyIntegerToRef((MxInteger)f.FieldList[fieldSchema.Code.MaxID], t.Property<RefIntegerField>(fieldName), scope.GetPropertyScope(fieldName));
				break;
			case var _ when fieldSchema.Code.Any(StringTableLoader.GetString(16485)):
				AssignEntryKey(f, t.Property<AbEntryKey>(fieldName));
				break;
			case var _ when fieldSchema.Code.Any(StringTableLoader.GetString(29347)):
				LoadEntryKey(f, t.Property<AbEntryKey>(fieldName));
				break;
			case SecStatusSchema _:
				// Security status is not read from the record; it is refreshed from the current
				// context's case security handler.
				t.Property<SecStatusField>(fieldName).Update(accessContext.Security.CaseHandler, scope.GetPropertyScope(fieldName));
				break;
			}
		}
	}


	
	protected void CopyUdfItemValue(MxInteger f, IUdfItem t, IScope scope) {
		foreach(string fieldName in scope.GetScope() ) {
			MxFieldSchema fieldSchema = t.Schema.GetProperty(fieldName);
			switch(fieldSchema) { 
			// GetProperty returns null for a name the item schema lacks, and such names are
			// skipped.
			case null:
				break;
			case var _ when fieldSchema.Code.Any(StringTableLoader.GetString(16533)):
				CopyUdfItemKey(f, t.Property<UdfItemKey>(fieldName));	
				break;
			case var _ when fieldSchema.Code.Any(StringTableLoader.GetString(17891), StringTableLoader.GetString(16462)):
				IStringValue value = t.Property<IStringValue>(fieldName);
				// A missing or Null record value gives an empty string; otherwise the stored
				// integer is turned into display text by the item schema.
				if (f is null || f.IsNull)
					value.Value = "";
				else
					value.Value = t.Schema.Value2DisplayValue(f.Value);
				break;
			}
		}
	}
	
	
	
	protected void CopyDisplayName(CSCase f, IStringValue t) {
		// The entry is cast to object before ToString, and a null or empty result is stored as
		// string.Empty.
		string value = ((object)f.FieldList[StringTableLoader.GetString(32036)]).ToString();
		if(String.IsNullOrEmpty(value))
			t.Value = string.Empty;
		else
			t.Value = value;
	}
	
	
	
	protected void CopyUdfItemKey(MxInteger f, UdfItemKey t) {
		switch(f) {
		case null:
		case var _ when f.IsNull:
			t.Clear();
			break;
		// Zero is treated like a missing value, so 0 clears the key and 42 assigns item 42.
		case var _ when f.Value == 0:
			t.Clear();
			break;
		default:
			t.Assign(f.Value);
			break;
		}
	}



	protected void CopyIntegerAsString(MxInteger f, IStringValue t) {
		switch(f) {
		case null:
		case var _ when f.IsNull:
			t.Clear();
			break;
		// Same rule as CopyUdfItemKey: null, Null and 0 clear the target, so 7 becomes "7" but 0
		// becomes empty.
		case var _ when f.Value == 0:
			t.Clear();
			break;
		default:
			t.Value = f.Value.ToString();
			break;
		}
	}
	
	
	
	protected void CopyAbEntryObject(CSCase f, string field, AbEntryObject t) {
		switch(f) {
			case null:
				t.Clear();
				break;
			// Here field is the MaxID of the schema code, not a property name. When it matches the
			// string-table name, the contact key string is parsed; otherwise the client id and
			// number pair is used.
			case var _ when field == StringTableLoader.GetString(29347):
				switch(f.ContactKey) {
				case null:
				case var _ when f.ContactKey.IsNull:
					t.Clear();
					break;
				default:
					t.Key.TryParse(f.ContactKey.Value);
					break;
				}
				break;
			default:
				switch(f.ClientId) {
				case null:
				case var _ when f.ClientId.IsNull:
					t.Clear();
					break;
				default:
					t.Key.Assign(f.ClientId.Value, f.ClientNumber.Value);
					break;
				}
				break;
		}
	}
	
	
	
	protected void AssignEntryKey(CSCase f, AbEntryKey t) { 
		switch(f) {
			case null:
			// Clears when the record or its client id is missing, so the key is never assigned
			// half a pair.
			case var _ when f.ClientId is null || f.ClientId.IsNull:
				t.Clear();
				break;
			default:
				t.Assign(f.ClientId.Value, f.ClientNumber.Value);
				break;
		}
	}



	protected void WriteScopedFields(ICaseObject t, IScope scope, CSCase f, bool force) {
		foreach(string fieldName in scope.GetScope() ) {
			if (fieldName == StringTableLoader.GetString(16533))
				continue;

			MxFieldSchema fieldSchema = t.Schema[fieldName];
			switch(fieldSchema) {
			// Name checks come first and ignore case, so these two fields use the key writers even
			// if their schema type also matches a later case.
			case var _ when ModelHelpers.CaselessSysEqual(fieldName, StringTableLoader.GetString(16762)):
				WriteEntryObjectKey(t.Property<AbEntryObject>(fieldName), (MxString)f.FieldList[fieldSchema.Code.MaxID]);
				break;
			case var _ when ModelHelpers.CaselessSysEqual(fieldName, StringTableLoader.GetString(29347)):
				WriteEntryKey(t.Property<AbEntryKey>(fieldName), (MxString)f.FieldList[fieldSchema.Code.MaxID]);
				break;
			case UdfItemSchema _:
				WriteUdfKeyValue(t.Property<UdfItem>(fieldName).Key, (MxInteger)f.FieldList[fieldSchema.Code.MaxID]);
				break;
			case RefIntegerSchema _:
				CopyIntegerValue(t.Property<RefIntegerField>(fieldName), (MxInteger)f.FieldList[fieldSchema.Code.MaxID]);
				break;
			case StringSchema _:
				CopyStringValue(t.Property<StringValue>(fieldName), (MxString)f.FieldList[fieldSchema.Code.MaxID]);
				break;
			case UidKeySchema _:
				if (fieldSchema.Code.Any(StringTableLoader.GetString(29435))) {
					MxString value = (MxString)f.FieldList[fieldSchema.Code.MaxID];
					// Unless the role is customer service manager or force is set, a value already
					// present in the record is kept. Only a Null record value is filled.
					if (!(accessContext.Security.Role.CustomerServiceManager || force) && !value.IsNull)
						break;
					CopyUidToString(t.Property<UidKey>(fieldName), value, true);
					break;
				}
				CopyUidToString(t.Property<UidKey>(fieldName), (MxString)f.FieldList[fieldSchema.Code.MaxID], true);
				break;
			case DateTimeSchema _:
				CopyDateTimeToField(t.Property<DateTimeField>(fieldName), (MxDateTime)f.FieldList[fieldSchema.Code.MaxID]);
				break;
			case CurrencySchema _:
				CopyCurrencyToDouble(t.Property<ICurrency>(fieldName), (MxDouble)f.FieldList[fieldSchema.Code.MaxID]);
				break;
			case NumericSchema _:
				CopyNumericToDouble((Numeric)t.Property<NumericField>(fieldName), (MxDouble)f.FieldList[fieldSchema.Code.MaxID]);
				break;
			case BooleanSchema _:
				CopyBooleanToField(t.Property<BooleanFieldValue>(fieldName), (MxBoolean)f.FieldList[fieldSchema.Code.MaxID]);
				break;
			case StringEnumSchema _:
				CopyEnumFieldToTable(t.Property<StringEnumField>(fieldName), (MxTable)f.FieldList[fieldSchema.Code.MaxID]);
				break;
			}
		}
	}



	protected void WriteUdfKeyValue(UdfItemKey t, MxInteger f) {
		// Read-only or absent targets are left untouched. A key without a value is stored as 0,
		// which CopyUdfItemKey reads back as cleared.
		if (f is null || !f.Modifiable)
			return;
		if (t.HasValue)
			f.Value = t.Id;
		else
			f.Value = 0;
	}



	protected void ParseIntegerValue(IStringValue t, MxInteger f) {
		if (f is null || !f.Modifiable)
			return;
		// Empty or unparsable text is stored as 0, so "12" gives 12 and "abc" gives 0.
		if (t.HasValue && int.TryParse(t.Value, out int value))
			f.Value = value;
		else
			f.Value = 0;
	}



	protected void WriteEntryObjectKey(AbEntryObject t, MxString f) {
		if (t != null)
			CopyKeyToString(t.Key, f);
	}



	protected void LoadEntryKey(CSCase f, AbEntryKey t) { 
		switch(f) {
			case null:
			// Unlike AssignEntryKey, the key here is parsed from the contact key string, not built
			// from client id and number.
			case var _ when f.ContactKey is null || f.ContactKey.IsNull:
				t.Clear();
				break;
			default:
				t.TryParse(f.ContactKey.Value);
				break;
		}
	}



	protected void WriteEntryKey(AbEntryKey t, MxString f) {
		if (t != null)
			CopyKeyToString(t, f);
	}



	protected List<MxField> ReadUdfFields(string key) {
		List<MxField> fields = new List<MxField>();
		UdfDefinitionList udfs = null;
		UdfDefinitionList sysUdfs = null;
		// Both lists are read inside one try, so a failure in either is rethrown as a
		// DataLayerException with the original as inner exception.
		try {
			udfs = UdfHelper.ReadUdfDefinitionAndUdfList(key, false);
			sysUdfs = ASysUdf.ReadUdfDefinitionAndUdfList(key, false);
		}
		catch (Exception e) {
			throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, StringTableLoader.GetString(36091), e);
		}

		// Regular definitions are added first and system ones after them. Definitions without a
		// field or in formula style are left out, and duplicates are not removed.
		foreach(UdfDefinition definition in udfs) {
			if (!(definition.Field is null) && !definition.FormulaStyle)
				fields.Add(definition.Field);
		}
		foreach(UdfDefinition definition in sysUdfs) {
			if (!(definition.Field is null) && !definition.FormulaStyle)
				fields.Add(definition.Field);
		}
		return fields;
	}



	internal AbEntryKey GetCaseEntryKey(ICaseObject o) {
		// Three property names are checked in a fixed order. The first two return a fresh key
		// built through the schema from the stored id and number. The third returns the entry
		// object's Key, and null is returned when none is present.
		if(o.HasPropertyValue(StringTableLoader.GetString(16485))) {
			var e = o.Property<AbEntryKey>(StringTableLoader.GetString(16485));
			return o.Schema[StringTableLoader.GetString(16485)].CreateObject<AbEntryKey>(x=>x.Assign(e.Id, e.Number));
		}	
		if(o.HasPropertyValue(StringTableLoader.GetString(16529))) {
			var e = o.Property<AbEntryKey>(StringTableLoader.GetString(16529));
			return o.Schema[StringTableLoader.GetString(16529)].CreateObject<AbEntryKey>(x=>x.Assign(e.Id, e.Number));
		}	
		// This check uses HasProperty, not HasPropertyValue, so it does not test whether a value
		// is present.
		if(o.HasProperty(StringTableLoader.GetString(16642)))
			return o.Property<AbEntryObject>(StringTableLoader.GetString(16642)).Key;
		return null;
	}


	protected override void Dispose(bool disposing) 
	{
		// The access object is released only on explicit disposal. Nulling it lets a later
		// CaseAccess2 call create a new one.
		if (disposing) {
			if (caseAccess != null) {
				caseAccess.Dispose();
				caseAccess = null;
			}
		}

		base.Dispose(disposing);
	}

	protected CSCaseAccess CaseAccess2 {
		get {
			// Created on first read with the context's login string and reused afterwards.
			return caseAccess ??= accessContext.ValrariaData.CreateCSCaseAccess(accessContext.LoginString);
		}
	}

	public void SetSecurity(ISecContext ctx) {
		// A null context removes the UDF security handler instead of keeping the old one.
		if(ctx != null)
			UdfSecHandler = new(ctx);	
		else	
			UdfSecHandler = null;
	}
	
	protected class ValidatedCaseObject : CaseObject {
		public ValidatedCaseObject(CaseSchema schema, CSCase f) : base(schema) {
			// Construction fails with InvalidKeyException unless the record's key parses into this
			// object's Key, so no instance exists with an invalid key.
			if(!Key.TryParse(f.Key))
				throw new InvalidKeyException();
		}
	}
}
