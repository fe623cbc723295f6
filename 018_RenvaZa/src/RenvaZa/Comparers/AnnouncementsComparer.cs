/*
 * Orders Option items in descending order of AlternateSortValue; the arguments are swapped so the
 * larger value sorts first.
 */
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class AnnouncementsComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            Option announcement1 = (Option)x;
            Option announcement2 = (Option)y;

            return Comparer.DefaultInvariant.Compare(announcement2.AlternateSortValue, announcement1.AlternateSortValue);
        }
    }
}
