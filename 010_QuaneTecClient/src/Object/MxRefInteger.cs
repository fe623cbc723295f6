/*
 * Integer value tied to an MxRefIntegerSchema. Its Schema hides MxInteger's with new, and the base
 * constructors set the base Schema to null, so code reading Schema through an MxInteger reference
 * always sees null.
 */
namespace QuaneTec.Client.Object
{
    public class MxRefInteger : MxInteger
    {
        // depreciated?
        public new MxRefIntegerSchema Schema { get; protected set; }
        public override string DisplayValue { get; set; }
		
        public MxRefInteger() {
            Schema = null;
        }

        public MxRefInteger(int value) : base(value) {
            Schema = null;
        }

        public MxRefInteger(MxRefIntegerSchema sch) {
            Schema = sch;
        }

        public MxRefInteger(MxRefIntegerSchema sch, int value) : base(value) {
            Schema = sch;
        }
    }
}
