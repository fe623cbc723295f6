using System;
using QuaneTec.Client.Rest;

namespace QuaneTec.Client.Object
{
	// Defines the fields and properties of an EmailMessage
	public class EmailMessageSchema : MxEntrySchema
	{
		public EmailMessageSchema(MxEnvironment env, FieldCode code) : base(env, code)
		{
		}

		public override bool AddProperty(SchemaEntry o)
		{
			// From L2P9 on the base class handles every field, including key and the address
			// fields.
			if (Environment.CompatibilityLevel >= MX.CompatibilityLevel.L2P9)
			{
				return base.AddProperty(o);
			}

			return AddProperty_L2P8(o);
		}

		protected bool AddProperty_L2P8(SchemaEntry o)
		{
			var scode = o.Property<MxString>("key").Value;
			var type = o.Property<MxString>("type").Value;
			var fcode = new FieldCode(Code, scode);
			var handled = true;
			if (MX.CaselessSysEqual(scode, "key"))
			{
				// The key field always gets a typed EmailMessageKey, so parsing checks the
				// "EmailMessage" key type.
				AddProperty(scode, new MxEntityKeySchema(Environment, fcode, () => new EmailMessageKey(), o));
			}
			else
			{
				// On older levels From, To, Cc and Bcc are all single addresses; the typed
				// overload below makes To, Cc and Bcc lists.
				if (MX.CaselessSysEqual(scode, "From") || MX.CaselessSysEqual(scode, "To") || MX.CaselessSysEqual(scode, "Cc") ||
				    MX.CaselessSysEqual(scode, "Bcc"))
				{
					AddProperty(scode, new EmailAddressSchema(Environment, fcode, o));
				}
				else
				{
					handled = base.AddProperty(o);
				}
			}

			return handled;
		}

		public override MxObject CreateObject() => new EmailMessage(this);

		/// <summary>
		/// This handles values based on an expected type
		/// </summary>
		/// <param name="type">A type defined by type_xxx or a regular type name (ex: 'array', 'string', 'boolean', 'number')</param>
		/// <param name="scode">A string representation of a field code</param>
		/// <param name="o">Schema description object</param>
		/// <returns></returns>
		protected override bool AddProperty(string type, string scode, SchemaEntry o)
		{
			bool handled = true;

			// Field names match without regard to case, so "Key" and "key" both land here.
			if (MX.CaselessSysEqual(scode, "key"))
			{
				AddProperty(scode, new MxEntityKeySchema(Environment, new FieldCode(Code, scode), () => new EmailMessageKey()));
			}
			else if (MX.CaselessSysEqual(scode, "from"))
			{
				AddProperty(scode, new EmailAddressSchema(Environment, new FieldCode(Code, scode)));
			}
			else if (MX.CaselessSysEqual(scode, "to") || MX.CaselessSysEqual(scode, "cc") || MX.CaselessSysEqual(scode, "bcc"))
			{
				// Each recipient list shares one item schema whose field code is "Item".
				AddProperty(scode, new EmailAddressEnumSchema(Environment, new FieldCode(Code, scode),
					new EmailAddressSchema(Environment, new FieldCode("Item"))));
			}
			else
			{
				handled = base.AddProperty(type, scode, o);
			}

			return handled;
		}

		/// <summary>
		/// This handles values by their default type
		/// </summary>
		/// <param name="scode">A string representation of a field code</param>
		/// <returns></returns>
		protected override bool CreateDefaultProperty(string scode)
		{
			// Only the key field has a default; any other name returns false and is left to the
			// caller.
			if (!MX.CaselessSysEqual("key", scode))
			{
				return false;
			}

			AddProperty("Key", x => new MxEntityKeySchema(Environment, x, () => new EmailMessageKey()));
			return true;
		}
	}

	// The data from defines an email message
	public class EmailMessageKey : MxEntityKeyBase
	{
		/// <summary>
		/// The entity type is fixed here and restored by Clear, so keys from other entity types
		/// fail Assign.
		/// </summary>
		public EmailMessageKey() : base("EmailMessage")
		{
			EntityType = MX.EntityType.EmailMessage;
		}

		public EmailMessageKey(string id, int number = 0) : base("EmailMessage")
		{
			EntityType = MX.EntityType.EmailMessage;
			// A rejected id (null or empty) throws at construction instead of leaving a half-built
			// key.
			if (!Assign(id, number))
			{
				throw new InvalidProgramException();
			}
		}

		public override void Clear()
		{
			base.Clear();
			EntityType = MX.EntityType.EmailMessage;
		}
	}

	// The data from defines an email message
	public class EmailMessage : MxEntry<EmailMessageSchema, EmailMessageKey>
	{
		public EmailMessage(EmailMessageSchema sch) : base(sch)
		{
		}

		public override string ToString()
		{
			// Shows the key when present; otherwise falls back to the base text.
			if (HasValue && HasPropertyValue("key"))
			{
				return $"Key={Key}";
			}

			return base.ToString();
		}
	}
}
