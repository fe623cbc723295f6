/*
 * Schema for notification events. The "key" property uses an Int64 key, setupKey and targetKey use
 * Int32 keys, entryKey uses a generic entity key, and "Target" holds a nested
 * NotificationTargetSchema. Names matched here bypass the base class, while any other name is
 * handled by base.AddProperty. CreateObject produces NotificationEvent objects.
 */
namespace QuaneTec.Client.Object
{
	using System;

	public class NotificationEventSchema : MxEntrySchema
	{
		public NotificationEventSchema(MxEnvironment env, FieldCode code) : base(env, code) 
		{
		}

		public override MxObject CreateObject()
		{
			return new NotificationEvent(this);
		}

		/// <summary>
		/// Key names are matched without regard to case. Each matched branch leaves r true, so only
		/// the base call can return false.
		/// </summary>
		public override bool AddProperty(SchemaEntry o)
		{
			bool r = true;

			string key = o.Property<MxString>("key").Value;
			FieldCode fkey = new FieldCode(Code, key);

			if (MX.CaselessSysEqual(key, "key")) 
			{
				AddProperty(key, new MxInt64KeySchema(Environment, fkey, () => new NotificationEventKey(), o));
			} 
			else if (MX.CaselessSysEqual(key, "setupKey")) 
			{
				AddProperty(key, new MxInt32KeySchema(Environment, fkey, () => new NotificationSetupKey(), o));
			}
			else if (MX.CaselessSysEqual(key, "entryKey")) 
			{
				AddProperty(key, new MxEntityKeySchema(Environment, fkey, () => new MxEntityKey(), o));
			}
			else if (MX.CaselessSysEqual(key, "targetKey")) 
			{
				AddProperty(key, new MxInt32KeySchema(Environment, fkey, () => new NotificationTargetKey(), o));
			} 
			else if (MX.CaselessSysEqual(key, "Target"))
			{
				// The whole target entry is described by its own schema, which in turn handles its
				// key and criteria properties.
				AddProperty(key, new NotificationTargetSchema(Environment, fkey, o));
			}
			else  
			{
				r = base.AddProperty(o); 
			}

			return r;
		}

		/// <summary>
		/// When no "key" property was declared, the default is the same Int64 NotificationEventKey
		/// schema.
		/// </summary>
		protected override bool CreateDefaultProperty(string scode)
		{
			if (!MX.CaselessSysEqual("key", scode)) 
			{
				return false;
			}

			AddProperty("Key", x => new MxInt64KeySchema(Environment, x, () => new NotificationEventKey()));
			return true;
		}
	}
}
