/*
 * Narrows the generic enum value and schema to lists of entity keys. The schema is built around
 * one MxEntityKeySchema for its items and creates MxEntityKeyEnum objects bound to itself.
 */
using QuaneTec.Client.Command;

namespace QuaneTec.Client.Object {
	public class MxEntityKeyEnum : MxEnum<MxEntityKeySchema, MxEntityKey> {
		public MxEntityKeyEnum(MxEntityKeyEnumSchema sch) : base(sch) {
		}
	}

	public class MxEntityKeyEnumSchema : MxEnumSchema<MxEntityKeySchema, MxEntityKey> {
		public MxEntityKeyEnumSchema(MxEnvironment env, FieldCode code, MxEntityKeySchema itemSchema)
			: base(env, code, itemSchema) {
		}

		public MxEntityKeyEnumSchema(MxEnvironment env, FieldCode code, MxEntityKeySchema itemSchema, SchemaEntry o)
			: base(env, code, itemSchema, o) {
		}

		public override MxObject CreateObject() {
			return new MxEntityKeyEnum(this);
		}
	}
}
