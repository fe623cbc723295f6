/*
 * Uid key for calendar legend objects, with a typed Assign that forwards to the base.
 */
namespace Valraria.Model
{
	public class CalendarLegendKey : UidKey
	{
		internal CalendarLegendKey() : base()
		{ }

		public CalendarLegendKey(KeySchema schema) : base(schema)
		{ }

		public void Assign(CalendarLegendKey key) => base.Assign(key);
	}
}
