using Valraria.Model;

/// <summary>
/// Wraps an import record whose properties are created lazily from the ImportSchema.
/// </summary>
internal class ImportObject : MxObject, IImportObject
{
    private ImportSchema _schema;

    public ImportSchema Schema
    {
        get { return _schema; }
        protected set { _schema = value; }
    }

    public ImportKey Key
    {
        get { return Property<ImportKey>(MinorType.AutoId); }
    }

    public override string DisplayValue
    {
        get { return Schema.GetDisplayValue(this); }
    }

    public ImportObject(ImportSchema schema)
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
    public void ResetKey(ImportKey key)
    {
        if (key != null)
            key.CopyTo(Property<ImportKey>(MinorType.AutoId));
        else
            Property<ImportKey>(MinorType.AutoId).Clear();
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
        ImportObject to;
        // The loop acts as an if that only throws; the target must be an ImportObject.
        for (to = _to as ImportObject; to == null;)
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
        if (!typeof(ImportObject).IsAssignableFrom(o.GetType()))
            return false;
        return base.Equals((MxMultiValue)o);
    }

    #endregion //Equality Implementation

    public override string ToString()
    {
        string text;
        // Id is preferred over Name, and the base text is always appended after the label.
        if (!HasValue)
            text = "Empty Object";
        else if (HasPropertyValue("Id"))
            text = "Id: " + this["Id"];
        else if (HasPropertyValue("Name"))
            text = "Name:" + this["Name"];
        else
            text = "Key only Object";
        return text + " " + base.ToString();
    }

    protected override string ResolvePropertyCode(ref string fcode)
    {
        // The code is made relative to this schema's code before the short code is taken from it.
        fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        return FieldCode.ParseScode(ref fcode);
    }
}
