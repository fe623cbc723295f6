/*
 * Holds one record of an independent custom table as field values built on demand from its
 * CustomSchema, with the primary key kept in the PK property. Copying, key resets and label
 * building all go through these schema-created properties. ResolvePropertyCode makes incoming
 * codes relative to the schema code before properties are found.
 */
using Valraria.Model;

class CustomObject : MxObject, ICustomObject
{
    /// <summary>Name of the schema's text-name field.</summary>
    public const string TextName = "TextName";

    private CustomSchema _Schema;
    public CustomSchema Schema { get { return _Schema; } protected set { _Schema = value; } }

    private string _ReadAccess;
    private string _FullAccess;
    protected string applicationId;

    public CustomKey Key { get { return Property<CustomKey>(FieldCode.PK); } }

    public CustomObject(CustomSchema c)
    {
        Schema = c;
    }

    public override MxKey GetKey()
    {
        return Key;
    }

    public void ResetKey(CustomKey key)
    {
        // The key's parts are copied into the existing PK value instead of swapping in the passed
        // object; null empties the stored key.
        if (key != null) key.CopyTo(Property<CustomKey>(FieldCode.PK));
        else Property<CustomKey>(FieldCode.PK).Clear();
    }

    public override void CopyTo(IObject _to, IScope scope = null)
    {
        // The target must be a CustomObject or subclass; it then takes this object's schema
        // instance before any values are copied.
        if (!(_to is CustomObject to))
            throw new MxInvalidCastException(_to, Schema.ValrariaType);
        else to.Schema = Schema;

        foreach (var scode in (scope ?? this).GetScope())
        {
            // For each code in the given scope, or this object's own scope, a value is copied when
            // present or when the field is nullable, so nullable empty fields overwrite the target
            // with an empty value.
            if ((HasPropertyValue(scode) || Schema[scode].Nullable))
                this.Property<IValue>(scode).CopyTo(to.Property<IValue>(scode));
        }
    }

    public override bool Equals(MxObject o)
    {
        if (o is null || !typeof(CustomObject).IsAssignableFrom(o.GetType())) return false;

        return base.Equals(o);
    }

    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
        // When no field schema is supplied, the one registered for the code in this object's
        // schema is used.
        if (fsch == null) fsch = Schema[scode];

        return fsch.CreateObject<IValue>();
    }

    protected override string ResolvePropertyCode(ref string fcode)
    {
        fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        return FieldCode.ParseScode(ref fcode);
    }

    public override string ToString()
    {
        // The order is the ID field, then RECNUM, then the first property with a value; an object
        // with no values prints [EMPTY].
        if (HasPropertyValue(StringTableLoader.GetString(16879))) return "[ ID=" + this[StringTableLoader.GetString(16879)].ToString() + " ]";
        else if (HasPropertyValue(StringTableLoader.GetString(17855))) return "[ RECNUM=" + this[StringTableLoader.GetString(17855)].ToString() + " ]";
        else if (HasValue)
        {
            foreach (var value in this.Properties.Keys)
                if (this.Properties[value].HasValue) return "[ " + value + "=" + this[value].ToString() + " ]";
        }

        return "[EMPTY]";
    }

    public override string DisplayValue { get { return Schema.GetDisplayValue(this); } }

    /// <summary>
    /// The application id comes from the stored field when it has a value, otherwise from the
    /// backing field.
    /// </summary>
    public string ApplicationId { get { return HasPropertyValue(StringTableLoader.GetString(8263)) ? (Property<IStringValue>(StringTableLoader.GetString(8263)).Value) : applicationId; } protected set { applicationId = value; } }
    public string ReadAccess { get { return _ReadAccess; } protected set { _ReadAccess = value; } }
    public string FullAccess { get { return _FullAccess; } protected set { _FullAccess = value; } }
}
