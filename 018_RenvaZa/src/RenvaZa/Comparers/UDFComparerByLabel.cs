/*
 * Orders MaxField objects by Label, by their definition's AlternateSortValue, or by SortIndex,
 * depending on which data each pair carries.
 */
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class UDFComparerByLabel : IComparer
    {
        public int Compare(object x, object y)
        {
            MaxField field1 = (MaxField)x;
            MaxField field2 = (MaxField)y;

            // If either SortIndex is empty the pair falls back to Label; otherwise
            // AlternateSortValue decides when both Definitions exist, and SortIndex decides only
            // when a Definition is missing.
            if (field1.SortIndex.Length == 0 || field2.SortIndex.Length == 0)
                return Comparer.DefaultInvariant.Compare(field1.Label, field2.Label);

            if (field1.Definition != null && field2.Definition != null)
            {
                return Comparer.DefaultInvariant.Compare(field1.Definition.AlternateSortValue, field2.Definition.AlternateSortValue);
            }
            else
                return Comparer.DefaultInvariant.Compare(field1.SortIndex, field2.SortIndex);
        }
    }
}
