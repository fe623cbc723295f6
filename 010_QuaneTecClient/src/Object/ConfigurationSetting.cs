/*
 * Wraps a configuration setting entry. ToString reports the first populated property in a fixed
 * order (key, then TextValue, then IntValue) and falls back to the base text when none is set.
 */
namespace QuaneTec.Client.Object
{
	using System;

	/// <summary>
	/// Object constructed as a result of a ConfigurationSettings request.
	/// </summary>
	public class ConfigurationSetting : MxEntry<ConfigurationSettingSchema, ConfigurationSettingKey>
	{
		public ConfigurationSetting(ConfigurationSettingSchema sch)
			: base(sch) { }

		public override string ToString()
		{
			if (HasValue)
			{
				// The key is read through the generic Property lookup by its code.
				if (HasPropertyValue("key")) return "Key=" + this.Property("key").ToString();
				if (HasPropertyValue("TextValue")) return "TextValue=" + this.Property("TextValue").ToString();
				if (HasPropertyValue("IntValue")) return "IntValue=" + this.Property("IntValue").ToString();
			}
			return base.ToString();
		}
	}
}
