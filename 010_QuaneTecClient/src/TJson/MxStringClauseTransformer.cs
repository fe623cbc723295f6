/*
 * Parses and writes string field values through the given or a lazily built MxStringTransformer,
 * and reads the one clause attribute it knows, OrNull.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.TJson 
{
	class MxStringClauseTransformer : MxValueClauseTransformer
	{
		public MxStringSchema Schema
		{ get; protected set; }

		public MxStringClauseTransformer(MxStringSchema sch, MxStringTransformer t) 
			: base(t)
		{ 
			Schema = sch;
		}

		public override MxTransformer CreateTransformer() 
		{ 
			return new MxStringTransformer(Schema); 
		}

		protected override void DeserializeAttribute(
			string attrb,
			JToken from,
			ref MxValueClause c)
		{
			bool tempBool = false;	 
			var q = (MxStringClause)c;

			// Other attribute names are ignored, and a value Json.TryToBoolean cannot read leaves
			// OrNull unchanged.
			if (MX.CaselessSysEqual(attrb, "OrNull"))
			{
				if (Json.TryToBoolean(ref tempBool, from)) 
				{ 
					q.OrNull = tempBool; 
				}	 
			}
		}
	}
}
