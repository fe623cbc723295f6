/*
 * Holds one KeyFieldList record as a schema-driven object whose field values are built on demand
 * by its KeyFieldListSchema. The "Name" field carries the record's KeyFieldListKey, which Key,
 * GetKey and ResetKey read or update in place. CopyTo carries the schema over to the target along
 * with the values.
 */
using System;
using Valraria.Model;

class KeyFieldListObject : MxObject, IKeyFieldListObject
{
    private KeyFieldListSchema _schema;

    public KeyFieldListSchema Schema
    {
        get { return _schema; }
        protected set { _schema = value; }
    }

    public KeyFieldListKey Key { get { return Property<KeyFieldListKey>("Name"); } }

    public override string DisplayValue { get { return null; } }

    public KeyFieldListObject(KeyFieldListSchema schema)
        : base()
    {
        Schema = schema;
    }

    public override MxKey GetKey()
    {
        return Key;
    }

    /// <summary>
    /// With no field schema given, it is looked up by scode and handed back through ref so the
    /// caller can reuse it.
    /// </summary>
    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
        if (fsch == null)
            fsch = Schema[scode];
        return fsch.CreateObject<IValue>();
    }

    /// <summary>
    /// Updates the existing Name value in place rather than replacing it; a null key clears it.
    /// </summary>
    public void ResetKey(KeyFieldListKey key)
    {
        if (key != null)
            key.CopyTo(Property<KeyFieldListKey>("Name"));
        else
            Property<KeyFieldListKey>("Name").Clear();
    }

    public override void CopyTo(IObject _to, IScope scope)
    {
        var to = _to as KeyFieldListObject;
        if (to == null)
            throw new MxInvalidCastException(_to, Schema.ValrariaType);
        to.Schema = Schema;
        // A null scope falls back to this object's own scope.
        if (scope == null)
            scope = this;
        foreach (var fieldName in scope.GetScope())
        {
            // Unset fields are copied only when nullable; other unset fields leave the target's
            // value untouched.
            if (HasPropertyValue(fieldName) || Schema[fieldName].Nullable)
            {
                Property<IValue>(fieldName).CopyTo(to.Property<IValue>(fieldName));
            }
        }
    }

    public override bool Equals(MxObject o)
    {
        if (o == null)
            return false;
        if (typeof(KeyFieldListObject).IsAssignableFrom(o.GetType()))
            return base.Equals((MxMultiValue) o);
        return false;
    }

    public override string ToString()
    {
        string s;
        if(HasValue)
        {
            if (HasPropertyValue("SearchClass"))
                s = "Object: " + this["SearchClass"].ToString();
            else
                if(HasPropertyValue("RecordID"))
                    s = "Object: " + this["RecordID"].ToString();
                else
                    s="Object: (missing SearchClass or RecordID)";
        }
        else
            s="(empty)";
        // SearchClass wins over RecordID; e.g. SearchClass "A" gives "Object: A [" plus the base
        // text plus "]".
        return s+" ["+base.ToString()+"]";
    }

    protected override string ResolvePropertyCode(ref string fcode)
    {
        fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        return FieldCode.ParseScode(ref fcode);
    }
}
