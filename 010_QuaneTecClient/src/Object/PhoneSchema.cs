/*
 * Schema for phone entities: it creates Phone objects, and CreateDefaultProperty supplies a Number
 * string property.
 */
using System;
using System.Runtime.CompilerServices;

namespace QuaneTec.Client.Object {
    public class PhoneSchema : MxEntitySchema {
        public PhoneSchema(MxEnvironment env, FieldCode code)
            : base(env, code) {
        }

        public PhoneSchema(MxEnvironment env, FieldCode code, SchemaEntry o)
            : base(env, code, o) {
        }

        public override MxObject CreateObject() {
            return new Phone(this);
        }

        protected override bool CreateDefaultProperty(string scode) {
            // Only the code "number", in any letter case, is handled; any other returns false.
            if(!MX.CaselessSysEqual(@"number", scode)) return false;
            this.AddProperty(@"Number", x => new MxStringSchema(this.Environment, x));
            return true;
        }        
    }
}
