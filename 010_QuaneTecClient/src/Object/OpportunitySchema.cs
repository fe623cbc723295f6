/*
 * Builds the property schemas of an opportunity entry from schema entries, choosing the concrete
 * schema class by property code or type name. AddProperty(SchemaEntry) branches on the
 * environment's compatibility level: MAGNOLIA or above goes to the base class, and below that
 * AddProperty_L2P8 is used. AddProperty_L2P8 sorts entries by their appliesTo list into nested
 * AbEntry, Contact and SalesTeam schemas, creating each one the first time it is needed. The
 * three-argument override maps type names to schema classes, and CreateDefaultProperty supplies
 * the Key property on request.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace QuaneTec.Client.Object {
    public class OpportunitySchema : MxEntrySchema {
        /// <summary>
        /// Set to false by the shown constructor and writable only from subclasses; when true, the
        /// key property creates OpportunityDefaultKey objects instead of OpportunityKey.
        /// </summary>
        public bool DefaultEntry { get; protected set; }
        public OpportunitySchema(MxEnvironment env, FieldCode code)
            : base(env, code) {
            this.DefaultEntry = false;
        }

        public override MxObject CreateObject() {
            return new Opportunity(this);
        }

        public override bool AddProperty(SchemaEntry o) {
            if(Environment.CompatibilityLevel >= CompatibilityLevel.MAGNOLIA)
                return base.AddProperty(o);
            else
                return this.AddProperty_L2P8(o);
        }

        protected override bool AddProperty(string type, string scode, SchemaEntry o) {
            bool ret = true;
            // The code is tested before the type, so a property coded "key" in any letter case
            // always becomes an entity key, whatever type it declares.
            if (MX.CaselessSysEqual(scode, @"key")) {
                if (this.DefaultEntry) {
                    // Each entity key schema gets a factory, so the key objects it creates are of
                    // the matching key class; the FieldCode nests the property under this schema's
                    // code.
                    this.AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => { return new OpportunityDefaultKey(); }, o));
                }
                else {
                    this.AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => { return new OpportunityKey() as MxEntityKey; }, o));
                }
            }
            else if (MX.CaselessSysEqual(type, @"AbEntryKey")) {
                this.AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => { return new AbEntryKey() as MxEntityKey; }, o));
            }
            else if (MX.CaselessSysEqual(type, @"AbEntryObject")) {
                this.AddProperty(scode, new AbEntrySchema(this.Environment, new FieldCode(this.Code, scode), o));
            }
            else if (MX.CaselessSysEqual(type, @"SalesTeamObject")) {
                this.AddProperty(scode, new SalesTeamSchema(this.Environment, new FieldCode(this.Code, scode), o));
            }
            else if (MX.CaselessSysEqual(type, @"SalesProcessSetupKey")) {
                // SalesProcessSetupKey and SalesProcessKey both produce SalesProcessKey objects.
                this.AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => { return new SalesProcessKey() as MxEntityKey; }, o));
            }
            else if (MX.CaselessSysEqual(type, @"SalesProcessKey")) {
                this.AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => { return new SalesProcessKey() as MxEntityKey; }, o));
            }
            else if (MX.CaselessSysEqual(type, @"SalesStageSetupKey")) {
                this.AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => { return new SalesStageSetupKey() as MxEntityKey; }, o));
            }
            else if (MX.CaselessSysEqual(type, @"SalesStageKey")) {
                this.AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => { return new SalesStageKey() as MxEntityKey; }, o));
            }
            else if (MX.CaselessSysEqual(type, @"PartnerKeys")) {
                // PartnerKeys becomes an enumeration whose item schema, coded "Item", creates one
                // AbEntryKey per element.
                this.AddProperty(scode, new MxEntityKeyEnumSchema(Environment, new FieldCode(Code, scode), new MxEntityKeySchema(Environment, new FieldCode("Item"), () => { return new AbEntryKey(); }), o));
            }
            else ret = base.AddProperty(type, scode, o);
            return ret;
        }

        private bool AddProperty_L2P8(SchemaEntry o) {
            bool ret = true;
            MxList<string> to = o.Property<MxList<string>>("appliesTo");
            // Properties meant for address-book entries or their phone, email or address parts are
            // forwarded to nested schemas and are not added to the opportunity itself.
            if(to.Items.Contains("Company") || to.Items.Contains("Individual") || to.Items.Contains("Contact") ||
                to.Items.Contains("Phone")|| to.Items.Contains("Email") || to.Items.Contains("Address"))
            {
                // Phone, Email and Address go to both nested schemas. For example, appliesTo
                // ["Email"] adds the entry to AbEntry and Contact, while ["Contact"] adds it to
                // Contact only.
                bool hasAddress = to.Items.Contains("Phone") || to.Items.Contains("Email") || to.Items.Contains("Address");
                if((to.Items.Contains("Company") || to.Items.Contains("Individual")) || hasAddress)
                {
                    // The nested schema is created only once, so later entries join the same
                    // instance.
                    if(!this.HasProperty("AbEntry"))
                    {
                        this.AddProperty("AbEntry", new AbEntrySchema(this.Environment, new FieldCode(this.Code, "AbEntry")));
                    }
                    // ret is combined with &=, so one failed nested add makes the whole call
                    // return false.
                    ret &= this.Property<AbEntrySchema>("AbEntry").AddProperty(o);
                }

                if(to.Items.Contains("Contact") || hasAddress)
                {
                    if (!this.HasProperty("Contact"))
                    {
                        this.AddProperty("Contact", new AbEntrySchema(this.Environment, new FieldCode(this.Code, "Contact")));
                    }
                    ret &= this.Property<AbEntrySchema>("Contact").AddProperty(o);
                }
            }
            else if (to.Items.Contains("SalesTeam"))
            {
                if (!this.HasProperty("SalesTeam"))
                {
                    this.AddProperty("SalesTeam", new SalesTeamSchema(this.Environment, new FieldCode(this.Code, "SalesTeam")));
                }
                ret &= this.Property<SalesTeamSchema>("SalesTeam").AddProperty(o);
            }
            else
            {
                string pcode = o.Property<MxString>("key").Value;
                string type = o.Property<MxString>("type").Value;
                FieldCode code = new FieldCode(Code, pcode);
                // Only a "key" property of type keyEx becomes an OpportunityKey; any other "key"
                // falls through to the checks below.
                if (MX.CaselessSysEqual(pcode, @"key") && MX.CaselessSysEqual(type, @"keyEx") ) {    
                    this.AddProperty(pcode, new MxEntityKeySchema(this.Environment, code, () => { return new OpportunityKey() as MxEntityKey; }));
                }
                else if (MX.CaselessSysEqual(pcode, @"abentry")) {
                    // abentry, contact and salesteam are matched by code and get nested schemas
                    // built without the entry o.
                    this.AddProperty(pcode, new AbEntrySchema(this.Environment, code));
                }
                else if (MX.CaselessSysEqual(pcode, @"contact")) {
                    this.AddProperty(pcode, new AbEntrySchema(this.Environment, code));
                } else if(MX.CaselessSysEqual(pcode,@"salesteam")) {
                    this.AddProperty(pcode, new SalesTeamSchema(this.Environment, code));
                }
                else if (MX.CaselessSysEqual(type, @"SalesProcessSetupKey")) {
                    this.AddProperty(pcode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, pcode), () => { return new SalesProcessKey() as MxEntityKey; }));
                }
                else if (MX.CaselessSysEqual(type, @"SalesProcessKey")) {
                    this.AddProperty(pcode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, pcode), () => { return new SalesProcessKey() as MxEntityKey; }));
                }
                else if (MX.CaselessSysEqual(type, @"SalesStageSetupKey")) {
                    this.AddProperty(pcode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, pcode), () => { return new SalesStageSetupKey() as MxEntityKey; }));
                }
                else if (MX.CaselessSysEqual(type, @"CurrentSalesStageKey")) {
                    this.AddProperty(pcode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, pcode), () => { return new SalesStageKey() as MxEntityKey; }));
                }
                else ret = base.AddProperty(o);
            }
            return ret;
        }

        /// <summary>
        /// Only "key", in any letter case, is handled; any other code returns false. The property
        /// is added as "Key", with its FieldCode x supplied by AddProperty.
        /// </summary>
        protected override bool CreateDefaultProperty(string scode) {
            if(!MX.CaselessSysEqual("key", scode)) return false;
            this.AddProperty("Key", x => new MxEntityKeySchema(this.Environment,x, () => { return new OpportunityKey(); }));
            return true;
        }
    }
}
