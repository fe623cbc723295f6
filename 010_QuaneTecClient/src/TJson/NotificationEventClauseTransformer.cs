/*
 * Binds the shared multi-value clause routines to one NotificationEventSchema: Serialize and
 * Deserialize only pass it on as the root schema, and field transformers come from the base type
 * switch.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.TJson 
{
	public class NotificationEventClauseTransformer : MxMultiValueClauseTransformer
	{
		 public NotificationEventSchema Schema
		{ get; protected set; }

		public NotificationEventClauseTransformer(NotificationEventSchema sch)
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
	}
}
