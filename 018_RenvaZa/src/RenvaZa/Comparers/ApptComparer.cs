/*
 * Orders Appointment objects chronologically by parsing each DateTime string and comparing the
 * resulting ticks.
 */
using System;
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class ApptComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return Compare((Appointment)x, (Appointment)y);
        }
        private int Compare(Appointment x, Appointment y)
        {
            // DateTime.Parse uses the current culture and throws FormatException for text it
            // cannot read, which aborts the sort.
            return Comparer.DefaultInvariant.Compare(DateTime.Parse(x.DateTime.Value).Ticks, DateTime.Parse(y.DateTime.Value).Ticks);
        }		
    }
}
