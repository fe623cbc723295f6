/*
 * Converts user query clauses between Clause objects and JSON. It passes the UserSchema given at
 * construction to the inherited schema-taking Serialize and Deserialize.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
  public class UserClauseTransformer : MxMultiValueClauseTransformer
  {
    public UserSchema Schema { get; protected set; }

    public UserClauseTransformer(UserSchema sch)
    { Schema = sch; }

    public override bool Serialize(Clause from, ref JToken to)
    { return Serialize(Schema, from, ref to); }

    public override bool Deserialize(JToken from, ref Clause to)
    { return Deserialize(Schema, from, ref to); }
  }
}
