/*
 * Holds a single ReadAfterSave flag that defaults to false.
 */
using Valraria.Data.Types;
using Valraria.Data.Entities;

namespace Valraria.Model.Access
{
    public class CampaignSubscriberAccessOptions
    {
        public bool ReadAfterSave { get; set; } = false;
    }
}
