/*
 * Carries an Opportunity to the shared save base and adds a CreateWithProvidedKey option to the
 * JSON only when the caller has set the flag.
 */
using System;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;

namespace QuaneTec.Client
{
    public class OpportunitySaveOperation : SaveEntityOperation<OpportunitySchema, Opportunity>
    {
        /// <summary>
        /// Null leaves the option out of the request; the property reads null as false.
        /// </summary>
        public Nullable<bool> createWithKey;
        public bool CreateWithKey { get { return createWithKey.HasValue && createWithKey.Value; } set { createWithKey = value; } }

        public OpportunitySaveOperation(TJson.MxEntityTransformer<OpportunitySchema, Opportunity> transformer, Opportunity obj)
            : base(transformer.Schema.Code.ID, transformer, obj, null)
        {
        }

        protected override bool BuildJsonOptions(ref JObject jopt)
        {
            bool updated = base.BuildJsonOptions(ref jopt);
            if (this.createWithKey.HasValue)
            {
                // Makes a new options object if the base built none, so the flag has somewhere to
                // go.
                if (object.ReferenceEquals(jopt, null)) { jopt = new JObject(); }
                if (this.createWithKey.HasValue) { jopt.Add("CreateWithProvidedKey", Json.ToBoolean(this.CreateWithKey)); }
                updated = true;
            }
            return updated;
        }
    }
}
