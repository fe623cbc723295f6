/*
 * Converts process-stage query clauses to and from JSON. Each override forwards to the inherited
 * schema-aware routines with the ProcessStageSchema stored at construction.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
  public class ProcessStageClauseTransformer : MxMultiValueClauseTransformer
  {
    public ProcessStageSchema Schema { get; protected set; }

    public ProcessStageClauseTransformer(ProcessStageSchema sch)
    { Schema = sch; }

    public override bool Serialize(Clause from, ref JToken to)
    { return Serialize(Schema, from, ref to); }

    public override bool Deserialize(JToken from, ref Clause to)
    { return Deserialize(Schema, from, ref to); }
  }
}
