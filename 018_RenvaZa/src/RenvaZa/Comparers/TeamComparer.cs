/*
 * Orders Team objects by Type or by Name.Value, chosen through the public SortField and Direction
 * fields, which must be set before sorting.
 */
using System;
using System.Collections;
using Valraria.Data;
using System.Web.UI.WebControls;

namespace RenvaZa.Comparers
{
	public class TeamComparer : IComparer
	{
		public string SortField;
		public SortDirection Direction;
		public int Compare(object x, object y)
		{
			Team teamx = (Team)x;
			Team teamy = (Team)y;

			// Field names match case-insensitively; any other SortField makes every pair compare
			// equal, leaving the order to the sort algorithm.
			if (SortField.ToUpper() == "ClassType".ToUpper()) 
			{
				if (Direction == SortDirection.Ascending) 
				{
					return teamx.Type.CompareTo(teamy.Type);
				}
				else 
				{
					// Descending order swaps the operands instead of negating the result.
					return teamy.Type.CompareTo(teamx.Type);
				}
			}
			else if (SortField.ToUpper() == "Name".ToUpper()) 
			{

				if (Direction == SortDirection.Ascending) 
				{
					return teamx.Name.Value.CompareTo(teamy.Name.Value);
				}
				else 
				{
					return teamy.Name.Value.CompareTo(teamx.Name.Value);
				}
			}
			else
			{
				return 0;
			}
		}	
	}
}
