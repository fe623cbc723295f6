/*
 * Entity transformer for notification targets, choosing a field transformer by the field's type.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson {
  public class NotificationTargetTransformer : MxEntityTransformer<NotificationTargetSchema, NotificationTarget> {
    public NotificationTargetTransformer(NotificationTargetSchema schema): base(schema, "Key") {}
    
    public override MxTransformer GetTransformer(string scode, MxObject fld) {
      // Every MxKey field gets an Int32 key transformer, whatever its name.
      if (fld is MxKey)
        return new MxInt32KeyTransformer();
      if (fld is MxXml)
        return new MxXmlTransformer(((MxXml)fld).Schema);
      return base.GetTransformer(scode, fld);
    }
  }
}
