/*
 * Binds the generic read and save operations to Lead with the fixed entity name "Lead". A save
 * request can add an optional create-with-key flag to its JSON options.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.TJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client
{
    public class LeadReadOperation : ReadEntityOperation<LeadSchema, Lead>
    {
        public LeadReadOperation(MxEntityTransformer<LeadSchema, Lead> transformer,
                                         LeadSchema schema,
                                         Scope scope, Clause query)
            : base("Lead", transformer, schema, scope, query)
        { }
    }

    public class LeadSaveOperation : SaveEntityOperation<LeadSchema, Lead>
    {
        /// <summary>
        /// Null means the flag is omitted from the request; the property reports null as false.
        /// </summary>
        public bool? createWithKey;
        public bool CreateWithKey { get { return createWithKey ?? false; } set { createWithKey = value; } }

        public LeadSaveOperation(MxEntityTransformer<LeadSchema, Lead> transformer, Lead obj)
            : base("Lead", transformer, obj, null)
        {
        }

        protected override bool BuildJsonOptions(ref JObject jopt)
        {
            var b = base.BuildJsonOptions(ref jopt);
            if (createWithKey != null)
            {
                if (jopt == null) { jopt = new JObject(); }
                if (createWithKey != null) { jopt.Add("CreateWithProvidedKey", Json.ToBoolean(CreateWithKey)); }
                // Once the flag is written, the method returns true even if the base produced no
                // options, creating jopt first when it was null.
                b = b || true;
            }
            return b;
        }

    }
}
