/*
 * Describes a multi-select list of calendar legend users and the list field that holds it. The
 * constructor builds the one item schema under a child field code and marks that item internal.
 * CreateObject hands out either the list field or a single user bound to that item schema.
 * Validate checks the list type first, then each non-null item against its own schema.
 */
namespace Valraria.Model
{
    public class CalendarLegendUserEnumSchema : MxEnum2Schema<CalendarLegendUserSchema>
    {
        public CalendarLegendUserEnumSchema(IAccessContext ctx, FieldCode code) : base(StringTableLoader.GetString(30141), ctx, code)
        {
            Item = new CalendarLegendUserSchema(ctx, new FieldCode(code, StringTableLoader.GetString(30915)))
            {
                Name = StringTableLoader.GetString(30278),
                Internal = true
            };

            SingleSelect = false;
            HasOption = false;
        }

        public override T CreateObject<T>()
        {
            // The list field is tested before the item, so a broad T such as object gets the list
            // field, not a user.
            if (typeof(T).IsAssignableFrom(typeof(CalendarLegendUserEnumField))) return new CalendarLegendUserEnumField(this) as T;
            if (typeof(T).IsAssignableFrom(typeof(CalendarLegendUser))) return new CalendarLegendUser(Item) as T;
            return default(T);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            if (!(v is object && typeof(CalendarLegendUserEnumField).IsAssignableFrom(v.GetType())))
                return false;

            // Null entries are skipped. The first item that fails stops the loop, and msg keeps
            // whatever that item's schema wrote.
            foreach (CalendarLegendUser i in (CalendarLegendUserEnumField)v)
            {
                if (i is object && !i.Schema.Validate(i, ref msg))
                    return false;
            }

            return true;
        }
    }

    public class CalendarLegendUserEnumField : MxEnum2List<CalendarLegendUserEnumSchema, CalendarLegendUserSchema, CalendarLegendUser>
    {
        public CalendarLegendUserEnumField(CalendarLegendUserEnumSchema schema) : base(schema)
        {
        }
    }
}
