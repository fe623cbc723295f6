/*
 * Orders User objects alphabetically by DisplayName using culture-invariant comparison, without
 * the blank or bracket rules of UserComparer.
 */
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class UserObjectComparerByDisplayName : IComparer
	{
        public int Compare(object x, object y)
        {
            User c1 = (User)x;
            User c2 = (User)y;

            return Comparer.DefaultInvariant.Compare(c1.DisplayName, c2.DisplayName);
        }
    }
}
