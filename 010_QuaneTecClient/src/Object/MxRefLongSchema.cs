/*
 * Long schema variant whose CreateObject returns an empty MxRefLong bound to it instead of an
 * MxLong.
 */
namespace QuaneTec.Client.Object {
	public class MxRefLongSchema : MxLongSchema {
		public MxRefLongSchema(MxEnvironment env, FieldCode code) : base(env, code) {
		}

		public MxRefLongSchema(MxEnvironment env, FieldCode code, SchemaEntry o)
			: base(env, code, o) {
		}

		public override MxObject CreateObject() {
			return new MxRefLong(this);
		}
	}
}
