/*
 * A payload target object that builds each property lazily from its field schema, copies values
 * field by field into another target object, and matches only objects of compatible type. GetKey
 * and DisplayValue both return null.
 */
using System;
using System.Collections.Generic;
using Valraria.Model;

internal class PayloadTargetObject : MxObject, IPayloadTargetObject
{
    public PayloadTargetSchema Schema { get; protected set; }

    public PayloadTargetObject(PayloadTargetSchema c) { Schema = c; }

    public override MxKey GetKey() { return null; }
    public override string DisplayValue
    {
        get { return null; }
    }

    /// <summary>
    /// Gives null for a code the schema does not define. Otherwise it creates the value from the
    /// field schema it found or was given.
    /// </summary>
    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    { if (fsch == null) fsch = Schema[scode]; return fsch == null ? null : fsch.CreateObject<IValue>(); }

    public override void CopyTo(IObject _to, IScope scope)
    {
        var t = _to as PayloadTargetObject;
        if (t == null) throw new MxInvalidCastException(_to, Schema.ValrariaType);

        t.Schema = Schema;
        // When scope is null, the object's own codes are used. An unset field is copied only when
        // it is nullable, which clears that field on the target.
        foreach (var s in (scope == null ? this: scope).GetScope())
            if (this.HasPropertyValue(s) || Schema[s].Nullable)
                this.Property<IValue>(s).CopyTo(t.Property<IValue>(s));
    }

    public override bool Equals(MxObject o)
    {
        if (o == null) return false;
        if (!typeof(PayloadTargetObject).IsAssignableFrom(o.GetType())) return false;
        return base.Equals(o);
    }

    public override string ToString()
    {
        return "PayloadTargetObject(" + base.ToString();
    }
    protected override string ResolvePropertyCode(ref string fcode)
    {
        // Turns a relative code into one based on this schema's ID before the property code is
        // taken from it.
        fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        return FieldCode.ParseScode(ref fcode, null);
    }
}
