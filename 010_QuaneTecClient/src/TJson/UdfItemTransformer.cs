/*
 * Multi-value transformer for user-defined-field items, configured with "Key". Serialize and
 * Deserialize check the object type and throw MxException on a mismatch; Deserialize creates a new
 * item from the schema when no target is given. Key fields get their own transformer, and field
 * codes are parsed against the schema's Code.ID.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson{
    public class UdfItemTransformer : MxMultiValueTransformer {
        public UdfItemSchema Schema { get; protected set; }
        public UdfItemTransformer(UdfItemSchema sch)
            : base("Key") {
            this.Schema = sch;
        }

        public override ClauseTransformer CreateClauseTransformer() {
            throw new NotSupportedException();
        }

        public override MxTransformer GetTransformer(string scode, MxObject fld) {
            MxTransformer trans;
            if(fld is MxKey) {
                // Any MxKey field gets an UdfItemKeyTransformer built with a null argument, not
                // with this item's schema.
                trans = new UdfItemKeyTransformer(null);
            }
            else trans = base.GetTransformer(scode, fld);
            return trans;
        }

        protected override string ParseScode(ref string fcode) {
            return MX.ParseScode(ref fcode, this.Schema.Code.ID);
        }

        public override bool Serialize(Scope scope, MxObject from, ref JToken to) {
            UdfItem val;
            if ((val = from as UdfItem) == null) throw new MxException("ERROR: invalid cast MxEntityTransformer::Serialize");
            return TransformObject(scope, val, ref to);
        }

        public override bool Deserialize(string code, JToken from, ref MxObject to) {
            MxMultiValue val;
            if (to != null) {
                // An existing target must be an UdfItem and is filled in place; otherwise a new
                // one is created and written back through the ref parameter.
                if ((val = to as UdfItem) == null) throw new MxException("ERROR: invalid cast MxEntityTransformer::Deserialize");
            }
            else to = val = this.Schema.CreateObject() as UdfItem;
            return TransformJson(code, from, ref val);
        }
    }
}
