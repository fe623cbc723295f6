/*
 * Custom-entity transformer: GetTransformer only forwards to the base class, so all field handling
 * is the base's. Clause building uses CustomClauseTransformer.
 */
using System.Runtime.CompilerServices;

using QuaneTec.Client.Object;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson {
    public class CustomTransformer : MxEntityTransformer<CustomSchema, Custom> {

        public CustomTransformer(CustomSchema schema)
            : base(schema, "Key") {
        }

        public override MxTransformer GetTransformer(string scode, MxObject fld) {
            return base.GetTransformer(scode, fld);
        }

        public override ClauseTransformer CreateClauseTransformer() {
            return new CustomClauseTransformer(this.Schema);
        }
    }
}
