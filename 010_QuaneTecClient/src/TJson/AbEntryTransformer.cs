/*
 * Converts address-book entry objects to and from JSON, with "Key" as the default property. For
 * each nested field it picks a transformer by the field's runtime type and builds it from that
 * field's own schema. Query clauses go to an AbEntryClauseTransformer.
 */
using QuaneTec.Client.Object;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
 public class AbEntryTransformer : MxEntityTransformer<AbEntrySchema, AbEntry>
 {
  public AbEntryTransformer(AbEntrySchema schema) : base(schema, "Key")
  { }

  public override MxTransformer GetTransformer(string scode, MxObject fld)
  {
   MxTransformer tfm;
   // A nested AbEntry field gets a new AbEntryTransformer for its own schema, and any unmatched
   // type falls through to the base class's choice.
   if (fld is Address)
    tfm = new AddressTransformer(((Address) fld).Schema);
   else if (fld is Phone)
    tfm = new PhoneTransformer(((Phone) fld).Schema);
   else if (fld is Email)
    tfm = new EmailTransformer(((Email) fld).Schema);
   else if (fld is Territory)
    tfm = new TerritoryTransformer(((Territory) fld).Schema);
   else if (fld is AbEntry)
    tfm = new AbEntryTransformer(((AbEntry) fld).Schema);
   else if (fld is AbEntryDefaultKey)
    tfm = new DefaultKeyTransformer();
   else
    tfm = base.GetTransformer(scode, fld);
   return tfm;
  }

  public override ClauseTransformer CreateClauseTransformer()
  {
   return new AbEntryClauseTransformer(Schema);
  }
 }
}
