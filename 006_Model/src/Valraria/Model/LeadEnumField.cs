/*
 * List of lead objects described by a LeadEnumSchema.
 */
using Valraria.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Model
{
    public class LeadEnumField : MxEnum2List<LeadEnumSchema, LeadSchema, ILeadObject>
    {
        public LeadEnumField(LeadEnumSchema schema)
            : base(schema)
        { }

        public IEnumerable<LeadKey> Keys
        {
            get
            {
                // Leads whose key has no value are skipped, and the query is deferred, so it runs
                // again on each enumeration and reflects the list as it is at that time.
                return this.Where(c => c.Key.HasValue).Select(c => c.Key);
            }
        }
    }
}
