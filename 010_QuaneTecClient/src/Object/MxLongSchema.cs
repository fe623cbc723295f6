/*
 * Schema for 64-bit integer values; each CreateObject call returns a new, empty MxLong bound to
 * this schema.
 */
using System.Data.SqlTypes;


namespace QuaneTec.Client.Object {
	public class MxLongSchema : MxSchema {
		public MxLongSchema(MxEnvironment env, FieldCode code) : base(env, code) {
		}

		public MxLongSchema(MxEnvironment env, FieldCode code, SchemaEntry o)
			: base(env, code, o) {
		}

		public override MxObject CreateObject() {
			return new MxLong(this);
		}
	}
}
