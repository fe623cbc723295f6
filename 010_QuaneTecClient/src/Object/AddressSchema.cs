/*
 * Builds the property schemas of an Address and creates Address objects from them. Key codes get
 * entity key schemas, GeoLocationField types get location schemas, and everything else goes to the
 * base class.
 */
using System;
using Newtonsoft.Json;

namespace QuaneTec.Client.Object
{
	[JsonConverter(typeof(MxObjectSchemaJsonConverter))]
	public class AddressSchema : MxEntrySchema
	{
		#region Constructors

		public AddressSchema(MxEnvironment env, FieldCode code) : base(env, code)
		{
		}

		public AddressSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o)
		{
		}

		#endregion Constructors

		#region Overrides

		public override MxObject CreateObject()
		{
			return new Address(this);
		}


		/// <summary>
		/// Codes are tested before the type, so a property coded key or ParentKey gets a key schema
		/// whatever its declared type.
		/// </summary>
		protected override bool AddProperty(string type, string scode, SchemaEntry o)
		{
			bool success = true;

			if (MX.CaselessSysEqual(scode, "key"))
			{
				AddProperty(
					scode, new MxEntityKeySchema(Environment, new FieldCode(Code, scode), () => new AddressKey(), o)
					);
			}
			else if (MX.CaselessSysEqual(scode, "ParentKey"))
			{
				// ParentKey builds a plain MxEntityKey rather than an AddressKey.
				AddProperty(
					scode, new MxEntityKeySchema(Environment, new FieldCode(Code, scode), () => new MxEntityKey(), o)
					);
			}
			else if (MX.CaselessSysEqual(type, "GeoLocationField"))
			{
				AddProperty(
					scode, new LocationSchema(Environment, new FieldCode(Code, scode), o)
					);
			}
			else
			{
				success = base.AddProperty(type, scode, o);
			}

			return success;
		}


		/// <summary>
		/// Supplies only the key property, named Key and built with an AddressKey factory. Any
		/// other code returns false.
		/// </summary>
		protected override bool CreateDefaultProperty(string scode)
		{
			if (!MX.CaselessSysEqual("key", scode))
			{
				return false;
			}

			AddProperty("Key", x => new MxEntityKeySchema(Environment, x, () => new AddressKey()));

			return true;
		}

		#endregion Overrides
	} // class AddressSchema
} // namespace QuaneTec.Client.Object
