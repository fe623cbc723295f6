/*
 * Builds a process stage schema that attaches a key factory to each key-like field. The stage's
 * own Key gets ProcessStageKey, and typed references get ProcessStageSetupKey or ProcessKey.
 * EntryKey and ParentKey get a plain MxEntityKey, and ProcessStageSetupObject fields get a nested
 * setup schema.
 */
using QuaneTec.Client.Command;

namespace QuaneTec.Client.Object {
	public class ProcessStageSchema : MxEntrySchema {
		public ProcessStageSchema(MxEnvironment env, FieldCode code)
			: base(env, code) {
		}

		public ProcessStageSchema(MxEnvironment env, FieldCode code, SchemaEntry o)
			: base(env, code, o) {
		}

		public override MxObject CreateObject() {
			return new ProcessStageObject(this);
		}
		/// <summary>
		/// The tests run in order, so a field coded ParentKey but typed ProcessKey gets a
		/// ProcessKey factory from the type test. An EntryKey or ParentKey whose type matches none
		/// of the earlier tests gets a plain MxEntityKey.
		/// </summary>
		protected override bool AddProperty(string type, string scode, SchemaEntry o) {
			bool b = true;

			if (MX.CaselessSysEqual(scode, "Key")) {
				AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => new ProcessStageKey(), o));
			}

			else if (MX.CaselessSysEqual(type, "ProcessStageSetupKey")) {
				AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => new ProcessStageSetupKey(), o));
			}
			else if (MX.CaselessSysEqual(type, "ProcessKey")) {
				AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => new ProcessKey(), o));
			}
			else if (MX.CaselessSysEqual(scode, "EntryKey") || MX.CaselessSysEqual(scode, "ParentKey")) {
				AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => new MxEntityKey(), o));
			}
			else if (MX.CaselessSysEqual(type, "ProcessStageSetupObject")) {
				AddProperty(scode, new ProcessStageSetupSchema(this.Environment, new FieldCode(Code, scode), o));
			}

			else {
				b = base.AddProperty(type, scode, o);
			}
			return b;
		}
		/// <summary>
		/// Only key gets a default, a Key property producing ProcessStageKey objects; any other
		/// code returns false.
		/// </summary>
		protected override bool CreateDefaultProperty(string scode) {
			bool b = false;

			if (MX.CaselessSysEqual("key", scode)) {
				AddProperty("Key", x => new MxEntityKeySchema(this.Environment, x, () => new ProcessStageKey()));
				b = true;
			}

			return b;
		}
	}
}
