/*
 * Binds the shared multi-value clause routines to one ConfigurationSettingSchema, passing it as
 * the root schema for every Serialize and Deserialize.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.TJson
{
	class ConfigurationSettingClauseTransformer : MxMultiValueClauseTransformer
	{
		 public ConfigurationSettingSchema Schema
		{ get; protected set; }

		public ConfigurationSettingClauseTransformer(ConfigurationSettingSchema sch)
		{
			Schema = sch;

		}
		public override bool Serialize(Clause from, ref JToken to)
		{
			return Serialize(Schema, from, ref to);
		}

		public override bool Deserialize(JToken from, ref Clause to)
		{			 
			 return Deserialize(Schema, from, ref to);
		}
		public override MxValueClauseTransformer CreateTransformer(MxSchema sch, string scode = null)
		{
			// A key schema whose code ID is "key", in any letter case, gets the
			// configuration-setting key transformer; anything else uses the base type switch.
			if(sch is MxKeySchema 
				&& MX.CaselessSysEqual(sch.Code.ID, "key"))
			{ 
				return new ConfigurationSettingKeyClauseTransformer((MxKeySchema)sch, null); 
			}
			return base.CreateTransformer(sch, scode);
		}
	}
}
