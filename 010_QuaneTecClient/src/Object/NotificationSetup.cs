/*
 * Entry object for a NotificationSetupSchema, keyed by NotificationSetupKey. When it has a value,
 * ToString shows the key, or failing that the Name; otherwise it shows the base text.
 */
using System;
using Newtonsoft.Json;

namespace QuaneTec.Client.Object
{
	[JsonConverter(typeof(MxObjectJsonConverter))]
	public class NotificationSetup : MxEntry<NotificationSetupSchema, NotificationSetupKey>
	{
		public NotificationSetup(NotificationSetupSchema sch) : base(sch)
		{
		}


		public override string ToString()
		{
			if (HasValue)
			{
				if (HasPropertyValue("key"))
				{
					return ("Key=" + Key.ToString());
				}
				else if (HasPropertyValue("Name"))
				{
					return ("Name=" + Property("Name").ToString());
				}
			}

			return base.ToString();
		}
	}
}
