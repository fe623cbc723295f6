/*
 * Orders Option objects alphabetically by DisplayValue, using invariant-culture comparison so the
 * result does not depend on the current thread culture.
 */
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class OptionsComparer : IComparer
	{
        public int Compare(object x, object y)
        {
            Option task1 = (Option)x;
            Option task2 = (Option)y;

            return Comparer.DefaultInvariant.Compare(task1.DisplayValue, task2.DisplayValue);
        }
    }
}
