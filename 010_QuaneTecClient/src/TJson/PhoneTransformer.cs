/*
 * Entity transformer for Phone records, passing "number" rather than "Key" to the base.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson {
  public class PhoneTransformer : MxEntityTransformer<PhoneSchema, Phone> {
    public PhoneTransformer(PhoneSchema sch): base(sch, "number") {}
  }
}
