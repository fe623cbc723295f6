using System;
using System.Collections.Generic;
using Valraria.Model;
using Valraria.Model.Security;

/// <summary>
/// Territory object
/// </summary>
internal class TerritoryObject : MxObject, ITerritoryObject
{
    /// <summary>
    /// Schema object of this object
    /// </summary>
    public TerritorySchema Schema { get; protected set; }

    /// <summary>
    /// Key object of this object
    /// </summary>
    public TerritoryKey Key { get { return Property<TerritoryKey>(FieldName.Id); } }

    /// <summary>
    /// Simple string of this object
    /// </summary>
    public override string DisplayValue { get { return Schema.GetDisplayValue(this); } }

    /// <summary>
    /// Construct an Territory object of the specified schema.
    /// </summary>
    /// <param name="c">Territory schema to use</param>
    public TerritoryObject(TerritorySchema c)
    {
        Schema = c;
    }

    /// <summary>
    /// Get object key.
    /// </summary>
    public override MxKey GetKey()
    {
        return Key;
    }

    /// <summary>
    /// Setup key
    /// </summary>
    /// <param name="key">key to set or null to clear</param>
    public void ResetKey(TerritoryKey key)
    {
        // Copies into the existing Id property instead of replacing it; null clears that key.
        if (key != null)
            key.CopyTo(Property<TerritoryKey>(FieldName.Id));
        else
            Property<TerritoryKey>(FieldName.Id).Clear();
    }

    /// <summary>
    /// Compare with other object
    /// </summary>
    /// <param name="o">other object</param>
    /// <returns>true if they are equal</returns>
    public override bool Equals(MxObject o)
    {
        if (o == null)
            return false;
        // Instances of derived types also count as territory objects here.
        if (!typeof(TerritoryObject).IsAssignableFrom(o.GetType()))
            return false;

        return base.Equals(o);
    }

    /// <summary>
    /// Crease field value.
    /// </summary>
    /// <param name="scode">scope code</param>
    /// <param name="fsch">schema field</param>
    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
        // With no explicit field schema the code is looked up; an unknown code gives null, and the
        // next line then throws a NullReferenceException.
        fsch = fsch ?? Schema[scode];

        return fsch.CreateObject<IValue>();
    }

    /// <summary>
    /// Convert this object to a string
    /// </summary>
    /// <returns>data string</returns>
    public override string ToString()
    {
        // CreatedBy is tried first, then Category under the OwnedBy label, then the first field
        // with a value.
        if (HasPropertyValue(FieldName.CreatedBy))
            return "CreatedBy: " + this[FieldName.CreatedBy].ToString() + ".";
        if (HasPropertyValue(FieldName.Category))
            return "OwnedBy: " + this[FieldName.Category].ToString() + ".";
        if (HasValue)
        {
            foreach (string fcode in Properties.Keys)
            {
                if (Properties[fcode].HasValue)
                    return "Field " + fcode + ": " + this[fcode].ToString() + ".";
            }
        }
        return "<unknown object>";
    }

    /// <summary>
    /// Resolve a field code
    /// </summary>
	protected override string ResolvePropertyCode(ref string fcode)
    {
        // The code is made absolute against this schema's id before parsing the scope part.
        fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        return FieldCode.ParseScode(ref fcode);
    }
}
