/*
 * Builds a process entry schema. The Key code gets a ProcessKey factory, fields typed
 * ProcessSetupKey get a ProcessSetupKey factory, and fields typed ProcessSetupObject get a nested
 * ProcessSetupSchema. Everything else goes to the base entry schema.
 */
using QuaneTec.Client.Command;

namespace QuaneTec.Client.Object {
	public class ProcessSchema : MxEntrySchema {
		public ProcessSchema(MxEnvironment env, FieldCode code)
			: base(env, code) {
		}

		public ProcessSchema(MxEnvironment env, FieldCode code, SchemaEntry o)
			: base(env, code, o) {
		}

		public override MxObject CreateObject() {
			return new ProcessObject(this);
		}
		/// <summary>
		/// The Key code is matched first, so it gets a ProcessKey whatever its type. Handled
		/// branches report true, and only the fallback returns the base result.
		/// </summary>
		protected override bool AddProperty(string type, string scode, SchemaEntry o) {
			bool b = true;

			if (MX.CaselessSysEqual(scode, "Key")) {
				AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => new ProcessKey(), o));
			}
			else if (MX.CaselessSysEqual(type, "ProcessSetupKey")) {
				AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => new ProcessSetupKey(), o));
			}
			else if (MX.CaselessSysEqual(type, "ProcessSetupObject")) {
				AddProperty(scode, new ProcessSetupSchema(this.Environment, new FieldCode(Code, scode), o));
			}
			else {
				b = base.AddProperty(type, scode, o);
			}
			return b;
		}
		/// <summary>
		/// Only key yields a default, the Key property with a ProcessKey factory; other codes
		/// return false.
		/// </summary>
		protected override bool CreateDefaultProperty(string scode) {
			bool b = false;

			if (MX.CaselessSysEqual("key", scode)) {
				AddProperty("Key", x => new MxEntityKeySchema(this.Environment, x, () => new ProcessKey()));
				b = true;
			}

			return b;
		}
	}
}
