/*
 * Orders Option objects ascending by AlternateSortValue using invariant comparison; an exception
 * from comparing mismatched or non-comparable values is rethrown to the caller of the sort.
 */
using System;
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class UDFItemComparerBySortIndex : IComparer
	{
        public int Compare(object x, object y)
        {
            Option option1 = (Option)x;
            Option option2 = (Option)y;

            try
            {
                return Comparer.DefaultInvariant.Compare(option1.AlternateSortValue, option2.AlternateSortValue);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
