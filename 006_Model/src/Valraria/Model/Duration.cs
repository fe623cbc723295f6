/*
 * Numeric value type whose only constructor requires a DurationSchema.
 */
namespace Valraria.Model
{
	public class Duration : Numeric
	{
		public Duration(DurationSchema sch) : base(sch) { }
	}
}
