/*
 * Evaluates query clauses against ActivityVisibilityObject items using the base QueryEvaluator's
 * rules unchanged.
 */
using Valraria.Model.Query;

namespace Valraria.Model.Access
{
    public class ActivityVisibilityEvaluator : QueryEvaluator<ActivityVisibilityObject>
    {
        public ActivityVisibilityEvaluator(IAccessContext context) : base(context)
        {

        }
    }
}
