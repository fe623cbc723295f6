namespace Valraria.Model
{
    using Valraria.Model.Models;
    using System.Data.SqlClient;

    /// <summary>
    /// WorkFlowEngine contract
    /// </summary>
    public interface IWorkFlowEngine<S, R, T, K>
        where S : MxEntityKey
        where R : MxEntityKey
        where T : MxEntityKey
    {
        /// <summary>
        /// Process work flow. 
        /// Start process if <paramref name="requestedProcessSetupKey"/> 
        /// is not null and there is no any active process or 
        /// <paramref name="requestedStageSetupKey"/> is null.
        /// </summary>
        /// <param name="requestedProcessSetup">
        /// First parameter is used for the case of processing a new workflow 
        /// </param>
        /// <param name="requestedStageSetup">
        /// First parameter is used for the case of processing a workflow 
        /// with already defined a process
        /// </param>
        /// <param name="requestedStatus">
        /// First parameter is used for the case of processing a new workflow 
        /// </param>
        /// <returns>
        /// True - if operation has been completed successfully;
        /// overwise false
        /// </returns>
        bool Process(SqlTransaction t, S requestedProcessSetupKey, T requestedStageSetupKey, K requestedStatus);

        /// <summary>
        /// Gets key of the current process that is processing by the instance,
        /// null if no any active process
        /// </summary>
        R CurrentPorcessKey { get; }

        /// <summary>
        /// Gets key of the current stage that is processing by the instance,
        /// null if no any active stage
        /// </summary>
        T CurrentStageKey { get; }
    }
}
