/*
 * Binds the multi-value clause serialization inherited from MxMultiValueClauseTransformer to one
 * ImportTemplateSchema. That schema is passed on every Serialize and Deserialize call.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.TJson {
  internal class ImportTemplateClauseTransformer : MxMultiValueClauseTransformer {
    /// <summary>
    /// Set once by the constructor, and both overrides hand it to the base overloads.
    /// </summary>
    public ImportTemplateSchema Schema { get; protected set; }

    public ImportTemplateClauseTransformer(ImportTemplateSchema sch) {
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
