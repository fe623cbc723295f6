/*
 * A process stage object whose identity is the ProcessStageKey held in its Code property.
 * Properties are created from the schema on demand. ResetKey overwrites or clears that key in
 * place, and ToString describes the stage by its Name.
 */
using System;
using System.Collections.Generic;

namespace Valraria.Model
{
    public class ProcessStageObject : MxObject, IProcessStageObject
    {
        public ProcessStageSchema Schema { get; protected set; }

        /// <summary>
        /// Returns the key stored as the Code property, so GetKey and ResetKey both work on that
        /// same instance.
        /// </summary>
        public ProcessStageKey Key
        { get { return Property<ProcessStageKey>(PropertyCode.Code); } }

        public ProcessStageObject(ProcessStageSchema sch)
        {
            Schema = sch;
        }

        public override MxKey GetKey() { return Key; }

        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        { if (fsch == null) fsch = Schema[scode]; return fsch.CreateObject<IValue>(); }

        /// <summary>
        /// Copies into the existing key rather than replacing it. Passing null clears the key, and
        /// the key's own Clear sets EntityType to ProcessStage again.
        /// </summary>
        public void ResetKey(ProcessStageKey key)
        {
            if (key != null)
                key.CopyTo(this.Property<ProcessStageKey>(PropertyCode.Code));
            else
                this.Property<ProcessStageKey>(PropertyCode.Code).Clear();
        }

        public override bool Equals(MxObject o)
        {
            if (o == null) return false;
            if (!typeof(ProcessStageObject).IsAssignableFrom(o.GetType())) return false;
            return base.Equals(o);
        }

        public override string ToString()
        {
            // With no value at all, ToString gives "(ProcessStageObject)". Otherwise it gives "
            // Name:" followed by the name, or " Null".
            if (!HasValue) return "(" + typeof(ProcessStageObject).Name + ")";
            string p;
            if (HasPropertyValue(PropertyCode.Name))
                p = " Name:" + this[PropertyCode.Name].ToString();
            else
                p = " Null";
            return p;
        }
        protected override string ResolvePropertyCode(ref string fcode)
        {
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode, null);
        }
    }
}
