/*
 * Orders Task objects chronologically by parsing each DateTime.Value string with current-culture
 * DateTime.Parse and comparing ticks; unparsable text throws during the sort.
 */
using System;
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class TaskComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return Compare((Task)x, (Task)y);
        }

        private int Compare(Task x, Task y)
        {
            return Comparer.DefaultInvariant.Compare(DateTime.Parse(x.DateTime.Value).Ticks, DateTime.Parse(y.DateTime.Value).Ticks);
        }		
    }
}
