/*
 * Orders Group objects alphabetically by Name.Value using invariant-culture comparison, with no
 * configurable field or direction.
 */
using System.Collections;
using Valraria.Data;
using System.Web.UI.WebControls;

namespace RenvaZa.Comparers
{
	public class GroupByNameComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			Group groupx = (Group)x;
			Group groupy = (Group)y;

			return Comparer.DefaultInvariant.Compare(groupx.Name.Value, groupy.Name.Value);
		}
	}
}
