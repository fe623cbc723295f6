/*
 * Parses and writes entity-key field values in clauses, using the given transformer or, if null,
 * an MxEntityKeyTransformer built from the schema on first use.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.TJson
{
	class MxEntityKeyClauseTransformer: MxValueClauseTransformer
	{ 
		 public MxEntityKeySchema Schema
		{ get; protected set; }

		public MxEntityKeyClauseTransformer(MxEntityKeySchema sch,MxEntityKeyTransformer t)
			:base(t)
		{
			 Schema = sch;
		}

  
		public override MxTransformer CreateTransformer()
		{ 
			return new MxEntityKeyTransformer(Schema);
		}
	}
}
