/*
 * String value tied to an MxRefStringSchema held in its own Schema property. The value-taking
 * constructors hand the value to MxString.
 */
namespace QuaneTec.Client.Object
{
    public class MxRefString : MxString
    {
        // depreciated?
        public MxRefStringSchema Schema { get; protected set; }
        public override string DisplayValue { get; set; }
		
        public MxRefString() {
            Schema = null;
        }

        public MxRefString(string value) : base(value) {
            Schema = null;
        }

        public MxRefString(MxRefStringSchema sch) {
            Schema = sch;
        }

        public MxRefString(MxRefStringSchema sch, string value) : base(value) {
            Schema = sch;
        }
    }
}
