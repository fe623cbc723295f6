/*
 * Describes the address entry type: its type name, version and the field schemas an address object
 * exposes. AddProperty registers each field with its code, resource id, length limit and sort,
 * query, assign and aggregate flags, and passes the requested property name to every Add call.
 * CreateObject builds AddressObject instances bound to this schema. Validate accepts only
 * AddressObject values and hands them to DoValidate. AddLabelFilter targets the L field of the
 * field schema it is given.
 */
using Valraria.Data;
using Valraria.Model.Query;
using System;

namespace Valraria.Model
{
    public partial class AddressSchema : MxObjectSchema
    {
        /// 
        /// MX Object and the code for this type
        /// 
        public override string ValrariaType { get { return "AB_Adrs"; } }

        /// 
        /// Constructor
        /// 
        public AddressSchema(IAccessContext ctx, FieldCode code) 
            : base(ctx, code) {
            // Version_Current is a static readonly field, so it is already initialised (to 1.5)
            // before any instance constructor runs.
            Version = Version_Current;

            // default settings
            HasOption = true;
            // Mark schema as entry
            Entry = true;
        }

        /// 
        /// Populate the property list with fields
        /// 
        /// name of the property to be added
        /// flag to include the mxFeild of description label
        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // Id holds the address's own AddressKey; the factory ks => new AddressKey(ks) builds
            // key values from the key schema.
            Add(new FieldCode(Code, "Id"), c => new MxEntityKeySchema("AddressKey", AContext, c, ks => new AddressKey(ks)) { ResourceId = "OP_ADRS_ID", Name = "Id" },
                propertyName);

            // The factories read Entry when they run. Because the constructor sets Entry to true,
            // Ar here is both nullable and assignable.
            Add(new FieldCode(Code, "Ar"), c => new StringSchema(AContext, c) 
            { 
                ResourceId = "OP_ADRS_AREA", 
                Nullable = Entry, 
                Assignable = Entry, 
                Name = "Ar", 
                MaxLength = 79
            }, propertyName);

            Add(new FieldCode(Code, "City"), c => new StringSchema(AContext, c)
            {
                ResourceId = "OP_ADRS_CITY",
                Name = "City",
                MaxLength = 79,
                Sortable = true
            }, propertyName);

            Add(new FieldCode(Code, "C"), c => new StringSchema(AContext, c) 
            { 
                ResourceId = "OP_ADRS_COUNTRY", 
                Name = "C", 
                MaxLength = 79, 
                Sortable = true
            }, propertyName);

            // L, Line2 and Line3 carry HasOption, Sortable and a Max aggregate. Line4 has the same
            // sort and aggregate but no HasOption. All of these, like area, city and country, cap
            // at 79 characters.
            Add(new FieldCode(Code, "L"), c => new StringSchema(AContext, c)
            {
                ResourceId = "OP_ADRS_LINE1",
                Name = "L",
                MaxLength = 79,
                HasOption = true,
                Sortable = true,
                Aggregatable = new string[] { LogicalOperator.Max }
            }, propertyName);

            Add(new FieldCode(Code, "Line2"), c => new StringSchema(AContext, c)
            {
                ResourceId = "OP_ADRS_LINE2",
                Name = "Line2",
                MaxLength = 79,
                HasOption = true,
                Sortable = true,
                Aggregatable = new string[] { LogicalOperator.Max }
            }, propertyName);

            Add(new FieldCode(Code, "Line3"), c => new StringSchema(AContext, c)
            {
                ResourceId = "OP_ADRS_LINE3",
                Name = "Line3",
                MaxLength = 79,
                HasOption = true,
                Sortable = true,
                Aggregatable = new string[] { LogicalOperator.Max }
            }, propertyName);

            Add(new FieldCode(Code, "Line4"), c => new StringSchema(AContext, c)
            {
                ResourceId = "OP_ADRS_LINE4",
                Name = "Line4",
                MaxLength = 79,
                Sortable = true,
                Aggregatable = new string[] { LogicalOperator.Max }
            }, propertyName);

            // Add geocoding
            Add(new FieldCode(Code, "GL"), c => new GeoLocationSchema(AContext, c)
            {                
                Name = "GL",
                Internal = true,
                Nullable = true
            }, propertyName);
            
            // With Entry true, Cu is assignable and not internal. Its empty Queryable list means
            // no query operators are listed for it.
            Add(new FieldCode(Code, "Cu"), c => new BooleanSchema(AContext, c)
            {              
                Name = "Cu",
                Assignable = Entry,
                Queryable = new string[0],
                Internal = !Entry
            }, propertyName);

            // Rf holds an AbEntryKey and is never assignable; because Internal follows !Entry, Rf
            // is not internal in this entry schema.
            Add(new FieldCode(Code, "Rf"), c => new MxEntityKeySchema(
                "AbEntryKey", AContext, c, ks => new AbEntryKey(ks))
                {
                    Name = "Rf", 
                    Assignable = false, 
                    Internal = !Entry
                },
                propertyName);

            // T is read-only and lists no query operators.
            Add(new FieldCode(Code, "T"), c => new StringSchema(AContext, c) 
            { 
                Name = "T",
                Assignable = false, 
                Queryable = new string[0]
            }, propertyName);

            // Me is internal, read-only and non-nullable, and its ResourceId is cleared
            // explicitly.
            Add(new FieldCode(Code, "Me"), c => new MetadataSchema(AContext, c)
            {
                Name = "Me",
                ResourceId = null,
                Nullable = false,
                Assignable = false,
                Internal = true
            }, propertyName);

            // UI and LU hold user ids, and DC and LD hold timestamps; the date fields take
            // AContext.DateTimeContext as well as the access context.
            Add(new FieldCode(Code, "UI"), c => new UidSchema(AContext, c)
            {
                Name = "UI",
                ResourceId = "OP_ADRS_UID",
                HasOption = true,
                Sortable = true
            }, propertyName);

            Add(new FieldCode(Code, "DC"), c => new DateTimeSchema(AContext.DateTimeContext, AContext, c)
            {
                Name = "DC",
                ResourceId = "OP_ADRS_DATECREATED",
                Sortable = true
            }, propertyName);

            Add(new FieldCode(Code, "LU"), c => new UidSchema(AContext, c)
            {
                Name = "LU",
                ResourceId = "OP_ADRS_LASTUID",
                HasOption = true,
                Sortable = true
            }, propertyName);

            Add(new FieldCode(Code, "LD"), c => new DateTimeSchema(AContext.DateTimeContext, AContext, c)
            {
                Name = "LD",
                ResourceId = "OP_ADRS_DATEMODIFIED",
                Sortable = true
            }, propertyName);
        }

        /// 
        /// return the display value of the specified AddressObject
        /// 
        public string GetDisplayValue(IAddressObject o)
        {
            // A null object yields null, while an object without a Description value yields an
            // empty string, so callers can tell the two cases apart.
            if (o == null)
                return null;

            if (o.HasPropertyValue("Description"))
                return ((IMultiValue)o).Property<IStringValue>("Description").Value;

            return "";
        }

        /// 
        /// Verifies that the specified value can validly hold an address object
        /// 
        /// the address object value
        /// the error message
        /// 
        public override bool Validate(IValue v, ref string msg)
        {
            // Only an AddressObject or a subclass reaches DoValidate; null and every other value
            // type return false without msg being set here.
            if (v != null && typeof(AddressObject).IsAssignableFrom(v.GetType()))
                return DoValidate(v as MxMultiValue, ref msg);

            return false;
        }

        /// 
        /// Create an Address Object for this MxObject Schema 
        /// 
        /// the type of address, for now we only support Address type
        /// 
        public override T CreateObject<T>()
        {
            // An AddressObject is returned only when T can hold one, for example AddressObject
            // itself, a base class or an interface it implements. Any other T gets default(T).
            if (typeof(T).IsAssignableFrom(typeof(AddressObject)))
                return new AddressObject(this) as T;
            
            return default(T);
        }

        /// 
        /// Populates the query criteria used to build an alphanumeric filter against an Address field (passed in).
        /// 
        /// The query criteria to populate.
        /// The field schema containing the alpha to filter against.
        public override void AddLabelFilter(LogicalClause or, CustomizationStringSchema fsch) 
        {
            // The value is the regular expression ^[^a-zA-Z], which matches text whose first
            // character is not an ASCII letter. It is created from fsch["L"] and added to the
            // clauses of the LogicalClause passed in.
            var value = fsch["L"].CreateObject<StringValue>();
            value.Value = "^[^a-zA-Z]";
            or.Clauses.Add(new StringClause("1", fsch["L"] as StringSchema, value));
        }

        /// 
        /// Version_Current of the address schema
        /// 
        public static readonly VersionInfo Version_Current = new VersionInfo(1, 5);
    }
}
