/*
 * Entity transformer for notification events. It swaps in dedicated transformers for the EntryKey
 * and Target fields, picked by name.
 */
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson {
  public class NotificationEventTransformer : MxEntityTransformer<NotificationEventSchema, NotificationEvent> {
    public NotificationEventTransformer(NotificationEventSchema schema): base(schema, "Key") {}

    public override MxTransformer GetTransformer(string scode, MxObject fld) {
      if (MX.CaselessSysEqual(scode, "EntryKey"))
        return new MxEntityKeyTransformer();
      if (MX.CaselessSysEqual(scode, "Target"))
        return new NotificationTargetTransformer(((NotificationTarget)fld).Schema);
      return base.GetTransformer(scode, fld);
    }
    
    public override ClauseTransformer CreateClauseTransformer() {
      return new NotificationEventClauseTransformer(Schema);
    }
  }
}
