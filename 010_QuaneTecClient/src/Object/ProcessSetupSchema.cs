/*
 * Schema for process setup entries. Key, matched caselessly, gets an entity key schema that
 * produces ProcessSetupKey objects, and every other field goes to the base entry schema.
 */
using QuaneTec.Client.Command;

namespace QuaneTec.Client.Object {
	public class ProcessSetupSchema : MxEntrySchema {
		public ProcessSetupSchema(MxEnvironment env, FieldCode code)
			: base(env, code) {
		}

		public ProcessSetupSchema(MxEnvironment env, FieldCode code, SchemaEntry o)
			: base(env, code, o) {
		}

		public override MxObject CreateObject() {
			return new ProcessSetupObject(this);
		}

		protected override bool AddProperty(string type, string scode, SchemaEntry o) {
			bool b = true;

			if (MX.CaselessSysEqual(scode, "Key")) {
				AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => new ProcessSetupKey(), o));
			}

			else {
				b = base.AddProperty(type, scode, o);
			}
			return b;
		}
		/// <summary>
		/// Only key gets a default, a Key property producing ProcessSetupKey objects; any other
		/// code returns false.
		/// </summary>
		protected override bool CreateDefaultProperty(string scode) {
			bool b = false;

			if (MX.CaselessSysEqual("key", scode)) {
				AddProperty("Key", x => new MxEntityKeySchema(this.Environment, x, () => new ProcessSetupKey()));
				b = true;
			}

			return b;
		}
	}
}
