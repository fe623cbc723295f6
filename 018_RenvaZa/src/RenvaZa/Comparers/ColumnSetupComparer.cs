/*
 * Orders ColumnSetup objects alphabetically by Name.Value; the typed overload is public, so
 * callers holding ColumnSetup values can skip the object cast.
 */
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class ColumnSetupComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return Compare((ColumnSetup)x, (ColumnSetup)y);
        }
        public int Compare(ColumnSetup x, ColumnSetup y)
        {
            return Comparer.DefaultInvariant.Compare(x.Name.Value, y.Name.Value);
        }
    }
}
