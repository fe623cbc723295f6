/*
 * Holds the sales process and stage that an opportunity save should apply, plus flags deciding
 * whether and how to apply them.
 */
namespace Valraria.Model.Access
{
    public class SalesProcessUpdateModel
    {
        internal string SalesProcessKey = null;
        internal string SalesStageKey = null;
        /// <summary>
        /// Becomes true once a current stage has been matched.
        /// </summary>
        internal bool StageFound = false;
        internal bool ApplyStage = false;
        internal string OriginalStageKey = null;
        internal string PreviousProcessKey = null;
        internal bool ProcessChanged = false;
        internal bool ProcessReset = false;

        public SalesProcessUpdateModel() { }
    }
}
