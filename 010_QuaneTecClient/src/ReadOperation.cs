/*
 * Builds the common read request: requested fields under Scope.Fields, the optional query under
 * Criteria.SearchQuery, and any options a subclass supplies.
 */
using Newtonsoft.Json.Linq;
using QuaneTec.Client.TJson;
using QuaneTec.Client.Query;

namespace QuaneTec.Client
{
    public abstract class ReadOperation : Operation
    {
        protected MxMultiValueTransformer transformer;
        protected Scope scope;
        protected Clause query;

        public ReadOperation(string opName, MxMultiValueTransformer transformer, Scope scope, Clause query)
            : base(opName)
        {
            this.transformer = transformer;
            this.scope = scope;
            this.query = query;
        }

        internal override JToken BuildJson()
        {
            JObject opt = new JObject();
            opt.Add("Scope", new JObject(new JProperty("Fields", BuildJsonScope(scope))));
            if (query != null) {
                // The clause transformer writes the serialized query into q.
                JToken q = null;
                transformer.CreateClauseTransformer().Serialize(query, ref q);
                opt.Add("Criteria", new JObject(new JProperty("SearchQuery", q)));
            }
            JObject jopt = null;
            // Options appears only when the override returns true.
            if (BuildJsonOptions(ref jopt)) {
                opt.Add("Options", jopt);
            }

            return opt;
        }

    }
}
