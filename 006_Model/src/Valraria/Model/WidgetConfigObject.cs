using System.Collections.Generic;
using System;

namespace Valraria.Model
{
	/// <summary>
	/// Widget configuration object instance.
	/// </summary>
	public class WidgetConfigObject : MxObject, IWidgetConfigObject
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public WidgetConfigObject(WidgetConfigSchema sch)
		{
			Schema = sch;
		}

		/// <summary>
		/// Get the schema of this widget config object.
		/// </summary>
		public WidgetConfigSchema Schema { get; protected set; }

		/// <summary>
		/// Get the key of this object
		/// </summary>
		public WidgetConfigKey Key
		{
			get { return Property<WidgetConfigKey>(FieldName.Id); }
		}

        /// <summary>
		/// Get simple string for this widget key object.
		/// </summary>
        public override string DisplayValue
        {
			// Widget configs have no display text.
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
		/// Tranfer all field data to another wdiget config object
        /// This function copies all data from this object to the given object.
        /// Security checking does not carry over in this call.
		/// </summary>
		/// <param name="_to">target object</param>
		/// <param name="scope">scope of data to copy</param>
		public override void CopyTo(IObject _to, IScope scope)
		{
			var to = _to as WidgetConfigObject;

			// Only widget config objects can be targets; anything else throws.
			if (to == null)
				throw new MxInvalidCastException(_to, Schema.ValrariaType);

			// The schema is shared before copying so the target builds matching field objects.
			to.Schema = Schema;

			foreach (string scode in (scope ?? this).GetScope())
			{
				// Empty fields overwrite the target only when their schema allows null.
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
			// Derived types are accepted; base.Equals compares the field data.
			if (!typeof(WidgetConfigObject).IsAssignableFrom(o.GetType()))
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

			// A code missing from the schema makes fsch null and this throws a
			// NullReferenceException.
			return fsch.CreateObject<IValue>();
		}

		/// <summary>
		/// Convert find object to a string.
		/// </summary>
		public override string ToString()
		{
			// The CreatedBy value is shown under the "Key:" label; the opening parenthesis is not
			// closed.
			return (HasValue ? (HasPropertyValue(FieldName.CreatedBy) ? "Key: " + this[FieldName.CreatedBy].ToString() : "Key: none") : "<unknown object>") + " (" + base.ToString();
        }

        /// <summary>
		/// Setup key
		/// </summary>
		/// <param name="key">key to set or null to clear</param>
        public void ResetKey(WidgetConfigKey key)
        {
            // A non-null key is copied into the Id property; null clears it.
            if (key != null)
                key.CopyTo(Property<WidgetConfigKey>(FieldName.Id));
            else
                Property<WidgetConfigKey>(FieldName.Id).Clear();
        }

        /// <summary>
        /// Resolve a field code
        /// </summary>
		protected override string ResolvePropertyCode(ref string fcode)
        {
            // The relative code is resolved against this schema's id before the scope is parsed.
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }
    }
}
