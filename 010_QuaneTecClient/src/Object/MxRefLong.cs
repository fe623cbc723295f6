/*
 * An MxLong whose own Schema property is typed MxRefLongSchema; every constructor here leaves the
 * inherited MxLong.Schema null.
 */
namespace QuaneTec.Client.Object {
	public class MxRefLong : MxLong {
		public MxRefLongSchema Schema {
			get;
			protected set;
		}

		public override string DisplayValue {
			get;
			set;
		}

		public MxRefLong() {
			Schema = null;
		}

		public MxRefLong(long value) : base(value) {
			Schema = null;
		}

		public MxRefLong(MxRefLongSchema sch) {
			Schema = sch;
		}
		public MxRefLong(MxRefLongSchema sch, long value) : base(value) {
			Schema = sch;
		}
	}
}
