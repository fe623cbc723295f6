/*
 * Holds three boolean flags, a subset of those on AbEntryAccessOptions; all default to false.
 */
using Valraria.Data.Types;
using Valraria.Data.Entities;
namespace Valraria.Model.Access
{
    public class CaseAccessOptions
    {
        public bool CreateWithKey { get; set; } = false;
        public bool ReadAfterSave { get; set; } = false;
        public bool IgnoreDefault { get; set; } = false;
    }
}
