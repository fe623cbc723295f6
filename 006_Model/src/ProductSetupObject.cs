/*
 * Represents one product setup record as a multi-value object whose properties are created on
 * demand from a ProductSetupSchema. That schema supplies both the field schemas used by
 * CreateProperty and the code ID used by ResolvePropertyCode, so it must be set before properties
 * are read, and the constructor sets it. The key is held in a property found by a string-table
 * code, and Key, GetKey and ResetKey all go through that property.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Valraria.Data;
using Valraria.Model;
using MxObject = Valraria.Model.MxObject;
using MxKey = Valraria.Model.MxKey;

internal class ProductSetupObject : MxObject, IProductSetupObject, IObject, IMultiValue, IValue, IHasPropertyValue, IScope
{
    private ProductSetupSchema schema;

    public ProductSetupSchema Schema
    {
        get { return schema; }
        protected set { schema = value; }
    }

    public ProductSetupKey Key
    {
        get { return this.Property<ProductSetupKey>(StringTableLoader.GetString(16533)); }
    }

    public override string DisplayValue
    {
        get { return null; }
    }

    public ProductSetupObject(ProductSetupSchema schema)
    {
        Schema = schema;
    }

    public override MxKey GetKey()
    {
        return Key;
    }

    /// <summary>
    /// Builds a property value lazily. When the caller passes no field schema, it is looked up by
    /// scode and handed back through fsch. An scode the schema does not know yields null instead of
    /// a value.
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
    /// A non-null key is copied into the existing key property rather than replacing it. Null
    /// clears that property, leaving the object without a key.
    /// </summary>
    public void ResetKey(ProductSetupKey key)
    {
        if (key != null)
        {
            key.CopyTo(this.Property<ProductSetupKey>(StringTableLoader.GetString(16533)));
            return;
        }
        this.Property<ProductSetupKey>(StringTableLoader.GetString(16533)).Clear();
    }

    /// <summary>
    /// Always throws NotSupportedException, and msg is not used.
    /// </summary>
    public void MarkAccessDenied(string msg)
    {
        throw new NotSupportedException(StringTableLoader.GetString(60311));
    }

    public override void CopyTo(IObject _to, IScope scope)
    {
        ProductSetupObject target = _to as ProductSetupObject;
        if (target == null)
            throw new MxInvalidCastException(_to, Schema.ValrariaType, null);

        target.Schema = Schema;

        // With no scope given, the object acts as its own scope, so every scode it reports is
        // considered. A property is copied only if it holds a value or its field schema is
        // nullable.
        IScope source = scope ?? this;
        foreach (string scode in source.GetScope())
        {
            if (!this.HasPropertyValue(scode) && !Schema[scode].Nullable)
                continue;
            this.Property<IValue>(scode).CopyTo(target.Property<IValue>(scode));
        }
    }

    /// <summary>
    /// Subclasses of ProductSetupObject also pass the type check before the base multi-value
    /// comparison runs.
    /// </summary>
    public override bool Equals(MxObject o)
    {
        if (o == null)
            return false;
        if (!typeof(ProductSetupObject).IsAssignableFrom(o.GetType()))
            return false;
        return base.Equals((MxMultiValue)o);
    }

    public override string ToString()
    {
        // Two named properties take precedence in order, then the first property with a value; an
        // object with none gives the unset text.
        if (!HasValue)
            return StringTableLoader.GetString(17741);

        if (this.HasPropertyValue(StringTableLoader.GetString(16879)))
            return StringTableLoader.GetString(31608) + this[StringTableLoader.GetString(16879)].ToString() + StringTableLoader.GetString(17936);

        if (this.HasPropertyValue(StringTableLoader.GetString(17855)))
            return StringTableLoader.GetString(49478) + this[StringTableLoader.GetString(17855)].ToString() + StringTableLoader.GetString(17936);

        foreach (string name in Properties.Keys)
        {
            if (Properties[name].HasValue)
                return StringTableLoader.GetString(17949) + name + StringTableLoader.GetString(17731) + this[name].ToString() + StringTableLoader.GetString(17936);
        }

        return StringTableLoader.GetString(17741);
    }

    protected override string ResolvePropertyCode(ref string fcode)
    {
        fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        return FieldCode.ParseScode(ref fcode, null);
    }
}
