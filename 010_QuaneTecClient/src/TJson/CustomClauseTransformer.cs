/*
 * Adapts the shared multi-value clause conversion to custom entities. The transformer stores the
 * CustomSchema given to its constructor and forwards it to the base helpers for clause
 * serialization and deserialization.
 */
using System.Linq;
using System.ServiceModel;
using QuaneTec.Client.Query;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson
{
    internal class CustomClauseTransformer : MxMultiValueClauseTransformer
    {
        public CustomSchema Schema { get; protected set; }
        public CustomClauseTransformer(CustomSchema sch)
            : base()
        {
            Schema = sch;
        }
        public override bool Serialize(Clause from, ref JToken to)
        {
            return Serialize(Schema, from, ref to);
        }
        public override bool Deserialize(JToken from, ref Clause to)
        {
            return Deserialize(Schema, from, ref to);
        }
    }
}
