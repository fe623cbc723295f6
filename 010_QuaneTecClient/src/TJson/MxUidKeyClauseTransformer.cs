/*
 * Handles UidKey field values; the MxUidKeyTransformer gets false for an MxUidKeySchema and true
 * otherwise, including the null schema the enum case passes.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.TJson
{
	class MxUidKeyClauseTransformer: MxValueClauseTransformer
	{ 
		public MxSchema Schema
		{ get; protected set; }

		public MxUidKeyClauseTransformer(MxSchema sch,MxUidKeyTransformer t)
			:base(t)
		{
			 Schema = sch;
		}

		public override MxTransformer CreateTransformer()
		{ 
			return new MxUidKeyTransformer(Schema is MxUidKeySchema ? (bool?)false : true);
		}
	}
}
