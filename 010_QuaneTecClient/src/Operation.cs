/*
 * Base for requests sent through the client: a subclass turns itself into the JSON request body
 * and reads the JSON response back into its own state.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.TJson;

namespace QuaneTec.Client
{
    public abstract class Operation
    {
        public string Name { get; protected set; }

        public Operation(string opName)
        {
            Name = opName;
        }

        internal abstract JToken BuildJson();

        internal abstract void ParseJson(JToken jt);

        /// <summary>
        /// Nested scopes become nested objects and leaf keys become 1, e.g. a scope of Name and
        /// Owner{Id} gives {"Name":1,"Owner":{"Id":1}}.
        /// </summary>
        protected internal virtual JToken BuildJsonScope(Scope scope)
        {
            var o = new JObject();
            foreach (var v in scope) {
                if (v.Value != null) {
                    o.Add(v.Key, BuildJsonScope(v.Value));
                } else {
                    o.Add(v.Key, Json.ToInteger(1));
                }
            }
            return o;
        }

        /// <summary>
        /// Callers add jopt to the request only when this returns true.
        /// </summary>
        protected virtual bool BuildJsonOptions(ref JObject jopt)
        {
            return false;
        }
    }
}
