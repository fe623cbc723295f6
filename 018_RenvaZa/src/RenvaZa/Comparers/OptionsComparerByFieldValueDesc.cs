/*
 * Four Option orderings built on FieldValue: descending text, ascending and descending integer
 * conversion, and a descending variant that joins FieldValue with DisplayValue.
 */
using System;
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class OptionsComparerByFieldDisplayValueDesc : IComparer
	{
        public int Compare(object x, object y)
        {
            Option task1 = (Option)x;
            Option task2 = (Option)y;

            // Each side joins one option's FieldValue with the other's DisplayValue: with option1
            // ("2","B") and option2 ("1","A"), "1B" against "2A" is negative, so option1 comes
            // first.
            return Comparer.DefaultInvariant.Compare(task2.FieldValue + task1.DisplayValue, task1.FieldValue + task2.DisplayValue);
        }
    }

	public class OptionsComparerByFieldValueDesc : IComparer
    {
        public int Compare(object x, object y)
        {
            Option task1 = (Option)x;
            Option task2 = (Option)y;

            // The second argument goes first, so higher FieldValue text sorts earlier.
            return Comparer.DefaultInvariant.Compare(task2.FieldValue, task1.FieldValue);
        }
    }

	public class OptionsComparerByFieldIntegerValue : IComparer
	{
        public int Compare(object x, object y)
        {
            Option task1 = (Option)x;
            Option task2 = (Option)y;

            // Convert.ToInt32 throws FormatException on non-numeric FieldValue text, which ends
            // the sort; a null value converts to 0.
            return Comparer.DefaultInvariant.Compare(Convert.ToInt32(task1.FieldValue), Convert.ToInt32(task2.FieldValue));
        }
    }

	public class OptionsComparerByFieldIntegerValueDesc : IComparer
    {
        public int Compare(object x, object y)
        {
            Option task1 = (Option)x;
            Option task2 = (Option)y;

            return Comparer.DefaultInvariant.Compare(Convert.ToInt32(task2.FieldValue), Convert.ToInt32(task1.FieldValue));
        }
    }
}
