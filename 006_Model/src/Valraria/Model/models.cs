/*
 * Defines five object schemas (events, customizations, email profiles, product setups and
 * products) on top of MxObjectSchema, each following the same pattern. The constructor stamps the
 * schema with its shared static version and flags, AddProperty registers one field per FieldCode
 * through a factory lambda that builds the matching field schema, and CreateObject and Validate
 * tie the schema to its concrete object class. Validate rejects values of any other type before
 * handing the rest to the base DoValidate. All five register a key field under string id 16533 and
 * a non-assignable, non-queryable string field under id 16462.
 */
using System;
using Valraria.Data;

namespace Valraria.Model
{
    /// <summary>
    /// Event schema: the only schema here that is an entry but does not set Internal, and the only
    /// one whose dates are restricted to the date part.
    /// </summary>
    public class EventSchema : MxObjectSchema
    {
        /// <summary>
        /// The type name comes from the string table by id rather than from a literal, so it must
        /// stay in step with whatever reads ValrariaType.
        /// </summary>
        public override string ValrariaType { get { return StringTable.GetString(57133); } }

        public EventSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            // Version_Current is a static readonly field, so it is initialized before any instance
            // constructor runs and this assignment never sees null.
            Version = Version_Current;
            Entry = true;
        }

        public static readonly VersionInfo Version_Current = new VersionInfo(0, 2);

        public override T CreateObject<T>()
        {
            // IsAssignableFrom is read in reverse here: the test passes when T is IEventObject or
            // something it converts to, such as object, not when T is a subtype. Any other T, for
            // example an unrelated interface, falls through to null.
            if (typeof(T).IsAssignableFrom(typeof(IEventObject)))
                return new EventObject(this) as T;
            // This second test covers T being EventObject itself or one of its base classes or
            // implemented interfaces; both branches build the same new EventObject bound to this
            // schema.
            if (typeof(T).IsAssignableFrom(typeof(EventObject)))
                return new EventObject(this) as T;
            return null;
        }

        /// <summary>
        /// Each Add pairs a FieldCode derived from this schema's Code with a lambda, so the field
        /// schema is built from the FieldCode that Add passes in rather than from a captured one.
        /// propertyName is forwarded unchanged to every call.
        /// </summary>
        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // The key field's schema is given a factory so that key values come out as EventKey
            // instances; the other schemas pass their own key classes the same way.
            Add(new FieldCode(Code, StringTable.GetString(16533)), fc => new KeySchema(StringTable.GetString(57137), AContext, fc, c => new EventKey(c)), propertyName);
            // AllowTime Off with AllowDate On makes this a date-only field, and Queryable limits
            // queries on it to the two listed operator ids; the next field is configured
            // identically.
            Add(new FieldCode(Code, StringTable.GetString(16539)), fc => new DateTimeSchema(AContext.DateTimeContext, AContext, fc) { AllowTime = DateTimePart.Off, AllowDate = DateTimePart.On, Queryable = new string[] { StringTable.GetString(18245), StringTable.GetString(31543) } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(32044)), fc => new DateTimeSchema(AContext.DateTimeContext, AContext, fc) { AllowTime = DateTimePart.Off, AllowDate = DateTimePart.On, Queryable = new string[] { StringTable.GetString(18245), StringTable.GetString(31543) } }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(32036)), fc => new StringSchema(AContext, fc), propertyName);
            // Assignable false with an empty Queryable array means this field can be neither set
            // through the schema nor used in a query.
            Add(new FieldCode(Code, StringTable.GetString(16462)), fc => new StringSchema(AContext, fc) { Assignable = false, Queryable = new string[0] }, propertyName);
        }

        /// <summary>
        /// Returns null only when no object is given and an empty string when the object has no
        /// value under id 16875, so callers can tell "no object" from "no display value".
        /// </summary>
        public string GetDisplayValue(IEventObject o)
        {
            if (null == o)
                return null;
            // HasPropertyValue is checked first so that Property is only read when a value exists.
            if (o.HasPropertyValue(StringTable.GetString(16875)))
                return o.Property<IStringValue>(StringTable.GetString(16875)).Value;
            return "";
        }

        /// <summary>
        /// Both early exits return false without touching msg, so msg keeps whatever the caller
        /// passed in; only DoValidate can set it.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (null == v)
                return false;
            // The check accepts EventObject and any subclass, and is tested on the runtime type of
            // v, so an IEventObject implemented by another class is rejected.
            if (!typeof(EventObject).IsAssignableFrom(v.GetType()))
                return false;
            // After the type check, the cast to MxMultiValue depends on EventObject being an
            // MxMultiValue; if it were not, DoValidate would receive null.
            return DoValidate(v as MxMultiValue, ref msg);
        }
    }

    /// <summary>
    /// Customization schema: an internal entry schema whose key is 64-bit and whose fields are
    /// strings, uids and plain date-times.
    /// </summary>
    public class CustomizationSchema : MxObjectSchema
    {
        public override string ValrariaType { get { return StringTable.GetString(57146); } }

        public CustomizationSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Version = Version_Current;
            Entry = true;
            // Unlike EventSchema, this schema is marked Internal as well as Entry.
            Internal = true;
        }

        public static readonly VersionInfo Version_Current = new VersionInfo(0, 2);

        public override T CreateObject<T>()
        {
            // Only a T that CustomizationObject converts to gets an object; there is no separate
            // interface check as in EventSchema.
            if (typeof(T).IsAssignableFrom(typeof(CustomizationObject)))
                return new CustomizationObject(this) as T;
            return null;
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            
            // Key values are built through MxInt64KeySchema, not the KeySchema used by the event,
            // product setup and product schemas.
            Add(new FieldCode(Code, StringTable.GetString(16533)), fc => new MxInt64KeySchema(StringTable.GetString(57046), AContext, fc, c => new CustomizationKey(c)), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(18395)), fc => new StringSchema(AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17705)), fc => new UidSchema(AContext, fc), propertyName);
            // These date-time fields use the shared AContext.DateTimeContext directly, with no UTC
            // override as in the product schemas.
            Add(new FieldCode(Code, StringTable.GetString(17713)), fc => new DateTimeSchema(AContext.DateTimeContext, AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17606)), fc => new UidSchema(AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17609)), fc => new DateTimeSchema(AContext.DateTimeContext, AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(16462)), fc => new StringSchema(AContext, fc) { Assignable = false, Queryable = new string[0] }, propertyName);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (null == v)
                return false;
            if (!typeof(CustomizationObject).IsAssignableFrom(v.GetType()))
                return false;
            return DoValidate(v as MxMultiValue, ref msg);
        }
    }

    /// <summary>
    /// Email profile schema: the field schemas here also carry a ResourceId and Name taken from the
    /// string table, which the other schemas leave unset.
    /// </summary>
    public class EmailProfileSchema : MxObjectSchema
    {
        public override string ValrariaType { get { return StringTable.GetString(57063); } }

        public EmailProfileSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Version = Version_Current;
            Internal = true;
            Entry = true;
        }

        public static readonly VersionInfo Version_Current = new VersionInfo(0, 2);

        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(EmailProfileObject)))
                return new EmailProfileObject(this) as T;
            return null;
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // Keys here are built by MxEntityKeySchema into EmailProfileKey instances.
            Add(new FieldCode(Code, StringTable.GetString(16533)), fc => new MxEntityKeySchema(StringTable.GetString(56999), AContext, fc, c => new EmailProfileKey(c)), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17713)), fc => new DateTimeSchema(AContext.DateTimeContext, AContext, fc) { ResourceId = StringTable.GetString(57015), Name = StringTable.GetString(31616) }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17705)), fc => new UidSchema(AContext, fc) { ResourceId = StringTable.GetString(56917), Name = StringTable.GetString(17705) }, propertyName);
            // MaxLength caps this string field at 128 characters, the only length limit set in
            // these schemas.
            Add(new FieldCode(Code, StringTable.GetString(57074)), fc => new StringSchema(AContext, fc) { ResourceId = StringTable.GetString(56942), Name = StringTable.GetString(11335), MaxLength = 128 }, propertyName);
            // This field's schema is EmailTypeSchema, with no further settings applied here.
            Add(new FieldCode(Code, StringTable.GetString(56967)), fc => new EmailTypeSchema(AContext, fc), propertyName);
            // Nullable true lets this date and the next one hold no value, while the other date
            // fields in this schema leave Nullable unset.
            Add(new FieldCode(Code, StringTable.GetString(56969)), fc => new DateTimeSchema(AContext.DateTimeContext, AContext, fc) { ResourceId = StringTable.GetString(56844), Name = StringTable.GetString(56864), Nullable = true }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(56988)), fc => new DateTimeSchema(AContext.DateTimeContext, AContext, fc) { ResourceId = StringTable.GetString(56884), Name = StringTable.GetString(56776), Nullable = true }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17609)), fc => new DateTimeSchema(AContext.DateTimeContext, AContext, fc) { ResourceId = StringTable.GetString(56796), Name = StringTable.GetString(31562) }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17606)), fc => new UidSchema(AContext, fc) { ResourceId = StringTable.GetString(56828), Name = StringTable.GetString(31663) }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(28536)), fc => new CommentSchema(AContext, fc) { ResourceId = StringTable.GetString(56720), Name = StringTable.GetString(56744) }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(16462)), fc => new StringSchema(AContext, fc) { Assignable = false, Queryable = new string[0] }, propertyName);
        }

        /// <summary>
        /// Same contract as EventSchema.GetDisplayValue: null for a null object, "" when id 16875
        /// has no value.
        /// </summary>
        public string GetDisplayValue(IEmailProfileObject o)
        {
            if (null == o)
                return null;
            if (o.HasPropertyValue(StringTable.GetString(16875)))
                return o.Property<IStringValue>(StringTable.GetString(16875)).Value;
            return "";
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (null == v)
                return false;
            // Only EmailProfileObject and its subclasses pass; any other value fails before
            // DoValidate, with msg unchanged.
            if (!typeof(EmailProfileObject).IsAssignableFrom(v.GetType()))
                return false;
            return DoValidate(v as MxMultiValue, ref msg);
        }
    }

    /// <summary>
    /// Product setup schema: an internal entry schema mixing string, boolean, integer, currency and
    /// access fields, with its date-times stored as UTC.
    /// </summary>
    public class ProductSetupSchema : MxObjectSchema
    {
        public override string ValrariaType { get { return StringTable.GetString(56759); } }

        public ProductSetupSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Version = CurrentVersion;
            Internal = true;
            Entry = true;
        }

        /// <summary>
        /// Named CurrentVersion here and in ProductSchema, where the other three schemas use
        /// Version_Current.
        /// </summary>
        public static readonly VersionInfo CurrentVersion = new VersionInfo(0, 2);

        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(ProductSetupObject)))
                return new ProductSetupObject(this) as T;
            return null;
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // A new context is made for each AddProperty call and captured by the two date-time
            // factories below, so only those fields see IsDatabaseUtc set, while
            // AContext.DateTimeContext itself is left unchanged.
            var dtContext = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true };
            Add(new FieldCode(Code, StringTable.GetString(16533)), fc => new KeySchema(StringTable.GetString(56669), AContext, fc, c => new ProductSetupKey(c)), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(56642)), fc => new StringSchema(AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17891)), fc => new StringSchema(AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(18395)), fc => new StringSchema(AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(56654)), fc => new StringSchema(AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(26380)), fc => new BooleanSchema(AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(56660)), fc => new IntegerSchema(AContext, fc), propertyName);
            // DecimalPlaces 2 fixes the currency value at two digits after the point.
            Add(new FieldCode(Code, StringTable.GetString(56656)), fc => new CurrencySchema(AContext, fc) { DecimalPlaces = 2 }, propertyName);
            // The access field is given an empty Queryable array, so it cannot be used in queries.
            Add(new FieldCode(Code, StringTable.GetString(29978)), fc => new SecAccess2LvlSchema(AContext, fc) { Queryable = new string[0] }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17705)), fc => new UidSchema(AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17713)), fc => new DateTimeSchema(dtContext, AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17606)), fc => new UidSchema(AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17609)), fc => new DateTimeSchema(dtContext, AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(26307)), fc => new StringSchema(AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(16462)), fc => new StringSchema(AContext, fc) { Assignable = false, Queryable = new string[0] }, propertyName);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (null == v)
                return false;
            if (!typeof(ProductSetupObject).IsAssignableFrom(v.GetType()))
                return false;
            return DoValidate(v as MxMultiValue, ref msg);
        }
    }

    /// <summary>
    /// Product schema: like the product setup schema, but it also nests a full ProductSetupSchema
    /// as one of its fields.
    /// </summary>
    public class ProductSchema : MxObjectSchema
    {
        public override string ValrariaType { get { return StringTable.GetString(56685); } }

        public ProductSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Version = CurrentVersion;
            Internal = true;
            Entry = true;
        }

        public static readonly VersionInfo CurrentVersion = new VersionInfo(0, 2);

        public override T CreateObject<T>()
        {
            // A T that IProductObject or the concrete ProductObject can be assigned to gets an
            // object, as in EventSchema, which also checks the concrete type.
            if (typeof(T).IsAssignableFrom(typeof(IProductObject)))
                return new ProductObject(this) as T;
            if (typeof(T).IsAssignableFrom(typeof(ProductObject)))
                return new ProductObject(this) as T;
            return null;
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // As in ProductSetupSchema, the UTC-flagged context is local to this call and used
            // only by the two date-time fields.
            var dtContext = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true };
            Add(new FieldCode(Code, StringTable.GetString(16533)), fc => new KeySchema(StringTable.GetString(56698), AContext, fc, c => new ProductKey(c)), propertyName);
            // The field under id 26447 is itself a ProductSetupSchema built on the same access
            // context, so a product carries a nested setup object; an empty Queryable keeps it out
            // of queries.
            Add(new FieldCode(Code, StringTable.GetString(26447)), fc => new ProductSetupSchema(AContext, fc) { Queryable = new string[0] }, propertyName);
            // MutableKeySchema is used for this field, in addition to the product's own KeySchema
            // key.
            Add(new FieldCode(Code, StringTable.GetString(16529)), fc => new MutableKeySchema(AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(31922)), fc => new StringSchema(AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(56691)), fc => new StringSchema(AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(56702)), fc => new IntegerSchema(AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17705)), fc => new UidSchema(AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17713)), fc => new DateTimeSchema(dtContext, AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17606)), fc => new UidSchema(AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17609)), fc => new DateTimeSchema(dtContext, AContext, fc), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(16462)), fc => new StringSchema(AContext, fc) { Assignable = false, Queryable = new string[0] }, propertyName);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (null == v)
                return false;
            // The runtime type must be ProductObject or a subclass; IProductObject alone is not
            // enough here, even though CreateObject accepts it as a requested type.
            if (!typeof(ProductObject).IsAssignableFrom(v.GetType()))
                return false;
            return DoValidate(v as MxMultiValue, ref msg);
        }
    }
}
