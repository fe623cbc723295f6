namespace Valraria.Model
{
    using Valraria.Model.Models;
    using Valraria.Model.Security;

    /// <summary>
    /// Interface that should be implemented by the classes
    /// that are managed background Valraria tasks
    /// </summary>
    public interface ITaskObject :
        IObject,
        ISecDataDescriptor
    {
        /// <summary>
        /// Gets schema of the object
        /// </summary>
        new TaskSchema Schema { get; }

        /// <summary>
        /// Gets instance of ekey
        /// </summary>
        new TaskKey Key { get; }

        /// <summary>
        /// Sets new ekye of the object
        /// </summary>
        /// <param name="key">
        /// New ekye
        /// </param>
        void ResetKey(TaskKey key);
    }
}
