namespace Valraria.Model
{
    using System.Collections.Generic;

    /// <summary>
    /// Work flow template contract
    /// </summary>
    public interface IWorkFlowTempalte
    {
        /// <summary>
        /// Gets start step
        /// </summary>
        WorkFlowStep Start { get; set;  }

        /// <summary>
        /// Gets end step
        /// </summary>
        WorkFlowStep End { get; set; }

        /// <summary>
        /// Steps that have been registered in template
        /// </summary>
        IDictionary<ProcessStageSetupKey, IWorkFlowStep> Steps { get; set;  }
    }
}
