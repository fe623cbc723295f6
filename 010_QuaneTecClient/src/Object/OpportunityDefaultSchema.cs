/*
 * Opportunity schema marked as the default entry. A caseless "Key" or "DefaultEntryKey" request
 * registers a "Key" property that creates OpportunityDefaultKey; other codes return false.
 */
using System;

namespace QuaneTec.Client.Object
{
    public class OpportunityDefaultSchema : OpportunitySchema
    {
        public OpportunityDefaultSchema(MxEnvironment env, FieldCode code) : base(env, code)
        {
            DefaultEntry = true;
        }
        protected override bool CreateDefaultProperty(string scode)
        {
            if (!MX.CaselessSysEqual("Key", scode) && 
                !MX.CaselessSysEqual("DefaultEntryKey", scode))return false;
            AddProperty("Key", x => new MxEntityKeySchema(Environment, x, () => { return new OpportunityDefaultKey(); }));
            return true;
        }
    }
}
