/*
 * Builds configuration setting objects and supplies their key schema. Created objects are
 * ConfigurationSetting instances, and any key-schema property yields a new
 * ConfigurationSettingKey. A "key" property can be defined on demand when it is requested.
 */
namespace QuaneTec.Client.Object
{
	using System;

	using MX = global::QuaneTec.Client.MX;

	/// <summary>
	/// ConfigurationSettingSchema
	/// </summary>
	public class ConfigurationSettingSchema : MxEntrySchema
	{
		public ConfigurationSettingSchema(MxEnvironment env, FieldCode code)
			: base(env, code) { }

		public override MxObject CreateObject() { return new ConfigurationSetting(this); }

		protected override MxObject CreatePropertyObject(MxSchema sch, string fcode)
		{
			if (sch is MxKeySchema)
				return new ConfigurationSettingKey();

			return base.CreatePropertyObject(sch, fcode);
		}

		/// <summary>
		/// Create default schema for scode.
		/// </summary>
		/// <param name="scode">Schema code.</param>
		/// <returns>Return true if success.</returns>
		protected override bool CreateDefaultProperty(string scode)
		{
			// Only the "key" code, in any case, gets a default definition; any other code returns
			// false, so the caller knows nothing was added.
			if (!MX.CaselessSysEqual("key", scode)) return false;

			AddProperty("Key", delegate (FieldCode x)
			{
				return new MxKeySchema(Environment, x,
					delegate { return new ConfigurationSettingKey(); });
			});
			return true;
		}
	}

}
