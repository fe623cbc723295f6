/*
 * Orders OpportunityStanding objects by Score.Value from highest to lowest by passing the second
 * argument first to the invariant comparer.
 */
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class StandingComparerDesc : IComparer
	{
        public int Compare(object x, object y)
        {
			OpportunityStanding task1 = (OpportunityStanding)x;
			OpportunityStanding task2 = (OpportunityStanding)y;

			return Comparer.DefaultInvariant.Compare(task2.Score.Value, task1.Score.Value);
        }
    }
}
