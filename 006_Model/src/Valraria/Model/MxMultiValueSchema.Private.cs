/*
 * Holds schemas for multi-valued model fields: permissions, location, reminder, resource and
 * ApptUser entries. Each class sets its version in the constructor and declares its child
 * properties in AddProperty. It does so by pairing a FieldCode nested under its own Code with a
 * lambda that builds the child schema. Validate works the same way in every class: reject null,
 * reject values whose runtime type is not the class's value type, then hand off to the base
 * DoValidate. CreateObject returns the matching value object. Location and resource schemas share
 * the same key layout and security-status rule, and three classes read a display string the same
 * way.
 */
using System.Collections.Generic;

namespace Valraria.Model
{
    public class PermissionsSchema : MxMultiValueSchema
    {
        /// <summary>
        /// Shared by every instance and assigned to Version in the constructor.
        /// </summary>
        public static VersionInfo CurrentVersion = new VersionInfo(0, 1);

        public override string ValrariaType => StringTable.GetString(8797);

        public PermissionsSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Version = CurrentVersion;
            // AContext is read by the child-schema lambdas in AddProperty, so it is set here in
            // the constructor.
            AContext = ctx;
        }

        /// <summary>
        /// Accepts every field as it stands, so the outcome of Validate rests on the type check and
        /// DoValidate.
        /// </summary>
        public bool IsValid(PermissionsField e)
        {
            return true;
        }

        /// <summary>
        /// Builds a new one-element operator array on each call, so callers may change the result
        /// without affecting other callers.
        /// </summary>
        public override string[] GetDefaultOperators()
        {
            return new string[] { StringTable.GetString(18245) };
        }

        /// <summary>
        /// Registers eighteen children, seventeen PermissionSchema entries and one trailing string.
        /// Each child FieldCode is built from this schema's Code plus a table entry, so the child
        /// codes sit under this field. The lambdas read AContext when they run, not when
        /// AddProperty runs. includeLabels is not consulted here.
        /// </summary>
        protected override void AddProperty(string propertyName, bool includeLabels = false)
        {
            Add(new FieldCode(Code, StringTable.GetString(8814)), c => new PermissionSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(8819)), c => new PermissionSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(8713)), c => new PermissionSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(8733)), c => new PermissionSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(8736)), c => new PermissionSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(16650)), c => new PermissionSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(8752)), c => new PermissionSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(8642)), c => new PermissionSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(8648)), c => new PermissionSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(8658)), c => new PermissionSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(16670)), c => new PermissionSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(8672)), c => new PermissionSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(8690)), c => new PermissionSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(8577)), c => new PermissionSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(8591)), c => new PermissionSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(8593)), c => new PermissionSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(16684)), c => new PermissionSchema(AContext, c), propertyName);
            // Read-only string child: Assignable is false and the operator list is empty, so it
            // can be neither set nor queried. Every schema in this file ends its AddProperty with
            // this same child.
            Add(new FieldCode(Code, StringTable.GetString(16462)), c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[0] }, propertyName);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
                return false;

            // Checks the runtime type, so subclasses of PermissionsField pass and any other IValue
            // fails without a message.
            if (!typeof(PermissionsField).IsAssignableFrom(v.GetType()))
                return false;

            var field = (PermissionsField)v;
            // The message check only runs for fields that carry a value. A field with no value
            // goes straight to DoValidate.
            if (v.HasValue && !IsValid(field))
            {
                // A message already set by the caller is kept. The formatted text fills only an
                // empty slot and combines Code.ID with one string property of the field.
                if (msg == null)
                    msg = string.Format(StringTable.GetString(8614), Code.ID, field.Property<StringValue>(StringTable.GetString(11525)).Value);
                return false;
            }

            return DoValidate(field, ref msg);
        }

        /// <summary>
        /// Works for T equal to PermissionsField or any of its base types or interfaces. For any
        /// other T the `as` cast requires a reference type, so the result is null.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(PermissionsField)))
                return new PermissionsField(this) as T;
            return default(T);
        }
    }

    public class LocationSchema : MxMultiValueSchema
    {
        /// <summary>Entity name written as the first token of a location key.</summary>
        public const string EntityName = "Location";
        public static VersionInfo CurrentVersion = new VersionInfo(0, 2);

        public override string ValrariaType => StringTable.GetString(8529);

        /// <summary>
        /// The base receives the same table entry that names the first child in AddProperty, which
        /// is the UidKeySchema key property.
        /// </summary>
        public LocationSchema(IAccessContext ctx, FieldCode code) : base(ctx, StringTable.GetString(16533), code)
        {
            Version = CurrentVersion;
        }

        protected override void AddProperty(string propertyName, bool includeLabels = false)
        {
            // The key child turns raw keys into LocationKey instances through the lambda k => new
            // LocationKey(k).
            Add(new FieldCode(Code, StringTable.GetString(16533)), c => new UidKeySchema(StringTable.GetString(30426), AContext, c, k => new LocationKey(k)), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17891)), c => new StringSchema(AContext, c) { Name = StringTable.GetString(17891) }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(16462)), c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[0] }, propertyName);
        }

        /// <summary>
        /// The current status is not read. Each call returns a new two-level status whose only
        /// input is the field schema's Assignable flag.
        /// </summary>
        internal override ISecStatus CreatePropertySecStatus(SecStatusSchema secStatusSchema, MxFieldSchema fieldSchema, ISecStatus current)
        {
            SecStatus2LvlField status = secStatusSchema.CreateObject<SecStatus2LvlField>();
            status.Update(fieldSchema.Assignable);
            return status;
        }

        /// <summary>
        /// Requesting LocationObject or one of its base types gives a new LocationObject bound to
        /// this schema. Any other reference type gives null.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(LocationObject)))
                return new LocationObject(this) as T;
            return default(T);
        }

        /// <summary>
        /// Three outcomes: a null object gives null, an object without that string property gives
        /// "", and otherwise the property's value is returned. Callers can tell a missing object
        /// from a missing value.
        /// </summary>
        public string GetDisplayValue(LocationObject o)
        {
            if (o == null)
                return null;
            if (o.HasPropertyValue(StringTable.GetString(16875)))
                return o.Property<IStringValue>(StringTable.GetString(16875)).Value;
            return "";
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
                return false;
            if (!typeof(LocationObject).IsAssignableFrom(v.GetType()))
                return false;
            // The `as` cast yields null for any LocationObject that is not an MxObject, and
            // DoValidate then receives null.
            return DoValidate(v as MxObject, ref msg);
        }
    }

    public class ReminderSchema : MxMultiValueSchema
    {
        /// <summary>
        /// Readonly, unlike the CurrentVersion fields of the sibling schemas, so it cannot be
        /// reassigned after type initialisation.
        /// </summary>
        public static readonly VersionInfo Version_Current = new VersionInfo(0, 1);

        public override string ValrariaType => StringTable.GetString(8544);

        public ReminderSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Version = Version_Current;
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
                return false;
            if (!typeof(ReminderField).IsAssignableFrom(v.GetType()))
                return false;
            // Type checking is against ReminderField, but DoValidate receives the value cast to
            // MxMultiValue.
            return DoValidate(v as MxMultiValue, ref msg);
        }

        protected override void AddProperty(string propertyName, bool includeLabels = false)
        {
            // The date-time context is picked once, before any Add call, and the DateTimeSchema
            // lambda captures this local. Every date child built from this call therefore sees the
            // same choice.
            IDateTimeContext dateTimeContext;
            // When the field ID contains the table entry, a wrapper over the shared context is
            // created with IsDatabaseUtc set. Otherwise the shared context itself is used and left
            // unchanged.
            if (Code.FID.Contains(StringTable.GetString(11599)))
                dateTimeContext = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true };
            else
                dateTimeContext = AContext.DateTimeContext;

            Add(new FieldCode(Code, StringTable.GetString(16448)), c => new IntegerSchema(AContext, c) { Name = StringTable.GetString(16448) }, propertyName);
            // Nullable is true, so the date child may be left empty.
            Add(new FieldCode(Code, StringTable.GetString(16684)), c => new DateTimeSchema(dateTimeContext, AContext, c, StringTable.GetString(16684)) { Nullable = true }, propertyName);
            // Besides being read-only and unqueryable, this child is also marked unsortable and
            // without options.
            Add(new FieldCode(Code, StringTable.GetString(16462)), c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[0], Sortable = false, HasOption = false }, propertyName);
        }

        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(ReminderField)))
                return new ReminderField(this) as T;
            return default(T);
        }
    }

    public class ResourceSchema : MxMultiValueSchema
    {
        /// <summary>Entity name written as the first token of a resource key.</summary>
        public const string EntityName = "Resource";
        public static VersionInfo CurrentVersion = new VersionInfo(0, 2);

        public override string ValrariaType => StringTable.GetString(8566);

        public ResourceSchema(IAccessContext ctx, FieldCode code) : base(ctx, StringTable.GetString(16533), code)
        {
            Version = CurrentVersion;
        }

        protected override void AddProperty(string propertyName, bool includeLabels = false)
        {
            // Built the same way as the location key, but its lambda wraps raw keys as
            // ResourceKey.
            Add(new FieldCode(Code, StringTable.GetString(16533)), c => new UidKeySchema(StringTable.GetString(8453), AContext, c, k => new ResourceKey(k)), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17891)), c => new StringSchema(AContext, c) { Name = StringTable.GetString(17891) }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(16462)), c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[0] }, propertyName);
        }

        /// <summary>
        /// Same rule as the location schema: a new two-level status set from Assignable, with the
        /// current status ignored.
        /// </summary>
        internal override ISecStatus CreatePropertySecStatus(SecStatusSchema secStatusSchema, MxFieldSchema fieldSchema, ISecStatus current)
        {
            SecStatus2LvlField status = secStatusSchema.CreateObject<SecStatus2LvlField>();
            status.Update(fieldSchema.Assignable);
            return status;
        }

        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(ResourceObject)))
                return new ResourceObject(this) as T;
            return default(T);
        }

        /// <summary>
        /// Same three-way result as the location version: null, "" or the stored string.
        /// </summary>
        public string GetDisplayValue(ResourceObject o)
        {
            if (o == null)
                return null;
            if (o.HasPropertyValue(StringTable.GetString(16875)))
                return o.Property<IStringValue>(StringTable.GetString(16875)).Value;
            return "";
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
                return false;
            if (!typeof(ResourceObject).IsAssignableFrom(v.GetType()))
                return false;
            return DoValidate(v as MxObject, ref msg);
        }
    }

    public class ApptUserSchema : UserDetailsBaseSchema
    {
        /// <summary>
        /// Readonly, so this version cannot be changed at runtime, unlike the CurrentVersion fields
        /// of the permissions, location and resource schemas.
        /// </summary>
        public static readonly VersionInfo CurrentVersion = new VersionInfo(0, 3);

        public override string ValrariaType => StringTable.GetString(8457);

        public ApptUserSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Version = CurrentVersion;
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // Base properties are registered first, and the ApptUser-specific children are
            // appended after them with the same propertyName and includeLabels.
            base.AddProperty(propertyName, includeLabels);

            Add(new FieldCode(Code, StringTable.GetString(8472)), c => new AlarmSchema(AContext, c) { ResourceId = StringTable.GetString(8388), Name = StringTable.GetString(8472) }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(8486)), c => new RsvpSchema(AContext, c) { ResourceId = StringTable.GetString(8402), Name = StringTable.GetString(8431) }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(8483)), c => new IntegerSchema(AContext, c) { ResourceId = StringTable.GetString(8436), Name = StringTable.GetString(8333) }, propertyName);
            // Nests a ReminderSchema, so the reminder's UTC choice depends on the FID of the
            // FieldCode built here.
            Add(new FieldCode(Code, StringTable.GetString(8488)), c => new ReminderSchema(AContext, c) { ResourceId = StringTable.GetString(8343), Name = StringTable.GetString(11533) }, propertyName);
            // This boolean child has Assignable set to false, so it is read-only. The boolean on
            // the next line keeps the default.
            Add(new FieldCode(Code, StringTable.GetString(8497)), c => new BooleanSchema(AContext, c) { Assignable = false }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(32651)), c => new BooleanSchema(AContext, c) { ResourceId = StringTable.GetString(8365), Name = StringTable.GetString(32651) }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(16462)), c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[0] }, propertyName);
        }

        /// <summary>
        /// The body is empty and does not call the base, so no dynamic properties are pre-read for
        /// this schema whatever codes are passed.
        /// </summary>
        public override void PreReadDynamicProperties(IEnumerable<string> scodes)
        {
        }

        /// <summary>
        /// Returns null for a null object, "" when the string property has no value, and otherwise
        /// its value.
        /// </summary>
        public string GetDisplayValue(ApptUserObject o)
        {
            if (o == null)
                return null;
            if (o.HasPropertyValue(StringTable.GetString(16875)))
                return o.Property<IStringValue>(StringTable.GetString(16875)).Value;
            return "";
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
                return false;
            if (!typeof(ApptUserObject).IsAssignableFrom(v.GetType()))
                return false;
            // The ApptUserObject type check comes first, then the value goes to DoValidate as an
            // MxMultiValue.
            return DoValidate(v as MxMultiValue, ref msg);
        }

        public override T CreateObject<T>()
        {
            // Only T equal to ApptUserObject or one of its base types produces an object. Other
            // reference types produce null.
            if (typeof(T).IsAssignableFrom(typeof(ApptUserObject)))
                return new ApptUserObject(this) as T;
            return default(T);
        }
    }
}
