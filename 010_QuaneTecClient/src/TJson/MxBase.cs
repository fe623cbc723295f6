/*
 * Base type whose JSON scope builder yields null unless a subclass overrides it.
 */
using QuaneTec.Client.Object;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
  public abstract class MxBase
  {
    internal virtual JToken BuildJsonScope(Scope scope)
    {
      return null;      
    }
  }
}
