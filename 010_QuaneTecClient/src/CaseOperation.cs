/*
 * Specializes the generic read and save operations for Case, taking the entity name from
 * schema.Code.ID instead of a fixed string. A save request can also carry two optional flags in
 * its JSON options.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.TJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client
{
    public class CaseReadOperation : ReadEntityOperation<CaseSchema, Case>
    {
        public CaseReadOperation(MxEntityTransformer<CaseSchema, Case> transformer,
                                         CaseSchema schema,
                                         Scope scope, Clause query)
            : base(schema.Code.ID, transformer, schema, scope, query)
        { }
    }

    public class CaseSaveOperation : SaveEntityOperation<CaseSchema, Case>
    {
        /// <summary>
        /// Null means the flag was never set, so it is left out of the options; the public
        /// properties read null as false.
        /// </summary>
        public bool? createWithKey;
        public bool? ignoreDefault;
        public bool CreateWithKey { get { return createWithKey ?? false; } set { createWithKey = value; } }
        public bool IgnoreDefault { get { return ignoreDefault ?? false; } set { ignoreDefault = value; } }

        public CaseSaveOperation(MxEntityTransformer<CaseSchema, Case> transformer, Case obj)
            : base(transformer.Schema.Code.ID, transformer, obj, null)
        {
        }

        protected override bool BuildJsonOptions(ref JObject jopt)
        {
            var b = base.BuildJsonOptions(ref jopt);
            // For example, setting only CreateWithKey = true adds just "CreateWithProvidedKey" and
            // creates jopt first if the base left it null.
            if (createWithKey != null || ignoreDefault != null)
            {
                if (jopt == null) { jopt = new JObject(); }
                if (createWithKey != null) { jopt.Add("CreateWithProvidedKey", Json.ToBoolean(CreateWithKey)); }
                if (ignoreDefault != null) { jopt.Add("IgnoreDefault", Json.ToBoolean(IgnoreDefault)); }
                // The method returns true whenever a flag was written, even if the base added no
                // options.
                b = b || true;
            }
            return b;
        }
    }
}
