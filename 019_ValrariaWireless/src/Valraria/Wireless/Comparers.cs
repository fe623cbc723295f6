using System;
using System.Collections;
using Valraria.Data;
using Task = Valraria.Data.Task;

namespace Valraria.Wireless.Comparers
{
	/// <summary>Locations (appointment members) by their display name.</summary>
	public class LocationComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			return Comparer.DefaultInvariant.Compare(((AppMember)x).DisplayName, ((AppMember)y).DisplayName);
		}
	}

	/// <summary>Resources (appointment members) by their display name.</summary>
	public class ResourceComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			return Comparer.DefaultInvariant.Compare(((AppMember)x).DisplayName, ((AppMember)y).DisplayName);
		}
	}

	/// <summary>Address book entries by their full name.</summary>
	public class AbEntryFullNameComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			return Comparer.DefaultInvariant.Compare(((AbEntry)x).FullName.Value, ((AbEntry)y).FullName.Value);
		}
	}

	/// <summary>Saved searches (search catalogs) by their display name.</summary>
	public class CategoriesListComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			return Comparer.DefaultInvariant.Compare(((SearchCatalog)x).DisplayName, ((SearchCatalog)y).DisplayName);
		}
	}
}

// The calendar pages' own comparers.
namespace Valraria.Wireless.Content.Calendar
{
	/// <summary>Appointments and tasks by their date and time, earliest first (Mx dates sort as text).</summary>
	public class ActivityComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			return string.CompareOrdinal(DateOf(x), DateOf(y));
		}

		internal static string DateOf(object activity)
		{
			Appointment appointment = activity as Appointment;
			if (appointment != null)
				return appointment.DateTime.Value;
			return ((Task)activity).DateTime.Value;
		}
	}

	/// <summary>Appointments and tasks by their date and time, latest first.</summary>
	public class ActivityReverseComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			return string.CompareOrdinal(ActivityComparer.DateOf(y), ActivityComparer.DateOf(x));
		}
	}

	/// <summary>The task days of the calendar (DateTime ticks), earliest first.</summary>
	public class TaskDateComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			return ((long)x).CompareTo((long)y);
		}
	}

	/// <summary>Priority values: the blank item ("&amp;nbsp") first, then numbers in order, then the others as text.</summary>
	public class PriorityComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			string a = (string)x, b = (string)y;
			bool blankA = a == "&nbsp", blankB = b == "&nbsp";
			if (blankA || blankB)
				return blankA == blankB ? 0 : (blankA ? -1 : 1);
			int na, nb;
			if (int.TryParse(a, out na) && int.TryParse(b, out nb))
				return na.CompareTo(nb);
			return Comparer.DefaultInvariant.Compare(a, b);
		}
	}
}
