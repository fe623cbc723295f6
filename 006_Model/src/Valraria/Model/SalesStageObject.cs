/*
 * Holds one sales stage record as a property bag whose fields are created from its
 * SalesStageSchema, with the key stored in the KeyFieldName property and display text supplied by
 * the schema. Field codes are made absolute against the schema's code before lookup, and
 * CreateProperty builds each field from the caller's or the looked-up field schema.
 */
using System;
using System.Collections.Generic;

namespace Valraria.Model
{
	public class SalesStageObject : MxObject, ISalesStageObject
	{
		#region Properties

		public SalesStageKey Key { get { return Property<SalesStageKey>(KeyFieldName); } }
		public SalesStageSchema Schema { get; protected set; }
		public override string DisplayValue
		{
			get { return Schema.GetDisplayValue(this); }
		}

		#endregion
		#region Constructors

		public SalesStageObject(SalesStageSchema schema)
		{
			Schema = schema;
		}

        #endregion
        #region Owned Object Methods

        public override MxKey GetKey()
		{
			return Key;
		}

		public void ResetKey(SalesStageKey key)
		{
			// A non-null key is copied into the existing key property; null clears it.
			if(key != null)
				key.CopyTo(Property<SalesStageKey>(KeyFieldName));
			else
				Property<SalesStageKey>(KeyFieldName).Clear();
		}

		public override void Compact(IValue o)
		{
		}

		public override bool Equals(MxObject o)
		{
            if (o == null)
                return false;
            // Subclasses of SalesStageObject pass the type check; any other object is unequal.
            if ( typeof(SalesStageObject).IsAssignableFrom(o.GetType()) )
                return base.Equals((MxMultiValue)o);
            return false;
        }

        #endregion
        #region Protected Methods

        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            fsch = fsch ?? Schema[scode];
            return fsch.CreateObject<IValue>();
        }

        protected override string ResolvePropertyCode(ref string fcode)
        {
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);	// absolutize any relative code
            return FieldCode.ParseScode(ref fcode);
        }

        #endregion
    }
}
