using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.TJson
{
	/// <summary>
	/// Entity-key transformer used when the parent schema has DefaultEntry set. Passing null builds
	/// the converter lazily.
	/// </summary>
	class DefaultKeyClauseTransformer : MxEntityKeyClauseTransformer
	{ 
		public DefaultKeyClauseTransformer(MxEntityKeySchema sch, DefaultKeyTransformer t)
			:base(sch, t) // if we do not give a transformer, it will create a new DefaultKeyTransformer
		{
		}

		public override MxTransformer CreateTransformer()
		{ 
			return new DefaultKeyTransformer(Schema);
		}
	}
}
