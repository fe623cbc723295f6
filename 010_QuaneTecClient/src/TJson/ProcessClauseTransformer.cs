/*
 * Converts process query clauses to and from JSON. Both overrides pass the ProcessSchema fixed at
 * construction to the base class's schema-taking Serialize and Deserialize.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
  public class ProcessClauseTransformer : MxMultiValueClauseTransformer
  {
    public ProcessSchema Schema { get; protected set; }

    public ProcessClauseTransformer(ProcessSchema sch)
    { Schema = sch; }

    public override bool Serialize(Clause from, ref JToken to)
    { return Serialize(Schema, from, ref to); }

    public override bool Deserialize(JToken from, ref Clause to)
    { return Deserialize(Schema, from, ref to); }
  }
}
