/*
 * Orders UdfSetup objects alphabetically by Name.Value using Comparer.DefaultInvariant, so the
 * ordering ignores the current thread culture.
 */
using System.Collections;
using Valraria.Data;
using System.Web.UI.WebControls;

namespace RenvaZa.Comparers
{
	public class UdfSetupComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            UdfSetup udfx = (UdfSetup)x;
            UdfSetup udfy = (UdfSetup)y;
            return Comparer.DefaultInvariant.Compare(udfx.Name.Value, udfy.Name.Value);
        }
    }
}
