/*
 * Holds the same two flags as FavoriteListOptions, both false by default.
 */
using Valraria.Data.Types;
using Valraria.Data.Entities;
namespace Valraria.Model.Access
{
    public class SecGroupOptions
    {
        public bool AppendToList { get; set; } = false;
        public bool RemoveFromList { get; set; } = false;
        /// <summary>
        /// Adds nothing to the initializers, and does not prevent both flags from being true
        /// together.
        /// </summary>
        public SecGroupOptions()
        {
        }
    }
}
