/*
 * Wraps a note record as a bag of properties driven by its schema. The NoteSchema passed to the
 * constructor supplies the field schemas from which CreateProperty builds each property on demand.
 * It also supplies the display value and the type name used in cast errors. Field codes are
 * resolved relative to the schema's code before lookup, and the key lives in the Uid property.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using Valraria.Model;

internal class NoteObject : MxObject, INoteObject
{
	protected string fullAccess;
	protected string readAccess;

	#region Properties
	public NoteSchema Schema { get;  protected set; }
	public NoteKey Key { get { return this.Property<NoteKey>(FieldCodeString.Uid); } }		
	public override string DisplayValue
	{
		get { return Schema.GetDisplayValue(this); }
	}
	#endregion Properties

	#region Constructors
	public NoteObject(NoteSchema schema)
	{
		Schema = schema;
		fullAccess = null;
		readAccess = null;
	}
	
	#endregion Constructors

	public override MxKey GetKey() { return Key; }
	
	public void ResetKey(NoteKey key)
	{
	    if( key != null )
		    key.CopyTo( this.Property<NoteKey>(FieldCodeString.Uid) );
		else
		    this.Property<NoteKey>(FieldCodeString.Uid).Clear();
	}


	public override void CopyTo(IObject _to, IScope scope = null)
	{
	    // The target must be a NoteObject, and it takes this object's schema before any values are
	    // copied, so its properties are created from the same field schemas.
	    if (!(_to is NoteObject to))
			throw new MxInvalidCastException(_to, Schema.ValrariaType);
		to.Schema = Schema;

		if (scope == null)
			scope = this;
		foreach (var fc in scope.GetScope())
		{
			// Fields without a value are still copied when the schema marks them nullable, so an
			// empty value overwrites the target's.
			if (HasPropertyValue(fc) || Schema[fc].Nullable)
				Property<IValue>(fc).CopyTo(to.Property<IValue>(fc));
		}
	}

	public override bool Equals(MxObject o)
	{
		if (o == null)
			return false;

		if (!typeof(NoteObject).IsAssignableFrom(o.GetType()))
			return false;
			
		return base.Equals((MxMultiValue)o);
	}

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
	

	public override string ToString()
	{
		// The text prefers Name, then the subject code, then the first property that has a value,
		// as "{code=value}"; with none of these it is empty.
		if (HasPropertyValue(FieldCodeString.Name))
			return "{" + this[FieldCodeString.Name].ToString() + "}";

		if (HasPropertyValue(Fields.SubjectCode))
			return "{" + this[Fields.SubjectCode].ToString() + "}";

		if (HasValue)
		{
			foreach (var i in Properties.Keys)
			{
				if (Properties[i].HasValue)
					return "{" + i + "=" + this[i].ToString() + "}";
			}
		}
		return String.Empty;
	}


	protected override string ResolvePropertyCode(ref string fcode)
	{
		fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
		return FieldCode.ParseScode(ref fcode);
	}
	
	public string FullAccess						{ get { return fullAccess; } }
	public string ReadAccess						{ get { return readAccess; } }
}
