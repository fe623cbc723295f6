/*
 * Describes the Privileges bag. It creates Privileges objects and, on request, defines a boolean
 * AddressBook entry.
 */
namespace QuaneTec.Client.Object
{
	using System;
	using MX = global::QuaneTec.Client.MX;

	/// <summary>
	/// Schema for a Privilege Set PropertyBag.
	/// </summary>
	public class PrivilegesSchema : MxMultiValueSchema
	{
		public PrivilegesSchema(MxEnvironment env, FieldCode code) : base(env, code) { }

		public PrivilegesSchema(MxEnvironment env, FieldCode code, SchemaEntry o) 
			: base(env, code, o) { }

		public override MxObject CreateObject() { return new Privileges(this); }

		protected override bool CreateDefaultProperty(string scode)
		{
			if (!MX.CaselessSysEqual("AddressBook", scode)) return false;

			// The field code combines this schema's code with the requested scode.
			AddProperty("AddressBook", (x) => { return new MxBooleanSchema(Environment, new FieldCode(Code, scode)); });
			return true;
		}
	}
}
