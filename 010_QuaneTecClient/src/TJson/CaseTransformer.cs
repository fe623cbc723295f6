/*
 * Converts case objects to and from JSON with "Key" as the default property. A nested AbEntry
 * field gets a transformer built from its own schema, and a CaseDefaultKey field gets a
 * DefaultKeyTransformer. Any other field gets the base class's choice.
 */
using QuaneTec.Client.Object;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
 public class CaseTransformer : MxEntityTransformer<CaseSchema, Case>
 {
  public CaseTransformer(CaseSchema schema) : base(schema, "Key")
  { }

  public override MxTransformer GetTransformer(string scode, MxObject fld)
  {
   MxTransformer tfm;
   if (fld is AbEntry)
    tfm = new AbEntryTransformer(((AbEntry) fld).Schema);
   else if (fld is CaseDefaultKey)
    tfm = new DefaultKeyTransformer();
   else
    tfm = base.GetTransformer(scode, fld);
   return tfm;
  }

  public override ClauseTransformer CreateClauseTransformer()
  {
   return new CaseClauseTransformer(Schema);
  }
 }
}
