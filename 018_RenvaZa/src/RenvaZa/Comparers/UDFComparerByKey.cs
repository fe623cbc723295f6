/*
 * Orders UdfDefinition objects by Key using invariant comparison, independent of their labels and
 * alternate sort values.
 */
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class UDFComparerByKey : IComparer
    {
        public int Compare(object x, object y)
        {
            UdfDefinition udf1 = (UdfDefinition)x;
            UdfDefinition udf2 = (UdfDefinition)y;
            return Comparer.DefaultInvariant.Compare(udf1.Key, udf2.Key);
        }
    }
}
