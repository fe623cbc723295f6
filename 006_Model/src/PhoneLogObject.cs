/*
 * Holds a phone log entry's field values. The PhoneLogSchema fixed at construction provides the
 * field definitions, display text and nullability, and CreateProperty builds properties from those
 * field schemas.
 */
using System;
using System.Collections.Generic;
using Valraria.Model;

internal class PhoneLogObject : MxObject, IPhoneLogObject
{
    // Required MxObject interface
    public PhoneLogSchema Schema { get; protected set; }
    public PhoneLogKey Key => Property<PhoneLogKey>(ModelHelpers.Key);
    public override string DisplayValue => Schema.GetDisplayValue(this);
    // Constructors
    public PhoneLogObject(PhoneLogSchema c)
    {
        Schema = c;
    }
    // Required MxObject methods
    public override MxKey GetKey() => Key;
    /// <summary>
    /// Passing null clears the key. Any other key is copied into the current key property, which
    /// stays the same instance.
    /// </summary>
    public void ResetKey(PhoneLogKey key)
    {
        if (key != null)
        {
            key.CopyTo(Property<PhoneLogKey>(ModelHelpers.Key));
        }
        else
        {
            Property<PhoneLogKey>(ModelHelpers.Key).Clear();
        }
    }
    public override void CopyTo(IObject o, IScope scope = null)
    {
        // Any other type of target throws MxInvalidCastException. Without a scope, all of this
        // object's own codes are walked.
        PhoneLogObject to = (o as PhoneLogObject) ?? throw new MxInvalidCastException(o, Schema.ValrariaType);
        to.Schema = Schema;
        IScope cs = scope ?? this;
        foreach (string scode in cs.GetScope())
        {
            // Set values are always copied, and unset ones only when the field is nullable, so
            // unset non-nullable fields keep whatever the target had.
            if (HasPropertyValue(scode) || Schema[scode].Nullable)
            {
                Property<IValue>(scode).CopyTo(to.Property<IValue>(scode));
            }
        }
    }
    /// <summary>
    /// Only a non-null PhoneLogObject, including subclasses, can be equal, and the value comparison
    /// is MxMultiValue's.
    /// </summary>
    public override bool Equals(MxObject o) => 
        (o != null) && (typeof(PhoneLogObject).IsAssignableFrom(o.GetType()) ? base.Equals((MxMultiValue)o) : false);
    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
        if (fsch == null)
        {
            // Fills in the caller's missing field schema by code; fsch?. returns null when the
            // code is unknown.
            fsch = Schema[scode];
        }
        return fsch?.CreateObject<IValue>();
    }
    /// <summary>
    /// Falls back from the key to the Entity field, and then to the first property with a value.
    /// </summary>
    public override string ToString()
    {
        // Just for ease of debugging
        if (HasPropertyValue(ModelHelpers.key))
        {
            return "[" + this[ModelHelpers.key].ToString() + "](novalue)";
        }
        if (HasPropertyValue(ModelHelpers.Entity))
        {
            return "[" + this[ModelHelpers.Entity].ToString() + "](novalue)";
        }
        else if (HasValue)
        {
            foreach (string key in Properties.Keys)
            {
                if (Properties[key].HasValue)
                {
                    return "[" + key + "]" + this[key].ToString() + "](novalue)";
                }
            }
        }
        return "(unknown)";
    }
    protected override string ResolvePropertyCode(ref string fcode)
    {
        // Rebases fcode on this schema's code and then splits off the property code; the rewritten
        // fcode reaches the caller through ref.
        fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        return FieldCode.ParseScode(ref fcode, null);
    }
}
