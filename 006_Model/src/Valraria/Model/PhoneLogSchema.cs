/*
 * Describes the phone log record type. PhoneLogSchema registers its fields in AddProperty, pairing
 * each FieldCode under this schema's Code with a factory lambda for that field's schema, and
 * PhoneLogDirectionSchema turns the direction code into display text. CreateObject returns a new
 * PhoneLogObject when T is PhoneLogObject or one of its base types or interfaces, and null for any
 * other T, such as InteractionObject. Display text is the Description value, an empty string if
 * that is unset, or null for a null object. Validate accepts only PhoneLogObject values and leaves
 * the rest of the check to DoValidate.
 */
using System;

namespace Valraria.Model
{
    public class PhoneLogSchema : MxObjectSchema
    {
        /// <summary>
        /// The constructor assigns this to Version, so every new PhoneLogSchema reports version
        /// 0.1.
        /// </summary>
        public static readonly VersionInfo CurrentVersion = new VersionInfo(0, 1);
        // Required Maco type name
        public override string ValrariaType => ModelHelpers.PhoneLog;
        // Construtors
        public PhoneLogSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Version = PhoneLogSchema.CurrentVersion;
            Entry = true;
        }
        // Required object creation methods
        public override T CreateObject<T>() => typeof(T).IsAssignableFrom(typeof(PhoneLogObject)) 
            ? new PhoneLogObject(this) as T 
            : default(T);
        // Schema display code generation
        public string GetDisplayValue(IPhoneLogObject o) => o is IPhoneLogObject 
            ? o.HasPropertyValue(ModelHelpers.Description) ? o.Property<IStringValue>(ModelHelpers.Description).Value : "" 
            : null;
        // Schema construction
        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // The key field takes its name from the string table, allows six query operators and
            // sorting, and builds each key value as a PhoneLogKey over the key schema.
            Add(new FieldCode(Code, ModelHelpers.Key), fc => new MxEntityKeySchema(StringTableLoader.GetString(31817), AContext, fc, ks => new PhoneLogKey((MxFieldSchema)ks))
            {
                AppliesTo = new string[] { StringTableLoader.GetString(16701) },
                Name = StringTableLoader.GetString(31837),
                Queryable = new string[] { StringTableLoader.GetString(18245), StringTableLoader.GetString(18241), StringTableLoader.GetString(18253),
                                           StringTableLoader.GetString(18249), StringTableLoader.GetString(18262), StringTableLoader.GetString(18270) },
                Sortable = true
            }, propertyName);
            // Four plain string fields follow, capped at 255, 255, 9215 and 255 characters. The
            // first and third may be null; the second and fourth may not.
            Add(new FieldCode(Code, StringTableLoader.GetString(31915)), fc => new StringSchema(AContext, fc)
            {
                AppliesTo = new string[] { StringTableLoader.GetString(16701) },
                Name = StringTableLoader.GetString(31915),
                Nullable = true,
                MaxLength = 255
            }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(32036)), fc => new StringSchema(AContext, fc)
            {
                AppliesTo = new string[] { StringTableLoader.GetString(16701) },
                Name = StringTableLoader.GetString(32036),
                Nullable = false,
                MaxLength = 255
            }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(31922)), fc => new StringSchema(AContext, fc)
            {
                AppliesTo = new string[] { StringTableLoader.GetString(16701) },
                Name = StringTableLoader.GetString(31922),
                Nullable = true,
                MaxLength = 9215
            }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(17688)), fc => new StringSchema(AContext, fc)
            {
                AppliesTo = new string[] { StringTableLoader.GetString(16701) },
                Name = StringTableLoader.GetString(17688),
                Nullable = false,
                MaxLength = 255
            }, propertyName);
            // Direction allows only three query operators, and its value rules and display mapping
            // come from PhoneLogDirectionSchema below.
            Add(new FieldCode(Code, ModelHelpers.Direction), fc => new PhoneLogDirectionSchema(AContext, fc)
            {
                Name = ModelHelpers.Direction,
                AppliesTo = new string[] { StringTableLoader.GetString(16701) },
                Queryable = new string[] { StringTableLoader.GetString(18245), StringTableLoader.GetString(18241), StringTableLoader.GetString(18253) }
            }, propertyName);
            // Both of the next two date-time fields accept a date and a time, but only the first
            // can be sorted on.
            Add(new FieldCode(Code, StringTableLoader.GetString(16539)), fc => new DateTimeSchema(AContext.DateTimeContext, AContext, fc)
            {
                Name = StringTableLoader.GetString(16539),
                AllowDate = 1,
                AllowTime = 1,
                Sortable = true
            }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(32044)), fc => new DateTimeSchema(AContext.DateTimeContext, AContext, fc)
            {
                Name = StringTableLoader.GetString(32044),
                AllowDate = 1,
                AllowTime = 1
            }, propertyName);
            // A non-nullable object field that cannot be assigned, limited to the seven target
            // types listed.
            Add(new FieldCode(Code, StringTableLoader.GetString(31820)), fc => new MutableObjectSchema(AContext, fc)
            {
                Name = StringTableLoader.GetString(31820),
                Nullable = false,
                Assignable = false,
                AllowedTargets = new string[] { StringTableLoader.GetString(31843), StringTableLoader.GetString(31857), StringTableLoader.GetString(31748),
                                                StringTableLoader.GetString(31766), StringTableLoader.GetString(31769), StringTableLoader.GetString(31790),
                                                StringTableLoader.GetString(31800) }
            }, propertyName);
            // Two date-time and uid pairs follow, all non-nullable and sortable, with options
            // enabled on the uid fields. In the first three, Name comes from a different string
            // entry than the field code.
            Add(new FieldCode(Code, StringTableLoader.GetString(17609)), fc => new DateTimeSchema(AContext.DateTimeContext, AContext, fc)
            {
                AppliesTo = new string[] { StringTableLoader.GetString(16701) },
                Name = StringTableLoader.GetString(31562),
                Nullable = false,
                Sortable = true
            }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(17606)), fc => new UidSchema(AContext, fc)
            {
                AppliesTo = new string[] { StringTableLoader.GetString(16701) },
                Name = StringTableLoader.GetString(31663),
                Nullable = false,
                HasOption = true,
                Sortable = true
            }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(17713)), fc => new DateTimeSchema(AContext.DateTimeContext, AContext, fc)
            {
                AppliesTo = new string[] { StringTableLoader.GetString(16701) },
                Name = StringTableLoader.GetString(31616),
                Nullable = false,
                Sortable = true
            }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(17705)), fc => new UidSchema(AContext, fc)
            {
                AppliesTo = new string[] { StringTableLoader.GetString(16701) },
                Name = StringTableLoader.GetString(17705),
                Nullable = false,
                HasOption = true,
                Sortable = true
            }, propertyName);
            // Security status and the string field after it cannot be assigned. The string field
            // also sets an empty Queryable list and no Name.
            Add(new FieldCode(Code, ModelHelpers.SecurityStatus), fc => new SecStatusSchema(AContext, fc)
            {
                Name = ModelHelpers.SecurityStatus,
                Assignable = false
            }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(16462)), fc => new StringSchema(AContext, fc)
            {
                Assignable = false,
                Queryable = new string[0]
            }, propertyName);
            // Metadata is internal, non-nullable and unassignable, and it has no resource id.
            Add(new FieldCode(Code, ModelHelpers.MetaData), fc => new MetadataSchema(AContext, fc)
            {
                Name = ModelHelpers.MetaData,
                ResourceId = null,
                Nullable = false,
                Assignable = false,
                Internal = true
            }, propertyName);
        }
        /// <summary>
        /// Any other value, including a null v, fails without msg being set.
        /// </summary>
        public override bool Validate(IValue v, ref string msg) => v != null && typeof(PhoneLogObject).IsAssignableFrom(v.GetType()) 
            ? DoValidate(v as MxMultiValue, ref msg) 
            : false;
    }
    public class PhoneLogDirectionSchema : RefStringSchema
    {
        // Constructors
        public PhoneLogDirectionSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            MaxLength = 1;
            HasOption = true;
        }
        // Display code generator
        public override string GetDisplayValue(IStringValue o) { string r = string.Empty;
            if (ModelHelpers.HasValue(o))
                switch(ModelHelpers.ToSysLower(o.Value))
                {
                    case ModelHelpers.In: r = ModelHelpers.PhoneLogDirectionIn; break;
                    case ModelHelpers.Out: r = ModelHelpers.PhoneLogDirectionOut; break;
                }
            return r;
        }
    }
}
