namespace Valraria.Model
{
    using System.Collections.Generic;

    /// <summary>
    /// IWorkFlowStep contract
    /// </summary>
    public interface IWorkFlowStep
    {
        /// <summary>
        /// Gets key of the stage
        /// </summary>
        ProcessStageSetupKey SetupKey { get; }

        /// <summary>
        /// Gets list of the next steps
        /// </summary>
        List<FlowSetting> NextSteps { get; }
    }
}
