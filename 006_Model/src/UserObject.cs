/*
 * Holds one user record as a property bag whose fields come from its UserSchema, with the key
 * stored in the KeyFieldName property. Its display text is the value of the name field rather than
 * text built by the schema. CopyTo carries the schema and the scoped values to another UserObject,
 * and ToString picks the first identifying value it can find.
 */
using System;
using System.Collections.Generic;
using Valraria.Model;

internal class UserObject : MxObject, IUserObject
{
	#region Properties

	/// <summary>Code of the user schema's name property.</summary>
	private const string NameFieldName = MAXID.NAME;

	public UserSchema Schema { get; protected set; }
	public UserKey Key { get { return Property<UserKey>(KeyFieldName); } }
	/// <summary>
	/// An unset or empty name yields an empty string rather than null.
	/// </summary>
	public override string DisplayValue { get { return GetValueOrDefault(NameFieldName,(IStringValue c) => (!ModelHelpers.HasValue(c))?"":c.Value); } }

	#endregion
	#region Constructors

	public UserObject(UserSchema schema)
	{
		Schema = schema;
	}

	#endregion
	#region Owned Object Methods

	public override MxKey GetKey()
	{
		return Key;
	}

	public void ResetKey(UserKey key)
	{
		if(key != null)
			key.CopyTo(Property<UserKey>(KeyFieldName));
		else
			Property<UserKey>(KeyFieldName).Clear();
	}

	public override void CopyTo(IObject _to, IScope scope)
	{
		UserObject obj = _to as UserObject;
		if ( obj == null )
			throw new MxInvalidCastException(_to,Schema.ValrariaType);
		obj.Schema = Schema;	// keep same schema 
		if ( scope == null )
			scope = this;
		foreach (string n in scope.GetScope())
		{
            if (HasPropertyValue(n) || Schema[n].Nullable)
				Property<IValue>(n).CopyTo(obj.Property<IValue>(n));
		}
	}

	public override bool Equals(MxObject o)
	{
        if (o == null)
            return false;
        if ( typeof(UserObject).IsAssignableFrom(o.GetType()) )
            return base.Equals((MxMultiValue)o);
        return false;
    }
	#endregion

	#region Overridden Methods

	protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
	{
		// Prefers the field schema handed in by the caller and writes the looked-up one back
		// through the ref parameter.
		fsch = fsch ?? Schema[scode];
		return fsch.CreateObject<IValue>();
	}

	public override string ToString()
	{
		if ( HasPropertyValue("ID") )
			return "[ "+this["ID"].ToString()+" ]";
		else if ( HasPropertyValue("Name") )
			return " ( "+this["Name"].ToString()+" )";
		else if ( HasValue )
		{
			// Falls back to the first property with a value, in the dictionary's key order; for
			// example a key Code holding 7 prints " [[Code]->7 ]".
			foreach( string k in Properties.Keys )
			{
				if ( Properties[k].HasValue )
					return " [["+k+"]->"+this[k].ToString()+" ]";
			}
		}
		return "[Not-Set]" ;
	}
	#endregion

    protected override string ResolvePropertyCode(ref string fcode)
    {
        fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);	// absolutize any relative code
        return FieldCode.ParseScode(ref fcode);
    }
}
