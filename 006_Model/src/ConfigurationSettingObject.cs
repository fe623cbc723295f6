/*
 * Wraps a configuration setting as a model object whose fields come from its
 * ConfigurationSettingSchema, keyed by its "key" property. Properties are built lazily from the
 * schema, and CopyTo copies a scoped set of fields into another instance of the same class.
 * ToString shows the plain or encrypted value before the base text.
 */
using System;
using System.Collections.Generic;
using Valraria.Model;

class ConfigurationSettingObject : MxObject, IConfigurationSettingObject
{
	public ConfigurationSettingSchema Schema { get; protected set; }

	public ConfigurationSettingObject(ConfigurationSettingSchema c)
	{
		Schema = c;
	}

	public ConfigurationSettingKey Key { get { return Property<ConfigurationSettingKey>("key"); } }

	public override string DisplayValue { get { return null; } }

	public override MxKey GetKey() { return Key; }

	protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
	{
		if (fsch == null)
		{
			fsch = Schema[scode];
			if (fsch == null)
			{// do not create new property
				return null;
			}
		}
		return fsch.CreateObject<IValue>();
	}

	/// <summary>
	/// A null key clears the existing key property in place; otherwise the key is copied into it.
	/// </summary>
	public void ResetKey(ConfigurationSettingKey key)
	{
		if (key != null)
			key.CopyTo(Property<ConfigurationSettingKey>("key"));// do not copy the value
		else
			Property<ConfigurationSettingKey>("key").Clear();
	}

	/// <summary>
	/// The scope argument has no default here; passing null falls back to this object's own scope.
	/// </summary>
	public override void CopyTo(IObject _to, IScope scope)
	{
		ConfigurationSettingObject to = _to as ConfigurationSettingObject;
		if (to == null)
			throw new MxInvalidCastException(_to, Schema.ValrariaType);
		to.Schema = Schema;
		IEnumerable<string> codes = scope == null ? GetScope() : scope.GetScope();
		foreach (string scode in codes)
		{
			// Skips fields with no value unless they are nullable, so nullable empty fields still
			// overwrite the target's value.
			if (!this.HasPropertyValue(scode) && !Schema[scode].Nullable)
				continue;
			this.Property<IValue>(scode).CopyTo(to.Property<IValue>(scode));
		}
	}

	public override bool Equals(MxObject o)
	{
		if (o == null)
			return false;
		if (typeof(ConfigurationSettingObject).IsAssignableFrom(o.GetType()) == false)
			return false;
		return base.Equals((MxMultiValue)o);
	}

	public override string ToString()
	{
		string display;
		// For example, a setting with value "x" prints ": x " followed by the base text, and one
		// with no value at all prints "null " followed by the base text.
		if (!HasValue)
			display = "null";
		else if (HasPropertyValue("value"))
			display = ": " + this["value"].ToString();
		else if (HasPropertyValue("encryptedValue"))
			display = ": " + this["encryptedValue"].ToString();
		else
			display = "";
		return display + " " + base.ToString();
	}

	protected override string ResolvePropertyCode(ref string fcode)
	{
		fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
		return FieldCode.ParseScode(ref fcode, null);
	}
}
