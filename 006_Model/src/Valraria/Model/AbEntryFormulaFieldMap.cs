/*
 * Maps numeric formula field ids to field codes and resolves them against an AbEntry object.
 * ConvertBasicField first translates the id through the static lookup table. If the object has a
 * property under that code, it returns that property. Two codes are not read from properties but
 * built from the entry's key, one as a string value and one as a numeric value. Any other
 * unmatched id yields null.
 */
namespace Valraria.Model
{
	public class AbEntryFormulaFieldMap : FormulaFieldMap
	{
		public override IValue ConvertBasicField( int BasicFieldId, IObject o )
		{
			string fieldId = AbEntryFormulaFieldId2FieldId( BasicFieldId );
			// If the object itself carries one of the two computed codes as a property, that
			// stored value is returned and the switch below is skipped.
			if ( fieldId != null && o.HasProperty( fieldId ) )
			{
				return ((IMultiValue)o).Property<IValue>( fieldId );
			}
			// A null fieldId, meaning the id is not in the table, matches no case and falls
			// through to return null.
			switch ( fieldId )
			{
				case "L-28667":
					{
						return new StringValue( new StringSchema( ((IAbEntryObject)o).Schema.AContext, new FieldCode( "L-28546" ) ) )
						{
							// The value is the key's Id, with "-" and the key Number appended only
							// when the "L-16571" property equals "P". For example, Id "X" and
							// Number 3 give "X-3" in that case and "X" otherwise.
							Value = ((IAbEntryObject)o).Key.Id + (((IMultiValue)((IAbEntryObject)o)).Property<StringValue>("L-16571").Value == "P" ? "-" + ((IAbEntryObject)o).Key.Number.ToString() : "")
						};
					}
				case "L-28557":
					{
						NumericField field = new NumericSchema( ((IAbEntryObject)o).Schema.AContext, new FieldCode( "L-28560" ) ).CreateObject<NumericField>();
						field.Value = ((IAbEntryObject)o).Key.Number;
						return field;
					}
			}
			return null;
		}

		/// <summary>
		/// Returns the code for a known formula id, or null for any id outside the table, including
		/// gaps such as 24 to 26. Ids 27 and 35 map to the two codes that ConvertBasicField
		/// computes.
		/// </summary>
		public static string AbEntryFormulaFieldId2FieldId( int fid )
		{
			switch ( fid )
			{
				case 1: return "L-12166";
				case 2: return "L-12163";
				case 3: return "L-12181";
				case 4: return "L-12184";
				case 5: return "L-12193";
				case 6: return "L-12202";
				case 7: return "L-12221";
				case 8: return "L-12097";
				case 9: return "L-12116";
				case 10: return "L-12125";
				case 11: return "L-12138";
				case 12: return "L-12039";
				case 13: return "L-12052";
				case 14: return "L-12066";
				case 15: return "L-12082";
				case 16: return "L-11970";
				case 17: return "L-11984";
				case 18: return "L-12001";
				case 19: return "L-12023";
				case 20: return "L-11904";
				case 21: return "L-11926";
				case 22: return "L-11943";
				case 23: return "L-11957";
				case 27: return "L-28667";
				case 35: return "L-28557";
				case 38: return "L-16571";
				case 39: return "L-17705";
				case 40: return "L-17713";
				case 42: return "L-17609";
				case 45: return "L-17606";
				case 46: return "L-11846";
				case 47: return "L-11848";
				case 50: return "L-11871";
				case 51: return "L-11882";
				case 52: return "L-11781";
				case 53: return "L-11792";
				case 54: return "L-11811";
				case 55: return "L-11838";
				case 56: return "L-11721";
				case 61: return "L-11748";
				case 62: return "L-11764";
			}
			return null;
		}
	}
}
