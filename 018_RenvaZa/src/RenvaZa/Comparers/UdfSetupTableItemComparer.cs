/*
 * Two UdfSetupTableItem orderings: one by AlternateSortValue text with a Name tie-break for a
 * marker value, and one purely by Name.
 */
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class UdfSetupTableItemComparer : IComparer
	{
        public int Compare(object x, object y)
        {
            UdfSetupTableItem task1 = (UdfSetupTableItem)x;
            UdfSetupTableItem task2 = (UdfSetupTableItem)y;

            // Only when both items hold the exact string "999999999999" are they ordered by Name;
            // if just one holds it, the plain text comparison of AlternateSortValue applies.
            if (task1.AlternateSortValue.Value == "999999999999" && 
                task2.AlternateSortValue.Value == "999999999999")
            {
                return Comparer.DefaultInvariant.Compare(task1.Name.Value, task2.Name.Value);
            }
            else
            {
                return Comparer.DefaultInvariant.Compare(task1.AlternateSortValue.Value, task2.AlternateSortValue.Value);
            }
        }
    }

    /// <summary>
    /// Ignores AlternateSortValue entirely and orders by Name.Value with invariant comparison.
    /// </summary>
    public class UdfSetupTableItemDisplayNameComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            UdfSetupTableItem task1 = (UdfSetupTableItem)x;
            UdfSetupTableItem task2 = (UdfSetupTableItem)y;
            return Comparer.DefaultInvariant.Compare(task1.Name.Value, task2.Name.Value);
        }
    }
}
