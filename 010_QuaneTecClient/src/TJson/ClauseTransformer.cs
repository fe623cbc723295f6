/*
 * Sets the contract for clause transformers: Serialize and Deserialize report success as a bool
 * and hand back their result through the ref argument.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace QuaneTec.Client.TJson
{
	/// <exclude />
	public abstract class ClauseTransformer
	{
		public abstract bool Serialize(Clause from, ref JToken to);

		public abstract bool Deserialize(JToken from, ref Clause to);

		public virtual Clause CreateClause(MxSchema sch, string fcode, string op)
		{
			return ClauseFactory.Create(sch, fcode, op);
		}
	}
}
