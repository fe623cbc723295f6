/*
 * Parses and writes numeric field values in clauses, using the given transformer or, if null, an
 * MxNumericTransformer built from the schema on first use.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.TJson 
{
	class MxNumericClauseTransformer : MxValueClauseTransformer
	{
		 public MxNumericSchema Schema
		{ get; protected set; }

		 public MxNumericClauseTransformer(MxNumericSchema sch, MxNumericTransformer t) 
			: base(t)
		{ 
			Schema = sch;
		}

		public override MxTransformer CreateTransformer() 
		{ 
			return new MxNumericTransformer(Schema); 
		}
	}
}
