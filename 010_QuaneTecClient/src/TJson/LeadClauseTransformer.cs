/*
 * Converts lead query clauses between Clause objects and JSON. It hands the stored LeadSchema to
 * the inherited schema-aware Serialize and Deserialize, so fields resolve against that schema.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
  public class LeadClauseTransformer : MxMultiValueClauseTransformer
  {
    public LeadSchema Schema { get; protected set; }

    public LeadClauseTransformer(LeadSchema sch)
    { Schema = sch; }

    public override bool Serialize(Clause from, ref JToken to)
    { return Serialize(Schema, from, ref to); }

    public override bool Deserialize(JToken from, ref Clause to)
    { return Deserialize(Schema, from, ref to); }
  }
}
