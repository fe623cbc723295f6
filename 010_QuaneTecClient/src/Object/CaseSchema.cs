/*
 * Defines the schema for case records and decides which sub-schema or key type each declared
 * property gets. AddProperty(SchemaEntry) picks a path by Environment.CompatibilityLevel: at
 * Level209 or later the base class handles the entry, otherwise AddProperty_L2P8 routes it. Under
 * AddProperty_L2P8, entries that apply to address-book kinds go into nested "AbEntry" and
 * "Contact" sub-schemas. Those two sub-schemas are created the first time such an entry arrives.
 * CreatePropertyObject and CreateDefaultProperty then build the matching value objects and the
 * fallback "Key" property for instances made by CreateObject.
 */
namespace QuaneTec.Client.Object
{
    using System;

	public class CaseSchema : MxEntrySchema
    {
        /// <summary>
        /// Only this class or a derived one can set this; it is false after construction. It
        /// selects CaseDefaultKey over CaseKey when a "key" property is registered through the
        /// three-argument AddProperty.
        /// </summary>
        public bool DefaultEntry { get; protected set; }

        public CaseSchema(MxEnvironment env, FieldCode code) : base(env, code)
        {
            DefaultEntry = false;
        }

        public override MxObject CreateObject()
        {
            return new Case(this);
        }

        /// <summary>
        /// A level below Level209 sends the entry through AddProperty_L2P8, which reads
        /// "appliesTo", "key" and "type" from the entry.
        /// </summary>
        public override bool AddProperty(SchemaEntry o)
        {
            if (Environment.CompatibilityLevel >= MxCompatLevel.Level209)
            {
                return base.AddProperty(o);
            }

            return AddProperty_L2P8(o);
        }

        protected override bool AddProperty(string type, string scode, SchemaEntry o)
        {
            bool r = true;
            // The property name is tested before the type, so a "key" property gets a case key
            // schema whatever type it declares.
            if (MX.CaselessSysEqual(scode, "key")) 
            {
                if (DefaultEntry)
                {
                    AddProperty(scode, new MxEntityKeySchema(
                            Environment, new FieldCode(Code, scode),
                            () => new CaseDefaultKey(), o));
                }
                else
                { 
                    AddProperty(scode, new MxEntityKeySchema(
                            Environment, new FieldCode(Code, scode),
                            () => new CaseKey(), o));
                }
            }
            else if (MX.CaselessSysEqual(type, "AbEntryKey")) 
            {
                AddProperty(scode, new MxEntityKeySchema(Environment,
                        new FieldCode(Code, scode), () => new AbEntryKey(), 
                        o));
            }
            else if (MX.CaselessSysEqual(type, "AbEntryObject")) 
            {
                AddProperty(scode, new AbEntrySchema(Environment, 
                        new FieldCode(Code, scode), o));
            }
            else 
            {
                r = base.AddProperty(type, scode, o);
            }

            return r;
        }

        private bool AddProperty_L2P8(SchemaEntry o)
        {
            bool r = true;
            // Each name in appliesTo decides which nested address-book schema the entry joins. For
            // example, ["Company"] goes only into AbEntry, ["Contact"] goes only into Contact, and
            // ["Email"] goes into both.
            MxList<string> appliesto = o.Property<MxList<string>>("appliesTo");
            if (appliesto.Items.Contains("Company") || 
                appliesto.Items.Contains("Individual") || 
                appliesto.Items.Contains("Contact") || 
                appliesto.Items.Contains("Phone") || 
                appliesto.Items.Contains("Email") || 
                appliesto.Items.Contains("Address"))
            {
                // Phone, Email and Address entries count as members, so they are added to both the
                // AbEntry and the Contact sub-schemas.
                bool member = appliesto.Items.Contains("Phone") || 
                        appliesto.Items.Contains("Email") || 
                        appliesto.Items.Contains("Address");
                if (appliesto.Items.Contains("Company") || 
                    appliesto.Items.Contains("Individual") || member)
                {
                    // The sub-schema is created on first use, so later entries reuse the same
                    // nested AbEntrySchema.
                    if (!HasProperty("AbEntry")) 
                    {
                        AddProperty("AbEntry", new AbEntrySchema(Environment, new FieldCode(Code, "AbEntry")));
                    }
                    // The result is combined with &=, so r ends false if any nested AddProperty
                    // call fails.
                    r &= this.Property<AbEntrySchema>("AbEntry").AddProperty(o);
                }

                if (appliesto.Items.Contains("Contact") || member)
                {
                    if (!HasProperty("Contact")) 
                    {
                        AddProperty("Contact", new AbEntrySchema(Environment, new FieldCode(Code, "Contact")));
                    }
                    r &= this.Property<AbEntrySchema>("Contact").AddProperty(o);
                }
            }
            else
            {
                string key = o.Property<MxString>("key").Value;
                string type = o.Property<MxString>("type").Value;
                FieldCode fkey = new FieldCode(Code, key);

                // The CaseKey schema is used only when the key is named "key" and its type is
                // "keyEx". A "key" entry with another type falls through to the later branches and
                // then to the base class.
                if (MX.CaselessSysEqual(key, "key") && 
                    MX.CaselessSysEqual(type, "keyEx")) 
                {
                    AddProperty(key, new MxEntityKeySchema(Environment, 
                            fkey, () => new CaseKey()));
                } 
                else if (MX.CaselessSysEqual(key, "abentry"))  
                {
                    AddProperty(key, new AbEntrySchema(Environment, fkey));
                } 
                else if (MX.CaselessSysEqual(key, "contact"))  
                {
                    AddProperty(key, new AbEntrySchema(Environment, fkey));
                }
                else 
                {
                    r = base.AddProperty(o);
                }
            }
            return r;
        }

        /// <summary>
        /// Any MxKeySchema produces a plain CaseKey. An AbEntrySchema produces an AbEntry bound to
        /// that schema. Every other schema builds its own object.
        /// </summary>
        protected override MxObject CreatePropertyObject(MxSchema sch, string fcode)
        {
            if (sch is MxKeySchema)
            {
                return new CaseKey();
            }
            else if (sch is AbEntrySchema)
            {
                return new AbEntry((AbEntrySchema)sch);
            }
            else
            {
                return sch.CreateObject();
            }
        }

        /// <summary>
        /// Only "key", in any letter case, has a default. Returning false tells the caller that no
        /// default property exists for any other name.
        /// </summary>
        protected override bool CreateDefaultProperty(string scode)
        {
            if (!MX.CaselessSysEqual("key", scode)) 
            {
                return false;
            }

            AddProperty("Key", x => new MxEntityKeySchema(Environment, 
                    x, () => new CaseKey()));

            return true;
        }
    }
}
