/*
 * Wraps an interaction record as a schema-driven object. The InteractionSchema given at
 * construction supplies field definitions, display text and nullability, and CreateProperty builds
 * each property from its field schema.
 */
using System;
using System.Collections.Generic;
using Valraria.Model;

internal class InteractionObject : MxObject, IInteractionObject
{
    // Required MxObject interface
    public InteractionSchema Schema { get; protected set; }
    public InteractionKey Key => Property<InteractionKey>(ModelHelpers.Key);
    public override string DisplayValue => Schema.GetDisplayValue(this);
    // Constructors
    public InteractionObject(InteractionSchema c)
    {
        Schema = c;
    }
    // Required MxObject methods
    public override MxKey GetKey() => Key;
    /// <summary>
    /// A null key clears the key property. Any other key has its contents copied into the existing
    /// key property rather than replacing it.
    /// </summary>
    public void ResetKey(InteractionKey key)
    {
        if (key != null)
        {
            key.CopyTo(Property<InteractionKey>(ModelHelpers.Key));
        }
        else
        {
            Property<InteractionKey>(ModelHelpers.Key).Clear();
        }
    }
    public override void CopyTo(IObject o, IScope scope = null)
    {
        // Throws for any target that is not an InteractionObject. When no scope is given, the
        // scope is this object's own codes.
        InteractionObject to = (o as InteractionObject) ?? throw new MxInvalidCastException(o, Schema.ValrariaType, null);
        to.Schema = Schema;
        IScope cs = scope ?? this;
        foreach (string scode in cs.GetScope())
        {
            // An unset field is copied only if it is nullable, so an unset non-nullable field
            // leaves the target's value unchanged.
            if (HasPropertyValue(scode) || Schema[scode].Nullable)
            {
                Property<IValue>(scode).CopyTo(to.Property<IValue>(scode));
            }
        }
    }
    /// <summary>
    /// True only for a non-null InteractionObject or subclass, which is then compared as an
    /// MxMultiValue.
    /// </summary>
    public override bool Equals(MxObject o) =>
        (o != null) && (typeof(InteractionObject).IsAssignableFrom(o.GetType()) ? base.Equals((MxMultiValue)o) : false);
    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
        if (fsch == null)
        {
            // Looks the field up by its code and hands it back through fsch; an unknown code
            // yields null.
            fsch = Schema[scode];
        }
        return fsch?.CreateObject<IValue>();
    }
    /// <summary>
    /// Tries the key first, then a second named field, then the first property holding a value, and
    /// returns "(unknown)" if none has one.
    /// </summary>
    public override string ToString()
    {
        // Just for ease of debugging
        if (HasPropertyValue(ModelHelpers.key))
        {
            return "[" + this[ModelHelpers.key].ToString() + "](novalue)";
        }
        if (HasPropertyValue(StringTableLoader.GetString(31878)))
        {
            return StringTableLoader.GetString(31875) + this[StringTableLoader.GetString(31878)].ToString() + "](novalue)";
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
        // Makes fcode relative to this schema's code, then splits off the property code.
        fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        return FieldCode.ParseScode(ref fcode, null);
    }
}
