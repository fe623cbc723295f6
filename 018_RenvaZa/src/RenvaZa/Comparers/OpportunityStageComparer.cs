/*
 * Orders OpportunityStage objects in descending order of From.Value + To.Value, computed per
 * stage; the second stage goes first, so larger results sort earlier.
 */
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class OpportunityStageComparer : IComparer
	{
        public int Compare(object x, object y)
        {
            OpportunityStage task1 = (OpportunityStage)x;
            OpportunityStage task2 = (OpportunityStage)y;
            return Comparer.DefaultInvariant.Compare(task2.From.Value + task2.To.Value, task1.From.Value + task1.To.Value);
        }
    }
}
