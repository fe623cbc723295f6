/*
 * Schemas describing an appointment and the objects nested in it, each with a CreateObject that
 * builds the matching entity. AddProperty(SchemaEntry) picks a path by
 * Environment.CompatibilityLevel: L2P9 and later go to the base class, and older levels go to a
 * local AddProperty_L2P8 that special-cases only a few codes. The protected AddProperty(type,
 * scode, o) maps named codes to nested schemas. Users, AbEntries, Leads and Resources become enum
 * schemas over an item schema, while Location and RecurringPattern become single child schemas.
 * CreateDefaultProperty registers a built-in property, mostly "Key", when asked for a code the
 * schema knows.
 */
using System;

namespace QuaneTec.Client.Object
{
    /// <summary>
    /// Root schema of an appointment; its key property produces AppointmentKey instances.
    /// </summary>
    public class AppointmentSchema : MxEntrySchema
    {
        public AppointmentSchema(MxEnvironment env, FieldCode code) : base(env, code)
        {
        }

        #region Create Object and Property

        public override MxObject CreateObject()
        {
            return new Appointment(this);
        }

        /// <summary>
        /// The level is read on every call, so changing Environment.CompatibilityLevel between
        /// calls sends later properties down the other path.
        /// </summary>
        public override bool AddProperty(SchemaEntry o)
        {
            if (Environment.CompatibilityLevel >= Compatibility.L2P9)
                return base.AddProperty(o);
            else
                return AddProperty_L2P8(o);
        }
        

        /// <summary>
        /// Codes compare without case. A matched branch returns true without checking the inner
        /// AddProperty result. Unmatched codes fall through to the base, whose result is returned.
        /// </summary>
        protected override bool AddProperty(string type, string scode, SchemaEntry o)
        {
            // For non-primitive type, we can disaptch down the stream.
            Boolean re = true;
            if (MX.CaselessSysEqual(scode, "Key"))
                AddProperty(scode, new MxEntityKeySchema(Environment, new FieldCode(Code, scode), () => { return new AppointmentKey(); }, o));
            else if (MX.CaselessSysEqual(scode, "Users"))
            {
                // The collection code c nests scode under this schema's code, and the item
                // schema's code nests "Item" under c; AbEntries, Leads and Resources use the same
                // two levels.
                FieldCode c = new FieldCode(Code, scode);
                AddProperty(scode, new ApptUserEnumSchema(Environment, c, new ApptUserSchema(Environment, new FieldCode(c, "Item"), o)));
            }
            else if (MX.CaselessSysEqual(scode, "AbEntries"))
            {
                FieldCode c = new FieldCode(Code, scode);
                AddProperty(scode, new AbEntryEnumSchema(Environment, c, new AbEntrySchema(Environment, new FieldCode(c, "Item"), o)));
            }
            else if (MX.CaselessSysEqual(scode, "Leads"))
            {
                FieldCode c = new FieldCode(Code, scode);
                // Unlike the other collections, the Lead item schema is built without the schema
                // entry o.
                AddProperty(scode, new LeadEnumSchema(Environment, c, new LeadSchema(Environment, new FieldCode(c, "Item"))));
            }
            else if (MX.CaselessSysEqual(scode, "Location"))
            {
                FieldCode c = new FieldCode(Code, scode);
                // Location and RecurringPattern are single objects, so each gets one child schema
                // at c with no Item level.
                AddProperty(scode, new ApptLocationSchema(Environment, c, o));
            }
            else if (MX.CaselessSysEqual(scode, "Resources"))
            {
                FieldCode c = new FieldCode(Code, scode);
                AddProperty(scode, new ResourceEnumSchema(Environment, c, new ResourceSchema(Environment, new FieldCode(c, "Item"), o)));
            }
            else if (MX.CaselessSysEqual(scode, "RecurringPattern"))
            {
                FieldCode c = new FieldCode(Code, scode);
                AddProperty(scode, new RecurringPatternSchema(Environment, c, o));
            }
            else
                re = base.AddProperty(type, scode, o);
            return re;
        }

        /// <summary>
        /// The pre-L2P9 path reads the entry's "key" and "type" strings. Only a property named
        /// "key" gets an AppointmentKey factory here; nested codes such as Users go to the base
        /// handling.
        /// </summary>
        bool AddProperty_L2P8(SchemaEntry o)
        {
            Boolean re = true;
            String s = o.Property<MxString>("key").Value;
            String t = o.Property<MxString>("type").Value;
            FieldCode c = new FieldCode(Code, s);

            if (MX.CaselessSysEqual(s, "key")) AddProperty(s, new MxEntityKeySchema(Environment, c, () => { return new AppointmentKey(); }));
            else re = base.AddProperty(o);
            return re;
        }


        /// <summary>
        /// Only "key" is a known default here. It is registered as "Key" with a factory that turns
        /// the supplied field code x into a key schema creating AppointmentKey; any other code
        /// returns false.
        /// </summary>
        protected override bool CreateDefaultProperty(string scode)
        {
            if (!MX.CaselessSysEqual("key", scode)) return false;
            AddProperty("Key", x => new MxEntityKeySchema(Environment, x, () => { return new AppointmentKey(); }));
            return true;
        }

        #endregion

    }

    /// <summary>
    /// Collection schema for appointment users; the item schema passed in describes each ApptUser.
    /// </summary>
    public class ApptUserEnumSchema : MxEnumSchema<ApptUserSchema, ApptUser>
    {

        public ApptUserEnumSchema(MxEnvironment env, FieldCode code, ApptUserSchema sitem) : base(env, code, sitem)
        {
        }

        public ApptUserEnumSchema(MxEnvironment env, FieldCode code, ApptUserSchema sitem, SchemaEntry o) : base(env, code, sitem, o)
        {
        }

        public override MxObject CreateObject()
        {
            return new ApptUserEnum(this);
        }
    }

    /// <summary>
    /// Schema of one appointment user; its Alarm and Reminder codes become their own child schemas.
    /// </summary>
    public class ApptUserSchema : MxEntrySchema
    {

        public ApptUserSchema(MxEnvironment env, FieldCode code) : base(env, code)
        {
        }

        public ApptUserSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o)
        {
        }

        #region Create Object and Property

        public override MxObject CreateObject()
        {
            return new ApptUser(this);
        }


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
            // Both Alarm and Reminder are mapped here. The L2P8 path below maps only Alarm, so on
            // older levels a Reminder property goes to the base handling.
            if (MX.CaselessSysEqual(scode, "Alarm"))
                AddProperty(scode, new AlarmSchema(Environment, new FieldCode(Code, scode), o));
            else if (MX.CaselessSysEqual(scode, "Reminder"))
                AddProperty(scode, new ReminderSchema(Environment, new FieldCode(Code, scode), o));
            else
                re = base.AddProperty(type, scode, o);
            return re;
        }

        bool AddProperty_L2P8(SchemaEntry o)
        {
            Boolean re = true;
            String s = o.Property<MxString>("key").Value;
            String t = o.Property<MxString>("type").Value;
            FieldCode c = new FieldCode(Code, s);

            if (MX.CaselessSysEqual(s, "Alarm")) AddProperty(s, new AlarmSchema(Environment, c, o));
            else re = base.AddProperty(o);
            return re;
        }

        /// <summary>
        /// Users get a uid key schema (MxUidKeySchema) rather than the entity key factory the other
        /// schemas here use.
        /// </summary>
        protected override bool CreateDefaultProperty(string scode)
        {
            if (!MX.CaselessSysEqual("key", scode)) return false;
            AddProperty("Key", x => new MxUidKeySchema(Environment, x));
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Alarm schema; it adds no nested codes of its own and supplies a default date-time "Lead"
    /// property.
    /// </summary>
    public class AlarmSchema : MxEntrySchema
    {
        public AlarmSchema(MxEnvironment env, FieldCode code) : base(env, code)
        {
        }

        public AlarmSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o)
        {
        }

        #region Create Object and Property

        public override MxObject CreateObject()
        {
            return new Alarm(this);
        }

        public override bool AddProperty(SchemaEntry o)
        {
            if (Environment.CompatibilityLevel >= Compatibility.L2P9)
                return base.AddProperty(o);
            else
                return AddProperty_L2P8(o);
        }

        protected override bool AddProperty(string type, string scode, SchemaEntry o)
        {
            return base.AddProperty(type, scode, o);
        }

        /// <summary>
        /// Reads the key and type and builds a code like the other L2P8 methods, then defers every
        /// property to the base.
        /// </summary>
        bool AddProperty_L2P8(SchemaEntry o)
        {
            Boolean re = true;
            String s = o.Property<MxString>("key").Value;
            String t = o.Property<MxString>("type").Value;
            FieldCode c = new FieldCode(Code, s);

            re = base.AddProperty(o);
            return re;
        }

        /// <summary>
        /// "Lead", compared without case, is the only default, and it becomes a date-time property.
        /// </summary>
        protected override bool CreateDefaultProperty(string scode)
        {
            if (!MX.CaselessSysEqual("Lead", scode)) return false;
            AddProperty("Lead", x => new MxDateTimeSchema(Environment, x));
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Reminder schema with the same default "Lead" date-time property as AlarmSchema. It does not
    /// override AddProperty(SchemaEntry), so compatibility routing is left to the base.
    /// </summary>
    public class ReminderSchema : MxEntrySchema
    {
        public ReminderSchema(MxEnvironment env, FieldCode code) : base(env, code)
        {
        }

        public ReminderSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o)
        {
        }

        #region Create Object and Property

        public override MxObject CreateObject()
        {
            return new Reminder(this);
        }

        protected override bool AddProperty(string type, string scode, SchemaEntry o)
        {
            return base.AddProperty(type, scode, o);
        }

        bool AddProperty_L2P8(SchemaEntry o)
        {
            Boolean re = true;
            String s = o.Property<MxString>("key").Value;
            String t = o.Property<MxString>("type").Value;
            FieldCode c = new FieldCode(Code, s);

            re = base.AddProperty(o);
            return re;
        }

        protected override bool CreateDefaultProperty(string scode)
        {
            if (!MX.CaselessSysEqual("Lead", scode)) return false;
            AddProperty("Lead", x => new MxDateTimeSchema(Environment, x));
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Collection schemas for address-book entries and leads; CreateObject returns the matching
    /// enum wrapper.
    /// </summary>
    public class AbEntryEnumSchema : MxEnumSchema<AbEntrySchema, AbEntry>
    {
        public AbEntryEnumSchema(MxEnvironment env, FieldCode code, AbEntrySchema sitem) : base(env, code, sitem) { }

        public AbEntryEnumSchema(MxEnvironment env, FieldCode code, AbEntrySchema sitem, SchemaEntry o) : base(env, code, sitem, o) { }

        public override MxObject CreateObject()
        {
            return new AbEntryEnum(this);
        }
    }

    public class LeadEnumSchema : MxEnumSchema<LeadSchema, Lead>
    {
        public LeadEnumSchema(MxEnvironment env, FieldCode code, LeadSchema sitem) : base(env, code, sitem) { }

        public LeadEnumSchema(MxEnvironment env, FieldCode code, LeadSchema sitem, SchemaEntry o) : base(env, code, sitem, o) { }

        public override MxObject CreateObject()
        {
            return new LeadEnum(this);
        }
    }

    /// <summary>
    /// Schema of an appointment's location. Its key property produces ApptLocationKey instances on
    /// both compatibility paths and as the default.
    /// </summary>
    public class ApptLocationSchema : MxEntrySchema
    {

        public ApptLocationSchema(MxEnvironment env, FieldCode code) : base(env, code)
        {
        }

        public ApptLocationSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o)
        {
        }

        #region Create Object and Property

        public override MxObject CreateObject()
        {
            return new ApptLocation(this);
        }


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
            if (MX.CaselessSysEqual(scode, "Key"))
                AddProperty(scode, new MxEntityKeySchema(Environment, new FieldCode(Code, scode), () => { return new ApptLocationKey(); }, o));
            else
                re = base.AddProperty(type, scode, o);
            return re;
        }

        bool AddProperty_L2P8(SchemaEntry o)
        {
            Boolean re = true;
            String s = o.Property<MxString>("key").Value;
            String t = o.Property<MxString>("type").Value;
            FieldCode c = new FieldCode(Code, s);

            if (MX.CaselessSysEqual(s, "key")) AddProperty(s, new MxEntityKeySchema(Environment, c, () => { return new ApptLocationKey(); }));
            else re = base.AddProperty(o);
            return re;
        }

        protected override bool CreateDefaultProperty(string scode)
        {
            if (!MX.CaselessSysEqual("key", scode)) return false;
            AddProperty("Key", x => new MxEntityKeySchema(Environment, x, () => { return new ApptLocationKey(); }));
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Collection schema whose items are described by ResourceSchema.
    /// </summary>
    public class ResourceEnumSchema : MxEnumSchema<ResourceSchema, Resource>
    {
        public ResourceEnumSchema(MxEnvironment env, FieldCode code, ResourceSchema sitem) : base(env, code, sitem)
        {
        }

        public ResourceEnumSchema(MxEnvironment env, FieldCode code, ResourceSchema sitem, SchemaEntry o) : base(env, code, sitem, o)
        {
        }

        public override MxObject CreateObject()
        {
            return new ResourceEnum(this);
        }
    }

    /// <summary>
    /// Resource schema with no nested codes. The key gets a ResourceKey factory only through
    /// CreateDefaultProperty; both AddProperty paths pass it to the base.
    /// </summary>
    public class ResourceSchema : MxEntrySchema
    {
        public ResourceSchema(MxEnvironment env, FieldCode code) : base(env, code)
        {
        }

        public ResourceSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o)
        {
        }

        #region Create Object and Property

        public override MxObject CreateObject()
        {
            return new Resource(this);
        }

        public override bool AddProperty(SchemaEntry o)
        {
            if (Environment.CompatibilityLevel >= Compatibility.L2P9)
                return base.AddProperty(o);
            else
                return AddProperty_L2P8(o);
        }

        protected override bool AddProperty(string type, string scode, SchemaEntry o)
        {
            return base.AddProperty(type, scode, o);
        }

        bool AddProperty_L2P8(SchemaEntry o)
        {
            Boolean re = true;
            String s = o.Property<MxString>("key").Value;
            String t = o.Property<MxString>("type").Value;
            FieldCode c = new FieldCode(Code, s);

            re = base.AddProperty(o);
            return re;
        }

        protected override bool CreateDefaultProperty(string scode)
        {
            if (!MX.CaselessSysEqual("key", scode)) return false;
            AddProperty("Key", x => new MxEntityKeySchema(Environment, x, () => { return new ResourceKey(); }));
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Recurring pattern schema; every property goes to the base handling.
    /// </summary>
    public class RecurringPatternSchema : MxEntrySchema
    {
        public RecurringPatternSchema(MxEnvironment env, FieldCode code) : base(env, code)
        {
        }

        public RecurringPatternSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o)
        {
        }

        #region Create Object and Property

        public override MxObject CreateObject()
        {
            return new RecurringPattern(this);
        }

        public override bool AddProperty(SchemaEntry o)
        {
            if (Environment.CompatibilityLevel >= Compatibility.L2P9)
                return base.AddProperty(o);
            else
                return AddProperty_L2P8(o);
        }
        protected override bool AddProperty(string type, string scode, SchemaEntry o)
        {
            return base.AddProperty(type, scode, o);
        }

        bool AddProperty_L2P8(SchemaEntry o)
        {
            Boolean re = true;
            String s = o.Property<MxString>("key").Value;
            String t = o.Property<MxString>("type").Value;
            FieldCode c = new FieldCode(Code, s);

            re = base.AddProperty(o);
            return re;
        }


        protected override bool CreateDefaultProperty(string scode)
        {
            if (!MX.CaselessSysEqual("key", scode)) return false;
            return true;
        }

        #endregion
    }

}
