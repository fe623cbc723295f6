/*
 * Orders MaxField objects alphabetically by Label with invariant comparison; the object overload
 * casts and forwards to the public typed overload.
 */
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class MaxFieldComparerByName : IComparer
    {
        public int Compare(object x, object y)
        {
            return Compare((MaxField)x, (MaxField)y);
        }
        public int Compare(MaxField x, MaxField y)
        {
            return Comparer.DefaultInvariant.Compare(x.Label, y.Label);
        }
    }
}
