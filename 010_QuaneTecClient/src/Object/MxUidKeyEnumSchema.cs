using System;

namespace QuaneTec.Client.Object
{
	// This is maintained for backwards compatibility.
	
	/// <summary> MxUidKeyEnumSchema is an enum of MxUidObjects... which are just uids and displayname. </summary>
	public class MxUidKeyEnumSchema : MxEnumSchema<MxSchema, MxUidKey>
	{
		public MxUidKeyEnumSchema(MxEnvironment env, FieldCode code, MxSchema itemSchema) : base(env, code, itemSchema) { }
		public MxUidKeyEnumSchema(MxEnvironment env, FieldCode code, MxSchema itemSchema, SchemaEntry o) : base(env, code, itemSchema, o) { }

		/// <summary>
		/// Each call returns a new empty MxUidKeyEnum bound to this schema.
		/// </summary>
		public override MxObject CreateObject()
		{
			return new MxUidKeyEnum(this);
		}
	}
}
