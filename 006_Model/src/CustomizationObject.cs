/*
 * Holds one customization record whose properties are created on demand from its
 * CustomizationSchema and whose identity is the CustomizationKey stored in property "key1". CopyTo
 * accepts only another CustomizationObject, hands over the schema reference and then copies each
 * property code in the given scope.
 */
using System;
using System.Collections.Generic;
using Valraria.Model;

internal class CustomizationObject : MxObject, ICustomizationObject
{
	CustomizationSchema _schema;
	public CustomizationSchema Schema {
		get { return _schema; }
		protected set { _schema = value; }
	}

	public CustomizationKey Key { get { return Property<CustomizationKey>("key1"); } }
	public override string DisplayValue { get { return null; } }

	public CustomizationObject(CustomizationSchema schema)
	{
		Schema = schema;
	}

	public override MxKey GetKey()
	{
		return Key;
	}

	/// <summary>
	/// If the caller passes no field schema, it is looked up by code in Schema; an unknown code
	/// yields null, so no value object is created.
	/// </summary>
	protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
	{
		if(fsch == null)
			fsch = Schema[scode];
		if (fsch == null)
			return null;
		return fsch.CreateObject<IValue>();
	}

	///-------------------------------------------------------------------
	///<summary>set key value</summary>
	///<param name="key">CustomizationKey</param>
	///---------------------------------------------------------------------
	public void ResetKey(CustomizationKey key)
	{
		if (key != null)
			key.CopyTo(Property<CustomizationKey>("key1"));
		else
			Property<CustomizationKey>("key1").Clear();
	}
	public override void CopyTo(IObject _to, IScope scope)
	{
		var to = _to as CustomizationObject;
		if (to == null)
			throw new MxInvalidCastException(_to, Schema.ValrariaType);
		to.Schema = Schema;

		// With no scope given, the object's own scope supplies the codes. An unset property is
		// still copied when its field is nullable, which overwrites the target with the empty
		// value. An unset non-nullable field is skipped, and the target keeps its own value.
		foreach (var scode in (scope ?? this).GetScope()) {
			if (!HasPropertyValue(scode))
				if (Schema[scode].Nullable == false)
					continue;
			Property<IValue>(scode).CopyTo(to.Property<IValue>(scode));
		}
	}
	public override bool Equals(MxObject o)
	{
		if (o is CustomizationObject == false)
			return false;
		return base.Equals((MxMultiValue)o);
	}
	public override string ToString()
	{
		// Examples: an object without a value gives "Empty of …", and one whose key1 is set gives
		// "with ID <key> of …".
		string id = HasValue ? HasPropertyValue("key1") ? "with ID "+this["key1"].ToString() : "with ID Unassigned" : "Empty";
		return id + " of " + base.ToString();
	}

	protected override string ResolvePropertyCode(ref string fcode)
	{
		// The field code is resolved relative to this schema's code ID before the property code is
		// parsed out of it.
		fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
		return FieldCode.ParseScode(ref fcode);
	}
}
