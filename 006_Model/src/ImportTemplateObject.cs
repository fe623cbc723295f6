using Valraria.Model;

/// <summary>
/// Provides an implementation of IImportTemplateObject.
/// </summary>
internal class ImportTemplateObject : MxObject, IImportTemplateObject
{
    /// <summary>
    /// The schema of this object.
    /// </summary>
    public ImportTemplateSchema Schema { get; protected set; }
    /// <summary>
    /// A convenience method to get the key.
    /// </summary>
    public ImportTemplateKey Key { get { return Property<ImportTemplateKey>(MinorType.AutoId); } }
    /// <summary>
    /// <see cref="IMxObject.DisplayValue"/>
    /// </summary>
    public override string DisplayValue { get { return Schema.GetDisplayValue(this); } }
    
    /// <summary>
    /// Constructs an ImportTemplateObject from the supplied schema.
    /// </summary>
    /// <param name="sch"></param>
    public ImportTemplateObject(ImportTemplateSchema sch) { this.Schema = sch; }
    /// <summary>
    /// <see cref="IEntityObject.GetKey"/>
    /// </summary>
    /// <returns></returns>
    public override MxKey GetKey() { return Key; }
    /// <summary>
    /// <see cref="MxObject.CreateProperty"/>
    /// </summary>
    /// <param name="scode"></param>
    /// <param name="fsch"></param>
    /// <returns></returns>
    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
        // A code unknown to the schema gives a null property instead of throwing.
        if (fsch == null) { fsch = Schema[scode]; if (fsch == null) { return null; } }
        return fsch.CreateObject<IValue>();
    }
    /// <summary>
    /// Resets the key part of the object, with the specified key. If the supplied key is null, the key will be cleared to an empty key.
    /// </summary>
    /// <param name="key"></param>
    public void ResetKey(ImportTemplateKey key)
    {
        // The supplied key is copied into the existing key value.
        if (key != null) { key.CopyTo(Property<ImportTemplateKey>(MinorType.AutoId)); }
        else { Property<ImportTemplateKey>(MinorType.AutoId).Clear(); }
    }
    /// <summary>
    /// Copies the properties from this object to the destination object with the given scope.
    /// </summary>
    /// <param name="_to"></param>
    /// <param name="scope"></param>
    public override void CopyTo(IObject _to, IScope scope)
    {
        // Only an ImportTemplateObject can receive the copy.
        var to = _to as ImportTemplateObject;
        if (to == null) { throw new MxInvalidCastException(_to, Schema.ValrariaType); }
        // The schema is shared first so the destination resolves the same fields.
        to.Schema = Schema;
        if (scope == null) { scope = this; }
        foreach (var scode in scope.GetScope())
        {
            // Nullable unset values are copied so the destination is cleared.
            if (!HasPropertyValue(scode) && Schema[scode].Nullable == false) { continue; } // Do nothing if the value is not set.
            Property<IValue>(scode).CopyTo(to.Property<IValue>(scode)); // Copy the values.
        }
    }
    /// <summary>
    /// <see cref="IObject.Equals(IObject)"/>
    /// </summary>
    /// <param name="o"></param>
    /// <returns></returns>
    public override bool Equals(MxObject o)
    {
        if (o == null) { return false; }
        // Subclasses pass this check; the base compares the values.
        if (typeof(ImportTemplateObject).IsAssignableFrom(o.GetType()) == false) { return false; }
        return base.Equals(o);
    }
    /// <summary>
    /// <see cref="IMxObject.ToString()"/>
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        string dstr;
        // Each branch leaves the bracket open; it is closed when the base text is appended, so a
        // value reads "(x] ..." with a mismatched pair.
        if (HasValue == false) { dstr = "<NULL>"; }
        else if (HasPropertyValue("name")) { dstr = "[" + this["name"].ToString(); }
        else if (HasPropertyValue("value")) { dstr = "(" + this["value"].ToString(); }
        else { dstr = "[UNNAMED"; }
        return dstr + "] " + base.ToString();
    }
    /// <summary>
    /// <see cref="MxObject.ResolvePropertyCode(ref string)"/>
    /// </summary>
    /// <param name="fcode"></param>
    /// <returns></returns>
    protected override string ResolvePropertyCode(ref string fcode)
    {
        // Relative codes are resolved against this schema's ID before the property code is taken.
        fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        return FieldCode.ParseScode(ref fcode);
    }
}
