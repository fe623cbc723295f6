/*
 * Objects for built-in schema entries, keyed by their Key property, whose ToString shows the key
 * when one is set. SchemaKey stores any string as its value, so its TryParse always succeeds.
 */
using System;
using Newtonsoft.Json;

namespace QuaneTec.Client.Object
{
	/// <summary>
	/// MxObject to represent built-in Schema entries.
	/// </summary>
	public class SchemaEntry : MxEntity<SchemaEntrySchema>
	{
		public SchemaEntry(SchemaEntrySchema sch) : base(sch, "Key")
		{
		}

		public override string ToString()
		{
			if (HasValue && HasPropertyValue("key"))
			{
				return ("Key=" + Property("key").ToString());
			}
            return base.ToString();
        }

    }

	public class SchemaKey : MxKey
	{
		public override bool TryParse(string value)
		{
			Value = value;
			return true;
		}
	}
}
