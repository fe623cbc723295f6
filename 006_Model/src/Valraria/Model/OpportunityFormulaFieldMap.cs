/*
 * Resolves numbered basic formula fields against an opportunity object.
 * OpportunityFormulaFieldId2FieldId turns a number into a field name, and ConvertBasicField then
 * returns the opportunity's own property of that name. When the opportunity lacks that property,
 * it builds a value from the key for the company and opportunity number fields. It returns null in
 * every other case.
 */
namespace Valraria.Model
{
	public class OpportunityFormulaFieldMap : FormulaFieldMap
	{
		public override IValue ConvertBasicField(int BasicFieldId, IObject o)
		{
			// An unknown id gives a null name, which falls through to the final null.
			var name = OpportunityFormulaFieldId2FieldId(BasicFieldId);
			if (name != null)
			{
				// A property the object has is returned first, so the branches below run only when
				// it is missing.
				if (o.HasProperty(name))
					return ((IMultiValue)o).Property<IValue>(name);

				// Company comes back as a string value that holds the opportunity key's Id.
				if (name == FieldId.COMPANY)//Company is a keyfield, but you may want to show up the name in combobox when used in web
					return new StringValue(new StringSchema(((IOpportunityObject)o).Schema.AContext, new FieldCode(FieldId.ID)))
					{ Value = ((IOpportunityObject)o).Key.Id };//Fake name by id - In the web combobox can only do starts with anyway

				if (name == FieldId.OPPORTUNITYNUMBER)
				{
					// Opportunity number comes back as a numeric value taken from the opportunity
					// key's Number.
					var number = new NumericSchema(((IOpportunityObject)o).Schema.AContext, new FieldCode(FieldId.OPPORTUNITYNUMBER_ID)).CreateObject<NumericField>();
					number.Value = ((IOpportunityObject)o).Key.Number; //Fake name by id - In the web combobox can only do starts with anyway
					return number;
				}
			}

			return null;
		}

		public OpportunityFormulaFieldMap() : base() { }

		public static string OpportunityFormulaFieldId2FieldId(int fid)
		{
			// Ids 4, 21, 24, 27 and 28, and any id outside 1 to 32, map to null. Every other
			// listed id except 17 is read from the string table.
			switch (fid)
			{
				case 1: return StringTableLoader.GetString(16566);
				case 2: return StringTableLoader.GetString(28575);
				case 3: return StringTableLoader.GetString(28584);
				case 5: return StringTableLoader.GetString(28594);
				case 6: return StringTableLoader.GetString(28602);
				case 7: return StringTableLoader.GetString(28492);
				case 8: return StringTableLoader.GetString(28502);
				case 9: return StringTableLoader.GetString(28509);
				case 10: return StringTableLoader.GetString(30899);
				case 11: return StringTableLoader.GetString(16539);
				case 12: return StringTableLoader.GetString(18395);
				case 13: return StringTableLoader.GetString(28536);
				case 14: return StringTableLoader.GetString(28416);
				case 15: return StringTableLoader.GetString(28435);
				case 16: return StringTableLoader.GetString(28449);
				// Id 17 yields the company field name directly, which is what the company branch
				// in ConvertBasicField compares against.
				case 17: return FieldId.COMPANY;
				case 18: return StringTableLoader.GetString(17713);
				case 19: return StringTableLoader.GetString(17705);
				case 20: return StringTableLoader.GetString(17609);
				case 22: return StringTableLoader.GetString(17606);
				case 23: return StringTableLoader.GetString(28691);
				case 25: return StringTableLoader.GetString(28458);
				case 26: return StringTableLoader.GetString(28475);
				case 29: return StringTableLoader.GetString(28366);
				case 30: return StringTableLoader.GetString(28383);
				case 31: return StringTableLoader.GetString(28405);
				case 32: return StringTableLoader.GetString(28414);
				default: return null;
			}
		}

	}
}
