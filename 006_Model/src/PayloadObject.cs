/*
 * Holds two schema-driven MxObject types whose logic is the same apart from their schema type, the
 * type they accept and their ToString prefix. Each keeps its schema from construction and creates
 * a property value on demand from that schema's field definition. Incoming property codes are
 * resolved by cutting off the schema code's ID and then reading the first segment. CopyTo hands
 * the source schema to the target before copying values, and neither type has a key or a display
 * value.
 */
using System;
using System.Collections.Generic;
using Valraria.Model;

class PayloadObject : MxObject, IPayloadObject
{
    /// <summary>
    /// Set by the constructor and replaced on a copy target by CopyTo, so later property lookups on
    /// that target use the source's field definitions.
    /// </summary>
    public PayloadSchema Schema { get; protected set; }

    /// <summary>Name of the address-book entry property that copied notes and documents anchor to.</summary>
    public const string AbEntry = "AbEntry";

    public override string DisplayValue
    {
        get
        {
            return null;
        }
    }
    public PayloadObject(PayloadSchema s)
    {
        Schema = s;
    }

    public override MxKey GetKey()
    {
        return null;
    }

    /// <summary>
    /// With no field schema given, the short code is looked up in Schema; an unknown code yields
    /// null and leaves fsch null. A found definition is passed back through fsch and builds the new
    /// value.
    /// </summary>
    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
        if (fsch == null)
        {
            fsch = Schema[scode];
            if (fsch == null)
                return null;
        }

        return fsch.CreateObject<IValue>();
    }

    /// <summary>
    /// Only a PayloadObject target is accepted; anything else falls through to the cast exception.
    /// A null scope means this object's own scope. A field is copied when it has a value here or
    /// the schema marks it nullable, so a nullable field carries its empty state across as well.
    /// </summary>
    public override void CopyTo(IObject _to, IScope scope)
    {
        var t = _to as PayloadObject;
        while (t != null)
        {
            t.Schema = Schema;
            if (scope == null)
                scope = this;
            foreach (var f in scope.GetScope())
            {
                if (this.HasPropertyValue(f) || Schema[f].Nullable)
                    this.Property<IValue>(f).CopyTo(t.Property<IValue>(f));
            }
            return;

        }

        throw new MxInvalidCastException(_to, Schema.ValrariaType, null);
    }

    /// <summary>
    /// Accepts a PayloadObject or any subclass and leaves the comparison to the base multi-value
    /// equality; null or another type gives false.
    /// </summary>
    public override bool Equals(MxObject o)
    {

        while (o != null)
        {
            if (typeof(PayloadObject).IsAssignableFrom(o.GetType()))
                return base.Equals((MxMultiValue)o);
            return false;

        }
        return false;
    }
    public override string ToString()
    {
        return "PAYLOAD" + "\\" + base.ToString();
    }

    /// <summary>
    /// Example: with Schema.Code.ID "Pay", ParseRelative cuts "Pay/Amount" to "Amount", and
    /// ParseScode returns "Amount" and sets fcode to null.
    /// </summary>
    protected override string ResolvePropertyCode(ref string fcode)
    {

        //Something within the anchor
        //move forward if the field code has it
        fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        //move forward if the given code is the ID of an item
        return FieldCode.ParseScode(ref fcode, null);
    }
}


/// <summary>
/// Mirrors PayloadObject over a PayloadSourceSchema; the schema type, the type accepted by CopyTo
/// and Equals, and the ToString prefix are the only differences.
/// </summary>
class PayloadSourceObject : MxObject, IPayloadSourceObject
{
    public PayloadSourceSchema Schema { get; protected set; }

    public PayloadSourceObject(PayloadSourceSchema s)
    {
        Schema = s;
    }
    public override MxKey GetKey()
    {
        return null;
    }

    public override string DisplayValue
    {
        get
        {
            return null;
        }
    }

    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
        if (fsch == null)
        {
            fsch = Schema[scode];
            if (fsch == null)
                return null;
        }

        return fsch.CreateObject<IValue>();
    }

    public override void CopyTo(IObject _to, IScope scope)
    {
        var t = _to as PayloadSourceObject;
        while (t != null)
        {
            t.Schema = Schema;
            if (scope == null)
                scope = this;
            foreach (var f in scope.GetScope())
            {
                if (this.HasPropertyValue(f) || Schema[f].Nullable)
                    this.Property<IValue>(f).CopyTo(t.Property<IValue>(f));
            }
            return;

        }

        throw new MxInvalidCastException(_to, Schema.ValrariaType, null);
    }

    public override bool Equals(MxObject o)
    {

        while (o != null)
        {
            if (typeof(PayloadSourceObject).IsAssignableFrom(o.GetType()))
                return base.Equals((MxMultiValue)o);
            return false;

        }
        return false;
    }

    public override string ToString()
    {
        return "PAYLOAD_SOURCE" + "\\" + base.ToString();
    }

    protected override string ResolvePropertyCode(ref string fcode)
    {

        //Something within the anchor
        //move forward if the field code has it
        fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        //move forward if the given code is the ID of an item
        return FieldCode.ParseScode(ref fcode, null);
    }
}
