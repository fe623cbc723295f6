/*
 * Address-book entry schema marked as the default entry; its key property is registered under
 * "Key" and creates the default-entry key type.
 */
using System;

namespace QuaneTec.Client.Object
{
    public class AbEntryDefaultSchema : AbEntrySchema
    {
        public AbEntryDefaultSchema(MxEnvironment env, FieldCode code) : base(env, code)
        {
            DefaultEntry = true;
        }
       
        protected override bool CreateDefaultProperty(string scode)
        {
            // Either "Key" or "DefaultEntryKey", compared without case, is stored as "Key"; any
            // other code returns false.
            if (!MX.CaselessSysEqual("Key", scode) &&
                !MX.CaselessSysEqual("DefaultEntryKey", scode)) return false;
            AddProperty("Key", x => new MxEntityKeySchema(Environment, x, () => { return new AbEntryDefaultKey(); }));
            return true;
        }

       
    }
}
