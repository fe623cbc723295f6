/*
 * Evaluates query clauses against AbEntryObject items using the base QueryEvaluator's rules
 * unchanged.
 */
using Valraria.Model.Query;

namespace Valraria.Model.Access
{
    public class AbEntryEvaluator : QueryEvaluator<AbEntryObject>
    {
        public AbEntryEvaluator(IAccessContext context) : base(context)
        {
        }
    }
}
