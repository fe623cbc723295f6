/*
 * Configures the enum base with an MxUidKeyTransformer that uses key form for MxUidKeySchema items
 * and object form for any other item schema.
 */
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson {
  public class MxUidKeyEnumTransformer : MxEnumTransformer<MxSchema, MxUidKey> {
    public MxUidKeyEnumTransformer(MxUidKeyEnumSchema sch): base(sch) {
      T = new MxUidKeyTransformer(!(sch.Item is MxUidKeySchema));
    }
  }
}
