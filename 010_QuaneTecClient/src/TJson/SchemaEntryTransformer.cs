/*
 * Entity transformer for schema entries, with its own clause transformer and a dedicated
 * transformer for the Attributes field.
 */
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson {
  public class SchemaEntryTransformer : MxEntityTransformer<SchemaEntrySchema, SchemaEntry> {
    public SchemaEntryTransformer(SchemaEntrySchema schema): base(schema, "Key") {}
    
    public override ClauseTransformer CreateClauseTransformer() {
      return new SchemaEntryClauseTransformer(Schema);
    }
      
      
    public override MxTransformer GetTransformer(string scode, MxObject fld) {
      // Only the field named Attributes gets an MxAttributeTransformer; all others use the base
      // choice.
      if (MX.CaselessSysEqual(scode, "Attributes"))
        return new MxAttributeTransformer();
      return base.GetTransformer(scode, fld);
    }
  }
}
