/*
 * Describes a string field whose only extra setting is an optional maximum length, read from the
 * "attributes" property of a schema entry. The constructor that takes an entry picks how to read
 * it by compatibility level: SetAttribute at HODGES or above, otherwise SetAttribute_L2P11. Each
 * created value is an MxString bound to this schema.
 */
using System;
using System.Runtime.CompilerServices;

namespace QuaneTec.Client.Object {
    public class MxStringSchema : MxSchema {
        protected int? maxLength;
        public int? MaxLength {
            get { return this.maxLength; }
            set { this.maxLength = value; }
        }
        public MxStringSchema(MxEnvironment env, FieldCode code)
            : base(env, code) {
            // A null MaxLength means no length was given.
            this.maxLength = null;
        }
        public MxStringSchema(MxEnvironment env, FieldCode code, SchemaEntry o)
            : base(env, code, o) {
            if (Environment.CompatibilityLevel >= CompatibilityLevel.HODGES) this.SetAttribute(o);
            else this.SetAttribute_L2P11(o);
        }
        protected void SetAttribute(SchemaEntry o) {
            MxAttribute attr; if (o.TryGetProperty<MxAttribute>("attributes", out attr)) {
                // The MaxLength setter is passed to GetValue as a callback rather than assigned
                // directly.
                attr.GetValue<int?>("maxLength", v => this.MaxLength = v);
            }
        }
        protected void SetAttribute_L2P11(SchemaEntry o) {
            this.SetAttribute(o);
            // At the older level a stored -1 is turned into null, so an entry with maxLength -1
            // ends up the same as one with no length.
            if (this.MaxLength == -1) {
                this.MaxLength = null;
            }
        }

        public override MxObject CreateObject() {
            return new MxString(this);
        }
    }
}
