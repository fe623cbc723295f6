/*
 * Wraps an opportunity record as a bag of properties driven by its schema. The OpportunitySchema
 * given to the constructor supplies the field schemas from which CreateProperty builds properties
 * on demand. It also supplies the display value and the type name used in cast errors. The key
 * sits in the Uid property, and Company and Contact read other key-valued properties.
 */
using System;
using System.Data.Common;

namespace Valraria.Model
{
	public class OpportunityObject : MxObject, IOpportunityObject
	{
		#region Properties
		public OpportunitySchema Schema { get;  protected set; }
		public OpportunityKey Key { get { return this.Property<OpportunityKey>(FieldCodeString.Uid); } }
		// The company key ("OPABENTRY") and the contact key (the key whose entry is a contact).
		public AbEntryKey Company { get { return this.Property<AbEntryKey>("OPABENTRY"); } }
		public AbEntryKey Contact { get { return this.Property<AbEntryKey>(StringTable.GetString(29347)); } }		
		public override string DisplayValue
		{
			get { return Schema.GetDisplayValue(this); }
		}
		#endregion Properties

		#region Constructors
		public OpportunityObject(OpportunitySchema sch)
		{
			Schema = sch;
		}
		
		#endregion Constructors

		public override MxKey GetKey() { return Key; }
		
		public void ResetKey(OpportunityKey key)
		{
		    // A key that ModelHelpers.HasValue rejects clears the Uid instead of being copied.
		    if( ModelHelpers.HasValue(key) )
    		    key.CopyTo( this.Property<OpportunityKey>(FieldCodeString.Uid) );
    		else
    		    Property2(FieldCodeString.Uid).Clear();
		}


		public override void CopyTo(IObject _to, IScope scope)
		{
		    if( !( _to is OpportunityObject to) )
				throw new MxInvalidCastException(_to, Schema.ValrariaType);
			to.Schema = Schema;

			if (scope == null)
				scope = this;
			foreach (var fc in scope.GetScope())
			{
				// Nullable fields are copied even when empty, so the target's value is
				// overwritten; the target takes this object's schema first.
				if (HasPropertyValue(fc) || Schema[fc].Nullable)
					Property<IValue>(fc).CopyTo(to.Property<IValue>(fc));
			}
		}

		public override bool Equals(MxObject o)
		{
			if (o == null)
				return false;

			if (!typeof(OpportunityObject).IsAssignableFrom(o.GetType()))
				return false;
				
			return base.Equals((MxMultiValue)o);
		}

		protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
		{
			if (fsch == null)
			{
				// The field schema found is handed back through the ref parameter; an unknown code
				// yields null.
				fsch = Schema[scode];
				if (fsch == null)
					return null;
			}
			return fsch.CreateObject<IValue>();
		}
		

		public override string ToString()
		{
			// The text falls back from Name to the description, then to the first property with a
			// value, then to an empty string.
			if (HasPropertyValue(FieldCodeString.Name))
				return "{" + this[FieldCodeString.Name].ToString() + "}";

			if (HasPropertyValue(Fields.DescriptionCode))
				return "{" + this[Fields.DescriptionCode].ToString() + "}";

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
	}
}
