/*
 * Serializes and deserializes query clauses on favorite lists. Each call is forwarded, with the
 * FavoriteListSchema given at construction, to the schema-taking routines of
 * MxMultiValueClauseTransformer.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
  public class FavoriteListClauseTransformer : MxMultiValueClauseTransformer
  {
    public FavoriteListSchema Schema { get; protected set; }

    public FavoriteListClauseTransformer(FavoriteListSchema sch)
    { Schema = sch; }

    public override bool Serialize(Clause from, ref JToken to)
    { return Serialize(Schema, from, ref to); }

    public override bool Deserialize(JToken from, ref Clause to)
    { return Deserialize(Schema, from, ref to); }
  }
}
