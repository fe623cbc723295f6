/*
 * Represents one security group record as a property bag driven by its SecGroupSchema: each field
 * value is created on demand from the schema, and the key lives in the property named by
 * KeyFieldName. Display text, field creation and field-code resolution all go through the schema,
 * so the schema set in the constructor must be present before any of them is used. CopyTo moves
 * the schema and the values in a scope into another SecGroupObject.
 */
using System;
using System.Collections.Generic;
using Valraria.Model;

internal class SecGroupObject : MxObject, ISecGroupObject
{
	#region Properties

	public SecGroupKey Key { get { return Property<SecGroupKey>(KeyFieldName); } }
	public SecGroupSchema Schema { get; protected set; }
	public override string DisplayValue
	{
		get { return Schema.GetDisplayValue(this); }
	}

	#endregion
	#region Constructors

	public SecGroupObject(SecGroupSchema schema)
	{
		Schema = schema;
	}
	#endregion

	#region Owned Object Methods

	public override MxKey GetKey()
	{
		return Key;
	}

	public void ResetKey(SecGroupKey key)
	{
		// A null key clears the stored key in place instead of replacing the property object.
		if(key != null)
			key.CopyTo(Property<SecGroupKey>(KeyFieldName));
		else
			Property<SecGroupKey>(KeyFieldName).Clear();
	}

	public override void CopyTo(IObject _to, IScope scope)
	{
		SecGroupObject obj = _to as SecGroupObject;
		if ( obj == null )
			throw new MxInvalidCastException(_to,Schema.ValrariaType);
		obj.Schema = Schema;	// keep same schema 
		if ( scope == null )
			scope = this;
		foreach (string n in scope.GetScope())
		{
            // Only fields that have a value here, or nullable ones, are copied; the rest keep
            // whatever the target held.
            if (HasPropertyValue(n) || Schema[n].Nullable)
				Property<IValue>(n).CopyTo(obj.Property<IValue>(n));
		}
	}

	public override bool Equals(MxObject o)
	{
        if (o == null)
            return false;
        if ( typeof(SecGroupObject).IsAssignableFrom(o.GetType()) )
            return base.Equals((MxMultiValue)o);
        return false;
    }
	#endregion

	#region Overridden Methods

	protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
	{
		fsch = fsch ?? Schema[scode];
		if (fsch == null)
			return null;
		return fsch.CreateObject<IValue>();
	}

	public override string ToString()
	{
		if ( HasPropertyValue("ID") )
			return "[ "+this["ID"].ToString()+" ]";
		else if ( HasPropertyValue("Name") )
			return " ( "+this["Name"].ToString()+" )";
		return "[Not-Set]" ;
	}

    protected override string ResolvePropertyCode(ref string fcode)
    {
        fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);	// absolutize any relative code
        return FieldCode.ParseScode(ref fcode);
    }
    #endregion
}
