using System.Collections.Generic;
using System;

namespace Valraria.Model
{
	/// <summary>
	/// Widget layout object instance.
	/// </summary>
	public class WidgetLayoutObject : MxObject, IWidgetLayoutObject
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public WidgetLayoutObject(WidgetLayoutSchema sch)
		{
			Schema = sch;
		}

		/// <summary>
		/// Get the schema of this widget layout object.
		/// </summary>
		public WidgetLayoutSchema Schema { get; protected set; }

		/// <summary>
		/// Get the key of this object
		/// </summary>
		public WidgetLayoutKey Key
		{
			get { return Property<WidgetLayoutKey>(FieldName.Id); }
		}

        /// <summary>
		/// Get simple string for this widget key object.
		/// </summary>
		public override string DisplayValue
		{
			// Widget layouts have no display text.
			get { return null;}
        }

		/// <summary>
		/// Get object key.
		/// </summary>
		/// <returns>widget key</returns>
		public override MxKey GetKey()
		{
			return Key;
		}

		/// <summary>
		/// Tranfer all field data to another wdiget layout object
        /// This function copies all data from this object to the given object.
        /// Security checking does not carry over in this call.
		/// </summary>
		/// <param name="_to">target object</param>
		/// <param name="scope">scope of data to copy</param>
		public override void CopyTo(IObject _to, IScope scope)
        {
			var to = _to as WidgetLayoutObject;

			// Only widget layout objects can be targets; anything else throws.
			if (to == null) 
				throw new MxInvalidCastException(_to, Schema.ValrariaType);

			// The schema is shared before copying so the target builds matching fields.
			to.Schema = Schema;

            foreach (string scode in (scope ?? this).GetScope())
            {
                // Empty fields are copied only when nullable, so they can clear the target.
                if (HasPropertyValue(scode) || Schema[scode].Nullable)
                    Property<IValue>(scode).CopyTo(to.Property<IValue>(scode));
            }
        }

		/// <summary>
		/// Check if this object equals to another object
		/// This function compares the data in all fields between the given and this.
		/// </summary>
		/// <param name="o">other object</param>
		/// <returns>true if the are equal</returns>
		public override bool Equals(MxObject o)
		{
			if (o == null)
				return false;
			// Derived layout types are accepted; the field data decides equality.
			if (!typeof(WidgetLayoutObject).IsAssignableFrom(o.GetType()))
				return false;

			return base.Equals(o);
		}

		/// <summary>
		/// Create a field object corresponding given field in this object
		/// </summary>
		/// <param name="scode">scoped field code</param>
		/// <param name="fsch">field schema</param>
		/// <returns>field object to create</returns>
		protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
		{
			fsch = fsch ?? Schema[scode];
			
			// An unknown code leaves fsch null and this throws a NullReferenceException.
			return fsch.CreateObject<IValue>();
		}

		/// <summary>
		/// Convert find object to a string.
		/// </summary>
		public override string ToString()
		{
			// The CreatedBy value is labeled "Key:" and the opening parenthesis is not closed.
			return (HasValue ? (HasPropertyValue(FieldName.CreatedBy) ? "Key: " + this[FieldName.CreatedBy].ToString() : "Key: none") : "<unknown object>") + " (" + base.ToString();
        }

        /// <summary>
		/// Setup key
		/// </summary>
		/// <param name="key">key to set or null to clear</param>
        public void ResetKey(WidgetLayoutKey key)
        {
            // A non-null key is copied into the Id property; null clears it.
            if (key != null)
                key.CopyTo(Property<WidgetLayoutKey>(FieldName.Id));
            else
                Property<WidgetLayoutKey>(FieldName.Id).Clear();
        }

        /// <summary>
        /// Resolve a field code
        /// </summary>
		protected override string ResolvePropertyCode(ref string fcode)
        {
            // The relative code is made absolute against this schema's id first.
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }
    }
}
