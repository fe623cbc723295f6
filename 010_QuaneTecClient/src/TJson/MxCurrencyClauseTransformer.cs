/*
 * Parses and writes currency field values in clauses, using the given transformer or, if null, an
 * MxCurrencyTransformer built from the schema on first use.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.TJson 
{
	class MxCurrencyClauseTransformer : MxValueClauseTransformer
	{
		 public MxCurrencySchema Schema
		{ get; protected set; }

		public MxCurrencyClauseTransformer(MxCurrencySchema sch, MxCurrencyTransformer t) 
			: base(t)
		{ 
			Schema = sch;
		}

		public override MxTransformer CreateTransformer() 
		{ 
			return new MxCurrencyTransformer(Schema); 
		}
	}
}
