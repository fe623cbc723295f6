/*
 * Schema for notification targets. CreateObject builds NotificationTarget objects. AddProperty
 * handles a "keyEx" key and a "criteria" property itself, and passes every other entry to the base
 * class.
 */
namespace QuaneTec.Client.Object
{
	using System;

	public class NotificationTargetSchema : MxEntrySchema
	{
		public NotificationTargetSchema(MxEnvironment env, FieldCode code) : base(env, code) 
		{
		}

		public NotificationTargetSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o) 
		{
		}

		public override MxObject CreateObject()
		{
			return new NotificationTarget(this);
		}

		public override bool AddProperty(SchemaEntry o)
		{
			bool r = true;

			string key = o.Property<MxString>("key").Value;
			string type = o.Property<MxString>("type").Value;
			FieldCode fkey = new FieldCode(Code, key);

			// Both conditions must hold. A "key" entry with any other type goes to the base class.
			if (MX.CaselessSysEqual(key, "key") && MX.CaselessSysEqual(type, "keyEx")) 
			{
				AddProperty(key, new MxInt32KeySchema(Environment, fkey, () => new NotificationTargetKey(), o));
			} 
			else if (MX.CaselessSysEqual(key, "criteria")) 
			{
				// The criteria property gets an MxCriteriaSchema that is built from the same
				// entry.
				AddProperty(key, new MxCriteriaSchema(Environment, fkey, o));
			} 
			else 
			{
				r = base.AddProperty(o); 
			}

			return r;
		}

		/// <summary>
		/// The default key is the same Int32 NotificationTargetKey schema used for a declared
		/// "keyEx" key.
		/// </summary>
		protected override bool CreateDefaultProperty(string scode)
		{
			if (!MX.CaselessSysEqual("key", scode)) 
			{
				return false;
			}

			AddProperty("Key", x => new MxInt32KeySchema(Environment, x, () => new NotificationTargetKey()));
			return true;
		}
	}
}
