/*
 * Describes territory records. The constructor marks the schema as an entry and stamps it with
 * Version_Current. AddProperty registers the key, name, flags, audit dates and users, a display
 * string and nested metadata. When labels are requested, it first loads field labels into a
 * Valraria.Data.Territory for the current address book and user. CreateObject and Validate accept
 * only TerritoryObject, and GetDisplayValue reads the display string from F16462.
 */
using System;

namespace Valraria.Model
{
    public class TerritorySchema : MxObjectSchema
    {

        public override string ValrariaType
        {
            get { return "md.project.territory"; }
        }

        public TerritorySchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            this.Entry = true;
            this.Version = Version_Current;
        }

        /// <summary>
        /// Gives default(T) unless T can hold a TerritoryObject.
        /// </summary>
        public override T CreateObject<T>()
        {
            return typeof(T).IsAssignableFrom(typeof(TerritoryObject)) ? (new TerritoryObject(this)) as T : default(T);
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // The Territory instance serves only to set field labels through its MxAbObject view,
            // using the address-book key and the current user id.
            var mx = new Valraria.Data.Territory();
            if (includeLabels)
            {
                var territory = mx as Valraria.Data.MxAbObject;
                var dbKey = this.AContext.AddressBookKey;
                var uid = this.AContext.CurrentUserId;
                territory.SetFieldLabels(dbKey, uid);
            }
            // The key field parses into TerritoryKey and, like the name, is sortable and has
            // options.
            var keySch = this.Add(new FieldCode(this.Code, "F7068"), code => new MxInt32KeySchema("md.territory.key", this.AContext, code, key => new TerritoryKey(key))
            {
                HasOption = true,
                Sortable = true,
            }, propertyName);
            
            
            // A name may be at most 79 characters long.
            this.Add(new FieldCode(this.Code, "F17891"), code => new StringSchema(this.AContext, code)
            {
                ResourceId = "Name",
                Name = "Name",
                MaxLength = 79,
                HasOption = true,
                Sortable = true,
            }, propertyName);
            this.Add(new FieldCode(this.Code, "F11848"), code => new UidEnumSchema(this.AContext, code),
                     propertyName);
            this.Add(new FieldCode(this.Code, "F26380"), code => new BooleanSchema(this.AContext, code)
            {
                Sortable = true,
            }, propertyName);
            this.Add(new FieldCode(this.Code, "F30211"), code => new IntegerSchema(this.AContext, code)
            {
                Sortable = true,
            }, propertyName);
            this.Add(new FieldCode(this.Code, "F17713"), code => new DateTimeSchema(this.AContext.DateTimeContext, this.AContext, code)
            {
                ResourceId = "CreationDateName",
                Name = "CreationDate",
                Sortable = true,
            }, propertyName);
            this.Add(new FieldCode(this.Code, "F17705"), code => new UidSchema(this.AContext, code)
            {
                ResourceId = "CreatorName",
                Name = "Creator",
                Sortable = true,
            }, propertyName);
            this.Add(new FieldCode(this.Code, "F17609"), code => new DateTimeSchema(this.AContext.DateTimeContext, this.AContext, code)
            {
                ResourceId = "ModificationDateName",
                Name = "ModificationDate",
                Sortable = true,
            }, propertyName);
            this.Add(new FieldCode(this.Code, "F17606"), code => new UidSchema(this.AContext, code)
            {
                ResourceId = "ModifierName",
                Name = "Modifier",
                Sortable = true,
            }, propertyName);
            // The display string F16462 cannot be assigned and lists no queryable entries;
            // GetDisplayValue reads its value.
            this.Add(new FieldCode(this.Code, "F16462"), code =>
            {
                var fieldSchema = new StringSchema(this.AContext, code);
                fieldSchema.Assignable = false;
                fieldSchema.Queryable = new string[] { };
                return fieldSchema;
            }, propertyName);
            // Nested metadata is required (not nullable), internal and not assignable, and carries
            // no resource id.
            this.Add(new FieldCode(this.Code, "F16467"), code => new MetadataSchema(this.AContext, code)
            {
                Name = "Metadata",
                ResourceId = null,
                Nullable = false,
                Assignable = false,
                Internal = true,
            }, propertyName);
        }

        public string GetDisplayValue(ITerritoryObject o)
        {
            // A null object gives null, while an object lacking F16462 gives an empty string, so
            // callers can tell the two cases apart.
            return o == null ? null : o.HasPropertyValue("F16462") ? o.Property<IStringValue>("F16462").Value : "";
        }

        /// <summary>
        /// The label is the scode argument, returned as given.
        /// </summary>
        public static string GetTerritoryLabel(string scode, string key, string uid)
        {
            return scode;
        }

        public override bool Validate(IValue v, ref string msg)
        {
            // Only TerritoryObject values reach DoValidate; null and any other type fail.
            return v == null ? false : typeof(TerritoryObject).IsAssignableFrom(v.GetType()) ? DoValidate(v as MxMultiValue, ref msg) : false;
        }
        /// <summary>
        /// Version 0.3, which the constructor stamps on each schema.
        /// </summary>
        public static readonly VersionInfo Version_Current = new VersionInfo((Int16)0, (Int16)3);
    }
}
