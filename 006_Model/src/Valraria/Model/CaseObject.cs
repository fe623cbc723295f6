/*
 * Models a case record as a property bag built from a CaseSchema, with its key held in the
 * KeyFieldName property and its display text supplied by the schema. Field values are created by
 * CreateProperty when the schema knows the code, and field codes are made absolute against the
 * schema's code before lookup. ToString prefers the ID, then the case number, then the first
 * property that has a value.
 */
using System;
using System.Collections.Generic;

namespace Valraria.Model
{
	public class CaseObject : MxObject, ICaseObject
	{
		#region Properties

		public CaseKey Key { get { return Property<CaseKey>(KeyFieldName); } }
		public CaseSchema Schema { get; protected set; }
		public override string DisplayValue
		{
			get { return Schema.GetDisplayValue(this); }
		}

		#endregion
		#region Constructors

		public CaseObject(CaseSchema sch)
		{
			Schema = sch;
		}
		#endregion

		#region Owned Object Methods

        public override MxKey GetKey()
        {
            return Key;
        }

        public void ResetKey(CaseKey key)
		{
			if(key != null)
				key.CopyTo(Property<CaseKey>(KeyFieldName));
			else
				Property<CaseKey>(KeyFieldName).Clear();
		}

		public override void CopyTo(IObject _to, IScope scope)
		{
			CaseObject obj = _to as CaseObject;
			if ( obj == null )
				throw new MxInvalidCastException(_to,Schema.ValrariaType);
			obj.Schema = Schema;	// keep same schema 
			if ( scope == null )
				scope = this;
			foreach (string n in scope.GetScope())
			{
                // Skips non-nullable fields that have no value here, so the target keeps whatever
                // it held for them.
                if (HasPropertyValue(n) || Schema[n].Nullable)
					Property<IValue>(n).CopyTo(obj.Property<IValue>(n));
			}
		}

		public override bool Equals(MxObject o)
		{
            if (o == null)
                return false;
            // The cast to MxMultiValue selects the base class overload taking MxMultiValue instead
            // of calling this method again.
            if ( typeof(CaseObject).IsAssignableFrom(o.GetType()) )
                return base.Equals((MxMultiValue)o);
            return false;
        }
		#endregion

		#region Overridden Methods

		protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
		{
			fsch = fsch ?? Schema[scode];
			// An unknown code yields no property instead of an exception.
			if (fsch == null)
				return null;
			return fsch.CreateObject<IValue>();
		}

		public override string ToString()
		{
			if ( HasPropertyValue("ID") )
				return "[ "+this["ID"].ToString()+" ]";
			else if ( HasPropertyValue("Number") )
				return "[ "+this["Number"].ToString()+" ]";
			else if ( HasValue )
			{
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
}
