using System;
using Newtonsoft.Json;
using Valraria.Model.Access;
using Valraria.Data;


namespace Valraria.Model
{
	// ***** CUSTOM SORT SCHEMA *****

	// A Custom Sort field stores a signed sort order integer as a
	// fixed-width numeric string, offset so that negative numbers sort
	// before positive ones when compared as strings.
	public class CustomSortSchema : StringSchema
	{
		const Int32 FIELD_LENGTH = 12;
		const String ZEROS = "999999999999";

		public CustomSortSchema(IAccessContext ctx, FieldCode code)
			: base(ctx, code)
		{
		}

		public CustomSortSchema(IAccessContext ctx, FieldCode code, UdfDefinitionRecord def)
			: base(ctx, code)
		{
		}
		/// <summary>
		/// Negative values map to 0..2147483647 and positive ones to 2147483648 and up, so the
		/// padded strings sort in numeric order. For example, -1 becomes "002147483647" and 1
		/// becomes "002147483648".
		/// </summary>
		public static String Build(Int32 value, String name)
		{
			String csv;

			if(value < 0)
			{
				csv = Convert.ToString(value + 2147483647L + 1).PadLeft(FIELD_LENGTH, '0');
			}
			else if(value > 0)
			{
				csv = Convert.ToString(value + 2147483647L).PadLeft(FIELD_LENGTH, '0');
			}
			else if(!String.IsNullOrEmpty(name))
			{
				csv = "2" + name;
			}
			else
			{
				csv = "2";
			}

			return csv;
		}

		public static Boolean Parse(out Int32 value, String csv)
		{
			Boolean ok = true;

			value = 0;

			// Empty, over-long or "2"-prefixed text leaves value at 0 and still returns true.
			if(String.IsNullOrEmpty(csv) || csv.Length > FIELD_LENGTH || csv.StartsWith("2"))
			{
			}
			else
			{
				try
				{
					// Substract max and do not Convert.ToInt32() because that would
					// lose the sign in case the number was keyed or came from import
					var big = Convert.ToInt64(csv);

					// Above Int32.MaxValue the stored value was positive, so subtracting MaxValue
					// gives it back. Otherwise it was negative and had 1 more added, which is
					// subtracted here as well.
					if(big > Int32.MaxValue)
					{
						value = (Int32)(big - Int32.MaxValue);
					}
					else
					{
						value = (Int32)(big - Int32.MaxValue - 1);
					}
				}
				catch
				{
					// Non-numeric text makes Parse return false with value left at 0.
					ok = false;
				}
			}

			return ok;
		}
	}
}
