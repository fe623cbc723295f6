/*
 * Clause transformer for MxEntityInt32KeySchema values. The constructor hands the given
 * transformer to the base, while CreateTransformer builds a new one from Schema on each call.
 */
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson {
  internal class MxEntityInt32KeyClauseTransformer : MxValueClauseTransformer {
    public MxEntityInt32KeySchema Schema { get; protected set; }

    public MxEntityInt32KeyClauseTransformer(MxEntityInt32KeySchema sch, MxEntityInt32KeyTransformer t): base(t) {
      Schema = sch;
    }

    public override MxTransformer CreateTransformer() {
      return new MxEntityInt32KeyTransformer(Schema);
    }
  }
}
