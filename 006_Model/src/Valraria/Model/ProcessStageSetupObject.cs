using System;
using System.Collections.Generic;

namespace Valraria.Model
{
    /// <summary>
    /// A stage setup object whose identity is a ProcessStageSetupKey in its Code property. It
    /// refers to its owning process setup through a ProcessSetupKey in its Parent property.
    /// Properties are created from the schema when first used, and ResetKey overwrites or clears
    /// the key in place.
    /// </summary>
    public class ProcessStageSetupObject : MxObject, IProcessStageSetupObject
    {
        public ProcessStageSetupSchema Schema { get; protected set; }

        public ProcessStageSetupKey Key
        { get { return Property<ProcessStageSetupKey>(PropertyCode.Code); } }
        /// <summary>
        /// Reads the Parent property as a ProcessSetupKey, linking this stage setup to the process
        /// setup it belongs to.
        /// </summary>
        public ProcessSetupKey ParentKey
        { get { return Property<ProcessSetupKey>(PropertyCode.Parent); } }

        public ProcessStageSetupObject(ProcessStageSetupSchema sch)
        {
            Schema = sch;
        }

        public override MxKey GetKey() { return Key; }

        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        { if (fsch == null) fsch = Schema[scode]; return fsch.CreateObject<IValue>(); }

        /// <summary>
        /// Copies the given key into the current Code key. Null clears it instead, and that Clear
        /// sets EntityType to ProcessStageSetup again.
        /// </summary>
        public void ResetKey(ProcessStageSetupKey key)
        {
            if (key != null)
                key.CopyTo(this.Property<ProcessStageSetupKey>(PropertyCode.Code));
            else
                this.Property<ProcessStageSetupKey>(PropertyCode.Code).Clear();
        }

        public override bool Equals(MxObject o)
        {
            if (o == null) return false;
            if (!typeof(ProcessStageSetupObject).IsAssignableFrom(o.GetType())) return false;
            return base.Equals(o);
        }

        public override string ToString()
        {
            if (!HasValue) return "(" + typeof(ProcessStageSetupObject).Name + ")";
            // Name takes precedence over Parent. An object with only a Parent shows " Parent:" and
            // the parent key, and one with neither shows " Null".
            return HasPropertyValue(PropertyCode.Name) ?
                " Name:" + this[PropertyCode.Name].ToString() : (HasPropertyValue(PropertyCode.Parent) ?
                " Parent:" + this[PropertyCode.Parent].ToString() : " Null");
        }
        protected override string ResolvePropertyCode(ref string fcode)
        {
            // Resolves the code relative to this schema's ID, then extracts the property code.
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode, null);
        }
    }
}
