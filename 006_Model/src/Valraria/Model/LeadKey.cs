/*
 * Entity key for leads, built on MxEntityKeyBase with the "LEAD" marker. Both constructors and
 * Clear set EntityType to Lead.
 */
using Valraria.Data;

namespace Valraria.Model
{
    public class LeadKey : MxEntityKeyBase
    {
        public LeadKey()
            : base(@"LEAD")
        {
            EntityType = Model.EntityType.Lead;
        }

        public LeadKey(MxFieldSchema schema)
            : base(schema, @"LEAD")
        {
            EntityType = Model.EntityType.Lead;
        }

        public override void Clear()
        {
            // The base clear runs first, and then the entity type is set back, so a cleared key is
            // still a Lead key.
            base.Clear();
            EntityType = Model.EntityType.Lead;
        }

        public const string ObjectName = @"Lead";
    }
}
