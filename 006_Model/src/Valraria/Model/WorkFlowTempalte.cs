using System.Collections.Generic;

namespace Valraria.Model
{
    /// <summary>
    /// represents a processstagesetup information
    /// </summary>
    public class WorkFlowTempalte : IWorkFlowTempalte
    {

        /// <summary>
        /// Gets or sets the start.
        /// </summary>
        /// <value>
        /// The start.
        /// </value>
        public WorkFlowStep Start { get; set; }
        /// <summary>
        /// Gets or sets the end.
        /// </summary>
        /// <value>
        /// The end.
        /// </value>
        public WorkFlowStep End { get; set; }
        /// <summary>
        /// Gets or sets the steps.
        /// </summary>
        /// <value>
        /// The steps.
        /// </value>
        public IDictionary<ProcessStageSetupKey, IWorkFlowStep> Steps { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="WorkFlowTempalte"/> class.
        /// </summary>
        public WorkFlowTempalte()
        {
            // Steps starts as an empty dictionary, so callers can add steps without a null check;
            // Start and End are not set here and stay null until assigned.
            Steps = new Dictionary<ProcessStageSetupKey, IWorkFlowStep>();
        }
    }
}
