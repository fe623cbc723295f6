/*
 * Orders OpportunityRole objects by Weight.Value from heaviest to lightest; the second argument's
 * weight goes first to reverse the ascending order.
 */
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class OpportunityRoleComparerByWeightDescending : IComparer
    {
        public int Compare(object x, object y)
        {
            OpportunityRole task1 = (OpportunityRole)x;
            OpportunityRole task2 = (OpportunityRole)y;

            return Comparer.DefaultInvariant.Compare(task2.Weight.Value, task1.Weight.Value);
        }
    }
}
