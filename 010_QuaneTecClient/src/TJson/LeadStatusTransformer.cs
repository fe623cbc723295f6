/*
 * Converts lead status multi-value fields to and from JSON through the MxMultiValueTransformer
 * base, configured with "Value".
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson {
    public class LeadStatusTransformer : MxMultiValueTransformer {
        public LeadStatusSchema Schema { get; protected set; }
        public LeadStatusTransformer(LeadStatusSchema sch) : base("Value") {
            this.Schema = sch;
        }

        public override ClauseTransformer CreateClauseTransformer() {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Field codes are parsed against this schema's Code.ID.
        /// </summary>
        protected override string ParseScode(ref string fcode) {
            return MX.ParseScode(ref fcode, this.Schema.Code.ID);
        }

        public override bool Serialize(Scope scope, MxObject from, ref JToken to) {
            LeadStatusField val;
            // Anything other than a LeadStatusField throws MxException.
            if ((val = from as LeadStatusField) == null) throw new MxException("ERROR: invalid cast MxEntityTransformer::Serialize");
            return TransformObject(scope, val, ref to);
        }

        public override bool Deserialize(string code, JToken from, ref MxObject to) {
            MxMultiValue val;
            // An existing target must be a LeadStatusField and is filled in place; a null target
            // gets a new object from the schema, written back through the ref parameter.
            if(to != null) {
                if((val = to as LeadStatusField) == null) throw new MxException("ERROR: invalid cast MxEntityTransformer::Deserialize");
            }
            else to = val = this.Schema.CreateObject() as LeadStatusField;
            return TransformJson(code, from, ref val);
        }
    }
}
