/*
 * Orders Group objects by Name.Value in a direction the caller picks through the public fields;
 * SortField and Direction must be set before the comparer is handed to a sort.
 */
using System;
using System.Collections;
using Valraria.Data;
using System.Web.UI.WebControls;

namespace RenvaZa.Comparers
{
	public class GroupComparer : IComparer
	{
		public string SortField;
		public SortDirection Direction;
		public int Compare(object x, object y)
		{
			Group groupx = (Group)x;
			Group groupy = (Group)y;

			// SortField is matched case-insensitively by upper-casing both sides, and must not be
			// null because ToUpper is called on it.
			if (SortField.ToUpper() == "Name".ToUpper())
			{
				if (Direction == SortDirection.Ascending)
				{
					// String.CompareTo uses the current culture, unlike the invariant comparison
					// used by the other comparers.
					return groupx.Name.Value.CompareTo(groupy.Name.Value);
				}
				else
				{
					// Descending order swaps the operands rather than negating the result.
					return groupy.Name.Value.CompareTo(groupx.Name.Value);
				}
			}
			else
			{
				if (Direction == SortDirection.Ascending)
				{
					return groupx.Name.Value.CompareTo(groupy.Name.Value);
				}
				else
				{
					return groupy.Name.Value.CompareTo(groupx.Name.Value);
				}
			}
		}
	}
}
