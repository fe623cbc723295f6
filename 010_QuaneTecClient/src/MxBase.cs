/*
 * Abstract base whose scope JSON builder yields null unless a subclass overrides it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using QuaneTec.Client.Object;

namespace QuaneTec.Client
{
	public abstract class MxBase
	{
		internal virtual JToken BuildJsonScope(Scope scope)
		{
			return null;
		}
	}
}
