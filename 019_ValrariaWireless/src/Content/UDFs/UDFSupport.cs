/*
 * Defines integer codes for kinds of user-defined field values, and a comparer that orders Option
 * objects by their AlternateSortValue. The comparer can sort lists of options by that value.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using Valraria.Data;

namespace Valraria.Wireless.Content.UDFs
{
    class UdfType
    {
        public const int Table = 0;
        public const int Date = 1;
        public const int Numeric = 2;
        public const int Alphanumeric = 3;
        public const int Duration = 6;
    };

    public class UDFItemComparerBySortIndex : IComparer
    {
        public int Compare(object x, object y)
        {
            // Both arguments must be Option instances; anything else throws InvalidCastException
            // here.
            Option option1 = (Option)x;
            Option option2 = (Option)y;
            try
            {
                // The invariant-culture comparer makes string sort values order the same whatever
                // the current thread culture is.
                return Comparer.DefaultInvariant.Compare(option1.AlternateSortValue, option2.AlternateSortValue);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
