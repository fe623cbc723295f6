/*
 * Declares two separate classes of the same shape: each holds only a ReadAfterSave flag defaulting
 * to false.
 */
using Valraria.Data.Types;
using Valraria.Data.Entities;

namespace Valraria.Model.Access
{
        public class CustomAccessOptions
    {
        public bool ReadAfterSave { get; set; } = false;
    }

    public class CustomChildAccessOptions
    {
        public bool ReadAfterSave { get; set; } = false;
    }
}
