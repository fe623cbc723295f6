/*
 * Parses and writes integer field values in clauses, using the given transformer or, if null, an
 * MxIntegerTransformer built from the schema on first use.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.TJson 
{
	class MxIntegerClauseTransformer : MxValueClauseTransformer
	{
		 public MxIntegerSchema Schema
		{ get; protected set; }

		public MxIntegerClauseTransformer(MxIntegerSchema sch, MxIntegerTransformer t) 
			: base(t) 
		{ 
			Schema = sch; 
		}

		public override MxTransformer CreateTransformer() 
		{ 
			return new MxIntegerTransformer(Schema); 
		}
	}
}
