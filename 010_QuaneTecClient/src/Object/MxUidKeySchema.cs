/*
 * Schema for UID key fields: CreateObject calls the factory given to the four-argument
 * constructor. The other constructors leave it null, so a plain MxUidKey is made.
 */
using System;

namespace QuaneTec.Client.Object {
	public class MxUidKeySchema : MxSchema {
		public MxUidKeySchema(MxEnvironment env, FieldCode code)
			: base(env, code) {
		}

		public MxUidKeySchema(MxEnvironment env, FieldCode code, SchemaEntry o)
			: base(env, code, o) {
		}

		private Func<MxUidKey> KeyCreator;
		public MxUidKeySchema(MxEnvironment env, FieldCode code, Func<MxUidKey> keyCreator, SchemaEntry o)
			: base(env, code, o) {
			this.KeyCreator = keyCreator;
		}

		public override MxObject CreateObject() {
			if(this.KeyCreator != null) return this.KeyCreator();
			return new MxUidKey();
		}
	}
}
