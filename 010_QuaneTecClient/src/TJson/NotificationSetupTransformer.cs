/*
 * Entity transformer for notification setups. It reads the Key field as an Int32 key and handles
 * enums of notification targets with a NotificationTargetTransformer for each item.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.TJson {
  public class NotificationSetupTransformer : MxEntityTransformer<NotificationSetupSchema, NotificationSetup> {
    public NotificationSetupTransformer(NotificationSetupSchema schema): base(schema, "Key") {}
    
    public override MxTransformer GetTransformer(string scode, MxObject fld) {
      // Key fields named other than Key go straight to the base and skip the enum check below.
      if (fld is MxKey) {
        if (MX.CaselessSysEqual(scode, "Key"))
          return new MxInt32KeyTransformer();
        return base.GetTransformer(scode, fld);
      }

      if (fld is MxEnum<NotificationTargetSchema, NotificationTarget>) {
        // The enum schema is looked up by field name, and its item schema configures the per-item
        // transformer.
        var veSchProp = Schema.Property<MxEnumSchema<NotificationTargetSchema, NotificationTarget>>(scode);
        return new MxEnumTransformer<NotificationTargetSchema, NotificationTarget>(
          veSchProp, new NotificationTargetTransformer(veSchProp.Item)
        );
      }

      return base.GetTransformer(scode, fld);
    }
    
    public override ClauseTransformer CreateClauseTransformer() {
      return new NotificationSetupClauseTransformer(Schema);
    }
  }
}
