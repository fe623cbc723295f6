/*
 * Represents a document record whose field values are created from its DocumentSchema on first
 * use, with its DocumentKey stored as the PK property. The access strings are readable by everyone
 * but can only be set by subclasses through the protected fields.
 */
using Valraria.Model;

class DocumentObject : MxObject, IDocumentObject
{
    private DocumentSchema _Schema;

    public DocumentSchema Schema { get { return _Schema; } protected set { _Schema = value; } }
    protected string fullAccess;
    protected string readAccess;

    public DocumentKey Key { get { return Property<DocumentKey>(FieldCode.PK); } }

    public DocumentObject(DocumentSchema c)
    {
        this.Schema = c;
        // Access strings start unset; nothing in this class assigns them later.
        fullAccess = null;
        readAccess = null;
    }

    public override MxKey GetKey()
    {
        return Key;
    }

    public void ResetKey(DocumentKey key)
    {
        // The supplied key is copied into the PK value already held; null clears it instead.
        if (key != null) key.CopyTo(Property<DocumentKey>(FieldCode.PK));
        else Property<DocumentKey>(FieldCode.PK).Clear();
    }

    public override void CopyTo(IObject o, IScope scope = null)
    {
        // Copying needs a DocumentObject or subclass as target, which then takes this object's
        // schema instance.
        if (!(o is DocumentObject to))
            throw new MxInvalidCastException(o, Schema.ValrariaType);
        else to.Schema = Schema;

        foreach (var scode in (scope ?? this).GetScope())
        {
            // A value is copied when set here or when its field is nullable, so an unset nullable
            // field empties the target while other unset fields keep the target's value.
            if ((HasPropertyValue(scode) || Schema[scode].Nullable))
                this.Property<IValue>(scode).CopyTo(to.Property<IValue>(scode));
        }
    }

    public override bool Equals(MxObject o)
    {
        if (o is null || !typeof(DocumentObject).IsAssignableFrom(o.GetType())) return false;
        return base.Equals(o);
    }

    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
        // Without a field schema argument, the schema entry for the code supplies it.
        if (fsch == null) fsch = Schema[scode];

        return fsch.CreateObject<IValue>();
    }

    public override string ToString()
    {
        // Labels pick the ID field first, then RECNUM, then the first property with a value, else
        // [EMPTY].
        if (HasPropertyValue(StringTableLoader.GetString(16879))) return "[ ID=" + this[StringTableLoader.GetString(16879)].ToString() + " ]";
        if (HasPropertyValue(StringTableLoader.GetString(17855))) return "[ RECNUM=" + this[StringTableLoader.GetString(17855)].ToString() + " ]";
        if (HasValue)
        {
            foreach (var value in Properties.Keys)
                if (Properties[value].HasValue) return "[ " + value + "=" + this[value].ToString() + " ]";
        }

        return "[EMPTY]";
    }

    protected override string ResolvePropertyCode(ref string fcode)
    {
        fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        return FieldCode.ParseScode(ref fcode);
    }

    public override string DisplayValue { get { return Schema.GetDisplayValue(this); } }

    public string FullAccess
    {
        get { return fullAccess; }
    }

    public string ReadAccess
    {
        get { return readAccess; }
    }
}
