/*
 * Resolves numbered basic formula fields against a case object. CaseFormulaFieldId2FieldId turns a
 * number into a field name, and ConvertBasicField then returns the case's own property of that
 * name. When the case lacks that property, it builds a value from the case key for the company and
 * case number fields. It returns null in every other case.
 */
namespace Valraria.Model
{
	public class CaseFormulaFieldMap : FormulaFieldMap
	{
		public override IValue ConvertBasicField(int BasicFieldId, IObject o)
		{
			// An unknown id gives a null name, which falls through to the final null.
			var name = CaseFormulaFieldId2FieldId(BasicFieldId);
			if (name != null)
			{
				// A property the object has is returned first, so the company and case number
				// branches run only when it is missing.
				if (o.HasProperty(name))
					return ((IMultiValue)o).Property<IValue>(name);

				// Company comes back as a string value that holds the case key's Id.
				if (name == FieldId.COMPANY)//Company is a keyfield, but you may want to show up the name in combobox when used in web
					return new StringValue(new StringSchema(((ICaseObject)o).Schema.AContext, new FieldCode(FieldId.ID)))
					{ Value = ((ICaseObject)o).Key.Id };//Fake name by id - In the web combobox can only do starts with anyway

				if (name == FieldId.CASENUMBER)
				{
					// Case number comes back as a numeric value taken from the case key's Number.
					var number = new NumericSchema(((ICaseObject)o).Schema.AContext, new FieldCode(FieldId.CASENUMBER_ID)).CreateObject<NumericField>();
					number.Value = ((ICaseObject)o).Key.Number; //Fake name by id - In the web combobox can only do starts with anyway
					return number;
				}
			}

			return null;
		}

		public CaseFormulaFieldMap() : base() { }

		public static string CaseFormulaFieldId2FieldId(int fid)
		{
			// Ids 9, 14, 17 and 30, and any id outside 1 to 31, map to null. Every other listed id
			// except 31 is read from the string table.
			switch (fid)
			{
				case 1: return StringTableLoader.GetString(29329);
				case 2: return StringTableLoader.GetString(28311);
				case 3: return StringTableLoader.GetString(28458);
				case 4: return StringTableLoader.GetString(29366);
				case 5: return StringTableLoader.GetString(29292);
				case 6: return StringTableLoader.GetString(16566);
				case 7: return StringTableLoader.GetString(31943);
				case 8: return StringTableLoader.GetString(29369);
				case 10: return StringTableLoader.GetString(17713);
				case 11: return StringTableLoader.GetString(17705);
				case 12: return StringTableLoader.GetString(28691);
				case 13: return StringTableLoader.GetString(28698);
				case 15: return StringTableLoader.GetString(32036);
				case 16: return StringTableLoader.GetString(18395);
				case 18: return StringTableLoader.GetString(28327);
				case 19: return StringTableLoader.GetString(28323);
				case 20: return StringTableLoader.GetString(16571);
				case 21: return StringTableLoader.GetString(28693);
				case 22: return StringTableLoader.GetString(28331);
				case 23: return StringTableLoader.GetString(17609);
				case 24: return StringTableLoader.GetString(17606);
				case 25: return StringTableLoader.GetString(29250);
				case 26: return StringTableLoader.GetString(29271);
				case 27: return StringTableLoader.GetString(29435);
				case 28: return StringTableLoader.GetString(28339);
				case 29: return StringTableLoader.GetString(28228);
				// Id 31 yields the company field name directly, which is what the company branch
				// in ConvertBasicField compares against.
				case 31: return FieldId.COMPANY;
				default: return null;
			}
		}
	}
}
