/*
 * Adapts the shared multi-value clause conversion to process stage setups. The transformer holds
 * the ProcessStageSetupSchema from its constructor and hands it to the base class helpers for
 * clause serialization in both directions.
 */
using System.Linq;
using System.ServiceModel;
using QuaneTec.Client.Query;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson
{
    public class ProcessStageSetupClauseTransformer : MxMultiValueClauseTransformer
    {
        public ProcessStageSetupSchema Schema { get; protected set; }
        public ProcessStageSetupClauseTransformer(ProcessStageSetupSchema sch)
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
