/*
 * Parses and writes configuration-setting key values in clauses, using the given transformer or,
 * if null, a ConfigurationSettingKeyTransformer built from the schema on first use.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.TJson 
{
	class ConfigurationSettingKeyClauseTransformer : MxValueClauseTransformer
	{
		 public MxKeySchema Schema
		{ get; protected set; }

		public ConfigurationSettingKeyClauseTransformer(MxKeySchema sch, ConfigurationSettingKeyTransformer t) 
			: base(t) 
		{ 
			Schema = sch; 
		}

		public override MxTransformer CreateTransformer() 
		{ 
			return new ConfigurationSettingKeyTransformer(Schema); 
		}
	}
}
