namespace QuaneTec.Client.Object
{
	using System;

	/// <summary>
	/// Supplies information that is required to construct a "Role" objects.
	/// </summary>
	public class RoleSchema : MxEntitySchema
	{
		public RoleSchema(MxEnvironment env, FieldCode code)
			: base(env, code) { }

		public RoleSchema(MxEnvironment env, FieldCode code, SchemaEntry o)
			: base(env, code, o) { }

		/// <summary>
		/// Create default schema for scode.
		/// </summary>
		/// <param name="scode">Schema code.</param>
		/// <returns>Return true if success.</returns>
		protected override bool CreateDefaultProperty(string scode) { return true; }

		/// <summary>
		/// Create Role object.
		/// </summary>
		/// <returns>"Role" object.</returns>
		public override MxObject CreateObject() { return new Role(this); }
	}
}
