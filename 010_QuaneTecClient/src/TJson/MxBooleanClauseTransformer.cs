/*
 * Parses and writes boolean field values in clauses, using the given transformer or, if null, an
 * MxBooleanTransformer built from the schema on first use.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Query;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson 
{
	class MxBooleanClauseTransformer : MxValueClauseTransformer
	{
		 public MxBooleanSchema Schema
		{ get; protected set; }

		public MxBooleanClauseTransformer(MxBooleanSchema sch, MxBooleanTransformer t) 
			: base(t) 
		{ 
			Schema = sch; 
		}

		public override MxTransformer CreateTransformer() 
		{ 
			return new MxBooleanTransformer(Schema); 
		}
	}
}
