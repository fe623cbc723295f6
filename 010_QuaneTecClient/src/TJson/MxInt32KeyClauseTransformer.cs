/*
 * Parses and writes Int32 key field values in clauses, using the given transformer or, if null, an
 * MxInt32KeyTransformer built from the schema on first use.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.TJson 
{
	class MxInt32KeyClauseTransformer : MxValueClauseTransformer
	{
		 public MxInt32KeySchema Schema
		{ get; protected set; }

		public MxInt32KeyClauseTransformer(MxInt32KeySchema sch, MxInt32KeyTransformer t) 
			: base(t) 
		{ 
			Schema = sch; 
		}

		public override MxTransformer CreateTransformer() 
		{ 
			return new MxInt32KeyTransformer(Schema); 
		}
	}
}
