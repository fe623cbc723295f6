/*
 * Converts address objects to and from JSON with "Key" as the default property. Location fields
 * get a transformer built from their own schema, and every other field gets the base class's
 * choice.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson
{
 public class AddressTransformer : MxEntityTransformer<AddressSchema, Address>
 {
  public AddressTransformer(AddressSchema sch) : base(sch, "Key")
  { }

  public override MxTransformer GetTransformer(string scode, MxObject fld)
  {
   MxTransformer tfm;
   if (fld is Location)
    tfm = new LocationTransformer(((Location) fld).Schema);
   else
    tfm = base.GetTransformer(scode, fld);
   return tfm;
  }

  public override ClauseTransformer CreateClauseTransformer()
  {
   return new AddressClauseTransformer(Schema);
  }
 }
}
