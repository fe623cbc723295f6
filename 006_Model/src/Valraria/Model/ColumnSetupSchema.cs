/*
 * Defines the ColumnSetup record type and helpers that map between numeric entry types, the
 * EntityType enumeration and object schemas. The constructor fixes the version, Internal and Entry
 * flags. AddProperty registers each field under a FieldCode built from this schema's Code.
 * CreateObject builds ColumnSetupObject instances, and Validate checks a value's runtime type
 * before passing it to the base DoValidate. The two static translations agree on the six entity
 * types both list, so for entry types 0, 1, 2, 3, 4 and 19 a round trip through
 * EntryTypeToEntityType and then EntityType2EntryType returns the starting number.
 */
using System;

namespace Valraria.Model
{
    /// <summary>
    /// Object containing schema for ColumnSetupSchema class 
    /// </summary>
    public class ColumnSetupSchema : MxObjectSchema
    {
        public override string ValrariaType
        { get { return "ColumnSetup"; } }

        /// <summary>
        /// Shared by every instance; the constructor copies it into Version, so all ColumnSetup
        /// schemas report version 0.4.
        /// </summary>
        public static readonly VersionInfo Version_Current = new VersionInfo(0, 4);

        public ColumnSetupSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            Version = Version_Current;
            Internal = true;

            // Entry and Internal are set after the base constructor has run, so they override
            // whatever defaults the base class applies.
            Entry = true;
        }

        /// <summary>
        /// Only succeeds when T can hold a ColumnSetupObject, for example T = object or
        /// ColumnSetupObject itself. Any unrelated reference type gets default(T), which is null
        /// here because the as cast requires T to be a reference type.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(ColumnSetupObject)))
                return new ColumnSetupObject(this) as T;
            return default(T);
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // The key field carries a factory lambda that wraps the key schema in a ColumnSetupKey
            // whenever a key value is needed. It is marked sortable like most of the descriptive
            // fields below.
            var kS = Add(new FieldCode(Code, "kS"), c =>
                new MxInt32KeySchema("Int32Key", AContext, c, keySchema => new ColumnSetupKey(keySchema))
                {
                    Sortable = true
                }, propertyName);
            var kIdx = Add(new FieldCode(Code, "kIdx"), c => new EntityTypeSchema(this.AContext, c) { Sortable = true }, propertyName);
            var nm = Add(new FieldCode(Code, "nm"), c => new StringSchema(this.AContext, c) { Sortable = true }, propertyName);

            // The outer Queryable is empty, so the field itself cannot be queried. The indexer
            // initializer sets Queryable on the element the indexer returns for "(S)", so that
            // element must already exist once the SecAccess2LvlSchema constructor returns. Only
            // that element is queryable, by the five listed names.
            var sec = Add(new FieldCode(Code, "sec"), c => new SecAccess2LvlSchema(this.AContext, c)
            {
                Queryable = new string[0],
                ["(S)"] = { Queryable = new string[] { "User", "FF", "MyTeam", "Team", "All" } }
            }, propertyName);

            var cU = Add(new FieldCode(Code, "cU"), c => new UidSchema(this.AContext, c) { Sortable = true }, propertyName);
            var uD = Add(new FieldCode(Code, "uD"), c => new DateTimeSchema(this.AContext.DateTimeContext, this.AContext, c) { Sortable = true }, propertyName);
            // ver is internal and sortable, while lVer below is internal but not sortable.
            var ver = Add(new FieldCode(Code, "ver"), c => new IntegerSchema(this.AContext, c) { Internal = true, Sortable = true }, propertyName);
            var lVer = Add(new FieldCode(Code, "lVer"), c => new IntegerSchema(this.AContext, c) { Internal = true }, propertyName);
            // cols is hidden as internal, yet stays queryable by the two names "uIdx" and "kIdx".
            var cols = Add(new FieldCode(Code, "cols"), c => new StringSchema(this.AContext, c) { Queryable = new string[] { "uIdx", "kIdx" }, Internal = true }, propertyName);
            var colsephed = Add(new FieldCode(Code, "colsephed"), c => new ColumnDefEnumSchema(this.AContext, c, null), propertyName);

            // kP is registered last, is not assignable and has an empty Queryable list.
            var k = Add(new FieldCode(Code, "kP"), c => new StringSchema(this.AContext, c) { Queryable = new string[0], Assignable = false }, propertyName);
        }
        
        /// <summary>
        /// A null value or one that is not a ColumnSetupObject returns false without touching msg.
        /// Past that check, the as cast cannot produce null, so DoValidate always receives the
        /// object.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
                return false;
            else if (!typeof(ColumnSetupObject).IsAssignableFrom(v.GetType()))
                return false;

            return DoValidate(v as MxMultiValue, ref msg);
        }

        /// <summary>
        /// Any number outside 0–4 and 19 falls to default and yields 0, so 5 and 19 behave
        /// differently: 19 gives Lead, 5 gives 0.
        /// </summary>
        public static int EntryTypeToEntityType(int i)
        {
            switch (i)
            {
                case 0:
                    return (int)EntityType.AddressBook;
                case 1:
                    return (int)EntityType.Opportunity;
                case 2:
                    return (int)EntityType.CustomerService;
                case 3:
                    return (int)EntityType.Campaign;
                case 4:
                    return (int)EntityType.Task;
                case 19:
                    return (int)EntityType.Lead;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The inverse of EntryTypeToEntityType. User and every unlisted value return -1 rather
        /// than 0; for example Campaign gives 3 and User gives -1.
        /// </summary>
        public static int EntityType2EntryType(int et)
        {
            switch ((EntityType)et)
            {
                case EntityType.AddressBook:
                    return 0;
                case EntityType.Opportunity:
                    return 1;
                case EntityType.CustomerService:
                    return 2;
                case EntityType.Campaign:
                    return 3;
                case EntityType.Task:
                    return 4;
                case EntityType.Lead:
                    return 19;
                case EntityType.User:
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Supports only four entity types, each built with its own two-letter FieldCode;
        /// AddressBook and Lead also pass a ClientType. Campaign and Task, although both mapping
        /// methods handle them, reach default and throw MxNotSupportedException with the entity
        /// type number as text.
        /// </summary>
        public static MxObjectSchema EntityType2Schema(IAccessContext ctx, int entityType)
        {
            MxObjectSchema s = null;
            switch (entityType)
            {
                case (int)EntityType.AddressBook:
                    s = new AbEntrySchema(ctx, new FieldCode("Ae"), ClientType.AbEntry);
                    break;
                case (int)EntityType.Opportunity:
                    s = new OpportunitySchema(ctx, new FieldCode("Op"));
                    break;
                case (int)EntityType.CustomerService:
                    s = new CaseSchema(ctx, new FieldCode("Ca"));
                    break;
                case (int)EntityType.Lead:
                    s = new LeadSchema(ctx, new FieldCode("Le"), ClientType.Lead);
                    break;
                default:
                    throw new MxNotSupportedException("Unsupported by UConnect", entityType.ToString());
            }
            return s;
        }
    }
}
