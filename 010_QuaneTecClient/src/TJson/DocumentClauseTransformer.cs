/*
 * Binds the multi-value clause serialization inherited from MxMultiValueClauseTransformer to one
 * DocumentSchema. That schema is passed on every Serialize and Deserialize call.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.TJson {
  internal class DocumentClauseTransformer : MxMultiValueClauseTransformer {
    /// <summary>
    /// Set once by the constructor, and both overrides hand it to the base overloads.
    /// </summary>
    public DocumentSchema Schema { get; protected set; }

    public DocumentClauseTransformer(DocumentSchema sch) {
      Schema = sch;
    }
    
    public override bool Serialize(Clause from, ref JToken to) {
      return Serialize(Schema, from, ref to);
    }
    
    public override bool Deserialize(JToken from, ref Clause to) {
      return Deserialize(Schema, from, ref to);
    }
  }
}
