/*
 * Schema for one email address value; CreateObject builds an EmailAddress bound to it.
 */
using System;
using QuaneTec.Client.Rest;

namespace QuaneTec.Client.Object
{
	public class EmailAddressSchema : MxSchema
	{
		public EmailAddressSchema(MxEnvironment env, FieldCode code) : base(env, code)
		{
		}

		public EmailAddressSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code)
		{
		}

		/// <summary>
		/// Formats into message only when it is non-null, and always returns false.
		/// </summary>
		protected bool BuildMessage(ref string message, string fmt, params object[] args)
		{
			if (message != null)
			{
				message = string.Format(fmt, args);
			}

			return false;
		}

		public override MxObject CreateObject() => new EmailAddress(this);
	}
}
