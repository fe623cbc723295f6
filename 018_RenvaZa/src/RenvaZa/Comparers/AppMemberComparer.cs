/*
 * Orders AppMember objects alphabetically by DisplayName; the public object overload casts both
 * arguments and hands them to a typed private overload.
 */
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class AppMemberComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return Compare((AppMember)x, (AppMember)y);
        }
        private int Compare(AppMember x, AppMember y)
        {
            return Comparer.DefaultInvariant.Compare(x.DisplayName, y.DisplayName);
        }
    }
}
