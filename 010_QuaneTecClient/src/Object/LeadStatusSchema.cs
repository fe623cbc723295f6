/*
 * Describes a lead status: Value is stored as an integer, Key as an entity key whose factory makes
 * ProcessStageSetupKey objects, and DisplayValue as a string. Other codes are left to the base
 * multi-value schema.
 */
namespace QuaneTec.Client.Object {
	public class LeadStatusSchema : MxMultiValueSchema {
		public LeadStatusSchema(MxEnvironment env, FieldCode code) : base(env, code) {
		}
		public LeadStatusSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o) {
		}
		public override MxObject CreateObject() {
			return new LeadStatusField(this);
		}
		/// <summary>
		/// Each handled code reports true; only the base fallback can return false.
		/// </summary>
		protected override bool AddProperty(string type, string scode, SchemaEntry o) {
			bool b = true;

			FieldCode fcode = new FieldCode(Code, scode);
			if (MX.CaselessSysEqual("Value", scode)) {
				AddProperty(scode, new MxIntegerSchema(this.Environment, fcode, o));
			} else if (MX.CaselessSysEqual("Key", scode)) {
				AddProperty(scode, new MxEntityKeySchema(this.Environment, fcode, () => new ProcessStageSetupKey(), o));
			} else if (MX.CaselessSysEqual("DisplayValue", scode)) {
				AddProperty(scode, new MxStringSchema(Environment, fcode, o));
			} else {
				b = base.AddProperty(type, scode, o);
			}
			return b;
		}


		/// <summary>
		/// Only value, matched caselessly, gets a default, an integer Value property; any other
		/// code returns false.
		/// </summary>
		protected override bool CreateDefaultProperty(string scode) {
			bool b = false;

			if (MX.CaselessSysEqual("value", scode)) {
				// its an int
				AddProperty("Value", x => new MxIntegerSchema(this.Environment, new FieldCode(Code, scode)));
				b = true;
			}

			return b;
		}
	}
}
