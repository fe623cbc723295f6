/*
 * Holds one case-status value, and counts it equal to another only when that one is also a
 * CaseStatus and the base comparison agrees.
 */
using System;

namespace Valraria.Model
{
    public class CaseStatus : UdfItem, ICaseStatus
    {
        public CaseStatus(CaseStatusSchema schema) : base(schema) { }
        public override bool Equals(MxMultiValue o)
        {
            if (o == null)
                return false;
            if (!typeof(CaseStatus).IsAssignableFrom(o.GetType()))
                return false;
            return base.Equals(o);
        }
    }
}
