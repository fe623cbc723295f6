/*
 * Defines the schema for a single Permission and for the Permissions bag that holds them. The bag
 * schema creates Permissions objects and, when the "AddressBook" code is requested, adds a
 * PermissionSchema for it.
 */
namespace QuaneTec.Client.Object
{
	using System;


	/// <summary>
	/// Schema for a Permission.
	/// </summary>
	public class PermissionSchema : MxSchema
	{
		public PermissionSchema(MxEnvironment env, FieldCode code) : base(env, code) { }

		public PermissionSchema(MxEnvironment env, FieldCode code, SchemaEntry o)
			: base(env, code, o)
		{ }

		public override MxObject CreateObject() { return new Permission(this); }
	}

	/// <summary>
	/// Schema for a Permissions PropertyBag.
	/// </summary>
	public class PermissionsSchema : MxMultiValueSchema
	{
		public PermissionsSchema(MxEnvironment env, FieldCode code) : base(env, code) { }

		public PermissionsSchema(MxEnvironment env, FieldCode code, SchemaEntry o)
			: base(env, code, o)
		{ }

		public override MxObject CreateObject() { return new Permissions(this); }

		protected override bool CreateDefaultProperty(string scode)
		{
			// AddressBook is the only code with a default; any other code returns false.
			if (!MX.CaselessSysEqual("AddressBook", scode)) return false;

			// The field code combines this schema's code with the requested scode.
			AddProperty("AddressBook", (x) => { return new PermissionSchema(Environment, new FieldCode(Code, scode)); });
			return true;
		}
	}
}
