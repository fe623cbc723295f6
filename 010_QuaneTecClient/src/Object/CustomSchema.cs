/*
 * Schema for independent custom-table records. It builds Custom objects and gives the "key"
 * property a CustomKey factory on the L2P9-and-later path, the older L2P8 path and the
 * default-property path. Every other code goes to the base.
 */
using System;

namespace QuaneTec.Client.Object
{
    public class CustomSchema : MxEntrySchema
    {
        public CustomSchema(MxEnvironment env, FieldCode code) : base(env, code)
        {
        }

        #region Create Object and Property

        public override MxObject CreateObject()
        {
            return new Custom(this);
        }

        /// <summary>
        /// Level L2P9 or higher uses the base routing; lower levels use AddProperty_L2P8.
        /// </summary>
        public override bool AddProperty(SchemaEntry o)
        {
            if (Environment.CompatibilityLevel >= Compatibility.L2P9)
                return base.AddProperty(o);
            else
                return AddProperty_L2P8(o);
        }

        protected override bool AddProperty(string type, string scode, SchemaEntry o)
        {
            // For non-primitive type, we can disaptch down the stream.
            Boolean re = true;
            if (MX.CaselessSysEqual(scode, "key"))
                AddProperty(scode, new MxEntityKeySchema(Environment, new FieldCode(Code, scode), () => { return new CustomKey(); }, o));
            else
                re = base.AddProperty(type, scode, o);
            return re;
        }

        /// <summary>
        /// Reads the entry's "key" and "type" strings. Only "key", in any case, is mapped here, and
        /// the entry o is not passed to the key schema.
        /// </summary>
        bool AddProperty_L2P8(SchemaEntry o)
        {
            Boolean re = true;
            String s = o.Property<MxString>("key").Value;
            String t = o.Property<MxString>("type").Value;
            FieldCode c = new FieldCode(Code, s);

            if (MX.CaselessSysEqual(s, "key")) AddProperty(s, new MxEntityKeySchema(Environment, c, () => { return new CustomKey(); }));
            else re = base.AddProperty(o);
            return re;
        }

        /// <summary>
        /// Registers the property under "Key" for a caseless "key" request; other codes return
        /// false.
        /// </summary>
        protected override bool CreateDefaultProperty(string scode)
        {
            if (!MX.CaselessSysEqual("key", scode)) return false;
            AddProperty("Key", x => new MxEntityKeySchema(Environment, x, () => { return new CustomKey(); }));
            return true;
        }

        #endregion
    }
}
