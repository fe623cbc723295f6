/*
 * Adapts the shared multi-value clause conversion to appointments. The transformer keeps the
 * appointment schema it was constructed with and passes it to the base class helpers when
 * serializing and deserializing clauses.
 */
using System.Linq;
using System.ServiceModel;
using QuaneTec.Client.Query;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson
{
    internal class AppointmentClauseTransformer : MxMultiValueClauseTransformer
    {
        public AppointmentSchema Schema { get; protected set; }
        public AppointmentClauseTransformer(AppointmentSchema sch)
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
