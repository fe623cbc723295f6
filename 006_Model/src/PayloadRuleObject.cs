/*
 * A payload rule object that builds each property lazily from its schema's field definitions and
 * copies its values into another object of the same type. It has no key and no display value.
 */
using System;
using System.Collections.Generic;
using Valraria.Model;

internal class PayloadRuleObject : MxObject, IPayloadRuleObject
{
    public PayloadRuleSchema Schema { get; protected set; }
    public override string DisplayValue { get { return null; } }

    public PayloadRuleObject(PayloadRuleSchema c) { Schema = c; }

    public override MxKey GetKey() { return null; }

    /// <summary>
    /// Returns null when the schema defines no field for the code. A schema found here is passed
    /// back through fsch so the caller can reuse it.
    /// </summary>
    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    { if (fsch == null) fsch = Schema[scode]; return fsch == null ? null : fsch.CreateObject<IValue>(); }

    public override void CopyTo(IObject _to, IScope scope)
    {
        var t = _to as PayloadRuleObject;
        if (t == null) throw new MxInvalidCastException(_to, Schema.ValrariaType);

        t.Schema = Schema;
        // Copies only the codes in scope. A field is copied when it has a value or when the schema
        // marks it nullable, so an empty nullable field overwrites the target's value.
        foreach (var s in (scope == null ? this : scope).GetScope())
            if (this.HasPropertyValue(s) || Schema[s].Nullable)
                this.Property<IValue>(s).CopyTo(t.Property<IValue>(s));
    }

    public override bool Equals(MxObject o)
    {
        if (o == null) return false;
        if (!typeof(PayloadRuleObject).IsAssignableFrom(o.GetType())) return false;
        return base.Equals(o);
    }

    public override string ToString()
    {
        return "PayloadRuleObject(" + base.ToString();
    }

    protected override string ResolvePropertyCode(ref string fcode)
    {
        // Resolves the code against this schema's ID first, then splits off the property code.
        fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        return FieldCode.ParseScode(ref fcode, null);
    }
}
