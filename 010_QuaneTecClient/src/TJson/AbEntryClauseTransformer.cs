/*
 * Binds the shared multi-value clause serialization and parsing to one AbEntrySchema, which every
 * Serialize and Deserialize call passes down as the root schema.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.TJson 
{
	public class AbEntryClauseTransformer : MxMultiValueClauseTransformer
	{
		 public AbEntrySchema Schema
		{ get; protected set; }

		public AbEntryClauseTransformer(AbEntrySchema sch)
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
			// With DefaultEntry set, entity-key fields use DefaultKeyClauseTransformer; every
			// other schema falls back to the base type switch.
			if (sch is MxEntityKeySchema && Schema.DefaultEntry)
			{
				return new DefaultKeyClauseTransformer((MxEntityKeySchema)sch, null);
			}
			return base.CreateTransformer(sch, scode);
		}
	}
}
