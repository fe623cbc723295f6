/*
 * Parses and writes date-time field values in clauses, using the given transformer or, if null, an
 * MxDateTimeTransformer built from the schema on first use.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.TJson 
{
	class MxDateTimeClauseTransformer : MxValueClauseTransformer
	{
		 public MxDateTimeSchema Schema
		{ get; protected set; }

		public MxDateTimeClauseTransformer(MxDateTimeSchema sch, MxDateTimeTransformer t) 
			: base(t)
		{ 
			Schema = sch;
		}

		public override MxTransformer CreateTransformer() 
		{ 
			return new MxDateTimeTransformer(Schema); 
		}
	}
}
