/*
 * Key list bound to an MxKeyEnumSchema, whose display text is always empty.
 */
namespace Valraria.Model
{
	public class MxKeyEnumField : MxKeyEnum, IListEnumField<MxKeyEnumSchema, MxEntityKey>
	{
		public MxKeyEnumSchema Schema { get; protected set; }
		public override string DisplayValue { get { return ""; } }
		public MxKeyEnumField(MxKeyEnumSchema sch)
		{
			Schema = sch;
		}

		public string ToString(bool includeCode)
		{
			// True uses virtual dispatch; false calls the base version directly.
			if (includeCode)
				return ToString();
			return base.ToString();
		}
	}
}
