/*
 * Schema-driven property bag keyed by a FreeTimeKey. Sub-properties are created lazily from
 * FreeTimeSchema field schemas through CreateProperty, and codes are resolved relative to the
 * schema's code before lookup. Key, SecStatus and DisplayValue all read through those properties,
 * so each exists once first asked for. CopyTo moves the schema and scoped properties onto another
 * FreeTimeObject, and equality only accepts objects of this type.
 */
using System;
using System.Collections.Generic;
using Valraria.Model;

internal class FreeTimeObject : MxObject, IFreeTimeObject
{
    /// <summary>
    /// Hides the inherited Schema with the typed one; CopyTo assigns this reference to the target,
    /// so both then use the same schema instance.
    /// </summary>
    public new FreeTimeSchema Schema { get; protected set; }

    public FreeTimeKey Key { get { return Property<FreeTimeKey>(MxPropertyName.Key); } }

    public override string DisplayValue { get { return Schema.GetDisplayValue(this); } }
    public ApptSecStatusField SecStatus { get { return Property<ApptSecStatusField>(MxPropertyName.SecStatus); } }


    internal FreeTimeObject(FreeTimeSchema schema)
    {
        Schema = schema;
    }

    public override MxKey GetKey()
    {
        return Key;
    }

    public void ResetKey(FreeTimeKey key)
    {
        // Both branches work on the existing key property instead of replacing it, so the stored
        // key object keeps its identity; a null key only clears it.
        if (key != null) key.CopyTo(Property<FreeTimeKey>(MxPropertyName.Key));
        else Property<FreeTimeKey>(MxPropertyName.Key).Clear();
    }

    public override void CopyTo(IObject _to, IScope scope)
    {
        var to = _to as FreeTimeObject;
        if (to == null)
            throw new MxInvalidCastException(_to, Schema.ValrariaType);
        to.Schema = Schema;
        foreach (var scode in (scope ?? this).GetScope())
        {
            // A field with no value is still copied when its schema is nullable, so the empty
            // value overwrites the target's value; other empty fields leave the target's value
            // untouched.
            if (HasPropertyValue(scode) || Schema[scode].Nullable)
                Property<IValue>(scode).CopyTo(to.Property<IValue>(scode));
        }
    }

    public override bool Equals(MxObject o)
    {
        if (o == null) return false;
        if (!typeof(FreeTimeObject).IsAssignableFrom(o.GetType())) return false;
        return base.Equals((MxMultiValue)o);
    }

    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
        if (fsch == null)
        {
            fsch = Schema[scode];
            if (fsch == null) return null;
        }

        return fsch.CreateObject<IValue>();
    }

    public override string ToString()
    {
        // Tries Name, then Title, then the first property with a value in dictionary order, and
        // falls back to ModelHelpers.NullString.
        if (HasPropertyValue(MxPropertyName.Name))
            return $"<{MxPropertyName.Name}: {this[MxPropertyName.Name].ToString()}>";
        if (HasPropertyValue(MxPropertyName.Title))
            return $"<{MxPropertyName.Title}: {this[MxPropertyName.Title].ToString()}>";
        if (HasValue)
        {
            foreach (var pname in Properties.Keys)
            {
                if (!Properties[pname].HasValue) continue;
                return $"<{pname}: {this[pname].ToString()}>";
            }
        }
        return ModelHelpers.NullString;
    }

    protected override string ResolvePropertyCode(ref string fcode)
    {
        fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        return FieldCode.ParseScode(ref fcode);
    }

}
