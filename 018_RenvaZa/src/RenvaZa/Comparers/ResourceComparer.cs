/*
 * Orders Resource objects alphabetically by Name.Value with invariant comparison; the object
 * overload casts both arguments and forwards to a private typed overload.
 */
using System.Collections;
using Valraria.Data;


namespace RenvaZa.Comparers
{
	public class ResourceComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return Compare((Resource)x, (Resource)y);
        }
        private int Compare(Resource x, Resource y)
        {
            return Comparer.DefaultInvariant.Compare(x.Name.Value, y.Name.Value);
        }
    }
}
