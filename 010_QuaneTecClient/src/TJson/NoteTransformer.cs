/*
 * Entity transformer for Note records that builds its clause transformer from the same NoteSchema.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.TJson {
  public class NoteTransformer : MxEntityTransformer<NoteSchema, Note> {
    public NoteTransformer(NoteSchema schema): base(schema, "Key") {}
    
    public override ClauseTransformer CreateClauseTransformer() {
      return new NoteClauseTransformer(Schema);
    }
  }
}
