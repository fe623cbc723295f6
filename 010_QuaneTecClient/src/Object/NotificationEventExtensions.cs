/*
 * Defines the notification event entry, displayed by key or else by name, and its 64-bit key,
 * which uses the object name 'NotificationMessage' rather than the class name.
 */
using System;

namespace QuaneTec.Client.Object
{
    public class NotificationEvent : MxEntry<NotificationEventSchema, NotificationEventKey>
    {
		public NotificationEvent(NotificationEventSchema sch)
			: base(sch)
		{ }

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

    public class NotificationEventKey : MxInt64Key
    {
        public NotificationEventKey() : base("NotificationMessage") { }
        public NotificationEventKey(long id) : base("NotificationMessage", id) { }
    }
}
