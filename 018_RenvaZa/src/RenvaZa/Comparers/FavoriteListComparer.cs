/*
 * Orders FavoriteList objects by DisplayName with invariant-culture comparison; the object
 * overload only casts and forwards to the public typed overload.
 */
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class FavoriteListComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return Compare((FavoriteList)x, (FavoriteList)y);
        }
        public int Compare(FavoriteList x, FavoriteList y)
        {
            return Comparer.DefaultInvariant.Compare(x.DisplayName, y.DisplayName);
        }
    }
}
