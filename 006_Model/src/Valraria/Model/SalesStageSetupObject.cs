/*
 * Represents one sales stage setup as a property bag whose fields come from SalesStageSetupSchema.
 * Its key is the SalesStageSetupKey stored under MxValue.ID_CODE, which Key, GetKey and ResetKey
 * all share.
 */
using System;

namespace Valraria.Model
{
    public class SalesStageSetupObject : MxObject, ISalesStageSetupObject
    {
        private SalesStageSetupSchema salesStageSchema;

        #region IValrariaObject
        public SalesStageSetupKey Key
        {
            get
            {
                return Property<SalesStageSetupKey>(MxValue.ID_CODE);
            }
        }

        public SalesStageSetupSchema Schema { get { return salesStageSchema; } protected set { salesStageSchema = value; } }
        #endregion

        public SalesStageSetupObject(SalesStageSetupSchema schema)
        {
            Schema = schema;
        }

        public override MxKey GetKey()
        {
            return Key;
        }

        #region overrids

        /// <summary>
        /// Copies a non-null key into the stored key property, so the object keeps its own
        /// instance; null clears the stored key.
        /// </summary>
        public void ResetKey(SalesStageSetupKey key)
        {
            if (key != null)
                key.CopyTo(Property<SalesStageSetupKey>(MxValue.ID_CODE));
            else
                Property<SalesStageSetupKey>(MxValue.ID_CODE).Clear();
        }

        public override void Compact(IValue o) { }

        /// <summary>
        /// Subclasses pass the type check; null and other types are unequal before the base
        /// comparison runs.
        /// </summary>
        public override bool Equals(MxObject o)
        {
            if (o == null) return false;
            if (!typeof(SalesStageSetupObject).IsAssignableFrom(o.GetType())) return false;
            return base.Equals((MxMultiValue)o);
        }

        /// <summary>
        /// A null fsch is looked up from the schema by scode and written back to the caller through
        /// ref.
        /// </summary>
        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            if (fsch == null)
                fsch = Schema[scode];

            return fsch.CreateObject<IValue>();
        }

        #endregion

        #region overrideable and instrumental

        /// <summary>
        /// Makes fcode relative to this schema's code ID, then returns the scode that
        /// FieldCode.ParseScode extracts.
        /// </summary>
        protected override string ResolvePropertyCode(ref string fcode)
        {
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }

        #endregion
    }
}
