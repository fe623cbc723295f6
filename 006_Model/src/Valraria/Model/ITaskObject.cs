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

        /// <summary>
        /// Codes of the task's due-date and alarm properties (TaskSchema.AddProperty), joined by
        /// kind: the nullable date-time sharing the date's name, and the date-time with its own.
        /// </summary>
        public static class SchemaPaths
        {
            public static readonly string DueDateString = StringTableLoader.GetString(62144);
            public static readonly string AlarmString = StringTableLoader.GetString(8472);
        }
    }
}
