/*
 * Represents a currency exchange record as an object driven by its CurrencyExchangeSchema. The
 * schema given to the constructor supplies the field schemas from which CreateProperty builds
 * property values, and it also supplies the display value. The key is held in property "F", which
 * Key, GetKey and ResetKey read or write. CopyTo gives the target the same schema before copying
 * the scoped property values into it.
 */
using System;
using Valraria.Data;
using Valraria.Model;
using MxObject = Valraria.Model.MxObject;
using MxKey = Valraria.Model.MxKey;

class CurrencyExchangeObject : MxObject, ICurrencyExchangeObject
{
    private CurrencyExchangeSchema _schema;

    /// 
    /// The CurrencyExchange schema
    /// 
    public CurrencyExchangeSchema Schema
    {
        get { return _schema; }
        protected set { _schema = value; }
    }

    public CurrencyExchangeKey Key { get { return Property<CurrencyExchangeKey>("F"); } }                
        
    /// 
    /// Get display value of this object
    /// 
    public override string DisplayValue
    {
        get { return Schema.GetDisplayValue(this); }
    }
   
    /// 
    /// Constructor
    /// 
    public CurrencyExchangeObject(CurrencyExchangeSchema c) 
    {
        // Schema must be set before any property is created or resolved, since CreateProperty and
        // ResolvePropertyCode both read it.
        Schema = c;
    }
    
    /// 
    /// Get the key of this object
    /// 
    /// 
    public override MxKey GetKey()
    {
        return Key;
    }

    /// 
    /// Resets the internal value to that of the passed in key
    /// 
    /// 
    public void ResetKey(CurrencyExchangeKey key)
    {
        // A key with no value clears "F" rather than copying into it, so the object is left
        // keyless.
        if (ModelHelpers.HasValue(key))
            key.CopyTo(this.Property<CurrencyExchangeKey>("F"));
        else
            this.Property<CurrencyExchangeKey>("F").Clear();
    }

    /// 
    /// Copy Object to another and take into account the CurrencyExchangeObject members
    /// 
    /// 
    public override void CopyTo(Valraria.Model.IObject o, IScope scope = null)
    {
        var doc = o as CurrencyExchangeObject;
        if (doc == null)
            throw new MxInvalidCastException(o, this.Schema.ValrariaType);

        doc.Schema = this.Schema;
        
        // Scope falls back to this object's own scope. A field is copied when it has a value here
        // or its schema allows null, so nullable fields are copied even when empty.
        foreach (string code in (scope ?? this).GetScope())
            if (HasPropertyValue(code) || Schema[code].Nullable)
                this.Property<IValue>(code).CopyTo(doc.Property<IValue>(code));
    }

    /// 
    /// Equals
    /// 
    /// 
    /// 
    public override bool Equals(MxObject o)
    {
        // A CurrencyExchangeObject or any subclass goes to the base multi-value comparison; null
        // or any other type is unequal.
        if (o != null && typeof(CurrencyExchangeObject).IsAssignableFrom(o.GetType()))
            return base.Equals((MxMultiValue)o);

        return false;
    }

    /// 
    /// Create Property Value from the specified field code
    /// 
    /// the normalized field code
    /// /
    /// 
    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
        if (fsch == null)
            fsch = Schema[scode];

        // Returns null when neither the caller nor the schema supplies a field schema for the
        // code.
        return fsch == null ? null : fsch.CreateObject<IValue>();
        
    }

    /// 
    /// default string representation
    /// 
    /// 
    public override string ToString()
    {
        if (HasPropertyValue("Id"))
            return "{ Id = " + this["Id"].ToString() + "}";

        if (HasValue)
        {
            foreach (string c in Properties.Keys)
                if (Properties[c].HasValue)
                    return "{ " + c + " = " + this[c].ToString() + "}";
        }

        return "{ undefined }";
    }

    /// 
    /// Resolve Property code
    /// 
    /// 
    /// 
    protected override string ResolvePropertyCode(ref string fcode)
    {
        fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        return FieldCode.ParseScode(ref fcode, null);
    }
}
