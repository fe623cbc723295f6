/*
 * Declares the two-way contract of the JSON transformers: Serialize writes a JToken for a scope,
 * and Deserialize fills an MxObject from a token.
 */
using QuaneTec.Client.Object;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson {
  public abstract class MxTransformer {
    public abstract bool Serialize(Scope scope, MxObject from, ref JToken to);
    public abstract bool Deserialize(string fcode, JToken from, ref MxObject to);
  }

  public abstract class MxValueTransformer : MxTransformer {
  }
}
