/*
 * Describes the calendar legend entry record at version 0.1 and builds, checks and reads its
 * objects. The constructor marks the schema as an entry. AddProperty hands Add five field codes,
 * each with a factory for its property schema: a UID key, two enum lists, a read-only string and
 * an internal read-only date-time. CreateObject and Validate tie the schema to
 * CalendarLegendObject, and GetLegendText reads one string property from such an object. Every
 * code and name comes from a numbered StringTableLoader lookup.
 */
using System;
namespace Valraria.Model
{
    public class CalendarLegendSchema : MxObjectSchema
    {
        public static readonly VersionInfo Version_Current = new VersionInfo(0, 1);

        public override string ValrariaType => StringTableLoader.GetString(30204);

        public CalendarLegendSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Version = Version_Current;
            Entry = true;
        }

        public override T CreateObject<T>()
        {
            // Any T that CalendarLegendObject can be assigned to gets a new object bound to this
            // schema, so asking for a base type or interface works too. Any other T gets
            // default(T), which is null because the "as T" cast needs a reference type.
            return typeof(T).IsAssignableFrom(typeof(CalendarLegendObject)) ? new CalendarLegendObject(this) as T : default(T);
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // The key's FieldCode takes an extra one-element string array, and its factory wraps
            // each raw key in a CalendarLegendKey. The key can be queried through one named entry
            // only and cannot be sorted.
            Add(new FieldCode(Code, StringTableLoader.GetString(16533), new[] { StringTableLoader.GetString(30089) }), c =>
            {
                UidKeySchema s = new UidKeySchema(StringTableLoader.GetString(30289), AContext, c, k => new CalendarLegendKey(k));

                s.Queryable = new[] { StringTableLoader.GetString(18245) };
                s.Sortable = false;

                return s;
            }, propertyName);

            // This enum list and the next one take the same settings: not internal, HasOption on,
            // and Queryable set to an empty array.
            Add(new FieldCode(Code, StringTableLoader.GetString(30096)), c => new CalendarLegendUserEnumSchema(AContext, c)
            {
                Internal = false,
                Queryable = new string[] { },
                HasOption = true
            }, propertyName);

            Add(new FieldCode(Code, StringTableLoader.GetString(30110)), c => new CalendarLegendLocationEnumSchema(AContext, c)
            {
                Internal = false,
                Queryable = new string[] { },
                HasOption = true
            }, propertyName);

            // The MaxID value is set on the FieldCode itself, not on the StringSchema the factory
            // returns.
            Add(new FieldCode(Code, StringTableLoader.GetString(16462)) { MaxID = StringTableLoader.GetString(30112) }, c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[] { }, Sortable = false, HasOption = false }, propertyName);

            Add(new FieldCode(Code, StringTableLoader.GetString(17609)), c => new DateTimeSchema(AContext.DateTimeContext, AContext, c)
            {
                Assignable = false,
                Queryable = new string[] { },
                Sortable = false,
                HasOption = false,
                Internal = true
            }, propertyName);
        }

        internal string GetLegendText(CalendarLegendObject l)
        {
            // Gives null for a null object and "" when the property has no value; only a set
            // property yields its stored string. For example, a legend whose text was never set
            // returns "", not null.
            return (l is null) ? null : (l.HasPropertyValue(StringTableLoader.GetString(16875)) ? l.Property<IStringValue>(StringTableLoader.GetString(16875)).Value : "");
        }

        public override bool Validate(IValue v, ref string msg)
        {
            // A null value, or any type that is not a CalendarLegendObject, returns false at once
            // and leaves msg unchanged; only a matching object reaches DoValidate.
            return (v is object && typeof(CalendarLegendObject).IsAssignableFrom(v.GetType()))
                ? DoValidate(v as MxMultiValue, ref msg)
                : false;
        }
    }
}
