/*
 * Entity key named "SalesStage" whose EntityType is kept at SalesStage by the constructors and by
 * Clear. It can also be filled from a two-part search key string.
 */
using System;

namespace Valraria.Model
{
    public class SalesStageSetupKey : MxEntityKeyBase
    {
        public SalesStageSetupKey() : base("SalesStage")
        {
            EntityType = EntityType.SalesStage;
        }

        public SalesStageSetupKey(KeySchema schema) : base(schema, "SalesStage")
        {
            EntityType = EntityType.SalesStage;
        }

        public override void Clear()
        {
            base.Clear();
            EntityType = EntityType.SalesStage;
        }

        /// <summary>
        /// Expects "first|number": for example, "abc|7" calls Assign("abc", 7). Null, empty, a part
        /// count other than two, or a second part Convert.ToInt32 cannot read (its exception is
        /// caught) all give false.
        /// </summary>
        public bool TryParseFromOpportunitySearchKey(string key)
        {
            try
            {
                if (string.IsNullOrEmpty(key)) return false;

                var vals = key.Split('|');

                if (vals.Length != 2) return false;

                return this.Assign(vals[0], Convert.ToInt32(vals[1]));
            }
            catch { }

            return false;
        }
    }
}
