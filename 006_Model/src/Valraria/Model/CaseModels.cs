/*
 * Defines model schemas and values for case records and calendar legends. Case schemas turn stored
 * codes into display text, either from a lookup built once at construction or from a fixed switch.
 * Case keys move between a bare user id and a wrapped id form, using a prefix and a suffix from
 * the string table. The legend schemas register their child properties in AddProperty, build their
 * values through CreateObject<T> and check them through Validate and then DoValidate. The legend
 * values resolve each property through their schema and assemble their text in ToString.
 */
using System;
using System.Collections.Generic;
using Valraria.Model.Access;

namespace Valraria.Model
{
    public class CaseRefStringSchema : RefStringSchema
    {
        /// <summary>
        /// Maps the string form of each related definition's CodeId to that definition's Name; it
        /// is filled only in the constructor and only read afterwards. The initial capacity of 32
        /// is just a starting size.
        /// </summary>
        Dictionary<string, string> codeNames = new Dictionary<string, string>(32);
        /// <summary>
        /// Reads the definitions matching def.TypeId and records one entry per CodeId;
        /// Dictionary.Add throws ArgumentException if two of them share a CodeId.
        /// </summary>
        public CaseRefStringSchema(IAccessContext ctx, FieldCode code, UdfDefinitionRecord def)
            : base(ctx, code)
        {
            Name = def.Name;
            HasOption = true;
            // Setup local mapping
            foreach (UdfDefinitionRecord d in ctx.UdfDefinitionAccess.ReadItemsById(32, def.TypeId))
                codeNames.Add(d.CodeId.ToString(), d.Name);
        }
        /// <summary>
        /// Returns the mapped name only when the value is present and its text is a key that the
        /// constructor recorded; an absent or unknown code gives an empty string, never null. For
        /// example, if a definition with CodeId 5 named "Open" was read, the value "5" returns
        /// "Open" and "7" returns "".
        /// </summary>
        public override string GetDisplayValue(IStringValue o)
        {
            if (ModelHelpers.HasValue(o))
            {
                string dvalue;
                if (codeNames.TryGetValue(o.Value, out dvalue)) return dvalue;
            }
            return "";
        }
    }

    public class CasePrioritySchema : RefIntegerSchema
    {
        /// <summary>
        /// The integer value is cast straight to this enum in GetDisplayValue, so only these three
        /// numeric values have display text.
        /// </summary>
        public enum Priority
        {
            Low = 57900,
            Medium = 57901,
            High = 57902,
        }

        public CasePrioritySchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            HasOption = true;
        }

        /// <summary>
        /// Any integer other than the three enum values, including 0, falls through the switch and
        /// returns null rather than an empty string.
        /// </summary>
        public override string GetDisplayValue(int value)
        {
            switch ((Priority)value)
            {
                case Priority.Low: return StringTable.GetString(30591);
                case Priority.Medium: return StringTable.GetString(30587);
                case Priority.High: return StringTable.GetString(30466);
            }
            return null;
        }
    }

    public class CaseSeveritySchema : RefIntegerSchema
    {
        /// <summary>
        /// Uses the same three numeric values as CasePrioritySchema.Priority, and GetDisplayValue
        /// maps them to the same string-table entries.
        /// </summary>
        public enum Severity
        {
            Low = 57900,
            Medium = 57901,
            High = 57902,
        }

        public CaseSeveritySchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            HasOption = true;
        }

        public override string GetDisplayValue(int value)
        {
            switch ((Severity)value)
            {
                case Severity.Low: return StringTable.GetString(30591);
                case Severity.Medium: return StringTable.GetString(30587);
                case Severity.High: return StringTable.GetString(30466);
            }
            // Values outside the enum return null, as in CasePrioritySchema.
            return null;
        }

    }

    /// <summary>
    /// Every constructor and Clear set EntityType to CustomerService, so a CaseKey never holds
    /// another entity type after construction or clearing.
    /// </summary>
    public class CaseKey : MxEntityKeyBase
    {
        public CaseKey() : base(StringTable.GetString(30479))
        {
            EntityType = EntityType.CustomerService;
        }
        public CaseKey(MxFieldSchema schema) : base(schema, StringTable.GetString(30479))
        {
            EntityType = EntityType.CustomerService;
        }
        public CaseKey(string id, int number) : base(StringTable.GetString(30479))
        {
            EntityType = EntityType.CustomerService;
            // Assign reports failure through its return value; this constructor turns that failure
            // into an InvalidProgramException, so callers cannot get a half-assigned key from it.
            if (!Assign(id, number)) throw new InvalidProgramException();
        }

        public const string ObjectName = "CSCase";

        public override void Clear()
        {
            base.Clear();
            // The type is set again after base.Clear, so a cleared key still identifies the
            // customer-service entity.
            EntityType = EntityType.CustomerService;
        }
    }

    /// <summary>
    /// Keeps two forms of the same key: Uid is the bare user id, and Id is that user id wrapped in
    /// a string-table prefix and suffix (see UserId2Id and Id2UserId). The single exception is the
    /// current-user token, which is stored unchanged in both.
    /// </summary>
    public class CaseDefaultKey : CaseKey
    {
        const string KCaseDefEntrySepA = "@";
        const string KCaseDefEntryPfx = ".CS";
        internal CaseDefaultKey() { }
        public CaseDefaultKey(KeySchema schema) : base(schema) { }

        public string Uid { get { return userId; } protected set { userId = value; } }
        private string userId;

        public override string DisplayValue
        {
            get
            {
                // A key with a value and a schema is shown through the schema's access context,
                // using the bare Uid rather than the wrapped Id.
                if (HasValue && Schema != null) return Schema.AContext.Uid2DisplayValue(Uid);
                return base.DisplayValue;
            }
        }

        /// <summary>
        /// Accepts either the current-user token or an encoded string of exactly three tokens. The
        /// first token must equal the case key name, the second must carry the wrapping prefix and
        /// suffix, and the third must be an integer. Any exception, such as Convert.ToInt32 failing
        /// on a non-numeric third token, is caught and reported as false.
        /// </summary>
        public override bool TryParse(string value)
        {
            try
            {
                if (!UidKey.CurrentUser.Equals(value))
                {
                    string[] parts;
                    if (!MxKey.TryDecodeTokens(out parts, value)) return false;
                    if (parts.Length != 3) return false;
                    if (!MxKey.FirstKeyEquals(parts, StringTable.GetString(30479))) return false;
                    if (!ModelHelpers.SysString.StartWith(parts[1], StringTable.GetString(30486)) || !ModelHelpers.SysString.EndWith(parts[1], StringTable.GetString(30480)))
                        return false;
                    // Value and Id are set before the number is converted, so a failing conversion
                    // returns false after these two fields have already changed.
                    Value = value;
                    Id = parts[1]; 
                    Number = Convert.ToInt32(parts[2]);
                    Uid = Id2UserId(Id);
                }
                else
                {   // User ID (user logged into the Valraria Application)
                    // The current-user token fills Uid, Id and Value with the same text and sets
                    // Number to 0.
                    Uid = value;
                    Id = value;
                    Number = 0;
                    Value = value;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handles three cases of id: the current-user token is stored unchanged, an
        /// already-wrapped id is unwrapped to get Uid, and anything else is taken as a bare uid and
        /// wrapped. Only a null or empty id, or a wrapped id whose middle part is empty or lacks
        /// the suffix, returns false.
        /// </summary>
        public override bool Assign(string id, int number)
        {
            if (!string.IsNullOrEmpty(id))
            {
                if (UidKey.CurrentUser.Equals(id)) { Uid = id; Id = id; Number = number; Value = id; return true; } // User UID
                if (ModelHelpers.SysString.StartWith(id, StringTable.GetString(30486)))
                {
                    var uid = Id2UserId(id);
                    // Id2UserId returns null when the suffix is missing or nothing lies between
                    // the prefix and the suffix, so such ids are rejected here.
                    if (uid == null) return false;
                    Uid = uid;
                    Id = id;
                    Number = number;
                    Value = MxKey.JoinEncoded(new object[] { StringTable.GetString(30479), Id, number });
                    return true;
                }

                // UID passed as ID

                Uid = id; Id = UserId2Id(id); Number = number;
                Value = MxKey.JoinEncoded(new object[] { StringTable.GetString(30479), Id, number });
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unwraps the stored Id on every call; for the current-user token, which lacks the prefix,
        /// this follows Id2UserId's prefix check.
        /// </summary>
        public override string GetDefaultEntryUid()
        {
            return Id2UserId(Id);
        }

        /// <summary>
        /// Inverse of Id2UserId: with prefix P and suffix S, "abc" becomes P + "abc" + S. A null or
        /// empty uid gives null.
        /// </summary>
        public static string UserId2Id(string uid)
        {
            if (string.IsNullOrEmpty(uid)) return null;
            return StringTable.GetString(30486) + uid + StringTable.GetString(30480);
        }

        public static string Id2UserId(string value)
        {
            if (!(ModelHelpers.SysString.StartWith(value, StringTable.GetString(30486)))) return null;
            if (!(ModelHelpers.SysString.EndWith(value, StringTable.GetString(30480)))) return null;
            // The length taken is the total length minus both marker lengths. For example, with a
            // 2-character prefix, a 1-character suffix and a 7-character value, the uid is the 4
            // characters starting at index 2.
            string uid = value.Substring(StringTable.GetString(30486).Length, value.Length -
                          StringTable.GetString(30480).Length - StringTable.GetString(30486).Length);
            if (string.IsNullOrEmpty(uid)) return null;
            return uid;
        }

        public override string ToString()
        {
            // Shows the wrapped Id, not the bare Uid, when the key has a value.
            return HasValue ? Id : StringTable.GetString(31506);
        }
    }

    /// <summary>
    /// Marks the schema as the default-entry variant and as internal; everything else comes from
    /// AbEntrySchema with ClientType.AbEntry.
    /// </summary>
    public class AbEntryDefaultSchema : AbEntrySchema
    {
        public override string ValrariaType { get { return StringTable.GetString(30492); } }
        public AbEntryDefaultSchema(IAccessContext ctx, FieldCode code) : 
            base(ctx, code, ClientType.AbEntry) { DefaultEntry = true; Internal = true; }
    }

    #region [Calendar] [Legend] [Schema-Location] 

    /// <summary>
    /// Describes a legend entry built around a location key, with further child properties. Values
    /// are created with this schema as their owner and resolve their properties through it.
    /// </summary>
    public class CalendarLegendLocationSchema : MxMultiValueSchema
    {
        public static readonly VersionInfo Version_Current = new VersionInfo(0, 1);

        public override string ValrariaType { get { return StringTable.GetString(30505); } }
        public EntityType EntityType { get { return entityType; } protected set { entityType = value; } }
        private EntityType entityType;

        /// <summary>
        /// Returns null for a null entry, an empty string when the display property has no value,
        /// and otherwise that property's string.
        /// </summary>
        public string GetDisplayValue(CalendarLegendLocation o)
        {
            if (o == null) return null;
            if (o.HasPropertyValue(StringTable.GetString(16875))) return o.Property<IStringValue>(StringTable.GetString(16875)).Value;
            return "";
        }

        protected IAccessContext Context;

        /// <summary>
        /// The two constructors differ only in EntityType; this one leaves it Unknown.
        /// </summary>
        public CalendarLegendLocationSchema(IAccessContext ctx, FieldCode code) 
            : base(ctx, StringTable.GetString(16533), code) { Context = ctx; HasOption = true; EntityType = EntityType.Unknown; 
            Version = Version_Current;
        }

        public CalendarLegendLocationSchema(IAccessContext ctx, FieldCode code, EntityType et) 
            : base(ctx, StringTable.GetString(16533), code) { Context = ctx; HasOption = true; EntityType = et; 
            Version = Version_Current;
        }

        /// <summary>
        /// An entry counts as valid only when its key property has a value; the other properties
        /// are not consulted.
        /// </summary>
        public bool IsValid(ICalendarLegendLocation e)
        {
            if ( e.HasPropertyValue(StringTable.GetString(16533))) return true;

            return false;
        }

        /// <summary>
        /// Returns an empty array, so no default query operators are offered for this multi-value
        /// field.
        /// </summary>
        public override string[] GetDefaultOperators() { return new string[] { }; }

        /// <summary>
        /// Registers the child schemas under field codes relative to this schema's Code. The key
        /// property builds LocationKey values. The last two string properties are not assignable,
        /// and the display property also gets an empty Queryable list.
        /// </summary>
        protected override void AddProperty(string propertyName, bool includeLabels = false)
        {
            Add(new FieldCode(Code, StringTable.GetString(16533)), code => new UidKeySchema(StringTable.GetString(30426), AContext, code, keySchema => new LocationKey(keySchema)), propertyName);
            
            Add(new FieldCode(Code, StringTable.GetString(30400)), code => new BooleanSchema(AContext, code, StringTable.GetString(30400)), propertyName);
            
            Add(new FieldCode(Code, StringTable.GetString(30408)), code => new StringSchema(AContext, code, StringTable.GetString(30408)), propertyName);

            Add(new FieldCode(Code, StringTable.GetString(30422)), code => new StringSchema(AContext, code, StringTable.GetString(30422)) { Assignable = false }, propertyName);
            
            // Readonly display property
            Add(new FieldCode(Code, StringTable.GetString(16462)), code => new StringSchema(AContext, code) { Assignable = false, Queryable = new string[] { } }, propertyName);
        }
        /// <summary>
        /// Only CalendarLegendLocation values (or subclasses) reach DoValidate; null or any other
        /// type fails without setting msg.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null || !typeof(CalendarLegendLocation).IsAssignableFrom(v.GetType())) return false;
            var o = (CalendarLegendLocation)v;
            return DoValidate(o, ref msg);
        }
        /// <summary>
        /// Returns a new value only when T can hold a CalendarLegendLocation, for example IValue or
        /// the class itself; otherwise it returns null.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(CalendarLegendLocation))) return new CalendarLegendLocation(this) as T;
            return null;
        }
    }
    public class CalendarLegendLocation : MxMultiValue, ICalendarLegendLocation
    {
        public CalendarLegendLocationSchema Schema { get; protected set; }

        public CalendarLegendLocation(CalendarLegendLocationSchema schema) { Schema = schema; }

        /// <summary>Names of the visibility and colour properties, as the legend bindings name them (nameof).</summary>
        public const string Visible = nameof(Visible);
        public const string Color = nameof(Color);

        public override string DisplayValue { get { return Schema.GetDisplayValue(this); } }
        /// <summary>
        /// When the caller passes no schema, the property schema is looked up by its short code; an
        /// unknown code yields null instead of a property.
        /// </summary>
        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            if (fsch == null) fsch = Schema[scode];
            return fsch == null ? null : fsch.CreateObject<IValue>();
        }
        /// <summary>
        /// The incoming code is first made relative to this schema's code ID, then the short
        /// property code is split off it and returned.
        /// </summary>
        protected override string ResolvePropertyCode(ref string fcode)
        {
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }

        /// <summary>
        /// Equality requires the other value to be a CalendarLegendLocation before the base
        /// comparison of properties runs.
        /// </summary>
        public override bool Equals(MxMultiValue o)
        {
            if (o == null || !typeof(CalendarLegendLocation).IsAssignableFrom(o.GetType())) return false;
            return base.Equals(o);
        }

        /// <summary>
        /// An empty value gives a fixed string, and a value with only the key set gives the key's
        /// text. Otherwise it builds an opening string, one formatted fragment per child property
        /// that has a value, and a closing string.
        /// </summary>
        public override string ToString()
        {
            string text;
            if (!HasValue) return StringTable.GetString(17741);

            if (Scope.HasOnly(this, new string[] { StringTable.GetString(16533) }))
                return this.Property<IStringValue>(StringTable.GetString(16533)).Value;

            bool negated = false;
            text = StringTable.GetString(30446);
            // The bool each ExecuteIfPropertyHasValue call returns is stored in negated and read
            // by the next fragment's format, which picks either a string-table entry or an empty
            // string.
            negated = this.ExecuteIfPropertyHasValue<IBooleanValue>(StringTable.GetString(30400),
                    pv => text += string.Format(StringTable.GetString(30442), negated ? StringTable.GetString(30457) : "", pv.Value));
            negated = this.ExecuteIfPropertyHasValue<IStringValue>(StringTable.GetString(30408),
                    pv => text += string.Format(StringTable.GetString(30340), negated ? StringTable.GetString(30457) : "", pv.Value));
            negated = this.ExecuteIfPropertyHasValue<IStringValue>(StringTable.GetString(30422),
                    pv => text += string.Format(StringTable.GetString(30345), negated ? StringTable.GetString(30457) : "", pv.Value));

            return text + StringTable.GetString(30440);
        }
    }

    #endregion

    /// <summary>
    /// A multi-select list of legend locations whose element schema is Item, created under a child
    /// field code and marked internal.
    /// </summary>
    public class CalendarLegendLocationEnumSchema : MxEnum2Schema<CalendarLegendLocationSchema>
    {
        public CalendarLegendLocationEnumSchema(IAccessContext ctx, FieldCode code) : base(StringTable.GetString(30372), ctx, code)
        {
            Item = new CalendarLegendLocationSchema(ctx, new FieldCode(code, StringTable.GetString(30915)))
            { Name = StringTable.GetString(30505), Internal = true };
            SingleSelect = false;
            HasOption = false;
        }
        /// <summary>
        /// The list type is checked first. When T can hold both types, as with IValue, the call
        /// returns the list; only a T that matches just the element type gets a single entry bound
        /// to Item.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(CalendarLegendLocationEnumField))) return new CalendarLegendLocationEnumField(this) as T;
            if (typeof(T).IsAssignableFrom(typeof(CalendarLegendLocation))) return new CalendarLegendLocation(Item) as T;

            return null;
        }
        /// <summary>
        /// Each non-null element is validated by its own schema, and the first failure stops the
        /// loop with msg as that schema left it. An empty list is valid.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null || !typeof(CalendarLegendLocationEnumField).IsAssignableFrom(v.GetType()))
                return false;
            foreach (CalendarLegendLocation i in (CalendarLegendLocationEnumField)v)
            {
                if (i == null) continue;
                if (!i.Schema.Validate(i, ref msg)) return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Adds nothing to the generic list base; the schema and element types are fixed by its type
    /// arguments.
    /// </summary>
    public class CalendarLegendLocationEnumField : MxEnum2List<CalendarLegendLocationEnumSchema, CalendarLegendLocationSchema, CalendarLegendLocation>
    {

        public CalendarLegendLocationEnumField(CalendarLegendLocationEnumSchema schema) : base(schema) { }
    }

    /// <summary>
    /// Follows the same pattern as CalendarLegendLocationSchema, but the key builds UserKey values
    /// and there is an extra non-assignable status property.
    /// </summary>
    public class CalendarLegendUserSchema : MxMultiValueSchema
    {
        public static readonly VersionInfo Version_Current = new VersionInfo(0, 1);

        public override string ValrariaType { get { return StringTable.GetString(30278); } }
        public EntityType EntityType { get { return entityType; } protected set { entityType = value; } }
        private EntityType entityType;

        public string GetDisplayValue(CalendarLegendUser o)
        {
            if (o == null) return null;
            if (o.HasPropertyValue(StringTable.GetString(16875))) return o.Property<IStringValue>(StringTable.GetString(16875)).Value;
            return "";
        }

        protected IAccessContext Context;

        /// <summary>
        /// Leaves EntityType as Unknown; the overload below sets it from et.
        /// </summary>
        public CalendarLegendUserSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, StringTable.GetString(16533), code) { Context = ctx; HasOption = true; EntityType = EntityType.Unknown; 
            Version = Version_Current;
        }

        public CalendarLegendUserSchema(IAccessContext ctx, FieldCode code, EntityType et)
            : base(ctx, StringTable.GetString(16533), code) { Context = ctx; HasOption = true; EntityType = et; 
            Version = Version_Current;
        }

        /// <summary>
        /// As with locations, only the key property decides validity.
        /// </summary>
        public bool IsValid(ICalendarLegendUser e)
        {
            if (e.HasPropertyValue(StringTable.GetString(16533))) return true;
            return false;
        }

        public override string[] GetDefaultOperators() { return new string[] { }; }

        /// <summary>
        /// Each of the six child schemas gets an empty Queryable list. The status, the string under
        /// 30422 and the display property are not assignable.
        /// </summary>
        protected override void AddProperty(string propertyName, bool includeLabels = false)
        {
            Add(new FieldCode(Code, StringTable.GetString(16533)), code => { var schema = new UidKeySchema(StringTable.GetString(30289), AContext, code, keySchema => new UserKey(keySchema)); schema.Queryable = new string[] { }; return schema; }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(30400)), code => { var schema = new BooleanSchema(AContext, code); schema.Queryable = new string[] { }; schema.Name = StringTable.GetString(30400); return schema; }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(30408)), code => { var schema = new StringSchema(AContext, code); schema.Queryable = new string[] { }; schema.Name = StringTable.GetString(30408); return schema; }, propertyName);
            
            Add(new FieldCode(Code, StringTable.GetString(32052)), code => new SecStatus2LvlSchema(AContext, code) { Queryable = new string[] { }, Assignable = false }, propertyName);

            // Readonly display property
            Add(new FieldCode(Code, StringTable.GetString(30422)), code => { var schema = new StringSchema(AContext, code); schema.Assignable = false; schema.Queryable = new string[] { }; schema.Name = StringTable.GetString(30422); return schema; }, propertyName);
            
            Add(new FieldCode(Code, StringTable.GetString(16462)), code => new StringSchema(AContext, code) { Queryable = new string[] { }, Assignable = false }, propertyName);
        }
        /// <summary>
        /// Rejects null and non-CalendarLegendUser values before DoValidate runs.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null || !typeof(CalendarLegendUser).IsAssignableFrom(v.GetType())) return false;
            var o = (CalendarLegendUser)v;
            return DoValidate(o, ref msg);
        }
        /// <summary>
        /// Returns null unless T can hold a CalendarLegendUser.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(CalendarLegendUser))) return new CalendarLegendUser(this) as T;
            return null;
        }
    }

    public class CalendarLegendUser : MxMultiValue, ICalendarLegendUser
    {
        public CalendarLegendUserSchema Schema { get; protected set; }

        public CalendarLegendUser(CalendarLegendUserSchema schema) { Schema = schema; }

        /// <summary>Names of the visibility and colour properties, as the legend bindings name them (nameof).</summary>
        public const string Visible = nameof(Visible);
        public const string Color = nameof(Color);

        public override string DisplayValue { get { return Schema.GetDisplayValue(this); } }
        /// <summary>
        /// Resolves a child property as in CalendarLegendLocation: it falls back to a lookup by
        /// short code and returns null for unknown codes.
        /// </summary>
        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            if (fsch == null) fsch = Schema[scode];
            return fsch == null ? null : fsch.CreateObject<IValue>();
        }
        protected override string ResolvePropertyCode(ref string fcode)
        {
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }

        /// <summary>
        /// Values of other MxMultiValue types never compare equal, even if their properties match.
        /// </summary>
        public override bool Equals(MxMultiValue o)
        {
            if (o == null || !typeof(CalendarLegendUser).IsAssignableFrom(o.GetType())) return false;
            return base.Equals(o);
        }

        /// <summary>
        /// Builds the same text as CalendarLegendLocation.ToString, and the status property added
        /// in the schema plays no part in it.
        /// </summary>
        public override string ToString()
        {
            string text;
            if (!HasValue) return StringTable.GetString(17741);

            if (Scope.HasOnly(this, new string[] { StringTable.GetString(16533) }))
                return this.Property<IStringValue>(StringTable.GetString(16533)).Value;

            bool negated = false;
            text = StringTable.GetString(30446);
            // negated carries the previous call's return value into the next fragment's format, in
            // the same order as for locations.
            negated = this.ExecuteIfPropertyHasValue<IBooleanValue>(StringTable.GetString(30400),
                    pv => text += string.Format(StringTable.GetString(30442), negated ? StringTable.GetString(30457) : "", pv.Value));
            negated = this.ExecuteIfPropertyHasValue<IStringValue>(StringTable.GetString(30408),
                    pv => text += string.Format(StringTable.GetString(30340), negated ? StringTable.GetString(30457) : "", pv.Value));
            negated = this.ExecuteIfPropertyHasValue<IStringValue>(StringTable.GetString(30422),
                    pv => text += string.Format(StringTable.GetString(30345), negated ? StringTable.GetString(30457) : "", pv.Value));

            return text + StringTable.GetString(30440);
        }
    }
}
