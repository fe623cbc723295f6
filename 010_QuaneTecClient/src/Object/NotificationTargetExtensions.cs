/*
 * Defines the notification target entry, an enum of targets with its schema, and the target's
 * 32-bit key under object name 'NotificationTarget'. The enum schema is built with an item schema
 * for single targets and creates the enum in CreateObject.
 */
using System;

namespace QuaneTec.Client.Object
{
    public class NotificationTarget : MxEntry<NotificationTargetSchema, NotificationTargetKey>
    {
		public NotificationTarget(NotificationTargetSchema sch)
			: base(sch)
		{ }

		/// <summary>
		/// Shows the key when present, else the name, else the base text.
		/// </summary>
		public override string ToString()
		{
			if (HasValue)
			{
				if (HasPropertyValue("key")) return "Key=" + Key.ToString();
				if (HasPropertyValue("Name")) return "Name=" + Property("Name").ToString();
			}

			return base.ToString();
		}
    }

	public class NotificationTargetEnum : MxEnum<NotificationTargetSchema, NotificationTarget>
	{
		public NotificationTargetEnum(NotificationTargetEnumSchema schema)
			: base(schema)
		{ }
	}

	public class NotificationTargetEnumSchema : MxEnumSchema<NotificationTargetSchema, NotificationTarget>
	{
		/// <summary>
		/// sitem is the schema for each target in the enum.
		/// </summary>
		public NotificationTargetEnumSchema(MxEnvironment env, FieldCode code, NotificationTargetSchema sitem)
			: base(env, code, sitem)
		{ }

		public NotificationTargetEnumSchema(MxEnvironment env, FieldCode code, NotificationTargetSchema sitem, SchemaEntry o)
			: base(env, code, sitem, o)
		{ }

		public override MxObject CreateObject()
		{
			return new NotificationTargetEnum(this);
		}
	}

	public class NotificationTargetKey : MxInt32Key
	{

		public NotificationTargetKey() : base("NotificationTarget") { }
		public NotificationTargetKey(int id) : base("NotificationTarget", id) { }
	}
    
}
