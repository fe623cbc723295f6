using Valraria.Model;

/// <summary>
/// Wraps a product record whose properties are created lazily from the ProductSchema.
/// </summary>
internal class ProductObject : MxObject, IProductObject
{
    private ProductSchema _schema;

    public ProductSchema Schema
    {
        get { return _schema; }
        protected set { _schema = value; }
    }

    public ProductKey Key
    {
        get { return Property<ProductKey>("Key"); }
    }

    public override string DisplayValue
    {
        get { return null; }
    }

    public ProductObject(ProductSchema schema)
    {
        Schema = schema;
    }

    public override MxKey GetKey()
    {
        return Key;
    }

    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
        if (fsch == null)
            fsch = Schema[scode];
        if (fsch == null)
            return null;
        return fsch.CreateObject<IValue>();
    }

    /// <summary>
    /// reset the key to either the default or another given value
    /// </summary>
    /// <param name="key">if null the key is set to the default value other the the given</param>
    public void ResetKey(ProductKey key)
    {
        if (key != null)
            key.CopyTo(Property<ProductKey>("Key"));
        else
            Property<ProductKey>("Key").Clear();
    }

    /// <summary>
    ///     copy this object to the given other to be a duplicate
    /// </summary>
    /// <param name="_to"> object to copy to </param>
    /// <param name="scope"> copying scope </param>
    /// <exception cref="MxInvalidCastException">
    ///     if _to is not the concrete same type
    /// </exception>
    public override void CopyTo(IObject _to, IScope scope)
    {
        ProductObject to;
        // The loop acts as an if that only throws; the target must be a ProductObject.
        for (to = _to as ProductObject; to == null;)
            throw new MxInvalidCastException(_to, Schema.ValrariaType);
        to.Schema = Schema;

        IScope copyScope = scope;
        if (scope == null)
            copyScope = this;

        foreach (var code in copyScope.GetScope())
        {
            // Empty non-nullable properties are skipped, so the target keeps its own value for
            // those codes.
            if (!HasPropertyValue(code) && !Schema[code].Nullable)
                continue;
            Property<IValue>(code).CopyTo(to.Property<IValue>(code));
        }
    }

    #region Equality Implementation

    /// <summary>
    /// is this object has a value and is considered the same as the given object
    /// </summary>
    /// <param name="o">the object to compare logical equality to</param>
    /// <returns>true if the objects are considered logically the same; false otherwise</returns>
    public override bool Equals(MxObject o)
    {
        for (; o == null;)
            return false;
        if (!typeof(ProductObject).IsAssignableFrom(o.GetType()))
            return false;
        return base.Equals((MxMultiValue)o);
    }

    #endregion //Equality Implementation

    public override string ToString()
    {
        for (; !HasValue;)
            return "Empty Object";
        for (; !HasPropertyValue("Id");)
        {
            // Without an Id, the first property holding a value is shown; if none holds one, the
            // text is "Empty Object".
            foreach (var key in Properties.Keys)
                if (Properties[key].HasValue)
                    return "Key only Object (" + key + "," + this[key] + ")";

            return "Empty Object";
        }
        return "ID:" + this["Id"] + ")";
    }

    protected override string ResolvePropertyCode(ref string fcode)
    {
        // The code is made relative to this schema's code before the short code is taken from it.
        fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        return FieldCode.ParseScode(ref fcode);
    }
}
