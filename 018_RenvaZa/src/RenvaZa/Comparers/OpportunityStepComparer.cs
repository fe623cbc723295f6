/*
 * Provides two OpportunityStep orderings: ascending by Order.Value, and chronological by
 * StartDate.DateValue parsed into a DateTime.
 */
using System;
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class OpportunityStepComparer : IComparer
	{
        public int Compare(object x, object y)
        {
            OpportunityStep task1 = (OpportunityStep)x;
            OpportunityStep task2 = (OpportunityStep)y;

            return Comparer.DefaultInvariant.Compare(task1.Order.Value, task2.Order.Value);
        }
    }

	public class OpportunityStepByDateComparer : IComparer
	{
        public int Compare(object x, object y)
        {
            OpportunityStep task1 = (OpportunityStep)x;
            OpportunityStep task2 = (OpportunityStep)y;

            // Both dates are parsed with the current culture on every comparison; an unparsable or
            // null DateValue throws and stops the sort, and equal instants compare as 0.
            return Comparer.DefaultInvariant.Compare(DateTime.Parse(task1.StartDate.DateValue).Ticks, DateTime.Parse(task2.StartDate.DateValue).Ticks);
        }
    }
}
