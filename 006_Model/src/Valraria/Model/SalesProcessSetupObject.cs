/*
 * Represents one sales process setup as a property bag whose fields are built from
 * SalesProcessSetupSchema. Its key is the SalesProcessSetupKey held under MxValue.ID_CODE, and
 * Key, GetKey and ResetKey all read or replace that one property. Id, Steps and Reason are
 * ordinary auto-properties kept beside the bag, so ToString and CreateProperty never reach them.
 */
using System;

namespace Valraria.Model
{
    public class SalesProcessSetupObject : MxObject, ISalesProcessSetupObject
    {
        /// <summary>Code of the setup's name field (the sortable text field of SalesProcessSetupSchema).</summary>
        internal const string Name_SCode = "6149";
        private SalesProcessSetupSchema salesProcessSchema;

        #region  IValrariaObject
        public SalesProcessSetupKey Key
        {
            get
            {
                return Property<SalesProcessSetupKey>(MxValue.ID_CODE);
            }
        }

        public SalesProcessSetupSchema Schema { get { return salesProcessSchema; } protected set { salesProcessSchema = value; } }
        #endregion

        public SalesProcessSetupObject(SalesProcessSetupSchema schema)
        {
            Schema = schema;
        }

        /// <summary>A setup option for the given read scope; the option reader fills the members below.</summary>
        public SalesProcessSetupObject(SalesProcessSetupSchema schema, IScope scope) : this(schema)
        {
        }

        /// <summary>The setup's id, step count and reason, as read by the option reader.</summary>
        public string Id { get; set; }
        public int Steps { get; set; }
        public string Reason { get; set; }

        public override MxKey GetKey()
        {
            return Key;
        }

        /// <summary>
        /// Copies a non-null key into the stored key property rather than replacing it; null clears
        /// the stored key.
        /// </summary>
        public void ResetKey(SalesProcessSetupKey key)
        {
            if (key != null)
                key.CopyTo(Property<SalesProcessSetupKey>(MxValue.ID_CODE));
            else
                Property<SalesProcessSetupKey>(MxValue.ID_CODE).Clear();
        }

        #region overrids

        public override void Compact(IValue o) { }

        /// <summary>
        /// Accepts this type or any subclass and then defers to the base multi-value comparison;
        /// null or any other type is unequal.
        /// </summary>
        public override bool Equals(MxObject o)
        {
            if (o == null) return false;
            if (!typeof(SalesProcessSetupObject).IsAssignableFrom(o.GetType())) return false;
            return base.Equals((MxMultiValue)o);
        }

        /// <summary>
        /// When the caller passes null for fsch, it is resolved from the schema by scode and
        /// returned through ref before the value is created.
        /// </summary>
        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            if (fsch == null)
                fsch = Schema[scode];

            return fsch.CreateObject<IValue>();
        }

        /// <summary>
        /// Uses the same label precedence as SalesProcessObject: display value, then the Name_SCode
        /// field, then the first property with a value, and finally "&lt;n/a&gt;".
        /// </summary>
        public override string ToString()
        {
            if (this.HasPropertyValue(MxValue.DISPLAYVALUE_CODE))
                return ("<" + this[MxValue.DISPLAYVALUE_CODE].ToString() + ">");

            else if (this.HasPropertyValue(Name_SCode))
                return ("<" + this[Name_SCode].ToString() + ">");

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
        /// Makes fcode relative to this schema's code ID and returns the scode that
        /// FieldCode.ParseScode extracts; fcode may change for the caller.
        /// </summary>
        protected override string ResolvePropertyCode(ref string fcode)
        {
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }

        #endregion
    }
}
