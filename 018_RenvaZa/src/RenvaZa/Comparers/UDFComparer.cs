/*
 * Orders UdfDefinition objects ascending by AlternateSortValue with Comparer.DefaultInvariant,
 * which places null values before non-null ones.
 */
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class UDFComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            UdfDefinition udf1 = (UdfDefinition)x;
            UdfDefinition udf2 = (UdfDefinition)y;
            return Comparer.DefaultInvariant.Compare(udf1.AlternateSortValue, udf2.AlternateSortValue);
        }
    }
}
