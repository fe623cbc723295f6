/*
 * Defines the internal entry schema for SearchCatalogObject, versioned at 0.2. It creates catalog
 * objects, reads their display text from a single string property, registers their fields, and
 * validates only non-null SearchCatalogObject instances through DoValidate. Two static helpers
 * convert between a small numeric type code and EntityType values. These helpers invert each other
 * for AddressBook, Opportunity, Campaign and CustomerService.
 */
using System;
using Valraria.Data;

namespace Valraria.Model
{
    public class SearchCatalogSchema : MxObjectSchema
    {
        public static readonly VersionInfo Version_Current = new VersionInfo(0, 2);

        public override string ValrariaType
        {
            get { return StringTable.GetString(26247); }
        }

        public SearchCatalogSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            Version = Version_Current;
            // Internal and Entry are both set, unlike ProcessStageSetupSchema, which sets only
            // Entry.
            Internal = true;
            Entry = true;
        }

        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(SearchCatalogObject)))
            {
                return new SearchCatalogObject(this) as T;
            }

            return default(T);
        }

        /// <summary>
        /// Returns "" both for a null object and for an object lacking the property; otherwise it
        /// returns that property's string value as stored.
        /// </summary>
        public string GetDisplayValue(SearchCatalogObject o)
        {
            if (o == null)
            {
                return "";
            }

            if (o.HasPropertyValue(StringTable.GetString(16875)))
            {
                return o.Property<IStringValue>(StringTable.GetString(16875)).Value;
            }

            return "";
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // The key schema wraps raw keys as SearchCatalogKey and is sortable.
            var key = Add(new FieldCode(Code, StringTable.GetString(16533)), c => new KeySchema(StringTable.GetString(26192), AContext, c, k => new SearchCatalogKey(k)) { Sortable = true }, propertyName);
            var maintype = Add(new FieldCode(Code, StringTable.GetString(31988)), c => new EntityTypeSchema(AContext, c), propertyName);
            // Limited to 39 characters, whereas ProcessStageSetupSchema allows 255 for its
            // sortable string field.
            var code = Add(new FieldCode(Code, StringTable.GetString(17891)), c => new StringSchema(AContext, c) { ResourceId = StringTable.GetString(26209), Name = StringTable.GetString(17891), MaxLength = 39, Sortable = true }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17705)), c => new UidSchema(AContext, c) { ResourceId = StringTable.GetString(26232), Name = StringTable.GetString(17705), Sortable = true }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(29978)), c => new SecAccess2LvlSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(26259)), c => new ClauseSchema(AContext, c), propertyName);
            // Internal integer field with an extra code array and an empty Queryable list, so it
            // cannot be used in queries.
            Add(new FieldCode(Code, StringTable.GetString(26276), new[] { StringTable.GetString(26280) }), c => new IntegerSchema(AContext, c) { ResourceId = StringTable.GetString(26130), Name = StringTable.GetString(26052), Internal = true, Queryable = new string[0] }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(26176)), c => new IntegerSchema(AContext, c) { Internal = true, Queryable = new string[0] }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(26185)), c => new BooleanSchema(AContext, c) { Internal = true }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(16462)), c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[0] }, propertyName);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            // Null fails without touching msg; non-catalog values fail the type check below.
            if (v == null)
            {
                return false;
            }

            if (typeof(SearchCatalogObject).IsAssignableFrom(v.GetType()))
            {
                return DoValidate(v as MxMultiValue, ref msg);
            }

            return false;
        }

        /// <summary>
        /// Only the codes 3, 6, 9 and 10 map to an entity type. For example, 6 gives
        /// (int)EntityType.Opportunity, while 7 or 0 gives (int)EntityType.None.
        /// </summary>
        public static int Type2EntityType(int type)
        {
            switch (type)
            {
                case 3:
                    return (int)EntityType.AddressBook;
                case 6:
                    return (int)EntityType.Opportunity;
                case 9:
                    return (int)EntityType.Campaign;
                case 10:
                    return (int)EntityType.CustomerService;
                default:
                    return (int)EntityType.None;
            }
        }

        /// <summary>
        /// Inverse of Type2EntityType: EntityType.Campaign gives 9. None or any unlisted value
        /// gives 0, and Type2EntityType(0) maps back to None, so the round trip holds for every
        /// value.
        /// </summary>
        public static int EntityType2Type(int entityType)
        {
            switch ((EntityType)entityType)
            {
                case EntityType.AddressBook:
                    return 3;
                case EntityType.Opportunity:
                    return 6;
                case EntityType.Campaign:
                    return 9;
                case EntityType.CustomerService:
                    return 10;
                default:
                    return 0;
            }
        }
    }
}
