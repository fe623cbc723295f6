/*
 * Builds the User schema from server entries and creates the matching objects. AddProperty picks a
 * specialised schema by code for key, address, email, phone, privileges, permissions, role and
 * accessType, and leaves the rest to the base. CreatePropertyObject then turns each of those
 * schema types back into its object. A "key" requested without a definition can be supplied as a
 * default that yields UserKey.
 */
namespace QuaneTec.Client.Object
{
	using System;
	using System.Linq;

	/// <summary>
	/// UserSchema - Schema constructor class to build a User.
	/// </summary>
	public class UserSchema : MxEntrySchema
	{
		public UserSchema(MxEnvironment env, FieldCode code)
			: base(env, code) { }

		public override MxObject CreateObject() { return new User(this); }

		/// <summary>
		/// Load schema entry from a Schema response from Server,
		/// The schema entry can add special properties for  property types.
		/// </summary>
		/// <param name="o">Schema entry.</param>
		/// <returns>Add property status.</returns>
		public override bool AddProperty(SchemaEntry o)
		{
			return base.AddProperty(o);
		}

		/// <summary>
		/// Codes are compared without regard to case, and grouped codes such as email1 to email3 or
		/// phone1 to phone4 share one schema type per group.
		/// </summary>
		protected override bool AddProperty(string type, string scode, SchemaEntry o)
		{
			bool success = true;
			if (MX.CaselessSysEqual(scode, "Key"))
			{
				// The factory delegate makes UserKey the key type for this schema.
				AddProperty(scode, new MxUidKeySchema(Environment, new FieldCode(Code, scode), delegate { return new UserKey(); }, o));
			}
			else if (MX.CaselessSysEqual(scode, "address"))
			{
				AddProperty(scode, new AddressSchema(Environment, new FieldCode(Code, scode), o));
			}
			else if (MX.CaselessSysEqual(scode, new string[] { "email", "email1", "email2", "email3" }))
			{
				AddProperty(scode, new EmailSchema(Environment, new FieldCode(Code, scode), o));
			}
			else if (MX.CaselessSysEqual(scode, new string[] { "phone", "phone1", "phone2", "phone3", "phone4" }))
			{
				AddProperty(scode, new PhoneSchema(Environment, new FieldCode(Code, scode), o));
			}
			else if (MX.CaselessSysEqual(scode, "privileges"))
			{
				AddProperty(scode, new PrivilegesSchema(Environment, new FieldCode(Code, scode), o));
			}
			else if (MX.CaselessSysEqual(scode, "permissions"))
			{
				AddProperty(scode, new PermissionsSchema(Environment, new FieldCode(Code, scode), o));
			}
			else if (MX.CaselessSysEqual(scode, new string[] { "role", "roles" }))
			{
				AddProperty(scode, new RoleSchema(Environment, new FieldCode(Code, scode), o));
			}
			else if (MX.CaselessSysEqual(scode, "accessType"))
			{
				// accessType becomes an enumeration whose items use an integer reference schema
				// with the field code "Item".
				AddProperty(scode, new TypeEnumSchema(Environment, new FieldCode(Code, scode), new MxRefIntegerSchema(Environment, new FieldCode("Item")), o));
			}
			else
				success = base.AddProperty(type, scode, o);

			return success;
		}

		protected override MxObject CreatePropertyObject(MxSchema sch, string fcode)
		{
			// The first matching check wins, so a key schema always yields a UserKey before any
			// other type is tested.
			if (sch is MxKeySchema)
				return new UserKey();

			if (sch is AddressSchema)
				return new Address((AddressSchema)sch);

			if (sch is EmailSchema)
				return new Email((EmailSchema)sch);

			if (sch is PhoneSchema)
				return new Phone((PhoneSchema)sch);

			if (sch is RoleSchema)
				return new Role((RoleSchema)sch);

			if (sch is PrivilegesSchema)
				return new Privileges((PrivilegesSchema)sch);

			if (sch is PermissionsSchema)
				return new Permissions((PermissionsSchema)sch);

			if (sch is TypeEnumSchema)
				return new TypeEnum((TypeEnumSchema)sch);

			return base.CreatePropertyObject(sch, fcode);
		}

		protected override bool CreateDefaultProperty(string scode)
		{
			if (!MX.CaselessSysEqual("key", scode)) return false;

			// The default key is a plain MxKeySchema, not the uid key schema that a
			// server-supplied "Key" entry gets.
			AddProperty("Key", delegate(FieldCode x)
			{
				return new MxKeySchema(Environment, x,
					delegate { return new UserKey(); });
			});
			return true;
		}
	}
}
