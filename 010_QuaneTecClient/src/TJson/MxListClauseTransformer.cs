/*
 * Parses and writes list field values of element type T, using the given transformer or, if null,
 * an MxListTransformer<T> built from the schema on first use.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.TJson
{
	class MxListClauseTransformer<T> : MxValueClauseTransformer
	{
		public MxListSchema<T> Schema
		{
			get;
			protected set;
		}

		public MxListClauseTransformer(MxListSchema<T> sch, MxListTransformer<T> t)
			: base(t)
		{
			Schema = sch;
		}

		public override MxTransformer CreateTransformer()
		{
			return new MxListTransformer<T>(Schema);
		}
	}
}
