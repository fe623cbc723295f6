/*
 * Holds one custom child record as field values that are created on demand from its
 * CustomChildSchema, with the primary key kept in the PK property. ResolvePropertyCode maps
 * incoming field codes relative to the schema's code before properties are looked up. CopyTo and
 * ResetKey write into existing property objects rather than replacing them.
 */
using System;
using Valraria.Model;

class CustomChildObject : MxObject, ICustomChildObject
{
    private CustomChildSchema _Schema;
    public CustomChildSchema Schema { get { return _Schema; } protected set { _Schema = value; } }
    private string _ReadAccess;
    private string _FullAccess;
    protected string applicationId;

    public CustomChildKey Key { get { return Property<CustomChildKey>(FieldCode.PK); } }

    public CustomChildObject(CustomChildSchema c)
    {
        Schema = c;
    }

    public override MxKey GetKey()
    {
        return Key;
    }

    public void ResetKey(CustomChildKey key)
    {
        // The given key is copied into the existing PK value, so the Key property keeps reading
        // the same property; a null key empties that value instead.
        if (key != null) key.CopyTo(Property<CustomChildKey>(FieldCode.PK));
        else Property<CustomChildKey>(FieldCode.PK).Clear();
    }

    public override void CopyTo(IObject _to, IScope scope = null)
    {
        // Only a CustomChildObject or a subclass can receive the copy, and the target is switched
        // to this object's schema instance.
        if (!(_to is CustomChildObject to))
            throw new MxInvalidCastException(_to, Schema.ValrariaType);
        else to.Schema = Schema;

        foreach (var scode in (scope ?? this).GetScope())
        {
            // Without a scope, every code this object reports is visited. A field is copied when
            // it has a value here or is nullable, so an empty nullable field clears the target's
            // value while an empty non-nullable field leaves it untouched.
            if (HasPropertyValue(scode) || Schema[scode].Nullable)
                this.Property<IValue>(scode).CopyTo(to.Property<IValue>(scode));
        }
    }

    public override bool Equals(MxObject o)
    {
        if (o is null || !typeof(CustomChildObject).IsAssignableFrom(o.GetType())) return false;

        return base.Equals(o);
    }

    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
        // A field schema passed in is used as is; otherwise it is looked up by code, and a code
        // the schema does not know yields no property.
        if(fsch == null && (fsch = Schema[scode]) == null) return null;

        return fsch.CreateObject<IValue>();
    }


    public override string ToString()
    {
        // The label prefers the field shown as ID, then RECNUM, then the first property that holds
        // a value, and falls back to [EMPTY].
        if (HasPropertyValue(StringTableLoader.GetString(16879))) return "[ ID=" + this[StringTableLoader.GetString(16879)].ToString() + " ]";
        else if (HasPropertyValue(StringTableLoader.GetString(17855))) return "[ RECNUM=" + this[StringTableLoader.GetString(17855)].ToString() + " ]";
        else if (HasValue)
        {
            foreach (var value in this.Properties.Keys)
                if (this.Properties[value].HasValue) return "[ " + value + "=" + this[value].ToString() + " ]";
        }

        return "[EMPTY]";
    }

    protected override string ResolvePropertyCode(ref string fcode)
    {
        fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        return FieldCode.ParseScode(ref fcode);
    }

    public override string DisplayValue { get { return Schema.GetDisplayValue(this); } }

    /// <summary>
    /// A stored value in the looked-up field takes precedence over whatever was set through the
    /// protected setter.
    /// </summary>
    public string ApplicationId { get { return HasPropertyValue(StringTableLoader.GetString(8263)) ? (Property<IStringValue>(StringTableLoader.GetString(8263)).Value) : applicationId; } protected set { applicationId = value; } }
    public string ReadAccess { get { return _ReadAccess; } protected set { _ReadAccess = value; } }
    public string FullAccess { get { return _FullAccess; } protected set { _FullAccess = value; } }
}
