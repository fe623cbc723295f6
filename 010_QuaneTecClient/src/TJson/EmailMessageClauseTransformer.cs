/*
 * Serializes and deserializes query clauses for email messages. Each call is forwarded, together
 * with the stored EmailMessageSchema, to the shared MxMultiValueClauseTransformer routines, so
 * clause fields resolve against that schema.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
  public class EmailMessageClauseTransformer : MxMultiValueClauseTransformer
  {
    public EmailMessageSchema Schema { get; protected set; }

    public EmailMessageClauseTransformer(EmailMessageSchema sch)
    { Schema = sch; }

    public override bool Serialize(Clause from, ref JToken to)
    { return Serialize(Schema, from, ref to); }

    public override bool Deserialize(JToken from, ref Clause to)
    { return Deserialize(Schema, from, ref to); }
  }
}
