/*
 * Ties a list-valued email address field to its item type: the schema hands the item schema to the
 * enum base, and CreateObject builds an EmailAddressEnum bound to that schema.
 */
using System;
using QuaneTec.Client.Rest;

namespace QuaneTec.Client.Object
{
	public class EmailAddressEnumSchema : MxEnumSchema<EmailAddressSchema, EmailAddress>
	{
		public EmailAddressEnumSchema(MxEnvironment env, FieldCode code, EmailAddressSchema sitem) : base(env, code, sitem)
		{
		}

		public EmailAddressEnumSchema(MxEnvironment env, FieldCode code, EmailAddressSchema sitem, SchemaEntry o) : base(env, code, sitem, o)
		{
		}

		public override MxObject CreateObject() => new EmailAddressEnum(this);
	}

	public class EmailAddressEnum : MxEnum<EmailAddressSchema, EmailAddress>
	{
		public EmailAddressEnum(EmailAddressEnumSchema sch) : base(sch)
		{
		}
	}
}
