/*
 * Orders Option objects by FieldValue as plain text, so numeric text such as "10" sorts before
 * "9".
 */
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class OptionsComparerByFieldValue : IComparer
	{
        public int Compare(object x, object y)
        {
            Option task1 = (Option)x;
            Option task2 = (Option)y;

            return Comparer.DefaultInvariant.Compare(task1.FieldValue, task2.FieldValue);
        }
    }
}
