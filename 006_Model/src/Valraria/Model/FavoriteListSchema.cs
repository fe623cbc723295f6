/*
 * Describes favorite-list entries at version 0.4 and maps between their related-to codes and
 * entity type numbers. The constructor marks the schema as an entry and stores itself in the
 * static Instance. AddProperty registers eleven properties, including a sortable integer key, a
 * record kind, a 39-character name, a list of member entity keys and two security properties. Type
 * and EntityKeys index the schema by the same codes used to register those properties.
 * GetDisplayValue reads the display string the same way CalendarLegendSchema.GetLegendText does.
 * The static methods translate in both directions between the related-to values and entity type
 * numbers.
 */
using System;

namespace Valraria.Model
{
    public class FavoriteListSchema : MxObjectSchema
    {
        public static readonly VersionInfo Version_Current = new VersionInfo(0, 4);

        public override string ValrariaType => StringTableLoader.GetString(30064);

        public FavoriteListSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Version = Version_Current;
            Entry = true;
            // The assignment runs inside the constructor, so each new instance replaces the
            // previous one in Instance.
            Instance = this;
        }

        /// <summary>The schema most recently built, as the access context hands it out.</summary>
        public static FavoriteListSchema Instance { get; private set; }

        /// <summary>The record-kind property (the EntityTypeSchema) and the member keys (the MxEntityKeyEnum2Schema).</summary>
        public MxFieldSchema Type => this[StringTableLoader.GetString(31988)];
        public MxFieldSchema EntityKeys => this[StringTableLoader.GetString(29955)];

        public override T CreateObject<T>()
        {
            return typeof(T).IsAssignableFrom(typeof(FavoriteListObject)) ? new FavoriteListObject(this) as T : default(T);
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // Each raw key is wrapped in a FavoriteListKey. Unlike the calendar legend key, this
            // key can be sorted.
            Add(new FieldCode(Code, StringTableLoader.GetString(16533)), c => new MxInt32KeySchema(StringTableLoader.GetString(30009), AContext, c, k => new FavoriteListKey(k)) { Sortable = true }, propertyName);

            Add(new FieldCode(Code, StringTableLoader.GetString(31988)), (c) => new EntityTypeSchema(AContext, c), propertyName);

            // The name is limited to 39 characters, and its Name is the same lookup as its field
            // code.
            Add(new FieldCode(Code, StringTableLoader.GetString(17891)), (c) => new StringSchema(AContext, c)
            {
                ResourceId = StringTableLoader.GetString(29897),
                Sortable = true,
                Name = StringTableLoader.GetString(17891),
                MaxLength = 39
            }, propertyName);

            Add(new FieldCode(Code, StringTableLoader.GetString(18395)), (c) => new StringSchema(AContext, c) { Queryable = new string[] { }, Name = StringTableLoader.GetString(18395) }, propertyName);

            Add(new FieldCode(Code, StringTableLoader.GetString(29955)), (c) => new MxEntityKeyEnum2Schema(AContext, c) { HasOption = false }, propertyName);

            // This integer is internal, cannot be assigned and cannot be sorted.
            Add(new FieldCode(Code, StringTableLoader.GetString(29974)), (c) => new IntegerSchema(AContext, c) { Assignable = false, Sortable = false, Internal = true }, propertyName);

            Add(new FieldCode(Code, StringTableLoader.GetString(17705)), (c) => new UidSchema(AContext, c)
            {
                ResourceId = StringTableLoader.GetString(29927),
                Name = StringTableLoader.GetString(17705),
                Sortable = true,
                HasOption = true
            }, propertyName);

            // The date-time's Name comes from a different lookup than its field code. The value
            // may be null.
            Add(new FieldCode(Code, StringTableLoader.GetString(17713)), (c) => new DateTimeSchema(AContext.DateTimeContext, AContext, c)
            {
                ResourceId = StringTableLoader.GetString(29944),
                Name = StringTableLoader.GetString(30980),
                Nullable = true,
                Sortable = true
            }, propertyName);

            Add(new FieldCode(Code, StringTableLoader.GetString(29978)), (c) => new SecAccess2LvlSchema(AContext, c), propertyName);

            // Like the calendar legend key, this FieldCode carries an extra one-element string
            // array. The status it describes cannot be assigned.
            Add(new FieldCode(Code, StringTableLoader.GetString(32052), new[] { StringTableLoader.GetString(32062) }), (c) => new SecStatus2LvlSchema(AContext, c) { Assignable = false }, propertyName);

            Add(new FieldCode(Code, StringTableLoader.GetString(16462)), (c) => new StringSchema(AContext, c) { Queryable = new string[] { }, Assignable = false }, propertyName);
        }

        public string GetDisplayValue(IFavoriteListObject o)
        {
            // Gives null for a null object and "" when the property is unset, matching
            // GetLegendText.
            return (o is null) ? null : (o.HasPropertyValue(StringTableLoader.GetString(16875)) ? o.Property<IStringValue>(StringTableLoader.GetString(16875)).Value : "");
        }

        public override bool Validate(IValue v, ref string msg)
        {
            return (v is object && typeof(FavoriteListObject).IsAssignableFrom(v.GetType()))
                ? DoValidate(v as MxMultiValue, ref msg)
                : false;
        }


        /// <summary>
        /// Map the favoritetype sqlproc internal value to the corresponding entity code
        /// </summary>
        /// <param name="v">value to be mapped</param>
        public static int RelatedToEntityType(int v)
        {
            // Maps 0 to 1 and 1 to 5 and returns every other value unchanged. For example, 2 gives
            // 2 and -1 gives -1.
            switch (v)
            {
                case 0: return 1;
                case 1: return 5;
                default:
                    return v;
            }
        }

        /// <summary>
        /// Map the Entity code to the internal value used by the favoritetype sqlproc entity
        /// </summary>
        /// <param name="v">value to be mapped</param>
        /// <returns>the mapped value</returns>
        /// <exception cref="MxNotSupportedException">the value has no mapping</exception>
        public static int EntityType2RelatedTo(int v)
        {
            // Only 1, 5, 2 and 19 are mapped. 1, 5 and 2 come back unchanged through
            // RelatedToEntityType. 19 becomes -1, which RelatedToEntityType returns as -1. Any
            // other value, such as 3, throws MxNotSupportedException with the value as text.
            switch (v)
            {
                case 1: return 0;
                case 5: return 1;
                case 2: return 2;
                case 19: return -1;

                default:
                    throw new MxNotSupportedException(v.ToString(),
                        StringTableLoader.GetString(29996));
            }
        }

        /// <summary>
        /// Casts the enum to its integer value and applies the same table, so unmapped enum members
        /// throw too.
        /// </summary>
        public static int EntityType2RelatedTo(EntityType et) =>
            EntityType2RelatedTo((int)et);
    }
}
