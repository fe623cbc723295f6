/*
 * Holds four boolean flags for callers to set; each starts false, so a new instance has every flag
 * off.
 */
using Valraria.Data.Types;
using Valraria.Data.Entities;
namespace Valraria.Model.Access
{
    public class AbEntryAccessOptions
    {
        public bool CreateWithKey { get; set; } = false;
        public bool CreateNewAddress { get; set; } = false;
        public bool ReadAfterSave { get; set; } = false;
        public bool IgnoreDefault { get; set; } = false;
    }
}
