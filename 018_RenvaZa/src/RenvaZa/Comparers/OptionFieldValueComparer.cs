/*
 * Orders Option objects by FieldValue, numerically when both values convert to Int32 and as text
 * otherwise.
 */
using System;
using System.Collections;
using Valraria.Data;
using Valraria;

namespace RenvaZa.Comparers
{
	public class OptionFieldValueComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            Option option1 = (Option)x;
            Option option2 = (Option)y;

            try
            {
                // Any conversion failure, even on one side only, falls back to text comparison:
                // "9" and "10" sort as 9 < 10, but "9" and "x" compare as strings.
                try {
                    int ID1 = Convert.ToInt32(option1.FieldValue);
                    int ID2 = Convert.ToInt32(option2.FieldValue);
                    return Comparer.DefaultInvariant.Compare(ID1, ID2);
                }catch(Exception){}
                // Exceptions from this text comparison, such as mismatched value types, propagate
                // to the caller of the sort.
                return Comparer.DefaultInvariant.Compare(option1.FieldValue, option2.FieldValue);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
