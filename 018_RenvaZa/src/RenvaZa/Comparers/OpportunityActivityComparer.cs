/*
 * Orders OpportunityActivity objects ascending by Order.Value through Comparer.DefaultInvariant,
 * which needs both values to be of the same comparable type.
 */
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class OpportunityActivityComparer : IComparer
	{
        public int Compare(object x, object y)
        {
			OpportunityActivity task1 = (OpportunityActivity)x;
			OpportunityActivity task2 = (OpportunityActivity)y;

			return Comparer.DefaultInvariant.Compare(task1.Order.Value, task2.Order.Value);
        }
    }
}
