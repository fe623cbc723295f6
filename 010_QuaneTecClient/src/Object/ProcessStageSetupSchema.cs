/*
 * Schema for process stage setup entries. Their own Key makes ProcessStageSetupKey objects, while
 * fields coded ProcessSetupKey or ParentKey make ProcessSetupKey objects. Other fields are left to
 * the base entry schema.
 */
using QuaneTec.Client.Command;

namespace QuaneTec.Client.Object {
	public class ProcessStageSetupSchema : MxEntrySchema {
		public ProcessStageSetupSchema(MxEnvironment env, FieldCode code) : base(env, code) {
		}

		public ProcessStageSetupSchema(MxEnvironment env, FieldCode code, SchemaEntry o)
			: base(env, code, o) {
		}

		public override MxObject CreateObject() {
			return new ProcessStageSetupObject(this);
		}

		protected override bool AddProperty(string type, string scode, SchemaEntry o) {
			bool b = true;

			if (MX.CaselessSysEqual(scode, "Key")) {
				AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => new ProcessStageSetupKey(), o));
			} else if (MX.CaselessSysEqual(scode, "ProcessSetupKey") || MX.CaselessSysEqual(scode, "ParentKey")) {
				// A field coded ParentKey here gets the same ProcessSetupKey factory as one coded
				// ProcessSetupKey.
				AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => new ProcessSetupKey(), o));
			}
			else {
				b = base.AddProperty(type, scode, o);
			}
			return b;
		}

		/// <summary>
		/// Only key gets a default Key property; any other code returns false and nothing is added.
		/// </summary>
		protected override bool CreateDefaultProperty(string scode) {
			bool b = false;

			if (MX.CaselessSysEqual("key", scode)) {
				AddProperty("Key", x => new MxEntityKeySchema(this.Environment, x, () => new ProcessStageSetupKey()));
				b = true;
			}

			return b;
		}
	}
}
