/*
 * Represents one sales process record as a property bag whose fields are created on demand from
 * SalesProcessSchema. Its key is the SalesProcessKey stored under MxValue.ID_CODE, which Key,
 * GetKey and ResetKey all share. DisplayValue is computed by the schema. ToString uses the setup
 * object's name code as one of its fallbacks.
 */
using System;
using System.Collections.Generic;

namespace Valraria.Model
{
	public class SalesProcessObject : MxObject, ISalesProcessObject
	{
        private SalesProcessSchema salesProcessSchema;

		#region IValrariaObject
		public SalesProcessKey Key
        {
            get
            {
                return Property<SalesProcessKey>(MxValue.ID_CODE);
            }
        }

        public SalesProcessSchema Schema { get { return salesProcessSchema; } protected set { salesProcessSchema = value; } }

        public override string DisplayValue
        {
            get { return Schema.GetDisplayValue(this); }
        }

		#endregion

		public SalesProcessObject(SalesProcessSchema schema)
        {
            Schema = schema;
        }

        public override MxKey GetKey()
        {
            return Key;
        }

        /// <summary>
        /// Copies the given key into the stored key property, so the object keeps its own key
        /// instance; null clears that property instead.
        /// </summary>
        public void ResetKey(SalesProcessKey key)
        {
            if (key != null)
                key.CopyTo(Property<SalesProcessKey>(MxValue.ID_CODE));
            else
                Property<SalesProcessKey>(MxValue.ID_CODE).Clear();
        }

        #region overrids

        public override void Compact(IValue o) { }

        public override bool Equals(MxObject o)
        {
            if (o == null) return false;
            if (!typeof(SalesProcessObject).IsAssignableFrom(o.GetType())) return false;
            return base.Equals((MxMultiValue)o);
        }

        /// <summary>
        /// fsch is passed by ref. When the caller passes null, the field schema is looked up by
        /// scode and handed back to the caller, then it builds the field's value.
        /// </summary>
        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            if (fsch == null)
                fsch = Schema[scode];

            return fsch.CreateObject<IValue>();
        }

        /// <summary>
        /// Label precedence is the stored display value, then the field under
        /// SalesProcessSetupObject.Name_SCode, then the first property that has a value as
        /// &lt;code=value&gt;, and finally "&lt;n/a&gt;".
        /// </summary>
        public override string ToString()
        {
            if (this.HasPropertyValue(MxValue.DISPLAYVALUE_CODE))
                return ("<" + this[MxValue.DISPLAYVALUE_CODE].ToString() + ">");

            else if (this.HasPropertyValue(SalesProcessSetupObject.Name_SCode))
                return ("<" + this[SalesProcessSetupObject.Name_SCode].ToString() + ">");

            else if (HasValue)
            {
                foreach (var code in this.Properties.Keys)
                {
                    if (this.Properties[code].HasValue)
                        return ("<" + code + "=" + this[code].ToString() + ">");
                }
            }
            return ("<n/a>");
        }

        #endregion

        #region overrideable and instrumental

        /// <summary>
        /// Makes fcode relative to this schema's code ID, then returns the property code that
        /// FieldCode.ParseScode takes from it. Both calls may rewrite fcode, and the caller sees
        /// the change through ref.
        /// </summary>
        protected override string ResolvePropertyCode(ref string fcode)
        {
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }

        #endregion
    }
}
