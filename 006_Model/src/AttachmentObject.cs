/*
 * Wraps an attachment record as a model object whose field values are created on demand from its
 * AttachmentSchema, with the record's key held in the "key" property. CopyTo and ResetKey move
 * values into other instances field by field. ToString picks a readable label from displayName,
 * then fileName, then the first field that has a value.
 */
using System;
using System.Collections.Generic;
using Valraria.Model;

class AttachmentObject : MxObject, IAttachmentObject
{
	public AttachmentSchema Schema { get; protected set; }

	public AttachmentObject(AttachmentSchema c)
	{
		Schema = c;
	}

	public AttachmentKey Key { get { return Property<AttachmentKey>("key"); } }

	public override string DisplayValue { get { return null; } }

	public override MxKey  GetKey()  { return Key;  }

    /// <summary>
    /// Writes into the existing key property instead of replacing it, so a null argument clears
    /// that property rather than removing it.
    /// </summary>
    public void ResetKey(AttachmentKey key)
    {
        if (key != null)
            key.CopyTo(Property<AttachmentKey>("key"));// do not copy the value
        else
            Property<AttachmentKey>("key").Clear();
    }

    /// <summary>
    /// The target takes this object's schema first, so later property lookups on it resolve against
    /// the same fields.
    /// </summary>
    public override void CopyTo(IObject o, IScope scope = null)
    {
		AttachmentObject obj = o as AttachmentObject;
		if (obj == null)
			throw new MxInvalidCastException(o, Schema.ValrariaType);
		obj.Schema = Schema;
		// Copies the caller's scope if one is given, otherwise this object's own; unset fields are
		// skipped unless the schema marks them nullable, in which case the empty value is copied
		// and overwrites the target.
		IEnumerable<string> codes = scope == null ? GetScope() : scope.GetScope();
		foreach (string scode in codes)
		{
			if (!this.HasPropertyValue(scode) && !Schema[scode].Nullable)
				continue;
			this.Property<IValue>(scode).CopyTo(obj.Property<IValue>(scode));
		}
	}

	public override bool Equals(MxObject o)
	{
		if (o == null)
			return false;
		if (typeof(AttachmentObject).IsAssignableFrom(o.GetType()) == false)
			return false;
		return base.Equals((MxMultiValue)o);
	}

	/// <summary>
	/// When no field schema is passed in, it is looked up by code and handed back through the ref
	/// parameter; codes unknown to the schema yield null.
	/// </summary>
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
	
	public override string ToString()
	{
		if (HasPropertyValue("displayName"))
			return "\"" + this["displayName"].ToString() + "\"";
		if (HasPropertyValue("fileName"))
			return "\"" + this["fileName"].ToString() + "\"";
		if (HasValue)
		{
			foreach (string fieldName in this.Properties.Keys)
			{
				if (this.Properties[fieldName].HasValue)
				{
					return "{" + fieldName + ": " + this[fieldName].ToString() + "}";
				}
			}
		}
		return "null";
	}

	/// <summary>
	/// Resolves a code given relative to this schema's code into a full field code, then takes the
	/// property code out of it.
	/// </summary>
	protected override string ResolvePropertyCode(ref string fcode)
	{
		fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
		return FieldCode.ParseScode(ref fcode, null);
	}
}
