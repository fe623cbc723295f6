/*
 * Represents one sales team record, keeping its key as an ordinary property and relying on its
 * SalesTeamSchema for display text, field lookup and field-code resolution. The schema must be set
 * by the constructor before any property is read, because creating a property and resolving a code
 * both go through it.
 */
using System;
using System.Collections.Generic;
using Valraria.Model;

internal class SalesTeamObject : MxObject, ISalesTeamObject
{
	public SalesTeamSchema Schema { get; protected set; }
	public SalesTeamKey Key { get { return Property<SalesTeamKey>(ModelHelpers.Property); } }

	public override string DisplayValue
	{
		get
		{
			return Schema.GetDisplayValue(this);
		}
	}

	public SalesTeamObject(SalesTeamSchema salesTeamSchema)
	{
		Schema = salesTeamSchema;
	}

	public override MxKey GetKey()
	{
		return Key;
	}

#pragma warning disable CS1591
	protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
	{
		if (fsch == null) fsch = Schema[scode];
		return fsch.CreateObject<IValue>();
	}
#pragma warning restore CS1591

	public void ResetKey(SalesTeamKey key)
	{
		// The key is copied into the existing key property rather than replacing it, and a null
		// argument clears that property instead.
		if (key != null) key.CopyTo(Property<SalesTeamKey>(ModelHelpers.Property));
		else Property<SalesTeamKey>(ModelHelpers.Property).Clear();
	}

	public override bool Equals(MxObject o)
	{
		if (o == null) return false;
		if (typeof(SalesTeamObject).IsAssignableFrom(o.GetType())) return base.Equals(o);
		return false;
	}

	public override string ToString()
	{
		// Labels the object by its ID when it has one, otherwise by its description; an object
		// with values but neither still reads as Object.Empty.
		var str = !HasValue ? "Object.Empty" :
			this.HasPropertyValue(MxValue.ID_CODE) ? "ID: " + this[MxValue.ID_CODE].ToString() :
			(this.HasPropertyValue("description") ? "Desc: " + this["description"].ToString() : "Object.Empty");
		return str + ", " + base.ToString();
	}

#pragma warning disable CS1591
	protected override string ResolvePropertyCode(ref string fcode)
	{
		// The code is first made relative to this schema's code and then reduced to the property
		// code used to index Schema.
		fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
		return FieldCode.ParseScode(ref fcode);
	}
#pragma warning restore CS1591
}
