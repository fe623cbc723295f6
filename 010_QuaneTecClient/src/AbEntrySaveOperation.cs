/*
 * Carries an AbEntry to the shared save base for create, update and delete. It adds three optional
 * flags to the JSON options, but only the ones a caller has set.
 */
using System;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Object;

namespace QuaneTec.Client
{
    public class AbEntrySaveOperation : SaveEntityOperation<AbEntrySchema, AbEntry>
    {
        /// <summary>
        /// Null means unset, so the option is left out of the request; the CreateWithKey property
        /// reads null as false.
        /// </summary>
        public Nullable<bool> createWithKey;
        public bool CreateWithKey { get { return createWithKey.HasValue && createWithKey.Value; } set { createWithKey = value; } }
        public Nullable<bool> createNewAddress;
        public bool CreateNewAddress { get { return createNewAddress.HasValue && createNewAddress.Value; } set { createNewAddress = value; } }
        public Nullable<bool> ignoreDefault;
        public bool IgnoreDefault { get { return ignoreDefault.HasValue && ignoreDefault.Value; } set { ignoreDefault = value; } }

        /// <summary>
        /// The entity identifier comes from the transformer's schema code, so it follows whatever
        /// schema the transformer holds.
        /// </summary>
        public AbEntrySaveOperation(TJson.MxEntityTransformer<AbEntrySchema, AbEntry> transformer, AbEntry obj)
            : base(transformer.Schema.Code.ID, transformer, obj, null)
        {
        }

        protected override bool BuildJsonOptions(ref JObject jopt)
        {
            bool updated = base.BuildJsonOptions(ref jopt);
            // Each flag is added only if it was set; for example, setting only IgnoreDefault to
            // false adds just an IgnoreDefault entry of false and marks the options as updated.
            if (this.createWithKey.HasValue || this.createNewAddress.HasValue || this.ignoreDefault.HasValue)
            {
                if (object.ReferenceEquals(jopt, null)) { jopt = new JObject(); }
                if (this.createWithKey.HasValue) { jopt.Add("CreateWithProvidedKey", Json.ToBoolean(this.CreateWithKey)); }
                if (this.createNewAddress.HasValue) { jopt.Add("CreateNewAddress", Json.ToBoolean(this.CreateNewAddress)); }
                if (this.ignoreDefault.HasValue) { jopt.Add("IgnoreDefault", Json.ToBoolean(this.IgnoreDefault)); }
                updated = true;
            }
            return updated;
        }
    }
}
