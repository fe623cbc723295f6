/*
 * Pairs a location schema with its entity. The schema creates Location objects and supplies a
 * string Value property on demand, and the entity prints itself by that Value when set, otherwise
 * by the base text.
 */
namespace QuaneTec.Client.Object {
	public class LocationSchema : MxEntitySchema {
		public LocationSchema(MxEnvironment env, FieldCode code)
			: base(env, code) {
		}

		public LocationSchema(MxEnvironment env, FieldCode code, SchemaEntry o)
			: base(env, code, o) {
		}

		public override MxObject CreateObject() {
			return new Location(this);
		}
		/// <summary>
		/// Any code other than Value returns false and no property is created.
		/// </summary>
		protected override bool CreateDefaultProperty(string scode) {
			bool b = false;

			if (MX.CaselessSysEqual("Value", scode)) {
				AddProperty("Value", x => new MxStringSchema(this.Environment, x));
				b = true;
			}

			return b;
		}
	}

	public class Location : MxEntity<LocationSchema> {
		public Location(LocationSchema sch) : base(sch, "Value") {
		}

		public override string ToString() {
			if (HasValue) {
				if (HasPropertyValue("Value")) {
					return "Value=" + Property("Value").ToString();
				}
			}
			return base.ToString();
		}
	}
}
