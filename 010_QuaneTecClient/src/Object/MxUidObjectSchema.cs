using System;

namespace QuaneTec.Client.Object
{
	// This is maintained for backwards compatibility.

	/// <summary> The personnel field type object schema, ie. For a schema property like Entry@"Account.Owner". </summary>
	public class MxUidObjectSchema : MxSchema
	{
		/// <summary> @internal Create a representation of the 'UidObject' type using the schema code. </summary>
		public MxUidObjectSchema(MxEnvironment env, FieldCode code) : base(env, code) { }

		/// <summary> @internal Create a representation of the 'UidObject' type using the XML schema supplied. </summary>
		public MxUidObjectSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o) { }

		/// <summary>
		/// Returns a plain MxUidKey, so 'UidObject' fields behave exactly like uid keys and start
		/// without a value.
		/// </summary>
		public override MxObject CreateObject()
		{
			return new MxUidKey();
		}
	}
}
